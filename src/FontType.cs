/// <summary>
/// Eight font choices numbered 0 to 7; BlackSemiSmall, at 0, is the default value.
/// </summary>
public enum FontType
{
	BlackSemiSmall,
	ChatText,
	LightNormal,
	LightSmall,
	BlackSmall,
	BlackTiny,
	LightNormalNowrap,
	BlackSemiTiny
}
