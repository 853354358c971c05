/*
 * Runs a level's exit door once the key is found. When the player enters the door trigger, it
 * places them at a start point, runs them to an end point, then fades and shrinks them into the
 * door. It then broadcasts the transition out and hands off to the score board. Update walks this
 * sequence through a chain of flags, and the later flags are set by an iTween callback and a
 * coroutine. Messenger events open and light the door, and the transition-out handler closes it
 * again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class OutDoor : MonoBehaviour {
	private AudioClip outDoorSound;
	
	private float maxLightRange = 10f;
	private float maxLightIntensity = 1f;
	
	public int nextLevel;
	
	private AsyncOperation levelLoad;
	
	public Light doorLight;
	public ParticleEmitter doorParticle;
	public Transform doorPivot;
	protected AnimationClip doorOpenAnim;
	public float openAnim_PlayRate = 1f;
	
	public Transform playerStartPosition;
	public Transform playerEndPosition;
	public Transform cameraStart;
	protected Vector3 cameraStartPosition;
	protected Vector3 cameraStartRotation;
	
	private TriggerVolume doorTrigger;
	private bool transitionTriggered = false;
	private bool doorOpened = false;
	
	private bool playerMovedToEndPosition = false;
	private bool playerFadeOut = false;
	protected bool transitionLevelOut = false;
	public float playerFadeOutRate = 3f;
	private float playerLerpRate = 0.5f;
	
	private List<Renderer> playerRenderers = new List<Renderer>();
	
	protected WorldManager world;
	private Transform player;
	private Transform playerModel;
	private PlayerAnimation playerAnimation;
	private Camera mainCamera;
	
	private GameObject exitParticle;
	
	void Awake () {
		doorTrigger = GetComponentInChildren<TriggerVolume>();
		doorOpenAnim = doorPivot.animation.clip;
		doorPivot.animation.playAutomatically = false;
		
		// Without a cameraStart, the camera sits 3 units above the door and 3 units along both x
		// and z, at a fixed 22.5/225 degree rotation.
		if(cameraStart == null) {
			cameraStartPosition = new Vector3(transform.position.x + 3f, transform.position.y + 3f, transform.position.z + 3f);
			cameraStartRotation = new Vector3(22.5f, 225f, 0f);
		} else {
			cameraStartPosition = cameraStart.position;
			cameraStartRotation = cameraStart.eulerAngles;
		}
		
		Messenger.AddListener(ListenerNames.TRANSITION_OUT, transitionOut);
	}
	
	protected virtual void Start () {
		if(world == null){
			world = GameObject.FindGameObjectWithTag("GameController").GetComponent<WorldManager>();
		}
		player = world.player;
		playerModel = world.playerModel;
		playerAnimation = world.playerAnimation;
		mainCamera = world.mainCamera;
		
		foreach(Renderer r in player.GetComponentsInChildren<Renderer>()) {
			
			// Renderers whose names contain "dust" or "magic", in any case, are left out of the
			// list that fadePlayerOut fades.
			if(!r.name.ToLower().Contains("dust") && !r.name.ToLower().Contains("magic")){
				playerRenderers.Add(r);
			}
		}
		
		Messenger.AddListener(ListenerNames.TRANSITION_COMPLETE, transitionComplete);
		Messenger.AddListener("OpenExitDoor", openDoor);
		
		if (!GetComponent<AudioSource> ()) {
			gameObject.AddComponent<AudioSource> ();
			
			//makes volume easy to control
			audio.rolloffMode = AudioRolloffMode.Linear;
		}
		doorPivot.animation[doorOpenAnim.name].speed = openAnim_PlayRate;
		exitParticle = GameManager.commonAssets.instantiationParticle;
		outDoorSound = GameManager.audioAssets.outDoorPortalSound;
	}
	
	protected virtual void Update () {
		if(!world.keyFound) return;
		
		if(!transitionTriggered) {
			if(doorTrigger.activated) {
				doorTriggerHandler();
			}
		} else {
			// doorTriggerHandler sets doorOpened itself, so this wait for the door animation only
			// matters when an override leaves it false.
			if(!doorOpened) {
				if(!doorPivot.animation.isPlaying) {
					doorOpened = true;
				}
			} else {
				if(!playerMovedToEndPosition){
					// The flag is set before the tween so the move is sent only once, and the
					// tween's oncomplete calls playerArrivesAtEndPoint.
					playerMovedToEndPosition = true;
					
					Hashtable iTweenArgs = new Hashtable();
					// The player keeps its own height and moves only in x and z, over
					// playerLerpRate (0.5 s).
					iTweenArgs.Add("position", new Vector3(playerEndPosition.position.x, player.position.y, playerEndPosition.position.z));
					iTweenArgs.Add("time", playerLerpRate);
					iTweenArgs.Add("oncompletetarget", gameObject);
					iTweenArgs.Add("oncomplete", "playerArrivesAtEndPoint");
					iTweenArgs.Add("easetype", iTween.EaseType.linear);
					
					iTween.MoveTo(player.gameObject, iTweenArgs);
				} else {
					if(!playerFadeOut) return;
					if(!transitionLevelOut) {
						transitionOutHandler();
					}
				}
			}
		}
	}
	
	//---Container functions---//
	
	private void playerArrivesAtEndPoint() {
		playerModel.animation.Stop();
		playerModel.animation.clip = playerAnimation.idleAnim;
		playerModel.animation.Play();
		
		playerAnimation.footDustParticle.emit = false;
		foreach(Renderer r in playerRenderers){
			// Shaders switch to the transparent one before the fade starts, so the alpha changes
			// in fadePlayerOut apply to a transparent material.
			r.material.shader = GameManager.commonAssets.transparentShader;
		}
		
		StartCoroutine(fadePlayerOut(playerFadeOutRate));
		
		// Over the same fade time, the audio listener tweens to the camera, and the player is
		// parented to the door, shrunk to 0.3 and sunk 1.1 units.
		iTween.MoveTo(GameManager.audioListener.gameObject, GameManager.mainCamera.transform.position, playerFadeOutRate);
		iTween.RotateTo(GameManager.audioListener.gameObject, GameManager.mainCamera.transform.eulerAngles, playerFadeOutRate);
		
		player.parent = transform;
		iTween.ScaleTo(player.gameObject, new Vector3(0.3f, 0.3f, 0.3f), playerFadeOutRate);
		iTween.MoveTo(player.gameObject, new Vector3(player.transform.position.x, player.transform.position.y - 1.1f, player.transform.position.z), playerFadeOutRate);
		
		Instantiate(exitParticle, player.position, Quaternion.identity);
	}
	
	protected virtual void doorTriggerHandler(){
		//---Disable pause menu---//
		GameManager.commonAssets.pauseMenu.enabled = false;

		audio.clip = outDoorSound;
		audio.Play ();
		
		if(GameManager.commonAssets.guiCamera) {
			GameManager.mainCamera.GetComponent<PlayerGUI>().bounceOut();
		}
		transitionTriggered = true;
		
		Destroy(doorTrigger);
		// Only one flipped page is reset, and the left page takes precedence.
		if(world.pageFlip.leftFlipped){
			world.pageFlip.leftFlipped = false;
		} else if(world.pageFlip.rightFlipped){
			world.pageFlip.rightFlipped = false;
		}
		world.disablePlayerInput(true, true, true);
		world.playerController.isActive = false;
		playerAnimation.enabled = false;
		
		// Snaps the player to the start with zero velocity, facing the end point. The model looks
		// at a point at its own height, so it turns only about the vertical axis.
		player.position = playerStartPosition.position;
		player.rigidbody.velocity = Vector3.zero;
		player.LookAt(playerEndPosition);
		playerModel.LookAt(new Vector3(playerEndPosition.position.x, playerModel.position.y, playerEndPosition.position.z));
		
		mainCamera.transform.position = cameraStartPosition;
		mainCamera.transform.rotation = Quaternion.Euler(cameraStartRotation);
		
		playerModel.animation.Stop();
		playerModel.animation.Play(playerAnimation.runAnim.name);
		world.runLevelTimer = false;
		
		// Marks the door open straight away, so on the next frame Update goes on to the run to the
		// end point.
		doorOpened = true;
	}
	
	protected virtual void transitionOutHandler(){
		// Broadcasting also calls this object's own transitionOut listener, and the flag stops
		// Update from broadcasting again.
		Messenger.Broadcast(ListenerNames.TRANSITION_OUT);
		transitionLevelOut = true;
	}
	
	protected virtual void transitionOut() {
		Messenger.RemoveListener(ListenerNames.TRANSITION_OUT, transitionOut);
		
		world.gameObject.tag = "Untagged";
		
		// If the player never reached the run stage, the door, light and scores are left as they
		// are.
		if(!playerMovedToEndPosition) return;
		
		// Plays the opening clip backward from its end at half speed, which closes the door.
		doorPivot.animation[doorOpenAnim.name].normalizedTime = 1f;
		doorPivot.animation[doorOpenAnim.name].speed = -0.5f;
		doorPivot.animation.Play();
		
		if(doorLight != null){
			StartCoroutine(lightSubtract(maxLightRange, maxLightIntensity));
		}
		if(doorParticle != null) {
			doorParticle.emit = false;
		}
		
		world.setScores();
		GameManager.reverseTransition = false;
		
		GameManager.levelToMenuTransition(GameManager.menuList.scoreBoard, false);
	}
	
	//--- functions ---//
	
	public IEnumerator fadePlayerOut(float time) {
		foreach(Renderer r in playerRenderers){
			// Each step lowers every renderer's alpha by time × deltaTime and resets RGB to white.
			// At rate 3 with 0.02 s frames that is 0.06 per step, about 17 steps from full alpha.
			float alpha = Mathf.Clamp(r.material.color.a - time * Time.deltaTime, 0f, 1f);
			
			Color transparency = new Color(1f, 1f, 1f, alpha);
			r.material.color = transparency;
		}
		
		yield return new WaitForSeconds(Time.deltaTime);
		
		// Only the first renderer decides when the fade is done, so the list must not be empty.
		// Otherwise the next step runs in a new coroutine.
		if(Mathf.Approximately(playerRenderers[0].material.color.a, 0f)){
			Destroy(player.gameObject);
			playerFadeOut = true;
		} else {
			StartCoroutine(fadePlayerOut(time));
		}
	}
	
	private IEnumerator lightAdd (float r, float b) {
		doorLight.range = r;
		doorLight.intensity = b;
		
		yield return new WaitForSeconds(Time.deltaTime);
		// Range grows 10 per second and intensity 1 per second, so from zero both reach their caps
		// of 10 and 1 in about a second. Clamp returns the cap exactly, so this equality test ends
		// the loop.
		if(r != maxLightRange || b != maxLightIntensity){
			r = Mathf.Clamp (r + (Time.deltaTime * 10f), 0f, maxLightRange);
			b = Mathf.Clamp (b + Time.deltaTime, 0f, maxLightIntensity);
			StartCoroutine(lightAdd(r, b));
		}
	}
	
	protected IEnumerator lightSubtract (float r, float b) {
		doorLight.range = r;
		doorLight.intensity = b;
		
		yield return new WaitForSeconds(Time.deltaTime);
		if(r != 0f || b != 0f){
			r = Mathf.Clamp (r - (Time.deltaTime * 10f), 0f, maxLightRange);
			b = Mathf.Clamp (b - Time.deltaTime, 0f, maxLightIntensity);
			StartCoroutine(lightSubtract(r, b));
		}
	}
	
	private void transitionComplete() {
		if(world == null) {
			world = GameManager.currentWorld;
		}
		// Opens the door right away if the key was already found when the transition completed.
		if(world.keyFound){
			doorPivot.animation.Play();
		}
	}

	private void openDoor(){
		doorPivot.animation.Play();
		
		if(doorLight != null){
			StartCoroutine(lightAdd(0f, 0f));
		}
		if(doorParticle != null) {
			doorParticle.emit = true;
		}
	}
	
	void OnDestroy () {
		Messenger.RemoveListener(ListenerNames.TRANSITION_COMPLETE, transitionComplete);
		Messenger.RemoveListener(ListenerNames.TRANSITION_OUT, transitionOut);
		Messenger.RemoveListener("OpenExitDoor", openDoor);
	}
}
