// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Messenger.MvxMessengerHub (namespace MvvmCross.Plugin.Messenger).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Logging;

namespace MvvmCross.Plugin.Messenger
{
    /// <summary>
    /// The messenger: subscriptions per message type, published synchronously to subscribers of
    /// the published type (main-thread subscribers through the dispatcher, thread-pool subscribers
    /// on a pool thread). A weak subscription ends when the object its handler belongs to has
    /// been collected.
    /// </summary>
    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly Dictionary<Type, Dictionary<Guid, Subscription>> _subscriptions = new Dictionary<Type, Dictionary<Guid, Subscription>>();

        private enum Delivery
        {
            Publisher,
            MainThread,
            ThreadPool
        }

        /// <summary>
        /// One subscription. A strong one keeps its handler; a weak one keeps the handler's
        /// target object weakly (and its method), so it lives as long as that object does; a
        /// handler on no object (a static method) is kept as it is.
        /// </summary>
        private sealed class Subscription
        {
            private readonly Delegate _strong;
            private readonly WeakReference _weakTarget;
            private readonly System.Reflection.MethodInfo _method;
            private readonly Delivery _delivery;

            public Subscription(Delegate action, MvxReference reference, Delivery delivery, string tag)
            {
                Id = Guid.NewGuid();
                Tag = tag;
                _delivery = delivery;
                if (reference == MvxReference.Strong || action.Target == null)
                {
                    _strong = action;
                }
                else
                {
                    _weakTarget = new WeakReference(action.Target);
                    _method = action.Method;
                }
            }

            public Guid Id { get; }

            public string Tag { get; }

            public bool IsAlive => _strong != null || _weakTarget.IsAlive;

            public bool Invoke(MvxMessage message)
            {
                Action call;
                if (_strong != null)
                {
                    call = () => _strong.DynamicInvoke(message);
                }
                else
                {
                    var target = _weakTarget.Target;
                    if (target == null)
                    {
                        return false;
                    }
                    call = () => _method.Invoke(target, new object[] { message });
                }
                switch (_delivery)
                {
                    case Delivery.MainThread:
                        var dispatcher = MvxSingleton<IMvxMainThreadDispatcher>.Instance;
                        if (dispatcher != null)
                        {
                            dispatcher.RequestMainThreadAction(call);
                        }
                        else
                        {
                            call();
                        }
                        break;
                    case Delivery.ThreadPool:
                        Task.Run(() => MvxMainThreadDispatcher.ExceptionMaskedAction(call, true));
                        break;
                    default:
                        call();
                        break;
                }
                return true;
            }
        }

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
            => Add(deliveryAction, reference, Delivery.Publisher, tag);

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
            => Add(deliveryAction, reference, Delivery.MainThread, tag);

        public MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
            => Add(deliveryAction, reference, Delivery.ThreadPool, tag);

        /// <summary>
        /// MvvmCross's hub publishes an MvxSubscriberChangeMessage whenever a subscription is added
        /// or removed. This stub publishes none.
        /// </summary>
        private MvxSubscriptionToken Add<TMessage>(Action<TMessage> deliveryAction, MvxReference reference, Delivery delivery, string tag) where TMessage : MvxMessage
        {
            if (deliveryAction == null)
            {
                throw new ArgumentNullException(nameof(deliveryAction));
            }
            var subscription = new Subscription(deliveryAction, reference, delivery, tag);
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var forType))
                {
                    forType = new Dictionary<Guid, Subscription>();
                    _subscriptions[typeof(TMessage)] = forType;
                }
                forType[subscription.Id] = subscription;
            }
            // The token also holds the handler, so a weak subscription lives at least as long as
            // its token is kept.
            return new MvxSubscriptionToken(subscription.Id, () => Unsubscribe(typeof(TMessage), subscription.Id), deliveryAction);
        }

        public void Unsubscribe<TMessage>(MvxSubscriptionToken mvxSubscriptionId) where TMessage : MvxMessage
        {
            if (mvxSubscriptionId != null)
            {
                Unsubscribe(typeof(TMessage), mvxSubscriptionId.Id);
            }
        }

        private void Unsubscribe(Type messageType, Guid id)
        {
            lock (_subscriptions)
            {
                if (_subscriptions.TryGetValue(messageType, out var forType))
                {
                    forType.Remove(id);
                }
            }
        }

        public bool HasSubscriptionsFor<TMessage>() where TMessage : MvxMessage => CountSubscriptionsFor<TMessage>() > 0;

        public int CountSubscriptionsFor<TMessage>() where TMessage : MvxMessage
        {
            lock (_subscriptions)
            {
                return _subscriptions.TryGetValue(typeof(TMessage), out var forType) ? forType.Values.Count(s => s.IsAlive) : 0;
            }
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            Publish(message, typeof(TMessage));
        }

        public void Publish(MvxMessage message)
        {
            Publish(message, message?.GetType());
        }

        /// <summary>
        /// Delivers to the subscribers of messageType; a handler's exception reaches the publisher.
        /// </summary>
        public void Publish(MvxMessage message, Type messageType)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
            List<Subscription> toNotify;
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(messageType, out var forType))
                {
                    return;
                }
                toNotify = forType.Values.ToList();
            }
            var dead = new List<Guid>();
            foreach (var subscription in toNotify)
            {
                try
                {
                    if (!subscription.Invoke(message))
                    {
                        dead.Add(subscription.Id);
                    }
                }
                catch (System.Reflection.TargetInvocationException exception) when (exception.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                }
            }
            foreach (var id in dead)
            {
                MvxLog.Instance.Trace("Removing a subscription whose handler was collected");
                Unsubscribe(messageType, id);
            }
        }
    }
}
