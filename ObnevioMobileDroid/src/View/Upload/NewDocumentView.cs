/*
 * Activity for building a new document from pages. OnViewModelSet wires the layout's widgets to
 * the view model: a UI-thread page jump, the add-image menu, rearranging, tap handlers that hide
 * the keyboard, RTF export of the note and local PDF saving. A nested global layout listener works
 * out whether the soft keyboard is open and stores the answer in _isKeyboardShown. OnResume adds
 * that listener and OnPause removes it, so it only runs while the activity is in the foreground.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Provider;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Upload;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Droid.View.Upload
{
	[Activity(ConfigurationChanges = ConfigChanges.Locale | ConfigChanges.Orientation)]
    public class NewDocumentView : BaseView<NewDocumentViewModel>, global::Android.Views.View.IOnTouchListener
	{
		private ImageButton _backButton;
		private ImageButton _saveButton;
		private ImageButton _addImageButton;
		private ImageButton _rearrangeImageButton;
		private BindableViewPager _viewPager;
		private EditText _docName;
		/// <summary>
		/// Set by the layout listener's ShowKeyboard event on each global layout pass.
		/// </summary>
		private bool _isKeyboardShown;
		private InputMethodManager _inputMethodManager;
		/// <summary>
		/// Added to the root view's tree observer in OnResume and removed in OnPause.
		/// </summary>
		private OnGlobalLayoutListener _onGlobalLayoutListener;
		private BindableEdocView _bindableEdocView;

        protected override void OnViewModelSet()
		{
			base.OnViewModelSet();

			SetContentView(Resource.Layout.page_new_document);

			_inputMethodManager = (InputMethodManager)Application.GetSystemService(InputMethodService);
			_viewPager = FindViewById<BindableViewPager>(Resource.Id.BindableViewPager_NewDocumentView);

			// The view model may call this from a background thread, so the page change runs on
			// the UI thread; false jumps without a smooth scroll.
			ViewModel.JumpToPageAction = (i) =>
            {
                RunOnUiThread(() =>
                {
                    _viewPager.SetCurrentItem(i, false);
                });
            };

			_addImageButton = FindViewById<ImageButton>(Resource.Id.imageButton_add);
			_addImageButton.Click += (sender, args) =>
			{
				// Stops a second menu from opening while one is shown. The dialog callback clears
				// the flag for every result, including null and canceled.
				if (ViewModel.IsShowingContextMenu)
				{
					return;
				}
				ViewModel.IsShowingContextMenu = true;

				List<MenuListPickerDialogItem> items = new List<MenuListPickerDialogItem>();
				items.Add(new MenuListPickerDialogItem()
				{
					ItemText = ViewModel.AddPhotoText,
					ItemCommand = ViewModel.PhotoCommand
				});
				// The camera entry appears only when a picture can be taken, so the menu has one
				// or two items.
				if (ViewModel.CanTakePicture)
				{
					items.Add(new MenuListPickerDialogItem()
					{
						ItemText = ViewModel.TakePhotoText,
						ItemCommand = ViewModel.CameraCommand
					});
				}

				MvvmCross.Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(
				new MenuListPickerDialogViewModel()
				{
					Title = ViewModel.AddImagesText,
					Items = items,
					CancelText = ViewModel.CancelText
				},
				result =>
				{
					ViewModel.IsShowingContextMenu = false;
					// A null or canceled result runs no command.
					if (result != null && !result.IsCanceled)
					{
						result.SelectedItem.ItemCommand.Execute(null);
					}
				});
			};

			_rearrangeImageButton = FindViewById<ImageButton>(Resource.Id.imageButton_rearrange);
			_rearrangeImageButton.Click += (sender, args) =>
			{
				ViewModel.RearrangeCommand.Execute(null);
				// Removing the handler before adding it keeps exactly one subscription, however
				// many times the button is tapped. Each rearrange then refreshes the pager's
				// pages.
				ViewModel.RearrangeDone -= OnNotifyChange;
				ViewModel.RearrangeDone += OnNotifyChange;
			};

			_docName = FindViewById<EditText>(Resource.Id.DocumentEditText);
			// The OR adds word capitalization and keeps the input type flags already set on the
			// field.
			_docName.InputType |= InputTypes.TextFlagCapWords;

			_onGlobalLayoutListener = new OnGlobalLayoutListener(_docName.RootView);
			_onGlobalLayoutListener.ShowKeyboard += (shown) =>
			{
				_isKeyboardShown = shown;
			};

			// Hides the keyboard and returns true only if the last layout pass found it closed;
			// the value is read before the hide takes effect.
			ViewModel.PageClick += () =>
            {
				_inputMethodManager.HideSoftInputFromWindow(_docName.WindowToken, 0);
				return !_isKeyboardShown;
			};

            ViewModel.EdocClick += () =>
			{
				_inputMethodManager.HideSoftInputFromWindow(_docName.WindowToken, 0);
				return !_isKeyboardShown;
			};

			// The note editor holds a note's text and hands it on as RTF when the note is saved.
			var noteEditText = FindViewById<EditText>(Resource.Id.NoteEditText);
			// The RTF provider is set only when the layout has a note editor; a null Text becomes
			// an empty string.
			if (noteEditText != null)
			{
				ViewModel.GetRtfStringAction = () => Task.FromResult(RtfOf(noteEditText.Text ?? ""));
			}

			_bindableEdocView = FindViewById<BindableEdocView>(Resource.Id.BindableEdocView_NewDocumentView);
			// The local PDF save command is set only when the layout has this view.
			if (_bindableEdocView != null)
			{
				ViewModel.SavePdfLocalCommand = new MvxCommand(() =>
				{
					_bindableEdocView.SavePdf();
				});
			}

			_backButton = FindViewById<ImageButton>(Resource.Id.imageButton_back);
			_backButton.Click += (sender, args) =>
			{
				_inputMethodManager.HideSoftInputFromWindow(_docName.WindowToken, 0);
			};

			_saveButton = FindViewById<ImageButton>(Resource.Id.imageButton_save);
			_saveButton.Click += (sender, args) =>
			{
				_inputMethodManager.HideSoftInputFromWindow(_docName.WindowToken, 0);
			};

			var mainLayout = FindViewById<RelativeLayout>(Resource.Id.NewDocumentView_MainLayout);
			if (mainLayout != null)
			{
				// OnTouch returns true, so touches that reach the main layout itself are consumed
				// there.
				mainLayout.SetOnTouchListener(this);
			}
		}

		/// <summary>Plain text as an RTF document: braces and backslashes escaped, lines as paragraphs, other characters as \u escapes.</summary>
		private static string RtfOf(string text)
		{
			var rtf = new StringBuilder(@"{\rtf1\ansi\deff0 ");
			// Turning CRLF into LF first makes a Windows line break a single \par instead of a raw
			// carriage return followed by \par.
			foreach (var c in text.Replace("\r\n", "\n"))
			{
				if (c == '\\' || c == '{' || c == '}')
					rtf.Append('\\').Append(c);
				else if (c == '\n')
					rtf.Append(@"\par ");
				else if (c > 127)
					rtf.Append(@"\u").Append((int)c).Append('?');
				else
					rtf.Append(c);
			}
			return rtf.Append('}').ToString();
		}

		private void OnNotifyChange(object sender, EventArgs args)
		{
			_viewPager.Adapter.NotifyDataSetChanged();
		}

		protected override void OnResume()
		{
			// The null checks cover a resume before OnViewModelSet has found the field.
			if (_docName != null && _docName.RootView != null)
			{
				_docName.RootView.ViewTreeObserver.AddOnGlobalLayoutListener(_onGlobalLayoutListener);
			}

			if (ViewModel.IsOpenedFromForms)
            {
				// Assigning ViewMode its own value runs its setter again when the document was
				// opened from Forms.
				ViewModel.ViewMode = ViewModel.ViewMode;
			}

			base.OnResume();

			if (ViewModel != null)
			{
				ViewModel.EnsureAuthenticated();

				// The blur pass runs once; clearing the flag prevents it from running again on
				// later resumes.
				if (ViewModel.NeedCalculateBlurForAllImages)
				{
					ViewModel.CalculateBlurForAllImages();
					ViewModel.NeedCalculateBlurForAllImages = false;
				}
			}
		}

		protected override void OnPause()
		{
			if (_docName != null && _docName.RootView != null)
			{
				// A failed removal is logged when a logger is registered, and the pause then goes
				// on.
				try
				{
					_docName.RootView.ViewTreeObserver.RemoveOnGlobalLayoutListener(_onGlobalLayoutListener);
				}
				catch (Exception ex)
				{
					if (Mvx.IoCProvider.CanResolve<INLogUtil>())
					{
						Mvx.IoCProvider.Resolve<INLogUtil>().Error(ex.Message, "");
					}
				}
			}

			_inputMethodManager.HideSoftInputFromWindow(_docName.WindowToken, 0);

			base.OnPause();
		}

		protected override void AppearTransition()
		{
            OverridePendingTransition(Resource.Animation.activity_right_left_next_in, Resource.Animation.activity_right_left_next_out);
		}

		protected override void DisappearTransition()
		{
            OverridePendingTransition(Resource.Animation.activity_right_left_next_out, Resource.Animation.activity_right_left_back_out);
		}

		public bool OnTouch(global::Android.Views.View v, MotionEvent e)
		{
			return true;
		}

		/// <summary>
		/// Decides whether the soft keyboard is open. It subtracts the portrait bar height and the
		/// visible frame height from the root height, and treats a gap over 100 px as open.
		/// Example: a root of 1920, an offset of 0 and a visible frame of 1100 leave 820, so the
		/// keyboard counts as shown.
		/// </summary>
		private class OnGlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
		{
			public event Action<bool> ShowKeyboard;
			private global::Android.Views.View _view;

			public OnGlobalLayoutListener(global::Android.Views.View view)
			{
				_view = view;
			}

			public void OnGlobalLayout()
			{ 
				Rect outRect= new Rect();
				// The handler is copied before the null check, so an unsubscribe between the check
				// and the call cannot leave it null.
				var localHandler = ShowKeyboard;
				_view.GetWindowVisibleDisplayFrame(outRect);
				int offset = GetProtraitStatusAndNavBarHeight();
				if (localHandler != null)
				{
					localHandler(_view.RootView.Height - offset - (outRect.Bottom - outRect.Top) > 100);
				}
			}

			/// <summary>
			/// Adds the system navigation bar and status bar heights only in portrait, and only
			/// when the device has neither a permanent menu key nor a Back key. Otherwise it
			/// returns 0. A resource id of 0 means the dimension was not found, and that part is
			/// skipped.
			/// </summary>
			public int GetProtraitStatusAndNavBarHeight()
			{
				int result = 0;
				var resources = _view.Context.Resources;
				var orientation = resources.Configuration.Orientation;
				var isNavAlwaysShow = ViewConfiguration.Get(_view.Context).HasPermanentMenuKey;
				var isNavBarHidden = KeyCharacterMap.DeviceHasKey(Keycode.Back);
				//竖屏添加 narbar 和 status bar offset
				if ( orientation == global::Android.Content.Res.Orientation.Portrait && !isNavAlwaysShow && !isNavBarHidden)
				{
					int resourceId = resources.GetIdentifier("navigation_bar_height", "dimen", "android");
					if (resourceId > 0)
					{
						result += resources.GetDimensionPixelSize(resourceId);
					}
					resourceId = resources.GetIdentifier("status_bar_height", "dimen", "android");
					if (resourceId > 0)
					{
						result += resources.GetDimensionPixelSize(resourceId);
					}
				}
				return result;
			}
		}
	}
}
