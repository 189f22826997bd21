/*
 * Answers permission questions by splitting a permission string on a fixed set of separators and
 * looking for an exact, case-insensitive token. Every Can* method is the same check with a
 * different right name, so adding a right means adding one more one-line method.
 */
using System;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Reads an entry's permission string as the repository sends it with a folder listing: the
    /// names of the rights the user holds on the entry, separated by commas, semicolons, pipes or
    /// white space. Each Can* method tells whether the named right is in the string (the names are
    /// compared without case).
    /// </summary>
    public static class PermissionStringParser
    {
        /// <summary>
        /// Space, tab and line breaks are separators too, so "ReadEntry BrowseFolder" and
        /// "ReadEntry,BrowseFolder" both yield the same two tokens.
        /// </summary>
        private static readonly char[] Separators = { ',', ';', '|', ' ', '\t', '\r', '\n' };

        private static bool Has(string permissions, string right)
        {
            // Null, empty or blank strings grant nothing, so every Can* method returns false for
            // them.
            if (string.IsNullOrWhiteSpace(permissions))
            {
                return false;
            }
            // Whole tokens are compared, not substrings: for "ReadEntrySecurity" CanReadEntry is
            // false while CanReadEntrySecurity is true, and "readentry" still matches ReadEntry.
            // RemoveEmptyEntries drops the blanks that doubled separators leave, and Trim removes
            // any white space the separators do not cover.
            return permissions.Split(Separators, StringSplitOptions.RemoveEmptyEntries)
                .Any(p => string.Equals(p.Trim(), right, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Each right name must be spelled as it appears in the permission string, apart from case.
        /// </summary>
        public static bool CanBrowseFolder(string permissions) => Has(permissions, "BrowseFolder");

        public static bool CanReadEntry(string permissions) => Has(permissions, "ReadEntry");

        public static bool CanModifyContents(string permissions) => Has(permissions, "ModifyContents");

        public static bool CanAppendData(string permissions) => Has(permissions, "AppendData");

        public static bool CanDeleteEntry(string permissions) => Has(permissions, "DeleteEntry");

        public static bool CanRenameEntry(string permissions) => Has(permissions, "RenameEntry");

        public static bool CanDeletePages(string permissions) => Has(permissions, "DeletePages");

        public static bool CanSeeAnnotations(string permissions) => Has(permissions, "SeeAnnotations");

        public static bool CanAnnotate(string permissions) => Has(permissions, "Annotate");

        public static bool CanSeeThroughRedaction(string permissions) => Has(permissions, "SeeThroughRedaction");

        public static bool CanWriteMetadata(string permissions) => Has(permissions, "WriteMetadata");

        public static bool CanCreateDocument(string permissions) => Has(permissions, "CreateDocument");

        public static bool CanCreateFolder(string permissions) => Has(permissions, "CreateFolder");

        public static bool CanReadEntrySecurity(string permissions) => Has(permissions, "ReadEntrySecurity");

        public static bool CanWriteEntrySecurity(string permissions) => Has(permissions, "WriteEntrySecurity");

        public static bool CanChangeEntryOwner(string permissions) => Has(permissions, "ChangeEntryOwner");

        public static bool CanSeeLastReviewDate(string permissions) => Has(permissions, "SeeLastReviewDate");

        public static bool CanFreezeOrUnfreeze(string permissions) => Has(permissions, "FreezeOrUnfreeze");

        public static bool CanSetEventTime(string permissions) => Has(permissions, "SetEventTime");

        public static bool CanCloseOrReopenFolder(string permissions) => Has(permissions, "CloseOrReopenFolder");
    }
}
