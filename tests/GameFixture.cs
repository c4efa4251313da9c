using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// A fresh run of the game for one test: its own PlayerPrefs file, the platform asked for, the
/// engine and the game's static state as a new process has them, and the start's scenes
/// registered. Drives it as the start does: frames, keys, clicks by name.
/// </summary>
public sealed class GameFixture : IDisposable {

	public readonly string prefsPath;

	public GameFixture(string platform = "LinuxPlayer") {
		prefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefsPath);
		Environment.SetEnvironmentVariable("UNITY_PLATFORM", platform);
		EngineHost.Reset();
		AndroidHostMain.Reset();
		ResetStatics();
		Scenes.Register();
	}

	static void ResetStatics() {
		InitGame.initialized = false;
		InitGame.loadedAds = false;
		typeof(SoundManager).GetField("initialised", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		AdsManager.instance = null;
		CrossPromotion.instance = null;
		CrossPromotionPopup.visible = false;
		TransitionCanvas.current = null;
		TransitionCanvas.next = null;
		PopUp.activePopUp = null;
		FrameSkip.yes = false;
		GameController.spritePool.Clear();
		GameController.selectedLevel = null;
		GameController.selectedLevelColumn = 0;
		GameUI.firstPlay = true;
		SoundManager.muteMusic = SoundManager.muteSfx = false;
		SettingsUI.backButtonScene = null;
	}

	public string Scene { get { return Application.loadedLevelName; } }

	public void Load(string scene) {
		Application.LoadLevel(scene);
	}

	/// <summary>
	/// Intro's objects kept for the run, then Title, as the Intro delay would leave them.
	/// </summary>
	public void ToTitle() {
		Load("Intro");
		Step();
		Load("Title");
		Step();
	}

	public void Step(int frames = 1) {
		for (int i = 0; i < frames; i++) {
			EngineHost.Frame();
		}
	}

	/// <summary>
	/// Steps until that scene is loaded, at most maxFrames; true if it was.
	/// </summary>
	public bool StepUntilScene(string scene, int maxFrames) {
		for (int i = 0; i < maxFrames && Scene != scene; i++) {
			EngineHost.Frame();
		}
		return Scene == scene;
	}

	/// <summary>
	/// The key is down in the frame this runs.
	/// </summary>
	public void Press(KeyCode key) {
		EngineHost.PressKey(key);
		Step();
	}

	/// <summary>
	/// Taps the button on the object of that name, then runs a frame; false if nothing was tapped.
	/// </summary>
	public bool Click(string name) {
		bool clicked = EngineHost.Click(name);
		Step();
		return clicked;
	}

	/// <summary>
	/// Steps until the transition has slid off, at most 30 frames.
	/// </summary>
	public void Settle() {
		for (int i = 0; i < 30 && TransitionCanvas.current != null; i++) {
			EngineHost.Frame();
		}
	}

	/// <summary>
	/// Clicks the button, waits for that scene and for the transition to slide off.
	/// </summary>
	public void Go(string button, string scene) {
		Assert.True(Click(button), button);
		Assert.True(StepUntilScene(scene, TransitionCanvas.IN_DELAY + 5), button + " -> " + scene);
		Settle();
	}

	/// <summary>
	/// A drag across the screen as the start's swipe command makes it: press at the centre, drag
	/// over SWIPE_FRAMES frames, release.
	/// </summary>
	public void Swipe(Vector3 dir) {
		for (int i = 0; i <= Program.SWIPE_FRAMES; i++) {
			EngineHost.SetMouse(true, Program.CENTRE + dir * (Program.SWIPE_LENGTH * i / Program.SWIPE_FRAMES));
			Step();
		}
		EngineHost.SetMouse(false, Program.CENTRE + dir * Program.SWIPE_LENGTH);
		Step();
	}

	/// <summary>
	/// Opens a level of the path in Main, as its level button does, with Intro's objects kept for
	/// the run beside it.
	/// </summary>
	public void PlayLevel(string name) {
		Load("Intro");
		Step();
		GameController.selectedLevel = LevelSelectUI.LEVEL_LOOKUP[name];
		GameController.selectedLevelColumn = Array.IndexOf(LevelSelectUI.LEVELS_PATH, name);
		Load("Main");
		Step();
	}

	/// <summary>
	/// In the first level: the winning move, then Win with its transition slid off.
	/// </summary>
	public void WinFirstLevel() {
		Press(KeyCode.RightArrow);
		Assert.True(StepUntilScene("Win", 400));
		Settle();
	}

	/// <summary>
	/// Runs the action with standard output captured; returns what it printed.
	/// </summary>
	public static string Capture(Action action) {
		TextWriter old = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try {
			action();
		} finally {
			Console.SetOut(old);
		}
		return output.ToString();
	}

	public void Dispose() {
		EngineHost.Reset();
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", null);
		Environment.SetEnvironmentVariable("UNITY_PLATFORM", null);
		File.Delete(prefsPath);
	}
}
