/*
 * Moves the rigidbody along an ordered list of waypoint transforms. FixedUpdate steers it, and
 * Update turns the model to face the heading and moves the target index forward once the airship
 * is inside the radius. On reaching the last waypoint it waits two seconds, then drops a bomb
 * every half second until bombsToDrop runs out. Damage counts only after OneDown has taken every
 * rotor. The fan transform then shows as a health bar that shrinks with hitsLeft, and at zero
 * health Explode starts a chain in which each emitter in myExplotions fires in turn and strikes
 * everything within 40 units.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(Rigidbody))]
public class ZepellinWay : MonoBehaviour, Colisionable, ColisionableZep
{
	public ParticleEmitter[] myExplotions;
	
	public ParticleEmitter[] mySmokes;
	
	private Transform airplane;
	
	public GUIText title;
	
	// Variaveis de ataque
	private float nextFire = 0.0f;
	
	private float nextBomb = 0.0f;
	
	
	public GameObject[] enemies;
	
	public Healthbar[] rotorSmokes;
	
	public AudioSource[] audios;
	
	
	// Variaveis criticas
	public float maxSpeed = 169.2f;
	public int maxBombs = 2;
	public float hitsToDie = 1f;
	
	// variaveis de movimento
	private ArrayList waypoints = new ArrayList();
	public float waypointRadius = 1.5f;
	
	/// <summary>
	/// Rotors still working; gotHit ignores damage unless this is exactly zero.
	/// </summary>
	private int fans = 2; // numero de helices intactas
	
	/// <summary>
	/// Awake overwrites this with hitsToDie, so the starting health comes from that field.
	/// </summary>
	private float hitsLeft = 20;
	
	public int bombsToDrop = 100;
	
	
	/// <summary>
	/// Smoothed travel direction; FixedUpdate eases it toward targetHeading and Update points the
	/// model along it.
	/// </summary>
	private Vector3 currentHeading;
	private Vector3 targetHeading;
	/// <summary>
	/// Index into waypoints; it only grows and is capped at the last entry.
	/// </summary>
	private int targetwaypoint;
	private Transform xform;
	private Rigidbody rigidmember;
	public GameObject bomb;
	
	public bool crashed = false;
	
	/// <summary>
	/// Displacement per physics step, not per second, because FixedUpdate adds it straight to the
	/// position.
	/// </summary>
	private Vector3 velocity = Vector3.zero;
	
	private bool displayTitle = false;
	
	// identificar se esta nesse zeppelin
	private SetScreen mycamara;
	public string playerId;
	
	public string ignoreCollision;
	
	
	public string getName(){
		return null;
	}
	
	private int currentExplotion = 0;
	
	
	
	/// <summary>
	/// Fires one emitter per call and schedules itself again 0.4 s later. With three emitters and
	/// the 0.3 s delay from Explode, blasts happen at 0.3, 0.7 and 1.1 s, and the call at 1.5 s
	/// schedules the object's removal 30 s on.
	/// </summary>
	public void ExplodeNext(){
		
		if(currentExplotion < myExplotions.Length){
			myExplotions[currentExplotion].emit = true;
			
			
			
			// audios is indexed alongside myExplotions, so it needs at least as many entries.
			if(SmartFoxManager.Instance.listenFX)
				audios[currentExplotion].Play();
			
			
			
			
			
			Collider[] overlaps = Physics.OverlapSphere (myExplotions[currentExplotion].transform.position, 40);
			foreach (Collider overlapped in overlaps) {
				if (overlapped == null) {
					continue;
				}				
				
				
				// A collider with no rigidbody of its own takes the push through its parent's
				// rigidbody.
				Rigidbody member = overlapped.rigidbody;
				
				if (member == null)
					if(overlapped.transform.parent)
						member = overlapped.transform.parent.rigidbody;
				
					
			
				GameObject g = overlapped.gameObject;
				
				
				// The "myself" tag reaches SetScreen on the main camera, which is looked up once
				// and cached in mycamara.
				if(g.tag == "myself"){
					
					if(mycamara == null)
					mycamara = (SetScreen)Camera.main.GetComponent(typeof(SetScreen));
					mycamara.gotBombed(myExplotions[currentExplotion].transform.position, playerId);
					
				}else{
					
					// Objects with the ignoreCollision tag take no damage here but still get the
					// push below.
					if(ignoreCollision != null && ignoreCollision == g.tag){
						
					}else{
						// desintegra algumas coisas
						Colisionable mycol = (Colisionable) g.GetComponent(typeof(Colisionable));
						if(mycol != null){
							mycol.gotBombed(playerId);
						}
						
					}
					
				}
					
					// acrescenta forca aos objetos
					if (member != null) {
						// The force radius of 45 is wider than the 40 unit overlap, so every body
						// that was found gets pushed.
						member.AddExplosionForce (1, myExplotions[currentExplotion].transform.position, 45, 2, ForceMode.Impulse);
					} 
				
				
				
			}
			
			currentExplotion++;
			Invoke("ExplodeNext", 0.4f);
			
		}else{
			Destroy(gameObject, 30);
		}
		
	}
	
	
	/// <summary>
	/// The crashed guard makes this run once. Gravity makes the hull fall, since FixedUpdate stops
	/// steering once crashed is set, and the chain starts 0.3 s later.
	/// </summary>
	public void Explode(){
		if(crashed)
			return;
		
		crashed = true;
		
		fan.gameObject.SetActiveRecursively(false);
		
		
		
		rigidmember.useGravity = true;
		
		for(int i = 0; i < mySmokes.Length; i++){
			mySmokes[i].emit = false;
			mySmokes[i].ClearParticles();
		}
		
		
		Invoke("ExplodeNext", 0.3f);
		
	}
	
	
	void Awake(){
		// Full bar width, read before the bar is hidden; Rescale scales down from it.
		maxbar = fan.localScale.x;
		
		hitsLeft = hitsToDie;
		
		
		// LateUpdate turns the bar toward this camera so the player faces it.
		target = Camera.main.transform;
		
		fan.gameObject.SetActiveRecursively(false);
		
	}
	
	/// <summary>
	/// Keeps the bar hidden on re-enable while any rotor is still up.
	/// </summary>
	void OnEnable(){
		
		if(fans != 0){
			fan.gameObject.SetActiveRecursively(false);
			
		}
	}

	
	/// <summary>
	/// Each call removes one rotor. The call that takes fans from 1 to 0 shows the bar and re-reads
	/// its width.
	/// </summary>
	public void OneDown(){
		fans--;
		if(fans == 0){
			fan.gameObject.SetActiveRecursively(true);
			maxbar = fan.localScale.x;
		}
	}
	
	void LateUpdate(){
		if(fan.gameObject.active){
			fan.LookAt(target);
		}
		
	}
	
	
	/// <summary>
	/// Hands the smoke over from the rotor Healthbars to the hull emitters. Only emitters that are
	/// off get switched on.
	/// </summary>
	public void BeginSmoke(){
		
		for(int i = 0; i < rotorSmokes.Length; i++){
			rotorSmokes[i].StopSmoke();
		}
		
		for(int i = 0; i < mySmokes.Length; i++){
			if(mySmokes[i].emit == false)
				mySmokes[i].emit = true;
		}
	}
	
	public Transform fan;
	
	private Transform target;
	
	private float maxbar;
	
	/// <summary>
	/// Width follows the fraction of health left; for example, maxbar 4, hitsToDie 20 and hitsLeft
	/// 5 give width 1.
	/// </summary>
	private void Rescale(){
		
		Vector3 fs = fan.localScale;
		fs.x = maxbar * hitsLeft/ hitsToDie;
		fan.localScale = fs;
	}
	
	/// <summary>
	/// With hitsToDie 20 and hits of 3, health goes 17, then 14, when smoke starts because it is at
	/// most 15, and reaches -1 on the seventh hit, which explodes it.
	/// </summary>
	public void gotHit(float power){
		if(crashed) return;
		
		
		if(fans == 0){
			hitsLeft -= power;
			if(hitsLeft <= 0){
				Explode();
			}else if(hitsLeft <= 15){
				BeginSmoke();
			}
			
			
			Rescale();
			
		}
	}
	
	/// <summary>
	/// Same damage rule as the single-argument overload; where is not used.
	/// </summary>
	public void gotHit(float power, string where){
		if(crashed) return;
		
		
		if(fans == 0){
			hitsLeft -= power;
			if(hitsLeft <= 0){
				Explode();
			}else if(hitsLeft <= 15){
				BeginSmoke();
			}
			
			
			Rescale();
		}
	}
	
	/// <summary>
	/// Ensures the bomb run is scheduled once.
	/// </summary>
	private bool arrived = false;
	
	public void gotBombed(string byWho){
		
	}
	
	/// <summary>
	/// Spawns one bomb at a jittered point below and ahead in local space. The bomb carries
	/// playerId, skips "enemy" tagged objects and is destroyed after 7 s. This method calls itself
	/// again every 0.5 s, so 100 bombs take about 50 s.
	/// </summary>
	public void dropBombs(){
		if(bombsToDrop>0){
			GameObject myBomb = (GameObject) Instantiate(bomb, xform.TransformPoint(new Vector3(0.0201416f + Random.Range(-2f, 2f) , - 6.096191f , 24.85083f + Random.Range(-4f, 4f))),xform.rotation);
			
			// This velocity is in world axes and is not turned by the airship's rotation.
			myBomb.rigidbody.velocity = new Vector3(Random.Range(-14f, 12f), 0,Random.Range(-35f, 8f));
			
			BombTrajectory bnTraj = myBomb.GetComponent<BombTrajectory>();
	        
	        bnTraj.playerId = playerId;
	        
			
	        bnTraj.ignoreCollision = "enemy";
			
			Destroy(myBomb, 7);
			
			bombsToDrop--;
			Invoke("dropBombs", 0.5f);
		}
	}
	
	
	
	
	
	protected void Start () {
		
		
		// When connected to SmartFoxServer, hits from bombs and the explosion chain are credited
		// to "-1".
		if(SmartFoxManager.IsInitialized() && SmartFoxManager.Connection.IsConnected){
			playerId = "-1";
		}
		
		
		
		
		if(title != null) title.material.color = Color.red;
		
		// Needs a scene object named "airplane"; Update uses it to work out the title distance.
		airplane = GameObject.Find("airplane").transform;
		
		xform = transform;
		rigidmember = rigidbody;
		
		currentHeading = xform.forward;
		
		targetwaypoint = 0;
		
		nextFire = Time.time + 3;
		
		// Squared once here because every check compares against sqrDis, which is squared: 1.5
		// becomes 2.25.
		waypointRadius = waypointRadius * waypointRadius;
	}
	
	
	/// <summary>
	/// Drops the final waypoint and appends the new list; on an empty list RemoveAt(-1) throws.
	/// </summary>
	public void ReplaceLastTransforms(ArrayList o){
		
		waypoints.RemoveAt(waypoints.Count -1);
		
		waypoints.AddRange(o);
		
	}
	
	
	public void AddTransforms(ArrayList o){
		waypoints.AddRange(o);
	}
	
	public void AddTransforms(Transform o){
		waypoints.Add(o);
	}
	
	
	
	
	
	/// <summary>
	/// Collects all descendant transforms except the root, sorted by name as strings, so "wp10"
	/// comes before "wp2". A null object gives an empty list.
	/// </summary>
	public ArrayList GetGameObjectTransforms(GameObject o){
		
		ArrayList result = new ArrayList();
		
		if(o != null){
       	
		Component[] children = o.GetComponentsInChildren(typeof(Transform));
		
		foreach(Transform child in children){
			if(child != o.transform){
				result.Add(child);
			}
		}
		
		 
			// sort transform array by  name
			result.Sort(new NameComparer());
			
           
		}

		return result;
	
	}
	
	/// <summary>
	/// At the last waypoint inside the radius, movement stops, and arrived lets the bomb run start
	/// only once.
	/// </summary>
	public void FixedUpdate(){
	
		if(crashed)return;
		
		
		if(waypoints.Count == 0)return;
		
		if(targetwaypoint >= waypoints.Count-1 && sqrDis(xform.position, ((Transform) waypoints[targetwaypoint]).position) <= waypointRadius){
			
			if(waypoints.Count != 0 && !arrived && !crashed && targetwaypoint >= waypoints.Count-1 && sqrDis(xform.position, ((Transform) waypoints[targetwaypoint]).position) <= waypointRadius){
				arrived = true;
				
				Invoke("dropBombs", 2);
			}
			
			return;
		
		}
			
		
		targetHeading = ((Transform) waypoints[targetwaypoint]).position - xform.position;
			
		// Eases the heading toward the target at a rate of 4 per second.
		currentHeading = Vector3.Lerp(currentHeading, targetHeading, Time.deltaTime * 4);
		
		
		// Per-step speed is the distance over 5, clamped between 5.95 and maxSpeed/3.6 (47 for
		// 169.2), times deltaTime. For example, a distance of 100 gives 20, and with a 0.02 step
		// that is 0.4 units.
		float targetSpeed = Mathf.Clamp(targetHeading.magnitude/5, 5.95f, maxSpeed/3.6f) * Time.deltaTime;
		
		float sign = 1.0f;
		
		float mag = velocity.magnitude;
		
		// Speed rises by deltaTime below the target and falls above it, so it hovers near the
		// target instead of jumping to it.
		if(mag > targetSpeed){
			sign = -1.0f;
		}
		
		velocity = currentHeading.normalized * (mag + sign * Time.deltaTime);
		
		
		rigidmember.MovePosition(rigidmember.position + velocity);

	}


	
	/// <summary>
	/// Squared distance, with no square root; every radius compared with it is squared too.
	/// </summary>
	private static float sqrDis(Vector3 a, Vector3 b) {
       
		float dx =a.x- b.x;
		float dy =a.y- b.y;
		float dz =a.z- b.z;
		
		return dx * dx + dy * dy + dz * dz;
    }
	
	/// <summary>
	/// With an empty list, FixedUpdate and Update return early and the airship stays put.
	/// </summary>
	public void ClearWaypoints(){
		waypoints.Clear();
		targetwaypoint = 0;
	}
	
	// use this class to sort transforms array
	// based on their names
	// the sort is done by GetGameObjectTransforms
	class NameComparer : IComparer {
        public int Compare( object trA, object trB)
        {
            return ((Transform) trA).gameObject.name.CompareTo(
							((Transform) trB).gameObject.name);
        }
     }
	
	struct Closest{
		public Vector3 position;
		public float distance;
	}
	
	
	void OnDisable(){
		if(title != null)
			title.active = false;
	}
	
	
	
	/// <summary>
	/// Compares squared distances starting from 1000000, so enemies farther than 1000 units are
	/// never picked; with none in range the position stays zero.
	/// </summary>
	private Closest getClosestEnemy(){
		
		Closest closest = new Closest();
		closest.position = Vector3.zero;
		closest.distance = 1000000f;
		
		for(int i = 0; i < enemies.Length; i++){
			if(enemies[i] != null){
				float d = sqrDis(xform.position, enemies[i].transform.position);
				if(d < closest.distance){
					closest.distance = d;
					closest.position = enemies[i].transform.position;
					
				}
			}
		}
		return closest;
	}
	
	
	/// <summary>
	/// True once the last waypoint is the target, and also with an empty list, since 0 &gt;= -1.
	/// </summary>
	public bool IsProtected(){
		return targetwaypoint >= waypoints.Count-1;
	}
	
	
	
	
	
	protected void Update () {
		
		if(crashed || (waypoints.Count == 0)){
			
			
			if(title != null)
				title.active = false;
			
			
			return;
		}
		
		
		if(displayTitle && title != null)
		{
			// A z above zero means the point is in front of the camera; GUIText uses viewport
			// coordinates, so x and y are copied as they are.
			Vector3 positionOnScreen = Camera.main.WorldToViewportPoint(xform.position + Vector3.up * 1.5f) ;
			
			if(positionOnScreen.z > 0){
				// Uses displayTitle from the previous frame, because it is recomputed further
				// down.
				showTitle = true;
				Vector2 titlePosition = title.transform.position;
				titlePosition.x = positionOnScreen.x;
				titlePosition.y = positionOnScreen.y;
				title.transform.position = titlePosition;
			}else{
				showTitle = false;
			}
			
		}
		xform.LookAt(xform.position + currentHeading);
		
		
		if(title != null){
			
			float distanceFromPlayer = sqrDis(xform.position, airplane.position);
			// Shown only between squared distances 50000 and 500000, about 224 to 707 units.
			displayTitle = distanceFromPlayer < 500000 && distanceFromPlayer > 50000;
			
			
			if(title != null)
			title.active = displayTitle && showTitle;
		}
		
		
		float currentWaypointDistance = sqrDis(xform.position, ((Transform) waypoints[targetwaypoint]).position);
		
		
		if(currentWaypointDistance <= waypointRadius){
			// The cap keeps the index inside the list on the last waypoint.
			targetwaypoint = Mathf.Min(targetwaypoint+1, waypoints.Count-1);
		}
	
		
		
	}
	
	private bool showTitle = false;
	
	
}
