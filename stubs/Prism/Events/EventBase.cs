// Stand-in for Prism.Core (Events/EventBase): the subscriber list of one event and the dispatch to each
// subscriber on the thread it asked for. Subscribers are held by strong reference.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Prism.Events
{
    public abstract class EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        /// <summary>The context UIThread subscribers are called on; set by the aggregator that made the event.</summary>
        public SynchronizationContext SynchronizationContext { get; set; }

        protected SubscriptionToken InternalSubscribe(Delegate action, ThreadOption threadOption)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            var token = new SubscriptionToken(Unsubscribe);
            lock (_subscriptions)
            {
                _subscriptions.Add(new Subscription(token, action, threadOption));
            }
            return token;
        }

        protected void InternalPublish(params object[] arguments)
        {
            List<Subscription> subscriptions;
            lock (_subscriptions)
            {
                subscriptions = _subscriptions.ToList();
            }
            foreach (var subscription in subscriptions)
            {
                var action = subscription.Action;
                switch (subscription.ThreadOption)
                {
                    // Without a captured context, UIThread subscribers run on the publisher's
                    // thread, and on that context they run at once; Prism refuses such
                    // subscriptions and always posts.
                    case ThreadOption.UIThread when SynchronizationContext != null && SynchronizationContext.Current != SynchronizationContext:
                        SynchronizationContext.Post(_ => action.DynamicInvoke(arguments), null);
                        break;
                    default:
                        // DynamicInvoke wraps a subscriber's exception in
                        // TargetInvocationException, while Prism calls the delegate directly.
                        action.DynamicInvoke(arguments);
                        break;
                }
            }
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            lock (_subscriptions)
            {
                var subscription = _subscriptions.FirstOrDefault(s => Equals(s.Action, action));
                if (subscription != null)
                {
                    _subscriptions.Remove(subscription);
                }
            }
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Token.Equals(token));
            }
        }

        private sealed class Subscription
        {
            public Subscription(SubscriptionToken token, Delegate action, ThreadOption threadOption)
            {
                Token = token;
                Action = action;
                ThreadOption = threadOption;
            }

            public SubscriptionToken Token { get; }
            public Delegate Action { get; }
            public ThreadOption ThreadOption { get; }
        }
    }
}
