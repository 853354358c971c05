/*
 * A trigger box that reports whether it overlaps any collider that is not the player and not a
 * trigger. The trigger callbacks set per-frame flags, and LateUpdate reads and clears them,
 * because physics callbacks run before LateUpdate in each frame. When the only thing hit is a
 * BlockingVolume, it spawns a shield prefab on the volume's face, unless one already exists.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class CollisionTestBox : MonoBehaviour
{
    public bool activated
    {
        get
        {
            return mActivated;
        }
    }
	/// <summary>
	/// Set by the trigger callbacks and cleared in LateUpdate on any frame with no qualifying
	/// overlap, so it stays true only while something is touching.
	/// </summary>
	private bool mActivated = false;

    private bool collidedThisFrame = false;

    private GameObject blockingVolumeShield;

    private Transform blockingVolume;
    /// <summary>
    /// Only OnTriggerEnter records the volume and sets collidedWithBlockingVolume, so a shield can
    /// spawn only on the frame a volume is first entered.
    /// </summary>
    private string blockingVolumeName = string.Empty;
    private bool collidedWithBlockingVolume = false;
    private bool collidedWithOther = false;

    void Awake()
    {
        this.collider.isTrigger = true;
    }

    void Start()
    {
        blockingVolumeShield = GameManager.commonAssets.blockingVolumeShield;
        this.gameObject.layer = 2; //THIS IS THE IGNORE RAYCAST LAYER
    }

    void LateUpdate()
    {
        if (!collidedThisFrame) {
            mActivated = false;
            return;
        }

        // No shield spawns when any other solid collider overlapped in the same frame.
        if (collidedWithBlockingVolume && !collidedWithOther) {
			collidedWithBlockingVolume = false;

            // Looks the shield up by its instantiated name, so at most one shield exists at a
            // time.
            if (GameObject.Find("Blocking Volume Shield(Clone)")) {
				collidedThisFrame = false;
				return;
			}

            // Names containing "left" or "right" are treated as side walls: the shield takes the
            // volume's x and is turned 90° about y. Any other name takes the volume's z, with no
            // rotation. In both cases it is pushed half a unit forward from this box.
            if(blockingVolumeName.ToLower().Contains("left") ||
               blockingVolumeName.ToLower().Contains("right"))
            {
                Vector3 spawnPos = new Vector3(blockingVolume.position.x, this.transform.position.y, this.transform.position.z) + this.transform.TransformDirection(Vector3.forward/2f);
                Instantiate(blockingVolumeShield, spawnPos, Quaternion.Euler(new Vector3(0f, 90f, 0f)));
            }
            else
            {
                Vector3 spawnPos = new Vector3(this.transform.position.x, this.transform.position.y, blockingVolume.position.z) + this.transform.TransformDirection(Vector3.forward/2f);
                Instantiate(blockingVolumeShield, spawnPos, Quaternion.identity);
            }
        }
        
		collidedWithOther = false;
        collidedWithBlockingVolume = false;
		collidedThisFrame = false;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "IgnoreTestColliders")
            return;

        // The player and other triggers never count, and IgnoreTestColliders was already filtered
        // out above.
        if (other.tag != "Player" && !other.isTrigger) {
            collidedThisFrame = true;
            mActivated = true;

            if (other.tag != "BlockingVolume") {
                collidedWithOther = true;
            }

            if (other.tag == "BlockingVolume") {
                blockingVolumeName = other.name;
                blockingVolume = other.transform;
                collidedWithBlockingVolume = true;
            }
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.tag == "IgnoreTestColliders")
            return;

        if (other.tag != "Player" && !other.isTrigger) {
            collidedThisFrame = true;
			mActivated = true;
            
            if (other.tag != "BlockingVolume") {
                collidedWithOther = true;
            }
		}
    }
}
