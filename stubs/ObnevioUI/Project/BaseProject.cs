// Stands in for the maker's designer library: Obnevio.Project.BaseProject, its error message (written to
// the engine's message view, and shown in a box unless the program runs silently).
using System;
using System.Windows.Forms;
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.Project
{
    public static partial class BaseProject
    {
        /// <summary>
        /// Records the error in the message view and shows it to the user; with showDetails the whole exception text.
        /// </summary>
        public static void ShowErrorMessage(Exception ex, bool showDetails)
        {
            string text = showDetails ? ex.ToString() : ex.Message;
            if (BPManager.Instance.OutputViewer != null)
                BPManager.Instance.OutputViewer.AddMessage(new OutputMessage(text, OutputMessageType.Error));
            if (!BPManager.Application.IsSilent)
                MessageBox.Show(text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
