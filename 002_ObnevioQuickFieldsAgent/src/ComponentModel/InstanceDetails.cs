/*
 * Builds a description of one schedule run from a file on disk: the file's parent folder gives the
 * schedule name, its base name the instance id and its creation time the start time. Create then
 * probes fixed folders under the agent's base directory for sibling files of the same instance and
 * records which ones exist as flags. The result is a data contract, so it can be passed on with
 * unknown members preserved.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.IO;

namespace Obnevio.QuickFields.Agent.ComponentModel
{
    /// <summary>
    /// Represents the run-time instance for a schedule.
    /// </summary>
    [DataContract()]
    [Serializable()]
    public class InstanceDetails : IExtensibleDataObject
    {
        /// <summary>
        /// Bit flags that Create combines with OR, each bit saying whether one related file existed
        /// when the details were built.
        /// </summary>
        [DataMember]
        private InstanceDetailsFlags flags;
        [DataMember]
        private string instanceId;
        [DataMember]
        private string scheduleName;
        [DataMember]
        private System.DateTime startTime;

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

        public System.DateTime StartTime
        {
            get
            {
                return startTime;
            }
            set
            {
                startTime = value;
            }
        }

        /// <summary>
        /// Schedule Name
        /// </summary>
        public String ScheduleName
        {
            get
            {
                return scheduleName;
            }
            set
            {
                scheduleName = value;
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

        public InstanceDetailsFlags Flags
        {
            get
            {
                return flags;
            }
            set
            {
                flags = value;
            }
        }

        /// <summary>
        /// Creates instance details from a file
        /// </summary>
        internal static InstanceDetails Create(FileInfo file)
        {
            // Skip hidden files that were modified within the last two minutes
            if (file.Exists && (file.Attributes & System.IO.FileAttributes.Hidden) == FileAttributes.Hidden && System.DateTime.UtcNow - file.LastWriteTimeUtc < TimeSpan.FromMinutes(2))
            {
                // A hidden file written less than two minutes ago yields null, so callers
                // enumerating files must skip null results.
                return null;
            }
            InstanceDetails details = new InstanceDetails();
            // For example, .../Daily/abc.monitor gives schedule name Daily and instance id abc.
            // The file must sit inside a directory, because file.Directory is dereferenced.
            details.scheduleName = file.Directory.Name;
            details.instanceId = Path.GetFileNameWithoutExtension(file.Name);
            details.startTime = file.CreationTimeUtc;
            // HasMonitor is set on every returned instance, since the details come from the file
            // that was passed in.
            details.flags = InstanceDetailsFlags.HasMonitor;
            // Sibling files are looked up under BaseDirectory/SessionLogs/<schedule>/<instance>,
            // not next to the given file, with the extensions that OutputLogReference defines for
            // summary, error and log parts.
            string baseName = Path.Combine(Path.Combine(Path.Combine(AppInfo.BaseDirectory, "SessionLogs"), details.scheduleName), details.instanceId);
            if (System.IO.File.Exists(baseName + ".summary"))
            {
                details.flags |= InstanceDetailsFlags.HasSummary;
            }
            if (System.IO.File.Exists(baseName + ".error"))
            {
                details.flags |= InstanceDetailsFlags.HasError;
            }
            if (System.IO.File.Exists(baseName + ".log"))
            {
                details.flags |= InstanceDetailsFlags.HasLog;
            }
            // Results live in a separate SessionResults tree with an .xml extension and set
            // HasResults when present.
            string result = Path.Combine(Path.Combine(Path.Combine(AppInfo.BaseDirectory, "SessionResults"), details.scheduleName), details.instanceId) + ".xml";
            if (System.IO.File.Exists(result))
            {
                details.flags |= InstanceDetailsFlags.HasResults;
            }
            return details;
        }
    }
}
