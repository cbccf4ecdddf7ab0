/*
 * Records how a schedule's last run ended: its status and exit code, together with the schedule
 * and instance it belongs to. It reads and writes this as a LastRun element holding one Schedule
 * child. Create searches a reader for the first LastRun element and hands it to ReadXml, which
 * walks the exact node sequence that WriteXml produces. Unknown data-contract members are kept in
 * ExtensionData.
 */
using Obnevio.QuickFields.Agent.Helpers;
using Obnevio.QuickFields.Agent.Serialization;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Agent.ComponentModel
{
    /// <summary>
    /// Represents a last run snapshot of the schedule data.
    /// </summary>
    [Serializable()]
    public class LastRunData : IExtensibleDataObject, ILfSerializable
    {
        public const string CurrentScheduleElement = "ScheduleSnapshot";
        public const string Directory = "Snapshots";
        public const string Extension = ".xml";
        public const string FileFilter = "*.xml";

        [DataMember]
        private string instanceId = String.Empty;
        [DataMember]
        private string scheduleId = String.Empty;
        [DataMember()]
        private LastRunStatusCode statusCode;
        [DataMember]
        private int lastRunExitCode;

        [NonSerialized()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        ExtensionDataObject theData;

        public LastRunData()
        {
        }

        /// <summary>
        /// The schedule name is stored as ScheduleId, the value the Schedule element's Name
        /// attribute carries.
        /// </summary>
        public LastRunData(string scheduleName, string instanceId, LastRunStatusCode statusCode)
        {
            scheduleId = scheduleName;
            this.instanceId = instanceId;
            this.statusCode = statusCode;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore()]
        public ExtensionDataObject ExtensionData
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
        /// Returns the last run status code
        /// </summary>
        public LastRunStatusCode StatusCode
        {
            get
            {
                return statusCode;
            }
            set
            {
                statusCode = value;
            }
        }

        /// <summary>
        /// Result Code of the instance.
        /// </summary>
        public int ExitCode
        {
            get { return lastRunExitCode; }
            set { lastRunExitCode = value; }
        }

        /// <summary>
        /// Returns the schedule name.
        /// </summary>
        public string ScheduleId
        {
            get
            {
                return scheduleId;
            }
            set
            {
                scheduleId = value;
            }
        }

        /// <summary>
        /// Returns the instance id.
        /// </summary>
        public string InstanceId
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
        /// Returns without moving the reader unless it sits on a LastRun element.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version = null, IServiceProvider provider = null)
        {
            if (reader.Name == "LastRun")
            {
                // A missing Status falls back to None and a missing ExitCode to 0.
                statusCode = reader.GetAttributeAsEnum<LastRunStatusCode>("Status", LastRunStatusCode.None);
                lastRunExitCode = reader.GetAttributeAsInt32("ExitCode", 0);
                // Moves from LastRun to the next node, which must be the Schedule element for the
                // Name and Instance reads to find their attributes; the reads are given empty
                // strings as fallbacks.
                reader.Read();
                scheduleId = reader.GetAttributeAsString("Name", String.Empty);
                instanceId = reader.GetAttributeAsString("Instance", String.Empty);
                // Steps past the Schedule element, which WriteXml writes with attributes only, so
                // that ReadEndElement then consumes the closing LastRun tag and leaves the reader
                // after the record.
                reader.Read();
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider = null)
        {
            // Writes Status and ExitCode on LastRun, then a Schedule child carrying Name and
            // Instance, then closes both; ReadXml depends on this exact nesting and order.
            writer.WriteStartElement("LastRun");
            writer.WriteAttributeString("Status", statusCode.ToString());
            writer.WriteAttributeString("ExitCode", lastRunExitCode);
            writer.WriteStartElement("Schedule");
            writer.WriteAttributeString("Name", scheduleId);
            writer.WriteAttributeString("Instance", instanceId);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        internal static LastRunData Create(FileInfo file, XmlReader reader)
        {
            LastRunData result = null;
            // ReadToFollowing returns false when no LastRun element remains, in which case Create
            // returns null.
            if (reader.ReadToFollowing("LastRun"))
            {
                result = new LastRunData();
                result.ReadXml(reader);
            }
            return result;
        }
    }
}
