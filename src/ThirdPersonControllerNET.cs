using UnityEngine;

public class ThirdPersonControllerNET : MonoBehaviour {
	/// <summary>
	/// The target to control
	/// </summary>
	public Rigidbody target;
	/// <summary>
	/// A threshold for required control input. Leave this low.
	/// </summary>
	public float inputThreshold = 0.01f;
	
	/// <summary>
	/// Let's keep the cursor under control (US-international keyboard)
	/// </summary>
	public bool controlLock;
	
	/// <summary>
	/// Drag when grounded.
	/// </summary>
	public float groundDrag = 5;
	
	public JumpDelegate onJump;
	
	/// <summary>
	/// The directional jump factor.
	/// </summary>
	[Range(0f, 1f)]
	public float directionalJumpFactor = 0.7f;
	
	/// <summary>
	/// The grounded distance.
	/// </summary>
	public float groundedDistance = 0.2f;
	
	/// <summary>
	/// The grounded check offset.
	/// </summary>
	[Range(0f, -1f)]
	public float groundedCheckOffset = -0.1f;
	
	/// <summary>
	/// Draw Gizmos.
	/// </summary>
	public bool showGizmos = true;
	
	/// <summary>
	/// The speed at which the object moves.
	/// </summary>
	public float speed = 1;
	
	/// <summary>
	/// Speed factor for when walking.
	/// </summary>
	public float walkSpeedDownscale = 2;
	
	/// <summary>
	/// The turn speed for padlike controls (Use keyboard).
	/// </summary>
	public float turnSpeed = 2;
	
	/// <summary>
	/// The turn speed using the mouse.
	/// </summary>
	public float mouseTurnSpeed = 0.3f;
	
	/// <summary>
	/// The jump speed.
	/// </summary>
	public float jumpSpeed = 1;
	
	private bool grounded = false;
	
	/// <summary>
	/// Get whether the player is grounded
	/// </summary>
	public bool Grounded {
		get { return grounded; }
	}
	
	/// <summary>
	/// This means that the player can always turn while
	/// holding down the right mouse button, even if the cursor
	/// is not locked.
	/// </summary>
	public bool requireLock = true;
	
	/// <summary>
	/// The ground layers to check for jumping.
	/// </summary>
	public LayerMask groundLayers = -1;
	
	/// <summary>
	/// Whether running the game as a remote player for network games. If this is
	/// true, we won't react to input axis.
	/// </summary>
	private bool isRemotePlayer = false;
	
	/// <summary>
	/// Walk state
	/// </summary>
	private bool walking = false;

	/// <summary>
	/// Set a flag to say whether this is a remote player or not in a network game.
	/// </summary>
	/// <param name="val"></param>
	public void SetIsRemotePlayer(bool val){
		this.isRemotePlayer = val;
	}

	void Reset()
	{
		Setup();
	}
		
	void Setup()
	{
		if (target == null) {
			target = GetComponent<Rigidbody>();
		}
	}
		
	// Use this for initialization
	void Start()
	{
		Setup();
		
		if (target == null) {
			Debug.LogError("No target assigned. Please correct and restart.");
			enabled = false;
			return;
		}

		target.isKinematic = false;
		target.freezeRotation = true;
		walking = false;
	}
	
	void Update()
	{		
		if (isRemotePlayer) {
			return;
		}
		
		float rotation;
		if (Input.GetMouseButton (1) && (!requireLock || controlLock || Screen.lockCursor)) {
			if (controlLock) Screen.lockCursor = true;
			rotation = (Input.GetAxis ("Mouse X") * mouseTurnSpeed) * Time.deltaTime;
		} else {
			if (controlLock) Screen.lockCursor = false;
			rotation = (Input.GetAxis ("Horizontal") * turnSpeed) * Time.deltaTime;
		}
		
		target.transform.RotateAround (target.transform.up, rotation);
		
		if (Input.GetKeyDown(KeyCode.Backslash) || Input.GetKeyDown(KeyCode.Plus))
			walking = !walking;
	}
	
	/// <summary>
	/// Defines a property when Sidestep input axis changes
	/// different in mouse motion than stardard.
	/// </summary>
	float SidestepAxisInput {
		get {
			if (Input.GetMouseButton(1)) {
				float keys = -(Input.GetKey (KeyCode.Q) ? 1 : 0) + (Input.GetKey (KeyCode.E) ? 1 : 0);
				float horizontal = Input.GetAxis ("Horizontal");
				return Mathf.Abs(keys) > Mathf.Abs(horizontal) ? keys : horizontal;
			} else {
				float keys = -(Input.GetKey (KeyCode.Q) ? 1 : 0) + (Input.GetKey (KeyCode.E) ? 1 : 0);
				return keys;
			}
		}
	}
		
	/// <summary>
	/// In FixedUpdate, we make the move
	/// </summary>
	void FixedUpdate()
	{
		grounded = Physics.Raycast(transform.position + transform.up*-groundedCheckOffset, transform.up*-1, groundedDistance, 1<<8);
		if(isRemotePlayer)return;
		if (grounded) {
			target.drag = groundDrag;
			if (Input.GetButton("Jump")) {
				target.AddForce(jumpSpeed * target.transform.up + target.velocity.normalized * directionalJumpFactor, ForceMode.VelocityChange);
				if (onJump != null) onJump();
			} else {
				Vector3 rawAxis = Input.GetAxis("Vertical") * target.transform.forward
									+ SidestepAxisInput * target.transform.right;
				
				float actualSpeed = walking ? speed/walkSpeedDownscale : speed;
				if (Input.GetAxis("Vertical") < 0.0f) actualSpeed /= walkSpeedDownscale;
				if (rawAxis.magnitude > inputThreshold) {
					target.AddForce(rawAxis.normalized * actualSpeed, ForceMode.VelocityChange);
				} else {
					target.velocity = new Vector3(0.0f, target.velocity.y, 0.0f);
				}
			}
		} else {
			target.drag = 0;
		}
		
	}
	
	public void changeGround()
	{
		groundedCheckOffset++;
		Invoke("changeGround", 2f);
	}
	
	/// <summary>
	/// Is drawn only when object is selected.
	/// </summary>
	void OnDrawGizmos()
	{
		if (!showGizmos || target == null) {
			return;
		}
		
		Gizmos.color = grounded ? Color.blue : Color.red;
		Gizmos.DrawLine(transform.position + transform.up * -groundedCheckOffset, 
			transform.position + transform.up*-(groundedCheckOffset + groundedDistance));
	}
}
