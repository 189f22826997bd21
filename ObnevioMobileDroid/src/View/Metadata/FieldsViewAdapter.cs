/*
 * Turns a FieldsViewModel into one flat list of positions. Position 0 is the title, 1 is the
 * description, then the template fields, a separator, an add-row item and finally the supplemental
 * fields, so ItemCount is the two field counts plus four. Layout resource ids double as view
 * types, so creating a holder just inflates the type it is given. Changes to either field
 * collection become ranged RecyclerView notifications, shifted by the number of rows that come
 * before that collection.
 */
using System;
using System.Collections.Specialized;

using Android.Runtime;
using Android.Views;

using AndroidX.RecyclerView.Widget;

using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Metadata;

using MvvmCross;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Exceptions;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Obnevio.Mobile.Droid.View.Metadata
{
    internal class FieldsViewAdapter : MvxRecyclerAdapter
    {
        /// <summary>
        /// Raised after each ranged insert, change or remove and on a reset, so listeners hear
        /// about content changes without watching the collections themselves.
        /// </summary>
        public event EventHandler DataSetChanged;

        /// <summary>
        /// Backs every position; while it is null ItemCount is 0, so no rows are bound.
        /// </summary>
        private FieldsViewModel _fieldsViewModel;
        /// <summary>
        /// Set by Dispose(true) before the view model is cleared, so the setter skips
        /// NotifyDataSetChanged on an adapter that is being torn down.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Takes the current MvvmCross binding context, which lets the recycler view build the
        /// adapter in its own constructor with no arguments.
        /// </summary>
        public FieldsViewAdapter() : this(MvxAndroidBindingContextHelpers.Current())
        {
        }

        public FieldsViewAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public FieldsViewAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public FieldsViewModel ViewModel
        {
            get => this._fieldsViewModel;
            // Unhooks the old model's collections first, then swaps and refreshes, then hooks the
            // new model. Assigning the same model again therefore leaves one subscription per
            // collection rather than two.
            set
            {
                if (this._fieldsViewModel != null)
                {
                    this._fieldsViewModel.TemplateFields.CollectionChanged -= this.TemplateFields_CollectionChanged;
                    this._fieldsViewModel.SupplementalFields.CollectionChanged -= this.SupplementalFields_CollectionChanged;
                }
                this._fieldsViewModel = value;
                if (!this._disposed)
                {
                    // A full refresh is needed because every position may now map to a different
                    // item.
                    this.NotifyDataSetChanged();
                }
                if (this.ViewModel != null)
                {
                    this._fieldsViewModel.TemplateFields.CollectionChanged += this.TemplateFields_CollectionChanged;
                    this._fieldsViewModel.SupplementalFields.CollectionChanged += this.SupplementalFields_CollectionChanged;
                }
            }
        }

        private void SupplementalFields_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Supplemental items come after title, description, the template rows, the separator
            // and the add-row item. For example, with 3 template fields, supplemental index 0 is
            // at position 7.
            int offset = this.ViewModel.TemplateFields.Count + 4; //for new addrow button
            this.NotifyDataSetChanged(e, offset);
        }

        private void TemplateFields_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Template index i sits at position i + 2, after the title and description rows.
            int offset = 2; //for templateFields title and description fields
            this.NotifyDataSetChanged(e, offset);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this._disposed = disposing;
                // Going through the setter unsubscribes from the view model's collections, so they
                // no longer hold this adapter.
                this.ViewModel = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// For example, 3 template and 2 supplemental fields give 3 + 2 + 4 = 9 rows.
        /// </summary>
        public override int ItemCount => this.ViewModel == null ?
                                        0 : this.ViewModel.TemplateFields.Count + this.ViewModel.SupplementalFields.Count + 4;

        public override int GetItemViewType(int position)
        {
            if (position == 0)
            {
                return Resource.Layout.fields_view_title_field_item;
            }
            if (position == 1)
            {
                return Resource.Layout.fields_view_desc_field_item;
            }
            // With 3 template fields, positions 2 to 4 are templates, 5 is the separator, 6 is
            // add-row and 7 onward are supplemental.
            if (position > 1 && position < this.ViewModel.TemplateFields.Count + 2)
            {
                // Group tables use their own layout; every other template field shares the general
                // one.
                if (this.ViewModel.TemplateFields[position - 2] is GroupTableViewModel)
                {
                    return Resource.Layout.fields_view_grouptable_field_item;
                }

                return Resource.Layout.fields_view_general_field_item;
            }
            if (position == this.ViewModel.TemplateFields.Count + 2)
            {
                return Resource.Layout.fields_view_supplemental_separator_item;
            }
            if (position == this.ViewModel.TemplateFields.Count + 3)
            {
                return Resource.Layout.fields_view_add_row_field_item;
            }
            if (position > this.ViewModel.TemplateFields.Count + 3 && position < this.ItemCount)
            {
                return Resource.Layout.fields_view_general_field_item;
            }
            // Reached only for positions outside 0..ItemCount-1; OnBindViewHolder reads -1 as "no
            // data context".
            return -1;
        }

        protected override Android.Views.View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            // viewType is a layout id. attachToRoot is false because RecyclerView attaches holder
            // views itself.
            return bindingContext.BindingInflate(viewType, parent, false);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Each holder gets its own binding context, so the bindings of one row stay apart from
            // the others.
            var bindingContext = new MvxAndroidBindingContext(parent.Context, this.BindingContext.LayoutInflaterHolder);
            // Id records the layout the holder was inflated from.
            return new MvxRecyclerViewHolder(this.InflateViewForHolder(parent, viewType, bindingContext), bindingContext) { Id = viewType };
        }

        /// <summary>
        /// Field rows bind to their own field view model. The fixed rows (title, description,
        /// separator, add-row) bind to the whole FieldsViewModel.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (position > 1 && position < this.ViewModel.TemplateFields.Count + 2)
            {
                (holder as IMvxRecyclerViewHolder).DataContext = this.ViewModel.TemplateFields[position - 2];
            }
            else if (position > this.ViewModel.TemplateFields.Count + 3 && position < this.ItemCount)
            {
                (holder as IMvxRecyclerViewHolder).DataContext = this.ViewModel.SupplementalFields[position - this.ViewModel.TemplateFields.Count - 4];
            }
            else
            if (this.GetItemViewType(position) >= 0)
            {
                (holder as IMvxRecyclerViewHolder).DataContext = this.ViewModel;
            }
            else
            {
                (holder as IMvxRecyclerViewHolder).DataContext = null;
            }
        }

        /// <summary>
        /// Add, Replace and Remove map to ranged notifications at collection index plus offset, and
        /// Reset to a full refresh. Any other action sends no notification.
        /// </summary>
        public void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e, int offset)
        {
            try
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        // For example, a template added at index 1 with offset 2 is announced as
                        // inserted at position 3.
                        this.NotifyItemRangeInserted(e.NewStartingIndex + offset, e.NewItems.Count);
                        this.RaiseDataSetChanged();
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        this.NotifyItemRangeChanged(e.NewStartingIndex + offset, e.NewItems.Count);
                        this.RaiseDataSetChanged();
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        this.NotifyItemRangeRemoved(e.OldStartingIndex + offset, e.OldItems.Count);
                        this.RaiseDataSetChanged();
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        this.NotifyAndRaiseDataSetChanged();
                        break;
                }
            }
            catch (Exception exception)
            {
                // Failures while notifying are logged as a warning when an INLogUtil is registered
                // and are swallowed either way, so they never reach the collection's caller.
                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                {
                    Mvx.IoCProvider.Resolve<INLogUtil>().Warn(
                        string.Format("Exception masked during Adapter RealNotifyDataSetChanged {0}. Are you trying to update your collection from a background task? See http://goo.gl/0nW0L6",
                        exception.ToLongString()),
                        "");
                }
            }
        }

        private void RaiseDataSetChanged()
        {
            this.DataSetChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The event is raised before the base full refresh.
        /// </summary>
        private void NotifyAndRaiseDataSetChanged()
        {
            this.RaiseDataSetChanged();
            base.NotifyDataSetChanged();
        }
    }
}
