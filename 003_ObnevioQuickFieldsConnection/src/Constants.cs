/*
 * Defines the shared enumerations and string constants used across the connection library: item
 * kinds, drawing styles, access rights and privileges, processing stages and statuses, REST error
 * codes and search hit kinds. Most enum members carry a QFDisplayName attribute whose label can
 * differ from the member name, for example Dashed1 is labelled "dash". Several enums are marked
 * [Flags] so their members can be combined with bitwise OR and tested with bitwise AND; the rest
 * are plain numeric codes. Some fix a short or long underlying type, and several carry
 * DataContract attributes for serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection
{
    /// <summary>
    /// The different types of items.
    /// </summary>
    public enum ItemType : short
    {
        /// <summary>
        /// Unknown is 0, so a new or uninitialized ItemType field reads as Unknown rather than as a
        /// real item kind.
        /// </summary>
        [QFDisplayName("Unknown")] Unknown = 0,
        [QFDisplayName("Session")] Session = 1,
        [QFDisplayName("Document Class")] DocumentClass = 2,
        [QFDisplayName("Script")] Script = 3,
        [QFDisplayName("Sample EDoc")] SampleEDoc = 4,
        [QFDisplayName("Sample Image")] SampleImage = 5,
        [QFDisplayName("Sample Text")] SampleText = 6,
        [QFDisplayName("Text Locations")] Locations = 7,
        [QFDisplayName("Document")] Document = 8,
        [QFDisplayName("Process")] Process = 9,
        [QFDisplayName("Process Sample")] ProcessSample = 10,
        [QFDisplayName("Thumbnail")] Thumbnail = 11,
    }

    /// <summary>
    /// The different types of line ending styles.
    /// </summary>
    public enum LineEndingStyle
    {
        /// <summary>
        /// None is 0 and is therefore the default line ending for any field that is never assigned.
        /// </summary>
        [QFDisplayName("None")] None = 0,
        [QFDisplayName("Open")] Open = 1,
        [QFDisplayName("Closed")] Closed = 2,
        [QFDisplayName("Open Reversed")] OpenReversed = 3,
        [QFDisplayName("Closed Reversed")] ClosedReversed = 4,
        [QFDisplayName("Butt")] Butt = 5,
        [QFDisplayName("Diamond")] Diamond = 6,
        [QFDisplayName("Round")] Round = 7,
        [QFDisplayName("Square")] Square = 8,
        [QFDisplayName("Slash")] Slash = 9,
    }

    /// <summary>
    /// The different types of line styles.
    /// </summary>
    public enum LineStyle
    {
        [QFDisplayName("Solid")] Solid = 0,
        /// <summary>
        /// The numbered names Dashed1 to Dashed4 share their values with the descriptive aliases
        /// declared below, so both sets compare equal.
        /// </summary>
        [QFDisplayName("dash")] Dashed1 = 1,
        [QFDisplayName("Dots")] Dashed2 = 2,
        [QFDisplayName("Dash Dot")] Dashed3 = 3,
        [QFDisplayName("Dash Dot Dot")] Dashed4 = 4,
        [QFDisplayName("Dashed 5")] Dashed5 = 5,
        [QFDisplayName("Dashed 6")] Dashed6 = 6,
        [QFDisplayName("Cloud 1")] Cloud1 = 7,
        [QFDisplayName("Cloud 2")] Cloud2 = 8,
        /// <summary>
        /// Dashed, Dots, DashDot and DashDotDot reuse values 1 to 4. Converting one of these values
        /// back to text with ToString or Enum.GetName may return either alias, so code that maps
        /// names to styles should not depend on which name comes back.
        /// </summary>
        [QFDisplayName("dash")] Dashed = 1,
        [QFDisplayName("Dots")] Dots = 2,
        [QFDisplayName("Dash Dot")] DashDot = 3,
        [QFDisplayName("Dash Dot Dot")] DashDotDot = 4,
    }

    /// <summary>
    /// The different kinds of location units.
    /// </summary>
    public enum LocationUnit
    {
        /// <summary>
        /// None is 0 and is the default; any other value states whether a location is measured in
        /// pixels or in text units.
        /// </summary>
        [QFDisplayName("None")] None = 0,
        [QFDisplayName("Pixels")] Pixels = 1,
        [QFDisplayName("Text")] Text = 2,
    }

    /// <summary>
    /// The different log categories.
    /// </summary>
    public static class LoggingCategories
    {
        /// <summary>
        /// These are const strings, so their values are copied into each calling assembly at
        /// compile time; changing one requires rebuilding every caller.
        /// </summary>
        public const string General = "General";
        public const string Trace = "Trace";
        public const string Controller = "Controller";
        public const string Database = "Database";
        public const string ApplicationBoundary = "ApplicationBoundary";
    }

    /// <summary>
    /// Message Types used for Revision messages or Fields.
    /// </summary>
    public enum MessageType
    {
        [QFDisplayName("None")] None = 0,
        /// <summary>
        /// Values rise with severity, so a comparison such as value &gt;= MessageType.Warning
        /// selects both warnings and errors and excludes None and Information.
        /// </summary>
        [QFDisplayName("Information")] Information = 1,
        [QFDisplayName("Warning")] Warning = 2,
        [QFDisplayName("Error")] Error = 3,
    }

    /// <summary>
    /// Kinds of objects used for modification objects.
    /// </summary>
    [DataContract(Namespace = "")]
    public enum ModificationObject : short
    {
        /// <summary>
        /// Numbering starts at 1 and there is no zero member, so default(ModificationObject) is 0,
        /// which matches no named value.
        /// </summary>
        [QFDisplayName("Sessions")] Sessions = 1,
        [QFDisplayName("Document Classes")] DocumentClasses = 2,
        [QFDisplayName("Users")] Users = 3,
        [QFDisplayName("Access Rights")] AccessRights = 4,
        [QFDisplayName("Settings")] Settings = 5,
        [QFDisplayName("Annotations")] Annotations = 6,
        [QFDisplayName("External Services")] ExternalServices = 7,
        [QFDisplayName("Documents")] Documents = 8,
        [QFDisplayName("Pages")] Pages = 9,
    }

    /// <summary>
    /// Kinds of modification types used for the modification vector.
    /// </summary>
    public enum ModificationType : short
    {
        /// <summary>
        /// The two codes are stored as short and carry no display names.
        /// </summary>
        InsertUpdate = 1,
        Deletion = 2
    }

    /// <summary>
    /// Object Access Rights applied to sessions, and document classes.
    /// </summary>
    [Flags]
    public enum ObjectAccessRights
    {
        [QFDisplayName("None")] None = 0,
        /// <summary>
        /// Flag bits combine, for example FullAccess | Viewer = 0x0005; test a single right with
        /// (value &amp; ObjectAccessRights.Viewer) != 0.
        /// </summary>
        [QFDisplayName("Full Access")] FullAccess = 0x0001,
        [QFDisplayName("Deny Access")] DenyAccess = 0x0002,
        [QFDisplayName("Viewer")] Viewer = 0x0004
    }

    /// <summary>
    /// List of objects that can have privileges.
    /// </summary>
    [Flags]
    public enum ObjectType
    {
        [QFDisplayName("None")] None = 0,
        /// <summary>
        /// Bits combine across object kinds, for example Session | Document = 1 | 8 = 9.
        /// </summary>
        [QFDisplayName("Session")] Session = 1,
        [QFDisplayName("Document Class")] DocumentClass = 2,
        [QFDisplayName("Document")] Document = 8,
    }

    /// <summary>
    /// Merge options for including existing pages into newly appended pages.
    /// </summary>
    public enum PageMergeAction
    {
        /// <summary>
        /// Values start at 1, so an unassigned PageMergeAction holds 0 and matches none of Append,
        /// Prepend or Replace.
        /// </summary>
        [QFDisplayName("Append")] Append = 1,
        [QFDisplayName("Prepend")] Prepend = 2,
        [QFDisplayName("Replace")] Replace = 3,
    }

    /// <summary>
    /// The different types of payloads that can be processed in the processing queue via the QuickFieldsClient.
    /// </summary>
    [DataContract(Namespace = "")]
    public enum PayloadType
    {
        /// <summary>
        /// These members carry no display names, and numbering starts at 1, so 0 is not a valid
        /// payload kind.
        /// </summary>
        Processes = 1,
        DocumentClassProcessing = 2,
        SessionProcessing = 3
    }

    /// <summary>
    /// Kinds of process results potentially given by a process.
    /// </summary>
    [Flags]
    [DataContract]
    public enum ProcessResultTypes
    {
        [QFDisplayName("None")] None = 0,
        /// <summary>
        /// A process that yields both an image and text reports Image | Text = 0x0003.
        /// </summary>
        [QFDisplayName("Image")] Image = 0x0001,
        [QFDisplayName("Text")] Text = 0x0002,
        [QFDisplayName("Tokens")] Tokens = 0x0004,
        [QFDisplayName("Document")] Document = 0x0008,
        [QFDisplayName("PDF")] PDF = 0x0016,
    }

    /// <summary>
    /// Types of process sections.
    /// </summary>
    public enum ProcessSection
    {
        /// <summary>
        /// The five sections are numbered 1 to 5 with no zero member.
        /// </summary>
        [QFDisplayName("Pre-Classification Processing")] PreClassificationProcessing = 1,
        [QFDisplayName("First Page Identification")] FirstPageIdentification = 2,
        [QFDisplayName("Page Processing")] PageProcessing = 3,
        [QFDisplayName("Last Page Identification")] LastPageIdentification = 4,
        [QFDisplayName("Post-Processing")] PostProcessing = 5
    }

    /// <summary>
    /// Types of processes.
    /// </summary>
    public enum ProcessType
    {
        /// <summary>
        /// The forty process types use every value from 1 to 40 without gaps, so any integer in
        /// that range maps to a named member and anything else fails Enum.IsDefined.
        /// </summary>
        [QFDisplayName("Border Padding")] BorderPadding = 1,
        [QFDisplayName("Border Removal")] BorderRemoval = 2,
        [QFDisplayName("Crop")] Crop = 3,
        [QFDisplayName("Resize")] Resize = 4,
        [QFDisplayName("Color Smoothing")] ColorSmoothing = 5,
        [QFDisplayName("Despeckle")] Despeckle = 6,
        [QFDisplayName("Color Removal")] ColorRemoval = 7,
        [QFDisplayName("Invert")] Invert = 8,
        [QFDisplayName("Line Removal")] LineRemoval = 9,
        [QFDisplayName("Smooth")] Smooth = 10,
        [QFDisplayName("Deskew")] Deskew = 11,
        [QFDisplayName("Rotate")] Rotate = 12,
        [QFDisplayName("OmniPage OCR")] OmniPageOCR = 13,
        [QFDisplayName("Page Removal")] PageRemoval = 14,
        [QFDisplayName("Auto-Annotation")] AutoAnnotation = 15,
        [QFDisplayName("Auto-OMR")] AutoOMR = 16,
        [QFDisplayName("Barcode")] Barcode = 17,
        [QFDisplayName("Bates Numbering")] BatesNumbering = 18,
        [QFDisplayName("Custom Process")] CustomProcess = 19,
        [QFDisplayName("Fixed Annotation")] FixedAnnotation = 20,
        [QFDisplayName("Form Identification")] FormIdentification = 21,
        [QFDisplayName("OmniPage Zone OCR")] OmniPageZoneOCR = 22,
        [QFDisplayName("Page Size Identification")] PageSizeIdentification = 23,
        [QFDisplayName("Pattern Matching")] PatternMatching = 24,
        [QFDisplayName("Permanent Stamp")] PermanentStamp = 25,
        [QFDisplayName("Optical Mark Recognition")] OpticalMarkRecognition = 26,
        [QFDisplayName("Text Extraction")] TextExtraction = 27,
        [QFDisplayName("Assign Token Value")] AssignTokenValue = 28,
        [QFDisplayName("Substitution")] Substitution = 29,
        [QFDisplayName("Retrieve PDF Form Content")] RetrievePDFFormContent = 30,
        [QFDisplayName("Conditional")] Conditional = 31,
        [QFDisplayName("Form Extraction")] FormExtraction = 32,
        [QFDisplayName("Form Alignment")] FormAlignment = 33,
        [QFDisplayName("Text Identification")] TextIdentification = 34,
        [QFDisplayName("Token Collector")] TokenCollector = 35,
        [QFDisplayName("Token Retriever")] TokenRetriever = 36,
        [QFDisplayName("Token Accumulator")] TokenAccumulator = 37,
        [QFDisplayName("Lookup")] Lookup = 38,
        [QFDisplayName("Token Identification")] TokenIdentification = 39,
        [QFDisplayName("Token Verification")] TokenVerification = 40
    }

    /// <summary>
    /// Represents the processing status of a request, document import, or exception.
    /// </summary>
    [DataContract]
    public enum ProcessingStatus
    {
        /// <summary>
        /// Pending is 1 rather than 0, so a status that was never set does not read as Pending.
        /// </summary>
        [QFDisplayName("Pending")] Pending = 1,
        [QFDisplayName("Completed")] Completed = 2,
        [QFDisplayName("Failed")] Failed = 3
    }

    /// <summary>
    /// Different kinds of privileges.
    /// </summary>
    [Flags]
    public enum QuickFieldsPrivileges : long
    {
        [QFDisplayName("No Privileges")] None = 0,
        /// <summary>
        /// Privileges combine bitwise, for example CreateSessions | DeleteSessions = 0x0002 |
        /// 0x0004 = 0x0006; the 64-bit type leaves room for the high bit used below.
        /// </summary>
        [QFDisplayName("Trustee Manager")] ManageTrustees = 0x0001,
        [QFDisplayName("Create Sessions")] CreateSessions = 0x0002,
        [QFDisplayName("Delete Sessions")] DeleteSessions = 0x0004,
        [QFDisplayName("Create Document Classes")] CreateDocumentClasses = 0x0008,
        [QFDisplayName("Delete Document Classes")] DeleteDocumentClasses = 0x0010,
        [QFDisplayName("Session Administrator")] SessionAdmin = 0x0020,
        [QFDisplayName("Document Class Administrator")] DocumentClassAdmin = 0x0040,
        [QFDisplayName("Create Documents")] CreateDocuments = 0x0080,
        [QFDisplayName("Delete Documents")] DeleteDocuments = 0x0100,
        [QFDisplayName("Store Documents")] StoreDocuments = 0x0200,
        [QFDisplayName("Modify Storage Options")] ModifyStorageOptions = 0x0400,
        [QFDisplayName("Modify Revision View")] ModifyRevisionView = 0x0800,
        [QFDisplayName("Document Revision Administrator")] DocumentRevisionAdmin = 0x1000,
        [QFDisplayName("Admin Reviewer")] AdminReviewer = 0x2000,
        [QFDisplayName("Scanner Operator")] ScannerOperator = 0x4000,
        /// <summary>
        /// 0x80000000 is bit 31, or 2147483648. This fits because the underlying type is long; in
        /// an int-backed enum the constant would be out of range and would not compile without an
        /// explicit unchecked conversion.
        /// </summary>
        [QFDisplayName("Administrator")] Administrator = 0x80000000,
    }

    /// <summary>
    /// The different REST API error codes tied to an application status. These should all be between 100 and 399 so there is a clear distinction between normal appstatuses on failure.
    /// </summary>
    [DataContract]
    public enum RestApiErrorCode
    {
        //
        // General errors
        //

        NotFound = 100,
        /// <summary>
        /// The hundreds digit gives the group: 1xx is missing or invalid data, 2xx is forbidden,
        /// and 3xx is other. For example, 213 / 100 = 2 places NoDeleteSessionsPrivilege among the
        /// forbidden errors.
        /// </summary>
        ParentNotFound = 101,
        InvalidData = 102,
        AlreadyExists = 103,
        UserNotFound = 104,
        SessionNotFound = 105,
        DocumentClassNotFound = 106,
        SessionDocumentClassLinkNotFound = 107,

        //
        // Forbidden errors
        //
        RequiresAdmin = 200,
        LastAdmin = 201,
        /// <summary>
        /// Within the forbidden group, 21x codes name a missing privilege, while 220 marks a
        /// missing access right on an object.
        /// </summary>
        NoPrivilege = 210,
        NoCreateSessionsPrivilege = 211,
        NoCreateDocumentClassesPrivilege = 212,
        NoDeleteSessionsPrivilege = 213,
        NoDeleteDocumentClassesPrivilege = 214,
        NoAccessRight = 220,

        //
        // Other errors
        //
        AuthorizationFailure = 300,
        LicenseViolation = 301
    }

    /// <summary>
    /// The different types of rotations.
    /// </summary>
    public enum Rotation
    {
        /// <summary>
        /// Each value equals its angle in degrees, so the number can be used directly as a
        /// clockwise or counter-clockwise rotation amount. Only multiples of 90 are named.
        /// </summary>
        [QFDisplayName("0")] Rotate0 = 0,
        [QFDisplayName("90")] Rotate90 = 90,
        [QFDisplayName("180")] Rotate180 = 180,
        [QFDisplayName("270")] Rotate270 = 270,
    }

    /// <summary>
    /// The different types of scanning engines.
    /// </summary>
    public enum ScanEngineType
    {
        /// <summary>
        /// Engine types start at 1, so 0 names no engine.
        /// </summary>
        [QFDisplayName("Obnevio Capture Engine")] CaptureEngine = 1,
        [QFDisplayName("Universal Capture")] UniversalCapture = 2,
        [QFDisplayName("ScanConnect")] ScanConnect = 3,
        [QFDisplayName("LFTwain")] LFTwain = 4,
        [QFDisplayName("WIAScan")] WIAScan = 5,
        [QFDisplayName("Obnevio Kofax Scanning")] Kofax = 6,
    }

    /// <summary>
    /// The different types of results of a search, as a set of flags.
    /// </summary>
    [Flags]
    public enum SearchHitType
    {
        /// <summary>
        /// None carries no display name. Hits combine, so a match in both name and text is Name |
        /// Text = 0x0081, and because of [Flags] its ToString output is "Name, Text".
        /// </summary>
        None = 0,
        [QFDisplayName("Name")] Name = 0x0001,
        [QFDisplayName("Path")] Path = 0x0002,
        [QFDisplayName("Metadata")] Metadata = 0x0004,
        [QFDisplayName("Tokens")] Tokens = 0x0008,
        [QFDisplayName("Document Class")] DocumentClass = 0x0010,
        [QFDisplayName("Session")] Session = 0x0020,
        [QFDisplayName("Annotation")] Annotation = 0x0040,
        [QFDisplayName("Text")] Text = 0x0080,
        [QFDisplayName("Volume")] Volume = 0x0100,
    }
}
