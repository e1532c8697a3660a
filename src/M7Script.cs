/*
 * Runs the mission's win and loss checks. Start clears the player's bombs and gathers the enemy
 * hangars, and the first Update scatters two fighters, collects the player's own hangars and gives
 * both fighters the hangar waypoints. After that, every frame declares victory when all four
 * fighters and the airship have crashed, and defeat once every player hangar is destroyed, pruning
 * destroyed hangars from both lists.
 */
using UnityEngine;
using System.Collections;

public class M7Script : MonoBehaviour {

	private WarningMessages warnings;
	
	private MissionManager missionManager;
	
	
	public SeekSteer s1, s2, s3, s4;
	
	public ZepellinWay zeppelin;
	
	private bool displayed = false;
	
	private bool loaded;


	public ArrayList myHangars = new ArrayList();

	public ArrayList hangars = new ArrayList();
		
	
	// Use this for initialization
	void Start () {
		
		missionManager = (MissionManager) GameObject.Find("MissionManager").GetComponent(typeof(MissionManager));
		
		warnings = missionManager.warnings;
		
		
		MovingAirplane player = (MovingAirplane) GameObject.Find("airplane").GetComponent(typeof(MovingAirplane));
		
		player.initNumberOfBombs = 0;
		
		GameObject airport = (GameObject) missionManager.objectList["airportenemy"];
		
		// An inactive airport is switched on briefly because GetComponentsInChildren skips
		// inactive objects, then set back.
		bool wasActive = airport.active;
		
		if(!wasActive)
			airport.SetActiveRecursively(true);
		
		hangars.AddRange(airport.GetComponentsInChildren(typeof(HangarCollider)));
		
		if(!wasActive)
			airport.SetActiveRecursively(false);
		
	}
	
	// Update is called once per frame
	void Update () {
		// Runs once, on the first frame.
		if(!loaded){
			loaded = true;
			
			// Each fighter is shifted randomly by up to 1000 units on x and z; its height is
			// unchanged.
			s1.rigidbody.position = new Vector3(s1.rigidbody.position.x + Random.Range(-1000f, 1000f), s1.rigidbody.position.y, s1.rigidbody.position.z + Random.Range(-1000f, 1000f));
			s2.rigidbody.position = new Vector3(s2.rigidbody.position.x + Random.Range(-1000f, 1000f), s2.rigidbody.position.y, s2.rigidbody.position.z + Random.Range(-1000f, 1000f));
		
		
			// add the hangars to myHangars
		
			GameObject airport = (GameObject) missionManager.objectList["airport"];
		
			bool wasActive = airport.active;
		
			if(!wasActive)
				airport.SetActiveRecursively(true);
		
			myHangars.AddRange(airport.GetComponentsInChildren(typeof(HangarCollider)));
		
			
			// add hangars trasform
			GameObject hangarsWaypoint = GameObject.Find("hangarsWaypoint");
		
		
			foreach(Transform t in hangarsWaypoint.transform){
				s1.AddOptional(t);
				s2.AddOptional(t);
			}
		
			if(!wasActive)
				airport.SetActiveRecursively(false);
		}
		
	
		// Stops checking after victory, or once no player hangars remain, so GameOver is not
		// called again every frame.
		if(displayed || myHangars.Count == 0) return;
		
		
		if(s1.crashed && s2.crashed && s3.crashed && s4.crashed && zeppelin.crashed){
			displayed = true;
			
			
			
			missionManager.MissionAccomplished();
			SmartFoxManager.UnlockAchievement(873822, "You've been promoted to Captain!");
			
			return;
		}
		
		
		
		// verify if hangars has been destroyed
		
		ArrayList dl = null;
		
		// Destroyed hangars are gathered first and removed afterwards, because removing from an
		// ArrayList inside foreach throws.
		foreach(HangarCollider hg in myHangars){
			if(hg.destroyed){
				if(dl == null)
					dl = new ArrayList();
				
				dl.Add(hg);
			}			
		}
		
		// remove garbage
		
		if(dl != null && dl.Count > 0){
			
			// Shown in any frame in which at least one hangar falls.
			warnings.setText(LanguageScript.getLanguage("BaseUnderAttack"), Color.red, 3);
			
			foreach(HangarCollider hg in dl){
				myHangars.Remove(hg);	
			}
		}
		
		
		if(myHangars.Count == 0){
			warnings.setText(LanguageScript.getLanguage("BaseDestroyed"), Color.red, 5);
			
			missionManager.GameOver();
		}
		
		
		
		
		
		// Enemy hangars are pruned the same way, but nothing else here depends on them.
		if(hangars.Count != 0){
				
		dl = null;
		
		foreach(HangarCollider hg in hangars){
			if(hg.destroyed){
				if(dl == null)
					dl = new ArrayList();
				
				dl.Add(hg);
			}			
		}
		
		// remove garbage
		
		if(dl != null && dl.Count > 0){
			
			foreach(HangarCollider hg in dl){
				hangars.Remove(hg);	
			}
		}
			
		}
		
	}
}
