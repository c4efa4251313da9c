using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The library components through their public calls: SpriteText, ImageNum, CheapoText,
/// VectorLayer and Print.
/// </summary>
public class ComponentTests {

	static string Positions(List<SpriteRenderer> line) {
		return string.Join(" ", line.Where(g => (bool)g).Select(g => g.transform.localPosition.x + "," + g.transform.localPosition.y));
	}

	[Fact]
	public void SpriteTextWrapsIntoLinesAndPlacesItsGlyphs() {
		using (GameFixture game = new GameFixture()) {
			SpriteText text = new GameObject("text").AddComponent<SpriteText>();
			Sprite insert = Resources.LoadAll<Sprite>("Textures/numbers")[0];
			text.rect = new Rect(0, 0, 40, 32);
			text.tracking = 1;
			text.alignHoriz = SpriteText.AlignHoriz.LEFT;
			text.alignVert = SpriteText.AlignVert.TOP;
			text.spriteInserts = new[] { insert };
			// 8-wide glyphs and 1 of tracking in a 40-wide box: the second space overflows (word
			// wrap), a word longer than the box breaks at the glyph that overflows, "|" breaks.
			text.SetText("Ab cd efghi9|k~0~");
			Assert.Equal(new[] { "ab cd ", "efgh", "i9", "k~" }, text.textLines);
			Assert.Equal(new float[] { 38, 35, 17, 27 }, text.lineWidths);
			// Left and top of the box at -20 and 16; glyphs placed by their centres; the 24-high
			// insert makes its line 24 high.
			Assert.Equal(new[] { "-16,12 -7,12 5,12 14,12", "-16,4 -7,4 2,4 11,4", "-16,-4 -7,-4", "-16,-20 -2,-20" },
				text.lines.Select(Positions));
			Assert.Equal("font-small-chunk-8x8_37", text.lines[2][1].sprite.name);
			Assert.Same(insert, text.lines[3][1].sprite);
			// A glyph that overflows after a space moves its word down, out of the line's text too.
			text.SetText("ab cde");
			Assert.Equal(new[] { "ab ", "cde" }, text.textLines);
		}
	}

	[Fact]
	public void SpriteTextHidesReusesAndDestroysItsGlyphs() {
		using (GameFixture game = new GameFixture()) {
			SpriteText text = new GameObject("text").AddComponent<SpriteText>();
			text.rect = new Rect(0, 0, 100, 16);
			text.SetText("hello");
			text.SetVisible(false);
			// Hidden text stays hidden when it grows past the glyphs it has.
			text.SetText("hello you");
			Assert.All(text.GetComponentsInChildren<SpriteRenderer>(), g => Assert.False(g.enabled));
			text.SetVisible(true);
			// A shorter text reuses two of the glyphs and leaves the rest hidden in the pool.
			text.SetText("hi");
			Assert.Equal(8, text.GetComponentsInChildren<SpriteRenderer>(true).Length);
			Assert.Equal(2, text.GetComponentsInChildren<SpriteRenderer>(true).Count(g => g.enabled));
			Assert.Equal("-4,0 4,0", Positions(text.lines[0]));
			text.DestroySprites();
			Assert.Equal(0, text.transform.childCount);
			Assert.Null(text.lines);
		}
	}

	[Fact]
	public void ImageNumShowsOneZeroPaddedDigitImageEach() {
		using (GameFixture game = new GameFixture()) {
			ImageNum num = new GameObject("num").AddComponent<ImageNum>();
			num.digits = 3;
			num.InitDigits();
			num.SetValue(47);
			Assert.Equal(3, num.transform.childCount);
			Assert.Equal(new[] { "numbers_0", "numbers_4", "numbers_7" }, num.numbers.Select(i => i.sprite.name));
			Assert.Equal(new[] { -13.5f, 4.5f, 22.5f }, num.numbers.Select(i => i.transform.localPosition.x));
			Assert.Equal(new Vector2(18, 24), num.numbers[2].rectTransform.sizeDelta);
			num.SetVisible(false);
			Assert.All(num.numbers, i => Assert.False(i.enabled));
		}
	}

	[Fact]
	public void CheapoTextLabelsAUIObjectAndSkipsAnyOther() {
		using (GameFixture game = new GameFixture()) {
			Image target = new GameObject("target").AddComponent<Image>();
			target.rectTransform.sizeDelta = new Vector2(120, 30);
			CheapoText.AddTo(target.gameObject, "label");
			Text label = target.GetComponentInChildren<Text>();
			Assert.Equal("label", label.text);
			Assert.Equal(new Vector2(120, 30), label.rectTransform.sizeDelta);
			Assert.Equal(11, label.fontSize);
			Assert.NotNull(label.font);

			GameObject plain = new GameObject("plain");
			string output = GameFixture.Capture(() => CheapoText.AddTo(plain, "label"));
			Assert.Contains("is not a UnityEngine.UI object - cannot add CheapoText", output);
			Assert.Equal(0, plain.transform.childCount);
		}
	}

	sealed class Counted : VectorDrawing {
		public int draws;
		public override void Draw() { draws++; }
	}

	[Fact]
	public void VectorLayerDrawsItsJobsAfterEachRenderAndDropsTheOneShots() {
		using (GameFixture game = new GameFixture()) {
			GameObject cam = new GameObject("Main Camera");
			cam.AddComponent<Camera>();
			VectorLayer layer = cam.AddComponent<VectorLayer>();
			List<VectorDrawing> jobs = Jobs(layer, "jobs"), permanent = Jobs(layer, "permanentJobs");
			layer.offset = new Vector3(1, 2, 0);
			layer.Line(Vector3.zero, new Vector3(3, 0, 0), Color.green);
			layer.Rectangle(new Rect(0, 0, 4, 2), Color.red, 2, true);
			Assert.Equal(new[] { new Vector3(1, 2, 0), new Vector3(4, 2, 0) }, ((VectorLine)jobs[0]).p);
			Assert.Equal(5, ((VectorLine)permanent[0]).p.Length);
			Counted once = new Counted(), kept = new Counted();
			jobs.Add(once);
			permanent.Add(kept);
			game.Step(2);
			Assert.Equal(1, once.draws);
			Assert.Equal(2, kept.draws);
			Assert.Empty(jobs);
			layer.disabled = true;
			layer.Line(Vector3.zero, Vector3.one, Color.green);
			game.Step();
			Assert.Equal(2, kept.draws);
			Assert.Single(jobs);
			Assert.Empty(EngineHost.exceptions);
		}
	}

	// VectorLayer keeps its queues private; its public state is only offset and disabled.
	static List<VectorDrawing> Jobs(VectorLayer layer, string field) {
		return (List<VectorDrawing>)typeof(VectorLayer).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(layer);
	}

	[Fact]
	public void PrintOutJoinsItsValuesInOneLogLine() {
		string output = GameFixture.Capture(() => Print.Out("x", 3, null, true));
		Assert.Equal("x, 3, , True" + System.Environment.NewLine, output);
	}
}
