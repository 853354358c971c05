/// <summary>
/// Flags a level restart, then closes the pause menu so Update can carry it out.
/// </summary>
public class RestartLevel : MenuButton {
	
	protected override void chosenHandler ()
	{
		GameManager.commonAssets.pauseMenu.restart = true;
		GameManager.commonAssets.pauseMenu.backToGame();
	}
}
