// Stands in for MvvmCross 6.4: MvvmCross.Presenters.Attributes.MvxBasePresentationAttribute (namespace MvvmCross.Presenters.Attributes).
using System;

namespace MvvmCross.Presenters.Attributes
{
    /// <summary>
    /// Says how a view is presented; the presenter reads it from the view class or makes one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public abstract class MvxBasePresentationAttribute : Attribute, IMvxPresentationAttribute
    {
        public Type ViewType { get; set; }

        public Type ViewModelType { get; set; }
    }
}
