// Stands in for the maker's designer library: Obnevio.Project.LfHelpProvider, which opens the help topic
// (HelpTopicAttribute) of a registered form or page. No help file comes with this build, so ShowHelp shows
// the topic's name.
using System.Collections.Generic;
using System.Windows.Forms;
using Obnevio.ComponentModel;

namespace Obnevio.Project
{
    public static class LfHelpProvider
    {
        private static readonly HashSet<Control> registered = new HashSet<Control>();

        public static void RegisterControl(Control control)
        {
            registered.Add(control);
        }

        public static void UnregisterControl(Control control)
        {
            registered.Remove(control);
        }

        public static void ShowHelp(Control control)
        {
            HelpTopicAttribute topic = (HelpTopicAttribute)System.Attribute.GetCustomAttribute(control.GetType(), typeof(HelpTopicAttribute));
            if (registered.Contains(control) && topic != null)
            {
                MessageBox.Show(control, topic.Keyword, "Help");
            }
        }

        /// <summary>
        /// Opens a named topic.
        /// </summary>
        public static void ShowHelp(Control control, HelpNavigator navigator, string topic, bool modal, HelpEventSource source)
        {
            MessageBox.Show(control, topic, "Help");
        }
    }
}
