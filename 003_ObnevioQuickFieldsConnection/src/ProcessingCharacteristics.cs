/*
 * Records flags that describe a processing run, plus a set of unlicensed process names.
 * CanBeParallelized is true only when page removal, conditionals, token accumulators and Bates
 * numbering are all absent; electronic documents and the identification condition do not affect
 * it.
 */
using System.Collections.Generic;

namespace Obnevio.QuickFields.Connection
{
    public sealed class ProcessingCharacteristics
    {
        public bool HasPageRemoval { get; set; }

        public bool HasConditional { get; set; }

        public bool HasTokenAccumulator { get; set; }

        public bool HasBatesNumbering { get; set; }

        public bool ProcessesElectronicDocuments { get; set; }

        public HashSet<string> UnlicensedProcesses { get; private set; }

        internal bool HasIdentificationCondition { get; set; }

        public bool CanBeParallelized
        {
            get
            {
                return !HasPageRemoval && !HasConditional && !HasTokenAccumulator && !HasBatesNumbering;
            }
        }

        public ProcessingCharacteristics()
        {
            UnlicensedProcesses = new HashSet<string>();
        }
    }
}
