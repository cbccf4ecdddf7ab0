using Newtonsoft.Json;

namespace Obnevio.QuickFields.Connection.Models.Application
{
    /// <summary>
    /// Provides a means of specifying the location of a field in a document, relative to another token.
    /// This is an advanced feature designed to augment the flexibility of data Extraction.
    /// </summary>
    public class Anchor
    {
    }
}
