/*
 * Draws bitmap text with one SpriteRenderer per glyph, laid out inside rect. UpdateText lowercases
 * text and maps each character to a sprite from a shared 8x8 font sheet, which is loaded once. It
 * swaps "~n~" for spriteInserts[n], breaks lines on newline or '|', wraps words that pass the rect
 * width less the borders, then places each glyph by the alignment settings. The parallel lists
 * lines, textLines, lineWidths and lineHeights hold the last layout, and the next UpdateText
 * reuses their renderers through a pool.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public static class SpliceExtension
{
	/// <summary>
	/// Removes Size items starting at Start and returns them as a new list. RemoveRange throws if
	/// the range does not fit inside Source.
	/// </summary>
	public static List<T> Splice<T>(this List<T> Source, int Start, int Size) {
		var subst = Source.Skip(Start).Take(Size).ToList();
		Source.RemoveRange(Start,Size);
		return subst;
	}
}


[ExecuteInEditMode()]
public class SpriteText: MonoBehaviour
{
	public enum AlignHoriz
	{
		LEFT,
		CENTER,
		RIGHT
	}
	
	public enum AlignVert
	{
		TOP,
		CENTER,
		BOTTOM
	}

	[HideInInspector]
	public List<List<SpriteRenderer>> lines;
	[HideInInspector]
	public List<float> lineWidths;
	[HideInInspector]
	public List<float> lineHeights;
	[HideInInspector]
	public List<string> textLines;
	[HideInInspector]
	public float lineHeightsTotal;

	[MultilineAttribute]
	public string text = "text";
	public float lineSpacing = 8;
	public float tracking = 0;
	public float whitespaceLength = 4;	
	public AlignHoriz alignHoriz = AlignHoriz.CENTER;
	public AlignVert alignVert = AlignVert.CENTER;
	public bool wordWrap = true;
	public float border = 0;	
	public float width = 48;
	public float height = 16;
	/// <summary>
	/// Sprites that "~n~" in text refers to by index. When this is null, '~' is laid out as a space
	/// and the characters after it are drawn as written.
	/// </summary>
	public Sprite[] spriteInserts;
	public bool editorRefresh = false;
	public Color color = Color.white;
	public bool visible = true;
	public string sortingLayerName = "Default";
	protected Stack<SpriteRenderer> spritePool;
	protected GameObject spritePoolAnchor;
	protected static Vector3 defaultScale = new Vector3(1, 1, 1);

	public Rect rect;
	public static Dictionary<char, Sprite> characters;
	public static Sprite[] sprites;
	public static bool initialised = false;
	
	void Awake()
	{
	}

	void InitPool()
	{
		spritePool = new Stack<SpriteRenderer>();
		spritePoolAnchor = new GameObject("pool");
		spritePoolAnchor.transform.parent = transform;
	}
	
	void InitCharacters()
	{
		sprites = Resources.LoadAll <Sprite> ("Textures/font-small-chunk-8x8");
		var characters = new Dictionary<char, Sprite>();
		
		characters.Add('a', sprites[0]);
		characters.Add('b', sprites[1]);
		characters.Add('c', sprites[2]);
		characters.Add('d', sprites[3]);
		characters.Add('e', sprites[4]);
		characters.Add('f', sprites[5]);
		characters.Add('g', sprites[6]);
		characters.Add('h', sprites[7]);
		characters.Add('i', sprites[8]);
		characters.Add('j', sprites[9]);
		characters.Add('k', sprites[10]);
		characters.Add('l', sprites[11]);
		characters.Add('m', sprites[12]);
		characters.Add('n', sprites[13]);
		characters.Add('o', sprites[14]);
		characters.Add('p', sprites[15]);
		characters.Add('q', sprites[16]);
		characters.Add('r', sprites[17]);
		characters.Add('s', sprites[18]);
		characters.Add('t', sprites[19]);
		characters.Add('u', sprites[20]);
		characters.Add('v', sprites[21]);
		characters.Add('w', sprites[22]);
		characters.Add('x', sprites[23]);
		characters.Add('y', sprites[24]);
		characters.Add('z', sprites[25]);
		// Sheet indices 26 and 27 are left unmapped; any character not in this table is laid out
		// as a space.
		characters.Add('0', sprites[28]);
		characters.Add('1', sprites[29]);
		characters.Add('2', sprites[30]);
		characters.Add('3', sprites[31]);
		characters.Add('4', sprites[32]);
		characters.Add('5', sprites[33]);
		characters.Add('6', sprites[34]);
		characters.Add('7', sprites[35]);
		characters.Add('8', sprites[36]);
		characters.Add('9', sprites[37]);
		characters.Add('%', sprites[38]);
		characters.Add('?', sprites[39]);
		characters.Add('!', sprites[40]);
		characters.Add('.', sprites[41]);
		characters.Add(',', sprites[42]);
		characters.Add('@', sprites[43]);
		characters.Add('\'', sprites[44]);
		characters.Add('"', sprites[45]);
		characters.Add('\\', sprites[46]);
		characters.Add('-', sprites[47]);
		characters.Add('+', sprites[48]);
		characters.Add('(', sprites[49]);
		characters.Add(')', sprites[50]);
		characters.Add('=', sprites[51]);
		characters.Add('/', sprites[52]);
		
		SpriteText.characters = characters;
		initialised = true;
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(transform.position, new Vector3(width, height, 0));

		if (border > 0) {
			Gizmos.color = Color.green;
			Gizmos.DrawWireCube(transform.position, new Vector3(width - border*2, height - border*2, 0));
		}
	}

	public void SetText(string str)
	{
		text = str;
		UpdateText();
	}
	
	public void SetVisible(bool value)
	{
		visible = value;
		// Hiding when there is no pool destroys all child objects. Otherwise only renderers in the
		// current layout are toggled, and pooled ones stay disabled.
		if(value == false && spritePool == null){
			DestroySprites();
		}
		else if(lines != null){
			foreach (List<SpriteRenderer> line in lines) {
				foreach (SpriteRenderer spr in line) {
					if(spr != null) spr.enabled = value;
				}
			}
		}
	}
	
	public void DestroySprites()
	{
		lines = null;
		spritePool = null;
		spritePoolAnchor = null;
		
		// Children are collected first and destroyed after the loop, so the transform is not
		// changed while it is being enumerated; every child is destroyed, not only glyphs.
		List<GameObject> tobedestroyed= new List<GameObject>();
		foreach (Transform child in transform)
		{
			tobedestroyed.Add(child.gameObject);
		}
		
		tobedestroyed.ForEach(child => DestroyImmediate(child));
	}
	
	public void UpdateText()
	{
		if(!initialised)
		{
			InitCharacters();
		}
		
		// With no pool yet (first update, or after DestroySprites), leftover children are
		// destroyed before a new pool anchor is made, so no renderer is left outside the pool.
		if(spritePool == null){
			DestroySprites();
			InitPool();
		}
		
		// returns pooled objects to the pool, not including overflowed pool objects
		if(lines != null){
			foreach (List<SpriteRenderer> line in lines) {
				foreach (SpriteRenderer pooled in line) {
					if(pooled != null){
						pooled.enabled = false;
						pooled.transform.parent = spritePoolAnchor.transform;
						spritePool.Push(pooled);
					}
				}
			}
		}
		
		// The rect's size drives wrapping and alignment. The local width declared below is the
		// running line width and shadows this field.
		this.width = rect.width;
		height = rect.height;
		
		lines = new List<List<SpriteRenderer>>();
		lineWidths = new List<float>();
		lineHeights = new List<float>();
		textLines = new List<string>();
		lineHeightsTotal = 0;
		List<SpriteRenderer> currentLine = new List<SpriteRenderer>();
		List<SpriteRenderer> spliced = new List<SpriteRenderer>();
		List<SpriteRenderer> inserts = new List<SpriteRenderer>();
		string lineText = string.Empty;

		int whiteSpaceId = 0;
		// Per line, width is the running width, lastWidth is the width of the word since the last
		// space, lastWhiteSpace is the width where the last word ended, and whiteSpaceId is the
		// entry index just after the last space (0 if none yet).
		float lastWidth = 0.0f, width = 0.0f, lineHeight = lineSpacing, lastWhiteSpace = 0.0f;
		string remainder = string.Empty;
		char c = ' ';
		Sprite spr;
		Sprite insertSprite = null;
		string textLower = text.ToLower();

		for(int i = 0; i < textLower.Length; i++)
		{
			c = textLower[i];

			// A '~' that is the last character, or that appears when spriteInserts is null, falls
			// through and is laid out as a space.
			if(c == '~' && i < textLower.Length - 1 && spriteInserts != null){
				// find '~4~'
				string inputNumberStr = string.Empty;
				int j = i + 1;
				for(; j < textLower.Length; j++){
					c = textLower[j];
					if(c == '~') {
						j++;
						break;
					}
					else if(c < '0' || c > '9') {
						break;
					}

					inputNumberStr += c;
				}

				// Example: for "~12~x" with i on the first '~', j stops one past the closing '~',
				// so i = j-1 makes the loop continue at 'x'. After a non-digit, j stays on it, so
				// only the '~' and the digits are dropped and that character is read next.
				i = j-1;
				if(c == '~' && inputNumberStr != string.Empty){ // syntax is fine, now let's parse its index
					var inputIndex = int.Parse(inputNumberStr);
					// A valid index leaves insertSprite set and falls through to the glyph branch
					// even though c is '~'. An index out of range drops the whole token.
					if(inputIndex < spriteInserts.Length){
						insertSprite = spriteInserts[inputIndex];
					}
					else{	
						continue;
					}
				}
				else{
					continue;
				}
			}
			else if(c == '\n' || c == '\r' || c == '|'){ // new line
				// "\r\n" is one break: the '\r' is skipped.
				if(c == '\r' && i < textLower.Length - 1 && textLower[i + 1] == '\n'){
					continue;
				}
				lines.Add(currentLine);
				textLines.Add(lineText);
				lineWidths.Add(width);
				lineHeights.Add(lineHeight);
				lineHeightsTotal += lineHeight;
				width = lastWidth = 0;
				lastWhiteSpace = 0;
				whiteSpaceId = 0;
				lastWidth = 0;
				lineHeight = lineSpacing;
				currentLine = new List<SpriteRenderer>();
				lineText = string.Empty;
				continue;
			}
			
			if (characters.ContainsKey(c) || insertSprite != null) {
				if(insertSprite == null)
				{
					spr = characters[c];
				}
				else
				{
					spr = insertSprite;
				}
				
				// reuse objects if possible
				GameObject go;
				SpriteRenderer sr;
				
				if(spritePool.Count > 0)
				{
					sr = spritePool.Pop();
					go = sr.gameObject;
					sr.enabled = this.visible;
					go.name = ("char-" + c + i);
				}
				else
				{
					go = new GameObject("char-" + c + i);
					sr = go.AddComponent<SpriteRenderer>();
					sr.enabled = this.visible;
				}
				go.transform.parent = transform;
				go.transform.localScale = defaultScale; 
				sr.sprite = spr;
				if(spr == insertSprite)
				{
					sr.color = Color.white;
					inserts.Add(sr); // adds for special adjusting the x position later, hmm... basically HACKS
				}
				else
				{
					sr.color = color;
				}
				sr.sortingLayerName = sortingLayerName;
				if(spr.rect.height > lineHeight){
					lineHeight = spr.rect.height;
				}
				insertSprite = null;
				if(currentLine.Count > 0 && (bool)currentLine[currentLine.Count - 1]){ // means last item was not whitespace = not the best way to check for last item
					width += tracking;
					lastWidth += tracking;
				}
				
				var sprWidth = spr.rect.width;
				lastWidth += sprWidth; // kinda confusing le the naming
				width += sprWidth; // cuz i set the width.. hnnnnnnggghh...
				currentLine.Add(sr);
				lineText += c;
			}
			else // whitespace, must be whitespace, right?
			{					
				// Only the first space after a glyph records lastWhiteSpace, so a run of spaces
				// keeps the width where the word ended.
				if(currentLine.Count > 0)
				{
					if((bool)currentLine[currentLine.Count - 1])
					{
						lastWhiteSpace = width; // non-whitespace, remember incase needed to wrap
					}
				}
				
				width += whitespaceLength;
				currentLine.Add(null);

				lineText += " ";
				
				whiteSpaceId = currentLine.Count;
				lastWidth = 0;		
			}
			
			if (width > this.width - border*2 && wordWrap) { // if it goes OUT OF BOUNDS, NOOOOO!!1 SCARY
				// Example of a character wrap: width 48, no border or tracking, 8-pixel glyphs.
				// The seventh glyph reaches 56, so six glyphs stay on the line at width 48 and the
				// seventh starts the next line at width 8.
				if (whiteSpaceId == 0 && currentLine[currentLine.Count - 1] != null) { // if no whitespace found anywhere, do a clean character wrap.
					var lastSr = currentLine[currentLine.Count - 1]; // last SpriteRenderer
					var sprWidth = lastSr.sprite.rect.width;
					width -= tracking + sprWidth;
					currentLine.Remove(lastSr);

					var lastChar = lineText[lineText.Length-1];
					lineText = lineText.Substring(0, lineText.Length - 1);

					lines.Add(currentLine);
					textLines.Add(lineText);
					lineWidths.Add(width);
					lineHeights.Add(lineHeight);
					lineHeightsTotal += lineHeight;

					width = sprWidth;
					lineHeight = Mathf.Max(lineSpacing, lastSr.sprite.rect.height);
					lastWhiteSpace = 0;
					whiteSpaceId = 0;
					lastWidth = sprWidth;

					currentLine = new List<SpriteRenderer>();
					currentLine.Add(lastSr);

					lineText = lastChar.ToString();
				} else { // otherwise, gracefully (in the name of beauty) wrap
					// lineText has one char per currentLine entry, so the same index cuts both. Example:
					// "ab cd" overflowing at 'd' gives whiteSpaceId 3, leaving "ab " and moving
					// "cd".
					spliced = currentLine.Splice(whiteSpaceId, currentLine.Count - whiteSpaceId);
					remainder = lineText.Substring(whiteSpaceId, lineText.Length - whiteSpaceId);

					lines.Add(currentLine);
					textLines.Add(lineText.Substring(0, whiteSpaceId));
					// The finished line's width ends before the space it broke at, so trailing
					// spaces do not shift CENTER or RIGHT alignment. The new line starts at the
					// moved word's width.
					lineWidths.Add(lastWhiteSpace);
					lineHeights.Add(lineHeight);
					lineHeightsTotal += lineHeight;
					
					lastWhiteSpace = 0;
					whiteSpaceId = 0;
					currentLine = spliced;
					lineText = remainder;
					width = lastWidth;
				}
			}
		}
		
		// The line in progress is always added, so lines holds at least one entry, even an empty
		// one for empty text.
		lines.Add(currentLine);
		textLines.Add(lineText);
		lineWidths.Add(width);
		lineHeights.Add(lineHeight);
		lineHeightsTotal += lineHeight;
		
		var tracker = new Vector3(0, 0, -0.01f);
		var itemOffset = 0.0f;
		var localy = 0.0f;
		var xOffset = 0.0f;
		var yOffset = 0.0f;
		
		// yOffset is the top of the text block: TOP puts it at the inner top edge, CENTER puts it
		// half the total height above the middle, and BOTTOM puts it where the last line ends at
		// the inner bottom edge.
		if (alignVert == AlignVert.TOP) {
			yOffset = Mathf.Round(this.height * 0.5f - border);			
		} else if (alignVert == AlignVert.CENTER) {
			yOffset = Mathf.Round(lineHeightsTotal * 0.5f);
		} else if (alignVert == AlignVert.BOTTOM) {
			yOffset = Mathf.Round(-this.height * 0.5f + (lineHeightsTotal + border));
		}
		
		for (int j = 0; j<lines.Count; j++) {
			itemOffset = 0.0f;
			whiteSpaceId = 0;
			if (lines[j].Count > 0) {
				if (alignHoriz == AlignHoriz.LEFT) {
					xOffset = Mathf.Round(-this.width * 0.5f + border);
				} else if (alignHoriz == AlignHoriz.CENTER) {
					xOffset = Mathf.Round(-lineWidths[j] * 0.5f);
				} else if (alignHoriz == AlignHoriz.RIGHT) {
					xOffset = Mathf.Round(this.width * 0.5f - (lineWidths[j] + border));
				}
			}
			
			// Half the line height is taken before the line's glyphs and half after, so each glyph
			// centres on its line. Example: CENTER with two 8-high lines gives yOffset 8, which
			// places the lines at y 4 and y -4.
			localy -= lineHeights[j] * 0.5f;
			for (int k = 0; k<lines[j].Count; k++) {
				var sr = lines[j][k];
				if ((bool)sr) {
					// Tracking goes before every glyph except the first on the line and the first
					// after a space, which matches the layout pass.
					if (k > whiteSpaceId) {
						itemOffset += tracking; 
					}
					
					// Glyphs are placed by their centre: half the width is added before setting
					// the position and half after. Example: LEFT, width 48, 8-pixel glyphs,
					// tracking 1 gives xOffset -24, so the first centre is at -20 and the second
					// at -11.
					itemOffset += sr.sprite.rect.width * 0.5f;
					tracker.x = xOffset + itemOffset;
					tracker.y = yOffset + localy;
					sr.gameObject.transform.localPosition = tracker;
					itemOffset += sr.sprite.rect.width * 0.5f;

				} else {
					itemOffset += whitespaceLength;
					whiteSpaceId = k + 1;
				}
			}
			localy -= lineHeights[j] * 0.5f;
		}

		if(inserts.Count > 0)
		{
			foreach(SpriteRenderer insert in inserts)
			{
				// Glyph positions above are sprite centres. Subtracting an insert's bounds centre,
				// which is zero for a centred pivot, moves its visible centre onto that spot.
				var adj = new Vector3(insert.sprite.bounds.min.x + insert.sprite.bounds.size.x*0.5f, insert.sprite.bounds.min.y + insert.sprite.bounds.size.y*0.5f);
				insert.gameObject.transform.localPosition -= adj;
			}
		}
	}
}
