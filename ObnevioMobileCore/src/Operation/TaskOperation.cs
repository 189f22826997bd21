/*
 * Runs a caller-supplied action as a queued operation, passing it two callbacks that each mark the
 * operation done.
 */
using System;

namespace Obnevio.Mobile.Core.Operation
{
	[BuildOwnQueue(1)]
	public class TaskOperation : ConcurrentOperation
	{
		private Action<Action, Action> _action;

		public static TaskOperation AddTask(Action<Action, Action> action)
		{
			var taskOperation = new TaskOperation();
			taskOperation._action = action;

			taskOperation.AddToDefaultQueue();

			return taskOperation;
		}

		protected override void Start()
		{
			_action(() => { this.IsDone = true; }, () => { this.IsDone = true; });
		}
	}
}
