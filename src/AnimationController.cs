using UnityEngine;

public class AnimationController : MonoBehaviour {
	public MovingCharacterFPS controller;
	public Transform toppart;
	public new Rigidbody rigidbody;
}
