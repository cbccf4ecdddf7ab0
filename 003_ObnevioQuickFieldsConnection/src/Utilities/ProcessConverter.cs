using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Obnevio.QuickFields.Connection.Utilities
{
    /// <summary>
    /// Class that holds the methods to support the conversion of XML used in UiProcessList
    /// to XML used as runtime configuration file.
    /// </summary>
    public static class ProcessConverter
    {
        #region Fields

        /// <summary>
        /// Registry of every UI process type name, looked up by exact, case-sensitive key. Filled
        /// once by the static constructor and never changed afterwards.
        /// </summary>
        internal static Dictionary<string, ProcessInfo> processInfos;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes the static members of the <see cref="ProcessConverter"/> class.
        /// </summary>
        static ProcessConverter()
        {
            processInfos = new Dictionary<string, ProcessInfo>();
            // Each entry holds the runtime ProgID, the converter class, whether the process counts
            // as an enhancement, and the license feature it needs (null means no license is
            // required).
            processInfos.Add("Border Padding", new ProcessInfo("BPBorderPadding10.BPProcessEx.1", typeof(BorderPaddingProcessConverter), true,null));
            processInfos.Add("Border Removal", new ProcessInfo("BPCrop10.BPProcessEx.1", typeof(BorderRemovalProcessConverter), true,null));
            processInfos.Add("Color Removal", new ProcessInfo("BPDynamicThresholding10.BPProcessEx.1", typeof(ColorRemovalProcessConverter), true,null));
            processInfos.Add("Color Smoothing", new ProcessInfo("BPColorSmoothing10.BPProcessEx.1", typeof(ColorSmoothingProcessConverter), true,null));
            // Crop shares its ProgID with Border Removal, so two UI types can map to the same
            // runtime process while keeping different converters. The same holds for Token
            // Collector and Token Retriever, Form Alignment and Form Extraction, and the two OMR
            // types.
            processInfos.Add("Crop", new ProcessInfo("BPCrop10.BPProcessEx.1", typeof(CropProcessConverter), true,null));
            processInfos.Add("Deskew", new ProcessInfo("BPDeskew10.BPProcessEx.1", typeof(DeskewProcessConverter), true,null));
            processInfos.Add("Despeckle", new ProcessInfo("BPDespeckle10.BPProcessEx.1", typeof(DespeckleProcessConverter), true, null));
            processInfos.Add("Invert", new ProcessInfo("BPInvert10.BPProcessEx.1", typeof(InvertProcessConverter), true, null));
            processInfos.Add("Line Removal", new ProcessInfo("BPLineRemoval10.BPProcessEx.1", typeof(LineRemovalProcessConverter), true, null));
            processInfos.Add("Resize", new ProcessInfo("BPResize10.BPProcessEx.1", typeof(ResizeProcessConverter), true, null));
            processInfos.Add("Rotate", new ProcessInfo("BPRotate10.BPProcessEx.1", typeof(RotateProcessConverter), true, null));
            processInfos.Add("Smooth", new ProcessInfo("BPSmooth10.BPProcessEx.1", typeof(SmoothProcessConverter), true, null));
            processInfos.Add("Assign Token Value", new ProcessInfo("TokenAssigner10.BPProcessEx.1", typeof(AssignTokenValueProcessConverter), false, null));
            processInfos.Add("Auto-Annotation", new ProcessInfo("AutoAnnotate10.BPProcessEx.1", typeof(AutoAnnotationProcessConverter), true,"Auto Annotation"));
            processInfos.Add("Barcode", new ProcessInfo("QFBarcode10.BPProcessEx.1", typeof(BarcodeProcessConverter), true,"Barcode"));
            processInfos.Add("Bates Numbering", new ProcessInfo("QFBates10.BPProcessEx.1", typeof(BatesNumberingProcessConverter), true, "Bates Numbering"));
            processInfos.Add("Conditional", new ProcessInfo("Conditional10.BPProcessEx.1", typeof(ConditionalProcessConverter), false, "Document Classification"));
            processInfos.Add("Custom Process", new ProcessInfo("CustomProcess10.BPProcessEx.1", typeof(CustomProcessProcessConverter), false, "Toolkit"));
            processInfos.Add("Fixed Annotation", new ProcessInfo("FixedAnnotation10.BPProcessEx.1", typeof(FixedAnnotationProcessConverter), false, "Fixed Annotation"));
            processInfos.Add("Lookup", new ProcessInfo("Lookup10.BPProcessEx.1", typeof(LookupProcessConverter), false, "Lookup"));
            processInfos.Add("OmniPage OCR", new ProcessInfo("QFOCRWrapper.ProcessServer.1", typeof(OmniPageOCRProcessConverter), false, null));
            processInfos.Add("OmniPage Zone OCR", new ProcessInfo("QFZoneOCRWrapper.ProcessServer.1", typeof(OmniPageZoneOCRProcessConverter), false, "OmniPage Zone OCR"));
            processInfos.Add("Page Removal", new ProcessInfo("BPPageRemoval10.BPProcessEx.1", typeof(PageRemovalProcessConverter), false, null));
            processInfos.Add("Token Accumulator", new ProcessInfo("TokenAggregator10.BPProcessEx.1", typeof(TokenAccumulatorProcessConverter), false, null));
            processInfos.Add("Token Collector", new ProcessInfo("TokenCollector10.BPProcessEx.1", typeof(TokenCollectorProcessConverter), false,"Document Classification"));
            processInfos.Add("Token Retriever", new ProcessInfo("TokenCollector10.BPProcessEx.1", typeof(TokenRetrieverProcessConverter), false,"Document Classification"));
            processInfos.Add("Token Verification", new ProcessInfo("TokenVerification10.BPProcessEx.1", typeof(TokenVerificationProcessConverter), false,"Lookup"));
            processInfos.Add("Pattern Matching", new ProcessInfo("PatternMatching10.BPProcessEx.1", typeof(PatternMatchingProcessConverter), false, "Pattern Matching"));
            processInfos.Add("Permanent Stamp", new ProcessInfo("QFStamp10.BPProcessEx.1", typeof(PermanentStampProcessConverter), false, "Permanent Stamp"));
            processInfos.Add("Substitution", new ProcessInfo("TokenSubstitution10.BPProcessEx.1", typeof(SubstitutionProcessConverter), false, "Substitution"));
            processInfos.Add("Form Identification", new ProcessInfo("QFFormID10.BPProcessEx.1", typeof(FormIDProcessConverter), false, "Form Identification"));
            processInfos.Add("Text Identification", new ProcessInfo("TextIdentification10.BPProcessEx.1", typeof(TextIDProcessConverter), false, "Text Identification"));
            processInfos.Add("Token Identification", new ProcessInfo("TokenIdentifier10.BPProcessEx.1", typeof(TokenIDProcessConverter), false,null));
            processInfos.Add("Form Alignment", new ProcessInfo("QFFormExtract10.BPProcessEx.1", typeof(FormAlignmentProcessConverter), true, "Form Alignment"));
            processInfos.Add("Form Extraction", new ProcessInfo("QFFormExtract10.BPProcessEx.1", typeof(FormExtractionProcessConverter), true, "Form Extraction"));
            processInfos.Add("Optical Mark Recognition", new ProcessInfo("QFOMR10.BPProcessEx.1", typeof(OMRProcessConverter), false, "OMR"));
            processInfos.Add("Auto-OMR", new ProcessInfo("QFOMR10.BPProcessEx.1", typeof(AutoOMRProcessConverter), false, "Auto-OMR"));
            processInfos.Add("Page Size Identification", new ProcessInfo("QFPageSizeId10.BPProcessEx.1", typeof(PageSizeIdentificationProcessConverter), false, null));
            processInfos.Add("Retrieve PDF Form Content", new ProcessInfo("QFReadPDFFields10.BPProcessEx.1", typeof(RetrievePDFFormContentProcessConverter), false,null));
            processInfos.Add("Text Extraction", new ProcessInfo("QFTextExtract10.BPProcessEx.1", typeof(TextExtractionProcessConverter), false, null));
        }
        #endregion

        #region Procedures
         /// <summary>
         /// Creates the default temporary identification condition element
         /// </summary>
         /// <param name="uiIdentificationsElement"></param>
         /// <returns></returns>
         private static XElement CreateIdentificationConditionsElement(XElement uiIdentificationsElement)
         {
             // Builds one synthetic Token Identification process that ANDs together the conditions
             // of every enabled process in the group. The Name attribute is left empty.
             XElement conditionProcess = new XElement("Process");
             conditionProcess.Add(new XAttribute("Name",string.Empty));
             conditionProcess.Add(new XAttribute("ProgID", "TokenIdentifier10.BPProcessEx.1"));
             conditionProcess.Add(new XAttribute("Enabled", "True"));
             
             XElement propertyElement = new XElement("Property");
             propertyElement.Add(new XAttribute("Name", "IdentificationCondition"));
             propertyElement.Add(new XElement("Name"));
             propertyElement.Add(new XElement("Negated","false"));
             propertyElement.Add(new XElement("IsConjunction","true"));

             // Returns null unless at least one enabled process carries a non-empty Condition. It
             // also returns null when every enabled process was a Token Identification whose
             // condition was added, because then there is nothing for the condition to guard.
             bool containsIdentificationProcess = false;
             bool noValidEnhancement = true;
             bool containsEnhancementProcess = false;
             foreach(XElement process in uiIdentificationsElement.Elements("Process"))
             {
                 var enabled = process.Attribute("Enabled");
                 if(enabled != null && enabled.Value.Equals("false", StringComparison.InvariantCultureIgnoreCase))
                 {
                     continue; //skip disabled processes
                 }
                 // This throws a NullReferenceException if a Process element has no Type
                 // attribute.
                 bool currentIsIdentification = process.Attribute("Type").Value.Equals("Token Identification", StringComparison.InvariantCultureIgnoreCase);
                 if(!containsEnhancementProcess & currentIsIdentification)
                 {
                     containsEnhancementProcess = true;
                 }
                 // Only processes with a non-empty Condition element contribute. A process without
                 // one still counts as an enhancement that needs the condition.
                 if(AddToIDConditionProcess(ref propertyElement,process))
                 {
                     if(!currentIsIdentification)
                     {
                         noValidEnhancement = false;
                     }
                     containsEnhancementProcess = true;
                     containsIdentificationProcess = true;
                 }
                 else
                 {
                     noValidEnhancement = false;
                 }
             }

             //if the group doesn't contain any identification processes or no other enhancements with valid conditions, return null
             if(!containsIdentificationProcess || noValidEnhancement || !containsEnhancementProcess)
             {
                 return null;
             }

             // The assembly version is stripped so the runtime resolves the condition type by
             // simple name.
             conditionProcess.Add(StripLFBatchProcessorVersions(propertyElement));
             return conditionProcess;
         }


        #region UI to Runtime

        /// <summary>
        /// Converts the UI XML element to runtime XML element.
        /// </summary>
        /// <param name="processesElement">The processes element.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">Processes element is null.</exception>
        public static XElement ConvertFromUIXmlToRuntimeXml(XElement processesElement, string section, ProcessingCharacteristics processingCharacteristics, IApplicationLicense applicationLicense)
        {
            // Only the Identifications and EndProcesses sections get Temporary flags and a
            // per-group identification condition.
            if (processesElement == null) throw new ArgumentNullException();

            // Only the Identifications and EndProcesses sections get Temporary flags and a
            // per-group identification condition.
            bool isEnhancements = section == "Identifications" || section == "EndProcesses";

            bool eofOnly = true;
            

            //<Processes> is the "Processes" element that contains "ProcessGroup" elements.
            XElement processes_e = new XElement("Processes");


            // A disabled enhancement section yields an empty Processes element. The Enabled
            // attribute must be present and parse as a boolean, otherwise this throws.
            if (isEnhancements && !Convert.ToBoolean(processesElement.Attribute("Enabled").Value)) return processes_e;

            //<ProcessGroup> containins the list of processes that must be executed in order..
            XElement processGroup_e = new XElement("ProcessGroup");
            processes_e.Add(processGroup_e);
            // Counts the ProcessGroup elements currently attached. The cleanup at the end relies
            // on it being above 1 before it removes a trailing empty group.
            int processGroupCount = 1;

            foreach (XElement process in processesElement.Elements("Process"))
            {
                //is the element disabled? (only shows up when you disable an element)
                var enabled = process.Attribute("Enabled");
                string type = process.Attribute("Type").Value;
                if (enabled != null && enabled.Value.Equals("false", StringComparison.InvariantCultureIgnoreCase))
                {
                    continue;
                }

                // Characteristics and license checks are recorded for every enabled process,
                // including ones a converter later turns into a group.
                UpdateCharacteristics(processingCharacteristics, type, applicationLicense);

                //convert each process into <Process> element. The element will either be the converted element or a processgroup element. A processgroup element
                //will be returned when a Token Identification type element is encountered.
                XElement element = ConvertUIProcessElement(process, isEnhancements);

                // A converter may return a whole ProcessGroup, for example for identification. It
                // becomes its own step between ordinary groups, and a fresh empty group is opened
                // after it.
                if (element.Name.LocalName.Contains("ProcessGroup"))
                {
                    //if the process group element we're about to write to is empty, clear it out since we
                    //don't need it as we're going to create a new one (there's always one extra at the end)
                    if (processGroup_e.IsEmpty)
                    {
                        // The decrement keeps processGroupCount equal to the number of groups
                        // attached, so an empty group left before a converter-made group is not
                        // kept.
                        processGroup_e.Remove();
                        processGroupCount--;
                    }

                    //This if statement is for determining rather or not the processgroup element will contain any immediate enhancements besides
                    //the identification generated on a per group basis
                    if (eofOnly && !type.Equals("Token Identification", StringComparison.InvariantCultureIgnoreCase))
                    {
                        eofOnly = false;
                    }

                    //if it's a processgroup element add it as the next processgroup step
                    processes_e.Add(element);
                    processGroupCount++; //increment for the new processgroup element we're adding

                    //if we encounter one of these process types, it means we're doing identification per group stuff
                    //so we have to set things up to separate them into their own processes properly
                    //set up the next processgroup Element
                    processGroup_e = new XElement("ProcessGroup");
                    processes_e.Add(processGroup_e);
                    processGroupCount++;
                }
                else
                {
                    //else just add it to the current process group
                    processGroup_e.Add(element);
                }
            }

            //if this is an enhancement section (except evaluation) of processes we add a constructed identification condition
            //to each group of enhancements
            if (isEnhancements)
            {
                //create element that represents a group of enhancments with an id for each group
                XElement temporaryIDConditionProcess_e = CreateIdentificationConditionsElement(processesElement);
                //this element will only be null for evaluation sets when a perGroup condition isn't needed for a particular group

                if (temporaryIDConditionProcess_e != null)
                {
                    // The condition goes into the last open group, after any processes already
                    // there.
                    processGroup_e.Add(temporaryIDConditionProcess_e);
                }
                else if(section == "EndProcesses" && !eofOnly)
                {
                    // Setting the count to 0 stops the final check from removing anything else.
                    processGroup_e.Remove();
                    processGroupCount = 0;
                }
            }

            //for special cases where the group id should be a non-default guid or there is a constructed identification condition
            //we need to remove the empty element that is normally expected to be there but isn't in this case
            if (processGroupCount > 1 && processGroup_e.IsEmpty)
            {
                processGroup_e.Remove();
            }

            //return final results
            return processes_e;
        }

        #endregion
        #region Development
        /// <summary>
        /// Converts the developmental UI XML element to runtime XML element.
        /// </summary>
        /// <param name="uiProcessXMLElement">The UI process element.</param>
        /// <returns></returns>
        internal static XElement ConvertUIProcessElement(XElement uiProcessXMLElement, bool isTemporary = false)
        {
            string type = uiProcessXMLElement.Attribute("Type").Value;
            // This throws if the type is not registered, because GetConverter returns null and
            // Activator rejects it.
            XElement returnElement = (Activator.CreateInstance(GetConverter(type)) as ProcessConverterBase).Convert(uiProcessXMLElement);
            if(isTemporary && IsEnhancementType(type))
            {
                // The Temporary attribute marks enhancement output that is produced only inside an
                // enhancement section.
                returnElement.Add(new XAttribute("Temporary", true));
            }
            return returnElement;
        }

        internal static string GetProgID(string type)
        {
            if (processInfos.ContainsKey(type)) return processInfos[type].ProgId;
            // Unknown types are rejected rather than mapped to a default ProgID.
            throw new ArgumentException("progId");
        }

        private static bool IsEnhancementType(string type)
        {
            return processInfos.ContainsKey(type) && processInfos[type].IsEnhancement;
        }

        private static Type GetConverter(string type)
        {
            if (processInfos.ContainsKey(type)) return processInfos[type].ConverterType;
            return null;
        }

        /// <summary>
        /// Defines a process as defined in the Interop.QFSProcess.dll file.
        /// </summary>
        internal class ProcessInfo
        {
            public string ProgId { get; private set; }
            public Type ConverterType { get; private set; }
            /// <summary>
            /// A process is licensed exactly when it names a license feature.
            /// </summary>
            public bool IsLicensed { get { return !string.IsNullOrEmpty(LicensedFeatureName); } }
            public string LicensedFeatureName { get; private set; }
            public bool IsEnhancement { get; private set; }

            /// <summary>
            /// Initializes a new instance of the <see cref="ProcessInfo"/> class.
            /// </summary>
            /// <param name="progId">The prog id.</param>
            /// <param name="converterType">Type of the converter.</param>
            public ProcessInfo(string progId, Type converterType, bool isEnhancement = false, string licensedFeatureName = null)
            {
                this.ProgId = progId;
                this.ConverterType = converterType;
                this.LicensedFeatureName = licensedFeatureName;
                this.IsEnhancement = isEnhancement;
            }
        }
        #endregion
        /// <summary>
        /// Adds to conditional process.
        /// </summary>
        /// <param name="conditionProcess">The conditional process.</param>
        /// <param name="idProcess">The UI token identification element.</param>
        /// <returns></returns>
        private static bool AddToIDConditionProcess(ref XElement conditionProcess, XElement idProcess )
        {
            // The Condition element must contain Negated and IsConjunction children, and the
            // process must have a Name attribute, or this throws.
            XElement idCondition = idProcess.Element("Condition");
            if (idCondition != null && !idCondition.IsEmpty)
            {
                XElement conditionInner = new XElement("Condition");
                conditionInner.Add(new XAttribute("Type", "Obnevio.BatchProcessor.ComponentModel.Conditions.CompositeConditionEx, Obnevio.BatchProcessor"));
                conditionInner.Add(new XElement("Name",idProcess.Attribute("Name").Value));
                conditionInner.Add(new XElement("Negated", idCondition.Element("Negated").Value));
                conditionInner.Add(new XElement("IsConjunction", idCondition.Element("IsConjunction").Value));

                foreach (XElement condition in idCondition.Elements("Condition"))
                {
                    XElement condition_conv = new XElement(condition);
                    
                    
                    // The UI condition type names are rewritten to the runtime TokenCondition
                    // type, both on the top condition and on every nested Condition.
                    condition_conv.Attribute("Type").Value = condition_conv.Attribute("Type").Value.Replace("ProcessTokenCondition", "TokenCondition");
                    condition_conv.Attribute("Type").Value = condition_conv.Attribute("Type").Value.Replace("IdentificationCondition", "TokenCondition");
                    foreach (XElement inner in condition_conv.Descendants("Condition"))
                    {
                        inner.Attribute("Type").Value = inner.Attribute("Type").Value.Replace("ProcessTokenCondition", "TokenCondition");
                        inner.Attribute("Type").Value = inner.Attribute("Type").Value.Replace("IdentificationCondition", "TokenCondition");
                    }

                    conditionInner.Add(condition_conv);
                }

                conditionProcess.Add(conditionInner);
                return true;
            }
            return false;
        }



        internal static XElement StripLFBatchProcessorVersions(XElement element)
        {
            return XElement.Load(new System.IO.StringReader(element.ToString().Replace("Obnevio.BatchProcessor, Version=8.1.0.0, Culture=neutral, PublicKeyToken=35de22b2ae3b724a","Obnevio.BatchProcessor")));
        }

        private static void UpdateCharacteristics(ProcessingCharacteristics processingCharactistics, string type, IApplicationLicense applicationLicense)
        {
            if (!string.IsNullOrEmpty(type))
            {
                if(type.Equals("Page Removal",StringComparison.InvariantCultureIgnoreCase)) processingCharactistics.HasPageRemoval = true;
                else if (type.Equals("Conditional", StringComparison.InvariantCultureIgnoreCase)) processingCharactistics.HasConditional = true;
                else if (type.Equals("Token Accumulator", StringComparison.InvariantCultureIgnoreCase)) processingCharactistics.HasTokenAccumulator = true;
                else if (type.Equals("Bates Numbering", StringComparison.InvariantCultureIgnoreCase)) processingCharactistics.HasBatesNumbering = true;
                else if (type.Equals("Text Extraction", StringComparison.InvariantCultureIgnoreCase) || type.Equals("Retrieve PDF Form Content", StringComparison.InvariantCultureIgnoreCase))
                    processingCharactistics.ProcessesElectronicDocuments = true;
                else if (type.Equals("Token Identification",StringComparison.InvariantCultureIgnoreCase))
                    processingCharactistics.HasIdentificationCondition = true;

                // A type that is not in the registry is always reported as unlicensed.
                if(!HasValidLicense(type,applicationLicense))
                {
                    processingCharactistics.UnlicensedProcesses.Add(type);
                }
            }
        }

        private static bool HasValidLicense(string type, IApplicationLicense applicationLicense)
        {
            if (processInfos.ContainsKey(type))
            {
                ProcessInfo info = processInfos[type];
                // When no license object is supplied, only processes that need no license feature
                // pass.
                return !info.IsLicensed || (applicationLicense != null && applicationLicense.HasFeature(info.LicensedFeatureName));
            }
            return false;
        }

        #endregion
    }
}
