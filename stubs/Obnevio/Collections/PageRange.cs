// Stands in for the maker's general library: Obnevio.Collections.PageRange, a set of page numbers written as
// "1,3-5" ("7-" runs to the end; empty means every page).
using System;

namespace Obnevio.Collections
{
    public class PageRange
    {
        public string Range { get; set; }

        public bool IsInRange(int pageNumber)
        {
            if (string.IsNullOrWhiteSpace(Range))
            {
                return true;
            }

            foreach (string part in Range.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] bounds = part.Split('-');
                int first, last;
                if (!int.TryParse(bounds[0].Trim(), out first))
                {
                    continue;
                }

                last = first;
                if (bounds.Length > 1 && !int.TryParse(bounds[1].Trim(), out last))
                {
                    last = int.MaxValue;
                }

                if (pageNumber >= first && pageNumber <= last)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
