// Stands in for MvvmCross 6.4: MvvmCross.WeakSubscription.MvxNotifyCollectionChangedEventSubscription and MvxNotifyPropertyChangedEventSubscription (namespace MvvmCross.WeakSubscription).
using System;
using System.Collections.Specialized;
using System.ComponentModel;

namespace MvvmCross.WeakSubscription
{
    /// <summary>
    /// Subscribes to an event while holding the listener weakly: the source does not keep the
    /// listener alive, and disposing the subscription removes it.
    /// </summary>
    public abstract class MvxWeakEventSubscription<TSource, TArgs> : IDisposable where TSource : class
    {
        private readonly WeakReference _source;
        private readonly WeakReference _targetReference;
        private readonly System.Reflection.MethodInfo _method;
        private readonly bool _isStatic;
        private bool _subscribed;

        protected MvxWeakEventSubscription(TSource source, EventHandler<TArgs> targetEventHandler)
        {
            // In this stub a null source gives a subscription that never attaches, and its Dispose
            // does nothing. MvvmCross instead throws ArgumentNullException from the constructor.
            _source = new WeakReference(source);
            _isStatic = targetEventHandler.Target == null;
            _targetReference = new WeakReference(targetEventHandler.Target);
            _method = targetEventHandler.Method;
        }

        protected void Subscribe()
        {
            if (_source.Target is TSource source)
            {
                AddEventHandler(source);
                _subscribed = true;
            }
        }

        protected void OnSourceEvent(object sender, TArgs e)
        {
            var target = _targetReference.Target;
            if (target != null || _isStatic)
            {
                _method.Invoke(target, new[] { sender, (object)e });
            }
            else
            {
                Dispose();
            }
        }

        protected abstract void AddEventHandler(TSource source);

        protected abstract void RemoveEventHandler(TSource source);

        public void Dispose()
        {
            if (_subscribed && _source.Target is TSource source)
            {
                RemoveEventHandler(source);
            }
            _subscribed = false;
        }
    }

    public class MvxNotifyCollectionChangedEventSubscription : MvxWeakEventSubscription<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>
    {
        public MvxNotifyCollectionChangedEventSubscription(INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> targetEventHandler)
            : base(source, targetEventHandler)
        {
            Subscribe();
        }

        protected override void AddEventHandler(INotifyCollectionChanged source) => source.CollectionChanged += Handle;

        protected override void RemoveEventHandler(INotifyCollectionChanged source) => source.CollectionChanged -= Handle;

        private void Handle(object sender, NotifyCollectionChangedEventArgs e) => OnSourceEvent(sender, e);
    }

    public class MvxNotifyPropertyChangedEventSubscription : MvxWeakEventSubscription<INotifyPropertyChanged, PropertyChangedEventArgs>
    {
        public MvxNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> targetEventHandler)
            : base(source, targetEventHandler)
        {
            Subscribe();
        }

        protected override void AddEventHandler(INotifyPropertyChanged source) => source.PropertyChanged += Handle;

        protected override void RemoveEventHandler(INotifyPropertyChanged source) => source.PropertyChanged -= Handle;

        private void Handle(object sender, PropertyChangedEventArgs e) => OnSourceEvent(sender, e);
    }
}
