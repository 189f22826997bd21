#pragma warning disable 1591

namespace Obnevio.Mobile.Droid {
  // Resource ids that the code names and no other Resource piece holds: ids already there keep
  // their values, new ones take unused values in their type's range.
  public partial class Resource {

    public partial class Anim {

      // aapt resource value: 0x7f010000
      public const int no_change = 2130771968;

      // aapt resource value: 0x7f010001
      public const int slide_in_bottom = 2130771969;

      // aapt resource value: 0x7f010002
      public const int slide_in_bottom_full = 2130771970;

      // aapt resource value: 0x7f010003
      public const int slide_out_bottom = 2130771971;

      // aapt resource value: 0x7f010004
      public const int slide_out_bottom_full = 2130771972;
    }

    public partial class Animation {

      // aapt resource value: 0x7f020000
      public const int AppearTransitionFragment = 2130837504;

      // aapt resource value: 0x7f020001
      public const int DisappearTransitionFragment = 2130837505;

      // aapt resource value: 0x7f020002
      public const int SpringyAnimation = 2130837506;

      // aapt resource value: 0x7f020003
      public const int ZTransition = 2130837507;

      // aapt resource value: 0x7f020004
      public const int abc_fade_in = 2130837508;

      // aapt resource value: 0x7f020005
      public const int abc_fade_out = 2130837509;

      // aapt resource value: 0x7f020006
      public const int abc_popup_enter = 2130837510;

      // aapt resource value: 0x7f020007
      public const int activity_right_left_back_out = 2130837511;

      // aapt resource value: 0x7f020008
      public const int activity_right_left_next_in = 2130837512;

      // aapt resource value: 0x7f020009
      public const int activity_right_left_next_out = 2130837513;

      // aapt resource value: 0x7f02000a
      public const int anim_slide_down_in = 2130837514;

      // aapt resource value: 0x7f02000b
      public const int anim_slide_down_out = 2130837515;

      // aapt resource value: 0x7f02000c
      public const int anim_slide_up_in = 2130837516;

      // aapt resource value: 0x7f02000d
      public const int anim_slide_up_out = 2130837517;

      // aapt resource value: 0x7f02000e
      public const int camera_fade_out_anim = 2130837518;

      // aapt resource value: 0x7f02000f
      public const int dialog_animation = 2130837519;

      // aapt resource value: 0x7f020010
      public const int fade_in = 2130837520;

      // aapt resource value: 0x7f020011
      public const int fade_in_fast = 2130837521;

      // aapt resource value: 0x7f020012
      public const int fade_out = 2130837522;

      // aapt resource value: 0x7f020013
      public const int fade_out_fast = 2130837523;

      // aapt resource value: 0x7f020014
      public const int left_to_right = 2130837524;

      // aapt resource value: 0x7f020015
      public const int menu_hide = 2130837525;

      // aapt resource value: 0x7f020016
      public const int menu_popup_in = 2130837526;

      // aapt resource value: 0x7f020017
      public const int menu_popup_out = 2130837527;

      // aapt resource value: 0x7f020018
      public const int menu_show = 2130837528;

      // aapt resource value: 0x7f020019
      public const int right_to_left = 2130837529;

      // aapt resource value: 0x7f02001a
      public const int side_hold = 2130837530;

      // aapt resource value: 0x7f02001b
      public const int slide_down = 2130837531;

      // aapt resource value: 0x7f02001c
      public const int slide_from_left_anim = 2130837532;

      // aapt resource value: 0x7f02001d
      public const int slide_from_right_anim = 2130837533;

      // aapt resource value: 0x7f02001e
      public const int slide_in_right = 2130837534;

      // aapt resource value: 0x7f02001f
      public const int slide_in_top = 2130837535;

      // aapt resource value: 0x7f020020
      public const int slide_in_update = 2130837536;

      // aapt resource value: 0x7f020021
      public const int slide_out_bottom = 2130837537;

      // aapt resource value: 0x7f020022
      public const int slide_out_left = 2130837538;

      // aapt resource value: 0x7f020023
      public const int slide_out_top = 2130837539;

      // aapt resource value: 0x7f020024
      public const int slide_to_left_anim = 2130837540;

      // aapt resource value: 0x7f020025
      public const int slide_to_right_anim = 2130837541;

      // aapt resource value: 0x7f020026
      public const int slide_up = 2130837542;
    }

    public partial class Color {

      // aapt resource value: 0x7f050000
      public const int EntryBg = 2131034112;

      // aapt resource value: 0x7f050001
      public const int EntryBg_Active = 2131034113;

      // aapt resource value: 0x7f050002
      public const int Green = 2131034114;

      // aapt resource value: 0x7f050003
      public const int ObnevioOrange = 2131034115;

      // aapt resource value: 0x7f050004
      public const int Obnevio_Core_Light_Blue = 2131034116;

      // aapt resource value: 0x7f050005
      public const int Red = 2131034117;

      // aapt resource value: 0x7f050006
      public const int Row = 2131034118;

      // aapt resource value: 0x7f050007
      public const int RowSelect = 2131034119;

      // aapt resource value: 0x7f050008
      public const int SL_normal = 2131034120;

      // aapt resource value: 0x7f050009
      public const int SL_selected = 2131034121;

      // aapt resource value: 0x7f05000a
      public const int White = 2131034122;

      // aapt resource value: 0x7f05000b
      public const int albumListTopBarPrimaryDarkColor = 2131034123;

      // aapt resource value: 0x7f05000c
      public const int applicationColor_DarkGray = 2131034124;

      // aapt resource value: 0x7f05000d
      public const int applicationColor_Gray6 = 2131034125;

      // aapt resource value: 0x7f05000e
      public const int applicationColor_Gray7 = 2131034126;

      // aapt resource value: 0x7f05000f
      public const int applicationColor_white = 2131034127;

      // aapt resource value: 0x7f050010
      public const int appthemecolor_light = 2131034128;

      // aapt resource value: 0x7f050011
      public const int appthemecolor_main = 2131034129;

      // aapt resource value: 0x7f050012
      public const int border_focused = 2131034130;

      // aapt resource value: 0x7f050013
      public const int colorLight = 2131034131;

      // aapt resource value: 0x7f050014
      public const int colorMediumLight = 2131034132;

      // aapt resource value: 0x7f050015
      public const int colorPrimary = 2131034133;

      // aapt resource value: 0x7f050016
      public const int critical_star_pink = 2131034134;

      // aapt resource value: 0x7f050017
      public const int drawer_item_select = 2131034135;

      // aapt resource value: 0x7f050018
      public const int foreground_blue = 2131034136;

      // aapt resource value: 0x7f050019
      public const int foreground_grey = 2131034137;

      // aapt resource value: 0x7f05001a
      public const int foreground_red = 2131034138;

      // aapt resource value: 0x7f05001b
      public const int grey_light = 2131034139;

      // aapt resource value: 0x7f05001c
      public const int grid_list_bg_checked = 2131034140;

      // aapt resource value: 0x7f05001d
      public const int grid_list_bg_default = 2131034141;

      // aapt resource value: 0x7f05001e
      public const int highlight = 2131034142;

      // aapt resource value: 0x7f05001f
      public const int indicator_purple = 2131034143;

      // aapt resource value: 0x7f050020
      public const int indicator_red = 2131034144;

      // aapt resource value: 0x7f050021
      public const int indicator_yellow = 2131034145;

      // aapt resource value: 0x7f050022
      public const int lf_black = 2131034146;

      // aapt resource value: 0x7f050023
      public const int lf_blue = 2131034147;

      // aapt resource value: 0x7f050024
      public const int lf_red = 2131034148;

      // aapt resource value: 0x7f050025
      public const int light_blue = 2131034149;

      // aapt resource value: 0x7f050026
      public const int list_bg = 2131034150;

      // aapt resource value: 0x7f050027
      public const int list_bg_highlight = 2131034151;

      // aapt resource value: 0x7f050028
      public const int list_grey = 2131034152;

      // aapt resource value: 0x7f050029
      public const int list_row_god_mode = 2131034153;

      // aapt resource value: 0x7f05002a
      public const int list_row_god_mode_highlight = 2131034154;

      // aapt resource value: 0x7f05002b
      public const int listing_background = 2131034155;

      // aapt resource value: 0x7f05002c
      public const int obneVioBlue = 2131034156;

      // aapt resource value: 0x7f05002d
      public const int obnevioLightOrange = 2131034157;

      // aapt resource value: 0x7f05002e
      public const int obnevio_blue = 2131034158;

      // aapt resource value: 0x7f05002f
      public const int obnevio_gray = 2131034159;

      // aapt resource value: 0x7f050030
      public const int obnevio_orange = 2131034160;

      // aapt resource value: 0x7f050031
      public const int primary = 2131034161;

      // aapt resource value: 0x7f050032
      public const int primaryDarkColor = 2131034162;

      // aapt resource value: 0x7f050033
      public const int result_bg = 2131034163;

      // aapt resource value: 0x7f050034
      public const int selected_result_bg = 2131034164;

      // aapt resource value: 0x7f050035
      public const int smc_primary_color = 2131034165;

      // aapt resource value: 0x7f050036
      public const int theme_dark_grey = 2131034166;

      // aapt resource value: 0x7f050037
      public const int theme_white = 2131034167;

      // aapt resource value: 0x7f050038
      public const int transparency_drawable_1 = 2131034168;

      // aapt resource value: 0x7f050039
      public const int transparency_drawable_25 = 2131034169;

      // aapt resource value: 0x7f05003a
      public const int transparency_drawable_5 = 2131034170;

      // aapt resource value: 0x7f05003b
      public const int transparent = 2131034171;

      // aapt resource value: 0x7f05003c
      public const int transparent_white = 2131034172;

      // aapt resource value: 0x7f05003d
      public const int ultra_light_blue = 2131034173;

      // aapt resource value: 0x7f05003e
      public const int white = 2131034174;
    }

    public partial class Drawable {

      // aapt resource value: 0x7f070270
      public const int Action_37_0_4_save_white = 2131165808;

      // aapt resource value: 0x7f070271
      public const int AppBar_018_pencil_white = 2131165809;

      // aapt resource value: 0x7f070272
      public const int AppBar_269_edit_white = 2131165810;

      // aapt resource value: 0x7f070273
      public const int AppBar_279_gear_white = 2131165811;

      // aapt resource value: 0x7f070274
      public const int AppBar_302_more_white = 2131165812;

      // aapt resource value: 0x7f070275
      public const int Check_box_Active = 2131165813;

      // aapt resource value: 0x7f070276
      public const int Checkbox_selector = 2131165814;

      // aapt resource value: 0x7f070277
      public const int ControlCheck = 2131165815;

      // aapt resource value: 0x7f070278
      public const int ControlCheckPressed = 2131165816;

      // aapt resource value: 0x7f070279
      public const int Default_passcode_V2 = 2131165817;

      // aapt resource value: 0x7f07027a
      public const int Icon_41_1_7_info_outline_white = 2131165818;

      // aapt resource value: 0x7f07027b
      public const int LichtensteinCheckbox = 2131165819;

      // aapt resource value: 0x7f07027c
      public const int ListGroupBackground = 2131165820;

      // aapt resource value: 0x7f07027d
      public const int ListGroupSelector = 2131165821;

      // aapt resource value: 0x7f07027e
      public const int ListingItemCheckedCheckboxImage = 2131165822;

      // aapt resource value: 0x7f07027f
      public const int ListingItemUncheckedCheckboxImage = 2131165823;

      // aapt resource value: 0x7f070280
      public const int No_passcode_V2 = 2131165824;

      // aapt resource value: 0x7f070281
      public const int One_passcode_V2 = 2131165825;

      // aapt resource value: 0x7f070282
      public const int Star = 2131165826;

      // aapt resource value: 0x7f070283
      public const int StarEmpty = 2131165827;

      // aapt resource value: 0x7f070284
      public const int StickyBlue = 2131165828;

      // aapt resource value: 0x7f070285
      public const int StickyGreen = 2131165829;

      // aapt resource value: 0x7f070286
      public const int StickyLightBlue = 2131165830;

      // aapt resource value: 0x7f070287
      public const int StickyOrange = 2131165831;

      // aapt resource value: 0x7f070288
      public const int StickyPink = 2131165832;

      // aapt resource value: 0x7f070289
      public const int StickyPurple = 2131165833;

      // aapt resource value: 0x7f07028a
      public const int StickyRed = 2131165834;

      // aapt resource value: 0x7f07028b
      public const int StickySea = 2131165835;

      // aapt resource value: 0x7f07028c
      public const int StickyVerDeepPurple = 2131165836;

      // aapt resource value: 0x7f07028d
      public const int StickyYellow = 2131165837;

      // aapt resource value: 0x7f07028e
      public const int Three_passcode_V2 = 2131165838;

      // aapt resource value: 0x7f07028f
      public const int Two_passcode_V2 = 2131165839;

      // aapt resource value: 0x7f070290
      public const int action_chevron_right = 2131165840;

      // aapt resource value: 0x7f070291
      public const int auto_capture_button = 2131165841;

      // aapt resource value: 0x7f070292
      public const int back_button = 2131165842;

      // aapt resource value: 0x7f070293
      public const int bg_RectShape_LightBlue = 2131165843;

      // aapt resource value: 0x7f070294
      public const int bg_Rectangle_white = 2131165844;

      // aapt resource value: 0x7f070295
      public const int bg_blue_solid_rounded_button = 2131165845;

      // aapt resource value: 0x7f070296
      public const int bg_gray_solid_rounded_button = 2131165846;

      // aapt resource value: 0x7f070297
      public const int bg_text_box = 2131165847;

      // aapt resource value: 0x7f070298
      public const int bindicator_completed = 2131165848;

      // aapt resource value: 0x7f070299
      public const int bindicator_default = 2131165849;

      // aapt resource value: 0x7f07029a
      public const int bindicator_inprogress = 2131165850;

      // aapt resource value: 0x7f07029b
      public const int bindicator_interrupted = 2131165851;

      // aapt resource value: 0x7f07029c
      public const int bindicator_notcompleted = 2131165852;

      // aapt resource value: 0x7f07029d
      public const int bindicator_suspended = 2131165853;

      // aapt resource value: 0x7f07029e
      public const int bm_favorite_off = 2131165854;

      // aapt resource value: 0x7f07029f
      public const int bm_favorite_on = 2131165855;

      // aapt resource value: 0x7f0702a0
      public const int btn_toast_download_selector = 2131165856;

      // aapt resource value: 0x7f0702a1
      public const int btn_toast_error_selector = 2131165857;

      // aapt resource value: 0x7f0702a2
      public const int btn_toast_information_selector = 2131165858;

      // aapt resource value: 0x7f0702a3
      public const int btn_toast_read_selector = 2131165859;

      // aapt resource value: 0x7f0702a4
      public const int btn_toast_unread_selector = 2131165860;

      // aapt resource value: 0x7f0702a5
      public const int btn_toast_upload_selector = 2131165861;

      // aapt resource value: 0x7f0702a6
      public const int btn_toast_warning_selector = 2131165862;

      // aapt resource value: 0x7f0702a7
      public const int check = 2131165863;

      // aapt resource value: 0x7f0702a8
      public const int checkbox = 2131165864;

      // aapt resource value: 0x7f0702a9
      public const int checkbox_checked = 2131165865;

      // aapt resource value: 0x7f0702aa
      public const int checkbox_neutral = 2131165866;

      // aapt resource value: 0x7f0702ab
      public const int checkbox_unchecked = 2131165867;

      // aapt resource value: 0x7f0702ac
      public const int checked_icon = 2131165868;

      // aapt resource value: 0x7f0702ad
      public const int close_button = 2131165869;

      // aapt resource value: 0x7f0702ae
      public const int document_mode_button_selected = 2131165870;

      // aapt resource value: 0x7f0702af
      public const int entry_checkbox = 2131165871;

      // aapt resource value: 0x7f0702b0
      public const int flash_auto_selector = 2131165872;

      // aapt resource value: 0x7f0702b1
      public const int flash_off_selector = 2131165873;

      // aapt resource value: 0x7f0702b2
      public const int flash_on_selector = 2131165874;

      // aapt resource value: 0x7f0702b3
      public const int flipCameraButton = 2131165875;

      // aapt resource value: 0x7f0702b4
      public const int gray_200 = 2131165876;

      // aapt resource value: 0x7f0702b5
      public const int gray_600 = 2131165877;

      // aapt resource value: 0x7f0702b6
      public const int grey_line1 = 2131165878;

      // aapt resource value: 0x7f0702b7
      public const int groupheader_active_border = 2131165879;

      // aapt resource value: 0x7f0702b8
      public const int groupheader_inactive_border = 2131165880;

      // aapt resource value: 0x7f0702b9
      public const int ic_ActivityThumbView_arrow = 2131165881;

      // aapt resource value: 0x7f0702ba
      public const int ic_ActivityThumbView_cross = 2131165882;

      // aapt resource value: 0x7f0702bb
      public const int ic_ActivityThumbView_ellipse = 2131165883;

      // aapt resource value: 0x7f0702bc
      public const int ic_ActivityThumbView_freehand = 2131165884;

      // aapt resource value: 0x7f0702bd
      public const int ic_ActivityThumbView_image = 2131165885;

      // aapt resource value: 0x7f0702be
      public const int ic_ActivityThumbView_line = 2131165886;

      // aapt resource value: 0x7f0702bf
      public const int ic_ActivityThumbView_note = 2131165887;

      // aapt resource value: 0x7f0702c0
      public const int ic_ActivityThumbView_polygon = 2131165888;

      // aapt resource value: 0x7f0702c1
      public const int ic_ActivityThumbView_rectangle = 2131165889;

      // aapt resource value: 0x7f0702c2
      public const int ic_ActivityThumbView_rectangle_oval = 2131165890;

      // aapt resource value: 0x7f0702c3
      public const int ic_ActivityThumbView_rectangle_rounded = 2131165891;

      // aapt resource value: 0x7f0702c4
      public const int ic_ActivityThumbView_redact = 2131165892;

      // aapt resource value: 0x7f0702c5
      public const int ic_ActivityThumbView_stamp = 2131165893;

      // aapt resource value: 0x7f0702c6
      public const int ic_ActivityThumbView_textartifact = 2131165894;

      // aapt resource value: 0x7f0702c7
      public const int ic_action_cancel = 2131165895;

      // aapt resource value: 0x7f0702c8
      public const int ic_active_circle_gray = 2131165896;

      // aapt resource value: 0x7f0702c9
      public const int ic_annotate_stickynote = 2131165897;

      // aapt resource value: 0x7f0702ca
      public const int ic_annotation_alert = 2131165898;

      // aapt resource value: 0x7f0702cb
      public const int ic_arrow_backward_gray_tint_16dp = 2131165899;

      // aapt resource value: 0x7f0702cc
      public const int ic_arrow_forward_gray_tint_10dp = 2131165900;

      // aapt resource value: 0x7f0702cd
      public const int ic_arrow_forward_gray_tint_16dp = 2131165901;

      // aapt resource value: 0x7f0702ce
      public const int ic_cameraPreview_preview_selected_bg = 2131165902;

      // aapt resource value: 0x7f0702cf
      public const int ic_cameraPreview_preview_unselect_bg = 2131165903;

      // aapt resource value: 0x7f0702d0
      public const int ic_checked_box_gray = 2131165904;

      // aapt resource value: 0x7f0702d1
      public const int ic_document_sign = 2131165905;

      // aapt resource value: 0x7f0702d2
      public const int ic_done = 2131165906;

      // aapt resource value: 0x7f0702d3
      public const int ic_layers_24dp = 2131165907;

      // aapt resource value: 0x7f0702d4
      public const int ic_location_24dp = 2131165908;

      // aapt resource value: 0x7f0702d5
      public const int ic_map_flym_40dp = 2131165909;

      // aapt resource value: 0x7f0702d6
      public const int ic_paused_black_20dp = 2131165910;

      // aapt resource value: 0x7f0702d7
      public const int ic_paused_gray_20dp = 2131165911;

      // aapt resource value: 0x7f0702d8
      public const int ic_selection_box_break = 2131165912;

      // aapt resource value: 0x7f0702d9
      public const int ic_selection_box_break_highlight = 2131165913;

      // aapt resource value: 0x7f0702da
      public const int ic_stamp = 2131165914;

      // aapt resource value: 0x7f0702db
      public const int ic_unchecked_box_gray = 2131165915;

      // aapt resource value: 0x7f0702dc
      public const int light = 2131165916;

      // aapt resource value: 0x7f0702dd
      public const int light_obnevio_blue = 2131165917;

      // aapt resource value: 0x7f0702de
      public const int list_border_bottom = 2131165918;

      // aapt resource value: 0x7f0702df
      public const int list_border_top_bottom = 2131165919;

      // aapt resource value: 0x7f0702e0
      public const int list_group_collapsed_background = 2131165920;

      // aapt resource value: 0x7f0702e1
      public const int list_group_expanded_background = 2131165921;

      // aapt resource value: 0x7f0702e2
      public const int listing_checkbox_selector = 2131165922;

      // aapt resource value: 0x7f0702e3
      public const int listing_header_collapsed_layout = 2131165923;

      // aapt resource value: 0x7f0702e4
      public const int listing_header_expanded_layout = 2131165924;

      // aapt resource value: 0x7f0702e5
      public const int listing_navigate_forward_single = 2131165925;

      // aapt resource value: 0x7f0702e6
      public const int lock_fully = 2131165926;

      // aapt resource value: 0x7f0702e7
      public const int lock_half = 2131165927;

      // aapt resource value: 0x7f0702e8
      public const int lock_none = 2131165928;

      // aapt resource value: 0x7f0702e9
      public const int manual_capture_button = 2131165929;

      // aapt resource value: 0x7f0702ea
      public const int map_pin = 2131165930;

      // aapt resource value: 0x7f0702eb
      public const int map_pin_selected = 2131165931;

      // aapt resource value: 0x7f0702ec
      public const int menu_checked = 2131165932;

      // aapt resource value: 0x7f0702ed
      public const int mobileFilter = 2131165933;

      // aapt resource value: 0x7f0702ee
      public const int pause = 2131165934;

      // aapt resource value: 0x7f0702ef
      public const int photo_mode_button_selected = 2131165935;

      // aapt resource value: 0x7f0702f0
      public const int shared = 2131165936;

      // aapt resource value: 0x7f0702f1
      public const int small_icon = 2131165937;

      // aapt resource value: 0x7f0702f2
      public const int splashIcon = 2131165938;

      // aapt resource value: 0x7f0702f3
      public const int star_overlay_selected = 2131165939;

      // aapt resource value: 0x7f0702f4
      public const int star_overlay_unselected = 2131165940;

      // aapt resource value: 0x7f0702f5
      public const int superdark = 2131165941;

      // aapt resource value: 0x7f0702f6
      public const int uploadstatus_complete = 2131165942;
    }

    public partial class Id {

      // aapt resource value: 0x7f08045d
      public const int BindableEdocView = 2131231837;

      // aapt resource value: 0x7f08045e
      public const int BindableEdocView_NewDocumentView = 2131231838;

      // aapt resource value: 0x7f08045f
      public const int BindableViewPager_NewDocumentView = 2131231839;

      // aapt resource value: 0x7f080460
      public const int ButtonTap = 2131231840;

      // aapt resource value: 0x7f080461
      public const int Button_EntityListItemCheck = 2131231841;

      // aapt resource value: 0x7f080462
      public const int Button_EntityListItemMenu = 2131231842;

      // aapt resource value: 0x7f080463
      public const int CheckBox_EntityListItem = 2131231843;

      // aapt resource value: 0x7f080464
      public const int CheckedOutGreen = 2131231844;

      // aapt resource value: 0x7f080465
      public const int CheckedOutRed = 2131231845;

      // aapt resource value: 0x7f080466
      public const int ChkSelected = 2131231846;

      // aapt resource value: 0x7f080467
      public const int ClassicListingRowView_ButtonInfo = 2131231847;

      // aapt resource value: 0x7f080468
      public const int ClassicListingRowView_ButtonSelect = 2131231848;

      // aapt resource value: 0x7f080469
      public const int ClassicListingRowView_ButtonsRow = 2131231849;

      // aapt resource value: 0x7f08046a
      public const int ClassicListingRowView_LayoutMain = 2131231850;

      // aapt resource value: 0x7f08046b
      public const int ClassicListingRowView_checkBox = 2131231851;

      // aapt resource value: 0x7f08046c
      public const int ClassicListingRowView_checkedOutBadge = 2131231852;

      // aapt resource value: 0x7f08046d
      public const int ClassicListingRowView_checkedOutByOtherBadge = 2131231853;

      // aapt resource value: 0x7f08046e
      public const int ClassicListingRowView_colorStripeView = 2131231854;

      // aapt resource value: 0x7f08046f
      public const int ClassicListingRowView_hitArea = 2131231855;

      // aapt resource value: 0x7f080470
      public const int ClassicListingRowView_imageMain = 2131231856;

      // aapt resource value: 0x7f080471
      public const int ClassicListingRowView_lockBadge = 2131231857;

      // aapt resource value: 0x7f080472
      public const int ClassicListingRowView_shortcutBadge = 2131231858;

      // aapt resource value: 0x7f080473
      public const int ClassicListingRowView_starIcon = 2131231859;

      // aapt resource value: 0x7f080474
      public const int ClassicListingRowView_textDescription = 2131231860;

      // aapt resource value: 0x7f080475
      public const int ClassicListingRowView_textHit = 2131231861;

      // aapt resource value: 0x7f080476
      public const int ClassicListingRowView_textHit2 = 2131231862;

      // aapt resource value: 0x7f080477
      public const int ClassicListingRowView_textModified = 2131231863;

      // aapt resource value: 0x7f080478
      public const int ClassicListingRowView_textName = 2131231864;

      // aapt resource value: 0x7f080479
      public const int ClassicListingRowView_textTemplateName = 2131231865;

      // aapt resource value: 0x7f08047a
      public const int Content = 2131231866;

      // aapt resource value: 0x7f08047b
      public const int DocumentEditText = 2131231867;

      // aapt resource value: 0x7f08047c
      public const int EntryListItemName = 2131231868;

      // aapt resource value: 0x7f08047d
      public const int EntryListItemSubtitle = 2131231869;

      // aapt resource value: 0x7f08047e
      public const int ExceptionStatusIdentifier = 2131231870;

      // aapt resource value: 0x7f08047f
      public const int Fields_mobile_android_exclude_rv = 2131231871;

      // aapt resource value: 0x7f080480
      public const int Fields_view_MainView = 2131231872;

      // aapt resource value: 0x7f080481
      public const int HelpWebView = 2131231873;

      // aapt resource value: 0x7f080482
      public const int Home = 2131231874;

      // aapt resource value: 0x7f080483
      public const int Image = 2131231875;

      // aapt resource value: 0x7f080484
      public const int ImageButton_TitleBarMenu = 2131231876;

      // aapt resource value: 0x7f080485
      public const int ImageButton_TitleBarRefresh = 2131231877;

      // aapt resource value: 0x7f080486
      public const int ImageViewFileType = 2131231878;

      // aapt resource value: 0x7f080487
      public const int ImageView_EntityListItemCheckOutIndicator = 2131231879;

      // aapt resource value: 0x7f080488
      public const int ImageView_EntityListItemExceptionIcon = 2131231880;

      // aapt resource value: 0x7f080489
      public const int ImageView_EntityListItemImage = 2131231881;

      // aapt resource value: 0x7f08048a
      public const int ImageView_EntityListItemLockIndicator = 2131231882;

      // aapt resource value: 0x7f08048b
      public const int ImageView_EntityListItemStarred = 2131231883;

      // aapt resource value: 0x7f08048c
      public const int LayoutGroupListing_GroupBy_Sticky_LinearLayout = 2131231884;

      // aapt resource value: 0x7f08048d
      public const int LayoutListing_ListView = 2131231885;

      // aapt resource value: 0x7f08048e
      public const int LayoutListing_MvxExpandableListView = 2131231886;

      // aapt resource value: 0x7f08048f
      public const int LinearLayout_EntityListItemNormalLine1 = 2131231887;

      // aapt resource value: 0x7f080490
      public const int LinearLayout_exportBriefcase_list = 2131231888;

      // aapt resource value: 0x7f080491
      public const int ListingGridView = 2131231889;

      // aapt resource value: 0x7f080492
      public const int LockOverlay = 2131231890;

      // aapt resource value: 0x7f080493
      public const int Menu = 2131231891;

      // aapt resource value: 0x7f080494
      public const int MenuButton = 2131231892;

      // aapt resource value: 0x7f080495
      public const int MenuListView = 2131231893;

      // aapt resource value: 0x7f080496
      public const int MenuLogoButton = 2131231894;

      // aapt resource value: 0x7f080497
      public const int NewDocumentView_MainLayout = 2131231895;

      // aapt resource value: 0x7f0806f0
      public const int NoteEditText = 2131232496;

      // aapt resource value: 0x7f080740
      public const int bpStartButton = 2131232576;

      // aapt resource value: 0x7f080498
      public const int Obnevio_Droid_combolistview = 2131231896;

      // aapt resource value: 0x7f080499
      public const int Obnevio_Droid_edit = 2131231897;

      // aapt resource value: 0x7f08049a
      public const int OverFlowButtonBackground = 2131231898;

      // aapt resource value: 0x7f08049b
      public const int OverflowButton = 2131231899;

      // aapt resource value: 0x7f08049c
      public const int PhotoListView = 2131231900;

      // aapt resource value: 0x7f08049d
      public const int ReassignTeamToggleButton = 2131231901;

      // aapt resource value: 0x7f08049e
      public const int RefreshButton = 2131231902;

      // aapt resource value: 0x7f08049f
      public const int RelativeLayout_EntityListItemCheck = 2131231903;

      // aapt resource value: 0x7f0804a0
      public const int RelativeLayout_EntityListItemClusterLine1 = 2131231904;

      // aapt resource value: 0x7f0804a1
      public const int RelativeLayout_WaitSpinner = 2131231905;

      // aapt resource value: 0x7f0804a2
      public const int SelectedIndicatorRelativeLayout = 2131231906;

      // aapt resource value: 0x7f0804a3
      public const int StarImage = 2131231907;

      // aapt resource value: 0x7f0804a4
      public const int TextViewFileActivity = 2131231908;

      // aapt resource value: 0x7f0804a5
      public const int TextView_EntityListItemDateModified = 2131231909;

      // aapt resource value: 0x7f0804a6
      public const int TextView_EntityListItemFirstHit = 2131231910;

      // aapt resource value: 0x7f0804a7
      public const int TextView_EntityListItemTemplate = 2131231911;

      // aapt resource value: 0x7f0804a8
      public const int TextView_EntityListItemTitle = 2131231912;

      // aapt resource value: 0x7f0804a9
      public const int TextView_TitleBarMenuLabel = 2131231913;

      // aapt resource value: 0x7f0804aa
      public const int ThirdPartyMenu = 2131231914;

      // aapt resource value: 0x7f0804ab
      public const int TvTitle = 2131231915;

      // aapt resource value: 0x7f0804ac
      public const int WebBrowserView_webView = 2131231916;

      // aapt resource value: 0x7f0804ad
      public const int actionItemIcon = 2131231917;

      // aapt resource value: 0x7f0804ae
      public const int actionlist_action = 2131231918;

      // aapt resource value: 0x7f0804af
      public const int actionlist_list = 2131231919;

      // aapt resource value: 0x7f0804b0
      public const int actionlist_title = 2131231920;

      // aapt resource value: 0x7f0804b1
      public const int addAudioButton = 2131231921;

      // aapt resource value: 0x7f0804b2
      public const int addEdocButton = 2131231922;

      // aapt resource value: 0x7f0804b3
      public const int addImageButton = 2131231923;

      // aapt resource value: 0x7f0804b4
      public const int add_button = 2131231924;

      // aapt resource value: 0x7f0804b5
      public const int add_edoc = 2131231925;

      // aapt resource value: 0x7f0804b6
      public const int add_folder = 2131231926;

      // aapt resource value: 0x7f0804b7
      public const int annotationButton = 2131231927;

      // aapt resource value: 0x7f0804b8
      public const int annotationListButton = 2131231928;

      // aapt resource value: 0x7f0804b9
      public const int annotation_entry_list = 2131231929;

      // aapt resource value: 0x7f0804ba
      public const int annotation_entry_list_linktext = 2131231930;

      // aapt resource value: 0x7f0804bb
      public const int audio_queue_button = 2131231931;

      // aapt resource value: 0x7f0804bc
      public const int auto_crop_toggle = 2131231932;

      // aapt resource value: 0x7f0804bd
      public const int autocapture_banner = 2131231933;

      // aapt resource value: 0x7f0804be
      public const int autonext_switch = 2131231934;

      // aapt resource value: 0x7f0804bf
      public const int autooofflineforms_switch = 2131231935;

      // aapt resource value: 0x7f0804c0
      public const int autoremoveofflineforms_switch = 2131231936;

      // aapt resource value: 0x7f0804c1
      public const int backButton = 2131231937;

      // aapt resource value: 0x7f0804c2
      public const int backImageButton = 2131231938;

      // aapt resource value: 0x7f0804c3
      public const int barcode_scanner_container = 2131231939;

      // aapt resource value: 0x7f0804c4
      public const int biometrics_switch = 2131231940;

      // aapt resource value: 0x7f0804c5
      public const int blueButton = 2131231941;

      // aapt resource value: 0x7f0804c6
      public const int body_scroll_view = 2131231942;

      // aapt resource value: 0x7f0804c7
      public const int bold_label = 2131231943;

      // aapt resource value: 0x7f0804c8
      public const int bottombar = 2131231944;

      // aapt resource value: 0x7f0804c9
      public const int btnClearText = 2131231945;

      // aapt resource value: 0x7f0804ca
      public const int btnCloseMenu = 2131231946;

      // aapt resource value: 0x7f0804cb
      public const int btn_close = 2131231947;

      // aapt resource value: 0x7f0804cc
      public const int btn_entry_actions = 2131231948;

      // aapt resource value: 0x7f0804cd
      public const int btn_expand = 2131231949;

      // aapt resource value: 0x7f0804ce
      public const int btn_login = 2131231950;

      // aapt resource value: 0x7f0804cf
      public const int btn_long_select = 2131231951;

      // aapt resource value: 0x7f0804d0
      public const int btn_select_bg = 2131231952;

      // aapt resource value: 0x7f0804d1
      public const int btn_shrink = 2131231953;

      // aapt resource value: 0x7f0804d2
      public const int btn_taskSortOption = 2131231954;

      // aapt resource value: 0x7f0804d3
      public const int btn_taskentry_selection_box_container = 2131231955;

      // aapt resource value: 0x7f0804d4
      public const int businessProcessButton = 2131231956;

      // aapt resource value: 0x7f0804d5
      public const int button_check = 2131231957;

      // aapt resource value: 0x7f0804d6
      public const int button_context_menu = 2131231958;

      // aapt resource value: 0x7f0804d7
      public const int button_longclick = 2131231959;

      // aapt resource value: 0x7f0804d8
      public const int cancelButton = 2131231960;

      // aapt resource value: 0x7f0804d9
      public const int cb_select = 2131231961;

      // aapt resource value: 0x7f0804da
      public const int cb_taskitem_checkbox = 2131231962;

      // aapt resource value: 0x7f0804db
      public const int cell_button = 2131231963;

      // aapt resource value: 0x7f0804dc
      public const int checkBoxSelected = 2131231964;

      // aapt resource value: 0x7f0804dd
      public const int checkBox_header_photo = 2131231965;

      // aapt resource value: 0x7f0804de
      public const int check_box = 2131231966;

      // aapt resource value: 0x7f0804df
      public const int check_button = 2131231967;

      // aapt resource value: 0x7f0804e0
      public const int check_cell = 2131231968;

      // aapt resource value: 0x7f0804e1
      public const int checkedOverlay = 2131231969;

      // aapt resource value: 0x7f0804e2
      public const int checked_in_image = 2131231970;

      // aapt resource value: 0x7f0804e3
      public const int checked_out_image = 2131231971;

      // aapt resource value: 0x7f0804e4
      public const int clearBtn = 2131231972;

      // aapt resource value: 0x7f0804e5
      public const int close_entry_button = 2131231973;

      // aapt resource value: 0x7f0804e6
      public const int colorStripeView = 2131231974;

      // aapt resource value: 0x7f0804e7
      public const int color_stripe = 2131231975;

      // aapt resource value: 0x7f0804e8
      public const int colorstripe_entitylistitem_templatecolor = 2131231976;

      // aapt resource value: 0x7f0804e9
      public const int compoundButton = 2131231977;

      // aapt resource value: 0x7f0804ea
      public const int container_layout_annotation = 2131231978;

      // aapt resource value: 0x7f0804eb
      public const int copyRadio = 2131231979;

      // aapt resource value: 0x7f0804ec
      public const int createFolderButton = 2131231980;

      // aapt resource value: 0x7f0804ed
      public const int csv_template = 2131231981;

      // aapt resource value: 0x7f0804ee
      public const int dateTextView = 2131231982;

      // aapt resource value: 0x7f0804ef
      public const int description_marker = 2131231983;

      // aapt resource value: 0x7f0804f0
      public const int detail_label = 2131231984;

      // aapt resource value: 0x7f0804f1
      public const int dialog_TimePicker = 2131231985;

      // aapt resource value: 0x7f0804f2
      public const int dialog_conflict_file_group = 2131231986;

      // aapt resource value: 0x7f0804f3
      public const int dialog_edit_text = 2131231987;

      // aapt resource value: 0x7f0804f4
      public const int dialog_password = 2131231988;

      // aapt resource value: 0x7f0804f5
      public const int dialog_secure_share_confirm_password = 2131231989;

      // aapt resource value: 0x7f0804f6
      public const int dialog_secure_share_documents = 2131231990;

      // aapt resource value: 0x7f0804f7
      public const int dialog_secure_share_email = 2131231991;

      // aapt resource value: 0x7f0804f8
      public const int dialog_secure_share_expiration = 2131231992;

      // aapt resource value: 0x7f0804f9
      public const int dialog_secure_share_password = 2131231993;

      // aapt resource value: 0x7f0804fa
      public const int dialog_secure_share_password_layout = 2131231994;

      // aapt resource value: 0x7f0804fb
      public const int dialog_secure_share_subject = 2131231995;

      // aapt resource value: 0x7f0804fc
      public const int dialog_secure_share_switch_password = 2131231996;

      // aapt resource value: 0x7f0804fd
      public const int dialog_username = 2131231997;

      // aapt resource value: 0x7f0804fe
      public const int dn_arrow_button = 2131231998;

      // aapt resource value: 0x7f0804ff
      public const int docOverlay = 2131231999;

      // aapt resource value: 0x7f080500
      public const int docViewerContainer = 2131232000;

      // aapt resource value: 0x7f080501
      public const int docViewerContainerBox = 2131232001;

      // aapt resource value: 0x7f080502
      public const int documentName = 2131232002;

      // aapt resource value: 0x7f080503
      public const int document_metadata_entry_links_text = 2131232003;

      // aapt resource value: 0x7f080504
      public const int document_metadata_entry_open_map_link = 2131232004;

      // aapt resource value: 0x7f080505
      public const int document_metadata_entry_sign_text = 2131232005;

      // aapt resource value: 0x7f080506
      public const int document_metadata_entry_tags_edit = 2131232006;

      // aapt resource value: 0x7f080507
      public const int document_names_list = 2131232007;

      // aapt resource value: 0x7f080508
      public const int down_arrow_button = 2131232008;

      // aapt resource value: 0x7f080509
      public const int dropDownMenu = 2131232009;

      // aapt resource value: 0x7f08050a
      public const int dropDownMenuOverlay = 2131232010;

      // aapt resource value: 0x7f08050b
      public const int dropdownOverlay = 2131232011;

      // aapt resource value: 0x7f08050c
      public const int editText = 2131232012;

      // aapt resource value: 0x7f08050d
      public const int edoc_queue_button = 2131232013;

      // aapt resource value: 0x7f08050e
      public const int embedded_web_view = 2131232014;

      // aapt resource value: 0x7f08050f
      public const int embedded_web_view_progress_bar = 2131232015;

      // aapt resource value: 0x7f080510
      public const int enable_segmentation_switch = 2131232016;

      // aapt resource value: 0x7f080511
      public const int entryGoto = 2131232017;

      // aapt resource value: 0x7f080512
      public const int entryHit = 2131232018;

      // aapt resource value: 0x7f080513
      public const int entryListView = 2131232019;

      // aapt resource value: 0x7f080514
      public const int entryName = 2131232020;

      // aapt resource value: 0x7f080515
      public const int entryWebkitHit = 2131232021;

      // aapt resource value: 0x7f080516
      public const int entry_checkbox = 2131232022;

      // aapt resource value: 0x7f080517
      public const int entry_checkbox_button = 2131232023;

      // aapt resource value: 0x7f080518
      public const int entry_date = 2131232024;

      // aapt resource value: 0x7f080519
      public const int entry_icon = 2131232025;

      // aapt resource value: 0x7f08051a
      public const int entry_locked_image = 2131232026;

      // aapt resource value: 0x7f08051b
      public const int entry_metadata_textView = 2131232027;

      // aapt resource value: 0x7f08051c
      public const int entry_name = 2131232028;

      // aapt resource value: 0x7f08051d
      public const int entry_options_button = 2131232029;

      // aapt resource value: 0x7f08051e
      public const int entry_template = 2131232030;

      // aapt resource value: 0x7f08051f
      public const int etPassword = 2131232031;

      // aapt resource value: 0x7f080520
      public const int etServer = 2131232032;

      // aapt resource value: 0x7f080521
      public const int etUsername = 2131232033;

      // aapt resource value: 0x7f080522
      public const int et_searchEditText = 2131232034;

      // aapt resource value: 0x7f080523
      public const int exceptionText = 2131232035;

      // aapt resource value: 0x7f080524
      public const int exception_entry_image = 2131232036;

      // aapt resource value: 0x7f080525
      public const int exitButton = 2131232037;

      // aapt resource value: 0x7f080526
      public const int expandableListView = 2131232038;

      // aapt resource value: 0x7f080527
      public const int export_briefcase_password = 2131232039;

      // aapt resource value: 0x7f080528
      public const int export_briefcase_recovery_answer = 2131232040;

      // aapt resource value: 0x7f080529
      public const int export_briefcase_recovery_question = 2131232041;

      // aapt resource value: 0x7f08052a
      public const int export_briefcase_scrl = 2131232042;

      // aapt resource value: 0x7f08052b
      public const int favorite_button = 2131232043;

      // aapt resource value: 0x7f08052c
      public const int fields_close_button = 2131232044;

      // aapt resource value: 0x7f08052d
      public const int fields_save_button = 2131232045;

      // aapt resource value: 0x7f08052e
      public const int fileChooserButton = 2131232046;

      // aapt resource value: 0x7f08052f
      public const int file_image = 2131232047;

      // aapt resource value: 0x7f080530
      public const int file_name = 2131232048;

      // aapt resource value: 0x7f080531
      public const int filterTextview = 2131232049;

      // aapt resource value: 0x7f080532
      public const int fl_viewMenu1 = 2131232050;

      // aapt resource value: 0x7f080533
      public const int flashButton = 2131232051;

      // aapt resource value: 0x7f080534
      public const int flipCameraButton = 2131232052;

      // aapt resource value: 0x7f080535
      public const int folder_image = 2131232053;

      // aapt resource value: 0x7f080536
      public const int form_listing_cancel_btn = 2131232054;

      // aapt resource value: 0x7f080537
      public const int form_listing_clear_btn = 2131232055;

      // aapt resource value: 0x7f080538
      public const int form_listing_show_search_bar_btn = 2131232056;

      // aapt resource value: 0x7f080539
      public const int form_listing_view_edit_text = 2131232057;

      // aapt resource value: 0x7f08053a
      public const int form_progressBar = 2131232058;

      // aapt resource value: 0x7f08053b
      public const int fragment_left = 2131232059;

      // aapt resource value: 0x7f08053c
      public const int fragment_right = 2131232060;

      // aapt resource value: 0x7f08053d
      public const int freehandButton = 2131232061;

      // aapt resource value: 0x7f08053e
      public const int glv_shared = 2131232062;

      // aapt resource value: 0x7f08053f
      public const int greyButton = 2131232063;

      // aapt resource value: 0x7f080540
      public const int gridOverlayView = 2131232064;

      // aapt resource value: 0x7f080541
      public const int groupMultiSelect = 2131232065;

      // aapt resource value: 0x7f080542
      public const int groupMultiSelectBox = 2131232066;

      // aapt resource value: 0x7f080543
      public const int groupMultiSelectCancel = 2131232067;

      // aapt resource value: 0x7f080544
      public const int group_arrow = 2131232068;

      // aapt resource value: 0x7f080545
      public const int group_list_view = 2131232069;

      // aapt resource value: 0x7f080546
      public const int grouptitle = 2131232070;

      // aapt resource value: 0x7f080547
      public const int handwritingToggleButton = 2131232071;

      // aapt resource value: 0x7f080548
      public const int header = 2131232072;

      // aapt resource value: 0x7f080549
      public const int headerLayout = 2131232073;

      // aapt resource value: 0x7f08054a
      public const int helpMenu = 2131232074;

      // aapt resource value: 0x7f08054b
      public const int ib_cancel = 2131232075;

      // aapt resource value: 0x7f08054c
      public const int ib_clear = 2131232076;

      // aapt resource value: 0x7f08054d
      public const int ib_navMenu_menu = 2131232077;

      // aapt resource value: 0x7f08054e
      public const int ib_search = 2131232078;

      // aapt resource value: 0x7f08054f
      public const int ib_taskitem_overflow = 2131232079;

      // aapt resource value: 0x7f080550
      public const int icon_lock = 2131232080;

      // aapt resource value: 0x7f080551
      public const int icon_locked = 2131232081;

      // aapt resource value: 0x7f080552
      public const int icon_lockedOwner = 2131232082;

      // aapt resource value: 0x7f080553
      public const int im_taskSortIcon = 2131232083;

      // aapt resource value: 0x7f080554
      public const int im_taskSortIconOverdue = 2131232084;

      // aapt resource value: 0x7f080555
      public const int imageButton_add = 2131232085;

      // aapt resource value: 0x7f080556
      public const int imageButton_back = 2131232086;

      // aapt resource value: 0x7f080557
      public const int imageButton_rearrange = 2131232087;

      // aapt resource value: 0x7f080558
      public const int imageButton_save = 2131232088;

      // aapt resource value: 0x7f080559
      public const int imageView1 = 2131232089;

      // aapt resource value: 0x7f08055a
      public const int imageViewDownArrow = 2131232090;

      // aapt resource value: 0x7f08055b
      public const int imageViewUpArrow = 2131232091;

      // aapt resource value: 0x7f08055c
      public const int imageview_entitylistitem_checked_out_not_owner = 2131232092;

      // aapt resource value: 0x7f08055d
      public const int imgAdd = 2131232093;

      // aapt resource value: 0x7f08055e
      public const int imgAddAudio = 2131232094;

      // aapt resource value: 0x7f08055f
      public const int imgAddToRepo = 2131232095;

      // aapt resource value: 0x7f080560
      public const int imgDropDownBtn = 2131232096;

      // aapt resource value: 0x7f080561
      public const int imgPhotoList = 2131232097;

      // aapt resource value: 0x7f080562
      public const int imgPhotoThumbnail = 2131232098;

      // aapt resource value: 0x7f080563
      public const int info_1 = 2131232099;

      // aapt resource value: 0x7f080564
      public const int info_2 = 2131232100;

      // aapt resource value: 0x7f080565
      public const int isCheckedOutNotOwnerIcon = 2131232101;

      // aapt resource value: 0x7f080566
      public const int isCheckedOutOwnerIcon = 2131232102;

      // aapt resource value: 0x7f080567
      public const int isShortcutIcon = 2131232103;

      // aapt resource value: 0x7f080568
      public const int iv_checked_out = 2131232104;

      // aapt resource value: 0x7f080569
      public const int iv_checked_out_owner = 2131232105;

      // aapt resource value: 0x7f08056a
      public const int iv_entry_icon = 2131232106;

      // aapt resource value: 0x7f08056b
      public const int iv_exception = 2131232107;

      // aapt resource value: 0x7f08056c
      public const int iv_lock = 2131232108;

      // aapt resource value: 0x7f08056d
      public const int iv_star = 2131232109;

      // aapt resource value: 0x7f08056e
      public const int lblMenu = 2131232110;

      // aapt resource value: 0x7f08056f
      public const int lbl_navMenu_menu = 2131232111;

      // aapt resource value: 0x7f080570
      public const int lbl_taskListingSearchOption_title = 2131232112;

      // aapt resource value: 0x7f080571
      public const int lbl_task_hasCachedForm = 2131232113;

      // aapt resource value: 0x7f080572
      public const int lbl_taskitem_detail = 2131232114;

      // aapt resource value: 0x7f080573
      public const int lbl_taskitem_title = 2131232115;

      // aapt resource value: 0x7f080574
      public const int list = 2131232116;

      // aapt resource value: 0x7f080575
      public const int listRadioGroup = 2131232117;

      // aapt resource value: 0x7f080576
      public const int listSortBtn = 2131232118;

      // aapt resource value: 0x7f080577
      public const int listView = 2131232119;

      // aapt resource value: 0x7f080578
      public const int list_header = 2131232120;

      // aapt resource value: 0x7f080579
      public const int listing_header_title = 2131232121;

      // aapt resource value: 0x7f08057a
      public const int listing_item_description = 2131232122;

      // aapt resource value: 0x7f08057b
      public const int listing_item_title = 2131232123;

      // aapt resource value: 0x7f08057c
      public const int listing_menu = 2131232124;

      // aapt resource value: 0x7f08057d
      public const int listing_sort_button = 2131232125;

      // aapt resource value: 0x7f08057e
      public const int listing_title = 2131232126;

      // aapt resource value: 0x7f08057f
      public const int listing_view_dropdown_menu = 2131232127;

      // aapt resource value: 0x7f080580
      public const int listview = 2131232128;

      // aapt resource value: 0x7f080581
      public const int ll_main = 2131232129;

      // aapt resource value: 0x7f080582
      public const int loadthirdparty = 2131232130;

      // aapt resource value: 0x7f080583
      public const int local_tab = 2131232131;

      // aapt resource value: 0x7f080584
      public const int locationPickerMap = 2131232132;

      // aapt resource value: 0x7f080585
      public const int lockIcon = 2131232133;

      // aapt resource value: 0x7f080586
      public const int logOutButton = 2131232134;

      // aapt resource value: 0x7f080587
      public const int log_out_button = 2131232135;

      // aapt resource value: 0x7f080588
      public const int logout = 2131232136;

      // aapt resource value: 0x7f080589
      public const int lstMetadataTemplateField = 2131232137;

      // aapt resource value: 0x7f08058a
      public const int lv_allTeams = 2131232138;

      // aapt resource value: 0x7f08058b
      public const int lv_generic_listing = 2131232139;

      // aapt resource value: 0x7f08058c
      public const int makeOfflineButton = 2131232140;

      // aapt resource value: 0x7f08058d
      public const int map = 2131232141;

      // aapt resource value: 0x7f08058e
      public const int map_url = 2131232142;

      // aapt resource value: 0x7f08058f
      public const int menuButton = 2131232143;

      // aapt resource value: 0x7f080590
      public const int menu_toggle = 2131232144;

      // aapt resource value: 0x7f080591
      public const int menu_toggle_layout = 2131232145;

      // aapt resource value: 0x7f080592
      public const int menu_toggle_text = 2131232146;

      // aapt resource value: 0x7f080593
      public const int metadataButton = 2131232147;

      // aapt resource value: 0x7f080594
      public const int modifiedDateTextField = 2131232148;

      // aapt resource value: 0x7f080595
      public const int moreImageButton = 2131232149;

      // aapt resource value: 0x7f080596
      public const int more_option = 2131232150;

      // aapt resource value: 0x7f080597
      public const int moveRadio = 2131232151;

      // aapt resource value: 0x7f080598
      public const int multi_check_button = 2131232152;

      // aapt resource value: 0x7f080599
      public const int nameTextField = 2131232153;

      // aapt resource value: 0x7f08059a
      public const int nameTextView = 2131232154;

      // aapt resource value: 0x7f08059b
      public const int nativeListPicker = 2131232155;

      // aapt resource value: 0x7f08059c
      public const int newfolder_btn = 2131232156;

      // aapt resource value: 0x7f08059d
      public const int noImport = 2131232157;

      // aapt resource value: 0x7f08059e
      public const int number_decrement_button = 2131232158;

      // aapt resource value: 0x7f08059f
      public const int number_increment_button = 2131232159;

      // aapt resource value: 0x7f0805a0
      public const int offlineAction_checkbox = 2131232160;

      // aapt resource value: 0x7f0805a1
      public const int offlineAction_menu = 2131232161;

      // aapt resource value: 0x7f0805a2
      public const int offlineEntryListView = 2131232162;

      // aapt resource value: 0x7f0805a3
      public const int offlineEntryMultiSelect = 2131232163;

      // aapt resource value: 0x7f0805a4
      public const int offline_group = 2131232164;

      // aapt resource value: 0x7f0805a5
      public const int optionsButton = 2131232165;

      // aapt resource value: 0x7f0805a6
      public const int orientationToggleButton = 2131232166;

      // aapt resource value: 0x7f0805a7
      public const int overflow_button = 2131232167;

      // aapt resource value: 0x7f0805a8
      public const int overlayLinearLayout = 2131232168;

      // aapt resource value: 0x7f0805a9
      public const int overlayView = 2131232169;

      // aapt resource value: 0x7f0805aa
      public const int passcodeLogoIndictor = 2131232170;

      // aapt resource value: 0x7f0805ab
      public const int passcode_switch = 2131232171;

      // aapt resource value: 0x7f0805ac
      public const int photoRecyclerView = 2131232172;

      // aapt resource value: 0x7f0805ad
      public const int photo_view_pager = 2131232173;

      // aapt resource value: 0x7f0805ae
      public const int pictureCountLayout = 2131232174;

      // aapt resource value: 0x7f0805af
      public const int picturePreview = 2131232175;

      // aapt resource value: 0x7f0805b0
      public const int popup_button = 2131232176;

      // aapt resource value: 0x7f0805b1
      public const int previewButton = 2131232177;

      // aapt resource value: 0x7f0805b2
      public const int previewLayout = 2131232178;

      // aapt resource value: 0x7f0805b3
      public const int previewView = 2131232179;

      // aapt resource value: 0x7f0805b4
      public const int profile_menu_header = 2131232180;

      // aapt resource value: 0x7f0805b5
      public const int profile_menu_item_subtitle = 2131232181;

      // aapt resource value: 0x7f0805b6
      public const int quadhintview = 2131232182;

      // aapt resource value: 0x7f0805b7
      public const int radioButton_newSearch = 2131232183;

      // aapt resource value: 0x7f0805b8
      public const int radioButton_overwrite = 2131232184;

      // aapt resource value: 0x7f0805b9
      public const int record_audio = 2131232185;

      // aapt resource value: 0x7f0805ba
      public const int recyclerView = 2131232186;

      // aapt resource value: 0x7f0805bb
      public const int redButton = 2131232187;

      // aapt resource value: 0x7f0805bc
      public const int refreshImageButton = 2131232188;

      // aapt resource value: 0x7f0805bd
      public const int refresh_button = 2131232189;

      // aapt resource value: 0x7f0805be
      public const int relative_layout = 2131232190;

      // aapt resource value: 0x7f0805bf
      public const int removeButton = 2131232191;

      // aapt resource value: 0x7f0805c0
      public const int reposAddButton = 2131232192;

      // aapt resource value: 0x7f0805c1
      public const int root_view = 2131232193;

      // aapt resource value: 0x7f0805c2
      public const int savetoexternal_switch = 2131232194;

      // aapt resource value: 0x7f0805c3
      public const int savetogallery_switch = 2131232195;

      // aapt resource value: 0x7f0805c4
      public const int searchImageButton = 2131232196;

      // aapt resource value: 0x7f0805c5
      public const int searchLocationEditText = 2131232197;

      // aapt resource value: 0x7f0805c6
      public const int searchSetContentText = 2131232198;

      // aapt resource value: 0x7f0805c7
      public const int search_clearButton = 2131232199;

      // aapt resource value: 0x7f0805c8
      public const int search_edit_text = 2131232200;

      // aapt resource value: 0x7f0805c9
      public const int search_entry_icon_exception = 2131232201;

      // aapt resource value: 0x7f0805ca
      public const int search_entry_is_starred = 2131232202;

      // aapt resource value: 0x7f0805cb
      public const int search_inputEditText = 2131232203;

      // aapt resource value: 0x7f0805cc
      public const int search_location_edittext = 2131232204;

      // aapt resource value: 0x7f0805cd
      public const int search_main_edittext = 2131232205;

      // aapt resource value: 0x7f0805ce
      public const int search_result_entry_icon = 2131232206;

      // aapt resource value: 0x7f0805cf
      public const int search_text = 2131232207;

      // aapt resource value: 0x7f0805d0
      public const int secure_share_dialog_list_delete = 2131232208;

      // aapt resource value: 0x7f0805d1
      public const int select_all_button = 2131232209;

      // aapt resource value: 0x7f0805d2
      public const int select_button = 2131232210;

      // aapt resource value: 0x7f0805d3
      public const int select_checkbox = 2131232211;

      // aapt resource value: 0x7f0805d4
      public const int selectedUserListview = 2131232212;

      // aapt resource value: 0x7f0805d5
      public const int separator = 2131232213;

      // aapt resource value: 0x7f0805d6
      public const int settingButton = 2131232214;

      // aapt resource value: 0x7f0805d7
      public const int settings = 2131232215;

      // aapt resource value: 0x7f0805d8
      public const int settings_button = 2131232216;

      // aapt resource value: 0x7f0805d9
      public const int settings_menu_button = 2131232217;

      // aapt resource value: 0x7f0805da
      public const int settings_title = 2131232218;

      // aapt resource value: 0x7f0805db
      public const int sharedIndicatorImage = 2131232219;

      // aapt resource value: 0x7f0805dc
      public const int shared_marker = 2131232220;

      // aapt resource value: 0x7f0805dd
      public const int shrinkButton = 2131232221;

      // aapt resource value: 0x7f0805de
      public const int sidePanelContainer = 2131232222;

      // aapt resource value: 0x7f0805df
      public const int sidemenu_btn = 2131232223;

      // aapt resource value: 0x7f0805e0
      public const int signaturePadView = 2131232224;

      // aapt resource value: 0x7f0805e1
      public const int simpleEditText = 2131232225;

      // aapt resource value: 0x7f0805e2
      public const int single_checkbox = 2131232226;

      // aapt resource value: 0x7f0805e3
      public const int slidingMenu = 2131232227;

      // aapt resource value: 0x7f0805e4
      public const int slidingPanel = 2131232228;

      // aapt resource value: 0x7f0805e5
      public const int sliding_menu = 2131232229;

      // aapt resource value: 0x7f0805e6
      public const int sortLayout = 2131232230;

      // aapt resource value: 0x7f0805e7
      public const int sortTextview = 2131232231;

      // aapt resource value: 0x7f0805e8
      public const int sort_section = 2131232232;

      // aapt resource value: 0x7f0805e9
      public const int sort_type_button = 2131232233;

      // aapt resource value: 0x7f0805ea
      public const int sortbtn_direction = 2131232234;

      // aapt resource value: 0x7f0805eb
      public const int sortbtn_directionimage = 2131232235;

      // aapt resource value: 0x7f0805ec
      public const int stampButton = 2131232236;

      // aapt resource value: 0x7f0805ed
      public const int star_cell = 2131232237;

      // aapt resource value: 0x7f0805ee
      public const int star_cell_button = 2131232238;

      // aapt resource value: 0x7f0805ef
      public const int stickyNoteButton = 2131232239;

      // aapt resource value: 0x7f0805f0
      public const int streamsearch_switch = 2131232240;

      // aapt resource value: 0x7f0805f1
      public const int sync_switch = 2131232241;

      // aapt resource value: 0x7f0805f2
      public const int tagList = 2131232242;

      // aapt resource value: 0x7f0805f3
      public const int takePhotoButton = 2131232243;

      // aapt resource value: 0x7f0805f4
      public const int takePictureButton = 2131232244;

      // aapt resource value: 0x7f0805f5
      public const int take_picture = 2131232245;

      // aapt resource value: 0x7f0805f6
      public const int task_item_detail = 2131232246;

      // aapt resource value: 0x7f0805f7
      public const int task_item_title = 2131232247;

      // aapt resource value: 0x7f0805f8
      public const int task_marker = 2131232248;

      // aapt resource value: 0x7f0805f9
      public const int tb_home_toggle = 2131232249;

      // aapt resource value: 0x7f0805fa
      public const int template_Stripe = 2131232250;

      // aapt resource value: 0x7f0805fb
      public const int template_marker = 2131232251;

      // aapt resource value: 0x7f0805fc
      public const int textToSet = 2131232252;

      // aapt resource value: 0x7f0805fd
      public const int textView = 2131232253;

      // aapt resource value: 0x7f0805fe
      public const int textView2 = 2131232254;

      // aapt resource value: 0x7f0805ff
      public const int textView_header_photo = 2131232255;

      // aapt resource value: 0x7f080600
      public const int text_view_message = 2131232256;

      // aapt resource value: 0x7f080601
      public const int text_view_scroll_view = 2131232257;

      // aapt resource value: 0x7f080602
      public const int textview_map_listview_distance = 2131232258;

      // aapt resource value: 0x7f080603
      public const int thumbnailTextView = 2131232259;

      // aapt resource value: 0x7f080604
      public const int time_picker = 2131232260;

      // aapt resource value: 0x7f080605
      public const int titleEditText = 2131232261;

      // aapt resource value: 0x7f080606
      public const int title_bar_title = 2131232262;

      // aapt resource value: 0x7f080607
      public const int title_label = 2131232263;

      // aapt resource value: 0x7f080608
      public const int title_txt = 2131232264;

      // aapt resource value: 0x7f080609
      public const int tl_listView = 2131232265;

      // aapt resource value: 0x7f08060a
      public const int toast_text = 2131232266;

      // aapt resource value: 0x7f08060b
      public const int toast_type = 2131232267;

      // aapt resource value: 0x7f08060c
      public const int tracking_switch = 2131232268;

      // aapt resource value: 0x7f08060d
      public const int tvAsyncing = 2131232269;

      // aapt resource value: 0x7f08060e
      public const int tv_entry_name = 2131232270;

      // aapt resource value: 0x7f08060f
      public const int tv_first_hits = 2131232271;

      // aapt resource value: 0x7f080610
      public const int tv_instruction_text = 2131232272;

      // aapt resource value: 0x7f080611
      public const int txtGroupName = 2131232273;

      // aapt resource value: 0x7f080612
      public const int txtItemsInfo = 2131232274;

      // aapt resource value: 0x7f080613
      public const int txtToggleAll = 2131232275;

      // aapt resource value: 0x7f080614
      public const int unstar_button = 2131232276;

      // aapt resource value: 0x7f080615
      public const int up_arrow_button = 2131232277;

      // aapt resource value: 0x7f080616
      public const int uploadProgress = 2131232278;

      // aapt resource value: 0x7f080617
      public const int uploadStatusImage = 2131232279;

      // aapt resource value: 0x7f080618
      public const int upload_applog_btn = 2131232280;

      // aapt resource value: 0x7f080619
      public const int upload_icon = 2131232281;

      // aapt resource value: 0x7f08061a
      public const int userNamePassword_editText1 = 2131232282;

      // aapt resource value: 0x7f08061b
      public const int userNamePassword_editText2 = 2131232283;

      // aapt resource value: 0x7f08061c
      public const int username = 2131232284;

      // aapt resource value: 0x7f08061d
      public const int usewifi_switch = 2131232285;

      // aapt resource value: 0x7f08061e
      public const int v_taskitem_indicator = 2131232286;

      // aapt resource value: 0x7f08061f
      public const int viewPager = 2131232287;

      // aapt resource value: 0x7f080620
      public const int viewTextview = 2131232288;

      // aapt resource value: 0x7f080621
      public const int view_pager = 2131232289;

      // aapt resource value: 0x7f080622
      public const int web_view = 2131232290;

      // aapt resource value: 0x7f080623
      public const int webview_map_view_item_hits = 2131232291;

      // aapt resource value: 0x7f080624
      public const int widgetCamera = 2131232292;

      // aapt resource value: 0x7f080625
      public const int widgetDocument = 2131232293;

      // aapt resource value: 0x7f080626
      public const int widgetPhoto = 2131232294;

      // aapt resource value: 0x7f080627
      public const int wv_first_hits = 2131232295;

      // aapt resource value: 0x7f080628
      public const int albumListCancel = 2131232296;

      // aapt resource value: 0x7f080629
      public const int albumListConfirm = 2131232297;

      // aapt resource value: 0x7f08062a
      public const int albumListTitle = 2131232298;

      // aapt resource value: 0x7f08062b
      public const int audioRecorderStop = 2131232299;

      // aapt resource value: 0x7f08062c
      public const int audioRecorderToggle = 2131232300;

      // aapt resource value: 0x7f08062d
      public const int audit_comment_text = 2131232301;

      // aapt resource value: 0x7f08062e
      public const int audit_reason_text = 2131232302;

      // aapt resource value: 0x7f08062f
      public const int briefcaseBrowse = 2131232303;

      // aapt resource value: 0x7f080630
      public const int briefcaseFolderPath = 2131232304;

      // aapt resource value: 0x7f080631
      public const int briefcaseMerge = 2131232305;

      // aapt resource value: 0x7f080632
      public const int briefcaseVolume = 2131232306;

      // aapt resource value: 0x7f080633
      public const int cameraBottomBar = 2131232307;

      // aapt resource value: 0x7f080634
      public const int cameraTopBar = 2131232308;

      // aapt resource value: 0x7f080635
      public const int editText_newSearchName = 2131232309;

      // aapt resource value: 0x7f080636
      public const int folderListingContent = 2131232310;

      // aapt resource value: 0x7f080637
      public const int imgAddCamera = 2131232311;

      // aapt resource value: 0x7f080638
      public const int imgAddNote = 2131232312;

      // aapt resource value: 0x7f080639
      public const int imgAddPhoto = 2131232313;

      // aapt resource value: 0x7f08063a
      public const int libraryMoreButton = 2131232314;

      // aapt resource value: 0x7f08063b
      public const int locationName = 2131232315;

      // aapt resource value: 0x7f08063c
      public const int locationRow = 2131232316;

      // aapt resource value: 0x7f08063d
      public const int locationVolumeConfirm = 2131232317;

      // aapt resource value: 0x7f08063e
      public const int locationVolumeTitle = 2131232318;

      // aapt resource value: 0x7f08063f
      public const int newDocumentLocation = 2131232319;

      // aapt resource value: 0x7f080640
      public const int newDocumentMetadata = 2131232320;

      // aapt resource value: 0x7f080641
      public const int newDocumentOptions = 2131232321;

      // aapt resource value: 0x7f080642
      public const int newDocumentProfile = 2131232322;

      // aapt resource value: 0x7f080643
      public const int newDocumentToolbar = 2131232323;

      // aapt resource value: 0x7f080644
      public const int photoListCancel = 2131232324;

      // aapt resource value: 0x7f080645
      public const int photoListConfirm = 2131232325;

      // aapt resource value: 0x7f080646
      public const int photoListTitle = 2131232326;

      // aapt resource value: 0x7f080647
      public const int photoPreviewConfirm = 2131232327;

      // aapt resource value: 0x7f080648
      public const int pictureCount = 2131232328;

      // aapt resource value: 0x7f080649
      public const int profileAutoCropRow = 2131232329;

      // aapt resource value: 0x7f08064a
      public const int profileAutoCropValue = 2131232330;

      // aapt resource value: 0x7f08064b
      public const int profileBlurDetectionRow = 2131232331;

      // aapt resource value: 0x7f08064c
      public const int profileBlurDetectionValue = 2131232332;

      // aapt resource value: 0x7f08064d
      public const int profileCancel = 2131232333;

      // aapt resource value: 0x7f08064e
      public const int profileColorConversionRow = 2131232334;

      // aapt resource value: 0x7f08064f
      public const int profileColorConversionValue = 2131232335;

      // aapt resource value: 0x7f080650
      public const int profileCompressionRow = 2131232336;

      // aapt resource value: 0x7f080651
      public const int profileCompressionValue = 2131232337;

      // aapt resource value: 0x7f080652
      public const int profileDelete = 2131232338;

      // aapt resource value: 0x7f080653
      public const int profileGenerateTextRow = 2131232339;

      // aapt resource value: 0x7f080654
      public const int profileGenerateTextValue = 2131232340;

      // aapt resource value: 0x7f080655
      public const int profileProfileRow = 2131232341;

      // aapt resource value: 0x7f080656
      public const int profileProfileValue = 2131232342;

      // aapt resource value: 0x7f080657
      public const int profileSave = 2131232343;

      // aapt resource value: 0x7f080658
      public const int uploadsPauseToggle = 2131232344;

      // aapt resource value: 0x7f080659
      public const int volumeName = 2131232345;

      // aapt resource value: 0x7f08065a
      public const int volumeRow = 2131232346;

      // aapt resource value: 0x7f080700
      public const int fieldValueList = 2131232512;

      // aapt resource value: 0x7f080701
      public const int fieldValueDate = 2131232513;

      // aapt resource value: 0x7f080702
      public const int linkRelation = 2131232514;

      // aapt resource value: 0x7f080710
      public const int searchNumber1 = 2131232528;

      // aapt resource value: 0x7f080711
      public const int searchNumber2 = 2131232529;

      // aapt resource value: 0x7f080712
      public const int searchDate1 = 2131232530;

      // aapt resource value: 0x7f080713
      public const int searchDate2 = 2131232531;

      // aapt resource value: 0x7f080714
      public const int searchTime1 = 2131232532;

      // aapt resource value: 0x7f080715
      public const int searchTime2 = 2131232533;
    }

    public partial class Layout {

      // aapt resource value: 0x7f0b0181
      public const int BrowseListing = 2131427713;

      // aapt resource value: 0x7f0b0182
      public const int ClassicListingRowView2 = 2131427714;

      // aapt resource value: 0x7f0b0183
      public const int DialogEditPassword = 2131427715;

      // aapt resource value: 0x7f0b0184
      public const int DialogFingerPrint = 2131427716;

      // aapt resource value: 0x7f0b0185
      public const int DialogListPicker = 2131427717;

      // aapt resource value: 0x7f0b0186
      public const int DialogMessage = 2131427718;

      // aapt resource value: 0x7f0b0187
      public const int DialogNativeListPicker = 2131427719;

      // aapt resource value: 0x7f0b0188
      public const int DialogOfflineFilePicker = 2131427720;

      // aapt resource value: 0x7f0b0189
      public const int DialogPdfPassword = 2131427721;

      // aapt resource value: 0x7f0b018a
      public const int DialogProgress = 2131427722;

      // aapt resource value: 0x7f0b018b
      public const int DialogProgressCancelable = 2131427723;

      // aapt resource value: 0x7f0b018c
      public const int DialogProgressOfflineDownload = 2131427724;

      // aapt resource value: 0x7f0b018d
      public const int DialogRadioList = 2131427725;

      // aapt resource value: 0x7f0b018e
      public const int DialogReleaseTaskConfirm = 2131427726;

      // aapt resource value: 0x7f0b018f
      public const int EmptyLayoutItem = 2131427727;

      // aapt resource value: 0x7f0b0190
      public const int EntryListItemFooter = 2131427728;

      // aapt resource value: 0x7f0b0191
      public const int EntryListItemLayout = 2131427729;

      // aapt resource value: 0x7f0b0192
      public const int EntryListItemLayout_WithoutLastDate = 2131427730;

      // aapt resource value: 0x7f0b0193
      public const int FilterHint = 2131427731;

      // aapt resource value: 0x7f0b0194
      public const int FormReassignUsernameHintHeader = 2131427732;

      // aapt resource value: 0x7f0b0195
      public const int FragmentListForm = 2131427733;

      // aapt resource value: 0x7f0b0196
      public const int GridViewCellViewItem = 2131427734;

      // aapt resource value: 0x7f0b0197
      public const int GridviewCellViewFolder = 2131427735;

      // aapt resource value: 0x7f0b0198
      public const int ItemMapSelectDialog = 2131427736;

      // aapt resource value: 0x7f0b0199
      public const int ItemSelectDialog = 2131427737;

      // aapt resource value: 0x7f0b019a
      public const int ItemStampSelectDialog = 2131427738;

      // aapt resource value: 0x7f0b019b
      public const int ItemSwitchViewSelectDialog = 2131427739;

      // aapt resource value: 0x7f0b019c
      public const int ItemTeamSelectDialog = 2131427740;

      // aapt resource value: 0x7f0b019d
      public const int ItemTextDetailSelectDialog = 2131427741;

      // aapt resource value: 0x7f0b019e
      public const int ItemTextFontSelectDialog = 2131427742;

      // aapt resource value: 0x7f0b019f
      public const int LayoutPlaceholder = 2131427743;

      // aapt resource value: 0x7f0b01a0
      public const int LeftLayout = 2131427744;

      // aapt resource value: 0x7f0b01a1
      public const int ListHeader_Field = 2131427745;

      // aapt resource value: 0x7f0b01a2
      public const int ListLoading = 2131427746;

      // aapt resource value: 0x7f0b01a3
      public const int ListingFooterView = 2131427747;

      // aapt resource value: 0x7f0b01a4
      public const int ListingPageHeaderView = 2131427748;

      // aapt resource value: 0x7f0b01a5
      public const int ListingPageItemView = 2131427749;

      // aapt resource value: 0x7f0b01a6
      public const int Listing_Map = 2131427750;

      // aapt resource value: 0x7f0b01a7
      public const int ListviewRowItemView = 2131427751;

      // aapt resource value: 0x7f0b01a8
      public const int ListviewRowItemViewFolder = 2131427752;

      // aapt resource value: 0x7f0b01a9
      public const int Main = 2131427753;

      // aapt resource value: 0x7f0b01aa
      public const int MvxBusinessProcessDetailsPanel = 2131427754;

      // aapt resource value: 0x7f0b01ab
      public const int MvxDialogEditDueDate = 2131427755;

      // aapt resource value: 0x7f0b01ac
      public const int MvxDialogEdocImportOptions = 2131427756;

      // aapt resource value: 0x7f0b01ad
      public const int MvxDialogFolderPicker = 2131427757;

      // aapt resource value: 0x7f0b01ae
      public const int MvxDialogTemplatePicker = 2131427758;

      // aapt resource value: 0x7f0b01af
      public const int MvxDialogTemplateSelection = 2131427759;

      // aapt resource value: 0x7f0b01b0
      public const int MvxDialogTextbox = 2131427760;

      // aapt resource value: 0x7f0b01b1
      public const int MvxNumberBoxDialog = 2131427761;

      // aapt resource value: 0x7f0b01b2
      public const int MvxStartBusinessProcessPanel = 2131427762;

      // aapt resource value: 0x7f0b01b3
      public const int NotificationHomeView = 2131427763;

      // aapt resource value: 0x7f0b01b4
      public const int Obnevio_Droid_pdfedit = 2131427764;

      // aapt resource value: 0x7f0b01b5
      public const int Obnevio_Droid_pdflist = 2131427765;

      // aapt resource value: 0x7f0b01b6
      public const int OfflineFormInstanceListing = 2131427766;

      // aapt resource value: 0x7f0b01b7
      public const int OfflineFormListing = 2131427767;

      // aapt resource value: 0x7f0b01b8
      public const int OfflineFormListingEntry = 2131427768;

      // aapt resource value: 0x7f0b01b9
      public const int PasscodeDialog = 2131427769;

      // aapt resource value: 0x7f0b01ba
      public const int PhotoListView_Header = 2131427770;

      // aapt resource value: 0x7f0b01bb
      public const int PhotoListView_PhotoCell = 2131427771;

      // aapt resource value: 0x7f0b01bc
      public const int RecentListing = 2131427772;

      // aapt resource value: 0x7f0b01bd
      public const int SettingsFragment = 2131427773;

      // aapt resource value: 0x7f0b01be
      public const int SidePanel = 2131427774;

      // aapt resource value: 0x7f0b01bf
      public const int SimpleExpandableListItem1 = 2131427775;

      // aapt resource value: 0x7f0b01c0
      public const int SimpleListItem1 = 2131427776;

      // aapt resource value: 0x7f0b01c1
      public const int TACDialog = 2131427777;

      // aapt resource value: 0x7f0b01c2
      public const int UrlView = 2131427778;

      // aapt resource value: 0x7f0b01c3
      public const int VersionHistoryView = 2131427779;

      // aapt resource value: 0x7f0b01c4
      public const int View_Home = 2131427780;

      // aapt resource value: 0x7f0b01c5
      public const int View_LibraryList = 2131427781;

      // aapt resource value: 0x7f0b01c6
      public const int View_LibraryListing = 2131427782;

      // aapt resource value: 0x7f0b01c7
      public const int View_Listing_BusyView = 2131427783;

      // aapt resource value: 0x7f0b01c8
      public const int View_Menu = 2131427784;

      // aapt resource value: 0x7f0b01c9
      public const int View_Template_GroupListListingViewContent = 2131427785;

      // aapt resource value: 0x7f0b01ca
      public const int album_cell_last = 2131427786;

      // aapt resource value: 0x7f0b01cb
      public const int album_list_header = 2131427787;

      // aapt resource value: 0x7f0b01cc
      public const int annotation_detail = 2131427788;

      // aapt resource value: 0x7f0b01cd
      public const int annotation_list = 2131427789;

      // aapt resource value: 0x7f0b01ce
      public const int annotation_metadata = 2131427790;

      // aapt resource value: 0x7f0b01cf
      public const int barcode_scanner_fragment = 2131427791;

      // aapt resource value: 0x7f0b01d0
      public const int camera_preview_view = 2131427792;

      // aapt resource value: 0x7f0b01d1
      public const int cell_document = 2131427793;

      // aapt resource value: 0x7f0b0247
      public const int cell_docpage = 2131427911;

      // aapt resource value: 0x7f0b0248
      public const int cell_docthumbnail = 2131427912;

      // aapt resource value: 0x7f0b0249
      public const int cell_doctile = 2131427913;

      // aapt resource value: 0x7f0b01d2
      public const int cell_docviewpager = 2131427794;

      // aapt resource value: 0x7f0b01d3
      public const int cell_draft_item = 2131427795;

      // aapt resource value: 0x7f0b01d4
      public const int cell_edocview = 2131427796;

      // aapt resource value: 0x7f0b01d5
      public const int cell_entry_listing = 2131427797;

      // aapt resource value: 0x7f0b01d6
      public const int cell_loading = 2131427798;

      // aapt resource value: 0x7f0b01d7
      public const int cell_offline_prompt = 2131427799;

      // aapt resource value: 0x7f0b01d8
      public const int cell_search_result_listing = 2131427800;

      // aapt resource value: 0x7f0b01d9
      public const int cell_synchronized_entry_listing = 2131427801;

      // aapt resource value: 0x7f0b01da
      public const int cell_task_item = 2131427802;

      // aapt resource value: 0x7f0b01db
      public const int chang_password_dialog_view = 2131427803;

      // aapt resource value: 0x7f0b01dc
      public const int checkin_file_dialog_view = 2131427804;

      // aapt resource value: 0x7f0b01dd
      public const int checkout_details_dialog_view = 2131427805;

      // aapt resource value: 0x7f0b01de
      public const int create_search_fields_list = 2131427806;

      // aapt resource value: 0x7f0b01df
      public const int create_search_view = 2131427807;

      // aapt resource value: 0x7f0b01e0
      public const int data_listing = 2131427808;

      // aapt resource value: 0x7f0b01e1
      public const int detail_process_layout = 2131427809;

      // aapt resource value: 0x7f0b01e2
      public const int dialog_add_remove_fields = 2131427810;

      // aapt resource value: 0x7f0b01e3
      public const int dialog_audit_reason = 2131427811;

      // aapt resource value: 0x7f0b01e4
      public const int dialog_briefcaseproperty = 2131427812;

      // aapt resource value: 0x7f0b01e5
      public const int dialog_briefcasetemplateproperty = 2131427813;

      // aapt resource value: 0x7f0b01e6
      public const int dialog_conflict_file = 2131427814;

      // aapt resource value: 0x7f0b01e7
      public const int dialog_create_sticky_note = 2131427815;

      // aapt resource value: 0x7f0b01e8
      public const int dialog_datetimepicker = 2131427816;

      // aapt resource value: 0x7f0b01e9
      public const int dialog_export_briefcase = 2131427817;

      // aapt resource value: 0x7f0b01ea
      public const int dialog_fulllogin = 2131427818;

      // aapt resource value: 0x7f0b01eb
      public const int dialog_geo_location_picker = 2131427819;

      // aapt resource value: 0x7f0b01ec
      public const int dialog_image = 2131427820;

      // aapt resource value: 0x7f0b01ed
      public const int dialog_library_picker = 2131427821;

      // aapt resource value: 0x7f0b01ee
      public const int dialog_save_search = 2131427822;

      // aapt resource value: 0x7f0b01ef
      public const int dialog_secure_share = 2131427823;

      // aapt resource value: 0x7f0b01f0
      public const int dialog_start_track_version = 2131427824;

      // aapt resource value: 0x7f0b01f1
      public const int dialog_stop_track_version = 2131427825;

      // aapt resource value: 0x7f0b01f2
      public const int dialog_upload_edoc_property = 2131427826;

      // aapt resource value: 0x7f0b01f3
      public const int dialog_user_name_password = 2131427827;

      // aapt resource value: 0x7f0b01f4
      public const int document_metadata = 2131427828;

      // aapt resource value: 0x7f0b01f5
      public const int entitylisting = 2131427829;

      // aapt resource value: 0x7f0b01f6
      public const int entry_new_invalid = 2131427830;

      // aapt resource value: 0x7f0b01f7
      public const int feed_footer = 2131427831;

      // aapt resource value: 0x7f0b01f8
      public const int fields_view = 2131427832;

      // aapt resource value: 0x7f0b01f9
      public const int fields_view_add_row_field_item = 2131427833;

      // aapt resource value: 0x7f0b01fa
      public const int fields_view_desc_field_item = 2131427834;

      // aapt resource value: 0x7f0b01fb
      public const int fields_view_general_field_item = 2131427835;

      // aapt resource value: 0x7f0b01fc
      public const int fields_view_grouptable_field_item = 2131427836;

      // aapt resource value: 0x7f0b01fd
      public const int fields_view_supplemental_separator_item = 2131427837;

      // aapt resource value: 0x7f0b01fe
      public const int fields_view_title_field_item = 2131427838;

      // aapt resource value: 0x7f0b01ff
      public const int folder_listing_layout = 2131427839;

      // aapt resource value: 0x7f0b0200
      public const int footer = 2131427840;

      // aapt resource value: 0x7f0b0201
      public const int form_view_fragment = 2131427841;

      // aapt resource value: 0x7f0b0202
      public const int fragment_OnBoarding_view = 2131427842;

      // aapt resource value: 0x7f0b0203
      public const int fragment_file_listing = 2131427843;

      // aapt resource value: 0x7f0b0204
      public const int fragment_listing_draft = 2131427844;

      // aapt resource value: 0x7f0b0205
      public const int group_row = 2131427845;

      // aapt resource value: 0x7f0b0206
      public const int item_toast = 2131427846;

      // aapt resource value: 0x7f0b0207
      public const int list_item_map_search_suggestion = 2131427847;

      // aapt resource value: 0x7f0b0208
      public const int list_separator = 2131427848;

      // aapt resource value: 0x7f0b0209
      public const int listview_item_loading = 2131427849;

      // aapt resource value: 0x7f0b020a
      public const int listview_map_item = 2131427850;

      // aapt resource value: 0x7f0b020b
      public const int mainInstance_listing = 2131427851;

      // aapt resource value: 0x7f0b020c
      public const int maplayer_item = 2131427852;

      // aapt resource value: 0x7f0b020d
      public const int metadata_fragment = 2131427853;

      // aapt resource value: 0x7f0b020e
      public const int offline_file_listing = 2131427854;

      // aapt resource value: 0x7f0b020f
      public const int offline_file_listing_item = 2131427855;

      // aapt resource value: 0x7f0b0210
      public const int offlinelisting_view = 2131427856;

      // aapt resource value: 0x7f0b0211
      public const int one_line_item_form_instance = 2131427857;

      // aapt resource value: 0x7f0b0212
      public const int one_line_item_header = 2131427858;

      // aapt resource value: 0x7f0b0213
      public const int page_new_document = 2131427859;

      // aapt resource value: 0x7f0b0214
      public const int photo_list_cell = 2131427860;

      // aapt resource value: 0x7f0b0215
      public const int photo_preview_layout = 2131427861;

      // aapt resource value: 0x7f0b0216
      public const int preference_profile_layout = 2131427862;

      // aapt resource value: 0x7f0b0217
      public const int property_fragment = 2131427863;

      // aapt resource value: 0x7f0b0218
      public const int recent_search_listing = 2131427864;

      // aapt resource value: 0x7f0b0219
      public const int recycledItemProperty_view = 2131427865;

      // aapt resource value: 0x7f0b021a
      public const int saved_search_listing = 2131427866;

      // aapt resource value: 0x7f0b021b
      public const int searchListingOptionFragmentView = 2131427867;

      // aapt resource value: 0x7f0b021c
      public const int searchListingView = 2131427868;

      // aapt resource value: 0x7f0b021d
      public const int search_result = 2131427869;

      // aapt resource value: 0x7f0b021e
      public const int search_result_item_spacer = 2131427870;

      // aapt resource value: 0x7f0b021f
      public const int search_suggestion_placeholder = 2131427871;

      // aapt resource value: 0x7f0b0220
      public const int secure_details = 2131427872;

      // aapt resource value: 0x7f0b0221
      public const int share_listing = 2131427873;

      // aapt resource value: 0x7f0b0222
      public const int sign_document_view = 2131427874;

      // aapt resource value: 0x7f0b0223
      public const int simple_listing_child_item = 2131427875;

      // aapt resource value: 0x7f0b0224
      public const int simple_listing_group_item = 2131427876;

      // aapt resource value: 0x7f0b0225
      public const int space_item_footer = 2131427877;

      // aapt resource value: 0x7f0b0226
      public const int spinner_item = 2131427878;

      // aapt resource value: 0x7f0b0227
      public const int splashscreen = 2131427879;

      // aapt resource value: 0x7f0b0228
      public const int stickynote_history = 2131427880;

      // aapt resource value: 0x7f0b024a
      public const int stickynote_history_item = 2131427914;

      // aapt resource value: 0x7f0b0229
      public const int suggestion_dropdown_item = 2131427881;

      // aapt resource value: 0x7f0b022a
      public const int test_launcher = 2131427882;

      // aapt resource value: 0x7f0b022b
      public const int text_view = 2131427883;

      // aapt resource value: 0x7f0b022c
      public const int uploadlisting_row = 2131427884;

      // aapt resource value: 0x7f0b022d
      public const int uploadlisting_view = 2131427885;

      // aapt resource value: 0x7f0b02f0
      public const int dialog_audio_recorder = 2131428080;

      // aapt resource value: 0x7f0b022e
      public const int v_fragment_container = 2131427886;

      // aapt resource value: 0x7f0b022f
      public const int v_fragment_sliding_container = 2131427887;

      // aapt resource value: 0x7f0b0230
      public const int v_menu = 2131427888;

      // aapt resource value: 0x7f0b0231
      public const int view_actionlist = 2131427889;

      // aapt resource value: 0x7f0b0232
      public const int view_actionlist_item = 2131427890;

      // aapt resource value: 0x7f0b0233
      public const int view_activity_indicator = 2131427891;

      // aapt resource value: 0x7f0b0234
      public const int view_album_list = 2131427892;

      // aapt resource value: 0x7f0b0235
      public const int view_cloud_import = 2131427893;

      // aapt resource value: 0x7f0b0236
      public const int view_edoc_preview = 2131427894;

      // aapt resource value: 0x7f0b0237
      public const int view_listing_footer = 2131427895;

      // aapt resource value: 0x7f0b0238
      public const int view_listing_taskentry_child = 2131427896;

      // aapt resource value: 0x7f0b0239
      public const int view_listing_taskentry_group = 2131427897;

      // aapt resource value: 0x7f0b023a
      public const int view_listing_tasklisting = 2131427898;

      // aapt resource value: 0x7f0b023b
      public const int view_listing_tasksearchoption = 2131427899;

      // aapt resource value: 0x7f0b023c
      public const int view_listing_teamlisting = 2131427900;

      // aapt resource value: 0x7f0b023d
      public const int view_settings_about = 2131427901;

      // aapt resource value: 0x7f0b023e
      public const int view_settings_connection = 2131427902;

      // aapt resource value: 0x7f0b023f
      public const int view_settings_copyright = 2131427903;

      // aapt resource value: 0x7f0b0240
      public const int view_settings_thirdparty = 2131427904;

      // aapt resource value: 0x7f0b0241
      public const int view_settings_version = 2131427905;

      // aapt resource value: 0x7f0b0242
      public const int view_single_photo_preview = 2131427906;

      // aapt resource value: 0x7f0b0243
      public const int view_switch = 2131427907;

      // aapt resource value: 0x7f0b0244
      public const int widget_small = 2131427908;

      // aapt resource value: 0x7f0b0245
      public const int worker_resume_listing_child_item = 2131427909;

      // aapt resource value: 0x7f0b0246
      public const int workerresume_listing = 2131427910;
    }

    public partial class Mipmap {

      // aapt resource value: 0x7f0e0000
      public const int ic_active_pink = 2131623936;
    }

    public partial class Raw {

      // aapt resource value: 0x7f0c0016
      public const int nightstyle = 2131492886;
    }

    public partial class String {

      // aapt resource value: 0x7f0d0113
      public const int FirebaseApplicationApiKey = 2131558675;

      // aapt resource value: 0x7f0d0114
      public const int FirebaseApplicationId = 2131558676;

      // aapt resource value: 0x7f0d0115
      public const int notification_general_channel_id = 2131558677;
    }

    public partial class Style {

      // aapt resource value: 0x7f0f0000
      public const int AnimatedFragmentDialogBottomToTopTheme = 2131689472;

      // aapt resource value: 0x7f0f0001
      public const int AppCompatText_PinCluster = 2131689473;

      // aapt resource value: 0x7f0f0002
      public const int DialogAnimations = 2131689474;

      // aapt resource value: 0x7f0f0003
      public const int Dialog_NoTitle = 2131689475;

      // aapt resource value: 0x7f0f0004
      public const int EsriMapButton = 2131689476;

      // aapt resource value: 0x7f0f0005
      public const int Fade_Window_Animation = 2131689477;

      // aapt resource value: 0x7f0f0006
      public const int MapButton = 2131689478;

      // aapt resource value: 0x7f0f0007
      public const int document_metadata_textview_blue = 2131689479;

      // aapt resource value: 0x7f0f0008
      public const int document_metadata_textview_grey = 2131689480;
    }

    public partial class Styleable {

      public static int[] ActionBar;

      public static int[] ActionBarLayout;

      public static int[] ActionMenuItemView;

      public static int[] ActionMenuView;

      public static int[] ActionMode;

      public static int[] ActivityChooserView;

      public static int[] AlertDialog;

      public static int[] AnimatedStateListDrawableCompat;

      public static int[] AnimatedStateListDrawableItem;

      public static int[] AnimatedStateListDrawableTransition;

      public static int[] AppBarLayout;

      public static int[] AppBarLayoutStates;

      public static int[] AppBarLayout_Layout;

      public static int[] AppCompatImageView;

      public static int[] AppCompatSeekBar;

      public static int[] AppCompatTextHelper;

      public static int[] AppCompatTextView;

      public static int[] AppCompatTheme;

      public static int[] AppDataSearch;

      public static int[] BackgroundStyle;

      public static int[] BindableExpandableListView;

      public static int[] BottomAppBar;

      public static int[] BottomNavigationView;

      public static int[] BottomSheetBehavior_Layout;

      public static int[] BoundedView;

      public static int[] ButtonBarLayout;

      public static int[] Capability;

      public static int[] CardView;

      public static int[] CheckBoxPreference;

      public static int[] Chip;

      public static int[] ChipGroup;

      public static int[] CollapsingToolbarLayout;

      public static int[] CollapsingToolbarLayout_Layout;

      public static int[] ColorCircleView;

      public static int[] ColorStateListItem;

      public static int[] CompoundButton;

      public static int[] CoordinatorLayout;

      public static int[] CoordinatorLayout_Layout;

      public static int[] Corpus;

      public static int[] DesignTheme;

      public static int[] DialogPreference;

      public static int[] DrawerArrowToggle;

      public static int[] EditTextPreference;

      public static int[] FeatureParam;

      public static int[] FloatingActionButton;

      public static int[] FloatingActionButton_Behavior_Layout;

      public static int[] FlowLayout;

      public static int[] FontFamily;

      public static int[] FontFamilyFont;

      public static int[] ForegroundLinearLayout;

      public static int[] Fragment;

      public static int[] FragmentContainerView;

      public static int[] GlobalSearch;

      public static int[] GlobalSearchCorpus;

      public static int[] GlobalSearchSection;

      public static int[] GradientColor;

      public static int[] GradientColorItem;

      public static int[] GroupListView;

      public static int[] IMECorpus;

      public static int[] LinearLayoutCompat;

      public static int[] LinearLayoutCompat_Layout;

      public static int[] ListPopupWindow;

      public static int[] ListPreference;

      public static int[] LoadingImageView;

      public static int[] MapAttrs;

      public static int[] MaterialButton;

      public static int[] MaterialCardView;

      public static int[] MaterialComponentsTheme;

      public static int[] MenuGroup;

      public static int[] MenuItem;

      public static int[] MenuView;

      public static int[] MultiSelectListPreference;

      public static int[] MvxBinding;

      public static int[] MvxControl;

      public static int[] MvxExpandableListView;

      public static int[] MvxListView;

      public static int[] MvxRecyclerView;

      public static int[] NavigationView;

      public static int[] NonScrollableExpandableListView;

      public static int[] NonScrollableListView;

      public static int[] PopupWindow;

      public static int[] PopupWindowBackgroundState;

      public static int[] Preference;

      public static int[] PreferenceFragment;

      public static int[] PreferenceFragmentCompat;

      public static int[] PreferenceGroup;

      public static int[] PreferenceImageView;

      public static int[] PreferenceTheme;

      public static int[] RecycleListView;

      public static int[] RecyclerView;

      public static int[] ScrimInsetsFrameLayout;

      public static int[] ScrollingViewBehavior_Layout;

      public static int[] SearchView;

      public static int[] Section;

      public static int[] SectionFeature;

      public static int[] SeekBarPreference;

      public static int[] SignInButton;

      public static int[] SlideExpandableListView;

      public static int[] SlidingMenu;

      public static int[] Snackbar;

      public static int[] SnackbarLayout;

      public static int[] Spinner;

      public static int[] StateListDrawable;

      public static int[] StateListDrawableItem;

      public static int[] SwitchCompat;

      public static int[] SwitchPreference;

      public static int[] SwitchPreferenceCompat;

      public static int[] TabItem;

      public static int[] TabLayout;

      public static int[] TextAppearance;

      public static int[] TextInputLayout;

      public static int[] ThemeEnforcement;

      public static int[] TileView;

      public static int[] Toolbar;

      public static int[] View;

      public static int[] ViewBackgroundHelper;

      public static int[] ViewPagerIndicatorView;

      public static int[] ViewStubCompat;

      // aapt resource value: 0
      public const int BindableExpandableListView_group_layout = 0;

      // aapt resource value: 0
      public const int BoundedView_bounded_height = 0;

      // aapt resource value: 1
      public const int BoundedView_bounded_width = 1;

      // aapt resource value: 0
      public const int ColorCircleView_radius = 0;

      // aapt resource value: 0
      public const int NonScrollableExpandableListView_groupItemTemplateId = 0;

      // aapt resource value: 1
      public const int NonScrollableExpandableListView_groupSeparatorHeight = 1;

      // aapt resource value: 0
      public const int TileView_BehaviorEnabled = 0;
    }
  }
}
#pragma warning restore 1591
