/*
 * Sets up a base-defence mission: the player gets 12 bombs, and hangars are collected both from
 * the enemy airport (to destroy) and from the player's airport (to defend). On the first frame, s1
 * and s2 are moved by up to 1000 units on x and z and given the hangarsWaypoint children as
 * optional targets. s2 is held inactive until s1 crashes. Each frame, destroyed hangars are pruned
 * from both lists. The mission is won when s1 and s2 have crashed and no enemy hangars remain. It
 * is lost when every own hangar is gone.
 */
using UnityEngine;
using System.Collections;

public class M5Script : MonoBehaviour {
	WarningMessages warnings;
	MissionManager missionManager;
	bool displayed;
	bool loaded;
	public SeekSteer s1;
	public SeekSteer s2;
	public SeekSteer s3;
	public SeekSteer s4;
	public ArrayList myHangars=new ArrayList();
	public ArrayList hangars=new ArrayList();

	void Start () {
		missionManager=(MissionManager)GameObject.Find("MissionManager").GetComponent(typeof(MissionManager));
		warnings=missionManager.warnings;
		MovingAirplane airplane=(MovingAirplane)GameObject.Find("airplane").GetComponent(typeof(MovingAirplane));
		airplane.initNumberOfBombs=12;
		airplane.numberOfBombs=airplane.initNumberOfBombs;

		GameObject airport=(GameObject)missionManager.objectList["airportenemy"];
		// The airport is switched on only long enough to gather hangars, because
		// GetComponentsInChildren(Type) skips inactive children. Afterwards it is restored to its
		// earlier state.
		bool wasActive=airport.active;
		if (!wasActive) {
			airport.SetActiveRecursively(true);
		}
		hangars.AddRange(airport.GetComponentsInChildren(typeof(HangarCollider)));
		if(!wasActive){
			airport.SetActiveRecursively(false);
		}

		airplane.AddDistanceObject(s3.gameObject);
		airplane.AddDistanceObject(s4.gameObject);

	}
	
	void Update () {
		// Runs once, on the first Update, after all Start methods have run.
		if (!loaded) {

			loaded=true;
			s1.rigidbody.position=new Vector3(s1.rigidbody.position.x+Random.Range(-1000f,1000f),s1.rigidbody.position.y,s1.rigidbody.position.z+Random.Range(-1000f,1000f));
			s2.rigidbody.position=new Vector3(s2.rigidbody.position.x+Random.Range(-1000f,1000f),s2.rigidbody.position.y,s2.rigidbody.position.z+Random.Range(-1000f,1000f));

			GameObject airport=(GameObject)missionManager.objectList["airport"];
			bool wasActive=airport.active;

			if (!wasActive) {
				airport.SetActiveRecursively(true);
			}

			myHangars.AddRange(airport.GetComponentsInChildren(typeof(HangarCollider)));

			GameObject hangarsWaypoint=GameObject.Find("hangarsWaypoint");
			foreach(Transform t in hangarsWaypoint.transform){
				s1.AddOptional(t);
				s2.AddOptional(t);
			}

			// s2 stays inactive after setup until s1 crashes (see the check below).
			s2.gameObject.SetActiveRecursively(false);
			if(!wasActive){
				airport.SetActiveRecursively(false);
			}
		}

		// Once the mission is won, or every own hangar is gone, nothing more is checked. This also
		// keeps GameOver from being called on later frames.
		if (displayed || myHangars.Count == 0) {
			return;
		}
		if (s1.crashed && !s2.gameObject.active){
			s2.gameObject.SetActiveRecursively(true);
		}
		if (s1.crashed && s2.crashed && hangars.Count==0) {
			displayed=true;
			missionManager.MissionAccomplished();
			SmartFoxManager.UnlockAchievement(873802,"Mission 5 Completed");
			return;
		}
		// Destroyed hangars are collected first and removed afterwards, because removing from an
		// ArrayList inside its foreach throws InvalidOperationException.
		ArrayList removeList=null;
		foreach (HangarCollider hangar in myHangars) {
			if(hangar.destroyed){
				if(removeList==null){
					removeList=new ArrayList();
				}
				removeList.Add(hangar);
			}
		}

		if(removeList!=null && removeList.Count>0){
			warnings.setText(LanguageScript.getLanguage("BaseUnderAttack"),Color.red,3);
			foreach(HangarCollider hangar in removeList){
				myHangars.Remove(hangar);
			}
		}
		if (myHangars.Count == 0) {
			warnings.setText(LanguageScript.getLanguage("BaseDestroyed"),Color.red,5);
			missionManager.GameOver();
		}
		// Enemy hangars are pruned without any message. The win check above sees the empty list on
		// the next frame.
		if (hangars.Count > 0) {
			removeList=null;
			foreach (HangarCollider hangar in hangars) {
				if(hangar.destroyed){
					if(removeList==null){
						removeList=new ArrayList();
					}
					removeList.Add(hangar);
				}
			}
			
			if(removeList!=null && removeList.Count>0){
				foreach(HangarCollider hangar in removeList){
					hangars.Remove(hangar);
				}
			}			
		}
	}
}
