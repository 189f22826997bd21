/*
 * Builds the subject and body of an email that shares the entries selected in a clipboard source,
 * as HTML or plain text. GetSubject and GetBody both read the source's SelectedEntries and return
 * an empty string when there are none. GetBody writes an intro message, then one link block per
 * entry through AppendLinks, then an optional block of app store links. Each link block gets its
 * URLs from the LinkParameters extension methods in LinkBuilder. Every setting is read fresh from
 * the IUserSettingsManager resolved through the MvvmCross IoC provider, so nothing is cached
 * between calls.
 */
namespace Obnevio.Mobile.Core.Model.Services
{
    using BusinessLayer;
    using BusinessLayer.Contracts;
    using BusinessLayer.Listing.Entry;
    using BusinessLayer.Managers.Interfaces;
    using MvvmCross;
    using Resources;
    using System.Linq;
    using System.Text;
    using ViewModel.Listing;

    public static class EmailService
    {
        /// <summary>
        /// Written last in the store-link block of GetBody, after the store URLs taken from user
        /// settings.
        /// </summary>
        public const string WindowsStoreUrl = "https://www.microsoft.com/store/apps/9NBLGGH2SQ2M";

        public static string GetSubject<TEntryListing>(IBaseEntryClipboardSource<TEntryListing, Entry, EntryEntity> source) where TEntryListing : BaseEntryListing<Entry, EntryEntity>
        {
            var selectedEntries = source.SelectedEntries;

            if (selectedEntries == null || selectedEntries.Count == 0)
            {
                return string.Empty;
            }

            // With exactly one entry, this entry decides between document and folder wording. With
            // several entries, the multi-entry formatter still receives only this first entry's
            // name as its argument.
            var entry = selectedEntries.First();

            return string.Format(selectedEntries.Count == 1 ?
                entry.Entity.IsDocument ? Strings.UI_EMAIL_LINK_SUBJECT_DOCUMENT_FORMATTER : Strings.UI_EMAIL_LINK_SUBJECT_FOLDER_FORMATTER :
                Strings.UI_EMAIL_LINK_SUBJECT_ENTRIES_FORMATTER, entry.Entity.Name);
        }

        public static string GetBody<TEntryListing>(IBaseEntryClipboardSource<TEntryListing, Entry, EntryEntity> source, int pageNumber = -1, bool shouldIncludeWALink = true, bool useHtml = true)
            where TEntryListing : BaseEntryListing<Entry, EntryEntity>
        {
            var selectedEntries = source.SelectedEntries;

            if (selectedEntries == null || selectedEntries.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();

            // A null or empty DefaultMessage falls back to a built-in message, chosen the same way
            // as the subject: document or folder for one entry, and the entries message for
            // several.
            if (string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IUserSettingsManager>().DefaultMessage))
            {
                var HTMLLineBreak = selectedEntries.Count == 1 ? selectedEntries.First().Entity.IsDocument ? Strings.UI_EMAIL_LINK_DEFAULT_MESSAGE_DOCUMENT : Strings.UI_EMAIL_LINK_DEFAULT_MESSAGE_FOLDER : Strings.UI_EMAIL_LINK_DEFAULT_MESSAGE_ENTRIES;
                if (useHtml)
                {
                    sb.Append("<p>" + HTMLLineBreak + "</p>");
                }
                else
                {
                    sb.AppendLine(HTMLLineBreak);
                }
            }
            else
            {
                if (useHtml)
                {
                    sb.Append("<p>" + Mvx.IoCProvider.Resolve<IUserSettingsManager>().DefaultMessage + "</p>");
                }
                else
                {
                    sb.AppendLine(Mvx.IoCProvider.Resolve<IUserSettingsManager>().DefaultMessage);
                }
            }

            // Only a single selection carries the caller's pageNumber. With several entries, each
            // LinkParameters keeps its default page of zero, and LinkBuilder leaves that out of
            // the link, as it does the -1 default.
            if (selectedEntries.Count == 1)
            {
                var entry = selectedEntries.First();
                var param = LinkParameters.GetInstance(entry);
                param.PageNumber = pageNumber;
                AppendLinks(sb, entry.Entity.Name, param, shouldIncludeWALink, useHtml);
            }
            else
            {
                foreach (var entry in selectedEntries)
                {
                    var ep = LinkParameters.GetInstance(entry);
                    AppendLinks(sb, entry.Entity.Name, ep, shouldIncludeWALink, useHtml);
                }
            }

            // In HTML, the header and URLs share one paragraph split by br tags, and the line
            // endings from AppendLine only shape the source. In plain text, those line endings are
            // the separators, leaving a blank line before each URL.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AppendLink)
            {
                if (useHtml)
                {
                    sb.Append("<p>");
                }
                sb.AppendLine(Strings.UI_APPEND_LINK_HEADER);
                if (useHtml)
                {
                    sb.Append("<br>");
                }
                else
                {
                    sb.AppendLine();
                }
                sb.AppendLine(useHtml ? MakeLink(Mvx.IoCProvider.Resolve<IUserSettingsManager>().AppStoreURL) : Mvx.IoCProvider.Resolve<IUserSettingsManager>().AppStoreURL);
                // The Google Play URL is skipped when blank, while the settings store URL and the
                // fixed store constant are always written.
                if (!string.IsNullOrWhiteSpace(Mvx.IoCProvider.Resolve<IUserSettingsManager>().GooglePlayStoreURL))
                {
                    if (useHtml)
                    {
                        sb.Append("<br>");
                    }
                    else
                    {
                        sb.AppendLine();
                    }
                    sb.AppendLine(useHtml ? MakeLink(Mvx.IoCProvider.Resolve<IUserSettingsManager>().GooglePlayStoreURL) : Mvx.IoCProvider.Resolve<IUserSettingsManager>().GooglePlayStoreURL);
                }
                if (useHtml)
                {
                    sb.Append("<br>");
                }
                else
                {
                    sb.AppendLine();
                }
                sb.AppendLine(useHtml ? MakeLink(WindowsStoreUrl) : WindowsStoreUrl);
                if (useHtml)
                {
                    sb.Append("</p>");
                }
            }
            return sb.ToString();
        }

        private static string MakeLink(string url)
        {
            return $"<a href=\"{url}\">{url}</a>";
        }

        private static void AppendLinks(StringBuilder sb, string name, LinkParameters linkParameters, bool includeWaLink, bool useHtml = true)
        {
            // Only the mobile link is written in demo mode, when the caller drops the web access
            // link, or when WABaseURL is not an absolute well-formed URI. The last check matters
            // because GetWebAccessLink builds a Uri from WABaseURL and would throw on a bad value.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsDemoMode ||
                !includeWaLink ||
                !System.Uri.IsWellFormedUriString(Mvx.IoCProvider.Resolve<IUserSettingsManager>().WABaseURL, System.UriKind.Absolute))
            {
                if (useHtml)
                {
                    sb.Append($"<p>{name}:</p><ul><li>Obnevio Mobile: <a href=\"{linkParameters.GetMobileLink()}\">{linkParameters.GetMobileLink()}</a></li></ul>");
                }
                else
                {
                    // Plain-text block: the entry name, then each link indented by a tab, with
                    // blank lines around it so consecutive entries stay apart.
                    sb.AppendLine($"\n{name}:\n\n\tObnevio Mobile: {linkParameters.GetMobileLink()}\n\n");
                }
            }
            else
            {
                if (useHtml)
                {
                    sb.Append($"<p>{name}:</p><ul><li>Web Access: <a href=\"{linkParameters.GetWebAccessLink()}\">{linkParameters.GetWebAccessLink()}</a></li><br /><br /><li>Obnevio Mobile: <a href=\"{linkParameters.GetMobileLink()}\">{linkParameters.GetMobileLink()}</a></li></ul>");
                }
                else
                {
                    sb.AppendLine($"\n{name}:\n\n\tWeb Access: {linkParameters.GetWebAccessLink()}\n\n\tObnevio Mobile: {linkParameters.GetMobileLink()}\n\n");
                }
            }
        }
    }
}
