// Stands in for MvvmCross 6.4: MvvmCross.Views.IMvxNavigationSerializer (namespace MvvmCross.Views).
using MvvmCross.Base;

namespace MvvmCross.Views
{
    /// <summary>
    /// The serializer used to pass view-model requests between views (as text).
    /// </summary>
    public interface IMvxNavigationSerializer
    {
        IMvxTextSerializer Serializer { get; }
    }
}
