// Stands in for MvvmCross 6.4: MvvmCross.Droid.Support.V7.RecyclerView.IMvxRecyclerViewHolder (namespace MvvmCross.Droid.Support.V7.RecyclerView).
using System.Windows.Input;
using MvvmCross.Binding.BindingContext;

namespace MvvmCross.Droid.Support.V7.RecyclerView
{
    /// <summary>
    /// A recycler row: its data context is the row's item.
    /// </summary>
    public interface IMvxRecyclerViewHolder : IMvxBindingContextOwner
    {
        object DataContext { get; set; }

        int Id { get; set; }

        ICommand Click { get; set; }

        ICommand LongClick { get; set; }
    }
}
