using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the scene and prefab files were made of: a main camera, canvases, images, buttons wired to
/// the method they stand for, texts, blank placeholder sprites and prefab templates. Each object
/// is placed under its parent before its components are added.
/// </summary>
public static class Build {

	public const int TILE = 24;
	public const int BUTTON = 32;

	/// <summary>
	/// A blank sprite of that pixel size, pivot at the centre, one pixel a unit.
	/// </summary>
	public static Sprite Spr(int w = TILE, int h = TILE) {
		return Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f), 1);
	}

	public static List<Sprite> Sprs(int count, int w = TILE, int h = TILE) {
		List<Sprite> list = new List<Sprite>();
		for (int i = 0; i < count; i++) {
			list.Add(Spr(w, h));
		}
		return list;
	}

	/// <summary>
	/// Animation frames.
	/// </summary>
	public static Sprite[] Frames(int count = 3, int w = TILE, int h = TILE) {
		return Sprs(count, w, h).ToArray();
	}

	public static GameObject Obj(string name, Transform parent) {
		GameObject go = new GameObject(name);
		if (parent != null) {
			go.transform.SetParent(parent, false);
		}
		return go;
	}

	public static Camera MainCamera() {
		GameObject go = Obj("Main Camera", null);
		go.transform.localPosition = new Vector3(0, 0, -10);
		Camera cam = go.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = CameraControl.HEIGHT * 0.5f;
		return cam;
	}

	/// <summary>
	/// A root canvas holding the screen's UI class T.
	/// </summary>
	public static T Canvas<T>(string name) where T : MonoBehaviour {
		GameObject go = Obj(name, null);
		go.AddComponent<Canvas>();
		go.AddComponent<GraphicRaycaster>();
		return go.AddComponent<T>();
	}

	public static Image Img(string name, Transform parent, int w, int h) {
		return ImgOn(Obj(name, parent), w, h);
	}

	/// <summary>
	/// An image of that size on the object.
	/// </summary>
	public static Image ImgOn(GameObject go, int w, int h) {
		Image img = go.AddComponent<Image>();
		img.sprite = Spr(w, h);
		img.rectTransform.sizeDelta = new Vector2(w, h);
		return img;
	}

	/// <summary>
	/// An image with a button whose click calls target's method of that name (no call if null).
	/// </summary>
	public static Button Btn(string name, Transform parent, Object target = null, string method = null, int w = BUTTON, int h = BUTTON) {
		return BtnOn(Obj(name, parent), target, method, w, h);
	}

	public static Button BtnOn(GameObject go, Object target = null, string method = null, int w = BUTTON, int h = BUTTON) {
		Image img = ImgOn(go, w, h);
		Button button = go.AddComponent<Button>();
		button.image = img;
		if (method != null) {
			button.onClick.AddPersistentListener(target, method);
		}
		return button;
	}

	public static Text Txt(string name, Transform parent, int w, int h) {
		Text text = Obj(name, parent).AddComponent<Text>();
		text.rectTransform.sizeDelta = new Vector2(w, h);
		return text;
	}

	public static GameObject Prefab(string name) {
		return EngineHost.NewPrefab(name);
	}

	/// <summary>
	/// A prefab drawn by an animated sprite, as every tile and effect prefab is.
	/// </summary>
	public static GameObject SpritePrefab(string name) {
		GameObject go = Prefab(name);
		go.AddComponent<SpriteRenderer>().sprite = Spr();
		go.AddComponent<Animator>();
		return go;
	}

	/// <summary>
	/// The sliding cover TransitionCanvas moves across the screen: back | blankFill | front, with
	/// a loading mark.
	/// </summary>
	public static GameObject TransitionPrefab() {
		GameObject go = Prefab("TransitionCanvas");
		go.AddComponent<Canvas>();
		TransitionCanvas tc = go.AddComponent<TransitionCanvas>();
		tc.blankFill = Img("blankFill", go.transform, CameraControl.WIDTH, CameraControl.HEIGHT);
		tc.front = Img("front", go.transform, 48, CameraControl.HEIGHT);
		tc.back = Img("back", go.transform, 48, CameraControl.HEIGHT);
		tc.loading = Img("loading", go.transform, BUTTON, BUTTON);
		return go;
	}
}
