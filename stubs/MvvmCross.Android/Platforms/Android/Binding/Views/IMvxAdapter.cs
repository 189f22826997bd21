// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Binding.Views.IMvxAdapter (namespace MvvmCross.Platforms.Android.Binding.Views).
using System.Collections;
using Android.Widget;

namespace MvvmCross.Platforms.Android.Binding.Views
{
    /// <summary>
    /// A list adapter over an items source, each row a layout bound to its item.
    /// </summary>
    public interface IMvxAdapter : IListAdapter
    {
        IEnumerable ItemsSource { get; set; }

        int ItemTemplateId { get; set; }

        int GetPosition(object value);

        object GetRawItem(int position);

        void NotifyDataSetChanged();
    }
}
