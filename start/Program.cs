using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

/// <summary>
/// Does the Unity player's part: loads Intro and runs frames at 60 a second, taking one typed
/// command from standard input per frame (see README). Ends at the end of input, once no wait or
/// swipe is pending, or on Application.Quit.
/// </summary>
public static class Program {

	public const double FRAME_MS = 1000.0 / 60;
	public const int SWIPE_FRAMES = 4;
	public const float SWIPE_LENGTH = 200;
	public static readonly Vector3 CENTRE = new Vector3(480, 320);

	static volatile bool inputEnded;

	public static int Main() {
		ConcurrentQueue<string> input = new ConcurrentQueue<string>();
		Thread reader = new Thread(() => {
			string line;
			while ((line = Console.In.ReadLine()) != null) {
				input.Enqueue(line);
			}
			inputEnded = true;
		});
		reader.IsBackground = true;
		reader.Start();

		Scenes.Register();
		Application.LoadLevel("Intro");
		// The first frame runs Start before any input arrives, as in the player.
		EngineHost.Frame();

		int wait = 0;
		// Frame of the swipe in progress, -1 when none: the command presses at the centre, 1..4 drag, then release.
		int swipeFrame = -1;
		Vector3 swipeDir = new Vector3();
		Stopwatch clock = Stopwatch.StartNew();
		long frame = 1;

		while (!EngineHost.quitRequested) {
			if (swipeFrame >= 0) {
				if (swipeFrame <= SWIPE_FRAMES) {
					EngineHost.SetMouse(true, CENTRE + swipeDir * (SWIPE_LENGTH * swipeFrame / SWIPE_FRAMES));
					swipeFrame++;
				} else {
					EngineHost.SetMouse(false, CENTRE + swipeDir * SWIPE_LENGTH);
					swipeFrame = -1;
				}
			} else if (wait == 0) {
				string line;
				if (input.TryDequeue(out line)) {
					Command(line.Trim(), ref wait, ref swipeFrame, ref swipeDir);
				} else if (inputEnded && input.IsEmpty) {
					break;
				}
			}

			EngineHost.Frame();
			if (wait > 0) {
				wait--;
			}

			frame++;
			int ahead = (int)(frame * FRAME_MS - clock.Elapsed.TotalMilliseconds);
			if (ahead > 0) {
				Thread.Sleep(ahead);
			}
		}
		Console.Out.Flush();
		return 0;
	}

	static void Command(string line, ref int wait, ref int swipeFrame, ref Vector3 swipeDir) {
		if (line.Length == 0) {
			return;
		}
		string[] parts = line.Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		string arg = parts.Length > 1 ? parts[1].Trim() : null;
		KeyCode key;
		int n;
		switch (parts[0]) {
		case "click":
			if (arg != null) {
				EngineHost.Click(arg);
				return;
			}
			break;
		case "hover":
			EngineHost.Hover(arg);
			return;
		case "wait":
			if (arg != null && int.TryParse(arg, out n) && n >= 0) {
				wait = n;
				return;
			}
			break;
		case "swipe":
			switch (arg) {
			case "up": swipeDir = new Vector3(0, 1); break;
			case "down": swipeDir = new Vector3(0, -1); break;
			case "left": swipeDir = new Vector3(-1, 0); break;
			case "right": swipeDir = new Vector3(1, 0); break;
			default: swipeDir = new Vector3(); break;
			}
			if (swipeDir.x != 0 || swipeDir.y != 0) {
				EngineHost.SetMouse(true, CENTRE);
				swipeFrame = 1;
				return;
			}
			break;
		default:
			if (arg == null && char.IsLetter(parts[0][0]) && Enum.TryParse(parts[0], out key)) {
				EngineHost.PressKey(key);
				return;
			}
			break;
		}
		Console.WriteLine("unknown command: " + line);
	}
}
