namespace Obnevio.QuickFields.Runtime
{
    /// <summary>
    /// A message a process wrote for a runtime item.
    /// </summary>
    public class RuntimeMessage
    {
        public RuntimeMessage(RuntimeMessageType type, string source, string message, string documentClass)
        {
            Type = type;
            Source = source;
            Message = message;
            DocumentClass = documentClass;
        }

        public RuntimeMessageType Type { get; private set; }

        /// <summary>
        /// The name of the process that wrote the message.
        /// </summary>
        public string Source { get; private set; }
        public string Message { get; private set; }

        /// <summary>
        /// The document class whose processes wrote the message; null or empty for every class.
        /// </summary>
        public string DocumentClass { get; private set; }
    }
}
