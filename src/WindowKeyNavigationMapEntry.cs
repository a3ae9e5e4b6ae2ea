// Token: 0x0200080B RID: 2059
public struct WindowKeyNavigationMapEntry
{
	// Token: 0x040052C4 RID: 21188
	public static WindowKeyNavigationMapEntry EmptyInstance;

	// Token: 0x040052C5 RID: 21189
	public AbstractZenmevelControl Control;

	// Token: 0x040052C6 RID: 21190
	public WindowKeyNavigationDirection ShuntingDirection;
}
