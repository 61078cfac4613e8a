#pragma warning disable 1591

namespace SpeedtrapAlertAndroid {
	public partial class Resource {
		
		public class Attr {
			
			public const int distanceTextColor = 2130771970;
			
			public const int distanceTextSize = 2130771969;
			
			public const int secondaryTextSize = 2130771968;
			
			static Attr() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attr() {
			}
		}
		
		public class Drawable {
			
			public const int ic_car_info = 2130837504;
			
			public const int secondarybutton_mini = 2130837505;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public class Id {
			
			public const int ALT = 2131492925;
			
			public const int CTRL = 2131492926;
			
			public const int FUNCTION = 2131492927;
			
			public const int META = 2131492928;
			
			public const int SHIFT = 2131492929;
			
			public const int SYM = 2131492930;
			
			public const int TextwidgetDesc = 2131493394;
			
			public const int about_copyright = 2131493018;
			
			public const int about_rate = 2131493019;
			
			public const int about_title = 2131493016;
			
			public const int about_version = 2131493017;
			
			public const int accuracy = 2131493177;
			
			public const int action0 = 2131493202;
			
			public const int action_add_db = 2131493367;
			
			public const int action_add_file = 2131493365;
			
			public const int action_add_file_plus = 2131493364;
			
			public const int action_add_url = 2131493366;
			
			public const int action_alert_delete = 2131493357;
			
			public const int action_alert_save = 2131493359;
			
			public const int action_alert_save_apply = 2131493358;
			
			public const int action_alerts = 2131493440;
			
			public const int aletslist_add = 2131493360;
			
			public const int aletslist_megacity_options = 2131493361;
			
			public const int aletslist_reset = 2131493363;
			
			public const int aletslist_schedules_options = 2131493362;
			
			public const int action_bar = 2131492998;
			
			public const int action_bar_activity_content = 2131492865;
			
			public const int action_bar_container = 2131492997;
			
			public const int action_bar_root = 2131492993;
			
			public const int action_bar_spinner = 2131492866;
			
			public const int action_bar_subtitle = 2131492965;
			
			public const int action_bar_title = 2131492964;
			
			public const int action_container = 2131493199;
			
			public const int action_context_bar = 2131492999;
			
			public const int action_create_alert = 2131493392;
			
			public const int action_databases = 2131493420;
			
			public const int action_divider = 2131493206;
			
			public const int action_image = 2131493200;
			
			public const int action_menu_divider = 2131492867;
			
			public const int action_menu_presenter = 2131492868;
			
			public const int action_mode_bar = 2131492995;
			
			public const int action_mode_bar_stub = 2131492994;
			
			public const int action_mode_close_button = 2131492966;
			
			public const int action_poitype_save = 2131493391;
			
			public const int action_precedence = 2131493368;
			
			public const int action_quick_test = 2131493377;
			
			public const int action_report = 2131493632;
			
			public const int action_reset_avg = 2131493375;
			
			public const int action_roadnetworks = 2131493430;
			
			public const int action_status_share = 2131493393;
			
			public const int action_text = 2131493201;
			
			public const int action_update_db = 2131493376;
			
			public const int actions = 2131493215;
			
			public const int active_realtimes = 2131493197;
			
			public const int active_speedtraps = 2131493196;
			
			public const int activity_chooser_view_content = 2131492967;
			
			public const int add = 2131492914;
			
			public const int adjust_height = 2131492898;
			
			public const int adjust_width = 2131492899;
			
			public const int alert1 = 2131493165;
			
			public const int alert2 = 2131493166;
			
			public const int alertTitle = 2131492986;
			
			public const int alert_beeper_distance = 2131493048;
			
			public const int alert_beeper_distance_label = 2131493047;
			
			public const int alert_beeper_speed = 2131493050;
			
			public const int alert_beeper_speed_label = 2131493049;
			
			public const int alert_cont_distance = 2131493043;
			
			public const int alert_cont_distance_label = 2131493042;
			
			public const int alert_cw_distance = 2131493057;
			
			public const int alert_cw_sound = 2131493046;
			
			public const int alert_cw_vocal = 2131493045;
			
			public const int alert_fw_distance = 2131493035;
			
			public const int alert_fw_distance_label = 2131493034;
			
			public const int alert_fw_relspeed = 2131493038;
			
			public const int alert_fw_relspeed_label = 2131493037;
			
			public const int alert_fw_slider_label = 2131493033;
			
			public const int alert_fw_sound = 2131493040;
			
			public const int alert_fw_vardistance = 2131493055;
			
			public const int alert_fw_voice = 2131493056;
			
			public const int alert_gen_hideonmap = 2131493052;
			
			public const int alert_hideonmap = 2131493027;
			
			public const int alert_how_to_apply = 2131493051;
			
			public const int alert_icon = 2131493023;
			
			public const int alert_is_active = 2131493061;
			
			public const int alert_name = 2131493022;
			
			public const int alert_name_layout = 2131493020;
			
			public const int alert_poitypes = 2131493025;
			
			public const int alert_poitypes_label = 2131493024;
			
			public const int alert_poitypes_select = 2131493026;
			
			public const int alert_popup = 2131493053;
			
			public const int alert_popup_defpos = 2131493032;
			
			public const int alert_popup_label = 2131493029;
			
			public const int alert_popup_position = 2131493054;
			
			public const int alert_popup_test_label = 2131493031;
			
			public const int alert_popup_thumb = 2131493028;
			
			public const int alert_popups = 2131493030;
			
			public const int alert_priority = 2131493058;
			
			public const int alert_summary = 2131493059;
			
			public const int alert_test_cw_audio = 2131493044;
			
			public const int alert_test_fw_audio = 2131493039;
			
			public const int alert_vardistance = 2131493036;
			
			public const int alert_voice = 2131493041;
			
			public const int aledroid_alertslist_list = 2131493062;
			
			public const int MC_UseMegacityMode = 2131493063;
			
			public const int SC_UseScheduleMode = 2131493064;
			
			public const int all = 2131492956;
			
			public const int always = 2131492931;
			
			public const int async = 2131492960;
			
			public const int auto = 2131492903;
			
			public const int averagemeter = 2131493154;
			
			public const int avgspeed_beeper = 2131493068;
			
			public const int avgspeed_igo4_start = 2131493070;
			
			public const int avgspeed_igo4_start_description = 2131493071;
			
			public const int avgspeed_mode_full = 2131493066;
			
			public const int avgspeed_mode_full_description = 2131493067;
			
			public const int avgspeed_mode_nothing = 2131493074;
			
			public const int avgspeed_mode_nothing_description = 2131493075;
			
			public const int avgspeed_mode_reset = 2131493072;
			
			public const int avgspeed_mode_reset_description = 2131493073;
			
			public const int avgspeed_modes = 2131493065;
			
			public const int avgspeed_safespeed_legal = 2131493069;
			
			public const int beeper_auto_interval = 2131493082;
			
			public const int beeper_clicks_increase = 2131493083;
			
			public const int beeper_enabled = 2131493076;
			
			public const int beeper_freq = 2131493078;
			
			public const int beeper_freq_label = 2131493077;
			
			public const int beeper_interval = 2131493081;
			
			public const int beeper_interval_label = 2131493080;
			
			public const int beeper_test = 2131493079;
			
			public const int beeper_volume = 2131493343;
			
			public const int beeper_volume_label = 2131493342;
			
			public const int beginning = 2131492922;
			
			public const int blocking = 2131492961;
			
			public const int bottom = 2131492936;
			
			public const int bt_autostart_app_enabled = 2131493092;
			
			public const int bt_autostart_enabled = 2131493093;
			
			public const int bt_autostop_enabled = 2131493094;
			
			public const int bt_channel_volume = 2131493089;
			
			public const int bt_channels = 2131493086;
			
			public const int bt_connected_icon = 2131493103;
			
			public const int bt_device_is_checked = 2131493105;
			
			public const int bt_device_label = 2131493085;
			
			public const int bt_device_name = 2131493104;
			
			public const int bt_devices_list = 2131493090;
			
			public const int bt_devices_select = 2131493091;
			
			public const int bt_hfp_enabled = 2131493095;
			
			public const int bt_hfp_mplayer = 2131493098;
			
			public const int bt_hfp_settings = 2131493096;
			
			public const int bt_hfp_settings_container = 2131493097;
			
			public const int bt_hfp_speech_silence = 2131493101;
			
			public const int bt_hfp_speech_silence_label = 2131493100;
			
			public const int bt_hfp_waitsco = 2131493099;
			
			public const int bt_manage_volume_enabled = 2131493087;
			
			public const int bt_volume_label = 2131493088;
			
			public const int btdevice_recycler = 2131493102;
			
			public const int buttonPanel = 2131492973;
			
			public const int button_close = 2131493346;
			
			public const int button_dislike = 2131493345;
			
			public const int button_like = 2131493344;
			
			public const int cancel_action = 2131493203;
			
			public const int center = 2131492943;
			
			public const int center_horizontal = 2131492944;
			
			public const int center_vertical = 2131492945;
			
			public const int checkbox = 2131492989;
			
			public const int chronometer = 2131493211;
			
			public const int clip_horizontal = 2131492952;
			
			public const int clip_vertical = 2131492953;
			
			public const int collapseActionView = 2131492932;
			
			public const int ColorItemButton = 2131493107;
			
			public const int color_picker_recycler = 2131493106;
			
			public const int container = 2131493013;
			
			public const int container_stub = 2131493158;
			
			public const int contentPanel = 2131492976;
			
			public const int content_container = 2131493084;
			
			public const int content_frame = 2131493172;
			
			public const int coordinator = 2131493140;
			
			public const int ctx_mnu_cancel = 2131493372;
			
			public const int ctx_mnu_color = 2131493374;
			
			public const int ctx_mnu_file = 2131493370;
			
			public const int ctx_mnu_icon = 2131493373;
			
			public const int ctx_mnu_remove = 2131493371;
			
			public const int ctx_mnu_update = 2131493369;
			
			public const int custom = 2131492983;
			
			public const int customPanel = 2131492982;
			
			public const int dark = 2131492904;
			
			public const int db_active_pi = 2131493126;
			
			public const int db_active_pi_label = 2131493123;
			
			public const int db_credits = 2131493119;
			
			public const int db_ctx_menu = 2131493129;
			
			public const int db_description = 2131493118;
			
			public const int db_fail = 2131493128;
			
			public const int db_is_active = 2131493127;
			
			public const int db_item_cred_container = 2131493131;
			
			public const int db_item_defaults_container = 2131493114;
			
			public const int db_item_deflimit = 2131493115;
			
			public const int db_item_deftype = 2131493116;
			
			public const int db_item_error = 2131493109;
			
			public const int db_item_format = 2131493113;
			
			public const int db_item_format_container = 2131493112;
			
			public const int db_item_login = 2131493132;
			
			public const int db_item_name = 2131493110;
			
			public const int db_item_password = 2131493133;
			
			public const int db_item_schedule = 2131493134;
			
			public const int db_item_url = 2131493111;
			
			public const int db_last_update = 2131493124;
			
			public const int db_last_update_label = 2131493121;
			
			public const int db_name = 2131493117;
			
			public const int db_predefined_list = 2131493135;
			
			public const int db_priority_chkbox = 2131493137;
			
			public const int db_priority_descr = 2131493136;
			
			public const int db_progress = 2131493130;
			
			public const int db_source_type = 2131493120;
			
			public const int db_total_pi = 2131493125;
			
			public const int db_total_pi_label = 2131493122;
			
			public const int dblist_recycler = 2131493108;
			
			public const int decor_content_parent = 2131492996;
			
			public const int default_activity_button = 2131492970;
			
			public const int design_bottom_sheet = 2131493142;
			
			public const int design_menu_item_action_area = 2131493149;
			
			public const int design_menu_item_action_area_stub = 2131493148;
			
			public const int design_menu_item_text = 2131493147;
			
			public const int design_navigation_view = 2131493146;
			
			public const int disableHome = 2131492908;
			
			public const int distance = 2131493178;
			
			public const int distance_label = 2131493162;
			
			public const int drawer_layout = 2131493170;
			
			public const int edit_query = 2131493000;
			
			public const int end = 2131492923;
			
			public const int end_padder = 2131493217;
			
			public const int enterAlways = 2131492938;
			
			public const int enterAlwaysCollapsed = 2131492939;
			
			public const int events = 2131493313;
			
			public const int exitUntilCollapsed = 2131492940;
			
			public const int expand_activities_button = 2131492968;
			
			public const int expanded_menu = 2131492988;
			
			public const int fab = 2131493181;
			
			public const int fabpanel = 2131493180;
			
			public const int fill = 2131492954;
			
			public const int fill_horizontal = 2131492955;
			
			public const int fill_vertical = 2131492946;
			
			public const int @fixed = 2131492958;
			
			public const int forever = 2131492962;
			
			public const int fw_action_map = 2131493151;
			
			public const int fw_action_stop = 2131493152;
			
			public const int gauge = 2131493155;
			
			public const int ghost_view = 2131492874;
			
			public const int heading = 2131493317;
			
			public const int home = 2131492869;
			
			public const int homeAsUp = 2131492909;
			
			public const int hybrid = 2131492893;
			
			public const int iap_icon_bk = 2131493254;
			
			public const int iap_icon_future = 2131493259;
			
			public const int iap_icon_hud = 2131493258;
			
			public const int iap_icon_maxspeed = 2131493257;
			
			public const int icon = 2131492972;
			
			public const int icon_frame = 2131493021;
			
			public const int icon_group = 2131493216;
			
			public const int icon_only = 2131492900;
			
			public const int icon_picker_recycler = 2131493167;
			
			public const int ifRoom = 2131492933;
			
			public const int image = 2131492969;
			
			public const int info = 2131493212;
			
			public const int info_frame = 2131493175;
			
			public const int italic = 2131492963;
			
			public const int item_touch_helper_previous_elevation = 2131492864;
			
			public const int largeLabel = 2131493139;
			
			public const int latitude = 2131493315;
			
			public const int left = 2131492947;
			
			public const int light = 2131492905;
			
			public const int line1 = 2131492887;
			
			public const int line3 = 2131492888;
			
			public const int list = 2131493249;
			
			public const int listMode = 2131492906;
			
			public const int list_item = 2131492971;
			
			public const int logo = 2131493156;
			
			public const int longitude = 2131493314;
			
			public const int map = 2131493188;
			
			public const int map_frame = 2131493182;
			
			public const int map_mode_auto = 2131493191;
			
			public const int map_mode_day = 2131493189;
			
			public const int map_mode_night = 2131493190;
			
			public const int map_mode_sat = 2131493192;
			
			public const int map_mode_zoom = 2131493193;
			
			public const int mapzoominfo = 2131493185;
			
			public const int masked = 2131493356;
			
			public const int media_actions = 2131493205;
			
			public const int message = 2131493333;
			
			public const int middle = 2131492924;
			
			public const int mini = 2131492957;
			
			public const int multiply = 2131492915;
			
			public const int nav_about = 2131493388;
			
			public const int nav_buy = 2131493389;
			
			public const int nav_dashboard = 2131493379;
			
			public const int nav_directionup = 2131493383;
			
			public const int nav_help = 2131493387;
			
			public const int nav_hud = 2131493378;
			
			public const int nav_mapmode = 2131493382;
			
			public const int nav_moto = 2131493380;
			
			public const int nav_other = 2131493385;
			
			public const int nav_refund = 2131493390;
			
			public const int nav_settings = 2131493386;
			
			public const int nav_status = 2131493381;
			
			public const int nav_traffic = 2131493384;
			
			public const int nav_view = 2131493171;
			
			public const int navheader_expire_date_label = 2131493194;
			
			public const int navheader_expire_date_value = 2131493195;
			
			public const int navigation_header_container = 2131493145;
			
			public const int never = 2131492934;
			
			public const int none = 2131492894;
			
			public const int normal = 2131492895;
			
			public const int notification_background = 2131493214;
			
			public const int notification_main_column = 2131493208;
			
			public const int notification_main_column_container = 2131493207;
			
			public const int osmstreetname = 2131493176;
			
			public const int parallax = 2131492950;
			
			public const int parentPanel = 2131492975;
			
			public const int parent_matrix = 2131492875;
			
			public const int pi_attrs = 2131493218;
			
			public const int pi_comment = 2131493235;
			
			public const int pi_comments = 2131493230;
			
			public const int pi_descr = 2131493220;
			
			public const int pi_descr_block = 2131493219;
			
			public const int pi_device = 2131493222;
			
			public const int pi_device_block = 2131493221;
			
			public const int pi_dislikes = 2131493227;
			
			public const int pi_dislikes_icon = 2131493226;
			
			public const int pi_feedback_block = 2131493233;
			
			public const int pi_feedback_type = 2131493234;
			
			public const int pi_lifetime = 2131493229;
			
			public const int pi_lifetime_block = 2131493228;
			
			public const int pi_likes = 2131493225;
			
			public const int pi_likes_icon = 2131493224;
			
			public const int pi_rating = 2131493223;
			
			public const int pi_schedule = 2131493232;
			
			public const int pi_schedule_block = 2131493231;
			
			public const int pictogram = 2131493160;
			
			public const int pictogram_container = 2131493347;
			
			public const int pictogram_modifier = 2131493161;
			
			public const int pin = 2131492951;
			
			public const int poi_cancel = 2131493273;
			
			public const int poi_dir_both = 2131493272;
			
			public const int poi_dir_my = 2131493270;
			
			public const int poi_dir_opposite = 2131493271;
			
			public const int poi_direction = 2131493269;
			
			public const int IconItemImage = 2131493169;
			
			public const int IconItemFrame = 2131493168;
			
			public const int poi_items_recycler = 2131493267;
			
			public const int poi_name = 2131493268;
			
			public const int item_icon = 2131493266;
			
			public const int poi_send = 2131493274;
			
			public const int poitype_code = 2131493238;
			
			public const int poitype_count = 2131493239;
			
			public const int poitype_hideonmap = 2131493246;
			
			public const int poitype_icon = 2131493236;
			
			public const int poitype_is_active = 2131493240;
			
			public const int poitype_is_checked = 2131493244;
			
			public const int poitype_name = 2131493237;
			
			public const int poitype_name_layout = 2131493245;
			
			public const int poitype_realtime = 2131493247;
			
			public const int poitypes_list = 2131493243;
			
			public const int poitypes_list_layout = 2131493242;
			
			public const int poitypes_recycler = 2131493241;
			
			public const int prefs = 2131493287;
			
			public const int price_container = 2131493261;
			
			public const int primary_alert = 2131493159;
			
			public const int progress = 2131493163;
			
			public const int progress_circular = 2131492870;
			
			public const int progress_horizontal = 2131492871;
			
			public const int purchase_background_description = 2131493255;
			
			public const int purchase_description = 2131493253;
			
			public const int purchase_go = 2131493263;
			
			public const int purchase_iap_maxspeed = 2131493256;
			
			public const int purchase_price = 2131493262;
			
			public const int purchase_rate = 2131493265;
			
			public const int purchase_thanks = 2131493264;
			
			public const int purchase_trial_now = 2131493260;
			
			public const int radio = 2131492991;
			
			public const int realtime_fail = 2131493173;
			
			public const int right = 2131492948;
			
			public const int right_icon = 2131493213;
			
			public const int right_side = 2131493209;
			
			public const int rn_ctx_menu = 2131493280;
			
			public const int rn_description = 2131493276;
			
			public const int rn_is_active = 2131493279;
			
			public const int rn_last_error = 2131493283;
			
			public const int rn_name = 2131493275;
			
			public const int rn_picker_recycler = 2131493285;
			
			public const int rn_progress = 2131493281;
			
			public const int rn_size = 2131493277;
			
			public const int rn_size_progress = 2131493282;
			
			public const int rn_update = 2131493284;
			
			public const int rn_version = 2131493278;
			
			public const int rnlist_recycler = 2131493286;
			
			public const int safespeed = 2131493348;
			
			public const int satellite = 2131492896;
			
			public const int save_image_matrix = 2131492876;
			
			public const int save_non_transition_alpha = 2131492877;
			
			public const int save_scale_type = 2131492878;
			
			public const int screen = 2131492916;
			
			public const int scroll = 2131492941;
			
			public const int scrollIndicatorDown = 2131492981;
			
			public const int scrollIndicatorUp = 2131492977;
			
			public const int scrollView = 2131492978;
			
			public const int scrollable = 2131492959;
			
			public const int search_badge = 2131493002;
			
			public const int search_bar = 2131493001;
			
			public const int search_button = 2131493003;
			
			public const int search_close_btn = 2131493008;
			
			public const int search_edit_frame = 2131493004;
			
			public const int search_go_btn = 2131493010;
			
			public const int search_mag_icon = 2131493005;
			
			public const int search_plate = 2131493006;
			
			public const int search_src_text = 2131493007;
			
			public const int search_voice_btn = 2131493011;
			
			public const int secondary_alerts = 2131493164;
			
			public const int seekbar = 2131493250;
			
			public const int seekbar_value = 2131493251;
			
			public const int select_dialog_listview = 2131493012;
			
			public const int shortcut = 2131492990;
			
			public const int showCustom = 2131492910;
			
			public const int showHome = 2131492911;
			
			public const int showTitle = 2131492912;
			
			public const int sl_changes_alerts = 2131493307;
			
			public const int sl_changes_minspeed = 2131493311;
			
			public const int sl_changes_minspeed_label = 2131493310;
			
			public const int sl_changes_relspeed = 2131493309;
			
			public const int sl_changes_relspeed_label = 2131493308;
			
			public const int sl_load_roadnetwork = 2131493302;
			
			public const int sl_no_roadnetwork = 2131493301;
			
			public const int sl_overspeeding_control = 2131493303;
			
			public const int sl_overspeeding_control_aggressive = 2131493304;
			
			public const int sl_overspeeding_sound = 2131493306;
			
			public const int sl_show_on_map = 2131493312;
			
			public const int sl_test_sound = 2131493305;
			
			public const int smallLabel = 2131493138;
			
			public const int small_pictogram = 2131493349;
			
			public const int snackbar_action = 2131493144;
			
			public const int snackbar_text = 2131493143;
			
			public const int snap = 2131492942;
			
			public const int sound_volume = 2131493341;
			
			public const int sound_volume_label = 2131493340;
			
			public const int spacer = 2131492974;
			
			public const int speech_original_names = 2131493295;
			
			public const int speech_pitch = 2131493299;
			
			public const int speech_pitch_label = 2131493298;
			
			public const int speech_rate = 2131493297;
			
			public const int speech_rate_label = 2131493296;
			
			public const int speech_test = 2131493300;
			
			public const int speech_voice = 2131493292;
			
			public const int speech_voice_fix_tts = 2131493290;
			
			public const int speech_voice_label = 2131493291;
			
			public const int speech_voice_limit = 2131493294;
			
			public const int speech_voice_no_tts = 2131493288;
			
			public const int speech_voice_no_tts_message = 2131493289;
			
			public const int speech_voice_select = 2131493293;
			
			public const int speech_volume = 2131493339;
			
			public const int speech_volume_label = 2131493338;
			
			public const int speed = 2131493316;
			
			public const int speedlimit = 2131493153;
			
			public const int speedlimit_frame = 2131493179;
			
			public const int speedometer = 2131493157;
			
			public const int speedometer_frame = 2131493174;
			
			public const int spinner = 2131493248;
			
			public const int split_action_bar = 2131492872;
			
			public const int src_atop = 2131492917;
			
			public const int src_in = 2131492918;
			
			public const int src_over = 2131492919;
			
			public const int standard = 2131492901;
			
			public const int start = 2131492949;
			
			public const int started = 2131493319;
			
			public const int status_bar_latest_event_content = 2131493204;
			
			public const int submenuarrow = 2131492992;
			
			public const int submit_area = 2131493009;
			
			public const int switchWidget = 2131493252;
			
			public const int tabMode = 2131492907;
			
			public const int tag_transition_group = 2131492889;
			
			public const int terrain = 2131492897;
			
			public const int text = 2131492890;
			
			public const int text2 = 2131492891;
			
			public const int textSpacerNoButtons = 2131492980;
			
			public const int textSpacerNoTitle = 2131492979;
			
			public const int text_input_password_toggle = 2131493150;
			
			public const int textinput_counter = 2131492884;
			
			public const int textinput_error = 2131492885;
			
			public const int time = 2131493210;
			
			public const int title = 2131492892;
			
			public const int titleDividerNoCustom = 2131492987;
			
			public const int title_template = 2131492985;
			
			public const int tolerance_avgspeed = 2131493329;
			
			public const int tolerance_margin1percent = 2131493323;
			
			public const int tolerance_margin1percent_label = 2131493322;
			
			public const int tolerance_margin1speed = 2131493321;
			
			public const int tolerance_margin1speed_label = 2131493320;
			
			public const int tolerance_margin2percent = 2131493327;
			
			public const int tolerance_margin2percent_label = 2131493326;
			
			public const int tolerance_margin2threshold = 2131493325;
			
			public const int tolerance_margin2threshold_label = 2131493324;
			
			public const int tolerance_radars = 2131493328;
			
			public const int toolbar = 2131493015;
			
			public const int toolbar_button_1 = 2131493330;
			
			public const int toolbar_button_2 = 2131493332;
			
			public const int toolbar_buttons_block = 2131493331;
			
			public const int toolbar_layout = 2131493014;
			
			public const int top = 2131492937;
			
			public const int topPanel = 2131492984;
			
			public const int total_speedtraps = 2131493198;
			
			public const int touch_outside = 2131493141;
			
			public const int trackme = 2131493187;
			
			public const int transition_current_scene = 2131492879;
			
			public const int transition_layout_save = 2131492880;
			
			public const int transition_position = 2131492881;
			
			public const int transition_scene_layoutid_cache = 2131492882;
			
			public const int transition_transform = 2131492883;
			
			public const int uniform = 2131492920;
			
			public const int up = 2131492873;
			
			public const int useLogo = 2131492913;
			
			public const int view_offset_helper = 2131492886;
			
			public const int visible = 2131493355;
			
			public const int voice_locale = 2131493337;
			
			public const int voice_name = 2131493336;
			
			public const int voice_picker_recycler = 2131493334;
			
			public const int voice_radio = 2131493335;
			
			public const int web = 2131493318;
			
			public const int wide = 2131492902;
			
			public const int widgetBackground = 2131493350;
			
			public const int ImagewidgetActive = 2131493351;
			
			public const int widget_frame = 2131493060;
			
			public const int withText = 2131492935;
			
			public const int wrap_content = 2131492921;
			
			public const int zip_filename = 2131493352;
			
			public const int zip_picker_recycler = 2131493354;
			
			public const int zip_size = 2131493353;
			
			public const int zoomminus = 2131493186;
			
			public const int zoompanel = 2131493183;
			
			public const int zoomplus = 2131493184;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public class Integer {
			
			public const int abc_config_activityDefaultDur = 2131230721;
			
			public const int abc_config_activityShortDur = 2131230722;
			
			public const int app_bar_elevation_anim_duration = 2131230726;
			
			public const int bottom_sheet_slide_duration = 2131230727;
			
			public const int cancel_button_image_alpha = 2131230723;
			
			public const int config_tooltipAnimTime = 2131230724;
			
			public const int design_snackbar_text_max_lines = 2131230725;
			
			public const int google_play_services_version = 2131230720;
			
			public const int hide_password_duration = 2131230728;
			
			public const int item_columns = 2131230731;
			
			public const int show_password_duration = 2131230729;
			
			public const int status_bar_notification_info_maxnum = 2131230730;
			
			static Integer() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer() {
			}
		}
		
		public class Layout {
			
			public const int abc_action_bar_title_item = 2130903040;
			
			public const int abc_action_bar_up_container = 2130903041;
			
			public const int abc_action_menu_item_layout = 2130903042;
			
			public const int abc_action_menu_layout = 2130903043;
			
			public const int abc_action_mode_bar = 2130903044;
			
			public const int abc_action_mode_close_item_material = 2130903045;
			
			public const int abc_activity_chooser_view = 2130903046;
			
			public const int abc_activity_chooser_view_list_item = 2130903047;
			
			public const int abc_alert_dialog_button_bar_material = 2130903048;
			
			public const int abc_alert_dialog_material = 2130903049;
			
			public const int abc_alert_dialog_title_material = 2130903050;
			
			public const int abc_dialog_title_material = 2130903051;
			
			public const int abc_expanded_menu_layout = 2130903052;
			
			public const int abc_list_menu_item_checkbox = 2130903053;
			
			public const int abc_list_menu_item_icon = 2130903054;
			
			public const int abc_list_menu_item_layout = 2130903055;
			
			public const int abc_list_menu_item_radio = 2130903056;
			
			public const int abc_popup_menu_header_item_layout = 2130903057;
			
			public const int abc_popup_menu_item_layout = 2130903058;
			
			public const int abc_screen_content_include = 2130903059;
			
			public const int abc_screen_simple = 2130903060;
			
			public const int abc_screen_simple_overlay_action_mode = 2130903061;
			
			public const int abc_screen_toolbar = 2130903062;
			
			public const int abc_search_dropdown_item_icons_2line = 2130903063;
			
			public const int abc_search_view = 2130903064;
			
			public const int abc_select_dialog_material = 2130903065;
			
			public const int about = 2130903066;
			
			public const int alert = 2130903067;
			
			public const int alert_apply = 2130903068;
			
			public const int alert_list_item = 2130903069;
			
			public const int alertslist = 2130903070;
			
			public const int dialog_megacity_option = 2130903071;
			
			public const int dialog_schedule_option = 2130903072;
			
			public const int avgspeed_control = 2130903073;
			
			public const int beeper = 2130903074;
			
			public const int bt_settings = 2130903075;
			
			public const int btdevice_selector = 2130903076;
			
			public const int btdevice_selector_list_item = 2130903077;
			
			public const int color_picker = 2130903078;
			
			public const int item_color = 2130903079;
			
			public const int databases = 2130903080;
			
			public const int db_file = 2130903081;
			
			public const int radar_source_content = 2130903082;
			
			public const int db_online = 2130903083;
			
			public const int db_predefined_1world = 2130903084;
			
			public const int db_predefined_exussr = 2130903085;
			
			public const int db_priority = 2130903086;
			
			public const int design_bottom_navigation_item = 2130903087;
			
			public const int design_bottom_sheet_dialog = 2130903088;
			
			public const int design_layout_snackbar = 2130903089;
			
			public const int design_layout_snackbar_include = 2130903090;
			
			public const int design_layout_tab_icon = 2130903091;
			
			public const int design_layout_tab_text = 2130903092;
			
			public const int design_menu_item_action_area = 2130903093;
			
			public const int design_navigation_item = 2130903094;
			
			public const int design_navigation_item_header = 2130903095;
			
			public const int design_navigation_item_separator = 2130903096;
			
			public const int design_navigation_item_subheader = 2130903097;
			
			public const int design_navigation_menu = 2130903098;
			
			public const int design_navigation_menu_item = 2130903099;
			
			public const int design_text_input_password_icon = 2130903100;
			
			public const int fw_actions_dark = 2130903101;
			
			public const int fw_actions_light = 2130903102;
			
			public const int fw_average = 2130903103;
			
			public const int fw_gauge = 2130903104;
			
			public const int fw_logo = 2130903105;
			
			public const int fw_speed = 2130903106;
			
			public const int hud = 2130903107;
			
			public const int icon_picker = 2130903108;
			
			public const int item_icon = 2130903109;
			
			public const int main = 2130903110;
			
			public const int main_dashboard = 2130903111;
			
			public const int main_map = 2130903112;
			
			public const int map = 2130903113;
			
			public const int map_mode = 2130903114;
			
			public const int nav_header = 2130903115;
			
			public const int notification_action = 2130903116;
			
			public const int notification_action_tombstone = 2130903117;
			
			public const int notification_media_action = 2130903118;
			
			public const int notification_media_cancel_action = 2130903119;
			
			public const int notification_template_big_media = 2130903120;
			
			public const int notification_template_big_media_custom = 2130903121;
			
			public const int notification_template_big_media_narrow = 2130903122;
			
			public const int notification_template_big_media_narrow_custom = 2130903123;
			
			public const int notification_template_custom_big = 2130903124;
			
			public const int notification_template_icon_group = 2130903125;
			
			public const int notification_template_lines_media = 2130903126;
			
			public const int notification_template_media = 2130903127;
			
			public const int notification_template_media_custom = 2130903128;
			
			public const int notification_template_part_chronometer = 2130903129;
			
			public const int notification_template_part_time = 2130903130;
			
			public const int pi_properties = 2130903131;
			
			public const int poitype_list_item = 2130903132;
			
			public const int poitype_selector = 2130903133;
			
			public const int poitype_selector_list_item = 2130903134;
			
			public const int poitype_settings = 2130903135;
			
			public const int poitypes = 2130903136;
			
			public const int preference = 2130903137;
			
			public const int preference_category = 2130903138;
			
			public const int preference_dialog_edittext = 2130903139;
			
			public const int preference_dropdown = 2130903140;
			
			public const int preference_information = 2130903141;
			
			public const int preference_list_fragment = 2130903142;
			
			public const int preference_recyclerview = 2130903143;
			
			public const int preference_widget_checkbox = 2130903144;
			
			public const int preference_widget_seekbar = 2130903145;
			
			public const int preference_widget_switch_compat = 2130903146;
			
			public const int purchase = 2130903147;
			
			public const int poi_to_report_item = 2130903148;
			
			public const int report_window = 2130903149;
			
			public const int rn_list_item = 2130903150;
			
			public const int rn_list_picker_item = 2130903151;
			
			public const int rn_picker = 2130903152;
			
			public const int roadnetworks = 2130903153;
			
			public const int select_dialog_item_material = 2130903154;
			
			public const int select_dialog_multichoice_material = 2130903155;
			
			public const int select_dialog_singlechoice_material = 2130903156;
			
			public const int settings = 2130903157;
			
			public const int settings_item = 2130903158;
			
			public const int settings_item_widget = 2130903159;
			
			public const int sl_presentation = 2130903160;
			
			public const int speech = 2130903161;
			
			public const int speed_limits = 2130903162;
			
			public const int status = 2130903163;
			
			public const int support_simple_spinner_dropdown_item = 2130903164;
			
			public const int tolerance = 2130903165;
			
			public const int toolbar = 2130903166;
			
			public const int toolbar_with_1button = 2130903167;
			
			public const int toolbar_with_2buttons = 2130903168;
			
			public const int tooltip = 2130903169;
			
			public const int voice_picker = 2130903170;
			
			public const int voice_picker_item = 2130903171;
			
			public const int volume = 2130903172;
			
			public const int vote_window = 2130903173;
			
			public const int warning_basic = 2130903174;
			
			public const int warning_close_horizontal = 2130903175;
			
			public const int warning_close_vertical = 2130903176;
			
			public const int warning_horizontal = 2130903177;
			
			public const int warning_horizontal_small = 2130903178;
			
			public const int warning_vertical = 2130903179;
			
			public const int warning_vertical_small = 2130903180;
			
			public const int warning_with_text = 2130903181;
			
			public const int appwidget = 2130903182;
			
			public const int zip_list_picker_item = 2130903183;
			
			public const int zip_picker = 2130903184;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class Menu {
			
			public const int alert = 2131755008;
			
			public const int alert_new = 2131755009;
			
			public const int alerts_list = 2131755010;
			
			public const int db = 2131755011;
			
			public const int db_context = 2131755012;
			
			public const int icon_context = 2131755013;
			
			public const int main = 2131755014;
			
			public const int nav_menu = 2131755015;
			
			public const int nav_menu_buy = 2131755016;
			
			public const int poitype = 2131755017;
			
			public const int rn = 2131755018;
			
			public const int rn_context = 2131755019;
			
			public const int status = 2131755020;
			
			static Menu() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {
			}
		}
		
		public class Mipmap {
			
			public const int ic_stat_car_info = 2130968576;
			
			static Mipmap() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Mipmap() {
			}
		}
		
		public class Styleable {
			
			public static int[] DoubleTextView = new int[] {
					2130771968};
			
			public static int[] IconDistanceLabel = new int[] {
					2130771969,
					2130771970};
			
			static Styleable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Styleable() {
			}
		}
		
		public class Xml {
			
			public const int appwidgetprovider = 2131034112;
			
			public const int preferences = 2131034113;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
	}
}
#pragma warning restore 1591
