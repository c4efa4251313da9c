/*
 * Reads a level from XML. The loop at the end of the constructor takes the
 * bundled string (inner xml, named <layer></layer>) at each layer of the
 * level and reads any tile data with the ReadLayerXml() function.
 * The remaining properties and functions handle responses to state changes in the
 * elements of each level. For example, tiles of certain types are stored in their
 * own lists.
 */

using UnityEngine;
using System.Xml;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System;

public class Map {

	public static GameController gc;

	public const float Y_Z = 0.00041666665f;
	public const float PLAYER_Z = -0.0020833332f;
	public const float TARGET_Z = -0.0016666666f;
	public const float TRAVELLER_Z = -0.00125f;
	public const float SPIKES_Z = -0.0008333333f;
	public const float STACK_Z = 0.00041666665f;

	//datafields
	public int width;
	public int height;
	public TextAsset data;
	public Dictionary<string, Tile[,]> layers;
	public Node[,] nodes;
	public List<Node> nodeList;
	public List<TravelTile> travelTiles;
	public Dictionary<TravelTile, bool> travelTilesAssigned;
	public List<Enemy> enemies;
	public List<Enemy> chargeEnemies;
	public List<Tile> ghostWalls;
	public List<Tile> ghostSwitches;
	public List<Tile> pushWalls;
	public Dictionary<Tile, Tile> telePotLookup;
	public int targets;
	public bool noTargets;
	public bool lockX;
	public bool lockY;
	public bool ghostWallTogglePending;
	public int ifIDontThenReset = 0;
	public bool fastTargetSound;

	//i got lazy and didnt want to add one of these lists for each non standard
	//xml loaded composite
	public Dictionary<string, Vector3> specialCasePosition = new Dictionary<string, Vector3>{
		{"Background1", new Vector3(-12f, 12f)},
		{"Stick4", new Vector3(12f, -12f)},
		{"Stick5", new Vector3(12f, -12f)},
		{"Background9", new Vector3(-12f, 12f)},
		{"Background10", new Vector3(-12f, 12f)},
		{"Background17", new Vector3(-12f, 12f)},
		{"Background18", new Vector3(-12f, 12f)},
		{"Background19", new Vector3(-17f, 12f)},
		{"Background20", new Vector3(-14f, 16f)},
		{"Background24", new Vector3(-12f, 12f)},
		{"Background27", new Vector3(-12f, 12f)},
		{"Background31", new Vector3(-12f, 12f)},
		{"Background32", new Vector3(-12f, 12f)},
		{"Background77", new Vector3(-12f, 12f)},
		{"Background80", new Vector3(-12f, 12f)},
		{"Background81", new Vector3(-12f, 12f)},
		{"Background82", new Vector3(-12f, 12f)},
		{"Background83", new Vector3(-12f, 12f)},
		{"Background84", new Vector3(-16f, 12f)},
		{"Background85", new Vector3(-16f, 12f)},
		{"Background86", new Vector3(-16f, 12f)},
		{"Background100", new Vector3(-12f, 12f)},
		{"Background101", new Vector3(-12f, 12f)},
		{"Background112", new Vector3(-12f, 12f)},
		{"Background113", new Vector3(-12f, 12f)},
		{"Background115", new Vector3(-36f, 36f)},
		{"Background116", new Vector3(-36f, 36f)},
		{"Background117", new Vector3(-36f, 36f)},
		{"Background118", new Vector3(-36f, 12f)},
		{"Background119", new Vector3(-36f, 36f)},
		{"Background121", new Vector3(-17f, 28f)},
		{"Background124", new Vector3(-12f, 12f)},
		{"Background126", new Vector3(-12f, 12f)},
		{"Background141", new Vector3(-12f, 12f)},
		{"Background142", new Vector3(-12f, 12f)},
		{"Background143", new Vector3(-12f, 12f)},
		{"Background144", new Vector3(-12f, 12f)},
		{"Background145", new Vector3(-12f, 12f)},
		{"Background146", new Vector3(-12f, 12f)},
		{"Background147", new Vector3(-12f, 12f)},
		{"Background154", new Vector3(-12f, 12f)},
		{"Background155", new Vector3(-12f, 12f)},
		{"Background156", new Vector3(-12f, 12f)},
		{"Background160", new Vector3(-12f, 12f)},
		{"Background161", new Vector3(-12f, 12f)},
		{"Background169", new Vector3(-12f, 12f)},
		{"Background171", new Vector3(-12f, 12f)},
		{"Background172", new Vector3(-12f, 12f)},
		{"Background173", new Vector3(-12f, 12f)},
		{"Wall34", new Vector3(-12f, 12f)},
		{"Wall37", new Vector3(-12f, 12f)},
		{"Wall45", new Vector3(-12f, 12f)},
		{"Wall46", new Vector3(-13f, 12f)},
		{"Wall49", new Vector3(-12f, 12f)},
		{"Wall60", new Vector3(-12f, 15f)},
		{"Wall61", new Vector3(-12f, 15f)},
		{"Wall70", new Vector3(-12f, 12f)},
		{"Wall71", new Vector3(-12f, 12f)}
	};

	public Dictionary<int, Tile.Dir> pushTrackLookup = new Dictionary<int, Tile.Dir>{
		{ 1, Tile.Dir.UP | Tile.Dir.RIGHT | Tile.Dir.DOWN | Tile.Dir.LEFT},
		{ 2, Tile.Dir.RIGHT | Tile.Dir.LEFT},
		{ 3, Tile.Dir.UP | Tile.Dir.DOWN}
	};

	/// <summary>
	/// Width and height are still zero here, so these layer arrays start empty; tile and entity are
	/// reallocated once the level size is read, while rails, background and midground stay at zero
	/// size.
	/// </summary>
	public Map(TextAsset data = null) {
		layers = new Dictionary<string, Tile[,]>();
		layers["rails"] = new Tile[width, height];
		layers["background"] = new Tile[width, height];
		layers["midground"] = new Tile[width, height];
		layers["tile"] = new Tile[width, height];
		layers["entity"] = new Tile[width, height];
		layers["levelControl"] = new Tile[width, height];

		travelTiles = new List<TravelTile>();
		travelTilesAssigned = new Dictionary<TravelTile, bool>();
		enemies = new List<Enemy>();
		chargeEnemies = new List<Enemy>();
		ghostWalls = new List<Tile>();
		pushWalls = new List<Tile>();
		ghostSwitches = new List<Tile>();
		telePotLookup = new Dictionary<Tile, Tile>();

		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		bool useEditor = GameController.editor;
		if (Application.platform == RuntimePlatform.WindowsPlayer) {
			string loadPath = "file://" + Application.dataPath + "/../levels/test.xml";
			WWW www = new WWW(loadPath);
			// Busy-waits on the request, so the constructor blocks until the local level file has
			// loaded or failed.
			while (!www.isDone) {}
			if (www.error == null) {
				doc.LoadXml(www.text);
			} else {
				// A failed load drops back to the bundled level, so the editor file is only used
				// by the Windows player.
				useEditor = false;
			}
		} else {
			useEditor = false;
		}


		// Any fallback parses either the passed asset or the Levels/test resource; a null data
		// with a missing resource makes data.text throw.
		if (!useEditor) {
			Debug.Log("editor load failed, default to internal");
			if (data == null) {
				Debug.Log("loaded test level");
				data = Resources.Load("Levels/test", typeof(TextAsset)) as TextAsset;
			} else {
				Debug.Log("loaded game level: " + data.name);
			}
			doc.LoadXml(data.text);
		}
		this.data = data;

		XmlNodeList elemList = doc.GetElementsByTagName("level");
		XmlNode levelData = null;

		if (elemList.Count > 0) {
			levelData = elemList.Item(0);
		}

		//levelData is the outer level tag.
		//level metadata is found in the properties

		if (levelData != null) {
			// The w, h, lockX and lockY attributes are required; a missing one gives a null item
			// and the access throws.
			gc.width = width = XmlConvert.ToInt32(levelData.Attributes.GetNamedItem("w").Value);
			gc.height = height = XmlConvert.ToInt32(levelData.Attributes.GetNamedItem("h").Value);
			lockX = XmlConvert.ToBoolean(levelData.Attributes.GetNamedItem("lockX").Value);
			lockY = XmlConvert.ToBoolean(levelData.Attributes.GetNamedItem("lockY").Value);

			//you don't allocate memory for the rails layer
			//because there is no path tile. nothing to load there
			layers["tile"] = new Tile[width, height];
			layers["entity"] = new Tile[width, height];
			nodes = new Node[width, height];
			nodeList = new List<Node>();
			int x;
			int y;
			for (x = 0; x < width; x++) {
				for (y = 0; y < height; y++) {
					Node n = new Node(x, y);
					nodes[x, y] = n;
					nodeList.Add(n);
				}
			}

			// Neighbours are linked in a second pass so every node already exists; y grows
			// downward, so up is y-1 and down is y+1.
			for (x = 0; x < width; x++) {
				for (y = 0; y < height; y++) {
					if (x > 0) {
						nodes[x-1, y].right = nodes[x, y];
						// nextTo is indexed 0 up, 1 right, 2 down, 3 left, and edge nodes keep
						// null in the slots that face off the map.
						nodes[x-1, y].nextTo[1] = nodes[x, y];
						nodes[x, y].left = nodes[x-1, y];
						nodes[x, y].nextTo[3] = nodes[x-1, y];
					}
					if (y > 0) {
						nodes[x, y-1].down = nodes[x, y];
						nodes[x, y-1].nextTo[2] = nodes[x, y];
						nodes[x, y].up = nodes[x, y-1];
						nodes[x, y].nextTo[0] = nodes[x, y-1];
					}
				}
			}

			//Layer Loop
			for (int i = 0; i < levelData.ChildNodes.Count; i++) {
				// Path entries are read in document order, so a path must come after the layer
				// that spawns its traveller or no tile is found and the path is skipped.
				XmlNode layerNode = levelData.ChildNodes[i];
				//for the path tile, formatting is shifted.
				//the pts tag is actually given by the path key
				//in the path tile. There is no 'tile' tag or key
				if (layerNode.Name == "path") {
					//the path tile is a specific kind of travelling tile
					//that moves towards its targets.
					int tx = XmlConvert.ToInt32(layerNode.Attributes.GetNamedItem("x").Value);
					int ty = XmlConvert.ToInt32(layerNode.Attributes.GetNamedItem("y").Value);
					//which means we need to provide it with the
					//travelling tile as construction, above as 'travel'
					Tile travel = layers["entity"][tx, ty];
					if (travel == null) {
						travel = layers["tile"][tx, ty];
					}
					if (travel != null) {
						ProcessPoints(layerNode.Attributes.GetNamedItem("pts").Value, travel);
					}
				} else {
					ReadLayerXml(layerNode.InnerText, layerNode.Name);
				}
			}
		}
		//during spawning, any travelling tiles that are not player
		//have their direction set as the neighbouring direction
		//find the specific direction later.
		travelTiles.ForEach(delegate(TravelTile t) {
			// Only the player keeps its loaded direction; every other traveller mounts facing
			// down.
			Tile.Dir dir = Tile.Dir.DOWN;
			if (t.id == Tile.ID.PLAYER) {
				dir = t.dir;
			}
			t.Mount(dir);
		});

		enemies.ForEach(delegate(Enemy e) { e.MapInit(); });

		GameObject grndFab = GameObject.Instantiate(Lib.inst.groundPrefab) as GameObject;
		// The ground is at least camera width and otherwise 24 units per column, for example 40
		// columns give 960.
		float grndW = Mathf.Max(CameraControl.WIDTH, width * GameController.SCALE);
		float grndH = CameraControl.HEIGHT;
		grndFab.transform.localScale = new Vector3(grndW, grndH, 1);
		grndFab.transform.parent = gc.anchor.transform;
		// The anchor is the top-left corner, so the centre is shifted half a size right and down,
		// plus 2 units up.
		grndFab.transform.localPosition = new Vector3(grndW * 0.5f, -grndH * 0.5f + 2);
		MeshRenderer rend = grndFab.GetComponent<MeshRenderer>();
		rend.sortingLayerName = "tiles";

		// targets is never set in this constructor, so it only differs from zero if tile creation
		// raises it.
		if (targets == 0) {
			noTargets = true;
		}
	}


	/// <summary>
	/// Clears every node reservation and every traveller's planned move so a new move can be
	/// planned from scratch.
	/// </summary>
	public void InitTravellerMove() {
		Action<Node> clearResv = delegate(Node n) {
			if (n.reservation != null) {
				n.Unreserve();
			}
		};
		nodeList.ForEach(clearResv);
		travelTilesAssigned.Clear();
		Action<TravelTile> tileActiveSet = delegate(TravelTile t) {
			t.assignDir = Tile.Dir.NONE;
			t.impactDir = Tile.Dir.NONE;
			t.nextDir = Tile.Dir.NONE;
			t.impacted = null;
		};
		travelTiles.ForEach(tileActiveSet);
	}


	/// <summary>
	/// All assigned travellers leave their nodes before any begins moving, so none is blocked by a
	/// traveller that is about to move away.
	/// </summary>
	public void BeginTravellerMove() {
		foreach (TravelTile t in travelTilesAssigned.Keys) {
			if (t.node != null) {
				t.node.Occupy(null);
			}
		}
		foreach (TravelTile t in travelTilesAssigned.Keys) {
			t.BeginMove();
		}
	}

	//a modification of the original function
	//to read the <path> tags
	public void ProcessPoints(string str, Tile t) {
		string temp = string.Empty;
		int x = 0;
		int y = 0;
		for (var i = 0; i < str.Length; i++) {
			if (str[i] == ']') {
				// An empty or non-numeric run throws from int.Parse.
				y = int.Parse(temp);
				t.AddPathPoint(new Vector3(x, y));
				temp = string.Empty;
			} else if (str[i] == ',') {
				x = int.Parse(temp);
				temp = string.Empty;
			} else if (str[i] != '>' && str[i] != '[') {
				temp += str[i];
			}
		}
		t.FormatPathPoints(true);
	}

	//takes the xml external tag data (the outer <layer> </layer> tags)
	//and reads it into an arrray
	public void ReadLayerXml(string layerXml, string layerKey) {
		int x = 0;
		int y = 0;
		//the levels store the labels in a comma seperated fashion
		string[] items = layerXml.Split(new[] { "," }
		, System.StringSplitOptions.None);
		for (int i = 0; i < items.Length; i++) {
			//the formatting of each comma separated thing is "space:count"
			//eg "wall1:5"
			string[] args = items[i].Split(new[] { ":" }
			, System.StringSplitOptions.None);
			//the count lets us write long rows more succinctly
			int count = 0;
			if (args.Length > 1) {
				count = int.Parse(args[1]);
			} else {
				count = 1;
			}
			//the string is immediately read
			string name = args[0];
			if (name == "-") {
				//the space takes one of the 'spots' so increment
				//the pointer by count
				x += count;
				// A run of blanks can wrap more than one row, for example with width 10, x 8 and
				// "-:25" you end at x 3, three rows down.
				while (x >= width) {
					//when we advance past the width value of the row,
					//carriage return and move to the next row
					x -= width;
					y++;
				}
			} else {
				//read the rest of the suffixes on the label
				//will not concern you unless youre working on editor
				int index = 0;
				bool flippedX = false;
				// Trailing '%' flips the tile in x, and each trailing '+' after it turns the
				// direction one step through INDEX_TO_DIR; '%' must come after '+', and an empty
				// name throws here.
				while(name[name.Length-1] == '%') {
					name = name.Substring(0, name.Length - 1);
					flippedX = true;
				}
				while(name[name.Length-1] == '+') {
					name = name.Substring(0, name.Length - 1);
					index++;
				}

				switch (layerKey) {
					//for tile and entity, we can simply use the createTile
					//constructor on tile.
				case "tile":
				case "levelControl":
				case "entity":
					//create the space as many times as you need to
					for (int c = 0; c < count; c++) {
						Tile.Dir dir = Tile.INDEX_TO_DIR[index];
						Tile tile = Tile.CreateTile(name, x, y, layerKey, dir, flippedX, this);
						//null yielding names are not made
						if (tile != null) {
							//the created tile is slotted into the map tile array
							layers[tile.layerKey][x, y] = tile;
						}
						x += 1;
						if (x >= width) {
							x = 0;
							y += 1;
						}
					}
					break;
				//the other layers dont have any interactive specifications
				//they are only background tiles, so they are only sprites here
				case "rails":
				case "midground":
				case "background":
					List<Sprite> imgs = Lib.inst.backgroundTiles;
					if (name.IndexOf("PushWallTrack") > -1) {
						imgs = Lib.inst.pushWallTrack;
					}
					for (int c = 0; c < count; c++) {
						CreateSpriteAtTile(name, x, y, Tile.INDEX_TO_DIR[index], flippedX, layerKey, imgs);
						x += 1;
						if (x >= width) {
							x = 0;
							y += 1;
						}
					}
					break;
				}
			}
		}
	}

	public void CreateSpriteAtTile(string name, int x, int y, Tile.Dir dir, bool flippedX, string layer, List<Sprite> list) {
		//the specification of which image will be made is given by the suffix
		//of the sprite name. Sprites are indexed in the sprite file
		//if a numerical suffix is found.

		int index = 1;
		// The first run of digits picks a 1-based sprite, so "Wall12" uses list[11]; with no
		// digits index 1 is used.
		string innerName = name;
		Regex regex = new Regex("\\d+");
		MatchCollection matches = regex.Matches(name);
		if (matches.Count > 0) {
			index = int.Parse(matches[0].Value);
			innerName = name.Substring(0, name.LastIndexOf(matches[0].Value));
		}

		SpriteRenderer spr = gc.CreateSpriteObj(list[index-1], Tile.Vector3AtTile(x, y, 0), layer, name);
		// The offset table is keyed by the full name with its digits, not by innerName.
		if (specialCasePosition.ContainsKey(name)) {
			spr.transform.localPosition += specialCasePosition[name];
		}
		spr.transform.localRotation = Tile.DIR_TO_ROT[dir];
		if (flippedX) {
			spr.transform.localScale = new Vector3(-1, 1, 1);
		}

		switch (innerName) {
		case "PushWallTrack":
			// Track sprites also set the node's allowed push directions; an index not in
			// pushTrackLookup throws.
			nodes[x, y].pushWallTrack = pushTrackLookup[index];
			break;

		}
	}

	//This function is for the vtwo travelling tile.
	//'walks' from a starting location to the edge of the map,
	//or any tile with a blocking tile, in a direction.
	//returns the last node reached, which is the starting node
	//if the first neighbour is blocked
	public Node WalkNode(Node n, Tile.Dir dir) {
		Node next = n.GetNeighbour(dir);
		while (next != null && ((next.blocked & Tile.FLIP_DIR[dir]) == 0
		                        || (next.traveller != null && next.traveller.flyDir != Tile.Dir.NONE))) {
			n = next;
			next = n.GetNeighbour(dir);
		}
		return n;
	}

	//used by the beam sprite creation..
	//makes the beam object more visually consistent
	//find the largest rectangle that the beam or stack effects cover
	public Rect GetTripRect(int x, int y, Tile.Dir dir) {
		// Rects are in world units, 24 per tile, and grow from the start tile in the given
		// direction.
		if (dir == Tile.Dir.NONE) {
			return new Rect();
		}
		Vector3 pos = Tile.Vector3AtTile(x, y);
		Rect rect = new Rect(pos.x, pos.y, 1, 1);
		Node next = nodes[x, y].nextTo[Tile.DIR_NUM[dir]];
		while (next != null && (next.blocked & Tile.FLIP_DIR[dir]) == 0) {
			switch (dir) {
			case Tile.Dir.UP:
				rect.height += GameController.SCALE;
				break;
			case Tile.Dir.RIGHT:
				rect.width += GameController.SCALE;
				break;
			case Tile.Dir.DOWN:
				// World y rises as tile y falls, so a downward run lowers the origin while the
				// height grows.
				rect.y -= GameController.SCALE;
				rect.height += GameController.SCALE;
				break;
			case Tile.Dir.LEFT:
				rect.x -= GameController.SCALE;
				rect.width += GameController.SCALE;
				break;
			}
			next = next.nextTo[Tile.DIR_NUM[dir]];
		}
		return rect;
	}

	//Almost identical to above but can pass flying travellers
	//For the purpose of beam sprite creation.
	//make it continue to redraw so that the flying traveller
	//doesnt obscure the beam
	public Rect GetBeamRect(int x, int y, Tile.Dir dir, bool ignoreTravellers = false) {
		if (dir == Tile.Dir.NONE) {
			return new Rect();
		}
		// The beam starts on the neighbour, so a start on the map edge facing outward gives a null
		// model and throws.
		Node model = nodes[x, y].nextTo[Tile.DIR_NUM[dir]];
		Rect rect = Tile.RectAtTile(model.x, model.y);
		Node next = model.nextTo[Tile.DIR_NUM[dir]];
		while (next != null && ((next.blocked & Tile.FLIP_DIR[dir]) == 0
		                        || (next.traveller != null && next.traveller.flyDir != Tile.Dir.NONE && ignoreTravellers))) {
			switch (dir) {
			case Tile.Dir.UP:
				rect.height += GameController.SCALE;
				break;
			case Tile.Dir.RIGHT:
				rect.width += GameController.SCALE;
				break;
			case Tile.Dir.DOWN:
				rect.y -= GameController.SCALE;
				rect.height += GameController.SCALE;
				break;
			case Tile.Dir.LEFT:
				rect.x -= GameController.SCALE;
				rect.width += GameController.SCALE;
				break;
			}
			next = next.nextTo[Tile.DIR_NUM[dir]];
		}
		return rect;
	}

	/// <summary>
	/// Like GetBeamRect, but ignores blocking and always runs to the edge of the map.
	/// </summary>
	public Rect GetBeamRectToMapEdge(int x, int y, Tile.Dir dir) {
		if (dir == Tile.Dir.NONE) {
			return new Rect();
		}
		Node model = nodes[x, y].nextTo[Tile.DIR_NUM[dir]];
		Rect rect = Tile.RectAtTile(model.x, model.y);
		Node next = model.nextTo[Tile.DIR_NUM[dir]];
		while (next != null) {
			switch (dir) {
			case Tile.Dir.UP:
				rect.height += GameController.SCALE;
				break;
			case Tile.Dir.RIGHT:
				rect.width += GameController.SCALE;
				break;
			case Tile.Dir.DOWN:
				rect.y -= GameController.SCALE;
				rect.height += GameController.SCALE;
				break;
			case Tile.Dir.LEFT:
				rect.x -= GameController.SCALE;
				rect.width += GameController.SCALE;
				break;
			}
			next = next.nextTo[Tile.DIR_NUM[dir]];
		}
		return rect;
	}

	/// <summary>
	/// Kept as fields so ToggleGhostWalls reuses the same delegates on every toggle.
	/// </summary>
	Action<Tile> switchWalls = delegate(Tile t) { t.ToggleGhostWallState(); };
	Action<Tile> switchSwitch = delegate(Tile t) { t.ToggleGhostSwitchState(); };


	//called when a ghost switch is stepped on, but at the
	//beginning/within the command queueing phase of resolveCoroutine..
	//so that in the event we have any travellers in the process of moving,
	//it can respond appropriately to a wall becoming blocking/not blocking
	public void ToggleGhostWalls() {
		SoundManager.QueueSound("ghost-switch", 1, string.Empty);
		ghostWalls.ForEach(switchWalls);
		ghostSwitches.ForEach(switchSwitch);
		// After the walls flip, waiting targeted enemies that now overlap a wall are checked and
		// have debris cleared.
		foreach (Enemy e in enemies) {
			if (e.target && e.active && e.state == Enemy.State.IDLE) {
				if (e.BlockedCollisionCheck()) {
					e.SetDebris(false);
				}
			}
		}
		// Walks backwards so a traveller that dies and is removed during the loop does not make
		// the loop skip one.
		for (int i = travelTiles.Count - 1; i > -1; i--) {
			TravelTile t = travelTiles[i];
			if (t.active && t.state == TravelTile.State.DEAD) {
				continue;
			}
			//case of teflon tile installed under a held block
			Tile strand = layers["tile"][t.x, t.y];
			if (strand != null && Tile.killsWhenItSpawns[strand.id]) {
				t.Death();
				continue;
			}
			if (t.state != TravelTile.State.READY) {
				continue;
			}
			//case of block held into wall segment
			if (t.holdNode != null && (t.holdNode.blocked & Tile.FLIP_DIR[t.holdDir]) == 0) {
				t.holdDir = Tile.Dir.NONE;
				t.holdNode = null;
				t.AssignMove(Tile.Dir.DOWN, false);
			}
		}
	}

	//used when no ghost wall spawns are queued,
	//but are emptied due to level object use
	public void SetChargeEntities(bool value) {
		foreach (Enemy e in chargeEnemies) {
			e.SetCharged(value);
		}
	}

	/// <summary>
	/// ifIDontThenReset counts kill-first targets still alive; hitting a kill-last target while any
	/// remain shows the reset warning.
	/// </summary>
	public void HitResetCheck(Enemy target) {
		if (target.killFirst) {
			ifIDontThenReset--;
			target.killFirst = false;
		}
		if (target.killLast && ifIDontThenReset > 0) {
			gc.gameUI.ResetWarning();
		}
	}
}
