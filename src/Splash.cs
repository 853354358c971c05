/*
 * Plays its animation at double speed and destroys the whole object once it stops. The fade
 * coroutine lowers the child renderers' alpha on each step.
 */
using UnityEngine;
using System.Collections;

public class Splash : MonoBehaviour {
	private float animLength;
	
	private float animRate = 2f;
	
	void Start () {
		animation[animation.clip.name].speed = animRate;
		animLength = animation[animation.clip.name].length;
	}
	
	void Update () {
		if(!animation.isPlaying){
			Destroy(gameObject);
		}
	}
	
	private void startFade () {
		StartCoroutine(fadeOut(1f));
	}
	
	private IEnumerator fadeOut (float alpha) {
		// Step size is animLength × 0.08 × animRate: a 1 s clip at rate 2 fades 0.16 per step.
		float maskAlpha = Mathf.Clamp(alpha - (animLength * 0.08f * animRate), 0f, 1f);
		
		foreach(Renderer r in GetComponentsInChildren<Renderer>()){	
			r.material.color = new Color(1f, 1f, 1f, maskAlpha);
		}
		
		yield return new WaitForSeconds(Time.deltaTime);
		StartCoroutine(fadeOut(maskAlpha));
	}
	
	void OnDestroy () {
		StopAllCoroutines();
	}
}
