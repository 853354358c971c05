/*
 * Drives a set of blocking volumes so their left or right animation follows the current world's
 * page flip, and resets both animations to their start whenever a scene transition begins or
 * completes. TRANSITION_COMPLETE fetches the new page flip and starts the reset coroutines, while
 * TRANSITION_OUT only resets. Update does nothing until a page flip is known and the reset chain
 * has finished and set activated back to true.
 */
using UnityEngine;
using System.Collections;

public class BlockingVolumes : MonoBehaviour {

	/// <summary>
	/// False until resetOtherVolume ends, so Update never runs during a reset or before the first
	/// one.
	/// </summary>
	private bool activated;
	private PageFlip pageFlip;
	
	private AnimationClip leftAnim;
	private AnimationClip rightAnim;	
	
	// Use this for initialization
	void Awake () {
		Messenger.AddListener( ListenerNames.TRANSITION_COMPLETE, resetPageReference );
		Messenger.AddListener( ListenerNames.TRANSITION_OUT, transitionOut );
		
		// Clips are matched by name, so a clip whose name holds both words becomes both leftAnim
		// and rightAnim.
		foreach( AnimationState state in animation ) {
			if( state.clip.name.ToLower().Contains( "left" ) )
				leftAnim = state.clip;
			if( state.clip.name.ToLower().Contains( "right" ) )
				rightAnim = state.clip;
		}
		
		// GetComponentsInChildren includes this object's own transform, so the root is tagged too.
		Transform[] childTransforms = GetComponentsInChildren<Transform>();
		foreach( Transform childTransform in childTransforms ) {
			childTransform.tag = "BlockingVolume";
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(pageFlip == null)
			return;
		if(!activated)
			return;
		// The volumes run at half the page's flip speed.
		animation[leftAnim.name].speed = pageFlip.animation[pageFlip.leftFlipAnim.name].speed / 2f;
		animation[rightAnim.name].speed = pageFlip.animation[pageFlip.rightFlipAnim.name].speed / 2f;
		// A page that is neither down nor upright is mid-flip; the volume clip is started at the
		// same normalized time so it lines up, and the left side wins if both are moving.
		if(!pageFlip.leftDown && !pageFlip.leftUpright) {
			if(!animation.isPlaying) {
				animation.clip = leftAnim;
				animation[leftAnim.name].normalizedTime = pageFlip.animation[pageFlip.leftFlipAnim.name].normalizedTime;
				animation.Play();
			}
		} else {
			if(!pageFlip.rightDown && !pageFlip.rightUpright) {
				if(!animation.isPlaying) {
					animation.clip = rightAnim;
					animation[rightAnim.name].normalizedTime = pageFlip.animation[pageFlip.rightFlipAnim.name].normalizedTime;				
					animation.Play();	
				}
			}
		}
	}
	
	void transitionOut() {
		StartCoroutine( resetBlockingVolumes() );
	}
	
	/// <summary>
	/// Plays the left clip backwards from 0.2 at speed -1000, so within four frames' time it has
	/// run back to its start, then hands over to resetOtherVolume for the right clip.
	/// </summary>
	IEnumerator resetBlockingVolumes() {
		activated = false;		
		animation.clip = leftAnim;
		animation[leftAnim.name].normalizedTime = 0.2f;
		animation[leftAnim.name].speed = -1000f;		
		animation.Play();
		
		yield return new WaitForSeconds(Time.deltaTime * 4);		
		animation.Stop();		
		StartCoroutine( resetOtherVolume() );
	}
	
	IEnumerator resetOtherVolume() {
		animation.clip = rightAnim;
		animation[rightAnim.name].normalizedTime = 0.2f;
		animation[rightAnim.name].speed = -1000f;
		animation.Play();
		
		yield return new WaitForSeconds(Time.deltaTime * 4);
		animation.Stop();
		activated = true;
	}
	
	void resetPageReference() {
		pageFlip = GameManager.currentWorld.pageFlip;
		StartCoroutine( resetBlockingVolumes() );
	}
	
	void OnDestroy() {
		Messenger.RemoveListener( ListenerNames.TRANSITION_COMPLETE, resetPageReference );
		Messenger.RemoveListener( ListenerNames.TRANSITION_OUT, transitionOut );
		StopAllCoroutines();
	}
}
