// Stands in for MvvmCross 6.4: MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerViewHolder (namespace MvvmCross.Droid.Support.V7.RecyclerView).
using System;
using System.Windows.Input;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MvvmCross.Droid.Support.V7.RecyclerView
{
    /// <summary>
    /// A recycler row bound to its item; a click on the row runs Click with the item.
    /// </summary>
    public class MvxRecyclerViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder, IMvxRecyclerViewHolder
    {
        public MvxRecyclerViewHolder(View itemView, IMvxAndroidBindingContext context)
            : base(itemView)
        {
            BindingContext = context;
            if (itemView != null)
            {
                itemView.Click += OnItemViewClick;
                itemView.LongClick += OnItemViewLongClick;
            }
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public int Id { get; set; }

        public ICommand Click { get; set; }

        public ICommand LongClick { get; set; }

        private void OnItemViewClick(object sender, EventArgs e) => Execute(Click);

        private void OnItemViewLongClick(object sender, View.LongClickEventArgs e) => Execute(LongClick);

        private void Execute(ICommand command)
        {
            var item = DataContext;
            if (command != null && command.CanExecute(item))
            {
                command.Execute(item);
            }
        }
    }
}
