using System.Collections.Generic;

namespace Obnevio.QuickFields.Commands
{
    /// <summary>
    /// A group of gestures (Ribbon, Navigation, ...) in the gestures list.
    /// </summary>
    public class GestureContext
    {
        public GestureContext(string name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
            Gestures = new List<CommandGesture>();
        }

        public string Name { get; private set; }

        public string DisplayName { get; private set; }

        public List<CommandGesture> Gestures { get; private set; }
    }
}
