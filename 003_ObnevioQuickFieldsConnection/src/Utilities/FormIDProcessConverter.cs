/*
 * Converts a form identification process into runtime XML. The presence of AlignPreprocesses picks
 * one of two paths. ConvertPreProcess writes indexed settings for each MasterForm under
 * MasterForms and sets Preprocess=True. ConvertIDProcess writes the settings of a single master
 * form under index 0 and sets Preprocess=False. Both paths encode alignment options as a summed
 * integer and map the confidence levels to fixed numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Globalization;

namespace Obnevio.QuickFields.Connection.Utilities
{
    internal class FormIDProcessConverter : ProcessConverterBase
    {
        public override XElement Convert(XElement uiXMLElement)
        {
            // We have to handle conversion for the different types of Form ID (from old QF they
            // were separate processes, but now one process also covers preprocessing)
            if (uiXMLElement.Element("AlignPreprocesses") == null)
            {
                return ConvertPreProcess(uiXMLElement);
            }
            else
            {
                return ConvertIDProcess(uiXMLElement);
            }
        }
        /// <summary>
        /// Handles UI XML without AlignPreprocesses, where each master form carries its own
        /// settings as attributes.
        /// </summary>
        private XElement ConvertPreProcess(XElement uiXMLElement)
        {
            string filepath = string.Empty;
            IEnumerable<XElement> masterForms = uiXMLElement.Element("MasterForms").Elements("MasterForm");

            // The count 3 + 4n matches the PropertyBag entries written: Optimization,
            // MasterFormCount and Preprocess, plus four per form. Two forms give 11.
            XElement runtimeXMLElement = CreateBaseRuntimeElement(uiXMLElement, 3 + (4 * masterForms.Count()));
            XElement innerBag = runtimeXMLElement.Element("PropertyBag");
            

            //first add the basic info
            AddProperty(innerBag, "Optimization", uiXMLElement.Element("Optimization").Value, "String");            
            // MasterFormCount tells the reader how many indexed key sets follow. With zero forms
            // only the three fixed properties are written.
            AddProperty(innerBag, "MasterFormCount", masterForms.Count().ToString(CultureInfo.InvariantCulture), "Integer");

            int i = 0;
            // i numbers the forms 0 to n-1 in document order and becomes the suffix of each
            // per-form key.
            foreach (XElement m in masterForms)
            {
                string name, align, preAlign, confidence;
                // Name, PreprocessAlignment, Alignment and Confidence are all required. A missing
                // one throws a NullReferenceException.
                name = m.Attribute("Name").Value;
                preAlign = m.Attribute("PreprocessAlignment").Value;
                align = m.Attribute("Alignment").Value;
                confidence = m.Attribute("Confidence").Value;
                int pAlign = 0;
                int conf = 0;
                int ali = 0;

                // filepath is declared outside the loop and reset for each form. A form without an
                // image path gets an empty path.
                filepath = string.Empty;
                if (m.Element("Image") != null && m.Element("Image").Attribute("FilePath") != null)
                {
                    filepath = m.Element("Image").Attribute("FilePath").Value;
                }


                // We want the exact value from specified, so grab that straight from the process XML
                switch (confidence)
                {
                    case "Specified":
                        // int.Parse throws on text that is not an integer, and it parses with the
                        // current culture.
                        conf = int.Parse(m.Attribute("ConfidenceSpecifiedValue").Value);
                        break;
                    case "Small":
                        conf = 60;
                        break;
                    case "Medium":
                        conf = 75;
                        break;
                    default:// "Large" is our default option
                        conf = 90;
                        break;
                }


                if (preAlign.Contains("Colors"))
                {
                    pAlign += 8;
                }
                if (preAlign.Contains("Stats"))
                {
                    pAlign += 16;
                }
                if (align.Contains("Lines"))
                {
                    ali += 1;
                }
                if (align.Contains("Text"))
                {
                    ali += 2;
                }


                // Produces keys such as MasterFormPath0, MasterFormName0, MasterFormAlign0 and
                // MasterFormConfidence0 for the first form.
                AddProperty(innerBag, "MasterFormPath" + i.ToString(), filepath, "String");
                AddProperty(innerBag, "MasterFormName" + i.ToString(), name, "String");
                AddProperty(innerBag, "MasterFormAlign" + i.ToString(), (ali + pAlign).ToString(CultureInfo.InvariantCulture), "Integer");
                AddProperty(innerBag, "MasterFormConfidence" + i.ToString(), conf.ToString(CultureInfo.InvariantCulture), "Integer");
                i++;
            }

            AddProperty(innerBag, "Preprocess", "True", "String");
            
            AddZones(runtimeXMLElement, uiXMLElement);

            return ConvertToGroupIfNecessary(runtimeXMLElement, uiXMLElement);
        }
        /// <summary>
        /// Handles UI XML that has AlignPreprocesses and describes one master form through child
        /// elements instead of attributes.
        /// </summary>
        private XElement ConvertIDProcess(XElement uiXMLElement)
        {
            // The count 5 matches the five AddProperty calls below.
            XElement runtimeXMLElement = CreateBaseRuntimeElement(uiXMLElement, 5);
            XElement innerBag = runtimeXMLElement.Element("PropertyBag");

            string alignPreproc = uiXMLElement.Element("AlignPreprocesses").Value;
            string align = uiXMLElement.Element("AlignType").Value;
            string confidence = uiXMLElement.Element("Confidence").Value;

            int conf = 0;
            // We want the exact value from specified, so grab that straight from the process XML
            switch (confidence)
            {
                case "Specified":
                    // As in ConvertPreProcess, the specified value must parse as an integer or the
                    // call throws.
                    conf = int.Parse(uiXMLElement.Element("ConfidenceSpecifiedValue").Value);
                    break;
                case "Small":
                    conf = 60;
                    break;
                case "Medium":
                    conf = 75;
                    break;
                default:// "Large" is our default option
                    conf = 90;
                    break;
            }

            // Uses the same flag sum as ConvertPreProcess, so "Stats" with "Text" gives 16+2=18.
            int pAlign = 0;            
            if (alignPreproc.Contains("Colors"))
            {
                pAlign += 8;
            }
            if (alignPreproc.Contains("Stats"))
            {
                pAlign += 16;
            }
            int ali = 0;                        
            if (align.Contains("Lines"))
            {
                ali += 1;
            }
            if (align.Contains("Text"))
            {
                ali += 2;
            }

            string filepath = string.Empty;
            if (uiXMLElement.Element("MasterForm") != null && uiXMLElement.Element("MasterForm").Element("Image") != null && uiXMLElement.Element("MasterForm").Element("Image").Attribute("FilePath") != null)
            {
                filepath = uiXMLElement.Element("MasterForm").Element("Image").Attribute("FilePath").Value;
            }
            // Uses the index-0 key names of the preprocess layout. Confidence, however, is written
            // under the plain Confidence key rather than MasterFormConfidence0.
            AddProperty(innerBag, "MasterFormAlign0", (ali + pAlign).ToString(CultureInfo.InvariantCulture), "Integer");
            AddProperty(innerBag, "MasterFormPath0", filepath, "String");

            AddProperty(innerBag, "Confidence", conf.ToString(CultureInfo.InvariantCulture), "Integer");
            AddProperty(innerBag, "Optimization", uiXMLElement.Element("Optimization").Value, "String");
            AddProperty(innerBag, "Preprocess", "False", "String");
            AddZones(runtimeXMLElement, uiXMLElement);
                        
            return ConvertToGroupIfNecessary(runtimeXMLElement, uiXMLElement);
        }
    }
}
