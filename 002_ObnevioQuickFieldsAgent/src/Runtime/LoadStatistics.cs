/*
 * Data contract carrying four load counters for an agent: queued schedules, processor count, and
 * current and expected average load.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Agent.Runtime
{
    [DataContract]
    [Serializable]
    public class LoadStatistics : IExtensibleDataObject
    {
        [DataMember]
        private int schedulesInQueue;
        [DataMember]
        private int numberOfProcessors;
        [DataMember]
        private int currentAverageLoad;
        [DataMember]
        private int expectedAverageLoad;

        /// <summary>
        /// Holds data-contract members this type does not declare, so they survive a read-and-write
        /// round trip. NonSerialized keeps the field out of binary serialization, and XmlIgnore on
        /// the property keeps XmlSerializer from writing it.
        /// </summary>
        [NonSerialized]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private ExtensionDataObject theData;

        public int SchedulesInQueue { get { return schedulesInQueue; } set { schedulesInQueue = value; } }
        public int NumberOfProcessors { get { return numberOfProcessors; } set { numberOfProcessors = value; } }
        public int CurrentAverageLoad { get { return currentAverageLoad; } set { currentAverageLoad = value; } }
        public int ExpectedAverageLoad { get { return expectedAverageLoad; } set { expectedAverageLoad = value; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        public ExtensionDataObject ExtensionData
        {
            get
            {
                return theData;
            }
            set
            {
                theData = value;
            }
        }
    }
}
