using System.Security;
using Obnevio.QuickFields.Connection;

namespace Obnevio.QuickFields.Interfaces
{
    /// <summary>
    /// The repository connections of the client, by connection ID, and the connection of each document class
    /// (012 BriviZoManager).
    /// </summary>
    public interface IBriviZoManager
    {
        /// <summary>Registers a connection string (and maps a document class to it); returns its connection ID.</summary>
        string AddConnection(SecureString connectionString, string documentClassName, string connectionToken = null);

        bool HasDocumentClassConnection(string documentClassName);

        string GetDocumentClassConnectionID(string documentClassName);

        bool DeleteConnection(string connectionID);

        /// <summary>Signs in to the repository once; throws when that fails.</summary>
        void ValidateConnection(string connectionID);

        void ValidateConnection(SecureString connectionString);

        bool RequiresCredentials(string connectionID);

        bool HasConnection(string connectionID);

        ConnectionInfo GetConnectionInfo(string connectionID);
    }
}
