/*
 * Keeps two tag lists for an assign-tags post-processing action, tags to add and tags to remove,
 * and stores both in one PostProcess element. The Set attribute of each Tag element decides its
 * list: True for assign, false for remove. EditTags opens a tag picker through EditTagsRequest for
 * whichever list the command parameter names, and replaces that list with the confirmed choice.
 * The picker receives the connection ID from the constructor, which each SetConnectionEvent
 * replaces.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.ViewModels;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
  public class AssignTagsViewModel : ActionBaseViewModel
  {
    #region Private Constants

    private const string PostProcess = "PostProcess";
    private const string TagCollection = "TagCollection";
    private const string Tag = "Tag";

    #endregion Private Constants

    #region Private Fields

    private readonly ITagsService tagsService;
    private readonly IEventAggregator eventAggregator;

    private string connectionID;

    /// <summary>
    /// Backing fields for TagsToRemove and TagsToAssign; the HasTags flags are computed from their
    /// counts.
    /// </summary>
    private ObservableCollection<TagViewModel> tagsToRemove = new ObservableCollection<TagViewModel>();
    private ObservableCollection<TagViewModel> tagsToAssign = new ObservableCollection<TagViewModel>();

    #endregion Private Fields

    #region Public Constructors

    public AssignTagsViewModel(string connectionID, ITagsService tagsService, IEventAggregator eventAggregator) : base(ActionType.AssignTags)
    {
      this.connectionID = connectionID;
      this.tagsService = tagsService;
      this.eventAggregator = eventAggregator;

      this.EditTagsCommand = new DelegateCommand<TagEdit?>(EditTags);
      this.EditTagsRequest = new InteractionRequest<ChooseTagsViewModel>();

      this.eventAggregator.GetEvent<SetConnectionEvent>().Subscribe(ConnectionUpdated);
    }

    #endregion Public Constructors

    #region Public Properties

    public DelegateCommand<TagEdit?> EditTagsCommand { get; private set; }

    /// <summary>
    /// Computed from the current collection, so bindings see it change only when OnPropertyChanged
    /// is raised for it, as EditTags does after replacing the list.
    /// </summary>
    public bool HasTagsToRemove
    {
      get
      {
        return this.tagsToRemove.Count > 0;
      }
    }

    public bool HasTagsToAssign
    {
      get
      {
        return this.tagsToAssign.Count > 0;
      }
    }

    public ObservableCollection<TagViewModel> TagsToRemove
    {
      get { return this.tagsToRemove; }
      private set
      {
        this.tagsToRemove = value;
      }
    }

    public ObservableCollection<TagViewModel> TagsToAssign
    {
      get { return this.tagsToAssign; }
      private set
      {
        this.tagsToAssign = value;
      }
    }

    public InteractionRequest<ChooseTagsViewModel> EditTagsRequest { get; private set; }

    #endregion Public Properties

    #region Public Methods

    public override void Deserialize(XmlReader reader)
    {
      if (reader.ReadToFollowing(Properties) && !reader.IsEmptyElement)
      {
        if (reader.ReadToFollowing(TagCollection) && !reader.IsEmptyElement)
        {
          reader.Read();
          // ReadElementContentAsString reads the tag name and moves to the next sibling, so the
          // loop ends at the TagCollection end tag.
          while (reader.Name == Tag)
          {
            TagViewModel tag = new TagViewModel();

            // IsRemove is the negation of the converted Set attribute: Set="True" puts the tag in
            // TagsToAssign, and any value that converts to false puts it in TagsToRemove.
            tag.IsRemove = !Connection.Util.ConvertStringToBoolean(reader.GetAttribute("Set"));
            tag.Comment = reader.GetAttribute("Description");
            tag.Name = reader.ReadElementContentAsString();

            if (tag.IsRemove)
            {
              this.TagsToRemove.Add(tag);
            }
            else
            {
              this.TagsToAssign.Add(tag);
            }
          }
          reader.ReadEndElement();
        }
        else if (reader.IsEmptyElement)
        {
          // An empty TagCollection has no end tag, so Read steps past it instead.
          reader.Read();
        }

        reader.ReadEndElement();
      }
      reader.ReadEndElement();
    }

    public override void Serialize(XmlWriter writer)
    {
      writer.WriteStartElement(PostProcess);
      writer.WriteAttributeString("Type", "AssignTagsAction");

      writer.WriteStartElement(Properties);
      writer.WriteStartElement(TagCollection);

      // Assigned tags are written first, with their comments; the tags in TagsToRemove follow.
      foreach (TagViewModel tag in this.TagsToAssign)
      {
        writer.WriteStartElement(Tag);

        writer.WriteAttributeString("Set", "True");
        writer.WriteAttributeString("Description", tag.Comment);
        writer.WriteString(tag.Name);

        writer.WriteEndElement(); // Tag
      }

      foreach (TagViewModel tag in this.TagsToRemove)
      {
        writer.WriteStartElement(Tag);

        writer.WriteAttributeString("Set", "False");
        // Removal tags are saved with an empty Description, so their comments do not survive a
        // save and reload.
        writer.WriteAttributeString("Description", string.Empty);
        writer.WriteString(tag.Name);

        writer.WriteEndElement(); // Tag
      }

      writer.WriteEndElement(); // TagCollection
      writer.WriteEndElement(); // Properties
      writer.WriteEndElement(); // PostProcess
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Does nothing for a null parameter or an empty connection ID. isAssign picks the list: its
    /// current names seed the picker, and the confirmed selection replaces only that list.
    /// </summary>
    private void EditTags(TagEdit? tagEdit)
    {
      if (tagEdit.HasValue)
      {
        try
        {
          if (!string.IsNullOrEmpty(this.connectionID))
          {
            bool isAssign = tagEdit.Value == TagEdit.Assign;

            IEnumerable<string> assignedTags = isAssign ?
                                               this.tagsToAssign.Select(t => t.Name) :
                                               this.tagsToRemove.Select(t => t.Name);

            ChooseTagsViewModel viewModel = new ChooseTagsViewModel(this.tagsService, this.connectionID, assignedTags);
            // Runs when the picker closes; only a confirmed result changes state, and the other
            // list is left as it is.
            this.EditTagsRequest.Raise(viewModel, (modifiedViewModel) =>
            {
              if (modifiedViewModel.Confirmed)
              {
                IEnumerable<ChooseTagsTagViewModel> includedTags = modifiedViewModel.IncludedTags;

                List<TagViewModel> tags = new List<TagViewModel>();
                foreach (var item in includedTags)
                {
                  // Each new tag takes its comment from the chosen tag's Description and its
                  // IsRemove from the list being edited, matching how Deserialize sorts tags.
                  tags.Add(new TagViewModel() { Name = item.TagName, Comment = item.Tag.Description, IsRemove = !isAssign });
                }

                if (isAssign)
                {
                  this.TagsToAssign = new ObservableCollection<TagViewModel>(tags);
                  // Both the collection and its HasTags flag are raised, because the setter does
                  // not notify and the flag is derived from the replaced collection.
                  this.OnPropertyChanged(nameof(this.TagsToAssign));
                  this.OnPropertyChanged(nameof(this.HasTagsToAssign));
                }
                else
                {
                  this.TagsToRemove = new ObservableCollection<TagViewModel>(tags);
                  this.OnPropertyChanged(nameof(this.TagsToRemove));
                  this.OnPropertyChanged(nameof(this.HasTagsToRemove));
                }
              }
            });
          }
        }
        catch (Exception ex)
        {
          ex.HandleMetadataException();
        }
      }
    }

    /// <summary>
    /// Only stores the ID; the next EditTags call passes it to the picker.
    /// </summary>
    private void ConnectionUpdated(string connectionID)
    {
      this.connectionID = connectionID;
    }

    #endregion Private Methods
  }
}
