/*
 * Builds one Achievement per achievement type and unlocks them by comparing thresholds with the
 * player's all-time statistics. Each achievement takes its name, description, images and tier from
 * localization, image loading and the shape of its enum name. Initialize must run before any
 * check, because the static Check methods walk the Achievements dictionary it fills. Each game
 * event calls one static check, which asks every achievement to test itself; only achievements in
 * that event's category compare anything, and the rest return false. An unlock goes through
 * MarkComplete, which records it, plays a sound, reports it to Steamworks once and shows a
 * message, and the static check then saves all statistic sets in a single write.
 */
using System;
using System.Collections.Generic;

public class Achievement
{
	/// <summary>
	/// Maps each type to its single Achievement. Initialize fills it with one entry per type except
	/// None, and every static check iterates its values.
	/// </summary>
	public static Dictionary<AchievementType, Achievement> Achievements = new Dictionary<AchievementType, Achievement>();

	/// <summary>
	/// Holds the same instances as Achievements, in enum order. Initialize clears and refills this
	/// list together with the dictionary, so both hold identical objects.
	/// </summary>
	public static List<Achievement> AllAchievements = new List<Achievement>();

	/// <summary>
	/// Order in which types are shown. It holds only the types that Initialize appends by hand, so
	/// a new enum value gets no place here until it is added to that list.
	/// </summary>
	public static List<AchievementType> AchievementTypesInDisplayOrder = new List<AchievementType>();

	/// <summary>
	/// Gains an entry each time MarkComplete unlocks an achievement that all-time statistics had
	/// not yet recorded. Nothing in this class removes entries, so the code that reads the list is
	/// responsible for clearing it.
	/// </summary>
	public static readonly List<Achievement> RecentlyUnlockedAchievements = new List<Achievement>();

	/// <summary>
	/// Key used against StatisticSet.Achievements, the Steamworks completion record, localization
	/// keys and image paths. The constructor sets it once.
	/// </summary>
	public AchievementType Type = AchievementType.None;

	public string Name = "";

	public string Description = "";

	public GameImage OnImage = null;

	public GameImage OffImage = null;

	/// <summary>
	/// Stays Bronze when the enum name carries no _Bronze, _Silver or _Gold suffix, because the
	/// constructor assigns it only on a match.
	/// </summary>
	public AchievementLevel Level = AchievementLevel.Bronze;

	public bool IsToBeDisplayed = true;

	/// <summary>
	/// Stays 0 when the type name has no EXP prefix; otherwise it holds the number parsed from that
	/// prefix.
	/// </summary>
	public int AssociatedExpansion = 0;

	public Achievement(AchievementType Type)
	{
		this.Type = Type;
		// Everything below derives from the enum's text name. Renaming an enum value changes its
		// expansion number, tier, localization keys, image paths and the ID that MarkComplete
		// sends to Steamworks.
		string typeName = Type.ToString();
		if (typeName.StartsWith("EXP"))
		{
			// Takes the text before the first underscore and strips EXP to leave the number. A
			// name starting EXP3_ gives "EXP3", then "3", then 3. If what remains is empty or not
			// numeric, Convert.ToInt32 throws a FormatException and construction fails.
			AssociatedExpansion = Convert.ToInt32(typeName.Split('_')[0].Replace("EXP", ""));
		}
		// Set to true when no tier suffix matches. In that case the lit image uses an _On suffix
		// instead of a tier name.
		bool hasNoLevelSuffix = false;
		// Looks for a name ending in an underscore followed by a single digit, such as _2; the
		// length test keeps both index lookups in range. A count like _100 fails this test because
		// its second-last character is a digit, so it falls through to the plain suffix checks
		// below.
		if (typeName.Length > 2 && char.IsDigit(typeName[typeName.Length - 1]) && typeName[typeName.Length - 2] == '_')
		{
			// Cutting the last two characters lets a name like X_Gold_2 be tested as X_Gold.
			// KillMonster_1 becomes KillMonster, which matches no tier and lands in the else
			// branch.
			string nameWithoutVariant = typeName.Substring(0, typeName.Length - 2);
			if (nameWithoutVariant.EndsWith("_Bronze"))
			{
				Level = AchievementLevel.Bronze;
			}
			else if (nameWithoutVariant.EndsWith("_Silver"))
			{
				Level = AchievementLevel.Silver;
			}
			else if (nameWithoutVariant.EndsWith("_Gold"))
			{
				Level = AchievementLevel.Gold;
			}
			else
			{
				hasNoLevelSuffix = true;
			}
		}
		else if (typeName.EndsWith("_Bronze"))
		{
			Level = AchievementLevel.Bronze;
		}
		else if (typeName.EndsWith("_Silver"))
		{
			Level = AchievementLevel.Silver;
		}
		else if (typeName.EndsWith("_Gold"))
		{
			Level = AchievementLevel.Gold;
		}
		else
		{
			hasNoLevelSuffix = true;
		}
		ExpansionsStatus expansionStatus = ExpansionsStatus.Available;
		if (AssociatedExpansion != 0)
		{
			expansionStatus = ExpansionsStatus.Available;
		}
		if (expansionStatus == ExpansionsStatus.Available || expansionStatus == ExpansionsStatus.TrialOnly)
		{
			// The name key is AchievementType_ plus the type name, and the description key adds
			// _Desc to that. Each enum value is therefore looked up under both keys in the current
			// language.
			string languageKey = "AchievementType_" + typeName;
			Name = Language.Current.GetValue(languageKey);
			Description = Language.Current.GetValue(languageKey + "_Desc");
			// Both images load from Achievements/ plus the type name. The lit image adds _On when
			// no tier was found; otherwise the tier's enum name is appended directly, with no
			// separator. The unlit image adds _Off.
			OnImage = Game.Instance.LoadImage(("Achievements/" + Type + (hasNoLevelSuffix ? "_On" : Level.ToString())), 64, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Clamp);
			OffImage = Game.Instance.LoadImage(("Achievements/" + Type + "_Off"), 64, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Clamp);
			// An image that comes back without a texture is queued so its texture can load later.
			// Both images are dereferenced here, so LoadImage has to return an object rather than
			// null.
			if (OnImage.Texture == null)
			{
				OnImage.QueueForLoading();
			}
			if (OffImage.Texture == null)
			{
				OffImage.QueueForLoading();
			}
		}
		else
		{
			Name = typeName + "*";
			IsToBeDisplayed = false;
		}
	}

	public static void Initialize()
	{
		// Clearing both collections first lets a rebuild start from empty, so the dictionary and
		// the list keep the same contents.
		Achievements.Clear();
		AllAchievements.Clear();
		// Steps through each underlying value from None up to, but not including, Length, and
		// skips None. Every value in that range gets one Achievement, and constructing each one
		// also starts its image loads and localization reads.
		for (AchievementType achievementType = AchievementType.None; achievementType < AchievementType.Length; achievementType++)
		{
			if (achievementType != AchievementType.None)
			{
				Achievement achievement = new Achievement(achievementType);
				// The indexer assigns rather than adds, so the dictionary holds exactly one
				// instance per type, and it is the same instance stored in AllAchievements.
				Achievements[achievementType] = achievement;
				AllAchievements.Add(achievement);
			}
		}
		// Only the types listed below enter the display order, grouped by kind. Any type missing
		// from this list still exists in Achievements and AllAchievements and can still unlock.
		AchievementTypesInDisplayOrder.Add(AchievementType.KillMonster_1);
		AchievementTypesInDisplayOrder.Add(AchievementType.KillMonster_100);
		AchievementTypesInDisplayOrder.Add(AchievementType.KillMonster_1000);
		AchievementTypesInDisplayOrder.Add(AchievementType.KillMonster_10000);
		AchievementTypesInDisplayOrder.Add(AchievementType.KillMiniboss_1);
		AchievementTypesInDisplayOrder.Add(AchievementType.KillMiniboss_10);
		AchievementTypesInDisplayOrder.Add(AchievementType.KillMiniboss_100);
		AchievementTypesInDisplayOrder.Add(AchievementType.KillLieutenant_1);
		AchievementTypesInDisplayOrder.Add(AchievementType.KillLieutenant_3);
		AchievementTypesInDisplayOrder.Add(AchievementType.KillLieutenant_5);
		AchievementTypesInDisplayOrder.Add(AchievementType.KillOverlord_1);
		AchievementTypesInDisplayOrder.Add(AchievementType.KillOverlord_2);
		AchievementTypesInDisplayOrder.Add(AchievementType.KillOverlord_3);
		AchievementTypesInDisplayOrder.Add(AchievementType.Die_1);
		AchievementTypesInDisplayOrder.Add(AchievementType.Die_5);
		AchievementTypesInDisplayOrder.Add(AchievementType.Die_25);
		AchievementTypesInDisplayOrder.Add(AchievementType.Die_50);
		AchievementTypesInDisplayOrder.Add(AchievementType.Die_100);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_1);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_10);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_30);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_50);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_100);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_300);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_500);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteSecretMission);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompletePowerMission);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_StealthAssassinationInterior);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_StealthAssassinationUnderground);
		AchievementTypesInDisplayOrder.Add(AchievementType.MasterMission_StealthAssassination);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_BuildWindShelter);
		AchievementTypesInDisplayOrder.Add(AchievementType.MasterMission_BuildWindShelter);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_RescueNPCInterior);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_RescueNPCUnderground);
		AchievementTypesInDisplayOrder.Add(AchievementType.MasterMission_RescueNPC);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_BossTower);
		AchievementTypesInDisplayOrder.Add(AchievementType.MasterMission_BossTower);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_Battleground);
		AchievementTypesInDisplayOrder.Add(AchievementType.MasterMission_Battleground);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_BossGangInterior);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_BossGangUnderground);
		AchievementTypesInDisplayOrder.Add(AchievementType.MasterMission_BossGang);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_LavaEscapeInterior);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_LavaEscapeUnderground);
		AchievementTypesInDisplayOrder.Add(AchievementType.MasterMission_LavaEscape);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_UmbraVortexUnderground);
		AchievementTypesInDisplayOrder.Add(AchievementType.MasterMission_UmbraVortex);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_SurfaceSupplyDepotMeteorStormMission);
		AchievementTypesInDisplayOrder.Add(AchievementType.MasterMission_SurfaceSupplyDepotMeteorStorm);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_FixTheAnachronismsInterior);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_FixTheAnachronismsUnderground);
		AchievementTypesInDisplayOrder.Add(AchievementType.MasterMission_FixTheAnachronisms);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_JourneyToPerfectionSurface);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_JourneyToPerfectionInterior);
		AchievementTypesInDisplayOrder.Add(AchievementType.CompleteMission_JourneyToPerfectionUnderground);
		AchievementTypesInDisplayOrder.Add(AchievementType.MasterMission_JourneyToPerfection);
		AchievementTypesInDisplayOrder.Add(AchievementType.VisitASettlement);
		AchievementTypesInDisplayOrder.Add(AchievementType.CraftASpellOfTier_1);
		AchievementTypesInDisplayOrder.Add(AchievementType.CraftASpellOfTier_2);
		AchievementTypesInDisplayOrder.Add(AchievementType.CraftASpellOfTier_3);
		AchievementTypesInDisplayOrder.Add(AchievementType.CraftASpellOfTier_4);
		AchievementTypesInDisplayOrder.Add(AchievementType.CraftASpellOfTier_5);
		AchievementTypesInDisplayOrder.Add(AchievementType.UseGuardianStrategicPower);
		AchievementTypesInDisplayOrder.Add(AchievementType.UseGuardianBuffPowerOfTier_1);
		AchievementTypesInDisplayOrder.Add(AchievementType.UseGuardianBuffPowerOfTier_5);
		AchievementTypesInDisplayOrder.Add(AchievementType.UseGuardianBuildingPower);
		AchievementTypesInDisplayOrder.Add(AchievementType.BuildSettlementToStructureCount_10);
		AchievementTypesInDisplayOrder.Add(AchievementType.BuildSettlementToStructureCount_20);
		AchievementTypesInDisplayOrder.Add(AchievementType.BuildSettlementToStructureCount_30);
		AchievementTypesInDisplayOrder.Add(AchievementType.RaiseNPCToSkillLevel2);
		AchievementTypesInDisplayOrder.Add(AchievementType.RaiseNPCToSkillLevel3);
		AchievementTypesInDisplayOrder.Add(AchievementType.RaiseNPCToSkillLevel4);
		AchievementTypesInDisplayOrder.Add(AchievementType.RaiseNPCToSkillLevel5);
		AchievementTypesInDisplayOrder.Add(AchievementType.RaiseLumbermancerToSkillLevel5);
		AchievementTypesInDisplayOrder.Add(AchievementType.RaiseStonebinderToSkillLevel5);
		AchievementTypesInDisplayOrder.Add(AchievementType.RaiseAquaurgistToSkillLevel5);
		AchievementTypesInDisplayOrder.Add(AchievementType.RaiseApothekineticistToSkillLevel5);
		AchievementTypesInDisplayOrder.Add(AchievementType.RaiseForgicianToSkillLevel5);
		AchievementTypesInDisplayOrder.Add(AchievementType.RaiseTechnozoologistToSkillLevel5);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetEnchantOfRarity_Uncommon);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetEnchantOfRarity_Rare);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetEnchantOfRarity_Epic);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetEnchantOfRarity_Legendary);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetLegendaryEnchant_JumpIncreasingEnchant);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetLegendaryEnchant_MovementIncreasingEnchant);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetLegendaryEnchant_OutgoingDamageIncreasingEnchant);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetLegendaryEnchant_ManaCostReducingEnchant);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetLegendaryEnchant_ShotSpeedIncreasingEnchant);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetLegendaryEnchant_CooldownDecreasingEnchant);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetLegendaryEnchant_IncomingDamageDecreasingEnchant);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetLegendaryEnchant_OutgoingRedFireDamageIncreasingEnchant);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetLegendaryEnchant_OutgoingGreenEarthDamageIncreasingEnchant);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetLegendaryEnchant_OutgoingBlueWaterDamageIncreasingEnchant);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetLegendaryEnchant_OutgoingYellowAirDamageIncreasingEnchant);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetLegendaryEnchant_OutgoingWhiteLightDamageIncreasingEnchant);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetLegendaryEnchant_OutgoingPurpleEntropyDamageIncreasingEnchant);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetLegendaryEnchant_AcidGillsEnchant);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetLegendaryEnchant_FeatherweightEnchant);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetLegendaryEnchant_StoneLegsEnchant);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetLegendaryEnchant_MinorCloakOfShadowsEnchant);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetLegendaryEnchant_PowerslideEnchant);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetLegendaryEnchant_DoubleJumpEnchant);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetLegendaryEnchant_TripleJumpEnchant);
		AchievementTypesInDisplayOrder.Add(AchievementType.GetLegendaryEnchant_RisktakerEnchant);
	}

	/// <summary>
	/// Called after a kill. Every achievement is offered the all-time statistics, but only the kill
	/// group compares counts. Several can unlock in one pass: 100 monster kills with nothing
	/// recorded unlocks KillMonster_1 and KillMonster_100 together.
	/// </summary>
	public static void CheckOnKillCompletion()
	{
		bool anyUnlocked = false;
		foreach (Achievement value in Achievements.Values)
		{
			if (value.CheckOnKillCompletion(Game.Instance.GameSettings.AllTimeStatistics))
			{
				anyUnlocked = true;
			}
		}
		// The save runs once, after the loop, so any number of unlocks costs one disk write, and a
		// pass that unlocks nothing writes nothing.
		if (anyUnlocked)
		{
			StatisticSet.SaveAllSetsToDisk();
		}
	}

	/// <summary>
	/// Called after the player dies. The structure is the same as the kill check, but only the Die
	/// tiers respond.
	/// </summary>
	public static void CheckOnDieCompletion()
	{
		bool anyUnlocked = false;
		foreach (Achievement value in Achievements.Values)
		{
			if (value.CheckOnDieCompletion(Game.Instance.GameSettings.AllTimeStatistics))
			{
				anyUnlocked = true;
			}
		}
		if (anyUnlocked)
		{
			StatisticSet.SaveAllSetsToDisk();
		}
	}

	/// <summary>
	/// Called after a mission completes. Overall mission counts, secret and power missions, and
	/// per-mission-type tiers are all tested in this one pass.
	/// </summary>
	public static void CheckOnMissionCompleteCompletion()
	{
		bool anyUnlocked = false;
		foreach (Achievement value in Achievements.Values)
		{
			if (value.CheckOnMissionCompleteCompletion(Game.Instance.GameSettings.AllTimeStatistics))
			{
				anyUnlocked = true;
			}
		}
		if (anyUnlocked)
		{
			StatisticSet.SaveAllSetsToDisk();
		}
	}

	/// <summary>
	/// Called on entering a chunk. Only VisitASettlement responds, so at most one achievement can
	/// unlock per pass.
	/// </summary>
	public static void CheckOnChunkEntryCompletion()
	{
		bool anyUnlocked = false;
		foreach (Achievement value in Achievements.Values)
		{
			if (value.CheckOnChunkEntryCompletion(Game.Instance.GameSettings.AllTimeStatistics))
			{
				anyUnlocked = true;
			}
		}
		if (anyUnlocked)
		{
			StatisticSet.SaveAllSetsToDisk();
		}
	}

	/// <summary>
	/// Called after a spell is crafted. All five tier achievements are tested against the same
	/// highest-tier statistic.
	/// </summary>
	public static void CheckOnSpellCraftedCompletion()
	{
		bool anyUnlocked = false;
		foreach (Achievement value in Achievements.Values)
		{
			if (value.CheckOnSpellCraftedCompletion(Game.Instance.GameSettings.AllTimeStatistics))
			{
				anyUnlocked = true;
			}
		}
		if (anyUnlocked)
		{
			StatisticSet.SaveAllSetsToDisk();
		}
	}

	/// <summary>
	/// Called after a guardian power is used. This pass also re-tests settlement size and
	/// profession levels, which belong to the same category.
	/// </summary>
	public static void CheckOnGuardianPowerUsedCompletion()
	{
		bool anyUnlocked = false;
		foreach (Achievement value in Achievements.Values)
		{
			if (value.CheckOnGuardianPowerUsedCompletion(Game.Instance.GameSettings.AllTimeStatistics))
			{
				anyUnlocked = true;
			}
		}
		if (anyUnlocked)
		{
			StatisticSet.SaveAllSetsToDisk();
		}
	}

	/// <summary>
	/// Called after an enchant is generated. Both the overall rarity tiers and the per-enchant
	/// legendary achievements are tested.
	/// </summary>
	public static void CheckOnEnchantGenerationCompletion()
	{
		bool anyUnlocked = false;
		foreach (Achievement value in Achievements.Values)
		{
			if (value.CheckOnEnchantGenerationCompletion(Game.Instance.GameSettings.AllTimeStatistics))
			{
				anyUnlocked = true;
			}
		}
		if (anyUnlocked)
		{
			StatisticSet.SaveAllSetsToDisk();
		}
	}

	/// <summary>
	/// Returns true only when this call unlocked the achievement. A type already present in the
	/// given set's Achievements returns false at once, which keeps an unlocked achievement from
	/// firing again. Types outside the kill group fall through the switch and also return false.
	/// </summary>
	public bool CheckOnKillCompletion(StatisticSet StatisticsSet)
	{
		if (StatisticsSet.Achievements.ContainsKey(Type))
		{
			return false;
		}
		switch (Type)
		{
		case AchievementType.KillOverlord_1:
		case AchievementType.KillOverlord_2:
		case AchievementType.KillOverlord_3:
		case AchievementType.KillMiniboss_1:
		case AchievementType.KillMiniboss_10:
		case AchievementType.KillMiniboss_100:
		case AchievementType.KillMonster_1:
		case AchievementType.KillMonster_100:
		case AchievementType.KillMonster_1000:
		case AchievementType.KillMonster_10000:
		case AchievementType.KillLieutenant_1:
		case AchievementType.KillLieutenant_3:
		case AchievementType.KillLieutenant_5:
		{
			// The outer case list and this inner switch have to stay in step. Each kill type pairs
			// its required count with one counter: overlords, lieutenants, minibosses or monsters
			// killed.
			int requiredCount = 0;
			int reachedCount = 0;
			switch (Type)
			{
			case AchievementType.KillOverlord_1:
				requiredCount = 1;
				reachedCount = StatisticsSet.OverlordsKilled;
				break;
			case AchievementType.KillOverlord_2:
				requiredCount = 2;
				reachedCount = StatisticsSet.OverlordsKilled;
				break;
			case AchievementType.KillOverlord_3:
				requiredCount = 3;
				reachedCount = StatisticsSet.OverlordsKilled;
				break;
			case AchievementType.KillLieutenant_1:
				requiredCount = 1;
				reachedCount = StatisticsSet.LieutenantsKilled;
				break;
			case AchievementType.KillLieutenant_3:
				requiredCount = 3;
				reachedCount = StatisticsSet.LieutenantsKilled;
				break;
			case AchievementType.KillLieutenant_5:
				requiredCount = 5;
				reachedCount = StatisticsSet.LieutenantsKilled;
				break;
			case AchievementType.KillMiniboss_1:
				requiredCount = 1;
				reachedCount = StatisticsSet.MinibossesKilled;
				break;
			case AchievementType.KillMiniboss_10:
				requiredCount = 10;
				reachedCount = StatisticsSet.MinibossesKilled;
				break;
			case AchievementType.KillMiniboss_100:
				requiredCount = 100;
				reachedCount = StatisticsSet.MinibossesKilled;
				break;
			case AchievementType.KillMonster_1:
				requiredCount = 1;
				reachedCount = StatisticsSet.MonstersKilled;
				break;
			case AchievementType.KillMonster_100:
				requiredCount = 100;
				reachedCount = StatisticsSet.MonstersKilled;
				break;
			case AchievementType.KillMonster_1000:
				requiredCount = 1000;
				reachedCount = StatisticsSet.MonstersKilled;
				break;
			case AchievementType.KillMonster_10000:
				requiredCount = 10000;
				reachedCount = StatisticsSet.MonstersKilled;
				break;
			}
			// requiredCount stays 0 only if a type listed in the outer case has no inner case. The
			// requiredCount > 0 guard keeps such a type from unlocking on a count of zero. Thresholds
			// are inclusive: 100 monsters killed unlocks KillMonster_100 on that kill.
			if (requiredCount > 0 && reachedCount >= requiredCount)
			{
				MarkComplete();
				return true;
			}
			break;
		}
		}
		return false;
	}

	/// <summary>
	/// Returns true only when this call unlocked a Die tier. Already-recorded types and types
	/// outside the group return false.
	/// </summary>
	public bool CheckOnDieCompletion(StatisticSet StatisticsSet)
	{
		if (StatisticsSet.Achievements.ContainsKey(Type))
		{
			return false;
		}
		switch (Type)
		{
		case AchievementType.Die_1:
		case AchievementType.Die_5:
		case AchievementType.Die_25:
		case AchievementType.Die_50:
		case AchievementType.Die_100:
		{
			// All five tiers read TotalDeaths. With none recorded, 25 deaths unlock Die_1, Die_5
			// and Die_25 in one pass, while Die_50 and Die_100 stay locked.
			int requiredCount = 0;
			int reachedCount = 0;
			switch (Type)
			{
			case AchievementType.Die_1:
				requiredCount = 1;
				reachedCount = StatisticsSet.TotalDeaths;
				break;
			case AchievementType.Die_5:
				requiredCount = 5;
				reachedCount = StatisticsSet.TotalDeaths;
				break;
			case AchievementType.Die_25:
				requiredCount = 25;
				reachedCount = StatisticsSet.TotalDeaths;
				break;
			case AchievementType.Die_50:
				requiredCount = 50;
				reachedCount = StatisticsSet.TotalDeaths;
				break;
			case AchievementType.Die_100:
				requiredCount = 100;
				reachedCount = StatisticsSet.TotalDeaths;
				break;
			}
			// Same guard as the kill check. The count is inclusive, and a zero requirement can
			// never unlock.
			if (requiredCount > 0 && reachedCount >= requiredCount)
			{
				MarkComplete();
				return true;
			}
			break;
		}
		}
		return false;
	}

	/// <summary>
	/// Returns true only when this call unlocked a mission achievement. Overall tiers read
	/// MissionsCompleted, secret and power missions read their own counters, and per-mission tiers
	/// read MissionsCompletedByType keyed by mission type.
	/// </summary>
	public bool CheckOnMissionCompleteCompletion(StatisticSet StatisticsSet)
	{
		if (StatisticsSet.Achievements.ContainsKey(Type))
		{
			return false;
		}
		switch (Type)
		{
		case AchievementType.CompleteMission_1:
		case AchievementType.CompleteMission_10:
		case AchievementType.CompleteMission_30:
		case AchievementType.CompleteMission_50:
		case AchievementType.CompleteMission_100:
		case AchievementType.CompleteMission_300:
		case AchievementType.CompleteMission_500:
		case AchievementType.CompleteSecretMission:
		case AchievementType.CompletePowerMission:
		case AchievementType.CompleteMission_StealthAssassinationInterior:
		case AchievementType.CompleteMission_StealthAssassinationUnderground:
		case AchievementType.MasterMission_StealthAssassination:
		case AchievementType.CompleteMission_BuildWindShelter:
		case AchievementType.MasterMission_BuildWindShelter:
		case AchievementType.CompleteMission_RescueNPCInterior:
		case AchievementType.CompleteMission_RescueNPCUnderground:
		case AchievementType.MasterMission_RescueNPC:
		case AchievementType.CompleteMission_BossTower:
		case AchievementType.MasterMission_BossTower:
		case AchievementType.CompleteMission_Battleground:
		case AchievementType.MasterMission_Battleground:
		case AchievementType.CompleteMission_BossGangInterior:
		case AchievementType.CompleteMission_BossGangUnderground:
		case AchievementType.MasterMission_BossGang:
		case AchievementType.CompleteMission_LavaEscapeInterior:
		case AchievementType.CompleteMission_LavaEscapeUnderground:
		case AchievementType.MasterMission_LavaEscape:
		case AchievementType.CompleteMission_UmbraVortexUnderground:
		case AchievementType.MasterMission_UmbraVortex:
		case AchievementType.CompleteMission_SurfaceSupplyDepotMeteorStormMission:
		case AchievementType.MasterMission_SurfaceSupplyDepotMeteorStorm:
		case AchievementType.CompleteMission_FixTheAnachronismsInterior:
		case AchievementType.CompleteMission_FixTheAnachronismsUnderground:
		case AchievementType.MasterMission_FixTheAnachronisms:
		case AchievementType.CompleteMission_JourneyToPerfectionSurface:
		case AchievementType.CompleteMission_JourneyToPerfectionInterior:
		case AchievementType.CompleteMission_JourneyToPerfectionUnderground:
		case AchievementType.MasterMission_JourneyToPerfection:
		{
			int requiredCount = 0;
			int reachedCount = 0;
			switch (Type)
			{
			case AchievementType.CompleteMission_1:
				requiredCount = 1;
				reachedCount = StatisticsSet.MissionsCompleted;
				break;
			case AchievementType.CompleteMission_10:
				requiredCount = 10;
				reachedCount = StatisticsSet.MissionsCompleted;
				break;
			case AchievementType.CompleteMission_30:
				requiredCount = 30;
				reachedCount = StatisticsSet.MissionsCompleted;
				break;
			case AchievementType.CompleteMission_50:
				requiredCount = 50;
				reachedCount = StatisticsSet.MissionsCompleted;
				break;
			case AchievementType.CompleteMission_100:
				requiredCount = 100;
				reachedCount = StatisticsSet.MissionsCompleted;
				break;
			case AchievementType.CompleteMission_300:
				requiredCount = 300;
				reachedCount = StatisticsSet.MissionsCompleted;
				break;
			case AchievementType.CompleteMission_500:
				requiredCount = 500;
				reachedCount = StatisticsSet.MissionsCompleted;
				break;
			case AchievementType.CompleteSecretMission:
				requiredCount = 1;
				reachedCount = StatisticsSet.SecretMissionsCompleted;
				break;
			case AchievementType.CompletePowerMission:
				requiredCount = 1;
				reachedCount = StatisticsSet.PowerMissionsCompleted;
				break;
			case AchievementType.CompleteMission_StealthAssassinationInterior:
				requiredCount = 1;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.StealthAssassinationInterior);
				break;
			case AchievementType.CompleteMission_StealthAssassinationUnderground:
				requiredCount = 1;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.StealthAssassinationUnderground);
				break;
			// Master tiers add up every variant of a mission. Six interior plus four underground
			// stealth missions give 10, which meets the requirement even though neither variant
			// reaches 10 alone.
			case AchievementType.MasterMission_StealthAssassination:
				requiredCount = 10;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.StealthAssassinationInterior) + StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.StealthAssassinationUnderground);
				break;
			case AchievementType.CompleteMission_BuildWindShelter:
				requiredCount = 1;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.BuildWindShelter);
				break;
			case AchievementType.MasterMission_BuildWindShelter:
				requiredCount = 10;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.BuildWindShelter);
				break;
			case AchievementType.CompleteMission_RescueNPCInterior:
				requiredCount = 1;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.RescueNPCInterior);
				break;
			case AchievementType.CompleteMission_RescueNPCUnderground:
				requiredCount = 1;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.RescueNPCUnderground);
				break;
			case AchievementType.MasterMission_RescueNPC:
				requiredCount = 10;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.RescueNPCInterior) + StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.RescueNPCUnderground);
				break;
			case AchievementType.CompleteMission_BossTower:
				requiredCount = 1;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.BossTower);
				break;
			case AchievementType.MasterMission_BossTower:
				requiredCount = 10;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.BossTower);
				break;
			case AchievementType.CompleteMission_Battleground:
				requiredCount = 1;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.Battleground);
				break;
			case AchievementType.MasterMission_Battleground:
				requiredCount = 10;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.Battleground);
				break;
			case AchievementType.CompleteMission_BossGangInterior:
				requiredCount = 1;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.BossGangInterior);
				break;
			case AchievementType.CompleteMission_BossGangUnderground:
				requiredCount = 1;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.BossGangUnderground);
				break;
			case AchievementType.MasterMission_BossGang:
				requiredCount = 10;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.BossGangInterior) + StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.BossGangUnderground);
				break;
			case AchievementType.CompleteMission_LavaEscapeInterior:
				requiredCount = 1;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.LavaEscapeInterior);
				break;
			case AchievementType.CompleteMission_LavaEscapeUnderground:
				requiredCount = 1;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.LavaEscapeUnderground);
				break;
			case AchievementType.MasterMission_LavaEscape:
				requiredCount = 10;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.LavaEscapeInterior) + StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.LavaEscapeUnderground);
				break;
			case AchievementType.CompleteMission_UmbraVortexUnderground:
				requiredCount = 1;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.UmbraVortexUnderground);
				break;
			// The master tier reads only the underground count, because this is the only
			// UmbraVortex mission type counted here.
			case AchievementType.MasterMission_UmbraVortex:
				requiredCount = 10;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.UmbraVortexUnderground);
				break;
			case AchievementType.CompleteMission_SurfaceSupplyDepotMeteorStormMission:
				requiredCount = 1;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.SurfaceSupplyDepotMeteorStormMission);
				break;
			case AchievementType.MasterMission_SurfaceSupplyDepotMeteorStorm:
				requiredCount = 10;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.SurfaceSupplyDepotMeteorStormMission);
				break;
			case AchievementType.CompleteMission_FixTheAnachronismsInterior:
				requiredCount = 1;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.FixTheAnachronismsInterior);
				break;
			case AchievementType.CompleteMission_FixTheAnachronismsUnderground:
				requiredCount = 1;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.FixTheAnachronismsUnderground);
				break;
			case AchievementType.MasterMission_FixTheAnachronisms:
				requiredCount = 10;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.FixTheAnachronismsInterior) + StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.FixTheAnachronismsUnderground);
				break;
			case AchievementType.CompleteMission_JourneyToPerfectionSurface:
				requiredCount = 1;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.JourneyToPerfectionSurface);
				break;
			case AchievementType.CompleteMission_JourneyToPerfectionInterior:
				requiredCount = 1;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.JourneyToPerfectionInterior);
				break;
			case AchievementType.CompleteMission_JourneyToPerfectionUnderground:
				requiredCount = 1;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.JourneyToPerfectionUnderground);
				break;
			// Sums three variants. Three surface, three interior and four underground missions
			// give 10, which unlocks this tier.
			case AchievementType.MasterMission_JourneyToPerfection:
				requiredCount = 10;
				reachedCount = StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.JourneyToPerfectionSurface) + StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.JourneyToPerfectionInterior) + StatisticsSet.MissionsCompletedByType.GetItemForKey(MissionType.JourneyToPerfectionUnderground);
				break;
			}
			if (requiredCount > 0 && reachedCount >= requiredCount)
			{
				MarkComplete();
				return true;
			}
			break;
		}
		}
		return false;
	}

	/// <summary>
	/// Returns true only when this call unlocked VisitASettlement. Any other type returns false
	/// without reading statistics.
	/// </summary>
	public bool CheckOnChunkEntryCompletion(StatisticSet StatisticsSet)
	{
		if (StatisticsSet.Achievements.ContainsKey(Type))
		{
			return false;
		}
		switch (Type)
		{
		case AchievementType.VisitASettlement:
		{
			// Starts at Length and is set to GroundLevelSettlement for VisitASettlement, the only
			// type that reaches this case.
			DungeonNodeType itemForKey = DungeonNodeType.Length;
			if (Type == AchievementType.VisitASettlement)
			{
				itemForKey = DungeonNodeType.GroundLevelSettlement;
			}
			// HaveEnteredNodeByType maps node types to a flag. A true flag for ground-level
			// settlements unlocks the achievement.
			if (StatisticsSet.HaveEnteredNodeByType.GetItemForKey(itemForKey))
			{
				MarkComplete();
				return true;
			}
			break;
		}
		}
		return false;
	}

	/// <summary>
	/// Returns true only when this call unlocked a spell-tier achievement. Tier requirements are
	/// compared with the highest tier ever crafted, so crafting a tier 3 spell first on a fresh
	/// record unlocks tiers 1, 2 and 3 together.
	/// </summary>
	public bool CheckOnSpellCraftedCompletion(StatisticSet StatisticsSet)
	{
		if (StatisticsSet.Achievements.ContainsKey(Type))
		{
			return false;
		}
		switch (Type)
		{
		case AchievementType.CraftASpellOfTier_1:
		case AchievementType.CraftASpellOfTier_2:
		case AchievementType.CraftASpellOfTier_3:
		case AchievementType.CraftASpellOfTier_4:
		case AchievementType.CraftASpellOfTier_5:
		{
			int requiredTier = 0;
			int reachedTier = 0;
			switch (Type)
			{
			case AchievementType.CraftASpellOfTier_1:
				requiredTier = 1;
				break;
			case AchievementType.CraftASpellOfTier_2:
				requiredTier = 2;
				break;
			case AchievementType.CraftASpellOfTier_3:
				requiredTier = 3;
				break;
			case AchievementType.CraftASpellOfTier_4:
				requiredTier = 4;
				break;
			case AchievementType.CraftASpellOfTier_5:
				requiredTier = 5;
				break;
			}
			// Read after the switch because all five tiers share this one statistic; only the
			// requirement differs by type.
			reachedTier = StatisticsSet.HighestSpellTierCrafted;
			if (requiredTier > 0 && reachedTier >= requiredTier)
			{
				MarkComplete();
				return true;
			}
			break;
		}
		}
		return false;
	}

	/// <summary>
	/// Returns true only when this call unlocked one of the guardian-category achievements. The
	/// category covers power uses, settlement structure counts and profession skill levels.
	/// </summary>
	public bool CheckOnGuardianPowerUsedCompletion(StatisticSet StatisticsSet)
	{
		if (StatisticsSet.Achievements.ContainsKey(Type))
		{
			return false;
		}
		switch (Type)
		{
		case AchievementType.UseGuardianStrategicPower:
		case AchievementType.UseGuardianBuffPowerOfTier_1:
		case AchievementType.UseGuardianBuffPowerOfTier_5:
		case AchievementType.UseGuardianBuildingPower:
		case AchievementType.BuildSettlementToStructureCount_10:
		case AchievementType.BuildSettlementToStructureCount_20:
		case AchievementType.BuildSettlementToStructureCount_30:
		case AchievementType.RaiseNPCToSkillLevel2:
		case AchievementType.RaiseNPCToSkillLevel3:
		case AchievementType.RaiseNPCToSkillLevel4:
		case AchievementType.RaiseNPCToSkillLevel5:
		case AchievementType.RaiseLumbermancerToSkillLevel5:
		case AchievementType.RaiseStonebinderToSkillLevel5:
		case AchievementType.RaiseAquaurgistToSkillLevel5:
		case AchievementType.RaiseApothekineticistToSkillLevel5:
		case AchievementType.RaiseForgicianToSkillLevel5:
		case AchievementType.RaiseTechnozoologistToSkillLevel5:
		{
			int requiredCount = 0;
			int reachedCount = 0;
			switch (Type)
			{
			case AchievementType.UseGuardianStrategicPower:
				requiredCount = 1;
				reachedCount = StatisticsSet.StrategicGuardianPowersUsed;
				break;
			case AchievementType.UseGuardianBuffPowerOfTier_1:
				requiredCount = 1;
				reachedCount = StatisticsSet.BuffGuardianPowersUsed;
				break;
			case AchievementType.UseGuardianBuffPowerOfTier_5:
			{
				requiredCount = 1;
				// Sums the uses of every guardian power whose seeding category is
				// TemporaryContinentWideBuff and whose required profession tier is 5 or more;
				// lower-tier buffs are skipped. If two qualifying powers were used 0 and 2 times,
				// reachedCount is 2 and meets the requirement of 1. Lookup is indexed by the
				// enum's integer value, so it needs an entry for every value in this range.
				for (GuardianPowerType guardianPowerType = GuardianPowerType.DeprecatedDoNotRemove_ExtendContinentLifetime_Minor; guardianPowerType < GuardianPowerType.Length; guardianPowerType++)
				{
					GuardianPowerTypeData guardianPowerTypeData = GuardianPowerTypeData.Lookup[(int)guardianPowerType];
					if (guardianPowerTypeData.SeedingCategory == GuardianPowerSeedingCategory.TemporaryContinentWideBuff)
					{
						if (guardianPowerTypeData.RequiredProfessionTier < 5)
						{
							continue;
						}
						reachedCount += StatisticsSet.GuardianPowerUsesByType.GetItemForKey(guardianPowerType);
					}
				}
				break;
			}
			case AchievementType.UseGuardianBuildingPower:
				requiredCount = 1;
				reachedCount = StatisticsSet.BuildingGuardianPowersUsed;
				break;
			// Reads the largest structure count recorded at build time. A value of 20 with neither
			// tier recorded unlocks both _10 and _20 in the same pass.
			case AchievementType.BuildSettlementToStructureCount_10:
				requiredCount = 10;
				reachedCount = StatisticsSet.HighestNumberOfStructuresInASettlementAtTimeOfBuilding;
				break;
			case AchievementType.BuildSettlementToStructureCount_20:
				requiredCount = 20;
				reachedCount = StatisticsSet.HighestNumberOfStructuresInASettlementAtTimeOfBuilding;
				break;
			case AchievementType.BuildSettlementToStructureCount_30:
				requiredCount = 30;
				reachedCount = StatisticsSet.HighestNumberOfStructuresInASettlementAtTimeOfBuilding;
				break;
			// The RaiseNPC tiers accept any profession's highest level. The named-profession tiers
			// below read that one profession's highest level and each need 5.
			case AchievementType.RaiseNPCToSkillLevel2:
				requiredCount = 2;
				reachedCount = StatisticsSet.HighestProfessionSkillLevelReached;
				break;
			case AchievementType.RaiseNPCToSkillLevel3:
				requiredCount = 3;
				reachedCount = StatisticsSet.HighestProfessionSkillLevelReached;
				break;
			case AchievementType.RaiseNPCToSkillLevel4:
				requiredCount = 4;
				reachedCount = StatisticsSet.HighestProfessionSkillLevelReached;
				break;
			case AchievementType.RaiseNPCToSkillLevel5:
				requiredCount = 5;
				reachedCount = StatisticsSet.HighestProfessionSkillLevelReached;
				break;
			case AchievementType.RaiseLumbermancerToSkillLevel5:
				requiredCount = 5;
				reachedCount = StatisticsSet.HighestReachedSkillLevelByProfessionType.GetItemForKey(GuardianPowerProfessionType.Lumbermancy);
				break;
			case AchievementType.RaiseStonebinderToSkillLevel5:
				requiredCount = 5;
				reachedCount = StatisticsSet.HighestReachedSkillLevelByProfessionType.GetItemForKey(GuardianPowerProfessionType.Stonebinding);
				break;
			case AchievementType.RaiseAquaurgistToSkillLevel5:
				requiredCount = 5;
				reachedCount = StatisticsSet.HighestReachedSkillLevelByProfessionType.GetItemForKey(GuardianPowerProfessionType.Aquaurgy);
				break;
			case AchievementType.RaiseApothekineticistToSkillLevel5:
				requiredCount = 5;
				reachedCount = StatisticsSet.HighestReachedSkillLevelByProfessionType.GetItemForKey(GuardianPowerProfessionType.Apothekinesis);
				break;
			case AchievementType.RaiseForgicianToSkillLevel5:
				requiredCount = 5;
				reachedCount = StatisticsSet.HighestReachedSkillLevelByProfessionType.GetItemForKey(GuardianPowerProfessionType.ForgicalArts);
				break;
			case AchievementType.RaiseTechnozoologistToSkillLevel5:
				requiredCount = 5;
				reachedCount = StatisticsSet.HighestReachedSkillLevelByProfessionType.GetItemForKey(GuardianPowerProfessionType.Technozoology);
				break;
			}
			if (requiredCount > 0 && reachedCount >= requiredCount)
			{
				MarkComplete();
				return true;
			}
			break;
		}
		}
		return false;
	}

	/// <summary>
	/// Returns true only when this call unlocked an enchant achievement. The overall tiers read the
	/// highest rarity of any enchant, and each legendary achievement reads the highest rarity
	/// reached for its own enchant item type.
	/// </summary>
	public bool CheckOnEnchantGenerationCompletion(StatisticSet StatisticsSet)
	{
		if (StatisticsSet.Achievements.ContainsKey(Type))
		{
			return false;
		}
		switch (Type)
		{
		case AchievementType.GetEnchantOfRarity_Uncommon:
		case AchievementType.GetEnchantOfRarity_Rare:
		case AchievementType.GetEnchantOfRarity_Epic:
		case AchievementType.GetEnchantOfRarity_Legendary:
		case AchievementType.GetLegendaryEnchant_JumpIncreasingEnchant:
		case AchievementType.GetLegendaryEnchant_MovementIncreasingEnchant:
		case AchievementType.GetLegendaryEnchant_OutgoingDamageIncreasingEnchant:
		case AchievementType.GetLegendaryEnchant_ManaCostReducingEnchant:
		case AchievementType.GetLegendaryEnchant_ShotSpeedIncreasingEnchant:
		case AchievementType.GetLegendaryEnchant_CooldownDecreasingEnchant:
		case AchievementType.GetLegendaryEnchant_IncomingDamageDecreasingEnchant:
		case AchievementType.GetLegendaryEnchant_OutgoingRedFireDamageIncreasingEnchant:
		case AchievementType.GetLegendaryEnchant_OutgoingGreenEarthDamageIncreasingEnchant:
		case AchievementType.GetLegendaryEnchant_OutgoingBlueWaterDamageIncreasingEnchant:
		case AchievementType.GetLegendaryEnchant_OutgoingYellowAirDamageIncreasingEnchant:
		case AchievementType.GetLegendaryEnchant_OutgoingWhiteLightDamageIncreasingEnchant:
		case AchievementType.GetLegendaryEnchant_OutgoingPurpleEntropyDamageIncreasingEnchant:
		case AchievementType.GetLegendaryEnchant_AcidGillsEnchant:
		case AchievementType.GetLegendaryEnchant_FeatherweightEnchant:
		case AchievementType.GetLegendaryEnchant_StoneLegsEnchant:
		case AchievementType.GetLegendaryEnchant_MinorCloakOfShadowsEnchant:
		case AchievementType.GetLegendaryEnchant_PowerslideEnchant:
		case AchievementType.GetLegendaryEnchant_DoubleJumpEnchant:
		case AchievementType.GetLegendaryEnchant_TripleJumpEnchant:
		case AchievementType.GetLegendaryEnchant_RisktakerEnchant:
		{
			// Common on both sides means a type that sets no requirement can never pass the check
			// below.
			EnchantRarity requiredRarity = EnchantRarity.Common;
			EnchantRarity reachedRarity = EnchantRarity.Common;
			switch (Type)
			{
			case AchievementType.GetEnchantOfRarity_Uncommon:
				requiredRarity = EnchantRarity.Uncommon;
				reachedRarity = StatisticsSet.HighestEnchantRarityReached;
				break;
			case AchievementType.GetEnchantOfRarity_Rare:
				requiredRarity = EnchantRarity.Rare;
				reachedRarity = StatisticsSet.HighestEnchantRarityReached;
				break;
			case AchievementType.GetEnchantOfRarity_Epic:
				requiredRarity = EnchantRarity.Epic;
				reachedRarity = StatisticsSet.HighestEnchantRarityReached;
				break;
			case AchievementType.GetEnchantOfRarity_Legendary:
				requiredRarity = EnchantRarity.Legendary;
				reachedRarity = StatisticsSet.HighestEnchantRarityReached;
				break;
			case AchievementType.GetLegendaryEnchant_JumpIncreasingEnchant:
				requiredRarity = EnchantRarity.Legendary;
				reachedRarity = StatisticsSet.HighestReachedRarityByEnchantType.GetItemForKey(InventoryItemType.JumpIncreasingEnchant);
				break;
			case AchievementType.GetLegendaryEnchant_MovementIncreasingEnchant:
				requiredRarity = EnchantRarity.Legendary;
				reachedRarity = StatisticsSet.HighestReachedRarityByEnchantType.GetItemForKey(InventoryItemType.MovementIncreasingEnchant);
				break;
			case AchievementType.GetLegendaryEnchant_OutgoingDamageIncreasingEnchant:
				requiredRarity = EnchantRarity.Legendary;
				reachedRarity = StatisticsSet.HighestReachedRarityByEnchantType.GetItemForKey(InventoryItemType.OutgoingDamageIncreasingEnchant);
				break;
			case AchievementType.GetLegendaryEnchant_ManaCostReducingEnchant:
				requiredRarity = EnchantRarity.Legendary;
				reachedRarity = StatisticsSet.HighestReachedRarityByEnchantType.GetItemForKey(InventoryItemType.ManaCostReducingEnchant);
				break;
			case AchievementType.GetLegendaryEnchant_ShotSpeedIncreasingEnchant:
				requiredRarity = EnchantRarity.Legendary;
				reachedRarity = StatisticsSet.HighestReachedRarityByEnchantType.GetItemForKey(InventoryItemType.ShotSpeedIncreasingEnchant);
				break;
			case AchievementType.GetLegendaryEnchant_CooldownDecreasingEnchant:
				requiredRarity = EnchantRarity.Legendary;
				reachedRarity = StatisticsSet.HighestReachedRarityByEnchantType.GetItemForKey(InventoryItemType.CooldownDecreasingEnchant);
				break;
			case AchievementType.GetLegendaryEnchant_IncomingDamageDecreasingEnchant:
				requiredRarity = EnchantRarity.Legendary;
				reachedRarity = StatisticsSet.HighestReachedRarityByEnchantType.GetItemForKey(InventoryItemType.IncomingDamageDecreasingEnchant);
				break;
			case AchievementType.GetLegendaryEnchant_OutgoingRedFireDamageIncreasingEnchant:
				requiredRarity = EnchantRarity.Legendary;
				reachedRarity = StatisticsSet.HighestReachedRarityByEnchantType.GetItemForKey(InventoryItemType.OutgoingRedFireDamageIncreasingEnchant);
				break;
			case AchievementType.GetLegendaryEnchant_OutgoingGreenEarthDamageIncreasingEnchant:
				requiredRarity = EnchantRarity.Legendary;
				reachedRarity = StatisticsSet.HighestReachedRarityByEnchantType.GetItemForKey(InventoryItemType.OutgoingGreenEarthDamageIncreasingEnchant);
				break;
			case AchievementType.GetLegendaryEnchant_OutgoingBlueWaterDamageIncreasingEnchant:
				requiredRarity = EnchantRarity.Legendary;
				reachedRarity = StatisticsSet.HighestReachedRarityByEnchantType.GetItemForKey(InventoryItemType.OutgoingBlueWaterDamageIncreasingEnchant);
				break;
			case AchievementType.GetLegendaryEnchant_OutgoingYellowAirDamageIncreasingEnchant:
				requiredRarity = EnchantRarity.Legendary;
				reachedRarity = StatisticsSet.HighestReachedRarityByEnchantType.GetItemForKey(InventoryItemType.OutgoingYellowAirDamageIncreasingEnchant);
				break;
			case AchievementType.GetLegendaryEnchant_OutgoingWhiteLightDamageIncreasingEnchant:
				requiredRarity = EnchantRarity.Legendary;
				reachedRarity = StatisticsSet.HighestReachedRarityByEnchantType.GetItemForKey(InventoryItemType.OutgoingWhiteLightDamageIncreasingEnchant);
				break;
			case AchievementType.GetLegendaryEnchant_OutgoingPurpleEntropyDamageIncreasingEnchant:
				requiredRarity = EnchantRarity.Legendary;
				reachedRarity = StatisticsSet.HighestReachedRarityByEnchantType.GetItemForKey(InventoryItemType.OutgoingPurpleEntropyDamageIncreasingEnchant);
				break;
			case AchievementType.GetLegendaryEnchant_AcidGillsEnchant:
				requiredRarity = EnchantRarity.Legendary;
				reachedRarity = StatisticsSet.HighestReachedRarityByEnchantType.GetItemForKey(InventoryItemType.AcidGillsEnchant);
				break;
			case AchievementType.GetLegendaryEnchant_FeatherweightEnchant:
				requiredRarity = EnchantRarity.Legendary;
				reachedRarity = StatisticsSet.HighestReachedRarityByEnchantType.GetItemForKey(InventoryItemType.FeatherweightEnchant);
				break;
			case AchievementType.GetLegendaryEnchant_StoneLegsEnchant:
				requiredRarity = EnchantRarity.Legendary;
				reachedRarity = StatisticsSet.HighestReachedRarityByEnchantType.GetItemForKey(InventoryItemType.StoneLegsEnchant);
				break;
			case AchievementType.GetLegendaryEnchant_MinorCloakOfShadowsEnchant:
				requiredRarity = EnchantRarity.Legendary;
				reachedRarity = StatisticsSet.HighestReachedRarityByEnchantType.GetItemForKey(InventoryItemType.MinorCloakOfShadowsEnchant);
				break;
			case AchievementType.GetLegendaryEnchant_PowerslideEnchant:
				requiredRarity = EnchantRarity.Legendary;
				reachedRarity = StatisticsSet.HighestReachedRarityByEnchantType.GetItemForKey(InventoryItemType.PowerslideEnchant);
				break;
			case AchievementType.GetLegendaryEnchant_DoubleJumpEnchant:
				requiredRarity = EnchantRarity.Legendary;
				reachedRarity = StatisticsSet.HighestReachedRarityByEnchantType.GetItemForKey(InventoryItemType.DoubleJumpEnchant);
				break;
			case AchievementType.GetLegendaryEnchant_TripleJumpEnchant:
				requiredRarity = EnchantRarity.Legendary;
				reachedRarity = StatisticsSet.HighestReachedRarityByEnchantType.GetItemForKey(InventoryItemType.TripleJumpEnchant);
				break;
			case AchievementType.GetLegendaryEnchant_RisktakerEnchant:
				requiredRarity = EnchantRarity.Legendary;
				reachedRarity = StatisticsSet.HighestReachedRarityByEnchantType.GetItemForKey(InventoryItemType.RisktakerEnchant);
				break;
			}
			// Rarities are compared by their underlying enum values, so "at least" holds only if
			// the rarities are declared from Common upward. With that order, reaching Epic with
			// nothing recorded unlocks the Uncommon, Rare and Epic tiers together.
			if (requiredRarity > EnchantRarity.Common && reachedRarity >= requiredRarity)
			{
				MarkComplete();
				return true;
			}
			break;
		}
		}
		return false;
	}

	/// <summary>
	/// Records the unlock and gives all feedback for it. The check methods call this only after
	/// confirming that the set they were given lacks the type.
	/// </summary>
	private void MarkComplete()
	{
		// Captured before StatisticSet.AddAchievement runs, so it reflects the all-time record
		// from before this unlock. A check method handed some other StatisticSet can reach this
		// point for a type already in all-time statistics; the sound still plays, but no message
		// is shown.
		bool wasAlreadyRecorded = Game.Instance.GameSettings.AllTimeStatistics.Achievements.ContainsKey(Type);
		StatisticSet.AddAchievement(Type);
		// The sound plays on every call, whether or not the type was already recorded.
		Game.Instance.PlayInstantSound("Achievement", SoundType.Interface, false);
		// Reports to Steamworks only while achievements are running there, and once per type,
		// because the type is marked in CompletedAchievementsSteam before SetAchievement. An
		// unlock made while Steamworks is not running leaves the type unmarked. The ID sent is the
		// enum name, and FinishSetAchievements follows each SetAchievement.
		if (Steamworks.IsRunningAchievements && !Game.Instance.GameSettings.CompletedAchievementsSteam.ContainsKey(Type))
		{
			Game.Instance.GameSettings.CompletedAchievementsSteam[Type] = true;
			Steamworks.SetAchievement(Type.ToString());
			Steamworks.FinishSetAchievements();
		}
		if (!wasAlreadyRecorded)
		{
			RecentlyUnlockedAchievements.Add(this);
			// The message is the localized AchievementUnlocked text followed directly by Name,
			// with no separator added, shown in light yellow.
			ZenmevelGUIManager.Instance.AddLocalMessage(Language.Current.GetValue("AchievementUnlocked") + Name, ColorMath.LightYellow);
		}
	}
}
