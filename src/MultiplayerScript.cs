/*
 * Sets up a multiplayer match when the scene loads. It links the networked airplane to this
 * script, the zeppelin, the spawns and the carriers, resets bombs and starts the network. It then
 * shows the first unseen tutorial panel and picks the game type from SmartFoxManager flags.
 * RestartAirplane later reattaches the airplane HUD and refills the weapons before the network
 * restart.
 */
using UnityEngine;

using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Entities.Variables;

public class MultiplayerScript : MonoBehaviour
{
    private NetworkAirplane network;
    public ZeppelinMultiplayerMove zeppelin;
    private MissionManager mmanager;
    public CustomHudManager hudManager;
    public MovingAirplane movingAirplane;
    public Transform[] spawns;
    public FriendsDescription friendsDescription;
    public HangarsDescription hangarsDescription;
    public CarriersDescription carriersDescription;
    public BombCarriersDescription bombCarriersDescription;
    public ZepDescription zepDescription;
    public DogfightDescription dogfightDescription;

    public void Awake ()
	{
        SmartFoxManager.displayKeyboard = false;
		SmartFoxManager.hangarsEnabled = true;
		network = (NetworkAirplane)GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane));
		mmanager = GameObject.Find("MissionManager").GetComponent<MissionManager>();
		
		movingAirplane = (MovingAirplane)GameObject.Find("airplane").GetComponent(typeof(MovingAirplane));
		hudManager = ((SetScreen)Camera.main.GetComponent(typeof(SetScreen))).hudManager;
		network.multiplayerScript = this;
		network.zeppelin = zeppelin;
		
		spawns = movingAirplane.spawns;
		network.carriers = movingAirplane.carriers;

		// The room's "zepBegins" variable is read when a local value is set or the room holds it;
		// -1 means no zeppelin start.
		if(SmartFoxManager.zepBegins!=-1 || SmartFoxManager.room.ContainsVariable("zepBegins")){
			SmartFoxManager.zepBegins = SmartFoxManager.room.GetVariable("zepBegins").GetIntValue();
			if(SmartFoxManager.zepBegins!=-1)
				network.BeginZeppelin();
		}

		movingAirplane.bombWeights = true;
		movingAirplane.numberOfBombs = movingAirplane.initNumberOfBombs; 
		network.BeginNetwork();
		
		// A PlayerPrefs key marks a panel as already seen; the friends panel comes first, and the
		// mode panel follows.
		if(!PlayerPrefs.HasKey("FriendsDescription"))
			friendsDescription.gameObject.active = true;
		else
			DisplayNextTutorial();

		// The precedence is all-vs-all, then bomb carriers, then carriers, then zeppelin, then
		// hangars, the same order DisplayNextTutorial uses.
		if(SmartFoxManager.allVsAll)
			SmartFoxManager.gameType = GameTypeEnum.AllvsAll;
		else if(SmartFoxManager.bombCarriers)
			SmartFoxManager.gameType = GameTypeEnum.BombCarriers;
		else if(SmartFoxManager.carrierBegins!=-1)//can be closed but not collected
			SmartFoxManager.gameType = GameTypeEnum.CaptureCarriers;
		else if(SmartFoxManager.zepBegins!=-1)//can be closed but not destroyed
		{
			// A player "type" of "b" attacks the zeppelin; any other value protects it.
			if(SmartFoxManager.Connection.MySelf.GetVariable("type").GetStringValue()=="b")
				SmartFoxManager.gameType = GameTypeEnum.BringDownZep;
			else
				SmartFoxManager.gameType = GameTypeEnum.ProtectZep;
		}
		else
			SmartFoxManager.gameType = GameTypeEnum.BombHangar;
	}
	
	/// <summary>
	/// Shows at most one unseen panel, for the current game mode.
	/// </summary>
	public void DisplayNextTutorial(){
		if(SmartFoxManager.allVsAll){
			if(!PlayerPrefs.HasKey("DogfightDescription"))
				dogfightDescription.gameObject.active = true;
		}else if(SmartFoxManager.bombCarriers){
			if(!PlayerPrefs.HasKey("BombCarriersDescription"))
				bombCarriersDescription.gameObject.active = true;
		}else if(SmartFoxManager.carrierBegins!=-1){
			if(!PlayerPrefs.HasKey("CarriersDescription"))
				carriersDescription.gameObject.active = true;
		}else if(SmartFoxManager.zepBegins!=-1){
			if(!PlayerPrefs.HasKey("ZepDescription"))
				zepDescription.gameObject.active = true;
		}else{
			if(!PlayerPrefs.HasKey("HangarsDescription"))
				hangarsDescription.gameObject.active = true;
		}
	}
	
	public void RestartAirplane(){
		movingAirplane.fireText = hudManager.airplaneHud.fireText;
		movingAirplane.leftJoystick = hudManager.airplaneHud.leftJoystick;
		movingAirplane.speedText = hudManager.airplaneHud.speedometer;
		movingAirplane.ChangeMovingCharacter(CustomHudManager.HudTypeEnum.airplaneHud);
		// One bomb, or none in a zeppelin game.
		if(SmartFoxManager.zepBegins==-1)
			movingAirplane.initNumberOfBombs = 1;
		else
			movingAirplane.initNumberOfBombs = 0;
		movingAirplane.bombWeights = true;
		movingAirplane.numberOfBombs = movingAirplane.initNumberOfBombs; 
		movingAirplane.numberOfFires = movingAirplane.initNumberOfFires; 
		network.RestartAirplane();
	}
}
