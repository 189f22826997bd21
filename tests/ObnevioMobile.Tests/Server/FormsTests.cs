using System.IO;
using System.Linq;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.BusinessProcess;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Xunit;

namespace ObnevioMobile.Tests.Server
{
  /// <summary>
  /// Jobs 33–39: repository workflows, forms, tasks, process history, offline forms, push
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

    private void StartWithDefinitions()
    {
      var file = Path.Combine(Folder, "definitions.json");
      File.WriteAllText(file, Definitions);
      StartServer(file);
    }

    [Fact]
    public void AWorkflowStartedOnAnEntryShowsInTheEntrysProcessHistory()
    {
      File.WriteAllText(Path.Combine(Content, "invoice.txt"), "total 12");
      StartWithDefinitions();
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
  }
}
