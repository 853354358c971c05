/*
 * Plays triggeredSound when any collider enters this trigger, only once unless repeat is set. At
 * start it adds an AudioSource if the object has none, with linear rolloff and no play on awake.
 */
using UnityEngine;

public class AudioVolumes : MonoBehaviour
{
	public AudioClip triggeredSound;
	public bool repeat = false;
	
	private bool hasPlayed = false;
	private bool debug = false;
	
	void Start()
	{
		if( !audio )
		{
			gameObject.AddComponent<AudioSource>();
			audio.rolloffMode = AudioRolloffMode.Linear;
			audio.playOnAwake = false;
		}
	}
	
	void OnTriggerEnter( Collider other )
	{
		if( debug )
		{
			Debug.Log( "In Trigger" );
		}
		if( !audio )
		{
			return;
		}
		
		if( !repeat )
		{
			if( !hasPlayed )
			{
				audio.PlayOneShot( triggeredSound );
			}
			
			hasPlayed = true;
		}
		else if( repeat )
		{
			audio.PlayOneShot( triggeredSound );
		}
	}
}
