// Stand-in for System.Windows.Interactivity.IAttachedObject, what is attached to one element (behaviors, triggers,
// actions, their collections).
namespace System.Windows.Interactivity
{
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }

        void Attach(DependencyObject dependencyObject);

        void Detach();
    }
}
