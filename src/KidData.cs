/*
 * Holds one child's profile and progress record for XML serialization. KidData carries the child's
 * identity, picture and sync flags, and it owns a KidState that keeps play times, per-mode level
 * state and per-shape and per-colour mastery counts. Every change to a level or a mastery count
 * takes the same path: update the field, set the current kid's FlagUpdate to STATE_UPDATE, save
 * user data through AccountManager, then start a request chain through RequestManager. The
 * FlagUpdate setter decides which pending change survives and stamps state.lastUpdate.
 * KidActivityStat records, in UTC, when an activity was last played.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml.Serialization;
using System.Security.Cryptography;


public class KidActivityStat
{
    [XmlAttribute("Activity")]
    public string activity = string.Empty;
    
    [XmlElement("LastPlayed")]
    public DateTime lastPlayed = DateTime.MinValue;

    /// <summary>
    /// The parameterless constructor XmlSerializer needs; lastPlayed stays at DateTime.MinValue
    /// until Played is called.
    /// </summary>
    public KidActivityStat() {}

    /// <summary>
    /// Creating a stat with an activity name counts as a play, so lastPlayed is stamped at once.
    /// </summary>
    public KidActivityStat(string pActivity)
    {
        this.activity = pActivity;
        this.Played();
    }

    public void Played()
    {
        this.lastPlayed = DateTime.UtcNow;
    }
}

[XmlRoot("KidData")]
public class KidData
{ 
    [XmlAttribute("id")]
    public string id;
    
    [XmlElement("Firstname")]
    public string firstname;
    
    [XmlElement("Picture")]
    public string pictureUrl;
    
    [XmlElement("PictureName")]
    public string pictureName;
    
    [XmlElement("Gender")]
    public string gender;
    
    /// <summary>
    /// Base64 text of the PNG set by ChangePicture; with no attribute, XmlSerializer writes it as
    /// element pictureData.
    /// </summary>
    public string pictureData;
    
    /// <summary>
    /// XmlSerializer reads and writes only public members, so the stored value travels through the
    /// public FlagUpdate property and its setter rules.
    /// </summary>
    [XmlElement("flagUpdate")]
    private KidFlagUpdate flagUpdate;

    [XmlElement("flagSend")]
    public KidFlagSend flagSend;
    
    [XmlElement("state")]
    public KidState state = new KidState();

    public KidData()
    {
       
    }

    public KidFlagUpdate FlagUpdate {
        get {
            return flagUpdate;
        }
        set {

            // A pending create outranks both kinds of update, and an avatar update outranks a
            // plain update, so a weaker flag never replaces a stronger one. With STATE_CREATE
            // pending, setting STATE_UPDATE returns here and leaves flagUpdate, flagSend and
            // lastUpdate untouched.
            if ((this.flagUpdate == KidFlagUpdate.STATE_CREATE && (value == KidFlagUpdate.STATE_UPDATE_WITH_AVATAR || value == KidFlagUpdate.STATE_UPDATE)) ||
                (this.flagUpdate == KidFlagUpdate.STATE_UPDATE_WITH_AVATAR && value == KidFlagUpdate.STATE_UPDATE)
                )
            {
                return;           
            }
            // Clearing to STATE_NONE leaves lastUpdate as it was, so it keeps the time of the last
            // real change.
            if (value != KidFlagUpdate.STATE_NONE)
            {
                state.lastUpdate = DateTime.UtcNow;
            }
            // Every accepted assignment, STATE_NONE included, resets flagSend to STATE_NONE.
            flagUpdate = value;
            flagSend = KidFlagSend.STATE_NONE;
        }
    }

    /// <summary>
    /// True only for a non-null kid whose id is neither null nor empty.
    /// </summary>
    public static bool hasValidID(KidData kid)
    {
        return kid != null && string.IsNullOrEmpty(kid.id) == false;
    }

    /// <summary>
    /// Builds text from whole days, hours and minutes, leaves out parts that are zero and always
    /// drops seconds: 90061 s gives "1 d 01 h 01 min", 3725 s gives "01 h 02 min", and anything
    /// under 60 s gives an empty string.
    /// </summary>
    private string DurationToString(uint duration)
    {
		// Convert.ToInt32 throws OverflowException for durations above int.MaxValue seconds.
		TimeSpan duration_span = TimeSpan.FromSeconds(Convert.ToInt32(duration));
	
		string sDuration = string.Empty;
		
		if (duration_span.Days>0) 
		{
			sDuration = sDuration + duration_span.Days + " d ";
		}
		
		if (duration_span.Hours>0) 
		{
			sDuration = sDuration + duration_span.Hours.ToString().PadLeft(2, '0') + " h ";
		}
		
		if (duration_span.Minutes>0) 
		{
			sDuration = sDuration + duration_span.Minutes.ToString().PadLeft(2, '0') + " min";
		}
		
		return sDuration;
    }
  
    /// <summary>
    /// Returns an empty string when state is null. Otherwise it returns the last session date,
    /// followed by the session length in parentheses when that length is at least a minute; for
    /// example, a 125 s session appends " (02 min)".
    /// </summary>
    public string GetLastSessionDateAndPlayTime()
    {
        string date = string.Empty;
        if (this.state != null)
        {
            string duration = this.DurationToString(this.state.lastSessionTime);
            if (duration.Length > 0)
            {
                duration = " (" + duration + ")";
            }

            // A year of 2010 or earlier, including the DateTime.MinValue default of a kid who
            // never played, shows "N/A" and drops the duration.
            if (this.state.lastSessionDate.Year > 2010)
            {
                // In a custom format, "/" is replaced by the current culture's date separator.
                date = string.Format("{0:MM/dd/yyyy}",this.state.lastSessionDate) + duration;
            }
            else
            {
                date = "N/A";
            }
        }

        return date;
    }
	
	public string GetTotalPlayTime()
    {
        string totalTime = string.Empty;
        if (this.state != null)
        {
            totalTime = this.DurationToString(this.state.totalTime);
            // Totals under one minute format as empty and are shown as "N/A"; a null state still
            // returns an empty string.
            if (totalTime == string.Empty)
            {
                totalTime = "N/A";
            }
        }

        return totalTime;
    }

    /// <summary>
    /// Stores the texture as base64 PNG, clears pictureUrl, keeps only the file name of pathfile,
    /// then saves user data, and returns the same texture. With a null texture it logs a warning,
    /// changes and saves nothing, and returns null.
    /// </summary>
    public Texture2D ChangePicture(Texture2D texture, string pathfile)
    {
        if (texture != null)
        {
            this.pictureData = System.Convert.ToBase64String(texture.EncodeToPNG());
            this.pictureUrl = null;
            this.pictureName = Path.GetFileName(pathfile);
            
            // A kid still waiting to be created keeps STATE_CREATE; any other kid is flagged for
            // an update that includes the avatar.
            if (this.FlagUpdate != KidFlagUpdate.STATE_CREATE)
            {
                this.FlagUpdate = KidFlagUpdate.STATE_UPDATE_WITH_AVATAR;
            }
            AccountManager.Instance.SaveUserData();
        }
        else
        {
            Debug.LogWarning("KidCell :: UpdatePicture called with null texture");
        }
        
        return texture;           
    }

    /// <summary>
    /// Replaces every case-sensitive occurrence of "Kid" in firstname with the translated "kidName"
    /// text, so "Kid 2" becomes that translation followed by " 2". firstname must not be null,
    /// because Replace is called on it directly. The property is read-only, so XmlSerializer skips
    /// it.
    /// </summary>
    public string FirstName 
    {
        get 
        {
           return firstname.Replace("Kid",TranslationManager.Instance.Translate("kidName"));
        }
    }
}

public class KidState 
{
    /// <summary>
    /// totalTime and lastSessionTime are counts of seconds, as DurationToString reads them.
    /// </summary>
    [XmlElement("totalTime")]
    public uint totalTime;
    
    [XmlElement("lastSessionTime")]
    public uint lastSessionTime;


    [XmlElement("tunnelModeState")]
    public GameModeState tunnelModeState;

    [XmlElement("colorModeState")]
    public GameModeState colorModeState;

    [XmlElement("shapeModeState")]
    public GameModeState shapeModeState;


    /// <summary>
    /// One count per enum value, created with 11 slots by InitMasteries when missing; a ShapeType
    /// or ShapeColor whose int value is 11 or more would be out of range.
    /// </summary>
    [XmlElement("ColorMasteryTracker")]
    public int[] colorMasteryTracker;

    [XmlElement("ShapeMasteryTracker")]
    public int[] shapeMasteryTracker;//11 hard coded


    /// <summary>
    /// Stamped at construction and by each accepted FlagUpdate other than STATE_NONE; a stored
    /// value replaces it on load.
    /// </summary>
    [XmlElement("lastUpdate")]
    public DateTime lastUpdate = DateTime.UtcNow;

    [XmlElement("lastSessionDate")]
    public DateTime lastSessionDate = DateTime.MinValue;

    [Serializable]
    public class GameModeState
    {
        public int currentLevel;
        public int progress;
    }
    
    public KidState()
    {
        
    }
    
    /// <summary>
    /// Creates only the mode states that are missing, so loaded progress is kept.
    /// UpdateGameModeState, GetProgress and ClearAllModeStateData do not call this method and need
    /// all three states present.
    /// </summary>
    public void InitGameStateModes()
    {
        if (this.tunnelModeState == null)
        {
            this.tunnelModeState = new GameModeState();
        }
        
        if (this.colorModeState == null)
        {
            this.colorModeState = new GameModeState();
        }
        
        if (this.shapeModeState == null)
        {
            this.shapeModeState = new GameModeState();
        }
    }
    
    /// <summary>
    /// Compares total play time only, and a tie counts as more advanced; otherState must not be null.
    /// </summary>
    public bool IsMoreAdvancedThan(KidState otherState)
    {
        return this.totalTime >= otherState.totalTime;
    }
    
    /// <summary>
    /// A mode other than Colors, Shapes or Tunnel changes nothing and triggers no save.
    /// </summary>
    public void UpdateGameModeState(int level, GameModes currentGameMode)
    {
        switch(currentGameMode)
        {
        case GameModes.Colors:
            SaveUpdate(level, this.colorModeState);
            break;
        case GameModes.Shapes:
            SaveUpdate(level, this.shapeModeState);
            break;
        case GameModes.Tunnel:
            SaveUpdate(level, this.tunnelModeState);
            break;
        }
    }
    
    /// <summary>
    /// currentLevel follows the level just played while progress only rises. With progress 5, level
    /// 3 gives currentLevel 3 and leaves progress at 5; level 7 then raises both to 7.
    /// </summary>
    private void SaveUpdate(int level, GameModeState gameModeState)
    {
        gameModeState.currentLevel = level;
        
        if (gameModeState.progress < level)
        {
            gameModeState.progress = level;
        }
        AccountManager.Instance.forceUserUpdate = true;
        // The flag goes on AccountManager's current kid, not on a kid reached from this state, so
        // call this only on the current kid's state. A pending STATE_CREATE or
        // STATE_UPDATE_WITH_AVATAR stays in place.
        AccountManager.Instance.CurrentKid.FlagUpdate = KidFlagUpdate.STATE_UPDATE;
        AccountManager.Instance.SaveUserData();
        RequestManager.Instance.RequestChain(null, RequestChainType.ChainAndFetch);
    }
    
    /// <summary>
    /// Missing mode states are filled in first, so a kid loaded without them reads level 0 instead
    /// of failing.
    /// </summary>
    public int GetCurrentLevel(GameModes currentGameMode)
    {
        this.InitGameStateModes();
        switch(currentGameMode)
        {
        case GameModes.Colors:
            return this.colorModeState.currentLevel;
            
        case GameModes.Shapes:
            return this.shapeModeState.currentLevel;
            
        case GameModes.Tunnel:
            return this.tunnelModeState.currentLevel;

        default:
            return 0;
        }
    }
    
    public int GetProgress(GameModes currentGameMode)
    {
        switch(currentGameMode)
        {
        case GameModes.Colors:
            return this.colorModeState.progress;
            
        case GameModes.Shapes:
            return this.shapeModeState.progress;
            
        case GameModes.Tunnel:
            return this.tunnelModeState.progress;

        default:
            return 0;
        }
    }
    
    /// <summary>
    /// Resets current and best levels in all three modes and saves them. Unlike the other writers,
    /// it neither sets FlagUpdate nor starts a request chain.
    /// </summary>
    public void ClearAllModeStateData()
    {
        this.colorModeState.currentLevel = 0;
        this.shapeModeState.currentLevel = 0;
        this.tunnelModeState.currentLevel = 0;
        
        this.colorModeState.progress = 0;
        this.shapeModeState.progress = 0;
        this.tunnelModeState.progress = 0;
        
        AccountManager.Instance.SaveUserData();     
    }   
    
    /// <summary>
    /// Mastery arrays are created here, before every read and increment, so a record loaded without
    /// them reads 0.
    /// </summary>
    private void InitMasteries()
    {
        if (colorMasteryTracker == null)
        {
            colorMasteryTracker = new int[11];
        }
        
        if (shapeMasteryTracker == null)
        {
            shapeMasteryTracker = new int[11];
        }

    }
    
    /// <summary>
    /// Adds one success for the shape, then runs the same flag, save and request-chain path as a
    /// level change.
    /// </summary>
    public void IncrementShapeMastery(ShapeType shape)
    {
        InitMasteries();
        shapeMasteryTracker[(int)shape]++;
        AccountManager.Instance.forceUserUpdate = true;
        AccountManager.Instance.CurrentKid.FlagUpdate = KidFlagUpdate.STATE_UPDATE;
        AccountManager.Instance.SaveUserData();
        RequestManager.Instance.RequestChain(null, RequestChainType.ChainAndFetch);
    }
    
    public void IncrementColorMastery(ShapeColor color)
     {
        InitMasteries();
        colorMasteryTracker[(int)color]++;
        AccountManager.Instance.forceUserUpdate = true;
        AccountManager.Instance.CurrentKid.FlagUpdate = KidFlagUpdate.STATE_UPDATE;
        AccountManager.Instance.SaveUserData();
        RequestManager.Instance.RequestChain(null, RequestChainType.ChainAndFetch);
     }
     
     public int GetShapeMastery(ShapeType shape)
     {
        InitMasteries();
        return shapeMasteryTracker[(int)shape];
     }
     
    public int GetColorMastery(ShapeColor color)
    {
        InitMasteries();
        return colorMasteryTracker[(int)color];
    }
}
