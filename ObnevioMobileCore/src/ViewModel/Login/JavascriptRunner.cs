using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.ViewModel.Login
{
    /// <summary>
    /// Runs scripts in a web view one after the other.
    /// </summary>
    public static class JavascriptRunner
    {
        /// <summary>
        /// Hands each command to <paramref name="run"/> in order, waiting for one to finish
        /// before the next starts. Blank commands are skipped.
        /// </summary>
        public static async Task RunCommands(Func<string, Task> run, IEnumerable<string> commands)
        {
            if (run == null || commands == null)
            {
                return;
            }
            foreach (var command in commands)
            {
                if (!string.IsNullOrWhiteSpace(command))
                {
                    await run(command).ConfigureAwait(false);
                }
            }
        }
    }
}
