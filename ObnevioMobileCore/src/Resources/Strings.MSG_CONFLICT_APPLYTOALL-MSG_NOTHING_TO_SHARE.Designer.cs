namespace Obnevio.Mobile.Core.Resources {
    internal partial class Strings {
        
        internal static string MSG_CONFLICT_APPLYTOALL {
            get {
                return ResourceManager.GetString("MSG_CONFLICT_APPLYTOALL", resourceCulture);
            }
        }
        
        internal static string MSG_COPYING_ENTRIES {
            get {
                return ResourceManager.GetString("MSG_COPYING_ENTRIES", resourceCulture);
            }
        }
        
        internal static string MSG_CREATING_DOCUMENT {
            get {
                return ResourceManager.GetString("MSG_CREATING_DOCUMENT", resourceCulture);
            }
        }
        
        internal static string MSG_CREATING_DOCUMENT_AS_NEW_VERSION {
            get {
                return ResourceManager.GetString("MSG_CREATING_DOCUMENT_AS_NEW_VERSION", resourceCulture);
            }
        }
        
        internal static string MSG_CREATING_FOLDER {
            get {
                return ResourceManager.GetString("MSG_CREATING_FOLDER", resourceCulture);
            }
        }
        
        internal static string MSG_CROPPING_CLEAR_SIGNATURE_WARNING {
            get {
                return ResourceManager.GetString("MSG_CROPPING_CLEAR_SIGNATURE_WARNING", resourceCulture);
            }
        }
        
        internal static string MSG_CURRENT_LOCATION_UNAVAILABLE {
            get {
                return ResourceManager.GetString("MSG_CURRENT_LOCATION_UNAVAILABLE", resourceCulture);
            }
        }
        
        internal static string MSG_CUSTOM_PROPERTY_CAN_NOT_EMPTY {
            get {
                return ResourceManager.GetString("MSG_CUSTOM_PROPERTY_CAN_NOT_EMPTY", resourceCulture);
            }
        }
        
        internal static string MSG_DATA_LIMIT_REACHED {
            get {
                return ResourceManager.GetString("MSG_DATA_LIMIT_REACHED", resourceCulture);
            }
        }
        
        internal static string MSG_DELETE_ANNOATION_CONFIRM {
            get {
                return ResourceManager.GetString("MSG_DELETE_ANNOATION_CONFIRM", resourceCulture);
            }
        }
        
        internal static string MSG_DELETE_DOCUMENT {
            get {
                return ResourceManager.GetString("MSG_DELETE_DOCUMENT", resourceCulture);
            }
        }
        
        internal static string MSG_DELETE_ENTRIES {
            get {
                return ResourceManager.GetString("MSG_DELETE_ENTRIES", resourceCulture);
            }
        }
        
        internal static string MSG_DELETE_FOLDER {
            get {
                return ResourceManager.GetString("MSG_DELETE_FOLDER", resourceCulture);
            }
        }
        
        internal static string MSG_DELETE_LIBRARY {
            get {
                return ResourceManager.GetString("MSG_DELETE_LIBRARY", resourceCulture);
            }
        }
        
        internal static string MSG_DELETE_LINK {
            get {
                return ResourceManager.GetString("MSG_DELETE_LINK", resourceCulture);
            }
        }
        
        internal static string MSG_DELETE_PAGE {
            get {
                return ResourceManager.GetString("MSG_DELETE_PAGE", resourceCulture);
            }
        }
        
        internal static string MSG_DELETE_PROFILE {
            get {
                return ResourceManager.GetString("MSG_DELETE_PROFILE", resourceCulture);
            }
        }
        
        internal static string MSG_DELETING_ENTRIES {
            get {
                return ResourceManager.GetString("MSG_DELETING_ENTRIES", resourceCulture);
            }
        }
        
        internal static string MSG_DEVICE_BLOCKED {
            get {
                return ResourceManager.GetString("MSG_DEVICE_BLOCKED", resourceCulture);
            }
        }
        
        internal static string MSG_DISCARD_DRAFT {
            get {
                return ResourceManager.GetString("MSG_DISCARD_DRAFT", resourceCulture);
            }
        }
        
        internal static string MSG_DISCARD_DRAFT_CONFIRMATION {
            get {
                return ResourceManager.GetString("MSG_DISCARD_DRAFT_CONFIRMATION", resourceCulture);
            }
        }
        
        internal static string MSG_DISCARD_DRAFT_CONFIRMATION_MULTI {
            get {
                return ResourceManager.GetString("MSG_DISCARD_DRAFT_CONFIRMATION_MULTI", resourceCulture);
            }
        }
        
        internal static string MSG_DISCARD_DRAFT_MULTI {
            get {
                return ResourceManager.GetString("MSG_DISCARD_DRAFT_MULTI", resourceCulture);
            }
        }
        
        internal static string MSG_DOC_SIGNED_SUCCESSFULLY {
            get {
                return ResourceManager.GetString("MSG_DOC_SIGNED_SUCCESSFULLY", resourceCulture);
            }
        }
        
        internal static string MSG_DOCS_SIGNED_SUCCESSFULLY_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_DOCS_SIGNED_SUCCESSFULLY_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_DOCUMENT_HAS_BEEN_SAVED {
            get {
                return ResourceManager.GetString("MSG_DOCUMENT_HAS_BEEN_SAVED", resourceCulture);
            }
        }
        
        internal static string MSG_DOCUMENT_OFFLINE_DONE {
            get {
                return ResourceManager.GetString("MSG_DOCUMENT_OFFLINE_DONE", resourceCulture);
            }
        }
        
        internal static string MSG_DOCUMENT_PROCESS_IN_PROGRESS {
            get {
                return ResourceManager.GetString("MSG_DOCUMENT_PROCESS_IN_PROGRESS", resourceCulture);
            }
        }
        
        internal static string MSG_DOCUMENT_REMOVE_FROM_OFFLINE {
            get {
                return ResourceManager.GetString("MSG_DOCUMENT_REMOVE_FROM_OFFLINE", resourceCulture);
            }
        }
        
        internal static string MSG_DOCUMENT_TEXT_ANNOTATION_NEED_SELECTION {
            get {
                return ResourceManager.GetString("MSG_DOCUMENT_TEXT_ANNOTATION_NEED_SELECTION", resourceCulture);
            }
        }
        
        internal static string MSG_DOCUMENT_UPLOAD_IN_PROGRESS {
            get {
                return ResourceManager.GetString("MSG_DOCUMENT_UPLOAD_IN_PROGRESS", resourceCulture);
            }
        }
        
        internal static string MSG_DOCUMENTS_FAILURE_MESSAGE {
            get {
                return ResourceManager.GetString("MSG_DOCUMENTS_FAILURE_MESSAGE", resourceCulture);
            }
        }
        
        internal static string MSG_DOCUMENTS_OFFLINE_DONE_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_DOCUMENTS_OFFLINE_DONE_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_DOCUMENTS_REMOVE_FROM_OFFLINE_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_DOCUMENTS_REMOVE_FROM_OFFLINE_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_DOWNLOAD_ABORTED {
            get {
                return ResourceManager.GetString("MSG_DOWNLOAD_ABORTED", resourceCulture);
            }
        }
        
        internal static string MSG_DRAFT_SAVED {
            get {
                return ResourceManager.GetString("MSG_DRAFT_SAVED", resourceCulture);
            }
        }
        
        internal static string MSG_DRAFT_SYNC_DONE {
            get {
                return ResourceManager.GetString("MSG_DRAFT_SYNC_DONE", resourceCulture);
            }
        }
        
        internal static string MSG_DRAFTS_FAILURE_MESSAGE {
            get {
                return ResourceManager.GetString("MSG_DRAFTS_FAILURE_MESSAGE", resourceCulture);
            }
        }
        
        internal static string MSG_DRAFTS_SYNC_DONE_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_DRAFTS_SYNC_DONE_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_DUE_DATE_SET_PAST {
            get {
                return ResourceManager.GetString("MSG_DUE_DATE_SET_PAST", resourceCulture);
            }
        }
        
        internal static string MSG_DUP_CUSTOM_KEY {
            get {
                return ResourceManager.GetString("MSG_DUP_CUSTOM_KEY", resourceCulture);
            }
        }
        
        internal static string MSG_EDIT_DUE_DATE_FAILED {
            get {
                return ResourceManager.GetString("MSG_EDIT_DUE_DATE_FAILED", resourceCulture);
            }
        }
        
        internal static string MSG_EDOC_READ_LOCAL_ERROR {
            get {
                return ResourceManager.GetString("MSG_EDOC_READ_LOCAL_ERROR", resourceCulture);
            }
        }
        
        internal static string MSG_EDOC_TOO_LARGE {
            get {
                return ResourceManager.GetString("MSG_EDOC_TOO_LARGE", resourceCulture);
            }
        }
        
        internal static string MSG_EMAIL_EXPIRE {
            get {
                return ResourceManager.GetString("MSG_EMAIL_EXPIRE", resourceCulture);
            }
        }
        
        internal static string MSG_EMAIL_FORMAT {
            get {
                return ResourceManager.GetString("MSG_EMAIL_FORMAT", resourceCulture);
            }
        }
        
        internal static string MSG_EMAIL_NOT_EXIST {
            get {
                return ResourceManager.GetString("MSG_EMAIL_NOT_EXIST", resourceCulture);
            }
        }
        
        internal static string MSG_EMAIL_REGISTERED {
            get {
                return ResourceManager.GetString("MSG_EMAIL_REGISTERED", resourceCulture);
            }
        }
        
        internal static string MSG_EMPTY_DOC_MANIFEST {
            get {
                return ResourceManager.GetString("MSG_EMPTY_DOC_MANIFEST", resourceCulture);
            }
        }
        
        internal static string MSG_EMPTY_EMAIL {
            get {
                return ResourceManager.GetString("MSG_EMPTY_EMAIL", resourceCulture);
            }
        }
        
        internal static string MSG_EMPTY_ENTRY_NAME {
            get {
                return ResourceManager.GetString("MSG_EMPTY_ENTRY_NAME", resourceCulture);
            }
        }
        
        internal static string MSG_EMPTY_FOLDER_NAME {
            get {
                return ResourceManager.GetString("MSG_EMPTY_FOLDER_NAME", resourceCulture);
            }
        }
        
        internal static string MSG_EMPTY_LIBRARY_NAME {
            get {
                return ResourceManager.GetString("MSG_EMPTY_LIBRARY_NAME", resourceCulture);
            }
        }
        
        internal static string MSG_EMPTY_PROFILE_NAME {
            get {
                return ResourceManager.GetString("MSG_EMPTY_PROFILE_NAME", resourceCulture);
            }
        }
        
        internal static string MSG_EMPTY_TAG_NAME {
            get {
                return ResourceManager.GetString("MSG_EMPTY_TAG_NAME", resourceCulture);
            }
        }
        
        internal static string MSG_ENABLE_TRACK {
            get {
                return ResourceManager.GetString("MSG_ENABLE_TRACK", resourceCulture);
            }
        }
        
        internal static string MSG_ENTRIES {
            get {
                return ResourceManager.GetString("MSG_ENTRIES", resourceCulture);
            }
        }
        
        internal static string MSG_ENTRIES_FAILURE_MESSAGE {
            get {
                return ResourceManager.GetString("MSG_ENTRIES_FAILURE_MESSAGE", resourceCulture);
            }
        }
        
        internal static string MSG_ENTRIES_OFFLINE_DONE_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_ENTRIES_OFFLINE_DONE_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_ENTRY {
            get {
                return ResourceManager.GetString("MSG_ENTRY", resourceCulture);
            }
        }
        
        internal static string MSG_ENTRY_CHECKOUTED {
            get {
                return ResourceManager.GetString("MSG_ENTRY_CHECKOUTED", resourceCulture);
            }
        }
        
        internal static string MSG_ENTRY_LOCKED {
            get {
                return ResourceManager.GetString("MSG_ENTRY_LOCKED", resourceCulture);
            }
        }
        
        internal static string MSG_ENTRY_NAME_INVALID {
            get {
                return ResourceManager.GetString("MSG_ENTRY_NAME_INVALID", resourceCulture);
            }
        }
        
        internal static string MSG_ENTRY_NOT_FOUND {
            get {
                return ResourceManager.GetString("MSG_ENTRY_NOT_FOUND", resourceCulture);
            }
        }
        
        internal static string MSG_ENTRY_PATH_COPIED {
            get {
                return ResourceManager.GetString("MSG_ENTRY_PATH_COPIED", resourceCulture);
            }
        }
        
        internal static string MSG_ENTRY_PATH_EMPTY {
            get {
                return ResourceManager.GetString("MSG_ENTRY_PATH_EMPTY", resourceCulture);
            }
        }
        
        internal static string MSG_ERR_ADD_TO_LIBRARY {
            get {
                return ResourceManager.GetString("MSG_ERR_ADD_TO_LIBRARY", resourceCulture);
            }
        }
        
        internal static string MSG_ERR_BUSINESS_PROCESS {
            get {
                return ResourceManager.GetString("MSG_ERR_BUSINESS_PROCESS", resourceCulture);
            }
        }
        
        internal static string MSG_ERR_EMAIL {
            get {
                return ResourceManager.GetString("MSG_ERR_EMAIL", resourceCulture);
            }
        }
        
        internal static string MSG_ERR_METADATA {
            get {
                return ResourceManager.GetString("MSG_ERR_METADATA", resourceCulture);
            }
        }
        
        internal static string MSG_ERR_PREVIEW {
            get {
                return ResourceManager.GetString("MSG_ERR_PREVIEW", resourceCulture);
            }
        }
        
        internal static string MSG_ERR_PRINT {
            get {
                return ResourceManager.GetString("MSG_ERR_PRINT", resourceCulture);
            }
        }
        
        internal static string MSG_ERR_REMOVE_FROM_LIBRARY {
            get {
                return ResourceManager.GetString("MSG_ERR_REMOVE_FROM_LIBRARY", resourceCulture);
            }
        }
        
        internal static string MSG_ERROR_FIELD_CUSTOM_CONSTRAINT_FAILURE {
            get {
                return ResourceManager.GetString("MSG_ERROR_FIELD_CUSTOM_CONSTRAINT_FAILURE", resourceCulture);
            }
        }
        
        internal static string MSG_ERROR_FIELD_LONG_INT_OUT_OF_RANGE {
            get {
                return ResourceManager.GetString("MSG_ERROR_FIELD_LONG_INT_OUT_OF_RANGE", resourceCulture);
            }
        }
        
        internal static string MSG_ERROR_FIELD_NUMBER_OUT_OF_RANGE {
            get {
                return ResourceManager.GetString("MSG_ERROR_FIELD_NUMBER_OUT_OF_RANGE", resourceCulture);
            }
        }
        
        internal static string MSG_ERROR_FIELD_REQUIRED {
            get {
                return ResourceManager.GetString("MSG_ERROR_FIELD_REQUIRED", resourceCulture);
            }
        }
        
        internal static string MSG_ERROR_FIELD_SHORT_INT_OUT_OF_RANGE {
            get {
                return ResourceManager.GetString("MSG_ERROR_FIELD_SHORT_INT_OUT_OF_RANGE", resourceCulture);
            }
        }
        
        internal static string MSG_ERROR_FIELD_STRING_TOO_LONG {
            get {
                return ResourceManager.GetString("MSG_ERROR_FIELD_STRING_TOO_LONG", resourceCulture);
            }
        }
        
        internal static string MSG_ERROR_FORM_UNREACHABLE {
            get {
                return ResourceManager.GetString("MSG_ERROR_FORM_UNREACHABLE", resourceCulture);
            }
        }
        
        internal static string MSG_ERROR_LOG_IN_TO_FORM_SERVER_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_ERROR_LOG_IN_TO_FORM_SERVER_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_ERROR_LOG_IN_TO_REPOSITORY_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_ERROR_LOG_IN_TO_REPOSITORY_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_ERROR_MAP_API_NOT_SET {
            get {
                return ResourceManager.GetString("MSG_ERROR_MAP_API_NOT_SET", resourceCulture);
            }
        }
        
        internal static string MSG_ERROR_SEARCH_LOCATION {
            get {
                return ResourceManager.GetString("MSG_ERROR_SEARCH_LOCATION", resourceCulture);
            }
        }
        
        internal static string MSG_ERROR_TOKEN_GEOLOCATION_GET {
            get {
                return ResourceManager.GetString("MSG_ERROR_TOKEN_GEOLOCATION_GET", resourceCulture);
            }
        }
        
        internal static string MSG_EXPORT_EDOC_DISABLED {
            get {
                return ResourceManager.GetString("MSG_EXPORT_EDOC_DISABLED", resourceCulture);
            }
        }
        
        internal static string MSG_FAILED_TO_COPY {
            get {
                return ResourceManager.GetString("MSG_FAILED_TO_COPY", resourceCulture);
            }
        }
        
        internal static string MSG_FAILED_TO_DELETE {
            get {
                return ResourceManager.GetString("MSG_FAILED_TO_DELETE", resourceCulture);
            }
        }
        
        internal static string MSG_FAILED_TO_MOVE {
            get {
                return ResourceManager.GetString("MSG_FAILED_TO_MOVE", resourceCulture);
            }
        }
        
        internal static string MSG_FILE_DOES_NOT_EXIST {
            get {
                return ResourceManager.GetString("MSG_FILE_DOES_NOT_EXIST", resourceCulture);
            }
        }
        
        internal static string MSG_FOLDER_OFFLINE_DONE {
            get {
                return ResourceManager.GetString("MSG_FOLDER_OFFLINE_DONE", resourceCulture);
            }
        }
        
        internal static string MSG_FOLDERS_FAILURE_MESSAGE {
            get {
                return ResourceManager.GetString("MSG_FOLDERS_FAILURE_MESSAGE", resourceCulture);
            }
        }
        
        internal static string MSG_FOLDERS_OFFLINE_DONE_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_FOLDERS_OFFLINE_DONE_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_FORM_CANCEL_CONFIRM {
            get {
                return ResourceManager.GetString("MSG_FORM_CANCEL_CONFIRM", resourceCulture);
            }
        }
        
        internal static string MSG_FORM_DOES_NOT_SUPPORT_OFFLINE {
            get {
                return ResourceManager.GetString("MSG_FORM_DOES_NOT_SUPPORT_OFFLINE", resourceCulture);
            }
        }
        
        internal static string MSG_FORM_MANUAL_TRIGGER_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_FORM_MANUAL_TRIGGER_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_FORM_MANUAL_TRIGGER_SUCCESS {
            get {
                return ResourceManager.GetString("MSG_FORM_MANUAL_TRIGGER_SUCCESS", resourceCulture);
            }
        }
        
        internal static string MSG_FORM_OFFLINE_DONE {
            get {
                return ResourceManager.GetString("MSG_FORM_OFFLINE_DONE", resourceCulture);
            }
        }
        
        internal static string MSG_FORMS_FAILURE_MESSAGE {
            get {
                return ResourceManager.GetString("MSG_FORMS_FAILURE_MESSAGE", resourceCulture);
            }
        }
        
        internal static string MSG_FORMS_OFFLINE_DONE_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_FORMS_OFFLINE_DONE_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_GPS_PERMISSION_DENIED {
            get {
                return ResourceManager.GetString("MSG_GPS_PERMISSION_DENIED", resourceCulture);
            }
        }
        
        internal static string MSG_GPS_POSITION_UNAVAILABLE {
            get {
                return ResourceManager.GetString("MSG_GPS_POSITION_UNAVAILABLE", resourceCulture);
            }
        }
        
        internal static string MSG_GPS_SERVICE_UNAVAILABLE {
            get {
                return ResourceManager.GetString("MSG_GPS_SERVICE_UNAVAILABLE", resourceCulture);
            }
        }
        
        internal static string MSG_GPS_TIMEOUT {
            get {
                return ResourceManager.GetString("MSG_GPS_TIMEOUT", resourceCulture);
            }
        }
        
        internal static string MSG_IMAGE_PROCESSING_OFFLINE {
            get {
                return ResourceManager.GetString("MSG_IMAGE_PROCESSING_OFFLINE", resourceCulture);
            }
        }
        
        internal static string MSG_IMPORT_BRIEFCASE_NO_PERMISSION {
            get {
                return ResourceManager.GetString("MSG_IMPORT_BRIEFCASE_NO_PERMISSION", resourceCulture);
            }
        }
        
        internal static string MSG_IMPORT_EDOC_NO_PERMISSION {
            get {
                return ResourceManager.GetString("MSG_IMPORT_EDOC_NO_PERMISSION", resourceCulture);
            }
        }
        
        internal static string MSG_INCORRECT_CLOUD_REQUEST {
            get {
                return ResourceManager.GetString("MSG_INCORRECT_CLOUD_REQUEST", resourceCulture);
            }
        }
        
        internal static string MSG_INVALID_FILE_FORMAT {
            get {
                return ResourceManager.GetString("MSG_INVALID_FILE_FORMAT", resourceCulture);
            }
        }
        
        internal static string MSG_INVALID_FORMS_LINK {
            get {
                return ResourceManager.GetString("MSG_INVALID_FORMS_LINK", resourceCulture);
            }
        }
        
        internal static string MSG_INVALID_GEO_COORDINATES {
            get {
                return ResourceManager.GetString("MSG_INVALID_GEO_COORDINATES", resourceCulture);
            }
        }
        
        internal static string MSG_ITEM_ADDED_STAR {
            get {
                return ResourceManager.GetString("MSG_ITEM_ADDED_STAR", resourceCulture);
            }
        }
        
        internal static string MSG_ITEM_HAS_BEEN_ADDED_TO_LIBRARY_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_ITEM_HAS_BEEN_ADDED_TO_LIBRARY_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_ITEM_HAS_BEEN_COPIED {
            get {
                return ResourceManager.GetString("MSG_ITEM_HAS_BEEN_COPIED", resourceCulture);
            }
        }
        
        internal static string MSG_ITEM_HAS_BEEN_DELETED {
            get {
                return ResourceManager.GetString("MSG_ITEM_HAS_BEEN_DELETED", resourceCulture);
            }
        }
        
        internal static string MSG_ITEM_HAS_BEEN_EXPORTED {
            get {
                return ResourceManager.GetString("MSG_ITEM_HAS_BEEN_EXPORTED", resourceCulture);
            }
        }
        
        internal static string MSG_ITEM_HAS_BEEN_MOVED {
            get {
                return ResourceManager.GetString("MSG_ITEM_HAS_BEEN_MOVED", resourceCulture);
            }
        }
        
        internal static string MSG_ITEM_PURGED {
            get {
                return ResourceManager.GetString("MSG_ITEM_PURGED", resourceCulture);
            }
        }
        
        internal static string MSG_ITEM_REMOVED_FROM_LIBRARY_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_ITEM_REMOVED_FROM_LIBRARY_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_ITEM_REMOVED_STAR {
            get {
                return ResourceManager.GetString("MSG_ITEM_REMOVED_STAR", resourceCulture);
            }
        }
        
        internal static string MSG_ITEM_RESTORED {
            get {
                return ResourceManager.GetString("MSG_ITEM_RESTORED", resourceCulture);
            }
        }
        
        internal static string MSG_ITEMS_HAS_BEEN_COPIED_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_ITEMS_HAS_BEEN_COPIED_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_ITEMS_HAS_BEEN_DELETED_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_ITEMS_HAS_BEEN_DELETED_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_ITEMS_HAS_BEEN_EXPORTED_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_ITEMS_HAS_BEEN_EXPORTED_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_ITEMS_HAS_BEEN_MOVED_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_ITEMS_HAS_BEEN_MOVED_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_ITEMS_HAVE_BEEN_ADDED_TO_LIBRARY_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_ITEMS_HAVE_BEEN_ADDED_TO_LIBRARY_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_ITEMS_PURGED {
            get {
                return ResourceManager.GetString("MSG_ITEMS_PURGED", resourceCulture);
            }
        }
        
        internal static string MSG_ITEMS_REMOVED_FROM_LIBRARY_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_ITEMS_REMOVED_FROM_LIBRARY_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_ITEMS_RESTORED {
            get {
                return ResourceManager.GetString("MSG_ITEMS_RESTORED", resourceCulture);
            }
        }
        
        internal static string MSG_LIBRARY_DELETED_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_LIBRARY_DELETED_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_LIBRARY_EXIST {
            get {
                return ResourceManager.GetString("MSG_LIBRARY_EXIST", resourceCulture);
            }
        }
        
        internal static string MSG_LOCAL_FILE_CANCEL {
            get {
                return ResourceManager.GetString("MSG_LOCAL_FILE_CANCEL", resourceCulture);
            }
        }
        
        internal static string MSG_LOCATION_PERMISSION_PROMPT_IOS {
            get {
                return ResourceManager.GetString("MSG_LOCATION_PERMISSION_PROMPT_IOS", resourceCulture);
            }
        }
        
        internal static string MSG_LOCATION_PERMISSION_PROMPT_WINDOWS {
            get {
                return ResourceManager.GetString("MSG_LOCATION_PERMISSION_PROMPT_WINDOWS", resourceCulture);
            }
        }
        
        internal static string MSG_LOCATION_UNAVAILABLE {
            get {
                return ResourceManager.GetString("MSG_LOCATION_UNAVAILABLE", resourceCulture);
            }
        }
        
        internal static string MSG_LOCK_FORM_SET_PASSCODE {
            get {
                return ResourceManager.GetString("MSG_LOCK_FORM_SET_PASSCODE", resourceCulture);
            }
        }
        
        internal static string MSG_LOG_OUT_CONFIRMATION {
            get {
                return ResourceManager.GetString("MSG_LOG_OUT_CONFIRMATION", resourceCulture);
            }
        }
        
        internal static string MSG_LOG_OUT_WITH_BOTH_UPLOAD {
            get {
                return ResourceManager.GetString("MSG_LOG_OUT_WITH_BOTH_UPLOAD", resourceCulture);
            }
        }
        
        internal static string MSG_LOG_OUT_WITH_FORM_UPLOAD {
            get {
                return ResourceManager.GetString("MSG_LOG_OUT_WITH_FORM_UPLOAD", resourceCulture);
            }
        }
        
        internal static string MSG_LOG_OUT_WITH_UPLOAD {
            get {
                return ResourceManager.GetString("MSG_LOG_OUT_WITH_UPLOAD", resourceCulture);
            }
        }
        
        internal static string MSG_MAKE_OFFLINE_CONFIRMATION {
            get {
                return ResourceManager.GetString("MSG_MAKE_OFFLINE_CONFIRMATION", resourceCulture);
            }
        }
        
        internal static string MSG_METADATA_CANCEL {
            get {
                return ResourceManager.GetString("MSG_METADATA_CANCEL", resourceCulture);
            }
        }
        
        internal static string MSG_MOVING_ENTRIES {
            get {
                return ResourceManager.GetString("MSG_MOVING_ENTRIES", resourceCulture);
            }
        }
        
        internal static string MSG_NAME_CONFLICTION {
            get {
                return ResourceManager.GetString("MSG_NAME_CONFLICTION", resourceCulture);
            }
        }
        
        internal static string MSG_NETWORK_ERROR_FORMATTER {
            get {
                return ResourceManager.GetString("MSG_NETWORK_ERROR_FORMATTER", resourceCulture);
            }
        }
        
        internal static string MSG_NETWORK_FAILURE {
            get {
                return ResourceManager.GetString("MSG_NETWORK_FAILURE", resourceCulture);
            }
        }
        
        internal static string MSG_NETWORK_FAILURE_OFFLINE {
            get {
                return ResourceManager.GetString("MSG_NETWORK_FAILURE_OFFLINE", resourceCulture);
            }
        }
        
        internal static string MSG_NETWORK_NOT_FOUND_OFFLINE {
            get {
                return ResourceManager.GetString("MSG_NETWORK_NOT_FOUND_OFFLINE", resourceCulture);
            }
        }
        
        internal static string MSG_NEW_DOC_CANCEL {
            get {
                return ResourceManager.GetString("MSG_NEW_DOC_CANCEL", resourceCulture);
            }
        }
        
        internal static string MSG_NEW_DOC_DELETE_PAGE {
            get {
                return ResourceManager.GetString("MSG_NEW_DOC_DELETE_PAGE", resourceCulture);
            }
        }
        
        internal static string MSG_NEW_DOC_EMPTY_NAME {
            get {
                return ResourceManager.GetString("MSG_NEW_DOC_EMPTY_NAME", resourceCulture);
            }
        }
        
        internal static string MSG_NEW_DOC_NAME_EXIST {
            get {
                return ResourceManager.GetString("MSG_NEW_DOC_NAME_EXIST", resourceCulture);
            }
        }
        
        internal static string MSG_NO_APP_CAN_OPEN_EDOC {
            get {
                return ResourceManager.GetString("MSG_NO_APP_CAN_OPEN_EDOC", resourceCulture);
            }
        }
        
        internal static string MSG_NO_AUDIO_RECORDER_APPLICATION {
            get {
                return ResourceManager.GetString("MSG_NO_AUDIO_RECORDER_APPLICATION", resourceCulture);
            }
        }
        
        internal static string MSG_NO_BP_ENTITY {
            get {
                return ResourceManager.GetString("MSG_NO_BP_ENTITY", resourceCulture);
            }
        }
        
        internal static string MSG_NO_EDOC {
            get {
                return ResourceManager.GetString("MSG_NO_EDOC", resourceCulture);
            }
        }
        
        internal static string MSG_NO_SEARCH_FEATURE_RIGHT {
            get {
                return ResourceManager.GetString("MSG_NO_SEARCH_FEATURE_RIGHT", resourceCulture);
            }
        }
        
        internal static string MSG_NO_STARTABLE_BP {
            get {
                return ResourceManager.GetString("MSG_NO_STARTABLE_BP", resourceCulture);
            }
        }
        
        internal static string MSG_NO_WIFI_TO_UPLOAD {
            get {
                return ResourceManager.GetString("MSG_NO_WIFI_TO_UPLOAD", resourceCulture);
            }
        }
        
        internal static string MSG_NOT_DOC_MANIFEST {
            get {
                return ResourceManager.GetString("MSG_NOT_DOC_MANIFEST", resourceCulture);
            }
        }
        
        internal static string MSG_NOTHING_TO_SHARE {
            get {
                return ResourceManager.GetString("MSG_NOTHING_TO_SHARE", resourceCulture);
            }
        }
    }
}
