// The start: plays the engine's part for the game's scripts. It builds the scenes (Scenes.cs),
// loads the menu scene, runs the frames at the fixed step holding the input read from the file
// named on the command line (or standard input), then runs on with nothing held, and prints each
// message broadcast, each scene loaded, what the engine logged, and at the end the game's state.
//
// Input: one line a step, "<seconds> <held> ...", where a held entry is a button or axis name with
// an optional "=value" (a bare name means 1) and "_" stands for a space ("Mouse_X=-1").
// Empty lines and lines starting with '#' are skipped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

static class Program {
	const float FrameTime = 0.02f;
	const float RunOn = 5f;       // seconds run after the last line, nothing held

	static int frames;
	static int logged;

	static int Main(string[] args) {
		List<(float seconds, List<(string name, float value)> held)> steps;
		try {
			using (TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In) {
				steps = Read(input);
			}
		}
		catch (Exception e) when (e is IOException || e is FormatException || e is UnauthorizedAccessException) {
			Console.Error.WriteLine("example: " + e.Message);
			return 2;
		}

		foreach (string name in Events()) {
			string heard = name;
			Messenger.AddListener(heard, () => Print(heard));
		}
		Scenes.Register(index => Print("scene " + index + " loaded"));
		Application.LoadLevel(Scenes.MenuScene);
		PrintLog();

		foreach (var step in steps) {
			Input.ReleaseAll();
			foreach (var (name, value) in step.held) {
				Input.Set(name, value);
			}
			Run(step.seconds);
		}
		Input.ReleaseAll();
		Run(RunOn);

		Print("end");
		WorldManager world = GameManager.currentWorld;
		Console.WriteLine("current scene: " + GameManager.currentScene);
		Console.WriteLine(world
			? "world: orbs " + world.currentOrbCount + " of " + world.totalOrbCount + ", key " + (world.keyFound ? "found" : "not found")
			: "world: none");
		Console.WriteLine("scores: time " + GameManager.score_recordedTime + " (goal " + GameManager.score_goalTime + ")"
			+ ", orbs " + GameManager.score_recordedCoins + " (goal " + GameManager.score_goalCoins + ")"
			+ ", flips " + GameManager.score_recordedFlips + " (goal " + GameManager.score_goalFlips + ")");
		return 0;
	}

	/// <summary>
	/// The parameterless events the game broadcasts: ListenerNames' constants and the string events.
	/// ("fadeIn" carries a GameObject and is left out: Messenger keeps one signature per name.)
	/// </summary>
	static IEnumerable<string> Events() {
		foreach (FieldInfo f in typeof(ListenerNames).GetFields(BindingFlags.Public | BindingFlags.Static)) {
			yield return (string)f.GetValue(null);
		}
		foreach (string name in new[] { "StartNarration", "OrbCollected", "OpenExitDoor", "SunUp", "SunDown", "Pause", "Unpause", "HitWall", "crowsFlyAway" }) {
			yield return name;
		}
	}

	static void Run(float seconds) {
		int count = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
		for (int i = 0; i < count; i++) {
			frames++;
			Engine.Step();
			PrintLog();
		}
	}

	static void Print(string line) {
		Console.WriteLine((frames * FrameTime).ToString("0.00", CultureInfo.InvariantCulture).PadLeft(7) + "  " + line);
	}

	/// <summary>What the engine logged since last time (Debug lines and the exceptions scripts threw).</summary>
	static void PrintLog() {
		for (; logged < Engine.log.Count; logged++) {
			Print("log: " + Engine.log[logged]);
		}
	}

	static List<(float, List<(string, float)>)> Read(TextReader input) {
		var steps = new List<(float, List<(string, float)>)>();
		string line;
		int number = 0;
		while ((line = input.ReadLine()) != null) {
			number++;
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) {
				continue;
			}
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			float seconds;
			if (!float.TryParse(words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0) {
				throw new FormatException("line " + number + ": seconds expected, got '" + words[0] + "'");
			}
			var held = new List<(string, float)>();
			for (int i = 1; i < words.Length; i++) {
				string[] parts = words[i].Split('=');
				float value = 1f;
				if (parts.Length > 2 || (parts.Length == 2 && !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))) {
					throw new FormatException("line " + number + ": name or name=value expected, got '" + words[i] + "'");
				}
				held.Add((parts[0].Replace('_', ' '), value));
			}
			steps.Add((seconds, held));
		}
		return steps;
	}
}
