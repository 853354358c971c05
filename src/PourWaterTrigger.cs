/*
 * Tracks whether its water container is pouring onto this trigger. Each frame the trigger follows
 * the container while the container's page is down, and cancels watering whenever that page is not
 * upright. With water present it starts emission once; for an infinite container it becomes
 * activated after pourTimer seconds. An emptied finite container that reports watered activates it
 * straight away. Beanstalk and WaterContainer read activated in their trigger checks.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(BoxCollider))]

/// <summary>
/// Script that lies on pour trigger object and determines whether it is activated by a water container
/// </summary>
public class PourWaterTrigger : MonoBehaviour 
{
	public WaterContainer waterContainer;
	
    public float pourTimer = 2f;
	
    public bool activated
    {
        get { return mActivated; }
    }
    public bool mActivated;

    public bool watering
    {
        get { return mWatering; }
    }
    bool mWatering;

    Vector3 startPosition;
    Vector3 waterContainerStartPosition;
    PageFlip pageFlip;


	protected void Awake()
	{
		tag = ("PourWaterTrigger");
		collider.isTrigger = true;

        Destroy( GetComponent<Renderer>() );
	}
	
	protected void Start()
	{
		pageFlip = GameObject.FindGameObjectWithTag( "GameController" ).GetComponent<WorldManager>().pageFlip;
	}

    protected void Update()
    {
		if( containerPageDown() )
        {
            transform.parent = waterContainer.transform;
        }
        else
        {
            transform.parent = null;            
        }

        // Leaving upright clears watering and activation and stops the pending pourTimer
        // coroutine, so flipping the page before the timer ends gives no activation.
        if ( !pageCheck() )
        {
            if ( mWatering )
            {
                mWatering = false;
                if( mActivated )
                {
                    mActivated = false;
                }
                if ( waterContainer.waterParticle != null )
                {
                    waterContainer.waterParticle.emit = false; 
                }
                StopAllCoroutines();
            }

            return;
        }

        if(!waterContainer.hasWater)
        {
            // A finite container activates only after its pour has emptied it, and watered drops
            // again once its page leaves upright.
            if (!waterContainer.infiniteWater && waterContainer.watered)
            {
                mActivated = true; 
            }
            return;
        }

        // mWatering keeps emission and the timer from restarting every frame.
        if(!mWatering)
        {
            mWatering = true;
            
            if ( waterContainer.waterParticle != null ) 
            {
                waterContainer.waterParticle.emit = true; 
            }
            
            if( waterContainer.infiniteWater )
            {
                StartCoroutine( waterPoured() );
            }
        }
    }
	
	private bool pageCheck()
    {
		if( waterContainer.leftPage )
        {
			if( pageFlip.leftUpright )
			{
				return true;
			}
			return false;
		}
		else
		{
			if( pageFlip.rightUpright )
			{
				return true;
			}
			return false;
		}
    }
	
	private bool containerPageDown()
	{
		if( waterContainer.leftPage )
        {
			if( pageFlip.leftDown )
			{
				return true;
			}
			return false;
		}
		else 
		{
			if( pageFlip.rightDown )
			{
				return true;
			}
			return false;
		}
    }
	
	IEnumerator waterPoured()
    {
        yield return new WaitForSeconds( pourTimer );
        mActivated = true;
    }
	
    protected void OnDestroy()
    {
        StopAllCoroutines();
    }
}
