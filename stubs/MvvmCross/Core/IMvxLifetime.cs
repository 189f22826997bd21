// Stands in for MvvmCross 6.4: MvvmCross.Core.IMvxLifetime (namespace MvvmCross.Core).
using System;

namespace MvvmCross.Core
{
    /// <summary>
    /// Reports the app being launched, brought back, sent to the background or closed.
    /// </summary>
    public interface IMvxLifetime
    {
        event EventHandler<MvxLifetimeEventArgs> LifetimeChanged;
    }
}
