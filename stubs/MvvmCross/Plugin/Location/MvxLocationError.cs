// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Location.MvxLocationError (namespace MvvmCross.Plugin.Location).
namespace MvvmCross.Plugin.Location
{
    public class MvxLocationError
    {
        public MvxLocationError(MvxLocationErrorCode code)
        {
            Code = code;
        }

        public MvxLocationErrorCode Code { get; private set; }
    }
}
