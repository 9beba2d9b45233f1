#pragma warning disable 1591

namespace Modbusbutton3.Droid {
	
	
	/// <summary>
	///  Auto-generated class containing resource references. 
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
		
		public class Drawable {

			public const int abc_ab_share_pack_mtrl_alpha = 2131165190;

			public const int abc_action_bar_item_background_material = 2131165191;

			public const int abc_btn_borderless_material = 2131165192;

			public const int abc_btn_check_material = 2131165193;

			public const int abc_btn_check_to_on_mtrl_000 = 2131165194;

			public const int abc_btn_check_to_on_mtrl_015 = 2131165195;

			public const int abc_btn_colored_material = 2131165196;

			public const int abc_btn_default_mtrl_shape = 2131165197;

			public const int abc_btn_radio_material = 2131165198;

			public const int abc_btn_radio_to_on_mtrl_000 = 2131165199;

			public const int abc_btn_radio_to_on_mtrl_015 = 2131165200;

			public const int abc_btn_switch_to_on_mtrl_00001 = 2131165201;

			public const int abc_btn_switch_to_on_mtrl_00012 = 2131165202;

			public const int abc_cab_background_internal_bg = 2131165203;

			public const int abc_cab_background_top_material = 2131165204;

			public const int abc_cab_background_top_mtrl_alpha = 2131165205;

			public const int abc_control_background_material = 2131165206;

			public const int abc_dialog_material_background = 2131165207;

			public const int abc_edit_text_material = 2131165208;

			public const int abc_ic_ab_back_material = 2131165209;

			public const int abc_ic_arrow_drop_right_black_24dp = 2131165210;

			public const int abc_ic_clear_material = 2131165211;

			public const int abc_ic_commit_search_api_mtrl_alpha = 2131165212;

			public const int abc_ic_go_search_api_material = 2131165213;

			public const int abc_ic_menu_copy_mtrl_am_alpha = 2131165214;

			public const int abc_ic_menu_cut_mtrl_alpha = 2131165215;

			public const int abc_ic_menu_overflow_material = 2131165216;

			public const int abc_ic_menu_paste_mtrl_am_alpha = 2131165217;

			public const int abc_ic_menu_selectall_mtrl_alpha = 2131165218;

			public const int abc_ic_menu_share_mtrl_alpha = 2131165219;

			public const int abc_ic_search_api_material = 2131165220;

			public const int abc_ic_star_black_16dp = 2131165221;

			public const int abc_ic_star_black_36dp = 2131165222;

			public const int abc_ic_star_black_48dp = 2131165223;

			public const int abc_ic_star_half_black_16dp = 2131165224;

			public const int abc_ic_star_half_black_36dp = 2131165225;

			public const int abc_ic_star_half_black_48dp = 2131165226;

			public const int abc_ic_voice_search_api_material = 2131165227;

			public const int abc_item_background_holo_dark = 2131165228;

			public const int abc_item_background_holo_light = 2131165229;

			public const int abc_list_divider_material = 2131165230;

			public const int abc_list_divider_mtrl_alpha = 2131165231;

			public const int abc_list_focused_holo = 2131165232;

			public const int abc_list_longpressed_holo = 2131165233;

			public const int abc_list_pressed_holo_dark = 2131165234;

			public const int abc_list_pressed_holo_light = 2131165235;

			public const int abc_list_selector_background_transition_holo_dark = 2131165236;

			public const int abc_list_selector_background_transition_holo_light = 2131165237;

			public const int abc_list_selector_disabled_holo_dark = 2131165238;

			public const int abc_list_selector_disabled_holo_light = 2131165239;

			public const int abc_list_selector_holo_dark = 2131165240;

			public const int abc_list_selector_holo_light = 2131165241;

			public const int abc_menu_hardkey_panel_mtrl_mult = 2131165242;

			public const int abc_popup_background_mtrl_mult = 2131165243;

			public const int abc_ratingbar_indicator_material = 2131165244;

			public const int abc_ratingbar_material = 2131165245;

			public const int abc_ratingbar_small_material = 2131165246;

			public const int abc_scrubber_control_off_mtrl_alpha = 2131165247;

			public const int abc_scrubber_control_to_pressed_mtrl_000 = 2131165248;

			public const int abc_scrubber_control_to_pressed_mtrl_005 = 2131165249;

			public const int abc_scrubber_primary_mtrl_alpha = 2131165250;

			public const int abc_scrubber_track_mtrl_alpha = 2131165251;

			public const int abc_seekbar_thumb_material = 2131165252;

			public const int abc_seekbar_tick_mark_material = 2131165253;

			public const int abc_seekbar_track_material = 2131165254;

			public const int abc_spinner_mtrl_am_alpha = 2131165255;

			public const int abc_spinner_textfield_background_material = 2131165256;

			public const int abc_switch_thumb_material = 2131165257;

			public const int abc_switch_track_mtrl_alpha = 2131165258;

			public const int abc_tab_indicator_material = 2131165259;

			public const int abc_tab_indicator_mtrl_alpha = 2131165260;

			public const int abc_textfield_activated_mtrl_alpha = 2131165268;

			public const int abc_textfield_default_mtrl_alpha = 2131165269;

			public const int abc_textfield_search_activated_mtrl_alpha = 2131165270;

			public const int abc_textfield_search_default_mtrl_alpha = 2131165271;

			public const int abc_textfield_search_material = 2131165272;

			public const int abc_text_cursor_material = 2131165261;

			public const int abc_text_select_handle_left_mtrl_dark = 2131165262;

			public const int abc_text_select_handle_left_mtrl_light = 2131165263;

			public const int abc_text_select_handle_middle_mtrl_dark = 2131165264;

			public const int abc_text_select_handle_middle_mtrl_light = 2131165265;

			public const int abc_text_select_handle_right_mtrl_dark = 2131165266;

			public const int abc_text_select_handle_right_mtrl_light = 2131165267;

			public const int abc_vector_test = 2131165273;

			public const int ad16 = 2131165274;

			public const int add_device = 2131165275;

			public const int app = 2131165276;

			public const int appicon = 2131165277;

			public const int apset = 2131165278;

			public const int apset_ch = 2131165279;

			public const int apset_de = 2131165280;

			public const int apset_fr = 2131165281;

			public const int apset_jp = 2131165282;

			public const int AutoID = 2131165283;

			public const int AutoID_de = 2131165284;

			public const int AutoID_fr = 2131165285;

			public const int AutoID_jp = 2131165286;

			public const int avd_hide_password = 2131165287;

			public const int avd_show_password = 2131165288;

			public const int Backup_Restore_EN = 2131165289;

			public const int Backup_Restore_JP = 2131165290;

			public const int calendar_bg_selector = 2131165291;

			public const int Change_Inverter_EN = 2131165292;

			public const int Change_Inverter_JP = 2131165293;

			public const int cIcon_bk = 2131165294;

			public const int cloud = 2131165295;

			public const int common_full_open_on_phone = 2131165296;

			public const int common_google_signin_btn_icon_dark = 2131165297;

			public const int common_google_signin_btn_icon_dark_focused = 2131165298;

			public const int common_google_signin_btn_icon_dark_normal = 2131165299;

			public const int common_google_signin_btn_icon_dark_normal_background = 2131165300;

			public const int common_google_signin_btn_icon_disabled = 2131165301;

			public const int common_google_signin_btn_icon_light = 2131165302;

			public const int common_google_signin_btn_icon_light_focused = 2131165303;

			public const int common_google_signin_btn_icon_light_normal = 2131165304;

			public const int common_google_signin_btn_icon_light_normal_background = 2131165305;

			public const int common_google_signin_btn_text_dark = 2131165306;

			public const int common_google_signin_btn_text_dark_focused = 2131165307;

			public const int common_google_signin_btn_text_dark_normal = 2131165308;

			public const int common_google_signin_btn_text_dark_normal_background = 2131165309;

			public const int common_google_signin_btn_text_disabled = 2131165310;

			public const int common_google_signin_btn_text_light = 2131165311;

			public const int common_google_signin_btn_text_light_focused = 2131165312;

			public const int common_google_signin_btn_text_light_normal = 2131165313;

			public const int common_google_signin_btn_text_light_normal_background = 2131165314;

			public const int connect = 2131165315;

			public const int connect_ch = 2131165316;

			public const int connect_de = 2131165317;

			public const int connect_fr = 2131165318;

			public const int connect_jp = 2131165319;

			public const int DC1_FW_Update_EN = 2131165320;

			public const int DC1_FW_Update_JP = 2131165321;

			public const int Delta = 2131165322;

			public const int deltalogo = 2131165323;

			public const int deltalogo50 = 2131165324;

			public const int design_bottom_navigation_item_background = 2131165325;

			public const int design_fab_background = 2131165326;

			public const int design_ic_visibility = 2131165327;

			public const int design_ic_visibility_off = 2131165328;

			public const int design_password_eye = 2131165329;

			public const int design_snackbar_background = 2131165330;

			public const int DRM0_EN = 2131165331;

			public const int Dry_Contact_EN = 2131165332;

			public const int Dry_Contact_JP = 2131165333;

			public const int energy = 2131165334;

			public const int energy_ch = 2131165335;

			public const int energy_de = 2131165336;

			public const int energy_fr = 2131165337;

			public const int energy_jp = 2131165338;

			public const int Error_Event_Log_EN = 2131165339;

			public const int Error_Event_Log_JP = 2131165340;

			public const int facset = 2131165341;

			public const int facset_ch = 2131165342;

			public const int facset_de = 2131165343;

			public const int facset_fr = 2131165344;

			public const int facset_jp = 2131165345;

			public const int getlocation = 2131165346;

			public const int getlocation_ch = 2131165347;

			public const int go30 = 2131165348;

			public const int googleg_disabled_color_18 = 2131165349;

			public const int googleg_standard_color_18 = 2131165350;

			public const int gotowifi = 2131165351;

			public const int gotowifi_ch = 2131165352;

			public const int gotowifi_de = 2131165353;

			public const int gotowifi_fr = 2131165354;

			public const int gotowifi_jp = 2131165355;

			public const int history = 2131165356;

			public const int history_ch = 2131165357;

			public const int history_de = 2131165358;

			public const int history_fr = 2131165359;

			public const int history_jp = 2131165360;

			public const int History_Tab_EN = 2131165361;

			public const int History_Tab_JP = 2131165362;

			public const int home = 2131165363;

			public const int homeenergy = 2131165368;

			public const int homeenergy0 = 2131165369;

			public const int homeproduction = 2131165370;

			public const int homeproduction0 = 2131165371;

			public const int home_ch = 2131165364;

			public const int home_de = 2131165365;

			public const int home_fr = 2131165366;

			public const int home_jp = 2131165367;

			public const int icon = 2131165554;

			public const int ic_audiotrack_dark = 2131165372;

			public const int ic_audiotrack_light = 2131165373;

			public const int ic_dialog_close_dark = 2131165374;

			public const int ic_dialog_close_light = 2131165375;

			public const int ic_errorstatus = 2131165376;

			public const int ic_group_collapse_00 = 2131165377;

			public const int ic_group_collapse_01 = 2131165378;

			public const int ic_group_collapse_02 = 2131165379;

			public const int ic_group_collapse_03 = 2131165380;

			public const int ic_group_collapse_04 = 2131165381;

			public const int ic_group_collapse_05 = 2131165382;

			public const int ic_group_collapse_06 = 2131165383;

			public const int ic_group_collapse_07 = 2131165384;

			public const int ic_group_collapse_08 = 2131165385;

			public const int ic_group_collapse_09 = 2131165386;

			public const int ic_group_collapse_10 = 2131165387;

			public const int ic_group_collapse_11 = 2131165388;

			public const int ic_group_collapse_12 = 2131165389;

			public const int ic_group_collapse_13 = 2131165390;

			public const int ic_group_collapse_14 = 2131165391;

			public const int ic_group_collapse_15 = 2131165392;

			public const int ic_group_expand_00 = 2131165393;

			public const int ic_group_expand_01 = 2131165394;

			public const int ic_group_expand_02 = 2131165395;

			public const int ic_group_expand_03 = 2131165396;

			public const int ic_group_expand_04 = 2131165397;

			public const int ic_group_expand_05 = 2131165398;

			public const int ic_group_expand_06 = 2131165399;

			public const int ic_group_expand_07 = 2131165400;

			public const int ic_group_expand_08 = 2131165401;

			public const int ic_group_expand_09 = 2131165402;

			public const int ic_group_expand_10 = 2131165403;

			public const int ic_group_expand_11 = 2131165404;

			public const int ic_group_expand_12 = 2131165405;

			public const int ic_group_expand_13 = 2131165406;

			public const int ic_group_expand_14 = 2131165407;

			public const int ic_group_expand_15 = 2131165408;

			public const int ic_media_pause_dark = 2131165409;

			public const int ic_media_pause_light = 2131165410;

			public const int ic_media_play_dark = 2131165411;

			public const int ic_media_play_light = 2131165412;

			public const int ic_media_stop_dark = 2131165413;

			public const int ic_media_stop_light = 2131165414;

			public const int ic_mr_button_connected_00_dark = 2131165415;

			public const int ic_mr_button_connected_00_light = 2131165416;

			public const int ic_mr_button_connected_01_dark = 2131165417;

			public const int ic_mr_button_connected_01_light = 2131165418;

			public const int ic_mr_button_connected_02_dark = 2131165419;

			public const int ic_mr_button_connected_02_light = 2131165420;

			public const int ic_mr_button_connected_03_dark = 2131165421;

			public const int ic_mr_button_connected_03_light = 2131165422;

			public const int ic_mr_button_connected_04_dark = 2131165423;

			public const int ic_mr_button_connected_04_light = 2131165424;

			public const int ic_mr_button_connected_05_dark = 2131165425;

			public const int ic_mr_button_connected_05_light = 2131165426;

			public const int ic_mr_button_connected_06_dark = 2131165427;

			public const int ic_mr_button_connected_06_light = 2131165428;

			public const int ic_mr_button_connected_07_dark = 2131165429;

			public const int ic_mr_button_connected_07_light = 2131165430;

			public const int ic_mr_button_connected_08_dark = 2131165431;

			public const int ic_mr_button_connected_08_light = 2131165432;

			public const int ic_mr_button_connected_09_dark = 2131165433;

			public const int ic_mr_button_connected_09_light = 2131165434;

			public const int ic_mr_button_connected_10_dark = 2131165435;

			public const int ic_mr_button_connected_10_light = 2131165436;

			public const int ic_mr_button_connected_11_dark = 2131165437;

			public const int ic_mr_button_connected_11_light = 2131165438;

			public const int ic_mr_button_connected_12_dark = 2131165439;

			public const int ic_mr_button_connected_12_light = 2131165440;

			public const int ic_mr_button_connected_13_dark = 2131165441;

			public const int ic_mr_button_connected_13_light = 2131165442;

			public const int ic_mr_button_connected_14_dark = 2131165443;

			public const int ic_mr_button_connected_14_light = 2131165444;

			public const int ic_mr_button_connected_15_dark = 2131165445;

			public const int ic_mr_button_connected_15_light = 2131165446;

			public const int ic_mr_button_connected_16_dark = 2131165447;

			public const int ic_mr_button_connected_16_light = 2131165448;

			public const int ic_mr_button_connected_17_dark = 2131165449;

			public const int ic_mr_button_connected_17_light = 2131165450;

			public const int ic_mr_button_connected_18_dark = 2131165451;

			public const int ic_mr_button_connected_18_light = 2131165452;

			public const int ic_mr_button_connected_19_dark = 2131165453;

			public const int ic_mr_button_connected_19_light = 2131165454;

			public const int ic_mr_button_connected_20_dark = 2131165455;

			public const int ic_mr_button_connected_20_light = 2131165456;

			public const int ic_mr_button_connected_21_dark = 2131165457;

			public const int ic_mr_button_connected_21_light = 2131165458;

			public const int ic_mr_button_connected_22_dark = 2131165459;

			public const int ic_mr_button_connected_22_light = 2131165460;

			public const int ic_mr_button_connected_23_dark = 2131165461;

			public const int ic_mr_button_connected_23_light = 2131165462;

			public const int ic_mr_button_connected_24_dark = 2131165463;

			public const int ic_mr_button_connected_24_light = 2131165464;

			public const int ic_mr_button_connected_25_dark = 2131165465;

			public const int ic_mr_button_connected_25_light = 2131165466;

			public const int ic_mr_button_connected_26_dark = 2131165467;

			public const int ic_mr_button_connected_26_light = 2131165468;

			public const int ic_mr_button_connected_27_dark = 2131165469;

			public const int ic_mr_button_connected_27_light = 2131165470;

			public const int ic_mr_button_connected_28_dark = 2131165471;

			public const int ic_mr_button_connected_28_light = 2131165472;

			public const int ic_mr_button_connected_29_dark = 2131165473;

			public const int ic_mr_button_connected_29_light = 2131165474;

			public const int ic_mr_button_connected_30_dark = 2131165475;

			public const int ic_mr_button_connected_30_light = 2131165476;

			public const int ic_mr_button_connecting_00_dark = 2131165477;

			public const int ic_mr_button_connecting_00_light = 2131165478;

			public const int ic_mr_button_connecting_01_dark = 2131165479;

			public const int ic_mr_button_connecting_01_light = 2131165480;

			public const int ic_mr_button_connecting_02_dark = 2131165481;

			public const int ic_mr_button_connecting_02_light = 2131165482;

			public const int ic_mr_button_connecting_03_dark = 2131165483;

			public const int ic_mr_button_connecting_03_light = 2131165484;

			public const int ic_mr_button_connecting_04_dark = 2131165485;

			public const int ic_mr_button_connecting_04_light = 2131165486;

			public const int ic_mr_button_connecting_05_dark = 2131165487;

			public const int ic_mr_button_connecting_05_light = 2131165488;

			public const int ic_mr_button_connecting_06_dark = 2131165489;

			public const int ic_mr_button_connecting_06_light = 2131165490;

			public const int ic_mr_button_connecting_07_dark = 2131165491;

			public const int ic_mr_button_connecting_07_light = 2131165492;

			public const int ic_mr_button_connecting_08_dark = 2131165493;

			public const int ic_mr_button_connecting_08_light = 2131165494;

			public const int ic_mr_button_connecting_09_dark = 2131165495;

			public const int ic_mr_button_connecting_09_light = 2131165496;

			public const int ic_mr_button_connecting_10_dark = 2131165497;

			public const int ic_mr_button_connecting_10_light = 2131165498;

			public const int ic_mr_button_connecting_11_dark = 2131165499;

			public const int ic_mr_button_connecting_11_light = 2131165500;

			public const int ic_mr_button_connecting_12_dark = 2131165501;

			public const int ic_mr_button_connecting_12_light = 2131165502;

			public const int ic_mr_button_connecting_13_dark = 2131165503;

			public const int ic_mr_button_connecting_13_light = 2131165504;

			public const int ic_mr_button_connecting_14_dark = 2131165505;

			public const int ic_mr_button_connecting_14_light = 2131165506;

			public const int ic_mr_button_connecting_15_dark = 2131165507;

			public const int ic_mr_button_connecting_15_light = 2131165508;

			public const int ic_mr_button_connecting_16_dark = 2131165509;

			public const int ic_mr_button_connecting_16_light = 2131165510;

			public const int ic_mr_button_connecting_17_dark = 2131165511;

			public const int ic_mr_button_connecting_17_light = 2131165512;

			public const int ic_mr_button_connecting_18_dark = 2131165513;

			public const int ic_mr_button_connecting_18_light = 2131165514;

			public const int ic_mr_button_connecting_19_dark = 2131165515;

			public const int ic_mr_button_connecting_19_light = 2131165516;

			public const int ic_mr_button_connecting_20_dark = 2131165517;

			public const int ic_mr_button_connecting_20_light = 2131165518;

			public const int ic_mr_button_connecting_21_dark = 2131165519;

			public const int ic_mr_button_connecting_21_light = 2131165520;

			public const int ic_mr_button_connecting_22_dark = 2131165521;

			public const int ic_mr_button_connecting_22_light = 2131165522;

			public const int ic_mr_button_connecting_23_dark = 2131165523;

			public const int ic_mr_button_connecting_23_light = 2131165524;

			public const int ic_mr_button_connecting_24_dark = 2131165525;

			public const int ic_mr_button_connecting_24_light = 2131165526;

			public const int ic_mr_button_connecting_25_dark = 2131165527;

			public const int ic_mr_button_connecting_25_light = 2131165528;

			public const int ic_mr_button_connecting_26_dark = 2131165529;

			public const int ic_mr_button_connecting_26_light = 2131165530;

			public const int ic_mr_button_connecting_27_dark = 2131165531;

			public const int ic_mr_button_connecting_27_light = 2131165532;

			public const int ic_mr_button_connecting_28_dark = 2131165533;

			public const int ic_mr_button_connecting_28_light = 2131165534;

			public const int ic_mr_button_connecting_29_dark = 2131165535;

			public const int ic_mr_button_connecting_29_light = 2131165536;

			public const int ic_mr_button_connecting_30_dark = 2131165537;

			public const int ic_mr_button_connecting_30_light = 2131165538;

			public const int ic_mr_button_disabled_dark = 2131165539;

			public const int ic_mr_button_disabled_light = 2131165540;

			public const int ic_mr_button_disconnected_dark = 2131165541;

			public const int ic_mr_button_disconnected_light = 2131165542;

			public const int ic_mr_button_grey = 2131165543;

			public const int ic_mtrl_chip_checked_black = 2131165544;

			public const int ic_mtrl_chip_checked_circle = 2131165545;

			public const int ic_mtrl_chip_close_circle = 2131165546;

			public const int ic_successstatus = 2131165547;

			public const int ic_vol_type_speaker_dark = 2131165548;

			public const int ic_vol_type_speaker_group_dark = 2131165549;

			public const int ic_vol_type_speaker_group_light = 2131165550;

			public const int ic_vol_type_speaker_light = 2131165551;

			public const int ic_vol_type_tv_dark = 2131165552;

			public const int ic_vol_type_tv_light = 2131165553;

			public const int info = 2131165555;

			public const int info_ch = 2131165556;

			public const int info_de = 2131165557;

			public const int info_fr = 2131165558;

			public const int info_jp = 2131165559;

			public const int Inverter_FW_Update_EN = 2131165560;

			public const int Inverter_FW_Update_JP = 2131165561;

			public const int LaunchScreen = 2131165562;

			public const int left = 2131165563;

			public const int lIcon_bk = 2131165564;

			public const int LoadHex = 2131165567;

			public const int LoadHex_ch = 2131165568;

			public const int LoadHex_de = 2131165569;

			public const int LoadHex_fr = 2131165570;

			public const int LoadHex_jp = 2131165571;

			public const int load_register_info = 2131165565;

			public const int load_register_info_ch = 2131165566;

			public const int logout = 2131165572;

			public const int logout_ch = 2131165573;

			public const int logout_de = 2131165574;

			public const int logout_fr = 2131165575;

			public const int logout_jp = 2131165576;

			public const int mr_button_connected_dark = 2131165577;

			public const int mr_button_connected_light = 2131165578;

			public const int mr_button_connecting_dark = 2131165579;

			public const int mr_button_connecting_light = 2131165580;

			public const int mr_button_dark = 2131165581;

			public const int mr_button_light = 2131165582;

			public const int mr_dialog_close_dark = 2131165583;

			public const int mr_dialog_close_light = 2131165584;

			public const int mr_dialog_material_background_dark = 2131165585;

			public const int mr_dialog_material_background_light = 2131165586;

			public const int mr_group_collapse = 2131165587;

			public const int mr_group_expand = 2131165588;

			public const int mr_media_pause_dark = 2131165589;

			public const int mr_media_pause_light = 2131165590;

			public const int mr_media_play_dark = 2131165591;

			public const int mr_media_play_light = 2131165592;

			public const int mr_media_stop_dark = 2131165593;

			public const int mr_media_stop_light = 2131165594;

			public const int mr_vol_type_audiotrack_dark = 2131165595;

			public const int mr_vol_type_audiotrack_light = 2131165596;

			public const int mtrl_snackbar_background = 2131165597;

			public const int mtrl_tabs_default_indicator = 2131165598;

			public const int navigation_empty_icon = 2131165599;

			public const int Network_Change_Pwd_EN = 2131165600;

			public const int Network_Cloud_Register_Info_EN = 2131165601;

			public const int Network_Scan_Router_EN = 2131165602;

			public const int Network_Setting_EN = 2131165603;

			public const int Network_Time_Zone_EN = 2131165604;

			public const int next = 2131165605;

			public const int next_ch = 2131165606;

			public const int notification_action_background = 2131165607;

			public const int notification_bg = 2131165608;

			public const int notification_bg_low = 2131165609;

			public const int notification_bg_low_normal = 2131165610;

			public const int notification_bg_low_pressed = 2131165611;

			public const int notification_bg_normal = 2131165612;

			public const int notification_bg_normal_pressed = 2131165613;

			public const int notification_icon_background = 2131165614;

			public const int notification_template_icon_bg = 2131165615;

			public const int notification_template_icon_low_bg = 2131165616;

			public const int notification_tile_bg = 2131165617;

			public const int notify_panel_notification_icon_bg = 2131165618;

			public const int off_line = 2131165619;

			public const int off_line_DC1 = 2131165620;

			public const int on_line = 2131165621;

			public const int on_line_DC1 = 2131165622;

			public const int on_retrofit = 2131165623;

			public const int Partial_Export_EN = 2131165624;

			public const int PCS_EN = 2131165625;

			public const int Phase_Interlock_EN = 2131165626;

			public const int pIcon_bk = 2131165627;

			public const int Production_DE = 2131165628;

			public const int Production_EN = 2131165629;

			public const int Production_FR = 2131165630;

			public const int pvset = 2131165631;

			public const int pvset_de = 2131165632;

			public const int pvset_fr = 2131165633;

			public const int read_inv = 2131165634;

			public const int read_inv_ch = 2131165635;

			public const int reconnect_ch = 2131165636;

			public const int reconnect_de = 2131165637;

			public const int reconnect_en = 2131165638;

			public const int reconnect_fr = 2131165639;

			public const int reconnect_jp = 2131165640;

			public const int Refresh = 2131165641;

			public const int reload = 2131165642;

			public const int reloadall = 2131165644;

			public const int Reload_Web = 2131165643;

			public const int reset = 2131165645;

			public const int reset_ch = 2131165646;

			public const int reset_de = 2131165647;

			public const int reset_fr = 2131165648;

			public const int reset_jp = 2131165649;

			public const int RF = 2131165650;

			public const int right = 2131165651;

			public const int roundedbg = 2131165652;

			public const int roundedbgdark = 2131165653;

			public const int rpset = 2131165654;

			public const int rpset_ch = 2131165655;

			public const int rpset_de = 2131165656;

			public const int rpset_fr = 2131165657;

			public const int rpset_jp = 2131165658;

			public const int rtwoimage = 2131165659;

			public const int rtwoimageun = 2131165660;

			public const int scan = 2131165661;

			public const int Scan_BarCode = 2131165662;

			public const int scan_ch = 2131165663;

			public const int scan_de = 2131165664;

			public const int scan_fr = 2131165665;

			public const int Scan_inverter = 2131165666;

			public const int scan_jp = 2131165667;

			public const int Search = 2131165668;

			public const int Search_de = 2131165669;

			public const int Search_fr = 2131165670;

			public const int Search_jp = 2131165671;

			public const int search_router = 2131165672;

			public const int @set = 2131165673;

			public const int setting = 2131165678;

			public const int setting_ch = 2131165679;

			public const int setting_de = 2131165680;

			public const int setting_fr = 2131165681;

			public const int setting_jp = 2131165682;

			public const int set_ch = 2131165674;

			public const int set_de = 2131165675;

			public const int set_fr = 2131165676;

			public const int set_jp = 2131165677;

			public const int sIcon_bk = 2131165683;

			public const int status = 2131165684;

			public const int status_ch = 2131165685;

			public const int status_de = 2131165686;

			public const int status_fr = 2131165687;

			public const int status_jp = 2131165688;

			public const int switch_app = 2131165689;

			public const int switch_app2 = 2131165690;

			public const int switch_app3 = 2131165691;

			public const int switch_cloud = 2131165692;

			public const int timesync = 2131165693;

			public const int timesync_ch = 2131165694;

			public const int timesync_de = 2131165695;

			public const int timesync_fr = 2131165696;

			public const int tooltip_frame_dark = 2131165697;

			public const int tooltip_frame_light = 2131165698;

			public const int uacset = 2131165699;

			public const int uacset_ch = 2131165700;

			public const int uacset_de = 2131165701;

			public const int uacset_fr = 2131165702;

			public const int uacset_jp = 2131165703;

			public const int updateinv = 2131165704;

			public const int updateinv_ch = 2131165705;

			public const int updateinv_de = 2131165706;

			public const int updateinv_fr = 2131165707;

			public const int updateinv_jp = 2131165708;

			public const int WiFi_Add_Item = 2131165709;

			public const int WiFi_cancel_Item = 2131165710;

			public const int WiFi_Remove_Item = 2131165711;

			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Drawable()
			{
			}
		}
	}
}
