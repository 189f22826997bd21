namespace Obnevio.Mobile.Core.Resources {
    internal partial class Strings {
        
        internal static string MSG_NUMBERBOX_INVALID {
            get {
                return ResourceManager.GetString("MSG_NUMBERBOX_INVALID", resourceCulture);
            }
        }
        
        internal static string MSG_OFFLINE_DELETE_DOC {
            get {
                return ResourceManager.GetString("MSG_OFFLINE_DELETE_DOC", resourceCulture);
            }
        }
        
        internal static string MSG_OFFLINE_DELETE_FOLDER {
            get {
                return ResourceManager.GetString("MSG_OFFLINE_DELETE_FOLDER", resourceCulture);
            }
        }
        
        internal static string MSG_OFFLINE_DELETE_MUTIPLE {
            get {
                return ResourceManager.GetString("MSG_OFFLINE_DELETE_MUTIPLE", resourceCulture);
            }
        }
        
        internal static string MSG_OFFLINE_DOC_CORRUPTED {
            get {
                return ResourceManager.GetString("MSG_OFFLINE_DOC_CORRUPTED", resourceCulture);
            }
        }
        
        internal static string MSG_OFFLINE_FORM_INSTANCE_REMOVE_CONFIRMATION {
            get {
                return ResourceManager.GetString("MSG_OFFLINE_FORM_INSTANCE_REMOVE_CONFIRMATION", resourceCulture);
            }
        }
        
        internal static string MSG_OFFLINE_FORM_REMOVE_CONFIRMATION {
            get {
                return ResourceManager.GetString("MSG_OFFLINE_FORM_REMOVE_CONFIRMATION", resourceCulture);
            }
        }
        
        internal static string MSG_OFFLINE_FORM_SUBMISSION_FAIL {
            get {
                return ResourceManager.GetString("MSG_OFFLINE_FORM_SUBMISSION_FAIL", resourceCulture);
            }
        }
        
        internal static string MSG_OFFLINE_FORM_SUBMISSION_FAIL_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_OFFLINE_FORM_SUBMISSION_FAIL_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_OFFLINE_FORM_SUBMISSION_SUCCESS {
            get {
                return ResourceManager.GetString("MSG_OFFLINE_FORM_SUBMISSION_SUCCESS", resourceCulture);
            }
        }
        
        internal static string MSG_OFFLINE_FORM_SUBMISSION_SUCCESS_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_OFFLINE_FORM_SUBMISSION_SUCCESS_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_OFFLINE_PASSCODE_SETUP_NEEDED {
            get {
                return ResourceManager.GetString("MSG_OFFLINE_PASSCODE_SETUP_NEEDED", resourceCulture);
            }
        }
        
        internal static string MSG_OPEN_APP_FIRST {
            get {
                return ResourceManager.GetString("MSG_OPEN_APP_FIRST", resourceCulture);
            }
        }
        
        internal static string MSG_OUT_OF_MEMORY {
            get {
                return ResourceManager.GetString("MSG_OUT_OF_MEMORY", resourceCulture);
            }
        }
        
        internal static string MSG_OUT_OF_MEMORY_DOWNLOAD {
            get {
                return ResourceManager.GetString("MSG_OUT_OF_MEMORY_DOWNLOAD", resourceCulture);
            }
        }
        
        internal static string MSG_PAGE_REMOVED {
            get {
                return ResourceManager.GetString("MSG_PAGE_REMOVED", resourceCulture);
            }
        }
        
        internal static string MSG_PASSCODE_CHANGE_WARNING {
            get {
                return ResourceManager.GetString("MSG_PASSCODE_CHANGE_WARNING", resourceCulture);
            }
        }
        
        internal static string MSG_PASSCODE_CHANGE_WARNING_REMOVE {
            get {
                return ResourceManager.GetString("MSG_PASSCODE_CHANGE_WARNING_REMOVE", resourceCulture);
            }
        }
        
        internal static string MSG_PASSCODE_NOT_MATCH {
            get {
                return ResourceManager.GetString("MSG_PASSCODE_NOT_MATCH", resourceCulture);
            }
        }
        
        internal static string MSG_PASSCODE_TURN_OFF_WARNING {
            get {
                return ResourceManager.GetString("MSG_PASSCODE_TURN_OFF_WARNING", resourceCulture);
            }
        }
        
        internal static string MSG_PASSCODE_TURN_OFF_WARNING_REMOVE {
            get {
                return ResourceManager.GetString("MSG_PASSCODE_TURN_OFF_WARNING_REMOVE", resourceCulture);
            }
        }
        
        internal static string MSG_PASSWORD_EMPTY {
            get {
                return ResourceManager.GetString("MSG_PASSWORD_EMPTY", resourceCulture);
            }
        }
        
        internal static string MSG_PASSWORD_FORMAT {
            get {
                return ResourceManager.GetString("MSG_PASSWORD_FORMAT", resourceCulture);
            }
        }
        
        internal static string MSG_PASSWORD_RESET_DONE {
            get {
                return ResourceManager.GetString("MSG_PASSWORD_RESET_DONE", resourceCulture);
            }
        }
        
        internal static string MSG_PASTE_DOCUMENT_CONFIRMATION {
            get {
                return ResourceManager.GetString("MSG_PASTE_DOCUMENT_CONFIRMATION", resourceCulture);
            }
        }
        
        internal static string MSG_PASTE_FOLDER_CONFIRMATION {
            get {
                return ResourceManager.GetString("MSG_PASTE_FOLDER_CONFIRMATION", resourceCulture);
            }
        }
        
        internal static string MSG_PDF_BAD_PASSWORD {
            get {
                return ResourceManager.GetString("MSG_PDF_BAD_PASSWORD", resourceCulture);
            }
        }
        
        internal static string MSG_PLEASE_WAIT {
            get {
                return ResourceManager.GetString("MSG_PLEASE_WAIT", resourceCulture);
            }
        }
        
        internal static string MSG_PRINT_CANCEL_CONFIRM_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_PRINT_CANCEL_CONFIRM_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_PRINT_PAGE_FAIL {
            get {
                return ResourceManager.GetString("MSG_PRINT_PAGE_FAIL", resourceCulture);
            }
        }
        
        internal static string MSG_PROCEED_TO_ANSWERS {
            get {
                return ResourceManager.GetString("MSG_PROCEED_TO_ANSWERS", resourceCulture);
            }
        }
        
        internal static string MSG_PROCEED_TO_PRIVACY_POLICY {
            get {
                return ResourceManager.GetString("MSG_PROCEED_TO_PRIVACY_POLICY", resourceCulture);
            }
        }
        
        internal static string MSG_PROCEED_TO_SUPPORT_SITE {
            get {
                return ResourceManager.GetString("MSG_PROCEED_TO_SUPPORT_SITE", resourceCulture);
            }
        }
        
        internal static string MSG_PROFILE_EXIST {
            get {
                return ResourceManager.GetString("MSG_PROFILE_EXIST", resourceCulture);
            }
        }
        
        internal static string MSG_PURGE_ITEM {
            get {
                return ResourceManager.GetString("MSG_PURGE_ITEM", resourceCulture);
            }
        }
        
        internal static string MSG_PURGE_ITEMS {
            get {
                return ResourceManager.GetString("MSG_PURGE_ITEMS", resourceCulture);
            }
        }
        
        internal static string MSG_READ_FILE_FAIL {
            get {
                return ResourceManager.GetString("MSG_READ_FILE_FAIL", resourceCulture);
            }
        }
        
        internal static string MSG_REASSIGN_FAILED {
            get {
                return ResourceManager.GetString("MSG_REASSIGN_FAILED", resourceCulture);
            }
        }
        
        internal static string MSG_RECOVER_CACHED_FORM {
            get {
                return ResourceManager.GetString("MSG_RECOVER_CACHED_FORM", resourceCulture);
            }
        }
        
        internal static string MSG_REMOVE_DOCUMENT_FROM_LIBRARY {
            get {
                return ResourceManager.GetString("MSG_REMOVE_DOCUMENT_FROM_LIBRARY", resourceCulture);
            }
        }
        
        internal static string MSG_REMOVE_ENTRIES_FROM_LIBRARY {
            get {
                return ResourceManager.GetString("MSG_REMOVE_ENTRIES_FROM_LIBRARY", resourceCulture);
            }
        }
        
        internal static string MSG_REMOVE_FOLDER_FROM_LIBRARY {
            get {
                return ResourceManager.GetString("MSG_REMOVE_FOLDER_FROM_LIBRARY", resourceCulture);
            }
        }
        
        internal static string MSG_REMOVE_FROM_OFFLINE_CONFIRMATION {
            get {
                return ResourceManager.GetString("MSG_REMOVE_FROM_OFFLINE_CONFIRMATION", resourceCulture);
            }
        }
        
        internal static string MSG_REMOVING_ENTRIES_FROM_LIBRARY {
            get {
                return ResourceManager.GetString("MSG_REMOVING_ENTRIES_FROM_LIBRARY", resourceCulture);
            }
        }
        
        internal static string MSG_RESTORE_ENTRY_NOT_ACCESSIBLE {
            get {
                return ResourceManager.GetString("MSG_RESTORE_ENTRY_NOT_ACCESSIBLE", resourceCulture);
            }
        }
        
        internal static string MSG_RESTORE_FAILED {
            get {
                return ResourceManager.GetString("MSG_RESTORE_FAILED", resourceCulture);
            }
        }
        
        internal static string MSG_RESTORE_ORIGINAL_LOCATION {
            get {
                return ResourceManager.GetString("MSG_RESTORE_ORIGINAL_LOCATION", resourceCulture);
            }
        }
        
        internal static string MSG_RESUME_UPLOAD {
            get {
                return ResourceManager.GetString("MSG_RESUME_UPLOAD", resourceCulture);
            }
        }
        
        internal static string MSG_RETRY_LOG_IN {
            get {
                return ResourceManager.GetString("MSG_RETRY_LOG_IN", resourceCulture);
            }
        }
        
        internal static string MSG_SAVE_METADATA {
            get {
                return ResourceManager.GetString("MSG_SAVE_METADATA", resourceCulture);
            }
        }
        
        internal static string MSG_SAVE_TO_GALLERY_ERROR_FORMMATTER {
            get {
                return ResourceManager.GetString("MSG_SAVE_TO_GALLERY_ERROR_FORMMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_SAVING {
            get {
                return ResourceManager.GetString("MSG_SAVING", resourceCulture);
            }
        }
        
        internal static string MSG_SCAN_UNEXPECTED_ERROR {
            get {
                return ResourceManager.GetString("MSG_SCAN_UNEXPECTED_ERROR", resourceCulture);
            }
        }
        
        internal static string MSG_SEARCH_NO_OPTION_ENABLED {
            get {
                return ResourceManager.GetString("MSG_SEARCH_NO_OPTION_ENABLED", resourceCulture);
            }
        }
        
        internal static string MSG_SEARCH_NO_SEARCH_TERM {
            get {
                return ResourceManager.GetString("MSG_SEARCH_NO_SEARCH_TERM", resourceCulture);
            }
        }
        
        internal static string MSG_SELECT_VOLUME {
            get {
                return ResourceManager.GetString("MSG_SELECT_VOLUME", resourceCulture);
            }
        }
        
        internal static string MSG_SEND_PAGE_ERROR_FORMAT {
            get {
                return ResourceManager.GetString("MSG_SEND_PAGE_ERROR_FORMAT", resourceCulture);
            }
        }
        
        internal static string MSG_SERVER_NOT_FOUND {
            get {
                return ResourceManager.GetString("MSG_SERVER_NOT_FOUND", resourceCulture);
            }
        }
        
        internal static string MSG_SERVER_NOT_FOUND_MOBILE_LINK {
            get {
                return ResourceManager.GetString("MSG_SERVER_NOT_FOUND_MOBILE_LINK", resourceCulture);
            }
        }
        
        internal static string MSG_SERVER_NOT_FOUND_OFFLINE {
            get {
                return ResourceManager.GetString("MSG_SERVER_NOT_FOUND_OFFLINE", resourceCulture);
            }
        }
        
        internal static string MSG_SERVER_URL_INVALID {
            get {
                return ResourceManager.GetString("MSG_SERVER_URL_INVALID", resourceCulture);
            }
        }
        
        internal static string MSG_SESSION_TIMED_OUT {
            get {
                return ResourceManager.GetString("MSG_SESSION_TIMED_OUT", resourceCulture);
            }
        }
        
        internal static string MSG_SETUP_PASSCODE {
            get {
                return ResourceManager.GetString("MSG_SETUP_PASSCODE", resourceCulture);
            }
        }
        
        internal static string MSG_SHOULD_LOG_IN_TO_REPO {
            get {
                return ResourceManager.GetString("MSG_SHOULD_LOG_IN_TO_REPO", resourceCulture);
            }
        }
        
        internal static string MSG_SIGN_OUT_FORM_FIRST {
            get {
                return ResourceManager.GetString("MSG_SIGN_OUT_FORM_FIRST", resourceCulture);
            }
        }
        
        internal static string MSG_SIGNATURE_DELETED {
            get {
                return ResourceManager.GetString("MSG_SIGNATURE_DELETED", resourceCulture);
            }
        }
        
        internal static string MSG_SWITCH_FORMS_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_SWITCH_FORMS_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_SWITCH_FORMS_SERVER_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_SWITCH_FORMS_SERVER_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_SWITCH_REPO_SIGN_OUT {
            get {
                return ResourceManager.GetString("MSG_SWITCH_REPO_SIGN_OUT", resourceCulture);
            }
        }
        
        internal static string MSG_SWITCH_REPOSITORY_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_SWITCH_REPOSITORY_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_SWITCH_REPOSITORY_WITH_UPLOAD_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_SWITCH_REPOSITORY_WITH_UPLOAD_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_TASK_COMPLETE {
            get {
                return ResourceManager.GetString("MSG_TASK_COMPLETE", resourceCulture);
            }
        }
        
        internal static string MSG_TASK_OFFLINE_DONE {
            get {
                return ResourceManager.GetString("MSG_TASK_OFFLINE_DONE", resourceCulture);
            }
        }
        
        internal static string MSG_TASKS_FAILURE_MESSAGE {
            get {
                return ResourceManager.GetString("MSG_TASKS_FAILURE_MESSAGE", resourceCulture);
            }
        }
        
        internal static string MSG_TASKS_OFFLINE_DONE_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_TASKS_OFFLINE_DONE_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_TERMS_CONDITIONS_NOTE {
            get {
                return ResourceManager.GetString("MSG_TERMS_CONDITIONS_NOTE", resourceCulture);
            }
        }
        
        internal static string MSG_TIP_FOR_SIGN_IN {
            get {
                return ResourceManager.GetString("MSG_TIP_FOR_SIGN_IN", resourceCulture);
            }
        }
        
        internal static string MSG_UNEXPECTED_ERROR {
            get {
                return ResourceManager.GetString("MSG_UNEXPECTED_ERROR", resourceCulture);
            }
        }
        
        internal static string MSG_UNEXPECTED_FORMS_ERROR {
            get {
                return ResourceManager.GetString("MSG_UNEXPECTED_FORMS_ERROR", resourceCulture);
            }
        }
        
        internal static string MSG_UNSUPPORTED_ENCODING {
            get {
                return ResourceManager.GetString("MSG_UNSUPPORTED_ENCODING", resourceCulture);
            }
        }
        
        internal static string MSG_UPLOAD_PAGE_FAIL_DIMENSION_TOO_LARGE {
            get {
                return ResourceManager.GetString("MSG_UPLOAD_PAGE_FAIL_DIMENSION_TOO_LARGE", resourceCulture);
            }
        }
        
        internal static string MSG_UPLOAD_USING_WIFI_ONLY_WARNING {
            get {
                return ResourceManager.GetString("MSG_UPLOAD_USING_WIFI_ONLY_WARNING", resourceCulture);
            }
        }
        
        internal static string MSG_USER_BLOCK {
            get {
                return ResourceManager.GetString("MSG_USER_BLOCK", resourceCulture);
            }
        }
        
        internal static string MSG_USER_CREATED {
            get {
                return ResourceManager.GetString("MSG_USER_CREATED", resourceCulture);
            }
        }
        
        internal static string MSG_VALUE_NOT_NULL {
            get {
                return ResourceManager.GetString("MSG_VALUE_NOT_NULL", resourceCulture);
            }
        }
        
        internal static string MSG_VIEW_EDOC_PERMISSION_DENIED {
            get {
                return ResourceManager.GetString("MSG_VIEW_EDOC_PERMISSION_DENIED", resourceCulture);
            }
        }
        
        internal static string MSG_VOLUME_INACCESSIBLE {
            get {
                return ResourceManager.GetString("MSG_VOLUME_INACCESSIBLE", resourceCulture);
            }
        }
        
        internal static string MSG_WARNING_TEXT_DOC_READ_ONLY {
            get {
                return ResourceManager.GetString("MSG_WARNING_TEXT_DOC_READ_ONLY", resourceCulture);
            }
        }
        
        internal static string MSG_WIA_ERROR_BUSY {
            get {
                return ResourceManager.GetString("MSG_WIA_ERROR_BUSY", resourceCulture);
            }
        }
        
        internal static string MSG_WIA_ERROR_COVER_OPEN {
            get {
                return ResourceManager.GetString("MSG_WIA_ERROR_COVER_OPEN", resourceCulture);
            }
        }
        
        internal static string MSG_WIA_ERROR_DEVICE_COMMUNICATION {
            get {
                return ResourceManager.GetString("MSG_WIA_ERROR_DEVICE_COMMUNICATION", resourceCulture);
            }
        }
        
        internal static string MSG_WIA_ERROR_DEVICE_LOCKED {
            get {
                return ResourceManager.GetString("MSG_WIA_ERROR_DEVICE_LOCKED", resourceCulture);
            }
        }
        
        internal static string MSG_WIA_ERROR_EXCEPTION_IN_DRIVER {
            get {
                return ResourceManager.GetString("MSG_WIA_ERROR_EXCEPTION_IN_DRIVER", resourceCulture);
            }
        }
        
        internal static string MSG_WIA_ERROR_GENERAL_ERROR {
            get {
                return ResourceManager.GetString("MSG_WIA_ERROR_GENERAL_ERROR", resourceCulture);
            }
        }
        
        internal static string MSG_WIA_ERROR_INCORRECT_HARDWARE_SETTING {
            get {
                return ResourceManager.GetString("MSG_WIA_ERROR_INCORRECT_HARDWARE_SETTING", resourceCulture);
            }
        }
        
        internal static string MSG_WIA_ERROR_INVALID_COMMAND {
            get {
                return ResourceManager.GetString("MSG_WIA_ERROR_INVALID_COMMAND", resourceCulture);
            }
        }
        
        internal static string MSG_WIA_ERROR_INVALID_DRIVER_RESPONSE {
            get {
                return ResourceManager.GetString("MSG_WIA_ERROR_INVALID_DRIVER_RESPONSE", resourceCulture);
            }
        }
        
        internal static string MSG_WIA_ERROR_ITEM_DELETED {
            get {
                return ResourceManager.GetString("MSG_WIA_ERROR_ITEM_DELETED", resourceCulture);
            }
        }
        
        internal static string MSG_WIA_ERROR_LAMP_OFF {
            get {
                return ResourceManager.GetString("MSG_WIA_ERROR_LAMP_OFF", resourceCulture);
            }
        }
        
        internal static string MSG_WIA_ERROR_MAXIMUM_PRINTER_ENDORSER_COUNTER {
            get {
                return ResourceManager.GetString("MSG_WIA_ERROR_MAXIMUM_PRINTER_ENDORSER_COUNTER", resourceCulture);
            }
        }
        
        internal static string MSG_WIA_ERROR_MULTI_FEED {
            get {
                return ResourceManager.GetString("MSG_WIA_ERROR_MULTI_FEED", resourceCulture);
            }
        }
        
        internal static string MSG_WIA_ERROR_OFFLINE {
            get {
                return ResourceManager.GetString("MSG_WIA_ERROR_OFFLINE", resourceCulture);
            }
        }
        
        internal static string MSG_WIA_ERROR_PAPER_EMPTY {
            get {
                return ResourceManager.GetString("MSG_WIA_ERROR_PAPER_EMPTY", resourceCulture);
            }
        }
        
        internal static string MSG_WIA_ERROR_PAPER_JAM {
            get {
                return ResourceManager.GetString("MSG_WIA_ERROR_PAPER_JAM", resourceCulture);
            }
        }
        
        internal static string MSG_WIA_ERROR_PAPER_PROBLEM {
            get {
                return ResourceManager.GetString("MSG_WIA_ERROR_PAPER_PROBLEM", resourceCulture);
            }
        }
        
        internal static string MSG_WIA_ERROR_UNSPECIFIED {
            get {
                return ResourceManager.GetString("MSG_WIA_ERROR_UNSPECIFIED", resourceCulture);
            }
        }
        
        internal static string MSG_WIA_ERROR_USER_INTERVENTION {
            get {
                return ResourceManager.GetString("MSG_WIA_ERROR_USER_INTERVENTION", resourceCulture);
            }
        }
        
        internal static string MSG_WIA_ERROR_WARMING_UP {
            get {
                return ResourceManager.GetString("MSG_WIA_ERROR_WARMING_UP", resourceCulture);
            }
        }
        
        internal static string MSG_WIA_S_NO_DEVICE_AVAILABLE {
            get {
                return ResourceManager.GetString("MSG_WIA_S_NO_DEVICE_AVAILABLE", resourceCulture);
            }
        }
        
        internal static string NO_CERTIFICATE_SELECTED_PROMPT_1 {
            get {
                return ResourceManager.GetString("NO_CERTIFICATE_SELECTED_PROMPT_1", resourceCulture);
            }
        }
        
        internal static string NO_CERTIFICATE_SELECTED_PROMPT_2 {
            get {
                return ResourceManager.GetString("NO_CERTIFICATE_SELECTED_PROMPT_2", resourceCulture);
            }
        }
        
        internal static string OPERATION_FAIL {
            get {
                return ResourceManager.GetString("OPERATION_FAIL", resourceCulture);
            }
        }
        
        internal static string RECYCLE_BIN_DETAIL {
            get {
                return ResourceManager.GetString("RECYCLE_BIN_DETAIL", resourceCulture);
            }
        }
        
        internal static string UF_BF_IGNORE {
            get {
                return ResourceManager.GetString("UF_BF_IGNORE", resourceCulture);
            }
        }
        
        internal static string UI_ABOUT {
            get {
                return ResourceManager.GetString("UI_ABOUT", resourceCulture);
            }
        }
        
        internal static string UI_ABOUT_ADD_ON_VERSION_FORMATTER {
            get {
                return ResourceManager.GetString("UI_ABOUT_ADD_ON_VERSION_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_ABOUT_APP_VERSION_FORMATTER {
            get {
                return ResourceManager.GetString("UI_ABOUT_APP_VERSION_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_ABOUT_CAP {
            get {
                return ResourceManager.GetString("UI_ABOUT_CAP", resourceCulture);
            }
        }
        
        internal static string UI_ABOUT_COPYRIGHT_FORMATTER {
            get {
                return ResourceManager.GetString("UI_ABOUT_COPYRIGHT_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_ABOUT_IMAGING_COPYRIGHT {
            get {
                return ResourceManager.GetString("UI_ABOUT_IMAGING_COPYRIGHT", resourceCulture);
            }
        }
        
        internal static string UI_ABOUT_OBNEVIO_COPYRIGHT {
            get {
                return ResourceManager.GetString("UI_ABOUT_OBNEVIO_COPYRIGHT", resourceCulture);
            }
        }
        
        internal static string UI_ACCEPT {
            get {
                return ResourceManager.GetString("UI_ACCEPT", resourceCulture);
            }
        }
        
        internal static string UI_ACCESS_OFFLINE_DOCUMENTS {
            get {
                return ResourceManager.GetString("UI_ACCESS_OFFLINE_DOCUMENTS", resourceCulture);
            }
        }
        
        internal static string UI_ACCOUNT_EXPIRED {
            get {
                return ResourceManager.GetString("UI_ACCOUNT_EXPIRED", resourceCulture);
            }
        }
        
        internal static string UI_ACCOUNT_ID {
            get {
                return ResourceManager.GetString("UI_ACCOUNT_ID", resourceCulture);
            }
        }
        
        internal static string UI_ACCOUNT_ID_DIALOG_MESSAGE {
            get {
                return ResourceManager.GetString("UI_ACCOUNT_ID_DIALOG_MESSAGE", resourceCulture);
            }
        }
        
        internal static string UI_ACCOUNT_ID_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("UI_ACCOUNT_ID_DIALOG_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_ACCOUNT_ID_LINK {
            get {
                return ResourceManager.GetString("UI_ACCOUNT_ID_LINK", resourceCulture);
            }
        }
        
        internal static string UI_ACTION_DATE {
            get {
                return ResourceManager.GetString("UI_ACTION_DATE", resourceCulture);
            }
        }
        
        internal static string UI_ADD {
            get {
                return ResourceManager.GetString("UI_ADD", resourceCulture);
            }
        }
        
        internal static string UI_ADD_CUSTOM_PROPERTY {
            get {
                return ResourceManager.GetString("UI_ADD_CUSTOM_PROPERTY", resourceCulture);
            }
        }
        
        internal static string UI_ADD_EXISTING_PHOTO {
            get {
                return ResourceManager.GetString("UI_ADD_EXISTING_PHOTO", resourceCulture);
            }
        }
        
        internal static string UI_ADD_IMAGES {
            get {
                return ResourceManager.GetString("UI_ADD_IMAGES", resourceCulture);
            }
        }
        
        internal static string UI_ADD_ITEMS {
            get {
                return ResourceManager.GetString("UI_ADD_ITEMS", resourceCulture);
            }
        }
        
        internal static string UI_ADD_LOCATION {
            get {
                return ResourceManager.GetString("UI_ADD_LOCATION", resourceCulture);
            }
        }
        
        internal static string UI_ADD_NEW_ANNOTATION {
            get {
                return ResourceManager.GetString("UI_ADD_NEW_ANNOTATION", resourceCulture);
            }
        }
        
        internal static string UI_ADD_NEW_FOLDER {
            get {
                return ResourceManager.GetString("UI_ADD_NEW_FOLDER", resourceCulture);
            }
        }
        
        internal static string UI_ADD_REMOVE_FIELDS {
            get {
                return ResourceManager.GetString("UI_ADD_REMOVE_FIELDS", resourceCulture);
            }
        }
        
        internal static string UI_ADD_REMOVE_FIELDS_SENTENCE_CASE {
            get {
                return ResourceManager.GetString("UI_ADD_REMOVE_FIELDS_SENTENCE_CASE", resourceCulture);
            }
        }
        
        internal static string UI_ADD_STAR {
            get {
                return ResourceManager.GetString("UI_ADD_STAR", resourceCulture);
            }
        }
        
        internal static string UI_ADD_TO_LIBRARY {
            get {
                return ResourceManager.GetString("UI_ADD_TO_LIBRARY", resourceCulture);
            }
        }
        
        internal static string UI_ADDRESS {
            get {
                return ResourceManager.GetString("UI_ADDRESS", resourceCulture);
            }
        }
        
        internal static string UI_ADDTAGS {
            get {
                return ResourceManager.GetString("UI_ADDTAGS", resourceCulture);
            }
        }
        
        internal static string UI_ALGORITHM {
            get {
                return ResourceManager.GetString("UI_ALGORITHM", resourceCulture);
            }
        }
        
        internal static string UI_ALL_BP {
            get {
                return ResourceManager.GetString("UI_ALL_BP", resourceCulture);
            }
        }
        
        internal static string UI_ALL_FILES {
            get {
                return ResourceManager.GetString("UI_ALL_FILES", resourceCulture);
            }
        }
        
        internal static string UI_ALREADY_HAVE_OBNEVIO {
            get {
                return ResourceManager.GetString("UI_ALREADY_HAVE_OBNEVIO", resourceCulture);
            }
        }
        
        internal static string UI_AND {
            get {
                return ResourceManager.GetString("UI_AND", resourceCulture);
            }
        }
        
        internal static string UI_ANNOTATION {
            get {
                return ResourceManager.GetString("UI_ANNOTATION", resourceCulture);
            }
        }
        
        internal static string UI_ANNOTATION_ATTACHMENT {
            get {
                return ResourceManager.GetString("UI_ANNOTATION_ATTACHMENT", resourceCulture);
            }
        }
        
        internal static string UI_ANNOTATION_BITMAP {
            get {
                return ResourceManager.GetString("UI_ANNOTATION_BITMAP", resourceCulture);
            }
        }
        
        internal static string UI_ANNOTATION_BLOCK {
            get {
                return ResourceManager.GetString("UI_ANNOTATION_BLOCK", resourceCulture);
            }
        }
        
        internal static string UI_ANNOTATION_CALLOUT {
            get {
                return ResourceManager.GetString("UI_ANNOTATION_CALLOUT", resourceCulture);
            }
        }
        
        internal static string UI_ANNOTATION_CHANGE_REASONS {
            get {
                return ResourceManager.GetString("UI_ANNOTATION_CHANGE_REASONS", resourceCulture);
            }
        }
        
        internal static string UI_ANNOTATION_EDIT_BEGIN_POS_HINT {
            get {
                return ResourceManager.GetString("UI_ANNOTATION_EDIT_BEGIN_POS_HINT", resourceCulture);
            }
        }
        
        internal static string UI_ANNOTATION_EDIT_END_POS_HINT {
            get {
                return ResourceManager.GetString("UI_ANNOTATION_EDIT_END_POS_HINT", resourceCulture);
            }
        }
        
        internal static string UI_ANNOTATION_EDIT_FOCUS_POS_HINT {
            get {
                return ResourceManager.GetString("UI_ANNOTATION_EDIT_FOCUS_POS_HINT", resourceCulture);
            }
        }
        
        internal static string UI_ANNOTATION_ELLIPSE {
            get {
                return ResourceManager.GetString("UI_ANNOTATION_ELLIPSE", resourceCulture);
            }
        }
        
        internal static string UI_ANNOTATION_FREEHAND {
            get {
                return ResourceManager.GetString("UI_ANNOTATION_FREEHAND", resourceCulture);
            }
        }
        
        internal static string UI_ANNOTATION_HIGHLIGHT {
            get {
                return ResourceManager.GetString("UI_ANNOTATION_HIGHLIGHT", resourceCulture);
            }
        }
        
        internal static string UI_ANNOTATION_LINE {
            get {
                return ResourceManager.GetString("UI_ANNOTATION_LINE", resourceCulture);
            }
        }
        
        internal static string UI_ANNOTATION_NO_REASON {
            get {
                return ResourceManager.GetString("UI_ANNOTATION_NO_REASON", resourceCulture);
            }
        }
        
        internal static string UI_ANNOTATION_PAGE_FORMAT {
            get {
                return ResourceManager.GetString("UI_ANNOTATION_PAGE_FORMAT", resourceCulture);
            }
        }
        
        internal static string UI_ANNOTATION_POLYGON {
            get {
                return ResourceManager.GetString("UI_ANNOTATION_POLYGON", resourceCulture);
            }
        }
        
        internal static string UI_ANNOTATION_PRIVATE_DESC {
            get {
                return ResourceManager.GetString("UI_ANNOTATION_PRIVATE_DESC", resourceCulture);
            }
        }
    }
}
