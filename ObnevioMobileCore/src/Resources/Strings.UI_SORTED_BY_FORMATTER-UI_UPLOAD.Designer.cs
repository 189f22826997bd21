namespace Obnevio.Mobile.Core.Resources {
    internal partial class Strings {
        
        internal static string UI_SORTED_BY_FORMATTER {
            get {
                return ResourceManager.GetString("UI_SORTED_BY_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_STARRED_TITLE {
            get {
                return ResourceManager.GetString("UI_STARRED_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_START {
            get {
                return ResourceManager.GetString("UI_START", resourceCulture);
            }
        }

        internal static string UI_START_A_NEW_FORM {
            get {
                return ResourceManager.GetString("UI_START_A_NEW_FORM", resourceCulture);
            }
        }
        
        internal static string UI_START_BP_ERROR_FORMATTER {
            get {
                return ResourceManager.GetString("UI_START_BP_ERROR_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_START_BP_MESSAGE_FORMATTER {
            get {
                return ResourceManager.GetString("UI_START_BP_MESSAGE_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_START_BP_RESULT_TITLE_FORMATTER {
            get {
                return ResourceManager.GetString("UI_START_BP_RESULT_TITLE_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_START_BP_SUCCESS_MESSAGE {
            get {
                return ResourceManager.GetString("UI_START_BP_SUCCESS_MESSAGE", resourceCulture);
            }
        }
        
        internal static string UI_START_BP_TITLE {
            get {
                return ResourceManager.GetString("UI_START_BP_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_START_DATE {
            get {
                return ResourceManager.GetString("UI_START_DATE", resourceCulture);
            }
        }
        
        internal static string UI_START_PROCESS {
            get {
                return ResourceManager.GetString("UI_START_PROCESS", resourceCulture);
            }
        }
        
        internal static string UI_START_TRACKING_VERSION {
            get {
                return ResourceManager.GetString("UI_START_TRACKING_VERSION", resourceCulture);
            }
        }
        
        internal static string UI_START_VERSION_TRACK_FOLDER {
            get {
                return ResourceManager.GetString("UI_START_VERSION_TRACK_FOLDER", resourceCulture);
            }
        }
        
        internal static string UI_STARTED_BY {
            get {
                return ResourceManager.GetString("UI_STARTED_BY", resourceCulture);
            }
        }
        
        internal static string UI_STARTED_BY_ME {
            get {
                return ResourceManager.GetString("UI_STARTED_BY_ME", resourceCulture);
            }
        }
        
        internal static string UI_STARTED_BY_ME_UPPERCASE {
            get {
                return ResourceManager.GetString("UI_STARTED_BY_ME_UPPERCASE", resourceCulture);
            }
        }
        
        internal static string UI_STARTED_ON {
            get {
                return ResourceManager.GetString("UI_STARTED_ON", resourceCulture);
            }
        }
        
        internal static string UI_STARTNEWVERSION {
            get {
                return ResourceManager.GetString("UI_STARTNEWVERSION", resourceCulture);
            }
        }
        
        internal static string UI_STATE {
            get {
                return ResourceManager.GetString("UI_STATE", resourceCulture);
            }
        }
        
        internal static string UI_STATUS {
            get {
                return ResourceManager.GetString("UI_STATUS", resourceCulture);
            }
        }
        
        internal static string UI_STATUS_LABEL {
            get {
                return ResourceManager.GetString("UI_STATUS_LABEL", resourceCulture);
            }
        }
        
        internal static string UI_STICKY_NOTE_HISTORY {
            get {
                return ResourceManager.GetString("UI_STICKY_NOTE_HISTORY", resourceCulture);
            }
        }
        
        internal static string UI_STOP_VERSION_NEW_DOCUMENT {
            get {
                return ResourceManager.GetString("UI_STOP_VERSION_NEW_DOCUMENT", resourceCulture);
            }
        }
        
        internal static string UI_STOPNEWVERSION {
            get {
                return ResourceManager.GetString("UI_STOPNEWVERSION", resourceCulture);
            }
        }
        
        internal static string UI_STRIKEOUT {
            get {
                return ResourceManager.GetString("UI_STRIKEOUT", resourceCulture);
            }
        }
        
        internal static string UI_STYLE {
            get {
                return ResourceManager.GetString("UI_STYLE", resourceCulture);
            }
        }
        
        internal static string UI_SUBJECT_ERROR {
            get {
                return ResourceManager.GetString("UI_SUBJECT_ERROR", resourceCulture);
            }
        }
        
        internal static string UI_SUBJECT_TITLE {
            get {
                return ResourceManager.GetString("UI_SUBJECT_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_SUBMISSION {
            get {
                return ResourceManager.GetString("UI_SUBMISSION", resourceCulture);
            }
        }
        
        internal static string UI_SUBMISSIONS {
            get {
                return ResourceManager.GetString("UI_SUBMISSIONS", resourceCulture);
            }
        }
        
        internal static string UI_SUBMIT {
            get {
                return ResourceManager.GetString("UI_SUBMIT", resourceCulture);
            }
        }
        
        internal static string UI_SUMMARY {
            get {
                return ResourceManager.GetString("UI_SUMMARY", resourceCulture);
            }
        }
        
        internal static string UI_SUMMARY_DATA_EMPTY {
            get {
                return ResourceManager.GetString("UI_SUMMARY_DATA_EMPTY", resourceCulture);
            }
        }
        
        internal static string UI_SUPPORT {
            get {
                return ResourceManager.GetString("UI_SUPPORT", resourceCulture);
            }
        }
        
        internal static string UI_SUPPORT_SITE {
            get {
                return ResourceManager.GetString("UI_SUPPORT_SITE", resourceCulture);
            }
        }
        
        internal static string UI_SWITCH_FORMS_SERVER {
            get {
                return ResourceManager.GetString("UI_SWITCH_FORMS_SERVER", resourceCulture);
            }
        }
        
        internal static string UI_SWITCH_REPOSITORY {
            get {
                return ResourceManager.GetString("UI_SWITCH_REPOSITORY", resourceCulture);
            }
        }
        
        internal static string UI_SWITCH_VIEW {
            get {
                return ResourceManager.GetString("UI_SWITCH_VIEW", resourceCulture);
            }
        }
        
        internal static string UI_SYNC {
            get {
                return ResourceManager.GetString("UI_SYNC", resourceCulture);
            }
        }
        
        internal static string UI_SYNC_DONE {
            get {
                return ResourceManager.GetString("UI_SYNC_DONE", resourceCulture);
            }
        }
        
        internal static string UI_SYNCING {
            get {
                return ResourceManager.GetString("UI_SYNCING", resourceCulture);
            }
        }
        
        internal static string UI_TAC {
            get {
                return ResourceManager.GetString("UI_TAC", resourceCulture);
            }
        }
        
        internal static string UI_TAC_STATEMENT {
            get {
                return ResourceManager.GetString("UI_TAC_STATEMENT", resourceCulture);
            }
        }
        
        internal static string UI_TAGS {
            get {
                return ResourceManager.GetString("UI_TAGS", resourceCulture);
            }
        }
        
        internal static string UI_TAGS_TEXT {
            get {
                return ResourceManager.GetString("UI_TAGS_TEXT", resourceCulture);
            }
        }
        
        internal static string UI_TAKE_PHOTOS {
            get {
                return ResourceManager.GetString("UI_TAKE_PHOTOS", resourceCulture);
            }
        }
        
        internal static string UI_TASK {
            get {
                return ResourceManager.GetString("UI_TASK", resourceCulture);
            }
        }
        
        internal static string UI_TASK_CELL_DETAIL_TEXT_FORMATTER {
            get {
                return ResourceManager.GetString("UI_TASK_CELL_DETAIL_TEXT_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_TASK_CLAIM_SUCCESS {
            get {
                return ResourceManager.GetString("UI_TASK_CLAIM_SUCCESS", resourceCulture);
            }
        }
        
        internal static string UI_TASK_CLAIMABLE_TITLE {
            get {
                return ResourceManager.GetString("UI_TASK_CLAIMABLE_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_TASK_COMPLETE_SUCCESS {
            get {
                return ResourceManager.GetString("UI_TASK_COMPLETE_SUCCESS", resourceCulture);
            }
        }
        
        internal static string UI_TASK_EDIT_DUE_DATE_SUCCESS {
            get {
                return ResourceManager.GetString("UI_TASK_EDIT_DUE_DATE_SUCCESS", resourceCulture);
            }
        }
        
        internal static string UI_TASK_HIGH_PRIORITY {
            get {
                return ResourceManager.GetString("UI_TASK_HIGH_PRIORITY", resourceCulture);
            }
        }
        
        internal static string UI_TASK_INFORMATION {
            get {
                return ResourceManager.GetString("UI_TASK_INFORMATION", resourceCulture);
            }
        }
        
        internal static string UI_TASK_INTERRUPTED {
            get {
                return ResourceManager.GetString("UI_TASK_INTERRUPTED", resourceCulture);
            }
        }
        
        internal static string UI_TASK_LOW_PRIORITY {
            get {
                return ResourceManager.GetString("UI_TASK_LOW_PRIORITY", resourceCulture);
            }
        }
        
        internal static string UI_TASK_MEDIUM_PRIORITY {
            get {
                return ResourceManager.GetString("UI_TASK_MEDIUM_PRIORITY", resourceCulture);
            }
        }
        
        internal static string UI_TASK_NO_PRIORITY {
            get {
                return ResourceManager.GetString("UI_TASK_NO_PRIORITY", resourceCulture);
            }
        }
        
        internal static string UI_TASK_REASSIGN_SUCCESS {
            get {
                return ResourceManager.GetString("UI_TASK_REASSIGN_SUCCESS", resourceCulture);
            }
        }
        
        internal static string UI_TASK_SAVED {
            get {
                return ResourceManager.GetString("UI_TASK_SAVED", resourceCulture);
            }
        }
        
        internal static string UI_TASK_TERMINATED {
            get {
                return ResourceManager.GetString("UI_TASK_TERMINATED", resourceCulture);
            }
        }
        
        internal static string UI_TASK_UNCLAIM_SUCCESS {
            get {
                return ResourceManager.GetString("UI_TASK_UNCLAIM_SUCCESS", resourceCulture);
            }
        }
        
        internal static string UI_TASK_URGENT_PRIORITY {
            get {
                return ResourceManager.GetString("UI_TASK_URGENT_PRIORITY", resourceCulture);
            }
        }
        
        internal static string UI_TASKS {
            get {
                return ResourceManager.GetString("UI_TASKS", resourceCulture);
            }
        }
        
        internal static string UI_TASKS_CLAIM_SUCCESS {
            get {
                return ResourceManager.GetString("UI_TASKS_CLAIM_SUCCESS", resourceCulture);
            }
        }
        
        internal static string UI_TASKS_CLAIM_SUCCESS_FORMATTER {
            get {
                return ResourceManager.GetString("UI_TASKS_CLAIM_SUCCESS_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_TASKS_COMPLETE_SUCCESS_FORMATTER {
            get {
                return ResourceManager.GetString("UI_TASKS_COMPLETE_SUCCESS_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_TASKS_EDIT_DUE_DATE_SUCCESS {
            get {
                return ResourceManager.GetString("UI_TASKS_EDIT_DUE_DATE_SUCCESS", resourceCulture);
            }
        }
        
        internal static string UI_TASKS_EDIT_DUE_DATE_SUCCESS_FORMATTER {
            get {
                return ResourceManager.GetString("UI_TASKS_EDIT_DUE_DATE_SUCCESS_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_TASKS_REASSIGN_SUCCESS {
            get {
                return ResourceManager.GetString("UI_TASKS_REASSIGN_SUCCESS", resourceCulture);
            }
        }
        
        internal static string UI_TASKS_REASSIGN_SUCCESS_FORMATTER {
            get {
                return ResourceManager.GetString("UI_TASKS_REASSIGN_SUCCESS_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_TASKS_UNCLAIM_SUCCESS {
            get {
                return ResourceManager.GetString("UI_TASKS_UNCLAIM_SUCCESS", resourceCulture);
            }
        }
        
        internal static string UI_TASKS_UNCLAIM_SUCCESS_FORMATTER {
            get {
                return ResourceManager.GetString("UI_TASKS_UNCLAIM_SUCCESS_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_TEAM {
            get {
                return ResourceManager.GetString("UI_TEAM", resourceCulture);
            }
        }
        
        internal static string UI_TEAM_TASKS {
            get {
                return ResourceManager.GetString("UI_TEAM_TASKS", resourceCulture);
            }
        }
        
        internal static string UI_TEMPLATE {
            get {
                return ResourceManager.GetString("UI_TEMPLATE", resourceCulture);
            }
        }
        
        internal static string UI_TERMS_CONDITIONS_TITLE {
            get {
                return ResourceManager.GetString("UI_TERMS_CONDITIONS_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_TEXT {
            get {
                return ResourceManager.GetString("UI_TEXT", resourceCulture);
            }
        }
        
        internal static string UI_THIRD_PARTY {
            get {
                return ResourceManager.GetString("UI_THIRD_PARTY", resourceCulture);
            }
        }
        
        internal static string UI_THIS_MONTH {
            get {
                return ResourceManager.GetString("UI_THIS_MONTH", resourceCulture);
            }
        }
        
        internal static string UI_THIS_WEEK {
            get {
                return ResourceManager.GetString("UI_THIS_WEEK", resourceCulture);
            }
        }
        
        internal static string UI_THUMBPRINT {
            get {
                return ResourceManager.GetString("UI_THUMBPRINT", resourceCulture);
            }
        }
        
        internal static string UI_TIME_AGO_STR {
            get {
                return ResourceManager.GetString("UI_TIME_AGO_STR", resourceCulture);
            }
        }
        
        internal static string UI_TIME_FUTURE {
            get {
                return ResourceManager.GetString("UI_TIME_FUTURE", resourceCulture);
            }
        }
        
        internal static string UI_TIME_LESS_THAN_ONE_MIN {
            get {
                return ResourceManager.GetString("UI_TIME_LESS_THAN_ONE_MIN", resourceCulture);
            }
        }
        
        internal static string UI_TIME_UNIT_DAY {
            get {
                return ResourceManager.GetString("UI_TIME_UNIT_DAY", resourceCulture);
            }
        }
        
        internal static string UI_TIME_UNIT_HOUR {
            get {
                return ResourceManager.GetString("UI_TIME_UNIT_HOUR", resourceCulture);
            }
        }
        
        internal static string UI_TIME_UNIT_MINUTE {
            get {
                return ResourceManager.GetString("UI_TIME_UNIT_MINUTE", resourceCulture);
            }
        }
        
        internal static string UI_TIME_UNIT_MONTHS {
            get {
                return ResourceManager.GetString("UI_TIME_UNIT_MONTHS", resourceCulture);
            }
        }
        
        internal static string UI_TIME_UNIT_SECOND {
            get {
                return ResourceManager.GetString("UI_TIME_UNIT_SECOND", resourceCulture);
            }
        }
        
        internal static string UI_TIME_UNIT_SECONDS {
            get {
                return ResourceManager.GetString("UI_TIME_UNIT_SECONDS", resourceCulture);
            }
        }
        
        internal static string UI_TIME_UNIT_SECONDS_TWO {
            get {
                return ResourceManager.GetString("UI_TIME_UNIT_SECONDS_TWO", resourceCulture);
            }
        }
        
        internal static string UI_TIME_UNIT_YEARS {
            get {
                return ResourceManager.GetString("UI_TIME_UNIT_YEARS", resourceCulture);
            }
        }
        
        internal static string UI_TIME_YESTERDAY {
            get {
                return ResourceManager.GetString("UI_TIME_YESTERDAY", resourceCulture);
            }
        }
        
        internal static string UI_TIMEAGO_BY {
            get {
                return ResourceManager.GetString("UI_TIMEAGO_BY", resourceCulture);
            }
        }
        
        internal static string UI_TIMEAGO_TWO_DAYS {
            get {
                return ResourceManager.GetString("UI_TIMEAGO_TWO_DAYS", resourceCulture);
            }
        }
        
        internal static string UI_TIMEAGO_TWO_HOURS {
            get {
                return ResourceManager.GetString("UI_TIMEAGO_TWO_HOURS", resourceCulture);
            }
        }
        
        internal static string UI_TIMEAGO_TWO_MINUTES {
            get {
                return ResourceManager.GetString("UI_TIMEAGO_TWO_MINUTES", resourceCulture);
            }
        }
        
        internal static string UI_TIMEAGO_TWO_MONTHS {
            get {
                return ResourceManager.GetString("UI_TIMEAGO_TWO_MONTHS", resourceCulture);
            }
        }
        
        internal static string UI_TIMEAGO_TWO_WEEKS {
            get {
                return ResourceManager.GetString("UI_TIMEAGO_TWO_WEEKS", resourceCulture);
            }
        }
        
        internal static string UI_TIMEAGO_TWO_YEARS {
            get {
                return ResourceManager.GetString("UI_TIMEAGO_TWO_YEARS", resourceCulture);
            }
        }
        
        internal static string UI_TIMELINE {
            get {
                return ResourceManager.GetString("UI_TIMELINE", resourceCulture);
            }
        }
        
        internal static string UI_TITLE_FOLDER {
            get {
                return ResourceManager.GetString("UI_TITLE_FOLDER", resourceCulture);
            }
        }
        
        internal static string UI_TO {
            get {
                return ResourceManager.GetString("UI_TO", resourceCulture);
            }
        }
        
        internal static string UI_TO_TITLE {
            get {
                return ResourceManager.GetString("UI_TO_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_TODAY {
            get {
                return ResourceManager.GetString("UI_TODAY", resourceCulture);
            }
        }
        
        internal static string UI_TOGGLE_ANNOTATION_LIST {
            get {
                return ResourceManager.GetString("UI_TOGGLE_ANNOTATION_LIST", resourceCulture);
            }
        }
        
        internal static string UI_TOKEN_COUNT_FRIENDLYNAME {
            get {
                return ResourceManager.GetString("UI_TOKEN_COUNT_FRIENDLYNAME", resourceCulture);
            }
        }
        
        internal static string UI_TOKEN_DATE_FRIENDLYNAME {
            get {
                return ResourceManager.GetString("UI_TOKEN_DATE_FRIENDLYNAME", resourceCulture);
            }
        }
        
        internal static string UI_TOKEN_DATETIME_FRIENDLYNAME {
            get {
                return ResourceManager.GetString("UI_TOKEN_DATETIME_FRIENDLYNAME", resourceCulture);
            }
        }
        
        internal static string UI_TOKEN_DEVICE_NAME_FRIENDLYNAME {
            get {
                return ResourceManager.GetString("UI_TOKEN_DEVICE_NAME_FRIENDLYNAME", resourceCulture);
            }
        }
        
        internal static string UI_TOKEN_FILE_EXTENSION_FRIENDLYNAME {
            get {
                return ResourceManager.GetString("UI_TOKEN_FILE_EXTENSION_FRIENDLYNAME", resourceCulture);
            }
        }
        
        internal static string UI_TOKEN_FILE_MODIFIED_FRIENDLYNAME {
            get {
                return ResourceManager.GetString("UI_TOKEN_FILE_MODIFIED_FRIENDLYNAME", resourceCulture);
            }
        }
        
        internal static string UI_TOKEN_FILENAME_FRIENDLYNAME {
            get {
                return ResourceManager.GetString("UI_TOKEN_FILENAME_FRIENDLYNAME", resourceCulture);
            }
        }
        
        internal static string UI_TOKEN_GCOUNT_FRIENDLYNAME {
            get {
                return ResourceManager.GetString("UI_TOKEN_GCOUNT_FRIENDLYNAME", resourceCulture);
            }
        }
        
        internal static string UI_TOKEN_GEOLOCATION_FRIENDLYNAME {
            get {
                return ResourceManager.GetString("UI_TOKEN_GEOLOCATION_FRIENDLYNAME", resourceCulture);
            }
        }
        
        internal static string UI_TOKEN_ID_FRIENDLYNAME {
            get {
                return ResourceManager.GetString("UI_TOKEN_ID_FRIENDLYNAME", resourceCulture);
            }
        }
        
        internal static string UI_TOKEN_LIST_TITLE {
            get {
                return ResourceManager.GetString("UI_TOKEN_LIST_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_TOKEN_NAME_FRIENDLYNAME {
            get {
                return ResourceManager.GetString("UI_TOKEN_NAME_FRIENDLYNAME", resourceCulture);
            }
        }
        
        internal static string UI_TOKEN_OPERATING_SYSTEM_FRIENDLYNAME {
            get {
                return ResourceManager.GetString("UI_TOKEN_OPERATING_SYSTEM_FRIENDLYNAME", resourceCulture);
            }
        }
        
        internal static string UI_TOKEN_PARENT_FRIENDLYNAME {
            get {
                return ResourceManager.GetString("UI_TOKEN_PARENT_FRIENDLYNAME", resourceCulture);
            }
        }
        
        internal static string UI_TOKEN_PARENTID_FRIENDLYNAME {
            get {
                return ResourceManager.GetString("UI_TOKEN_PARENTID_FRIENDLYNAME", resourceCulture);
            }
        }
        
        internal static string UI_TOKEN_PARENTNAME_FRIENDLYNAME {
            get {
                return ResourceManager.GetString("UI_TOKEN_PARENTNAME_FRIENDLYNAME", resourceCulture);
            }
        }
        
        internal static string UI_TOKEN_TIME_FRIENDLYNAME {
            get {
                return ResourceManager.GetString("UI_TOKEN_TIME_FRIENDLYNAME", resourceCulture);
            }
        }
        
        internal static string UI_TOKEN_USERNAME_FRIENDLYNAME {
            get {
                return ResourceManager.GetString("UI_TOKEN_USERNAME_FRIENDLYNAME", resourceCulture);
            }
        }
        
        internal static string UI_TOMORROW {
            get {
                return ResourceManager.GetString("UI_TOMORROW", resourceCulture);
            }
        }
        
        internal static string UI_TOP_SEARCH_RESULTS {
            get {
                return ResourceManager.GetString("UI_TOP_SEARCH_RESULTS", resourceCulture);
            }
        }
        
        internal static string UI_TOUCHID_AUTHENTICATE {
            get {
                return ResourceManager.GetString("UI_TOUCHID_AUTHENTICATE", resourceCulture);
            }
        }
        
        internal static string UI_TOUCHID_BIOMETRICS_SIGN_OUT {
            get {
                return ResourceManager.GetString("UI_TOUCHID_BIOMETRICS_SIGN_OUT", resourceCulture);
            }
        }
        
        internal static string UI_TOUCHID_CHANGED_LOGIN {
            get {
                return ResourceManager.GetString("UI_TOUCHID_CHANGED_LOGIN", resourceCulture);
            }
        }
        
        internal static string UI_TOUCHID_CHANGED_LOGIN_CLOUD {
            get {
                return ResourceManager.GetString("UI_TOUCHID_CHANGED_LOGIN_CLOUD", resourceCulture);
            }
        }
        
        internal static string UI_TOUCHID_CHECK {
            get {
                return ResourceManager.GetString("UI_TOUCHID_CHECK", resourceCulture);
            }
        }
        
        internal static string UI_TOUCHID_CLOUD_BIOMETRICS_SIGN_OUT {
            get {
                return ResourceManager.GetString("UI_TOUCHID_CLOUD_BIOMETRICS_SIGN_OUT", resourceCulture);
            }
        }
        
        internal static string UI_TOUCHID_CLOUD_SESSIONKEY_ERROR {
            get {
                return ResourceManager.GetString("UI_TOUCHID_CLOUD_SESSIONKEY_ERROR", resourceCulture);
            }
        }
        
        internal static string UI_TOUCHID_CLOUD_USERKEY_ERROR {
            get {
                return ResourceManager.GetString("UI_TOUCHID_CLOUD_USERKEY_ERROR", resourceCulture);
            }
        }
        
        internal static string UI_TOUCHID_DISABLE {
            get {
                return ResourceManager.GetString("UI_TOUCHID_DISABLE", resourceCulture);
            }
        }
        
        internal static string UI_TOUCHID_ENABLE {
            get {
                return ResourceManager.GetString("UI_TOUCHID_ENABLE", resourceCulture);
            }
        }
        
        internal static string UI_TOUCHID_ENROLL_REQUIRED {
            get {
                return ResourceManager.GetString("UI_TOUCHID_ENROLL_REQUIRED", resourceCulture);
            }
        }
        
        internal static string UI_TOUCHID_ENTER_PASSWORD {
            get {
                return ResourceManager.GetString("UI_TOUCHID_ENTER_PASSWORD", resourceCulture);
            }
        }
        
        internal static string UI_TOUCHID_LOCKED {
            get {
                return ResourceManager.GetString("UI_TOUCHID_LOCKED", resourceCulture);
            }
        }
        
        internal static string UI_TOUCHID_NO_PASSCODE {
            get {
                return ResourceManager.GetString("UI_TOUCHID_NO_PASSCODE", resourceCulture);
            }
        }
        
        internal static string UI_TOUCHID_NOTE {
            get {
                return ResourceManager.GetString("UI_TOUCHID_NOTE", resourceCulture);
            }
        }
        
        internal static string UI_TOUCHID_OFFLINE {
            get {
                return ResourceManager.GetString("UI_TOUCHID_OFFLINE", resourceCulture);
            }
        }
        
        internal static string UI_TOUCHID_OPTIN {
            get {
                return ResourceManager.GetString("UI_TOUCHID_OPTIN", resourceCulture);
            }
        }
        
        internal static string UI_TOUCHID_OPTION_DISABLE {
            get {
                return ResourceManager.GetString("UI_TOUCHID_OPTION_DISABLE", resourceCulture);
            }
        }
        
        internal static string UI_TOUCHID_OPTION_ENABLE {
            get {
                return ResourceManager.GetString("UI_TOUCHID_OPTION_ENABLE", resourceCulture);
            }
        }
        
        internal static string UI_TOUCHID_SETUP {
            get {
                return ResourceManager.GetString("UI_TOUCHID_SETUP", resourceCulture);
            }
        }
        
        internal static string UI_TOUCHID_TITLE {
            get {
                return ResourceManager.GetString("UI_TOUCHID_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_TRACK_ALL_DOCUMENT {
            get {
                return ResourceManager.GetString("UI_TRACK_ALL_DOCUMENT", resourceCulture);
            }
        }
        
        internal static string UI_TRY_AGAIN_IN_AN_HOUR {
            get {
                return ResourceManager.GetString("UI_TRY_AGAIN_IN_AN_HOUR", resourceCulture);
            }
        }
        
        internal static string UI_TRY_AGAIN_NOW {
            get {
                return ResourceManager.GetString("UI_TRY_AGAIN_NOW", resourceCulture);
            }
        }
        
        internal static string UI_TRY_AGAIN_UPON_SIGNIN {
            get {
                return ResourceManager.GetString("UI_TRY_AGAIN_UPON_SIGNIN", resourceCulture);
            }
        }
        
        internal static string UI_TRY_DEMO_SITE {
            get {
                return ResourceManager.GetString("UI_TRY_DEMO_SITE", resourceCulture);
            }
        }
        
        internal static string UI_TURN_OFF_PASSCODE {
            get {
                return ResourceManager.GetString("UI_TURN_OFF_PASSCODE", resourceCulture);
            }
        }
        
        internal static string UI_TURN_ON_PASSCODE {
            get {
                return ResourceManager.GetString("UI_TURN_ON_PASSCODE", resourceCulture);
            }
        }
        
        internal static string UI_TUTORIAL_DONE {
            get {
                return ResourceManager.GetString("UI_TUTORIAL_DONE", resourceCulture);
            }
        }
        
        internal static string UI_TUTORIAL_TEXT1 {
            get {
                return ResourceManager.GetString("UI_TUTORIAL_TEXT1", resourceCulture);
            }
        }
        
        internal static string UI_TUTORIAL_TEXT2 {
            get {
                return ResourceManager.GetString("UI_TUTORIAL_TEXT2", resourceCulture);
            }
        }
        
        internal static string UI_TUTORIAL_TEXT3 {
            get {
                return ResourceManager.GetString("UI_TUTORIAL_TEXT3", resourceCulture);
            }
        }
        
        internal static string UI_TUTORIAL_TEXT4 {
            get {
                return ResourceManager.GetString("UI_TUTORIAL_TEXT4", resourceCulture);
            }
        }
        
        internal static string UI_TUTORIAL_TITLE1 {
            get {
                return ResourceManager.GetString("UI_TUTORIAL_TITLE1", resourceCulture);
            }
        }
        
        internal static string UI_TUTORIAL_TITLE2 {
            get {
                return ResourceManager.GetString("UI_TUTORIAL_TITLE2", resourceCulture);
            }
        }
        
        internal static string UI_TUTORIAL_TITLE3 {
            get {
                return ResourceManager.GetString("UI_TUTORIAL_TITLE3", resourceCulture);
            }
        }
        
        internal static string UI_TUTORIAL_TITLE4 {
            get {
                return ResourceManager.GetString("UI_TUTORIAL_TITLE4", resourceCulture);
            }
        }
        
        internal static string UI_TYPE {
            get {
                return ResourceManager.GetString("UI_TYPE", resourceCulture);
            }
        }
        
        internal static string UI_TYPE_SEARCH_TERM {
            get {
                return ResourceManager.GetString("UI_TYPE_SEARCH_TERM", resourceCulture);
            }
        }
        
        internal static string UI_TYPE_YOUR_NAME_HERE {
            get {
                return ResourceManager.GetString("UI_TYPE_YOUR_NAME_HERE", resourceCulture);
            }
        }
        
        internal static string UI_UNCLAIM_CONFIRMATION {
            get {
                return ResourceManager.GetString("UI_UNCLAIM_CONFIRMATION", resourceCulture);
            }
        }
        
        internal static string UI_UNCLAIM_DISCARD_DRAFT_WARNING {
            get {
                return ResourceManager.GetString("UI_UNCLAIM_DISCARD_DRAFT_WARNING", resourceCulture);
            }
        }
        
        internal static string UI_UNDERLINE {
            get {
                return ResourceManager.GetString("UI_UNDERLINE", resourceCulture);
            }
        }
        
        internal static string UI_UNDO {
            get {
                return ResourceManager.GetString("UI_UNDO", resourceCulture);
            }
        }
        
        internal static string UI_UNDOCHECKOUT_MESSAGE {
            get {
                return ResourceManager.GetString("UI_UNDOCHECKOUT_MESSAGE", resourceCulture);
            }
        }
        
        internal static string UI_UNDOCHECKOUTDOCUMENT {
            get {
                return ResourceManager.GetString("UI_UNDOCHECKOUTDOCUMENT", resourceCulture);
            }
        }
        
        internal static string UI_UNINDENT {
            get {
                return ResourceManager.GetString("UI_UNINDENT", resourceCulture);
            }
        }
        
        internal static string UI_UNKNOWN {
            get {
                return ResourceManager.GetString("UI_UNKNOWN", resourceCulture);
            }
        }
        
        internal static string UI_UNKNOWN_SIZE {
            get {
                return ResourceManager.GetString("UI_UNKNOWN_SIZE", resourceCulture);
            }
        }
        
        internal static string UI_UNSAVED_ANNOTATION {
            get {
                return ResourceManager.GetString("UI_UNSAVED_ANNOTATION", resourceCulture);
            }
        }
        
        internal static string UI_UPDATE_LOOKUP_TABLES_TOAST {
            get {
                return ResourceManager.GetString("UI_UPDATE_LOOKUP_TABLES_TOAST", resourceCulture);
            }
        }
        
        internal static string UI_UPDATE_RELATED_TABLES {
            get {
                return ResourceManager.GetString("UI_UPDATE_RELATED_TABLES", resourceCulture);
            }
        }
        
        internal static string UI_UPLOAD {
            get {
                return ResourceManager.GetString("UI_UPLOAD", resourceCulture);
            }
        }
    }
}
