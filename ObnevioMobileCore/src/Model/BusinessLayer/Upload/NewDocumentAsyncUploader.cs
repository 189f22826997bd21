/*
 * Creates a new document on the server in stages: BeginSaveEdoc requests an empty document record
 * and then uploads the e-document file, through a background action when one is registered, so
 * both requests run at once. When the record exists, the metadata is sent. The upload callback and
 * the metadata success path each call CheckToSaveEDoc, and the import request is sent only once
 * both have finished. The import returns an operation token, which goes to the task manager for
 * status handling, to GetOperationToken waiters and to Cancel. Status handling may change the PDF
 * password or the generation options and call Retry; Reset clears the flags and tokens for each
 * round.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Setting;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Entry.Delete;
using Obnevio.Mobile.Core.Network.TaskProgress;
using Obnevio.Mobile.Core.Network.Upload;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Upload
{
  public class NewDocumentAsyncUploader : NewDocumentUploader
  {
    /// <summary>
    /// defaultedocoptions decides whether InitEdocUploaderAsync may copy the server's image and
    /// text generation flags into the document.
    /// </summary>
    public NewDocumentAsyncUploader( NewDocument newDocument, bool defaultedocoptions = true )
      : base( newDocument )
    {
      this.ShouldSetDefaultEdocOptions = defaultedocoptions;
    }

    // override parent
    protected override async Task InitEdocUploaderAsync()
    {
      GetGenerationParameterWS ws = new GetGenerationParameterWS();
      ws.RequestData = new EmptyRequest();
      ws.ShouldShowAlert = false;
      if ( !await ws.SendAsync() )
      {
        // use default values
        if ( ShouldSetDefaultEdocOptions )
        {
          if ( !NewDocument.ShouldIgnoreGenerateImages )
            NewDocument.GenerateImages = ws.ResponseData.GenerateImages;
          if ( !NewDocument.ShouldIgnoreGenerateTexts )
            NewDocument.GenerateTexts = ws.ResponseData.GenerateTexts;
          // Cleared so that later runs of InitEdocUploaderAsync, such as the one after a failed
          // metadata upload, do not overwrite the options again.
          this.ShouldSetDefaultEdocOptions = false;
        }
      }
      else
      {
        // cancel upload
        DialogViewPresenter.ShowDialog( new MessageDialogViewModel()
        {
          Message = ws.Error.Message,
          Title = Strings.UI_ERROR,
          ShowCancel = false
        }, delegate ( MessageDialogResult result )
        {
          // The creation error is reported whichever way the dialog is closed.
          OnDocumentCreationError();
        } );
      }
    }

    // override parent
    protected override void BeginSaveEdoc()
    {
      // Re-arms the once-per-round guard in CheckToSaveEDoc, so this save can start a new import.
      _saveEDocStarted = false;
      // The empty-document request is sent before the file upload begins; both are in flight
      // together and meet in CheckToSaveEDoc.
      CreateEmptyDocument();
      // A finished or running upload is kept when EdocUnchanged is true. Otherwise the running
      // request is cancelled and the file is sent again.
      if ( _edocUploaded || _eDocUploadWs != null )
      {
        if ( !EdocUnchanged )
        {
          if ( _eDocUploadWs != null )
          {
            _eDocUploadWs.Cancel();
            _eDocUploadWs = null;
          }
          _edocUploaded = false;
        }
        else
          return;
      }

      // UploadEDoc runs through the background helper when the container can resolve one, and
      // otherwise on the calling thread.
      if ( Mvx.IoCProvider.CanResolve<IBackgroundUtil>() )
        Mvx.IoCProvider.Resolve<IBackgroundUtil>().RunActionBackgroundSafe( () => UploadEDoc() );
      else
        UploadEDoc();
    }

    private bool _emptyDocCreated { get; set; }

    private void CreateEmptyDocument()
    {
      _emptyDocCreated = true;
      // autoUnlock false keeps the new record locked; the import request later asks for
      // AutoUnlock.
      CreateEmptyDocumentWS ws = new CreateEmptyDocumentWS
      {
        RequestData = new CreateEmptyDocRequest
        {
          docName = NewDocument.DocumentName,
          parentId = NewDocument.LocationFolder.Entity.EntryID,
          volumeName = NewDocument.Volume.Value,
          newVersion = NewDocument.SaveAsNewVersion,
          autoUnlock = false
        }
      };
      ws.AddResponseCallback( delegate ( IWebService<EDocParameter> wsSaveResult )
      {
        if ( !wsSaveResult.HasError )
        {
          // A volume failure reports both a creation error and a volume error, and stops before
          // any metadata is sent.
          if ( wsSaveResult.ResponseData.VolumeFailure )
          {
            OnDocumentCreationError();
            OnVolumeError();
            return;
          }
          // A zero id with a suggested name that differs from the requested one means the name was
          // not accepted; the suggestion and the version-control flag are passed to OnNameError.
          if ( wsSaveResult.ResponseData.DocumentId == 0 && NewDocument.DocumentName != wsSaveResult.ResponseData.SuggestedDocName )
          {
            OnDocumentCreationError();
            OnNameError( wsSaveResult.ResponseData.SuggestedDocName, wsSaveResult.ResponseData.IsUnderVersionControl );
            return;
          }

          NewDocument.DocumentId = wsSaveResult.ResponseData.DocumentId;

          // Drops any cached e-document for this id, keyed by repository GUID and document id, so
          // an older cached copy under the same id is not reused.
          FileCacheRequest fileCacheRequest = new FileCacheRequest( NewDocument.DocumentId, FileCacheType.Edoc, "repoId=" + Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoGUID + "&id=" + NewDocument.DocumentId.ToString() );
          Mvx.IoCProvider.Resolve<IFileCacheManager>().RemoveFile( fileCacheRequest, true );

          // On success the metadata path calls CheckToSaveEDoc as the second of its two
          // conditions; the failure callback undoes the creation.
          UploadMetadata( () => CheckToSaveEDoc(),
            async ( error ) =>
            {
              // A brand-new record is unlocked and then deleted. For a new version only the local
              // state is reset, because the existing document stays.
              if ( !NewDocument.SaveAsNewVersion )
              {
                Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry( NewDocument.DocumentId ).OrininalUnLockEntry( async ( ignoreBool ) =>
                {
                  //remove directly without check the result.
                  DeleteMultiEntriesWS deleteWs = new DeleteMultiEntriesWS()
                  {
                    RequestData = new DeleteMultiEntriesRequest()
                    {
                      entryIDs = new List<int> { NewDocument.DocumentId },
                      entryPages = new List<int>(),
                      isFolder = 3
                    },
                    ShouldShowAlert = false
                  };

                  // Sent without a callback, so a failed delete goes unreported.
                  deleteWs.Send();
                  // Removes the status entry that UploadEDoc registered; an empty token is passed
                  // when no upload has started.
                  Mvx.IoCProvider.Resolve<ITaskManager>().RemoveStatus( _statusToken ?? "", true );
                  Dispose();
                  // Zero marks the document as not created, which also makes the cancel callbacks
                  // skip their unlock step.
                  NewDocument.DocumentId = 0;
                   
                  // Initialization runs again before the metadata error is reported, so the
                  // uploader is set up for another attempt.
                  await InitEdocUploaderAsync();
                  if ( error != null )
                    OnUpdateMetadataFailed( error );
                } );
              }
              else
              {
                Dispose();
                NewDocument.DocumentId = 0;
                await InitEdocUploaderAsync();
                if ( error != null )
                {
                  OnDocumentCreationError();
                  OnUpdateMetadataFailed( error );
                }
              }
            } );
        }
        else
        {
          OnDocumentCreationError();
        }
      } );
      ws.Send();
    }

    private void UploadEDoc()
    {
      // At least one source is needed: a local path, in-memory text content or a file token. With
      // none, creation fails and RemovePrepareNum is called.
      if ( string.IsNullOrWhiteSpace( NewDocument.Edoc.LocalLocation )
        && string.IsNullOrWhiteSpace( NewDocument.Edoc.UploadContent )
        && string.IsNullOrWhiteSpace( NewDocument.Edoc.FileToken ) )
      {
        OnDocumentCreationError();
        Mvx.IoCProvider.Resolve<ITaskManager>().RemovePrepareNum();
        return;
      }


      // A fresh GUID tags this import; the upload entry, the import request and the status entry
      // all carry it.
      _statusToken = Mvx.IoCProvider.Resolve<IGuidUtil>().NewGuid().ToString();
      MobileEndStatus currentStatus = new MobileEndStatus() { Token = _statusToken, OperationType = "Import e-Document" };

      // AddStatus and PrepareTask run under the task manager's status lock, so other holders of
      // that lock see both together.
      lock ( Mvx.IoCProvider.Resolve<ITaskManager>().GetStatusLock() )
      {
        Mvx.IoCProvider.Resolve<ITaskManager>().AddStatus( _statusToken, currentStatus );
        Mvx.IoCProvider.Resolve<ITaskManager>().PrepareTask( _statusToken, null, NewDocument.DocumentName );
      }

      // A file token means the content is already on the server, so nothing is uploaded.
      // TempFileToken is built as the token, an underscore and the file name: "abc" and "a.pdf"
      // give "abc_a.pdf".
      if ( !string.IsNullOrWhiteSpace( NewDocument.Edoc.FileToken ) )
      {
        _edocUploaded = true;
        TempFileToken = NewDocument.Edoc.FileToken + "_" + NewDocument.Edoc.Filename;
        CheckToSaveEDoc();
      }
      else
      {
        // The file name falls back to the document name. A name without an extension gets the one
        // MimeTypeUtil returns for the MIME type.
        string fileName = NewDocument.Edoc.Filename ?? NewDocument.DocumentName;
        if ( !Path.HasExtension( fileName ) )
        {
          string ext = MimeTypeUtil.GetExtension( NewDocument.Edoc.MimeType );
          fileName = Path.ChangeExtension( fileName, ext );
        }
        _eDocUploadWs = new FileUploadWS();
        // The entry carries the local path and, when UploadContent is set, that text as UTF-8
        // bytes.
        _eDocUploadWs.Files.Add( new FileUploadRequestEntry()
        {
          FileName = fileName,
          ContentType = NewDocument.Edoc.MimeType,
          ContentPath = NewDocument.Edoc.LocalLocation,
          ContentBytes = NewDocument.Edoc.UploadContent != null ? System.Text.Encoding.UTF8.GetBytes( NewDocument.Edoc.UploadContent ) : null,
          Token = _statusToken
        } );
        _eDocUploadWs.AddResponseCallback( delegate ( IWebService<List<FileUploadResponseEntry>> wsResult )
        {
          // Cleared first, so BeginSaveEdoc no longer finds a running upload to cancel.
          _eDocUploadWs = null;
          if ( !wsResult.HasError )
          {
            _edocUploaded = true;
            // Only the first response entry is read, matching the single file added above.
            TempFileToken = wsResult.ResponseData[0].Token + "_" + wsResult.ResponseData[0].FileName;
            CheckToSaveEDoc();
          }
          else
          {
            OnDocumentCreationError();
            Mvx.IoCProvider.Resolve<ITaskManager>().RemovePrepareNum();
          }
        } );
        _eDocUploadWs.Send();
        // Set right after sending, so a repeated BeginSaveEdoc with no content change keeps this
        // upload instead of starting another.
        EdocUnchanged = true;
      }
    }

    /// <summary>
    /// True once the server holds the e-document, either by upload or by an existing file token; it
    /// is one of the two conditions in CheckToSaveEDoc.
    /// </summary>
    private bool _edocUploaded { get; set; }

    private readonly object _saveEDocLock = new object();

    /// <summary>
    /// Stops a second import in the same round; cleared by BeginSaveEdoc and Reset.
    /// </summary>
    private bool _saveEDocStarted;

    /// <summary>
    /// The running upload request, or null when no upload is running.
    /// </summary>
    private FileUploadWS _eDocUploadWs { get; set; }

    /// <summary>
    /// Server-side reference to the uploaded file, sent as TempFileToken in the import request.
    /// </summary>
    public string TempFileToken { get; set; }

    public void CheckToSaveEDoc()
    {
      // The two halves end on different threads; only the one that finds both done starts the
      // import, once per round.
      lock ( _saveEDocLock )
      {
        if ( !MetaDataUpdated || !_edocUploaded || _saveEDocStarted )
        {
          return;
        }
        _saveEDocStarted = true;
      }

      this.NewDocument.EdocUploaded = false;
      // The import asks the server to clean up the temporary file and to unlock the document
      // afterwards, unlike the locked empty record created earlier.
      SaveDocumentAsyncWS ws = new SaveDocumentAsyncWS
      {
        RequestData = new SaveDocumentAsyncRequest
        {
          args = new SaveDocumentAsyncRequest.ImportEdocParameters
          {
            NewVersion = NewDocument.SaveAsNewVersion,
            DocumentId = NewDocument.DocumentId,
            GenerateImages = NewDocument.GenerateImages,
            GenerateTexts = NewDocument.GenerateTexts,
            PdfPassword = NewDocument.Edoc.PdfPassword,
            TempFileToken = TempFileToken,
            TempFileCleanUp = true,
            Token = _statusToken,
            AutoUnlock = true
          }
        }
      };
      ws.AddResponseCallback( delegate ( IWebService<string> wsSaveResult )
      {
        // The response data is the operation token. It is stored, and any pending
        // GetOperationToken waiter is completed, before the error check, so this happens on
        // failure too.
        _operationToken = wsSaveResult.ResponseData;
        if ( _getOperationTokenCompletionSource != null )
        {
          _getOperationTokenCompletionSource.SetResult( _operationToken );
          _getOperationTokenCompletionSource = null;
        }
        if ( !wsSaveResult.HasError )
        {

          // A caller-supplied StatusUpdateFunc replaces the built-in status handler below.
          if ( StatusUpdateFunc != null )
          {
            Mvx.IoCProvider.Resolve<ITaskManager>().PrepareTask( wsSaveResult.ResponseData, StatusUpdateFunc, NewDocument.DocumentName );
          }
          else
          {
            Mvx.IoCProvider.Resolve<ITaskManager>().PrepareTask( wsSaveResult.ResponseData, async ( status ) =>
            {
              // ExtraInfo is parsed at the start, but only the completed branch reads it, for the
              // parent folder id.
              ImportDocumentStatusExtraInfo extraInfo = JsonConvert.DeserializeObject<ImportDocumentStatusExtraInfo>( status.ExtraInfo );
              if ( !string.IsNullOrEmpty( status.Error ) )
              {
                bool retry = false;
                // On a PDF password failure the user is asked. A new password retries with that
                // password; declining the password retries with image and text generation off and
                // the password cleared; cancelling does not retry.
                if ( IsPdfPasswordFailure( status.Error ) )
                {
                  PdfPasswordDialogResult pdfPasswordResult = await DialogViewPresenter.ShowDialogAsync<PdfPasswordDialogResult>(
                      new PdfPasswordDialogViewModel( status.Error ) );
                  if ( !pdfPasswordResult.IsCanceled )
                  {
                    if ( pdfPasswordResult.SetPassword )
                    {
                      NewDocument.Edoc.PdfPassword = pdfPasswordResult.Password;
                    }
                    else
                    {
                      NewDocument.GenerateImages = false;
                      NewDocument.GenerateTexts = false;
                      NewDocument.Edoc.PdfPassword = string.Empty;
                    }

                    retry = true;
                  }
                }
                else if ( IsOCRFailed( status.Error ) )
                {
                  // When text extraction fails, the import is retried with text generation turned
                  // off.
                  NewDocument.GenerateTexts = false;
                  retry = true;
                }
                else
                {
                  await DialogViewPresenter.ShowDialogAsync<MessageDialogResult>(
                      new MessageDialogViewModel() { Title = Strings.UI_ERROR, Message = status.Error, ShowOK = true, ShowCancel = false } );
                }
                // The failed server task is cancelled before any retry, so the retry runs as a
                // separate task.
                if ( status.CancelTaskCommand != null )
                {
                  status.CancelTaskCommand.Execute( null );
                }
                if ( retry )
                {
                  Retry();
                }
              }
              else if ( status.Progress == 100 )
              {
                // At 100 percent, the parent folder's listing is refreshed if it exists and a
                // toast names the document.
                IEntryListingManager entryListingManager = Mvx.IoCProvider.Resolve<IEntryListingManager>();
                entryListingManager.RefreshListingsIfExist( FolderListing.GetListingID( Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry( extraInfo.ParentFolderId ).Entity.EntryID ) );
                DialogViewPresenter.ShowToast( string.Format( NewDocument.SaveAsNewVersion ?
                  Strings.MSG_CREATING_DOCUMENT_AS_NEW_VERSION : Strings.MSG_CREATING_DOCUMENT, NewDocument.DocumentName ), ToastType.Add, ToastDuration.Long );
              }
            }, NewDocument.DocumentName );
          }
        }
        else
        {
          Mvx.IoCProvider.Resolve<ITaskManager>().RemovePrepareNum();
        }
        // Reached after both outcomes of the import request; status updates arrive later through
        // the handler registered above.
        OnDocumentCreationSucceed();
      } );
      ws.Send();
    }

    /// <summary>
    /// True only for this one exact server message, compared case-sensitively.
    /// </summary>
    private bool IsOCRFailed( string message )
    {
      return message.Equals( "This file was not uploaded because the Obnevio Mobile Server is not configured to extract text from this type of file. Contact your administrator." );
    }

    // override parent
    protected override void DisposeEdocUploader()
    {
    }

    // override parent
    public override void Cancel()
    {
      // With no token the import response has not arrived yet, or the task was already cancelled,
      // so no cancel request is sent.
      if ( string.IsNullOrWhiteSpace( _operationToken ) )
      {
        return;
      }
      // The RWS manager decides which of the two cancel services handles the request.
      if ( Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRWS( RwsManager.WebServices.CancelTask ) )
      {
        CallRwsCancelTaskWS( _operationToken );
      }
      else
      {
        CallCancelTaskWS( _operationToken );
      }
      // Cleared so that a second Cancel sends nothing.
      _operationToken = null;
    }

    /// <summary>
    /// Shares its success handling with CallRwsCancelTaskWS; only the request and response types
    /// differ.
    /// </summary>
    public void CallCancelTaskWS( string token )
    {

      CancelTasktWS cancelTask = new CancelTasktWS
      {
        RequestData = new CancelTaskRequest { token = token },
        ShouldShowAlert = false
      };
      cancelTask.AddResponseCallback( delegate ( IWebService<CancelTaskResponse> wsResult )
      {
        if ( wsResult.HasError )
          return;
        // canceled
        if ( this.NewDocument.DocumentId > 0 )
        {
          // unlock the new document and update the listed entry
          Dictionary<string, object> updateEntryDict = new Dictionary<string, object>();
          updateEntryDict.Add( "ID", this.NewDocument.DocumentId );
          updateEntryDict.Add( "IsLocked", false );
          Mvx.IoCProvider.Resolve<IEntryManager>().UpdateEntryUsingDictionary( updateEntryDict );
        }
      } );
      cancelTask.Send();
    }

    /// <summary>
    /// Cancels through the RWS service; a failed call leaves the local entry unchanged.
    /// </summary>
    public void CallRwsCancelTaskWS( string token )
    {
      CancelTaskRWS ws = new CancelTaskRWS
      {
        RequestData = new CancelRequest { token = token },
        ShouldShowAlert = false
      };
      ws.AddResponseCallback( delegate ( IWebService<bool> wsResult )
      {
        if ( wsResult.HasError )
          return;
        // canceled
        if ( this.NewDocument.DocumentId > 0 )
        {
          // unlock the new document and update the listed entry
          Dictionary<string, object> updateEntryDict = new Dictionary<string, object>();
          updateEntryDict.Add( "ID", this.NewDocument.DocumentId );
          updateEntryDict.Add( "IsLocked", false );
          Mvx.IoCProvider.Resolve<IEntryManager>().UpdateEntryUsingDictionary( updateEntryDict );
        }
      } );
      ws.Send();
    }

    /// <summary>
    /// Func to call when fetching task status
    /// </summary>
    public Func<AsyncOpStatusForClient, Task> StatusUpdateFunc { get; set; }

    private string _operationToken;
    private string _statusToken;

    /// <summary>
    /// The pending waiter for the operation token; GetOperationToken sets it and the import
    /// callback completes it.
    /// </summary>
    TaskCompletionSource<string> _getOperationTokenCompletionSource;

    /// <summary>
    /// Returns an already completed task when the token is known, otherwise a task that completes
    /// when the import response arrives.
    /// </summary>
    public Task<string> GetOperationToken()
    {
      _getOperationTokenCompletionSource = new TaskCompletionSource<string>();
      if ( !string.IsNullOrWhiteSpace(_operationToken) )
      {
        _getOperationTokenCompletionSource.SetResult( _operationToken );
        var tmp = _getOperationTokenCompletionSource;
        _getOperationTokenCompletionSource = null;
        return tmp.Task;
      }
      else
        return _getOperationTokenCompletionSource.Task;
    }

    /// <summary>
    /// Clears this class's round state after the base reset, including both tokens, so Cancel and
    /// GetOperationToken no longer see the old operation.
    /// </summary>
    public override void Reset()
    {
      base.Reset();
      _edocUploaded = false;
      _saveEDocStarted = false;
      _emptyDocCreated = false;
      _operationToken = null;
      _statusToken = null;
    }
  }
}
