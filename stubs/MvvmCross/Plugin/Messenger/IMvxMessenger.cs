// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Messenger.IMvxMessenger (namespace MvvmCross.Plugin.Messenger).
using System;

namespace MvvmCross.Plugin.Messenger
{
    /// <summary>
    /// Unlike the MvvmCross interface, this one declares no tag queries or purge requests, such as
    /// HasSubscriptionsForTag, GetSubscriptionTagsFor or RequestPurge.
    /// </summary>
    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;

        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;

        MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;

        void Unsubscribe<TMessage>(MvxSubscriptionToken mvxSubscriptionId) where TMessage : MvxMessage;

        bool HasSubscriptionsFor<TMessage>() where TMessage : MvxMessage;

        int CountSubscriptionsFor<TMessage>() where TMessage : MvxMessage;

        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;

        void Publish(MvxMessage message);

        void Publish(MvxMessage message, Type messageType);
    }
}
