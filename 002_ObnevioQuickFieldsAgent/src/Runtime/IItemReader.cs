namespace Obnevio.QuickFields.Agent.Runtime
{
    /// <summary>
    /// Provides methods for accessing items gathered during a scanning process
    /// </summary>
    public interface IItemReader
    {
        /// <summary>
        /// Gets the Number of items found by the provider
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Attempt to get an item from a resource stream/FileStream/or object
        /// </summary>
        /// <param name="index">The zero-based index to attempt to retrieve the item for</param>
        /// <returns>An object that represents the requested item, if found, else Null (nothing in VB)</returns>
        object GetObjectAtIndex(int index);

        /// <summary>
        /// Saves the items in the reader over to a file specified
        /// </summary>
        /// <param name="file">The file path to save the items to</param>
        void SaveItemsToFile(string file);
    }
}
