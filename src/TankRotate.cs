/*
 * Turns an enemy turret toward the "airplane" object and fires at random intervals until its
 * TankCollider reports it destroyed.
 */
using UnityEngine;

public class TankRotate : MonoBehaviour {
	public Transform target;
	public Transform canon;
	public TankCollider tankc;
	public GunTrajectory bullet;
	public float timer=10f;
	private bool crashed;
	private float nextFire=0f;
	// Use this for initialization
	void Start () {
		target = GameObject.Find("airplane").transform;
	}
	
	// Update is called once per frame
	void Update () {
		if(crashed)return;
		crashed = tankc.destroyed;
		// Leads the target by one second of travel: its position plus its velocity.
		Vector3 enemy = target.position + target.rigidbody.velocity;
		float dist = (enemy - transform.position).magnitude;
		// Vector3.Lerp clamps t to 1. Once Time.time passes one second, destLookAt is simply the
		// led target point.
		Vector3 destLookAt = Vector3.Lerp(canon.forward*dist,enemy,Time.time);
		// The body only yaws at its own height; the cannon below takes the full 3D direction.
		transform.LookAt(new Vector3(destLookAt.x,transform.position.y,destLookAt.z));
		canon.LookAt(destLookAt);
		if(Time.time > nextFire){
			nextFire = Time.time + Random.Range(20f, 40f);
			bullet.Fire(canon.position,canon.forward,-2049);
		}
	}
}
