/*
 * Temporarily takes the camera from PlayerCamera. In OUT it pulls back from the world origin up to
 * maxDistance while rotating to a fixed angle. Pressing V switches to IN, which flies back to an
 * anchor parented to the player. Reaching the anchor, or PlayerCamera being reactivated elsewhere,
 * hands control back and removes this component along with its anchor.
 */
using UnityEngine;
using System.Collections;

public class WideShot : MonoBehaviour {

    Transform anchor;
    Transform player;
    PlayerCamera playerCamera;
    const int OUT = 0;
    const int IN = 1;
    int currentState;
    float pushRate = 3;
    float currentDistance;
    Vector3 targetRotation = new Vector3(50, 180, 0);
    float maxDistance = 40;
    Hashtable moveHash;

    // Use this for initialization
    void Start () {
        player = GameObject.FindGameObjectWithTag("Player").transform;
        playerCamera = GetComponent<PlayerCamera>();
        playerCamera.isActive = false;
        // Instantiate leaves both the new object and its clone in the scene. The clone becomes the
        // anchor and the original is destroyed.
        Instantiate(new GameObject("anchor"), transform.position, transform.rotation);
        anchor = GameObject.Find("anchor(Clone)").transform;
        Destroy(GameObject.Find("anchor"));
        anchor.parent = player;
        currentDistance = Vector3.Distance(transform.position, Vector3.zero);
	}
	
	// Update is called once per frame
	void Update () {
	    if (playerCamera.isActive) {
            // Destroy takes effect after this frame's updates, so the rest of this Update still
            // runs once.
            Destroy(this);
        }
        if (currentState == OUT) {
            if (currentDistance < maxDistance) {
                // The distance grows by pushRate per second and stops at maxDistance: at 39.98
                // with deltaTime 0.02, the sum 40.04 clamps to 40.
                currentDistance = Mathf.Clamp(currentDistance + (pushRate * Time.deltaTime), currentDistance, maxDistance);
            }
            Vector3 dir = -(transform.rotation * Vector3.forward * currentDistance);
            iTween.MoveUpdate(gameObject, dir, pushRate);
            iTween.RotateUpdate(gameObject, targetRotation, pushRate);
        }
        else if (currentState == IN) {
            if (Vector3.Distance(anchor.position, transform.position) < 2) {
                playerCamera.isActive = true;
                Destroy(this);
                return;
            }
            else {
                iTween.MoveUpdate(gameObject, anchor.position, pushRate / 2);
                iTween.LookUpdate(gameObject, player.position, Time.deltaTime);
            }
        }
        player.transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
        if (Input.GetKeyDown(KeyCode.V)) {
            switchState();
        }
    }

    void switchState() {
        if (currentState == IN) {
            currentState = OUT;
            // Re-measured from the origin so that a new pull-back starts from wherever the camera
            // now is.
            currentDistance = Vector3.Distance(transform.position, Vector3.zero);
        }
        else {
            currentState = IN;
        }
    }

    float clampAngle(float angle) {
        // Wraps by a single turn only: 370 gives 10 and -20 gives 340, but 800 only drops to 440.
        if (angle > 360) {
            angle -= 360f;
        }
        else if (angle < 0) {
            angle += 360;
        }
        return angle;
    }

    void OnDestroy() {
        Destroy(anchor.gameObject);
    }
}
