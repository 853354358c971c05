/*
 * After KEY_FOUND is broadcast, waits until the current world leaves cinematic mode, then plays
 * this object's clip backward at half speed from its end and removes this component.
 */
using UnityEngine;

public class HillReset : MonoBehaviour 
{
	bool reset = false;
	void Start () 
	{
		Messenger.AddListener(ListenerNames.KEY_FOUND, KeyFound);
	}

	void LateUpdate()
	{
		if(!reset){
			return;
		}
		if (!GameManager.currentWorld.cinematicMode){
			if(!GetComponent<Animation>())
				return;
			if(animation.clip==null)
				return;
			animation[animation.clip.name].normalizedTime = 1;
			animation[animation.clip.name].speed = -0.5f;
			animation.Play();
			Destroy(this);
		}
	}
	
	void KeyFound()
	{
		reset = true;
	}
	void OnDestroy(){
		Messenger.RemoveListener(ListenerNames.KEY_FOUND, KeyFound);
	}
}
