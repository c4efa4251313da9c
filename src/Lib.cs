/*
 * Holds the game's Inspector-assigned sprites, prefabs and UI references in one shared component
 * and builds the player's animation table from them. Init must be called with the scene's instance
 * before anything reads Lib.inst or playerScenes, because it stores that instance and only then
 * fills the table. Each table entry wraps one sprite array. Several entries reuse one array with a
 * rotation or mirror transform instead of separate art.
 */
using UnityEngine;
using System.Collections.Generic;

public class Lib : MonoBehaviour {

	void OnInspectorGUI() {
		Debug.Log("inspected");
	}

	[Header("Sprites")]
	public List<Sprite> walls;
	public List<Sprite> poleVert, poleHoriz, poleCaps, breakWalls, breakWallDebris, backgroundTiles, telePots, poleEnds, breakRockDebris, pathTargetDebris, throwTargetDebris, bambooEdges, pathSpikesDebris, pathDots, pushWallTrack;
	[Space(4)]
	public Sprite cloudsScroll, fogScroll, pagodaBack, fogOverlay, pushWall, blank;

	[Header("Prefabs")]
	public GameObject playerPrefab;
	public GameObject targetPrefab, pathTargetPrefab, kickTargetPrefab, hopTargetPrefab, throwTargetPrefab;
	public GameObject groundPrefab;
	public GameObject impactPrefab, springPrefab, trapDoorPrefab, pathSpikesPrefab, rockPrefab, breakRockPrefab, splatPrefab, ghostSwitchPrefab, ghostSwitchFacePrefab, ghostWallPrefab;
	public GameObject breakWallPrefab, breakWallFxPrefab, breakWallTapFxPrefab, pathSpikesFxPrefab, flamePrefab, teflonPrefab, flameWallPrefab;
	public List<GameObject> stickyWalls;
	public GameObject hopChargeFx;
	public GameObject throwSpikesPrefab, throwSpikesFxPrefab, hitTargetFxPrefab, targetWallFxPrefab, hitBarrelFxPrefab, teflonFxPrefab;

	[Header("Player Anims")]
	public Sprite[] holdUp;
	public Sprite[] holdRight;
	public Sprite[] holdDown;
	public Sprite[] holdLeft;
	public Sprite[] flyUp;
	public Sprite[] flyRight;
	public Sprite[] flyDown;
	public Sprite[] flyLeft;
	public Sprite[] reboundUp;
	public Sprite[] reboundRight;
	public Sprite[] reboundDown;
	public Sprite[] reboundLeft;
	public Sprite[] winUp;
	public Sprite[] winRight;
	public Sprite[] winDown;
	public Sprite[] winLeft;
	public Sprite[] winLoopUp;
	public Sprite[] winLoopRight;
	public Sprite[] winLoopDown;
	public Sprite[] winLoopLeft;
	public Sprite[] chargeUp;
	public Sprite[] chargeUpRight;
	public Sprite[] chargeUpLeft;
	public Sprite[] chargeRight;
	public Sprite[] chargeRightUp;
	public Sprite[] chargeRightDown;
	public Sprite[] chargeDown;
	public Sprite[] chargeDownRight;
	public Sprite[] chargeDownLeft;
	public Sprite[] chargeLeft;
	public Sprite[] chargeLeftUp;
	public Sprite[] chargeLeftDown;
	public Sprite[] landUp;
	public Sprite[] landRight;
	public Sprite[] landDown;
	public Sprite[] landLeft;
	public Sprite[] fallDown;
	public Sprite[] poleHold;
	public Sprite[] stuck;
	public Sprite[] holdBarrelRight;
	public Sprite[] holdBarrelDown;
	public Sprite[] holdBarrelLeft;
	public Sprite[] death;
	public Sprite[] scootchRightUp, scootchRightDown, scootchDownLeft, scootchDownRight, scootchUpLeft, scootchUpRight, flail;

	/// <summary>
	/// Built only by Init, so it is null until Init runs. Lookups use the string keys defined
	/// there, and an unknown key throws KeyNotFoundException.
	/// </summary>
	[HideInInspector] public Dictionary<string, AnimScene> playerScenes;

	[Header("UI")]
	public GameObject gameCogPopUp;
	public GameObject transitionCanvas, pauseTint;
	public Sprite skipButtonDisabled;
	public Font font;

	/// <summary>
	/// Assigned only in Init and null before that call.
	/// </summary>
	public static Lib inst;

	/// <summary>
	/// Assigns the static instance first because the dictionary initializer below reads every
	/// sprite array through inst. Calling it again rebuilds playerScenes from the instance's
	/// current arrays and replaces the earlier table.
	/// </summary>
	public static void Init(Lib _inst) {
		inst = _inst;

		// Each transform table holds a single Trans under key 0 and is passed as the third
		// AnimScene argument; scenes given null there get no transform. The four stuck scenes
		// share one sprite array and differ only by this table: Z rotation 180 for stuckUp, 90 for
		// stuckRight, -90 for stuckLeft, and none for stuckDown.
		Dictionary<int, Trans> upsideDown = new Dictionary<int, Trans>();
			Trans t = new Trans();
			t.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
			upsideDown.Add(0, t);
		Dictionary<int, Trans> rightWall = new Dictionary<int, Trans>();
			Trans t1 = new Trans();
			t1.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
			rightWall.Add(0, t1);
		Dictionary<int, Trans> leftWall = new Dictionary<int, Trans>();
			Trans t2 = new Trans();
			t2.localRotation = Quaternion.Euler(new Vector3(0, 0, -90));
			leftWall.Add(0, t2);
		// This local dictionary is a horizontal mirror (X scale -1) and is distinct from the
		// sprite array field inst.scootchUpLeft that the scootchUpLeft scene uses. It turns the
		// scootchRightUp and scootchRightDown art into the scootchLeftUp and scootchLeftDown
		// scenes.
		Dictionary<int, Trans> scootchUpLeft = new Dictionary<int, Trans>();
			Trans t3 = new Trans();
			t3.localScale = new Vector3(-1, 1, 1);
			scootchUpLeft.Add(0, t3);

		// The fourth argument, where not null, is another key of this same table: winUp names
		// winLoopUp, landUp names holdUp, and stuckUp names landUp. Renaming a key therefore means
		// updating those strings too. Every entry passing false as the second argument names such
		// a key, except death. The fifth argument gives scenes shared labels such as hold, fly
		// (also used by rebound) and charge, and is empty for fallDown, poleHold, death and flail.
		inst.playerScenes = new Dictionary<string, AnimScene>() {
			{"holdUp", new AnimScene(inst.holdUp, true, null, null, "hold")},
			{"holdRight", new AnimScene(inst.holdRight, true, null, null, "hold")},
			{"holdDown", new AnimScene(inst.holdDown, true, null, null, "hold")},
			{"holdLeft", new AnimScene(inst.holdLeft, true, null, null, "hold")},
			{"flyUp", new AnimScene(inst.flyUp, true, null, null, "fly")},
			{"flyRight", new AnimScene(inst.flyRight, true, null, null, "fly")},
			{"flyDown", new AnimScene(inst.flyDown, true, null, null, "fly")},
			{"flyLeft", new AnimScene(inst.flyLeft, true, null, null, "fly")},
			{"reboundUp", new AnimScene(inst.reboundUp, true, null, null, "fly")},
			{"reboundRight", new AnimScene(inst.reboundRight, true, null, null, "fly")},
			{"reboundDown", new AnimScene(inst.reboundDown, true, null, null, "fly")},
			{"reboundLeft", new AnimScene(inst.reboundLeft, true, null, null, "fly")},
			{"winUp", new AnimScene(inst.winUp, false, null, "winLoopUp", "hold")},
			{"winRight", new AnimScene(inst.winRight, false, null, "winLoopRight", "hold")},
			{"winDown", new AnimScene(inst.winDown, false, null, "winLoopDown", "hold")},
			{"winLeft", new AnimScene(inst.winLeft, false, null, "winLoopLeft", "hold")},
			{"winLoopUp", new AnimScene(inst.winLoopUp, true, null, null, "hold")},
			{"winLoopRight", new AnimScene(inst.winLoopRight, true, null, null, "hold")},
			{"winLoopDown", new AnimScene(inst.winLoopDown, true, null, null, "hold")},
			{"winLoopLeft", new AnimScene(inst.winLoopLeft, true, null, null, "hold")},
			{"chargeUp", new AnimScene(inst.chargeUp, true, null, null, "charge")},
			{"chargeUpRight", new AnimScene(inst.chargeUpRight, true, null, null, "charge")},
			{"chargeUpLeft", new AnimScene(inst.chargeUpLeft, true, null, null, "charge")},
			{"chargeRight", new AnimScene(inst.chargeRight, true, null, null, "charge")},
			{"chargeRightUp", new AnimScene(inst.chargeRightUp, true, null, null, "charge")},
			{"chargeRightDown", new AnimScene(inst.chargeRightDown, true, null, null, "charge")},
			{"chargeDown", new AnimScene(inst.chargeDown, true, null, null, "charge")},
			{"chargeDownRight", new AnimScene(inst.chargeDownRight, true, null, null, "charge")},
			{"chargeDownLeft", new AnimScene(inst.chargeDownLeft, true, null, null, "charge")},
			{"chargeLeft", new AnimScene(inst.chargeLeft, true, null, null, "charge")},
			{"chargeLeftUp", new AnimScene(inst.chargeLeftUp, true, null, null, "charge")},
			{"chargeLeftDown", new AnimScene(inst.chargeLeftDown, true, null, null, "charge")},
			{"landUp", new AnimScene(inst.landUp, false, null, "holdUp", "land")},
			{"landRight", new AnimScene(inst.landRight, false, null, "holdRight", "land")},
			{"landDown", new AnimScene(inst.landDown, false, null, "holdDown", "land")},
			{"landLeft", new AnimScene(inst.landLeft, false, null, "holdLeft", "land")},
			{"fallDown", new AnimScene(inst.fallDown, true, null, null, "")},
			{"poleHold", new AnimScene(inst.poleHold, true, null, null, "")},
			{"stuckUp", new AnimScene(inst.stuck, false, upsideDown, "landUp", "stuck")},
			{"stuckRight", new AnimScene(inst.stuck, false, rightWall, "landRight", "stuck")},
			{"stuckDown", new AnimScene(inst.stuck, false, null, "landDown", "stuck")},
			{"stuckLeft", new AnimScene(inst.stuck, false, leftWall, "landLeft", "stuck")},
			{"holdBarrelRight", new AnimScene(inst.holdBarrelRight, true, null, null, "holdBarrel")},
			{"holdBarrelDown", new AnimScene(inst.holdBarrelDown, true, null, null, "holdBarrel")},
			{"holdBarrelLeft", new AnimScene(inst.holdBarrelLeft, true, null, null, "holdBarrel")},
			{"death", new AnimScene(inst.death, false, null, null, "")},
			{"scootchUpRight", new AnimScene(inst.scootchUpRight, false, null, "holdUp", "scootch")},
			{"scootchUpLeft", new AnimScene(inst.scootchUpLeft, false, null, "holdUp", "scootch")},
			{"scootchRightUp", new AnimScene(inst.scootchRightUp, false, null, "holdRight", "scootch")},
			{"scootchRightDown", new AnimScene(inst.scootchRightDown, false, null, "holdRight", "scootch")},
			{"scootchDownRight", new AnimScene(inst.scootchDownRight, false, null, "holdDown", "scootch")},
			{"scootchDownLeft", new AnimScene(inst.scootchDownLeft, false, null, "holdDown", "scootch")},
			{"scootchLeftUp", new AnimScene(inst.scootchRightUp, false, scootchUpLeft, "holdLeft", "scootch")},
			{"scootchLeftDown", new AnimScene(inst.scootchRightDown, false, scootchUpLeft, "holdLeft", "scootch")},
			{"flail", new AnimScene(inst.flail, true, null, null, "")}
		};

		// Reverse-direction charge keys are aliases, so chargeUpDown resolves to the value stored
		// under chargeUp, and so on. They must come after the initializer because they read
		// entries it creates; the indexer adds the new keys.
		inst.playerScenes["chargeUpDown"] 		= inst.playerScenes["chargeUp"];
		inst.playerScenes["chargeRightLeft"] 	= inst.playerScenes["chargeRight"];
		inst.playerScenes["chargeDownUp"] 		= inst.playerScenes["chargeDown"];
		inst.playerScenes["chargeLeftRight"] 	= inst.playerScenes["chargeLeft"];
	}
}
