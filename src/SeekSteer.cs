/*
 * Flies an AI aircraft along an ordered list of waypoint transforms. The list is switched between
 * chasing a target, flying a spline of child transforms, and visiting "optional" points where the
 * aircraft drops bombs. Update rebuilds the list, fires, bombs and advances targetwaypoint.
 * FixedUpdate moves the rigidbody along a smoothed heading toward the current waypoint, sharing
 * waypoints, targetwaypoint, currentHeading and velocity with Update. Start must run first, since
 * it sets xform, rigidmember and vectorComparer and squares waypointRadius. Membership in the
 * enemies list of the "airplane" object's MovingAirplane is kept in step by OnEnable, OnDisable
 * and the isEnemy setter.
 */
using System;
using System.Collections;
using UnityEngine;

public class SeekSteer : MonoBehaviour, Colisionable
{
	/// <summary>
	/// Orders transforms by game object name, so spline children follow their naming order.
	/// </summary>
	class NameComparer : IComparer
	{
		public int Compare(System.Object trA, System.Object trB)
		{
			return ((Transform)trA).gameObject.name.CompareTo(((Transform)trB).gameObject.name);
		}
	}
	
	/// <summary>
	/// Orders transforms by squared distance to xform, nearest first; the parameterless constructor
	/// leaves xform unset.
	/// </summary>
	class VectorComparer : IComparer
	{
		Transform xform;
		
		public VectorComparer()
		{
			
		}
		
		public VectorComparer(Transform x)
		{
			xform = x;
		}
		
		public int Compare(System.Object trA, System.Object trB)
		{
			return sqrDis(((Transform)trA).position, xform.position).CompareTo(sqrDis(((Transform)trB).position, xform.position));
		}
	}
	
	/// <summary>
	/// Result of getClosestTarget; distance is squared.
	/// </summary>
	struct Closest
	{
		public Transform target;
		public float distance;
	}
	
	public void OnEnable()
	{
		if (isEnemy)
		{
			MovingAirplane mov = (MovingAirplane)GameObject.Find("airplane").GetComponent(typeof(MovingAirplane));
			mov.enemies.Add(gameObject);
		}
	}
	
	public GameObject splineFrontal;
	private GameObject bulletAudio;
	private Transform splineTransform;
	
	public float maxSpeed = 169.2f;
	
	public Transform backWaypoint;
	
	public float hitsToDie = 1;
	public ParticleEmitter smoke;
	public GUIText title;
	private float originalHitsToDie = 1;

	float nextFire, nextBomb;
	
	public ArrayList waypoints = new ArrayList();
	
	private ArrayList splines = new ArrayList();
	
	public bool loop = false;
	public float waypointRadius = 1.5f;
	
	private Vector3 currentHeading;
	private Vector3 targetHeading;
	private int targetwaypoint;
	public bool followTarget = true;
	public Transform target;
	public ArrayList targets = new ArrayList();
	private ArrayList optional = new ArrayList();
	
	private Transform xform;

	private Rigidbody rigidmember;
	public GunTrajectory bullet;
	public GameObject bomb;
	public bool fireEnabled = true;
	private bool crashPriv = false;
	
	/// <summary>
	/// Setting true also sets isEnemy false, which stops firing and unregisters from the enemies
	/// list.
	/// </summary>
	public bool crashed {
		get {return crashPriv;}
		set 
		{ 
			crashPriv = value;
			if (crashPriv) 
			{	
				isEnemy = false;
			}
		}
	}
	
	private bool displayTitle = false;
	
	/// <summary>
	/// The same flag as fireEnabled, so disabling fire also drops the enemy status. The list is
	/// only changed on a real transition; re-adding also requires the object to be active.
	/// </summary>
	private bool isEnemy
	{
		get {return fireEnabled;}
		set 
		{ 
			if (!value)
			{
				if (fireEnabled) 
				{
					MovingAirplane mov = (MovingAirplane)GameObject.Find("airplane").GetComponent(typeof(MovingAirplane));
					mov.enemies.Remove(gameObject);
					fireEnabled = false;
				}
			}
			else
			{
				if (!fireEnabled)
				{
					if (gameObject.active)
					{
						MovingAirplane mov = (MovingAirplane)GameObject.Find("airplane").GetComponent(typeof(MovingAirplane));
						mov.enemies.Add(gameObject);
					}
				}
				fireEnabled = true;
			}
		}
	}
	
	VectorComparer vectorComparer;
	public string getName()
	{
		return null;
	}
	
	
	private bool showTitle = false;
	
	public void BeginSmoke()
	{
		if (smoke != null)
		{
			if (!smoke.emit)
			{
				smoke.emit = true;
			}
		}
	}
	
	public void Explode()
	{
		if (crashed) 
		{ 
			return; 
		}
		
		crashed = true;
	
        // velocity holds the displacement per fixed step, so dividing by deltaTime gives units per
        // second. For example, 1 per step at 0.02 s gives 50.
        rigidmember.velocity = velocity / Time.deltaTime;
        rigidmember.drag = 0.1f;
        rigidmember.useGravity = true;
        
		if (smoke != null)
		{
			smoke.emit = false;
			smoke.ClearParticles( );
		}

		if (particleEmitter != null)
		{
			particleEmitter.emit = true;
		}
	}
	
	public void gotHit(float power)
	{
		hitsToDie -= power;
		if (hitsToDie <= 0)
		{
			Explode();
		}
		else if (hitsToDie <= originalHitsToDie/2)
		{
			BeginSmoke();
		}
	}
	
	public void gotHit(float power, string where)
	{
		hitsToDie -= power;
		if (hitsToDie <= 0)
		{
			Explode();
		}
		else if (hitsToDie <= originalHitsToDie/2)
		{
			BeginSmoke();
		}
	}
	
	public void gotBombed(string byWho)
	{
		Explode();
	}
	
	public void dropBomb()
	{
        GameObject myBomb = (GameObject) Instantiate(bomb, xform.TransformPoint( 0, -5, 0), xform.rotation);
        BombTrajectory bombTrajectory = (BombTrajectory)myBomb.GetComponent(typeof(BombTrajectory));
        bombTrajectory.ignoreCollision = gameObject.tag;
		Destroy (myBomb, 15f);		
	}
	
	protected void Start()
	{
		originalHitsToDie = hitsToDie;
		
		if (title != null)
		{
			if (title.text == "Enemy")
			{
				title.material.color = Color.red;
			}
			else
			{
				title.material.color = Color.blue;
			}
		}
		if (followTarget)
		{
			// Replaces the field with a fresh copy, so each follower gets its own spline to
			// reposition.
			splineFrontal = (GameObject) Instantiate(splineFrontal, new Vector3(-2.813105f, -6.086579f, 73.87715f), Quaternion.identity);
		}
		splineTransform = splineFrontal.transform;
		splineTransform.parent = transform.parent;
		
		// Children of the spline root, ordered by name.
		splines = GetGameObjectTransforms(splineFrontal);
			
		if (followTarget)
		{
			if (target == null && GameObject.Find("airplane") != null)
			{
				target = GameObject.Find("airplane").transform;
			}
		}
		
		bullet = (GunTrajectory) GameObject.Find("enemygun").GetComponent(typeof(GunTrajectory));
		xform = transform;

		bulletAudio = (GameObject)Instantiate(GameObject.Find("gunSound"), xform.position, xform.rotation);
		bulletAudio.transform.parent = transform;
		
		vectorComparer = new VectorComparer(xform);

		rigidmember = rigidbody;
		currentHeading = xform.forward;
		targetwaypoint = 0;
		
		nextFire = Time.time + 3f;
		
		if (followTarget)
		{
			AddTransforms(backWaypoint);
		}
		else
		{
			// Without a target, the spline is flown starting from its point nearest this aircraft.
			splines.Sort(vectorComparer);
			AddTransforms(splines);
			SmartFoxManager.Log("added splines:" + splines.Count + " waypoints:" + waypoints.Count);
		}
		
		// Squared once here because every check compares it against sqrDis; 1.5 becomes 2.25.
		// Running Start again would square it again.
		waypointRadius = waypointRadius * waypointRadius;
	}
	
	/// <summary>
	/// Expects a non-empty list; on an empty one RemoveAt(-1) throws.
	/// </summary>
	public void ReplaceLastTransforms(ArrayList o)
	{
		waypoints.RemoveAt(waypoints.Count - 1);
		waypoints.AddRange(o);
	}
	
	public void ReplaceLastTransforms(Transform o)
	{
		waypoints.RemoveAt(waypoints.Count - 1);
		waypoints.Add(o);
	}
	
	public void AddTransforms(ArrayList o)
	{
		waypoints.AddRange(o);
	}
	
	public void AddTransforms(Transform o)
	{
		waypoints.Add(o);
	}
	
	/// <summary>
	/// Inserts before the first entry that is farther away, keeping the list sorted by distance at
	/// insertion time.
	/// </summary>
	public void AddOptional(Transform o)
	{
		for (int i = 0; i < optional.Count; i++)
		{
			if (sqrDis(xform.position, o.position) < sqrDis(xform.position, ((Transform)optional[i]).position)) 
			{
				optional.Insert(i, o);
				return;
			}			
		}
		optional.Add(o);
	}
	
	public void RemoveOptional(Transform o)
	{
		optional.Remove(o);
	}
	
	/// <summary>
	/// Re-sorts because the aircraft has moved since the insertions; throws when the list is empty.
	/// </summary>
	public Transform GetFirstOptional()
	{
		optional.Sort(vectorComparer);
		return (Transform)optional[0];
	}

	public ArrayList GetGameObjectTransforms(GameObject o)
	{
		ArrayList result = new ArrayList();
		if (o!= null)
		{
			Component[] trarr = o.GetComponentsInChildren(typeof(Transform));
            foreach (Transform tr in trarr)
            {
                // The root itself is excluded, so only its descendants become waypoints.
                if (tr != o.transform)
                {
                    result.Add(tr);
                }
            }
			result.Sort(new NameComparer());
		}
		return result;
	}
	
	
	bool IsAtTarget(Transform t)
	{
		if (t == target)
		{
			return true;
		}
		
		for (int i = 0; i < targets.Count; i++)
		{
			if ((object)t == targets[i])
			{
				return true;
			}
		}
		
		return false;
	}

	public void ReplaceTarget(Transform t)
	{
		// The current waypoint is swapped only if it is empty or already a target, so spline or
		// optional waypoints stay in place.
		if (waypoints[targetwaypoint] == null || IsAtTarget((Transform)waypoints[targetwaypoint]))
		{
			waypoints[targetwaypoint] = t;
		}
		target = t;
	}
	
	/// <summary>
	/// Falls back to flying the optional points.
	/// </summary>
	public void RemoveTarget()
	{
		target = null;
		waypoints.Clear();
		targetwaypoint = 0;
		AddTransforms(optional);
	}
	
	protected void FixedUpdate()
	{
		if (crashed || waypoints.Count == 0)
			return;
		
		// At the last waypoint and inside the radius, movement stops until the list changes.
		if (targetwaypoint >= waypoints.Count - 1 &&  sqrDis(xform.position, ((Transform)waypoints[targetwaypoint]).position) <= waypointRadius)
		{
			return;
		}
		
		
		targetHeading = ((Transform)waypoints[targetwaypoint]).position - xform.position;
		// At deltaTime 0.02 the heading moves 8% of the way toward the waypoint per step.
		currentHeading = Vector3.Lerp(currentHeading, targetHeading, Time.deltaTime * 4.0f);
		
		// This is a per-step distance: a third of the range, clamped between 13.9 and maxSpeed/3.6
		// (47 at the default) per second. At range 90 and deltaTime 0.02 it is 30 × 0.02 = 0.6.
		float targetSpeed = Mathf.Clamp(targetHeading.magnitude/3, 13.9f, maxSpeed / 3.6f) * Time.deltaTime;
		float sign = 1;
		float mag = velocity.magnitude;
		if (mag > targetSpeed)
		{
			sign = -1;
		}
		// Speed changes by only deltaTime per step toward targetSpeed, so it ramps up or down
		// gradually.
		velocity = currentHeading.normalized * (mag + sign * Time.deltaTime);

        rigidmember.MovePosition(rigidmember.position + velocity);
   	}
	
    private Vector3 velocity = Vector3.zero;

	static float sqrDis(Vector3 a, Vector3 b)
	{
		float dx = a.x - b.x;
		float dy = a.y - b.y;
		float dz = a.z - b.z;
		return dx * dx + dy * dy + dz * dz; 
	}
	
	public void ClearWaypoints ()
	{
		waypoints.Clear();
		targetwaypoint = 0;
	}
	
	void OnDisable()
	{
		if (isEnemy)
		{
			MovingAirplane mov = (MovingAirplane)GameObject.Find("airplane").GetComponent(typeof(MovingAirplane));
			mov.enemies.Remove(gameObject);
		}
		if (title != null)
		{
			title.gameObject.active = false;
		}
	}
	
	Closest getClosestTarget()
	{
		Closest result;
		result.target = target;
		result.distance = 1000000;
		// With no alternatives, the single target is used; callers only call this when target is
		// set.
		if (targets.Count == 0)
		{
			result.distance = sqrDis(xform.position, target.position);
		}
		else
		{
			
			// Only candidates nearer than a squared 1000000 (1000 units) replace target; otherwise
			// target is kept with that distance.
			for (int i = 0; i < targets.Count; i++)
			{
				if (targets[i] != null)
				{
					float d = sqrDis(xform.position, ((Transform)targets[i]).position);
					if (d < result.distance)
					{
						result.distance = d;
						result.target = (Transform)targets[i];
					}
				}
			}
		}
			
		return result;
	}
	
	
	protected void Update()
	{
		if (crashed || waypoints.Count == 0)
		{
			if (title != null)
			{
				title.active = false;
			}
			return;
		}
		
		if (displayTitle && title != null)
		{	
			// A viewport z of 0 or less means the point is behind the camera, so the label is
			// hidden.
			Vector3 screen = Camera.main.WorldToViewportPoint(xform.position + Vector3.up * 1.5f);
			if (screen.z > 0)
			{
				showTitle = true;
				Vector2 pos = title.transform.position;
				pos.x = screen.x;
				pos.y = screen.y;
			    title.transform.position = pos;
			}
			else
			{
				showTitle = false;
			}
		}
		xform.LookAt(xform.position+ currentHeading);
		

		// Squared distances throughout. This default is above every threshold below, so without a
		// target nothing is chased or labeled.
		float distance = 10000000;
		if (target != null)
		{
			Closest closest = getClosestTarget();
			target = closest.target;
			distance = closest.distance;
		}
		// The label shows between about 224 and 707 units.
		displayTitle = distance < 500000 && distance > 50000;
		if (title != null) title.active = displayTitle && showTitle;
		
		if (optional.Count > 0)
		{
			float val = 0;
			
			// The list is re-sorted only while chasing the target; otherwise the last order is
			// used.
			if (target != null && waypoints[targetwaypoint] == target)
			{
				optional.Sort(vectorComparer);
				val = sqrDis(xform.position, ((Transform)optional[0]).position);
			}
			else
			{
				val = sqrDis(xform.position, ((Transform)optional[0]).position);
			}
			
			// The path switches to the optional points when the nearest one is closer than the
			// target, or, without autoBot, farther than 300 units. The switch only happens while
			// heading at the target.
			if (val < distance || (!SmartFoxManager.autoBot && val > 90000))
			{
				if (waypoints[targetwaypoint] == target )
				{
					waypoints.Clear();
					targetwaypoint = 0;
					AddTransforms(optional);
				}
			}
			else
			{
				// When the optional points lose out, the chase resumes with the target as the only
				// waypoint.
				if (target != null && optional.Contains(waypoints[targetwaypoint]))
				{
					waypoints.Clear();
					targetwaypoint = 0;
					AddTransforms(target);
				}
			}
		}
		
		// Chasing happens within 3000 units; the target is kept as the final waypoint.
		if (followTarget && distance < 9000000)
		{
			if (waypoints[waypoints.Count - 1] != target)
			{
				ReplaceLastTransforms(target);
			}
			
			/*
			 * kamikaze
			 */
			if (waypoints[targetwaypoint] == target)
			{
				// Within about 31.6 units, the aircraft breaks off through the spline placed at
				// the target, then heads back to the target.
				if (distance < 1000)
				{
					RaycastHit hit;					
					float result = 0;
					
					// The mask 256 selects layer 8 only; the result is the target's height above a
					// hit on that layer, or 0 without a hit.
					if (Physics.Raycast (target.position, -Vector3.up, out hit, Mathf.Infinity, 256))
			       	{
			            result = Mathf.Max(hit.distance, 0.0f);
					}

				   	// Below 100 units the spline is rolled only into the half range of 0 to -180
				   	// degrees; otherwise any roll is used.
				   	if (result < 100)
					{
						splineTransform.rotation = Quaternion.LookRotation(Vector3.Scale(target.forward, new Vector3(1,0,1))) * Quaternion.AngleAxis(-UnityEngine.Random.Range(0f, 180f), Vector3.forward);
					
						splineTransform.position = target.position;
					}
					else
					{
						splineTransform.position = target.position;
						
						splineTransform.rotation = Quaternion.LookRotation(Vector3.Scale(target.forward, new Vector3(1,0,1))) * Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.forward);						
					}
					
					// The target, as the last waypoint, is replaced by the spline points;
					// re-adding it after them resumes the chase.
					ReplaceLastTransforms(splines);
					AddTransforms(target);
				}
				else if (distance < 10000 && Time.time > nextFire && fireEnabled)
				{
		             nextFire = Time.time + UnityEngine.Random.Range(0.2f, 1.5f);
					bullet.Fire(transform.TransformPoint( 0, .87f, 2), currentHeading.normalized, ~(1 << 11)); 
					if (SmartFoxManager.Instance.listenFX)
					{
						bulletAudio.audio.Play();
					}
		         }
			}
		}
		else if (target != null && waypoints[waypoints.Count - 1] == target)
		{
			ReplaceLastTransforms(backWaypoint);
		}
		
		float dis = sqrDis(xform.position, ((Transform)waypoints[targetwaypoint]).position);
		if (dis <= waypointRadius && optional.Count > 0 && Time.time > nextBomb)
		{
			// Bombs only on reaching the nearest optional point, at most once every 2 seconds.
			if (waypoints[targetwaypoint] ==  optional[0])
			{
				nextBomb = Time.time + 2;
				dropBomb();
			}
		}
		
		if (dis <= waypointRadius)
		{
			if (!loop)
			{
				// Without loop, the index stays on the last waypoint, where FixedUpdate stops
				// moving.
				targetwaypoint = Mathf.Min(targetwaypoint+1, waypoints.Count -1);
			}
			else
			{
				targetwaypoint++;
				if (targetwaypoint >= waypoints.Count)
				{
					targetwaypoint = 0;
				}
			}
		}
	}
}
