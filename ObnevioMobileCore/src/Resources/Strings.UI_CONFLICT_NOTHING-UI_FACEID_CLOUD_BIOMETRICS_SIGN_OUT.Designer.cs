namespace Obnevio.Mobile.Core.Resources {
    internal partial class Strings {
        
        internal static string UI_CONFLICT_NOTHING {
            get {
                return ResourceManager.GetString("UI_CONFLICT_NOTHING", resourceCulture);
            }
        }

        internal static string UI_CONFLICT_SUBTITLE {
            get {
                return ResourceManager.GetString("UI_CONFLICT_SUBTITLE", resourceCulture);
            }
        }
        
        internal static string UI_CONFLICT_TITLE {
            get {
                return ResourceManager.GetString("UI_CONFLICT_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_CONFLICT_USEOFFLINE {
            get {
                return ResourceManager.GetString("UI_CONFLICT_USEOFFLINE", resourceCulture);
            }
        }
        
        internal static string UI_CONFLICT_USEONLINE {
            get {
                return ResourceManager.GetString("UI_CONFLICT_USEONLINE", resourceCulture);
            }
        }
        
        internal static string UI_CONNECT_TO_SCANNER {
            get {
                return ResourceManager.GetString("UI_CONNECT_TO_SCANNER", resourceCulture);
            }
        }
        
        internal static string UI_CONNECTING {
            get {
                return ResourceManager.GetString("UI_CONNECTING", resourceCulture);
            }
        }
        
        internal static string UI_CONNECTION {
            get {
                return ResourceManager.GetString("UI_CONNECTION", resourceCulture);
            }
        }
        
        internal static string UI_CONTINUE_SIGN_IN {
            get {
                return ResourceManager.GetString("UI_CONTINUE_SIGN_IN", resourceCulture);
            }
        }
        
        internal static string UI_CONTINUE_WITHOUT_PDF_PASSWORD {
            get {
                return ResourceManager.GetString("UI_CONTINUE_WITHOUT_PDF_PASSWORD", resourceCulture);
            }
        }
        
        internal static string UI_CONTRAST {
            get {
                return ResourceManager.GetString("UI_CONTRAST", resourceCulture);
            }
        }
        
        internal static string UI_COPIED_FOMATTER {
            get {
                return ResourceManager.GetString("UI_COPIED_FOMATTER", resourceCulture);
            }
        }
        
        internal static string UI_COPY {
            get {
                return ResourceManager.GetString("UI_COPY", resourceCulture);
            }
        }
        
        internal static string UI_COPY_ENTRY_PATH {
            get {
                return ResourceManager.GetString("UI_COPY_ENTRY_PATH", resourceCulture);
            }
        }
        
        internal static string UI_COPY_TO {
            get {
                return ResourceManager.GetString("UI_COPY_TO", resourceCulture);
            }
        }
        
        internal static string UI_COPYRIGHT {
            get {
                return ResourceManager.GetString("UI_COPYRIGHT", resourceCulture);
            }
        }

        internal static string UI_COUNTERSIGN_EXISTING_SIGNATURE {
            get {
                return ResourceManager.GetString("UI_COUNTERSIGN_EXISTING_SIGNATURE", resourceCulture);
            }
        }
        
        internal static string UI_COUNTERSIGNED_BY_PROMPT {
            get {
                return ResourceManager.GetString("UI_COUNTERSIGNED_BY_PROMPT", resourceCulture);
            }
        }
        
        internal static string UI_COUNTERSIGNS {
            get {
                return ResourceManager.GetString("UI_COUNTERSIGNS", resourceCulture);
            }
        }
        
        internal static string UI_COUNTRY {
            get {
                return ResourceManager.GetString("UI_COUNTRY", resourceCulture);
            }
        }
        
        internal static string UI_CREATE {
            get {
                return ResourceManager.GetString("UI_CREATE", resourceCulture);
            }
        }
        
        internal static string UI_CREATE_DEMO_ACCOUNT {
            get {
                return ResourceManager.GetString("UI_CREATE_DEMO_ACCOUNT", resourceCulture);
            }
        }
        
        internal static string UI_CREATE_LINK {
            get {
                return ResourceManager.GetString("UI_CREATE_LINK", resourceCulture);
            }
        }
        
        internal static string UI_CREATED {
            get {
                return ResourceManager.GetString("UI_CREATED", resourceCulture);
            }
        }
        
        internal static string UI_CREATENEWANNOTATIONS {
            get {
                return ResourceManager.GetString("UI_CREATENEWANNOTATIONS", resourceCulture);
            }
        }
        
        internal static string UI_CREATENEWTAG {
            get {
                return ResourceManager.GetString("UI_CREATENEWTAG", resourceCulture);
            }
        }
        
        internal static string UI_CREATING_DOCUMENT {
            get {
                return ResourceManager.GetString("UI_CREATING_DOCUMENT", resourceCulture);
            }
        }
        
        internal static string UI_CREATION_DATE {
            get {
                return ResourceManager.GetString("UI_CREATION_DATE", resourceCulture);
            }
        }
        
        internal static string UI_CREATOR {
            get {
                return ResourceManager.GetString("UI_CREATOR", resourceCulture);
            }
        }
        
        internal static string UI_CURRENT_ASSIGNED_TO_FORMATTER {
            get {
                return ResourceManager.GetString("UI_CURRENT_ASSIGNED_TO_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_CURRENT_DUE_DATE {
            get {
                return ResourceManager.GetString("UI_CURRENT_DUE_DATE", resourceCulture);
            }
        }
        
        internal static string UI_CURRENT_LOCATION {
            get {
                return ResourceManager.GetString("UI_CURRENT_LOCATION", resourceCulture);
            }
        }
        
        internal static string UI_CURRENT_MAP_AREA {
            get {
                return ResourceManager.GetString("UI_CURRENT_MAP_AREA", resourceCulture);
            }
        }
        
        internal static string UI_CURRENT_TEAM {
            get {
                return ResourceManager.GetString("UI_CURRENT_TEAM", resourceCulture);
            }
        }
        
        internal static string UI_CUSTOM_PROPERTY_A {
            get {
                return ResourceManager.GetString("UI_CUSTOM_PROPERTY_A", resourceCulture);
            }
        }
        
        internal static string UI_CUSTOM_PROPERTY_B {
            get {
                return ResourceManager.GetString("UI_CUSTOM_PROPERTY_B", resourceCulture);
            }
        }
        
        internal static string UI_DATE {
            get {
                return ResourceManager.GetString("UI_DATE", resourceCulture);
            }
        }
        
        internal static string UI_DATE_A_MINUTE_AGO {
            get {
                return ResourceManager.GetString("UI_DATE_A_MINUTE_AGO", resourceCulture);
            }
        }
        
        internal static string UI_DATE_AN_HOUR_AGO {
            get {
                return ResourceManager.GetString("UI_DATE_AN_HOUR_AGO", resourceCulture);
            }
        }
        
        internal static string UI_DATE_ASSIGNED {
            get {
                return ResourceManager.GetString("UI_DATE_ASSIGNED", resourceCulture);
            }
        }
        
        internal static string UI_DATE_ASSIGNED_ASC {
            get {
                return ResourceManager.GetString("UI_DATE_ASSIGNED_ASC", resourceCulture);
            }
        }
        
        internal static string UI_DATE_ASSIGNED_DES {
            get {
                return ResourceManager.GetString("UI_DATE_ASSIGNED_DES", resourceCulture);
            }
        }
        
        internal static string UI_DATE_COMPLETED {
            get {
                return ResourceManager.GetString("UI_DATE_COMPLETED", resourceCulture);
            }
        }
        
        internal static string UI_DATE_COMPLETED_ASC {
            get {
                return ResourceManager.GetString("UI_DATE_COMPLETED_ASC", resourceCulture);
            }
        }
        
        internal static string UI_DATE_COMPLETED_DES {
            get {
                return ResourceManager.GetString("UI_DATE_COMPLETED_DES", resourceCulture);
            }
        }
        
        internal static string UI_DATE_DELETED {
            get {
                return ResourceManager.GetString("UI_DATE_DELETED", resourceCulture);
            }
        }
        
        internal static string UI_DATE_HOURS_AGO {
            get {
                return ResourceManager.GetString("UI_DATE_HOURS_AGO", resourceCulture);
            }
        }
        
        internal static string UI_DATE_LESS_THAN_A_MINIUTE_AGO {
            get {
                return ResourceManager.GetString("UI_DATE_LESS_THAN_A_MINIUTE_AGO", resourceCulture);
            }
        }
        
        internal static string UI_DATE_MINUTES_AGO {
            get {
                return ResourceManager.GetString("UI_DATE_MINUTES_AGO", resourceCulture);
            }
        }
        
        internal static string UI_DATE_YESTERDAY {
            get {
                return ResourceManager.GetString("UI_DATE_YESTERDAY", resourceCulture);
            }
        }
        
        internal static string UI_DATECHECKOUT {
            get {
                return ResourceManager.GetString("UI_DATECHECKOUT", resourceCulture);
            }
        }
        
        internal static string UI_DAYS {
            get {
                return ResourceManager.GetString("UI_DAYS", resourceCulture);
            }
        }
        
        internal static string UI_DECLINE {
            get {
                return ResourceManager.GetString("UI_DECLINE", resourceCulture);
            }
        }
        
        internal static string UI_DEFAULT {
            get {
                return ResourceManager.GetString("UI_DEFAULT", resourceCulture);
            }
        }
        
        internal static string UI_DELETE {
            get {
                return ResourceManager.GetString("UI_DELETE", resourceCulture);
            }
        }
        
        internal static string UI_DELETE_LOCATION {
            get {
                return ResourceManager.GetString("UI_DELETE_LOCATION", resourceCulture);
            }
        }
        
        internal static string UI_DELETE_PAGE {
            get {
                return ResourceManager.GetString("UI_DELETE_PAGE", resourceCulture);
            }
        }
        
        internal static string UI_DELETE_PROFILE_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("UI_DELETE_PROFILE_DIALOG_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_DELETE_SIGNATURE_PROMPT {
            get {
                return ResourceManager.GetString("UI_DELETE_SIGNATURE_PROMPT", resourceCulture);
            }
        }
        
        internal static string UI_DEMO_ACCOUNT_EMAIL {
            get {
                return ResourceManager.GetString("UI_DEMO_ACCOUNT_EMAIL", resourceCulture);
            }
        }
        
        internal static string UI_DEMO_LOG_IN {
            get {
                return ResourceManager.GetString("UI_DEMO_LOG_IN", resourceCulture);
            }
        }
        
        internal static string UI_DEMO_LOG_IN_USERNAME {
            get {
                return ResourceManager.GetString("UI_DEMO_LOG_IN_USERNAME", resourceCulture);
            }
        }
        
        internal static string UI_DEMO_LOGIN_HINT {
            get {
                return ResourceManager.GetString("UI_DEMO_LOGIN_HINT", resourceCulture);
            }
        }
        
        internal static string UI_DEMO_REGISTER_HEADER {
            get {
                return ResourceManager.GetString("UI_DEMO_REGISTER_HEADER", resourceCulture);
            }
        }
        
        internal static string UI_DEMO_SITE {
            get {
                return ResourceManager.GetString("UI_DEMO_SITE", resourceCulture);
            }
        }
        
        internal static string UI_DESTINATION_FOLDER {
            get {
                return ResourceManager.GetString("UI_DESTINATION_FOLDER", resourceCulture);
            }
        }
        
        internal static string UI_DETAIL {
            get {
                return ResourceManager.GetString("UI_DETAIL", resourceCulture);
            }
        }
        
        internal static string UI_DEVICE {
            get {
                return ResourceManager.GetString("UI_DEVICE", resourceCulture);
            }
        }
        
        internal static string UI_DIGITAL_SIGNATURE {
            get {
                return ResourceManager.GetString("UI_DIGITAL_SIGNATURE", resourceCulture);
            }
        }
        
        internal static string UI_DIRECTIONS {
            get {
                return ResourceManager.GetString("UI_DIRECTIONS", resourceCulture);
            }
        }

        internal static string UI_DISCARD {
            get {
                return ResourceManager.GetString("UI_DISCARD", resourceCulture);
            }
        }

        internal static string UI_DISPLAY_DUE_DATE {
            get {
                return ResourceManager.GetString("UI_DISPLAY_DUE_DATE", resourceCulture);
            }
        }
        
        internal static string UI_DOC_MODE {
            get {
                return ResourceManager.GetString("UI_DOC_MODE", resourceCulture);
            }
        }
        
        internal static string UI_DOC_MODE_ENTER_TOAST {
            get {
                return ResourceManager.GetString("UI_DOC_MODE_ENTER_TOAST", resourceCulture);
            }
        }
        
        internal static string UI_DOC_MORE_OPTIONS {
            get {
                return ResourceManager.GetString("UI_DOC_MORE_OPTIONS", resourceCulture);
            }
        }
        
        internal static string UI_DOC_NO_PAGES {
            get {
                return ResourceManager.GetString("UI_DOC_NO_PAGES", resourceCulture);
            }
        }
        
        internal static string UI_DOCUMENT {
            get {
                return ResourceManager.GetString("UI_DOCUMENT", resourceCulture);
            }
        }
        
        internal static string UI_DOCUMENT_BAD_ANGLE {
            get {
                return ResourceManager.GetString("UI_DOCUMENT_BAD_ANGLE", resourceCulture);
            }
        }
        
        internal static string UI_DOCUMENT_GOOD_TO_TAKE_PIC {
            get {
                return ResourceManager.GetString("UI_DOCUMENT_GOOD_TO_TAKE_PIC", resourceCulture);
            }
        }
        
        internal static string UI_DOCUMENT_HOLD_STILL {
            get {
                return ResourceManager.GetString("UI_DOCUMENT_HOLD_STILL", resourceCulture);
            }
        }
        
        internal static string UI_DOCUMENT_NAME {
            get {
                return ResourceManager.GetString("UI_DOCUMENT_NAME", resourceCulture);
            }
        }
        
        internal static string UI_DOCUMENT_NO_DETECTION {
            get {
                return ResourceManager.GetString("UI_DOCUMENT_NO_DETECTION", resourceCulture);
            }
        }
        
        internal static string UI_DOCUMENT_NO_PAGES {
            get {
                return ResourceManager.GetString("UI_DOCUMENT_NO_PAGES", resourceCulture);
            }
        }
        
        internal static string UI_DOCUMENT_NO_TEXT {
            get {
                return ResourceManager.GetString("UI_DOCUMENT_NO_TEXT", resourceCulture);
            }
        }
        
        internal static string UI_DOCUMENT_TOO_SMALL {
            get {
                return ResourceManager.GetString("UI_DOCUMENT_TOO_SMALL", resourceCulture);
            }
        }
        
        internal static string UI_DOCUMENTATION {
            get {
                return ResourceManager.GetString("UI_DOCUMENTATION", resourceCulture);
            }
        }
        
        internal static string UI_DOCUMENTS {
            get {
                return ResourceManager.GetString("UI_DOCUMENTS", resourceCulture);
            }
        }
        
        internal static string UI_DOMAINUSERNAME {
            get {
                return ResourceManager.GetString("UI_DOMAINUSERNAME", resourceCulture);
            }
        }
        
        internal static string UI_DONE {
            get {
                return ResourceManager.GetString("UI_DONE", resourceCulture);
            }
        }
        
        internal static string UI_DONT_SHOW_AGAIN {
            get {
                return ResourceManager.GetString("UI_DONT_SHOW_AGAIN", resourceCulture);
            }
        }
        
        internal static string UI_DOWNLOAD {
            get {
                return ResourceManager.GetString("UI_DOWNLOAD", resourceCulture);
            }
        }
        
        internal static string UI_DOWNLOAD_OP {
            get {
                return ResourceManager.GetString("UI_DOWNLOAD_OP", resourceCulture);
            }
        }
        
        internal static string UI_DOWNLOADED_FORMATTER {
            get {
                return ResourceManager.GetString("UI_DOWNLOADED_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_DOWNLOADING {
            get {
                return ResourceManager.GetString("UI_DOWNLOADING", resourceCulture);
            }
        }
        
        internal static string UI_DOWNLOADING_MULTIPLE_FORMAT {
            get {
                return ResourceManager.GetString("UI_DOWNLOADING_MULTIPLE_FORMAT", resourceCulture);
            }
        }
        
        internal static string UI_DRAFT {
            get {
                return ResourceManager.GetString("UI_DRAFT", resourceCulture);
            }
        }
        
        internal static string UI_DRAFT_CELL_DETAIL_TEXT_FORMATTER {
            get {
                return ResourceManager.GetString("UI_DRAFT_CELL_DETAIL_TEXT_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_DRAFT_UPPERCASE {
            get {
                return ResourceManager.GetString("UI_DRAFT_UPPERCASE", resourceCulture);
            }
        }
        
        internal static string UI_DRAFTS {
            get {
                return ResourceManager.GetString("UI_DRAFTS", resourceCulture);
            }
        }
        
        internal static string UI_DUE_DATE {
            get {
                return ResourceManager.GetString("UI_DUE_DATE", resourceCulture);
            }
        }
        
        internal static string UI_DUE_DATE_LABEL {
            get {
                return ResourceManager.GetString("UI_DUE_DATE_LABEL", resourceCulture);
            }
        }
        
        internal static string UI_DUE_LATER {
            get {
                return ResourceManager.GetString("UI_DUE_LATER", resourceCulture);
            }
        }
        
        internal static string UI_DURATION_LABEL {
            get {
                return ResourceManager.GetString("UI_DURATION_LABEL", resourceCulture);
            }
        }
        
        internal static string UI_EARLIER_THIS_MONTH {
            get {
                return ResourceManager.GetString("UI_EARLIER_THIS_MONTH", resourceCulture);
            }
        }

        internal static string UI_EARLIER_THIS_WEEK {
            get {
                return ResourceManager.GetString("UI_EARLIER_THIS_WEEK", resourceCulture);
            }
        }
        
        internal static string UI_EDIT {
            get {
                return ResourceManager.GetString("UI_EDIT", resourceCulture);
            }
        }
        
        internal static string UI_EDIT_DUE_DATE {
            get {
                return ResourceManager.GetString("UI_EDIT_DUE_DATE", resourceCulture);
            }
        }
        
        internal static string UI_EDIT_LF_IMAGE {
            get {
                return ResourceManager.GetString("UI_EDIT_LF_IMAGE", resourceCulture);
            }
        }
        
        internal static string UI_EDIT_LOCATION {
            get {
                return ResourceManager.GetString("UI_EDIT_LOCATION", resourceCulture);
            }
        }
        
        internal static string UI_EDIT_PDF {
            get {
                return ResourceManager.GetString("UI_EDIT_PDF", resourceCulture);
            }
        }
        
        internal static string UI_EDIT_SEARCH {
            get {
                return ResourceManager.GetString("UI_EDIT_SEARCH", resourceCulture);
            }
        }
        
        internal static string UI_EDITS {
            get {
                return ResourceManager.GetString("UI_EDITS", resourceCulture);
            }
        }
        
        internal static string UI_EDOC_IMPORT_OPTIONS {
            get {
                return ResourceManager.GetString("UI_EDOC_IMPORT_OPTIONS", resourceCulture);
            }
        }
        
        internal static string UI_EDOC_PREVIEW {
            get {
                return ResourceManager.GetString("UI_EDOC_PREVIEW", resourceCulture);
            }
        }
        
        internal static string UI_EDOC_TITLE {
            get {
                return ResourceManager.GetString("UI_EDOC_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_ELECTRONIC_FILE {
            get {
                return ResourceManager.GetString("UI_ELECTRONIC_FILE", resourceCulture);
            }
        }
        
        internal static string UI_EMAIL {
            get {
                return ResourceManager.GetString("UI_EMAIL", resourceCulture);
            }
        }
        
        internal static string UI_EMAIL_ERROR {
            get {
                return ResourceManager.GetString("UI_EMAIL_ERROR", resourceCulture);
            }
        }
        
        internal static string UI_EMAIL_LINK_DEFAULT_MESSAGE_DOCUMENT {
            get {
                return ResourceManager.GetString("UI_EMAIL_LINK_DEFAULT_MESSAGE_DOCUMENT", resourceCulture);
            }
        }
        
        internal static string UI_EMAIL_LINK_DEFAULT_MESSAGE_ENTRIES {
            get {
                return ResourceManager.GetString("UI_EMAIL_LINK_DEFAULT_MESSAGE_ENTRIES", resourceCulture);
            }
        }
        
        internal static string UI_EMAIL_LINK_DEFAULT_MESSAGE_FOLDER {
            get {
                return ResourceManager.GetString("UI_EMAIL_LINK_DEFAULT_MESSAGE_FOLDER", resourceCulture);
            }
        }
        
        internal static string UI_EMAIL_LINK_SUBJECT_DOCUMENT_FORMATTER {
            get {
                return ResourceManager.GetString("UI_EMAIL_LINK_SUBJECT_DOCUMENT_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_EMAIL_LINK_SUBJECT_ENTRIES_FORMATTER {
            get {
                return ResourceManager.GetString("UI_EMAIL_LINK_SUBJECT_ENTRIES_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_EMAIL_LINK_SUBJECT_FOLDER_FORMATTER {
            get {
                return ResourceManager.GetString("UI_EMAIL_LINK_SUBJECT_FOLDER_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_EMPTY_FOLDER {
            get {
                return ResourceManager.GetString("UI_EMPTY_FOLDER", resourceCulture);
            }
        }
        
        internal static string UI_EMPTY_FOLDER_IN_PICKER {
            get {
                return ResourceManager.GetString("UI_EMPTY_FOLDER_IN_PICKER", resourceCulture);
            }
        }
        
        internal static string UI_EMPTY_FOLDER_PICKER {
            get {
                return ResourceManager.GetString("UI_EMPTY_FOLDER_PICKER", resourceCulture);
            }
        }
        
        internal static string UI_EMPTY_FOLDER_WIN {
            get {
                return ResourceManager.GetString("UI_EMPTY_FOLDER_WIN", resourceCulture);
            }
        }
        
        internal static string UI_EMPTY_HISTORY {
            get {
                return ResourceManager.GetString("UI_EMPTY_HISTORY", resourceCulture);
            }
        }
        
        internal static string UI_EMPTY_LIBRARY_IN_PICKER {
            get {
                return ResourceManager.GetString("UI_EMPTY_LIBRARY_IN_PICKER", resourceCulture);
            }
        }
        
        internal static string UI_EMPTY_LIBRARY_LIST {
            get {
                return ResourceManager.GetString("UI_EMPTY_LIBRARY_LIST", resourceCulture);
            }
        }
        
        internal static string UI_EMPTY_LIBRARY_LONG_PRESS {
            get {
                return ResourceManager.GetString("UI_EMPTY_LIBRARY_LONG_PRESS", resourceCulture);
            }
        }

        internal static string UI_EMPTY_LIBRARY_SWIPE {
            get {
                return ResourceManager.GetString("UI_EMPTY_LIBRARY_SWIPE", resourceCulture);
            }
        }
        
        internal static string UI_EMPTY_LOCAL_DOCUMENT {
            get {
                return ResourceManager.GetString("UI_EMPTY_LOCAL_DOCUMENT", resourceCulture);
            }
        }
        
        internal static string UI_EMPTY_LOCAL_DRAFTS {
            get {
                return ResourceManager.GetString("UI_EMPTY_LOCAL_DRAFTS", resourceCulture);
            }
        }
        
        internal static string UI_EMPTY_LOCAL_TASKS {
            get {
                return ResourceManager.GetString("UI_EMPTY_LOCAL_TASKS", resourceCulture);
            }
        }
        
        internal static string UI_EMPTY_OFFLINE {
            get {
                return ResourceManager.GetString("UI_EMPTY_OFFLINE", resourceCulture);
            }
        }
        
        internal static string UI_EMPTY_OFFLINE_FORMS {
            get {
                return ResourceManager.GetString("UI_EMPTY_OFFLINE_FORMS", resourceCulture);
            }
        }
        
        internal static string UI_EMPTY_OFFLINE_SUBMISSIONS {
            get {
                return ResourceManager.GetString("UI_EMPTY_OFFLINE_SUBMISSIONS", resourceCulture);
            }
        }
        
        internal static string UI_EMPTY_RECENT {
            get {
                return ResourceManager.GetString("UI_EMPTY_RECENT", resourceCulture);
            }
        }
        
        internal static string UI_EMPTY_SCANNERS {
            get {
                return ResourceManager.GetString("UI_EMPTY_SCANNERS", resourceCulture);
            }
        }
        
        internal static string UI_EMPTY_SIGNATURE {
            get {
                return ResourceManager.GetString("UI_EMPTY_SIGNATURE", resourceCulture);
            }
        }
        
        internal static string UI_EMPTY_STARRED {
            get {
                return ResourceManager.GetString("UI_EMPTY_STARRED", resourceCulture);
            }
        }
        
        internal static string UI_EMPTY_TASKS {
            get {
                return ResourceManager.GetString("UI_EMPTY_TASKS", resourceCulture);
            }
        }
        
        internal static string UI_EMPTY_UPLOADS {
            get {
                return ResourceManager.GetString("UI_EMPTY_UPLOADS", resourceCulture);
            }
        }
        
        internal static string UI_EMPTY_VERSION_HISTORY {
            get {
                return ResourceManager.GetString("UI_EMPTY_VERSION_HISTORY", resourceCulture);
            }
        }
        
        internal static string UI_ENABLE_TRACKING {
            get {
                return ResourceManager.GetString("UI_ENABLE_TRACKING", resourceCulture);
            }
        }
        
        internal static string UI_ENABLE_TRACKING_NOTE {
            get {
                return ResourceManager.GetString("UI_ENABLE_TRACKING_NOTE", resourceCulture);
            }
        }
        
        internal static string UI_ENCRYPT {
            get {
                return ResourceManager.GetString("UI_ENCRYPT", resourceCulture);
            }
        }
        
        internal static string UI_ENTER_A_PASSCODE {
            get {
                return ResourceManager.GetString("UI_ENTER_A_PASSCODE", resourceCulture);
            }
        }
        
        internal static string UI_ENTER_CREDENTIALS {
            get {
                return ResourceManager.GetString("UI_ENTER_CREDENTIALS", resourceCulture);
            }
        }
        
        internal static string UI_ENTER_DETAILS {
            get {
                return ResourceManager.GetString("UI_ENTER_DETAILS", resourceCulture);
            }
        }
        
        internal static string UI_ENTER_NEW_PASSCODE {
            get {
                return ResourceManager.GetString("UI_ENTER_NEW_PASSCODE", resourceCulture);
            }
        }
        
        internal static string UI_ENTER_OLD_PASSCODE {
            get {
                return ResourceManager.GetString("UI_ENTER_OLD_PASSCODE", resourceCulture);
            }
        }
        
        internal static string UI_ENTER_PDF_PASSWORD_PROMPT {
            get {
                return ResourceManager.GetString("UI_ENTER_PDF_PASSWORD_PROMPT", resourceCulture);
            }
        }
        
        internal static string UI_ENTRIES_FOUND {
            get {
                return ResourceManager.GetString("UI_ENTRIES_FOUND", resourceCulture);
            }
        }
        
        internal static string UI_ENTRIES_REVOKE_SUCCESSFUL {
            get {
                return ResourceManager.GetString("UI_ENTRIES_REVOKE_SUCCESSFUL", resourceCulture);
            }
        }
        
        internal static string UI_ENTRY_FOUND {
            get {
                return ResourceManager.GetString("UI_ENTRY_FOUND", resourceCulture);
            }
        }
        
        internal static string UI_ENTRY_NAME {
            get {
                return ResourceManager.GetString("UI_ENTRY_NAME", resourceCulture);
            }
        }
        
        internal static string UI_ENTRY_REVOKE_SUCCESSFUL {
            get {
                return ResourceManager.GetString("UI_ENTRY_REVOKE_SUCCESSFUL", resourceCulture);
            }
        }
        
        internal static string UI_ERR_PAYMENT_AUTHORIZATION_EXPIRED {
            get {
                return ResourceManager.GetString("UI_ERR_PAYMENT_AUTHORIZATION_EXPIRED", resourceCulture);
            }
        }
        
        internal static string UI_ERR_PAYMENT_FAILED {
            get {
                return ResourceManager.GetString("UI_ERR_PAYMENT_FAILED", resourceCulture);
            }
        }
        
        internal static string UI_ERR_PAYMENT_GATEWAY_REJECTED {
            get {
                return ResourceManager.GetString("UI_ERR_PAYMENT_GATEWAY_REJECTED", resourceCulture);
            }
        }
        
        internal static string UI_ERR_PAYMENT_PROCESSOR_DECLINED {
            get {
                return ResourceManager.GetString("UI_ERR_PAYMENT_PROCESSOR_DECLINED", resourceCulture);
            }
        }
        
        internal static string UI_ERR_PAYMENT_SETTLEMENT_DECLINED {
            get {
                return ResourceManager.GetString("UI_ERR_PAYMENT_SETTLEMENT_DECLINED", resourceCulture);
            }
        }
        
        internal static string UI_ERR_PAYMENT_UNRECOGNIZED {
            get {
                return ResourceManager.GetString("UI_ERR_PAYMENT_UNRECOGNIZED", resourceCulture);
            }
        }
        
        internal static string UI_ERR_PAYMENT_VOIDED {
            get {
                return ResourceManager.GetString("UI_ERR_PAYMENT_VOIDED", resourceCulture);
            }
        }
        
        internal static string UI_ERROR {
            get {
                return ResourceManager.GetString("UI_ERROR", resourceCulture);
            }
        }
        
        internal static string UI_ERROR_DOWNLOADING_BF {
            get {
                return ResourceManager.GetString("UI_ERROR_DOWNLOADING_BF", resourceCulture);
            }
        }

        internal static string UI_ERROR_EXIST_BLURRY_IMAGE {
            get {
                return ResourceManager.GetString("UI_ERROR_EXIST_BLURRY_IMAGE", resourceCulture);
            }
        }
        
        internal static string UI_ESRI_PORTAL_ERR {
            get {
                return ResourceManager.GetString("UI_ESRI_PORTAL_ERR", resourceCulture);
            }
        }
        
        internal static string UI_ESRI_SIGN_IN {
            get {
                return ResourceManager.GetString("UI_ESRI_SIGN_IN", resourceCulture);
            }
        }
        
        internal static string UI_EXIT {
            get {
                return ResourceManager.GetString("UI_EXIT", resourceCulture);
            }
        }
        
        internal static string UI_EXPORT_EDOC {
            get {
                return ResourceManager.GetString("UI_EXPORT_EDOC", resourceCulture);
            }
        }
        
        internal static string UI_EXPORT_TO_OBNEVIO {
            get {
                return ResourceManager.GetString("UI_EXPORT_TO_OBNEVIO", resourceCulture);
            }
        }
        
        internal static string UI_EXPORTBRIEFCASE {
            get {
                return ResourceManager.GetString("UI_EXPORTBRIEFCASE", resourceCulture);
            }
        }
        
        internal static string UI_EXTRACT_TEXT {
            get {
                return ResourceManager.GetString("UI_EXTRACT_TEXT", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_AUTHENTICATE {
            get {
                return ResourceManager.GetString("UI_FACEID_AUTHENTICATE", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_BIOMETRICS_SIGN_OUT {
            get {
                return ResourceManager.GetString("UI_FACEID_BIOMETRICS_SIGN_OUT", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_CHANGED_LOGIN {
            get {
                return ResourceManager.GetString("UI_FACEID_CHANGED_LOGIN", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_CHANGED_LOGIN_CLOUD {
            get {
                return ResourceManager.GetString("UI_FACEID_CHANGED_LOGIN_CLOUD", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_CHECK {
            get {
                return ResourceManager.GetString("UI_FACEID_CHECK", resourceCulture);
            }
        }
        
        internal static string UI_FACEID_CLOUD_BIOMETRICS_SIGN_OUT {
            get {
                return ResourceManager.GetString("UI_FACEID_CLOUD_BIOMETRICS_SIGN_OUT", resourceCulture);
            }
        }
    }
}
