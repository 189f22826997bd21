// Stands in for MvvmCross 6.4: MvvmCross.IoC.MvxTypeCache<TType> (namespace MvvmCross.IoC).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.IoC
{
    public class MvxTypeCache<TType> : IMvxTypeCache<TType>
    {
        private readonly HashSet<Assembly> _assemblies = new HashSet<Assembly>();

        public Dictionary<string, Type> LowerCaseFullNameCache { get; } = new Dictionary<string, Type>();

        public Dictionary<string, Type> FullNameCache { get; } = new Dictionary<string, Type>();

        public Dictionary<string, Type> NameCache { get; } = new Dictionary<string, Type>();

        public void AddAssembly(Assembly assembly)
        {
            if (!_assemblies.Add(assembly))
            {
                return;
            }
            foreach (var type in assembly.ExceptionSafeGetTypes().Where(t => typeof(TType).IsAssignableFrom(t) && !t.IsAbstract && t.FullName != null))
            {
                FullNameCache[type.FullName] = type;
                LowerCaseFullNameCache[type.FullName.ToLowerInvariant()] = type;
                NameCache[type.Name] = type;
            }
        }
    }
}
