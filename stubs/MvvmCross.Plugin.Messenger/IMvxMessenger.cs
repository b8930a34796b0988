// Stand-in for MvvmCross.Plugin.Messenger.IMvxMessenger: the members the code calls.
using System;

namespace MvvmCross.Plugin.Messenger
{
    /// <summary>
    /// MvvmCross' messenger also has SubscribeOnMainThread, PublishAsync and more.
    /// </summary>
    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;

        void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage;

        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }
}
