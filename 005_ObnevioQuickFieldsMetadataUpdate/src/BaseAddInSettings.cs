using System;
using Obnevio.Project;
using System.Windows;
using Obnevio.BatchProcessor;
using Obnevio.QuickFields.Runtime;

namespace Obnevio.QuickFields.MetadataUpdater
{
    /// <summary>
    /// Contains setting values that are shared by all updater addins.
    /// </summary>
    public class BaseAddInSettings
    {
        private Settings wrappedSettings;

        /// <summary>
        /// Creates a new instance of <see cref="BaseAddInSettings"/>.
        /// </summary>
        public BaseAddInSettings()
        {
            // Both settings classes read the same "BaseQFAddInSettings" section, so their keys
            // must not collide.
            wrappedSettings = BaseProject.Settings["BaseQFAddInSettings"];
        }
        /// <summary>
        /// Gets or sets if the log of the session checkin updater should be saved to a file.
        /// </summary>
        public bool LogEvents
        {
            get { return wrappedSettings.GetSetting<bool>("LogEvents", true); }
            set { wrappedSettings.SetSetting("LogEvents", value); }
        }

        /// <summary>
        /// Gets or sets if logs should be automatically cleaned up.
        /// </summary>
        public bool CleanUpdateLogs
        {
            // The property name and the stored key differ ("CleanUpdateLog"); renaming either
            // breaks existing saved values.
            get { return wrappedSettings.GetSetting<bool>("CleanUpdateLog", true); }
            set { wrappedSettings.SetSetting("CleanUpdateLog", value); }
        }

        /// <summary>
        /// Gets or sets the time to keep updater logs.
        /// </summary>
        public int TimeToLiveInDays
        {
            // Zero or a negative value gives a zero or negative span in TimeToLive and is not
            // rejected here.
            get { return wrappedSettings.GetSetting<int>("TimeToLive", 7); }
            set { wrappedSettings.SetSetting("TimeToLive", value); }
        }

        /// <summary>
        /// Gets the <see cref="TimeSpan"/> that is used to create the log.
        /// </summary>
        public TimeSpan TimeToLive
        {
            get { return TimeSpan.FromDays(TimeToLiveInDays); }
        }

        /// <summary>
        /// Gets or sets the directory updater logs are written to.
        /// </summary>
        public string Directory
        {
            // Defaults to the application settings path when no directory has been saved.
            get { return wrappedSettings.GetSetting<string>("Directory", BPManager.Application.AppInfo.SettingsPath); }
            set { wrappedSettings.SetSetting("Directory", value); }
        }

        /// <summary>
        /// Gets or sets the name of the subdirectory updater logs are written to.
        /// </summary>
        public string UniqueDirectory
        {
            get { return wrappedSettings.GetSetting<string>("UniqueDirectory", "UpdateLogs"); }
            set { wrappedSettings.SetSetting("UniqueDirectory", value); }
        }

        /// <summary>
        /// Gets or sets if the updater dialog should be closed after the update is finished.
        /// </summary>
        public bool AutoCloseUpdateDialog
        {
            get { return wrappedSettings.GetSetting<bool>("AutoCloseUpdateDialog", true); }
            set { wrappedSettings.SetSetting("AutoCloseUpdateDialog", value); }
        }

        /// <summary>
        /// Gets or sets if the dialog should be kept open when there is a conflict.
        /// </summary>
        public bool KeepDialogOpenIfConflict
        {
            get { return wrappedSettings.GetSetting<bool>("KeepDialogOpenIfConflict", true); }
            set { wrappedSettings.SetSetting("KeepDialogOpenIfConflict", value); }
        }

        /// <summary>
        /// Gets or sets if the dialog should be kept open if properties were added and/or removed.
        /// </summary>
        public bool KeepDialogOpenIfAddOrRemove
        {
            get { return wrappedSettings.GetSetting<bool>("KeepDialogOpenIfAddOrRemove", true); }
            set { wrappedSettings.SetSetting("KeepDialogOpenIfAddOrRemove", value); }
        }

        /// <summary>
        /// Gets or sets if it should run the update when the session opens.
        /// </summary>
        public bool RunUpdateWhenSessionOpens
        {
            get { return wrappedSettings.GetSetting<bool>("RunUpdateWhenSessionOpens", true); }
            set { wrappedSettings.SetSetting("RunUpdateWhenSessionOpens", value); }
        }

        /// <summary>
        /// Gets or sets if the update should only be run once a day.
        /// </summary>
        public bool UpdateOnceADay
        {
            get { return wrappedSettings.GetSetting<bool>("UpdateOnceADay", true); }
            set { wrappedSettings.SetSetting("UpdateOnceADay", value); }
        }

        /// <summary>
        /// Gets if the session was updated today.  
        /// </summary>
        /// <param name="item">The session item to check.</param>
        /// <returns>True if the session has been updated once today.</returns>
        public bool UpdatedToday(object item)
        {
            // Non-session items, or the once-a-day setting being off, always report "not updated
            // today".
            ISessionItem si = item as ISessionItem;

            if (si != null && UpdateOnceADay)
            {
                var sm = BPManager.Instance.FindSession(si);

                if (sm != null)
                {
                    var session = QFSessionManager.Instance.FindSession(sm.SessionId);

                    // Recovered sessions are never treated as already updated, so they always
                    // rerun the update.
                    if (session != null && !session.IsRecoveredSession && session.HasOtherProperties && session.OtherProperties.ContainsKey("SessionMetadataUpdatedAt"))
                    {
                        // Both checks must hold: under 20 hours and the same UTC weekday. An
                        // update at 23:00 UTC is not "today" at 01:00 UTC the next day, even
                        // though only 2 hours passed.
                        TimeSpan allowedDifference = TimeSpan.FromHours(20.0);
                        // The stored value is UTC ticks written by SetLastUpdateTime; any other
                        // type stored under this key fails the cast.
                        long ticks = (long)(session.OtherProperties["SessionMetadataUpdatedAt"]);
                        DateTime updateTime = new DateTime(ticks, DateTimeKind.Utc);
                        DateTime now = DateTime.UtcNow;

                        return (now - updateTime) < allowedDifference && now.DayOfWeek == updateTime.DayOfWeek;
                    }
                }
            }

            return false;
        }

      

        /// <summary>
        /// Sets the time the session was updated.
        /// </summary>
        /// <param name="item">The item the execution with.</param>
        public void SetLastUpdateTime(object item)
        {
            // Items that are not session items, or sessions that cannot be found, leave no
            // timestamp.
            ISessionItem si = item as ISessionItem;

            if (si != null)
            {
                var sm = BPManager.Instance.FindSession(si);

                if (sm != null)
                {
                    var session = QFSessionManager.Instance.FindSession(sm.SessionId);
                    if (session != null)
                        session.OtherProperties["SessionMetadataUpdatedAt"] = DateTime.UtcNow.Ticks;
                }
            }
        }
    }
}
