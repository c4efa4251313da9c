using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A piece that travels: the player, rocks and break rocks. A move goes one node a step
/// (GameController.MOVE_FRAMES frames) along flyDir until the next node blocks entry from that
/// side. At rest a traveller holds the wall it landed against (holdDir, holdNode) and falls when
/// that wall stops blocking; rocks always hold the floor under them. At each step end FinishMove
/// resolves whether it goes on, pushes what is ahead, lands or falls, reserving the node it moves
/// into so that two travellers never share one.
/// </summary>
public class TravelTile : Tile
{
    /// <summary>
    /// READY: a rock at rest. LIVE: the player, at rest or on a move of its own. FLAIL: falling.
    /// PUSH: pushed by another piece. DEAD: killed, and gone from map.travelTiles.
    /// </summary>
    public enum State { READY, LIVE, DEAD, FLAIL, PUSH }

    [System.Flags]
    public enum TravelLog { NONE = 0, HIT_TARGET = 1 }

    // World units between the carrier and each target it carries, ahead of it.
    public const float STACK_STEP = 3;

    public State state;
    public TravelLog travelLog;
    public Dir flyDir;
    public Dir holdDir;
    public Node holdNode;
    public Dir assignDir;
    public Dir impactDir;
    public Dir nextDir;
    // The piece that pushed this one at this step end, and the way it pushed; Map clears both.
    public TravelTile impacted;
    public bool intended;
    public Node node;
    public Node reserved;
    public List<Enemy> deathStack = new List<Enemy>();
    public int targetsHit;

    // The frame whose step end this traveller has resolved, so each resolves once a step.
    int resolvedFrame = -1;
    // True from BeginMove to the step end, while the traveller crosses to x,y.
    bool stepped;

    public TravelTile(string name, int x, int y, string layerKey, Dir dir, bool flippedX, Map map) : base(name, x, y, layerKey, dir, flippedX, map)
    {
        flyDir = Dir.NONE;
    }

    /// <summary>
    /// Takes the traveller's node and holds the wall on the dir side of it.
    /// </summary>
    public void Mount(Dir dir)
    {
        map.nodes[x, y].Occupy(this);
        Hold(dir);
        state = (id == ID.PLAYER) ? State.LIVE : State.READY;
        SetToTile();
        AnimateResolveMove();
    }

    void Hold(Dir dir)
    {
        holdDir = dir;
        holdNode = node.GetNeighbour(dir);
    }

    /// <summary>
    /// True when the held wall no longer holds: it stopped blocking, or it is teflon that the
    /// traveller is not standing on. A hold on the map edge (no holdNode) stays.
    /// </summary>
    bool HoldLost()
    {
        if (holdNode == null)
        {
            return holdDir == Dir.NONE;
        }
        if ((holdNode.blocked & FLIP_DIR[holdDir]) == 0)
        {
            return true;
        }
        return holdNode.teflon && holdDir != Dir.DOWN;
    }

    /// <summary>
    /// Sets up a move one node along dir and reserves that node. An intended move (the player's
    /// own) is LIVE, a pushed one PUSH, any other a fall (FLAIL). NONE assigns nothing.
    /// </summary>
    public void AssignMove(Dir dir, bool intended)
    {
        if (dir == Dir.NONE)
        {
            return;
        }
        this.intended = intended;
        if (intended)
        {
            state = State.LIVE;
        }
        else if (impacted != null)
        {
            state = State.PUSH;
        }
        else if (state != State.PUSH)
        {
            state = State.FLAIL;
        }
        flyDir = dir;
        Node next = node.GetNeighbour(dir);
        if (next == null || (next.reservation != null && next.reservation != this))
        {
            return;
        }
        next.Reserve(this);
        assignDir = dir;
        map.travelTilesAssigned[this] = true;
    }

    /// <summary>
    /// Runs after every assigned traveller has left its node: x,y become the reserved node, which
    /// the traveller reaches by the end of the step.
    /// </summary>
    public void BeginMove()
    {
        x = reserved.x;
        y = reserved.y;
        holdDir = Dir.NONE;
        holdNode = null;
        stepped = true;
        AnimateResolveMove();
    }

    public override void UpdateMove()
    {
        if (stepped)
        {
            transform.localPosition += DIR_TO_STEP[flyDir] * (GameController.SCALE / GameController.MOVE_FRAMES);
            UpdateRect();
        }
    }

    /// <summary>
    /// True when the traveller is at rest. At a step end (idle false) this resolves the step; in
    /// the IDLE check (idle true) it only tests that a resting traveller still holds.
    /// </summary>
    public bool FinishMove(bool idle)
    {
        if (idle)
        {
            return flyDir == Dir.NONE && !HoldLost();
        }
        return Resolve();
    }

    bool Resolve()
    {
        if (resolvedFrame == gc.frameCount)
        {
            return flyDir == Dir.NONE;
        }
        resolvedFrame = gc.frameCount;
        if (stepped)
        {
            stepped = false;
            SetToTile();
            // Teleport pots move the traveller on arrival.
            foreach (Node.DetectCall call in node.detectCalls.ToArray())
            {
                call(this);
            }
        }
        if (flyDir == Dir.NONE)
        {
            return Settle();
        }
        Node next = node.GetNeighbour(flyDir);
        if (TryEnter(next, flyDir))
        {
            nextDir = flyDir;
            return false;
        }
        return Land(next);
    }

    /// <summary>
    /// True when this traveller can move into next along dir this step, pushing what is there if
    /// it must; the node is then reserved. A moving traveller ahead is resolved first, so a
    /// follower goes on only when the one ahead leaves.
    /// </summary>
    protected bool TryEnter(Node next, Dir dir)
    {
        if (next == null || (next.reservation != null && next.reservation != this))
        {
            return false;
        }
        if ((next.blocked & FLIP_DIR[dir]) != 0)
        {
            if (next.traveller != null)
            {
                if (!next.traveller.MakeWay(dir, this))
                {
                    return false;
                }
            }
            else if (next.pushWall)
            {
                Tile wall = map.pushWalls.Find(w => w.x == next.x && w.y == next.y);
                if (wall == null || !wall.Push(dir, this))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        next.Reserve(this);
        return true;
    }

    /// <summary>
    /// True when this traveller leaves its node this step, for a piece coming in along dir: it is
    /// moving and goes on, or it rests and can be pushed.
    /// </summary>
    public bool MakeWay(Dir dir, TravelTile pusher)
    {
        if (flyDir == Dir.NONE)
        {
            return Push(dir, pusher);
        }
        Resolve();
        return nextDir != Dir.NONE;
    }

    /// <summary>
    /// A resting traveller pushed along dir goes if the node beyond it lets it.
    /// </summary>
    public override bool Push(Dir dir, TravelTile pusher)
    {
        if (flyDir != Dir.NONE || !TryEnter(node.GetNeighbour(dir), dir))
        {
            return false;
        }
        resolvedFrame = gc.frameCount;
        impacted = pusher;
        impactDir = dir;
        holdDir = Dir.NONE;
        holdNode = null;
        nextDir = dir;
        AssignMove(dir, false);
        return true;
    }

    /// <summary>
    /// Stops against next (null at the map edge): a break wall there takes a hit and lets the
    /// traveller through once broken, a ghost switch toggles the ghost walls, carried targets are
    /// smashed. Then it holds the wall, or falls. True when it comes to rest.
    /// </summary>
    bool Land(Node next)
    {
        Dir dir = flyDir;
        if (next != null && next.traveller == null && next.destructible > 0)
        {
            Tile wall = map.layers["tile"][next.x, next.y];
            if (wall != null)
            {
                wall.DestroyBreakWall();
                gc.levelCamera.ShakeDir(dir, 2);
                if (TryEnter(next, dir))
                {
                    nextDir = dir;
                    return false;
                }
            }
        }
        Debug.Log(id.ToString().ToLower() + " lands at " + x + "," + y);
        if (next != null)
        {
            Tile wall = map.layers["tile"][next.x, next.y];
            if (wall != null && wall.id == ID.GHOST_SWITCH)
            {
                map.ghostWallTogglePending = true;
                Debug.Log("ghost switch at " + next.x + "," + next.y);
            }
        }
        SmashStack();
        if (id == ID.PLAYER && targetsHit >= 4)
        {
            Achievements.Unlock(Achievements.ID.FOUR_NINJAS_ONE_KICK);
        }
        if (id == ID.ROCK && targetsHit >= 2)
        {
            Achievements.Unlock(Achievements.ID.TWO_NINJAS_ONE_BARREL);
        }
        targetsHit = 0;
        travelLog = TravelLog.NONE;
        flyDir = Dir.NONE;
        if (id == ID.PLAYER)
        {
            state = State.LIVE;
            Hold(dir);
        }
        else
        {
            state = State.READY;
            Hold(Dir.DOWN);
        }
        return Settle();
    }

    /// <summary>
    /// True while the hold stays; otherwise the traveller starts to fall, or stands on what is
    /// under it when it cannot.
    /// </summary>
    bool Settle()
    {
        if (!HoldLost())
        {
            AnimateResolveMove();
            return true;
        }
        holdDir = Dir.NONE;
        holdNode = null;
        flyDir = Dir.DOWN;
        state = State.FLAIL;
        intended = false;
        if (TryEnter(node.down, Dir.DOWN))
        {
            nextDir = Dir.DOWN;
            AnimateResolveMove();
            return false;
        }
        flyDir = Dir.NONE;
        state = (id == ID.PLAYER) ? State.LIVE : State.READY;
        Hold(Dir.DOWN);
        AnimateResolveMove();
        return true;
    }

    /// <summary>
    /// Adds a hit target to the stack carried ahead of this traveller, as a child of its
    /// transform; returns the facing of the target's hit animation.
    /// </summary>
    public Dir AddToDeathStack(Enemy target)
    {
        deathStack.Add(target);
        target.transform.parent = transform;
        target.transform.localPosition = DIR_TO_STEP[flyDir] * (STACK_STEP * deathStack.Count) + new Vector3(0, 0, Map.STACK_Z * deathStack.Count);
        if (target.killLast && map.ifIDontThenReset > 0)
        {
            Debug.Log("reset warning: kill-last target hit first");
        }
        return flyDir;
    }

    /// <summary>
    /// Knocks one target off the stack as debris.
    /// </summary>
    public void RemoveFromDeathStack(int index)
    {
        Enemy target = deathStack[index];
        deathStack.RemoveAt(index);
        for (int i = index; i < deathStack.Count; i++)
        {
            deathStack[i].stackIndex = i;
        }
        target.SetDebris();
    }

    void SmashStack()
    {
        int count = deathStack.Count;
        if (count == 0)
        {
            return;
        }
        for (int i = count - 1; i > -1; i--)
        {
            deathStack[i].SetDebris();
        }
        deathStack.Clear();
        Debug.Log("targets smashed: " + count + ", left: " + map.targets);
    }

    /// <summary>
    /// Kills the traveller: it drops what it carries, frees its nodes and leaves
    /// map.travelTiles, so it no longer holds up the end of a turn. Rocks break into debris.
    /// </summary>
    public virtual void Death()
    {
        if (state == State.DEAD)
        {
            return;
        }
        SmashStack();
        state = State.DEAD;
        flyDir = Dir.NONE;
        nextDir = Dir.NONE;
        stepped = false;
        if (node != null)
        {
            node.Occupy(null);
        }
        if (reserved != null)
        {
            reserved.Unreserve();
        }
        map.travelTiles.Remove(this);
        map.travelTilesAssigned.Remove(this);
        Debug.Log(id.ToString().ToLower() + " died at " + x + "," + y);
        if (id != ID.PLAYER)
        {
            gc.CreateDebris(Lib.inst.breakRockDebris, transform.localPosition);
            active = false;
            Kill(true);
        }
    }

    /// <summary>
    /// Shows the traveller's current move; only the player has animations.
    /// </summary>
    public virtual void AnimateResolveMove()
    {
    }
}
