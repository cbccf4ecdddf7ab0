#pragma warning disable // Disable all warnings

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.Xml.Serialization;
//
// This code was auto-generated.
//
namespace Obnevio.QuickFields.Connection.Models.Rest
{
    /// <summary>
    /// RestApiModels
    /// </summary>

    /// <summary>
    /// Document Model
    /// </summary>
    [DataContract(Namespace = "")]
    public partial class Document : RestModifiableItem
    {
        /// <summary>
        /// Gets or sets a short, descriptive string assigned to this document. The term "descriptor" is a
        /// legacy term whose meaning is equivalent to the word "name".
        /// </summary>
        /// <value>Gets or sets a short, descriptive string assigned to this document. The term "descriptor" is a
        /// legacy term whose meaning is equivalent to the word "name".</value>
        [DataMember]
        [Required]
        [MaxLength(255)]
        [JsonProperty(Order = 2)]
        [XmlElement(Order = 2)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a number indicating the number of pages in this document.
        /// </summary>
        /// <value>Gets or sets a number indicating the number of pages in this document.</value>
        [DataMember]
        [JsonProperty(Order = 10)]
        [XmlElement(Order = 10)]
        [Required]
        public int PageCount { get; set; }

        /// <summary>
        /// Gets or sets a string indicating the standard library file extension describing the file format.
        /// For example: TIF, XLSX, MSG, XML, HTM, TXT, POL. This value indicates the format of the
        /// document when it is exported (or stored on disk).
        /// Example: TIF
        /// </summary>
        /// <value>Gets or sets a string indicating the standard library file extension describing the file format.
        /// For example: TIF, XLSX, MSG, XML, HTM, TXT, POL. This value indicates the format of the
        /// document when it is exported (or stored on disk).
        /// Example: TIF</value>
        [DataMember]
        [JsonProperty(Order = 11)]
        [XmlElement(Order = 11)]
        public string Extension { get; set; }

        /// <summary>
        /// Gets or sets the name of the document class assigned to this document.
        /// </summary>
        /// <value>Gets or sets the name of the document class assigned to this document.</value>
        [DataMember]
        [JsonProperty(Order = 12)]
        [XmlElement(Order = 12)]
        [Required]
        public string DocumentClass { get; set; }

        /// <summary>
        /// Gets or sets the id of the session used to create the document.
        /// </summary>
        /// <value>Gets or sets the id of the session used to create the document.</value>
        [DataMember]
        [JsonProperty(Order = 13)]
        [XmlElement(Order = 13)]
        public string Session { get; set; }

        /// <summary>
        /// Gets or sets a list of custom string attributes that describe the document.
        /// Example: A document could be be tagged with the label "Processed".
        /// </summary>
        /// <value>Gets or sets a list of custom string attributes that describe the document.
        /// Example: A document could be be tagged with the label "Processed".</value>
        [DataMember]
        [JsonProperty(Order = 14)]
        [XmlElement(Order = 14)]
        public List<string> Labels { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the batch which the document was generated from.
        /// </summary>
        /// <value>Gets or sets the identifier of the batch which the document was generated from.</value>
        [DataMember]
        [JsonProperty(Order = 15)]
        [XmlElement(Order = 15)]
        public string BatchId { get; set; }

        /// <summary>
        /// Gets or sets the state of a submitted document. Possible values are pending, error,
        /// and completed.
        /// </summary>
        /// <value>Gets or sets the state of a submitted document. Possible values are pending, error,
        /// and completed.</value>
        [DataMember]
        [JsonProperty(Order = 16)]
        [XmlElement(Order = 16)]
        public string State { get; set; }

        /// <summary>
        /// Gets or sets the current active http(s) path to the document resource.
        /// </summary>
        /// <value>Gets or sets the current active http(s) path to the document resource.</value>
        [DataMember]
        [JsonProperty(Order = 17)]
        [XmlElement(Order = 17)]
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the number of errors encountered while processing the document.
        /// </summary>
        /// <value>Gets or sets the number of errors encountered while processing the document.</value>
        [DataMember]
        [JsonProperty(Order = 18)]
        [XmlElement(Order = 18)]
        public int ErrorCount { get; set; }

        /// <summary>
        /// Gets or sets the number of warnings encountered while processing the document.
        /// </summary>
        /// <value>Gets or sets the number of warnings encountered while processing the document.</value>
        [DataMember]
        [JsonProperty(Order = 19)]
        [XmlElement(Order = 19)]
        public int WarningCount { get; set; }

        /// <summary>
        /// Gets or sets the number of information messages generated while processing the document.
        /// </summary>
        /// <value>Gets or sets the number of information messages generated while processing the document.</value>
        [DataMember]
        [JsonProperty(Order = 20)]
        [XmlElement(Order = 20)]
        public int InformationCount { get; set; }

        /// <summary>
        /// Gets or sets the document extraction service id.
        /// </summary>
        /// <value>Gets or sets the document extraction service id.</value>
        [DataMember]
        [JsonProperty(Order = 21)]
        [XmlElement(Order = 21)]
        public int ServiceId { get; set; }

        /// <summary>
        /// Gets or sets the pending reviewers.
        /// </summary>
        /// <value>Gets or sets the pending reviewers.</value>
        [DataMember]
        [JsonProperty(Order = 22)]
        [XmlElement(Order = 22)]
        public List<int> PendingReviewers { get; set; }

        /// <summary>
        /// Gets or sets the approved reviewers.
        /// </summary>
        /// <value>Gets or sets the approved reviewers.</value>
        [DataMember]
        [JsonProperty(Order = 23)]
        [XmlElement(Order = 23)]
        public List<int> ApprovedReviewers { get; set; }
    }

    /// <summary>
    /// DocumentSearchResult Model
    /// </summary>
    [DataContract(Namespace = "")]
    public partial class DocumentSearchResult : RestItem
    {
        /// <summary>
        /// Gets or sets the document id
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 10)]
        [XmlElement(Order = 10)]
        public int DocumentId { get; set; }

        /// <summary>
        /// Gets or sets the hit type
        /// </summary>
        [DataMember]
        [JsonProperty(Order = 11)]
        [XmlElement(Order = 11)]
        public string HitType { get; set; }
    }

    /// <summary>
    /// Field Model
    /// </summary>
    [DataContract(Namespace = "")]
    public partial class Field : RestItem
    {
        /// <summary>
        /// The members of this class are public fields, not properties. Because the class is a
        /// DataContract, only members marked DataMember are serialized, so a new field without the
        /// attribute never goes over the wire. None of these fields have a JsonProperty order,
        /// unlike the Id, Uri and Hyperlinks members inherited from RestItem. Their place in the
        /// JSON output therefore follows Newtonsoft's default ordering, not the numbered sequence
        /// used by the other models.
        /// </summary>
        [DataMember]
        public string Name;

        /// <summary>
        /// Nothing here sets a default or a length limit. A value missing from the payload stays
        /// null.
        /// </summary>
        [DataMember]
        public string Description;

        /// <summary>
        /// Gets or sets the type
        /// </summary>
        [DataMember]
        public int Type;

        /// <summary>
        /// This is an int, so a missing value reads as 0. A zero size cannot be told apart from an
        /// absent one.
        /// </summary>
        [DataMember]
        public int Size;

        /// <summary>
        /// This is typed as object, so its runtime type depends on the serializer. With
        /// Newtonsoft.Json, a JSON number comes back as long or double, and an object or array
        /// comes back as JObject or JArray rather than a typed model. Callers must check the
        /// runtime type before casting. With DataContractSerializer, a value whose type is not a
        /// known type fails to serialize.
        /// </summary>
        [DataMember]
        public System.Object DefaultValue;

        /// <summary>
        /// This is a plain field that shares the name of the DataAnnotations Required attribute. It
        /// is data sent with the field definition, not a validation rule on this model. A missing
        /// value reads as false.
        /// </summary>
        [DataMember]
        public bool Required;

        /// <summary>
        /// A missing value reads as false, so an absent flag looks the same as a single-valued
        /// field.
        /// </summary>
        [DataMember]
        public bool MultiValue;

        /// <summary>
        /// A missing value reads as false.
        /// </summary>
        [DataMember]
        public bool IsIndexed;

        /// <summary>
        /// This string has no length or pattern check here. Null means no value was supplied.
        /// </summary>
        [DataMember]
        public string Format;

        /// <summary>
        /// A missing value reads as false, so a payload without this flag looks unreadable rather
        /// than unknown.
        /// </summary>
        [DataMember]
        public bool CanRead;

        /// <summary>
        /// A missing value reads as false, so a payload without this flag looks unmodifiable.
        /// </summary>
        [DataMember]
        public bool CanModify;

        /// <summary>
        /// Gets or sets the ListValue
        /// </summary>
        [DataMember]
        public List<string> ListValues;

        /// <summary>
        /// Gets or sets the server
        /// </summary>
        [DataMember]
        public string Server;

        /// <summary>
        /// Gets or sets the repository
        /// </summary>
        [DataMember]
        public string Repository;

        /// <summary>
        /// The pattern is carried as a string and is not compiled or checked by this model. Null or
        /// empty means no pattern was supplied.
        /// </summary>
        [DataMember]
        public string Regex;

        /// <summary>
        /// This message goes with Regex and is only data here. Nothing pairs the two, so either one
        /// can be set without the other.
        /// </summary>
        [DataMember]
        public string RegexErrorMsg;

        /// <summary>
        /// This is separate from Format. Both are plain strings with no check against each other.
        /// </summary>
        [DataMember]
        public string FormatPattern;
    }

    /// <summary>
    /// Image Model
    /// </summary>
    [DataContract(Namespace = "")]
    public partial class Image : RestModifiableItem
    {
        /// <summary>
        /// Gets or sets the number of pixels in the image height.
        /// </summary>
        /// <value>Gets or sets the number of pixels in the image height.</value>
        [DataMember]
        [JsonProperty(Order = 10)]
        [XmlElement(Order = 10)]
        [Required]
        public int Height { get; set; }

        /// <summary>
        /// Gets or sets the number of pixels in the image width.
        /// </summary>
        /// <value>Gets or sets the number of pixels in the image width.</value>
        [DataMember]
        [JsonProperty(Order = 11)]
        [XmlElement(Order = 11)]
        [Required]
        public int Width { get; set; }

        /// <summary>
        /// Gets or sets the resolution value in the horizontal direction, expressed in dots per unit of distance.
        /// </summary>
        /// <value>Gets or sets the resolution value in the horizontal direction, expressed in dots per unit of distance.</value>
        [DataMember]
        [JsonProperty(Order = 12)]
        [XmlElement(Order = 12)]
        [Required]
        public int HorizontalDPI { get; set; }

        /// <summary>
        /// Gets or sets the resolution value in the vertical direction, expressed in dots per unit of distance.
        /// </summary>
        /// <value>Gets or sets the resolution value in the vertical direction, expressed in dots per unit of distance.</value>
        [DataMember]
        [JsonProperty(Order = 13)]
        [XmlElement(Order = 13)]
        [Required]
        public int VerticalDPI { get; set; }

        /// <summary>
        /// Gets or sets the standard library file extension describing the image file format.
        /// For example: TIF, GIF, JPG, PNG, BMP.
        /// </summary>
        /// <value>Gets or sets the standard library file extension describing the image file format.
        /// For example: TIF, GIF, JPG, PNG, BMP.</value>
        [DataMember]
        [JsonProperty(Order = 14)]
        [XmlElement(Order = 14)]
        [Required]
        public string Format { get; set; }

        /// <summary>
        /// Gets or sets the size of the image when compressed using Group 4 compression.
        /// </summary>
        /// <value>Gets or sets the size of the image when compressed using Group 4 compression.</value>
        [DataMember]
        [JsonProperty(Order = 15)]
        [XmlElement(Order = 15)]
        [Required]
        public int Size { get; set; }

        /// <summary>
        /// Gets or sets the number of bits used to represent each pixel.
        /// </summary>
        /// <value>Gets or sets the number of bits used to represent each pixel.</value>
        [DataMember]
        [JsonProperty(Order = 16)]
        [XmlElement(Order = 16)]
        [Required]
        public int BitDepth { get; set; }
    }

    /// <summary>
    /// Location Model
    /// </summary>
    [DataContract(Namespace = "")]
    public partial class Location
    {
        /// <summary>
        /// Gets or sets distance from the top of the region referred to to the top of the token.
        /// </summary>
        /// <value>Gets or sets distance from the top of the region referred to to the top of the token.</value>
        [DataMember]
        [JsonProperty(Order = 10)]
        [XmlElement(Order = 10)]
        public int Top { get; set; }

        /// <summary>
        /// Gets or sets distance from the left of the region referred to to the left of the token.
        /// </summary>
        /// <value>Gets or sets distance from the left of the region referred to to the left of the token.</value>
        [DataMember]
        [JsonProperty(Order = 11)]
        [XmlElement(Order = 11)]
        public int Left { get; set; }

        /// <summary>
        /// Gets or sets token height. This value is scaled to the height of the region referred to. If this property
        /// is smaller than its width, the token is a horizontal line. If it is larger than its width, it is a
        /// vertical line.
        /// </summary>
        /// <value>Gets or sets token height. This value is scaled to the height of the region referred to. If this property
        /// is smaller than its width, the token is a horizontal line. If it is larger than its width, it is a
        /// vertical line.</value>
        [DataMember]
        [JsonProperty(Order = 12)]
        [XmlElement(Order = 12)]
        public int Height { get; set; }

        /// <summary>
        /// Gets or sets token width. This value is scaled to the width of the region referred to. If this property
        /// is smaller than its height, the token is a vertical line. If it is larger than its height, it is a
        /// horizontal line.
        /// </summary>
        /// <value>Gets or sets token width. This value is scaled to the width of the region referred to. If this property
        /// is smaller than its height, the token is a vertical line. If it is larger than its height, it is a
        /// horizontal line.</value>
        [DataMember]
        [JsonProperty(Order = 13)]
        [XmlElement(Order = 13)]
        public int Width { get; set; }
    }

    /// <summary>
    /// Message Model
    /// </summary>
    [DataContract(Namespace = "")]
    public partial class Message : RestItem
    {
        /// <summary>
        /// Gets or sets the type of the error. Values include warning, error, and information.
        /// </summary>
        /// <value>Gets or sets the type of the error. Values include warning, error, and information.</value>
        [DataMember]
        [JsonProperty(Order = 10)]
        [XmlElement(Order = 10)]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the text of the message.
        /// </summary>
        /// <value>Gets or sets the text of the message.</value>
        [DataMember]
        [JsonProperty(Order = 11)]
        [XmlElement(Order = 11)]
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the id of the message.
        /// </summary>
        /// <value>Gets or sets the id of the message.</value>
        [DataMember]
        [JsonProperty(Order = 12)]
        [XmlElement(Order = 12)]
        public int Code { get; set; }
    }

    /// <summary>
    /// Page Model
    /// </summary>
    [DataContract(Namespace = "")]
    public partial class Page : RestItem
    {
        /// <summary>
        /// Gets or sets a number indicating the index of this page relative to the first page in the document.
        /// </summary>
        /// <value>Gets or sets a number indicating the index of this page relative to the first page in the document.</value>
        [DataMember]
        [JsonProperty(Order = 10)]
        [XmlElement(Order = 10)]
        [Required]
        public int PageNumber { get; set; }
    }

    /// <summary>
    /// Tag Model
    /// </summary>
    [DataContract(Namespace = "")]
    public partial class Tag : RestItem
    {
        /// <summary>
        /// The members of this class are public fields marked DataMember with no JsonProperty
        /// order. Only members with DataMember are serialized, and their JSON position relative to
        /// the inherited Id, Uri and Hyperlinks follows Newtonsoft's default ordering.
        /// </summary>
        [DataMember]
        public string Name;

        /// <summary>
        /// A missing value stays null. No length limit is applied here.
        /// </summary>
        [DataMember]
        public string Description;

        /// <summary>
        /// A plain string with no check here. Null means none was supplied.
        /// </summary>
        [DataMember]
        public string Watermark;

        /// <summary>
        /// A missing value reads as false, so an absent flag looks the same as an explicit false.
        /// </summary>
        [DataMember]
        public bool IsSecure;
    }

    /// <summary>
    /// Template Model
    /// </summary>
    [DataContract(Namespace = "")]
    public partial class Template : RestItem
    {
        /// <summary>
        /// Like the members of Field and Tag, these are public fields marked DataMember with no
        /// JsonProperty order. Unlike RestNamedItem.Name, this Name has no Required, pattern or
        /// length attributes, so DataAnnotations validation accepts any value, including null.
        /// </summary>
        [DataMember]
        public string Name;

        /// <summary>
        /// A missing value stays null.
        /// </summary>
        [DataMember]
        public string Description;

        /// <summary>
        /// A missing value reads as false.
        /// </summary>
        [DataMember]
        public bool CanRead;

        /// <summary>
        /// A missing value reads as false.
        /// </summary>
        [DataMember]
        public bool CanModify;

        /// <summary>
        /// The list is not created here, so it is null unless the payload or the caller supplies
        /// it. Check for null before enumerating.
        /// </summary>
        [DataMember]
        public List<int> Fields;

        /// <summary>
        /// A plain string with no check here. Null means none was supplied.
        /// </summary>
        [DataMember]
        public string Server;

        /// <summary>
        /// A plain string with no check here. Null means none was supplied.
        /// </summary>
        [DataMember]
        public string Repository;
    }

    /// <summary>
    /// Text Model
    /// </summary>
    [DataContract(Namespace = "")]
    public partial class Text : RestModifiableItem
    {
        /// <summary>
        /// Gets or sets the number of characters in the derived text.
        /// </summary>
        /// <value>Gets or sets the number of characters in the derived text.</value>
        [DataMember]
        [JsonProperty(Order = 10)]
        [XmlElement(Order = 10)]
        [Required]
        public int Size { get; set; }

        /// <summary>
        /// Gets or sets the three-letter ISO language code identifying the language contained in the derived text.
        /// </summary>
        /// <value>Gets or sets the three-letter ISO language code identifying the language contained in the derived text.</value>
        [DataMember]
        [JsonProperty(Order = 11)]
        [XmlElement(Order = 11)]
        [Required]
        public string Language { get; set; }
    }

    /// <summary>
    /// TextLocation Model
    /// </summary>
    public partial class TextLocations : RestItem
    {
        /// <summary>
        /// Gets or sets the units used to describe the locations.
        /// </summary>
        /// <value>Gets or sets the units used to describe the locations.</value>
        [DataMember]
        [JsonProperty(Order = 10)]
        [XmlElement(Order = 10)]
        [Required]
        public string Units { get; set; }

        /// <summary>
        /// Gets or sets the locations.
        /// </summary>
        /// <value>Gets or sets the locations.</value>
        [DataMember]
        [JsonProperty(Order = 11)]
        [XmlElement(Order = 11)]
        [Required]
        public List<Location> Locations { get; set; }
    }

    /// <summary>
    /// Token Model
    /// </summary>
    [DataContract(Namespace = "")]
    public partial class Token : RestItem
    {
        /// <summary>
        /// Gets or sets the name of the token. This is the name of the container containing the token information in the JSON output.
        /// </summary>
        /// <value>Gets or sets the name of the token. This is the name of the container containing the token information in the JSON output.</value>
        [DataMember]
        [JsonProperty(Order = 10)]
        [XmlElement(Order = 10)]
        [Required]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the data of the token.
        /// </summary>
        /// <value>Gets or sets the data of the token.</value>
        [DataMember]
        [JsonProperty(Order = 11)]
        [XmlElement(Order = 11)]
        [Required]
        public List<string> Data { get; set; }

        /// <summary>
        /// Gets or sets the token type. Possible values: text, image, ocr.
        /// </summary>
        /// <value>Gets or sets the token type. Possible values: text, image, ocr.</value>
        [DataMember]
        [JsonProperty(Order = 12)]
        [XmlElement(Order = 12)]
        [Required]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the SourceID of the region that this token was extracted from.
        /// </summary>
        /// <value>Gets or sets the SourceID of the region that this token was extracted from.</value>
        [DataMember]
        [JsonProperty(Order = 13)]
        [XmlElement(Order = 13)]
        [Required]
        public string Origin { get; set; }

        /// <summary>
        /// Gets or sets the type of the source region that token was found in. Possible values: text or image.
        /// </summary>
        /// <value>Gets or sets the type of the source region that token was found in. Possible values: text or image.</value>
        [DataMember]
        [JsonProperty(Order = 14)]
        [XmlElement(Order = 14)]
        [Required]
        public string OriginType { get; set; }

        /// <summary>
        /// Gets or sets the location of the token.
        /// </summary>
        /// <value>Gets or sets the location of the token.</value>
        [DataMember]
        [JsonProperty(Order = 15)]
        [XmlElement(Order = 15)]
        [Required]
        public Location Location { get; set; }

        /// <summary>
        /// Gets or sets the location units of the token. Possible values: inches, pixels.
        /// Default value: inches.
        /// </summary>
        /// <value>Gets or sets the location units of the token. Possible values: inches, pixels.
        /// Default value: inches.</value>
        [DataMember]
        [JsonProperty(Order = 16)]
        [XmlElement(Order = 16)]
        [Required]
        public string LocationUnits { get; set; }
    }

    /// <summary>
    /// DocumentClass Model
    /// </summary>
    [DataContract(Namespace = "")]
    public partial class DocumentClass : RestNamedItem
    {

        /// <summary>
        /// Gets or sets a string describing the document class.
        /// </summary>
        /// <value>Gets or sets a string describing the document class.</value>
        [DataMember]
        [JsonProperty(Order = 10)]
        [XmlElement(Order = 10)]
        [Required(AllowEmptyStrings = true)]
        [MaxLength(500)]
        public string Description { get; set; }
    }

    /// <summary>
    /// ExternalService Model
    /// </summary>
    [DataContract(Namespace = "")]
    public partial class ExternalService : RestItem
    {
        /// <summary>
        /// Gets or sets the name of the external service.
        /// </summary>
        /// <value>Gets or sets the name of the external service.</value>
        [DataMember]
        [JsonProperty(Order = 10)]
        [XmlElement(Order = 10)]
        [Required]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the type of the external service.
        /// </summary>
        /// <value>Gets or sets the type of the external service.</value>
        [DataMember]
        [JsonProperty(Order = 11)]
        [XmlElement(Order = 11)]
        [Required]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the configuration object of the external service.
        /// </summary>
        /// <value>Gets or sets the configuration object of the external service.</value>
        [DataMember]
        [JsonProperty(Order = 12)]
        [XmlElement(Order = 12)]
        [Required]
        public object Configuration { get; set; }

        /// <summary>
        /// Gets or sets the resource id of the external service.
        /// </summary>
        /// <value>Gets or sets the resource id of the external service.</value>
        [DataMember]
        [JsonProperty(Order = 12)]
        [XmlElement(Order = 12)]
        public int ObjectId { get; set; }
    }

    /// <summary>
    /// LocalObject Model
    /// </summary>
    [DataContract(Namespace = "")]
    public partial class LocalObject
    {
        /// <summary>
        /// Gets or sets the remote name of the local object.
        /// </summary>
        /// <value>Gets or sets the remote name of the local object.</value>
        [DataMember]
        [JsonProperty(Order = 10)]
        [XmlElement(Order = 10)]
        [Required]
        public string RemoteName { get; set; }

        /// <summary>
        /// Gets or sets the type of the local object.
        /// </summary>
        /// <value>Gets or sets the type of the local object.</value>
        [DataMember]
        [JsonProperty(Order = 11)]
        [XmlElement(Order = 11)]
        [Required]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the service data of the local object.
        /// </summary>
        /// <value>Gets or sets the service data of the local object.</value>
        [DataMember]
        [JsonProperty(Order = 12)]
        [XmlElement(Order = 12)]
        public ServiceData Data { get; set; }
    }

    /// <summary>
    /// ServiceData Model
    /// </summary>
    [DataContract(Namespace = "")]
    public partial class ServiceData
    {
        /// <summary>
        /// Gets or sets the name of the service data value.
        /// </summary>
        /// <value>Gets or sets the name of the service data value.</value>
        [DataMember]
        [JsonProperty(Order = 10)]
        [XmlElement(Order = 10)]
        [Required]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the service data value.
        /// </summary>
        /// <value>Gets or sets the service data value.</value>
        [DataMember]
        [JsonProperty(Order = 11)]
        [XmlElement(Order = 11)]
        [Required]
        public object Value { get; set; }
    }

    /// <summary>
    /// Metadata Model
    /// </summary>
    [DataContract(Namespace = "")]
    public partial class Metadata : RestItem
    {
        /// <summary>
        /// Gets or sets the name of the metadata profile.
        /// </summary>
        /// <value>Gets or sets the name of the metadata profile.</value>
        [DataMember]
        [JsonProperty(Order = 10)]
        [XmlElement(Order = 10)]
        [Required]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the metadata profile value.
        /// </summary>
        /// <value>Gets or sets the metadata profile value.</value>
        [DataMember]
        [JsonProperty(Order = 11)]
        [XmlElement(Order = 11)]
        [Required]
        public Dictionary<string, object> Value { get; set; }
    }

    /// <summary>
    /// Process Model
    /// </summary>
    [DataContract(Namespace = "")]
    public partial class Process : RestItem
    {
        /// <summary>
        /// Gets or sets the name of the process.
        /// </summary>
        /// <value>Gets or sets the name of the process.</value>
        [DataMember]
        [JsonProperty(Order = 10)]
        [XmlElement(Order = 10)]
        [Required]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the process type.
        /// </summary>
        /// <value>Gets or sets the process type.</value>
        [DataMember]
        [JsonProperty(Order = 11)]
        [XmlElement(Order = 11)]
        [Required]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the process section.
        /// </summary>
        /// <value>Gets or sets the process section.</value>
        [DataMember]
        [JsonProperty(Order = 12)]
        [XmlElement(Order = 12)]
        [Required]
        public string Section { get; set; }

        /// <summary>
        /// Gets or sets the process properties.
        /// </summary>
        /// <value>Gets or sets the process properties.</value>
        [DataMember]
        [JsonProperty(Order = 13)]
        [XmlElement(Order = 13)]
        [Required]
        public Dictionary<string, string> Properties { get; set; }

        /// <summary>
        /// Gets or sets the position of this process in the process order within its section
        /// (pre-processing, extraction, or post-processing). Process position values defined in Session metadata.
        /// </summary>
        /// <value>Gets or sets the position of this process in the process order within its section
        /// (pre-processing, extraction, or post-processing). Process position values defined in Session metadata.</value>
        [DataMember]
        [JsonProperty(Order = 14)]
        [XmlElement(Order = 14)]
        public int Position { get; set; }
    }

    /// <summary>
    /// RestError
    /// </summary>
    public partial class RestError
    {
        /// <summary>
        /// Gets or sets the HTTP status code of this error.
        /// </summary>
        /// <value>Gets or sets the HTTP status code of this error.</value>
        [DataMember]
        [JsonProperty(Order = 1)]
        [XmlElement(Order = 1)]
        public int HttpStatusCode { get; set; }

        /// <summary>
        /// Gets or sets a special non-HTTP status code given to special operational errors.
        /// </summary>
        /// <value>Gets or sets a special non-HTTP status code given to special operational errors.</value>
        [DataMember]
        [JsonProperty(Order = 2)]
        [XmlElement(Order = 2)]
        public int ApiErrorCode { get; set; }

        /// <summary>
        /// Gets or sets a detailed message describing why the error occurred.
        /// </summary>
        /// <value>Gets or sets a detailed message describing why the error occurred.</value>
        [DataMember]
        [JsonProperty(Order = 3)]
        [XmlElement(Order = 3)]
        public string Message { get; set; }
    }

    /// <summary>
    /// Represents an item with an ID.
    /// </summary>
    [DataContract(Namespace = "")]
    public abstract partial class RestItem
    {
        /// <summary>
        /// Gets or sets the unique ID of this item.
        /// </summary>
        /// <value>Gets or sets the unique ID of this item.</value>
        [DataMember]
        [JsonProperty(Order = 1)]
        [XmlElement(Order = 1)]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets a hyperlink describing the URI of the resource.
        /// </summary>
        /// <value>Gets or sets a hyperlink describing the URI of the resource.</value>
        [DataMember]
        [JsonProperty(Order = 50)]
        [XmlElement(Order = 50)]
        public Link Uri { get; set; }

        /// <summary>
        /// Gets or sets a list of hyperlinks describing the URIs of related resources.
        /// </summary>
        /// <value>Gets or sets a list of hyperlinks describing the URIs of related resources.</value>
        [DataMember]
        [JsonProperty(Order = 51)]
        [XmlElement(Order = 51)]
        public List<Link> Hyperlinks { get; set; }
    }

    /// <summary>
    /// Represents a modifiable item stored on a Obnevio Quick Fields Connection server.
    /// </summary>
    [DataContract(Namespace = "")]
    public abstract partial class RestModifiableItem : RestItem
    {
        /// <summary>
        /// Gets or sets the date and time this item was created.
        /// </summary>
        /// <value>Gets or sets the date and time this item was created.</value>
        [DataMember]
        [JsonProperty(Order = 30)]
        [XmlElement(Order = 30)]
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Gets or sets the date and time this item was last modified.
        /// </summary>
        /// <value>Gets or sets the date and time this item was last modified.</value>
        [DataMember]
        [JsonProperty(Order = 31)]
        [XmlElement(Order = 31)]
        public DateTime ModificationDate { get; set; }

        /// <summary>
        /// Gets or sets the name of the user who created this item.
        /// </summary>
        /// <value>Gets or sets the name of the user who created this item.</value>
        [DataMember]
        [JsonProperty(Order = 32)]
        [XmlElement(Order = 32)]
        public string Creator { get; set; }

        /// <summary>
        /// Gets or sets the name of the user who last modified this item.
        /// </summary>
        /// <value>Gets or sets the name of the user who last modified this item.</value>
        [DataMember]
        [JsonProperty(Order = 33)]
        [XmlElement(Order = 33)]
        public string Modifier { get; set; }

        /// <summary>
        /// Gets or sets the version of this item.
        /// </summary>
        /// <value>Gets or sets the version of this item.</value>
        [DataMember]
        [JsonProperty(Order = 34)]
        [XmlElement(Order = 34)]
        public int Version { get; set; }
    }

    /// <summary>
    /// Represents a named item stored on a Obnevio Quick Fields Connection server.
    /// </summary>
    [DataContract(Namespace = "")]
    public abstract partial class RestNamedItem : RestModifiableItem
    {
        /// <summary>
        /// Gets or sets the name of this item.
        /// </summary>
        /// <value>Gets or sets the name of this item.</value>
        [DataMember]
        [JsonProperty(Order = 2)]
        [XmlElement(Order = 2)]
        [Required]
        [RegularExpression(@"^[^<>|:*?\/%.$]+$")]
        [MaxLength(255)]
        public string Name { get; set; }
    }

    /// <summary>
    /// RootItem Model
    /// </summary>
    [DataContract(Namespace = "")]
    public partial class RootItem : RestItem
    {
    }

    /// <summary>
    /// Sample Model
    /// </summary>
    [DataContract(Namespace = "")]
    public partial class Sample : RestModifiableItem
    {
        /// <summary>
        /// Gets or sets the name of the sample.
        /// </summary>
        /// <value>Gets or sets the name of the sample.</value>
        [DataMember]
        [JsonProperty(Order = 10)]
        [XmlElement(Order = 10)]
        [Required(AllowEmptyStrings = true)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the item type of the sample.
        /// </summary>
        /// <value>Gets or sets the item type of the sample.</value>
        [DataMember]
        [JsonProperty(Order = 11)]
        [XmlElement(Order = 11)]
        [Required]
        public string ItemType { get; set; }

        /// <summary>
        /// Gets or sets the page number of the sample. Pages are 1-indexed.
        /// </summary>
        /// <value>Gets or sets the page number of the sample. Pages are 1-indexed.</value>
        [DataMember]
        [JsonProperty(Order = 12)]
        [XmlElement(Order = 12)]
        [Required]
        public int PageNumber { get; set; }

        /// <summary>
        /// Gets or sets the sample file extenstion.
        /// </summary>
        /// <value>Gets or sets the sample file extenstion.</value>
        [DataMember]
        [JsonProperty(Order = 13)]
        [XmlElement(Order = 13)]
        [Required]
        public string Extension { get; set; }

        /// <summary>
        /// Gets or sets the sample file source.
        /// </summary>
        /// <value>Gets or sets the sample file source.</value>
        [DataMember]
        [JsonProperty(Order = 14)]
        [XmlElement(Order = 14)]
        public string Source { get; set; }

        /// <summary>
        /// Newtonsoft.Json calls this constructor when it deserializes, so a Sample read from JSON
        /// with no Source keeps the empty string rather than null. DataContractSerializer does not
        /// run constructors when it deserializes, so a Sample read that way can still have a null
        /// Source. Code that reads Source should allow for both.
        /// </summary>
        public Sample()
        {
            // Source is the only optional string here without a Required attribute. Starting it
            // empty means a newly built Sample sends "" for Source rather than null, unless the
            // caller sets it.
            Source = string.Empty;
        }
    }

    /// <summary>
    /// Script Model
    /// </summary>
    [DataContract(Namespace = "")]
    public partial class Script : RestModifiableItem
    {
        /// <summary>
        /// Gets or sets the path to the script.
        /// </summary>
        /// <value>Gets or sets the path to the script.</value>
        [DataMember]
        [JsonProperty(Order = 10)]
        [XmlElement(Order = 10)]
        [Required]
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the script is enabled.
        /// </summary>
        /// <value>Gets or sets a flag indicating if the script is enabled.</value>
        [DataMember]
        [JsonProperty(Order = 11)]
        [XmlElement(Order = 11)]
        [Required]
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets a number indicating the size in bytes of the compressed script data.
        /// </summary>
        /// <value>Gets or sets a number indicating the size in bytes of the compressed script data.</value>
        [DataMember]
        [JsonProperty(Order = 12)]
        [XmlElement(Order = 12)]
        public int CompressedSize { get; set; }

        /// <summary>
        /// Gets or sets a number indicating the size in bytes of the uncompressed script data.
        /// </summary>
        /// <value>Gets or sets a number indicating the size in bytes of the uncompressed script data.</value>
        [DataMember]
        [JsonProperty(Order = 13)]
        [XmlElement(Order = 13)]
        public int RawSize { get; set; }
    }

    /// <summary>
    /// Session Model
    /// </summary>
    [DataContract(Namespace = "")]
    public partial class Session : RestNamedItem
    {
        /// <summary>
        /// Gets or sets a string describing the session.
        /// </summary>
        /// <value>Gets or sets a string describing the session.</value>
        [DataMember]
        [JsonProperty(Order = 10)]
        [XmlElement(Order = 10)]
        [Required(AllowEmptyStrings = true)]
        [MaxLength(500)]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the document class order which determines how document classes are predicted.
        /// </summary>
        /// <value>Gets or sets the document class order which determines how document classes are predicted.</value>
        [DataMember]
        [JsonProperty(Order = 11)]
        [XmlElement(Order = 11)]
        [Required(AllowEmptyStrings = true)]
        public string DocumentClassOrder { get; set; }
    }

    /// <summary>
    /// Settings Model
    /// </summary>
    [DataContract(Namespace = "")]
    public partial class Settings : RestItem
    {
        /// <summary>
        /// Gets or sets the id of the user the settings belong to.
        /// </summary>
        /// <value>Gets or sets the id of the user the settings belong to.</value>
        [DataMember]
        [JsonProperty(Order = 10)]
        [XmlElement(Order = 10)]
        [Required]
        public int UserId { get; set; }

        /// <summary>
        /// Gets or sets the name of the settings collection.
        /// </summary>
        /// <value>Gets or sets the name of the settings collection.</value>
        [DataMember]
        [JsonProperty(Order = 11)]
        [XmlElement(Order = 11)]
        [Required]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets an arbitrary document containing the settings collection.
        /// </summary>
        /// <value>Gets or sets an arbitrary document containing the settings collection.</value>
        [DataMember]
        [JsonProperty(Order = 12)]
        [XmlElement(Order = 12)]
        [Required]
        public Dictionary<string, object> Value { get; set; }
    }
}
#pragma warning restore
