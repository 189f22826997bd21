/*
 * Runs a form page inside a web view by building JavaScript snippets that the view executes
 * through EvaluateJavascriptAction, and by mirroring the page's action buttons as native commands.
 * GetActionButtonsJavascript returns a JSON description of the page buttons. SyncActions(string)
 * turns that JSON into TaskAction objects and gives each one a command. SyncActions(List) then
 * publishes the visible ones to Actions on the main thread. The upload scripts send file picks to
 * an UploadAttachment URL, then draw, update and remove progress bars keyed by field and upload
 * id, and insert the server's response markup. EvaluateJavascriptAction must be assigned before
 * any command or upload step runs.
 */
using MvvmCross.Views;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms.DataContract.PAForms;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Commands;
using Newtonsoft.Json;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

namespace Obnevio.Mobile.Core.ViewModel.Forms
{
    public partial class FormViewModel : ContentViewModel, IMvxViewModel<FormViewModelParameter>
    {
        /// <summary>
        /// Holding a messenger subscription token keeps that MvvmCross subscription alive, so this
        /// field must live as long as the view model needs the message.
        /// </summary>
        private readonly MvxSubscriptionToken _token;
        private MvxSubscriptionToken _draftNotificationSubscriptionToken;
        private MvxSubscriptionToken _taskNotificationSubscriptionToken;
        private int _uploadFileId;
        private bool _signaturePending;
        private FormViewModelParameter _parameter;
        private bool _hasFormsRecoverButton;
        private int _cachedOnlineFormId;

        /// <summary>
        /// Hides the page's own button area and makes its inputs fully transparent. The buttons
        /// stay in the DOM, so TaskActionExecuteCommand can still click them by class.
        /// </summary>
        public const string HideButtonWrapJavascript = "$('.button-wrap').hide();$('.button-wrap > input').css({ opacity: 0 })";

        /// <summary>
        /// Yields a JSON array with one entry per page button: id, class list, value (falling back
        /// to the inner text), visibility, colours and border width. Every button also gets a click
        /// handler that stores it in the global submitter. rgb2int packs "rgb(1, 2, 3)" into
        /// 1*65536 + 2*256 + 3 = 66051. Its regex does not match "rgba(0, 0, 0, 0)", so a
        /// transparent background gives -1 and falls back to the first rgb() in background-image.
        /// width2int turns "2px" into 2 and anything else into 0.
        /// </summary>
        public const string GetActionButtonsJavascript = @"
function rgb2int(rgb) {
    rgb = rgb.match(/rgb\((\d+),\s*(\d+),\s*(\d+)\)/);
    if (rgb == null) {
        return -1;
    }
    return parseInt(rgb[1]) * 256 * 256 + parseInt(rgb[2]) * 256 + parseInt(rgb[3]);
}
function width2int(width) {
    width = width.match(/^(\d+)px$/);
    return width == null ? 0 : parseInt(width[1]);
}
var tmpArray=[];
$.each($('.button-wrap > input, .btn-wrapper > input, .btn-wrapper > button.action-btn'), function(index, item){

    $(item).on('click', function(){
        submitter = this;
    });

    var t={};
	t.id = item.id;
    t.classes = item.className.split(/\s+/);
    t.value=item.value;
	if (t.value === '' || t.value === null) {
		t.value = item.innerText;
	}

    var color = $(item).css('color');
    t.color = color === '' ? -1 : rgb2int(color);
    t.isVisible = $(item).is(':visible');
    
    color = $(item).css('background-color');
    t.backgroundColor = color === '' ? -1 : rgb2int(color);
    if (t.backgroundColor === 0 || t.backgroundColor === -1) {
        color = $(item).css('background-image');
        if (color !== '') {
            t.backgroundColor = rgb2int(color);
        }
    }

    color = $(item).css('border-top-color');
    t.borderColor = color === '' ? -1 : rgb2int(color);

    t.borderWidth = width2int($(item).css('border-top-width'));
    tmpArray.push(t);
});
JSON.stringify(tmpArray);";

        /// <summary>
        /// Removes page chrome the native screen does not show. Each snippet acts only on elements
        /// that match its selector.
        /// </summary>
        public const string HidePanelJavascript = "$('.panel').hide();";
        public const string HidePrintJavascript = "$('#sub-print-btn').remove();";
        public const string HideHeaderJavascript = "$('#topnav').hide();";
        /// <summary>
        /// The length checks make the snippet a no-op on pages without these answer bars.
        /// </summary>
        public const string HideAnswersJavascript = @"
if ($('.answers-forms-title-bar').length > 0)
    $('.answers-forms-title-bar').remove();
if ($('.answers-forms-submit').length > 0)
    $('.answers-forms-submit').remove()";

        /// <summary>
        /// Removes the multiple attribute so each pick uploads a single file.
        /// </summary>
        public const string UploadSingleJavascript = @"$('input[type=""file""]').removeAttr('multiple');$('input[type=""button""][multiple=""True""]').removeAttr('multiple');";
        /// <summary>
        /// Pass this through string.Format with the width as {0}. For example, 375 gives
        /// 'width=375, initial-scale = 1.0, maximum-scale = 1.0'. It changes nothing when the page
        /// has no viewport meta tag.
        /// </summary>
        public const string SetWidthFormatter = @"if ($('meta[name=""viewport""]').length > 0)
                                                    $('meta[name=""viewport""]')[0].content = 'width={0}, initial-scale = 1.0, maximum-scale = 1.0';";

        public const string HideReleaseClaimButtonJavascript = @"if ($('button[ng-click=""claimTask()""]').length > 0)
                                                                    $('button[ng-click=""claimTask()""]').hide();
                                                                if ($('button[ng-click=""releaseTask()""]').length > 0)
                                                                    $('button[ng-click=""releaseTask()""]').hide();";

        /// <summary>
        /// Blurs the first visible, enabled field whose id starts with "Field".
        /// </summary>
        public const string BlurFirstInput = "$('textarea[id^=Field]:visible:enabled:first, input[id^=Field]:visible:enabled:first').first().blur();";

        private OfflineFormEntity _offlineForm;
        private FormInstanceEntity _offlineInstance;
        /// <summary>
        /// Wraps a script in an immediately invoked function. Its var declarations, such as fieldId
        /// in the upload scripts, then stay local and do not collide between repeated evaluations.
        /// </summary>
        public static string GetSelfInvokingFunctionWrapper(string js)
        {
            return "(function () {\n" + js + "\n})();";
        }

        private string actionRestored;

        /// <summary>
        /// Fills elements marked default-val="current_date" with moment().format(momentPattern).
        /// Elements marked current_time get a time in their timepattern. For 12-hour patterns the
        /// "a" part is left out of the text, and the next element, if it is a
        /// timepicker-type-dropdown, is set to am or pm. At 13:05, "hh:mm:ss a" gives "01:05:00"
        /// and "pm". The page must provide moment.
        /// </summary>
        public const string UpdateCurrentTimeJavaScript = @"function updateDefaultTime(item) {
            if (item.getAttribute(""timepattern"") == ""hh:mm:ss a"") {
                item.value = moment().format(""hh:mm:ss"");
            } else if (item.getAttribute(""timepattern"") == ""H:mm:ss"") {
                item.value = moment().format(""H:mm:ss"");
            } else if (item.getAttribute(""timepattern"") == ""HH:mm:ss"") {
                item.value = moment().format(""HH:mm:ss"");
            } else if (item.getAttribute(""timepattern"") == ""h:mm:ss a"") {
                item.value = moment().format(""h:mm:ss"");
            }
        }
        var matchingElements = [];
        var allElements = document.getElementsByTagName('*');

        for (var i = 0, n = allElements.length; i<n; i++) {
            if (allElements[i].getAttribute(""default-val"") == ""current_date"") {
                var dateFormat = allElements[i].getAttribute(""momentPattern"");
                allElements[i].value = moment().format(dateFormat);
            }else if (allElements[i].getAttribute(""default-val"") == ""current_time"") {
                updateDefaultTime(allElements[i]);
                if (i<n - 1 &&
                    (allElements[i].getAttribute(""timepattern"") == ""hh:mm:ss a"" || allElements[i].getAttribute(""timepattern"") == ""h:mm:ss a"") &&
                    allElements[i + 1].className == ""timepicker-type-dropdown"")
                {
                    allElements[i + 1].value = (new Date().getHours() >= 12) ? ""pm"" : ""am"";
                }
            }
        }";
        private TaskAction _offlineSaveAction;
        private TaskAction _offlineSubmitAction;
        /// <summary>
        /// This is computed from Actions.Count and raises no notification of its own, so
        /// SyncActions(List) raises it after changing Actions.
        /// </summary>
        public bool ShouldShowTaskActionBar => Actions.Count > 0;

        /// <summary>
        /// Deserializes the button JSON and assigns a command only to actions that have none yet.
        /// An empty or "null" payload becomes an empty list. Offline forms that are neither PAStart
        /// nor PATask keep only submit and draft buttons wired, and finish through
        /// ShowOfflineSubmissionButtons. All other forms route every button through
        /// TaskActionExecuteCommand and SyncActions(List).
        /// </summary>
        public void SyncActions(string jsonString)
        {
            var actionList = JsonConvert.DeserializeObject<List<TaskAction>>(jsonString) ?? new List<TaskAction>();
            foreach (var taskAction in actionList)
            {
                if (taskAction.Command == null)
                {
                    // This test matches the one after the loop, so button wiring and how the
                    // buttons are shown always agree.
                    if (IsOffline && Type != FormType.PAStart && Type != FormType.PATask)
                    {
                        // Class names compare without case. When several buttons qualify, the last
                        // one stays in _offlineSubmitAction.
                        if (taskAction.Classes.Any(c => c.Equals("Submit", StringComparison.OrdinalIgnoreCase)))
                        {
                            _offlineSubmitAction = taskAction;
                            // The payment dialog button keeps the page's own click path, so the
                            // payment flow can start its original submit.
                            if (taskAction.Id == "payment-model-dialog")
                            {
                                // This is the payment model submit, we need to call the original submit action during "execute" of payment, so no need to override here
                                taskAction.Command = new MvxCommand(() => { TaskActionExecuteCommand.Execute(taskAction); });
                            }
                            else
                            {
                                // In offline mode, submit runs the validating submit script rather
                                // than clicking the page button.
                                _offlineSubmitAction.Command = new MvxCommand(() => { EvaluateJavascriptAction(SubmitWithValidationJavascript); });
                            }
                        }
                        else if (taskAction.Classes.Any(c => c.Equals("draft-btn", StringComparison.OrdinalIgnoreCase)))
                        {
                            _offlineSaveAction = taskAction;
                            // Saving a draft runs the submit script that skips validation, so a
                            // partly filled form can still be stored.
                            _offlineSaveAction.Command = new MvxCommand(() => { EvaluateJavascriptAction(SubmitWithoutValidationJavascript); });
                        }
                    }
                    else
                    {
                        taskAction.Command = new MvxCommand(() => { TaskActionExecuteCommand.Execute(taskAction); });
                    }

                    // -1 comes from rgb2int when the border colour cannot be parsed. It is turned
                    // into no border (width 0, colour 0), so the native button draws no outline.
                    if (taskAction.BorderColor == -1)
                    {
                        taskAction.BorderWidth = 0;
                        taskAction.BorderColor = 0;
                    }
                }
            }

            if (IsOffline && Type != FormType.PAStart && Type != FormType.PATask)
            {
                ShowOfflineSubmissionButtons();
            }
            else
            {
                SyncActions(actionList);
            }
        }

        /// <summary>
        /// Rebuilds Actions on the main thread because the UI is bound to it. The list is cleared
        /// first, so repeated calls replace the buttons and never append to them. A null list
        /// leaves the bar empty, and actions with IsVisible false are skipped.
        /// </summary>
        public void SyncActions(List<TaskAction> actions)
        {
            InvokeOnMainThread(() =>
            {
                Actions.Clear();
                if (actions != null)
                {
                    foreach (var action in actions.Where(a => a.IsVisible))
                    {
                        Actions.Add(action);
                    }
                }

                RaisePropertyChanged(() => ShouldShowTaskActionBar);
                RaisePropertyChanged(() => ShouldShowOfflineHelpButton);
            });
        }

        private bool _draftSaved;
        private int _pendingUploadWebServiceCount;
        private bool _hasActionHistoryAccess;

        /// <summary>
        /// This property creates a new command on every access. The command clicks the page element
        /// whose classes match the action: ["btn", "action-btn"] gives $('.btn.action-btn'). It
        /// sets the global submitter first and resets _draftSaved, so a draft saved earlier no
        /// longer counts.
        /// </summary>
        public ICommand TaskActionExecuteCommand => new MvxCommand<TaskAction>((action) =>
        {
            _draftSaved = false;
            var script = "var element = $('." + string.Join(".", action.Classes) + "'); submitter = element[0]; element.click();";
            if (BaseApp.Platform == PlatformType.Windows)
            {
                // The Windows variant shows .button-wrap again around the click, which undoes
                // HideButtonWrapJavascript. It also activates and focuses the element before
                // clicking it.
                script = "var element = $('." + string.Join(".", action.Classes) + "')[0]; submitter = element[0]; $('.button-wrap').show();if (typeof element.setActive == 'function') element.setActive(); $(element).focus(); $(element).click();$('.button-wrap').show();";
            }
            EvaluateJavascriptAction(script);
        });


        /// <summary>
        /// Modern forms get an empty script. For other forms it replaces the signature modal:
        /// positionModal clears the text, marks a drawn signature (signatureType 1) and sets
        /// window.location to contentRoot + 'OpenSignaturePad', which hands control out of the
        /// page. For PA users it first binds gSignature to LF.signature.
        /// </summary>
        public string ShowSignatureMethodJavascript
        {
            get
            {
                // E-Signature for Modern Form is handled by our fork of FA code
                if (IsModernForm)
                    return "";

                return (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA ? "var gSignature = LF.signature;" : "") + @"
if (typeof gSignature != 'undefined') {
    gSignature.positionModal=function(ignore){
        gSignature.clearText();
        $.extend(gSignature.currentSig, gSignature.defaultSig, { signatureType: 1 });
        window.location=LF.Url.contentRoot + 'OpenSignaturePad';
        return $(document.createElement('div'));
    };
}";
            }
        }

        /// <summary>
        /// Pass this through string.Format with the signature data URL as {0}. It has no other
        /// braces, so the format call cannot fail on it. The non-PA script calls
        /// generateCanvasThumbnail(currentSig) and the PA script calls generateThumbnail(). Both
        /// cache the signature under curSignatureFieldId.
        /// </summary>
        public string SaveSignatureJavascriptFormat
        {
            get
            {
                // E-Signature for Modern Form is handled by our fork of FA code
                if (IsModernForm)
                    return "";

                return !Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA ? @"gSignature.currentSig.dataUrl = '{0}';
				                                            gSignature.currentSig.signatureType = 1;
				                                            gSignature.currentSig.typeName = '';
				                                            gSignature.generateCanvasThumbnail(gSignature.currentSig);
                                                            gSignature.Cache.Add(gSignature.curSignatureFieldId, gSignature.currentSig);" :
                    @"var gSignature = LF.signature;
                                                            gSignature.currentSig.dataUrl = '{0}';
				                                            gSignature.currentSig.signatureType = 1;
				                                            gSignature.currentSig.typeName = '';				                                            
                                                            gSignature.generateThumbnail();
                                                            gSignature.Cache.Add(gSignature.curSignatureFieldId, gSignature.currentSig);";
            }
        }

        public string UploadFileJavascript
        {
            get
            {
                // Classic forms: each .fileuploader file input gets a click handler that cancels
                // the browser picker and goes to UploadAttachment/<field id>/<uqid>/<formId>. For
                // example, Field12, uqid abc and form 7 give .../UploadAttachment/Field12/abc/7.
                // The changedByMobile flag stops an input from being wired twice. initUploads runs
                // now and again after 500 ms to catch late inputs, and the fileupload plugins are
                // wrapped so new uploaders get the same handling.
                if (!IsModernForm)
                {
                    return @"
        function modifyUpload(e1)
        {
            function uploadButtonClick(e) {
                var url = LF.Url.contentRoot + 'UploadAttachment/';
                var field = e.target.id;
                var uqid = $('input[name=uqid]').val();
                url += field + '/' + uqid + '/' + jsonForm.formId;
                window.location = url;
                e.stopPropagation();
                e.preventDefault();
            }
            
            if (e1.changedByMobile || e1.type !== 'file') {
                return;
            }
            
            e1.changedByMobile = true;
            $(e1).on('click', uploadButtonClick);

            $(e1).siblings('.files').find('a.ellipsis').off('click');
            $(e1).siblings('.files').find('a.ellipsis').on('click', function (e) {{
                window.location = this.href;
                e.stopPropagation();
                e.preventDefault();
            }});
        }

        function initUploads() {
            var inputs = $(document).find('.fileuploader');
            for (var i = 0; i < inputs.length; i++) {
                var e1 = inputs[i];
                modifyUpload(e1);
            }

            $(document).off('dragenter');
            $(document).off('dragleave');
            $(document).off('drop');
            $(document).off('dragover');
            $(document).find('.drag-file-notice').remove();
            $(document).find('.file-drop-area').remove();

            $('.files').find('a.ellipsis').off('click');
            $('.files').find('a.ellipsis').on('click', function (e) {{
                window.location = this.href;
                e.stopPropagation();
                e.preventDefault();
            }});
        }

        initUploads();
        setTimeout(initUploads, 500);

        if ($.fn.newfileupload != undefined) {
            $.fn.newfileupload_old = $.fn.newfileupload; 
            $.fn.newfileupload = function(config) {
                if (config.target == null || config.target == undefined)
                    return;
                $.fn.newfileupload_old(config);
                modifyUpload(config.target[0]);
                $(document).off('dragenter');
                $(document).off('dragleave');
                $(document).off('drop');
                $(document).off('dragover');
                $(document).find('.drag-file-notice').remove();
                $(document).find('.file-drop-area').remove();
            };
        }

        if ($.fn.fileupload != undefined) {
            $.fn.fileupload_old = $.fn.fileupload; 
            $.fn.fileupload = function(config) {
                if (config.target == null || config.target == undefined)
                    return;
                $.fn.fileupload_old(config);
                modifyUpload(config.target[0]);
                $(document).off('dragenter');
                $(document).off('dragleave');
                $(document).off('drop');
                $(document).off('dragover');
                $(document).find('.drag-file-notice').remove();
                $(document).find('.file-drop-area').remove();
            };
        }";
                }
                else
                {
                    // Modern forms: each button is cloned, which drops any listeners the page
                    // attached, and the clone is wired instead. The URL uses the field number
                    // taken from the enclosing .FileUpload id or data-col (q5 gives Field5), plus
                    // the button's index among that field's copies in collections or table rows.
                    // The third copy of q5 ends in /2. Clicks on "add set" or "add row" rerun
                    // initUploads after 500 ms.
                    return @"        
        function modifyUpload(e0)
        {
            function findUpFieldNum(el) {
                        while (el.parentNode != null) {
                            el = el.parentNode;
                            if (el.classList!=null && el.classList.contains('FileUpload'))
                            {
                                if((el.id!=null &&(el.id.startsWith('q'))) || (el.getAttribute('data-col')!=null &&el.getAttribute('data-col').startsWith('q')))
                                    return el;
                            }
                        }
                        return null;
                    };
            function uploadButtonClick(e) {
                var url = LF.Url.contentRoot + 'UploadAttachment/';
                var el = findUpFieldNum(this);
				var field = 'Field';
				var flist = [];
                var fid = 0;
                if(el.id!=null &&(el.id.startsWith('q')))
                {
                    fid = el.id.substring(1);
                    flist = $('div[id=q' +fid);                    
                }
                else if(el.getAttribute('data-col') != null)
                {
                    console.log('data-col');
                    fid = el.getAttribute('data-col').substring(1);
                    flist = $('td[data-col=q'+ fid + ']');
                }
                field = field+fid;
				var idx = 0;
				for(var j=0;j<flist.length;j++)
				{
					if(flist[j] == el)
					{
						idx = j;
						break;
					}
				}
                var uqid = LF.FormsInfo.uniqId;
                url += field + '/' + uqid + '/' + LF.FormsInfo.id;
				url += '/' + idx;
                window.location = url;
                e.stopPropagation();
                e.preventDefault();
            }

            if (e0.changedByMobile) {
                return;
            }
            var e1 = e0.cloneNode(true);
            e0.parentNode.replaceChild(e1, e0);
            e1.changedByMobile = true;
            $(e1).on('click', uploadButtonClick);

            $(e1).siblings('.files').find('a.ellipsis').off('click');
            $(e1).siblings('.files').find('a.ellipsis').on('click', function (e) {{
                window.location = this.href;
                e.stopPropagation();
                e.preventDefault();
            }});
        }
        
        function initUploads() {
            var inputs = $(document).find('.file-upload-button');
            for (var i = 0; i < inputs.length; i++) {
                var e1 = inputs[i];
                modifyUpload(e1);
            }

            $(document).off('dragenter');
            $(document).off('dragleave');
            $(document).off('drop');
            $(document).off('dragover');
            $(document).find('.drag-file-notice').remove();
            $(document).find('.file-drop-area').remove();

            $('.files').find('a.ellipsis').off('click');
            $('.files').find('a.ellipsis').on('click', function (e) {{
                window.location = this.href;
                e.stopPropagation();
                e.preventDefault();
            }});
        }
        function updateadd()
        {
            $.each($('.collection-set-add'), function(index,item)
            {
	            $(item).on('click', function()
	            {
		            setTimeout(initUploads, 500);
	            });
            });
            $.each($('.table-row-add'), function(index,item)
            {
	            $(item).on('click', function()
	            {
		            setTimeout(initUploads, 500);
	            });
            });
        }
        setTimeout(initUploads, 500);
        setTimeout(updateadd, 500);

        if ($.fn.newfileupload != undefined) {
            $.fn.newfileupload_old = $.fn.newfileupload; 
            $.fn.newfileupload = function(config) {
                if (config.target == null || config.target == undefined)
                    return;
                $.fn.newfileupload_old(config);
                modifyUpload(config.target[0]);
                $(document).off('dragenter');
                $(document).off('dragleave');
                $(document).off('drop');
                $(document).off('dragover');
                $(document).find('.drag-file-notice').remove();
                $(document).find('.file-drop-area').remove();
            };
        }

        if ($.fn.fileupload != undefined) {
            $.fn.fileupload_old = $.fn.fileupload; 
            $.fn.fileupload = function(config) {
                if (config.target == null || config.target == undefined)
                    return;
                $.fn.fileupload_old(config);
                modifyUpload(config.target[0]);
                $(document).off('dragenter');
                $(document).off('dragleave');
                $(document).off('drop');
                $(document).off('dragover');
                $(document).find('.drag-file-notice').remove();
                $(document).find('.file-drop-area').remove();
            };
        }";
                }
            }
        }

        /// <summary>
        /// Adds a progress bar and an empty status span next to the field. The file name goes
        /// through JSON serialization, so quotes in it cannot break the script, and it is set with
        /// .text(). Element ids have the form &lt;fieldId&gt;_mobileProgressBar_&lt;uploadId&gt;,
        /// for example Field3_mobileProgressBar_7. The update, destroy and remove scripts look bars
        /// up by the same pattern.
        /// </summary>
        public string UploadProgressJavascript(string fieldId, string uploadId, string fileName)
        {
            // Backslash-escapes ( and ) in the field id before it is used in a # selector.
            return string.Format(@"
var fieldId = '{0}';
var escapedFieldId = fieldId.replace('(', '\\\\(').replace(')', '\\\\)');
var field = $('#' + escapedFieldId);
var parent = field.parent();
var name = {1};
var progress = $('<div class=""upload-progress"" id=""' + fieldId + '_mobileProgressBar_{2}""/>').progressbar();
$('<span/>').text(name).appendTo(progress);
progress.appendTo(parent);
$('<span class=""upload-status"" id=""' + fieldId + '_mobileUploadStatus_{2}""></span>').insertAfter(progress);
", fieldId, JsonConvert.SerializeObject(fileName), uploadId);
        }

        /// <summary>
        /// percent is inserted as a bare number, for example 40, and becomes the bar's value.
        /// </summary>
        public string UpdateUploadProgressBarJavascript(string fieldId, string uploadId, int percent)
        {
            return string.Format(@"
var progressBarId = '{0}_mobileProgressBar_{1}';
var escapedProgressBarId = progressBarId.replace('(', '\\\\(').replace(')', '\\\\)');
var progressBar = $('#' + escapedProgressBarId);
progressBar.progressbar('value', {2});", fieldId, uploadId, percent);
        }

        /// <summary>
        /// The braces are doubled for string.Format. The try/catch lets the script run without
        /// error even when the bar was never turned into a progressbar.
        /// </summary>
        public string DestroyUploadProgressBarJavascript(string fieldId, string uploadId)
        {
            return string.Format(@"
try {{
    var progressBarId = '{0}_mobileProgressBar_{1}';
    var escapedProgressBarId = progressBarId.replace('(', '\\\\(').replace(')', '\\\\)');
    var progressBar = $('#' + escapedProgressBarId);
    progressBar.progressbar('destroy');
}} catch (e) {{
}}", fieldId, uploadId);
        }

        /// <summary>
        /// Deletes the bar element. Unlike the destroy script, it removes the element from the
        /// page.
        /// </summary>
        public string RemoveUploadProgressBarJavascript(string fieldId, string uploadId)
        {
            return string.Format(@"
var progressBarId = '{0}_mobileProgressBar_{1}';
var escapedProgressBarId = progressBarId.replace('(', '\\\\(').replace(')', '\\\\)');
var progressBar = $('#' + escapedProgressBarId);
progressBar.remove();", fieldId, uploadId);
        }

        /// <summary>
        /// The response markup is JSON-serialized into a string literal and appended to the field's
        /// .files list. The script then drops the required attribute, adds hasFiles, revalidates,
        /// and makes the new link open by navigation. Finally it fills the last .fileUploadSize
        /// element with localize(res, fsize).
        /// </summary>
        public string InsertUploadResponseBodyJavascript(string fieldId, string body)
        {
            return string.Format(@"
var fieldId = '{0}';
var escapedFieldId = fieldId.replace('(', '\\\\(').replace(')', '\\\\)');
var field = $('#' + escapedFieldId);
field.siblings('.files').append({1});
field.attr('required', null).addClass('hasFiles');
$(field).trigger('updatevalidation');
field.siblings('.files').find('a.ellipsis').last().on('click', function (e) {{
    window.location = this.href;
    e.stopPropagation();
    e.preventDefault();
}});
/* add text for fileUploadSize <div> */
var fileSize = field.siblings('.files').find('.fileUploadSize').last();
var res = localize(fileSize.attr('res'), fileSize.attr('fsize'));
fileSize.text(res);
", fieldId, JsonConvert.SerializeObject(body));
        }

        /// <summary>
        /// Strips a leading "Field", so Field12 becomes 12 and the selector is div[id=q12], falling
        /// back to td[data-col=q12] for table cells. index picks which copy receives the file; it
        /// matches the index that UploadFileJavascript appended to the upload URL. htmlToElement
        /// keeps only the first top-level node of the trimmed markup.
        /// </summary>
        public string InsertModernFormUploadResponseBodyJavascript(string fieldId, string body, int index)
        {
            if (fieldId.StartsWith("Field"))
            {
                fieldId = fieldId.Substring("Field".Length);
            }
            return string.Format(@"
                     function htmlToElement(html) {{
                        var template = document.createElement('template');
                        html = html.trim();
                        template.innerHTML = html;
                        return template.content.firstChild;
                    }}
                    var ele = htmlToElement({1});
                    var flist = $('div[id=q{0}]');
                    if(flist.length==0)
                    {{
                        flist = $('td[data-col=q{0}]');
                    }}
                    flist[{2}].getElementsByClassName('uploaded-files')[0].append(ele);", fieldId, JsonConvert.SerializeObject(body), index);
        }

        /// <summary>
        /// Only buttons that are not disabled yet are disabled, and they are tagged
        /// upload-disabled. EnableSubmitButtonJavascript then re-enables just those, and buttons
        /// the page had disabled for its own reasons stay disabled.
        /// </summary>
        public string DisableSubmitButtonJavascript
        {
            get
            {
                return @"
$('.action-btn:not(:disabled)').prop('disabled', true).attr('upload-disabled', true);
$('input[type=submit]').addClass('btn-disabled');";
            }
        }

        public string EnableSubmitButtonJavascript
        {
            get
            {
                return @"
$('[upload-disabled]').prop('disabled', false).attr('upload-disabled', null);
$('input[type=submit]').removeClass('btn-disabled');";
            }
        }

        /// <summary>
        /// Clears the file input. For required fields it sets the required attribute to its
        /// negation and then back to its truthiness, then triggers updatevalidation, so validation
        /// is worked out again after the value is cleared.
        /// </summary>
        public string AllUploadFinishedScript(string fieldId)
        {
            return string.Format(@"
var fieldId = '{0}';
var escapedFieldId = fieldId.replace('(', '\\\\(').replace(')', '\\\\)');
var field = $('#' + escapedFieldId);
field.val(null);
/* scr108153: required file upload field can be empty if selected file is not valid */
if ($(field).is('.required')) {{
	var v = $(field).attr('required');
	$(field).attr('required', !v).attr('required', !!v);
	$(field).trigger('updatevalidation');
}}", fieldId);
        }

        /// <summary>
        /// Builds two table rows for an uploaded file: a download link, the size and a delete
        /// control, then a preview row. Arguments map {0} name, {1} URL, {2} raw size, {3} field
        /// id, {4} file reference, {5} task id and {6} formatted size. Text values are
        /// HTML-encoded. The hidden input value is "&lt;reference&gt;,&lt;size&gt;,&lt;name&gt;".
        /// The task id comes from PAProcess, or from PATask when PAProcess is null.
        /// </summary>
        public string UploadedAttachmentScript(FormFieldAttachmentMetadata data, string fieldId)
        {
            string fileName = data.FileName;
            string fileRefIdentifier = data.FileRefIdentifier;
            // The file reference is URL-encoded as the id query value of the TemporaryFiles
            // GetFile endpoint on the forms server.
            string fileUrl = Network.BaseWebService.FormsServerUri + "/bpm/API/a/TemporaryFiles/GetFile?id=" + Mvx.IoCProvider.Resolve<IStringUtil>().UrlEncode(fileRefIdentifier);
            long fileSize = data.SizeLimit;
            string fileSizeValue = ExtensionUtil.FormatFileSize(fileSize.ToString());
            var taskGuid = PAProcess?.Id ?? PATask.Id;

            return string.Format("<tr class='file'>" +
                                 "<td><a title='{0}' target='_blank' download class='ellipsis no_link_in_print' href='{1}'>'{0}'</a></td>" +
                                 "<td class='imgSize'><div title=''>{6}</div>" +
                                 "<input type='hidden' id='File_{3}' name='File_{3}' value='{4},{2},{0}' aid='{5}'/></td>" +
                                 "<td class='delCell' style='text-align:right;'>" +
                                 "<a href='javascript: void(0)' title='Delete' class='file-del selectable lfi-times' aid='{5}' fileRefIdentifier='{4}'>&times;</div>" +
                                 "</td></tr>" +
                                 "<tr><td id='imgPreview' colspan='3'><div style='width:100%; overflow:auto;'><div class='imgPreview' style=''></div></div></td></tr>",
                                 System.Net.WebUtility.HtmlEncode(fileName),
                                 System.Net.WebUtility.HtmlEncode(fileUrl),
                                 fileSize,
                                 System.Net.WebUtility.HtmlEncode(fieldId),
                                 System.Net.WebUtility.HtmlEncode(fileRefIdentifier),
                                 taskGuid,
                                 System.Net.WebUtility.HtmlEncode(fileSizeValue));
        }

        /// <summary>
        /// Does nothing while EvaluateJavascriptAction is unset. jQuery's ready runs the callback
        /// at once if the document has already loaded. The doubled braces survive string.Format as
        /// single braces.
        /// </summary>
        public void RunJavascriptAfterDocumentReady(string script)
        {
            if (EvaluateJavascriptAction != null)
            {
                EvaluateJavascriptAction(string.Format(@"$(document).ready(function () {{ {0} }});", script));
            }
        }

        /// <summary>
        /// Replaces window.top.open with a plain navigation, so the target opens in the same web
        /// view.
        /// </summary>
        public const string OverwriteDownloadThankyouJavascript = @"window.top.open=function(p1,p2){window.location=p1;};";
        private string _name;

        /// <summary>
        /// Set by the view. TaskActionExecuteCommand and the commands made in SyncActions call it
        /// directly, so it must be assigned before any button is pressed.
        /// </summary>
        public System.Action<string> EvaluateJavascriptAction;
        public System.Action<string> LoadUrlAction;
    }
}
