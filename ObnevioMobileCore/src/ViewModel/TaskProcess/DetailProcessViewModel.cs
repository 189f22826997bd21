/*
 * Shows the progress of background task processing. The constructor subscribes to the task
 * manager's ProcessingNumberChanged event. Each event sets Progress, which works out the
 * percentage against Max and raises notifications for the title, the listing and the percent text.
 * ProgressPercent can also be set directly, and then Progress is derived from Max. Dispose removes
 * the subscription; until it runs, the task manager holds a reference to this instance.
 * ShowDetails switches the toggle button's label, and HideCommand asks the task manager to hide
 * its dialog.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager;
using Obnevio.Mobile.Core.ViewModel;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System;
using System.ComponentModel;
using System.Windows.Input;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.TaskProcess
{
    public class DetailProcessViewModel : ContentViewModel
    {
        private int _progress;

        private int _max;

        private int _progressPercent;

        private string _title;

        private string _progressDetailText;

        private bool _showDetails = true;

        public DetailProcessViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            // The subscription is made here and removed only in Dispose, so every instance must be
            // disposed.
            Mvx.IoCProvider.Resolve<ITaskManager>().ProcessingNumberChanged += ProcessingNumberChanged;
        }

        public void Subscribe()
        {
        }

        /// <summary>
        /// Any property change it is wired to re-notifies Listing, so the bound list reads the
        /// manager's list again.
        /// </summary>
        public void PropertyChangedCall(object o, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(() => Listing);
        }

        public override void Dispose()
        {
            Mvx.IoCProvider.Resolve<ITaskManager>().ProcessingNumberChanged -= ProcessingNumberChanged;
            base.Dispose();
        }

        public string ButtonString
        {
            get
            {
                // The label names the action the button will take: hide while details are shown,
                // and detail otherwise.
                if (ShowDetails)
                {
                    return Obnevio.Mobile.Core.Resources.Strings.UI_HIDE;
                }
                else
                {
                    return Obnevio.Mobile.Core.Resources.Strings.UI_DETAIL;
                }
            }
        }

        public bool ShowDetails
        {
            get
            {
                return _showDetails;
            }
            set
            {
                _showDetails = value;
                RaisePropertyChanged(() => ShowDetails);
                RaisePropertyChanged(() => ButtonString);
            }
        }

        public ICommand ShowCommand
        {
            get
            {
                // A new command is created on each get; it flips ShowDetails, which also refreshes
                // ButtonString.
                return new MvxCommand(() =>
                {
                    ShowDetails = !ShowDetails;
                });
            }
        }

        public ICommand HideCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    Mvx.IoCProvider.Resolve<ITaskManager>().HideTaskDialog();
                });
            }
        }

        public System.Collections.Generic.List<OperationStatus> Listing
        {
            get
            {
                // This returns the task manager's own list, so the view sees its current contents
                // whenever Listing is re-notified.
                return Mvx.IoCProvider.Resolve<ITaskManager>().Listing;
            }
        }

        public void ProcessingNumberChanged(object o, EventArgs e)
        {
            // The args are cast to ProcessingNumberArgs. Any other EventArgs type throws
            // InvalidCastException here.
            Progress = ((ProcessingNumberArgs)e).ProcessingNumber;
        }

        public virtual int Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                // Setting an equal value returns before any notification.
                if (_progress == value)
                {
                    return;
                }

                _progress = value;
                // The float arithmetic keeps the fraction until the end. With Max 8 and value 3,
                // 100*3/8 = 37.5, which truncates to 37. A Max of 0 gives 0 instead of dividing by
                // zero.
                _progressPercent = Max > 0 ? (int)(100f * value / Max) : 0;
                RaisePropertyChanged(() => Title);
                RaisePropertyChanged(() => Listing);
                RaisePropertyChanged(() => Progress);
                RaisePropertyChanged(() => ProgressPercent);
                RaisePropertyChanged(() => ProgressPercentText);
            }
        }

        public virtual int Max
        {
            get
            {
                return _max;
            }
            set
            {
                if (_max == value)
                {
                    return;
                }

                // Changing Max does not recompute _progressPercent; the percentage catches up on
                // the next Progress change.
                _max = value;
                RaisePropertyChanged(() => Max);
            }
        }

        public virtual int ProgressPercent
        {
            get
            {
                return _progressPercent;
            }
            set
            {
                // Values outside 0 to 100 are dropped silently, as are equal values.
                if (_progressPercent == value || value < 0 || value > 100)
                {
                    return;
                }

                _progressPercent = value;
                // The back-conversion truncates as well. 37% of Max 8 is 2.96, which becomes 2, so
                // a round trip from Progress 3 does not restore 3.
                _progress = (int)(_progressPercent / 100f * Max);
                RaisePropertyChanged(() => Title);
                RaisePropertyChanged(() => Listing);
                RaisePropertyChanged(() => Progress);
                RaisePropertyChanged(() => ProgressPercent);
                RaisePropertyChanged(() => ProgressPercentText);
            }
        }

        public string ProgressPercentText
        {
            get
            {
                return ProgressPercent.ToString() + "%";
            }
        }

        public string Title
        {
            get
            {
                // The title is rebuilt on each read from the current percent text; _title only
                // keeps the last result.
                _title = Obnevio.Mobile.Core.Resources.Strings.UI_ITEM_IN_PROCESS + ProgressPercentText;
                return _title;
            }
        }

        public virtual string ProgressDetailText
        {
            get
            {
                return _progressDetailText;
            }
            set
            {
                _progressDetailText = value;
                RaisePropertyChanged(() => ProgressDetailText);
            }
        }

        public override void OldInit(ContentViewModelParameter param)
        {
            base.OldInit(param);
        }

        protected override void ActionBeforeBack()
        {
            // The percentage is reset before going back, which also sets Progress to 0. If it is
            // already 0, the early return skips the notifications.
            ProgressPercent = 0;
            base.ActionBeforeBack();
        }
    }
}
