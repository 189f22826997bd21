// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.MvxAndroidLifetimeMonitor (namespace MvvmCross.Platforms.Android).
using System.Collections.Generic;
using Android.App;
using Android.OS;
using MvvmCross.Core;

namespace MvvmCross.Platforms.Android
{
    /// <summary>
    /// Follows the framework's activities: the top activity is the one created or resumed last
    /// that is still alive. Launching is reported with the first activity, Deactivated when the
    /// last started one stops, ActivatedFromMemory when one starts again, Closing when the last
    /// one is destroyed.
    /// </summary>
    public class MvxAndroidLifetimeMonitor : MvxLifetimeMonitor, IMvxAndroidActivityLifetimeListener, IMvxAndroidCurrentTopActivity
    {
        private readonly List<Activity> _activities = new List<Activity>();
        private int _createdActivityCount;
        private int _startedActivityCount;
        private bool _wasInBackground;

        public Activity Activity
        {
            get
            {
                lock (_activities)
                {
                    for (var i = _activities.Count - 1; i >= 0; i--)
                    {
                        if (!_activities[i].IsFinishing && !_activities[i].IsDestroyed)
                        {
                            return _activities[i];
                        }
                    }
                    return _activities.Count > 0 ? _activities[_activities.Count - 1] : null;
                }
            }
        }

        private void MoveToTop(Activity activity)
        {
            lock (_activities)
            {
                _activities.Remove(activity);
                _activities.Add(activity);
            }
        }

        public virtual void OnCreate(Activity activity, Bundle bundle)
        {
            MoveToTop(activity);
            if (++_createdActivityCount == 1)
            {
                FireLifetimeChanged(MvxLifetimeEvent.Launching);
            }
        }

        public virtual void OnStart(Activity activity)
        {
            if (++_startedActivityCount == 1 && _wasInBackground)
            {
                _wasInBackground = false;
                FireLifetimeChanged(MvxLifetimeEvent.ActivatedFromMemory);
            }
        }

        public virtual void OnRestart(Activity activity)
        {
        }

        public virtual void OnResume(Activity activity)
        {
            MoveToTop(activity);
        }

        public virtual void OnPause(Activity activity)
        {
        }

        public virtual void OnStop(Activity activity)
        {
            if (--_startedActivityCount == 0)
            {
                _wasInBackground = true;
                FireLifetimeChanged(MvxLifetimeEvent.Deactivated);
            }
        }

        public virtual void OnDestroy(Activity activity)
        {
            lock (_activities)
            {
                _activities.Remove(activity);
            }
            if (--_createdActivityCount == 0)
            {
                FireLifetimeChanged(MvxLifetimeEvent.Closing);
            }
        }

        public virtual void OnViewNewIntent(Activity activity)
        {
            MoveToTop(activity);
        }
    }
}
