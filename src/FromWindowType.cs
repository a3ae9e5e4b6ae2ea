/// <summary>
/// Three window origins numbered 0 to 2; Normal, at 0, is the default value.
/// </summary>
public enum FromWindowType
{
	Normal,
	ReferenceInfo,
	DeveloperHijinx
}
