/*
 * Row view model for a library: it tracks one Library and re-raises all its properties when that
 * library refreshes. It shows the entity's name and opens the library through the open operation
 * with a navigation callback.
 */
using System;
using System.Windows.Input;

using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using MvvmCross.Commands;

namespace Obnevio.Mobile.Core.ViewModel.Listing.Entry
{
    public class LibraryListEntryViewModel : BaseEntryViewModel
    {
        private Library _library;
        public Library Library
        {
            get
            {
                return _library;
            }
            set
            {
                // Moves the Refreshed subscription from the old library to the new one, so only
                // the current library updates this row.
                if (_library != null)
                {
                    _library.Refreshed -= OnEntryRefreshed;
                }

                _library = value;
                if (_library != null)
                {
                    _library.Refreshed += OnEntryRefreshed;
                }

                RaisePropertyChanged(() => Library);
            }
        }

        public Context Context
        {
            get;
            set;
        }

        public override string Name
        {
            get
            {
                if (_library == null || _library.Entity == null)
                {
                    return "";
                }

                return _library.Entity.Name ?? "";
            }
        }

        public ICommand OpenLibraryCommand
        {
            get => new MvxCommand(OpenEntry);
        }

        private void OpenEntry()
        {
            if (IsLoading)
            {
                return;
            }

            OpenLibraryOperation.OpenLibrary(Library, Context, (Type type, ContentViewModelParameter o) =>
            {
                // Marks the navigation as a library stack before navigating to the type the
                // operation chose.
                o.StackType = ViewModelStackType.Library;
                NavigatePublicWithTypeCast<ContentViewModelParameter>(type, o, null);
            });
        }

        public override void Dispose()
        {
            // Drops the subscription so the library stops calling into a disposed row.
            base.Dispose();
            if (_library != null)
            {
                _library.Refreshed -= OnEntryRefreshed;
            }
        }
    }
}
