/*
 * Handles trial-mode menu controls, ads and the download of two asset bundles. Awake shows the
 * upgrade control only in trial mode, schedules an ad check, logs whether both bundle versions are
 * cached, and starts loadAssetBundle a second later. loadAssetBundle creates each download once in
 * static SmartFoxManager fields. It then polls itself every second until both finish or one
 * reports an error. On success the multiplayer and play captions are restored and the bundles are
 * stored in SmartFoxManager.assets and assetsScenes.
 */
using UnityEngine;

public class UpgradeButton : MonoBehaviour {

	public GameObject menuBackground;	
	public UIButton upgrade;
	public UIButton multiplayer;
	public UIButton playButton;
	private float beginTime=-1f;
	
	void Awake () {
		SmartFoxManager.Instance.RequirePurchaseRequest();
		// With no upgrade button assigned, this component's own object is toggled instead.
		if(upgrade!=null){
			Debug.Log("upgrade button was trial:"+SmartFoxManager.trialMode);
			upgrade.gameObject.SetActiveRecursively(SmartFoxManager.trialMode);
		}else{
			this.gameObject.SetActiveRecursively(SmartFoxManager.trialMode);
		}
		Invoke("DisplayAd",1);
		if(Caching.IsVersionCached(SmartFoxManager.assetLink, SmartFoxManager.assetVersion)){
			Debug.Log("el asset principal parece estar cargado correctamente");
		}else{
			Debug.Log("el asset principal NO CARGO");
		}
		if(Caching.IsVersionCached(SmartFoxManager.assetLinkScenes, SmartFoxManager.assetVersionScenes)){
			Debug.Log("las escenas parece estar cargado correctamente");
		}else{
			Debug.Log("las escenas NO CARGO");
		}
		// Both branches schedule the same load. The uncached one also sets the loading captions
		// when multiplayer is assigned.
		if(Caching.IsVersionCached(SmartFoxManager.assetLink, SmartFoxManager.assetVersion) && Caching.IsVersionCached(SmartFoxManager.assetLinkScenes, SmartFoxManager.assetVersionScenes)){
			Debug.Log("Loading scenes from cache");
			Invoke("loadAssetBundle",1);
		}else{
			Debug.Log("Something missing, downloading scenes");
			if(multiplayer!=null){
				// playButton must be assigned whenever multiplayer is, since it copies this
				// caption.
				multiplayer.Text = "0"+LanguageScript.getLanguage("PercentReady");
				playButton.Text = multiplayer.Text;
			}
			Invoke("loadAssetBundle",1);
		}
	}
	
	public void loadAssetBundle(){
		// Because the handles live in static fields, these null checks keep a single download per
		// bundle across calls and across menu instances.
		if(SmartFoxManager.wwwMainAssetBundle==null){
			SmartFoxManager.Log("creating instance");
			SmartFoxManager.wwwMainAssetBundle = WWW.LoadFromCacheOrDownload(SmartFoxManager.assetLink, SmartFoxManager.assetVersion);
		}
		if(SmartFoxManager.wwwMainAssetBundleScenes == null){
			SmartFoxManager.Log("creating instance");
			SmartFoxManager.wwwMainAssetBundleScenes = WWW.LoadFromCacheOrDownload(SmartFoxManager.assetLinkScenes, SmartFoxManager.assetVersionScenes);
		}
		// Without a multiplayer button, completion is never checked, and the method reschedules
		// itself every second.
		if(multiplayer!=null){
			SmartFoxManager.Log("progress:"+SmartFoxManager.wwwMainAssetBundle.progress);
			// Both downloads must report done before the captions revert and the bundle objects
			// are read.
			if((SmartFoxManager.wwwMainAssetBundle.isDone)&&(SmartFoxManager.wwwMainAssetBundleScenes.isDone)){
				multiplayer.Text = LanguageScript.getLanguage("Multiplayer");
				playButton.Text = LanguageScript.getLanguage("Practice");
				SmartFoxManager.Log("done loading asset bundle!");
                SmartFoxManager.assets = SmartFoxManager.wwwMainAssetBundle.assetBundle;
                SmartFoxManager.assetsScenes = SmartFoxManager.wwwMainAssetBundleScenes.assetBundle;
		Invoke("PlayMusic",1);
                // Test to check of the asset contains
                if(SmartFoxManager.assets.Contains("Assets/Texturas/missionScreens/m3screenshotBig"))
                {
                    Debug.Log("1contains:" + SmartFoxManager.assets.Contains("Assets/Texturas/missionScreens/m3screenshotBig"));
                }
                if(SmartFoxManager.assets.Contains("m3screenshotBig"))
                {
                    Debug.Log("2contains:" + SmartFoxManager.assets.Contains("m3screenshotBig"));
                }
                if(SmartFoxManager.assets.Contains("m3screenshotBig.png"))
                {
                    Debug.Log("3contains:" + SmartFoxManager.assets.Contains("m3screenshotBig.png"));
                }
                if(SmartFoxManager.assets.Contains("Assets/Texturas/missionScreens/m3screenshotBig.png"))
                {
                    Debug.Log("4contains:" + SmartFoxManager.assets.Contains("Assets/Texturas/missionScreens/m3screenshotBig.png"));
                }
                if(SmartFoxManager.assets.Contains("Assets/Texturas/missionScreens/m3screenshotBig.PNG"))
                {
                    Debug.Log("5contains:" + SmartFoxManager.assets.Contains("Assets/Texturas/missionScreens/m3screenshotBig.PNG"));
                }
                if(SmartFoxManager.assets.Contains("m3screenshotBig.PNG"))
                {
                    Debug.Log("6contains:" + SmartFoxManager.assets.Contains("m3screenshotBig.PNG"));
                }
                if(SmartFoxManager.assets.Contains("Texturas/missionScreens/m3screenshotBig.png"))
                {
                    Debug.Log("7contains:" + SmartFoxManager.assets.Contains("Texturas/missionScreens/m3screenshotBig.png"));
                }
                if(SmartFoxManager.assets.Contains("/AssetsTexturas/missionScreens/m3screenshotBig.png"))
                {
                    Debug.Log("8contains:" + SmartFoxManager.assets.Contains("/AssetsTexturas/missionScreens/m3screenshotBig.png"));
                }
				// This return, and the one in the error branch, are what end the once-per-second
				// polling.
				return;
			}else if(SmartFoxManager.wwwMainAssetBundle.error!=null || SmartFoxManager.wwwMainAssetBundleScenes.error!=null){
				Debug.Log("error:"+SmartFoxManager.wwwMainAssetBundle.error+" and "+SmartFoxManager.wwwMainAssetBundleScenes.error);
				multiplayer.Text = LanguageScript.getLanguage("Retry");
				playButton.Text = multiplayer.Text;
				return;
			}
		}
				
		// Still loading, so poll again in one second.
		Invoke("loadAssetBundle",1);
	}
	
	public void PlayMusic()
	{
		GameManager.PlayMusic();
	}
	
	/// <summary>
	/// On first activation this runs right after Awake, so DisplayAd is scheduled twice at startup.
	/// </summary>
	void OnEnable () {
		if(upgrade!=null){
			menuBackground.SetActiveRecursively(true);
			upgrade.gameObject.SetActiveRecursively(SmartFoxManager.trialMode);
		}else{
			this.gameObject.SetActiveRecursively(SmartFoxManager.trialMode);
		}
		Invoke("DisplayAd",1);
	}
	
	void OnDisable () {
		if(SmartFoxManager.trialMode)AdMobAndroidAdapter.destroyBanner();
	}
	
	public void DisplayAd() {
		// Ads show only in trial mode, while settings are not being asked for, and once the stored
		// "disclaimer" value equals 4. The default 0 suppresses them.
		if(SmartFoxManager.trialMode && !SmartFoxManager.Instance.askForSettings && PlayerPrefs.GetInt("disclaimer",0)==4) {
			AdMobAndroidAdapter.DisplayMiniAd();
		}
	}
}
