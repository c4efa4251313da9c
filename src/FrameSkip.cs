using UnityEngine;

/// <summary>
/// Paces game logic at 60 steps a second whatever the display rate. Time is added up frame by
/// frame; yes is true on a frame that comes less than one logic step after the last step taken,
/// and the game's Update methods skip their logic on such frames. It also counts frames into
/// FPS.value once a second.
/// </summary>
public class FrameSkip : MonoBehaviour {

  private const float STEP = 1f / 60f;
  // A frame up to a tenth of a step short still counts as a step, so timing jitter at 60 Hz
  // never skips one.
  private const float STEP_TOLERANCE = STEP * 0.1f;

  public static bool yes = false;

  private float time = 0;
  private float fpsTime = 0;
  private int fpsCount = 0;

  /// <summary>
  /// Called once per run from InitGame.Go; the object outlives every scene load.
  /// </summary>
  public static void Create() {
    GameObject obj = new GameObject("FrameSkip");
    obj.AddComponent<FrameSkip>();
    DontDestroyOnLoad(obj);
  }

  void Update() {
    time += Time.deltaTime;
    if (time >= STEP - STEP_TOLERANCE) {
      yes = false;
      time -= STEP;
      // Only one step runs a frame, so after a long frame the backlog is dropped rather than
      // leaving every later frame unskipped.
      if (time > STEP) {
        time = STEP;
      }
    }
    else {
      yes = true;
    }

    fpsCount++;
    fpsTime += Time.deltaTime;
    if (fpsTime >= 1f) {
      FPS.value = Mathf.RoundToInt(fpsCount / fpsTime);
      fpsCount = 0;
      fpsTime = 0;
    }
  }
}
