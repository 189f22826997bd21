namespace Obnevio.Mobile.Core.Resources {
    internal partial class Strings {
        
        internal static string UI_INSTANCE_AGOTYPE_THREEWEEKSAGO {
            get {
                return ResourceManager.GetString("UI_INSTANCE_AGOTYPE_THREEWEEKSAGO", resourceCulture);
            }
        }
        
        internal static string UI_INSTANCE_AGOTYPE_TODAY {
            get {
                return ResourceManager.GetString("UI_INSTANCE_AGOTYPE_TODAY", resourceCulture);
            }
        }
        
        internal static string UI_INSTANCE_AGOTYPE_TWOWEEKSAGO {
            get {
                return ResourceManager.GetString("UI_INSTANCE_AGOTYPE_TWOWEEKSAGO", resourceCulture);
            }
        }
        
        internal static string UI_INSTANCE_STATUS {
            get {
                return ResourceManager.GetString("UI_INSTANCE_STATUS", resourceCulture);
            }
        }
        
        internal static string UI_INSTANCE_STATUS_ARCHIVED {
            get {
                return ResourceManager.GetString("UI_INSTANCE_STATUS_ARCHIVED", resourceCulture);
            }
        }
        
        internal static string UI_INSTANCE_STATUS_CANCELED {
            get {
                return ResourceManager.GetString("UI_INSTANCE_STATUS_CANCELED", resourceCulture);
            }
        }
        
        internal static string UI_INSTANCE_STATUS_COMPLETE {
            get {
                return ResourceManager.GetString("UI_INSTANCE_STATUS_COMPLETE", resourceCulture);
            }
        }
        
        internal static string UI_INSTANCE_STATUS_RUNNING {
            get {
                return ResourceManager.GetString("UI_INSTANCE_STATUS_RUNNING", resourceCulture);
            }
        }
        
        internal static string UI_INSTANCE_STATUS_TERMINATEDBYERROR {
            get {
                return ResourceManager.GetString("UI_INSTANCE_STATUS_TERMINATEDBYERROR", resourceCulture);
            }
        }
        
        internal static string UI_INSTANCE_STATUS_UNSYNC {
            get {
                return ResourceManager.GetString("UI_INSTANCE_STATUS_UNSYNC", resourceCulture);
            }
        }
        
        internal static string UI_INSTRUCTIONS_LABEL {
            get {
                return ResourceManager.GetString("UI_INSTRUCTIONS_LABEL", resourceCulture);
            }
        }
        
        internal static string UI_INVALID {
            get {
                return ResourceManager.GetString("UI_INVALID", resourceCulture);
            }
        }
        
        internal static string UI_INVALID_BRIEFCASENAME {
            get {
                return ResourceManager.GetString("UI_INVALID_BRIEFCASENAME", resourceCulture);
            }
        }
        
        internal static string UI_INVALID_CHECKSUM_WARNING {
            get {
                return ResourceManager.GetString("UI_INVALID_CHECKSUM_WARNING", resourceCulture);
            }
        }
        
        internal static string UI_INVOLVING_ME {
            get {
                return ResourceManager.GetString("UI_INVOLVING_ME", resourceCulture);
            }
        }
        
        internal static string UI_INVOLVING_ME_UPPERCASE {
            get {
                return ResourceManager.GetString("UI_INVOLVING_ME_UPPERCASE", resourceCulture);
            }
        }
        
        internal static string UI_IO_EXCEPTION {
            get {
                return ResourceManager.GetString("UI_IO_EXCEPTION", resourceCulture);
            }
        }
        
        internal static string UI_IO_EXCEPTION_FILE {
            get {
                return ResourceManager.GetString("UI_IO_EXCEPTION_FILE", resourceCulture);
            }
        }
        
        internal static string UI_IS {
            get {
                return ResourceManager.GetString("UI_IS", resourceCulture);
            }
        }
        
        internal static string UI_ISSUED_BY {
            get {
                return ResourceManager.GetString("UI_ISSUED_BY", resourceCulture);
            }
        }
        
        internal static string UI_ISSUED_TO {
            get {
                return ResourceManager.GetString("UI_ISSUED_TO", resourceCulture);
            }
        }
        
        internal static string UI_ITALIC {
            get {
                return ResourceManager.GetString("UI_ITALIC", resourceCulture);
            }
        }
        
        internal static string UI_ITEM_IN_PROCESS {
            get {
                return ResourceManager.GetString("UI_ITEM_IN_PROCESS", resourceCulture);
            }
        }
        
        internal static string UI_JUMP_TO_PAGE {
            get {
                return ResourceManager.GetString("UI_JUMP_TO_PAGE", resourceCulture);
            }
        }
        
        internal static string UI_KEEP_EXISTING_DRAFT {
            get {
                return ResourceManager.GetString("UI_KEEP_EXISTING_DRAFT", resourceCulture);
            }
        }
        
        internal static string UI_KEEP_EXISTING_DRAFTS {
            get {
                return ResourceManager.GetString("UI_KEEP_EXISTING_DRAFTS", resourceCulture);
            }
        }
        
        internal static string UI_KEEP_HISTORY {
            get {
                return ResourceManager.GetString("UI_KEEP_HISTORY", resourceCulture);
            }
        }
        
        internal static string UI_KEY_SIZE {
            get {
                return ResourceManager.GetString("UI_KEY_SIZE", resourceCulture);
            }
        }
        
        internal static string UI_LABEL {
            get {
                return ResourceManager.GetString("UI_LABEL", resourceCulture);
            }
        }
        
        internal static string UI_OBNEVIO_CLOUD {
            get {
                return ResourceManager.GetString("UI_OBNEVIO_CLOUD", resourceCulture);
            }
        }
        
        internal static string UI_OBNEVIO_MOBILE {
            get {
                return ResourceManager.GetString("UI_OBNEVIO_MOBILE", resourceCulture);
            }
        }
        
        internal static string UI_OBNEVIO_OFFLINE {
            get {
                return ResourceManager.GetString("UI_OBNEVIO_OFFLINE", resourceCulture);
            }
        }
        
        internal static string UI_OBNEVIO_OFFLINE_FOLDER {
            get {
                return ResourceManager.GetString("UI_OBNEVIO_OFFLINE_FOLDER", resourceCulture);
            }
        }
        
        internal static string UI_OBNEVIO_REPOSITORY {
            get {
                return ResourceManager.GetString("UI_OBNEVIO_REPOSITORY", resourceCulture);
            }
        }
        
        internal static string UI_OBNEVIO_SERVER {
            get {
                return ResourceManager.GetString("UI_OBNEVIO_SERVER", resourceCulture);
            }
        }
        
        internal static string UI_LAST_MONTH {
            get {
                return ResourceManager.GetString("UI_LAST_MONTH", resourceCulture);
            }
        }
        
        internal static string UI_LASTNAME {
            get {
                return ResourceManager.GetString("UI_LASTNAME", resourceCulture);
            }
        }
        
        internal static string UI_LASTUPDATED {
            get {
                return ResourceManager.GetString("UI_LASTUPDATED", resourceCulture);
            }
        }
        
        internal static string UI_LASTWEEK {
            get {
                return ResourceManager.GetString("UI_LASTWEEK", resourceCulture);
            }
        }
        
        internal static string UI_LATER {
            get {
                return ResourceManager.GetString("UI_LATER", resourceCulture);
            }
        }
        
        internal static string UI_LATER_THIS_WEEK {
            get {
                return ResourceManager.GetString("UI_LATER_THIS_WEEK", resourceCulture);
            }
        }
        
        internal static string UI_LAYERS {
            get {
                return ResourceManager.GetString("UI_LAYERS", resourceCulture);
            }
        }
        
        internal static string UI_LEAVE_THIS_APP {
            get {
                return ResourceManager.GetString("UI_LEAVE_THIS_APP", resourceCulture);
            }
        }
        
        internal static string UI_LEFT {
            get {
                return ResourceManager.GetString("UI_LEFT", resourceCulture);
            }
        }
        
        internal static string UI_LESS_1KB {
            get {
                return ResourceManager.GetString("UI_LESS_1KB", resourceCulture);
            }
        }
        
        internal static string UI_LIBRARY {
            get {
                return ResourceManager.GetString("UI_LIBRARY", resourceCulture);
            }
        }
        
        internal static string UI_LIBRARY_LIST_TITLE {
            get {
                return ResourceManager.GetString("UI_LIBRARY_LIST_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_LINK_RELATION {
            get {
                return ResourceManager.GetString("UI_LINK_RELATION", resourceCulture);
            }
        }
        
        internal static string UI_LINKS {
            get {
                return ResourceManager.GetString("UI_LINKS", resourceCulture);
            }
        }
        
        internal static string UI_LINKS_COUNT {
            get {
                return ResourceManager.GetString("UI_LINKS_COUNT", resourceCulture);
            }
        }
        
        internal static string UI_LINKS_TEXT {
            get {
                return ResourceManager.GetString("UI_LINKS_TEXT", resourceCulture);
            }
        }
        
        internal static string UI_LIST {
            get {
                return ResourceManager.GetString("UI_LIST", resourceCulture);
            }
        }
        
        internal static string UI_LOADING {
            get {
                return ResourceManager.GetString("UI_LOADING", resourceCulture);
            }
        }
        
        internal static string UI_LOCAL_DOCUMENTS {
            get {
                return ResourceManager.GetString("UI_LOCAL_DOCUMENTS", resourceCulture);
            }
        }
        
        internal static string UI_LOCATION {
            get {
                return ResourceManager.GetString("UI_LOCATION", resourceCulture);
            }
        }
        
        internal static string UI_LOCATION_AND_VOLUME {
            get {
                return ResourceManager.GetString("UI_LOCATION_AND_VOLUME", resourceCulture);
            }
        }
        
        internal static string UI_LOCATION_DESCRIPTION {
            get {
                return ResourceManager.GetString("UI_LOCATION_DESCRIPTION", resourceCulture);
            }
        }
        
        internal static string UI_LOCATION_PROMPT {
            get {
                return ResourceManager.GetString("UI_LOCATION_PROMPT", resourceCulture);
            }
        }
        
        internal static string UI_LOCATION_SAVE_SUCCESS {
            get {
                return ResourceManager.GetString("UI_LOCATION_SAVE_SUCCESS", resourceCulture);
            }
        }
        
        internal static string UI_LOCK {
            get {
                return ResourceManager.GetString("UI_LOCK", resourceCulture);
            }
        }
        
        internal static string UI_LOG_IN {
            get {
                return ResourceManager.GetString("UI_LOG_IN", resourceCulture);
            }
        }
        
        internal static string UI_LOG_IN_AS_FORMATTER {
            get {
                return ResourceManager.GetString("UI_LOG_IN_AS_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_LOG_IN_OBNEVIO {
            get {
                return ResourceManager.GetString("UI_LOG_IN_OBNEVIO", resourceCulture);
            }
        }
        
        internal static string UI_LOG_OUT {
            get {
                return ResourceManager.GetString("UI_LOG_OUT", resourceCulture);
            }
        }
        
        internal static string UI_LOG_OUT_CAP {
            get {
                return ResourceManager.GetString("UI_LOG_OUT_CAP", resourceCulture);
            }
        }
        
        internal static string UI_LOGGING_IN {
            get {
                return ResourceManager.GetString("UI_LOGGING_IN", resourceCulture);
            }
        }
        
        internal static string UI_LOGIN_REQUIRED {
            get {
                return ResourceManager.GetString("UI_LOGIN_REQUIRED", resourceCulture);
            }
        }
        
        internal static string UI_LOGIN_STEP_ONE_FORMS {
            get {
                return ResourceManager.GetString("UI_LOGIN_STEP_ONE_FORMS", resourceCulture);
            }
        }
        
        internal static string UI_LOGIN_STEP_TWO_REPO {
            get {
                return ResourceManager.GetString("UI_LOGIN_STEP_TWO_REPO", resourceCulture);
            }
        }
        
        internal static string UI_LOW_QUALITY {
            get {
                return ResourceManager.GetString("UI_LOW_QUALITY", resourceCulture);
            }
        }
        
        internal static string UI_MAKE_OFFLINE {
            get {
                return ResourceManager.GetString("UI_MAKE_OFFLINE", resourceCulture);
            }
        }
        
        internal static string UI_MANUALLY_CROPPING {
            get {
                return ResourceManager.GetString("UI_MANUALLY_CROPPING", resourceCulture);
            }
        }
        
        internal static string UI_MAP {
            get {
                return ResourceManager.GetString("UI_MAP", resourceCulture);
            }
        }
        
        internal static string UI_MAP_BETA {
            get {
                return ResourceManager.GetString("UI_MAP_BETA", resourceCulture);
            }
        }
        
        internal static string UI_MAPS_FEATURE_INTRODUCTION {
            get {
                return ResourceManager.GetString("UI_MAPS_FEATURE_INTRODUCTION", resourceCulture);
            }
        }
        
        internal static string UI_MERCHANT_ID {
            get {
                return ResourceManager.GetString("UI_MERCHANT_ID", resourceCulture);
            }
        }
        
        internal static string UI_MESSAGE_PLACEHOLDER {
            get {
                return ResourceManager.GetString("UI_MESSAGE_PLACEHOLDER", resourceCulture);
            }
        }
        
        internal static string UI_MESSAGE_TITLE {
            get {
                return ResourceManager.GetString("UI_MESSAGE_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_METADATA {
            get {
                return ResourceManager.GetString("UI_METADATA", resourceCulture);
            }
        }
        
        internal static string UI_METADATA_CANCEL_TITLE {
            get {
                return ResourceManager.GetString("UI_METADATA_CANCEL_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_MICROPHONE_ACCESS_DENIED_ERROR {
            get {
                return ResourceManager.GetString("UI_MICROPHONE_ACCESS_DENIED_ERROR", resourceCulture);
            }
        }
        
        internal static string UI_MINUTES {
            get {
                return ResourceManager.GetString("UI_MINUTES", resourceCulture);
            }
        }
        
        internal static string UI_MODIFIED {
            get {
                return ResourceManager.GetString("UI_MODIFIED", resourceCulture);
            }
        }
        
        internal static string UI_MODIFIED_FORMATTER {
            get {
                return ResourceManager.GetString("UI_MODIFIED_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_MORE {
            get {
                return ResourceManager.GetString("UI_MORE", resourceCulture);
            }
        }
        
        internal static string UI_MOVE {
            get {
                return ResourceManager.GetString("UI_MOVE", resourceCulture);
            }
        }
        
        internal static string UI_MOVE_OR_COPY {
            get {
                return ResourceManager.GetString("UI_MOVE_OR_COPY", resourceCulture);
            }
        }
        
        internal static string UI_MOVE_TO {
            get {
                return ResourceManager.GetString("UI_MOVE_TO", resourceCulture);
            }
        }
        
        internal static string UI_MSG_FILEUPLOAD {
            get {
                return ResourceManager.GetString("UI_MSG_FILEUPLOAD", resourceCulture);
            }
        }
        
        internal static string UI_MSG_NEWVERSION {
            get {
                return ResourceManager.GetString("UI_MSG_NEWVERSION", resourceCulture);
            }
        }
        
        internal static string UI_MULTI_MEMBERS_FORMATTER {
            get {
                return ResourceManager.GetString("UI_MULTI_MEMBERS_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_MULTI_TASK_REASSIGNED_FORMATTER {
            get {
                return ResourceManager.GetString("UI_MULTI_TASK_REASSIGNED_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_MULTIPLE_DOCUMENTS_SELECTED {
            get {
                return ResourceManager.GetString("UI_MULTIPLE_DOCUMENTS_SELECTED", resourceCulture);
            }
        }
        
        internal static string UI_MULTIPLE_ENTRIES {
            get {
                return ResourceManager.GetString("UI_MULTIPLE_ENTRIES", resourceCulture);
            }
        }
        
        internal static string UI_MULTIPLE_TASKS_SELECTED_FORMATTER {
            get {
                return ResourceManager.GetString("UI_MULTIPLE_TASKS_SELECTED_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_MY_ALBUMS {
            get {
                return ResourceManager.GetString("UI_MY_ALBUMS", resourceCulture);
            }
        }
        
        internal static string UI_MY_DRAFTS {
            get {
                return ResourceManager.GetString("UI_MY_DRAFTS", resourceCulture);
            }
        }
        
        internal static string UI_MY_TASKS {
            get {
                return ResourceManager.GetString("UI_MY_TASKS", resourceCulture);
            }
        }
        
        internal static string UI_MY_TASKS_UPPERCASE {
            get {
                return ResourceManager.GetString("UI_MY_TASKS_UPPERCASE", resourceCulture);
            }
        }
        
        internal static string UI_NAME {
            get {
                return ResourceManager.GetString("UI_NAME", resourceCulture);
            }
        }
        
        internal static string UI_NEARBY_FILES {
            get {
                return ResourceManager.GetString("UI_NEARBY_FILES", resourceCulture);
            }
        }
        
        internal static string UI_NEW_BRIEFCASE {
            get {
                return ResourceManager.GetString("UI_NEW_BRIEFCASE", resourceCulture);
            }
        }
        
        internal static string UI_NEW_CAMERA {
            get {
                return ResourceManager.GetString("UI_NEW_CAMERA", resourceCulture);
            }
        }
        
        internal static string UI_NEW_DEMO_ACCOUNT {
            get {
                return ResourceManager.GetString("UI_NEW_DEMO_ACCOUNT", resourceCulture);
            }
        }
        
        internal static string UI_NEW_DOC_CANCEL_TITLE {
            get {
                return ResourceManager.GetString("UI_NEW_DOC_CANCEL_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_NEW_DOCUMENT {
            get {
                return ResourceManager.GetString("UI_NEW_DOCUMENT", resourceCulture);
            }
        }
        
        internal static string UI_NEW_DOCUMENT_VERSION_MESSAGE {
            get {
                return ResourceManager.GetString("UI_NEW_DOCUMENT_VERSION_MESSAGE", resourceCulture);
            }
        }
        
        internal static string UI_NEW_EDOC {
            get {
                return ResourceManager.GetString("UI_NEW_EDOC", resourceCulture);
            }
        }
        
        internal static string UI_NEW_FOLDER {
            get {
                return ResourceManager.GetString("UI_NEW_FOLDER", resourceCulture);
            }
        }
        
        internal static string UI_NEW_FOLDER_NAME {
            get {
                return ResourceManager.GetString("UI_NEW_FOLDER_NAME", resourceCulture);
            }
        }
        
        internal static string UI_NEW_GOOGLE_DRIVE {
            get {
                return ResourceManager.GetString("UI_NEW_GOOGLE_DRIVE", resourceCulture);
            }
        }
        
        internal static string UI_NEW_LIBRARY {
            get {
                return ResourceManager.GetString("UI_NEW_LIBRARY", resourceCulture);
            }
        }
        
        internal static string UI_NEW_LIBRARY_DEFAULT {
            get {
                return ResourceManager.GetString("UI_NEW_LIBRARY_DEFAULT", resourceCulture);
            }
        }
        
        internal static string UI_NEW_LIBRARY_NAME {
            get {
                return ResourceManager.GetString("UI_NEW_LIBRARY_NAME", resourceCulture);
            }
        }
        
        internal static string UI_NEW_MESSAGE {
            get {
                return ResourceManager.GetString("UI_NEW_MESSAGE", resourceCulture);
            }
        }
        
        internal static string UI_NEW_ONE_DRIVE {
            get {
                return ResourceManager.GetString("UI_NEW_ONE_DRIVE", resourceCulture);
            }
        }
        
        internal static string UI_NEW_ONE_DRIVE_BUSINESS {
            get {
                return ResourceManager.GetString("UI_NEW_ONE_DRIVE_BUSINESS", resourceCulture);
            }
        }
        
        internal static string UI_NEW_PASSWORD {
            get {
                return ResourceManager.GetString("UI_NEW_PASSWORD", resourceCulture);
            }
        }
        
        internal static string UI_NEW_PHOTO {
            get {
                return ResourceManager.GetString("UI_NEW_PHOTO", resourceCulture);
            }
        }
        
        internal static string UI_NEW_SCAN {
            get {
                return ResourceManager.GetString("UI_NEW_SCAN", resourceCulture);
            }
        }
        
        internal static string UI_NEW_TEXT {
            get {
                return ResourceManager.GetString("UI_NEW_TEXT", resourceCulture);
            }
        }
        
        internal static string UI_NEW_TO_OBNEVIO {
            get {
                return ResourceManager.GetString("UI_NEW_TO_OBNEVIO", resourceCulture);
            }
        }
        
        internal static string UI_NEXT {
            get {
                return ResourceManager.GetString("UI_NEXT", resourceCulture);
            }
        }
        
        internal static string UI_NEXT_STEP {
            get {
                return ResourceManager.GetString("UI_NEXT_STEP", resourceCulture);
            }
        }
        
        internal static string UI_NO {
            get {
                return ResourceManager.GetString("UI_NO", resourceCulture);
            }
        }
        
        internal static string UI_NO_ANNOTATION {
            get {
                return ResourceManager.GetString("UI_NO_ANNOTATION", resourceCulture);
            }
        }
        
        internal static string UI_NO_DUE_DATE {
            get {
                return ResourceManager.GetString("UI_NO_DUE_DATE", resourceCulture);
            }
        }
        
        internal static string UI_NO_DUE_DATE_SPECIFIED {
            get {
                return ResourceManager.GetString("UI_NO_DUE_DATE_SPECIFIED", resourceCulture);
            }
        }
        
        internal static string UI_NO_FAVORITES_FOUND {
            get {
                return ResourceManager.GetString("UI_NO_FAVORITES_FOUND", resourceCulture);
            }
        }
        
        internal static string UI_NO_FORM_DRAFTS_FOUND {
            get {
                return ResourceManager.GetString("UI_NO_FORM_DRAFTS_FOUND", resourceCulture);
            }
        }
        
        internal static string UI_NO_FORMS_FOUND {
            get {
                return ResourceManager.GetString("UI_NO_FORMS_FOUND", resourceCulture);
            }
        }
        
        internal static string UI_NO_FORMS_FOUND_SEARCH {
            get {
                return ResourceManager.GetString("UI_NO_FORMS_FOUND_SEARCH", resourceCulture);
            }
        }
        
        internal static string UI_NO_HISTORY_FOUND_SEARCH {
            get {
                return ResourceManager.GetString("UI_NO_HISTORY_FOUND_SEARCH", resourceCulture);
            }
        }
        
        internal static string UI_NO_IMAGE {
            get {
                return ResourceManager.GetString("UI_NO_IMAGE", resourceCulture);
            }
        }
        
        internal static string UI_NO_LINK {
            get {
                return ResourceManager.GetString("UI_NO_LINK", resourceCulture);
            }
        }
        
        internal static string UI_NO_MATCH_FOUND {
            get {
                return ResourceManager.GetString("UI_NO_MATCH_FOUND", resourceCulture);
            }
        }
        
        internal static string UI_NO_NEARBY_DOCUMENTS {
            get {
                return ResourceManager.GetString("UI_NO_NEARBY_DOCUMENTS", resourceCulture);
            }
        }
        
        internal static string UI_NO_RESULTS_FOUND {
            get {
                return ResourceManager.GetString("UI_NO_RESULTS_FOUND", resourceCulture);
            }
        }
        
        internal static string UI_NO_TAGS {
            get {
                return ResourceManager.GetString("UI_NO_TAGS", resourceCulture);
            }
        }
        
        internal static string UI_NO_TASK_FOUND_SEARCH {
            get {
                return ResourceManager.GetString("UI_NO_TASK_FOUND_SEARCH", resourceCulture);
            }
        }
        
        internal static string UI_NO_TEAM {
            get {
                return ResourceManager.GetString("UI_NO_TEAM", resourceCulture);
            }
        }
        
        internal static string UI_NO_TEAM_FOUND {
            get {
                return ResourceManager.GetString("UI_NO_TEAM_FOUND", resourceCulture);
            }
        }
        
        internal static string UI_NO_TEMPLATE_ASSIGNED {
            get {
                return ResourceManager.GetString("UI_NO_TEMPLATE_ASSIGNED", resourceCulture);
            }
        }
        
        internal static string UI_NO_TEMPLATE_SELECTED {
            get {
                return ResourceManager.GetString("UI_NO_TEMPLATE_SELECTED", resourceCulture);
            }
        }
        
        internal static string UI_NO_THANKS {
            get {
                return ResourceManager.GetString("UI_NO_THANKS", resourceCulture);
            }
        }
        
        internal static string UI_NOMATCHTAGS {
            get {
                return ResourceManager.GetString("UI_NOMATCHTAGS", resourceCulture);
            }
        }
        
        internal static string UI_NONCREATION_BF_TEMPLATE {
            get {
                return ResourceManager.GetString("UI_NONCREATION_BF_TEMPLATE", resourceCulture);
            }
        }
        
        internal static string UI_NONE {
            get {
                return ResourceManager.GetString("UI_NONE", resourceCulture);
            }
        }
        
        internal static string UI_NOT_GENERATE_OBNEVIO_PAGES {
            get {
                return ResourceManager.GetString("UI_NOT_GENERATE_OBNEVIO_PAGES", resourceCulture);
            }
        }
        
        internal static string UI_NOT_GENERATE_SEARCHABLE_TEXT {
            get {
                return ResourceManager.GetString("UI_NOT_GENERATE_SEARCHABLE_TEXT", resourceCulture);
            }
        }
        
        internal static string UI_NOTAGS_STRING {
            get {
                return ResourceManager.GetString("UI_NOTAGS_STRING", resourceCulture);
            }
        }
        
        internal static string UI_NUMBERS {
            get {
                return ResourceManager.GetString("UI_NUMBERS", resourceCulture);
            }
        }
        
        internal static string UI_OCR_LATER {
            get {
                return ResourceManager.GetString("UI_OCR_LATER", resourceCulture);
            }
        }
        
        internal static string UI_OCR_NOW {
            get {
                return ResourceManager.GetString("UI_OCR_NOW", resourceCulture);
            }
        }
        
        internal static string UI_OFF {
            get {
                return ResourceManager.GetString("UI_OFF", resourceCulture);
            }
        }
        
        internal static string UI_OFFICE_NOTE {
            get {
                return ResourceManager.GetString("UI_OFFICE_NOTE", resourceCulture);
            }
        }
        
        internal static string UI_OFFLINE {
            get {
                return ResourceManager.GetString("UI_OFFLINE", resourceCulture);
            }
        }
        
        internal static string UI_OFFLINE_COPIES {
            get {
                return ResourceManager.GetString("UI_OFFLINE_COPIES", resourceCulture);
            }
        }
        
        internal static string UI_OFFLINE_DRAFTS {
            get {
                return ResourceManager.GetString("UI_OFFLINE_DRAFTS", resourceCulture);
            }
        }
        
        internal static string UI_OFFLINE_EMPTY_INST1_ANDROID {
            get {
                return ResourceManager.GetString("UI_OFFLINE_EMPTY_INST1_ANDROID", resourceCulture);
            }
        }
        
        internal static string UI_OFFLINE_EMPTY_INST1_IOS {
            get {
                return ResourceManager.GetString("UI_OFFLINE_EMPTY_INST1_IOS", resourceCulture);
            }
        }
        
        internal static string UI_OFFLINE_EMPTY_INST2 {
            get {
                return ResourceManager.GetString("UI_OFFLINE_EMPTY_INST2", resourceCulture);
            }
        }
        
        internal static string UI_OFFLINE_EMPTY_INST3 {
            get {
                return ResourceManager.GetString("UI_OFFLINE_EMPTY_INST3", resourceCulture);
            }
        }
        
        internal static string UI_OFFLINE_FILES {
            get {
                return ResourceManager.GetString("UI_OFFLINE_FILES", resourceCulture);
            }
        }
        
        internal static string UI_OFFLINE_FORM_EXPIRED {
            get {
                return ResourceManager.GetString("UI_OFFLINE_FORM_EXPIRED", resourceCulture);
            }
        }
        
        internal static string UI_OFFLINE_FORMS {
            get {
                return ResourceManager.GetString("UI_OFFLINE_FORMS", resourceCulture);
            }
        }
        
        internal static string UI_OFFLINE_SUBMISSION_SAVED {
            get {
                return ResourceManager.GetString("UI_OFFLINE_SUBMISSION_SAVED", resourceCulture);
            }
        }
        
        internal static string UI_OFFLINE_SUBMISSION_SUBMITTED {
            get {
                return ResourceManager.GetString("UI_OFFLINE_SUBMISSION_SUBMITTED", resourceCulture);
            }
        }
        
        internal static string UI_OFFLINE_SUBMIT_HELP {
            get {
                return ResourceManager.GetString("UI_OFFLINE_SUBMIT_HELP", resourceCulture);
            }
        }
        
        internal static string UI_OFFLINE_TASK_OUTDATED {
            get {
                return ResourceManager.GetString("UI_OFFLINE_TASK_OUTDATED", resourceCulture);
            }
        }
        
        internal static string UI_OFFLINE_UPPERCASE {
            get {
                return ResourceManager.GetString("UI_OFFLINE_UPPERCASE", resourceCulture);
            }
        }
        
        internal static string UI_OK {
            get {
                return ResourceManager.GetString("UI_OK", resourceCulture);
            }
        }
        
        internal static string UI_OLD_PASSWORD {
            get {
                return ResourceManager.GetString("UI_OLD_PASSWORD", resourceCulture);
            }
        }
        
        internal static string UI_OLDER {
            get {
                return ResourceManager.GetString("UI_OLDER", resourceCulture);
            }
        }
        
        internal static string UI_ON {
            get {
                return ResourceManager.GetString("UI_ON", resourceCulture);
            }
        }
        
        internal static string UI_ON_DEVICE {
            get {
                return ResourceManager.GetString("UI_ON_DEVICE", resourceCulture);
            }
        }
        
        internal static string UI_ON_DEVICE_UPPERCASE {
            get {
                return ResourceManager.GetString("UI_ON_DEVICE_UPPERCASE", resourceCulture);
            }
        }
        
        internal static string UI_ONE_HIT {
            get {
                return ResourceManager.GetString("UI_ONE_HIT", resourceCulture);
            }
        }
        
        internal static string UI_ONE_MEMBER {
            get {
                return ResourceManager.GetString("UI_ONE_MEMBER", resourceCulture);
            }
        }
        
        internal static string UI_ONE_OTHER {
            get {
                return ResourceManager.GetString("UI_ONE_OTHER", resourceCulture);
            }
        }
        
        internal static string UI_ONE_TASK_REASSIGNED {
            get {
                return ResourceManager.GetString("UI_ONE_TASK_REASSIGNED", resourceCulture);
            }
        }
        
        internal static string UI_OPEN_DEMO {
            get {
                return ResourceManager.GetString("UI_OPEN_DEMO", resourceCulture);
            }
        }
        
        internal static string UI_OPEN_EDOC_WITH {
            get {
                return ResourceManager.GetString("UI_OPEN_EDOC_WITH", resourceCulture);
            }
        }
        
        internal static string UI_OPEN_EDOCS {
            get {
                return ResourceManager.GetString("UI_OPEN_EDOCS", resourceCulture);
            }
        }
        
        internal static string UI_OPEN_IN {
            get {
                return ResourceManager.GetString("UI_OPEN_IN", resourceCulture);
            }
        }
        
        internal static string UI_OPEN_IN_MAP {
            get {
                return ResourceManager.GetString("UI_OPEN_IN_MAP", resourceCulture);
            }
        }
        
        internal static string UI_OPEN_PAGES {
            get {
                return ResourceManager.GetString("UI_OPEN_PAGES", resourceCulture);
            }
        }
        
        internal static string UI_OPEN_TASK {
            get {
                return ResourceManager.GetString("UI_OPEN_TASK", resourceCulture);
            }
        }
        
        internal static string UI_OPEN_TEMPLATES_FIELDS {
            get {
                return ResourceManager.GetString("UI_OPEN_TEMPLATES_FIELDS", resourceCulture);
            }
        }
        
        internal static string UI_OPENING {
            get {
                return ResourceManager.GetString("UI_OPENING", resourceCulture);
            }
        }
        
        internal static string UI_ORGANIZATION {
            get {
                return ResourceManager.GetString("UI_ORGANIZATION", resourceCulture);
            }
        }
        
        internal static string UI_ORIGINAL {
            get {
                return ResourceManager.GetString("UI_ORIGINAL", resourceCulture);
            }
        }
    }
}
