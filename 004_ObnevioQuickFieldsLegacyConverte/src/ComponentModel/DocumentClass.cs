/*
 * Models a document class that is published to the server through an HttpConnector and serialized
 * into a legacy XML layout. Publish creates or updates the server-side document class from the XML
 * string that GetData builds by running WriteXml. It then pushes metadata, matches local samples
 * to server samples by type and page number, deletes server samples left unmatched, and finally
 * stamps the newest version with Comment. Status picks the path: ToBeAdded ends as Added and
 * ToBeUpdated as Updated, while any other status only loads RestObject when Id is set and then
 * returns. Errors are tagged with this item through ReformatException before being rethrown.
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
using System.Globalization;
using RestDtos = Obnevio.QuickFields.Connection.Models.Rest;

namespace Obnevio.QuickFields.LegacyConverter.ComponentModel
{
    [Serializable]
    public class DocumentClass : PublishingItem
    {
        public string Description { get; set; }

        public int DocumentLength { get; set; }

        /// <summary>
        /// Written as the Default attribute of SampleImages; the constructor starts it at 1.
        /// </summary>
        public int DefaultSample { get; set; }

        /// <summary>
        /// Written as the UserFirstToken attribute of the DocumentClass element.
        /// </summary>
        public bool UseFirstToken { get; set; }

        public int Count { get; set; }

        /// <summary>
        /// Written as the RunOnStore attribute of the PostProcesses section.
        /// </summary>
        public bool RunPostProcessesOnStore { get; set; }

        /// <summary>
        /// Becomes the Enabled attribute of EndProcesses; the other three process sections are
        /// written with Enabled set to true.
        /// </summary>
        public bool UseLastPageIdentification { get; set; }

        public bool Enabled { get; set; }

        public string Filename { get; set; }


        public List<Metadata> Metadata { get; private set; }

        public List<Sample> Samples { get; private set; }

        /// <summary>
        /// WriteXml groups these by Section and writes each Properties["Properties"] entry raw, so
        /// that entry must already be XML text. A process whose Section matches none of the four
        /// names is not written.
        /// </summary>
        public List<Process> Processes { get; private set; }

        /// <summary>
        /// Raw XML appended after SampleImages inside the DocumentClass element; an empty string
        /// adds nothing.
        /// </summary>
        public string RevisionProcesses { get; set; }

        /// <summary>
        /// When non-empty, copied onto the newest server version after publishing.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Starts with empty strings and lists so WriteXml and Publish can run without null checks;
        /// Name.Equals in Publish relies on Name not being null.
        /// </summary>
        public DocumentClass() : base()
        {
            this.Description = string.Empty;
            this.Name = string.Empty;
            this.Filename = string.Empty;
            this.Metadata = new List<Metadata>();
            this.Samples = new List<Sample>();
            this.Processes = new List<Process>();
            this.RevisionProcesses = string.Empty;
            this.DefaultSample = 1;
        }

        public override void Publish(HttpConnector connector)
        {

            try
            {
                if (this.Status == PublishingStatus.ToBeAdded)
                {
                    // Creation posts the whole XML from GetData, and setting RestObject also
                    // copies the server Id into Id. Metadata is posted only afterwards because
                    // each call needs the created class.
                    RestDtos.DocumentClass documentClass = connector.PostDocumentClass(this.GetData(), this.ResolveNameConflicts);
                    this.RestObject = documentClass;
                    foreach (Metadata metadata in this.Metadata)
                    {
                        connector.PostDocumentClassMetadata(this.RestObject as RestDtos.DocumentClass, metadata);
                    }
                    this.Status = PublishingStatus.Added;
                }
                else if (this.Status == PublishingStatus.ToBeUpdated)
                {
                    // An update may start with only a stored Id; the class is fetched so that its
                    // current name can be compared.
                    if (this.RestObject == null && this.Id > 0)
                    {
                        this.RestObject = connector.GetDocumentClass(new RestDtos.DocumentClass() { Id = this.Id });
                    }
                    if (this.RestObject != null)
                    {
                        RestDtos.DocumentClass dc = this.RestObject as RestDtos.DocumentClass;
                        // The name is changed by a separate PutDocumentClass call, only when it
                        // differs, before the XML data is replaced.
                        if (!this.Name.Equals(dc.Name))
                        {
                            dc.Name = this.Name;
                            connector.PutDocumentClass(dc);
                        }
                        connector.PutDocumentClassData(this.RestObject as RestDtos.DocumentClass, this.GetData());
                        foreach (Metadata metadata in this.Metadata)
                        {
                            connector.PutDocumentClassMetadata(this.RestObject as RestDtos.DocumentClass, metadata);
                        }
                    }
                    // Status becomes Updated even when RestObject stayed null and nothing was
                    // sent.
                    this.Status = PublishingStatus.Updated;
                }
                else
                {
                    // For None, Added or Updated nothing is sent; the server object is only loaded
                    // so that a parent Session can still link this class through RestObject.
                    if (this.RestObject == null && this.Id > 0)
                    {
                        this.RestObject = connector.GetDocumentClass(new RestDtos.DocumentClass() { Id = this.Id });
                    }
                    return;
                }
                // restSamples stays null for a new class, so each sample keeps the status it
                // already has; Sample.Publish also adds every sample whose parent is Added.
                List<RestDtos.Sample> restSamples = null;
                if (this.Status == PublishingStatus.Updated)
                {
                    restSamples = new List<RestDtos.Sample>(connector.GetSamplesByDocumentClass(this.RestObject as RestDtos.DocumentClass));
                }
                foreach (Sample sample in this.Samples)
                {
                    if (restSamples != null)
                    {
                        // Samples pair by type string and page number. For example, a local Image
                        // sample on page 2 matches a server sample with ItemType "Sample Image"
                        // and PageNumber 2. The match is removed from the list so it cannot pair
                        // with a second local sample, and the local sample is updated rather than
                        // added.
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

                //foreach leftover samples delete them.
                if (restSamples != null)
                {
                    // Server samples that matched no local sample are deleted, so after an update
                    // the server holds only the types and pages of the local samples.
                    foreach (RestDtos.Sample sample in restSamples)
                    {
                        connector.DeleteDocumentClassSample(sample);
                    }
                }


                if (!string.IsNullOrEmpty(this.Comment) && this.RestObject != null)
                {
                    if (this.Status == PublishingStatus.Added || this.Status == PublishingStatus.Updated)
                    {
                        // The newest version is the one with the highest VersionNumber; First
                        // throws when the server returns no versions, and that exception goes
                        // through the catch below.
                        var version = connector.GetDocumentClassVersions(this.RestObject as RestDtos.DocumentClass).OrderByDescending(v => v.VersionNumber).First();
                        version.Comment = this.Comment;
                        connector.PutDocumentClassVersion(version);
                    }
                }

            }
            catch (Exception ex)
            {
                // The exception carries this item in Data under "PubItem" so a caller can tell
                // which item failed.
                throw ReformatException(ex);
            }
        }

        /// <summary>
        /// Writes Name, Description, DocumentLength and Count, then the four process sections, then
        /// SampleImages, then RevisionProcesses. Numbers use the invariant culture so the output
        /// does not depend on the machine's locale.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("DocumentClass");
            writer.WriteAttributeString("Enabled", this.Enabled.ToString(CultureInfo.InvariantCulture));
            Helper.WriteAttributeString(writer, "UserFirstToken", this.UseFirstToken);

            writer.WriteElementString("Name", this.Name);
            writer.WriteElementString("Description", this.Description);
            writer.WriteElementString("DocumentLength", this.DocumentLength.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Count", this.Count.ToString(CultureInfo.InvariantCulture));

            writer.WriteStartElement("Identifications");
            Helper.WriteAttributeString(writer, "Enabled", true);
            foreach (RestDtos.Process p in Processes.Where(p => p.Section == "First Page Identification"))
            {
                writer.WriteRaw(p.Properties["Properties"]);
            }
            writer.WriteEndElement(); //Identifications

            writer.WriteStartElement("ImageProcesses");
            Helper.WriteAttributeString(writer, "Enabled", true);
            foreach (RestDtos.Process p in Processes.Where(p => p.Section == "Page Processing"))
            {
                writer.WriteRaw(p.Properties["Properties"]);
            }
            writer.WriteEndElement(); //ImageProcesses

            writer.WriteStartElement("EndProcesses");
            Helper.WriteAttributeString(writer, "Enabled", this.UseLastPageIdentification);
            foreach (RestDtos.Process p in Processes.Where(p => p.Section == "Last Page Identification"))
            {
                writer.WriteRaw(p.Properties["Properties"]);
            }
            writer.WriteEndElement(); //EndProcesses

            writer.WriteStartElement("PostProcesses");
            Helper.WriteAttributeString(writer, "Enabled", true);
            Helper.WriteAttributeString(writer, "RunOnStore", this.RunPostProcessesOnStore);
            foreach (RestDtos.Process p in Processes.Where(p => p.Section == "Post-Processing"))
            {
                writer.WriteRaw(p.Properties["Properties"]);
            }
            writer.WriteEndElement(); //PostProcesses

            writer.WriteStartElement("SampleImages");
            writer.WriteAttributeString("Default", this.DefaultSample.ToString(CultureInfo.InvariantCulture));
            foreach (Sample s in this.Samples)
            {
                s.WriteXml(writer);
            }
            writer.WriteEndElement();//SampleImages
            // WriteRaw inserts the string as it is, without checking it.
            writer.WriteRaw(this.RevisionProcesses);

            writer.WriteEndElement(); //DocumentClass
        }

        /// <summary>
        /// Runs WriteXml into a string with no XML declaration; ConformanceLevel.Auto lets the
        /// writer accept the raw fragments. Disposing the writer at the end of the using block
        /// flushes it, so sb is read only after all output has reached it.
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
