// Stand-in for System.Windows.Interactivity.TriggerActionCollection, the actions a trigger invokes.
namespace System.Windows.Interactivity
{
    public class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        protected override Freezable CreateInstanceCore()
        {
            return new TriggerActionCollection();
        }
    }
}
