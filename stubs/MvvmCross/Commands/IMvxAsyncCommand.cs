// Stands in for MvvmCross 6.4: MvvmCross.Commands.IMvxAsyncCommand (namespace MvvmCross.Commands).
using System.Threading.Tasks;

namespace MvvmCross.Commands
{
    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);

        void Cancel();

        bool IsRunning { get; }
    }
}
