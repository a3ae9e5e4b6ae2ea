/// <summary>
/// Lists an AI's choices: pursue, flee, or stand, optionally while firing ranged.
/// </summary>
public enum AIAction
{
  Pursue,
  FireRangedAndPursue,
  FireRangedAndStand,
  FireRangedAndFlee,
  Flee,
}
