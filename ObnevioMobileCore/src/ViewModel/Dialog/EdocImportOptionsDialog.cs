/*
 * Collects two yes/no import options, whether to generate searchable text and whether to generate
 * pages, and returns them on OK. Each option can be changed two ways. A toggle command flips the
 * flag directly. A pick command opens a nested TextListPickerDialogViewModel with Yes and No
 * entries, and a non-canceled pick sets the flag and then notifies the matching _UWP label. The
 * Show…Option properties are plain properties that raise no notification.
 */
using System.Collections.Generic;
using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
	public class EdocImportOptionsDialogResult : BaseDialogResult
	{
		public bool GenerateTexts { get; set; } 
		public bool GenerateImages { get; set; }
	}

	public class EdocImportOptionsDialogViewModel : BaseDialogViewModel<EdocImportOptionsDialogResult>
	{
		private bool _generateImages;
		private bool _generateTexts;
		public bool GenerateImages {
			get { return _generateImages; }
			set
			{
				_generateImages = value;
				RaisePropertyChanged(() => GenerateImages);
			}
		}

		public System.Windows.Input.ICommand ToggleGenerateImagesCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() =>
				{
					GenerateImages = !GenerateImages;
				});
			}
		}
		public bool GenerateTexts
		{
			get { return _generateTexts; }
			set
			{
				_generateTexts = value;
				RaisePropertyChanged(() => GenerateTexts);
			}
		}

		/// <summary>
		/// A new list is built on each read. ItemId 0 is "Yes" and ItemId 1 is "No", and both pick
		/// callbacks rely on that mapping.
		/// </summary>
		public List<ListPickerDialogItem> PickerItems => new List<ListPickerDialogItem>
		{
			new ListPickerDialogItem {ItemId = 0, ItemText = "Yes"},
			new ListPickerDialogItem {ItemId = 1, ItemText = "No"},
		};

		public System.Windows.Input.ICommand PickGenerateTextsCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() =>
				{
					DialogViewPresenter.ShowDialog(new TextListPickerDialogViewModel
					{
						Title = GenerateTextsString,
						Items = PickerItems
					}, (result) =>
					{
						// Canceling the picker leaves the current flag unchanged.
						if (result.IsCanceled)
						{
							return;
						}
						// For example, picking "No" returns ItemId 1, so GenerateTexts becomes
						// false.
						GenerateTexts = result.SelectedItem.ItemId == 0;
						// The GenerateTexts setter does not notify this derived label, so it is
						// raised here after the value changes.
						RaisePropertyChanged(() => GenerateTextsString_UWP);
					});
				});
			}
		}
		public System.Windows.Input.ICommand ToggleGenerateTextsCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() =>
				{
					GenerateTexts = !GenerateTexts;
				});
			}
		}
		public System.Windows.Input.ICommand PickGenerateImagesCommand
		{
			get
			{
				return new MvvmCross.Commands.MvxCommand(() =>
				{
					DialogViewPresenter.ShowDialog(new TextListPickerDialogViewModel
					{
						Title = GenerateImagesString,
						Items = PickerItems
					}, (result) =>
					{
						if (result.IsCanceled)
						{
							return;
						}
						GenerateImages = result.SelectedItem.ItemId == 0;
						RaisePropertyChanged(() => GenerateImagesString_UWP);
					});
				});
			}
		}

		public string GenerateImagesString => Strings.UI_GENERATE_OBNEVIO_PAGES;

		public string GenerateTextsString => Strings.UI_GENERATE_SEARCHABLE_TEXT;

		/// <summary>
		/// Reads the backing field and chooses between the positive and the negative resource
		/// string.
		/// </summary>
		public string GenerateImagesString_UWP =>
			_generateImages ? Strings.UI_GENERATE_OBNEVIO_PAGES : Strings.UI_NOT_GENERATE_OBNEVIO_PAGES;

		public string GenerateTextsString_UWP =>
			_generateTexts ? Strings.UI_GENERATE_SEARCHABLE_TEXT : Strings.UI_NOT_GENERATE_SEARCHABLE_TEXT;

		public bool ShowGenerateTextsOption { get; set; }
		
		public bool ShowGenerateImagesOption { get; set; }

		protected override void OK()
		{
			// The result is built from the backing fields, which hold the same values as the
			// public properties.
			Result = new EdocImportOptionsDialogResult
			{
				GenerateTexts = _generateTexts,
				GenerateImages = _generateImages
			};
			base.OK();
		}

	}
}
