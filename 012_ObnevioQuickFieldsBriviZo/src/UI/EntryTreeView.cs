/*
 * Shows repository folders, and optionally documents, as a tree whose levels are fetched only when
 * they are needed. AddRootNode stores the connection, builds the root BrowsableTreeNode and lists
 * its children through EnumerateChildren. It can then walk an initial path, loading each matching
 * level on the way. Any child that has children of its own gets a placeholder node, and
 * OnBeforeExpand swaps that placeholder for the real listing the first time the node opens. After
 * every expand or collapse the node's icon is picked again from the image list built in the
 * constructor. AddRootNode must run before any node is expanded, because EnumerateChildren reads
 * the connection it stores.
 */
using Obnevio.QuickFields.RepositoryAccess;
using Obnevio.RepositoryAccess;
using Obnevio.UI;
using Obnevio.QuickFields.BriviZo.Properties;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Obnevio.QuickFields.BriviZo.UI
{
    using System;
    using System.ComponentModel;
    using System.Drawing;

    public class EntryTreeView : TreeView
    {
        /// <summary>
        /// Matches the Windows erase-background message; WndProc blanks it so the base control
        /// never erases the background before painting.
        /// </summary>
        public const int EraseBackground = 0x0014;

        /// <summary>
        /// Connection to the Repository
        /// </summary>
        private RepositoryAccess.BriviZo connection;
        /// <summary>
        /// The ID of the node where browsing is going to start.
        /// </summary>
        private int startingEntryId;
        /// <summary>
        /// Determines if documents should be shown in the tree.
        /// </summary>
        private bool showDocuments;

        /// <summary>
        /// Represents whether or not to automatically extend the children of a node until no more children exist.
        /// </summary>
        private bool autoDetectChildren = true;
        /// <summary>
        /// Its image keys are the BrowsableTreeNode key constants, and InitializeComponent adds it
        /// to the components container, so Dispose releases it along with the control.
        /// </summary>
        private ImageList imageList = new ImageList();
        /// <summary>
        /// The placeholder node shown under a node until its children are loaded.
        /// </summary>
        private static TreeNode PlaceHolder = new TreeNode(Resources.LoadingDotDotDot);

        /// <summary>
        /// Container that holds all components in the <see cref="EntryTreeView"/>
        /// </summary>
        private IContainer components;

        /// <summary>
        /// InitializeComponent has to run first, since it creates the container that owns the image
        /// list; the images are loaded afterwards.
        /// </summary>
        public EntryTreeView()
        {
            InitializeComponent();
            // Keeps the selected node highlighted while the tree does not have focus, for example
            // after AddRootNode selects a path.
            HideSelection = false;
            DoubleBuffered = true;
            // The image list is assigned before any node exists, so the keys set by
            // BrowsableTreeNode.SetImage resolve at once.
            IntializeImageList();
            // Default used only until AddRootNode replaces it.
            startingEntryId = 1;
        }

        /// <summary>
        /// The <see cref="EntryTreeView"/>'s starting entry ID
        /// </summary>
        [Browsable(false)]
        public int StartingEntryId
        {
            get
            {
                return startingEntryId;
            }
        }
        /// <summary>
        /// Gets the connection to the repository
        /// </summary>
        [Browsable(false)]
        public RepositoryAccess.BriviZo Connection
        {
            get
            {
                return connection;
            }
        }
        /// <summary>
        /// Determines if all children should be extended below the current node.
        /// </summary>
        [Browsable(false), DefaultValue(true)]      
        public bool AutoDetectChildren
        {
            get
            {
                return autoDetectChildren;
            }
            set
            {
                autoDetectChildren = value;
            }
        }
        /// <summary>
        /// Determines if documents should be shown in this browsing tree view
        /// </summary>
        [Browsable(false), DefaultValue(false)]
        public bool ShowDocuments
        {
            get
            {
                return showDocuments;
            }
            set
            {
                showDocuments = value;
            }
        }

        /// <summary>
        /// Adds the root node of the repository based on the user permissions
        /// </summary>
        /// <param name="connection">Connection to the repository</param>
        /// <param name="startingEntry">Entry ID where to start browsing</param>
        /// <param name="initialPath">Path indicating where to automatically expand the tree as it is builid</param>
        /// <exception cref="ArgumentNullException">Parameter <paramref name="connection"/> is null (Nothing in Visual Basic).</exception>
        public void AddRootNode(RepositoryAccess.BriviZo connection, int startingEntry, string initialPath)
        {
            // Checked before anything is stored, so a failed call leaves the previous connection
            // and starting entry in place.
            if (connection is null)
            {
                throw new ArgumentNullException(nameof(connection));
            }
            this.connection = connection;
            startingEntryId = startingEntry;

            // Used only to classify the root; GetEntryType maps a shortcut to the plain Shortcut
            // type and any unknown type to Document.
            EntryInfo entryProperties = Entry.GetEntryInfo(startingEntry, connection.ISession);
            BrowsableTreeNode rootNode = new BrowsableTreeNode
            {
                EntryType = GetEntryType(entryProperties),
                EntryId = startingEntry,
                Text = ((Session)this.connection).Repository.Name
            };
            // Set after EntryType because each setter calls SetImage, which reads both values. Of
            // the three shortcut types, GetEntryType can only produce Shortcut here.
            rootNode.IsShortcut = (rootNode.EntryType == LFEntryType.Shortcut || rootNode.EntryType == LFEntryType.DocumentShortcut || rootNode.EntryType == LFEntryType.FolderShortcut);
            // The children are listed before the root joins the tree, so expanding it finds real
            // children and no placeholder.
            EnumerateChildren(rootNode);
            Nodes.Add(rootNode);
            // Expanding raises OnBeforeExpand; a document or shortcut root is cancelled there and
            // stays collapsed.
            rootNode.Expand();

            // Example: "\Projects\Invoices" splits into "", "Projects" and "Invoices". The empty
            // segment is skipped, and each other segment is matched case-insensitively against the
            // Text of the current node's children.
            if (!string.IsNullOrEmpty(initialPath) && initialPath != @"\")
            {
                string[] pathArray = initialPath.Split('\\');

                TreeNode tn = rootNode;
                for (int i = 0; i < pathArray.Length; i++)
                {
                    string pathEntry = pathArray[i];
                    // Empty segments, from leading, trailing or doubled separators, do not move
                    // the walk.
                    if (pathEntry != @"\" && !string.IsNullOrEmpty(pathEntry))
                    {

                        // When no child matches, tn stays where it is, and the next segment is
                        // looked up among the same children.
                        foreach (TreeNode tn2 in tn.Nodes)
                        {
                            if (string.Equals(tn2.Text, pathEntry, StringComparison.OrdinalIgnoreCase))
                            {
                                tn = tn2;
                                // A document or shortcut match ends the search at this level.
                                // Later segments then search its empty child list, so the walk
                                // stops there.
                                if (!((BrowsableTreeNode)tn).IsExpandable)
                                {
                                    break;
                                }
                                // Loads the real children in place of the placeholder so the next
                                // segment can match; the node itself is not expanded here.
                                EnumerateChildren((BrowsableTreeNode)tn);
                                break;
                            }
                        }
                    }
                }
                if (tn is object)
                {
                    // The deepest matched node is selected and expanded. EnsureVisible opens its
                    // ancestors and scrolls to it.
                    SelectedNode = tn;
                    tn.Expand();
                    tn.EnsureVisible();
                }
            }
            else
            {
                // Without a usable path, the root is selected.
                SelectedNode = rootNode;
            }


        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            BrowsableTreeNode entryNode = (BrowsableTreeNode)e.Node;
            // Documents and all shortcut kinds never expand, even if they hold child nodes.
            if (!entryNode.IsExpandable)
            {
                e.Cancel = true;
                return;
            }
            // A single child whose text equals the placeholder's marks a level that has not been
            // loaded yet.
            if (entryNode.Nodes.Count == 1 && entryNode.Nodes[0].Text == PlaceHolder.Text)
            {
                entryNode.Nodes.Clear();

                // save the current selection
                var prevSelection = SelectedNode;

                // EnumerateChildren clears the node again and adds the real children inside
                // BeginUpdate/EndUpdate.
                EnumerateChildren(entryNode);
                // This nested Expand raises OnBeforeExpand again. The placeholder is gone by then,
                // so the listing is not loaded a second time.
                entryNode.Expand();

                // restore the selection, which could have been changed by 'EnumerateChildren'
                if (prevSelection == entryNode)
                {
                    SelectedNode = prevSelection;
                }
            }
            base.OnBeforeExpand(e);
        }
        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            // SetImage reads IsExpanded, so it must run after the state has changed, which is why
            // both handlers call it after the base.
            base.OnAfterExpand(e);
            ((BrowsableTreeNode)e.Node).SetImage();
        }
        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            base.OnAfterCollapse(e);
            ((BrowsableTreeNode)e.Node).SetImage();
        }
        [DebuggerStepThrough]
        protected override void WndProc(ref Message m)
        {
            // Zeroing the message number makes the base window procedure treat it as no message.
            if (m.Msg == EraseBackground)
            {
                m.Msg = 0;
            }
            base.WndProc(ref m);
        }

        protected override void Dispose(bool disposing)
        {
            // With a non-short-circuit '&' both operands are evaluated; components is released
            // only when disposing is true.
            if (components != null & disposing)
            {
                components.Dispose();
                components = null;
            }
            base.Dispose(disposing);
        }



        /// <summary>
        /// Returns a copy of the placeholder shown under a node until its children are loaded
        /// </summary>
        private static TreeNode ClonePlaceholder()
        {
            // Returns a fresh node each time, because one TreeNode instance can belong to only one
            // Nodes collection; the static PlaceHolder serves only as the text to compare against.
            return new TreeNode(PlaceHolder.Text);
        }

        /// <summary>
        /// List the children of the selected entry node. Only folders and series are counted as children.
        /// This is so the user can't select a document when they shouldn't.
        /// </summary>
        /// <param name="entryNode">The parent of the children being listed.</param>
        private void EnumerateChildren(BrowsableTreeNode entryNode)
        {
            // This call sits outside the try, so its exceptions reach the caller instead of the
            // message box.
            EntryInfo entryProperties = Entry.GetEntryInfo(entryNode.EntryId, connection.ISession);
            FolderInfo folderProperties = null;
            EntryListingBase entryList = null;
            EntryListingSettings listingSettings = new EntryListingSettings();
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // A folder or series lists its own contents; any other entry lists the contents of
                // its parent folder.
                if (entryNode.EntryType == LFEntryType.Folder || entryNode.EntryType == LFEntryType.Series)
                {
                    folderProperties = Folder.GetFolderInfo(entryNode.EntryId, connection.ISession);
                }
                else
                {
                    folderProperties = Folder.GetFolderInfo(entryProperties.ParentId, connection.ISession);
                }
                // Every column read below through GetDatum or GetDatumAsString has to be requested
                // here.
                listingSettings.AddColumn(SystemColumn.CreationTime);
                listingSettings.AddColumn(SystemColumn.EntryId);
                listingSettings.AddColumn(SystemColumn.Name);
                listingSettings.AddColumn(SystemColumn.Flags);
                listingSettings.AddColumn(SystemColumn.ShortcutTargetId);
                listingSettings.AddColumn(SystemColumn.NumChildren);
                listingSettings.AddColumn(SystemColumn.EntryType);
                listingSettings.AddColumn(SystemColumn.ParentFullPath);
                listingSettings.IncludeShortcuts = true;

                // Without documents only folders are listed. Shortcuts are still included and are
                // classified below by their target type.
                if (ShowDocuments)
                {
                    listingSettings.EntryFilter = EntryTypeFilter.Any;
                }
                else
                {
                    listingSettings.EntryFilter = EntryTypeFilter.FoldersOnly;
                }
                entryList = folderProperties.OpenFolderListing(listingSettings, 100);
                string repositoryName = ((Session)Connection).Repository.Name;
                // Paired with EndUpdate in the finally block, so repainting resumes even after an
                // error.
                BeginUpdate();
                entryNode.Nodes.Clear();
                // Rows are numbered from 1, so the loop runs from 1 through RowCount inclusive.
                for (int i = 1; i <= entryList.RowCount; i++)
                {
                    var newNode = new BrowsableTreeNode();
                    try
                    {
                        LFEntryFlag flags = (LFEntryFlag)entryList.GetDatum(i, SystemColumn.Flags);
                        LFEntryType entryType = (LFEntryType)entryList.GetDatum(i, SystemColumn.EntryType);
                        newNode.EntryId = (int)entryList.GetDatum(i, SystemColumn.EntryId);
                        string folderPath = entryList.GetDatumAsString(i, SystemColumn.ParentFullPath);
                        EntryInfo entryProperty;
                        try
                        {
                            // The EntryInfo is needed below to read a shortcut's target type. When
                            // this call fails, the row is skipped and its node is never added.
                            entryProperty = Entry.GetEntryInfo(newNode.EntryId, connection.ISession);
                        } // If the user doesn't have permissions to access the node, continue to the next entry
                        catch
                        {
                            continue;
                        }

                        // The tooltip shows the creation time as formatted text.
                        newNode.ToolTipText = entryList.GetDatumAsString(i, SystemColumn.CreationTime);
                        newNode.Text = entryList.GetDatumAsString(i, SystemColumn.Name);
                        // Example: repository "Repo", parent "\Projects" and name "Invoices" give
                        // "Repo\Projects\Invoices"; an entry at the root gives "Repo\Invoices".
                        if (string.IsNullOrEmpty(folderPath) || folderPath == @"\")
                        {
                            folderPath = $"{repositoryName}";
                        }
                        else
                        {
                            folderPath = $"{repositoryName}{folderPath}";
                        }
                        newNode.EntryPath = Path.Combine(folderPath, newNode.Text);

                        // Shortcuts take their displayed type from their target: documents and
                        // folders-or-series each get their own shortcut type, and any other target
                        // stays a plain Shortcut.
                        if (entryType == LFEntryType.Shortcut)
                        {
                            switch (((ShortcutInfo)entryProperty).TargetType)
                            {
                                case EntryType.Document:
                                    newNode.EntryType = LFEntryType.DocumentShortcut;
                                    break;
                                case EntryType.Folder:
                                case EntryType.Series:
                                    newNode.EntryType = LFEntryType.FolderShortcut;
                                    break;
                                default:
                                    newNode.EntryType = LFEntryType.Shortcut;
                                    break;
                            }
                        }
                        // record batches are treated as folders
                        else if ((flags & LFEntryFlag.Folder) == LFEntryFlag.Folder)
                        {
                            if ((flags & LFEntryFlag.RecordSeries) == LFEntryFlag.RecordSeries)
                            {
                                newNode.EntryType = LFEntryType.Series;
                            }
                            else if ((flags & LFEntryFlag.RecordFolder) == LFEntryFlag.RecordFolder)
                            {
                                newNode.EntryType = LFEntryType.Folder;
                                newNode.IsRecordFolder = true;
                            }
                            else
                            {
                                newNode.EntryType = LFEntryType.Folder;
                            }
                        }
                        else
                        {
                            newNode.EntryType = LFEntryType.Document;
                        }

                        // Set after EntryType: any row with a shortcut target id is marked as a
                        // shortcut, and SetImage runs again with the final values.
                        newNode.IsShortcut = entryList.GetDatum(i, SystemColumn.ShortcutTargetId) is object;
                        // Only folder-flagged entries that report children get a placeholder;
                        // folder shortcuts and documents never do, so those nodes are never loaded
                        // lazily.
                        if ((bool)entryList.GetDatum(i, SystemColumn.NumChildren) && (flags & LFEntryFlag.Folder) == LFEntryFlag.Folder && newNode.EntryType != LFEntryType.FolderShortcut)
                        {
                            newNode.Nodes.Add(ClonePlaceholder());
                        }
                        entryNode.Nodes.Add(newNode);
                    }
                    catch (Exception ex)
                    {
                        // The failing row's id, type and name are attached to the exception before
                        // it is reported. The row is left out and the loop goes on to the next
                        // one.
                        ex.Data["Entry Id"] = newNode.EntryId;
                        ex.Data["Entry Type"] = newNode.EntryType;
                        ex.Data["Entry Name"] = newNode.Text;
                        ExceptionHandler.DiagnosticException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors outside the per-row handler, such as a failed folder lookup or listing,
                // are shown to the user in a message box.
                RtlMessageBox.Show(this, ex.Message, "Quick Fields Scanning", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Runs on every path, restoring the cursor and ending the batch update.
                Cursor.Current = Cursors.Default;
                EndUpdate();
            }
        }
        /// <summary>
        /// Gets the Entry Type for the specified EntryInfo
        /// </summary>
        /// <param name="entry">The EntryInfo to check for entry type</param>
        /// <returns>The <see cref="LFEntryType"/> for the specified <see cref="EntryInfo"/></returns>
        private LFEntryType GetEntryType(EntryInfo entry)
        {
            // Maps repository entry types one-to-one; any type not listed is treated as a
            // Document.
            switch (entry.EntryType)
            {
                case EntryType.Document:
                    return LFEntryType.Document;
                case EntryType.Shortcut:
                    return LFEntryType.Shortcut;
                case EntryType.Folder:
                    return LFEntryType.Folder;
                case EntryType.Series:
                    return LFEntryType.Series;
                default:
                    return LFEntryType.Document;
            }
        }
        private void IntializeImageList()
        {
            // Every key that BrowsableTreeNode can assign is registered here; a key without an
            // image would leave its node without an icon.
            imageList.Images.Add(BrowsableTreeNode.FolderClosedKey, Resources.FolderClosed16);
            imageList.Images.Add(BrowsableTreeNode.FolderOpenedKey, Resources.FolderOpen16);
            imageList.Images.Add(BrowsableTreeNode.RecordClosedKey, Resources.RecordFolder16);
            imageList.Images.Add(BrowsableTreeNode.RecordOpenedKey, Resources.RecordFolderOpen16);
            imageList.Images.Add(BrowsableTreeNode.RecordSeriesClosedKey, Resources.RecordSeries16);
            imageList.Images.Add(BrowsableTreeNode.RecordSeriesOpenedKey, Resources.RecordSeriesOpen16);
            imageList.Images.Add(BrowsableTreeNode.RecordSeriesShortcutClosedKey, Resources.RecordSeriesShort);
            imageList.Images.Add(BrowsableTreeNode.RecordSeriesShortcutOpenedKey, Resources.recordSeriesOpenShort);
            imageList.Images.Add(BrowsableTreeNode.RecordShortcutClosedKey, Resources.recordFolderShort);
            imageList.Images.Add(BrowsableTreeNode.RecordShortcutOpenedKey, Resources.recordFolderOpenShort);
            imageList.Images.Add(BrowsableTreeNode.ShortcutClosedKey, Resources.FolderClosedShort16);
            imageList.Images.Add(BrowsableTreeNode.ShortcutOpenedKey, Resources.folderOpenShort16);
            // The document images are icon resources, loaded as 16x16 to match the other entries.
            imageList.Images.Add(BrowsableTreeNode.DocumentKey, new Icon(Resources.document, 16, 16));
            imageList.Images.Add(BrowsableTreeNode.DocumentShortcutKey, new Icon(Resources.docshortcut, 16, 16));
            ImageList = imageList;
        }
        /// <summary>
        /// Creates the container that disposes the image list together with the control.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.components.Add(this.imageList);
            this.SuspendLayout();
            this.ResumeLayout(false);
        }
    }

}
