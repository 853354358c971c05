using UnityEngine;

/// <summary>
/// Sits on the player beside its Rigidbody and CapsuleCollider. Each physics step Horizontal and
/// Vertical give targetVelocity relative to the camera's yaw, Jump jumps from the ground, and
/// gravity is applied here, so rigidbody.useGravity stays off. The player's origin is the centre
/// of its capsule: the feet are half the capsule's height below transform.position, and a short
/// ray down from the top of the capsule finds the ground the feet are kept on.
/// </summary>
public class PlayerController : MonoBehaviour {

	public bool canMove = true;
	public bool isActive = true;
	public bool gravityEnabled = true;

	private float runSpeed = 5.0f;
	private float jumpSpeed = 7.0f;
	private float gravity = -20.0f;
	// Largest change of horizontal speed in one step: running starts and stops at once, while a
	// push (the page flip's AddForce) dies away over a few steps.
	private float maxVelocityChange = 10.0f;
	// How far below the feet the ground still counts as under them.
	private float groundDistance = 0.1f;
	// The feet rest this far into the ground, so the overlap of the two boxes (and with it
	// OnCollisionEnter/Stay, which Water relies on) holds despite rounding.
	private float contactDepth = 0.001f;

	bool bGrounded = false;
	bool bMoving = false;
	bool bJumping = false;
	Vector3 mTargetVelocity = Vector3.zero;
	Vector3 mLastGroundedPosition;
	Transform mGround;
	Collider mSpecialGroundTrigger;
	bool bSpecialGroundTriggerEntered = false;

	public bool grounded {
		get { return bGrounded; }
	}

	public bool moving {
		get { return bMoving; }
	}

	public bool jumping {
		get { return bJumping; }
	}

	public Vector3 targetVelocity {
		get { return mTargetVelocity; }
	}

	public Vector3 lastGroundedPosition {
		get { return mLastGroundedPosition; }
	}

	public Transform ground {
		get { return mGround; }
	}

	/// <summary>
	/// The last surface trigger (tagged earth, stone, grass, tree or cloud) the player entered; it is
	/// kept after leaving, while specialGroundTriggerEntered says whether the player is still in it.
	/// </summary>
	public Collider specialGroundTrigger {
		get { return mSpecialGroundTrigger; }
	}

	public bool specialGroundTriggerEntered {
		get { return bSpecialGroundTriggerEntered; }
	}

	void Awake() {
		rigidbody.useGravity = false;
		mLastGroundedPosition = transform.position;
	}

	void FixedUpdate() {
		if (!isActive) {
			return;
		}

		Vector3 velocity = rigidbody.velocity;

		if (canMove) {
			mTargetVelocity = inputDirection() * runSpeed;
		}
		else {
			mTargetVelocity = Vector3.zero;
		}
		bMoving = mTargetVelocity != Vector3.zero;

		Vector3 change = new Vector3(mTargetVelocity.x - velocity.x, 0, mTargetVelocity.z - velocity.z);
		if (change.magnitude > maxVelocityChange) {
			change = change.normalized * maxVelocityChange;
		}
		velocity += change;

		bool wasGrounded = bGrounded;
		RaycastHit hit = new RaycastHit();
		bGrounded = velocity.y <= 0 && findGround(velocity.y, out hit);

		if (bGrounded) {
			mGround = hit.transform;
			bJumping = false;
			Vector3 position = transform.position;
			float standY = hit.point.y - contactDepth + (position.y - collider.bounds.min.y);
			mLastGroundedPosition = new Vector3(position.x, standY, position.z);

			if (canMove && Input.GetButtonDown("Jump")) {
				velocity.y = jumpSpeed;
				bGrounded = false;
				bJumping = true;
			}
			else if (gravityEnabled) {
				// On the step it lands the fall speed is kept (PlayerAnimation reads it to play a
				// hard landing) and the body is set back so that this step's move ends with the feet
				// on the ground; from the next step on it stands still.
				if (wasGrounded) {
					velocity.y = 0;
				}
				transform.position = new Vector3(position.x, standY - velocity.y * Time.deltaTime, position.z);
			}
		}
		else {
			mGround = null;
			if (gravityEnabled) {
				velocity.y += gravity * Time.deltaTime;
			}
		}

		rigidbody.velocity = velocity;
	}

	/// <summary>
	/// Input direction on the ground plane, turned by the camera's yaw and no longer than 1.
	/// </summary>
	Vector3 inputDirection() {
		Vector3 input = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
		if (input.magnitude > 1) {
			input = input.normalized;
		}
		Camera cam = GameManager.mainCamera;
		if (cam == null) {
			cam = Camera.main;
		}
		if (cam == null) {
			return input;
		}
		return Quaternion.Euler(0, cam.transform.eulerAngles.y, 0) * input;
	}

	/// <summary>
	/// The nearest solid collider other than the player's own below the top of the capsule, within
	/// groundDistance of the feet; while falling the ray also reaches as far as this step's fall,
	/// so a fast fall can't pass through the ground. Casting from the top finds the ground under a
	/// player sunk into it (a tween can leave it there), so the feet are put back on it.
	/// </summary>
	bool findGround(float verticalSpeed, out RaycastHit groundHit) {
		Bounds bounds = collider.bounds;
		float reach = bounds.size.y + groundDistance - verticalSpeed * Time.deltaTime;
		bool found = false;
		groundHit = new RaycastHit();
		Vector3 top = new Vector3(transform.position.x, bounds.max.y, transform.position.z);
		foreach (RaycastHit hit in Physics.RaycastAll(top, -Vector3.up, reach)) {
			if (hit.collider == collider || hit.collider.isTrigger) {
				continue;
			}
			if (!found || hit.distance < groundHit.distance) {
				groundHit = hit;
				found = true;
			}
		}
		return found;
	}

	void OnTriggerEnter(Collider other) {
		if (other.isTrigger && isSurface(other.tag)) {
			mSpecialGroundTrigger = other;
			bSpecialGroundTriggerEntered = true;
		}
	}

	void OnTriggerExit(Collider other) {
		if (other == mSpecialGroundTrigger) {
			bSpecialGroundTriggerEntered = false;
		}
	}

	bool isSurface(string surfaceTag) {
		string t = surfaceTag.ToLower();
		return t == "earth" || t == "stone" || t == "grass" || t == "tree" || t == "cloud";
	}
}
