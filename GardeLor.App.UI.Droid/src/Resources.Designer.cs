#pragma warning disable 1591

namespace GardeLor.App.UI.Droid {
	
	
	public partial class Resource {
		
		public partial class String {
			public const int abc_action_bar_home_description = 2131689480;
			
			public const int abc_action_bar_up_description = 2131689481;
			
			public const int abc_action_menu_overflow_description = 2131689482;
			
			public const int abc_action_mode_done = 2131689483;
			
			public const int abc_activitychooserview_choose_application = 2131689485;
			
			public const int abc_activity_chooser_view_see_all = 2131689484;
			
			public const int abc_capital_off = 2131689486;
			
			public const int abc_capital_on = 2131689487;
			
			public const int abc_menu_alt_shortcut_label = 2131689488;
			
			public const int abc_menu_ctrl_shortcut_label = 2131689489;
			
			public const int abc_menu_delete_shortcut_label = 2131689490;
			
			public const int abc_menu_enter_shortcut_label = 2131689491;
			
			public const int abc_menu_function_shortcut_label = 2131689492;
			
			public const int abc_menu_meta_shortcut_label = 2131689493;
			
			public const int abc_menu_shift_shortcut_label = 2131689494;
			
			public const int abc_menu_space_shortcut_label = 2131689495;
			
			public const int abc_menu_sym_shortcut_label = 2131689496;
			
			public const int abc_prepend_shortcut_label = 2131689497;
			
			public const int abc_searchview_description_clear = 2131689499;
			
			public const int abc_searchview_description_query = 2131689500;
			
			public const int abc_searchview_description_search = 2131689501;
			
			public const int abc_searchview_description_submit = 2131689502;
			
			public const int abc_searchview_description_voice = 2131689503;
			
			public const int abc_search_hint = 2131689498;
			
			public const int abc_shareactionprovider_share_with = 2131689504;
			
			public const int abc_shareactionprovider_share_with_application = 2131689505;
			
			public const int abc_toolbar_collapse_description = 2131689506;
			
			public const int aboutView_title = 2131689507;
			
			public const int about_address1 = 2131689508;
			
			public const int about_address2 = 2131689509;
			
			public const int about_app_info_header = 2131689510;
			
			public const int about_company = 2131689511;
			
			public const int about_company_board = 2131689512;
			
			public const int about_company_hrb = 2131689513;
			
			public const int about_link = 2131689514;
			
			public const int about_publisher = 2131689515;
			
			public const int account_management_title = 2131689516;
			
			public const int action_about = 2131689517;
			
			public const int action_add = 2131689518;
			
			public const int action_addsmap = 2131689519;
			
			public const int action_brick_dssb_accept = 2131689520;
			
			public const int action_brick_dssb_remove = 2131689521;
			
			public const int action_brick_dssb_replace = 2131689522;
			
			public const int action_change_device = 2131689523;
			
			public const int action_clear = 2131689524;
			
			public const int action_delete = 2131689525;
			
			public const int action_delete_draft = 2131689526;
			
			public const int action_deregister = 2131689527;
			
			public const int action_download_pdf = 2131689528;
			
			public const int action_download_preview_pdf = 2131689529;
			
			public const int action_forward_task = 2131689530;
			
			public const int action_registerdevice = 2131689531;
			
			public const int action_reload = 2131689532;
			
			public const int action_remove = 2131689533;
			
			public const int action_rename_draft = 2131689534;
			
			public const int action_reopen = 2131689535;
			
			public const int action_reset = 2131689536;
			
			public const int action_reset_input = 2131689537;
			
			public const int action_restart = 2131689538;
			
			public const int action_save_as_draft = 2131689539;
			
			public const int action_send = 2131689540;
			
			public const int action_send_as_task = 2131689541;
			
			public const int action_settings = 2131689542;
			
			public const int action_showAccountView = 2131689543;
			
			public const int action_unassign_task = 2131689544;
			
			public const int appbar_scrolling_view_behavior = 2131689545;
			
			public const int ApplicationName = 2131689472;
			
			public const int bottom_sheet_behavior = 2131689546;
			
			public const int brick_attachment_delete = 2131689547;
			
			public const int brick_attachment_replace = 2131689548;
			
			public const int brick_attachment_select = 2131689549;
			
			public const int brick_audioRecord_delete = 2131689550;
			
			public const int brick_calculated_popover_activateLink = 2131689551;
			
			public const int brick_datarecordselect_elementCount = 2131689552;
			
			public const int brick_datarecordselect_foundInInvisibleColumn = 2131689553;
			
			public const int brick_datarecordselect_moreColumnsAvailable = 2131689554;
			
			public const int brick_datarecordselect_nothingFound = 2131689555;
			
			public const int brick_datarecordselect_nothingFoundIcon = 2131689556;
			
			public const int brick_datarecordselect_remove = 2131689557;
			
			public const int brick_datarecordselect_replace = 2131689558;
			
			public const int brick_datarecordselect_searchHint = 2131689559;
			
			public const int brick_datarecordselect_select = 2131689560;
			
			public const int brick_datarecordselect_select_direct = 2131689561;
			
			public const int brick_date_beforeIcon = 2131689562;
			
			public const int brick_date_beforeIcon_time = 2131689563;
			
			public const int brick_date_empty_datetime_text = 2131689565;
			
			public const int brick_date_empty_date_text = 2131689564;
			
			public const int brick_date_empty_time_text = 2131689566;
			
			public const int brick_gpsposition_abort = 2131689567;
			
			public const int brick_gpsposition_capturing_position = 2131689568;
			
			public const int brick_gpsposition_delete = 2131689569;
			
			public const int brick_gpsposition_determine = 2131689570;
			
			public const int brick_gpsposition_failed = 2131689571;
			
			public const int brick_gpsposition_open_map = 2131689572;
			
			public const int brick_gpsposition_replace = 2131689573;
			
			public const int brick_gpsposition_unknown = 2131689574;
			
			public const int brick_group_icon = 2131689575;
			
			public const int brick_group_to_detailview = 2131689576;
			
			public const int brick_input_fullscreen_icon = 2131689577;
			
			public const int brick_mail_select_icon = 2131689578;
			
			public const int brick_multiselect_arrow = 2131689579;
			
			public const int brick_multiselect_delete = 2131689580;
			
			public const int brick_multiselect_empty = 2131689581;
			
			public const int brick_number_hint_decimal = 2131689582;
			
			public const int brick_number_hint_integer = 2131689583;
			
			public const int brick_photo_annotate = 2131689584;
			
			public const int brick_photo_delete = 2131689585;
			
			public const int brick_photo_error_fileloading = 2131689586;
			
			public const int brick_photo_initial_choose = 2131689587;
			
			public const int brick_photo_initial_take = 2131689588;
			
			public const int brick_photo_menu = 2131689589;
			
			public const int brick_rating_icon = 2131689590;
			
			public const int brick_rating_initial = 2131689591;
			
			public const int brick_recordaudio_initial = 2131689592;
			
			public const int brick_recordaudio_stop_dialog_button_negative = 2131689593;
			
			public const int brick_recordaudio_stop_dialog_button_positive = 2131689594;
			
			public const int brick_recordaudio_stop_dialog_message = 2131689595;
			
			public const int brick_recordaudio_stop_dialog_title = 2131689596;
			
			public const int brick_redo = 2131689597;
			
			public const int brick_repeatgroup_add_icon = 2131689598;
			
			public const int brick_repeatgroup_failure = 2131689599;
			
			public const int brick_repeatgroup_next_icon = 2131689600;
			
			public const int brick_repeatgroup_previous_icon = 2131689601;
			
			public const int brick_scancode_copy = 2131689602;
			
			public const int brick_scancode_delete = 2131689603;
			
			public const int brick_scancode_icon = 2131689604;
			
			public const int brick_scancode_replace = 2131689605;
			
			public const int brick_scancode_scan = 2131689606;
			
			public const int brick_scancode_scanned = 2131689607;
			
			public const int brick_scancode_validation_failed = 2131689608;
			
			public const int brick_select_arrow = 2131689609;
			
			public const int brick_select_delete = 2131689610;
			
			public const int brick_select_dropdown_placeholder = 2131689611;
			
			public const int brick_select_placeholder = 2131689612;
			
			public const int brick_signature_delete = 2131689613;
			
			public const int brick_signature_initial = 2131689614;
			
			public const int brick_signature_initial_take = 2131689615;
			
			public const int brick_sketch_delete = 2131689616;
			
			public const int brick_sketch_delete_icon = 2131689617;
			
			public const int brick_sketch_icon = 2131689618;
			
			public const int brick_sketch_initial_take = 2131689619;
			
			public const int brick_sketch_menu = 2131689620;
			
			public const int brick_sketch_redo_icon = 2131689621;
			
			public const int brick_sketch_take = 2131689622;
			
			public const int brick_sketch_undo_icon = 2131689623;
			
			public const int brick_timestamp_captured_time = 2131689624;
			
			public const int brick_timestamp_delete = 2131689625;
			
			public const int brick_timestamp_determine = 2131689626;
			
			public const int brick_timestamp_icon = 2131689627;
			
			public const int brick_timestamp_replace = 2131689628;
			
			public const int character_counter_content_description = 2131689629;
			
			public const int character_counter_overflowed_content_description = 2131689630;
			
			public const int character_counter_pattern = 2131689631;
			
			public const int chip_text = 2131689632;
			
			public const int clear_text_end_icon_content_description = 2131689633;
			
			public const int collapse_textview_text = 2131689634;
			
			public const int common_google_play_services_enable_button = 2131689635;
			
			public const int common_google_play_services_enable_text = 2131689636;
			
			public const int common_google_play_services_enable_title = 2131689637;
			
			public const int common_google_play_services_install_button = 2131689638;
			
			public const int common_google_play_services_install_text = 2131689639;
			
			public const int common_google_play_services_install_title = 2131689640;
			
			public const int common_google_play_services_notification_channel_name = 2131689641;
			
			public const int common_google_play_services_notification_ticker = 2131689642;
			
			public const int common_google_play_services_unknown_issue = 2131689643;
			
			public const int common_google_play_services_unsupported_text = 2131689644;
			
			public const int common_google_play_services_update_button = 2131689645;
			
			public const int common_google_play_services_update_text = 2131689646;
			
			public const int common_google_play_services_update_title = 2131689647;
			
			public const int common_google_play_services_updating_text = 2131689648;
			
			public const int common_google_play_services_wear_update_text = 2131689649;
			
			public const int common_open_on_phone = 2131689650;
			
			public const int common_signin_button_text = 2131689651;
			
			public const int common_signin_button_text_long = 2131689652;
			
			public const int control_qrSearchView_clearIcon = 2131689653;
			
			public const int control_searchView_clearIcon = 2131689654;
			
			public const int control_timeedittext_format = 2131689655;
			
			public const int copy = 2131689656;
			
			public const int copy_toast_msg = 2131689657;
			
			public const int default_web_client_id = 2131689658;
			
			public const int deviceTooOld_message = 2131689659;
			
			public const int dialog_button_ok = 2131689660;
			
			public const int dialog_create_task_receiver_select_page_title = 2131689661;
			
			public const int dialog_create_task_receiver_select_placeholder = 2131689662;
			
			public const int dialog_create_task_receiver_select_search_hint = 2131689663;
			
			public const int dialog_rename_draft_button_rename = 2131689664;
			
			public const int dialog_rename_draft_header = 2131689665;
			
			public const int drawer_close = 2131689666;
			
			public const int drawer_open = 2131689667;
			
			public const int drawing_pad_cancel = 2131689668;
			
			public const int drawing_pad_save = 2131689669;
			
			public const int error_icon_content_description = 2131689670;
			
			public const int expand_button_title = 2131689671;
			
			public const int expand_textview_text = 2131689672;
			
			public const int exposed_dropdown_menu_content_description = 2131689673;
			
			public const int fab_scroll_shrink_grow_autohide_behavior = 2131689674;
			
			public const int fab_transformation_scrim_behavior = 2131689675;
			
			public const int fab_transformation_sheet_behavior = 2131689676;
			
			public const int fallback_menu_item_copy_link = 2131689677;
			
			public const int fallback_menu_item_open_in_browser = 2131689678;
			
			public const int fallback_menu_item_share_link = 2131689679;
			
			public const int fcm_fallback_notification_channel_label = 2131689680;
			
			public const int firebase_database_url = 2131689681;
			
			public const int font_fontFamily_light = 2131689682;
			
			public const int font_fontFamily_medium = 2131689683;
			
			public const int font_fontFamily_thin = 2131689684;
			
			public const int gcm_defaultSenderId = 2131689685;
			
			public const int google_api_key = 2131689686;
			
			public const int google_app_id = 2131689687;
			
			public const int google_crash_reporting_api_key = 2131689688;
			
			public const int hide_bottom_view_on_scroll_behavior = 2131689689;
			
			public const int icon_content_description = 2131689690;
			
			public const int installation_all_apps_installed = 2131689691;
			
			public const int installation_all_demo_apps_installed = 2131689692;
			
			public const int installation_assigned_apps_header = 2131689693;
			
			public const int installation_button_register_account = 2131689694;
			
			public const int installation_demo_apps_header = 2131689695;
			
			public const int installation_demo_apps_teaser = 2131689696;
			
			public const int installation_install_button = 2131689697;
			
			public const int installation_load_all = 2131689698;
			
			public const int installation_no_account_registered = 2131689699;
			
			public const int installation_offline_header = 2131689700;
			
			public const int installation_offline_text = 2131689701;
			
			public const int installation_scanCode = 2131689702;
			
			public const int installation_title = 2131689703;
			
			public const int item_view_role_description = 2131689704;
			
			public const int library_name = 2131689705;
			
			public const int main_aboutLinkText = 2131689706;
			
			public const int material_slider_range_end = 2131689707;
			
			public const int material_slider_range_start = 2131689708;
			
			public const int mtrl_badge_numberless_content_description = 2131689709;
			
			public const int mtrl_chip_close_icon_content_description = 2131689710;
			
			public const int mtrl_exceed_max_badge_number_content_description = 2131689711;
			
			public const int mtrl_exceed_max_badge_number_suffix = 2131689712;
			
			public const int mtrl_picker_a11y_next_month = 2131689713;
			
			public const int mtrl_picker_a11y_prev_month = 2131689714;
			
			public const int mtrl_picker_announce_current_selection = 2131689715;
			
			public const int mtrl_picker_cancel = 2131689716;
			
			public const int mtrl_picker_confirm = 2131689717;
			
			public const int mtrl_picker_date_header_selected = 2131689718;
			
			public const int mtrl_picker_date_header_title = 2131689719;
			
			public const int mtrl_picker_date_header_unselected = 2131689720;
			
			public const int mtrl_picker_day_of_week_column_header = 2131689721;
			
			public const int mtrl_picker_invalid_format = 2131689722;
			
			public const int mtrl_picker_invalid_format_example = 2131689723;
			
			public const int mtrl_picker_invalid_format_use = 2131689724;
			
			public const int mtrl_picker_invalid_range = 2131689725;
			
			public const int mtrl_picker_navigate_to_year_description = 2131689726;
			
			public const int mtrl_picker_out_of_range = 2131689727;
			
			public const int mtrl_picker_range_header_only_end_selected = 2131689728;
			
			public const int mtrl_picker_range_header_only_start_selected = 2131689729;
			
			public const int mtrl_picker_range_header_selected = 2131689730;
			
			public const int mtrl_picker_range_header_title = 2131689731;
			
			public const int mtrl_picker_range_header_unselected = 2131689732;
			
			public const int mtrl_picker_save = 2131689733;
			
			public const int mtrl_picker_text_input_date_hint = 2131689734;
			
			public const int mtrl_picker_text_input_date_range_end_hint = 2131689735;
			
			public const int mtrl_picker_text_input_date_range_start_hint = 2131689736;
			
			public const int mtrl_picker_text_input_day_abbr = 2131689737;
			
			public const int mtrl_picker_text_input_month_abbr = 2131689738;
			
			public const int mtrl_picker_text_input_year_abbr = 2131689739;
			
			public const int mtrl_picker_toggle_to_calendar_input_mode = 2131689740;
			
			public const int mtrl_picker_toggle_to_day_selection = 2131689741;
			
			public const int mtrl_picker_toggle_to_text_input_mode = 2131689742;
			
			public const int mtrl_picker_toggle_to_year_selection = 2131689743;
			
			public const int navigation_appInfo = 2131689744;
			
			public const int navigation_databox = 2131689745;
			
			public const int navigation_detail = 2131689746;
			
			public const int navigation_mainPage = 2131689747;
			
			public const int navigation_toAppOverview = 2131689748;
			
			public const int navigation_toAppOverviewIcon = 2131689749;
			
			public const int noActivityToOpenDOC = 2131689750;
			
			public const int noActivityToOpenLink = 2131689751;
			
			public const int noActivityToOpenPDF = 2131689752;
			
			public const int noActivityToOpenUnknownType = 2131689753;
			
			public const int noActivityToOpenXLS = 2131689754;
			
			public const int noActivityToOpenZip = 2131689755;
			
			public const int noPermissionAudioText = 2131689756;
			
			public const int noPermissionBarcodeText = 2131689757;
			
			public const int noPermissionCameraText = 2131689758;
			
			public const int noPermissionLocationText = 2131689759;
			
			public const int noPermissionNeverAudioText = 2131689760;
			
			public const int noPermissionNeverBarcodeText = 2131689761;
			
			public const int noPermissionNeverCameraText = 2131689762;
			
			public const int noPermissionNeverLocationText = 2131689763;
			
			public const int noPermissionNeverReadContactsText = 2131689764;
			
			public const int noPermissionReadContactsText = 2131689765;
			
			public const int NotificationTypeDeliverySuccessful = 2131689473;
			
			public const int NotificationTypeFailedData = 2131689474;
			
			public const int NotificationTypeLoadingUpdate = 2131689475;
			
			public const int NotificationTypePendingData = 2131689476;
			
			public const int NotificationTypeSendingData = 2131689477;
			
			public const int NotificationTypeTaskAvailable = 2131689478;
			
			public const int NotificationTypeUpdateSuccessful = 2131689479;
			
			public const int not_set = 2131689766;
			
			public const int password_toggle_content_description = 2131689767;
			
			public const int path_password_eye = 2131689768;
			
			public const int path_password_eye_mask_strike_through = 2131689769;
			
			public const int path_password_eye_mask_visible = 2131689770;
			
			public const int path_password_strike_through = 2131689771;
			
			public const int preference_copied = 2131689772;
			
			public const int project_id = 2131689773;
			
			public const int qrscanner_light_off_icon = 2131689774;
			
			public const int qrscanner_light_on_icon = 2131689775;
			
			public const int qrscanner_warning_icon = 2131689776;
			
			public const int search_menu_title = 2131689777;
			
			public const int sectionArrows = 2131689778;
			
			public const int sectionListHeader = 2131689779;
			
			public const int signature_pad_cancel = 2131689780;
			
			public const int smapData_icon = 2131689781;
			
			public const int smapData_noData_failed_header = 2131689782;
			
			public const int smapData_noData_pending_header = 2131689783;
			
			public const int smapData_noData_successful_header = 2131689784;
			
			public const int smapDetail_install_button = 2131689785;
			
			public const int smapDetail_title = 2131689786;
			
			public const int smapDraft_noDrafts_header = 2131689787;
			
			public const int smapList_add_icon = 2131689790;
			
			public const int smapList_appCode = 2131689791;
			
			public const int smapList_appCode_icon = 2131689792;
			
			public const int smapList_appCode_icon_circled = 2131689793;
			
			public const int smapList_deleted_icon = 2131689794;
			
			public const int smapList_error_icon = 2131689795;
			
			public const int smapList_header = 2131689796;
			
			public const int smapList_loadDemo_icon = 2131689797;
			
			public const int smapList_loadDemo_icon_circled = 2131689798;
			
			public const int smapList_NoSmap_Heading = 2131689788;
			
			public const int smapList_NoSmap_Text = 2131689789;
			
			public const int smapList_paused = 2131689799;
			
			public const int smapList_scanQR = 2131689800;
			
			public const int smapList_scanQR_dialog = 2131689801;
			
			public const int smapList_scanQR_icon = 2131689802;
			
			public const int smapList_scanQR_icon_circled = 2131689803;
			
			public const int smapList_scanQR_validation_failed = 2131689804;
			
			public const int gardeLor_logo = 2131689805;
			
			public const int smap_detail_link_to_preview = 2131689806;
			
			public const int smap_hint_buttonReconnect = 2131689807;
			
			public const int smap_hint_noConnection = 2131689808;
			
			public const int smap_hint_noSend = 2131689809;
			
			public const int smap_hint_resetAndUpdate = 2131689810;
			
			public const int smap_hint_updatePending = 2131689811;
			
			public const int smap_hint_updatePending_header = 2131689812;
			
			public const int smap_previewModeBanner_connected = 2131689813;
			
			public const int smap_previewModeBanner_disconnected = 2131689814;
			
			public const int smap_preview_detail = 2131689815;
			
			public const int smap_start_preview_connect = 2131689816;
			
			public const int smap_start_preview_more = 2131689817;
			
			public const int smapstart_arrow_right = 2131689818;
			
			public const int smapstart_impressum = 2131689819;
			
			public const int smapstart_notification_deliverySuccessful = 2131689820;
			
			public const int smapstart_notification_failedData = 2131689821;
			
			public const int smapstart_notification_loadingUpdate = 2131689822;
			
			public const int smapstart_notification_pendingData = 2131689823;
			
			public const int smapstart_notification_sendingData = 2131689824;
			
			public const int smapstart_notification_taskAvailable = 2131689825;
			
			public const int smapstart_notification_updateSuccessful = 2131689826;
			
			public const int smapstart_privacy = 2131689827;
			
			public const int splashscreen_uri_error = 2131689828;
			
			public const int status_bar_notification_info_overflow = 2131689829;
			
			public const int summary_collapsed_preference_list = 2131689830;
			
			public const int tasks_arrow_right = 2131689831;
			
			public const int tasks_error = 2131689832;
			
			public const int tasks_roaming = 2131689833;
			
			public const int transmission_chooser_button_forward = 2131689834;
			
			public const int transmission_chooser_button_send = 2131689835;
			
			public const int transmission_chooser_cancel = 2131689836;
			
			public const int transmission_chooser_email_hint_base = 2131689837;
			
			public const int transmission_chooser_email_hint_button = 2131689838;
			
			public const int transmission_chooser_explanation = 2131689839;
			
			public const int transmission_chooser_header = 2131689840;
			
			public const int transmission_reports_header = 2131689841;
			
			public const int transmission_reports_item_header_body = 2131689842;
			
			public const int transmission_reports_item_header_recipients = 2131689843;
			
			public const int transmission_reports_item_header_subject = 2131689844;
			
			public const int uri_website = 2131689845;
			
			public const int v7_preference_off = 2131689846;
			
			public const int v7_preference_on = 2131689847;
			
			public const int view_scroll_translation_autohide_behavior = 2131689848;
			
			public const int warnNoAccessToCamera = 2131689849;
			
			public const int warnNoAccessToCameraTitle = 2131689850;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
	}
}
#pragma warning restore 1591
