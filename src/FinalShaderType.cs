/// <summary>
/// Eleven draw modes numbered 0 to 10; DontDrawAtAll, at 0, is the default value.
/// </summary>
public enum FinalShaderType
{
	DontDrawAtAll,
	Normal,
	Additive,
	Experimental,
	InverseAdditive,
	InverseAdditiveWithAlpha,
	Multiplicative,
	HSV,
	HSVAdditive,
	PartialBlend,
	InverseSubtractive
}
