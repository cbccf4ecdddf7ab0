// Stands in for the batch-processing engine's object model: an item that writes itself as published XML.
using System.Xml;

namespace Obnevio.BatchProcessor.ComponentModel
{
    public interface IBPPublisher
    {
        /// <param name="options">Publish options; null for the whole item.</param>
        void Publish(XmlWriter writer, object options);
    }
}
