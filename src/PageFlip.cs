/*
 * Drives a book's left and right page-turn animations from the public leftFlipped and rightFlipped
 * flags, and holds the page sounds. Awake makes sure there are audio sources and fetches the
 * "leftFlip" and "rightFlip" clips from the legacy Animation component; Start then takes the
 * particle prefabs and sound arrays from GameManager. While input is accepted, each FixedUpdate
 * ramps one shared signed speed, applies it to both clips and clamps their normalized time to
 * 0..1. It then runs either the up or the down routine for each side. Those routines keep per-side
 * upright and down flags: reaching the clip's end pushes the player and marks the page upright,
 * and returning to 0 marks it down and spawns a particle.
 */
using UnityEngine;

public class PageFlip : MonoBehaviour
{
	/// <summary>
	/// Nothing in this class writes these; FixedUpdate reads them every step to choose each side's
	/// up or down routine.
	/// </summary>
	public bool leftFlipped;
	public bool rightFlipped;

	/// <summary>
	/// True once that side's clip has reached its end; the down routine clears it when the page
	/// starts back.
	/// </summary>
	private bool bLeftUpright;
	private bool bRightUpright;
	private bool bflipToggleDown;
	/// <summary>
	/// Signed playback speed shared by both clips: positive plays forward (page rising), negative
	/// plays in reverse. Awake starts it at 0.
	/// </summary>
	private float _flipSpeed;

	public bool isActive = true;
	public bool acceptInput = true;
	
	private AnimationClip mRightFlipAnim;
	private AnimationClip mLeftFlipAnim;
	/// <summary>
	/// Start true, meaning the page rests flat; they turn false as soon as the page is asked to
	/// move.
	/// </summary>
	private bool bLeftDown = true;
	private bool bRightDown = true;
	/// <summary>
	/// Units per second. With a 0.02 s step, speed gains 0.03 a step, so going from 0.1 to 0.6
	/// takes about 17 steps.
	/// </summary>
	private float flipAcceleration = 1.5f;
	private float maxFlipSpeed = 0.6f;
	private float minFlipSpeed = 0.1f;

	private AudioClip[] pageUpStartSound;
	private AudioClip[] pageUpEndSound;
	private AudioClip[] pageDownStartSound;
	private AudioClip[] pageDownEndSound;
	private AudioClip pageMiddleLoopSound;
	public AudioSource audio_OneShot;
	public AudioSource audio_Loop;

	private bool hasPlayed;

	private GameObject rightPageDownParticle;
	private GameObject leftPageDownParticle;

	public float flipSpeed
	{
		get { return _flipSpeed; }
		set { _flipSpeed = value; }
	}
	
	public AnimationClip rightFlipAnim
	{
		get { return mRightFlipAnim; }
	}
	public AnimationClip leftFlipAnim
	{
		get { return mLeftFlipAnim; }
	}
	
	public bool flipToggleDown
	{
		get { return bflipToggleDown; }
	}
	
	public bool leftUpright
	{
		get { return bLeftUpright; }
	}
	public bool rightUpright
	{
		get { return bRightUpright; }
	}
	
	public bool leftDown
	{
		get { return bLeftDown; }
	}
	
	public bool rightDown
	{
		get { return bRightDown; }
	}

	void Awake ()
	{
		// With no source, two are added. Unless audio_OneShot is already assigned, the first
		// source fills it, and each later source overwrites audio_Loop, so with two sources the
		// second one loops.
		if(!GetComponent<AudioSource>())
		{
			gameObject.AddComponent<AudioSource> ();
			gameObject.AddComponent<AudioSource> ();
		}
		foreach(AudioSource source in GetComponents<AudioSource> ())
		{
			source.rolloffMode = AudioRolloffMode.Linear;
			if(audio_OneShot == null)
			{
				audio_OneShot = source;
			}
			else
			{
				audio_Loop = source;
			}
		}

		gameObject.tag = "Book";
		_flipSpeed = 0;
		audio_OneShot.volume = 0.6f;
		// Comparing a Unity object with false is true when it is null, so a clip is only fetched
		// if none is set yet.
		if (mLeftFlipAnim == false && animation.GetClip("leftFlip"))
		{
			mLeftFlipAnim = animation.GetClip("leftFlip");
		}
		if (mRightFlipAnim == false && animation.GetClip("rightFlip"))
		{
			mRightFlipAnim = animation.GetClip("rightFlip");
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		rightPageDownParticle = GameManager.commonAssets.rightPageDownParticle;
		leftPageDownParticle = GameManager.commonAssets.leftPageDownParticle;
		pageUpStartSound = GameManager.audioAssets.pageFlip_Up_Start;
		pageUpEndSound = GameManager.audioAssets.pageFlip_Up_End;
		pageDownStartSound = GameManager.audioAssets.pageFlip_Down_Start;
		pageDownEndSound = GameManager.audioAssets.pageFlip_Down_End;
		pageMiddleLoopSound = GameManager.audioAssets.pageFlip_Middle_Loop;

		// The clips then play only through the CrossFade and Play calls in the side routines.
		animation.playAutomatically = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!isActive)
			return;

		if (acceptInput)
		{
			flipInput ();
		}
	}

	void flipInput ()
	{
		// Clearing the down flag on request stops the down routine from returning early when the
		// flag later clears.
		if (bRightDown && rightFlipped)
		{
			bRightDown = false;
		}

		if (bLeftDown && leftFlipped)
		{
			bLeftDown = false;
		}
	}
	
	bool toggleCheckRight ()
	{ 
		// True when the button was released this frame, or when the raw axis rounds to 0
		// (magnitude up to about 0.5).
		if (Input.GetButtonUp ("FlipRight") ||
			Mathf.Round (Input.GetAxisRaw ("FlipRight")) == 0f)
		{
			return true;		
		}
		
		return false;
	}
	
	bool toggleCheckLeft ()
	{ 	
		if (Input.GetButtonUp ("FlipLeft") ||
			Mathf.Round (Input.GetAxisRaw ("FlipLeft")) == 0f)	// no input from this button
		{
			return true; 
		}
		return false;
	}
	
	void FixedUpdate ()
	{
		if (!isActive)
		{
			return;
		}

		if (acceptInput)
		{
			if (!bRightDown)
			{
				if (rightFlipped || leftFlipped)
				{
					// If either flag is set, speed rises within [0.1, 0.6]; otherwise it falls
					// within [-0.6, -0.1]. Example: at -0.6 a request gives -0.57, which the clamp
					// lifts straight to 0.1, so a change of direction jumps to the minimum speed
					// of the new sign.
					_flipSpeed = Mathf.Clamp (_flipSpeed + flipAcceleration * Time.deltaTime, minFlipSpeed, maxFlipSpeed);
				}
				else
				{
					_flipSpeed = Mathf.Clamp (_flipSpeed - flipAcceleration * Time.deltaTime, -maxFlipSpeed, -minFlipSpeed);
				}
			}
			else
			{
				if (leftFlipped || rightFlipped)
				{
					_flipSpeed = Mathf.Clamp (_flipSpeed + flipAcceleration * Time.deltaTime, minFlipSpeed, maxFlipSpeed);
				}
				else
				{
					_flipSpeed = Mathf.Clamp (_flipSpeed - flipAcceleration * Time.deltaTime, -maxFlipSpeed, -minFlipSpeed);
				}
			}
			// Both clips share one speed, so the same value drives whichever page is moving.
			animation[mLeftFlipAnim.name].speed = _flipSpeed;
			animation[mRightFlipAnim.name].speed = _flipSpeed;
		}

		// Reverse or forward playback can overshoot. Pinning time to 0..1 keeps the down routine's
		// exact-0 test and the up routine's near-1 test reachable.
		if (animation[mLeftFlipAnim.name].normalizedTime < 0f)
		{
			animation[mLeftFlipAnim.name].normalizedTime = 0f;
		}

		if (animation[mLeftFlipAnim.name].normalizedTime > 1f)
		{
			animation[mLeftFlipAnim.name].normalizedTime = 1f;
		}

		if (animation[mRightFlipAnim.name].normalizedTime < 0f)
		{
			animation[mRightFlipAnim.name].normalizedTime = 0f;
		}

		if (animation[mRightFlipAnim.name].normalizedTime > 1f)
		{
			animation[mRightFlipAnim.name].normalizedTime = 1f;
		}

		if (leftFlipped)
		{
			leftUpAnim ();
		}
		
		if (!leftFlipped)
		{
			leftDownAnim ();
		}
		
		if (rightFlipped)
		{
			rightUpAnim ();
		}
		
		if (!rightFlipped)
		{
			rightDownAnim ();
		}
	}

	/// <summary>
	/// Does nothing once upright. At the clip's end it pushes the player along -x with force 2000,
	/// pins time at 1 and marks the page upright; until then CrossFade keeps the clip playing.
	/// </summary>
	void leftUpAnim ()
	{
		if (bLeftUpright)
		{
			return;
		}

		bLeftDown = false;

		// Without input, FixedUpdate does not set the speed, so the up and down routines copy it
		// here instead.
		if (!acceptInput)
		{
			animation[mLeftFlipAnim.name].speed = _flipSpeed;
		}

		if (Mathf.Approximately (animation[mLeftFlipAnim.name].normalizedTime, 1))
		{
			GameManager.currentWorld.player.rigidbody.AddForce (-Vector3.right * 2000f); 					
			animation[mLeftFlipAnim.name].normalizedTime = 1.0f;
			bLeftUpright = true;
		}
		else
		{
			animation.CrossFade (mLeftFlipAnim.name);
		}
	}
	
	void leftDownAnim ()
	{
		if (bLeftDown)
		{
			return;
		}

		if (!acceptInput)
		{
			// Forces reverse playback at the current magnitude, whatever the sign of the speed.
			animation[mLeftFlipAnim.name].speed = -Mathf.Abs (flipSpeed);
		}

		if (bLeftUpright)
		{
			// Moves an upright page back just under its clamped end before it plays in reverse.
			animation[mLeftFlipAnim.name].normalizedTime = 0.99f;
			bLeftUpright = false;
		}
		
		// Reaching exactly 0 relies on the clamp in FixedUpdate. It marks the page down, so the
		// particle spawns once per landing.
		if (animation[mLeftFlipAnim.name].normalizedTime == 0.0f)
		{
			bLeftDown = true;
			Instantiate (leftPageDownParticle);
		}
		else
		{
			animation.CrossFade (mLeftFlipAnim.name);
		}
	}
	
	/// <summary>
	/// Mirror of leftUpAnim, but it pushes the player along +x.
	/// </summary>
	void rightUpAnim ()
	{
		
		if (bRightUpright)
		{
			return;
		}

		bRightDown = false;

		if (!acceptInput)
		{
			animation[mRightFlipAnim.name].speed = _flipSpeed;
		}

		if (Mathf.Approximately (animation[mRightFlipAnim.name].normalizedTime, 1))
		{	
			GameManager.currentWorld.player.rigidbody.AddForce (Vector3.right * 2000f); 
			animation[mRightFlipAnim.name].normalizedTime = 1.0f;
			bRightUpright = true;
		}
		
		if (!bRightUpright)
		{
			animation.CrossFade (mRightFlipAnim.name);			
		}
	}
	
	void rightDownAnim ()
	{
		if (bRightDown)
		{
			return;
		}

		if (!acceptInput)
		{
			animation[mRightFlipAnim.name].speed = -Mathf.Abs (flipSpeed);
		}

		if (bRightUpright)
		{
			animation[mRightFlipAnim.name].normalizedTime = 0.99f;
			bRightUpright = false;
		}
		
		if (animation[mRightFlipAnim.name].normalizedTime == 0.0f)
		{
			bRightDown = true;
			Instantiate (rightPageDownParticle);
		}
		if (!bRightDown)
		{
			// Unlike the left side, this side restarts the clip with Play rather than CrossFade.
			animation.Play (mRightFlipAnim.name);
		}
	}

	/// <summary>
	/// For a speed of 0 or more, plays a random up-start clip and starts the middle loop unless it
	/// is already playing or the world is in cinematic mode. Random.Range with ints excludes its
	/// upper bound, and each array needs at least one clip.
	/// </summary>
	void pageStartSound ()
	{
		if(_flipSpeed >= 0)
		{
			audio_OneShot.clip = pageUpStartSound[Random.Range (0, pageUpStartSound.Length)];
			audio_OneShot.Play ();
			audio_Loop.loop = true;
			audio_Loop.clip = pageMiddleLoopSound;
			if(!audio_Loop.isPlaying && !GameManager.currentWorld.cinematicMode)
			{
				audio_Loop.Play ();
			}
		}
		else if(_flipSpeed <= 0)
		{
			return;
		}
	}
	
	/// <summary>
	/// Up-end clip for a speed of 0 or more, and stops the middle loop.
	/// </summary>
	void pageEndSound ()
	{
		if(_flipSpeed >= 0)
		{
			audio_OneShot.clip = pageUpEndSound[Random.Range (0, pageUpEndSound.Length)];
			audio_OneShot.Play ();
			if(audio_Loop.isPlaying)
			{
				audio_Loop.Stop ();
			}
		}
		else if(_flipSpeed <= 0)
		{
			return;
		}
	}

	/// <summary>
	/// Down-side version of pageStartSound. At a speed of exactly 0, both it and the forward
	/// version play.
	/// </summary>
	void reverseStartSound ()
	{
		if(_flipSpeed <= 0)
		{
			audio_OneShot.clip = pageDownStartSound[Random.Range (0, pageDownStartSound.Length)];
			audio_OneShot.Play ();
			audio_Loop.loop = true;
			audio_Loop.clip = pageMiddleLoopSound;
			if(!audio_Loop.isPlaying && !GameManager.currentWorld.cinematicMode)
			{
				audio_Loop.Play ();
			}
		}
		else
		{	
			return;
		}
	}
	void reverseEndSound ()
	{
		if(_flipSpeed <= 0)
		{
			audio_OneShot.clip = pageDownEndSound[Random.Range (0, pageDownEndSound.Length)];
			audio_OneShot.Play ();
			if(audio_Loop.isPlaying)
			{
				audio_Loop.Stop ();
			}
		}
		else if(_flipSpeed >= 0)
		{
			return;
		}
	}
	
	/// <summary>
	/// Unlike the start sounds, this does not check cinematic mode.
	/// </summary>
	void middleLoopSound ()
	{
		audio_Loop.loop = true;
		audio_Loop.clip = pageMiddleLoopSound;
		if(!audio_Loop.isPlaying)
		{
			audio_Loop.Play ();
		}
	}
	
	void stopMiddleLoopSound ()
	{
		if(audio_Loop.isPlaying)
		{
			audio_Loop.Stop ();
		}
	}

	/// <summary>
	/// Skipped during a reverse transition. When the speed is 0 or less it plays an up-start clip
	/// and sets hasPlayed; after that, a positive speed plays a down-end clip and stops the loop.
	/// </summary>
	void transitionPageStartSound ()
	{
		if(GameManager.reverseTransition)
		{
			return;
		}

		if(_flipSpeed <= 0)
		{
			audio_OneShot.clip = pageUpStartSound[Random.Range (0, pageUpStartSound.Length)];
			audio_OneShot.Play ();
			audio_Loop.loop = true;
			audio_Loop.clip = pageMiddleLoopSound;
			if(!audio_Loop.isPlaying)
			{
				audio_Loop.Play ();
			}
			hasPlayed = true;
		}
		else if(hasPlayed)
		{
			audio_OneShot.clip = pageDownEndSound[Random.Range (0, pageDownEndSound.Length)];
			audio_OneShot.Play ();
			if(audio_Loop.isPlaying)
			{
				audio_Loop.Stop ();
			}
		}
	}
	
	/// <summary>
	/// Skipped during a reverse transition; otherwise it plays an up-end clip whatever the speed.
	/// </summary>
	void transitionPageEndSound ()
	{
		if(GameManager.reverseTransition)
		{
			return;
		}

		audio_OneShot.clip = pageUpEndSound[Random.Range (0, pageUpEndSound.Length)];
		audio_OneShot.Play ();
		if(audio_Loop.isPlaying)
		{
			audio_Loop.Stop ();
		}
	}
	
	/// <summary>
	/// Down-end version of transitionPageEndSound, with the same reverse-transition guard.
	/// </summary>
	void transitionPageDownEndSound ()
	{
		if(GameManager.reverseTransition)
		{
			return;
		}

		audio_OneShot.clip = pageDownEndSound[Random.Range (0, pageDownEndSound.Length)];
		audio_OneShot.Play ();
		if(audio_Loop.isPlaying)
		{
			audio_Loop.Stop ();
		}
	}
}
