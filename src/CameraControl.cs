using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The logical screen is WIDTH x HEIGHT units, one unit a pixel of the art, with the camera
/// orthographic at that size. The static methods fit and place UI on canvases of that size,
/// centred on 0. An instance pans a level's camera toward its target, kept inside the level's
/// bounds, and shakes it.
/// </summary>
public class CameraControl {

  public const int WIDTH = 480;
  public const int HEIGHT = 320;

  // Share of the remaining distance to the target covered each frame.
  private const float PAN_EASE = 0.2f;
  // Each frame the shake swings to the other side, this much smaller.
  private const float SHAKE_DECAY = 0.6f;
  private const float SHAKE_MIN = 0.5f;

  public enum Corner {
    TL, TR, BL, BR
  }

  public enum Edge {
    T, B, L, R
  }

  private Camera cam;
  private Rect bounds;
  private bool lockX;
  private bool lockY;
  private Vector3 target;
  private Vector3 pos;
  private Vector3 shake;

  /// <summary>
  /// Runs on every InitGame.Go, so each scene's camera is set up.
  /// </summary>
  public static void Init() {
    SetCameraOrthographic();
  }

  /// <summary>
  /// Camera.main shows HEIGHT units top to bottom (orthographicSize is half the height).
  /// </summary>
  public static void SetCameraOrthographic() {
    Camera main = Camera.main;
    if (main == null) {
      return;
    }
    main.orthographic = true;
    main.orthographicSize = HEIGHT * 0.5f;
  }

  /// <summary>
  /// Sizes a UI object to the logical screen with border extra on every side, so a border of 1
  /// gives 482 x 322. Objects without a RectTransform are left alone.
  /// </summary>
  public static void FitCameraSize(GameObject obj, float border) {
    RectTransform rect = obj.GetComponent<RectTransform>();
    if (rect != null) {
      rect.sizeDelta = new Vector2(WIDTH + border * 2, HEIGHT + border * 2);
    }
  }

  public static void FitCameraSize(Image image, float border) {
    image.rectTransform.sizeDelta = new Vector2(WIDTH + border * 2, HEIGHT + border * 2);
  }

  /// <summary>
  /// Places the image in a corner of the WIDTH x HEIGHT canvas by its sizeDelta, inset units in
  /// from both edges.
  /// </summary>
  public static void TuckToCorner(Image image, Corner corner, float inset) {
    Vector2 size = image.rectTransform.sizeDelta;
    float x = WIDTH * 0.5f - size.x * 0.5f - inset;
    float y = HEIGHT * 0.5f - size.y * 0.5f - inset;

    switch (corner) {
    case Corner.TL:
      x = -x;
      break;
    case Corner.BL:
      x = -x;
      y = -y;
      break;
    case Corner.BR:
      y = -y;
      break;
    }

    image.transform.localPosition = new Vector3(x, y, image.transform.localPosition.z);
  }

  /// <summary>
  /// Places the image against one edge of the WIDTH x HEIGHT canvas, inset units in; its position
  /// along that edge is kept.
  /// </summary>
  public static void TuckToEdge(Image image, Edge edge, float inset) {
    Vector2 size = image.rectTransform.sizeDelta;
    Vector3 v = image.transform.localPosition;

    switch (edge) {
    case Edge.T:
      v.y = HEIGHT * 0.5f - size.y * 0.5f - inset;
      break;
    case Edge.B:
      v.y = -(HEIGHT * 0.5f - size.y * 0.5f - inset);
      break;
    case Edge.L:
      v.x = -(WIDTH * 0.5f - size.x * 0.5f - inset);
      break;
    case Edge.R:
      v.x = WIDTH * 0.5f - size.x * 0.5f - inset;
      break;
    }

    image.transform.localPosition = v;
  }

  /// <summary>
  /// bounds is the level in the same space as the tiles' localPosition. A locked axis stays at the
  /// centre of the bounds.
  /// </summary>
  public CameraControl(Camera cam, Rect bounds, bool lockX, bool lockY) {
    this.cam = cam;
    this.bounds = bounds;
    this.lockX = lockX;
    this.lockY = lockY;
    pos = cam.transform.localPosition;
    target = pos;
    shake = Vector3.zero;
  }

  public void setTarget(Vector3 v) {
    target = v;
  }

  /// <summary>
  /// Jumps straight to the target instead of panning there.
  /// </summary>
  public void SkipPan() {
    pos = Clamp(target);
    Apply();
  }

  public void Main() {
    Vector3 goal = Clamp(target);
    pos += (goal - pos) * PAN_EASE;

    Apply();

    // The offset just shown swings to the other side, smaller, until it dies out.
    if (shake != Vector3.zero) {
      shake = -shake * SHAKE_DECAY;
      if (shake.magnitude < SHAKE_MIN) {
        shake = Vector3.zero;
      }
    }
  }

  /// <summary>
  /// Knocks the view amount units along dir (up is up on screen); a weaker shake does not cut a
  /// stronger one short.
  /// </summary>
  public void ShakeDir(Tile.Dir dir, int amount) {
    Vector3 v = Vector3.zero;
    if ((dir & Tile.Dir.UP) != 0) {
      v.y += 1;
    }
    if ((dir & Tile.Dir.DOWN) != 0) {
      v.y -= 1;
    }
    if ((dir & Tile.Dir.RIGHT) != 0) {
      v.x += 1;
    }
    if ((dir & Tile.Dir.LEFT) != 0) {
      v.x -= 1;
    }
    v *= amount;
    if (v.magnitude >= shake.magnitude) {
      shake = v;
    }
  }

  /// <summary>
  /// Keeps the WIDTH x HEIGHT view inside bounds; an axis that is locked, or on which the level is
  /// smaller than the view, sits at the centre of the bounds.
  /// </summary>
  private Vector3 Clamp(Vector3 v) {
    float halfW = WIDTH * 0.5f;
    float halfH = HEIGHT * 0.5f;

    if (lockX || bounds.width <= WIDTH) {
      v.x = bounds.center.x;
    }
    else {
      v.x = Mathf.Clamp(v.x, bounds.xMin + halfW, bounds.xMax - halfW);
    }

    if (lockY || bounds.height <= HEIGHT) {
      v.y = bounds.center.y;
    }
    else {
      v.y = Mathf.Clamp(v.y, bounds.yMin + halfH, bounds.yMax - halfH);
    }

    return v;
  }

  private void Apply() {
    cam.transform.localPosition = new Vector3(pos.x + shake.x, pos.y + shake.y, cam.transform.localPosition.z);
  }
}
