// Stands in for the Android system's launcher: it reads the app's launcher activity from its
// [Activity(MainLauncher = true)] attribute (what the manifest says on a device), starts it with the
// MAIN/LAUNCHER intent and waits until the app has shown its first screen. Everything after that
// is the app's own code on the Android and MvvmCross stand-ins.
using System;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using AndroidX.Fragment.App;
using Fragment = AndroidX.Fragment.App.Fragment;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace AndroidHost
{
    public static class Launcher
    {
        /// <summary>What the screen shows: the top activity, its visible fragment and their view model.</summary>
        public sealed class Shown
        {
            public Activity Activity;
            public Fragment Fragment;
            public IMvxViewModel ViewModel;

            public override string ToString()
            {
                return $"activity {Activity?.GetType().Name ?? "none"}, fragment {Fragment?.GetType().Name ?? "none"}, view model {ViewModel?.GetType().Name ?? "none"}";
            }
        }

        /// <summary>The activity the app's manifest names as its launcher.</summary>
        public static Type FindLauncherActivity()
        {
            return typeof(Obnevio.Mobile.Droid.Setup).Assembly.GetTypes()
                .Single(t => typeof(Activity).IsAssignableFrom(t)
                    && t.GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().Any(a => a.MainLauncher));
        }

        /// <summary>Starts the launcher activity and waits (at most the timeout) until a view model is shown.</summary>
        public static Shown Launch(TimeSpan timeout)
        {
            var intent = new Intent(Application.Context, FindLauncherActivity());
            intent.SetAction(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryLauncher);
            intent.AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);

            var deadline = DateTime.UtcNow + timeout;
            Shown shown;
            while ((shown = Current()).ViewModel == null && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(50);
            }
            return shown;
        }

        /// <summary>The top activity and the last visible fragment it holds, with the view model on screen.</summary>
        public static Shown Current()
        {
            var shown = new Shown();
            if (!Mvx.IoCProvider.TryResolve<IMvxAndroidCurrentTopActivity>(out var top) || top.Activity == null)
            {
                return shown;
            }
            shown.Activity = top.Activity;
            if (shown.Activity is FragmentActivity fragmentActivity)
            {
                shown.Fragment = fragmentActivity.SupportFragmentManager.Fragments.LastOrDefault(f => f.IsVisible);
            }
            shown.ViewModel = (shown.Fragment as IMvxView)?.ViewModel ?? (shown.Activity as IMvxView)?.ViewModel;
            return shown;
        }
    }
}
