/*
 * Checks the pause menu on level 1 and the options menu opened from the main menu, driving both
 * with button presses. Field reads the player camera's private fields through reflection, so the
 * options can be checked by their effect.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PauseAndOptionsTests : GameTest {
	static object Field(object owner, string name) {
		// GetField returns null for a missing or misnamed field, and GetValue then throws
		// NullReferenceException.
		return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
	}

	[Fact]
	public void StartPausesAndThePauseMenuSelectsShowsControlsResumesRestartsAndReturnsToTheMenu() {
		Scenes.Register();
		WorldManager world = FirstLevel(1);
		PauseMenu pause = GameManager.commonAssets.pauseMenu;
		MenuButton[] buttons = pause.pauseMenuButtons;
		MenuButton back = pause.controlListButtons[0];
		Press("Start");
		// Pausing slows time to 5e-5 rather than 0 and locks the player.
		Assert.True(pause.paused && Time.timeScale == 5e-5f && !world.playerController.canMove);
		Assert.True(buttons[0].selected && buttons[0].renderer.enabled && buttons[3].enabled);
		// Up from the first button wraps to button 3, and down wraps back to button 0.
		Press("Vertical", 1);
		Assert.True(buttons[3].selected && !buttons[0].selected);
		Press("Vertical", -1);
		Assert.True(buttons[0].selected && !buttons[3].selected);
		// Down goes to button 1, whose Select opens the control list. Back returns to button 0,
		// whose Select resumes play.
		Press("Vertical", -1);
		Press("Select");
		Until(() => back.selected);
		Assert.True(back.enabled && !buttons[0].enabled);
		Press("Back");
		Until(() => buttons[0].selected);
		Press("Select");
		Until(() => !pause.paused);
		Assert.True(Time.timeScale == 1 && world.playerController.canMove);

		// Up twice from button 0 reaches button 2, which reloads level 1 as a new world.
		Press("Start");
		Press("Vertical", 1);
		Press("Vertical", 1);
		Press("Select");
		Until(() => !world);
		Assert.Equal(1, Application.loadedLevel);
		world = GameManager.currentWorld;
		Assert.Equal(1, world.sceneIndex);

		var left = Heard(ListenerNames.TRANSITION_OUT);
		// Up once reaches button 3, which leaves through a transition to the bookless main menu.
		Press("Start");
		Press("Vertical", 1);
		Press("Select");
		Until(() => left() == 1);
		Assert.False(world.player);
		Menu menu = GameObject.Find("Main Menu Without Book(Clone)").GetComponent<Menu>();
		Engine.Run(2f);
		Assert.False(world);
		Assert.True(menu.menuOpen);
		NothingLogged();
	}

	[Fact]
	public void OptionsPauseTheMenuStepWithWrapAroundSetLookAndSpeedAndGiveTheMenuBack() {
		SharedAssets();
		Menu menu = ((GameObject)Object.Instantiate(GameManager.menuList.mainMenu)).GetComponent<Menu>();
		Engine.Run(1.7f);
		OptionsMenu options = GameManager.commonAssets.optionsMenu;
		MenuButton[] buttons = options.buttons;
		PlayerCamera cam = GameManager.mainCamera.GetComponent<PlayerCamera>();
		Renderer slider = ((HorizontalSensitivityButton)buttons[2]).slider;
		options.enabled = true;
		Assert.False(menu.isActive || menu.menuButtons[0].selected);
		Assert.True(options.animation.isPlaying && slider.enabled);
		Engine.Run(0.6f);
		Assert.True(buttons[0].selected);
		// Up wraps from button 0 to button 4.
		Press("Vertical", 1);
		Assert.True(buttons[4].selected && !buttons[0].selected);
		Press("Vertical", -1);
		Assert.True(buttons[0].selected && !buttons[4].selected);
		// Select on the first button sets its checkbox offset to (0, 0.5) and inverts horizontal
		// look.
		Press("Select");
		Assert.Equal(new Vector2(0, 0.5f), ((HorizontalLookButton)buttons[0]).checkbox.material.mainTextureOffset);
		Assert.True((bool)Field(cam, "hInverted"));
		Press("Vertical", -1);
		Press("Vertical", -1);
		// Down twice reaches the sensitivity slider. Both readings fit a pan speed of 90 + 180 ×
		// offset, so an offset of 0.9 gives 252 and 0 gives 90.
		Hold(1f, "Horizontal=1");
		Assert.Equal(0.9f, slider.material.mainTextureOffset.y, 4);
		Assert.Equal(252f, (float)Field(cam, "panSpeed"), 3);
		Hold(2f, "Horizontal=-1");
		Assert.Equal(0f, slider.material.mainTextureOffset.y, 4);
		Assert.Equal(90f, (float)Field(cam, "panSpeed"), 3);
		// Back closes options after their animation and hands control back to the menu with its
		// second button selected.
		Press("Back");
		Engine.Run(0.6f);
		Assert.False(options.enabled || slider.enabled);
		Assert.True(menu.isActive && menu.menuButtons[1].selected);
		NothingLogged();
	}
}
