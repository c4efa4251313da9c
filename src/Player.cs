using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The ninja: a traveller moved by the arrow keys (or WASD) and by swipes, which are queued
/// until the player can take them.
/// </summary>
public class Player : TravelTile
{
    // A drag counts as a swipe once it covers this share of the screen height.
    public const float SWIPE_MIN = 0.05f;

    public PlayerAnim anim;
    public int inputCount;
    public bool winner;

    Queue<Dir> inputQueue = new Queue<Dir>();
    Vector3 swipeStart;
    bool swiping;

    public Player(string name, int x, int y, string layerKey, Dir dir, bool flippedX, Map map) : base(name, x, y, layerKey, dir, flippedX, map)
    {
        anim = new PlayerAnim(this);
    }

    public void LoadInputQueue()
    {
        if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W))
        {
            inputQueue.Enqueue(Dir.UP);
        }
        if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D))
        {
            inputQueue.Enqueue(Dir.RIGHT);
        }
        if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S))
        {
            inputQueue.Enqueue(Dir.DOWN);
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
        {
            inputQueue.Enqueue(Dir.LEFT);
        }

        // Screen y points up, as world y does. One drag gives one swipe, along its longer axis.
        if (Input.GetMouseButtonDown(0))
        {
            swipeStart = Input.mousePosition;
            swiping = true;
        }
        else if (swiping && (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)))
        {
            Vector3 drag = Input.mousePosition - swipeStart;
            if (Mathf.Max(Mathf.Abs(drag.x), Mathf.Abs(drag.y)) >= Screen.height * SWIPE_MIN)
            {
                if (Mathf.Abs(drag.x) > Mathf.Abs(drag.y))
                {
                    inputQueue.Enqueue(drag.x > 0 ? Dir.RIGHT : Dir.LEFT);
                }
                else
                {
                    inputQueue.Enqueue(drag.y > 0 ? Dir.UP : Dir.DOWN);
                }
                swiping = false;
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            swiping = false;
        }
    }

    /// <summary>
    /// At rest, starts the first queued move the player can make, dropping those it can't (into
    /// the wall it holds); otherwise leaves assignDir at NULL, which GameController reads as no
    /// move.
    /// </summary>
    public void CheckInput()
    {
        assignDir = Dir.NULL;
        if (state != State.LIVE || flyDir != Dir.NONE)
        {
            return;
        }
        while (inputQueue.Count > 0)
        {
            Dir dir = inputQueue.Dequeue();
            if (TryEnter(node.GetNeighbour(dir), dir))
            {
                inputCount++;
                AssignMove(dir, true);
                return;
            }
        }
    }

    public override void AnimateResolveMove()
    {
        if (state == State.DEAD)
        {
            anim.Play("death");
        }
        else if (state == State.FLAIL)
        {
            anim.Play("fallDown");
        }
        else if (state == State.PUSH)
        {
            anim.Play("flail");
        }
        else if (flyDir != Dir.NONE)
        {
            // After a hit the flight goes on in the rebound pose.
            anim.Play(((travelLog & TravelLog.HIT_TARGET) != 0 ? "rebound" : "fly") + PlayerAnim.SideName(flyDir));
        }
        else
        {
            string side = PlayerAnim.SideName(holdDir == Dir.NONE ? Dir.DOWN : holdDir);
            if (winner)
            {
                anim.Play("win" + side);
            }
            else if (anim.Group() == "fly")
            {
                anim.Play("land" + side);
            }
            else
            {
                anim.Play("hold" + side);
            }
        }
    }

    public override void Death()
    {
        if (state == State.DEAD)
        {
            return;
        }
        base.Death();
        AnimateResolveMove();
        gc.GameOver();
    }

    /// <summary>
    /// The end of the death delay: the body flies off as debris.
    /// </summary>
    public void SetDebris()
    {
        gc.CreateDebris(new List<Sprite> { renderer.sprite }, transform.localPosition);
        renderer.enabled = false;
    }
}
