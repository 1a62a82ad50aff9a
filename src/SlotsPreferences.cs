/*
 * Keeps one player's slot-game progress in encrypted files and exposes each value as a property
 * whose setter rewrites the whole record. Construction reads the current user key from info.dat,
 * names the save file by hashing that key and loads it, falling back to defaults when the file is
 * missing or unreadable. Credits, last time and bonus level are also mirrored into a shared record
 * in saves.dat on external storage, which overrides the local values on each reload when it can be
 * read. All files use the SlotsSecurity cipher transforms with a BinaryFormatter, while two
 * first-run flags live in PlayerPrefs as encrypted strings.
 */
using System;
using UnityEngine;
using System.IO;
using System.Security.Cryptography;


using System.Text;

public class SlotsPreferences
{
	//Instance
	private static SlotsPreferences instance = null;

  /// <summary>
  /// Supplies the external storage check and path used for the shared saves.dat, and receives
  /// callShowApp calls.
  /// </summary>
  private SDCard sdCard;

    /// <summary>
    /// Built on the first read, so that first access does all the file loading the constructor
    /// performs.
    /// </summary>
    public static SlotsPreferences Instance
    {
      get
      {
        if (instance == null)
        {
           instance = new SlotsPreferences();
        }
        return instance;
      }
    }

    private SlotsPreferences()
    {
        sdCard = new SDCard();
        sec = new SlotsSecurity();
        fileKeyPath = Application.persistentDataPath + "/info.dat";
        // fileKey stays null when readFileKey catches a SerializationException, which also sends
        // construction down the guest path.
        if (File.Exists(fileKeyPath))
            readFileKey(fileKeyPath);
        if (fileKey == null)
        {
            // Without a readable info.dat, starts on the guest key, storing its hash in info.dat and
            // loading that user's save.
            switchUser(GUEST_KEY);
        }
        else
        {
            reloadData();
        }
    }

	//Vars
	[Serializable]
	private class UserInfo
	{
		/// <summary>
		/// BinaryFormatter matches stored values to these fields by name, so renaming or retyping
		/// one affects reading saves written before the change.
		/// </summary>
		public float credits;
		public float tapjoyCredits;
		public int sound;
		public string user;
		public string email;
		public string type;
		public string secret;
		public int spinCount;
		public int nextMinigame;
		/// <summary>
		/// int[] is among the types SaveDataBinder admits, which lets this field be read back; it
		/// is null until set through MiniGameOrder.
		/// </summary>
		public int[] minigameOrder;
		public int minigameOrderPos;

        public long lastTime;
        public bool hasRated;
        public bool hasSharedOnFacebook;
        public bool hasFollowedOnFacebook;
        public bool hasSharedOnTwitter;
        public bool hasFollowedOnTwitter;

        public bool hasLogInSharedOnFacebook;
        public bool hasLogInSharedOnTwitter;
        public short creditsTimeIndex;
        public bool hasLogInGplus;

		public UserInfo() { }
		/// <summary>
		/// Copies field by field. minigameOrder keeps the same array reference, and hasLogInGplus
		/// is set to false instead of copied.
		/// </summary>
		public UserInfo(UserInfo info)
		{
			this.credits = info.credits;
			this.tapjoyCredits = info.tapjoyCredits;
			this.sound = info.sound;
			this.user = info.user;
			this.email = info.email;
			this.type = info.type;
			this.secret = info.secret;
			this.spinCount = info.spinCount;
			this.nextMinigame = info.nextMinigame;
			this.minigameOrder = info.minigameOrder;
			this.minigameOrderPos = info.minigameOrderPos;
            this.lastTime = info.lastTime;
            this.hasRated = info.hasRated;
            this.hasSharedOnFacebook = info.hasSharedOnFacebook;
            this.hasFollowedOnFacebook = info.hasFollowedOnFacebook;
            this.hasSharedOnTwitter = info.hasSharedOnTwitter;
            this.hasFollowedOnTwitter = info.hasFollowedOnTwitter;
            this.hasLogInSharedOnFacebook = info.hasLogInSharedOnFacebook;
            this.hasLogInSharedOnTwitter = info.hasLogInSharedOnTwitter;
            this.creditsTimeIndex = info.creditsTimeIndex;
            this.hasLogInGplus = false;
		}
	}

    /// <summary>
    /// Smaller record for saves.dat, holding only the values whose setters mirror into it: Credits,
    /// LastTime and FreeCoinsIndex, which is stored here as bonusLevel.
    /// </summary>
    [Serializable]
    private class SharedUserInfo
    {
        public float credits;
        public long lastTime;
        public short bonusLevel;

        public SharedUserInfo() { }
        public SharedUserInfo(SlotsPreferences.SharedUserInfo info)
        {
            this.credits = info.credits;
            this.lastTime = info.lastTime;
            this.bonusLevel = info.bonusLevel;
        }
    }

    // Restricts deserialization of save files to the expected types
    private sealed class SaveDataBinder : System.Runtime.Serialization.SerializationBinder
    {
        /// <summary>
        /// Admits only the four listed types. An unknown name makes GetType return null, which also
        /// fails the check, so every read path gets a SerializationException, a type each of them
        /// catches.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = System.Type.GetType(typeName + ", " + assemblyName);
            if (type != typeof(UserInfo) && type != typeof(SharedUserInfo) && type != typeof(string) && type != typeof(int[]))
                throw new System.Runtime.Serialization.SerializationException("Unexpected type in save data: " + typeName);
            return type;
        }
    }

	private UserInfo userData;
    private SharedUserInfo userSharedData;

	//time to wait between free credits
    private const long rechargePeriod = 3600000;
	public int[] miniGameTiers = { 10, 30, 30};
	public const int MINIGAME_TIER1 = 0;
	public const int MINIGAME_TIER2 = 1;
	public const int MINIGAME_TIER3 = 2;
	public const int FREE_COINS_TIERS = 4;

	public const int MAX_SPINS = 100000000;

	//free credits amount
	private int rechargeAmount = 100;

	//credits assigned to every new player
	private float initialCredits = 1000;

	private SlotsSecurity sec;

	private string currentInfoFile;
	private string filePath;

	private string fileKey;
    public const string GUEST_KEY = "Guest";

	private string fileKeyPath;

    private string externalPath;

	/// <summary>
	/// These are the PlayerPrefs keys for the two flags. Changing either leaves stored flags
	/// unreachable, so the getters fall back to their defaults.
	/// </summary>
	private string FIRST_TIME_TAG = "asdafssadfasdfsdeiwrjqwpri1232";
	private string FIRST_TIME_CREDITS_TAG = "123mlsdfoasdfos~~~~dfkasdf";

	//Properties
	public int RechargeAmount
	{
      get { return rechargeAmount; }
      set { rechargeAmount = value; }
	}

  public long RechargePeriod
  {
	  get { return rechargePeriod; }
  }

  public float InitialCredits
  {
	  get { return initialCredits; }
	  set { initialCredits = value; }
  }

	/// <summary>
	/// Writes to both records, but saveData only rewrites the local file; saves.dat changes only
	/// when saveExternalData is called.
	/// </summary>
	public float Credits
	{
        get { return userData.credits; }
        set 
        { 
            userData.credits = value;
            if (userSharedData != null)
                userSharedData.credits = value;
            saveData(); 
        }
	}

	/// <summary>
	/// Like every setter here, this saves the whole UserInfo at once, so assigning several
	/// properties in a row writes the file once per assignment.
	/// </summary>
	public float TapJoyCredits
	{
		get { return userData.tapjoyCredits; }
		set 
        { 
            userData.tapjoyCredits = value;
            saveData(); 
        }
	}

	public int Sound
	{
		get { return userData.sound; }
		set 
        { 
            userData.sound = value;
            saveData(); 
        }
	}

	public string User
	{
		get { return userData.user; }
		set 
        { 
            userData.user = value;
            saveData(); 
        }
	}

	public string Type
	{
		get { return userData.type; }
		set 
        { 
            userData.type = value;
            saveData(); 
        }
	}

    /// <summary>
    /// The same value is kept as bonusLevel in the shared record.
    /// </summary>
    public short FreeCoinsIndex
    {
        get { return userData.creditsTimeIndex; }
        set 
        {
            userData.creditsTimeIndex = value;
            if (userSharedData != null)
                userSharedData.bonusLevel = value;
            saveData();
        }
    }

	public string Email
	{
        get { return userData.email; }
        set 
        { 
            userData.email = value;
            saveData(); 
        }
	}

	public string Secret
	{
		get { return userData.secret; }
		set 
        {
			userData.secret = value;
			saveData();
		}
	}

    /// <summary>
    /// initializeData fills this in milliseconds since DateTime's year-one origin.
    /// </summary>
    public long LastTime
    {
        get { return userData.lastTime; }
        set 
        { 
            userData.lastTime = value;
            if (userSharedData != null)
                userSharedData.lastTime = value;
            saveData(); 
        }
    }

	public int SpinCount
	{
		get { return userData.spinCount; }
		set 
        { 
           userData.spinCount = value;
           saveData();  
        }
	}

	public int NextMiniGame
	{
		get { return userData.nextMinigame; }
		set 
        { 
           userData.nextMinigame = value;
           saveData();  
        }
	}

	public int NextMiniGamePosition
	{
		get { return userData.minigameOrderPos; }
		set 
        { 
           userData.minigameOrderPos = value;
           saveData();  
        }
	}

	public int[] MiniGameOrder
	{
		get { return userData.minigameOrder; }
		set 
        { 
           userData.minigameOrder = value;
           saveData();  
        }
	}

    public bool RateApp
    {
        get { return userData.hasRated; }
        set 
        {
            userData.hasRated = value;
            saveData();
        }
    }

    public bool FacebookShare
    {
        get { return userData.hasSharedOnFacebook; }
        set 
        {
            userData.hasSharedOnFacebook = value;
            saveData();
        }
    }

    public bool FacebookFollow
    {
        get { return userData.hasFollowedOnFacebook; }
        set 
        {
            userData.hasFollowedOnFacebook = value;
            saveData();
        }
    }

    public bool TwitterShare
    {
        get { return userData.hasSharedOnTwitter; }
        set 
        {
            userData.hasSharedOnTwitter = value;
            saveData();
        }
    }

    public bool TwitterFollow
    {
        get { return userData.hasFollowedOnTwitter; }
        set 
        {
            userData.hasFollowedOnTwitter = value;
            saveData();
        }
    }

	public bool TwitterLogInShare
	{
		get { return userData.hasLogInSharedOnTwitter; }
		set 
		{
			userData.hasLogInSharedOnTwitter = value;
			saveData();
		}
	}

	public bool HasLogInGplus
	{
		get { return userData.hasLogInGplus; }
		set 
		{
			userData.hasLogInGplus = value;
			saveData();
		}
	}

	public bool FacebookLogInShare
	{
		get { return userData.hasLogInSharedOnFacebook; }
		set 
		{
			userData.hasLogInSharedOnFacebook = value;
			saveData();
		}
	}

	/// <summary>
	/// A missing key defaults to enc("1"), so this reads true until it is set false. The stored
	/// value is an encrypted "1" or "0", compared after decrypting.
	/// </summary>
	public bool PlayerPrefsFirstTime
	{
		get 
		{ 
			return "1".Equals(dec(PlayerPrefs.GetString(FIRST_TIME_TAG, enc("1")))); 
		}

		set
		{
			// Save writes PlayerPrefs to disk at once instead of waiting for the application to
			// quit.
			PlayerPrefs.SetString(FIRST_TIME_TAG, value == false ? enc("0") : enc("1"));
			PlayerPrefs.Save();
		}
	}

	public bool PlayerPrefsFirstTimeCredits
	{
		get 
		{ 
			return "1".Equals(dec(PlayerPrefs.GetString(FIRST_TIME_CREDITS_TAG, enc("1")))); 
		}
		
		set
		{
			PlayerPrefs.SetString(FIRST_TIME_CREDITS_TAG, value == false ? enc("0") : enc("1"));
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// FileMode.Create replaces any earlier save completely, and the record passes through the
	/// encrypting transform before it reaches disk.
	/// </summary>
	private void writeData(string path)
	{
		using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
		{
		CryptoStream cs = new CryptoStream(fs, sec.getPrefsCryptoTransformEnc(), CryptoStreamMode.Write);

		System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		bf.Serialize(cs, userData);
		// FlushFinalBlock writes the last padded cipher block; without it the file ends short and
		// can't be read back.
		cs.FlushFinalBlock();
		}
	}

	/// <summary>
	/// Leaves userData untouched when one of the three caught exceptions occurs or the object isn't
	/// a UserInfo, so the caller's null check decides whether defaults get created.
	/// </summary>
	private void readData(string path)
	{
		using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
		{
		try
		{
		CryptoStream cs = new CryptoStream(fs, sec.getPrefsCryptoTransformDec(), CryptoStreamMode.Read);
		System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		bf.Binder = new SaveDataBinder();
		var userObj = bf.Deserialize(cs);

		if (userObj.GetType() == typeof(UserInfo))
			userData = (UserInfo)userObj;
		}
		catch (System.TypeLoadException) {
		} catch (System.Runtime.Serialization.SerializationException) {
		} catch (System.ArgumentException) {
		}
		}
	}

    /// <summary>
    /// Returns true whenever deserialization completes, even if the object wasn't a SharedUserInfo;
    /// userSharedData is assigned only in the matching case.
    /// </summary>
    private bool readSharedData(string path)
    {
        using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
        {
            try
            {
                CryptoStream cs = new CryptoStream(fs, sec.getPrefsCryptoTransformDec(), CryptoStreamMode.Read);

                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                bf.Binder = new SaveDataBinder();
                var userObj = bf.Deserialize(cs);

                if (userObj.GetType() == typeof(SharedUserInfo))
                    userSharedData = (SharedUserInfo)userObj;

                return true;
            }
            catch (System.TypeLoadException)
            {
                return false;
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
                return false;
            }
            catch (System.ArgumentException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Does nothing until userSharedData exists, which happens through initializeSharedData or a
    /// successful read.
    /// </summary>
    private void writeSharedData(string path)
    {
        if (userSharedData != null)
        {
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                CryptoStream cs = new CryptoStream(fs, sec.getPrefsCryptoTransformEnc(), CryptoStreamMode.Write);

                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                bf.Serialize(cs, userSharedData);
                cs.FlushFinalBlock();
            }
        }
    }

	private void saveData()
	{
		writeData(filePath);
	}

	/// <summary>
	/// Defaults for a new user: credits start at initialCredits (1000 unless changed through
	/// InitialCredits), and sound starts at 1.
	/// </summary>
	private void initializeData()
	{
		userData = new UserInfo();
		userData.credits = initialCredits;
		userData.tapjoyCredits = 0.0f;
		userData.sound = 1;
		userData.type = string.Empty;
		userData.spinCount = 0;
		userData.nextMinigame = 0;
		userData.minigameOrder = null;
		userData.minigameOrderPos = 0;
        // Ticks count 100-nanosecond units, so dividing by TicksPerMillisecond (10000) gives
        // milliseconds; for example, 20000 ticks become 2.
        userData.lastTime = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
		userData.user = string.Empty;
		userData.email = string.Empty;
        userData.hasRated = false;
        userData.hasSharedOnFacebook = false;
        userData.hasFollowedOnFacebook = false;
        userData.hasSharedOnTwitter = false;
        userData.hasFollowedOnTwitter = false;
        userData.hasLogInSharedOnFacebook = false;
        userData.hasLogInSharedOnTwitter = false;
        userData.creditsTimeIndex = 0;
	}

    /// <summary>
    /// Seeds the shared record from the current UserInfo, so userData must already be loaded.
    /// </summary>
    private void initializeSharedData()
    {
        userSharedData = new SharedUserInfo();
        userSharedData.credits = userData.credits;
        userSharedData.lastTime = userData.lastTime;
        userSharedData.bonusLevel = userData.creditsTimeIndex;
    }

	/// <summary>
	/// Only SerializationException is caught here; in that case fileKey keeps its previous value.
	/// </summary>
	private void readFileKey(string path)
	{
		using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
		{
		try
		{
		CryptoStream cs = new CryptoStream(fs, sec.getPrefsCryptoTransformDec(), CryptoStreamMode.Read);
		System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		bf.Binder = new SaveDataBinder();
		fileKey = (string) bf.Deserialize(cs);
		}
		catch (System.Runtime.Serialization.SerializationException) {
		}
		}
	}
	
	private void writeFileKey(string path)
	{
		using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
		{
		CryptoStream cs = new CryptoStream(fs, sec.getPrefsCryptoTransformEnc(), CryptoStreamMode.Write);
		
		System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		bf.Serialize(cs, fileKey);
		cs.FlushFinalBlock();
		}
	}
	
	/// <summary>
	/// A fileKey written by switchUser is already hash256 of the user key, so the file name is that
	/// key hashed twice.
	/// </summary>
	private string getSaveFile()
	{
		return SlotsSecurity.hash256(fileKey);
	}

	/// <summary>
	/// The order matters. The key selects filePath, and the local save is loaded or created there.
	/// Only after that can the shared data override credits, because those setters call saveData on
	/// filePath.
	/// </summary>
	private void reloadData()
	{
		if (File.Exists(fileKeyPath))
		{
			readFileKey(fileKeyPath);
		}
		
		filePath = Application.persistentDataPath + "/" + getSaveFile();       

        Debug.Log("++++++++" + filePath);

		if (File.Exists(filePath))
		{
			readData(filePath);
		}
		
		// Null here means no readable UserInfo, so defaults are created and written at once, and
		// the file exists for the next start.
		if (userData == null)
		{
			initializeData();
			saveData();
		}

        tryReadExternalData();
	}

	/// <summary>
	/// Stores hash256 of the given key in info.dat, so the same key always leads back to the same
	/// save file.
	/// </summary>
	public void switchUser(string key)
	{
		fileKey = SlotsSecurity.hash256(key);
		writeFileKey(fileKeyPath);
		// The new user starts from their own save, or from defaults when it is missing or unreadable.
		userData = null;
		reloadData();
	}

	/// <summary>
	/// An empty string is returned unchanged without calling the cipher, and dec does the same.
	/// </summary>
	private string enc(string data)
	{
		if (data != string.Empty)
		{
			return sec.EncryptPrefs(data);
		}
		else
			return string.Empty;
	}
	
	private string dec(string data)
	{
		if (!data.Equals(string.Empty))
		{
			return sec.DecryptPrefs(data);
		}
		else
			return string.Empty;
	}		

    public void callShowApp(string packageId)
    {
        sdCard.callShowApp(packageId);
    }

    /// <summary>
    /// Writes the shared record to ExampleSlots/saves.dat under the SDCard path, creating the
    /// folder first. Returns false without writing when external storage is unavailable, and true
    /// even if writeSharedData skipped writing because no shared record existed.
    /// </summary>
    public bool saveExternalData()
    {
        if (sdCard.isExternalStorageAvailable())
        {
            string fileName = "saves.dat";
            string path = sdCard.getExternalPath();
            string subdir = "ExampleSlots";

            string fullPath = path + "/" + subdir;

            Debug.Log("::::::::::::::::" + fullPath);

            string fileFullPath = fullPath + "/" + fileName;

            if (!Directory.Exists(fullPath))
            {
                Directory.CreateDirectory(fullPath);
            }

            writeSharedData(fileFullPath);

            return true;
        }

        return false;

    }

    /// <summary>
    /// Returns true only when an existing saves.dat was read. A missing file is created from the
    /// current local values and false is returned, as it also is when storage is unavailable or
    /// reading fails.
    /// </summary>
    public bool tryReadExternalData()
    {
        if (sdCard.isExternalStorageAvailable())
        {
            string fileName = "saves.dat";
            string path = sdCard.getExternalPath();
            string subdir = "ExampleSlots";

            string fullPath = path + "/" + subdir;

            string fileFullPath = fullPath + "/" + fileName;

            if (File.Exists(fileFullPath))
            {
                if (readSharedData(fileFullPath))
                {
                    // Applying these through the setters copies each value into userData, writes
                    // it back to userSharedData and saves the local file, once for each of the
                    // three assignments.
                    Credits = userSharedData.credits;
                    LastTime = userSharedData.lastTime;
                    FreeCoinsIndex = userSharedData.bonusLevel;

                    return true;
                }
            }
            else
            {
                initializeSharedData();
                saveExternalData();
            }
        }

        return false;
    }
}
