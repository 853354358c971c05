/// <summary>
/// When chosen, runs the options menu's Disappear coroutine if that menu is enabled, or else
/// switches back to the main pause page.
/// </summary>
public class BackToPauseButton : MenuButton {

	protected override void chosenHandler ()
	{
		if(GameManager.commonAssets.optionsMenu.enabled)
		{
			StartCoroutine(GameManager.commonAssets.optionsMenu.Disappear());
		}
		else
		{
			GameManager.commonAssets.pauseMenu.switchMenu(PauseMenu.PAUSE_MENU);
		}
	}
}
