/*
 * Tracks how many hits a zeppelin part has left and shows this as a bar that shrinks, turns toward
 * the main camera and flashes yellow when hit. Damage comes in through gotHit. Offline it lowers
 * hitsLeft directly. With a server connection, only hits that name a location are sent on to the
 * NetworkAirplane found in Start. When hitsLeft reaches zero the part latches crashed, hides the
 * bar and propeller, starts smoke and calls OneDown on the ColisionableZep. Bombs are handed
 * straight to that ColisionableZep.
 */
using UnityEngine;

public class Healthbar : MonoBehaviour, Colisionable {
	private NetworkAirplane network;
	public ColisionableZep protection;
	public Transform fan;
	public Transform propeller;
	private Transform target;
	private float maxbar;
	public ParticleEmitter smoke;
	public MeshRenderer healthBarRenderer;
	public float hitsToDie = 3;
	public Color color=new Color(57/255f,192/255f,94/255f);
	private bool crashed;
	private float m_hitsLeft = 3;


	public float hitsLeft {

		get { return m_hitsLeft; }

		// Once crashed is set, every later write is ignored, so BeginSmoke and OneDown run at most
		// once for this part.
		set {
			if(crashed){
				return;
			}
			m_hitsLeft=value;
			if(m_hitsLeft<=0){
				crashed=true;

				BeginSmoke();
				protection.OneDown ();
			}else{
				Vector3 currentScale=fan.localScale;
				// Bar width is proportional to the hits left: with maxbar 2, hitsToDie 3 and 1 hit
				// left, x becomes 2*1/3 ≈ 0.67.
				currentScale.x=maxbar*hitsLeft/hitsToDie;
				fan.localScale=currentScale;
				if(healthBarRenderer!=null){
					// The flash only starts when the bar shows its base color, so hits during the
					// one-second yellow window schedule no extra rollbacks.
					if(healthBarRenderer.material.color==color){
						healthBarRenderer.material.color=Color.yellow;
						Invoke("rollBackColor",1);
					}
				}
			}
		}
	}
	public string getName(){
		return null;
	}
	public void rollBackColor(){
		if(healthBarRenderer!=null){
			healthBarRenderer.material.color=color;
		}
	}
	public void OnEnable ()
	{
		if (protection == null) {
			// If no ColisionableZep is assigned, the parent's is used, so an unassigned part needs
			// a parent transform.
			protection =(ColisionableZep) this.transform.parent.GetComponent (typeof(ColisionableZep));
		}
	}
	
	public void BeginSmoke() {
		fan.gameObject.SetActiveRecursively(false);
		propeller.gameObject.SetActiveRecursively(false);
		
		if (smoke != null && !smoke.emit) {
			smoke.emit = true;
		}
	}
	
	public void StopSmoke() {
		if (smoke != null && smoke.emit) {
			smoke.emit = false;
			smoke.ClearParticles();
		}
	}
	void LateUpdate () {
		if (propeller != null) {
			propeller.Rotate(Vector3.up*-5);
		}
		fan.LookAt(target);
	}
	void Awake () {

		target = Camera.main.transform;

		// maxbar must be read before hitsLeft is assigned, because the setter scales the bar by
		// maxbar.
		maxbar=fan.localScale.x;
		hitsLeft = hitsToDie;
	}
	
	void Start () {
		this.network=(NetworkAirplane)GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane));
		if(healthBarRenderer!=null){
			healthBarRenderer.material.color=color;
		}
	}
	public void gotHit (float power)
	{
		gotHit(power,null);
	}
	public void gotHit (float power, string where)
	{
		if (crashed) {
			return;
		}
		// Online, hits without a location are dropped here, and local health is not changed.
		if (SmartFoxManager.IsConnected()) {
			if (where!=null){
				network.EnemyFired("-1",power,where);
			}
		} else {
			hitsLeft-=power;
		}
	}
	public void gotBombed (string byWho){
		this.protection.gotBombed(byWho);
	}
}
