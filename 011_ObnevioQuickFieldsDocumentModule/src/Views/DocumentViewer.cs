/*
 * Two small page helpers for the viewer. UpdateInfo bundles a page index, an update state and a
 * rotation, with value equality so that identical updates compare equal. MyDocumentPage is a
 * DocumentPage that also carries its page number.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Obnevio.QuickFields.Controls;
using Unity;
using Obnevio.QuickFields.DocumentModule.ViewModels;
using Microsoft.Practices.Prism.PubSubEvents;
using Obnevio.QuickFields.Connection;

namespace Obnevio.QuickFields.DocumentModule.Views
{
    internal class UpdateInfo
    {
        public UpdateInfo(int pageIndex, UpdateState state, short rotation)
        {
            PageIndex = pageIndex;
            State = state;
            Rotation = rotation;
        }

        public int PageIndex { get; private set; }
        public UpdateState State { get; private set; }
        public short Rotation { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as UpdateInfo;
            // All three fields must match, so two updates for the same page and state but
            // different rotations count as different.
            return other != null && PageIndex == other.PageIndex && State == other.State && Rotation == other.Rotation;
        }

        public override int GetHashCode()
        {
            // Equal objects give equal hashes. Example: page 2, state 1 and rotation 90 give (62 +
            // 1) * 31 + 90 = 2043; in the default unchecked context, large indexes wrap around
            // instead of throwing.
            return (PageIndex * 31 + (int)State) * 31 + Rotation;
        }
    }

    internal class MyDocumentPage : DocumentPage
    {
        public MyDocumentPage(Visual visual, Size pageSize, Rect bleedBox, Rect contentBox, int pageNumber) : base(visual, pageSize, bleedBox, contentBox)
        {
            // The page number is stored beside the base DocumentPage data and cannot be changed
            // after construction.
            PageNumber = pageNumber;
        }

        public int PageNumber { get; private set; }
    }

}
