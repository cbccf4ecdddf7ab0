/*
 * Decides whether a block runs on a given page. The parameterless constructor matches every page,
 * while the list constructor matches only the listed page numbers, and the set drops any
 * duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS4 = System.Threading.Tasks.Dataflow;

namespace Obnevio.QuickFields.Runtime.Tasks
{
    class BlockPageCriteria
    {
        public bool RunsOnAllPages {get; set;}
        public HashSet<int> ApplicablePages {get; private set; }
        public BlockPageCriteria()
        {
            RunsOnAllPages = true;
            ApplicablePages = new HashSet<int>();
        }
        public BlockPageCriteria(IEnumerable<int> pageNumbers)
        {
            RunsOnAllPages = false;
            ApplicablePages = new HashSet<int>(pageNumbers);
        }
        /// <summary>
        /// An empty page list matches no page.
        /// </summary>
        public bool AppliesToPage(int pageNumber)
        {
            if (RunsOnAllPages)
                return true;
            return ApplicablePages.Contains(pageNumber);
        }
    }
}
