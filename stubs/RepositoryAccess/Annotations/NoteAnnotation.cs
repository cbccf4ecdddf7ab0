// Stands in for the repository SDK's sticky note annotation (Obnevio.RepositoryAccess.NoteAnnotation).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Obnevio.QuickFields.Connection;
using Obnevio.RepositoryAccess.Common;

namespace Obnevio.RepositoryAccess
{
    public class NoteAnnotation : AnnotationBase
    {
        public LfColor Color { get; set; }

        public bool KeepHistory { get; set; }

        public LfPoint Position { get; set; }

        public string Text { get; set; }

        public NoteAnnotation()
        {
            AnnotationType = AnnotationType.Note;
        }
    }
}
