/*
 * Drives page flips on level 1, both through input and through PageFlip's own fields. The tests
 * cover raising and lowering either page, speed clamping and landing, and the compass that maps
 * axes through the camera's yaw. They also cover a flip from one side waiting while the other page
 * comes down. Finally, they check the walls, volumes, tree colliders and DisablePageFlip that
 * follow the page. Flips reads the recorded flip count back through setScores.
 */
using UnityEngine;
using Xunit;

public class PageFlipTests : GameTest {
	WorldManager world;
	PageFlip page => world.pageFlip;

	// Level 1, the player stepped back out of reach of the key, so page pushes touch nothing.
	void Setup() {
		world = FirstLevel();
		Hold(0.4f, "Vertical=-1");
	}

	// Camera facing +z: mouse right picks LEFT, which lifts the right page; mouse left the left one.
	static void Choose(string mouse) {
		Hold(0.1f, "Omni-Use", mouse);
		Engine.Run(0.04f);
	}

	int Flips() {
		// setScores copies the level's counts into GameManager, so this returns the flips counted
		// so far.
		world.setScores();
		return GameManager.score_recordedFlips;
	}

	[Fact]
	public void ChoosingASideRaisesThatPageAndOmniUseLowersIt() {
		Setup();
		var up = Heard(ListenerNames.PAGEFLIP_RIGHT);
		var down = Heard(ListenerNames.PAGEFLIP_RIGHTDOWN);
		float x = world.player.position.x;
		Choose("Mouse X=1");
		Assert.Equal(1, up());
		Assert.True(page.rightFlipped);
		Engine.Run(2.5f);
		Assert.True(page.rightUpright);
		// The rising right page moves the player more than one unit in +x.
		Assert.True(world.player.position.x > x + 1);
		Assert.Equal(1, Flips());
		Press("Omni-Use");
		Engine.Run(2.5f);
		Assert.Equal(1, down());
		Assert.True(page.rightDown);
		Assert.NotNull(GameObject.Find("Right Page Down Particle(Clone)"));
		// Lowering a page leaves the flip count unchanged.
		Assert.Equal(1, Flips());
		NothingLogged();
	}

	[Fact]
	public void FlipSpeedIsClampedAndThePageLandsOnZeroWithDustOnce() {
		Setup();
		// At rest the speed is -0.6. A new flip starts at +0.1 and is held at +0.6, and lowering
		// mirrors this from -0.1 down to -0.6.
		Assert.Equal(-0.6f, page.flipSpeed, 4);
		Choose("Mouse X=-1");
		Assert.True(page.leftFlipped);
		Engine.Step();
		Assert.Equal(0.1f, page.flipSpeed, 4);
		Engine.Run(2.5f);
		Assert.Equal(0.6f, page.flipSpeed, 4);
		Assert.True(page.leftUpright);
		Press("Omni-Use");
		Engine.Step();
		Assert.False(page.leftFlipped);
		Engine.Step();
		Assert.Equal(-0.1f, page.flipSpeed, 4);
		Engine.Run(2.5f);
		Assert.Equal(-0.6f, page.flipSpeed, 4);
		// The clip lands exactly on 0, and the landing spawns a single dust particle.
		Assert.Equal(0f, world.page.animation[page.leftFlipAnim.name].normalizedTime);
		Assert.True(page.leftDown);
		Engine.Run(0.5f);
		Assert.Equal(1, Count("Left Page Down Particle(Clone)"));
	}

	[Fact]
	public void CompassRemapsTheStickByTheCameraQuadrant() {
		Setup();
		Compass compass = GameManager.commonAssets.compass;
		Transform cam = GameManager.mainCamera.transform;
		// Each pick opens the compass with Omni-Use, turns the camera to the given yaw, pushes one
		// axis and reads the selection.
		System.Func<float, string, string> pick = (yaw, axis) => {
			Input.Set("Omni-Use", 1);
			Engine.Step();
			cam.eulerAngles = new Vector3(0, yaw, 0);
			Input.Set(axis, 1);
			Engine.Step();
			int chosen = compass.selection;
			// Switched off and on as at a level's end and start: the choice is dropped unflipped.
			compass.isActive = false;
			Input.ReleaseAll();
			Engine.Step();
			compass.isActive = true;
			return chosen.ToString();
		};
		string picks = "";
		foreach (float yaw in new[] { 315f, 225f, 135f, 45f }) {
			picks += pick(yaw, "Mouse X") + pick(yaw, "Mouse Y");
		}
		GameManager.switchInputDevice(GameManager.CONTROLLER);
		picks += pick(315f, "Horizontal") + pick(315f, "Vertical");
		// Per yaw, Mouse X then Mouse Y give 02 at 315, 22 at 225, 20 at 135 and 00 at 45. The
		// controller at 315 repeats 02 with Horizontal and Vertical.
		Assert.Equal("0222200002", picks);
		// Because every choice was dropped, no page flipped.
		Assert.False(page.leftFlipped || page.rightFlipped);
	}

	[Fact]
	public void AFlipFromTheOtherSideWaitsUntilTheFirstPageIsDown() {
		Setup();
		var leftUp = Heard(ListenerNames.PAGEFLIP_LEFT);
		var rightUp = Heard(ListenerNames.PAGEFLIP_RIGHT);
		Choose("Mouse X=1");
		Engine.Run(2.5f);
		Press("Omni-Use");
		Engine.Run(0.2f);
		// The left flip is chosen 0.2 s after the right page starts down, so it waits: there is no
		// flag and no event until the right page lands.
		Choose("Mouse X=-1");
		Assert.False(page.leftFlipped);
		Assert.Equal(0, leftUp());
		Until(() => page.leftFlipped);
		Engine.Run(0.5f);
		// The walls follow the left page in step.
		Animation walls = GameManager.commonAssets.blockingVolumes.animation;
		Assert.Equal("blockLeft", walls.clip.name);
		Assert.True(walls.isPlaying);
		// The walls' clip and the page clip agree on normalized time to one decimal place.
		Assert.Equal(world.page.animation[page.leftFlipAnim.name].normalizedTime, walls["blockLeft"].normalizedTime, 1);
		Engine.Run(3f);
		Assert.True(page.rightDown);
		Assert.Equal(1, leftUp());
		Assert.True(page.leftUpright);
		Press("Omni-Use");
		Engine.Run(0.2f);
		Choose("Mouse X=1");
		Assert.False(page.rightFlipped);
		// rightUp still counts only the first right flip here, and the second is heard once the
		// left page is down.
		Assert.Equal(1, rightUp());
		Engine.Run(2.5f);
		Assert.True(page.leftDown);
		Assert.Equal(2, rightUp());
		Assert.True(page.rightFlipped);
		// Right, left and right again make three flips.
		Assert.Equal(3, Flips());
	}

	[Fact]
	public void WallsVolumesTreesAndDisablePageFlipFollowThePage() {
		Setup();
		GameObject walls = GameManager.commonAssets.blockingVolumes;
		GameObject volume = Scenes.Child(world.page, "Volume", new Vector3(-3, 1, 3));
		volume.AddComponent<BoxCollider>();
		// This volume has activeWhenUpright set, and the flat one does not.
		volume.AddComponent<TriggerVolume>().activeWhenUpright = true;
		GameObject flatVolume = Scenes.Child(world.page, "Flat Volume", new Vector3(-3, 1, 0));
		flatVolume.AddComponent<BoxCollider>();
		flatVolume.AddComponent<TriggerVolume>();
		var tree = Scenes.Child(world.page, "Tree", new Vector3(-3, 1, 6)).AddComponent<TreeColliders>();
		tree.verticalCollider = Scenes.Child(tree.gameObject, "Trunk").AddComponent<BoxCollider>();
		tree.horizontalCollider = Scenes.Child(tree.gameObject, "Fallen").AddComponent<BoxCollider>();
		Engine.Step();
		// After the first step the upright-only volume has been taken off the page.
		Assert.True(volume.transform.parent == null);
		Choose("Mouse X=1");
		Engine.Run(0.5f);
		// Both volumes ride with the rising page, the walls play blockRight, and the tree swaps
		// its trunk collider for the fallen one.
		Assert.Equal(world.page.transform, volume.transform.parent);
		Assert.Equal(world.page.transform, flatVolume.transform.parent);
		Assert.Equal("blockRight", walls.animation.clip.name);
		Assert.True(walls.animation.isPlaying);
		Assert.False(tree.verticalCollider.enabled);
		Assert.True(tree.horizontalCollider.enabled);
		Engine.Run(2f);
		// Once the page is upright, the upright-only volume is detached again.
		Assert.True(volume.transform.parent == null);
		Press("Omni-Use");
		Engine.Run(2.5f);
		Assert.True(tree.verticalCollider.enabled);
		Assert.False(tree.horizontalCollider.enabled);

		// With a DisablePageFlip on the page, choosing does nothing, and even enablePlayerInput
		// leaves acceptInput off.
		Scenes.Child(world.page, "No Flip").AddComponent<DisablePageFlip>();
		Engine.Step();
		Choose("Mouse X=1");
		Assert.False(page.rightFlipped);
		world.enablePlayerInput();
		Engine.Run(0.2f);
		Assert.False(page.acceptInput);
		// Gone walls hear no later transition.
		Object.Destroy(walls);
		Engine.Step();
		Messenger.Broadcast(ListenerNames.TRANSITION_COMPLETE);
		NothingLogged();
	}

	[Fact]
	public void ARightPageRaisedWithInputOffComesDownAgain() {
		Setup();
		// Input is off, so the right page is raised by setting its flag and speed directly.
		world.disablePlayerInput(false, false, true);
		page.flipSpeed = 0.6f;
		page.rightFlipped = true;
		Engine.Run(2.5f);
		Assert.True(page.rightUpright);
		page.rightFlipped = false;
		Engine.Run(2.5f);
		// Clearing the flag still brings the clip back to 0.
		Assert.Equal(0f, world.page.animation[page.rightFlipAnim.name].normalizedTime);
	}
}
