// Stands in for MvvmCross 6.4: MvvmCross.IoC.IMvxTypeCache<TType> (namespace MvvmCross.IoC).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MvvmCross.IoC
{
    /// <summary>
    /// Types deriving from TType, by name (used to find view classes named in layouts).
    /// </summary>
    public interface IMvxTypeCache<TType>
    {
        Dictionary<string, Type> LowerCaseFullNameCache { get; }

        Dictionary<string, Type> FullNameCache { get; }

        Dictionary<string, Type> NameCache { get; }

        void AddAssembly(Assembly assembly);
    }
}
