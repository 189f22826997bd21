/*
 * Runs end-to-end tests in which the app's view models work on an entry's details against a
 * locally started repository server, whose state the tests read back directly through
 * Server.State. The constructor registers the device-side services these screens resolve, writes
 * two text documents and a definitions file, then starts the server. Most tests sign in through
 * Root, select one row and run a listing command through Open, then wait for the view model that
 * command shows. Dialog answers are queued before the command that raises the dialog. Saved data
 * is checked on the server and, after the metadata cache is cleared, on a freshly opened screen.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using MvvmCross;
using MvvmCross.Platforms.Android;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.ViewModel.Login;
using Obnevio.Mobile.Core.ViewModel.Upload;
using SkiaSharp;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using Obnevio.Mobile.Droid.Util;
using ObnevioMobile.Tests.Core;
using MvvmCross.Plugin.Location;
using Xunit;

namespace ObnevioMobile.Tests.Server
{
  /// <summary>
  /// Tests against the server stand-in with a definitions file (a template with a text, a
  /// number, a date and a list field; two tags; a link type; an export reason): an entry's fields,
  /// tags and links, properties, geotag, versions, signatures and exports, through the app's view
  /// models and operations. The content folder holds a text document and an image document.
  /// </summary>
  public class EntryDetailsTests : ServerAppTest
  {
    /// <summary>
    /// The counts the tests wait on come from this text: four template fields make
    /// TemplateFields.Count reach 4, and two tags make AllTags.Count reach 2. The link type whose
    /// source is Invoice is the one CreateLinkViewModel is given, and the single export reason is
    /// chosen by id 1 in the export test.
    /// </summary>
    private const string Definitions = @"{
  ""templates"": [ { ""name"": ""Invoice"", ""color"": 255, ""fields"": [
    { ""name"": ""Vendor"", ""type"": ""FIELD_TYPE_STRING"", ""required"": true },
    { ""name"": ""Amount"", ""type"": ""FIELD_TYPE_NUMBER"" },
    { ""name"": ""Due"", ""type"": ""FIELD_TYPE_DATE"" },
    { ""name"": ""Status"", ""type"": ""FIELD_TYPE_LIST"", ""listValues"": [ ""Open"", ""Paid"" ] } ] } ],
  ""tags"": [ { ""name"": ""Urgent"" }, { ""name"": ""Reviewed"", ""description"": ""Checked by a second person"" } ],
  ""linkTypes"": [ { ""source"": ""Invoice"", ""target"": ""Receipt"", ""description"": ""Paid by"" } ],
  ""exportReasons"": [ ""Audit"" ]
}";

    /// <summary>
    /// Every registration and file here is made before StartServer and before any test signs in, so
    /// the screens built later find these services and the server lists both documents.
    /// </summary>
    public EntryDetailsTests()
    {
      Mvx.IoCProvider.RegisterSingleton<IDateTimeUtil>(new DateTimeUtil());
      Mvx.IoCProvider.RegisterSingleton<IMvxLocationWatcher>(PlatformDouble.Create<IMvxLocationWatcher>(null));
      Mvx.IoCProvider.RegisterSingleton<IEsriUtil>(PlatformDouble.Create<IEsriUtil>(null));
      // Registered as a type rather than a singleton, so each resolve builds a new double.
      Mvx.IoCProvider.RegisterType<IOpenEdocTask>(() => PlatformDouble.Create<IOpenEdocTask>(null));
      // The text "first draft" is what the revert test reads back as the restored content and what
      // the briefcase zip must hold, so changing it breaks both assertions.
      File.WriteAllText(Path.Combine(Content, "report.txt"), "first draft");
      File.WriteAllText(Path.Combine(Content, "receipt.txt"), "paid");
      var definitions = Path.Combine(Folder, "definitions.json");
      File.WriteAllText(definitions, Definitions);
      // The server reads the definitions file when it starts, which is why the file is written
      // first.
      StartServer(definitions);
    }

    /// <summary>Signs in and waits for the root's rows.</summary>
    private FolderListingViewModel Root()
    {
      // IsType fails the test at once if sign-in lands on any screen other than the folder
      // listing.
      var root = Assert.IsType<FolderListingViewModel>(SignIn());
      // The listing's indexer can return null for a row that has not loaded yet, so the wait
      // covers both rows as well as the total of 2 that the two content files give.
      WaitUntil(() => root.Initialized && root.TotalRows == 2 && root[0] != null && root[1] != null);
      return root;
    }

    private static Entry Row(FolderListingViewModel listing, string name)
    {
      // Walks every row index and matches on the entity name without extension; First throws if no
      // loaded row has that name, so the rows must already be loaded.
      return Enumerable.Range(0, listing.TotalRows).Select(i => listing[i]).First(e => e.Entity.Name == name);
    }

    private T Open<T>(FolderListingViewModel listing, string name, Action command) where T : class
    {
      // The instance shown before the command is recorded so the wait needs a new one; otherwise
      // reopening a screen would return the instance from an earlier open.
      var before = ShownLast<T>();
      // Clearing the selection first means the command acts on exactly the one named entry.
      listing.ClearAll();
      listing.ToggleEntrySelection(Row(listing, name));
      command();
      WaitUntil(() => ShownLast<T>() != null && ShownLast<T>() != before);
      return ShownLast<T>();
    }

    [Fact]
    public void ATemplateAndTwoFieldValuesSavedOnADocumentComeBackOnReopening()
    {
      var root = Root();
      var fields = Open<FieldsViewModel>(root, "report", () => root.MetadataCommand.Execute(null));
      WaitUntil(() => fields.Initialized);

      // The picker answer is queued before the command that opens the picker and selects the
      // template by name.
      Dialogs.Answer<TemplatePickerDialogViewModel>(d => new TemplatePickerDialogResult { SelectedEntry = d.Listing.First(t => t.Name == "Invoice") });
      fields.ShowChooseTemplateCommand.Execute(null);
      // Choosing the template adds its four fields, so the wait ends only after they are built and
      // Value can find them.
      WaitUntil(() => fields.TemplateFields.Count == 4);
      Value(fields, "Vendor").DisplayValue = "ACME";
      Value(fields, "Amount").DisplayValue = "12.5";
      fields.SaveCommand.Execute(null);
      // The toast is the only sign the test waits on that the save has finished before reopening.
      WaitUntil(() => Dialogs.Log.Any(l => l.StartsWith("toast")));

      // Without clearing the cache the reopened screen could show the cached values, and the
      // assertions would not prove the server stored them.
      Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache.Clear();
      var reopened = Open<FieldsViewModel>(root, "report", () => root.MetadataCommand.Execute(null));
      WaitUntil(() => reopened.Initialized && reopened.TemplateFields.Count == 4);
      Assert.Equal("Invoice", Row(root, "report").Entity.TemplateName);
      Assert.Equal("ACME", Value(reopened, "Vendor").DisplayValue);
      Assert.Equal("12.5", Value(reopened, "Amount").DisplayValue);
    }

    [Fact]
    public void ATagAndALinkMadeFromTheOverviewShowInTheOverview()
    {
      var root = Root();
      // The receipt row is captured now because the folder picker answer below must hand back this
      // exact entry as the link target.
      var receipt = Row(root, "receipt");
      var overview = Open<DocumentMetadataViewModel>(root, "report", () => root.ShowDocumentMetadataCommand.Execute(null));
      WaitUntil(() => overview.Initialized);

      overview.TagsCommand.Execute(null);
      // The null-conditional operators keep the wait from throwing while the tags screen is not
      // yet shown or its tags are not loaded.
      WaitUntil(() => ShownLast<AddRemoveTagsViewModel>()?.AllTags?.Count == 2);
      var tags = ShownLast<AddRemoveTagsViewModel>();
      tags.ItemClickedCommand.Execute(tags.AllTags.First(t => t.Name == "Reviewed"));
      tags.SaveCommand.Execute(null);
      // Success is read from the server's stored entry, so a save that only changed the screen
      // would not pass.
      WaitUntil(() => Server.State.Repositories[0].Entries.Values.First(e => e.Name == "report").TagIds.Count == 1);

      overview.LinksDetailCommand.Execute(null);
      WaitUntil(() => ShownLast<LinksViewModel>()?.Initialized == true);
      Dialogs.Answer<FolderPickerDialogViewModel>(d => new FolderPickerDialogResult { Document = receipt });
      ShownLast<LinksViewModel>().CreateLink.Execute(null);
      WaitUntil(() => ShownLast<CreateLinkViewModel>() != null);
      var create = ShownLast<CreateLinkViewModel>();
      create.LinkDefinition = create.LinksTypes.First(t => t.sourceName == "Invoice");
      create.SaveCommand.Execute(null);
      WaitUntil(() => Server.State.Repositories[0].Links.Count == 1);

      // As in the template test, clearing the cache makes the reopened overview load its tags and
      // links from the server.
      Mvx.IoCProvider.Resolve<IMetadataManager>().MetadataCache.Clear();
      var reopened = Open<DocumentMetadataViewModel>(root, "report", () => root.ShowDocumentMetadataCommand.Execute(null));
      WaitUntil(() => reopened.Initialized && reopened.HasTags && reopened.LinksCount == 1);
      Assert.Equal(new[] { "Reviewed" }, reopened.Tags.Select(t => t.Name));
      Assert.Equal("receipt", reopened.LinksDisplay.Single().FileName);
    }

    [Fact]
    public void ThePropertiesShowTheCreationDateAndThePath()
    {
      var root = Root();
      var properties = Open<PropertyViewModel>(root, "report", () => root.PropertiesCommand.Execute(null));
      WaitUntil(() => properties.Initialized && properties.GeneralProperties?.Count > 0);

      var created = Server.State.Repositories[0].Entries.Values.First(e => e.Name == "report").Created;
      // The path is expected as the repository name, a backslash and the entry name.
      Assert.Contains(RepositoryName + "\\report", properties.GeneralProperties.Values);
      // Ticks are cut to whole seconds and marked UTC before being made local; for example a
      // creation time of 12:00:05.7 UTC becomes 12:00:05. StartsWith lets the shown value carry
      // text after the formatted date.
      var seconds = new DateTime(created.Ticks - created.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);
      Assert.Contains(properties.GeneralProperties.Values, v => v.StartsWith(new DateTimeUtil().FormatDateTime(seconds.ToLocalTime())));
    }

    [Fact]
    public void AGeoPointSavedFromTypedCoordinatesComesBack()
    {
      var root = Root();
      var address = Open<AddressViewModel>(root, "report", () => root.AddressCommand.Execute(null));
      WaitUntil(() => address.EntryId > 0);

      // The coordinate pair sent as a long click comes back from the properties screen as
      // comma-joined text in the same order.
      address.MapLongClickedCommand.Execute(Tuple.Create(48.2082, 16.3738));
      address.LocationDescription = "Stephansplatz";
      address.UserEditedAddress = true;
      address.SaveCommand.Execute(null);
      // The toast marks the end of the save, so the properties screen opened next reads the stored
      // point.
      WaitUntil(() => Dialogs.Log.Any(l => l.StartsWith("toast")));

      var properties = Open<PropertyViewModel>(root, "report", () => root.PropertiesCommand.Execute(null));
      WaitUntil(() => properties.Initialized);
      Assert.Equal("48.2082,16.3738", properties.GeoLocation);
      Assert.Equal("Stephansplatz", Server.State.Repositories[0].Entries.Values.First(e => e.Name == "report").GeometryText);
    }

    [Fact]
    public void CheckingOutSendsTheReasonCheckingInAFileAddsAVersionAndRevertingMakesANewOne()
    {
      var root = Root();
      var report = Row(root, "report");
      var stored = Server.State.Repositories[0].Entries.Values.First(e => e.Name == "report");
      // The text this dialog answers with is what the server must store as the checkout comment.
      Dialogs.Answer<TextboxDialogViewModel>(d => new TextboxDialogResult { Text = "Updating figures" });
      root.ClearAll();
      root.ToggleEntrySelection(report);
      root.CheckOutCommand.Execute(null);
      WaitUntil(() => report.Entity.IsCheckedOut);
      Assert.True(report.Entity.IsOwner);
      // admin is the signed-in user, so the server records the checkout under that name.
      Assert.Equal(("admin", "Updating figures"), (stored.CheckoutOwner, stored.CheckoutComment));
      var tags = Open<AddRemoveTagsViewModel>(root, "report", () => root.TagsCommand.Execute(null));
      WaitUntil(() => tags.AllTags?.Count == 2);
      // Saving tags while checked out must release the entry's lock and still leave it checked
      // out, which the next wait and assertion check.
      tags.ItemClickedCommand.Execute(tags.AllTags[0]);
      tags.SaveCommand.Execute(null);
      WaitUntil(() => stored.TagIds.Count == 1 && stored.LockedBy == null);
      Assert.True(stored.IsCheckedOut);

      // The new content is written outside the content folder and handed to check-in through the
      // dialog answer's path.
      var file = Path.Combine(Folder, "report.txt");
      File.WriteAllText(file, "second draft");
      Dialogs.Answer<CheckInFileDialogViewModel>(d => new CheckInFileDialogResult { name = "report.txt", path = file, type = "text/plain", comment = "Figures updated", select = 1 });
      root.ClearAll();
      root.ToggleEntrySelection(report);
      root.CheckInCommand.Execute(null);
      // The check-in gives a second version and ends the checkout; both are waited on at the
      // server.
      WaitUntil(() => stored.Versions.Count == 2 && !stored.IsCheckedOut);

      var overview = Open<DocumentMetadataViewModel>(root, "report", () => root.ShowDocumentMetadataCommand.Execute(null));
      WaitUntil(() => overview.Initialized);
      overview.VersionHistoryCommand.Execute(null);
      WaitUntil(() => ShownLast<VersionHistoryViewModel>()?.VersionHistoryList.Count == 2);
      var history = ShownLast<VersionHistoryViewModel>();
      Assert.Equal("Figures updated", history.VersionHistoryList.Single(v => v.VersionNumber == 2).Comment);

      Dialogs.Answer<MessageDialogViewModel>(d => new MessageDialogResult());
      // Reverting to version 1 adds a third version rather than removing the second, and its
      // content becomes the original first draft.
      history.VersionHistoryList.Single(v => v.VersionNumber == 1).RevertCommand.Execute(null);
      WaitUntil(() => stored.Versions.Count == 3);
      Assert.Equal("first draft", System.Text.Encoding.UTF8.GetString(stored.Edoc));
      // The app takes the reply before the test ends: the history shows the new version, and the
      // overview's refresh that the reply starts has been answered.
      WaitUntil(() => history.VersionHistoryList.Count == 3);
      // The test waits for outstanding replies so none arrives after the server stops.
      WaitForReplies();
    }

    [Fact]
    public void ASignatureMadeWithTheDevicesCertificateIsListedVerifiesAsValidAndIsDeleted()
    {
      var pkcs12 = Path.Combine(Folder, "signer.p12");
      // Creates a self-signed certificate valid from a day ago to thirty days ahead and writes it
      // with its key as a password-protected PKCS#12 file.
      using (var key = RSA.Create(2048))
      {
        var request = new CertificateRequest("CN=Signer", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        using (var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30)))
          File.WriteAllBytes(pkcs12, certificate.Export(X509ContentType.Pkcs12, "pass"));
      }
      // These variables point the device keychain at that file; the finally block clears them so
      // later tests in the process do not see the certificate.
      Environment.SetEnvironmentVariable("ANDROID_KEYCHAIN_PKCS12", pkcs12);
      Environment.SetEnvironmentVariable("ANDROID_KEYCHAIN_PASSWORD", "pass");
      try
      {
        var root = Root();
        Mvx.IoCProvider.RegisterSingleton<ISecurityUtil>(new SecurityUtil());
        Mvx.IoCProvider.RegisterSingleton<IMvxAndroidCurrentTopActivity>(PlatformDouble.Create<IMvxAndroidCurrentTopActivity>(null));
        var stored = Server.State.Repositories[0].Entries.Values.First(e => e.Name == "report");
        var sign = Open<SignDocumentViewModel>(root, "report", () => root.SignCommand.Execute(null));
        sign.SelectCertificateCommand.Execute(null);
        // Certificate selection completes asynchronously, so the signature is set up only once a
        // certificate is present.
        WaitUntil(() => sign.Certificate != null);
        sign.Reason = "Approved";
        sign.ImageBytes = new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
        sign.MimeType = "image/png";
        sign.SignCommand.Execute(null);
        WaitUntil(() => stored.Signatures.Count == 1);

        var overview = Open<DocumentMetadataViewModel>(root, "report", () => root.ShowDocumentMetadataCommand.Execute(null));
        WaitUntil(() => overview.Initialized);
        overview.ShowSignatureDetails.Execute(null);
        WaitUntil(() => ShownLast<DigitalSignatureViewModel>() != null);
        var signatures = ShownLast<DigitalSignatureViewModel>();
        // The list loads once on opening and again when the entry's metadata arrives; without the
        // device's UI thread the two loads may overlap, so wait until both are done.
        WaitUntil(() => !signatures.IsLoading && signatures.Signatures.Count > 0);
        // The pause lets a second load start if it is due, so the next wait sees it finish rather
        // than passing between the two loads.
        System.Threading.Thread.Sleep(300);
        WaitUntil(() => !signatures.IsLoading && signatures.Signatures.Count > 0);
        Assert.All(signatures.Signatures, s => Assert.Equal("Approved", s.Signature.Comments));
        signatures.ValidateCommand.Execute(null);
        WaitUntil(() => signatures.Signatures[0].ValidationResults != null);
        // On failure the assertion reports the screen's validation message.
        Assert.True(signatures.Signatures[0].IsSignatureValid, signatures.Signatures[0].ValidationMessage);

        // The delete asks for confirmation, so its answer is queued first.
        Dialogs.Answer<MessageDialogViewModel>(d => new MessageDialogResult());
        signatures.Signatures[0].DeleteCommand.Execute(null);
        WaitUntil(() => stored.Signatures.Count == 0);
      }
      finally
      {
        Environment.SetEnvironmentVariable("ANDROID_KEYCHAIN_PKCS12", null);
        Environment.SetEnvironmentVariable("ANDROID_KEYCHAIN_PASSWORD", null);
      }
    }

    [Fact]
    public void SharingPagesAsPdfGivesAPdfAndABriefcaseExportGivesAZipHoldingTheDocumentsFile()
    {
      // Builds a blank 60 by 80 PNG and stores it on the server as a page of receipt, so the image
      // PDF has a page to render.
      using (var bitmap = new SKBitmap(60, 80))
      using (var image = SKImage.FromBitmap(bitmap))
      using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
        Server.State.Repositories[0].Entries.Values.First(e => e.Name == "receipt").Pages.Add(RepositoryServer.Images.PageOf(data.ToArray()));
      // Set only by the export action double, so a null value means the export has not reached it.
      byte[] briefcase = null;
      // The file store double answers GetFileName with the path's file name.
      Mvx.IoCProvider.RegisterSingleton<IAbsoluteFileStore>(PlatformDouble.Create<IAbsoluteFileStore>(new System.Collections.Generic.Dictionary<string, Func<object[], object>>
      {
        { "GetFileName", a => Path.GetFileName((string)a[0]) },
      }, true));
      // The export action double keeps the bytes and never calls the done or failed callbacks.
      Mvx.IoCProvider.RegisterSingleton<IExportBriefCaseAction>(PlatformDouble.Create<IExportBriefCaseAction>(new System.Collections.Generic.Dictionary<string, Func<object[], object>>
      {
        { "GetExportAction", a => new Action<string, string, byte[], string, Action, Action, string>((token, name, bytes, path, done, failed, folder) => briefcase = bytes) },
      }));
      var root = Root();
      var stored = Server.State.Repositories[0].Entries.Values.First(e => e.Name == "receipt");

      // The share picker picks the first offered item.
      Dialogs.Answer<TextListPickerDialogViewModel>(d => new ListPickerDialogResult<ListPickerDialogItem> { SelectedItem = d.Items[0], SelectedIndex = 0 });
      Dialogs.Answer<AuditReasonDialogViewModel>(d => new AuditReasonDialogResult { AuditReason = new System.Collections.Generic.KeyValuePair<int, string>(1, "Audit"), AuditComment = "for the auditor" });
      root.ClearAll();
      root.ToggleEntrySelection(Row(root, "receipt"));
      root.ShareImagePdfCommand.Execute(null);
      WaitUntil(() => ShownLast<EdocPreviewViewModel>() != null);
      // The shared PDF is read from the new document's local location, and its first four bytes
      // must be the PDF header.
      Assert.True(Mvx.IoCProvider.Resolve<MvvmCross.Plugin.File.IMvxFileStore>().TryReadBinaryFile(Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.Edoc.LocalLocation, out var pdf));
      Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(pdf, 0, 4));
      // The audit reason chosen for the share must be logged on the server against receipt with
      // reason id 1.
      WaitUntil(() => Server.State.AuditLog.Any(r => r.EntryId == stored.Id && r.ReasonId == 1));

      Dialogs.Answer<ExportBriefCaseSettingDialogViewModel>(d => new ExportBriefCaseResult { Name = "report" });
      Dialogs.Answer<AuditReasonDialogViewModel>(d => new AuditReasonDialogResult { AuditReason = new System.Collections.Generic.KeyValuePair<int, string>(1, "Audit"), AuditComment = "" });
      root.ClearAll();
      root.ToggleEntrySelection(Row(root, "report"));
      root.ExportCommand.Execute(null);
      WaitUntil(() => briefcase != null);
      // The briefcase must be a zip that holds report.txt with the document's original text.
      using (var zip = new System.IO.Compression.ZipArchive(new MemoryStream(briefcase)))
      using (var reader = new StreamReader(zip.GetEntry("report.txt").Open()))
        Assert.Equal("first draft", reader.ReadToEnd());
    }

    [Fact]
    public void ADocumentSharedSecurelyWithTwoRecipientsIsListedAndOneShareIsRevoked()
    {
      // The onboarding screen is kept so its private feature-flag method can be called on it
      // below.
      var onBoarding = StartApp();
      var root = Assert.IsType<FolderListingViewModel>(SignIn(onBoarding: onBoarding));
      WaitUntil(() => root.Initialized && root.TotalRows == 2 && root[0] != null && root[1] != null);
      // What the cloud sign-in (its page is not rebuilt) takes from its claims, then the feature
      // flags it asks for before showing the first screen; the menu then offers the shares.
      var profile = Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile;
      profile.CustomerId = "customer-1";
      profile.CustomerEmail = "admin@example.com";
      ((System.Threading.Tasks.Task)typeof(OnBoardingViewModel).GetMethod("GetRequiredFeatureFlags", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(onBoarding, null)).Wait();
      root.UpdateMenuItems();
      // Single fails unless the menu offers exactly one shared item, which needs the flags fetched
      // above.
      var sharedItem = root.MenuItems.Values.SelectMany(items => items).Single(item => item.StackType == ViewModelStackType.Shared);

      // The answer fills two recipients separated by a semicolon and presses OK itself, so the
      // screen's own command does the work.
      Dialogs.Answer<SecureShareDialogViewModel>(d =>
      {
        d.Email = "ann@example.com; bob@example.com";
        d.Subject = "The report";
        d.OKCommand.Execute(null);
        return new SecureShareDialogResult();
      });
      Dialogs.Answer<AuditReasonDialogViewModel>(d => new AuditReasonDialogResult { AuditReason = new System.Collections.Generic.KeyValuePair<int, string>(0, "Audit"), AuditComment = "" });
      root.ClearAll();
      root.ToggleEntrySelection(Row(root, "report"));
      Assert.True(root.CanSecureShare);
      root.SecureShareCommand.Execute(null);
      // The server stores one share per recipient, so two recipients give two shares.
      WaitUntil(() => Server.State.Shares.Count == 2);
      // Each share must hold only the report entry's id.
      Assert.All(Server.State.Shares, s => Assert.Equal(new[] { Row(root, "report").Entity.EntryID }, s.EntryIds));

      sharedItem.Command.Execute(null);
      var shared = ShownLast<SharedListingViewModel>();
      WaitUntil(() => shared != null && shared.Initialized && shared.GroupedListing.Values.Sum(rows => rows.Count) == 2);
      var bob = shared.GroupedListing.Values.SelectMany(rows => rows).Single(e => e.Recipient == "bob@example.com");
      // Only the second recipient's row is selected, so the revoke must leave the other share
      // active.
      shared.ToggleItemCommand.Execute(bob);
      Dialogs.Answer<MessageDialogViewModel>(d => new MessageDialogResult());
      shared.RevokeEntriesCommand.Execute(null);
      WaitUntil(() => bob.IsExpired);
      // The server must still hold exactly one share that is not revoked, the first recipient's.
      Assert.Equal(new[] { "ann@example.com" }, Server.State.Shares.Where(s => !s.Revoked).Select(s => s.Recipient));
    }

    [Fact]
    public void AnUndoCheckOutTheServerAnswersWithAnErrorLeavesTheDocumentCheckedOut()
    {
      Mvx.IoCProvider.RegisterSingleton<IAppDataUtil>(new AppDataUtil());
      var root = Root();
      var report = Row(root, "report");
      Dialogs.Answer<TextboxDialogViewModel>(d => new TextboxDialogResult { Text = "Editing" });
      root.ClearAll();
      root.ToggleEntrySelection(report);
      root.CheckOutCommand.Execute(null);
      // The checkout must be in place before the entry is marked deleted on the server below.
      WaitUntil(() => report.Entity.IsCheckedOut);
      // Someone else deletes it meanwhile, so the server answers the undo with "Entry not found".
      Server.State.Repositories[0].Entries.Values.First(e => e.Name == "report").IsDeleted = true;
      Dialogs.Answer<MessageDialogViewModel>(d => new MessageDialogResult());
      root.ClearAll();
      root.ToggleEntrySelection(report);
      root.UndoCheckOutCommand.Execute(null);
      // The test waits until the logged error message carries this code.
      WaitUntil(() => Dialogs.Log.Any(l => l.Contains("[9001]")));
      // After the failed undo the app must still treat the document as checked out.
      Assert.True(report.Entity.IsCheckedOut);
    }

    [Fact]
    public void AnUndoCanceledWhileItWaitsForTheQueueLetsTheNextOneRun()
    {
      var root = Root();
      root.ClearAll();
      root.ToggleEntrySelection(Row(root, "report"));
      // The event keeps the first confirmation open until the test sets it.
      using var open = new System.Threading.ManualResetEventSlim();
      // The first confirmation stays open, holding the queue's one slot, until the test closes it;
      // each is declined.
      Dialogs.Answer<MessageDialogViewModel>(d => { open.Wait(); return new MessageDialogResult { IsCanceled = true }; });
      Dialogs.Answer<MessageDialogViewModel>(d => new MessageDialogResult { IsCanceled = true });
      // Counts the confirmations shown so far, so the checks hold whatever earlier steps logged.
      int asked() => Dialogs.Shown.OfType<MessageDialogViewModel>().Count();
      int before = asked();
      // Calls the undo operation directly so each call returns a handle that can be canceled and
      // checked.
      var undo = () => Obnevio.Mobile.Core.Operation.EntryManOperation.UndoCheckOutEntryOperation<Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry.FolderListing>.UndoCheckOutEntry(root);
      undo();
      // The first undo is now waiting in its confirmation, holding the queue.
      WaitUntil(() => asked() == before + 1);
      var second = undo();
      // The pauses make the second and third calls join the queue in that order.
      System.Threading.Thread.Sleep(300);
      var third = undo();
      System.Threading.Thread.Sleep(300);
      // The second is canceled while it waits, before the first is released, so it never shows a
      // confirmation.
      second.Cancel();
      open.Set();
      // The third then runs, shows its confirmation and is declined, which marks it canceled.
      WaitUntil(() => third.IsCanceled, 10);
      // Only the first and third calls asked, two confirmations in all.
      Assert.Equal(before + 2, asked());
    }

    private static FieldValueViewModel Value(FieldsViewModel fields, string name)
    {
      // First throws if no field of that name exists, and the value returned is always the field's
      // first.
      var field = fields.TemplateFields.OfType<FieldEntryViewModel>().First(f => f.Name == name);
      return field.FieldValues[0];
    }
  }
}
