/*
 * Drives the scripted cutscenes end to end. Each test hand-builds a level page with Scenes helpers
 * and attaches a scene component with its cameras and props. It also adds animation clips whose
 * timed events name the scene's methods. Simulated time then runs, and the test checks cinematic
 * mode and which camera the main camera is parented to. It also checks what was destroyed and what
 * is playing. Level<T> leaves the page inactive, so fields can be wired before Open wakes it.
 * Checks such as steal == null use Unity's rule that a destroyed object compares equal to null.
 */
using UnityEngine;
using Xunit;

public class CinematicTests : GameTest {
	/// <summary>
	/// Set by Level&lt;T&gt; and read by Open, so Level&lt;T&gt; must run first in every test.
	/// </summary>
	GameObject page;

	// A first level's page with a world of type T and the player, as Scenes.BuildLevel builds it;
	// Open() wakes it.
	T Level<T>() where T : WorldManager {
		SharedAssets();
		T world = Scenes.Page<T>(0);
		page = world.page;
		// The player stands at (0, 1, -2) on the page.
		Scenes.Player(page, world, new Vector3(0, 1, -2));
		return world;
	}

	void Open() {
		page.SetActive(true);
		// One frame is stepped so the page's components wake before the test acts on them.
		Engine.Step();
	}

	static Camera Cam(GameObject parent, Vector3 position) {
		// Tests identify the active shot by comparing world.mainCamera.transform.parent with these
		// cameras' transforms.
		return Scenes.Child(parent, "Camera", position).AddComponent<Camera>();
	}

	[Fact]
	public void StealKeySceneHandsTheKeyToTheBirdAndEnds() {
		WorldManager world = Level<WorldManager>();
		GameObject steal = Scenes.Child(page, "Steal Key Scene");
		// The clip is one second long, with attachKeyToBird at 0.4 and endOfCinematic at 1.
		// Run(0.5) therefore passes the first event, and a further 0.6 passes the second.
		Scenes.Clips(steal, false, Scenes.Clip("steal", 1, (0.4f, "attachKeyToBird"), (1, "endOfCinematic")));
		var stealScene = steal.AddComponent<StealKeyScene>();
		Camera stealCam = Cam(steal, new Vector3(0, 5, -8));
		stealScene.playerPosition = Scenes.Shape(steal, "Player Spot", new Vector3(1, 1, 1)).transform;
		stealScene.bird = Scenes.Shape(steal, "Bird").transform;
		stealScene.key = Scenes.Child(page, "Key Model").transform;
		Renderer hover = Scenes.Shape(page, "Bird Hover With Key");
		stealScene.scene03_BirdHoverWithKey = hover.gameObject;
		Open();
		// Before the scene starts, the hover model and the bird are both hidden.
		Assert.False(hover.enabled || stealScene.bird.renderer.enabled);

		stealScene.startCinematic();
		Assert.True(world.cinematicMode && stealScene.bird.renderer.enabled);
		// Starting the scene puts the player on the Player Spot and hangs the main camera under
		// the scene's camera.
		Assert.Equal(stealScene.playerPosition.position, world.player.position);
		Assert.Same(stealCam.transform, world.mainCamera.transform.parent);
		Engine.Run(0.5f);
		Assert.Same(stealScene.bird, stealScene.key.parent);
		Engine.Run(0.6f);
		Assert.False(world.cinematicMode);
		Assert.True(hover.enabled);
		// When the scene ends, its whole object has been destroyed.
		Assert.True(steal == null);
		NothingLogged();
	}

	[Fact]
	public void CloudsKeySceneTakesTheKeyOpensTheDoorAndEnds() {
		WorldManager world = Level<WorldManager>();
		GameObject clouds = Scenes.Child(page, "Clouds Key Scene");
		// The events are startOfCinematic at 0, destroyKey at 0.2, and switchCameras plus
		// audioHandler at 0.5. endOfCinematic comes at 2. Nothing calls start here: stepping into
		// the trigger sets it off.
		Scenes.Clips(clouds, false, Scenes.Clip("clouds", 2, (0, "startOfCinematic"), (0.2f, "destroyKey"), (0.5f, "switchCameras"), (0.5f, "audioHandler"), (2, "endOfCinematic")));
		var cloudScene = clouds.AddComponent<CloudsKeyScene>();
		cloudScene.cam1 = Cam(clouds, new Vector3(0, 4, -6));
		cloudScene.cam2 = Cam(clouds, new Vector3(6, 4, 0));
		// The 2-unit box centred at (0, 1, 3) is where the player is moved to set the scene off.
		GameObject trigger = Scenes.Child(page, "Key Trigger", new Vector3(0, 1, 3));
		trigger.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
		cloudScene.keyTrigger = trigger.AddComponent<TriggerVolume>();
		cloudScene.key = Scenes.Shape(clouds, "Cloud Key").gameObject;
		cloudScene.keyParticle = Scenes.Prefab("Key Particle");
		GameObject door = Scenes.Child(clouds, "Door Scene");
		Scenes.Clips(Scenes.Child(door, "Door"), false, Scenes.Clip("doorOpen", 1));
		cloudScene.doorScene = door;
		cloudScene.doorAudio = Scenes.Sound(door, "Door Sound");
		cloudScene.doorAudio.clip = new AudioClip("doorOpening", 2);
		cloudScene.doorParticle = Scenes.Child(door, "Door Particle").AddComponent<ParticleEmitter>();
		cloudScene.doorLight = Scenes.Child(door, "Door Light").AddComponent<Light>();
		// The door light starts dark. After about 1.7 seconds of the scene it is expected at
		// intensity 8.
		cloudScene.doorLight.intensity = 0;
		Open();
		Assert.False(cloudScene.animation.isPlaying);

		world.player.position = trigger.transform.position;
		Engine.Run(0.1f);
		Assert.True(world.cinematicMode);
		Assert.Same(cloudScene.cam1.transform, world.mainCamera.transform.parent);
		Engine.Run(0.6f);
		// At about 0.7 seconds the key and the trigger are both destroyed, and the camera has
		// switched to cam2.
		Assert.True(cloudScene.key == null && trigger == null);
		Assert.Same(cloudScene.cam2.transform, world.mainCamera.transform.parent);
		Assert.True(door.GetComponentInChildren<Animation>().isPlaying && cloudScene.doorParticle.emit && cloudScene.doorAudio.isPlaying);
		Engine.Run(1);
		Assert.Equal(8, cloudScene.doorLight.intensity, 3);
		Engine.Run(0.5f);
		// A further 0.5 seconds passes the event at 2, which ends the scene.
		Assert.False(world.cinematicMode);
		Assert.True(clouds == null);
		NothingLogged();
	}

	[Fact]
	public void CrowSceneClearsTheCrowsAndGrowsTheFarmBeanstalk() {
		World_01 world = Level<World_01>();
		GameObject stalk = Scenes.Child(page, "Beanstalk", new Vector3(-3, 0, 3));
		stalk.AddComponent<BoxCollider>();
		Scenes.Clips(stalk, false, Scenes.Clip("grow", 3));
		world.beanstalk = stalk.AddComponent<FarmBeanstalk>();
		world.beanstalk.beanstalks = new[] { Scenes.Shape(stalk, "Sprout").gameObject, Scenes.Shape(stalk, "Half").gameObject, Scenes.Shape(stalk, "Full").gameObject };
		// No leaves are given, so the beanstalk's growth has none to sprout.
		world.beanstalk.leaves_sproutAtHalfGrown = world.beanstalk.leaves_sproutAtFullGrown = new BeanLeaf[0];
		GameObject flock = Scenes.Child(page, "Crows", new Vector3(3, 1, 3));
		flock.AddComponent<DasBirds>();
		var crows = new Animation[2];
		for (int i = 0; i < 2; i++) {
			GameObject crow = Scenes.Child(flock, "Crow " + i);
			crows[i] = Scenes.Clips(crow, false, Scenes.Clip("crowIdle", 1), Scenes.Clip("crowFly", 2));
			crow.AddComponent<IdleCrow>();
		}
		Open();
		// Once awake, each crow is expected to have its crowFly state enabled.
		Assert.True(crows[0]["crowFly"].enabled && crows[1]["crowFly"].enabled);

		GameObject go = Scenes.Root("Crow Scene");
		// This clip is created with true. Its startCinematic event at 0 has to fire as the object
		// wakes, since the check after a single Step expects cinematic mode with no start call.
		Scenes.Clips(go, true, Scenes.Clip("crowScene", 2, (0, "startCinematic"), (0.5f, "destroyBirds"), (1, "destroyBirds"), (2, "endCinematic")));
		var scene = go.AddComponent<DestroyCrowScene>();
		scene.world = world;
		scene.crazyBirds = flock;
		scene.birds = new[] { Scenes.Shape(go, "Bird 1").gameObject, Scenes.Shape(go, "Bird 2").gameObject };
		scene.deathParticle = Scenes.Prefab("Death Particle");
		scene.birdCam = Cam(go, new Vector3(0, 3, -5));
		// Heard returns a counter of how often the message has been broadcast since this point.
		var flyAway = Heard("crowsFlyAway");
		go.SetActive(true);
		Engine.Step();
		Assert.True(world.cinematicMode && flock == null);
		Assert.Equal(1, flyAway());
		Assert.Same(scene.birdCam.transform, world.mainCamera.transform.parent);
		// 1.1 seconds passes both destroyBirds events, at 0.5 and 1, so both birds are gone. The
		// beanstalk has not started.
		Engine.Run(1.1f);
		Assert.True(scene.birds[0] == null && scene.birds[1] == null);
		Assert.False(world.beanstalk.animation.isPlaying);
		// The total passes 2 seconds, so endCinematic has run. The beanstalk must then be growing,
		// its full stage shown and its sprout hidden, and the cinematic source set to the growing
		// clip.
		Engine.Run(1);
		Assert.False(world.cinematicMode);
		Assert.True(go == null);
		Assert.True(world.beanstalk.animation["grow"].enabled);
		Assert.True(world.beanstalk.beanstalks[2].renderer.enabled && !world.beanstalk.beanstalks[0].renderer.enabled);
		Assert.Equal(GameManager.audioAssets.beastalkGrowing, GameManager.commonAssets.cinematicSource.clip);
		NothingLogged();
	}

	[Fact]
	public void CinematicAndWideShotGiveTheCameraBack() {
		WorldManager world = Level<WorldManager>();
		Open();
		GameObject go = Scenes.Root("Cinematic");
		Scenes.Clips(go, false, Scenes.Clip("cinematic", 1));
		var cinematic = go.AddComponent<Cinematic>();
		cinematic.startCamera = Cam(go, new Vector3(0, 8, -8));
		Renderer prop = Scenes.Shape(go, "Prop");
		go.SetActive(true);
		Engine.Step();
		// After waking, the Cinematic hides its props and its start camera until BeginCinematic.
		Assert.False(prop.enabled || cinematic.startCamera.enabled);
		cinematic.BeginCinematic();
		Engine.Step();
		Assert.True(world.cinematicMode && prop.enabled && cinematic.animation.isPlaying);
		Assert.Same(cinematic.startCamera.transform, world.mainCamera.transform.parent);
		// The clip lasts one second, so after Run(1) the scene has ended, its object is destroyed
		// and the player camera is back.
		Engine.Run(1);
		Assert.False(world.cinematicMode);
		Assert.True(go == null && world.playerCamera.isActive);

		Transform cam = world.mainCamera.transform;
		// This is the distance from camera to player just before the wide shot starts, the
		// baseline for the pull-back check.
		float near = Vector3.Distance(cam.position, world.player.position);
		var wide = cam.gameObject.AddComponent<WideShot>();
		// It swings round over the world and pulls back 3 units a second.
		Engine.Run(5);
		Assert.False(world.playerCamera.isActive);
		// Five seconds of pulling back must leave the camera more than 5 units further away than
		// the baseline.
		Assert.True(Vector3.Distance(cam.position, world.player.position) > near + 5);
		// Pressing V ends the wide shot. Within 4 seconds the component is gone, the player camera
		// is active again, and no "anchor(Clone)" object is left behind.
		Press("V");
		Engine.Run(4);
		Assert.True(wide == null && world.playerCamera.isActive);
		Assert.Null(GameObject.Find("anchor(Clone)"));
		NothingLogged();
	}

	[Fact]
	public void CloudKeyFindsTheFinalKeyOnceAndTheKeyCloudDescends() {
		World_10 world = Level<World_10>();
		GameObject cloud = Scenes.Child(page, "Key Cloud", new Vector3(3, 1, 3));
		Animation cloudAnim = Scenes.Clips(cloud, true, Scenes.Clip("cloudFloat", 2), Scenes.Clip("cloudDescend", 2));
		GameObject key = Scenes.Child(cloud, "Cloud Key");
		key.tag = "Key";
		key.AddComponent<BoxCollider>();
		key.AddComponent<CloudKey>();
		var cinematic = world.gameObject.AddComponent<FinalGetKeyCinematic>();
		for (int i = 0; i < 4; i++) {
			// The test fills four slots of camTransforms without creating the array, so it relies
			// on the component's own array having at least four entries.
			cinematic.camTransforms[i] = Scenes.Child(page, "Key Camera " + i, new Vector3(i, 4, -8)).transform;
		}
		cinematic.moveTimes = new[] { 0.2f, 0.2f, 0.2f };
		cinematic.keyCloudAnimationSource = cloudAnim;
		cinematic.keyCloudDescendAnim = cloudAnim.GetClip("cloudDescend");
		Open();
		var found = Heard(ListenerNames.KEY_FOUND);
		Engine.Run(0.5f);
		// Half a second with the player away leaves the key unfound and no cutscene running.
		Assert.False(world.keyFound || world.cinematicMode);

		world.player.position = key.transform.position;
		Engine.Run(0.2f);
		Assert.True(world.keyFound && world.cinematicMode);
		Engine.Run(1.5f);
		// KEY_FOUND is broadcast exactly once, the cutscene component removes itself, and the
		// descend clip plays at speed 0.3.
		Assert.Equal(1, found());
		Assert.False(world.cinematicMode);
		Assert.Null(world.GetComponent<FinalGetKeyCinematic>());
		Assert.True(cloudAnim["cloudDescend"].enabled);
		Assert.Equal(0.3f, cloudAnim["cloudDescend"].speed);
		NothingLogged();
	}

	[Theory]
	[InlineData("Select")]
	[InlineData("Back")]
	public void FinalDoorShowsTheDecisionOnceTheNpcOpensAndPlaysTheChosenCinematic(string choice) {
		WorldManager world = Level<World_10>();
		GameObject go = Scenes.Child(page, "Final Door", new Vector3(4, 0, 3));
		var door = go.AddComponent<FinalDoor>();
		door.doorPivot = Scenes.Child(go, "Door Pivot").transform;
		Scenes.Clips(door.doorPivot.gameObject, false, Scenes.Clip("doorOpen", 1));
		door.doorLight = Scenes.Child(go, "Door Light", new Vector3(0, 2, 0)).AddComponent<Light>();
		door.playerStartPosition = Scenes.Child(go, "Player Start", new Vector3(0, 1, -1)).transform;
		door.playerEndPosition = Scenes.Child(go, "Player End", new Vector3(0, 1, 0.5f)).transform;
		GameObject trigger = Scenes.Child(go, "Door Trigger", new Vector3(0, 1, -1.5f));
		trigger.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
		trigger.AddComponent<TriggerVolume>();
		door.npc = Scenes.Narrator(page, new Vector3(-5, 1, -3));
		GameObject npc = Scenes.Root("Final Npc", new Vector3(5, 1, 5));
		Scenes.Clips(npc, false, Scenes.Clip("npcOpen", 1));
		door.finalNPC = npc.AddComponent<FinalNpc>();
		door.finalNPC.finalDoor = door;
		npc.AddComponent<TransitionAnimation>();
		door.npcTransform = npc.transform;
		GameObject pan = Scenes.Child(page, "Decision Camera", new Vector3(4, 3, -4));
		pan.AddComponent<Camera>();
		Scenes.Clips(pan, false, Scenes.Clip("pan", 1, (1, "openFinalNpc")));
		pan.AddComponent<DecisionCamera>().finalNPC = door.finalNPC;
		door.decisionCamera = pan.transform;
		// All three choice renderers start fully transparent (Color.clear), so the fade-in can be
		// measured through alpha.
		door.decisionRenderers = new Renderer[3];
		for (int i = 0; i < 3; i++) {
			door.decisionRenderers[i] = Scenes.Shape(go, "Choice " + i);
			door.decisionRenderers[i].material.color = Color.clear;
		}
		Cinematic[] endings = new Cinematic[2];
		for (int i = 0; i < 2; i++) {
			GameObject ending = Scenes.Child(page, i == 0 ? "Stay" : "Leave");
			Scenes.Clips(ending, false, Scenes.Clip("ending", 1));
			endings[i] = ending.AddComponent<Cinematic>();
			endings[i].startCamera = Cam(ending, new Vector3(0, 5, 10));
		}
		door.stayCinematic = endings[0];
		door.leaveCinematic = endings[1];
		npc.SetActive(true);
		Open();

		world.player.position = trigger.transform.position;
		Engine.Run(0.1f);
		// Entering the trigger starts the scene and destroys the narrator NPC. Its text box
		// renderers are still read afterwards and must be off.
		Assert.True(world.cinematicMode && door.npc == null);
		Assert.False(door.npc.textBoxRenderers[0].enabled);
		Press(choice);
		// Two seconds run the one-second pan clip past its openFinalNpc event at 1.
		Engine.Run(2);
		// The pan has opened the NPC again; the early choice was ignored.
		Assert.True(npc.animation.isPlaying && npc.animation["npcOpen"].speed > 0);
		Assert.True(door.decisionRenderers[0].enabled);
		// The first choice is already shown while the third is still at alpha 0. Two more seconds
		// bring all three to alpha 1.
		Assert.Equal(0, door.decisionRenderers[2].material.color.a);
		Engine.Run(2);
		Assert.All(door.decisionRenderers, r => Assert.Equal(1, r.material.color.a));

		Press(choice);
		// The second press of the same button is taken as the choice and hides every choice
		// renderer at once.
		Assert.All(door.decisionRenderers, r => Assert.False(r.enabled));
		Engine.Run(3);
		Assert.False(door.doorPivot.animation.isPlaying);
		Assert.Equal(0, door.doorPivot.animation["doorOpen"].time);
		// The door animation has finished and rewound to time 0. The light turns red for Select
		// and cyan for Back.
		Assert.Equal(choice == "Select" ? Color.red : Color.cyan, door.doorLight.color);
		Assert.True(world.player == null);
		// Select maps to endings[0], the stay cinematic, and Back maps to endings[1]. Only the
		// picked one is destroyed after playing.
		int pick = choice == "Select" ? 0 : 1;
		Assert.True(endings[pick] == null && endings[1 - pick] != null);
		// Only the stay choice keeps the NPC riding on the page.
		page.transform.position += Vector3.forward;
		Engine.Step();
		// The NPC starts at z = 5. Moving the page one unit forward carries it to 6 only after the
		// Select choice, checked to four decimals.
		Assert.Equal(choice == "Select" ? 6 : 5, npc.transform.position.z, 4);
		// Here the run must log exactly this one line.
		Assert.Equal(new[] { "THIS IS GETTING CALLED" }, Engine.log);
	}
}
