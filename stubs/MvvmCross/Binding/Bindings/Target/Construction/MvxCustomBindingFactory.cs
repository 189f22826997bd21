// Stands in for MvvmCross 6.4: MvvmCross.Binding.Bindings.Target.Construction.MvxCustomBindingFactory<TTarget> (namespace MvvmCross.Binding.Bindings.Target.Construction).
using System;
using System.Collections.Generic;

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    /// <summary>
    /// A named custom binding for views of type TTarget (and its subclasses).
    /// </summary>
    public class MvxCustomBindingFactory<TTarget> : IMvxPluginTargetBindingFactory where TTarget : class
    {
        private readonly string _targetFakePropertyName;
        private readonly Func<TTarget, IMvxTargetBinding> _targetBindingCreator;

        public MvxCustomBindingFactory(string targetFakePropertyName, Func<TTarget, IMvxTargetBinding> targetBindingCreator)
        {
            _targetFakePropertyName = targetFakePropertyName;
            _targetBindingCreator = targetBindingCreator;
        }

        public IEnumerable<MvxTypeAndNamePair> SupportedTypes
        {
            get { yield return new MvxTypeAndNamePair(typeof(TTarget), _targetFakePropertyName); }
        }

        public IMvxTargetBinding CreateBinding(object target, string targetName)
        {
            // A target of another type gives null silently. MvvmCross also logs an error for it.
            return target is TTarget typed ? _targetBindingCreator(typed) : null;
        }
    }
}
