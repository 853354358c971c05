/*
 * Hides an orb trigger until TRANSITION_COMPLETE shows it with a poof. When the player enters, it
 * broadcasts "OrbCollected" once, spawns the collection particle and sound, and destroys its
 * children and parent object. On TRANSITION_OUT it poofs and destroys the parent without
 * collecting. The listeners added in Awake are removed in OnDestroy.
 */
using UnityEngine;

/// <summary>
/// Destroys the self upon completion
/// </summary>
public class Collectible : MonoBehaviour
{
	public GameObject collectionParticle;
	public AudioClip collectionSound;
	
	private bool collected = false;
	
	protected void Awake()
	{
		collider.isTrigger = true;
		renderer.enabled = false;
		
		Messenger.AddListener(ListenerNames.TRANSITION_COMPLETE, transitionComplete);
		Messenger.AddListener(ListenerNames.TRANSITION_OUT, transitionOut);
		Messenger.AddListener( "OrbCollected", orbCollected );
	}
	
	void transitionComplete()
	{
		Instantiate( GameManager.commonAssets.poofParticle, transform.position, Quaternion.identity );
		renderer.enabled = true;
	}
	
	protected void OnTriggerEnter( Collider other )
	{
		if( other.tag == "Player" )
		{
			if( !collected )
			{
				collected = true;
				Messenger.Broadcast( "OrbCollected" );
			}
			Instantiate( collectionParticle, transform.position, Quaternion.identity ); 
			Instantiate ( GameManager.commonAssets.collectionParticleSound, transform.position, Quaternion.identity ); 
			
			for( int i=0; i<transform.childCount; i++ )
			{
				Destroy( transform.GetChild( i ).gameObject );
			}
			
			// Destroying the parent also destroys this object, which runs OnDestroy and
			// unsubscribes the three listeners.
			Destroy( transform.parent.gameObject );
		}
	}
	
	void transitionOut()
	{
		Instantiate( GameManager.commonAssets.poofParticle, transform.position, Quaternion.identity );
		Destroy( transform.parent.gameObject );
	}
	
	void orbCollected()
	{
		
	}
	
	void OnDestroy()
	{
		Messenger.RemoveListener( "OrbCollected", orbCollected );
		Messenger.RemoveListener(ListenerNames.TRANSITION_OUT, transitionOut);
		Messenger.RemoveListener(ListenerNames.TRANSITION_COMPLETE, transitionComplete);
	}
}
