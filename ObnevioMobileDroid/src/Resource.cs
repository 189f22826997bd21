#pragma warning disable 1591

namespace Obnevio.Mobile.Droid
{
	public partial class Resource
	{
		
		public partial class Id
		{
			
			/// <summary>
			/// The static constructor runs once, before the first access to a non-constant static
			/// member of Id, or before an instance is created. Constant fields do not trigger it.
			/// Their values are copied into calling code when it compiles.
			/// </summary>
			static Id()
			{
				// Rewrites resource ID fields in referenced libraries so they match the IDs aapt
				// gave this app. This keeps library code that loads resources by ID in step with
				// the final package.
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// Private so the class is never instantiated. It only holds IDs, which callers reach
			/// through the type name.
			/// </summary>
			private Id()
			{
			}
		}
		
		/// <summary>
		/// IDs of integer resources, such as durations, alpha values and line or count limits. Each
		/// value has the form 0xPPTTEEEE: package 0x7f, type 0x09 and an entry index. For example,
		/// 0x7f090000 = 2131296256, and each later entry adds one. The decimal value and the hex
		/// comment above it must always agree.
		/// </summary>
		public class Integer
		{
			
			// aapt resource value: 0x7f090000
			public const int abc_config_activityDefaultDur = 2131296256;
			
			// aapt resource value: 0x7f090001
			public const int abc_config_activityShortDur = 2131296257;
			
			// aapt resource value: 0x7f090002
			public const int app_bar_elevation_anim_duration = 2131296258;
			
			// aapt resource value: 0x7f090003
			public const int bottom_sheet_slide_duration = 2131296259;
			
			// aapt resource value: 0x7f090004
			public const int cancel_button_image_alpha = 2131296260;
			
			// aapt resource value: 0x7f090005
			public const int config_tooltipAnimTime = 2131296261;
			
			// aapt resource value: 0x7f090006
			public const int design_snackbar_text_max_lines = 2131296262;
			
			// aapt resource value: 0x7f090007
			public const int design_tab_indicator_anim_duration_ms = 2131296263;
			
			// aapt resource value: 0x7f090008
			public const int google_play_services_version = 2131296264;
			
			// aapt resource value: 0x7f090009
			public const int hide_password_duration = 2131296265;
			
			// aapt resource value: 0x7f09000a
			public const int mtrl_btn_anim_delay_ms = 2131296266;
			
			// aapt resource value: 0x7f09000b
			public const int mtrl_btn_anim_duration_ms = 2131296267;
			
			// aapt resource value: 0x7f09000c
			public const int mtrl_chip_anim_duration = 2131296268;
			
			// aapt resource value: 0x7f09000d
			public const int mtrl_tab_indicator_anim_duration_ms = 2131296269;
			
			// aapt resource value: 0x7f09000e
			public const int show_password_duration = 2131296270;
			
			// aapt resource value: 0x7f09000f
			public const int status_bar_notification_info_maxnum = 2131296271;
			
			/// <summary>
			/// Same role as the static constructor in Id. Because the fields above are const,
			/// reading them does not run this constructor.
			/// </summary>
			static Integer()
			{
				// Updates library resource fields to this app's IDs. Code that reads one of the
				// constants above gets the compiled value and never depends on this call.
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// Prevents instances. The class exists only to hold the constant IDs.
			/// </summary>
			private Integer()
			{
			}
		}
		
		/// <summary>
		/// IDs of interpolator resources, with type byte 0x0a. For example, 0x7f0a0000 =
		/// 2131361792, and the last entry here, 0x7f0a000a, is 2131361802. Any value that is out of
		/// step with the file's own hex comment points to a stale copy.
		/// </summary>
		public class Interpolator
		{
			
			// aapt resource value: 0x7f0a0000
			public const int btn_checkbox_checked_mtrl_animation_interpolator_0 = 2131361792;
			
			// aapt resource value: 0x7f0a0001
			public const int btn_checkbox_checked_mtrl_animation_interpolator_1 = 2131361793;
			
			// aapt resource value: 0x7f0a0002
			public const int btn_checkbox_unchecked_mtrl_animation_interpolator_0 = 2131361794;
			
			// aapt resource value: 0x7f0a0003
			public const int btn_checkbox_unchecked_mtrl_animation_interpolator_1 = 2131361795;
			
			// aapt resource value: 0x7f0a0004
			public const int btn_radio_to_off_mtrl_animation_interpolator_0 = 2131361796;
			
			// aapt resource value: 0x7f0a0005
			public const int btn_radio_to_on_mtrl_animation_interpolator_0 = 2131361797;
			
			// aapt resource value: 0x7f0a0006
			public const int fast_out_slow_in = 2131361798;
			
			// aapt resource value: 0x7f0a0007
			public const int mtrl_fast_out_linear_in = 2131361799;
			
			// aapt resource value: 0x7f0a0008
			public const int mtrl_fast_out_slow_in = 2131361800;
			
			// aapt resource value: 0x7f0a0009
			public const int mtrl_linear = 2131361801;
			
			// aapt resource value: 0x7f0a000a
			public const int mtrl_linear_out_slow_in = 2131361802;
			
			/// <summary>
			/// Runs at most once per process and only on access to a non-constant static member.
			/// The constants above are resolved at compile time.
			/// </summary>
			static Interpolator()
			{
				// Updates library resource fields to the IDs that apply in this app.
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// Prevents instances of this ID holder.
			/// </summary>
			private Interpolator()
			{
			}
		}
		
		/// <summary>
		/// IDs of layout resources, with type byte 0x0b. The entries are not listed in ID order.
		/// For example, AboutView is 0x7f0b001c while the next entry, ActionListPopupView, is
		/// 0x7f0b001f, and action_item_horizontal (0x7f0b001d) comes after them. Do not assume that
		/// neighbouring lines hold consecutive IDs. Worked value: 0x7f0b001c = 0x7f0b0000 + 28 =
		/// 2131427328 + 28 = 2131427356. These numbers change whenever a layout is added or
		/// removed, so code that stores a layout ID across builds would point at the wrong layout.
		/// Use the named constant and never a copied literal.
		/// </summary>
		public partial class Layout
		{
			
			// aapt resource value: 0x7f0b0000
			public const int abc_action_bar_title_item = 2131427328;
			
			// aapt resource value: 0x7f0b0001
			public const int abc_action_bar_up_container = 2131427329;
			
			// aapt resource value: 0x7f0b0002
			public const int abc_action_menu_item_layout = 2131427330;
			
			// aapt resource value: 0x7f0b0003
			public const int abc_action_menu_layout = 2131427331;
			
			// aapt resource value: 0x7f0b0004
			public const int abc_action_mode_bar = 2131427332;
			
			// aapt resource value: 0x7f0b0005
			public const int abc_action_mode_close_item_material = 2131427333;
			
			// aapt resource value: 0x7f0b0006
			public const int abc_activity_chooser_view = 2131427334;
			
			// aapt resource value: 0x7f0b0007
			public const int abc_activity_chooser_view_list_item = 2131427335;
			
			// aapt resource value: 0x7f0b0008
			public const int abc_alert_dialog_button_bar_material = 2131427336;
			
			// aapt resource value: 0x7f0b0009
			public const int abc_alert_dialog_material = 2131427337;
			
			// aapt resource value: 0x7f0b000a
			public const int abc_alert_dialog_title_material = 2131427338;
			
			// aapt resource value: 0x7f0b000b
			public const int abc_cascading_menu_item_layout = 2131427339;
			
			// aapt resource value: 0x7f0b000c
			public const int abc_dialog_title_material = 2131427340;
			
			// aapt resource value: 0x7f0b000d
			public const int abc_expanded_menu_layout = 2131427341;
			
			// aapt resource value: 0x7f0b000e
			public const int abc_list_menu_item_checkbox = 2131427342;
			
			// aapt resource value: 0x7f0b000f
			public const int abc_list_menu_item_icon = 2131427343;
			
			// aapt resource value: 0x7f0b0010
			public const int abc_list_menu_item_layout = 2131427344;
			
			// aapt resource value: 0x7f0b0011
			public const int abc_list_menu_item_radio = 2131427345;
			
			// aapt resource value: 0x7f0b0012
			public const int abc_popup_menu_header_item_layout = 2131427346;
			
			// aapt resource value: 0x7f0b0013
			public const int abc_popup_menu_item_layout = 2131427347;
			
			// aapt resource value: 0x7f0b0014
			public const int abc_screen_content_include = 2131427348;
			
			// aapt resource value: 0x7f0b0015
			public const int abc_screen_simple = 2131427349;
			
			// aapt resource value: 0x7f0b0016
			public const int abc_screen_simple_overlay_action_mode = 2131427350;
			
			// aapt resource value: 0x7f0b0017
			public const int abc_screen_toolbar = 2131427351;
			
			// aapt resource value: 0x7f0b0018
			public const int abc_search_dropdown_item_icons_2line = 2131427352;
			
			// aapt resource value: 0x7f0b0019
			public const int abc_search_view = 2131427353;
			
			// aapt resource value: 0x7f0b001a
			public const int abc_select_dialog_material = 2131427354;
			
			// aapt resource value: 0x7f0b001b
			public const int abc_tooltip = 2131427355;
			
			// aapt resource value: 0x7f0b001c
			public const int AboutView = 2131427356;
			
			// aapt resource value: 0x7f0b001f
			public const int ActionListPopupView = 2131427359;
			
			// aapt resource value: 0x7f0b0020
			public const int ActionListPopupViewItem = 2131427360;
			
			// aapt resource value: 0x7f0b001d
			public const int action_item_horizontal = 2131427357;
			
			// aapt resource value: 0x7f0b001e
			public const int action_item_vertical = 2131427358;
			
			// aapt resource value: 0x7f0b0021
			public const int activity_webview = 2131427361;
			
			// aapt resource value: 0x7f0b0022
			public const int AddRemoveFieldsDialogCell = 2131427362;
			
			// aapt resource value: 0x7f0b0023
			public const int AddRemoveFieldsDialogView = 2131427363;
			
			// aapt resource value: 0x7f0b0024
			public const int AddRemoveTagsDialogCell = 2131427364;
			
			// aapt resource value: 0x7f0b0025
			public const int AddRemoveTagsView = 2131427365;
			
			// aapt resource value: 0x7f0b0026
			public const int AddressView = 2131427366;
			
			// aapt resource value: 0x7f0b0027
			public const int AlbumLastPhotoListCell = 2131427367;
			
			// aapt resource value: 0x7f0b0028
			public const int AlbumListCell = 2131427368;
			
			// aapt resource value: 0x7f0b0029
			public const int AlbumListHeaderView = 2131427369;
			
			// aapt resource value: 0x7f0b002a
			public const int AlbumListView = 2131427370;
			
			// aapt resource value: 0x7f0b002b
			public const int AnnotationColorCell = 2131427371;
			
			// aapt resource value: 0x7f0b002c
			public const int AnnotationDetailFragment = 2131427372;
			
			// aapt resource value: 0x7f0b002d
			public const int AnnotationFragment = 2131427373;
			
			// aapt resource value: 0x7f0b002e
			public const int AnnotationListCell = 2131427374;
			
			// aapt resource value: 0x7f0b002f
			public const int AnnotationListHeaderCell = 2131427375;
			
			// aapt resource value: 0x7f0b0030
			public const int AnnotationMetadataView = 2131427376;
			
			// aapt resource value: 0x7f0b0031
			public const int AuditReasonDialogView = 2131427377;
			
			// aapt resource value: 0x7f0b0032
			public const int AutoCompleteDropDown = 2131427378;
			
			// aapt resource value: 0x7f0b003b
			public const int BarcodeScannerDialogView = 2131427387;
			
			// aapt resource value: 0x7f0b0033
			public const int bar_act = 2131427379;
			
			// aapt resource value: 0x7f0b0034
			public const int bar_annot = 2131427380;
			
			// aapt resource value: 0x7f0b0035
			public const int bar_cmd = 2131427381;
			
			// aapt resource value: 0x7f0b0036
			public const int bar_find = 2131427382;
			
			// aapt resource value: 0x7f0b0037
			public const int bar_menu_file = 2131427383;
			
			// aapt resource value: 0x7f0b0038
			public const int bar_menu_recent = 2131427384;
			
			// aapt resource value: 0x7f0b0039
			public const int bar_seek = 2131427385;
			
			// aapt resource value: 0x7f0b003a
			public const int bar_thumb_view = 2131427386;
			
			// aapt resource value: 0x7f0b003c
			public const int BriefCasePropertyDialogView = 2131427388;
			
			// aapt resource value: 0x7f0b003d
			public const int BriefCaseTemplatePropertyDialogView = 2131427389;
			
			// aapt resource value: 0x7f0b003e
			public const int browser_actions_context_menu_page = 2131427390;
			
			// aapt resource value: 0x7f0b003f
			public const int browser_actions_context_menu_row = 2131427391;
			
			// aapt resource value: 0x7f0b0040
			public const int BusinessProcessDetailFragment = 2131427392;
			
			// aapt resource value: 0x7f0b0041
			public const int BusinessProcessHistoryItemView = 2131427393;
			
			// aapt resource value: 0x7f0b0042
			public const int BusinessProcessInstructionHeaderView = 2131427394;
			
			// aapt resource value: 0x7f0b0043
			public const int BusinessProcessInstructionTopLevelItemView = 2131427395;
			
			// aapt resource value: 0x7f0b0044
			public const int BusinessProcessStartItemview = 2131427396;
			
			// aapt resource value: 0x7f0b0045
			public const int BusinessProcessStartViewFragment = 2131427397;
			
			// aapt resource value: 0x7f0b0046
			public const int BusinessProcessSubInstructionItemView = 2131427398;
			
			// aapt resource value: 0x7f0b0047
			public const int BusyCell = 2131427399;
			
			// aapt resource value: 0x7f0b0048
			public const int CameraPreviewItemView = 2131427400;
			
			// aapt resource value: 0x7f0b0049
			public const int CameraPreviewView = 2131427401;
			
			// aapt resource value: 0x7f0b004a
			public const int CameraView = 2131427402;
			
			// aapt resource value: 0x7f0b004b
			public const int CancelableProgressDialogView = 2131427403;
			
			// aapt resource value: 0x7f0b004c
			public const int ChangePasswordDialogView = 2131427404;
			
			// aapt resource value: 0x7f0b004d
			public const int CheckInFileDialogView = 2131427405;
			
			// aapt resource value: 0x7f0b004e
			public const int CheckmarkCell = 2131427406;
			
			// aapt resource value: 0x7f0b004f
			public const int CheckOutDetailDialogView = 2131427407;
			
			// aapt resource value: 0x7f0b0050
			public const int CloudImportView = 2131427408;
			
			// aapt resource value: 0x7f0b0051
			public const int ConflictFileDialogView = 2131427409;
			
			// aapt resource value: 0x7f0b0052
			public const int ConnectionView = 2131427410;
			
			// aapt resource value: 0x7f0b0053
			public const int CopyrightView = 2131427411;
			
			// aapt resource value: 0x7f0b0054
			public const int CreateLinkView = 2131427412;
			
			// aapt resource value: 0x7f0b0055
			public const int CreateSearchFieldsItemView = 2131427413;
			
			// aapt resource value: 0x7f0b0056
			public const int CreateSearchFieldsView = 2131427414;
			
			// aapt resource value: 0x7f0b0057
			public const int CreateSearchView = 2131427415;
			
			// aapt resource value: 0x7f0b0058
			public const int CreateStickyNoteDialogView = 2131427416;
			
			// aapt resource value: 0x7f0b0059
			public const int custom_dialog = 2131427417;
			
			// aapt resource value: 0x7f0b005a
			public const int DateTimePickerDialogView = 2131427418;
			
			// aapt resource value: 0x7f0b005b
			public const int design_bottom_navigation_item = 2131427419;
			
			// aapt resource value: 0x7f0b005c
			public const int design_bottom_sheet_dialog = 2131427420;
			
			// aapt resource value: 0x7f0b005d
			public const int design_layout_snackbar = 2131427421;
			
			// aapt resource value: 0x7f0b005e
			public const int design_layout_snackbar_include = 2131427422;
			
			// aapt resource value: 0x7f0b005f
			public const int design_layout_tab_icon = 2131427423;
			
			// aapt resource value: 0x7f0b0060
			public const int design_layout_tab_text = 2131427424;
			
			// aapt resource value: 0x7f0b0061
			public const int design_menu_item_action_area = 2131427425;
			
			// aapt resource value: 0x7f0b0062
			public const int design_navigation_item = 2131427426;
			
			// aapt resource value: 0x7f0b0063
			public const int design_navigation_item_header = 2131427427;
			
			// aapt resource value: 0x7f0b0064
			public const int design_navigation_item_separator = 2131427428;
			
			// aapt resource value: 0x7f0b0065
			public const int design_navigation_item_subheader = 2131427429;
			
			// aapt resource value: 0x7f0b0066
			public const int design_navigation_menu = 2131427430;
			
			// aapt resource value: 0x7f0b0067
			public const int design_navigation_menu_item = 2131427431;
			
			// aapt resource value: 0x7f0b0068
			public const int design_text_input_password_icon = 2131427432;
			
			// aapt resource value: 0x7f0b0069
			public const int DetailProcess = 2131427433;
			
			// aapt resource value: 0x7f0b006a
			public const int DigitalSignatureCell = 2131427434;
			
			// aapt resource value: 0x7f0b006b
			public const int DigitalSignatureCounterSignCell = 2131427435;
			
			// aapt resource value: 0x7f0b006c
			public const int DigitalSignatureView = 2131427436;
			
			// aapt resource value: 0x7f0b006d
			public const int DismissableMessageDialogView = 2131427437;
			
			// aapt resource value: 0x7f0b006e
			public const int dlg_annot_popup = 2131427438;
			
			// aapt resource value: 0x7f0b006f
			public const int dlg_annot_prop_comm = 2131427439;
			
			// aapt resource value: 0x7f0b0070
			public const int dlg_annot_prop_icon = 2131427440;
			
			// aapt resource value: 0x7f0b0071
			public const int dlg_annot_prop_line = 2131427441;
			
			// aapt resource value: 0x7f0b0072
			public const int dlg_annot_prop_markup = 2131427442;
			
			// aapt resource value: 0x7f0b0073
			public const int dlg_annot_signature = 2131427443;
			
			// aapt resource value: 0x7f0b0074
			public const int dlg_annot_signprop = 2131427444;
			
			// aapt resource value: 0x7f0b0075
			public const int dlg_browser = 2131427445;
			
			// aapt resource value: 0x7f0b0076
			public const int dlg_note = 2131427446;
			
			// aapt resource value: 0x7f0b0077
			public const int dlg_outline = 2131427447;
			
			// aapt resource value: 0x7f0b0078
			public const int dlg_pswd = 2131427448;
			
			// aapt resource value: 0x7f0b0079
			public const int dlg_text = 2131427449;
			
			// aapt resource value: 0x7f0b007a
			public const int DocumentationView = 2131427450;
			
			// aapt resource value: 0x7f0b007b
			public const int DocumentEdocViewer = 2131427451;
			
			// aapt resource value: 0x7f0b007c
			public const int DocumentFragment = 2131427452;
			
			// aapt resource value: 0x7f0b007d
			public const int DocumentMetadataFragment = 2131427453;
			
			// aapt resource value: 0x7f0b007e
			public const int DocumentMetadataFragmentCell = 2131427454;
			
			// aapt resource value: 0x7f0b007f
			public const int DocumentMetadataLinksCell = 2131427455;
			
			// aapt resource value: 0x7f0b0080
			public const int DocumentPageView = 2131427456;
			
			// aapt resource value: 0x7f0b0081
			public const int DocumentTileView = 2131427457;
			
			// aapt resource value: 0x7f0b0082
			public const int DocumentViewPager = 2131427458;
			
			// aapt resource value: 0x7f0b0083
			public const int DraftListingCell = 2131427459;
			
			// aapt resource value: 0x7f0b0084
			public const int DraftListingContent = 2131427460;
			
			// aapt resource value: 0x7f0b0085
			public const int EditDueDateDialogView = 2131427461;
			
			// aapt resource value: 0x7f0b0086
			public const int EdocImportOptionsDialogView = 2131427462;
			
			// aapt resource value: 0x7f0b0087
			public const int EdocPreviewView = 2131427463;
			
			// aapt resource value: 0x7f0b0088
			public const int EdocTextView = 2131427464;
			
			// aapt resource value: 0x7f0b0089
			public const int EmptyCell = 2131427465;
			
			// aapt resource value: 0x7f0b008a
			public const int expand_button = 2131427466;
			
			// aapt resource value: 0x7f0b008b
			public const int ExportBriefCaseSettingDialogView = 2131427467;
			
			// aapt resource value: 0x7f0b008c
			public const int FieldsView = 2131427468;
			
			// aapt resource value: 0x7f0b008d
			public const int FieldsViewItemTemplate = 2131427469;
			
			// aapt resource value: 0x7f0b008e
			public const int FieldsViewSupplementalSelector = 2131427470;
			
			// aapt resource value: 0x7f0b008f
			public const int FieldsViewSupplementalTitle = 2131427471;
			
			// aapt resource value: 0x7f0b0090
			public const int FieldsViewTableRowTemplate = 2131427472;
			
			// aapt resource value: 0x7f0b0091
			public const int FieldsViewTableTemplate = 2131427473;
			
			// aapt resource value: 0x7f0b0092
			public const int FieldViewTemplateSelector = 2131427474;
			
			// aapt resource value: 0x7f0b0093
			public const int FieldViewTemplateTitle = 2131427475;
			
			// aapt resource value: 0x7f0b0094
			public const int FieldViewValueItemTemplate = 2131427476;
			
			// aapt resource value: 0x7f0b0095
			public const int FingerprintDialogView = 2131427477;
			
			// aapt resource value: 0x7f0b0096
			public const int FolderListingContent = 2131427478;
			
			// aapt resource value: 0x7f0b0097
			public const int FolderListingFragment = 2131427479;
			
			// aapt resource value: 0x7f0b0098
			public const int FolderPickerDialogCell = 2131427480;
			
			// aapt resource value: 0x7f0b0099
			public const int FolderPickerDialogView = 2131427481;
			
			// aapt resource value: 0x7f0b009a
			public const int FormActionItemCell = 2131427482;
			
			// aapt resource value: 0x7f0b009b
			public const int FormAttachmentView = 2131427483;
			
			// aapt resource value: 0x7f0b009c
			public const int FormListingBusyGridViewCell = 2131427484;
			
			// aapt resource value: 0x7f0b009d
			public const int FormListingCell = 2131427485;
			
			// aapt resource value: 0x7f0b009e
			public const int FormListingContent = 2131427486;
			
			// aapt resource value: 0x7f0b009f
			public const int FormListingGridViewCell = 2131427487;
			
			// aapt resource value: 0x7f0b00a0
			public const int FormReassignCompletionHintView = 2131427488;
			
			// aapt resource value: 0x7f0b00a1
			public const int FormReassignFilteredUserCell = 2131427489;
			
			// aapt resource value: 0x7f0b00a2
			public const int FormReassignSelectedUserCell = 2131427490;
			
			// aapt resource value: 0x7f0b00a3
			public const int FormReassignView = 2131427491;
			
			// aapt resource value: 0x7f0b00a4
			public const int FormView = 2131427492;
			
			// aapt resource value: 0x7f0b00a5
			public const int FragmentContainerView = 2131427493;
			
			// aapt resource value: 0x7f0b00a6
			public const int FullLoginDialogView = 2131427494;
			
			// aapt resource value: 0x7f0b00a7
			public const int GeoLocationPickerDialogView = 2131427495;
			
			// aapt resource value: 0x7f0b00a8
			public const int HelpView = 2131427496;
			
			// aapt resource value: 0x7f0b00a9
			public const int HomeMenu = 2131427497;
			
			// aapt resource value: 0x7f0b00aa
			public const int HomeMenuCell = 2131427498;
			
			// aapt resource value: 0x7f0b00ab
			public const int HomeMenuHeaderCell = 2131427499;
			
			// aapt resource value: 0x7f0b00ac
			public const int HomeView = 2131427500;
			
			// aapt resource value: 0x7f0b00ad
			public const int horiz_separator = 2131427501;
			
			// aapt resource value: 0x7f0b00af
			public const int ImageDialogView = 2131427503;
			
			// aapt resource value: 0x7f0b00ae
			public const int image_frame = 2131427502;
			
			// aapt resource value: 0x7f0b00b0
			public const int InstanceDetailEntryCell = 2131427504;
			
			// aapt resource value: 0x7f0b00b1
			public const int InstanceHistoryEntryCell = 2131427505;
			
			// aapt resource value: 0x7f0b00b2
			public const int InstanceHistoryStatusCell = 2131427506;
			
			// aapt resource value: 0x7f0b00b3
			public const int InstanceHistorySubStepCell = 2131427507;
			
			// aapt resource value: 0x7f0b00b4
			public const int InstanceInformationView = 2131427508;
			
			// aapt resource value: 0x7f0b00b5
			public const int InstanceSummaryCommandCell = 2131427509;
			
			// aapt resource value: 0x7f0b00b6
			public const int InstanceSummaryEntryCell = 2131427510;
			
			// aapt resource value: 0x7f0b00b7
			public const int InstanceSummaryValueCell = 2131427511;
			
			// aapt resource value: 0x7f0b00be
			public const int ItemLayout = 2131427518;
			
			// aapt resource value: 0x7f0b00b8
			public const int item_bookmark = 2131427512;
			
			// aapt resource value: 0x7f0b00b9
			public const int item_dir_list = 2131427513;
			
			// aapt resource value: 0x7f0b00ba
			public const int item_file_grid = 2131427514;
			
			// aapt resource value: 0x7f0b00bb
			public const int item_file_list = 2131427515;
			
			// aapt resource value: 0x7f0b00bc
			public const int item_outline = 2131427516;
			
			// aapt resource value: 0x7f0b00bd
			public const int item_page = 2131427517;
			
			// aapt resource value: 0x7f0b00bf
			public const int LibraryListCell = 2131427519;
			
			// aapt resource value: 0x7f0b00c0
			public const int LibraryListContent = 2131427520;
			
			// aapt resource value: 0x7f0b00c1
			public const int LibraryListingContent = 2131427521;
			
			// aapt resource value: 0x7f0b00c2
			public const int LibraryPickerDialogCell = 2131427522;
			
			// aapt resource value: 0x7f0b00c3
			public const int LibraryPickerDialogView = 2131427523;
			
			// aapt resource value: 0x7f0b00c4
			public const int LinksView = 2131427524;
			
			// aapt resource value: 0x7f0b00c5
			public const int LinksViewCell = 2131427525;
			
			// aapt resource value: 0x7f0b00c6
			public const int LinksViewPropertyCell = 2131427526;
			
			// aapt resource value: 0x7f0b00c7
			public const int ListPickerDialogView = 2131427527;
			
			// aapt resource value: 0x7f0b00c8
			public const int LocalFileListingView = 2131427528;
			
			// aapt resource value: 0x7f0b00c9
			public const int LocationVolumeView = 2131427529;
			
			// aapt resource value: 0x7f0b00ca
			public const int MainActivity = 2131427530;
			
			// aapt resource value: 0x7f0b00cb
			public const int MainInstanceListingCell = 2131427531;
			
			// aapt resource value: 0x7f0b00cc
			public const int MainInstanceListingContent = 2131427532;
			
			// aapt resource value: 0x7f0b00cd
			public const int MainInstanceListingFooterView = 2131427533;
			
			// aapt resource value: 0x7f0b00ce
			public const int MainInstanceListingHeaderCell = 2131427534;
			
			// aapt resource value: 0x7f0b00cf
			public const int MapLayerCell = 2131427535;
			
			// aapt resource value: 0x7f0b00d0
			public const int MapLayerView = 2131427536;
			
			// aapt resource value: 0x7f0b00d1
			public const int MapListingContent = 2131427537;
			
			// aapt resource value: 0x7f0b00d2
			public const int MapListPickerDialogCell = 2131427538;
			
			// aapt resource value: 0x7f0b00d3
			public const int MapSearchListingCell = 2131427539;
			
			// aapt resource value: 0x7f0b00d4
			public const int MessageDialogView = 2131427540;
			
			// aapt resource value: 0x7f0b00d5
			public const int MetadataFragment = 2131427541;
			
			// aapt resource value: 0x7f0b00d6
			public const int mtrl_layout_snackbar = 2131427542;
			
			// aapt resource value: 0x7f0b00d7
			public const int mtrl_layout_snackbar_include = 2131427543;
			
			// aapt resource value: 0x7f0b00d8
			public const int NativeListPickerDialogView = 2131427544;
			
			// aapt resource value: 0x7f0b00d9
			public const int NewDocumentItemView = 2131427545;
			
			// aapt resource value: 0x7f0b00da
			public const int NewDocumentView = 2131427546;
			
			// aapt resource value: 0x7f0b00db
			public const int NormalEntryListingCell = 2131427547;
			
			// aapt resource value: 0x7f0b00dc
			public const int NormalOldEntryListingCell = 2131427548;
			
			// aapt resource value: 0x7f0b00dd
			public const int notification_action = 2131427549;
			
			// aapt resource value: 0x7f0b00de
			public const int notification_action_tombstone = 2131427550;
			
			// aapt resource value: 0x7f0b00df
			public const int notification_media_action = 2131427551;
			
			// aapt resource value: 0x7f0b00e0
			public const int notification_media_cancel_action = 2131427552;
			
			// aapt resource value: 0x7f0b00e1
			public const int notification_template_big_media = 2131427553;
			
			// aapt resource value: 0x7f0b00e2
			public const int notification_template_big_media_custom = 2131427554;
			
			// aapt resource value: 0x7f0b00e3
			public const int notification_template_big_media_narrow = 2131427555;
			
			// aapt resource value: 0x7f0b00e4
			public const int notification_template_big_media_narrow_custom = 2131427556;
			
			// aapt resource value: 0x7f0b00e5
			public const int notification_template_custom_big = 2131427557;
			
			// aapt resource value: 0x7f0b00e6
			public const int notification_template_icon_group = 2131427558;
			
			// aapt resource value: 0x7f0b00e7
			public const int notification_template_lines_media = 2131427559;
			
			// aapt resource value: 0x7f0b00e8
			public const int notification_template_media = 2131427560;
			
			// aapt resource value: 0x7f0b00e9
			public const int notification_template_media_custom = 2131427561;
			
			// aapt resource value: 0x7f0b00ea
			public const int notification_template_part_chronometer = 2131427562;
			
			// aapt resource value: 0x7f0b00eb
			public const int notification_template_part_time = 2131427563;
			
			// aapt resource value: 0x7f0b00ec
			public const int NumberBoxDialogView = 2131427564;
			
			// aapt resource value: 0x7f0b00ed
			public const int OfflineFileListingContent = 2131427565;
			
			// aapt resource value: 0x7f0b00ee
			public const int OfflineFilePickerDialogCell = 2131427566;
			
			// aapt resource value: 0x7f0b00ef
			public const int OfflineFilePickerDialogView = 2131427567;
			
			// aapt resource value: 0x7f0b00f0
			public const int OfflineFormInstanceListingCell = 2131427568;
			
			// aapt resource value: 0x7f0b00f1
			public const int OfflineFormInstanceListingContent = 2131427569;
			
			// aapt resource value: 0x7f0b00f2
			public const int OfflineFormListingCell = 2131427570;
			
			// aapt resource value: 0x7f0b00f3
			public const int OfflineFormListingContent = 2131427571;
			
			// aapt resource value: 0x7f0b00f4
			public const int OfflineListingCell = 2131427572;
			
			// aapt resource value: 0x7f0b00f5
			public const int OfflineListingContent = 2131427573;
			
			// aapt resource value: 0x7f0b00f6
			public const int OnBoardingView = 2131427574;
			
			// aapt resource value: 0x7f0b00f7
			public const int PasscodeDialogView = 2131427575;
			
			// aapt resource value: 0x7f0b00f8
			public const int PasswordSettingDialog = 2131427576;
			
			// aapt resource value: 0x7f0b0103
			public const int PdfPasswordDialogView = 2131427587;
			
			// aapt resource value: 0x7f0b0104
			public const int PDFPopupCombo = 2131427588;
			
			// aapt resource value: 0x7f0b0105
			public const int PDFPopupEdit = 2131427589;
			
			// aapt resource value: 0x7f0b00f9
			public const int pdf_files = 2131427577;
			
			// aapt resource value: 0x7f0b00fa
			public const int pdf_fragment = 2131427578;
			
			// aapt resource value: 0x7f0b00fb
			public const int pdf_gllayout = 2131427579;
			
			// aapt resource value: 0x7f0b00fc
			public const int pdf_layout = 2131427580;
			
			// aapt resource value: 0x7f0b00fd
			public const int pdf_main = 2131427581;
			
			// aapt resource value: 0x7f0b00fe
			public const int pdf_nav = 2131427582;
			
			// aapt resource value: 0x7f0b00ff
			public const int pdf_navigate = 2131427583;
			
			// aapt resource value: 0x7f0b0100
			public const int pdf_pages = 2131427584;
			
			// aapt resource value: 0x7f0b0101
			public const int pdf_recent = 2131427585;
			
			// aapt resource value: 0x7f0b0102
			public const int pdf_thumb_grid_view = 2131427586;
			
			// aapt resource value: 0x7f0b0106
			public const int PhotoListCell = 2131427590;
			
			// aapt resource value: 0x7f0b0107
			public const int PhotoListHeaderView = 2131427591;
			
			// aapt resource value: 0x7f0b0108
			public const int PhotoListView = 2131427592;
			
			// aapt resource value: 0x7f0b0109
			public const int PhotoPreviewItemView = 2131427593;
			
			// aapt resource value: 0x7f0b010a
			public const int PhotoPreviewView = 2131427594;
			
			// aapt resource value: 0x7f0b010b
			public const int place_autocomplete_fragment = 2131427595;
			
			// aapt resource value: 0x7f0b010c
			public const int place_autocomplete_item_powered_by_google = 2131427596;
			
			// aapt resource value: 0x7f0b010d
			public const int place_autocomplete_item_prediction = 2131427597;
			
			// aapt resource value: 0x7f0b010e
			public const int place_autocomplete_progress = 2131427598;
			
			// aapt resource value: 0x7f0b010f
			public const int places_autocomplete_error_text = 2131427599;
			
			// aapt resource value: 0x7f0b0110
			public const int places_autocomplete_fragment = 2131427600;
			
			// aapt resource value: 0x7f0b0111
			public const int places_autocomplete_item_powered_by_google = 2131427601;
			
			// aapt resource value: 0x7f0b0112
			public const int places_autocomplete_item_prediction = 2131427602;
			
			// aapt resource value: 0x7f0b0113
			public const int places_autocomplete_main_fullscreen = 2131427603;
			
			// aapt resource value: 0x7f0b0114
			public const int places_autocomplete_main_overlay = 2131427604;
			
			// aapt resource value: 0x7f0b0115
			public const int places_autocomplete_progress = 2131427605;
			
			// aapt resource value: 0x7f0b0116
			public const int places_autocomplete_search_bar = 2131427606;
			
			// aapt resource value: 0x7f0b0117
			public const int pop_annot = 2131427607;
			
			// aapt resource value: 0x7f0b0118
			public const int pop_bookmark_menu = 2131427608;
			
			// aapt resource value: 0x7f0b0119
			public const int pop_color = 2131427609;
			
			// aapt resource value: 0x7f0b011a
			public const int pop_combo = 2131427610;
			
			// aapt resource value: 0x7f0b011b
			public const int pop_edit = 2131427611;
			
			// aapt resource value: 0x7f0b011c
			public const int pop_icon_attach = 2131427612;
			
			// aapt resource value: 0x7f0b011d
			public const int pop_icon_text = 2131427613;
			
			// aapt resource value: 0x7f0b011e
			public const int pop_lhead = 2131427614;
			
			// aapt resource value: 0x7f0b011f
			public const int pop_lstyle = 2131427615;
			
			// aapt resource value: 0x7f0b0120
			public const int pop_more = 2131427616;
			
			// aapt resource value: 0x7f0b0121
			public const int pop_view = 2131427617;
			
			// aapt resource value: 0x7f0b0122
			public const int popup_horizontal = 2131427618;
			
			// aapt resource value: 0x7f0b0123
			public const int popup_vertical = 2131427619;
			
			// aapt resource value: 0x7f0b0124
			public const int preference = 2131427620;
			
			// aapt resource value: 0x7f0b0125
			public const int preference_category = 2131427621;
			
			// aapt resource value: 0x7f0b0126
			public const int preference_category_material = 2131427622;
			
			// aapt resource value: 0x7f0b0127
			public const int preference_dialog_edittext = 2131427623;
			
			// aapt resource value: 0x7f0b0128
			public const int preference_dropdown = 2131427624;
			
			// aapt resource value: 0x7f0b0129
			public const int preference_dropdown_material = 2131427625;
			
			// aapt resource value: 0x7f0b012a
			public const int preference_information = 2131427626;
			
			// aapt resource value: 0x7f0b012b
			public const int preference_information_material = 2131427627;
			
			// aapt resource value: 0x7f0b012c
			public const int preference_list_fragment = 2131427628;
			
			// aapt resource value: 0x7f0b012d
			public const int preference_material = 2131427629;
			
			// aapt resource value: 0x7f0b012e
			public const int preference_recyclerview = 2131427630;
			
			// aapt resource value: 0x7f0b012f
			public const int preference_widget_checkbox = 2131427631;
			
			// aapt resource value: 0x7f0b0130
			public const int preference_widget_seekbar = 2131427632;
			
			// aapt resource value: 0x7f0b0131
			public const int preference_widget_seekbar_material = 2131427633;
			
			// aapt resource value: 0x7f0b0132
			public const int preference_widget_switch = 2131427634;
			
			// aapt resource value: 0x7f0b0133
			public const int preference_widget_switch_compat = 2131427635;
			
			// aapt resource value: 0x7f0b0134
			public const int ProcessingProfileView = 2131427636;
			
			// aapt resource value: 0x7f0b0135
			public const int ProgressDialogView = 2131427637;
			
			// aapt resource value: 0x7f0b0136
			public const int ProgressSpinnerView = 2131427638;
			
			// aapt resource value: 0x7f0b0137
			public const int PropertyFragment = 2131427639;
			
			// aapt resource value: 0x7f0b0138
			public const int PropertyFragmentCell = 2131427640;
			
			// aapt resource value: 0x7f0b0139
			public const int RadioListDialogView = 2131427641;
			
			// aapt resource value: 0x7f0b013a
			public const int RecentListingContent = 2131427642;
			
			// aapt resource value: 0x7f0b013b
			public const int RecentSearchCell = 2131427643;
			
			// aapt resource value: 0x7f0b013c
			public const int RecentSearchListingView = 2131427644;
			
			// aapt resource value: 0x7f0b013d
			public const int RecycleBinListingContent = 2131427645;
			
			// aapt resource value: 0x7f0b013e
			public const int RecycledItemPropertyFragment = 2131427646;
			
			// aapt resource value: 0x7f0b013f
			public const int ReleaseTaskConfirmDialogView = 2131427647;
			
			// aapt resource value: 0x7f0b0140
			public const int SavedSearchCell = 2131427648;
			
			// aapt resource value: 0x7f0b0141
			public const int SavedSearchListingView = 2131427649;
			
			// aapt resource value: 0x7f0b0142
			public const int SaveSearchDialogView = 2131427650;
			
			// aapt resource value: 0x7f0b0143
			public const int SearchButtonCell = 2131427651;
			
			// aapt resource value: 0x7f0b0144
			public const int SearchListingCell = 2131427652;
			
			// aapt resource value: 0x7f0b0145
			public const int SearchListingOptionView = 2131427653;
			
			// aapt resource value: 0x7f0b0146
			public const int SearchListingView = 2131427654;
			
			// aapt resource value: 0x7f0b0147
			public const int SearchResultCell = 2131427655;
			
			// aapt resource value: 0x7f0b0148
			public const int SearchResultListingView = 2131427656;
			
			// aapt resource value: 0x7f0b0149
			public const int SecureShareDetailsListCell = 2131427657;
			
			// aapt resource value: 0x7f0b014a
			public const int SecureShareDetailsView = 2131427658;
			
			// aapt resource value: 0x7f0b014b
			public const int SecureShareDialogListCell = 2131427659;
			
			// aapt resource value: 0x7f0b014c
			public const int SecureShareDialogView = 2131427660;
			
			// aapt resource value: 0x7f0b014d
			public const int select_dialog_item_material = 2131427661;
			
			// aapt resource value: 0x7f0b014e
			public const int select_dialog_multichoice_material = 2131427662;
			
			// aapt resource value: 0x7f0b014f
			public const int select_dialog_singlechoice_material = 2131427663;
			
			// aapt resource value: 0x7f0b0150
			public const int SettingsView = 2131427664;
			
			// aapt resource value: 0x7f0b0151
			public const int SettingsViewCompoundButton = 2131427665;
			
			// aapt resource value: 0x7f0b0152
			public const int SharedListingCell = 2131427666;
			
			// aapt resource value: 0x7f0b0153
			public const int SharedListingContent = 2131427667;
			
			// aapt resource value: 0x7f0b0154
			public const int SignatureView = 2131427668;
			
			// aapt resource value: 0x7f0b0155
			public const int SignDocumentView = 2131427669;
			
			// aapt resource value: 0x7f0b0156
			public const int SinglePhotoPreviewView = 2131427670;
			
			// aapt resource value: 0x7f0b0157
			public const int slidingmenumain = 2131427671;
			
			// aapt resource value: 0x7f0b0158
			public const int SplashScreen = 2131427672;
			
			// aapt resource value: 0x7f0b0159
			public const int StampListPickerDialogCell = 2131427673;
			
			// aapt resource value: 0x7f0b015a
			public const int StarredListingContent = 2131427674;
			
			// aapt resource value: 0x7f0b015b
			public const int StartTrackVersionDialogView = 2131427675;
			
			// aapt resource value: 0x7f0b015c
			public const int StickyNoteHistoryView = 2131427676;
			
			// aapt resource value: 0x7f0b015d
			public const int StickyNoteHistoryViewCell = 2131427677;
			
			// aapt resource value: 0x7f0b015e
			public const int StopTrackVersionDialogView = 2131427678;
			
			// aapt resource value: 0x7f0b015f
			public const int support_simple_spinner_dropdown_item = 2131427679;
			
			// aapt resource value: 0x7f0b0160
			public const int SwitchViewPickerDialogCell = 2131427680;
			
			// aapt resource value: 0x7f0b0161
			public const int TACDialogView = 2131427681;
			
			// aapt resource value: 0x7f0b0162
			public const int TagCompletionHintView = 2131427682;
			
			// aapt resource value: 0x7f0b0163
			public const int tagfiltercell = 2131427683;
			
			// aapt resource value: 0x7f0b0164
			public const int TaskListCell = 2131427684;
			
			// aapt resource value: 0x7f0b0165
			public const int TaskListingContent = 2131427685;
			
			// aapt resource value: 0x7f0b0166
			public const int TeamListingCell = 2131427686;
			
			// aapt resource value: 0x7f0b0167
			public const int TeamListingView = 2131427687;
			
			// aapt resource value: 0x7f0b0168
			public const int TeamListPickerDialogCell = 2131427688;
			
			// aapt resource value: 0x7f0b0169
			public const int TemplatePickerDialogCell = 2131427689;
			
			// aapt resource value: 0x7f0b016a
			public const int TemplatePickerDialogView = 2131427690;
			
			// aapt resource value: 0x7f0b016b
			public const int TemplateSelectionCell = 2131427691;
			
			// aapt resource value: 0x7f0b016c
			public const int TemplateSelectionDialogView = 2131427692;
			
			// aapt resource value: 0x7f0b016d
			public const int TextboxDialogView = 2131427693;
			
			// aapt resource value: 0x7f0b016e
			public const int TextDetailListPickerDialogCell = 2131427694;
			
			// aapt resource value: 0x7f0b016f
			public const int TextFontListPickerDialogCell = 2131427695;
			
			// aapt resource value: 0x7f0b0170
			public const int TextListPickerDialogCell = 2131427696;
			
			// aapt resource value: 0x7f0b0171
			public const int ThirdPartyView = 2131427697;
			
			// aapt resource value: 0x7f0b0172
			public const int ThumbnailCell = 2131427698;
			
			// aapt resource value: 0x7f0b0173
			public const int ToastView = 2131427699;
			
			// aapt resource value: 0x7f0b0174
			public const int UploadEdocPropertyView = 2131427700;
			
			// aapt resource value: 0x7f0b0175
			public const int UploadListingCell = 2131427701;
			
			// aapt resource value: 0x7f0b0176
			public const int UploadListingContent = 2131427702;
			
			// aapt resource value: 0x7f0b0177
			public const int UserNamePasswordDialogView = 2131427703;
			
			// aapt resource value: 0x7f0b0178
			public const int VersionHistoryFragment = 2131427704;
			
			// aapt resource value: 0x7f0b0179
			public const int VersionHistoryFragmentCell = 2131427705;
			
			// aapt resource value: 0x7f0b017a
			public const int VersionView = 2131427706;
			
			// aapt resource value: 0x7f0b017b
			public const int WebBrowserView = 2131427707;
			
			// aapt resource value: 0x7f0b017c
			public const int WidgetLoadingView = 2131427708;
			
			// aapt resource value: 0x7f0b017d
			public const int WidgetView = 2131427709;
			
			// aapt resource value: 0x7f0b017e
			public const int WorkerResumeListingContent = 2131427710;
			
			// aapt resource value: 0x7f0b017f
			public const int zxingscanneractivitylayout = 2131427711;
			
			// aapt resource value: 0x7f0b0180
			public const int zxingscannerfragmentlayout = 2131427712;
			
			/// <summary>
			/// Runs once, only when a non-constant static member is touched. Inflating a layout
			/// through one of the constants above does not trigger it, because the value is
			/// compiled into the caller.
			/// </summary>
			static Layout()
			{
				// Updates library resource fields to this app's layout IDs, so that library code
				// inflates the layouts packaged in this app.
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// Prevents instances of this ID holder.
			/// </summary>
			private Layout()
			{
			}
		}
		
		/// <summary>
		/// IDs of raw assets that are opened as streams by resource ID, with type byte 0x0c. For
		/// example, 0x7f0c0000 = 2131492864, and umaps is 0x7f0c0015 = 2131492864 + 21 =
		/// 2131492885. Renaming an asset file renames its constant here, and removing one shifts
		/// the IDs that follow it.
		/// </summary>
		public partial class Raw
		{
			
			// aapt resource value: 0x7f0c0000
			public const int amiri_regular = 2131492864;
			
			// aapt resource value: 0x7f0c0001
			public const int arimo = 2131492865;
			
			// aapt resource value: 0x7f0c0002
			public const int arimob = 2131492866;
			
			// aapt resource value: 0x7f0c0003
			public const int arimobi = 2131492867;
			
			// aapt resource value: 0x7f0c0004
			public const int arimoi = 2131492868;
			
			// aapt resource value: 0x7f0c0005
			public const int cmaps = 2131492869;
			
			// aapt resource value: 0x7f0c0006
			public const int cmyk_rgb = 2131492870;
			
			// aapt resource value: 0x7f0c0007
			public const int cousine = 2131492871;
			
			// aapt resource value: 0x7f0c0008
			public const int cousineb = 2131492872;
			
			// aapt resource value: 0x7f0c0009
			public const int cousinebi = 2131492873;
			
			// aapt resource value: 0x7f0c000a
			public const int cousinei = 2131492874;
			
			// aapt resource value: 0x7f0c000b
			public const int droidsanschinese = 2131492875;
			
			// aapt resource value: 0x7f0c000c
			public const int places_keep = 2131492876;
			
			// aapt resource value: 0x7f0c000d
			public const int lormevik_test = 2131492877;
			
			// aapt resource value: 0x7f0c000e
			public const int rdf013 = 2131492878;
			
			// aapt resource value: 0x7f0c000f
			public const int style_dark = 2131492879;
			
			// aapt resource value: 0x7f0c0010
			public const int symbol = 2131492880;
			
			// aapt resource value: 0x7f0c0011
			public const int texgy = 2131492881;
			
			// aapt resource value: 0x7f0c0012
			public const int texgyb = 2131492882;
			
			// aapt resource value: 0x7f0c0013
			public const int texgybi = 2131492883;
			
			// aapt resource value: 0x7f0c0014
			public const int texgyi = 2131492884;
			
			// aapt resource value: 0x7f0c0015
			public const int umaps = 2131492885;
			
			/// <summary>
			/// Same one-time static initialization as the other nested classes. Reading a const
			/// field does not run it.
			/// </summary>
			static Raw()
			{
				// Updates library resource fields to the raw asset IDs that apply in this app.
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// Prevents instances of this ID holder.
			/// </summary>
			private Raw()
			{
			}
		}
	}
}
#pragma warning restore 1591
