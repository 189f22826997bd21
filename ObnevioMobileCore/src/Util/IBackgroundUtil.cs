/*
 * Runs operations or actions in the background and starts or stops a background timer.
 */
using Obnevio.Mobile.Core.Operation;
using System;

namespace Obnevio.Mobile.Core.Util
{
    public interface IBackgroundUtil
    {
        void RunOperationBackgroundSafe(ConcurrentOperation operation);

        void RunActionBackgroundSafe(Action action);

        void StartBackgroundTimer();

        void StopBackgroundTimer();
    }
}
