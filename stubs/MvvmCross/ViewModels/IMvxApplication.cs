// Stands in for MvvmCross 6.4: MvvmCross.ViewModels.IMvxApplication (namespace MvvmCross.ViewModels).
using System.Threading.Tasks;

namespace MvvmCross.ViewModels
{
    public interface IMvxApplication
    {
        void Initialize();

        Task<object> Startup(object hint);

        void Reset();
    }
}
