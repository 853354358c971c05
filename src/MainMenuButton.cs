/// <summary>
/// Flags a return to the main menu, then closes the pause menu.
/// </summary>
public class MainMenuButton : MenuButton {

	protected override void chosenHandler ()
	{
		GameManager.commonAssets.pauseMenu.mainMenu = true;
		GameManager.commonAssets.pauseMenu.backToGame();
	}
}
