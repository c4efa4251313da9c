using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One piece of a level, at a grid position (x right, y down). Walls and the other fixed pieces
/// are plain Tiles; Enemy and TravelTile build on it. The GameObject is made in the constructor,
/// from the kind's Lib prefab or sprite, so subclasses can use transform, renderer and animator
/// at once.
/// </summary>
public class Tile
{
    public static GameController gc;

    [System.Flags]
    public enum Dir
    {
        // NULL and NONE are one value: no direction, no sides.
        NONE = 0,
        NULL = 0,
        UP = 1,
        RIGHT = 2,
        DOWN = 4,
        LEFT = 8
    }

    public enum ID
    {
        PLAYER,
        ROCK,
        BREAK_ROCK,
        TARGET,
        PATH_TARGET,
        PATH_TARGET2,
        PATH_TARGET3,
        KICK_TARGET,
        HOP_TARGET,
        THROW_TARGET,
        SPIKES,
        PATH_SPIKES,
        PATH_SPIKES2,
        PATH_SPIKES3,
        THROW_SPIKES,
        WALL,
        GRAB_BLOCK,
        TEFLON,
        TRAP_DOOR,
        BREAK_WALL,
        GHOST_WALL,
        GHOST_SWITCH,
        PUSH_WALL,
        TELE_POT
    }

    public const Dir ALL_DIRS = Dir.UP | Dir.RIGHT | Dir.DOWN | Dir.LEFT;
    // Tile centres fall on whole units (12 + 24n), so sprites need no extra offset.
    public static Vector3 PIX_FIX = new Vector3(0, 0, 0);
    // Debris motion per frame, in world units (y up).
    public const float DAMPING = 0.98f;
    public const float GRAVITY = -0.5f;

    // The number of '+' signs after a level name turns it clockwise from UP.
    public static Dictionary<int, Dir> INDEX_TO_DIR = new Dictionary<int, Dir> {
        { 0, Dir.UP }, { 1, Dir.RIGHT }, { 2, Dir.DOWN }, { 3, Dir.LEFT }
    };
    public static Dictionary<Dir, Dir> FLIP_DIR = new Dictionary<Dir, Dir> {
        { Dir.NONE, Dir.NONE }, { Dir.UP, Dir.DOWN }, { Dir.RIGHT, Dir.LEFT }, { Dir.DOWN, Dir.UP }, { Dir.LEFT, Dir.RIGHT }
    };
    // Index into Node.nextTo: 0 up, 1 right, 2 down, 3 left.
    public static Dictionary<Dir, int> DIR_NUM = new Dictionary<Dir, int> {
        { Dir.UP, 0 }, { Dir.RIGHT, 1 }, { Dir.DOWN, 2 }, { Dir.LEFT, 3 }
    };
    // The animators' "dir" parameter.
    public static Dictionary<Dir, int> DIR_TO_INT = new Dictionary<Dir, int> {
        { Dir.UP, 0 }, { Dir.RIGHT, 1 }, { Dir.DOWN, 2 }, { Dir.LEFT, 3 }
    };
    // One world unit in each direction; world y points up while tile y counts down.
    public static Dictionary<Dir, Vector3> DIR_TO_STEP = new Dictionary<Dir, Vector3> {
        { Dir.NONE, new Vector3(0, 0) }, { Dir.UP, new Vector3(0, 1) }, { Dir.RIGHT, new Vector3(1, 0) },
        { Dir.DOWN, new Vector3(0, -1) }, { Dir.LEFT, new Vector3(-1, 0) }
    };
    public static Dictionary<Dir, Quaternion> DIR_TO_ROT;
    // Kinds in the "tile" layer that kill a traveller standing in their cell when the ghost walls
    // toggle: a ghost wall closing on it, or teflon put under it.
    public static Dictionary<ID, bool> killsWhenItSpawns;

    public ID id;
    public int x;
    public int y;
    public Dir dir;
    public bool flippedX;
    public string layerKey;
    public Map map;
    public Rect rect;
    public bool active;
    public GameObject gameObject;
    public Transform transform;
    public SpriteRenderer renderer;
    public Animator animator;
    public Quaternion rotation;
    public float zPref;
    public Gfx gfx;
    public List<Gfx> extraGfx;
    public int turnCount;
    public List<Vector3> pathPoints;

    // True when the object came from GameController.CreateSpriteObj, so Kill hands it back there.
    bool spriteObj;
    // Frames left in a push wall's move to its next node.
    int moveCount;

    /// <summary>
    /// Sets the tables that need the engine's maths; InitGame.Go runs it once before any map.
    /// </summary>
    public static void InitRotationConstants()
    {
        // Turning clockwise, as the '+' signs in level names do.
        DIR_TO_ROT = new Dictionary<Dir, Quaternion> {
            { Dir.UP, Quaternion.identity },
            { Dir.RIGHT, Quaternion.Euler(new Vector3(0, 0, -90)) },
            { Dir.DOWN, Quaternion.Euler(new Vector3(0, 0, 180)) },
            { Dir.LEFT, Quaternion.Euler(new Vector3(0, 0, 90)) }
        };
        killsWhenItSpawns = new Dictionary<ID, bool>();
        foreach (ID i in System.Enum.GetValues(typeof(ID)))
        {
            killsWhenItSpawns[i] = (i == ID.GHOST_WALL || i == ID.TEFLON);
        }
    }

    public Tile(string name, int x, int y, string layerKey, Dir dir, bool flippedX, Map map)
    {
        int num;
        ParseName(name, out id, out num);
        this.x = x;
        this.y = y;
        this.layerKey = layerKey;
        this.dir = dir;
        this.flippedX = flippedX;
        this.map = map;
        active = true;

        switch (id)
        {
            case ID.PLAYER:
                zPref = Map.PLAYER_Z;
                break;
            case ID.ROCK:
            case ID.BREAK_ROCK:
                zPref = Map.TRAVELLER_Z;
                break;
            case ID.SPIKES:
            case ID.PATH_SPIKES:
            case ID.PATH_SPIKES2:
            case ID.PATH_SPIKES3:
            case ID.THROW_SPIKES:
                zPref = Map.SPIKES_Z;
                break;
            case ID.TARGET:
            case ID.PATH_TARGET:
            case ID.PATH_TARGET2:
            case ID.PATH_TARGET3:
            case ID.KICK_TARGET:
            case ID.HOP_TARGET:
            case ID.THROW_TARGET:
                zPref = Map.TARGET_Z;
                break;
        }

        GameObject prefab = null;
        Sprite sprite = null;
        switch (id)
        {
            case ID.PLAYER: prefab = Lib.inst.playerPrefab; break;
            case ID.ROCK: prefab = Lib.inst.rockPrefab; break;
            case ID.BREAK_ROCK: prefab = Lib.inst.breakRockPrefab; break;
            case ID.TARGET: prefab = Lib.inst.targetPrefab; break;
            case ID.PATH_TARGET:
            case ID.PATH_TARGET2:
            case ID.PATH_TARGET3: prefab = Lib.inst.pathTargetPrefab; break;
            case ID.KICK_TARGET: prefab = Lib.inst.kickTargetPrefab; break;
            case ID.HOP_TARGET: prefab = Lib.inst.hopTargetPrefab; break;
            case ID.THROW_TARGET: prefab = Lib.inst.throwTargetPrefab; break;
            case ID.SPIKES: prefab = Lib.inst.flamePrefab; break;
            case ID.PATH_SPIKES:
            case ID.PATH_SPIKES2:
            case ID.PATH_SPIKES3: prefab = Lib.inst.pathSpikesPrefab; break;
            case ID.THROW_SPIKES: prefab = Lib.inst.throwSpikesPrefab; break;
            case ID.TEFLON: prefab = Lib.inst.teflonPrefab; break;
            case ID.TRAP_DOOR: prefab = Lib.inst.trapDoorPrefab; break;
            case ID.BREAK_WALL: prefab = Lib.inst.breakWallPrefab; break;
            case ID.GHOST_WALL: prefab = Lib.inst.ghostWallPrefab; break;
            case ID.GHOST_SWITCH: prefab = Lib.inst.ghostSwitchPrefab; break;
            case ID.WALL:
            case ID.GRAB_BLOCK: sprite = Lib.inst.walls[num - 1]; break;
            case ID.PUSH_WALL: sprite = Lib.inst.pushWall; break;
            case ID.TELE_POT: sprite = Lib.inst.telePots[num - 1]; break;
        }
        if (prefab != null)
        {
            gameObject = gc.CreatePrefabAt(prefab, x, y, zPref);
            renderer = gameObject.GetComponent<SpriteRenderer>();
            animator = gameObject.GetComponent<Animator>();
        }
        else
        {
            renderer = gc.CreateSpriteObj(sprite, Vector3AtTile(x, y, zPref), "tiles", name);
            gameObject = renderer.gameObject;
            spriteObj = true;
        }
        transform = gameObject.transform;
        transform.localRotation = rotation = DIR_TO_ROT[dir];
        if (flippedX)
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
        UpdateRect();
    }

    /// <summary>
    /// A level name is the ID in PascalCase ("ThrowSpikes" is THROW_SPIKES), and may end in a
    /// number that the kind reads (a sprite, a strength): "Wall3" is WALL with 3. False for names
    /// that are no ID.
    /// </summary>
    static bool ParseName(string name, out ID id, out int num)
    {
        string key = string.Empty;
        for (int i = 0; i < name.Length; i++)
        {
            if (i > 0 && char.IsUpper(name[i]))
            {
                key += "_";
            }
            key += char.ToUpper(name[i]);
        }
        num = 1;
        id = ID.PLAYER;
        if (!System.Enum.IsDefined(typeof(ID), key))
        {
            int digits = key.Length;
            while (digits > 0 && char.IsDigit(key[digits - 1]))
            {
                digits--;
            }
            if (digits == key.Length || digits == 0)
            {
                return false;
            }
            num = int.Parse(key.Substring(digits));
            key = key.Substring(0, digits);
            if (!System.Enum.IsDefined(typeof(ID), key))
            {
                return false;
            }
        }
        id = (ID)System.Enum.Parse(typeof(ID), key);
        return true;
    }

    /// <summary>
    /// Builds the piece a level names at x,y and registers it where the map and GameController
    /// read it. Names (layer "tile" for fixed pieces, "entity" for moving ones):
    ///   Player (its '+' count gives the side it holds: "Player++" stands on the floor), Rock,
    ///   BreakRock, Target, PathTarget/2/3, KickTarget, HopTarget, ThrowTarget (a target's '+'
    ///   count gives the way it faces, away from its wall: "Target" stands on the floor),
    ///   Spikes (a flame), PathSpikes/2/3 (a mine), ThrowSpikes (made by throw targets);
    ///   Wall[n] and GrabBlock[n]: blocks drawn with Lib.walls[n-1] (default 1); only grab blocks
    ///     hold targets;
    ///   Teflon: a block that nothing clings to; TrapDoor: blocks from its facing side only
    ///     (UP, as "TrapDoor", is a floor entered from below);
    ///   BreakWall[n]: a block that breaks after n hits (default 1);
    ///   GhostWall[n]: solid, or open at the start with n = 2; GhostSwitch: a block that toggles
    ///     every ghost wall when a traveller lands against it;
    ///   PushWall (layer "entity"): a block pushed along the PushWallTrack sprites of the rails
    ///     layer;
    ///   TelePot[n]: pots pair in reading order, drawn with Lib.telePots[n-1];
    ///   KillFirst, KillLast (layer "levelControl", after the target's layer): mark the target in
    ///     their cell and make no tile.
    /// Any other name makes nothing and returns null.
    /// </summary>
    public static Tile CreateTile(string name, int x, int y, string layerKey, Dir dir, bool flippedX, Map map)
    {
        if (name == "KillFirst" || name == "KillLast")
        {
            Enemy marked = (map.layers["entity"][x, y] ?? map.layers["tile"][x, y]) as Enemy;
            if (marked != null)
            {
                if (name == "KillFirst")
                {
                    marked.killFirst = true;
                    map.ifIDontThenReset++;
                }
                else
                {
                    marked.killLast = true;
                }
            }
            return null;
        }
        ID id;
        int num;
        if (!ParseName(name, out id, out num))
        {
            return null;
        }
        Node node = map.nodes[x, y];
        switch (id)
        {
            case ID.PLAYER:
                Player player = new Player(name, x, y, layerKey, dir, flippedX, map);
                map.travelTiles.Add(player);
                gc.player = player;
                return player;

            case ID.ROCK:
            case ID.BREAK_ROCK:
                TravelTile traveller = new TravelTile(name, x, y, layerKey, dir, flippedX, map);
                map.travelTiles.Add(traveller);
                return traveller;

            case ID.TARGET:
            case ID.PATH_TARGET:
            case ID.PATH_TARGET2:
            case ID.PATH_TARGET3:
            case ID.KICK_TARGET:
            case ID.HOP_TARGET:
            case ID.THROW_TARGET:
            case ID.SPIKES:
            case ID.PATH_SPIKES:
            case ID.PATH_SPIKES2:
            case ID.PATH_SPIKES3:
            case ID.THROW_SPIKES:
                Enemy enemy = new Enemy(name, x, y, layerKey, dir, flippedX, map);
                map.enemies.Add(enemy);
                return enemy;
        }

        Tile tile = new Tile(name, x, y, layerKey, dir, flippedX, map);
        switch (id)
        {
            case ID.WALL:
                node.blocked = ALL_DIRS;
                break;
            case ID.GRAB_BLOCK:
                node.blocked = ALL_DIRS;
                node.grabBlock = true;
                break;
            case ID.TEFLON:
                node.blocked = ALL_DIRS;
                node.teflon = true;
                break;
            case ID.TRAP_DOOR:
                node.trapDoor = dir;
                node.Occupy(null);
                break;
            case ID.BREAK_WALL:
                node.blocked = ALL_DIRS;
                node.destructible = num;
                tile.renderer.sprite = Lib.inst.breakWalls[num - 1];
                break;
            case ID.GHOST_WALL:
                tile.SetGhostWall(num != 2);
                map.ghostWalls.Add(tile);
                break;
            case ID.GHOST_SWITCH:
                node.blocked = ALL_DIRS;
                map.ghostSwitches.Add(tile);
                break;
            case ID.PUSH_WALL:
                node.blocked = ALL_DIRS;
                node.pushWall = true;
                // A push wall's dir is its move; it rests at NULL.
                tile.dir = Dir.NULL;
                map.pushWalls.Add(tile);
                break;
            case ID.TELE_POT:
                foreach (Tile pot in map.layers["tile"])
                {
                    if (pot != null && pot.id == ID.TELE_POT && !map.telePotLookup.ContainsKey(pot))
                    {
                        map.telePotLookup[pot] = tile;
                        map.telePotLookup[tile] = pot;
                        break;
                    }
                }
                node.AddDetectCall(tile, tile.Teleport);
                break;
        }
        return tile;
    }

    public static Vector3 Vector3AtTile(int x, int y, float zPref = 0)
    {
        // As Node.Position, from gc.height, which is set before a new map's tiles are made.
        float wy = (gc.height - 0.5f - y) * GameController.SCALE;
        return new Vector3((x + 0.5f) * GameController.SCALE, wy, wy * Map.Y_Z + zPref) + PIX_FIX;
    }

    public static Rect RectAtTile(int x, int y)
    {
        return new Rect(x * GameController.SCALE + PIX_FIX.x, (gc.height - 1 - y) * GameController.SCALE + PIX_FIX.y, GameController.SCALE, GameController.SCALE);
    }

    /// <summary>
    /// The tile under a world point, clamped to the map so a point past the edge gives the edge
    /// tile.
    /// </summary>
    public static void TileAtVector3(Vector3 v, ref int x, ref int y)
    {
        x = Mathf.Clamp(Mathf.FloorToInt((v.x - PIX_FIX.x) / GameController.SCALE), 0, gc.width - 1);
        y = Mathf.Clamp(gc.height - 1 - Mathf.FloorToInt((v.y - PIX_FIX.y) / GameController.SCALE), 0, gc.height - 1);
    }

    public static void Destroy(Object obj)
    {
        Object.Destroy(obj);
    }

    public void AddPathPoint(Vector3 point)
    {
        if (pathPoints == null)
        {
            pathPoints = new List<Vector3>();
        }
        pathPoints.Add(point);
    }

    /// <summary>
    /// Only enemies follow paths; on other pieces the points stay as read.
    /// </summary>
    public virtual void FormatPathPoints(bool loop)
    {
    }

    public void SetToTile()
    {
        transform.localPosition = Vector3AtTile(x, y, zPref);
        UpdateRect();
    }

    public void UpdateRect()
    {
        Vector3 pos = transform.localPosition;
        float half = GameController.SCALE * 0.5f;
        rect = new Rect(pos.x - half, pos.y - half, GameController.SCALE, GameController.SCALE);
    }

    /// <summary>
    /// A push wall's move: GameController calls it each frame while dir is not NULL, and the wall
    /// covers one node in MOVE_FRAMES frames, blocking its new node when it arrives.
    /// </summary>
    public virtual void UpdateMove()
    {
        transform.localPosition += DIR_TO_STEP[dir] * (GameController.SCALE / GameController.MOVE_FRAMES);
        UpdateRect();
        moveCount--;
        if (moveCount <= 0)
        {
            Node node = map.nodes[x, y];
            node.blocked = ALL_DIRS;
            node.pushWall = true;
            dir = Dir.NULL;
            SetToTile();
        }
    }

    /// <summary>
    /// Starts a push wall one node along dir when its track runs on that way and the node there is
    /// free, or its traveller makes way. The wall leaves its node at once, so the pusher can
    /// reserve it. TravelTile overrides it for pushed travellers.
    /// </summary>
    public virtual bool Push(Dir dir, TravelTile pusher)
    {
        Node from = map.nodes[x, y];
        Node to = from.GetNeighbour(dir);
        if (this.dir != Dir.NULL || (from.pushWallTrack & dir) == 0 || to == null || (to.pushWallTrack & dir) == 0 || to.reservation != null)
        {
            return false;
        }
        if ((to.blocked & FLIP_DIR[dir]) != 0 && (to.traveller == null || !to.traveller.MakeWay(dir, pusher)))
        {
            return false;
        }
        from.pushWall = false;
        from.blocked = from.trapDoor;
        x = to.x;
        y = to.y;
        this.dir = dir;
        moveCount = GameController.MOVE_FRAMES;
        Debug.Log("push wall to " + x + "," + y);
        return true;
    }

    /// <summary>
    /// Lowers the strength of the break wall in this tile's node; at 0 the wall breaks into
    /// debris and the node opens.
    /// </summary>
    public void DestroyBreakWall()
    {
        Node node = map.nodes[x, y];
        node.destructible--;
        if (node.destructible > 0)
        {
            renderer.sprite = Lib.inst.breakWalls[node.destructible - 1];
            gc.CreatePrefabAt(Lib.inst.breakWallTapFxPrefab, transform.localPosition);
            Debug.Log("break wall at " + x + "," + y + ": " + node.destructible + " left");
            return;
        }
        node.blocked = node.trapDoor;
        gc.CreateDebris(Lib.inst.breakWallDebris, transform.localPosition);
        gc.CreatePrefabAt(Lib.inst.breakWallFxPrefab, transform.localPosition);
        int val = Achievements.Track("broke_blocks");
        // Equality means the unlock fires only on the exact hundredth wall.
        if (val == 100)
        {
            Achievements.Unlock(Achievements.ID.HUNDRED_BROKE_BLOCKS);
        }
        Debug.Log("break wall at " + x + "," + y + " broken");
        map.layers["tile"][x, y] = null;
        Kill(true);
    }

    /// <summary>
    /// A solid ghost wall keeps its block in node.trapDoor, the node's own sides, so a traveller
    /// leaving or dying in the node (Node.Occupy) leaves the wall solid.
    /// </summary>
    void SetGhostWall(bool solid)
    {
        Node node = map.nodes[x, y];
        node.trapDoor = solid ? ALL_DIRS : Dir.NONE;
        if (node.traveller == null)
        {
            node.Occupy(null);
        }
        animator.SetBool("solid", solid);
    }

    public void ToggleGhostWallState()
    {
        bool solid = map.nodes[x, y].trapDoor == Dir.NONE;
        SetGhostWall(solid);
        Debug.Log("ghost wall at " + x + "," + y + (solid ? " solid" : " open"));
    }

    public void ToggleGhostSwitchState()
    {
        animator.SetTrigger("toggle");
    }

    /// <summary>
    /// A teleport pot's detect call: moves what enters its node to the partner pot, where it goes
    /// on in the same direction.
    /// </summary>
    void Teleport(Tile tile)
    {
        if (!map.telePotLookup.ContainsKey(this))
        {
            return;
        }
        Tile partner = map.telePotLookup[this];
        Node to = map.nodes[partner.x, partner.y];
        if (tile is TravelTile)
        {
            TravelTile t = (TravelTile)tile;
            if (to.traveller != null || to.reservation != null)
            {
                return;
            }
            t.node.Occupy(null);
            t.x = to.x;
            t.y = to.y;
            to.Occupy(t);
            t.SetToTile();
        }
        else if (tile.id == ID.THROW_SPIKES)
        {
            tile.transform.localPosition = Vector3AtTile(to.x, to.y, tile.zPref);
            tile.UpdateRect();
        }
        else
        {
            ((Enemy)tile).TeleportToNode(to);
        }
        Debug.Log("teleport from " + x + "," + y + " to " + to.x + "," + to.y);
    }

    public virtual void Kill(bool pool)
    {
        if (spriteObj)
        {
            gc.DestroySpriteObj(renderer, pool);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
