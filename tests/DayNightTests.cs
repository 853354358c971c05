/*
 * Drives the day-night cycle through a lever-built clock: using it at night raises the sun with a
 * camera cinematic, switches the skylight colour and ambience, and shrinks a nearby mushroom so it
 * no longer bounces the player. Using it again brings the night back. Level builds every object
 * before the first level is loaded and keeps the animation, mushroom and world for the assertions.
 */
using System;
using UnityEngine;
using Xunit;
using static Scenes;

public class DayNightTests : GameTest {
	/// <summary>
	/// The skylight colours expected once the sun is fully up and once it has set again.
	/// </summary>
	static readonly Color Day = new Color(1.0f, 0.8f, 0.5f, 1.0f), Night = new Color(0.07f, 0.011f, 0.215f, 1.0f);

	Animation sunMoon;
	Mushroom mushroom;
	WorldManager world;

	// The clock (at night, around the player), the sun and moon with their chimes, the ambience
	// switch and a mushroom left of the player, then the level.
	void Level(Transform cameraTransform = null) {
		// The clock reuses the lever from InteractiveTests, so the same Use press works it; the
		// optional camera spot is where the cinematic puts the main camera.
		GameObject clock = InteractiveTests.Lever("Clock").gameObject;
		clock.AddComponent<Clock>().cameraTransform = cameraTransform;
		GameObject sun = Root("Sun and Moon");
		sunMoon = Clips(sun, false, Clip("sunOpen", 1), Clip("sunUp", 1, (0.1f, "clockChimePlaySun"), (0.9f, "sunUpSoundPlay")), Clip("sunClose", 1),
			Clip("moonOpen", 1), Clip("moonUp", 1, (0.1f, "clockChimePlayMoon"), (0.9f, "moonUpSoundPlay")), Clip("moonClose", 1));
		sun.AddComponent<SunAndMoon>();
		var ambience = Root("Ambience Switch").AddComponent<DayNightAmbienceSwitch>();
		ambience.newDayNightAmbienceClip = new AudioClip("night", 5);
		ambience.oldDayNightAmbienceClip = new AudioClip("day", 5);
		mushroom = MushroomTests.Shroom();
		foreach (GameObject go in new[] { clock, sun, ambience.gameObject, mushroom.gameObject }) {
			go.SetActive(true);
		}
		world = FirstLevel();
		Engine.Run(0.2f);
	}

	static AmbienceFade Ambience => GameManager.commonAssets.ambienceFader;

	[Fact]
	public void TheClockRaisesTheSunOnceWithItsCinematicAndTheDayFollows() {
		Transform spot = Root("Clock View", new Vector3(2, 5, -9)).transform;
		spot.eulerAngles = new Vector3(30, 0, 0);
		Level(spot);
		Assert.Equal("moonOpen", sunMoon.clip.name);
		Assert.False(world.sunUp);
		Assert.Equal("night", Ambience.ambienceOne.audio.clip.name);
		// Counting starts here, so the single broadcast asserted below comes from this one use.
		Func<int> sunUp = Heard("SunUp");

		InteractiveTests.Use(0.5f);
		Assert.Equal(1, sunUp());
		Assert.Equal("sunUp", sunMoon.clip.name);
		Assert.True(sunMoon.isPlaying);
		Assert.Equal("clockChimeSun", sunMoon.audio.clip.name);
		Assert.True(world.sunUp);
		Assert.True(world.cinematicMode);
		Assert.Equal("day", Ambience.ambienceTwo.audio.clip.name);
		Engine.Run(0.6f);
		// About 1.1 s after the press the camera sits exactly at the spot passed to Level.
		Assert.Equal(spot.position, world.mainCamera.transform.position);
		Engine.Run(1);
		Assert.False(world.cinematicMode);
		Assert.Null(GameObject.Find("Clock").GetComponent<InteractiveObject>());
		Assert.Equal(Day, GameManager.commonAssets.skylight.light.color);
		Assert.Equal(new Vector3(1, 1, 1), mushroom.mushroomMesh.transform.localScale);
		Assert.Equal(0, mushroom.mushroomMesh.renderer.materials[1].color.a);
		Engine.Run(1.5f);
		Assert.Equal("sunUp", sunMoon.audio.clip.name);

		// Walking left into the mushroom for half a second: by day it no longer bounces the
		// player.
		Hold(0.5f, "Horizontal=-1");
		Assert.False(mushroom.bounced);
		// The cinematic logs its start and its end, two seconds apart, and nothing else is logged.
		Assert.Equal(new[] { "TIME START: 0.24", "TIME END: 2.24" }, Engine.log);
	}

	[Fact]
	public void PlayingTheClockBackSetsTheSunAndTheNightComesBack() {
		Level();
		// The first use raises the sun; only the SunDown of the second use is counted.
		InteractiveTests.Use();
		Func<int> sunDown = Heard("SunDown");
		InteractiveTests.Use();
		Assert.Equal(1, sunDown());
		Assert.Equal("moonUp", sunMoon.clip.name);
		Assert.False(world.sunUp);
		Assert.Equal(Night, GameManager.commonAssets.skylight.light.color);
		Assert.Equal("night", Ambience.ambienceOne.audio.clip.name);
		Assert.Equal(new Vector3(2, 2, 2), mushroom.mushroomMesh.transform.localScale);
		Assert.Equal(1, mushroom.mushroomMesh.renderer.materials[1].color.a);
		Hold(0.5f, "Horizontal=-1");
		Assert.True(mushroom.bounced);
		NothingLogged();
	}
}
