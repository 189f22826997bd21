using System;
using System.Collections.Generic;
using System.IO;
using HttpStatusCode = System.Net.HttpStatusCode;
using System.Text;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Rest;

namespace ObnevioMobile.Tests.Core
{
  /// <summary>
  /// A test double of the transport (IHttpService): it records each request with its body as
  /// written, and answers with the canned reply, as the real client does: a reply of any HTTP
  /// status goes to the success action, a transport failure to the error action.
  /// </summary>
  public class RecordingHttpService : IHttpService
  {
    public readonly List<RestRequest> Requests = new List<RestRequest>();
    public readonly List<string> Bodies = new List<string>();

    public HttpStatusCode ReplyStatus = HttpStatusCode.OK;
    public string ReplyContentType = "application/json";
    public string ReplyBody = "{\"d\":null}";
    public Exception Failure;

    public void MakeRequest(RestRequest restRequest, Action<RestResponse> successAction, Action<Exception> errorAction, Action<DownloadProgressChangedEventArgs> progressAction)
    {
      Requests.Add(restRequest);
      using (var body = new MemoryStream())
      {
        if (restRequest.NeedsRequestStream)
        {
          restRequest.ProcessRequestStream(body);
        }
        Bodies.Add(Encoding.UTF8.GetString(body.ToArray()));
      }
      if (Failure != null)
      {
        errorAction(Failure);
        return;
      }
      var bytes = Encoding.UTF8.GetBytes(ReplyBody);
      successAction(new RestResponse
      {
        StatusCode = ReplyStatus,
        ContentType = ReplyContentType,
        ContentLength = bytes.Length,
        Stream = new MemoryStream(bytes),
      });
    }

    public void Cancel(RestRequest restRequest)
    {
    }

    public void SetCookie(Uri uri, string name, string value)
    {
    }

    public string GetCookie(Uri uri, string name)
    {
      return null;
    }

    public void SetCookies(Uri uri, string cookieHeader)
    {
    }

    public string GetCookies(Uri uri)
    {
      return null;
    }

    public event Action<HttpProgress> Progress;

    public void TrustHost(string host)
    {
    }

    public void ResetTrustHost()
    {
    }

    public void SyncASPSessionCookie()
    {
    }
  }
}
