namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// A script event that carries its item as XML; the host reads Xml back, with the script's changes, after the script ran.
    /// </summary>
    public interface IXmlScriptEvent
    {
        string Xml { get; }
    }
}
