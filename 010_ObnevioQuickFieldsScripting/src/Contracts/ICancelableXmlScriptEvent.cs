namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// A script event that carries XML and can be cancelled.
    /// </summary>
    public interface ICancelableXmlScriptEvent : IXmlScriptEvent
    {
        bool Cancel { get; set; }
    }
}
