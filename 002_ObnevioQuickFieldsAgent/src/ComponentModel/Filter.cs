/*
 * Defines log filtering criteria as name-value pairs. FilterItem holds one metadata name and
 * value, and Filter wraps a list of them. Both are data contracts that keep unrecognised members
 * in ExtensionData across a round trip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Agent.ComponentModel
{
    /// <summary>
    /// A name-value-pair for filtering logs
    /// </summary>
    [DataContract()]
    [Serializable()]
    public class FilterItem : IExtensibleDataObject
    {
        /// <summary>
        /// Name and value are the item's only data members, so they plus any extension data are all
        /// that a serialized item carries.
        /// </summary>
        [DataMember]
        string name;
        [DataMember]
        string value;

        /// <summary>
        /// DataContractSerializer stores unknown members here during reads; NonSerialized excludes
        /// the field from binary serialization.
        /// </summary>
        [NonSerialized()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        ExtensionDataObject theData;

        /// <summary>
        /// The metadata name of the field
        /// </summary>
        public String Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// The metadata value of the field
        /// </summary>
        public String Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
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
    }


    /// <summary>
    /// Filter that accepts a name-value-pair for filtering logs
    /// </summary>
    [DataContract()]
    [Serializable()]
    public class Filter : IExtensibleDataObject
    {
        /// <summary>
        /// Has no initializer, so Items is null until a caller assigns a list or deserialization
        /// supplies one; a list must be assigned before items can be added.
        /// </summary>
        [DataMember]
        List<FilterItem> filterItems;

        [NonSerialized()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        ExtensionDataObject theData;

        /// <summary>
        /// A list of name-value-pairs for filtering logs
        /// </summary>
        public List<FilterItem> Items
        {
            get
            {
                return filterItems;
            }
            set
            {
                filterItems = value;
            }

        }
        /// <summary>
        /// XmlIgnore keeps XmlSerializer from emitting the extension data as an element.
        /// </summary>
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
    }
}
