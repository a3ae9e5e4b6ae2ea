/*
 * Holds one row of a region detail window as a mutable struct of public fields, with a factory
 * that fills in neutral defaults.
 */
using System;
using System.Collections.Generic;

public struct RegionDetailWindowEntry
{
	/// <summary>
	/// Prefer this to default(RegionDetailWindowEntry), which would leave ScaleToApplyToIcon at 0
	/// and MissionRescuableNPCID at 0 instead of 1 and -1.
	/// </summary>
	public static RegionDetailWindowEntry Create()
	{
		return new RegionDetailWindowEntry
		{
			Type = RegionDetailWindowEntryType.Normal,
			Icon = null,
			Name = null,
			Description = null,
			UseSpecialRenderingForTacticalUnit = false,
			FlipX = false,
			ScaleToApplyToIcon = 1f,
			MissionRewardEntries = null,
			MissionRescuableNPCID = -1L,
			MissionCommodityType = MaterialType.None,
			MissionType = MissionType.None
		};
	}

	public RegionDetailWindowEntryType Type;

	public IGameImage Icon;

	public string Name;

	public string Description;

	public bool UseSpecialRenderingForTacticalUnit;

	public bool FlipX;

	public float ScaleToApplyToIcon;

	public List<MissionRewardEntry> MissionRewardEntries;

	/// <summary>
	/// Create sets this to -1.
	/// </summary>
	public long MissionRescuableNPCID;

	public MaterialType MissionCommodityType;

	public MissionType MissionType;
}
