/*
 * Contract for a weapon: a settable layermark value, plus firing from a position and direction,
 * either through Fire or through FireWithNetwork.
 */
using UnityEngine;

public interface Weapon {
	int layermark { get; set; }
	void Fire(Vector3 pos, Vector3 dir, int layer);
	void FireWithNetwork(Vector3 pos, Vector3 dir, int layer);
}
