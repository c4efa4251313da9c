/*
 * Runs the per-frame behaviour of spike hazards and target enemies on the tile map. The
 * constructor sets each enemy up by id, and `Main` then drives a three-state machine. In IDLE an
 * enemy moves along a path, hops, slides or flies, and checks for overlaps with travelling tiles
 * and push walls. In STACKED a target rides on the traveller that hit it. In DEBRIS it falls away
 * under `GravityGfx` until deactivated. Wall-mounted targets keep a `holdNode` they grip and drop
 * to debris when that grip is lost. Hop and kick targets start moves from `TurnTaken` and finish
 * them over three frames of `DestMove`.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Enemy : Tile
{
    /// <summary>
    /// Base number of target deaths between two death vocals. `SetDebris` counts `deathVocalCount`
    /// down and refills it from this value.
    /// </summary>
    public const int DEATH_VOCAL_DELAY = 3;
    /// <summary>
    /// Indices into `Lib.inst.pathDots` that `CreatePathGraphic` chooses from: two straight pieces,
    /// four corner pieces and four end caps.
    /// </summary>
    public const int HORIZ = 0, VERT = 1, TR = 2, TL = 3, BL = 4, BR = 5, END_LEFT = 6, END_RIGHT = 7, END_DOWN = 8, END_UP = 9;

    public enum State { IDLE, STACKED, DEBRIS }
    /// <summary>
    /// `Main` compares these full-path hashes with the animator's current state, so the "smothered"
    /// bool is only set when the flame is not already in the matching state.
    /// </summary>
    public static int HASH_FLAME_SMOTHERED = Animator.StringToHash("Base Layer.flame-smothered");
    public static int HASH_FLAME = Animator.StringToHash("Base Layer.flame");
    /// <summary>
    /// Distance per `Main` call that a thrown spike moves. The constructor multiplies it by the
    /// direction's step vector.
    /// </summary>
    public const float THROW_SPIKES_SPEED = 24f;
    /// <summary>
    /// Static, so every Enemy shares one countdown and the constructor never resets it.
    /// </summary>
    public static int deathVocalCount = DEATH_VOCAL_DELAY;

    /// <summary>
    /// Index in `pathPoints` of the point the current path segment starts from.
    /// </summary>
    public int pathIndex;
    /// <summary>
    /// Frames left in the current path segment for path enemies. For hop and kick targets it holds
    /// the frames left in a move; `HopMove` sets it to 3 and a move is in flight while it is above
    /// zero.
    /// </summary>
    public int pathCount;
    /// <summary>
    /// Frames per path segment: 24, or 12 and 6 for the faster variants that `FormatPathPoints`
    /// folds into the base ids.
    /// </summary>
    public int pathInterval;
    /// <summary>
    /// Set for every target id. It makes a collision hit or smash this enemy instead of hurting the
    /// traveller, and it counts the enemy in `map.targets`.
    /// </summary>
    public bool target;
    public State state;
    /// <summary>
    /// Position of this enemy in the stacker's death stack. It is taken before `AddToDeathStack`,
    /// so it equals the stack count at the moment of the hit.
    /// </summary>
    public int stackIndex;
    public TravelTile stacker;
    public Vector3 throwSpeed;
    public bool thrown;
    /// <summary>
    /// Turns taken while a hop was still in flight. Each finished hop replays one of them.
    /// </summary>
    public int queuedMoves;
    public int animStateHash;
    /// <summary>
    /// True for enemies registered in `map.chargeEnemies`, so `Kill` knows to unregister them.
    /// </summary>
    public bool charges;
    /// <summary>
    /// Grid node the enemy stands on or is moving to. For hop and kick targets it is updated at the
    /// start of each move.
    /// </summary>
    public Node node;
    /// <summary>
    /// Neighbour node a mounted target grips. It is null while a hop or kick is in flight and for
    /// path targets, and `Main` turns the target to debris when this node no longer offers a grip.
    /// </summary>
    public Node holdNode;
    /// <summary>
    /// Start and end of the current hop or kick move. `DestMove` adds (dest - start) / interval
    /// each frame.
    /// </summary>
    public Vector3 start;
    public Vector3 dest;
    /// <summary>
    /// Whether the "short" animation and rotation are applied, so `TestShort` only fires triggers
    /// when the state changes.
    /// </summary>
    public bool shortSet;
    public bool killFirst;
    public bool killLast;
    int pathBobFrame;
    /// <summary>
    /// Beam rects in which the player's rect makes a throw target fire. Only throw targets create
    /// and fill this list.
    /// </summary>
    public List<Rect> detectors;
    public Enemy(string name, int x, int y, string layerKey, Dir dir, bool flippedX, Map map) : base(name, x, y, layerKey, dir, flippedX, map)
    {
        // The spawn cell's node is kept so that hop and kick targets can walk the grid from it.
        node = map.nodes[x, y];
        zPref = Map.SPIKES_Z;
        // Variant ids use `goto case` to fall through into the shared TARGET setup after their own
        // steps.
        switch (id)
        {
            case ID.THROW_SPIKES:
                // Velocity per frame, e.g. a unit step of (1,0) gives (24,0). `thrown` stays true
                // until `ThrowMove` hits something.
                throwSpeed = DIR_TO_STEP[dir] * THROW_SPIKES_SPEED;
                thrown = true;
                transform.localRotation = rotation = DIR_TO_ROT[dir];
                break;
            // Path targets only reset rotation and flip, and they never call `MountTarget`. Their
            // `holdNode` stays null, so the grip check in `Main` never drops them.
            case ID.PATH_TARGET2:
            case ID.PATH_TARGET3:
            case ID.PATH_TARGET:
                transform.localRotation = rotation = Quaternion.identity;
                flippedX = false;
                goto case ID.TARGET;
            case ID.THROW_TARGET:
                detectors = new List<Rect>();
                // -1 marks that the target has not fired yet. `Main` stamps the game's turn count
                // here so it fires at most once per turn.
                turnCount = -1;
                MountTarget(dir);
                goto case ID.TARGET;
            case ID.KICK_TARGET:
            case ID.HOP_TARGET:
                // Hop and kick targets mount, then join the charge list, and are given a hidden
                // charge bubble. It is a child of this transform, so it moves with the enemy.
                MountTarget(dir);
                charges = true;
                map.chargeEnemies.Add(this);
                if(extraGfx == null)
                {
                    extraGfx = new List<Gfx>();
                }
                SpriteRenderer bubble = Tile.gc.CreatePrefabAt(Lib.inst.hopChargeFx, transform.position).GetComponent<SpriteRenderer>();
                Gfx bubbleGfx = new Gfx(bubble);
                bubbleGfx.transform.parent = transform;
                bubbleGfx.transform.localPosition = Vector3.zero;
                bubble.enabled = false;
                // For hop targets, `SetCharged` toggles `extraGfx[0]`, which is expected to be
                // this bubble.
                extraGfx.Add(bubbleGfx);
                goto case ID.TARGET;
            case ID.TARGET:
                target = true;
                map.targets++;
                // Only the plain TARGET mounts here, because the variants have already mounted or
                // stay unmounted. Only it tests for the short state.
                if(id == ID.TARGET)
                {
                    MountTarget(dir);
                    TestShort();
                }
                zPref = Map.TARGET_Z;
                break;
        }
        state = State.IDLE;
    }
    /// <summary>
    /// Stores `FLIP_DIR` of the spawn direction as `dir` and grips the neighbour in that stored
    /// `dir`. Hop, kick and short logic all read `dir` as pointing at the gripped node.
    /// </summary>
    public void MountTarget(Dir dir)
    {
        this.dir = FLIP_DIR[dir];
        transform.localRotation = rotation = Quaternion.identity;
        flippedX = false;
        animator.SetInteger("dir", DIR_TO_INT[this.dir]);
        animator.SetTrigger("idle");
        holdNode = map.nodes[x, y].GetNeighbour(this.dir);
    }
    /// <summary>
    /// Only throw targets do anything here. They add a beam from their cell to the map edge in
    /// `FLIP_DIR[dir]`, the same direction their spikes are thrown.
    /// </summary>
    public void MapInit()
    {
        switch (id)
        {
            case ID.THROW_TARGET:
                detectors.Add(map.GetBeamRectToMapEdge(x,y,FLIP_DIR[dir]));
                break;

        }
    }
    /// <summary>
    /// True when the node under this waiting target has turned solid, as a ghost wall closing on it.
    /// </summary>
    public bool BlockedCollisionCheck()
    {
        int tx = 0, ty = 0;
        TileAtVector3(transform.localPosition, ref tx, ref ty);
        return map.nodes[tx, ty].blocked != Dir.NONE;
    }
    /// <summary>
    /// Per-frame update, dispatched on `state`. In IDLE it moves the enemy first and then resolves
    /// collisions, so hits are tested against this frame's rect.
    /// </summary>
    public void Main()
    {
        switch (state)
        {
            case State.IDLE:
                switch (id)
                {
                    case ID.PATH_SPIKES:
                    case ID.PATH_TARGET:
                        // Each frame moves 1/`pathInterval` of the segment from `pathIndex` to the
                        // next point, and advances the index after `pathInterval` frames. For
                        // example, with an interval of 24 and a 48-unit segment, the enemy moves 2
                        // units per frame and reaches the next point after 24 frames.
                        if (pathPoints != null)
                        {
                            pathCount--;
                            PathMove(pathInterval);
                            if (pathCount <= 0)
                            {
                                // The modulo wraps the last point back to the first.
                                // `FormatPathPoints` has already mirrored open paths, so the wrap
                                // walks them back.
                                pathIndex = (pathIndex + 1) % pathPoints.Count;
                                pathCount = pathInterval;
                            }
                        }
                        else if(id == ID.PATH_TARGET)
                        {
                            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
                            float pathBobValue = Mathf.Cos((stateInfo.normalizedTime % 1f) * (Mathf.PI * 2f)) * 3f;
                            transform.localPosition = Vector3AtTile(x, y, zPref) + new Vector3(0, pathBobValue);
                        }
                        break;
                    // Hop targets move over 3 frames without updating the rect, because `HopMove`
                    // has already set the rect to a beam covering the whole hop. On arrival the
                    // rect shrinks back to the landing tile.
                    case ID.HOP_TARGET:
                        if (pathCount > 0)
                        {
                            pathCount--;
                            DestMove(3f, false);
                            if (pathCount == 0)
                            {
                                rect = RectAtTile(node.x, node.y);
                                // If no rebound starts, one queued turn is replayed as a new hop.
                                // Otherwise the target mounts on the neighbour in `dir`, and the
                                // grip check below decides whether it holds.
                                if (!ContinueHopMove())
                                {
                                    if (queuedMoves > 0)
                                    {
                                        queuedMoves--;
                                        HopMove();
                                    }
                                    else
                                    {
                                        holdNode = node.GetNeighbour(dir);
                                    }
                                }
                            }
                        }
                        break;
                    // Kick targets slide one cell at a time, and their rect follows them each
                    // frame.
                    case ID.KICK_TARGET:
                        if (pathCount > 0)
                        {
                            pathCount--;
                            DestMove(3f, true);
                            if (pathCount == 0)
                            {
                                if (!ContinueHopMove())
                                {
                                    Node checkNode = node.GetNeighbour(dir);
                    
                                    // Stops and mounts when there is no neighbour, or when the
                                    // neighbour blocks the facing side and holds no moving
                                    // traveller. Otherwise it slides one more cell over 3 frames.
                                    if (checkNode == null || ((checkNode.blocked & FLIP_DIR[dir]) != 0) && (checkNode.traveller == null || checkNode.traveller.flyDir == Dir.NONE))
                                    {
                                        animator.SetInteger("dir", DIR_TO_INT[dir]);
                                        animator.SetTrigger("idle");
                                        holdNode = node.GetNeighbour(dir);
                                    }
                                    else
                                    {
                                        pathCount = 3;
                                        start = node.Position(0f);
                                        node = checkNode;
                                        dest = checkNode.Position(0f);
                                    }
                                }
                            }
                        }
                        break;
                    case ID.THROW_SPIKES:
                        if (thrown)
                        {
                            ThrowMove();
                        }
                        break;
                }
                // No collisions are resolved once the level is won.
                if (Tile.gc.state != GameController.State.WIN)
                {
                    TravelTile travelTile;
                    bool overlapsSpikes = false;
                    for (int i = map.travelTiles.Count - 1; i > -1; i--)
                    {
                        travelTile = map.travelTiles[i];
                        if (travelTile.active && travelTile.state != TravelTile.State.DEAD && rect.Overlaps(travelTile.rect))
                        {
                            // Except for hop targets and thrown spikes, a traveller only counts if
                            // it reaches the enemy from the front of its flight. For example, a
                            // traveller flying UP is ignored while this enemy's centre is still
                            // below the traveller's bottom edge.
                            if (id != ID.HOP_TARGET && id != ID.THROW_SPIKES)
                            {
                                switch (travelTile.flyDir)
                                {
                                    case Dir.UP:
                                        if (rect.center.y < travelTile.rect.yMin)
                                        {
                                            continue;
                                        }
                                        break;

                                    case Dir.RIGHT:
                                        if (rect.center.x < travelTile.rect.xMin)
                                        {
                                            continue;
                                        }
                                        break;

                                    case Dir.DOWN:
                                        if (rect.center.y > travelTile.rect.yMax)
                                        {
                                            continue;
                                        }
                                        break;

                                    case Dir.LEFT:
                                        if (rect.center.x > travelTile.rect.xMax)
                                        {
                                            continue;
                                        }
                                        break;
                                }
                            }
                            if (target)
                            {
                                // A pushing traveller, or one flying the same way as a hop or kick
                                // target that is still moving, is killed instead (unless it is a
                                // ROCK). The target stays untouched and the loop moves on.
                                if (travelTile.state == TravelTile.State.PUSH ||
                                     ((id == ID.KICK_TARGET || id == ID.HOP_TARGET) && travelTile.flyDir == dir && pathCount > 0))
                                {
                                    if (travelTile.id != ID.ROCK)
                                    {
                                        travelTile.Death();
                                        continue;
                                    }
                                }
                                // A traveller whose death stack holds more than one entry, one
                                // that is pushing, or one that is not flying smashes the target to
                                // debris. Otherwise the target joins its stack. `skipStack` is
                                // true only for a resting traveller and selects the "hit-target"
                                // sound.
                                if (travelTile.deathStack.Count > 1 || travelTile.state == TravelTile.State.PUSH || travelTile.flyDir == Dir.NONE)
                                {
                                    SetDebris(travelTile.flyDir == Dir.NONE);
                                }
                                else
                                {
                                    SetStacked(travelTile);
                                }
                                travelTile.targetsHit++;
                                travelTile.travelLog |= TravelTile.TravelLog.HIT_TARGET;
                                Tile.gc.SetStutter(GameController.STUTTER_DELAY);
                                // A target takes at most one traveller hit per frame.
                                break;
                            }
                            switch (id)
                            {
                                // Path spikes explode once: they kill any traveller except a ROCK,
                                // spawn debris and effects, and then deactivate.
                                case ID.PATH_SPIKES:
                                    if (travelTile.id != ID.ROCK)
                                    {
                                        travelTile.Death();
                                    }
                                    Tile.gc.CreateDebris(Lib.inst.pathSpikesDebris, transform.localPosition, Dir.NONE);
                                    Tile.gc.CreatePrefabAt(Lib.inst.pathSpikesFxPrefab, transform.localPosition);
                                    Tile.gc.levelCamera.ShakeDir(Dir.UP, 8);
                                    SoundManager.QueueSound("mine-hit", 1f);
                                    active = false;
                                    break;

                                case ID.THROW_SPIKES:
                                case ID.SPIKES:
                                    switch (travelTile.id)
                                    {
                                        // A rock on fixed spikes smothers the flame, and
                                        // `overlapsSpikes` keeps it from being re-lit below this
                                        // frame. A rock is not harmed by either kind of spike.
                                        case ID.ROCK:
                                            if (id == ID.SPIKES)
                                            {
                                                animStateHash = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
                                                if (animStateHash != HASH_FLAME_SMOTHERED)
                                                {
                                                    animator.SetBool("smothered", true);
                                                }
                                                overlapsSpikes = true;
                                            }
                                            break;

                                        case ID.PLAYER:
                                            if (id == ID.THROW_SPIKES)
                                            {
                                                SoundManager.QueueSound("player-cut" + Rng.GetInt1(3), 1f);
                                            }
                                            goto default;

                                        default:
                                            travelTile.Death();
                                            break;
                                    }
                                    // Thrown spikes are used up by any traveller, including a rock
                                    // they cannot kill.
                                    if (id == ID.THROW_SPIKES)
                                    {
                                        ThrowDestroy();
                                    }
                                    break;
                            }
                        }
                    }
                    // Push walls smash targets, detonate path spikes, smother fixed spikes and use
                    // up thrown spikes. They are not harmed themselves.
                    for (int i = map.pushWalls.Count - 1; i > -1; i--)
                    {
                        Tile pushWall = map.pushWalls[i];
                        if (rect.Overlaps(pushWall.rect))
                        {
                            if (target)
                            {
                                SetDebris();
                                break;
                            }
                            switch (id)
                            {
                                case ID.PATH_SPIKES:
                                    Tile.gc.CreateDebris(Lib.inst.pathSpikesDebris, transform.localPosition, Dir.NONE);
                                    Tile.gc.CreatePrefabAt(Lib.inst.pathSpikesFxPrefab, transform.localPosition);
                                    Tile.gc.levelCamera.ShakeDir(Dir.UP, 8);
                                    SoundManager.QueueSound("mine-hit", 1f);
                                    active = false;
                                    break;

                                case ID.THROW_SPIKES:
                                case ID.SPIKES:
                                    if (id == ID.SPIKES)
                                    {
                                        animStateHash = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
                                        if (animStateHash != HASH_FLAME_SMOTHERED)
                                        {
                                            animator.SetBool("smothered", true);
                                        }
                                        overlapsSpikes = true;
                                    }
                                    if (id == ID.THROW_SPIKES)
                                    {
                                        ThrowDestroy();
                                    }
                                    break;
                            }
                        }
                    }
                    // Fixed spikes whose flame is smothered relight on the first frame with
                    // nothing over them.
                    if (id == ID.SPIKES && !overlapsSpikes)
                    {
                        animStateHash = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
                        if (animStateHash == HASH_FLAME_SMOTHERED)
                        {
                            animator.SetBool("smothered", false);
                        }
                    }
                    if (target && state == State.IDLE)
                    {
                        if (holdNode != null)
                        {
                            // The target falls when the gripped node's face toward it is not
                            // blocked, or when that node is neither `grabBlock` nor `teflon`.
                            // Otherwise a plain target re-tests its short state every frame, since
                            // neighbouring cells can change.
                            if ((holdNode.blocked & FLIP_DIR[dir]) == 0 ||
                                (!holdNode.grabBlock && !holdNode.teflon))
                            {
                                SetDebris();
                            }
                            else
                            {
                                if (id == ID.TARGET)
                                {
                                    TestShort();
                                }
                            }
                        }
                    }
                    if (state == State.IDLE)
                    {
                        switch (id)
                        {
                            case ID.THROW_TARGET:
                                if(turnCount != Tile.gc.turnCount)
                                {
                                    // The first detector that overlaps the player fires. The throw
                                    // spawns a ThrowSpikes tile on this cell facing
                                    // `FLIP_DIR[dir]`, and stamping `turnCount` blocks a second
                                    // throw until the turn count changes.
                                    for (int i = 0; i < detectors.Count; i++)
                                    {
                                        if (detectors[i].Overlaps(Tile.gc.player.rect))
                                        {
                                            animator.SetTrigger("fire");
                                            turnCount = Tile.gc.turnCount;
                                            Tile.CreateTile("ThrowSpikes", x, y, "entity", FLIP_DIR[dir], false, map);
                                            SoundManager.QueueSound("throw-ninja" + Rng.GetInt1(2), 1f);
                                            break;
                                        }
                                    }
                                }
                                break;
                        }
                        
                    }
                }
                break;
            case State.STACKED:
                // The stacked enemy's `localPosition` is added to the stacker's to find the point
                // it occupies, and the grid cell under that point is looked up.
                int stackX = 0, stackY = 0;
                Tile.TileAtVector3(stacker.transform.localPosition + transform.localPosition, ref stackX, ref stackY);
                Node stackNode = map.nodes[stackX, stackY];
                // The enemy drops off the stack when the cell it now covers, other than the
                // stacker's own cell, blocks the face toward the stacker's flight. It also drops
                // off when another traveller covers that point.
                if ((stackNode.blocked & FLIP_DIR[stacker.flyDir]) != 0 && (stacker.x != stackX || stacker.y != stackY))
                {
                    stacker.RemoveFromDeathStack(stackIndex);
                    break;
                }
                else
                {
                    for(int i = map.travelTiles.Count - 1; i > -1; i--)
                    {
                        TravelTile travelTile = map.travelTiles[i];
                        if(travelTile != stacker)
                        {
                            if(travelTile.rect.Contains(new Vector2(transform.localPosition.x + stacker.transform.localPosition.x, transform.localPosition.y + stacker.transform.localPosition.y)))
                            {
                                stacker.RemoveFromDeathStack(stackIndex);
                                break;
                            }
                        }
                    }
                }
                // Only an enemy not yet turned to debris goes on to hit idle enemies it passes
                // over.
                if (state != State.DEBRIS)
                {
                    for(int i = map.enemies.Count - 1; i > -1; i--)
                    {
                        Enemy enemy = map.enemies[i];
                        if (enemy != this && enemy.state == State.IDLE)
                        {
                            Vector2 point = new Vector2(transform.localPosition.x + stacker.transform.localPosition.x, transform.localPosition.y + stacker.transform.localPosition.y);
                            if(enemy.rect.Contains(point))
                            {
                                if (enemy.target)
                                {
                                    // Only the top of the stack, the last index, adds a newly hit
                                    // target to the same stacker. A lower entry smashes that
                                    // target to debris instead, and either way the stacker is
                                    // credited with the hit.
                                    if (stackIndex == stacker.deathStack.Count - 1)
                                    {
                                        enemy.SetStacked(stacker);
                                    }
                                    else
                                    {
                                        enemy.SetDebris(true);
                                    }
                                    stacker.targetsHit++;
                                    Tile.gc.SetStutter(GameController.STUTTER_DELAY);
                                }
                                else
                                {
                                    // A non-target hazard, such as spikes, knocks this enemy off
                                    // the stack.
                                    stacker.RemoveFromDeathStack(stackIndex);
                                }
                            }
                        }
                    }
                }
                break;
            case State.DEBRIS:
                // Debris plays out through its gravity graphic. The enemy deactivates once that
                // graphic reports it has finished.
                if (gfx.active)
                {
                    gfx.Main();
                }
                else
                {
                    active = false;
                }
                break;
        }
    }
    /// <summary>
    /// Returns true while a move should go on: either frames remain, or a rebound was started with
    /// `HopMove`. Returns false when the enemy has settled and the caller should mount it.
    /// </summary>
    public bool ContinueHopMove()
    {
        // used for both hop and kick targets, as they have the same end animation and mechanics
        if (node.detectCalls.Count > 0)
        {
            // Detect callbacks registered on the landing node run with this enemy as their
            // argument.
            foreach(Node.DetectCall call in node.detectCalls)
            {
                call(this);
            }
        }
        if (pathCount == 0)
        {
            Node checkNode = node.GetNeighbour(dir);
            // A rebound is only considered when the neighbour in `dir` blocks its face toward this
            // enemy. Otherwise false is returned and the caller mounts on a node that gives no
            // grip, which `Main` then turns to debris.
            if(checkNode != null && (checkNode.blocked & FLIP_DIR[dir]) != 0)
            {
                if (checkNode.destructible > 0)
                {
                    Tile wall = map.layers["tile"][checkNode.x, checkNode.y];
                    if (wall != null)
                    {
                        // smash through walls
                        wall.DestroyBreakWall();
                        // The enemy hops away only if this smash has used up the wall. A wall that
                        // still has `destructible` left stops the enemy, and it mounts.
                        if (checkNode.destructible == 0)
                        {
                            HopMove();
                            return true;
                        }
                    }
                }
                else if (checkNode.traveller != null)
                {
                    // A resting traveller is bounced off. A PLAYER or BREAK_ROCK is killed by the
                    // impact, while other resting travellers survive it.
                    if (checkNode.traveller.flyDir == Dir.NONE)
                    {
                        if (checkNode.traveller.id == ID.PLAYER || checkNode.traveller.id == ID.BREAK_ROCK)
                        {
                            checkNode.traveller.Death();
                        }
                        HopMove();
                        return true;
                    }
                }
                else
                {
                    // Teflon bounces the enemy in every direction except DOWN, and surfaces that
                    // cannot be gripped always bounce it. Grabbable surfaces fall through to
                    // false, so the enemy mounts.
                    if (checkNode.teflon)
                    {
                        if (dir != Dir.DOWN)
                        {
                            HopMove();
                            return true;
                        }
                    }
                    else if (!checkNode.grabBlock)
                    {
                        HopMove();
                        return true;
                    }
                }
            }
        }
        else
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Only an active, idle enemy that is stationary and mounted changes animation. The bubble
    /// graphic is shown only for hop targets.
    /// </summary>
    public void SetCharged(bool value)
    {
        if (active && state == State.IDLE && pathCount <= 0 && holdNode != null)
        {
            if (value)
            {
                animator.SetTrigger("charge");
            }
            else
            {
                animator.SetTrigger("idle");
            }
            if (id == ID.HOP_TARGET)
            {
                extraGfx[0].renderer.enabled = value;
            }
        }
    }
    /// <summary>
    /// Shows the "short" pose when the cell each case checks is on the map edge, is a trap door, or
    /// is blocked toward `dir` with no traveller in it. The pose is undone when none of these hold.
    /// </summary>
    public void TestShort()
    {
        Node checkNode;
        switch (dir)
        {
            case Dir.DOWN:
                checkNode = map.nodes[x, y - 1];
                if (y == 0 || (checkNode.trapDoor & Dir.DOWN) != 0 || ((checkNode.blocked & Dir.DOWN) != 0 && checkNode.traveller == null))
                {
                    if (!shortSet)
                    {
                        animator.SetTrigger("short");
                        // The rotation comes from the direction named in each case, and `shortSet`
                        // keeps the trigger from re-firing every frame while the state holds.
                        transform.localRotation = rotation = DIR_TO_ROT[Dir.UP];
                        shortSet = true;
                    }
                }
                else
                {
                    if(shortSet)
                    {
                        animator.SetTrigger("idle");
                        transform.localRotation = rotation = Quaternion.identity;
                        shortSet = false;
                    }
                }
                break;
            case Dir.LEFT:
                checkNode = map.nodes[x + 1, y];
                if (x == Tile.gc.width - 1 || (checkNode.trapDoor & Dir.LEFT) != 0 || ((checkNode.blocked & Dir.LEFT) != 0 && checkNode.traveller == null))
                {
                    if (!shortSet)
                    {
                        animator.SetTrigger("short");
                        transform.localRotation = rotation = DIR_TO_ROT[Dir.RIGHT];
                        shortSet = true;
                    }
                }
                else
                {
                    if (shortSet)
                    {
                        animator.SetTrigger("idle");
                        transform.localRotation = rotation = Quaternion.identity;
                        shortSet = false;
                    }
                }
                break;
            case Dir.UP:
                checkNode = map.nodes[x, y + 1];
                if (y == Tile.gc.height - 1 || (checkNode.trapDoor & Dir.UP) != 0 || ((checkNode.blocked & Dir.UP) != 0 && checkNode.traveller == null))
                {
                    if (!shortSet)
                    {
                        animator.SetTrigger("short");
                        transform.localRotation = rotation = DIR_TO_ROT[Dir.DOWN];
                        shortSet = true;
                    }
                }
                else
                {
                    if (shortSet)
                    {
                        animator.SetTrigger("idle");
                        transform.localRotation = rotation = Quaternion.identity;
                        shortSet = false;
                    }
                }
                break;
            case Dir.RIGHT:
                checkNode = map.nodes[x - 1, y];
                if (x == 0 || (checkNode.trapDoor & Dir.RIGHT) != 0 || ((checkNode.blocked & Dir.RIGHT) != 0 && checkNode.traveller == null))
                {
                    if (!shortSet)
                    {
                        animator.SetTrigger("short");
                        transform.localRotation = rotation = DIR_TO_ROT[Dir.LEFT];
                        shortSet = true;
                    }
                }
                else
                {
                    if (shortSet)
                    {
                        animator.SetTrigger("idle");
                        transform.localRotation = rotation = Quaternion.identity;
                        shortSet = false;
                    }
                }
                break;
        }
    }
    public void SetStacked(TravelTile t)
    {
        // `stackIndex` is read before `AddToDeathStack`, so the first enemy stacked on a traveller
        // gets index 0.
        map.HitResetCheck(this);
        Vector3 pos = transform.localPosition;
        Tile.gc.levelCamera.ShakeDir(t.flyDir, 8);
        state = State.STACKED;
        stackIndex = t.deathStack.Count;
        stacker = t;
        // The local `dir` from `AddToDeathStack` shadows the field, so it only sets the hit
        // animation and the debris direction. The enemy's own `dir` is left unchanged.
        Dir dir = t.AddToDeathStack(this);
        animator.SetInteger("dir", DIR_TO_INT[dir]);
        animator.SetTrigger("hit");
        SoundManager.QueueSound("hit-target" + Rng.GetInt1(4), 0.5f);
        switch (id)
        {
            case ID.PATH_TARGET:
                // Path and throw targets leave a debris piece at their position from before the
                // hit.
                Tile.gc.CreateDebris(Lib.inst.pathTargetDebris, pos, FLIP_DIR[dir]);
                break;
            case ID.THROW_TARGET:
                Tile.gc.CreateDebris(Lib.inst.throwTargetDebris, pos, FLIP_DIR[dir]);
                break;
        }
    }
    /// <summary>
    /// Turns the enemy into falling debris. The target bookkeeping is guarded by `state != DEBRIS`,
    /// so it runs at most once per enemy even if the enemy is smashed again.
    /// </summary>
    public void SetDebris(bool skipStack = false)
    {
        map.HitResetCheck(this);
        if (target && state != State.DEBRIS)
        {
            map.targets--;
            int val = Achievements.Track("dead_ninjas");
            // The unlock fires only on the exact call that returns 100.
            if (val == 100)
            {
                Achievements.Unlock(Achievements.ID.HUNDRED_DEAD_NINJAS);
            }
            deathVocalCount--;
            if (deathVocalCount <= 0)
            {
                SoundManager.QueueSound("ninja-die" + Rng.GetInt1(5));
                // The next death vocal comes after DEATH_VOCAL_DELAY + GetInt1(3) more kills, so
                // every kill doesn't shout.
                deathVocalCount = DEATH_VOCAL_DELAY + Rng.GetInt1(3);
            }
            if (skipStack)
            {
                SoundManager.QueueSound("hit-target" + Rng.GetInt1(4), 0.5f, "hit-target");
            }
            else
            {

                SoundManager.QueueSound("ninja-debris" + Rng.GetInt1(3), 0.5f, "ninja-debris");
            }
        }
        // The enemy leaves its parent for the effects anchor, so it no longer follows a stacker.
        transform.parent = Tile.gc.fxAnchor.transform;
        float speed = 9;
        Vector3 move;
        // The launch velocity depends on the stacker's flight, with a base speed of 9. For the
        // default case, x = -4.5 + GetFloat(9) and y = 4.5 + GetFloat(9). An enemy that was never
        // stacked uses this same default.
        if (stacker != null)
        {
            switch (stacker.flyDir)
            {
                case Dir.UP:
                    move = new Vector3((-speed * 0.5f) + Rng.GetFloat(speed), Rng.GetFloat(-speed * 0.5f));
                    break;
                case Dir.RIGHT:
                    move = new Vector3((-speed * 0.5f) + Rng.GetFloat(-speed), (speed * 0.5f) + Rng.GetFloat(speed));
                    break;
                case Dir.DOWN:
                    move = new Vector3((-speed * 0.5f) + Rng.GetFloat(speed), speed + Rng.GetFloat(speed));
                    break;
                case Dir.LEFT:
                    move = new Vector3((speed * 0.5f) + Rng.GetFloat(speed), (speed * 0.5f) + Rng.GetFloat(speed));
                    break;
                default:
                    move = new Vector3((-speed * 0.5f) + Rng.GetFloat(speed), (speed * 0.5f) + Rng.GetFloat(speed));
                    break;
            }
        }
        else
        {
            move = new Vector3((-speed * 0.5f) + Rng.GetFloat(speed), (speed * 0.5f) + Rng.GetFloat(speed));
        }
        animator.SetInteger("dead", Rng.GetInt1(4));
        renderer.sortingLayerName = "fx";
        Tile.gc.CreatePrefabAt(Lib.inst.targetWallFxPrefab, transform.localPosition);
        // From here `Main`'s DEBRIS branch runs this graphic every frame until it finishes.
        gfx = new GravityGfx(renderer, transform.localPosition, move, DAMPING, GRAVITY);
        state = State.DEBRIS;
    }
    /// <summary>
    /// Moves one 1/`interval` share of the current segment each call. For example, going from (0,0)
    /// to (48,0) with an interval of 24 adds (2,0) per frame.
    /// </summary>
    public void PathMove(float interval)
    {
        Vector3 step = (pathPoints[(pathIndex + 1) % pathPoints.Count] - pathPoints[pathIndex]) / interval;
        transform.localPosition += step;
        UpdateRect();
    }
    public void DestMove(float interval, bool rectUpdate = true)
    {
        // Hop targets pass `rectUpdate` false so that their beam-shaped rect from `HopMove` stays
        // in place during the move.
        Vector3 step = (dest - start) / interval;
        transform.localPosition += step;
        if (rectUpdate)
        {
            UpdateRect();
        }
    }
    /// <summary>
    /// Moves a thrown spike one step and finds the cell it is now over. That cell's detect
    /// callbacks receive this enemy.
    /// </summary>
    public void ThrowMove()
    {
        transform.localPosition += throwSpeed ;
        int x = 0, y = 0;
        Tile.TileAtVector3(transform.localPosition, ref x, ref y);
        Node checkNode = map.nodes[x, y];
        if (checkNode.detectCalls.Count > 0)
        {
            foreach (Node.DetectCall call in checkNode.detectCalls)
            {
                call(this);
            }
        }

        // When the cell blocks the face the spike is arriving at, it breaks one layer of a
        // breakable wall or kills an active traveller that is not a ROCK. It then stops.
        if ((checkNode.blocked & FLIP_DIR[dir]) != 0)
        {
            if(checkNode.destructible > 0)
            {
                Tile wall = map.layers["tile"][checkNode.x, checkNode.y];
                if(wall != null)
                {
                    wall.DestroyBreakWall();
                    Tile.gc.levelCamera.ShakeDir(dir, 2);
                }
            }
            else if (checkNode.traveller != null && checkNode.traveller.active)
            {
                switch (checkNode.traveller.id)
                {
                    case ID.ROCK:
                        break;

                    default:
                        checkNode.traveller.Death();
                        break;
                }
            }
            // The spike snaps to half a tile back from the cell centre along `FLIP_DIR[dir]`, so
            // its impact effect plays at the edge of the cell.
            transform.localPosition = Vector3AtTile(x, y, zPref) + (DIR_TO_STEP[FLIP_DIR[dir]] * GameController.SCALE * 0.5f);
            thrown = false;
            ThrowDestroy();
        }
        UpdateRect();
    }
    public void ThrowDestroy()
    {
        // The `active` guard makes the effect and sound play once, even when both `ThrowMove` and
        // the collision code in `Main` destroy the same spike.
        if (active)
        {
            Tile.gc.CreatePrefabAt(Lib.inst.throwSpikesFxPrefab, transform.localPosition);
            SoundManager.QueueSound("throw-hit" + Rng.GetInt1(2));
            active = false;
        }
    }
    /// <summary>
    /// Called per turn for hop and kick targets. A hop target that is still moving queues the turn,
    /// and one at rest discharges and hops.
    /// </summary>
    public void TurnTaken()
    {
        switch (id)
        {
            case ID.HOP_TARGET:
                if (pathCount > 0)
                {
                    queuedMoves++;
                }
                else
                {
                    SetCharged(false);
                    HopMove();
                }
                break;

            case ID.KICK_TARGET:
                // Kick targets only react while mounted, because `HopMove` clears `holdNode`, so
                // turns taken during a slide are ignored.
                if (holdNode != null)
                {
                    HopMove();
                }
                break;
        }

    }
    /// <summary>
    /// Starts a 3-frame move with `dir` set to `FLIP_DIR[dir]` and unmounts the enemy. Callers rely
    /// on the move being in flight while `pathCount` is above zero.
    /// </summary>
    public void HopMove()
    {
        pathCount = 3;
        dir = FLIP_DIR[dir];
        animator.SetInteger("dir", DIR_TO_INT[dir]);
        animator.SetTrigger("move");
        start = node.Position(0f);
        holdNode = null;

        switch (id)
        {
            case ID.HOP_TARGET:
                // A hop target travels as far as `map.WalkNode` takes it, and its rect becomes the
                // beam from its start cell along the new `dir`, so the whole path can hit things
                // during the move.
                rect = map.GetBeamRect(node.x, node.y, dir, true);
                node = map.WalkNode(node, dir);
                dest = node.Position(0f);
                SoundManager.QueueSound("fast" + Rng.GetInt1(3), 1f, "fast");
                break;

            case ID.KICK_TARGET:
                Node nextNode = node.GetNeighbour(dir);
                // A kick target moves one cell unless the blocked-face test matches, in which case
                // `dest` equals `start` and it plays the move in place.
                if(nextNode == null || (nextNode.blocked & FLIP_DIR[dir]) != dir)
                {
                    dest = start;
                }
                else
                {
                    node = nextNode;
                    dest = nextNode.Position(0f);
                }
                break;
        }
    }
    /// <summary>
    /// Snaps the enemy to node `n` in both grid coordinates and position. `holdNode` and any move
    /// in progress are left unchanged.
    /// </summary>
    public void TeleportToNode(Node n)
    {
        node = n;
        x = n.x;
        y = n.y;
        SetToTile();
    }
    /// <summary>
    /// Builds the dotted trail graphics from `pathPoints` while they are still in grid units,
    /// before `FormatPathPoints` scales them. Each point gets an end cap or a corner or straight
    /// piece, and a gap longer than one cell is filled with straight dots.
    /// </summary>
    public void CreatePathGraphic()
    {
        if (extraGfx == null)
        {
            extraGfx = new List<Gfx>();
        }
        Sprite dot = null;
        Vector3 pos1 = new Vector3(), pos2 = new Vector3(), pos3 = new Vector3(), checkPos;
        Vector3 adjustPos = new Vector3(12, -12);
        for (int i = 0; i < pathPoints.Count; i++)
        {
            // `pos1` and `pos3` keep their previous values at the ends of the list. On the last
            // point, `pos3` still equals that point, so the distance below is 0 and no filler is
            // added.
            if(i > 0)
            {
                pos1 = pathPoints[i - 1];
            }
            pos2 = pathPoints[i];
            if(i < pathPoints.Count - 1)
            {
                pos3 = pathPoints[i + 1];
            }
            // The first point takes an end cap chosen from the direction to the next point. Middle
            // points take a straight piece when both neighbours line up, or a corner otherwise.
            if(i == 0)
            {
                if (pos3.y > pos2.y)
                {
                    dot = Lib.inst.pathDots[END_DOWN];
                }
                else if (pos3.y < pos2.y)
                {
                    dot = Lib.inst.pathDots[END_UP];
                }
                else if (pos3.x < pos2.x)
                {
                    dot = Lib.inst.pathDots[END_LEFT];
                }
                else if (pos3.x > pos2.x)
                {
                    dot = Lib.inst.pathDots[END_RIGHT];
                }
            }
            else if (i < pathPoints.Count - 1)
            {
                if (pos1.y == pos2.y)
                {
                    if (pos3.y == pos2.y)
                    {
                        dot = Lib.inst.pathDots[HORIZ];
                    }
                    else if (pos3.y < pos2.y)
                    {
                        if (pos1.x < pos2.x)
                        {
                            dot = Lib.inst.pathDots[BR];
                        }
                        else
                        {
                            dot = Lib.inst.pathDots[BL];
                        }
                    }
                    else
                    {
                        if (pos1.x < pos2.x)
                        {
                            dot = Lib.inst.pathDots[TR];
                        }
                        else
                        {
                            dot = Lib.inst.pathDots[TL];
                        }
                    }
                }
                else if (pos1.x == pos2.x)
                {
                    if (pos3.x == pos2.x)
                    {
                        dot = Lib.inst.pathDots[VERT];
                    }
                    else if (pos3.x > pos2.x)
                    {
                        if (pos1.y > pos2.y)
                        {
                            dot = Lib.inst.pathDots[TL];
                        }
                        else
                        {
                            dot = Lib.inst.pathDots[BL];
                        }
                    }
                    else
                    {
                        if (pos1.y > pos2.y)
                        {
                            dot = Lib.inst.pathDots[TR];
                        }
                        else
                        {
                            dot = Lib.inst.pathDots[BR];
                        }
                    }
                }
            }
            else
            {
                if (pos1.y < pos2.y)
                {
                    dot = Lib.inst.pathDots[END_UP];
                }
                else if (pos1.y > pos2.y)
                {
                    dot = Lib.inst.pathDots[END_DOWN];
                }
                else if (pos1.x < pos2.x)
                {
                    dot = Lib.inst.pathDots[END_LEFT];
                }
                else if (pos1.x > pos2.x)
                {
                    dot = Lib.inst.pathDots[END_RIGHT];
                }
            }
            // Grid y is flipped against the map height, scaled, then offset by (12,-12). For
            // example, point (2,3) on a map of height 10 lands at (2,7) * SCALE + (12,-12).
            checkPos = new Vector3(pos2.x, map.height - pos2.y) * GameController.SCALE + adjustPos;
            extraGfx.Add(new Gfx(Tile.gc.CreateSpriteObj(dot, checkPos, "paths", "path")));
            // The distance is truncated to whole cells. From (2,3) to (5,3) it is 3, so filler
            // dots go at (3,3) and (4,3), and the loop stops at 1.
            int dist = (int)Vector3.Distance(pos2, pos3);
            if(dist > 1)
            {
                if (pos3.x == pos2.x)
                {
                    dot = Lib.inst.pathDots[VERT];
                }
                else
                {
                    dot = Lib.inst.pathDots[HORIZ];
                }
                while(dist > 1)
                {
                    pos2 = Vector3.MoveTowards(pos2, pos3, 1);
                    checkPos = new Vector3(pos2.x, map.height - pos2.y) * GameController.SCALE + adjustPos;
                    extraGfx.Add(new Gfx(Tile.gc.CreateSpriteObj(dot, checkPos, "paths", "path")));
                    dist--;
                }
            }
        }
    }
    /// <summary>
    /// Draws the trail first, then converts the grid points to scaled positions whose z comes from
    /// y through `Map.Y_Z`. It then closes or mirrors the path and sets the speed.
    /// </summary>
    public override void FormatPathPoints(bool loop)
    {

        CreatePathGraphic();
        for (int i = 0; i < pathPoints.Count; i++)
        {
            float z = map.height - pathPoints[i].y * GameController.SCALE;
            pathPoints[i] = new Vector3(pathPoints[i].x * GameController.SCALE, z, z * Map.Y_Z);
        }
        // With more than two points, an open path gets its interior points appended in reverse, so
        // A,B,C,D becomes A,B,C,D,C,B and `PathMove`'s wrap goes back to A. A path whose last
        // point repeats the first drops that duplicate.
        if (loop && pathPoints.Count > 2)
        {
            if (pathPoints[0].x != pathPoints[pathPoints.Count - 1].x || pathPoints[0].y != pathPoints[pathPoints.Count - 1].y)
            {
                for(int i = pathPoints.Count - 2; i > 0; i--)
                {
                    pathPoints.Add(pathPoints[i]);
                }
            }
            else
            {
                pathPoints.RemoveAt(pathPoints.Count - 1);
            }
        }
        pathInterval = 24;
        // Faster variants halve or quarter the interval and are renamed to their base id, so
        // `Main` and the constructor only need the base cases from then on.
        switch (id)
        {
            case ID.PATH_SPIKES2:
                pathInterval = 12;
                id = ID.PATH_SPIKES;
                break;
            case ID.PATH_SPIKES3:
                pathInterval = 6;
                id = ID.PATH_SPIKES;
                break;
            case ID.PATH_TARGET2:
                pathInterval = 12;
                id = ID.PATH_TARGET;
                break;
            case ID.PATH_TARGET3:
                pathInterval = 6;
                id = ID.PATH_TARGET;
                break;
        }
        // The countdown starts full, so the first segment lasts a whole interval.
        pathCount = pathInterval;
    }
    /// <summary>
    /// Unregisters charge enemies and releases every extra graphic before destroying the
    /// GameObject. The `pool` argument is not read here.
    /// </summary>
    public override void Kill(bool pool)
    {
        if (charges)
        {
            map.chargeEnemies.Remove(this);
        }
        if (extraGfx != null)
        {
            // Plain path dots go back to the sprite pool; the animated charge bubble is destroyed.
            foreach(Gfx gfx in extraGfx)
            {
                Tile.gc.DestroySpriteObj(gfx.renderer, gfx.animator == null);
            }
        }
        Destroy(gameObject);
    }
}
