using UnityEngine;
using System.Collections;

/// <summary>
/// Finds a child clip whose name contains "interact", then after the page transition builds a
/// separate trigger volume that the player uses to play the clip forward or back.
/// </summary>
public class InteractiveObject : MonoBehaviour
{
	//used interactively
	bool mInteracting = false;
	//disallow multiple interactions (for interactive items that can somehow be turned off) - on by default
	public bool isActive = true;
	//only allow a single interaction
	bool binaryInteraction = true;
	//allow this item to be used once (false) or multiple times(true)
	public bool canBeReset = true;
	//in addition to the default size based full distance of the collider interaction, provide a distance exponent override for fine-tuned interactive spacing
	public float triggerSizeExponent = 1;
	public bool bothPagesDownToUse = false;
	public bool parentTriggerToAnimatingObject = true;
	
	//animation rate, pretty much speed
	public float animRate = 0.5f;
	//sound to play while animating
	public AudioClip soundLoop;
	
	//object with the animation on it supporting this action/event
	GameObject mInteractionObject;
	//animation to play for interaction event
	AnimationClip mInteractAnim;
	//has this played yet at all, used for binary interactions
	bool mPlayed = false;
	bool mPlayingBack = false;
	bool mPlayingForward = false;
	//positive hundredths of a second generally works best
	public float animTime = 0;
	float mAnimLength;
	
	bool triggerReleased = true;
	
	bool leftPage = false;
	
	bool triggerVolumeGenerated = false;
	WorldManager world;
	PlayerController playerController;
	PageFlip pageFlip;
	HintSystem hintSystem;
	TriggerVolume triggerVolume;
	//Interactible getters
	public bool interacting{
		get{return mInteracting;}
	}
	public GameObject interactionObject{
		get{return mInteractionObject;}
	}
	public AnimationClip interactAnim{
		get{return mInteractAnim;}
	}
	public float animLength{
		get{return mAnimLength;}	
	}
	public TriggerVolume trigger{
		get{return triggerVolume;}	
	}
	public bool played{
		get{return mPlayed;}	
	}
	public bool playingBack{
		get{return mPlayingBack;}	
	}
	public bool playingForward{
		get{return mPlayingForward;}	
	}
	// Use this for initialization
	void Awake () 
	{
		if(!GetComponent<AudioSource>()){
			gameObject.AddComponent<AudioSource>();
			audio.maxDistance = 20;
		}
		// This runs before Start, so the Logarithmic rolloff is applied even when Start finds an
		// AudioSource already present and skips its own setup.
		audio.rolloffMode = AudioRolloffMode.Logarithmic;
		
		//Messaged from page flip when transition is over, allows us to have post-page-transition effects
		Messenger.AddListener(ListenerNames.TRANSITION_COMPLETE, generateTriggerVolume);
		Messenger.AddListener(ListenerNames.USING_INTERACTIVE, messengerGround);
		//sets mInteractAnim if found
		foreach(Transform child in GetComponentsInChildren<Transform>()){
			if(child.GetComponent<Animation>()){
				// The break leaves only the inner loop, so a later child with a matching clip
				// overwrites an earlier match.
				foreach(AnimationState anim in child.animation){
					if(anim.name.ToLower().Contains("interact")){
						mInteractAnim = anim.clip;
						mInteractionObject = child.gameObject;
						break;
					}
				}
			}
		}
		//in case we didn't find the interaction top down, look bottom up if this object has an animation
		if(GetComponent<Animation>()){
			if(mInteractAnim == null){
				foreach(AnimationState anim in this.animation){
					if(anim.name.ToLower().Contains("interact")){
						mInteractAnim = anim.clip;
						mInteractionObject = this.gameObject;
						break;
					}
				}
			}
		}	
		
		// A preset animTime above zero means the object starts in its used state: the time snaps
		// to the clip end and the next use plays it back.
		if(animTime>0 && binaryInteraction){
			animTime = 1;
			mPlayed = true;
		}
	}
	
	void Start (){
		
		if(!world){
			world = GameObject.FindGameObjectWithTag("GameController").GetComponent<WorldManager>();
		}
		playerController = world.playerController;
		pageFlip = world.pageFlip;
		hintSystem = world.player.GetComponent<HintSystem>();	
		if(!GetComponent<AudioSource>()){
			gameObject.AddComponent<AudioSource>();
			audio.rolloffMode = AudioRolloffMode.Logarithmic;
			audio.maxDistance = 20;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(!triggerVolumeGenerated){
			return;
		}
		// While the page this object sits on is flipped up, the hint is cleared and all input is
		// ignored.
		if(!flipCheck()){
			if(triggerVolume.transform.name.Length>0){
				triggerVolume.transform.name = string.Empty;
			}	
			if(triggerVolume.activated){
				hintSystem.deactivate();
			}
			return;
		}
		if(Input.GetButtonUp("Use")){
			triggerReleased = true;
		}
		//manage scripted events, including sound
		if(playCheck()){
			audio.clip = soundLoop;
			setAnimTime();
			// Clearing the trigger name hides the use hint while the animation plays.
			if(triggerVolume.transform.name.Length>0)
			triggerVolume.transform.name = string.Empty;
			if(triggerVolume.activated){hintSystem.deactivate();}
			if(!soundCheck()){
				audio.Stop();	
			}else if(soundLoop != null && !audio.isPlaying){
				audio.Play();	
			}
		}else if(audio.isPlaying){
			audio.Stop();
		}

		//if binary, disable if played, else play
		if(binaryInteraction){
			//if it has been played and it can't be reset, just exit
			if(mPlayed && !canBeReset){
				return;	
			}
			//if this object is playing...
			if(playCheck()){
				//then if we are supposed to parent onto it, we do...
				//otherwise keep riding the object we should be parented to
				triggerVolume.overrideParentage = true;
				if(parentTriggerToAnimatingObject){
					triggerVolume.transform.parent = mInteractionObject.transform;
				}else{
					triggerVolume.transform.parent = transform;
				}
				return;
			}else{
				triggerVolume.overrideParentage = false;	
			}
		}
		if(triggerVolume.activated){
			if(triggerVolume.transform.name.Length < 1 ){

				hintSystem.deactivate();
			}
			interactionRadius();
		}

	}
	bool soundCheck(){
		// Looping sound plays only between 5% and 95% of the clip, so it falls silent near either
		// end.
		if(animTime > 0.95f){return false;}
		if(animTime < 0.05f){return false;}
		return true;
	}
	void interactionRadius(){
		//if in the air, we can't do anything
		if(!playerController.grounded){
			triggerVolume.transform.name = string.Empty;
			hintSystem.deactivate();
			return;
		}
		//set the trigger volume name if it isn't set for the hint system to work its magic		
		if(triggerVolume.transform.name.Length <= 1){	
			triggerVolume.transform.name = "hintTrigger_USE";
		}
		//if we aren't playing anything, and we press your button, then play this object
		if(!mInteracting && Input.GetButtonDown ("Use") && triggerReleased){
			triggerReleased = false;
			Messenger.Broadcast(ListenerNames.USING_INTERACTIVE);
			if(binaryInteraction){
				playBinary();
			}
		}
	}
	
	void playBinary(){
		if(!mPlayed){
			playForward();
			mPlayed = true;
			if(!canBeReset){
				// One-shot objects remove their trigger and this component after the first use.
				Destroy(triggerVolume);
				Destroy(this);
			}
		}else{
			playBack();
			mPlayed = false;
		}
	}
	
	void setAnimTime(){
		if(mInteractionObject.animation[mInteractAnim.name].normalizedTime < 0.01){
			animTime = 0;
		}else if(mInteractionObject.animation[mInteractAnim.name].normalizedTime > 0.99){
			animTime = 1;
		}else{
			animTime = roundFloat( mInteractionObject.animation[mInteractAnim.name].normalizedTime );	
		}
	}
	
	void playForward(){
		if(!playCheck()){
			mInteractionObject.animation.clip = mInteractAnim;
			mInteractionObject.animation[mInteractAnim.name].normalizedTime = animTime;
			mInteractionObject.animation[mInteractAnim.name].speed = animRate;
			mInteractionObject.animation.Play();	
		}
		mPlayingForward = true;
		mPlayingBack = false;
	}
	void playBack(){
		if(!playCheck()){
			mInteractionObject.animation.clip = mInteractAnim;
			mInteractionObject.animation[mInteractAnim.name].normalizedTime = animTime;
			mInteractionObject.animation[mInteractAnim.name].speed = -animRate;
			mInteractionObject.animation.Play();	
		}
		mPlayingForward = false;
		mPlayingBack = true;
	}
	void generateTriggerVolume(){
		Messenger.RemoveListener(ListenerNames.TRANSITION_COMPLETE, generateTriggerVolume);
		// Objects with positive x are treated as sitting on the left page for flipCheck.
		if(transform.position.x > 0){
			leftPage = true;	
		}
		BoxCollider collisionBox = GetComponent<BoxCollider>();
		
		string triggerVolumeID = transform.name + " TRIGGER VOLUME " + Random.Range(10000,100000) ;
		// Instantiate clones the temporary object, and the original is destroyed by its unique
		// randomized name below.
		GameObject triggerVolumeHolder = (GameObject)Instantiate(new GameObject(triggerVolumeID), transform.position, transform.rotation);
		if(parentTriggerToAnimatingObject){
			triggerVolumeHolder.transform.parent = mInteractionObject.transform;
		}else{
			triggerVolumeHolder.transform.parent = transform;
		}
		BoxCollider triggerVolumeCollisionBox = triggerVolumeHolder.AddComponent<BoxCollider>();
		// The trigger copies the object's box scaled by triggerSizeExponent; for example, size
		// (2,1,1) with 1.5 gives (3,1.5,1.5).
		triggerVolumeCollisionBox.size = new Vector3(collisionBox.size.x*triggerSizeExponent, collisionBox.size.y*triggerSizeExponent, collisionBox.size.z*triggerSizeExponent);
		triggerVolumeCollisionBox.center = new Vector3(collisionBox.center.x, collisionBox.center.y, collisionBox.center.z);
		triggerVolumeCollisionBox.isTrigger = true;
		
		collisionBox.size = Vector3.one;
		collisionBox.center = Vector3.zero;
		collisionBox.isTrigger = false;
		triggerVolume = triggerVolumeHolder.AddComponent<TriggerVolume>();
		triggerVolume.activeWhenUpright = !bothPagesDownToUse;

		Destroy(GameObject.Find(triggerVolumeID));
		Destroy(collisionBox);

		triggerVolumeGenerated = true;
		if(parentTriggerToAnimatingObject){
			triggerVolume.transform.position = mInteractionObject.transform.position;	
		}else{
			triggerVolume.transform.position = this.transform.position;	
		}
		
		triggerVolumeHolder.name = "hintTrigger_USE";
		StartCoroutine (setAnimation());
	}
	IEnumerator setAnimation(){
		mInteractionObject.animation[mInteractAnim.name].normalizedTime = animTime;
		mInteractionObject.animation.clip = mInteractAnim;
		mInteractionObject.animation.Play();
		// The clip plays for one frame so the object is posed at animTime, then it stops.
		yield return new WaitForSeconds(Time.deltaTime);
		mInteractionObject.animation.Stop();
		
 	}
	bool flipCheck(){
		if(leftPage){
			if(!pageFlip.leftDown)
				return false;	
		}else{
			if(!pageFlip.rightDown)
				return false;
		}
		return true;
	}

	public bool playCheck(){
		if(!mInteractionObject.animation.isPlaying){return false;}
		if(mInteractionObject.animation.clip != mInteractAnim){return false;}
		return true;
	}
	public void reset(){
		playBinary();	
	}
	void messengerGround(){
	}
	void OnDestroy(){
		if(triggerVolume != null){
			Destroy(triggerVolume.gameObject);
		}
		Messenger.RemoveListener(ListenerNames.TRANSITION_COMPLETE, generateTriggerVolume);
		Messenger.RemoveListener(ListenerNames.USING_INTERACTIVE, messengerGround);
	}
	float roundFloat(float num){
		return Mathf.Round(100f * num)/100f;	
	}
}
