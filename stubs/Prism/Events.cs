// Stand-in for Prism.Events (Prism.Core): the event aggregator and PubSubEvent with thread options, filters and weak subscribers.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public abstract class EventBase
    {
        // The context of the thread that created the aggregator, taken as the UI thread's.
        internal SynchronizationContext UIContext { get; set; }
    }

    public class SubscriptionToken
    {
        internal SubscriptionToken()
        {
        }
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext synchronizationContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType { UIContext = synchronizationContext };
                    events.Add(typeof(TEventType), existing);
                }

                return (TEventType)existing;
            }
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        // A delegate held strongly, or by a weak reference to its target as when the subscriber is not kept alive.
        private class DelegateReference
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
                    return;
                }

                weakTarget = new WeakReference(target.Target);
                method = target.GetMethodInfo();
                delegateType = target.GetType();
            }

            public Delegate Target
            {
                get
                {
                    if (strong != null)
                    {
                        return strong;
                    }

                    var target = weakTarget.Target;
                    return target == null ? null : method.CreateDelegate(delegateType, target);
                }
            }
        }

        private class Subscription
        {
            public DelegateReference Action;
            public DelegateReference Filter;
            public ThreadOption ThreadOption;
            public SubscriptionToken Token;
        }

        /// <summary>
        /// This stub has no Unsubscribe or Contains, and its tokens are not disposable, so a
        /// subscription ends only when a weakly held target is collected; Prism's PubSubEvent
        /// removes one by its token or its action.
        /// </summary>
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return Subscribe(action, threadOption, false);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            var subscription = new Subscription
            {
                Action = new DelegateReference(action, keepSubscriberReferenceAlive),
                Filter = filter == null ? null : new DelegateReference(filter, keepSubscriberReferenceAlive),
                ThreadOption = threadOption,
                Token = new SubscriptionToken()
            };
            lock (subscriptions)
            {
                subscriptions.Add(subscription);
            }

            return subscription.Token;
        }

        public void Publish(TPayload payload)
        {
            var live = new List<(Action<TPayload> Action, Predicate<TPayload> Filter, ThreadOption ThreadOption)>();
            lock (subscriptions)
            {
                foreach (var subscription in subscriptions.ToArray())
                {
                    var action = (Action<TPayload>)subscription.Action.Target;
                    var filter = (Predicate<TPayload>)subscription.Filter?.Target;
                    if (action == null || (subscription.Filter != null && filter == null))
                    {
                        subscriptions.Remove(subscription);
                        continue;
                    }

                    live.Add((action, filter, subscription.ThreadOption));
                }
            }

            foreach (var (action, filter, threadOption) in live)
            {
                if (filter != null && !filter(payload))
                {
                    continue;
                }

                switch (threadOption)
                {
                    case ThreadOption.UIThread:
                        // Prism always posts a UIThread subscriber to the aggregator's captured
                        // context and throws at Subscribe when the aggregator was made without
                        // one; this stub calls inline when already on that context and otherwise
                        // goes through Device.BeginInvokeOnMainThread.
                        if (UIContext != null && SynchronizationContext.Current == UIContext)
                        {
                            action(payload);
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() => action(payload));
                        }

                        break;
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => action(payload));
                        break;
                    default:
                        action(payload);
                        break;
                }
            }
        }
    }
}
