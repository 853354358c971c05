/*
 * Grows a beanstalk through three stage models held in beanstalks. Growth is triggered by a SunUp
 * message or by an activated pour trigger staying inside this trigger. Each grow plays the sound,
 * advances currentState, starts the grow clip if it is idle, and blooms the leaf set tied to stage
 * 1 or 2. animationCheckpoint pauses the clip mid-way and saves its time, so the next grow resumes
 * there, and it makes Update re-show only the model for currentState. Watering also runs a timed
 * camera cinematic.
 */
using UnityEngine;
using System.Collections;

public class Beanstalk : MonoBehaviour 
{
	public GameObject[] beanstalks = new GameObject[3];
	public bool growInstantly = false;
	public bool delayGrowth = false;
	
	public BeanLeaf[] leaves_sproutAtHalfGrown;
	
	public BeanLeaf[] leaves_sproutAtFullGrown;
	
	private bool watered = false;
	private bool sunUp = false;
	private bool fullGrown = false;
	private float animRate = 0.25f;
	
	private AnimationClip growAnim;
	private float animTime = 0f;
	
	private int currentState = 0;
	private bool inactiveBeanstalksHidden = false;
	
	public float moveTime = 1f;
	public float cinematicTime = 2f;
	public Transform cameraTransform;
	
	private AudioSource beanstalkSource;
	private AudioClip beanstalkSound;
	
	protected void Awake()
	{
		// Three models are assumed; each gets a BoxCollider if it has none, so later steps can
		// toggle it.
		for( int i=0; i<3; i++ )
		{
			if( beanstalks[i].collider == null )
			{
				beanstalks[i].AddComponent<BoxCollider>();
			}
		}
		
		Messenger.AddListener( "SunUp", sunrise );
		
		collider.isTrigger = true;
		
		// The last animation state whose name contains "grow", in any case, supplies the grow
		// clip.
		foreach( AnimationState animState in animation )
		{
			if( animState.name.ToLower().Contains( "grow" ) )
			{
				growAnim = animState.clip;
			}
		}
		
		animation[growAnim.name].speed = animRate;
		animation[growAnim.name].normalizedTime = animTime;
		animation.playAutomatically = false;
		
		if( growInstantly )
		{
			// Start has not run yet, and it sets the source grow plays on.
			Start();
			grow();
		}
	}
	
	protected void Start()
	{
		beanstalkSource = GameManager.commonAssets.cinematicSource;
		beanstalkSound = GameManager.audioAssets.beastalkGrowing;
	}
	
	protected void Update()
	{
		if( fullGrown ) { return; }
		
		// Runs once after each checkpoint, because animationCheckpoint clears the flag and this
		// pass shows only beanstalks[currentState].
		if( !inactiveBeanstalksHidden )
		{
			hideInactiveBeanstalks();
		}
	}
	
	void hideInactiveBeanstalks()
	{
		for( int i=0; i<beanstalks.Length; i++ )
		{
			if( currentState != i )
			{
				beanstalks[i].renderer.enabled = false;
				beanstalks[i].collider.enabled = false;
			}
			else
			{
				beanstalks[i].renderer.enabled = true;
				beanstalks[i].collider.enabled = true;
			}
		}
		
		inactiveBeanstalksHidden = true;
	}
	
	void grow()
	{
		playBeanstalkSound();
		
		// Two grows take the stage from 0 to 2, e.g. sunrise gives 1 and watering then gives 2.
		currentState++;
		
		//animation plays wrong if you spam this action
		if( !animation.isPlaying )
		{
			// While the clip runs, the last model is shown whatever the stage; the next checkpoint
			// restores the stage model through Update.
			for( int i=0; i<3; i++ )
			{
				if( i < 2 )
				{
					beanstalks[i].renderer.enabled = false;
					beanstalks[i].collider.enabled = false;
				}
				else
				{
					beanstalks[i].renderer.enabled = true;
					beanstalks[i].collider.enabled = true;
				}
			}
			
			if( currentState == 1 ) 
			{
				foreach( BeanLeaf beanleaf in leaves_sproutAtHalfGrown )
				{
					beanleaf.bloom( animRate );
				}
			}
			
			if( currentState == 2 ) 
			{
				foreach( BeanLeaf beanleaf in leaves_sproutAtFullGrown ) 
				{
					beanleaf.bloom( animRate );
				}
				
				if( growInstantly )
				{
					foreach( BeanLeaf beanleaf in leaves_sproutAtHalfGrown )
					{
						beanleaf.bloom( animRate );
					}
				}
			}
			
			// Resumes from the time saved by animationCheckpoint, which is 0 on the first grow.
			animation[growAnim.name].normalizedTime = animTime;
			animation.clip = growAnim;
			animation.Play();
		}
		else if( currentState == 2 )
		{
			// The playing stage runs on into the full-grown one, so its leaves bloom now.
			foreach( BeanLeaf beanleaf in leaves_sproutAtFullGrown )
			{
				beanleaf.bloom( animRate );
			}
		}
	}
	
	void sunrise()
	{
		if( delayGrowth )
		{
			// The first SunUp is consumed here and the listener stays registered for the next one.
			delayGrowth = false;
			return;
		}
		
		// Removing the listener here and setting sunUp keeps OnDestroy from removing it a second
		// time.
		Messenger.RemoveListener( "SunUp", sunrise );
		
		sunUp = true;
		
		grow();
	}
	
	void OnTriggerStay( Collider other )
	{
		// The watered flag, together with removing this object's collider and rigidbody, makes
		// this fire once.
		if( !watered && other.tag == "PourWaterTrigger" && other.GetComponent<PourWaterTrigger>().activated )
		{
			watered = true;
			
			Destroy( GetComponent<Collider>() );
			Destroy( GetComponent<Rigidbody>() );
		
			grow();
			startCinematic();
		}
	}
	
	void animationCheckpoint()
	{
		inactiveBeanstalksHidden = false;
		
		// Stages below 2 stop here and wait for the next grow; with growInstantly that grow
		// follows at once, so the stalk runs on to full size.
		if( currentState < 2 )
		{
			animTime = animation[growAnim.name].normalizedTime;
			animation.Stop();
			
			if( growInstantly )
			{
				grow();
			}
		}
	}
	
	void animationEnd()
	{
		animation.Stop();
	}
	
	void startCinematic()
	{
		// With the default times the camera reaches cameraTransform after 1 s, and cinematic mode
		// ends 2 s after the tween starts.
		GameManager.currentWorld.enableCinematicMode( GameManager.mainCamera, false );
		
		iTween.MoveTo( GameManager.mainCamera.gameObject, cameraTransform.position, moveTime );
		iTween.RotateTo( GameManager.mainCamera.gameObject, cameraTransform.eulerAngles, moveTime );
		
		StartCoroutine( endCinematic() );
	}
	
	IEnumerator endCinematic()
	{
		yield return new WaitForSeconds( cinematicTime );
		
		GameManager.currentWorld.disableCinematicMode();
	}
	
	void OnDestroy()
	{
		if( !sunUp ) { Messenger.RemoveListener( "SunUp", sunrise ); }
	}
	
	void playBeanstalkSound()
	{
		// The shared cinematic source is reused, so this replaces whatever clip it was playing.
		beanstalkSource.clip = beanstalkSound;
		beanstalkSource.Play();
	}
}
