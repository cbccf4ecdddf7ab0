// Stands in for the maker's WinForms control kit (Obnevio.UI): the request to load the tokens of a
// group of the token tree (UserData) when it is opened; the handler answers with the tokens (Value).
using System.Collections.Generic;
using static Obnevio.UI.ControlWithTokens;

namespace Obnevio.UI
{
    public class ResolveDelayLoadedTokenEventArgs : RequestEventArgs<List<TokenListMenuItem>, TokenListMenuItem>
    {
        public ResolveDelayLoadedTokenEventArgs(TokenListMenuItem group)
            : base(group)
        {
        }
    }
}
