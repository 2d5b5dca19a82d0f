// Stand-in for the AppsFlyer SDK (global namespace, v4 static API): nothing is tracked or sent.
using System.Collections.Generic;

public class AFInAppEvents
{
    public const string CONTENT_ID = "af_content_id";
    public const string CONTENT_TYPE = "af_content_type";
    public const string CURRENCY = "af_currency";
    public const string PURCHASE = "af_purchase";
    public const string REVENUE = "af_revenue";
}

public class AppsFlyer
{
    public static void setAppsFlyerKey(string key) { }
    public static void setAppID(string appleAppId) { }
    public static void init(string devKey, string callbackObject) { }
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) { }
    public static void updateServerUninstallToken(string token) { }
}
