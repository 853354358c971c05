/*
 * Links a day/night interactive animation to "SunUp"/"SunDown" broadcasts, and plays a one-time
 * camera cinematic once the sun has left its starting state. Start sets the shared sun transition
 * time and announces the starting state. Update broadcasts again whenever the playback direction
 * disagrees with sunUp, which the listeners keep in step.
 */
using UnityEngine;
using System.Collections;

public class Clock : MonoBehaviour {
		
	public Transform cameraTransform;
	
	private bool sunUp;
	
	private bool startAtSunUp;
	
	private InteractiveObject interactiveObject;
	
	private bool nextSceneLoading = false;
	
	private bool cinematicPlayed = false;
	
	public float cinematicTime = 2f;
	public float moveTime = 1f;

	private AudioSource beanstalkSource;
	private AudioClip beanstalkSound;
	
	/// <summary>
	/// Listeners are added here rather than in Start, so the broadcast sent from Start already
	/// reaches sunrise or sunset.
	/// </summary>
	void Awake () {
		Messenger.AddListener("SunUp", sunrise);
		Messenger.AddListener("SunDown", sunset);
		
		Messenger.AddListener(ListenerNames.TRANSITION_OUT, transitionOut);
	}

	// Use this for initialization
	void Start () {
		interactiveObject = GetComponent<InteractiveObject>();
		
		// Clip length divided by playback rate: a 3 s clip at rate 1.5 gives 2 s.
		GameManager.sunTransitionTime = interactiveObject.interactionObject.animation[interactiveObject.interactAnim.name].length / interactiveObject.animRate;
		
		if(Mathf.Approximately(interactiveObject.animTime, 0f)){
			Messenger.Broadcast("SunDown");
		} else {
			startAtSunUp = true;
			Messenger.Broadcast("SunUp");
		}
		
		interactiveObject.bothPagesDownToUse = true;

		beanstalkSource = GameManager.commonAssets.cinematicSource;
		beanstalkSound = GameManager.audioAssets.beastalkGrowing;
	}

	// Update is called once per frame
	void Update () {
		
		if (nextSceneLoading)
			return;


		if(interactiveObject.playingForward && !sunUp){
			Messenger.Broadcast("SunUp");
		} else if(interactiveObject.playingBack && sunUp){
			Messenger.Broadcast("SunDown");
		}
		
		if(cameraTransform == null || cinematicPlayed) return;
		
		// Runs once, because the cinematicPlayed check above then returns early. The
		// InteractiveObject is destroyed so the clock can no longer be played.
		if(startAtSunUp != sunUp && !cinematicPlayed){
			GameManager.currentWorld.enableCinematicMode(GameManager.mainCamera, false);
			Destroy(interactiveObject);
			
			iTween.MoveTo(GameManager.mainCamera.gameObject, cameraTransform.position, moveTime);
			iTween.RotateTo(GameManager.mainCamera.gameObject, cameraTransform.eulerAngles, moveTime);
			cinematicPlayed = true;
			StartCoroutine(endCinematic());
		}
	}
	
	private IEnumerator endCinematic () {
		Debug.Log("TIME START: " + Time.time);
		// Cinematic mode stays on for cinematicTime seconds, separately from moveTime, which only
		// times the camera tweens.
		yield return new WaitForSeconds(cinematicTime);
		Debug.Log("TIME END: " + Time.time);
		GameManager.currentWorld.disableCinematicMode();
	}
	
	private void sunrise () {
		sunUp = true;
	}
	
	private void sunset () {
		sunUp = false;
	}
	
	private void transitionOut () {
		nextSceneLoading = true;
		Destroy(this);
	}

	void OnDestroy () {
		Messenger.RemoveListener("SunUp", sunrise);
		Messenger.RemoveListener("SunDown", sunset);
		Messenger.RemoveListener(ListenerNames.TRANSITION_OUT, transitionOut);
	}

	//animation events functions
	void playBeanstalkSound () {
		beanstalkSource.clip = beanstalkSound;
		beanstalkSource.Play ();
	}
}
