using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Title, level select, the pause pop-up, settings and the platform controls, driven through the
/// start's scenes by object name.
/// </summary>
public class ScreenTests {

	/// <summary>
	/// Intro's objects kept for the run, then Title, as the Intro delay would leave them.
	/// </summary>
	static void ToTitle(GameFixture game) {
		game.Load("Intro");
		game.Step();
		game.Load("Title");
		game.Step();
	}

	static T Find<T>() where T : Object {
		return Object.FindObjectsOfType<T>()[0];
	}

	static Button Btn(string name) {
		return GameObject.Find(name).GetComponent<Button>();
	}

	static void AssertAnimatorSpeeds(float speed) {
		Assert.All(Object.FindObjectsOfType<Animator>(), a => Assert.Equal(speed, a.speed));
	}

	[Fact]
	public void TitlePlayOpensTheFirstLevelUntilItIsCompletedThenLevelSelect() {
		using (GameFixture game = new GameFixture()) {
			ToTitle(game);
			// A second tap during the transition queues nothing.
			Assert.True(game.Click("playButton"));
			game.Go("playButton", "Main");
			Assert.Null(TransitionCanvas.current);
			Assert.Equal("level-first", GameController.inst.map.data.name);
			game.Press(KeyCode.RightArrow);
			Assert.True(game.StepUntilScene("Win", 200));
			game.Settle();
			game.Go("backButton", "Title");
			game.Go("playButton", "LevelSelect");
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void LevelSelectShowsButtonsByStateAndPlaysTheUnlockOnce() {
		using (GameFixture game = new GameFixture()) {
			PlayerPrefs.SetInt("level_level-first", 3);
			PlayerPrefs.SetInt("level_level-stack", 1);
			ToTitle(game);
			game.Go("playButton", "LevelSelect");
			LevelSelectUI ui = LevelSelectUI.inst;
			Button done = Btn("level1"), opening = Btn("level2"), locked = Btn("level3");
			Assert.Contains(done.image.sprite, ui.completedUp);
			Assert.True(done.interactable);
			Assert.Same(ui.locked, locked.image.sprite);
			Assert.Equal(1, LevelSelectUI.unlockedColumn);
			Assert.False(game.Click("level2"));
			Assert.False(game.Click("level3"));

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
			Assert.Equal(1, PlayerPrefs.GetInt("last_played"));
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void LevelSelectBackButtonAndEscapeReturnToTitle() {
		using (GameFixture game = new GameFixture()) {
			PlayerPrefs.SetInt("level_level-first", 3);
			ToTitle(game);
			game.Go("playButton", "LevelSelect");
			game.Go("backButton", "Title");
			game.Go("playButton", "LevelSelect");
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
			game.Press(KeyCode.P);
			Assert.NotNull(PopUp.activePopUp);
			Assert.True(gc.paused);
			AssertAnimatorSpeeds(0);
			// Neither a move nor the reset button (it is for play without a pop-up) acts.
			game.Press(KeyCode.RightArrow);
			Assert.True(game.Click("resetButton"));
			game.Step(10);
			Assert.Equal(GameController.State.IDLE, gc.state);
			Assert.Null(TransitionCanvas.current);

			Assert.True(game.Click("resumeButton"));
			Assert.Null(PopUp.activePopUp);
			Assert.False(gc.paused);
			AssertAnimatorSpeeds(1);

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
			Assert.True(game.Click("retryButton"));
			Assert.Null(PopUp.activePopUp);
			game.Step(TransitionCanvas.IN_DELAY + TransitionCanvas.OUT_DELAY + 5);
			Assert.NotSame(before, gc.map);
			Assert.False(gc.paused);
			AssertAnimatorSpeeds(1);
			Assert.Equal("Main", game.Scene);

			game.Press(KeyCode.P);
			game.Go("quitButton", "Title");
			Assert.Null(PopUp.activePopUp);
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void SettingsTogglesAreShownSavedAndKeptAfterARestart() {
		using (GameFixture first = new GameFixture()) {
			ToTitle(first);
			first.Go("cogButton", "Settings");
			SettingsUI ui = Find<SettingsUI>();
			Assert.Same(ui.musicOn, ui.musicButton.image.sprite);
			Assert.True(first.Click("musicButton"));
			Assert.True(first.Click("sfxButton"));
			Assert.True(SoundManager.muteMusic);
			Assert.True(SoundManager.muteSfx);
			Assert.Same(ui.musicOff, ui.musicButton.image.sprite);
			Assert.Same(ui.sfxOff, ui.sfxButton.image.sprite);
			first.Go("backButton", "Title");
			Assert.Empty(EngineHost.exceptions);

			// A new run on the same PlayerPrefs file, its statics as a new process has them.
			using (GameFixture second = new GameFixture()) {
				System.Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", first.prefsPath);
				SoundManager.muteMusic = SoundManager.muteSfx = false;
				ToTitle(second);
				second.Go("cogButton", "Settings");
				ui = Find<SettingsUI>();
				Assert.True(SoundManager.muteMusic);
				Assert.True(SoundManager.muteSfx);
				Assert.Same(ui.musicOff, ui.musicButton.image.sprite);
				Assert.Same(ui.sfxOff, ui.sfxButton.image.sprite);
				Assert.True(second.Click("musicButton"));
				Assert.False(SoundManager.muteMusic);
				Assert.Same(ui.musicOn, ui.musicButton.image.sprite);
				Assert.Empty(EngineHost.exceptions);
			}
		}
	}

	[Fact]
	public void AndroidSignInTogglesThroughTheHostAndEscapeAsksToExit() {
		using (GameFixture game = new GameFixture("Android")) {
			ToTitle(game);
			AchievementsButton ab = Find<AchievementsButton>();
			Assert.Same(ab.buttonOff, ab.button.image.sprite);
			Assert.True(game.Click("googleServicesButton"));
			Assert.True(AndroidHostMain.signedIn);
			Assert.Same(ab.buttonOn, ab.button.image.sprite);
			AndroidHostMain.calls.Clear();
			Assert.True(game.Click("achievementsButton"));
			Assert.Contains("showAchievements()", AndroidHostMain.calls);

			Assert.True(game.Click("googleServicesButton"));
			Assert.False(AndroidHostMain.signedIn);
			Assert.Same(ab.buttonOff, ab.button.image.sprite);
			// Signed out, the achievements button signs in.
			Assert.True(game.Click("achievementsButton"));
			Assert.True(AndroidHostMain.signedIn);

			game.Press(KeyCode.Escape);
			Assert.Contains("showExitConfirm()", AndroidHostMain.calls);
			Assert.Equal("Title", game.Scene);
			// Restore asks the host, whose billing never answers.
			game.Go("cogButton", "Settings");
			Assert.True(game.Click("restorePurchaseButton"));
			Assert.Contains("removeAds()", AndroidHostMain.calls);
			Assert.False(PlayerPrefs.HasKey("AdsRemoved"));
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void WebHidesTheMobileOnlyControls() {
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
			foreach (string[] screen in hidden) {
				game.Load(screen[0]);
				game.Step(2);
				for (int i = 1; i < screen.Length; i++) {
					Assert.False(game.Click(screen[i]), screen[0] + " " + screen[i]);
				}
				if (screen[0] == "Title") {
					game.Press(KeyCode.Escape);
				}
			}
			Assert.DoesNotContain("showExitConfirm()", AndroidHostMain.calls);
			Assert.Empty(EngineHost.exceptions);
		}
	}
}
