using System;

namespace Obnevio.QuickFields.Runtime
{
    /// <summary>
    /// The data of the PageProcessed event, raised once for each page a document class has processed.
    /// </summary>
    public class PageProcessedEventArgs : EventArgs
    {
    }
}
