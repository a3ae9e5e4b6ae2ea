/// <summary>
/// Five follow modes numbered 0 to 4; None, at 0, is the default value.
/// </summary>
public enum FollowStance
{
	None,
	FollowsCreator,
	FollowsMonsters,
	FollowsIAmOnThePlayerTeam,
	FollowsAnyone
}
