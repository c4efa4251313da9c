/*
 *A node class that, rather than placing an array that is random access,
 *lets the map tile be flattened into neighbours. Travellers that resolve
 *something like 3n/n/n/n+1 can have a much easier time finding their way 
 *in the middle of that operation, the same goes for track pushes etc.
 */

using UnityEngine;
using System.Collections.Generic;

public class Node {

	public static GameController gc;

	public int x;
	public int y;
	public Tile.Dir blocked;
	public Tile.Dir trapDoor;
	public bool grabVert = false;
	public bool grabHoriz = false;
	public bool grabBlock = false;
	public bool teflon = false;
	public bool standOn = false;
	public bool pushWall = false;
	public Tile.Dir pushWallTrack = Tile.Dir.NONE;
	public int destructible = 0;
	public bool sticky = false;
	public TravelTile traveller;
	public TravelTile reservation;
	public List<DetectCall> detectCalls;
	public Dictionary<Tile, List<DetectCall>> detectLookup;
	public Node up;
	public Node right;
	public Node down;
	public Node left;
	public Node[] nextTo;

	public Node(int x, int y) {
		this.x = x;
		this.y = y;
		nextTo = new Node[4];
		detectCalls = new List<DetectCall>();
		detectLookup = new Dictionary<Tile, List<DetectCall>>();
	}

	public Vector3 Position(float zPref = 0) {
		// Tile y counts downward and world y upward, so row 0 lands at the top; depth follows y so
		// lower rows draw in front.
		float y = (gc.map.height - 0.5f - this.y) * GameController.SCALE;
		return new Vector3((x + 0.5f) * GameController.SCALE, y, y * Map.Y_Z + zPref) + Tile.PIX_FIX;
	}

	public Node GetNeighbour(Tile.Dir dir) {
		switch (dir) {
		case Tile.Dir.UP:
			return up;
		case Tile.Dir.RIGHT:
			return right;
		case Tile.Dir.DOWN:
			return down;
		case Tile.Dir.LEFT:
			return left;
		}
		return null;
	}

	//attach a recyclable delegate
	//means we dont need to specify one of these
	//teleport point, beam firing tile etc. fields.
	//just attach it as necessary
	public delegate void DetectCall(Tile tile);
	//don't attach one if you expect the tile to call it
	public void AddDetectCall(Tile tile, DetectCall call) {
		if (detectLookup.ContainsKey(tile)) {
			detectLookup[tile].Add(call);
		} else {
			detectLookup[tile] = new List<DetectCall>{call};
		}
		detectCalls.Add(call);
	}

	//does not respond to specailty case with
	//removing a call later on.
	public void AddDetectCall(DetectCall call) {
		detectCalls.Add(call);
	}

	public void RemoveDetectCalls(Tile tile) {
		if (detectLookup.ContainsKey(tile)) {
			List<DetectCall> calls = detectLookup[tile];
			foreach (DetectCall call in calls) {
				detectCalls.Remove(call);
			}
			detectLookup.Remove(tile);
		}
	}

	/// <summary>
	/// A new traveller makes the node block on all sides; clearing it falls back to the trapdoor
	/// directions and stand-on only where a trapdoor exists.
	/// </summary>
	public void Occupy(TravelTile traveller) {
		if (this.traveller != null) {
			// The old traveller is unlinked first, so a traveller is never left pointing at a node
			// it no longer holds.
			this.traveller.node = null;
		}
		this.traveller = traveller;
		if (traveller != null) {
			traveller.node = this;
			blocked = Tile.ALL_DIRS;
			standOn = true;
			if (traveller.id == Tile.ID.BREAK_ROCK) {
				destructible = 1;
			}
		} else {
			blocked = trapDoor;
			standOn = (trapDoor != Tile.Dir.NONE);
			destructible = 0;
		}
	}

	public void Reserve(TravelTile t) {
		t.reserved = this;
		reservation = t;
	}

	/// <summary>
	/// Only call this while a reservation is held; with none it throws.
	/// </summary>
	public void Unreserve() {
		reservation.reserved = null;
		reservation = null;
	}

	public override string ToString() {
		return x + " " + y + " block: " + blocked;
	}
}
