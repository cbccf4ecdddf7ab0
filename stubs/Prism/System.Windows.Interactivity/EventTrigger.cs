// Stand-in for System.Windows.Interactivity.EventTrigger: fires on the event named by EventName (default Loaded).
namespace System.Windows.Interactivity
{
    public class EventTrigger : EventTriggerBase
    {
        /// <summary>
        /// There is no change callback, so setting EventName after attaching leaves the handler on
        /// the old event; the library's EventTrigger moves the handler to the new event.
        /// </summary>
        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register("EventName", typeof(string), typeof(EventTrigger), new FrameworkPropertyMetadata("Loaded"));

        public EventTrigger()
        {
        }

        public EventTrigger(string eventName)
            : this()
        {
            EventName = eventName;
        }

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        protected override string GetEventName()
        {
            return EventName;
        }
    }
}
