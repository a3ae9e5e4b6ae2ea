// Token: 0x020007DE RID: 2014
public enum WeatherType
{
	// Token: 0x040051A4 RID: 20900
	None,
	// Token: 0x040051A5 RID: 20901
	SunnyBecomesRainLeft,
	// Token: 0x040051A6 RID: 20902
	SunnyBecomesRainRight,
	// Token: 0x040051A7 RID: 20903
	WindstormRainLeft,
	// Token: 0x040051A8 RID: 20904
	WindstormRainRight,
	// Token: 0x040051A9 RID: 20905
	LightRainBecomesRainLeft,
	// Token: 0x040051AA RID: 20906
	LightRainBecomesRainRight,
	// Token: 0x040051AB RID: 20907
	WindstormSandstormLeft,
	// Token: 0x040051AC RID: 20908
	WindstormSandstormRight,
	// Token: 0x040051AD RID: 20909
	BlowingSandBecomesSandstormLeft,
	// Token: 0x040051AE RID: 20910
	BlowingSandBecomesSandstormRight,
	// Token: 0x040051AF RID: 20911
	SunnyBecomesSandstormLeft,
	// Token: 0x040051B0 RID: 20912
	SunnyBecomesSandstormRight,
	// Token: 0x040051B1 RID: 20913
	WindstormSnowstormLeft,
	// Token: 0x040051B2 RID: 20914
	WindstormSnowstormRight,
	// Token: 0x040051B3 RID: 20915
	SunnyBecomesSnowstormLeft,
	// Token: 0x040051B4 RID: 20916
	SunnyBecomesSnowstormRight,
	// Token: 0x040051B5 RID: 20917
	LightSnowBecomesSnowstormLeft,
	// Token: 0x040051B6 RID: 20918
	LightSnowBecomesSnowstormRight,
	// Token: 0x040051B7 RID: 20919
	SunnyBecomesFirestormLeft,
	// Token: 0x040051B8 RID: 20920
	SunnyBecomesFirestormRight,
	// Token: 0x040051B9 RID: 20921
	WindstormFirestormLeft,
	// Token: 0x040051BA RID: 20922
	WindstormFirestormRight,
	// Token: 0x040051BB RID: 20923
	LightBlackRainBecomesBlackRainLeft,
	// Token: 0x040051BC RID: 20924
	LightBlackRainBecomesBlackRainRight,
	// Token: 0x040051BD RID: 20925
	WindstormBlackRainLeft,
	// Token: 0x040051BE RID: 20926
	WindstormBlackRainRight,
	// Token: 0x040051BF RID: 20927
	Length
}
