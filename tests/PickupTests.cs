/*
 * Drives two pickup scenarios by holding named inputs, stepping the engine and checking the scene
 * afterwards. The first builds level 1 by hand so it can see an orb before the level's first
 * frame. It then collects one orb and checks the count, sparkle and ding, and broadcasts the
 * transition-out message to see the remaining orb poof. The second adds a key cinematic with four
 * camera spots to the first level. It times the cinematic's legs against the camera position, the
 * exit door, the hill animation and when control comes back.
 */
using UnityEngine;
using Xunit;

public class PickupTests : GameTest {
	[Fact]
	public void AnOrbShowsCountsOnceSparklesDingsAndTheRestPoofAtTransitionOut() {
		// FirstLevel's steps, to see the orbs before the level's first frame.
		SharedAssets();
		Scenes.BuildLevel(1);
		Collectible orb = GameObject.Find("Orb 1").GetComponentInChildren<Collectible>();
		Collectible other = GameObject.Find("Orb 2").GetComponentInChildren<Collectible>();
		// The orb's renderer is off until one engine step has run.
		Assert.False(orb.renderer.enabled);
		Engine.Step();
		Assert.True(orb.renderer.enabled);
		WorldManager world = GameManager.currentWorld;
		// Heard hands back a counter that is read later by calling it.
		var collected = Heard("OrbCollected");
		// Walking right for 0.2 s and then forward for 0.8 s takes the player over Orb 1.
		Hold(0.2f, "Horizontal=1");
		Hold(0.8f, "Vertical=1");
		Assert.Equal(1, collected());
		Assert.Equal(1, world.currentOrbCount);
		Assert.Null(GameObject.Find("Orb 1"));
		Assert.NotNull(GameObject.Find("Orb Sparkle(Clone)"));
		AudioSource ding = GameObject.Find("Collection Sound(Clone)").audio;
		Assert.True(ding.isPlaying);
		Assert.Contains(ding.clip, GameManager.audioAssets.collectionDing);
		// Unity's overloaded == makes a destroyed object equal null, which is why this check uses
		// == and not Assert.Null.
		Engine.Run(1f);
		Assert.True(ding == null);
		Count("Poof Particle(Clone)");
		Messenger.Broadcast(ListenerNames.TRANSITION_OUT);
		Engine.Step();
		Assert.True(other == null);
		// Orbs that poof at transition out are not added to currentOrbCount.
		Assert.Equal(2, Count("Poof Particle(Clone)"));
		Assert.Equal(1, world.currentOrbCount);
		NothingLogged();
	}

	[Fact]
	public void TheKeyFliesTheCameraOverItsThreeLegsOpensTheExitAndGivesControlBack() {
		WorldManager world = FirstLevel();
		var cinematic = world.gameObject.AddComponent<KeyGetCinematic>();
		Vector3[] spots = { new Vector3(0, 5, -8), new Vector3(4, 5, -8), new Vector3(4, 5, -4), new Vector3(0, 5, -4) };
		// Each camera spot is a child of the page, placed at the matching point in spots.
		cinematic.camTransforms = System.Array.ConvertAll(spots, spot => Scenes.Child(world.page, "Camera Spot", spot).transform);
		GameObject hill = Scenes.Child(world.page, "Hill");
		AnimationState rise = Scenes.Clips(hill, false, Scenes.Clip("hillRise", 2f))["hillRise"];
		hill.AddComponent<HillReset>();
		Animation door = GameObject.Find("Exit Door").GetComponent<OutDoor>().doorPivot.animation;
		Transform cam = GameManager.mainCamera.transform;
		Engine.Step();
		var found = Heard(ListenerNames.KEY_FOUND);
		var opened = Heard("OpenExitDoor");

		// Walking right for half a second reaches the key holder.
		Hold(0.5f, "Horizontal=1");
		Assert.Equal(1, found());
		Assert.True(world.keyFound);
		Assert.Null(GameObject.Find("Key Holder"));
		Assert.Equal(world.player, GameObject.Find("Victory Key(Clone)").transform.parent);
		Assert.Equal("victory", world.playerModel.animation.clip.name);
		Assert.True(world.playerModel.animation.isPlaying);
		Assert.True(world.cinematicMode);
		Assert.False(world.playerController.canMove);
		// About 0.2 s into the cinematic; its legs take 3.5, 1.5 and 3 s, then it holds 0.5 s.
		Engine.Run(3.5f);
		// About 3.7 s in, the first leg (x 0 to 4) is done, and 0.2 s of the second leg has moved
		// z off -8 but not yet to -4.
		Assert.Equal(4f, cam.position.x, 3);
		Assert.InRange(cam.position.z, -7.9f, -4.1f);
		Assert.Equal(0, opened());
		AudioSource victory = GameManager.commonAssets.cinematicSource;
		Assert.True(victory.isPlaying && victory.clip == GameManager.audioAssets.victory);
		// About 5.2 s in, the second leg has ended at z = -4, and the exit door opens once it is
		// over.
		Engine.Run(1.5f);
		Assert.Equal(-4f, cam.position.z, 3);
		Assert.InRange(cam.position.x, 0.1f, 3.9f);
		Assert.Equal(1, opened());
		Assert.True(door.isPlaying);
		// About 8.2 s in, the third leg has ended exactly on the last spot, while the 0.5 s hold
		// keeps the cinematic running.
		Engine.Run(3f);
		Assert.Equal(spots[3], cam.position);
		Assert.True(world.cinematicMode);
		Assert.False(rise.enabled);
		Engine.Run(0.5f);
		Assert.False(world.cinematicMode);
		Assert.True(world.playerController.canMove);
		Assert.True(cinematic == null);
		// Once the hold ends, the cinematic removes itself, and the hill's rise plays backwards
		// (negative speed) from short of its end.
		Assert.True(rise.enabled && rise.speed < 0 && rise.normalizedTime < 1);
		NothingLogged();
	}
}
