using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Obnevio.QuickFields.Connection
{
    /// <summary>
    /// Accesses application configuration settings.
    /// </summary>
    public interface IApplicationConfiguration
    {
        /// <summary>
        /// Creates a Database of the specified connection name.
        /// </summary>
        /// <param name="connectionName">The name of the connection to create a database of.</param>
        /// <returns>A database with the specified connection.</returns>
        Database CreateDatabase(string connectionName);

        /// <summary>
        /// Gets the retry delay to wait after a database connection request fails.
        /// </summary>
        /// <returns></returns>
        int GetDatabaseRetryDelay();

        /// <summary>
        /// Gets the max database connection attempts to wait after a database connection request fails.
        /// </summary>
        /// <returns></returns>
        int GetMaxDatabaseConnectionAttempts();

        /// <summary>
        /// Gets the document revision connection string.
        /// </summary>
        /// <returns></returns>
        string GetDocumentRevisionConnectionString();

        /// <summary>
        /// Gets the amount of delay in seconds the server should wait before retrying a request to a repository.
        /// </summary>
        /// <returns></returns>
        int GetRepositoryRetryDelay();

        /// <summary>
        /// Gets the maximum attempts of a server can try to connect to a repository.
        /// </summary>
        /// <returns></returns>
        int GetMaxRepositoryConnectionAttempts();

        /// <summary>
        /// Gets the maximum number of server instances to try connecting to the given repository.
        /// </summary>
        /// <returns></returns>
        int GetMaxRepositoryConnections();

        /// <summary>
        /// Gets the processing server name.
        /// </summary>
        /// <returns></returns>
        string GetProcessingServer();
    }
}
