// Stands in for MvvmCross 6.4: MvvmCross.Binding.MvxBindingSingletonCache (namespace MvvmCross.Binding), the binding services.
using MvvmCross.Binding.Binders;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;

namespace MvvmCross.Binding
{
    /// <summary>
    /// The binding services: those registered in the container by the setup, or empty ones.
    /// </summary>
    public static class MvxBindingSingletonCache
    {
        private static IMvxTargetBindingFactoryRegistry _fallbackTargets;
        private static MvxValueConverterRegistry _fallbackConverters;

        public static IMvxTargetBindingFactoryRegistry TargetBindingFactories
            => Mvx.IoCProvider.TryResolve<IMvxTargetBindingFactoryRegistry>(out var registry)
                ? registry
                : _fallbackTargets ?? (_fallbackTargets = new MvxTargetBindingFactoryRegistry());

        public static IMvxValueConverterLookup ValueConverterLookup
            => Mvx.IoCProvider.TryResolve<IMvxValueConverterLookup>(out var lookup)
                ? lookup
                : _fallbackConverters ?? (_fallbackConverters = new MvxValueConverterRegistry());

        public static MvxBindingDescriptionParser BindingDescriptionParser => new MvxBindingDescriptionParser(ValueConverterLookup);
    }
}
