/*
 * Runs the mission-selection grid and the intro panel shown before each mission, all drawn with
 * immediate-mode GUI in OnGUI. LoadList fills the thumbnail array from SmartFoxManager.assets and
 * switches OnGUI into grid mode. Picking a tile calls LoadMission, either at once or, in trial
 * mode, after a 20-second loading ad. LoadMission sets SmartFoxManager weather and terrain, starts
 * the matching GUIFly, and reveals the intro box 3 seconds later through AddButton. Continue
 * passes the chosen mission to MissionManager.LoadNext; Back returns to the main menu. The flags
 * hideButton and loadList together choose between drawing nothing, the grid, or the intro.
 */
using UnityEngine;
using Holoville.HOTween;


public class MissionIntroScript : MonoBehaviour
{
	/// <summary>
	/// Indexed by mission number minus one; LoadMission and the intro buttons use other[mission-1],
	/// so it needs an entry for every mission number that reaches them, including 8.
	/// </summary>
	public GUIFly[] other;
	public GUIText loading;
	public MissionManager missionManager;
	/// <summary>
	/// In trial mode, grid tiles from this zero-based index onward become upgrade buttons;
	/// MissionManager.PickAScreen also reads it.
	/// </summary>
	public static int MISSIONTRIAL = 3;
	
	private int xOffset;
	private int yOffset;
	/// <summary>
	/// Both arrays are sized numberOfMissions+1 in Awake; the extra last slot holds the image for a
	/// mission number past numberOfMissions.
	/// </summary>
	private Texture[] missionTextures;
	private Texture[] missionLargeTextures;
	/// <summary>
	/// Number of grid tiles to draw, set by LoadList.
	/// </summary>
	private int maxMission;
	private bool loadList;
	public GUISkin myskin;
	/// <summary>
	/// Mission picked in trial mode, loaded when the delayed LoadNextTempMission runs.
	/// </summary>
	private int tempmission;
	public int numberOfMissions = 7;
	/// <summary>
	/// Stays true until AddButton runs 3 seconds into an intro; every Continue, Back or Ok sets it
	/// again.
	/// </summary>
	private bool hideButton = true;
	private int mission=1;

	void Start () {
		// Half the screen size; for a 960-wide screen, CalcWidth(100) gives 480-(240-100) = 340.
		xOffset = Screen.width/2;
		yOffset = Screen.height/2;
	}
	private int CalcWidth(int width){
		return xOffset - (240-width);
	}
	private int CalcHeight(int height){
		return yOffset - (160-height);
	}
	
	/// <summary>
	/// Unity calls Awake before OnEnable, so the arrays exist before OnEnable fills them.
	/// </summary>
	void Awake(){

		missionTextures = new Texture[numberOfMissions+1];
		missionLargeTextures = new Texture[numberOfMissions+1];
		useGUILayout = false;
		iPhoneSettings.verticalOrientation = false;
		Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;
		iPhoneSettings.screenCanDarken = false;
	}
	private Texture2D LoadMissionScreenFromCache(int number){
		return LoadMissionScreenFromCache(number,false);
	}
	/// <summary>
	/// A big image for mission 7 or above always uses the mission-7 big screenshot. Other requests
	/// build the name "m"+number+"screenshot", adding "Big" for large images; for example, number 3
	/// small gives "m3screenshot". Returns null while the asset bundle is not loaded.
	/// </summary>
	private Texture2D LoadMissionScreenFromCache(int number,bool big){
		if(number >= 7 && big && SmartFoxManager.assets != null)
			return (Texture2D)SmartFoxManager.assets.Load("m7screenshot"+(big?"Big":string.Empty));
		if(SmartFoxManager.assets != null){
			return (Texture2D)SmartFoxManager.assets.Load("m"+number+"screenshot" + (big?"Big":string.Empty));
		}
		return null;
	}
	/// <summary>
	/// Reloads the thumbnails that OnDisable replaced with 1x1 placeholders.
	/// </summary>
	private void OnEnable(){
		for( int i = 0; i < numberOfMissions && i < maxMission; i++){
			missionTextures[i] = LoadMissionScreenFromCache(i+1);
		}
		// With numberOfMissions 7 and maxMission 8, the loop fills slots 0..6 with m1..m7, and
		// slot 7 gets the mission-7 image again.
		if(maxMission==numberOfMissions+1){
			missionTextures[numberOfMissions] = LoadMissionScreenFromCache(numberOfMissions);
		}
	}
	/// <summary>
	/// index is zero-based: index 2 loads "m3screenshotBig". Index 7 asks for number 8, which
	/// LoadMissionScreenFromCache maps to the mission-7 big image. Anything higher goes to the last
	/// slot.
	/// </summary>
	public Texture getMissionTexture(int index){
		if( index >= numberOfMissions + 1){
			missionLargeTextures[numberOfMissions] = LoadMissionScreenFromCache(numberOfMissions,true);
			return missionLargeTextures[numberOfMissions];
		}
		missionLargeTextures[index] = LoadMissionScreenFromCache(index+1,true);
		return missionLargeTextures[index];
	}
	public void LoadList(int maxmission){
		// MissionManager passes SmartFoxManager.maxMission+1, so one tile past the highest
		// finished mission is shown.
		maxMission = maxmission;
		for( int i = 0; i < numberOfMissions && i < maxMission; i++){
			missionTextures[i] = LoadMissionScreenFromCache(i+1);
		}
		if(maxMission==numberOfMissions+1){
			missionTextures[numberOfMissions] = LoadMissionScreenFromCache(numberOfMissions);
		}
		
		loading.active = false;
		loadList = true;
	}
	public void LoadMission(int missionNumber){
		// missionNumber is 1-based; numberOfMissions+1 has no slot of its own and reuses the last
		// one.
		if(missionNumber == numberOfMissions+1)
			missionTextures[numberOfMissions] = LoadMissionScreenFromCache(numberOfMissions);
		else
			missionTextures[missionNumber-1] = LoadMissionScreenFromCache(missionNumber);
			
		// Clearing loadList leaves hideButton set, so OnGUI draws nothing until the Invoke below
		// calls AddButton.
		loadList = false;
		loading.active = false;
		mission = missionNumber;
		// The weather and terrain statics set here are read elsewhere. Numbers outside 1..8 set
		// nothing and never schedule AddButton, so no intro appears.
		switch(missionNumber){
			case 1:	other[missionNumber-1].ManualStart();
					SmartFoxManager.weather = WeatherType.Sun;
					SmartFoxManager.terrain = TerrainType.Sun;
					Invoke("AddButton", 3);
					break;
			case 2: SmartFoxManager.weather = WeatherType.Rain;
					SmartFoxManager.terrain = TerrainType.Sun;
					other[missionNumber-1].ManualStart();
					Invoke("AddButton", 3);
					break;
			case 3: SmartFoxManager.weather = WeatherType.Sun;
					SmartFoxManager.terrain = TerrainType.Rain;
					other[missionNumber-1].ManualStart();
					Invoke("AddButton", 3);
					break;
			case 4:	SmartFoxManager.weather = WeatherType.Sun;
					SmartFoxManager.terrain = TerrainType.Sun;
					other[missionNumber-1].ManualStart();
					Invoke("AddButton", 3);
					break;
			case 5: other[missionNumber-1].ManualStart();
					SmartFoxManager.weather = WeatherType.Snow;
					SmartFoxManager.terrain = TerrainType.Snow;
					Invoke("AddButton", 3);
					break;
			case 6: other[missionNumber-1].ManualStart();
					SmartFoxManager.weather = WeatherType.Sun;
					SmartFoxManager.terrain = TerrainType.Snow;
					Invoke("AddButton", 3);
					break;
			case 7: other[missionNumber-1].ManualStart();
					SmartFoxManager.weather = WeatherType.Sun;
					SmartFoxManager.terrain = TerrainType.Rain;
					Invoke("AddButton", 3);
					break;
			case 8: other[missionNumber-1].ManualStart();
					SmartFoxManager.weather = WeatherType.Sun;
					SmartFoxManager.terrain = TerrainType.Sun;
					Invoke("AddButton", 3);
					break;
		}
	}
	
	public void AddButton(){
		hideButton = false;
	}
	/// <summary>
	/// Runs 1 second after Continue, giving the GUIFly time to play its "Fly" call first.
	/// </summary>
	public void LoadScene(){
		GameManager.StopMusic();
		missionManager.LoadNext(mission);
	}

	/// <summary>
	/// Called 20 seconds after a trial-mode pick; it restores this object, removes the ad banner
	/// and loads the stored mission.
	/// </summary>
	public void LoadNextTempMission(){
		loading.active = false;
		gameObject.active = true;
		if(SmartFoxManager.trialMode)
			AdMobAndroidAdapter.destroyBanner();
		
		LoadMission(tempmission);
	}
	
	public void OnGUI(){
		if(hideButton && !loadList)
			return;
		SmartFoxManager.BeginGUI();
		
		// The skin's fonts are saved here and restored at the end of OnGUI, because the Japanese
		// swap below changes the shared skin asset.
		Font tempFont = myskin.font;
		Font tempFont2 = myskin.box.font;
		if(LanguageScript.defaultLanguage == "jp"){
			myskin.font = (Font)Resources.Load("cinecaption_Smaller");
			myskin.box.font = (Font)Resources.Load("cinecaption_Smaller");	
		}
		GUI.skin = myskin;
		if(loadList){
	 		// cY starts at -80 so the first row lands at y 20. Tiles sit in four columns 115 px
	 		// apart, with rows 100 px apart; for example, i=5 is drawn at (135,120).
	 		int cX = 20,cY = -80;
	
	
			for(int i = 0; i < missionTextures.Length && i < maxMission; ++i){
				if(i%4==0){
					cX = 20;
					cY += 100;
				}
				else
					cX += 115;
				if(SmartFoxManager.trialMode && i >= MISSIONTRIAL){
					if(GUI.Button(new Rect(cX,cY,100,80), LanguageScript.getLanguage("UpgradeMore"))){
						Application.OpenURL(SmartFoxManager.website + SmartFoxManager.nameGame + "android");
					}
				}
				else{
					if(GUI.Button(new Rect(cX,cY,100, 80),missionTextures[i])) {
						// In trial mode, this object is hidden and a loading ad runs, and the
						// mission loads after 20 seconds.
						if(SmartFoxManager.trialMode){
							gameObject.active = false;
							loading.active = true;
							tempmission = i+1;
							AdMobAndroidAdapter.DisplayLoadingAd(loading);
							Invoke("LoadNextTempMission",20);
						}
						else{
							LoadMission(i+1);
						}
					}
					GUI.Label(new Rect(cX+10,cY+10,100, 80),LanguageScript.getLanguage("Mission") + " " + (i+1));	
				}
			}
			if(GUI.Button(new Rect(20,280,80,30),LanguageScript.getLanguage("Back"))){
				GameManager.PlayClick();
				loadList = false;		
				missionManager.DisplayMainMenu();
			}
		}
		else{
			// Missions 1, 2 and 4 draw only their box here and get their buttons from the shared
			// block further down. Missions 3, 5, 6 and 7 draw their own buttons in shifted
			// positions, and 8 shows a single Ok button.
			if(!hideButton && mission==1){
				GUI.Box(new Rect(40,20,370,214),LanguageScript.getLanguage("MissionOne"));
			}
			else if(!hideButton && mission==2){
				GUI.Box(new Rect(40,20,370,214),LanguageScript.getLanguage("MissionTwo"));
			}
			else if(!hideButton && mission==4){
				GUI.Box(new Rect(40,20,370,214),LanguageScript.getLanguage("MissionFour"));
			}
			else if(!hideButton && mission==3){
				GUI.Box(new Rect(70,20,370,214),LanguageScript.getLanguage("MissionThree"));
				// Each button sets hideButton so the panel vanishes at once, then sends "Fly"
				// false to the mission's GUIFly, and delays the next step by 1 second.
				if(GUI.Button(new Rect(300,190,110,40),LanguageScript.getLanguage("Continue"))){
					hideButton = true;
					other[mission-1].SendMessage("Fly",false);
					Invoke("LoadScene",1);
				}
				else if(GUI.Button(new Rect(100,190,110,40),LanguageScript.getLanguage("Back"))){
					GameManager.PlayClick();
					hideButton = true;
					other[mission-1].SendMessage("Fly",false);
					Invoke("DisplayMainMenu",1);
				}
			}
			else if(!hideButton && mission==5){
				GUI.Box(new Rect(60,30,370,214),LanguageScript.getLanguage("MissionFive"));
				if(GUI.Button(new Rect(290,200,110,40),LanguageScript.getLanguage("Continue"))){
					hideButton = true;
					other[mission-1].SendMessage("Fly",false);
					Invoke("LoadScene",1);
				}
				else if(GUI.Button(new Rect(90,200,110,40),LanguageScript.getLanguage("Back"))){
					GameManager.PlayClick();
					hideButton = true;
					other[mission-1].SendMessage("Fly",false);
					Invoke("DisplayMainMenu",1);
				}
			}
			else if(!hideButton && mission==6){
				GUI.Box(new Rect(60,30,370,214),LanguageScript.getLanguage("MissionSix"));
				if(GUI.Button(new Rect(290,200,110,40),LanguageScript.getLanguage("Continue"))){
					hideButton = true;
					other[mission-1].SendMessage("Fly",false);
					Invoke("LoadScene",1);
				}
				else if(GUI.Button(new Rect(90,200,110,40),LanguageScript.getLanguage("Back"))){
					GameManager.PlayClick();
					hideButton = true;
					other[mission-1].SendMessage("Fly",false);
					Invoke("DisplayMainMenu",1);
				}
			}
			else if(!hideButton && mission==7){
				GUI.Box(new Rect(60,30,370,214),LanguageScript.getLanguage("MissionSeven"));
				if(GUI.Button(new Rect(290,200,110,40),LanguageScript.getLanguage("Continue"))){
					hideButton = true;
					other[mission-1].SendMessage("Fly",false);
					Invoke("LoadScene",1);
				}
				else if(GUI.Button(new Rect(90,200,110,40),LanguageScript.getLanguage("Back"))){
					GameManager.PlayClick();
					hideButton = true;
					other[mission-1].SendMessage("Fly",false);
					Invoke("DisplayMainMenu",1);
				}
			}
			else if(!hideButton && mission==8){
				GUI.Box(new Rect(60,30,370,214),LanguageScript.getLanguage("GoalAchieved"));
				if(GUI.Button(new Rect(190,200,110,40),"Ok")){
					GameManager.PlayClick();
					hideButton = true;
					other[mission-1].SendMessage("Fly",false);
					Invoke("DisplayMainMenu",1);
				}
			}
			// Covers missions 1, 2 and 4. For mission 2, both buttons move down to y 250 and Back
			// moves to x 60; the others use y 240 and x 40.
			if(!hideButton && mission !=3 && mission < 5){
				int b = (mission==2)? 60 : 40;
				int d = (mission==2)? 250 : 240;
				if(GUI.Button(new Rect(300,d,110,40),LanguageScript.getLanguage("Continue"))){
					hideButton = true;
					other[mission-1].SendMessage("Fly",false);
					Invoke("LoadScene",1);
				}
				else if(GUI.Button(new Rect(b,d,110,40),LanguageScript.getLanguage("Back"))){
					GameManager.PlayClick();
					hideButton = true;
					other[mission-1].SendMessage("Fly",false);
					Invoke("DisplayMainMenu",1);
				}
			}
		}
		
		
		
		// Clears GUI.skin and restores the saved fonts so no other GUI code sees this skin or the
		// Japanese font.
		GUI.skin = null;

		myskin.font = tempFont;
		myskin.box.font = tempFont2;
		
		SmartFoxManager.EndGUI();
	}
	/// <summary>
	/// Replaces every slot in both arrays with a 1x1 texture, releasing references to the loaded
	/// screenshots; OnEnable or LoadList loads them again.
	/// </summary>
	void OnDisable(){
		for( int i = 0; i < missionTextures.Length; i++){
			missionTextures[i] = new Texture2D(1,1);
			missionLargeTextures[i] = new Texture2D(1,1);
		}
	}

	public void DisplayMainMenu(){
		missionManager.DisplayMainMenu();	
	}
}
