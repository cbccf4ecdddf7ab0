// Stands in for the repository SDK's attachment annotation (Obnevio.RepositoryAccess.AttachmentAnnotation).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Obnevio.QuickFields.Connection;
using Obnevio.RepositoryAccess.Common;

namespace Obnevio.RepositoryAccess
{
    public class AttachmentAnnotation : AnnotationBase
    {
        public string FileName { get; set; }

        public byte[] Icon { get; set; }

        public string MimeType { get; set; }

        public LfPoint Position { get; set; }

        public AttachmentAnnotation()
        {
            AnnotationType = AnnotationType.Attachment;
        }

        public AttachmentAnnotation(int entryId, int pageId, ISession session)
            : this()
        {
            EntryId = entryId;
            Session = Session.From(session);
        }

        [JsonProperty]
        public long AttachmentLength { get; private set; }

        /// <summary>The stream the attached file is written to; the annotation must be on a page.</summary>
        public System.IO.Stream GetAttachmentWriter(string mimeType, int length)
        {
            if (Session == null || ItemId == 0)
            {
                throw new InvalidOperationException("The attachment is not on a page yet.");
            }
            MimeType = mimeType;
            AttachmentLength = length;
            PageInfo.Replace(Session.Require().GetEntry(EntryId), this);
            return new System.IO.FileStream(Session.Require().AttachmentPath(EntryId, ItemId), System.IO.FileMode.Create);
        }
    }
}
