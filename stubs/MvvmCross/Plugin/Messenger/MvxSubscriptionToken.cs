// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Messenger.MvxSubscriptionToken (namespace MvvmCross.Plugin.Messenger).
using System;

namespace MvvmCross.Plugin.Messenger
{
    /// <summary>
    /// Identifies one subscription. It keeps a weakly-held handler alive; disposing it unsubscribes.
    /// </summary>
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly object[] _dependentObjects;
        private readonly Action _disposeMe;

        public MvxSubscriptionToken(Guid id, Action disposeMe, params object[] dependentObjects)
        {
            Id = id;
            _disposeMe = disposeMe;
            _dependentObjects = dependentObjects;
        }

        public Guid Id { get; private set; }

        public void Dispose()
        {
            _disposeMe?.Invoke();
        }
    }
}
