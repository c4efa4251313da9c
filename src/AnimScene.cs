using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One animation of the player, as listed in Lib.playerScenes. A scene that does not loop hands
/// over to nextScene when its last frame has shown. transforms maps a frame index to the rotation
/// and scale the sprite takes from that frame; it is null when the scene keeps the defaults.
/// </summary>
public class AnimScene {

  public Sprite[] frames;
  public bool loop;
  public Dictionary<int, Trans> transforms;
  public string nextScene;
  public string group;

  public AnimScene(Sprite[] frames, bool loop, Dictionary<int, Trans> transforms, string nextScene, string group) {
    this.frames = frames;
    this.loop = loop;
    this.transforms = transforms;
    this.nextScene = nextScene;
    this.group = group;
  }
}
