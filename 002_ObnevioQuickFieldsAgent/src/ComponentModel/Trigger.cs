/*
 * Models the schedules that start sessions and the results a session leaves behind. Trigger holds
 * the shared dates, duration, interval and flags, using -1 for unset values. StartableTrigger adds
 * a start hour and minute, and the concrete triggers add recurrence settings. XML passes through
 * four virtual hooks, attributes first and then child elements; each override calls its base
 * first, which fixes the child order as BeginDate, EndDate, StartTime, then any subclass element.
 * Create picks the subclass from the Type attribute. Results keeps parallel id and value arrays
 * read from a results file and builds that file's path.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Globalization;
using Obnevio.QuickFields.Agent.Serialization;
using Obnevio.QuickFields.Agent.Helpers;

namespace Obnevio.QuickFields.Agent.ComponentModel
{
    /// <summary>
    /// Subclass fields are reached only through the hooks below. The type field is set by each
    /// constructor, except for the monthly day-of-week case, which Create assigns after
    /// construction.
    /// </summary>
    [Serializable()]
    [DataContract]
    public abstract class Trigger : ICloneable, ILfSerializable
    {
        private const string TriggerXmlElement = "Trigger";
        private const string TriggerTypeAttribute = "Type";

        [DataMember]
        private bool disabled;
        [DataMember]
        private TriggerType type;
        /// <summary>
        /// Dates are stored as separate int parts with -1 meaning unset, so a trigger can exist and
        /// be written without a date. The combining getters throw while the parts are unset.
        /// </summary>
        [DataMember]
        private int beginYear = -1;
        [DataMember]
        private int beginMonth = -1;
        [DataMember]
        private int beginDay = -1;
        [DataMember]
        private int endYear = -1;
        [DataMember]
        private int endMonth = -1;
        [DataMember]
        private int endDay = -1;
        [DataMember]
        private int endHour = -1;
        [DataMember]
        private int endMinute = -1;
        /// <summary>
        /// Read and written with the EndDate element, but no property exposes it and the EndDate
        /// setter leaves it unchanged.
        /// </summary>
        [DataMember]
        private int endDuration = -1;
        [DataMember]
        private int duration = -1;
        [DataMember]
        private int interval = -1;
        /// <summary>
        /// Defaults to true both here and when the KillAtEnd attribute is absent on read.
        /// </summary>
        [DataMember]
        private bool killProcessAtEnd = true;

        protected Trigger(TriggerType type)
        {
            this.type = type;
        }

        #region Properties
        /// <summary>
        /// Begin Date for this trigger
        /// </summary>
        public DateTime BeginDate
        {
            // Precondition: the begin date must be set first. With the -1 defaults, the DateTime
            // constructor throws ArgumentOutOfRangeException. OnWriteXmlElements calls this getter
            // too, so a trigger with no begin date cannot be written.
            get { return new DateTime(beginYear, beginMonth, beginDay); }
            set 
            { 
                // Only the date parts are kept and the time of day is dropped. StartableTrigger
                // stores the start time separately.
                beginYear = value.Year; 
                beginMonth = value.Month; 
                beginDay = value.Day; 
            }
        }
        /// <summary>
        /// returns false when end date is not set.
        /// </summary>
        public bool HasEndDate
        {
            // Only the year is checked. This relies on the month and day being set together with
            // it, which both the EndDate setter and OnReadXmlElements do.
            get { return endYear != -1; }
        }
        public TriggerType TriggerType
        {
            get { return type; }
        }
        public DateTime EndDate
        {
            // Seconds are always zero. Like BeginDate, this throws while the end parts are -1, so
            // check HasEndDate first.
            get { return new DateTime(endYear, endMonth, endDay, endHour, endMinute, 0); }
            set
            {
                endYear = value.Year;
                endMonth = value.Month;
                endDay = value.Day;
                endHour = value.Hour;
                endMinute = value.Minute;
            }
        }
        
        /// <summary>
        /// Duration for the task: how long the QFA session will run before raising an event. 
        /// </summary>
        /// <value></value>
        public int DurationMinutes
        {
            get { return this.duration; }
            set { this.duration = value; }
        }
        public int IntervalMinutes
        {
            get { return this.interval; }
            set { this.interval = value; }
        }
        public bool KillAtDurationEnd
        {
            get { return this.killProcessAtEnd; }
            set { this.killProcessAtEnd = value; }
        }

        public bool Disabled
        {
            get { return this.disabled; }
            set { this.disabled = value; }
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // A shallow copy of every field, including subclass fields, with the same runtime type
            // as the original.
            return MemberwiseClone();
        }

        #endregion

        #region ILfSerialization Members

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must sit on the Trigger start element. Otherwise nothing is consumed and
            // the fields keep their current values.
            if (reader.Name == TriggerXmlElement)
            {
                // Attributes are read while the reader is still on the start element, before any
                // Read moves it off.
                this.OnReadXmlAttributes(reader, version, provider);
                if (reader.IsEmptyElement)
                {
                    // A self-closing element has no children and no end tag. One Read moves past
                    // it, and the element hooks are skipped.
                    reader.Read();
                    return;
                }

                reader.Read();
                this.OnReadXmlElements(reader, version, provider);
                // ReadEndElement requires the reader to be on the Trigger end tag, so the element
                // hooks together must consume exactly the children they expect.
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // XmlWriter requires attributes before any child content, so the attribute hook must
            // run before the element hook.
            writer.WriteStartElement(TriggerXmlElement);
            OnWriteXmlAttributes(writer, provider);
            OnWriteXmlElements(writer, provider);
            writer.WriteEndElement();
        }

        #endregion

        #region methods for reading and writing
        internal static Trigger Create(XmlReader reader, Version version, IServiceProvider provider)
        {
            Trigger trigger = null;
            //Check to see if the reader has not been positioned yet
            if (reader.NodeType == XmlNodeType.None)
            {
                //If not, try to find a Trigger element to load up
                reader.ReadToFollowing(TriggerXmlElement);
            }  
      
            //Did we successfully find the element we want?
            if (reader.Name == TriggerXmlElement)
            {
                // The type is parsed here and not in OnReadXmlAttributes, so this factory is the
                // only place a stored type reaches the object. A value matching no case, such as
                // the None default, leaves trigger null, and the element is not read.
                TriggerType type = reader.GetAttributeAsEnum<TriggerType>(TriggerTypeAttribute, TriggerType.None);
                switch (type)
                {
                    case TriggerType.RunOnce:
                        trigger = new RunOnceTrigger();
                        break;
                    case TriggerType.RunDaily:
                        trigger = new DailyTrigger();
                        break;
                    case TriggerType.RunWeekly:
                        trigger = new WeeklyTrigger();
                        break;
                    case TriggerType.RunMonthlyDOW:
                    case TriggerType.RunMonthly:
                        {
                            trigger = new MonthlyTrigger();
                            // MonthlyTrigger's constructor sets RunMonthly. Assigning the parsed
                            // type afterwards keeps RunMonthlyDOW, and OnWriteXmlAttributes writes
                            // it back unchanged.
                            trigger.type = type;
                            break;
                        }

                }
                if (trigger != null)
                {
                    trigger.ReadXml(reader, version, provider);
                }
            }

            return trigger;
        }

        internal static void Save(Trigger trigger, XmlWriter writer, IServiceProvider provider)
        {
            if (trigger == null)
            {
                // A null trigger is still written, as an empty Trigger element with no Type
                // attribute, so the element keeps its place in the document.
                writer.WriteElementString(TriggerXmlElement, String.Empty);
                return;
            }
            trigger.WriteXml(writer, provider);
        }

        protected virtual void OnReadXmlAttributes(XmlReader reader, Version version, IServiceProvider provider)
        {
            // These defaults mirror the field initializers, so an absent attribute reads back as
            // the unconfigured value: not disabled, kill at end, and -1 for interval and duration.
            disabled = reader.GetAttributeAsBoolean("Disabled", false);
            killProcessAtEnd = reader.GetAttributeAsBoolean("KillAtEnd", true);
            interval = reader.GetAttributeAsInt32("Interval", -1);
            duration = reader.GetAttributeAsInt32("Duration", -1);
        }

        protected virtual void OnReadXmlElements(XmlReader reader, Version version, IServiceProvider provider)
        {
            //begin date
            if (reader.Name == "BeginDate")
            {
                // Each child is matched only at the reader's current position, so BeginDate must
                // come before EndDate. A missing or out-of-order element is skipped and leaves its
                // fields unchanged.
                this.beginYear = reader.GetAttributeAsInt32("Year", -1);
                this.beginMonth = reader.GetAttributeAsInt32("Month", -1);
                this.beginDay = reader.GetAttributeAsInt32("Day", -1);
                // The date elements are written with no content, so a single Read moves past each
                // one to its next sibling. This holds only while they stay empty elements.
                reader.Read();
            }

            //end date
            if (reader.Name == "EndDate")
            {
                this.endDuration = reader.GetAttributeAsInt32("Duration", -1);
                this.endYear = reader.GetAttributeAsInt32("Year", -1);
                this.endMonth = reader.GetAttributeAsInt32("Month", -1);
                this.endDay = reader.GetAttributeAsInt32("Day", -1);
                // Hour and minute fall back to 0 rather than -1. An EndDate with only year, month
                // and day therefore still gives a valid midnight end time.
                this.endMinute = reader.GetAttributeAsInt32("Minute", 0);
                this.endHour = reader.GetAttributeAsInt32("Hour", 0);

                reader.Read();
            }
        }

        protected virtual void OnWriteXmlAttributes(XmlWriter writer, IServiceProvider provider)
        {
            // The type is written as its enum name, which Create parses back to choose the
            // subclass.
            writer.WriteAttributeString(TriggerTypeAttribute, this.type.ToString());
            writer.WriteAttributeString("Disabled", disabled);
            writer.WriteAttributeString("KillAtEnd", killProcessAtEnd);
            writer.WriteAttributeString("Interval", interval);
            writer.WriteAttributeString("Duration", duration);

            
        }

        protected virtual void OnWriteXmlElements(XmlWriter writer, IServiceProvider provider)
        {
            //Begin date
            writer.WriteStartElement("BeginDate");
            // Display uses the invariant short-date pattern (month/day/year) and is never read
            // back. Only Year, Month and Day restore the date.
            writer.WriteAttributeString("Display", BeginDate.ToString(CultureInfo.InvariantCulture.DateTimeFormat.ShortDatePattern));
            writer.WriteAttributeString("Year", beginYear);
            writer.WriteAttributeString("Month", beginMonth);
            writer.WriteAttributeString("Day", beginDay);
            writer.WriteEndElement(); 
            //End Date
            writer.WriteStartElement("EndDate");
                writer.WriteAttributeString("Duration", endDuration); // for writting the EndDate type
                // Display is written only when an end date exists, because the EndDate getter
                // would throw on -1 parts. The raw parts are always written, so an unset end date
                // reads back as unset.
                if (this.HasEndDate)
                {
                    writer.WriteAttributeString("Display", EndDate.ToString(CultureInfo.InvariantCulture.DateTimeFormat.ShortDatePattern));
                }
                writer.WriteAttributeString("Year", endYear);
                writer.WriteAttributeString("Month", endMonth);
                writer.WriteAttributeString("Day", endDay);
                writer.WriteAttributeString("Minute", endMinute);
                writer.WriteAttributeString("Hour", endHour);
            writer.WriteEndElement();
        }
        #endregion
    }

    [Serializable]
    [DataContract]
    public abstract class StartableTrigger : Trigger
    {
        [DataMember]
        private int startHour;
        [DataMember]
        private int startMinute;

        protected StartableTrigger(TriggerType type)
            : base(type)
        {
        }

        /// <summary>
        /// Start Hour of day for the QFA session to run
        /// </summary>
        public int StartHour
        {
            get { return startHour; }
            set { startHour = value; }
        }
        /// <summary>
        /// Start Minutes past the hour for the QFA session to run
        /// </summary>
        public int StartMinute
        {
            get { return startMinute; }
            set { startMinute = value; }
        }
        /// <summary>
        /// The date and time that the QFA session will run at.
        /// </summary>
        public DateTime StartDateTime
        {
            // Combines the date of BeginDate with the start hour and minute at zero seconds. It
            // throws if the begin date is unset, or if the hour is outside 0 to 23 or the minute
            // outside 0 to 59. That includes the -1 values read when the StartTime attributes are
            // absent.
            get { return new DateTime(BeginDate.Year, BeginDate.Month, BeginDate.Day, StartHour, StartMinute, 0); }
        }

        protected void SetStartTime(int hour, int minute)
        {
            this.startHour = hour;
            this.startMinute = minute;
        }
        protected void SetStartTime(DateTime dateTime)
        {
            this.startMinute = dateTime.Minute;
            this.startHour = dateTime.Hour;
        }

        protected override void OnWriteXmlElements(XmlWriter writer, IServiceProvider provider)
        {
            base.OnWriteXmlElements(writer, provider);
            
            // StartTime is written after the base's BeginDate and EndDate, matching the order
            // OnReadXmlElements expects.
            writer.WriteStartElement("StartTime");
            writer.WriteAttributeString("Hour", startHour);
            writer.WriteAttributeString("Minute", startMinute);
            writer.WriteEndElement();
        }

        protected override void OnReadXmlElements(XmlReader reader, Version version, IServiceProvider provider)
        {
            base.OnReadXmlElements(reader, version, provider);
            if (reader.Name == "StartTime")
            {
                // An absent attribute gives -1 here, while a new object starts at 0. If the
                // StartTime element is missing entirely, both fields keep their previous values.
                startHour = reader.GetAttributeAsInt32("Hour", -1);
                startMinute = reader.GetAttributeAsInt32("Minute", -1);
                reader.Read();
            }
        }
    }

    /// <summary>
    /// Schedules a Task to run at a particylar date/time
    /// </summary>
    [Serializable]
    [DataContract]
    public class RunOnceTrigger : StartableTrigger
    {
        public RunOnceTrigger()
            : base(TriggerType.RunOnce)
        { }

        public RunOnceTrigger(DateTime runDateTime)
            : base(TriggerType.RunOnce)
        {
            // Example: a run time of 14:30:45 sets BeginDate to that day and the start time to
            // 14:30. The seconds are dropped, so StartDateTime is 14:30:00 on that day.
            this.BeginDate = runDateTime;
            this.SetStartTime(runDateTime);
        }
    }
    
    /// <summary>
    ///  Schedules a Task to run every 'Day Interval' time every day
    /// </summary>
    [Serializable]
    [DataContract]
    public class DailyTrigger : StartableTrigger
    {
        private const int RunEveryDay = 1;

        [DataMember]
        private int daysInterval;

        public DailyTrigger()
            : base(TriggerType.RunDaily)
        { }

        public DailyTrigger(DateTime startDate)
            : base(TriggerType.RunDaily)
        {
            this.BeginDate = startDate;
            this.SetStartTime(startDate);
        }

        /// <summary>
        /// Sets and gets if this trigger runs every n day
        /// </summary>
        public int DaysInterval
        {
            get { return daysInterval; }
            set { daysInterval = value; }
        }

        /// <summary>
        /// Tells if this trigger runs everyday
        /// </summary>
        public bool IsEveryDay
        {
            // True only for an interval of exactly 1. The parameterless constructor leaves the
            // interval at 0, and a read without the attribute sets -1; both report false.
            get { return daysInterval == RunEveryDay; }
        }

        protected override void OnReadXmlAttributes(XmlReader reader, Version version, IServiceProvider provider)
        {
            base.OnReadXmlAttributes(reader, version, provider);
            // DaysInterval is an attribute, so it is read while the reader is still on the Trigger
            // start element, before any children.
            daysInterval = reader.GetAttributeAsInt32("DaysInterval", -1);
        }

        protected override void OnWriteXmlAttributes(XmlWriter writer, IServiceProvider provider)
        {
            base.OnWriteXmlAttributes(writer, provider);
            writer.WriteAttributeString("DaysInterval", daysInterval);
        }
    }

    /// <summary>
    /// Schedules a Task to run every 'Week Interval' time every week
    /// </summary>
    [Serializable]
    [DataContract]
    public class WeeklyTrigger : StartableTrigger
    {
        [DataMember]
        DaysOfTheWeek daysOfWeek;
        [DataMember]
        private bool isWeekdays;
        [DataMember]
        int weeklyInterval = -1;

        public WeeklyTrigger()
            : base(TriggerType.RunWeekly)
        {
        }
        /// <summary>
        /// Sets and gets the time interval the Task will wait before the next run.
        /// </summary>
        public int WeeksInterval
        {
            get { return weeklyInterval; }
            set { weeklyInterval = value; }
        }

        public DaysOfTheWeek WeekDays
        {
            get { return daysOfWeek; }
            set { daysOfWeek = value; }
        }

        /// <summary>
        /// tells if this scheduler runs only through weekdays
        /// </summary>
        public bool IsWeekdays
        {
            get { return isWeekdays; }
            set { isWeekdays = value; }
        }

        protected override void OnReadXmlAttributes(XmlReader reader, Version version, IServiceProvider provider)
        {
            base.OnReadXmlAttributes(reader, version, provider);
            weeklyInterval = reader.GetAttributeAsInt32("WeeksInterval", -1);
            isWeekdays = reader.GetAttributeAsBoolean("IsWeekdays",false);
        }

        protected override void OnWriteXmlAttributes(XmlWriter writer, IServiceProvider provider)
        {
            base.OnWriteXmlAttributes(writer, provider);
            writer.WriteAttributeString("WeeksInterval", weeklyInterval);
            // Written with bool.ToString, which produces "True" or "False".
            writer.WriteAttributeString("IsWeekdays", isWeekdays.ToString());
        }
        protected override void OnWriteXmlElements(XmlWriter writer, IServiceProvider provider)
        {
            base.OnWriteXmlElements(writer, provider);
            // WeekDays is written after StartTime, the position where OnReadXmlElements looks for
            // it.
            writer.WriteElementString("WeekDays", (object)daysOfWeek);
        }
        protected override void OnReadXmlElements(XmlReader reader, Version version, IServiceProvider provider)
        {
            base.OnReadXmlElements(reader, version, provider);
            // Read only after the base hook has consumed BeginDate, EndDate and StartTime, so the
            // reader must then be on WeekDays.
            this.daysOfWeek = reader.ReadElementContentAsEnum<DaysOfTheWeek>("WeekDays", DaysOfTheWeek.None);
        }
    }

    /// <summary>
    /// Schedules a Task to run every month at a specific date/time
    /// </summary>
    [Serializable]
    [DataContract]
    public class MonthlyTrigger : StartableTrigger
    {
        [DataMember]
        WhichWeek whichWeek;
        [DataMember]
        DaysOfTheWeek dayOfWeek;
        [DataMember]
        MonthsOfTheYear monthsOfTheYear;
        /// <summary>
        /// -1 means no day of month is set. The day-of-week and week settings are stored alongside
        /// it, and both sets are written whatever the trigger type.
        /// </summary>
        [DataMember]
        private int dayOfMonth = -1;

        public MonthlyTrigger()
            : base(TriggerType.RunMonthly)
        {
        }

        /// <summary>
        /// Sets and gets the day of the month the task will be run on.
        /// </summary>
        public int DayOfMonth
        {
            get { return dayOfMonth; }
            set { dayOfMonth = value; }
        }
        public WhichWeek WhichWeeks
        {
            get { return whichWeek; }
            set { whichWeek = value; }
        }
        public DaysOfTheWeek DayOfWeek
        {
            get { return dayOfWeek; }
            set { dayOfWeek = value; }
        }
        /// <summary>
        /// Sets and gets the months that the schedule will run in
        /// </summary>
        public MonthsOfTheYear Months
        {
            get { return monthsOfTheYear; }
            set { monthsOfTheYear = value; }
        }

        #region writing

        protected override void OnWriteXmlAttributes(XmlWriter writer, IServiceProvider provider)
        {
            base.OnWriteXmlAttributes(writer, provider);
            writer.WriteAttributeString("DayOfMonth", dayOfMonth);
            // DayOfWeek and WhichWeek are written as enum names. On read, an absent attribute
            // falls back to None.
            writer.WriteAttributeString("DayOfWeek", dayOfWeek.ToString());
            writer.WriteAttributeString("WhichWeek", whichWeek.ToString());
        }

        protected override void OnWriteXmlElements(XmlWriter writer, IServiceProvider provider)
        {
            base.OnWriteXmlElements(writer, provider);
            writer.WriteElementString("Months", (object)monthsOfTheYear);
        }
        #endregion

        #region reading
        protected override void OnReadXmlAttributes(XmlReader reader, Version version, IServiceProvider provider)
        {
            base.OnReadXmlAttributes(reader, version, provider);
            this.dayOfMonth = reader.GetAttributeAsInt32("DayOfMonth", -1);
            this.dayOfWeek = reader.GetAttributeAsEnum<DaysOfTheWeek>("DayOfWeek", DaysOfTheWeek.None);
            this.whichWeek = reader.GetAttributeAsEnum<WhichWeek>("WhichWeek", WhichWeek.None);
        }

        protected override void OnReadXmlElements(XmlReader reader, Version version, IServiceProvider provider)
        {
            base.OnReadXmlElements(reader, version, provider);
            // Months is read last, after StartTime, mirroring the order in which
            // OnWriteXmlElements writes it.
            this.monthsOfTheYear = reader.ReadElementContentAsEnum<MonthsOfTheYear>("Months", MonthsOfTheYear.None);
            }
        #endregion
    }

    /// <summary>
    /// Holds one session's results as two parallel arrays, where the value at an index belongs to
    /// the id at the same index. It also records the schedule and instance that produced them.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Results : IExtensibleDataObject, ILfSerializable
    {
        public const string ResultsDirectory = "SessionResults";
        public const string ResultsFileFilter = "*.xml";
        public const string ResultsFileExtension = ".xml";
        
        public const string KnownIdUnidentifiedDocs = "Unidentified Documents";
        public const string KnownIdProcessingErrors = "Processing Errors";
        public const string KnownIdUnstoredDocuments = "Unstored Documents";
        public const string KnownIdStorageErrors = "Storage Errors";

        [DataMember]
        private string[] resultIds;
        [DataMember]
        private string[] resultValues;
        [DataMember]
        private string instanceId;
        [DataMember]
        private string scheduleId;

        [NonSerialized]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private ExtensionDataObject theData;

        #region Properties
        [XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ExtensionDataObject ExtensionData
        {
            // DataContractSerializer stores unrecognised members here so they survive a round
            // trip. The field is NonSerialized, so binary serialization drops it.
            get { return this.theData; }
            set { this.theData = value; }
        }
        public string[] ResultsIds
        {
            get
            {
                return this.resultIds;
            }
            set { this.resultIds = value; }
        }

        public string[] ResultValues
        {
            get
            {
                return this.resultValues;
            }
            set { this.resultValues = value; }
        }
        /// <summary>
        /// This is the Id of the Instance of Quickfields Aagent that gnerates this result.
        /// </summary>
        public string InstanceId
        {
            get { return this.instanceId; }
            set { this.instanceId = value; }
        }
        /// <summary>
        /// This is the Id of the Schudele
        /// </summary>
        public string ScheduleId
        {
            get { return this.scheduleId; }
            set { this.scheduleId = value; }
        }
        #endregion
        #region Methods and Functions

        public string GetResult(string resultId)
        {
            int index = -1;
            if (this.resultIds != null)
            {
                for (int n = 0; n < this.resultIds.Length; ++n)
                {
                    // A linear, case-insensitive search. When ids repeat, the first match wins.
                    if (String.Equals(this.resultIds[n], resultId, StringComparison.OrdinalIgnoreCase))
                    {
                        index = n;
                        break;
                    }
                }
            }

            // Returns null when the id is absent or the values array is too short. For example,
            // with ids ["Name","PPM"] and values ["A"], GetResult("ppm") finds index 1, but 1 is
            // not below length 1, so the result is null.
            if (index >= 0 && this.resultValues != null && index < this.resultValues.Length)
                return this.resultValues[index];

            return null;
        }

        #endregion

        #region Deserialization

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // <SessionResults>
            // <Item Name="" Value="" />
            reader.Read();
            // From a fresh reader, Read moves to the first node. ReadStartElement then moves to
            // the root element, consumes its start tag and leaves the reader on the first child.
            reader.ReadStartElement();
            
            ArrayList ids = new ArrayList();
            ArrayList vals = new ArrayList();
            // The loop stops at the first node not named Item. A whitespace node also stops it
            // unless the reader skips whitespace. The root end tag is not consumed here.
            while (reader.Name == "Item")
            {
                // A missing Name or Value attribute stores null at that position, which keeps both
                // lists the same length.
                ids.Add(reader.GetAttribute("Name"));
                vals.Add(reader.GetAttribute("Value"));

                // Item elements are expected to be empty, so one Read reaches the next sibling.
                reader.Read();
            }

            // A results element with no items gives two empty arrays rather than null.
            this.resultIds = new string[ids.Count];
            ids.CopyTo(this.resultIds);

            this.resultValues = new string[vals.Count];
            vals.CopyTo(this.resultValues);
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
          //nothing to do
        }

        #endregion

        internal static Results Create(string scheduleId, string instanceId, XmlReader reader, Version version, IServiceProvider provider)
        {
            Results results = new Results();
            // The ids are set before ReadXml, which changes only the two arrays, so they are kept.
            results.scheduleId = scheduleId;
            results.instanceId = instanceId;
            results.ReadXml(reader, version, provider);
            return results;
        }
       
        internal static string CreateLogFilePath(string scheduleName, string instanceId)
        {
            // Path.Combine joins the base directory, SessionResults and the schedule name. For
            // schedule "Nightly" and instance "42", the result ends in SessionResults, Nightly,
            // 42.xml.
            string sessionResultsPath = System.IO.Path.Combine(System.IO.Path.Combine(AppInfo.BaseDirectory, ResultsDirectory), scheduleName);
            System.IO.DirectoryInfo resultsPath = new System.IO.DirectoryInfo(sessionResultsPath);
            if (!resultsPath.Exists)
            { 
                // DirectoryInfo.Create also creates any missing parent folders, so this works
                // before SessionResults exists. Only the folder is created; the file itself is
                // not.
                resultsPath.Create();
            }
            return System.IO.Path.Combine(sessionResultsPath, instanceId + ResultsFileExtension);
        }
    }
}
