using System.Collections.Generic;

namespace Obnevio.QuickFields.Runtime.Tasks
{
    /// <summary>
    /// The pages of the document being filled, in arrival order.
    /// </summary>
    internal class PageQueue : Queue<RuntimePage>
    {
        /// <summary>
        /// Queues the page unless it is null or a process removed it; returns true if it was queued.
        /// </summary>
        public bool AddPage(RuntimePage page)
        {
            if (page == null || page.RemovePage)
                return false;
            Enqueue(page);
            return true;
        }
    }
}
