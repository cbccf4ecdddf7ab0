using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.RepositoryAccess;

namespace Obnevio.QuickFields.Models
{
    /// <summary>
    /// Post-processing action that sets field values of a stored document: Properties/FieldCollection/Field with
    /// FName, FType and MultiValued attributes and its values as FieldDataCollection/FVal.
    /// </summary>
    public class AssignFieldsAction : ILFCEPostProcess
    {
        /// <summary>Field name and value (an object[] of the values for a multi-value field).</summary>
        public List<KeyValuePair<string, object>> Fields { get; private set; } = new List<KeyValuePair<string, object>>();

        public void ReadXml(XmlReader reader)
        {
            var postProcess = (XElement)XNode.ReadFrom(reader);
            Fields = new List<KeyValuePair<string, object>>();
            foreach (XElement field in postProcess.Elements("Properties").Elements("FieldCollection").Elements("Field"))
            {
                List<string> values = field.Descendants("FVal").Select(v => v.Value).ToList();
                bool multiValued = string.Equals((string)field.Attribute("MultiValued"), "True", StringComparison.OrdinalIgnoreCase);
                object value = multiValued ? values.Where(v => v.Length > 0).Cast<object>().ToArray() : (object)values.FirstOrDefault();
                Fields.Add(new KeyValuePair<string, object>((string)field.Attribute("FName"), value));
            }
        }

        internal void Run(int originalEntryID, int resolvedEntryID, RepositoryAccess.BriviZo lfConn, TokenResolver tokenResolver)
        {
            AssignFieldsActionHelper.AssignFieldsHelper(lfConn, resolvedEntryID, Fields, tokenResolver);
        }
    }
}
