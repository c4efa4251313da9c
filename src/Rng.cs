/// <summary>
/// The game's seeded random numbers. Init must run before the first call (InitGame.Go does it).
/// </summary>
public static class Rng {

  private static System.Random random;

  public static void Init(int seed) {
    random = new System.Random(seed);
  }

  /// <summary>
  /// 0 to n - 1.
  /// </summary>
  public static int GetInt(int n) {
    return random.Next(n);
  }

  /// <summary>
  /// 1 to n.
  /// </summary>
  public static int GetInt1(int n) {
    return random.Next(n) + 1;
  }

  /// <summary>
  /// Between 0 and n; a negative n gives a value between n and 0.
  /// </summary>
  public static float GetFloat(float n) {
    return (float)random.NextDouble() * n;
  }
}
