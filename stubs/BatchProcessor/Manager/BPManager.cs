// Stands in for the batch-processing engine's object model: the engine manager (Obnevio.BatchProcessor.BPManager),
// the one object the engine's parts reach the current session, its processor and the message views through.
using System.Windows.Forms;
using Obnevio.BatchProcessor.ComponentModel;

namespace Obnevio.BatchProcessor
{
    public partial class BPManager
    {
        private static readonly BPApplication application = new BPApplication();
        private static BPManager instance;

        /// <summary>
        /// The running program (its silent flag).
        /// </summary>
        public static BPApplication Application
        {
            get { return application; }
        }

        public static BPManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new BPManager();
                return instance;
            }
        }

        private readonly SessionProcessor sessionProcessor = new SessionProcessor();

        /// <summary>
        /// The message view of the program; null when it has none.
        /// </summary>
        public OutputMessageLog OutputViewer { get; set; }

        /// <summary>
        /// The results of the process run going on; null outside a run.
        /// </summary>
        public OutputMessageLog ProcessResults { get; set; }

        /// <summary>
        /// The session open in the program; null when none is open.
        /// </summary>
        public BPSession CurrentSession { get; set; }

        public SessionProcessor SessionProcessor
        {
            get { return sessionProcessor; }
        }

        public static void ShowErrorBox(string error)
        {
            ShowMessageBox(error, Application.Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowMessageBox(string message)
        {
            ShowMessageBox(message, Application.Name);
        }

        public static void ShowMessageBox(string message, string title)
        {
            ShowMessageBox(message, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Shows a message box; a silent program shows none and writes the message to its message view instead.
        /// </summary>
        public static DialogResult ShowMessageBox(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (Application.IsSilent)
            {
                if (Instance.OutputViewer != null)
                    Instance.OutputViewer.AddMessage(new OutputMessage(message, icon == MessageBoxIcon.Error ? OutputMessageType.Error : OutputMessageType.Information));
                return DialogResult.None;
            }
            return MessageBox.Show(message, title, buttons, icon);
        }
    }
}
