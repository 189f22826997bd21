/*
 * Turns raw Android orientation sensor angles into one of four right-angle steps and raises an
 * event only when the step changes. The nested listener does the bucketing and the filtering of
 * repeats. The outer class creates that listener against the current top activity, forwards its
 * event, and passes Enable and Disable straight through, so no events arrive until Enable is
 * called.
 */
using System;
using Android.Content;
using Android.Hardware;
using Android.Runtime;
using Android.Views;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Platforms.Android;

namespace Obnevio.Mobile.Droid.Util
{
    public class OrientationUtil : IOrientationUtil
    {
        private readonly OrientationListener _orientationListener;

        public OrientationUtil()
        {
            // Falls back to the application context when there is no activity on top.
            _orientationListener = new OrientationListener(Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity ?? Android.App.Application.Context);
            _orientationListener.OrientationChange += OnOrientationChange;
        }

        public event Action<int> OrientationChange;

        public bool CanDetectOrientation()
        {
            return _orientationListener.CanDetectOrientation();
        }

        public void Disable()
        {
            _orientationListener.Disable();
        }

        public void Enable()
        {
            _orientationListener.Enable();
        }

        private void OnOrientationChange(int orientation)
        {
            OrientationChange?.Invoke(orientation);
        }

        private class OrientationListener : OrientationEventListener
        {
            public OrientationListener(Context context, [GeneratedEnum] SensorDelay rate = SensorDelay.Ui) : base(context, rate)
            {
            }

            public event Action<int> OrientationChange;

            /// <summary>
            /// Starts at 0, so a first reading in the 315 to 44 range raises no event.
            /// </summary>
            private int _lastDegrees = 0;

            public override void OnOrientationChanged(int orientation)
            {
                int currentDegree;
                // The buckets are centered on each right angle: 44 maps to 0, 45 maps to 90 and
                // 300 maps to 270; a reading of -1 also passes the < 45 test and maps to 0.
                if (orientation >= 315 || orientation < 45)
                {
                    currentDegree = 0;
                }
                else if (orientation >= 45 && orientation < 135)
                {
                    currentDegree = 90;
                }
                else if (orientation >= 135 && orientation < 225)
                {
                    currentDegree = 180;
                }
                else
                {
                    currentDegree = 270;
                }

                // The event is raised only when the bucket changes, so small movements within one
                // range are never reported.
                if (_lastDegrees != currentDegree)
                {
                    _lastDegrees = currentDegree;
                    OnOrientationChange(currentDegree);
                }
            }

            private void OnOrientationChange(int orientation)
            {
                OrientationChange?.Invoke(orientation);
            }
        }
    }
}
