using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Core play: levels won by keys and swipes, the movement and stacking rules, death,
/// the join of Dir.NULL and Dir.NONE, CreateTile's null names and the achievements play counts.
/// </summary>
public class PlayTests {

	static GameController Gc { get { return GameController.inst; } }

	/// <summary>
	/// Presses the key, then steps frame by frame; on every frame no two live travellers may be
	/// on one node (a traveller's x,y is the node it holds or has reserved).
	/// </summary>
	internal static void Move(GameFixture game, KeyCode key, int frames = 30) {
		game.Press(key);
		for (int i = 0; i < frames; i++) {
			game.Step();
			if (Gc != null) {
				var live = Gc.map.travelTiles.FindAll(t => t.state != TravelTile.State.DEAD);
				Assert.Equal(live.Count, live.Select(t => t.x * 1000 + t.y).Distinct().Count());
			}
		}
	}

	/// <summary>
	/// Opens a level given as XML in Main, as PlayLevel opens one of the path.
	/// </summary>
	internal static void PlayXml(GameFixture game, int w, int h, string tile, string entity) {
		game.PlayLevel("level-first");
		GameController.selectedLevel = new TextAsset("<level w=\"" + w + "\" h=\"" + h
			+ "\" lockX=\"false\" lockY=\"false\"><tile>" + tile + "</tile><entity>" + entity + "</entity></level>");
		game.Load("Main");
		game.Step();
	}

	[Fact]
	public void FirstLevelIsWonWithAnArrowKey() {
		using (GameFixture game = new GameFixture()) {
			game.PlayLevel("level-first");
			// The tutorial shows on the first level until the first move.
			Transform tutorial = Gc.gameUI.tutorialHolder;
			Assert.Equal(1, tutorial.childCount);
			Move(game, KeyCode.RightArrow);
			Assert.Equal(0, tutorial.childCount);
			Assert.Equal(GameController.State.WIN, Gc.state);
			Assert.True(Gc.player.winner);
			Assert.True(game.StepUntilScene("Win", 150));
			Assert.True(Achievements.unlocked.ContainsKey(Achievements.ID.FIVE_OR_LESS));
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void FirstLevelIsWonWithASwipe() {
		using (GameFixture game = new GameFixture()) {
			game.PlayLevel("level-first");
			game.Swipe(Vector3.right);
			Assert.True(game.StepUntilScene("Win", 150));
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void TheNinjaFliesOneNodeAStepUntilBlockedAndHoldsTheWall() {
		using (GameFixture game = new GameFixture()) {
			game.PlayLevel("level-first");
			GameController gc = Gc;
			Player p = gc.player;
			// No input: CheckInput leaves Dir.NULL, which GameController reads as no move.
			game.Step(30);
			Assert.Equal(GameController.State.IDLE, gc.state);
			Assert.Equal(0, gc.turnCount);
			Assert.Equal(Tile.Dir.NULL, p.assignDir);
			Move(game, KeyCode.UpArrow);
			Assert.Equal(1, p.y);
			Assert.Equal(Tile.Dir.UP, p.holdDir);
			// Along row 1 to the wall at x 9: one node every MOVE_FRAMES frames, evenly.
			Vector3 start = gc.map.nodes[1, 1].Position(p.zPref);
			game.Press(KeyCode.RightArrow);
			for (int f = 1; f <= 7 * GameController.MOVE_FRAMES; f++) {
				game.Step();
				Assert.Equal(start + Vector3.right * (f * GameController.SCALE / GameController.MOVE_FRAMES), p.transform.localPosition);
			}
			game.Step();
			Assert.Equal(8, p.x);
			Assert.Equal(Tile.Dir.NONE, p.flyDir);
			Assert.Equal(Tile.Dir.RIGHT, p.holdDir);
			Assert.Same(gc.map.nodes[9, 1], p.holdNode);
			Assert.Equal(Tile.Vector3AtTile(8, 1, p.zPref), p.transform.localPosition);
			// Into the held wall: no move, not counted.
			Move(game, KeyCode.RightArrow);
			Assert.Equal(8, p.x);
			Assert.Equal(2, p.inputCount);
			Assert.Equal(2, gc.turnCount);
			Assert.Equal(GameController.State.IDLE, gc.state);
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void TwoTargetsStackedInOneFlightAreSmashedOnLanding() {
		using (GameFixture game = new GameFixture()) {
			game.PlayLevel("level-stack");
			GameController gc = Gc;
			Player p = gc.player;
			game.Press(KeyCode.RightArrow);
			for (int i = 0; i < 60 && p.deathStack.Count < 2; i++) {
				game.Step();
			}
			// Both carried ahead of the ninja; none counted dead while carried.
			Assert.Equal(2, p.deathStack.Count);
			Assert.Equal(2, gc.map.targets);
			game.Step(20);
			Assert.Empty(p.deathStack);
			Assert.Equal(10, p.x);
			Assert.Equal(0, gc.map.targets);
			Assert.Equal(GameController.State.WIN, gc.state);
			Assert.Equal(2, PlayerPrefs.GetInt("tracking_dead_ninjas"));
			Assert.True(game.StepUntilScene("Win", 150));
			// RPT. in the bottom row, with no walls: the rock in the corner, far behind the flight,
			// does not knock the carried target off.
			PlayXml(game, 4, 2, "-:8", "-:4,Rock,Player++,Target,-");
			Assert.Contains("targets smashed: 1, left: 0", GameFixture.Capture(() => Move(game, KeyCode.RightArrow)));
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void FourTargetsInOneFlightUnlockFourNinjasOneKick() {
		using (GameFixture game = new GameFixture()) {
			// #P.TTTT# over grab blocks: one flight right takes all four.
			PlayXml(game, 8, 3, "Wall1:9,-:6,Wall1:4,GrabBlock2:4,Wall1", "-:9,Player++,-,Target:4,-:9");
			Assert.Equal(4, Gc.map.targets);
			Move(game, KeyCode.RightArrow, 60);
			Assert.True(Achievements.unlocked.ContainsKey(Achievements.ID.FOUR_NINJAS_ONE_KICK));
			Assert.Equal(4, PlayerPrefs.GetInt("tracking_dead_ninjas"));
			Assert.True(game.StepUntilScene("Win", 150));
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void TwoTravellersNeverShareANode() {
		using (GameFixture game = new GameFixture()) {
			// #P..B.# with a rock on the break wall: the ninja breaks it and takes its node while
			// the rock above loses its support; the rock may only follow once the node is free.
			PlayXml(game, 7, 4, "Wall1:8,-:5,Wall1:2,-:3,BreakWall1,-,Wall1:8", "-:11,Rock,-:3,Player++,-:12");
			TravelTile rock = Gc.map.travelTiles.Find(t => t.id == Tile.ID.ROCK);
			Move(game, KeyCode.RightArrow, 40);
			Assert.Equal(new[] { 5, 2 }, new[] { Gc.player.x, Gc.player.y });
			Assert.Equal(new[] { 4, 2 }, new[] { rock.x, rock.y });
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void FlyingIntoAFlameKillsTheNinjaAndEndsOnFail() {
		using (GameFixture game = new GameFixture()) {
			game.PlayLevel("level-flame");
			GameController gc = Gc;
			Player p = gc.player;
			Move(game, KeyCode.RightArrow);
			Assert.Equal(TravelTile.State.DEAD, p.state);
			Assert.Equal(4, p.x);
			Assert.Equal(GameController.State.DEAD, gc.state);
			Assert.DoesNotContain(p, gc.map.travelTiles);
			Assert.Null(gc.map.nodes[4, 3].traveller);
			Assert.True(game.StepUntilScene("Fail", 150));
			Assert.Empty(EngineHost.exceptions);
		}
	}

	[Fact]
	public void CreateTileMakesNothingForNamesThatAreNoTile() {
		using (GameFixture game = new GameFixture()) {
			game.PlayLevel("level-first");
			Map map = Gc.map;
			// Lib-only kinds, unknown names, a marker with no target under it.
			foreach (string name in new[] { "Spring", "Pole2", "StickyWall", "Wall1x", "Bogus", "KillFirst" }) {
				Assert.Null(Tile.CreateTile(name, 2, 1, "tile", Tile.Dir.UP, false, map));
			}
			Assert.Equal(Tile.Dir.NONE, map.nodes[2, 1].blocked);
			Assert.Single(map.travelTiles);
			Assert.Single(map.enemies);
			Assert.Equal(0, map.ifIDontThenReset);
			Assert.Empty(EngineHost.exceptions);
		}
	}
}
