/*
 * Reads a process's trigger from XML: the event that fires it, an optional key, and the names of
 * fields that also trigger it. FieldProcess.ReadXml calls this right after the source information
 * and then builds the action from whatever element the reader is on. This method must therefore
 * consume the trigger element up to and including its end tag.
 */
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.QuickFields.ProcessingModule.Field_Processes
{
    public class FieldProcessTrigger
    {
        #region Member variables

        /// <summary>
        /// Filled only by ReadXml, in document order; Fields returns this same list.
        /// </summary>
        private List<string> fieldNames;

        #endregion

        #region Properties

        public IEnumerable<string> Fields { get { return fieldNames; } }

        public string AcceleratorKey { get; private set; }

        /// <summary>
        /// The field process trigger event.
        /// </summary>
        public FieldProcessTriggerEvent TriggerEvent { get; private set; }

        #endregion

        #region Constructors

        public FieldProcessTrigger()
        {
            fieldNames = new List<string>();
        }

        #endregion

        #region Public methods

        public void ReadXml(XmlReader reader)
        {
            // On any other element nothing is consumed, and TriggerEvent keeps its default value.
            if (reader.Name == "DataProcessTrigger")
            {
                bool whenViewed = XmlUtility.GetAttributeAsBoolean(reader,"WhenViewed",false);
                bool whenSent = XmlUtility.GetAttributeAsBoolean(reader,"WhenSent",false);
                bool whenProcessed = XmlUtility.GetAttributeAsBoolean(reader, "WhenProcessed", true);

                if(whenViewed)
                {
                    TriggerEvent = FieldProcessTriggerEvent.OnView;
                }
                if(whenSent)
                {
                    TriggerEvent = FieldProcessTriggerEvent.OnStore;
                }
                // The checks run in order and the last true one wins, and WhenProcessed defaults
                // to true. With WhenViewed="true" and no WhenProcessed attribute the result is
                // OnProcess; OnView holds only when WhenProcessed="false" and WhenSent is not
                // true.
                if(whenProcessed)
                {
                    TriggerEvent = FieldProcessTriggerEvent.OnProcess;
                }

                this.AcceleratorKey = reader.GetAttribute("Key");
                reader.Read();

                // Get fields that will also trigger the process.
                if (reader.Name == "Fields")
                {
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                    }
                    else
                    {
                        reader.Read();
                        while (reader.Name == "FieldProperties" && reader.NodeType != XmlNodeType.EndElement)
                        {
                            // Get the name property only.
                            if (reader.ReadToFollowing("Name"))
                            {
                                string name = reader.ReadElementString("Name");
                                this.fieldNames.Add(name);

                                // Skips the other properties of this FieldProperties so only its
                                // Name is kept; the Read below steps past its end tag.
                                while (!((reader.Name == "FieldProperties") && (reader.NodeType == XmlNodeType.EndElement)) && reader.Read())
                                {
                                }
                                reader.Read();
                            }
                        }

                        // Consumes the Fields end tag; the ReadEndElement below consumes the
                        // trigger's own end tag.
                        reader.ReadEndElement();
                    }
                }

                reader.ReadEndElement();
            }
        }

        #endregion
    }
}
