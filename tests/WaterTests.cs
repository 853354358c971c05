/*
 * Builds water pools, reset points, containers and beanstalks from plain objects, then walks the
 * player or flips pages to test falling in, choosing where to respawn, pouring water and growing
 * the stalk. Pool and Point create an inactive water volume with reset-point children, so each
 * test can set the points before turning the pool on. Container, Leaf and Stalk assemble a well or
 * bucket, leaves and a beanstalk. Their animation clips carry events at set times, which the tests
 * use to time each stage with Engine.Run. Flipping a page makes a container pour, and that water
 * drives the stalk's growth and the bucket's fill.
 */
using System;
using UnityEngine;
using Xunit;
using static Scenes;

public class WaterTests : GameTest {
	// A pool: a solid box of water reaching just above the ground, left inactive for its reset points.
	static Water Pool(Vector3 position, Vector3 size) {
		GameObject go = Root("Water", position);
		go.AddComponent<BoxCollider>().size = size;
		var water = go.AddComponent<Water>();
		// The pool starts with an empty list of special triggers, so only its own reset points
		// apply.
		water.specialResetTriggers = new WaterResetTrigger[0];
		return water;
	}

	// A reset point: a marker box at that world position.
	static Transform Point(Water water, Vector3 at) {
		GameObject go = Child(water.gameObject, "Reset Point");
		go.transform.position = at;
		go.AddComponent<BoxCollider>();
		go.AddComponent<MeshRenderer>();
		return go.transform;
	}

	[Fact]
	public void FallingInHidesThePlayerLowersThePageAndPutsThePlayerBackAtTheResetPoint() {
		// The pool spans x from -6 to -4, and only its east reset point is set.
		Water water = Pool(new Vector3(-5, -0.4f, -4), new Vector3(2, 1, 6));
		water.eastResetPoint = Point(water, new Vector3(-2.5f, 1, -4));
		water.gameObject.SetActive(true);
		WorldManager world = FirstLevel();
		Material body = world.playerModel.GetComponentInChildren<Renderer>().material;
		// Flipping the left page leaves it upright after 2.5 s.
		world.pageFlip.leftFlipped = true;
		Engine.Run(2.5f);
		Assert.True(world.pageFlip.leftUpright);

		// Walking left for 0.6 s drops the player into the pool, which takes control away and
		// hides the body.
		Hold(0.6f, "Horizontal=-1");
		Assert.False(world.playerController.canMove);
		Assert.Equal(0, body.color.a);
		// The splash rides the water and its sound plays from it, not from the prefab.
		Assert.Null(GameManager.commonAssets.splashParticle.GetComponent<AudioSource>());
		Assert.True(water.GetComponentInChildren<Splash>().audio.isPlaying);
		// After 1.5 s the left page has gone down and the camera is tilted to 22.5 degrees.
		Engine.Run(1.5f);
		Assert.True(world.pageFlip.leftDown);
		Assert.Equal(22.5f, world.mainCamera.transform.eulerAngles.x, 3);
		Vector3 glideEnd = world.mainCamera.transform.position;
		Engine.Run(0.3f);
		// 0.3 s later the player stands on the reset point and has control again.
		Near(new Vector3(-2.5f, 1, -4), world.player.position);
		Assert.True(world.playerController.canMove);
		// The player camera takes over where the glide ended.
		Near(glideEnd, world.mainCamera.transform.position, 0.3f);
		// The body fades back in and is fully white with the diffuse shader 1.5 s later.
		Assert.True(body.color.a < 1);
		Engine.Run(1.5f);
		Assert.Equal(Color.white, body.color);
		Assert.Equal(GameManager.commonAssets.diffuseShader, body.shader);
		NothingLogged();
	}

	[Fact]
	public void TheResetPointIsTheSideCameFromTheNearestOrTheSpecialTriggersOwn() {
		Water bySide = Pool(new Vector3(-5, -0.4f, -4), new Vector3(2, 1, 4));
		// This pool spans x from -6 to -4. The player walks in from the larger-x side and comes
		// back on that side, at (-2.5, 1, -4).
		bySide.eastResetPoint = Point(bySide, new Vector3(-8, 1, -4));
		bySide.westResetPoint = Point(bySide, new Vector3(-2.5f, 1, -4));
		// From (-2.5, 1, -4), walking back 0.8 s at 5 units/s brings the player into this pool
		// near (-2.5, -8). The point at (-1, -6.5) is about 2.1 away and the one at (-5, -6) about
		// 3.2, so the nearer one wins.
		Water nearest = Pool(new Vector3(-2.5f, -0.4f, -9), new Vector3(6, 1, 2));
		nearest.northResetPoint = Point(nearest, new Vector3(-5, 1, -6));
		nearest.eastResetPoint = Point(nearest, new Vector3(-1, 1, -6.5f));
		nearest.northReset_static = nearest.eastReset_static = true;
		// Walking right for 1 s from x = -1 crosses the zone and ends in this pool. The reset then
		// lands at x = 2 from the zone, not at the pool's own point at x = 6.5.
		Water special = Pool(new Vector3(4, -0.4f, -6.5f), new Vector3(2, 1, 3));
		special.westResetPoint = Point(special, new Vector3(6.5f, 1, -6.5f));
		special.westReset_static = true;
		// A scaled zone: its box is 1.5 wide in the world, so the point it gives is at most x = 2.
		GameObject zone = Root("Reset Zone", new Vector3(1.25f, 1, -6.5f));
		zone.transform.localScale = new Vector3(2, 1, 1);
		zone.AddComponent<BoxCollider>().size = new Vector3(0.75f, 2, 2);
		zone.AddComponent<MeshRenderer>();
		special.specialResetTriggers = new[] { zone.AddComponent<WaterResetTrigger>() };
		foreach (GameObject go in new[] { bySide.gameObject, nearest.gameObject, special.gameObject, zone }) {
			go.SetActive(true);
		}
		WorldManager world = FirstLevel();
		Engine.Run(0.3f);

		Hold(0.8f, "Horizontal=-1");
		Engine.Run(3);
		Near(new Vector3(-2.5f, 1, -4), world.player.position);
		Hold(0.8f, "Vertical=-1");
		Engine.Run(3);
		Near(new Vector3(-1, 1, -6.5f), world.player.position);
		Hold(1, "Horizontal=1");
		Engine.Run(3);
		Near(new Vector3(2, 1, -6.5f), world.player.position);
		NothingLogged();
	}

	// A container with its fill clip, pour sound and particle; its pour trigger sits where it pours.
	static PourWaterTrigger Container(Vector3 at, bool infinite, Vector3 pour) {
		GameObject go = Root("Container", at);
		// The fill clip runs for 1 s.
		Clips(go, false, Clip("fill", 1));
		var container = go.AddComponent<WaterContainer>();
		container.infiniteWater = infinite;
		// A finite container may go without a particle (Awake allows it).
		container.waterParticle = infinite ? Child(go, "Pouring").AddComponent<ParticleEmitter>() : null;
		container.wellPour = Sound(go, "Pour Sound");
		GameObject trigger = Child(go, "Pour Trigger");
		trigger.transform.position = pour;
		trigger.AddComponent<BoxCollider>();
		var pouring = trigger.AddComponent<PourWaterTrigger>();
		// The pour trigger keeps a link back to its container.
		pouring.waterContainer = container;
		go.SetActive(true);
		return pouring;
	}

	static BeanLeaf Leaf(GameObject stalk) {
		GameObject leaf = Shape(stalk, "Leaf").gameObject;
		leaf.AddComponent<BoxCollider>();
		// The bloom clip fires activateCollider 1 s in.
		Clips(leaf, false, Clip("bloom", 1, (1, "activateCollider")));
		return leaf.AddComponent<BeanLeaf>();
	}

	// A stalk where the well pours: its grow clip pauses at two checkpoints, and a leaf blooms at
	// each later stage (none for a stalk growing instantly, which grows as it wakes).
	static Beanstalk Stalk(bool growInstantly = false) {
		GameObject go = Root("Beanstalk", new Vector3(6, 2, 5));
		go.AddComponent<BoxCollider>().size = new Vector3(2, 4, 2);
		go.AddComponent<Rigidbody>().isKinematic = true;
		// The 4 s grow clip fires animationCheckpoint at 1 s and 2 s, and animationEnd at 4 s.
		Clips(go, false, Clip("grow", 4, (1, "animationCheckpoint"), (2, "animationCheckpoint"), (4, "animationEnd")));
		var stalk = go.AddComponent<Beanstalk>();
		// The three models are the stages in order: sprout, half grown and full grown.
		stalk.beanstalks = new[] { Shape(go, "Sprout").gameObject, Shape(go, "Half Grown").gameObject, Shape(go, "Full Grown").gameObject };
		stalk.leaves_sproutAtHalfGrown = growInstantly ? new BeanLeaf[0] : new[] { Leaf(go) };
		stalk.leaves_sproutAtFullGrown = growInstantly ? new BeanLeaf[0] : new[] { Leaf(go) };
		stalk.cameraTransform = Root("Beanstalk View", new Vector3(3, 4, 0)).transform;
		stalk.growInstantly = growInstantly;
		go.SetActive(true);
		return stalk;
	}

	static bool[] Shown(Beanstalk stalk) {
		// Reads which stage models are showing, in stage order.
		return Array.ConvertAll(stalk.beanstalks, b => b.renderer.enabled);
	}

	// Only the full-grown model shows, with its collider and both leaves' colliders, each leaf
	// having got its collider once.
	static void FullGrown(Beanstalk stalk) {
		Assert.Equal(new[] { false, false, true }, Shown(stalk));
		Assert.Equal(new[] { false, false, true, true, true }, Array.ConvertAll(stalk.GetComponentsInChildren<BoxCollider>(), c => c.enabled));
		// Engine.log holds one "activated" entry for each leaf.
		Assert.Equal(new[] { "activated", "activated" }, Engine.log);
	}

	[Fact]
	public void TheUprightWellWatersTheBeanstalkWhichGrowsByStagesAndAgainAtSunrise() {
		// The well stands at (6, 1, 1) and pours at (6, 2, 5), where the stalk stands.
		WaterContainer well = Container(new Vector3(6, 1, 1), true, new Vector3(6, 2, 5)).waterContainer;
		Beanstalk stalk = Stalk();
		GameObject clock = InteractiveTests.Lever("Clock", x: -2).gameObject;
		clock.AddComponent<Clock>();
		clock.SetActive(true);
		WorldManager world = FirstLevel();
		Engine.Run(0.2f);
		// At the start only the sprout shows.
		Assert.Equal(new[] { true, false, false }, Shown(stalk));

		// Once the flipped page is up, the well starts pouring; 1.5 s later the cinematic starts
		// and the half-grown leaf blooms.
		world.pageFlip.leftFlipped = true;
		Engine.Run(2.5f);
		Assert.True(well.waterParticle.emit);
		Assert.True(well.wellPour.isPlaying);
		Assert.False(world.cinematicMode);
		Engine.Run(1.5f);
		Assert.True(world.cinematicMode);
		Assert.True(stalk.leaves_sproutAtHalfGrown[0].renderer.enabled);
		Engine.Run(1);
		Assert.Equal(stalk.cameraTransform.position, world.mainCamera.transform.position);
		// After 3 more seconds the stalk shows its half-grown model and the cinematic is over; the
		// full-grown leaf is still hidden.
		Engine.Run(3);
		Assert.Equal(new[] { false, true, false }, Shown(stalk));
		Assert.False(world.cinematicMode);
		Assert.False(stalk.leaves_sproutAtFullGrown[0].renderer.enabled);

		// Using the clock lever makes the full-grown leaf appear, and within 10 s the stalk is
		// fully grown.
		InteractiveTests.Use();
		Assert.True(stalk.leaves_sproutAtFullGrown[0].renderer.enabled);
		Engine.Run(10);
		FullGrown(stalk);
	}

	[Fact]
	public void WateredWhileTheSunriseGrowthPlaysTheStalkGrowsOnToFullAndBothLeavesBloom() {
		Container(new Vector3(6, 1, 1), true, new Vector3(6, 2, 5));
		Beanstalk stalk = Stalk();
		WorldManager world = FirstLevel();
		world.pageFlip.leftFlipped = true;
		Engine.Run(2.5f);
		// SunUp arrives just as the well starts pouring, and 12 s later the stalk is fully grown
		// with both leaves bloomed.
		Messenger.Broadcast("SunUp");
		Engine.Run(1.5f);
		Assert.True(world.cinematicMode);
		Engine.Run(12);
		FullGrown(stalk);
	}

	[Fact]
	public void AStalkGrowingInstantlyGrowsOnPastTheHalfStageWithItsSound() {
		FirstLevel();
		// The stalk is made after the level is running and grows as it wakes. Within 5 s it shows
		// its full-grown model, with its animation still playing and the growing sound on the
		// cinematic source.
		Beanstalk stalk = Stalk(growInstantly: true);
		Engine.Run(5);
		Assert.Equal(new[] { false, false, true }, Shown(stalk));
		Assert.True(stalk.animation.isPlaying);
		Assert.Equal(GameManager.audioAssets.beastalkGrowing, GameManager.commonAssets.cinematicSource.clip);
		NothingLogged();
	}

	[Fact]
	public void AFiniteContainerIsFullPast95PercentAndEmptyBelow5() {
		// The well on the left page pours across the spine onto the bucket on the right page.
		Container(new Vector3(1, 1, 5), true, new Vector3(-1, 1, 5));
		PourWaterTrigger pouring = Container(new Vector3(-1, 1, 5), false, new Vector3(-1, 1, 8));
		WaterContainer bucket = pouring.waterContainer;
		WorldManager world = FirstLevel();
		AnimationState fill = bucket.animation["fill"];
		world.pageFlip.leftFlipped = true;
		// At 90% fill the bucket does not have water yet; 0.2 s later it does, having passed 95%.
		Until(() => fill.normalizedTime >= 0.9f);
		Assert.False(bucket.hasWater);
		Engine.Run(0.2f);
		Assert.True(bucket.hasWater);
		// After the left page is unflipped, flipping the right page makes the bucket pour out onto
		// its trigger.
		world.pageFlip.leftFlipped = false;
		Engine.Run(3);
		world.pageFlip.rightFlipped = true;
		// At 10% the bucket still counts as having water. 0.2 s later it is below 5%: empty and
		// marked watered.
		Until(() => fill.enabled && fill.normalizedTime <= 0.1f);
		Assert.True(bucket.hasWater);
		Engine.Run(0.2f);
		Assert.False(bucket.hasWater);
		Assert.True(bucket.watered);
		// One more step sets the bucket's pour trigger to activated.
		Engine.Step();
		Assert.True(pouring.activated);
		NothingLogged();
	}
}
