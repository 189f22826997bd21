// Stands in for MvvmCross 6.4: MvvmCross.Binding.Bindings.Target.Construction.MvxTypeAndNamePair (namespace MvvmCross.Binding.Bindings.Target.Construction).
using System;

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    public class MvxTypeAndNamePair
    {
        public MvxTypeAndNamePair(Type type, string name)
        {
            Type = type;
            Name = name;
        }

        public Type Type { get; }

        public string Name { get; }
    }
}
