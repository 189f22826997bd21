/*
 * Wraps one business-layer entry as a list row, whose getters read name, icons, lock and checkout
 * flags and progress values from the wrapped entry. A refresh of that entry re-raises all
 * properties through the base handler. Opening a row looks the entry up again by ID and hands it
 * to the open operation with a navigation callback. The Entry setter and Dispose keep the
 * Refreshed subscription limited to the current entry.
 */
using System;
using System.Windows.Input;

using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Operation;
using MvvmCross;
using MvvmCross.Commands;

namespace Obnevio.Mobile.Core.ViewModel.Listing.Entry
{
    public class EntryViewModel : BaseEntryViewModel
    {
        public Context Context
        {
            get;
            set;
        }

        public bool ShouldHighlight
        {
            get => _shouldHighlight;
            set
            {
                _shouldHighlight = value;
                RaisePropertyChanged(() => ShouldHighlight);
            }
        }

        private bool _shouldHighlight;

        public bool IsShortcut
        {
            // False without an entity; otherwise it is the entity's shortcut flag, except that in
            // demo mode an entry whose ID is in ExceptionEntryIds is not shown as a shortcut. For
            // example, IsShortcut true with demo mode on and the ID listed gives false.
            get { return _entry != null && _entry.Entity != null && _entry.Entity.IsShortcut && (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsDemoMode || !Mvx.IoCProvider.Resolve<IEntryManager>().ExceptionEntryIds.Contains(_entry.Entity.EntryID)); }
        }

        public bool IsLocked
        {
            get { return _entry != null && _entry.Entity != null && _entry.Entity.IsLocked; }
        }

        public bool IsCheckedOut
        {
            get { return _entry != null && _entry.Entity != null && _entry.Entity.IsCheckedOut; }
        }

        public bool IsCheckedOut_Owner
        {
            get { return _entry != null && _entry.Entity != null && _entry.Entity.IsCheckedOut_Owner; }
        }

        public bool IsCheckedOut_NotOwner
        {
            get { return _entry != null && _entry.Entity != null && _entry.Entity.IsCheckedOut_NotOwner; }
        }

        public override string Name
        {
            get
            {
                // A missing entry or entity gives an empty name rather than null, and so does a
                // null entity name.
                if (_entry == null || _entry.Entity == null)
                {
                    return "";
                }

                return _entry.Entity.Name ?? "";
            }
        }

        public String SmallIconImage
        {
            get
            {
                // Both icon getters fall back to folder.png when there is no entity or the entry
                // gives no icon.
                if (_entry == null || _entry.Entity == null)
                {
                    return "folder.png";
                }

                return _entry.SmallIconImage ?? "folder.png";
            }
        }

        public String LargeIconImage
        {
            get
            {
                if (_entry == null || _entry.Entity == null)
                {
                    return "folder.png";
                }

                return _entry.LargeIconImage ?? "folder.png";
            }
        }

        private Model.BusinessLayer.Entry _entry;

        public Model.BusinessLayer.Entry Entry
        {
            get
            {
                return _entry;
            }
            set
            {
                // Detaching from the previous entry before attaching to the new one means only the
                // current entry's refreshes reach this row, and the old entry keeps no handler
                // pointing here.
                if (_entry != null)
                {
                    _entry.Refreshed -= OnEntryRefreshed;
                }

                _entry = value;
                if (_entry != null)
                {
                    _entry.Refreshed += OnEntryRefreshed;
                }

                RaisePropertyChanged(() => Entry);
            }
        }

        public ICommand OpenEntryCommand
        {
            get => new MvxCommand(OpenEntry);
        }

        private void OpenEntry()
        {
            // Taps while loading are ignored.
            if (IsLoading)
            {
                return;
            }

            // The entry is fetched again from IEntryManager by its ID instead of passing the held
            // instance; the callback turns the view model type and parameter chosen by the
            // operation into a navigation.
            OpenEntryOperation.OpenEntry(Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(Entry.Entity.EntryID, null), Context, false, (Type type, ContentViewModelParameter o) =>
            {
                NavigatePublicWithTypeCast<ContentViewModelParameter>(type, o, null);
            }, true, true, false, 0, 0, false);
        }

        public ICommand ToggleSelectionCommand
        {
            get => new MvxCommand(() =>
            {
                // Goes through the IsSelected setter, so each toggle raises the change once.
                IsSelected = !IsSelected;
            });
        }

        public override void Dispose()
        {
            // Unsubscribes after base disposal so a later refresh of the entry no longer calls
            // into this row.
            base.Dispose();
            if (_entry != null)
            {
                _entry.Refreshed -= OnEntryRefreshed;
            }
        }

        private void UploadInfoUpdated()
        {
            RaisePropertyChanged(() => IsCompleted);
            RaisePropertyChanged(() => IsPaused);
            RaisePropertyChanged(() => Percentage);
            RaisePropertyChanged(() => PercentageString);
            RaisePropertyChanged(() => CompleteString);
        }

        public bool IsCompleted
        {
            get
            {
                return _entry.IsCompleted;
            }
        }

        public bool IsPaused
        {
            get
            {
                return _entry.IsPaused;
            }
        }

        public float Percentage
        {
            get
            {
                return _entry.Percentage;
            }
        }

        public string PercentageString
        {
            get
            {
                return _entry.PercentageString;
            }
        }

        public string CompleteString
        {
            get
            {
                return _entry.CompleteString;
            }
        }

        public bool IsHTMLSupported
        {
            get { return _entry.IsHTMLSupported; }
        }

        public string FirstHit
        {
            get { return _entry.FirstHit; }
        }

        public string HitCountString
        {
            get { return _entry.HitCountString; }
        }
    }
}
