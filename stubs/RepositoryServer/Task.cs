// Part of the repository server stand-in: Task.ashx, the progress of long operations.
using System.Linq;

namespace RepositoryServer
{
    /// <summary>
    /// The areas finish their work at once and keep a task at 100 (or with its error); the client
    /// polls it here until it sees the end, then may delete it.
    /// </summary>
    public class TaskArea : IArea
    {
        public void Register(Server server)
        {
            server.Mobile("Task.ashx/GetProgresses", call => call.Arg<string[]>("tokenList", new string[0])
                .Where(call.State.Tasks.ContainsKey)
                .Select(t => call.State.Tasks[t])
                .ToList());
            server.Mobile("Task.ashx/DeleteProgresses", call =>
            {
                foreach (var token in call.Arg<string[]>("tokenList", new string[0]))
                    call.State.Tasks.Remove(token);
                return true;
            });
            server.Mobile("Task.ashx/CancelTask", call => call.State.Tasks.Remove(call.Arg<string>("token") ?? ""));
        }
    }
}
