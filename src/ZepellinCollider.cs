/*
 * Passes hits and bombs on to a ColisionableZep. If none is assigned, OnEnable takes the one on
 * the parent transform, so the parent must carry that component.
 */
using UnityEngine;

public class ZepellinCollider : MonoBehaviour, Colisionable {

	public ColisionableZep protection;

	public void OnEnable ()
	{
		if (protection == null) {
			protection =(ColisionableZep) this.transform.parent.GetComponent (typeof(ColisionableZep));
		}
	}
	public void gotHit (float power)
	{
		this.protection.gotHit(power);
	}
	public void gotHit (float power, string where)
	{
		this.protection.gotHit(power,where);
	}
	public void gotBombed (string byWho){
		this.protection.gotBombed(byWho);
	}
	public string getName(){
		return null;
	}
}
