// Stand-in for System.Windows.Interactivity.BehaviorCollection, the Interaction.Behaviors of an element.
namespace System.Windows.Interactivity
{
    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }
}
