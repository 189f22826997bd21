#pragma warning disable 1591

namespace Obnevio.Mobile.Droid {
	
	
	public partial class Resource {
		
		public partial class Id {
			
			public const int accessbutton = 2131230781;
			
			public const int accessibility_action_clickable_span = 2131230782;
			
			public const int accessibility_custom_action_0 = 2131230783;
			
			public const int accessibility_custom_action_1 = 2131230784;
			
			public const int accessibility_custom_action_10 = 2131230785;
			
			public const int accessibility_custom_action_11 = 2131230786;
			
			public const int accessibility_custom_action_12 = 2131230787;
			
			public const int accessibility_custom_action_13 = 2131230788;
			
			public const int accessibility_custom_action_14 = 2131230789;
			
			public const int accessibility_custom_action_15 = 2131230790;
			
			public const int accessibility_custom_action_16 = 2131230791;
			
			public const int accessibility_custom_action_17 = 2131230792;
			
			public const int accessibility_custom_action_18 = 2131230793;
			
			public const int accessibility_custom_action_19 = 2131230794;
			
			public const int accessibility_custom_action_2 = 2131230795;
			
			public const int accessibility_custom_action_20 = 2131230796;
			
			public const int accessibility_custom_action_21 = 2131230797;
			
			public const int accessibility_custom_action_22 = 2131230798;
			
			public const int accessibility_custom_action_23 = 2131230799;
			
			public const int accessibility_custom_action_24 = 2131230800;
			
			public const int accessibility_custom_action_25 = 2131230801;
			
			public const int accessibility_custom_action_26 = 2131230802;
			
			public const int accessibility_custom_action_27 = 2131230803;
			
			public const int accessibility_custom_action_28 = 2131230804;
			
			public const int accessibility_custom_action_29 = 2131230805;
			
			public const int accessibility_custom_action_3 = 2131230806;
			
			public const int accessibility_custom_action_30 = 2131230807;
			
			public const int accessibility_custom_action_31 = 2131230808;
			
			public const int accessibility_custom_action_4 = 2131230809;
			
			public const int accessibility_custom_action_5 = 2131230810;
			
			public const int accessibility_custom_action_6 = 2131230811;
			
			public const int accessibility_custom_action_7 = 2131230812;
			
			public const int accessibility_custom_action_8 = 2131230813;
			
			public const int accessibility_custom_action_9 = 2131230814;
			
			public const int action0 = 2131230815;
			
			public const int action_bar = 2131230816;
			
			public const int action_bar_activity_content = 2131230817;
			
			public const int action_bar_container = 2131230818;
			
			public const int action_bar_root = 2131230819;
			
			public const int action_bar_spinner = 2131230820;
			
			public const int action_bar_subtitle = 2131230821;
			
			public const int action_bar_title = 2131230822;
			
			public const int action_container = 2131230823;
			
			public const int action_context_bar = 2131230824;
			
			public const int action_divider = 2131230825;
			
			public const int action_image = 2131230826;
			
			public const int action_menu_divider = 2131230827;
			
			public const int action_menu_presenter = 2131230828;
			
			public const int action_mode_bar = 2131230829;
			
			public const int action_mode_bar_stub = 2131230830;
			
			public const int action_mode_close_button = 2131230831;
			
			public const int action_text = 2131230832;
			
			public const int actions = 2131230833;
			
			public const int activity_chooser_view_content = 2131230834;
			
			public const int actual_content = 2131230835;
			
			public const int add = 2131230836;
			
			public const int add_bookmark = 2131230837;
			
			public const int add_bookmark_icon = 2131230838;
			
			public const int addimagebutton = 2131230839;
			
			public const int addressBar = 2131230840;
			
			public const int addressBox = 2131230841;
			
			public const int adjust_height = 2131230842;
			
			public const int adjust_width = 2131230843;
			
			public const int album_list_header_view_textview = 2131230844;
			
			public const int album_list_last_photo_cell_imageview = 2131230845;
			
			public const int album_list_last_photo_cell_textview = 2131230846;
			
			public const int album_list_navbar = 2131230847;
			
			public const int album_list_photorecyclerview = 2131230848;
			
			public const int albumlist_confirm_layout = 2131230849;
			
			public const int alertTitle = 2131230850;
			
			public const int all = 2131230851;
			
			public const int always = 2131230852;
			
			public const int annotationType = 2131230864;
			
			public const int annotationlistview = 2131230865;
			
			public const int annotationtext = 2131230866;
			
			public const int anno_cancel_button = 2131230853;
			
			public const int anno_delete_button = 2131230854;
			
			public const int anno_more_button = 2131230855;
			
			public const int anno_redo_button = 2131230856;
			
			public const int anno_redo_disabled_button = 2131230857;
			
			public const int anno_save_button = 2131230858;
			
			public const int anno_undo_button = 2131230859;
			
			public const int anno_undo_disabled_button = 2131230860;
			
			public const int annolist_back_button = 2131230861;
			
			public const int annot_combo = 2131230862;
			
			public const int annot_text = 2131230863;
			
			public const int appLogToggleButton = 2131230867;
			
			public const int appVersionLinearLayout = 2131230868;
			
			public const int arrow_down = 2131230869;
			
			public const int arrow_up = 2131230870;
			
			public const int async = 2131230871;
			
			public const int auto = 2131230872;
			
			public const int autocapture_button = 2131230873;
			
			public const int autocapturemode_banner = 2131230874;
			
			public const int autocrop_toggleButton2 = 2131230875;
			
			public const int autonexttogglebutton = 2131230876;
			
			public const int autoofflineformscheckbox = 2131230877;
			
			public const int autoremoveofflineformscheckbox = 2131230878;
			
			public const int back = 2131230879;
			
			public const int back_button = 2131230880;
			
			public const int backbtn = 2131230881;
			
			public const int backbutton = 2131230882;
			
			public const int bar_top = 2131230883;
			
			public const int beginning = 2131230884;
			
			public const int bindableEdocView = 2131230885;
			
			public const int biometricstoggle = 2131230886;
			
			public const int block_button = 2131230887;
			
			public const int blocking = 2131230888;
			
			public const int bluebutton = 2131230889;
			
			public const int bottom = 2131230890;
			
			public const int bottomSection = 2131230891;
			
			public const int bottom_toolbar = 2131230892;
			
			public const int bottomtoolbar = 2131230893;
			
			public const int bpnametextview = 2131230894;
			
			public const int brand = 2131230895;
			
			public const int brandImage = 2131230896;
			
			public const int briefcasename = 2131230897;
			
			public const int browseButton = 2131230898;
			
			public const int browser_actions_header_text = 2131230899;
			
			public const int browser_actions_menu_item_icon = 2131230900;
			
			public const int browser_actions_menu_item_text = 2131230901;
			
			public const int browser_actions_menu_items = 2131230902;
			
			public const int browser_actions_menu_view = 2131230903;
			
			public const int btn_annot = 2131230904;
			
			public const int btn_annot_edit = 2131230905;
			
			public const int btn_annot_editbox = 2131230906;
			
			public const int btn_annot_ink = 2131230907;
			
			public const int btn_annot_line = 2131230908;
			
			public const int btn_annot_note = 2131230909;
			
			public const int btn_annot_oval = 2131230910;
			
			public const int btn_annot_perform = 2131230911;
			
			public const int btn_annot_polygon = 2131230912;
			
			public const int btn_annot_polyline = 2131230913;
			
			public const int btn_annot_property = 2131230914;
			
			public const int btn_annot_rect = 2131230915;
			
			public const int btn_annot_remove = 2131230916;
			
			public const int btn_annot_stamp = 2131230917;
			
			public const int btn_back = 2131230918;
			
			public const int btn_browser = 2131230919;
			
			public const int btn_cancel = 2131230920;
			
			public const int btn_clear = 2131230921;
			
			public const int btn_edit = 2131230922;
			
			public const int btn_fcolor = 2131230923;
			
			public const int btn_files = 2131230924;
			
			public const int btn_find = 2131230925;
			
			public const int btn_goto = 2131230926;
			
			public const int btn_icon = 2131230927;
			
			public const int btn_lcolor = 2131230928;
			
			public const int btn_left = 2131230929;
			
			public const int btn_lhead1 = 2131230930;
			
			public const int btn_lhead2 = 2131230931;
			
			public const int btn_lstyle = 2131230932;
			
			public const int btn_more = 2131230933;
			
			public const int btn_nav = 2131230934;
			
			public const int btn_ok = 2131230935;
			
			public const int btn_outline = 2131230936;
			
			public const int btn_perform = 2131230937;
			
			public const int btn_recent = 2131230938;
			
			public const int btn_redo = 2131230939;
			
			public const int btn_refresh = 2131230940;
			
			public const int btn_remove = 2131230941;
			
			public const int btn_remove_rec = 2131230942;
			
			public const int btn_right = 2131230943;
			
			public const int btn_select = 2131230944;
			
			public const int btn_share = 2131230945;
			
			public const int btn_undo = 2131230946;
			
			public const int btn_up = 2131230947;
			
			public const int btn_view = 2131230948;
			
			public const int btnadditems = 2131230949;
			
			public const int btnnewaudio = 2131230950;
			
			public const int btnnewcamera = 2131230951;
			
			public const int btnnewedoc = 2131230952;
			
			public const int btnnewfolder = 2131230953;
			
			public const int btnnewpic = 2131230954;
			
			public const int ButtonCancel = 2131230722;
			
			public const int buttonDown = 2131230955;
			
			public const int buttonGroup = 2131230956;
			
			public const int ButtonOk = 2131230723;
			
			public const int buttonPanel = 2131230957;
			
			public const int buttonUp = 2131230958;
			
			public const int buttonWrap = 2131230959;
			
			public const int buttongroup = 2131230960;
			
			public const int calc_clear_txt_Prise = 2131230961;
			
			public const int camera_cancel_button = 2131230962;
			
			public const int camera_fragment_container = 2131230963;
			
			public const int camera_grid_button = 2131230964;
			
			public const int camera_grid_overlay = 2131230965;
			
			public const int camera_mode_togglebutton = 2131230966;
			
			public const int camera_overlay = 2131230967;
			
			public const int camera_picture_count_layout = 2131230968;
			
			public const int camera_preview_bottom_bar = 2131230969;
			
			public const int camera_preview_delete_button = 2131230970;
			
			public const int camera_preview_ok_button = 2131230971;
			
			public const int camera_preview_photo_number = 2131230972;
			
			public const int camera_preview_signature_layout = 2131230973;
			
			public const int camera_preview_top_bar = 2131230974;
			
			public const int camera_preview_viewpager = 2131230975;
			
			public const int cancel_action = 2131230976;
			
			public const int cancel_button = 2131230977;
			
			public const int center = 2131230978;
			
			public const int center_horizontal = 2131230979;
			
			public const int center_vertical = 2131230980;
			
			public const int changePasscodeLinkWrapper = 2131230981;
			
			public const int checkOverlay = 2131230982;
			
			public const int checkbox = 2131230983;
			
			public const int @checked = 2131230984;
			
			public const int checkmark = 2131230985;
			
			public const int checkoutBanner = 2131230986;
			
			public const int checkoutText = 2131230987;
			
			public const int chk_lock = 2131230988;
			
			public const int chk_show = 2131230989;
			
			public const int chronometer = 2131230990;
			
			public const int clear_button = 2131230991;
			
			public const int clear_button_description = 2131230992;
			
			public const int clearbutton = 2131230993;
			
			public const int clip_horizontal = 2131230994;
			
			public const int clip_vertical = 2131230995;
			
			public const int close = 2131230996;
			
			public const int cloudBiometricsTextButton = 2131230997;
			
			public const int collapseActionView = 2131230998;
			
			public const int collapseButton = 2131230999;
			
			public const int colorCircle = 2131231000;
			
			public const int color_circle_view = 2131231001;
			
			public const int color_list_view = 2131231002;
			
			public const int confirmPasswordField = 2131231003;
			
			public const int confirm_button = 2131231004;
			
			public const int confirmbutton = 2131231005;
			
			public const int contact = 2131231006;
			
			public const int container = 2131231007;
			
			public const int content = 2131231008;
			
			public const int contentFrame = 2131231009;
			
			public const int contentPanel = 2131231010;
			
			public const int contentView = 2131231011;
			
			public const int coordinator = 2131231012;
			
			public const int copyRadioButton = 2131231013;
			
			public const int copyToRadioButton = 2131231014;
			
			public const int create_note_edit_text = 2131231015;
			
			public const int custom = 2131231016;
			
			public const int customPanel = 2131231017;
			
			public const int dark = 2131231018;
			
			public const int date = 2131231019;
			
			public const int date_text_view = 2131231021;
			
			public const int dateAndTextView = 2131231020;
			
			public const int datepicker_button = 2131231022;
			
			public const int datetime_date_picker = 2131231023;
			
			public const int datetime_time_picker = 2131231024;
			
			public const int daysLabel = 2131231025;
			
			public const int decor_content_parent = 2131231026;
			
			public const int defalut = 2131231027;
			
			public const int default_activity_button = 2131231028;
			
			public const int delete = 2131231029;
			
			public const int deleteButton = 2131231030;
			
			public const int deletebutton = 2131231031;
			
			public const int demoButton = 2131231032;
			
			public const int demoContainer = 2131231033;
			
			public const int demote_common_words = 2131231034;
			
			public const int demote_rfc822_hostnames = 2131231035;
			
			public const int descriptionRightButtonGroup = 2131231036;
			
			public const int description_clear_button = 2131231037;
			
			public const int description_scan_button = 2131231038;
			
			public const int design_bottom_sheet = 2131231039;
			
			public const int design_menu_item_action_area = 2131231040;
			
			public const int design_menu_item_action_area_stub = 2131231041;
			
			public const int design_menu_item_text = 2131231042;
			
			public const int design_navigation_view = 2131231043;
			
			public const int detail_textview = 2131231044;
			
			public const int dialog_button = 2131231045;
			
			public const int dialog_progress_bar = 2131231046;
			
			public const int disableHome = 2131231047;
			
			public const int divider_view = 2131231048;
			
			public const int dlg_input = 2131231049;
			
			public const int dlg_show_note = 2131231050;
			
			public const int doc_overlay = 2131231053;
			
			public const int doc_viewer_backbutton = 2131231054;
			
			public const int doc_viewer_expandbutton = 2131231055;
			
			public const int doc_viewer_expandshrinkbuttongroup = 2131231056;
			
			public const int doc_viewer_more_button = 2131231057;
			
			public const int doc_viewer_shrinkbutton = 2131231058;
			
			public const int doc_viewer_switch = 2131231059;
			
			public const int doc_viewer_title_text = 2131231060;
			
			public const int docPageTileView = 2131231051;
			
			public const int docViewer = 2131231052;
			
			public const int docname = 2131231061;
			
			public const int documentNameLabel = 2131231062;
			
			public const int documentPagerView = 2131231063;
			
			public const int documentTextView = 2131231064;
			
			public const int documentmetadata_button = 2131231065;
			
			public const int docviewer = 2131231066;
			
			public const int docviewercontainer = 2131231067;
			
			public const int download_button = 2131231068;
			
			public const int draft_addbutton = 2131231069;
			
			public const int draft_info_textview = 2131231070;
			
			public const int draft_listing_root_view = 2131231071;
			
			public const int draft_name_textview = 2131231072;
			
			public const int draft_start_progress_bar = 2131231073;
			
			public const int draftcell_overflow = 2131231074;
			
			public const int drafts_menu_button = 2131231075;
			
			public const int drafts_menu_layout = 2131231076;
			
			public const int drafts_title = 2131231077;
			
			public const int drafts_top_toolbar = 2131231078;
			
			public const int dropdown_menu = 2131231079;
			
			public const int dropdown_menu_overlay = 2131231080;
			
			public const int editLocationButton = 2131231081;
			
			public const int editVolumeButton = 2131231082;
			
			public const int edit_lwidth = 2131231083;
			
			public const int edit_pages = 2131231084;
			
			public const int edit_pages_icon = 2131231085;
			
			public const int edit_path = 2131231086;
			
			public const int edit_pswd = 2131231087;
			
			public const int edit_query = 2131231088;
			
			public const int edit_text = 2131231089;
			
			public const int editversion = 2131231090;
			
			public const int edoc_text = 2131231091;
			
			public const int edoc_text_scrollview = 2131231092;
			
			public const int edocpreview_backbutton = 2131231093;
			
			public const int edocpreview_confirm = 2131231094;
			
			public const int edocpreview_navbar = 2131231095;
			
			public const int email = 2131231096;
			
			public const int end = 2131231097;
			
			public const int end_padder = 2131231098;
			
			public const int enterAlways = 2131231099;
			
			public const int enterAlwaysCollapsed = 2131231100;
			
			public const int entrycell_actionbutton = 2131231101;
			
			public const int entrycell_background = 2131231102;
			
			public const int entrycell_checkBoxHitLayer = 2131231103;
			
			public const int entrycell_checkbox = 2131231104;
			
			public const int entrycell_checkboxselect = 2131231105;
			
			public const int entrycell_checkout = 2131231106;
			
			public const int entrycell_checkout_notowner = 2131231107;
			
			public const int entrycell_delete_button = 2131231108;
			
			public const int entrycell_detail = 2131231109;
			
			public const int entrycell_distance = 2131231110;
			
			public const int entrycell_entryname = 2131231111;
			
			public const int entrycell_errorstatus = 2131231112;
			
			public const int entrycell_hitstring = 2131231113;
			
			public const int entrycell_htmlhitstring = 2131231114;
			
			public const int entrycell_image = 2131231115;
			
			public const int entrycell_imagemain = 2131231116;
			
			public const int entrycell_lock = 2131231117;
			
			public const int entrycell_modifieddate = 2131231118;
			
			public const int entrycell_noncontextcontainer = 2131231119;
			
			public const int entrycell_overflow = 2131231120;
			
			public const int entrycell_overflowButtonHitLayer = 2131231121;
			
			public const int entrycell_root = 2131231122;
			
			public const int entrycell_shortcut = 2131231123;
			
			public const int entrycell_starbutton = 2131231124;
			
			public const int entrycell_statusimage = 2131231125;
			
			public const int entrycell_templatecolor = 2131231126;
			
			public const int entrycell_templatename = 2131231127;
			
			public const int entrycell_texthitstring = 2131231128;
			
			public const int entrycell_uploadstatus = 2131231129;
			
			public const int error_message = 2131231130;
			
			public const int exitUntilCollapsed = 2131231131;
			
			public const int expandButton = 2131231132;
			
			public const int expand_activities_button = 2131231133;
			
			public const int expanded_menu = 2131231134;
			
			public const int expirationField = 2131231135;
			
			public const int expirationLabel = 2131231136;
			
			public const int exportbutton = 2131231137;
			
			public const int favoriteButton = 2131231138;
			
			public const int fields_text = 2131231139;
			
			public const int fileNameButton = 2131231140;
			
			public const int filename = 2131231141;
			
			public const int fill = 2131231142;
			
			public const int fill_horizontal = 2131231143;
			
			public const int fill_vertical = 2131231144;
			
			public const int filled = 2131231145;
			
			public const int fingerprint = 2131231146;
			
			public const int @fixed = 2131231147;
			
			public const int flash_button = 2131231148;
			
			public const int floatingpager = 2131231149;
			
			public const int folder_addbutton = 2131231150;
			
			public const int folder_back_layout = 2131231151;
			
			public const int folder_back_toggle_layout = 2131231152;
			
			public const int folder_backbutton = 2131231153;
			
			public const int folder_cancel_layout = 2131231154;
			
			public const int folder_cancelbutton = 2131231155;
			
			public const int folder_dialog_back_button = 2131231156;
			
			public const int folder_dialog_nav_bar = 2131231157;
			
			public const int folder_dialog_new_button = 2131231158;
			
			public const int folder_dialog_right_buttons = 2131231159;
			
			public const int folder_dialog_title = 2131231160;
			
			public const int folder_edit = 2131231161;
			
			public const int folder_edittext = 2131231162;
			
			public const int folder_listing_progress_bar = 2131231163;
			
			public const int folder_menu_task_count_textview = 2131231164;
			
			public const int folder_notificationbutton = 2131231165;
			
			public const int folder_notificationbutton_layout = 2131231166;
			
			public const int folder_refreshbutton = 2131231167;
			
			public const int folder_searchbutton = 2131231168;
			
			public const int folder_title = 2131231169;
			
			public const int folder_toggle_layout = 2131231170;
			
			public const int folder_togglebutton = 2131231171;
			
			public const int forever = 2131231172;
			
			public const int formPicker = 2131231173;
			
			public const int formTitleContainer = 2131231174;
			
			public const int form_favorite_button = 2131231175;
			
			public const int form_listing_root_view = 2131231176;
			
			public const int form_menu_task_count_textview = 2131231177;
			
			public const int form_name_textview = 2131231178;
			
			public const int form_notificationbutton = 2131231179;
			
			public const int form_notificationbutton_layout = 2131231180;
			
			public const int form_search_bar = 2131231181;
			
			public const int form_search_textbox = 2131231182;
			
			public const int form_start_progress_bar = 2131231183;
			
			public const int forms_cancel_button = 2131231185;
			
			public const int formsReassignTeamButton = 2131231184;
			
			public const int forms_search_button = 2131231186;
			
			public const int forms_search_clear_button = 2131231187;
			
			public const int forms_searchbutton = 2131231188;
			
			public const int forms_syncbutton = 2131231189;
			
			public const int forms_title = 2131231190;
			
			public const int forms_top_toolbar = 2131231191;
			
			public const int fragmentContainer = 2131231192;
			
			public const int fragment_container_view_tag = 2131231193;
			
			public const int freehand_button = 2131231194;
			
			public const int fullscreen = 2131231195;
			
			public const int geolocationcell = 2131231196;
			
			public const int geolocationdescription = 2131231197;
			
			public const int geolocationfield = 2131231198;
			
			public const int geolocationicon = 2131231199;
			
			public const int ghost_view = 2131231200;
			
			public const int ghost_view_holder = 2131231201;
			
			public const int glide_custom_view_target_tag = 2131231202;
			
			public const int goButton = 2131231203;
			
			public const int goback = 2131231204;
			
			public const int goforward = 2131231205;
			
			public const int greybutton = 2131231206;
			
			public const int gridView = 2131231207;
			
			public const int group_divider = 2131231208;
			
			public const int grouplistview = 2131231209;
			
			public const int handwriting_toggle_button = 2131231210;
			
			public const int header_name_textview = 2131231211;
			
			public const int help_menu_layout = 2131231212;
			
			public const int help_menu_task_count_textview = 2131231213;
			
			public const int helpwebview = 2131231214;
			
			public const int highlight_button = 2131231215;
			
			public const int history_topbar = 2131231216;
			
			public const int home = 2131231217;
			
			public const int homeAsUp = 2131231218;
			
			public const int home_menu_change_repo_button = 2131231219;
			
			public const int home_menu_list = 2131231220;
			
			public const int home_menu_logo = 2131231221;
			
			public const int home_menu_logout_button = 2131231222;
			
			public const int home_menu_nav_layout = 2131231223;
			
			public const int home_menu_setting_button = 2131231224;
			
			public const int home_menu_settings_layout = 2131231225;
			
			public const int home_toptoolbar = 2131231226;
			
			public const int html = 2131231227;
			
			public const int hybrid = 2131231228;
			
			public const int icon = 2131231229;
			
			public const int iconImage = 2131231230;
			
			public const int icon_frame = 2131231231;
			
			public const int icon_group = 2131231232;
			
			public const int icon_only = 2131231233;
			
			public const int icon_uri = 2131231234;
			
			public const int ifRoom = 2131231235;
			
			public const int ignoreCheckbox = 2131231236;
			
			public const int image = 2131231237;
			
			public const int imageActionStack = 2131231238;
			
			public const int imageView = 2131231239;
			
			public const int image_viewer_delete_button = 2131231240;
			
			public const int image_viewer_dialog_bottomtoolbar = 2131231241;
			
			public const int image_viewer_dialog_toptoolbar = 2131231242;
			
			public const int image_viewer_rearrange_button = 2131231243;
			
			public const int image_viewer_reorder_button = 2131231244;
			
			public const int image_viewer_rotate_button = 2131231245;
			
			public const int img_00 = 2131231246;
			
			public const int img_01 = 2131231247;
			
			public const int img_02 = 2131231248;
			
			public const int img_03 = 2131231249;
			
			public const int img_04 = 2131231250;
			
			public const int img_05 = 2131231251;
			
			public const int img_06 = 2131231252;
			
			public const int img_07 = 2131231253;
			
			public const int img_08 = 2131231254;
			
			public const int img_09 = 2131231255;
			
			public const int img_10 = 2131231256;
			
			public const int img_11 = 2131231257;
			
			public const int img_12 = 2131231258;
			
			public const int img_13 = 2131231259;
			
			public const int img_14 = 2131231260;
			
			public const int img_15 = 2131231261;
			
			public const int img_delete = 2131231262;
			
			public const int img_more = 2131231263;
			
			public const int img_page = 2131231264;
			
			public const int img_rotate = 2131231265;
			
			public const int img_thumb = 2131231266;
			
			public const int index_entity_types = 2131231267;
			
			public const int info = 2131231268;
			
			public const int infobutton = 2131231269;
			
			public const int innerFieldView = 2131231270;
			
			public const int instance_addbutton = 2131231271;
			
			public const int instance_menu_task_count_textview = 2131231272;
			
			public const int instance_notificationbutton = 2131231273;
			
			public const int instance_notificationbutton_layout = 2131231274;
			
			public const int instancecell_overflow = 2131231275;
			
			public const int instancecell_priority = 2131231276;
			
			public const int instances_info_textview = 2131231277;
			
			public const int instances_listing_root_view = 2131231278;
			
			public const int instances_menu_button = 2131231279;
			
			public const int instances_menu_layout = 2131231280;
			
			public const int instances_name_textview = 2131231281;
			
			public const int instant_message = 2131231282;
			
			public const int instructionTextView = 2131231283;
			
			public const int intent_action = 2131231284;
			
			public const int intent_activity = 2131231285;
			
			public const int intent_data = 2131231286;
			
			public const int intent_data_id = 2131231287;
			
			public const int intent_extra_data = 2131231288;
			
			public const int is_pooling_container_tag = 2131231289;
			
			public const int italic = 2131231290;
			
			public const int item = 2131231291;
			
			public const int item_touch_helper_previous_elevation = 2131231292;
			
			public const int iv_icon = 2131231293;
			
			public const int lab_content = 2131231294;
			
			public const int lab_page = 2131231295;
			
			public const int lab_subj = 2131231296;
			
			public const int label = 2131231297;
			
			public const int labeled = 2131231298;
			
			public const int largeLabel = 2131231299;
			
			public const int large_icon_uri = 2131231300;
			
			public const int lay_bar = 2131231301;
			
			public const int lay_panel = 2131231302;
			
			public const int lay_root = 2131231303;
			
			public const int layer1 = 2131231304;
			
			public const int layout = 2131231305;
			
			public const int left = 2131231306;
			
			public const int leftButtonGroup = 2131231307;
			
			public const int leftbutton = 2131231308;
			
			public const int leftbuttonwrapper = 2131231309;
			
			public const int library_add_button = 2131231310;
			
			public const int library_dialog_listview = 2131231311;
			
			public const int library_dialog_nav_bar = 2131231312;
			
			public const int library_dialog_new_button = 2131231313;
			
			public const int library_dialog_title = 2131231314;
			
			public const int library_list_progress_bar = 2131231315;
			
			public const int library_listing_cell_name = 2131231316;
			
			public const int library_listing_refresh_button = 2131231317;
			
			public const int library_listing_title = 2131231318;
			
			public const int library_listing_top_toolbar = 2131231319;
			
			public const int library_menu_layout = 2131231320;
			
			public const int library_menu_task_count_textview = 2131231321;
			
			public const int library_notificationbutton = 2131231322;
			
			public const int library_refresh_button = 2131231323;
			
			public const int library_title = 2131231324;
			
			public const int library_toggle_button = 2131231325;
			
			public const int library_top_toolbar = 2131231326;
			
			public const int light = 2131231327;
			
			public const int line1 = 2131231328;
			
			public const int line3 = 2131231329;
			
			public const int linearLayout1 = 2131231330;
			
			public const int linkstextvalue = 2131231331;
			
			public const int listMode = 2131231332;
			
			public const int list_item = 2131231333;
			
			public const int locationBox = 2131231334;
			
			public const int locationtouchoverlay = 2131231335;
			
			public const int lst_files = 2131231336;
			
			public const int lst_outline = 2131231337;
			
			public const int main_activity_left = 2131231338;
			
			public const int main_activity_right = 2131231339;
			
			public const int mapContainer = 2131231340;
			
			public const int mapLayerRecyclerView = 2131231341;
			
			public const int mapView = 2131231342;
			
			public const int margin = 2131231343;
			
			public const int masked = 2131231344;
			
			public const int match_global_nicknames = 2131231345;
			
			public const int media_actions = 2131231346;
			
			public const int menu_button = 2131231347;
			
			public const int menu_header_right_layout = 2131231348;
			
			public const int menu_layout = 2131231349;
			
			public const int menu_tabs = 2131231350;
			
			public const int menu_toolbar = 2131231351;
			
			public const int message = 2131231352;
			
			public const int messageField = 2131231353;
			
			public const int messageLabel = 2131231354;
			
			public const int messageTextView = 2131231355;
			
			public const int metadata_button = 2131231356;
			
			public const int metadatascrollview = 2131231357;
			
			public const int middle = 2131231358;
			
			public const int mini = 2131231359;
			
			public const int more_button = 2131231360;
			
			public const int moreoption_overflow = 2131231361;
			
			public const int moveRadioButton = 2131231362;
			
			public const int moveToRadioButton = 2131231363;
			
			public const int mtrl_child_content_container = 2131231364;
			
			public const int mtrl_internal_children_alpha_tag = 2131231365;
			
			public const int multi_selection_count_text_view = 2131231366;
			
			public const int multiply = 2131231367;
			
			public const int nav_detail = 2131231368;
			
			public const int nav_revoke = 2131231369;
			
			public const int navbar = 2131231370;
			
			public const int navigation_header_container = 2131231371;
			
			public const int never = 2131231372;
			
			public const int newDocImage = 2131231373;
			
			public const int newSearchRadioButton = 2131231374;
			
			public const int new_doc_share_button = 2131231375;
			
			public const int new_doc_signature_layout = 2131231376;
			
			public const int new_doc_viewer_grid_button = 2131231377;
			
			public const int none = 2131231378;
			
			public const int normal = 2131231379;
			
			public const int normalBar = 2131231380;
			
			public const int notification_background = 2131231381;
			
			public const int notification_main_column = 2131231382;
			
			public const int notification_main_column_container = 2131231383;
			
			public const int numberAndTextView = 2131231384;
			
			public const int off = 2131231385;
			
			public const int offline_entrycell_root = 2131231386;
			
			public const int offlineform_menu_task_count_textview = 2131231387;
			
			public const int offlineform_notificationbutton = 2131231388;
			
			public const int offlineform_notificationbutton_layout = 2131231389;
			
			public const int offlineformcell_overflow = 2131231390;
			
			public const int offlineformgrouplistview = 2131231391;
			
			public const int ok_button = 2131231392;
			
			public const int omnibox_title_section = 2131231393;
			
			public const int omnibox_url_section = 2131231394;
			
			public const int on = 2131231395;
			
			public const int opacity_seekbar = 2131231396;
			
			public const int openmaplink = 2131231397;
			
			public const int orText = 2131231398;
			
			public const int outline = 2131231399;
			
			public const int overlay = 2131231400;
			
			public const int overwriteRadioButton = 2131231401;
			
			public const int panel_separator = 2131231402;
			
			public const int parallax = 2131231403;
			
			public const int parentPanel = 2131231404;
			
			public const int parent_matrix = 2131231405;
			
			public const int passcodeWrapper = 2131231406;
			
			public const int passcode_header = 2131231407;
			
			public const int passcode_logo_indicator = 2131231408;
			
			public const int passcodetoggle = 2131231409;
			
			public const int passwordField = 2131231410;
			
			public const int passwordLabel = 2131231411;
			
			public const int passwordLayoutView = 2131231412;
			
			public const int passwordedittext = 2131231413;
			
			public const int pb = 2131231414;
			
			public const int pdf_button_group = 2131231415;
			
			public const int pdf_edit_btn = 2131231416;
			
			public const int pdf_pager = 2131231417;
			
			public const int pdf_save_btn = 2131231418;
			
			public const int pdf_view = 2131231419;
			
			public const int photo_list_cell_imageview = 2131231420;
			
			public const int photo_list_header_view_checkbox = 2131231421;
			
			public const int photo_list_header_view_textview = 2131231422;
			
			public const int photo_list_photorecyclerview = 2131231423;
			
			public const int photo_preview_checkbox = 2131231424;
			
			public const int photolist_backbutton = 2131231425;
			
			public const int photolist_confirm_layout = 2131231426;
			
			public const int photolist_navbar = 2131231427;
			
			public const int photopreview_bottombar = 2131231428;
			
			public const int photopreview_confirm_layout = 2131231429;
			
			public const int photopreview_navbar = 2131231430;
			
			public const int photopreview_viewpager = 2131231431;
			
			public const int pic_count = 2131231432;
			
			public const int picker = 2131231433;
			
			public const int picture_preview_layout = 2131231434;
			
			public const int pin = 2131231435;
			
			public const int place_autocomplete_clear_button = 2131231436;
			
			public const int place_autocomplete_powered_by_google = 2131231437;
			
			public const int place_autocomplete_prediction_primary_text = 2131231438;
			
			public const int place_autocomplete_prediction_secondary_text = 2131231439;
			
			public const int place_autocomplete_progress = 2131231440;
			
			public const int place_autocomplete_search_button = 2131231441;
			
			public const int place_autocomplete_search_input = 2131231442;
			
			public const int place_autocomplete_separator = 2131231443;
			
			public const int places_autocomplete_action_bar = 2131231444;
			
			public const int places_autocomplete_back_button = 2131231445;
			
			public const int places_autocomplete_clear_button = 2131231446;
			
			public const int places_autocomplete_edit_text = 2131231447;
			
			public const int places_autocomplete_error = 2131231448;
			
			public const int places_autocomplete_error_message = 2131231449;
			
			public const int places_autocomplete_error_progress = 2131231450;
			
			public const int places_autocomplete_list = 2131231451;
			
			public const int places_autocomplete_overlay_content = 2131231452;
			
			public const int places_autocomplete_overlay_root = 2131231453;
			
			public const int places_autocomplete_powered_by_google = 2131231454;
			
			public const int places_autocomplete_prediction_primary_text = 2131231455;
			
			public const int places_autocomplete_prediction_secondary_text = 2131231456;
			
			public const int places_autocomplete_progress = 2131231457;
			
			public const int places_autocomplete_search_button = 2131231458;
			
			public const int places_autocomplete_search_input = 2131231459;
			
			public const int places_autocomplete_separator = 2131231460;
			
			public const int places_autocomplete_try_again = 2131231461;
			
			public const int plain = 2131231462;
			
			public const int pooling_container_listener_holder_tag = 2131231463;
			
			public const int popup_ok_button = 2131231464;
			
			public const int previewContainer = 2131231465;
			
			public const int previewListView = 2131231466;
			
			public const int preview_message = 2131231467;
			
			public const int preview_message_ll = 2131231468;
			
			public const int print = 2131231469;
			
			public const int print_icon = 2131231470;
			
			public const int progress = 2131231471;
			
			public const int progressBar = 2131231472;
			
			public const int progressBar1 = 2131231473;
			
			public const int progress_circular = 2131231474;
			
			public const int progress_horizontal = 2131231475;
			
			public const int project_dropdown = 2131231476;
			
			public const int project_filter_text_view = 2131231477;
			
			public const int propertylist = 2131231478;
			
			public const int purge_button = 2131231479;
			
			public const int quad_hint_view = 2131231480;
			
			public const int rad_copy = 2131231481;
			
			public const int rad_group = 2131231482;
			
			public const int rad_highlight = 2131231483;
			
			public const int rad_squiggly = 2131231484;
			
			public const int rad_strikeout = 2131231485;
			
			public const int rad_underline = 2131231486;
			
			public const int radio = 2131231487;
			
			public const int radioGroup = 2131231488;
			
			public const int recent_search_title = 2131231489;
			
			public const int recentsearchlistingview = 2131231490;
			
			public const int recycle_bin_listing_title = 2131231491;
			
			public const int recycler_view = 2131231492;
			
			public const int redaction_button = 2131231493;
			
			public const int redbutton = 2131231494;
			
			public const int relativeLayout1 = 2131231495;
			
			public const int relativeLayout2 = 2131231496;
			
			public const int repoPicker = 2131231497;
			
			public const int report_drawn = 2131231498;
			
			public const int resetgeolocationbutton = 2131231499;
			
			public const int rfc822 = 2131231500;
			
			public const int right = 2131231501;
			
			public const int rightButton = 2131231502;
			
			public const int rightButtonDescription = 2131231503;
			
			public const int rightButtonGroup = 2131231504;
			
			public const int rightGroup = 2131231505;
			
			public const int rightLayout = 2131231506;
			
			public const int right_bar_layout = 2131231507;
			
			public const int right_button_group = 2131231508;
			
			public const int right_icon = 2131231509;
			
			public const int right_side = 2131231510;
			
			public const int rightbutton = 2131231511;
			
			public const int rightbuttons = 2131231512;
			
			public const int rootLayout = 2131231513;
			
			public const int satellite = 2131231514;
			
			public const int save = 2131231515;
			
			public const int save_icon = 2131231516;
			
			public const int save_non_transition_alpha = 2131231517;
			
			public const int save_overlay_view = 2131231518;
			
			public const int savebutton = 2131231519;
			
			public const int saved_search_link = 2131231520;
			
			public const int saved_search_title = 2131231521;
			
			public const int savedsearchlist = 2131231522;
			
			public const int savedsearchlistingview = 2131231523;
			
			public const int savetoexternaltogglebutton = 2131231524;
			
			public const int savetogallerytogglebutton = 2131231525;
			
			public const int scan_button = 2131231526;
			
			public const int screen = 2131231527;
			
			public const int scroll = 2131231528;
			
			public const int scrollIndicatorDown = 2131231529;
			
			public const int scrollIndicatorUp = 2131231530;
			
			public const int scrollView = 2131231531;
			
			public const int scrollable = 2131231532;
			
			public const int scroller = 2131231533;
			
			public const int scrollview = 2131231534;
			
			public const int scrollviewwrapper = 2131231535;
			
			public const int search_badge = 2131231537;
			
			public const int search_bar = 2131231538;
			
			public const int search_button = 2131231539;
			
			public const int search_close_btn = 2131231540;
			
			public const int search_edit_frame = 2131231541;
			
			public const int search_go_btn = 2131231542;
			
			public const int search_mag_icon = 2131231543;
			
			public const int search_option_link = 2131231544;
			
			public const int search_option_title = 2131231545;
			
			public const int search_plate = 2131231546;
			
			public const int search_src_text = 2131231547;
			
			public const int search_voice_btn = 2131231548;
			
			public const int searchBox = 2131231536;
			
			public const int searchbox = 2131231549;
			
			public const int searchdescriptionbox = 2131231550;
			
			public const int searchlistingoptionview = 2131231551;
			
			public const int searchlistingrootview = 2131231552;
			
			public const int searchlistview = 2131231553;
			
			public const int searchresulttextview = 2131231554;
			
			public const int seek_alpha = 2131231555;
			
			public const int seek_clr_b = 2131231556;
			
			public const int seek_clr_g = 2131231557;
			
			public const int seek_clr_r = 2131231558;
			
			public const int seek_page = 2131231559;
			
			public const int seekbar = 2131231560;
			
			public const int seekbar_value = 2131231561;
			
			public const int segmentenabletogglebutton = 2131231562;
			
			public const int select_dialog_listview = 2131231564;
			
			public const int select_font_button = 2131231565;
			
			public const int selectCertificateButton = 2131231563;
			
			public const int selected = 2131231566;
			
			public const int selectedUsersView = 2131231567;
			
			public const int selected_view = 2131231568;
			
			public const int serverEditText = 2131231569;
			
			public const int setPasswordLabel = 2131231570;
			
			public const int setPasswordSwitch = 2131231571;
			
			public const int setting_menu_layout = 2131231572;
			
			public const int setting_menu_task_count_textview = 2131231573;
			
			public const int setting_notificationbutton = 2131231574;
			
			public const int setting_notificationbutton_layout = 2131231575;
			
			public const int share = 2131231576;
			
			public const int share_button = 2131231577;
			
			public const int share_icon = 2131231578;
			
			public const int shared_dateshared_textview = 2131231579;
			
			public const int shared_recipient_textview = 2131231580;
			
			public const int sharedcell_overflow = 2131231581;
			
			public const int shortcut = 2131231582;
			
			public const int showCustom = 2131231583;
			
			public const int showHome = 2131231584;
			
			public const int showTitle = 2131231585;
			
			public const int show_bookmarks = 2131231586;
			
			public const int show_bookmarks_icon = 2131231587;
			
			public const int show_local_listing_layout = 2131231588;
			
			public const int show_offline_listing_layout = 2131231589;
			
			public const int sign_pad = 2131231590;
			
			public const int signatureView = 2131231591;
			
			public const int signatureslist = 2131231592;
			
			public const int signatureslistwrapper = 2131231593;
			
			public const int signcell = 2131231594;
			
			public const int signingIntoRepoString = 2131231595;
			
			public const int signingIntoString = 2131231596;
			
			public const int signtextvalue = 2131231597;
			
			public const int signtouchoverlay = 2131231598;
			
			public const int slidingmenulayout = 2131231599;
			
			public const int slidingmenumain = 2131231600;
			
			public const int smallLabel = 2131231601;
			
			public const int snackbar_action = 2131231602;
			
			public const int snackbar_text = 2131231603;
			
			public const int snap = 2131231604;
			
			public const int snapMargins = 2131231605;
			
			public const int sortButton = 2131231606;
			
			public const int sortOptionText = 2131231607;
			
			public const int spacer = 2131231608;
			
			public const int special_effects_controller_view_tag = 2131231609;
			
			public const int spinner = 2131231610;
			
			public const int split_action_bar = 2131231611;
			
			public const int src_atop = 2131231612;
			
			public const int src_in = 2131231613;
			
			public const int src_over = 2131231614;
			
			public const int stamp_button = 2131231615;
			
			public const int standard = 2131231616;
			
			public const int starred_menu_task_count_textview = 2131231617;
			
			public const int starred_notificationbutton = 2131231618;
			
			public const int starred_notificationbutton_layout = 2131231619;
			
			public const int start = 2131231620;
			
			public const int startbpexpandable = 2131231621;
			
			public const int statusIcon = 2131231622;
			
			public const int statusView = 2131231623;
			
			public const int status_bar_latest_event_content = 2131231624;
			
			public const int statusimage = 2131231625;
			
			public const int stickyNoteHistory_button = 2131231626;
			
			public const int stickynote_button = 2131231627;
			
			public const int streamsearchtogglebutton = 2131231628;
			
			public const int stretch = 2131231629;
			
			public const int strut = 2131231630;
			
			public const int subjectField = 2131231631;
			
			public const int subjectLabel = 2131231632;
			
			public const int submenuarrow = 2131231633;
			
			public const int submit_area = 2131231634;
			
			public const int switchWidget = 2131231635;
			
			public const int switch_button = 2131231636;
			
			public const int synctogglebutton = 2131231637;
			
			public const int tabMode = 2131231638;
			
			public const int tag_accessibility_actions = 2131231639;
			
			public const int tag_accessibility_clickable_spans = 2131231640;
			
			public const int tag_accessibility_heading = 2131231641;
			
			public const int tag_accessibility_pane_title = 2131231642;
			
			public const int tag_on_apply_window_listener = 2131231643;
			
			public const int tag_on_receive_content_listener = 2131231644;
			
			public const int tag_on_receive_content_mime_types = 2131231645;
			
			public const int tag_screen_reader_focusable = 2131231646;
			
			public const int tag_state_description = 2131231647;
			
			public const int tag_transition_group = 2131231648;
			
			public const int tag_unhandled_key_event_manager = 2131231649;
			
			public const int tag_unhandled_key_listeners = 2131231650;
			
			public const int tag_window_insets_animation_callback = 2131231651;
			
			public const int tagimage = 2131231652;
			
			public const int tagscell = 2131231653;
			
			public const int tagstextvalue = 2131231654;
			
			public const int tagstouchoverlay = 2131231655;
			
			public const int take_picture_button = 2131231656;
			
			public const int taskCount = 2131231657;
			
			public const int task_title = 2131231658;
			
			public const int team_addbutton = 2131231659;
			
			public const int teamicon = 2131231660;
			
			public const int template_dialog_listview = 2131231661;
			
			public const int template_search_link = 2131231662;
			
			public const int template_text = 2131231663;
			
			public const int terrain = 2131231664;
			
			public const int text = 2131231665;
			
			public const int text1 = 2131231666;
			
			public const int text2 = 2131231667;
			
			public const int textAutoComplete = 2131231668;
			
			public const int textLinkContainerEmbedded = 2131231669;
			
			public const int textSpacerNoButtons = 2131231670;
			
			public const int textSpacerNoTitle = 2131231671;
			
			public const int textStart = 2131231672;
			
			public const int text_input_password_toggle = 2131231673;
			
			public const int text_view = 2131231674;
			
			public const int textinput_counter = 2131231675;
			
			public const int textinput_error = 2131231676;
			
			public const int textinput_helper_text = 2131231677;
			
			public const int theWebView = 2131231678;
			
			public const int thewebview = 2131231679;
			
			public const int thing_proto = 2131231680;
			
			public const int thumb_view = 2131231681;
			
			public const int thumbnail = 2131231682;
			
			public const int thumbnailGridView = 2131231683;
			
			public const int thumbnail_image_view = 2131231684;
			
			public const int thumbnail_text_view = 2131231685;
			
			public const int time = 2131231686;
			
			public const int timeToTextView = 2131231687;
			
			public const int title = 2131231688;
			
			public const int titleDividerNoCustom = 2131231689;
			
			public const int titleTextView = 2131231690;
			
			public const int title_template = 2131231691;
			
			public const int title_textview = 2131231692;
			
			public const int toField = 2131231693;
			
			public const int toLabel = 2131231694;
			
			public const int toast_layout_root = 2131231695;
			
			public const int tog_enable = 2131231696;
			
			public const int toggleImage = 2131231697;
			
			public const int togglebutton = 2131231698;
			
			public const int toolbar = 2131231699;
			
			public const int top = 2131231700;
			
			public const int topPanel = 2131231701;
			
			public const int top_button_bar = 2131231702;
			
			public const int top_toolbar = 2131231703;
			
			public const int topbar = 2131231704;
			
			public const int topnav = 2131231705;
			
			public const int toptoolbarwrapper = 2131231706;
			
			public const int toptoolbarwrapper1 = 2131231707;
			
			public const int toptoolbarwrapper2 = 2131231708;
			
			public const int toptoolbarwrapper4 = 2131231709;
			
			public const int touch_outside = 2131231710;
			
			public const int track_changes = 2131231711;
			
			public const int trackingtogglebutton = 2131231712;
			
			public const int tracks = 2131231713;
			
			public const int transition_current_scene = 2131231714;
			
			public const int transition_layout_save = 2131231715;
			
			public const int transition_position = 2131231716;
			
			public const int transition_scene_layoutid_cache = 2131231717;
			
			public const int transition_transform = 2131231718;
			
			public const int tv_title = 2131231719;
			
			public const int txt_alpha = 2131231720;
			
			public const int txt_alpha_val = 2131231721;
			
			public const int txt_cert = 2131231722;
			
			public const int txt_clr_b = 2131231723;
			
			public const int txt_clr_g = 2131231724;
			
			public const int txt_clr_r = 2131231725;
			
			public const int txt_contact = 2131231726;
			
			public const int txt_content = 2131231727;
			
			public const int txt_enable = 2131231728;
			
			public const int txt_fcolor = 2131231729;
			
			public const int txt_filter = 2131231730;
			
			public const int txt_find = 2131231731;
			
			public const int txt_ftype = 2131231732;
			
			public const int txt_head = 2131231733;
			
			public const int txt_hwriting = 2131231734;
			
			public const int txt_icon = 2131231735;
			
			public const int txt_info = 2131231736;
			
			public const int txt_issue = 2131231737;
			
			public const int txt_lhead1 = 2131231738;
			
			public const int txt_lhead2 = 2131231739;
			
			public const int txt_location = 2131231740;
			
			public const int txt_lstyle = 2131231741;
			
			public const int txt_lwidth = 2131231742;
			
			public const int txt_mod = 2131231743;
			
			public const int txt_name = 2131231744;
			
			public const int txt_no_files = 2131231745;
			
			public const int txt_no_recent = 2131231746;
			
			public const int txt_password = 2131231747;
			
			public const int txt_path = 2131231748;
			
			public const int txt_pswd = 2131231749;
			
			public const int txt_reason = 2131231750;
			
			public const int txt_subj = 2131231751;
			
			public const int txt_subject = 2131231752;
			
			public const int txt_verify = 2131231753;
			
			public const int txt_version = 2131231754;
			
			public const int @unchecked = 2131231755;
			
			public const int uniform = 2131231756;
			
			public const int unlabeled = 2131231757;
			
			public const int up = 2131231758;
			
			public const int uploadAppLogButton = 2131231759;
			
			public const int upload_menu_layout = 2131231760;
			
			public const int upload_menu_task_count_textview = 2131231761;
			
			public const int uploadusewifitogglebutton = 2131231762;
			
			public const int url = 2131231763;
			
			public const int useLogo = 2131231764;
			
			public const int usericon = 2131231765;
			
			public const int usernameEditText = 2131231766;
			
			public const int usernameLabel = 2131231767;
			
			public const int usertext = 2131231768;
			
			public const int verifyedittext = 2131231769;
			
			public const int versionHint = 2131231770;
			
			public const int versionIconImage = 2131231771;
			
			public const int versionlist = 2131231772;
			
			public const int versiontouchoverlay = 2131231773;
			
			public const int viewEndDate = 2131231774;
			
			public const int viewLayout = 2131231775;
			
			public const int viewProcessStatus = 2131231776;
			
			public const int view_00 = 2131231777;
			
			public const int view_01 = 2131231778;
			
			public const int view_02 = 2131231779;
			
			public const int view_03 = 2131231780;
			
			public const int view_04 = 2131231781;
			
			public const int view_05 = 2131231782;
			
			public const int view_06 = 2131231783;
			
			public const int view_07 = 2131231784;
			
			public const int view_08 = 2131231785;
			
			public const int view_09 = 2131231786;
			
			public const int view_10 = 2131231787;
			
			public const int view_11 = 2131231788;
			
			public const int view_12 = 2131231789;
			
			public const int view_13 = 2131231790;
			
			public const int view_14 = 2131231791;
			
			public const int view_15 = 2131231792;
			
			public const int view_dual = 2131231793;
			
			public const int view_dual_icon = 2131231794;
			
			public const int view_horz = 2131231795;
			
			public const int view_horz_icon = 2131231796;
			
			public const int view_offset_helper = 2131231797;
			
			public const int view_single = 2131231798;
			
			public const int view_single_icon = 2131231799;
			
			public const int view_tree_lifecycle_owner = 2131231800;
			
			public const int view_tree_on_back_pressed_dispatcher_owner = 2131231801;
			
			public const int view_tree_saved_state_registry_owner = 2131231802;
			
			public const int view_tree_view_model_store_owner = 2131231803;
			
			public const int view_vert = 2131231804;
			
			public const int view_vert_icon = 2131231805;
			
			public const int visible = 2131231806;
			
			public const int visible_removing_fragment_view_tag = 2131231807;
			
			public const int volume_view = 2131231808;
			
			public const int vw_files = 2131231809;
			
			public const int vw_grid = 2131231810;
			
			public const int vw_ldash11 = 2131231811;
			
			public const int vw_ldash16242 = 2131231812;
			
			public const int vw_ldash22 = 2131231813;
			
			public const int vw_ldash4222 = 2131231814;
			
			public const int vw_ldash44 = 2131231815;
			
			public const int vw_lhead0 = 2131231816;
			
			public const int vw_lhead1 = 2131231817;
			
			public const int vw_lhead2 = 2131231818;
			
			public const int vw_lhead3 = 2131231819;
			
			public const int vw_lhead4 = 2131231820;
			
			public const int vw_lhead5 = 2131231821;
			
			public const int vw_lhead6 = 2131231822;
			
			public const int vw_lhead7 = 2131231823;
			
			public const int vw_lhead8 = 2131231824;
			
			public const int vw_lhead9 = 2131231825;
			
			public const int vw_lsolid = 2131231826;
			
			public const int vw_menu_back = 2131231827;
			
			public const int vw_pages = 2131231828;
			
			public const int vw_recent = 2131231829;
			
			public const int webView = 2131231830;
			
			public const int webViewContainer = 2131231831;
			
			public const int webview = 2131231832;
			
			public const int wide = 2131231833;
			
			public const int width_seekbar = 2131231834;
			
			public const int withText = 2131231835;
			
			public const int wrap_content = 2131231836;
			
			public const int ALT = 2131230720;
			
			public const int AddCustomProperty = 2131230721;
			
			public const int CTRL = 2131230724;
			
			public const int Cancel = 2131230725;
			
			public const int CheckBox = 2131230726;
			
			public const int CheckBoxRemember = 2131230727;
			
			public const int CheckBoxRememberMe = 2131230728;
			
			public const int CheckBoxRememberMe1 = 2131230729;
			
			public const int CheckBoxRememberText = 2131230730;
			
			public const int CheckBoxText = 2131230731;
			
			public const int CreateLink = 2131230732;
			
			public const int DecrementButton = 2131230733;
			
			public const int DeleteButton = 2131230734;
			
			public const int DummyFragmentContainer = 2131230735;
			
			public const int FUNCTION = 2131230736;
			
			public const int Field = 2131230737;
			
			public const int Fileupload = 2131230738;
			
			public const int FolderGroupListView = 2131230739;
			
			public const int FolderPageListView = 2131230740;
			
			public const int HintMessage1 = 2131230741;
			
			public const int HintMessage2 = 2131230742;
			
			public const int IncrementButton = 2131230743;
			
			public const int LibraryListView = 2131230744;
			
			public const int ListView = 2131230745;
			
			public const int LocationDescription = 2131230746;
			
			public const int Login = 2131230747;
			
			public const int LoginDialog_PasswordText = 2131230748;
			
			public const int LoginDialog_UsernameText = 2131230749;
			
			public const int LoginProgressBar = 2131230750;
			
			public const int META = 2131230751;
			
			public const int MainActivity = 2131230752;
			
			public const int MainTemplateView = 2131230753;
			
			public const int Message = 2131230754;
			
			public const int MetaDataFieldView = 2131230755;
			
			public const int MvvmCrossTagId = 2131230756;
			
			public const int MvxBindingTagUnique = 2131230757;
			
			public const int NavBar = 2131230758;
			
			public const int Password = 2131230759;
			
			public const int PropertyKeyEditText = 2131230760;
			
			public const int PropertyList = 2131230761;
			
			public const int PropertyValueEditText = 2131230762;
			
			public const int Propertykey = 2131230763;
			
			public const int RadioGroup = 2131230764;
			
			public const int RelationTitle = 2131230765;
			
			public const int RelativeNav = 2131230766;
			
			public const int SHIFT = 2131230767;
			
			public const int SYM = 2131230768;
			
			public const int ScrollView = 2131230769;
			
			public const int SecureShareDetailsListView = 2131230770;
			
			public const int SecureShareDocumentListView = 2131230771;
			
			public const int TemplateName = 2131230772;
			
			public const int TextView = 2131230773;
			
			public const int TextboxDialog_EditText = 2131230774;
			
			public const int TextboxDialog_EditText1 = 2131230775;
			
			public const int TextboxDialog_EditText2 = 2131230776;
			
			public const int TextboxDialog_Message = 2131230777;
			
			public const int TitleTextView = 2131230778;
			
			public const int Upload = 2131230779;
			
			public const int Username = 2131230780;
		}
	}
}
#pragma warning restore 1591
