/*
 * Holds static settings that other classes read: environment, app name, feature switches,
 * supported languages and host addresses. It also converts between SystemLanguage values and the
 * short codes stored on the account. Static initializers run in the order they are written, so
 * contentHost is built once from the Environment value at that moment, while serverHost is worked
 * out again on every read.
 */
using System.Collections.Generic;
using UnityEngine;

public class AppSettings
{
    public static Environments Environment = Environments.PROD;
    public static string appName = "BusyShapesAndColors";
    public static string APIKey = "YOUR_API_KEY";
    public static bool isAmazonBuild = false;
    public static bool isChristmas = false;
    public static bool isEaster = false;
    public static SystemLanguage defaultLanguage = SystemLanguage.English;
    /// <summary>
    /// AccountManager.Language accepts a detected device language only if it is in this list; any
    /// other language falls back to defaultLanguage.
    /// </summary>
    public static List<SystemLanguage> availableLanguage = new List<SystemLanguage>()
    {
        SystemLanguage.French,
        SystemLanguage.English,
        SystemLanguage.Spanish,
        SystemLanguage.Italian,
        SystemLanguage.Portuguese,
        SystemLanguage.German,
        SystemLanguage.Greek,
        SystemLanguage.Russian,
        SystemLanguage.Chinese,
        SystemLanguage.Korean,
        SystemLanguage.Japanese,
        SystemLanguage.Dutch,
        SystemLanguage.Norwegian,
        SystemLanguage.Finnish,
        SystemLanguage.Turkish,
        SystemLanguage.Swedish,
        SystemLanguage.Thai,
        SystemLanguage.Vietnamese,
        SystemLanguage.Indonesian,
        SystemLanguage.Danish,
    };
    public static bool hasInAppPurchase = false;
    public static bool hasAssetBundleDownload = false;
    public static Dictionary<string, bool> parameters = new Dictionary<string, bool>()
    {
        { "sound", true },
        { "langue", true },
    };
    public static bool attachNonLoggedInKid = true;
    /// <summary>
    /// Built once when the type initializes. Example: with PROD, the path segment is "prod".
    /// Changing Environment later does not rebuild this string.
    /// </summary>
    public static string contentHost = "http://cdn.learning-app.example/" + Environment.ToString().ToLower() + "/" + appName + "/manifest.xml";
    public static string uservoiceURL = "http://feedback.learning-app.example/";

    public static string serverHost
    {
        get
        {
            // A non-empty SERVER_HOST environment variable overrides the environment switch. It is
            // checked on every read, so changing it takes effect immediately.
            if (!string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("SERVER_HOST")))
                return System.Environment.GetEnvironmentVariable("SERVER_HOST");
            switch (Environment)
            {
                case Environments.STAGING:
                    return "https://staging.learning-app.example";
                case Environments.BETA:
                    return "Unknow environnement";
                case Environments.PROD:
                    return "https://www.learning-app.example";
                default:
                    return "Unknow environnement";
            }
        }
    }

    /// <summary>
    /// An unknown or null code matches no case and leaves the initial English value. For the twenty
    /// listed languages this is the inverse of LanguageSystemToString: "dk" gives Danish, and
    /// Danish gives "dk" back.
    /// </summary>
    public static SystemLanguage StringToSystemLanguage(string lang)
    {
        SystemLanguage language = SystemLanguage.English;
        switch (lang)
        {
            case "en":
                language = SystemLanguage.English;
                break;
            case "fr":
                language = SystemLanguage.French;
                break;
            case "es":
                language = SystemLanguage.Spanish;
                break;
            case "pt":
                language = SystemLanguage.Portuguese;
                break;
            case "it":
                language = SystemLanguage.Italian;
                break;
            case "de":
                language = SystemLanguage.German;
                break;
            case "ru":
                language = SystemLanguage.Russian;
                break;
            case "zh":
                language = SystemLanguage.Chinese;
                break;
            case "gr":
                language = SystemLanguage.Greek;
                break;
            case "ko":
                language = SystemLanguage.Korean;
                break;
            case "ja":
                language = SystemLanguage.Japanese;
                break;
            case "du":
                language = SystemLanguage.Dutch;
                break;
            case "no":
                language = SystemLanguage.Norwegian;
                break;
            case "fi":
                language = SystemLanguage.Finnish;
                break;
            case "tr":
                language = SystemLanguage.Turkish;
                break;
            case "se":
                language = SystemLanguage.Swedish;
                break;
            case "th":
                language = SystemLanguage.Thai;
                break;
            case "vn":
                language = SystemLanguage.Vietnamese;
                break;
            case "id":
                language = SystemLanguage.Indonesian;
                break;
            case "dk":
                language = SystemLanguage.Danish;
                break;
        }
        return language;
    }

    /// <summary>
    /// Any language without a case, such as SystemLanguage.Unknown, keeps the initial "en".
    /// </summary>
    public static string LanguageSystemToString(SystemLanguage lang)
    {
        string code = "en";
        switch (lang)
        {
            case SystemLanguage.English:
                code = "en";
                break;
            case SystemLanguage.French:
                code = "fr";
                break;
            case SystemLanguage.Spanish:
                code = "es";
                break;
            case SystemLanguage.Portuguese:
                code = "pt";
                break;
            case SystemLanguage.Italian:
                code = "it";
                break;
            case SystemLanguage.German:
                code = "de";
                break;
            case SystemLanguage.Russian:
                code = "ru";
                break;
            case SystemLanguage.Chinese:
                code = "zh";
                break;
            case SystemLanguage.Korean:
                code = "ko";
                break;
            case SystemLanguage.Japanese:
                code = "ja";
                break;
            case SystemLanguage.Dutch:
                code = "du";
                break;
            case SystemLanguage.Norwegian:
                code = "no";
                break;
            case SystemLanguage.Finnish:
                code = "fi";
                break;
            case SystemLanguage.Turkish:
                code = "tr";
                break;
            case SystemLanguage.Swedish:
                code = "se";
                break;
            case SystemLanguage.Thai:
                code = "th";
                break;
            case SystemLanguage.Vietnamese:
                code = "vn";
                break;
            case SystemLanguage.Indonesian:
                code = "id";
                break;
            case SystemLanguage.Danish:
                code = "dk";
                break;
            case SystemLanguage.Greek:
                code = "gr";
                break;
        }
        return code;
    }

    public static bool IsHD()
    {
        // Strictly greater than 768 pixels, so a height of exactly 768 is not HD.
        return Screen.height > 768;
    }

    public static string CurrentDevice()
    {
        return "android";
    }

    public static string Generation()
    {
        return "android-hd";
    }
}
