/// <summary>
/// Ten depth layers numbered 0 to 9, from Unknown at 0 to Foreground at 9.
/// </summary>
public enum GameEntityDepth
{
	Unknown,
	DeepBackground1,
	DeepBackground2,
	NearBackground1,
	NearBackground2,
	NearBackground3,
	RearCentral,
	Central,
	NearCentral,
	Foreground
}
