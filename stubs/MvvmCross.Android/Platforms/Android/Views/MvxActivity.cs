// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Views.MvxActivity (namespace MvvmCross.Platforms.Android.Views).
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Binders;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>
    /// An activity with a view model: the view model is its binding context's data context, and
    /// the activity's lifecycle drives the view model's view events.
    /// </summary>
    public abstract class MvxActivity : Activity, IMvxAndroidView
    {
        protected MvxActivity()
        {
            BindingContext = new MvxAndroidBindingContext(this, this);
        }

        protected MvxActivity(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            BindingContext = new MvxAndroidBindingContext(this, this);
        }

        /// <summary>
        /// This stub has no SetContentView(int) override, while MvvmCross's MvxActivity has one
        /// that inflates the layout with BindingInflate so the layout's bindings are applied.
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
