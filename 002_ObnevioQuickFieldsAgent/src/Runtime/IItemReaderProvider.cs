namespace Obnevio.QuickFields.Agent.Runtime
{
    /// <summary>
    /// An interface that describes a number of IItemReaders accessible by a provider
    /// </summary>
    public interface IItemReaderProvider
    {
        /// <summary>
        /// Creates the reader that holds the items found by the search provider.
        /// </summary>
        /// <returns>An IItemReader object that can access the items gathered by this provider</returns>
        IItemReader CreateReader();
    }
}
