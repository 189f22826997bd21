/*
 * Drives single web service classes through the recording transport that the test base exposes as
 * Http. Each test checks the request a service builds (verb, URI, headers, and a JSON or query
 * body) and how the canned reply is mapped back into ResponseData, Error, callbacks and alerts.
 * The constructor points the services at a fixed server, clears the forms server and registers a
 * dialog presenter double that records each message dialog's text in _dialogs, so tests can count
 * alerts. Every send goes through Send, which turns off async sending and waits at most ten
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross;
using Newtonsoft.Json.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Document;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Network.SecureShare;
using Obnevio.Mobile.Core.Network.Session;
using Obnevio.Mobile.Core.Network.Upload;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Xunit;

namespace ObnevioMobile.Tests.Core
{
  /// <summary>
  /// Web services built from their attributes and requests, sent through the registered
  /// IHttpService (a recording test double of the transport), and their replies mapped back.
  /// </summary>
  public class WebServiceTests : CoreAppTest
  {
    /// <summary>
    /// Message text of each dialog passed to the presenter's ShowDialog, in the order the dialogs
    /// are shown.
    /// </summary>
    private readonly List<string> _dialogs = new List<string>();

    public WebServiceTests()
    {
      // BaseWebService holds these URIs statically, and xUnit builds a new instance for each test,
      // so every test starts from this base; the Connection and Annotation paths asserted below
      // begin with it.
      BaseWebService.ServerUri = new Uri("https://docs.example.com/mobile/");
      // Cleared so a forms URI set by one test does not carry over into the next; the forms tests
      // set their own before sending.
      BaseWebService.FormsServerUri = null;
      // The double answers only ShowDialog, and its lambda casts the first argument to
      // MessageDialogViewModel, so every dialog shown in these tests is expected to be a message
      // dialog.
      Mvx.IoCProvider.RegisterSingleton<IDialogViewPresenter>(PlatformDouble.Create<IDialogViewPresenter>(new Dictionary<string, Func<object[], object>>
      {
        { "ShowDialog", a => { _dialogs.Add(((MessageDialogViewModel)a[0]).Message); return "dialog"; } },
      }));
    }

    /// <summary>
    /// Sends on the calling thread, so the alert that follows the callbacks has been raised too
    /// when the call returns.
    /// </summary>
    private static async Task<bool> Send(BaseWebService service)
    {
      // With sending on the calling thread, the callbacks and the alert after them have run by the
      // time SendAsync's task completes, which the _dialogs checks rely on.
      service.ShouldUseAsync = false;
      var sent = service.SendAsync();
      // The test fails here instead of hanging when the send has not finished within ten seconds;
      // once this passes, reading Result does not block.
      Assert.Same(sent, await Task.WhenAny(sent, Task.Delay(TimeSpan.FromSeconds(10))));
      // True means the call ended in error: the error tests assert true and the success tests
      // assert false.
      return sent.Result;
    }

    [Fact]
    public async Task MobileServerCallPostsArgsToItsPathUnderTheConfiguredDirectoryAndUnwrapsD()
    {
      // The payload is wrapped in a "d" object, which the service unwraps into ResponseData, as
      // the assertions on WSVersion and SegmentAccessKey check.
      Http.ReplyBody = "{\"d\":{\"WSVersion\":\"11.0.2\",\"SegmentAccessKey\":\"seg\"}}";
      var service = new GetServerInfoWS { RequestData = new EmptyRequest() };
      var typedCallbacks = 0;
      // A callback typed on the response interface, counted so the test can check that it fires
      // exactly once.
      service.AddResponseCallback((IWebService<GetServerInfoResponse> s) => typedCallbacks++);

      Assert.False(await Send(service));

      // Exactly one request is made, so a successful call triggers no retry or follow-up request.
      var request = Assert.Single(Http.Requests);
      Assert.Equal("POST", request.Verb);
      // The URI is the base, then WebAccessMobileService/Connection.ashx/, then the method name.
      Assert.Equal("https://docs.example.com/mobile/WebAccessMobileService/Connection.ashx/GetServerInfo", request.Uri.AbsoluteUri);
      Assert.Equal("application/json", request.ContentType);
      // Even an EmptyRequest is sent as an object under "args" rather than as null.
      Assert.Equal(JTokenType.Object, JObject.Parse(Http.Bodies[0])["args"].Type);
      Assert.Equal("11.0.2", service.ResponseData.WSVersion);
      Assert.Equal("seg", service.ResponseData.SegmentAccessKey);
      Assert.Equal(1, typedCallbacks);
      Assert.Empty(_dialogs);
    }

    [Fact]
    public async Task ErrorReplyBecomesErrorWithCodeAndMessageAndIsAlertedAfterTheCallbacks()
    {
      // A 500 reply still reaches the transport's success action (see RecordingHttpService); the
      // service itself turns the JSON body into its Error.
      Http.ReplyStatus = HttpStatusCode.InternalServerError;
      // Code 2 and Source 1 in the body come back as Error.Code 2 and ErrorSource.AddOn, as
      // asserted below.
      Http.ReplyBody = "{\"Message\":\"The user name or password is incorrect.\",\"Code\":2,\"Source\":1}";
      var service = new LoginWithDeviceTypeWS { RequestData = new LoginRequest { repository = "Sales", username = "jo", password = "secret" } };
      // Stays -1 if the callback never runs; otherwise it holds how many alerts had been shown
      // when the callback ran.
      var alertsSeenByCallback = -1;
      service.AddResponseCallback((IWebService<LoginResponse> s) => alertsSeenByCallback = _dialogs.Count);

      Assert.True(await Send(service));

      var args = JObject.Parse(Http.Bodies[0])["args"];
      Assert.Equal("Sales", (string)args["repository"]);
      Assert.Equal("jo", (string)args["username"]);
      Assert.Equal("secret", (string)args["password"]);
      // uniqueID is not part of the RequestData set above; the service adds it, and in this test
      // setup it is "device-7".
      Assert.Equal("device-7", (string)args["uniqueID"]);
      Assert.True(service.HasError);
      Assert.Equal(2, service.Error.Code);
      Assert.Equal("The user name or password is incorrect.", service.Error.Message);
      Assert.Equal(Obnevio.Mobile.Core.Model.ErrorSource.AddOn, service.Error.Source);
      // Zero alerts are seen inside the callback and one after it, which shows that the alert
      // follows the callbacks.
      Assert.Equal(0, alertsSeenByCallback);
      Assert.Equal(new[] { "The user name or password is incorrect." }, _dialogs);
    }

    [Fact]
    public void ATypedPasswordRefusedWithCode2EndsTheSignInAfterOneTryWithTheServersMessage()
    {
      Http.ReplyStatus = HttpStatusCode.InternalServerError;
      Http.ReplyBody = "{\"Message\":\"The user name or password is incorrect.\",\"Code\":2,\"Source\":1}";
      // Counts calls of the wrong-password action; exactly one is expected.
      var wrong = 0;
      // A resend after the refusal fails at the transport instead of looping.
      var op = new LogInOperation.LogInOperationBuilder().SetUser("jo").SetPassword("typo")
        .SetDisableRememberMeAction(() => Http.Failure = new LfWebException("resent"))
        .SetPasswordWrongAction(() => wrong++).Build();
      op.Repositories.Add("Sales");

      // LogIn returns before the sign-in ends; WaitUntilFinished gives a task that completes when
      // the operation is done.
      op.LogIn();

      Assert.True(op.WaitUntilFinished().Wait(TimeSpan.FromSeconds(10)));
      // The alert can appear after the operation finishes, so the test polls for up to ten seconds
      // rather than checking at once.
      SpinWait.SpinUntil(() => _dialogs.Count > 0, TimeSpan.FromSeconds(10));
      // A resend would also be recorded, because the double adds each request before checking
      // Failure, so a single request shows the refused sign-in was not retried.
      Assert.Single(Http.Requests);
      Assert.Equal(1, wrong);
      Assert.Equal(new[] { "The user name or password is incorrect." }, _dialogs);
    }

    [Fact]
    public async Task CallbackThatTurnsTheAlertOffSuppressesIt()
    {
      // The DnsFailure status is what makes the service's message the localized
      // MSG_SERVER_NOT_FOUND text asserted below.
      Http.Failure = new LfWebException("no route") { ExceptionStatus = LfWebExceptionStatus.DnsFailure };
      var service = new GetServerInfoWS { RequestData = new EmptyRequest() };
      // The callback runs before the alert is decided, so turning ShouldShowAlert off here means
      // no dialog appears.
      service.AddResponseCallback((IWebService<GetServerInfoResponse> s) => ((BaseWebService)s).ShouldShowAlert = false);

      // A transport failure ends in error just as an error reply does.
      Assert.True(await Send(service));

      Assert.Equal(Obnevio.Mobile.Core.BaseApp.ResourceManager.GetString("MSG_SERVER_NOT_FOUND"), service.Error.Message);
      Assert.Empty(_dialogs);
    }

    [Fact]
    public async Task InCloudModeOnlyACallWithAnAvailableHandlerGoesBareToItsRwsPath()
    {
      // Cloud mode together with a repository GUID sends each call that has a listed handler to
      // the cloud rws root, with the repository header.
      Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud = true;
      Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoGUID = "repo-guid";
      // The handler list maps a key to a path under rws; it lists GetEntryInfo but not
      // GetAnnotations.
      Http.ReplyBody = "{\"d\":{\"IsWhiteList\":true,\"list\":{\"1572868\":\"/repositories/r1/GetEntryInfo\"}}}";
      // Fetching the list is itself a request (Requests[0]), so the GetEntryInfo call below is
      // recorded as Requests[1].
      await Mvx.IoCProvider.Resolve<IRwsManager>().RetrieveApiList("customer-1");

      Http.ReplyBody = "{\"d\":{\"Total\":0,\"Rows\":[]}}";
      var service = new GetEntryInfoWS { RequestData = new GetEntryInfoRequest { entryIds = new List<int> { 1 } } };
      Assert.False(await Send(service));

      // The list comes from the cloud host, not from ServerUri, and the customer id passed in is
      // sent as a header.
      Assert.Equal("https://app.cloud.example/rws/BlueGreen/GetAvalibleHandlers", Http.Requests[0].Uri.AbsoluteUri);
      Assert.Equal("customer-1", Http.Requests[0].Headers["X-Lf-Acs-CustomerId"]);
      // The listed path is appended to the cloud host's rws root.
      Assert.Equal("https://app.cloud.example/rws/repositories/r1/GetEntryInfo", Http.Requests[1].Uri.AbsoluteUri);
      Assert.Equal("POST", Http.Requests[1].Verb);
      Assert.Equal("repo-guid", Http.Requests[1].Headers["X-Lf-Repo-ID"]);
      // The body is bare: the request's fields sit at the top level, not under "args".
      Assert.Equal(new[] { 1 }, JObject.Parse(Http.Bodies[1])["entryIds"].ToObject<int[]>());

      Http.ReplyBody = "{\"d\":{\"Annotations\":[]}}";
      // GetAnnotations has no listed handler, so even in cloud mode it takes the classic ServerUri
      // path with the args wrapper.
      Assert.False(await Send(new GetAnnotationsWS { RequestData = new GetAnnotationsRequest { documentId = 1 } }));
      Assert.Equal("https://docs.example.com/mobile/WebAccessMobileService/Annotation.ashx/GetAnnotations", Http.Requests[2].Uri.AbsoluteUri);
      Assert.Equal(1, (int)JObject.Parse(Http.Bodies[2])["args"]["documentId"]);
    }

    [Fact]
    public async Task FormsCallPostsTheBareRequestReadsABareReplyAndTakesItsErrorFromTheErrorPage()
    {
      BaseWebService.FormsServerUri = new Uri("https://forms.example.com/Forms/");
      // Forms replies are bare JSON with no "d" wrapper.
      Http.ReplyBody = "{\"Successes\":[\"12\"],\"Failures\":[]}";
      var claim = new ClaimTasksWS { RequestData = new SimpleDC { Int = 12 } };
      Assert.False(await Send(claim));
      Assert.Equal("https://forms.example.com/Forms/webapi/v1/task/ClaimTasks", Http.Requests[0].Uri.AbsoluteUri);
      // The property Int is written as the camel-cased key "int".
      Assert.Equal(12, (int)JObject.Parse(Http.Bodies[0])["int"]);
      Assert.Equal(new[] { "12" }, claim.ResponseData.Successes);

      // For an HTML error page, the message is taken from the page title, the code from the HTTP
      // status (500) and the source is Forms.
      Http.ReplyStatus = HttpStatusCode.InternalServerError;
      Http.ReplyContentType = "text/html";
      Http.ReplyBody = "<html><head><title>Error: the task is already claimed</title></head><body></body></html>";
      var again = new ClaimTasksWS { RequestData = new SimpleDC { Int = 12 } };
      Assert.True(await Send(again));
      Assert.Equal("Error: the task is already claimed", again.Error.Message);
      Assert.Equal(Obnevio.Mobile.Core.Model.ErrorSource.Forms, again.Error.Source);
      Assert.Equal(500, again.Error.Code);
    }

    [Fact]
    public async Task QueryServiceSendsItsRequestAsQueryParametersAndKeepsTheReplyText()
    {
      // A text reply is kept as a string in ResponseData rather than parsed.
      Http.ReplyContentType = "text/plain";
      Http.ReplyBody = "done";
      var service = new GetThumbnailWS
      {
        RequestData = new GetThumbnailRequest { RepositoryName = "Sales & Co", EntryID = 12, PageNumber = 3, ShowAnnotations = true, Width = 200 },
      };
      var callbacks = 0;
      // A callback on the untyped IWebService also fires once.
      service.AddResponseCallback((IWebService s) => callbacks++);

      Assert.False(await Send(service));

      // Each property maps to a short query key. The repository name is percent-encoded (space as
      // %20, & as %26), a true bool is written "true", and a key with no value given still appears
      // empty (exanno=).
      Assert.Equal("https://docs.example.com/mobile/thumbnail.aspx?r=Sales%20%26%20Co&i=12&p=3&showanno=true&exanno=&w=200", Http.Requests[0].Uri.AbsoluteUri);
      Assert.Equal("GET", Http.Requests[0].Verb);
      Assert.Equal("done", service.ResponseData);
      Assert.Equal(1, callbacks);
    }

    [Fact]
    public async Task CallsSendTheFiltersAndRepositoryTheirCallersGiveToTheirOwnPaths()
    {
      BaseWebService.FormsServerUri = new Uri("https://forms.example.com/Forms/");
      Http.ReplyBody = "{\"totalCount\":0,\"instances\":[]}";
      // This service needs no RequestData; FilterByBpIds goes into the query with its comma
      // encoded as %2C.
      Assert.False(await Send(new GetInstancesWS { FilterByBpIds = "3,7" }));
      Assert.Contains("filterByBpIds=3%2C7", Http.Requests[0].Uri.Query);

      Http.ReplyBody = "{\"d\":true}";
      // The repository given to the constructor becomes the only query parameter.
      Assert.False(await Send(new RevokeSharesWS("Sales") { RequestData = new RevokeSharesRequest { Recipients = new ShareRecipient[0] } }));
      Assert.Equal("?repository=Sales", Http.Requests[1].Uri.Query);

      Assert.False(await Send(new LogOutFromRepositoryWS { RequestData = new LogOutFromRepositoryRequest { repository = "Sales" } }));
      Assert.Equal("https://docs.example.com/mobile/WebAccessMobileService/Connection.ashx/LogOutFromRepository", Http.Requests[2].Uri.AbsoluteUri);
    }

    [Fact]
    public async Task AnRwsUploadOfAFileThatCannotBeReadFailsWithoutBeingSent()
    {
      // The ContentPath points to a file that does not exist.
      var upload = new RWSUploadWS();
      upload.Files.Add(new FileUploadRequestEntry { FileName = "contract.pdf", ContentType = "application/pdf", ContentPath = "gone/contract.pdf", DocId = 12 });

      // The upload ends in error before any request reaches the transport, as the empty Requests
      // list below shows.
      Assert.True(await Send(upload));

      Assert.Empty(Http.Requests);
    }
  }
}
