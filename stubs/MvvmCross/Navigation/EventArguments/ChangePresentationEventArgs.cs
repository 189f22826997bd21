// Stands in for MvvmCross 6.4: MvvmCross.Navigation.EventArguments.ChangePresentationEventArgs (namespace MvvmCross.Navigation.EventArguments).
using System;
using MvvmCross.Presenters.Hints;

namespace MvvmCross.Navigation.EventArguments
{
    public class ChangePresentationEventArgs : EventArgs
    {
        public ChangePresentationEventArgs(MvxPresentationHint hint)
        {
            Hint = hint;
        }

        public MvxPresentationHint Hint { get; set; }

        public bool? Result { get; set; }
    }
}
