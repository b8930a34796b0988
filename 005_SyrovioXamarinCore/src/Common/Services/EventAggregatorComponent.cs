/*
 * Wraps Prism's IEventAggregator so callers can publish and subscribe by event type alone, and
 * records every subscription token it hands out so all of them can be dropped at once. Both
 * Subscribe overloads add their token to a lock-guarded list, and Unsubscribe by token removes it
 * again. Unsubscribe by action leaves the list alone. Dispose and UnsubscribeAll dispose every
 * recorded token and empty the list. The app-wide event classes are declared here as well; two of
 * them carry a payload.
 */
using System;
using System.Collections.Generic;
using Syrovio.Xamarin.Core.Common.Contracts;
using Prism.Events;

namespace Syrovio.Xamarin.Core.Common.Services
{
    public class EventAggregatorComponent : IEventAggregatorComponent, IDisposable
    {
        #region -- private members -

        private readonly IEventAggregator _aggregator;
        /// <summary>
        /// Every read and write of this list happens inside a lock on it, because subscribing and
        /// unsubscribing may run on different threads. The 10 is only the starting capacity, not a
        /// limit.
        /// </summary>
        private readonly List<SubscriptionToken> _subscriberList = new List<SubscriptionToken>(10);

        #endregion

        public EventAggregatorComponent(IEventAggregator aggregator)
        {
            _aggregator = aggregator;
        }

        #region IEventAggregatorComponent impl

        public void Publish<TEvent>()
            where TEvent : PubSubEvent, new()
        {
            GetMessageQueue<TEvent>().Publish();
        }

        public void Publish<TEvent, TPayload>(TPayload message)
            where TEvent : PubSubEvent<TPayload>, new()
        {
            GetMessageQueue<TEvent>().Publish(message);
        }

        /// <summary>
        /// The thread option and the keep-alive flag go to Prism unchanged. The returned token is
        /// also kept so that UnsubscribeAll can remove this subscription later.
        /// </summary>
        public SubscriptionToken Subscribe<TEvent>(Action action, ThreadOption threadOption = ThreadOption.PublisherThread,
                                            bool keepSubscriberReferenceAlive = false)
            where TEvent : PubSubEvent, new()
        {
            var token = GetMessageQueue<TEvent>().Subscribe(action, threadOption, keepSubscriberReferenceAlive);
            lock(_subscriberList)
            {
                _subscriberList.Add(token);
            }

            return token;
        }

        public SubscriptionToken Subscribe<TEvent, TPayload>(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread,
                                                      bool keepSubscriberReferenceAlive = false)
            where TEvent : PubSubEvent<TPayload>, new()
        {
            var token = GetMessageQueue<TEvent>().Subscribe(action, threadOption, keepSubscriberReferenceAlive);
            lock(_subscriberList)
            {
                _subscriberList.Add(token);
            }

            return token;
        }

        /// <summary>
        /// This removes the handler from the event, but its token stays in the list until
        /// UnsubscribeAll or Dispose runs.
        /// </summary>
        public void Unsubscribe<TEvent>(Action action)
            where TEvent : PubSubEvent, new()
        {
            GetMessageQueue<TEvent>().Unsubscribe(action);
        }

        public void Unsubscribe<TEvent, TPayload>(Action<TPayload> action)
            where TEvent : PubSubEvent<TPayload>, new()
        {
            GetMessageQueue<TEvent>().Unsubscribe(action);
        }

        /// <summary>
        /// The EventBase constraint lets one method serve events both with and without a payload.
        /// </summary>
        public void Unsubscribe<TEvent>(SubscriptionToken token)
            where TEvent : EventBase, new()
        {
            GetMessageQueue<TEvent>().Unsubscribe(token);
            lock(_subscriberList)
            {
                _subscriberList.Remove(token);
            }
        }

        /// <summary>
        /// This clears the list without disabling the component, so new subscriptions can still be
        /// added afterwards.
        /// </summary>
        public void UnsubscribeAll()
        {
            Dispose();
        }

        #endregion

        #region -- private helpers --

        /// <summary>
        /// Prism's GetEvent returns one shared instance per event type, so publishers and
        /// subscribers of the same TEvent meet on the same object.
        /// </summary>
        private TEvent GetMessageQueue<TEvent>()
            where TEvent : EventBase, new()
        {
            return _aggregator.GetEvent<TEvent>();
        }

        #endregion

        #region IDispoable impl

        public void Dispose()
        {
            lock(_subscriberList)
            {
                // Disposing a Prism subscription token removes that subscription from the event
                // that issued it.
                foreach(var subscriber in _subscriberList)
                {
                    subscriber.Dispose();
                }
                _subscriberList.Clear();
            }
        }
        #endregion
    }

    public class OnLanguageChangedEvent : PubSubEvent
    {
    }

    public class OnDataChangedEvent : PubSubEvent
    {
    }

    /// <summary>
    /// The bool payload carries the new connectivity state.
    /// </summary>
    public class OnConnectivityChangedEvent : PubSubEvent<bool>
    {
    }

    public class OnStopSearchingEvent : PubSubEvent
    {
    }

    /// <summary>
    /// The payload is a Type, so subscribers receive a type rather than an instance.
    /// </summary>
    public class OnNavigateFromRootTo : PubSubEvent<Type>
    {

    }

    public class OnStartSearchingEvent : PubSubEvent
    {
    }
}
