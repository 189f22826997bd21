// The start command: runs the app headless from its launcher activity to its first screen and
// prints what is shown. Then, as a user would, it can act on the shown views (the top dialog's
// first, then the fragment's, then the activity's and its menus'), each named by its layout id,
// else the text it shows, else its content description, in the order given: `--type <view>=<text>`
// sets a text field's text, `--click <view>` clicks a view, `--click-item <list>=<position or
// text>` taps a list's row, `--long-click-item <list>=<position or text>` long-presses it,
// `--scroll <list>` scrolls a list to its end as a finger does,
// `--back` presses the back key, `--action <view>` presses the
// keyboard's action key (the field's search, go, done …) in a text field,
// `--widget <data>` taps the app's launcher shortcut of that data (add_camera, …),
// `--view <link or file>` and `--send <file>` open a link or a file in the app as another app does,
// `--push <key>=<value>` delivers a push with that data pair to the app's messaging service,
// `--open-notification` opens the newest notification of the status bar, `--web-type <input>=<text>`
// sets an input of the shown web view's page and `--web-submit` submits its form,
// `--touch-sensor enrolled|unknown` lays a finger on the fingerprint reader and
// `--draw <view>=x1,y1 x2,y2 …` draws one stroke on a view, `--click <map>@<lat>,<lng>` and
// `--long-click <map>@<lat>,<lng>` tap and long-press a shown map at a point; after each
// it prints the view-model properties that changed, what is shown, the shown dialog's texts, the
// shown maps' pins and circles and the shown lists' rows.
using System;
using System.Collections.Generic;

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
                    if (args[i] == "--open-notification" || args[i] == "--web-submit" || args[i] == "--back")
                    {
                        Console.WriteLine(args[i] == "--web-submit" ? Launcher.WebSubmit() : args[i] == "--back" ? Launcher.Back() : Launcher.OpenNotification());
                        Console.WriteLine("Shown: " + Launcher.Current() + Launcher.Rows());
                        i--;
                        continue;
                    }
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
                        case "--long-click":
                            Console.WriteLine(Launcher.LongClick(value));
                            break;
                        case "--click-item":
                            var at = value.IndexOf('=');
                            Console.WriteLine(at < 0 ? throw new ArgumentException("--click-item needs <list>=<position or text>") : Launcher.ClickItem(value.Substring(0, at), value.Substring(at + 1)));
                            break;
                        case "--scroll":
                            Console.WriteLine(Launcher.Scroll(value));
                            break;
                        case "--long-click-item":
                            var row = value.IndexOf('=');
                            Console.WriteLine(row < 0 ? throw new ArgumentException("--long-click-item needs <list>=<position or text>") : Launcher.LongClickItem(value.Substring(0, row), value.Substring(row + 1)));
                            break;
                        case "--action":
                            Console.WriteLine(Launcher.EditorAction(value));
                            break;
                        case "--web-type":
                            var set = value.IndexOf('=');
                            Console.WriteLine(set < 0 ? throw new ArgumentException("--web-type needs <input>=<text>") : Launcher.WebType(value.Substring(0, set), value.Substring(set + 1)));
                            break;
                        case "--web-file":
                            Console.WriteLine(Launcher.WebFile(value));
                            break;
                        case "--view":
                            Console.WriteLine(Launcher.View(value));
                            break;
                        case "--send":
                            Console.WriteLine(Launcher.Send(value));
                            break;
                        case "--widget":
                            Console.WriteLine(Launcher.Widget(value));
                            break;
                        case "--push":
                            var pair = value.IndexOf('=');
                            Console.WriteLine(pair < 0 ? throw new ArgumentException("--push needs <key>=<value>") : Launcher.Push(new Dictionary<string, string> { [value.Substring(0, pair)] = value.Substring(pair + 1) }));
                            break;
                        case "--touch-sensor":
                            Console.WriteLine(Launcher.TouchSensor(value));
                            break;
                        case "--draw":
                            var points = value.IndexOf('=');
                            Console.WriteLine(points < 0 ? throw new ArgumentException("--draw needs <view>=x1,y1 x2,y2 …") : Launcher.Draw(value.Substring(0, points), value.Substring(points + 1)));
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
