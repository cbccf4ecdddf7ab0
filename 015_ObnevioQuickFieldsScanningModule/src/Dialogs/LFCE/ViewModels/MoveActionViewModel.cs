/*
 * Edits the destination folder path of a move-document post-processing action and saves it as a
 * Path element inside Properties. The path can be typed, picked with the folder browser service,
 * or built by inserting tokens. Built-in tokens come from the token selector or dialog, and field
 * tokens from a field picker. Every insertion goes through UpdateFolderPath, which places text at
 * the caret position that TrackCaret records from the view's text box, then puts the caret after
 * the inserted text. The connection ID used for browsing and by the field picker is replaced on
 * each SetConnectionEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Obnevio.QuickFields.Interfaces;
using Obnevio.QuickFields.ViewModels;
using Obnevio.UI;
using static Obnevio.UI.ControlWithTokens;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE.ViewModels
{
  public class MoveActionViewModel : ActionBaseViewModel
  {
    #region Private Constants

    private const string PostProcess = "PostProcess";

    private const string Path = "Path";

    #endregion Private Constants

    #region Private Fields

    private readonly IFieldsService fieldsService;
    private readonly IFolderBrowserService folderBrowserService;
    /// <summary>
    /// Pairs of token names and localized display names, which CreateTokenMenus turns into
    /// AllTokens.
    /// </summary>
    private readonly List<TokenName> tokens;

    private string connectionID;

    /// <summary>
    /// Last caret index seen in the path text box, and the position where UpdateFolderPath inserts.
    /// </summary>
    private int caretPosition;
    /// <summary>
    /// Set after an insertion so the next TrackCaret call puts the caret back at caretPosition
    /// instead of reading it.
    /// </summary>
    private bool isManualChangeCaret;

    #endregion Private Fields

    #region Public Constructors

    public MoveActionViewModel(string connectionID, IFieldsService fieldsService, IFolderBrowserService folderBrowserService, IEventAggregator eventAggregator) : base(ActionType.MoveDocument)
    {
      this.BrowseCommand = new DelegateCommand(BrowseFolders);
      this.TrackCaretCommand = new DelegateCommand<object>(TrackCaret);

      this.tokens = new List<TokenName>();
      this.tokens.Add(new TokenName("Date", Resources.LFCE_Token_Date));
      this.tokens.Add(new TokenName("Time", Resources.LFCE_Token_Time));
      this.tokens.Add(new TokenName("Date Time", Resources.LFCE_Token_DateTime));
      this.tokens.Add(new TokenName("Name", Resources.LFCE_Token_Name));
      this.tokens.Add(new TokenName("Username", Resources.LFCE_Token_Username));
      this.tokens.Add(new TokenName("Computer Name", Resources.LFCE_Token_ComputerName));
      this.tokens.Add(new TokenName("Path", Resources.LFCE_Token_Path));
      this.tokens.Add(new TokenName("Source Path", Resources.LFCE_Token_Source));
      this.tokens.Add(new TokenName("TemplateName", Resources.LFCE_Token_TemplateName));

      // Created before TokenSelector, which receives it; tokens must also be filled before
      // CreateTokenMenus reads them below.
      this.OpenFieldSelectorCommand = new DelegateCommand(OnOpenFieldSelector);

      this.TokenSelector = new TokenSelectorViewModel(tokens, this.OpenFieldSelectorCommand);
      this.TokenSelector.OpenTokenDialogCommand = new DelegateCommand(OnOpenTokenDialog);
      this.TokenSelector.SelectTokenCommand = new DelegateCommand<object>(OnTokenSelected);
      this.connectionID = connectionID;
      this.fieldsService = fieldsService;
      this.folderBrowserService = folderBrowserService;

      // Starting from an empty string lets UpdateFolderPath call Insert before any path has been
      // set.
      this.FolderPath = string.Empty;
      this.AllTokens = CreateTokenMenus();

      eventAggregator.GetEvent<SetConnectionEvent>().Subscribe(this.ConnectionUpdated);
    }

    #endregion Public Constructors

    #region Public Properties

    public string FolderPath { get; set; }

    public DelegateCommand BrowseCommand { get; private set; }

    public System.Windows.Input.ICommand OpenFieldSelectorCommand { get; set; }

    public System.Windows.Input.ICommand TrackCaretCommand { get; private set; }

    public TokenSelectorViewModel TokenSelector { get; private set; }

    /// <summary>
    /// Exposes the request object reached through PostProcessingViewModel, which
    /// OnOpenFieldSelector raises, so the view can bind to it.
    /// </summary>
    public InteractionRequest<ChooseFieldsViewModel> AddFieldsRequest
    {
      get { return PostProcessingViewModel.AddFieldsRequest; }
    }

    public List<TokenListMenuItem> AllTokens { get; private set; }

    #endregion Public Properties

    #region Public Methods

    public override void Deserialize(XmlReader reader)
    {
      if (reader.ReadToFollowing(Properties) && !reader.IsEmptyElement)
      {
        reader.Read();

        this.FolderPath = reader.ReadElementContentAsString();

        reader.ReadEndElement();
      }
      reader.ReadEndElement();
    }

    public override void Serialize(XmlWriter writer)
    {
      writer.WriteStartElement(PostProcess);
      writer.WriteAttributeString("Type", "MoveAction");

      writer.WriteStartElement(Properties);
      writer.WriteElementString(Path, this.FolderPath);
      writer.WriteEndElement();

      writer.WriteEndElement();
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Called with the path TextBox. Normally it records the caret index; after an insertion it
    /// moves the caret to just after the inserted text, then resumes recording.
    /// </summary>
    private void TrackCaret(Object textBox)
    {
      if (isManualChangeCaret)
      {
        isManualChangeCaret = false;
        (textBox as System.Windows.Controls.TextBox).CaretIndex = caretPosition;
      }
      else
      {
        caretPosition = (textBox as System.Windows.Controls.TextBox).CaretIndex;
      }
    }

    private void OnOpenTokenDialog()
    {
      // The dialog gets two separate copies of AllTokens, one as all tokens and one as menu
      // tokens; only an OK result inserts the token value it returns.
      DefaultTokenDialogEventArgs e = new DefaultTokenDialogEventArgs(new List<TokenListMenuItem>(this.AllTokens),
                                                                      new List<TokenListMenuItem>(this.AllTokens));
      using (TokenBindingDialog tokenDialog = new TokenBindingDialog(e.AllTokens, e.MenuTokens, e.TokenFilter))
      {
        if (tokenDialog.ShowDialogRtl(Win32WindowWrapper.GetApplicationWindow()) == System.Windows.Forms.DialogResult.OK)
        {
          UpdateFolderPath(tokenDialog.TokenValue);
        }
      }
    }

    private void OnOpenFieldSelector()
    {
      ChooseFieldsViewModel viewModel = new ChooseFieldsViewModel(this.fieldsService,
                                                                  this.connectionID,
                                                                  new List<string>(),
                                                                  new List<string>(),
                                                                  true);

      PostProcessingViewModel.AddFieldsRequest.Raise(viewModel, (modifiedViewModel) =>
      {
        if (modifiedViewModel.Confirmed)
        {
          var fields = modifiedViewModel.IncludedFields;
          if (fields != null)
          {
            // Each chosen field becomes a Field.-prefixed token, and the tokens are joined without
            // separators. For example, fields Invoice and Vendor insert
            // CreateToken("Field.Invoice") followed by CreateToken("Field.Vendor") as one string.
            UpdateFolderPath(String.Join("", fields.Select((f) => this.CreateFieldToken(f.Name))));
          }
        }
      });

    }

    private void OnTokenSelected(object token)
    {
      // Parameters that are not strings, or are empty strings, insert nothing.
      string tokenName = token as string;
      if (!string.IsNullOrEmpty(tokenName))
      {
        UpdateFolderPath(TokenParser.CreateToken(tokenName));
      }
    }

    private string CreateFieldToken(string fieldName)
    {
      return TokenParser.CreateToken("Field." + fieldName);
    }

    /// <summary>
    /// Inserts at caretPosition and advances it by the inserted length. For example, path "AB" with
    /// caret 1 and a 4-character str becomes "A" + str + "B" with caret 5. Null or empty input
    /// changes nothing.
    /// </summary>
    private void UpdateFolderPath(String str)
    {
      if (!string.IsNullOrEmpty(str))
      {
        this.FolderPath = this.FolderPath.Insert(caretPosition, str);
        this.caretPosition += str.Length;
        this.isManualChangeCaret = true;
        this.OnPropertyChanged(nameof(this.FolderPath));
      }
    }

    private List<TokenListMenuItem> CreateTokenMenus()
    {
      List<TokenListMenuItem> menus = new List<TokenListMenuItem>();
      foreach (TokenName token in this.tokens)
      {
        menus.Add(new TokenListMenuItem(token.DisplayName, token.Name, false, true));
      }

      return menus;
    }

    private void BrowseFolders()
    {
      // A null or empty result, or the same path again, leaves FolderPath and its notification
      // untouched.
      string chosenFolder = this.folderBrowserService.BrowseFolder(this.connectionID, this.FolderPath);

      if (!string.IsNullOrEmpty(chosenFolder) && !chosenFolder.Equals(this.FolderPath))
      {
        this.FolderPath = chosenFolder;
        this.OnPropertyChanged(nameof(this.FolderPath));
      }
    }

    private void ConnectionUpdated(string connectionID)
    {
      // Only stores the ID for the next browse or field pick.
      this.connectionID = connectionID;
    }
    #endregion Private Methods
  }
}
