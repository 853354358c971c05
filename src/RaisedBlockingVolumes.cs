/// <summary>
/// Raised blocking volumes.
/// This is a sort of hack. Because of the complexit of the island level drawings, some of the artwork directly goes over the raised page
/// causing for some obstacles layout problems.
/// My choice is to generate in some levels an invisible blocking volume (wall with a transparent material with actual collider), so the game characters can't access certain areas
/// of the level.
/// </summary>

using UnityEngine;

public class RaisedBlockingVolumes : MonoBehaviour {
	
	//This is an array of levels where this blocking volume is required.
	int[] LevelsWithRaisedPages = new int[] {2, 5, 10};
	
	void Start () {
		Messenger.AddListener(ListenerNames.TRANSITION_COMPLETE, checkIfActive);
	}
	
	void checkIfActive () {
		// Disabled first so the wall is only active in the listed levels; the check runs after
		// every scene transition.
		collider.enabled = false;
		foreach(int level in LevelsWithRaisedPages) {
			if(GameManager.currentScene == level) {
				collider.enabled = true;
				break;
			}
		}
	}
	
	void OnDestroy () {
		Messenger.RemoveListener(ListenerNames.TRANSITION_COMPLETE, checkIfActive);
	}
}
