using System;

public static class ZenmevelArrayMethods
{
  public const int SORT_PREFER_LEFT = -1; //prefer the left item
  public const int SORT_PREFER_NEITHER = 0; //prefer neither item
  public const int SORT_PREFER_RIGHT = 1; //prefer the right item

  /// <summary>
  /// Resets each slot to default(T), meaning null for references and zero for numbers; the length
  /// stays the same.
  /// </summary>
  public static void Clear<T>(T[] Array)
  {
    for (int i = 0; i < Array.Length; i++)
      Array[i] = default(T);
  }
  /// <summary>
  /// Calls Equals on each element; a null element is compared without throwing and matches only a
  /// null item.
  /// </summary>
  public static bool Contains<T>(T[] Array, T Item)
  {
    for (int i = 0; i < Array.Length; i++)
      if (object.Equals(Array[i], Item))
        return true;
    return false;
  }
}
