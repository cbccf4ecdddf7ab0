using System.Collections.Generic;

namespace Obnevio.QuickFields.Runtime
{
    /// <summary>
    /// The variables of one session run, raised by <see cref="BaseProcessingRuntime.VariablesUpdated"/>.
    /// </summary>
    public class RuntimeVariables
    {
        public RuntimeVariables(string contextID, IEnumerable<RuntimeVariable> variables)
        {
            ContextID = contextID;
            Variables = new List<RuntimeVariable>(variables);
        }

        /// <summary>
        /// The context id of the session the variables belong to.
        /// </summary>
        public string ContextID { get; private set; }
        public List<RuntimeVariable> Variables { get; private set; }
    }
}
