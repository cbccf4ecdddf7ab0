// Stands in for the repository SDK's link between a page's words and their places on the image
// (Obnevio.RepositoryAccess.TextLinker).
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.RepositoryAccess
{
    public class TextLinker
    {
        public TextLinker(IList<string> words, byte[] locations)
        {
            Words = words ?? new List<string>();
            Locations = locations ?? new byte[0];
        }

        public IList<string> Words { get; private set; }

        public byte[] Locations { get; private set; }

        /// <summary>The length of the page text the words make (one space between words).</summary>
        public int TextLength => Words.Count == 0 ? 0 : Words.Sum(w => w.Length) + Words.Count - 1;
    }
}
