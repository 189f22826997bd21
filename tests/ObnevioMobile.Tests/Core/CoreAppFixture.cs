using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Core;
using MvvmCross.Plugin.File;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.DataLayer;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Util;
using Xunit;

namespace ObnevioMobile.Tests.Core
{
  /// <summary>
  /// The tests that start the core app share the process-wide container, so they run one at a time.
  /// </summary>
  [CollectionDefinition(Name)]
  public class CoreAppCollection
  {
    public const string Name = "Core app";
  }

  /// <summary>
  /// Starts the core app for each test as the Android setup does (primary and secondary setup,
  /// CreateApp registering the database and the security util, then App.Initialize), on a fresh
  /// container and a temporary app folder; the platform services the Android project would
  /// register are test doubles. Disposing tears the container down and deletes the folder.
  /// </summary>
  [Collection(CoreAppCollection.Name)]
  public abstract class CoreAppTest : IDisposable
  {
    protected readonly string Folder;
    protected readonly RecordingHttpService Http = new RecordingHttpService();
    /// <summary>The transport the app is given: the recording one unless a test class uses another.</summary>
    protected virtual IHttpService HttpService => Http;
    /// <summary>Whether the device double lets the members no test answers do nothing (as a whole job calls many).</summary>
    protected virtual bool QuietPlatform => false;
    protected bool WifiConnected = true;
    protected bool CanMigrate;
    private EntityDatabase _database;

    protected CoreAppTest()
    {
      Folder = Path.Combine(Path.GetTempPath(), "obnevio-tests-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(Folder);
      BaseWebService.ServerUri = null;
      MvxSingleton.ClearAllSingletons();
      var setup = new TestSetup(this);
      setup.InitializePrimary();
      setup.InitializeSecondary();
    }

    public virtual void Dispose()
    {
      MvxSingleton.ClearAllSingletons();
      _database?.Dispose();
      try
      {
        Directory.Delete(Folder, true);
      }
      catch (IOException)
      {
      }
    }

    /// <summary>
    /// Closes the database and opens the same file again, as the next start of the app does.
    /// </summary>
    protected void ReopenDatabase()
    {
      Mvx.IoCProvider.Resolve<IEntityDatabase>();
      _database.Dispose();
      Mvx.IoCProvider.RegisterSingleton<IEntityDatabase>(() => _database = new EntityDatabase(""));
    }

    /// <summary>
    /// The app's file stores (IMvxFileStore and the platform's ISecureFileStore) on the test's own
    /// folder; "encrypted" files are kept as they are.
    /// </summary>
    private sealed class FolderFileStore : MvxIoFileStoreBase, ISecureFileStore
    {
      public FolderFileStore(string folder) : base(true, folder)
      {
      }

      public bool TryReadBinaryEncryptedFile(string path, out byte[] contents, string iv)
      {
        return TryReadBinaryFile(path, out contents);
      }

      public bool TryWriteEncryptedFile(string path, IEnumerable<byte> contents, string iv)
      {
        WriteFile(path, contents);
        return true;
      }
    }

    private sealed class TestSetup : MvxSetup
    {
      private readonly CoreAppTest _test;

      /// <summary>
      /// Like the Android setup's CreateApp: the database (built on first use) and the security
      /// util, whose test double "encrypts" as UTF-8 and migrates by appending a zero byte.
      /// </summary>
      public TestSetup(CoreAppTest test)
      {
        _test = test;
      }

      protected override void InitializeFirstChance()
      {
        var files = new FolderFileStore(_test.Folder);
        Mvx.IoCProvider.RegisterSingleton<IMvxFileStore>(files);
        Mvx.IoCProvider.RegisterSingleton<ISecureFileStore>(files);
      }

      protected override IMvxApplication CreateApp()
      {
        Mvx.IoCProvider.RegisterSingleton<IEntityDatabase>(() => _test._database = new EntityDatabase(""));
        Mvx.IoCProvider.RegisterSingleton<ISecurityUtil>(PlatformDouble.Create<ISecurityUtil>(new Dictionary<string, Func<object[], object>>
        {
          { "DeviceEncrypt", a => a[0] },
          { "DeviceDecrypt", a => a[0] },
          { "get_CanSetSecureValue", a => false },
          { "get_CanMigrate", a => _test.CanMigrate },
          { "Migrate", a => ((byte[])a[0]).Concat(new byte[] { 0 }).ToArray() },
          { "Encrypt", a => Encoding.UTF8.GetBytes((string)a[0]) },
          { "Decrypt", a => Encoding.UTF8.GetString((byte[])a[0]) },
          { "GetEdocIv", a => a[0].ToString() },
        }));
        return new App();
      }

      protected override void InitializeLastChance()
      {
        base.InitializeLastChance();
        Mvx.IoCProvider.RegisterSingleton<IHttpService>(_test.HttpService);
        Mvx.IoCProvider.RegisterSingleton<IStringUtil>(PlatformDouble.Create<IStringUtil>(new Dictionary<string, Func<object[], object>>()));
        Mvx.IoCProvider.RegisterSingleton<IDeviceUtil>(PlatformDouble.Create<IDeviceUtil>(new Dictionary<string, Func<object[], object>>
        {
          { "ProduceHashCode", a => StableHash((string)a[0]) },
          { "get_VersionString", a => "1.0" },
          { "get_DeviceID", a => "device-7" },
          { "get_IsWifiConnected", a => _test.WifiConnected },
          { "get_IsNetworkConnected", a => true },
          { "EnsurePermission", a => System.Threading.Tasks.Task.FromResult(true) },
        }, _test.QuietPlatform));
      }

      private static int StableHash(string text)
      {
        unchecked
        {
          int hash = (int)2166136261;
          foreach (var c in text)
          {
            hash = (hash ^ c) * 16777619;
          }
          return hash;
        }
      }
    }
  }
}
