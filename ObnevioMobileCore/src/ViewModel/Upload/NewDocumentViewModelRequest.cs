using System;

using Obnevio.Mobile.Core.ViewModel.Forms;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
	/// <summary>
	/// Request object for new document view model.
	/// </summary>
	public class NewDocumentViewModelRequest
	{
		/// <summary>
		/// Static, so one action is shared by every request, and the copy constructor does not copy
		/// it.
		/// </summary>
		public static Action<FileUploadedToForms> StartUploadingFileToFormsAction;
		
		/// <summary>
		/// ID of parent folder of new entry.
		/// </summary>
		public int ParentFolderId { get; set; }


		/// <summary>
		/// Suggested name of new entry.
		/// </summary>
		public string SuggestedName { get; set; }


		/// <summary>
		/// Flag to indicate if the request is from widget.
		/// </summary>
		public bool FromWidget { get; set; }

		/// <summary>
		/// Flag to indicate if this is an appending operation.
		/// </summary>
		public bool IsAppending { get; set; }

		/// <summary>
		/// Flag to indicate if the request is from album picker.
		/// </summary>
		public bool IsFromGallery { get; set; }

		/// <summary>
		/// ID of existing document that will be appended to.
		/// </summary>
		public int DocumentId { get; set; }

		/// <summary>
		/// Error message if showing error on first screen.
		/// </summary>
		public string ErrorMessage { get; set; }

		/// <summary>
		/// If it is a note
		/// </summary>
		public bool IsNote { get; set; }

		/// <summary>
		/// Flag to indicate that uploader is in process of uploading.
		/// </summary>
		public bool IsUploading { get; set; }

		/// <summary>
		/// Flag to indicate if this request is for offline file.
		/// </summary>
		public bool IsOfflineFile { get; set; }

		/// <summary>
		/// Flag to indicate if this request is to open an offline file.
		/// </summary>
		public bool IsOpeningOfflineFile { get; set; }

		/// <summary>
		/// Flag to indicate where camera is opened from gallery in welcome page.
		/// </summary>
		public bool IsCameraOpenedFromGallery { get; set; }

		/// <summary>
		/// ID of offline file.
		/// </summary>
		public int OfflineFileId { get; set; }

		/// <summary>
		/// Flag to indicate current request is from welcome capture
		/// </summary>
		public bool FromWelcomeCapture { get; set; }

		/// <summary>
		/// Flag to indicate that the camera should single select rather than multi select once it opens
		/// </summary>
		public bool ShouldSingleSelect { get; set; }

		/// <summary>
		/// Flag to indicate the camera should immediately go to crop
		/// </summary>
		public bool IsInitiallyOpenedFromCamera { get; set; }

		/// <summary>
		/// Flag to indicate if it's a forms request.
		/// </summary>
		public bool IsFromForms { get; set; }

		/// <summary>
		/// File name of the file to be uploaded from forms.
		/// </summary>
		public string FileName { get; set; }

		/// <summary>
		/// Content type of the file to be uploaded from forms.
		/// </summary>
		public string ContentType { get; set; }

		/// <summary>
		/// Indicate should perform text extraction when importing.
		/// </summary>
		public bool GenerateText { get; set; }

		/// <summary>
		/// Indicate should perform image conversion when importing.
		/// </summary>
		public bool GenerateImage { get; set; }

		/// <summary>
		/// Indicate should the new doc is an audio file.
		/// </summary>
		public bool IsAudio { get; set; }

		/// <summary>
		/// Flag to indicate if the request is from search results.
		/// </summary>
		public bool IsFromSearchResult { get; set; }

		/// <summary>
		/// Represent the import file type for client logging events
		/// </summary>
		public ImportContextType RequestType { get; set; } = ImportContextType.Others;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public NewDocumentViewModelRequest() { }

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="request">Request being copied.</param>
		public NewDocumentViewModelRequest(NewDocumentViewModelRequest request)
		{
			// Each value is copied by hand, so a property not assigned here keeps its default in
			// the copy. A null request throws NullReferenceException here. Strings are shared with
			// the source, which is harmless since they are immutable.
			ParentFolderId = request.ParentFolderId;
			SuggestedName = request.SuggestedName;
			FromWidget = request.FromWidget;
			IsAppending = request.IsAppending;
			IsFromGallery = request.IsFromGallery;
			DocumentId = request.DocumentId;
			ErrorMessage = request.ErrorMessage;
			IsNote = request.IsNote;
			IsUploading = request.IsUploading;
			RequestType = request.RequestType;
			IsOfflineFile = request.IsOfflineFile;
			IsOpeningOfflineFile = request.IsOpeningOfflineFile;
			OfflineFileId = request.OfflineFileId;
			IsFromForms = request.IsFromForms;
			FileName = request.FileName;
			ContentType = request.ContentType;
			ShouldSingleSelect = request.ShouldSingleSelect;
			IsAudio = request.IsAudio;
			IsFromSearchResult = request.IsFromSearchResult;
			GenerateText = request.GenerateText;
			GenerateImage = request.GenerateImage;
			FromWelcomeCapture = request.FromWelcomeCapture;
			IsCameraOpenedFromGallery = request.IsCameraOpenedFromGallery;
			IsInitiallyOpenedFromCamera = request.IsInitiallyOpenedFromCamera;
		}
	}
}
