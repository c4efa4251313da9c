/*
 * Runs one level as a per-frame state machine in Update: IDLE waits for player input, MOVE
 * animates travel tiles and push walls for MOVE_FRAMES frames and then resolves the step, and DEAD
 * and WIN count endCount down before handing off to TransitionCanvas, which calls NewGame again.
 * STUTTER freezes the turn logic briefly and then restores the saved state. NewGame rebuilds
 * everything under four anchor objects. Sprite and prefab helpers parent new objects under those
 * anchors so a rebuild clears them. The static inst and each class's gc field give the other
 * classes access to the running controller.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GameController : MonoBehaviour {

  public static bool debugging = false;
  public static bool halt = false;
  public static bool editor = true;

  /// <summary>
  /// Counted in Update frames with no mouse movement before the cursor is hidden.
  /// </summary>
  public const int MOUSE_HIDE_DELAY = 30;

  private int mouseHideCount = MOUSE_HIDE_DELAY;

  public Camera cam;

  public Text debugInfo;

  public const string GAME_URL = "";
  /// <summary>
  /// Number of Update frames each step is animated before it is resolved.
  /// </summary>
  public const int MOVE_FRAMES = 3;
  /// <summary>
  /// World units per map tile. The camera bounds and tile positions are multiples of it.
  /// </summary>
  public const float SCALE = 24;
  public const float INV_SCALE = 1f/SCALE;
  /// <summary>
  /// DEATH_DELAY, DEATH_DEBRIS_DELAY, WIN_DELAY and STUTTER_DELAY are counted in Update frames.
  /// </summary>
  public const int DEATH_DELAY = 60;
  public const int DEATH_DEBRIS_DELAY = 28;
  public const int WIN_DELAY = 45;
  public const int STUTTER_DELAY = 3;

  public enum State {
    IDLE, MOVE, DEAD, WIN, STUTTER
  }

  public static GameController inst;
  public static HideInt score;
  public static HideInt scoreHigh;
  public static TextAsset selectedLevel;
  public static int selectedLevelColumn;
  [HideInInspector]
  public State state;
  [HideInInspector]
  public int turnCount;
  [HideInInspector]
  public int stepCount;
  [HideInInspector]
  public int width;
  [HideInInspector]
  public int height;
  [HideInInspector]
  public Map map;
  [HideInInspector]
  public Player player;
  [HideInInspector]
  public int frameCount;
  public GameObject popUpHolder;
  public GameObject popUpAd;
  public GameUI gameUI;
  [HideInInspector]
  public bool paused;
  public static bool newHighScore;
  [HideInInspector]
  public BackgroundGfx backGfx;
  private int stutterCount = 0;
  private State prevState;

  [HideInInspector]
  public GameObject anchor;
  [HideInInspector]
  public GameObject fxAnchor;
  [HideInInspector]
  public GameObject backAnchor;
  [HideInInspector]
  public GameObject poolAnchor;
  [HideInInspector]
  public int endCount;
  [HideInInspector]
  public int moveCount;
  [HideInInspector]
  public CameraControl levelCamera;
  [HideInInspector]
  public List<Gfx> gfxs;
  /// <summary>
  /// Static, so it outlives a controller. DestroySpriteObj fills it, CreateSpriteObj drains it, and
  /// NewGame clears it when it destroys the pool objects.
  /// </summary>
  public static Stack<SpriteRenderer> spritePool = new Stack<SpriteRenderer>();


  public static Vector2 DEFAULT_SIZE = new Vector2(CameraControl.WIDTH, CameraControl.HEIGHT);

  /// <summary>
  /// Points every class's shared gc reference at the same controller. OnDestroy passes null so
  /// those classes do not keep a destroyed object.
  /// </summary>
  public static void AssignInst(GameController target) {
    inst = target;
    Gfx.gc = target;
    Tile.gc = target;
    Map.gc = target;
    Node.gc = target;
    PopUp.gc = target;
    LevelButton.gc = target;
  }

  void OnDestroy() {
    AssignInst(null);
  }

  /// <summary>
  /// InitGame.Go runs before AssignInst and NewGame, so global setup such as CameraControl, Rng and
  /// SoundManager is ready when the first level is built.
  /// </summary>
  void Awake()  {

    Lib lib = GetComponent<Lib>();
    Lib.Init(lib);

    InitGame.Go(Lib.inst.transitionCanvas);

    AssignInst(this);

    mouseHideCount = MOUSE_HIDE_DELAY;

    score = new HideInt(0);
    scoreHigh = new HideInt(0);

    // set up new game
    NewGame();
  }


  /// <summary>
  /// Rebuilds the level from selectedLevel: old anchors are destroyed and recreated, so every
  /// sprite and prefab parented under them goes with them. Pooled sprites under poolAnchor are
  /// destroyed too, so the static spritePool is emptied with them.
  /// </summary>
  public void NewGame() {

    Debug.Log("new game");
    AdsManager.instance.LoadAd();
    Destroy(fxAnchor);
    Destroy(poolAnchor);
    spritePool.Clear();
    Destroy(anchor);
    Destroy(backAnchor);

    backAnchor = new GameObject("backAnchor");
    poolAnchor = new GameObject("pool");
    anchor = new GameObject("anchor");
    fxAnchor = new GameObject("fx");
    // Parented to the camera, so anything under backAnchor moves with the view.
    backAnchor.transform.parent = cam.transform;
    backAnchor.transform.localPosition = new Vector3();
    poolAnchor.transform.parent = transform;
    anchor.transform.parent = transform;
    // fx sits under anchor, so destroying anchor would also take the fx objects. The -0.5 z offset
    // separates fx from the tile layer.
    fxAnchor.transform.parent = anchor.transform;
    fxAnchor.transform.localPosition += new Vector3(0, 0, -0.5f);
    gfxs = new List<Gfx>();

    turnCount = 0;
    frameCount = 0;
    stepCount = 0;

    paused = false;
    backGfx = new BackgroundGfx();
    map = new Map(selectedLevel);

    // player is used straight after the Map is constructed, so building the Map must leave a
    // player in place.
    player.AnimateResolveMove();

    // The camera is bounded by the map in world units: a 10 by 8 tile map gives a 240 by 192
    // rectangle. SkipPan then jumps straight to the player.
    levelCamera = new CameraControl(cam, new Rect(0, 0, map.width * SCALE, map.height * SCALE), map.lockX, map.lockY);
    levelCamera.setTarget(player.transform.localPosition);
    levelCamera.SkipPan();

    state = State.IDLE;

    // The tutorial restarts only on the first level while firstPlay is set. Loading any other
    // level clears firstPlay, so it is not shown later.
    if (selectedLevel != null && selectedLevel.name == "level-first" && GameUI.firstPlay) {
      if (gameUI.fadeTutorial != null) {
        Destroy(gameUI.fadeTutorial.gameObject);
      }
      gameUI.InitTutorial();
    }
    else {
      GameUI.firstPlay = false;
    }

    gameUI.ResetWarningOff();
  }




  /// <summary>
  /// Order each frame: cursor hiding, then restart and pause keys, then the game logic unless
  /// paused. Sound playback and the frame counter follow, but an early return skips them for that
  /// frame.
  /// </summary>
  void Update() {

    UpdateMouseHide();

    if (Input.GetKeyDown(KeyCode.R)) {
      TryAgain();
      return;
    }
    else if (Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Escape)) {
      if (!paused) {
        PauseGame();
      }
      else if (PopUp.activePopUp != null && PopUp.activePopUp.state == PopUp.State.OPEN) {
        PopUp.activePopUp.Close();
        UnPauseGame();
      }
      return;
    }
    else if (FrameSkip.yes) {
      return;
    }
    else if (halt) {
      if (Input.GetKeyDown(KeyCode.R)) {
        halt = false;
        NewGame();
      }
      return;
    }
    else if (!paused) {

      // Input is queued only while no popup is open, so keys pressed in a menu do not become
      // moves.
      if (player.active && PopUp.activePopUp == null) {
        player.LoadInputQueue();
      }

      switch(state) {
      case State.IDLE:

        player.CheckInput();
        if (player.assignDir != Tile.Dir.NULL) {
          InitTurn();
          state = State.MOVE;
          if (GameUI.firstPlay) {
            gameUI.KillTutorial();
          }
        }
        break;

      case State.MOVE:

        // update travel tiles
        moveCount--;
        // Tiles animate every MOVE frame. Push walls animate only while they have a direction.
        map.travelTiles.ForEach(x => {
          x.UpdateMove();
        });
        map.pushWalls.ForEach(x => {

          if (x.dir != Tile.Dir.NULL) {
            x.UpdateMove();
          }
        });

        // After MOVE_FRAMES frames the step is resolved: travellers settle, claim map nodes, and
        // each reports through FinishMove whether it is done.
        if (moveCount <= 0) {

          int responses = 0;

          map.InitTravellerMove();

          // push nodes
          map.travelTiles.ForEach(t => {
            // Only live tiles that hold no node claim the node at their grid cell.
            if (t.node == null && t.state != TravelTile.State.DEAD) {
              Node node = map.nodes[t.x,t.y];
              node.Occupy(t);
            }
          });

          // check every travel tile for completion
          for (int i = map.travelTiles.Count - 1; i > -1; i--) {
            // The loop runs backwards so that removing inactive tiles does not skip the next
            // entry.
            TravelTile t = map.travelTiles[i];
            if (t.state == TravelTile.State.DEAD) {
              continue;
            }

            if (!t.active) {
              t.Kill(true);
              map.travelTiles.Remove(t);
              continue;
            }

            // FinishMove(false) returning true counts as a response. The turn ends only when the
            // response count equals the number of tiles in the list.
            if (t.FinishMove(false)) {
              responses++;
            }
          }

          // toggle ghost walls if target has moved
          if (map.ghostWallTogglePending) {
            map.ghostWallTogglePending = false;
            map.ToggleGhostWalls();

            // need another response since walls have toggled
            responses = 0;
            foreach (TravelTile t in map.travelTiles) {
              if (t.state == TravelTile.State.LIVE) {
                responses++;
              }
            }
          }

          // determine if turn really is over
          if (responses == map.travelTiles.Count && state != State.DEAD && state != State.WIN) {

            // level complete??
            if (map.targets <= 0 && map.noTargets == false) {
              if (map.targets < 0) {
                Debug.Log("targets less than zero - something has gone wrong!");
              }
              Win();
            }

            // fake turn
            else if (player.state == TravelTile.State.LIVE) {
              // When every tile has settled and the player is alive, a queued input starts the
              // next turn at once without passing through IDLE. Otherwise the state drops back to
              // IDLE.
              map.SetChargeEntities(true);
              player.CheckInput();
              if (player.assignDir != Tile.Dir.NULL) {
                InitTurn();
              }
              else {
                state = State.IDLE;
              }
            }

            // player is dead!
            else {
              state = State.IDLE;
            }
          }
          else {

            // end move
            map.travelTiles.ForEach(t => {
              // Tiles carry on with their queued direction. FLAIL tiles are reassigned even with
              // no direction.
              if (t.nextDir != Tile.Dir.NULL || t.state == TravelTile.State.FLAIL) {
                t.AssignMove(t.nextDir, t.intended);
              }
            }
            );

            if (player.state == TravelTile.State.LIVE) {

              // level complete??
              if (map.targets <= 0 && map.noTargets == false) {
                if (map.targets < 0) {
                  Debug.Log("targets less than zero - something has gone wrong!");
                }
                Win();
              }
                
              else {
                player.CheckInput();

                if (player.assignDir != Tile.Dir.NULL) {
                  // Enemies advance and turnCount rises only when the player has actually chosen a
                  // direction. A step with no input only raises stepCount.
                  map.enemies.ForEach(x => {x.TurnTaken();});
                  turnCount++;
                }
              }
            }

            stepCount ++;

            map.BeginTravellerMove();
            moveCount = MOVE_FRAMES;
          }
        }

        // The camera stops following once the player is dead.
        if (state != State.DEAD) {
          levelCamera.setTarget(player.transform.localPosition);
        }

        break;

      case State.DEAD:

        // endCount is decremented first. With DEATH_DELAY 60, debris appears on the 32nd DEAD
        // frame and the Fail transition starts on the 60th. Every other frame runs the MOVE logic,
        // so the world keeps moving.
        endCount--;

        if (endCount == DEATH_DEBRIS_DELAY) {
          player.SetDebris();
        }
        else if (endCount == 0) {

          TransitionCanvas.ToScene("Fail", () => {
            NewGame();
          });

          AdsManager.instance.DisplayAd();
        }
        else {
          goto case State.MOVE;
        }
        break;

      case State.WIN:

        // endCount starts at 45 and drops after this check, so the gong is queued when endCount is
        // 22, on the 24th WIN frame.
        if (endCount == WIN_DELAY - 23) {
          SoundManager.QueueSound("gong", 1, string.Empty);
        }

        // The post-decrement means the Win transition starts on the 46th WIN frame. Until then,
        // MOVE logic keeps running.
        if (endCount-- == 0) {
          string canvasName = "Win";

          if (selectedLevel != null) {
            // CompleteLevel returning true swaps the destination to the Congrats scene.
            if (LevelSelectUI.CompleteLevel(selectedLevel.name, selectedLevelColumn)) {
              canvasName = "Congrats";
            }
          }

          TransitionCanvas.ToScene(canvasName, () => {
            NewGame();
          });
        }
        else {
          goto case State.MOVE;
        }

        break;

      case State.STUTTER:

        // Post-decrement here too: STUTTER_DELAY 3 holds STUTTER for four frames before prevState is
        // restored.
        if (stutterCount-- == 0) {
          state = prevState;
        }

        break;
      }

      // During STUTTER, enemies and the idle check are frozen. Graphics, the camera and the
      // background still update below.
      if (state != State.STUTTER) {
        // update enemies
        for (int i = map.enemies.Count - 1; i > -1; i--) {
          // Enemies run their Main first. Any that became inactive are killed and removed, walking
          // backwards so the removals are safe.
          Enemy e = map.enemies[i];
          e.Main();
          if (!e.active) {
            e.Kill(true);
            map.enemies.RemoveAt(i);
          }

        }

        // In IDLE, any active tile whose FinishMove(true) does not respond puts the game back into
        // MOVE without player input.
        if (state == State.IDLE) {
          // check idle traveltiles
          int responses = 0;
          int count = 0;
          for (int i = map.travelTiles.Count - 1; i > -1; i--) {
            TravelTile t = map.travelTiles[i];

            if (t.active) {
              count++;
              if (t.FinishMove(true)) {
                responses++;
              }
            }
          }

          // count active
          if (count != responses) {
            state = State.MOVE;
          }
        }

      }

      // always update gfx's
      for (int i = gfxs.Count - 1; i > -1; i--) {
        // Inactive gfxs are killed and removed after their last frame. The backward loop keeps the
        // indices valid.
        if (gfxs[i].active) {
          gfxs[i].Main();
        }
        else {
          gfxs[i].Kill(true);
          gfxs.RemoveAt(i);
        }
      }

      levelCamera.Main();
      backGfx.Main();
      if (player != null) {
        player.anim.Main();
      }
    }


    // Sounds queued this frame play here, including those queued while paused.
    SoundManager.PlayQueue();


    frameCount++;
    // Rebuilt every frame. It needs a non-null map and debugInfo.
    debugInfo.text = "fps:" + FPS.value + " w:" + CameraControl.HEIGHT + " " + Screen.width + " h:" + Screen.height + " " + state + " " + map.data.name;

  }

  /// <summary>
  /// Starts a player turn: both counters rise, enemies take their turn, and MOVE runs for
  /// MOVE_FRAMES frames.
  /// </summary>
  public void InitTurn() {
    turnCount++;
    stepCount++;
    map.BeginTravellerMove();
    map.enemies.ForEach(x => {x.TurnTaken();});
    moveCount = MOVE_FRAMES;

    state = State.MOVE;

  }

  /// <summary>
  /// Places the prefab at a tile position under anchor, so the next NewGame destroys it.
  /// </summary>
  public GameObject CreatePrefabAt(GameObject prefab, int x, int y, float zPref = 0) {
    GameObject obj = (GameObject)Instantiate(prefab);
    Transform trans = obj.transform;
    trans.parent = anchor.transform;
    trans.localPosition = Tile.Vector3AtTile(x, y, zPref);
    return obj;
  }
  public GameObject CreatePrefabAt(GameObject prefab, Vector3 v) {
    GameObject obj = (GameObject)Instantiate(prefab);
    Transform trans = obj.transform;
    trans.parent = anchor.transform;
    trans.localPosition = v;
    return obj;
  }

  /// <summary>
  /// Reuses a pooled renderer when one exists. A reused object keeps its old name, so the name
  /// argument only applies to newly created objects.
  /// </summary>
  public SpriteRenderer CreateSpriteObj(Sprite sprite, Vector3 v, string layer, string name = "sprite", Transform parent = null) {

    SpriteRenderer renderer;
    GameObject obj;
    Transform trans;

    if (spritePool.Count > 0) {
      renderer = spritePool.Pop();
      renderer.enabled = true;
      obj = renderer.gameObject;
      trans = obj.transform;
      // Pooled objects may have been rotated or scaled by their previous use, so the transform is
      // reset here.
      trans.localRotation = Quaternion.identity;
      trans.localScale = new Vector3(1,1,1);

    }
    else {
      obj = new GameObject(name);
      trans = obj.transform;
      renderer = obj.AddComponent<SpriteRenderer>();
    }

    renderer.sortingLayerName = layer;

    // Without an explicit parent the sprite goes under anchor, so NewGame cleans it up.
    if (parent == null) {
      trans.parent = anchor.transform;
    }
    else {
      trans.parent = parent;
    }
    trans.localPosition = v;

    renderer.sprite = sprite;

    return renderer;
  }
  /// <summary>
  /// With pool true the renderer is hidden and parked under poolAnchor for reuse. With pool false
  /// its GameObject is destroyed.
  /// </summary>
  public void DestroySpriteObj(SpriteRenderer renderer, bool pool = true) {
    if (pool) {
      renderer.enabled = false;
      renderer.gameObject.transform.parent = poolAnchor.transform;
      spritePool.Push(renderer);
    }
    else {
      Destroy(renderer.gameObject);
    }
  }

  /// <summary>
  /// Creates one gravity-driven fx sprite per entry. Each gets a random starting velocity whose
  /// sign and size depend on dir, built from the 9-unit range.
  /// </summary>
  public void CreateDebris(List<Sprite> sprites, Vector3 v, Tile.Dir dir = Tile.Dir.NULL) {

    float range = 9f;

    foreach (Sprite sprite in sprites) {
      Vector3 move;

      switch (dir) {
      case Tile.Dir.UP:
        move = new Vector3(-range * 0.5f + Rng.GetFloat(range), range + Rng.GetFloat(range));
        break;
      case Tile.Dir.RIGHT:
        move = new Vector3(range * 0.5f + Rng.GetFloat(range), range * 0.5f + Rng.GetFloat(range));
        break;
      case Tile.Dir.DOWN:
        move = new Vector3(-range * 0.5f + Rng.GetFloat(range), + Rng.GetFloat(-range * 0.5f));
        break;
      case Tile.Dir.LEFT:
        move = new Vector3(-range * 0.5f + Rng.GetFloat(-range), range * 0.5f + Rng.GetFloat(range));
        break;
      default:
        move = new Vector3(-range * 0.5f + Rng.GetFloat(range), range * 0.5f + Rng.GetFloat(range));
        break;
      }


      // Debris goes under fxAnchor and into gfxs, so Update drives it and removes it once it
      // becomes inactive.
      SpriteRenderer renderer = CreateSpriteObj(sprite, v, "fx", "debris", fxAnchor.transform);
      GravityGfx newGfx = new GravityGfx(renderer, v, move, Tile.DAMPING, Tile.GRAVITY);
      gfxs.Add(newGfx);
    }

  }

  /// <summary>
  /// The guard stops a repeated call from restarting the WIN countdown.
  /// </summary>
  public void Win() {
    if (state == State.WIN) return;
    state = State.WIN;
    endCount = WIN_DELAY;
    player.winner = true;

    // The achievement unlocks only when the player used five or fewer inputs on the level.
    if (player.inputCount <= 5) {
      Achievements.Unlock(Achievements.ID.FIVE_OR_LESS);
    }
  }

  /// <summary>
  /// Repeat calls are ignored, so endCount is not reset to DEATH_DELAY.
  /// </summary>
  public void GameOver() {

    if (state == State.DEAD) return;
    state = State.DEAD;
    endCount = DEATH_DELAY;

  }

  public void TryAgain(bool fromPopUp = false) {

    // A call goes ahead only when its source matches the screen: a keyboard call needs no popup
    // open, and a popup call needs one open.
    if (fromPopUp != (PopUp.activePopUp != null)) {
      return;
    }

    if (TransitionCanvas.current != null) {
      return;
    }

    // Setting paused stops the game logic until NewGame clears paused after the transition.
    paused = true;

    TransitionCanvas.ToMethod(() => {
      NewGame();
    });

    if (!fromPopUp) {
      AdsManager.instance.DisplayAd();
    }
  }

  /// <summary>
  /// Ignored while a transition is running. Otherwise it pauses and goes to the Title scene, and
  /// NewGame runs as the transition callback.
  /// </summary>
  public void QuitToTitle() {

    if (TransitionCanvas.current != null) {
      return;
    }

    paused = true;
    TransitionCanvas.ToScene("Title", () => {
      NewGame();
    });
  }

  /// <summary>
  /// Pauses only when no popup or transition is active. Every Animator in the scene is frozen
  /// before the pause popup is created.
  /// </summary>
  public void PauseGame() {
    if (PopUp.activePopUp == null && TransitionCanvas.current == null) {
      paused = true;
      Animator[] animators = Object.FindObjectsOfType<Animator>();
      for (int i = 0; i < animators.Length; i++) {
        animators[i].speed = 0;
      }
      PopUp.CreatePopUp(PopUp.ID.PAUSE, popUpHolder.transform);
    }
  }
  /// <summary>
  /// Sets every Animator in the scene to speed 1, whatever its speed was before the pause.
  /// </summary>
  public void UnPauseGame() {
    Animator[] animators = Object.FindObjectsOfType<Animator>();
    for (int i = 0; i < animators.Length; i++) {
      animators[i].speed = 1;
    }
    paused = false;
  }

  /// <summary>
  /// If already stuttering, only the counter is reset. prevState keeps the state from before the
  /// first stutter, so STUTTER is never saved as the state to return to.
  /// </summary>
  public void SetStutter(int delay = STUTTER_DELAY) {
    stutterCount = delay;
    if (state != State.STUTTER) {
      prevState = state;
      state = State.STUTTER;
    }
  }

  /// <summary>
  /// Tests whether a point lies within CameraControl.WIDTH or HEIGHT plus border on each side of
  /// the camera's local position. The lower edge is inclusive and the upper edge exclusive.
  /// </summary>
  public bool OnScreen(float x, float y, float border = 0) {
    Transform c = cam.transform;
    return (x >= c.localPosition.x - (CameraControl.WIDTH + border) &&
            x < c.localPosition.x + (CameraControl.WIDTH + border) &&
            y >= c.localPosition.y - (CameraControl.HEIGHT + border) &&
            y < c.localPosition.y + (CameraControl.HEIGHT + border));
  }

  /// <summary>
  /// The counter goes from 30 to 0 over 30 still frames, and the cursor hides on the next still
  /// frame. Any mouse movement shows it again and restarts the count.
  /// </summary>
  private void UpdateMouseHide() {
    float x = Input.GetAxis("Mouse X");
    float y = Input.GetAxis("Mouse Y");

    if (x == 0 && y == 0) {
      if (mouseHideCount > 0) {
        mouseHideCount--;
      }
      else if (Cursor.visible) {
        Cursor.visible = false;
      }
    }
    else {
      mouseHideCount = MOUSE_HIDE_DELAY;
      if (!Cursor.visible) {
        Cursor.visible = true;
      }
    }
  }


  /// <summary>
  /// GetComponentsInChildren includes obj itself but by default skips inactive children.
  /// </summary>
  public static void SetRenderersEnabled(GameObject obj, bool value) {
    Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
    for (int i = 0; i < renderers.Length; i++) {
      renderers[i].enabled = value;
    }
  }
}
