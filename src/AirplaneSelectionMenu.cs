/*
 * Drives a plane-selection screen. OnEnable builds two fixed lists of AirplaneInfo (friends and
 * enemies) once, localizes the labels and calls SelectPlane. SelectPlane copies the entry at
 * resourceIndex into the static airplane field, fills the title, price and rank labels, and spawns
 * that plane's model on the platform through LoadFromCache. NextButton and PrevButton move
 * resourceIndex and reselect. OnGUI draws stat stars with upgrade buttons and purchase
 * confirmation boxes that send SmartFox extension requests, and sets the continue button text that
 * ContinueButtonPressed later branches on. The static singlePlayer flag decides which path each
 * method takes.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System;

public class AirplaneSelectionMenu : MonoBehaviour{
	public GameObject menuBackground;
	
	public GUISkin myskin;
	public Color requiredColor;
	public Color okColor;
	public GameObject rotationCamera;
	public GameObject lockedLabel;
	public MissionManager mmanager;
	/// <summary>
	/// Prefab names; LoadPlane loads "pre" plus the entry chosen by an AirplaneInfo's indexArray.
	/// </summary>
	public string[] airplanesST;
	
	public Transform platform;
	public SpriteText title;
	public SpriteText titlebg;
	
	public SpriteText typetl;
	public SpriteText typebgtl;
	public SpriteText type;
	public SpriteText typebg;
	
	public SpriteText maxSpeed;
	public SpriteText maxSpeedbg;
	public SpriteText endurance;
	public SpriteText endurancebg;
	public SpriteText ammo;
	public SpriteText ammobg;
	public SpriteText price;
	public SpriteText pricebg;
	public SpriteText youhave;
	public SpriteText youhavebg;
	public SpriteText youhavelb;
	public SpriteText youhavelbbg;
	public SpriteText pricelb;
	public SpriteText pricelbbg;
	public SpriteText requires;
	public SpriteText requiresbg;
	public SpriteText requireslb;
	public SpriteText requireslbbg;
	
	public UIButton left;
	public UIButton right;
	public UIButton continueButton;
	public UIButton purchaseButton;
	
	public int displayingIndex;
	/// <summary>
	/// The spawned model on the platform; it is replaced on each selection and destroyed on
	/// disable.
	/// </summary>
	public GameObject displayingObject;
	public Texture2D goldStar;
	public Texture2D greyStar;
	/// <summary>
	/// Static so it keeps the current selection across instances; SelectPlane sets it and OnGUI,
	/// SendNetworkConnection and ContinueButtonPressed read it.
	/// </summary>
	public static AirplaneInfo airplane = null;
	
	/// <summary>
	/// Stats for one plane. In multiplayer with a nonzero idaviones, values come from
	/// SmartFoxManager.characteristics at the slot returned by findIndex. Otherwise the constructor
	/// arguments are used.
	/// </summary>
	public class AirplaneInfo{
		
		private AirplaneSelectionMenu menu;
		/// <summary>
		/// Index into airplanesST that selects the model to spawn.
		/// </summary>
		public int indexArray;
		public ISFSObject characteristics;
		
		public int minRank;
		public string name;
		public int speed;	
		public int maxSpeed;
		public int endurance;
		public int maxEndurance;
		public int armament;
		public int maxArmament;
		public string type;
		public int price;
		/// <summary>
		/// Slot in SmartFoxManager.characteristics and SmartFoxManager.bought for this plane.
		/// </summary>
		public int index;
		
		public bool bought;
		/// <summary>
		/// Set when the "buy" request is sent. OnGUI clears it once SmartFoxManager.bought[index]
		/// is no longer -1.
		/// </summary>
		public bool pendingPurchase;
		/// <summary>
		/// Set when "buyCharacteristic" is sent, which hides the Up buttons. UpdateCharacteristics
		/// clears it.
		/// </summary>
		public bool pendingUpgrade;
		public int idaviones;
		
		public AirplaneInfo(AirplaneSelectionMenu menu, int indexArray, int idaviones, string name, string type, int speed, int endurance, int armament){
			this.menu = menu;
			this.indexArray = indexArray;
			this.idaviones = idaviones;
			// In the server branch the speed, endurance and armament arguments are ignored. In the
			// other branch price and minRank stay 0, and current equals max, so every star is gold
			// and DrawStarLine never offers an upgrade.
			if (!singlePlayer && idaviones != 0){
				int index = SmartFoxManager.findIndex(idaviones);
				this.index = index;
				UpdateCharacteristics();
				
				// Replaced with the server's id, which the buy and airplane requests then send.
				this.idaviones = characteristics.GetInt("idaviones");
				this.minRank = characteristics.GetInt("minRankId");
				this.price = characteristics.GetInt("price");
				
				// A "usuario" of -1 marks the plane as not owned.
				this.bought = characteristics.GetInt("usuario") != -1;
				
				this.name = name;
				this.type = type;
				
			}
			else {
				this.bought = true;
				this.name = name;
				this.speed = maxSpeed = speed;
				this.endurance = maxEndurance = endurance;
				this.armament = maxArmament = armament;
				this.type = type;
				
			}
		}
		
		/// <summary>
		/// Re-reads stats from the shared server object, so it can be called again after an upgrade
		/// completes. It also refreshes the savings labels, so the menu's labels must exist. It
		/// does nothing for single-player or id-0 planes.
		/// </summary>
		public void UpdateCharacteristics(){
			if (!singlePlayer && idaviones != 0){
			this.pendingUpgrade = false;
				this.characteristics = SmartFoxManager.characteristics.GetSFSObject(index);
			
				this.speed = characteristics.GetInt("speed");
				this.maxSpeed = characteristics.GetInt("maxspeed");
				this.endurance = characteristics.GetInt("man");
				this.maxEndurance = characteristics.GetInt("maxman");
				this.armament = characteristics.GetInt("arm");
				this.maxArmament = characteristics.GetInt("maxarm");
				
				// With the "#,#" format, 1234567 shows as 1,234,567 in an invariant-style culture,
				// and 0 gives an empty string.
				menu.youhavelb.Text = SmartFoxManager.savings.ToString("#,#");
				menu.youhavelbbg.Text = SmartFoxManager.savings.ToString("#,#");
			}
		}
	}
	
	/// <summary>
	/// Static, so it outlives disabling. ActivateSinglePlayer and ActivateWithTeam set it, and
	/// OnEnable, SelectPlane, ShowArrows, NextButton and OnGUI branch on it.
	/// </summary>
	public static bool singlePlayer;
	/// <summary>
	/// Opens the characteristic-upgrade dialog in OnGUI; confirmCharacteristic holds which stat
	/// ("speed", "man" or "arm").
	/// </summary>
	public bool confirmPurchase;
	/// <summary>
	/// Opens the plane purchase dialog, which OnGUI checks before confirmPurchase.
	/// </summary>
	public bool confirmAirplanePurchase;
	public string confirmCharacteristic = null;
	
	public AirplaneInfo[] friends;
	public AirplaneInfo[] enemies;
	/// <summary>
	/// Index into friends or enemies; in single player it only takes 0 or 1.
	/// </summary>
	public int resourceIndex;
	public bool isFriend = true;
	
	public GUIText loading;
	public GameObject backgroundToKill; 
	private bool pressedContinue = false;
	
	
	void Awake(){
		// OnGUI uses fixed Rects only, so Unity's layout pass is skipped.
		useGUILayout = false;
	}
	
	/// <summary>
	/// Rebuilds labels and the model for resourceIndex. It hides the continue button first; OnGUI
	/// shows it again when the selection allows.
	/// </summary>
	void SelectPlane(){
		
		if (continueButton.gameObject.active) continueButton.gameObject.SetActiveRecursively(false);
		// Saved so OnEnable can restore the selection in multiplayer.
		PlayerPrefs.SetInt("resourceIndex", resourceIndex);
		PlayerPrefs.Save();
		
		ShowArrows();
		
		if (singlePlayer){
			requires.gameObject.SetActiveRecursively(false);
			requiresbg.gameObject.SetActiveRecursively(false);
			requireslb.gameObject.SetActiveRecursively(false);
			requireslbbg.gameObject.SetActiveRecursively(false);
			
			// Single player offers two planes. Index 0 shows friends[0], and index 1 shows
			// enemies[1] with a locked or captured suffix depending on trial mode.
			if (resourceIndex == 0){
				airplane = friends[resourceIndex];
				title.Text = airplane.name; titlebg.Text = airplane.name; pricelb.Text = airplane.price.ToString("#,#");
				LoadFromCache(0, true);
			}
			else{
				airplane = enemies[resourceIndex];
				title.Text = airplane.name + (SmartFoxManager.trialMode ? LanguageScript.getLanguage("LockedNL", title) : LanguageScript.getLanguage("Captured", title));
				titlebg.Text = airplane.name + (SmartFoxManager.trialMode ? LanguageScript.getLanguage("LockedNL", titlebg) : LanguageScript.getLanguage("Captured", titlebg));
				pricelb.Text = airplane.price.ToString("#,#");
				LoadFromCache(1, false);
			}
			pricelbbg.Text = pricelb.Text;
		}
		else{
			youhavelb.Color = okColor;
	
			if (isFriend){
				airplane = friends[resourceIndex];
			}
			else {
				airplane = enemies[resourceIndex];
			}
			
			title.Text = airplane.name;
			pricelb.Text = airplane.bought ? LanguageScript.getLanguage("InHangar", pricelb) : airplane.price.ToString("#,#");
			
			pricelbbg.Text = airplane.bought ? LanguageScript.getLanguage("InHangar", pricelbbg) : airplane.price.ToString("#,#");
			
			// When the player's rank is too low, the requirement is shown. A minRank above 32
			// shows "Available Soon"; otherwise the rank name and number, e.g. minRank 12 gives
			// "<rank name> (12)".
			if (airplane.minRank > SmartFoxManager.rankId){
				if (airplane.minRank > 32){
					requireslb.Text = "Available Soon";
				}
				else{
					requireslb.Text = Ranks.getRankName(airplane.minRank) + " (" + airplane.minRank + ")";
				}
				requireslbbg.Text = requireslb.Text;
				// Visibility is only toggled when it changes.
				if (!requires.gameObject.active){
					requires.gameObject.SetActiveRecursively(true);
					requiresbg.gameObject.SetActiveRecursively(true);
					requireslb.gameObject.SetActiveRecursively(true);
					requireslbbg.gameObject.SetActiveRecursively(true);
				}
			}
			else if (requires.gameObject.active){ 
				requires.gameObject.SetActiveRecursively(false);
				requiresbg.gameObject.SetActiveRecursively(false);
				requireslb.gameObject.SetActiveRecursively(false);
				requireslbbg.gameObject.SetActiveRecursively(false);
			}
			// Uses the same list and index as the airplane field, so the model matches the labels.
			LoadFromCache(resourceIndex, isFriend);
			titlebg.Text = title.Text;
		}
	}
	
	/// <summary>
	/// Hides the price, savings and requirement labels because single-player planes have no cost or
	/// rank.
	/// </summary>
	public void ActivateSinglePlayer(){
		menuBackground.SetActiveRecursively(false);
		
		singlePlayer = true;
		isFriend = true;
		rotationCamera.SetActiveRecursively(true);
		
		pricelb.gameObject.SetActiveRecursively(false);
		pricelbbg.gameObject.SetActiveRecursively(false);
		price.gameObject.SetActiveRecursively(false);
		pricebg.gameObject.SetActiveRecursively(false);
		youhave.gameObject.SetActiveRecursively(false);
		youhavebg.gameObject.SetActiveRecursively(false);
		youhavelb.gameObject.SetActiveRecursively(false);
		youhavelbbg.gameObject.SetActiveRecursively(false);
		requires.gameObject.SetActiveRecursively(false);
		requiresbg.gameObject.SetActiveRecursively(false);
		requireslb.gameObject.SetActiveRecursively(false);
		requireslbbg.gameObject.SetActiveRecursively(false);
		if (lockedLabel.active) lockedLabel.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// team true browses friends, false browses enemies; the savings labels are refreshed from the
	/// server value.
	/// </summary>
	public void ActivateWithTeam(bool team){
		menuBackground.SetActiveRecursively(false);
		singlePlayer = false;
		isFriend = team;
		youhavelb.Text = SmartFoxManager.savings.ToString("#,#");
		youhavelbbg.Text = SmartFoxManager.savings.ToString("#,#");
		
		rotationCamera.SetActiveRecursively(true);
		if (lockedLabel.active) lockedLabel.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Scales a GUITexture inset from a 480x320 reference to the real screen. On 960x640, an inset
	/// of (10, 10, 50, 20) becomes (20, 20, 100, 40).
	/// </summary>
	void transposeTransform(GUITexture change){
		if (change == null) return;
		float width = ((float)Screen.width)/480;
		float height = ((float)Screen.height)/320;
		change.pixelInset = new Rect(change.pixelInset.x * width, change.pixelInset.y * height, change.pixelInset.width * width, change.pixelInset.height * height);
	}
	
	/// <summary>
	/// Called by name through Invoke a second after spawning. It only acts when rankId is 31 and
	/// the model has a PropellerManager.
	/// </summary>
	public void ChangeTexture(){
		if (SmartFoxManager.rankId == 31 && displayingObject != null && displayingObject.GetComponentInChildren<PropellerManager>() != null)
			displayingObject.GetComponentInChildren<PropellerManager>().ChangeTexture();
	}
	
	/// <summary>
	/// The old model is destroyed immediately so only one stays on the platform. The new one is
	/// placed at the platform with only its yaw, and parented so it turns with it. Its rigidbody is
	/// removed so physics does not move it. index selects the list entry, whose indexArray then
	/// selects the prefab name.
	/// </summary>
	private void LoadFromCache(int index, bool friend){
		Debug.Log ("loading from cache:" + index + " friend:" + friend);
		if (displayingObject != null) DestroyImmediate(displayingObject);
		if (friend){
			displayingObject = (GameObject)Instantiate(LoadPlane(airplanesST[friends[index].indexArray]), platform.position, Quaternion.Euler(0, platform.rotation.eulerAngles.y, 0));
			displayingObject.transform.parent = platform;
			Destroy(displayingObject.rigidbody);
		}
		else{
			displayingObject = (GameObject)Instantiate(LoadPlane(airplanesST[enemies[index].indexArray]), platform.position, Quaternion.Euler(0, platform.rotation.eulerAngles.y, 0));
			displayingObject.transform.parent = platform;
			Destroy(displayingObject.rigidbody);
			// This delayed texture change applies only to the enemy with indexArray 9 and only
			// when rankId is 31.
			if (SmartFoxManager.rankId == 31 && enemies[index].indexArray == 9)
				Invoke ("ChangeTexture", 1f);
		}
	}
	
	/// <summary>
	/// Returns null when SmartFoxManager.assets has not been loaded.
	/// </summary>
	GameObject LoadPlane(string name){
		if (SmartFoxManager.assets != null)
			return (GameObject)SmartFoxManager.assets.Load("pre" + name);
		return null;
	}
	
	private void LoadFromCache(int index){
		LoadFromCache(index, isFriend);
	}
	
	/// <summary>
	/// Single player always starts at index 0; multiplayer restores the saved index. Both lists
	/// hold five entries, so a saved value from 0 to 4 fits either one.
	/// </summary>
	void OnEnable(){
		resourceIndex = singlePlayer?0:PlayerPrefs.GetInt("resourceIndex", 0);
		if (lockedLabel.active) lockedLabel.SetActiveRecursively(false);
		
		// The lists are built only on the first enable, so bought and pending flags persist across
		// enables. In multiplayer, each entry with a nonzero id needs
		// SmartFoxManager.characteristics to be filled by then.
		if (friends == null){
			friends = new AirplaneInfo[]{
				new AirplaneInfo(this, 0, 0, "Sopwith Camel F.1", "Fighter", 2, 3, 2),
				new AirplaneInfo(this, 7, 7, "Nieport XI", "Fighter", 2, 2, 3),
				new AirplaneInfo(this, 3, 3, LanguageScript.getLanguage("Spad"), "Fighter", 3, 2, 3),
				new AirplaneInfo(this, 4, 4, "Nieport XVII", "Fighter", 2, 3, 4),
				new AirplaneInfo(this, 8, 8, "SE5a", "Fighter", 2, 3, 4)
			};
			
			enemies = new AirplaneInfo[]{
				new AirplaneInfo(this, 2, 0, "Fokker Dr.I", "Fighter", 2, 3, 2),
				new AirplaneInfo(this, 1, 1, LanguageScript.getLanguage("RedBaron"), "Fighter", 3, 2, 3),
				new AirplaneInfo(this, 6, 6, "Fokker E.III", "Fighter", 2, 3, 4),
				new AirplaneInfo(this, 5, 5, "Albatros D.III", "Fighter", 2, 3, 4),
				new AirplaneInfo(this, 9, 9, "Albatros D.V", "Fighter", 2, 3, 4)
			};
		}
		
		typetl.Text = LanguageScript.getLanguage("Type", typetl);
		typebgtl.Text = LanguageScript.getLanguage("Type", typebgtl);
		type.Text = LanguageScript.getLanguage("Fighter", type);
		typebg.Text = LanguageScript.getLanguage("Fighter", typebg);
		ammo.Text = LanguageScript.getLanguage("Armament", ammo);
		ammobg.Text = LanguageScript.getLanguage("Armament", ammobg);
		endurance.Text = LanguageScript.getLanguage("Maneuver", endurance);
		endurancebg.Text = LanguageScript.getLanguage("Maneuver", endurancebg);
		
		maxSpeed.Text = LanguageScript.getLanguage("MaxSpeed", maxSpeed);
		maxSpeedbg.Text = LanguageScript.getLanguage("MaxSpeed", maxSpeedbg);
		
		price.Text = LanguageScript.getLanguage("Price", price);
		pricebg.Text = LanguageScript.getLanguage("Price", pricebg);
		youhave.Text = LanguageScript.getLanguage("YouHave", youhave);
		youhavebg.Text = LanguageScript.getLanguage("YouHave", youhavebg);
	
		// Runs after the labels are localized so SelectPlane's text is not overwritten.
		SelectPlane();
		goldStar = (Texture2D)Resources.Load("goldenstar");
		greyStar = (Texture2D)Resources.Load("greystar");
		
		gameObject.active = true; platform.gameObject.SetActiveRecursively(true);
	}
	
	
	
	/// <summary>
	/// Swaps the star textures for 1x1 blanks, then hides the platform and destroys the model.
	/// OnEnable loads the textures again.
	/// </summary>
	void OnDisable(){
		if (goldStar != null) goldStar = new Texture2D (1, 1);
		if(greyStar != null) greyStar = new Texture2D (1, 1);
		platform.gameObject.SetActiveRecursively(false);
		if (displayingObject != null){ DestroyImmediate(displayingObject); displayingObject = null; }
		gameObject.active = false;
	}
	
	/// <summary>
	/// The left arrow is hidden at index 0. The right arrow is hidden at the last entry of the
	/// active list, or at index 1 in single player.
	/// </summary>
	void ShowArrows(){
		if (resourceIndex > 0)
			left.gameObject.SetActiveRecursively(true);
		else
			left.gameObject.SetActiveRecursively(false);
		
		if (!singlePlayer && isFriend && resourceIndex == friends.Length - 1)
			right.gameObject.SetActiveRecursively(false);
		else if (!singlePlayer && !isFriend && resourceIndex == enemies.Length - 1)
			right.gameObject.SetActiveRecursively(false);
		else if (singlePlayer && resourceIndex == 1)
			right.gameObject.SetActiveRecursively(false);
		else right.gameObject.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Clamped to the last entry, e.g. with five friends index 4 stays 4; NextButton and PrevButton
	/// both hand off to SelectPlane.
	/// </summary>
	public void NextButton(){
		GameManager.PlayClick();
		if (!singlePlayer && isFriend)
			resourceIndex = Mathf.Min(resourceIndex + 1, friends.Length - 1);
		else if (!singlePlayer && !isFriend)
			resourceIndex = Mathf.Min(resourceIndex + 1, enemies.Length - 1);
		else if (singlePlayer)
			resourceIndex = Mathf.Min(resourceIndex + 1, 1);
		SelectPlane();
	}
	
	public void PrevButton(){
		GameManager.PlayClick();
		resourceIndex = Mathf.Max(0, resourceIndex - 1);
		SelectPlane();
	}
	
	/// <summary>
	/// Stars start 30 units right of the max-speed label's right edge, converted to the 480-wide
	/// reference. They are drawn 25 apart, with the first golden ones gold. The Up button follows
	/// the row when the stat is not full, the plane is owned, savings cover price/2.5 (a 1000 price
	/// needs 400) and no upgrade is pending.
	/// </summary>
	void DrawStarLine(string characteristic, float y, int golden, int max){
		
		float x = Camera.mainCamera.WorldToScreenPoint(maxSpeed.transform.TransformPoint(maxSpeed.BottomRight)).x * 480 / Screen.width + 30f;
		for (int i = 0; i < max; i++){
			GUI.DrawTexture(new Rect(x, y, 18.25f, 19.75f), i < golden? goldStar : greyStar);
			x += 25;
		}
		if (golden != max && airplane.bought && airplane.price/2.5f <= SmartFoxManager.savings && !airplane.pendingUpgrade){
			if (GUI.Button(new Rect(x, y, 30, 20), "Up")){
				confirmCharacteristic = characteristic;
				confirmPurchase = true;
			}
		}
	}
	
	
	
	/// <summary>
	/// Shows one of three modes: plane purchase dialog, stat upgrade dialog, or the normal screen.
	/// For Japanese, the skin font is swapped and then restored at the end.
	/// </summary>
	public void OnGUI(){
		SmartFoxManager.BeginGUI();
		Font previousFont = myskin.font;
		if (LanguageScript.defaultLanguage == "jp")
			myskin.font = (Font)Resources.Load("cinecaption_Smaller");
		
		GUI.skin = myskin;
		
		if (confirmAirplanePurchase){
			if (continueButton.gameObject.active) continueButton.gameObject.SetActiveRecursively(false);
			GUI.Box(new Rect(SmartFoxManager.Instance.CalcWidth(100), SmartFoxManager.Instance.CalcHeight(120), 280, 130), LanguageScript.getLanguage("ItWillCost") + " " + airplane.price + LanguageScript.getLanguage("Proceed"));
			
			if (GUI.Button(new Rect(SmartFoxManager.Instance.CalcWidth(250), SmartFoxManager.Instance.CalcHeight(200), 80, 40), LanguageScript.getLanguage("Cancel"))){
				confirmAirplanePurchase = false;
			}
			
			if (GUI.Button(new Rect(SmartFoxManager.Instance.CalcWidth(150), SmartFoxManager.Instance.CalcHeight(200), 80, 40), LanguageScript.getLanguage("Ok"))){
				// The purchase is marked pending before the request goes out. The normal screen
				// then shows "Buying" until the server updates SmartFoxManager.bought.
				airplane.pendingPurchase = true;
				confirmAirplanePurchase = false;
				
				Debug.Log("buying:" + airplane.idaviones);
				ISFSObject data = new SFSObject();
				data.PutInt("idaviones", airplane.idaviones);
				
				SmartFoxManager.Connection.Send(new ExtensionRequest("buy", data));
			}
		}
		
		else if (confirmPurchase){
			if (continueButton.gameObject.active) continueButton.gameObject.SetActiveRecursively(false);
			// The cost shown is rounded, e.g. price 1001 gives 400.4, shown as 400.
			GUI.Box(new Rect(SmartFoxManager.Instance.CalcWidth(100), SmartFoxManager.Instance.CalcHeight(120), 280, 130), LanguageScript.getLanguage("ItWillCost") + " " + Mathf.RoundToInt(airplane.price/2.5f) + LanguageScript.getLanguage("Proceed"));
			
			if (GUI.Button(new Rect(SmartFoxManager.Instance.CalcWidth(250), SmartFoxManager.Instance.CalcHeight(200), 80, 40), LanguageScript.getLanguage("Cancel"))){
				confirmPurchase = false;
				confirmCharacteristic = null;
			}
			
			if (GUI.Button(new Rect(SmartFoxManager.Instance.CalcWidth(150), SmartFoxManager.Instance.CalcHeight(200), 80, 40), LanguageScript.getLanguage("Ok"))){
				airplane.pendingUpgrade = true;
				confirmPurchase = false;
				
				ISFSObject data = new SFSObject();
				data.PutInt("idaviones", airplane.idaviones);
				data.PutUtfString("characteristic", confirmCharacteristic);
				
				SmartFoxManager.Connection.Send(new ExtensionRequest("buyCharacteristic", data));
			}
		}
		else{	        
			if (airplane != null){
				// Screen y counts from the bottom and GUI y from the top. The label's top is
				// scaled to the 320-high reference and subtracted from 315.
				DrawStarLine("speed", 315f - Camera.mainCamera.WorldToScreenPoint(maxSpeed.transform.TransformPoint(maxSpeed.TopLeft)).y * 320/Screen.height, airplane.speed, airplane.maxSpeed);
				DrawStarLine("man", 315f - Camera.mainCamera.WorldToScreenPoint(endurance.transform.TransformPoint(endurance.TopLeft)).y * 320/Screen.height, airplane.endurance, airplane.maxEndurance);
				DrawStarLine("arm", 315f - Camera.mainCamera.WorldToScreenPoint(ammo.transform.TransformPoint(ammo.TopLeft)).y * 320/Screen.height, airplane.armament, airplane.maxArmament);
			}
		
			// Sets the continue button from ownership, pending purchase, rank and savings, in that
			// order of priority.
			if (!singlePlayer){
				purchaseButton.gameObject.SetActiveRecursively(true);
				if (airplane.bought){
					// In trial mode only the first entry can be selected even when owned.
					if (!SmartFoxManager.trialMode || resourceIndex <= 0){
						if (lockedLabel.active) lockedLabel.SetActiveRecursively(false);
						if (!continueButton.gameObject.active) continueButton.gameObject.SetActiveRecursively(true);
						continueButton.Text = LanguageScript.getLanguage("Select");
					}
				
					// Integer division: with price 1000, savings below 333 turn the savings label
					// to requiredColor.
					if (airplane.price / 3 > SmartFoxManager.savings){
						if (youhavelb.Color != requiredColor)
							youhavelb.Color = requiredColor;
					}
				}
				else if (airplane.pendingPurchase){
					if (!continueButton.gameObject.active) continueButton.gameObject.SetActiveRecursively(true);
					continueButton.Text = LanguageScript.getLanguage("Buying");
					
					// SmartFoxManager.bought is filled by the server; -1 means the purchase has
					// not arrived yet.
					if (SmartFoxManager.bought[airplane.index] != -1){
						airplane.pendingPurchase = false;
						airplane.bought = true;
						pricelb.Text = LanguageScript.getLanguage("InHangar");
						pricelbbg.Text = LanguageScript.getLanguage("InHangar");
						youhavelb.Text = SmartFoxManager.savings.ToString("#,#");
						youhavelbbg.Text = SmartFoxManager.savings.ToString("#,#");
					}
				}
				else if (airplane.minRank > SmartFoxManager.rankId){
					if (!lockedLabel.active) lockedLabel.SetActiveRecursively(true);
				
					if (airplane.price > SmartFoxManager.savings){
						if (youhavelb.Color != requiredColor)
							youhavelb.Color = requiredColor;
					}
				}
				else if (airplane.price <= SmartFoxManager.savings){
					if (lockedLabel.active) lockedLabel.SetActiveRecursively(false);
					if (!continueButton.gameObject.active) continueButton.gameObject.SetActiveRecursively(true);
					continueButton.Text = LanguageScript.getLanguage("Buy");
				}
				else{
					if (airplane.price > SmartFoxManager.savings){
						if (youhavelb.Color != requiredColor)
							youhavelb.Color = requiredColor;
					}
				}
			}
			else{
				purchaseButton.gameObject.SetActiveRecursively(false);
				// In trial mode the second single-player plane shows the locked label instead of
				// Select.
				if (resourceIndex != 1 || !SmartFoxManager.trialMode){
					if (lockedLabel.active) lockedLabel.SetActiveRecursively(false);
					if (!continueButton.gameObject.active) continueButton.gameObject.SetActiveRecursively(true);
					continueButton.Text = LanguageScript.getLanguage("Select");
				}
				else if (!lockedLabel.active) lockedLabel.SetActiveRecursively(true);
			}
		}
		
		GUI.skin = null;
		myskin.font = previousFont;
		SmartFoxManager.EndGUI();
		// This call runs on every OnGUI pass.
		AdMobAndroidAdapter.destroyBanner();
	}
	
	/// <summary>
	/// At index 0 the "o" value is "0" for friends or "2" for enemies. Otherwise it is the selected
	/// plane's idaviones as text.
	/// </summary>
	public void SendNetworkConnection(){
		if (SmartFoxManager.trialMode) AdMobAndroidAdapter.destroyBanner();
		
		ISFSObject data = new SFSObject();
		if (resourceIndex == 0){
			data.PutUtfString("o", isFriend?"0":"2");
		}
		else {
			data.PutUtfString("o", "" + airplane.idaviones);
		}
		
		SmartFoxManager.Connection.Send(new ExtensionRequest("airplane", data));
		SmartFoxManager.Log("sending network connection resource:" + resourceIndex + " id:" + airplane.idaviones);
	}
	
	/// <summary>
	/// The branch depends on the localized button text that OnGUI set. The flag is cleared at the
	/// end of the same call, so it only blocks re-entry while the call is running.
	/// </summary>
	public void ContinueButtonPressed(){
		if (pressedContinue) return;
		pressedContinue = true;
		if (!singlePlayer){
			if (airplane.bought){
				loading.active = true;
				backgroundToKill.SetActiveRecursively(false);
				if (SmartFoxManager.trialMode){
					AdMobAndroidAdapter.DisplayLoadingAd(loading);
					// In trial mode the request waits 20 seconds behind a loading ad; otherwise it
					// waits 1 second.
					Invoke ("SendNetworkConnection", 20);
				}
				else Invoke ("SendNetworkConnection", 1);
				CleanRotatingCamera();
			}
			else if (continueButton.Text == LanguageScript.getLanguage("Buy")){
				confirmAirplanePurchase = true; 
			}
		}
		else if (continueButton.Text == LanguageScript.getLanguage("Select")){
			loading.active = true;
			backgroundToKill.SetActiveRecursively(false);
			// Single player hands off to MissionManager, passing whether the friendly plane (index
			// 0) was chosen.
			mmanager.CleanRotatingCamera(resourceIndex == 0);
		}
		pressedContinue = false;
		SmartFoxManager.Log("saliendo continuepress");
	}
	
	public void CleanRotatingCamera(){
		SmartFoxManager.Log("cleaningrotating camera");
		if (rotationCamera.active){ 
			rotationCamera.SetActiveRecursively(false);
			SmartFoxManager.Log("rotating camera cleaned");
		}
	}
}
