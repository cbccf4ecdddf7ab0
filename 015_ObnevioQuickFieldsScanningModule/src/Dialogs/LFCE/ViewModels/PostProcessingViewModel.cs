/*
 * Lets the user edit groups of post-processing actions and stores them in
 * Settings.PostProcessingXML as an XML fragment. The constructor creates the commands and rebuilds
 * the groups through InitializeSettings, LoadPostProcessing, LoadActionGroup and LoadAction. Each
 * of these reads exactly its own element, so the loop that called it lands on the next sibling.
 * ApplySettings writes the groups back through GetPostProcessingXML, which also sets the
 * delete-related flags on Settings from any group holding a delete action. DeleteGroupCommand and
 * AddFieldsRequest are static, so every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System.Xml;
using System.Collections.ObjectModel;
using Unity;
using Obnevio.QuickFields.ViewModels;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.ScanningModule.Notifications;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
    public class PostProcessingViewModel : TabItemViewModelBase
    {
        /// <summary>
        /// These element names are used both for writing and for reading, so renaming one changes
        /// which stored XML can still be loaded.
        /// </summary>
        private const string PostProcessingGroupCollection = "PostProcessingGroupCollection";
        private const string PostProcessingGroup = "PostProcessingGroup";
        private const string PostProcessingActions = "PostProcessingActions";
        private const string PostProcess = "PostProcess";

        ObservableCollection<ActionGroupViewModel> actionGroups = new ObservableCollection<ActionGroupViewModel>();
        /// <summary>
        /// Static, and each constructor replaces it, so it calls DeleteGroup on the instance built
        /// most recently.
        /// </summary>
        public static DelegateCommand<ActionGroupViewModel> DeleteGroupCommand;

        public PostProcessingViewModel(ShowLFCESettingsNotification settings) : 
            base(Resources.LFCE_NavPostProcessing , Resources.LFCE_PostProcessing_Desc , settings)
        {
            AddGroupCommand = new DelegateCommand(AddGroup);
            DeleteGroupCommand = new DelegateCommand<ActionGroupViewModel>(DeleteGroup);

            // The request is created only on the first construction; later instances reuse the
            // same static object.
            if (AddFieldsRequest == null)
            {
                AddFieldsRequest = new InteractionRequest<ChooseFieldsViewModel>();
            }

            InitializeSettings();
        }

        public bool CanDelete { get; set; } = false;

        public static InteractionRequest<ChooseFieldsViewModel> AddFieldsRequest { get; set; }

        public ObservableCollection<ActionGroupViewModel> ActionGroups{ get { return actionGroups; } }

        public bool HasGroups { get { return actionGroups.Count > 0; } }

        public DelegateCommand AddGroupCommand { get; private set; }

        internal override void ApplySettings()
        {
            Settings.PostProcessingXML = GetPostProcessingXML();
        }

        /// <summary>
        /// Builds text such as
        /// &lt;PostProcessingGroupCollection&gt;&lt;PostProcessingGroup&gt;&lt;EntryType&gt;Document,EDoc&lt;/EntryType&gt;&lt;PostProcessingActions&gt;…&lt;/PostProcessingActions&gt;&lt;/PostProcessingGroup&gt;&lt;/PostProcessingGroupCollection&gt;.
        /// If an exception occurs, it is passed to the handler and an empty string is returned,
        /// which LoadPostProcessing reads as no groups.
        /// </summary>
        private string GetPostProcessingXML()
        {
            try
            {
                XmlWriterSettings xws = new XmlWriterSettings();
                xws.Encoding = Encoding.UTF8;
                xws.OmitXmlDeclaration = true;
                // With fragment conformance and no declaration, the string holds only the element,
                // with no XML header.
                xws.ConformanceLevel = ConformanceLevel.Fragment;
                StringBuilder sb = new StringBuilder();

                // These flags are reset first so they stay false when no group has a delete
                // action. When several groups have one, the group processed last sets the values.
                Settings.ConfirmDeletion = false;
                Settings.RemoveDocuments = false;
                Settings.RemoveDocumentShortcuts = false;
                Settings.RemoveEDocuments = false;
                Settings.RemoveEDocumentShortcuts = false;

                using (XmlWriter writer = XmlWriter.Create(sb, xws))
                {
                    writer.WriteStartElement(PostProcessingGroupCollection);
                    foreach (ActionGroupViewModel group in ActionGroups)
                    {
                        writer.WriteStartElement(PostProcessingGroup);
                        writer.WriteElementString("EntryType", GetActionGroupEntryTypeString(group));

                        writer.WriteStartElement(PostProcessingActions);
                        foreach (ActionBaseViewModel action in group.Actions)
                        {
                            if (action is DeleteActionViewModel)
                            {
                                Settings.ConfirmDeletion = ((DeleteActionViewModel)action).ConfirmDeletion;
                                Settings.RemoveDocuments = group.IsDocument;
                                Settings.RemoveDocumentShortcuts = group.IsDocumentShortcut;
                                Settings.RemoveEDocuments = group.IsEDocument;
                                Settings.RemoveEDocumentShortcuts = group.IsEDocumentShortcut;
                            }
                            // Each action writes its own element, and LoadActionGroup only reads
                            // children named PostProcess that carry a Type attribute.
                            action.Serialize( writer );
                        }
                        writer.WriteEndElement();

                        writer.WriteEndElement();
                    }
                    writer.Close();
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
            return string.Empty;
        }

        private void SerializeAction(ActionBaseViewModel action, XmlWriter writer)
        {

        }

        /// <summary>
        /// Builds a comma-joined string in the fixed order Document, EDoc, DocumentShortcut,
        /// EDocShortcut. For example, IsDocument plus IsEDocumentShortcut gives
        /// "Document,EDocShortcut", all four give "All", and none gives an empty string.
        /// </summary>
        private string GetActionGroupEntryTypeString(ActionGroupViewModel group)
        {
            if (group.IsDocument && group.IsDocumentShortcut && group.IsEDocument && group.IsEDocumentShortcut)
            {
                return "All";
            }

            List<string> types = new List<string>();
            if (group.IsDocument)
            {
                types.Add("Document");
            }
            if (group.IsEDocument)
            {
                types.Add("EDoc");
            }
            if (group.IsDocumentShortcut)
            {
                types.Add("DocumentShortcut");
            }
            if (group.IsEDocumentShortcut)
            {
                types.Add("EDocShortcut");
            }
            return string.Join(",", types);
        }

        private void AddGroup()
        {
            // HasGroups is computed from the collection, so it needs its own change notification
            // to refresh anything bound to it.
            actionGroups.Add(new ActionGroupViewModel(ConnectionID , FieldService, TagService, FolderBrowserService, EventAggregator));
            OnPropertyChanged(nameof(ActionGroups));
            OnPropertyChanged(nameof(HasGroups));
        }

        private void DeleteGroup(ActionGroupViewModel actionGroup)
        {
            // If the group is not in the collection, Remove does nothing, but both notifications
            // are still raised.
            actionGroups.Remove(actionGroup);
            OnPropertyChanged(nameof(ActionGroups));
            OnPropertyChanged(nameof(HasGroups));
        }

        private void InitializeSettings()
        {
            try
            {
                // A parse error goes to the handler, and any groups added before the failure stay
                // in actionGroups.
                LoadPostProcessing( Settings.PostProcessingXML );
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void LoadPostProcessing( string postProcessingXML )
        {
            // A null or empty value means no post-processing has been stored, so the tab starts
            // with no groups.
            if ( string.IsNullOrEmpty( postProcessingXML ) )
            {
                return;
            }

            XmlReaderSettings xrs = new XmlReaderSettings();
            xrs.IgnoreWhitespace = true;
            // With CheckCharacters off, characters outside the XML character range are read
            // without throwing.
            xrs.CheckCharacters = false;
            xrs.IgnoreComments = true;
            using (StringReader sr = new StringReader(postProcessingXML))
            using (XmlReader reader = XmlReader.Create(sr, xrs))
            {
                // An empty <PostProcessingGroupCollection/> is skipped here because it has no end
                // tag for ReadEndElement to consume.
                if (reader.ReadToFollowing(PostProcessingGroupCollection)
                    && !reader.IsEmptyElement)
                {
                    // Moves the reader to the first child. The loop only advances because each
                    // LoadActionGroup call leaves the reader on the next sibling or on the
                    // collection's end tag.
                    reader.Read();
                    while (reader.Name == PostProcessingGroup)
                    {
                        actionGroups.Add(LoadActionGroup( reader ));
                    }
                    // Consumes the collection's end tag.
                    reader.ReadEndElement();
                }
            }
        }

        /// <summary>
        /// Expects an EntryType child first and then a PostProcessingActions child, and leaves the
        /// reader just past this group's end tag.
        /// </summary>
        private ActionGroupViewModel LoadActionGroup( XmlReader reader )
        {
            ActionGroupViewModel group = new ActionGroupViewModel(ConnectionID, FieldService, TagService, FolderBrowserService, EventAggregator);
            reader.Read();  // Step to the EntryType element...
            string entryTypeString = reader.ReadElementContentAsString();  // reader is now at the Actions element...
            LoadActionGroupEntryType(group, entryTypeString);

            if (reader.Name == PostProcessingActions
                && !reader.IsEmptyElement)
            {
                reader.Read();
                // LoadAction must always move past the current PostProcess element, either through
                // Deserialize or through Skip, or this loop never ends.
                while (reader.Name == PostProcess)
                {
                    ActionBaseViewModel action = LoadAction(reader);
                    if(action != null)
                    {
                        // Every delete action loaded gets the single Settings.ConfirmDeletion
                        // value, which mirrors how GetPostProcessingXML stores only one value.
                        if(action is DeleteActionViewModel)
                        {
                            ((action as DeleteActionViewModel)).ConfirmDeletion = Settings.ConfirmDeletion;
                        }

                        group.AddAction(action);
                    }
                }
                // Consumes the PostProcessingActions end tag.
                reader.ReadEndElement();
            }
            else if (reader.Name == PostProcessingActions)
            {
                reader.Read();  // Step past the empty actions element...
            }
            reader.ReadEndElement();  // Move past this group element...
            return group;
        }

        private ActionBaseViewModel LoadAction( XmlReader reader )
        {
            // When CreateAction returns null, Skip moves past the whole element, so that action is
            // dropped and loading goes on with the next one.
            ActionBaseViewModel action = ActionBaseViewModel.CreateAction(reader.GetAttribute("Type"), ConnectionID, TagService, FieldService, FolderBrowserService, EventAggregator);
            if(action != null)
            {
                action.Deserialize(reader);
            }
            else
            {
                reader.Skip();
            }
            return action;
        }

        private void LoadActionGroupEntryType(ActionGroupViewModel actionGroup, string entryType)
        {
            // Contains is used, so any entry string that includes "All" sets all four types.
            // Otherwise the string is split on commas, and each trimmed token must match exactly,
            // with case. Unknown tokens are ignored; for example, "EDoc, DocumentShortcut" sets
            // only IsEDocument and IsDocumentShortcut.
            if (entryType.Contains("All"))
            {
                actionGroup.IsDocument = true;
                actionGroup.IsEDocument = true;
                actionGroup.IsDocumentShortcut = true;
                actionGroup.IsEDocumentShortcut = true;
            }
            else
            {
                actionGroup.IsDocument = false;
                actionGroup.IsEDocument = false;
                actionGroup.IsDocumentShortcut = false;
                actionGroup.IsEDocumentShortcut = false;

                foreach (var typeString in entryType.Split(','))
                {
                    var trimString = typeString.Trim();
                    if (trimString.Equals("Document"))
                    {
                        actionGroup.IsDocument = true;
                    }
                    else if (trimString.Equals("EDoc"))
                    {
                        actionGroup.IsEDocument = true;
                    }
                    else if (trimString.Equals("DocumentShortcut"))
                    {
                        actionGroup.IsDocumentShortcut = true;
                    }
                    else if (trimString.Equals("EDocShortcut"))
                    {
                        actionGroup.IsEDocumentShortcut = true;
                    }
                }
            }
        }
    }
}
