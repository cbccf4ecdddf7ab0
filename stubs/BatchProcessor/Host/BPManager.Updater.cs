// Stands in for the batch-processing designer: what the designer's add-ins use of BPManager: the open sessions
// and the session of an item, the item processor that adds and deletes session tree items, the modal dialogs.
// There is no session tree window here.
using System.Collections.Generic;
using System.Windows.Forms;

namespace Obnevio.BatchProcessor
{
    public partial class BPManager
    {
        /// <summary>
        /// The open sessions.
        /// </summary>
        public List<ISession> Sessions { get; } = new List<ISession>();

        public ItemProcessor ItemProcessor { get; } = new ItemProcessor();

        /// <summary>
        /// The session tree window; none here.
        /// </summary>
        public SessionTreeViewer SessionTreeViewer { get; set; }

        /// <summary>
        /// Whether a session is being opened.
        /// </summary>
        public bool OpeningSession { get; set; }

        public string ApplicationName
        {
            get { return Application.Name; }
        }

        /// <summary>
        /// The open session that holds the item (a document class or a document), or null.
        /// </summary>
        public ISession FindSession(ISessionItem item)
        {
            foreach (ISession session in Sessions)
            {
                if (session is BPSession bpSession && bpSession.Contains(item))
                {
                    return session;
                }
            }
            return null;
        }

        public DialogResult ShowDialog(Form dialog, IWin32Window owner)
        {
            return dialog.ShowDialog(owner);
        }
    }
}
