// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Binding.BindingContext.MvxAndroidBindingContext (namespace MvvmCross.Platforms.Android.Binding.BindingContext).
using Android.Content;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Binders;

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    /// <summary>
    /// The binding context of an Android view. BindingInflate inflates a layout through the
    /// owner's inflater; while it inflates, this context is the current one
    /// (MvxAndroidBindingContextHelpers.Current), so adapters made during inflation find it; the
    /// inflater's factory makes the layout's views in this context, also views made later, and
    /// binds the MvxBind attributes of the layout file's views in it.
    /// </summary>
    public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
    {
        private readonly Context _droidContext;

        public MvxAndroidBindingContext(Context droidContext, IMvxLayoutInflaterHolder layoutInflaterHolder, object source = null)
            : base(source)
        {
            _droidContext = droidContext;
            LayoutInflaterHolder = layoutInflaterHolder;
        }

        public IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }

        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup)
        {
            return BindingInflate(resourceId, viewGroup, viewGroup != null);
        }

        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            using (MvxAndroidBindingContextHelpers.Push(this))
            {
                return MvxLayoutInflaterFactory.WithBindingContext(CurrentInflater(), this).Inflate(resourceId, viewGroup, attachToRoot);
            }
        }

        private LayoutInflater CurrentInflater()
        {
            var inflater = LayoutInflaterHolder?.LayoutInflater;
            if (inflater != null)
            {
                return inflater;
            }
            return LayoutInflater.From(_droidContext ?? global::Android.App.Application.Context);
        }
    }
}
