/*
 * Holds the pieces of a semicolon-separated connection string and converts between the text and
 * the parts. Parse walks the text one character at a time. It joins any segment that does not
 * begin with a known keyword onto the one before it, and assigns each completed segment to a
 * property. ToSecureString rebuilds the text from the properties in one of two layouts, chosen by
 * whether User is set; the password reaches the output only in the User layout. The public
 * constructor fills every property directly, while Parse starts from the private empty instance.
 */
using System;
using System.Security;
using System.Collections.Generic;

namespace Obnevio.QuickFields.Connection
{
    public sealed class ConnectionStringParts
    {
        public string Database { get; private set; }
        public string Server { get; private set; }
        public string User { get; private set; }
        public SecureString Password { get; private set; }
        public string ApplicationName { get; private set; }
        public bool UseSSL { get; private set; }
        /// <summary>
        /// Parse leaves this null when no SessionKey segment appears, while the public constructor
        /// defaults it to the empty string; ToSecureString treats both as absent.
        /// </summary>
        public string SessionKey { get; private set; }
        public bool UseCloud { get; private set; }
        public bool UseLfds { get; private set; }
        public bool RequestCredentials { get; private set; }

        public ConnectionStringParts(
            string server,
            string database,
            string user,
            SecureString password,
            string applicationName = null,
            bool useSSL = false,
            bool requestCredentials = false,
            bool useCloud = false,
            bool useLfds = false,
            string sessionKey = "")
        {
            Server = server;
            Database = database;
            User = user;
            Password = password;
            ApplicationName = applicationName;
            UseSSL = useSSL;
            RequestCredentials = requestCredentials;
            UseCloud = useCloud;
            SessionKey = sessionKey;
            UseLfds = useLfds;
        }

        /// <summary>
        /// Used only by Parse, which starts with null strings, a null Password and all flags false,
        /// then overwrites whatever segments it finds.
        /// </summary>
        private ConnectionStringParts() { }

        /// <summary>
        /// ApplicationName is not written in either layout. With a user, SessionKey is written
        /// whenever it is non-empty and RequestCredentials is left out. Without a user, SessionKey
        /// is written only together with UseCloud, and no password appears.
        /// </summary>
        public SecureString ToSecureString()
        {
            if (!string.IsNullOrEmpty(User))
            {
                SecureString connString = null;
                if (Password != null)
                {
                    // Copying leaves the stored Password untouched while the prefix is inserted in
                    // front of its characters and more text is appended.
                    connString = Password.Copy();
                }
                else
                {
                    connString = new SecureString();
                }

                string firstPart = $"Server={Server};Database={Database};User={User};Password=";
                // Inserting at increasing positions keeps the prefix in order ahead of the copied
                // password, so password pw with server s, database d and user u yields
                // Server=s;Database=d;User=u;Password=pw.
                int i = 0;
                foreach (char c in firstPart)
                {
                    connString.InsertAt(i, c);
                    i++;
                }

                // Closes the password value; every later segment carries its own trailing
                // semicolon.
                connString.AppendChar(';');

                if (UseSSL)
                {
                    string sslString = "UseSSL;";
                    foreach (char c in sslString)
                    {
                        connString.AppendChar(c);
                    }
                }

                if (UseCloud)
                {
                    string cloudString = "UseCloud;";
                    foreach (char c in cloudString)
                    {
                        connString.AppendChar(c);
                    }
                }

                if (!string.IsNullOrEmpty(SessionKey))
                {
                    string sessionKeyString = $"SessionKey={SessionKey};";
                    foreach (char c in sessionKeyString)
                    {
                        connString.AppendChar(c);
                    }
                }

                if (UseLfds)
                {
                    string lfdsString = "UseLfds;";
                    foreach (char c in lfdsString)
                    {
                        connString.AppendChar(c);
                    }
                }

                return connString;
            }
            else
            {
                // For example, server s, database d and UseCloud with session key k, with no user,
                // give Server=s;Database=d;UseCloud;SessionKey=k;.
                string connString = $"Server={Server};Database={Database};";
                if (UseSSL)
                {
                    connString += "UseSSL;";
                }

                if (UseCloud)
                {
                    connString += "UseCloud;";
                    if (!string.IsNullOrEmpty(SessionKey))
                    {
                        connString += $"SessionKey={SessionKey};";
                    }
                }

                if(UseLfds)
                {
                    connString += "UseLfds;";
                }

                if (RequestCredentials)
                {
                    connString += "RequestCredentials;";
                }

                // Here the whole text exists as an ordinary string before this conversion, unlike
                // the user layout, which builds the SecureString directly.
                return Util.ConvertStringToSecureString(connString);
            }
        }

        /// <summary>
        /// Keyword matching ignores case, and a segment is recognised only when its text begins
        /// with a keyword. A repeated keyword overwrites the earlier value, so the last occurrence
        /// wins.
        /// </summary>
        public static ConnectionStringParts Parse(string connectionString)
        {
            ConnectionStringParts connParts = new ConnectionStringParts();

            // Calling Trim on a null argument throws NullReferenceException, so callers must pass
            // a string.
            connectionString = connectionString.Trim();
            // A last part with no closing semicolon is only flushed when one follows it.
            if (!connectionString.EndsWith(";"))
            {
                connectionString += ";";
            }
            // preSemicolon holds the segment waiting to be applied; postSemicolon collects the
            // characters since the last semicolon.
            string preSemicolon = "";
            string postSemicolon = "";
            List<string> connParams = new List<string>() { "Server=", "Database=", "User=", "Password=", "Application Name=", "UseSSL", "RequestCredentials", "UseCloud", "UseLfds", "SessionKey=" };
            // The loop runs one step past the end, where curChar stays a semicolon, so the held
            // segment is applied even though no keyword follows it.
            for (int i = 0; i <= connectionString.Length; i++)
            {
                char curChar = ';';
                if (i < connectionString.Length)
                {
                    curChar = connectionString[i];
                }

                // If we hit a semicolon or the end of the string, make sure postSemicolon contains the full conn part
                if (curChar != ';')
                {
                    postSemicolon += curChar.ToString();
                }
                else if (connParams.Exists(n => { return postSemicolon.StartsWith(n, StringComparison.InvariantCultureIgnoreCase); })
                    || i == connectionString.Length)
                {
                    // If preSemicolon is a server/database/etc, set the appropriate properties
                    if (!string.IsNullOrWhiteSpace(preSemicolon))
                    {
                        // The held segment is complete because a keyword segment or the end
                        // follows it; leading spaces are dropped before dispatch, and a segment
                        // matching no keyword is discarded.
                        preSemicolon = preSemicolon.TrimStart();
                        if (preSemicolon.StartsWith("Server", StringComparison.InvariantCultureIgnoreCase))
                        {
                            connParts.Server = GetConnectionValue(preSemicolon);
                        }
                        else if (preSemicolon.StartsWith("Database", StringComparison.InvariantCultureIgnoreCase))
                        {
                            connParts.Database = GetConnectionValue(preSemicolon);
                        }
                        else if (preSemicolon.StartsWith("User", StringComparison.InvariantCultureIgnoreCase))
                        {
                            connParts.User = GetConnectionValue(preSemicolon);
                        }
                        else if (preSemicolon.StartsWith("Password", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // A fresh SecureString is built from the value's characters each time
                            // a Password segment is applied.
                            connParts.Password = new SecureString();
                            string userPass = GetConnectionValue(preSemicolon);
                            foreach (char c in userPass)
                            {
                                connParts.Password.AppendChar(c);
                            }
                        }
                        else if (preSemicolon.StartsWith("Application Name", StringComparison.InvariantCultureIgnoreCase))
                        {
                            connParts.ApplicationName = GetConnectionValue(preSemicolon);
                        }
                        else if (preSemicolon.StartsWith("UseSSL", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Flags are set by the keyword's presence alone; any text after it,
                            // such as =false, is not read.
                            connParts.UseSSL = true;
                        }
                        else if (preSemicolon.StartsWith("RequestCredentials", StringComparison.InvariantCultureIgnoreCase))
                        {
                            connParts.RequestCredentials = true;
                        }
                        else if (preSemicolon.StartsWith("UseCloud", StringComparison.InvariantCultureIgnoreCase))
                        {
                            connParts.UseCloud = true;
                        }
                        else if (preSemicolon.StartsWith("SessionKey", StringComparison.InvariantCultureIgnoreCase))
                        {
                            connParts.SessionKey = GetConnectionValue(preSemicolon);
                        }
                        else if (preSemicolon.StartsWith("UseLfds", StringComparison.InvariantCultureIgnoreCase))
                        {
                            connParts.UseLfds = true;
                        }
                    }

                    // Start new semicolon part, we found our keyword
                    preSemicolon = postSemicolon;
                    postSemicolon = "";
                }
                else
                {
                    // If we have more after the connection value, just add the semicolon and continue
                    if (preSemicolon != "")
                    {
                        // A segment that does not start with a keyword belongs to the held value,
                        // so its semicolon is restored: Password=a;b;Server=x gives the password
                        // a;b, because b is joined back before Server= triggers the assignment.
                        preSemicolon += ";";
                    }
                    preSemicolon += postSemicolon;
                    postSemicolon = "";
                }
            }
            return connParts;
        }

        /// <summary>
        /// Returns everything after the first equals sign by rejoining the split pieces:
        /// SessionKey=ab== splits into SessionKey, ab, empty and empty, and returns ab==; a part
        /// with no equals sign returns the empty string.
        /// </summary>
        private static string GetConnectionValue(string connPart)
        {
            string[] parts = connPart.Split('=');
            if (parts != null && parts.Length > 0)
            {
                string retVal = "";
                for (int i = 1; i < parts.Length; i++)
                {
                    retVal += parts[i] + (i == parts.Length - 1 ? "" : "=");
                }

                return retVal;
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
