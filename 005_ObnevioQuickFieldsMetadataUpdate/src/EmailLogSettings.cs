using System;
using System.Collections.Generic;
using Obnevio.Project;
using System.Net;
using System.Net.Sockets;
using Obnevio.BatchProcessor;
using Obnevio.BatchProcessor.ComponentModel;
using System.Windows;

namespace Obnevio.QuickFields.MetadataUpdater
{
    /// <summary>
    /// Contains settings for how the updater log is emailed.
    /// </summary>
    public class EmailLogSettings
    {
        private Settings wrappedSettings;

        /// <summary>
        /// Creates an instance of <see cref="EmailLogSettings"/>.
        /// </summary>
        public EmailLogSettings()
        {
            wrappedSettings = BaseProject.Settings["BaseQFAddInSettings"];
        }

        /// <summary>
        /// Gets or sets if the updater log should be emailed.
        /// </summary>
        public bool EmailUpdateLog
        {
            get { return wrappedSettings.GetSetting<bool>("EmailUpdateLog", false); }
            set { wrappedSettings.SetSetting("EmailUpdateLog", value); }
        }

        /// <summary>
        /// Only email the log if the update has a conflict.
        /// </summary>
        public bool OnlyIfConflict
        {
            get { return wrappedSettings.GetSetting<bool>("OnlyIfConflict", false); }
            set { wrappedSettings.SetSetting("OnlyIfConflict", value); }
        }

        /// <summary>
        /// Only email the log if properties were added and/or removed.
        /// </summary>
        public bool OnlyIfAddedOrRemoved
        {
            get { return wrappedSettings.GetSetting<bool>("OnlyIfAddedOrRemoved", false); }
            set { wrappedSettings.SetSetting("OnlyIfAddedOrRemoved", value); }
        }


        /// <summary>
        /// Only email the log if the update is being run unattended.
        /// </summary>
        public bool OnlyIfUnattended
        {
            get { return wrappedSettings.GetSetting<bool>("OnlyIfUnattended", false); }
            set { wrappedSettings.SetSetting("OnlyIfUnattended", value); }
        }

        /// <summary>
        /// Gets or sets the email addresses to send the email to.
        /// </summary>
        public string ToList
        {
            get { return wrappedSettings.GetSetting<string>("ToList", string.Empty); }
            set { wrappedSettings.SetSetting("ToList", value); }
        }

        /// <summary>
        /// Gets or sets the email addresses that should be copied on the email.
        /// </summary>
        public string CCList
        {
            get { return wrappedSettings.GetSetting<string>("CCList", string.Empty); }
            set { wrappedSettings.SetSetting("CCList", value); }
        }

        /// <summary>
        /// Gets or sets the subject of the email.
        /// </summary>
        public string EmailSubject
        {
            get { return wrappedSettings.GetSetting<string>("EmailSubject", string.Empty); }
            set { wrappedSettings.SetSetting("EmailSubject", value); }
        }

        /// <summary>
        /// Gets or sets the body of the email.
        /// </summary>
        public string EmailBody
        {
            get { return wrappedSettings.GetSetting<string>("EmailBody", string.Empty); }
            set { wrappedSettings.SetSetting("EmailBody", value); }
        }

        /// <summary>
        /// Creates a token map used to resolve tokens in the email.
        /// </summary>
        /// <returns>A token map containing the session id's, names, paths, host IP's, user names and host names.</returns>
        public Dictionary<string, object> CreateTokenMap()
        {
            Dictionary<string, object> tokenMap = new Dictionary<string, object>();

            // Throws if there is no current session or it is not a Session.
            tokenMap[Resources.SessionIdToken] = ((Session)QFManager.CurrentSession).SessionId.ToString();
            tokenMap[Resources.SessionNameToken] = ((Session)QFManager.CurrentSession).Name;
            tokenMap[Resources.SessionPathToken] = ((Session)QFManager.CurrentSession).Path;

            // Failures in DNS lookup are swallowed, so the IP token is simply absent from the map.
            try
            {
                IPAddress[] ips = Dns.GetHostAddresses(Dns.GetHostName());
                List<string> ipList = new List<string>();
                // Loopback addresses are dropped; the token holds an array, possibly empty.
                foreach (IPAddress ip in ips)
                    if (!IPAddress.IsLoopback(ip))
                        ipList.Add(ip.ToString());

                tokenMap[Resources.IPToken] = ipList.ToArray();
            }
            catch
            {
            }

            tokenMap[Resources.WinUserToken] = Environment.UserName;
            tokenMap[Resources.ComputerToken] = Environment.MachineName;

            return tokenMap;
        }
    }
}
