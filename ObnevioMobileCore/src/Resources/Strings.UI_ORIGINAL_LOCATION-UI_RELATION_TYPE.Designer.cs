namespace Obnevio.Mobile.Core.Resources {
    
    internal partial class Strings {
        
        internal static string UI_ORIGINAL_LOCATION {
            get {
                return ResourceManager.GetString("UI_ORIGINAL_LOCATION", resourceCulture);
            }
        }
        
        internal static string UI_OTHER_BLANK {
            get {
                return ResourceManager.GetString("UI_OTHER_BLANK", resourceCulture);
            }
        }
        
        internal static string UI_OTHERS {
            get {
                return ResourceManager.GetString("UI_OTHERS", resourceCulture);
            }
        }
        
        internal static string UI_OUTBOX {
            get {
                return ResourceManager.GetString("UI_OUTBOX", resourceCulture);
            }
        }
        
        internal static string UI_OUTDATED_SETTING {
            get {
                return ResourceManager.GetString("UI_OUTDATED_SETTING", resourceCulture);
            }
        }
        
        internal static string UI_OVERDUE {
            get {
                return ResourceManager.GetString("UI_OVERDUE", resourceCulture);
            }
        }
        
        internal static string UI_PAGE {
            get {
                return ResourceManager.GetString("UI_PAGE", resourceCulture);
            }
        }
        
        internal static string UI_PAGE_CONTAINS_NO_IMAGE {
            get {
                return ResourceManager.GetString("UI_PAGE_CONTAINS_NO_IMAGE", resourceCulture);
            }
        }
        
        internal static string UI_PAGE_SIZE {
            get {
                return ResourceManager.GetString("UI_PAGE_SIZE", resourceCulture);
            }
        }
        
        internal static string UI_PAGE_SIZE_AUTO_DETECT {
            get {
                return ResourceManager.GetString("UI_PAGE_SIZE_AUTO_DETECT", resourceCulture);
            }
        }
        
        internal static string UI_PAGES {
            get {
                return ResourceManager.GetString("UI_PAGES", resourceCulture);
            }
        }
        
        internal static string UI_PARENTHESIS_ME {
            get {
                return ResourceManager.GetString("UI_PARENTHESIS_ME", resourceCulture);
            }
        }
        
        internal static string UI_PARTICIPANTS_LABEL {
            get {
                return ResourceManager.GetString("UI_PARTICIPANTS_LABEL", resourceCulture);
            }
        }
        
        internal static string UI_PASSCODE {
            get {
                return ResourceManager.GetString("UI_PASSCODE", resourceCulture);
            }
        }
        
        internal static string UI_PASSCODE_NOTE {
            get {
                return ResourceManager.GetString("UI_PASSCODE_NOTE", resourceCulture);
            }
        }
        
        internal static string UI_PASSCODE_RESET {
            get {
                return ResourceManager.GetString("UI_PASSCODE_RESET", resourceCulture);
            }
        }
        
        internal static string UI_PASSWORD {
            get {
                return ResourceManager.GetString("UI_PASSWORD", resourceCulture);
            }
        }
        
        internal static string UI_PASSWORD_ERROR {
            get {
                return ResourceManager.GetString("UI_PASSWORD_ERROR", resourceCulture);
            }
        }
        
        internal static string UI_PASSWORD_EXPIRED {
            get {
                return ResourceManager.GetString("UI_PASSWORD_EXPIRED", resourceCulture);
            }
        }
        
        internal static string UI_PAUSE_ALL_UPLOADS {
            get {
                return ResourceManager.GetString("UI_PAUSE_ALL_UPLOADS", resourceCulture);
            }
        }
        
        internal static string UI_PAYMENT_ATTRIBUTES {
            get {
                return ResourceManager.GetString("UI_PAYMENT_ATTRIBUTES", resourceCulture);
            }
        }
        
        internal static string UI_PAYMENT_AUTHORIZED {
            get {
                return ResourceManager.GetString("UI_PAYMENT_AUTHORIZED", resourceCulture);
            }
        }
        
        internal static string UI_PAYMENT_AUTHORIZING {
            get {
                return ResourceManager.GetString("UI_PAYMENT_AUTHORIZING", resourceCulture);
            }
        }
        
        internal static string UI_PAYMENT_CURRENCY {
            get {
                return ResourceManager.GetString("UI_PAYMENT_CURRENCY", resourceCulture);
            }
        }
        
        internal static string UI_PAYMENT_FAILED {
            get {
                return ResourceManager.GetString("UI_PAYMENT_FAILED", resourceCulture);
            }
        }
        
        internal static string UI_PAYMENT_FREEPAYMENT {
            get {
                return ResourceManager.GetString("UI_PAYMENT_FREEPAYMENT", resourceCulture);
            }
        }
        
        internal static string UI_PAYMENT_GATEWAY {
            get {
                return ResourceManager.GetString("UI_PAYMENT_GATEWAY", resourceCulture);
            }
        }
        
        internal static string UI_PAYMENT_GATEWAY_AUTHORIZEDOTNET {
            get {
                return ResourceManager.GetString("UI_PAYMENT_GATEWAY_AUTHORIZEDOTNET", resourceCulture);
            }
        }
        
        internal static string UI_PAYMENT_GATEWAY_PAYPAL {
            get {
                return ResourceManager.GetString("UI_PAYMENT_GATEWAY_PAYPAL", resourceCulture);
            }
        }
        
        internal static string UI_PAYMENT_GATEWAY_STRIPE {
            get {
                return ResourceManager.GetString("UI_PAYMENT_GATEWAY_STRIPE", resourceCulture);
            }
        }
        
        internal static string UI_PAYMENT_HISTORY {
            get {
                return ResourceManager.GetString("UI_PAYMENT_HISTORY", resourceCulture);
            }
        }
        
        internal static string UI_PAYMENT_IGNORED {
            get {
                return ResourceManager.GetString("UI_PAYMENT_IGNORED", resourceCulture);
            }
        }
        
        internal static string UI_PAYMENT_IGNORED_ACTION {
            get {
                return ResourceManager.GetString("UI_PAYMENT_IGNORED_ACTION", resourceCulture);
            }
        }
        
        internal static string UI_PAYMENT_PRICE {
            get {
                return ResourceManager.GetString("UI_PAYMENT_PRICE", resourceCulture);
            }
        }
        
        internal static string UI_PAYMENT_SETTLED {
            get {
                return ResourceManager.GetString("UI_PAYMENT_SETTLED", resourceCulture);
            }
        }
        
        internal static string UI_PAYMENT_SETTLEMENT_CONFIRMED {
            get {
                return ResourceManager.GetString("UI_PAYMENT_SETTLEMENT_CONFIRMED", resourceCulture);
            }
        }
        
        internal static string UI_PAYMENT_SETTLEMENT_PENDING {
            get {
                return ResourceManager.GetString("UI_PAYMENT_SETTLEMENT_PENDING", resourceCulture);
            }
        }
        
        internal static string UI_PAYMENT_SETTLING {
            get {
                return ResourceManager.GetString("UI_PAYMENT_SETTLING", resourceCulture);
            }
        }
        
        internal static string UI_PAYMENT_SUBMITTED_FOR_SETTLEMENT {
            get {
                return ResourceManager.GetString("UI_PAYMENT_SUBMITTED_FOR_SETTLEMENT", resourceCulture);
            }
        }
        
        internal static string UI_PAYMENT_SUCCESS {
            get {
                return ResourceManager.GetString("UI_PAYMENT_SUCCESS", resourceCulture);
            }
        }
        
        internal static string UI_PAYMENT_TRANSACTIONID {
            get {
                return ResourceManager.GetString("UI_PAYMENT_TRANSACTIONID", resourceCulture);
            }
        }
        
        internal static string UI_PAYMENT_TRANSACTIONSTATUS {
            get {
                return ResourceManager.GetString("UI_PAYMENT_TRANSACTIONSTATUS", resourceCulture);
            }
        }
        
        internal static string UI_PDF_BAD_USER_PASSWORD {
            get {
                return ResourceManager.GetString("UI_PDF_BAD_USER_PASSWORD", resourceCulture);
            }
        }
        
        internal static string UI_PDF_ENCRYPTED {
            get {
                return ResourceManager.GetString("UI_PDF_ENCRYPTED", resourceCulture);
            }
        }
        
        internal static string UI_PDF_INVALID_FORMAT {
            get {
                return ResourceManager.GetString("UI_PDF_INVALID_FORMAT", resourceCulture);
            }
        }
        
        internal static string UI_PDF_INVALID_PASSWORD {
            get {
                return ResourceManager.GetString("UI_PDF_INVALID_PASSWORD", resourceCulture);
            }
        }
        
        internal static string UI_PDF_NOTE {
            get {
                return ResourceManager.GetString("UI_PDF_NOTE", resourceCulture);
            }
        }
        
        internal static string UI_PDF_OPEN_ERROR {
            get {
                return ResourceManager.GetString("UI_PDF_OPEN_ERROR", resourceCulture);
            }
        }
        
        internal static string UI_PDF_REQUIRE_PASSWORD {
            get {
                return ResourceManager.GetString("UI_PDF_REQUIRE_PASSWORD", resourceCulture);
            }
        }
        
        internal static string UI_PDF_REQUIRE_PASSWORD_TITLE {
            get {
                return ResourceManager.GetString("UI_PDF_REQUIRE_PASSWORD_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_PDF_UNKNOWN_ENCRYPTION {
            get {
                return ResourceManager.GetString("UI_PDF_UNKNOWN_ENCRYPTION", resourceCulture);
            }
        }
        
        internal static string UI_PDF_UNKNOWN_ERROR {
            get {
                return ResourceManager.GetString("UI_PDF_UNKNOWN_ERROR", resourceCulture);
            }
        }
        
        internal static string UI_PENDING_TASKS {
            get {
                return ResourceManager.GetString("UI_PENDING_TASKS", resourceCulture);
            }
        }
        
        internal static string UI_PERMISSION_DENIED {
            get {
                return ResourceManager.GetString("UI_PERMISSION_DENIED", resourceCulture);
            }
        }
        
        internal static string UI_PHONENUMBER {
            get {
                return ResourceManager.GetString("UI_PHONENUMBER", resourceCulture);
            }
        }
        
        internal static string UI_PHOTO_MODE {
            get {
                return ResourceManager.GetString("UI_PHOTO_MODE", resourceCulture);
            }
        }
        
        internal static string UI_PHOTOS_AND_VIDEOS {
            get {
                return ResourceManager.GetString("UI_PHOTOS_AND_VIDEOS", resourceCulture);
            }
        }
        
        internal static string UI_PICK_CERTIFICATE {
            get {
                return ResourceManager.GetString("UI_PICK_CERTIFICATE", resourceCulture);
            }
        }
        
        internal static string UI_PICK_FORMS_SERVER {
            get {
                return ResourceManager.GetString("UI_PICK_FORMS_SERVER", resourceCulture);
            }
        }
        
        internal static string UI_PICK_FROM_REPOSITORY {
            get {
                return ResourceManager.GetString("UI_PICK_FROM_REPOSITORY", resourceCulture);
            }
        }
        
        internal static string UI_PICK_REPOSITORY {
            get {
                return ResourceManager.GetString("UI_PICK_REPOSITORY", resourceCulture);
            }
        }
        
        internal static string UI_PLACES {
            get {
                return ResourceManager.GetString("UI_PLACES", resourceCulture);
            }
        }
        
        internal static string UI_PREPARING_TO_PRINT_FORMATTER {
            get {
                return ResourceManager.GetString("UI_PREPARING_TO_PRINT_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_PREVIOUS {
            get {
                return ResourceManager.GetString("UI_PREVIOUS", resourceCulture);
            }
        }
        
        internal static string UI_PRINT {
            get {
                return ResourceManager.GetString("UI_PRINT", resourceCulture);
            }
        }
        
        internal static string UI_PRINT_DOWNLOAD_PROGRESS_FORMATTER {
            get {
                return ResourceManager.GetString("UI_PRINT_DOWNLOAD_PROGRESS_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_PRINT_PROGRESS_FORMATTER {
            get {
                return ResourceManager.GetString("UI_PRINT_PROGRESS_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_PRIORITY {
            get {
                return ResourceManager.GetString("UI_PRIORITY", resourceCulture);
            }
        }
        
        internal static string UI_PRIVACY {
            get {
                return ResourceManager.GetString("UI_PRIVACY", resourceCulture);
            }
        }
        
        internal static string UI_PRIVATE {
            get {
                return ResourceManager.GetString("UI_PRIVATE", resourceCulture);
            }
        }
        
        internal static string UI_PROCESS {
            get {
                return ResourceManager.GetString("UI_PROCESS", resourceCulture);
            }
        }
        
        internal static string UI_PROCESS_CANCELED {
            get {
                return ResourceManager.GetString("UI_PROCESS_CANCELED", resourceCulture);
            }
        }
        
        internal static string UI_PROCESS_COMPLETED {
            get {
                return ResourceManager.GetString("UI_PROCESS_COMPLETED", resourceCulture);
            }
        }
        
        internal static string UI_PROCESS_FAILED {
            get {
                return ResourceManager.GetString("UI_PROCESS_FAILED", resourceCulture);
            }
        }
        
        internal static string UI_PROCESS_STATUS_COMPLETED {
            get {
                return ResourceManager.GetString("UI_PROCESS_STATUS_COMPLETED", resourceCulture);
            }
        }
        
        internal static string UI_PROCESS_TERMINATED {
            get {
                return ResourceManager.GetString("UI_PROCESS_TERMINATED", resourceCulture);
            }
        }
        
        internal static string UI_PROCESSES {
            get {
                return ResourceManager.GetString("UI_PROCESSES", resourceCulture);
            }
        }
        
        internal static string UI_PROCESSING {
            get {
                return ResourceManager.GetString("UI_PROCESSING", resourceCulture);
            }
        }
        
        internal static string UI_PROCESSING_PERCENTAGE_FORMATTER {
            get {
                return ResourceManager.GetString("UI_PROCESSING_PERCENTAGE_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_AUTOCROP {
            get {
                return ResourceManager.GetString("UI_PROFILE_AUTOCROP", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_AUTOCROP_NONE {
            get {
                return ResourceManager.GetString("UI_PROFILE_AUTOCROP_NONE", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_AUTOCROP_NONE_DES {
            get {
                return ResourceManager.GetString("UI_PROFILE_AUTOCROP_NONE_DES", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_BLACK_AND_WHITE {
            get {
                return ResourceManager.GetString("UI_PROFILE_BLACK_AND_WHITE", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_BLACK_AND_WHITE_SUMMARY {
            get {
                return ResourceManager.GetString("UI_PROFILE_BLACK_AND_WHITE_SUMMARY", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_BLUR_DETECTION {
            get {
                return ResourceManager.GetString("UI_PROFILE_BLUR_DETECTION", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_BLUR_DETECTION_NONE_DES {
            get {
                return ResourceManager.GetString("UI_PROFILE_BLUR_DETECTION_NONE_DES", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_BLUR_DETECTION_STRICT_DES {
            get {
                return ResourceManager.GetString("UI_PROFILE_BLUR_DETECTION_STRICT_DES", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_BLUR_DETECTION_WARNING_DES {
            get {
                return ResourceManager.GetString("UI_PROFILE_BLUR_DETECTION_WARNING_DES", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_BOOKPAGE {
            get {
                return ResourceManager.GetString("UI_PROFILE_BOOKPAGE", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_BOOKPAGE_DES {
            get {
                return ResourceManager.GetString("UI_PROFILE_BOOKPAGE_DES", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_BOOKPAGE_SUMMARY {
            get {
                return ResourceManager.GetString("UI_PROFILE_BOOKPAGE_SUMMARY", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_COLOR_CONVERSION {
            get {
                return ResourceManager.GetString("UI_PROFILE_COLOR_CONVERSION", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_COMPRESSION {
            get {
                return ResourceManager.GetString("UI_PROFILE_COMPRESSION", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_COMPRESSION_HIGH_DES {
            get {
                return ResourceManager.GetString("UI_PROFILE_COMPRESSION_HIGH_DES", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_COMPRESSION_MEDIUM_DES {
            get {
                return ResourceManager.GetString("UI_PROFILE_COMPRESSION_MEDIUM_DES", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_COMPRESSION_NONE_DES {
            get {
                return ResourceManager.GetString("UI_PROFILE_COMPRESSION_NONE_DES", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_CONFIGURE {
            get {
                return ResourceManager.GetString("UI_PROFILE_CONFIGURE", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_DEFAULT_PROFILE_NAME {
            get {
                return ResourceManager.GetString("UI_PROFILE_DEFAULT_PROFILE_NAME", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_FLATPAGE {
            get {
                return ResourceManager.GetString("UI_PROFILE_FLATPAGE", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_FLATPAGE_DES {
            get {
                return ResourceManager.GetString("UI_PROFILE_FLATPAGE_DES", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_FLATPAGE_SUMMARY {
            get {
                return ResourceManager.GetString("UI_PROFILE_FLATPAGE_SUMMARY", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_GENERATE_TEXT {
            get {
                return ResourceManager.GetString("UI_PROFILE_GENERATE_TEXT", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_GENERATE_TEXT_SUMMARY {
            get {
                return ResourceManager.GetString("UI_PROFILE_GENERATE_TEXT_SUMMARY", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_GRAYSCALE {
            get {
                return ResourceManager.GetString("UI_PROFILE_GRAYSCALE", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_GRAYSCALE_SUMMARY {
            get {
                return ResourceManager.GetString("UI_PROFILE_GRAYSCALE_SUMMARY", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_GRAYSCALE_WITH_TEXT_ENHANCEMENT {
            get {
                return ResourceManager.GetString("UI_PROFILE_GRAYSCALE_WITH_TEXT_ENHANCEMENT", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_HIGH {
            get {
                return ResourceManager.GetString("UI_PROFILE_HIGH", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_HIGH_SUMMARY {
            get {
                return ResourceManager.GetString("UI_PROFILE_HIGH_SUMMARY", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_HINT {
            get {
                return ResourceManager.GetString("UI_PROFILE_HINT", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_IMAGE_AND_TEXT {
            get {
                return ResourceManager.GetString("UI_PROFILE_IMAGE_AND_TEXT", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_IMAGE_AND_TEXT_DES {
            get {
                return ResourceManager.GetString("UI_PROFILE_IMAGE_AND_TEXT_DES", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_IMAGE_OVER_CELL {
            get {
                return ResourceManager.GetString("UI_PROFILE_IMAGE_OVER_CELL", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_IMAGE_OVER_CELL_NETWORK_DES {
            get {
                return ResourceManager.GetString("UI_PROFILE_IMAGE_OVER_CELL_NETWORK_DES", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_IMAGE_WITH_CROP {
            get {
                return ResourceManager.GetString("UI_PROFILE_IMAGE_WITH_CROP", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_IMAGE_WITH_CROP_DES {
            get {
                return ResourceManager.GetString("UI_PROFILE_IMAGE_WITH_CROP_DES", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_MEDIUM {
            get {
                return ResourceManager.GetString("UI_PROFILE_MEDIUM", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_MEDIUM_SUMMARY {
            get {
                return ResourceManager.GetString("UI_PROFILE_MEDIUM_SUMMARY", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_NO_PROCESSING {
            get {
                return ResourceManager.GetString("UI_PROFILE_NO_PROCESSING", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_NONE {
            get {
                return ResourceManager.GetString("UI_PROFILE_NONE", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_PREVIOUS {
            get {
                return ResourceManager.GetString("UI_PROFILE_PREVIOUS", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_RETAIN_ORIGINAL_COLOR {
            get {
                return ResourceManager.GetString("UI_PROFILE_RETAIN_ORIGINAL_COLOR", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_SAVE_HINT {
            get {
                return ResourceManager.GetString("UI_PROFILE_SAVE_HINT", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_SAVE_NEW {
            get {
                return ResourceManager.GetString("UI_PROFILE_SAVE_NEW", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_SAVE_PROFILE_TITLE {
            get {
                return ResourceManager.GetString("UI_PROFILE_SAVE_PROFILE_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_SECTION_TITLE {
            get {
                return ResourceManager.GetString("UI_PROFILE_SECTION_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_TEXT_DOCUMENT {
            get {
                return ResourceManager.GetString("UI_PROFILE_TEXT_DOCUMENT", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_TEXT_DOCUMENT_DES {
            get {
                return ResourceManager.GetString("UI_PROFILE_TEXT_DOCUMENT_DES", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_TEXT_WITH_CROP {
            get {
                return ResourceManager.GetString("UI_PROFILE_TEXT_WITH_CROP", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_TEXT_WITH_CROP_DES {
            get {
                return ResourceManager.GetString("UI_PROFILE_TEXT_WITH_CROP_DES", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_TITLE {
            get {
                return ResourceManager.GetString("UI_PROFILE_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_UNSAVED {
            get {
                return ResourceManager.GetString("UI_PROFILE_UNSAVED", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_UNSAVED_TITLE {
            get {
                return ResourceManager.GetString("UI_PROFILE_UNSAVED_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_PROFILE_USE_UNSAVED {
            get {
                return ResourceManager.GetString("UI_PROFILE_USE_UNSAVED", resourceCulture);
            }
        }
        
        internal static string UI_PROPERTIES {
            get {
                return ResourceManager.GetString("UI_PROPERTIES", resourceCulture);
            }
        }
        
        internal static string UI_PROPERTY_CREATED {
            get {
                return ResourceManager.GetString("UI_PROPERTY_CREATED", resourceCulture);
            }
        }
        
        internal static string UI_PROPERTY_CREATED_BY {
            get {
                return ResourceManager.GetString("UI_PROPERTY_CREATED_BY", resourceCulture);
            }
        }
        
        internal static string UI_PROPERTY_ID {
            get {
                return ResourceManager.GetString("UI_PROPERTY_ID", resourceCulture);
            }
        }
        
        internal static string UI_PROPERTY_INDEXED {
            get {
                return ResourceManager.GetString("UI_PROPERTY_INDEXED", resourceCulture);
            }
        }
        
        internal static string UI_PROPERTY_LASTMODIFIED {
            get {
                return ResourceManager.GetString("UI_PROPERTY_LASTMODIFIED", resourceCulture);
            }
        }
        
        internal static string UI_PROPERTY_NUMBER_PAGES {
            get {
                return ResourceManager.GetString("UI_PROPERTY_NUMBER_PAGES", resourceCulture);
            }
        }
        
        internal static string UI_PROPERTY_OWNER {
            get {
                return ResourceManager.GetString("UI_PROPERTY_OWNER", resourceCulture);
            }
        }
        
        internal static string UI_PROPERTY_VOLUMN {
            get {
                return ResourceManager.GetString("UI_PROPERTY_VOLUMN", resourceCulture);
            }
        }
        
        internal static string UI_PROTECTED {
            get {
                return ResourceManager.GetString("UI_PROTECTED", resourceCulture);
            }
        }
        
        internal static string UI_PURGE {
            get {
                return ResourceManager.GetString("UI_PURGE", resourceCulture);
            }
        }
        
        internal static string UI_PURGE_ITEM_TITLE {
            get {
                return ResourceManager.GetString("UI_PURGE_ITEM_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_PURGE_ITEMS_TITLE {
            get {
                return ResourceManager.GetString("UI_PURGE_ITEMS_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_RADIUS {
            get {
                return ResourceManager.GetString("UI_RADIUS", resourceCulture);
            }
        }
        
        internal static string UI_RANGE_ALL_PAGES {
            get {
                return ResourceManager.GetString("UI_RANGE_ALL_PAGES", resourceCulture);
            }
        }
        
        internal static string UI_RANGE_NOTE {
            get {
                return ResourceManager.GetString("UI_RANGE_NOTE", resourceCulture);
            }
        }
        
        internal static string UI_RANGE_PAGE_FORMATTER {
            get {
                return ResourceManager.GetString("UI_RANGE_PAGE_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_RANGE_PAGE_RANGE {
            get {
                return ResourceManager.GetString("UI_RANGE_PAGE_RANGE", resourceCulture);
            }
        }
        
        internal static string UI_RANGE_PAGE_RANGE_FORMATTER {
            get {
                return ResourceManager.GetString("UI_RANGE_PAGE_RANGE_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_READY_TO_PRINT_FORMATTER {
            get {
                return ResourceManager.GetString("UI_READY_TO_PRINT_FORMATTER", resourceCulture);
            }
        }
        
        internal static string UI_READY_TO_SUBMIT {
            get {
                return ResourceManager.GetString("UI_READY_TO_SUBMIT", resourceCulture);
            }
        }
        
        internal static string UI_REARRANGE_PICKER_TITLE {
            get {
                return ResourceManager.GetString("UI_REARRANGE_PICKER_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_REASON {
            get {
                return ResourceManager.GetString("UI_REASON", resourceCulture);
            }
        }
        
        internal static string UI_REASSIGN_CANCEL {
            get {
                return ResourceManager.GetString("UI_REASSIGN_CANCEL", resourceCulture);
            }
        }
        
        internal static string UI_REASSIGN_DISCARD_DRAFT_WARNING {
            get {
                return ResourceManager.GetString("UI_REASSIGN_DISCARD_DRAFT_WARNING", resourceCulture);
            }
        }
        
        internal static string UI_REASSIGN_TASK {
            get {
                return ResourceManager.GetString("UI_REASSIGN_TASK", resourceCulture);
            }
        }
        
        internal static string UI_RECENT_SEARCH {
            get {
                return ResourceManager.GetString("UI_RECENT_SEARCH", resourceCulture);
            }
        }
        
        internal static string UI_RECENT_SEARCH_LINK {
            get {
                return ResourceManager.GetString("UI_RECENT_SEARCH_LINK", resourceCulture);
            }
        }
        
        internal static string UI_RECENT_SEARCH_TITLE {
            get {
                return ResourceManager.GetString("UI_RECENT_SEARCH_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_RECENT_TITLE {
            get {
                return ResourceManager.GetString("UI_RECENT_TITLE", resourceCulture);
            }
        }
        
        internal static string UI_RECENT_UPLOADS {
            get {
                return ResourceManager.GetString("UI_RECENT_UPLOADS", resourceCulture);
            }
        }
        
        internal static string UI_RECIPIENT_EXCEEED_LIMIT_ERROR {
            get {
                return ResourceManager.GetString("UI_RECIPIENT_EXCEEED_LIMIT_ERROR", resourceCulture);
            }
        }
        
        internal static string UI_RECORD {
            get {
                return ResourceManager.GetString("UI_RECORD", resourceCulture);
            }
        }
        
        internal static string UI_RECORD_AUDIO {
            get {
                return ResourceManager.GetString("UI_RECORD_AUDIO", resourceCulture);
            }
        }
        
        internal static string UI_RECOVER {
            get {
                return ResourceManager.GetString("UI_RECOVER", resourceCulture);
            }
        }
        
        internal static string UI_RECYCLE_BIN {
            get {
                return ResourceManager.GetString("UI_RECYCLE_BIN", resourceCulture);
            }
        }
        
        internal static string UI_RECYCLE_BIN_EMPTY_MSG {
            get {
                return ResourceManager.GetString("UI_RECYCLE_BIN_EMPTY_MSG", resourceCulture);
            }
        }
        
        internal static string UI_REDO {
            get {
                return ResourceManager.GetString("UI_REDO", resourceCulture);
            }
        }
        
        internal static string UI_REDO_SEARCH_IN_CURRENT_AREA {
            get {
                return ResourceManager.GetString("UI_REDO_SEARCH_IN_CURRENT_AREA", resourceCulture);
            }
        }
        
        internal static string UI_REENTER_A_PASSCODE {
            get {
                return ResourceManager.GetString("UI_REENTER_A_PASSCODE", resourceCulture);
            }
        }
        
        internal static string UI_REENTER_NEW_PASSCODE {
            get {
                return ResourceManager.GetString("UI_REENTER_NEW_PASSCODE", resourceCulture);
            }
        }
        
        internal static string UI_REFER_TO {
            get {
                return ResourceManager.GetString("UI_REFER_TO", resourceCulture);
            }
        }
        
        internal static string UI_REFRESH {
            get {
                return ResourceManager.GetString("UI_REFRESH", resourceCulture);
            }
        }
        
        internal static string UI_REGISTER {
            get {
                return ResourceManager.GetString("UI_REGISTER", resourceCulture);
            }
        }
        
        internal static string UI_REGISTER_NOW {
            get {
                return ResourceManager.GetString("UI_REGISTER_NOW", resourceCulture);
            }
        }
        
        internal static string UI_RELATION_TYPE {
            get {
                return ResourceManager.GetString("UI_RELATION_TYPE", resourceCulture);
            }
        }
    }
}
