#pragma warning disable 1591

namespace SpeedtrapAlertAndroid {
	/// <summary>
	/// Aapt generated file to help with access to resources
	/// </summary>
	public partial class Resource {
		public class Raw {
			// aapt resource value: 0x7f070000
			public const int dingding=2131165184;
			
			// aapt resource value: 0x7f070001
			public const int haydensashi=2131165185;
			
			// aapt resource value: 0x7f070002
			public const int janhgm=2131165186;
			
			// aapt resource value: 0x7f070003
			public const int jobro=2131165187;
			
			// aapt resource value: 0x7f070004
			public const int philitup=2131165188;
			
			// aapt resource value: 0x7f070005
			public const int tone_bleep=2131165189;
			
			// aapt resource value: 0x7f070006
			public const int wine_glass_hit=2131165190;
			
			// aapt resource value: 0x7f070007
			public const int zimbot=2131165191;
			
			static Raw() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw() {
			}
		}
		
		public class String {
			// aapt resource value: 0x7f090013
			public const int abc_action_bar_home_description=2131296275;
			
			// aapt resource value: 0x7f090014
			public const int abc_action_bar_up_description=2131296276;
			
			// aapt resource value: 0x7f090015
			public const int abc_action_menu_overflow_description=2131296277;
			
			// aapt resource value: 0x7f090016
			public const int abc_action_mode_done=2131296278;
			
			// aapt resource value: 0x7f090017
			public const int abc_activity_chooser_view_see_all=2131296279;
			
			// aapt resource value: 0x7f090018
			public const int abc_activitychooserview_choose_application=2131296280;
			
			// aapt resource value: 0x7f090019
			public const int abc_capital_off=2131296281;
			
			// aapt resource value: 0x7f09001a
			public const int abc_capital_on=2131296282;
			
			// aapt resource value: 0x7f090025
			public const int abc_font_family_body_1_material=2131296293;
			
			// aapt resource value: 0x7f090026
			public const int abc_font_family_body_2_material=2131296294;
			
			// aapt resource value: 0x7f090027
			public const int abc_font_family_button_material=2131296295;
			
			// aapt resource value: 0x7f090028
			public const int abc_font_family_caption_material=2131296296;
			
			// aapt resource value: 0x7f090029
			public const int abc_font_family_display_1_material=2131296297;
			
			// aapt resource value: 0x7f09002a
			public const int abc_font_family_display_2_material=2131296298;
			
			// aapt resource value: 0x7f09002b
			public const int abc_font_family_display_3_material=2131296299;
			
			// aapt resource value: 0x7f09002c
			public const int abc_font_family_display_4_material=2131296300;
			
			// aapt resource value: 0x7f09002d
			public const int abc_font_family_headline_material=2131296301;
			
			// aapt resource value: 0x7f09002e
			public const int abc_font_family_menu_material=2131296302;
			
			// aapt resource value: 0x7f09002f
			public const int abc_font_family_subhead_material=2131296303;
			
			// aapt resource value: 0x7f090030
			public const int abc_font_family_title_material=2131296304;
			
			// aapt resource value: 0x7f09001b
			public const int abc_search_hint=2131296283;
			
			// aapt resource value: 0x7f09001c
			public const int abc_searchview_description_clear=2131296284;
			
			// aapt resource value: 0x7f09001d
			public const int abc_searchview_description_query=2131296285;
			
			// aapt resource value: 0x7f09001e
			public const int abc_searchview_description_search=2131296286;
			
			// aapt resource value: 0x7f09001f
			public const int abc_searchview_description_submit=2131296287;
			
			// aapt resource value: 0x7f090020
			public const int abc_searchview_description_voice=2131296288;
			
			// aapt resource value: 0x7f090021
			public const int abc_shareactionprovider_share_with=2131296289;
			
			// aapt resource value: 0x7f090022
			public const int abc_shareactionprovider_share_with_application=2131296290;
			
			// aapt resource value: 0x7f090023
			public const int abc_toolbar_collapse_description=2131296291;
			
			// aapt resource value: 0x7f0901f0
			public const int about_free_version=2131296752;
			
			// aapt resource value: 0x7f0901ee
			public const int about_full_version=2131296750;
			
			// aapt resource value: 0x7f0901f1
			public const int about_rate=2131296753;
			
			// aapt resource value: 0x7f0901eb
			public const int about_title=2131296747;
			
			// aapt resource value: 0x7f0901ef
			public const int about_trial_version=2131296751;
			
			// aapt resource value: 0x7f0901ec
			public const int about_version=2131296748;
			
			// aapt resource value: 0x7f0901ed
			public const int about_version_code=2131296749;
			
			// aapt resource value: 0x7f09017b
			public const int alert_apply=2131296635;
			
			// aapt resource value: 0x7f09017c
			public const int alert_apply_description=2131296636;
			
			// aapt resource value: 0x7f0901a4
			public const int alert_beeper=2131296676;
			
			// aapt resource value: 0x7f0901a5
			public const int alert_beeper_speed=2131296677;
			
			// aapt resource value: 0x7f0901a3
			public const int alert_cont_warning=2131296675;
			
			// aapt resource value: 0x7f090199
			public const int alert_cont_warning_vocal=2131296665;
			
			// aapt resource value: 0x7f0901a1
			public const int alert_distance=2131296673;
			
			// aapt resource value: 0x7f090192
			public const int alert_first_warning=2131296658;
			
			// aapt resource value: 0x7f090193
			public const int alert_first_warning_value=2131296659;
			
			// aapt resource value: 0x7f09017e
			public const int alert_general=2131296638;
			
			// aapt resource value: 0x7f0901a7
			public const int alert_hidden_on_map=2131296679;
			
			// aapt resource value: 0x7f0901a6
			public const int alert_hide_on_map=2131296678;
			
			// aapt resource value: 0x7f09017f
			public const int alert_hint_name=2131296639;
			
			// aapt resource value: 0x7f09017d
			public const int alert_how_to_apply=2131296637;
			
			// aapt resource value: 0x7f09017a
			public const int alert_new=2131296634;
			
			// aapt resource value: 0x7f090182
			public const int alert_poitypes=2131296642;
			
			// aapt resource value: 0x7f090184
			public const int alert_popup=2131296644;
			
			// aapt resource value: 0x7f090189
			public const int alert_popup_apply_to_all=2131296649;
			
			// aapt resource value: 0x7f090187
			public const int alert_popup_defposition=2131296647;
			
			// aapt resource value: 0x7f09018a
			public const int alert_popup_free_version=2131296650;
			
			// aapt resource value: 0x7f090185
			public const int alert_popup_label=2131296645;
			
			// aapt resource value: 0x7f09018c
			public const int alert_popup_list_basic=2131296652;
			
			// aapt resource value: 0x7f09018e
			public const int alert_popup_list_horizontal=2131296654;
			
			// aapt resource value: 0x7f09018b
			public const int alert_popup_list_none=2131296651;
			
			// aapt resource value: 0x7f090190
			public const int alert_popup_list_small_horizontal=2131296656;
			
			// aapt resource value: 0x7f090191
			public const int alert_popup_list_small_vertical=2131296657;
			
			// aapt resource value: 0x7f09018f
			public const int alert_popup_list_vertical=2131296655;
			
			// aapt resource value: 0x7f09018d
			public const int alert_popup_list_with_text=2131296653;
			
			// aapt resource value: 0x7f090188
			public const int alert_popup_position=2131296648;
			
			// aapt resource value: 0x7f090186
			public const int alert_popup_test_label=2131296646;
			
			// aapt resource value: 0x7f090195
			public const int alert_relative_speed=2131296661;
			
			// aapt resource value: 0x7f090196
			public const int alert_relative_speed_no_break=2131296662;
			
			// aapt resource value: 0x7f090181
			public const int alert_select_color=2131296641;
			
			// aapt resource value: 0x7f090180
			public const int alert_select_icon=2131296640;
			
			// aapt resource value: 0x7f090183
			public const int alert_select_poitypes=2131296643;
			
			// aapt resource value: 0x7f090197
			public const int alert_sound=2131296663;
			
			// aapt resource value: 0x7f0901a2
			public const int alert_time=2131296674;
			
			// aapt resource value: 0x7f090194
			public const int alert_vardistance=2131296660;
			
			// aapt resource value: 0x7f090198
			public const int alert_voice=2131296664;
			
			// aapt resource value: 0x7f09019f
			public const int alert_voice_all_distance_last=2131296671;
			
			// aapt resource value: 0x7f0901a0
			public const int alert_voice_all_limit_last=2131296672;
			
			// aapt resource value: 0x7f09019e
			public const int alert_voice_limit_distance=2131296670;
			
			// aapt resource value: 0x7f09019b
			public const int alert_voice_name=2131296667;
			
			// aapt resource value: 0x7f09019d
			public const int alert_voice_name_distance=2131296669;
			
			// aapt resource value: 0x7f09019c
			public const int alert_voice_name_limit=2131296668;
			
			// aapt resource value: 0x7f09019a
			public const int alert_voice_none=2131296666;
			
			// aapt resource value: 0x7f090176
			public const int MEGACITYMODE_DLG_TITLE=2131296630;
			
			// aapt resource value: 0x7f090178
			public const int alerts_megacity_description=2131296632;
			
			// aapt resource value: 0x7f090177
			public const int alerts_megacity_label=2131296631;
			
			// aapt resource value: 0x7f090179
			public const int alert_confirm_reset_dialog_title=2131296633;
			
			// aapt resource value: 0x7f090173
			public const int TFP_DLG_TITLE=2131296627;
			
			// aapt resource value: 0x7f090175
			public const int alerts_schedule_description=2131296629;
			
			// aapt resource value: 0x7f090174
			public const int alerts_schedule_label=2131296628;
			
			// aapt resource value: 0x7f090172
			public const int alerts_title=2131296626;
			
			// aapt resource value: 0x7f09020a
			public const int alertservice_notification_title=2131296778;
			
			// aapt resource value: 0x7f09003a
			public const int app_name=2131296314;
			
			// aapt resource value: 0x7f09003b
			public const int app_name_moto=2131296315;
			
			// aapt resource value: 0x7f090209
			public const int app_ok=2131296777;
			
			// aapt resource value: 0x7f090031
			public const int appbar_scrolling_view_behavior=2131296305;
			
			// aapt resource value: 0x7f090058
			public const int audio_channel_alarm=2131296344;
			
			// aapt resource value: 0x7f09005a
			public const int audio_channel_media=2131296346;
			
			// aapt resource value: 0x7f090059
			public const int audio_channel_notification_ringtone=2131296345;
			
			// aapt resource value: 0x7f09005b
			public const int audio_channel_voice_communication=2131296347;
			
			// aapt resource value: 0x7f09005d
			public const int audio_ea_auto=2131296349;
			
			// aapt resource value: 0x7f09005c
			public const int audio_ea_disabled=2131296348;
			
			// aapt resource value: 0x7f09005e
			public const int audio_ea_enabled=2131296350;
			
			// aapt resource value: 0x7f0901c9
			public const int avgspeed_beeper=2131296713;
			
			// aapt resource value: 0x7f0901cb
			public const int avgspeed_igo4_as_start=2131296715;
			
			// aapt resource value: 0x7f0901cc
			public const int avgspeed_igo4_as_start_description=2131296716;
			
			// aapt resource value: 0x7f0901c6
			public const int avgspeed_mode_full=2131296710;
			
			// aapt resource value: 0x7f0901cd
			public const int avgspeed_mode_full_description=2131296717;
			
			// aapt resource value: 0x7f0901c8
			public const int avgspeed_mode_nothing=2131296712;
			
			// aapt resource value: 0x7f0901cf
			public const int avgspeed_mode_nothing_description=2131296719;
			
			// aapt resource value: 0x7f0901c7
			public const int avgspeed_mode_reset=2131296711;
			
			// aapt resource value: 0x7f0901ce
			public const int avgspeed_mode_reset_description=2131296718;
			
			// aapt resource value: 0x7f0901ca
			public const int avgspeed_only_legal_speed=2131296714;
			
			// aapt resource value: 0x7f0901c5
			public const int avgspeed_title=2131296709;
			
			// aapt resource value: 0x7f0901c4
			public const int beeper_auto_interval=2131296708;
			
			// aapt resource value: 0x7f0901c3
			public const int beeper_clicks_increase=2131296707;
			
			// aapt resource value: 0x7f0901bf
			public const int beeper_enabled=2131296703;
			
			// aapt resource value: 0x7f0901c0
			public const int beeper_freq=2131296704;
			
			// aapt resource value: 0x7f0901c2
			public const int beeper_interval=2131296706;
			
			// aapt resource value: 0x7f0901be
			public const int beeper_title=2131296702;
			
			// aapt resource value: 0x7f0901c1
			public const int beeper_volume=2131296705;
			
			// aapt resource value: 0x7f090032
			public const int bottom_sheet_behavior=2131296306;
			
			// aapt resource value: 0x7f0901d6
			public const int bt_action_description=2131296726;
			
			// aapt resource value: 0x7f0901d5
			public const int bt_action_title=2131296725;
			
			// aapt resource value: 0x7f0901d2
			public const int bt_audiochannel_description=2131296722;
			
			// aapt resource value: 0x7f0901d1
			public const int bt_audiochannel_title=2131296721;
			
			// aapt resource value: 0x7f0901d8
			public const int bt_autostart=2131296728;
			
			// aapt resource value: 0x7f0901d7
			public const int bt_autostart_app=2131296727;
			
			// aapt resource value: 0x7f0901d9
			public const int bt_autostop=2131296729;
			
			// aapt resource value: 0x7f0901db
			public const int bt_device_none=2131296731;
			
			// aapt resource value: 0x7f0901dc
			public const int bt_hfp_mode=2131296732;
			
			// aapt resource value: 0x7f0901de
			public const int bt_hfp_mode_mplayer=2131296734;
			
			// aapt resource value: 0x7f0901dd
			public const int bt_hfp_mode_settings=2131296733;
			
			// aapt resource value: 0x7f0901df
			public const int bt_hfp_mode_wait_sco=2131296735;
			
			// aapt resource value: 0x7f0901e0
			public const int bt_hfp_speech_silence=2131296736;
			
			// aapt resource value: 0x7f0901d3
			public const int bt_manage_volume=2131296723;
			
			// aapt resource value: 0x7f0901da
			public const int bt_selector_title=2131296730;
			
			// aapt resource value: 0x7f0901d0
			public const int bt_title=2131296720;
			
			// aapt resource value: 0x7f0901d4
			public const int bt_volume=2131296724;
			
			// aapt resource value: 0x7f090033
			public const int character_counter_pattern=2131296307;
			
			// aapt resource value: 0x7f09004e
			public const int cmd_add=2131296334;
			
			// aapt resource value: 0x7f090052
			public const int cmd_delete=2131296338;
			
			// aapt resource value: 0x7f09004f
			public const int cmd_new=2131296335;
			
			// aapt resource value: 0x7f090050
			public const int cmd_save=2131296336;
			
			// aapt resource value: 0x7f090051
			public const int cmd_save_apply=2131296337;
			
			// aapt resource value: 0x7f090053
			public const int cmd_share=2131296339;
			
			// aapt resource value: 0x7f090001
			public const int common_google_play_services_enable_button=2131296257;
			
			// aapt resource value: 0x7f090002
			public const int common_google_play_services_enable_text=2131296258;
			
			// aapt resource value: 0x7f090003
			public const int common_google_play_services_enable_title=2131296259;
			
			// aapt resource value: 0x7f090004
			public const int common_google_play_services_install_button=2131296260;
			
			// aapt resource value: 0x7f090005
			public const int common_google_play_services_install_text=2131296261;
			
			// aapt resource value: 0x7f090006
			public const int common_google_play_services_install_title=2131296262;
			
			// aapt resource value: 0x7f090007
			public const int common_google_play_services_notification_ticker=2131296263;
			
			// aapt resource value: 0x7f090000
			public const int common_google_play_services_unknown_issue=2131296256;
			
			// aapt resource value: 0x7f090008
			public const int common_google_play_services_unsupported_text=2131296264;
			
			// aapt resource value: 0x7f090009
			public const int common_google_play_services_update_button=2131296265;
			
			// aapt resource value: 0x7f09000a
			public const int common_google_play_services_update_text=2131296266;
			
			// aapt resource value: 0x7f09000b
			public const int common_google_play_services_update_title=2131296267;
			
			// aapt resource value: 0x7f09000c
			public const int common_google_play_services_updating_text=2131296268;
			
			// aapt resource value: 0x7f09000d
			public const int common_google_play_services_wear_update_text=2131296269;
			
			// aapt resource value: 0x7f09000e
			public const int common_open_on_phone=2131296270;
			
			// aapt resource value: 0x7f09000f
			public const int common_signin_button_text=2131296271;
			
			// aapt resource value: 0x7f090010
			public const int common_signin_button_text_long=2131296272;
			
			// aapt resource value: 0x7f09013b
			public const int db_item_active_pi=2131296571;
			
			// aapt resource value: 0x7f09013e
			public const int db_item_cancel_download=2131296574;
			
			// aapt resource value: 0x7f090143
			public const int db_item_credentials=2131296579;
			
			// aapt resource value: 0x7f090147
			public const int db_item_defaults=2131296583;
			
			// aapt resource value: 0x7f09014b
			public const int db_item_deftypes_list=2131296587;
			
			// aapt resource value: 0x7f09014a
			public const int db_item_file=2131296586;
			
			// aapt resource value: 0x7f090142
			public const int db_item_format=2131296578;
			
			// aapt resource value: 0x7f090139
			public const int db_item_last_updated=2131296569;
			
			// aapt resource value: 0x7f090144
			public const int db_item_login=2131296580;
			
			// aapt resource value: 0x7f090140
			public const int db_item_name=2131296576;
			
			// aapt resource value: 0x7f090145
			public const int db_item_passw=2131296581;
			
			// aapt resource value: 0x7f090148
			public const int db_item_radar_type=2131296584;
			
			// aapt resource value: 0x7f09013c
			public const int db_item_remove=2131296572;
			
			// aapt resource value: 0x7f090146
			public const int db_item_schedule=2131296582;
			
			// aapt resource value: 0x7f090149
			public const int db_item_speedlimit=2131296585;
			
			// aapt resource value: 0x7f09013f
			public const int db_item_title=2131296575;
			
			// aapt resource value: 0x7f09013a
			public const int db_item_total_pi=2131296570;
			
			// aapt resource value: 0x7f09013d
			public const int db_item_update=2131296573;
			
			// aapt resource value: 0x7f090141
			public const int db_item_url=2131296577;
			
			// aapt resource value: 0x7f090138
			public const int db_priority_descr=2131296568;
			
			// aapt resource value: 0x7f090137
			public const int db_priority_label=2131296567;
			
			// aapt resource value: 0x7f090136
			public const int db_zip_select_file=2131296566;
			
			// aapt resource value: 0x7f090132
			public const int dblist_add_file=2131296562;
			
			// aapt resource value: 0x7f090134
			public const int dblist_add_known=2131296564;
			
			// aapt resource value: 0x7f090133
			public const int dblist_add_url=2131296563;
			
			// aapt resource value: 0x7f090135
			public const int dblist_priority=2131296565;
			
			// aapt resource value: 0x7f090131
			public const int dblist_title=2131296561;
			
			// aapt resource value: 0x7f090054
			public const int help_url=2131296340;
			
			// aapt resource value: 0x7f0901e7
			public const int iap_buy=2131296743;
			
			// aapt resource value: 0x7f0901e3
			public const int iap_descr_bk=2131296739;
			
			// aapt resource value: 0x7f0901e6
			public const int iap_descr_future=2131296742;
			
			// aapt resource value: 0x7f0901e5
			public const int iap_descr_hud=2131296741;
			
			// aapt resource value: 0x7f0901e4
			public const int iap_descr_maxspeed=2131296740;
			
			// aapt resource value: 0x7f0901e2
			public const int iap_description=2131296738;
			
			// aapt resource value: 0x7f0901ea
			public const int iap_rate=2131296746;
			
			// aapt resource value: 0x7f0901e9
			public const int iap_thank_you=2131296745;
			
			// aapt resource value: 0x7f0901e1
			public const int iap_title=2131296737;
			
			// aapt resource value: 0x7f0901e8
			public const int iap_trial_now=2131296744;
			
			// aapt resource value: 0x7f0900ed
			public const int label_allow=2131296493;
			
			// aapt resource value: 0x7f0900e5
			public const int label_always=2131296485;
			
			// aapt resource value: 0x7f0900dd
			public const int label_any=2131296477;
			
			// aapt resource value: 0x7f0900d8
			public const int app_alert_dangerous_params_title=2131296472;
			
			// aapt resource value: 0x7f0900d1
			public const int label_average=2131296465;
			
			// aapt resource value: 0x7f0900d0
			public const int label_avg=2131296464;
			
			// aapt resource value: 0x7f0900d5
			public const int DIALOG_BTN_CANCEL=2131296469;
			
			// aapt resource value: 0x7f0900d6
			public const int label_close=2131296470;
			
			// aapt resource value: 0x7f0900e6
			public const int label_daily=2131296486;
			
			// aapt resource value: 0x7f0900e2
			public const int label_db_personal=2131296482;
			
			// aapt resource value: 0x7f0900e3
			public const int label_db_realtime=2131296483;
			
			// aapt resource value: 0x7f0900e1
			public const int label_db_types=2131296481;
			
			// aapt resource value: 0x7f0900df
			public const int label_default=2131296479;
			
			// aapt resource value: 0x7f0900ef
			public const int label_enable=2131296495;
			
			// aapt resource value: 0x7f0900de
			public const int label_got_it=2131296478;
			
			// aapt resource value: 0x7f0900da
			public const int label_later=2131296474;
			
			// aapt resource value: 0x7f0900eb
			public const int label_learnmore=2131296491;
			
			// aapt resource value: 0x7f0900e9
			public const int label_monthly=2131296489;
			
			// aapt resource value: 0x7f0900e4
			public const int label_never=2131296484;
			
			// aapt resource value: 0x7f0900ec
			public const int label_new_feature=2131296492;
			
			// aapt resource value: 0x7f0900ee
			public const int label_next=2131296494;
			
			// aapt resource value: 0x7f0900d3
			public const int app_button_label_no=2131296467;
			
			// aapt resource value: 0x7f0900dc
			public const int label_none=2131296476;
			
			// aapt resource value: 0x7f0900d4
			public const int DIALOG_BTN_OK=2131296468;
			
			// aapt resource value: 0x7f0900d9
			public const int label_open=2131296473;
			
			// aapt resource value: 0x7f0900ea
			public const int label_safespeed=2131296490;
			
			// aapt resource value: 0x7f0900db
			public const int label_select=2131296475;
			
			// aapt resource value: 0x7f0900d7
			public const int label_send=2131296471;
			
			// aapt resource value: 0x7f0900e7
			public const int label_twiceweek=2131296487;
			
			// aapt resource value: 0x7f0900e0
			public const int label_units=2131296480;
			
			// aapt resource value: 0x7f0900e8
			public const int label_weekly=2131296488;
			
			// aapt resource value: 0x7f0900d2
			public const int app_button_label_yes=2131296466;
			
			// aapt resource value: 0x7f09020b
			public const int main_realtime_fail=2131296779;
			
			// aapt resource value: 0x7f09020c
			public const int main_start_service=2131296780;
			
			// aapt resource value: 0x7f09020d
			public const int main_stop_service=2131296781;
			
			// aapt resource value: 0x7f090057
			public const int mainmenu_quick_test=2131296343;
			
			// aapt resource value: 0x7f090300
			public const int mainmenu_report=2131297024;
			
			// aapt resource value: 0x7f090055
			public const int mainmenu_reset_avg=2131296341;
			
			// aapt resource value: 0x7f090056
			public const int mainmenu_update_db=2131296342;
			
			// aapt resource value: 0x7f0900f2
			public const int map_mode_auto=2131296498;
			
			// aapt resource value: 0x7f0900f4
			public const int map_mode_autozoom=2131296500;
			
			// aapt resource value: 0x7f0900f0
			public const int map_mode_day=2131296496;
			
			// aapt resource value: 0x7f0900f1
			public const int map_mode_night=2131296497;
			
			// aapt resource value: 0x7f0900f3
			public const int map_mode_satellite=2131296499;
			
			// aapt resource value: 0x7f090105
			public const int msg_alert_empty_code=2131296517;
			
			// aapt resource value: 0x7f090104
			public const int msg_alert_empty_name=2131296516;
			
			// aapt resource value: 0x7f090103
			public const int msg_alert_exists=2131296515;
			
			// aapt resource value: 0x7f090106
			public const int alert_confirm_reset_dialog_message=2131296518;
			
			// aapt resource value: 0x7f090109
			public const int msg_avgspeed_control=2131296521;
			
			// aapt resource value: 0x7f090112
			public const int msg_billing_connection_failed=2131296530;
			
			// aapt resource value: 0x7f0900f8
			public const int msg_confirm_delete_alert=2131296504;
			
			// aapt resource value: 0x7f0900f7
			public const int msg_confirm_delete_db=2131296503;
			
			// aapt resource value: 0x7f0900f6
			public const int msg_confirm_exit=2131296502;
			
			// aapt resource value: 0x7f0900f9
			public const int msg_confirm_save_changes=2131296505;
			
			// aapt resource value: 0x7f0900f5
			public const int msg_confirm_title=2131296501;
			
			// aapt resource value: 0x7f090108
			public const int app_alert_dangerous_params_message=2131296520;
			
			// aapt resource value: 0x7f090100
			public const int msg_db_exists=2131296512;
			
			// aapt resource value: 0x7f0900fe
			public const int msg_db_invalid_format=2131296510;
			
			// aapt resource value: 0x7f0900ff
			public const int msg_db_invalid_url=2131296511;
			
			// aapt resource value: 0x7f090101
			public const int msg_db_loading=2131296513;
			
			// aapt resource value: 0x7f0900fd
			public const int msg_db_save_fail=2131296509;
			
			// aapt resource value: 0x7f0900fc
			public const int msg_db_update_cancelled=2131296508;
			
			// aapt resource value: 0x7f0900fb
			public const int msg_db_update_fail=2131296507;
			
			// aapt resource value: 0x7f0900fa
			public const int msg_db_updating=2131296506;
			
			// aapt resource value: 0x7f09010e
			public const int msg_gps_off=2131296526;
			
			// aapt resource value: 0x7f09010a
			public const int msg_hud_hint=2131296522;
			
			// aapt resource value: 0x7f090115
			public const int msg_iap_owned=2131296533;
			
			// aapt resource value: 0x7f090113
			public const int msg_no_background_alerts=2131296531;
			
			// aapt resource value: 0x7f09010b
			public const int msg_no_disk_permission=2131296523;
			
			// aapt resource value: 0x7f09010d
			public const int MSG_ObtainPermissionsWarning=2131296525;
			
			// aapt resource value: 0x7f09010c
			public const int msg_no_popup_permission=2131296524;
			
			// aapt resource value: 0x7f09011c
			public const int msg_no_wifi=2131296540;
			
			// aapt resource value: 0x7f090102
			public const int msg_poi_empty_name=2131296514;
			
			// aapt resource value: 0x7f090107
			public const int msg_popup_exit=2131296519;
			
			// aapt resource value: 0x7f09010f
			public const int msg_popup_test=2131296527;
			
			// aapt resource value: 0x7f090110
			public const int msg_report_confirm_not_here=2131296528;
			
			// aapt resource value: 0x7f090111
			public const int msg_report_success=2131296529;
			
			// aapt resource value: 0x7f090119
			public const int msg_rn_download_cancelled=2131296537;
			
			// aapt resource value: 0x7f090116
			public const int msg_rn_download_fail=2131296534;
			
			// aapt resource value: 0x7f090117
			public const int msg_rn_downloading=2131296535;
			
			// aapt resource value: 0x7f090118
			public const int msg_rn_exists=2131296536;
			
			// aapt resource value: 0x7f09011a
			public const int msg_rn_invalid_format=2131296538;
			
			// aapt resource value: 0x7f09011b
			public const int msg_rn_unzip_fail=2131296539;
			
			// aapt resource value: 0x7f09011d
			public const int msg_sl_learnmore=2131296541;
			
			// aapt resource value: 0x7f090114
			public const int MSG_LoadTrapsWarning=2131296532;
			
			// aapt resource value: 0x7f09004d
			public const int nav_about=2131296333;
			
			// aapt resource value: 0x7f09004c
			public const int nav_buy=2131296332;
			
			// aapt resource value: 0x7f090042
			public const int nav_dashboard=2131296322;
			
			// aapt resource value: 0x7f090047
			public const int nav_direction_up=2131296327;
			
			// aapt resource value: 0x7f09004b
			public const int nav_help=2131296331;
			
			// aapt resource value: 0x7f090041
			public const int nav_hud=2131296321;
			
			// aapt resource value: 0x7f090046
			public const int nav_map=2131296326;
			
			// aapt resource value: 0x7f090049
			public const int nav_map_mode=2131296329;
			
			// aapt resource value: 0x7f090043
			public const int nav_moto=2131296323;
			
			// aapt resource value: 0x7f090048
			public const int nav_night_mode=2131296328;
			
			// aapt resource value: 0x7f090045
			public const int nav_settings=2131296325;
			
			// aapt resource value: 0x7f090044
			public const int nav_status=2131296324;
			
			// aapt resource value: 0x7f09004a
			public const int nav_traffic=2131296330;
			
			// aapt resource value: 0x7f09003d
			public const int navheader_active=2131296317;
			
			// aapt resource value: 0x7f09003f
			public const int navheader_expire_date=2131296319;
			
			// aapt resource value: 0x7f090040
			public const int navheader_limited=2131296320;
			
			// aapt resource value: 0x7f09003e
			public const int navheader_riskareas=2131296318;
			
			// aapt resource value: 0x7f09003c
			public const int navheader_total=2131296316;
			
			// aapt resource value: 0x7f090060
			public const int notify_cancel=2131296352;
			
			// aapt resource value: 0x7f090062
			public const int notify_db=2131296354;
			
			// aapt resource value: 0x7f090063
			public const int notify_db_fail=2131296355;
			
			// aapt resource value: 0x7f090064
			public const int notify_pi=2131296356;
			
			// aapt resource value: 0x7f090065
			public const int notify_pi_fail=2131296357;
			
			// aapt resource value: 0x7f090066
			public const int notify_rn=2131296358;
			
			// aapt resource value: 0x7f090068
			public const int notify_rn_fail=2131296360;
			
			// aapt resource value: 0x7f090067
			public const int notify_rn_unzip=2131296359;
			
			// aapt resource value: 0x7f09005f
			public const int alertservice_notification_buttontext=2131296351;
			
			// aapt resource value: 0x7f090061
			public const int alertservice_notification_contenttext=2131296353;
			
			// aapt resource value: 0x7f090034
			public const int password_toggle_content_description=2131296308;
			
			// aapt resource value: 0x7f090035
			public const int path_password_eye=2131296309;
			
			// aapt resource value: 0x7f090036
			public const int path_password_eye_mask_strike_through=2131296310;
			
			// aapt resource value: 0x7f090037
			public const int path_password_eye_mask_visible=2131296311;
			
			// aapt resource value: 0x7f090038
			public const int path_password_strike_through=2131296312;
			
			// aapt resource value: 0x7f09014c
			public const int pi_attrs=2131296588;
			
			// aapt resource value: 0x7f09014d
			public const int pi_attrs_html=2131296589;
			
			// aapt resource value: 0x7f09015e
			public const int pi_bad_location=2131296606;
			
			// aapt resource value: 0x7f090157
			public const int pi_comment_hint=2131296599;
			
			// aapt resource value: 0x7f090158
			public const int pi_comment_hint_limit=2131296600;
			
			// aapt resource value: 0x7f090159
			public const int pi_comment_hint_other=2131296601;
			
			// aapt resource value: 0x7f090150
			public const int pi_descr_label=2131296592;
			
			// aapt resource value: 0x7f090151
			public const int pi_device_label=2131296593;
			
			// aapt resource value: 0x7f090156
			public const int pi_feedback_label=2131296598;
			
			// aapt resource value: 0x7f09014f
			public const int pi_lifetime_label=2131296591;
			
			// aapt resource value: 0x7f09015a
			public const int pi_not_here=2131296602;
			
			// aapt resource value: 0x7f09015c
			public const int pi_opposite_way=2131296604;
			
			// aapt resource value: 0x7f09015d
			public const int pi_other_problem=2131296605;
			
			// aapt resource value: 0x7f09014e
			public const int pi_rating_label=2131296590;
			
			// aapt resource value: 0x7f090153
			public const int pi_schedule_item=2131296595;
			
			// aapt resource value: 0x7f090152
			public const int pi_schedule_label=2131296594;
			
			// aapt resource value: 0x7f090155
			public const int pi_schedule_periods=2131296597;
			
			// aapt resource value: 0x7f090154
			public const int pi_schedule_prop_names=2131296596;
			
			// aapt resource value: 0x7f09015f
			public const int pi_send_report=2131296607;
			
			// aapt resource value: 0x7f09015b
			public const int pi_wrong_limit=2131296603;
			
			// aapt resource value: 0x7f09016e
			public const int poitype_allowed_realtime=2131296622;
			
			// aapt resource value: 0x7f090168
			public const int poitype_code_label=2131296616;
			
			// aapt resource value: 0x7f090169
			public const int poitype_count_label=2131296617;
			
			// aapt resource value: 0x7f09016d
			public const int poitype_create_alert=2131296621;
			
			// aapt resource value: 0x7f090171
			public const int poitype_hidden_on_map=2131296625;
			
			// aapt resource value: 0x7f090170
			public const int poitype_hide_on_map=2131296624;
			
			// aapt resource value: 0x7f09016a
			public const int poitype_hint_name=2131296618;
			
			// aapt resource value: 0x7f09016f
			public const int poitype_note=2131296623;
			
			// aapt resource value: 0x7f09016c
			public const int poitype_select_color=2131296620;
			
			// aapt resource value: 0x7f09016b
			public const int poitype_select_icon=2131296619;
			
			// aapt resource value: 0x7f090167
			public const int poitypes_title=2131296615;
			
			// aapt resource value: 0x7f090206
			public const int qt_popup_close=2131296774;
			
			// aapt resource value: 0x7f090205
			public const int qt_popup_title=2131296773;
			
			// aapt resource value: 0x7f090207
			public const int qt_speech=2131296775;
			
			// aapt resource value: 0x7f090208
			public const int qt_speech_fail=2131296776;
			
			// aapt resource value: 0x7f090162
			public const int report_bad_location=2131296610;
			
			// aapt resource value: 0x7f090165
			public const int report_both=2131296613;
			
			// aapt resource value: 0x7f090163
			public const int report_mydir=2131296611;
			
			// aapt resource value: 0x7f090164
			public const int report_opposite=2131296612;
			
			// aapt resource value: 0x7f090160
			public const int report_poinameformat=2131296608;
			
			// aapt resource value: 0x7f090166
			public const int report_send=2131296614;
			
			// aapt resource value: 0x7f090161
			public const int report_unknown_location=2131296609;
			
			// aapt resource value: 0x7f0901f3
			public const int rn_dialog_title=2131296755;
			
			// aapt resource value: 0x7f0901f6
			public const int rn_item_cancel_download=2131296758;
			
			// aapt resource value: 0x7f0901f4
			public const int rn_item_remove=2131296756;
			
			// aapt resource value: 0x7f0901f5
			public const int rn_item_update=2131296757;
			
			// aapt resource value: 0x7f0901f2
			public const int rn_title=2131296754;
			
			// aapt resource value: 0x7f090024
			public const int search_menu_title=2131296292;
			
			// aapt resource value: 0x7f0900c7
			public const int settings_advanced_avgspeed_summary=2131296455;
			
			// aapt resource value: 0x7f0900c6
			public const int settings_advanced_avgspeed_title=2131296454;
			
			// aapt resource value: 0x7f0900c1
			public const int settings_advanced_bluetooth_summary=2131296449;
			
			// aapt resource value: 0x7f0900c0
			public const int settings_advanced_bluetooth_title=2131296448;
			
			// aapt resource value: 0x7f0900cd
			public const int settings_advanced_hints_summary=2131296461;
			
			// aapt resource value: 0x7f0900cc
			public const int settings_advanced_hints_title=2131296460;
			
			// aapt resource value: 0x7f0900cf
			public const int settings_advanced_permissions_summary=2131296463;
			
			// aapt resource value: 0x7f0900ce
			public const int settings_advanced_permissions_title=2131296462;
			
			// aapt resource value: 0x7f0900c5
			public const int settings_advanced_poi_summary=2131296453;
			
			// aapt resource value: 0x7f0900c4
			public const int settings_advanced_poi_title=2131296452;
			
			// aapt resource value: 0x7f0900c9
			public const int settings_advanced_realtime_summary=2131296457;
			
			// aapt resource value: 0x7f0900c8
			public const int settings_advanced_realtime_title=2131296456;
			
			// aapt resource value: 0x7f0900cb
			public const int settings_advanced_roadnetworks_summary=2131296459;
			
			// aapt resource value: 0x7f0900ca
			public const int settings_advanced_roadnetworks_title=2131296458;
			
			// aapt resource value: 0x7f0900c3
			public const int settings_advanced_summary=2131296451;
			
			// aapt resource value: 0x7f0900c2
			public const int settings_advanced_title=2131296450;
			
			// aapt resource value: 0x7f090086
			public const int settings_alerts_summary=2131296390;
			
			// aapt resource value: 0x7f090085
			public const int settings_alerts_title=2131296389;
			
			// aapt resource value: 0x7f0900bf
			public const int settings_audio_beeper_summary=2131296447;
			
			// aapt resource value: 0x7f0900be
			public const int settings_audio_beeper_title=2131296446;
			
			// aapt resource value: 0x7f0900b9
			public const int settings_audio_channel_title=2131296441;
			
			// aapt resource value: 0x7f0900b8
			public const int settings_audio_ea_title=2131296440;
			
			// aapt resource value: 0x7f0900b7
			public const int settings_audio_focus_summary=2131296439;
			
			// aapt resource value: 0x7f0900b6
			public const int settings_audio_focus_title=2131296438;
			
			// aapt resource value: 0x7f0900bd
			public const int settings_audio_speech_summary=2131296445;
			
			// aapt resource value: 0x7f0900bc
			public const int settings_audio_speech_title=2131296444;
			
			// aapt resource value: 0x7f0900b5
			public const int settings_audio_summary=2131296437;
			
			// aapt resource value: 0x7f0900b4
			public const int settings_audio_title=2131296436;
			
			// aapt resource value: 0x7f0900bb
			public const int settings_audio_volume_summary=2131296443;
			
			// aapt resource value: 0x7f0900ba
			public const int settings_audio_volume_title=2131296442;
			
			// aapt resource value: 0x7f090088
			public const int settings_db_summary=2131296392;
			
			// aapt resource value: 0x7f090087
			public const int settings_db_title=2131296391;
			
			// aapt resource value: 0x7f09008a
			public const int settings_limits_summary=2131296394;
			
			// aapt resource value: 0x7f090089
			public const int settings_limits_title=2131296393;
			
			// aapt resource value: 0x7f0900b0
			public const int settings_look_fw_content_item_average=2131296432;
			
			// aapt resource value: 0x7f0900ae
			public const int settings_look_fw_content_item_gauge=2131296430;
			
			// aapt resource value: 0x7f0900b1
			public const int settings_look_fw_content_item_none=2131296433;
			
			// aapt resource value: 0x7f0900af
			public const int settings_look_fw_content_item_speed=2131296431;
			
			// aapt resource value: 0x7f0900ad
			public const int settings_look_fw_content_title=2131296429;
			
			// aapt resource value: 0x7f0900ac
			public const int settings_look_fw_show_summary=2131296428;
			
			// aapt resource value: 0x7f0900ab
			public const int settings_look_fw_show_title=2131296427;
			
			// aapt resource value: 0x7f0900b2
			public const int settings_look_fw_size_title=2131296434;
			
			// aapt resource value: 0x7f0900aa
			public const int settings_look_fw_summary=2131296426;
			
			// aapt resource value: 0x7f0900b3
			public const int settings_look_fw_theme_title=2131296435;
			
			// aapt resource value: 0x7f0900a9
			public const int settings_look_fw_title=2131296425;
			
			// aapt resource value: 0x7f090097
			public const int settings_look_map_auto_zoom_summary=2131296407;
			
			// aapt resource value: 0x7f090096
			public const int settings_look_map_auto_zoom_title=2131296406;
			
			// aapt resource value: 0x7f090099
			public const int settings_look_map_follow_me_zooms_summary=2131296409;
			
			// aapt resource value: 0x7f090098
			public const int settings_look_map_follow_me_zooms_title=2131296408;
			
			// aapt resource value: 0x7f09009b
			public const int settings_look_map_standard_cursor_summary=2131296411;
			
			// aapt resource value: 0x7f09009a
			public const int settings_look_map_standard_cursor_title=2131296410;
			
			// aapt resource value: 0x7f090091
			public const int settings_look_map_summary=2131296401;
			
			// aapt resource value: 0x7f090095
			public const int settings_look_map_themes_dark_title=2131296405;
			
			// aapt resource value: 0x7f090094
			public const int settings_look_map_themes_light_title=2131296404;
			
			// aapt resource value: 0x7f090093
			public const int settings_look_map_themes_summary=2131296403;
			
			// aapt resource value: 0x7f090092
			public const int settings_look_map_themes_title=2131296402;
			
			// aapt resource value: 0x7f090090
			public const int settings_look_map_title=2131296400;
			
			// aapt resource value: 0x7f09009f
			public const int settings_look_popups_colored_summary=2131296415;
			
			// aapt resource value: 0x7f09009e
			public const int settings_look_popups_colored_title=2131296414;
			
			// aapt resource value: 0x7f0900a0
			public const int settings_look_popups_size_title=2131296416;
			
			// aapt resource value: 0x7f09009d
			public const int settings_look_popups_summary=2131296413;
			
			// aapt resource value: 0x7f09009c
			public const int settings_look_popups_title=2131296412;
			
			// aapt resource value: 0x7f0900a6
			public const int settings_look_speedometer_scale_range_160=2131296422;
			
			// aapt resource value: 0x7f0900a7
			public const int settings_look_speedometer_scale_range_260=2131296423;
			
			// aapt resource value: 0x7f0900a5
			public const int settings_look_speedometer_scale_range_title=2131296421;
			
			// aapt resource value: 0x7f0900a4
			public const int settings_look_speedometer_scale_show_summary=2131296420;
			
			// aapt resource value: 0x7f0900a3
			public const int settings_look_speedometer_scale_show_title=2131296419;
			
			// aapt resource value: 0x7f0900a2
			public const int settings_look_speedometer_summary=2131296418;
			
			// aapt resource value: 0x7f0900a8
			public const int settings_look_speedometer_theme_title=2131296424;
			
			// aapt resource value: 0x7f0900a1
			public const int settings_look_speedometer_title=2131296417;
			
			// aapt resource value: 0x7f09008c
			public const int settings_look_summary=2131296396;
			
			// aapt resource value: 0x7f09008f
			public const int settings_look_themes_auto=2131296399;
			
			// aapt resource value: 0x7f09008e
			public const int settings_look_themes_dark=2131296398;
			
			// aapt resource value: 0x7f09008d
			public const int settings_look_themes_light=2131296397;
			
			// aapt resource value: 0x7f09008b
			public const int settings_look_title=2131296395;
			
			// aapt resource value: 0x7f090084
			public const int settings_screen_hide_navbar_summary=2131296388;
			
			// aapt resource value: 0x7f090083
			public const int settings_screen_hide_navbar_title=2131296387;
			
			// aapt resource value: 0x7f09007e
			public const int settings_screen_keep_on_summary=2131296382;
			
			// aapt resource value: 0x7f09007d
			public const int settings_screen_keep_on_title=2131296381;
			
			// aapt resource value: 0x7f090082
			public const int settings_screen_notifications_summary=2131296386;
			
			// aapt resource value: 0x7f090081
			public const int settings_screen_notifications_title=2131296385;
			
			// aapt resource value: 0x7f090080
			public const int settings_screen_popup_summary=2131296384;
			
			// aapt resource value: 0x7f09007f
			public const int settings_screen_popup_title=2131296383;
			
			// aapt resource value: 0x7f09007c
			public const int settings_screen_summary=2131296380;
			
			// aapt resource value: 0x7f09007b
			public const int settings_screen_title=2131296379;
			
			// aapt resource value: 0x7f090074
			public const int settings_title=2131296372;
			
			// aapt resource value: 0x7f09007a
			public const int settings_tolerance_summary=2131296378;
			
			// aapt resource value: 0x7f090079
			public const int settings_tolerance_title=2131296377;
			
			// aapt resource value: 0x7f090284
			public const int settings_tolerance_usages=2131296900;
			
			// aapt resource value: 0x7f090077
			public const int settings_units_imperial1=2131296375;
			
			// aapt resource value: 0x7f090078
			public const int settings_units_imperial2=2131296376;
			
			// aapt resource value: 0x7f090076
			public const int settings_units_metric=2131296374;
			
			// aapt resource value: 0x7f090075
			public const int settings_units_title=2131296373;
			
			// aapt resource value: 0x7f0901ff
			public const int sl_changes=2131296767;
			
			// aapt resource value: 0x7f090200
			public const int sl_changes_alerts=2131296768;
			
			// aapt resource value: 0x7f090202
			public const int sl_changes_minspeed=2131296770;
			
			// aapt resource value: 0x7f090201
			public const int sl_changes_relspeed=2131296769;
			
			// aapt resource value: 0x7f0901f8
			public const int sl_description=2131296760;
			
			// aapt resource value: 0x7f0901fa
			public const int sl_load_roadnetwork=2131296762;
			
			// aapt resource value: 0x7f0901f9
			public const int sl_no_roadnetwork_message=2131296761;
			
			// aapt resource value: 0x7f090203
			public const int sl_other=2131296771;
			
			// aapt resource value: 0x7f0901fb
			public const int sl_overspeeding=2131296763;
			
			// aapt resource value: 0x7f0901fc
			public const int sl_overspeeding_control=2131296764;
			
			// aapt resource value: 0x7f0901fd
			public const int sl_overspeeding_control_aggressive=2131296765;
			
			// aapt resource value: 0x7f090204
			public const int sl_show_on_map=2131296772;
			
			// aapt resource value: 0x7f0901fe
			public const int sl_sound=2131296766;
			
			// aapt resource value: 0x7f0901f7
			public const int sl_title=2131296759;
			
			// aapt resource value: 0x7f0901b5
			public const int speech_no_tts_fix=2131296693;
			
			// aapt resource value: 0x7f0901b4
			public const int speech_no_tts_message=2131296692;
			
			// aapt resource value: 0x7f0901ab
			public const int speech_only_current_lang=2131296683;
			
			// aapt resource value: 0x7f0901ac
			public const int speech_original_names=2131296684;
			
			// aapt resource value: 0x7f0901ae
			public const int speech_pitch=2131296686;
			
			// aapt resource value: 0x7f0901ad
			public const int speech_rate=2131296685;
			
			// aapt resource value: 0x7f0901aa
			public const int speech_select_voice=2131296682;
			
			// aapt resource value: 0x7f0901a8
			public const int speech_title=2131296680;
			
			// aapt resource value: 0x7f0901a9
			public const int speech_voice=2131296681;
			
			// aapt resource value: 0x7f0901b0
			public const int speech_voice_item_default=2131296688;
			
			// aapt resource value: 0x7f0901b2
			public const int speech_voice_item_female=2131296690;
			
			// aapt resource value: 0x7f0901b1
			public const int speech_voice_item_male=2131296689;
			
			// aapt resource value: 0x7f0901b3
			public const int speech_voice_item_neutral=2131296691;
			
			// aapt resource value: 0x7f0901af
			public const int speech_volume=2131296687;
			
			// aapt resource value: 0x7f09006c
			public const int status_accuracy=2131296364;
			
			// aapt resource value: 0x7f090039
			public const int status_bar_notification_info_overflow=2131296313;
			
			// aapt resource value: 0x7f09006e
			public const int status_dir=2131296366;
			
			// aapt resource value: 0x7f090070
			public const int status_distance=2131296368;
			
			// aapt resource value: 0x7f090071
			public const int status_events=2131296369;
			
			// aapt resource value: 0x7f09006b
			public const int status_lat=2131296363;
			
			// aapt resource value: 0x7f09006a
			public const int status_lon=2131296362;
			
			// aapt resource value: 0x7f090073
			public const int status_share_format=2131296371;
			
			// aapt resource value: 0x7f09006d
			public const int status_speed=2131296365;
			
			// aapt resource value: 0x7f090072
			public const int status_start=2131296370;
			
			// aapt resource value: 0x7f090069
			public const int status_title=2131296361;
			
			// aapt resource value: 0x7f09006f
			public const int status_web=2131296367;
			
			// aapt resource value: 0x7f09012e
			public const int tolerance_any_speed=2131296558;
			
			// aapt resource value: 0x7f090130
			public const int tolerance_apply_avgspeed=2131296560;
			
			// aapt resource value: 0x7f09012f
			public const int tolerance_apply_radars=2131296559;
			
			// aapt resource value: 0x7f09012c
			public const int tolerance_at_speeds=2131296556;
			
			// aapt resource value: 0x7f09012b
			public const int tolerance_plus=2131296555;
			
			// aapt resource value: 0x7f09012d
			public const int tolerance_thereafter=2131296557;
			
			// aapt resource value: 0x7f090129
			public const int tolerance_title=2131296553;
			
			// aapt resource value: 0x7f09012a
			public const int tolerance_tolerance=2131296554;
			
			// aapt resource value: 0x7f090123
			public const int units_distance_imperial1=2131296547;
			
			// aapt resource value: 0x7f090124
			public const int units_distance_imperial2=2131296548;
			
			// aapt resource value: 0x7f090126
			public const int units_distance_large_imperial1=2131296550;
			
			// aapt resource value: 0x7f090127
			public const int units_distance_large_imperial2=2131296551;
			
			// aapt resource value: 0x7f090125
			public const int units_distance_large_metric=2131296549;
			
			// aapt resource value: 0x7f090122
			public const int units_distance_metric=2131296546;
			
			// aapt resource value: 0x7f090128
			public const int units_file_size=2131296552;
			
			// aapt resource value: 0x7f090121
			public const int units_speed_imperial=2131296545;
			
			// aapt resource value: 0x7f090120
			public const int units_speed_metric=2131296544;
			
			// aapt resource value: 0x7f09011f
			public const int units_time_s=2131296543;
			
			// aapt resource value: 0x7f09011e
			public const int units_time_sec=2131296542;
			
			// aapt resource value: 0x7f090011
			public const int v7_preference_off=2131296273;
			
			// aapt resource value: 0x7f090012
			public const int v7_preference_on=2131296274;
			
			// aapt resource value: 0x7f0901bb
			public const int volume_beeper=2131296699;
			
			// aapt resource value: 0x7f0901b7
			public const int volume_default=2131296695;
			
			// aapt resource value: 0x7f0901b8
			public const int volume_default_description=2131296696;
			
			// aapt resource value: 0x7f0901bc
			public const int volume_ea=2131296700;
			
			// aapt resource value: 0x7f0901bd
			public const int volume_ea_description=2131296701;
			
			// aapt resource value: 0x7f0901ba
			public const int volume_sound=2131296698;
			
			// aapt resource value: 0x7f0901b9
			public const int volume_speech=2131296697;
			
			// aapt resource value: 0x7f0901b6
			public const int volume_title=2131296694;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
	}
}
#pragma warning restore 1591
