/*
 * Checks the small visual effect scripts one at a time: a flickering light, a fading splash, level
 * particles that outlive their page, particles that burst at high energy, a mushroom and clouds
 * revealed around page transitions, the victory key and the camera helper's math. Each test builds
 * only the objects its script needs, activates them and steps the engine, whose frame is 0.02 s.
 */
using UnityEngine;
using Xunit;

public class EffectsTests : GameTest {
	static GameObject Spawn(GameObject prefab) {
		return (GameObject)Object.Instantiate(prefab);
	}

	[Fact]
	public void LightFlickerDriftsTheRangeWithinItsBounds() {
		GameObject go = Scenes.Root("Torch");
		Light light = go.AddComponent<Light>();
		light.range = 10;
		go.AddComponent<LightFlicker>();
		go.SetActive(true);
		// Both bounds start at the initial range of 10. After 1000 frames the range must have
		// stayed within 5 to 15 and spread by more than 1.
		float low = 10, high = 10;
		for (int i = 0; i < 1000; i++) {
			Engine.Step();
			low = Mathf.Min(low, light.range);
			high = Mathf.Max(high, light.range);
		}
		Assert.True(low >= 5 && high <= 15 && high - low > 1);
	}

	[Fact]
	public void SplashFadesAndRemovesItselfAfterItsClip() {
		Scenes.CommonAssets().SetActive(true);
		GameObject splash = Spawn(GameManager.commonAssets.splashParticle);
		Renderer r = splash.renderer;
		Engine.Run(0.2f);
		Assert.Equal(1, r.material.color.a);
		Engine.Run(0.2f);
		Assert.InRange(r.material.color.a, 0, 0.9f);
		Engine.Run(0.2f);
		// Unity's overloaded == reports a destroyed object as null, which Assert.Null on the plain
		// reference would not see.
		Assert.True(splash == null);
	}

	[Fact]
	public void LevelParticlesOutliveTheLevelThenGo() {
		WorldManager world = FirstLevel();
		GameObject go = Scenes.Child(world.page, "Fireflies");
		ParticleEmitter emitter = go.AddComponent<ParticleEmitter>();
		go.AddComponent<LevelParticle>();
		Engine.Run(0.5f);
		// After half a second the particles have left the page, so destroying the page below does
		// not take them along.
		Assert.Null(go.transform.parent);
		Messenger.Broadcast(ListenerNames.TRANSITION_OUT);
		Object.Destroy(world.page);
		Engine.Run(2);
		// Two seconds after the page is gone the emitter has stopped emitting, but live particles
		// remain; the object itself goes only within the next 1.1 s.
		Assert.True(world.page == null && go != null && !emitter.emit && emitter.particleCount > 0);
		Engine.Run(1.1f);
		Assert.True(go == null);
		NothingLogged();
	}

	[Fact]
	public void HighEnergyParticlesBurstIntoTheExplosion() {
		GameObject go = Scenes.Root("Sparks");
		ParticleEmitter emitter = go.AddComponent<ParticleEmitter>();
		emitter.emit = false;
		go.AddComponent<FindCollideParticles>().explosionObject = Scenes.Prefab("Burst").transform;
		go.SetActive(true);
		// Energy 6 sets off the burst at that particle's position and removes it. Energy 2 is kept
		// and ages by one 0.02 s frame.
		emitter.particles = new[] { new Particle { energy = 6, position = new Vector3(1, 2, 3) }, new Particle { energy = 2 } };
		Engine.Step();
		Assert.Equal(2 - 0.02f, Assert.Single(emitter.particles).energy, 4);
		Assert.Equal(new Vector3(1, 2, 3), GameObject.Find("Burst(Clone)").transform.position);
	}

	[Fact]
	public void ClippingMushroomShowsASecondAfterTransitionIn() {
		GameObject go = Scenes.Root("Clipping Mushroom");
		Renderer cap = Scenes.Shape(go, "Cap");
		cap.enabled = false;
		go.AddComponent<ClippingMushroom>();
		go.SetActive(true);
		Messenger.Broadcast(ListenerNames.TRANSITION_IN);
		// Still hidden at 0.9 s and shown by 1.1 s, so the cap appears about a second after
		// TRANSITION_IN, and the script then removes itself.
		Engine.Run(0.9f);
		Assert.False(cap.enabled);
		Engine.Run(0.2f);
		Assert.True(cap.enabled);
		Assert.Null(go.GetComponent<ClippingMushroom>());
	}

	[Fact]
	public void CloudsFadeInAfterTheTransitionThenTurnOpaque() {
		GameObject go = Scenes.Root("Clouds");
		Renderer cloud = go.AddComponent<MeshRenderer>(), pull = Scenes.Shape(go, "Pull Cloud");
		go.AddComponent<CloudRendererChange>();
		go.SetActive(true);
		Engine.Step();
		// Before the transition the cloud is fully transparent on the transparent shader.
		Assert.Equal((0f, "Transparent/Diffuse"), (cloud.material.color.a, cloud.material.shader.name));
		Messenger.Broadcast(ListenerNames.TRANSITION_COMPLETE);
		Engine.Run(0.5f);
		Assert.InRange(pull.material.color.a, 0.3f, 0.7f);
		Engine.Run(0.7f);
		// By 1.2 s the main cloud has moved to the opaque Diffuse shader, while the pull cloud
		// stays on the transparent one at full alpha.
		Assert.Equal((1f, "Diffuse"), (cloud.material.color.a, cloud.material.shader.name));
		Assert.Equal((1f, "Transparent/Diffuse"), (pull.material.color.a, pull.material.shader.name));
	}

	[Fact]
	public void VictoryKeyRidesThePlayerAndBlinksOutUnlessOverridden() {
		WorldManager world = FirstLevel();
		GameObject key = Spawn(GameManager.commonAssets.victoryKey), kept = Spawn(GameManager.commonAssets.victoryKey);
		// Only the first key blinks out; the overridden one must still exist at the end.
		kept.GetComponent<VictoryKey>().OverrideBlink();
		Engine.Step();
		Assert.Same(world.player, key.transform.parent);
		Engine.Run(7.8f);
		Assert.True(key != null);
		// The key survives 7.8 s and is gone by 8.1 s after its first frame.
		Engine.Run(0.3f);
		Assert.True(key == null && kept != null);
		// The burst rises from the key model, 1.5 above the player, not from the player's feet.
		Assert.True(GameObject.Find("Collection Particle(Clone)").transform.position == world.player.position + new Vector3(0, 1.5f, 0));
		NothingLogged();
	}

	[Fact]
	public void CameraHelperClampsAnglesAndSpansTheNearPlane() {
		// -400 and 400 come back as -40 and 40, one full turn away, yet 200 is clamped to 90
		// rather than wrapped to -160.
		Assert.Equal(-40, CameraHelper.clampAngle(-400, -90, 90));
		Assert.Equal(40, CameraHelper.clampAngle(400, -90, 90));
		Assert.Equal(90, CameraHelper.clampAngle(200, -90, 90));
		// With no camera tagged MainCamera yet, the corners come back as zero.
		Assert.Equal(Vector3.zero, CameraHelper.clipPlaneAtNear(Vector3.one).upperLeft);
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>().aspect = 2;
		CameraHelper.ClipPlanePoints near = CameraHelper.clipPlaneAtNear(new Vector3(1, 2, 3));
		// height 1 - 0.1 tan 30, width 2 height + 1, corners 0.1 behind the point
		Assert.True(Vector3.Distance(new Vector3(-1.88453f, 2.942265f, 2.9f), near.upperLeft) < 1e-4f);
		// The lower right corner mirrors the upper left around the point: x is 1 ± 2.88453 and y
		// is 2 ∓ 0.942265.
		Assert.True(Vector3.Distance(new Vector3(3.88453f, 1.057735f, 2.9f), near.lowerRight) < 1e-4f);
	}
}
