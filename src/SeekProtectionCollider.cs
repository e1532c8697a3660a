/*
 * Passes hits and bombs from this collider on to the assigned SeekProtection, so that one health
 * value takes all the damage.
 */
using UnityEngine;

public class SeekProtectionCollider : MonoBehaviour, Colisionable {
	public SeekProtection protection;

	public void gotHit (float power)
	{
		protection.gotHit(power);
	}
	public void gotHit (float power, string where)
	{
		protection.gotHit(power,where);
	}
	public void gotBombed (string byWho)
	{
		this.protection.gotBombed(byWho);
	}
	public string getName(){
		return null;
	}
}
