/*
 * Holds per-field verification settings and reads them from a VerificationFields list in XML.
 * FieldProcessAction.ReadXml steps into the action element and calls OnReadXmlProperties. That
 * builds one VerificationField per VerificationField element. FieldVerificationProcess then uses
 * each field's Name, ClearData and MarkField.
 */
using System.Collections.Generic;
using System.Xml;

namespace Obnevio.QuickFields.ProcessingModule.Field_Processes
{
    public class VerificationField
    {
        public string Name { get; set; }

        public bool ClearData { get; set; }

        public bool MarkField { get; set; }
    }

    public class FieldVerificationProcessAction : FieldProcessAction
    {
        public List<VerificationField> VerificationFields { get; private set; }

        public FieldVerificationProcessAction()
        {
            this.VerificationFields = new List<VerificationField>();
        }

        protected override void OnReadXmlProperties(XmlReader reader)
        {
            // The VerificationFields element is actually a list of VerificationField elements
            if (reader.Name == "VerificationFields")
            {
                if (reader.IsEmptyElement)
                {
                    // No verification fields
                    reader.Read();
                }
                else
                {
                    reader.Read();
                    do
                    {
                        if (reader.Name != "VerificationField" && reader.Name != "VerificationFields")
                        {
                            reader.Skip();
                            // In a do-while, continue jumps to the loop condition, so a skipped
                            // node just before the closing VerificationFields tag still ends the
                            // loop.
                            continue;
                        }

                        VerificationField field = new VerificationField();
                        this.ReadVerificationField(reader, field);
                        this.VerificationFields.Add(field);

                    } while (reader.Name != "VerificationFields");

                    // Consumes the VerificationFields end tag.
                    reader.ReadEndElement();
                }
            }
        }

        private void ReadVerificationField(XmlReader reader, VerificationField field)
        {
            if (reader.Name == "VerificationField")
            {
                reader.Read();

                // Get the first property. FieldVerificationProcess uses Process objects (which causes the verificationField properties to appear out of order)
                // So we need to use ReadToFollowing
                if (reader.Name != "ClearData")
                {
                    // ReadToFollowing searches forward in document order, not only inside this
                    // element, first for Name and then for ClearData.
                    if (reader.ReadToFollowing("Name"))
                    {
						field.Name = reader.ReadElementString("Name");
						reader.ReadToFollowing("ClearData"); //What follows the name tag is the ClearData property
                    }
                }

                // ClearData and MarkField are read by position as xs:boolean content ("true",
                // "false", "1" or "0"). Name stays null when ClearData is the first child.
                field.ClearData = reader.ReadElementContentAsBoolean();
                field.MarkField = reader.ReadElementContentAsBoolean();

                reader.ReadEndElement();
            }
        }
    }
}
