// Stands in for MvvmCross 6.4: MvvmCross.ViewModels.IMvxNavigationSerializer (namespace MvvmCross.ViewModels).
using MvvmCross.Base;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// The serializer used to pass view-model requests between views (as text).
    /// </summary>
    public interface IMvxNavigationSerializer
    {
        IMvxTextSerializer Serializer { get; }
    }
}
