/*
 * Reads the current session's name and ID from BPManager.Instance on every access, returning the
 * ID as a string.
 */
using Obnevio.BatchProcessor;

namespace Obnevio.QuickFields.Scripting.ComponentModel
{
    internal class SessionInfo : BaseScriptObject, IQFSessionInfo
    {
        public string Name
        {
            get { return BPManager.Instance.CurrentSession.Name; }
        }

        public string Id
        {
            get { return BPManager.Instance.CurrentSession.SessionId.ToString(); }
        }
    }
}
