/*
 * Describes one schedule run's output log file and builds the paths where its log parts are kept.
 * Create turns a FileInfo into a reference holding the schedule name from the parent folder, the
 * instance id from the file's base name, and four file properties stored as two parallel string
 * arrays. CreateLogFilePath maps a schedule, instance and log part to
 * BaseDirectory/SessionLogs/<schedule>/<instance> plus the part's extension, creating the schedule
 * folder if needed. The constants fix the folder, extensions, search patterns and property keys
 * these paths use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace Obnevio.QuickFields.Agent.ComponentModel
{
    /// <summary>
    /// Represents a reference to a schedule output log.
    /// </summary>
    [DataContract()]
    [Serializable()]
    public class OutputLogReference : IExtensibleDataObject, Serialization.ILfSerializable
    {

        /// <summary>
        /// InstanceDetails builds the same SessionLogs path from a literal string, so renaming the
        /// folder here alone would make the two disagree.
        /// </summary>
        public const string Directory = "SessionLogs";
        public const string FileFilter = "*.log";
        public const string FileExtension = ".log";
        public const string ErrorFileFilter = "*.error";
        public const string ErrorFileExtension = ".error";
        public const string SummaryFileFilter = "*.summary";
        public const string SummaryFileExtension = ".summary";
        public const string MonitorFileFilter = "*.monitor";
        public const string MonitorFileExtension = ".monitor";
        public const string FileSizeProperty = "FileSize";
        public const string CreationTimeProperty = "CreationTime";
        public const string LastModifiedProperty = "LastModified";
        public const string DurationProperty = "Duration";

        [DataMember]
        string instanceId;
        [DataMember]
        string scheduleId;
        /// <summary>
        /// propertyIds and propertyValues are parallel arrays: the value at index i belongs to the
        /// id at index i.
        /// </summary>
        [DataMember]
        string[] propertyIds;
        [DataMember]
        string[] propertyValues;

        [NonSerialized()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        ExtensionDataObject theData;

        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Xml.Serialization.XmlIgnore()]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.theData;
            }
            set
            {
                this.theData = value;
            }
        }

        /// <summary>
        /// Instance Id
        /// </summary>
        public String InstanceId
        {
            get
            {
                return instanceId;
            }
            set
            {
                instanceId = value;
            }
        }

        /// <summary>
        /// Schedule Name
        /// </summary>
        public String ScheduleId
        {
            get
            {
                return this.scheduleId;
            }
            set
            {
                scheduleId = value;
            }
        }

        public void ReadXml(XmlReader reader, Version version = null, IServiceProvider provider = null)
        {
            return;
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider = null)
        {
            return;
        }

        /// <summary>
        /// Creates a file reference from a FileInfo object
        /// </summary>
        internal static OutputLogReference Create(FileInfo fileData)
        {
            string scheduleName = fileData.Directory.Name;
            string instanceId = Path.GetFileNameWithoutExtension(fileData.Name);

            OutputLogReference item = new OutputLogReference()
            {
                instanceId = instanceId,
                scheduleId = scheduleName,
            };
            // Ids and values are added in the same order, CreationTime, LastModified, Duration,
            // FileSize, so the two arrays stay aligned.
            List<string> propertyIds1 = new List<string>(), propertyValues1 = new List<string>();
            propertyIds1.Add(OutputLogReference.CreationTimeProperty);
            propertyIds1.Add(OutputLogReference.LastModifiedProperty);
            propertyIds1.Add(OutputLogReference.DurationProperty);
            propertyIds1.Add(OutputLogReference.FileSizeProperty);
            DateTime dateCreated = fileData.CreationTimeUtc;
            DateTime dateModified = fileData.LastWriteTimeUtc;
            // Times are UTC and formatted with the invariant culture, so the text does not depend
            // on the machine's locale.
            propertyValues1.Add(dateCreated.ToString(CultureInfo.InvariantCulture));
            propertyValues1.Add(dateModified.ToString(CultureInfo.InvariantCulture));
            // Duration is modification time minus creation time, in ticks. For example, a log
            // created at 10:00:00 and last written at 10:00:05 gives 50000000; the value is
            // negative if the write time precedes the creation time.
            propertyValues1.Add((dateModified - dateCreated).Ticks.ToString());
            // File length in bytes.
            propertyValues1.Add(fileData.Length.ToString(CultureInfo.InvariantCulture));
            item.propertyIds = propertyIds1.ToArray();
            item.propertyValues = propertyValues1.ToArray();
            return item;
        }

        /// <summary>
        /// Creates a reference as a path to the target file
        /// </summary>
        internal static string CreateLogFilePath(string scheduleName, string instanceId, OutputLogPart part)
        {
            // Builds the schedule folder under the agent base directory and creates it if it is
            // missing, so callers can open the returned path for writing straight away.
            string agentPath = AppInfo.BaseDirectory;
            agentPath = Path.Combine(agentPath, Directory);
            agentPath = Path.Combine(agentPath, scheduleName);
            DirectoryInfo dirData = new DirectoryInfo(agentPath);
            if (!dirData.Exists)
            {
                dirData.Create();
            }
            string extension = String.Empty;
            // Log and any OutputLogPart value not listed map to .log. For example, Daily, abc and
            // Errors give .../SessionLogs/Daily/abc.error.
            switch (part)
            {
                case OutputLogPart.Summary:
                    extension = OutputLogReference.SummaryFileExtension;
                    break;
                case OutputLogPart.Errors:
                    extension = OutputLogReference.ErrorFileExtension;
                    break;
                case OutputLogPart.Monitor:
                    extension = OutputLogReference.MonitorFileExtension;
                    break;
                case OutputLogPart.Log:
                default:
                    extension = OutputLogReference.FileExtension;
                    break;
            }
            return Path.Combine(agentPath, instanceId + extension);
        }
    }
}
