using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Login;
using Obnevio.Mobile.Droid.Util;
using ObnevioMobile.Tests.Core;
using RepositoryServer;
using Xunit;

namespace ObnevioMobile.Tests.Server
{
  /// <summary>
  /// The core app as the Android setup starts it, with 002's RestClient as its transport, against
  /// the repository server stand-in started in the test process on a free port (user "admin" with
  /// password "secret", repository "Repo1", the test's content folder). Screens the app shows and
  /// dialogs it opens are recorded; the test answers the dialogs.
  /// </summary>
  public abstract class ServerAppTest : CoreAppTest
  {
    protected const string User = "admin";
    protected const string Password = "secret";
    protected const string RepositoryName = "Repo1";

    private readonly ClosingTransport _transport = new ClosingTransport();
    private RepositoryServer.Server _server;

    /// <summary>The view models the app has shown, in order.</summary>
    protected readonly List<IMvxViewModel> Shown = new List<IMvxViewModel>();
    /// <summary>The dialogs the app has opened, in order.</summary>
    protected readonly DialogAnswers Dialogs = new DialogAnswers();
    /// <summary>The folder the server's first repository is filled from; tests add files before StartServer.</summary>
    protected readonly string Content;
    /// <summary>The version the forms server reports (--forms-version); its default when null.</summary>
    protected string FormsVersion;

    protected override IHttpService HttpService => _transport;
    protected override bool QuietPlatform => true;

    protected ServerAppTest()
    {
      // As in a new process, no operation of an earlier test holds a queue (the queues are static;
      // one whose end ran after its test's container was gone never freed its slot).
      ConcurrentOperation.CancelAllOperationsRecursive(true);
      // Nor polls the task count (a static until sign-out), so a forms sign-in starts its own.
      Obnevio.Mobile.Core.Operation.FormOperation.PollTaskCountOperation.StopPolling();
      Content = Path.Combine(Folder, "content");
      Directory.CreateDirectory(Content);
      Mvx.IoCProvider.RegisterSingleton<IDialogViewPresenter>(Dialogs);
      Mvx.IoCProvider.RegisterSingleton<INLogUtil>(PlatformDouble.Create<INLogUtil>(null));
      Mvx.IoCProvider.RegisterSingleton<IStringUtil>(new StringUtil());
      Mvx.IoCProvider.RegisterSingleton<IAppConfigUtil>(PlatformDouble.Create<IAppConfigUtil>(null));
      Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(PlatformDouble.Create<IMvxViewPresenter>(new Dictionary<string, Func<object[], object>>
      {
        { "Show", a => { lock (Shown) Shown.Add((a[0] as MvxViewModelInstanceRequest)?.ViewModelInstance); return Task.FromResult(true); } },
        { "Close", a => Task.FromResult(true) },
        { "ChangePresentation", a => Task.FromResult(true) },
        { "AddPresentationHintHandler", a => null },
      }));
    }

    /// <summary>The running server (started on first use).</summary>
    protected RepositoryServer.Server Server => _server ?? StartServer();

    /// <summary>
    /// Starts the server with the content folder and, if given, a definitions file; with forms,
    /// its repository list offers the forms server on the same listener (the app signs in to both).
    /// </summary>
    protected RepositoryServer.Server StartServer(string definitions = null, bool forms = false)
    {
      var options = new ServerOptions { Port = 0, Content = Content, Definitions = definitions, Forms = forms };
      options.Users[User] = Password;
      options.Repositories.Add(RepositoryName);
      options.FormsVersion = FormsVersion ?? options.FormsVersion;
      _server = new RepositoryServer.Server(options);
      _server.Start();
      return _server;
    }

    /// <summary>What the user types into the server field: "localhost:PORT".</summary>
    protected string ServerAddress => "localhost:" + Server.Port;

    /// <summary>The last shown view model of the type.</summary>
    protected T ShownLast<T>() where T : class
    {
      lock (Shown)
        return Shown.OfType<T>().LastOrDefault();
    }

    /// <summary>Waits for the condition (replies arrive off the calling thread).</summary>
    protected void WaitUntil(Func<bool> condition, int seconds = 60)
    {
      var clock = Stopwatch.StartNew();
      while (!condition())
      {
        Assert.True(clock.Elapsed < TimeSpan.FromSeconds(seconds), "timed out; dialogs: " + string.Join(" | ", Dialogs.Log));
        Thread.Sleep(20);
      }
    }

    /// <summary>
    /// Starts the app and signs in as a user does on the sign-in screen: the server address,
    /// Next, the user name and password, Next; returns the view model shown after sign-in. Without
    /// a sign-in screen given, the app is started first.
    /// </summary>
    protected IMvxViewModel SignIn(string password = Password, OnBoardingViewModel onBoarding = null)
    {
      onBoarding ??= StartApp();
      onBoarding.ServerUrl = ServerAddress;
      onBoarding.NextCommand.Execute(null);
      WaitUntil(() => onBoarding.CurrentStage == OnBoardingViewModel.LoginInterfaceStage.CredentialInput);
      onBoarding.Username = User;
      onBoarding.Password = password;
      int before = Shown.Count;
      onBoarding.NextCommand.Execute(null);
      WaitUntil(() => Shown.Count > before);
      return Shown.Last();
    }

    /// <summary>
    /// Runs a screen's sign-out command (its confirmation answered by the test) and waits until
    /// the app has signed out and closed its screens, back to the sign-in screen.
    /// </summary>
    protected void SignOut(System.Windows.Input.ICommand logoutCommand)
    {
      int closed = 0;
      using (Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<ClearContentViewMessage>(m => Interlocked.Increment(ref closed), MvxReference.Strong))
      {
        logoutCommand.Execute(null);
        WaitUntil(() => closed > 0);
      }
    }

    /// <summary>Waits until the app's requests in flight have their replies (ten seconds at most).</summary>
    protected void WaitForReplies()
    {
      _transport.WaitForReplies(TimeSpan.FromSeconds(10));
    }

    /// <summary>Runs the app start, which shows the sign-in screen; returns its view model.</summary>
    protected OnBoardingViewModel StartApp()
    {
      Mvx.IoCProvider.Resolve<IMvxAppStart>().StartAsync().GetAwaiter().GetResult();
      var onBoarding = ShownLast<OnBoardingViewModel>();
      Assert.NotNull(onBoarding);
      return onBoarding;
    }

    /// <summary>
    /// The app's background work outlives the test: its transport closes first (the replies still
    /// in flight reach the app no more), the server stops, and the requests end before the app's
    /// container goes.
    /// </summary>
    public override void Dispose()
    {
      _transport.Close();
      _server?.Dispose();
      _transport.WaitForReplies(TimeSpan.FromSeconds(10));
      base.Dispose();
    }

    /// <summary>
    /// 002's RestClient, which the test closes when it ends: what the app sends after that is not
    /// sent, a reply that comes after that is not handed to the app, and the requests in flight
    /// can be waited for.
    /// </summary>
    private sealed class ClosingTransport : IHttpService
    {
      private readonly RestClient _client = new RestClient();
      private int _inFlight;
      private volatile bool _closed;

      public void Close()
      {
        _closed = true;
      }

      public void WaitForReplies(TimeSpan timeout)
      {
        var clock = Stopwatch.StartNew();
        while (Volatile.Read(ref _inFlight) > 0 && clock.Elapsed < timeout)
          Thread.Sleep(20);
      }

      public void MakeRequest(RestRequest restRequest, Action<RestResponse> successAction, Action<Exception> errorAction, Action<DownloadProgressChangedEventArgs> progressAction)
      {
        if (_closed)
          return;
        Interlocked.Increment(ref _inFlight);
        _client.MakeRequest(restRequest,
          response => { try { if (!_closed) successAction(response); } finally { Interlocked.Decrement(ref _inFlight); } },
          error => { try { if (!_closed) errorAction(error); } finally { Interlocked.Decrement(ref _inFlight); } },
          progressAction);
      }

      public void Cancel(RestRequest restRequest) => _client.Cancel(restRequest);
      public void SetCookie(Uri uri, string name, string value) => _client.SetCookie(uri, name, value);
      public string GetCookie(Uri uri, string name) => _client.GetCookie(uri, name);
      public void SetCookies(Uri uri, string cookieHeader) => _client.SetCookies(uri, cookieHeader);
      public string GetCookies(Uri uri) => _client.GetCookies(uri);
      public void TrustHost(string host) => _client.TrustHost(host);
      public void ResetTrustHost() => _client.ResetTrustHost();
      public void SyncASPSessionCookie() => _client.SyncASPSessionCookie();

      public event Action<HttpProgress> Progress
      {
        add => _client.Progress += value;
        remove => _client.Progress -= value;
      }
    }

    /// <summary>
    /// The dialog presenter the Android project registers, as a test double: each dialog is
    /// recorded and answered by the test's answer for its type (or a default result).
    /// </summary>
    public class DialogAnswers : IDialogViewPresenter
    {
      private readonly Dictionary<Type, Queue<Func<object, BaseDialogResult>>> _answers = new Dictionary<Type, Queue<Func<object, BaseDialogResult>>>();
      public readonly List<object> Shown = new List<object>();
      public readonly List<string> Log = new List<string>();

      /// <summary>The next dialog of the view model type gets this answer.</summary>
      public void Answer<TDialog>(Func<TDialog, BaseDialogResult> answer)
      {
        lock (_answers)
        {
          if (!_answers.TryGetValue(typeof(TDialog), out var queue))
            _answers[typeof(TDialog)] = queue = new Queue<Func<object, BaseDialogResult>>();
          queue.Enqueue(d => answer((TDialog)d));
        }
      }

      public string ShowDialog<TResult>(BaseDialogViewModel<TResult> vm, Action<TResult> callback = null) where TResult : BaseDialogResult, new()
      {
        Func<object, BaseDialogResult> answer = null;
        lock (_answers)
        {
          Shown.Add(vm);
          Log.Add(vm.GetType().Name + ": " + (vm as MessageDialogViewModel)?.Message);
          if (_answers.TryGetValue(vm.GetType(), out var queue) && queue.Count > 0)
            answer = queue.Dequeue();
        }
        if (answer != null)
          callback?.Invoke((TResult)answer(vm));
        return "dialog-" + Shown.Count;
      }

      public Task<TResult> ShowDialogAsync<TResult>(BaseDialogViewModel<TResult> vm, CancellationTokenSource cancellationTokenSource = null) where TResult : BaseDialogResult, new()
      {
        var result = new TaskCompletionSource<TResult>();
        ShowDialog(vm, r => result.TrySetResult(r));
        return result.Task;
      }

      public void CloseDialog(string token)
      {
      }

      public void CloseAllDialogs(Type viewModelType)
      {
      }

      public void SwitchDialog(string token, object dialog)
      {
      }

      public void ShowToast(string text, ToastType tt, ToastDuration duration = ToastDuration.Long)
      {
        lock (_answers)
          Log.Add("toast: " + text);
      }

      public bool HasProgressDialogRunning => false;
    }
  }
}
