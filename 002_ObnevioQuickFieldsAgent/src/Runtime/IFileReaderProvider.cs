namespace Obnevio.QuickFields.Agent.Runtime
{
    using System.IO;

    /// <summary>
    /// Defines a file reader provider interface where a class that can provide file resources and items
    /// </summary>
    public interface IFileReaderProvider : IItemReaderProvider
    {
        /// <summary>
        /// Gets the files contained within this file reader provider
        /// </summary>
        FileInfo[] Files { get; }
    }
}
