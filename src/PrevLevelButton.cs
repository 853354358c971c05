/*
 * On choosing, goes from the menu to scene currentScene clamped to 1–10 with the flag true, then
 * broadcasts TRANSITION_OUT.
 */
using UnityEngine;

public class PrevLevelButton : MenuButton {
	protected override void chosenHandler(){
		int nextScene = Mathf.Clamp(GameManager.currentScene, 1, 10);
		GameManager.menuToLevelTransition(nextScene, menu.transform, true);
		Messenger.Broadcast(ListenerNames.TRANSITION_OUT);
	}
}
