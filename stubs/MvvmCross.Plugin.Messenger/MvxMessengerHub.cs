// Stand-in for MvvmCross.Plugin.Messenger.MvxMessengerHub: an in-process messenger. Publish delivers a message,
// synchronously and on the caller's thread, to every subscriber of its type or of one of its base types.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.Plugin.Messenger
{
    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Type, Dictionary<Guid, Action<MvxMessage>>> _subscriptions = new Dictionary<Type, Dictionary<Guid, Action<MvxMessage>>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
        {
            if (deliveryAction == null)
                throw new ArgumentNullException(nameof(deliveryAction));

            var id = Guid.NewGuid();
            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var forType))
                {
                    forType = new Dictionary<Guid, Action<MvxMessage>>();
                    _subscriptions.Add(typeof(TMessage), forType);
                }
                // The delegate is held strongly until Remove; MvvmCross' hub holds it weakly by
                // default, so there a subscription whose token is dropped ends once collected.
                forType.Add(id, message => deliveryAction((TMessage)message));
            }
            return new MvxSubscriptionToken(id, () => Remove(typeof(TMessage), id));
        }

        public void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage
        {
            if (subscriptionToken != null)
                Remove(typeof(TMessage), subscriptionToken.Id);
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            List<Action<MvxMessage>> receivers;
            lock (_lock)
            {
                receivers = _subscriptions
                    .Where(entry => entry.Key.IsInstanceOfType(message))
                    .SelectMany(entry => entry.Value.Values)
                    .ToList();
            }
            foreach (var receiver in receivers)
                receiver(message);
        }

        private void Remove(Type messageType, Guid id)
        {
            lock (_lock)
            {
                if (_subscriptions.TryGetValue(messageType, out var forType))
                    forType.Remove(id);
            }
        }
    }
}
