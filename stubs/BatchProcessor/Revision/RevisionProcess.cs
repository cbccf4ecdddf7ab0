// Stands in for the designer's session model: RevisionProcess, a process run when a document is revised.
using System;

namespace Obnevio.QuickFields.Processes.Revision
{
    [Serializable]
    public class RevisionProcess
    {
        public string Name { get; set; }
    }
}
