using UnityEngine;

/// <summary>
/// Sends its clip to the shared ambience fader once, on the next TRANSITION_IN.
/// </summary>
public class AmbienceSwitch : MonoBehaviour 
{
	public AudioClip newAmbienceClip;
	
	void Awake(){
        Messenger.AddListener(ListenerNames.TRANSITION_IN, changeTrack);
	}
	
	void changeTrack(){
		GameManager.commonAssets.ambienceFader.changeAmbience(newAmbienceClip);
		// OnDestroy unregisters the listener, so this clip is never applied a second time.
		Destroy(this);  //destroy this component so that the event isn't fired by another instance (this happens if entering and exiting door multiple times)
	}

    void OnDestroy()
    {
        Messenger.RemoveListener(ListenerNames.TRANSITION_IN,changeTrack);
    }
	
}
