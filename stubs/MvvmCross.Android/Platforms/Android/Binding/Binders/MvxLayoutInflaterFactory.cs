// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Binding.Binders.MvxLayoutInflaterFactory (namespace MvvmCross.Platforms.Android.Binding.Binders).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using Android.Util;
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings;
using MvvmCross.Exceptions;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MvvmCross.Platforms.Android.Binding.Binders
{
    /// <summary>
    /// The factory of a binding inflater: it makes each view of a layout, named by its class,
    /// while the layout's binding context is the current one
    /// (MvxAndroidBindingContextHelpers.Current), so views whose adapters take the current
    /// binding context find it, also when the host makes a view after the inflation; and it
    /// binds each view the layout file gives an MvxBind attribute in that binding context.
    /// </summary>
    public class MvxLayoutInflaterFactory : Java.Lang.Object, LayoutInflater.IFactory2
    {
        private const string AppNamespace = "http://schemas.android.com/apk/res-auto";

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
                var view = MakeView(parent, name, context, attrs);
                if (view != null && attrs != null && bindingContext != null)
                {
                    BindView(view, attrs, bindingContext);
                }
                return view;
            }
        }

        /// <summary>
        /// The view made by the factories this one wraps, else by its class; an inner binding
        /// inflater's factory only makes it, the view is bound in this one's context.
        /// </summary>
        private View MakeView(View parent, string name, Context context, IAttributeSet attrs)
        {
            var view = _factory2 is MvxLayoutInflaterFactory inner
                ? inner.MakeView(parent, name, context, attrs)
                : _factory2 != null
                    ? _factory2.OnCreateView(parent, name, context, attrs)
                    : _factory?.OnCreateView(name, context, attrs);
            return view ?? CreateView(name, context, attrs);
        }

        /// <summary>
        /// Applies the layout's MvxBind attribute ("Target Source, Mode=…, Converter=…; …") to the
        /// view in the binding context. A binding that cannot be made is left out with a warning,
        /// as MvvmCross does.
        /// </summary>
        private static void BindView(View view, IAttributeSet attrs, IMvxAndroidBindingContext bindingContext)
        {
            var text = attrs.GetAttributeValue(AppNamespace, "MvxBind");
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            IEnumerable<MvxBindingDescription> descriptions;
            try
            {
                descriptions = MvxBindingSingletonCache.BindingDescriptionParser.Parse(text);
            }
            catch (MvxException e)
            {
                Log.Warn("MvxBind", "\"" + text + "\" on " + view.GetType().Name + " left out: " + e.Message);
                return;
            }
            foreach (var description in descriptions)
            {
                try
                {
                    bindingContext.RegisterBinding(view, MvvmCross.Binding.BindingContext.MvxBindingContextOwnerExtensions.CreateBinding(view, description));
                }
                catch (Exception e) when (e is MvxException || e is AmbiguousMatchException)
                {
                    Log.Warn("MvxBind", "\"" + description.TargetName + " " + description.SourcePath + "\" on " + view.GetType().Name + " left out: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Makes a view of the named class: with (Context, IAttributeSet) when the layout gives
        /// attributes, else with (Context), (Context, IAttributeSet) or no arguments. A view that
        /// fails to construct is not made.
        /// </summary>
        private static View CreateView(string name, Context context, IAttributeSet attrs)
        {
            var type = ViewType(name);
            if (type == null)
            {
                return attrs != null ? CreateAndroidView(name, context, attrs) : null;
            }
            if (type.IsAbstract)
            {
                return null;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            try
            {
                var withContext = type.GetConstructor(flags, null, new[] { typeof(Context) }, null);
                var withAttrs = type.GetConstructor(flags, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
                if (withAttrs != null && (attrs != null || withContext == null))
                {
                    return withAttrs.Invoke(new object[] { context, attrs }) as View;
                }
                if (withContext != null)
                {
                    return withContext.Invoke(new object[] { context }) as View;
                }
                var plain = type.GetConstructor(flags, null, Type.EmptyTypes, null);
                return plain?.Invoke(null) as View;
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                if (attrs != null)
                {
                    throw new InflateException("Error inflating class " + name + ": " + e.InnerException.Message, e.InnerException);
                }
                Log.Warn("MvxLayoutInflaterFactory", "No " + type.Name + " could be made: " + e.InnerException.Message);
                return null;
            }
        }

        /// <summary>A layout's view that MvvmCross's view types do not name: Android's inflater makes it (an Android widget by its short name).</summary>
        private static View CreateAndroidView(string name, Context context, IAttributeSet attrs)
        {
            var inflater = LayoutInflater.From(context);
            if (name.IndexOf('.') >= 0)
            {
                return inflater.CreateView(name, null, attrs);
            }
            foreach (var prefix in new[] { "android.widget.", "android.webkit.", "android.view." })
            {
                var view = inflater.CreateView(name, prefix, attrs);
                if (view != null)
                {
                    return view;
                }
            }
            return null;
        }

        /// <summary>
        /// The view class of a name: the app's view types (IMvxTypeCache, short names as the setup
        /// maps them, full names in any case), else a class of that full name.
        /// </summary>
        private static Type ViewType(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (Mvx.IoCProvider.TryResolve<IMvxTypeCache<View>>(out var cache))
            {
                // A short name is one of Android's widgets (an app's view is named in full).
                if (name.IndexOf('.') < 0 && cache.NameCache.TryGetValue(name, out var shortType) && shortType.Namespace?.StartsWith("Android.", StringComparison.Ordinal) == true)
                {
                    return shortType;
                }
                if (cache.FullNameCache.TryGetValue(name, out var fullType) || cache.LowerCaseFullNameCache.TryGetValue(name.ToLowerInvariant(), out fullType))
                {
                    return fullType;
                }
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
