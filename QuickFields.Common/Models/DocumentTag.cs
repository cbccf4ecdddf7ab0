using System;

namespace Obnevio.QuickFields.Models
{
    /// <summary>
    /// A tag assigned to a document, with its comment (kept as the token "_Tag.NAME_").
    /// </summary>
    [Serializable]
    public class DocumentTag
    {
        public DocumentTag(string name, string comment)
        {
            Name = name;
            Comment = comment;
        }

        public string Name { get; private set; }

        public string Comment { get; private set; }
    }
}
