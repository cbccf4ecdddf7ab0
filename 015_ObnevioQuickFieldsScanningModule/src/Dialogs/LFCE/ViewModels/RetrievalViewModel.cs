/*
 * Backs a retrieval settings tab that has two modes: a filter mode (folder path, document name,
 * entry types, field criteria, template and tags) and a text search mode (search text, stemming,
 * fuzzy matching and sensitivity). The constructor wires the commands and token menus, then
 * InitializeSettings copies the shared Settings object into the properties, and ApplySettings
 * later writes the active mode's values back. Field and tag criteria are stored in Settings as XML
 * fragments: GetFieldsXml and GetTagsXml write them, and LoadFieldData and LoadTagData read them
 * back using the same element and attribute name constants. A connection event sets ConnectionID
 * and reloads TemplateNames, and the field and tag choosers need that ID. Token insertion into
 * DocumentName is coordinated with TrackCaret through caretPosition and isManualChangeCaret, and
 * Path is validated into errorsContainer, whose results are exposed through INotifyDataErrorInfo.
 */
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.ScanningModule.Notifications;
using Obnevio.QuickFields.ViewModels;
using Obnevio.UI;
using static Obnevio.UI.ControlWithTokens;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
  /// <summary>
  /// INotifyDataErrorInfo is served by errorsContainer, whose callback raises ErrorsChanged for the
  /// property whose errors changed.
  /// </summary>
  public class RetrievalViewModel : TabItemViewModelBase, INotifyDataErrorInfo
  {
    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    // Output xml for finalize/delete
    private const string FieldCriteriaCollElement = "FieldCriteriaCollection";
    /// <summary>
    /// The writer and the reader both use these names, so renaming a constant changes the written
    /// XML and what LoadFieldData looks for, and XML written with the old name would then no longer
    /// be read back.
    /// </summary>
    private const string FieldCriteriaElement = "FieldCriteria";
    private const string FieldDataCollElement = "FieldDataCollection";
    private const string NameAttr = "FName";
    private const string TypeAttr = "FType";
    private const string ConditionAttr = "FieldCondition";
    private const string MVAttr = "MultiValued";
    /// <summary>
    /// Although it is named like an attribute, ValAttr is used as a child element name, one element
    /// per value, written by WriteElementString and matched by ReadToFollowing.
    /// </summary>
    private const string ValAttr = "FVal";

    /// <summary>
    /// Tag criteria are written as one TagCriteria element per tag, with Id and IsSetCriteria
    /// attributes and the tag name as its text.
    /// </summary>
    private const string TagCriteriaCollElement = "TagCriteriaCollection";
    private const string TagCriteriaElement = "TagCriteria";
    private const string IsTagSetAttr = "IsSetCriteria";
    private const string TagIdAttr = "Id";

    /// <summary>
    /// Static, so it is shared by every instance; it changes the operator of the static
    /// SelectedField, not of an item chosen through this instance's Fields.
    /// </summary>
    public static DelegateCommand<ConditionOperator?> ChangeOperatorCommand = new DelegateCommand<ConditionOperator?>(ChangeOperator);

    /// <summary>
    /// The five tokens built in the constructor; they feed both TokenSelector and AllTokens.
    /// </summary>
    private readonly List<TokenName> tokens;

    private bool useName;
    private bool useType;
    private bool useFields;
    private bool useTemplate;
    private bool useTags;
    private bool isSearch;
    private string path;
    private int searchComparisonCollation;
    /// <summary>
    /// Per-property validation results; only "Path" ever receives entries, from
    /// RetrievalViewModel_PropertyChanged.
    /// </summary>
    private ErrorsContainer<ValidationResult> errorsContainer;

    /// <summary>
    /// Index in DocumentName where the next token is inserted, kept in step with the textbox by
    /// TrackCaret.
    /// </summary>
    private int caretPosition;
    /// <summary>
    /// One-shot flag: when set, the next TrackCaret call pushes caretPosition into the textbox
    /// instead of reading it from there.
    /// </summary>
    private bool isManualChangeCaret;

    /// <summary>
    /// Initiate instances
    /// </summary>
    public RetrievalViewModel(ShowLFCESettingsNotification settings) : base(Resources.LFCE_NavRetrieve, Resources.LFCE_Retrieval_Desc, settings)
    {
      // Initialized here to fix possible NPEs.
      TemplateNames = new ObservableCollection<string>();
      BrowseFoldersCommand = new DelegateCommand(BrowseFolders);
      HandleTokenCommand = new DelegateCommand(HandleToken);
      ChooseFieldsCommand = new DelegateCommand(ChooseFields);
      ChooseTagsCommand = new DelegateCommand(ChooseTags);

      ChooseFieldsRequest = new InteractionRequest<ChooseFieldsViewModel>();
      ChooseTagsRequest = new InteractionRequest<ChooseTagsViewModel>();

      tokens = new List<TokenName>();
      tokens.Add(new TokenName("Date", Resources.LFCE_Token_Date));
      tokens.Add(new TokenName("Time", Resources.LFCE_Token_Time));
      tokens.Add(new TokenName("Date Time", Resources.LFCE_Token_DateTime));
      tokens.Add(new TokenName("Username", Resources.LFCE_Token_Username));
      tokens.Add(new TokenName("Computer Name", Resources.LFCE_Token_ComputerName));

      TrackCaretCommand = new DelegateCommand<object>(TrackCaret); // Needs Track command to know where caret is located in the Destination Name textbox.
      // The selector's own commands are replaced so that picking a token, or opening the full
      // token dialog, inserts text into DocumentName.
      this.TokenSelector = new TokenSelectorViewModel(tokens, null);
      this.TokenSelector.SelectTokenCommand = new DelegateCommand<object>(this.OnTokenSelected);
      this.TokenSelector.OpenTokenDialogCommand = new DelegateCommand(this.OnOpenTokenDialog);
      // Must run after tokens is filled, because CreateTokenMenus builds one menu item from each
      // entry.
      this.AllTokens = this.CreateTokenMenus();

      Tags = new ObservableCollection<RetrievalTagViewModel>();
      Fields = new ObservableCollection<FieldCriteriaViewModel>();

      errorsContainer = new ErrorsContainer<ValidationResult>(pn => RaiseErrorsChanged(pn));

      // Hooked before InitializeSettings so that a Path assigned there already passes through the
      // validation handler; InitializeSettings sets UsePath before Path for the same reason.
      PropertyChanged += RetrievalViewModel_PropertyChanged;

      // Initiate DocumentName text field
      DocumentName = string.Empty;

      //Initialize Control with settings
      InitializeSettings();

      //MIP event subscriptions
      EventAggregator.GetEvent<SetConnectionEvent>().Subscribe(ConnectionUpdated, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.UIThread);
    }

    /// <summary>
    /// Interaction Request for Selecting fields
    /// </summary>
    public InteractionRequest<ChooseFieldsViewModel> ChooseFieldsRequest { get; private set; }

    /// <summary>
    /// Interaction Request for Selecting Tags
    /// </summary>
    public InteractionRequest<ChooseTagsViewModel> ChooseTagsRequest { get; private set; }

    /// <summary>
    /// ViewModel for selecting tokens in behavior
    /// </summary>
    public TokenSelectorViewModel TokenSelector { get; private set; }

    /// <summary>
    /// Tokens
    /// </summary>
    public List<TokenListMenuItem> AllTokens { get; private set; }

    /// <summary>
    /// Command to track where Caret is
    /// </summary>
    public ICommand TrackCaretCommand { get; private set; }

    /// <summary>
    /// Indicates whether to use a fuzzy search
    /// </summary>
    public bool IsSearch
    {
      get { return isSearch; }
      set
      {
        if (isSearch && !value) // Only if switching from Fuzzy to Filter
        {
          // Filter mode starts with path and type filtering on; UsePath is a plain auto-property,
          // so its change has to be announced by hand.
          UsePath = true;
          UseType = true;
          OnPropertyChanged("UsePath");
          OnPropertyChanged("UseType");
          //Set the document type to default
          DocumentType = DocumentFilter.Documents | DocumentFilter.EDocuments;
          // DocumentType is a plain auto-property and the four Retrieve properties derive from its
          // bits, so each checkbox binding is told to re-read.
          OnPropertyChanged("RetrieveDocuments");
          OnPropertyChanged("RetrieveEDocuments");
          OnPropertyChanged("RetrieveDocumentShortcuts");
          OnPropertyChanged("RetrieveEDocumentShortcuts");
        }
        // Stored after the filter defaults are reset, so anything reacting to IsSearch already
        // sees the reset filter state.
        SetProperty<bool>(ref isSearch, value, "IsSearch");
      }
    }

    #region Filter

    /// <summary>
    /// Indicates whether to include the path
    /// </summary>
    public bool UsePath { get; set; }

    /// <summary>
    /// Search location
    /// </summary>
    public string Path
    {
      get { return path; }
      set { SetProperty(ref path, value, "Path"); }
    }

    /// <summary>
    /// Indicates whether to retrieve documents
    /// </summary>
    public bool RetrieveDocuments
    {
      // Each Retrieve property maps to one DocumentFilter bit: true ORs the bit in, false masks it
      // out, and the other bits are untouched. For example, with Documents|EDocuments, setting
      // this to false leaves EDocuments. The setters raise no change notification.
      get { return this.DocumentType.HasFlag(DocumentFilter.Documents); }
      set
      {
        if (value)
        {
          this.DocumentType |= DocumentFilter.Documents;
        }
        else
        {
          this.DocumentType &= ~DocumentFilter.Documents;
        }
      }
    }

    /// <summary>
    /// Indicates whether to retrieve document shortcuts
    /// </summary>
    public bool RetrieveDocumentShortcuts
    {
      // Same bit toggling as RetrieveDocuments, applied to the DocumentShortcuts bit.
      get { return this.DocumentType.HasFlag(DocumentFilter.DocumentShortcuts); }
      set
      {
        if (value)
        {
          this.DocumentType |= DocumentFilter.DocumentShortcuts;
        }
        else
        {
          this.DocumentType &= ~DocumentFilter.DocumentShortcuts;
        }
      }
    }

    /// <summary>
    /// Indicates whether to retrieve eDocuments
    /// </summary>
    public bool RetrieveEDocuments
    {
      // Same bit toggling as RetrieveDocuments, applied to the EDocuments bit.
      get { return this.DocumentType.HasFlag(DocumentFilter.EDocuments); }
      set
      {
        if (value)
        {
          this.DocumentType |= DocumentFilter.EDocuments;
        }
        else
        {
          this.DocumentType &= ~DocumentFilter.EDocuments;
        }
      }
    }

    /// <summary>
    /// Indicates whether to retrieve eDocument shortcuts
    /// </summary>
    public bool RetrieveEDocumentShortcuts
    {
      // Same bit toggling as RetrieveDocuments, applied to the EDocumentShortcuts bit.
      get { return this.DocumentType.HasFlag(DocumentFilter.EDocumentShortcuts); }
      set
      {
        if (value)
        {
          this.DocumentType |= DocumentFilter.EDocumentShortcuts;
        }
        else
        {
          this.DocumentType &= ~DocumentFilter.EDocumentShortcuts;
        }
      }
    }

    /// <summary>
    /// Indicates whether to include subfolders in search
    /// </summary>
    public bool IncludeSubfolders { get; set; }

    /// <summary>
    /// Indicate whether to search for a name
    /// </summary>
    public bool UseName
    {
      get { return useName; }
      set { SetProperty(ref useName, value, "UseName"); }
    }

    /// <summary>
    /// Document search string
    /// </summary>
    public string DocumentName { get; set; }

    /// <summary>
    /// Indicates whether to use entry type
    /// </summary>
    public bool UseType
    {
      get { return useType; }
      set { SetProperty(ref useType, value, "UseType"); }
    }

    /// <summary>
    /// Indicates whether to use all documents and edocuments
    /// </summary>
    public DocumentFilter DocumentType { get; set; }

    /// <summary>
    /// Indicates whether to use fields
    /// </summary>
    public bool UseFields
    {
      get { return useFields; }
      set { SetProperty(ref useFields, value, "UseFields"); }
    }

    /// <summary>
    /// List of fields used for searching
    /// </summary>
    public ObservableCollection<FieldCriteriaViewModel> Fields { get; private set; }
    /// <summary>
    /// Static and shared by all instances; ChangeOperatorCommand acts on whichever field was last
    /// assigned here.
    /// </summary>
    public static FieldCriteriaViewModel SelectedField { get; set; }

    /// <summary>
    /// Indicates whether to use a template
    /// </summary>
    public bool UseTemplate
    {
      get { return useTemplate; }
      set { SetProperty(ref useTemplate, value, "UseTemplate"); }
    }

    /// <summary>
    /// Selected template name
    /// </summary>
    public string TemplateName { get; set; }
    /// <summary>
    /// List of available templates
    /// </summary>
    public ObservableCollection<string> TemplateNames { get; private set; }

    /// <summary>
    /// Inidicates whether to use tags
    /// </summary>
    public bool UseTags
    {
      get { return useTags; }
      set { SetProperty(ref useTags, value, "UseTags"); }
    }

    /// <summary>
    /// Indicates comparison and collation to use when searching field values/user names
    /// </summary>
    public int SearchComparisonCollation
    {
      get { return searchComparisonCollation; }
      set { SetProperty<int>(ref searchComparisonCollation, value, "SearchComparisonCollation"); }
    }

    /// <summary>
    /// List of tags used for searching
    /// </summary>
    public ObservableCollection<RetrievalTagViewModel> Tags { get; set; }

    /// <summary>
    /// Command to browse folders
    /// </summary>
    public DelegateCommand BrowseFoldersCommand { get; private set; }

    /// <summary>
    /// Command to handle tokens
    /// </summary>
    public DelegateCommand HandleTokenCommand { get; private set; }

    /// <summary>
    /// Command to choose fields
    /// </summary>
    public DelegateCommand ChooseFieldsCommand { get; private set; }

    /// <summary>
    /// Command to choose tags
    /// </summary>
    public DelegateCommand ChooseTagsCommand { get; private set; }

    #endregion

    #region Search

    /// <summary>
    /// Indicates what the user is searching on
    /// </summary>
    public string SearchText { get; set; }

    /// <summary>
    /// Indicates whether to use a fuzzy search
    /// </summary>
    public bool UseFuzzySearch { get; set; }

    /// <summary>
    /// Indicates the number of letters to use in fuzzy search
    /// </summary>
    public int NumberOfLetters { get; set; }

    /// <summary>
    /// Inidcates the percentage that can match in fuzzy search
    /// </summary>
    public int PercentageOfWords { get; set; }

    /// <summary>
    /// Indicates whether to use strict or general search
    /// </summary>
    public bool UseStemming { get; set; }

    /// <summary>
    /// Inidicates case and accent sensitivity
    /// </summary>
    public CaseAccentSensitivity Sensitivity { get; set; }

    #endregion Search

    /// <summary>
    /// Errors are only ever recorded under "Path", so any other property name gets no validation
    /// results.
    /// </summary>
    public IEnumerable GetErrors(string propertyName)
    {
      return errorsContainer.GetErrors(propertyName);
    }

    public bool HasErrors
    {
      get { return errorsContainer.HasErrors; }
    }

    /// <summary>
    /// Writes this tab's state into the shared Settings. InitializeSettings restores filter mode
    /// only when BasicUsePathFilter is true and SearchText is blank, so clearing SearchText here
    /// and writing false in the search branch are what decide which mode is restored.
    /// </summary>
    internal override void ApplySettings()
    {
      if (!this.IsSearch)
      {
        Settings.SearchText = string.Empty;

        Settings.BasicUsePathFilter = this.UsePath;
        Settings.BasicSearchPath = this.Path;
        Settings.BasicIncludeSubfolders = this.IncludeSubfolders;
        // An empty name stands for "no name filter"; InitializeSettings reads an empty
        // BasicSearchDocument back as UseName off.
        Settings.BasicSearchDocument = this.UseName ? this.DocumentName : string.Empty;
        // With type filtering off, all four flags are stored as false; InitializeSettings reads
        // all-false back as UseType off, with the Documents|EDocuments default.
        if (this.UseType)
        {
          Settings.BasicRetrieveDocument = this.DocumentType.HasFlag(DocumentFilter.Documents);
          Settings.BasicRetrieveDocumentShortcut = this.DocumentType.HasFlag(DocumentFilter.DocumentShortcuts);
          Settings.BasicRetrieveEDocument = this.DocumentType.HasFlag(DocumentFilter.EDocuments);
          Settings.BasicRetrieveEDocumentShortcut = this.DocumentType.HasFlag(DocumentFilter.EDocumentShortcuts);
        }
        else
        {
          Settings.BasicRetrieveDocument = false;
          Settings.BasicRetrieveEDocument = false;
          Settings.BasicRetrieveDocumentShortcut = false;
          Settings.BasicRetrieveEDocumentShortcut = false;
        }
        if (this.UseFields)
        {
          Settings.BasicIgnoreFieldsFilter = false;
          // Field XML is only regenerated while UseFields is on; otherwise BasicIgnoreFieldsFilter
          // tells readers to disregard whatever BasicFieldsXml still holds.
          Settings.BasicFieldsXml = GetFieldsXml();
        }
        else
        {
          Settings.BasicIgnoreFieldsFilter = true;
        }
        if (this.UseTemplate)
        {
          Settings.BasicIgnoreTemplateFilter = false;

          // The NoTemplateAssigned resource text is also the first entry of TemplateNames.
          // Choosing it sets BasicRetrieveNoTemplateFilter instead of storing a template name, and
          // BasicRetrievalTemplate keeps its previous value.
          if (this.TemplateName == Resources.NoTemplateAssigned)
          {
            Settings.BasicRetrieveNoTemplateFilter = true;
          }
          else
          {
            Settings.BasicRetrieveNoTemplateFilter = false;
            Settings.BasicRetrievalTemplate = this.TemplateName;
          }
        }
        else
        {
          Settings.BasicIgnoreTemplateFilter = true;
        }
        if (this.UseTags)
        {
          Settings.BasicIgnoreTagsFilter = false;
          Settings.BasicTagsXml = GetTagsXml();
        }
        else
        {
          Settings.BasicIgnoreTagsFilter = true;
        }
      }
      else
      {
        Settings.SearchText = this.SearchText;
        Settings.SearchEnableStemming = this.UseStemming;
        Settings.SearchComparisonCollation = (int)this.Sensitivity;
        Settings.BasicUsePathFilter = false;
        // Fuzzy off is stored as zero letters and zero percent, which InitializeSettings reads
        // back as fuzzy off. For example, 3 letters with 0 percent reloads as fuzzy on, because
        // only both being zero means off.
        if (this.UseFuzzySearch)
        {
          Settings.SearchFuzzyNumLetters = this.NumberOfLetters;
          Settings.SearchFuzzyWordPercent = this.PercentageOfWords;
        }
        else
        {
          Settings.SearchFuzzyNumLetters = 0;
          Settings.SearchFuzzyWordPercent = 0;
        }
        // Comes after the assignment from Sensitivity, so the value left in Settings is
        // SearchComparisonCollation.
        Settings.SearchComparisonCollation = this.SearchComparisonCollation;
      }
    }

    /// <summary>
    /// The parameter is nullable, so a command call without an operator, or with no selected field,
    /// changes nothing.
    /// </summary>
    private static void ChangeOperator(ConditionOperator? conditionOperator)
    {
      if (SelectedField != null && conditionOperator.HasValue)
      {
        SelectedField.Operator = conditionOperator.Value;
      }
    }

    /// <summary>
    /// Reverses ApplySettings: Settings decides the mode, and only that mode's properties are
    /// loaded from it.
    /// </summary>
    private void InitializeSettings()
    {
      if (Settings.BasicUsePathFilter && string.IsNullOrWhiteSpace(Settings.SearchText))
      {
        IsSearch = false;
        UsePath = true;
        Path = Settings.BasicSearchPath;
        IncludeSubfolders = Settings.BasicIncludeSubfolders;
        if (string.IsNullOrEmpty(Settings.BasicSearchDocument))
        {
          UseName = false;
        }
        else
        {
          UseName = true;
          DocumentName = Settings.BasicSearchDocument;
        }
        // Rebuilds the type flags from the four stored booleans. For example, only
        // BasicRetrieveDocument true gives Documents and UseType on. All false gives UseType off,
        // with the checkboxes defaulting to Documents|EDocuments.
        DocumentFilter filter = DocumentFilter.None;
        filter |= Settings.BasicRetrieveDocument ? DocumentFilter.Documents : DocumentFilter.None;
        filter |= Settings.BasicRetrieveEDocument ? DocumentFilter.EDocuments : DocumentFilter.None;
        filter |= Settings.BasicRetrieveDocumentShortcut ? DocumentFilter.DocumentShortcuts : DocumentFilter.None;
        filter |= Settings.BasicRetrieveEDocumentShortcut ? DocumentFilter.EDocumentShortcuts : DocumentFilter.None;
        UseType = filter != DocumentFilter.None;
        DocumentType = filter == DocumentFilter.None ? DocumentFilter.Documents | DocumentFilter.EDocuments : filter;
        if (Settings.BasicIgnoreFieldsFilter)
        {
          UseFields = false;
        }
        else
        {
          UseFields = true;
          // Replaces Fields with the criteria parsed from the stored XML, as long as that XML is
          // not null or empty.
          LoadFieldData(Settings.BasicFieldsXml);
        }
        if (Settings.BasicIgnoreTemplateFilter)
        {
          UseTemplate = false;
        }
        else
        {
          UseTemplate = true;
          if (Settings.BasicRetrieveNoTemplateFilter)
          {
            // Maps the stored no-template flag back to the sentinel entry that ApplySettings
            // checks for.
            TemplateName = Resources.NoTemplateAssigned;
          }
          else
          {
            TemplateName = Settings.BasicRetrievalTemplate;
          }
        }
        if (Settings.BasicIgnoreTagsFilter)
        {
          UseTags = false;
        }
        else
        {
          UseTags = true;
          LoadTagData(Settings.BasicTagsXml);
        }
      }
      else
      {
        // Also taken when BasicUsePathFilter is false, even with blank search text.
        IsSearch = true;
        UsePath = false;
        SearchText = Settings.SearchText;
        UseStemming = Settings.SearchEnableStemming;
        // The stored int is cast straight back to CaseAccentSensitivity, the inverse of the (int)
        // cast in ApplySettings.
        Sensitivity = (CaseAccentSensitivity)Settings.SearchComparisonCollation;
        if (Settings.SearchFuzzyNumLetters == 0 && Settings.SearchFuzzyWordPercent == 0)
        {
          UseFuzzySearch = false;
        }
        else
        {
          UseFuzzySearch = true;
        }
        // Copied even when fuzzy matching is off, in which case both values are zero.
        NumberOfLetters = Settings.SearchFuzzyNumLetters;
        PercentageOfWords = Settings.SearchFuzzyWordPercent;
        SearchComparisonCollation = Settings.SearchComparisonCollation;
      }
    }

    /// <summary>
    /// The current Path is passed as the starting folder. Path is only replaced by a non-empty
    /// result that differs from it, so an empty result leaves Path unchanged and does not trigger
    /// validation.
    /// </summary>
    private void BrowseFolders()
    {
      var folderPath = FolderBrowserService.BrowseFolder(this.ConnectionID, this.Path) as string;
      if (!string.IsNullOrEmpty(folderPath) && !folderPath.Equals(this.Path))
      {
        this.Path = folderPath;
      }
    }

    private void HandleToken()
    {

    }

    /// <summary>
    /// Does nothing without a connection. Current field names are passed so the dialog can show
    /// them as selected. On confirmation, Fields is rebuilt from the dialog's IncludedFields with
    /// operator Equal and one null value for each field, so operators and values set earlier are
    /// not kept.
    /// </summary>
    private void ChooseFields()
    {
      try
      {
        if (!string.IsNullOrEmpty(ConnectionID))
        {
          var selectedFields = this.Fields.Select(f => f.Name);
          var selectedListValueFields = new List<string>();
          ChooseFieldsViewModel chooseFieldsViewModel = new ChooseFieldsViewModel(FieldService, ConnectionID, selectedFields, selectedListValueFields, true);
          this.ChooseFieldsRequest.Raise(chooseFieldsViewModel, modifiedViewModel =>
          {
            if (modifiedViewModel.Confirmed)
            {
              var fields = modifiedViewModel.IncludedFields;
              if (fields != null)
              {
                var fieldViewModels = new List<FieldCriteriaViewModel>();
                foreach (var fieldDef in fields)
                {
                      var type = FieldViewModel.GetFieldType(fieldDef.Type);
                      var field = new FieldCriteriaViewModel(fieldDef.Name, ConditionOperator.Equal, type, fieldDef.IsMultiValued, OnDeleteField, fieldDef.ListValues.ToList());
                      // Starts each new criterion with one null value; GetFieldsXml writes a null
                      // value as an empty FVal element.
                      field.AddValue(null, type);
                      fieldViewModels.Add(field);
                }

                // The collection is replaced rather than edited, so the "Fields" notification is
                // needed for bindings to pick up the new instance.
                this.Fields = new ObservableCollection<FieldCriteriaViewModel>(fieldViewModels);
                OnPropertyChanged("Fields");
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

    /// <summary>
    /// Same flow as ChooseFields: needs a connection, passes current tag names, and on confirmation
    /// replaces Tags. Every tag, including one chosen before, comes back with IsSet true.
    /// </summary>
    private void ChooseTags()
    {
      try
      {
        if (!string.IsNullOrEmpty(this.ConnectionID))
        {
          var includedTags = this.Tags.Select(t => t.Name);
          var tagSelectionVM = new ChooseTagsViewModel(TagService, this.ConnectionID, includedTags);
          this.ChooseTagsRequest.Raise(tagSelectionVM, modifiedViewModel =>
          {
            if (modifiedViewModel.Confirmed)
            {
              var tags = modifiedViewModel.IncludedTags;
              var tagViewModels = new List<RetrievalTagViewModel>();
              foreach (var tag in tags)
              {
                tagViewModels.Add(new RetrievalTagViewModel(tag.TagName, tag.ID, true, OnDeleteTag));
              }
              this.Tags = new ObservableCollection<RetrievalTagViewModel>(tagViewModels);
              this.OnPropertyChanged("Tags");
            }
          });
        }
      }
      catch (Exception ex)
      {
        ex.HandleMetadataException();
      }
    }

    /// <summary>
    /// Builds a bare fragment without an XML declaration. For example,
    /// &lt;FieldCriteriaCollection&gt;&lt;FieldCriteria FName="Amount" FieldCondition="Equal"
    /// FType="String"
    /// MultiValued="False"&gt;&lt;FieldDataCollection&gt;&lt;FVal&gt;10&lt;/FVal&gt;&lt;/FieldDataCollection&gt;&lt;/FieldCriteria&gt;&lt;/FieldCriteriaCollection&gt;.
    /// LoadFieldData walks this exact element order.
    /// </summary>
    private string GetFieldsXml()
    {
      try
      {
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Encoding = Encoding.UTF8;
        settings.OmitXmlDeclaration = true;
        settings.ConformanceLevel = ConformanceLevel.Fragment;

        StringBuilder sb = new StringBuilder();
        using (var writer = XmlWriter.Create(sb, settings))
        {
          writer.WriteStartElement(FieldCriteriaCollElement);

          foreach (var field in this.Fields)
          {
            writer.WriteStartElement(FieldCriteriaElement);
            writer.WriteAttributeString(NameAttr, field.Name);
            writer.WriteAttributeString(ConditionAttr, field.Operator.ToString());
            writer.WriteAttributeString(TypeAttr, field.Type.ToString());
            // Boolean.ToString gives "True" or "False".
            writer.WriteAttributeString(MVAttr, field.IsMultiValued.ToString(CultureInfo.InvariantCulture));
            writer.WriteStartElement(FieldDataCollElement);
            foreach (var fieldValue in field.Values)
            {
              // A null value becomes an empty FVal element, which LoadFieldData reads back as an
              // empty string, not null.
              var value = fieldValue.Value != null ? fieldValue.Value.ToString() : string.Empty;
              writer.WriteElementString(ValAttr, value);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
          }

          writer.WriteEndElement();
          writer.Close();
        }
        return sb.ToString();  
      }
      catch (Exception ex)
      {
        // On any failure the exception is passed to the handler and an empty string is returned,
        // which LoadFieldData treats as "no field data".
        ex.HandleApplicationException();
      }
      return string.Empty;
    }

    /// <summary>
    /// Produces, for example, &lt;TagCriteriaCollection&gt;&lt;TagCriteria Id="5"
    /// IsSetCriteria="True"&gt;Name&lt;/TagCriteria&gt;&lt;/TagCriteriaCollection&gt;; WriteString
    /// escapes any markup characters in the tag name.
    /// </summary>
    private string GetTagsXml()
    {
      try
      {
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Encoding = Encoding.UTF8;
        settings.OmitXmlDeclaration = true;
        settings.ConformanceLevel = ConformanceLevel.Fragment;

        StringBuilder sb = new StringBuilder();
        using (var writer = XmlWriter.Create(sb, settings))
        {
          writer.WriteStartElement(TagCriteriaCollElement);

          foreach (var tag in Tags)
          {
            writer.WriteStartElement(TagCriteriaElement);
            writer.WriteAttributeString(TagIdAttr, tag.ID.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString(IsTagSetAttr, tag.IsSet.ToString(CultureInfo.InvariantCulture));
            writer.WriteString(tag.Name);
            writer.WriteEndElement();
          }

          writer.WriteEndElement();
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

    /// <summary>
    /// A forward-only walk that expects the element order written by GetFieldsXml. Whitespace and
    /// comments are skipped so that each Read lands on an element or text node. A null or empty
    /// string leaves Fields untouched; otherwise Fields is replaced, even with an empty list.
    /// </summary>
    private void LoadFieldData(string fieldXml)
    {
      if (!string.IsNullOrEmpty(fieldXml))
      {
        XmlReaderSettings xrs = new XmlReaderSettings();
        xrs.IgnoreWhitespace = true;
        xrs.CheckCharacters = false;
        xrs.IgnoreComments = true;

        List<FieldCriteriaViewModel> viewModels = new List<FieldCriteriaViewModel>();
        using (StringReader srdr = new StringReader(fieldXml))
        {
          using (XmlReader reader = XmlReader.Create(srdr, xrs))
          {
            if (reader.ReadToFollowing(FieldCriteriaCollElement))
            {
              if (!reader.IsEmptyElement)
              {
                reader.Read();

                // After each criterion is consumed, the reader stands on the next FieldCriteria or
                // on the collection's end tag, whose name differs and ends the loop.
                while (reader.Name == FieldCriteriaElement)
                {
                  FieldCriteriaViewModel field = new FieldCriteriaViewModel(
                    reader.GetAttribute(NameAttr),
                    reader.GetAttributeAsEnum<ConditionOperator>(ConditionAttr),
                    GetFieldType(reader.GetAttribute(TypeAttr)),
                    reader.GetAttributeAsBoolean(MVAttr),
                    OnDeleteField,
                    null);

                  reader.Read(); // read into "FieldData"

                  if (reader.IsEmptyElement) // there are no field values
                  {
                    reader.Read();  // read past empty element
                  }
                  else
                  {
                    // go through all the field values
                    if (reader.ReadToFollowing(ValAttr))
                    {
                      while (reader.Name == ValAttr)
                      {
                        if (reader.IsEmptyElement) // an empty value has no text node or end tag
                        {
                          field.AddValue(GetValue(field.Type, string.Empty), field.Type);
                          reader.Read();
                          continue;
                        }
                        // Non-empty value: this Read lands on the text node whose Value is the
                        // field value, the next Read reaches the FVal end tag, and ReadEndElement
                        // consumes it, leaving the reader on the next FVal or on the
                        // FieldDataCollection end tag.
                        reader.Read();
                        field.AddValue(GetValue(field.Type, reader.Value), field.Type);
                        reader.Read();
                        reader.ReadEndElement(); // read past "FieldDefValue"
                      }
                    }

                    reader.ReadEndElement(); // read past "FieldData"
                  }

                  viewModels.Add(field);
                  reader.ReadEndElement(); // read past "Field"
                }
              }
            }
          }
        }
        this.Fields = new ObservableCollection<FieldCriteriaViewModel>(viewModels);
        OnPropertyChanged("Fields");
      }
    }

    /// <summary>
    /// Returns the text unchanged whatever the field type, so every value loaded from XML is held
    /// as a string.
    /// </summary>
    private object GetValue(FieldType fieldType, string val)
    {
      return val;
    }

    /// <summary>
    /// Parses the enum name written by field.Type.ToString() in GetFieldsXml back into a FieldType.
    /// </summary>
    private FieldType GetFieldType(string type)
    {
      FieldType fieldType = FieldType.String;
      
      // Parse to return the expected type.
      try
      {
        Enum.TryParse(type, out fieldType);
      }
      catch { }
      return fieldType;
    }

    /// <summary>
    /// Same walk as LoadFieldData for tag XML. It raises no change notification; its only caller is
    /// InitializeSettings, during construction.
    /// </summary>
    private void LoadTagData(string tagXml)
    {
      if (!string.IsNullOrEmpty(tagXml))
      {
        XmlReaderSettings xrs = new XmlReaderSettings();
        xrs.IgnoreWhitespace = true;
        xrs.CheckCharacters = false;
        xrs.IgnoreComments = true;
        List<RetrievalTagViewModel> viewModels = new List<RetrievalTagViewModel>();
        using (StringReader srdr = new StringReader(tagXml))
        {
          using (XmlReader reader = XmlReader.Create(srdr, xrs))
          {
            if (reader.ReadToFollowing(TagCriteriaCollElement))
            {
              if (!reader.IsEmptyElement)
              {
                reader.Read();
                while (reader.Name == TagCriteriaElement)
                {
                  // Attributes are read while the reader is still on the TagCriteria start
                  // element; after Read it is on the text node holding the tag name.
                  bool isTagSet = reader.GetAttributeAsBoolean(IsTagSetAttr);
                  int id = reader.GetAttributeAsInt32(TagIdAttr);
                  reader.Read();
                  string tagName = reader.Value;
                  reader.Read();
                  viewModels.Add(new RetrievalTagViewModel(tagName, id, isTagSet, OnDeleteTag));
                  reader.ReadEndElement(); // read past "Tag"
                }
                reader.ReadEndElement(); // read past "TagCollection"
              }
            }
          }
        }
        this.Tags = new ObservableCollection<RetrievalTagViewModel>(viewModels);
      }
    }

    /// <summary>
    /// The sentinel entry is added first, so it stays the first option even without a connection or
    /// when the fetch fails. Because the method is async void, exceptions from the awaited call
    /// cannot reach ConnectionUpdated's catch and are handled here.
    /// </summary>
    private async void LoadTemplates()
    {
      TemplateNames.Clear();
      TemplateNames.Add(Resources.NoTemplateAssigned);

      try
      {
        if (!string.IsNullOrEmpty(ConnectionID))
        {
          var templateList = await FieldService.GetAllTemplatesAsync(this.ConnectionID);
          foreach (var tn in templateList)
          {
            TemplateNames.Add(tn);
          }
        }
        OnPropertyChanged("TemplateNames");
      }
      catch (Exception ex)
      {
        ex.DisplayUIException();
      }
    }

    /// <summary>
    /// ConnectionID is used by ChooseFields, ChooseTags and BrowseFolders, so it is set before
    /// templates are reloaded for the new connection.
    /// </summary>
    private void ConnectionUpdated(string connectionID)
    {
      try
      {
        // Update template names
        ConnectionID = connectionID;
        LoadTemplates();
      }
      catch (Exception ex)
      {
        ex.HandleApplicationException();
      }
    }

    /// <summary>
    /// Handed to each tag view model as its delete callback; it removes the tag from whichever Tags
    /// collection is current.
    /// </summary>
    private void OnDeleteTag(RetrievalTagViewModel tag)
    {
      this.Tags.Remove(tag);
      OnPropertyChanged("Tags");
    }

    private void OnDeleteField(FieldCriteriaViewModel field)
    {
      this.Fields.Remove(field);
      OnPropertyChanged("Fields");
    }

    /// <summary>
    /// Builds one menu item from each token, pairing its display name with its key.
    /// </summary>
    private List<TokenListMenuItem> CreateTokenMenus()
    {
      var menus = new List<TokenListMenuItem>();
      foreach (var token in this.tokens)
      {
        menus.Add(new TokenListMenuItem(token.DisplayName, token.Name, false, true));
      }
      return menus;
    }

    private void OnOpenTokenDialog()
    {
      // The dialog gets new lists copied from AllTokens, so nothing it does to them changes
      // AllTokens.
      DefaultTokenDialogEventArgs args = new DefaultTokenDialogEventArgs(new List<TokenListMenuItem>(this.AllTokens), new List<TokenListMenuItem>(this.AllTokens));

      using (TokenBindingDialog tokenDialog = new TokenBindingDialog(args.AllTokens, args.MenuTokens, args.TokenFilter))
      {
        // Modal; only an OK result inserts the chosen token text at the caret, and the using block
        // disposes the dialog either way.
        if (tokenDialog.ShowDialogRtl(Win32WindowWrapper.GetApplicationWindow()) == System.Windows.Forms.DialogResult.OK)
        {
          this.UpdateDocumentName(tokenDialog.TokenValue);
        }
      }
    }

    private void OnTokenSelected(object token)
    {
      // The command parameter is a token key such as "Date"; TokenParser.CreateToken wraps it in
      // token syntax before insertion, and a non-string or empty parameter is ignored.
      var tokenKey = token as string;
      if (!string.IsNullOrEmpty(tokenKey))
      {
        this.UpdateDocumentName(  Obnevio.TokenParser.CreateToken(tokenKey));
      }
    }

    private string CreateFieldToken(string fieldName)
    {
      // Prefixes the field name with "Field." before building the token.
      return Obnevio.TokenParser.CreateToken(@"Field." + fieldName);
    }

    /// <summary>
    /// Inserts the text at caretPosition and moves the caret past it. For example, with "Scan_" and
    /// caret 5, inserting text of length 6 leaves the caret at 11. Null or empty text changes
    /// nothing.
    /// </summary>
    private void UpdateDocumentName(string path)
    {
      if (!string.IsNullOrEmpty(path))
      {
        this.DocumentName = this.DocumentName.Insert(this.caretPosition, path);
        this.caretPosition += path.Length;

        //This is a manual change so for it to not be overridden by TrackCaret
        // Track caret is fired every time text is changed
        this.isManualChangeCaret = true;
        // The flag is set before this notification because the text change it causes runs
        // TrackCaret, which must restore caretPosition.
        this.OnPropertyChanged("DocumentName");
      }
    }

    /// <summary>
    /// No subscriber means nothing is raised.
    /// </summary>
    private void RaiseErrorsChanged(String propertyName)
    {
      if (ErrorsChanged != null)
      {
        ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
      }
    }

    /// <summary>
    /// The parameter must be the Destination Name TextBox. Normally it records the user's caret
    /// index. Right after UpdateDocumentName it instead puts caretPosition back into the textbox
    /// once and clears the flag, so the caret ends after the inserted token.
    /// </summary>
    private void TrackCaret(object textBox)
    {
      if (this.isManualChangeCaret)
      {
        this.isManualChangeCaret = false;

        var txtBox = (TextBox)textBox;
        txtBox.CaretIndex = this.caretPosition;
      }
      else
      {
        var txtBox = (TextBox)textBox;
        this.caretPosition = txtBox.CaretIndex;
      }
    }

    private void RetrievalViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only Path changes are validated. With UsePath on, a blank or whitespace path stores "Need
      // path." under "Path"; any other case clears that entry, and errorsContainer reports the
      // change through ErrorsChanged.
      if (e.PropertyName == "Path")
      {
        // If UsePath is turned off, "Path" should not be considered.
        // Otherwise, "Path" should be validated if UsePath is on.
        if (UsePath && string.IsNullOrWhiteSpace(Path))
        {
          var errors = new List<ValidationResult>();
          errors.Add(new ValidationResult(false, "Need path."));
          errorsContainer.SetErrors(e.PropertyName, errors);
        }
        else
        {
          errorsContainer.ClearErrors(e.PropertyName);
        }
      }
    }
  }
}
