using System;
using System.Collections.Generic;
using System.IO;
using Obnevio.QuickFields.Agent.ComponentModel;

namespace Obnevio.QuickFields.Agent.Runtime
{
    /// <summary>
    /// Reads the session references stored as SessionReferences\*.xml in the agent's program files
    /// directory.
    /// </summary>
    public class SessionReferenceProvider : AgentDirectoryReaderBase<SessionReference>
    {
        public SessionReferenceProvider()
            : base(SessionReference.Directory, SessionReference.FileFilter)
        {
        }

        public override IItemReader CreateReader()
        {
            return new SessionReferenceReader(Files);
        }

        protected override IEnumerator<SessionReference> CreateEnumerator(FileInfo[] files)
        {
            return new SessionReferenceReader(files);
        }

        /// <summary>
        /// Returns the stored session reference with this name (ignoring case), or null when there
        /// is none.
        /// </summary>
        public static SessionReference GetReference(string referenceName)
        {
            foreach (SessionReference reference in new SessionReferenceProvider())
            {
                if (reference != null && string.Equals(reference.Name, referenceName, StringComparison.OrdinalIgnoreCase))
                {
                    return reference;
                }
            }
            return null;
        }
    }
}
