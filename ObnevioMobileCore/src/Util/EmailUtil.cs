using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obnevio.Mobile.Core.Resources;
using MsgReader.Outlook;

namespace Obnevio.Mobile.Core.Util
{
    /// <summary>
    /// Reads a saved Outlook message with MsgReader and copies its fields once, at construction.
    /// </summary>
    public class EmailUtil
    {
        public string BodyHtml;
        public string BodyText;
        public string Subject;
        public string ToRecipients;
        public string TimeSent;

        public string Sender;
        public string CcRecipients;
        public string BccRecipients;

        public List<string> Attachments;

        /// <summary>
        /// Any read error is swallowed. Fields filled before the error keep their values and the
        /// rest stay null, so callers must allow for nulls. The file is opened read-only and
        /// released after copying.
        /// </summary>
        public EmailUtil(string path)
        {
            try
            {
                using (var message = new Storage.Message(path, FileAccess.Read))
                {
                    BodyText = message.BodyText;
                    Subject = message.Subject;
                    TimeSent = message.SentOn.ToString();
                    ToRecipients = message.GetEmailRecipients(RecipientType.To, false, false);
                    CcRecipients = message.GetEmailRecipients(RecipientType.Cc, false, false);
                    BccRecipients = message.GetEmailRecipients(RecipientType.Bcc, false, false);
                    Sender = message.Sender.Raw;
                    // MsgReader returns the attachment names as one comma-joined string.
                    Attachments = message.GetAttachmentNames().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    BodyHtml = message.BodyHtml;     
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Get the content of email, including all fields that are not empty: From, Sent, To, cc, bcc , Subject, Attachment, and Body.
        /// </summary>
        /// <param name="renderHtml">Render the content string to HTML format</param>
        /// <returns>Formatted string of email content</returns>
        public string GetEmailContent(bool renderHtml = false)
        {
            // Fields appear in a fixed order, each only when it is non-empty. HTML mode wraps the
            // headers in a table, escapes values, and turns newlines into <br> at the end.
            string content = "";
            content += renderHtml ? "<table>" : "";
            content += (!string.IsNullOrEmpty(Sender)) ? FormatEmailFieldNameString(Strings.UI_FROM_TITLE, renderHtml) + FormatEmailFieldValueString(Sender, renderHtml) : "";
            content += (!string.IsNullOrEmpty(TimeSent)) ? FormatEmailFieldNameString(Strings.UI_SENT_TITLE, renderHtml) + FormatEmailFieldValueString(TimeSent, renderHtml) : "";
            content += (!string.IsNullOrEmpty(ToRecipients)) ? FormatEmailFieldNameString(Strings.UI_TO_TITLE, renderHtml) + FormatEmailFieldValueString(ToRecipients, renderHtml) : "";
            content += (!string.IsNullOrEmpty(CcRecipients)) ? FormatEmailFieldNameString(Strings.UI_CC_TITLE, renderHtml) + FormatEmailFieldValueString(CcRecipients, renderHtml) : "";
            content += (!string.IsNullOrEmpty(BccRecipients)) ? FormatEmailFieldNameString(Strings.UI_BCC_TITLE, renderHtml) + FormatEmailFieldValueString(BccRecipients, renderHtml) : "";
            content += (!string.IsNullOrEmpty(Subject)) ? FormatEmailFieldNameString(Strings.UI_SUBJECT_TITLE, renderHtml) + FormatEmailFieldValueString(Subject, renderHtml) : "";
            content += (Attachments?.Count > 0) ? FormatEmailFieldNameString(Strings.UI_ATTACHMENTS_TITLE, renderHtml) : "";
            content += renderHtml ? "<td style=\"vertical-align:top\">" : "";
            Attachments?.ForEach(attachment => content += (renderHtml ? attachment.EscapeXml() : attachment) + "\n");
            content += renderHtml ? "</td> </tr>" : "";
            content += renderHtml ? "</table>":"";
            content += (Attachments?.Count > 0) ? "\n" : "";
            content += renderHtml ? BodyText.EscapeXml() : BodyText;

            if (renderHtml)
            {
                // This runs last, so the attachment separators and the body's line breaks both
                // become <br>.
                content = content.Replace("\n", "<br>");
            }
            return content;
        }

        /// <summary>
        /// Append ':' at the end of a string and anppend '<b>' as prefix and suffix if in HTML format.
        /// </summary>
        /// <param name="str">String</param>
        /// <param name="renderHtml">Render the content string to HTML format</param>
        /// <returns>Formatted string with X: format</returns>
        public string FormatEmailFieldNameString(string str, bool renderHtml = false)
        {
            // For example, "From" becomes "From: ", or in HTML mode "<tr> <td style=...> <b>From:
            // </b> </td>".
            str += ": ";
            if (renderHtml)
            {
                str = str.Insert(0, "<tr> <td style=\"vertical-align:top\"> <b>");
                str += "</b> </td>";
            }
            return str;
        }

        /// <summary>
        /// If the string is in html format, prepend table data prefix and suffix
        /// </summary>
        /// <param name="str">String</param>
        /// <param name="renderHtml">Render the content string to HTML format</param>
        /// <returns>Formatted string with data</returns>
        public string FormatEmailFieldValueString(string str, bool renderHtml = false)
        {
            // Plain mode ends each value with a blank line, for example "a" becomes "a\n\n".
            if (renderHtml)
            {
                str = str.Replace("<", "&lt;");
                str = str.Replace(">", "&gt;");
                str = str.Insert(0, "<td>");
                str += "</td> </tr>";
            }
            else
            {
                str += "\n\n";
            }
            return str;
        }
    }
}
