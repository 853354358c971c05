/*
 * Plays a camera cinematic when the key-found message arrives. The main camera jumps to the first
 * of four transforms and then makes three linear iTween legs to the others, and the completion
 * callback of each leg starts the next. Along the way it plays the victory and door-unlocking
 * sounds, quiets the page-flip audio and broadcasts OpenExitDoor. Half a second after the last leg
 * it gives control back to the world manager and removes itself. All tween parameters are built
 * once in Start.
 */
using UnityEngine;
using System.Collections;

public class KeyGetCinematic : MonoBehaviour {
	
	/// <summary>
	/// Index 0 is the start pose and indices 1 to 3 are the targets of the three legs.
	/// </summary>
	public Transform[] camTransforms = new Transform[4];
	/// <summary>
	/// Durations in seconds of the three legs, indexed like the legs.
	/// </summary>
	public float[] moveTimes = new float[3];
	
	private WorldManager world;
	private Camera mainCamera;
	private string moveName = "moveName";
	private string rotateName = "rotateName";
	private Hashtable[] moveHashes = new Hashtable[3];
	private Hashtable[] rotateHashes = new Hashtable[3];
	private PageFlip pageFlip;
	private AudioSource cinSource;
	private AudioSource cinSourceB;
	private AudioClip victorySound;
	private AudioClip doorUnlockingSound;
	
	void Start () {
		// pageFlip comes from the world manager on the GameController-tagged object, while world
		// below comes from this object.
		pageFlip =  GameObject.FindGameObjectWithTag("GameController").GetComponent<WorldManager>().pageFlip;
		cinSource = GameManager.commonAssets.cinematicSource;
		cinSourceB = GameManager.commonAssets.cinematicSourceB;
		victorySound = GameManager.audioAssets.victory;
		doorUnlockingSound = GameManager.audioAssets.doorUnlocking;
		
		// OnDestroy removes this listener again, and it runs when backToGame destroys this
		// component.
		Messenger.AddListener(ListenerNames.KEY_FOUND, startCinematic);
		world = GetComponent<WorldManager>();
		mainCamera = GameManager.mainCamera;
		
		// Example: a duration left at 0 in the inspector becomes 3.5 s for the first leg, 1.5 s
		// for the second and 3 s for the third.
		if(moveTimes[0] <= 0)
			moveTimes[0] = 3.5f;
		if(moveTimes[1] <= 0)
			moveTimes[1] = 1.5f;
		if(moveTimes[2] <= 0)
			moveTimes[2] = 3f;
		
		// Each move hash names its successor through oncomplete on this object, chaining
		// secondMove, thirdMove and endCinematic; the rotate hashes carry no callback and run
		// alongside for the same time.
		moveHashes[0] = new Hashtable();
		// Positions and angles are copied into the hashes here, so moving a target transform after
		// Start does not change the path.
		moveHashes[0].Add("position", camTransforms[1].position);
		moveHashes[0].Add("time", moveTimes[0]);
		moveHashes[0].Add("name", moveName);
		moveHashes[0].Add("oncompletetarget", gameObject);
		moveHashes[0].Add("oncomplete", "secondMove");
		moveHashes[0].Add("easetype", iTween.EaseType.linear);
		
		rotateHashes[0] = new Hashtable();
		rotateHashes[0].Add("rotation", camTransforms[1].eulerAngles);
		rotateHashes[0].Add("time", moveTimes[0]);
		rotateHashes[0].Add("name", rotateName);
		rotateHashes[0].Add("easetype", iTween.EaseType.linear);
		
		moveHashes[1] = new Hashtable();
		moveHashes[1].Add("position", camTransforms[2].position);
		moveHashes[1].Add("time", moveTimes[1]);
		moveHashes[1].Add("name", moveName);
		moveHashes[1].Add("oncompletetarget", gameObject);
		moveHashes[1].Add("oncomplete", "thirdMove");
		moveHashes[1].Add("easetype", iTween.EaseType.linear);
		
		rotateHashes[1] = new Hashtable();
		rotateHashes[1].Add("rotation", camTransforms[2].eulerAngles);
		rotateHashes[1].Add("time", moveTimes[1]);
		rotateHashes[1].Add("name", rotateName);
		rotateHashes[1].Add("easetype", iTween.EaseType.linear);
		
		moveHashes[2] = new Hashtable();
		moveHashes[2].Add("position", camTransforms[3].position);
		moveHashes[2].Add("time", moveTimes[2]);
		moveHashes[2].Add("name", moveName);
		moveHashes[2].Add("oncompletetarget", gameObject);
		moveHashes[2].Add("oncomplete", "endCinematic");
		moveHashes[2].Add("easetype", iTween.EaseType.linear);
		
		rotateHashes[2] = new Hashtable();
		rotateHashes[2].Add("rotation", camTransforms[3].eulerAngles);
		rotateHashes[2].Add("time", moveTimes[2]);
		rotateHashes[2].Add("name", rotateName);
		rotateHashes[2].Add("easetype", iTween.EaseType.linear);
	}
	
	void startCinematic() {
		// The camera snaps to the start pose so the first leg always begins from the same place.
		mainCamera.transform.position = camTransforms[0].position;
		mainCamera.transform.rotation = camTransforms[0].rotation;
		world.enableCinematicMode (mainCamera, false);
		firstMove ();
	}
	
	void firstMove() {
		iTween.RotateTo(mainCamera.gameObject, rotateHashes[0]);
		iTween.MoveTo(mainCamera.gameObject, moveHashes[0]);
	}
	
	/// <summary>
	/// Runs when the first leg finishes: it starts the second leg, plays the victory clip, stops
	/// the page-flip loop and mutes its one-shot source.
	/// </summary>
	void secondMove() {
		iTween.MoveTo(mainCamera.gameObject, moveHashes[1]);
		iTween.RotateTo(mainCamera.gameObject, rotateHashes[1]);
		cinSource.clip = victorySound;
		cinSource.Play();
		pageFlip.audio_Loop.Stop();
		pageFlip.audio_OneShot.mute = true;
	}
	
	/// <summary>
	/// Runs when the second leg finishes; the door-unlocking clip goes to the second cinematic
	/// source.
	/// </summary>
	void thirdMove() {
		Messenger.Broadcast("OpenExitDoor");
		cinSourceB.clip = doorUnlockingSound;
		cinSourceB.Play();
		iTween.MoveTo(mainCamera.gameObject, moveHashes[2]);
		iTween.RotateTo(mainCamera.gameObject, rotateHashes[2]);
	}
	
	void endCinematic() {
		StartCoroutine(backToGame());
	}
	
	IEnumerator backToGame() {
		// WaitForSeconds counts scaled game time.
		yield return new WaitForSeconds(0.5f);
		// Undoes the mute set in secondMove.
		pageFlip.audio_OneShot.mute = false;
		world.disableCinematicMode();
		// Destroys only this component, which runs OnDestroy and unregisters the listener, so
		// later key-found messages no longer reach it.
		Destroy(this);
	}
	
	protected virtual void OnDestroy(){
		Messenger.RemoveListener(ListenerNames.KEY_FOUND, startCinematic);
	}
}
