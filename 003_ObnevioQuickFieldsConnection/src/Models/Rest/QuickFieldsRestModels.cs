/*
 * Holds the data-transfer types for lookup rules, reviewers, access rights, package conflicts and
 * annotations. Serializer attributes control how these types are read and written, and
 * DataAnnotations attributes state the validation limits. In Reviewer and AccessRight, the JSON
 * and XML ordering numbers start at 10 and rise one per property, so both formats give the members
 * the same relative order.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obnevio.QuickFields.Connection.Models.Rest
{
    #region Lookup Element
    /// <summary>
    /// Uses public fields rather than properties.
    /// </summary>
    public class LookupRule
    {
        public int Id;
        public bool isEnabled;
        public bool IsVerifyField;

        public List<string> Inputs;
        public List<string> Outputs;

        /// <summary>
        /// Both lists start empty rather than null, so callers can add inputs and outputs straight
        /// away.
        /// </summary>
        public LookupRule()
        {
            Inputs = new List<string>();
            Outputs = new List<string>();
        }
    }
    #endregion Lookup Element

    #region Security Elements
    /// <summary>
    /// The Required marks on the int and bool members never fail validation, because value types
    /// can't be null; a default 0 or false passes.
    /// </summary>
    public class Reviewer : RestItem
    {
        /// <summary>
        /// [Required] The Name of this Entity.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 10)]
        [XmlElement(Order = 10)]
        [Required]
        public string UserName { get; set; }

        /// <summary>
        /// [Required] The Id of this Entity.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 11)]
        [XmlElement(Order = 11)]
        [Required]
        public int UserId { get; set; }

        /// <summary>
        /// [Required] The IsRequired of this Entity.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 12)]
        [XmlElement(Order = 12)]
        [Required]
        public bool IsRequired { get; set; }

        /// <summary>
        /// [Required] The IsGroup of this Entity.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 13)]
        [XmlElement(Order = 13)]
        [Required]
        public bool IsGroup { get; set; }

        public Reviewer()
        {
        }
    }

    /// <summary>
    /// An empty namespace keeps data-contract output for this type free of any XML namespace.
    /// </summary>
    [DataContract(Namespace = "")]
    public class AccessRight : RestItem
    {

        /// <summary>
        /// [Required] The Id of the user this right applies to.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 10)]
        [XmlElement(Order = 10)]
        [Required]
        public int UserId { get; set; }

        /// <summary>
        /// [Required] The Id of the object this right applies to.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 11)]
        [XmlElement(Order = 11)]
        [Required]
        public int ObjectId { get; set; }

        /// <summary>
        /// The Name of this Entity.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 12)]
        [XmlElement(Order = 12)]
        public string Name { get; set; }

        /// <summary>
        /// [Required] The Rights of this Entity.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 13)]
        [XmlElement(Order = 13)]
        [Required]
        public string Rights { get; set; }

        public AccessRight()
        {
        }
    }
    #endregion Security Elements
    #region Packaging Elements

    /// <summary>
    /// None of the lists is created by this type, so each stays null until assigned or filled by
    /// deserialization. NumberOfConflicts is a separate value, and nothing here keeps it equal to
    /// any list's count.
    /// </summary>
    [DataContract(Namespace = "")]
    public class ConflictsInPackage
    {
        [DataMember]
        public string PackageType { get; set; }

        [DataMember]
        public int NumberOfConflicts { get; set; }

        [DataMember]
        public int ConflictSessionPosition { get; set; }

        [DataMember]
        public List<string> Conflicts { get; set; }

        [DataMember]
        public List<string> ConflictTypes { get; set; }

        [DataMember]
        public List<string> ConflictSolutions { get; set; }

        [DataMember]
        public List<int> ConflictIds { get; set; }
    }
    #endregion Packaging Elements

    #region Annotations
    [DataContract(Namespace = "")]
    public class Annotation : RestItem
    {
        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public int ZOrder { get; set; }

        /// <summary>
        /// The 200-character limit is checked only when the object goes through DataAnnotations
        /// validation; assigning a longer string to the property succeeds.
        /// </summary>
        [DataMember]
        [StringLength(200, ErrorMessage = "The Comment cannot exceed 200 characters. ")]
        public string Comment { get; set; }

        [DataMember]
        public bool IsProtected { get; set; }

        [DataMember]
        public bool IsPrivate { get; set; }

        /// <summary>
        /// Typed as object, so its runtime shape depends on whatever the serializer produced or the
        /// caller assigned.
        /// </summary>
        [DataMember]
        public object Properties { get; set; }

        public Annotation()
        {
        }
    }
    #endregion Annotations

}
