/*
 * Drives a water container that either pours forever or is filled and emptied. An infinite
 * container emits water and plays a looping pour sound while its page is upright. A finite one
 * fills while it overlaps an activated PourWaterTrigger, playing its fill clip forward. Once full,
 * it empties when its page stands upright by playing the clip backward, then reports watered until
 * the page leaves upright. Its page, left or right, is set at TRANSITION_COMPLETE from its x
 * position. PourWaterTrigger reads hasWater, watered and infiniteWater from here.
 */
using UnityEngine;
using System.Collections;

public class WaterContainer : MonoBehaviour 
{
	public ParticleEmitter waterParticle;
	public bool infiniteWater = true;

    /// <summary>
    /// Saved normalized time of the fill clip: 0 when empty, 1 when full, and in between when a
    /// fill was cut short.
    /// </summary>
    public float animTime
    {
        get { return mAnimTime; }
    }
    private float mAnimTime;
	
    public bool hasWater
    {
        get { return mHasWater; }
    }
    private bool mHasWater;

    public bool leftPage
    {
        get { return mLeftPage; }
    }
    /// <summary>
    /// Stays true unless transitionComplete finds the container at a negative x.
    /// </summary>
    private bool mLeftPage = true;

	/// <summary>
	/// Set when an emptying pour reaches the clip's start and cleared once the page leaves upright;
	/// a finite container's PourWaterTrigger activates on it.
	/// </summary>
	public bool watered
	{
		get{ return mWatered; }
	}
	private bool mWatered = false;
	
    private AnimationClip fillAnim;
    PageFlip pageFlip;

    /// <summary>
    /// The interactive object's time when the fill clip took the animation over, given back when
    /// a fill is left unfinished.
    /// </summary>
    private float savedInteractAnimTime;   
	
    /// <summary>
    /// Scales fill and pour speed: the fill clip plays at +animRate and the pour at -animRate.
    /// </summary>
    public float animRate = 1.0f;
	
	public AudioSource wellPour;
	private AudioClip wellPouringSound;

	
    protected void Awake()
    {
        Messenger.AddListener( ListenerNames.TRANSITION_COMPLETE, transitionComplete );

        if (infiniteWater)
        {
            mHasWater = true;
        }

        // particle set up
        if ( waterParticle != null ) { waterParticle.emit = false; }

        // fail check, this should always be true
        if ( !GetComponent<BoxCollider>() ) { gameObject.AddComponent<BoxCollider>(); }

        // we need an animation clip so find it when the water container is instantiated.
        foreach ( AnimationState animState in animation )
        {
            // The first state whose name contains "fill", in any case, supplies fillAnim.
            if ( animState.name.ToLower().Contains( "fill" ) )
            {
                fillAnim = animState.clip;
                break;
            }
        }
		// if rigidbody is missing add one
		if( !GetComponent<Rigidbody>() ){ gameObject.AddComponent<Rigidbody>(); }
		// make it kinematic
		rigidbody.isKinematic = true;
		// With no gravity the kinematic body stays still, while the rigidbody lets its collider
		// take part in trigger contacts.
		rigidbody.useGravity = false;
    }
	
	protected void Start()
	{
		pageFlip = GameObject.FindGameObjectWithTag( "GameController" ).GetComponent<WorldManager>().pageFlip;
		wellPouringSound = GameManager.audioAssets.wellPouring;
	}
	
	protected void Update()
    {
        // program gets out of update if the water container is in infinite mode
        if ( infiniteWater )
        {
            // In infinite mode the sound check runs every frame, and emission is switched only
            // when it disagrees with the page being upright.
            if ( mLeftPage )
            {
				playPourSoundLeft();
				
                if ( pageFlip.leftUpright && !waterParticle.emit )
                {
                    waterParticle.emit = true; 
                }
                else if( !pageFlip.leftUpright && waterParticle.emit )
                {
                    waterParticle.emit = false;  
                }
            }
            else
            {
				playPourSoundRight();
				
                if ( pageFlip.rightUpright && !waterParticle.emit )
                {
                    waterParticle.emit = true; 
                }
                else if( !pageFlip.rightUpright && waterParticle.emit )
                {
                    waterParticle.emit = false;  
                }
            }

            return;
        }

		// while there is water in the container, the animation rewinds
		
        if ( mHasWater )
        {
            // pageCheck pours only while the page is upright and otherwise clears watered; an
            // empty container just keeps emission off.
            pageCheck();
        }
        else
        {
            if ( waterParticle != null && waterParticle.emit ) { waterParticle.emit = false; }
        }
    }

    private void pageCheck()
    {
        if ( !mHasWater ) { return; }

        if ( leftPage )
        {
            if ( fillAnim != null )
            {
                if ( pageFlip.leftUpright )
                {
                    // The pour plays the fill clip backward from mAnimTime, so a full container
                    // runs from 1 down toward 0.
                    if ( mHasWater && !animation.isPlaying )
                    {
                        animation[fillAnim.name].normalizedTime = mAnimTime;
                        animation[fillAnim.name].speed = -1 * animRate;
                        animation.clip = fillAnim;
                        animation.Play();
                    }

                    // Below 0.05 the pour counts as done: the container is empty, watered is set,
                    // and resetAnimation returns the clip to its start.
                    if ( animation[fillAnim.name].normalizedTime < 0.05 )
                    {
                        mAnimTime = 0;
                        mHasWater = false;
                        mWatered = true;

                        StartCoroutine( resetAnimation() );
                    }
                }
                else
                {
                    // Watered lasts only while the page stays upright.
                    if( mWatered )
                    {
                        mWatered = false; 
                    }
                }
            }
        }
        else
        {
            if ( pageFlip.rightUpright )
            {
                if ( mHasWater && !animation.isPlaying )
                {
                    animation[fillAnim.name].normalizedTime = mAnimTime;
                    animation[fillAnim.name].speed = -1 * animRate;
                    animation.clip = fillAnim;
                    animation.Play();
                }

                if ( animation[fillAnim.name].normalizedTime < 0.05 )
                {
                    mAnimTime = 0;
                    mHasWater = false;
                    mWatered = true;
                    
                    StartCoroutine( resetAnimation() );
                }
            }
            else
            {
                if (mWatered)
                {
                    mWatered = false; 
                }
            }
        }
    }

    protected void OnTriggerStay( Collider other )
    {
        if ( infiniteWater )
        {
            return;
        }

        // only can interact with a water trigger
        if ( other.tag == "PourWaterTrigger" )
        {
            PourWaterTrigger pourWaterTrigger = other.GetComponent<PourWaterTrigger>();

            if ( pourWaterTrigger.activated && !mHasWater )
            {
                // The fill starts only when nothing is playing, and it resumes from mAnimTime so
                // an earlier interrupted fill continues.
                if ( !animation.isPlaying )
                {
                    if ( GetComponent<InteractiveObject>() ) { savedInteractAnimTime = GetComponent<InteractiveObject>().animTime; }
                    animation[fillAnim.name].normalizedTime = mAnimTime;
                    animation[fillAnim.name].speed = 1 * animRate;
                    animation.clip = fillAnim;
                    animation.Play();
                }
                
                // Past 0.95 counts as full; mAnimTime becomes 1, so the later pour starts from the
                // clip's end.
                if ( animation[fillAnim.name].normalizedTime > 0.95f )
                {
                    mAnimTime = 1;
                    mHasWater = true;
                }
            }
        }       
    }

    protected void OnTriggerExit( Collider other )
    {
        if ( infiniteWater )
        {
            return;
        }

        // Exits matter only while the fill clip is the current clip.
        if ( animation.clip != fillAnim )        
                return;

        // only can interact with a water trigger
        if ( other.tag == "PourWaterTrigger" )
        {
            PourWaterTrigger pourWaterTrigger = other.GetComponent<PourWaterTrigger>();

            if ( animation.isPlaying )
            {
                // Leaving mid-fill keeps progress: leaving at 0.4 stores 0.4, and the next fill
                // resumes from there.
                if ( pourWaterTrigger.activated && !mHasWater )
                {
                    mAnimTime = animation[fillAnim.name].normalizedTime;
                    animation.Stop();                    
                    
                    if ( GetComponent<InteractiveObject>() )
                    {
                        GetComponent<InteractiveObject>().animTime = savedInteractAnimTime;
                    }                 
                }
            }
        }        
    }
    
    IEnumerator resetAnimation()
    {
        // Plays backward from 0.01 at speed 10 for about four frames, then stops the clip.
        animation[fillAnim.name].normalizedTime = 0.01f;
        animation[fillAnim.name].speed = -10;
        animation.Play();
        
        yield return new WaitForSeconds( Time.deltaTime * 4f );
        
        animation.Stop();
    }
	
	protected void transitionComplete()
	{
		Messenger.RemoveListener( ListenerNames.TRANSITION_COMPLETE, transitionComplete );
		// A container at x = -2 goes to the right page, while x = 0 or above stays left; removing
		// the listener makes this run once.
		if( transform.position.x < 0 )
		{
			mLeftPage = false;
		}
	}
	
	/// <summary>
	/// The looping pour sound starts when the left page stands upright and stops only when it is
	/// down, so it keeps playing while the page is between the two.
	/// </summary>
	protected void playPourSoundLeft()
	{
		// play sound on left page upright
		if( !wellPour.isPlaying && pageFlip.leftUpright )
		{
			wellPour.clip = wellPouringSound;
			wellPour.loop = true;
			wellPour.Play();
		}
		else if( wellPour.isPlaying && pageFlip.leftDown )
		{
			wellPour.Stop();
		}
	}
	
	protected void playPourSoundRight()
	{
		// play sound on right page upright
		if( !wellPour.isPlaying && pageFlip.rightUpright )
		{
			wellPour.clip = wellPouringSound;
			wellPour.loop = true;
			wellPour.Play();
		}
		else if( wellPour.isPlaying && pageFlip.rightDown )
		{
			wellPour.Stop();
		}
	}
}
