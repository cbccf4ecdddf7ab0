/*
 * Holds fixed lookup tables that translate between internal names (process proxy class names, item
 * types, section keys, script events, scan engine types) and the display text shown for them. One
 * instance is created lazily through Instance, and its private constructor fills every table. The
 * tables are static fields but are filled only by that constructor, so callers must go through
 * Instance before any lookup. Process-type lookups throw on a missing name, while the other
 * lookups return null or an empty string. Reverse lookups search by value, and IsBatchProcess
 * accepts a name from either side of its table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.QuickFields.Connection;

namespace SessionClient
{
    /// <summary>
    /// Sealed, with a private constructor, so Instance is the only way to get an object. Inside the
    /// class, Dictionary&lt;,&gt; still resolves to the generic collection, because its type arity
    /// differs from this non-generic class.
    /// </summary>
    public sealed class Dictionary
    {
        #region Fields

        /// <summary>
        /// Stays null until Instance is first read. If the constructor throws, it stays null and
        /// the next read of Instance tries again.
        /// </summary>
        private static Dictionary instance = null;

        /// <summary>
        /// Maps pre-process proxy class names such as "CropProcessProxy" to display names such as
        /// "Crop".
        /// </summary>
        private static Dictionary<string, string> preProcessTypeDictionary;
        /// <summary>
        /// Maps the "Paged" proxy variants, plus a few unpaged ones, to display names. Two keys
        /// share "OmniPage Zone OCR".
        /// </summary>
        private static Dictionary<string, string> imageProcessTypeDictionary;
        /// <summary>
        /// Maps identification proxy class names to display names. Two keys share "Assign Token
        /// Value".
        /// </summary>
        private static Dictionary<string, string> identificationProcessTypeDictionary;
        /// <summary>
        /// Runs the opposite way from the three process-type tables: display name to proxy class
        /// name.
        /// </summary>
        private static Dictionary<string, string> batchProcessDictionary;
        /// <summary>
        /// Maps a section key such as "PreProcesses" to its heading text.
        /// </summary>
        private static Dictionary<string, string> sectionDictionary;
        /// <summary>
        /// The only table keyed by an enum rather than a string.
        /// </summary>
        private static Dictionary<ItemType, string> itemTypeDictionary;
        /// <summary>
        /// Maps a script folder display name to a dotted event name. Its key set is also handed out
        /// by GetScriptFolders.
        /// </summary>
        private static Dictionary<string, string> scriptFolderDictionary;
        /// <summary>
        /// Maps a scan engine display name to a fully qualified proxy type name.
        /// </summary>
        private static Dictionary<string, string> scanEngineDictionary;

        #endregion

        #region Constructors

        /// <summary>
        /// Each initializer builds a fresh table and reads no other table, so the call order here
        /// carries no dependency. Any duplicate key in an Add call throws ArgumentException, which
        /// aborts construction and leaves instance null.
        /// </summary>
        private Dictionary()
        {
            InitializeBatchProcessDictionary();
            InitializePreProcessTypeDictionary();
            InitializeImageProcessTypeDictionary();
            InitializeIdentificationProcessTypeDictionary();
            InitializeSectionDictionary();
            InitializeItemTypeDictionary();
            InitializeScriptFolderDictionary();
            InitializeScanEngineDictionary();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Builds the instance on the first read and returns the same object on every later read.
        /// The null check is not synchronized.
        /// </summary>
        public static Dictionary Instance
        {
            get
            {
                if (instance == null)
                    instance = new Dictionary();

                return instance;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Unlike the process-type lookups, a missing item type yields null instead of an
        /// exception. For example, ItemType.Locations gives "Text Locations".
        /// </summary>
        public string LookUpItemType(ItemType key)
        {
            string result;

            if (itemTypeDictionary.TryGetValue(key, out result))
                return result;

            return null;
        }

        /// <summary>
        /// Matches either a display name or a proxy class name, using ordinal, case-sensitive
        /// comparison. "Crop" and "CropProcessProxy" both return true, but "crop" returns false.
        /// ContainsValue is a linear scan over the 14 entries, while ContainsKey is a hash lookup.
        /// A null key makes ContainsKey throw ArgumentNullException, unless ContainsValue has
        /// already returned true, which it cannot do because every value is non-null.
        /// </summary>
        public bool IsBatchProcess(string key)
        {
            return batchProcessDictionary.ContainsValue(key) || batchProcessDictionary.ContainsKey(key);
        }

        /// <summary>
        /// Expects the unpaged proxy class name. A "Paged" name is not a key in this table, so it
        /// throws.
        /// </summary>
        public string LookUpPreProcessType(string key)
        {
            return LookUpType(key, preProcessTypeDictionary);
        }

        /// <summary>
        /// Expects the "Paged" proxy class names, plus the unpaged entries listed in the image
        /// table.
        /// </summary>
        public string LookUpImageProcessType(string key)
        {
            return LookUpType(key, imageProcessTypeDictionary);
        }

        public string LookUpIdentificationProcessType(string key)
        {
            return LookUpType(key, identificationProcessTypeDictionary);
        }

        /// <summary>
        /// All three forward process-type lookups share this method. A missing key throws a plain
        /// Exception whose message is built from the Resource.ProcessTypeNotFound format with the
        /// key filled in. A null key throws ArgumentNullException from TryGetValue instead.
        /// </summary>
        private string LookUpType(string key, IDictionary<string, string> typeDictionary)
        {
            string result;

            if (typeDictionary.TryGetValue(key, out result))
                return result;

            throw new Exception(string.Format(
                                    Resource.ProcessTypeNotFound,
                                    key));
        }

        /// <summary>
        /// Turns a display name such as "Crop" back into a proxy class name, e.g.
        /// "CropProcessProxy".
        /// </summary>
        public string ReverseLookUpPreProcessType(string value)
        {
            return ReverseLookUpType(value, preProcessTypeDictionary);
        }

        public string ReverseLookUpImageProcessType(string value)
        {
            return ReverseLookUpType(value, imageProcessTypeDictionary);
        }

        /// <summary>
        /// "Assign Token Value" is held by both TokenAssignerProcessProxy and
        /// TokenAssignerIdentificationProcessProxy. Which of the two comes back depends on the
        /// order that Util.FindAllKeys yields them in.
        /// </summary>
        public string ReverseLookUpIdentificationProcessType(string value)
        {
            return ReverseLookUpType(value, identificationProcessTypeDictionary);
        }

        /// <summary>
        /// Takes the first key that Util.FindAllKeys yields for the value. If it yields none,
        /// FirstOrDefault returns null. No exception is thrown here, which differs from LookUpType.
        /// </summary>
        private string ReverseLookUpType(string value, IDictionary<string, string> typeDictionary)
        {
            return Util.FindAllKeys(typeDictionary, value).FirstOrDefault();
        }

        /// <summary>
        /// Returns null for an unknown section key, e.g. "PreProcesses" gives "Pre-Classification
        /// Processing" but "Other" gives null.
        /// </summary>
        public string LookUpSection(string key)
        {
            string result;

            if (sectionDictionary.TryGetValue(key, out result))
                return result;

            return null;
        }

        /// <summary>
        /// A miss yields string.Empty rather than null, so callers must test for an empty string,
        /// not for null.
        /// </summary>
        public string LookUpScriptFolderEvent(string key)
        {
            if (scriptFolderDictionary.TryGetValue(key, out string result))
            {
                return result;
            }
            return string.Empty;
        }

        /// <summary>
        /// Same empty-string convention as the script folder lookup. For example, "WIAScan" gives
        /// the WIAProxy type name, and an unknown engine gives "".
        /// </summary>
        public string LookUpScanEngine(string key)
        {
            if (scanEngineDictionary.TryGetValue(key, out var result))
            {
                return result;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the dictionary's live key view, not a copy. Dictionary makes no promise about
        /// key order.
        /// </summary>
        public Dictionary<string, string>.KeyCollection GetScriptFolders()
        {
            return scriptFolderDictionary.Keys;
        }

        #region Dictionary Initialization

        /// <summary>
        /// "Document stored" maps to "Document.Store.Finished", which does not follow the
        /// Before/After pattern of the other stored event.
        /// </summary>
        private void InitializeScriptFolderDictionary()
        {
            scriptFolderDictionary = new Dictionary<string, string>();
            scriptFolderDictionary.Add("After document processed", "Document.Processed.After");
            scriptFolderDictionary.Add("After page processed", "Page.Processed.After");            
            scriptFolderDictionary.Add("Before document stored", "Document.Stored.Before");
            scriptFolderDictionary.Add("Before page identified", "Page.Identified.Before");
            scriptFolderDictionary.Add("Document created", "Document.Created");
            scriptFolderDictionary.Add("Document identified", "Document.Identified");
            scriptFolderDictionary.Add("Document unidentified", "Document.Unidentified");
            scriptFolderDictionary.Add("Page created", "Page.Created");
            scriptFolderDictionary.Add("Document stored", "Document.Store.Finished");
        }

        /// <summary>
        /// Every ItemType member that LookUpItemType should resolve must be added here, otherwise
        /// it returns null.
        /// </summary>
        private void InitializeItemTypeDictionary()
        {
            itemTypeDictionary = new Dictionary<ItemType, string>();
            itemTypeDictionary.Add(ItemType.Unknown, "Unknown");
            itemTypeDictionary.Add(ItemType.Session, "Session");
            itemTypeDictionary.Add(ItemType.DocumentClass, "Document Class");
            itemTypeDictionary.Add(ItemType.Script, "Script");
            itemTypeDictionary.Add(ItemType.SampleEDoc, "Sample EDoc");
            itemTypeDictionary.Add(ItemType.SampleImage, "Sample Image");
            itemTypeDictionary.Add(ItemType.SampleText, "Sample Text");
            itemTypeDictionary.Add(ItemType.Locations, "Text Locations");
            itemTypeDictionary.Add(ItemType.ProcessSample, "Process Sample");
        }

        /// <summary>
        /// The five keys name the stages of a session, each paired with the heading shown for it.
        /// </summary>
        private void InitializeSectionDictionary()
        {
            sectionDictionary = new Dictionary<string, string>();
            sectionDictionary.Add("PreProcesses", "Pre-Classification Processing");
            sectionDictionary.Add("Identifications", "First Page Identification");
            sectionDictionary.Add("ImageProcesses", "Page Processing");
            sectionDictionary.Add("EndProcesses", "Last Page Identification");
            sectionDictionary.Add("PostProcesses", "Post-Processing");
        }

        /// <summary>
        /// The values are full namespace-qualified type names, unlike the bare class names in the
        /// process tables.
        /// </summary>
        private void InitializeScanEngineDictionary()
        {
            scanEngineDictionary = new Dictionary<string, string>();
            scanEngineDictionary.Add("Obnevio Capture Engine", "Obnevio.QuickFields.Processes.Proxies.CaptureEngineProxy");
            scanEngineDictionary.Add("Universal Capture", "Obnevio.BatchProcessor.Processes.Proxies.UniversalCaptureProxy");
            scanEngineDictionary.Add("ScanConnect", "Obnevio.BatchProcessor.Processes.Proxies.ScanConnectProxy");
            scanEngineDictionary.Add("LFTwain", "Obnevio.BatchProcessor.Processes.Proxies.TWAINProxy");
            scanEngineDictionary.Add("WIAScan", "Obnevio.BatchProcessor.Processes.Proxies.WIAProxy");
        }

        /// <summary>
        /// The 14 keys are display names, and several of them match display values in
        /// preProcessTypeDictionary, e.g. "Deskew". Because IsBatchProcess checks both sides,
        /// adding an entry here makes both its display name and its proxy name count as batch
        /// processes.
        /// </summary>
        private void InitializeBatchProcessDictionary()
        {
            batchProcessDictionary = new Dictionary<string, string>();
            batchProcessDictionary.Add("Border Padding", "BorderPaddingProcessProxy");
            batchProcessDictionary.Add("Border Removal", "BorderRemovalProcessProxy");
            batchProcessDictionary.Add("Crop", "CropProcessProxy");
            batchProcessDictionary.Add("Resize", "ResizeProcessProxy");
            batchProcessDictionary.Add("Color Smoothing", "ColorSmoothingProcessProxy");
            batchProcessDictionary.Add("Despeckle", "DespeckleProcessProxy");
            batchProcessDictionary.Add("Color Removal", "DynamicThresholdingProcessProxy");
            batchProcessDictionary.Add("Invert", "InvertProcessProxy");
            batchProcessDictionary.Add("Line Removal", "LineRemovalProcessProxy");
            batchProcessDictionary.Add("Smooth", "SmoothProcessProxy");
            batchProcessDictionary.Add("Deskew", "DeskewProcessProxy");
            batchProcessDictionary.Add("Rotate", "RotateProcessProxy");
            batchProcessDictionary.Add("OmniPage OCR", "OmniOcrProcessProxy");
            batchProcessDictionary.Add("Page Removal", "PageRemovalProcessProxy");
        }

        /// <summary>
        /// Keys are the bare proxy class names. Each value is the text that
        /// ReverseLookUpPreProcessType searches for, so two keys with the same value would make the
        /// reverse result depend on the order from Util.FindAllKeys.
        /// </summary>
        private void InitializePreProcessTypeDictionary()
        {
            preProcessTypeDictionary = new Dictionary<string, string>();
            preProcessTypeDictionary.Add("DeskewProcessProxy", "Deskew");
            preProcessTypeDictionary.Add("RotateProcessProxy", "Rotate");
            preProcessTypeDictionary.Add("FormRegistrationProcessProxy", "Form Alignment");
            preProcessTypeDictionary.Add("FormExtractionProcessProxy", "Form Extraction");           
            preProcessTypeDictionary.Add("DynamicThresholdingProcessProxy", "Color Removal");
            preProcessTypeDictionary.Add("ColorSmoothingProcessProxy", "Color Smoothing");
            preProcessTypeDictionary.Add("DespeckleProcessProxy", "Despeckle");
            preProcessTypeDictionary.Add("InvertProcessProxy", "Invert");
            preProcessTypeDictionary.Add("LineRemovalProcessProxy", "Line Removal");
            preProcessTypeDictionary.Add("SmoothProcessProxy", "Smooth");
            preProcessTypeDictionary.Add("TokenAssignerProcessProxy", "Assign Token Value");
            preProcessTypeDictionary.Add("AutoAnnotateProcessProxy", "Auto-Annotation");
            preProcessTypeDictionary.Add("AutoFindOMRProcessProxy", "Auto-OMR");
            preProcessTypeDictionary.Add("BarcodeProcessProxy", "Barcode");
            preProcessTypeDictionary.Add("BatesProcessProxy", "Bates Numbering");
            preProcessTypeDictionary.Add("ConditionalProcessProxy", "Conditional");
            preProcessTypeDictionary.Add("CustomProcessProxy", "Custom Process");
            preProcessTypeDictionary.Add("FixedAnnotationProcessProxy", "Fixed Annotation");
            preProcessTypeDictionary.Add("FormIdentificationPreProcessProxy", "Form Identification");
            preProcessTypeDictionary.Add("OmniOcrProcessProxy", "OmniPage OCR");
            preProcessTypeDictionary.Add("OmniZoneOcrProcessProxy", "OmniPage Zone OCR");
            preProcessTypeDictionary.Add("SimpleOMRProcessProxy", "Optical Mark Recognition");
            preProcessTypeDictionary.Add("PageSizePreProcessProxy", "Page Size Identification");
            preProcessTypeDictionary.Add("PatternMatchingProcessProxy", "Pattern Matching");
            preProcessTypeDictionary.Add("PermanentStampProcessProxy", "Permanent Stamp");
            preProcessTypeDictionary.Add("ReadPDFProcessProxy", "Retrieve PDF Form Content");
            preProcessTypeDictionary.Add("TokenSubProcessProxy", "Substitution");
            preProcessTypeDictionary.Add("TextExtractionProcessProxy", "Text Extraction");
            preProcessTypeDictionary.Add("BorderPaddingProcessProxy", "Border Padding");
            preProcessTypeDictionary.Add("BorderRemovalProcessProxy", "Border Removal");
            preProcessTypeDictionary.Add("CropProcessProxy", "Crop");
            preProcessTypeDictionary.Add("ResizeProcessProxy", "Resize");
        }

        /// <summary>
        /// Most keys carry "Paged" in the name. BatesProcessProxy, ConditionalProcessProxy,
        /// LookupProcessProxy, PageRemovalProcessProxy and the token entries do not.
        /// OmniZoneOcrPagedProcessProxy and OmniZoneOcrProcessProxy both map to "OmniPage Zone
        /// OCR", so a reverse lookup of that text can return either key.
        /// </summary>
        private void InitializeImageProcessTypeDictionary()
        {
            imageProcessTypeDictionary = new Dictionary<string, string>();

            imageProcessTypeDictionary.Add("DeskewPagedProcessProxy", "Deskew");
            imageProcessTypeDictionary.Add("RotatePagedProcessProxy", "Rotate");
            imageProcessTypeDictionary.Add("FormRegistrationPagedProcessProxy", "Form Alignment");
            imageProcessTypeDictionary.Add("FormExtractionPagedProcessProxy", "Form Extraction");            
            imageProcessTypeDictionary.Add("DynamicThresholdingPagedProcessProxy", "Color Removal");
            imageProcessTypeDictionary.Add("ColorSmoothingPagedProcessProxy", "Color Smoothing");
            imageProcessTypeDictionary.Add("DespecklePagedProcessProxy", "Despeckle");
            imageProcessTypeDictionary.Add("InvertPagedProcessProxy", "Invert");
            imageProcessTypeDictionary.Add("LineRemovalPagedProcessProxy", "Line Removal");
            imageProcessTypeDictionary.Add("SmoothPagedProcessProxy", "Smooth");
            imageProcessTypeDictionary.Add("TokenAssignerPagedProcessProxy", "Assign Token Value");
            imageProcessTypeDictionary.Add("AutoAnnotatePagedProcessProxy", "Auto-Annotation");
            imageProcessTypeDictionary.Add("AutoFindOMRPagedProcessProxy", "Auto-OMR");
            imageProcessTypeDictionary.Add("BarcodePagedProcessProxy", "Barcode");
            imageProcessTypeDictionary.Add("BatesProcessProxy", "Bates Numbering");
            imageProcessTypeDictionary.Add("ConditionalProcessProxy", "Conditional");
            imageProcessTypeDictionary.Add("CustomPagedProcessProxy", "Custom Process");
            imageProcessTypeDictionary.Add("FixedAnnotationPagedProcessProxy", "Fixed Annotation");
            imageProcessTypeDictionary.Add("LookupProcessProxy", "Lookup");
            imageProcessTypeDictionary.Add("OmniOcrPagedProcessProxy", "OmniPage OCR");
            imageProcessTypeDictionary.Add("OmniZoneOcrPagedProcessProxy", "OmniPage Zone OCR");
            imageProcessTypeDictionary.Add("OmniZoneOcrProcessProxy", "OmniPage Zone OCR");
            imageProcessTypeDictionary.Add("SimpleOMRPagedProcessProxy", "Optical Mark Recognition");
            imageProcessTypeDictionary.Add("PageRemovalProcessProxy", "Page Removal");
            imageProcessTypeDictionary.Add("PatternMatchingPagedProcessProxy", "Pattern Matching");
            imageProcessTypeDictionary.Add("PermanentStampPagedProcessProxy", "Permanent Stamp");
            imageProcessTypeDictionary.Add("TokenSubPagedProcessProxy", "Substitution");
            imageProcessTypeDictionary.Add("TokenAggregatorProcessProxy", "Token Accumulator");
            imageProcessTypeDictionary.Add("TokenCollectorProcessProxy", "Token Collector");
            imageProcessTypeDictionary.Add("TokenRetrieverProcessProxy", "Token Retriever");
            imageProcessTypeDictionary.Add("TokenVerificationProxy", "Token Verification");
            imageProcessTypeDictionary.Add("BorderPaddingPagedProcessProxy", "Border Padding");
            imageProcessTypeDictionary.Add("BorderRemovalPagedProcessProxy", "Border Removal");
            imageProcessTypeDictionary.Add("CropPagedProcessProxy", "Crop");
            imageProcessTypeDictionary.Add("ResizePagedProcessProxy", "Resize");
        }

        /// <summary>
        /// Shares many unpaged keys with the pre-process table, such as DeskewProcessProxy and
        /// CropProcessProxy, and adds identification-specific proxies. Keys must stay unique within
        /// this table, because Add throws on a repeat and that would stop construction.
        /// </summary>
        private void InitializeIdentificationProcessTypeDictionary()
        {
            identificationProcessTypeDictionary = new Dictionary<string, string>();
            identificationProcessTypeDictionary.Add("DeskewProcessProxy", "Deskew");
            identificationProcessTypeDictionary.Add("RotateProcessProxy", "Rotate");
            identificationProcessTypeDictionary.Add("FormRegistrationProcessProxy", "Form Alignment");
            identificationProcessTypeDictionary.Add("FormExtractionProcessProxy", "Form Extraction");            
            identificationProcessTypeDictionary.Add("DynamicThresholdingProcessProxy", "Color Removal");
            identificationProcessTypeDictionary.Add("ColorSmoothingProcessProxy", "Color Smoothing");
            identificationProcessTypeDictionary.Add("DespeckleProcessProxy", "Despeckle");
            identificationProcessTypeDictionary.Add("InvertProcessProxy", "Invert");
            identificationProcessTypeDictionary.Add("LineRemovalProcessProxy", "Line Removal");
            identificationProcessTypeDictionary.Add("SmoothProcessProxy", "Smooth");
            identificationProcessTypeDictionary.Add("TokenAssignerProcessProxy", "Assign Token Value");
            identificationProcessTypeDictionary.Add("TokenAssignerIdentificationProcessProxy", "Assign Token Value");
            identificationProcessTypeDictionary.Add("AutoFindOMRIdentificationProcessProxy", "Auto-OMR");
            identificationProcessTypeDictionary.Add("BarcodeIdentificationProcessProxy", "Barcode");
            identificationProcessTypeDictionary.Add("ConditionalProcessProxy", "Conditional");
            identificationProcessTypeDictionary.Add("CustomProcessProxy", "Custom Process");
            identificationProcessTypeDictionary.Add("FormIdentificationProcessProxy", "Form Identification");
            identificationProcessTypeDictionary.Add("LookupProcessProxy", "Lookup");
            identificationProcessTypeDictionary.Add("OmniZoneOcrIdentificationProcessProxy", "OmniPage Zone OCR");
            identificationProcessTypeDictionary.Add("SimpleOMRIdentificationProcessProxy", "Optical Mark Recognition");
            identificationProcessTypeDictionary.Add("PageSizeIDProcessProxy", "Page Size Identification");
            identificationProcessTypeDictionary.Add("PatternMatchingIdentificationProcessProxy", "Pattern Matching");
            identificationProcessTypeDictionary.Add("TokenSubProcessProxy", "Substitution");
            identificationProcessTypeDictionary.Add("TextIdentificationProcessProxy", "Text Identification");
            identificationProcessTypeDictionary.Add("TokenIdentifierProcessProxy", "Token Identification");
            identificationProcessTypeDictionary.Add("TokenVerificationProxy", "Token Verification");
            identificationProcessTypeDictionary.Add("BorderPaddingProcessProxy", "Border Padding");
            identificationProcessTypeDictionary.Add("BorderRemovalProcessProxy", "Border Removal");
            identificationProcessTypeDictionary.Add("CropProcessProxy", "Crop");
            identificationProcessTypeDictionary.Add("ResizeProcessProxy", "Resize");
        }

        #endregion

        #endregion
    }
}
