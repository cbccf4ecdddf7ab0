// Stands in for the maker's WinForms control kit (Obnevio.UI): TokenEditorControl, the editor of one
// token's text (its name and formatting), with the tokens it may refer to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static Obnevio.UI.ControlWithTokens;

namespace Obnevio.UI
{
    public class TokenEditorControl : UserControl
    {
        private readonly TextBox text = new TextBox { Dock = DockStyle.Top };
        private List<TokenListMenuItem> tokens = new List<TokenListMenuItem>();
        private bool updating;

        public TokenEditorControl()
        {
            Controls.Add(text);
            text.TextChanged += (s, e) =>
            {
                if (!updating)
                {
                    TokenUpdated?.Invoke(this, EventArgs.Empty);
                }
            };
        }

        /// <summary>
        /// Raised when the user changed the token's text.
        /// </summary>
        public event EventHandler TokenUpdated;

        public bool RightToLeftLayout { get; set; }

        public bool ReadOnly
        {
            get { return text.ReadOnly; }
            set { text.ReadOnly = value; }
        }

        /// <summary>
        /// Whether regular expressions may be used in the token's formatting.
        /// </summary>
        public bool RegularExpressionLicensed { get; set; }

        public bool TokenIsMultivalued { get; set; }

        /// <summary>
        /// Whether the token held several values when editing started (null: not known).
        /// </summary>
        public bool? TokenStartedAsMultivalued { get; set; }

        /// <summary>
        /// The token's text, %(...) included; setting it does not raise TokenUpdated.
        /// </summary>
        public string TokenValue
        {
            get { return text.Text; }
            set
            {
                updating = true;
                text.Text = value ?? string.Empty;
                updating = false;
            }
        }

        /// <summary>
        /// The name of the token being edited.
        /// </summary>
        public string TokenName
        {
            get
            {
                TokenParserMatch match = TokenParser.RetrieveTokens(TokenValue).FirstOrDefault();
                return match == null ? string.Empty : match.TokenName;
            }
        }

        public IList<TokenListMenuItem> Tokens
        {
            get { return tokens; }
        }

        public void SetTokens(List<TokenListMenuItem> tokens)
        {
            this.tokens = new List<TokenListMenuItem>(tokens ?? new List<TokenListMenuItem>());
        }
    }
}
