/*
 * Marks a region for respawning after a fall into water. While the grounded player stays inside,
 * activated stays on, and it expires one second after the last grounded contact. Every frame,
 * resetPoint follows the player's x and z clamped into the trigger's box, at the trigger's own
 * height. Water reads activated and resetPoint to decide where to respawn.
 */
using UnityEngine;

public class WaterResetTrigger : MonoBehaviour {
    private Transform player;
    private PlayerController playerController;

	public bool activated
    {
        get
        {	
            return mActivated;
        }
    }

    public bool playerInTrigger
    {
        get
        {
            return mInTrigger;
        }
    }

    public Vector3 resetPoint
    {
        get
        {
            return mResetPoint;
        }
    }

	private bool mActivated;
    private bool mInTrigger;

    private Vector3 mResetPoint;

    /// <summary>
    /// Computed once in Awake, so the clamp box stays where the trigger was when it woke, even if
    /// it moves later.
    /// </summary>
    private float xMin;
    private float xMax;
    private float zMin;
    private float zMax;

    private float activeTimer;
    /// <summary>
    /// How long activated lasts after the last grounded contact inside the trigger.
    /// </summary>
    private float resetActiveTimer = 1f;
    
    void Awake()
    {
        this.collider.isTrigger = true;
        this.gameObject.layer = 2;
        this.renderer.enabled = false;

        // Extents are already world-space, scale included.
        xMin = transform.position.x - this.collider.bounds.extents.x;
        xMax = transform.position.x + this.collider.bounds.extents.x;
        zMin = transform.position.z - this.collider.bounds.extents.z;
        zMax = transform.position.z + this.collider.bounds.extents.z;
    }

	// Use this for initialization
	void Start ()
    {
        player = GameObject.FindGameObjectWithTag ("Player").transform;

        playerController = player.GetComponent<PlayerController> ();
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Stops when no Player-tagged object was found, leaving resetPoint at its last value.
        if (player == null)
            return;

        // For example, with xMin = -2, xMax = 2 and the player at x = 5, resetX is 2.
        float resetX = Mathf.Clamp (player.position.x, xMin, xMax);
        float resetZ = Mathf.Clamp (player.position.z, zMin, zMax);

        mResetPoint = new Vector3 (resetX, transform.position.y, resetZ);

        // resetPoint keeps updating even while inactive; only the timer is skipped.
        if (!mActivated)
            return;

        if (activeTimer > 0f) {
            activeTimer -= Time.deltaTime;
        }
        else {
            mActivated = false;
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.tag == "Player") {
            mInTrigger = true;

            // Standing in the trigger while airborne marks the player as inside but does not
            // refresh activation.
            if (playerController.grounded) {
                mActivated = true;
                activeTimer = resetActiveTimer;
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
            mInTrigger = false;
    }
}
