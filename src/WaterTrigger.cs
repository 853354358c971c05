/*
 * Sits under a Water object and tells that Water when the grounded player walks into it, so Water
 * switches to its special reset handling. Exits clear only this trigger's own flag.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class WaterTrigger : MonoBehaviour
{
    private PlayerController playerController;
    private Water waterVolume;

    private bool playerLeftTrigger = false;
    /// <summary>
    /// Starts true, so entering does nothing until the player has exited once.
    /// </summary>
    private bool playerInTrigger = true;
	
    void Start()
    {
        playerController = GameManager.currentWorld.playerController;

        // The parent must carry a Water component.
        waterVolume = transform.parent.GetComponent<Water> ();

		collider.isTrigger = true;
		this.gameObject.layer = 2;
    }
	
    void Update()
    {
        if (!playerLeftTrigger)
        {
            if (playerController.grounded)
            {
                playerLeftTrigger = false;
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Only grounded entries count, and only when the player is not already marked as inside.
        if (other.tag == "Player" && playerController.grounded) {
            if (!playerInTrigger) {
                playerInTrigger = true;
                waterVolume.playerEnteredSpecialTrigger ();
            }
        }

    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player" && playerInTrigger) {
            if (playerInTrigger) {
                playerInTrigger = false;
                playerLeftTrigger = true;
            }
        }
		
    }

}
