using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using Microsoft.Practices.Prism.PubSubEvents;

using System.IO;
using System.Xml.Serialization;
using System.Collections;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.Events;
using Obnevio.QuickFields.Configuration;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.ProcessingModule.Field_Processes;

namespace Obnevio.QuickFields.ProcessingModule.Services
{
    /// <summary>
    /// Service for working with Field Processes, <see cref="IFieldProcessingService"/>.
    /// </summary>
    /// <remarks>
    /// Processes are linked to document classes. Each doc class can have one or more Field Processes assigned to it. This class
    /// keeps a record of the each doc class that might have processes to do work on it. When a field is changed or created, this
    /// class is notified and Field Processes are run that are assigned to that field/document class if there are any.
    /// Field Processes run in the order that they are setup under each document class in Quick Fields Administration.
    /// </remarks>
    public class FieldProcessingService : IFieldProcessingService
    {
        /// <summary>
        /// Name of the XML element that wraps the process list. ReadProcessesXml looks for it
        /// either at the reader's current node or further on.
        /// </summary>
        private const string RevProcElement = "RevisionProcesses";

        private readonly IEventAggregator eventAggregator;
        private readonly DocumentUpdatedEvent documentUpdateEvent;
        private readonly LogMessageEvent logEvent;

        /// <summary>
        /// Dictionary that stores a list of Field Processes that will be run per document class.
        /// </summary>
        private Dictionary<string, List<FieldProcess>> docClassFieldProcesses = new Dictionary<string, List<FieldProcess>>();

        /// <summary>
        /// Create a FieldProcessingService that needs a common event service to dispatch and listen publications.
        /// </summary>
        /// <param name="eventAggregator">Prism event aggregator service.</param>
        public FieldProcessingService(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;

            eventAggregator.GetEvent<DocumentCreatedEvent>().Subscribe(HandleDocumentCreation);
            eventAggregator.GetEvent<DocumentUpdatedEvent>().Subscribe(HandleDocumentUpdated);
            eventAggregator.GetEvent<ConfigurationDataLoadedEvent>().Subscribe(ConfigurationDataLoaded);

            // The same DocumentUpdatedEvent instance that HandleDocumentUpdated subscribes to.
            // ProcessDocument publishes on it with this service as the source, so the handler must
            // keep filtering out its own publications or it would loop.
            documentUpdateEvent = eventAggregator.GetEvent<DocumentUpdatedEvent>();
            logEvent = eventAggregator.GetEvent<LogMessageEvent>();
        }

        /// <summary>
        /// Load in the processes for a document class.
        /// </summary>
        /// <param name="documentClass">The document class to load processes for.</param>
        /// <param name="configurationXml">The revision process XML for the document class</param>
        public void LoadProcesses(string documentClass, string configurationXml)
        {
            // Blank XML counts as a caller error and throws, so a document class with no revision
            // processes must not reach this method.
            if (string.IsNullOrWhiteSpace(configurationXml))
            {
                throw new ArgumentNullException(nameof(configurationXml));
            }


            var processes = ReadProcessesXml(configurationXml);
            // A class whose XML yields no enabled processes is not added. Any earlier entry for it
            // is left unchanged, and IsConfigured keeps its previous answer.
            if (processes.Any())
            {
                // Keys are upper-cased, so every lookup in this class must call ToUpper on the
                // class name as well. A later load for the same class replaces its list. It does
                // not append to it.
                docClassFieldProcesses[documentClass.ToUpper()] = new List<FieldProcess>(processes);
            }
        }

        /// <summary>
        /// Check if a doc class has any processes configured
        /// </summary>
        /// <param name="documentClass">The document class to check.</param>
        /// <returns>True if configured, false otherwise.</returns>
        public bool IsConfigured(string documentClass)
        {
            return docClassFieldProcesses.ContainsKey(documentClass.ToUpper());
        }

        /// <summary>
        /// Check if a field belongs to a field process acting as a monitoring field that fires the process.
        /// </summary>
        /// <param name="documentClass">The document class to check against.</param>
        /// <param name="fieldName">The field name to check.</param>
        /// <param name="monitoringProcesses">The processes that the field is involved in.</param>
        /// <returns>True if the field is a monitoring field, false otherwise.</returns>
        public bool IsMonitoredField(string documentClass, string fieldName, out IEnumerable<FieldProcessInfo> monitoringProcesses)
        {
            List<FieldProcessInfo> processes = new List<FieldProcessInfo>();
            if (IsConfigured(documentClass))
            {
                foreach (var process in docClassFieldProcesses[documentClass.ToUpper()])
                {
                    // The match ignores case, while ProcessDocument matches changed field names to
                    // document fields with exact, case-sensitive equality.
                    if (process.Trigger.Fields.Any(f => fieldName.Equals(f, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        bool showIfFieldIsBlank = process is FieldLookupProcess ? ((FieldLookupProcess)process).Options.HasFlag(LookupOptionFlags.FieldIcons) : false;
                        processes.Add(new FieldProcessInfo(process.Name, showIfFieldIsBlank));
                    }
                }
            }

            monitoringProcesses = processes;
            return processes.Count > 0;
        }

        /// <summary>
        /// Check if a field is a mapped field in a lookup process.
        /// </summary>
        /// <param name="documentClass">The document class to check against.</param>
        /// <param name="fieldName">The field name to check.</param>
        /// <param name="monitoringProcesses">The processes that the field is involved in.</param>
        /// <returns>True if the field is a mapped field for that process, false otherwise.</returns>
        public bool IsLookupField(string documentClass, string fieldName, out IEnumerable<FieldProcessInfo> monitoringProcesses)
        {
            List<FieldProcessInfo> processes = new List<FieldProcessInfo>();
            if (IsConfigured(documentClass))
            {
                foreach (var process in docClassFieldProcesses[documentClass.ToUpper()])
                {
                    if (process is FieldLookupProcess)
                    {
                        bool showIfFieldIsBlank = process is FieldLookupProcess ? ((FieldLookupProcess)process).Options.HasFlag(LookupOptionFlags.FieldIcons) : false;

                        FieldLookupProcess lookupProcess = process as FieldLookupProcess;
                        for (int i = 0; i < lookupProcess.Criteria.Count; i++)
                        {
                            // This is a substring test against the text ".{fieldName})". A
                            // criterion that names the field twice adds the process twice, so the
                            // results can hold duplicates.
                            if (lookupProcess.Criteria[i].Value.Contains($".{fieldName})"))
                            {
                                processes.Add(new FieldProcessInfo(process.Name, showIfFieldIsBlank));
                            }
                        }
                    }
                }
            }

            monitoringProcesses = processes;
            return processes.Count > 0;
        }

        public bool IsOutputField(string documentClass, string fieldName, out IEnumerable<FieldProcessInfo> outputProcesses)
        {
            List<FieldProcessInfo> processes = new List<FieldProcessInfo>();
            if (IsConfigured(documentClass))
            {
                foreach (var process in docClassFieldProcesses[documentClass.ToUpper()])
                {
                    // Only processes whose action exposes output fields take part.
                    // Verification-only processes are never reported here.
                    if (process.Action is OutputFieldProcessAction)
                    {
                        if (((OutputFieldProcessAction)process.Action).OutputFields.Any(f => fieldName.Equals(f.Name, StringComparison.CurrentCultureIgnoreCase)))
                        {
                            bool showIfFieldIsBlank = process is FieldLookupProcess ? ((FieldLookupProcess)process).Options.HasFlag(LookupOptionFlags.FieldIcons) : false;
                            processes.Add(new FieldProcessInfo(process.Name, showIfFieldIsBlank));
                        }
                    }
                }
            }

            outputProcesses = processes;
            return processes.Count > 0;
        }

        public bool IsVerifiedField(string documentClass, string fieldName, out IEnumerable<FieldProcessInfo> verificationProcesses)
        {
            List<FieldProcessInfo> processes = new List<FieldProcessInfo>();
            if (IsConfigured(documentClass))
            {
                foreach (var process in docClassFieldProcesses[documentClass.ToUpper()])
                {
                    if (process.Action is FieldVerificationProcessAction)
                    {
                        if (((FieldVerificationProcessAction)process.Action).VerificationFields.Any(f => fieldName.Equals(f.Name, StringComparison.CurrentCultureIgnoreCase)))
                        {
                            // Verification processes never ask to show an icon for a blank field,
                            // so the flag is always false here.
                            processes.Add(new FieldProcessInfo(process.Name, false));
                        }
                    }
                }
            }

            verificationProcesses = processes;
            return processes.Count > 0;
        }

        /// <summary>
        /// Process a single field.
        /// </summary>
        /// <param name="field">The field to process.</param>
        public List<ProcessFieldResult> ProcessField(string documentClass, Field field, IDictionary<string, object> tokens, bool isNewDocument)
        {
            List<ProcessFieldResult> results = new List<ProcessFieldResult>();
            if (IsConfigured(documentClass))
            {
                foreach (var process in docClassFieldProcesses[documentClass.ToUpper()])
                {
                    // On new documents, processes triggered on processing run for every field.
                    if (!isNewDocument || process.Trigger.TriggerEvent != FieldProcessTriggerEvent.OnProcess)
                    {
                        //Determine if process should respond to this event, based on field name
                        if (!process.Trigger.Fields.Any(f => field.Name.Equals(f, StringComparison.CurrentCultureIgnoreCase)))
                        {
                            continue;
                        }
                    }

                    // Results keep process order, which is the configured order for the class.
                    // Later results for the same field are applied after earlier ones in
                    // ProcessDocument.
                    results.AddRange(process.ProcessField(field, tokens));
                }
            }

            return results;
        }

        /// <summary>
        /// Process multiple fields.
        /// </summary>
        /// <param name="fields">The fields to process.</param>
        public List<ProcessFieldResult> ProcessFields(string documentClass, IEnumerable<Field> fields, IDictionary<string, object> tokens, bool isNewDocument)
        {
            List<ProcessFieldResult> results = new List<ProcessFieldResult>();

            // Fields are processed one by one, so a process that triggers on several fields runs
            // once per matching field.
            foreach (var field in fields)
            {
                results.AddRange(ProcessField(documentClass, field, tokens, isNewDocument));
            }

            return results;
        }

        /// <summary>
        /// Processes new documents before they are launched into QuickFields.
        /// </summary>
        private void HandleDocumentCreation(DocumentCreatedEventArgs args)
        {
            try
            {
                string documentClass = args.Document.DocumentClass;

                // A document with no class, or with a class that has no processes, is skipped
                // without any event.
                if (!string.IsNullOrEmpty(documentClass) && IsConfigured(documentClass))
                {
                    ProcessDocument(documentClass, args.Document, null, true);
                }
            }
            catch (Exception ex)
            {
                // This method is intentionally non-blocking, document has been verified and will be used
                ex.HandleProcessingException();
            }
        }

        /// <summary>
        /// Processes documents that have been updated (i.e. by an eTransform)
        /// </summary>
        private void HandleDocumentUpdated(DocumentUpdatedEventArgs args)
        {
            try
            {
                //documents which are updated by this service or eTransform are the sources for updates that kick off baseline process logic again
                if (!args.IsSource(this) && args.Changes.HasFlag(DocumentChanges.PropertyUpdated))
                {
                    string documentClass = args.Document.DocumentClass;

                    //Handle field updates
                    if (!string.IsNullOrEmpty(documentClass) && IsConfigured(documentClass))
                    {
                        // If no changed-field list is supplied, the value stays null and every
                        // field is processed.
                        IEnumerable<string> fieldsThatChanged = null;
                        if (args.ChangesData.ContainsKey(DocumentChanges.PropertyUpdated))
                        {
                            fieldsThatChanged = (IEnumerable<string>)args.ChangesData[DocumentChanges.PropertyUpdated];
                        }

                        ProcessDocument(documentClass, args.Document, fieldsThatChanged, false);
                    }
                }
            }
            catch (Exception ex)
            {
                // This method is intentionally non-blocking, document has been verified and will be used
                ex.HandleProcessingException();
            }
        }

        /// <summary>
        /// Common document processing logic for new and updated documents.
        /// </summary>
        private void ProcessDocument(string documentClass, Document document, IEnumerable<string> fieldsThatChanged, bool isNewDocument)
        {
            List<Field> fields = new List<Field>();

            if (fieldsThatChanged != null)
            {
                //Retrieve the specific fields that changed
                foreach (string fieldName in fieldsThatChanged)
                {
                    // A changed name with no matching field, compared case-sensitively, is dropped
                    // without notice.
                    var field = document.Fields.FirstOrDefault(f => f.Name == fieldName);
                    if (field != null)
                    {
                        fields.Add(field);
                    }
                }
            }
            else
            {
                //Empty indicates all fields must be processed, this will be the case for new documents or when eTransforms have processed all fields
                fields.AddRange(document.Fields);
            }

            var results = ProcessFields(documentClass, fields, document.Tokens, isNewDocument);

            if (results.Any())
            {
                foreach (var result in results)
                {
                    //Set the verified status of the referenced field (i.e. set the flag that it has been verified
                    //by field process results    
                    if (result.IsVerified && !result.ClearValue && !result.IsVerificationProcess)
                    {
                        document.SetFieldValue(result.Field.Name, result.Field.Value);
                    }

                    // Setting the value to an empty string removes the quick corrections applied by the Quick Corrections process
                    if (result.ClearValue)
                    {
                        // ClearValue wins over any value set above, because it runs after that
                        // write for the same result.
                        document.SetFieldValue(result.Field.Name, string.Empty);
                    }
                    
                    // Remove the VerifiedField attribute if the result says it's not verified
                    document.SetFieldVerification(result.Field.Name, result.IsVerified);

                    // Log a message to Job Messages if a field fails verification
                    if (!result.IsVerified)
                    {
                        string logMessage = string.Format(Resources.FieldNotVerified, result.Field.Name);
                        // The message is logged at Information severity. The -1 values are passed
                        // through as given.
                        logEvent.Publish(new LogMessageEventArgs(document.BatchID, document, new LogMessage(-1, LogMessageType.Process, logMessage, LogMessageSeverity.Information, -1, null)));
                    }
                }

                //Publish a a document updated event to notify sub-systems that rely on this (i.e. the Viewer) that the document
                //has been updated and needs to reflect those changes
                var args = new DocumentUpdatedEventArgs(document, DocumentChanges.PropertyUpdated, results.Select(result => result.Field.Name), this, true);
                documentUpdateEvent.Publish(args);
            }
        }

        /// <summary>
        /// Handle configuration data being loaded.
        /// </summary>
        private void ConfigurationDataLoaded(ConfigurationDataLoadedEventArgs args)
        {
            if (args.IsDocumentClassData)
            {
                if (args.Data is DocumentClassConfiguration documentClass && !string.IsNullOrWhiteSpace(documentClass.RevisionProcesses))
                {
                    LoadProcesses(documentClass.Name, documentClass.RevisionProcesses);
                }
            }
            else
            {
                // If the data is not document class data, it is assumed to be a
                // SessionConfiguration. Any other type causes a NullReferenceException.
                foreach (var docClass in (args.Data as SessionConfiguration).DocumentClasses.Where(d => !string.IsNullOrWhiteSpace(d.RevisionProcesses)))
                {
                    LoadProcesses(docClass.Name, docClass.RevisionProcesses);
                }
            }
        }

        /// <summary>
        /// Read the Workflow data and return a list of FieldProcesss
        /// </summary>
        private IEnumerable<FieldProcess> ReadProcessesXml(string configurationXml)
        {   
            var fieldProcesses = new List<FieldProcess>();
            
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            // Character checking is off, so characters that are invalid in XML do not stop
            // parsing.
            settings.CheckCharacters = false;
            settings.IgnoreComments = true;

            using (StringReader reader = new StringReader(DataVersionFix(configurationXml)))
            using (XmlReader xreader = XmlReader.Create(reader, settings))
            {
                if (xreader.Name == RevProcElement || xreader.ReadToFollowing(RevProcElement))
                {
                    // An empty element such as <RevisionProcesses/> produces an empty list.
                    if (!xreader.IsEmptyElement)
                    {
                        // Read CONFIG
                        xreader.Read();

                        // The loop runs only while the reader sits on a Process element. Any other
                        // node, or the end of the element, ends it.
                        while (xreader.Name == "Process")
                        {
                            try
                            {
                                // A missing or non-boolean Enabled attribute throws. The catch
                                // then logs it and skips to the next Process.
                                if (Boolean.Parse(xreader.GetAttribute("Enabled")))
                                {
                                    string processType = xreader.GetAttribute("Type");

                                    // Read PROCESS
                                    FieldProcess fieldProcess = CreateFieldProcess(processType);
                                    // Moves inside the Process element so that ReadXml starts on
                                    // its first child.
                                    xreader.Read();

                                    fieldProcess.ReadXml(xreader);

                                    fieldProcesses.Add(fieldProcess);
                                    xreader.ReadEndElement(); // PROCESS
                                }
                                else
                                {
                                    // A disabled process is skipped along with all of its content.
                                    xreader.ReadToNextSibling("Process");
                                }
                            }
                            catch (Exception ex)
                            {
                                ex.HandleApplicationException();
                                // After a failure the reader moves to the next Process anywhere
                                // later in the document. If there is none, it reaches the end and
                                // the loop stops.
                                xreader.ReadToFollowing("Process");
                            }
                        }

                        // After a failed last Process the reader is already past CONFIG's end.
                        if (!xreader.EOF)
                        {
                            xreader.ReadEndElement(); // CONFIG
                        }

                    }
                }

            }

            return fieldProcesses;
        }

        /// <summary>
        /// Update the XML to fix any data version discrepancies.
        /// </summary>
        private string DataVersionFix(string configurationXml)
        {
            StringBuilder builder = new StringBuilder(configurationXml);
            // This is a plain text replacement over the whole XML. Every occurrence is changed,
            // including any inside values.
            builder.Replace("9.0.0.0", "10.1.0.0");

            return builder.ToString();
        }

        /// <summary>
        /// Creates a field process of the type specified by the type value of the process node.
        /// </summary>
        /// <param name="fieldProcessType">The type of field process to create</param>
        private FieldProcess CreateFieldProcess(string fieldProcessType)
        {
            // The match is a substring test and the checks run in order, so a type containing both
            // names becomes a lookup process. A null type throws, which the read loop catches.
            if (fieldProcessType.Contains("RealTimeLookup"))
            {
                return new FieldLookupProcess();
            }
            else if (fieldProcessType.Contains("FieldVerification"))
            {
                return new FieldVerificationProcess();
            }
            else
            {
                throw new ArgumentOutOfRangeException(nameof(fieldProcessType));
            }
        }
    }
}
