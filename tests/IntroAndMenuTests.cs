/*
 * Checks the title intro and the menu pages. The intro test loads the menu scene and follows its
 * timeline. The page tests clone a single page from the menu list through Page and drive it with
 * held and pressed inputs, checking the selection, sounds, page slides and which level Select
 * loads.
 */
using UnityEngine;
using Xunit;

public class IntroAndMenuTests : GameTest {
	/// <summary>
	/// Registers the scenes, wakes the shared assets and clones the picked page at the menu's rest
	/// position (0, -1.75, 0).
	/// </summary>
	static Menu Page(System.Func<MenuList, GameObject> pick) {
		Scenes.Register();
		SharedAssets();
		return ((GameObject)Object.Instantiate(pick(GameManager.menuList), new Vector3(0, -1.75f, 0), Quaternion.identity)).GetComponent<Menu>();
	}

	[Fact]
	public void TitleIntroFadesRollsTheScrollGlidesTheCameraAlongItsPathAndOpensTheBook() {
		LoadMenu();
		TitleScreen title = GameObject.Find("Title Screen").GetComponent<TitleScreen>();
		Renderer fore = title.fader_fore, back = title.fader_back;
		AnimationState roll = title.legalScreen.animation["legalRoll"];
		AudioSource sound = GameManager.commonAssets.cinematicSource;
		Transform cam = GameManager.mainCamera.transform;
		Engine.Run(0.1f);
		Assert.True(Vector3.Distance(title.cameraPos_1.position, cam.position) < 0.01f);
		Engine.Run(1.4f);
		// A destroyed renderer converts to false, so this shows the front fader is gone by 1.5 s
		// while the scroll rolls backward with the text scroll sound.
		Assert.False(fore);
		Assert.True(roll.enabled && roll.speed < 0 && sound.isPlaying);
		Assert.Equal(GameManager.audioAssets.textScroll, sound.clip);
		Engine.Run(5f);
		Assert.True(roll.enabled && roll.speed > 0 && sound.isPlaying);
		Engine.Run(3.6f);
		Assert.Equal(title.cameraPos_2.position, cam.position);
		float nearest = 1;
		// The camera only passes by cameraPos_2b, so the test checks the nearest distance over all
		// frames up to 14 s rather than a single position.
		while (Time.time < 14) {
			Engine.Step();
			nearest = Mathf.Min(nearest, Vector3.Distance(cam.position, title.cameraPos_2b.position));
		}
		Assert.True(nearest < 0.03f);
		Assert.Equal(title.cameraPos_3.position, cam.position);
		Assert.Equal(title.cameraPos_3.eulerAngles, cam.eulerAngles);
		// By 14 s both menus are open, and the title screen, the back fader and the scroll camera
		// are destroyed.
		Assert.True(title.mainMenuScript.menuOpen && title.openMainMenuScript.menuOpen);
		Assert.False(title);
		Assert.False(back);
		Assert.Equal(title.scrollDestination.position, title.legalScreen.transform.position);
		Assert.False(title.scrollCamera);
		NothingLogged();
	}

	[Fact]
	public void MenuOpensOnItsStartButtonStepsWithWrapAroundAndRunsTheChosenButton() {
		Menu menu = Page(l => l.mainMenu);
		MenuButton start = menu.menuButtons[0], options = menu.menuButtons[1];
		Engine.Step();
		// The page opens by playing its open clip backward. It is ready by about 1.9 s, with the
		// start button selected and playing the hover sound.
		Assert.True(menu.animation.isPlaying && menu.animation["open"].speed < 0);
		Engine.Run(1.9f);
		Assert.True(menu.menuOpen && start.selected && start.renderer.enabled && start.audio.isPlaying);
		Assert.Equal(GameManager.audioAssets.menuOver, start.audio.clip);
		Hold(0.1f, "Vertical=1");
		Assert.True(options.selected && !start.selected);
		Engine.Run(0.3f);
		Hold(0.1f, "Vertical=-1");
		Assert.True(start.selected && !options.selected);
		Engine.Run(0.3f);
		// A horizontal push leaves the selection unchanged.
		Hold(0.1f, "Horizontal=1");
		Assert.True(start.selected);
		var chosen = Heard(ListenerNames.TRANSITION_OUT);
		Press("Select");
		Assert.Equal(1, chosen());
		Assert.Equal(GameManager.audioAssets.menuSelect, start.audio.clip);
		NothingLogged();
	}

	[Fact]
	public void MenuTransitionSlidesInAClonedPageWhoseNextButtonLoadsTheNextLevel() {
		Menu main = Page(l => l.mainMenu);
		Engine.Run(1.7f);
		// The cloned page enters at (-0.3, -2.05, 0), the old page slides off to the right and is
		// destroyed within about 8 s, and the new page comes to rest at (0, -1.75, 0).
		GameManager.menuTransition(main.transform, GameManager.menuList.levelSelectMenu, false);
		Menu next = GameObject.Find("Level Select(Clone)").GetComponent<Menu>();
		Assert.Equal(new Vector3(-0.3f, -2.05f, 0), next.transform.position);
		Engine.Run(1f);
		Assert.True(main.transform.position.x > 0);
		Engine.Run(7.1f);
		Assert.False(main);
		Assert.Equal(new Vector3(0, -1.75f, 0), next.transform.position);
		// From scene 3 the selected button loads level 4, and the world built there reports index
		// 4.
		GameManager.currentScene = 3;
		var left = Heard(ListenerNames.TRANSITION_OUT);
		Press("Select");
		Assert.Equal(4, Application.loadedLevel);
		Assert.Equal(4, GameManager.currentWorld.sceneIndex);
		Assert.Equal(1, left());
		Engine.Run(1f);
		Assert.True(next.transform.position.x > 0);
		NothingLogged();
	}

	[Fact]
	public void LevelButtonsKeepTheSceneWithinOneToTenAndReplayTurnsBack() {
		Menu select = Page(l => l.levelSelectMenu);
		Engine.Run(1.7f);
		// From scene 10 the first button reloads 10 rather than 11. From scene 0, the button
		// reached with Vertical=-1 loads 1, sets reverseTransition and slides the page off to the
		// left.
		GameManager.currentScene = 10;
		Press("Select");
		Assert.Equal(10, Application.loadedLevel);
		Assert.False(GameManager.reverseTransition);
		select = ((GameObject)Object.Instantiate(GameManager.menuList.levelSelectMenu)).GetComponent<Menu>();
		Engine.Run(1.7f);
		GameManager.currentScene = 0;
		Hold(0.1f, "Vertical=-1");
		Press("Select");
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(GameManager.reverseTransition);
		Engine.Run(1f);
		Assert.True(select.transform.position.x < 0);
	}
}
