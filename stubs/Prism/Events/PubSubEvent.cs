// Stand-in for Prism.Core (Events/PubSubEvent, PubSubEvent<TPayload>): an event with or without a payload.
using System;

namespace Prism.Events
{
    public class PubSubEvent : EventBase
    {
        /// <summary>
        /// keepSubscriberReferenceAlive is ignored: subscribers are held strongly, where Prism
        /// holds them weakly when it is false.
        /// </summary>
        public virtual SubscriptionToken Subscribe(Action action, ThreadOption threadOption, bool keepSubscriberReferenceAlive = false)
        {
            return InternalSubscribe(action, threadOption);
        }

        public virtual void Publish() => InternalPublish();

        public virtual void Unsubscribe(Action subscriber) => InternalUnsubscribe(subscriber);
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action) => Subscribe(action, ThreadOption.PublisherThread);

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive = false)
        {
            return InternalSubscribe(action, threadOption);
        }

        public virtual void Publish(TPayload payload) => InternalPublish(payload);

        public virtual void Unsubscribe(Action<TPayload> subscriber) => InternalUnsubscribe(subscriber);
    }
}
