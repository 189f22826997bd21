/*
 * Queues each action on the thread pool without awaiting it or observing exceptions.
 */
using System;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    public class AsyncDispatcher
    {
        public void BeginAsync(Action action)
        {
            Task.Run(action);
        }
    }
}
