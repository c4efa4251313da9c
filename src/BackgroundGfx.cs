using UnityEngine;

/// <summary>
/// The backdrop behind a level, under gc.backAnchor, which rides on the camera, so the backdrop
/// stays put on screen while the level pans. Back to front: the pagoda, standing on the bottom
/// edge; the clouds along the top edge and the fog along the bottom edge, each drifting left and
/// wrapping; the fog overlay over the whole screen. The scrolling art is meant to be at least
/// CameraControl.WIDTH wide, so two copies side by side always cover the screen.
/// </summary>
public class BackgroundGfx {

  private const float CLOUDS_SPEED = 0.1f;
  private const float FOG_SPEED = 0.25f;
  // Distance in front of the camera; nearer layers get smaller values.
  private const float BACK_Z = 20;

  private SpriteRenderer[] clouds;
  private SpriteRenderer[] fog;
  private float cloudsOffset = 0;
  private float fogOffset = 0;

  public BackgroundGfx() {
    float top = CameraControl.HEIGHT * 0.5f;
    Sprite pagoda = Lib.inst.pagodaBack;
    Sprite cloudsSprite = Lib.inst.cloudsScroll;
    Sprite fogSprite = Lib.inst.fogScroll;

    CreateSprite(pagoda, new Vector3(0, -top + pagoda.bounds.size.y * 0.5f, BACK_Z), "pagodaBack");
    clouds = CreateStrip(cloudsSprite, top - cloudsSprite.bounds.size.y * 0.5f, BACK_Z - 1, "clouds");
    fog = CreateStrip(fogSprite, -top + fogSprite.bounds.size.y * 0.5f, BACK_Z - 2, "fog");
    CreateSprite(Lib.inst.fogOverlay, new Vector3(0, 0, BACK_Z - 3), "fogOverlay");
  }

  public void Main() {
    cloudsOffset = Scroll(clouds, cloudsOffset, CLOUDS_SPEED);
    fogOffset = Scroll(fog, fogOffset, FOG_SPEED);
  }

  private SpriteRenderer CreateSprite(Sprite sprite, Vector3 v, string name) {
    return Gfx.gc.CreateSpriteObj(sprite, v, "background", name, Gfx.gc.backAnchor.transform);
  }

  private SpriteRenderer[] CreateStrip(Sprite sprite, float y, float z, string name) {
    float w = sprite.bounds.size.x;
    return new SpriteRenderer[] {
      CreateSprite(sprite, new Vector3(0, y, z), name),
      CreateSprite(sprite, new Vector3(w, y, z), name)
    };
  }

  /// <summary>
  /// Moves the strip speed units left; once it has gone a whole sprite width it jumps back by that
  /// width, which looks the same. Returns the new offset.
  /// </summary>
  private float Scroll(SpriteRenderer[] strip, float offset, float speed) {
    float w = strip[0].sprite.bounds.size.x;
    offset -= speed;
    if (offset <= -w) {
      offset += w;
    }
    for (int i = 0; i < strip.Length; i++) {
      Transform t = strip[i].transform;
      t.localPosition = new Vector3(offset + w * i, t.localPosition.y, t.localPosition.z);
    }
    return offset;
  }
}
