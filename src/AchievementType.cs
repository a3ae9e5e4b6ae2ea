using System;
using Zenmevel.Universal;

    /// <summary>
    /// Members have no explicit numbers, so each value is its position: None is 0 and
    /// KillOverlord_1 is 1. Inserting, removing or reordering a member renumbers everything after
    /// it. Add new achievements only directly above Length.
    /// </summary>
    public enum AchievementType
    {
        /// <summary>
        /// Zero value, which is also what a default or uninitialized AchievementType holds. It is
        /// not a real achievement.
        /// </summary>
        None,

        KillOverlord_1,
        KillOverlord_2,
        KillOverlord_3,
        KillMiniboss_1,
        KillMiniboss_10,
        KillMiniboss_100,
        KillMonster_1,
        KillMonster_100,
        KillMonster_1000,
        KillMonster_10000,

        CompleteMission_1,
        CompleteMission_10,
        CompleteMission_30,
        CompleteMission_50,
        CompleteMission_100,
        CompleteMission_300,
        CompleteMission_500,
        CompleteSecretMission,
        CompletePowerMission,

        CompleteMission_StealthAssassinationInterior,
        CompleteMission_StealthAssassinationUnderground,
        MasterMission_StealthAssassination,
        CompleteMission_BuildWindShelter,
        MasterMission_BuildWindShelter,
        CompleteMission_RescueNPCInterior,
        CompleteMission_RescueNPCUnderground,
        MasterMission_RescueNPC,
        CompleteMission_BossTower,
        MasterMission_BossTower,
        CompleteMission_Battleground,
        MasterMission_Battleground,
        CompleteMission_BossGangInterior,
        CompleteMission_BossGangUnderground,
        MasterMission_BossGang,
        CompleteMission_LavaEscapeInterior,
        CompleteMission_LavaEscapeUnderground,
        MasterMission_LavaEscape,
        CompleteMission_UmbraVortexUnderground,
        MasterMission_UmbraVortex,
        CompleteMission_SurfaceSupplyDepotMeteorStormMission,
        MasterMission_SurfaceSupplyDepotMeteorStorm,
        CompleteMission_FixTheAnachronismsInterior,
        CompleteMission_FixTheAnachronismsUnderground,
        MasterMission_FixTheAnachronisms,
        CompleteMission_JourneyToPerfectionSurface,
        CompleteMission_JourneyToPerfectionInterior,
        CompleteMission_JourneyToPerfectionUnderground,
        MasterMission_JourneyToPerfection,


        /// <summary>
        /// From here on the values depend on the count of every member above, so the groups above
        /// must not be shortened or reordered.
        /// </summary>
        VisitASettlement,
        //The spell crafting starts at 50; 50 here doesn't differentiate between different spells - note that even proliferation spells are considered different spells
        //but if you craft two of the same (if you can, without duping or whatever), it'd be the same tier, and not give you a new achievement
        CraftASpellOfTier_1,
        CraftASpellOfTier_2,
        CraftASpellOfTier_3,
        CraftASpellOfTier_4,
        CraftASpellOfTier_5,
        UseGuardianStrategicPower,
        UseGuardianBuffPowerOfTier_1,
        UseGuardianBuffPowerOfTier_5,
        UseGuardianBuildingPower,
        BuildSettlementToStructureCount_10,
        BuildSettlementToStructureCount_20,
        BuildSettlementToStructureCount_30,
        RaiseNPCToSkillLevel2,
        RaiseNPCToSkillLevel3,
        RaiseNPCToSkillLevel4,
        RaiseNPCToSkillLevel5,
        RaiseLumbermancerToSkillLevel5,
        RaiseStonebinderToSkillLevel5,
        RaiseAquaurgistToSkillLevel5,
        RaiseApothekineticistToSkillLevel5,
        RaiseForgicianToSkillLevel5,
        RaiseTechnozoologistToSkillLevel5,

        KillLieutenant_1,
        KillLieutenant_3,
        KillLieutenant_5,

        GetEnchantOfRarity_Uncommon,
        GetEnchantOfRarity_Rare, 
        GetEnchantOfRarity_Epic, 
        GetEnchantOfRarity_Legendary, 
        /// <summary>
        /// Each legendary-enchant member needs its own slot, so a new enchant gets a new member
        /// above Length rather than reusing one.
        /// </summary>
        GetLegendaryEnchant_JumpIncreasingEnchant, // Boost Your Up Jump Speed by 25% and Max Up Jump Velocity by 20% This also improves your Double Jump Enchant!
        GetLegendaryEnchant_MovementIncreasingEnchant, // Increase Left/Right Move Speed by 40% This also improves Stone Legs Enchant!
        GetLegendaryEnchant_OutgoingDamageIncreasingEnchant, // Increase ALL outgoing damage by 10% This also improves See the Enemy, Illuminator, Reverbation, and Aerial Reverbation Enchants!
        GetLegendaryEnchant_ManaCostReducingEnchant, // Reduce ALL mana costs by 7% This also improves Almost Embedded and Superconducting Element Enchants!
        GetLegendaryEnchant_ShotSpeedIncreasingEnchant, // Boost projectile speed by 30% for any projectile weapon
        GetLegendaryEnchant_CooldownDecreasingEnchant, // Reduce ALL cooldowns by 10%
        GetLegendaryEnchant_IncomingDamageDecreasingEnchant, // Reduce incoming damage by 15% This also improves Skin Like Steel Enchant or Resilient Fur Enchant!
        GetLegendaryEnchant_OutgoingRedFireDamageIncreasingEnchant, // Increase Fire Element outgoing damage by 40% This also improves Lapilli Enchant!
        GetLegendaryEnchant_OutgoingGreenEarthDamageIncreasingEnchant, // Increase Earth Element outgoing damage by 40% This also improves Planet's Friend Enchant!
        GetLegendaryEnchant_OutgoingBlueWaterDamageIncreasingEnchant, // Increase Water Element outgoing damage by 40% This also improves Water Breather Enchant!
        GetLegendaryEnchant_OutgoingYellowAirDamageIncreasingEnchant, // Increase Air Element outgoing damage by 40% This also improves Minor Cloak of Shadows Enchant!
        GetLegendaryEnchant_OutgoingWhiteLightDamageIncreasingEnchant, // Increase Light Element outgoing damage by 40% This also improves Major Cloak of Shadows Enchant!
        GetLegendaryEnchant_OutgoingPurpleEntropyDamageIncreasingEnchant, // Increase Entropy Element outgoing damage by 40% This also improves Metaconducting Element Enchant!
        GetLegendaryEnchant_AcidGillsEnchant, // Become able to breathe in Toxic Ooze for as long as you have this enchant. This also gives you rapid mana regen in Toxic Ooze!
        GetLegendaryEnchant_FeatherweightEnchant, // Gain the ability to slow your fall when you are falling and pressing the 'up' button Your falling speed while using this ability is significantly reduced in Low-G worlds, similar to when you are in liquid
        GetLegendaryEnchant_StoneLegsEnchant, // Reduce knockback by 85% This also reduces the time you are frozen in place by 25%, causes you to knock things back harder, and increases your Left/Right Move Speed by 10%!
        GetLegendaryEnchant_MinorCloakOfShadowsEnchant, // Become 25% harder to see This also gives you 5 Free Stealth Strikes created when you are created / when you enter a new region
        GetLegendaryEnchant_PowerslideEnchant, // On reaching the maximum speed to the right or left, hitting the 'move left/right' button will propel you in that direction
        GetLegendaryEnchant_DoubleJumpEnchant, // Press "up" an additional time in mid-air to generate an additional jump! This also boosts your Initial and Max Up Velocities by 25%!
        GetLegendaryEnchant_TripleJumpEnchant, // Press "up" two additional times in mid-air to generate additional jumps! This also boosts your Initial and Max Up Velocities by 25%!
        GetLegendaryEnchant_RisktakerEnchant, // Increase ALL damage by 20% when below 30% health This also reduces damage by 10% when above 80% health

        /// <summary>
        /// Death-count milestones: the suffix is the number of deaths needed.
        /// </summary>
        Die_1,
        Die_5,
        Die_25,
        Die_50,
        Die_100,

        /// <summary>
        /// Count of the members above, so it can size arrays or bound loops. It is not an
        /// achievement and must stay last.
        /// </summary>
        Length
    }
