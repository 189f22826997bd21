// Stands in for MvvmCross 6.4: MvvmCross.Views.MvxViewsContainer (namespace MvvmCross.Views).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Exceptions;
using MvvmCross.IoC;
using MvvmCross.ViewModels;

namespace MvvmCross.Views
{
    /// <summary>
    /// The view lookup. Views are found in the given assemblies: a concrete IMvxView whose
    /// ViewModel property has a specific view-model type is the view of that type.
    /// </summary>
    public class MvxViewsContainer : IMvxViewsContainer
    {
        private readonly Dictionary<Type, Type> _bindingMap = new Dictionary<Type, Type>();

        public void Add(Type viewModelType, Type viewType)
        {
            lock (_bindingMap)
            {
                _bindingMap[viewModelType] = viewType;
            }
        }

        public void AddAll(IDictionary<Type, Type> viewModelViewLookup)
        {
            foreach (var pair in viewModelViewLookup)
            {
                Add(pair.Key, pair.Value);
            }
        }

        public Type GetViewType(Type viewModelType)
        {
            lock (_bindingMap)
            {
                if (viewModelType != null && _bindingMap.TryGetValue(viewModelType, out var viewType))
                {
                    return viewType;
                }
            }
            // A view-model type with no mapped view goes straight to MvxException in this stub.
            // MvvmCross first asks its secondary view finders and its last-resort finder. It
            // throws KeyNotFoundException only when none of them supplies a view.
            throw new MvxException("View not found for {0}", viewModelType?.FullName);
        }

        /// <summary>
        /// Adds every view of the assemblies: concrete IMvxView types whose most derived
        /// ViewModel property names a concrete view model. Views that are not generic over their
        /// view model are matched by name (FooView or FooActivity shows FooViewModel).
        /// </summary>
        public void AddFromAssemblies(IEnumerable<Assembly> assemblies)
        {
            var viewTypes = assemblies.Distinct().SelectMany(a => a.ExceptionSafeGetTypes())
                .Where(t => !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters && typeof(IMvxView).IsAssignableFrom(t))
                .Where(t => !t.IsDefined(typeof(MvxUnconventionalAttribute), true))
                .ToList();
            var viewModelsByName = assemblies.Distinct().SelectMany(a => a.ExceptionSafeGetTypes())
                .Concat(AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.ExceptionSafeGetTypes()))
                .Where(t => !t.IsAbstract && typeof(IMvxViewModel).IsAssignableFrom(t))
                .GroupBy(t => t.Name)
                .ToDictionary(g => g.Key, g => g.First());

            foreach (var viewType in viewTypes)
            {
                var viewModelType = FindDeclaredViewModelType(viewType);
                if (viewModelType == null || viewModelType.IsInterface || viewModelType.IsAbstract || viewModelType == typeof(IMvxViewModel))
                {
                    viewModelType = null;
                    var name = viewType.Name;
                    foreach (var suffix in new[] { "View", "Activity", "Fragment" })
                    {
                        if (name.EndsWith(suffix, StringComparison.Ordinal)
                            && viewModelsByName.TryGetValue(name.Substring(0, name.Length - suffix.Length) + "ViewModel", out var byName))
                        {
                            viewModelType = byName;
                            break;
                        }
                    }
                }
                if (viewModelType != null)
                {
                    Add(viewModelType, viewType);
                }
            }
        }

        private static Type FindDeclaredViewModelType(Type viewType)
        {
            for (var type = viewType; type != null; type = type.BaseType)
            {
                var property = type.GetProperty("ViewModel", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (property != null && property.PropertyType != typeof(IMvxViewModel) && typeof(IMvxViewModel).IsAssignableFrom(property.PropertyType))
                {
                    return property.PropertyType;
                }
            }
            return null;
        }
    }
}
