/// <summary>
/// Frames counted in the last whole second; FrameSkip updates it.
/// </summary>
public static class FPS {

  public static int value;
}
