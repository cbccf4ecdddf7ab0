using System;
using System.Threading.Tasks.Dataflow;
using Obnevio.QuickFields.Runtime.Tasks;

namespace Obnevio.QuickFields.Runtime
{
    /// <summary>
    /// The base of the runtimes: items posted to <see cref="Start"/> come out of <see cref="End"/> as documents.
    /// </summary>
    public abstract class BaseProcessingRuntime
    {
        /// <summary>
        /// The whole data flow of the runtime, set by the derived class.
        /// </summary>
        protected IPropagatorBlock<RuntimeItem, RuntimeDocument> dataFlow;

        /// <summary>
        /// Gets the block that accepts pages, documents and flush signals.
        /// </summary>
        public ITargetBlock<RuntimeItem> Start
        {
            get { return this.dataFlow; }
        }

        /// <summary>
        /// Gets the block that offers the finished documents; it completes after the last one.
        /// </summary>
        public ISourceBlock<RuntimeDocument> End
        {
            get { return this.dataFlow; }
        }

        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;
        public event EventHandler<PageProcessedEventArgs> PageProcessed;
        public event EventHandler<Exception> ExceptionOccurred;
        public event EventHandler<RuntimeVariables> VariablesUpdated;

        /// <summary>
        /// Signals that no more items will be posted; the remaining documents are finished and End completes.
        /// </summary>
        public void Complete()
        {
            this.dataFlow.Complete();
        }

        protected void RaiseDocumentCreatedEvent(object sender, DocumentCreatedEventArgs e)
        {
            if (DocumentCreated != null)
            {
                DocumentCreated(sender, e);
            }
        }

        protected void RaisePageProcessedEvent(object sender, PageProcessedEventArgs e)
        {
            if (PageProcessed != null)
            {
                PageProcessed(sender, e);
            }
        }

        protected void RaiseExceptionOccurredEvent(object sender, Exception e)
        {
            if (ExceptionOccurred != null)
            {
                ExceptionOccurred(sender, e);
            }
        }

        protected void RaiseVariablesUpdatedEvent(object sender, RuntimeVariables e)
        {
            if (VariablesUpdated != null)
            {
                VariablesUpdated(sender, e);
            }
        }
    }
}
