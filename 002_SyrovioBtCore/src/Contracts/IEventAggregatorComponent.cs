/*
 * Offers Prism-typed publish, subscribe and unsubscribe calls for events with or without a
 * payload, plus an unsubscribe-all, and is disposable.
 */
using System;
using Prism.Events;

namespace Syrovio.Bt.Core.Contracts
{
    public interface IEventAggregatorComponent : IDisposable
    {
        void Publish<TEvent>() where TEvent : PubSubEvent, new();
        void Publish<TEvent, TPayload>(TPayload message) where TEvent : PubSubEvent<TPayload>, new();
        /// <summary>
        /// Defaults to the publisher thread and keepSubscriberReferenceAlive false; keep the
        /// returned SubscriptionToken so you can unsubscribe by token later.
        /// </summary>
        SubscriptionToken Subscribe<TEvent>(Action action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false) where TEvent : PubSubEvent, new();
        SubscriptionToken Subscribe<TEvent, TPayload>(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false) where TEvent : PubSubEvent<TPayload>, new();
        void Unsubscribe<TEvent>(Action action) where TEvent : PubSubEvent, new();
        void Unsubscribe<TEvent, TPayload>(Action<TPayload> action) where TEvent : PubSubEvent<TPayload>, new();
        /// <summary>
        /// Constrained only to EventBase, so it accepts both the plain and the payload event kinds.
        /// </summary>
        void Unsubscribe<TEvent>(SubscriptionToken token) where TEvent : EventBase, new();
        void UnsubscribeAll();
    }
}
