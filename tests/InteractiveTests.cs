/*
 * Checks levers: the hint trigger a lever makes for itself, its forward and backward plays on Use,
 * its creak, a pulltab that follows the handle, and a reset when the right page is turned. It also
 * checks a lever that is removed after one use and one that starts already used.
 */
using UnityEngine;
using Xunit;
using static Scenes;

public class InteractiveTests : GameTest {
	// A lever around the player's start (0, 1, -4) unless put elsewhere along x, its handle holding
	// the interact clip; built before the level, as a scene's objects all wake before the first frame.
	internal static InteractiveObject Lever(string name, float animTime = 0, bool canBeReset = true, float x = -1) {
		GameObject go = Root(name, new Vector3(x, 1, -4));
		go.AddComponent<BoxCollider>().size = new Vector3(3, 2, 3);
		Clips(Child(go, "Handle"), false, Clip(name + "Interact", 1f));
		var lever = go.AddComponent<InteractiveObject>();
		lever.soundLoop = new AudioClip("creak", 1f);
		lever.animTime = animTime;
		lever.canBeReset = canBeReset;
		return lever;
	}

	/// <summary>
	/// The handle's state for the interact clip; the sign of its speed and its normalizedTime show
	/// the direction and progress of the play.
	/// </summary>
	static AnimationState Handle(InteractiveObject lever) {
		return lever.interactionObject.animation[lever.interactAnim.name];
	}

	/// <summary>
	/// Press takes two frames, and then the given time runs.
	/// </summary>
	internal static void Use(float seconds = 2.5f) {
		Press("Use");
		Engine.Run(seconds);
	}

	[Fact]
	public void UsePlaysTheLeverForwardThenBackAndTheRightPageResetsTheBridge() {
		InteractiveObject lever = Lever("Bridge");
		Renderer tab = Shape(lever.gameObject, "Pulltab");
		tab.gameObject.AddComponent<Pulltab>();
		lever.gameObject.AddComponent<ResetBridge>();
		lever.gameObject.SetActive(true);
		WorldManager world = FirstLevel();
		Engine.Run(0.2f);
		Assert.Equal("hintTrigger_USE", lever.trigger.name);
		Assert.True(lever.trigger.GetComponent<BoxCollider>().isTrigger);
		Assert.True(lever.trigger.activated);

		Press("Use");
		Assert.True(Handle(lever).speed > 0);
		Assert.False(lever.audio.isPlaying);
		// The creak starts only after half a second and has stopped by 1.9 s, while the handle is
		// still enabled.
		Engine.Run(0.5f);
		Assert.True(lever.audio.isPlaying);
		Assert.Equal("creak", lever.audio.clip.name);
		Engine.Run(1.4f);
		Assert.True(Handle(lever).enabled);
		Assert.False(lever.audio.isPlaying);
		Engine.Run(0.5f);
		Assert.Equal(1, Handle(lever).normalizedTime);
		// With the handle fully forward the pulltab's texture offset is 13/14, and it goes back to
		// 0 when the lever is played back.
		Assert.Equal(13 / 14f, tab.material.mainTextureOffset.y, 4);

		Use();
		Assert.Equal(0, Handle(lever).normalizedTime);
		Assert.False(lever.played);
		Assert.Equal(0, tab.material.mainTextureOffset.y, 4);

		Use();
		Assert.True(lever.played);
		// Flipping the right page and letting it fall back returns the bridge lever to its start,
		// unplayed.
		world.pageFlip.rightFlipped = true;
		Engine.Run(3);
		world.pageFlip.rightFlipped = false;
		Engine.Run(5);
		Assert.True(world.pageFlip.rightDown);
		Assert.False(lever.played);
		Assert.Equal(0, Handle(lever).normalizedTime);
		NothingLogged();
	}

	[Fact]
	public void AOneShotLeverGoesAfterItsUseAndAPresetLeverStartsUsed() {
		InteractiveObject once = Lever("Once", canBeReset: false);
		// An animTime of 0.3 makes this lever start as already played.
		InteractiveObject used = Lever("Used", animTime: 0.3f);
		once.gameObject.SetActive(true);
		used.gameObject.SetActive(true);
		FirstLevel();
		Engine.Run(0.2f);
		Assert.True(used.played);
		TriggerVolume trigger = once.trigger;
		AnimationState handle = Handle(once);

		Use(0.5f);
		// Unity's == is needed here, since destroyed objects are not null references; the handle's
		// state is left enabled.
		Assert.True(once == null);
		Assert.True(trigger == null);
		Assert.True(handle.enabled);
		Assert.True(Handle(used).speed < 0);
		Assert.False(used.played);

		Use(2.2f);
		Assert.Equal(0, Handle(used).normalizedTime);
		Assert.False(used.played);
		NothingLogged();
	}
}
