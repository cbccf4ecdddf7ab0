using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// Details needed to create a new work item.
    /// </summary>
    [Serializable, DataContract]
    internal sealed class WorkflowCreationDetails : IExtensibleDataObject
    {
        /// <summary>
        /// Extension data holds unknown members from a newer contract so they survive a data
        /// contract round trip.
        /// </summary>
        [NonSerialized]
        private ExtensionDataObject theData;

        /// <summary>
        /// Initializes a new instance of the WorkflowCreationDetails class.
        /// </summary>
        public WorkflowCreationDetails() { }

        /// <summary>
        /// Initializes a new instance of the WorkflowCreationDetails class.
        /// </summary>
        public WorkflowCreationDetails(string workflowName, string ruleName, Dictionary<string,object> parameters) 
        {
            // A null dictionary keeps the empty one created by the field initializer; a non-null
            // one is used as given, not copied, so the caller's dictionary receives the two name
            // entries.
            if (parameters != null)
            {
                this.parameters = parameters;
            }
            // Existing "WorkflowName" and "RuleName" entries are overwritten by the explicit
            // arguments, so the arguments always win over values passed in the dictionary.
            if (this.parameters.ContainsKey("WorkflowName"))
            {
                this.parameters["WorkflowName"] = workflowName;
            }
            else
            {
                this.parameters.Add("WorkflowName", workflowName);
            }
            if (this.parameters.ContainsKey("RuleName"))
            {
                this.parameters["RuleName"] = ruleName;
            }
            else
            {
                this.parameters.Add("RuleName", ruleName);
            }
        }

        /// <summary>
        /// Initializes a new instance of the WorkflowCreationDetails class.
        /// </summary>
        public WorkflowCreationDetails(IDictionary parameters)
        {
            if (parameters != null)
            {
                // Keys are cast with "as string", so a non-string key becomes null and Add throws;
                // a duplicate key also throws.
                foreach (DictionaryEntry de in parameters)
                {
                    this.parameters.Add(de.Key as string, de.Value);
                }
            }
        }

        /// <summary>
        /// Parameters needed to create a work item.
        /// </summary>
        [DataMember]
        private Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>
        /// All the parameters needed to create a workflow.
        /// </summary>
        public Dictionary<string, object> Parameters
        {
            get
            {
                return parameters;
            }
            set
            {
                // Replacing the dictionary drops the name entries unless the new one carries them;
                // WorkflowName and RuleName then read from it.
                parameters = value;
            }
        }

        /// <summary>
        /// The name of the workflow instance.
        /// </summary>
        public string WorkflowName
        {
            get
            {
                // The indexer throws KeyNotFoundException when "WorkflowName" is absent, as after
                // the IDictionary constructor without that key; a non-string value reads as null.
                return parameters["WorkflowName"] as string;
            }
            set
            {
                if (parameters.ContainsKey("WorkflowName"))
                {
                    parameters["WorkflowName"] = value;
                }
                else
                {
                    parameters.Add("WorkflowName", value);
                }
            }
        }

        /// <summary>
        /// The name of the workflow rule that was used to create the workflow instance.
        /// </summary>
        public string RuleName
        {
            get
            {
                // Throws KeyNotFoundException when "RuleName" is absent; a non-string value reads
                // as null.
                return parameters["RuleName"] as string;
            }
            set
            {
                if (parameters.ContainsKey("RuleName"))
                {
                    parameters["RuleName"] = value;
                }
                else
                {
                    parameters.Add("RuleName", value);
                }
            }
        }


        #region IExtensibleDataObject Members

        /// <summary>
        ///The data contract structure for round-trip serialization
        /// </summary>
        public ExtensionDataObject ExtensionData
        {
            get
            {
                return theData;
            }
            set
            {
                theData = value;
            }
        }
        #endregion
    }
}
