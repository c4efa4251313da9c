using UnityEngine;

/// <summary>
/// A rotation and scale override for a frame of an AnimScene; the defaults leave the sprite as it
/// is.
/// </summary>
public class Trans {

  public Quaternion localRotation = Quaternion.identity;
  public Vector3 localScale = new Vector3(1, 1, 1);
}
