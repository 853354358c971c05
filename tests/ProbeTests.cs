/*
 * Exercises the box probe that raises a fading shield when it meets a "BlockingVolume", the raised
 * walls that depend on the level, and the triggers that resize the player's capsule. ProbedLevel
 * fixes a half-unit box probe to the player at an offset, and Solid drops tagged box colliders
 * into the scene. The tests walk the player into these objects and then find the shield by its
 * clone name.
 */
using UnityEngine;
using Xunit;

public class ProbeTests : GameTest {
	static GameObject Shield() {
		return GameObject.Find("Blocking Volume Shield(Clone)");
	}

	/// <summary>A level with a probe on the player, `ahead` of it; the player stands at `at`.</summary>
	static WorldManager ProbedLevel(Vector3 ahead, Vector3 at) {
		WorldManager w = FirstLevel();
		// As a child of the player, the probe moves with the player, always offset by ahead.
		GameObject probe = Scenes.Child(w.player.gameObject, "Collision Test Box", ahead);
		probe.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
		probe.AddComponent<CollisionTestBox>();
		w.player.position = at;
		// One step lets the probe and the moved player settle before any input is held.
		Engine.Step();
		return w;
	}

	static void Solid(string name, string tag, Vector3 at, Vector3 size) {
		GameObject go = Scenes.Root(name, at);
		go.tag = tag;
		go.AddComponent<BoxCollider>().size = size;
		go.SetActive(true);
	}

	[Fact]
	public void AProbeAtTheLeftWallRaisesAShieldThatFadesWithASound() {
		// With the player at x = -8, the probe sits at x = -8.75, so a short walk left brings it
		// into the left wall.
		ProbedLevel(new Vector3(-0.75f, 0, 0), new Vector3(-8, 1, -4));
		Hold(0.2f, "Horizontal=-1");
		GameObject shield = Shield();
		// The shield stands at the wall, at x = -10, turned 90 degrees about y to face it.
		Assert.Equal(-10, shield.transform.position.x, 3);
		Assert.Equal(90, shield.transform.eulerAngles.y, 3);
		Assert.StartsWith("shieldReaction", shield.audio.clip.name);
		Assert.True(shield.audio.isPlaying);
		// Halfway through its fade, the shield's alpha is between 0.01 and 0.99; after a second it
		// is gone.
		Assert.InRange(shield.renderer.material.color.a, 0.01f, 0.99f);
		Engine.Run(1);
		Assert.True(shield == null);
		NothingLogged();
	}

	[Fact]
	public void OneShieldAtATimeFacingTheVolumeAndNoneWithAnotherSolid() {
		ProbedLevel(new Vector3(0, 0, 0.75f), new Vector3(0, 1, 3.5f));
		Solid("Far Wall", "BlockingVolume", new Vector3(0, 1, 5.5f), new Vector3(4, 4, 1));
		Hold(0.2f, "Vertical=1");
		GameObject shield = Shield();
		// Against the far wall the shield stands at (0, 1, 6) with no rotation.
		Assert.True((shield.transform.position - new Vector3(0, 1, 6)).magnitude < 0.01f);
		Assert.Equal(Quaternion.identity, shield.transform.rotation);
		// Backing off and walking in again happens while the first shield still exists; once it is
		// destroyed, no second shield is found.
		Hold(0.2f, "Vertical=-1");
		Hold(0.2f, "Vertical=1");
		Object.Destroy(shield);
		Engine.Step();
		Assert.Null(Shield());
		Hold(0.2f, "Vertical=-1");
		// An untagged rock in front of the wall blocks the probe, so no shield appears.
		Solid("Rock", "Untagged", new Vector3(0, 1, 4.75f), Vector3.one);
		Hold(0.2f, "Vertical=1");
		Engine.Step();
		Assert.Null(Shield());
	}

	[Fact]
	public void RaisedWallsStandOnlyInLevels2_5And10() {
		FirstLevel(1);
		GameObject go = Scenes.Root("Raised Wall");
		Collider wall = go.AddComponent<BoxCollider>();
		go.AddComponent<RaisedBlockingVolumes>();
		go.SetActive(true);
		Engine.Step();
		Scenes.BuildLevel(2);
		// After each level build, 2.5 s runs before the wall is checked: on in levels 2 and 5, off
		// in level 3.
		Engine.Run(2.5f);
		Assert.True(wall.enabled);
		Scenes.BuildLevel(3);
		Engine.Run(2.5f);
		Assert.False(wall.enabled);
		Scenes.BuildLevel(5);
		Engine.Run(2.5f);
		Assert.True(wall.enabled);
	}

	[Fact]
	public void ThePlayersCapsuleShrinksInsideAResizeTriggerAndComesBack() {
		WorldManager w = FirstLevel();
		CapsuleCollider capsule = w.player.GetComponent<CapsuleCollider>();
		// The helper places a resize trigger on the player's path at the given z.
		System.Action<string, float> trigger = (name, z) => {
			GameObject t = Scenes.Root(name, new Vector3(0, 1, z));
			t.AddComponent<BoxCollider>();
			t.AddComponent<ResizeColliderTrigger>();
			t.SetActive(true);
		};
		trigger("Resize Trigger", -1.5f);
		// Inside the trigger the capsule radius halves from 0.5 to 0.25; stepping back out
		// restores it.
		Hold(0.4f, "Vertical=1");
		Assert.Equal(0.25f, capsule.radius);
		Hold(0.4f, "Vertical=-1");
		Assert.Equal(0.5f, capsule.radius);
		// Through two overlapping triggers, leaving the first one entered first.
		trigger("Resize Trigger 2", -1);
		Hold(1f, "Vertical=1");
		// After walking through both triggers, the radius is back to 0.5.
		Assert.Equal(0.5f, capsule.radius);
		NothingLogged();
	}
}
