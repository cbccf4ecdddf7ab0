namespace Obnevio.QuickFields.Agent.ComponentModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Xml;
    using System.Xml.Serialization;

    using Helpers;

    using Runtime;

    /// <summary>
    /// Defines the schedule available within the QuickFields Agent.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Schedule : IExtensibleDataObject, Serialization.ILfSerializable
    {
        /// <summary>
        /// Gets the directory qualifier within the QuickFields Agent program files directory, where schedules are stored.
        /// </summary>
        public const string Directory = "Schedules";

        /// <summary>
        /// Gets the extension qualifier where schedule files are stored within the program files directory.
        /// </summary>
        public const string Extension = ".xml";

        /// <summary>
        /// Gets the file extension filter where schedule files are stored within the program files directory.
        /// </summary>
        public const string FileFilter = "*.xml";

        /// <summary>
        /// Create and ReadXml only act when the reader sits on an element with exactly this name,
        /// and WriteXml emits it, so renaming it stops existing files from loading.
        /// </summary>
        private const string ScheduleElementName = "Schedule";

        /// <summary>
        /// The session reference to run this schedule on.
        /// </summary>
        [DataMember]
        private string sessionReferenceName;

        /// <summary>
        /// The name of this schedule instance.
        /// </summary>
        [DataMember]
        private string name;

        /// <summary>
        /// The trigger object for scheduling this schedule instance
        /// </summary>
        [DataMember]
        private Trigger trigger;

        /// <summary>
        /// Value for whether or not this schedule 
        /// is meant to be a task.
        /// </summary>
        [DataMember]
        private bool isTask;

        /// <summary>
        /// The additional parameters field
        /// </summary>
        private string additionalParameters = null;

        /// <summary>
        /// Flags for additional schedule options available.
        /// </summary>
        [DataMember]
        private ScheduleOptionFlags options = ScheduleOptionFlags.ScanPages | ScheduleOptionFlags.StoreDocuments;

        /// <summary>
        /// Holds members that data contract deserialization did not recognise. It is excluded from
        /// binary serialization.
        /// </summary>
        [NonSerialized]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private System.Runtime.Serialization.ExtensionDataObject theData;

        /// <summary>
        /// Gets or sets the value for the <see cref="ExtensionDataObject" /> used to store data converted from an older schema version.
        /// </summary>
        /// <remarks>
        /// This property is reserved for the underlying XML serialization/deserialization process
        /// and is not intended to be used directly from code.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        public ExtensionDataObject ExtensionData
        {
            get { return theData; }
            set { theData = value; }
        }

        /// <summary>
        /// Gets or sets the name of the schedule.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets or sets the additional parameters.
        /// </summary>
        public string AdditionalParameters
        {
            // This field is not a data member and is neither read nor written by the XML methods,
            // so its value does not survive either serialization path.
            get { return additionalParameters; }
            set { additionalParameters = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Schedule" /> is a task.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is task; otherwise, <c>false</c>.
        /// </value>
        public bool IsTask
        {
            get { return isTask; }
            set { isTask = value; }
        }

        /// <summary>
        /// Gets or sets the name of the session reference this schedule runs on.
        /// </summary>
        public string SessionReferenceName
        {
            get { return sessionReferenceName; }
            set { sessionReferenceName = value; }
        }

        /// <summary>
        /// Gets or sets the trigger that determines when the schedule will run.
        /// </summary>
        public Trigger Trigger
        {
            get { return trigger; }
            set { trigger = value; }
        }

        /// <summary>
        /// Gets or sets the schedule options.
        /// </summary>
        public ScheduleOptionFlags Options
        {
            get { return options; }
            set { options = value; }
        }

        /// <summary>
        /// The priority of this schedule.
        /// </summary>
        [DataMember]
        private int schedulePriority = 3;

        /// <summary>
        /// Indicates the priority of this instance relative to other instances.
        /// </summary>
        public int Priority
        {
            get { return schedulePriority; }
            set { schedulePriority = value; }
        }

        /// <summary>
        /// Sets the bit for the specified flag within the option flags.
        /// </summary>
        /// <param name="flag">The flags to set within the option flags enumeration.</param>
        /// <param name="add">If set to <c>true</c> add the specified flag to scope to set, else remove it.</param>
        public void SetOption(ScheduleOptionFlags flag, bool add)
        {
            // The flag may hold several bits, and all of them are set or cleared together.
            if (add)
            {
                this.options |= flag;
            }
            else
            {
                // Clearing with the complement leaves the other bits untouched. For example,
                // options 0x3 with flag 0x2 gives 0x1.
                this.options &= ~flag;
            }
        }

        /// <summary>
        /// Determines whether the schedule has all of the specified option flags.
        /// </summary>
        /// <param name="flag">The flags to look for.</param>
        /// <returns><c>true</c> if the instance has all the specified flags; otherwise, <c>false</c>.</returns>
        public bool HasOption(ScheduleOptionFlags flag)
        {
            // Every requested bit must be present. Passing None always returns true, since (x & 0)
            // == 0.
            return (options & flag) == flag;
        }

        /// <summary>
        /// Load the file into this schedule object
        /// </summary>
        /// <param name="file">The file to create a Schedule object from</param>
        /// <param name="reader">The XmlReader that will read the data from the schedule file.</param>
        /// <returns>The loaded schedule object</returns>
        public static Schedule Create(FileInfo file, XmlReader reader)
        {
            Schedule schedule = null;

            // A fresh reader has not moved yet, so it is advanced to the first Schedule element.
            // If there is none, the reader ends on no element and null is returned.
            if (reader.NodeType == XmlNodeType.None)
            {
                reader.ReadToFollowing(ScheduleElementName);
            }

            // Null is returned whenever the reader is not on a Schedule element.
            if (reader.Name == ScheduleElementName)
            {
                schedule = new Schedule();

                // ReadXml consumes the whole element, including its end tag.
                schedule.ReadXml(reader, null, null);

                // Characters that are not allowed in file names, plus '.', are treated as invalid
                // in a schedule name.
                List<char> unrentableCharacters = new List<char>();
                unrentableCharacters.AddRange(Path.GetInvalidFileNameChars());
                unrentableCharacters.Add('.');
                // This requires a Name attribute, because GetAttribute returns null when the
                // attribute is missing.
                if (schedule.name.IndexOfAny(unrentableCharacters.ToArray()) >= 0)
                {
                    // Each invalid character becomes one underscore. For example, "Daily.Scan"
                    // becomes "Daily_Scan" and "a..b" becomes "a__b".
                    string newName = string.Join("_", schedule.name.Split(unrentableCharacters.ToArray()));

                    // The original name is logged before it is overwritten.
                    AgentLogger.WriteInformation(Resources.ScheduleNameInvalid, file.Name, schedule.name);

                    schedule.name = newName;
                }
            }

            return schedule;
        }

        /// <summary>
        /// Reads the XML from the specified <see cref="XmlReader"/> and initializes the object accordingly.
        /// </summary>
        /// <param name="reader">The <see cref="XmlReader"/> to read the data from.</param>
        /// <param name="version">The version of the object being read from the <see cref="XmlReader"/>.</param>
        /// <param name="provider">The provider used to supplement the serialization process.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == ScheduleElementName)
            {
                // Attributes must be read before reader.Read(), which moves the reader off the
                // start element.
                this.name = reader.GetAttribute("Name");

                this.sessionReferenceName = reader.GetAttribute("Session");

                // The default of 3 matches the field initializer, so a missing attribute behaves
                // like a new instance.
                this.schedulePriority = reader.GetAttributeAsInt32("Priority", 3);

                // The default matches the field initializer for options.
                this.options = reader.GetAttributeAsEnum<ScheduleOptionFlags>("Flags", ScheduleOptionFlags.ScanPages | ScheduleOptionFlags.StoreDocuments);

                this.isTask = reader.GetAttributeAsBoolean("Task", false);

                // Steps into the content, where Trigger.Create expects to find the trigger as the
                // first child.
                reader.Read();

                this.trigger = Trigger.Create(reader, version, provider);

                // This expects the reader to be on the Schedule end tag once the trigger has been
                // consumed.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes the content of the object into the specified <see cref="XmlWriter"/>.
        /// </summary>
        /// <param name="writer">The <see cref="XmlWriter"/> to write onto.</param>
        /// <param name="provider">The provider used to supplement the serialization process.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(ScheduleElementName);
            writer.WriteAttributeString("Name", this.name);

            writer.WriteAttributeString("Session", this.sessionReferenceName);

            writer.WriteAttributeString("Priority", this.schedulePriority);

            // Enum.ToString writes combined flags as comma-separated names. For example, ScanPages
            // | StoreDocuments is written as "ScanPages, StoreDocuments".
            writer.WriteAttributeString("Flags", this.options.ToString());

            writer.WriteAttributeString("Task", this.isTask);

            // The trigger is written inside the Schedule element before its end tag, because
            // ReadXml reads it as the first child.
            Trigger.Save(this.trigger, writer, provider);
            writer.WriteEndElement();
        }
    }
}
