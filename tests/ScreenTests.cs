/*
 * These tests drive the screens through the fixture's scene loads, frames, key presses and clicks
 * by object name. They then read the live objects: Button sprites and interactable flags,
 * PopUp.activePopUp, TransitionCanvas.current, PlayerPrefs values and AndroidHostMain.calls. Go is
 * used wherever the next click needs the new scene loaded and its transition gone. The platform
 * comes from the fixture: LinuxPlayer by default, "Android" where host calls are checked. The
 * settings test uses two fixtures one after the other, copying the first one's prefs file into the
 * second as a restart of the game.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Title, level select, the pause pop-up, settings with its sound toggles and the platform
/// controls, driven through the start's scenes by object name.
/// </summary>
public class ScreenTests {

	/// <summary>
	/// Takes the first object of the type found. If there is none, the indexing throws.
	/// </summary>
	static T Find<T>() where T : Object {
		return Object.FindObjectsOfType<T>()[0];
	}

	/// <summary>
	/// Gets the Button on the object of that name, so asserts can read its sprite and interactable
	/// flag.
	/// </summary>
	static Button Btn(string name) {
		return GameObject.Find(name).GetComponent<Button>();
	}

	/// <summary>
	/// Pausing sets every animator's speed to 0 and resuming sets it back to 1, so each one found
	/// is checked.
	/// </summary>
	static void AssertAnimatorSpeeds(float speed) {
		Assert.All(Object.FindObjectsOfType<Animator>(), a => Assert.Equal(speed, a.speed));
	}

	[Fact]
	public void TitlePlayOpensTheFirstLevelUntilItIsCompletedThenLevelSelect() {
		using (GameFixture game = new GameFixture()) {
			game.ToTitle();
			// A second tap during the transition queues nothing.
			Assert.True(game.Click("playButton"));
			// Go clicks again, then waits at most IN_DELAY + 5 frames for Main and lets the
			// transition slide off, so current is null afterwards.
			game.Go("playButton", "Main");
			Assert.Null(TransitionCanvas.current);
			// With no level completed, play goes straight to level-first.
			Assert.Equal("level-first", GameController.inst.map.data.name);
			game.WinFirstLevel();
			// Once level-first is completed, the same play button opens LevelSelect instead.
			game.Go("backButton", "Title");
			game.Go("playButton", "LevelSelect");
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void LevelSelectShowsButtonsByStateAndPlaysTheUnlockOnce() {
		using (GameFixture game = new GameFixture()) {
			// Saved level states set before the scenes load. 3 shows as completed, and 1 is an
			// unlock still to play, which the test below sees become 2.
			PlayerPrefs.SetInt("level_level-first", 3);
			PlayerPrefs.SetInt("level_level-stack", 1);
			game.ToTitle();
			game.Go("playButton", "LevelSelect");
			LevelSelectUI ui = LevelSelectUI.inst;
			// The buttons named level1 to level3 show the first three levels of the path, in the
			// order the asserts here use.
			Button done = Btn("level1"), opening = Btn("level2"), locked = Btn("level3");
			Assert.Contains(done.image.sprite, ui.completedUp);
			Assert.True(done.interactable);
			Assert.Same(ui.locked, locked.image.sprite);
			Assert.Equal(1, LevelSelectUI.unlockedColumn);
			// During the unlock neither button takes a tap, because Click reports that nothing was
			// tapped.
			Assert.False(game.Click("level2"));
			Assert.False(game.Click("level3"));

			// The count is taken first so the child added by the unlock can be seen. After
			// UNLOCK_DELAY frames the button can be tapped and its state is saved as 2.
			int children = opening.transform.childCount;
			game.Step(LevelButton.UNLOCK_DELAY);
			Assert.True(opening.interactable);
			Assert.Equal(children + 1, opening.transform.childCount);
			Assert.Equal(2, PlayerPrefs.GetInt("level_level-stack"));

			// Saved as current: the next visit shows it open without the unlock.
			game.Load("LevelSelect");
			game.Step();
			Assert.True(Btn("level2").interactable);
			Assert.Equal(-1, LevelSelectUI.unlockedColumn);
			Assert.False(game.Click("level3"));
			game.Go("level2", "Main");
			Assert.Equal("level-stack", GameController.inst.map.data.name);
			// Opening level-stack saves 1, the column of level2, as last_played.
			Assert.Equal(1, PlayerPrefs.GetInt("last_played"));
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void LevelSelectBackButtonAndEscapeReturnToTitle() {
		using (GameFixture game = new GameFixture()) {
			PlayerPrefs.SetInt("level_level-first", 3);
			game.ToTitle();
			game.Go("playButton", "LevelSelect");
			game.Go("backButton", "Title");
			game.Go("playButton", "LevelSelect");
			// Escape leaves LevelSelect the same way the back button does, through a transition.
			game.Press(KeyCode.Escape);
			Assert.True(game.StepUntilScene("Title", TransitionCanvas.IN_DELAY + 5));
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void PauseOnPOrEscapeStopsPlayUntilResumed() {
		using (GameFixture game = new GameFixture()) {
			game.PlayLevel("level-first");
			GameController gc = GameController.inst;
			// P opens the pause pop-up, marks the controller paused and stops every animator.
			game.Press(KeyCode.P);
			Assert.NotNull(PopUp.activePopUp);
			Assert.True(gc.paused);
			AssertAnimatorSpeeds(0);
			// Neither a move nor the reset button (it is for play without a pop-up) acts.
			game.Press(KeyCode.RightArrow);
			// The tap reaches resetButton, yet ten frames later no transition has started and the
			// game is still IDLE.
			Assert.True(game.Click("resetButton"));
			game.Step(10);
			Assert.Equal(GameController.State.IDLE, gc.state);
			Assert.Null(TransitionCanvas.current);

			Assert.True(game.Click("resumeButton"));
			Assert.Null(PopUp.activePopUp);
			Assert.False(gc.paused);
			AssertAnimatorSpeeds(1);

			// Escape both opens and closes the pop-up, and closing it unpauses.
			game.Press(KeyCode.Escape);
			Assert.NotNull(PopUp.activePopUp);
			game.Press(KeyCode.Escape);
			Assert.Null(PopUp.activePopUp);
			Assert.False(gc.paused);
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void PauseRetryStartsANewGameAndQuitGoesToTitle() {
		using (GameFixture game = new GameFixture()) {
			game.PlayLevel("level-first");
			GameController gc = GameController.inst;
			Map before = gc.map;
			game.Press(KeyCode.P);
			// Retry closes the pop-up at once, then needs IN_DELAY plus OUT_DELAY frames and a
			// margin. The same controller is then holding a new map, with play running again.
			Assert.True(game.Click("retryButton"));
			Assert.Null(PopUp.activePopUp);
			game.Step(TransitionCanvas.IN_DELAY + TransitionCanvas.OUT_DELAY + 5);
			Assert.NotSame(before, gc.map);
			Assert.False(gc.paused);
			AssertAnimatorSpeeds(1);
			Assert.Equal("Main", game.Scene);

			// Quit from the pause pop-up goes to Title, and no pop-up is left active.
			game.Press(KeyCode.P);
			game.Go("quitButton", "Title");
			Assert.Null(PopUp.activePopUp);
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void SettingsMutesMusicAndSoundsUntilToggledBackAfterARestartAndRestoreAsksTheHost() {
		// Holds the first run's saved PlayerPrefs so the second run starts from them.
		string prefs;
		using (GameFixture game = new GameFixture("Android")) {
			game.ToTitle();
			// Title music is found by clip name in SoundManager.playing and is looping.
			AudioSource music = SoundManager.playing["green ninja intro"].source;
			Assert.True(music.isPlaying && music.loop);
			game.Go("cogButton", "Settings");
			SettingsUI ui = Find<SettingsUI>();
			// The list grows with each sound effect played. played marks its length before the
			// toggles.
			List<string> shots = SoundManager.sfxChannel.oneShots;
			int played = shots.Count;
			Assert.Same(ui.musicOn, ui.musicButton.image.sprite);
			Assert.True(game.Click("musicButton"));
			Assert.False(music.isPlaying);
			Assert.Same(ui.musicOff, ui.musicButton.image.sprite);
			// The button's own sound still plays; after sfxButton none does.
			Assert.StartsWith("menu-punch", shots[played]);
			Assert.True(game.Click("sfxButton"));
			// Only the music button's punch was added, since sfxButton played nothing.
			Assert.Equal(played + 1, shots.Count);
			Assert.Same(ui.sfxOff, ui.sfxButton.image.sprite);
			// Restore asks the host, whose billing never answers.
			Assert.True(game.Click("restorePurchaseButton"));
			Assert.Contains("removeAds()", AndroidHostMain.calls);
			// With no answer from billing, AdsRemoved is never set.
			Assert.False(PlayerPrefs.HasKey("AdsRemoved"));
			Assert.Empty(EngineHost.exceptions);
			prefs = File.ReadAllText(game.prefsPath);
		}
		using (GameFixture game = new GameFixture("Android")) {
			// Written before ToTitle so the new run starts with the first run's mute flags.
			File.WriteAllText(game.prefsPath, prefs);
			game.ToTitle();
			AudioSource music = SoundManager.playing["green ninja intro"].source;
			// The saved music mute takes effect at start: the intro music is not playing.
			Assert.False(music.isPlaying);
			game.Go("cogButton", "Settings");
			SettingsUI ui = Find<SettingsUI>();
			Assert.Same(ui.musicOff, ui.musicButton.image.sprite);
			Assert.Same(ui.sfxOff, ui.sfxButton.image.sprite);
			Assert.True(game.Click("musicButton"));
			// Turned back on, the music plays at masterVolume.
			Assert.True(music.isPlaying);
			Assert.Equal(SoundManager.masterVolume, music.volume);
			Assert.Same(ui.musicOn, ui.musicButton.image.sprite);
			// Effects are still muted from the first run, so the music button's own sound is not
			// played.
			Assert.Empty(SoundManager.sfxChannel.oneShots);
			Assert.Equal(0, PlayerPrefs.GetInt("muteMusic"));
			Assert.Equal(1, PlayerPrefs.GetInt("muteSfx"));
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void AndroidSignInTogglesThroughTheHostAndEscapeAsksToExit() {
		using (GameFixture game = new GameFixture("Android")) {
			game.ToTitle();
			// The sprite follows the sign-in state kept on Title, off at start.
			AchievementsButton ab = Find<AchievementsButton>();
			Assert.Same(ab.buttonOff, ab.button.image.sprite);
			Assert.True(game.Click("googleServicesButton"));
			Assert.Contains("leaderboardUserSignIn()", AndroidHostMain.calls);
			Assert.Same(ab.buttonOn, ab.button.image.sprite);
			Assert.True(game.Click("achievementsButton"));
			Assert.Contains("showAchievements()", AndroidHostMain.calls);

			// Cleared so the asserts below see only calls made after sign-out.
			AndroidHostMain.calls.Clear();
			Assert.True(game.Click("googleServicesButton"));
			Assert.Contains("googlePlayServicesSignOut()", AndroidHostMain.calls);
			Assert.Same(ab.buttonOff, ab.button.image.sprite);
			// Signed out, the achievements button signs in.
			Assert.True(game.Click("achievementsButton"));
			Assert.Contains("leaderboardUserSignIn()", AndroidHostMain.calls);
			// Signed out, the achievements button makes the sign-in call only. It does not show
			// achievements, and it turns the sprite on.
			Assert.DoesNotContain("showAchievements()", AndroidHostMain.calls);
			Assert.Same(ab.buttonOn, ab.button.image.sprite);

			// On Android, Escape on Title asks the host to confirm exit and leaves the scene as it
			// is.
			game.Press(KeyCode.Escape);
			Assert.Contains("showExitConfirm()", AndroidHostMain.calls);
			Assert.Equal("Title", game.Scene);
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void WebHidesTheMobileOnlyControls() {
		// Runs on the default LinuxPlayer platform, with calls cleared before the screens are
		// loaded.
		using (GameFixture game = new GameFixture()) {
			game.PlayLevel("level-flame");
			AndroidHostMain.calls.Clear();
			string[][] hidden = {
				new[] { "Title", "googleServicesButton", "achievementsButton" },
				new[] { "Win", "achievementsButton", "shareButton", "removeAdsButton", "ralnozoButton" },
				new[] { "Fail", "achievementsButton", "shareButton", "skipButton" },
				new[] { "Congrats", "shareButton" },
				new[] { "Settings", "restorePurchaseButton" }
			};
			// Each screen is loaded and given two frames. Clicks on each listed control must then
			// reach nothing.
			foreach (string[] screen in hidden) {
				game.Load(screen[0]);
				game.Step(2);
				for (int i = 1; i < screen.Length; i++) {
					Assert.False(game.Click(screen[i]), screen[0] + " " + screen[i]);
				}
				// On Title, Escape is pressed too, so the final assert can check that no exit
				// confirm was asked for on this platform.
				if (screen[0] == "Title") {
					game.Press(KeyCode.Escape);
				}
			}
			Assert.DoesNotContain("showExitConfirm()", AndroidHostMain.calls);
			Assert.Empty(EngineHost.exceptions);
		}
	}
}
