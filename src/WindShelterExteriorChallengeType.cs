// Token: 0x020007E1 RID: 2017
public enum WindShelterExteriorChallengeType
{
	// Token: 0x040051CA RID: 20938
	None,
	// Token: 0x040051CB RID: 20939
	Normal,
	// Token: 0x040051CC RID: 20940
	Length
}
