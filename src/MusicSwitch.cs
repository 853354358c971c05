using UnityEngine;
/// <summary>
/// Sets the music clip once, on the next TRANSITION_IN.
/// </summary>
public class MusicSwitch : MonoBehaviour {
	
	public AudioClip newMusicClip;
	
	
	void Awake(){
        Messenger.AddListener(ListenerNames.TRANSITION_IN, changeTrack);
	}
	
	void changeTrack(){
        // The listener is removed here, before Destroy, because this class has no OnDestroy to do
        // it.
        Messenger.RemoveListener(ListenerNames.TRANSITION_IN, changeTrack);
		GameManager.commonAssets.musicFader.changeTrack(newMusicClip);
        Destroy(this);  //destroy this component so that the event isn't fired by another instance (this happens if entering and exiting door multiple times)
	}
}
