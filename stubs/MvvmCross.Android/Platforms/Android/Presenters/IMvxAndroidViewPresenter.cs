// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Presenters.IMvxAndroidViewPresenter (namespace MvvmCross.Platforms.Android.Presenters).
using MvvmCross.Presenters;

namespace MvvmCross.Platforms.Android.Presenters
{
    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }
}
