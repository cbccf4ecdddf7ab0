// Stands in for the batch-processing engine's object model: a message view (the output viewer, the process results):
// it keeps the messages written to it in order.
using System.Collections.Generic;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.BatchProcessor
{
    public partial class OutputMessageLog
    {
        private readonly List<OutputMessage> messages = new List<OutputMessage>();

        public IList<OutputMessage> Messages
        {
            get { return messages; }
        }

        public void AddMessage(OutputMessage message)
        {
            messages.Add(message);
        }
    }
}
