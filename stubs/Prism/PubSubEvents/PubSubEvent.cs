// Stand-in for Prism 5 PubSubEvents: EventBase and PubSubEvent<TPayload>, with weak subscriber references by default.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Microsoft.Practices.Prism.PubSubEvents
{
    public abstract class EventBase
    {
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        public SynchronizationContext SynchronizationContext { get; set; }

        internal class Subscription
        {
            public SubscriptionToken Token;
            public DelegateReference Action;
            public ThreadOption ThreadOption;
        }

        internal SubscriptionToken InternalSubscribe(Subscription subscription)
        {
            if (subscription.ThreadOption == ThreadOption.UIThread && SynchronizationContext == null)
            {
                throw new InvalidOperationException("To use the UIThread option for subscribing, the EventAggregator must be constructed on the UI thread.");
            }
            subscription.Token = new SubscriptionToken();
            lock (subscriptions)
            {
                subscriptions.Add(subscription);
            }
            return subscription.Token;
        }

        internal void InternalPublish(object payload)
        {
            List<Subscription> current;
            lock (subscriptions)
            {
                // Subscribers that have been collected are dropped here.
                subscriptions.RemoveAll(s => !s.Action.IsAlive);
                current = subscriptions.ToList();
            }
            foreach (Subscription s in current)
            {
                Delegate action = s.Action.Target;
                if (action == null)
                {
                    continue;
                }
                if (s.ThreadOption == ThreadOption.UIThread)
                {
                    SynchronizationContext.Post(_ => Invoke(action, payload), null);
                }
                else
                {
                    Invoke(action, payload);
                }
            }
        }

        private static void Invoke(Delegate action, object payload)
        {
            try
            {
                action.DynamicInvoke(payload);
            }
            catch (TargetInvocationException e)
            {
                // The subscriber's exception is unwrapped from DynamicInvoke's
                // TargetInvocationException and thrown again, so its stack trace restarts here;
                // Prism calls the typed action directly, and the exception propagates as it was
                // first thrown.
                throw e.InnerException;
            }
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.Token == token);
            }
        }

        internal SubscriptionToken FindToken(Delegate action)
        {
            lock (subscriptions)
            {
                return subscriptions.FirstOrDefault(s => Equals(s.Action.Target, action))?.Token;
            }
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action) => Subscribe(action, ThreadOption.PublisherThread);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption) => Subscribe(action, threadOption, false);

        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive) => Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);

        /// <summary>
        /// Prism's PubSubEvent also has Subscribe overloads that take a filter predicate, which
        /// screens each payload before the action runs; this stub has no such overloads and
        /// delivers every payload to every live subscriber.
        /// </summary>
        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            return InternalSubscribe(new Subscription
            {
                Action = new DelegateReference(action, keepSubscriberReferenceAlive),
                ThreadOption = threadOption
            });
        }

        public virtual void Publish(TPayload payload) => InternalPublish(payload);

        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            SubscriptionToken token = FindToken(subscriber);
            if (token != null)
            {
                Unsubscribe(token);
            }
        }
    }

    /// <summary>
    /// Holds a delegate strongly, or only its target weakly so the subscriber can be collected.
    /// </summary>
    internal class DelegateReference
    {
        private readonly Delegate strong;
        private readonly WeakReference weakTarget;
        private readonly MethodInfo method;
        private readonly Type delegateType;

        public DelegateReference(Delegate target, bool keepAlive)
        {
            if (keepAlive || target.Target == null)
            {
                strong = target;
            }
            else
            {
                weakTarget = new WeakReference(target.Target);
                method = target.Method;
                delegateType = target.GetType();
            }
        }

        public bool IsAlive => strong != null || weakTarget.IsAlive;

        public Delegate Target
        {
            get
            {
                if (strong != null)
                {
                    return strong;
                }
                object target = weakTarget.Target;
                return target == null ? null : Delegate.CreateDelegate(delegateType, target, method);
            }
        }
    }
}
