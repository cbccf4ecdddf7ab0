// Stand-in for System.Windows.Interactivity.TriggerCollection, the Interaction.Triggers of an element.
namespace System.Windows.Interactivity
{
    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        protected override Freezable CreateInstanceCore()
        {
            return new TriggerCollection();
        }
    }
}
