/*
 * Sets up an escort mission: the player gets 2 bombs, the enemy airport is hidden, and all four
 * attackers get both the player's airplane and the allied SeekProtection as targets. The mission
 * is won once allied reports IsProtected, meaning it has reached its last waypoint. It is lost if
 * allied crashes or the player strays more than 1700 units away. A one-time warning appears past
 * 1000 units. Distances are compared squared, so no square root is needed.
 */
using UnityEngine;

public class M6Script : MonoBehaviour {
	WarningMessages warnings;
	MissionManager missionManager;
	Transform airplane;
	bool displayed;
	bool displayedText;
	bool loaded;

	public SeekSteer s1;
	public SeekSteer s2;
	public SeekSteer s3;
	public SeekSteer s4;

	public SeekProtection allied;

	void Start () {
		missionManager=(MissionManager)GameObject.Find("MissionManager").GetComponent(typeof(MissionManager));
		warnings=missionManager.warnings;
		airplane=GameObject.Find("airplane").transform;

		MovingAirplane cAirplane=(MovingAirplane)GameObject.Find("airplane").GetComponent(typeof(MovingAirplane));
		cAirplane.initNumberOfBombs=2;

		GameObject airport=(GameObject)missionManager.objectList["airportenemy"];
		if (airport.active){
			airport.SetActiveRecursively(false);
		}

		cAirplane.AddDistanceObject(s3.gameObject);
		cAirplane.AddDistanceObject(s4.gameObject);
	}
	
	void Update () {
		if (!loaded) {
			loaded=true;
			// Only x is randomized here, by up to 500 units either way. Height and z stay fixed.
			s1.rigidbody.position=new Vector3(s1.rigidbody.position.x+Random.Range(-500f,500f),s1.rigidbody.position.y,s1.rigidbody.position.z);
			s2.rigidbody.position=new Vector3(s2.rigidbody.position.x+Random.Range(-500f,500f),s2.rigidbody.position.y,s2.rigidbody.position.z);

			SeekSteer steered=(SeekSteer)s1.GetComponent(typeof(SeekSteer));
			steered.targets.Add(airplane);
			steered.targets.Add(allied.transform);

			steered=(SeekSteer)s2.GetComponent(typeof(SeekSteer));
			steered.targets.Add(airplane);
			steered.targets.Add(allied.transform);

			steered=(SeekSteer)s3.GetComponent(typeof(SeekSteer));
			steered.targets.Add(airplane);
			steered.targets.Add(allied.transform);

			steered=(SeekSteer)s4.GetComponent(typeof(SeekSteer));
			steered.targets.Add(airplane);
			steered.targets.Add(allied.transform);
		}
		// After a win or a loss, the mission checks stop for good.
		if (displayed) {
			return;
		}

		if (allied.IsProtected()) {
			displayed=true;
			missionManager.MissionAccomplished();
			SmartFoxManager.UnlockAchievement(873812,"Mission 6 Completed");
		} else {
			
			// 1000*1000 = 1,000,000 is the squared form of 1000 units. The warning is shown only
			// once, even if the player comes back and leaves again.
			if (!displayedText && sqrDis(airplane.position,allied.transform.position)>1000*1000){
				displayedText=true;
				warnings.setText(LanguageScript.getLanguage("TooFarFromCarrier"),Color.red,2);
			}
			if (allied.crashed || sqrDis(airplane.position,allied.transform.position)>1700*1700){
				displayed=true;
				missionManager.GameOver();
			}
		}
	}
	/// <summary>
	/// Squared Euclidean distance, for comparing against squared thresholds.
	/// </summary>
	private float sqrDis(Vector3 a, Vector3 b){
		float xdiff = (a.x - b.x);
		float ydiff = (a.y - b.y);
		float zdiff = (a.z - b.z);
		return ((xdiff*xdiff) + (ydiff*ydiff) + (zdiff*zdiff));
	}
}
