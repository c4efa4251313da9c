using UnityEngine;

/// <summary>
/// Plays the player's scenes from Lib.playerScenes on its SpriteRenderer: each frame shows for
/// FRAME_DELAY game frames; a looping scene starts over, any other hands on to its nextScene or
/// stays on its last frame. A scene's transforms set the player's rotation and scale from the
/// frame they are keyed to.
/// </summary>
public class PlayerAnim
{
    public const int FRAME_DELAY = 4;

    Player player;
    AnimScene scene;
    string sceneName;
    int frame;
    int count;

    public PlayerAnim(Player player)
    {
        this.player = player;
    }

    public static string SideName(Tile.Dir dir)
    {
        string name = dir.ToString();
        return name.Substring(0, 1) + name.Substring(1).ToLower();
    }

    public string Group()
    {
        return scene == null ? string.Empty : scene.group;
    }

    public void Play(string name)
    {
        if (name == sceneName)
        {
            return;
        }
        AnimScene next = Lib.inst.playerScenes[name];
        // Turning within a group (holdUp to holdLeft, flyUp to flyRight) keeps the frame count.
        if (scene == null || next.group == string.Empty || next.group != scene.group)
        {
            frame = 0;
            count = 0;
        }
        scene = next;
        sceneName = name;
        player.transform.localRotation = player.rotation = Quaternion.identity;
        player.transform.localScale = new Vector3(1, 1, 1);
        Show();
    }

    public void Main()
    {
        if (scene == null)
        {
            return;
        }
        // A win that comes while the player rests turns its hold into the win scene.
        if (player.winner && player.flyDir == Tile.Dir.NONE && !sceneName.StartsWith("win") && player.state != TravelTile.State.DEAD)
        {
            player.AnimateResolveMove();
        }
        count++;
        if (count < FRAME_DELAY)
        {
            return;
        }
        count = 0;
        frame++;
        if (frame >= scene.frames.Length)
        {
            if (scene.loop)
            {
                frame = 0;
            }
            else if (scene.nextScene != null)
            {
                Play(scene.nextScene);
                return;
            }
            else
            {
                frame = scene.frames.Length - 1;
            }
        }
        Show();
    }

    void Show()
    {
        if (scene.frames == null || scene.frames.Length == 0)
        {
            return;
        }
        int i = frame % scene.frames.Length;
        player.renderer.sprite = scene.frames[i];
        if (scene.transforms != null && scene.transforms.ContainsKey(i))
        {
            Trans t = scene.transforms[i];
            player.transform.localRotation = player.rotation = t.localRotation;
            player.transform.localScale = t.localScale;
        }
    }
}
