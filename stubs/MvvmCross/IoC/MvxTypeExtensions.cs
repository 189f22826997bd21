// Stands in for MvvmCross 6.4: MvvmCross.IoC.MvxTypeExtensions (namespace MvvmCross.IoC), the convention registration helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.IoC
{
    /// <summary>
    /// Registration by convention: CreatableTypes().EndingWith("Manager").AsInterfaces().RegisterAsLazySingleton().
    /// </summary>
    public static class MvxTypeExtensions
    {
        /// <summary>
        /// The assembly's types that can be created: not abstract, not open generic, not marked
        /// [MvxUnconventional], with a public instance constructor.
        /// </summary>
        public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
        {
            return assembly.ExceptionSafeGetTypes()
                .Where(t => !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters)
                .Where(t => !t.IsDefined(typeof(MvxUnconventionalAttribute), true))
                .Where(t => t.GetConstructors(BindingFlags.Instance | BindingFlags.Public).Any());
        }

        /// <summary>
        /// This stub hands back the types that did load when a ReflectionTypeLoadException is
        /// thrown, and an empty list for any other exception, logging nothing; MvvmCross logs
        /// warnings and returns no types for a ReflectionTypeLoadException, and lets other
        /// exceptions through.
        /// </summary>
        public static IEnumerable<Type> ExceptionSafeGetTypes(this Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(t => t != null);
            }
            catch (Exception)
            {
                return Enumerable.Empty<Type>();
            }
        }

        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
            => types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));

        public static IEnumerable<Type> StartingWith(this IEnumerable<Type> types, string startingWith)
            => types.Where(t => t.Name.StartsWith(startingWith, StringComparison.Ordinal));

        public static IEnumerable<Type> InNamespace(this IEnumerable<Type> types, string namespaceBase)
            => types.Where(t => t.Namespace != null && t.Namespace.StartsWith(namespaceBase, StringComparison.Ordinal));

        public static IEnumerable<Type> Except(this IEnumerable<Type> types, params Type[] except)
        {
            var excluded = new HashSet<Type>(except ?? new Type[0]);
            return types.Where(t => !excluded.Contains(t));
        }

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
            => types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsTypes(this IEnumerable<Type> types)
            => types.Select(t => new ServiceTypeAndImplementationTypePair(new List<Type> { t }, t));

        /// <summary>
        /// Each type is built once, on the first resolve of any of its service types, and that one
        /// instance serves all of them.
        /// </summary>
        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            foreach (var pair in pairs.ToList())
            {
                if (pair.ServiceTypes.Count == 0)
                {
                    continue;
                }
                var implementationType = pair.ImplementationType;
                var creator = new MvxLazySingletonCreator(implementationType);
                foreach (var serviceType in pair.ServiceTypes)
                {
                    Mvx.IoCProvider.RegisterSingleton(serviceType, () => creator.Instance);
                }
            }
        }

        public static void RegisterAsDynamic(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            foreach (var pair in pairs.ToList())
            {
                foreach (var serviceType in pair.ServiceTypes)
                {
                    Mvx.IoCProvider.RegisterType(serviceType, pair.ImplementationType);
                }
            }
        }
    }
}
