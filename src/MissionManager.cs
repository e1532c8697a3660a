/*
 * Sequences the game around missions: it keeps ten best times per mission in PlayerPrefs and loads
 * BaseScene additively. Once SceneLoaded runs, it adds the mission or multiplayer scene, and
 * CleanUp destroys those objects before the game returns to the intro or list. missionNumber is
 * the shared state: LoadNext sets it, LoadNextIntro advances it, and DisplayMainMenu zeroes it.
 * CleanUp, SceneLoaded and MissionAccomplished read it to choose what to destroy, load or score.
 * The multiplayer flag switches GameOver, Retry and MissionAccomplished to their network paths. In
 * trial mode, each return to a mission waits 20 seconds behind a loading ad.
 */
using UnityEngine;
using System.Collections;

public class MissionManager : MonoBehaviour {
	
	public Hashtable objectList = new Hashtable();
	public GUIText loadingText;
	private int missionNumber;
	private bool multiplayer;
	public SetScreen screenManager;
	public GUIFly centeredText;
	public MainMenu mainMenu;
	public GameObject missionIntro;
	public MissionIntroScript introScript;
	public WarningMessages warnings;
	/// <summary>
	/// Set by MissionAccomplished so repeat calls are ignored until SceneLoaded clears it.
	/// </summary>
	private bool loading;
	public GameObject introcamera;
	/// <summary>
	/// Ten lists, one per mission, each kept in ascending order of seconds by AddTime.
	/// </summary>
	public ArrayList missionTimes = new ArrayList();
	/// <summary>
	/// Time.time when the mission scene was added; MissionAccomplished subtracts it to get the run
	/// time.
	/// </summary>
	private float tiempo;
	/// <summary>
	/// Gates OnConnectionLost: it is set when entering multiplayer and cleared by CleanUp.
	/// </summary>
	private bool showConnectionLost = true;
	
	void Start(){
		// Keys have the form "m{mission}t{rank}", such as "m2t1"; a missing key counts as 20
		// seconds, so each list starts with ten entries.
		for(int i = 0; i < 10; i++){
			missionTimes.Add(new ArrayList());
			for(int j = 0; j < 10; j++){
				
				if(PlayerPrefs.HasKey("m" + (i+1) + "t" + (j+1))){
					AddTime((ArrayList)missionTimes[i], PlayerPrefs.GetInt("m" + (i+1) + "t" + (j+1)));
				}
				else{
					AddTime((ArrayList)missionTimes[i], 20);
				}	
			}
		}
	}
	/// <summary>
	/// Inserts t before the first entry larger than it, so equal times go after existing ones. Only
	/// the first ten positions are checked; if none is larger, t is appended. For example,
	/// [12,20,20] with t=15 becomes [12,15,20,20]. The list grows by one on every call.
	/// </summary>
	private void AddTime (ArrayList list, int t){
		for(int i = 0; i < 10; ++i){
			if( i < list.Count && (int)list[i] > t){
				list.Insert(i,t);
				return;	
			}
		}
		list.Add(t);
	}
	/// <summary>
	/// m is 1-based. Only the first ten entries are written, so the slowest times drop out of
	/// storage; the list must hold at least ten entries, which Start ensures.
	/// </summary>
	private void SaveTime(int m, ArrayList list){
		for(int i = 0; i < 10; ++i){
			PlayerPrefs.SetInt("m" + m + "t" + (i+1), (int)list[i]);
		}
	}
	
	public void DisplayMainMenu(){
		ResetMissionNumber();
		mainMenu.Display();	
		mainMenu.panel.BringIn("Menu");
	}
	public void ResetMissionNumber(){
		missionNumber = 0;
	}
	
	private bool singlePlayerChooseAirplane;
	
	/// <summary>
	/// Trial mode, or a mission above 3, opens airplane selection first, and CleanRotatingCamera
	/// later loads BaseScene. Otherwise BaseScene is added at once.
	/// </summary>
	public void LoadNext(int m){
		missionNumber = m;
		SmartFoxManager.airplaneIndex = 0;
		if(SmartFoxManager.trialMode || missionNumber>3) {
			singlePlayerChooseAirplane = true;
			mainMenu.airplaneSelection.ActivateSinglePlayer();
		}
		else{
			Debug.Log("Loading basescene");
			Application.LoadLevelAdditive("BaseScene");	
			Debug.Log("Loaded basescene");
		}
	}
	/// <summary>
	/// Destroys the mission root "M1".."M7", the Multiplayer root unless an autobot is running, and
	/// BaseGame when a mission or multiplayer game ran. missionNumber 0 or 8 destroys no mission
	/// root.
	/// </summary>
	public void CleanUp(){
		if(SmartFoxManager.autoBot){
			Destroy(GameObject.Find("AutoBot"));
		}
		switch (missionNumber){
			case 1:Destroy(GameObject.Find("M1"));		break;
			case 2:Destroy(GameObject.Find("M2"));		break;
			case 3:Destroy(GameObject.Find("M3"));		break;
			case 4:Destroy(GameObject.Find("M4"));		break;
			case 5:Destroy(GameObject.Find("M5"));		break;
			case 6:Destroy(GameObject.Find("M6"));		break;
			case 7:Destroy(GameObject.Find("M7"));		break;
			default:									break;
		}
		if(multiplayer && !SmartFoxManager.autoBot){
			Destroy(GameObject.Find("Multiplayer")); 
		}
		if(missionNumber>0 || multiplayer){
			centeredText.gameObject.active = false; 
			Destroy(GameObject.Find("BaseGame"));
		}
		introcamera.SetActiveRecursively(true);
		multiplayer = false;
		showConnectionLost = false;
	}
	public void LoadList(){
		CleanUp();
		missionIntro.SetActiveRecursively(true);
		// maxMission+1 makes the next unfinished mission appear as a tile.
		introScript.LoadList(SmartFoxManager.maxMission+1);
	}
	public void LoadNextIntro(){
		CleanUp();
		missionIntro.SetActiveRecursively(true);
		// Advances to the next mission but caps it at numberOfMissions, so finishing mission 7
		// replays 7.
		missionNumber = Mathf.Min(introScript.numberOfMissions,missionNumber+1);
		
		if(SmartFoxManager.trialMode){
			loadingText.active = true;
			AdMobAndroidAdapter.DisplayLoadingAd(loadingText);
			Invoke("LoadNextMission",20);
		}
		else{
			LoadNextMission();
		}
	}
	public void LoadNextMission(){
		loadingText.active = false;
		if(SmartFoxManager.trialMode){
			AdMobAndroidAdapter.destroyBanner();
		}
		introScript.LoadMission(missionNumber);
	}
	public void Retry(){
		// Multiplayer restarts the airplane in place. Single-player tears everything down and
		// replays the same missionNumber through its intro.
		if(multiplayer){
			MultiplayerScript mpScript = (MultiplayerScript)GameObject.Find("Multiplayer").GetComponent(typeof(MultiplayerScript));
			mpScript.RestartAirplane();
			screenManager.StartGame();
		}
		else{
			CleanUp();
			missionIntro.SetActiveRecursively(true);
			if(SmartFoxManager.trialMode){
				loadingText.active = true;
				AdMobAndroidAdapter.DisplayLoadingAd(loadingText);
				Invoke("LoadNextMission",20);
			}
			else{
				LoadNextMission();
			}
		}
	}
	public void PickAScreen(){
		// MissionAccomplished has already raised maxMission to at least missionNumber, so the list
		// appears when replaying an earlier mission or at the trial limit. For example, with
		// maxMission 4, finishing mission 2 shows the list and finishing 4 goes on to 5.
		if(missionNumber < SmartFoxManager.maxMission || (missionNumber >= MissionIntroScript.MISSIONTRIAL && SmartFoxManager.trialMode)){
			LoadList();
		}
		else{
			LoadNextIntro();
		}
	}
	public void MultiplayerReplay(){
		CleanUp();
		multiplayer = true;
		showConnectionLost = true;
		mainMenu.RequestRoom();
	}
	public void Multiplayer() {
		CleanUp();
		multiplayer = true;
		showConnectionLost = true;
		Debug.Log("Loading basescene");
		Application.LoadLevelAdditive("BaseScene");	
		Debug.Log("Loaded basescene");
	}
	
	public void GameOver(string text){
		if(!multiplayer) screenManager.GameOver(text);
		else screenManager.MultiplayerKilled();
	}
	public void GameOver(){
		GameOver("Game Over");
	}
	
	public void MultiplayerGameOver(){
		if(SmartFoxManager.Instance.listenFX) audio.Play();
		screenManager.MultiplayerGameOver();
	}
	public void MultiplayerWin(){
		if(SmartFoxManager.Instance.listenFX) audio.Play();
		screenManager.MultiplayerWin();
	}
	
	public void Crashed(){
		screenManager.DisableMe( LanguageScript.getLanguage("CrashedTitle") );
	}
	public void TimeOut(){
		screenManager.DisableMe( LanguageScript.getLanguage("TimeOut") );
	}
	
	public void OnConnectionLost(){
		if(showConnectionLost)
			screenManager.DisplayNetwork();
	}
	public void DisplayAdminMessage(string text){
		screenManager.DisplayAdminMessage(text);
	}
	
	/// <summary>
	/// The run time is cut to whole seconds. missionNumber must be 1..10 to index missionTimes, and
	/// the next screen is chosen 20 seconds later.
	/// </summary>
	public void MissionAccomplished(){
		
		if(loading)	return;
		loading = true;
		if(!multiplayer){
		
			AddTime((ArrayList)missionTimes[missionNumber-1],(int)(Time.time - tiempo));
			SaveTime(missionNumber, (ArrayList)missionTimes[missionNumber-1]);
			if(missionNumber > SmartFoxManager.maxMission)
				SmartFoxManager.maxMission = missionNumber;
		
			Invoke("PickAScreen",20);
		}
		else
			screenManager.DisableMe( LanguageScript.getLanguage("YouWin") );
		warnings.setText( LanguageScript.getLanguage("MissionAccomplished"), Color.white, 3 );
	}
	
	
	
	public void SetScreenManagerScript(SetScreen mv){
		screenManager = mv;
	}
	
	/// <summary>
	/// Clears the loading guard and hides the intro. It then adds the autobot, multiplayer or
	/// mission scene, and starts the run timer.
	/// </summary>
	public void SceneLoaded(){
		loading = false;
		missionIntro.SetActiveRecursively(false);
		if(SmartFoxManager.autoBot){
			centeredText.SetText("AutoBot!");
		}
		else if(multiplayer)	{
			Application.LoadLevelAdditive("Multiplayer");
		}
		else{
			switch(missionNumber){
				case 1: Debug.Log("loading dm1");Application.LoadLevelAdditive("DM1");	Debug.Log("Loaded dm1");centeredText.SetText( LanguageScript.getLanguage("MissionOneTitle")); break;
				case 2: Application.LoadLevelAdditive("DM2");	centeredText.SetText( LanguageScript.getLanguage("MissionTwoTitle"));break;
				case 3: Application.LoadLevelAdditive("DM3");	centeredText.SetText( LanguageScript.getLanguage("MissionThreeTitle"));break;
				case 4: Application.LoadLevelAdditive("DM4");	centeredText.SetText( LanguageScript.getLanguage("MissionFourTitle"));	break;
				case 5: Application.LoadLevelAdditive("DM5");	centeredText.SetText( LanguageScript.getLanguage("MissionFiveTitle"));break;
				case 6: Application.LoadLevelAdditive("DM6");	centeredText.SetText( LanguageScript.getLanguage("MissionSixTitle"));	break;
				case 7: Application.LoadLevelAdditive("DM7");	centeredText.SetText( LanguageScript.getLanguage("MissionSevenTitle"));break;
			}
		}
		centeredText.gameObject.active = true;
		centeredText.ManualStart();
		tiempo = Time.time;
		HideMainMessage();
	}
	
	private int CalcWidth(int width){
		return width;
	}
	private int CalcHeight(int height){
		return height;
	}
	public void LoadGame(){
		Debug.Log("Loading basescene");
		Application.LoadLevelAdditive("BaseScene");	
		Debug.Log("Loaded basescene");
	}
	
	public void CleanRotatingCamera(bool left){
		Debug.Log("cleaning rotating camera");
		mainMenu.airplaneSelection.CleanRotatingCamera();
		singlePlayerChooseAirplane = false;
		// Left selects airplane 0 and right selects 1; BaseScene loads 1 second later.
		if(left){
			Debug.Log("left");
			SmartFoxManager.airplaneIndex = 0;
				
		}
		else{
			Debug.Log("right");
			SmartFoxManager.airplaneIndex = 1;
		}
		Invoke("LoadGame",1);
	}
	public void HideMainMessage(){
		screenManager.StartGame();
	}
}
