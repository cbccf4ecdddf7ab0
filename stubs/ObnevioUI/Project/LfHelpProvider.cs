// Stands in for the maker's designer library: LfHelpProvider, which opens the help topic of a
// registered dialog (its HelpTopicAttribute keyword). No help file comes with this build, so
// showing help only records the topic that was asked for.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Obnevio.ComponentModel;

namespace Obnevio.Project
{
    public static class LfHelpProvider
    {
        private static readonly HashSet<Control> registered = new HashSet<Control>();

        /// <summary>The topic of the last help request.</summary>
        public static string LastTopic { get; private set; }

        public static void RegisterControl(Control control)
        {
            lock (registered)
            {
                registered.Add(control);
            }
        }

        public static void UnregisterControl(Control control)
        {
            lock (registered)
            {
                registered.Remove(control);
            }
        }

        public static void ShowHelp(Control control)
        {
            var topicControl = control as IHelpTopicID;
            var attribute = (HelpTopicAttribute)Attribute.GetCustomAttribute(control.GetType(), typeof(HelpTopicAttribute));
            LastTopic = topicControl != null ? topicControl.HelpTopicID : attribute == null ? null : attribute.Keyword;
        }

        public static void ShowHelp(Control control, HelpNavigator navigator, string topic, bool modal, HelpEventSource source)
        {
            LastTopic = topic;
        }
    }
}
