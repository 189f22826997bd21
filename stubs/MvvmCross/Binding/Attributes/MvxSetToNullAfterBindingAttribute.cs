// Stands in for MvvmCross 6.4: MvvmCross.Binding.Attributes.MvxSetToNullAfterBindingAttribute (namespace MvvmCross.Binding.Attributes).
using System;

namespace MvvmCross.Binding.Attributes
{
    /// <summary>
    /// Marks a view property (such as an items source) to be set to null when its bindings are cleared.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class MvxSetToNullAfterBindingAttribute : Attribute
    {
    }
}
