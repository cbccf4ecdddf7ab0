using System.Linq;
using System.Xml;

namespace Obnevio.QuickFields.ProcessingModule.Field_Processes
{
    /// <summary>
    /// Base for the action part of a process; subclasses read its attributes and child elements.
    /// </summary>
    public abstract class FieldProcessAction
    {
        /// <summary>
        /// Reads the action's properties; each subclass will implement this to define how and which properties are read from the xml.
        /// </summary>
        /// <param name="reader"></param>
        protected abstract void OnReadXmlProperties(XmlReader reader);
        
        /// <summary>
        /// Reads the action's attributes and properties from the xml.
        /// </summary>
        /// <param name="reader"></param>
        public void ReadXml(XmlReader reader)
        {
            // Read start element.
            OnReadXmlAttributes(reader);

            // Attributes are read first because the reader must still be on the start element.
            if(reader.IsEmptyElement)
            {
                // Don't get any more properties, read end element.
                reader.Read();
            }
            else
            {
                // Read the properties.
                reader.Read();
                // Subclasses must leave the reader on this element's end tag so ReadEndElement
                // succeeds.
                OnReadXmlProperties(reader);
            
                // Read the end element.
                reader.ReadEndElement();
            }
        }

        protected virtual void OnReadXmlAttributes(XmlReader reader)
        {
            // Default do nothing
        }
    }
}
