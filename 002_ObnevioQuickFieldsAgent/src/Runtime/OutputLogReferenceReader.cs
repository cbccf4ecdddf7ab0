/*
 * Turns each session log file in its list into an OutputLogReference.
 */
using Obnevio.QuickFields.Agent.ComponentModel;
using System.Xml;
using System.IO;

namespace Obnevio.QuickFields.Agent.Runtime
{
    public class OutputLogReferenceReader : AgentFileEnumerator<OutputLogReference>
    {
        public OutputLogReferenceReader(string transferFile)
            : base(transferFile)
        { }

        public OutputLogReferenceReader(FileInfo[] results)
            : base(results)
        { }

        public OutputLogReferenceReader(string[] results)
            : base(results)
        { }

        /// <summary>
        /// Builds the reference from the FileInfo alone and ignores the XML reader, though the base
        /// class still opens the file as XML first.
        /// </summary>
        protected override OutputLogReference ReadFile(FileInfo file, XmlReader reader)
        {
            return OutputLogReference.Create(file);
        }
    }
}
