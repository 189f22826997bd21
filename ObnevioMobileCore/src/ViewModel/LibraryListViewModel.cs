/*
 * Presents the user's libraries as a list of entry view models built from the shared library list,
 * and offers create, rename and remove actions based on user settings. MvvmCross calls Prepare to
 * store the navigation parameter, then Initialize runs OldInit, which subscribes to the list's
 * Refreshed event and builds the entries. Every refresh rebuilds the whole entry list, and the
 * previous entries are unhooked and disposed first. A tap runs the entry's open command, and a
 * long press opens a menu dialog with the allowed actions. Dispose detaches from the list and
 * disposes the current entries.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing.Entry;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel
{
	public class LibraryListViewModel : BaseListingViewModel<LibraryListEntryViewModel, LibraryList, Library>, IMvxViewModel<ContentViewModelParameter>
	{
		/// <summary>
		/// Holds the parameter from Prepare until Initialize passes it to OldInit.
		/// </summary>
		private	ContentViewModelParameter _parameter;

		public LibraryListViewModel()
		{
			IsLibraryHighlighted = true;
			LibraryListTitle = Strings.UI_LIBRARY_LIST_TITLE;
		}

		public string LibraryListTitle { get; private set; }

		public ICommand CreateCommand
        {
			get { return new MvxCommand(CreateNewLibrary); }
		}

		public bool CanAddLibrary
		{
			get
			{
				// The settings manager is resolved on every read, so the value follows the current
				// settings rather than a cached one.
				return  !Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsReadOnly;
			}
		}

		public bool CanRenameLibrary
		{
			get
			{
				// Rename needs both the addon feature and a writable account, so a read-only
				// account with the feature still gets false.
				return Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasRenameLibraryFeature && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsReadOnly;
			}
		}

		public bool CanRemoveLibrary
		{
			get
			{
				return !Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsReadOnly;
			}
		}

		public bool HasMenu
		{
			get
			{
				// Creating a library is left out because the menu only holds the per-library
				// actions shown on a long press.
				return CanRemoveLibrary || CanRenameLibrary;
			}
		}

		public void Prepare(ContentViewModelParameter parameter)
		{
			_parameter = parameter;
		}

		public override async Task Initialize()
		{
			await base.Initialize();
			OldInit(_parameter);
		}

		public override void OldInit(ContentViewModelParameter p)
		{
			base.OldInit(p);

			// The handler is detached from any earlier listing so that calling OldInit again does
			// not leave duplicate handlers, which would rebuild the entries twice per refresh.
			if (InternalListing != null)
			{
				InternalListing.Refreshed -= ListingRefreshed;
			}

			InternalListing = Mvx.IoCProvider.Resolve<ILibraryListManager>().GetLibraryList();
			InternalListing.Refreshed += ListingRefreshed;
			SyncListing();
		}

		protected override void EntryClick(LibraryListEntryViewModel entry)
		{
			entry.OpenLibraryCommand.Execute(null);
		}

		/// <summary>
		/// This only asks the manager to reload, and the entries are rebuilt later when the listing
		/// raises Refreshed. The state flags are raised now so the view can show that loading has
		/// started.
		/// </summary>
		protected override void Refresh()
		{
			Mvx.IoCProvider.Resolve<ILibraryListManager>().RefreshLibraryList();
			RaisePropertyChanged(() => Initialized);
			RaisePropertyChanged(() => IsLoading);
			RaisePropertyChanged(() => IsEmpty);
			RaisePropertyChanged(() => InitializedAndEmpty);
		}

		public override string EmptyString
		{
			get
			{
				return Strings.UI_EMPTY_LIBRARY_LIST;
			}
		}

		protected void CreateNewLibrary()
		{
			CreateLibraryOperation.CreateLibrary();
		}

		private void ListingRefreshed(object sender, EventArgs args)
		{
			SyncListing();
		}

		private void SyncListing()
		{
			// The state flags are raised before the initialized check so the view also updates
			// when the listing is cleared.
			RaisePropertyChanged(() => Initialized);
			RaisePropertyChanged(() => IsLoading);
			RaisePropertyChanged(() => IsEmpty);
			RaisePropertyChanged(() => InitializedAndEmpty);

			if (!InternalListing.Initialized)
			{
				// Before the listing has loaded, Listing is null rather than an empty list.
				Listing = null;
				return;
			}

			// Every entry built in this pass gets this same context object, which carries the
			// highlighted group and child ids.
			var context = Context.DefaultContext;
			context.HighlightGroupId = HighlightedGroupId;
			context.HighlightChildId = HighlightedChildId;

			var newList = new List<LibraryListEntryViewModel>();
			for (var i = 0; i < InternalListing.TotalRows; i++)
			{
				var vm = new LibraryListEntryViewModel
				{
					Library = InternalListing[i],
					Context = context
				};

				vm.EntryLongClicked += VmOnEntryLongClicked;
				vm.EntryClicked += VmOnEntryClicked;

				newList.Add(vm);
			}

			// The old entries are unhooked and disposed only after the new list is complete, and
			// then they are replaced.
			DisposeListing();
			Listing = newList;
			RaisePropertyChanged(() => Listing);
		}

		private void VmOnEntryClicked(object sender, EventArgs eventArgs)
		{
			// The entry is passed as the sender, so the inherited command receives the entry that
			// was clicked.
			EntryClickCommand.Execute(sender);
		}

		private void VmOnEntryLongClicked(object sender, EventArgs eventArgs)
		{
			EntryLongClickCommand.Execute(sender);
		}


		public override void Dispose()
		{
			base.Dispose();
			if (InternalListing != null)
			{
				InternalListing.Refreshed -= ListingRefreshed;
			}
			DisposeListing();
		}

		private void DisposeListing()
		{
			if (Listing == null)
			{
				return;
			}

			foreach (var entry in Listing)
			{
				entry.EntryClicked -= VmOnEntryClicked;
				entry.EntryLongClicked -= VmOnEntryLongClicked;
				entry.Dispose();
			}
		}

		protected override void EntryLongClick(LibraryListEntryViewModel entry)
		{
			var listItems = new List<MenuListPickerDialogItem>();

			if (CanRenameLibrary)
			{
                listItems.Add(new MenuListPickerDialogItem
                {
                    ItemText = Strings.UI_RENAME_LIBRARY,
                    ItemCommand = new MvxCommand(() => { Rename(entry); }),
                });
			}

			if (CanRemoveLibrary)
			{
                listItems.Add(new MenuListPickerDialogItem
                {
                    ItemText = Strings.UI_REMOVE_LIBRARY,
                    ItemCommand = new MvxCommand(() => { Remove(entry); })
                });
			}

			// When neither action is allowed, for example a read-only account without the rename
			// feature, no dialog is shown.
			if (listItems.Count == 0)
			{
				return;
			}

			DialogViewPresenter.ShowDialog(new MenuListPickerDialogViewModel { Title = entry.Name, Items = listItems }, (ListPickerDialogResult<MenuListPickerDialogItem> result) =>
            {
                // A null or canceled result does nothing, and otherwise the chosen item's command
                // runs Rename or Remove for this entry.
                if (result != null && !result.IsCanceled)
                {
                    result.SelectedItem.ItemCommand.Execute(null);
                }
            });
		}

		private void Rename(LibraryListEntryViewModel entry)
		{
			RenameLibraryOperation.RenameLibrary(entry.Library);
		}

		private void Remove(LibraryListEntryViewModel entry)
		{
			RemoveLibraryOperation.RemoveLibrary(entry.Library);
		}

		protected override void ShowLibrary(MenuItemPosition position)
		{
			base.ShowLibrary(position);

			// The libraries are reloaded after the base handling has run.
			Refresh();
		}
	}
}
