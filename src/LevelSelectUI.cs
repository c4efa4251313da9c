using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Level select screen, and the level path behind it. The path is the list of level names in
/// LEVELS_PATH, one level per column; progress is saved per level as "level_" plus its name with
/// LevelButton's states (0 locked, 1 unlocking, 2 current, 3 completed).
/// </summary>
public class LevelSelectUI : MonoBehaviour {
	
	public const int GRID_COLUMNS = 5;
	public const float GRID_SPACING = 48;
	
	/// <summary>
	/// Level names in play order, each loaded from Resources/Levels. The first is the tutorial.
	/// </summary>
	public static string[] LEVELS_PATH = new string[] {
		"level-first",
		"level-stack",
		"level-flame",
		"level-break",
		"level-rock",
		"level-ghost",
		"level-push",
		"level-pots",
		"level-throw",
		"level-order",
		"level-teflon",
		"level-kick",
		"level-hop",
		"level-path"
	};
	public static Dictionary<string, TextAsset> LEVEL_LOOKUP;
	public static Dictionary<string, int> LEVEL_NUM_LOOKUP;
	public static int levelCount;
	/// <summary>
	/// Column of the level playing its unlock on this visit, -1 when none.
	/// </summary>
	public static int unlockedColumn = -1;
	public static LevelSelectUI inst;
	
	public Sprite locked;
	public List<Sprite> completedUp, completedOver;
	public GameObject unlockFxPrefab;
	public GameObject levelButtonPrefab;
	public Transform buttonHolder;
	public Button backButton;
	
	public static void InitLevels() {
		LEVEL_LOOKUP = new Dictionary<string, TextAsset>();
		LEVEL_NUM_LOOKUP = new Dictionary<string, int>();
		levelCount = LEVELS_PATH.Length;
		for (int i = 0; i < levelCount; i++) {
			string name = LEVELS_PATH[i];
			LEVEL_LOOKUP[name] = Resources.Load<TextAsset>("Levels/" + name);
			LEVEL_NUM_LOOKUP[name] = i + 1;
		}
	}
	
	public static bool Completed(string name) {
		return PlayerPrefs.GetInt("level_" + name, 0) == 3;
	}
	
	/// <summary>
	/// Saves the level as completed and starts the unlock of the next column's level if it is
	/// still locked. Returns true when the last level of the path is completed with every level
	/// before it, which ends the game.
	/// </summary>
	public static bool CompleteLevel(string name, int column) {
		// Only a first completion is counted, so replaying a level adds nothing.
		if (!Completed(name)) {
			PlayerPrefs.SetInt("level_" + name, 3);
			int count = Achievements.Track("levels_completed");
			if (count >= 20) {
				Achievements.Unlock(Achievements.ID.COMPLETE_20_LEVELS);
			}
			if (count >= 40) {
				Achievements.Unlock(Achievements.ID.COMPLETE_40_LEVELS);
			}
		}
		
		if (column + 1 < levelCount) {
			string nextName = LEVELS_PATH[column + 1];
			if (PlayerPrefs.GetInt("level_" + nextName, 0) == 0) {
				PlayerPrefs.SetInt("level_" + nextName, 1);
			}
		}
		
		bool last = column == levelCount - 1;
		if (last) {
			Achievements.Unlock(Achievements.ID.COMPLETE_LAST_LEVEL);
		}
		
		for (int i = 0; i < levelCount; i++) {
			if (!Completed(LEVELS_PATH[i])) {
				return false;
			}
		}
		Achievements.Unlock(Achievements.ID.COMPLETE_ALL_LEVELS);
		return last;
	}
	
	/// <summary>
	/// The last level can't be skipped, so the end of the game is always played.
	/// </summary>
	public static bool Skippable(string name, int column) {
		return !Completed(name) && column < levelCount - 1;
	}
	
	void Awake() {
		inst = this;
		CameraControl.SetCameraOrthographic();
		CameraControl.FitCameraSize(gameObject, 0);
		CameraControl.TuckToCorner(backButton.image, CameraControl.Corner.TL, 5);
		SoundManager.PlayMusic("green ninja intro", 0, true);
		
		backButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });
		
		// Buttons fill rows of GRID_COLUMNS from the top left, the grid centred on the holder.
		unlockedColumn = -1;
		int columns = Mathf.Min(GRID_COLUMNS, levelCount);
		int rows = (levelCount + GRID_COLUMNS - 1) / GRID_COLUMNS;
		for (int i = 0; i < levelCount; i++) {
			string name = LEVELS_PATH[i];
			GameObject go = Instantiate(levelButtonPrefab) as GameObject;
			// Named by its number, so each button can be told apart.
			go.name = "level" + LEVEL_NUM_LOOKUP[name];
			Transform t = go.transform;
			t.SetParent(buttonHolder, false);
			t.localPosition = new Vector3(((i % GRID_COLUMNS) - (columns - 1) * 0.5f) * GRID_SPACING, ((rows - 1) * 0.5f - (i / GRID_COLUMNS)) * GRID_SPACING);
			go.GetComponent<LevelButton>().Setup(LEVEL_LOOKUP[name], i, LEVEL_NUM_LOOKUP[name]);
		}
	}
	
	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			OnPressBack();
		}
	}
	
	public void OnPressBack() {
		TransitionCanvas.ToScene("Title");
	}
}
