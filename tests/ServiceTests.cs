/*
 * These tests give the game its config and image files through ConfigServer.files, keyed by URL
 * path. They read what the game asked the host for from AndroidHostMain.calls. Downloads finish in
 * real time, so Pump steps frames against a wall-clock limit rather than a frame count. Ads tests
 * build XML configs and count displayInterstitial calls over restarts. Cross-promotion tests set
 * PlayerPrefs before Intro loads and then read CrossPromotion.instance. The achievement test runs
 * two fixtures one after the other, carrying the prefs file across as a new session.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Sound, achievements, ads, cross-promotion and the host's billing callbacks.
/// Config files are served by ConfigServer; the host's calls are read from AndroidHostMain.calls.
/// </summary>
public class ServiceTests : IDisposable {

	/// <summary>
	/// Paths the game requests from ConfigServer. SLOT_URL is the base of each slot's link, with
	/// the slot name added on.
	/// </summary>
	const string ADS = "/dev/greenninja/admob_config.xml";
	const string PROMO = "/interchange/crosspromotion/xml/";
	const string IMAGE = "/img/slot.png";
	const string SLOT_URL = "http://game.example/slot";

	/// <summary>
	/// xUnit makes a new instance for each test, so every test starts with nothing served and no
	/// hits counted.
	/// </summary>
	public ServiceTests() {
		ConfigServer.files.Clear();
		ConfigServer.hits.Clear();
	}

	public void Dispose() {
		ConfigServer.files.Clear();
	}

	/// <summary>
	/// Steps frames, waiting for downloads in real time, until done is true; at most 10 s.
	/// </summary>
	static bool Pump(GameFixture game, Func<bool> done) {
		// The limit is 10 seconds of wall time, not frames. A millisecond passes between frames
		// while downloads finish.
		Stopwatch watch = Stopwatch.StartNew();
		while (!done()) {
			if (watch.ElapsedMilliseconds > 10000) {
				return false;
			}
			game.Step();
			Thread.Sleep(1);
		}
		return true;
	}

	/// <summary>
	/// Counts only calls whose text matches exactly, arguments included.
	/// </summary>
	static int Calls(string call) {
		return AndroidHostMain.calls.FindAll(c => c == call).Count;
	}

	static void Serve(string path, string text) {
		// Replaces any file already served at that path.
		ConfigServer.files[path] = System.Text.Encoding.UTF8.GetBytes(text);
	}

	// ---- sound ----

	[Fact]
	public void SoundQueueKeepsTheLoudestOfAGroupAndSfxMuteSparesTheMusic() {
		using (GameFixture game = new GameFixture()) {
			game.Load("Intro");
			game.Step();
			List<string> shots = SoundManager.sfxChannel.oneShots;
			// The three sounds share the group "hit-target", and only the loudest, 0.7, plays. The
			// ungrouped gong plays after it.
			SoundManager.QueueSound("hit-target1", 0.4f, "hit-target");
			SoundManager.QueueSound("hit-target2", 0.7f, "hit-target");
			SoundManager.QueueSound("hit-target3", 0.5f, "hit-target");
			SoundManager.QueueSound("gong");
			SoundManager.PlayQueue();
			Assert.Equal(new[] { "hit-target2", "gong" }, shots);

			SoundManager.PlayMusic("green ninja intro");
			SoundManager.PlayLoop("fast1", 0.5f);
			AudioSource music = SoundManager.playing["green ninja intro"].source;
			AudioSource loop = SoundManager.playing["fast1"].source;
			// Muting effects stops the loop but leaves the music playing.
			SoundManager.ToggleSFX();
			Assert.False(loop.isPlaying);
			Assert.True(music.isPlaying);
			// What is asked while muted is dropped, not played later.
			SoundManager.QueueSound("gong");
			SoundManager.PlayQueue();
			SoundManager.PlaySound("whoosh");
			SoundManager.ToggleSFX();
			SoundManager.PlayQueue();
			// Still two: the gong and whoosh asked for while muted never play.
			Assert.Equal(2, shots.Count);
			Assert.True(loop.isPlaying);
			// Unmuted, the loop resumes at its own volume of 0.5 scaled by masterVolume.
			Assert.Equal(0.5f * SoundManager.masterVolume, loop.volume);

			// A faded change of music fades the old one out and frees its channel.
			SoundManager.PlayMusic("green ninja main", 0.05f);
			game.Step(30);
			Assert.False(music.isPlaying);
			Assert.False(SoundManager.playing.ContainsKey("green ninja intro"));
			Assert.Equal(SoundManager.masterVolume, SoundManager.playing["green ninja main"].source.volume);
			// The intro's channel is freed by the fade, leaving three channels taken.
			Assert.Equal(SoundManager.TOTAL_CHANNELS - 3, SoundManager.freeChannels.Count);
			Assert.Empty(EngineHost.exceptions);
		}
	}

	// ---- achievements ----

	[Fact]
	public void AnUnlockReachesTheHostOnceAndTrackedCountsOutliveARestart() {
		string prefs;
		using (GameFixture game = new GameFixture("Android")) {
			game.PlayLevel("level-first");
			// Winning the same level twice in one session reaches the host once and counts one
			// completed level.
			game.WinFirstLevel();
			Assert.True(game.Click("retryButton"));
			Assert.True(game.StepUntilScene("Main", 200));
			game.WinFirstLevel();
			Assert.Equal(1, Calls("reportAchievement(GOOGLE_ACHIEVEMENT_ID_FIVE_OR_LESS)"));
			Assert.Equal(1, PlayerPrefs.GetInt("tracking_levels_completed"));
			Assert.Empty(EngineHost.exceptions);
			prefs = File.ReadAllText(game.prefsPath);
		}
		// A new run as IPhonePlayer with the first run's prefs.
		using (GameFixture game = new GameFixture("IPhonePlayer")) {
			File.WriteAllText(game.prefsPath, prefs);
			game.PlayLevel("level-first");
			game.WinFirstLevel();
			// A new session reports again, with the iOS id off Android.
			Assert.Equal(1, Calls("reportAchievement(IOS_ACHIEVEMENT_ID_FIVE_OR_LESS)"));
			// Completing a second, different level raises the saved count to 2.
			LevelSelectUI.CompleteLevel("level-stack", 1);
			Assert.Equal(2, PlayerPrefs.GetInt("tracking_levels_completed"));
			Assert.Empty(EngineHost.exceptions);
		}
	}

	// ---- ads ----

	/// <summary>
	/// Serves the ads config (forceCrossPromotion in the android config marks that it was read,
	/// from session 1 on), opens the first level and waits until the config is read.
	/// </summary>
	static GameFixture AdsGame(string configs, string platform = "Android") {
		GameFixture game = new GameFixture(platform);
		// Set before the level opens, so the ads config is read for session 1.
		PlayerPrefs.SetInt("sessionNumber", 1);
		Serve(ADS, "<ads>" + configs + "</ads>");
		game.PlayLevel("level-first");
		// Only the android config built with the forceCrossPromotion flag sets it, so this waits
		// until that config has been read.
		Assert.True(Pump(game, () => AdsManager.instance.forceCrossPromotion));
		return game;
	}

	static string Android(string body) {
		// Adds the flag that AdsGame waits on after the given body.
		return "<config platform=\"android\">" + body + "<forceCrossPromotion>true</forceCrossPromotion></config>";
	}

	/// <summary>
	/// R in the level, then frames until its transition has ended and a due ad was shown.
	/// </summary>
	static void Restart(GameFixture game) {
		// R starts a restart. The loop waits up to 300 frames for its transition to end, then
		// gives two frames for a due ad to be asked for.
		game.Press(KeyCode.R);
		for (int i = 0; i < 300 && TransitionCanvas.current != null; i++) {
			game.Step();
		}
		game.Step(2);
	}

	[Fact]
	public void InterstitialIsAskedAtTheEndOfAGame() {
		using (GameFixture game = AdsGame(Android("<start>0</start><frequency>1</frequency>"))) {
			// With start 0 and frequency 1, the first restart asks for an ad.
			Restart(game);
			Assert.Equal(1, Calls("displayInterstitial()"));
			// Ending a game by winning and retrying asks for the second.
			game.WinFirstLevel();
			Assert.True(game.Click("retryButton"));
			Assert.True(game.StepUntilScene("Main", 200));
			Assert.Equal(2, Calls("displayInterstitial()"));
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Theory]
	// The entries of the highest session not above the current one: from game 0, every 2nd.
	[InlineData("Android", "<start session=\"0\">5</start><frequency session=\"0\">9</frequency><start session=\"1\">0</start><frequency session=\"1\">2</frequency><frequency session=\"2\">1</frequency>", "", 0, 2)]
	// Time based: once the start's whole seconds have passed, one ad, then none for 2 seconds.
	[InlineData("Android", "<mode>time</mode><start>0</start><frequency>2</frequency>", "", 1000, 1)]
	[InlineData("Android", "<enabled>false</enabled><start>0</start><frequency>1</frequency>", "", 0, 0)]
	// The other platform's config is skipped: the defaults, from game 2, every 3rd.
	[InlineData("Android", "", "<start>0</start><frequency>1</frequency>", 0, 1)]
	[InlineData("IPhonePlayer", "<start>0</start><frequency>1</frequency>", "<start>5</start>", 0, 3)]
	public void AdsConfigSetsWhenInterstitialsShowOverThreeRestarts(string platform, string own, string other, int waitMs, int ads) {
		// The platform's own config is named first and carries the flag. The other platform's
		// config comes second.
		string[] names = platform == "Android" ? new[] { "android", "ios" } : new[] { "ios", "android" };
		string configs = "<config platform=\"" + names[0] + "\">" + own + "<forceCrossPromotion>true</forceCrossPromotion></config>"
			+ "<config platform=\"" + names[1] + "\">" + other + "</config>";
		using (GameFixture game = AdsGame(configs, platform)) {
			// The real wait before the restarts is what time mode measures.
			Thread.Sleep(waitMs);
			for (int i = 0; i < 3; i++) {
				Restart(game);
			}
			Assert.Equal(ads, Calls("displayInterstitial()"));
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void RemoveAdsCallbackStopsAdsAndPricesFetchedIsHeard() {
		using (GameFixture game = AdsGame(Android("<start>0</start><frequency>1</frequency>"))) {
			// The object that receives the host's callbacks. SendMessage runs its methods by name.
			GameObject services = GameObject.Find(AndroidHostMain.CALLBACK_OBJECT);
			string output = GameFixture.Capture(() => {
				services.SendMessage("PricesFetched", "remove_ads:0.99");
				services.SendMessage("RemoveAds");
			});
			Assert.Contains("Prices fetched = remove_ads:0.99", output);
			Assert.Equal("true", PlayerPrefs.GetString("AdsRemoved"));
			Assert.Equal(1, Calls("trackEvent(IAP, AdsRemoved, null)"));
			// The count of loadAds calls is taken before the restart. After it, no interstitial
			// was asked for and no further loadAds call was made.
			int loads = AndroidHostMain.calls.FindAll(c => c.StartsWith("loadAds(")).Count;
			Restart(game);
			Assert.Equal(0, Calls("displayInterstitial()"));
			Assert.Equal(loads, AndroidHostMain.calls.FindAll(c => c.StartsWith("loadAds(")).Count);
			Assert.Empty(EngineHost.exceptions);
		}
	}

	// ---- cross-promotion ----

	static void ServePromo(string attributes, string slots) {
		// The body the game reads from PROMO, with the attributes and slots given by each test.
		Serve(PROMO, "<xml><crossPromotion " + attributes + "><slots>" + slots + "</slots></crossPromotion></xml>");
	}

	static string Slot(string name) {
		// The image link's path is IMAGE, so the file served there answers it.
		return "<slot image=\"http://www.ralnozo.example" + IMAGE + "\" url=\"" + SLOT_URL + name + "\"/>";
	}

	[Theory]
	[InlineData("frame", true)]
	[InlineData("closeButton", false)]
	public void TitleShowsTheSlotInThePopupUntilItIsTappedOrClosed(string button, bool opens) {
		using (GameFixture game = new GameFixture("Android")) {
			ServePromo("frequency=\"1\" start=\"0\"", Slot("/a"));
			// Any PNG works as the slot image. This one is read from the test build's output
			// folder.
			ConfigServer.files[IMAGE] = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources/Textures/numbers/numbers_0.png"));
			game.Load("Intro");
			// Intro runs until Title is showing with the pop-up visible, which needs both files
			// downloaded.
			Assert.True(Pump(game, () => game.Scene == "Title" && CrossPromotionPopup.visible));
			Canvas canvas = GameObject.Find("CrossPromotionPopup").GetComponent<Canvas>();
			Assert.True(canvas.enabled);
			// The title's buttons are behind it.
			Assert.False(game.Click("cogButton"));
			// Standard output is captured because an opened link is only printed.
			string output = GameFixture.Capture(() => Assert.True(game.Click(button)));
			Assert.Equal(opens, output.Contains("open URL: " + SLOT_URL + "/a"));
			// After 30 frames the pop-up is gone, the cog can be tapped again and opens Settings.
			game.Step(30);
			Assert.False(CrossPromotionPopup.visible || canvas.enabled);
			Assert.True(game.Click("cogButton"));
			Assert.True(game.StepUntilScene("Settings", 200));
			// Once a session.
			game.Load("Title");
			game.Step(5);
			Assert.False(CrossPromotionPopup.visible);
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Theory]
	// session, start, frequency, hours since the counter's reset (-1: never), slot shown (-1: none), counter saved
	[InlineData(0, 1, 1, -1, -1, 0)]
	[InlineData(2, 1, 2, -1, -1, 0)]
	[InlineData(3, 1, 2, 1, 1, 1)]
	[InlineData(3, 1, 2, 30, 0, 0)]
	public void CrossPromotionPicksTheSlotBySessionAndRollingCounter(int session, int start, int frequency, int hours, int slot, int counter) {
		using (GameFixture game = new GameFixture()) {
			// Seconds counted from a fixed UTC reference. The last session time is set that many
			// hours earlier than now.
			int now = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc)).TotalSeconds;
			PlayerPrefs.SetInt("crossPromotionSessionNumber", session);
			// The rolling counter starts at 0 in every case.
			PlayerPrefs.SetInt("crossPromotionRollingCounter", 0);
			if (hours >= 0) {
				PlayerPrefs.SetInt("crossPromotionLastSessionTime", now - hours * 3600);
			}
			// Two slots, the second inside more, and a reset of 24. With session 3, start 1 and
			// frequency 2, an hour since the reset shows slot 1 and saves 1, while 30 hours shows
			// slot 0 and leaves 0.
			ServePromo("frequency=\"" + frequency + "\" start=\"" + start + "\" reset=\"24\"", Slot("/0") + "<more>" + Slot("/1") + "</more>");
			game.Load("Intro");
			// Waits until both slots are loaded as units before reading the choice.
			Assert.True(Pump(game, () => CrossPromotion.instance.units.Count == 2));
			AdUnit shown = CrossPromotion.instance.popupAd;
			Assert.Equal(slot < 0 ? null : SLOT_URL + "/" + slot, shown == null ? null : shown.url);
			Assert.Equal(counter, PlayerPrefs.GetInt("crossPromotionRollingCounter"));
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void NoPopupWithoutAConfigOrASlotImage(bool config) {
		using (GameFixture game = new GameFixture("Android")) {
			if (config) {
				ServePromo("frequency=\"1\" start=\"0\"", Slot("/a"));
			}
			// With a config, the wait is for the image path to be hit at least twice. Without one,
			// it is for the config path to be hit once.
			string awaited = config ? IMAGE : PROMO;
			int n;
			game.Load("Intro");
			Assert.True(Pump(game, () => game.Scene == "Title" && ConfigServer.hits.TryGetValue(awaited, out n) && n >= (config ? 2 : 1)));
			// 20 more frames with short real waits let any late response arrive before the pop-up
			// is checked.
			for (int i = 0; i < 20; i++) {
				game.Step();
				Thread.Sleep(5);
			}
			Assert.False(CrossPromotionPopup.visible);
			// The cog taking the tap shows that nothing covers Title.
			Assert.True(game.Click("cogButton"));
			Assert.Empty(EngineHost.exceptions);
		}
	}
}
