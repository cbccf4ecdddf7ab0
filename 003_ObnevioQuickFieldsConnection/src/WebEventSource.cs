namespace Obnevio.QuickFields.Connection
{
    using System.Diagnostics.Tracing;

    /// <summary>
    /// Only one instance exists, reached through Log, and the private constructor prevents others.
    /// The source name is the class name.
    /// </summary>
    public class WebEventSource : EventSource
    {
        /// <summary>
        /// Defines keywords to indicate trace context. Each value is a single bit.
        /// </summary>
        public class Keywords
        {
            /// <summary>
            /// Defines an auth related action
            /// </summary>
            public const EventKeywords User = (EventKeywords)1L;

            /// <summary>
            /// Defines a session interaction
            /// </summary>
            public const EventKeywords Session = (EventKeywords)2L;

            /// <summary>
            /// Defines a metadata action
            /// </summary>
            public const EventKeywords DocumentClass = (EventKeywords)4L;
        }

        /// <summary>
        /// Defines named groups of events
        /// </summary>
        public class Tasks
        {
            /// <summary>
            /// Controller level info.
            /// </summary>
            public const EventTask Controller = (EventTask)1;

            /// <summary>
            /// Business level info.
            /// </summary>
            public const EventTask BusinessLogic = (EventTask)2;

            /// <summary>
            /// Database level info.
            /// </summary>
            public const EventTask Database = (EventTask)3;
        }

        private WebEventSource() { }

        private static readonly WebEventSource Instance = new WebEventSource();

        public static WebEventSource Log
        {
            get { return Instance; }
        }

        /// <summary>
        /// The id in the Event attribute must equal the id passed to WriteEvent, and the method's
        /// parameters must match the WriteEvent arguments. Here that is id 1 with no arguments.
        /// </summary>
        [Event(1, Message = "SessionsController Error", Task = Tasks.Controller, Keywords = Keywords.Session)]
        public void OnSessionsControllerError()
        {
            WriteEvent(1);
        }
    }
}
