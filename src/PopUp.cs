using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A pop-up over the level, built from a Lib prefab with a tint behind it. Only one is open at a
/// time, in activePopUp; its buttons answer only while it is OPEN.
/// </summary>
public class PopUp : MonoBehaviour {
	
	public enum State { OPENING, OPEN, CLOSING }
	public enum ID { PAUSE }
	
	public static GameController gc;
	public static PopUp activePopUp;
	
	[HideInInspector]
	public State state;
	
	public Button resumeButton, retryButton, quitButton;
	
	private GameObject tint;
	
	/// <summary>
	/// The pop-up is OPENING from its instantiation until it is placed under parent, then OPEN.
	/// </summary>
	public static PopUp CreatePopUp(ID id, Transform parent) {
		GameObject tintGo = null;
		GameObject go = null;
		switch (id) {
			case ID.PAUSE:
				tintGo = Instantiate(Lib.inst.pauseTint) as GameObject;
				go = Instantiate(Lib.inst.gameCogPopUp) as GameObject;
				break;
		}
		// The tint goes in first so it sits behind the pop-up.
		tintGo.transform.SetParent(parent, false);
		go.transform.SetParent(parent, false);
		PopUp popUp = go.GetComponent<PopUp>();
		popUp.tint = tintGo;
		popUp.state = State.OPEN;
		activePopUp = popUp;
		return popUp;
	}
	
	void Awake() {
		resumeButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });
		retryButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });
		quitButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });
	}
	
	public void Close() {
		state = State.CLOSING;
		if (activePopUp == this) {
			activePopUp = null;
		}
		Destroy(tint);
		Destroy(gameObject);
	}
	
	public void OnPressResume() {
		if (state != State.OPEN) {
			return;
		}
		Close();
		gc.UnPauseGame();
	}
	
	public void OnPressRetry() {
		if (state != State.OPEN) {
			return;
		}
		// TryAgain(true) runs only while this pop-up is still active, so it goes before Close. It
		// keeps the game paused until NewGame, and nothing else sets back the speed of the
		// Animators that NewGame keeps (the reset button's), so that is done here.
		gc.TryAgain(true);
		Animator[] animators = Object.FindObjectsOfType<Animator>();
		for (int i = 0; i < animators.Length; i++) {
			animators[i].speed = 1;
		}
		Close();
	}
	
	public void OnPressQuit() {
		if (state != State.OPEN) {
			return;
		}
		gc.QuitToTitle();
		Close();
	}
}
