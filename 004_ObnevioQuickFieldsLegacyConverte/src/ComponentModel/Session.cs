/*
 * Models a session and drives the publishing of everything under it. Publish creates or updates
 * the server session from the XML that GetData builds. When the session was added or updated, it
 * publishes the samples, matched to server samples by type and page, and the scripts, and on
 * update it clears the session's document-class links. Each document class is then published and
 * linked again. Failures of single document classes and of the version comment are collected and
 * thrown together at the end as one flattened AggregateException, while any other failure ends
 * Publish at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using SessionClient;
using System.IO;

using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Models.Rest;
using RestDtos = Obnevio.QuickFields.Connection.Models.Rest;

namespace Obnevio.QuickFields.LegacyConverter.ComponentModel
{
    [Serializable]
    public class Session : PublishingItem
    {
        public string Description { get; set; }

        public string Guid { get; set; }

        /// <summary>
        /// Listed in the session XML by name and relative path; Publish publishes and links each
        /// one.
        /// </summary>
        public List<DocumentClass> DocumentClasses { get; private set; }

        public List<Sample> Samples { get; private set; }

        public List<Script> Scripts { get; private set; }

        public List<Metadata> Metadata { get; private set; }

        public List<Process> Processes { get; private set; }

        public string Comment { get; set; }

        /// <summary>
        /// Raw XML written at the end of the Session element when it is non-empty.
        /// </summary>
        public string ScriptingMetadata { get; set; }

        public Session() : base()
        {
            this.DocumentClasses = new List<DocumentClass>();
            this.Samples = new List<Sample>();
            this.Scripts = new List<Script>();
            this.Metadata = new List<Metadata>();
            this.Processes = new List<Process>();
            this.Guid = string.Empty;
            this.Description = string.Empty;
            this.Name = string.Empty;
            this.ScriptingMetadata = string.Empty;

        }

        public override void Publish(HttpConnector connector)
        {

            // Collects failures that must not stop the remaining document classes from being
            // published.
            var exceptions = new List<Exception>();

            try
            {
                if (this.Status == PublishingStatus.ToBeAdded)
                {
                    RestDtos.Session session = connector.PostSession(this.GetData(), this.ResolveNameConflicts);
                    this.RestObject = session;
                    foreach (Metadata metadata in this.Metadata)
                    {
                        connector.PostSessionMetadata(this.RestObject as RestDtos.Session, metadata);
                    }
                    this.Status = PublishingStatus.Added;
                }
                else if (this.Status == PublishingStatus.ToBeUpdated)
                {
                    if (this.RestObject == null && this.Id > 0)
                    {
                        this.RestObject = connector.GetSession(new RestDtos.Session() { Id = this.Id });
                    }
                    if (this.RestObject != null)
                    {
                        RestDtos.Session session = this.RestObject as RestDtos.Session;
                        // Name and Description are sent with PutSession only when either one
                        // differs; Equals needs both local values to be non-null, which the
                        // constructor ensures.
                        if (!this.Name.Equals(session.Name) || !this.Description.Equals(session.Description))
                        {
                            session.Name = this.Name;
                            session.Description = this.Description;
                            connector.PutSession(session);
                        }
                        connector.PutSessionData(this.RestObject as RestDtos.Session, this.GetData());
                        foreach (Metadata metadata in this.Metadata)
                        {
                            connector.PutSessionMetadata(this.RestObject as RestDtos.Session, metadata);
                        }

                    }
                    this.Status = PublishingStatus.Updated;
                }

                // Samples, scripts and link clearing run only after the session itself was sent;
                // for other statuses this block is skipped.
                if (this.Status == PublishingStatus.Added || this.Status == PublishingStatus.Updated)
                {
                    List<RestDtos.Sample> restSamples = null;
                    if (this.Status == PublishingStatus.Updated)
                    {
                        // Fetched only on update. A new session has no server samples, and all of
                        // its samples are added because Sample.Publish checks whether the parent
                        // is Added.
                        restSamples = new List<RestDtos.Sample>(connector.GetSamplesBySession(this.RestObject as RestDtos.Session));
                    }
                    foreach (Sample sample in this.Samples)
                    {
                        if (restSamples != null)
                        {
                            // Samples pair by type string and page number; for example, a local
                            // Text sample on page 1 pairs with the server's "Sample Text" entry
                            // for page 1. Server samples left without a match are not deleted
                            // here.
                            RestDtos.Sample restSample = restSamples.FirstOrDefault(s => s.ItemType == Sample.GetSampleTypeAsString(sample.Type) && s.PageNumber == sample.PageNumber);

                            if (restSample != null)
                            {
                                sample.Status = PublishingStatus.ToBeUpdated;
                                sample.RestObject = restSample;
                                restSamples.Remove(restSample);
                            }
                            else
                            {
                                sample.Status = PublishingStatus.ToBeAdded;

                            }
                        }

                        sample.Publish(connector);
                    }

                    foreach (Script script in this.Scripts)
                    {
                        script.Publish(connector);
                    }

                    if (this.Status == PublishingStatus.Updated)
                    {
                        // All links are removed before the loop below adds one back for each
                        // document class that has a server object, so a class dropped from the
                        // list loses its link.
                        connector.DeleteSessionDocumentClassLinks(this.RestObject as RestDtos.Session);
                    }

                }

                // Runs whatever the session status is; each class takes the session's
                // ResolveNameConflicts setting before it is published.
                foreach (DocumentClass documentClass in this.DocumentClasses)
                {
                    try
                    {
                        documentClass.ResolveNameConflicts = this.ResolveNameConflicts;
                        documentClass.Publish(connector);
                        if (this.Status == PublishingStatus.Added || this.Status == PublishingStatus.Updated)
                        {
                            // A class with no RestObject, such as one with status None and no Id,
                            // is published but not linked.
                            if (documentClass.RestObject != null)
                            {
                                try
                                {
                                    connector.PutDocumentClassLink(this.RestObject as RestDtos.Session, documentClass.RestObject as RestDtos.DocumentClass);
                                }
                                catch (Exception ex)
                                {
                                    // Tagged with the session rather than the class, so the
                                    // failure points at the link step.
                                    throw this.ReformatException(ex);
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // Collecting the failure here lets the next document class still be
                        // published.
                        exceptions.Add(ex);
                    }
                }

                if (!string.IsNullOrEmpty(this.Comment) && this.RestObject != null)
                {
                    if (this.Status == PublishingStatus.Added || this.Status == PublishingStatus.Updated)
                    {
                        try
                        {
                            // The version with the highest VersionNumber counts as the newest.
                            // First throws on an empty list, and that exception is collected
                            // instead of thrown.
                            var version = connector.GetSessionVersions(this.RestObject as RestDtos.Session).OrderByDescending(v => v.VersionNumber).First();
                            version.Comment = this.Comment;
                            connector.PutSessionVersion(version);
                        }
                        catch (Exception ex)
                        {
                            exceptions.Add(ReformatException(ex));
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // Failures outside the collected steps, such as creating the session or publishing
                // a sample, end Publish immediately and drop anything collected so far.
                throw this.ReformatException(ex);
            }

            // Nested AggregateExceptions are flattened one level. For example, one class failure
            // plus an AggregateException holding two errors gives an AggregateException of three.
            if (exceptions.Count > 0)
            {
                List<Exception> outEx = new List<Exception>();
                foreach (Exception ex in exceptions)
                {
                    if (ex is AggregateException)
                    {
                        foreach (Exception inEx in (ex as AggregateException).InnerExceptions)
                        {
                            outEx.Add(inEx);
                        }
                    }
                    else
                    {
                        outEx.Add(ex);
                    }
                }
                throw new AggregateException(outEx);
            }

        }

        /// <summary>
        /// PreProcesses holds every sample except ProcessSample ones, then the raw Properties of
        /// each process. Each document class is referenced by its name and the relative path
        /// Name/Name.xml, built with the platform's path separator.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Session");
            writer.WriteElementString("Name", this.Name);
            writer.WriteElementString("Description", this.Description);
            writer.WriteElementString("SessionId", this.Guid);

            writer.WriteStartElement("PreProcesses");
            Helper.WriteAttributeString(writer, "Enabled", true);
            foreach (Sample s in this.Samples)
            {
                if (s.Type != Sample.SampleType.ProcessSample)
                {
                    s.WriteXml(writer);
                }
            }
            foreach (RestDtos.Process p in this.Processes)
            {
                writer.WriteRaw(p.Properties["Properties"]);
            }
            writer.WriteEndElement(); //preprocesses


            writer.WriteStartElement("DocumentClasses");
            foreach (DocumentClass dc in this.DocumentClasses)
            {
                writer.WriteStartElement("DocumentClass");
                writer.WriteAttributeString("Name", dc.Name);
                writer.WriteString(System.IO.Path.Combine(dc.Name, dc.Name + ".xml"));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            if (!string.IsNullOrEmpty(this.ScriptingMetadata))
            {
                writer.WriteRaw(this.ScriptingMetadata);
            }

            writer.WriteEndElement();  //for session
        }


        /// <summary>
        /// Uses the same settings as DocumentClass.GetData: no declaration, Auto conformance so raw
        /// fragments are accepted, and the writer is disposed before sb is read so all output is
        /// flushed.
        /// </summary>
        private string GetData()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = Encoding.UTF8;
            settings.OmitXmlDeclaration = true;
            settings.ConformanceLevel = ConformanceLevel.Auto;
            StringBuilder sb = new StringBuilder();

            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                this.WriteXml(writer);
            }

            return sb.ToString();
        }
    }
}
