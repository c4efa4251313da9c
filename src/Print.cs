/*
 * Joins the values, separated by a comma and a space, into one Debug.Log line.
 */
using UnityEngine;

public static class Print {

  public static void Out(params object[] values) {
    string str = string.Empty;
    for (int i = 0; i < values.Length; i++) {
      if (i > 0) {
        str += ", ";
      }
      str += values[i];
    }
    Debug.Log(str);
  }



}
