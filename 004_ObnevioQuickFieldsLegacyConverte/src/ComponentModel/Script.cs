/*
 * Represents a script attached to a session and publishes it through the session script endpoints.
 * Data holds compressed content that Helper.DecompressScriptData expands using RawSize before each
 * upload. The metadata is posted before the content, because the content call needs the created
 * script. Parent.RestObject must already hold the server session before Publish runs.
 */
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Models.Rest;
using SessionClient;
using System.IO;
using System.Xml;
using RestDtos = Obnevio.QuickFields.Connection.Models.Rest;


namespace Obnevio.QuickFields.LegacyConverter.ComponentModel
{
    public class Script : PublishingItem
    {
        public PublishingItem Parent { get; private set; }

        public string Data { get; set; }

        public int CompressedSize { get; set; }

        public bool Enabled { get; set; }

        public string Path { get; set; }

        public int RawSize { get; set; }

        public Script(PublishingItem parent)
            : base()
        {
            this.Parent = parent;
            this.Name = string.Empty;
        }

        public override void Publish(HttpConnector connector)
        {
            // Unlike Sample, a new script is posted only when the parent session was created in
            // this same run. A ToBeAdded script under an updated session is not sent and keeps its
            // status.
            if (this.Status == PublishingStatus.ToBeAdded && this.Parent.Status == PublishingStatus.Added)
            {
                RestDtos.Script script = new RestDtos.Script();
                script.CompressedSize = this.CompressedSize;
                script.Enabled = this.Enabled;
                script.Path = this.Path;
                script.RawSize = this.RawSize;
                RestDtos.Script createsScript = connector.PostSessionScriptWithoutData(this.Parent.RestObject as RestDtos.Session, script);
                this.RestObject = createsScript;
                connector.PostSessionScriptData(createsScript, Helper.DecompressScriptData(this.Data, this.RawSize));

                this.Status = PublishingStatus.Added;
            }
            else if (this.Status == PublishingStatus.ToBeUpdated)
            {
                // When only an Id is stored, the script is fetched first; the cast throws if the
                // parent's server object is not a Session.
                if (this.RestObject == null && this.Id > 0)
                {
                    this.RestObject = connector.GetSessionScript((RestDtos.Session)this.Parent.RestObject, new RestDtos.Script() { Id = this.Id });
                }
                connector.PutSessionScriptData(this.RestObject as RestDtos.Script, Helper.DecompressScriptData(this.Data, this.RawSize));

                this.Status = PublishingStatus.Updated;
            }
        }

        public override void WriteXml(XmlWriter writer)
        {
        }
    }
}
