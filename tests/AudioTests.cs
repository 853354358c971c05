/*
 * Exercises the music and ambience faders and trigger sounds through whole-level runs. Each test
 * builds switch components on scene objects with Scenes, starts a level, and advances simulated
 * time with Engine.Run. It then checks which AudioSource of each fader's pair plays which clip and
 * at what volume. Faded and Silent are the only two end states asserted, and each test closes by
 * calling NothingLogged.
 */
using UnityEngine;
using Xunit;

public class AudioTests : GameTest {
	/// <summary>
	/// Clips are named so that assertions can match them through source.clip.name. Each call builds
	/// a new clip object, even when the name is repeated.
	/// </summary>
	static AudioClip Clip(string name) {
		return new AudioClip(name, 30);
	}

	static void Faded(AudioSource source, string clip) {
		// Name and playing state are compared as one tuple, so a failure shows both values
		// together.
		Assert.Equal((clip, true), (source.clip.name, source.isPlaying));
		// Precision 3 accepts any volume that rounds to 0.700.
		Assert.Equal(0.7f, source.volume, 3);
	}

	static void Silent(AudioSource source) {
		Assert.Equal((false, 0f), (source.isPlaying, source.volume));
	}

	[Fact]
	public void TransitionInFadesInTheLevelsMusicAndAmbienceAndTheFaderCrossFades() {
		GameObject switches = Scenes.Root("Audio Switches");
		switches.AddComponent<MusicSwitch>().newMusicClip = Clip("farmMusic");
		switches.AddComponent<AmbienceSwitch>().newAmbienceClip = Clip("farmDay");
		switches.SetActive(true);
		// The switch objects exist before the level starts.
		FirstLevel();
		MusicFade music = GameManager.commonAssets.musicFader;
		AudioSource one = music.trackOne.audio, two = music.trackTwo.audio;
		Engine.Run(0.5f);
		// Half a second in, track one is only part of the way up: between 0.2 and 0.5, not yet
		// 0.7.
		Assert.InRange(one.volume, 0.2f, 0.5f);
		Engine.Run(0.6f);
		Faded(one, "farmMusic");
		Faded(GameManager.commonAssets.ambienceFader.ambienceOne.audio, "farmDay");
		// Both switch components are gone once they have done their work.
		Assert.Null(switches.GetComponent<MusicSwitch>());
		Assert.Null(switches.GetComponent<AmbienceSwitch>());

		music.changeTrack(Clip("caveMusic"));
		Engine.Run(1.1f);
		Faded(two, "caveMusic");
		Silent(one);
		// A second request for a clip of the same name leaves track two playing and track one
		// silent. The fader does not swap back.
		music.changeTrack(Clip("caveMusic"));
		Engine.Run(1.1f);
		Faded(two, "caveMusic");
		Silent(one);

		// The next level brings an ambience of the same name: once faded out, it fades in again.
		Messenger.Broadcast(ListenerNames.TRANSITION_OUT);
		Engine.Run(1.1f);
		GameObject next = Scenes.Root("Next Audio Switches");
		next.AddComponent<AmbienceSwitch>().newAmbienceClip = Clip("farmDay");
		next.SetActive(true);
		Scenes.BuildLevel(2);
		// Level 2 is built after the fade-out, and 3.5 seconds pass before the check. The repeated
		// ambience name ends up on ambienceTwo.
		Engine.Run(3.5f);
		Faded(GameManager.commonAssets.ambienceFader.ambienceTwo.audio, "farmDay");
		NothingLogged();
	}

	[Fact]
	public void DayNightSwitchesCrossFadeTheAmbienceAndTransitionOutFadesItOut() {
		GameObject switches = Scenes.Root("Day Night Switch");
		var dayNight = switches.AddComponent<DayNightAmbienceSwitch>();
		dayNight.newDayNightAmbienceClip = Clip("night");
		dayNight.oldDayNightAmbienceClip = Clip("day");
		switches.SetActive(true);
		FirstLevel();
		AmbienceFade fader = GameManager.commonAssets.ambienceFader;
		AudioSource one = fader.ambienceOne.audio, two = fader.ambienceTwo.audio;
		Messenger.Broadcast("SunDown");
		Engine.Run(1.1f);
		Faded(one, "night");
		Messenger.Broadcast("SunUp");
		Engine.Run(1.1f);
		Faded(two, "day");
		Silent(one);
		// A repeated SunUp changes nothing: "day" stays on ambienceTwo.
		Messenger.Broadcast("SunUp");
		Engine.Run(1.1f);
		Faded(two, "day");

		Object.Destroy(dayNight);
		// One step passes after the Destroy, so the day/night switch is gone before the night/day
		// switch is added.
		Engine.Step();
		var nightDay = switches.AddComponent<NightDayAmbienceSwitch>();
		nightDay.newDayNightAmbienceClip = Clip("dawn");
		nightDay.oldDayNightAmbienceClip = Clip("dusk");
		Messenger.Broadcast("SunDown");
		Engine.Run(1.1f);
		// With NightDayAmbienceSwitch, SunDown fades in the clip set as oldDayNightAmbienceClip
		// ("dusk") on ambienceOne. This is the reverse of what DayNightAmbienceSwitch did.
		Faded(one, "dusk");
		Silent(two);
		Messenger.Broadcast(ListenerNames.TRANSITION_OUT);
		Engine.Run(1.1f);
		Silent(one);
		NothingLogged();
	}

	[Fact]
	public void AudioVolumesPlayOnceOrOnEveryEntryWithRepeat() {
		WorldManager world = FirstLevel();
		GameObject go = Scenes.Child(world.page, "Sound Volume", new Vector3(4, 1, 4));
		go.AddComponent<BoxCollider>().isTrigger = true;
		GameObject repeated = Scenes.Child(go, "Repeating Volume");
		repeated.AddComponent<BoxCollider>().isTrigger = true;
		// Both volumes share one clip. Only the child's volume has repeat set.
		var once = go.AddComponent<AudioVolumes>();
		var each = repeated.AddComponent<AudioVolumes>();
		once.triggeredSound = each.triggeredSound = new AudioClip("chime", 0.5f);
		each.repeat = true;
		Vector3 outside = world.player.position;
		for (int entry = 0; entry < 2; entry++) {
			world.player.position = go.transform.position;
			Engine.Run(0.1f);
			// On the first entry both play. On the second entry only the repeating volume plays
			// again, so once.audio is expected to be idle.
			Assert.Equal((entry == 0, true), (once.audio.isPlaying, each.audio.isPlaying));
			world.player.position = outside;
			// The player waits outside for a second before entering again.
			Engine.Run(1);
		}
		NothingLogged();
	}
}
