// Stands in for MvvmCross 6.4: MvvmCross.Droid.Support.V7.RecyclerView.IMvxRecyclerAdapter (namespace MvvmCross.Droid.Support.V7.RecyclerView).
using System.Collections;
using System.Windows.Input;

namespace MvvmCross.Droid.Support.V7.RecyclerView
{
    public interface IMvxRecyclerAdapter
    {
        IEnumerable ItemsSource { get; set; }

        int ItemTemplateId { get; set; }

        ICommand ItemClick { get; set; }

        ICommand ItemLongClick { get; set; }

        object GetItem(int position);
    }
}
