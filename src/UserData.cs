/*
 * The saved account: the session token and email, the parent's settings and the kids. AccountManager
 * keeps one instance and FileManager writes it as XML to ConstantPath.PATH_USER_DATA, so every
 * member to keep is a public field. A fresh one has sound and the penguins' music on and a reward
 * book every few levels, inside the range the settings menu offers.
 */
using System.Collections.Generic;

public class UserData
{
    public string token;
    public string email;
    public bool sound = true;
    public bool inApp;
    public int launchCount;
    public int nbTimesEnteredDashboard;
    public string currentLanguage;

    public List<KidData> kids = new List<KidData>();
    public KidData currentKid;
    public KidData guestKid;

    public bool penguinMusic = true;
    // Levels played between two reward books; ContentMenuSettings.PENGUIN_FREQUENCY_MAX or more means none.
    public int levelsBetweenRewards = 3;
    // 0 follows the phone's country, otherwise the accent AccountManager.Accent was set to.
    public int useBritishAccent;

    /// <summary>
    /// True when the kid playing is the guest kid; a loaded file holds copies, so the guest is
    /// recognised by its first name as well as by reference.
    /// </summary>
    public bool CurrentKidIsGuest()
    {
        if (currentKid == null || guestKid == null)
        {
            return false;
        }

        return currentKid == guestKid || currentKid.firstname == guestKid.firstname;
    }
}
