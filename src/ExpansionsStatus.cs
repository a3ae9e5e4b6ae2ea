/// <summary>
/// Five expansion states numbered 0 to 4; Missing, at 0, is the default value.
/// </summary>
public enum ExpansionsStatus
{
	Missing,
	TrialOnly,
	DisabledTrial,
	DisabledFull,
	Available
}
