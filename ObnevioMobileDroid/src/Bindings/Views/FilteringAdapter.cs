using Android.Content;
using Android.Runtime;
using Android.Widget;
using Java.Lang;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    /// <summary>
    /// Bound adapter for NoFilterAutoCompleteTextView. Its filter never narrows the list: whatever
    /// is typed, the drop-down shows every item of ItemsSource, which the view model is expected to
    /// have chosen already. A picked item leaves the typed text in the field, so the view model's
    /// list, chosen from that text, still holds the item where it was picked when the item click
    /// reads it.
    /// </summary>
    public class FilteringAdapter : MvxAdapter, IFilterable
    {
        private Filter _filter;

        public FilteringAdapter(Context context)
            : base(context)
        {
        }

        public FilteringAdapter(Context context, IMvxAndroidBindingContext bindingContext)
            : base(context, bindingContext)
        {
        }

        protected FilteringAdapter(System.IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public Filter Filter
        {
            get { return _filter ?? (_filter = new PassThroughFilter(this)); }
        }

        /// <summary>
        /// Reports the whole source as the result and redraws the list when the result arrives.
        /// </summary>
        private class PassThroughFilter : Filter
        {
            private readonly FilteringAdapter _owner;
            private string _constraint = "";

            public PassThroughFilter(FilteringAdapter owner)
            {
                _owner = owner;
            }

            protected override FilterResults PerformFiltering(ICharSequence constraint)
            {
                _constraint = constraint?.ToString() ?? "";
                return new FilterResults { Count = _owner.Count };
            }

            public override ICharSequence ConvertResultToStringFormatted(Object resultValue)
            {
                return new String(_constraint);
            }

            protected override void PublishResults(ICharSequence constraint, FilterResults results)
            {
                _owner.NotifyDataSetChanged();
            }
        }
    }
}
