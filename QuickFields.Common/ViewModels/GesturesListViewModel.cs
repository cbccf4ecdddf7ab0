using System.Collections.Generic;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Obnevio.QuickFields.Commands;

namespace Obnevio.QuickFields.ViewModels
{
    /// <summary>
    /// The list of keyboard gestures, by context, as the gesture service holds them.
    /// </summary>
    public class GesturesListViewModel : Notification
    {
        public IEnumerable<GestureContext> Contexts
        {
            get { return GestureService.Instance.Contexts; }
        }
    }
}
