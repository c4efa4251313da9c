using UnityEngine;

/// <summary>
/// A sprite effect. GameController steps the ones in its gfxs list with Main each frame while
/// active is true, then calls Kill, which hands the renderer back to the controller's pool.
/// </summary>
public class Gfx {

  public static GameController gc;

  public Transform transform;
  public SpriteRenderer renderer;
  public Animator animator;
  public bool active;

  public Gfx(SpriteRenderer renderer) {
    this.renderer = renderer;
    transform = renderer.transform;
    // null when the sprite has no Animator, as with a plain sprite from CreateSpriteObj.
    animator = renderer.GetComponent<Animator>();
    active = true;
  }

  /// <summary>
  /// A plain Gfx only holds its sprite in place; subclasses move it here.
  /// </summary>
  public virtual void Main() {
  }

  public virtual void Kill(bool pool) {
    gc.DestroySpriteObj(renderer, pool);
  }
}
