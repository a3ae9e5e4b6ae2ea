/*
 * Keeps lifetime gameplay statistics for a profile: kills, deaths, missions, areas entered,
 * crafting, power-use and enchant highs, time played, and an optional set of earned achievements.
 * It also writes these to a line-based text format and reads them back. The static Record methods
 * all act on the one set reached through Game.Instance.GameSettings.AllTimeStatistics. Each one
 * updates a per-key sparse lookup plus a matching total or maximum, then runs an Achievement check
 * and a save that fires at most once every 58 seconds. SerializeToStringBuilder emits "Name:value"
 * lines between begin and end markers. ReadFromStringArray walks lines from a caller-held index
 * and matches each line on the text before its first colon until it reaches the end marker.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;

/// <summary>
/// This class stores statistics on what's been killed, done, etc.
/// This way certain achievements or statistics may be achieved/shown to the player.
/// 
/// Please note, this is not networked! So it will count seperately for both clients who are playing a game together.
/// </summary>
public class StatisticSet
{
    /// <summary>
    /// Increment the stats version if you add anything!
    /// </summary>
    const int STATS_VERSION = 1;

    /// <summary>
    /// Set only by the constructor. It gates both recording and writing achievements; while it is
    /// false, Achievements stays null.
    /// </summary>
    public bool TrackingAchievements = false;
    /// <summary>
    /// Each key present means that achievement is earned, and its value is the local time it was
    /// first added. Adding the same achievement again leaves the original time in place.
    /// </summary>
    public readonly Dictionary<AchievementType, DateTime> Achievements; //use a dictionary instead of an integer since you can clear all achievements

    #region Time Tracking
    /// <summary>
    /// Set from the local clock when the set is constructed. A loaded set then overwrites both
    /// fields with the saved values.
    /// </summary>
    public int YearCreated = 0;
    public int DayOfYearCreated = 0;
    /// <summary>
    /// Running total added to by RecordSecondPlayed. Callers pass a number of seconds, not a
    /// timestamp.
    /// </summary>
    public int SecondsPlayed = 0;
    #endregion
    #region Monster Tracking
    /// <summary>
    /// Each kill reads the current count for the type and writes it back plus one.
    /// </summary>
    public readonly ZenmevelSparseLookup<GameEntityType, int> KillsByEntityType = ZenmevelSparseLookup<GameEntityType, int>.Create(); // Used to track the "total killed" in the Bestiary and to track how many of a certain type the player has killed.  Not cross referenced.  
    /// <summary>
    /// Counts every kill of any boss type. The boss counters below are subsets of this total.
    /// </summary>
    public int MonstersKilled = 0;
    public int MicrobossesKilled = 0;
    public int MinibossesKilled = 0;
    public int LieutenantsKilled = 0;
    public int OverlordsKilled = 0;
    #endregion
    #region Death Tracking
    /// <summary>
    /// Each death reads the current count for the type and writes it back plus one. TotalDeaths
    /// counts every death of any type.
    /// </summary>
    public readonly ZenmevelSparseLookup<GameEntityType, int> DeathsByEntityType = ZenmevelSparseLookup<GameEntityType, int>.Create(); // Used to track the "total deaths" of a certain entity type.  Not cross referenced.
    public int TotalDeaths = 0;
    #endregion Death Tracking
    #region Game Engagement Tracking
    /// <summary>
    /// Keyed by MissionType. The secret and power counters below instead depend on the
    /// MissionCreationType passed with the same completion.
    /// </summary>
    public readonly ZenmevelSparseLookup<MissionType, int> MissionsCompletedByType = ZenmevelSparseLookup<MissionType, int>.Create();
    public int MissionsCompleted = 0;
    public int SecretMissionsCompleted = 0;
    public int PowerMissionsCompleted = 0;
    /// <summary>
    /// Only ever set to true, by RecordChunkEntry, so it records which node types have been entered
    /// at least once.
    /// </summary>
    public readonly ZenmevelSparseLookup<DungeonNodeType, bool> HaveEnteredNodeByType = ZenmevelSparseLookup<DungeonNodeType, bool>.Create();
    #endregion Game Engagement Tracking
    #region Guardian Powers Tracking
    /// <summary>
    /// High-water mark per spell type. HighestSpellTierCrafted is the maximum across all spell
    /// types, and both only ever rise.
    /// </summary>
    public readonly ZenmevelSparseLookup<AbilityType, int> HighestTierCraftedBySpellType = ZenmevelSparseLookup<AbilityType, int>.Create();
    public int HighestSpellTierCrafted = 0;

    /// <summary>
    /// Use counts per power type. The three category counters depend on the power's SeedingCategory
    /// in GuardianPowerTypeData, so a power in any other category only counts here.
    /// </summary>
    public readonly ZenmevelSparseLookup<GuardianPowerType, int> GuardianPowerUsesByType = ZenmevelSparseLookup<GuardianPowerType, int>.Create();
    public int StrategicGuardianPowersUsed = 0;
    public int BuffGuardianPowersUsed = 0;
    public int BuildingGuardianPowersUsed = 0;

    /// <summary>
    /// Holds the largest settlement size reported through RecordStructureAddedToSettlement, and it
    /// only rises.
    /// </summary>
    public int HighestNumberOfStructuresInASettlementAtTimeOfBuilding = 0;

    /// <summary>
    /// Highest skill level seen per profession type. HighestProfessionSkillLevelReached is the
    /// maximum over all professions.
    /// </summary>
    public readonly ZenmevelSparseLookup<GuardianPowerProfessionType, int> HighestReachedSkillLevelByProfessionType = ZenmevelSparseLookup<GuardianPowerProfessionType, int>.Create();
    public int HighestProfessionSkillLevelReached = 0;

    /// <summary>
    /// Highest rarity per enchant type, compared by the enum's underlying ordering. The overall
    /// maximum starts at Common.
    /// </summary>
    public readonly ZenmevelSparseLookup<InventoryItemType, EnchantRarity> HighestReachedRarityByEnchantType = ZenmevelSparseLookup<InventoryItemType, EnchantRarity>.Create();
    public EnchantRarity HighestEnchantRarityReached = EnchantRarity.Common;
    #endregion Guardian Powers Tracking
    #region Making the Statistics Set
    /// <summary>
    /// Static, so one timer covers every set. It starts when the type is first used, so the first
    /// throttled save can't happen until 58 seconds after that.
    /// </summary>
    public static DateTime TimeOfLastSaveAllSetsToDisk = DateTime.Now;
    /// <summary>
    /// Always stamps the creation year and day from the local clock. It creates the achievement
    /// dictionary only when tracking is requested.
    /// </summary>
    public StatisticSet(bool ShouldTrackAchievements)
    {
        YearCreated = DateTime.Now.Year;
        DayOfYearCreated = DateTime.Now.DayOfYear;
        if (ShouldTrackAchievements)
        {
            TrackingAchievements = true;
            Achievements = new Dictionary<AchievementType, DateTime>();
        }
    }
    #endregion Making the Statistics Set
    #region Recording the Statistics
    /// <summary>
    /// Adds to the all-time set only. A save may follow if the throttle allows it.
    /// </summary>
    public static void RecordSecondPlayed(int Seconds)
    {
        Game.Instance.GameSettings.AllTimeStatistics.SecondsPlayed += Seconds;
        CheckForNeedingToSaveStatisticsToDisk();
    }
    /// <summary>
    /// Always bumps the per-type count and MonstersKilled, plus at most one boss counter. Example:
    /// killing a Lieutenant whose type already shows 4 kills leaves that type at 5, and adds one to
    /// both MonstersKilled and LieutenantsKilled.
    /// </summary>
    public static void RecordKill(GameEntityType EntityType, BossType BossType)
    {
        StatisticSet stats = Game.Instance.GameSettings.AllTimeStatistics;
        stats.KillsByEntityType.SetItemForKey(EntityType, stats.KillsByEntityType.GetItemForKey(EntityType) + 1);
        stats.MonstersKilled++;
        // Boss types not listed here add nothing beyond the per-type count and MonstersKilled.
        // MinibossThatActsLikeMicroBoss is counted as a miniboss, not a microboss.
        switch (BossType)
        {
            case BossType.MicroBoss:
                stats.MicrobossesKilled++;
                break;
            case BossType.Miniboss:
            case BossType.MinibossThatActsLikeMicroBoss:
                stats.MinibossesKilled++;
                break;
            case BossType.Lieutenant:
                stats.LieutenantsKilled++;
                break;
            case BossType.Overlord:
                stats.OverlordsKilled++;
                break;
        }
        // The counters are updated before the achievement check, so the check sees totals that
        // include this kill.
        Achievement.CheckOnKillCompletion();
        CheckForNeedingToSaveStatisticsToDisk();
    }
    /// <summary>
    /// Updates the per-type count and TotalDeaths before the achievement check, so the check sees
    /// this death.
    /// </summary>
    public static void RecordDeath(GameEntityType EntityType)
    {
        StatisticSet stats = Game.Instance.GameSettings.AllTimeStatistics;
        stats.DeathsByEntityType.SetItemForKey(EntityType, stats.DeathsByEntityType.GetItemForKey(EntityType) + 1);
        stats.TotalDeaths++;
        Achievement.CheckOnDieCompletion();
        CheckForNeedingToSaveStatisticsToDisk();
    }
    /// <summary>
    /// Bumps the per-type count and the total, plus at most one of the secret or power counters
    /// chosen by how the mission was created.
    /// </summary>
    public static void RecordMissionCompletion(MissionType MissionType, MissionCreationType MissionCreationType)
    {
        StatisticSet stats = Game.Instance.GameSettings.AllTimeStatistics;
        stats.MissionsCompletedByType.SetItemForKey(MissionType, stats.MissionsCompletedByType.GetItemForKey(MissionType) + 1);
        stats.MissionsCompleted++;
        // Both secret creation types count as secret missions. Any creation type not listed here
        // only counts in the per-type map and the total.
        switch (MissionCreationType)
        {
            case MissionCreationType.SecretGeneral:
            case MissionCreationType.SecretRescue:
                stats.SecretMissionsCompleted++;
                break;
            case MissionCreationType.GuardianPower:
                stats.PowerMissionsCompleted++;
                break;
        }
        Achievement.CheckOnMissionCompleteCompletion();
        CheckForNeedingToSaveStatisticsToDisk();
    }
    /// <summary>
    /// Only the first entry into each node type has any effect. Repeat entries return before the
    /// achievement check and before the save check.
    /// </summary>
    public static void RecordChunkEntry(DungeonNodeType NodeType)
    {
        StatisticSet stats = Game.Instance.GameSettings.AllTimeStatistics;
        if (stats.HaveEnteredNodeByType.GetItemForKey(NodeType)) //if you've already been there, we don't care about that any more
            return;  //for our purposes, you're done
        //but otherwise, record it
        stats.HaveEnteredNodeByType.SetItemForKey(NodeType, true);
        Achievement.CheckOnChunkEntryCompletion();
        CheckForNeedingToSaveStatisticsToDisk();
    }
    /// <summary>
    /// Keeps two maximums, so lower or equal tiers change nothing. Example: with tier 3 stored for
    /// a spell type, crafting tier 2 leaves both values as they are, yet the achievement check and
    /// save check still run.
    /// </summary>
    public static void RecordSpellCrafted(AbilityType SpellType, int Tier)
    {
        StatisticSet stats = Game.Instance.GameSettings.AllTimeStatistics;
        if (stats.HighestTierCraftedBySpellType.GetItemForKey(SpellType) < Tier)
            stats.HighestTierCraftedBySpellType.SetItemForKey(SpellType, Tier);
        if (stats.HighestSpellTierCrafted < Tier)
            stats.HighestSpellTierCrafted = Tier;

        Achievement.CheckOnSpellCraftedCompletion();
        CheckForNeedingToSaveStatisticsToDisk();
    }
    /// <summary>
    /// The power's category comes from GuardianPowerTypeData.Lookup, indexed by the power's numeric
    /// enum value.
    /// </summary>
    public static void RecordGuardianPowerUsed(GuardianPowerType PowerType)
    {
        StatisticSet stats = Game.Instance.GameSettings.AllTimeStatistics;
        stats.GuardianPowerUsesByType.SetItemForKey(PowerType, stats.GuardianPowerUsesByType.GetItemForKey(PowerType) + 1);
        GuardianPowerTypeData data = GuardianPowerTypeData.Lookup[(int)PowerType];
        switch(data.SeedingCategory)
        {
            case GuardianPowerSeedingCategory.Strategic:
                stats.StrategicGuardianPowersUsed++;
                break;
            case GuardianPowerSeedingCategory.TemporaryContinentWideBuff:
                stats.BuffGuardianPowersUsed++;
                break;
            case GuardianPowerSeedingCategory.CityBuilding:
                stats.BuildingGuardianPowersUsed++;
                break;
        }
        Achievement.CheckOnGuardianPowerUsedCompletion();
        CheckForNeedingToSaveStatisticsToDisk();
    }
    /// <summary>
    /// Takes the settlement's new total, not an increment, and keeps the largest total seen. It
    /// then runs the same achievement check as a guardian power use.
    /// </summary>
    public static void RecordStructureAddedToSettlement(int NewTotalNumberOfStructures)
    {
        StatisticSet stats = Game.Instance.GameSettings.AllTimeStatistics;
        if (stats.HighestNumberOfStructuresInASettlementAtTimeOfBuilding < NewTotalNumberOfStructures)
            stats.HighestNumberOfStructuresInASettlementAtTimeOfBuilding = NewTotalNumberOfStructures;
        Achievement.CheckOnGuardianPowerUsedCompletion();
        CheckForNeedingToSaveStatisticsToDisk();
    }
    /// <summary>
    /// Keeps a per-profession maximum and an overall maximum. Example: with 5 stored for a
    /// profession and 3 overall, a new level of 6 sets both values to 6.
    /// </summary>
    public static void RecordNPCSkillLevelRaised(GuardianPowerProfessionType ProfessionType, int NewSkillLevel)
    {
        StatisticSet stats = Game.Instance.GameSettings.AllTimeStatistics;
        if (stats.HighestReachedSkillLevelByProfessionType.GetItemForKey(ProfessionType) < NewSkillLevel)
            stats.HighestReachedSkillLevelByProfessionType.SetItemForKey(ProfessionType, NewSkillLevel);
        if (stats.HighestProfessionSkillLevelReached < NewSkillLevel)
            stats.HighestProfessionSkillLevelReached = NewSkillLevel;
        Achievement.CheckOnGuardianPowerUsedCompletion();
        CheckForNeedingToSaveStatisticsToDisk();
    }
    /// <summary>
    /// Compares rarities by the enum's underlying values, so a lower or equal rarity leaves both
    /// the per-type and the overall maximum unchanged.
    /// </summary>
    public static void RecordEnchantGenerated(InventoryItemType EnchantType, EnchantRarity EnchantRarity)
    {
        StatisticSet stats = Game.Instance.GameSettings.AllTimeStatistics;
        if (stats.HighestReachedRarityByEnchantType.GetItemForKey(EnchantType) < EnchantRarity)
            stats.HighestReachedRarityByEnchantType.SetItemForKey(EnchantType, EnchantRarity);

        if (stats.HighestEnchantRarityReached < EnchantRarity)
            stats.HighestEnchantRarityReached = EnchantRarity;
        Achievement.CheckOnEnchantGenerationCompletion();
        CheckForNeedingToSaveStatisticsToDisk();
    }
    #endregion Recording the Statistics
    #region Saving
    /// <summary>
    /// Called at the end of every Record method. Example: if the last save was 57 seconds ago
    /// nothing happens; at 58 seconds or more it saves. Changes made in between are written by the
    /// next call that qualifies, or by a direct SaveAllSetsToDisk.
    /// </summary>
    private static void CheckForNeedingToSaveStatisticsToDisk()
    {
        if ((DateTime.Now - TimeOfLastSaveAllSetsToDisk).TotalSeconds >= 58) //to prevent it from happening too often, only let it save every 58 seconds, even if asked more frequently
        {
            SaveAllSetsToDisk();
        }
    }
    /// <summary>
    /// Writes the whole GameSettings, which holds this set, and restarts the 58-second throttle
    /// window.
    /// </summary>
    public static void SaveAllSetsToDisk()
    {
        Game.Instance.GameSettings.SaveToDisk();
        TimeOfLastSaveAllSetsToDisk = DateTime.Now; //set this regardless, so if we call it frequently we don't go overboard
    }
    #endregion Saving
    #region Achievements
    /// <summary>
    /// Always acts on the all-time set. The instance method reports whether the achievement was
    /// newly added.
    /// </summary>
    public static void AddAchievement(AchievementType AchievementType)
    {
        bool itWasNew = Game.Instance.GameSettings.AllTimeStatistics.AddAchievement_Instance(AchievementType);
        if (itWasNew)
        {
            //we don't want people just collecting free achievements!
        }
    }
    /// <summary>
    /// Does nothing, and shows no message, when the all-time set is missing or isn't tracking
    /// achievements. Clearing only empties the dictionary in memory. A later save writes no
    /// Achievements line, because the count is then zero.
    /// </summary>
    public static void ClearAllAchievements()
    {
        if (Game.Instance.GameSettings.AllTimeStatistics != null)
            if(Game.Instance.GameSettings.AllTimeStatistics.Achievements != null)
            {
                Game.Instance.GameSettings.AllTimeStatistics.Achievements.Clear();
                ZenmevelGUIManager.Instance.AddLocalMessage(Language.Current.GetValue("ClearedAllLocalAchievements"), ColorMath.White);
                //not gonna save it just in case they've got a different profile on another computer
            }
    }
    /// <summary>
    /// Returns true only when achievements are tracked and this type wasn't already earned. When it
    /// returns true it stamps the current local time.
    /// </summary>
    bool AddAchievement_Instance(AchievementType AchievementType)
    {
        if(TrackingAchievements)
            if(!Achievements.ContainsKey(AchievementType))
            {
                Achievements[AchievementType] = DateTime.Now;
                return true;
            }

        return false;
    }
    #endregion Achievements

    #region Save/Load Serialization
    /// <summary>
    /// Writes each field as its own "Name:value" line. The reader matches lines by name, so each
    /// name written here must equal a case label in ReadFromStringArray. A sparse map becomes one
    /// line of alternating keys and values, all separated by commas. Example: kills of 12 for type
    /// 3 and 1 for type 7 give "KillsByEntityType:3,12,7,1".
    /// </summary>
    public void SerializeToStringBuilder(StringBuilder Builder, string StatisticSetName)
    {
        Builder.Append("BeginningOfStatisticSet:").AppendLine(StatisticSetName);
        // The caller-supplied set name follows the begin marker, and the version follows it as a
        // separate line.
        Builder.Append("StatsVersion:").AppendLine(STATS_VERSION.ToString());
        //Time Tracking Data
        SerializeIntToStringBuilder(Builder, "YearCreated:", YearCreated);
        SerializeIntToStringBuilder(Builder, "DayOfYearCreated:", DayOfYearCreated);
        SerializeIntToStringBuilder(Builder, "SecondsPlayed:", SecondsPlayed);
        // The Achievements line is left out entirely when achievements aren't tracked or none are
        // earned. Loading such a set leaves its dictionary empty.
        if (TrackingAchievements)
            if (Achievements.Count > 0)
                SerializeIntToDateTimeDictionaryToStringBuilder(Builder, "Achievements", Achievements);
        //and all the various arrays inside
        Builder.Append("KillsByEntityType:");
        // An empty map still writes its name and colon, followed by an empty value.
        bool isFirst = true;
        for (int i = 0; i < KillsByEntityType.GetPairCount(); i++)
        {
            if (isFirst) //don't prepend a comma
                isFirst = false;
            else
                Builder.Append(',');
            // Keys are written as their numeric enum values, and the reader casts the numbers back
            // to the same enum.
            Builder.Append((int)KillsByEntityType.GetPairByIndex(i).Key);
            Builder.Append(',').Append(KillsByEntityType.GetPairByIndex(i).Value);
        }
        Builder.AppendLine();
        // The boss counters are written before MonstersKilled. Order doesn't matter to the reader,
        // which matches each line by its name.
        SerializeIntToStringBuilder(Builder, "MicrobossesKilled:", MicrobossesKilled);
        SerializeIntToStringBuilder(Builder, "MinibossesKilled:", MinibossesKilled);
        SerializeIntToStringBuilder(Builder, "LieutenantsKilled:", LieutenantsKilled);
        SerializeIntToStringBuilder(Builder, "OverlordsKilled:", OverlordsKilled);
        SerializeIntToStringBuilder(Builder, "MonstersKilled:", MonstersKilled);
        Builder.Append("DeathsByEntityType:");
        isFirst = true;
        for (int i = 0; i < DeathsByEntityType.GetPairCount(); i++)
        {
            if (isFirst) //don't prepend a comma
                isFirst = false;
            else
                Builder.Append(',');
            Builder.Append((int)DeathsByEntityType.GetPairByIndex(i).Key);
            Builder.Append(',').Append(DeathsByEntityType.GetPairByIndex(i).Value);
        }
        Builder.AppendLine();
        SerializeIntToStringBuilder(Builder, "TotalDeaths:", TotalDeaths);
        Builder.Append("MissionsCompletedByType:");
        isFirst = true;
        for (int i = 0; i < MissionsCompletedByType.GetPairCount(); i++)
        {
            if (isFirst) //don't prepend a comma
                isFirst = false;
            else
                Builder.Append(',');
            Builder.Append((int)MissionsCompletedByType.GetPairByIndex(i).Key);
            Builder.Append(',').Append(MissionsCompletedByType.GetPairByIndex(i).Value);
        }
        Builder.AppendLine();
        SerializeIntToStringBuilder(Builder, "MissionsCompleted:", MissionsCompleted);
        SerializeIntToStringBuilder(Builder, "SecretMissionsCompleted:", SecretMissionsCompleted);
        SerializeIntToStringBuilder(Builder, "PowerMissionsCompleted:", PowerMissionsCompleted);
        Builder.Append("HaveEnteredNodeByType:");
        isFirst = true;
        for (int i = 0; i < HaveEnteredNodeByType.GetPairCount(); i++)
        {
            if (isFirst) //don't prepend a comma
                isFirst = false;
            else
                Builder.Append(',');
            Builder.Append((int)HaveEnteredNodeByType.GetPairByIndex(i).Key);
            // Booleans go through Configuration.WriteBool, and the reader decodes them with
            // Configuration.ReadBool.
            Builder.Append(',').Append(Configuration.WriteBool(HaveEnteredNodeByType.GetPairByIndex(i).Value));
        }
        Builder.AppendLine();
        Builder.Append("HighestTierCraftedBySpellType:");
        isFirst = true;
        for (int i = 0; i < HighestTierCraftedBySpellType.GetPairCount(); i++)
        {
            if (isFirst) //don't prepend a comma
                isFirst = false;
            else
                Builder.Append(',');
            Builder.Append((int)HighestTierCraftedBySpellType.GetPairByIndex(i).Key);
            Builder.Append(',').Append(HighestTierCraftedBySpellType.GetPairByIndex(i).Value);
        }
        Builder.AppendLine();
        SerializeIntToStringBuilder(Builder, "HighestSpellTierCrafted:", HighestSpellTierCrafted);
        Builder.Append("GuardianPowerUsesByType:");
        isFirst = true;
        for (int i = 0; i < GuardianPowerUsesByType.GetPairCount(); i++)
        {
            if (isFirst) //don't prepend a comma
                isFirst = false;
            else
                Builder.Append(',');
            Builder.Append((int)GuardianPowerUsesByType.GetPairByIndex(i).Key);
            Builder.Append(',').Append(GuardianPowerUsesByType.GetPairByIndex(i).Value);
        }
        Builder.AppendLine();
        SerializeIntToStringBuilder(Builder, "StrategicGuardianPowersUsed:", StrategicGuardianPowersUsed);
        SerializeIntToStringBuilder(Builder, "BuffGuardianPowersUsed:", BuffGuardianPowersUsed);
        SerializeIntToStringBuilder(Builder, "BuildingGuardianPowersUsed:", BuildingGuardianPowersUsed);
        SerializeIntToStringBuilder(Builder, "HighestNumberOfStructuresInASettlementAtTimeOfBuilding:", HighestNumberOfStructuresInASettlementAtTimeOfBuilding);
        Builder.Append("HighestReachedSkillLevelByProfessionType:");
        isFirst = true;
        for (int i = 0; i < HighestReachedSkillLevelByProfessionType.GetPairCount(); i++)
        {
            if (isFirst) //don't prepend a comma
                isFirst = false;
            else
                Builder.Append(',');
            Builder.Append((int)HighestReachedSkillLevelByProfessionType.GetPairByIndex(i).Key);
            Builder.Append(',').Append(HighestReachedSkillLevelByProfessionType.GetPairByIndex(i).Value);
        }
        Builder.AppendLine();
        SerializeIntToStringBuilder(Builder, "HighestProfessionSkillLevelReached:", HighestProfessionSkillLevelReached);
        Builder.Append("HighestReachedRarityByEnchantType:");
        isFirst = true;
        for (int i = 0; i < HighestReachedRarityByEnchantType.GetPairCount(); i++)
        {
            if (isFirst) //don't prepend a comma
                isFirst = false;
            else
                Builder.Append(',');
            Builder.Append((int)HighestReachedRarityByEnchantType.GetPairByIndex(i).Key);
            // Both the key and the rarity are written as numbers. The reader casts each one back
            // to its enum.
            Builder.Append(',').Append((int)HighestReachedRarityByEnchantType.GetPairByIndex(i).Value);
        }
        Builder.AppendLine();
        SerializeIntToStringBuilder(Builder, "HighestEnchantRarityReached:", (int)HighestEnchantRarityReached);
        // The reader stops at any line whose name is EndOfStatisticSet and ignores the number
        // after it.
        Builder.AppendLine("EndOfStatisticSet:1"); //1 is you. for multiple players.
    }
    /// <summary>
    /// The caller passes the name with its trailing colon already included.
    /// </summary>
    void SerializeIntToStringBuilder(StringBuilder Builder, string IntName, int Int)
    {
        Builder.Append(IntName).Append(Int).AppendLine();
    }
    void SerializeIntArrayToStringBuilder(StringBuilder Builder, string ArrayName, int[] Array)
    {
        Builder.Append(ArrayName).Append(":");
        bool isFirst = true;
        for (int i = 0; i < Array.Length; i++)
        {
            if (isFirst) //don't prepend a comma
                isFirst = false;
            else
                Builder.Append(";");
            Builder.Append(i).Append(",").Append(Array[i]);
        }
        Builder.AppendLine();
    }
    void SerializeLongToStringBuilder(StringBuilder Builder, string LongName, long Long)
    {
        Builder.Append(LongName).Append(Long).AppendLine();
    }
    void SerializeLongArrayToStringBuilder(StringBuilder Builder, string ArrayName, long[] Array)
    {
        Builder.Append(ArrayName).Append(":");
        bool isFirst = true;
        for (int i = 0; i < Array.Length; i++)
        {
            if (isFirst) //don't prepend a comma
                isFirst = false;
            else
                Builder.Append(";");
            Builder.Append(i).Append(",").Append(Array[i]);
        }
        Builder.AppendLine();
    }
    /// <summary>
    /// Separates entries with semicolons and puts a comma between each key and its value. Each time
    /// is written with DateTime.ToBinary, which the reader reverses with DateTime.FromBinary.
    /// </summary>
    void SerializeIntToDateTimeDictionaryToStringBuilder(StringBuilder Builder, string ArrayName, Dictionary<AchievementType, DateTime> Dictionary)
    {
        Builder.Append(ArrayName).Append(":");
        bool isFirst = true;
        foreach (KeyValuePair<AchievementType, DateTime> kvp in Dictionary)
        {
            if (isFirst) //don't prepend a comma
                isFirst = false;
            else
                Builder.Append(";");
            Builder.Append((int)kvp.Key).Append(",").Append(kvp.Value.ToBinary().ToString());
        }
        Builder.AppendLine();
    }

    /// <summary>
    /// Advances the caller's index through the lines. On reaching the end marker it returns with
    /// the index still on that marker line, so the caller must move past it. If the lines run out
    /// first, it returns what it has read with the index equal to Lines.Length. An index of zero or
    /// less reads nothing and returns the defaults. Names with no matching case fall through the
    /// switch and are skipped.
    /// </summary>
    public static StatisticSet ReadFromStringArray(string[] Lines, ref int CurrentLineIndex, bool ShouldTrackAchievements)
    {
        // Fields missing from the text keep the constructor's values. Counters stay at zero, and
        // the creation date becomes today.
        StatisticSet returnThis = new StatisticSet(ShouldTrackAchievements); //don't want null statistic sets! let's make a default one!
        int statsVersion = 1; //it starts at 1!
        for (; CurrentLineIndex > 0 && CurrentLineIndex < Lines.Length; CurrentLineIndex++)
        {
            #region Set up the Variables
            string line = Lines[CurrentLineIndex];
            // Only the text before the first colon selects the field. Only the piece after it is
            // used as the value.
            string[] split = line.Split(':');
            string baseString = split[0];
            string valueString = split[1];
            switch (baseString)
            {
                case "EndOfStatisticSet":
                    return returnThis;
                // The set name after the begin marker is not checked.
                case "BeginningOfStatisticSet":
                    continue;
                case "StatsVersion":
                    statsVersion = Convert.ToInt32(valueString);
                    continue;
                case "YearCreated":
                    returnThis.YearCreated = Convert.ToInt32(valueString);
                    continue;
                case "DayOfYearCreated":
                    returnThis.DayOfYearCreated = Convert.ToInt32(valueString);
                    continue;
                case "SecondsPlayed":
                    returnThis.SecondsPlayed = Convert.ToInt32(valueString);
                    continue;
                case "KillsByEntityType":
                    // Reads the value as alternating key and count pairs. Example: "3,12,7,1" sets
                    // type 3 to 12 and type 7 to 1. An empty value splits into a single empty
                    // piece, so the loop never runs and the map stays empty. A trailing unpaired
                    // piece is ignored.
                    string[] split2 = valueString.Split(',');
                    for (int i = 0; i + 1 < split2.Length; i += 2) //every other one is an int, the rest of the time it's a value
                        returnThis.KillsByEntityType.SetItemForKey((GameEntityType)Convert.ToInt32(split2[i]), Convert.ToInt32(split2[i + 1]));
                    continue;
                case "MicrobossesKilled":
                    returnThis.MicrobossesKilled = Convert.ToInt32(valueString);
                    continue;
                case "MinibossesKilled":
                    returnThis.MinibossesKilled = Convert.ToInt32(valueString);
                    continue;
                case "LieutenantsKilled":
                    returnThis.LieutenantsKilled = Convert.ToInt32(valueString);
                    continue;
                case "OverlordsKilled":
                    returnThis.OverlordsKilled = Convert.ToInt32(valueString);
                    continue;
                case "MonstersKilled":
                    returnThis.MonstersKilled = Convert.ToInt32(valueString);
                    continue;
                case "DeathsByEntityType":
                    // Uses the same alternating key and value layout as the kills line, written
                    // back into the deaths map.
                    string[] split3 = valueString.Split(',');
                    for (int i = 0; i + 1 < split3.Length; i += 2) //every other one is an int, the rest of the time it's a value
                        returnThis.DeathsByEntityType.SetItemForKey((GameEntityType)Convert.ToInt32(split3[i]), Convert.ToInt32(split3[i + 1]));
                    continue;
                case "TotalDeaths":
                    returnThis.TotalDeaths = Convert.ToInt32(valueString);
                    continue;
                case "MissionsCompletedByType":
                    string[] split4 = valueString.Split(',');
                    for (int i = 0; i + 1 < split4.Length; i += 2) //every other one is an int, the rest of the time it's a value
                        returnThis.MissionsCompletedByType.SetItemForKey((MissionType)Convert.ToInt32(split4[i]), Convert.ToInt32(split4[i + 1]));
                    continue;
                case "MissionsCompleted":
                    returnThis.MissionsCompleted = Convert.ToInt32(valueString);
                    continue;
                case "SecretMissionsCompleted":
                    returnThis.SecretMissionsCompleted = Convert.ToInt32(valueString);
                    continue;
                case "PowerMissionsCompleted":
                    returnThis.PowerMissionsCompleted = Convert.ToInt32(valueString);
                    continue;
                case "HaveEnteredNodeByType":
                    string[] split5 = valueString.Split(',');
                    for (int i = 0; i + 1 < split5.Length; i += 2) //every other one is an int, the rest of the time it's a value
                        returnThis.HaveEnteredNodeByType.SetItemForKey((DungeonNodeType)Convert.ToInt32(split5[i]), Configuration.ReadBool(split5[i + 1]));
                    continue;
                case "HighestTierCraftedBySpellType":
                    string[] split6 = valueString.Split(',');
                    for (int i = 0; i + 1 < split6.Length; i += 2) //every other one is an int, the rest of the time it's a value
                        returnThis.HighestTierCraftedBySpellType.SetItemForKey((AbilityType)Convert.ToInt32(split6[i]), Convert.ToInt32(split6[i + 1]));
                    continue;
                case "HighestSpellTierCrafted":
                    returnThis.HighestSpellTierCrafted = Convert.ToInt32(valueString);
                    continue;
                case "GuardianPowerUsesByType":
                    string[] split7 = valueString.Split(',');
                    for (int i = 0; i + 1 < split7.Length; i += 2) //every other one is an int, the rest of the time it's a value
                        returnThis.GuardianPowerUsesByType.SetItemForKey((GuardianPowerType)Convert.ToInt32(split7[i]), Convert.ToInt32(split7[i + 1]));
                    continue;
                case "StrategicGuardianPowersUsed":
                    returnThis.StrategicGuardianPowersUsed = Convert.ToInt32(valueString);
                    continue;
                case "BuffGuardianPowersUsed":
                    returnThis.BuffGuardianPowersUsed = Convert.ToInt32(valueString);
                    continue;
                case "BuildingGuardianPowersUsed":
                    returnThis.BuildingGuardianPowersUsed = Convert.ToInt32(valueString);
                    continue;
                case "HighestNumberOfStructuresInASettlementAtTimeOfBuilding":
                    returnThis.HighestNumberOfStructuresInASettlementAtTimeOfBuilding = Convert.ToInt32(valueString);
                    continue;
                case "HighestReachedSkillLevelByProfessionType":
                    string[] split8 = valueString.Split(',');
                    for (int i = 0; i + 1 < split8.Length; i += 2) //every other one is an int, the rest of the time it's a value
                        returnThis.HighestReachedSkillLevelByProfessionType.SetItemForKey((GuardianPowerProfessionType)Convert.ToInt32(split8[i]), Convert.ToInt32(split8[i + 1]));
                    continue;
                case "HighestProfessionSkillLevelReached":
                    returnThis.HighestProfessionSkillLevelReached = Convert.ToInt32(valueString);
                    continue;
                case "HighestReachedRarityByEnchantType":
                    string[] split9 = valueString.Split(',');
                    for (int i = 0; i + 1 < split9.Length; i += 2) //every other one is an int, the rest of the time it's a value
                        returnThis.HighestReachedRarityByEnchantType.SetItemForKey((InventoryItemType)Convert.ToInt32(split9[i]), (EnchantRarity)Convert.ToInt32(split9[i + 1]));
                    continue;
                case "HighestEnchantRarityReached":
                    returnThis.HighestEnchantRarityReached = (EnchantRarity)Convert.ToInt32(valueString);
                    continue;
                // When this set isn't tracking achievements, its dictionary is null, so the saved
                // line is skipped and the achievements it holds aren't loaded.
                case "Achievements":
                    if(returnThis.TrackingAchievements)
                        DeserializeSemicolonDelimitedListOfCommaDelimitedPairsIntoIntToDateTimeDictionary(valueString, returnThis.Achievements);
                    continue;
            }
            #endregion Set up the Variables
        }
        return returnThis;
    }
    static void DeserializeSemicolonDelimitedListOfCommaDelimitedPairsIntoIntArray(string String, int[] Array)
    {
        string[] dictEntries = String.Split(';');
        foreach (string entry in dictEntries)
        {
            string[] nums = entry.Split(',');
            int value = Convert.ToInt32(nums[0]);
            if (value > 0 && value < Array.Length)
                Array[value] = Convert.ToInt32(nums[1]); //set the array position by the "key" value to the restored value
        }
    }
    static void DeserializeSemicolonDelimitedListOfCommaDelimitedPairsIntoLongArray(string String, long[] Array)
    {
        string[] dictEntries = String.Split(';');
        foreach (string entry in dictEntries)
        {
            string[] nums = entry.Split(',');
            int value = Convert.ToInt32(nums[0]);
            if (value > 0 && value < Array.Length)
                Array[value] = Convert.ToInt64(nums[1]); //set the array position by the "key" value to the restored value
        }
    }
    /// <summary>
    /// Assigns by key, so a repeated achievement in the text keeps the last time given. Each value
    /// is the DateTime.ToBinary form and is turned back into a DateTime with FromBinary.
    /// </summary>
    static void DeserializeSemicolonDelimitedListOfCommaDelimitedPairsIntoIntToDateTimeDictionary(string String, Dictionary<AchievementType, DateTime> Dictionary)
    {
        string[] dictEntries = String.Split(';');
        foreach (string entry in dictEntries)
        {
            string[] nums = entry.Split(',');
            int orientationNumber = Convert.ToInt32(nums[0]);
            long ticks = Convert.ToInt64(nums[1]);
            Dictionary[(AchievementType)orientationNumber] = DateTime.FromBinary(ticks);
        }
    }
    #endregion Save/Load Serialization
}
