// Stands in for MvvmCross 6.4: MvvmCross.Navigation.EventArguments.MvxNavigateEventArgs (namespace MvvmCross.Navigation.EventArguments).
using System;
using System.ComponentModel;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation.EventArguments
{
    /// <summary>
    /// Raised before and after a navigation or a close; setting Cancel before stops it.
    /// </summary>
    public class MvxNavigateEventArgs : CancelEventArgs
    {
        public MvxNavigateEventArgs(IMvxViewModel viewModel, NavigationMode mode)
        {
            ViewModel = viewModel;
            Mode = mode;
        }

        public NavigationMode Mode { get; set; }

        public IMvxViewModel ViewModel { get; set; }
    }
}
