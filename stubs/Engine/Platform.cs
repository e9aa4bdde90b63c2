// Stand-in for Unity's platform layer on a handheld Android phone: PlayerPrefs (saved to a file in
// the data folder), Application, SystemInfo, Handheld, Debug, and the java.util.Locale calls made
// through AndroidJavaClass/AndroidJavaObject, answered from this machine's culture.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// PlayerPrefs reads its JSON file on first access and keeps each value as a type tag plus
    /// text, so a key read through a getter of another type gives the default; output from
    /// Application, Handheld and Debug goes to Host.Print instead of a device.
    /// </summary>
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
        French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
        Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian,
        Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

    /// <summary>Key/value store kept in PlayerPrefs.json in the data folder: read on first use, written by Save.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string[]> prefs;

        private static Dictionary<string, string[]> Prefs
        {
            get
            {
                if (prefs == null)
                {
                    string file = FilePath();
                    prefs = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file)) : new Dictionary<string, string[]>();
                }
                return prefs;
            }
        }

        private static string FilePath()
        {
            return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        }

        /// <summary>Forgets what was read (unsaved changes are lost, as when the app is killed); for Host.Reset.</summary>
        internal static void ResetCache()
        {
            prefs = null;
        }

        private static string Get(string key, string type)
        {
            string[] entry;
            return Prefs.TryGetValue(key, out entry) && entry[0] == type ? entry[1] : null;
        }

        public static void SetString(string key, string value) { Prefs[key] = new[] { "string", value }; }
        public static void SetInt(string key, int value) { Prefs[key] = new[] { "int", value.ToString(CultureInfo.InvariantCulture) }; }
        public static void SetFloat(string key, float value) { Prefs[key] = new[] { "float", value.ToString("R", CultureInfo.InvariantCulture) }; }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, "string") ?? defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v = Get(key, "int");
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string v = Get(key, "float");
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

        /// <summary>
        /// Unity also writes preferences when the application quits; this stub writes the file only
        /// when Save is called, so values set after the last Save are lost on ResetCache.
        /// </summary>
        public static void Save()
        {
            File.WriteAllText(FilePath(), JsonSerializer.Serialize(Prefs));
        }
    }

    public static class Application
    {
        /// <summary>PERSISTENT_DATA_PATH when set, else PersistentData in the working directory; created if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Always Android here, whatever machine runs the code, unlike Unity, which reports the
        /// platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        /// <summary>Recorded only: the host paces the frames.</summary>
        public static int targetFrameRate = -1;

        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                string iso = culture.TwoLetterISOLanguageName;
                if (iso == "zh")
                {
                    return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                }
                if (iso == "nb" || iso == "nn" || iso == "no")
                {
                    return SystemLanguage.Norwegian;
                }
                SystemLanguage language;
                return culture.Name != "" && Enum.TryParse(CultureInfo.GetCultureInfo(iso).EnglishName, out language) ? language : SystemLanguage.Unknown;
            }
        }

        /// <summary>The phone would open its browser at the address; here the address is printed.</summary>
        public static void OpenURL(string url)
        {
            Host.Print("OpenURL " + url);
        }
    }

    public static class SystemInfo
    {
        /// <summary>Stable per machine: a hash of the machine name.</summary>
        public static string deviceUniqueIdentifier
        {
            get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant(); }
        }

        public static string deviceName { get { return Environment.MachineName; } }
        /// <summary>
        /// Gives the processor architecture, where Unity gives the phone's model name.
        /// </summary>
        public static string deviceModel { get { return RuntimeInformation.OSArchitecture.ToString(); } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
    }

    public static class Handheld
    {
        /// <summary>The phone would play the movie over the game; here the file name is printed.</summary>
        public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Host.Print("Movie " + path);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Print(Text(message)); }
        /// <summary>
        /// The context object is dropped here; Unity uses it to select that object in the editor
        /// when the message is clicked.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Host.Print("Warning: " + Text(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Host.Print("Error: " + Text(message)); }
        public static void LogError(object message, Object context) { LogError(message); }

        /// <summary>Pauses the editor; a built player ignores it.</summary>
        public static void Break() { }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }

    /// <summary>A java object: here only java.util.Locale values, as CultureInfo.</summary>
    public class AndroidJavaObject
    {
        internal CultureInfo locale;

        /// <summary>
        /// Only getDisplayLanguage with an English locale is answered; Unity passes any call
        /// through JNI to the Java object, while this stub throws NotSupportedException.
        /// </summary>
        public T Call<T>(string methodName, params object[] args)
        {
            if (locale != null && methodName == "getDisplayLanguage" && args.Length == 1 && args[0] is AndroidJavaObject inLocale && inLocale.locale.TwoLetterISOLanguageName == "en")
            {
                // Java names the language alone ("Chinese", not "Chinese (Simplified)"); the root locale has none.
                return (T)(object)(locale.Name == "" ? "" : CultureInfo.GetCultureInfo(locale.TwoLetterISOLanguageName).EnglishName);
            }
            throw new NotSupportedException("java call not answered by the stand-in: " + methodName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        private readonly string className;

        public AndroidJavaClass(string className)
        {
            this.className = className;
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (className == "java/util/Locale" && methodName == "getDefault")
            {
                return (T)(object)new AndroidJavaObject { locale = CultureInfo.CurrentUICulture };
            }
            throw new NotSupportedException("java call not answered by the stand-in: " + className + "." + methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (className == "java/util/Locale" && fieldName == "US")
            {
                return (T)(object)new AndroidJavaObject { locale = CultureInfo.GetCultureInfo("en-US") };
            }
            throw new NotSupportedException("java field not answered by the stand-in: " + className + "." + fieldName);
        }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>Imported by a script that asserts nothing; the namespace has to exist.</summary>
    public static class Assert
    {
    }
}
