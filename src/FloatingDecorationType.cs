/// <summary>
/// Decoration kinds are numbered 0 to 5 with None at 0; Length is 6.
/// </summary>
public enum FloatingDecorationType
{
	None,
	Unused,
	Unused2,
	CloudsLava,
	CloudsLavaGroundLevel,
	CloudsVortex,
	Length
}
