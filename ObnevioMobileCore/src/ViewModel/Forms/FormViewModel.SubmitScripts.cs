/*
 * Holds the JavaScript that the form web view injects, and builds and tears down the form view
 * model. For offline forms, jQuery ajax is stubbed out and draft buttons are hidden.
 * updateFormsInfo then walks the rendered field elements and rewrites LF.FormsInfo.fieldData: it
 * clones "(1)" entries for extra collection rows and drops bracketed rows that have no matching
 * column element. It then posts one 'moderndraft' JSON message through window.external.notify.
 * Online submits post the form HTML and serialized data as 'cache', or just 'FormsSubmitted'.
 * Dispose deletes cached upload files, publishes a highlight-clean message, and only then
 * unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using HtmlAgilityPack;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Plugin.File;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Forms.DataContract;

namespace Obnevio.Mobile.Core.ViewModel.Forms
{
    /// <summary>
    /// The view model that holds the offline and online forms for WebView
    /// Clicking action buttons in Content View Model will send to Webview controls in FormView
    /// </summary>
    public partial class FormViewModel : ContentViewModel, IMvxViewModel<FormViewModelParameter>, IMvxViewModel
    {
        /// <summary>
        /// Action entries bound to the form view. It starts as an empty collection, so it is not
        /// null unless a caller assigns null through the public setter. Because it is an
        /// ObservableCollection, Add and Remove raise CollectionChanged and bound views refresh.
        /// Assigning a new collection through the setter raises no change event by itself.
        /// </summary>
        public ObservableCollection<TaskAction> Actions { get; set; } = new ObservableCollection<TaskAction>();

        /// <summary>
        /// Hook XmlHttpRequest so ajax calls will return nothing instead of making the calls
        /// </summary>
        public string OfflineDisableAjaxJavascript = "$.ajax=function(a,b){}";

        /// <summary>
        /// extract information from offline forms and trigger the save of that information
        /// </summary>
        public string UpdateFormJavascript = @"function updateFormsInfo(btnaction) 
            {
        var fieldDict = {};
        var collectionDict = {};
        var fieldData = window.LF.FormsInfo.fieldData;
        var col_dict = [];
		var fid = 0;
		var q_dict = {};
        var existlist = [];
		var hiddenlist = [];
        var dateDict = {};
        function GetFieldsWithoutIndex(fdn)
        {
            var fieldData = window.LF.FormsInfo.fieldData;
	        var matchFields = [];
	        for (var fn in fieldData)
	        {
		        var n = (new RegExp('Field([0-9]+)')).exec(fn)[1];
		        if(n==fdn)
		        {
			        var reg = /Field([0-9]+)\(([^)]+)\)/;
			        if(reg.exec(fn)!=null)
			        {
				        var idx = reg.exec(fn)[2];
				        var forig = fn.replace('(' + idx + ')', '(1)');
				        if(!matchFields.includes(forig))
				        {
					        matchFields.push(forig);
				        }
			        }			
		        }
	        }
	        return matchFields;
        }
		function addToExist(idf)
		{
			if(!existlist.includes(idf))
			{
				existlist.push(idf);
			}
		}
		var elist = $('div[id^=q]');
		for(var i=0;i<elist.length;i++)
		{
			var id = parseInt(elist[i].id.substring(1));
			if(!Number.isNaN(id))
			{
				if(elist[i].getAttribute('attrtype') == 'geolocation')
				{
					addToExist(id+1);
					addToExist(id+2);
				}
				else
				{
					addToExist(id);
				}
			}	
		}
		elist = $('td[data-col^=q]');
		for(var i=0;i<elist.length;i++)
		{
			var id = parseInt(elist[i].getAttribute('data-col').substring(1));
			if(!Number.isNaN(id))
			{
				if(elist[i].classList.contains('Geolocation'))
				{
					addToExist(id+1);
					addToExist(id+2);
				}
				else
				{
					addToExist(id);
				}
			}	
		}
        for (var fn in fieldData) {
            try{
				var fields = $('#' + fn.replace(')', '\\)').replace('(', '\\('));
				var fnumber = (new RegExp('Field([0-9]+)')).exec(fn)[1];
				var f = $('div[id=q' + fnumber);
                if(!f[0])
				{
					f = $('div[data-col=q' + fnumber+']');
				}
				if(fields.length == 0)
				{
					fields = f;
				}
				for(var i=0;i<fields.length;i++)
				{
					var field = fields[i];
					var fnumber = (new RegExp('Field([0-9]+)')).exec(fn)[1];
					var f = $('div[id=q' + fnumber + ']');
                    if(!f[0])
				    {
					    f = $('div[data-col=q' + fnumber+']');
				    }
					parseField(field, fnumber, f, fn);
				}
				if(fields.length ==0)
				{
					var field = fields[0];
					var fnumber = (new RegExp('Field([0-9]+)')).exec(fn)[1];
					var f = $('div[id=q' + fnumber);
                    if(!f[0])
				    {
					    f = $('div[data-col=q' + fnumber+']');
				    }
					parseField(field, fnumber, f, fn);
				}
            } catch (ex) {
                console.log(ex);
            }
        }
        var col_list = $('td[data-col^=q]');
        var col_type_dict = [];
        for (var i = 0; i < col_list.length; i++) {
            var col = col_list[i];
            var f_id = col.getAttribute('data-col').substring(1);;
            if (col_type_dict[f_id] != null && !Number.isNaN(col_type_dict[f_id])) {
                col_type_dict[f_id] = col_type_dict[f_id] + 1;
            } else {
                col_type_dict[f_id] = 1;
            }
			var matchList = GetFieldsWithoutIndex(f_id);
			for(var j=0; j<matchList.length; j++)
			{
				var m = matchList[j];
				var key = m.replace('(1)','(' + col_type_dict[f_id] + ')');
				col_dict[key] = col;
			}           
        }

        for (var col in col_dict) {
            var fn = col;
            var fieldelement = col_dict[col];
            var field = $('#' + fn.replace(')', '\\)').replace('(', '\\('))[0];
            var fnumber = (new RegExp('Field([0-9]+)')).exec(fn)[1];
            var regex = /\(([^)]+)\)/;
            var idx = regex.exec(fn)[1];
            var f = $('td[data-col=q' + fnumber + ']')[idx-1];
			if(fieldelement != 'geo' && f != null)
			{
				if(f!=null && f.classList!=null && f.classList.contains('Geolocation'))
				{
					fn = fn.replace('Field'+fnumber, 'Field'+(parseInt(fnumber)+1));
					fnumber = parseInt(fnumber)+1;
					field = $('#' + fn.replace(')', '\\)').replace('(', '\\('))[0];
					f = $('td[data-col=q' + fnumber + ']')[idx-1];
					col_dict[fn] = 'geo';
				}
				parseField(field, fnumber, $(f), fn);
			}
        }


        var filtered_keys = function(obj, filter) {
            var key, keys = [];
            for (key in obj) {
                if (obj.hasOwnProperty(key) && filter.test(key)) {
                    keys.push(key);
                }
            }
            return keys;
        }
        var col_names = filtered_keys(window.LF.FormsInfo.fieldData, /\(([^)]+)\)/);
        for (var i = 0; i < col_names.length; i++) {
            var col = col_names[i];
            if (col_dict[col] == null) {
                delete window.LF.FormsInfo.fieldData[col];
            }
        }

        function findUpCollectionField(el) {
            while (el.parentNode != null) {
                el = el.parentNode;
                if (el.id.startsWith('q') && el.getAttribute('attrtype') == 'collection')
                    return el;
            }
            return null;
        };

        function parseField(field, fnumber, f, fn, ignoreRecursive = false) {
            function updateData(fn, value) {
			    var regex = /\(([^)]+)\)/;
				var idx = regex.exec(fn) == null ? 0 : regex.exec(fn)[1];
                if (window.LF.FormsInfo.fieldData[fn] == null) {
                    var orig = fn.replace('(' + idx + ')', '(1)');
                    window.LF.FormsInfo.fieldData[fn] = JSON.parse(JSON.stringify(window.LF.FormsInfo.fieldData[orig]));
                }
                window.LF.FormsInfo.fieldData[fn].data = value;
                if (window.LF.FormsInfo.fieldData[fn].dataType == 'e') {
                    window.LF.FormsInfo.fieldData[fn].dataType = 'u';
                }
            }
            if(!existlist.includes(parseInt(fnumber)))
			{
					hiddenlist.push(fn);
			}
			var regex = /\(([^)]+)\)/;
			var idx = regex.exec(fn) == null ? 1 : regex.exec(fn)[1] ;
			if (window.LF.FormsInfo.fieldData[fn] == null && regex.exec(fn) == null) {
                    var orig = fn.replace('(' + idx + ')', '(1)');
					if(JSON.stringify(window.LF.FormsInfo.fieldData[orig])==null){return;}
                    window.LF.FormsInfo.fieldData[fn] = JSON.parse(JSON.stringify(window.LF.FormsInfo.fieldData[orig]));
            }
			var geoFields = null;
			if ((field!=null&& (field.placeholder == 'Latitude' || field.placeholder == 'Longitude'))||(f.length == 0 && field == null))
			{
				var prevfn = fnumber - 1;
                var ff = $('div[id=q' + prevfn + ']');
                if(ff.length > 0 && ff[0].getAttribute('attrtype') == 'geolocation')
				{
					geoFields = ff;
				}
			}

			if (!ignoreRecursive && /\(([^)]+)\)/.exec(fn) != null&& (geoFields != null || (f.length > 0 && f[0].tagName != null && f[0].tagName.toLowerCase() == 'div')))
			{
                if (col_dict[fn] != null) {
                    return;
                }
                var collectionField = null;
				if(geoFields != null)
				{
					collectionField = findUpCollectionField(geoFields[0]);
					var origidx = /\(([^)]+)\)/.exec(fn)[0];
					if (collectionField != null) {
						for (var i = 0; i < geoFields.length; i++) {
							var rowindex = i + 1;
							var crtrow = fn.replace(origidx, '(' + rowindex + ')');
							var rowfield = $('#' + crtrow.replace(')', '\\)').replace('(', '\\('))[0];
							var cfield = $('#' + fn.replace(')', '\\)').replace('(', '\\('))[0];							
							parseField(rowfield, fnumber, f, crtrow, true);							
							col_dict[crtrow] = geoFields[i];
						}
						var collectionCountName = 'PropCount_Field' + collectionField.id.substring(1);
						collectionDict[collectionCountName] = geoFields.length;
						LF.FormsInfo.backendRowCountFromXML[fnumber] = geoFields.length;
                        return;
					}
				}else
				{
					if(field!=null && (field.placeholder == 'Latitude' || field.placeholder == 'Longitude'))
					{
						collectionField = findUpCollectionField(field);
					}
					else{collectionField = findUpCollectionField(f[0])};
					var origidx = /\(([^)]+)\)/.exec(fn)[0];
					if (collectionField != null) {
						for (var i = 0; i < f.length; i++) {
							var rowindex = i + 1;
							var crtrow = fn.replace(origidx, '(' + rowindex + ')');
							var rowfield = $('#' + crtrow.replace(')', '\\)').replace('(', '\\('))[0];
							parseField(rowfield, fnumber, $(f[i]), crtrow, true);
							col_dict[crtrow] = f[i];

						}
						var collectionCountName = 'PropCount_Field' + collectionField.id.substring(1);
						collectionDict[collectionCountName] = f.length;
						LF.FormsInfo.backendRowCountFromXML[fnumber] = f.length;
                        return;
					}
				}
                

            }
			try {
            if (window.LF.FormsInfo.fieldData[fn] == null) {
                    var orig = fn.replace('(' + idx + ')', '(1)');
                    window.LF.FormsInfo.fieldData[fn] = JSON.parse(JSON.stringify(window.LF.FormsInfo.fieldData[orig]));
            }
            if (f.length == 0) {
    
                if (field != null) {
                    value = field.value;
                    updateData(fn, value);
					if(field.placeholder == 'Latitude')
					{
						var lgtd = fn.replace('Field'+fnumber, 'Field'+(parseInt(fnumber)+1));
						var lgtdfield = $('#' + lgtd.replace(')', '\\)').replace('(', '\\('))[0];
						parseField(lgtdfield, parseInt(fnumber)+1, f, lgtd, ignoreRecursive);
						if(regex.exec(fn) != null)
						{
							col_dict[fn] = f;
							col_dict[lgtd] = lgtdfield;
						}
					}

                } else {
                    var prevfn = fnumber - 1;
                    var ff = $('div[id=q' + prevfn + ']');
					if(ff.length == 0)
					{
						ff = $('td[data-col^=q' + prevfn + ']');
					}
                    if (ff.length > 0 && ff[idx-1]!=null && (ff[idx-1].getAttribute('attrtype') == 'geolocation' || ff[idx-1].classList.contains('Geolocation'))) {
                        var defaultlocation = $(ff[idx-1]).find('.default-location')[0];
						var geobox = $(ff[idx-1]).find('[type=text]');
						var geo1 = fn.replace('Field' + fnumber,'Field' + (prevfn+1));
						var geo2 = fn.replace('Field' + fnumber,'Field' + (prevfn+2));
                        fieldDict[geo1] = 'geolocation';
                        fieldDict[geo2] = 'geolocation';
                        if( /\(([^)]+)\)/.exec(geo1) != null)
						{
						    if(col_dict[geo1] == null)
						    	col_dict[geo1] = 'geo';
							if(col_dict[geo2] == null)
							    col_dict[geo2] = 'geo';
						}
                        if (defaultlocation != null) {
                            var loc = defaultlocation.innerText.split(', ');
                            if (loc.length == 2) {								
								updateData(geo1, loc[0]);
								updateData(geo2, loc[1]);
                            }							
                        }
                    }
                }
                return;
            }
            var attr = f[0].getAttribute('attrtype');
            if (attr == null) {
                attr = f[0].classList[2].toLowerCase();
            }
            fieldDict[fn] = attr;
            if (attr == 'checkbox') {
                var boxes = f.find('input[type=checkbox]');
                var checkedList = [];
                var uncheckedList = [];
                var other = null;
                for (var i = 0; i < boxes.length; i++) {
                    if (boxes[i].checked) {
                        if(boxes[i].value == '_other')
                        {
                            other = $(boxes[i].nextSibling).find('[type=text]')[0].value;
                        }
                        else
                        {
                            checkedList.push(boxes[i].value);
                        }
                    } else {
                        uncheckedList.push(boxes[i].value);
                    }
                }
                value = '<checked>'
                for (var i = 0; i < checkedList.length; i++) {
                    if (i == 0) {
                        value = value + checkedList[i];
                    } else {
                        value = value + ',' + checkedList[i];
                    }
                }
                value = value + '<unchecked>';
                for (var i = 0; i < uncheckedList.length; i++) {
                    if (i == 0) {
                        value = value + uncheckedList[i];
                    } else {
                        value = value + ',' + uncheckedList[i];
                    }
                }
                if(other!=null)
                {
                    value = value + '<other>' + other;
                }
            } else if (attr == 'richtext') {
                var container = f.find('.note-editable')[0];
                value = container.innerHTML;
            } else if (attr == 'signature') {
                value = f.find('img')[0].src;
            } else if (attr == 'doc' || attr == 'fileupload') {
                var list = f.find('.uploaded-file').find('[download]');
                if (window.LF.FormsInfo.fieldData[fn] == null) {
                    var orig = fn.replace('(' + idx + ')', '(1)');
                    window.LF.FormsInfo.fieldData[fn] = JSON.parse(JSON.stringify(window.LF.FormsInfo.fieldData[orig]));
                }
                var filedata = JSON.parse(window.LF.FormsInfo.fieldData[fn].data);
                var oldre = new RegExp('aid=([^&]+)');
                var newre = new RegExp('offlineid=([^&]+)');

                var flist = [];
                for (var i = 0; i < list.length; i++) {
                    var l = list[i];
                    var id = '';
                    if (oldre.exec(l.href) != null)
                        id = oldre.exec(l.href)[1];
                    else if (newre.exec(l.href) != null)
                        id = newre.exec(l.href)[1];
                    flist.push(id);
                }
                for (var i = filedata.length - 1; i >= 0; i--) {
                    var fd = filedata[i].sessionAttachmentId;
                    if (!flist.includes(fd)) {
                        filedata.splice(i, 1);
                    }
                }
                for (var i = 0; i < list.length; i++) {
                    var l = list[i];
                    var name = l.text;
                    var downloadlink = l.getAttribute('href');
                    var id = '';
                    if (oldre.exec(l.href) != null)
                        id = oldre.exec(l.href)[1];
                    else if (newre.exec(l.href) != null)
                        id = newre.exec(l.href)[1];
                    var size = l.getAttribute('sizeLimit');
                    if (filedata.find(e => e.sessionAttachmentId == id) == null) {
                        filedata.push({
                            'fileName': name,
                            'downloadLink': downloadlink,
                            'sessionAttachmentId': id,
                            'sizeLimit': size
                        });
                    }
                }
                value = JSON.stringify(filedata);
            } else if (attr == 'radio') {
                var checked = f.find('input:checked');
                if (checked.length == 1) {
                    var idx = checked[0].getAttribute('data-index');
					var choices = JSON.parse(window.LF.FormsInfo.fieldData[fn].choices);
					if(idx == choices.length)
					{
						value = '<other>'+f.find('input[id$=_other_value]')[0].value;
					}
					else
					{
						value = Object.keys(choices[idx])[0];
					}                    
                } else {
                    value = '';
                }
            } else if (attr == 'select' || attr == 'dropdown') {
                value = field.innerText;
            } else if (attr == 'number') {
                value = parseFloat(field.value.replace(/,/g, ''));
            }
            else if ( attr == 'date') {
                if(field.value)
                {
		            var v = '';
		            if(field.placeholder == 'DD/MM/YYYY')
                    {
                        var dateParts = field.value.split('/');
						v = dateParts[2]+'-'+dateParts[1]+'-'+dateParts[0];
                    }
                    else if(field.placeholder == 'YY/MM/DD')
                    {
					    var dateParts = field.value.split('/');
						v = dateParts[1]+'/'+dateParts[2]+'/'+dateParts[0];
                    }
                    else if(field.placeholder == 'DD-MMM-YY')
                    {
                        var months = {jan:1,feb:2,mar:3,apr:4,may:5,jun:6,jul:7,aug:8,sep:9,oct:10,nov:11,dec:12};
                        var dateParts = field.value.split('-');
                        v = months[dateParts[1].toLowerCase()] + '/' + dateParts[0] + '/' + dateParts[2];
                    }
                    else
                    {
					    v = field.value;
                    }
		            var d = new Date(/^\d{4}-\d{2}-\d{2}$/.test(v) ? v + 'T00:00:00' : v);
		            value = (new Date(Date.UTC(d.getFullYear(), d.getMonth(), d.getDate()))).toISOString().substring(0,10);
                    dateDict[fn] = field.placeholder;
                }
                else
                {
                    value = field.value;
                }
            }else if (field != null) {
                value = field.value;
            }
            updateData(fn, value);
    } catch (ex) {
            console.log(ex);
    }
} 
    if($('.forms-comment').length == 1)
    {
        LF.FormsInfo.comment = $('.forms-comment')[0].value;
    }
    var toRet = {
        method: 'moderndraft',
        formInfo: JSON.stringify(window.LF.FormsInfo),
        formData: JSON.stringify(window.LF.FormsInfo.fieldData),
        uqid: LF.FormsInfo.uniqId,
        fielddict: JSON.stringify(fieldDict),
        action: btnaction,
        comments: LF.FormsInfo.comment,
		collectiondict: JSON.stringify(collectionDict),
        hiddenList: hiddenlist,
        dateDict: JSON.stringify(dateDict)
    };
    window.external.notify(JSON.stringify(toRet));
}";

        /// <summary>
        /// hides the save buttons
        /// </summary>
        public string OfflineButtonsJavascript = "$('.draft-btn').hide();";

        /// <summary>
        /// capture the action of submitting the form event to disable it
        /// We will cache this form onto our local database
        /// And send data to MainPageViewModel to submit it when connection is established
        /// </summary>
        public string CacheOnlineFormsJavascript = @"$('#form1').on('submit', function (event) 
            {
                $.each($('#form1 input, #form1 textarea, #form1 select'), function(index, inp) {
                        if (inp.type === 'radio' || inp.type === 'checkbox') {
                            if (inp.checked) {
                                inp.setAttribute('checked','');
                            }
                            return;
                        }
                        inp.setAttribute('value', inp.value);
                    });

                var toRet = {
                method: 'cache',
                formHtml: $('#form1')[0].innerHTML,
                formData: $('#form1').serialize(),
                validated: !$('#form1').prop('novalidate')
                };
                if (typeof submitter === 'undefined' || !submitter) {
                    submitter = document.activeElement;
                }
                if (submitter != null && submitter.name === 'action')
                toRet['action'] = submitter.value;
                window.external.notify(JSON.stringify(toRet));
            });";

        /// <summary>
        /// cleans up the layout of the restored online cached form
        /// </summary>
        public string RestoreOnlineFormsLayoutClean = "$(\"h4:contains('Submitting')\").remove();";

        /// <summary>
        /// Posts {method:'Recover', recover:true} once for each element with class btn-primary
        /// whose value is exactly Retain. A page with two such buttons sends two messages, and a
        /// page with none sends nothing. Inside this verbatim C# string the doubled quotes become
        /// single double-quote characters, so the injected script compares against the literal
        /// "Retain".
        /// </summary>
        public string CheckRecoverBtnJavaScipt = @"var HasRecoverBtn = false;
            var list = $('.btn-primary');
            if(list != null)
            {
                for(var i=0; i<list.length; i++)
                {
	                if(list[i].value == ""Retain"")
	                {
		                toRet = {
                            method: 'Recover',
                            recover: true
                            };
                        window.external.notify(JSON.stringify(toRet));
	                }
                }
            }";

        /// <summary>
        /// Sends {method:'Error'} only when the loaded page contains at least one element with
        /// class err_page. With none present it sends nothing, so no message means only that no
        /// such element was found.
        /// </summary>
        public string ExtractErrorJavaScript = @"
            var err= document.getElementsByClassName('err_page');
            if(err != null && err.length>0){
            var toRet = {method: 'Error'};
            window.external.notify(JSON.stringify(toRet));
            }";

        /// <summary>
        /// Blurs the focused element first so that any change or blur handler on the input being
        /// edited runs before validation is checked. Either LF.validator.isValid or
        /// LF.validator.isValidate is accepted, whichever exists and returns true; if neither
        /// passes, the form is not submitted. Clearing the global submitter makes the cache handler
        /// fall back to document.activeElement. Setting the novalidate property to the empty string
        /// makes the cache script's !$('#form1').prop('novalidate') evaluate to true, so the cached
        /// entry is reported as validated.
        /// </summary>
        public string SubmitWithValidationJavascript = @"
if (document.activeElement != null) {
    document.activeElement.blur();
}
if ((LF.validator.isValid && LF.validator.isValid()) || (LF.validator.isValidate && LF.validator.isValidate()))
{
    submitter = null;
    $('#form1').prop('novalidate', '');
    $('#form1').submit();
}
";

        /// <summary>
        /// capture the action of submitting the form event to notify the main page to remove SavedFormsTemp
        /// </summary>
        public string SubmitNotifyJavascript = @"$('#form1').on('submit', function (event)
{
        var ret = {
            method: 'FormsSubmitted'
        };
        window.external.notify(JSON.stringify(ret));
});";

        /// <summary>
        /// Callback used to open the file picker. It takes the target file plus two further
        /// callbacks, each receiving a FileUploadedToForms. It is bound at field initialization to
        /// the ShowFilePicker of an IGalleryProxy resolved from the IoC container. Because it is a
        /// public field, a caller can swap in another picker. This Resolve call is separate from
        /// the one for _galleryProxy, so both point at one object only if the container hands out a
        /// single instance.
        /// </summary>
        public Action<FileUploadedToForms, Action<FileUploadedToForms>, Action<FileUploadedToForms>> ShowFilePickerAction = Mvx.IoCProvider.Resolve<IGalleryProxy>().ShowFilePicker;

        /// <summary>
        /// Delegate that records audio for a form file and returns the resulting
        /// FileUploadedToForms asynchronously. A field initializer cannot reference instance
        /// members, so the default RecordAudio must be a static method. The field is public and can
        /// be replaced with another function of the same shape.
        /// </summary>
        public Func<FileUploadedToForms, Task<FileUploadedToForms>> RecordAudioFunc = RecordAudio;

        /// <summary>
        /// File store resolved from the IoC container when the object is created, before the
        /// constructor body runs. If the container has no IMvxFileStore registered at that point,
        /// the Resolve call fails and construction fails with it.
        /// </summary>
        private readonly IMvxFileStore _fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();

        /// <summary>
        /// Gallery proxy resolved at construction, like the file store. It is readonly, so this
        /// instance cannot be replaced after construction, unlike ShowFilePickerAction, which can
        /// be reassigned.
        /// </summary>
        private readonly IGalleryProxy _galleryProxy = Mvx.IoCProvider.Resolve<IGalleryProxy>();

        /// <summary>
        /// Local file paths that Dispose deletes through IFileCacheManager. If the list is empty,
        /// Dispose resolves no file cache manager at all. Duplicate paths are passed to the removal
        /// call once per occurrence.
        /// </summary>
        private List<string> uploadFilesCache = new List<string>();

        /// <summary>
        /// The navigation service is optional and is passed straight to the base view model, which
        /// may receive null. The field initializers above run before this base call, so the IoC
        /// registrations for IGalleryProxy and IMvxFileStore must exist before any instance is
        /// created.
        /// </summary>
        public FormViewModel(IMvxNavigationService navigationService = null)
            : base(navigationService)
        {
            // Subscribes to SignatureUpdateMessage and keeps the returned token in _token.
            // MvvmCross messenger subscriptions stay alive only while their token is referenced,
            // so dropping this field would silently end delivery. Dispose calls
            // UnsubscribeMessages to end it explicitly.
            _token = Messenger.Subscribe<SignatureUpdateMessage>(SignatureUpdateMessageReceived);
        }

        /// <summary>
        /// Teardown runs in a fixed order. It first deletes cached upload files, then publishes one
        /// CleanHighlightedEntryMessage for the entry this form came from, then unsubscribes from
        /// messages, and finally disposes the base. An exception thrown in an earlier step skips
        /// every later step, including base.Dispose.
        /// </summary>
        public override void Dispose()
        {
            // Iterates the cached upload paths in insertion order.
            foreach (var file in uploadFilesCache)
            {
                // The file cache manager is resolved again on each iteration, and each path is
                // removed with the second argument set to true.
                Mvx.IoCProvider.Resolve<IFileCacheManager>().RemoveFileAtLocation(file, true);
            }
            // Stays null unless Type matches one of the cases below. In that case no message is
            // published.
            CleanHighlightedEntryMessage msg = null;
            // Chooses which identifier names the entry to un-highlight. Each form type keeps its
            // own id property, so the published id depends entirely on Type.
            switch (Type)
            {
                // A worker resume form is identified by its ResumeId.
                case FormType.WorkerResume:
                    // IsEntryListing is set to false here, as it is in every case of this switch.
                    msg = new CleanHighlightedEntryMessage(this, ResumeId) { IsEntryListing = false };
                    break;

                // A submission form is identified by SubmissionId.
                case FormType.Submission:
                    // The id is passed as it stands, so a null SubmissionId is passed as null.
                    msg = new CleanHighlightedEntryMessage(this, SubmissionId) { IsEntryListing = false };
                    break;

                // An instance form uses MainInstanceId.
                case FormType.Instance:
                    // MainInstanceId is used rather than any other instance id held by this view
                    // model.
                    msg = new CleanHighlightedEntryMessage(this, MainInstanceId) { IsEntryListing = false };
                    break;

                // A draft is identified by FormId.
                case FormType.Draft:
                    // Drafts reuse the form's own id as the entry key.
                    msg = new CleanHighlightedEntryMessage(this, FormId) { IsEntryListing = false };
                    break;

                // A PA task form is identified by the task's numeric Id.
                case FormType.PATask:
                    // PATask must be non-null whenever Type is PATask; otherwise reading PATask.Id
                    // throws before any message is built. The id is converted to a string because
                    // CleanHighlightedEntryMessage is given string ids in the other cases.
                    msg = new CleanHighlightedEntryMessage(this, PATask.Id.ToString()) { IsEntryListing = false };
                    break;

                // Any other form type leaves msg null, so disposing such a form publishes nothing.
                default:
                    break;
            }

            // Publishes only when one of the cases above built a message.
            if (msg != null)
            {
                // Published through the same Messenger this view model subscribes on, while its
                // own subscriptions are still active.
                Messenger.Publish(msg);
            }

            // Ends the message subscriptions, including the SignatureUpdateMessage one held in
            // _token, before the base view model is disposed.
            UnsubscribeMessages();
            // Base disposal runs last, after this class has finished publishing and unsubscribing.
            base.Dispose();
        }

        /// <summary>
        /// Lock target object. Because it is private, no code outside this class can take a lock on
        /// the same instance and interfere with code that synchronizes on it.
        /// </summary>
        private object _pendingUploadWebServiceCountLock = new object();
    }
}
