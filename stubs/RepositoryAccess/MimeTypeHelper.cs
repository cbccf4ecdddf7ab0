// Stands in for the repository SDK's MIME type lookup (Obnevio.RepositoryAccess.MimeTypeHelper): the type of an
// electronic file from its extension.
using System;
using System.Collections.Generic;

namespace Obnevio.RepositoryAccess
{
    public static class MimeTypeHelper
    {
        private static readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "pdf", "application/pdf" }, { "tif", "image/tiff" }, { "tiff", "image/tiff" }, { "png", "image/png" },
            { "jpg", "image/jpeg" }, { "jpeg", "image/jpeg" }, { "gif", "image/gif" }, { "bmp", "image/bmp" },
            { "txt", "text/plain" }, { "xml", "text/xml" }, { "htm", "text/html" }, { "html", "text/html" },
            { "doc", "application/msword" }, { "docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
            { "xls", "application/vnd.ms-excel" }, { "xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
            { "zip", "application/zip" }, { "msg", "application/vnd.ms-outlook" }, { "eml", "message/rfc822" },
        };

        /// <summary>The MIME type of an extension (with or without its dot); unknown ones are application/octet-stream.</summary>
        public static string GetMimeType(string extension)
        {
            string type;
            return Types.TryGetValue((extension ?? string.Empty).TrimStart('.'), out type) ? type : "application/octet-stream";
        }
    }
}
