// Stands in for MvvmCross 6.4: MvvmCross.Core.MvxLifetimeMonitor (namespace MvvmCross.Core).
using System;

namespace MvvmCross.Core
{
    public abstract class MvxLifetimeMonitor : IMvxLifetime
    {
        public event EventHandler<MvxLifetimeEventArgs> LifetimeChanged;

        protected void FireLifetimeChanged(MvxLifetimeEvent which)
        {
            LifetimeChanged?.Invoke(this, new MvxLifetimeEventArgs(which));
        }
    }
}
