using UnityEngine;

/// <summary>
/// Debris: thrown from pos with velocity, slowed by damping and pulled by gravity (y is up, so a
/// negative gravity pulls down) until it leaves the screen, when it turns inactive.
/// </summary>
public class GravityGfx : Gfx {

  // Distance beyond the screen test before the sprite counts as gone.
  private const float OFF_SCREEN_BORDER = 24;

  public Vector3 velocity;
  public float damping;
  public float gravity;

  public GravityGfx(SpriteRenderer renderer, Vector3 pos, Vector3 velocity, float damping, float gravity) : base(renderer) {
    this.velocity = velocity;
    this.damping = damping;
    this.gravity = gravity;
    transform.localPosition = pos;
  }

  public override void Main() {
    Vector3 pos = transform.localPosition + velocity;
    transform.localPosition = pos;

    velocity *= damping;
    velocity.y += gravity;

    // Positions are in the level's space, the same space as the camera's localPosition.
    if (!gc.OnScreen(pos.x, pos.y, OFF_SCREEN_BORDER)) {
      active = false;
    }
  }
}
