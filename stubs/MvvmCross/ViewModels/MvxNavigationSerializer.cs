// Stands in for MvvmCross 6.4: MvvmCross.ViewModels.MvxNavigationSerializer (namespace MvvmCross.ViewModels).
using MvvmCross.Base;

namespace MvvmCross.ViewModels
{
    public class MvxNavigationSerializer : IMvxNavigationSerializer
    {
        public MvxNavigationSerializer(IMvxTextSerializer serializer)
        {
            Serializer = serializer;
        }

        public IMvxTextSerializer Serializer { get; private set; }
    }
}
