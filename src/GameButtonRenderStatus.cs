/// <summary>
/// Ten button looks numbered 0 to 9; Normal, at 0, is the default value.
/// </summary>
public enum GameButtonRenderStatus
{
	Normal,
	Light,
	Red,
	Maroon,
	DisabledFull,
	DisabledLight,
	LightHardpointBuy,
	AdvancedLightHardpointBuy,
	MediumHardpointBuy,
	HeavyHardpointBuy
}
