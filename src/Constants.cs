public class Constants
{
    public static string CACHE_SERVER_IP_ADDRESS = "192.168.2.49";
    public static string CACHE_SERVER_PORT = "5008";

    public static string ITUNES_ID = "ITUNES_APP_ID";

    public static string SHARED_GAME_SECRET = "SHARED_GAME_SECRET";

    public static string FACEBOOK_APP_ID                   = Select(/*local*/ "FACEBOOK_APP_ID_DEV", /*ad-hoc*/ "FACEBOOK_APP_ID_DEV", /*app store*/ "FACEBOOK_APP_ID");
    public static string FACEBOOK_APP_DISPLAY_NAME         = Select(/*local*/ "ElraTro Dev", /*ad-hoc*/ "ElraTro Dev", /*app store*/ "ElraTro");
    public static string FACEBOOK_APP_NAMESPACE            = Select(/*local*/ "gardfieldsnack-dev", /*ad-hoc*/ "gardfieldsnack-dev", /*app store*/ "gardfieldsnacktime");
    public static string FACEBOOK_LIFE_OBJECT_ID           = Select(/*local*/ string.Empty, /*ad-hoc*/ string.Empty, /*app store*/ string.Empty);
    public static string FACEBOOK_CHALLENGE_HELP_OBJECT_ID = Select(/*local*/ string.Empty, /*ad-hoc*/ string.Empty, /*app store*/ string.Empty);
    public static string FACEBOOK_TOURNAMENT_LIFE_OBJECT_ID = Select(/*local*/ string.Empty, /*ad-hoc*/ string.Empty, /*app store*/ string.Empty);
    public static string FACEBOOK_KEY_OBJECT_ID            = Select(/*local*/ string.Empty, /*ad-hoc*/ string.Empty, /*app store*/ string.Empty);
    public static string FACEBOOK_INVITE_OBJECT_ID         = Select(/*local*/ string.Empty, /*ad-hoc*/ string.Empty, /*app store*/ string.Empty);
    public static string FACEBOOK_REDIRECT_URL             = string.Empty;
    public static string FACEBOOK_OPENGRAPH_VERSION        = "v2.8";
    public static string FACEBOOK_URL_SUFFIX               = Select(/*local*/ "local", /*ad-hoc*/ "inhouse", /*app store*/ string.Empty);
    public static string FACEBOOK_CANVAS_PAY_PREFIX        = "https://cdn.example/ElraTro/Canvas/IAP/";

    public static string APS_ENVIRONMENT                   = Select(/*local*/ "dev", /*ad-hoc*/ "prod", /*app store*/ "prod");

    public static string EMAIL_SUPPORT_EMAIL               = "support@studio.example";
	public static string EMAIL_SUPPORT_SUBJECT             = "ElraTro Support";

    public static string CROSS_PROMOTION_CAMPAIGN_CONTEXT  = "GST";

    public static string CLOUD_URL                         = Select(/*local*/ "https://game-dev.example", /*ad-hoc*/ "https://game-dev.example", /*app store*/ "https://game.example");

    public static string SYNETRO_ANALYTICS_APP_ID          = Select(/*local*/ "ANALYTICS_APP_ID_DEV", /*ad-hoc*/ "ANALYTICS_APP_ID_DEV", /*app store*/ "ANALYTICS_APP_ID");
    
    public static string ONESIGNAL_APP_ID                  = Select(/*local*/ "ONESIGNAL_APP_ID_DEV", /*ad-hoc*/ "ONESIGNAL_APP_ID_DEV", /*app store*/ "ONESIGNAL_APP_ID");

    public static string USERVOICE_SITE                    = "support-site.example";
    public static string GCM_SENDER_ID                     = "GCM_SENDER_ID";

    public static string ANDROID_TARGET_SDK                = "26";
    public static string ANDROID_COMPILE_SDK               = "26";
    public static string ANDROID_BUILD_TOOLS               = "28.0.3";

    public static string ANDROID_PUBLIC_KEY                = "ANDROID_PUBLIC_KEY";

    public static string HOCKEYAPP_APP_ID                  = Select(/*local*/ "HOCKEYAPP_APP_ID_DEV", /*ad-hoc*/ "HOCKEYAPP_APP_ID_DEV", /*app store*/ "HOCKEYAPP_APP_ID");

    public static string ADJUST_IO_APP_TOKEN                    = "ADJUST_APP_TOKEN";
    public static string ADJUST_IO_USER_REGISTERED_EVENT_TOKEN = "ADJUST_USER_REGISTERED_TOKEN";
    public static string ADJUST_IO_USER_CHEATED_EVENT_TOKEN    = "ADJUST_USER_CHEATED_TOKEN";
    public static string ADJUST_IO_IAP_EVENT_TOKEN             = "ADJUST_IAP_TOKEN";
    public static string ADJUST_IO_USER_IS_PAYING_EVENT_TOKEN  = "ADJUST_USER_IS_PAYING_TOKEN";
    public static string ADJUST_IO_LEVEL_3_COMPLETED_EVENT_TOKEN = "ADJUST_LEVEL_3_TOKEN";
    public static string ADJUST_IO_LEVEL_5_COMPLETED_EVENT_TOKEN = "ADJUST_LEVEL_5_TOKEN";
    public static string ADJUST_IO_LEVEL_7_COMPLETED_EVENT_TOKEN = "ADJUST_LEVEL_7_TOKEN";
    public static string ADJUST_IO_LEVEL_10_COMPLETED_EVENT_TOKEN = "ADJUST_LEVEL_10_TOKEN";
    public static string ADJUST_IO_LEVEL_20_COMPLETED_EVENT_TOKEN = "ADJUST_LEVEL_20_TOKEN";
    public static string ADJUST_IO_LEVEL_30_COMPLETED_EVENT_TOKEN = "ADJUST_LEVEL_30_TOKEN";
    public static string ADJUST_IO_LEVEL_40_COMPLETED_EVENT_TOKEN = "ADJUST_LEVEL_40_TOKEN";
    public static string ADJUST_IO_GATE_1_UNLOCKED_EVENT_TOKEN = "ADJUST_GATE_1_TOKEN";
    public static string ADJUST_IO_COINS_USED_EVENT_TOKEN = "ADJUST_COINS_USED_TOKEN";
    public static string ADJUST_IO_LEVEL_STARTED_EVENT_TOKEN = "ADJUST_LEVEL_STARTED_TOKEN";

    public static string GOOGLE_GAMES_ID = "GOOGLE_GAMES_ID";

    public static string APPLOVIN_KEY = "APPLOVIN_KEY";

    public static string FYBER_APP_ID = "FYBER_APP_ID";
    public static string FYBER_SECURITY_TOKEN = "FYBER_SECURITY_TOKEN";

    private static string Select(string localBuildValue, string adhocBuildValue, string appStoreBuildValue)
    {
        #if synetro_deploy_local
            return localBuildValue;
        #elif (synetro_deploy_ad_hoc || nafnaf_deploy_ad_hoc)
            return adhocBuildValue;
        #else
            return appStoreBuildValue;
        #endif
    }
}
