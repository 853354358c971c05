/// <summary>
/// Choosing this menu button closes the pause menu and resumes play.
/// </summary>
public class BackToGameButton : MenuButton {
	
	protected override void chosenHandler() {
		GameManager.commonAssets.pauseMenu.backToGame();
	}
}
