/*
 * Shows a template's configuration list for a briefcase, backed by the metadata object in the
 * MetaDataResult passed in. CheckBox2 maps to the metadata's ignoreAll flag. Setting it also
 * switches every listed item's enabled flag to the opposite value, so items are disabled while all
 * are ignored. Listing converts between the metadata's array and a list. Warning is shown when the
 * metadata says a template cannot be created.
 */
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Commands;
using MvvmCross;
using MvvmCross.Base;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Upload;

namespace Obnevio.Mobile.Core.ViewModel.Dialog
{
    public class MetaDataResult : BaseDialogResult
    {
        public Network.Upload.BriefcaseTemplateConfigureInfoList metadata;
    }
    public class BriefCaseTemplatePropertyDialogViewModel : BaseDialogViewModel<MetaDataResult>
    {
        /// <summary>
        /// Not assigned to Result here, so the inherited OK produces a fresh default result unless
        /// Result is set elsewhere.
        /// </summary>
        public MetaDataResult Property;
        public BriefCaseTemplatePropertyDialogViewModel(MetaDataResult setup)
        {
            Title = Resources.Strings.UI_SELECT_TEMPLATE;
            Property = setup;
        }

        //Check Box part
        public virtual string CheckBoxString2
        {
            get
            {
                return Resources.Strings.UI_BF_IGNOREFIELD;
            }
            set
            {
                RaisePropertyChanged(() => CheckBoxString2);
            }
        }
        public virtual bool CheckBox2
        {
            get
            {
                // Requires Property and its metadata to be non-null.
                return Property.metadata.ignoreAll;
            }
            set
            {
                // The flag is stored first because IsCheckedEnable reads it back to compute each
                // item's value. Example: ticking the box sets ignoreAll to true and every
                // item_Enabled to false.
                Property.metadata.ignoreAll = value;
                // Listing returns a new list, but the items in it are the metadata's own objects,
                // so the change sticks.
                foreach (BriefcaseTemplateConfigureInfo item in Listing)
                {
                    item.item_Enabled = IsCheckedEnable;
                }
                RaisePropertyChanged(() => CheckBox2);
                RaisePropertyChanged(() => IsCheckedEnable);
            }
        }
        public virtual bool IsCheckedEnable
        {
            get
            {
                // Always the inverse of CheckBox2; it has no setter, so CheckBox2's setter raises
                // its change.
                return !CheckBox2;
            }
        }
        //Warning Part
        public virtual bool Warning
        {
            get
            {
                return !Property.metadata.canCreateTemplate;
            }
        }

        //Listing part
        public virtual List<BriefcaseTemplateConfigureInfo> Listing
        {
            get
            {
                // Returns a copy on each read, so adding to or removing from it leaves the
                // metadata unchanged; the setter replaces the whole array.
                return Property.metadata.BriefcaseInfo.ToList();
            }
            set
            {
                Property.metadata.BriefcaseInfo = value.ToArray();
                RaisePropertyChanged(() => Listing);
            }
        }

        public virtual string TemplateBriefCaseString
        {
            get
            {
                return Resources.Strings.UI_BF_TEMPLATE;
            }
        }
        public virtual string NonCreatingTemplateBriefCaseString
        {
            get
            {
                return Resources.Strings.UI_NONCREATION_BF_TEMPLATE;
            }
        }
        public virtual string SELECTTEMPLATE
        {
            get
            {
                return Resources.Strings.UI_SELECT_TEMPLATE;
            }
        }
        public virtual string Ignore
        {
            get
            {
                return Resources.Strings.UF_BF_IGNORE;
            }
        }
        public virtual string MatchTemplateString
        {
            get
            {
                return Resources.Strings.UI_BF_MATCHTEMPLATE;
            }
        }
    }
}
