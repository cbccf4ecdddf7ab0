// Stands in for the maker's WinForms control kit (Obnevio.UI): the token names and the arguments of
// the token dialog that go with the controls with tokens.
using System;
using System.Collections.Generic;

namespace Obnevio.UI
{
    public partial class ControlWithTokens
    {
        public partial class TokenListMenuItem
        {
            /// <summary>
            /// Whether the token holds several values.
            /// </summary>
            public bool IsMultivalued { get; set; }

            /// <summary>
            /// For a group whose tokens are loaded when it is opened: gives them.
            /// </summary>
            public Func<List<TokenListMenuItem>> DelayLoadCallback { get; set; }

            public List<TokenListMenuItem> InvokeCallback()
            {
                return DelayLoadCallback == null ? null : DelayLoadCallback();
            }
        }

        /// <summary>
        /// A token by its name and the name shown for it.
        /// </summary>
        public class TokenName
        {
            public TokenName(string name, string displayName)
            {
                Name = name;
                DisplayName = displayName;
            }

            public string Name { get; private set; }

            public string DisplayName { get; private set; }

            public override string ToString()
            {
                return DisplayName;
            }
        }

        /// <summary>
        /// What the token dialog offers: all tokens, the tokens of its menu, and a filter (null:
        /// every token).
        /// </summary>
        public class DefaultTokenDialogEventArgs : EventArgs
        {
            public DefaultTokenDialogEventArgs(List<TokenListMenuItem> allTokens, List<TokenListMenuItem> menuTokens, Func<TokenListMenuItem, bool> tokenFilter = null)
            {
                AllTokens = allTokens;
                MenuTokens = menuTokens;
                TokenFilter = tokenFilter;
            }

            public List<TokenListMenuItem> AllTokens { get; private set; }

            public List<TokenListMenuItem> MenuTokens { get; private set; }

            public Func<TokenListMenuItem, bool> TokenFilter { get; private set; }
        }
    }
}
