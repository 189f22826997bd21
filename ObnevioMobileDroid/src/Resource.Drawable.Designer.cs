#pragma warning disable 1591

namespace Obnevio.Mobile.Droid {
    public partial class Resource {

        public partial class Drawable {

            public const int abc_ab_share_pack_mtrl_alpha = 2131165190;

            public const int abc_action_bar_item_background_material = 2131165191;

            public const int abc_btn_borderless_material = 2131165192;

            public const int abc_btn_check_material = 2131165193;

            public const int abc_btn_check_material_anim = 2131165194;

            public const int abc_btn_check_to_on_mtrl_000 = 2131165195;

            public const int abc_btn_check_to_on_mtrl_015 = 2131165196;

            public const int abc_btn_colored_material = 2131165197;

            public const int abc_btn_default_mtrl_shape = 2131165198;

            public const int abc_btn_radio_material = 2131165199;

            public const int abc_btn_radio_material_anim = 2131165200;

            public const int abc_btn_radio_to_on_mtrl_000 = 2131165201;

            public const int abc_btn_radio_to_on_mtrl_015 = 2131165202;

            public const int abc_btn_switch_to_on_mtrl_00001 = 2131165203;

            public const int abc_btn_switch_to_on_mtrl_00012 = 2131165204;

            public const int abc_cab_background_internal_bg = 2131165205;

            public const int abc_cab_background_top_material = 2131165206;

            public const int abc_cab_background_top_mtrl_alpha = 2131165207;

            public const int abc_control_background_material = 2131165208;

            public const int abc_dialog_material_background = 2131165209;

            public const int abc_edit_text_material = 2131165210;

            public const int abc_ic_ab_back_material = 2131165211;

            public const int abc_ic_arrow_drop_right_black_24dp = 2131165212;

            public const int abc_ic_clear_material = 2131165213;

            public const int abc_ic_commit_search_api_mtrl_alpha = 2131165214;

            public const int abc_ic_go_search_api_material = 2131165215;

            public const int abc_ic_menu_copy_mtrl_am_alpha = 2131165216;

            public const int abc_ic_menu_cut_mtrl_alpha = 2131165217;

            public const int abc_ic_menu_overflow_material = 2131165218;

            public const int abc_ic_menu_paste_mtrl_am_alpha = 2131165219;

            public const int abc_ic_menu_selectall_mtrl_alpha = 2131165220;

            public const int abc_ic_menu_share_mtrl_alpha = 2131165221;

            public const int abc_ic_search_api_material = 2131165222;

            public const int abc_ic_star_black_16dp = 2131165223;

            public const int abc_ic_star_black_36dp = 2131165224;

            public const int abc_ic_star_black_48dp = 2131165225;

            public const int abc_ic_star_half_black_16dp = 2131165226;

            public const int abc_ic_star_half_black_36dp = 2131165227;

            public const int abc_ic_star_half_black_48dp = 2131165228;

            public const int abc_ic_voice_search_api_material = 2131165229;

            public const int abc_item_background_holo_dark = 2131165230;

            public const int abc_item_background_holo_light = 2131165231;

            public const int abc_list_divider_material = 2131165232;

            public const int abc_list_divider_mtrl_alpha = 2131165233;

            public const int abc_list_focused_holo = 2131165234;

            public const int abc_list_longpressed_holo = 2131165235;

            public const int abc_list_pressed_holo_dark = 2131165236;

            public const int abc_list_pressed_holo_light = 2131165237;

            public const int abc_list_selector_background_transition_holo_dark = 2131165238;

            public const int abc_list_selector_background_transition_holo_light = 2131165239;

            public const int abc_list_selector_disabled_holo_dark = 2131165240;

            public const int abc_list_selector_disabled_holo_light = 2131165241;

            public const int abc_list_selector_holo_dark = 2131165242;

            public const int abc_list_selector_holo_light = 2131165243;

            public const int abc_menu_hardkey_panel_mtrl_mult = 2131165244;

            public const int abc_popup_background_mtrl_mult = 2131165245;

            public const int abc_ratingbar_indicator_material = 2131165246;

            public const int abc_ratingbar_material = 2131165247;

            public const int abc_ratingbar_small_material = 2131165248;

            public const int abc_scrubber_control_off_mtrl_alpha = 2131165249;

            public const int abc_scrubber_control_to_pressed_mtrl_000 = 2131165250;

            public const int abc_scrubber_control_to_pressed_mtrl_005 = 2131165251;

            public const int abc_scrubber_primary_mtrl_alpha = 2131165252;

            public const int abc_scrubber_track_mtrl_alpha = 2131165253;

            public const int abc_seekbar_thumb_material = 2131165254;

            public const int abc_seekbar_tick_mark_material = 2131165255;

            public const int abc_seekbar_track_material = 2131165256;

            public const int abc_spinner_mtrl_am_alpha = 2131165257;

            public const int abc_spinner_textfield_background_material = 2131165258;

            public const int abc_switch_thumb_material = 2131165259;

            public const int abc_switch_track_mtrl_alpha = 2131165260;

            public const int abc_tab_indicator_material = 2131165261;

            public const int abc_tab_indicator_mtrl_alpha = 2131165262;

            public const int abc_textfield_activated_mtrl_alpha = 2131165270;

            public const int abc_textfield_default_mtrl_alpha = 2131165271;

            public const int abc_textfield_search_activated_mtrl_alpha = 2131165272;

            public const int abc_textfield_search_default_mtrl_alpha = 2131165273;

            public const int abc_textfield_search_material = 2131165274;

            public const int abc_text_cursor_material = 2131165263;

            public const int abc_text_select_handle_left_mtrl_dark = 2131165264;

            public const int abc_text_select_handle_left_mtrl_light = 2131165265;

            public const int abc_text_select_handle_middle_mtrl_dark = 2131165266;

            public const int abc_text_select_handle_middle_mtrl_light = 2131165267;

            public const int abc_text_select_handle_right_mtrl_dark = 2131165268;

            public const int abc_text_select_handle_right_mtrl_light = 2131165269;

            public const int abc_vector_test = 2131165275;

            public const int action_item_btn = 2131165276;

            public const int action_item_selected = 2131165277;

            public const int additems_audio = 2131165280;

            public const int additems_camera = 2131165281;

            public const int additems_document = 2131165282;

            public const int additems_folder = 2131165283;

            public const int additems_image = 2131165284;

            public const int add_button = 2131165278;

            public const int add_camera = 2131165279;

            public const int anno_add = 2131165285;

            public const int anno_attachment = 2131165286;

            public const int anno_back = 2131165287;

            public const int anno_callout = 2131165288;

            public const int anno_color = 2131165289;

            public const int anno_ellipse = 2131165290;

            public const int anno_fill_color = 2131165291;

            public const int anno_highlight = 2131165292;

            public const int anno_image = 2131165293;

            public const int anno_line = 2131165294;

            public const int anno_listview = 2131165295;

            public const int anno_opacity = 2131165296;

            public const int anno_polygon = 2131165297;

            public const int anno_rectangle = 2131165298;

            public const int anno_redaction = 2131165299;

            public const int anno_rounded_rectangle = 2131165300;

            public const int anno_stamp = 2131165301;

            public const int anno_stickynote = 2131165302;

            public const int anno_strikeout = 2131165303;

            public const int anno_stroke_fill = 2131165304;

            public const int anno_textbox = 2131165305;

            public const int anno_underline = 2131165306;

            public const int app_icon = 2131165307;

            public const int arrow_down = 2131165308;

            public const int arrow_up = 2131165309;

            public const int autocropoff = 2131165310;

            public const int autocropon = 2131165311;

            public const int avd_hide_password = 2131165312;

            public const int avd_show_password = 2131165313;

            public const int bdr_360_gray = 2131165314;

            public const int bdr_360_metabuttons = 2131165315;

            public const int bdr_bottom_blue = 2131165316;

            public const int bdr_bottom_gray = 2131165317;

            public const int bdr_bottom_gray_pressed = 2131165318;

            public const int bdr_bottom_gray_whitebg = 2131165319;

            public const int bdr_bottom_half = 2131165320;

            public const int bdr_bottom_white = 2131165321;

            public const int bdr_button = 2131165322;

            public const int bdr_divider_menu_footer = 2131165323;

            public const int bdr_edit_text = 2131165324;

            public const int bdr_left_blue = 2131165325;

            public const int bdr_menu_logout = 2131165326;

            public const int bdr_menu_logout_pressed = 2131165327;

            public const int bdr_passcode_key = 2131165328;

            public const int bdr_passcode_key_pressed = 2131165329;

            public const int bdr_right_blue = 2131165330;

            public const int bdr_right_gray = 2131165331;

            public const int bdr_signature_box = 2131165332;

            public const int bdr_textbox = 2131165333;

            public const int bdr_textbox_blue = 2131165334;

            public const int bdr_textbox_noboarder = 2131165335;

            public const int bdr_textbox_red = 2131165336;

            public const int bdr_textbox_serverurl = 2131165337;

            public const int bdr_textview_version = 2131165338;

            public const int bdr_thumbnail_highlight = 2131165339;

            public const int bdr_top_bottom_gray = 2131165340;

            public const int bdr_top_bottom_gray_pressed = 2131165341;

            public const int bdr_top_gray = 2131165342;

            public const int bdr_top_gray_generalbg = 2131165343;

            public const int bdr_top_gray_imagebg = 2131165344;

            public const int bdr_top_half = 2131165345;

            public const int bg_ack = 2131165346;

            public const int bg_background = 2131165347;

            public const int bg_bdr_fore_solid = 2131165348;

            public const int bg_bdr_solid_bottom_half = 2131165349;

            public const int bg_bdr_solid_top_half = 2131165350;

            public const int bg_btn_disabled = 2131165351;

            public const int bg_btn_enabled = 2131165352;

            public const int bg_btn_formstask = 2131165353;

            public const int bg_btn_formstask_pressed = 2131165354;

            public const int bg_btn_menu = 2131165355;

            public const int bg_btn_offlinemode = 2131165356;

            public const int bg_btn_offlinemode_pressed = 2131165357;

            public const int bg_btn_pressed = 2131165358;

            public const int bg_btn_primary = 2131165359;

            public const int bg_btn_primary_pressed = 2131165360;

            public const int bg_btn_secondary = 2131165361;

            public const int bg_btn_secondary_pressed = 2131165362;

            public const int bg_checked_photo_overlay = 2131165363;

            public const int bg_dlg = 2131165364;

            public const int bg_generalbg = 2131165365;

            public const int bg_greencircle = 2131165366;

            public const int bg_image_processing = 2131165367;

            public const int bg_image_processing_pressed = 2131165368;

            public const int bg_menu = 2131165369;

            public const int bg_menu_cell_divider = 2131165370;

            public const int bg_menu_pressed = 2131165371;

            public const int bg_number_count = 2131165372;

            public const int bg_orangecircle = 2131165373;

            public const int bg_roundedtoastbanner = 2131165374;

            public const int bg_signaturebluecircle = 2131165378;

            public const int bg_signaturegreycircle = 2131165379;

            public const int bg_signatureredcircle = 2131165380;

            public const int bg_signature_blue_selected = 2131165375;

            public const int bg_signature_grey_selected = 2131165376;

            public const int bg_signature_red_selected = 2131165377;

            public const int bg_text_round_blue = 2131165381;

            public const int bg_text_round_forms_inprogress_status = 2131165382;

            public const int bg_text_round_forms_payment_failed = 2131165383;

            public const int bg_text_round_forms_payment_success = 2131165384;

            public const int bg_text_round_forms_status = 2131165385;

            public const int bg_text_round_grey = 2131165386;

            public const int bg_text_round_stroke_grey = 2131165387;

            public const int bg_white_rounded_rect = 2131165388;

            public const int bg_widget = 2131165389;

            public const int btn_add_bookmark = 2131165390;

            public const int btn_annots = 2131165400;

            public const int btn_annot_editbox = 2131165391;

            public const int btn_annot_ellipse = 2131165392;

            public const int btn_annot_ink = 2131165393;

            public const int btn_annot_line = 2131165394;

            public const int btn_annot_note = 2131165395;

            public const int btn_annot_polygon = 2131165396;

            public const int btn_annot_polyline = 2131165397;

            public const int btn_annot_rect = 2131165398;

            public const int btn_annot_stamp = 2131165399;

            public const int btn_back = 2131165401;

            public const int btn_cancel = 2131165402;

            public const int btn_checkbox_checked_mtrl = 2131165403;

            public const int btn_checkbox_checked_to_unchecked_mtrl_animation = 2131165404;

            public const int btn_checkbox_unchecked_mtrl = 2131165405;

            public const int btn_checkbox_unchecked_to_checked_mtrl_animation = 2131165406;

            public const int btn_done = 2131165407;

            public const int btn_left = 2131165408;

            public const int btn_more = 2131165409;

            public const int btn_outline = 2131165410;

            public const int btn_perform = 2131165411;

            public const int btn_print = 2131165412;

            public const int btn_radio_off_mtrl = 2131165413;

            public const int btn_radio_off_to_on_mtrl_animation = 2131165414;

            public const int btn_radio_on_mtrl = 2131165415;

            public const int btn_radio_on_to_off_mtrl_animation = 2131165416;

            public const int btn_redo = 2131165417;

            public const int btn_remove = 2131165418;

            public const int btn_right = 2131165419;

            public const int btn_save = 2131165420;

            public const int btn_search = 2131165421;

            public const int btn_select = 2131165422;

            public const int btn_settings = 2131165423;

            public const int btn_share = 2131165424;

            public const int btn_show_bookmarks = 2131165425;

            public const int btn_undo = 2131165426;

            public const int btn_view = 2131165427;

            public const int btn_view_dual = 2131165428;

            public const int btn_view_horz = 2131165429;

            public const int btn_view_single = 2131165430;

            public const int btn_view_vert = 2131165431;

            public const int checkout_info = 2131165432;

            public const int collapse2 = 2131165433;

            public const int common_full_open_on_phone = 2131165434;

            public const int common_google_signin_btn_icon_dark = 2131165435;

            public const int common_google_signin_btn_icon_dark_focused = 2131165436;

            public const int common_google_signin_btn_icon_dark_normal = 2131165437;

            public const int common_google_signin_btn_icon_dark_normal_background = 2131165438;

            public const int common_google_signin_btn_icon_disabled = 2131165439;

            public const int common_google_signin_btn_icon_light = 2131165440;

            public const int common_google_signin_btn_icon_light_focused = 2131165441;

            public const int common_google_signin_btn_icon_light_normal = 2131165442;

            public const int common_google_signin_btn_icon_light_normal_background = 2131165443;

            public const int common_google_signin_btn_text_dark = 2131165444;

            public const int common_google_signin_btn_text_dark_focused = 2131165445;

            public const int common_google_signin_btn_text_dark_normal = 2131165446;

            public const int common_google_signin_btn_text_dark_normal_background = 2131165447;

            public const int common_google_signin_btn_text_disabled = 2131165448;

            public const int common_google_signin_btn_text_light = 2131165449;

            public const int common_google_signin_btn_text_light_focused = 2131165450;

            public const int common_google_signin_btn_text_light_normal = 2131165451;

            public const int common_google_signin_btn_text_light_normal_background = 2131165452;

            public const int ctr_addmetadata = 2131165453;

            public const int ctr_addone = 2131165454;

            public const int ctr_annotation = 2131165455;

            public const int ctr_annotation_white = 2131165456;

            public const int ctr_autocapture_off = 2131165457;

            public const int ctr_autocapture_on = 2131165458;

            public const int ctr_backspace = 2131165460;

            public const int ctr_back_blue = 2131165459;

            public const int ctr_barcode = 2131165461;

            public const int ctr_bw_conversion = 2131165462;

            public const int ctr_camera = 2131165463;

            public const int ctr_camera_document_mode = 2131165464;

            public const int ctr_camera_gridoff = 2131165465;

            public const int ctr_camera_gridon = 2131165466;

            public const int ctr_camera_normal_mode = 2131165467;

            public const int ctr_camera_white = 2131165468;

            public const int ctr_checked = 2131165469;

            public const int ctr_checkedcircle = 2131165471;

            public const int ctr_checkedcircle_green = 2131165472;

            public const int ctr_checked_disabled = 2131165470;

            public const int ctr_chevron_down = 2131165473;

            public const int ctr_chevron_right = 2131165474;

            public const int ctr_clear = 2131165475;

            public const int ctr_clearinput = 2131165476;

            public const int ctr_collapse2 = 2131165477;

            public const int ctr_collapsed = 2131165478;

            public const int ctr_collapsedright = 2131165479;

            public const int ctr_color_conversion = 2131165480;

            public const int ctr_crop = 2131165481;

            public const int ctr_datepicker = 2131165482;

            public const int ctr_datepicker_white = 2131165483;

            public const int ctr_datpicker = 2131165484;

            public const int ctr_delete = 2131165485;

            public const int ctr_dropdown = 2131165486;

            public const int ctr_dropdownswitch = 2131165487;

            public const int ctr_dropdowswitch = 2131165488;

            public const int ctr_edit = 2131165489;

            public const int ctr_exitfullscreen = 2131165490;

            public const int ctr_exitfullscreenpressed = 2131165492;

            public const int ctr_exitfullscreen_white = 2131165491;

            public const int ctr_expand2 = 2131165493;

            public const int ctr_expanded = 2131165494;

            public const int ctr_flash_auto = 2131165495;

            public const int ctr_flash_off = 2131165496;

            public const int ctr_flash_on = 2131165497;

            public const int ctr_flipcamera = 2131165498;

            public const int ctr_forward_arrow = 2131165499;

            public const int ctr_fullscreen = 2131165500;

            public const int ctr_fullscreenpressed = 2131165502;

            public const int ctr_fullscreen_white = 2131165501;

            public const int ctr_greyscale_conversion = 2131165503;

            public const int ctr_grid_off = 2131165504;

            public const int ctr_grid_on = 2131165505;

            public const int ctr_horizontalprogress = 2131165506;

            public const int ctr_horizontalprogressgeneral = 2131165507;

            public const int ctr_imageprocessing = 2131165508;

            public const int ctr_loading_GREY_01 = 2131165509;

            public const int ctr_loading_GREY_02 = 2131165510;

            public const int ctr_loading_GREY_03 = 2131165511;

            public const int ctr_loading_GREY_04 = 2131165512;

            public const int ctr_loading_GREY_05 = 2131165513;

            public const int ctr_loading_GREY_06 = 2131165514;

            public const int ctr_loading_GREY_07 = 2131165515;

            public const int ctr_map = 2131165516;

            public const int ctr_minusone = 2131165517;

            public const int ctr_movedown = 2131165518;

            public const int ctr_moveup = 2131165519;

            public const int ctr_openin = 2131165520;

            public const int ctr_original_color_conversion = 2131165521;

            public const int ctr_pause = 2131165522;

            public const int ctr_pause_single = 2131165523;

            public const int ctr_record = 2131165524;

            public const int ctr_record_pause = 2131165525;

            public const int ctr_record_stop = 2131165526;

            public const int ctr_record_stop_disabled = 2131165527;

            public const int ctr_reorder = 2131165528;

            public const int ctr_resume = 2131165529;

            public const int ctr_rotate = 2131165530;

            public const int ctr_search = 2131165531;

            public const int ctr_selected = 2131165533;

            public const int ctr_selected_blue = 2131165534;

            public const int ctr_select_filter = 2131165532;

            public const int ctr_signature = 2131165535;

            public const int ctr_signaturedraw = 2131165536;

            public const int ctr_signaturetype = 2131165537;

            public const int ctr_star = 2131165538;

            public const int ctr_substep = 2131165539;

            public const int ctr_take_photo = 2131165540;

            public const int ctr_take_photo_pressed = 2131165541;

            public const int ctr_unchecked = 2131165542;

            public const int ctr_uncheckedcircle = 2131165544;

            public const int ctr_unchecked_white = 2131165543;

            public const int ctr_unselected = 2131165545;

            public const int ctr_unstar = 2131165546;

            public const int ctr_upload_single = 2131165547;

            public const int ctr_warningcircle = 2131165548;

            public const int design_bottom_navigation_item_background = 2131165549;

            public const int design_fab_background = 2131165550;

            public const int design_ic_visibility = 2131165551;

            public const int design_ic_visibility_off = 2131165552;

            public const int design_password_eye = 2131165553;

            public const int design_snackbar_background = 2131165554;

            public const int document_mode = 2131165555;

            public const int ent_checkoutOverlay = 2131165556;

            public const int ent_checkoutOverlay_others = 2131165557;

            public const int ent_lockOverlay = 2131165558;

            public const int ent_overflow = 2131165559;

            public const int ent_shortcutOverlay = 2131165560;

            public const int esri = 2131165561;

            public const int esri_access_org = 2131165562;

            public const int esri_access_private = 2131165563;

            public const int esri_access_public = 2131165564;

            public const int esri_access_shared = 2131165565;

            public const int esri_choose_map = 2131165566;

            public const int esri_current_location = 2131165567;

            public const int esri_layers = 2131165568;

            public const int expanded2 = 2131165569;

            public const int fast_scrollbar = 2131165570;

            public const int fast_scrollbar_track = 2131165571;

            public const int fill_out_a_form = 2131165572;

            public const int fingerprint_blue = 2131165573;

            public const int floating_pager_shape = 2131165574;

            public const int freehand_brush = 2131165575;

            public const int freehand_brush_thickness = 2131165576;

            public const int freehand_redo = 2131165577;

            public const int freehand_redo_disabled = 2131165578;

            public const int freehand_revert = 2131165579;

            public const int freehand_revert_disabled = 2131165580;

            public const int frm_editduedate_white = 2131165581;

            public const int frm_reassign_white = 2131165582;

            public const int frm_saveoffline_grey = 2131165583;

            public const int frm_saveoffline_white = 2131165584;

            public const int frm_timeline_cancelled = 2131165585;

            public const int frm_timeline_complete = 2131165586;

            public const int frm_timeline_interrupted = 2131165587;

            public const int frm_timeline_none = 2131165588;

            public const int frm_timeline_progress = 2131165589;

            public const int frm_timeline_suspended = 2131165590;

            public const int gallery_arrow = 2131165591;

            public const int googleDrive = 2131165592;

            public const int googleg_disabled_color_18 = 2131165593;

            public const int googleg_standard_color_18 = 2131165594;

            public const int gridview_white = 2131165595;

            public const int group = 2131165596;

            public const int icon = 2131165613;

            public const int ic_arrow_back = 2131165597;

            public const int ic_arrow_down_24dp = 2131165598;

            public const int ic_call_answer = 2131165599;

            public const int ic_call_answer_low = 2131165600;

            public const int ic_call_answer_video = 2131165601;

            public const int ic_call_answer_video_low = 2131165602;

            public const int ic_call_decline = 2131165603;

            public const int ic_call_decline_low = 2131165604;

            public const int ic_custom_stamp = 2131165605;

            public const int ic_grid_file = 2131165606;

            public const int ic_grid_folder0 = 2131165607;

            public const int ic_grid_folder1 = 2131165608;

            public const int ic_grid_folder2 = 2131165609;

            public const int ic_mtrl_chip_checked_black = 2131165610;

            public const int ic_mtrl_chip_checked_circle = 2131165611;

            public const int ic_mtrl_chip_close_circle = 2131165612;

            public const int info = 2131165614;

            public const int inst_offline_empty1_Droid = 2131165615;

            public const int inst_offline_empty1_Touch = 2131165616;

            public const int inst_offline_empty2 = 2131165617;

            public const int library = 2131165618;

            public const int listview_white = 2131165619;

            public const int localdocuments = 2131165620;

            public const int menu_cancel = 2131165621;

            public const int menu_down_arrow = 2131165622;

            public const int menu_eraser = 2131165623;

            public const int menu_info = 2131165624;

            public const int menu_ok = 2131165625;

            public const int menu_search = 2131165626;

            public const int menu_up_arrow = 2131165627;

            public const int mtrl_snackbar_background = 2131165628;

            public const int mtrl_tabs_default_indicator = 2131165629;

            public const int navigation_empty_icon = 2131165687;

            public const int nav_add = 2131165630;

            public const int nav_add_folder = 2131165631;

            public const int nav_add_grey = 2131165632;

            public const int nav_add_image = 2131165633;

            public const int nav_add_library = 2131165634;

            public const int nav_back = 2131165635;

            public const int nav_backgrey = 2131165636;

            public const int nav_bp = 2131165637;

            public const int nav_bp_white = 2131165638;

            public const int nav_cancel = 2131165639;

            public const int nav_cancel_white = 2131165640;

            public const int nav_check = 2131165641;

            public const int nav_check_disabled = 2131165642;

            public const int nav_check_enabled = 2131165643;

            public const int nav_check_white = 2131165644;

            public const int nav_drawershadow = 2131165645;

            public const int nav_edocprocessing = 2131165646;

            public const int nav_email = 2131165647;

            public const int nav_export = 2131165648;

            public const int nav_filelocation = 2131165649;

            public const int nav_fingerprint = 2131165650;

            public const int nav_fingerprint_blue = 2131165651;

            public const int nav_folderbrowser = 2131165652;

            public const int nav_forms = 2131165653;

            public const int nav_formsinfo = 2131165654;

            public const int nav_help = 2131165655;

            public const int nav_imageprocessing = 2131165656;

            public const int nav_inbox = 2131165657;

            public const int nav_info = 2131165658;

            public const int nav_library = 2131165659;

            public const int nav_location_white = 2131165660;

            public const int nav_logo = 2131165661;

            public const int nav_logoff = 2131165663;

            public const int nav_logo_white = 2131165662;

            public const int nav_metadata = 2131165664;

            public const int nav_metadata_details = 2131165665;

            public const int nav_metadata_details_white = 2131165666;

            public const int nav_metadata_white = 2131165667;

            public const int nav_newcamera = 2131165668;

            public const int nav_newdoc = 2131165669;

            public const int nav_newfolder = 2131165670;

            public const int nav_newpic = 2131165671;

            public const int nav_overflow = 2131165672;

            public const int nav_overflow_white = 2131165673;

            public const int nav_purge = 2131165674;

            public const int nav_recentuploads = 2131165675;

            public const int nav_refresh = 2131165676;

            public const int nav_refreshgrey = 2131165677;

            public const int nav_restore = 2131165678;

            public const int nav_revoke = 2131165679;

            public const int nav_search = 2131165680;

            public const int nav_setting = 2131165681;

            public const int nav_share = 2131165682;

            public const int nav_share_white = 2131165683;

            public const int nav_sort = 2131165684;

            public const int nav_sync = 2131165685;

            public const int nav_toggle = 2131165686;

            public const int notification = 2131165688;

            public const int notification_action_background = 2131165689;

            public const int notification_add = 2131165690;

            public const int notification_bg = 2131165691;

            public const int notification_bg_low = 2131165692;

            public const int notification_bg_low_normal = 2131165693;

            public const int notification_bg_low_pressed = 2131165694;

            public const int notification_bg_normal = 2131165695;

            public const int notification_bg_normal_pressed = 2131165696;

            public const int notification_confirm = 2131165697;

            public const int notification_copy = 2131165698;

            public const int notification_delete = 2131165699;

            public const int notification_icon_background = 2131165700;

            public const int notification_move = 2131165701;

            public const int notification_remove = 2131165702;

            public const int notification_save = 2131165703;

            public const int notification_template_icon_bg = 2131165704;

            public const int notification_template_icon_low_bg = 2131165705;

            public const int notification_tile_bg = 2131165706;

            public const int notify_panel_notification_icon_bg = 2131165707;

            public const int offline_form_lock = 2131165708;

            public const int offline_form_unlock = 2131165709;

            public const int oneDrive = 2131165710;

            public const int passcode_graphic_01 = 2131165711;

            public const int passcode_graphic_02 = 2131165712;

            public const int passcode_graphic_03 = 2131165713;

            public const int passcode_graphic_empty = 2131165714;

            public const int passcode_graphic_full = 2131165715;

            public const int photo_mode = 2131165716;

            public const int placeholder_grey = 2131165717;

            public const int placeholder_white = 2131165718;

            public const int places_autocomplete_toolbar_shadow = 2131165719;

            public const int places_blue_pin = 2131165720;

            public const int places_current_location = 2131165721;

            public const int places_filter = 2131165722;

            public const int places_filter_white = 2131165723;

            public const int places_go_current_location = 2131165724;

            public const int places_ic_clear = 2131165725;

            public const int places_ic_search = 2131165726;

            public const int places_list = 2131165727;

            public const int places_map = 2131165728;

            public const int places_orange_pin = 2131165729;

            public const int places_powered_by_google_dark = 2131165730;

            public const int places_powered_by_google_light = 2131165731;

            public const int places_refresh = 2131165732;

            public const int places_track = 2131165733;

            public const int popup = 2131165734;

            public const int powered_by_google_dark = 2131165735;

            public const int powered_by_google_light = 2131165736;

            public const int preference_list_divider_material = 2131165737;

            public const int pt_end = 2131165738;

            public const int pt_start = 2131165739;

            public const int quantum_ic_arrow_back_grey600_24 = 2131165740;

            public const int quantum_ic_clear_grey600_24 = 2131165741;

            public const int quantum_ic_cloud_off_vd_theme_24 = 2131165742;

            public const int quantum_ic_search_grey600_24 = 2131165743;

            public const int quick_capture = 2131165744;

            public const int quick_scroll = 2131165745;

            public const int repo_lastmodified = 2131165746;

            public const int repo_starred = 2131165747;

            public const int search_back = 2131165748;

            public const int signin_tip = 2131165750;

            public const int sig_revert_white = 2131165749;

            public const int slt_btndark = 2131165752;

            public const int slt_btnfield = 2131165753;

            public const int slt_btnformstask = 2131165754;

            public const int slt_btnlogin = 2131165755;

            public const int slt_btnnavtop = 2131165756;

            public const int slt_btnprimary = 2131165757;

            public const int slt_btnsecondary = 2131165758;

            public const int slt_btnsettings_bottom_bdr = 2131165759;

            public const int slt_btnsettings_top_bottom_bdr = 2131165760;

            public const int slt_btn_offlinemode = 2131165751;

            public const int slt_checkbox = 2131165762;

            public const int slt_check_white = 2131165761;

            public const int slt_editfield = 2131165763;

            public const int slt_exitfullscreen = 2131165764;

            public const int slt_fullscreen = 2131165765;

            public const int slt_group_indicator = 2131165766;

            public const int slt_homemenu = 2131165767;

            public const int slt_image_processing_btn = 2131165768;

            public const int slt_list = 2131165769;

            public const int slt_list_lib = 2131165770;

            public const int slt_menu = 2131165771;

            public const int slt_menucell_text = 2131165773;

            public const int slt_menu_logout = 2131165772;

            public const int slt_navbtn = 2131165774;

            public const int slt_opacitycheckbox = 2131165775;

            public const int slt_passcode_key = 2131165776;

            public const int slt_recent_search_cell = 2131165777;

            public const int slt_signature_blue_circle = 2131165778;

            public const int slt_signature_grey_circle = 2131165779;

            public const int slt_signature_red_circle = 2131165780;

            public const int slt_takepic = 2131165781;

            public const int slt_thumbnail_highlight = 2131165782;

            public const int sort_arrow_down = 2131165783;

            public const int sort_arrow_up = 2131165784;

            public const int statusicon = 2131165785;

            public const int stickies_0080FF = 2131165786;

            public const int stickies_00FF00 = 2131165787;

            public const int stickies_8040FF = 2131165788;

            public const int stickies_80FFFF = 2131165789;

            public const int stickies_C040FF = 2131165790;

            public const int stickies_FF0000 = 2131165791;

            public const int stickies_FF8000 = 2131165792;

            public const int stickies_FF80FF = 2131165793;

            public const int stickies_FF8200 = 2131165794;

            public const int stickies_FF82FF = 2131165795;

            public const int stickies_FFFF00 = 2131165796;

            public const int stickies_selected = 2131165797;

            public const int stickynote_text = 2131165798;

            public const int switch_repository_graphic = 2131165799;

            public const int tag_add_grey = 2131165800;

            public const int tag_informational = 2131165801;

            public const int tag_security = 2131165802;

            public const int tooltip_frame_dark = 2131165803;

            public const int tooltip_frame_light = 2131165804;

            public const int user = 2131165805;

            public const int widget_icon = 2131165806;

            public const int widget_preview = 2131165807;
        }
    }
}
#pragma warning restore 1591
