/*
 * Builds a mushroom with Shroom, loads the first level and walks the player left into it to check
 * the bounce flight. The tests cover its midpoint and peak, the landing on the exit, and a wall
 * cutting it short. They also cover how the entry index picks the exit and midpoint, and how a
 * clock and cloud shrink and restore the cap. Each test activates the mushroom itself before
 * loading the level.
 */
using UnityEngine;
using Xunit;
using static Scenes;

public class MushroomTests : GameTest {
	// A mushroom at x = -3 on the player's row: walking left the player meets its entry trigger,
	// then its jump pad; the exit point lies 5 further left, 1.5 above the ground. Left inactive.
	internal static Mushroom Shroom(params Transform[] midPoints) {
		// In world terms the cap and pad sit at (-3, 1, -4), the entry trigger spans x -2 to -1,
		// and the exit is at (-8, 1.5, -4).
		GameObject go = Root("Mushroom", new Vector3(-3, 0, -4));
		var mushroom = go.AddComponent<Mushroom>();
		mushroom.mushroomMesh = Shape(go, "Cap", new Vector3(0, 1, 0)).gameObject;
		mushroom.mushroomMesh.transform.localScale = new Vector3(2, 2, 2);
		GameObject entry = Child(go, "Entry", new Vector3(1.5f, 1, 0));
		entry.AddComponent<BoxCollider>().size = new Vector3(1, 2, 2);
		mushroom.entryTriggers = new[] { entry.AddComponent<MushroomEntryTrigger>() };
		GameObject exit = Child(go, "Exit", new Vector3(-5, 1.5f, 0));
		exit.AddComponent<BoxCollider>();
		mushroom.exitPoints = new[] { exit.transform };
		mushroom.midPoints = midPoints;
		GameObject pad = Child(go, "Pad", new Vector3(0, 1, 0));
		pad.AddComponent<BoxCollider>();
		mushroom.mushroomJumpPad = pad.AddComponent<MushroomJumpPad>();
		Child(go, "Collision Test Box").AddComponent<BounceCollisionTestBox>();
		return mushroom;
	}

	[Fact]
	public void ThePadFliesThePlayerOverTheMidpointToTheExitAndGivesControlBack() {
		Mushroom mushroom = Shroom();
		mushroom.gameObject.SetActive(true);
		WorldManager world = FirstLevel();
		Hold(0.5f, "Horizontal=-1");
		Assert.True(mushroom.bounced);
		Assert.False(world.playerController.canMove);
		// The midpoint's x of -5.5 is halfway between the pad at -3 and the exit at -8.
		Assert.Equal(new Vector3(-5.5f, 2.75f, -4), mushroom.activeMidpoint);
		float top = 0;
		// Runs at most 100 steps while the flight lasts, recording the player's highest point.
		for (int i = 0; i < 100 && mushroom.bounced; i++) {
			Engine.Step();
			top = Mathf.Max(top, world.player.position.y);
		}
		// The peak stays at or just under the midpoint height of 2.75, and the flight ends on the
		// exit point in x and z.
		Assert.InRange(top, 2.6f, 2.75f);
		Assert.Equal(-8, world.player.position.x, 3);
		Assert.Equal(-4, world.player.position.z, 3);
		Assert.True(world.playerController.canMove);
		NothingLogged();
	}

	[Fact]
	public void AWallOnTheWayStopsTheFlight() {
		Mushroom mushroom = Shroom();
		mushroom.gameObject.SetActive(true);
		// The wall spans x -6.75 to -6.25 and y 0 to 4, across the flight between pad and exit.
		GameObject wall = Root("Wall", new Vector3(-6.5f, 2, -4));
		wall.AddComponent<BoxCollider>().size = new Vector3(0.5f, 4, 4);
		wall.SetActive(true);
		WorldManager world = FirstLevel();
		Hold(0.5f, "Horizontal=-1");
		Assert.True(mushroom.bounced);
		Engine.Run(0.8f);
		// Hitting the wall ends the bounce, returns control and removes the player's iTween.
		Assert.False(mushroom.bounced);
		Assert.True(world.playerController.canMove);
		Assert.Null(world.player.GetComponent<iTween>());
		Engine.Run(1);
		// Afterwards the player is still on the pad side of the wall, no further left than -6.25.
		Assert.InRange(world.player.position.x, -6.25f, -5);
		NothingLogged();
	}

	[Fact]
	public void TheFirstEntryPicksTheExitAndTheGivenMidpoint() {
		Transform mid = Root("Mid", new Vector3(-6, 4, -3)).transform;
		// midPoints[0] is null and only index 1 has a point. The assertions therefore pass only if
		// the second entry's index chooses both the second exit and the second midpoint.
		Mushroom mushroom = Shroom(null, mid);
		// Entry B lies at world x -0.5, right of the first entry at -1.5, so the player walking
		// left meets it first.
		GameObject entry = Child(mushroom.gameObject, "Entry B", new Vector3(2.5f, 1, 0));
		entry.AddComponent<BoxCollider>().size = new Vector3(1, 2, 2);
		// Exit B is at world (-8, 1.5, -2), two units along z from the first exit.
		GameObject exit = Child(mushroom.gameObject, "Exit B", new Vector3(-5, 1.5f, 2));
		exit.AddComponent<BoxCollider>();
		mushroom.entryTriggers = new[] { mushroom.entryTriggers[0], entry.AddComponent<MushroomEntryTrigger>() };
		mushroom.exitPoints = new[] { mushroom.exitPoints[0], exit.transform };
		mushroom.gameObject.SetActive(true);
		WorldManager world = FirstLevel();
		Hold(0.5f, "Horizontal=-1");
		Assert.True(mushroom.bounced);
		Assert.Same(exit.transform, mushroom.activeExitPoint);
		Assert.Equal(mid.position, mushroom.activeMidpoint);
		Assert.Equal(new[] { mid.position, exit.transform.position }, mushroom.path[1..]);
		// The time is reckoned along pad, midpoint and exit.
		Assert.Equal((new Vector3(3, 3, 1).magnitude + new Vector3(2, 2.5f, 1).magnitude) / 12, mushroom.bounceTime, 4);
		Engine.Run(2);
		// The landing z of -2 shows the flight ended at exit B.
		Assert.Equal(-2, world.player.position.z, 3);
		NothingLogged();
	}

	[Fact]
	public void TheCloudOverTheMushroomBringsBackItsNightAndBounceWithACameraMove() {
		// A clock away from the player, set at day: the pad does not bounce.
		GameObject clock = InteractiveTests.Lever("Clock", animTime: 0.5f, x: 6).gameObject;
		clock.AddComponent<Clock>();
		Mushroom mushroom = Shroom();
		InteractiveObject cloud = InteractiveTests.Lever("Cloud");
		var slider = cloud.gameObject.AddComponent<CloudSlider>();
		slider.mushroom = mushroom;
		slider.jumpPad = mushroom.mushroomJumpPad;
		Transform view = Root("Cloud View", new Vector3(2, 5, -9)).transform;
		view.eulerAngles = new Vector3(30, 0, 0);
		slider.camMoveTransform = view;
		Vector3 viewPosition = view.position;
		foreach (GameObject go in new[] { clock, mushroom.gameObject, cloud.gameObject }) {
			go.SetActive(true);
		}
		WorldManager world = FirstLevel();
		Engine.Run(1.2f);
		// While the clock holds, the cap has shrunk from the scale 2 that Shroom gave it to 1.
		Assert.Equal(new Vector3(1, 1, 1), mushroom.mushroomMesh.transform.localScale);

		// Using the cloud moves it over the mushroom. Within half a second the main camera takes
		// the view transform's position and 30 degree pitch, and the player is held.
		InteractiveTests.Use();
		Assert.True(slider.overMushroom);
		Engine.Run(0.5f);
		Assert.Equal(viewPosition, world.mainCamera.transform.position);
		Assert.Equal(30, world.mainCamera.transform.eulerAngles.x, 3);
		Assert.False(world.playerController.canMove);
		Engine.Run(2);
		Assert.True(world.playerController.canMove);
		// About 2.5 seconds after the use, control returns and the cap is back at scale 2, so
		// walking left bounces again.
		Assert.Equal(new Vector3(2, 2, 2), mushroom.mushroomMesh.transform.localScale);
		Hold(0.5f, "Horizontal=-1");
		Assert.True(mushroom.bounced);
		NothingLogged();
	}

	[Fact]
	public void ALeftFlipResetsAPlayedCloudThatHasNoTrigger() {
		WorldManager world = FirstLevel();
		// Woken after the level came in, so the cloud never builds its trigger.
		Mushroom mushroom = Shroom();
		InteractiveObject cloud = InteractiveTests.Lever("Cloud", animTime: 0.5f);
		var slider = cloud.gameObject.AddComponent<CloudSlider>();
		slider.mushroom = mushroom;
		slider.jumpPad = mushroom.mushroomJumpPad;
		mushroom.gameObject.SetActive(true);
		cloud.gameObject.SetActive(true);
		// By three seconds the cloud stands over the mushroom without the player using it.
		Engine.Run(3);
		Assert.True(slider.overMushroom);
		Hold(0.1f, "Omni-Use", "Mouse X=-1");
		Engine.Run(0.04f);
		Assert.True(world.pageFlip.leftFlipped);
		Assert.False(cloud.played);
		// played clears on the flip itself, while overMushroom only follows on the next step.
		Engine.Step();
		Assert.False(slider.overMushroom);
		NothingLogged();
	}
}
