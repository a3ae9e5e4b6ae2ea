/// <summary>
/// Three fall-avoidance levels for AI: none, falls beyond jumpable tiles, or all falls.
/// </summary>
public enum AIAvoidsFallingType
{
  NoAvoidance,
  AvoidsGreaterThanTilesCanJump,
  AvoidsAllFalls,
}
