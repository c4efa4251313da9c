/// <summary>
/// Holds a score value.
/// </summary>
public class HideInt {

  private int value;

  public HideInt(int value) {
    this.value = value;
  }
}
