/*
 * Checks the narrator on level 1's page and a quest-giving actor. For the narrator it covers
 * caption crossfades, mouth motion and pauses during cinematic mode. It also covers hints and the
 * lines played around leaving the hint zone, and farmer and page-flip lines that take over from
 * the narration. For the actor it covers a quest marker that follows its page and the
 * conversation. Narrator loads the level and keeps the world in a field that the tests then read.
 */
using UnityEngine;
using Xunit;

public class NarratorTests : GameTest {
	WorldManager world;

	DialogueNPC Narrator() {
		world = FirstLevel();
		return world.page.GetComponentInChildren<DialogueNPC>();
	}

	/// <summary>
	/// Compares exact alpha values, so the crossfade must settle fully on 0 and 1.
	/// </summary>
	static void Alphas(DialogueNPC npc, float first, float second) {
		Assert.Equal(first, npc.textBoxRenderers[0].material.color.a);
		Assert.Equal(second, npc.textBoxRenderers[1].material.color.a);
	}

	[Fact]
	public void NarrationCrossfadesCaptionsMovesTheMouthAndPausesForCinematics() {
		DialogueNPC npc = Narrator();
		Renderer mouth = Scenes.Shape(npc.textBoxRenderers[1].gameObject, "Mouth");
		mouth.gameObject.AddComponent<NPC_Mouth>();
		Assert.Equal("narration", npc.audio.clip.name);
		Assert.True(npc.audio.isPlaying && npc.textBoxRenderers[0].enabled && npc.textBoxRenderers[1].enabled);
		Engine.Run(1);
		Alphas(npc, 1, 0);
		// While the narration plays, the mouth's offset stays under 0.8. Paused, it rests at 6/7 ≈
		// 0.857.
		Assert.True(mouth.material.mainTextureOffset.y < 0.8f);
		Engine.Run(3.5f);
		Alphas(npc, 0, 1);

		world.enableCinematicMode(world.mainCamera, false);
		// The audio time is taken when cinematic mode starts and stays frozen while the narrator
		// is paused.
		float time = npc.audio.time;
		Engine.Run(0.5f);
		Assert.True(npc.paused);
		Assert.Equal(time, npc.audio.time);
		Assert.Equal(6 / 7f, mouth.material.mainTextureOffset.y, 4);
		world.disableCinematicMode();
		// Leaving cinematic mode resumes playback within 0.4 seconds.
		Engine.Run(0.4f);
		Assert.True(npc.audio.isPlaying && mouth.material.mainTextureOffset.y < 0.8f);

		// About 8 more seconds finish the narration and hide both captions.
		Engine.Run(8);
		Assert.True(npc.narrationComplete);
		Assert.False(npc.textBoxRenderers[0].enabled || npc.textBoxRenderers[1].enabled);
		NothingLogged();
	}

	[Fact]
	public void UseInsideHintsLeavingEarlyYellsThenNarrationResumes() {
		DialogueNPC npc = Narrator();
		Renderer hint = GameManager.commonAssets.hint.renderer;
		Transform player = world.player;
		Vector3 outside = player.position;
		Engine.Run(5);
		// Standing on the narrator shows the shared hint renderer, and Use plays the first hint
		// and hides that renderer again.
		player.position = npc.transform.position;
		Engine.Run(0.1f);
		Assert.True(hint.enabled);
		Press("Use");
		Assert.Equal("hint_1", npc.audio.clip.name);
		Assert.Equal("", npc.name);
		Assert.False(hint.enabled);

		// Leaving in mid-hint plays exitDialogue at once, then a clip whose name starts with
		// npcTransitionDialogue, then the narration again.
		player.position = outside;
		Engine.Step();
		Assert.Equal("exitDialogue", npc.audio.clip.name);
		Engine.Run(2);
		Assert.StartsWith("npcTransitionDialogue", npc.audio.clip.name);
		Engine.Run(1);
		Assert.Equal("narration", npc.audio.clip.name);
		// Narration resumes where it was left, 4 seconds or more in, not from the start.
		Assert.True(npc.audio.isPlaying && npc.audio.time >= 4);

		// A hint asked five seconds after the first is the second; heard to its end, no exit line.
		player.position = npc.transform.position;
		Engine.Run(2);
		Press("Use");
		Assert.Equal("hint_2", npc.audio.clip.name);
		// Three seconds outlast the second hint, so leaving goes straight to the transition clip.
		Engine.Run(3);
		player.position = outside;
		Engine.Step();
		Assert.StartsWith("npcTransitionDialogue", npc.audio.clip.name);
		NothingLogged();
	}

	[Fact]
	public void FarmerAndPageLinesTakeTheNarratorsTurn() {
		DialogueNPC npc = Narrator();
		// The cues hold the lines played when a page flips and when it becomes upright.
		var cues = npc.gameObject.AddComponent<NarrationCues>();
		cues.flipDialogue = new AudioClip("flipLine", 2);
		cues.uprightDialogue = new AudioClip("uprightLine", 2);
		GameObject farmer = Scenes.Child(world.page, "Farmer", new Vector3(4, 1, 4));
		farmer.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
		farmer.AddComponent<AudioSource>();
		var talk = farmer.AddComponent<FarmerDialogueTrigger>();
		talk.npc = npc;
		talk.dialogue = new[] { new AudioClip("farmerLine", 1) };
		Engine.Step();
		world.player.position = farmer.transform.position;
		Engine.Step();
		Press("Use");
		// Using the farmer plays its line, renames its object to hintTrigger_NULL and pauses the
		// narrator.
		Assert.Equal(("farmerLine", true, "hintTrigger_NULL"), (farmer.audio.clip.name, farmer.audio.isPlaying, farmer.name));
		Assert.True(npc.paused);
		Engine.Run(1);
		// Once the one-second line ends, the narrator resumes and the farmer's name becomes
		// hintTrigger_USE.
		Assert.Equal((false, true, "hintTrigger_USE"), (npc.paused, npc.audio.isPlaying, farmer.name));

		// Setting the left flag plays the flip line and marks the narration complete. When the
		// page stands upright, the upright line follows.
		world.pageFlip.leftFlipped = true;
		Engine.Step();
		Assert.Equal(("flipLine", true), (npc.audio.clip.name, npc.narrationComplete));
		Engine.Run(3);
		Assert.True(world.pageFlip.leftUpright);
		Assert.Equal(("uprightLine", true), (npc.audio.clip.name, npc.audio.isPlaying));
		NothingLogged();
	}

	/// <summary>
	/// Builds an active quest giver with a marker 2 above it, a dialogue camera at (0, 2, -3) and a
	/// player spot at (0, 1, -1), both relative to it. It also sets the objective and hint
	/// materials.
	/// </summary>
	static DialogueActor Actor(Vector3 position) {
		GameObject go = Scenes.Root("Quest Giver", position);
		Renderer marker = Scenes.Shape(go, "Exclamation", new Vector3(0, 2, 0));
		Scenes.Child(go, "Dialogue Camera", new Vector3(0, 2, -3)).AddComponent<Camera>();
		var actor = go.AddComponent<DialogueActor>();
		actor.exclamation = marker.gameObject;
		actor.objectiveMaterial = Scenes.Paint("objective");
		actor.hintMaterial = Scenes.Paint("hint");
		actor.playerPosition = Scenes.Child(go, "Player Spot", new Vector3(0, 1, -1)).transform;
		go.SetActive(true);
		return actor;
	}

	[Fact]
	public void QuestMarkerShowsWhileItsPageIsDownAndConversationMovesCameraAndPlayer() {
		world = FirstLevel();
		DialogueActor actor = Actor(new Vector3(3, 0, 3));
		Renderer marker = actor.exclamation.renderer;
		// Below y = 0 an actor stands on the left page and follows that page alone.
		Renderer leftMarker = Actor(new Vector3(-3, -1, 3)).exclamation.renderer;
		Engine.Run(0.1f);
		// Both markers show the objective material while their pages lie flat.
		Assert.True(marker.enabled && leftMarker.enabled);
		Assert.Same(actor.objectiveMaterial, marker.material);
		// Raising the right page hides only the right-page marker, and three seconds after
		// lowering it the marker is back.
		world.pageFlip.rightFlipped = true;
		Engine.Run(0.1f);
		Assert.False(marker.enabled);
		Assert.True(leftMarker.enabled);
		world.pageFlip.rightFlipped = false;
		Engine.Run(3);
		Assert.True(marker.enabled);

		// Entering a conversation moves the camera and player at once. Cinematic mode and the
		// hidden marker follow a step later, and advanceDialogue brings the marker back.
		actor.enterConversation();
		Assert.Equal(actor.dialogueCamera.transform.position, world.mainCamera.transform.position);
		Assert.Equal(actor.playerPosition.position, world.player.position);
		Engine.Step();
		Assert.True(world.cinematicMode);
		Assert.False(marker.enabled);
		Messenger.Broadcast("advanceDialogue");
		Engine.Step();
		Assert.True(marker.enabled);
		NothingLogged();
	}
}
