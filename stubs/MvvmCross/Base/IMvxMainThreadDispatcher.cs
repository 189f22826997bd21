// Stands in for MvvmCross 6.4: MvvmCross.Base.IMvxMainThreadDispatcher (namespace MvvmCross.Base).
using System;

namespace MvvmCross.Base
{
    public interface IMvxMainThreadDispatcher
    {
        bool RequestMainThreadAction(Action action, bool maskExceptions = true);

        bool IsOnMainThread { get; }
    }
}
