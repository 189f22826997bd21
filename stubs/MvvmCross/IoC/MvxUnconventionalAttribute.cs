// Stands in for MvvmCross 6.4: MvvmCross.IoC.MvxUnconventionalAttribute (namespace MvvmCross.IoC).
using System;

namespace MvvmCross.IoC
{
    /// <summary>
    /// Keeps a class out of the conventions: it is not a creatable type for registration and not
    /// a view in the view lookup.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxUnconventionalAttribute : Attribute
    {
    }
}
