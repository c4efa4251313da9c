using UnityEngine;

/// <summary>
/// Moves a GameObject from where it is at construction to a destination over a number of frames,
/// one frame per Main call, along an Ease curve. active turns false on the last frame.
/// </summary>
public class EaseGfx {
	
	/// <summary>
	/// Value at time t of a curve starting at b and changing by c over duration d.
	/// </summary>
	public delegate float Ease(float t, float b, float c, float d);
	
	public enum Transit { POSITION }
	
	public bool active;
	
	private Transform transform;
	private Vector3 start;
	private Vector3 change;
	private Ease ease;
	private int frames;
	private int count;
	private Transit transit;
	
	public EaseGfx(GameObject target, Vector3 destination, Ease ease, int frames, Transit transit) {
		transform = target.transform;
		this.ease = ease;
		this.frames = frames;
		this.transit = transit;
		start = transform.localPosition;
		change = destination - start;
		count = 0;
		active = true;
	}
	
	public void Main() {
		count++;
		switch (transit) {
			case Transit.POSITION:
				transform.localPosition = new Vector3(
					ease(count, start.x, change.x, frames),
					ease(count, start.y, change.y, frames),
					ease(count, start.z, change.z, frames));
				break;
		}
		if (count >= frames) {
			active = false;
		}
	}
}
