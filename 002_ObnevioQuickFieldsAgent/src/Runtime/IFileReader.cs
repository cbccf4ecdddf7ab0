namespace Obnevio.QuickFields.Agent.Runtime
{
    using System.IO;

    /// <summary>
    /// Provides methods to read items acquired from a file reader provider
    /// </summary>
    public interface IFileReader : IItemReader
    {
        /// <summary>
        /// Gets the files contained within this file reader
        /// </summary>
        FileInfo[] Files { get; }
    }
}
