/// <summary>
/// Two location modes: NonBossORNPC is 0 and the default value, and ForBossORNPC is 1.
/// </summary>
public enum FindLocationType
{
	NonBossORNPC,
	ForBossORNPC
}
