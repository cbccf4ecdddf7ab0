using System;
using System.Collections.Generic;
using Obnevio.QuickFields.Models;

namespace Obnevio.QuickFields.Events
{
    /// <summary>
    /// Pages of a document (by page number) whose images changed, for example by a rotation.
    /// </summary>
    public class RefreshPagesArgs : EventArgs
    {
        public RefreshPagesArgs(Document document, IEnumerable<int> pages)
        {
            Document = document;
            Pages = pages;
        }

        public Document Document { get; private set; }

        public IEnumerable<int> Pages { get; private set; }
    }
}
