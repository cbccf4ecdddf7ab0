// Stands in for the batch-processing designer: ISession, an open session as BPManager.FindSession gives it.
using System;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.BatchProcessor
{
    public interface ISession
    {
        Guid SessionId { get; }

        string Name { get; }

        DocumentManager DocumentManager { get; }

        void MarkModified(object item);
    }
}
