/*
 * Keeps the game's client-side state in one lazily created singleton: saved preferences, the plane
 * shop table, asset bundle downloads and the SmartFox server connection. The constructor loads
 * settings and credentials from PlayerPrefs and starts the two asset bundle downloads. connectMe
 * creates or reuses the SmartFox client, re-wires the event handlers and connects; OnConnection
 * then sends the login, and OnLogin starts UDP. Extension responses fill static fields such as
 * serverTime, gameBegins and the shop arrays, which other code reads. Room joins and room variable
 * updates are turned into hangar state through DecideHangar.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Collections;
using UnityEngine;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Logging;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Entities;

public class SmartFoxManager {		
	public static GameTypeEnum gameType = GameTypeEnum.BombHangar;
	/// <summary>
	/// Backing field for maxMission; use the property so changes are written to PlayerPrefs.
	/// </summary>
	private static int mmission=0;
	public static string website="http://tiny.cc/";
	public static string purchasesiteandroid="http://market.android.com/details?id=com.example.dogfightpre";
	public static bool askDisclaimer=true;	
 	public static bool displayKeyboard = false;	
 	public bool displayProjector = true;	
 	public bool displayClouds = true;
 	public bool displayTrees = true;
 	public bool displayTerrainDetail = true;
 	public bool vibrate = false;
 	public bool listenMusic = true;
 	public bool listenEngine = true;
 	public bool listenFX = true;
	public static WeatherType weather = WeatherType.Sun;
	public static TerrainType terrain= TerrainType.Sun;
	public static float hitNumber=3f;
	public bool askForSettings=false;
	public static  bool autoBot=false;
	public static bool isDogfightpre=true;
	/// <summary>
	/// Static initializers run in text order, so isDogfightpre is already set here and trialMode
	/// starts as its negation (false while isDogfightpre is true).
	/// </summary>
	public static bool trialMode=!isDogfightpre;
	
	public bool joystick = false;
	public bool simpleCockpit = false;
	public bool switchYCoordinate=false;

	/// <summary>
	/// planes, prices, bought and minrank are parallel arrays rebuilt together from each "planes",
	/// "buy" or "buyCharacteristic" response, so index i in each refers to the same entry of
	/// characteristics.
	/// </summary>
	public static int[] planes;
	public static int[] prices;
	public static int[] bought;
	public static int[] minrank;
	public static ISFSArray characteristics;
	public static int savings=0;
	
	/// <summary>
	/// Game start markers set by the server; LogMeIn resets them to 0 and -1 before each new
	/// session.
	/// </summary>
	public static int gameBegins=0;
	public static int zepBegins=-1;
	public static int carrierBegins=-1;
	public static bool allVsAll=false;
	public static bool bombCarriers=false;
	public static bool hangarsEnabled=true;
 	private static SmartFoxManager instance = null;
	public static int airplaneIndex=0;
	private static int rank=1;
	public static bool registering=false;
	
	private static SmartFox smartFox;	
	public static Room room;
	public static long serverTime;	
	/// <summary>
	/// Half the screen size, computed once in the constructor.
	/// </summary>
	private static float xOffset = 0;
	private static float yOffset = 0;
	public static bool debug=false;		
	public static bool networkDebug=false;
	public static bool forgotPassword=false;
	
	public string Version;	
	public string Identifier;
	private string ip;
	public string gamePlayer = string.Empty;
	public string password = string.Empty;
	public bool savePassword = true;
	public string email = string.Empty;
 	private static UnityEngine.WWW mywwwscenes = null;
 	private static UnityEngine.WWW mywww = null;
	public static bool sandBox=false;

	public static AssetBundle assets = null;
	public static AssetBundle assetsScenes = null;
	public static string assetLink="http://assets.game-host.example/dogfightfullandroid446.unity3d";
	public static string assetLinkScenes="http://assets.game-host.example/dogfightfullandroidscenes446.unity3d";
	public static float gyshan=1f;	
	public static bool tanksEnabled=false;
	private static int assetv=547;
	public static float RealSensitivity=1f;
	
	/// <summary>
	/// Takes assetv's value here because assetv is initialized earlier in the text; afterwards only
	/// the assetVersion setter changes it, always to assetVersion plus one.
	/// </summary>
	public static int assetVersionScenes=assetVersion;
	
	private static string ver = "1.4";	
	public static int Port=443;
	public static string Extension="dogfightEx";				
	public static string zone="Dogfight";
		
	public static string versionString="4.4.5";
	public static string versionNumber=versionString;
	public static string nameGame="Dogfight";
	private static string androidPublicKey = "YOUR_ANDROID_PUBLIC_KEY";	
    private static string OFname = "Dogfight";
    private static string OFkey = "YOUR_OPENFEINT_KEY";
    private static string OFsecret = "YOUR_OPENFEINT_SECRET";
    private static string OFid = "YOUR_OPENFEINT_ID";	
	   

    private static bool privbillingSupported=true;
    public static bool upgradePurchasesCalled=false;
    public static bool purchase25kCalled=false;
    public static bool initializingOF=false;
    
  	/// <summary>
  	/// Virtual GUI resolution that BeginGUI scales to fit the real screen.
  	/// </summary>
  	private static float WIDTH  = 480;
  	private static float HEIGHT = 320;
  	
  	/// <summary>
  	/// Holds the GUI matrices saved by BeginGUI so EndGUI can restore them in reverse order.
  	/// </summary>
  	private static Stack stack = new Stack();
    
    private SmartFoxManager()
    {            	
    	// Maps the stored 0..1 sensitivity onto 0.3..1.0, e.g. 0.5 gives 0.5*0.7+0.3 = 0.65; the
    	// ControlSensitivity setter uses the same formula.
    	RealSensitivity=ControlSensitivity*0.7f+0.3f;    	
    	Debug.Log("DeviceInfo:"+SystemInfo.processorType);    	
    	Debug.Log("sensitivity:"+ControlSensitivity+" real:"+RealSensitivity);
    	// The result is ignored here; the call is made for its effect of setting trialMode and the
    	// registration keys.
    	RequirePurchaseRequest();
    	IsUserLoggedInOF();    	
    	// Reading the property runs its lazy getter, which starts the download on first access.
    	if (wwwMainAssetBundle==null)
    	{
		    Log ("creating instance");
    		wwwMainAssetBundle = WWW.LoadFromCacheOrDownload(assetLink, assetVersion);
		}
		if (wwwMainAssetBundleScenes==null)
		{
		    Log ("creating instance");		
    		wwwMainAssetBundleScenes = WWW.LoadFromCacheOrDownload(assetLinkScenes, assetVersionScenes);
		}
		
		Identifier=""+iPhoneSettings.uniqueIdentifier;
		if (Identifier=="A00000229CD318"){
		gyshan=0.7f;			
		}
		// get version and remote server
		Version = ver;		
		// Reading ConnectionIP here resolves and caches the server address in the ip field before
		// any connect.
		string ipA = ConnectionIP;

		maxMission=PlayerPrefs.GetInt("MaxMission");		
		// In autoBot mode fixed bot credentials are used instead of the saved ones.
		email  = autoBot?"bot@mail.example":PlayerPrefs.GetString("email");
		savePassword=GetBool("savePassword", true);		
		// The password is only restored when the user chose to save it; otherwise it starts empty.
		password =  autoBot?"BOT_PASSWORD":(savePassword?PlayerPrefs.GetString("password"):"");
		gamePlayer= PlayerPrefs.GetString("gamePlayer");
		
		xOffset = Screen.width/2f;
		yOffset = Screen.height/2f;
		
		displayProjector=GetBool("displayProjector", false);
		displayClouds=GetBool("displayClouds", true);
		displayTerrainDetail=GetBool("displayTerrainDetail", true);
		switchYCoordinate=GetBool("yCoordinate", false);
		joystick=GetBool("joystick", false);
		simpleCockpit=GetBool("simpleCockpit", false);
		
		if (PlayerPrefs.HasKey("rankId"))
		{
			rankId=PlayerPrefs.GetInt("rankId");			
		}
		// A missing "version" key marks a first run: the display options are forced on,
		// askForSettings asks the menu to show settings, and SaveQuality writes the "version" key
		// so this runs only once.
		if (!PlayerPrefs.HasKey("version")){
					displayProjector=true;					
					displayClouds=true;					
					displayTerrainDetail=true;					
					askForSettings=true;		
					SaveQuality();			
		}		
		listenMusic=GetBool("listenMusic", true);
		listenEngine=GetBool("listenEngine", true);
		listenFX=GetBool("listenFX", true);
		
		vibrate=GetBool("vibrate", false);
		
    }    
    /// <summary>
    /// Writes to PlayerPrefs and saves only when the value changes, so repeated assignments of the
    /// same mission cost nothing.
    /// </summary>
    public static int maxMission
    {
    	get{
    		return mmission;
    	}
    	set{
    		if (mmission!=value){
    			mmission=value;
    			PlayerPrefs.SetInt("MaxMission", mmission);
    			PlayerPrefs.Save();
    		}
    	}
    }
    /// <summary>
    /// The button, if given, is shown only in trial mode.
    /// </summary>
    public static void setTrialMode(bool trial, GameObject button)
    {   
    	trialMode=trial;    	
    	if (button != null){
    		button.SetActiveRecursively(trial);
    	}
    }
  	public static int getAirplaneTeam()
  	{
  		return getAirplaneTeam(airplaneIndex);
  	}
  	/// <summary>
  	/// Plane types 0, 3, 4, 7 and 8 are team 0; every other type, including unknown ones, is team
  	/// 1.
  	/// </summary>
  	public static int getAirplaneTeam(int type)
  	{
  		if (type == 0 || type == 3 || type == 4 || type == 7 || type == 8) return 0;
  		return 1;
  	}
    
    /// <summary>
    /// Looks the plane up in characteristics by its id, so the shop table must have been received
    /// and must contain the id; speed levels 1, 2 and 3 map to 90, 100 and 110, any other level to
    /// 115.
    /// </summary>
    public static int getMaxSpeed(int idaviones){
		int max=0;
		int s=characteristics.GetSFSObject(findIndex(idaviones)).GetInt("speed");
		switch (s){
			case 1:				
				max=90;
				break;
			case 2:				
				max=100;
				break;
			case 3:				
				max=110;
				break;
			default:				
				max=115;
				break;
		}			
		return max;
	}
	/// <summary>
	/// Same lookup as getMaxSpeed; level 1 gives 0.8, level 2 gives 0.9, and level 3 or anything
	/// else gives 1.0.
	/// </summary>
	public static float getMaxMan(int idaviones){
		float max=0f;
		int s=characteristics.GetSFSObject(findIndex(idaviones)).GetInt("man");
		switch (s){
			case 1:				
				max=0.8f;
				break;
			case 2:				
				max=0.9f;
				break;
			case 3:				
				max=1.0f;
				break;
			default:				
				max=1.0f;
				break;
		}			
		return max;
	}
	/// <summary>
	/// Same lookup; levels 1 to 3 give 200, 275 and 375, any other level 450.
	/// </summary>
	public static int getMaxArm(int idaviones){
		int max=0;
		int s=characteristics.GetSFSObject(findIndex(idaviones)).GetInt("arm");
		switch (s){
			case 1:				
				max=200;
				break;
			case 2:				
				max=275;
				break;
			case 3:				
				max=375;
				break;
			default:				
				max=450;
				break;
		}			
		return max;
	}
	/// <summary>
	/// Linear search of planes for the id; returns the first matching index, or -1 when the id is
	/// absent or planes is empty.
	/// </summary>
	public static int findIndex(int idaviones){
		for (int i=0;i<planes.Length;i++){
			if (planes[i]==idaviones){
				return i;
			}
		}
		return -1;
	}
	
    
    /// <summary>
    /// Only writes on change and does not call PlayerPrefs.Save itself, so the value reaches disk
    /// with the next save made elsewhere.
    /// </summary>
    public static int rankId
    {
    	get{
    		return rank;
    	}
    	set{
    		if (rank!=value)
    		{
    			rank=value;
    			PlayerPrefs.SetInt("rankId", rank);
    		}
    	}
    }
    
    /// <summary>
    /// Stored only in PlayerPrefs; negative values are clamped to 0 (e.g. -5 is stored as 0), and
    /// when connected the new total is also sent to the server as a "buyPoints" extension request.
    /// </summary>
    public static int boughtPoints
    {
    	get {
    		return PlayerPrefs.GetInt("boughtPoints", 0);
    	}
    	
    	set {
    		int newval=Mathf.Max(0, value);
    		PlayerPrefs.SetInt("boughtPoints", newval);
    		if (IsConnected()){
    			SFSObject soParams = new SFSObject();
            	soParams.PutInt("points", newval);
            	smartFox.Send( new ExtensionRequest("buyPoints", soParams) );
    		}
    		PlayerPrefs.Save();
    	}
    }
    public static string boughtMonthly
    {
    	get {
    		return PlayerPrefs.GetString("monthly","");
    	}
    	
    	// A null value is stored as an empty string, so the getter never returns null.
    	set {
    		if (value==null)
    		{
    			PlayerPrefs.SetString("monthly","");
    		}
    		else
    		{
    			PlayerPrefs.SetString("monthly",value);
    		}
    		PlayerPrefs.Save();    		
    	}
    } 
        
    /// <summary>
    /// Lazily starts the scenes download; assigning assetVersion first also sets assetVersionScenes
    /// to one more than it, e.g. a saved AssetVersion of 600 gives 600 and 601, and with nothing
    /// saved the scenes bundle gets assetv+1.
    /// </summary>
    public static WWW wwwMainAssetBundleScenes
    {
    	
         get {
         	if (mywwwscenes == null)
         	{
				Log ("creating instance scenes");		
				// Taking the maximum means a saved version from the server can raise the bundle
				// version but never lower it below the built-in one.
				assetVersion=Mathf.Max(PlayerPrefs.GetInt("AssetVersion", assetVersion), assetVersion);
    			mywwwscenes = WWW.LoadFromCacheOrDownload(assetLinkScenes, assetVersionScenes);				
			}
        	return mywwwscenes;
         }
         set {
         	mywwwscenes=value;
         }
    }
    
    /// <summary>
    /// Lazily starts the main bundle download with the larger of the saved and built-in versions;
    /// assigning null forces a new download on the next read.
    /// </summary>
    public static WWW wwwMainAssetBundle
    {
    	
         get {
         	if (mywww == null)
         	{
				Log ("creating instance");
				assetVersion=Mathf.Max(PlayerPrefs.GetInt("AssetVersion", assetVersion), assetVersion);
    			mywww = WWW.LoadFromCacheOrDownload(assetLink, assetVersion);				    			
			}
        	return mywww;
         }
         set {
         	mywww=value;
         }
    }
    
    public static bool walkEnabled
    {
    	
         get {
         	return tanksEnabled;
         }
         set {
         	
         }
    }
    
    public static int assetVersion
    {
    	
         get {
            return assetv;
         }
         // Keeps the scenes bundle version one ahead of the main bundle version.
         set {
         	assetv=value;
         	assetVersionScenes=value+1;
         }
    }
    /// <summary>
    /// The stored value is clamped to 0..1 on read, but the setter stores whatever it is given and
    /// derives RealSensitivity from it unclamped.
    /// </summary>
    public static float ControlSensitivity{
    	get{
    		return Mathf.Max(Mathf.Min(1, PlayerPrefs.GetFloat("sensitivity", 1)), 0);
    	}
    	set{    		
    		RealSensitivity=value*0.7f+0.3f;	
    		PlayerPrefs.SetFloat("sensitivity", value);
    		PlayerPrefs.Save();    		
    	}
    }
    
    // define server ip
    private static string MainIP 
    {    	
    	get {
    		// Random.Range with int arguments excludes the upper bound, so this picks one of the
    		// three cases with equal chance.
    		switch (UnityEngine.Random.Range(0, 3)){
    			case 0:
    				return "203.0.113.17";
    			case 1:
    				return "203.0.113.103";
    			default:
				    	return "203.0.113.30";		    			
    		}    		
    	}
    }
    /// <summary>
    /// Resolution order: cached field, then the saved "serverip" key, then a random choice between
    /// two DNS lookups and a fixed address; any exception falls back to MainIP. A resolved address
    /// is cached in ip but only persisted when the setter is used.
    /// </summary>
    public string ConnectionIP
    {
    	get{
			if (ip == null || ip==string.Empty) ip=PlayerPrefs.GetString("serverip");
			if (ip == null || ip==string.Empty){
				try{
    				// Cases 0 and 1 use the first address DNS returns; an empty result throws and
    				// lands in the catch below.
    				switch (UnityEngine.Random.Range(0, 3)){
    					case 0:
						    Debug.Log("looking server1.game-host.example");
						    IPAddress[] addresses = Dns.GetHostAddresses("server1.game-host.example");
						    Debug.Log("Address resolved to:"+addresses[0]);
						    ip = addresses[0].ToString();
						    break;
    					case 1:
						    Debug.Log("looking server2.game-host.example");
						    addresses = Dns.GetHostAddresses("server2.game-host.example");
						    Debug.Log("Address resolved to:"+addresses[0]);
						    ip = addresses[0].ToString();
						    break;
						default:				    	
						    Debug.Log("Address resolved to:"+ip);
						    ip="203.0.113.30";
						    Debug.Log("Address resolved to:"+ip);    					
						    break;
    				}
			    }
			    catch(Exception)
			    {
					ip = MainIP;
					Debug.Log("Address resolved failed, connecting to:"+ip);
			    	return ip;
    			}
			}			
			return ip;
    	}
    	set {
    		// Null or empty values are ignored, so an earlier address is never cleared through the
    		// setter.
    		if (value!=null && value!=string.Empty)
    		{
    			ip=value;
    			PlayerPrefs.SetString("serverip", value);    		
    			PlayerPrefs.Save();
    		}
    	}
    }
    
    public static bool IsMultiplayer
    {
    	get{
    		return IsConnected();
    	}
    }
    
    public static bool billingSupported
    {
    	get{
    		return privbillingSupported;
    	}
    	set{
    		privbillingSupported=value;
    	}
    }
    
	/// <summary>
	/// All diagnostics routed through here are dropped unless debug is true; plain Debug.Log calls
	/// elsewhere always print.
	/// </summary>
	public static void Log(object x)
	{
		if (debug) Debug.Log(x);		
	}
	
	/// <summary>
	/// Returns true only when neither the registration key nor an old disclaimer count below 4 is
	/// saved; while isDogfightpre is true the registration key is written as "yes" first, so the
	/// call always ends in full mode and returns false.
	/// </summary>
	public bool RequirePurchaseRequest()
	{		
		if (isDogfightpre)
		{
			PlayerPrefs.SetString("Lifetime", "yes");
			PlayerPrefs.SetString("dogfightregistration", "yes");
			PlayerPrefs.Save();
		}
		if (PlayerPrefs.HasKey("dogfightregistration"))
		{
			string registrado=PlayerPrefs.GetString("dogfightregistration",  "no");
			Debug.Log("como que registration:"+registrado);
			if (registrado=="no"){
				Debug.Log("Dogfight is not registered");
				setTrialMode(true, null);
				return false;
			}
			else
			if (registrado=="yes"){
				setTrialMode(false, null);
				Debug.Log("Dogfight is registered");
			}
			return false;			
		}		
		else 
		if (PlayerPrefs.HasKey("disclaimer"))
		{
			// Disclaimer counts below 4 are migrated to a registered state and persisted.
			if (PlayerPrefs.GetInt("disclaimer", 0)<4)
			{				
				Debug.Log("Registering from older version");
				setTrialMode(false, null);
				PlayerPrefs.SetString("dogfightregistration", "yes");
				PlayerPrefs.Save();
       			return false;
			}
		}		
		return true;		
	}
    //
    // Android billing
    //
            public void InitPurchases(){
            	if (Application.platform == RuntimePlatform.Android){
                    IABAndroid.init(androidPublicKey);
               	}
            }
            public void RestorePurchases(){
                if (Application.platform == RuntimePlatform.Android && billingSupported)
                {
                    IABAndroid.restoreTransactions();
                }
            }
            /// <summary>
            /// Requests the registration product only on Android with billing supported;
            /// upgradePurchasesCalled is cleared on every call, on any platform.
            /// </summary>
            public void PurchaseUpgrade(){
            	if (Application.platform == RuntimePlatform.Android && billingSupported){
                    IABAndroid.purchaseProduct("dogfightregistration");
               	}
               	upgradePurchasesCalled=false;
            }
            public void PurchaseMonthly(){
            	if (Application.platform == RuntimePlatform.Android && billingSupported){
                    IABAndroid.purchaseProduct("dogfightregistration");
               	}
               	upgradePurchasesCalled=false;
            }
            /// <summary>
            /// Only 25000, 50000, 75000 and 100000 map to a product; any other amount requests
            /// nothing, yet purchase25kCalled is still cleared.
            /// </summary>
            public void PurchasePoints(int points){
            	if (Application.platform == RuntimePlatform.Android && billingSupported){
                    if (points==25000)
					{                
                 		IABAndroid.purchaseProduct("25kdc");
                 	}
                 	else
                 	if (points==50000)
					{                
                 		IABAndroid.purchaseProduct("50kdc");
                 	}
                 	else
                 	if (points==75000)
					{                
                 		IABAndroid.purchaseProduct("75kdc");
                 	}
                 	else
                 	if (points==100000)
					{                
                 		IABAndroid.purchaseProduct("100kdc");
                 	}                 	
               	}
               	purchase25kCalled=false;
            }
            
    //
    // Open Feint
    //       
	public static bool IsUserLoggedInOF()
	{		
		// Always false, so the login's "of" flag is always false.
		return false;
	}
	public static void UnlockAchievement(int achievementId, string message)
	{		
	}
  /// <summary>
  /// Scales GUI drawing from the 480x320 virtual area to the screen, keeping the aspect and
  /// centering the leftover space; every call must be matched by EndGUI, which pops the saved
  /// matrix.
  /// </summary>
  public static void BeginGUI() 
  {
    stack.Push(GUI.matrix);
    Matrix4x4 scaleMatrix = new Matrix4x4();
    
    float screenWidth = Screen.width;
    float screenHeight = Screen.height;
    float wRatio = screenWidth  / screenHeight;
    
    float smallerSideRatio = 1;    
    Vector3 offset= Vector3.zero;
    
    // E.g. a 1024x768 screen has ratio 1.33 < 1.5, so the scale is 1024/480 = 2.13 and the
    // 320-high area becomes 682.7 pixels, leaving offset.y = (768-682.7)/2 = 42.7.
    if (wRatio < WIDTH / HEIGHT)
    {
      smallerSideRatio = Screen.width / WIDTH;      
      offset.y+=(Screen.height-HEIGHT*smallerSideRatio)*0.5f;        
    }
    else
    {      
      smallerSideRatio = Screen.height / HEIGHT;      
      offset.x+=(Screen.width-WIDTH*smallerSideRatio)*0.5f;        
    }
    scaleMatrix.SetTRS(offset, Quaternion.identity, Vector3.one * smallerSideRatio);    	
    GUI.matrix *= scaleMatrix;
  }
  
  public static void EndGUI() 
  {
    GUI.matrix = (Matrix4x4) stack.Pop();
  }
  
  public int CalcWidth(float width)
  {
  	// 240-(240-width) equals width, so this just truncates width to an int.
  	return (int)(240-(240-width));
  }
  
  public int CalcHeight(float height)
  {
  	// Same as CalcWidth: the result is height truncated to an int.
  	return (int)(160-(160-height));
  }
  
  /// <summary>
  /// Also writes the "version" key that the constructor uses to detect a first run.
  /// </summary>
  public void SaveQuality(){
        SetBool("displayProjector", displayProjector);
        SetBool("displayTerrainDetail", displayTerrainDetail);
        SetBool("displayClouds", displayClouds);
        SetBool("yCoordinate", switchYCoordinate);
		SetBool("joystick", joystick);
		SetBool("simpleCockpit", simpleCockpit);
		
		PlayerPrefs.SetString("version", versionString);
  		
		PlayerPrefs.Save();    		
  }
  public void SaveSounds(){
        SetBool("listenMusic", listenMusic);
        SetBool("listenEngine", listenEngine);
        SetBool("listenFX", listenFX);
		SetBool("vibrate", vibrate);
		PlayerPrefs.Save();
  }
  /// <summary>
  /// Booleans are stored as ints 1 and 0; GetBool reads any stored value other than 1 as false.
  /// </summary>
  public static void SetBool(string name, bool value){
  	PlayerPrefs.SetInt (name, value?1:0);
  }
  public static bool GetBool(string name, bool defaultValue){
  	if(PlayerPrefs.HasKey(name))
    {
		return PlayerPrefs.GetInt (name)==1;
    }
    else {
    	return defaultValue;
    }
  }
  // smartfox
  
  public static SmartFox Connection {
    get { return smartFox; }
    set { smartFox = value; }
  } 
  /// <summary>
  /// Created on first read; the constructor then reads all settings from PlayerPrefs, so it must
  /// run on Unity's main thread.
  /// </summary>
  public static SmartFoxManager Instance
  {
    get{
        if (instance == null) {
            instance = new SmartFoxManager();
        }
        return instance;
    }
    set{
    }
  }   
  public static bool IsConnected()
  {
  	if (smartFox!=null && smartFox.IsConnected)
  	{
  		return true;
  	}
  	return false;
  }
  
  /// <summary>
  /// Resets airplaneIndex even when nothing was connected.
  /// </summary>
  public void Disconnect()
  {
  	Log("Calling disconnect");
  	if (smartFox != null && smartFox.IsConnected){
  		Log("Yes, go disconnect!");
  		smartFox.Disconnect();
  	}
  	airplaneIndex=0;
  }
  
  void OnApplicationQuit()
  {
  	Disconnect();
  }
  
  public static bool IsInitialized()
  {
  	if (smartFox!=null)
  	{
  		return true;
  	}
  	return false;
  }
  
	/// <summary>
	/// Does nothing until connectMe has created the client; the message goes to the last joined
	/// game room stored in room.
	/// </summary>
	public static void SendPublicMessage(string message)
	{
	    // Send a public message request to the default public room
		if (IsInitialized()) smartFox.Send(new PublicMessageRequest(message, null, room));
	}	
	
	public void OnDebugMessage(BaseEvent evt) 
	{
		string message = (string)evt.Params[ "message" ];
		Log("[SFS DEBUG] " + message);
	}
	/// <summary>
	/// Returns null when the connect request was sent or nothing was needed (already connected),
	/// otherwise the exception text. The outcome of the connection itself arrives later in
	/// OnConnection.
	/// </summary>
	public string connectMe(){    
	    Log("SmartFox.cs connectme");
		try
		{
			if (IsInitialized())
			{
				if (!smartFox.IsConnected)
				{
					// Removing before adding keeps each handler registered once, so every event is
					// handled a single time even after repeated connects.
					UnregisterSFSSceneCallbacks();
					AddEventListeners();
					smartFox.Connect(ConnectionIP, Port);                                                    
				}
			}
			else
			{
				smartFox = new SmartFox(networkDebug);
				// enable to log debug info
				smartFox.AddLogListener(LogLevel.DEBUG, new EventListenerDelegate(OnDebugMessage));  
				smartFox.UseBlueBox=false;
				UnregisterSFSSceneCallbacks();
				AddEventListeners();
				Log("SmartFox.cs sending connect request: ip"+ConnectionIP+" port:"+Port);
				smartFox.Connect(ConnectionIP, Port);
				Log("SmartFox.cs connect request sent");
			}			
		}
		catch (Exception e)
		{
			
			string errorText = e.ToString();
			Log (errorText);
		    UnregisterSFSSceneCallbacks();	
		    // Dropping the saved address makes the next new instance resolve a server again; the
		    // ip field of this instance is left unchanged.
		    if (PlayerPrefs.HasKey("serverip")){
		    	PlayerPrefs.DeleteKey("serverip");    	
		    }
		    PlayerPrefs.Save();
		    return errorText;
		}
		return null;
	}
	/// <summary>
	/// Reads the user's fields through the static instance, so the singleton must already exist.
	/// The email is the login name and the password is sent both in the request and in the extra
	/// parameters.
	/// </summary>
	private void LogMeIn(){
		
		ISFSObject oLogin = new SFSObject();
		oLogin.PutInt("maxMission", maxMission);
		oLogin.PutUtfString("version", instance.Version);
		oLogin.PutUtfString("gamePlayer", instance.gamePlayer);
		oLogin.PutUtfString("gameVersion", versionNumber);
		oLogin.PutUtfString("language", LanguageScript.defaultLanguage);
		oLogin.PutUtfString("gameName", nameGame);		
		oLogin.PutUtfString("upass", instance.password);
		oLogin.PutUtfString("deviceInfo", SystemInfo.processorType);
		oLogin.PutUtfString("deviceType", "android");
		oLogin.PutBool("of", IsUserLoggedInOF());
		oLogin.PutUtfString("identifier", instance.Identifier);		
		oLogin.PutBool("trial", trialMode);
		oLogin.PutInt("boughtPoints", boughtPoints);
		oLogin.PutBool("forgot", forgotPassword);
		oLogin.PutBool("registering", registering);
		
		smartFox.Send(new LoginRequest(instance.email, instance.password, zone, oLogin));
		// These flags only apply to one login attempt, and the game start markers are reset for
		// the new session.
		forgotPassword=false;
		registering=false;		
		gameBegins=0;
		zepBegins=-1;
		carrierBegins=-1;		
		allVsAll=false;
		bombCarriers=false;
	}
	//
	// event handlers
	//
	public void OnConnectionRetry(BaseEvent evt) 
	{
		Log("connection was lost unexpectedly, trying to reconnect...");
	}
	
	public void OnConnectionResume(BaseEvent evt) 
	{
		Log("connection was resumed!"); 
	}	
	/// <summary>
	/// On success the login is sent right away; on failure the saved server address is dropped so a
	/// different one can be chosen later.
	/// </summary>
	public void OnConnection(BaseEvent evt) 
	{
		// get parameter
		bool success 		= (bool)evt.Params["success"];
		string errorMessage 	= (string)evt.Params["errorMessage"];
		if (success)
		{
		  Log("Connected");  		        
		  LogMeIn();		  
		}
		else
		{
			airplaneIndex=0;
			registering=false;
			Log(errorMessage);
		    if (PlayerPrefs.HasKey("serverip")){
		    	PlayerPrefs.DeleteKey("serverip");
		    }
		    PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Only the handlers are removed; the SmartFox object is kept, so connectMe can reconnect it.
	/// </summary>
	private void OnConnectionLost(BaseEvent evt) 
	{
		airplaneIndex=0;
		UnregisterSFSSceneCallbacks();
		Log("Connection lost / no connection to server");	    
	}	    
	/// <summary>
	/// Dispatches on the command name; commands not listed here are ignored.
	/// </summary>
	private void OnExtensionResponse(BaseEvent evt){	
	      /// Process the response	      
	      string cmdName = (string)evt.Params["cmd"];
	      SFSObject dataObj = (SFSObject)evt.Params["params"];				
	      if (cmdName == "servertime")
	      {
	      	serverTime=dataObj.GetLong("servertime");
	      	Log("Server time:"+serverTime);
	      }	      
	      else if (cmdName == "gameBegins")
	      {
	      	gameBegins=dataObj.GetInt("gameBegins");
	      	Log("gameBegins:"+gameBegins);
	      }	      
	      else if (cmdName == "assetVersion")
	      {
	      	int theversion=dataObj.GetInt("assetVersion");
	      	Log("assetVersion:"+theversion);
	      	// Only saved here; the new version takes effect the next time a bundle getter starts a
	      	// download.
	      	PlayerPrefs.SetInt("AssetVersion", theversion);
	      	PlayerPrefs.Save();
		}
	      else if (cmdName == "planes" || cmdName == "buy" || cmdName == "buyCharacteristic")
	      {
	      	// the shop's table: every plane's price, rank needed, owner and characteristics
	      	characteristics = dataObj.GetSFSArray("planes");
	      	savings = dataObj.GetInt("savings");
	      	planes = new int[characteristics.Size()];
	      	prices = new int[planes.Length];
	      	bought = new int[planes.Length];
	      	minrank = new int[planes.Length];
	      	for (int i = 0; i < planes.Length; i++)
	      	{
	      		planes[i] = characteristics.GetSFSObject(i).GetInt("idaviones");
	      		prices[i] = characteristics.GetSFSObject(i).GetInt("price");
	      		bought[i] = characteristics.GetSFSObject(i).GetInt("usuario");
	      		minrank[i] = characteristics.GetSFSObject(i).GetInt("minRankId");
	      	}
	      	// Lets an open selection menu refresh from the new table.
	      	if (AirplaneSelectionMenu.airplane != null) AirplaneSelectionMenu.airplane.UpdateCharacteristics();
	      }
	   	else if (cmdName == "weather")
    	{
    		string txt=dataObj.GetUtfString("weather");
    		// Strings other than "Rain", "Sun" and "Snow" leave the previous weather, and the same
    		// holds for terrain below.
    		if (txt=="Rain")
    		{
    			weather=WeatherType.Rain;
    		}
    		else if (txt=="Sun")
    		{
    			weather=WeatherType.Sun;
    		}
    		else if (txt=="Snow")
    		{
    			weather=WeatherType.Snow;    		
    		}
    		// Terrain
    		txt=dataObj.GetUtfString("terrain");    		
    		if (txt=="Rain")
    		{
    			terrain=TerrainType.Rain;
    		}
    		else if (txt=="Sun")
    		{
    			terrain=TerrainType.Sun;
    		}
    		else if (txt=="Snow")
    		{
    			terrain=TerrainType.Snow;    		
    		}
    	}
	}
	
	public void OnLogin(BaseEvent evt) 
	{		
		try
        	{
	    		string error = null;	    		
	     		// A missing "success" key is treated as success and goes on to UDP setup.
	     		if (evt.Params.ContainsKey("success") && !(bool)evt.Params["success"])
				{
					error=(string)evt.Params["errorMessage"];
		    		// On "NF" the saved player name, email and password are cleared so they are
		    		// not reused.
		    		if (error=="NF")
		    		{
		    			PlayerPrefs.SetString("gamePlayer", string.Empty);
			    		PlayerPrefs.SetString("email", string.Empty);
			    		PlayerPrefs.SetString("password", string.Empty);
		    		}
		    		else if (error=="UP") {
		    			Log("Need to upgrade");
		    		}		    		
		    		Log("SmartFox Login failed: "+error);			    		
				}			
	    		else
	    		{
	    			// The login counts as finished only after OnUdpInit reports the UDP result.
	    			smartFox.InitUDP(ConnectionIP, Port);
	    		}
		}
		catch (Exception e)
		{
			Log("Exception handling login request: " + e.Message + " " + e.StackTrace);
		}		
  	}
  	/// <summary>
  	/// Clears credentials the same way as OnLogin for "NF", and always disconnects afterwards.
  	/// </summary>
  	public void OnLoginError(BaseEvent evt) 
	{	    		
		string error=(string)evt.Params["errorMessage"];
		if (error=="NF")
		{
			PlayerPrefs.SetString("gamePlayer", string.Empty);
		  		PlayerPrefs.SetString("email", string.Empty);
		  		PlayerPrefs.SetString("password", string.Empty);
		}
		else if (error=="UP") {
			Log("Need to upgrade");
		}		    		
		Log("Login failed: "+error);			    		
		smartFox.Disconnect();
  	}
	/// <summary>
	/// A failed UDP setup that reports success as false disconnects the client; otherwise the login
	/// is reported as done.
	/// </summary>
	public void OnUdpInit(BaseEvent evt) 
	{	    
    	if (smartFox.UdpInited)
    	{	    			    		    		
    		Log("UDP ok"); 
    		Log("Logged in successfully:"+smartFox.MySelf.Name+" Id:"+smartFox.MySelf.Id);    		    		    		
    	}
	    else
	    {
	 		if (evt.Params.ContainsKey("success") && !(bool)evt.Params["success"])
			{
				string error=(string)evt.Params["errorMessage"];
	    		Log("UDP error: "+error);	    										
    			if (smartFox.IsConnected)
    			{
					smartFox.Disconnect();
				}
			}
			else 
			{
	    		Log("UDP ok");
    			Log("Logged in successfully:"+smartFox.MySelf.Name+" Id:"+smartFox.MySelf.Id);    					    		
			}
	    }
  	}
	private void OnLogout(BaseEvent evt) 
	{
		Log("Log out");
		UnregisterSFSSceneCallbacks();
		smartFox.Disconnect();		
	}
    
    /// <summary>
    /// Only room variables named with a leading "h" and not ending in "Time" describe hangars;
    /// their value is the server's standing (0 or otherwise). The local hangar is changed only when
    /// it disagrees: standing 0 on an intact hangar bombs it, any other standing on a destroyed
    /// hangar restarts it, e.g. standing 2 on a destroyed hangar calls Restart.
    /// </summary>
    public void DecideHangar(Room room, string oName, int standing){
    	if (!oName.EndsWith("Time") && oName.StartsWith("h"))
    	{
	   		Log("entering:"+oName);                        						
	   		GameObject hangar=GameObject.Find(oName);
	   		// Hangars not present in the loaded scene are skipped.
	   		if (hangar==null)
	   		{
	   			return;
	   		}
	   		Log ("variable:"+oName+" value:"+standing);										
			// Inactive children are included, and only the first collider found is used.
			HangarCollider[] col=hangar.transform.GetComponentsInChildren<HangarCollider>(true);			
			if (col!=null && col.Length>0)
			{						
				Log ("found collider:"+oName);
				if ((standing==0 && col[0].destroyed) || (standing==1 && !col[0].destroyed))
				{
										
				} else {
					if (standing==0)
					{					
						Log("hangar "+oName+" was bombed");
						col[0].gotBombed(null);
					}
					else
					{
						col[0].Restart();
					}
				}
			}                         		
    	}
    }
	public void OnJoinRoom(BaseEvent evt)
	{
	    // Get the joined room object from parameters
	    Room room = (Room)evt.Params["room"];		
	    Log("SmartFox Joining game room " + room.Name+" is game:"+room.IsGame);
		if (room.IsGame)
		{
			// The user variable "plane" holds the plane type as text; a non-numeric value makes
			// int.Parse throw.
			string plane=smartFox.MySelf.GetVariable("plane").GetStringValue();
			airplaneIndex=int.Parse(plane);
			Log("player type will be:"+plane);
			
	        // Set rooms
			SmartFoxManager.room = room;	    		    
	        // Check if hangar are ok					        	
			IList<RoomVariable> lrv=room.GetVariables();
			// Applies every hangar variable on joining so the scene matches the room's current
			// hangar state.
			foreach(RoomVariable rv in lrv)
			{
			    if (!rv.Name.EndsWith("Time") && rv.Name.StartsWith("h"))
			    {
					DecideHangar(room, rv.Name, int.Parse(rv.GetStringValue()));
				}							
			}					
			Log("Done Joining game room " + room.Name);			    
		}
	}
	public void OnCreateRoomError(BaseEvent evt)
	{
    	string error 	= (string)evt.Params["errorMessage"];
		Log("Room creation error; the following error occurred: " + error);
		Disconnect();
	}
	
	public void OnUserEnterRoom(BaseEvent evt)
	{	    		
	}		
	
	private void OnUserLeaveRoom(BaseEvent evt)
	{
	}
	public void OnRoomAdded(BaseEvent evt)
	{		
		Room room = (Room)evt.Params["room"];		
		Log("Room added:"+ room.Name);
		if (room.IsGame)
		{			
		}
	}
	public void OnRoomDeleted(BaseEvent evt)
	{
		Room room = (Room)evt.Params["room"];		
		Log("Room deleted:"+ room.Name);
	}
	private void OnPublicMessage(BaseEvent evt)
	{
        try
        {
            string message       = (string)evt.Params["message"];
            User sender     = (User)evt.Params["sender"];
            Log("User " + sender.Name + " said: " + message);
        }
        catch (Exception e)
        {
            Log("Exception handling public message: " + e.Message + e.StackTrace);
        }
	}
	private void OnRoomList(Hashtable roomList)
	{
		Log("Received roomlist");
	}
	/// <summary>
	/// Counts the current user's side's intact hangars: type "a" uses the "hf" prefix, any other
	/// type "he", and only values of "1" count. It needs a joined game room in room and a logged-in
	/// user.
	/// </summary>
	public int getFriendsHangarCount(){
		int tot=0;		
		string hangarPrefix = Connection.MySelf.GetVariable("type").GetStringValue()=="a"?"hf":"he";		
		IList<RoomVariable> lrv=room.GetVariables();
		foreach(RoomVariable rv in lrv)
		{
			if (!rv.Name.EndsWith("Time") && rv.Name.StartsWith(hangarPrefix) && rv.GetStringValue()=="1")
			{							
	    		tot++;											
			}
		}
		return tot;
	}
	public void OnRoomVariablesUpdate(BaseEvent evt)
	{      		
  	    
    Room room = (Room)evt.Params["room"];
    ArrayList changedVars = (ArrayList)evt.Params["changedVars"];

    // iterate changed vars
    foreach (string key in changedVars) 
    {
        // only check hangars information
	    if (!key.EndsWith("Time") && key.StartsWith("h"))
    	{    	
        // Room variable values are parsed as ints, so a hangar variable must hold a number.
        Instance.DecideHangar(room, key, int.Parse(room.GetVariable(key).GetStringValue()));
    	}
    }
	}
	/// <summary>
	/// Needs a created client; the handlers removed here must match the ones AddEventListeners
	/// adds.
	/// </summary>
	private void UnregisterSFSSceneCallbacks()
	{		
		smartFox.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
		smartFox.RemoveEventListener(SFSEvent.CONNECTION_RETRY, OnConnectionRetry);
		smartFox.RemoveEventListener(SFSEvent.CONNECTION_RESUME, OnConnectionResume);
		smartFox.RemoveEventListener(SFSEvent.CONNECTION, OnConnection);
		smartFox.RemoveEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
		smartFox.RemoveEventListener(SFSEvent.LOGIN, OnLogin);
		smartFox.RemoveEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
		smartFox.RemoveEventListener(SFSEvent.LOGOUT, OnLogout);
		smartFox.RemoveEventListener(SFSEvent.ROOM_JOIN, OnJoinRoom);
		smartFox.RemoveEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
		smartFox.RemoveEventListener(SFSEvent.ROOM_CREATION_ERROR, OnCreateRoomError);
		smartFox.RemoveEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
		smartFox.RemoveEventListener(SFSEvent.USER_EXIT_ROOM, OnUserLeaveRoom);		
	smartFox.RemoveEventListener(SFSEvent.ROOM_ADD, OnRoomAdded);
		smartFox.RemoveEventListener(SFSEvent.ROOM_REMOVE, OnRoomDeleted);
	smartFox.RemoveEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVariablesUpdate);
		smartFox.RemoveEventListener(SFSEvent.UDP_INIT, OnUdpInit);		
	}
	private void AddEventListeners()
	{		
		smartFox.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
		smartFox.AddEventListener(SFSEvent.CONNECTION_RETRY, OnConnectionRetry);
		smartFox.AddEventListener(SFSEvent.CONNECTION_RESUME, OnConnectionResume);
		smartFox.AddEventListener(SFSEvent.CONNECTION, OnConnection);
		smartFox.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
		smartFox.AddEventListener(SFSEvent.LOGIN, OnLogin);
		smartFox.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
		smartFox.AddEventListener(SFSEvent.LOGOUT, OnLogout);
		smartFox.AddEventListener(SFSEvent.ROOM_JOIN, OnJoinRoom);
		smartFox.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
		smartFox.AddEventListener(SFSEvent.ROOM_CREATION_ERROR, OnCreateRoomError);
		smartFox.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
		smartFox.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserLeaveRoom);		
		smartFox.AddEventListener(SFSEvent.ROOM_ADD, OnRoomAdded);
		smartFox.AddEventListener(SFSEvent.ROOM_REMOVE, OnRoomDeleted);
		smartFox.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVariablesUpdate);
		smartFox.AddEventListener(SFSEvent.UDP_INIT, OnUdpInit);
	}
}
