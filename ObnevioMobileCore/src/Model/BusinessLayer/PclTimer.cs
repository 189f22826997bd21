using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// A timer in the style of System.Threading.Timer: the callback runs on a pool thread after
    /// dueTime milliseconds and then every period milliseconds; a period of 0 or less (for example
    /// Timeout.Infinite) fires once. Cancel or Dispose stops it.
    /// </summary>
    public sealed class PclTimer : IDisposable
    {
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();

        public PclTimer(TimerCallback callback, object state, int dueTime, int period)
        {
            var token = _cancellation.Token;
            Task.Run(async () =>
            {
                try
                {
                    await Task.Delay(Math.Max(0, dueTime), token).ConfigureAwait(false);
                    while (!token.IsCancellationRequested)
                    {
                        callback(state);
                        if (period <= 0)
                        {
                            break;
                        }
                        await Task.Delay(period, token).ConfigureAwait(false);
                    }
                }
                catch (OperationCanceledException)
                {
                }
            });
        }

        /// <summary>
        /// Stops the timer; a callback already running finishes.
        /// </summary>
        public void Cancel()
        {
            if (!_cancellation.IsCancellationRequested)
            {
                _cancellation.Cancel();
            }
        }

        public void Dispose()
        {
            Cancel();
        }
    }
}
