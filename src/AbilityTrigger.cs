/// <summary>
/// Names what triggers an ability: a normal activation or a double jump.
/// </summary>
public enum AbilityTrigger
{
  Normal,
  DoubleJump,
}
