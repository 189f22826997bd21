/*
 * Builds the document viewer's menus and the actions behind them: localized labels, commands for
 * fields, annotations, printing, offline saving, sharing and email, view switching, and saving an
 * edited PDF. ShowMoreActions and ShareOrEmailCommand each collect the actions the current
 * permissions allow into a picker dialog, and the chosen item's command runs when the dialog
 * closes. Most commands first check IsEditingName: if a rename is in progress, the tap only ends
 * it. IsShowingContextMenu is set while a picker is open and cleared in its callback. Mode,
 * ShowThumbnails and the Edoc object are shared state that the view-switch and PDF-save paths
 * change.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Metadata;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Operation.OfflineOperation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using MvvmCross.IoC;
using MvvmCross.Commands;
using MvvmCross.Plugin.Email;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Location;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.Services;
using Obnevio.Mobile.Core.ViewModel.Listing.Entry;
using Entry = Obnevio.Mobile.Core.Model.BusinessLayer.Entry;

namespace Obnevio.Mobile.Core.ViewModel.Document
{
    public partial class DocumentViewModel : ContentViewModel, IClipboardSource, IBaseEntryClipboardSource<EntryListing, Model.BusinessLayer.Entry, EntryEntity>, IMvxViewModel<DocumentViewModelParameter>
    {
        public string ViewElectronicFileText => Strings.UI_ELECTRONIC_FILE;
        public string TextText => Strings.UI_TEXT;
        public string ShareText => Strings.UI_SHARE;
        public string AddLocationText => Strings.UI_LOCATION;
        public string LocationUnavailableText => Strings.MSG_LOCATION_UNAVAILABLE;
        /// <summary>
        /// Both conditions must hold to get the export label: the document is online and the addon
        /// cannot export pages. Offline documents, or users whose addon allows page export, see the
        /// plain "open in" label instead.
        /// </summary>
        public string OpenInText => !_document.OfflineMode  && !MvxIoCProvider.Instance.Resolve<IUserSettingsManager>().AddonCanExportObnevioPages ? Strings.UI_EXPORT_EDOC : Strings.UI_OPEN_IN ;
        public string SwitchViewText => Strings.UI_SWITCH_VIEW;
        public string BusinessProcessesText => Strings.UI_PROCESSES;
        public string DigitalSignatureText => Strings.UI_DIGITAL_SIGNATURE;
        public string FieldsText => Strings.UI_FIELDS;
        public string StartVersionText => Strings.UI_START_TRACKING_VERSION;
        public string VersionHistoriesText => Strings.UI_VERSION_HISTORY;
        public string SingleVersionHistory => Strings.UI_VERSION_HISTORY_SINGLE;
        public string AnnotationsText => Strings.UI_ANNOTATIONS;
        public string PropertiesText => Strings.UI_PROPERTIES;
        public string AddToLibraryText => Strings.UI_ADD_TO_LIBRARY;
        public string SendAsEmailText => Strings.UI_SEND_AS_EMAIL;
        public string SecureShareText => Strings.UI_SECURE_SHARE;
        public string PrintObnevioPagesText => Strings.UI_PRINT;
        public string TagsText => Strings.UI_TAGS;
        public string AddImagesText => Strings.UI_ADD_IMAGES;
        public string DeleteText => Strings.UI_DELETE;
        public string NoPagesText => Strings.UI_DOC_NO_PAGES;
        public string MakeOfflineText => Strings.UI_MAKE_OFFLINE;
        public string EditText => Strings.UI_EDITS;
        public string EditImageText => Strings.UI_EDIT_LF_IMAGE;
        public string RotateText => Strings.UI_ROTATE;
        public string ReorderText => Strings.UI_REORDER;
        public string RenameText => Strings.UI_RENAME;
        public string DirectionsText => Strings.UI_DIRECTIONS;
        public string GetDirectionsText => Strings.UI_GET_DIRECTIONS;
        public string MetadataText => Strings.UI_METADATA;
        public string SaveCommandText => Strings.UI_SAVE;
        /// <summary>
        /// Empty when no check-out is shown. Otherwise the wording depends on
        /// CanEditCheckOutComment, so a user who can edit the comment gets the owner text and
        /// anyone else gets the non-owner text.
        /// </summary>
        public string CheckOutText
        {
            get
            {
                if (!ShouldShowCheckOut)
                {
                    return "";
                }
                else
                {
                    if (!CanEditCheckOutComment)
                    {
                        return Strings.CHECK_OUT_TEXT_NOT_OWNER;
                    }
                    else
                    {
                        return Strings.CHECK_OUT_TEXT_OWNER;
                    }
                }
            }
        }

        /// <summary>
        /// Pairs with CheckOutText and follows the same two branches. The leading space lets the
        /// view append this string directly after the check-out text.
        /// </summary>
        public string CheckOutDetails
        {
            get
            {
                if (!ShouldShowCheckOut)
                {
                    return "";
                }
                else
                {
                    if (!CanEditCheckOutComment)
                    {
                        return $" {Strings.UI_SEE_DETAILS}";
                    }
                    else
                    {
                        return $" {Strings.UI_ENTER_DETAILS}";
                    }
                }
            }
        }
        public string EditPdfText => Strings.UI_EDIT_PDF;
        public string SavePdfText => Strings.UI_SAVE_PDF;

        /// <summary>
        /// Each read of an expression-bodied command property like this one builds a new
        /// MvxCommand. The fields page is opened for the current entry, repository and version, and
        /// the offline flag is passed so that page works without the server.
        /// </summary>
        public ICommand ShowMetadataCommand => new MvxCommand(() =>
    {
            if (IsEditingName)
            {
                IsEditingName = false;
            }
            else
            {
                NavigatePublic(typeof(FieldsViewModel), new FieldsViewModelRequestParameter
                {
                    EntryId = _document.Entry.Entity.EntryID,
                    OfflineMode = IsOfflineMode,
                    VersionNum = _document.VersionNumber,
                    RepositoryId = _document.Entry.Entity.RepositoryID,
                });
            }
        });

        public ICommand ShowAnnotationCommand => new MvxCommand(() =>
        {
            if (IsEditingName)
            {
                IsEditingName = false;
            }
            else
            {
                // Annotations that still need downloading are refreshed before navigation, so the
                // annotation page opens on current data.
                if (_document.Annotation.NeedsDownload)
                {
                    _document.Annotation.RefreshAllAnnotations(null);
                }
                NavigatePublic<AnnotationViewModel, AnnotationViewModel.Parameter>(new AnnotationViewModel.Parameter
                {
                    DocumentId = DocumentId,
                    InitAnnotationId = _initAnnotationId,
                    InitPageNum = _initAnnotationPageNum,
                    VersionNum = _document.VersionNumber
                });
                // Resets the one-shot start position after it has been passed on, so a later open
                // does not jump back to the same annotation. The value -1 for the page and 0 for
                // the id mean no start target.
                _initAnnotationPageNum = -1;
                _initAnnotationId = 0;
                // Also enters annotation edit mode where allowed. ModifyAnnotationCommand ignores
                // this call unless annotations can be modified and the mode is still None.
                ModifyAnnotationCommand.Execute(null);
            }
        });

        /// <summary>
        /// Only moves out of None. Calling it while already editing has no effect. The edit mode
        /// depends on the view: Edit for the image view, TextViewEdit for the text view.
        /// </summary>
        public ICommand ModifyAnnotationCommand => new MvxCommand(() =>
        {
            if (CanModifyAnnotation && CurrentAnnotationMode == AnnotationMode.None)
            {
                if (Mode == DocumentViewMode.Image)
                {
                    CurrentAnnotationMode = AnnotationMode.Edit;
                }
                else
                {
                    CurrentAnnotationMode = AnnotationMode.TextViewEdit;
                }
            }
        });

        /// <summary>
        /// Opens the tag editor for the current entry only. Unlike most commands here, it does not
        /// check IsEditingName first.
        /// </summary>
        public ICommand TagsComman => new MvxCommand(() => NavigatePublic<AddRemoveTagsViewModel, AddRemoveTagsViewModelParameter>(new AddRemoveTagsViewModelParameter
        {
            EntryId = _document.Entry.Entity.EntryID
        }));

        public ICommand PrintCommand => new MvxCommand(() =>
        {
            if (IsEditingName)
            {
                IsEditingName = false;
            }
            else
            {
                // Only one print run per entry is started. If the print manager reports this entry
                // is already printing, the existing job's download dialog is shown instead of a
                // second job.
                if (!MvxIoCProvider.Instance.Resolve<IPrintManager>().IsPrintingDocument(_document.Entry.Entity.EntryID))
                {
                    PrintOperation.PrintDocument(_document.Entry.Entity.EntryID, true);
                }
                else
                {
                    _document.Entry.PrintJob.Operation.OpenDownloadDialog();
                }
            }
        });

        public ICommand ShowPropertiesCommand => new MvxCommand(() =>
        {
            if (IsEditingName)
            {
                IsEditingName = false;
            }
            else
            {
              NavigatePublic<PropertyViewModel, PropertyViewModelRequestParameter>(new PropertyViewModelRequestParameter
                {
                    EntryId = _document.Entry.Entity.EntryID
                });
            }
        });

        public ICommand SwitchViewCommand => new MvxCommand(ShowSwitchDialog);

        public ICommand MakeOfflineCommand => new MvxCommand(() =>
        {
            if (IsEditingName)
            {
                IsEditingName = false;
            }
            else
            {
                // The check is repeated inside the command because the command can be run from
                // places other than the menu, which already filters on CanMakeOffline.
                if (CanMakeOffline)
                {
                    var task = OfflineSaveOperation.OfflineSave(_document.Entry, null, true);
                    // With a background utility registered, the save runs under its protection so
                    // it can continue in the background. Without one, the save is queued on the
                    // default operation queue.
                    if (MvxIoCProvider.Instance.CanResolve<IBackgroundUtil>())
                    {
                        MvxIoCProvider.Instance.Resolve<IBackgroundUtil>().RunOperationBackgroundSafe(task);
                    }
                    else
                    {
                        task.AddToDefaultQueue();
                    }
                }
            }
        });

        /// <summary>
        /// Builds a short submenu with only the sharing routes currently permitted: share, email
        /// and secure share, in that order. If none are allowed, no dialog is shown.
        /// </summary>
        public ICommand ShareOrEmailCommand => new MvxCommand(() =>
       {
           IsShowingContextMenu = true;

           var items = new List<MenuListPickerDialogItem>();
           if (CanShare)
           {
               items.Add(new MenuListPickerDialogItem
               {
                   ItemText = ShareText,
                   ItemCommand = ShareCommand
               });
           }

           if (CanEmail)
           {
               items.Add(new MenuListPickerDialogItem
               {
                   ItemText = SendAsEmailText,
                   ItemCommand = SendAsEmailCommand
               });
           }

           if (CanSecureShare)
           {
               items.Add(new MenuListPickerDialogItem
               {
                   ItemText = SecureShareText,
                   ItemCommand = SecureShareCommand
               });
           }

           if (items.Count > 0)
           {
               MvxIoCProvider.Instance.Resolve<IDialogViewPresenter>().ShowDialog(new MenuListPickerDialogViewModel
               {
                   Title = ContextMenuTitle,
                   Items = items,
                   CancelText = CancelText,
               }, result =>
               {
                   // Cleared before the selected command runs, so a command that opens another
                   // menu is not blocked by the re-entry guard. A cancelled or null result runs
                   // nothing.
                   IsShowingContextMenu = false;
                   if (result != null && !result.IsCanceled)
                   {
                       result.SelectedItem.ItemCommand.Execute(null);
                   }
               });
           }
       });

        public ICommand MoreCommand => new MvxCommand(ShowMoreActions);

        /// <summary>
        /// The first tap while renaming only ends the rename, and a tap while a menu is already
        /// open is ignored. Otherwise the menu is built in a fixed order, and each item appears
        /// only if its permission flag is true.
        /// </summary>
        public void ShowMoreActions()
        {
            if (IsEditingName)
            {
                IsEditingName = false;
            }
            else if (IsShowingContextMenu)
            {
                return;
            }
            else
            {
                IsShowingContextMenu = true;

                var items = new List<MenuListPickerDialogItem>();
                // Contains(...) != true is true when ToolbarActions is null or lacks the action.
                // Actions already placed on the toolbar are kept out of this menu, and every
                // action is listed here when there is no toolbar list.
                if (ToolbarActions?.Contains(DocumentViewerToolbarAction.BusinessProcess) != true)
                {
                    if (CanBP)
                    {
                        items.Add(new MenuListPickerDialogItem
                        {
                            ItemText = BusinessProcessesText,
                            ItemCommand = BusinessProcessCommand,
                        });
                    }
                }

                if (ToolbarActions?.Contains(DocumentViewerToolbarAction.Metadata) != true)
                {
                    if (CanDocumentMetadata)
                    {
                        items.Add(new MenuListPickerDialogItem
                        {
                            ItemText = MetadataText,
                            ItemCommand = ShowDocumentMetadataCommand,
                        });
                    }
                }

                if (ToolbarActions?.Contains(DocumentViewerToolbarAction.Fields) != true)
                {
                    if (CanMetadata)
                    {
                        items.Add(new MenuListPickerDialogItem
                        {
                            ItemText = FieldsText,
                            ItemCommand = ShowMetadataCommand,
                        });
                    }
                }

                if (ToolbarActions?.Contains(DocumentViewerToolbarAction.Annotation) != true)
                {
                    // Users who can modify annotations get edit mode. Users who cannot, but may
                    // view the fallback list, get the read-only annotation page. Both use the same
                    // label, and at most one of the two is added.
                    if (CanModifyAnnotation)
                    {
                        items.Add(new MenuListPickerDialogItem
                        {
                            ItemText = AnnotationsText,
                            ItemCommand = ModifyAnnotationCommand,
                        });
                    }
                    else if (CanShowFallbackAnnotationList)
                    {
                        items.Add(new MenuListPickerDialogItem
                        {
                            ItemText = AnnotationsText,
                            ItemCommand = ShowAnnotationCommand,
                        });
                    }
                }

                if (ToolbarActions?.Contains(DocumentViewerToolbarAction.Offline) != true)
                {
                    if (CanMakeOffline)
                    {
                        items.Add(new MenuListPickerDialogItem
                        {
                            ItemText = MakeOfflineText,
                            ItemCommand = MakeOfflineCommand,
                        });
                    }
                }

                if (RenameEnabled)
                {
                    items.Add(new MenuListPickerDialogItem
                    {
                        ItemText = RenameText,
                        ItemCommand = RenameCommand,
                    });
                }

                if (CanEdit)
                {
                    items.Add(new MenuListPickerDialogItem
                    {
                        ItemText = EditImageText,
                        ItemCommand = EditImageCommand,
                    });
                }

                if (CanEditText)
                {
                    items.Add(new MenuListPickerDialogItem
                    {
                        ItemText = EditText,
                        ItemCommand = EditTextCommand,
                    });
                }

                if (CanSwitchMode)
                {
                    items.Add(new MenuListPickerDialogItem
                    {
                        ItemText = SwitchViewText,
                        ItemCommand = SwitchViewCommand,
                    });
                }

                if (CanJumpPages)
                {
                    items.Add(new MenuListPickerDialogItem
                    {
                        ItemText = JumpToPageText,
                        ItemCommand = JumpToPageCommand,
                    });
                }

                // Open-in is listed only on non-iOS platforms, and only when sharing is allowed.
                if ((CanShare && BaseApp.Platform != PlatformType.iOS))
                {
                    items.Add(new MenuListPickerDialogItem
                    {
                        ItemText = OpenInText,
                        ItemCommand = OpenInCommand
                    });
                }

                // This entry opens the share submenu rather than sharing directly, so the user
                // chooses among share, email and secure share.
                if (CanShareOrEmail)
                {
                    items.Add(new MenuListPickerDialogItem
                    {
                        ItemText = ShareText,
                        ItemCommand = ShareOrEmailCommand
                    });
                }

                if (CanAddLocation)
                {
                    items.Add(new MenuListPickerDialogItem
                    {
                        ItemText = AddLocationText,
                        ItemCommand = AddLocationCommand,
                    });
                }

                if (CanPrint)
                {
                    items.Add(new MenuListPickerDialogItem
                    {
                        ItemText = PrintObnevioPagesText,
                        ItemCommand = PrintCommand,
                    });
                }

                MvxIoCProvider.Instance.Resolve<IDialogViewPresenter>().ShowDialog(new MenuListPickerDialogViewModel
                {
                    Title = ContextMenuTitle,
                    Items = items,
                    CancelText = CancelText,
                }, result =>
               {
                   // Released before the chosen item's command executes, for the same reason as in
                   // the share submenu.
                   IsShowingContextMenu = false;
                   if (result != null && !result.IsCanceled)
                   {
                       result.SelectedItem.ItemCommand.Execute(null);
                   }
               });
            }
        }

        /// <summary>
        /// Offers only the views this document has, with the current Mode marked as selected. The
        /// electronic file view also requires CanViewEdoc, not just the file's presence.
        /// </summary>
        private void ShowSwitchDialog()
        {
            if (IsEditingName)
            {
                IsEditingName = false;
            }
            else
            {
                var items = new List<SwitchViewListPickerDialogItem>();
                if (HasImage)
                {
                    items.Add(new SwitchViewListPickerDialogItem
                    {
                        ItemText = ViewImagesText,
                        IsSelected = (Mode == DocumentViewMode.Image)
                    });
                }
                if (HasText)
                {
                    items.Add(new SwitchViewListPickerDialogItem
                    {
                        ItemText = TextText,
                        IsSelected = (Mode == DocumentViewMode.Text)
                    });
                }
                if (HasEdoc && CanViewEdoc)
                {
                    items.Add(new SwitchViewListPickerDialogItem
                    {
                        ItemText = ViewElectronicFileText,
                        IsSelected = (Mode == DocumentViewMode.Edoc)
                    });
                }

                var viewModel = new SwitchViewListPickerDialogViewModel
                {
                    Items = items,
                    Title = Strings.UI_SWITCH_VIEW
                };

                DialogViewPresenter.ShowDialog(viewModel, result =>
                {
                    if (!result.IsCanceled)
                    {
                        // The chosen view is passed on as its display label, and
                        // SwitchToSelectedView maps it back to a mode. The three labels must
                        // therefore stay distinct.
                        SwitchToSelectedView(result.SelectedItem.ItemText);
                    }
                });
            }
        }

        /// <summary>
        /// Compares the label against the three view labels. A label matching none of them leaves
        /// Mode unchanged. Switching to the electronic file also hides the thumbnail strip; the
        /// other two modes leave ShowThumbnails as it is.
        /// </summary>
        private void SwitchToSelectedView(string text)
        {
            if (text == ViewImagesText)
            {
                Mode = DocumentViewMode.Image;
            }
            else if (text == TextText)
            {
                Mode = DocumentViewMode.Text;
            }
            else if (text == ViewElectronicFileText)
            {
                Mode = DocumentViewMode.Edoc;
                ShowThumbnails = false;
            }
        }

        /// <summary>
        /// NeedEntireFile is set before the switch to Edoc mode, so the electronic view loads the
        /// complete file rather than streaming it. Editing relies on having the whole file.
        /// </summary>
        public ICommand EditPdfCommand => new MvxCommand(() =>
        {
            NeedEntireFile = true;
            SwitchToSelectedView(ViewElectronicFileText);
        });

        /// <summary>
        /// Order matters here: the local save, then burning signatures into the file, then the
        /// upload of Edoc.LocalLocation. If the upload ran before BurnSignatures, it would send the
        /// file without the signatures. Awaiting WaitUntilFinished() waits until the upload reports
        /// success, and only then are the toast, the metadata refresh and the switch back to Edoc
        /// mode done. A failed upload leaves the view as it was.
        /// </summary>
        public ICommand SavePdfCommand => new MvxCommand(async () =>
        {
            SavePdfLocalCommand.Execute(null);
            await BurnSignatures();
            // The upload entry is built from the Edoc's current local file, which by now holds the
            // locally saved edits and any burned-in signatures, under the same entry and parent.
            var task = OfflineUploadOperation.UploadFile(new OfflineEntry()
            {
                EntryId = Edoc.EntryId,
                ParentEntryId = Edoc.Entry.Entity.ParentID,
                Entity = Edoc.Entry.Entity,
                OfflineFilePath = Edoc.LocalLocation
            });

            if (await task.WaitUntilFinished())
            {
                // Show a success toast upon successfully save the document.
                ShowToast(string.Format(Strings.MSG_DOCUMENT_HAS_BEEN_SAVED, Edoc.Entry.Entity.Name), ToastType.Save, ToastDuration.Long);
                // After a successful upload, fields, tags, links, properties and digital signature
                // data are fetched again, since the server-side file has changed.
                _document.Metadata.UpdateEntryMetadata(MetadataFlags.FETCH_FIELDS | MetadataFlags.FETCH_TAGS | MetadataFlags.FETCH_LINKS |
                                              MetadataFlags.FETCH_PROPERTIES | MetadataFlags.FETCH_DIGITALSIGNATURE);
                Mode = DocumentViewMode.Edoc;
            }
        });

        /// <summary>
        /// Does nothing when there are no pending signatures. Otherwise it writes them into the PDF
        /// at the Edoc's native path, using the PDF password for protected files, and marks the
        /// Edoc as burned.
        /// </summary>
        private async System.Threading.Tasks.Task BurnSignatures()
        {
            if (Edoc.Signatures.Count > 0)
            {
                // Burn the signature into the file first.
                var pdf = MvxIoCProvider.Instance.Resolve<IPdfUtil>();
                var nativePath = MvxIoCProvider.Instance.Resolve<IMvxFileStore>().NativePath(Edoc.LocalLocation);
                await pdf.BurnSignatures(nativePath, Edoc.PdfPassword, Edoc.Signatures);
                Edoc.IsSignatureBurned = true;
                // The signature list is cleared and the change announced on the main thread,
                // because bindings read Edoc. Clearing it stops the same signatures from being
                // drawn again over the burned-in copies.
                InvokeOnMainThread(() =>
                {
                    Edoc.Signatures.Clear();
                    RaisePropertyChanged(() => Edoc);
                });
            }
        }

        /// <summary>
        /// Streaming a PDF needs all of the following: iOS, online mode, a web service that reports
        /// version 10.4.1 or later, the "pdf" extension, and permission to view the electronic
        /// file. The extension check is an exact, case-sensitive string comparison.
        /// </summary>
        private bool SupportStreamPdf =>
            BaseApp.Platform == PlatformType.iOS &&
            IsOfflineMode == false &&
            MvxIoCProvider.Instance.Resolve<IUserSettingsManager>().IsWSVersion1041AndUp &&
            Entry.Entity.Extension == "pdf" &&
            CanViewEdoc;

        /// <summary>
        /// Editing needs the same online, extension and permission conditions as streaming, but
        /// does not depend on platform or server version.
        /// </summary>
        private bool SupportEditingPdf =>
            IsOfflineMode == false &&
            Entry.Entity.Extension == "pdf" &&
            CanViewEdoc;

        /// <summary>
        /// The mode condition reduces to "not in Edoc mode, or streaming". In Edoc mode this makes
        /// the edit and save buttons mutually exclusive: streaming shows edit, a fully loaded file
        /// shows save. Outside Edoc mode only edit can show. Both buttons are hidden while a
        /// signature is being edited.
        /// </summary>
        public bool ShouldShowPdfEditButton => SupportEditingPdf && (Mode != DocumentViewMode.Edoc || (Mode == DocumentViewMode.Edoc && IsPdfStreaming)) && !IsEditingSignature;

        public bool ShouldShowPdfSaveButton => SupportEditingPdf && Mode == DocumentViewMode.Edoc && IsPdfStreaming == false && !IsEditingSignature;

        public ICommand AddToLibraryCommand => new MvxCommand(() =>
        {
            if (IsEditingName)
            {
                IsEditingName = false;
            }
            else
            {
                // The view model is passed as its own clipboard source, so the library operation
                // takes the entries from this document.
                AddEntriesToLibraryOperation<EntryListing>.AddEntriesToLibrary(this);
            }
        });

        public ICommand SecureShareCommand => new MvxCommand(() =>
        {
            // Secure share always receives a one-item collection holding the current entry.
            DialogViewPresenter.ShowDialog<SecureShareDialogResult>(new SecureShareDialogViewModel
            {
                ObservableDocumentEntryListing = new ObservableCollection<Model.BusinessLayer.Entry>
                {
                    Entry
                }
            });
        });

        public ICommand SendAsEmailCommand => new MvxCommand(() =>
        {
            if (IsEditingName)
            {
                IsEditingName = false;
            }
            else
            {
                // The email client's HTML support decides whether images are inlined. The same
                // flag goes to both the body builder and the compose call, so they stay
                // consistent.
                bool useInlineImages = MvxIoCProvider.Instance.Resolve<IComposeEmailTaskEx>().CanUseHtmlFormat;
                var subject = EmailService.GetSubject<EntryListing>(this);
                // The body receives CurrentPageNum + 1, so a current page value of 2 is passed as
                // 3. Whether to include the web link comes from user settings.
                var body = EmailService.GetBody<EntryListing>(this, CurrentPageNum + 1, MvxIoCProvider.Instance.Resolve<IUserSettingsManager>().IncludeWALink, useInlineImages);
                ComposeEmail(null, null, subject, body, useInlineImages);
            }
        });

        /// <summary>
        /// Open-in and share both call Open and differ only in the flag passed: false here, true
        /// for ShareCommand.
        /// </summary>
        public ICommand OpenInCommand => new MvxCommand(() =>
        {
            Open(false);
        });

        public ICommand ShareCommand => new MvxCommand(() =>
        {
            Open(true);
        });

        /// <summary>
        /// Wraps AddLocation. It does not check IsEditingName first, unlike most commands here.
        /// </summary>
        public ICommand AddLocationCommand => new MvxCommand(AddLocation);
    }
}
