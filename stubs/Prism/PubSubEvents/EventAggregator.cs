// Stand-in for Prism 5 PubSubEvents: IEventAggregator, EventAggregator, ThreadOption and SubscriptionToken.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Practices.Prism.PubSubEvents
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// Hands out one instance per event type. The synchronization context of the creating thread is
    /// given to every event, for subscriptions on <see cref="ThreadOption.UIThread"/>.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext syncContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                EventBase existing;
                if (!events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType { SynchronizationContext = syncContext };
                    events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    public enum ThreadOption
    {
        PublisherThread,
        UIThread
    }

    public sealed class SubscriptionToken
    {
    }
}
