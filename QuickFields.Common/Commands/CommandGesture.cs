/*
 * Keeps one command's name, description, key and modifiers as values fixed at construction, and
 * builds from them the text the gestures list shows.
 */
using System.Windows.Input;

namespace Obnevio.QuickFields.Commands
{
    /// <summary>
    /// The key and modifiers of one command, for example Ctrl+S for SaveWorkspace.
    /// </summary>
    public class CommandGesture
    {
        public CommandGesture(string name, string description, Key key, ModifierKeys modifiers)
        {
            Name = name;
            Description = description;
            Key = key;
            Modifiers = modifiers;
        }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public Key Key { get; private set; }

        public ModifierKeys Modifiers { get; private set; }

        /// <summary>The gesture as shown, for example "Ctrl+Shift+S".</summary>
        public string DisplayString
        {
            get
            {
                // Modifiers are added in the fixed order Ctrl, Alt, Shift, Win, whatever order
                // they were combined in: Shift|Control with Key.S gives "Ctrl+Shift+S".
                string text = string.Empty;
                if ((Modifiers & ModifierKeys.Control) != 0) text += "Ctrl+";
                if ((Modifiers & ModifierKeys.Alt) != 0) text += "Alt+";
                if ((Modifiers & ModifierKeys.Shift) != 0) text += "Shift+";
                if ((Modifiers & ModifierKeys.Windows) != 0) text += "Win+";
                // The key is written by its enum name, so Key.D1 shows as "D1", and no modifiers
                // gives the key alone.
                return text + Key;
            }
        }
    }
}
