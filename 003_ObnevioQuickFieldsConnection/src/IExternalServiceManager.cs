namespace Obnevio.QuickFields.Connection
{
    using System.Collections.Generic;
    using Obnevio.QuickFields.Connection.Caching;
    using Obnevio.QuickFields.Connection.Models.Application;

    /// <summary>
    /// External Service Manager Interface.
    /// </summary>
    public interface IExternalServiceManager
    {
        /// <summary>
        /// Gets all external services.
        /// </summary>
        /// <returns>List of <see cref="ExternalService"/>.</returns>
        [ApplicationCache(CacheKey.Services)]
        IEnumerable<ExternalService> GetAllExternalServices();

        /// <summary>
        /// Gets the external service.
        /// </summary>
        /// <param name="serviceId">The service identifier.</param>
        /// <returns><see cref="ExternalService"/>.</returns>
        ExternalService GetExternalService(int serviceId);

        /// <summary>
        /// Adds the external service.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <returns><see cref="ExternalService"/>.</returns>
        [ApplicationCache(CacheKey.Services, true)]
        ExternalService AddExternalService(ExternalService service);

        /// <summary>
        /// Updates the external service.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <returns><c>true</c> if updated; otherwise <c>false</c>.</returns>
        [ApplicationCache(CacheKey.Services, true)]
        bool UpdateExternalService(ExternalService service);

        /// <summary>
        /// Deletes the external service.
        /// </summary>
        /// <param name="serviceId">The service identifier.</param>
        /// <returns><c>true</c> if deleted; otherwise <c>false</c>.</returns>
        [ApplicationCache(CacheKey.Services, true)]
        bool DeleteExternalService(int serviceId);

        /// <summary>
        /// Gets the external service data.
        /// </summary>
        /// <param name="serviceId">The service identifier.</param>
        /// <param name="parameters">
        /// The key-value pair of parameter names and values to pulled.
        /// </param>
        /// <returns>A matching <see cref="ServiceData"/> list.</returns>
        [ApplicationCache(CacheKey.ServiceData, OverrideEnableCacheSetting = true, UseParameters = true)]
        IEnumerable<ServiceData> GetExternalServiceData(
            int serviceId,
            IEnumerable<KeyValuePair<string, string>> parameters);
    }
}
