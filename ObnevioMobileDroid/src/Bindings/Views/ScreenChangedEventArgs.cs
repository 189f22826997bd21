using System;

#pragma warning disable 1591

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    /// <summary>
    /// Carried by ScreenChangedEventHandler: the screen (page) shown before and after the change.
    /// </summary>
    public class ScreenChangedEventArgs : EventArgs
    {
        public ScreenChangedEventArgs(int previousScreen, int currentScreen)
        {
            PreviousScreen = previousScreen;
            CurrentScreen = currentScreen;
        }

        public int PreviousScreen { get; private set; }

        public int CurrentScreen { get; private set; }
    }
}
