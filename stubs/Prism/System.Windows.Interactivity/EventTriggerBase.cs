// Stand-in for System.Windows.Interactivity.EventTriggerBase: a trigger that fires on a named event of its source
// (SourceObject, else the element named SourceName, else the element it is attached to).
using System.Reflection;

namespace System.Windows.Interactivity
{
    public abstract class EventTriggerBase : TriggerBase
    {
        public static readonly DependencyProperty SourceObjectProperty =
            DependencyProperty.Register("SourceObject", typeof(object), typeof(EventTriggerBase), new PropertyMetadata(OnSourceObjectChanged));

        public static readonly DependencyProperty SourceNameProperty =
            DependencyProperty.Register("SourceName", typeof(string), typeof(EventTriggerBase), new PropertyMetadata(OnSourceNameChanged));

        private static readonly MethodInfo onEventImplMethod =
            typeof(EventTriggerBase).GetMethod("OnEventImpl", BindingFlags.NonPublic | BindingFlags.Instance);

        private object source;
        private Delegate eventHandler;
        private EventInfo eventInfo;

        internal EventTriggerBase()
            : base(typeof(DependencyObject))
        {
        }

        public object SourceObject
        {
            get { return GetValue(SourceObjectProperty); }
            set { SetValue(SourceObjectProperty, value); }
        }

        public string SourceName
        {
            get { return (string)GetValue(SourceNameProperty); }
            set { SetValue(SourceNameProperty, value); }
        }

        public object Source
        {
            get { return source; }
        }

        protected abstract string GetEventName();

        protected virtual void OnEvent(EventArgs eventArgs)
        {
            InvokeActions(eventArgs);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            UpdateSource();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            Unregister();
            source = null;
        }

        private static void OnSourceObjectChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((EventTriggerBase)obj).UpdateSource();
        }

        private static void OnSourceNameChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((EventTriggerBase)obj).UpdateSource();
        }

        private void UpdateSource()
        {
            Unregister();
            source = null;
            if (AssociatedObject == null)
            {
                return;
            }
            if (ReadLocalValue(SourceObjectProperty) != DependencyProperty.UnsetValue)
            {
                source = SourceObject;
            }
            else if (!string.IsNullOrEmpty(SourceName))
            {
                // The name is looked up once, with FindName on the associated element, when the
                // trigger attaches or a source property changes; the library resolves it through
                // its name resolver and looks again once the associated element has loaded.
                FrameworkElement element = AssociatedObject as FrameworkElement;
                source = element != null ? element.FindName(SourceName) : null;
            }
            else
            {
                source = AssociatedObject;
            }
            Register();
        }

        private void Register()
        {
            if (source == null)
            {
                return;
            }
            string eventName = GetEventName();
            eventInfo = source.GetType().GetEvent(eventName);
            if (eventInfo == null)
            {
                throw new ArgumentException(string.Format("Cannot find an event named \"{0}\" on type \"{1}\".", eventName, source.GetType().Name));
            }
            eventHandler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, onEventImplMethod);
            eventInfo.AddEventHandler(source, eventHandler);
        }

        private void Unregister()
        {
            if (source != null && eventInfo != null && eventHandler != null)
            {
                eventInfo.RemoveEventHandler(source, eventHandler);
            }
            eventInfo = null;
            eventHandler = null;
        }

        private void OnEventImpl(object sender, EventArgs eventArgs)
        {
            OnEvent(eventArgs);
        }
    }
}
