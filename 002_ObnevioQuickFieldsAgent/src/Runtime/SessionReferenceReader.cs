/*
 * Turns each session reference file into a SessionReference for the session reference provider.
 * Each file and its XmlReader are passed to SessionReference.Create.
 */
using System.IO;
using System.Xml;
using Obnevio.QuickFields.Agent.ComponentModel;

namespace Obnevio.QuickFields.Agent.Runtime
{
    /// <summary>
    /// Builds a SessionReference from each session reference file.
    /// </summary>
    public class SessionReferenceReader : AgentFileEnumerator<SessionReference>
    {
        public SessionReferenceReader(FileInfo[] files)
            : base(files)
        { }

        /// <summary>
        /// Called by the AgentFileEnumerator base for each file; the result is the enumerated item.
        /// </summary>
        protected override SessionReference ReadFile(FileInfo file, XmlReader reader)
        {
            return SessionReference.Create(file, reader);
        }
    }
}
