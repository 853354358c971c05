/*
 * Checks the hint shown over the player inside hint trigger volumes, and the HUD counter's bounce
 * around a level. Volume places an active 2-unit trigger box at a point. The hint tests walk the
 * player into that box or place the player in it, while the HUD test plays from the menu into
 * level 1 and out through its door.
 */
using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class HintAndHudTests : GameTest {
	static GameObject Volume(Vector3 at) {
		GameObject v = Scenes.Root("Hint Volume", at);
		v.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
		v.AddComponent<HintTriggerVolume>();
		v.SetActive(true);
		return v;
	}

	[Fact]
	public void TheUseHintShowsInsideItsVolumeAndHidesOutside() {
		FirstLevel();
		Renderer hint = GameManager.commonAssets.hint.renderer;
		Volume(new Vector3(0, 1, -1.5f));
		Engine.Step();
		Assert.False(hint.enabled);
		// Walking forward for 0.4 s enters the box ahead of the start, and walking back for 0.4 s
		// leaves it.
		Hold(0.4f, "Vertical=1");
		Assert.True(hint.enabled);
		Assert.Same(GameManager.commonAssets.useHint_F, hint.material.mainTexture);
		Hold(0.4f, "Vertical=-1");
		Assert.False(hint.enabled);
		NothingLogged();
	}

	[Fact]
	public void ThePictureFollowsTheVolumeNameAndTheDevice() {
		WorldManager w = FirstLevel();
		CommonAssets a = GameManager.commonAssets;
		Renderer hint = a.hint.renderer;
		GameObject v = Volume(w.player.position);
		Engine.Step();
		// Renames the volume, lets one frame pass and returns the picture shown, or null while the
		// hint is hidden.
		Func<string, Texture> shown = name => {
			v.name = name;
			Engine.Step();
			return hint.enabled ? hint.material.mainTexture : null;
		};
		GameManager.switchInputDevice(GameManager.CONTROLLER);
		Assert.Same(a.useHint_X, shown("hintTrigger_USE"));
		Assert.Same(a.rightPageHint_RightTrigger, shown("hintTrigger_RIGHTFLIP"));
		Assert.Same(a.leftPageHint_LeftTrigger, shown("hintTrigger_LEFTFLIP"));
		Assert.Same(a.jumpHint_A, shown("hintTrigger_JUMP"));
		GameManager.switchInputDevice(GameManager.KEYBOARD);
		Assert.Same(a.rightPageHint_E, shown("hintTrigger_RIGHTFLIP"));
		Assert.Same(a.leftPageHing_Q, shown("hintTrigger_LEFTFLIP"));
		// A name that matches no hint shows nothing, and so does an empty name below.
		Assert.Null(shown("hintTrigger_NULL"));
		Assert.Same(a.useHint_F, shown("hintTrigger_USE"));
		Assert.Null(shown(""));
		shown("hintTrigger_JUMP");
		w.player.GetComponent<HintSystem>().deactivate();
		Assert.False(hint.enabled);
		Engine.Step();
		// A volume destroyed around the player sends no exit; the hint goes all the same.
		Object.Destroy(v);
		Engine.Run(0.04f);
		Assert.False(hint.enabled);
	}

	[Fact]
	public void TheHudBouncesInAtTheEntryDoorAndOutAtTheExitDoor() {
		LoadMenu();
		Engine.Run(12.5f);
		Transform gui = GameManager.commonAssets.guiCamera;
		Renderer counter = gui.GetComponentInChildren<Renderer>();
		AnimationState bounce = gui.animation["hudBounce"];
		Assert.False(counter.enabled);
		// Level 1 turns in, its door opens and the player walks in to the end point.
		Press("Select");
		Engine.Run(7);
		Assert.True(counter.enabled);
		// At the entry door the bounce plays forward. At the exit it plays backward, and the
		// counter hides within half a second.
		Assert.Equal(1, bounce.speed);
		Transform player = GameManager.currentWorld.player;
		// The player stands on the key for one frame before being moved onto the door trigger.
		player.position = GameObject.Find("Key").transform.position;
		Engine.Step();
		player.position = GameObject.Find("Door Trigger").transform.position;
		Engine.Run(0.1f);
		Assert.True(counter.enabled && bounce.enabled && bounce.speed < 0);
		Engine.Run(0.5f);
		Assert.False(counter.enabled);
		NothingLogged();
	}
}
