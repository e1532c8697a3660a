using UnityEngine;

public class CarrierMultiplayerParenting : MonoBehaviour {
	public int carrierIndex;

	void OnTriggerEnter (Collider other) {
		Rigidbody body = other.attachedRigidbody;
		if (body != null && body.gameObject.name == "airplane") {
			((NetworkAirplane)body.GetComponent(typeof(NetworkAirplane))).carrierParented = carrierIndex;
		}
	}
}
