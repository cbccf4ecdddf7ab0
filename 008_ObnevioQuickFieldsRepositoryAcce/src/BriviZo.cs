using System;
using System.Collections.Generic;
using System.Threading;
using Obnevio.RepositoryAccess;
using Obnevio.QuickFields.Connection;
using System.ComponentModel;
using Obnevio.LoginWinFormsUserControl;
using Obnevio.QuickFields.Connection.Models.Application;
using System.Linq;
using System.Configuration;
using Obnevio.SecurityTokenService;
using Obnevio.QuickFields.RepositoryAccess.ExceptionHandling;
using Session = Obnevio.RepositoryAccess.Session;
using LicenseException = System.ComponentModel.LicenseException;

namespace Obnevio.QuickFields.RepositoryAccess
{
    /// <summary>
    /// A helper class to make the initial Obnevio connection.
    /// </summary>
    public class BriviZo : IDisposable
    {
        /// <summary>
        /// The count of open sessions is shared across all instances and is only read or changed
        /// under lockObj.
        /// </summary>
        private static int countConnected = 0;
        private static int maxConnections = 0;
        private static int maxAttempts = 0;
        private static int sleepTime = 0;
        private static object lockObj = new object();
        private const int defaultMaxAttempts = 1;
        private const int defaultSleepTime = 1000;
        private const int defaultMaxConnections = 100;
        private readonly List<string> validServerSerials;
        private Session session;
        private string connectionString;
        private string connectionToken;
        private int attempts;

        /// <summary>
        /// Maximum number of times to retry the connection if it fails to connect.
        /// </summary>
        public static int MaxAttempts
        {
            // Zero means not yet loaded, so a configured value of 0 or a missing setting falls
            // back to the default. Negative values are kept as they are.
            get
            {
                // Return cached value if already loaded
                if (maxAttempts == 0)
                {
                    // Try loading from app.config file
                    try
                    {
                        // Convert.ToInt32 of a missing setting (null) gives 0, and the check below
                        // turns that into the default.
                        maxAttempts = Convert.ToInt32(ConfigurationManager.AppSettings["ObnevioServerConnectionMaxAttempts"]);
                    }
                    catch
                    {
                        maxAttempts = defaultMaxAttempts;
                    }

                    // Check for bad values in app.config
                    maxAttempts = maxAttempts == 0 ? defaultMaxAttempts : maxAttempts;
                }

                return maxAttempts;
            }
        }

        /// <summary>
        /// Time in milliseconds to wait between connection attempts if it fails to connect.
        /// </summary>
        public static int SleepTime
        {
            get
            {
                // Return cached value if already loaded or did not have a valid value from app.config
                if (sleepTime == 0)
                {
                    // Try loading from app.config file
                    try
                    {
                        sleepTime = Convert.ToInt32(ConfigurationManager.AppSettings["ObnevioServerConnectionAttemptSleepTime"]);
                    }
                    catch
                    {
                        sleepTime = defaultSleepTime;
                    }

                    // Check for bad values in app.config
                    sleepTime = sleepTime == 0 ? defaultSleepTime : sleepTime;
                }

                return sleepTime;
            }
        }

        /// <summary>
        /// Maximum number of simultaneous repository connections.
        /// </summary>
        public static int MaxConnections
        {
            get
            {
                // Return cached value if already loaded or did not have a valid value from app.config
                if (maxConnections == 0)
                {
                    // Try loading from app.config file
                    try
                    {
                        maxConnections = Convert.ToInt32(ConfigurationManager.AppSettings["ObnevioServerMaxConnections"]);
                    }
                    catch
                    {
                        maxConnections = defaultMaxConnections;
                    }

                    // Check for bad values in app.config
                    maxConnections = maxConnections == 0 ? defaultMaxConnections : maxConnections;
                }

                return maxConnections;
            }
        }

        /// <summary>
        /// Constructor for the BriviZo class.
        /// </summary>
        /// <param name="connectionString">The connectionString to connect using.</param>
        /// <param name="validServerSerials">A list of valid server serials.</param>
        /// <param name="connectionToken">The connection token.</param>
        private BriviZo(string connectionString, IEnumerable<string> validServerSerials, string connectionToken)
        {
            this.connectionString = connectionString;
            this.validServerSerials = new List<string>();
            this.connectionToken = connectionToken;

            if (validServerSerials != null)
            {
                this.validServerSerials.AddRange(validServerSerials);
            }
        }

        private Session Session
        {
            get
            {
                // The session is created lazily on first access and then reused until Dispose.
                if (session is null)
                {
                    try
                    {
                        // Initialize connection parameters
                        string server = string.Empty;
                        string database = string.Empty;
                        string repositoryName = string.Empty;
                        string userName = string.Empty;
                        string password = string.Empty;

                        bool useSSL = false;
                        bool useCloud = false;
                        string authToken = string.Empty;

                        bool useLfds = false;

                        // Get connection strings from URL
                        if (!string.IsNullOrWhiteSpace(connectionString))
                        {
                            var connectionStringParts = ConnectionStringParts.Parse(connectionString);
                            server = connectionStringParts.Server;
                            database = connectionStringParts.Database;
                            repositoryName = connectionStringParts.ApplicationName;
                            userName = connectionStringParts.User is null ? userName : connectionStringParts.User;
                            // The password is converted out of its secure string form only when it
                            // is present.
                            password = connectionStringParts.Password is null ? password : Connection.Util.ConvertSecureStringToString(connectionStringParts.Password);
                            useSSL = connectionStringParts.UseSSL;
                            useCloud = connectionStringParts.UseCloud;
                            authToken = connectionStringParts.SessionKey;
                            useLfds = connectionStringParts.UseLfds;
                        }

                        // Both a server and a database are required for every login method.
                        if (string.IsNullOrWhiteSpace(server) || string.IsNullOrWhiteSpace(database))
                        {
                            throw new InvalidOperationException(Resources.InvalidBriviZo);
                        }

                        // Retry the connection up to the maximum number of attempts
                        while (attempts < MaxAttempts)
                        {
                            if (attempts > 0)
                            {
                                Thread.Sleep(SleepTime);
                            }

                            attempts++;

                            Session tempSession = new Session();
                            tempSession.ApplicationName = repositoryName;

                            // The connection limit check and the login happen together under one
                            // lock, so concurrent logins are serialized.
                            lock (lockObj)
                            {
                                // When the limit has been reached, this attempt does nothing and
                                // the loop sleeps and tries again.
                                if (countConnected < MaxConnections)
                                {
                                    if (useCloud)
                                    {
                                        // A cloud login uses the session key as the ticket,
                                        // against the cloud domain over https.
                                        CloudTicket ticket = new CloudTicket(authToken, new Uri("https://" + LoginHelper.GetCloudDomain()));
                                        tempSession.LogIn(database, ticket);
                                        countConnected++;
                                    }
                                    else if (useLfds && !string.IsNullOrEmpty(userName))
                                    {
                                        var lfdsStsUri = LFDSCacheHelper.GetLfdsStsUri(server, database, SR.ProductName, isSecurePort: useSSL);
                                        var creds = LFDSCacheHelper.GetCachedCredentials(lfdsStsUri, userName);
                                        if (!string.IsNullOrEmpty(creds?.SessionToken))
                                        {
                                            Ticket ticket = new Ticket(creds.CreateSamlFromSessionToken());
                                            var repoReg = new RepositoryRegistration(server, database)
                                            {
                                                UseTls = useSSL
                                            };
                                            tempSession.LogIn(repoReg, ticket);
                                            countConnected++;
                                        }
                                        else
                                        {
                                            // Throwing inside the loop ends every remaining retry.
                                            throw new Exception(Resources.CannotLoadCacheFromWebtoolsAgent);
                                        }
                                    }
                                    else
                                    {
                                        RepositoryRegistration repoReg = new RepositoryRegistration(server, database)
                                        {
                                            UseTls = useSSL
                                        };

                                        if (string.IsNullOrEmpty(userName))
                                        {
                                            tempSession.LogIn(repoReg);
                                            countConnected++;
                                        }
                                        else
                                        {
                                            tempSession.LogIn(userName, password, repoReg);
                                            countConnected++;
                                        }
                                    }

                                    // The serial check runs after a login has succeeded and been
                                    // counted. When it fails, countConnected stays raised and the
                                    // session is not kept.
                                    if (validServerSerials != null && validServerSerials.Count > 0 && !validServerSerials.Contains(tempSession.Repository.GetServer().Serial))
                                    {
                                        throw new LicenseException(GetType(), this, string.Format(Resources.InvalidServerSerialError, server));
                                    }

                                    session = tempSession;
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception error)
                    {
                        // Exceptions are passed to the shared handler and then rethrown.
                        error.HandleApplicationException();
                        throw error;
                    }
                }

                // This is reached when every attempt found the connection limit full.
                if (session is null)
                {
                    throw new InvalidOperationException(Resources.InvalidBriviZo);
                }

                return session;
            }
        }

        /// <summary>
        /// Converts the BriviZo into a Session.
        /// </summary>
        /// <param name="lfConn">A BriviZo to convert.</param>
        /// <returns>A valid session created from the Obnevio connection.</returns>
        public static implicit operator Session(BriviZo lfConn)
        {
            return lfConn.Session;
        }

        /// <summary>
        /// Converts the BriviZo into an ISession.
        /// </summary>
        public ISession ISession
        {
            get { return Session; }
        }

        /// <summary>
        /// Create a BriviZo object out of a connection string.
        /// </summary>
        /// <param name="connectionString">The string that is required to make a connection.</param>
        /// <param name="validServerSerials">A list of valid server serials.</param>
        /// <param name="connectionToken">A parameter that is not implemented in this version of Quick Fields</param>
        /// <returns>A new connection, or null if the connection string is empty.</returns>
        public static BriviZo CreateConnection(string connectionString, IEnumerable<string> validServerSerials = null, string connectionToken = null)
        {
            return string.IsNullOrEmpty(connectionString)
                ? null
                : new BriviZo(connectionString, validServerSerials, connectionToken);
        }


        /// <summary>
        /// Helper for creating a connection.
        /// </summary>
        public void TestConnection()
        {
            // Reading Session forces a login. A successful login is closed again straight away and
            // releases its connection slot.
            if (Session != null)
            {
                Dispose();
            }
        }

        /// <summary>
        /// Dispose of the Session that was created for the connection.
        /// </summary>
        public void Dispose()
        {
            // The connection slot is released only when LogOut succeeds. The field is always
            // cleared, so the next access to Session logs in again.
            if (session != null)
            {
                try
                {
                    session.LogOut();
                    lock (lockObj)
                    {
                        countConnected--;
                    }
                }
                catch
                {
                    // ignore
                }
            }
            session = null;
        }
    }
}
