// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Binding.Binders.MvxLayoutInflaterFactory (namespace MvvmCross.Platforms.Android.Binding.Binders).
using System;
using System.Collections.Concurrent;
using System.Reflection;
using Android.Content;
using Android.Util;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MvvmCross.Platforms.Android.Binding.Binders
{
    /// <summary>
    /// The factory of a binding inflater: it makes each view of a layout, named by its class,
    /// while the layout's binding context is the current one
    /// (MvxAndroidBindingContextHelpers.Current), so views whose adapters take the current
    /// binding context find it, also when the host makes a view after the inflation.
    /// </summary>
    public class MvxLayoutInflaterFactory : Java.Lang.Object, LayoutInflater.IFactory2
    {
        private static readonly ConcurrentDictionary<string, Type> ViewTypes = new ConcurrentDictionary<string, Type>();

        private readonly Func<IMvxAndroidBindingContext> _bindingContext;
        private readonly LayoutInflater.IFactory2 _factory2;
        private readonly LayoutInflater.IFactory _factory;

        public MvxLayoutInflaterFactory(Func<IMvxAndroidBindingContext> bindingContext, LayoutInflater.IFactory2 factory2, LayoutInflater.IFactory factory)
        {
            _bindingContext = bindingContext;
            _factory2 = factory2;
            _factory = factory;
        }

        /// <summary>The binding context the layout's views are made in.</summary>
        public IMvxAndroidBindingContext BindingContext => _bindingContext?.Invoke();

        /// <summary>
        /// An inflater like the given one whose factory makes views in the binding context the
        /// function gives (an activity's, which may be replaced later).
        /// </summary>
        public static LayoutInflater WithBindingContext(LayoutInflater inflater, Func<IMvxAndroidBindingContext> bindingContext)
        {
            var clone = inflater.CloneInContext(inflater.Context);
            clone.Factory2 = new MvxLayoutInflaterFactory(bindingContext, inflater.Factory2, inflater.Factory);
            return clone;
        }

        /// <summary>
        /// An inflater like the given one whose factory makes views in the binding context; the
        /// given inflater itself if its factory already does.
        /// </summary>
        public static LayoutInflater WithBindingContext(LayoutInflater inflater, IMvxAndroidBindingContext bindingContext)
        {
            if (inflater.Factory2 is MvxLayoutInflaterFactory factory && ReferenceEquals(factory.BindingContext, bindingContext))
            {
                return inflater;
            }
            return WithBindingContext(inflater, () => bindingContext);
        }

        public View OnCreateView(string name, Context context, IAttributeSet attrs)
        {
            return OnCreateView(null, name, context, attrs);
        }

        public View OnCreateView(View parent, string name, Context context, IAttributeSet attrs)
        {
            var bindingContext = BindingContext;
            using (bindingContext != null ? MvxAndroidBindingContextHelpers.Push(bindingContext) : null)
            {
                var view = _factory2 != null
                    ? _factory2.OnCreateView(parent, name, context, attrs)
                    : _factory?.OnCreateView(name, context, attrs);
                return view ?? CreateView(name, context, attrs);
            }
        }

        /// <summary>
        /// Makes a view of the named class: with (Context), (Context, IAttributeSet) or no
        /// arguments. A view that fails to construct is not made.
        /// </summary>
        private static View CreateView(string name, Context context, IAttributeSet attrs)
        {
            var type = ViewType(name);
            if (type == null || type.IsAbstract)
            {
                return null;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            try
            {
                var withContext = type.GetConstructor(flags, null, new[] { typeof(Context) }, null);
                if (withContext != null)
                {
                    return withContext.Invoke(new object[] { context }) as View;
                }
                var withAttrs = type.GetConstructor(flags, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
                if (withAttrs != null)
                {
                    return withAttrs.Invoke(new object[] { context, attrs }) as View;
                }
                var plain = type.GetConstructor(flags, null, Type.EmptyTypes, null);
                return plain?.Invoke(null) as View;
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                Log.Warn("MvxLayoutInflaterFactory", "No " + type.Name + " could be made: " + e.InnerException.Message);
                return null;
            }
        }

        private static Type ViewType(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            return ViewTypes.GetOrAdd(name, n =>
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    var type = assembly.GetType(n, false);
                    if (type != null && typeof(View).IsAssignableFrom(type))
                    {
                        return type;
                    }
                }
                return null;
            });
        }
    }
}
