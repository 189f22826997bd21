using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json.Linq;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Xunit;

namespace ObnevioMobile.Tests.Core
{
  /// <summary>
  /// One short case per job that talks to the mobile or the forms server, through the listings,
  /// managers and operations the app resolves; the server is the recording transport with a canned
  /// reply, and the user's dialog answers are given by the test.
  /// </summary>
  public class ServerJobTests : CoreAppTest
  {
    private readonly List<string> _dialogs = new List<string>();
    private string _typedText;

    public ServerJobTests()
    {
      Mvx.IoCProvider.RegisterSingleton<IDialogViewPresenter>(PlatformDouble.Create<IDialogViewPresenter>(new Dictionary<string, Func<object[], object>>
      {
        { "ShowDialog", a => ShowDialog(a[0], (Delegate)a[1]) },
        { "ShowToast", a => { _dialogs.Add("toast: " + a[0]); return null; } },
      }));
      BaseWebService.ServerUri = new Uri("https://docs.example.com/mobile/");
      BaseWebService.FormsServerUri = null;
      var user = Mvx.IoCProvider.Resolve<IUserSettingsManager>();
      user.RepoGUID = "repo-1";
      user.UserSID = "S-1";
    }

    /// <summary>
    /// The user types the prepared text into a text box dialog; message dialogs are recorded.
    /// </summary>
    private string ShowDialog(object dialog, Delegate callback)
    {
      if (dialog is TextboxDialogViewModel textbox)
      {
        _dialogs.Add(textbox.Title + ": " + textbox.Text);
        callback.DynamicInvoke(new TextboxDialogResult { Text = _typedText });
      }
      else
      {
        _dialogs.Add(((MessageDialogViewModel)dialog).Message);
      }
      return "dialog";
    }

    /// <summary>
    /// Waits for what the app does when the reply has arrived (calls are sent off the calling thread).
    /// </summary>
    private void WaitUntil(Func<bool> condition)
    {
      var clock = Stopwatch.StartNew();
      while (!condition())
      {
        Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "timed out; alerts: " + string.Join(" | ", _dialogs));
        Thread.Sleep(10);
      }
    }
  }
}
