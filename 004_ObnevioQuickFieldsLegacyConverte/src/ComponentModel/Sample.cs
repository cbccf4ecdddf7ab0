/*
 * Represents one sample file of a session or document class and uploads it to the server. Publish
 * picks session or document-class endpoints by whether Parent is a Session and reads the bytes
 * from Filename. For a new sample it posts the metadata first, then the data, then a thumbnail.
 * The parent sets Status and RestObject before calling Publish, and Parent.RestObject must already
 * be set. WriteXml writes the element that the parent's XML lists for the sample, and the static
 * type-string mapping is also what parents use to match server samples.
 */
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Models.Rest;
using Obnevio.QuickFields.Connection.Utilities;
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using RestDtos = Obnevio.QuickFields.Connection.Models.Rest;

namespace Obnevio.QuickFields.LegacyConverter.ComponentModel
{
    public class Sample : PublishingItem
    {
        public enum SampleType
        {
            Image = 0,
            Text = 1,
            Location = 2,
            EDoc = 3,
            ProcessSample = 4
        }

        public string Extension { get; set; }
        public int PageNumber { get; set; }
        public string Source { get; set; }

        /// <summary>
        /// Decides which endpoints Publish uses and supplies the server object the sample is posted
        /// under.
        /// </summary>
        public PublishingItem Parent { get; private set; }

        public SampleType Type { get; private set; }

        public string Filename { get; set; }


        public Sample(PublishingItem parent, SampleType type)
            : base()
        {
            this.Parent = parent;
            this.Type = type;
            this.Name = string.Empty;
            this.Source = string.Empty;
        }

        public override void Publish(HttpConnector connector)
        {
            bool isSession = this.Parent is Session;

            // A sample is added when it is marked ToBeAdded, or when its parent was created in
            // this run whatever the sample's own status; a parent that has just been added has no
            // server samples to update.
            if (this.Status == PublishingStatus.ToBeAdded || this.Parent.Status == PublishingStatus.Added)
            {
                RestDtos.Sample lfSample = new RestDtos.Sample();
                lfSample.Extension = this.Extension;
                lfSample.ItemType = this.GetSampleTypeAsString();
                lfSample.Name = this.Name;
                lfSample.PageNumber = this.PageNumber;
                lfSample.Source = this.Source;

                if (isSession)
                {
                    // With no Filename, or with a file that does not exist, data is null: nothing
                    // is posted and RestObject stays unset, but Status still becomes Added.
                    byte[] data = this.GetData();
                    if (data != null)
                    {
                        // The metadata is posted before the data because PostSessionSampleData
                        // needs the created sample.
                        RestDtos.Sample sample = connector.PostSessionSampleWithoutData(this.Parent.RestObject as RestDtos.Session, lfSample);
                        this.RestObject = sample;
                        connector.PostSessionSampleData(sample, data);

                        // Thumbnail failures are swallowed, so a file that cannot be thumbnailed
                        // is still published with its data.
                        try
                        {
                            byte[] thumbData = this.GetThumbnailData();

                            if (thumbData != null)
                            {
                                connector.PutSessionampleThumbnailData(sample, thumbData);
                            }
                        }
                        catch
                        { }
                    }
                    
                    this.Status = PublishingStatus.Added;
                }
                else
                {
                    byte[] data = this.GetData();
                    if (data != null)
                    {

                        RestDtos.Sample sample = connector.PostDocumentClassSampleWithoutData(this.Parent.RestObject as RestDtos.DocumentClass, lfSample);
                        this.RestObject = sample;
                        connector.PostDocumentClassSampleData(sample, data);
                        try
                        {
                            byte[] thumbData = this.GetThumbnailData();

                            if (thumbData != null)
                            {
                                connector.PutDocumentClassSampleThumbnailData(sample, thumbData);
                            }
                        }
                        catch
                        { }
                    }
                   
                    this.Status = PublishingStatus.Added;
                }
            }
            else if (this.Status == PublishingStatus.ToBeUpdated)
            {
                // Updating from a stored Id alone fetches the server sample first; parents that
                // match by type and page set RestObject directly, which skips this step.
                if (this.RestObject == null && this.Id > 0)
                {
                    if (isSession)
                    {
                        this.RestObject = connector.GetSessionSample(this.Parent.RestObject as RestDtos.Session, new RestDtos.Sample() { Id = this.Id });
                    }
                    else
                    {

                        this.RestObject = connector.GetDocumentClassSample(this.Parent.RestObject as RestDtos.DocumentClass, new RestDtos.Sample() { Id = this.Id });
                    }
                }

                if (isSession)
                {
                    // Only the data and the thumbnail are replaced; the name, extension and source
                    // stored on the server stay unchanged.
                    connector.PutSessionSampleData(this.RestObject as RestDtos.Sample, this.GetData());
                    try
                    {
                        byte[] thumbData = this.GetThumbnailData();

                        if (thumbData != null)
                        {
                            connector.PutSessionampleThumbnailData(this.RestObject as RestDtos.Sample, thumbData);
                        }
                    }
                    catch
                    { }
                }
                else
                {
                    connector.PutDocumentClassSampleData(this.RestObject as RestDtos.Sample, this.GetData());
                    try
                    {
                        byte[] thumbData = this.GetThumbnailData();

                        if (thumbData != null)
                        {
                            connector.PutDocumentClassSampleThumbnailData(this.RestObject as RestDtos.Sample, thumbData);
                        }
                    }
                    catch
                    { }
                }
                this.Status = PublishingStatus.Updated;
            }
        }

        /// <summary>
        /// EDoc samples are written as SampleEDoc with Name as the text, and other types as
        /// SampleImage with "Page", the page number and Extension as the text; PageNumber also goes
        /// into the Id attribute. For example, an Image sample on page 3 with Extension ".tif"
        /// writes Page3.tif.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {

            string samName = this.Type == SampleType.EDoc ? "SampleEDoc" : "SampleImage";
            writer.WriteStartElement(samName);
            writer.WriteAttributeString("Name", this.Name);
            writer.WriteAttributeString("Type", this.GetSampleTypeAsString());
            writer.WriteAttributeString("Id", this.PageNumber.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Extension", this.Extension);

            string filename;
            if (this.Type == SampleType.EDoc)
            {
                filename = this.Name;
            }
            else
            {
                filename = string.Format("Page{0}{1}", this.PageNumber, this.Extension);
            }
            writer.WriteString(filename);
            writer.WriteEndElement();
        }

        public string GetSampleTypeAsString()
        {
            return GetSampleTypeAsString(this.Type);
        }
        /// <summary>
        /// Maps each SampleType to the server's ItemType string, and parents compare these strings
        /// to match server samples. A value outside the enum throws ArgumentException.
        /// </summary>
        internal static string GetSampleTypeAsString(SampleType sampleType)
        {
            switch (sampleType)
            {
                case Sample.SampleType.EDoc:
                    return "Sample EDoc";
                case Sample.SampleType.Image:
                    return "Sample Image";
                case Sample.SampleType.Location:
                    return "Text Locations";
                case Sample.SampleType.Text:
                    return "Sample Text";
                case Sample.SampleType.ProcessSample:
                    return "Process Sample";
                default:
                    throw new ArgumentException("Type");
            }
        }

        /// <summary>
        /// Returns the whole file, or null when Filename is empty or the file does not exist.
        /// </summary>
        private byte[] GetData()
        {
            if (string.IsNullOrEmpty(this.Filename))
            {
                return null;
            }

            if (!File.Exists(this.Filename))
            {
                return null;
            }
            return File.ReadAllBytes(this.Filename);
        }

        private byte[] GetThumbnailData()
        {
            if (string.IsNullOrEmpty(this.Filename))
            {
                return null;
            }

            if (!File.Exists(this.Filename))
            {
                return null;
            }

            // The thumbnail is generated from the same file, with 224 and 224 passed as the size
            // arguments.
            return ThumbnailHelper.GenerateThumbnail(this.Filename, 224, 224);
        }

    }
}
