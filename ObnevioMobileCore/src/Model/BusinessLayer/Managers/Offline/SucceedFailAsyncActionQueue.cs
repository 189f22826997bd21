using System;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Offline
{
    /// <summary>
    /// Runs asynchronous steps one after the other. Each step gets a succeed and a fail callback;
    /// succeeding starts the next step, failing stops the queue and calls the fail action with
    /// the error. When the last step succeeded the succeed action runs.
    /// </summary>
    public class SucceedFailAsyncActionQueue
    {
        private readonly Queue<Action<Action, Action<Error>>> _steps = new Queue<Action<Action, Action<Error>>>();
        private readonly Action _succeedAction;
        private readonly Action<Error> _failAction;
        private readonly object _lock = new object();
        private bool _failed;

        public SucceedFailAsyncActionQueue(Action succeedAction, Action<Error> failAction)
        {
            _succeedAction = succeedAction;
            _failAction = failAction;
        }

        /// <summary>
        /// Adds a step; it runs after the steps added before it have succeeded.
        /// </summary>
        public void Enqueue(Action<Action, Action<Error>> step)
        {
            lock (_lock)
            {
                _steps.Enqueue(step);
            }
        }

        /// <summary>
        /// Runs the next step, or the succeed action when no step is left.
        /// </summary>
        public void RunNextAction()
        {
            Action<Action, Action<Error>> step = null;
            lock (_lock)
            {
                if (_failed)
                {
                    return;
                }
                if (_steps.Count > 0)
                {
                    step = _steps.Dequeue();
                }
            }

            if (step == null)
            {
                _succeedAction?.Invoke();
                return;
            }

            step(RunNextAction, error =>
            {
                lock (_lock)
                {
                    if (_failed)
                    {
                        return;
                    }
                    _failed = true;
                    _steps.Clear();
                }
                _failAction?.Invoke(error);
            });
        }
    }
}
