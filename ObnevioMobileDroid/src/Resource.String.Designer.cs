#pragma warning disable 1591

namespace Obnevio.Mobile.Droid {
    public partial class Resource {
        
        public partial class String {
            
            public const int abc_action_bar_home_description = 2131558402;
            
            public const int abc_action_bar_up_description = 2131558403;
            
            public const int abc_action_menu_overflow_description = 2131558404;
            
            public const int abc_action_mode_done = 2131558405;
            
            public const int abc_activitychooserview_choose_application = 2131558407;
            
            public const int abc_activity_chooser_view_see_all = 2131558406;
            
            public const int abc_capital_off = 2131558408;
            
            public const int abc_capital_on = 2131558409;
            
            public const int abc_menu_alt_shortcut_label = 2131558410;
            
            public const int abc_menu_ctrl_shortcut_label = 2131558411;
            
            public const int abc_menu_delete_shortcut_label = 2131558412;
            
            public const int abc_menu_enter_shortcut_label = 2131558413;
            
            public const int abc_menu_function_shortcut_label = 2131558414;
            
            public const int abc_menu_meta_shortcut_label = 2131558415;
            
            public const int abc_menu_shift_shortcut_label = 2131558416;
            
            public const int abc_menu_space_shortcut_label = 2131558417;
            
            public const int abc_menu_sym_shortcut_label = 2131558418;
            
            public const int abc_prepend_shortcut_label = 2131558419;
            
            public const int abc_searchview_description_clear = 2131558421;
            
            public const int abc_searchview_description_query = 2131558422;
            
            public const int abc_searchview_description_search = 2131558423;
            
            public const int abc_searchview_description_submit = 2131558424;
            
            public const int abc_searchview_description_voice = 2131558425;
            
            public const int abc_search_hint = 2131558420;
            
            public const int abc_shareactionprovider_share_with = 2131558426;
            
            public const int abc_shareactionprovider_share_with_application = 2131558427;
            
            public const int abc_toolbar_collapse_description = 2131558428;
            
            public const int about = 2131558429;
            
            public const int add_camera = 2131558430;
            
            public const int add_document = 2131558431;
            
            public const int add_image = 2131558432;
            
            public const int advance = 2131558433;
            
            public const int allow_self_signed_cert = 2131558434;
            
            public const int allow_self_signed_cert_description = 2131558435;
            
            public const int alpha = 2131558436;
            
            public const int androidx_startup = 2131558437;
            
            public const int annotation_failed = 2131558444;
            
            public const int annot_color = 2131558438;
            
            public const int annot_edit = 2131558439;
            
            public const int annot_lock = 2131558440;
            
            public const int annot_perform = 2131558441;
            
            public const int annot_property = 2131558442;
            
            public const int annot_remove = 2131558443;
            
            public const int api_key = 2131558445;
            
            public const int appbar_scrolling_view_behavior = 2131558447;
            
            public const int ApplicationName = 2131558400;
            
            public const int app_name = 2131558446;
            
            public const int auto_crop = 2131558448;
            
            public const int auto_crop_description = 2131558449;
            
            public const int bookmarks = 2131558457;
            
            public const int bookmark_add = 2131558450;
            
            public const int bookmark_already_added = 2131558451;
            
            public const int bookmark_error = 2131558452;
            
            public const int bookmark_label = 2131558453;
            
            public const int bookmark_remove_error = 2131558454;
            
            public const int bookmark_show = 2131558455;
            
            public const int bookmark_success = 2131558456;
            
            public const int bottom_sheet_behavior = 2131558458;
            
            public const int browser_file_delete = 2131558461;
            
            public const int browser_file_delete_confirm = 2131558462;
            
            public const int browser_file_delete_recent = 2131558463;
            
            public const int browser_file_delete_recent_list_confirm = 2131558464;
            
            public const int browser_file_recent = 2131558465;
            
            public const int browser_file_share = 2131558466;
            
            public const int browse_open_file = 2131558459;
            
            public const int browse_open_glfile = 2131558460;
            
            public const int button_ok_label = 2131558467;
            
            public const int call_notification_answer_action = 2131558468;
            
            public const int call_notification_answer_video_action = 2131558469;
            
            public const int call_notification_decline_action = 2131558470;
            
            public const int call_notification_hang_up_action = 2131558471;
            
            public const int call_notification_incoming_text = 2131558472;
            
            public const int call_notification_ongoing_text = 2131558473;
            
            public const int call_notification_screening_text = 2131558474;
            
            public const int cancel = 2131558475;
            
            public const int cannot_write_or_encrypted = 2131558476;
            
            public const int catalog_not_found = 2131558477;
            
            public const int cert_thumbprint = 2131558478;
            
            public const int cert_thumbprint_description = 2131558479;
            
            public const int character_counter_content_description = 2131558480;
            
            public const int character_counter_pattern = 2131558481;
            
            public const int clear = 2131558482;
            
            public const int common_google_play_services_enable_button = 2131558483;
            
            public const int common_google_play_services_enable_text = 2131558484;
            
            public const int common_google_play_services_enable_title = 2131558485;
            
            public const int common_google_play_services_install_button = 2131558486;
            
            public const int common_google_play_services_install_text = 2131558487;
            
            public const int common_google_play_services_install_title = 2131558488;
            
            public const int common_google_play_services_notification_channel_name = 2131558489;
            
            public const int common_google_play_services_notification_ticker = 2131558490;
            
            public const int common_google_play_services_unknown_issue = 2131558491;
            
            public const int common_google_play_services_unsupported_text = 2131558492;
            
            public const int common_google_play_services_update_button = 2131558493;
            
            public const int common_google_play_services_update_text = 2131558494;
            
            public const int common_google_play_services_update_title = 2131558495;
            
            public const int common_google_play_services_updating_text = 2131558496;
            
            public const int common_google_play_services_wear_update_text = 2131558497;
            
            public const int common_open_on_phone = 2131558498;
            
            public const int common_signin_button_text = 2131558499;
            
            public const int common_signin_button_text_long = 2131558500;
            
            public const int confirm = 2131558501;
            
            public const int copy = 2131558502;
            
            public const int copy_text = 2131558503;
            
            public const int copy_text_to_clipboard = 2131558504;
            
            public const int create_pdf = 2131558505;
            
            public const int curl = 2131558506;
            
            public const int curl_pages = 2131558507;
            
            public const int default_web_client_id = 2131558508;
            
            public const int delete = 2131558509;
            
            public const int delete_signature_message = 2131558510;
            
            public const int dual_page = 2131558511;
            
            public const int edit_catalog_failed = 2131558512;
            
            public const int exiting = 2131558513;
            
            public const int expand_button_title = 2131558514;
            
            public const int fab_scroll_shrink_grow_autohide_behavior = 2131558515;
            
            public const int fab_transformation_scrim_behavior = 2131558516;
            
            public const int fab_transformation_sheet_behavior = 2131558517;
            
            public const int failed_encryption = 2131558518;
            
            public const int failed_invalid_format = 2131558519;
            
            public const int failed_invalid_password = 2131558520;
            
            public const int failed_invalid_path = 2131558521;
            
            public const int failed_unknown = 2131558522;
            
            public const int fcm_fallback_notification_channel_label = 2131558523;
            
            public const int file_not_exist = 2131558524;
            
            public const int file_not_exist_error = 2131558525;
            
            public const int file_not_opened = 2131558526;
            
            public const int fill_color = 2131558527;
            
            public const int firebase_api_key = 2131558528;
            
            public const int firebase_application_id = 2131558529;
            
            public const int firebase_database_url = 2131558530;
            
            public const int forms_server_name = 2131558531;
            
            public const int forms_server_name_description = 2131558532;
            
            public const int gcm_defaultSenderId = 2131558533;
            
            public const int google_api_key = 2131558534;
            
            public const int google_app_id = 2131558535;
            
            public const int google_crash_reporting_api_key = 2131558536;
            
            public const int google_storage_bucket = 2131558537;
            
            public const int gray_scale = 2131558538;
            
            public const int gray_scale_description = 2131558539;
            
            public const int Hello = 2131558401;
            
            public const int hide_bottom_view_on_scroll_behavior = 2131558540;
            
            public const int highlight_texts = 2131558541;
            
            public const int horizontal = 2131558542;
            
            public const int icon = 2131558543;
            
            public const int input_password = 2131558544;
            
            public const int javascript = 2131558545;
            
            public const int lfds_organization = 2131558546;
            
            public const int lfds_organization_description = 2131558547;
            
            public const int library_name = 2131558548;
            
            public const int line_color = 2131558549;
            
            public const int line_end = 2131558550;
            
            public const int line_start = 2131558551;
            
            public const int line_style = 2131558552;
            
            public const int line_width = 2131558553;
            
            public const int loading = 2131558554;
            
            public const int loading_pdf = 2131558555;
            
            public const int mobile_server_url = 2131558556;
            
            public const int mobile_server_url_description = 2131558557;
            
            public const int mtrl_chip_close_icon_content_description = 2131558558;
            
            public const int no = 2131558559;
            
            public const int note_content = 2131558567;
            
            public const int note_subject = 2131558568;
            
            public const int note_text = 2131558569;
            
            public const int notification_channel_general = 2131558570;
            
            public const int not_set = 2131558566;
            
            public const int no_bookmarks = 2131558560;
            
            public const int no_more_found = 2131558561;
            
            public const int no_more_redo = 2131558562;
            
            public const int no_more_undo = 2131558563;
            
            public const int no_pdf_outlines = 2131558564;
            
            public const int no_search_reflow = 2131558565;
            
            public const int ok = 2131558571;
            
            public const int open_asset = 2131558572;
            
            public const int open_google_drive = 2131558573;
            
            public const int open_http = 2131558574;
            
            public const int open_local = 2131558575;
            
            public const int open_one_drive = 2131558576;
            
            public const int open_one_drive_business = 2131558577;
            
            public const int open_sdcard = 2131558578;
            
            public const int pages_list = 2131558580;
            
            public const int page_change_block = 2131558579;
            
            public const int password_toggle_content_description = 2131558581;
            
            public const int path_password_eye = 2131558582;
            
            public const int path_password_eye_mask_strike_through = 2131558583;
            
            public const int path_password_eye_mask_visible = 2131558584;
            
            public const int path_password_strike_through = 2131558585;
            
            public const int pdf_outline = 2131558586;
            
            public const int pdf_print_calculation_failed = 2131558587;
            
            public const int pdf_print_not_available = 2131558588;
            
            public const int pdf_share_not_available = 2131558589;
            
            public const int permission_denied_content = 2131558590;
            
            public const int permission_dialog_content = 2131558591;
            
            public const int permission_dialog_title = 2131558592;
            
            public const int pinning_cert = 2131558593;
            
            public const int pinning_cert_description = 2131558594;
            
            public const int pinning_cert_list = 2131558595;
            
            public const int pinning_cert_list_description = 2131558596;
            
            public const int places_autocomplete_clear_button = 2131558599;
            
            public const int places_autocomplete_label = 2131558600;
            
            public const int places_autocomplete_no_results_for_query = 2131558601;
            
            public const int places_autocomplete_search_hint = 2131558602;
            
            public const int places_cancel = 2131558603;
            
            public const int places_powered_by_google = 2131558604;
            
            public const int places_search_error = 2131558605;
            
            public const int places_try_again = 2131558606;
            
            public const int place_autocomplete_clear_button = 2131558597;
            
            public const int place_autocomplete_search_hint = 2131558598;
            
            public const int please_wait = 2131558607;
            
            public const int preference_copied = 2131558608;
            
            public const int print = 2131558609;
            
            public const int process_selected_text = 2131558610;
            
            public const int project_id = 2131558611;
            
            public const int lormevik_company = 2131558612;
            
            public const int lormevik_email = 2131558613;
            
            public const int lormevik_key = 2131558614;
            
            public const int lormevik_license_type = 2131558615;
            
            public const int read_only_annotation = 2131558616;
            
            public const int reflow = 2131558617;
            
            public const int repo_name = 2131558618;
            
            public const int repo_name_description = 2131558619;
            
            public const int save = 2131558620;
            
            public const int saved_message = 2131558622;
            
            public const int save_msg = 2131558621;
            
            public const int search_menu_title = 2131558623;
            
            public const int share = 2131558624;
            
            public const int show_password = 2131558625;
            
            public const int sign_certificate = 2131558626;
            
            public const int sign_certificate_filetype = 2131558627;
            
            public const int sign_certificate_hand = 2131558628;
            
            public const int sign_certificate_password = 2131558629;
            
            public const int sign_certificate_select = 2131558630;
            
            public const int sign_error_fail = 2131558631;
            
            public const int sign_error_fail_certificate = 2131558632;
            
            public const int sign_is_empty = 2131558633;
            
            public const int sign_select_certificate = 2131558634;
            
            public const int sign_title = 2131558635;
            
            public const int simple_open_gl = 2131558636;
            
            public const int single_page = 2131558637;
            
            public const int squiggly = 2131558638;
            
            public const int start_process = 2131558639;
            
            public const int status_bar_notification_info_overflow = 2131558640;
            
            public const int strikeout = 2131558641;
            
            public const int summary_collapsed_preference_list = 2131558642;
            
            public const int tag_files = 2131558643;
            
            public const int tag_navigate = 2131558644;
            
            public const int tag_recent = 2131558645;
            
            public const int text_cancel_label = 2131558646;
            
            public const int thumbnail_creation_running = 2131558647;
            
            public const int title_activity_webview = 2131558648;
            
            public const int todo_3d = 2131558649;
            
            public const int todo_attachment = 2131558650;
            
            public const int todo_java_script = 2131558651;
            
            public const int todo_open_url = 2131558652;
            
            public const int todo_play_movie = 2131558653;
            
            public const int todo_play_sound = 2131558654;
            
            public const int txt_files_title = 2131558655;
            
            public const int txt_no_files = 2131558656;
            
            public const int txt_no_recent = 2131558657;
            
            public const int underline = 2131558658;
            
            public const int upload_by_wifi = 2131558659;
            
            public const int upload_by_wifi_description = 2131558660;
            
            public const int use_cert_pinning = 2131558661;
            
            public const int use_cert_pinning_description = 2131558662;
            
            public const int username = 2131558663;
            
            public const int username_description = 2131558664;
            
            public const int using_RGB_4444 = 2131558665;
            
            public const int using_RGB_565 = 2131558666;
            
            public const int v7_preference_off = 2131558667;
            
            public const int v7_preference_on = 2131558668;
            
            public const int vertical = 2131558669;
            
            public const int view_pager = 2131558670;
            
            public const int view_scroll_translation_autohide_behavior = 2131558671;
            
            public const int warning = 2131558672;
            
            public const int widget_loading = 2131558673;
            
            public const int yes = 2131558674;
            
            static String() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private String() {
            }
        }
    }
}
#pragma warning restore 1591
