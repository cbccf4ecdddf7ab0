/*
 * Holds one schedule's status counters and run times as a serializable record, and moves it to and
 * from a single ScheduleSnapshot XML element whose attributes carry every field. Create positions
 * an XmlReader on that element and fills a new instance through ReadXml. Save opens a file and
 * emits the element through WriteXml, so the attribute names in ReadXml and WriteXml must stay in
 * step. Nullable run times travel as tick counts, with zero meaning no value. The nested
 * DefaultComparer orders snapshots by run times, status and queue position.
 */
using Obnevio.QuickFields.Agent.Helpers;
using Obnevio.QuickFields.Agent.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace Obnevio.QuickFields.Agent.ComponentModel
{
    /// <summary>
    /// Represents a snapshot of the schedule data.
    /// </summary>
    [DataContract()]
    [Serializable()]
    public class CurrentScheduleSnapshot : IExtensibleDataObject, ILfSerializable
    {
        /// <summary>
        /// Element name used three ways: Create uses it to find the record, ReadXml to check the
        /// reader's position, and WriteXml to open the element. LastRunData declares the same
        /// string.
        /// </summary>
        public const string CurrentScheduleElement = "ScheduleSnapshot";
        [DataMember]
        private string sessionId = String.Empty;
        [DataMember]
        private string scheduleId = String.Empty;
        [DataMember]
        private DateTime? lastRun;
        [DataMember]
        private DateTime? nextRun;
        [DataMember()]
        private LastRunStatusCode lastRunStatusCode;
        [DataMember]
        private ScheduleStatus scheduleStatus;
        [DataMember]
        private TriggerType triggerType;
        [DataMember]
        private DateTime startTime;
        [DataMember]
        private long lastStatusRunData;
        [DataMember]
        private string lastInstance;
        [DataMember]
        private bool scheduleEnabled;
        [DataMember]
        private int numberOfErrors;
        [DataMember]
        private int numberOfStorageErrors;
        [DataMember]
        private int numberOfUnidentified;
        [DataMember]
        private int numberOfUnstoredDocs;
        [DataMember]
        private int placeInQueue;

        /// <summary>
        /// Holds members that DataContractSerializer read but did not recognise, so they survive a
        /// round trip; NonSerialized keeps it out of binary serialization.
        /// </summary>
        [NonSerialized()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        ExtensionDataObject theData;

        public CurrentScheduleSnapshot()
        {

        }

        /// <summary>
        /// DataContractSerializer fills and reads this through IExtensibleDataObject; XmlIgnore
        /// stops XmlSerializer from treating it as data.
        /// </summary>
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

        public String SessionId
        {
            get
            {
                return sessionId;
            }
            set
            {
                sessionId = value;
            }
        }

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

        public DateTime? NextRun
        {
            get
            {
                return this.nextRun;
            }
            set
            {
                this.nextRun = value;
            }
        }

        public DateTime? LastRun
        {
            get
            {
                return this.lastRun;
            }
            set
            {
                this.lastRun = value;
            }
        }

        public ScheduleStatus ScheduleStatus
        {
            get
            {
                return scheduleStatus;
            }
            set
            {
                scheduleStatus = value;
            }
        }

        public LastRunStatusCode LastRunStatusCode
        {
            get
            {
                return lastRunStatusCode;
            }
            set
            {

                lastRunStatusCode = value;
            }
        }

        public long LastStatusRunData
        {
            get
            {
                return lastStatusRunData;
            }
            set
            {
                lastStatusRunData = value;
            }
        }

        public string LastInstance
        {
            get
            {
                return lastInstance;
            }
            set
            {
                lastInstance = value;
            }
        }

        public int PlaceInQueue
        {
            get
            {
                return placeInQueue;
            }
            set
            {
                placeInQueue = value;
            }
        }

        public bool ScheduleEnabled
        {
            get
            {
                return scheduleEnabled;
            }
            set
            {
                scheduleEnabled = value;
            }
        }

        public int NumberOfUnidentifiedDocuments
        {
            get
            {
                return numberOfUnidentified;
            }
            set
            {
                numberOfUnidentified = value;
            }
        }

        public int NumberOfStorageErrors
        {
            get
            {
                return numberOfStorageErrors;
            }
            set
            {
                numberOfStorageErrors = value;
            }
        }

        public int NumberOfProcessingErrors
        {
            get
            {
                return numberOfErrors;
            }
            set
            {
                numberOfErrors = value;
            }
        }

        public int NumberOfUnstoredDocuments
        {
            get
            {
                return numberOfUnstoredDocs;
            }
            set
            {
                numberOfUnstoredDocs = value;
            }
        }

        public TriggerType TriggerType
        {
            get
            {
                return triggerType;
            }
            set
            {
                triggerType = value;
            }
        }

        public DateTime StartTime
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
        /// Returns null when no ScheduleSnapshot element is reached, leaving the caller to handle a
        /// missing record.
        /// </summary>
        public static CurrentScheduleSnapshot Create(FileInfo file, XmlReader reader)
        {
            CurrentScheduleSnapshot newSnapshot = null;
            // Move to schedule element
            if (reader.NodeType == XmlNodeType.None)
            {
                // A reader that has read nothing yet reports NodeType None, so it is advanced to
                // the first ScheduleSnapshot element. A reader already positioned elsewhere is
                // left where it is, and passes the name check below only if it already sits on the
                // element.
                reader.ReadToFollowing(CurrentScheduleElement);
            }
            if (reader.Name == CurrentScheduleElement)
            {

                newSnapshot = new CurrentScheduleSnapshot();
                // ReadXml consumes the start element, leaving the reader on the node that follows
                // it.
                newSnapshot.ReadXml(reader);
            }
            return newSnapshot;
        }

        /// <summary>
        /// Saves a snapshot to the specified file.
        /// </summary>
        public static void Save(FileInfo file, CurrentScheduleSnapshot snapshot)
        {
            // FileMode.Create replaces any existing file, and FileShare.None keeps other handles
            // off it until both usings dispose the writer and the stream.
            using (FileStream stream = file.Open(System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
            using (var xmlWriter = new XmlTextWriter(stream, Encoding.UTF8))
            {
                xmlWriter.Formatting = Formatting.Indented;
                // Only the snapshot element is written, so the file holds a single root element
                // that Create can find with ReadToFollowing.
                snapshot.WriteXml(xmlWriter);
            }
        }

        /// <summary>
        /// Read current schedule snapshot element xml with core library reader
        /// </summary>
        /// <param name="reader">The core library reader to read from</param>
        /// <param name="version">Core version</param>
        /// <param name="provider">NA for core</param>
        public void ReadXml(XmlReader reader, Version version = null, IServiceProvider provider = null)
        {
            // Does nothing unless the reader sits on a ScheduleSnapshot element, because every
            // value is read from the current node's attributes.
            if (reader.Name == CurrentScheduleSnapshot.CurrentScheduleElement)
            {
                sessionId = reader.GetAttribute("SessionId");
                scheduleId = reader.GetAttribute("ScheduleId");
                lastRunStatusCode = reader.GetAttributeAsEnum<LastRunStatusCode>("StatusCode");
                // Most reads here pass a fallback as the last argument. A snapshot with no
                // ScheduleStatus attribute reads as NeverRun, one with no ScheduleEnabled reads as
                // true, missing counters read as 0 and a missing QueuePosition reads as 1.
                scheduleStatus = reader.GetAttributeAsEnum<ScheduleStatus>("ScheduleStatus", ScheduleStatus.NeverRun);
                scheduleEnabled = reader.GetAttributeAsBoolean("ScheduleEnabled", true);
                lastStatusRunData = reader.GetAttributeAsInt64("StatusData");
                numberOfUnstoredDocs = reader.GetAttributeAsInt32("Unstored", 0);
                numberOfUnidentified = reader.GetAttributeAsInt32("Unidentified", 0);
                numberOfErrors = reader.GetAttributeAsInt32("Errors", 0);
                numberOfStorageErrors = reader.GetAttributeAsInt32("StorageErrors", 0);

                // Run times are stored as raw tick counts, not date strings, and WriteXml writes 0
                // for an absent time.
                Int64 lastRunTicks = reader.GetAttributeAsInt64("LastRunTicks");
                Int64 nextRunTicks = reader.GetAttributeAsInt64("NextRunTicks");
                triggerType = reader.GetAttributeAsEnum<TriggerType>("Trigger", TriggerType.None);
                // StartTime is parsed with the invariant culture and treated as UTC, with MinValue
                // supplied as the fallback.
                startTime = reader.GetAttributeAsInvariantDateTime("StartTime", DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, DateTime.MinValue);
                lastInstance = reader.GetAttribute("LastInstance");
                placeInQueue = reader.GetAttributeAsInt32("QueuePosition", 1);

                // Both nullables are reset first, so a reused instance does not keep times from an
                // earlier read.
                lastRun = null;
                nextRun = null;
                // Only positive tick counts become dates, and their Kind is set to Utc whatever it
                // was when written. For example, LastRunTicks=0, written for a null LastRun, reads
                // back as null.
                if (lastRunTicks > 0)
                {
                    lastRun = new DateTime(lastRunTicks, DateTimeKind.Utc);
                }
                if (nextRunTicks > 0)
                {
                    nextRun = new DateTime(nextRunTicks, DateTimeKind.Utc);
                }
                // Moves past the start element so the caller's reader continues with whatever
                // follows the snapshot.
                reader.Read();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider = null)
        {

            // A null time is encoded as 0 ticks, which ReadXml maps back to null; the DateTimeKind
            // of a non-null value is not written.
            long ticks = this.lastRun.HasValue ? this.lastRun.Value.Ticks : 0;
            long ticks1 = this.nextRun.HasValue ? this.nextRun.Value.Ticks : 0;

            writer.WriteStartElement(CurrentScheduleElement);
            writer.WriteAttributeString("SessionId", this.sessionId);
            writer.WriteAttributeString("ScheduleId", this.scheduleId);
            writer.WriteAttributeString("StatusCode", this.lastRunStatusCode.ToString());
            writer.WriteAttributeString("ScheduleStatus", this.scheduleStatus.ToString());
            // Non-string values go through extension overloads of WriteAttributeString, whose text
            // must be what the matching GetAttributeAs readers in ReadXml accept.
            writer.WriteAttributeString("ScheduleEnabled", this.scheduleEnabled);
            writer.WriteAttributeString("StatusData", this.lastStatusRunData);
            writer.WriteAttributeString("Unstored", this.numberOfUnstoredDocs);
            writer.WriteAttributeString("Unidentified", this.numberOfUnidentified);
            writer.WriteAttributeString("Errors", this.numberOfErrors);
            writer.WriteAttributeString("StorageErrors", this.numberOfStorageErrors);
            writer.WriteAttributeString("LastRunTicks", ticks);
            writer.WriteAttributeString("NextRunTicks", ticks1);
            writer.WriteAttributeString("Trigger", this.triggerType.ToString());
            writer.WriteAttributeString("StartTime", this.startTime);
            writer.WriteAttributeString("LastInstance", this.lastInstance);
            writer.WriteAttributeString("QueuePosition", this.placeInQueue);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Orders snapshots so that entries with a next run come before those without. Running,
        /// then Queued (by queue position), then Active statuses lead, and the rest sort by next
        /// run time and then ScheduleId.
        /// </summary>
        public class DefaultComparer : IComparer<CurrentScheduleSnapshot>
        {
            private static IComparer<CurrentScheduleSnapshot> instance;

            /// <summary>
            /// Created lazily on first get. The setter swaps in another comparer for every caller,
            /// and assigning null makes the next get create a fresh default.
            /// </summary>
            public static IComparer<CurrentScheduleSnapshot> Instance
            {
                get
                {
                    if (instance == null)
                        instance = new DefaultComparer();
                    return instance;
                }
                set
                {
                    instance = value;
                }
            }

            public int Compare(CurrentScheduleSnapshot x, CurrentScheduleSnapshot y)
            {
                DateTime? nullable;
                // When neither snapshot has a next run, only last run times count, ascending. A
                // missing last run is treated as MinValue, so it sorts first, and status and queue
                // position are ignored in this case.
                if (!x.nextRun.HasValue && !y.nextRun.HasValue)
                {
                    nullable = x.lastRun;
                    DateTime valueOrDefault = nullable.HasValue ? nullable.GetValueOrDefault() : DateTime.MinValue;
                    nullable = y.lastRun;
                    return DateTime.Compare(valueOrDefault, nullable.HasValue ? nullable.GetValueOrDefault() : DateTime.MinValue);
                }
                else if (ReferenceEquals(x, y))
                {
                    return 0;
                }
                else if (!x.nextRun.HasValue)
                {
                    // Here exactly one side lacks a next run, and that side sorts after the one
                    // that has a next run.
                    return 1;
                }
                else if (!y.nextRun.HasValue)
                {
                    return -1;
                }
                else if (x.ScheduleStatus == ScheduleStatus.Running && y.ScheduleStatus != ScheduleStatus.Running)
                {
                    // Status precedence is Running, then Queued, then Active, then everything
                    // else. For example, x Running and y Queued gives -1, so x comes first even
                    // when y's next run is earlier.
                    return -1;
                }
                else if (y.ScheduleStatus == ScheduleStatus.Running && x.ScheduleStatus != ScheduleStatus.Running)
                {
                    return 1;
                }
                else if (x.ScheduleStatus == ScheduleStatus.Queued && y.ScheduleStatus != ScheduleStatus.Queued)
                {
                    return -1;
                }
                else if (y.ScheduleStatus == ScheduleStatus.Queued && x.ScheduleStatus != ScheduleStatus.Queued)
                {
                    return 1;
                }
                else if (x.ScheduleStatus == ScheduleStatus.Queued && y.ScheduleStatus == ScheduleStatus.Queued)
                {
                    // Two queued entries compare by PlaceInQueue ascending, so position 1 precedes
                    // position 2; their next run times are not consulted.
                    return x.PlaceInQueue.CompareTo(y.PlaceInQueue);
                }
                else if (x.ScheduleStatus == ScheduleStatus.Active && y.ScheduleStatus != ScheduleStatus.Active)
                {
                    return -1;
                }
                else if (y.ScheduleStatus == ScheduleStatus.Active && x.ScheduleStatus != ScheduleStatus.Active)
                {
                    return 1;
                }
                else
                {
                    // Within the same status tier, the earliest next run comes first. Equal times
                    // fall back to string.Compare on ScheduleId, which is culture-sensitive, to
                    // break the tie.
                    int result = DateTime.Compare(x.nextRun.Value, y.nextRun.Value);
                    if (result == 0)
                    {
                        result = string.Compare(x.ScheduleId, y.ScheduleId);
                    }
                    return result;
                }
            }
        }
    }
}
