/*
 * Runs an import from a cloud drive into a folder through an embedded web page. Initialize copies
 * the request and starts the import, which returns an import token. LoadHtml builds a page that
 * posts an upload link carrying that token to the drive's browse page and hands it to the view
 * through LoadHtmlAction. Finish starts the import operation, and Back cancels it on the server.
 * The Google helpers let the view spot the Google OAuth page and read its query.
 */
namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    public class CloudImportViewModel : BaseViewModel, MvvmCross.ViewModels.IMvxViewModel<CloudImportRequest>
    {
private CloudImportRequest _request;
/// <summary>
/// Worked out once from ServerUri; this link is posted as the ReturnLink form field.
/// </summary>
public static System.String ReturnLink = string.Format("{0}return", Obnevio.Mobile.Core.Network.BaseWebService.ServerUri);
public System.Action<System.String> LoadHtmlAction;
 public CloudImportType Type {get;set;}
 public int FolderId {get;set;}
 public string ImportToken {get;set;}
 public string Title
 {
     get
     {
         // Any type other than GoogleDrive, OneDriveBusiness included, gets the OneDrive title.
         if (Type != CloudImportType.GoogleDrive)
         {
             return Obnevio.Mobile.Core.Resources.Strings.UI_NEW_ONE_DRIVE;
         }
         return Obnevio.Mobile.Core.Resources.Strings.UI_NEW_GOOGLE_DRIVE;
     }
 }
public CloudImportViewModel(MvvmCross.Navigation.IMvxNavigationService navService = default) : base(navService)
{
}
public void Prepare(CloudImportRequest request)
{
    _request = request;
}
 public override async System.Threading.Tasks.Task Initialize()
 {
     await base.Initialize();
     OldInit();
 }
public void OldInit()
{
    Type = _request.Type;
    FolderId = _request.FolderId;
    BeginImport();
}
/// <summary>
/// This is async void, so Initialize does not wait for the token request to finish.
/// </summary>
private async void BeginImport()
{
    var wsObj = new Obnevio.Mobile.Core.Network.Upload.BeginExternalImportWS
    {
        RequestData = new Obnevio.Mobile.Core.Network.Upload.BeginExternalImportRequest { folderId = FolderId },
        ShouldShowAlert = false
    };
    // When SendAsync returns false, the response token is kept and the page loaded; otherwise the
    // error is shown.
    if (!await wsObj.SendAsync())
    {
        ImportToken = wsObj.ResponseData.ImportToken;
        LoadHtml();
    }
    else
    {
        // Calls base.Back, skipping this class's Back and its cancel request.
        ShowError(wsObj.Error, (Obnevio.Mobile.Core.ViewModel.Dialog.MessageDialogResult r) => base.Back());
    }
}
private void LoadHtml()
{
    string driveType = Type == CloudImportType.GoogleDrive ? "GoogleDrive" : Type == CloudImportType.OneDriveBusiness ? "OneDriveBusiness" : "OneDrive";
    string browseUrl = string.Format("{0}Home/{1}/Browse", Obnevio.Mobile.Core.Network.BaseWebService.CloudImportServiceUri, driveType);
    var uploadWs = new Obnevio.Mobile.Core.Network.Upload.FileUploadWS();
    System.Uri uploadUri = new System.Uri(uploadWs.RealServerUri, uploadWs.ServiceRelativePath);
    string uploadLink = string.Format("{0}?importToken={1}", uploadUri, ImportToken);
    // The script submits the hidden form as soon as the page loads.
    string html = "<html>\r\n<form method='POST' action='" + browseUrl + "' id=\"csrf-form\" style=\"display:none\">\r\n  <input type='hidden' name='UploadLink' value='" + uploadLink + "'>\r\n  <input type='hidden' name='ReturnLink' value='" + ReturnLink + "'>\r\n  <input type='submit' value='submit' style='display:none'>\r\n</form>\r\n<script>document.addEventListener(\"DOMContentLoaded\", function(event) { document.getElementById(\"csrf-form\").submit(); });</script>\r\n</html>";
    if (LoadHtmlAction == null)
    {
        // If the view has not set the action yet, the page is queued in InitActions and delivered
        // through the action once it runs.
        InitActions.Add(() => LoadHtmlAction?.Invoke(html));
        return;
    }
    LoadHtmlAction.Invoke(html);
}
public void Finish()
{
    Obnevio.Mobile.Core.Operation.EdocOperation.ExternalImportOperation.ExternalImport(ImportToken, FolderId);
    base.Back();
}
public void Cancel()
{
    new Obnevio.Mobile.Core.Network.Upload.CancelExternalImportWS
    {
        RequestData = new Obnevio.Mobile.Core.Network.Upload.BaseExternalImportRequest { importToken = ImportToken },
        ShouldShowAlert = false
    }.Send();
}
 public override void Prepare()
 {
 }
 public override void Back()
 {
     Cancel();
     base.Back();
 }
public bool IsGoogleAuthenticationAPI(System.Uri url)
{
    // The host, scheme and path are lower-cased before comparing, and the path only needs to start
    // with /o/oauth2/auth.
    if (url.Host.ToLower() == "accounts.google.com" && url.Scheme.ToLower() == "https" && url.PathAndQuery.ToLower().StartsWith("/o/oauth2/auth"))
    {
        return true;
    }
    return false;
}
public CloudImportViewModel.GoogleAuthenticationRequestParameters GetGoogleAuthenticationRequestParameters(System.Uri url)
{
    if (!IsGoogleAuthenticationAPI(url))
    {
        return null;
    }
    var parameters = new CloudImportViewModel.GoogleAuthenticationRequestParameters();
    Obnevio.Mobile.Core.Util.HttpValueCollection query = Obnevio.Mobile.Core.Util.HttpUtility.ParseQueryString(url.Query);
    parameters.ResponseType = query["response_type"];
    parameters.ClientId = query["client_id"];
    parameters.RedirectUri = query["redirect_uri"];
    // Scopes are split on spaces and stay null when the query has no scope.
    parameters.Scopes = query["scope"]?.Split(new char[] { ' ' });
    parameters.State = query["state"];
    return parameters;
}

        public class GoogleAuthenticationRequestParameters
        {
            public string State {get;set;}
            public string ClientId {get;set;}
            public string RedirectUri {get;set;}
            public System.String[] Scopes {get;set;}
            public string ResponseType {get;set;}
        }
    }
}
