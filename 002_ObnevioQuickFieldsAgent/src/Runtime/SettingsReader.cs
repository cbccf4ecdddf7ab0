/*
 * Yields a Settings for each listed file from Settings.Create, which is given neither the file nor
 * the XML reader.
 */
using System.IO;
using System.Xml;

namespace Obnevio.QuickFields.Agent.Runtime
{
    public class SettingsReader : AgentFileEnumerator<Settings>
    {
        public SettingsReader(FileInfo[] results)
            : base(results)
        { }

        public SettingsReader(string[] results)
            : base(results)
        { }

        protected override Settings ReadFile(FileInfo file, XmlReader reader)
        {
            return Settings.Create();
        }
    }
}
