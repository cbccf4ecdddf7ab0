// Stands in for the maker's WinForms control kit (Obnevio.UI): TokenRichTextBox, a text box whose
// %(Name) tokens are links: the tokens under the selection are SelectedTokens, a token can be
// inserted or its text replaced, and tokens that are not among the available ones are reported.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static Obnevio.UI.ControlWithTokens;

namespace Obnevio.UI
{
    public class TokenRichTextBox : RichTextBox
    {
        private readonly List<TokenListMenuItem> availableTokens = new List<TokenListMenuItem>();
        private ITokenLink[] selectedTokens = new ITokenLink[0];

        /// <summary>
        /// A token in the text.
        /// </summary>
        public interface ITokenLink
        {
            /// <summary>The available token it names; null for an unknown one.</summary>
            TokenListMenuItem Token { get; }

            /// <summary>The token's whole text, %(...) included.</summary>
            string FullText { get; }

            /// <summary>The token's name in its delimiters, %(Name).</summary>
            string DelimitedName { get; }
        }

        public event EventHandler SelectedTokensChanged;

        public event EventHandler<RequestEventArgs<TokenListMenuItem, TokenParserMatch>> UnknownToken;

        /// <summary>
        /// Whether tokens are treated as links (otherwise the text is plain).
        /// </summary>
        public bool LinkMode { get; set; }

        public string TokenValue
        {
            get { return Text; }
            set { Text = value ?? string.Empty; }
        }

        /// <summary>
        /// The tokens the selection touches (the token the caret is in when nothing is selected).
        /// </summary>
        public ITokenLink[] SelectedTokens
        {
            get
            {
                int start = SelectionStart;
                int end = start + SelectionLength;
                return LinkMode
                    ? Links().Where(l => l.Start <= end && start <= l.Start + l.FullText.Length - (SelectionLength == 0 ? 1 : 0) && (SelectionLength > 0 || start >= l.Start)).Cast<ITokenLink>().ToArray()
                    : new ITokenLink[0];
            }
        }

        public void UpdateAvailableTokens(List<TokenListMenuItem> tokens, bool replace)
        {
            if (replace)
            {
                availableTokens.Clear();
            }
            if (tokens != null)
            {
                availableTokens.AddRange(tokens);
            }
            CheckTokens();
        }

        public void InsertToken(TokenListMenuItem token)
        {
            SelectedText = TokenParser.CreateToken(token.TokenName ?? token.Display);
            Focus();
        }

        /// <summary>
        /// Replaces the token's text by the new text.
        /// </summary>
        public void UpdateTokenValue(ITokenLink link, string value)
        {
            var tokenLink = (TokenLink)link;
            Text = Text.Substring(0, tokenLink.Start) + value + Text.Substring(tokenLink.Start + tokenLink.FullText.Length);
            Select(tokenLink.Start, (value ?? string.Empty).Length);
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            base.OnSelectionChanged(e);
            UpdateSelectedTokens();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            CheckTokens();
            UpdateSelectedTokens();
        }

        private IEnumerable<TokenLink> Links()
        {
            string text = Text;
            return TokenParser.RetrieveTokens(text).Select(m => new TokenLink(
                availableTokens.FirstOrDefault(t => string.Equals(t.TokenName ?? t.Display, m.TokenName, StringComparison.OrdinalIgnoreCase)),
                m, text.Substring(m.StartIndex, m.EndIndex - m.StartIndex + 1)));
        }

        private void UpdateSelectedTokens()
        {
            ITokenLink[] now = SelectedTokens;
            if (!now.Select(l => l.FullText).SequenceEqual(selectedTokens.Select(l => l.FullText)))
            {
                selectedTokens = now;
                SelectedTokensChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void CheckTokens()
        {
            foreach (TokenLink link in Links().Where(l => l.Token == null).ToList())
            {
                var request = new RequestEventArgs<TokenListMenuItem, TokenParserMatch>(link.Match);
                UnknownToken?.Invoke(this, request);
                if (request.Handled && request.Value != null)
                {
                    availableTokens.Add(request.Value);
                }
            }
        }

        private class TokenLink : ITokenLink
        {
            public TokenLink(TokenListMenuItem token, TokenParserMatch match, string fullText)
            {
                Token = token;
                Match = match;
                FullText = fullText;
            }

            public TokenListMenuItem Token { get; private set; }

            public TokenParserMatch Match { get; private set; }

            public string FullText { get; private set; }

            public int Start
            {
                get { return Match.StartIndex; }
            }

            public string DelimitedName
            {
                get { return TokenParser.CreateToken(Match.TokenName); }
            }
        }
    }
}
