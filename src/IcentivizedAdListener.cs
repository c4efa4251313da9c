using UnityEngine;

/// <summary>
/// Receives host callbacks by method name, so the method names here must not change.
/// </summary>
public class IcentivizedAdListener : MonoBehaviour {

	// Callback for when the user watched an entire incentivized advert and is eligible to unlock items in the game
	public void VideoWatched() {
		// Only logs; no reward is granted here.
		Debug.Log("Video watched");
	}
	
	// Called if the user does not fully rewarded video before the dismissing the View
	public void VideoNotWatched() {
		Debug.Log("Video not watched");
	}
}
