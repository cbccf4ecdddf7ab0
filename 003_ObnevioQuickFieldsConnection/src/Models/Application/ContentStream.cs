using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// Contains a content stream - i.e. file stream.
    /// </summary>
    [DataContract(Namespace = "")]
    public class ContentStream : IDisposable
    {
        /// <summary>
        /// Content stream object.
        /// </summary>
        [DataMember]
        public Stream Stream { get; set; }

        /// <summary>
        /// Content type.
        /// </summary>
        [DataMember]
        public String ContentType { get; set; }

        /// <summary>
        /// Length of stream.
        /// </summary>
        [DataMember]
        public Int64 Length { get; set; }

        /// <summary>
        /// Releases the underlying stream associated with the document.
        /// </summary>
        public void Dispose()
        {
            // Stream may be null when nothing was assigned or after an earlier Dispose; this
            // instance owns the stream and closes it.
            if (Stream != null)
            {
                Stream.Dispose();
                // Clearing the reference makes a second Dispose call a no-op and stops later code
                // from using the closed stream.
                Stream = null;
            }
        }
    }
}
