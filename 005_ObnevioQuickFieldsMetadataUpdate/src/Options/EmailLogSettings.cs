/*
 * Holds the options for emailing an update log: whether to send it, the conditions for sending,
 * the recipients, the subject and the body. The static constructor fills one shared static
 * instance with defaults a single time, and Clone hands out separate copies of those defaults.
 */
namespace Obnevio.QuickFields.MetadataUpdater.Options
{
    public class EmailLogSettings
    {
        #region properties
        /// <summary>
        /// Shared default instance filled by the static constructor; instances created with new
        /// start with false flags and null strings instead.
        /// </summary>
        private static EmailLogSettings settings;

        public bool EmailUpdateLog { get; set; }
        public bool OnlyIfConflict { get; set; }
        public bool OnlyIfAddedOrRemoved { get; set; }
        public bool OnlyIfUnattended { get; set; }
        public string ToList { get; set; }
        public string CCList { get; set; }
        public string EmailSubject { get; set;}
        public string EmailBody { get; set; }
        #endregion


        static EmailLogSettings()
        {
            EmailLogSettings.settings = new EmailLogSettings();
            EmailLogSettings.settings.EmailUpdateLog = true;
            EmailLogSettings.settings.OnlyIfConflict = true;
            EmailLogSettings.settings.OnlyIfAddedOrRemoved = true;
            EmailLogSettings.settings.OnlyIfUnattended = true;
            EmailLogSettings.settings.ToList = string.Empty;
            EmailLogSettings.settings.CCList = string.Empty;
            // The subject text is built once, during type initialization, from the two values as
            // they are at that moment.
            EmailLogSettings.settings.EmailSubject = $"{Resources.Updater}: "+"[!SMTP: " + $"{UpdateOptions.RESOURCE_UPDATE_NAME}]";
            // This literal has no $ prefix, so ${ComponentUpdater:UpdateLog} is stored exactly as
            // written and is not interpolated.
            EmailLogSettings.settings.EmailBody = "${ComponentUpdater:UpdateLog}";
        }

        /// <summary>
        /// Copies the static defaults, not the values of the instance it is called on, so every
        /// instance returns the same default values. The result is a separate object, so editing it
        /// leaves the defaults untouched.
        /// </summary>
        public EmailLogSettings Clone()
        {
            EmailLogSettings emailLogSettings = new EmailLogSettings();
            emailLogSettings.EmailUpdateLog = settings.EmailUpdateLog;
            emailLogSettings.OnlyIfConflict = settings.OnlyIfConflict;
            emailLogSettings.OnlyIfAddedOrRemoved = settings.OnlyIfAddedOrRemoved;
            emailLogSettings.OnlyIfUnattended = settings.OnlyIfUnattended;
            emailLogSettings.ToList = settings.ToList;
            emailLogSettings.CCList = settings.CCList;
            emailLogSettings.EmailSubject = settings.EmailSubject;
            emailLogSettings.EmailBody = settings.EmailBody;
            return emailLogSettings;
        }
    }
}
