// Stands in for MvvmCross 6.4: MvvmCross.Binding.BindingContext.MvxBindingContextOwnerExtensions (namespace MvvmCross.Binding.BindingContext).
using System;
using System.Collections.Generic;
using MvvmCross.Binding.Bindings;
using MvvmCross.Exceptions;

namespace MvvmCross.Binding.BindingContext
{
    public static class MvxBindingContextOwnerExtensions
    {
        /// <summary>
        /// Binds each view to the owner's data context with the text binding syntax
        /// ("Visibility CanShow, Converter=Visibility", "Click ShowCommand").
        /// </summary>
        public static void AddBindings(this IMvxBindingContextOwner view, IDictionary<object, string> bindingMap)
        {
            if (bindingMap == null)
            {
                return;
            }
            foreach (var pair in bindingMap)
            {
                view.AddBindings(pair.Key, pair.Value);
            }
        }

        public static void AddBindings(this IMvxBindingContextOwner view, object target, string bindingText)
        {
            var context = view.BindingContext ?? throw new MvxException("The view has no binding context");
            foreach (var description in MvxBindingSingletonCache.BindingDescriptionParser.Parse(bindingText))
            {
                context.RegisterBinding(target, CreateBinding(target, description));
            }
        }

        public static void AddBinding(this IMvxBindingContextOwner view, object target, IMvxUpdateableBinding binding)
        {
            view.BindingContext.RegisterBinding(target, binding);
        }

        public static void ClearAllBindings(this IMvxBindingContextOwner view)
        {
            view.BindingContext?.ClearAllBindings();
        }

        public static void DelayBind(this IMvxBindingContextOwner view, Action bindingAction)
        {
            view.BindingContext.DelayBind(bindingAction);
        }

        /// <summary>
        /// The binding of one description on one view; the view must have a target of that name.
        /// </summary>
        public static IMvxUpdateableBinding CreateBinding(object target, MvxBindingDescription description)
        {
            if (!MvxBindingSingletonCache.TargetBindingFactories.TryCreateBinding(target, description.TargetName, out var targetBinding))
            {
                throw new MvxException("No binding target {0} on {1}", description.TargetName, target?.GetType().FullName);
            }
            return new MvxFullBinding(description, targetBinding);
        }
    }
}
