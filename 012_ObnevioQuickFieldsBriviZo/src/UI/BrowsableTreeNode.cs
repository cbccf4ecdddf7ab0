using Obnevio.QuickFields.RepositoryAccess;
using System.Windows.Forms;

namespace Obnevio.QuickFields.BriviZo.UI
{
    /// <summary>
    /// Tree node for one repository entry. Its image key is recomputed from entry type, shortcut
    /// flag, record-folder flag and expanded state, so any setter that changes one of these calls
    /// SetImage.
    /// </summary>
    public class BrowsableTreeNode : TreeNode
    {
        /// <summary>
        /// These keys must match the names registered in the tree view's image list, or the node
        /// shows no image.
        /// </summary>
        internal const string DocumentKey = "Document";
        internal const string DocumentShortcutKey = "DocumentShortcut";
        internal const string FolderClosedKey = "ClosedFolder";
        internal const string FolderOpenedKey = "OpenedFolder";
        internal const string ShortcutOpenedKey = "OpenedShortcut";
        internal const string ShortcutClosedKey = "ClosedShortcut";
        internal const string RecordClosedKey = "ClosedRecord";
        internal const string RecordOpenedKey = "OpenedRecord";
        internal const string RecordShortcutClosedKey = "ClosedRecordShortcut";
        internal const string RecordShortcutOpenedKey = "OpenedRecordShortcut";
        internal const string RecordSeriesClosedKey = "ClosedRecordSeries";
        internal const string RecordSeriesOpenedKey = "OpenedRecordSeries";
        internal const string RecordSeriesShortcutClosedKey = "ClosedRecordSeriesShortcut";
        internal const string RecordSeriesShortcutOpenedKey = "OpenedRecordSeriesShortcut";

        /// <summary>
        /// The <see cref="LFEntryType"/> indicates whether or not the Node is a Folder, Series, or Document.
        /// </summary>
        private LFEntryType entryType;

        /// <summary>
        /// True if the node is a shortcut to another Node
        /// </summary>
        private bool isShortcut;

        /// <summary>
        /// The entry ID of the Node
        /// </summary>
        private int entryId;

        /// <summary>
        /// True if the Node is a record folder (containing Records and and/or Entries)
        /// </summary>
        private bool isRecordFolder;

        public BrowsableTreeNode()
        {
            // New nodes start as plain folders, so the default image is the closed folder until
            // the real type is set.
            EntryType = LFEntryType.Folder;
        }

        /// <summary>
        /// Tells the node what type of entry it is representing within the repository (document, folder, or series).
        /// When the <see cref="BrowsableTreeNode.EntryType"/> is updated, the <see cref="BrowsableTreeNode"/> image is also updated.
        /// </summary>
        internal LFEntryType EntryType
        {
            get
            {
                return entryType;
            }
            set
            {
                entryType = value;
                SetImage();
            }
        }
        /// <summary>
        /// Determines if the node is a shortcut. When set to true or false, the <see cref="BrowsableTreeNode"/>'s images is updated.
        /// </summary>
        public bool IsShortcut
        {
            get
            {
                return isShortcut;
            }
            set
            {
                isShortcut = value;
                SetImage();
            }
        }
        /// <summary>
        /// Determines if the node is a record folder. When set to true or false, the <see cref="BrowsableTreeNode"/>'s images is updated.
        /// </summary>
        public bool IsRecordFolder
        {
            get
            {
                return isRecordFolder;
            }
            set
            {
                isRecordFolder = value;
                SetImage();
            }
        }
        /// <summary>
        /// Determines if the <see cref="BrowsableTreeNode"/> can be expanded
        /// </summary>
        public bool IsExpandable
        {
            get
            {
                // Shortcuts of every kind count as leaves here, so a shortcut to a folder never
                // opens in place even though it can get an opened image.
                return entryType != LFEntryType.Document &&
                    entryType != LFEntryType.DocumentShortcut &&
                    entryType != LFEntryType.FolderShortcut &&
                    entryType != LFEntryType.Shortcut;
            }
        }
        /// <summary>
        /// Determines if the Node is closed (collapsed)
        /// </summary>
        public bool IsClosed
        {
            get
            {
                // Reads the live expanded state, so images picked before the node is attached to a
                // tree always use the closed variant.
                return !IsExpanded;
            }
        }
        /// <summary>
        /// Determines if the Node is not a folder
        /// </summary>
        public bool IsNotFolder
        {
            get
            {
                // Record folders still report Folder as their type, so they are treated as folders
                // here.
                return entryType != LFEntryType.Folder && entryType != LFEntryType.Series;
            }
        }
        /// <summary>
        /// Entry Id of the node.
        /// </summary>
        public int EntryId
        {
            get
            {
                return entryId;
            }
            set
            {
                entryId = value;
            }
        }
        /// <summary>
        /// Gets or sets the path of the entry represented by this node with repository name, e.g. \RepoName\FolderName
        /// </summary>
        public string EntryPath
        {
            get;
            set;
        }

        /// <summary>
        /// Sets all the properties for the node at once
        /// </summary>
        /// <param name="LFEntryType">Document, folder, or series</param>
        /// <param name="isShortcut">True if the Node is a shortcut</param>
        /// <param name="isRecord">True if the Node is a record folder or shortcut</param>
        internal void SetProperties(LFEntryType LFEntryType, bool isShortcut, bool isRecord)
        {
            // Fields are written directly so the image is computed once, after all three values
            // agree, instead of once per setter with mixed state.
            entryType = LFEntryType;
            this.isShortcut = isShortcut;
            isRecordFolder = isRecord;
            SetImage();
        }
        /// <summary>
        /// Sets the image for the Node
        /// </summary>
        public void SetImage()
        {
            // The shortcut flag takes priority over entry type, so a node typed Folder with
            // IsShortcut set gets a shortcut image.
            if (!IsShortcut)
            {
                SetNormalImage(this);
            }
            else
            {
                SetShortcutImage(this);
            }
        }

        /// <summary>
        /// Picks the shortcut image. ImageKey and SelectedImageKey are always set together, so
        /// selecting a node never swaps its icon.
        /// </summary>
        private static void SetShortcutImage(BrowsableTreeNode browsableTreeNode)
        {
            if (browsableTreeNode.IsClosed)
            {
                switch (browsableTreeNode.EntryType)
                {
                    case LFEntryType.Folder:
                    // When closed, FolderShortcut shares the Folder branch and can show the
                    // record-shortcut image; when open it falls to the default branch instead.
                    case LFEntryType.FolderShortcut:
                        if (browsableTreeNode.IsRecordFolder)
                        {
                            browsableTreeNode.ImageKey = RecordShortcutClosedKey;
                            browsableTreeNode.SelectedImageKey = RecordShortcutClosedKey;
                        }
                        else
                        {
                            browsableTreeNode.ImageKey = ShortcutClosedKey;
                            browsableTreeNode.SelectedImageKey = ShortcutClosedKey;
                        }
                        break;
                    case LFEntryType.Series:
                        browsableTreeNode.ImageKey = RecordSeriesShortcutClosedKey;
                        browsableTreeNode.SelectedImageKey = RecordSeriesShortcutClosedKey;
                        break;
                    case LFEntryType.Document:
                    case LFEntryType.DocumentShortcut:
                        browsableTreeNode.ImageKey = DocumentShortcutKey;
                        browsableTreeNode.SelectedImageKey = DocumentShortcutKey;
                        break;
                    // Any other type, including the generic Shortcut, falls back to the folder
                    // shortcut image.
                    default:
                        browsableTreeNode.ImageKey = ShortcutClosedKey;
                        browsableTreeNode.SelectedImageKey = ShortcutClosedKey;
                        break;
                }
            }
            else
            {
                switch (browsableTreeNode.EntryType)
                {
                    case LFEntryType.Folder:
                        if (browsableTreeNode.IsRecordFolder)
                        {
                            browsableTreeNode.ImageKey = RecordShortcutOpenedKey;
                            browsableTreeNode.SelectedImageKey = RecordShortcutOpenedKey;
                        }
                        else
                        {
                            browsableTreeNode.ImageKey = ShortcutOpenedKey;
                            browsableTreeNode.SelectedImageKey = ShortcutOpenedKey;
                        }
                        break;
                    case LFEntryType.Series:
                        browsableTreeNode.ImageKey = RecordSeriesShortcutOpenedKey;
                        browsableTreeNode.SelectedImageKey = RecordSeriesShortcutOpenedKey;
                        break;
                    case LFEntryType.Document:
                        browsableTreeNode.ImageKey = DocumentShortcutKey;
                        browsableTreeNode.SelectedImageKey = DocumentShortcutKey;
                        break;
                    default:
                        browsableTreeNode.ImageKey = ShortcutOpenedKey;
                        browsableTreeNode.SelectedImageKey = ShortcutOpenedKey;
                        break;
                }
            }
        }

        /// <summary>
        /// Picks the non-shortcut image. Shortcut types reaching here use the folder image from the
        /// default branch.
        /// </summary>
        private static void SetNormalImage(BrowsableTreeNode browsableTreeNode)
        {
            if (browsableTreeNode.IsClosed)
            {
                switch (browsableTreeNode.EntryType)
                {
                    case LFEntryType.Folder:
                        if (browsableTreeNode.IsRecordFolder)
                        {
                            browsableTreeNode.ImageKey = RecordClosedKey;
                            browsableTreeNode.SelectedImageKey = RecordClosedKey;
                        }
                        else
                        {
                            browsableTreeNode.ImageKey = FolderClosedKey;
                            browsableTreeNode.SelectedImageKey = FolderClosedKey;
                        }
                        break;
                    case LFEntryType.Series:
                        browsableTreeNode.ImageKey = RecordSeriesClosedKey;
                        browsableTreeNode.SelectedImageKey = RecordSeriesClosedKey;
                        break;
                    case LFEntryType.Document:
                        browsableTreeNode.ImageKey = DocumentKey;
                        browsableTreeNode.SelectedImageKey = DocumentKey;
                        break;
                    default:
                        browsableTreeNode.ImageKey = FolderClosedKey;
                        browsableTreeNode.SelectedImageKey = FolderClosedKey;
                        break;
                }
            }
            else
            {
                switch (browsableTreeNode.EntryType)
                {
                    case LFEntryType.Folder:
                        if (browsableTreeNode.IsRecordFolder)
                        {
                            browsableTreeNode.ImageKey = RecordOpenedKey;
                            browsableTreeNode.SelectedImageKey = RecordOpenedKey;
                        }
                        else
                        {
                            browsableTreeNode.ImageKey = FolderOpenedKey;
                            browsableTreeNode.SelectedImageKey = FolderOpenedKey;
                        }
                        break;
                    case LFEntryType.Series:
                        browsableTreeNode.ImageKey = RecordSeriesOpenedKey;
                        browsableTreeNode.SelectedImageKey = RecordSeriesOpenedKey;
                        break;
                    case LFEntryType.Document:
                        browsableTreeNode.ImageKey = DocumentKey;
                        browsableTreeNode.SelectedImageKey = DocumentKey;
                        break;
                    default:
                        browsableTreeNode.ImageKey = FolderOpenedKey;
                        browsableTreeNode.SelectedImageKey = FolderOpenedKey;
                        break;
                }
            }
        }

    }
}
