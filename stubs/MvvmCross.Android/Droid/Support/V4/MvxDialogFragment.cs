// Stands in for MvvmCross 6.4: MvvmCross.Droid.Support.V4.MvxDialogFragment (namespace MvvmCross.Droid.Support.V4).
using System;
using Android.OS;
using Android.Runtime;
using AndroidX.Fragment.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace MvvmCross.Droid.Support.V4
{
    /// <summary>
    /// A (dialog) fragment with a view model: the presenter or the hosting view gives it its view
    /// model; the fragment's lifecycle drives the view model's view events.
    /// </summary>
    public class MvxDialogFragment : DialogFragment, IMvxAndroidView
    {
        public MvxDialogFragment()
        {
            BindingContext = new MvxAndroidBindingContext(null, this);
        }

        protected MvxDialogFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            BindingContext = new MvxAndroidBindingContext(null, this);
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public IMvxViewModel ViewModel
        {
            get => DataContext as IMvxViewModel;
            set => DataContext = value;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ViewModel?.ViewCreated();
        }

        public override void OnStart()
        {
            base.OnStart();
            ViewModel?.ViewAppearing();
        }

        public override void OnResume()
        {
            base.OnResume();
            ViewModel?.ViewAppeared();
        }

        public override void OnPause()
        {
            ViewModel?.ViewDisappearing();
            base.OnPause();
        }

        public override void OnStop()
        {
            ViewModel?.ViewDisappeared();
            base.OnStop();
        }

        /// <summary>
        /// The fragment's view goes, and with it the bindings made on it.
        /// </summary>
        public override void OnDestroyView()
        {
            BindingContext?.ClearAllBindings();
            base.OnDestroyView();
        }

        public override void OnDestroy()
        {
            ViewModel?.ViewDestroy(IsRemoving || Activity == null || Activity.IsFinishing);
            base.OnDestroy();
        }
    }
}
