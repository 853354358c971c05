/*
 * Launches the player along a curve from a jump pad to an exit point, and changes the mushroom's
 * look with the day cycle. An entry trigger picks the matching exit and midpoint through
 * setActiveTrigger. The jump pad then calls bounce, which tweens the player through its current
 * position, the midpoint and the exit while input is off. The bounce ends through the tween's
 * completion callback, a timed fail-safe or a HitWall message, and each of these calls
 * restorePlayerInput. SunUp and SunDown messages fade the second material and shrink or grow the
 * mesh.
 */
using UnityEngine;
using System.Collections;

public class Mushroom : MonoBehaviour 
{
	public AudioClip[] bounceSound;
	public GameObject mushroomMesh;
	public MushroomEntryTrigger[] entryTriggers;
	/// <summary>
	/// midPoints and exitPoints are read at the index an entry trigger has in entryTriggers, so the
	/// three arrays line up by position; a missing midpoint is computed instead.
	/// </summary>
	public Transform[] midPoints;
	public Transform[] exitPoints;
	public MushroomJumpPad mushroomJumpPad;
	private Vector3 maxScale;
	private Vector3 minScale;
	private bool mActivated;
	private bool mBounced;
	private MushroomEntryTrigger mActiveEntryTrigger;
	private Vector3 mActiveMidpoint;
	private Transform mActiveExitPoint;
	private int index;
	private float mBounceTime;
	/// <summary>
	/// Holds two points, midpoint then exit, after setActiveTrigger; bounce puts the player's
	/// position in front of them to make three.
	/// </summary>
	private Vector3[] mPath;
	private WorldManager world;
	private Transform player;
	private PageFlip pageFlip;
	private PlayerController playerController;
	private PlayerCamera playerCamera;
	private Transform playerModel;
	private PlayerAnimation playerAnimation;
	private AnimationClip landAnim;
	private bool leftPage;
	private Renderer[] mushroomRenderers;
	private Material dayMaterial;
	private Material nightMaterial;
	private Shader diffuseShader;
	public float bounceExponent = 12.0f;
	private bool isActive = true;
	private Vector3 virtualApex = Vector3.zero;
	private float transparencyRate = 1.0f;

	public bool activated
	{
		get { return mActivated; }
	}

	public bool bounced
	{
		get { return mBounced; }
	}

	public MushroomEntryTrigger activeEntryTrigger
	{
		get { return mActiveEntryTrigger; }
	}

	public Vector3 activeMidpoint
	{
		get { return mActiveMidpoint; }
	}

	public Transform activeExitPoint
	{
		get { return mActiveExitPoint; }
	}

	public float bounceTime
	{
		get { return mBounceTime; }
	}

	public Vector3[] path
	{
		get { return mPath; }
	}

	void Awake()
	{
		maxScale = mushroomMesh.transform.localScale;
		// The authored scale is the night size; sunrise shrinks the mesh to half of it.
		minScale = maxScale / 2.0f;
		mushroomRenderers = GetComponentsInChildren<Renderer>();

		// Layer 2 is Unity's Ignore Raycast layer.
		foreach (Transform midPoint in midPoints)
		{
			if (midPoint != null)
			{
				midPoint.gameObject.layer = 2;
			}
		}

		foreach (Transform exitPoint in exitPoints)
		{
			if (exitPoint != null)
			{
				exitPoint.collider.isTrigger = true;
				exitPoint.gameObject.layer = 2;
			}
		}

		// Until an entry trigger fires, the first entry and exit are used, so both arrays need at
		// least one element.
		mActiveEntryTrigger = entryTriggers[0];
		mActiveExitPoint = exitPoints[0];
	}

	void Start()
	{
		foreach (Renderer mushroomRenderer in mushroomRenderers)
		{
			// Each renderer gets gold in slot 0 with a diffuse shader and purple in slot 1 with a
			// transparent shader; only slot 1's alpha is faded later.
			mushroomRenderer.materials = new Material[] { GameManager.commonAssets.mushroomMaterial_Gold, GameManager.commonAssets.mushroomMaterial_Purple };
		}

		foreach (Renderer mushroomRenderer in mushroomRenderers)
		{
			mushroomRenderer.materials[0].shader = GameManager.commonAssets.diffuseShader;
			mushroomRenderer.materials[1].shader = GameManager.commonAssets.transparentShader;
		}

		Messenger.AddListener("SunUp", sunrise);
		Messenger.AddListener("SunDown", sunset);
		Messenger.AddListener("HitWall", hitWall);
		Messenger.AddListener(ListenerNames.TRANSITION_COMPLETE, transitionComplete);

		if (!audio)
		{
			gameObject.AddComponent<AudioSource>();
			audio.rolloffMode = AudioRolloffMode.Linear;
		}

		world = GameManager.currentWorld;
		player = world.player;
		playerController = world.playerController;
		playerCamera = world.playerCamera;
		playerModel = world.playerModel;
		playerAnimation = world.playerAnimation;
		pageFlip = world.pageFlip;
		landAnim = playerAnimation.landAnim;

		// Applies the current time of day at once, without waiting for the next message.
		if (world.sunUp)
		{
			sunrise();
		}
		else
		{
			sunset();
		}

		// Replaces any clips assigned in the inspector with the shared bounce sounds.
		bounceSound = GameManager.audioAssets.bounceSounds;
	}

	void Update()
	{
		// bounce is refused while this mushroom's page side is not down.
		if (pageFlipped())
		{
			isActive = false;
		}
		else
		{
			isActive = true;
		}

		// Once the player is back on the ground, the entry choice is released one second later
		// through resetActiveTrigger.
		if (activated && playerController.grounded)
		{
			StartCoroutine(resetActiveTrigger());
		}

		// During a bounce the fall clip is replayed whenever no animation is playing or another
		// clip has taken over.
		if (mBounced)
		{
			if (!playerModel.animation.isPlaying)
			{
				playerModel.animation.Play(playerAnimation.fallAnim.name);
			}
			else if (playerModel.animation.clip != playerAnimation.fallAnim)
			{
				playerModel.animation.Play(playerAnimation.fallAnim.name);
			}
		}
	}

	public void bounce()
	{
		if (!isActive)
		{
			return;
		}

		// If the player reaches the pad without crossing an entry trigger, the first entry is
		// used, and that call also builds mPath.
		if (!activated)
		{
			setActiveTrigger(entryTriggers[0]);
		}

		audio.PlayOneShot(bounceSound[Random.Range(0, bounceSound.Length)]);
		Vector3[] tempPath = mPath;
		// mPath holds the midpoint and exit at this point; the player's current position becomes
		// the start of a three-point path.
		mPath = new Vector3[] { player.position, tempPath[0], tempPath[1] };
		world.disablePlayerInput(true, false, true);
		playerCamera.overrideLook = true;
		playerAnimation.enabled = false;
		playerModel.LookAt(new Vector3(mActiveExitPoint.position.x, playerModel.position.y, mActiveExitPoint.position.z));
		// The time comes from the pad-to-midpoint plus midpoint-to-exit distance.
		mBounceTime = evaluateBounceTime(mushroomJumpPad.transform.position, mActiveMidpoint, mActiveExitPoint.transform.position);
		// The tween is named so hitWall can stop it, runs at constant speed, and calls
		// restorePlayerInput on this object when it ends.
		Hashtable hash = new Hashtable();
		hash.Add("name", "bounce");
		hash.Add("path", mPath);
		hash.Add("time", mBounceTime);
		hash.Add("oncompletetarget", gameObject);
		hash.Add("oncomplete", "restorePlayerInput");
		hash.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(player.gameObject, hash);
		playerModel.animation.Stop();
		playerModel.animation.Play(playerAnimation.fallAnim.name);
		mBounced = true;
		// Restores input 10 ms after the planned end if the bounce has not already been closed by
		// then.
		StartCoroutine(bounceFailSafe());
	}

	void hitWall()
	{
		if (mBounced)
		{
			iTween.StopByName(player.gameObject, "bounce");
			restorePlayerInput();
		}
	}

	private IEnumerator bounceFailSafe()
	{
		yield return new WaitForSeconds(mBounceTime + 0.010f);
		if (mBounced)
		{
			restorePlayerInput();
		}
	}

	/// <summary>
	/// mBounced is cleared first, so the fail-safe and any later HitWall do nothing for this
	/// bounce.
	/// </summary>
	void restorePlayerInput()
	{
		mBounced = false;
		playerModel.animation.Stop();
		playerModel.animation.clip = landAnim;
		playerModel.animation.Play();
		world.enablePlayerInput();
		playerCamera.overrideLook = false;
		playerAnimation.enabled = true;
		StartCoroutine(resetActiveTrigger());
	}

	public void setActiveTrigger(MushroomEntryTrigger trigger)
	{
		mActivated = true;
		mActiveEntryTrigger = trigger;
		// The trigger must be an element of entryTriggers, and exitPoints needs an element at the
		// same index.
		index = System.Array.IndexOf(entryTriggers, mActiveEntryTrigger);
		mActiveExitPoint = exitPoints[index];

		// With no midpoint at this index, x and z are halfway between the exit and the pad, and y
		// is their mean height plus the exit height: a pad at y 0 and an exit at y 4 give a
		// midpoint at y 6.
		if (midPoints.Length < index + 1 || midPoints[index] == null)
		{
			float x = (mActiveExitPoint.transform.position.x + mushroomJumpPad.transform.position.x) / 2.0f;
			float y = ((mActiveExitPoint.transform.position.y + mushroomJumpPad.transform.position.y) / 2.0f) + mActiveExitPoint.transform.position.y;
			float z = (mActiveExitPoint.transform.position.z + mushroomJumpPad.transform.position.z) / 2.0f;
			mActiveMidpoint = new Vector3(x, y, z);
		}
		else
		{
			mActiveMidpoint = midPoints[index].position;
		}

		mPath = new Vector3[] { mActiveMidpoint, mActiveExitPoint.position };
	}

	/// <summary>
	/// Entry triggers ignore the player while mActivated is true, so the chosen exit stays fixed
	/// for one second after this starts.
	/// </summary>
	public IEnumerator resetActiveTrigger()
	{
		yield return new WaitForSeconds(1.0f);
		mActivated = false;
	}

	/// <summary>
	/// Divides the total path length by bounceExponent, which acts as a speed: legs of 7 and 5 with
	/// the default of 12 give one second.
	/// </summary>
	private float evaluateBounceTime(Vector3 v1, Vector3 v2, Vector3 v3)
	{
		float d1 = Vector3.Distance(v1, v2);
		float d2 = Vector3.Distance(v2, v3);
		float md = d1 + d2;
		return (md / bounceExponent);
	}

	/// <summary>
	/// Without a pageFlip the mushroom counts as active.
	/// </summary>
	private bool pageFlipped()
	{
		if (pageFlip == null)
		{
			return false;
		}

		if (leftPage)
		{
			if (!pageFlip.leftDown)
			{
				return true;
			}
			return false;
		}
		else
		{
			if (!pageFlip.rightDown)
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// StopAllCoroutines cancels an opposite fade in progress, and also any pending fail-safe or
	/// trigger reset.
	/// </summary>
	public void sunrise()
	{
		StopAllCoroutines();
		StartCoroutine(fadeToDayMaterial());
		iTween.ScaleTo(mushroomMesh, minScale, transparencyRate);
	}

	/// <summary>
	/// Lowers the alpha of slot 1 by transparencyRate per second, which takes about one second from
	/// full alpha at the default rate. After a frame-length wait it starts itself again, and it
	/// stops once any renderer reaches zero.
	/// </summary>
	private IEnumerator fadeToDayMaterial()
	{
		bool fullTransparent = false;

		foreach (Renderer mushroomRenderer in mushroomRenderers)
		{
			float alpha = Mathf.Clamp(mushroomRenderer.materials[1].color.a - (transparencyRate * Time.deltaTime), 0, 1.0f);
			Color transparency = new Color(mushroomRenderer.materials[1].color.r, mushroomRenderer.materials[1].color.g, mushroomRenderer.materials[1].color.b, alpha);
			mushroomRenderer.materials[1].color = transparency;
			
			if (alpha == 0.0f)
			{
				fullTransparent = true;
			}
		}

		yield return new WaitForSeconds(Time.deltaTime);

		if (!fullTransparent)
		{
			StartCoroutine(fadeToDayMaterial());
		}
	}

	public void sunset()
	{
		StopAllCoroutines();
		StartCoroutine(fadeToNightMaterial());
		iTween.ScaleTo(mushroomMesh, maxScale, transparencyRate);
	}

	/// <summary>
	/// Works like fadeToDayMaterial in reverse, raising alpha until any renderer reaches 1.
	/// </summary>
	private IEnumerator fadeToNightMaterial()
	{
		bool fullOpaque = false;

		foreach (Renderer mushroomRenderer in mushroomRenderers)
		{
			float alpha = Mathf.Clamp(mushroomRenderer.materials[1].color.a + (transparencyRate * Time.deltaTime), 0, 1.0f);
			Color transparency = new Color(mushroomRenderer.materials[1].color.r, mushroomRenderer.materials[1].color.g, mushroomRenderer.materials[1].color.b, alpha);
			mushroomRenderer.materials[1].color = transparency;
			
			if (alpha == 1.0f)
			{
				fullOpaque = true;
			}
		}

		yield return new WaitForSeconds(Time.deltaTime);

		if (!fullOpaque)
		{
			StartCoroutine(fadeToNightMaterial());
		}
	}

	/// <summary>
	/// Runs only once because the listener is removed; a positive x marks this mushroom as being on
	/// the left page, which pageFlipped reads.
	/// </summary>
	void transitionComplete()
	{
		Messenger.RemoveListener(ListenerNames.TRANSITION_COMPLETE, transitionComplete);

		if (transform.position.x > 0)
		{
			leftPage = true;
		}
	}

	void OnDestroy()
	{
		Messenger.RemoveListener("SunUp", sunrise);
		Messenger.RemoveListener("SunDown", sunset);
		Messenger.RemoveListener("HitWall", hitWall);
		Messenger.RemoveListener(ListenerNames.TRANSITION_COMPLETE, transitionComplete);
		StopAllCoroutines();
	}
}
