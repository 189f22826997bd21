/*
 * Previews the Edoc of the document manager's active new document and lets the user confirm it for
 * sharing. Initialize runs the base initialization first and then copies ActiveNewDocument into
 * _newDocument, so Title, HasEdoc and Edoc all read from that snapshot and return empty or null
 * values when there is none. Confirming navigates back, waits, shares the Edoc and only then
 * discards the active new document, while the overridden Back discards it before navigating.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.ViewModel.Document;

using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
	/// <summary>
	/// View model for new document preview page.
	/// </summary>
	public class EdocPreviewViewModel : ContentViewModel, IMvxViewModel<EdocPreviewViewModelRequest>
	{
		#region Member Variables

		private NewDocument _newDocument;

		private EdocPreviewViewModelRequest _request;

		private readonly INewDocumentManager _newDocumentManager = Mvx.IoCProvider.Resolve<INewDocumentManager>();
		private readonly IOpenEdocTask _openEdocTask = Mvx.IoCProvider.Resolve<IOpenEdocTask>();

		#endregion


		#region Constructors

		public EdocPreviewViewModel(IMvxNavigationService navService = null) : base(navService)
		{
		}

		#endregion


		#region Properties

		public string Title
		{
			get
			{
				if (Edoc == null)
				{
					return string.Empty;
				}
				else
				{
					return Edoc.Filename;
				}
			}
		}

		/// <summary>
		/// Determines whether the image selected contains PDF when using "New Document"
		/// </summary>
		public bool HasEdoc
		{
			get
			{
				// A document whose HasEdoc flag is set but whose Edoc is null still reads as false
				// here.
				return _newDocument != null && _newDocument.HasEdoc && _newDocument.Edoc != null;
			}
		}

		public Edoc Edoc
		{
			get
			{
				if (_newDocument == null)
				{
					return null;
				}

				return _newDocument.Edoc;
			}
		}

		public ICommand ConfirmCommand
		{
			get
			{
				// Each read of the property builds a new command instance.
				return new MvxCommand(async () =>
				{
					// Calls base.Back rather than the override, so the active new document is not
					// discarded until after the Edoc has been shared below.
					base.Back();
					await Task.Delay(1500);
					_openEdocTask.ShareMultipleEdocs(new List<Edoc>() { Edoc });
					_newDocumentManager.DiscardActiveNewDocument();
				});
			}
		}

		#endregion


		#region Methods

		public override void Prepare()
		{
		}

		public void Prepare(EdocPreviewViewModelRequest request)
		{
			_request = request;
		}

		public override async Task Initialize()
		{
			await base.Initialize();
			OldInit();
		}

		public void OldInit()
		{
			// The reference is read once, so if the manager later replaces ActiveNewDocument, this
			// view model keeps the old one.
			_newDocument = _newDocumentManager.ActiveNewDocument;
		}

		public override void Back()
		{
			// The document is discarded before navigation, so backing out drops the pending new
			// document.
			_newDocumentManager.DiscardActiveNewDocument();

			base.Back();
		}
		#endregion
	}

	/// <summary>
	/// Request object for new document preview page.
	/// </summary>
	public class EdocPreviewViewModelRequest : ContentViewModelParameter
	{

	}
}
