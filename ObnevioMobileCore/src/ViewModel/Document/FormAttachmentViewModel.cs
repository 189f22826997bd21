/*
 * Shows a locally stored attachment file and offers ways to export it. MvvmCross hands the
 * parameter to Prepare, which stores it, and Initialize then copies its values into properties. It
 * also builds FakeEdoc, an Edoc that points at the local file and is given to the open and share
 * tasks. Export shows a picker built from ExportActions and runs the chosen item's command. Back
 * deletes the file unless it is to be kept. Name and IsEncrypt are read from IoC services on every
 * access.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Document;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Document
{
  /// <summary>
  /// Navigation input: Path is the local file, Iv goes to the Edoc and the external copy, and
  /// MimeType is used only when the file name has no extension.
  /// </summary>
  public class FormAttachmentViewModelParameter : ContentViewModelParameter
  {
    public string Path { get; set; }
    public string Iv { get; set; }
    public bool DisableOpenIn { get; set; }
    public bool PreserveFileAfterClose { get; set; }
    public string MimeType { get; set; }
    public bool IsOffline { get; set; }
  }

  /// <summary>
  /// View Model Class for FormAttachment
  /// </summary>
  public class FormAttachmentViewModel : ContentViewModel, MvvmCross.ViewModels.IMvxViewModel<FormAttachmentViewModelParameter>
  {

    FormAttachmentViewModelParameter _parameter;
    bool _isOffline;
    public Action ShareAction;
    public string Path { get; set; }
    public string Iv { get; set; }

    public Edoc FakeEdoc { get; set; }

    public bool DisableOpenIn { get; set; }

    public bool PreserveFileAfterClose { get; set; }
    public FormAttachmentViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
    {
    }

    /// <summary>
    /// Called by MvvmCross before Initialize; it only stores the parameter, which Initialize needs
    /// to be non-null.
    /// </summary>
    public void Prepare(FormAttachmentViewModelParameter parameter)
    {
      _parameter = parameter;
    }

    /// <summary>
    /// Base initialization runs first, then the stored parameter is applied.
    /// </summary>
    public async override Task Initialize()
    {
      await base.Initialize();
      OldInit(_parameter);
    }

    public void OldInit(FormAttachmentViewModelParameter param)
    {
      Path = param.Path;
      Iv = param.Iv;
      DisableOpenIn = param.DisableOpenIn;
      PreserveFileAfterClose = param.PreserveFileAfterClose;
      _isOffline = param.IsOffline;

      // Name is derived from Path, so Path must be assigned above first; "scan.pdf" gives the
      // extension "pdf", and a name with no dot gives "".
      var filename = Name;
      var extension = System.IO.Path.GetExtension(filename).TrimStart('.');
      // The Edoc is marked encrypted only when the EncryptEdoc user setting is on and the file is
      // not offline.
      FakeEdoc = new Edoc(null, extension, this.IsEncrypt && !param.IsOffline, false, true)
      {
        LocalLocation = Path,
        Filename = filename,
        Iv = Iv
      };

      // Example: a file named "scan" with MimeType "application/pdf" gets its type from the MIME
      // type, since the file name gives none.
      if (string.IsNullOrWhiteSpace(extension) && !string.IsNullOrWhiteSpace(param.MimeType))
      {
        FakeEdoc.SetMimeType(param.MimeType);
      }
    }

    public override void Back()
    {
      // The file is removed through the cache manager before navigating back;
      // PreserveFileAfterClose keeps it on disk.
      if (!PreserveFileAfterClose)
      {
        Mvx.IoCProvider.Resolve<IFileCacheManager>().RemoveFileAtLocation(Path, true);
      }
      base.Back();

    }

    /// <summary>
    /// A new command is created on each read of this property.
    /// </summary>
    public ICommand ExportCommand { get { return new MvxCommand(Export); } }

    public void Export()
    {
      DialogViewPresenter.ShowDialog<ListPickerDialogResult<MenuListPickerDialogItem>>(
      new MenuListPickerDialogViewModel
      {
        Title = Resources.Strings.UI_CHOOSE_AN_ACTION,
        Items = ExportActions,
      },
      result =>
      {
        // A cancelled picker runs nothing; otherwise the chosen item's own command runs.
        if (!result.IsCanceled)
        {
          result.SelectedItem.ItemCommand.Execute(null);
        }
      });
    }

    /// <summary>
    /// The list is rebuilt on every read. Share (id 1) is always first; Open In (id 0) is added
    /// only when not disabled and not on iOS; Save to repository (id 2) is added only when logged
    /// in to a repository. On iOS with a repository login the list is Share, then Save, so ItemId
    /// does not match list position.
    /// </summary>
    public List<MenuListPickerDialogItem> ExportActions
    {
      get
      {
        var exportActions = new List<MenuListPickerDialogItem>
        {
          new MenuListPickerDialogItem()
          {
            ItemText = ShareText,
            ItemId = 1,
            ItemCommand = ShareCommand
          }
        };

        if (!DisableOpenIn && BaseApp.Platform != PlatformType.iOS)
        {
          exportActions.Add(new MenuListPickerDialogItem()
          {
            ItemText = OpenInText,
            ItemId = 0,
            ItemCommand = OpenInCommand
          });
        }

        if (CanSaveToRepository)
        {
          exportActions.Add(new MenuListPickerDialogItem()
          {
            ItemText = SaveToRepositoryText,
            ItemId = 2,
            ItemCommand = SaveToRepositoryCommand
          });
        }

        return exportActions;
      }
    }

    public string SaveToRepositoryText
    {
      get
      {
        return Resources.Strings.UI_SAVE_TO_REPOSITORY;
      }
    }

    public bool CanSaveToRepository
    {
      get
      {
        return Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn;
      }
    }

    public ICommand SaveToRepositoryCommand
    {
      get
      {
        return new MvxCommand(() =>
        {
          // For an encrypted online file off iOS, the file is first copied to the external store.
          // If the copy fails, the error is reported and nothing is queued; otherwise the import
          // points at the external copy.
          if (IsEncrypt && !_isOffline && BaseApp.Platform != PlatformType.iOS)
          {
            string exceptionMessage;
            var extStore = Mvx.IoCProvider.Resolve<IExternalFileStore>();
            var success = extStore.TryCopyEdocFromLocalToExternal(Path, Name, IsEncrypt, Iv, copy: true, out exceptionMessage);
            if (!success)
            {
              Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(exceptionMessage);
              return;
            }

            UrlViewModel.Queue(new ImportEdocContext()
            {
              Type = ImportContextType.Edoc,
              Path = extStore.NativePath(Name),
              MimeType = this.FakeEdoc.MimeType
            });
          }
          else
          {
            // In every other case the import is queued with the local path as it is.
            UrlViewModel.Queue(new ImportEdocContext()
            {
              Type = ImportContextType.Edoc,
              Path = Path,
              MimeType = this.FakeEdoc.MimeType
            });
          }
        });
      }
    }

    public string OpenInText
    {
      get
      {
        return Resources.Strings.UI_OPEN_IN;
      }
    }

    public string ShareText
    {
      get
      {
        return Resources.Strings.UI_SHARE;
      }
    }

    public ICommand OpenInCommand
    {
      get
      {
        return new MvxCommand(() =>
        {
          // Hands FakeEdoc, with its path, IV, encryption flag and MIME type, to the platform task
          // that opens the file.
          Mvx.IoCProvider.Resolve<IOpenEdocTask>().Open(this.FakeEdoc);
        });
      }
    }

    public ICommand ShareCommand
    {
      get
      {
        return new MvxCommand(() =>
        {
          Mvx.IoCProvider.Resolve<IOpenEdocTask>().Share(this.FakeEdoc, false);
        });
      }
    }

    /// <summary>
    /// Read from user settings on each access, so a change to the setting applies at the next read.
    /// </summary>
    public bool IsEncrypt
    {
      get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().EncryptEdoc; }
    }

    /// <summary>
    /// Recomputed from Path on each access, so it follows any later change to Path.
    /// </summary>
    public string Name
    {
      get { return Mvx.IoCProvider.Resolve<IAbsoluteFileStore>().GetFileName(Path); }
    }
  }
}
