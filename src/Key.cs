/*
 * Keeps a key hidden until TRANSITION_COMPLETE makes it appear with a poof. When the player enters
 * it and overrideCinematic is not set, the player is stopped, placed at the key's parent and
 * unrotated. The victory key is then spawned, the parent destroyed, KEY_FOUND broadcast and the
 * collect sound played.
 */
using UnityEngine;

/// <summary>
/// Destroys the self upon completion
/// </summary>
public class Key : MonoBehaviour
{
    protected bool overrideCinematic = false;
    private GameObject victoryKey;
    private Transform player = null;
	public AudioSource keySource;
	private AudioClip keyCollectSound;
	
	protected void Awake()
	{
		tag = "Key";
		collider.isTrigger = true;
		renderer.enabled = false;
	}
	
	protected virtual void Start()
	{
        Messenger.AddListener(ListenerNames.TRANSITION_COMPLETE, appear);
        victoryKey = GameManager.commonAssets.victoryKey;
        player = GameManager.currentWorld.player;
		keyCollectSound = GameManager.audioAssets.keyCollect;
	}
	
	protected virtual void OnTriggerEnter( Collider other )
	{
		if( other.tag != "Player" ) 
		{ 
			return; 
		}
		
		if( overrideCinematic ) 
		{ 
			return; 
		}
		
		player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        player.position = transform.parent.position;
        player.rotation = Quaternion.identity;
		
		Instantiate( victoryKey );
		Destroy( transform.parent.gameObject );
		
		Messenger.Broadcast( ListenerNames.KEY_FOUND );
		
		// Unity's Destroy takes effect after this frame, so this call still runs; if keySource
		// sits under the destroyed parent, it goes with it.
		playKeyCollectSound();
	}
	
	void appear()
	{
        renderer.enabled = true;
        Instantiate( GameManager.commonAssets.poofParticle, transform.position, Quaternion.identity );
	}
	
	void playKeyCollectSound()
	{
		keySource.clip = keyCollectSound;
		keySource.Play();
	}
	
    protected void OnDestroy()
    {
        Messenger.RemoveListener(ListenerNames.TRANSITION_COMPLETE, appear);
    }
}
