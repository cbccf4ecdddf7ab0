/*
 * Reads an output action's flags and its list of output fields, each with a name and an optional
 * value template. FieldLookupProcess resolves each field's Value against the lookup's result row
 * and the record's field tokens to produce that field's new content.
 */
using Obnevio.QuickFields.Models;
using Obnevio.Serialization;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Obnevio.QuickFields.ProcessingModule.Field_Processes
{
    public class OutputFieldProcessAction : FieldProcessAction
    {
        #region Properties

        public bool FieldVerification { get; set; }

        public bool ProtectOutputFields { get; set; }

        public List<Field> OutputFields { get; private set; }

        #endregion

        #region Constructors

        public OutputFieldProcessAction()
        {
            this.OutputFields = new List<Field>();
        }

        #endregion

        /// <summary>
        /// Both attributes are optional and default to false.
        /// </summary>
        protected override void OnReadXmlAttributes(XmlReader reader)
        {
            // Parse varying required attributes.
            FieldVerification = XmlUtility.GetAttributeAsBoolean(reader, nameof(FieldVerification), false);
            ProtectOutputFields = XmlUtility.GetAttributeAsBoolean(reader, nameof(ProtectOutputFields), false);
            base.OnReadXmlAttributes(reader);
        }

        protected override void OnReadXmlProperties(XmlReader reader)
        {
            // Parse the output fields the first time for triggering fields that might not be
            // defined yet. (thus not being able to resolve %Field tokens yet)

            // The OutputFields element is actually a list of OutputField elements
            if (reader.Name == "OutputFields")
            {
                if (reader.IsEmptyElement)
                {
                    // No output fields
                    reader.Read();
                }
                else
                {
                    reader.Read();
                    do
                    {
                        // ReadField leaves the reader on the next content node, so the loop ends
                        // when that node is the OutputFields end tag.
                        Field field = ReadField(reader);
                        OutputFields.Add(field);
                    } while (reader.Name != "OutputFields");

                    reader.ReadEndElement();
                }
            }
        }

        private Field ReadField(XmlReader reader)
        {
            string name = string.Empty, value = null;
            if (reader.IsStartElement("OutputField"))
            {
                // This is the depth of the OutputField start tag, and its children lie deeper. For
                // example, with OutputField at depth 2 and Name and Value at depth 3, reading
                // until Depth returns to 2 reaches the OutputField end tag.
                int depth = reader.Depth;
                if (!reader.IsEmptyElement && reader.ReadToDescendant("Name"))
                {
                    name = reader.ReadElementString("Name");
                    // Skips any elements between Name and Value; if the end tag comes first, value
                    // stays null.
                    while (reader.Depth > depth && !(reader.NodeType == XmlNodeType.Element && reader.Name == "Value"))
                        reader.Read();
                    if (reader.Depth > depth)
                    {
                        value = reader.ReadElementString("Value");
                    }
                }
                while (reader.Depth > depth)
                    reader.Read();
                // Steps past the OutputField end tag; MoveToContent then skips whitespace and
                // comments so the loop condition sees the next element or the closing tag.
                reader.Read();
                reader.MoveToContent();
            }
            else if (reader.NodeType != XmlNodeType.EndElement || reader.Name != "OutputFields")
            {
                // Any other node is skipped, and the returned field has an empty name and a null
                // value.
                reader.Skip();
                reader.MoveToContent();
            }
            return new Field(name, value);
        }
    }
}
