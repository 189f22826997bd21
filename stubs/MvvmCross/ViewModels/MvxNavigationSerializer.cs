// Stands in for MvvmCross 6.4: MvvmCross.Views.MvxNavigationSerializer (namespace MvvmCross.Views).
using MvvmCross.Base;

namespace MvvmCross.Views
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
