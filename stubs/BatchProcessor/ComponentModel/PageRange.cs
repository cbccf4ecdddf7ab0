// Stands in for the batch-processing engine's SDK: the page range of a process ("1,3-5"; empty
// means every page).
using System;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public class PageRange
    {
        public string Range { get; set; }

        public bool Contains(int pageNumber)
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
