// The example's scenes, built in code because the game's scenes are not written: the menu scene
// (index 0) and one level scene for every index 1..10, with blank placeholders for art and sound.
// Every object is filled while inactive and then switched on, as a loaded scene has its fields
// before Awake. Prefabs live under an inactive "Assets" root, so they never wake and their clones do.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Scenes {
	public const int MenuScene = 0;
	public const int LastLevel = 10;

	/// <summary>
	/// Registers the menu scene and the level scene (for every index 1..10); `loaded` hears the
	/// index of each scene as it is built.
	/// </summary>
	public static void Register(Action<int> loaded = null) {
		Application.RegisterScene(MenuScene, "Menu", () => { loaded?.Invoke(MenuScene); BuildMenu(); });
		for (int i = 1; i <= LastLevel; i++) {
			int index = i;
			Application.RegisterScene(index, "Level" + index, () => { loaded?.Invoke(index); BuildLevel(index); });
		}
	}

	// ---- pieces ---------------------------------------------------------------------------

	/// <summary>A root object, switched off until the builder activates it.</summary>
	public static GameObject Root(string name, Vector3 position = default) {
		var go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = position;
		return go;
	}

	/// <summary>A child at a local position (under an inactive root, so nothing wakes yet).</summary>
	public static GameObject Child(GameObject parent, string name, Vector3 localPosition = default) {
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = localPosition;
		return go;
	}

	/// <summary>A child with a renderer (something visible).</summary>
	public static Renderer Shape(GameObject parent, string name, Vector3 localPosition = default) {
		return Child(parent, name, localPosition).AddComponent<MeshRenderer>();
	}

	public static AudioSource Sound(GameObject parent, string name) {
		return Child(parent, name).AddComponent<AudioSource>();
	}

	/// <summary>A clip with a length and its animation events, given as (time, function) pairs.</summary>
	public static AnimationClip Clip(string name, float length, params (float time, string function)[] events) {
		var clip = new AnimationClip(name, length);
		foreach (var e in events) {
			clip.AddEvent(new AnimationEvent { functionName = e.function, time = e.time });
		}
		return clip;
	}

	/// <summary>An Animation holding the clips, the first one as its default clip.</summary>
	public static Animation Clips(GameObject go, bool playAutomatically, params AnimationClip[] clips) {
		var anim = go.AddComponent<Animation>();
		anim.playAutomatically = playAutomatically;
		foreach (AnimationClip clip in clips) {
			anim.AddClip(clip, clip.name);
		}
		anim.clip = clips[0];
		return anim;
	}

	public static Texture Picture(string name) {
		return new Texture2D(1, 1) { name = name };
	}

	public static Material Paint(string name) {
		return new Material(Shader.Find("Diffuse")) { name = name };
	}

	static GameObject assets;
	static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

	/// <summary>
	/// The prefab of that name, made by `fill` the first time: it sits under the inactive "Assets"
	/// root (kept on load), so it never wakes, and Instantiate gives active clones.
	/// </summary>
	public static GameObject Prefab(string name, Action<GameObject> fill = null) {
		if (!assets) {
			assets = Root("Assets");
			Object.DontDestroyOnLoad(assets);
			prefabs.Clear();
		}
		GameObject prefab;
		if (prefabs.TryGetValue(name, out prefab) && prefab) {
			return prefab;
		}
		prefab = Child(assets, name);
		fill?.Invoke(prefab);
		prefabs[name] = prefab;
		return prefab;
	}

	/// <summary>A button of type T with a renderer; no brackets, so its own renderer highlights it.</summary>
	public static T Button<T>(GameObject parent, string name, Vector3 localPosition = default) where T : MenuButton {
		GameObject go = Child(parent, name, localPosition);
		go.AddComponent<MeshRenderer>();
		T button = go.AddComponent<T>();
		button.brackets = new Renderer[0];
		return button;
	}

	/// <summary>A menu page: a Menu of type T tagged Menu, with open and close clips and its buttons.</summary>
	public static T MenuPage<T>(GameObject go, params MenuButton[] buttons) where T : Menu {
		go.tag = "Menu";
		Clips(go, false, Clip("open", 1.5f), Clip("close", 1.5f));
		T menu = go.AddComponent<T>();
		menu.menuButtons = buttons;
		return menu;
	}

	// ---- the menu scene (0) ---------------------------------------------------------------

	public static void BuildMenu() {
		GameObject common = CommonAssets();
		GameObject audio = AudioAssets();
		GameObject menus = MenuList();
		GameObject book;
		GameObject title = TitleScreen(out book);
		// The shared assets and the main camera wake first: the menus take Camera.main in Awake.
		foreach (GameObject root in new[] { common, audio, menus, book, title }) {
			root.SetActive(true);
		}
	}

	public static GameObject CommonAssets() {
		GameObject root = Root("Common Assets");
		var assets = root.AddComponent<CommonAssets>();

		GameObject cam = Child(root, "Main Camera", new Vector3(0, 3, -12));
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<PlayerCamera>();
		cam.AddComponent<PlayerGUI>();
		Child(cam, "Audio Listener").AddComponent<AudioListener>();
		assets.pauseMenu = PauseMenu(cam);
		assets.optionsMenu = OptionsMenu(cam);
		assets.hintContainer = Child(cam, "Hint Container", new Vector3(0.3f, -0.2f, 1));
		assets.hint = Shape(assets.hintContainer, "Hint").gameObject;
		// Hidden until HintSystem shows a hint.
		assets.hint.renderer.enabled = false;

		GameObject transition = Child(root, "Transition Camera", new Vector3(0, 6, -12));
		transition.transform.eulerAngles = new Vector3(20, 0, 0);
		assets.transitionCamera = transition.AddComponent<Camera>();
		GameObject menuCam = Child(root, "Menu Camera", new Vector3(0, 1.5f, -4));
		menuCam.transform.eulerAngles = new Vector3(10, 0, 0);
		assets.menuCamera = menuCam.AddComponent<Camera>();

		GameObject gui = Child(root, "GUI Camera", new Vector3(0, 50, 0));
		gui.AddComponent<Camera>();
		Clips(gui, false, Clip("hudBounce", 0.5f));
		Shape(gui, "Orb Counter", new Vector3(-0.4f, 0.3f, 1));
		Shape(gui, "Key Icon", new Vector3(0.4f, 0.3f, 1));
		assets.guiCamera = gui.transform;

		assets.compass = Compass(root);
		GameObject sky = Child(root, "Skylight", new Vector3(0, 10, 0));
		sky.AddComponent<Light>();
		assets.skylight = sky.AddComponent<Skylight>();

		GameObject music = Child(root, "Music");
		assets.musicFader = music.AddComponent<MusicFade>();
		assets.musicFader.trackOne = Sound(music, "Track One").gameObject;
		assets.musicFader.trackTwo = Sound(music, "Track Two").gameObject;
		GameObject ambience = Child(root, "Ambience");
		assets.ambienceFader = ambience.AddComponent<AmbienceFade>();
		assets.ambienceFader.ambienceOne = Sound(ambience, "Ambience One").gameObject;
		assets.ambienceFader.ambienceTwo = Sound(ambience, "Ambience Two").gameObject;
		assets.counterSource = Sound(root, "Counter Sound");
		assets.ranksSource = Sound(root, "Ranks Sound");
		assets.cinematicSource = Sound(root, "Cinematic Sound");
		assets.cinematicSourceB = Sound(root, "Cinematic Sound B");

		GameObject walls = Child(root, "Blocking Volumes");
		Clips(walls, false, Clip("blockLeft", 0.5f), Clip("blockRight", 0.5f));
		Child(walls, "Left Wall", new Vector3(-10, 1, 0)).AddComponent<BoxCollider>().size = new Vector3(1, 4, 20);
		Child(walls, "Right Wall", new Vector3(10, 1, 0)).AddComponent<BoxCollider>().size = new Vector3(1, 4, 20);
		assets.blockingVolumes = walls;
		assets.playerStart = Child(root, "Player Start", new Vector3(0, 1, -4)).transform;

		assets.transparentShader = Shader.Find("Transparent/Diffuse");
		assets.mushroomMaterial_Gold = Paint("Mushroom Gold");
		assets.mushroomMaterial_Purple = Paint("Mushroom Purple");
		assets.jumpHint_A = Picture("jumpHint_A");
		assets.useHint_X = Picture("useHint_X");
		assets.useHint_F = Picture("useHint_F");
		assets.rightPageHint_RightTrigger = Picture("rightPageHint_RightTrigger");
		assets.leftPageHint_LeftTrigger = Picture("leftPageHint_LeftTrigger");
		assets.rightPageHint_E = Picture("rightPageHint_E");
		assets.leftPageHing_Q = Picture("leftPageHint_Q");
		assets.controlStickTexture = Picture("controlStick");
		assets.mouseTexture = Picture("mouse");

		assets.collectionParticle = Prefab("Collection Particle");
		assets.collectionParticleSound = Prefab("Collection Sound", p => {
			p.AddComponent<AudioSource>().playOnAwake = false;
			p.AddComponent<CollectionSound>();
		});
		assets.instantiationParticle = Prefab("Instantiation Particle");
		assets.selectionParticle = Prefab("Selection Particle");
		assets.splashParticle = Prefab("Splash", p => {
			p.AddComponent<MeshRenderer>();
			Clips(p, true, Clip("splash", 1f, (0.5f, "startFade")));
			p.AddComponent<Splash>();
		});
		assets.landParticle = Prefab("Land Particle");
		assets.poofParticle = Prefab("Poof Particle");
		assets.leftPageDownParticle = Prefab("Left Page Down Particle");
		assets.rightPageDownParticle = Prefab("Right Page Down Particle");
		assets.exclamationPrefab = Prefab("Exclamation", p => p.AddComponent<MeshRenderer>());
		assets.blockingVolumeShield = Prefab("Blocking Volume Shield", p => {
			p.AddComponent<MeshRenderer>();
			Clips(p, true, Clip("shield", 1f));
			p.AddComponent<BlockingVolumeShield>();
		});
		assets.bookCover = Prefab("Book Cover", p => p.AddComponent<MeshRenderer>());
		assets.moveIcon = Prefab("Move Icon", p => p.AddComponent<MeshRenderer>());
		assets.victoryKey = Prefab("Victory Key", p => {
			Shape(p, "Key Model", new Vector3(0, 1.5f, 0));
			Clips(p, false, Clip("victoryKey", 2f, (0.1f, "playVictorySound"), (2f, "blinkOut")));
			p.AddComponent<VictoryKey>();
		});
		return root;
	}

	public static PauseMenu PauseMenu(GameObject cam) {
		GameObject go = Child(cam, "Pause Menu");
		var pause = go.AddComponent<PauseMenu>();
		GameObject screen = Child(go, "Pause Screen");
		Clips(screen, false, Clip("bounce", 0.5f));
		pause.pauseTransform = screen.transform;
		pause.pauseMenuButtons = new MenuButton[] {
			Button<BackToGameButton>(screen, "Back To Game"),
			Button<ControlListButton>(screen, "Controls"),
			Button<RestartLevel>(screen, "Restart"),
			Button<MainMenuButton>(screen, "Main Menu"),
		};
		GameObject controls = Child(go, "Control List");
		// PauseMenu plays this list's clip by the pause screen's clip name.
		Clips(controls, false, Clip("bounce", 0.5f));
		pause.controlListTransform = controls.transform;
		pause.controlListButtons = new MenuButton[] { Button<BackToPauseButton>(controls, "Back") };
		return pause;
	}

	public static OptionsMenu OptionsMenu(GameObject cam) {
		GameObject go = Child(cam, "Options Menu");
		Clips(go, false, Clip("bounce", 0.5f));
		var options = go.AddComponent<OptionsMenu>();
		// Off until something switches it on: its OnEnable pauses the open menu.
		options.enabled = false;
		var hLook = Button<HorizontalLookButton>(go, "Horizontal Look");
		hLook.checkbox = Shape(hLook.gameObject, "Checkbox");
		var vLook = Button<VerticalLookButton>(go, "Vertical Look");
		vLook.checkbox = Shape(vLook.gameObject, "Checkbox");
		var hSpeed = Button<HorizontalSensitivityButton>(go, "Horizontal Sensitivity");
		hSpeed.slider = Shape(hSpeed.gameObject, "Slider");
		var vSpeed = Button<VerticalSensitivityButton>(go, "Vertical Sensitivity");
		vSpeed.slider = Shape(vSpeed.gameObject, "Slider");
		options.buttons = new MenuButton[] { hLook, vLook, hSpeed, vSpeed, Button<BackToPauseButton>(go, "Back") };
		return options;
	}

	public static Compass Compass(GameObject parent) {
		GameObject go = Child(parent, "Compass");
		var compass = go.AddComponent<Compass>();
		Func<string, Renderer> arrow = name => {
			Renderer r = Shape(go, name);
			Clips(r.gameObject, false, Clip(name + " Pulse", 0.5f));
			return r;
		};
		compass.leftArrow = arrow("Left Arrow");
		compass.rightArrow = arrow("Right Arrow");
		compass.cancelCircle = arrow("Cancel Circle");
		compass.useCircle = arrow("Use Circle");
		compass.leftUpArrow = arrow("Left Up Arrow");
		compass.rightUpArrow = arrow("Right Up Arrow");
		compass.defaultMaterial = Paint("Compass Default");
		compass.selectionMaterial = Paint("Compass Selection");
		compass.cancelSelectionMaterial = Paint("Compass Cancel");
		compass.useSelectionMaterial = Paint("Compass Use");
		return compass;
	}

	/// <summary>AudioAssets with a blank clip in every slot (two in each list).</summary>
	public static GameObject AudioAssets() {
		GameObject root = Root("Audio Assets");
		var audio = root.AddComponent<AudioAssets>();
		foreach (FieldInfo f in typeof(AudioAssets).GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			if (f.FieldType == typeof(AudioClip)) {
				f.SetValue(audio, new AudioClip(f.Name, 2f));
			}
			else if (f.FieldType == typeof(AudioClip[])) {
				f.SetValue(audio, new[] { new AudioClip(f.Name + "_1", 1f), new AudioClip(f.Name + "_2", 1f) });
			}
		}
		return root;
	}

	public static GameObject MenuList() {
		GameObject root = Root("Menu List");
		var list = root.AddComponent<MenuList>();
		list.mainMenu = Prefab("Main Menu Page", p => MenuPage<Menu>(p, Button<NextLevelButton>(p, "Start"), Button<MenuButton>(p, "Options")));
		list.mainMenuWithoutBook = Prefab("Main Menu Without Book", p => MenuPage<Menu>(p, Button<NextLevelButton>(p, "Start"), Button<MenuButton>(p, "Options")));
		list.levelSelectMenu = Prefab("Level Select", p => MenuPage<Menu>(p, Button<NextLevelButton>(p, "Next Level"), Button<PrevLevelButton>(p, "Replay Level")));
		list.creditMenu = Prefab("Credits", p => MenuPage<Menu>(p, Button<MenuButton>(p, "Back")));
		list.scoreBoard = Prefab("Scoreboard", ScoreboardPage);
		return list.gameObject;
	}

	/// <summary>The scoreboard page: a horizontal Menu with Scoreboard, ScoreboardMap and the level buttons.</summary>
	public static void ScoreboardPage(GameObject page) {
		Menu menu = MenuPage<Menu>(page, Button<PrevLevelButton>(page, "Replay Level"), Button<NextLevelButton>(page, "Next Level"));
		menu.horizontalMenu = true;
		menu.startButtonIndex = 1;
		var board = page.AddComponent<Scoreboard>();
		int n = 0;
		Func<int, Renderer[]> digits = count => {
			var rs = new Renderer[count];
			for (int i = 0; i < count; i++) {
				rs[i] = Shape(page, "Digit " + n++);
			}
			return rs;
		};
		board.numberTexture = Picture("numbers");
		board.tensOfSecondsTexture = Picture("tensOfSeconds");
		board.badgeRenderers = digits(3);
		board.levelNumberRenderers = digits(2);
		board.playerScoreTimeRenderers = digits(3);
		board.playerScoreCoinRenderers = digits(2);
		board.playerScoreFlipRenderers = digits(2);
		board.goldTimeScoreRenderers = digits(3);
		board.silverTimeScoreRenderers = digits(3);
		board.bronzeTimeScoreRenderers = digits(3);
		board.goldCoinScoreRenderers = digits(2);
		board.silverCoinScoreRenderers = digits(2);
		board.bronzeCoinScoreRenderers = digits(2);
		board.goldFlipScoreRenderers = digits(2);
		board.silverFlipScoreRenderers = digits(2);
		board.bronzeFlipScoreRenderers = digits(2);
		board.timeCircles = digits(3);
		board.coinCircles = digits(3);
		board.flipCircles = digits(3);
		board.scoreParticle = Prefab("Score Particle");

		var map = page.AddComponent<ScoreboardMap>();
		map.moveIcon = Shape(page, "Map Icon").gameObject;
		map.destinations = new Transform[LastLevel];
		for (int i = 0; i < LastLevel; i++) {
			map.destinations[i] = Child(page, "Level " + (i + 1) + " Spot", new Vector3(-0.9f + 0.2f * i, 0.2f, 0)).transform;
		}
		// Path points are world positions: where the page comes to rest (GameManager brings the
		// scoreboard in to (0, -1.75, 0)).
		Vector3 rest = new Vector3(0, -1.75f, 0);
		for (int i = 0; i < LastLevel - 1; i++) {
			var path = Child(page, "path" + i).AddComponent<iTweenPath>();
			path.pathName = "path" + i;
			Vector3 from = rest + map.destinations[i].localPosition, to = rest + map.destinations[i + 1].localPosition;
			path.nodes = new List<Vector3> { from, (from + to) / 2 + new Vector3(0, 0.1f, 0), to };
		}
	}

	/// <summary>
	/// The title screen, and the main menu book it opens (a root of its own, as the title screen
	/// destroys itself): a MainMenu whose first button is a NextLevelButton, with its page, a Menu.
	/// </summary>
	public static GameObject TitleScreen(out GameObject book) {
		book = Root("Main Menu Book");
		GameObject root = Root("Title Screen");
		var title = root.AddComponent<TitleScreen>();
		title.mainMenuScript = MenuPage<MainMenu>(book, Button<NextLevelButton>(book, "New Game", new Vector3(0, 0.2f, 0)), Button<MenuButton>(book, "Options", new Vector3(0, -0.2f, 0)));
		title.openMainMenuScript = MenuPage<Menu>(Child(book, "Page"));
		title.bookCover = Shape(book, "Cover");
		Func<string, Vector3, float, Transform> spot = (name, position, tilt) => {
			Transform t = Child(root, name, position).transform;
			t.eulerAngles = new Vector3(tilt, 0, 0);
			return t;
		};
		title.cameraPos_1 = spot("Camera Position 1", new Vector3(0, 2, -14), 5);
		title.cameraPos_2 = spot("Camera Position 2", new Vector3(0, 1.8f, -7), 8);
		title.cameraPos_2b = spot("Camera Position 2b", new Vector3(0.8f, 1.6f, -5.5f), 9);
		title.cameraPos_3 = spot("Camera Position 3", new Vector3(0, 1.5f, -4), 10);
		title.scrollDestination = spot("Scroll Destination", new Vector3(0, 6, -10), 0);
		title.fader_fore = Shape(root, "Front Fader");
		GameObject pivot = Child(root, "Back Fader Pivot");
		title.backFaderPivot = pivot.transform;
		title.fader_back = Shape(pivot, "Back Fader", new Vector3(0, 0, 1));
		title.pressStart = Shape(root, "Press Start");
		// The legal scroll and its camera outlive the title screen (their tween ends later).
		GameObject legal = Root("Legal Scroll", new Vector3(0, 2, -10));
		legal.AddComponent<MeshRenderer>();
		Clips(legal, false, Clip("legalRoll", 1.5f));
		title.legalScreen = legal;
		GameObject scroll = Root("Scroll Camera", new Vector3(0, 2, -11));
		title.scrollCamera = scroll.AddComponent<Camera>();
		title.scrollCamera.enabled = false;
		legal.SetActive(true);
		scroll.SetActive(true);
		return root;
	}

	// ---- a level scene (1..10) ------------------------------------------------------------

	/// <summary>
	/// A level: the page of Page<WorldManager>, the player, the entry and exit doors, three orbs, a
	/// key and a narrator. Positions are on the page; the player enters at (0, 1, -4) and walks to
	/// (0, 1, -2).
	/// </summary>
	public static void BuildLevel(int index) {
		WorldManager world = Page<WorldManager>(index);
		GameObject page = world.page;
		world.timeScore = 60;
		world.flipScore = 2;
		// The player walks in from the entry door to (0, 1, -2) and gets control facing 30 degrees
		// to the right of the page's z axis: the first orb lies two steps ahead, the key two steps
		// to the right and the exit door's trigger two steps further on.
		Player(page, world, new Vector3(0, 1, -4));
		EntryDoor(page, world, new Vector3(0, 0, -4.5f));
		ExitDoor(page, index, new Vector3(4.4f, 0, -3));
		Orb(page, "Orb 1", new Vector3(1, 1, -0.3f));
		Orb(page, "Orb 2", new Vector3(-3, 1, 3));
		Orb(page, "Orb 3", new Vector3(-3, 1, -1));
		Key(page, new Vector3(2.2f, 1, -3.25f));
		Narrator(page, new Vector3(-5, 1, -3));
		page.SetActive(true);
	}

	/// <summary>
	/// The inactive page of level `index` (PageFlip, open/close and flip clips) holding a world of
	/// type T tagged GameController, and the ground.
	/// </summary>
	public static T Page<T>(int index) where T : WorldManager {
		GameObject page = Root("Page " + index);
		const float pageTurn = 2f, flip = 1f;
		Clips(page, false,
			Clip("pageOpen", pageTurn, (0f, "transitionPageStartSound"), (pageTurn, "transitionPageDownEndSound")),
			Clip("pageClose", pageTurn, (0f, "transitionPageStartSound"), (pageTurn, "transitionPageEndSound")),
			FlipClip("leftFlip", flip), FlipClip("rightFlip", flip));
		var pageFlip = page.AddComponent<PageFlip>();

		GameObject worldObject = Child(page, "World");
		worldObject.tag = "GameController";
		var world = worldObject.AddComponent<T>();
		world.sceneIndex = index;
		world.page = page;
		world.pageFlip = pageFlip;
		world.mainCamera = Camera.main;
		world.playerCamera = world.mainCamera ? world.mainCamera.GetComponent<PlayerCamera>() : null;

		Child(page, "Ground", new Vector3(0, -0.5f, 0)).AddComponent<BoxCollider>().size = new Vector3(20, 1, 20);
		return world;
	}

	static AnimationClip FlipClip(string name, float length) {
		return Clip(name, length, (0f, "pageStartSound"), (0f, "reverseEndSound"), (0.95f * length, "reverseStartSound"), (length, "pageEndSound"));
	}

	public static void Player(GameObject page, WorldManager world, Vector3 position) {
		GameObject player = Child(page, "Player", position);
		player.tag = "Player";
		// A layer of its own (9): PlayerCamera's occlusion casts leave layers 9 and 10 out.
		player.layer = 9;
		player.AddComponent<Rigidbody>();
		player.AddComponent<CapsuleCollider>();
		world.playerController = player.AddComponent<PlayerController>();
		player.AddComponent<HintSystem>();
		world.player = player.transform;

		GameObject model = Child(player, "Model");
		Clips(model, false,
			Clip("idle", 2f), Clip("run", 0.8f, (0.1f, "playFootstepSound"), (0.5f, "playFootstepSound")),
			Clip("jump", 0.5f), Clip("fall", 1f), Clip("land", 0.4f),
			Clip("flipLeftPage", 1f), Clip("flipRightPage", 1f), Clip("use", 1f), Clip("victory", 2f));
		Shape(model, "Body");
		Func<string, ParticleEmitter> emitter = name => {
			GameObject e = Child(model, name);
			e.AddComponent<MeshRenderer>();
			ParticleEmitter pe = e.AddComponent<ParticleEmitter>();
			pe.emit = false;
			return pe;
		};
		var anim = model.AddComponent<PlayerAnimation>();
		anim.idleAnim = model.animation.GetClip("idle");
		anim.runAnim = model.animation.GetClip("run");
		anim.jumpAnim = model.animation.GetClip("jump");
		anim.fallAnim = model.animation.GetClip("fall");
		anim.landAnim = model.animation.GetClip("land");
		anim.flipLeftPageAnim = model.animation.GetClip("flipLeftPage");
		anim.flipPageRightAnim = model.animation.GetClip("flipRightPage");
		anim.useAnim = model.animation.GetClip("use");
		anim.victoryAnim = model.animation.GetClip("victory");
		anim.footDustParticle = emitter("Foot Dust");
		anim.magicParticles = new[] { emitter("Magic Right"), emitter("Magic Left") };
		world.playerModel = model.transform;
		world.playerAnimation = anim;
	}

	/// <summary>Door pieces shared by the entry and exit doors: pivot with its open clip, light, particles.</summary>
	static void DoorParts(GameObject door, out Transform pivot, out Light light, out ParticleEmitter particles) {
		GameObject p = Child(door, "Door Pivot");
		Shape(p, "Door");
		Clips(p, false, Clip("doorOpen", 1f));
		pivot = p.transform;
		light = Child(door, "Door Light", new Vector3(0, 2, 0)).AddComponent<Light>();
		particles = Child(door, "Door Particles").AddComponent<ParticleEmitter>();
	}

	public static InDoor EntryDoor(GameObject page, WorldManager world, Vector3 position) {
		GameObject go = Child(page, "Entry Door", position);
		var door = go.AddComponent<InDoor>();
		DoorParts(go, out door.doorPivot, out door.doorLight, out door.doorParticle);
		door.world = world;
		door.playerStartPosition = Child(go, "Player Start", new Vector3(0, 1, 0.5f)).transform;
		door.playerEndPosition = Child(go, "Player End", new Vector3(0, 1, 2.5f)).transform;
		// The camera ends up behind and left of the door, looking at the end point at 45 degrees.
		door.cameraEnd = Child(go, "Camera End", new Vector3(-5, 4, -2.5f)).transform;
		door.cameraEnd.LookAt(door.playerEndPosition);
		return door;
	}

	public static OutDoor ExitDoor(GameObject page, int index, Vector3 position) {
		GameObject go = Child(page, "Exit Door", position);
		var door = go.AddComponent<OutDoor>();
		DoorParts(go, out door.doorPivot, out door.doorLight, out door.doorParticle);
		door.nextLevel = Mathf.Min(index + 1, LastLevel);
		door.playerStartPosition = Child(go, "Player Start", new Vector3(0, 1, -1)).transform;
		door.playerEndPosition = Child(go, "Player End", new Vector3(0, 1, 0.5f)).transform;
		GameObject trigger = Child(go, "Door Trigger", new Vector3(0, 1, -1.5f));
		trigger.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
		trigger.AddComponent<TriggerVolume>();
		return door;
	}

	/// <summary>An orb: the Collectible sits under a holder, which it destroys when collected.</summary>
	public static Collectible Orb(GameObject page, string name, Vector3 position) {
		GameObject holder = Child(page, name, position);
		GameObject orb = Child(holder, "Orb");
		orb.tag = "Collectible";
		orb.AddComponent<BoxCollider>();
		orb.AddComponent<MeshRenderer>();
		var collectible = orb.AddComponent<Collectible>();
		collectible.collectionParticle = Prefab("Orb Sparkle");
		collectible.collectionSound = new AudioClip("orbDing", 1f);
		return collectible;
	}

	public static Key Key(GameObject page, Vector3 position) {
		GameObject holder = Child(page, "Key Holder", position);
		GameObject go = Child(holder, "Key");
		go.tag = "Key";
		go.AddComponent<BoxCollider>();
		go.AddComponent<MeshRenderer>();
		var key = go.AddComponent<Key>();
		key.keySource = Sound(page, "Key Sound");
		return key;
	}

	public static DialogueNPC Narrator(GameObject page, Vector3 position) {
		GameObject go = Child(page, "Narrator", position);
		go.AddComponent<BoxCollider>().size = new Vector3(3, 2, 3);
		go.AddComponent<AudioSource>().playOnAwake = false;
		var npc = go.AddComponent<DialogueNPC>();
		npc.textBoxRenderers = new[] { Shape(go, "Caption A", new Vector3(0, 2, 0)), Shape(go, "Caption B", new Vector3(0, 2, 0)) };
		npc.narration = new AudioClip("narration", 12f);
		npc.hintDialogue = new[] { new AudioClip("hint_1", 3f), new AudioClip("hint_2", 3f) };
		npc.exitDialogue = new AudioClip("exitDialogue", 2f);
		npc.narrationSegmentTimes = new[] { 0f, 4f, 8f };
		npc.textTexture = Picture("captions");
		return npc;
	}
}
