using System.Collections.Generic;
using System.Windows.Input;
using Obnevio.QuickFields.Commands;

namespace Obnevio.QuickFields.Interfaces
{
    /// <summary>
    /// The keyboard gestures of the client's commands, by context, as the gestures list shows them.
    /// </summary>
    public interface IGestureService
    {
        IEnumerable<GestureContext> Contexts { get; }

        void RegisterContext(string name, string displayName);

        void RegisterCommand(string name, string context, string description, Key key, ModifierKeys modifiers);
    }
}
