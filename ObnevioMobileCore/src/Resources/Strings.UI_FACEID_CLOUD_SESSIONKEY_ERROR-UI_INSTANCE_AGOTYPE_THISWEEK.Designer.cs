namespace Obnevio.Mobile.Core.Resources {
    internal partial class Strings {

        internal static string UI_FACEID_CLOUD_SESSIONKEY_ERROR {
            get {
                return ResourceManager.GetString("UI_FACEID_CLOUD_SESSIONKEY_ERROR", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_CLOUD_USERKEY_ERROR {
            get {
                return ResourceManager.GetString("UI_FACEID_CLOUD_USERKEY_ERROR", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_DISABLE {
            get {
                return ResourceManager.GetString("UI_FACEID_DISABLE", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_ENABLE {
            get {
                return ResourceManager.GetString("UI_FACEID_ENABLE", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_ENROLL_REQUIRED {
            get {
                return ResourceManager.GetString("UI_FACEID_ENROLL_REQUIRED", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_ENTER_PASSWORD {
            get {
                return ResourceManager.GetString("UI_FACEID_ENTER_PASSWORD", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_LOCKED {
            get {
                return ResourceManager.GetString("UI_FACEID_LOCKED", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_NO_PASSCODE {
            get {
                return ResourceManager.GetString("UI_FACEID_NO_PASSCODE", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_NOTE {
            get {
                return ResourceManager.GetString("UI_FACEID_NOTE", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_OFFLINE {
            get {
                return ResourceManager.GetString("UI_FACEID_OFFLINE", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_OPTIN {
            get {
                return ResourceManager.GetString("UI_FACEID_OPTIN", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_OPTION_DISABLE {
            get {
                return ResourceManager.GetString("UI_FACEID_OPTION_DISABLE", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_OPTION_ENABLE {
            get {
                return ResourceManager.GetString("UI_FACEID_OPTION_ENABLE", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_SETUP {
            get {
                return ResourceManager.GetString("UI_FACEID_SETUP", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_TITLE {
            get {
                return ResourceManager.GetString("UI_FACEID_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_TOUCHID_AUTHENTICATE {
            get {
                return ResourceManager.GetString("UI_FACEID_TOUCHID_AUTHENTICATE", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_TOUCHID_CHANGED_LOGIN {
            get {
                return ResourceManager.GetString("UI_FACEID_TOUCHID_CHANGED_LOGIN", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_TOUCHID_CHECK {
            get {
                return ResourceManager.GetString("UI_FACEID_TOUCHID_CHECK", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_TOUCHID_CLOUD_SESSIONKEY_ERROR {
            get {
                return ResourceManager.GetString("UI_FACEID_TOUCHID_CLOUD_SESSIONKEY_ERROR", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_TOUCHID_CLOUD_USERKEY_ERROR {
            get {
                return ResourceManager.GetString("UI_FACEID_TOUCHID_CLOUD_USERKEY_ERROR", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_TOUCHID_DISABLE {
            get {
                return ResourceManager.GetString("UI_FACEID_TOUCHID_DISABLE", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_TOUCHID_ENABLE {
            get {
                return ResourceManager.GetString("UI_FACEID_TOUCHID_ENABLE", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_TOUCHID_ENROLL_REQUIRED {
            get {
                return ResourceManager.GetString("UI_FACEID_TOUCHID_ENROLL_REQUIRED", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_TOUCHID_ENTER_PASSWORD {
            get {
                return ResourceManager.GetString("UI_FACEID_TOUCHID_ENTER_PASSWORD", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_TOUCHID_LOCKED {
            get {
                return ResourceManager.GetString("UI_FACEID_TOUCHID_LOCKED", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_TOUCHID_NO_PASSCODE {
            get {
                return ResourceManager.GetString("UI_FACEID_TOUCHID_NO_PASSCODE", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_TOUCHID_NO_SUPPORT {
            get {
                return ResourceManager.GetString("UI_FACEID_TOUCHID_NO_SUPPORT", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_TOUCHID_NOTE {
            get {
                return ResourceManager.GetString("UI_FACEID_TOUCHID_NOTE", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_TOUCHID_OPTIN {
            get {
                return ResourceManager.GetString("UI_FACEID_TOUCHID_OPTIN", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_TOUCHID_OPTION_DISABLE {
            get {
                return ResourceManager.GetString("UI_FACEID_TOUCHID_OPTION_DISABLE", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_TOUCHID_OPTION_ENABLE {
            get {
                return ResourceManager.GetString("UI_FACEID_TOUCHID_OPTION_ENABLE", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_TOUCHID_SETUP {
            get {
                return ResourceManager.GetString("UI_FACEID_TOUCHID_SETUP", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_TOUCHID_TITLE {
            get {
                return ResourceManager.GetString("UI_FACEID_TOUCHID_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_USER_DENIED {
            get {
                return ResourceManager.GetString("UI_FACEID_USER_DENIED", resourceCulture);
            }
        }
        
        internal static string UI_FAVORITES {
            get {
                return ResourceManager.GetString("UI_FAVORITES", resourceCulture);
            }
        }
        
        internal static string UI_FEEDBACK {
            get {
                return ResourceManager.GetString("UI_FEEDBACK", resourceCulture);
            }
        }
        
        internal static string UI_FEEDBACK_TEMPLATE {
            get {
                return ResourceManager.GetString("UI_FEEDBACK_TEMPLATE", resourceCulture);
            }
        }
        
        internal static string UI_FEEDBACK_TEMPLATE_HTML {
            get {
                return ResourceManager.GetString("UI_FEEDBACK_TEMPLATE_HTML", resourceCulture);
            }
        }
        
        internal static string UI_FEEDER {
            get {
                return ResourceManager.GetString("UI_FEEDER", resourceCulture);
            }
        }
        
        internal static string UI_FIELD_TYPE_BLOB {
            get {
                return ResourceManager.GetString("UI_FIELD_TYPE_BLOB", resourceCulture);
            }
        }
        
        internal static string UI_FIELD_TYPE_DATE {
            get {
                return ResourceManager.GetString("UI_FIELD_TYPE_DATE", resourceCulture);
            }
        }
        
        internal static string UI_FIELD_TYPE_DATETIME {
            get {
                return ResourceManager.GetString("UI_FIELD_TYPE_DATETIME", resourceCulture);
            }
        }
        
        internal static string UI_FIELD_TYPE_LIST {
            get {
                return ResourceManager.GetString("UI_FIELD_TYPE_LIST", resourceCulture);
            }
        }
        
        internal static string UI_FIELD_TYPE_LONG {
            get {
                return ResourceManager.GetString("UI_FIELD_TYPE_LONG", resourceCulture);
            }
        }
        
        internal static string UI_FIELD_TYPE_NUMBER {
            get {
                return ResourceManager.GetString("UI_FIELD_TYPE_NUMBER", resourceCulture);
            }
        }
        
        internal static string UI_FIELD_TYPE_SHORT {
            get {
                return ResourceManager.GetString("UI_FIELD_TYPE_SHORT", resourceCulture);
            }
        }
        
        internal static string UI_FIELD_TYPE_STRING {
            get {
                return ResourceManager.GetString("UI_FIELD_TYPE_STRING", resourceCulture);
            }
        }
        
        internal static string UI_FIELD_TYPE_TIME {
            get {
                return ResourceManager.GetString("UI_FIELD_TYPE_TIME", resourceCulture);
            }
        }
        
        internal static string UI_FIELD_TYPE_UNKNOWN {
            get {
                return ResourceManager.GetString("UI_FIELD_TYPE_UNKNOWN", resourceCulture);
            }
        }
        
        internal static string UI_FIELDS {
            get {
                return ResourceManager.GetString("UI_FIELDS", resourceCulture);
            }
        }
        
        internal static string UI_FILE_NAME {
            get {
                return ResourceManager.GetString("UI_FILE_NAME", resourceCulture);
            }
        }
        
        internal static string UI_FILE_TYPE {
            get {
                return ResourceManager.GetString("UI_FILE_TYPE", resourceCulture);
            }
        }
        
        internal static string UI_FILES_DOWNLOADED {
            get {
                return ResourceManager.GetString("UI_FILES_DOWNLOADED", resourceCulture);
            }
        }
        
        internal static string UI_FILTER {
            get {
                return ResourceManager.GetString("UI_FILTER", resourceCulture);
            }
        }
        
        internal static string UI_FILTER_BY_TEMPLATE {
            get {
                return ResourceManager.GetString("UI_FILTER_BY_TEMPLATE", resourceCulture);
            }
        }
        
        internal static string UI_FILTERS {
            get {
                return ResourceManager.GetString("UI_FILTERS", resourceCulture);
            }
        }
        
        internal static string UI_FINGERPRINT_AUTHENTICATE {
            get {
                return ResourceManager.GetString("UI_FINGERPRINT_AUTHENTICATE", resourceCulture);
            }
        }
        
        internal static string UI_FINGERPRINT_BIOMETRICS_SIGN_OUT {
            get {
                return ResourceManager.GetString("UI_FINGERPRINT_BIOMETRICS_SIGN_OUT", resourceCulture);
            }
        }
        
        internal static string UI_FINGERPRINT_CHANGED_LOGIN {
            get {
                return ResourceManager.GetString("UI_FINGERPRINT_CHANGED_LOGIN", resourceCulture);
            }
        }
        
        internal static string UI_FINGERPRINT_CHANGED_LOGIN_CLOUD {
            get {
                return ResourceManager.GetString("UI_FINGERPRINT_CHANGED_LOGIN_CLOUD", resourceCulture);
            }
        }
        
        internal static string UI_FINGERPRINT_CHECK {
            get {
                return ResourceManager.GetString("UI_FINGERPRINT_CHECK", resourceCulture);
            }
        }
        
        internal static string UI_FINGERPRINT_CLOUD_BIOMETRICS_SIGN_OUT {
            get {
                return ResourceManager.GetString("UI_FINGERPRINT_CLOUD_BIOMETRICS_SIGN_OUT", resourceCulture);
            }
        }
        
        internal static string UI_FINGERPRINT_CLOUD_SESSIONKEY_ERROR {
            get {
                return ResourceManager.GetString("UI_FINGERPRINT_CLOUD_SESSIONKEY_ERROR", resourceCulture);
            }
        }
        
        internal static string UI_FINGERPRINT_CLOUD_USERKEY_ERROR {
            get {
                return ResourceManager.GetString("UI_FINGERPRINT_CLOUD_USERKEY_ERROR", resourceCulture);
            }
        }
        
        internal static string UI_FINGERPRINT_DISABLE {
            get {
                return ResourceManager.GetString("UI_FINGERPRINT_DISABLE", resourceCulture);
            }
        }
        
        internal static string UI_FINGERPRINT_ENABLE {
            get {
                return ResourceManager.GetString("UI_FINGERPRINT_ENABLE", resourceCulture);
            }
        }
        
        internal static string UI_FINGERPRINT_ENROLL_REQUIRED {
            get {
                return ResourceManager.GetString("UI_FINGERPRINT_ENROLL_REQUIRED", resourceCulture);
            }
        }
        
        internal static string UI_FINGERPRINT_ENTER_PASSWORD {
            get {
                return ResourceManager.GetString("UI_FINGERPRINT_ENTER_PASSWORD", resourceCulture);
            }
        }
        
        internal static string UI_FINGERPRINT_NO_PASSCODE {
            get {
                return ResourceManager.GetString("UI_FINGERPRINT_NO_PASSCODE", resourceCulture);
            }
        }
        
        internal static string UI_FINGERPRINT_NO_SUPPORT {
            get {
                return ResourceManager.GetString("UI_FINGERPRINT_NO_SUPPORT", resourceCulture);
            }
        }
        
        internal static string UI_FINGERPRINT_NOTE {
            get {
                return ResourceManager.GetString("UI_FINGERPRINT_NOTE", resourceCulture);
            }
        }
        
        internal static string UI_FINGERPRINT_OFFLINE {
            get {
                return ResourceManager.GetString("UI_FINGERPRINT_OFFLINE", resourceCulture);
            }
        }
        
        internal static string UI_FINGERPRINT_OPTIN {
            get {
                return ResourceManager.GetString("UI_FINGERPRINT_OPTIN", resourceCulture);
            }
        }
        
        internal static string UI_FINGERPRINT_OPTION_DISABLE {
            get {
                return ResourceManager.GetString("UI_FINGERPRINT_OPTION_DISABLE", resourceCulture);
            }
        }
        
        internal static string UI_FINGERPRINT_OPTION_ENABLE {
            get {
                return ResourceManager.GetString("UI_FINGERPRINT_OPTION_ENABLE", resourceCulture);
            }
        }
        
        internal static string UI_FINGERPRINT_SETUP {
            get {
                return ResourceManager.GetString("UI_FINGERPRINT_SETUP", resourceCulture);
            }
        }
        
        internal static string UI_FINGERPRINT_TITLE {
            get {
                return ResourceManager.GetString("UI_FINGERPRINT_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_FINGERPRINT_USER_DENIED_ONLINE {
            get {
                return ResourceManager.GetString("UI_FINGERPRINT_USER_DENIED_ONLINE", resourceCulture);
            }
        }
        
        internal static string UI_FIRSTNAME {
            get {
                return ResourceManager.GetString("UI_FIRSTNAME", resourceCulture);
            }
        }
        
        internal static string UI_FLASH {
            get {
                return ResourceManager.GetString("UI_FLASH", resourceCulture);
            }
        }
        
        internal static string UI_FLATBED {
            get {
                return ResourceManager.GetString("UI_FLATBED", resourceCulture);
            }
        }
        
        internal static string UI_FLIP {
            get {
                return ResourceManager.GetString("UI_FLIP", resourceCulture);
            }
        }
        
        internal static string UI_FOLDER {
            get {
                return ResourceManager.GetString("UI_FOLDER", resourceCulture);
            }
        }
        
        internal static string UI_FOLDER_PATH {
            get {
                return ResourceManager.GetString("UI_FOLDER_PATH", resourceCulture);
            }
        }
        
        internal static string UI_FOLDER_REMOVED {
            get {
                return ResourceManager.GetString("UI_FOLDER_REMOVED", resourceCulture);
            }
        }
        
        internal static string UI_FORGET_PASSWORD_CONFIRM_MSG {
            get {
                return ResourceManager.GetString("UI_FORGET_PASSWORD_CONFIRM_MSG", resourceCulture);
            }
        }
        
        internal static string UI_FORGET_PASSWORD_CONFIRM_TITLE {
            get {
                return ResourceManager.GetString("UI_FORGET_PASSWORD_CONFIRM_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_FORGET_PASSWORD_INFO {
            get {
                return ResourceManager.GetString("UI_FORGET_PASSWORD_INFO", resourceCulture);
            }
        }
        
        internal static string UI_FORGET_PASSWORD_MESSAGE {
            get {
                return ResourceManager.GetString("UI_FORGET_PASSWORD_MESSAGE", resourceCulture);
            }
        }
        
        internal static string UI_FORGET_PASSWORD_TITLE {
            get {
                return ResourceManager.GetString("UI_FORGET_PASSWORD_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_FORGOT_YOUR_PASSWORD {
            get {
                return ResourceManager.GetString("UI_FORGOT_YOUR_PASSWORD", resourceCulture);
            }
        }
        
        internal static string UI_FORM {
            get {
                return ResourceManager.GetString("UI_FORM", resourceCulture);
            }
        }
        
        internal static string UI_FORM_CANCEL_TITLE {
            get {
                return ResourceManager.GetString("UI_FORM_CANCEL_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_FORM_DELETE {
            get {
                return ResourceManager.GetString("UI_FORM_DELETE", resourceCulture);
            }
        }
        
        internal static string UI_FORM_SEARCH_PLACEHOLDER {
            get {
                return ResourceManager.GetString("UI_FORM_SEARCH_PLACEHOLDER", resourceCulture);
            }
        }
        
        internal static string UI_FORM_SERVER_HINT {
            get {
                return ResourceManager.GetString("UI_FORM_SERVER_HINT", resourceCulture);
            }
        }
        
        internal static string UI_FORM_SERVER_LOGIN {
            get {
                return ResourceManager.GetString("UI_FORM_SERVER_LOGIN", resourceCulture);
            }
        }
        
        internal static string UI_FORM_TASK_CLAIM {
            get {
                return ResourceManager.GetString("UI_FORM_TASK_CLAIM", resourceCulture);
            }
        }
        
        internal static string UI_FORM_TASK_DISCARD_DRAFT {
            get {
                return ResourceManager.GetString("UI_FORM_TASK_DISCARD_DRAFT", resourceCulture);
            }
        }
        
        internal static string UI_FORM_TASK_REASSIGN {
            get {
                return ResourceManager.GetString("UI_FORM_TASK_REASSIGN", resourceCulture);
            }
        }
        
        internal static string UI_FORM_TASK_SAVE_DRAFT {
            get {
                return ResourceManager.GetString("UI_FORM_TASK_SAVE_DRAFT", resourceCulture);
            }
        }
        
        internal static string UI_FORM_TASK_UNCLAIM {
            get {
                return ResourceManager.GetString("UI_FORM_TASK_UNCLAIM", resourceCulture);
            }
        }
        
        internal static string UI_FORMS {
            get {
                return ResourceManager.GetString("UI_FORMS", resourceCulture);
            }
        }
        
        internal static string UI_FORMS_AND_REPOSITORIES {
            get {
                return ResourceManager.GetString("UI_FORMS_AND_REPOSITORIES", resourceCulture);
            }
        }
        
        internal static string UI_FORMS_LOCATION_NOTICE_FORMATTER {
            get {
                return ResourceManager.GetString("UI_FORMS_LOCATION_NOTICE_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_FORMS_SERVER {
            get {
                return ResourceManager.GetString("UI_FORMS_SERVER", resourceCulture);
            }
        }
        
        internal static string UI_FORMS_UPPERCASE {
            get {
                return ResourceManager.GetString("UI_FORMS_UPPERCASE", resourceCulture);
            }
        }
        
        internal static string UI_FORMS_VERSION {
            get {
                return ResourceManager.GetString("UI_FORMS_VERSION", resourceCulture);
            }
        }
        
        internal static string UI_FORUM {
            get {
                return ResourceManager.GetString("UI_FORUM", resourceCulture);
            }
        }
        
        internal static string UI_FORWARD {
            get {
                return ResourceManager.GetString("UI_FORWARD", resourceCulture);
            }
        }
        
        internal static string UI_FROM_TITLE {
            get {
                return ResourceManager.GetString("UI_FROM_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_FULL_LIST {
            get {
                return ResourceManager.GetString("UI_FULL_LIST", resourceCulture);
            }
        }
        
        internal static string UI_GALLERY {
            get {
                return ResourceManager.GetString("UI_GALLERY", resourceCulture);
            }
        }
        
        internal static string UI_GALLERY_ACCESS_DENIED_ERROR {
            get {
                return ResourceManager.GetString("UI_GALLERY_ACCESS_DENIED_ERROR", resourceCulture);
            }
        }
        
        internal static string UI_GALLERY_ACCESS_RESTRICTED_ERROR {
            get {
                return ResourceManager.GetString("UI_GALLERY_ACCESS_RESTRICTED_ERROR", resourceCulture);
            }
        }
        
        internal static string UI_GENERAL_INFORMATION {
            get {
                return ResourceManager.GetString("UI_GENERAL_INFORMATION", resourceCulture);
            }
        }
        
        internal static string UI_GENERATE_OBNEVIO_PAGES {
            get {
                return ResourceManager.GetString("UI_GENERATE_OBNEVIO_PAGES", resourceCulture);
            }
        }
        
        internal static string UI_GENERATE_LFDOCUMENT {
            get {
                return ResourceManager.GetString("UI_GENERATE_LFDOCUMENT", resourceCulture);
            }
        }
        
        internal static string UI_GENERATE_SEARCHABLE_TEXT {
            get {
                return ResourceManager.GetString("UI_GENERATE_SEARCHABLE_TEXT", resourceCulture);
            }
        }
        
        internal static string UI_GEO_NA {
            get {
                return ResourceManager.GetString("UI_GEO_NA", resourceCulture);
            }
        }
        
        internal static string UI_GEO_TAGGING {
            get {
                return ResourceManager.GetString("UI_GEO_TAGGING", resourceCulture);
            }
        }
        
        internal static string UI_GEOLOCATION_DESCRIPTION {
            get {
                return ResourceManager.GetString("UI_GEOLOCATION_DESCRIPTION", resourceCulture);
            }
        }
        
        internal static string UI_GEOLOCATION_DESCRIPTION_HINT {
            get {
                return ResourceManager.GetString("UI_GEOLOCATION_DESCRIPTION_HINT", resourceCulture);
            }
        }
        
        internal static string UI_GEOLOCATION_DESCRIPTION_NOTE {
            get {
                return ResourceManager.GetString("UI_GEOLOCATION_DESCRIPTION_NOTE", resourceCulture);
            }
        }
        
        internal static string UI_GEOLOCATION_PICKER_MESSAGE {
            get {
                return ResourceManager.GetString("UI_GEOLOCATION_PICKER_MESSAGE", resourceCulture);
            }
        }
        
        internal static string UI_GEOLOCATION_SINGLE_PICKER_MESSAGE {
            get {
                return ResourceManager.GetString("UI_GEOLOCATION_SINGLE_PICKER_MESSAGE", resourceCulture);
            }
        }
        
        internal static string UI_GET_DIRECTIONS {
            get {
                return ResourceManager.GetString("UI_GET_DIRECTIONS", resourceCulture);
            }
        }
        
        internal static string UI_GETTING_STARTED {
            get {
                return ResourceManager.GetString("UI_GETTING_STARTED", resourceCulture);
            }
        }
        
        internal static string UI_GO_TO_ENTRY {
            get {
                return ResourceManager.GetString("UI_GO_TO_ENTRY", resourceCulture);
            }
        }
        
        internal static string UI_GO_TO_ENTRY_DIALOG_MESSAGE {
            get {
                return ResourceManager.GetString("UI_GO_TO_ENTRY_DIALOG_MESSAGE", resourceCulture);
            }
        }
        
        internal static string UI_GO_TO_PATH_PLACEFOLDER {
            get {
                return ResourceManager.GetString("UI_GO_TO_PATH_PLACEFOLDER", resourceCulture);
            }
        }
        
        internal static string UI_GREY {
            get {
                return ResourceManager.GetString("UI_GREY", resourceCulture);
            }
        }
        
        internal static string UI_GRID {
            get {
                return ResourceManager.GetString("UI_GRID", resourceCulture);
            }
        }
        
        internal static string UI_GRIDOFF {
            get {
                return ResourceManager.GetString("UI_GRIDOFF", resourceCulture);
            }
        }
        
        internal static string UI_HELP {
            get {
                return ResourceManager.GetString("UI_HELP", resourceCulture);
            }
        }
        
        internal static string UI_HELP_CAP {
            get {
                return ResourceManager.GetString("UI_HELP_CAP", resourceCulture);
            }
        }
        
        internal static string UI_HIDE {
            get {
                return ResourceManager.GetString("UI_HIDE", resourceCulture);
            }
        }
        
        internal static string UI_HIDE_ADVANCED {
            get {
                return ResourceManager.GetString("UI_HIDE_ADVANCED", resourceCulture);
            }
        }
        
        internal static string UI_HIGH_QUALITY {
            get {
                return ResourceManager.GetString("UI_HIGH_QUALITY", resourceCulture);
            }
        }
        
        internal static string UI_HISTORY {
            get {
                return ResourceManager.GetString("UI_HISTORY", resourceCulture);
            }
        }
        
        internal static string UI_HISTORY_ACTOR_EDITED_DUEDATE_TASK {
            get {
                return ResourceManager.GetString("UI_HISTORY_ACTOR_EDITED_DUEDATE_TASK", resourceCulture);
            }
        }
        
        internal static string UI_HISTORY_ACTOR_REASSIGNED_TASK_TO_USERTEAM {
            get {
                return ResourceManager.GetString("UI_HISTORY_ACTOR_REASSIGNED_TASK_TO_USERTEAM", resourceCulture);
            }
        }
        
        internal static string UI_HISTORY_ACTOR_REASSIGNED_TASK_TO_USERTEAM_SINGLE {
            get {
                return ResourceManager.GetString("UI_HISTORY_ACTOR_REASSIGNED_TASK_TO_USERTEAM_SINGLE", resourceCulture);
            }
        }
        
        internal static string UI_HISTORY_ACTOR_RELEASED_TASK_FROM_USER {
            get {
                return ResourceManager.GetString("UI_HISTORY_ACTOR_RELEASED_TASK_FROM_USER", resourceCulture);
            }
        }
        
        internal static string UI_HISTORY_ACTOR_REMOVED_DUEDATE_TASK {
            get {
                return ResourceManager.GetString("UI_HISTORY_ACTOR_REMOVED_DUEDATE_TASK", resourceCulture);
            }
        }
        
        internal static string UI_HISTORY_ERROR_ASSIGNING_TASK {
            get {
                return ResourceManager.GetString("UI_HISTORY_ERROR_ASSIGNING_TASK", resourceCulture);
            }
        }
        
        internal static string UI_HISTORY_TASK_ASSIGNED_ROUND_ROBIN {
            get {
                return ResourceManager.GetString("UI_HISTORY_TASK_ASSIGNED_ROUND_ROBIN", resourceCulture);
            }
        }
        
        internal static string UI_HISTORY_TASK_ASSIGNED_TO_USERTEAM {
            get {
                return ResourceManager.GetString("UI_HISTORY_TASK_ASSIGNED_TO_USERTEAM", resourceCulture);
            }
        }
        
        internal static string UI_HISTORY_TASK_ASSIGNED_TO_USERTEAM_SINGLE {
            get {
                return ResourceManager.GetString("UI_HISTORY_TASK_ASSIGNED_TO_USERTEAM_SINGLE", resourceCulture);
            }
        }
        
        internal static string UI_HISTORY_TASK_AWAITING_APPROVERS {
            get {
                return ResourceManager.GetString("UI_HISTORY_TASK_AWAITING_APPROVERS", resourceCulture);
            }
        }
        
        internal static string UI_HISTORY_USER_CLAIMED_TASK {
            get {
                return ResourceManager.GetString("UI_HISTORY_USER_CLAIMED_TASK", resourceCulture);
            }
        }
        
        internal static string UI_HISTORY_USER_UNCLAIMED_TASK {
            get {
                return ResourceManager.GetString("UI_HISTORY_USER_UNCLAIMED_TASK", resourceCulture);
            }
        }
        
        internal static string UI_HITS_FORMATTER {
            get {
                return ResourceManager.GetString("UI_HITS_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_HOME {
            get {
                return ResourceManager.GetString("UI_HOME", resourceCulture);
            }
        }
        
        internal static string UI_HOURS {
            get {
                return ResourceManager.GetString("UI_HOURS", resourceCulture);
            }
        }
        
        internal static string UI_HOWTO {
            get {
                return ResourceManager.GetString("UI_HOWTO", resourceCulture);
            }
        }
        
        internal static string UI_IMAGE {
            get {
                return ResourceManager.GetString("UI_IMAGE", resourceCulture);
            }
        }
        
        internal static string UI_IMAGE_BLUR_WARNING {
            get {
                return ResourceManager.GetString("UI_IMAGE_BLUR_WARNING", resourceCulture);
            }
        }
        
        internal static string UI_IMAGE_PROCESSING {
            get {
                return ResourceManager.GetString("UI_IMAGE_PROCESSING", resourceCulture);
            }
        }
        
        internal static string UI_IMAGE_PROCESSING_PROMPT {
            get {
                return ResourceManager.GetString("UI_IMAGE_PROCESSING_PROMPT", resourceCulture);
            }
        }
        
        internal static string UI_IMPORT_BC_PROGRESS_TITLE {
            get {
                return ResourceManager.GetString("UI_IMPORT_BC_PROGRESS_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_IMPORT_CERTIFICATE {
            get {
                return ResourceManager.GetString("UI_IMPORT_CERTIFICATE", resourceCulture);
            }
        }
        
        internal static string UI_IMPORT_EDOC_PROGRESS_TITLE {
            get {
                return ResourceManager.GetString("UI_IMPORT_EDOC_PROGRESS_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_IN_PROGRESS {
            get {
                return ResourceManager.GetString("UI_IN_PROGRESS", resourceCulture);
            }
        }
        
        internal static string UI_INBOX {
            get {
                return ResourceManager.GetString("UI_INBOX", resourceCulture);
            }
        }
        
        internal static string UI_INBOX_SEARCH_PLACEHOLDER {
            get {
                return ResourceManager.GetString("UI_INBOX_SEARCH_PLACEHOLDER", resourceCulture);
            }
        }
        
        internal static string UI_INCLUDESUBFOLDER {
            get {
                return ResourceManager.GetString("UI_INCLUDESUBFOLDER", resourceCulture);
            }
        }
        
        internal static string UI_INDENT {
            get {
                return ResourceManager.GetString("UI_INDENT", resourceCulture);
            }
        }
        
        internal static string UI_INFORMATION {
            get {
                return ResourceManager.GetString("UI_INFORMATION", resourceCulture);
            }
        }
        
        internal static string UI_INSTANCE_AGOTYPE_FUTURE {
            get {
                return ResourceManager.GetString("UI_INSTANCE_AGOTYPE_FUTURE", resourceCulture);
            }
        }
        
        internal static string UI_INSTANCE_AGOTYPE_LASTMONTH {
            get {
                return ResourceManager.GetString("UI_INSTANCE_AGOTYPE_LASTMONTH", resourceCulture);
            }
        }
        
        internal static string UI_INSTANCE_AGOTYPE_LASTWEEK {
            get {
                return ResourceManager.GetString("UI_INSTANCE_AGOTYPE_LASTWEEK", resourceCulture);
            }
        }
        
        internal static string UI_INSTANCE_AGOTYPE_OLDER {
            get {
                return ResourceManager.GetString("UI_INSTANCE_AGOTYPE_OLDER", resourceCulture);
            }
        }
        
        internal static string UI_INSTANCE_AGOTYPE_THISWEEK {
            get {
                return ResourceManager.GetString("UI_INSTANCE_AGOTYPE_THISWEEK", resourceCulture);
            }
        }
    }
}
