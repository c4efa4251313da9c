/*
 * Drives the end screens through a GameFixture that is disposed when each test finishes. The tests
 * play levels, press keys, click buttons and step frames, then check the scene reached, the saved
 * PlayerPrefs keys, the calls recorded by AndroidHostMain and the unlocked achievements.
 * DieOnTheFlame and Reload are shared setup: the first reaches Fail by dying, and the second loads
 * an end screen directly. Each test ends by asserting that EngineHost.exceptions stayed empty. The
 * last test calls LevelSelectUI's completion rules directly rather than going through a scene.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The ends of a level: Win, Fail (with skip), Congrats, and the level path rules behind them.
/// </summary>
public class EndScreenTests {

	/// <summary>
	/// level-flame's first move right flies into the flame.
	/// </summary>
	static void DieOnTheFlame(GameFixture game) {
		game.PlayLevel("level-flame");
		game.Press(KeyCode.RightArrow);
		// StepUntilScene gives false if Fail is not reached within 200 steps, so a changed level
		// fails the test here rather than in the caller.
		Assert.True(game.StepUntilScene("Fail", 200));
		game.Settle();
	}

	/// <summary>
	/// Back on the end screen, as the level would bring it up again.
	/// </summary>
	static void Reload(GameFixture game, string scene) {
		game.Load(scene);
		// One step after the load lets the new scene run a frame before the caller presses or
		// clicks anything.
		game.Step();
	}

	[Fact]
	public void WinButtonsGoWhereTheySay() {
		using (GameFixture game = new GameFixture()) {
			game.PlayLevel("level-first");
			game.WinFirstLevel();
			Assert.True(LevelSelectUI.Completed("level-first"));
			game.Go("cogButton", "Settings");
			// The Settings back button returns to the scene it was opened from: Win here, Fail in
			// the next test.
			game.Go("backButton", "Win");
			game.Go("playButton", "LevelSelect");
			Reload(game, "Win");
			game.Go("retryButton", "Main");
			// Retry goes back to Main with the same level, which is checked by the loaded map's
			// name.
			Assert.Equal("level-first", GameController.inst.map.data.name);
			Reload(game, "Win");
			game.Go("backButton", "Title");
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void WinShareAchievementsAndUnpaidRemoveAdsReachTheHostAndHoverSwapsTheBanner() {
		using (GameFixture game = new GameFixture("Android")) {
			game.PlayLevel("level-first");
			game.WinFirstLevel();
			// Cleared so the checks below see only host calls made after the Win screen is up.
			AndroidHostMain.calls.Clear();
			Assert.True(game.Click("shareButton"));
			Assert.True(game.Click("achievementsButton"));
			Assert.True(game.Click("removeAdsButton"));
			game.Step(10);
			Assert.Contains("openSharePanel(I beat level 1 in Green Ninja!  )", AndroidHostMain.calls);
			Assert.Contains("showAchievements()", AndroidHostMain.calls);
			Assert.Contains("removeAds()", AndroidHostMain.calls);
			// Asking the host to remove ads does not set the AdsRemoved key by itself.
			Assert.False(PlayerPrefs.HasKey("AdsRemoved"));

			WinUI ui = GameObject.Find("WinUI").GetComponent<WinUI>();
			Assert.True(EngineHost.Hover("removeAdsButton"));
			Assert.Same(ui.removeAdAdBanner, ui.adBanner.sprite);
			Assert.True(EngineHost.Hover("ralnozoButton"));
			Assert.Same(ui.ralnozoAdBanner, ui.adBanner.sprite);
			EngineHost.Hover(null);
			Assert.Same(ui.adBannerButtons, ui.adBanner.sprite);
			// Clicking the host buttons and hovering leave the Win scene in place.
			Assert.Equal("Win", game.Scene);
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void FailButtonsGoWhereTheySay() {
		using (GameFixture game = new GameFixture()) {
			DieOnTheFlame(game);
			game.Go("cogButton", "Settings");
			game.Go("backButton", "Fail");
			game.Go("retryButton", "Main");
			Assert.Equal("level-flame", GameController.inst.map.data.name);
			Reload(game, "Fail");
			game.Go("levelSelectButton", "LevelSelect");
			Reload(game, "Fail");
			game.Go("backButton", "Title");
			// Leaving through Fail's buttons never marks the level completed.
			Assert.False(LevelSelectUI.Completed("level-flame"));
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void EndScreenKeysSpacePlaysOnOrRetriesAndEscapeGoesBack() {
		using (GameFixture game = new GameFixture()) {
			DieOnTheFlame(game);
			// Each row holds the scene to load, the key to press and the scene expected. For
			// example, Fail then Space retries into Main, while Congrats is checked only for
			// Escape.
			string[][] keys = {
				new[] { "Win", "Space", "LevelSelect" },
				new[] { "Fail", "Space", "Main" },
				new[] { "Win", "Escape", "Title" },
				new[] { "Fail", "Escape", "Title" },
				new[] { "Congrats", "Escape", "Title" }
			};
			foreach (string[] k in keys) {
				Reload(game, k[0]);
				game.Settle();
				game.Press((KeyCode)System.Enum.Parse(typeof(KeyCode), k[1]));
				// The wait allows the transition delay plus five steps. The message names the
				// failing row, such as "Fail Space Main".
				Assert.True(game.StepUntilScene(k[2], TransitionCanvas.IN_DELAY + 5), string.Join(" ", k));
				game.Settle();
			}
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void SkipOnAndroidWatchesTheVideoCompletesTheLevelAndShowsWinOnce() {
		using (GameFixture game = new GameFixture("Android")) {
			DieOnTheFlame(game);
			AndroidHostMain.calls.Clear();
			string output = GameFixture.Capture(() => game.Go("skipButton", "Win"));
			// Assert.Single with a value requires exactly one recorded call equal to
			// showRewardedVideo().
			Assert.Single(AndroidHostMain.calls, "showRewardedVideo()");
			Assert.Contains("Video watched", output);
			Assert.True(LevelSelectUI.Completed("level-flame"));
			// Skipping opens the next level on the path with the value 1, the same as
			// CompleteLevel does at the first check below.
			Assert.Equal(1, PlayerPrefs.GetInt("level_level-break"));

			// A completed level is not skipped again.
			Reload(game, "Fail");
			FailUI ui = GameObject.Find("FailUI").GetComponent<FailUI>();
			// Once the level is completed, its skip button shows the disabled sprite and clicking
			// it does nothing.
			Assert.Same(ui.skipButtonDisabled, ui.skipButton.image.sprite);
			Assert.False(game.Click("skipButton"));
			Assert.Equal("Fail", game.Scene);
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void CompletingTheLastLevelShowsCongratsWithShareAndBack() {
		using (GameFixture game = new GameFixture("Android")) {
			string[] path = LevelSelectUI.LEVELS_PATH;
			// Every level before the last is stored as 3, as the completion test below does, so
			// finishing the last level ends the game.
			for (int i = 0; i < path.Length - 1; i++) {
				PlayerPrefs.SetInt("level_" + path[i], 3);
			}
			game.PlayLevel(path[path.Length - 1]);
			game.Press(KeyCode.RightArrow);
			game.Step(60);
			game.Press(KeyCode.UpArrow);
			Assert.True(game.StepUntilScene("Congrats", 300));
			game.Settle();
			AndroidHostMain.calls.Clear();
			Assert.True(game.Click("shareButton"));
			Assert.Contains("openSharePanel(I beat Green Ninja!  )", AndroidHostMain.calls);
			game.Go("backButton", "Title");
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void CompleteLevelUnlocksTheNextCountsOnceAndEndsTheGameOnlyOnTheLastWithAllDone() {
		using (GameFixture game = new GameFixture()) {
			// Starting from 19 means one first-time completion reaches 20, which unlocks
			// COMPLETE_20_LEVELS but not COMPLETE_40_LEVELS.
			PlayerPrefs.SetInt("tracking_levels_completed", 19);
			game.Load("Intro");
			game.Step();
			string[] path = LevelSelectUI.LEVELS_PATH;
			int last = path.Length - 1;

			// CompleteLevel gives true only when the game ends. Here it marks the level completed
			// and sets the next level to 1.
			Assert.False(LevelSelectUI.CompleteLevel(path[0], 0));
			Assert.True(LevelSelectUI.Completed(path[0]));
			Assert.Equal(1, PlayerPrefs.GetInt("level_" + path[1]));
			Assert.Equal(20, PlayerPrefs.GetInt("tracking_levels_completed"));
			Assert.True(Achievements.unlocked.ContainsKey(Achievements.ID.COMPLETE_20_LEVELS));
			Assert.False(Achievements.unlocked.ContainsKey(Achievements.ID.COMPLETE_40_LEVELS));

			// A replay counts nothing and leaves the opened next level as it is.
			PlayerPrefs.SetInt("level_" + path[1], 2);
			Assert.False(LevelSelectUI.CompleteLevel(path[0], 0));
			Assert.Equal(20, PlayerPrefs.GetInt("tracking_levels_completed"));
			Assert.Equal(2, PlayerPrefs.GetInt("level_" + path[1]));

			// Skippable: not completed and not the last.
			Assert.True(LevelSelectUI.Skippable(path[1], 1));
			Assert.False(LevelSelectUI.Skippable(path[0], 0));
			Assert.False(LevelSelectUI.Skippable(path[last], last));

			// The last level with others still open does not end the game.
			Assert.False(LevelSelectUI.CompleteLevel(path[last], last));
			Assert.True(Achievements.unlocked.ContainsKey(Achievements.ID.COMPLETE_LAST_LEVEL));
			Assert.False(Achievements.unlocked.ContainsKey(Achievements.ID.COMPLETE_ALL_LEVELS));
			for (int i = 2; i < last; i++) {
				PlayerPrefs.SetInt("level_" + path[i], 3);
			}
			// Completing the path on another level than the last does not end it either.
			Assert.False(LevelSelectUI.CompleteLevel(path[1], 1));
			Assert.True(Achievements.unlocked.ContainsKey(Achievements.ID.COMPLETE_ALL_LEVELS));
			Assert.True(LevelSelectUI.CompleteLevel(path[last], last));
			Assert.Empty(EngineHost.exceptions);
		}
	}
}
