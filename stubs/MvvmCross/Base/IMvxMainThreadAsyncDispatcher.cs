// Stands in for MvvmCross 6.4: MvvmCross.Base.IMvxMainThreadAsyncDispatcher (namespace MvvmCross.Base).
using System;
using System.Threading.Tasks;

namespace MvvmCross.Base
{
    public interface IMvxMainThreadAsyncDispatcher
    {
        Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true);

        Task ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true);
    }
}
