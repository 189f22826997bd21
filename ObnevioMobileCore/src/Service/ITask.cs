/*
 * Async task abstraction; each executor runs a task and exposes a next executor, so executors can
 * chain.
 */
using System;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Service
{
    public interface ITask
    {
        Task DoTask(Object input);
    }

    public interface ITaskExecutor
    {
        Task ExecuteTask(ITask input);

        ITaskExecutor GetNextTaskExecutor();
    }
       
}
