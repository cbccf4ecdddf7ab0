namespace Obnevio.QuickFields.Connection
{
    using System;
    using System.Collections.Generic;
    using Obnevio.QuickFields.Connection.Caching;
    using Obnevio.QuickFields.Connection.Models.Application;

    /// <summary>
    /// Modification service interface.
    /// </summary>
    public interface IModificationService
    {
        /// <summary>
        /// Gets the last modifications.
        /// </summary>
        /// <returns>List of <see cref="Modification"/>.</returns>
        IEnumerable<Modification> GetLastModifications();

        /// <summary>
        /// Gets the item modification date.
        /// </summary>
        /// <param name="cacheKey">The cache key.</param>
        /// <param name="itemId">The item identifier.</param>
        /// <param name="parentId">The parent identifier.</param>
        /// <returns>The modification date; otherwise, <c>null</c>.</returns>
        DateTime? GetItemModificationDate(CacheKey cacheKey, int itemId, int parentId);
    }
}
