using Obnevio.QuickFields.Connection.Caching;
using Obnevio.QuickFields.Connection.Models.Application.Storage;
using System.IO;

namespace Obnevio.QuickFields.Connection.Storage
{
    /// <summary>
    /// An interface for a QuickFields file system.
    /// </summary>
    public interface IQFFileSystem
    {
        /// <summary>
        /// Writes a document or text file to the file system from a provided stream.
        /// </summary>
        /// <param name="stream">The stream to save.</param>
        /// <returns>Returns the saved file's information.</returns>
        QFFile Save(Stream stream);

        /// <summary>
        /// Reads a file from the file system as a stream.
        /// </summary>
        /// <param name="file">The file to read.</param>
        /// <returns>Returns the file contents as a stream.</returns>
        Stream Read(QFFile file);

        /// <summary>
        /// Reads the file as a string.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>The file contents as a string.</returns>
        string ReadAsString(QFFile file);

        /// <summary>
        /// Checks to see if a file exists.
        /// </summary>
        /// <param name="file">The file to check.</param>
        /// <returns>True if the file exists.</returns>
        bool Exists(QFFile file);

        /// <summary>
        /// Copies the contents of the file to a local file and returns the local path.
        /// </summary>
        /// <param name="file">The file to read from.</param>
        /// <returns>The local file name of the file contents.</returns>
        string ReadToLocal(QFFile file);

        /// <summary>
        /// Copies from a local file to the file system and returns information about it.
        /// </summary>
        /// <param name="localPath">The local file to copy from.</param>
        /// <returns>Information about the actual file.</returns>
        QFFile SaveFromLocal(string localPath);
    }
}
