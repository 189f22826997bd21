namespace Obnevio.Mobile.Core.Resources {
    using System;
    
    
    internal partial class Strings {
        
        /// <summary>
        ///   Looks up a localized string similar to Relationship.
        /// </summary>
        internal static string UI_RELATIONSHIP {
            get {
                return ResourceManager.GetString("UI_RELATIONSHIP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Release back to team {0}.
        /// </summary>
        internal static string UI_RELEASE_BACK_TO_TEAM_FORMATTER {
            get {
                return ResourceManager.GetString("UI_RELEASE_BACK_TO_TEAM_FORMATTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Release back to users.
        /// </summary>
        internal static string UI_RELEASE_BACK_TO_USERS {
            get {
                return ResourceManager.GetString("UI_RELEASE_BACK_TO_USERS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remember Me.
        /// </summary>
        internal static string UI_REMEMBER_ME {
            get {
                return ResourceManager.GetString("UI_REMEMBER_ME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remember my credentials.
        /// </summary>
        internal static string UI_REMEMBER_MY_CREDENTIALS {
            get {
                return ResourceManager.GetString("UI_REMEMBER_MY_CREDENTIALS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove.
        /// </summary>
        internal static string UI_REMOVE {
            get {
                return ResourceManager.GetString("UI_REMOVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove due date.
        /// </summary>
        internal static string UI_REMOVE_DUE_DATE {
            get {
                return ResourceManager.GetString("UI_REMOVE_DUE_DATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove from library.
        /// </summary>
        internal static string UI_REMOVE_FROM_LIBRARY {
            get {
                return ResourceManager.GetString("UI_REMOVE_FROM_LIBRARY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove from Offline.
        /// </summary>
        internal static string UI_REMOVE_FROM_OFFLINE {
            get {
                return ResourceManager.GetString("UI_REMOVE_FROM_OFFLINE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove library.
        /// </summary>
        internal static string UI_REMOVE_LIBRARY {
            get {
                return ResourceManager.GetString("UI_REMOVE_LIBRARY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove my previous signature.
        /// </summary>
        internal static string UI_REMOVE_MY_PREVIOUS_SIGNATURE {
            get {
                return ResourceManager.GetString("UI_REMOVE_MY_PREVIOUS_SIGNATURE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove star.
        /// </summary>
        internal static string UI_REMOVE_STAR {
            get {
                return ResourceManager.GetString("UI_REMOVE_STAR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rename.
        /// </summary>
        internal static string UI_RENAME {
            get {
                return ResourceManager.GetString("UI_RENAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rename library.
        /// </summary>
        internal static string UI_RENAME_LIBRARY {
            get {
                return ResourceManager.GetString("UI_RENAME_LIBRARY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rename your library.
        /// </summary>
        internal static string UI_RENAME_LIBRARY_HINT {
            get {
                return ResourceManager.GetString("UI_RENAME_LIBRARY_HINT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rename permission required.
        /// </summary>
        internal static string UI_RENAME_PERMISSION_REQUIRED {
            get {
                return ResourceManager.GetString("UI_RENAME_PERMISSION_REQUIRED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Renew.
        /// </summary>
        internal static string UI_RENEW {
            get {
                return ResourceManager.GetString("UI_RENEW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reorder.
        /// </summary>
        internal static string UI_REORDER {
            get {
                return ResourceManager.GetString("UI_REORDER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Replace existing search.
        /// </summary>
        internal static string UI_REPLACE_EXISTING_SEARCH {
            get {
                return ResourceManager.GetString("UI_REPLACE_EXISTING_SEARCH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Repo.
        /// </summary>
        internal static string UI_REPO {
            get {
                return ResourceManager.GetString("UI_REPO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Repo and Forms.
        /// </summary>
        internal static string UI_REPO_AND_FORMS {
            get {
                return ResourceManager.GetString("UI_REPO_AND_FORMS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to REPO.
        /// </summary>
        internal static string UI_REPO_UPPERCASE {
            get {
                return ResourceManager.GetString("UI_REPO_UPPERCASE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Repository.
        /// </summary>
        internal static string UI_REPOSITORY {
            get {
                return ResourceManager.GetString("UI_REPOSITORY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Repository list.
        /// </summary>
        internal static string UI_REPOSITORY_LIST {
            get {
                return ResourceManager.GetString("UI_REPOSITORY_LIST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Repository login.
        /// </summary>
        internal static string UI_REPOSITORY_LOGIN {
            get {
                return ResourceManager.GetString("UI_REPOSITORY_LOGIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resize image.
        /// </summary>
        internal static string UI_RESIZE_IMAGE {
            get {
                return ResourceManager.GetString("UI_RESIZE_IMAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dimensions ({0} x {1}).
        /// </summary>
        internal static string UI_RESIZE_IMAGE_MESSAGE_FORMATTER {
            get {
                return ResourceManager.GetString("UI_RESIZE_IMAGE_MESSAGE_FORMATTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resolution.
        /// </summary>
        internal static string UI_RESOLUTION {
            get {
                return ResourceManager.GetString("UI_RESOLUTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restore.
        /// </summary>
        internal static string UI_RESTORE {
            get {
                return ResourceManager.GetString("UI_RESTORE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restore entry.
        /// </summary>
        internal static string UI_RESTORE_ENTRY_TITLE {
            get {
                return ResourceManager.GetString("UI_RESTORE_ENTRY_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restore to original location.
        /// </summary>
        internal static string UI_RESTORE_ORIGINAL_LOCATION_TITLE {
            get {
                return ResourceManager.GetString("UI_RESTORE_ORIGINAL_LOCATION_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restriction.
        /// </summary>
        internal static string UI_RESTRICTION {
            get {
                return ResourceManager.GetString("UI_RESTRICTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to result.
        /// </summary>
        internal static string UI_RESULT_SINGLE {
            get {
                return ResourceManager.GetString("UI_RESULT_SINGLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} results.
        /// </summary>
        internal static string UI_RESULTS_FORMATTER {
            get {
                return ResourceManager.GetString("UI_RESULTS_FORMATTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reverse relation.
        /// </summary>
        internal static string UI_REVERSE_RELATION {
            get {
                return ResourceManager.GetString("UI_REVERSE_RELATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Revert.
        /// </summary>
        internal static string UI_REVERT {
            get {
                return ResourceManager.GetString("UI_REVERT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Right.
        /// </summary>
        internal static string UI_RIGHT {
            get {
                return ResourceManager.GetString("UI_RIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Road.
        /// </summary>
        internal static string UI_ROAD {
            get {
                return ResourceManager.GetString("UI_ROAD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rotate.
        /// </summary>
        internal static string UI_ROTATE {
            get {
                return ResourceManager.GetString("UI_ROTATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rotated.
        /// </summary>
        internal static string UI_ROTATED {
            get {
                return ResourceManager.GetString("UI_ROTATED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Run saved search.
        /// </summary>
        internal static string UI_RUN_SAVED_SEARCH {
            get {
                return ResourceManager.GetString("UI_RUN_SAVED_SEARCH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Satellite.
        /// </summary>
        internal static string UI_SATELLITE {
            get {
                return ResourceManager.GetString("UI_SATELLITE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        internal static string UI_SAVE {
            get {
                return ResourceManager.GetString("UI_SAVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save as new search.
        /// </summary>
        internal static string UI_SAVE_AS_NEW_SEARCH {
            get {
                return ResourceManager.GetString("UI_SAVE_AS_NEW_SEARCH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save Offline.
        /// </summary>
        internal static string UI_SAVE_OFFLINE {
            get {
                return ResourceManager.GetString("UI_SAVE_OFFLINE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save PDF.
        /// </summary>
        internal static string UI_SAVE_PDF {
            get {
                return ResourceManager.GetString("UI_SAVE_PDF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save search.
        /// </summary>
        internal static string UI_SAVE_SEARCH {
            get {
                return ResourceManager.GetString("UI_SAVE_SEARCH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save to the external storage feature switch is enabled. Click to open Mobile for iOS Setting in the Settings app and configure the feature switch.
        ///
        ///Once in the app&apos;s settings, tap the &apos;Share and Print&apos; -&gt; &apos;Save to External Storage&apos; switch.
        ///
        ///Once enabled, delete and reinstall Mobile for iOS and allow Files to allow users to share documents with other applications..
        /// </summary>
        internal static string UI_SAVE_TO_EXTERNAL_PROMPT {
            get {
                return ResourceManager.GetString("UI_SAVE_TO_EXTERNAL_PROMPT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save to External Storage.
        /// </summary>
        internal static string UI_SAVE_TO_EXTERNAL_SETTING {
            get {
                return ResourceManager.GetString("UI_SAVE_TO_EXTERNAL_SETTING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save to Gallery.
        /// </summary>
        internal static string UI_SAVE_TO_GALLERY {
            get {
                return ResourceManager.GetString("UI_SAVE_TO_GALLERY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Note: this option saves to the main Gallery, or Camera Roll on iOS. The saved document revision could also be considered a microfilm version of the document since it is no longer valid EDoc but just a representation of the document from the repository when it is shared. The document properties and structure, such as document metadata, audit history, relationships, and pages would be lost.
        ///
        ///
        ///To keep all metadata and other properties, you might want to use the &apos;Save To External Storage&apos; option in Setting if it is enabled. &apos;Save PDF&apos; will retain full EDoc metadata, structure, and relationships..
        /// </summary>
        internal static string UI_SAVE_TO_GALLERY_NOTE {
            get {
                return ResourceManager.GetString("UI_SAVE_TO_GALLERY_NOTE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save to repository.
        /// </summary>
        internal static string UI_SAVE_TO_REPOSITORY {
            get {
                return ResourceManager.GetString("UI_SAVE_TO_REPOSITORY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Saved search link.
        /// </summary>
        internal static string UI_SAVED_SEARCH_LINK {
            get {
                return ResourceManager.GetString("UI_SAVED_SEARCH_LINK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Saved search.
        /// </summary>
        internal static string UI_SAVED_SEARCH_TITLE {
            get {
                return ResourceManager.GetString("UI_SAVED_SEARCH_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scan.
        /// </summary>
        internal static string UI_SCAN {
            get {
                return ResourceManager.GetString("UI_SCAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scan both sides.
        /// </summary>
        internal static string UI_SCAN_BOTH_SIDES {
            get {
                return ResourceManager.GetString("UI_SCAN_BOTH_SIDES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto-cropping.
        /// </summary>
        internal static string UI_SCANNER_AUTO_CROPPING {
            get {
                return ResourceManager.GetString("UI_SCANNER_AUTO_CROPPING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto-cropping: Not Available when using image from Gallery.
        /// </summary>
        internal static string UI_SCANNER_AUTO_CROPPING_DISABLED {
            get {
                return ResourceManager.GetString("UI_SCANNER_AUTO_CROPPING_DISABLED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto-cropping: Multiple items in picture.
        /// </summary>
        internal static string UI_SCANNER_AUTO_CROPPING_MULTIPLE {
            get {
                return ResourceManager.GetString("UI_SCANNER_AUTO_CROPPING_MULTIPLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto-cropping: Single item in picture.
        /// </summary>
        internal static string UI_SCANNER_AUTO_CROPPING_SINGLE {
            get {
                return ResourceManager.GetString("UI_SCANNER_AUTO_CROPPING_SINGLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Source.
        /// </summary>
        internal static string UI_SCANNER_SOURCE {
            get {
                return ResourceManager.GetString("UI_SCANNER_SOURCE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SD Card.
        /// </summary>
        internal static string UI_SD_CARD {
            get {
                return ResourceManager.GetString("UI_SD_CARD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search.
        /// </summary>
        internal static string UI_SEARCH {
            get {
                return ResourceManager.GetString("UI_SEARCH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Annotation text.
        /// </summary>
        internal static string UI_SEARCH_ANNOTATION {
            get {
                return ResourceManager.GetString("UI_SEARCH_ANNOTATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search current folder.
        /// </summary>
        internal static string UI_SEARCH_CURRENT_FOLDER {
            get {
                return ResourceManager.GetString("UI_SEARCH_CURRENT_FOLDER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to What is a team?.
        /// </summary>
        internal static string UI_SEARCH_DESCRIPTION {
            get {
                return ResourceManager.GetString("UI_SEARCH_DESCRIPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search field.
        /// </summary>
        internal static string UI_SEARCH_FIELD {
            get {
                return ResourceManager.GetString("UI_SEARCH_FIELD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search for teams.
        /// </summary>
        internal static string UI_SEARCH_FOR_TEAMS {
            get {
                return ResourceManager.GetString("UI_SEARCH_FOR_TEAMS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Repository path in which to search. For example: /ServerFolder/RequestedFolder.
        /// </summary>
        internal static string UI_SEARCH_LOCATION_HINT {
            get {
                return ResourceManager.GetString("UI_SEARCH_LOCATION_HINT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search name.
        /// </summary>
        internal static string UI_SEARCH_NAME {
            get {
                return ResourceManager.GetString("UI_SEARCH_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Date after.
        /// </summary>
        internal static string UI_SEARCH_OPTION_DATE_AFTER {
            get {
                return ResourceManager.GetString("UI_SEARCH_OPTION_DATE_AFTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Date before.
        /// </summary>
        internal static string UI_SEARCH_OPTION_DATE_BEFORE {
            get {
                return ResourceManager.GetString("UI_SEARCH_OPTION_DATE_BEFORE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Date between.
        /// </summary>
        internal static string UI_SEARCH_OPTION_DATE_BETWEEN {
            get {
                return ResourceManager.GetString("UI_SEARCH_OPTION_DATE_BETWEEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Date within next.
        /// </summary>
        internal static string UI_SEARCH_OPTION_DATE_COMING {
            get {
                return ResourceManager.GetString("UI_SEARCH_OPTION_DATE_COMING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        internal static string UI_SEARCH_OPTION_DATE_NONE {
            get {
                return ResourceManager.GetString("UI_SEARCH_OPTION_DATE_NONE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Date on.
        /// </summary>
        internal static string UI_SEARCH_OPTION_DATE_ON {
            get {
                return ResourceManager.GetString("UI_SEARCH_OPTION_DATE_ON", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Date within past.
        /// </summary>
        internal static string UI_SEARCH_OPTION_DATE_PAST {
            get {
                return ResourceManager.GetString("UI_SEARCH_OPTION_DATE_PAST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to days.
        /// </summary>
        internal static string UI_SEARCH_OPTION_DATE_UNIT_DAYS {
            get {
                return ResourceManager.GetString("UI_SEARCH_OPTION_DATE_UNIT_DAYS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to months.
        /// </summary>
        internal static string UI_SEARCH_OPTION_DATE_UNIT_MONTHS {
            get {
                return ResourceManager.GetString("UI_SEARCH_OPTION_DATE_UNIT_MONTHS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to weeks.
        /// </summary>
        internal static string UI_SEARCH_OPTION_DATE_UNIT_WEEKS {
            get {
                return ResourceManager.GetString("UI_SEARCH_OPTION_DATE_UNIT_WEEKS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to years.
        /// </summary>
        internal static string UI_SEARCH_OPTION_DATE_UNIT_YEARS {
            get {
                return ResourceManager.GetString("UI_SEARCH_OPTION_DATE_UNIT_YEARS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Link name.
        /// </summary>
        internal static string UI_SEARCH_OPTION_LINK {
            get {
                return ResourceManager.GetString("UI_SEARCH_OPTION_LINK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number between.
        /// </summary>
        internal static string UI_SEARCH_OPTION_NUMBER_BETWEEN {
            get {
                return ResourceManager.GetString("UI_SEARCH_OPTION_NUMBER_BETWEEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number exactly.
        /// </summary>
        internal static string UI_SEARCH_OPTION_NUMBER_EXACTLY {
            get {
                return ResourceManager.GetString("UI_SEARCH_OPTION_NUMBER_EXACTLY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number less than.
        /// </summary>
        internal static string UI_SEARCH_OPTION_NUMBER_LESSTHAN {
            get {
                return ResourceManager.GetString("UI_SEARCH_OPTION_NUMBER_LESSTHAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number more than.
        /// </summary>
        internal static string UI_SEARCH_OPTION_NUMBER_MORETHAN {
            get {
                return ResourceManager.GetString("UI_SEARCH_OPTION_NUMBER_MORETHAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Option.
        /// </summary>
        internal static string UI_SEARCH_OPTION_TITLE {
            get {
                return ResourceManager.GetString("UI_SEARCH_OPTION_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search...
        /// </summary>
        internal static string UI_SEARCH_PLACEHOLDER {
            get {
                return ResourceManager.GetString("UI_SEARCH_PLACEHOLDER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search Template.
        /// </summary>
        internal static string UI_SEARCH_TEMPLATE {
            get {
                return ResourceManager.GetString("UI_SEARCH_TEMPLATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search text.
        /// </summary>
        internal static string UI_SEARCH_TEXT {
            get {
                return ResourceManager.GetString("UI_SEARCH_TEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Repository path or Saved Search name. For example: //Path/SearchName.
        /// </summary>
        internal static string UI_SEARCHBAR_HINT {
            get {
                return ResourceManager.GetString("UI_SEARCHBAR_HINT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Secure share.
        /// </summary>
        internal static string UI_SECURE_SHARE {
            get {
                return ResourceManager.GetString("UI_SECURE_SHARE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Link Audit.
        /// </summary>
        internal static string UI_SECURE_SHARE_AUDIT_TITLE {
            get {
                return ResourceManager.GetString("UI_SECURE_SHARE_AUDIT_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Secure Share link created.
        /// </summary>
        internal static string UI_SECURE_SHARE_DEFAULT_MSG {
            get {
                return ResourceManager.GetString("UI_SECURE_SHARE_DEFAULT_MSG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove file message.
        /// </summary>
        internal static string UI_SECURE_SHARE_REMOVE_FILE_MSG {
            get {
                return ResourceManager.GetString("UI_SECURE_SHARE_REMOVE_FILE_MSG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove secure link.
        /// </summary>
        internal static string UI_SECURE_SHARE_REMOVE_FILE_TITLE {
            get {
                return ResourceManager.GetString("UI_SECURE_SHARE_REMOVE_FILE_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Secure Share link successfully shared.
        /// </summary>
        internal static string UI_SECURE_SHARE_SUCCESS {
            get {
                return ResourceManager.GetString("UI_SECURE_SHARE_SUCCESS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to See audit details.
        /// </summary>
        internal static string UI_SEE_DETAILS {
            get {
                return ResourceManager.GetString("UI_SEE_DETAILS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select.
        /// </summary>
        internal static string UI_SELECT {
            get {
                return ResourceManager.GetString("UI_SELECT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select a team.
        /// </summary>
        internal static string UI_SELECT_A_TEAM {
            get {
                return ResourceManager.GetString("UI_SELECT_A_TEAM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select certificate.
        /// </summary>
        internal static string UI_SELECT_CERTIFICATE {
            get {
                return ResourceManager.GetString("UI_SELECT_CERTIFICATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select group to access watermark attached to the repository.
        /// </summary>
        internal static string UI_SELECT_GROUP_WATERMARK {
            get {
                return ResourceManager.GetString("UI_SELECT_GROUP_WATERMARK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter your cloud ID URL or server URL.
        /// </summary>
        internal static string UI_SELECT_SERVER_INSTRUCTION {
            get {
                return ResourceManager.GetString("UI_SELECT_SERVER_INSTRUCTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter your old URL, new ID, or cloud ID URL.
        /// </summary>
        internal static string UI_SELECT_SERVER_REPOSITORY_INSTRUCTION {
            get {
                return ResourceManager.GetString("UI_SELECT_SERVER_REPOSITORY_INSTRUCTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select template.
        /// </summary>
        internal static string UI_SELECT_TEMPLATE {
            get {
                return ResourceManager.GetString("UI_SELECT_TEMPLATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select a repository to log in.
        /// </summary>
        internal static string UI_SELECT_TO_LOG_IN {
            get {
                return ResourceManager.GetString("UI_SELECT_TO_LOG_IN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Access your files using your favorite servers.
        /// </summary>
        internal static string UI_SELECT_YOUR_SERVERS {
            get {
                return ResourceManager.GetString("UI_SELECT_YOUR_SERVERS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selected.
        /// </summary>
        internal static string UI_SELECTED {
            get {
                return ResourceManager.GetString("UI_SELECTED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Self.
        /// </summary>
        internal static string UI_SELF {
            get {
                return ResourceManager.GetString("UI_SELF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send.
        /// </summary>
        internal static string UI_SEND {
            get {
                return ResourceManager.GetString("UI_SEND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send as email.
        /// </summary>
        internal static string UI_SEND_AS_EMAIL {
            get {
                return ResourceManager.GetString("UI_SEND_AS_EMAIL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send feedback.
        /// </summary>
        internal static string UI_SEND_FEEDBACK {
            get {
                return ResourceManager.GetString("UI_SEND_FEEDBACK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SENT.
        /// </summary>
        internal static string UI_SENT_TITLE {
            get {
                return ResourceManager.GetString("UI_SENT_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Server.
        /// </summary>
        internal static string UI_SERVER {
            get {
                return ResourceManager.GetString("UI_SERVER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cloud ID or Server URL.
        /// </summary>
        internal static string UI_SERVER_URL {
            get {
                return ResourceManager.GetString("UI_SERVER_URL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your cloud ID can be found in {URL}/Obnevio.Repository.Cloud/Web, and will be in the format &apos;a.region&apos;.
        /// </summary>
        internal static string UI_SERVER_URL_INSTRUCTION {
            get {
                return ResourceManager.GetString("UI_SERVER_URL_INSTRUCTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select Server.
        /// </summary>
        internal static string UI_SERVERS {
            get {
                return ResourceManager.GetString("UI_SERVERS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set.
        /// </summary>
        internal static string UI_SET {
            get {
                return ResourceManager.GetString("UI_SET", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set date.
        /// </summary>
        internal static string UI_SET_DATE {
            get {
                return ResourceManager.GetString("UI_SET_DATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set date &amp; time.
        /// </summary>
        internal static string UI_SET_DATETIME {
            get {
                return ResourceManager.GetString("UI_SET_DATETIME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set location.
        /// </summary>
        internal static string UI_SET_LOCATION {
            get {
                return ResourceManager.GetString("UI_SET_LOCATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create a password.
        /// </summary>
        internal static string UI_SET_PASSWORD_TITLE {
            get {
                return ResourceManager.GetString("UI_SET_PASSWORD_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set time.
        /// </summary>
        internal static string UI_SET_TIME {
            get {
                return ResourceManager.GetString("UI_SET_TIME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Setting.
        /// </summary>
        internal static string UI_SETTINGS {
            get {
                return ResourceManager.GetString("UI_SETTINGS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Setup passcode.
        /// </summary>
        internal static string UI_SETUP_PASSCODE {
            get {
                return ResourceManager.GetString("UI_SETUP_PASSCODE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Share.
        /// </summary>
        internal static string UI_SHARE {
            get {
                return ResourceManager.GetString("UI_SHARE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to days.
        /// </summary>
        internal static string UI_SHARE_DAYS {
            get {
                return ResourceManager.GetString("UI_SHARE_DAYS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Share details.
        /// </summary>
        internal static string UI_SHARE_DETAILS {
            get {
                return ResourceManager.GetString("UI_SHARE_DETAILS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Share Document.
        /// </summary>
        internal static string UI_SHARE_EDOC {
            get {
                return ResourceManager.GetString("UI_SHARE_EDOC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Share this document with.
        /// </summary>
        internal static string UI_SHARE_EDOC_WITH {
            get {
                return ResourceManager.GetString("UI_SHARE_EDOC_WITH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expiration.
        /// </summary>
        internal static string UI_SHARE_EXPIRATION_TITLE {
            get {
                return ResourceManager.GetString("UI_SHARE_EXPIRATION_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Share image.
        /// </summary>
        internal static string UI_SHARE_IMAGE {
            get {
                return ResourceManager.GetString("UI_SHARE_IMAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Share image as PDF.
        /// </summary>
        internal static string UI_SHARE_IMAGE_AS_PDF {
            get {
                return ResourceManager.GetString("UI_SHARE_IMAGE_AS_PDF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Share image as TIFF.
        /// </summary>
        internal static string UI_SHARE_IMAGE_AS_TIFF {
            get {
                return ResourceManager.GetString("UI_SHARE_IMAGE_AS_TIFF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Share text.
        /// </summary>
        internal static string UI_SHARE_TEXT {
            get {
                return ResourceManager.GetString("UI_SHARE_TEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Share with.
        /// </summary>
        internal static string UI_SHARE_WITH {
            get {
                return ResourceManager.GetString("UI_SHARE_WITH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Date shared.
        /// </summary>
        internal static string UI_SHARED_DATE_SHARED {
            get {
                return ResourceManager.GetString("UI_SHARED_DATE_SHARED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disable link.
        /// </summary>
        internal static string UI_SHARED_DISABLE {
            get {
                return ResourceManager.GetString("UI_SHARED_DISABLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disable link.
        /// </summary>
        internal static string UI_SHARED_DISABLE_LINK {
            get {
                return ResourceManager.GetString("UI_SHARED_DISABLE_LINK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disable link.
        /// </summary>
        internal static string UI_SHARED_DISABLE_LINK_SINGLE {
            get {
                return ResourceManager.GetString("UI_SHARED_DISABLE_LINK_SINGLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disable links.
        /// </summary>
        internal static string UI_SHARED_DISABLE_LINKS_MULTIPLE {
            get {
                return ResourceManager.GetString("UI_SHARED_DISABLE_LINKS_MULTIPLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You don&apos;t have any active share links.
        /// </summary>
        internal static string UI_SHARED_EMPTY_STRING_ACTIVE {
            get {
                return ResourceManager.GetString("UI_SHARED_EMPTY_STRING_ACTIVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You don&apos;t have any secure share links at the moment.
        /// </summary>
        internal static string UI_SHARED_EMPTY_STRING_ALL {
            get {
                return ResourceManager.GetString("UI_SHARED_EMPTY_STRING_ALL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You don&apos;t have any inactive share links.
        /// </summary>
        internal static string UI_SHARED_EMPTY_STRING_INACTIVE {
            get {
                return ResourceManager.GetString("UI_SHARED_EMPTY_STRING_INACTIVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expiration.
        /// </summary>
        internal static string UI_SHARED_EXPIRATION {
            get {
                return ResourceManager.GetString("UI_SHARED_EXPIRATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shared with.
        /// </summary>
        internal static string UI_SHARED_SHARED_WITH {
            get {
                return ResourceManager.GetString("UI_SHARED_SHARED_WITH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active.
        /// </summary>
        internal static string UI_SHARED_TAB_ACTIVE {
            get {
                return ResourceManager.GetString("UI_SHARED_TAB_ACTIVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All.
        /// </summary>
        internal static string UI_SHARED_TAB_ALL {
            get {
                return ResourceManager.GetString("UI_SHARED_TAB_ALL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inactive.
        /// </summary>
        internal static string UI_SHARED_TAB_INACTIVE {
            get {
                return ResourceManager.GetString("UI_SHARED_TAB_INACTIVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shared.
        /// </summary>
        internal static string UI_SHARED_TITLE {
            get {
                return ResourceManager.GetString("UI_SHARED_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show.
        /// </summary>
        internal static string UI_SHOW {
            get {
                return ResourceManager.GetString("UI_SHOW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show advanced.
        /// </summary>
        internal static string UI_SHOW_ADVANCED {
            get {
                return ResourceManager.GetString("UI_SHOW_ADVANCED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show Grid.
        /// </summary>
        internal static string UI_SHOW_GRID {
            get {
                return ResourceManager.GetString("UI_SHOW_GRID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show less details.
        /// </summary>
        internal static string UI_SHOW_LESS_DETAILS {
            get {
                return ResourceManager.GetString("UI_SHOW_LESS_DETAILS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show List.
        /// </summary>
        internal static string UI_SHOW_LIST {
            get {
                return ResourceManager.GetString("UI_SHOW_LIST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show more details.
        /// </summary>
        internal static string UI_SHOW_MORE_DETAILS {
            get {
                return ResourceManager.GetString("UI_SHOW_MORE_DETAILS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sign in for full features.
        /// </summary>
        internal static string UI_SIG_IN_FOR_FULL_FEATURES {
            get {
                return ResourceManager.GetString("UI_SIG_IN_FOR_FULL_FEATURES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sign.
        /// </summary>
        internal static string UI_SIGN {
            get {
                return ResourceManager.GetString("UI_SIGN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sign document.
        /// </summary>
        internal static string UI_SIGN_DOCUMENT {
            get {
                return ResourceManager.GetString("UI_SIGN_DOCUMENT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sign in.
        /// </summary>
        internal static string UI_SIGN_IN {
            get {
                return ResourceManager.GetString("UI_SIGN_IN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} is a radical way to access and collaborate with others on your Obnevio files from anywhere. To get started, simply select a repository and log in to view available folders and share information..
        /// </summary>
        internal static string UI_SIGN_IN_INSTRUCTION_FORMATTER {
            get {
                return ResourceManager.GetString("UI_SIGN_IN_INSTRUCTION_FORMATTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sign in to cloud.
        /// </summary>
        internal static string UI_SIGN_IN_TO_CLOUD {
            get {
                return ResourceManager.GetString("UI_SIGN_IN_TO_CLOUD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sign-in to select repository..
        /// </summary>
        internal static string UI_SIGN_IN_TO_SELECT_REPOSITORY {
            get {
                return ResourceManager.GetString("UI_SIGN_IN_TO_SELECT_REPOSITORY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sign in with.
        /// </summary>
        internal static string UI_SIGN_IN_WITH {
            get {
                return ResourceManager.GetString("UI_SIGN_IN_WITH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Log out of Forms from Login page.
        /// </summary>
        internal static string UI_SIGN_OUT_FORMS_FROM_LOGIN {
            get {
                return ResourceManager.GetString("UI_SIGN_OUT_FORMS_FROM_LOGIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sign {0} document.
        /// </summary>
        internal static string UI_SIGN_X_DOCUMENT {
            get {
                return ResourceManager.GetString("UI_SIGN_X_DOCUMENT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Signature.
        /// </summary>
        internal static string UI_SIGNATURE {
            get {
                return ResourceManager.GetString("UI_SIGNATURE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Signed.
        /// </summary>
        internal static string UI_SIGNATURE_SIGNED {
            get {
                return ResourceManager.GetString("UI_SIGNATURE_SIGNED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Signature style.
        /// </summary>
        internal static string UI_SIGNATURE_STYLE {
            get {
                return ResourceManager.GetString("UI_SIGNATURE_STYLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Signed by.
        /// </summary>
        internal static string UI_SIGNED_BY {
            get {
                return ResourceManager.GetString("UI_SIGNED_BY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Signin app to submit.
        /// </summary>
        internal static string UI_SIGNIN_INFO {
            get {
                return ResourceManager.GetString("UI_SIGNIN_INFO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Signing in.
        /// </summary>
        internal static string UI_SIGNING_IN {
            get {
                return ResourceManager.GetString("UI_SIGNING_IN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image from Camera.
        /// </summary>
        internal static string UI_SIGNING_UPLOAD_CAMERA {
            get {
                return ResourceManager.GetString("UI_SIGNING_UPLOAD_CAMERA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image File.
        /// </summary>
        internal static string UI_SIGNING_UPLOAD_IMAGE {
            get {
                return ResourceManager.GetString("UI_SIGNING_UPLOAD_IMAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image from Gallery.
        /// </summary>
        internal static string UI_SIGNING_UPLOAD_IMAGE_GALLERY {
            get {
                return ResourceManager.GetString("UI_SIGNING_UPLOAD_IMAGE_GALLERY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Upload Signature.
        /// </summary>
        internal static string UI_SIGNING_UPLOAD_SIGNATURE {
            get {
                return ResourceManager.GetString("UI_SIGNING_UPLOAD_SIGNATURE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} {1} selected.
        /// </summary>
        internal static string UI_SINGLE_DOCUMENT_SELECTED_FORMATTER {
            get {
                return ResourceManager.GetString("UI_SINGLE_DOCUMENT_SELECTED_FORMATTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Single link.
        /// </summary>
        internal static string UI_SINGLE_LINK {
            get {
                return ResourceManager.GetString("UI_SINGLE_LINK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GB.
        /// </summary>
        internal static string UI_SIZE_GB {
            get {
                return ResourceManager.GetString("UI_SIZE_GB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to KB.
        /// </summary>
        internal static string UI_SIZE_KB {
            get {
                return ResourceManager.GetString("UI_SIZE_KB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MB.
        /// </summary>
        internal static string UI_SIZE_MB {
            get {
                return ResourceManager.GetString("UI_SIZE_MB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Skip.
        /// </summary>
        internal static string UI_SKIP {
            get {
                return ResourceManager.GetString("UI_SKIP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sort by.
        /// </summary>
        internal static string UI_SORT_BY {
            get {
                return ResourceManager.GetString("UI_SORT_BY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sort by creation.
        /// </summary>
        internal static string UI_SORT_CREATION {
            get {
                return ResourceManager.GetString("UI_SORT_CREATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sort by name.
        /// </summary>
        internal static string UI_SORT_NAME {
            get {
                return ResourceManager.GetString("UI_SORT_NAME", resourceCulture);
            }
        }
    }
}
