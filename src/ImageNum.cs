/*
 * Draws an integer as a row of digit Images, also in the editor. The digit sprites are loaded once
 * into a static array that every instance shares. Awake rebuilds the child digits and then shows
 * value. SetValue zero-pads the text to digits characters and gives each child its sprite and
 * position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ImageNum : MonoBehaviour {
	/// <summary>
	/// Horizontal step between one digit's position and the next.
	/// </summary>
	public const float CHAR_WIDTH = 18;
	public int value = 0;
	public int digits = 2;
	public int tracking;
	public bool editorRefresh;
	
	[HideInInspector]public Image[] numbers;
	public static bool initialised = false;
	public static Sprite[] numberSprites;
	
	// Loads the 0-9 sprites
	static void Init() {
		initialised = true;
		
		// SetValue indexes this array by digit value, so sprite i must show digit i.
		numberSprites = Resources.LoadAll<Sprite>("Textures/numbers");
	} 
	
	// Use this for initialization
	void Awake () {
		InitDigits();
		SetValue(value);
	}
	
	/// <summary>
	/// Counts the characters of the unpadded value, so 7 gives 1 even when digits is 2.
	/// </summary>
	public int CurrentDigits() {
		return value.ToString().Length;
	}
	
	// Adds individual number images to the holder
	public void InitDigits() {
		List<GameObject> goodbyeChildren = new List<GameObject>();
		foreach (Transform tNum in transform) {
			goodbyeChildren.Add(tNum.gameObject);
		}
		
		// Children are collected first and destroyed afterwards, so the transform is not changed
		// while it is being enumerated. DestroyImmediate also works in edit mode.
		goodbyeChildren.ForEach(child => { DestroyImmediate(child); });
		
		numbers = new Image[digits];
		GameObject numGo;
		for (int i=0; i<digits; i++) {
			numGo = new GameObject("digit");
			numGo.transform.parent = transform;
			numbers[i] = numGo.AddComponent<Image>();
		}			
	}
	
	// Updates the number's visible value
	public void SetValue(int value) {
		if (digits == 0) {
			return;
		}
		
		if (!initialised) {
			Init();		
		}
		
		this.value = value;
		string num = value.ToString();
		// Left-pads with zeros, so value 7 with digits 2 becomes "07".
		while (num.Length < digits) {
			num = "0" + num;
		}
		
		// Start x = -digits * 18 * 0.25. With 2 digits, the first digit sits at -9 and the second
		// at 9.
		Vector3 pen = new Vector3(-digits * CHAR_WIDTH * 0.25f, 0);
		Image img;
		RectTransform rect;
		
		for (int i=0; i<num.Length; i++) {
			int val = (int)Char.GetNumericValue(num[i]);
			img = numbers[i];
			img.sprite = numberSprites[val];
			rect = img.rectTransform;
			rect.sizeDelta = new Vector2(img.sprite.bounds.size.x, img.sprite.bounds.size.y);
			img.gameObject.transform.localPosition = pen;
			pen.x += CHAR_WIDTH;
		}
	}
	
	public void SetVisible(bool value) {
		for (int i=0; i<numbers.Length; i++) {
			numbers[i].enabled = value;
		}
	}
}
