/*
 * Exposes the output-view colors kept in the project's "UpdaterDisplaySettings" group as an
 * IOutputViewTheme. Each color property reads its value through GetSetting with a fixed system or
 * named color passed as the default, and writes through SetSetting under the same key.
 * Message-type colors go through GetMessageTypeColor and SetMessageTypeColor, which map several
 * message types onto a shared set of setting keys, so a change to one type's color can change
 * another's.
 */
using Obnevio.Project;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.BatchProcessor.ComponentModel.Design;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.QuickFields.MetadataUpdater
{
    /// <summary>
    /// Represents a <see cref="IOutputViewTheme"/> that stores information about
    /// recent updates.
    /// </summary>
    internal class UpdateLogSettings : IOutputViewTheme
    {
        /// <summary>
        /// Settings group fetched once in the constructor; every getter and setter below reads and
        /// writes through this one instance.
        /// </summary>
        Settings wrappedSettings;

        /// <summary>
        /// Creates a new <see cref="UpdateLogSettings"/> using the <see cref="BaseProject"/> settings.
        /// </summary>
        public UpdateLogSettings()
        {
            wrappedSettings = BaseProject.Settings["UpdaterDisplaySettings"];
        }

        /// <summary>
        /// Gets or sets the background color for the view.
        /// </summary>
        public Color OutputViewBackColor
        {
            // SystemColors.Window is passed as the default argument, so the fallback follows the
            // system theme rather than a fixed color.
            get { return wrappedSettings.GetSetting("OutputViewBackColor", SystemColors.Window); }
            set { wrappedSettings.SetSetting("OutputViewBackColor", value); }
        }

        /// <summary>
        /// Gets or sets a <see cref="Color"/> metadata for the default text font color.
        /// </summary>
        public Color OutputViewTextColor
        {
            get { return wrappedSettings.GetSetting("OutputViewTextColor", SystemColors.ControlText); }
            set { wrappedSettings.SetSetting("OutputViewTextColor", value); }
        }

        /// <summary>
        /// The six interface color properties are explicit implementations, so callers reach them
        /// only through IOutputViewTheme; each delegates to GetMessageTypeColor.
        /// </summary>
        Color IOutputViewTheme.ErrorMessageColor
        {
            get { return GetMessageTypeColor(OutputMessageType.Error); }
        }

        Color IOutputViewTheme.WarningMessageColor
        {
            get { return GetMessageTypeColor(OutputMessageType.Warning); }
        }

        Color IOutputViewTheme.InformationMessageColor
        {
            get { return GetMessageTypeColor(OutputMessageType.Information); }
        }

        Color IOutputViewTheme.TokenMessageColor
        {
            get { return GetMessageTypeColor(OutputMessageType.Token); }
        }

        Color IOutputViewTheme.ProcessingSummaryColor
        {
            get { return GetMessageTypeColor(OutputMessageType.ProccessingSummary); }
        }

        Color IOutputViewTheme.ProcessNameColor
        {
            get { return GetMessageTypeColor(OutputMessageType.ProcessName); }
        }

        /// <summary>
        /// Token returns false here even though TokenMessageColor exists; it also falls to the
        /// default branch of GetMessageTypeColor and yields Black.
        /// </summary>
        public bool IsMessageTypeSupported(OutputMessageType messageType)
        {
            switch (messageType)
            {
                case OutputMessageType.Error:
                case OutputMessageType.Warning:
                case OutputMessageType.Information:
                case OutputMessageType.ProccessingSummary:
                case OutputMessageType.ProcessName:
                    return true;

                case OutputMessageType.Token:
                case OutputMessageType.Removed:
                default:
                    return false;
            }
        }

        /// <summary>
        /// Error shares a key with Conflict and Warning with Modified. For example, Warning reads
        /// "OutputMessageType_Modified" with Blue as the default, the same key and default Modified
        /// uses.
        /// </summary>
        public Color GetMessageTypeColor(OutputMessageType messageType)
        {
            switch (messageType)
            {
                case OutputMessageType.Error:
                case OutputMessageType.Conflict:
                    return wrappedSettings.GetSetting("OutputMessageType_Conflict", Color.Red);
                case OutputMessageType.Warning:
                case OutputMessageType.Modified:
                    return wrappedSettings.GetSetting("OutputMessageType_Modified", Color.Blue);
                case OutputMessageType.Information:
                    return wrappedSettings.GetSetting("OutputMessageType_Message", Color.Black);
                case OutputMessageType.Added:
                    return wrappedSettings.GetSetting("OutputMessageType_Added", Color.Green);
                case OutputMessageType.Removed:
                    return wrappedSettings.GetSetting("OutputMessageType_Removed", Color.Gray);
                // Token, ProccessingSummary and ProcessName reach this branch and always get
                // Black, with no stored setting consulted.
                default:
                    return Color.Black;
            }
        }

        /// <summary>
        /// Handles Error, Warning, Information, Added and Removed; for any other type nothing is
        /// written. Because the keys are shared, setting Error also changes what
        /// GetMessageTypeColor returns for Conflict, and setting Warning changes Modified.
        /// </summary>
        public void SetMessageTypeColor(OutputMessageType messageType, Color messageColor)
        {
            switch (messageType)
            {
                case OutputMessageType.Error:
                    wrappedSettings.SetSetting("OutputMessageType_Conflict", messageColor);
                    break;
                case OutputMessageType.Warning:
                    wrappedSettings.SetSetting("OutputMessageType_Modified", messageColor);
                    break;
                case OutputMessageType.Information:
                    wrappedSettings.SetSetting("OutputMessageType_Message", messageColor);
                    break;
                case OutputMessageType.Added:
                    wrappedSettings.SetSetting("OutputMessageType_Added", messageColor);
                    break;
                case OutputMessageType.Removed:
                    wrappedSettings.SetSetting("OutputMessageType_Removed", messageColor);
                    break;
            }
        }
    }
}
