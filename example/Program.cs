using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The five library components on the engine stand-in: sets up what they need (their objects and
/// a camera), runs one frame and prints what each produced.
/// </summary>
public static class Program {

	public static void Main() {
		// SpriteText: 8-wide glyphs in a 48-wide box; the words wrap at the space.
		SpriteText text = new GameObject("text").AddComponent<SpriteText>();
		text.rect = new Rect(0, 0, 48, 32);
		text.SetText("Hello ninja");
		for (int i = 0; i < text.lines.Count; i++) {
			Console.WriteLine("SpriteText line " + i + " \"" + text.textLines[i] + "\", glyphs at " + string.Join(" ",
				text.lines[i].Where(g => g != null).Select(g => g.transform.localPosition.x + "," + g.transform.localPosition.y)));
		}

		// ImageNum: one digit image per digit, zero-padded to its two digits.
		ImageNum number = new GameObject("number").AddComponent<ImageNum>();
		number.SetValue(7);
		Console.WriteLine("ImageNum digits: " + string.Join(" ", number.numbers.Select(image => image.sprite.name)));

		// CheapoText: a Text label added under a UI object.
		Image panel = new GameObject("panel").AddComponent<Image>();
		CheapoText.AddTo(panel.gameObject, "label");
		Console.WriteLine("CheapoText label: " + panel.GetComponentInChildren<Text>().text);

		// Print: its values in one log line.
		Print.Out("x", 3, "y", 4);

		// VectorLayer: draws on the main camera after it renders, in the frame.
		GameObject cam = new GameObject("Main Camera");
		cam.AddComponent<Camera>();
		cam.AddComponent<VectorLayer>().Line(Vector3.zero, new Vector3(3, 4, 0), Color.green);
		EngineHost.Frame();
		Console.WriteLine("VectorLayer drew its line through GL, which the stand-in does not show");
	}
}
