using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Obnevio.QuickFields.Interfaces;

namespace Obnevio.QuickFields.Commands
{
    /// <summary>
    /// The one list of the client's keyboard gestures: the shell and the modules register their
    /// commands' gestures under a context, and the gestures list shows them. A command registered
    /// again (a view model created again) replaces its earlier entry.
    /// </summary>
    public class GestureService : IGestureService
    {
        private static readonly GestureService instance = new GestureService();
        private readonly List<GestureContext> contexts = new List<GestureContext>();

        private GestureService()
        {
        }

        public static GestureService Instance
        {
            get { return instance; }
        }

        public IEnumerable<GestureContext> Contexts
        {
            get
            {
                lock (contexts)
                {
                    return contexts.ToList();
                }
            }
        }

        public void RegisterContext(string name, string displayName)
        {
            lock (contexts)
            {
                if (!contexts.Any(c => c.Name == name))
                {
                    contexts.Add(new GestureContext(name, displayName));
                }
            }
        }

        /// <summary>
        /// A context that was not registered is added with its name as display name.
        /// </summary>
        public void RegisterCommand(string name, string context, string description, Key key, ModifierKeys modifiers)
        {
            lock (contexts)
            {
                foreach (GestureContext existing in contexts)
                {
                    existing.Gestures.RemoveAll(g => g.Name == name);
                }
                GestureContext target = contexts.FirstOrDefault(c => c.Name == context);
                if (target == null)
                {
                    target = new GestureContext(context, context);
                    contexts.Add(target);
                }
                target.Gestures.Add(new CommandGesture(name, description, key, modifiers));
            }
        }
    }
}
