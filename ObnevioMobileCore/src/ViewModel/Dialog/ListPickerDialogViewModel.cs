/*
 * Defines the generic list picker dialog and its item and result types. ListPickerDialogViewModel
 * holds the items, and a tap stores the item and its index in Result and then runs OKCommand, so
 * callers receive the choice through the base dialog's normal confirm path. Most subclasses only
 * fix the item type, add display strings or adjust the OK and Cancel buttons. Two of them return
 * the choice differently: NativeListPickerDialogViewModel builds Result from properties the view
 * sets, and MapListPickerDialogViewModel closes and calls the callback itself, because its OK
 * signs the user out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Commands;
using System.Windows.Input;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    /// <summary>
    /// Result from picker dialog.
    /// </summary>
    public class ListPickerDialogResult<TItem> : BaseDialogResult
    {
        /// <summary>
        /// SelectedIndex.
        /// </summary>
        public int SelectedIndex { get; set; }

        /// <summary>
        /// Selected list picker item.
        /// </summary>
        public TItem SelectedItem { get; set; }
    }

    /// <summary>
    /// Result from picker dialog.
    /// </summary>
    public class ListPickerDialogResultEx<TItem> : BaseDialogResult
    {
        /// <summary>
        /// SelectedIndex.
        /// </summary>
        public int SelectedIndex { get; set; }

        /// <summary>
        /// Selected list picker item.
        /// </summary>
        public TItem SelectedItem { get; set; }

        /// <summary>
        /// Gets or sets whether to Apply to All, or just to Current.
        /// </summary>
        public bool ApplyAll { get; set; }
    }

    /// <summary>
    /// Represents each item on the picker aka dialog aka text list.
    /// </summary>
    public class ListPickerDialogItem : IListPickerDialogItem
    {
        /// <summary>
        /// Gets or sets an Id value that differentiates this item from other items.
        /// </summary>
        public int ItemId { get; set; }

        /// <summary>
        /// Gets or sets the text to display for this item.
        /// </summary>
        public string ItemText { get; set; }

        /// <summary>
        /// Gets or sets whether this item is preselected. Defaults to false.
        /// </summary>
        public bool IsSelected { get; set; }
    }

    /// <summary>
    /// MapPickerDialogItem.
    /// </summary>
    public class MapPickerDialogItem : ListPickerDialogItem
    {
        #region Private Variables

        /// <summary>
        /// Backing field for Access; its setter also picks IconImage.
        /// </summary>
        private int _access;
        private DateTimeOffset _modified;

        #endregion

        #region Public Properties

        /// <summary>
        /// The access level for the folder
        /// </summary>
        public int Access
        {
            get => _access;
            set
            {
                _access = value;
                // Maps each listed FolderAccess value to an icon file name. Any other value leaves
                // IconImage as it was, so an item set first to a known level and then to an
                // unknown one keeps the earlier icon.
                switch (_access)
                {
                    default:
                        break;
                    case (int)FolderAccess.Org:
                        IconImage = "org.png";
                        break;
                    case (int)FolderAccess.Private:
                        IconImage = "private.png";
                        break;
                    case (int)FolderAccess.Public:
                        IconImage = "public.png";
                        break;
                    case (int)FolderAccess.Shared:
                        IconImage = "shared.png";
                        break;
                }
            }
        }

        /// <summary>
        /// The last modified date of folder item
        /// </summary>
        public DateTimeOffset Modified
        {
            get => _modified;
            set
            {
                _modified = value;
                // The short-date pattern "d" follows the current culture. A date part equal to
                // DateTime.MinValue, as in a default DateTimeOffset, gives an empty string so no
                // date is shown.
                string dateStr = _modified.ToString("d");
                ModifiedDateString = _modified.Date == DateTime.MinValue ? "" : dateStr;
            }
        }

        /// <summary>
        /// The image file path
        /// </summary>
        public string IconImage { get; set; }

        /// <summary>
        /// The last modified date string of foler item
        /// </summary>
        public string ModifiedDateString { get; set; }
        #endregion
    }

    /// <summary>
    /// Represents a dialog view that lets a user pick a list item.
    /// </summary>
    public class ListPickerDialogViewModel<TItem>: BaseDialogViewModel<ListPickerDialogResult<TItem>> where TItem : IListPickerDialogItem
    {
        /// <summary>
        /// Replacing the list notifies the view; adding to or removing from the same list object
        /// raises nothing.
        /// </summary>
        private List<TItem> _items;
        /// <summary>
        /// The list of items for the view to pick from.
        /// </summary>
        public List<TItem> Items    
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
                RaisePropertyChanged(() => Items);
            }
        }
                
        /// <summary>
        /// Defaults the ShowOK property to false.
        /// </summary>
        public ListPickerDialogViewModel()
        {    
            // A choice is made by tapping an item, so the OK button starts hidden.
            ShowOK = false;
        }
        
        public ICommand ItemClickCommand
        {
            get
            {
                return new MvxCommand<TItem>(ItemClick);
            }
        }

        /// <summary>
        /// IndexOf searches the current Items and returns -1 when the tapped item is not in it.
        /// Result is set before OKCommand runs so the confirm path sees the choice. The method is
        /// virtual so subclasses can return the choice another way.
        /// </summary>
        public virtual void ItemClick(TItem item)
        {
            Result = new ListPickerDialogResult<TItem>()
            {
                SelectedIndex = Items.IndexOf(item),
                SelectedItem = item
            };

            OKCommand.Execute(null);
        }

        /// <summary>
        /// The Initial Scroll Position
        /// </summary>
        public int InitialScrollPosition { get; set; }
    }

    public class NativeListPickerDialogViewModel : ListPickerDialogViewModel<ListPickerDialogItem>
    {
        public int SelectedIndex
        {
            get;
            set;
        }

        public ListPickerDialogItem SelectedItem
        {
            get;
            set;
        }

        /// <summary>
        /// Rebuilds Result from SelectedIndex and SelectedItem instead of using any value from
        /// ItemClick. If those were never set, the result carries index 0 and a null item.
        /// </summary>
        protected override void OK()
        {
            Result = new ListPickerDialogResult<ListPickerDialogItem>()
            {
                SelectedIndex = SelectedIndex,
                SelectedItem = SelectedItem
            }; 
            base.OK();
        }
    }

    public class TextListPickerDialogViewModel : ListPickerDialogViewModel<ListPickerDialogItem>
    {
        public TextListPickerDialogViewModel() { }

        /// <summary>
        /// Each string becomes an item whose ItemId is its position in the source sequence, so
        /// callers such as the OCR dialog can map ItemId back to an index in their own list.
        /// </summary>
        public TextListPickerDialogViewModel(IEnumerable<string> list)
        {
            Items = list.Select((str, index) => new ListPickerDialogItem
            {
                ItemId = index,
                ItemText = str
            }).ToList();
        }
    }

    public class MapListPickerDialogViewModel : ListPickerDialogViewModel<MapPickerDialogItem>
    {
        public MapListPickerDialogViewModel()
        {
            // OK is shown and enabled as a log-out button, with Cancel beside it.
            OKEnabled = true;
            ShowOK = true;
            ShowCancel = true;
            OKText = Strings.UI_LOG_OUT;
        }

        /// <summary>
        /// Closes through CloseCommand and passes Result straight to CallbackAction instead of
        /// going through OK, which in this class signs the user out, so tapping an entry does not
        /// sign out.
        /// </summary>
        public override void ItemClick(MapPickerDialogItem item)
        {
            Result = new ListPickerDialogResult<MapPickerDialogItem>()
            {
                SelectedIndex = Items.IndexOf(item),
                SelectedItem = item
            };

            CloseCommand.Execute(null);
            CallbackAction?.Invoke(Result);
        }

        protected override void OK()
        {
            // Sign-out runs first, then the base OK completes with whatever Result is currently
            // set.
            MvvmCross.Mvx.IoCProvider.Resolve<IEsriUtil>().SignOut();
            base.OK();
        }

        public MapListPickerDialogViewModel(IEnumerable<string> list)
        {
            // Uses the same position-as-ItemId wrapping as TextListPickerDialogViewModel; icons
            // and dates stay unset until Access and Modified are assigned.
            Items = list.Select((str, index) => new MapPickerDialogItem
            {
                ItemId = index,
                ItemText = str
            }).ToList();
        }
    }

    public class MessageTextListPickerDialogViewModel : TextListPickerDialogViewModel
    {
        public string Message
        {
            get;
            set;
        }
    }

    public class TextDetailListPickerDialogItem : ListPickerDialogItem
    {
        public string ItemDetail
        {
            get;
            set;
        }
    }

    public class TextDetailListPickerDialogViewModel : ListPickerDialogViewModel<TextDetailListPickerDialogItem>
    {
    }

    public class CertificateListPickerDialogItem : TextDetailListPickerDialogItem
    {
        /// <summary>
        /// Typed as object, so this class holds the certificate without referring to any platform
        /// type.
        /// </summary>
        public object NativeObject
        {
            get;
            set;
        }
    }

    public class CertificateListPickerDialogViewModel : ListPickerDialogViewModel<CertificateListPickerDialogItem>
    {
        /// <summary>
        /// Fixed display strings for the certificate picker's import action, password prompt and
        /// file-format error.
        /// </summary>
        public string ImportCertificateText
        {
            get
            {
                return Strings.UI_IMPORT_CERTIFICATE;
            }
        }

        public string PasswordPromptTitle
        {
            get
            {
                return Strings.UI_PASSWORD;
            }
        }

        public string PasswordPromptMessage
        {
            get
            {
                return Strings.UI_CERTIFICATE_PASSWORD__MESSAGE;
            }
        }

        public string CorruptedFileErrorMessage
        {
            get
            {
                return Strings.MSG_INVALID_FILE_FORMAT;
            }
        }
    }

    public class MenuListPickerDialogItem : ListPickerDialogItem
    {
        public bool IsDestructive
        {
            get;
            set;
        }

        public ICommand ItemCommand
        {
            get;
            set;
        }
    }

    public class MenuListPickerDialogViewModel : ListPickerDialogViewModel<MenuListPickerDialogItem>
    {
    }

    public class SwitchViewListPickerDialogItem : IListPickerDialogItem
    {
        public int ItemId { get; set; }

        public string ItemText { get; set; }

        public bool IsSelected { get; set; }
    }

    public class SwitchViewListPickerDialogViewModel : ListPickerDialogViewModel<SwitchViewListPickerDialogItem>
    {
        public SwitchViewListPickerDialogViewModel()
        {
            // This picker offers no Cancel button.
            ShowCancel = false;
        }
    }

    public class TeamListPickerItem : ListPickerDialogItem
    {
        public System.Guid Guid { get; set; }
    }

    public class TeamListPickerDialogViewModel : ListPickerDialogViewModel<TeamListPickerItem>
    {
    }

    public class TextFontListPickerDialogItem : IListPickerDialogItem
    {
        public int ItemId { get; set; }

        public string ItemText { get; set; }

        public bool IsSelected { get; set; }

        public SignatureFont TextFont { get; set; }
    }

    public class TextFontListPickerDialogViewModel : ListPickerDialogViewModel<TextFontListPickerDialogItem>
    {
    }

    public class StampListPickerDialogItem : ListPickerDialogItem
    {
        public StampViewModel ViewModel { get; set; }

        /// <summary>
        /// Reads through to the stamp view model on each access, so ViewModel must be set before
        /// this is bound.
        /// </summary>
        public FileCacheRequest ImageRequest => ViewModel.ImageRequest;
    }

    public class StampListPickerDialogViewModel : ListPickerDialogViewModel<StampListPickerDialogItem>
    {
    }
}
