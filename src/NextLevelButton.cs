/*
 * On choosing, goes from the menu to the next scene, clamped to 1–10, so scene 10 stays 10, then
 * broadcasts TRANSITION_OUT.
 */
using UnityEngine;

public class NextLevelButton : MenuButton {
	protected override void chosenHandler(){
		int nextScene = Mathf.Clamp(GameManager.currentScene + 1, 1, 10);
		GameManager.menuToLevelTransition(nextScene, menu.transform, false);
		Messenger.Broadcast(ListenerNames.TRANSITION_OUT);
	}
}
