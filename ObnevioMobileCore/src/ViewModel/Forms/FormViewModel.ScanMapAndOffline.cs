/*
 * Connects the form view model to device features and offline storage. Scan checks for barcode
 * support and a camera, then sends each scanned value back into the web form as script through
 * EvaluateJavascriptAction. ResolveOpenMapUrl reads a map request from a URL query and opens the
 * device map. EnsureAuthenticated blocks an offline form behind device authentication, with a
 * passcode dialog as fallback. The FormsInfo helpers rewrite one script line in an offline form's
 * HTML into a per-instance or temporary copy and repoint Url at it, so Url, _fileStore,
 * _offlineForm and _offlineInstance are shared by all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Model.DataLayer;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Upload;
using MvvmCross;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using static MvvmCross.Mvx;
using System.IO;
using Obnevio.Mobile.Core.Util;
using MvvmCross.Plugin.File;

namespace Obnevio.Mobile.Core.ViewModel.Forms
{
    public partial class FormViewModel : ContentViewModel, IMvxViewModel<FormViewModelParameter>
    {
        #region Public Properties

        /// <summary>
        /// Chosen once, by platform, when the type is initialised. The Windows script briefly shows
        /// the button area and makes the save button present but invisible, focuses it and clicks
        /// it, then hides it again before asking the modern form to save a draft. The other script
        /// clears submitter, turns off HTML validation, clicks the save button and saves the draft.
        /// </summary>
        static public string SaveDraftJavascript = BaseApp.Platform == PlatformType.Windows ? 
            "$('#form1').attr('novalidate', 'novalidate');\r\n" +
            "$('.button-wrap').show();\r\n" +
            "var element = $('button[value = __SaveAction]')[0];\r\n" +
            "$(element).css({ opacity: 0 }).show();\r\n" +
            "if (typeof element.setActive == 'function')\r\n" +
            "    element.setActive();\r\n" +
            "element.focus();\r\n" +
            "$(element).attr('active','').trigger('click').hide();\r\n" +
            "$('.button-wrap').hide();" +
            "window.ModernForm.saveDraft();" : 
            "submitter = null; " +
            "$('#form1').attr('novalidate', 'novalidate');" +
            "$('button[value = __SaveAction]').attr('active','').trigger('click');" + //trigger is needed to ensure no button is marked as default target when clicking
            "window.ModernForm.saveDraft();"; //script to only save draft without validation. Raises event to js to actually make it work inthe modern form

        /// <summary>
        /// Describes one task button shown to the user: its id, CSS classes, label, colours, border
        /// and command. IsDefaultAction is true only when Classes contains "Approve"; a null
        /// Classes list gives false.
        /// </summary>
        public class TaskAction
        {
            public string Id { get; set; }
            public List<string> Classes { get; set; }
            public string Value { get; set; }
            public int BackgroundColor { get; set; }
            public int Color { get; set; }
            public int BorderColor { get; set; }
            public int BorderWidth { get; set; }
            public ICommand Command { get; set; }
            public bool IsDefaultAction => Classes?.Contains("Approve") ?? false;
            public bool IsVisible { get; set; } = true;
        }

        #endregion Public Properties

        #region Scan

        private static int ScanButtonWidth = 18;
        private static int ScanButtonLeftMargin = 5;

        /// <summary>
        /// Does nothing when the app has no barcode support, and shows an error when the device has
        /// no camera. Otherwise it starts a scan, turns the scanned text into script that sets the
        /// input named by returnInputId, and runs that script. Exceptions raised while starting the
        /// scan are shown as an error message.
        /// </summary>
        public void Scan(string returnInputId)
        {
            try
            {
                if (!BaseApp.SupportBarcodeScan)
                {
                    return;
                }

                if (!IoCProvider.Resolve<IDeviceUtil>().HasCamera)
                {
                    ShowError(Strings.UI_CAMERA_NOT_FOUND_ERROR);
                    return;
                }

                ScanBarcodeAsync((text) =>
                {
                    string javascript = GetSetInputValueJavascript(returnInputId, text);
                    // With no script handler attached, the scanned value is dropped.
                    EvaluateJavascriptAction?.Invoke(javascript);
                });
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Reads the embedded QR scan icon from this assembly and returns it as Base64, or an empty
        /// string when the resource is not found.
        /// </summary>
        public string GetBase64ScanImage()
        {
            using (var stream = typeof(FormViewModel).GetTypeInfo().Assembly.GetManifestResourceStream("Obnevio.Mobile.Core.Resources.Images.qr_scan.png"))
            {
                if (stream == null)
                {
                    return "";
                }

                using (MemoryStream byteStream = new MemoryStream())
                {
                    stream.CopyTo(byteStream);
                    byteStream.Seek(0, SeekOrigin.Begin);
                    return Convert.ToBase64String(byteStream.ToArray()); ;
                }
            }
        }

        #endregion Scan

        #region map

        /// <summary>
        /// The url must be absolute, because new Uri throws on a malformed or relative string, and
        /// nothing here catches that. The mode query value selects coordinates or address; any
        /// other mode, or none, opens nothing.
        /// </summary>
        public void ResolveOpenMapUrl(string url)
        {
            Uri uri = new Uri(url);
            HttpValueCollection query = HttpUtility.ParseQueryString(uri.Query);

            string mode = query["mode"];

            if (mode == "coordinates")
            {
                string latitude = query["latitude"];
                string longitude = query["longitude"];

                Double latitudeDouble = 0;
                Double longitudeDouble = 0;

                // Both values must be present and parse with the invariant number format.
                // Otherwise an error is shown and no map opens.
                if (String.IsNullOrWhiteSpace(latitude)
                    || String.IsNullOrWhiteSpace(longitude)
                    || !Double.TryParse(latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out latitudeDouble)
                    || !Double.TryParse(longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out longitudeDouble))
                {
                    ShowError(Strings.MSG_INVALID_GEO_COORDINATES);
                    return;
                }

                IoCProvider.Resolve<IDeviceUtil>().OpenMap(latitudeDouble, longitudeDouble);
                return;
            }
            else if (mode == "address")
            {
                string address1 = query["address1"];
                string address2 = query["address2"];
                string city = query["city"];
                string state = query["state"];
                string postal = query["postal"];
                string country = query["country"];

                // Parts are joined in a fixed order, with country before postal code and no space
                // after commas. For address1 "1 Main", address2 "Apt 2", city "Paris" and postal
                // "75001" the result is "1 Main Apt 2,Paris,75001".
                string fullAddress = address1 ?? "";
                if (!string.IsNullOrWhiteSpace(address2))
                {
                    fullAddress += $" {address2}";
                }

                if (!string.IsNullOrWhiteSpace(city))
                {
                    fullAddress += $",{city}";
                }

                if (!string.IsNullOrWhiteSpace(state))
                {
                    fullAddress += $",{state}";
                }

                if (!string.IsNullOrWhiteSpace(country))
                {
                    fullAddress += $",{country}";
                }

                if (!string.IsNullOrWhiteSpace(postal))
                {
                    fullAddress += $",{postal}";
                }

                // Fails only when every part is missing or blank, for example when only address1
                // is given and it holds just spaces.
                if (string.IsNullOrWhiteSpace(fullAddress))
                {
                    ShowError(Strings.MGS_INVALID_ADDRESS);
                    return;
                }

                IoCProvider.Resolve<IDeviceUtil>().OpenMap(fullAddress);
            }
        }

        #endregion map

        #region offline Related Methods

        /// <summary>
        /// Acts only when the user is not logged in and the local settings require a passcode.
        /// Device authentication gets four callbacks: success marks the offline manager
        /// authenticated and unblocks the screen, failure falls back to the passcode dialog, an
        /// error is shown and then navigates back, and cancel navigates back.
        /// </summary>
        public void EnsureAuthenticated()
        {
            // need to ensure authenticated only when user is not logged in and use passcode
            if (!IoCProvider.Resolve<IUserSettingsManager>().LoggedIn &&
                IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UsePasscode)
            {
                // 1. Once passcode is authenticated, don't need to authenticate twice
                // 2. If user goes through Search path, always show passcode
                if (!IoCProvider.Resolve<IOfflineManager>().Authenticated || IsFromSearchResult)
                {
                    // The screen is blocked before the device prompt appears. Both the
                    // device-success callback and the passcode dialog path clear this flag.
                    IsBlockedByPasscode = true;
                    RaisePropertyChanged(() => IsBlockedByPasscode);

                    // ASSUME: user didnt set passcode on device, which is the only way causing fingerprint failed
                    IoCProvider.Resolve<ISecurityUtil>().DeviceAuthentication(
                Strings.UI_ACCESS_OFFLINE_DOCUMENTS,
                () =>
                {
                    // on fingerprint success
                    IoCProvider.Resolve<IOfflineManager>().Authenticated = true;
                    IsBlockedByPasscode = false;
                    RaisePropertyChanged(() => IsBlockedByPasscode);
                },
            RunPasscodeAuthentication, // on fingerprint failed (may due to no passcode set on device)
            (error) =>
            {
                // on device auth canceled / error
                ShowError(error, _ => Back());
            },
                    () =>
                    {
                        Back(); // on device auth cancelled
                    });
                }
            }
        }

        /// <summary>
        /// Shows the passcode dialog in authentication style. A successful entry marks the offline
        /// manager authenticated, so later calls skip the prompt unless they come from a search
        /// result, and unblocks the screen. Cancelling navigates back and leaves the screen
        /// blocked.
        /// </summary>
        private void RunPasscodeAuthentication()
        {
            DialogViewPresenter.ShowDialog(new PasscodeDialogViewModel(PasscodeDialogStyle.Authentication),
                (PasscodeDialogResult result) =>
                {
                    if (!result.IsCanceled)
                    {
                        IoCProvider.Resolve<IOfflineManager>().Authenticated = true;
                        IsBlockedByPasscode = false;
                        RaisePropertyChanged(() => IsBlockedByPasscode);
                    }
                    else
                    {
                        Back();
                    }
                });
        }

        /// <summary>
        /// Takes the required flag off required fields inside .cf-field and off .group-required
        /// elements, tagging them draft_removedrequired and telling LF.validator when it supports
        /// removeRequired. If the validator still reports the form invalid, the tagged elements get
        /// required back. Only a form that is valid apart from required fields is submitted, with
        /// submitter cleared and validation turned off.
        /// </summary>
        public static string SubmitWithoutValidationJavascript = @"
if (document.activeElement != null) {
    document.activeElement.blur();
}
var items = $('#form1').find('.cf-field [required]').filter(function () {
	return $(this).is(':required');
}).add('.group-required').addClass('draft_removedrequired').removeAttr('required');
if (LF.validator.removeRequired) {
    _.each(items, function (ele) {
	    LF.validator.removeRequired($(ele));
    });
}

if ((LF.validator.isValid && !LF.validator.isValid()) || (LF.validator.isValidate && !LF.validator.isValidate())) {
	$('#form1').find('.draft_removedrequired').attr('required', 'required').removeClass('draft_removedrequired');
    if (LF.validator.addRequired) {
	    _.each(items, function (ele) {
		    LF.validator.addRequired($(ele));
	    });
    }
}
else
{
    submitter = null;
    $('#form1').prop('novalidate', true);
    $('#form1').submit();
}
";

        /// <summary>
        /// Per-instance copy of the form page; for instance Id 42 this is "index_42.html".
        /// _offlineInstance must be set.
        /// </summary>
        private string newHtmlFileName
        {
            get
            {
                return "index_" + _offlineInstance.Id.ToString() + ".html";
            }
        }

        /// <summary>
        /// The test is on Url, but the path is built from _offlineForm.Location. TrimEnd strips any
        /// trailing run of the characters in "index.html", not the exact suffix, so for
        /// ".../forms/12/index.html" it stops at the slash and gives ".../forms/12/" plus
        /// newHtmlFileName. A Url ending in some other html name is returned as it is, and anything
        /// else gives an empty string.
        /// </summary>
        private string newHtmlPath
        {
            get
            {
                if (Url.EndsWith("index.html")) {
                    return _offlineForm.Location.TrimEnd("index.html".ToArray()) + newHtmlFileName;
                }
                else if (Url.EndsWith("html")) {
                    return Url;
                }
                else {
                    return "";
                }
            }
        }
        /// <summary>
        /// Starts from the per-instance copy when it exists on disk, otherwise from the form's own
        /// page. Every ".html" becomes "_tmp.html", so "index_42.html" gives "index_42_tmp.html".
        /// </summary>
        private string tmpHtmlPath
        {
            get
            {
                var originalPath = _fileStore.Exists(newHtmlPath) ? newHtmlPath : _offlineForm.Location;
                return originalPath.Replace(".html", "_tmp.html");
            }
        }
        /// <summary>
        /// Reads srcHtmlPath and writes the result to dstHtmlPath, leaving the source untouched.
        /// The pattern matches from "window.LF.FormsInfo" (its dots match any character) up to the
        /// first following newline, and that newline is part of the match. Each match is replaced
        /// by an assignment of formsInfo ending in a semicolon, with no newline added back.
        /// </summary>
        private void storeModernFormsInfo(string formsInfo, string dstHtmlPath, string srcHtmlPath)
        {
            string htmlContents;
            _fileStore.TryReadTextFile(srcHtmlPath, out htmlContents);
            Regex rx = new Regex(@"window.LF.FormsInfo(.*?)" + "\n");
            string htmlContentsUpdated = rx.Replace(htmlContents, m => "window.LF.FormsInfo = " + formsInfo + ";");
            
            _fileStore.WriteFile(dstHtmlPath, htmlContentsUpdated);
        }

        /// <summary>
        /// Applies only to offline modern forms with saved FormsInfo. The per-instance copy is
        /// always rebuilt from the form's original page, so earlier edits to that copy are
        /// replaced. Url is switched to the copy only if the write left a file there.
        /// </summary>
        private void restoreModernFormsInfo()
        {
            if (IsOffline && IsModernForm)
            {
                if (!string.IsNullOrEmpty(_offlineInstance?.ModernFormInfo))
                {
                    storeModernFormsInfo(_offlineInstance.ModernFormInfo, newHtmlPath, _offlineForm.Location);

                    if (_fileStore.Exists(newHtmlPath))
                    {
                        Url = IoCProvider.Resolve<IAbsoluteFileStore>().GetUriPath(newHtmlPath);
                    }
                }
            }
        }

        /// <summary>
        /// The source is the per-instance copy when present, otherwise the original page, and the
        /// result goes to the temporary copy, which the view then reloads. Url must be replaced
        /// only after both paths are worked out, because newHtmlPath and tmpHtmlPath are derived
        /// from it.
        /// </summary>
        private void updateModernFormsInfo(string newFormsInfo)
        {
            if (IsOffline && !string.IsNullOrEmpty(newFormsInfo))
            {
                var srcHtmlPath = _fileStore.Exists(newHtmlPath) ? newHtmlPath : _offlineForm.Location;
                storeModernFormsInfo(newFormsInfo, tmpHtmlPath, srcHtmlPath);
                Url = IoCProvider.Resolve<IAbsoluteFileStore>().GetUriPath(tmpHtmlPath);

                Refresh();
            }
        }

        #endregion offline Related Methods

        private class LoadingInfo
        {
            public string action { get; set; }
            public int submissionId { get; set; }
        }

        private class DownloadedAttachment
        {
            public string key { get; set; }
            public string field { get; set; }
        }
    }

    /// <summary>
    /// Inside this namespace this type takes precedence over System.IO.FileInfo, even though
    /// System.IO is imported, because the enclosing namespace is searched before using directives.
    /// </summary>
    public class FileInfo
    {
        public string FileId { get; set; }
        public string FileName { get; set; }
        public byte[] ContentBytes { get; set; }
        public string ContentType { get; set; }
        public string ContentPath { get; set; }
        public int Degrees { get; set; }
    }

    /// <summary>
    /// Files starts as an empty list, so callers can add to it without a null check.
    /// </summary>
    public class FileUploadedToForms
    {
        public List<FileInfo> Files { get; set; } = new List<FileInfo>();
        public string Field { get; set; }
        public string Org { get; set; }
        public string Uqid { get; set; }
    }

    public class InstanceInformationViewModelParameter
    {
        public int InstanceId { get; set; }
        public FormType Type { get; set; }
        public string MainInstacneJson { get; set; }
        public string WorkerResumeJson { get; set; }
        public string SubmissionJson { get; set; }
        public string CurrentResumeId { get; set; }
        public int CurrentSubmissionId { get; set; }
        public string RequestBy { get; set; }
    }

    /// <summary>
    /// Turns one history substep into display text. The constructor does not check for null, and
    /// every member reads SubStep, so it must not be null.
    /// </summary>
    public class WorkerInstanceHistorySubstepEntry
    {
        public WorkerInstanceHistoryDC SubStep { get; }

        public WorkerInstanceHistorySubstepEntry(WorkerInstanceHistoryDC subStep)
        {
            SubStep = subStep;
        }

        /// <summary>
        /// Picks a localised message by the substep's status code, and returns an empty string for
        /// unknown codes. A missing owner, team or due date is shown as an empty string inside the
        /// message.
        /// </summary>
        public string Description
        {
            get
            {
                var owner = SubStep.OwnerClaimed != null ? SubStep.OwnerClaimed.ShortName : "";
                var assigneesStr = SubStep.Assignees != null ? UserDC.FormatUserList(SubStep.Assignees) : "";
                var teamName = SubStep.Team == null ? "" : SubStep.Team.Name;
                var dueDateStr = SubStep.DueDate.HasValue ? Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDateTime(SubStep.DueDate.Value) : "";

                switch (SubStep.Status)
                {
                    // Starts from the list format, switches to the team name when there are no
                    // assignees, and to the single-user format when there is exactly one. A due
                    // date is added after ". ", for example "<assigned text>. <due date text>".
                    case "assigned":
                        string assignedStr = string.Format(Strings.UI_HISTORY_TASK_ASSIGNED_TO_USERTEAM, owner, assigneesStr);
                        if(SubStep.Assignees == null || SubStep.Assignees.Count is 0)
                        {
                            assignedStr = string.Format(Strings.UI_HISTORY_TASK_ASSIGNED_TO_USERTEAM, owner, teamName);
                        }

                        if (SubStep.Assignees != null && SubStep.Assignees.Count is 1)
                        {
                            assignedStr = string.Format(Strings.UI_HISTORY_TASK_ASSIGNED_TO_USERTEAM_SINGLE, owner, assigneesStr);
                        }

                        if (SubStep.DueDate.HasValue)
                        {
                            return $"{assignedStr}. {string.Format(Strings.UI_DISPLAY_DUE_DATE, dueDateStr)}";
                        }
                        else
                        {
                            return assignedStr;
                        }
                    case "rrobassign":
                        return string.Format(Strings.UI_HISTORY_TASK_ASSIGNED_ROUND_ROBIN, assigneesStr);
                    case "claimed":
                        return string.Format(Strings.UI_HISTORY_USER_CLAIMED_TASK, owner);
                    case "released":
                    case "unclaimed":
                        return string.Format(Strings.UI_HISTORY_USER_UNCLAIMED_TASK, owner);
                    case "assignerr":
                        return Strings.UI_HISTORY_ERROR_ASSIGNING_TASK;
                    case "tasksuspnd":
                        return Strings.UI_HISTORY_TASK_AWAITING_APPROVERS;
                    // Uses the same three-way choice as "assigned" but returns at once. Two or
                    // more assignees reuse the team format with the assignee list in the team's
                    // place.
                    case "reassigned":
                        if (SubStep.Assignees == null || SubStep.Assignees.Count is 0)
                        {
                            return string.Format(Strings.UI_HISTORY_ACTOR_REASSIGNED_TASK_TO_USERTEAM, owner, teamName);
                        }

                        if (SubStep.Assignees != null && SubStep.Assignees.Count is 1)
                        {
                            return string.Format(Strings.UI_HISTORY_ACTOR_REASSIGNED_TASK_TO_USERTEAM_SINGLE, owner, assigneesStr);
                        }

                        return string.Format(Strings.UI_HISTORY_ACTOR_REASSIGNED_TASK_TO_USERTEAM, owner, assigneesStr);
                    case "duedateedt":
                        if (SubStep.DueDate.HasValue)
                        {
                            return string.Format(Strings.UI_HISTORY_ACTOR_EDITED_DUEDATE_TASK, owner, dueDateStr);
                        }
                        else
                        {
                            return string.Format(Strings.UI_HISTORY_ACTOR_REMOVED_DUEDATE_TASK, owner);
                        }

                    default:
                        return "";
                }
            }
        }

        public bool HasFinishDate => SubStep.Finishdate.HasValue;

        /// <summary>
        /// Formats the finish date with the date-time utility, resolved on each read; there is no
        /// caching. Returns an empty string when no finish date is set.
        /// </summary>
        public string FinishDate
        {
            get
            {
                if (this.HasFinishDate)
                    return Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDateTime(SubStep.Finishdate.Value);
                return "";
            }
        }

        /// <summary>
        /// A comment made only of whitespace counts as no comment, so Comment returns an empty
        /// string for it.
        /// </summary>
        public bool HasComment => !string.IsNullOrWhiteSpace(SubStep.Comment);

        public string Comment
        {
            get
            {
                if (this.HasComment)
                    return SubStep.Comment;
                return "";
            }
        }
    }


}
