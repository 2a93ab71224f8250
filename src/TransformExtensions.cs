/*
 * FindChildEx returns the first direct child whose name matches exactly, or null when none does;
 * grandchildren are not searched.
 */
using UnityEngine;

public static class transformExtensions
{
  public static Transform FindChildEx(this Transform parent, string findName)
  {
      Transform child = null;

      foreach (Transform tf in parent)
      {
          if (tf.name == findName)
          {
              child = tf;
              break;
          }
      }
      return child;
  }
}
