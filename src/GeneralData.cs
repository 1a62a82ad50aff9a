/*
 * Holds game-wide settings as constants: store and social link strings, service and ad
 * identifiers, sound paths and a count. It also holds the reel tables and the symbol list. Awake
 * fills these only when ResultChecker.GAME_TYPE is 2. Because reelChance is static, every
 * GeneralData instance shares the same five rows, and whichever Awake runs last sets them.
 */
using UnityEngine;

public class GeneralData : MonoBehaviour {
	
	
	public Sprite[] reelSprites;
	
	/// <summary>
	/// This holds five row slots, each null until Awake assigns it. Being static, it is not
	/// serialized by Unity and keeps its values across scene loads.
	/// </summary>
	public static int[][] reelChance =  new int[5][];	
	
	public const string packageName = "com.example.halloween";
	public const string playLink = "market://details?id=com.example.halloween";
	public const string twitterFollowLink = "https://twitter.com/home?status=Great%20Compass%20https://play.google.com/store/apps/details?id=com.example.compasspro";
	public const string facebookFollowLink = "https://www.facebook.com/sharer/sharer.php?u=https://play.google.com/store/apps/details?id=com.example.compasspro";
	
	
    public const string tapjoyAppId = "YOUR_TAPJOY_APP_ID";
    public const string tapjoySecret = "YOUR_TAPJOY_SECRET";
	
	public const string googleBannerId = "YOUR_ADMOB_BANNER_ID";
	public const string googleInterstitialId = "YOUR_ADMOB_INTERSTITIAL_ID";
	
	
	//Social
	public const string socialTitle = "Wild Slots - Android App on Google Play";
	public const string socialText = "Wild Slots is FREE, addictive and by far the most advanced and realistic slot machine for your Android device.";
	public const string socialImageLink = "http://www.slots.example/share/777.png";
	public const string socialAppLink = "https://play.google.com/store/apps/details?id=com.example.seven";
	
	
	//Facebook
	public const string fbAppId = "YOUR_FACEBOOK_APP_ID";
	
    //Game sounds
    public const string SOUND_BUTTON = "sounds/button";
    public const string SOUND_WINTOCREDIT= "sounds/moving_win_to_credit";
    public const string SOUND_REEL_STOP = "sounds/reel_stop";
    public const string SOUND_SPIN = "sounds/spin";
    public const string SOUND_WIN = "sounds/symbols/sprites_8";
    public const string SOUND_LOSE = "sounds/lose";	
	public const string SOUND_SYMBOLS = "sounds/symbols";
	
	/// <summary>
	/// This equals the length of each reelChance row that Awake builds, which is 32.
	/// </summary>
	public const int COUNT_CHANGES = 32;
	
	public int[] gameSymbols;
	
	
	
	
	
	
	// Use this for initialization
	void Awake () {
		
		
		// For any other GAME_TYPE, Awake assigns nothing. The reelChance rows stay null and
		// gameSymbols keeps whatever was set in the inspector.
		if(ResultChecker.GAME_TYPE == 2){
			
			
			// Each row has 32 entries, and every value lies in the 0–10 range that gameSymbols
			// lists.
			reelChance[0] = new int[]{7, 8, 2, 6, 4, 3, 5, 8, 6, 9, 10, 4, 3, 8, 0, 10, 9, 5, 3, 1, 4, 8, 2, 5, 3, 7, 9, 4, 6, 10, 0, 9}; 
		
			reelChance[1] = new int[]{8, 10, 0, 6, 5, 8, 2, 9, 4, 0, 6, 8, 2, 1, 9, 3, 5, 4, 6, 10, 7, 8, 9, 5, 4, 3, 10, 8, 0, 2, 5, 4}; 
			
			
			reelChance[2] = new int[]{2, 9, 3, 7, 5, 8, 9, 2, 6, 4, 0, 10, 9, 8, 5, 6, 3, 4, 8, 10, 2, 6, 4, 5, 3, 1, 10, 4, 9, 5, 8, 0}; 
		
			
			reelChance[3] = new int[]{2, 5, 1, 7, 9, 4, 5, 6, 0, 3, 4, 8, 6, 5, 9, 2, 8, 4, 10, 6, 5, 3, 9, 10, 4, 8, 3, 2, 6, 0, 8, 4}; 
			
			reelChance[4] = new int[]{4, 7, 0, 2, 5, 6, 9, 4, 10, 5, 6, 2, 9, 0, 8, 3, 6, 2, 1, 9, 10, 8, 3, 2, 4, 9, 0, 8, 6, 3, 5, 10}; 
	
			gameSymbols = new int[]{0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10};
			
		}
		
		
	
		
			
	}
}
