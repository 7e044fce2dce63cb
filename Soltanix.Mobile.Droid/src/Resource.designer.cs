#pragma warning disable 1591

namespace Soltanix.Mobile.Droid
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		public partial class Attribute
		{

			// aapt resource value: 0x7f010000
			public static int customFont = 2130771968;

			// aapt resource value: 0x7f010001
			public static int heightRatio = 2130771969;

			// aapt resource value: 0x7f010002
			public static int typeface = 2130771970;

			// aapt resource value: 0x7f010003
			public static int zoneId = 2130771971;

			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Attribute()
			{
			}
		}

		public partial class Boolean
		{

			// aapt resource value: 0x7f050000
			public static int device_is_tablet = 2131034112;

			static Boolean()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Boolean()
			{
			}
		}

		public partial class Color
		{

			// aapt resource value: 0x7f060000
			public static int app_theme_color = 2131099648;

			// aapt resource value: 0x7f060001
			public static int controls_blue = 2131099649;

			// aapt resource value: 0x7f060002
			public static int controls_green = 2131099650;

			// aapt resource value: 0x7f060003
			public static int controls_red = 2131099651;

			// aapt resource value: 0x7f060004
			public static int controls_yellow = 2131099652;

			// aapt resource value: 0x7f060005
			public static int main_black = 2131099653;

			// aapt resource value: 0x7f060006
			public static int main_gray = 2131099654;

			// aapt resource value: 0x7f060007
			public static int main_red = 2131099655;

			// aapt resource value: 0x7f060008
			public static int main_yellowop = 2131099656;

			static Color()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Color()
			{
			}
		}

		public partial class Drawable
		{

			// aapt resource value: 0x7f020000
			public static int ic_launcher = 2130837504;

			// aapt resource value: 0x7f020001
			public static int intro01 = 2130837505;

			// aapt resource value: 0x7f020002
			public static int intro02 = 2130837506;

			// aapt resource value: 0x7f020003
			public static int intro03 = 2130837507;

			// aapt resource value: 0x7f020004
			public static int tab_icon_feed = 2130837508;

			// aapt resource value: 0x7f020005
			public static int tab_icon_profile = 2130837509;

			// aapt resource value: 0x7f020006
			public static int tab_icon_recording = 2130837510;

			// aapt resource value: 0x7f020007
			public static int tab_icon_wizard = 2130837511;

			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Drawable()
			{
			}
		}

		public partial class Id
		{

			// aapt resource value: 0x7f080000
			public static int ChooseEmailButton = 2131230720;

			// aapt resource value: 0x7f080001
			public static int Compositions = 2131230721;

			// aapt resource value: 0x7f080002
			public static int GalleryListing = 2131230722;

			// aapt resource value: 0x7f080003
			public static int Progress = 2131230723;

			// aapt resource value: 0x7f080004
			public static int RmaReviewMessage = 2131230724;

			// aapt resource value: 0x7f080005
			public static int RmaReviewQuestion = 2131230725;

			// aapt resource value: 0x7f080006
			public static int Search = 2131230726;

			// aapt resource value: 0x7f080007
			public static int VideoRecordingButton = 2131230727;

			// aapt resource value: 0x7f080008
			public static int VideoRecordingProgress = 2131230728;

			// aapt resource value: 0x7f080009
			public static int VideoRecordingView = 2131230729;

			// aapt resource value: 0x7f08000a
			public static int VideoView = 2131230730;

			// aapt resource value: 0x7f08000b
			public static int _topButtonTemplate_txtLower = 2131230731;

			// aapt resource value: 0x7f08000c
			public static int _topButtonTemplate_txtUpper = 2131230732;

			// aapt resource value: 0x7f08000d
			public static int account_caption = 2131230733;

			// aapt resource value: 0x7f08000e
			public static int account_email = 2131230734;

			// aapt resource value: 0x7f08000f
			public static int account_emailError = 2131230735;

			// aapt resource value: 0x7f080010
			public static int account_logout = 2131230736;

			// aapt resource value: 0x7f080011
			public static int account_password = 2131230737;

			// aapt resource value: 0x7f080012
			public static int account_passwordCheck = 2131230738;

			// aapt resource value: 0x7f080013
			public static int account_passwordCheckError = 2131230739;

			// aapt resource value: 0x7f080014
			public static int account_passwordError = 2131230740;

			// aapt resource value: 0x7f080015
			public static int account_passwordOld = 2131230741;

			// aapt resource value: 0x7f080016
			public static int account_passwordOldError = 2131230742;

			// aapt resource value: 0x7f080017
			public static int account_save = 2131230743;

			// aapt resource value: 0x7f080018
			public static int composer_cancel = 2131230744;

			// aapt resource value: 0x7f080019
			public static int composer_description = 2131230745;

			// aapt resource value: 0x7f08001a
			public static int composer_loading = 2131230746;

			// aapt resource value: 0x7f08001b
			public static int composer_music = 2131230747;

			// aapt resource value: 0x7f08001c
			public static int composer_picture = 2131230748;

			// aapt resource value: 0x7f08001d
			public static int composer_playPause = 2131230749;

			// aapt resource value: 0x7f08001e
			public static int composer_publish = 2131230750;

			// aapt resource value: 0x7f08001f
			public static int composer_save = 2131230751;

			// aapt resource value: 0x7f080020
			public static int composer_sound = 2131230752;

			// aapt resource value: 0x7f080021
			public static int composer_speech = 2131230753;

			// aapt resource value: 0x7f080022
			public static int composer_title = 2131230754;

			// aapt resource value: 0x7f080023
			public static int composer_titleError = 2131230755;

			// aapt resource value: 0x7f080024
			public static int composer_uploads = 2131230756;

			// aapt resource value: 0x7f080025
			public static int composer_video = 2131230757;

			// aapt resource value: 0x7f080026
			public static int compositionDetail_commentCount = 2131230758;

			// aapt resource value: 0x7f080027
			public static int compositionDetail_commentText = 2131230759;

			// aapt resource value: 0x7f080028
			public static int compositionDetail_comments = 2131230760;

			// aapt resource value: 0x7f080029
			public static int compositionDetail_like = 2131230761;

			// aapt resource value: 0x7f08002a
			public static int compositionDetail_loadAllComments = 2131230762;

			// aapt resource value: 0x7f08002b
			public static int compositionDetail_loading = 2131230763;

			// aapt resource value: 0x7f08002c
			public static int compositionDetail_play = 2131230764;

			// aapt resource value: 0x7f08002d
			public static int compositionDetail_reportAbuse = 2131230765;

			// aapt resource value: 0x7f08002e
			public static int compositionDetail_sendComment = 2131230766;

			// aapt resource value: 0x7f08002f
			public static int compositionDetail_share = 2131230767;

			// aapt resource value: 0x7f080030
			public static int compositionDetail_thumb = 2131230768;

			// aapt resource value: 0x7f080031
			public static int compositionDetail_timeAgo = 2131230769;

			// aapt resource value: 0x7f080032
			public static int compositionDetail_title = 2131230770;

			// aapt resource value: 0x7f080033
			public static int compositionDetail_user = 2131230771;

			// aapt resource value: 0x7f080034
			public static int compositionList_empty = 2131230772;

			// aapt resource value: 0x7f080037
			public static int composition_detail_scroll_view = 2131230775;

			// aapt resource value: 0x7f080038
			public static int composition_detail_view_description_text_view = 2131230776;

			// aapt resource value: 0x7f080039
			public static int composition_detail_view_download_button = 2131230777;

			// aapt resource value: 0x7f08003a
			public static int description = 2131230778;

			// aapt resource value: 0x7f08003b
			public static int effectsview = 2131230779;

			// aapt resource value: 0x7f08003c
			public static int feed_filter = 2131230780;

			// aapt resource value: 0x7f08003d
			public static int feed_loading = 2131230781;

			// aapt resource value: 0x7f08003e
			public static int feed_loadingMore = 2131230782;

			// aapt resource value: 0x7f08003f
			public static int feed_noCompositionsFromFriends = 2131230783;

			// aapt resource value: 0x7f080040
			public static int feed_noInternet = 2131230784;

			// aapt resource value: 0x7f080041
			public static int feed_notificationCount = 2131230785;

			// aapt resource value: 0x7f080042
			public static int feed_notifications = 2131230786;

			// aapt resource value: 0x7f080043
			public static int feed_search = 2131230787;

			// aapt resource value: 0x7f080044
			public static int feed_view_list = 2131230788;

			// aapt resource value: 0x7f080045
			public static int forgotPassword_back = 2131230789;

			// aapt resource value: 0x7f080046
			public static int forgotPassword_email = 2131230790;

			// aapt resource value: 0x7f080047
			public static int forgotPassword_emailError = 2131230791;

			// aapt resource value: 0x7f080048
			public static int forgotPassword_loading = 2131230792;

			// aapt resource value: 0x7f080049
			public static int forgotPassword_send = 2131230793;

			// aapt resource value: 0x7f08004a
			public static int forgotPassword_sent = 2131230794;

			// aapt resource value: 0x7f08004b
			public static int introSliderDot_radio = 2131230795;

			// aapt resource value: 0x7f08004c
			public static int introSliderItem_layout = 2131230796;

			// aapt resource value: 0x7f08004d
			public static int introSliderItem_txtHeader = 2131230797;

			// aapt resource value: 0x7f08004e
			public static int introSliderItem_txtText = 2131230798;

			// aapt resource value: 0x7f08004f
			public static int introSlider_radioGrp = 2131230799;

			// aapt resource value: 0x7f080050
			public static int intro_login = 2131230800;

			// aapt resource value: 0x7f080051
			public static int intro_register = 2131230801;

			// aapt resource value: 0x7f080052
			public static int itemComment_text = 2131230802;

			// aapt resource value: 0x7f080053
			public static int itemComment_timeAgo = 2131230803;

			// aapt resource value: 0x7f080054
			public static int itemComment_user = 2131230804;

			// aapt resource value: 0x7f080055
			public static int itemComposition_comment = 2131230805;

			// aapt resource value: 0x7f080056
			public static int itemComposition_layout = 2131230806;

			// aapt resource value: 0x7f080057
			public static int itemComposition_like = 2131230807;

			// aapt resource value: 0x7f080058
			public static int itemComposition_play = 2131230808;

			// aapt resource value: 0x7f080059
			public static int itemComposition_share = 2131230809;

			// aapt resource value: 0x7f08005a
			public static int itemComposition_thumb = 2131230810;

			// aapt resource value: 0x7f08005b
			public static int itemComposition_timeAgo = 2131230811;

			// aapt resource value: 0x7f08005c
			public static int itemComposition_title = 2131230812;

			// aapt resource value: 0x7f08005d
			public static int itemComposition_user = 2131230813;

			// aapt resource value: 0x7f08005e
			public static int itemContent_added = 2131230814;

			// aapt resource value: 0x7f08005f
			public static int itemContent_duration = 2131230815;

			// aapt resource value: 0x7f080060
			public static int itemContent_layout = 2131230816;

			// aapt resource value: 0x7f080061
			public static int itemContent_play = 2131230817;

			// aapt resource value: 0x7f080062
			public static int itemContent_title = 2131230818;

			// aapt resource value: 0x7f080063
			public static int itemNotificationSetting_layout = 2131230819;

			// aapt resource value: 0x7f080064
			public static int itemNotificationSetting_type = 2131230820;

			// aapt resource value: 0x7f080065
			public static int itemNotification_layout = 2131230821;

			// aapt resource value: 0x7f080066
			public static int itemNotification_message = 2131230822;

			// aapt resource value: 0x7f080067
			public static int itemNotification_timeAgo = 2131230823;

			// aapt resource value: 0x7f080068
			public static int itemOAuthMembership_connected = 2131230824;

			// aapt resource value: 0x7f080069
			public static int itemRadioCaption_radio = 2131230825;

			// aapt resource value: 0x7f08006a
			public static int itemRadioValue_radio = 2131230826;

			// aapt resource value: 0x7f08006b
			public static int itemSettingsLink_label = 2131230827;

			// aapt resource value: 0x7f08006c
			public static int itemSettingsLink_layout = 2131230828;

			// aapt resource value: 0x7f08006d
			public static int itemSettingsLink_section = 2131230829;

			// aapt resource value: 0x7f08006e
			public static int itemUser_compositionCount = 2131230830;

			// aapt resource value: 0x7f08006f
			public static int itemUser_follow = 2131230831;

			// aapt resource value: 0x7f080070
			public static int itemUser_layout = 2131230832;

			// aapt resource value: 0x7f080071
			public static int itemUser_name = 2131230833;

			// aapt resource value: 0x7f080072
			public static int itemUser_picture = 2131230834;

			// aapt resource value: 0x7f080073
			public static int itemWizardImage_thumb = 2131230835;

			// aapt resource value: 0x7f080074
			public static int itemWizardImage_title = 2131230836;

			// aapt resource value: 0x7f080075
			public static int itemWizardTemplate_info = 2131230837;

			// aapt resource value: 0x7f080076
			public static int itemWizardTemplate_layout = 2131230838;

			// aapt resource value: 0x7f080077
			public static int itemWizardTemplate_play = 2131230839;

			// aapt resource value: 0x7f080078
			public static int itemWizardTemplate_thumb = 2131230840;

			// aapt resource value: 0x7f080079
			public static int itemWizardTemplate_title = 2131230841;

			// aapt resource value: 0x7f08007a
			public static int layout_header = 2131230842;

			// aapt resource value: 0x7f08007b
			public static int link_eula = 2131230843;

			// aapt resource value: 0x7f08007c
			public static int loginRegister_dropbox = 2131230844;

			// aapt resource value: 0x7f08007d
			public static int loginRegister_email = 2131230845;

			// aapt resource value: 0x7f08007e
			public static int loginRegister_emailError = 2131230846;

			// aapt resource value: 0x7f08007f
			public static int loginRegister_eulaAccepted = 2131230847;

			// aapt resource value: 0x7f080080
			public static int loginRegister_eulaError = 2131230848;

			// aapt resource value: 0x7f080081
			public static int loginRegister_facebook = 2131230849;

			// aapt resource value: 0x7f080082
			public static int loginRegister_forgotPassword = 2131230850;

			// aapt resource value: 0x7f080083
			public static int loginRegister_google = 2131230851;

			// aapt resource value: 0x7f080084
			public static int loginRegister_instagram = 2131230852;

			// aapt resource value: 0x7f080085
			public static int loginRegister_loading = 2131230853;

			// aapt resource value: 0x7f080086
			public static int loginRegister_login = 2131230854;

			// aapt resource value: 0x7f080087
			public static int loginRegister_microsoft = 2131230855;

			// aapt resource value: 0x7f080088
			public static int loginRegister_password = 2131230856;

			// aapt resource value: 0x7f080089
			public static int loginRegister_passwordError = 2131230857;

			// aapt resource value: 0x7f08008a
			public static int loginRegister_register = 2131230858;

			// aapt resource value: 0x7f08008b
			public static int loginRegister_stateSwitch = 2131230859;

			// aapt resource value: 0x7f08008c
			public static int loginRegister_username = 2131230860;

			// aapt resource value: 0x7f08008d
			public static int loginRegister_usernameError = 2131230861;

			// aapt resource value: 0x7f08008e
			public static int mainView_fbClose = 2131230862;

			// aapt resource value: 0x7f08008f
			public static int mainView_fbConnectPopup = 2131230863;

			// aapt resource value: 0x7f080090
			public static int mainView_fbFollowAll = 2131230864;

			// aapt resource value: 0x7f080091
			public static int mainView_fbFriends = 2131230865;

			// aapt resource value: 0x7f080092
			public static int mainView_recordCamera = 2131230866;

			// aapt resource value: 0x7f080093
			public static int mainView_recordLayout = 2131230867;

			// aapt resource value: 0x7f080094
			public static int mainView_search = 2131230868;

			// aapt resource value: 0x7f080095
			public static int mainView_settings = 2131230869;

			// aapt resource value: 0x7f080096
			public static int mainView_uploadInProgress = 2131230870;

			// aapt resource value: 0x7f080097
			public static int mainView_welcomeAssistant = 2131230871;

			// aapt resource value: 0x7f080098
			public static int mainView_welcomeCamera = 2131230872;

			// aapt resource value: 0x7f080099
			public static int mainView_welcomeClose = 2131230873;

			// aapt resource value: 0x7f08009a
			public static int mainView_welcomePopup = 2131230874;

			// aapt resource value: 0x7f08009b
			public static int mainView_welcomeText = 2131230875;

			// aapt resource value: 0x7f08009c
			public static int mainView_welcomeUsers = 2131230876;

			// aapt resource value: 0x7f08009d
			public static int moreDataPanel = 2131230877;

			// aapt resource value: 0x7f08009e
			public static int notificationSettingPage_caption = 2131230878;

			// aapt resource value: 0x7f08009f
			public static int notificationSettingPage_sendMail = 2131230879;

			// aapt resource value: 0x7f0800a0
			public static int notificationSettingPage_sendPush = 2131230880;

			// aapt resource value: 0x7f0800a1
			public static int notificationSettingPage_showNotification = 2131230881;

			// aapt resource value: 0x7f0800a2
			public static int notificationSettings_caption = 2131230882;

			// aapt resource value: 0x7f0800a3
			public static int notificationSettings_list = 2131230883;

			// aapt resource value: 0x7f0800a4
			public static int notificationSettings_loading = 2131230884;

			// aapt resource value: 0x7f0800a5
			public static int notifications_empty = 2131230885;

			// aapt resource value: 0x7f0800a6
			public static int notifications_list = 2131230886;

			// aapt resource value: 0x7f0800a7
			public static int notifications_loading = 2131230887;

			// aapt resource value: 0x7f0800a8
			public static int notifications_markAllRead = 2131230888;

			// aapt resource value: 0x7f0800a9
			public static int peekLayoutItem_btnPeek = 2131230889;

			// aapt resource value: 0x7f0800aa
			public static int phoneComposer_cancel = 2131230890;

			// aapt resource value: 0x7f0800ab
			public static int phoneComposer_filter_Cartoon = 2131230891;

			// aapt resource value: 0x7f0800ac
			public static int phoneComposer_filter_Documentary = 2131230892;

			// aapt resource value: 0x7f0800ad
			public static int phoneComposer_filter_Emboss = 2131230893;

			// aapt resource value: 0x7f0800ae
			public static int phoneComposer_filter_Grain = 2131230894;

			// aapt resource value: 0x7f0800af
			public static int phoneComposer_filter_Grayscale = 2131230895;

			// aapt resource value: 0x7f0800b0
			public static int phoneComposer_filter_Lomo = 2131230896;

			// aapt resource value: 0x7f0800b1
			public static int phoneComposer_filter_Negative = 2131230897;

			// aapt resource value: 0x7f0800b2
			public static int phoneComposer_filter_None = 2131230898;

			// aapt resource value: 0x7f0800b3
			public static int phoneComposer_filter_Sepia = 2131230899;

			// aapt resource value: 0x7f0800b4
			public static int phoneComposer_filter_Sunset = 2131230900;

			// aapt resource value: 0x7f0800b5
			public static int phoneComposer_filter_Vignette = 2131230901;

			// aapt resource value: 0x7f0800b6
			public static int phoneComposer_filter_autofix = 2131230902;

			// aapt resource value: 0x7f0800b7
			public static int phoneComposer_filter_blackwhite = 2131230903;

			// aapt resource value: 0x7f0800b8
			public static int phoneComposer_filter_brightness = 2131230904;

			// aapt resource value: 0x7f0800b9
			public static int phoneComposer_filter_crossprocess = 2131230905;

			// aapt resource value: 0x7f0800ba
			public static int phoneComposer_filter_filllight = 2131230906;

			// aapt resource value: 0x7f0800bb
			public static int phoneComposer_filter_fisheye = 2131230907;

			// aapt resource value: 0x7f0800bc
			public static int phoneComposer_filter_fliphorizontal = 2131230908;

			// aapt resource value: 0x7f0800bd
			public static int phoneComposer_filter_flipvertical = 2131230909;

			// aapt resource value: 0x7f0800be
			public static int phoneComposer_filter_rotate = 2131230910;

			// aapt resource value: 0x7f0800bf
			public static int phoneComposer_filter_saturate = 2131230911;

			// aapt resource value: 0x7f0800c0
			public static int phoneComposer_filter_sharpen = 2131230912;

			// aapt resource value: 0x7f0800c1
			public static int phoneComposer_loading = 2131230913;

			// aapt resource value: 0x7f0800c2
			public static int phoneComposer_music = 2131230914;

			// aapt resource value: 0x7f0800c3
			public static int phoneComposer_mute = 2131230915;

			// aapt resource value: 0x7f0800c4
			public static int phoneComposer_playPause = 2131230916;

			// aapt resource value: 0x7f0800c5
			public static int phoneComposer_sound = 2131230917;

			// aapt resource value: 0x7f0800c6
			public static int phoneComposer_soundItem = 2131230918;

			// aapt resource value: 0x7f0800c7
			public static int phoneComposer_speech = 2131230919;

			// aapt resource value: 0x7f0800c8
			public static int phoneComposer_speechAdd = 2131230920;

			// aapt resource value: 0x7f0800c9
			public static int phoneComposer_speechLoading = 2131230921;

			// aapt resource value: 0x7f0800ca
			public static int phoneComposer_speechPanel = 2131230922;

			// aapt resource value: 0x7f0800cb
			public static int phoneComposer_speechPreview = 2131230923;

			// aapt resource value: 0x7f0800cc
			public static int phoneComposer_speechText = 2131230924;

			// aapt resource value: 0x7f0800cd
			public static int phoneComposer_upload = 2131230925;

			// aapt resource value: 0x7f0800ce
			public static int phoneComposer_voice = 2131230926;

			// aapt resource value: 0x7f0800cf
			public static int privacy_caption = 2131230927;

			// aapt resource value: 0x7f0800d0
			public static int privacy_sendMail = 2131230928;

			// aapt resource value: 0x7f0800d1
			public static int profile_caption = 2131230929;

			// aapt resource value: 0x7f0800d2
			public static int profile_firstName = 2131230930;

			// aapt resource value: 0x7f0800d3
			public static int profile_firstNameError = 2131230931;

			// aapt resource value: 0x7f0800d4
			public static int profile_language = 2131230932;

			// aapt resource value: 0x7f0800d5
			public static int profile_lastName = 2131230933;

			// aapt resource value: 0x7f0800d6
			public static int profile_save = 2131230934;

			// aapt resource value: 0x7f0800d7
			public static int recording_cancel = 2131230935;

			// aapt resource value: 0x7f0800d8
			public static int recording_done = 2131230936;

			// aapt resource value: 0x7f0800d9
			public static int refreshDataPanel = 2131230937;

			// aapt resource value: 0x7f0800da
			public static int santa_gol = 2131230938;

			// aapt resource value: 0x7f0800db
			public static int search_clear = 2131230939;

			// aapt resource value: 0x7f0800dc
			public static int search_go = 2131230940;

			// aapt resource value: 0x7f0800dd
			public static int search_noClips = 2131230941;

			// aapt resource value: 0x7f0800de
			public static int search_noUsers = 2131230942;

			// aapt resource value: 0x7f0800df
			public static int settings_links = 2131230943;

			// aapt resource value: 0x7f0800e0
			public static int settings_loading = 2131230944;

			// aapt resource value: 0x7f0800e1
			public static int settings_logout = 2131230945;

			// aapt resource value: 0x7f0800e2
			public static int settings_version = 2131230946;

			// aapt resource value: 0x7f0800e3
			public static int slider = 2131230947;

			// aapt resource value: 0x7f0800e4
			public static int socialMedia_caption = 2131230948;

			// aapt resource value: 0x7f0800e5
			public static int socialMedia_memberships = 2131230949;

			// aapt resource value: 0x7f0800e7
			public static int swipeLayout = 2131230951;

			// aapt resource value: 0x7f0800e8
			public static int swipe_container = 2131230952;

			// aapt resource value: 0x7f0800e9
			public static int tabText = 2131230953;

			// aapt resource value: 0x7f0800ea
			public static int termsOfUse_caption = 2131230954;

			// aapt resource value: 0x7f0800eb
			public static int termsOfUse_sendMail = 2131230955;

			// aapt resource value: 0x7f0800ec
			public static int uploadShake_cancel = 2131230956;

			// aapt resource value: 0x7f0800ed
			public static int uploadShake_description = 2131230957;

			// aapt resource value: 0x7f0800ee
			public static int uploadShake_emails = 2131230958;

			// aapt resource value: 0x7f0800ef
			public static int uploadShake_loading = 2131230959;

			// aapt resource value: 0x7f0800f0
			public static int uploadShake_noInternet = 2131230960;

			// aapt resource value: 0x7f0800f1
			public static int uploadShake_privacy = 2131230961;

			// aapt resource value: 0x7f0800f2
			public static int uploadShake_shareFacebook = 2131230962;

			// aapt resource value: 0x7f0800f3
			public static int uploadShake_title = 2131230963;

			// aapt resource value: 0x7f0800f4
			public static int uploadShake_titleError = 2131230964;

			// aapt resource value: 0x7f0800f5
			public static int uploadShake_upload = 2131230965;

			// aapt resource value: 0x7f0800f6
			public static int userList_empty = 2131230966;

			// aapt resource value: 0x7f0800f7
			public static int userList_users = 2131230967;

			// aapt resource value: 0x7f0800f8
			public static int userProfile_back = 2131230968;

			// aapt resource value: 0x7f0800f9
			public static int userProfile_follow = 2131230969;

			// aapt resource value: 0x7f0800fa
			public static int userProfile_name = 2131230970;

			// aapt resource value: 0x7f0800fb
			public static int userProfile_noCompositions = 2131230971;

			// aapt resource value: 0x7f0800fc
			public static int userProfile_settings = 2131230972;

			// aapt resource value: 0x7f0800fd
			public static int video_view = 2131230973;

			// aapt resource value: 0x7f0800fe
			public static int webView = 2131230974;

			// aapt resource value: 0x7f0800ff
			public static int wizardImageChooser_title = 2131230975;

			// aapt resource value: 0x7f080100
			public static int wizardImageChooser_upload = 2131230976;

			// aapt resource value: 0x7f080101
			public static int wizardTemplateChooser_loading = 2131230977;

			// aapt resource value: 0x7f080102
			public static int wizardTemplateChooser_noInternet = 2131230978;

			// aapt resource value: 0x7f080103
			public static int wizardTemplateChooser_templates = 2131230979;
			// aapt resource value: 0x7f080104
			public static int oauth_account = 2131230980;
			// aapt resource value: 0x7f080105
			public static int itemComposition_settings = 2131230981;
			// aapt resource value: 0x7f080106
			public static int compositionDetail_shareVideo = 2131230982;
			// aapt resource value: 0x7f080107
			public static int compositionDetail_likes = 2131230983;
			// aapt resource value: 0x7f080108
			public static int compositionDetail_loadAllLikes = 2131230984;

			// aapt resource value: 0x7f080124
			public static int premium_activeUntil = 2131231012;

			// aapt resource value: 0x7f080125
			public static int premium_caption = 2131231013;

			// aapt resource value: 0x7f080126
			public static int premium_error = 2131231014;

			// aapt resource value: 0x7f080127
			public static int premium_expiresAt = 2131231015;

			// aapt resource value: 0x7f080109
			public static int premium_extend = 2131230985;

			// aapt resource value: 0x7f08010a
			public static int premium_loading = 2131230986;

			// aapt resource value: 0x7f08010b
			public static int premium_noSubscription = 2131230987;

			// aapt resource value: 0x7f08010c
			public static int premium_paymentsError = 2131230988;

			// aapt resource value: 0x7f08010d
			public static int premium_picture = 2131230989;

			// aapt resource value: 0x7f08010e
			public static int premium_product = 2131230990;

			// aapt resource value: 0x7f08010f
			public static int premium_recordingTime = 2131230991;

			// aapt resource value: 0x7f080110
			public static int premium_restore = 2131230992;

			// aapt resource value: 0x7f080111
			public static int premium_upgrade = 2131230993;

			// aapt resource value: 0x7f080112
			public static int itemOAuthMembership_provider = 2131230994;

			// aapt resource value: 0x7f080113
			public static int mediathek_sources = 2131230995;

			// aapt resource value: 0x7f080114
			public static int mediathek_mediaTypes = 2131230996;

			// aapt resource value: 0x7f080115
			public static int mediathek_search = 2131230997;

			// aapt resource value: 0x7f080116
			public static int mediathek_searchTerm = 2131230998;

			// aapt resource value: 0x7f080117
			public static int mediathek_freeOnly = 2131230999;

			// aapt resource value: 0x7f080118
			public static int mediathek_hdOnly = 2131231000;

			// aapt resource value: 0x7f080119
			public static int mediathek_speechText = 2131231001;

			// aapt resource value: 0x7f08011a
			public static int mediathek_voices = 2131231002;

			// aapt resource value: 0x7f08011b
			public static int mediathek_speechPreview = 2131231003;

			// aapt resource value: 0x7f08011c
			public static int mediathek_speechAdd = 2131231004;

			// aapt resource value: 0x7f08011d
			public static int mediathek_back = 2131231005;

			// aapt resource value: 0x7f08011e
			public static int mediathek_items = 2131231006;

			// aapt resource value: 0x7f08011f
			public static int itemMediathek_thumb = 2131231007;

			// aapt resource value: 0x7f080120
			public static int itemMediathek_title = 2131231008;

			// aapt resource value: 0x7f080121
			public static int itemMediathek_duration = 2131231009;

			// aapt resource value: 0x7f080122
			public static int itemMediathek_add = 2131231010;

			// aapt resource value: 0x7f080123
			public static int itemRadioName_radio = 2131231011;

			// aapt resource value: 0x7f080128
			public static int settings_page = 2131231016;

			// aapt resource value: 0x7f080129
			public static int phoneComposer_voicePitch = 2131231017;

			// aapt resource value: 0x7f08012a
			public static int phoneComposer_voiceRate = 2131231018;

			// aapt resource value: 0x7f08012b
			public static int composer_descriptionError = 2131231019;

			// aapt resource value: 0x7f08012c
			public static int composer_tracks = 2131231020;

			// aapt resource value: 0x7f08012d
			public static int composer_tracksError = 2131231021;

			// aapt resource value: 0x7f08012e
			public static int itemTrack_elements = 2131231022;

			// aapt resource value: 0x7f08012f
			public static int itemTrack_clear = 2131231023;

			// aapt resource value: 0x7f080130
			public static int itemTrackElement_title = 2131231024;

			// aapt resource value: 0x7f080131
			public static int itemTrackElement_duration = 2131231025;

			// aapt resource value: 0x7f080132
			public static int mediathek_speechPitch = 2131231026;

			// aapt resource value: 0x7f080133
			public static int mediathek_speechRate = 2131231027;

			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Id()
			{
			}
		}

		public partial class Layout
		{

			// aapt resource value: 0x7f030000
			public static int AccountView = 2130903040;

			// aapt resource value: 0x7f030001
			public static int ComposerView = 2130903041;

			// aapt resource value: 0x7f030002
			public static int CompositionDetailView = 2130903042;

			// aapt resource value: 0x7f030003
			public static int CompositionListView = 2130903043;

			// aapt resource value: 0x7f030004
			public static int FeedView = 2130903044;

			// aapt resource value: 0x7f030005
			public static int ForgotPasswordView = 2130903045;

			// aapt resource value: 0x7f030006
			public static int IntroSliderItem = 2130903046;

			// aapt resource value: 0x7f030007
			public static int IntroView = 2130903047;

			// aapt resource value: 0x7f030008
			public static int LoginRegisterView = 2130903048;

			// aapt resource value: 0x7f030009
			public static int MainView = 2130903049;

			// aapt resource value: 0x7f03000a
			public static int NotificationSettingPageView = 2130903050;

			// aapt resource value: 0x7f03000b
			public static int NotificationSettingsView = 2130903051;

			// aapt resource value: 0x7f03000c
			public static int NotificationsView = 2130903052;

			// aapt resource value: 0x7f03000d
			public static int PhoneComposerView = 2130903053;

			// aapt resource value: 0x7f03000e
			public static int PrivacyView = 2130903054;

			// aapt resource value: 0x7f03000f
			public static int ProfileView = 2130903055;

			// aapt resource value: 0x7f030010
			public static int RateMyAppDialog = 2130903056;

			// aapt resource value: 0x7f030011
			public static int RecorderView = 2130903057;

			// aapt resource value: 0x7f030012
			public static int RecordingView = 2130903058;

			// aapt resource value: 0x7f030013
			public static int SearchView = 2130903059;

			// aapt resource value: 0x7f030014
			public static int SettingsView = 2130903060;

			// aapt resource value: 0x7f030015
			public static int SocialMediaView = 2130903061;

			// aapt resource value: 0x7f030016
			public static int SplashScreen = 2130903062;

			// aapt resource value: 0x7f030017
			public static int TermsOfUseView = 2130903063;

			// aapt resource value: 0x7f030018
			public static int UploadShakeView = 2130903064;

			// aapt resource value: 0x7f030019
			public static int UserListView = 2130903065;

			// aapt resource value: 0x7f03001a
			public static int UserProfileView = 2130903066;

			// aapt resource value: 0x7f03001b
			public static int VideoPlayerView = 2130903067;

			// aapt resource value: 0x7f03001c
			public static int WizardImageChooserView = 2130903068;

			// aapt resource value: 0x7f03001d
			public static int WizardTemplateChooserView = 2130903069;

			// aapt resource value: 0x7f03001e
			public static int _template_TabButton = 2130903070;

			// aapt resource value: 0x7f03001f
			public static int _topButtonTemplate = 2130903071;

			// aapt resource value: 0x7f030020
			public static int item_comment = 2130903072;

			// aapt resource value: 0x7f030021
			public static int item_composition = 2130903073;

			// aapt resource value: 0x7f030022
			public static int item_content = 2130903074;

			// aapt resource value: 0x7f030023
			public static int item_intro_dot = 2130903075;

			// aapt resource value: 0x7f030024
			public static int item_notification = 2130903076;

			// aapt resource value: 0x7f030025
			public static int item_notification_setting = 2130903077;

			// aapt resource value: 0x7f030026
			public static int item_oauth_membership = 2130903078;

			// aapt resource value: 0x7f030027
			public static int item_radio_caption = 2130903079;

			// aapt resource value: 0x7f030028
			public static int item_radio_value = 2130903080;

			// aapt resource value: 0x7f030029
			public static int item_settings_link = 2130903081;

			// aapt resource value: 0x7f03002a
			public static int item_user = 2130903082;

			// aapt resource value: 0x7f03002b
			public static int item_wizard_image = 2130903083;

			// aapt resource value: 0x7f03002c
			public static int item_wizard_template = 2130903084;

			// aapt resource value: 0x7f03002d
			public static int list_tab_style = 2130903085;

			// aapt resource value: 0x7f03002e
			public static int privacyview = 2130903086;

			// aapt resource value: 0x7f03002f
			public static int termsofuseview = 2130903087;

			// aapt resource value: 0x7f030030
			public static int uploadshakeview = 2130903088;

			// aapt resource value: 0x7f030031
			public static int PremiumView = 2130903089;

			// aapt resource value: 0x7f030032
			public static int MediathekView = 2130903090;

			// aapt resource value: 0x7f030033
			public static int item_mediathek = 2130903091;

			// aapt resource value: 0x7f030034
			public static int item_radio_name = 2130903092;

			// aapt resource value: 0x7f030035
			public static int item_track = 2130903093;

			// aapt resource value: 0x7f030036
			public static int item_track_element = 2130903094;

			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Layout()
			{
			}
		}

		public partial class Raw
		{

			// aapt resource value: 0x7f040000
			public static int animatedcomposition = 2130968576;

			static Raw()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Raw()
			{
			}
		}

		public partial class String
		{

			// aapt resource value: 0x7f070000
			public static int app_name = 2131165184;

			// aapt resource value: 0x7f070001
			public static int device = 2131165185;

			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private String()
			{
			}
		}

		public partial class Styleable
		{

			// aapt resource value: new int[] { 0x7f010003 }
			public static int[] BmBannerView = new int[] {
        2130771971};

			// aapt resource value: 0
			public static int BmBannerView_zoneId = 0;

			// aapt resource value: new int[] { 0x7f010000, 0x7f010002 }
			public static int[] CustomFonts = new int[] {
        2130771968,
        2130771970};

			// aapt resource value: 0
			public static int CustomFonts_customFont = 0;

			// aapt resource value: 1
			public static int CustomFonts_typeface = 1;

			// aapt resource value: new int[] { 0x7f010001 }
			public static int[] DynamicHeightImage = new int[] {
        2130771969};

			// aapt resource value: 0
			public static int DynamicHeightImage_heightRatio = 0;

			static Styleable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Styleable()
			{
			}
		}
	}
}
#pragma warning restore 1591
