/// <summary>
/// Choosing this button switches the pause menu to the control list page.
/// </summary>
public class ControlListButton : MenuButton {

	protected override void chosenHandler ()
	{
		GameManager.commonAssets.pauseMenu.switchMenu(PauseMenu.CONTROL_LIST);
	}
}
