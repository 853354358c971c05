// The tests' shared base: every test starts from a clean engine, an empty event table and
// GameManager's first values, and drives the frames as the engine would.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest {
	static readonly Dictionary<FieldInfo, object> firstValues = new Dictionary<FieldInfo, object>();

	static GameTest() {
		foreach (FieldInfo f in typeof(GameManager).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
			if (!f.IsLiteral && !f.IsInitOnly) {
				firstValues[f] = copy(f.GetValue(null));
			}
		}
	}

	static object copy(object value) {
		Array array = value as Array;
		return array != null ? array.Clone() : value;
	}

	protected GameTest() {
		Engine.Reset();
		MessengerInternal.eventTable.Clear();
		foreach (KeyValuePair<FieldInfo, object> first in firstValues) {
			first.Key.SetValue(null, copy(first.Value));
		}
	}

	/// <summary>Runs the frames for that long with the named inputs held, then lets them go.</summary>
	protected static void Hold(float seconds, params string[] held) {
		foreach (string name in held) {
			string[] pair = name.Split('=');
			Input.Set(pair[0], pair.Length > 1 ? float.Parse(pair[1], System.Globalization.CultureInfo.InvariantCulture) : 1f);
		}
		Engine.Run(seconds);
		Input.ReleaseAll();
	}

	/// <summary>Presses a button (or pushes an axis) for one frame and releases it the next.</summary>
	protected static void Press(string button, float value = 1f) {
		Input.Set(button, value);
		Engine.Step();
		Input.Set(button, 0);
		Engine.Step();
	}

	/// <summary>Runs frames until the condition holds (20 s at most).</summary>
	protected static void Until(Func<bool> done) {
		for (int i = 0; i < 1000 && !done(); i++) {
			Engine.Step();
		}
		Assert.True(done());
	}

	protected static void Near(Vector3 expected, Vector3 actual, float within = 0.01f) {
		Assert.True(Vector3.Distance(expected, actual) < within, expected + " expected, got " + actual);
	}

	/// <summary>Counts the broadcasts of a parameterless event from now on.</summary>
	protected static Func<int> Heard(string eventName) {
		int count = 0;
		Messenger.AddListener(eventName, () => count++);
		return () => count;
	}

	/// <summary>The menu scene loaded as the example builds it.</summary>
	protected static void LoadMenu() {
		Scenes.Register();
		Application.LoadLevel(Scenes.MenuScene);
	}

	/// <summary>The menu scene's shared assets (common and audio assets, menu pages), awake.</summary>
	protected static void SharedAssets() {
		Scenes.CommonAssets().SetActive(true);
		Scenes.AudioAssets().SetActive(true);
		Scenes.MenuList().SetActive(true);
	}

	/// <summary>A level as the first level loaded (no page animation), over the shared assets.</summary>
	protected static WorldManager FirstLevel(int index = 1) {
		SharedAssets();
		Scenes.BuildLevel(index);
		Engine.Step();
		return GameManager.currentWorld;
	}

	/// <summary>How many active objects have that name (each one found is renamed).</summary>
	protected static int Count(string name) {
		int n = 0;
		for (GameObject found; (found = GameObject.Find(name)) != null; n++) {
			found.name = "counted";
		}
		return n;
	}

	/// <summary>No script threw or logged an error.</summary>
	protected static void NothingLogged() {
		Assert.Empty(Engine.log);
	}
}
