// Stands in for MvvmCross 6.4: MvvmCross.ViewModels.IMvxAppStart (namespace MvvmCross.ViewModels).
using System.Threading.Tasks;

namespace MvvmCross.ViewModels
{
    public interface IMvxAppStart
    {
        void Start(object hint = null);

        Task StartAsync(object hint = null);

        bool IsStarted { get; }

        void ResetStart();
    }
}
