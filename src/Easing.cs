/// <summary>
/// Curves for EaseGfx.Ease: t time, b begin, c change, d duration.
/// </summary>
public static class Easing {
	
	public static float Linear(float t, float b, float c, float d) {
		return c * t / d + b;
	}
}
