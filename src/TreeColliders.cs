/*
 * Swaps which of two colliders is enabled according to whether the page on this object's side is
 * down, polling the world's PageFlip every frame. The side is fixed when a TRANSITION_COMPLETE
 * message arrives, and that message also forces the vertical collider on.
 */
using UnityEngine;

public class TreeColliders : MonoBehaviour {

    const int verticalActive = 0;
    const int horizontalActive = 1;
    public Collider verticalCollider;
    public Collider horizontalCollider;
    /// <summary>
    /// Starts at 0, verticalActive, without touching the colliders, so both keep their inspector
    /// state until the first switch.
    /// </summary>
    int currentState;
    PageFlip pageFlip;
    bool leftPage = false;

	// Use this for initialization
	void Start () {
        pageFlip = GameManager.currentWorld.pageFlip;
        Messenger.AddListener(ListenerNames.TRANSITION_COMPLETE, setPage);
	}

    // Update is called once per frame
    void Update() {
        if (leftPage) {
            // A page that is not down while vertical is active turns on the horizontal collider.
            // The second test cannot also fire in the same frame, because it needs the opposite
            // flag.
            if (currentState == verticalActive && !pageFlip.leftDown) {
                switchState(horizontalActive);
            }
            if (currentState == horizontalActive && pageFlip.leftDown) {
                switchState(verticalActive);
            }
        }
        else {
            if (currentState == verticalActive && !pageFlip.rightDown) {
                switchState(horizontalActive);
            }
            if (currentState == horizontalActive && pageFlip.rightDown) {
                switchState(verticalActive);
            }
        }
    }

    void switchState(int newState) {
        currentState = newState;
        if (newState == verticalActive) {
            if (verticalCollider != null) {
                verticalCollider.enabled = true;
            }
            if (horizontalCollider != null) {
                horizontalCollider.enabled = false;
            }
        }
        else if (newState == horizontalActive) {
            if (verticalCollider != null) {
                verticalCollider.enabled = false;
            }
            if (horizontalCollider != null) {
                horizontalCollider.enabled = true;
            }
        }
    }

    void setPage() {
        // A positive world x counts as the left page, and leftPage is never set back to false.
        if (transform.position.x > 0) {
            leftPage = true;
        }
        switchState(verticalActive);
    }

    void OnDestroy() {
        Messenger.RemoveListener(ListenerNames.TRANSITION_COMPLETE, setPage);
    }
}
