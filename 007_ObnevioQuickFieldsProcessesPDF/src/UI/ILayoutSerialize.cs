using System.Xml;

namespace Obnevio.QuickFields.Processes.PDF.UI
{
    /// <summary>
    /// All serializable control should have layout save/load
    /// </summary>
    public interface ILayoutSerialize
    {
        /// <summary>
        /// Save user specific layout of the control.
        /// </summary>
        void SaveLayout(XmlWriter writer);

        /// <summary>
        /// Load user specific layout of the control.
        /// </summary>
        void LoadLayout(XmlReader reader);
    }
}
