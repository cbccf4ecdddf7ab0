namespace Obnevio.QuickFields.Scripting
{
    /// <summary>
    /// A script event that hands a result back to the host.
    /// </summary>
    /// <typeparam name="T">The type of the result.</typeparam>
    public interface IResultScriptEvent<T>
    {
        T Result { get; set; }
    }
}
