/*
 * Sets up one level-select button from a saved state, where 0 means locked, 1 unlocking, 2 current
 * and 3 completed; a missing save gives column 0 state 2 and every other column state 0. State 1
 * starts a 60-frame countdown in Update that plays the rumble, spawns the effect, shows the
 * digits, and then enables the button and saves it as 2. Pressing the button records the chosen
 * level and goes to Main.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour {
	
	public const int UNLOCK_RUMBLE_FRAME = 20;
	public const int UNLOCK_FX_FRAME = 37;
	public const int UNLOCK_TEXT_FRAME = 47;		
	public const int UNLOCK_DELAY = 60;
	public static GameController gc;
	
	public int state;
	public TextAsset data;
	public int column;
	public Button button;
	public ImageNum num;	
	public Animator animator;
	
	public int unlocking;
	
	// 0 == locked, 1 == unlocked, 2 == "current level", 3 == completed
	public void Setup(TextAsset data, int column, int levelNum) {
		this.data = data;
		this.column = column;
		this.state = PlayerPrefs.GetInt("level_" + data.name, column == 0 ? 2 : 0);
		num.SetValue(levelNum);
		animator.enabled = false;
		switch (state) {
			case 0:
				num.SetVisible(false);
				button.interactable = false;						
				button.image.sprite = LevelSelectUI.inst.locked;
				break;
				
			case 1:
				num.SetVisible(false);
				animator.enabled = true;
				animator.SetTrigger("unlock");
				button.interactable = false;
				unlocking = UNLOCK_DELAY;
				LevelSelectUI.unlockedColumn = column;
				break;
			
			case 2:
				break;
				
			case 3:
				// One random index picks both the up and the over sprite so that they match, which
				// requires completedOver to be at least as long as completedUp.
				int random = Rng.GetInt(LevelSelectUI.inst.completedUp.Count);
				button.image.sprite = LevelSelectUI.inst.completedUp[random];
				SpriteState sState;
				sState = new SpriteState();
				sState.highlightedSprite = LevelSelectUI.inst.completedOver[random];
				sState.pressedSprite = LevelSelectUI.inst.completedOver[random];
				button.spriteState = sState;
				break;
		}
		button.onClick.AddListener(() => { SoundManager.UIButtonSound(); });
		button.onClick.AddListener(() => { OnPress(); });
	}
	
	void Update() {
		if (FrameSkip.yes) {
			return;
		}		
		if (unlocking > 0) {
			unlocking--;
			// time counts up from 1, since unlocking is 59 after the first decrement, so the
			// rumble plays at frame 20, the effect at 37 and the digits at 47.
			int time = UNLOCK_DELAY - unlocking;
			if (time == UNLOCK_RUMBLE_FRAME) {
				SoundManager.PlaySound("unlock-rumble", 1f);
			}
			if (time == UNLOCK_FX_FRAME) {
				GameObject go = Instantiate(LevelSelectUI.inst.unlockFxPrefab) as GameObject;
				Transform t = go.transform;
				t.SetParent(transform, false);
				t.localPosition = new Vector3();
				SoundManager.PlaySound("unlock-bang", 1f);
			}
			if (time == UNLOCK_TEXT_FRAME) {
				num.SetVisible(true);
			}
			if (unlocking == 0) {
				button.interactable = true;
				// Saving 2 means the next Setup shows this level as the current one without
				// replaying the unlock.
				PlayerPrefs.SetInt("level_" + data.name, 2);
			}
		}
	}

	public void OnPress() {
		GameController.selectedLevel = data;
		GameController.selectedLevelColumn = column;
		// Saves the column, not the level name.
		PlayerPrefs.SetInt("last_played", column);
		TransitionCanvas.ToScene("Main", null);
	}
}
