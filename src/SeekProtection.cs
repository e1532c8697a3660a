/*
 * Flies an allied aircraft along a list of waypoint transforms, steering in FixedUpdate and
 * deciding its route in Update. Three lists work together. waypoints is the active route, and
 * targetwaypoint is its index. splines holds the sorted children of a cloned manoeuvre prefab that
 * is spliced into the route to evade or circle. optional holds distance-ordered destinations;
 * bombs are dropped on reaching the first of them. Hits reduce hitsToDie, trigger smoke or an
 * explosion, and force an evasion. IsProtected reports whether the last waypoint has been reached.
 */
using UnityEngine;
using System.Collections;

public class SeekProtection : MonoBehaviour, Colisionable {
	/// <summary>
	/// Treated as km/h: FixedUpdate divides by 3.6, so 169.2 caps speed at 47 units per second.
	/// </summary>
	public float maxSpeed=169.2f;
	public int maxBombs=2;
	
	/// <summary>
	/// Child transforms of the cloned splineFrontal, sorted by name. Inserted into waypoints as one
	/// block.
	/// </summary>
	private ArrayList splines=new ArrayList();
	public ArrayList waypoints=new ArrayList();
	private ArrayList optional=new ArrayList();

	public AudioSource audioRotor = null;		// rotor sound player
	
	public ParticleEmitter pe = null;
	public ParticleEmitter smoke = null;

	public GameObject splineFrontal;

	
	private Transform splineTransform;
	private Transform airplane;
	public Transform backWaypoint;

	public GUIText title;
	private float nextFire;
	private float nextBomb;
	public GameObject[] enemies;
	
	public bool loop=false;
	
	private Vector3 currentHeading;
	private Vector3 targetHeading;
	private int targetwaypoint;
	private Transform xform;
	
	public Transform target;
	/// <summary>
	/// Squared in Start, so 1.5 becomes 2.25 and can be compared with sqrDis values.
	/// </summary>
	public float waypointRadius=1.5F;
	
	private Rigidbody rigidmember;
	public GunTrajectory bullet;
	public GameObject bomb;
	
	public bool crashed;
	
	/// <summary>
	/// Health pool. A hit lowers it by the hit power, and it crashes at or below zero.
	/// </summary>
	public float hitsToDie=1;
	
	public bool followTarget=true;
	public bool fireEnabled=true;
	
	private bool displayTitle;
	private bool showTitle;
	private VectorComparer vectorComparer;
	
	private Vector3 velocity = Vector3.zero;
	
	public string getName(){
		return null;
	}
	/// <summary>
	/// Latches crashed and turns on gravity so the aircraft falls. FixedUpdate and Update stop
	/// moving it once crashed is set.
	/// </summary>
	public void Explode ()
	{
		if(crashed){
			return;
		}
		crashed=true;
		rigidmember.useGravity=true;
		if (smoke!=null){ 
			smoke.emit = false;
			smoke.ClearParticles(); 
		}
		if (pe!= null){
			pe.emit = true;
		}
		if (audioRotor.isPlaying){
			audioRotor.Stop();
		}
	}
	public void BeginSmoke() {
		if (smoke != null && !smoke.emit) {
			smoke.emit = true;
		}
	}
	public void gotHit(float power) {
		if(crashed){
			return;
		}
		hitsToDie-=power;
		SmartFoxManager.Log("allied hit, hits left:"+hitsToDie);
		// Smoke starts once health is at or below 10. With the default of 1, any hit that does not
		// kill is already in that range.
		if(hitsToDie<=0){
			Explode();
		}else if(hitsToDie<=10){
			BeginSmoke();
		}
		// Every surviving hit forces an evasion manoeuvre, unless one is already being flown.
		Evade(true);
	}
	public void gotHit(float power,string where) {
		if(crashed){
			return;
		}
		hitsToDie-=power;
		SmartFoxManager.Log("allied hit, hits left:"+hitsToDie);
		if(hitsToDie<=0){
			Explode();
		}else if(hitsToDie<=10){
			BeginSmoke();
		}
		Evade(true);
	}
	public void gotBombed (string byWho)
	{
		Explode ();
	}
	public void dropBomb(){
		// The bomb spawns 5 units below the aircraft in local space, ignores collisions with this
		// object's tag, and is destroyed after 15 seconds.
		GameObject myBomb=(GameObject)Object.Instantiate(bomb,xform.TransformPoint(0,-5,0),xform.rotation);
		BombTrajectory bombTrajectory=(BombTrajectory)myBomb.GetComponent(typeof(BombTrajectory));
		bombTrajectory.ignoreCollision=this.gameObject.tag;

		Object.Destroy(myBomb,15.0F);
	}
	protected void Start() {
		if (title!=null){
			title.material.color=Color.blue;
		}
		if (SmartFoxManager.Instance.listenEngine){
			audioRotor.Play();
		}

		// The field is overwritten with the clone, so from here on splineFrontal refers to the
		// scene instance, not the prefab.
		splineFrontal = (GameObject)Instantiate(splineFrontal, new Vector3(-2.813105F, -6.086579F, 73.87715F), Quaternion.identity);
		splineTransform = splineFrontal.transform;
		splineTransform.parent = this.transform.parent;
	
		splines = GetGameObjectTransforms(splineFrontal);
		
		// When following is off, or a target is already set, the player's airplane is stored
		// separately. Update uses it for the title distance when followTarget is false.
		if (followTarget && target == null && (GameObject.Find("airplane")!=null)) {
			target = GameObject.Find("airplane").transform;
		} else {
			airplane = GameObject.Find("airplane").transform;
		}
		if (fireEnabled){
			bullet=(GunTrajectory)GameObject.Find("enemygun").GetComponent(typeof(GunTrajectory));
		}
		xform = this.transform;
		vectorComparer = new VectorComparer(xform);
		rigidmember = rigidbody;
		currentHeading = xform.forward;
		targetwaypoint = 0;

		nextFire=Time.time+3;

		// backWaypoint is appended to the route. Update later swaps it with the target as the last
		// entry.
		AddTransforms(backWaypoint);
		
		// Square value of the waypoint radius
		waypointRadius *= waypointRadius;
		
	}
	/// <summary>
	/// Swaps the final route entry. An empty waypoints list throws ArgumentOutOfRangeException.
	/// </summary>
	public void ReplaceLastTransforms(ArrayList o) {
		waypoints.RemoveAt(waypoints.Count-1);
		waypoints.AddRange(o);
	}
	public void ReplaceLastTransforms(Transform o) {
		waypoints.RemoveAt(waypoints.Count-1);
		waypoints.Add(o);
	}
	public void AddTransforms(ArrayList o) {
		waypoints.AddRange(o);
	}
	public void AddTransforms(Transform o) {
		waypoints.Add(o);
	}
	/// <summary>
	/// Keeps optional in ascending distance from the current position by inserting before the first
	/// farther entry. With ignoreDistance, or when no entry is farther, the transform is appended.
	/// </summary>
	public void AddOptional(Transform o, bool ignoreDistance){
		if (!ignoreDistance){
			for (int i=0;i<optional.Count;i++){
				if (sqrDis(xform.position,o.position)<sqrDis(xform.position,((Transform)optional[i]).position)){
					optional.Insert(i,o);
					return;
				}
			}
		}
		optional.Add(o);
	}
	public void AddOptional(Transform o){
		AddOptional(o,false);
	}
	public void RemoveOptional(Transform o){
		optional.Remove(o);
	}
	/// <summary>
	/// Re-sorts by current distance unless ignoreDistance is true. Throws if optional is empty.
	/// </summary>
	public Transform GetFirstOptional(bool ignoreDistance) {
		if (!ignoreDistance){
			optional.Sort(vectorComparer);
		}
		return (Transform)optional[0];
	}
	public Transform GetFirstOptional() {
		return GetFirstOptional(false);
	}
	
	
	/// <summary>
	/// The root transform is excluded, and the children are sorted by GameObject name, so the
	/// manoeuvre points are flown in name order.
	/// </summary>
	public ArrayList GetGameObjectTransforms(GameObject o) {
		ArrayList list = new ArrayList();
		if (o != null) {
			Component[] allComponents = o.GetComponentsInChildren(typeof(Transform));
			foreach (Transform c in allComponents) {
				if (c != o.transform) {
					list.Add(c);
				}
			}
			
			// Sort the list
			list.Sort(new NameComparer());
		}
		
		return list;
	}
	public void ReplaceTarget(Transform t){
		// The current waypoint is redirected only when it is the old target or null, so an evasion
		// or optional route in progress is not cut short.
		if (waypoints[targetwaypoint] == target || waypoints[targetwaypoint] == null){
			waypoints[targetwaypoint] = t;
		}
		target = t;
	}
	
	/// <summary>
	/// Drops the target and restarts the route from the optional destinations.
	/// </summary>
	public void RemoveTarget(){
		target = null;
		waypoints.Clear();
		targetwaypoint=0;
		AddTransforms(optional);
	}
	
	public void FixedUpdate() {
		// Stops when crashed, when there is no route, or when the last waypoint is already within
		// radius.
		if (crashed || waypoints.Count == 0 || (targetwaypoint >= waypoints.Count-1 && sqrDis(xform.position, ((Transform)waypoints[targetwaypoint]).position) <= waypointRadius)) {
			return;
		}

		targetHeading = ((Transform)waypoints[targetwaypoint]).position - xform.position;
		// The heading eases toward the waypoint at a rate of four times deltaTime, which gives
		// gradual turns.
		currentHeading = Vector3.Lerp(currentHeading, targetHeading, Time.deltaTime*4);

		// Desired step length is a fifth of the distance, clamped to 20 through maxSpeed/3.6. For
		// example, 300 units away gives 60, clamped to 47, then multiplied by deltaTime.
		float targetSpeed = Mathf.Clamp(targetHeading.magnitude / 5, 20f,  maxSpeed / 3.6f) * Time.deltaTime;

		float sign = 1f;
		float mag = velocity.magnitude;
		if (mag > targetSpeed) {
			sign = -1f;
		}
		// The step length grows or shrinks by deltaTime each step, depending on whether it is
		// below or above targetSpeed.
		velocity = currentHeading.normalized * (mag + sign * Time.deltaTime);
		rigidmember.MovePosition(rigidmember.position + velocity);
	}
	
	private static float sqrDis(Vector3 a,Vector3 b){
		float xdiff = (a.x - b.x);
		float ydiff = (a.y - b.y);
		float zdiff = (a.z - b.z);
		return ((xdiff*xdiff) + (ydiff*ydiff) + (zdiff*zdiff));
	}
	
	public void ClearWaypoints(){
		waypoints.Clear();
		targetwaypoint=0;
	}
	
	void OnDisable (){
		if (title!=null){
			title.enabled=false;
		}
	}
	
	private struct Closest {
		public Vector3 position;
		public float distance;
	}
	
	/// <summary>
	/// The search starts at 1000 squared, so only enemies closer than 1000 units count. If none is
	/// that close, the aircraft's own position is returned with that distance.
	/// </summary>
	private Closest getClosestEnemy(){
		Closest closest = new Closest();
		closest.position=xform.position;
		closest.distance=1000*1000;
		for (int i=0;i<enemies.Length;i++){
			if (enemies[i]!= null){
				float dis=sqrDis(xform.position,enemies[i].transform.position);
				if(dis<closest.distance){
					closest.distance=dis;
					closest.position=enemies[i].transform.position;
				}
			}
		}
		return closest;
	}
	
	/// <summary>
	/// The aircraft is evading while its current waypoint is one of the spline points.
	/// </summary>
	private bool IsEvading(){
		return splines.Contains(waypoints[targetwaypoint]);
	}
	
	private void Evade(bool forceEvasion){
		if (!IsEvading()){
			Closest closest=getClosestEnemy();
			// Evades when forced by a hit, or when an enemy is within 50 units.
			if (forceEvasion || closest.distance<50*50){
				// Below 150 units, the manoeuvre is rolled by 0 to -180 degrees. Higher up, any
				// roll from 0 to 360 is allowed.
				if (xform.position.y < 150) {
					splineTransform.rotation=Quaternion.LookRotation(Vector3.Scale(xform.forward,new Vector3(1,0,1)))*Quaternion.AngleAxis(-Random.Range(0f,180f), Vector3.forward);
					splineTransform.position=closest.position;
				} else {
					splineTransform.position=closest.position;
					splineTransform.rotation=Quaternion.LookRotation(Vector3.Scale(xform.forward,new Vector3(1,0,1)))*Quaternion.AngleAxis(Random.Range(0f,360f), Vector3.forward);
				}
				// The spline points are inserted at the current index, so the first one becomes
				// the next waypoint and the old route resumes after the last one.
				waypoints.InsertRange(targetwaypoint,splines);
			}
		}
	}
	
	public bool IsProtected(){
		// Also true when waypoints is empty, because 0 >= -1.
		bool protect= (targetwaypoint >= waypoints.Count-1); 

		return protect;
	}
	
	protected void Update() {
		// Check if I'm dead
		if (crashed || waypoints.Count == 0 ) {
			if (title!=null){
				title.enabled=false;
			}
			// ...and do nothing
			return;
		} 

		if (displayTitle && title!=null) {
			Vector3 screenPos = Camera.main.WorldToViewportPoint(xform.position +Vector3.up*1.5F);
			if (screenPos.z>0){
				showTitle=true;
				Vector2 wsp=title.transform.position;
				wsp.x=screenPos.x;
				wsp.y=screenPos.y;
				title.transform.position=wsp;
			}else {
				showTitle=false;
			}
		}
		xform.LookAt(xform.position + currentHeading);
		// 10,000,000 is used when there is no target. This keeps the 3000*3000 following check
		// below false.
		float sqrDisAM=10*1000*1000;

		if(followTarget){
			if (target!=null){
				sqrDisAM = sqrDis(xform.position, target.position);
			}
			// The title shows between √50000 ≈ 224 and √500000 ≈ 707 units from the target, and
			// only while in front of the camera.
			displayTitle = (sqrDisAM < 500*1000 && sqrDisAM > 50*1000);
			if (title!=null){
				title.enabled=displayTitle && showTitle;
			}
		}else{
			float sqDisAP=sqrDis(xform.position, airplane.position);
			displayTitle = (sqDisAP< 500*1000 && sqDisAP>50*50);
			if (title!=null){
				title.enabled=displayTitle && showTitle;
			}
		}
		if (optional.Count>0){
			float dist=0;
			// When heading for the target, optional is re-sorted so optional[0] is the nearest
			// destination.
			if (target!=null && waypoints[targetwaypoint]==target){
				optional.Sort(vectorComparer);
				dist=sqrDis(xform.position, ((Transform)optional[0]).position);
			}else{
				dist=sqrDis(xform.position, ((Transform)optional[0]).position);
			}
			// The route switches to the optional destinations if the nearest one is closer than
			// the target or, when autoBot is off, farther than 300 units. Otherwise, a route on an
			// optional point is switched back to the target.
			if (dist<sqrDisAM || (!SmartFoxManager.autoBot && dist>300*300)){
				if(waypoints[targetwaypoint]==target){
					waypoints.Clear();
					targetwaypoint=0;
  					AddTransforms(optional);
				}
			} else if(target!=null && optional.Contains(waypoints[targetwaypoint])) {
				waypoints.Clear();
				targetwaypoint=0;
				AddTransforms(target);
			}
		}
		if(followTarget){
			// Within 3000 units, the target is kept as the last route entry. Beyond that, the last
			// entry reverts to backWaypoint.
			if(sqrDisAM<3000*3000){
				if ( (waypoints[waypoints.Count-1])!=target){
					ReplaceLastTransforms(target);
				}
				if( waypoints[targetwaypoint] == target ){
					// Closer than about 31.6 units, the spline manoeuvre is placed around the
					// target and flown, followed by the target again.
					if ( sqrDisAM<1000) { 
						if(target.position.y<150){
							splineTransform.rotation=Quaternion.LookRotation(Vector3.Scale(target.forward,new Vector3(1,0,1)))*Quaternion.AngleAxis(-Random.Range(0f,180f), Vector3.forward);
							splineTransform.position=target.position;
						}else{
							splineTransform.position=target.position;
							splineTransform.rotation=Quaternion.LookRotation(Vector3.Scale(target.forward,new Vector3(1,0,1)))*Quaternion.AngleAxis(Random.Range(0f,360f), Vector3.forward);
						}
						ReplaceLastTransforms(splines);
						AddTransforms(target);
					}else if ( sqrDisAM<100*100) {
						if (Time.time>nextFire){
							nextFire=Time.time+1;
							if ( fireEnabled ) {
								bullet.Fire(transform.TransformPoint(0, 0.87F, 2), currentHeading.normalized, -2049);
							}
							SmartFoxManager.Log("Shot at me");
						}
					}
				}
			} else if(target!=null && (waypoints[waypoints.Count-1])==target){
				ReplaceLastTransforms(backWaypoint);
			}
		} else {

			Evade(false);
		}

		float targetDis=sqrDis(xform.position, ((Transform)waypoints[targetwaypoint]).position);
		// A bomb drops on reaching the nearest optional point, at most once every 2 seconds.
		if (targetDis <= waypointRadius && optional.Count>0 && Time.time>nextBomb && waypoints[targetwaypoint]==optional[0]){
			nextBomb=Time.time+2;
			dropBomb();
		}

		if (targetDis <= waypointRadius) {
			// Value of the distance squared to target is less then max
			
			if (!loop) {
				// Without loop, the index stops at the last waypoint, which is what IsProtected
				// checks.
				targetwaypoint = Mathf.Min(targetwaypoint+1, waypoints.Count-1);
			} else {
				targetwaypoint++;
				
				// Check if end reached, then start at beginning again
				if (targetwaypoint >= waypoints.Count) {
					targetwaypoint = 0;
				}
			}
		}
	}
	
	private class NameComparer : IComparer {
		public int Compare(object trA, object trB) {
			return ((Transform)trA).gameObject.name.CompareTo(((Transform)trB).gameObject.name);
		}
	}
	
	/// <summary>
	/// Orders transforms by squared distance from the held transform. The parameterless constructor
	/// leaves xform null, so Compare needs the other constructor.
	/// </summary>
	private class VectorComparer : IComparer {
		Transform xform;
		public VectorComparer(Transform x){
			this.xform=x;
		}
		public VectorComparer(){
			
		}
		public int Compare(object trA, object trB) {
			return (sqrDis(((Transform)trA).position, xform.position)).CompareTo(sqrDis(((Transform)trB).position, xform.position));
		}
	}

}
