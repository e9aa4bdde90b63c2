/*
 * Holds the local file locations, all under Application.persistentDataPath and built once when the
 * class is first used.
 */
using UnityEngine;

public class ConstantPath {
    public static string PATH_USER_DATA = Application.persistentDataPath + "/DataFile.xml";
    public static string PATH_USER_DATA_NOT_LOGGED_IN = Application.persistentDataPath + "/NotLoggedInDataFile.xml";
    public static string PATH_WORD_DATA = Application.persistentDataPath + "/DataWord.xml";
    /// <summary>
    /// Paths ending in "/" are folders; callers append file names to them.
    /// </summary>
    public static string PATH_USER_IMAGE = Application.persistentDataPath + "/imgUser/";
    public static string PATH_CACHE_REQUESTS = Application.persistentDataPath + "/requestsCache.xml";
    public static string PATH_CONTENT_MANIFEST = Application.persistentDataPath + "/manifest.xml";
    public static string PATH_PARENTS_SOUNDS = Application.persistentDataPath + "/parentsSounds/";
    /// <summary>
    /// Kept apart from PATH_CACHE_REQUESTS, so requests made before login use their own file.
    /// </summary>
    public static string PATH_REQUESTS_NOT_LOGGED_IN = Application.persistentDataPath + "/NotLoggedInRequests.xml";

}
