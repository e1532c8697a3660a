using UnityEngine;

public class CarrierMultiplayerParenting : MonoBehaviour {
	public int carrierIndex;
	private NetworkAirplane network;

	void Start () {
		network = (NetworkAirplane)GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane));
	}

	// While the player's airplane is over the deck, its position is sent relative to this carrier.
	void Update () {
		BoxCollider deck = (BoxCollider)collider;
		Vector3 local = transform.InverseTransformPoint(network.transform.position) - deck.center;
		bool aboard = Mathf.Abs(local.x) <= deck.size.x / 2f && Mathf.Abs(local.y) <= deck.size.y / 2f && Mathf.Abs(local.z) <= deck.size.z / 2f;
		if (aboard) {
			network.carrierParented = carrierIndex;
		} else if (network.carrierParented == carrierIndex) {
			network.carrierParented = -1;
		}
	}
}
