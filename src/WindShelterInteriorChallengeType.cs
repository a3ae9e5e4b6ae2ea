// Token: 0x020007E2 RID: 2018
public enum WindShelterInteriorChallengeType
{
	// Token: 0x040051CE RID: 20942
	None,
	// Token: 0x040051CF RID: 20943
	Normal,
	// Token: 0x040051D0 RID: 20944
	Length
}
