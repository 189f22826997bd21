/*
 * Runs an Android folder-listing screen bound to its view model, wires its header and sort
 * buttons, and imports files or audio picked in other apps into the current folder.
 * OnActivityCreated looks up the layout's views and attaches handlers. The add-document and
 * add-audio items start chooser activities under request codes that OnActivityResult later
 * matches. OnActivityResult picks a parent folder id, works out a MIME type for the returned URI
 * or URIs, and queues import contexts through UrlViewModel. The dropdown menu and its overlay
 * share visibility state, which the add button, the overlay click, the menu items and back
 * handling change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.OS.Storage;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Com.Lormevik.Pdf;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using MvvmCross;
using MvvmCross.Plugin.File;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Droid.Util;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross.Platforms.Android;
using Obnevio.Mobile.Core;
using Android.Views.InputMethods;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Obnevio.Mobile.Droid.View.Widget;

namespace Obnevio.Mobile.Droid.View.Listing
{
	public class FolderListingView : EntryListingView<FolderListingViewModel, FolderListing>, Android.Views.View.IOnClickListener
	{
		private Android.Widget.Button _addEdocButton;
		private Android.Widget.Button _addAudioButton;

		private ImageButton _moreButton;
		private ImageButton _refreshButton;
		private ImageButton _addButton;

		private LinearLayout _dropdownMenu;
		private RelativeLayout _dropdownMenuOverlay;
		private Intent _fileChooserIntent;

		/// <summary>
		/// Request codes passed to StartActivityForResult. OnActivityResult handles both alike,
		/// except that AudioChooserCode sets IsAudio on a single-URI import.
		/// </summary>
		private const int FileChooserCode = 0;
		private const int AudioChooserCode = 1;

		public override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// Runs before the null-view-model return, so the PDF library is initialised with the
			// current top activity on every creation.
			Com.Lormevik.Pdf.Global.Init(MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity);

			if (ViewModel == null)
			{
				return;
			}
			// Check to see if we should logout (when no network, ws unavailable)
			if (!ViewModel.ShouldLogOutImmediately)
			{
				return;
			}
			// back if we shouldn't be seeing the form
			ViewModel.ShouldLogOutImmediately = false;
			// OverridePendingTransition is called after Finish so that it sets the animation of
			// this exit.
			Activity.Finish();
			Activity.OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
		}


		public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			var view = this.BindingInflate(Resource.Layout.folder_listing_layout, null);
			// Sorting is reapplied each time the view is inflated, before the view is returned to
			// the host.
			ViewModel.ApplySortingtoAll();
			return view;
		}

		protected override void UpdateListing()
		{
			base.UpdateListing();
			// The group adapter may not exist yet when the listing updates, so the refresh is
			// skipped until it does.
			if (_groupListView?.GroupAdapter != null)
			{
				_groupListView?.GroupAdapter.NotifyDataSetChanged();
			}
		}

		/// <summary>
		/// Show sort options menu
		/// </summary>
		void ShowSortOption(object sender, EventArgs e)
		{
			ViewModel.ShowSortOptionsCommand.Execute(null);
		}

		/// <summary>
		/// Change direction of sorting
		/// </summary>
		void ChangeDirection(object sender, EventArgs e)
		{
			ViewModel.ChangeDirection();
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);
			Button sortByTextButton;
			//---- searching and sorting ----
			if (!this.ViewModel.CanShow)
			{
				// When sorting is not allowed, the whole sort bar is hidden and none of the sort
				// handlers below are attached.
				View.FindViewById<RelativeLayout>(Resource.Id.relativeLayout2).Visibility = ViewStates.Gone;
			}
			else
			{
				View.FindViewById<TextView>(Resource.Id.textView2);
				sortByTextButton = View.FindViewById<Button>(Resource.Id.listSortBtn);
				var sortByDirectionImgButton = View.FindViewById<ImageButton>(Resource.Id.sortbtn_direction);
				var sortByDirectionButton = View.FindViewById<ImageButton>(Resource.Id.sortbtn_directionimage);

				// Removing the handler before adding it keeps a single subscription if
				// OnActivityCreated runs again for the same view objects.
				sortByDirectionImgButton.Click -= ChangeDirection;
				sortByDirectionImgButton.Click += ChangeDirection;

				sortByDirectionButton.Click -= ChangeDirection;
				sortByDirectionButton.Click += ChangeDirection;

				sortByTextButton.Click -= ShowSortOption;
				sortByTextButton.Click += ShowSortOption;
			}

			// The file intent is built once and reused. It asks for openable content of any type
			// and allows multiple selection, so results can come back as ClipData rather than a
			// single Data URI.
			if (_fileChooserIntent == null)
			{
				_fileChooserIntent = new Intent(Intent.ActionGetContent);
				_fileChooserIntent.SetType("*/*");
				_fileChooserIntent.PutExtra(Intent.ExtraAllowMultiple, true);
				_fileChooserIntent.AddCategory(Intent.CategoryOpenable);
			}

			var backButton = View.FindViewById<ImageButton>(Resource.Id.backImageButton);
			if (backButton != null)
			{
				// Toggles the owner's side menu rather than navigating back.
				backButton.Click += (s, e) => MenuOwner.ToggleMenu();
			}

			var sidemenuBtn = this.View.FindViewById<TextView>(Resource.Id.sidemenu_btn);
			if (sidemenuBtn != null)
			{
				sidemenuBtn.Click += (sender, args) => MenuOwner.ToggleMenu();
			}


			_refreshButton = View.FindViewById<ImageButton>(Resource.Id.refreshImageButton);
			_refreshButton.Click += (s, e) => ViewModel.RefreshCommand.Execute(null);

			var searchButton = View.FindViewById<ImageButton>(Resource.Id.searchImageButton);
			_moreButton = View.FindViewById<ImageButton>(Resource.Id.moreImageButton);





			var dropDownButton = View.FindViewById<Button>(Resource.Id.imgDropDownBtn);
			dropDownButton.Click += (sender, args) => ToggleDropdownMenu();
			_addEdocButton = View.FindViewById<Button>(Resource.Id.imgAddToRepo);
			_addEdocButton.Click += (sender, args) =>
			{

				try
				{
					var chooserIntent = Intent.CreateChooser(_fileChooserIntent, ViewModel.NewEdocTitle);

					// Cloud receivers are added only for sources the view model enables. Each
					// carries the current folder's EntryID under the parent-folder extra and
					// appears as an initial entry in the chooser.
					var intentList = new List<IParcelable>();
					if (ViewModel.CanImportFromOneDrive)
					{
						Intent receiverIntent = new Intent(Context, typeof(OneDriveReceiver));
						receiverIntent.PutExtra("android.intent.extra.PARENT_FOLDER_ID", ViewModel.Entry.Entity.EntryID);
						intentList.Add(receiverIntent);
					}

					if (ViewModel.CanImportFromOneDriveBusiness)
					{
						Intent receiverIntent = new Intent(Context, typeof(OneDriveBusinessReceiver));
						receiverIntent.PutExtra("android.intent.extra.PARENT_FOLDER_ID", ViewModel.Entry.Entity.EntryID);
						intentList.Add(receiverIntent);
					}

					if (ViewModel.CanImportFromGoogleDrive)
					{
						Intent receiverIntent = new Intent(Context, typeof(GoogleDriveReceiver));
						receiverIntent.PutExtra("android.intent.extra.PARENT_FOLDER_ID", ViewModel.Entry.Entity.EntryID);
						intentList.Add(receiverIntent);
					}

					if (intentList.Count > 0)
					{
						chooserIntent.PutExtra(Intent.ExtraInitialIntents, intentList.ToArray());
					}

					// The picked content comes back to OnActivityResult under FileChooserCode.
					StartActivityForResult(chooserIntent, FileChooserCode);
				}
				catch (Exception e)
				{
					Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(e.Message);
				}
				finally
				{
					// Runs whether or not the chooser launched, so the menu overlay is always
					// toggled after a tap.
					ToggleDropdownMenu();
				}
			};
			_addAudioButton = View.FindViewById<Button>(Resource.Id.imgAddAudio);
			_addAudioButton.Click += (sender, args) =>
			{
				try
				{
					var audioIntent = new Intent(MediaStore.Audio.Media.RecordSoundAction);
					// Recorders are queried first so that a device without one gets the localized
					// no-recorder message instead of a generic exception message.
					var activities = Activity.PackageManager.QueryIntentActivities(audioIntent, 0);
					if (activities == null || activities.Count == 0)
					{
						throw new ActivityNotFoundException();
					}
					Intent chooserIntent = Intent.CreateChooser(audioIntent, ViewModel.NewAudioText);
					StartActivityForResult(chooserIntent, AudioChooserCode);
				}
				catch (ActivityNotFoundException)
				{
					Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(BaseApp.GetString("MSG_NO_AUDIO_RECORDER_APPLICATION"));
				}
				catch (Exception exception)
				{
					Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(exception.Message);
				}
				finally
				{
					ToggleDropdownMenu();
				}
			};
			// These two items only toggle the menu here. Any other action they have is bound
			// elsewhere.
			var addPlsBtn = View.FindViewById<Button>(Resource.Id.imgAdd);
			addPlsBtn.Click += (sender, args) => ToggleDropdownMenu();

			var addFolderbtn = View.FindViewById<Button>(Resource.Id.newfolder_btn);
			addFolderbtn.Click += (sender, args) => ToggleDropdownMenu();

			_dropdownMenu = View.FindViewById<LinearLayout>(Resource.Id.dropDownMenu);
			_dropdownMenuOverlay = View.FindViewById<RelativeLayout>(Resource.Id.dropDownMenuOverlay);
			// A tap on the overlay goes to OnClick, which toggles the overlay.
			_dropdownMenuOverlay.SetOnClickListener(this);

			_addButton = View.FindViewById<ImageButton>(Resource.Id.addImageButton);
			_addButton.Click += (sender, args) =>
			{
				// The decision follows the overlay's state. Showing or hiding animates the menu
				// and sets the menu and the overlay together.
				if (_dropdownMenuOverlay.Visibility == ViewStates.Gone)
				{
					_dropdownMenu.StartAnimation(AnimationUtils.LoadAnimation(Activity, Resource.Animation.menu_popup_in));
					_dropdownMenu.Visibility = _dropdownMenuOverlay.Visibility = ViewStates.Visible;
				}
				else
				{
					_dropdownMenu.StartAnimation(AnimationUtils.LoadAnimation(Activity, Resource.Animation.menu_popup_out));
					_dropdownMenu.Visibility = _dropdownMenuOverlay.Visibility = ViewStates.Gone;
				}
			};

			// Starts hidden, so the first tap on the add button takes the show branch.
			_dropdownMenuOverlay.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// Back while the overlay is showing closes the menu and returns true to consume the press.
		/// Otherwise the base class decides.
		/// </summary>
		public override bool HandleGoBack()
		{
			if (_dropdownMenuOverlay.Visibility != ViewStates.Gone)
			{
				_dropdownMenu.StartAnimation(AnimationUtils.LoadAnimation(Activity, Resource.Animation.menu_popup_out));
				_dropdownMenu.Visibility = _dropdownMenuOverlay.Visibility = ViewStates.Gone;
				return true;
			}
			else
			{
				return base.HandleGoBack();
			}
		}

		protected override BaseListingAdapter<FolderListingViewModel, FolderListing, Entry> NewAdapter()
		{
			return new FolderListingAdapter(ViewModel);
		}

		protected override GroupListAdapter<FolderListingViewModel, FolderListing, Entry> NewGroupAdapter()
		{
			return new FolderGroupListingAdapter(ViewModel, this.Activity, this.BindingContext as IMvxAndroidBindingContext);
		}

		public override void OnActivityResult(int requestCode, int resultCode, Intent data)
		{
			// Other request codes and cancelled or failed results go straight to the base
			// implementation.
			if ((requestCode == FileChooserCode || requestCode == AudioChooserCode) && resultCode == (int)Result.Ok)
			{
				// The parent defaults to the root entry and is replaced by the current folder
				// whenever the folder stack holds one.
				int parentId = MvvmCross.Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.EntryID;
				if (!MvvmCross.Mvx.IoCProvider.Resolve<IContextManager>().FolderStackEmpty)
				{
					parentId = MvvmCross.Mvx.IoCProvider.Resolve<IContextManager>().CurrentFolder.Entity.EntryID;
				}
				// ClipData is read only on API 16 and up. On older devices it stays null and the
				// single-URI branch is used.
				ClipData clipData = (int)Build.VERSION.SdkInt >= 16 ?
						data.ClipData :
						null;
				if (clipData == null)
				{
					UrlViewModel uriVM = new UrlViewModel();
					string mimeType = data.Type;
					try
					{
						// MIME resolution: a display name ending in .lfb gives "lfb", otherwise
						// the provider's mime_type column is used. With no cursor, the URI's last
						// segment is checked for .lfb. Any exception leaves the intent's own type
						// in place.
						ICursor cursor = Application.Context.ContentResolver.Query(data.Data, null, null, null, null);
						if (cursor == null)
						{
							if (data.Data.LastPathSegment.ToLower().EndsWith(".lfb"))
							{
								mimeType = "lfb";
							}
						}
						else
						{
							int nameIndex = cursor.GetColumnIndex(OpenableColumns.DisplayName);
							if (cursor.MoveToFirst() && nameIndex >= 0)
							{
								if (cursor.GetString(nameIndex).ToLower().EndsWith(".lfb"))
								{
									mimeType = "lfb";
								}
								else
								{
									nameIndex = cursor.GetColumnIndex("mime_type");
									if (cursor.MoveToFirst() && nameIndex >= 0)
									{
										mimeType = cursor.GetString(nameIndex);
									}
								}
							}
							cursor.Close();
						}
					}
					catch (Exception ex)
					{   // Fall back to using the DataString
					}

					if (string.IsNullOrWhiteSpace(mimeType))
					{
						mimeType = data.Type;
					}

					if (string.IsNullOrWhiteSpace(mimeType))
					{
						if (data.DataString.StartsWith(MediaStore.Images.Media.ExternalContentUri.ToString()) || data.DataString.StartsWith(MediaStore.Images.Media.InternalContentUri.ToString()))
						{
							mimeType = "image/*";
						}
						else if (data.DataString.StartsWith(MediaStore.Audio.Media.ExternalContentUri.ToString()) || data.DataString.StartsWith(MediaStore.Audio.Media.InternalContentUri.ToString()))
						{
							mimeType = "audio/*";
						}
						else if (data.DataString.StartsWith(MediaStore.Video.Media.ExternalContentUri.ToString()) || data.DataString.StartsWith(MediaStore.Video.Media.InternalContentUri.ToString()))
						{
							mimeType = "video/*";
						}
						else if (data.DataString.ToLower().EndsWith(".pdf"))
						{
							mimeType = "application/pdf";
						}
						else
						{
							mimeType = "application/*";
						}
					}

					if (string.IsNullOrWhiteSpace(mimeType))
					{
						mimeType = UrlUtil.GetMimeType(data.Data);
					}

					// On servers reporting version 1020 and up, .lfb content is queued as a
					// BriefCase import with octet-stream type. It then returns early, after
					// calling the base method itself, so the Edoc import below is skipped.
					if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1020AndUp)
					{
						if (mimeType == "lfb" || data.DataString.ToLower().EndsWith(".lfb"))
						{
							mimeType = "application/octet-stream";
							Mvx.IoCProvider.Resolve<ITaskManager>().AddPrepareNum();
							UrlViewModel.Queue(new ImportEdocContext
							{
								FileName = string.Empty,
								Path = data.DataString,
								ParentId = parentId,
								MimeType = mimeType,
								IsLoggedIn = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn,
								SuggestedFileName = null,
								FileStream = null,
								Type = ImportContextType.BriefCase
							});
							base.OnActivityResult(requestCode, resultCode, data);
							return;
						}
					}
					// AddPrepareNum is called only for non-image types before queueing, as in the
					// BriefCase branch.
					if(!MimeTypeUtil.IsImage(mimeType))
					{
						Mvx.IoCProvider.Resolve<ITaskManager>().AddPrepareNum();
					}
					UrlViewModel.Queue(new ImportEdocContext
					{
						IsAudio = requestCode == AudioChooserCode,
						Path = data.DataString,
						ParentId = parentId,
						MimeType = mimeType,
						LastModified = UrlUtil.GetLastModified(data.Data),
						Type = ImportContextType.Edoc
					});

				}
				else
				{
					// First pass: counts the items that will be queued as Edoc imports, meaning
					// all items except .lfb files on 1020+ servers. The mime_type lookup repeats
					// the single-URI rules but without the intent-type fallback.
					int multiRequestNumber = 0;
					for (int i = 0; i < clipData.ItemCount; i++)
					{
						Android.Net.Uri uri = clipData.GetItemAt(i).Uri;

						string mimeType = "";

						if (string.IsNullOrWhiteSpace(mimeType))
						{
							try
							{
								ICursor cursor = Application.Context.ContentResolver.Query(uri, null, null, null, null);
								if (cursor == null)
								{
									if (uri.LastPathSegment.ToLower().EndsWith(".lfb"))
									{
										mimeType = "lfb";
									}
								}
								else
								{
									int nameIndex = cursor.GetColumnIndex(OpenableColumns.DisplayName);
									if (cursor != null && cursor.MoveToFirst())
									{
										cursor.GetString(nameIndex);
									}
									if (cursor.MoveToFirst() && nameIndex >= 0)
									{
										if (cursor.GetString(nameIndex).ToLower().EndsWith(".lfb"))
										{
											mimeType = "lfb";
										}
										else
										{
											nameIndex = cursor.GetColumnIndex("mime_type");
											if (cursor.MoveToFirst() && nameIndex >= 0)
											{
												mimeType = cursor.GetString(nameIndex);
											}
										}
									}
									cursor.Close();
								}
							}
							catch (Exception ex)
							{
							}
						}

						if (string.IsNullOrWhiteSpace(mimeType))
						{
							mimeType = UrlUtil.GetMimeType(uri);
						}
						// An item is counted unless the server is 1020+ and the item is .lfb by
						// MIME type or path, which mirrors the branch taken in the second pass.
						if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1020AndUp || !(mimeType == "lfb" || uri.Path.ToLower().EndsWith(".lfb")))
						{
							multiRequestNumber++;
						}
					}

					// Second pass: queues the imports. The count goes to whichever context is
					// queued first and is then reset to 0. For three plain files, the first gets
					// MultiRequest 3 and the others 0. For an .lfb on a 1020+ server followed by
					// two files, the BriefCase import gets 2 and both files get 0.
					for (int i = 0; i < clipData.ItemCount; i++)
					{
						Android.Net.Uri uri = clipData.GetItemAt(i).Uri;

						UrlViewModel uriVM = new UrlViewModel();
						string mimeType = "";

						if (string.IsNullOrWhiteSpace(mimeType))
						{
							try
							{
								ICursor cursor = Application.Context.ContentResolver.Query(uri, null, null, null, null);
								if (cursor == null)
								{
									if (uri.LastPathSegment.ToLower().EndsWith(".lfb"))
									{
										mimeType = "lfb";
									}
								}
								else
								{
									int nameIndex = cursor.GetColumnIndex(OpenableColumns.DisplayName);
									if (cursor.MoveToFirst() && nameIndex >= 0)
									{
										if (cursor.GetString(nameIndex).ToLower().EndsWith(".lfb"))
										{
											mimeType = "lfb";
										}
										else
										{
											nameIndex = cursor.GetColumnIndex("mime_type");
											if (cursor.MoveToFirst() && nameIndex >= 0)
											{
												mimeType = cursor.GetString(nameIndex);
											}
										}
									}
									cursor.Close();
								}
							}
							catch (Exception ex)
							{
							}
						}

						if (string.IsNullOrWhiteSpace(mimeType))
						{
							mimeType = UrlUtil.GetMimeType(uri);
						}

						if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1020AndUp)
						{
							if (mimeType == "lfb" || uri.Path.ToLower().EndsWith(".lfb"))
							{
								mimeType = "application/octet-stream";
								Mvx.IoCProvider.Resolve<ITaskManager>().AddPrepareNum();
								UrlViewModel.Queue(new ImportEdocContext
								{
									FileName = string.Empty,
									Path = uri.Scheme + ":" + uri.EncodedSchemeSpecificPart,
									ParentId = parentId,
									MimeType = mimeType,
									IsLoggedIn = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn,
									SuggestedFileName = null,
									FileStream = null,
									MultiRequest = multiRequestNumber,
									Type = ImportContextType.BriefCase
								});
								multiRequestNumber = 0;
								continue;
							}
						}

						if(!MimeTypeUtil.IsImage(mimeType))
						{
							Mvx.IoCProvider.Resolve<ITaskManager>().AddPrepareNum();
						}
						UrlViewModel.Queue(new ImportEdocContext
						{
							Path = uri.Scheme + ":" + uri.EncodedSchemeSpecificPart,
							ParentId = parentId,
							MimeType = mimeType,
							MultiRequest = multiRequestNumber,
							LastModified = UrlUtil.GetLastModified(uri),
							Type = ImportContextType.Edoc
						});

						multiRequestNumber = 0;
					}
				}
			}

			// Reached for every result except the single-URI BriefCase case, which has already
			// called the base method before returning, so the base handler runs once per result.
			base.OnActivityResult(requestCode, resultCode, data);
		}

		/// <summary>
		/// Reads the file's bytes and stores them in the file cache as an Unfiled entry with id 0,
		/// named after the file and given the extension from GetMinExtension. Paths starting with
		/// "_Caches" are read through the app file store, and all others through the absolute
		/// store. It returns the cached path, or an empty string if any step throws.
		/// </summary>
		async private Task<string> CopyFileToLocal(string path,string mimeType)
		{
			try
			{
				var name = Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().GetFileName(path);
				string extension = GetMinExtension(name,mimeType);

				IMvxFileStore fileStoreToUse = Mvx.IoCProvider.Resolve<IAbsoluteFileStore>();
				if(path.StartsWith("_Caches"))
				{
					fileStoreToUse = Mvx.IoCProvider.Resolve<IMvxFileStore>();
				}

				fileStoreToUse.TryReadBinaryFile(path,out byte[] data);
				return (await Mvx.IoCProvider.Resolve<IFileCacheManager>().StoreFileWithContentAsync(new FileCacheRequest(entryId: 0, FileCacheType.Unfiled, param: name) { Extension = extension }, data, name)).Path;

			}
			catch (Exception ex)
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Returns the file name's own extension whenever it has a non-empty one. Otherwise it uses
		/// the extension MimeTypeUtil gives for the MIME type, else an empty string. Examples:
		/// "a.b.txt" gives "txt", "report.PDF" gives "PDF" unchanged, and for "scan" or "scan." the
		/// MIME-derived extension is used.
		/// </summary>
		private string GetMinExtension(string fileName,string mimeType)
		{
			string mimeExtension = string.Empty;
			if (!string.IsNullOrEmpty(mimeType))
			{
				mimeExtension = MimeTypeUtil.GetExtension(mimeType);
			}

			string logicalNameExtension = string.Empty;
			if(fileName.Contains("."))
			{
				logicalNameExtension = fileName.Substring(fileName.LastIndexOf(".", StringComparison.Ordinal) + 1);
			}

			if (!string.IsNullOrEmpty(mimeExtension))
			{
				if (!string.IsNullOrEmpty(logicalNameExtension))
				{
					return logicalNameExtension;
				}
				else
				{
					return mimeExtension;
				}
			}

			return logicalNameExtension;
		}
		/// <summary>
		/// Click listener for the overlay, registered in OnActivityCreated.
		/// </summary>
		public void OnClick(Android.Views.View v)
		{
			ToggleDropdownMenu();
		}

		/// <summary>
		/// Flips only the overlay's visibility, with no animation and no change to _dropdownMenu's
		/// own visibility. Calls made before the overlay is looked up do nothing.
		/// </summary>
		private void ToggleDropdownMenu()
		{
			if (_dropdownMenuOverlay != null)
			{
				_dropdownMenuOverlay.Visibility = ((_dropdownMenuOverlay.Visibility == ViewStates.Visible) ? ViewStates.Gone : ViewStates.Visible);
			}
		}
	}
}
