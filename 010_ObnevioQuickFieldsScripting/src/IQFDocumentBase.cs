/*
 * Declares the tokens and document class name that script documents expose.
 */
namespace Obnevio.QuickFields.Scripting
{
    public interface IQFDocumentBase : IScriptObject
    {
        IQFTokens Tokens { get; }

        string DocumentClassName
        {
            get;
        }
    }
}
