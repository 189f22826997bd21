using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Firebase.Iid;
using Firebase.Messaging;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.Services;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.BusinessProcess;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Forms;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Droid.Util;
using ObnevioMobile.Tests.Core;
using Xunit;

namespace ObnevioMobile.Tests.Server
{
  /// <summary>
  /// Repository workflows, forms, tasks, process history, offline forms, push
  /// notifications, the widget and links, against the server stand-in with a definitions file of
  /// two processes (the second with two fields and an approval step for the signed-in user in a
  /// team) and a team.
  /// </summary>
  public class FormsTests : ServerAppTest
  {
    private const string Definitions = @"{
  ""teams"": [ { ""name"": ""Approvers"", ""members"": [ ""admin"" ], ""admins"": [ ""admin"" ] } ],
  ""processes"": [
    { ""name"": ""Sick note"", ""fields"": [ { ""name"": ""Days"", ""type"": ""number"" } ] },
    { ""name"": ""Leave request"", ""instructions"": ""Ask a week ahead."",
      ""fields"": [ { ""name"": ""Reason"" }, { ""name"": ""Days"", ""type"": ""number"", ""required"": true } ],
      ""steps"": [ { ""name"": ""Approval"", ""user"": ""admin"", ""team"": ""Approvers"" } ] }
  ]
}";

    public FormsTests()
    {
      Mvx.IoCProvider.RegisterSingleton<IGalleryProxy>(PlatformDouble.Create<IGalleryProxy>(null));
      Mvx.IoCProvider.RegisterSingleton<IDateTimeUtil>(new DateTimeUtil());
      // The Android project's screen lookup, with no activity on top.
      Mvx.IoCProvider.RegisterSingleton<IViewModelUtil>(PlatformDouble.Create<IViewModelUtil>(new Dictionary<string, Func<object[], object>> { { "ShouldShowEntry", a => true } }, quiet: true));
      // The Android project's file store, for the saved pages of offline forms.
      Mvx.IoCProvider.RegisterSingleton<MvvmCross.Platforms.Android.IMvxAndroidGlobals>(PlatformDouble.Create<MvvmCross.Platforms.Android.IMvxAndroidGlobals>(new Dictionary<string, Func<object[], object>> { { "get_ApplicationContext", a => Android.App.Application.Context } }));
      Mvx.IoCProvider.RegisterSingleton<IAbsoluteFileStore>(new AbsoluteFileStore());
    }

    private void StartWithDefinitions(bool forms = true, string definitions = Definitions)
    {
      var file = Path.Combine(Folder, "definitions.json");
      File.WriteAllText(file, definitions);
      StartServer(file, forms);
    }

    /// <summary>Signs in to both servers and opens the forms list, loaded.</summary>
    private FormListingViewModel OpenFormsList(string definitions = Definitions)
    {
      StartWithDefinitions(true, definitions);
      var listing = Assert.IsType<FolderListingViewModel>(SignIn());
      listing.ShowFormsCommand.Execute(new MenuItemPosition(2, 0));
      var forms = ShownLast<FormListingViewModel>();
      WaitUntil(() => forms.Initialized && forms.TotalRows == 2 && Enumerable.Range(0, 2).All(i => forms[i]?.Entity != null));
      return forms;
    }

    /// <summary>
    /// The web view's part, which the stand-in web view does not do: loads the form page with the
    /// forms cookie the app's client holds, fills the fields and posts the form; returns where the server redirects.
    /// </summary>
    private Uri SubmitPage(string url, Dictionary<string, string> values, string action = "Submit")
    {
      var ticket = HttpService.GetCookie(new Uri(url), ".LFFORMSAUTH");
      using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false }))
      {
        client.DefaultRequestHeaders.Add("Cookie", ".LFFORMSAUTH=" + ticket);
        var page = client.GetStringAsync(url).Result;
        var form = new Dictionary<string, string>(values)
        {
          ["uqid"] = Regex.Match(page, "name=\"uqid\" value=\"([^\"]+)\"").Groups[1].Value,
          ["action"] = action,
        };
        var target = Regex.Match(page, "<form id=\"form1\" method=\"post\" action=\"([^\"]+)\"").Groups[1].Value;
        var reply = client.PostAsync(new Uri(new Uri(url), target), new FormUrlEncodedContent(form)).Result;
        return reply.Headers.Location;
      }
    }

    [Fact]
    public void AWorkflowStartedOnAnEntryShowsInTheEntrysProcessHistory()
    {
      File.WriteAllText(Path.Combine(Content, "invoice.txt"), "total 12");
      StartWithDefinitions(forms: false);
      var listing = Assert.IsType<FolderListingViewModel>(SignIn());
      WaitUntil(() => listing.Initialized && listing.TotalRows == 1);

      listing.ToggleEntrySelection(listing[0]);
      listing.BusinessProcessCommand.Execute(null);
      var detail = ShownLast<BusinessProcessDetailViewModel>();
      WaitUntil(() => detail.HasError);
      detail.StartCommand.Execute(null);
      var start = ShownLast<BusinessProcessStartViewModel>();
      WaitUntil(() => start.Initialized);
      Assert.Equal(new[] { "Leave request", "Sick note" }, start.BpList.Select(r => r.Name));
      Dialogs.Answer<MessageDialogViewModel>(d => new MessageDialogResult());
      start.BpList[0].StartBpCommand.Execute(null);

      WaitUntil(() => detail.Initialized && detail.CurrentInfo.Title == "Leave request");
      Assert.Equal(new[] { "Approval" }, detail.CurrentInfo.Instructions.Select(i => i.StepName));
      Assert.Contains("invoice", detail.HistoryItems.Single().Description);
    }

    [Fact]
    public void AFormOpenedFromTheFormsListIsSubmittedAndTheServersRedirectClosesIt()
    {
      var forms = OpenFormsList();
      Assert.Equal(new[] { "Leave request", "Sick note" }, Enumerable.Range(0, 2).Select(i => forms[i].Title));

      forms.EntryClick(forms[0]);
      var form = ShownLast<FormViewModel>();
      WaitUntil(() => form.Url != null);
      Assert.StartsWith("http://" + ServerAddress + "/Forms/2?t=", form.Url);
      var redirect = SubmitPage(form.Url, new Dictionary<string, string> { ["Field1"] = "Holiday", ["Field2"] = "3" });

      Assert.False(form.PageShouldLoad(redirect));
      Assert.True(form.Submitted);
      var instance = Server.State.Forms.Instances.Single();
      Assert.Equal("3", instance.Data["Field2"]);
      Assert.Equal("Approval", instance.Current.Name);
    }

    /// <summary>Opens the leave request from the forms list and submits it; returns the forms list.</summary>
    private FormListingViewModel SubmitLeaveRequest()
    {
      var forms = OpenFormsList();
      forms.EntryClick(forms[0]);
      var form = ShownLast<FormViewModel>();
      WaitUntil(() => form.Url != null);
      SubmitPage(form.Url, new Dictionary<string, string> { ["Field1"] = "Holiday", ["Field2"] = "3" });
      return forms;
    }

    [Fact]
    public void TheApprovalTaskIsClaimedReleasedGivenADueDateAndApprovedFromTheTaskList()
    {
      var forms = SubmitLeaveRequest();
      var resume = Server.State.Forms.Resumes.Single();
      forms.ShowTasksCommand.Execute(new MenuItemPosition(3, 0));
      var tasks = ShownLast<TaskListingViewModel>();
      // The list opens on the owned tab; the available tab is tapped once its reply has been
      // handled, as a reply still being handled when the tab's refresh clears the list would mark
      // the new list complete before its request goes out.
      WaitUntil(() => tasks.Initialized);
      WaitForReplies();
      tasks.TaskAvailableTabCommand.Execute(null);
      WaitUntil(() => tasks.Initialized && tasks.TotalRows == 1 && tasks[0]?.WorkerResume != null, 60);

      tasks.ToggleItemCommand.Execute(tasks[0]);
      Assert.True(tasks.CanClaim);
      tasks.ClaimTaskCommand.Execute(null);
      WaitUntil(() => resume.Owner == User);

      tasks.TaskOwnedTabCommand.Execute(null);
      WaitUntil(() => tasks.Initialized && tasks.TotalRows == 1 && tasks[0]?.WorkerResume?.Owner != null);
      Dialogs.Answer<ReleaseTaskConfirmDialogViewModel>(d => new ReleaseTaskConfirmDialogResult { KeepDraft = true });
      tasks.ToggleItemCommand.Execute(tasks[0]);
      tasks.UnclaimTaskCommand.Execute(null);
      WaitUntil(() => resume.Owner == null);

      tasks.TaskAvailableTabCommand.Execute(null);
      WaitUntil(() => tasks.Initialized && tasks.TotalRows == 1 && tasks[0]?.WorkerResume?.Owner == null);
      Dialogs.Answer<EditDueDateDialogViewModel>(d => new EditDueDateDialogResult { Date = new DateTime(2030, 5, 17), Time = new TimeSpan(14, 30, 0) });
      tasks.ToggleItemCommand.Execute(tasks[0]);
      Assert.True(tasks.CanEditDueDate);
      tasks.EditDueDateTaskCommand.Execute(null);
      WaitUntil(() => resume.DueDate != null);
      Assert.Equal(new DateTime(2030, 5, 17, 14, 30, 0), resume.DueDate);

      WaitUntil(() => tasks.Initialized && tasks.TotalRows == 1 && tasks[0]?.WorkerResume?.DueDate != null);
      tasks.ToggleItemCommand.Execute(tasks[0]);
      Assert.True(tasks.CanDirectApproveFor(tasks[0]));
      tasks.DirectApproveCommand.Execute(null);
      WaitUntil(() => resume.Done);
      Assert.True(resume.Instance.IsComplete);
      Assert.Equal("Approve", resume.Instance.History.Last().Action);
    }

    [Fact]
    public void TheHistoryListsTheSubmittedInstanceWithItsStartAndItsApprovalStep()
    {
      // The menu lists the history for forms servers below 10.3.
      FormsVersion = "10.2";
      var forms = SubmitLeaveRequest();
      forms.MenuItems.Values.SelectMany(items => items).Single(item => item.StackType == ViewModelStackType.History).Command.Execute(null);
      var history = ShownLast<MainInstanceListingViewModel>();
      WaitUntil(() => history.Initialized && history.TotalRows == 1 && history[0]?.Entity != null);
      Assert.Equal("Leave request", history[0].Entity.BPName);

      history.EntryClick(history[0]);
      var information = ShownLast<InstanceInformationViewModel>();
      WaitUntil(() => information.Histories.Count == 2);
      Assert.Equal(new[] { "Approval", "Submit" }, information.Histories.Select(h => h.StepName));
      Assert.True(information.Histories[0].IsRunning);
      Assert.True(information.Histories[1].IsCompleted);
      WaitUntil(() => information.Summary.Count == 2);
      Assert.Equal("3", information.Summary.Single(s => s.Name == "Days").Values.Single().PlainText);
    }

    [Fact]
    public void TheMenuOfBothServersHasTheTeamRowWhichListsTheUsersTeam()
    {
      StartWithDefinitions();
      Assert.IsType<FolderListingViewModel>(SignIn());

      var home = Mvx.IoCProvider.IoCConstruct<HomeViewModel>();
      home.UpdateMenuItems();
      var team = home.MenuItems.Values.SelectMany(items => items).Single(item => item.StackType == ViewModelStackType.Team);
      team.Command.Execute(team.Position);

      WaitUntil(() => ShownLast<TeamListingViewModel>() != null);
      var teams = ShownLast<TeamListingViewModel>();
      WaitUntil(() => teams.Listing.Any());
      Assert.Equal("Approvers", Assert.Single(teams.Listing).Name);
    }

    [Fact]
    public void APushForTheNewApprovalTaskShowsANotificationThatOpensTheTask()
    {
      // The sign-in starts 002's notification service, which subscribes the forms server with the
      // Firebase stand-in's registration token; the test's device double answers the rest.
      var device = Mvx.IoCProvider.Resolve<IDeviceUtil>();
      var answers = typeof(IDeviceUtil).GetMethods().GroupBy(m => m.Name).ToDictionary(g => g.Key, g => (Func<object[], object>)(a => g.First().Invoke(device, a)));
      answers["StartFormNotificationService"] = a => { new DeviceUtil().StartFormNotificationService(); return null; };
      Mvx.IoCProvider.RegisterSingleton<IDeviceUtil>(PlatformDouble.Create<IDeviceUtil>(answers));
      var forms = OpenFormsList();
      var token = FirebaseInstanceId.Instance.Token;
      WaitUntil(() => Server.State.FormsSubscriptions.Values.Any(s => s.RegToken == token));
      forms.EntryClick(forms[0]);
      var form = ShownLast<FormViewModel>();
      WaitUntil(() => form.Url != null);
      SubmitPage(form.Url, new Dictionary<string, string> { ["Field1"] = "Holiday", ["Field2"] = "3" });
      var resume = Server.State.Forms.Resumes.Single();
      var push = Server.State.Pushes.Single(p => p.Token == token);

      // The cloud delivers the message; the app's messaging service posts a notification that
      // keeps its content intent.
      Assert.True(FirebaseMessaging.Deliver(new RemoteMessage("forms", push.Data)));
      var manager = (Android.App.NotificationManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.NotificationService);
      var posted = manager.GetActiveNotifications().Select(n => n.Notification).Single(n => n.Text == resume.Instance.Title);
      Assert.Equal("Approval", posted.Title);
      Assert.NotNull(posted.ContentIntent);

      // What the notification's activity does with the message when it is opened.
      var notification = new NotificationViewModel();
      notification.Initialize(push.Data["message"]);
      Assert.Equal("Approval", notification.Title);
      notification.OpenNotificationCommand.Execute(null);

      WaitUntil(() => ShownLast<FormViewModel>() != form);
      var task = ShownLast<FormViewModel>();
      WaitUntil(() => task.Url != null);
      Assert.Contains("form/avsubmission?instanceId=", task.Url);
      Assert.Contains("routingResumeId=" + resume.Id, task.Url);
    }

    [Fact]
    public void ALinkToAFolderOpensItInTheSignedInRepository()
    {
      Directory.CreateDirectory(Path.Combine(Content, "Invoices"));
      File.WriteAllText(Path.Combine(Content, "Invoices", "march.txt"), "total 12");
      StartWithDefinitions(forms: false);
      var root = Assert.IsType<FolderListingViewModel>(SignIn());
      WaitUntil(() => root.Initialized && root.TotalRows == 1 && root[0]?.Entity != null);
      var folder = root[0].Entity.EntryID;

      new UrlViewModel().ProcessCustomUrl("lfmobile://" + ServerAddress + "/mobile/browse.aspx?db=" + RepositoryName + "#id=" + folder + ";view=browser");

      WaitUntil(() => Shown.OfType<FolderListingViewModel>().Count() > 1);
      var opened = ShownLast<FolderListingViewModel>();
      WaitUntil(() => opened.Initialized && opened.TotalRows == 1);
      Assert.Equal("march", opened[0].Entity.Name);

      // A secure forms link names its repository server, which is reached over https too.
      var link = new LinkParameters().ParseLfMobileUrl(new Uri("lfmobilesforms://" + ServerAddress + "/forms/#lfms=" + ServerAddress + "%2Fmobile"));
      Assert.Equal("https://" + ServerAddress + "/mobile", link.Server);
    }

    [Fact]
    public void AFormMadeOfflineIsFilledFromItsSavedPageAndItsSubmissionIsSent()
    {
      var forms = OpenFormsList(Definitions.Replace("\"name\": \"Leave request\",", "\"name\": \"Leave request\", \"autoOffline\": true,"));
      var offline = Mvx.IoCProvider.Resolve<IOfflineFormManager>();
      var formsUrl = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormUrl;
      // The sync the sign-in starts ends first (its toast), as a user sees before choosing.
      WaitUntil(() => Dialogs.Log.ToArray().Contains("toast: UI_SYNC_DONE"));
      Assert.True(forms.CanMakeOfflineFor(forms[0]));
      // Where offline copies go, asked once: the device, not an SD card.
      Dialogs.Answer<MessageDialogViewModel>(d => new MessageDialogResult { IsCanceled = true });
      // The sync has made the form offline already (autoOffline); the copy made here replaces that
      // one, and the form is opened once it has, so that no replacement runs beside the submission.
      var synced = offline.GetOfflineForm(2, formsUrl);
      forms.MakeOffline(new[] { forms[0] });
      WaitUntil(() => offline.GetOfflineForm(2, formsUrl) is var copy && copy != null && copy != synced, 60);
      WaitForReplies();

      forms.NewInstanceCommand.Execute(null);
      var saved = ShownLast<OfflineFormListingViewModel>();
      WaitUntil(() => saved.Initialized && saved.TotalRows == 1 && saved[0] != null);
      saved.EntryClick(saved[0]);
      var form = ShownLast<FormViewModel>();
      WaitUntil(() => form.Url != null);
      Assert.True(form.IsOffline);
      Assert.EndsWith("index.html", form.Url);
      // A modern form's comment goes into the body whole, "&" and all.
      var body = form.GetSubmitData(new Dictionary<string, FieldDataElement>(), "1", new Dictionary<string, string>(), "{}", "Back on Monday & Tuesday", new List<string>(), new Dictionary<string, string>());
      Assert.Equal("Back on Monday & Tuesday", System.Web.HttpUtility.ParseQueryString(body)["comments"]);

      // The saved page's script: the filled form goes to the app through the lf bridge.
      form.Notified(Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, object>
      {
        ["method"] = "submit",
        ["formData"] = "Field1=Conference&Field2=2",
        ["formHtml"] = "<form id=\"form1\"></form>",
        ["validated"] = true,
      }));

      WaitUntil(() => Server.State.Forms.Instances.Count == 1, 30);
      Assert.Equal("Conference", Server.State.Forms.Instances[0].Data["Field1"]);
    }

    /// <summary>
    /// Submits the leave request, saves a draft of its approval task as a browser does (which
    /// makes the user its owner) and opens the task list on the owned task; returns the list.
    /// </summary>
    private TaskListingViewModel OwnedTaskWithDraft()
    {
      var forms = SubmitLeaveRequest();
      var resume = Server.State.Forms.Resumes.Single();
      SubmitPage("http://" + ServerAddress + "/Forms/form/avsubmission?instanceId=" + resume.Instance.Id + "&routingResumeId=" + resume.Id + "&RemoveHead=true",
        new Dictionary<string, string> { ["Field1"] = "Holiday", ["Field2"] = "4" }, "__SaveDraft");
      forms.ShowTasksCommand.Execute(new MenuItemPosition(3, 0));
      var tasks = ShownLast<TaskListingViewModel>();
      WaitUntil(() => tasks.Initialized && tasks.TotalRows == 1 && tasks[0]?.WorkerResume?.DraftId != null);
      return tasks;
    }

    [Fact]
    public void ATaskReleasedWithKeepDraftTickedKeepsItsDraft()
    {
      var tasks = OwnedTaskWithDraft();
      var resume = Server.State.Forms.Resumes.Single();
      // The user confirms the dialog as shown, its keep-draft box ticked.
      Dialogs.Answer<ReleaseTaskConfirmDialogViewModel>(d => { Assert.True(d.KeepDraft); d.OKCommand.Execute(null); return d.Result; });
      tasks.ToggleItemCommand.Execute(tasks[0]);
      tasks.UnclaimTaskCommand.Execute(null);
      WaitUntil(() => resume.Owner == null);
      Assert.NotNull(resume.Draft);
    }

    [Fact]
    public void ATasksDraftDiscardedFromItsFormIsNoLongerOfferedForDiscard()
    {
      var tasks = OwnedTaskWithDraft();
      var resume = Server.State.Forms.Resumes.Single();
      tasks.EntryClick(tasks[0]);
      var form = ShownLast<FormViewModel>();
      WaitUntil(() => form.Url != null);
      Assert.True(form.DiscardDraftRight);
      Dialogs.Answer<MessageDialogViewModel>(d => new MessageDialogResult());
      form.DiscardDraftTaskCommand.Execute(null);
      WaitUntil(() => resume.Draft == null);
      // The discard refreshes the task from the server, which holds no draft of it now.
      WaitUntil(() => !form.DiscardDraftRight, 10);
      // The offline syncs end before the server stops: the sign-in's and the two the discard
      // starts (the form's and the task list's).
      WaitUntil(() => Dialogs.Log.ToArray().Count(l => l == "toast: UI_SYNC_DONE") == 3);
    }
  }
}
