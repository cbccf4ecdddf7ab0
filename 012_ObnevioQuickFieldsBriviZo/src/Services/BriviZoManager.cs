/*
 * Keeps a registry of repository connections keyed by an ID built from the parsed connection
 * string, plus a case-insensitive map from document class names to those IDs. AddConnection fills
 * both dictionaries under the write lock, and the lookup methods read them under the shared read
 * lock. GetConnection turns a stored entry into a new BriviZo session that the caller must
 * dispose. The services in this namespace open their sessions through it.
 */
using System;
using System.Threading;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.RepositoryAccess;
using System.Security;
using System.Collections.Generic;

namespace Obnevio.QuickFields.BriviZo.Services
{
  public class BriviZoManager : IBriviZoManager
  {
    /// <summary>
    /// Pairs the caller's SecureString with an optional token; both are set once in the constructor
    /// and read by GetConnection when a session is opened.
    /// </summary>
    private class ConnectionStruct
    {
      public ConnectionStruct(SecureString connectionString, string connectionToken)
      {
        this.ConnectionString = connectionString;
        this.ConnectionToken = connectionToken;
      }
      public SecureString ConnectionString { get; private set; }
      public string ConnectionToken { get; private set; }
    }

    /// <summary>
    /// Keyed by the upper-cased ID from CreateConnectionID; guarded, like documentClassConnections,
    /// by connectionLock.
    /// </summary>
    private Dictionary<string, ConnectionStruct> connections = new Dictionary<string, ConnectionStruct>();
    private Dictionary<string, string> documentClassConnections = new Dictionary<string, string>(); /* Maps document classes to connections */
    /// <summary>
    /// Lets readers such as HasConnection run concurrently, while AddConnection and
    /// DeleteConnection take exclusive access.
    /// </summary>
    private ReaderWriterLockSlim connectionLock = new ReaderWriterLockSlim();

    public string AddConnection(SecureString connectionString, string documentClassName, string connectionToken = null)
    {
      // Parsing and ID creation happen before the try block, so anything they throw escapes before
      // the dictionaries are touched and bypasses the handler below.
      ConnectionStringParts parts = ConnectionStringParts.Parse(Util.ConvertSecureStringToString(connectionString));
      string connectionID = this.CreateConnectionID(parts);
      try
      {
        connectionLock.EnterWriteLock();

        // First registration wins: adding the same server, database and user again returns the
        // same ID but keeps the stored string and token, even if a different token is passed.
        if (!connections.ContainsKey(connectionID))
        {
          connections[connectionID] = new ConnectionStruct(connectionString, connectionToken);
        }
        if (!string.IsNullOrEmpty(documentClassName))
        {
          // Names are upper-cased so lookups ignore case; a class already mapped keeps its first
          // connection, and a null or empty name adds no mapping.
          string templateUpper = documentClassName.ToUpper();
          if (!documentClassConnections.ContainsKey(templateUpper))
          {
            documentClassConnections.Add(templateUpper, connectionID);
          }
        }
      }
      catch (Exception e)
      {
        // The exception is passed to the application handler and then rethrown unchanged.
        e.HandleApplicationException();
        throw;
      }
      finally
      {
        connectionLock.ExitWriteLock();
      }
      return connectionID;
    }

    public bool HasDocumentClassConnection(string documentClassName)
    {
      try
      {
        connectionLock.EnterReadLock();

        // A null name throws from ToUpper; the finally block still releases the read lock.
        string templateUpper = documentClassName.ToUpper();
        return documentClassConnections.ContainsKey(templateUpper);
      }
      finally
      {
        connectionLock.ExitReadLock();
      }
    }

    public string GetDocumentClassConnectionID(string documentClassName)
    {
      if (documentClassName == null)
      {
        throw new ArgumentNullException("documentClassName");
      }

      try
      {
        connectionLock.EnterReadLock();

        string templateUpper = documentClassName.ToUpper();
        if (documentClassConnections.ContainsKey(templateUpper))
        {
          return documentClassConnections[templateUpper];
        }
      }
      finally
      {
        connectionLock.ExitReadLock();
      }
      // Reached only when the class has no mapping; the read lock has already been released by the
      // finally block.
      throw new ArgumentException("documentClassName");
    }

    public bool DeleteConnection(string connectionID)
    {
      try
      {
        connectionLock.EnterWriteLock();

        // Returns false for an unknown ID.
        return connections.Remove(connectionID);
      }
      finally
      {
        connectionLock.ExitWriteLock();
      }
    }

    public void ValidateConnection(string connectionID)
    {
      using (RepositoryAccess.BriviZo lfConn = this.GetConnection(connectionID))
      {
        lfConn.TestConnection();
      }
    }

    public void ValidateConnection(SecureString connectionString)
    {
      // Tests a string that need not be registered, with no token, and disposes the session
      // afterward.
      using (RepositoryAccess.BriviZo lfConn = RepositoryAccess.BriviZo.CreateConnection(Util.ConvertSecureStringToString(connectionString), null, null))
      {
        lfConn.TestConnection();
      }
    }

    public bool RequiresCredentials(string connectionID)
    {
      // Always false, whatever the ID, even one that is not registered.
      return false;
    }

    public bool HasConnection(string connectionID)
    {
      try
      {
        connectionLock.EnterReadLock();

        return connections.ContainsKey(connectionID);
      }
      finally
      {
        connectionLock.ExitReadLock();
      }
    }

    public ConnectionInfo GetConnectionInfo(string connectionID)
    {
      try
      {
        connectionLock.EnterReadLock();

        if (connections.ContainsKey(connectionID))
        {
          // Parses the stored string again on each call; an unknown ID yields null rather than an
          // exception.
          return new ConnectionInfo(ConnectionStringParts.Parse(Util.ConvertSecureStringToString(connections[connectionID].ConnectionString)));
        }
      }
      finally
      {
        connectionLock.ExitReadLock();
      }
      return null;
    }

    internal RepositoryAccess.BriviZo GetConnection(string connectionID)
    {
      try
      {
        connectionLock.EnterReadLock();

        if (connections.ContainsKey(connectionID))
        {
          ConnectionStruct connectionString = connections[connectionID];
          // Each call builds a new session from the stored string and token; the caller owns it
          // and must dispose it, as the using blocks in the other services do.
          return RepositoryAccess.BriviZo.CreateConnection(Util.ConvertSecureStringToString(connectionString.ConnectionString), null, connectionString.ConnectionToken);
        }
      }
      finally
      {
        connectionLock.ExitReadLock();
      }
      throw new ArgumentException("connectionID");
    }

    private string CreateConnectionID(ConnectionStringParts parts)
    {
      if (string.IsNullOrEmpty(parts.User))
      {
        // With Server "srv", Database "repo" and User "admin", the ID is "SRV_REPO_ADMIN_"
        // followed by the upper-cased UseLfds and UseCloud values; without a user that segment is
        // dropped, so different users of one database get different IDs.
        return string.Format("{0}_{1}_{2}_{3}", parts.Server, parts.Database, parts.UseLfds, parts.UseCloud).ToUpper();
      }
      else
      {
        return string.Format("{0}_{1}_{2}_{3}_{4}", parts.Server, parts.Database, parts.User, parts.UseLfds, parts.UseCloud).ToUpper();
      }
    }
  }
}
