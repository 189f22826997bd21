// Stands in for MvvmCross 6.4: MvvmCross.WeakSubscription.MvxWeakSubscriptionExtensions (namespace MvvmCross.WeakSubscription).
using System;
using System.Collections.Specialized;
using System.ComponentModel;

namespace MvvmCross.WeakSubscription
{
    /// <summary>
    /// MvvmCross also offers overloads filtering by property name, which this stub lacks.
    /// </summary>
    public static class MvxWeakSubscriptionExtensions
    {
        public static MvxNotifyCollectionChangedEventSubscription WeakSubscribe(this INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> eventHandler)
        {
            return new MvxNotifyCollectionChangedEventSubscription(source, eventHandler);
        }

        public static MvxNotifyPropertyChangedEventSubscription WeakSubscribe(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> eventHandler)
        {
            return new MvxNotifyPropertyChangedEventSubscription(source, eventHandler);
        }
    }
}
