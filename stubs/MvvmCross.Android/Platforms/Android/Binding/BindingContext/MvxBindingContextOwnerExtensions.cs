// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Binding.BindingContext.MvxBindingContextOwnerExtensions (namespace MvvmCross.Platforms.Android.Binding.BindingContext).
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Exceptions;

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    public static class MvxBindingContextOwnerExtensions
    {
        /// <summary>
        /// Inflates a layout through the owner's Android binding context, without a parent.
        /// </summary>
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId)
        {
            return AndroidContext(owner).BindingInflate(resourceId, null);
        }

        /// <summary>
        /// Inflates a layout through the owner's Android binding context.
        /// </summary>
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup)
        {
            return AndroidContext(owner).BindingInflate(resourceId, viewGroup);
        }

        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            return AndroidContext(owner).BindingInflate(resourceId, viewGroup, attachToRoot);
        }

        private static IMvxAndroidBindingContext AndroidContext(IMvxBindingContextOwner owner)
        {
            if (owner.BindingContext is IMvxAndroidBindingContext context)
            {
                return context;
            }
            throw new MvxException("{0} has no Android binding context", owner.GetType().Name);
        }
    }
}
