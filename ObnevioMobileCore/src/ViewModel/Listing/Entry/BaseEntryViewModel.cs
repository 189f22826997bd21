/*
 * Base view model for one row of a list. It exposes a display name, and click and long-click
 * commands that raise events to whoever subscribes. It also has checkbox selection that calls back
 * into owner-supplied actions, and a selected flag. Subclasses attach OnEntryRefreshed to their
 * model's refresh event, so a model change re-raises every bound property.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.ViewModel.Listing.Entry
{
    public abstract class BaseEntryViewModel : BaseViewModel
    {
        public virtual string Name
        {
            get;
            set;
        }

        public event EventHandler EntryClicked;

        public event EventHandler EntryLongClicked;

        public bool ShouldShowCheckBox
        {
            get;
            set;
        }

        private bool _isCheckBoxSelected;
        public bool IsCheckBoxSelected
        {
            get { return _isCheckBoxSelected; }
            // Every assignment raises the change and then calls exactly one of the two actions,
            // even when the value did not change: true calls SelectCheckBoxAction and false calls
            // DeSelectCheckBoxAction.
            set
            {
                _isCheckBoxSelected = value;
                RaisePropertyChanged(() => IsCheckBoxSelected);
                if (value)
                {
                    SelectCheckBoxAction?.Invoke(this);
                }

                if (!value)
                {
                    DeSelectCheckBoxAction?.Invoke(this);
                }
            }
        }

        public Action<BaseEntryViewModel> SelectCheckBoxAction{ get; set; }

        public Action<BaseEntryViewModel> DeSelectCheckBoxAction{ get; set; }

        /// <summary>
        /// Unlike the IsCheckBoxSelected setter, these commands only call the action and leave
        /// IsCheckBoxSelected as it is.
        /// </summary>
        public ICommand SelectCheckBoxCommand
        {
            get => new MvxCommand(() =>
            {
                   SelectCheckBoxAction?.Invoke(this);
            });
        }

        public ICommand DeSelectCheckBoxCommand
        {
            get => new MvxCommand(() =>
            {
                DeSelectCheckBoxAction?.Invoke(this);
            });
        }

        /// <summary>
        /// Handles the model's Refreshed events; raising all properties makes bindings read every
        /// derived getter again.
        /// </summary>
        protected virtual void OnEntryRefreshed(object sender, EventArgs e)
        {
            RaiseAllPropertiesChanged();
        }

        public virtual ICommand EntryClickCommand
        {
            // Invoking the events does nothing if nothing has subscribed to them.
            get => new MvxCommand(() => EntryClicked?.Invoke(this, EventArgs.Empty));
        }

        public virtual ICommand EntryLongClickCommand
        {
            get => new MvxCommand(() => EntryLongClicked?.Invoke(this, EventArgs.Empty));
        }

        private bool _isLoading;
        public virtual bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; }
        }

        /// <summary>
        /// Read from the same field as IsLoading, so it is always its inverse.
        /// </summary>
        public virtual bool IsEntryReady
        {
            get { return !_isLoading; }
        }

        private bool _isSelected;
        public virtual bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Assigning the current value returns early and raises no notification.
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }
    }
}
