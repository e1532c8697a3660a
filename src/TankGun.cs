/*
 * Spawns a tank shell for a shot given by position, direction and shooter id. Fire puts a muzzle
 * effect three units ahead of the cannon, launches the bullet prefab along dir, and stamps its
 * TankBombTrajectory with the shooter id and the "enemy" collision filter.
 */
using UnityEngine;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Requests;
using Sfs2X.Util;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

public class TankGun : MonoBehaviour {
	public Transform canon;
	private int particlecount=0;
	public SetScreen mycamara;
	public GameObject tankBullet;
	public GameObject tankFireShot;
	public string playerName;
	public string id;
	public int layermark = -2049;
	
	void Start () {
		mycamara = (SetScreen)Camera.main.GetComponent(typeof(SetScreen));
		layermark = -2049;
	}
	
	/// <summary>
	/// The shell gets one push of 5000 times dir, so a longer dir launches it harder. It is
	/// destroyed after 30 seconds whether or not it hit anything.
	/// </summary>
	public void Fire (Vector3 pos, Vector3 dir, string playerId) {
		Vector3 pos2 = canon.TransformPoint(0, 0, 3); // fix miss fire shot
        GameObject shot = (GameObject) Instantiate(tankFireShot, pos2, Quaternion.identity);
        GameObject trg = (GameObject) Instantiate(tankBullet, pos, Quaternion.LookRotation(dir));
        TankBombTrajectory aux = trg.GetComponent<TankBombTrajectory>();
        aux.GetComponent<Rigidbody>().isKinematic = false;
		aux.bombEnabled = true;
        aux.playerId = string.Empty+playerId;
		aux.ignoreCollision = "enemy";
		aux.GetComponent<Rigidbody>().MovePosition(pos);
		aux.GetComponent<Rigidbody>().AddForce(dir * 5000);
		Destroy(trg,30f);
	}
}
