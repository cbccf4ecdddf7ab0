/*
 * Shared base for items that publish to the server and write legacy XML. It holds the local Id,
 * Name, Status, the name-conflict flag and the server object the connector returned. Subclasses
 * pass exceptions through ReformatException before rethrowing them.
 */
using System;

using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Models.Rest;

using System.Xml;
namespace Obnevio.QuickFields.LegacyConverter.ComponentModel
{
    [Serializable]
    public abstract class PublishingItem
    {
        private RestItem restObject;


        public int Id { get; set; }

        public string Name { get; set; }

        public PublishingStatus Status { get; set; }

        public bool ResolveNameConflicts { get; set; }

        /// <summary>
        /// Assigning a non-null server object overwrites Id with its Id. Assigning null leaves Id
        /// as it is, so a later publish can fetch the object again by Id.
        /// </summary>
        public RestItem RestObject
        {
            get { return this.restObject; }
            set 
            { 
                this.restObject = value;
                if (value != null)
                {
                    this.Id = restObject.Id;
                }
            }
        }

        public abstract void Publish(HttpConnector connector);

        public abstract void WriteXml(XmlWriter writer);

        /// <summary>
        /// Stores this item under "PubItem" in the exception and in each inner exception of an
        /// AggregateException, replacing any existing entry. It returns the same exception for the
        /// caller to throw.
        /// </summary>
        protected Exception ReformatException(Exception ex)
        {
            ex.Data["PubItem"] = this;
            if (ex is AggregateException)
            {
                foreach (Exception internalEx in (ex as AggregateException).InnerExceptions)
                {
                    internalEx.Data["PubItem"] = this;
                }
            }
            return ex;
        }
    }
}
