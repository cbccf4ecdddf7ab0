namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// A script event whose action the script can cancel; the host reads Cancel after the script ran.
    /// </summary>
    public interface ICancelableScriptEvent
    {
        bool Cancel { get; set; }
    }
}
