/*
 * Shrinks the player's capsule radius to 0.25 while inside this trigger and restores the earlier
 * radius on exit, e.g. from 0.5 to 0.25 and back to 0.5.
 */
using UnityEngine;

public class ResizeColliderTrigger : MonoBehaviour 
{
	private float storedRadius = 0.5f;
	
	protected void Start()
	{
		collider.isTrigger = true;
	}
	
    protected void OnTriggerEnter( Collider other )
    {
        if( other.tag == "Player" )
        {
            // A radius already shrunk by an overlapping trigger is not stored.
            if( other.GetComponent<CapsuleCollider>().radius != 0.25f )
            {
                storedRadius = other.GetComponent<CapsuleCollider>().radius;
            }
            other.GetComponent<CapsuleCollider>().radius = 0.25f;
        }
    }

    protected void OnTriggerExit( Collider other )
    {
        if( other.tag == "Player" )
        {
            // Restores storedRadius, which stays at its initial 0.5 if the player entered with the
            // radius already at 0.25.
            other.GetComponent<CapsuleCollider>().radius = storedRadius;
        }
    }
}
