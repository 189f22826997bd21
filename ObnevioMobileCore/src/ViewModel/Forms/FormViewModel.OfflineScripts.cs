/*
 * Builds the JavaScript that the form view runs inside its web page, and holds the state and
 * commands for the offline form screen. The scripts add barcode-scan buttons and map links to
 * fields. They also catch classic and modern form submission and send the captured data back as
 * JSON strings through window.external.notify. Other scripts restore saved form HTML and hand
 * signature thumbnails to the host. Several properties read the shared _offlineForm,
 * _offlineInstance, _parameter and actionRestored fields. Some scripts are assembled from other
 * properties, so OfflineModernFormSubmissionJavascript embeds UpdateFormJavascript and
 * OfflineSubmitModerFormAfterRestoreJavascript, and RestoreFormInnerHtmlJavascript embeds
 * FormInitializeJavascript.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Network.Forms.DataContract.PAForms;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross.Commands;
using MvvmCross.UI;
using MvvmCross;
using MvvmCross.ViewModels;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.ViewModel.Forms
{
    public partial class FormViewModel : ContentViewModel, IMvxViewModel<FormViewModelParameter>
    {
        /// <summary>
        /// Script that puts a scan image button after every input carrying an allow-qr attribute.
        /// Clicking the button navigates the page to contentRoot plus 'ScanBarcode/' plus the
        /// target field id. Read-only fields get no button. A field without an id is swapped for
        /// its first sibling text input that has one.
        /// </summary>
        public string BarcodeJavascript
        {
            get
            {
                // Braces are doubled because the text goes through string.Format. {0} is the
                // button title, {1} is the margin plus the width subtracted in each CSS calc, {3}
                // is the left margin and {4} is the base64 image. With a margin of 5 and a width
                // of 30, for example, a cf-medium field becomes calc(50% - 35px). initScans runs
                // at once and again after 500 ms, and adding a table row or collection item reruns
                // it. An existing img sibling is reused, and off('click') before on('click') keeps
                // reruns from stacking duplicate handlers.
                return string.Format(@"
function addScanButton(e1)
{{
    e1 = getFieldElement(e1);
    var ep = e1.parentElement;
	if(ep && ep.offsetWidth <= e1.offsetWidth+23)
	{{
	    e1.style.width = (ep.offsetWidth - 23) + 'px';
	}}    
    function scanButtonClick(e) {{
        var url = LF.Url.contentRoot + 'ScanBarcode/' + e.target.getAttribute(""targetField"");
        window.location = url;                
    }}
    
	if (e1.getAttribute('readonly') != null && e1.getAttribute('readonly').toLowerCase() == 'true') {{
		return;
	}}
    e1.changedByMobile = true;
    $(e1).addClass('hasScanButton');
	$(e1).css('display', 'inline');
    var item = $(e1).siblings('img');
    if (item.length === 0) {{
        item = $('<img>').insertAfter($(e1)).attr(""title"", ""{0}"").attr(""src"", ""data:image/png;base64,{4}"").attr(""targetField"", e1.id).addClass('scanButton');
    }}

    item.off('click');
    item.on('click', scanButtonClick);
}}
function getFieldElement(fe){{
    if(!fe.id){{
        var fesib = $(fe).siblings();
        for (var i = 0; i < fesib.length; i++) {{
            var e = fesib[i];
            if(e.id && e.type=='text'){{
                return e;
            }}
        }}
    }}
    return fe;
}}
function initScans() {{
    var inputs = $(document).find('input[allow-qr]');
    for (var i = 0; i < inputs.length; i++) {{
        var e1 = inputs[i];
        addScanButton(e1);
    }}
}}

function freshScans() {{
    window.setTimeout(initScans,0);
    var inputs = $(document).find('input[allow-qr]');
    for (var i = 0; i < inputs.length; i++) {{
        var e1 = inputs[i];
        addScanButton(e1);
    }}
}}

var style = document.createElement('style');
style.type = 'text/css';
style.innerHTML = '.cf-xsmall.hasScanButton {{ width: calc(12.5% - {1}px); }}' +
    '.cf-small.hasScanButton {{ width: calc(25% - {1}px); }}' + 
    '.cf-medium.hasScanButton {{ width: calc(50% - {1}px); }}' + 
    '.cf-large.hasScanButton {{ width: calc(75% - {1}px); }}' + 
    '.cf-xlarge.hasScanButton {{ width: calc(92% - {1}px); }}' + 
    '@media screen and (max-width:640px), handheld and (max-width:640px), tv and (max-width:640px), projection and (max-width:640px) {{' +
        '.lf-responsive .cf-small.hasScanButton, .lf-responsive .cf-medium.hasScanButton, .lf-responsive .cf-large.hasScanButton, .lf-responsive .cf-xlarge.hasScanButton  {{ width: calc(100% - {1}px); }}' +
    '}}' +
    '.scanButton {{ vertical-align: middle; margin-left: {3}px; }}';
document.getElementsByTagName('head')[0].appendChild(style);
$('.cf-table-add-row').on('click',function(){{freshScans()}});
$('.cf-collection-append').on('click',function(){{freshScans()}});
initScans();
setTimeout(initScans, 500);", Strings.UI_SCAN, ScanButtonLeftMargin + ScanButtonWidth, ScanButtonWidth, ScanButtonLeftMargin, GetBase64ScanImage());
            }
        }
        /// <summary>
        /// Returns one jQuery statement that sets the element's value and then fires change, so the
        /// form's own change handlers react as if the user had typed.
        /// </summary>
        public string GetSetInputValueJavascript(string id, string value)
        {
            // The C# literal "\\\\(" puts two backslashes into the JS source, and the JS string
            // literal turns them into one in the selector. For example, Field1(2) ends up as the
            // selector #Field1\(2\), so jQuery reads the parentheses literally.
            id = id.Replace("(", "\\\\(").Replace(")", "\\\\)");
            // Backslashes are escaped first, then quotes and newlines. If the order were reversed,
            // the backslashes added for quotes would be doubled again. For example, a"b\ becomes
            // a\"b\\ inside the double-quoted JS string.
            return "$('#" + id + "').val(\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\").trigger('change');";
        }

        /// <summary>
        /// Script that appends one link, labelled by {0}, to each .cf-geolocation and .cf-address
        /// block. The link is only created if the block has none, and its click handler is rebound
        /// each run. Clicking reads the .ro read-only texts when at least 2 (geolocation) or 6
        /// (address) exist, and otherwise reads the input values. It then navigates to an OpenMap
        /// URL with every part URI-encoded. setTimeout passes no argument, so target is undefined;
        /// the == null check treats that like null and searches the whole document.
        /// </summary>
        public string GeoLocationJavascript
        {
            get
            {
                return string.Format(@"
function addMapLinkToGeoLocationField(e1)
{{
    function mapLinkClick(e) {{
		var target = $(e.target).parent();
		var roFields = $(target).find("".ro"");
		var latitude = '';
		var longitude = '';
		if (roFields.length >= 2) {{
			latitude = $(roFields[0]).text();
			longitude = $(roFields[1]).text();
		}} else {{
			latitude = $(target).find(""input[geo-title='latitude']"").val();
			longitude = $(target).find(""input[geo-title='longitude']"").val();
		}}
		var url = LF.Url.contentRoot + 'OpenMap?mode=coordinates&latitude=' + encodeURIComponent(latitude) + '&longitude=' + encodeURIComponent(longitude);
        window.location = url;
    }}
            
    e1.changedByMobile = true;
    var item = $(e1).find('.geo-open-map');
    if (item.length === 0) {{
        item = $('<a>').appendTo($(e1)).attr(""href"", ""javascript:void(0)"").attr(""onclick"", ""return false;"").addClass('geo-open-map').text(""{0}"").attr(""style"", ""display:block"");
    }}

    item.off('click');
    item.on('click', mapLinkClick);
}}

function addMapLinkToAddressField(e1)
{{
    function mapLinkClick(e) {{
		var target = $(e.target).parent();
		var address1 = '';
		var address2 = '';
		var city = '';
		var state = '';
		var postal = '';
		var country = '';
		var roFields = $(target).find("".ro"");
		if (roFields.length >= 6) {{
			address1 = $(roFields[0]).text();
			address2 = $(roFields[1]).text();
			city = $(roFields[2]).text();
			state = $(roFields[3]).text();
			postal = $(roFields[4]).text();
			country = $(roFields[5]).text();
		}} else {{
			address1 = $(target).find("".Address1"").val();
			address2 = $(target).find("".Address2"").val();
			city = $(target).find("".City"").val();
			state = $(target).find("".State"").val();
			postal = $(target).find("".Postal"").val();
			country = $(target).find("".Country"").val();
		}}
		var url = LF.Url.contentRoot + 'OpenMap?mode=address&address1=' + encodeURIComponent(address1) + '&address2=' + encodeURIComponent(address2) +
				'&city=' + encodeURIComponent(city) + '&state=' + encodeURIComponent(state) +
				'&postal=' + encodeURIComponent(postal) + '&country=' + encodeURIComponent(country);
        window.location = url;
    }}
            
    e1.changedByMobile = true;
    var item = $(e1).find('.geo-open-map');
    if (item.length === 0) {{
        item = $('<a>').appendTo($(e1)).attr(""href"", ""javascript:void(0)"").attr(""onclick"", ""return false;"").addClass('geo-open-map').text(""{0}"").attr(""style"", ""display:block"");
    }}

    item.off('click');
    item.on('click', mapLinkClick);
}}

function initMaps(target) {{
	if (target == null) {{
		target = document;
	}}
    var divs = $(target).find('.cf-geolocation');
    for (var i = 0; i < divs.length; i++) {{
        var e1 = divs[i];
        addMapLinkToGeoLocationField(e1);
    }}

	divs = $(target).find('.cf-address');
    for (var i = 0; i < divs.length; i++) {{
        var e1 = divs[i];
        addMapLinkToAddressField(e1);
    }}
}}

initMaps();
setTimeout(initMaps, 500);", Strings.UI_OPEN_IN_MAP);
            }
        }

        /// <summary>
        /// Null when no offline form is loaded.
        /// </summary>
        public string OfflineFormServerUrl
        {
            get
            {
                return _offlineForm?.FormsServerUrl;
            }
        }

        /// <summary>
        /// Null when no offline form is loaded.
        /// </summary>
        public FormDC Form
        {
            get
            {
                return _offlineForm?.Form;
            }
        }

        /// <summary>
        /// Script for modern forms that wires each .action-btn after a 500 ms delay.
        /// UpdateFormJavascript is spliced in before the loop so its code is in scope for the
        /// handlers. Save-draft buttons are cloned and swapped in, which drops any handlers already
        /// on them, and then call updateFormsInfo('__SaveDraft'). Other buttons pass their title,
        /// prefixed with 'validate_' unless a #submission-screen element exists. When that element
        /// exists, it is removed first. The restore script is appended last, so a restored action
        /// is clicked only after the handlers are attached.
        /// </summary>
        public string OfflineModernFormSubmissionJavascript
        {
            get
            {
                return @"
        function initSubmit() {
                var btnList = $('.action-btn');" + UpdateFormJavascript + @"for (var i = 0; i < btnList.length; i++) {
                    var e0 = btnList[i];
                    var btnaction = e0.classList[1];
                    if (e0.classList.contains('__SaveDraft')) {
                        var e1 = e0.cloneNode(true);
                        e0.parentNode.replaceChild(e1, e0);
                        $(e1).on('click', function() {
                            updateFormsInfo('__SaveDraft');
                        });
                    } else {
                        $(e0).on('click', function() {
                            if ($('#submission-screen').length != 0) {
                                $('#submission-screen').remove();
                                updateFormsInfo($(this)[0].title);
                            }
                            else
                            {
                                updateFormsInfo('validate_'+$(this)[0].title);
                            }
                        });
                    }
                }
                " + OfflineSubmitModerFormAfterRestoreJavascript + @"
        }
        setTimeout(initSubmit, 500);
              ";
            }
        }


        /// <summary>
        /// Classic forms only; modern forms get an empty string. Button clicks record submitter,
        /// and the #form1 submit handler cancels the real post. It then notifies the host of
        /// downloaded attachments, using the field id cut from the name after its first five
        /// characters, so Field12 gives 12. Draft-removed required attributes are restored and live
        /// input state is copied into value and checked attributes, so innerHTML keeps what the
        /// user entered. Pickers and uploaders are torn down, where an id like upload_old loses its
        /// _old suffix. Finally it notifies 'submit' with the serialized data, the HTML, a
        /// validated flag and the action value if the submitter is named action.
        /// </summary>
        public string OfflineSubmissionJavascript
        {
            get
            {
                if(!IsModernForm)
                {
                    return @"
$.each($('.button-wrap > input, .btn-wrapper > input, .btn-wrapper > button.action-btn'), function(index, item){

    if (!$(item).hasClass('draft-btn')){
        $(item).on('click', function(){

            /* Clear formula error */
            $('.formula-error').removeClass('formula-error');
            _.each($('.formula-error-list').children()).remove();

            submitter = this;
        });
    }
    else {
        $(item).on('click', function(){
            submitter = this;
        });
    }

});


$('#form1').on('submit', function (event) {
    if (event.result === false) {
        return false;
    }
    event.preventDefault(); 

    /* updated downloaded attachment info */
        var attachments = [];
            var list = $('a[download]');
    for(var i=0; i<list.length; i++){
	    var FieldName = list[i].parentElement.nextSibling.children[1].name;
	    var FieldId = FieldName.substring(5,FieldName.length);
	    attachments.push({key: list[i].href, field:FieldId});
    }
        var AttachmentToRet = {
            method: 'updateDownloadedAttachment',
            data: JSON.stringify(attachments),
        };
        window.external.notify(JSON.stringify(AttachmentToRet));

    _.each($('#form1').find('.draft_removedrequired'), function (ele) {
	    $(ele).removeClass('draft_removedrequired');
	    if (!($(ele).hasClass('group-required') && $(ele).attr('type') == 'checkbox')) {
		    $(ele).attr('required', 'required');
	    }
    });
    if ($('#form1')[0].lastChild.nodeName === 'H4') {
        $('#form1')[0].removeChild($('#form1')[0].lastChild);
    }

    $.each($('#form1 input, #form1 textarea, #form1 select'), function(index, inp) {
        if (inp.type === 'radio' || inp.type === 'checkbox') {
            if (inp.checked) {
                inp.setAttribute('checked','');
            } else {
                inp.removeAttribute('checked');
            }
            return;
        }
        inp.setAttribute('value', inp.value);
    });

    $('.cf-formwrap').fadeTo('fast', 1);
    
    /* date picker */
    $('.calendar').each(function () {
        $(this).datepicker('destroy');
    });

    /* time picker */
    $('.hasTimePicker').each(function () {
        $(this).timepicker('remove');
    });

    /* Clear formula error */
    $('.formula-error').removeClass('formula-error');
    _.each($('.formula-error-list').children()).remove();

    /* Cleanup file uploader */
    $('.fileuploader:not([readonly]):not([backend-readonly])').each(function () {
        var uploadFieldId = $(this).attr('id');
        if (uploadFieldId.endsWith('_old')) {
            $(this).attr('id', uploadFieldId.substr(0, uploadFieldId.length-4));
        } else {
            $(this).remove();
        }
    });
    $('.shadow-fileuploader').removeClass('shadow-fileuploader');

    var toRet = {
        method: 'submit',
        formData: $('#form1').serialize(),
        formHtml: $('#form1')[0].innerHTML,
        validated: !$('#form1').prop('novalidate')
    };

    if (typeof submitter === 'undefined' || !submitter) {
        submitter = document.activeElement;
    }
    if (submitter != null && submitter.name === 'action')
        toRet['action'] = submitter.value;

    window.external.notify(JSON.stringify(toRet));
    
    return false;
});";
                }

                // Modern forms are submitted through OfflineModernFormSubmissionJavascript
                // instead.
                return "";
            }
        }

        /// <summary>
        /// Replays an action saved before a restore. When actionRestored is Submit, for example,
        /// the script clicks the first element in document order matching .btn-action or .Submit.
        /// An empty or null action yields an empty string.
        /// </summary>
        public string OfflineSubmitModerFormAfterRestoreJavascript
        {
            get
            {
                if (!string.IsNullOrEmpty(actionRestored))
                {
                    return string.Format(@"$('.btn-action, .{0}')[0].click()", actionRestored);
                }
                return "";
            }
        }

        public string OfflineModernFormSaveDraftJavascript
        {
            get
            {
                // Inserts the update script and then calls it right away with the draft marker,
                // instead of waiting for a button click.
                return UpdateFormJavascript + "updateFormsInfo('__SaveDraft')";
            }
        }

        /// <summary>
        /// _parameter must already be set, since it is read without a null check. The result is
        /// true only when the navigation parameter carried non-empty cached HTML.
        /// </summary>
        public bool ShouldRestoreOnlineForms
        {
            get
            {
                return !string.IsNullOrEmpty(_parameter.CachedOnlineInnerHTML);
            }
        }

        /// <summary>
        /// Classic forms only; for modern forms it returns an empty string. Parsley validation is
        /// destroyed, the form is marked as a draft, and #form1's innerHTML is replaced with the
        /// body, escaped in the same order as GetSetInputValueJavascript. Delegated handlers for
        /// pickers, signatures, geo, file delete, other-choice, sections, keypress and submit are
        /// removed, so the following initialization does not bind them twice. Saved value and
        /// checked attributes are then copied back into live state, which reverses the submission
        /// script. Each input is tagged with vo='u'.
        /// </summary>
        public string RestoreFormInnerHtmlJavascript(string body)
        {
            if (!IsModernForm)
            {
                // Each signature field loses its preview and shows its sign button again, and a
                // stored data URL is tagged with the draft class. The LF.lookup state is reset,
                // but lookupCnt is saved first and added back after initialization. If it was 3
                // and initialization leaves 2, for example, the result is 5.
                return
@"
if (typeof $.fn.parsley == 'function') {
	$('#form1').parsley().destroy();
}
jsonForm.isDraft = true;
$('#form1')[0].innerHTML=""" + body.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + @""";
$('.lf-no-validate').removeClass('lf-no-validate');
$(document).off('focusin', '.hasDatepicker');
$(document).off('focusin', '.hasTimePicker');
$(document).off('focusout', '.hasTimePicker');
$(document).off('change', '.hasDatepicker');
$(document).off('change', '.hasTimePicker');
$(document).off('change', '.timepicker-type-dropdown');
$('.hasDatepicker').removeClass('hasDatepicker');
$('.datepicker').datepicker('destroy');
$(document).off('click','img.ui-datepicker-trigger');
$('img.ui-datepicker-trigger').remove();
$(document).off('click', '.Sign_Sig');
$(window).off('resize');

$('.cf-field:has(.Dataurl_Sig)').each(function () {
    gSignature.curSignatureField = $(this);
    var curField = gSignature.curSignatureField;
    var hiddenDataurl = curField.find('.Dataurl_Sig');
    var preview = curField.find('.form-sig-preview');
    var signBtn = curField.find('.Sign_Sig');
    preview.remove();
    signBtn.show();
    if (hiddenDataurl.val()) {
        hiddenDataurl.addClass('draft');
    }
});

$(document).off('click', '.geo-specify-btn');
$(document).off('click', '.geo-current-rtn a');
$(document).off('click', '.geo-specify-rtn a');
$(document).off('click', '.geo-default-btn');

$(document).off('click', '.file-del');
$('.deleteFileBtn').off('click');
$('.deleteFileCancelBtn').off('click');
$(document).off('input keyup', '.otherchoice[id^=Field]');
$(document).off('click', '.cf-section-block>.collapsible');
$(document).off('keypress', 'input');
$('#form1').off('submit');

$.each($('#form1 input, #form1 textarea, #form1 select'), function(index, inp) {
	if (inp.type === 'radio' || inp.type === 'checkbox') {
        if (inp.hasAttribute('checked')) {
            inp.removeAttribute('checked');
            inp.checked = true;
        }
        return;
    }
    inp.value = inp.getAttribute('value');
	$(inp).val(inp.getAttribute('value'));
	inp.setAttribute('vo','u');
});

LF.lookup.startingCount ++;
LF.lookup.startingCalls = {};
LF.lookup.cache = [];
LF.lookup.backendCall = 1;
LF.lookup.itemsToUpdateNumberFormat = [];
LF.lookup.cachedBindEvents = [];
LF.lookup.fieldsNeedSync = {};
LF.lookup.storeLookups = {};
LF.lookup.currentLookups = {};
LF.lookup.triggerElements = {};
LF.lookup.signalFinished = false;
var tempLookupCnt = LF.lookup.lookupCnt;
if (!tempLookupCnt){
    tempLookupCnt = 0;
}

$('button.autofill').remove();

$('.bfOnKeyup').removeClass('bfOnKeyup');
$('.bfOnKeyupRepeatable').removeClass('bfOnKeyupRepeatable');
$('.bfOnKeyupOther').removeClass('bfOnKeyupOther');

$('.cf-page.active').removeClass('active');
$('.form-focused').removeClass('form-focused');

/* Clear formula error */
$('.formula-error').removeClass('formula-error');
_.each($('.formula-error-list')).remove();
LF.formula.errorCount=0;
" + FormInitializeJavascript + @"LF.lookup.lookupCnt += tempLookupCnt;
";
            }

            return "";
        }

        /// <summary>
        /// Resolves the user settings on every access. Non-PA users and offline forms call formInit
        /// when the page defines it and fall back to $.InitializeForm(jsonForm). Online PA users
        /// always use $.InitializeForm.
        /// </summary>
        string FormInitializeJavascript
        {
            get
            {
                if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA || IsOffline)
                {
                    return @"if (typeof formInit === 'function') {
                formInit();
            } else {
        	$.InitializeForm(jsonForm);
            }";
                }
                else
                {
                    return "$.InitializeForm(jsonForm);";
                }


            }
        }

        /// <summary>
        /// Classic forms only. The script replaces gSignature.generateCanvasThumbnail so that it
        /// sends the signature data URL to the host, naming generateCanvasThumbnailCallback as the
        /// callback. That callback takes the thumbnail and either updates the existing preview
        /// image or builds one. It then stores the thumbnail in .Dataurl_Sig and updates validation
        /// for the current signature field.
        /// </summary>
        public string OfflineGenerateThumbnailJavascript
        {
            get
            {
                if (!IsModernForm)
                {
                    return @"
generateCanvasThumbnailCallback = function(thumbnail) {
    var curField = gSignature.curSignatureField;
	if (curField.is(':has(.form-sig-preview)')) {
		curField.find('.form-sig-preview img').attr('src', thumbnail);
	} else {
		gSignature.bootstrapPreview(curField, thumbnail);
	}
	curField.find('.Dataurl_Sig').val(thumbnail);
	gSignature.updateValidation(curField);
};
gSignature.generateCanvasThumbnail=function(){
    window.external.notify(JSON.stringify({
        method: 'generateCanvasThumbnail',
        dataUrl: gSignature.currentSig.dataUrl,
        callback: 'generateCanvasThumbnailCallback'
    }));
};";
                }

                return "";
            }
        }

        public string OfflineRestoreJavascript
        {
            get;
            set;
        }

        /// <summary>
        /// In lock mode no action is added, so SyncActions receives an empty list. Otherwise the
        /// save action is created once and cached. Its command is chosen from ShowRenameDialog at
        /// that moment and is not re-evaluated later. It either opens the rename dialog or runs the
        /// script that submits without validation.
        /// </summary>
        public void ShowOfflineSubmissionButtons()
        {
            var taskActions = new List<TaskAction>();

            if(!LockMode)
            {
                if (_offlineSaveAction == null)
                {
                    _offlineSaveAction = new TaskAction
                    {
                        Value = Strings.UI_SAVE,
                        Command = ShowRenameDialog ? (ICommand) ShowRenameDialogWithDefaultValueCommand : new MvxCommand(() => EvaluateJavascriptAction(SubmitWithoutValidationJavascript)),
                        Color = 0x333333,
                        BorderColor = 0x404040,
                        BorderWidth = 1,
                        BackgroundColor = 0xe6e6e6,
                    };
                }
                taskActions.Add(_offlineSaveAction);
            }

            SyncActions(taskActions);
        }

        /// <summary>
        /// True only for a new offline entry: offline, not editing an existing submission, with
        /// LastModified present and equal to CreateDate. A null LastModified returns false.
        /// </summary>
        public bool ShowRenameDialog
        {
            get
            {
                if (IsOffline && !IsEditingOfflineSubmission)
                {
                    var modified = _offlineInstance.LastModified;
                    var create = _offlineInstance.CreateDate;
                    if(modified == null)
                    {
                        return false;
                    }
                    else if(modified == create)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Builds a new command on each access, and the command reads Name only when it runs.
        /// </summary>
        public ICommand ShowRenameDialogWithDefaultValueCommand
        {
            get
            {
                return new MvxCommand(() => ShowRenameDialogWithDefaultValue(Name));
            }
        }

        /// <summary>
        /// A null or cancelled result leaves everything unchanged. Otherwise the trimmed text goes
        /// to Name, which also refreshes DisplayName, and to the offline instance. The save then
        /// continues through the same script as the save action without a dialog.
        /// </summary>
        public void ShowRenameDialogWithDefaultValue(string text, bool isDraft = false)
        {
            DialogViewPresenter.ShowDialog<TextboxDialogResult>(new TextboxDialogViewModel
            {
                Title = Strings.UI_RENAME,
                Hint = Strings.UI_ENTRY_NAME,
                Text = text,
                EmptyErrorMessage = Strings.MSG_EMPTY_ENTRY_NAME
            }, result =>
            {
                if (result == null || result.IsCanceled)
                    return;
                result.Text = result.Text.Trim();

                Name = result.Text;
                _offlineInstance.DisplayName = Name;
                EvaluateJavascriptAction(SubmitWithoutValidationJavascript);
            });
        }

        public bool ShouldShowOfflineHelpButton
        {
            get
            {
                // Shown only when the task action bar is visible and the form is offline.
                return ShouldShowTaskActionBar && IsOffline;
            }
        }

        public ICommand ShowOfflineHelpCommand
        {
            get
            {
                // Builds a new command on each access. Running it opens a message dialog with the
                // offline submit help text.
                return new MvxCommand(() =>
                {
                    ShowMessageDialog(Strings.UI_OFFLINE_FORMS, Strings.UI_OFFLINE_SUBMIT_HELP, null, false, null);
                });
            }
        }

        public string Url { get; set; }

        public Action Refresh { get; set; }
        public string ViewModelId { get; set; }

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				// DisplayName is derived from Name, so both change notifications are raised.
				_name = value;
                RaisePropertyChanged<string>(() => Name);
                RaisePropertyChanged<string>(() => DisplayName);
            }
		}


        public string DisplayName
        {
            get
            {
                // With Name set to Inspection, an offline form shows Inspection, a spaced dash and
                // the offline label; online forms show Name alone.
                return Name + (IsOffline ? " - " + Strings.UI_OFFLINE : "");
            }
        }
        public bool Submitted { get; set; }
        public FormType Type { get; set; }
        public int MainInstanceId { get; set; }
        public int FormId { get; set; }
        public int DraftId { get; set; }
        public string ResumeId { get; set; }
        public int SubmissionId { get; set; }
        public string MainInstacneJson { get; set; }
        public string WorkerResumeJson { get; set; }
        public WorkerResumeDC WorkerResume { get; set;}
        public string SubmissionJson { get; set; }

        public bool DisableDetail { get; set; }
        public bool IsOffline { get; set; }
        public bool IsEditingOfflineSubmission { get; set; }
        public string UrlPrefix { get; set; }
        public bool IsHidden { get; set; }
        public bool IsFromSearchResult { get; set; }
        public bool IsBlockedByPasscode { get; set; }
        public string CachedOnlineInnerHTML { get; set; }
        public SimpleProcessDC PAProcess { get; set; }
        public TaskView PATask { get; set; }
        private string FormData { get; set; }
        public bool IsModernForm
        {
            get
            {
                // False whenever no offline form is loaded, so only offline forms with a non-empty
                // modern load response count as modern.
                return !string.IsNullOrEmpty(_offlineForm?.ModernFormLoadApiResponse);
            }
        }

        public string PublicPortalUrl
        {
            get
            {
                // Replaces every occurrence of app. in the server URI text with portal., so a host
                // beginning app. becomes portal.
                var url = BaseWebService.FormsServerUri.ToString().Replace("app.", "portal.");
                // Callers can append paths directly because the result always ends with a slash.
                if(!url.EndsWith("/"))
                    return url + "/";
                return url;
            }
        }
    }
}
