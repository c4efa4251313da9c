/*
 * Builds the eight scenes in code and registers them with EngineHost; Program.Main calls Register
 * before loading Intro. Each builder makes a main camera, then a root canvas holding the screen's
 * UI component, and fills that component's fields with images, buttons and prefab templates made
 * by Build. Each button is wired by method name to the UI, the GameController or a pop-up, or left
 * unwired. Main also fills a Lib with blank sprite lists, frame arrays and sprite prefabs. Only
 * Intro marks an object to survive scene loads.
 */
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The eight scenes, built as their scene files held them: a main camera, the screen's UI class
/// with its serialized fields set, objects named after the field that holds them, and each button
/// wired to the method it stands for.
/// </summary>
public static class Scenes {

	/// <summary>
	/// Full-screen images use W by H, which matches the camera's height, since MainCamera sets
	/// orthographicSize to half of CameraControl.HEIGHT.
	/// </summary>
	public const int W = CameraControl.WIDTH;
	public const int H = CameraControl.HEIGHT;

	/// <summary>
	/// These names must match the strings passed to Application.LoadLevel and LoadLevelAsync
	/// exactly, because CanStreamedLevelBeLoaded checks EngineHost.scenes for them.
	/// </summary>
	public static void Register() {
		EngineHost.RegisterScene("Intro", Intro);
		EngineHost.RegisterScene("Title", Title);
		EngineHost.RegisterScene("LevelSelect", LevelSelect);
		EngineHost.RegisterScene("Main", Main);
		EngineHost.RegisterScene("Win", Win);
		EngineHost.RegisterScene("Fail", Fail);
		EngineHost.RegisterScene("Congrats", Congrats);
		EngineHost.RegisterScene("Settings", Settings);
	}

	/// <summary>
	/// Also holds the objects kept for the whole run; the host's callbacks reach GameServices by
	/// its name.
	/// </summary>
	static void Intro() {
		MainCamera();
		IntroUI ui = Canvas<IntroUI>("IntroUI");
		Transform t = ui.transform;
		ui.transitionCanvas = TransitionPrefab();
		ui.backing = Img("backing", t, W, H);
		// The size is 96 by 24, not the default BUTTON square.
		ui.ralnozoButton = Btn("ralnozoButton", t, ui, "OnPressRalnozo", 96, 24);

		// AdsManager and CrossPromotion are root objects but are not passed to DontDestroyOnLoad
		// here, so only GameServices is kept.
		Obj("AdsManager", null).AddComponent<AdsManager>();
		Obj("CrossPromotion", null).AddComponent<CrossPromotion>();
		// The name must stay "GameServices": AndroidHostMain finds CALLBACK_OBJECT by name and
		// sends VideoWatched to it, so both listeners have to sit on this one object.
		GameObject services = Obj("GameServices", null);
		services.AddComponent<IcentivizedAdListener>();
		services.AddComponent<InAppPurchaseListener>();
		// Without this, the next scene load would take the object away, and showRewardedVideo
		// would find nothing to message.
		Object.DontDestroyOnLoad(services);
	}

	static void Title() {
		MainCamera();
		TitleUI ui = Canvas<TitleUI>("TitleUI");
		Transform t = ui.transform;
		ui.transitionCanvas = TransitionPrefab();
		ui.backing = Img("backing", t, W, H);
		ui.anim = Img("anim", t, 240, 200);
		// SpriteMovie sits on the anim image's own object, and its four frames are 240 by 200, the
		// same size as the image.
		ui.movie = ui.anim.gameObject.AddComponent<SpriteMovie>();
		ui.movie.frames = Frames(4, 240, 200);
		ui.cogButton = Btn("cogButton", t, ui, "OpenSettings");
		ui.playButton = Btn("playButton", t, ui, "PlayGame", 96, 32);
		// No method is passed, so Build adds no persistent listener to this button.
		ui.googleServicesButton = Btn("googleServicesButton", t);
		ui.copyright = Img("copyright", t, 200, 8);
		ui.popUpHolder = Obj("popUpHolder", t);

		Button achievements = Btn("achievementsButton", t);
		// AchievementsButton gets the button it sits on and two separate 32 by 32 sprites for its
		// off and on looks.
		AchievementsButton ab = achievements.gameObject.AddComponent<AchievementsButton>();
		ab.button = achievements;
		ab.buttonOff = Spr(BUTTON, BUTTON);
		ab.buttonOn = Spr(BUTTON, BUTTON);

		// Its own canvas over the title; while it shows, the title's raycaster (otherUI) is off.
		CrossPromotionPopup popup = Canvas<CrossPromotionPopup>("CrossPromotionPopup");
		Transform p = popup.transform;
		// This works only because the TitleUI canvas was built first: Build.Canvas already put a
		// GraphicRaycaster on ui's object.
		popup.otherUI = ui.GetComponent<GraphicRaycaster>();
		popup.canvas = popup.GetComponent<Canvas>();
		popup.overlay = Img("overlay", p, W, H);
		popup.frame = Btn("frame", p, popup, "TapAd", 200, 150);
		// adTexture is a child of the frame button, so it moves with it, and both are 200 by 150.
		popup.adTexture = Img("adTexture", popup.frame.transform, 200, 150);
		popup.closeButton = Btn("closeButton", p, popup, "HidePopup");
	}

	static void LevelSelect() {
		MainCamera();
		LevelSelectUI ui = Canvas<LevelSelectUI>("LevelSelectUI");
		Transform t = ui.transform;
		// All of these sprites are 40 by 40, the same size as the level button prefab.
		ui.locked = Spr(40, 40);
		ui.completedUp = Sprs(3, 40, 40);
		ui.completedOver = Sprs(3, 40, 40);
		ui.buttonHolder = Obj("buttonHolder", t).transform;
		ui.backButton = Btn("backButton", t, ui, "OnPressBack");

		GameObject fx = Prefab("unlockFx");
		// The image and the Animator go on a child of the prefab that has the prefab's name, not
		// on the prefab root.
		Img("unlockFx", fx.transform, 64, 64).gameObject.AddComponent<Animator>();
		ui.unlockFxPrefab = fx;

		// LevelSelectUI names each clone by its level number: level1, level2, ...
		GameObject go = Prefab("levelButton");
		// With a null target and method, no listener is added; the button and its 40 by 40 image
		// are on the prefab root, where LevelButton also goes.
		Button button = BtnOn(go, null, null, 40, 40);
		LevelButton lb = go.AddComponent<LevelButton>();
		lb.button = button;
		lb.animator = go.AddComponent<Animator>();
		lb.num = Obj("num", go.transform).AddComponent<ImageNum>();
		ui.levelButtonPrefab = go;
	}

	/// <summary>
	/// The level: GameController with its Lib on one object, the camera it moves, and the GameUI
	/// canvas with the pop-up holder and the debug text.
	/// </summary>
	static void Main() {
		Camera cam = MainCamera();
		GameObject gcObj = Obj("GameController", null);
		// Lib is added and filled before GameController goes onto the same object.
		FillLib(gcObj.AddComponent<Lib>());
		GameController gc = gcObj.AddComponent<GameController>();
		gc.cam = cam;

		GameUI ui = Canvas<GameUI>("GameUI");
		Transform t = ui.transform;
		ui.canvasTransform = (RectTransform)t;
		ui.swipePlate = Img("swipePlate", t, W, H);
		ui.tutorialHolder = Obj("tutorialHolder", t).transform;
		ui.cogButton = Btn("cogButton", t, gc, "PauseGame");
		ui.resetButton = Btn("resetButton", t);
		// The scene passes TryAgain's fromPopUp as false.
		ui.resetButton.onClick.AddPersistentListener(gc, "TryAgain", false);
		ui.resetAnim = ui.resetButton.gameObject.AddComponent<Animator>();
		ui.resetAnim.enabled = false;
		// This keeps the sprite Build gave the button image, read while resetAnim is still
		// disabled.
		ui.resetUpFrame = ui.resetButton.image.sprite;
		ui.tutorialSwipePrefab = TutorialPrefab("tutorialSwipe");
		ui.tutorialKeysPrefab = TutorialPrefab("tutorialKeys");
		ui.debugInfo = Txt("debugInfo", t, W, 16);

		gc.gameUI = ui;
		// The controller and the UI share this one Text object.
		gc.debugInfo = ui.debugInfo;
		// The holder is a child of the GameUI canvas, but it is stored only on the controller.
		gc.popUpHolder = Obj("popUpHolder", t);
	}

	static GameObject TutorialPrefab(string name) {
		// FadeImages goes on the root, and the two images are its children: hint at 160 by 48 and
		// hand at 32 by 32.
		GameObject go = Prefab(name);
		go.AddComponent<FadeImages>();
		Img("hint", go.transform, 160, 48);
		Img("hand", go.transform, 32, 32);
		return go;
	}

	/// <summary>
	/// The pause pop-up, its buttons wired to the pop-up they belong to.
	/// </summary>
	static GameObject PausePopUpPrefab() {
		GameObject go = Prefab("gameCogPopUp");
		// The root carries its own 160 by 120 image behind the buttons, and each button calls the
		// PopUp, not the controller.
		ImgOn(go, 160, 120);
		PopUp popUp = go.AddComponent<PopUp>();
		popUp.resumeButton = Btn("resumeButton", go.transform, popUp, "OnPressResume");
		popUp.retryButton = Btn("retryButton", go.transform, popUp, "OnPressRetry");
		popUp.quitButton = Btn("quitButton", go.transform, popUp, "OnPressQuit");
		return go;
	}

	static void FillLib(Lib lib) {
		// Each list holds that many separate blank sprites, 24 by 24 unless sized otherwise;
		// debris sprites are 8 by 8. For example, walls has 80 entries, so an index of 80 or more
		// throws.
		lib.walls = Sprs(80);
		lib.poleVert = Sprs(3);
		lib.poleHoriz = Sprs(3);
		lib.poleCaps = Sprs(4);
		lib.breakWalls = Sprs(4);
		lib.breakWallDebris = Sprs(4, 8, 8);
		lib.backgroundTiles = Sprs(180);
		lib.telePots = Sprs(4);
		lib.poleEnds = Sprs(4);
		lib.breakRockDebris = Sprs(4, 8, 8);
		lib.pathTargetDebris = Sprs(4, 8, 8);
		lib.throwTargetDebris = Sprs(4, 8, 8);
		lib.bambooEdges = Sprs(4);
		lib.pathSpikesDebris = Sprs(4, 8, 8);
		lib.pathDots = Sprs(10);
		lib.pushWallTrack = Sprs(3);

		// The scrolling strips span the full width W at their own heights, while fogOverlay covers
		// the whole W by H.
		lib.cloudsScroll = Spr(W, 80);
		lib.fogScroll = Spr(W, 60);
		lib.pagodaBack = Spr(W, 200);
		lib.fogOverlay = Spr(W, H);
		lib.pushWall = Spr();
		lib.blank = Spr();

		lib.playerPrefab = SpritePrefab("player");
		lib.targetPrefab = SpritePrefab("target");
		lib.pathTargetPrefab = SpritePrefab("pathTarget");
		lib.kickTargetPrefab = SpritePrefab("kickTarget");
		lib.hopTargetPrefab = SpritePrefab("hopTarget");
		lib.throwTargetPrefab = SpritePrefab("throwTarget");
		// Unlike the sprite prefabs, ground gets a MeshRenderer and no Animator.
		lib.groundPrefab = Prefab("ground");
		lib.groundPrefab.AddComponent<MeshRenderer>();
		lib.impactPrefab = SpritePrefab("impact");
		lib.springPrefab = SpritePrefab("spring");
		lib.trapDoorPrefab = SpritePrefab("trapDoor");
		lib.pathSpikesPrefab = SpritePrefab("pathSpikes");
		lib.rockPrefab = SpritePrefab("rock");
		lib.breakRockPrefab = SpritePrefab("breakRock");
		lib.splatPrefab = SpritePrefab("splat");
		lib.ghostSwitchPrefab = SpritePrefab("ghostSwitch");
		lib.ghostSwitchFacePrefab = SpritePrefab("ghostSwitchFace");
		lib.ghostWallPrefab = SpritePrefab("ghostWall");
		lib.breakWallPrefab = SpritePrefab("breakWall");
		lib.breakWallFxPrefab = SpritePrefab("breakWallFx");
		lib.breakWallTapFxPrefab = SpritePrefab("breakWallTapFx");
		lib.pathSpikesFxPrefab = SpritePrefab("pathSpikesFx");
		lib.flamePrefab = SpritePrefab("flame");
		lib.teflonPrefab = SpritePrefab("teflon");
		lib.flameWallPrefab = SpritePrefab("flameWall");
		lib.stickyWalls = new System.Collections.Generic.List<GameObject>();
		// These are four separate prefabs that all have the same name.
		for (int i = 0; i < 4; i++) {
			lib.stickyWalls.Add(SpritePrefab("stickyWall"));
		}
		lib.hopChargeFx = SpritePrefab("hopChargeFx");
		lib.throwSpikesPrefab = SpritePrefab("throwSpikes");
		lib.throwSpikesFxPrefab = SpritePrefab("throwSpikesFx");
		lib.hitTargetFxPrefab = SpritePrefab("hitTargetFx");
		lib.targetWallFxPrefab = SpritePrefab("targetWallFx");
		lib.hitBarrelFxPrefab = SpritePrefab("hitBarrelFx");
		lib.teflonFxPrefab = SpritePrefab("teflonFx");

		// Frames() with no arguments gives three 24 by 24 sprites; death alone gets four.
		lib.holdUp = Frames(); lib.holdRight = Frames(); lib.holdDown = Frames(); lib.holdLeft = Frames();
		lib.flyUp = Frames(); lib.flyRight = Frames(); lib.flyDown = Frames(); lib.flyLeft = Frames();
		lib.reboundUp = Frames(); lib.reboundRight = Frames(); lib.reboundDown = Frames(); lib.reboundLeft = Frames();
		lib.winUp = Frames(); lib.winRight = Frames(); lib.winDown = Frames(); lib.winLeft = Frames();
		lib.winLoopUp = Frames(); lib.winLoopRight = Frames(); lib.winLoopDown = Frames(); lib.winLoopLeft = Frames();
		lib.chargeUp = Frames(); lib.chargeUpRight = Frames(); lib.chargeUpLeft = Frames();
		lib.chargeRight = Frames(); lib.chargeRightUp = Frames(); lib.chargeRightDown = Frames();
		lib.chargeDown = Frames(); lib.chargeDownRight = Frames(); lib.chargeDownLeft = Frames();
		lib.chargeLeft = Frames(); lib.chargeLeftUp = Frames(); lib.chargeLeftDown = Frames();
		lib.landUp = Frames(); lib.landRight = Frames(); lib.landDown = Frames(); lib.landLeft = Frames();
		lib.fallDown = Frames(); lib.poleHold = Frames(); lib.stuck = Frames();
		lib.holdBarrelRight = Frames(); lib.holdBarrelDown = Frames(); lib.holdBarrelLeft = Frames();
		lib.death = Frames(4);
		lib.scootchRightUp = Frames(); lib.scootchRightDown = Frames(); lib.scootchDownLeft = Frames();
		lib.scootchDownRight = Frames(); lib.scootchUpLeft = Frames(); lib.scootchUpRight = Frames();
		lib.flail = Frames();

		lib.gameCogPopUp = PausePopUpPrefab();
		// This transition prefab is separate from the ones Intro and Title store on their UIs.
		lib.transitionCanvas = TransitionPrefab();
		lib.pauseTint = Prefab("pauseTint");
		ImgOn(lib.pauseTint, W, H);
		lib.skipButtonDisabled = Spr(BUTTON, BUTTON);
		// Resources.Load returns null if there is no font asset at that path.
		lib.font = Resources.Load<Font>("arial");
	}

	static void Win() {
		MainCamera();
		WinUI ui = Canvas<WinUI>("WinUI");
		Transform t = ui.transform;
		ui.backing = Img("backing", t, W, H);
		ui.adBanner = Img("adBanner", t, 240, 48);
		ui.playButton = Btn("playButton", t, ui, "OnPressPlay", 64, 32);
		ui.retryButton = Btn("retryButton", t, ui, "OnPressRetry");
		ui.achievementsButton = Btn("achievementsButton", t, ui, "OnPressAchievements");
		ui.shareButton = Btn("shareButton", t, ui, "OnPressShare");
		ui.cogButton = Btn("cogButton", t, ui, "OnPressCog");
		ui.backButton = Btn("backButton", t, ui, "OnPressBack");
		ui.ralnozoButton = Btn("ralnozoButton", t, ui, "OnPressRalnozo", 96, 24);
		ui.removeAdsButton = Btn("removeAdsButton", t, ui, "OnPressRemoveAds", 96, 24);
		ui.ralnozoMobileButton = Btn("ralnozoMobileButton", t, ui, "OnPressGetMobile", 96, 24);
		// RollOverOut goes on the button objects themselves.
		ui.removeAdsOverOut = ui.removeAdsButton.gameObject.AddComponent<RollOverOut>();
		ui.ralnozoOverOut = ui.ralnozoButton.gameObject.AddComponent<RollOverOut>();
		// The banner's starting sprite is kept as adBannerButtons, and the two 240 by 48 sprites
		// below are separate from it.
		ui.adBannerButtons = ui.adBanner.sprite;
		ui.removeAdAdBanner = Spr(240, 48);
		ui.ralnozoAdBanner = Spr(240, 48);
	}

	static void Fail() {
		MainCamera();
		FailUI ui = Canvas<FailUI>("FailUI");
		Transform t = ui.transform;
		ui.backing = Img("backing", t, W, H);
		ui.achievementsButton = Btn("achievementsButton", t, ui, "OnPressAchievements");
		ui.shareButton = Btn("shareButton", t, ui, "OnPressShare");
		ui.retryButton = Btn("retryButton", t, ui, "OnPressRetry", 64, 32);
		ui.levelSelectButton = Btn("levelSelectButton", t, ui, "OnPressLevelSelect");
		// Awake gives the skip button its click when a skip is allowed.
		ui.skipButton = Btn("skipButton", t);
		ui.backButton = Btn("backButton", t, ui, "OnPressBack");
		ui.cogButton = Btn("cogButton", t, ui, "OnPressCog");
		// This blank sprite is separate from the image sprite that Build gave skipButton.
		ui.skipButtonDisabled = Spr(BUTTON, BUTTON);
	}

	static void Congrats() {
		MainCamera();
		CongratsUI ui = Canvas<CongratsUI>("CongratsUI");
		Transform t = ui.transform;
		ui.backing = Img("backing", t, W, H);
		ui.shareButton = Btn("shareButton", t, ui, "OnPressShare");
		ui.backButton = Btn("backButton", t, ui, "OnPressBack");
		// Only this builder sets a position; every other object stays at its parent's origin.
		ui.backButton.transform.localPosition = new Vector3(40, -100);
	}

	static void Settings() {
		MainCamera();
		SettingsUI ui = Canvas<SettingsUI>("SettingsUI");
		Transform t = ui.transform;
		ui.backing = Img("backing", t, W, H);
		// These buttons are 40 by 40, matching the on and off sprites set below.
		ui.musicButton = Btn("musicButton", t, ui, "OnPressMusicToggle", 40, 40);
		ui.sfxButton = Btn("sfxButton", t, ui, "OnPressSfxToggle", 40, 40);
		ui.restorePurchaseButton = Btn("restorePurchaseButton", t, ui, "OnPressRestorePurchase", 96, 24);
		ui.ralnozoButton = Btn("ralnozoButton", t, ui, "OnPressRalnozo", 96, 24);
		ui.backButton = Btn("backButton", t, ui, "OnPressBack");
		ui.musicOn = Spr(40, 40);
		ui.musicOff = Spr(40, 40);
		ui.sfxOn = Spr(40, 40);
		ui.sfxOff = Spr(40, 40);
	}
}
