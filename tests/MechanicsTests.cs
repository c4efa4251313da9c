/*
 * Each test opens one level through GameFixture.PlayLevel, or through PlayTests.PlayXml for a map
 * given inline, and plays it with PlayTests.Move. Every frame of every move also checks that no
 * two live travellers share a node. After the moves, a test reads the map, player and enemies of
 * GameController.inst to check its one mechanic. Most tests then wait for the Win scene through
 * AssertWon, or for Fail where the ninja dies. The coordinates asserted are node x,y in the
 * level's grid, so they depend on each level's layout.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Level mechanics: each kind at work in its level of the path, played with its moves.
/// </summary>
public class MechanicsTests {

	/// <summary>
	/// A property rather than a cached field, so each read gets the current GameController.inst,
	/// for example after the retry from Fail reloads Main.
	/// </summary>
	static GameController Gc { get { return GameController.inst; } }

	/// <summary>
	/// Keys run in order, each with Move's default of 30 frames, so each key acts on the position
	/// the previous one left.
	/// </summary>
	static void Moves(GameFixture game, params KeyCode[] keys) {
		foreach (KeyCode key in keys) {
			PlayTests.Move(game, key);
		}
	}

	/// <summary>
	/// Gives the first enemy with that id, or null if the level has none. Later reads of its fields
	/// would then throw rather than fail an assert.
	/// </summary>
	static Enemy Find(Tile.ID id) {
		return Gc.map.enemies.Find(e => e.id == id);
	}

	/// <summary>
	/// Waits at most 150 frames for Win. A run that ended in death reaches Fail instead, so the
	/// assert fails. It also checks that nothing threw during the whole test.
	/// </summary>
	static void AssertWon(GameFixture game) {
		Assert.True(game.StepUntilScene("Win", 150));
		Assert.Empty(EngineHost.exceptions);
	}

	[Fact]
	public void BreakWallGivesWayOnItsSecondHit() {
		using (GameFixture game = new GameFixture()) {
			game.PlayLevel("level-break");
			// The node is held before the moves so the later asserts see how that same node object
			// changes.
			Node wall = Gc.map.nodes[5, 1];
			// The first hit stops the ninja at x 4, before the wall at 5,1. The wall stays fully
			// blocked, with destructible down from its start to 1.
			Moves(game, KeyCode.RightArrow);
			Assert.Equal(4, Gc.player.x);
			Assert.Equal(1, wall.destructible);
			Assert.Equal(Tile.ALL_DIRS, wall.blocked);
			// Left, then right again: this second hit opens the node, clears its entry in the
			// "tile" layer and lets the flight go on to x 10. The break is counted once in
			// tracking_broke_blocks.
			Moves(game, KeyCode.LeftArrow, KeyCode.RightArrow);
			Assert.Equal(Tile.Dir.NONE, wall.blocked);
			Assert.Null(Gc.map.layers["tile"][5, 1]);
			Assert.Equal(10, Gc.player.x);
			Assert.Equal(1, PlayerPrefs.GetInt("tracking_broke_blocks"));
			AssertWon(game);
		}
	}

	[Fact]
	public void GhostSwitchOpensTheGhostWall() {
		using (GameFixture game = new GameFixture()) {
			game.PlayLevel("level-ghost");
			// The ghost wall at 6,3 starts blocked on every side, and one move right, which ends
			// at x 9, opens it.
			Node ghost = Gc.map.nodes[6, 3];
			Assert.Equal(Tile.ALL_DIRS, ghost.blocked);
			Moves(game, KeyCode.RightArrow);
			Assert.Equal(9, Gc.player.x);
			Assert.Equal(Tile.Dir.NONE, ghost.blocked);
			// The target is not in a wall: the toggle leaves it waiting.
			Assert.Equal(1, Gc.map.targets);
			Moves(game, KeyCode.LeftArrow, KeyCode.DownArrow, KeyCode.RightArrow);
			AssertWon(game);
		}
	}

	[Fact]
	public void GhostWallClosingOnAWaitingTargetThrowsItOff() {
		using (GameFixture game = new GameFixture()) {
			// #P..S# ; a target in an open ghost wall (GhostWall2) at 2,2 on a grab block.
			PlayTests.PlayXml(game, 6, 4, "Wall1:7,-:3,GhostSwitch,Wall1:3,GhostWall2,Wall1:5,GrabBlock2,Wall1:3",
				"-:7,Player++,-:6,Target,-:9");
			// Held before the move so its state can be read after the wall closes on it.
			Enemy target = Find(Tile.ID.TARGET);
			Moves(game, KeyCode.RightArrow);
			// The switch closes the open ghost wall at 2,2, and the target waiting in it becomes
			// DEBRIS. The level still reaches Win afterwards.
			Assert.Equal(Tile.ALL_DIRS, Gc.map.nodes[2, 2].blocked);
			Assert.Equal(Enemy.State.DEBRIS, target.state);
			AssertWon(game);
		}
	}

	[Fact]
	public void PushedRockDropsOntoTheFlameAndPushedBreakRockDiesOnTheTarget() {
		using (GameFixture game = new GameFixture()) {
			game.PlayLevel("level-rock");
			// Both rocks and the flame are found before the move, because the asserts follow these
			// objects as they move.
			TravelTile rock = Gc.map.travelTiles.Find(t => t.id == Tile.ID.ROCK);
			TravelTile breakRock = Gc.map.travelTiles.Find(t => t.id == Tile.ID.BREAK_ROCK);
			Enemy flame = Find(Tile.ID.SPIKES);
			Moves(game, KeyCode.RightArrow);
			// After one move right the rock rests at 8,4, READY, and the flame under it has its
			// smothered flag set.
			Assert.Equal(new[] { 8, 4 }, new[] { rock.x, rock.y });
			Assert.True(flame.animator.GetBool("smothered"));
			Assert.Equal(TravelTile.State.READY, rock.state);
			// Down the shaft onto the rock: the smothered flame under it kills no one.
			Moves(game, KeyCode.DownArrow);
			Assert.Equal(new[] { 8, 3 }, new[] { Gc.player.x, Gc.player.y });
			Assert.Equal(TravelTile.State.LIVE, Gc.player.state);
			Moves(game, KeyCode.LeftArrow);
			// The break rock pushed onto the target is DEAD and taken out of map.travelTiles.
			Assert.Equal(TravelTile.State.DEAD, breakRock.state);
			Assert.DoesNotContain(breakRock, Gc.map.travelTiles);
			AssertWon(game);
		}
	}

	[Fact]
	public void TelePotMovesTheNinjaToItsPartner() {
		using (GameFixture game = new GameFixture()) {
			game.PlayLevel("level-pots");
			Moves(game, KeyCode.RightArrow);
			Assert.Equal(new[] { 8, 3 }, new[] { Gc.player.x, Gc.player.y });
			AssertWon(game);
		}
	}

	[Fact]
	public void PushWallMovesAlongItsTrack() {
		using (GameFixture game = new GameFixture()) {
			game.PlayLevel("level-push");
			// Held as an object so its new x,y can be read after it slides.
			Tile wall = Gc.map.pushWalls[0];
			Moves(game, KeyCode.RightArrow, KeyCode.DownArrow);
			// After right, then down, the wall stands at 4,3 with no direction left. The pushWall
			// flag has moved from node 4,2 to 4,3, and the ninja holds 4,2 behind it.
			Assert.Equal(new[] { 4, 3 }, new[] { wall.x, wall.y });
			Assert.Equal(Tile.Dir.NULL, wall.dir);
			Assert.True(Gc.map.nodes[4, 3].pushWall);
			Assert.False(Gc.map.nodes[4, 2].pushWall);
			Assert.Equal(new[] { 4, 2 }, new[] { Gc.player.x, Gc.player.y });
			Moves(game, KeyCode.RightArrow);
			AssertWon(game);
		}
	}

	[Fact]
	public void ThrowTargetsBladeKillsTheNinjaInItsLine() {
		using (GameFixture game = new GameFixture()) {
			game.PlayLevel("level-throw");
			// Held so its state can still be read once it is dead.
			Player p = Gc.player;
			Moves(game, KeyCode.UpArrow);
			Assert.Equal(TravelTile.State.DEAD, p.state);
			Assert.Equal(GameController.State.DEAD, Gc.state);
			Assert.True(game.StepUntilScene("Fail", 150));
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void KillLastTargetFirstShowsTheResetWarningAndRRestarts() {
		using (GameFixture game = new GameFixture()) {
			game.PlayLevel("level-order");
			// The map is kept to check below that R builds a new one rather than resetting this
			// one.
			Map first = Gc.map;
			Assert.Equal(1, first.ifIDontThenReset);
			Moves(game, KeyCode.RightArrow);
			Assert.True(Gc.gameUI.resetAnim.enabled);
			// One of the level's two targets is down, the wrong one first, so the reset warning
			// shows while one target is still counted.
			Assert.Equal(1, first.targets);
			// R once the smashed target's debris has fallen: a fresh map, the warning off.
			game.Step(120);
			// R gets 40 frames so the restart can finish. The new map has both targets again, the
			// ninja is back at 1,3 and the warning is off.
			PlayTests.Move(game, KeyCode.R, 40);
			Assert.NotSame(first, Gc.map);
			Assert.Equal(2, Gc.map.targets);
			Assert.Equal(new[] { 1, 3 }, new[] { Gc.player.x, Gc.player.y });
			Assert.False(Gc.gameUI.resetAnim.enabled);
			// Played in the right order, the warning never comes back on, up to the win.
			Moves(game, KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.DownArrow);
			Assert.False(Gc.gameUI.resetAnim.enabled);
			AssertWon(game);
		}
	}

	[Fact]
	public void TeflonHoldsNothingAndTheTrapDoorLetsTheNinjaUp() {
		using (GameFixture game = new GameFixture()) {
			game.PlayLevel("level-teflon");
			Moves(game, KeyCode.RightArrow);
			// Landed against the teflon at 5,3, then slid down into the hole.
			Assert.Equal(new[] { 4, 4 }, new[] { Gc.player.x, Gc.player.y });
			Moves(game, KeyCode.UpArrow);
			// Up from the hole, the trap door lets the ninja through to 4,1.
			Assert.Equal(new[] { 4, 1 }, new[] { Gc.player.x, Gc.player.y });
			AssertWon(game);
		}
	}

	[Fact]
	public void KickTargetSlidesOnATurnAndShowsItsCharge() {
		using (GameFixture game = new GameFixture()) {
			game.PlayLevel("level-kick");
			// Starts at x 1 with no charge trigger. One turn left slides it to x 4 and sets the
			// charge trigger.
			Enemy kick = Find(Tile.ID.KICK_TARGET);
			Assert.Equal(1, kick.node.x);
			Assert.DoesNotContain("charge", kick.animator.triggers);
			Moves(game, KeyCode.LeftArrow);
			Assert.Equal(4, kick.node.x);
			Assert.Contains("charge", kick.animator.triggers);
			Moves(game, KeyCode.UpArrow);
			AssertWon(game);
		}
	}

	[Fact]
	public void HopTargetHopsAcrossItsRowIntoTheNinjasFlight() {
		using (GameFixture game = new GameFixture()) {
			game.PlayLevel("level-hop");
			Enemy hop = Find(Tile.ID.HOP_TARGET);
			// Press runs only one frame, so the hop has already ended at x 1 within the frame of
			// the turn.
			game.Press(KeyCode.RightArrow);
			// The turn sends it left until the far wall, past the ninja who has just left x 1.
			Assert.Equal(1, hop.node.x);
			// 30 more frames let the flight meet the hop target, which leaves no targets.
			game.Step(30);
			Assert.Equal(0, Gc.map.targets);
			AssertWon(game);
		}
	}

	[Fact]
	public void MineOnItsPathKillsAndRetryAfterItsDebrisWinsOnThePathTarget() {
		using (GameFixture game = new GameFixture()) {
			game.PlayLevel("level-path");
			Enemy mine = Find(Tile.ID.PATH_SPIKES);
			// Its local position is saved to show that the mine moves along its path when the turn
			// is taken.
			Vector3 start = mine.transform.localPosition;
			Moves(game, KeyCode.DownArrow);
			Assert.NotEqual(start, mine.transform.localPosition);
			Moves(game, KeyCode.RightArrow);
			Assert.Equal(GameController.State.DEAD, Gc.state);
			// Hitting it kills the ninja and makes the mine inactive.
			Assert.False(mine.active);
			// Its path dots went back to the sprite pool.
			Assert.All(mine.extraGfx, g => Assert.Contains(g.renderer, GameController.spritePool));
			Assert.True(game.StepUntilScene("Fail", 150));
			// The Fail scene's retry button reloads Main. The new level gets one frame before the
			// winning keys.
			Assert.True(game.Click("retryButton"));
			Assert.True(game.StepUntilScene("Main", 60));
			game.Step();
			Moves(game, KeyCode.RightArrow, KeyCode.UpArrow);
			AssertWon(game);
		}
	}
}
