/*
 * Wraps a Prism IEventAggregator so one owner can publish, subscribe and unsubscribe by event
 * type, then drop all the subscriptions it made in a single call. Each Subscribe records the
 * returned token in a locked list, token-based Unsubscribe removes it, and Dispose or
 * UnsubscribeAll disposes the recorded tokens and clears the list. Events are looked up on the
 * shared aggregator, so messages published here reach subscribers registered through other
 * components on the same aggregator.
 */
using Prism.Events;
using System;
using System.Collections.Generic;

namespace Syrovio.Bt.Core.Events
{
    public class EventAggregatorComponent : Contracts.IEventAggregatorComponent, IDisposable
    {
        private readonly IEventAggregator _aggregator;

        // We cache the list of our subscriptions so we can dispose them when they are removed when we dispose this object.
        // According to the Prism website, calling dispose on a subscription is really all that needs to be done to
        // the subscription token to remove it from the aggregator
        private readonly List<SubscriptionToken> _subscriberList = new List<SubscriptionToken>(10);

        /// <summary>
        /// The aggregator is shared, not owned, so Dispose never touches it and only ends this
        /// component's own subscriptions.
        /// </summary>
        public EventAggregatorComponent(IEventAggregator aggregator)
        {
            _aggregator = aggregator;
        }

        public void Publish<TEvent>() where TEvent : PubSubEvent, new()
        {
            GetMessageQueue<TEvent>().Publish();
        }

        public void Publish<TEvent, TPayload>(TPayload message) where TEvent : PubSubEvent<TPayload>, new()
        {
            GetMessageQueue<TEvent>().Publish(message);
        }

        /// <summary>
        /// With keepSubscriberReferenceAlive false, Prism holds the delegate weakly, so the
        /// subscriber must stay referenced elsewhere or the handler may stop firing.
        /// </summary>
        public SubscriptionToken Subscribe<TEvent>(Action action, ThreadOption threadOption = ThreadOption.PublisherThread,
            bool keepSubscriberReferenceAlive = false) where TEvent : PubSubEvent, new()
        {
            SubscriptionToken key = GetMessageQueue<TEvent>().Subscribe(action, threadOption, keepSubscriberReferenceAlive);

            // The lock guards the list because subscriptions may be added, removed or disposed
            // from different threads.
            lock (_subscriberList)
            {
                _subscriberList.Add(key);
            }

            return key;
        }

        public SubscriptionToken Subscribe<TEvent, TPayload>(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread,
            bool keepSubscriberReferenceAlive = false) where TEvent : PubSubEvent<TPayload>, new()
        {
            SubscriptionToken key = GetMessageQueue<TEvent>().Subscribe(action, threadOption, keepSubscriberReferenceAlive);

            lock (_subscriberList)
            {
                _subscriberList.Add(key);
            }

            return key;
        }

        public void Unsubscribe<TEvent>(Action action) where TEvent : PubSubEvent, new()
        {
            GetMessageQueue<TEvent>().Unsubscribe(action);
        }

        public void Unsubscribe<TEvent, TPayload>(Action<TPayload> action) where TEvent : PubSubEvent<TPayload>, new()
        {
            GetMessageQueue<TEvent>().Unsubscribe(action);
        }

        /// <summary>
        /// Removes the subscription from the event and also drops its token from the cached list,
        /// so a later Dispose does not handle it again.
        /// </summary>
        public void Unsubscribe<TEvent>(SubscriptionToken token) where TEvent : EventBase, new()
        {
            GetMessageQueue<TEvent>().Unsubscribe(token);
            lock (_subscriberList)
            {
                _subscriberList.Remove(token);
            }
        }

        public void UnsubscribeAll()
        {
            Dispose();
        }

        /// <summary>
        /// GetEvent returns the aggregator's single instance for that event type and creates it on
        /// first use, which is why every method needs the new() constraint.
        /// </summary>
        private TEvent GetMessageQueue<TEvent>() where TEvent : EventBase, new()
        {
            return _aggregator.GetEvent<TEvent>();
        }

        /// <summary>
        /// The list is cleared after disposal, so the component stays usable and new subscriptions
        /// can be added afterwards.
        /// </summary>
        public void Dispose()
        {
            lock (_subscriberList)
            {
                foreach (SubscriptionToken token in _subscriberList)
                {
                    token.Dispose();
                }
                _subscriberList.Clear();
            }
        }
    }
}
