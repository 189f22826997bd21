/*
 * Turns one stored form value into display text and a list of labelled commands, choosing the
 * formatting by the field type passed to the constructor. File values are JSON attachment lists
 * that become a comma-joined name list plus one open command per file. Signature values become a
 * single command that shows the signature image in a dialog. Checkbox values are JSON with checked
 * items and an optional "other" text, joined into one line. Any other type is shown as the raw
 * value. Opening an attachment downloads it through the file cache behind a progress dialog and
 * hands the local file to the document opener.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.ViewModel.Forms
{
    public class SummaryValueViewModel : BaseViewModel
    {
        public string Name { get; }
        public string PlainText { get; set; }

        /// <summary>
        /// Each tuple pairs a button label with the command it runs; views can use HasCommands to
        /// decide whether to show the button area.
        /// </summary>
        public ObservableCollection<Tuple<string, ICommand>> Commands { get; set; } = new ObservableCollection<Tuple<string, ICommand>>();

        public bool HasCommands => Commands != null && Commands.Count > 0;

        public SummaryValueViewModel(string name, string type, string value)
        {
            Name = name;
            // The type match is case-sensitive, so "File" and "signature" must arrive in exactly
            // this casing; any other type, including "Checkbox", goes to FormatPlainText.
            switch (type)
            {
                case "File":
                    FormatFile(value);
                    break;
                case "signature":
                    FormatSignature(value);
                    break;
                default:
                    FormatPlainText(type, value);
                    break;
            }
        }

        private void FormatFile(string value)
        {
            // The value is expected to be a JSON array of attachments; if it deserializes to null,
            // PlainText stays null and no commands are added.
            List<AttachmentEntry> files = JsonConvert.DeserializeObject<List<AttachmentEntry>>(value);
            if (files != null)
            {
                // Names are joined with a bare comma, e.g. files "a.pdf" and "b.png" give
                // "a.pdf,b.png".
                PlainText = string.Join(",", files.Select(file => file.Name));
                foreach (var file in files)
                {
                    // Each file gets its own command labelled with its name; the lambda captures
                    // the per-iteration loop variable, so every command opens its own file's Id.
                    Commands.Add(
                        new Tuple<string, ICommand>(
                            file.Name,
                            new MvxCommand(
                                () =>
                                {
                                    OpenAttachment(file.Id);
                                }
                            )
                        )
                    );
                }
            }
        }

        private void FormatSignature(string value)
        {
            // An empty signature shows as empty text with no command; a non-empty one leaves
            // PlainText null and shows only the signed button.
            if (String.IsNullOrEmpty(value))
            {
                PlainText = "";
                return;
            }

            Commands.Add(
                new Tuple<string, ICommand>(
                    Strings.UI_SIGNATURE_SIGNED,
                    new MvxCommand(
                        () =>
                        {
                            OpenSignature(value);
                        }
                    )
                )
            );
        }

        private void FormatPlainText(string type, string value)
        {
            if (type == "Checkbox")
            {
                // Checkbox values are JSON holding the checked items and an Other text; the
                // checked list is copied so the Other entry can be appended without changing the
                // deserialized object.
                CheckboxValue checkBoxValue = JsonConvert.DeserializeObject<CheckboxValue>(value);
                List<string> selectedValues = new List<string>(checkBoxValue.Checked);
                // Other has three cases: null adds nothing, an empty string adds the blank-other
                // label, and any other text is added as is; e.g. checked ["A","B"] with Other ""
                // gives "A,B," followed by the blank-other label.
                if (checkBoxValue.Other != null)
                {
                    if (checkBoxValue.Other == "")
                    {
                        selectedValues.Add(Strings.UI_OTHER_BLANK);
                    }
                    else
                    {
                        selectedValues.Add(checkBoxValue.Other);
                    }
                }
                PlainText = String.Join(",", selectedValues);
            }
            else
            {
                PlainText = value;
            }
        }

        public void OpenAttachment(int id)
        {
            // The progress dialog token is kept so both the success and the failure callback can
            // close the same dialog.
            string dialogToken = ShowProgressDialog(String.Empty, String.Empty, null, false);

            DownloadAttachmentWS request = new DownloadAttachmentWS
            {
                AttachmentId = id,
                RequestAction = "DownLoad"
            };

            // The file is requested into the temporary cache, keyed by the request's service path,
            // with the download request attached as its HTTP request.
            Mvx.IoCProvider.Resolve<IFileCacheManager>().RequestFile(new FileCacheRequest(-1, FileCacheType.Temp, request.ServiceRelativePath)
            {
                HttpRequest = request
            }, result =>
            {
                CloseDialog(dialogToken);
                // The extension is taken from the cached file's path without its dot, e.g. a path
                // ending in "report.pdf" gives filename "report.pdf" and extension "pdf", which
                // selects the MIME type.
                string filename = System.IO.Path.GetFileName(result.Path);
                string extension = System.IO.Path.GetExtension(filename).TrimStart(new char[] { '.' });
                string mimeType = MimeTypeUtil.GetMimeType(extension);
                Mvx.IoCProvider.Resolve<IOpenEdocTask>().OpenByDetail(mimeType, extension, result.Path, filename, false, null, false, null);
            }, _ =>
            {
                CloseDialog(dialogToken);
            }, null, true);
        }

        public void OpenSignature(string content)
        {
            string rawContent = content;
            // Everything after the first comma is passed as Base64Content, e.g. "prefix,payload"
            // gives "payload"; with no comma Base64Content is null. WebContent always gets the
            // full unsplit string.
            int pos = content.IndexOf(",");
            if (pos >= 0)
            {
                content = content.Substring(pos + 1);
            }
            // The dialog title is this value's field name, and it is shown without a cancel
            // button.
            DialogViewPresenter.ShowDialog<BaseDialogResult>(new ImageDialogViewModel()
            {
                Title = Name,
                WebContent = rawContent,
                Base64Content = pos >= 0 ? content : null,
                ShowCancel = false
            }, null);
        }
    }
}
