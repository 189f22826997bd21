// Stands in for MvvmCross 6.4: MvvmCross.Droid.Support.V4.MvxFragmentActivity (namespace MvvmCross.Droid.Support.V4).
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Fragment.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Binders;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace MvvmCross.Droid.Support.V4
{
    /// <summary>
    /// A fragment-hosting activity with a view model, as MvxActivity.
    /// </summary>
    public abstract class MvxFragmentActivity : FragmentActivity, IMvxAndroidView
    {
        protected MvxFragmentActivity()
        {
            BindingContext = new MvxAndroidBindingContext(this, this);
        }

        protected MvxFragmentActivity(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            BindingContext = new MvxAndroidBindingContext(this, this);
        }

        /// <summary>
        /// This stub has no SetContentView(int) override, while MvvmCross's MvxFragmentActivity has
        /// one that inflates the layout with BindingInflate so the layout's bindings are applied.
        /// </summary>
        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// The activity's inflater makes views in the activity's binding context.
        /// </summary>
        public override LayoutInflater LayoutInflater =>
            MvxLayoutInflaterFactory.WithBindingContext(base.LayoutInflater, () => BindingContext as IMvxAndroidBindingContext);

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public IMvxViewModel ViewModel
        {
            get => DataContext as IMvxViewModel;
            set
            {
                DataContext = value;
                OnViewModelSet();
            }
        }

        protected virtual void OnViewModelSet()
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.OnViewCreate(this, bundle);
        }

        protected override void OnStart()
        {
            base.OnStart();
            this.OnViewStart(this);
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            this.OnViewRestart(this);
        }

        protected override void OnResume()
        {
            base.OnResume();
            this.OnViewResume(this);
        }

        protected override void OnPause()
        {
            this.OnViewPause(this);
            base.OnPause();
        }

        protected override void OnStop()
        {
            this.OnViewStop(this);
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            this.OnViewDestroy(this);
            base.OnDestroy();
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            this.OnViewNewIntent(this);
        }
    }
}
