namespace Obnevio.QuickFields.BriviZo.UI
{
    using System;
    using System.Windows.Forms;

    using Obnevio.QuickFields.RepositoryAccess;
    using Obnevio.QuickFields.BriviZo.Properties;

    public partial class LfFolderBrowserDialog : Form
    {
        private string helpTopic = "Browse Folders";

        public LfFolderBrowserDialog()
        {
            this.InitializeComponent();
            // OK stays disabled until the tree reports a selected BrowsableTreeNode, so the dialog
            // cannot be accepted with nothing chosen.
            this.uxOK.Enabled = false;
        }

        /// <summary>
        /// Gets or sets the help topic to display if the user clicks Help or presses F1.
        /// </summary>
        /// <value>
        /// The name of the help topic according to the application's help system
        /// (For example, the topic for the help page located at
        /// http://localhost/helppage/help_UI/CreateDocumentDialog.htm has the name: "Create Document")
        /// </value>
        public string HelpTopic
        {
            get { return this.helpTopic; }
            set { this.helpTopic = value; }
        }

        public int SelectedEntryId
        {
            get
            {
                // Assumes the selected node is a BrowsableTreeNode; the cast throws otherwise.
                // Read it only after the dialog returns OK.
                return ((BrowsableTreeNode)this.uxFolderTree.SelectedNode).EntryId;
            }
        }

        public string SelectedEntryPath
        {
            get
            {
                return ((BrowsableTreeNode)this.uxFolderTree.SelectedNode).EntryPath;
            }
        }

        public string InstructionText
        {
            get
            {
                return this.uxDescriptionLabel.Text;
            }

            set
            {
                this.uxDescriptionLabel.Text = value;
            }
        }

        /// <summary>
        /// Configures the dialog box.
        /// </summary>
        /// <param name="connection">The Brivizo.</param>
        /// <param name="initialPath">An optional parameter that specifies the path to the initial selected folder. If no path is provided, it will proceed with the default folder path.</param>
        /// <param name="foldersOnly">An optional parameter that specifies the user being limited to selecting folders only. It defaults to <c>true</c>, in which case this dialog box can only be used to select folders.</param> 
        /// <param name="startingEntryId">An optional parameter that specifies the entry ID of the starting folder. If not provided, defaults to 1.</param>
        public void ConfigureDialog(global::Obnevio.QuickFields.RepositoryAccess.BriviZo connection, string initialPath = null, bool foldersOnly = true, Int32 startingEntryId = 1)
        {
            this.uxFolderTree.ShowDocuments = !foldersOnly;
            // With foldersOnly false, this replaces the title and label, so an InstructionText set
            // before this call is lost.
            if (!foldersOnly)
            {
                this.Text = Resources.EntryBrowser_Title;
                this.uxDescriptionLabel.Text = Resources.EntryBrowser_SelectAObnevioEntry;
            }


            this.uxFolderTree.AddRootNode(connection, startingEntryId, initialPath);
        }

        private void HandleFolderItemSelected(object sender, TreeViewEventArgs e)
        {
            var selectedNode = e.Node as BrowsableTreeNode;
            // Any other node type disables OK again, which keeps the casts in SelectedEntryId and
            // SelectedEntryPath valid.
            this.uxOK.Enabled = selectedNode != null;
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // Marking the request handled keeps the base class from passing it on to the parent
            // control.
            hevent.Handled = true;
            this.ShowHelp(false);
            base.OnHelpRequested(hevent);
        }

        private void HandleHelpClicked(object sender, EventArgs e)
        {
            this.ShowHelp(true);
        }

        private void ShowHelp(bool fromButton)
        {
          
        }

        /// <summary>
        /// Only triggers when uxFolderTree.ShowDocuments is true.
        /// Double clicking on a document will close the dialogue box.
        /// This functionality is for the Entry Browser dialogue box only.
        /// </summary>
        private void uxFolderTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Only a document closes the dialog; double-clicking a folder keeps the tree's default
            // expand or collapse.
            if (this.uxFolderTree != null && this.uxFolderTree.ShowDocuments &&
                this.uxFolderTree.SelectedNode is BrowsableTreeNode && ((BrowsableTreeNode)this.uxFolderTree.SelectedNode).IsNotFolder)
            {
                // Returns OK as the OK button does, so callers read the selected entry the same
                // way.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }
    }
}
