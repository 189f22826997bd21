// Stands in for MvvmCross 6.4: MvvmCross.Binding.Bindings.Target.Construction.IMvxPluginTargetBindingFactory (namespace MvvmCross.Binding.Bindings.Target.Construction).
using System.Collections.Generic;

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    /// <summary>
    /// Makes target bindings for the (view type, name) pairs it supports.
    /// </summary>
    public interface IMvxPluginTargetBindingFactory : IMvxTargetBindingFactory
    {
        IEnumerable<MvxTypeAndNamePair> SupportedTypes { get; }
    }
}
