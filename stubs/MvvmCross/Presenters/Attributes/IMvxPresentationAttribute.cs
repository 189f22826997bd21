// Stands in for MvvmCross 6.4: MvvmCross.Presenters.Attributes.IMvxPresentationAttribute (namespace MvvmCross.Presenters.Attributes).
using System;

namespace MvvmCross.Presenters.Attributes
{
    public interface IMvxPresentationAttribute
    {
        Type ViewType { get; set; }

        Type ViewModelType { get; set; }
    }
}
