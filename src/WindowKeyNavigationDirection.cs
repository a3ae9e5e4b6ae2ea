// Token: 0x0200080A RID: 2058
public enum WindowKeyNavigationDirection
{
	// Token: 0x040052BD RID: 21181
	None,
	// Token: 0x040052BE RID: 21182
	Up,
	// Token: 0x040052BF RID: 21183
	Left,
	// Token: 0x040052C0 RID: 21184
	Down,
	// Token: 0x040052C1 RID: 21185
	Right
}
