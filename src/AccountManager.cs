/*
 * Keeps one shared record of the user account and its kid profiles, loads it from a file on first
 * access and writes it back after most edits. The Instance getter creates the object, loads the
 * saved record, and builds a fresh account with one local kid when nothing can be loaded; when an
 * existing record is loaded by the call that created the instance, it adds one to the launch
 * count. Setters edit the record and then call SaveUserData, which writes nothing while
 * user.CurrentKidIsGuest() is true. A second file holds the record of a session that was not
 * logged in, so that its kid's progress can be merged into a logged-in account.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;

public sealed class AccountManager
{
    /// <summary>
    /// The loaded account record. Most members check it for null before use, but SaveUserData and
    /// the kid-list helpers expect it to be set.
    /// </summary>
    public UserData user;
    public bool kidsUpdated;
    /// <summary>
    /// Marked volatile so the unlocked null check in Instance sees a fully built object created by
    /// another thread.
    /// </summary>
    private static volatile AccountManager instance;
    private static readonly object locker = new object();
    private string imageSpotUrl;
    /// <summary>
    /// One-shot switch: the next UpdateUserData call accepts the incoming data unconditionally and
    /// then clears it.
    /// </summary>
    public bool forceUserUpdate;
    /// <summary>
    /// RetrieveNonLoggedInKid refuses a saved current kid whose first name equals this value.
    /// </summary>
    private string GuestFirstName = "Madison";

    [DllImport("__Internal", EntryPoint = "_getIosDeviceLanguageCode")]
    private static extern void _getIosDeviceLanguageCode(out IntPtr code);

    public delegate void UserDataUpdate();
    public event UserDataUpdate OnUserDataUpdate;

    private AccountManager()
    {
    }

    public static AccountManager Instance
    {
        get
        {
            // Set only by the call that builds the instance, so the launch count grows at most
            // once per process, and only when a saved record was loaded rather than a new one
            // created.
            bool created = false;
            if (instance == null)
            {
                lock (locker)
                {
                    // The second check inside the lock stops two threads that both saw null from
                    // each creating an instance; the loading below runs outside the lock.
                    if (instance == null)
                    {
                        instance = new AccountManager();
                        created = true;
                    }
                }
            }
            if (instance.user == null)
            {
                instance.LoadUserData();
            }
            // Nothing could be loaded, so a blank account is set up and saved by
            // InitializeAccount, and CreateLocalKid adds a first kid.
            if (instance.user == null)
            {
                instance.user = new UserData();
                instance.InitializeAccount(null, null);
                instance.CreateLocalKid(null, null);
            }
            else if (created)
            {
                instance.user.launchCount++;
                instance.SaveUserData();
            }
            return instance;
        }
    }

    public void LogOut()
    {
        // When enabled and signed out, the old side file is removed first, because File.Copy
        // without the overwrite flag throws if the target already exists.
        if (AppSettings.attachNonLoggedInKid && !Instance.IsConnected())
        {
            DeleteUserDataNonLoggedIn();
            File.Copy(ConstantPath.PATH_USER_DATA, ConstantPath.PATH_USER_DATA_NOT_LOGGED_IN);
        }
        File.Delete(ConstantPath.PATH_USER_DATA);
        if (PlayerPrefs.HasKey("language"))
        {
            Instance.SetLanguage(PlayerPrefs.GetString("language"));
        }
        // The record is replaced by a blank one; InitializeAccount keeps a language already set on
        // it, otherwise it uses the device language, and then saves.
        user = new UserData();
        InitializeAccount(null, null);
        // Read for its side effect: with the kid list now empty, the getter creates a local kid,
        // which CreateLocalKid saves, and makes it current in memory.
        KidData current = CurrentKid;
    }

    private void LoadGuest()
    {
    }

    /// <summary>
    /// Renames every kid with that exact first name, not just the first one, and flags each for
    /// update; nothing is saved here.
    /// </summary>
    public void RenameKid(string from, string to)
    {
        for (int i = 0; i < user.kids.Count; i++)
        {
            if (user.kids[i].firstname == from)
            {
                user.kids[i].firstname = to;
                user.kids[i].FlagUpdate = KidFlagUpdate.STATE_UPDATE;
            }
        }
    }

    public bool UserDataExists()
    {
        return FileManager.FileExists(ConstantPath.PATH_USER_DATA);
    }

    /// <summary>
    /// Sorts by the FirstName property, not the firstname field; OrderBy keeps equal names in their
    /// order, and the change is not saved.
    /// </summary>
    public void SortKidList()
    {
        if (user != null && user.kids != null)
        {
            user.kids = user.kids.OrderBy(item => item.FirstName).ToList();
        }
    }

    public void LoadUserData()
    {
        instance.user = FileManager.DeserializeData<UserData>(ConstantPath.PATH_USER_DATA);
        if (instance.user != null)
        {
            if (instance.user.currentKid != null)
            {
                // Rebinds currentKid to the list entry with the same first name, so both refer to
                // one object; if several match, the last one wins; if none matches, it stays as
                // loaded.
                foreach (KidData kid in instance.user.kids)
                {
                    if (kid.firstname == instance.user.currentKid.firstname)
                    {
                        instance.user.currentKid = kid;
                    }
                }
            }
            LoadGuest();
            // user is already set at this point, so the nested Instance access does not reload;
            // the saved sound switch sets the global volume to full or silent.
            AudioListener.volume = Instance.Sound() ? 1 : 0;
        }
    }

    public void SaveUserData()
    {
        // Dereferences user, so it needs a non-null record.
        if (!user.CurrentKidIsGuest())
        {
            FileManager.SerializeData<UserData>(user, ConstantPath.PATH_USER_DATA);
        }
    }

    public static void DeleteUserData()
    {
        if (File.Exists(ConstantPath.PATH_USER_DATA))
        {
            File.Delete(ConstantPath.PATH_USER_DATA);
        }
    }

    public static bool IsUserDataCorrectlySaved()
    {
        return FileManager.IsCorrectXml(ConstantPath.PATH_USER_DATA);
    }

    /// <summary>
    /// Moves the side file over the main one, so the side file no longer exists afterwards. The
    /// main file is deleted first because File.Move throws when the target exists. Nothing happens
    /// when there is no side file.
    /// </summary>
    public void UseNonLoggedInAccount()
    {
        if (File.Exists(ConstantPath.PATH_USER_DATA_NOT_LOGGED_IN))
        {
            DeleteUserData();
            File.Move(ConstantPath.PATH_USER_DATA_NOT_LOGGED_IN, ConstantPath.PATH_USER_DATA);
            LoadUserData();
        }
    }

    public void DeleteUserDataNonLoggedIn()
    {
        if (File.Exists(ConstantPath.PATH_USER_DATA_NOT_LOGGED_IN))
        {
            File.Delete(ConstantPath.PATH_USER_DATA_NOT_LOGGED_IN);
        }
    }

    public void InitializeAccount(string email, string token)
    {
        user.token = token;
        user.email = email;
        user.sound = true;
        user.inApp = false;
        user.launchCount = 1;
        user.nbTimesEnteredDashboard = 0;
        // Language() returns this record's currentLanguage when one is already set, so a language
        // chosen earlier survives the reset; otherwise it falls back to the device language.
        user.currentLanguage = Language();
        user.kids = new List<KidData>();
        user.currentKid = null;
        LoadGuest();
        SaveUserData();
    }

    public void UpdateUserData(string email, List<KidData> listKids, KidData currentKid)
    {
        if (user != null)
        {
            user.email = email;
            // Accepts the incoming kids when forced, when there is no local current kid, or when
            // both current kids have the same name and the local lastUpdate compares as earlier
            // (CompareTo returns -1). The email is updated in every case. currentKid must be
            // non-null whenever the local current kid exists and the update is not forced.
            if (forceUserUpdate || user.currentKid == null ||
                (user.currentKid.state.lastUpdate.CompareTo(currentKid.state.lastUpdate) == -1 && user.currentKid.firstname == currentKid.firstname))
            {
                forceUserUpdate = false;
                user.currentKid = currentKid;
                user.kids = listKids;
                SaveUserData();
            }
        }
    }

    public void CopyKidState(KidState ks, ref KidData kid)
    {
        kid.state = ks;
    }

    public KidData AttachNonLoggedInKid(string forceKidFirstName = "")
    {
        // Reading the side file also deletes it, so the merge can run only once per saved session;
        // null is returned when there is nothing to attach.
        KidData unloggedKid = RetrieveNonLoggedInKid();
        if (unloggedKid != null)
        {
            KidData kid;
            bool found = false;
            string firstName = unloggedKid.firstname.Trim().ToUpper();
            // A forced name replaces the matching key only when some account kid has it, compared
            // trimmed and upper-cased. Example: side kid "Sam", force " alex ", and an account kid
            // "Alex" give the key "ALEX", so Alex receives Sam's progress. forceKidFirstName must
            // not be null.
            if (forceKidFirstName != string.Empty)
            {
                for (int i = 0; i < user.kids.Count; i++)
                {
                    kid = user.kids[i];
                    if (kid.firstname.Trim().ToUpper() == forceKidFirstName.Trim().ToUpper())
                    {
                        firstName = forceKidFirstName.Trim().ToUpper();
                    }
                }
            }
            Debug.Log("Attaching unloggedKid's firstName => " + firstName);
            for (int i = 0; i < user.kids.Count; i++)
            {
                kid = user.kids[i];
                if (kid.firstname.Trim().ToUpper() == firstName.Trim().ToUpper())
                {
                    found = true;
                    // The account kid keeps its own state unless the side state IsMoreAdvancedThan
                    // it; the kid is returned either way.
                    if (unloggedKid.state.IsMoreAdvancedThan(kid.state))
                    {
                        Debug.Log("UnloggedKid is more advanced than logged one => saving data");
                        kid.state = unloggedKid.state;
                        kid.FlagUpdate = KidFlagUpdate.STATE_UPDATE;
                        SaveUserData();
                    }
                    return kid;
                }
            }
            if (!found)
            {
                // No name matched, so the side kid becomes a new local kid with its name and
                // state.
                return Instance.CreateLocalKid(unloggedKid.firstname, unloggedKid.state);
            }
        }
        return null;
    }

    public KidData RetrieveNonLoggedInKid()
    {
        KidData kid = null;
        if (File.Exists(ConstantPath.PATH_USER_DATA_NOT_LOGGED_IN))
        {
            UserData data = FileManager.DeserializeData<UserData>(ConstantPath.PATH_USER_DATA_NOT_LOGGED_IN);
            if (data != null && data.currentKid != null && data.currentKid.firstname != GuestFirstName)
            {
                kid = data.currentKid;
            }
            // The side file is deleted whenever it exists, even when its kid was refused or could
            // not be read.
            DeleteUserDataNonLoggedIn();
        }
        return kid;
    }

    /// <summary>
    /// Raises OnUserDataUpdate only when there are subscribers.
    /// </summary>
    public void NotifyUserUpdate()
    {
        if (OnUserDataUpdate != null)
        {
            OnUserDataUpdate();
        }
    }

    public bool HasPurchasedCompleteVersion
    {
        get
        {
            // Stored in PlayerPrefs as the text of bool.ToString and read back with bool.Parse. It
            // is not part of the account record, so LogOut leaves it alone.
            if (PlayerPrefs.HasKey("hasPurchasedCompleteVersion"))
            {
                return bool.Parse(PlayerPrefs.GetString("hasPurchasedCompleteVersion"));
            }
            return false;
        }
        set
        {
            PlayerPrefs.SetString("hasPurchasedCompleteVersion", value.ToString());
            PlayerPrefs.Save();
        }
    }

    public bool HasSeenRateUsPopup
    {
        get
        {
            if (PlayerPrefs.HasKey("hasSeenRateUsPopup"))
            {
                return bool.Parse(PlayerPrefs.GetString("hasSeenRateUsPopup"));
            }
            return false;
        }
        set
        {
            PlayerPrefs.SetString("hasSeenRateUsPopup", value.ToString());
            PlayerPrefs.Save();
        }
    }

    public bool SetLanguage(string language)
    {
        // Returns true and saves only when the code actually changes.
        if (user != null && user.currentLanguage != language)
        {
            user.currentLanguage = language;
            SaveUserData();
            return true;
        }
        return false;
    }

    public string Language()
    {
        // A language stored on the record wins. Otherwise the Java default Locale's language name,
        // written in English, is parsed as a SystemLanguage member name: "Japanese" gives
        // SystemLanguage.Japanese and then "ja". A name with no matching member becomes Unknown,
        // which is not in availableLanguage, so the code for defaultLanguage is returned.
        if (instance != null && instance.user != null && instance.user.currentLanguage != null)
        {
            return instance.user.currentLanguage;
        }
        SystemLanguage systemLanguage = Application.systemLanguage;
        AndroidJavaClass localeClass = new AndroidJavaClass("java/util/Locale");
        AndroidJavaObject defaultLocale = localeClass.CallStatic<AndroidJavaObject>("getDefault");
        AndroidJavaObject usLocale = localeClass.GetStatic<AndroidJavaObject>("US");
        string displayLanguage = defaultLocale.Call<string>("getDisplayLanguage", usLocale);
        try
        {
            systemLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), displayLanguage);
        }
        catch
        {
            systemLanguage = SystemLanguage.Unknown;
        }
        if (AppSettings.availableLanguage.Contains(systemLanguage))
        {
            return AppSettings.LanguageSystemToString(systemLanguage);
        }
        return AppSettings.LanguageSystemToString(AppSettings.defaultLanguage);
    }

    public string GetDeviceLanguageCode()
    {
        return string.Empty;
    }

    public void SetSound(bool sound)
    {
        if (user != null)
        {
            user.sound = sound;
            SaveUserData();
        }
    }

    public bool Sound()
    {
        if (user != null)
        {
            return user.sound;
        }
        return true;
    }

    public int Accent
    {
        get
        {
            if (user != null)
            {
                // A stored value of 0 means "follow the device country": gb gives 1, au gives 3
                // and any other country gives 2. A non-zero stored value is returned unchanged.
                // The same country rules apply when there is no record.
                if (user.useBritishAccent == 0 && iOSCountryCodeUtils.GetCountryCode().ToLower() == "gb")
                {
                    return 1;
                }
                if (user.useBritishAccent == 0 && iOSCountryCodeUtils.GetCountryCode().ToLower() == "au")
                {
                    return 3;
                }
                if (user.useBritishAccent == 0)
                {
                    return 2;
                }
                return user.useBritishAccent;
            }
            if (iOSCountryCodeUtils.GetCountryCode().ToLower() == "gb")
            {
                return 1;
            }
            if (iOSCountryCodeUtils.GetCountryCode().ToLower() == "au")
            {
                return 3;
            }
            return 2;
        }
        set
        {
            if (user != null)
            {
                user.useBritishAccent = value;
                SaveUserData();
            }
        }
    }

    public bool FirstNameAlreadyExistsInOtherKid(string firstName)
    {
        // Scans every kid, including those flagged for deletion, and skips only the current kid as
        // judged by Equals.
        foreach (KidData kid in Instance.ListKids(true))
        {
            if (!kid.Equals(Instance.CurrentKid) && kid.firstname == firstName)
            {
                return true;
            }
        }
        return false;
    }

    public void UpdateTimeOnCurrentKid(int pTimeToAdd)
    {
        if (user.currentKid != null && user.currentKid.state != null)
        {
            user.currentKid.state.lastSessionDate = DateTime.Now;
            // The int is converted to uint through its text, so a negative value makes uint.Parse
            // throw before anything is saved.
            user.currentKid.state.totalTime += uint.Parse(pTimeToAdd.ToString());
            SaveUserData();
        }
    }

    public int GetCountKidsNonRemoved()
    {
        int count = 0;
        foreach (KidData kid in user.kids)
        {
            if (kid.FlagUpdate != KidFlagUpdate.STATE_DELETE)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Uses the CurrentKid setter, so the choice goes through UpdateCurrent and is saved. If every
    /// kid is flagged for deletion, nothing changes.
    /// </summary>
    public void SetCurrentKidFirstNonDelete()
    {
        foreach (KidData kid in user.kids)
        {
            if (kid.FlagUpdate != KidFlagUpdate.STATE_DELETE)
            {
                CurrentKid = kid;
                break;
            }
        }
    }

    private void UpdateCurrent(KidData newCurrentKid)
    {
        KidData kid = null;
        for (int i = 0; i < user.kids.Count; i++)
        {
            kid = user.kids[i];
            // A kid matches on equal valid ids or on equal non-null first names. On the first
            // match, the passed object replaces that list entry and becomes current. With no
            // match, the current kid stays as it was.
            if ((KidData.hasValidID(kid) && KidData.hasValidID(newCurrentKid) && kid.id.Equals(newCurrentKid.id)) ||
                (kid.firstname != null && newCurrentKid.firstname != null && kid.firstname.Equals(newCurrentKid.firstname)))
            {
                user.currentKid = newCurrentKid;
                user.kids[i] = newCurrentKid;
                break;
            }
        }
    }

    public void SetInApp(bool inApp_)
    {
        if (user != null)
        {
            user.inApp = inApp_;
            SaveUserData();
        }
        else
        {
            Debug.LogError("AccountManager :: SetInApp :: user is null");
        }
    }

    public bool InApp()
    {
        if (user != null)
        {
            return user.inApp;
        }
        // Reports true when there is no record.
        return true;
    }

    public KidData CurrentKid
    {
        get
        {
            if (user != null)
            {
                // Falls back to the first kid. With an empty list, it first creates a local kid,
                // which CreateLocalKid inserts at index 0. This needs user.kids to be non-null.
                if (user.currentKid == null && user.kids.Count > 0)
                {
                    user.currentKid = user.kids[0];
                }
                else if (user.currentKid == null)
                {
                    CreateLocalKid(null, null);
                    user.currentKid = user.kids[0];
                }
                return user.currentKid;
            }
            return null;
        }
        set
        {
            if (user != null)
            {
                if (value != null)
                {
                    // The guest kid becomes current without touching the list. Any other kid must
                    // match a list entry in UpdateCurrent. null selects the first kid if there is
                    // one.
                    if (value.Equals(Instance.user.guestKid))
                    {
                        user.currentKid = value;
                    }
                    else
                    {
                        UpdateCurrent(value);
                    }
                }
                else if (user.kids.Count > 0)
                {
                    user.currentKid = user.kids[0];
                }
                SaveUserData();
            }
            else
            {
                Debug.LogError("ERROR USER NULL");
            }
        }
    }

    public string GetEmailAccount()
    {
        if (user != null)
        {
            return user.email;
        }
        return null;
    }

    public string TokenAccount()
    {
        // An empty token counts as no token, and IsConnected relies on that.
        if (user != null && user.token != null && user.token.Length != 0)
        {
            return user.token;
        }
        return null;
    }

    public bool IsConnected()
    {
        return TokenAccount() != null;
    }

    public List<KidData> ListKids(bool includeRemoved = true)
    {
        List<KidData> kids = null;
        if (user != null && user.kids != null)
        {
            // With removed kids included, this returns the live list, so changes to it edit the
            // record. Otherwise it builds a new filtered list. It returns null when there is no
            // record or no list.
            if (includeRemoved)
            {
                kids = user.kids;
            }
            else
            {
                kids = new List<KidData>();
                foreach (KidData kid in user.kids)
                {
                    if (kid.FlagUpdate != KidFlagUpdate.STATE_DELETE)
                    {
                        kids.Add(kid);
                    }
                }
            }
        }
        return kids;
    }

    public string VerifyKidName(string kidName)
    {
        if (kidName == null)
        {
            kidName = "Kid";
        }
        string resultName = kidName;
        List<KidData> kids = ListKids(true);
        if (kids != null && kids.Count > 0)
        {
            // The numbering starts at 2 and ignores kids flagged for deletion. Example: with "Kid"
            // and "Kid 2" present, "Kid 2" is tried, then "Kid 3" is returned.
            int suffix = 1;
            List<KidData> sameName = kids.FindAll(obj => obj.firstname == resultName && obj.FlagUpdate != KidFlagUpdate.STATE_DELETE);
            while (sameName.Count > 0)
            {
                suffix++;
                resultName = kidName + " " + suffix;
                sameName = kids.FindAll(obj => obj.firstname == resultName && obj.FlagUpdate != KidFlagUpdate.STATE_DELETE);
            }
        }
        return resultName;
    }

    public KidData CreateLocalKid(string kidName = null, KidState ks = null)
    {
        List<KidData> kids;
        if (user.kids == null)
        {
            kids = new List<KidData>();
        }
        else
        {
            kids = user.kids;
        }
        kidName = VerifyKidName(kidName);
        // After VerifyKidName, no kid with this name is active, so a match can only be a kid
        // flagged for deletion. That kid is revived with its old data and flagged for update
        // instead of a new kid being made.
        KidData existing = kids.Find(obj => obj.firstname.Equals(kidName));
        KidData kid = new KidData();
        if (existing != null && existing.FlagUpdate == KidFlagUpdate.STATE_DELETE)
        {
            existing.FlagUpdate = KidFlagUpdate.STATE_UPDATE;
            kid = existing;
            kids.Remove(kid);
        }
        else
        {
            kid.firstname = kidName;
            kid.FlagUpdate = KidFlagUpdate.STATE_CREATE;
        }
        if (ks != null)
        {
            kid.state = ks;
        }
        // New or revived kids go to index 0, which is why the CurrentKid getter picks them after
        // creating one.
        kids.Insert(0, kid);
        user.kids = kids;
        SaveUserData();
        return kid;
    }

    public void SetImageSpotURL(string imageUrl)
    {
        imageSpotUrl = imageUrl;
    }

    public string GetImageSpotURL()
    {
        return imageSpotUrl;
    }

    public string GetLinkSpot()
    {
        // Example: language "fr" gives serverHost followed by "/embed/catalog/fr/android-hd/" and
        // the app name.
        return AppSettings.serverHost + "/embed/catalog/" + Instance.Language() + "/android-hd/" + AppSettings.appName;
    }

    public void SetAllKidsSent()
    {
        foreach (KidData kid in user.kids)
        {
            kid.flagSend = KidFlagSend.STATE_SEND;
        }
        // The current kid is flagged separately because it need not be the same object as a list
        // entry, for example after LoadUserData finds no matching name.
        if (user.currentKid != null)
        {
            user.currentKid.flagSend = KidFlagSend.STATE_SEND;
        }
        SaveUserData();
    }
}
