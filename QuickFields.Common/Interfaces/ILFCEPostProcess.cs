using System.Xml;

namespace Obnevio.QuickFields.Interfaces
{
    /// <summary>
    /// One post-processing action of a group (assign fields, tags or a template, move, delete), read from its
    /// PostProcess element.
    /// </summary>
    public interface ILFCEPostProcess
    {
        /// <summary>Reads the action's PostProcess element and moves the reader past it.</summary>
        void ReadXml(XmlReader reader);
    }
}
