// Stands in for MvvmCross 6.4: MvvmCross.Binding.Bindings.Target.Construction.IMvxTargetBindingFactoryRegistry (namespace MvvmCross.Binding.Bindings.Target.Construction).
namespace MvvmCross.Binding.Bindings.Target.Construction
{
    /// <summary>
    /// The custom target bindings a setup registers (FillTargetFactories), by view type and name.
    /// </summary>
    public interface IMvxTargetBindingFactoryRegistry : IMvxTargetBindingFactory
    {
        void RegisterFactory(IMvxPluginTargetBindingFactory factory);

        bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding);
    }
}
