// Stands in for the repository SDK's text-linked annotation base (Obnevio.RepositoryAccess.TextAnnotation).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Obnevio.QuickFields.Connection;
using Obnevio.RepositoryAccess.Common;

namespace Obnevio.RepositoryAccess
{
    public class TextAnnotation : AnnotationBase
    {
        public LfColor Color { get; set; }

        public IList<LfRectangle> ImageRectangles { get; set; }

        public int TextStart { get; set; }

        public int TextEnd { get; set; }

        [JsonProperty]
        public bool IsLinked { get; private set; }

        /// <summary>Links the annotation to the page's words: it then covers the words from TextStart to TextEnd.</summary>
        public void LinkTextToImage(TextLinker linker)
        {
            if (linker == null || TextEnd < TextStart || TextStart < 0 || TextEnd > linker.TextLength)
            {
                throw new ArgumentException("The text range is not on the page.");
            }
            IsLinked = true;
        }
    }
}
