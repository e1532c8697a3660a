/*
 * Fires the local tank's shell, and through FireWithNetwork also reports the shot to the
 * airplane's NetworkAirplane. Start must run before either fire method. It finds the "airplane"
 * object for the network link and for the bomb camera handed to each new shell.
 */
using UnityEngine;
using System.Collections;

public class TankGunTrajectory : MonoBehaviour,Weapon {
	NetworkAirplane network;
	private int particlecount=0;
	public SetScreen mycamara;
	public BombCamera bombCamera;
	public GameObject tankBullet;
	public GameObject tankFireShot;
	public Rigidbody tank;
	private int m_layermark = 0;
	public int layermark {
		get { return m_layermark; }
		set { m_layermark = value; }
	}
	public int power=3;
	private ArrayList targets = new ArrayList();
	
	public void AddTarget(GameObject obj) {
		targets.Add(obj);
	}
	
	void Start () {
		mycamara = (SetScreen)Camera.main.GetComponent(typeof(SetScreen));
		network = (NetworkAirplane) GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane));
		
		bombCamera = ((MovingAirplane) GameObject.Find("airplane").GetComponent(typeof(MovingAirplane))).bombCamera;
	}
	
	/// <summary>
	/// The shot is fired locally first, then the same position and direction go to
	/// network.FireTank. The layer argument is not sent.
	/// </summary>
	public void FireWithNetwork(Vector3 pos, Vector3 dir, int layer) {
		Fire(pos,dir,layer);
		network.FireTank(pos, dir);
	}
	
	public void Fire (Vector3 pos, Vector3 dir, int layer) {
        GameObject shot = (GameObject) Instantiate(tankFireShot, pos, Quaternion.identity);
        GameObject trg = (GameObject) Instantiate(tankBullet, pos, Quaternion.LookRotation(dir));
        TankBombTrajectory aux = trg.GetComponent<TankBombTrajectory>();
        aux.ResetBomb(bombCamera);
		Destroy(trg,30f);
        trg.GetComponent<Rigidbody>().MovePosition(pos);
        trg.GetComponent<Rigidbody>().AddForce(dir * 5000);
		// Recoil pushes the tank with five times the shell's force in the opposite direction:
		// −25000 against 5000 per unit of dir.
		tank.AddForce(dir * - 25000);
	}
}
