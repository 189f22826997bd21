// The start command: runs the app headless from its launcher activity to its first screen and
// prints what is shown. Then, as a user would, it can type into and click the shown screen's views,
// named by their layout ids, in the order given: `--type <id>=<text>` sets a text field's text,
// `--click <id>` clicks a view; after each it prints the view-model properties that changed and
// what is shown.
using System;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var shown = Launcher.Launch(TimeSpan.FromSeconds(30));
            Console.WriteLine("Shown: " + shown);
            if (shown.ViewModel == null)
            {
                return 1;
            }
            try
            {
                for (var i = 0; i < args.Length; i += 2)
                {
                    var value = i + 1 < args.Length ? args[i + 1] : throw new ArgumentException(args[i] + " needs a value");
                    switch (args[i])
                    {
                        case "--type":
                            var equals = value.IndexOf('=');
                            Console.WriteLine(equals < 0 ? throw new ArgumentException("--type needs <id>=<text>") : Launcher.Type(value.Substring(0, equals), value.Substring(equals + 1)));
                            break;
                        case "--click":
                            Console.WriteLine(Launcher.Click(value));
                            break;
                        default:
                            throw new ArgumentException("Unknown option " + args[i]);
                    }
                    Console.WriteLine("Shown: " + Launcher.Current());
                }
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                return 2;
            }
            return 0;
        }
    }
}
