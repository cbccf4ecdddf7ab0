namespace Obnevio.QuickFields.Runtime
{
    /// <summary>
    /// The signal that ends the document being filled (<see cref="RuntimeItem.FlushSignal"/>).
    /// </summary>
    public class FlushEvent : RuntimeItem
    {
    }
}
