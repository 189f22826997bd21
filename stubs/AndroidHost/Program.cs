// The start command: runs the app headless from its launcher activity to its first screen and
// prints what is shown. Then, as a user would, it can type into and click the shown screen's views,
// named by their layout ids, in the order given: `--type <id>=<text>` sets a text field's text,
// `--click <id>` clicks a view, `--click-item <list id>=<position>` taps a list's row; after each
// it prints the view-model properties that changed, what is shown and the shown lists' rows.
using System;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var shown = Launcher.Launch(TimeSpan.FromSeconds(30));
            Console.WriteLine("Shown: " + shown + Launcher.Rows());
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
                        case "--click-item":
                            var at = value.IndexOf('=');
                            Console.WriteLine(at < 0 || !int.TryParse(value.Substring(at + 1), out var position) ? throw new ArgumentException("--click-item needs <list id>=<position>") : Launcher.ClickItem(value.Substring(0, at), position));
                            break;
                        default:
                            throw new ArgumentException("Unknown option " + args[i]);
                    }
                    Console.WriteLine("Shown: " + Launcher.Current() + Launcher.Rows());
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
