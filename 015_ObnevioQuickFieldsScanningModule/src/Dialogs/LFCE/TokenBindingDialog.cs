/*
 * A WinForms dialog for editing a text value that mixes plain text with tokens. The constructor
 * copies and filters the caller's token lists and gives them to the text box (uxText), the token
 * tree and the token editor. Selecting tokens in the text drives the editor, header and test panel
 * through Text_SelectedTokensChanged, and edits made in the editor are written back through
 * TokenEditor_TokenUpdated. The help topic is static and shared by every dialog: a private static
 * event tells each open instance when it changes, and each instance subscribes in its constructor
 * and unsubscribes in Dispose. Image requests go to the instance GetImage handler first and to the
 * static handler only if that one leaves the request unhandled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Project;
using Obnevio.QuickFields.ScanningModule;
using Obnevio.UI;
using static Obnevio.UI.ControlWithTokens;

namespace Obnevio.QuickFields.ScanningModule.Dialogs.LFCE
{
    /// <summary>
    ///     A dialog that allows editing of a value using tokens.
    /// </summary>
    public class TokenBindingDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Shared by all instances; only the HelpTopic property writes it, so that a change can be
        /// broadcast.
        /// </summary>
        private static string helpTopic = String.Empty;
        /// <summary>
        /// Read only inside the TokenValue setter, so it must be set before TokenValue to have an
        /// effect.
        /// </summary>
        private bool selectAllTextInitially = false;
        /// <summary>
        /// Starts true to match the designed form height, which includes the test area; the
        /// constructor's ShowTokenTesting = false then goes through the shrink branch and removes
        /// that height.
        /// </summary>
        private bool showTokenTesting = true;
        /// <summary>
        /// Applied once in the constructor to the copied allTokens list.
        /// </summary>
        private Func<TokenListMenuItem, bool> tokenFilter = null;
        /// <summary>
        /// Private copies, so filtering and later additions never touch the lists the caller passed
        /// in.
        /// </summary>
        private List<TokenListMenuItem> allTokens = new List<TokenListMenuItem>();
        private List<TokenListMenuItem> menuTokens = new List<TokenListMenuItem>();
        /// <summary>
        /// Created once in the constructor and reused by every run of uxTestControl_PerformTest.
        /// </summary>
        private Obnevio.TokenResolver tokenResolver;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.Button uxHelp;
        private System.Windows.Forms.ImageList treeImageList;
        private Obnevio.UI.RtlGroupBox uxTokenTreeContainer;
        private Obnevio.UI.RtlGroupBox uxTokenEditorContainer;
        private System.Windows.Forms.CheckBox uxShowAllText;
        private Obnevio.UI.TokenRichTextBox uxText;
        private Obnevio.UI.RtlSplitContainer uxEditorSplitContainer;
        private Obnevio.UI.FilteredTokenTreeView uxTokenTree;
        private Obnevio.UI.RtlSplitContainer uxTextSplitContainer;
        private Obnevio.UI.TokenEditorControl uxTokenEditor;
        private Obnevio.UI.LfLinkLabel uxShowTesting;
        private System.Windows.Forms.Label uxShowTestingFake;
        private System.Windows.Forms.Label uxTokenEditorHeader;
        private Obnevio.UI.MultivaluedTestControlDuo uxTestControl;

        /// <summary>
        /// Builds the controls only; none of the event wiring, token loading or help subscription
        /// done by the other constructor happens here.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        public TokenBindingDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The dialog works on its own copies of the token lists; items that fail tokenFilter are
        /// removed from the copy, and the caller's lists stay as they are.
        /// </summary>
        public TokenBindingDialog(List<TokenListMenuItem> allTokens, List<TokenListMenuItem> menuTokens = null, Func<TokenListMenuItem, bool> tokenFilter = null)
            : this()
        {
            this.uxTokenTree.GetImage += uxTokenTree_GetImage;
            this.uxTokenTree.GetRootNodeText += uxTokenTree_GetRootNodeText;
            this.uxText.UnknownToken += Text_UnknownToken;

            // Starts with empty text; a caller sets the content afterwards through TokenValue.
            this.uxText.Text = String.Empty;

            this.allTokens.AddRange( allTokens );
            if ( menuTokens != null )
            {
                this.menuTokens.AddRange( menuTokens );
            }
            this.tokenFilter = tokenFilter;
            if ( tokenFilter != null )
            {
                // Runs backwards so RemoveAt never shifts an item that is still unvisited: with 5
                // items and index 3 failing, removing it moves only index 4, which was already
                // checked.
                for ( int x = this.allTokens.Count - 1; x >= 0; x-- )
                {
                    if ( !tokenFilter( this.allTokens[x] ) )
                    {
                        this.allTokens.RemoveAt( x );
                    }
                }
            }

            // The same filtered list feeds the text box and the tree, so the text only recognizes
            // tokens the tree can offer.
            this.uxText.UpdateAvailableTokens( this.allTokens, true );
            this.uxTokenTree.SetTokens( this.allTokens );
            this.uxTokenTree.PostClickFocusTarget = uxText;
            this.uxTokenTree.TokenClicked += TokenTree_TokenClicked;
            this.uxTokenTree.ResolveDelayLoadedToken += uxTokenTree_ResolveDelayLoadedToken;

            // Starts in the same state as Text_SelectedTokensChanged with no selection: empty
            // editor and the "no tokens" header.
            uxTokenEditor.TokenValue = String.Empty;
            uxTokenEditorHeader.Text = Resources.LFCE_TokenBindingDialog_NoTokens;
            uxTokenEditor.SetTokens( this.menuTokens );

            if ( this.RightToLeft == RightToLeft.Yes )
            {
                // Right-aligns the header for right-to-left layout: with a container 300 wide, a
                // header 120 wide and a right margin of 3, Left becomes 177.
                this.uxTokenEditorHeader.Left = this.uxTokenEditorContainer.Width - this.uxTokenEditorHeader.Width - this.uxTokenEditorHeader.Margin.Right;
            }

            this.tokenResolver = new Obnevio.TokenResolver();
            this.uxTestControl.PerformTest += uxTestControl_PerformTest;

            // Because the field starts true, this hides the test control and takes 180 off both
            // Height and MinimumSize.
            this.ShowTokenTesting = false;

            // help
            this.uxHelp.Visible = !String.IsNullOrWhiteSpace( TokenBindingDialog.HelpTopic );
            // The static event holds this instance until Dispose removes the handler; a new
            // delegate with the same target and method compares equal, so that removal matches
            // this one.
            TokenBindingDialog.HelpTopicChanged += new EventHandler( this.HandleHelpTopicChanged );
        }

        /// <summary>
        /// Registers a handler to use to get images for tokens provided by module code. When called, a token's full name should be provided as user data.
        /// </summary>
        public static event EventHandler<RequestEventArgs<Image, string>> GetImageStatic;

        /// <summary>
        /// Registers a handler to get the text of the root node.
        /// </summary>
        public static event EventHandler<RequestEventArgs<string>> GetRootNodeTextStatic;

        /// <summary>
        /// Registers a handler to evaluate and replace invalid tokens
        /// </summary>
        public event EventHandler<RequestEventArgs<TokenListMenuItem, TokenParserMatch>> UnknownToken;

        /// <summary>
        /// Registers a handler to use to get images for tokens provided by module code. When called, a token's full name should be provided as user data.
        /// </summary>
        public event EventHandler<RequestEventArgs<Image, string>> GetImage;

        /// <summary>
        /// Passes the text box's unknown-token request on to subscribers; with no subscriber the
        /// request is left untouched.
        /// </summary>
        protected virtual void OnUnknownToken( object sender, RequestEventArgs<TokenListMenuItem, TokenParserMatch> e )
        {
            if ( this.UnknownToken != null )
                this.UnknownToken( sender, e );
        }

        /// <summary>
        /// The setter raises HelpTopicChanged only on a real change, with a null sender, and every
        /// open dialog then updates its Help button.
        /// </summary>
        public static string HelpTopic
        {
            get { return helpTopic; }

            set
            {
                if ( helpTopic != value )
                {
                    helpTopic = value;
                    if ( TokenBindingDialog.HelpTopicChanged != null )
                        TokenBindingDialog.HelpTopicChanged.Invoke( null, EventArgs.Empty );
                }
            }
        }

        [Browsable( false )]
        public string TokenValue
        {
            get { return this.uxText.TokenValue; }
            // After the text is loaded, either all of it is selected or the caret goes to the end;
            // focus then moves to the text box.
            set
            {
                this.uxText.TokenValue = value;
                if ( this.SelectAllTextInitially )
                {
                    this.uxText.SelectAll();
                }
                else
                {
                    this.uxText.Select( this.uxText.Text.Length, 0 );
                }
                this.uxText.Focus();
            }
        }

        /// <summary>
        /// Toggling adds or removes 180 pixels of form height for the test control and swaps the
        /// link text between show and hide.
        /// </summary>
        public bool ShowTokenTesting
        {
            get { return this.showTokenTesting; }
            set
            {
                if ( this.showTokenTesting != value )
                {
                    this.showTokenTesting = value;
                    const int extra = 180;
                    if ( this.showTokenTesting )
                    {
                        this.Height += extra;
                        this.MinimumSize = new System.Drawing.Size( this.MinimumSize.Width, this.MinimumSize.Height + extra );
                        this.uxTestControl.Visible = true;
                    }
                    else
                    {
                        // When hiding, MinimumSize is lowered before Height, because a form cannot
                        // be made shorter than its minimum size; when showing, Height grows first
                        // and the minimum follows.
                        this.uxTestControl.Visible = false;
                        this.MinimumSize = new System.Drawing.Size( this.MinimumSize.Width, this.MinimumSize.Height - extra );
                        this.Height -= extra;
                    }
                    this.uxShowTesting.Text = this.showTokenTesting ? Resources.LFCE_TokenBindingDialog_HideTest : Resources.LFCE_TokenBindingDialog_ShowTest;
                    // The plain label mirrors the link's wording, so swapping between them in
                    // Text_SelectedTokensChanged keeps the same text on screen.
                    this.uxShowTestingFake.Text = this.uxShowTesting.Text;
                    if ( this.RightToLeft == RightToLeft.Yes )
                    {
                        // Right-aligns the link inside the editor container's padding for
                        // right-to-left layout, and the plain label is placed at the same spot.
                        this.uxShowTesting.Left = this.uxTokenEditorContainer.Width - this.uxTokenEditorContainer.Padding.Right - this.uxShowTesting.Margin.Right - this.uxShowTesting.Width;
                        this.uxShowTestingFake.Left = this.uxShowTesting.Left;
                    }
                }
            }
        }

        /// <summary>
        /// Raised only by the HelpTopic setter; each constructed dialog adds HandleHelpTopicChanged
        /// to it.
        /// </summary>
        private static event EventHandler HelpTopicChanged;

        public bool SelectAllTextInitially
        {
            get { return this.selectAllTextInitially; }
            set { this.selectAllTextInitially = value; }
        }

        public void EnsureVisible(string category)
        {
            this.uxTokenTree.EnsureVisible( category );
        }

        #region Event handlers

        /// <summary>
        /// A checked box turns link mode off and collapses the editor pane, since Panel2Collapsed
        /// ends up equal to Checked.
        /// </summary>
        private void ShowAllText_CheckedChanged( object sender, EventArgs e )
        {
            this.uxTokenEditorContainer.Enabled = !uxShowAllText.Checked;
            this.uxTokenEditorHeader.Enabled = !uxShowAllText.Checked;
            this.uxText.LinkMode = !uxShowAllText.Checked;
            this.uxEditorSplitContainer.Panel2Collapsed = !this.uxText.LinkMode;
        }

        /// <summary>
        /// Sets the state for zero, exactly one, or several selected tokens; only the single-token
        /// case enables the editor, the test link and the test control.
        /// </summary>
        private void Text_SelectedTokensChanged( object sender, EventArgs e )
        {
            if ( this.uxText.SelectedTokens.Length == 0 )
            {
                this.uxTokenEditor.Enabled = false;
                this.uxTokenEditor.TokenValue = String.Empty;
                this.uxShowTesting.Visible = false;
                this.uxShowTestingFake.Visible = true;
                this.uxTestControl.Enabled = false;
                this.uxTokenEditorHeader.Text = Resources.LFCE_TokenBindingDialog_NoTokens;
            }
            else if ( this.uxText.SelectedTokens.Length == 1 )
            {
                Obnevio.UI.TokenRichTextBox.ITokenLink link = this.uxText.SelectedTokens[0];
                this.uxTokenEditor.Enabled = true;
                // A link with no Token counts as multivalued.
                bool isMultiValued = true;
                if ( link.Token != null )
                {
                    isMultiValued = link.Token.IsMultivalued;
                }
                this.uxTokenEditor.TokenStartedAsMultivalued = isMultiValued;
                this.uxTokenEditor.TokenValue = link.FullText;
                this.uxShowTesting.Visible = true;
                this.uxShowTestingFake.Visible = false;
                this.uxTestControl.Enabled = true;
                this.uxTokenEditorHeader.Text = link.DelimitedName;
            }
            else
            {
                this.uxTokenEditor.Enabled = false;
                this.uxTokenEditor.TokenValue = String.Empty;
                this.uxShowTesting.Visible = false;
                this.uxShowTestingFake.Visible = true;
                this.uxTestControl.Enabled = false;
                this.uxTokenEditorHeader.Text = Resources.LFCE_TokenBindingDialog_MultipleTokens;
            }
            // Runs in every case; with zero or several tokens selected, uxTestControl_PerformTest
            // answers with a single empty string, which clears the result.
            this.uxTestControl.PerformTestWithCurrentValues();
            if ( this.RightToLeft == RightToLeft.Yes )
            {
                this.uxTokenEditorHeader.Left = this.uxTokenEditorContainer.Width - this.uxTokenEditorHeader.Width - this.uxTokenEditorHeader.Margin.Right;
            }
        }

        private void Help_Click( object sender, EventArgs e )
        {
            this.ShowHelp( true );
        }

        protected override void OnHelpRequested( HelpEventArgs hevent )
        {
            // Marks the request handled and shows help attributed to the F1 key, while Help_Click
            // attributes it to the button.
            hevent.Handled = true;
            this.ShowHelp( false );
            base.OnHelpRequested( hevent );
        }

        private void Text_UnknownToken( object sender, RequestEventArgs<TokenListMenuItem, TokenParserMatch> e )
        {
            this.OnUnknownToken( sender, e );
        }

        #endregion

        private void ShowHelp(bool fromButton)
        {
            // Does nothing while the topic is blank, which matches the Help button being hidden in
            // that state.
            if ( !String.IsNullOrWhiteSpace(TokenBindingDialog.HelpTopic) )
            {
                LfHelpProvider.ShowHelp( this, HelpNavigator.Topic, TokenBindingDialog.HelpTopic, true, fromButton ? HelpEventSource.Button : HelpEventSource.F1Key );
            }
        }

        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                if ( components != null )
                {
                    components.Dispose();
                }

                // help
                TokenBindingDialog.HelpTopicChanged -= new EventHandler( this.HandleHelpTopicChanged );
                LfHelpProvider.UnregisterControl( this );
            }
            base.Dispose( disposing );
        }

        private void TokenEditor_TokenUpdated( object sender, EventArgs e )
        {
            // Writes the editor's value back only when exactly one token is selected, because the
            // editor holds a single token, and then refreshes the test result.
            if ( this.uxText.SelectedTokens.Length == 1 )
            {
                var value = this.uxTokenEditor.TokenValue;
                this.uxText.UpdateTokenValue( this.uxText.SelectedTokens[0], value );
                this.uxTestControl.PerformTestWithCurrentValues();
            }
        }

        private void ShowTesting_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
        {
            this.ShowTokenTesting = !this.ShowTokenTesting;
        }

        private void TokenTree_TokenClicked( object sender, EventArgs<TokenListMenuItem> e )
        {
            this.uxText.InsertToken( e.Value );
        }

        private void uxTokenTree_ResolveDelayLoadedToken( object sender, ResolveDelayLoadedTokenEventArgs e )
        {
            try
            {
                // The callback's list becomes the tree's result and is also added to the text
                // box's known tokens, so inserted tokens from it are recognized.
                List<TokenListMenuItem> resolvedToken = e.UserData.InvokeCallback();
                e.Value = resolvedToken;
                if ( resolvedToken != null )
                {
                    this.uxText.UpdateAvailableTokens( resolvedToken, false );
                }
            }
            catch ( Exception exception )
            {
                string message = String.Format( Resources.LFCE_TokenBindingDialog_DelayLoadTokensFailed, e.UserData.Display, exception.Message );
                RtlMessageBox.ShowError( this, message, Resources.LFCE_TokenBindingDialog );
                // On failure the error is shown, the result is null and the request stays
                // unhandled.
                e.Value = null;
                e.Handled = false;
            }
        }

        private void uxTokenTree_GetImage( object sender, RequestEventArgs<Image, string> e )
        {
            if ( this.GetImage != null )
            {
                this.GetImage( this, e );
            }

            // The static handler is a fallback, used only if the instance handler left the request
            // unhandled.
            if ( !e.Handled )
            {
                if ( TokenBindingDialog.GetImageStatic != null )
                {
                    // Global event handler
                    TokenBindingDialog.GetImageStatic( this, e );
                }
            }
        }

        private void uxTokenTree_GetRootNodeText( object sender, RequestEventArgs<string> e )
        {
            if ( TokenBindingDialog.GetRootNodeTextStatic != null )
            {
                TokenBindingDialog.GetRootNodeTextStatic( this, e );
            }
        }

        private void uxTokenEditorContainer_Resize( object sender, EventArgs e )
        {
            // Limits the header to the container width minus its horizontal margins and to one
            // line of font height; with a container 320 wide and margins of 3 each side, the width
            // is 314, and AutoEllipsis trims longer names.
            this.uxTokenEditorHeader.MaximumSize = new System.Drawing.Size( this.uxTokenEditorContainer.Width - this.uxTokenEditorHeader.Margin.Horizontal, this.uxTokenEditorHeader.Font.Height );
        }

        private void HandleHelpTopicChanged( object sender, EventArgs e )
        {
            this.uxHelp.Visible = !String.IsNullOrWhiteSpace(TokenBindingDialog.HelpTopic);
        }

        private void uxTestControl_PerformTest( object sender, RequestEventArgs<string[], string[]> e )
        {
            if ( this.uxText.SelectedTokens.Length == 1 )
            {
                Obnevio.UI.TokenRichTextBox.ITokenLink link = this.uxText.SelectedTokens[0];
                string[] input = e.UserData;
                // With a null input the result is left unset; otherwise the input values are
                // registered under the editor's token name and the link's text is resolved against
                // them.
                if ( input != null )
                {
                    try
                    {
                        this.tokenResolver.AddToken( this.uxTokenEditor.TokenName, input );
                        e.Value = this.tokenResolver.ResolveTokensToArray( link.FullText );
                    }
                    catch ( Exception ex )
                    {
                        // A failed resolution is shown as its exception message in place of the
                        // results.
                        e.Value = new string[] { ex.Message };
                    }
                }
            }
            else
            {
                e.Value = new string[] { String.Empty };
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds the control tree and takes most layout and text from resources; it wires the
        /// check box, selection, editor, link, help and resize handlers, and the constructor wires
        /// the rest. Cancel is the form's CancelButton, and OK closes the dialog through its
        /// DialogResult.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( TokenBindingDialog ) );
            this.uxEditorSplitContainer = new Obnevio.UI.RtlSplitContainer();
            this.uxTokenTreeContainer = new Obnevio.UI.RtlGroupBox();
            this.uxTokenEditorContainer = new Obnevio.UI.RtlGroupBox();
            this.uxTokenEditorHeader = new System.Windows.Forms.Label();
            this.uxShowTestingFake = new System.Windows.Forms.Label();
            this.uxTextSplitContainer = new Obnevio.UI.RtlSplitContainer();
            this.uxShowAllText = new System.Windows.Forms.CheckBox();
            this.treeImageList = new System.Windows.Forms.ImageList( this.components );
            this.uxOK = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxText = new Obnevio.UI.TokenRichTextBox();
            this.uxTokenTree = new Obnevio.UI.FilteredTokenTreeView();
            this.uxTestControl = new Obnevio.UI.MultivaluedTestControlDuo();
            this.uxTokenEditor = new Obnevio.UI.TokenEditorControl();
            this.uxShowTesting = new Obnevio.UI.LfLinkLabel();
            ( (System.ComponentModel.ISupportInitialize)( this.uxEditorSplitContainer ) ).BeginInit();
            this.uxEditorSplitContainer.Panel1.SuspendLayout();
            this.uxEditorSplitContainer.Panel2.SuspendLayout();
            this.uxEditorSplitContainer.SuspendLayout();
            this.uxTokenTreeContainer.SuspendLayout();
            this.uxTokenEditorContainer.SuspendLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.uxTextSplitContainer ) ).BeginInit();
            this.uxTextSplitContainer.Panel1.SuspendLayout();
            this.uxTextSplitContainer.Panel2.SuspendLayout();
            this.uxTextSplitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxEditorSplitContainer
            // 
            resources.ApplyResources( this.uxEditorSplitContainer, "uxEditorSplitContainer" );
            this.uxEditorSplitContainer.Name = "uxEditorSplitContainer";
            // 
            // uxEditorSplitContainer.Panel1
            // 
            this.uxEditorSplitContainer.Panel1.Controls.Add( this.uxTokenTreeContainer );
            resources.ApplyResources( this.uxEditorSplitContainer.Panel1, "uxEditorSplitContainer.Panel1" );
            // 
            // uxEditorSplitContainer.Panel2
            // 
            this.uxEditorSplitContainer.Panel2.Controls.Add( this.uxTokenEditorContainer );
            resources.ApplyResources( this.uxEditorSplitContainer.Panel2, "uxEditorSplitContainer.Panel2" );
            this.uxEditorSplitContainer.RightToLeftLayout = false;
            this.uxEditorSplitContainer.SplitterColor = System.Drawing.Color.Transparent;
            // 
            // uxTokenTreeContainer
            // 
            this.uxTokenTreeContainer.Controls.Add( this.uxTokenTree );
            resources.ApplyResources( this.uxTokenTreeContainer, "uxTokenTreeContainer" );
            this.uxTokenTreeContainer.Name = "uxTokenTreeContainer";
            this.uxTokenTreeContainer.RightToLeftLayout = false;
            this.uxTokenTreeContainer.TabStop = false;
            // 
            // uxTokenEditorContainer
            // 
            this.uxTokenEditorContainer.Controls.Add( this.uxTestControl );
            this.uxTokenEditorContainer.Controls.Add( this.uxTokenEditorHeader );
            this.uxTokenEditorContainer.Controls.Add( this.uxTokenEditor );
            this.uxTokenEditorContainer.Controls.Add( this.uxShowTesting );
            this.uxTokenEditorContainer.Controls.Add( this.uxShowTestingFake );
            resources.ApplyResources( this.uxTokenEditorContainer, "uxTokenEditorContainer" );
            this.uxTokenEditorContainer.Name = "uxTokenEditorContainer";
            this.uxTokenEditorContainer.RightToLeftLayout = false;
            this.uxTokenEditorContainer.TabStop = false;
            this.uxTokenEditorContainer.Resize += new System.EventHandler( this.uxTokenEditorContainer_Resize );
            // 
            // uxTokenEditorHeader
            // 
            this.uxTokenEditorHeader.AutoEllipsis = true;
            resources.ApplyResources( this.uxTokenEditorHeader, "uxTokenEditorHeader" );
            this.uxTokenEditorHeader.Name = "uxTokenEditorHeader";
            this.uxTokenEditorHeader.UseMnemonic = false;
            // 
            // uxShowTestingFake
            // 
            resources.ApplyResources( this.uxShowTestingFake, "uxShowTestingFake" );
            this.uxShowTestingFake.Name = "uxShowTestingFake";
            // 
            // uxTextSplitContainer
            // 
            resources.ApplyResources( this.uxTextSplitContainer, "uxTextSplitContainer" );
            this.uxTextSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.uxTextSplitContainer.Name = "uxTextSplitContainer";
            // 
            // uxTextSplitContainer.Panel1
            // 
            this.uxTextSplitContainer.Panel1.Controls.Add( this.uxText );
            this.uxTextSplitContainer.Panel1.Controls.Add( this.uxShowAllText );
            resources.ApplyResources( this.uxTextSplitContainer.Panel1, "uxTextSplitContainer.Panel1" );
            // 
            // uxTextSplitContainer.Panel2
            // 
            this.uxTextSplitContainer.Panel2.Controls.Add( this.uxEditorSplitContainer );
            resources.ApplyResources( this.uxTextSplitContainer.Panel2, "uxTextSplitContainer.Panel2" );
            this.uxTextSplitContainer.RightToLeftLayout = false;
            this.uxTextSplitContainer.SplitterColor = System.Drawing.Color.Transparent;
            // 
            // uxShowAllText
            // 
            resources.ApplyResources( this.uxShowAllText, "uxShowAllText" );
            this.uxShowAllText.Name = "uxShowAllText";
            this.uxShowAllText.UseVisualStyleBackColor = true;
            this.uxShowAllText.CheckedChanged += new System.EventHandler( this.ShowAllText_CheckedChanged );
            // 
            // treeImageList
            // 
            this.treeImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources( this.treeImageList, "treeImageList" );
            this.treeImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // uxOK
            // 
            resources.ApplyResources( this.uxOK, "uxOK" );
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            resources.ApplyResources( this.uxCancel, "uxCancel" );
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxHelp
            // 
            resources.ApplyResources( this.uxHelp, "uxHelp" );
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new System.EventHandler( this.Help_Click );
            // 
            // uxText
            // 
            resources.ApplyResources( this.uxText, "uxText" );
            this.uxText.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.uxText.DetectUrls = false;
            this.uxText.HideSelection = false;
            this.uxText.LinkMode = true;
            this.uxText.Name = "uxText";
            this.uxText.SelectedTokensChanged += new System.EventHandler( this.Text_SelectedTokensChanged );
            // 
            // uxTokenTree
            // 
            resources.ApplyResources( this.uxTokenTree, "uxTokenTree" );
            this.uxTokenTree.Name = "uxTokenTree";
            this.uxTokenTree.PostClickFocusTarget = null;
            this.uxTokenTree.RightToLeftLayout = false;
            // 
            // uxTestControl
            // 
            resources.ApplyResources( this.uxTestControl, "uxTestControl" );
            this.uxTestControl.Name = "uxTestControl";
            // 
            // uxTokenEditor
            // 
            resources.ApplyResources( this.uxTokenEditor, "uxTokenEditor" );
            this.uxTokenEditor.Name = "uxTokenEditor";
            this.uxTokenEditor.ReadOnly = false;
            this.uxTokenEditor.RegularExpressionLicensed = true;
            this.uxTokenEditor.RightToLeftLayout = false;
            this.uxTokenEditor.TokenIsMultivalued = false;
            this.uxTokenEditor.TokenStartedAsMultivalued = null;
            this.uxTokenEditor.TokenUpdated += new System.EventHandler( this.TokenEditor_TokenUpdated );
            // 
            // uxShowTesting
            // 
            resources.ApplyResources( this.uxShowTesting, "uxShowTesting" );
            this.uxShowTesting.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxShowTesting.LookStupidLikeStandardLinkLabel = true;
            this.uxShowTesting.Name = "uxShowTesting";
            this.uxShowTesting.TabStop = true;
            this.uxShowTesting.UseSystemPainting = true;
            this.uxShowTesting.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.ShowTesting_LinkClicked );
            // 
            // TokenBindingDialog
            // 
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add( this.uxTextSplitContainer );
            this.Controls.Add( this.uxHelp );
            this.Controls.Add( this.uxCancel );
            this.Controls.Add( this.uxOK );
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TokenBindingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.uxEditorSplitContainer.Panel1.ResumeLayout( false );
            this.uxEditorSplitContainer.Panel2.ResumeLayout( false );
            ( (System.ComponentModel.ISupportInitialize)( this.uxEditorSplitContainer ) ).EndInit();
            this.uxEditorSplitContainer.ResumeLayout( false );
            this.uxTokenTreeContainer.ResumeLayout( false );
            this.uxTokenEditorContainer.ResumeLayout( false );
            this.uxTokenEditorContainer.PerformLayout();
            this.uxTextSplitContainer.Panel1.ResumeLayout( false );
            this.uxTextSplitContainer.Panel1.PerformLayout();
            this.uxTextSplitContainer.Panel2.ResumeLayout( false );
            ( (System.ComponentModel.ISupportInitialize)( this.uxTextSplitContainer ) ).EndInit();
            this.uxTextSplitContainer.ResumeLayout( false );
            this.ResumeLayout( false );
        }

        #endregion
    }
}
