// Stands in for MvvmCross 6.4: MvvmCross.Core.MvxLifetimeEventArgs (namespace MvvmCross.Core).
using System;

namespace MvvmCross.Core
{
    public class MvxLifetimeEventArgs : EventArgs
    {
        public MvxLifetimeEventArgs(MvxLifetimeEvent lifetimeEvent)
        {
            LifetimeEvent = lifetimeEvent;
        }

        public MvxLifetimeEvent LifetimeEvent { get; private set; }
    }
}
