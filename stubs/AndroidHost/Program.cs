// The start command: runs the app headless from its launcher activity to its first screen and
// prints what is shown.
using System;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var shown = Launcher.Launch(TimeSpan.FromSeconds(30));
            Console.WriteLine("Shown: " + shown);
            return shown.ViewModel == null ? 1 : 0;
        }
    }
}
