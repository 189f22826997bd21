// Stands in for MvvmCross 6.4: MvvmCross.Binding.Bindings.Target.Construction.IMvxTargetBindingFactory (namespace MvvmCross.Binding.Bindings.Target.Construction).
namespace MvvmCross.Binding.Bindings.Target.Construction
{
    public interface IMvxTargetBindingFactory
    {
        IMvxTargetBinding CreateBinding(object target, string targetName);
    }
}
