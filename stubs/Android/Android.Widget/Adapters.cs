// Stands in for Mono.Android's Android.Widget adapters: IAdapter, IListAdapter, ISpinnerAdapter,
// IFilterable, BaseAdapter, BaseAdapter<T>, ArrayAdapter and ArrayAdapter<T> (data behind list views).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Views;

namespace Android.Widget
{
    [Register ("android/widget/Adapter", "", "Android.Widget.IAdapterInvoker")]
    public interface IAdapter : IJavaObject
    {
        int Count { get; }
        bool HasStableIds { get; }
        bool IsEmpty { get; }
        int ViewTypeCount { get; }
        Java.Lang.Object GetItem (int position);
        long GetItemId (int position);
        int GetItemViewType (int position);
        View GetView (int position, View convertView, ViewGroup parent);
        void RegisterDataSetObserver (DataSetObserver observer);
        void UnregisterDataSetObserver (DataSetObserver observer);
    }

    [Register ("android/widget/ListAdapter", "", "Android.Widget.IListAdapterInvoker")]
    public interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled ();
        bool IsEnabled (int position);
    }

    [Register ("android/widget/SpinnerAdapter", "", "Android.Widget.ISpinnerAdapterInvoker")]
    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView (int position, View convertView, ViewGroup parent);
    }

    [Register ("android/widget/Filterable", "", "Android.Widget.IFilterableInvoker")]
    public interface IFilterable : IJavaObject
    {
        Filter Filter { get; }
    }

    [Register ("android/widget/BaseAdapter", DoNotGenerateAcw = true)]
    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<DataSetObserver> observers = new List<DataSetObserver> ();

        protected BaseAdapter ()
        {
        }

        protected BaseAdapter (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        public abstract int Count { get; }
        public virtual bool HasStableIds => false;
        public virtual bool IsEmpty => Count == 0;
        public virtual int ViewTypeCount => 1;
        public abstract Java.Lang.Object GetItem (int position);
        public abstract long GetItemId (int position);
        public virtual int GetItemViewType (int position) => 0;
        public abstract View GetView (int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView (int position, View convertView, ViewGroup parent) => GetView (position, convertView, parent);
        public virtual bool AreAllItemsEnabled () => true;
        public virtual bool IsEnabled (int position) => true;

        public virtual void RegisterDataSetObserver (DataSetObserver observer)
        {
            // Null and repeated observers are skipped silently here, while Android's
            // DataSetObservable throws for a null observer or one that is already registered.
            if (observer != null && !observers.Contains (observer))
                observers.Add (observer);
        }

        /// <summary>
        /// Removing an observer that is not registered does nothing here, while Android throws
        /// IllegalStateException.
        /// </summary>
        public virtual void UnregisterDataSetObserver (DataSetObserver observer) => observers.Remove (observer);

        public virtual void NotifyDataSetChanged ()
        {
            foreach (var observer in observers.ToArray ())
                observer.OnChanged ();
        }

        public virtual void NotifyDataSetInvalidated ()
        {
            foreach (var observer in observers.ToArray ())
                observer.OnInvalidated ();
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter ()
        {
        }

        protected BaseAdapter (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        public abstract T this [int position] { get; }

        public override Java.Lang.Object GetItem (int position) => this [position] as Java.Lang.Object;
    }

    [Register ("android/widget/ArrayAdapter", DoNotGenerateAcw = true)]
    public class ArrayAdapter : BaseAdapter, IFilterable
    {
        protected readonly List<Java.Lang.Object> items;
        readonly int resource;
        int dropDownResource;

        public ArrayAdapter (Context context, int resource)
            : this (context, resource, 0, new List<Java.Lang.Object> ())
        {
        }

        public ArrayAdapter (Context context, int resource, int textViewResourceId)
            : this (context, resource, textViewResourceId, new List<Java.Lang.Object> ())
        {
        }

        public ArrayAdapter (Context context, int resource, IList<Java.Lang.Object> objects)
            : this (context, resource, 0, objects)
        {
        }

        protected ArrayAdapter (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
            items = new List<Java.Lang.Object> ();
        }

        public ArrayAdapter (Context context, int resource, int textViewResourceId, IList<Java.Lang.Object> objects)
        {
            Context = context;
            this.resource = resource;
            TextViewResourceId = textViewResourceId;
            items = new List<Java.Lang.Object> (objects ?? new List<Java.Lang.Object> ());
        }

        public Context Context { get; }
        internal int TextViewResourceId { get; }
        public override int Count => items.Count;
        public override Java.Lang.Object GetItem (int position) => items [position];
        public override long GetItemId (int position) => position;
        /// <summary>
        /// Always null here, while Android's ArrayAdapter returns a filter that narrows the items
        /// to those whose text starts with the typed prefix.
        /// </summary>
        public virtual Filter Filter => null;
        /// <summary>
        /// The drop-down layout is only stored: drop-down rows still come from GetView, unlike
        /// Android, which inflates this resource for them.
        /// </summary>
        public void SetDropDownViewResource (int resource) => dropDownResource = resource;
        /// <summary>
        /// The flag is ignored, so Add, Insert, Remove, AddAll and Clear always notify observers;
        /// in Android, passing false stops that until NotifyDataSetChanged is called.
        /// </summary>
        public void SetNotifyOnChange (bool notifyOnChange) { }

        public void Add (Java.Lang.Object @object) { items.Add (@object); NotifyDataSetChanged (); }
        public void AddAll (ICollection<Java.Lang.Object> collection) { items.AddRange (collection); NotifyDataSetChanged (); }
        public void Insert (Java.Lang.Object @object, int index) { items.Insert (index, @object); NotifyDataSetChanged (); }
        public void Remove (Java.Lang.Object @object) { items.Remove (@object); NotifyDataSetChanged (); }
        public void Clear () { items.Clear (); NotifyDataSetChanged (); }
        public int GetPosition (Java.Lang.Object item) => items.IndexOf (item);

        /// <summary>A text view showing the item's text.</summary>
        public override View GetView (int position, View convertView, ViewGroup parent)
        {
            // The layout resource and text view id are ignored. A plain TextView is made here, or
            // reused when convertView is one, while Android inflates the resource and finds the
            // text view by its id.
            var view = convertView as TextView ?? new TextView (Context);
            view.Text = items [position]?.ToString ();
            return view;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter (Context context, int textViewResourceId)
            : base (context, textViewResourceId)
        {
        }

        public ArrayAdapter (IntPtr handle, JniHandleOwnership transfer)
            : base (handle, transfer)
        {
        }

        public ArrayAdapter (Context context, int resource, int textViewResourceId)
            : base (context, resource, textViewResourceId)
        {
        }

        public ArrayAdapter (Context context, int textViewResourceId, IList<T> objects)
            : base (context, textViewResourceId, Wrap (objects))
        {
        }

        public ArrayAdapter (Context context, int resource, int textViewResourceId, IList<T> objects)
            : base (context, resource, textViewResourceId, Wrap (objects))
        {
        }

        public ArrayAdapter (Context context, int textViewResourceId, T[] objects)
            : base (context, textViewResourceId, Wrap (objects))
        {
        }

        public new T GetItem (int position) => Unwrap (items [position]);

        public void Add (T @object) => base.Add (WrapOne (@object));
        public void Insert (T @object, int index) => base.Insert (WrapOne (@object), index);
        public void Remove (T @object) => base.Remove (items.Find (o => Equals (Unwrap (o), @object)));
        public void AddAll (ICollection<T> collection) => base.AddAll (Wrap (collection));
        public int GetPosition (T item) => items.FindIndex (o => Equals (Unwrap (o), item));

        static IList<Java.Lang.Object> Wrap (IEnumerable<T> objects)
        {
            var list = new List<Java.Lang.Object> ();
            if (objects != null)
                foreach (var o in objects)
                    list.Add (WrapOne (o));
            return list;
        }

        static Java.Lang.Object WrapOne (T value)
        {
            if (value == null)
                return null;
            return value as Java.Lang.Object ?? new JavaHolder (value);
        }

        static T Unwrap (Java.Lang.Object value)
        {
            if (value is JavaHolder holder)
                return (T) holder.Instance;
            return value is T typed ? typed : default (T);
        }
    }

    /// <summary>Holds a managed value where a Java object is needed.</summary>
    internal sealed class JavaHolder : Java.Lang.Object
    {
        public JavaHolder (object instance) { Instance = instance; }
        public object Instance { get; }
        public override string ToString () => Instance?.ToString ();
    }
}
