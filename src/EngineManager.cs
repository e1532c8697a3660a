/*
 * Contract for a vehicle's engine side: four wheel transforms, GetTrust from air density and
 * squared speed, gun firing, rotor speed, smoke and explosion effects, and enemy tagging by clan,
 * player name and id.
 */
using UnityEngine;

public interface EngineManager {
	Transform wheelFRp { get; }
	Transform wheelFLp { get; }
  Transform wheelBLp { get; }
	Transform wheelBRp { get; }
	bool dualGun { get; set; }
	/// <summary>
	/// Callers pass speed already squared, not the raw speed.
	/// </summary>
	float GetTrust(float airdensity, float speedSquared);
	float GetWingAngle();
  void SetEnemy(bool enemy, string clan, string playerName, string myId);
	float acceleration { get; set; }
	void StopExplode();
	void StopSmoke();
  void Explode();
  void BeginSmoke();
  void FireBullet();
  void FireBullet(Vector3 pos, Vector3 dir);
  void SetRotorSpeed(float r);
  float rotor { get; set; }
  float GetMaxPower();
	float GetManeuver();
	void FadeEngine();
	void DisplayAirplane( bool display );
	int GunShoot();
}
