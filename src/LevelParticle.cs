/*
 * Unparents a particle emitter; on TRANSITION_OUT it stops emitting and, once the live particle
 * count reaches zero, destroys its GameObject so existing particles finish first.
 */
using UnityEngine;
public class LevelParticle : MonoBehaviour {
	
	public bool transitionOut = false;
	
	// Use this for initialization
	void Start () {
		transform.parent = null;
		Messenger.AddListener(ListenerNames.TRANSITION_OUT, stopEmitting);
	}
	
	// Update is called once per frame
	void Update () {
		if(transitionOut){
			if(particleEmitter.particleCount == 0){
				Destroy(this.gameObject);
			}
		}
	}
	void stopEmitting(){
		transitionOut = true;
		transform.parent = null;
		particleEmitter.emit = false;
	}
	void OnDestroy(){
		Messenger.RemoveListener(ListenerNames.TRANSITION_OUT, stopEmitting);
	}
}
