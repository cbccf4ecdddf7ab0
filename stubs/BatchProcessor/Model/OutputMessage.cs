// Stands in for the batch-processing engine's object model: a message written to the message views, optionally tied
// to a document.
namespace Obnevio.BatchProcessor.ComponentModel
{
    public partial class OutputMessage
    {
        public OutputMessage(string text, OutputMessageType messageType)
            : this(text, messageType, null)
        {
        }

        public OutputMessage(string text, OutputMessageType messageType, IDocument document)
        {
            Text = text;
            MessageType = messageType;
            Document = document;
        }

        public string Text { get; private set; }

        public OutputMessageType MessageType { get; private set; }

        /// <summary>
        /// The document the message is about; null when it is about none.
        /// </summary>
        public IDocument Document { get; private set; }

        public override string ToString()
        {
            return MessageType + ": " + Text;
        }
    }
}
