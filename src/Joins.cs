/// <summary>
/// None is last, so default(Joins) is Fill rather than None.
/// </summary>
public enum Joins {
  /// <summary> a shape whose vertices have all vertices welded together, and possibly some segments also joined to remove dividing lines </summary>
  Fill,
  /// <summary> a shape whose only vertices are welded together, and the dividing lines remain </summary>
  Weld,
  /// <summary> a shape where there are no joinings, just the raw triangles. </summary>
  None
}
