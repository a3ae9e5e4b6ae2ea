/// <summary>
/// Lists the outcomes an ability use can report: Unknown, Success, and a long run of specific
/// failure or stop reasons. No member sets an explicit value, so each takes the next integer from
/// zero. That gives 144 members numbered 0 through 143, with Unknown at 0, Success at 1 and the
/// last member at 143. Because default(AbilityUseResultType) is Unknown, a result that was never
/// set does not read as Success.
/// </summary>
public enum AbilityUseResultType {
    /// <summary>
    /// Being zero, this is the value of any field or array element of this type that was never
    /// assigned, so it is distinct from both Success and every failure.
    /// </summary>
    Unknown,

    /// <summary>
    /// Value 1; a result reads as successful only by comparing with this member, since zero is
    /// Unknown rather than success.
    /// </summary>
    Success,

    /// <summary>
    /// From here to the end the members sit on consecutive values with no gaps, so each value is
    /// its position counting from zero: this one is 2, DeferExecution is 11 and the last member is
    /// 143.
    /// </summary>
    FailedDueToCooldownNotFinished,
    FailedDueToMissingItem,
    RequiredConditionMissing,
    SpawnFromItemAbilityFailedDueToNullItemOrItemWithInsufficientInventory,
    TargetMissing,
    UserMissingOrIsWrongEntityType,
    FailedDueToInsufficientCharge,
    FailedDueInappropriateUsingEntityForManaCostingItem,
    UnspecifiedErrorTypeThatShouldBeReplacedWithSomethingReal,
    /// <summary>
    /// Not every member other than Success is named as a failure: this one,
    /// StoppedExecutionDueToReferencedChunkNotBeingRelevantToLocalProcess and
    /// NotSupposedToFinishExecution carry no Failed prefix, so the prefix alone does not separate
    /// failures from other outcomes.
    /// </summary>
    DeferExecution,
    FailedDueToUsingEntityNotHavingValidChunkOrChunkNotHavingValidRegionOrChunkNotBeingGroundLevel,
    FailedDueToNotBeingAbleToFindTargetDungeonNode,
    FailedDueToNotBeingAbleToFindTargetChunkMetadata,
    FailedDueToNotBeingAbleToFindTargetChunk,
    FailedDueToNoRoomToSpawnNewEntity,
    FailedDueToAbilityBeingTooLowLevelForTheChunk,
    FailedDueToUsingEntityHavingNoCorrespondingPlayerAccount,
    FailedDueToUsingEntityNotBeingOnWorldMap,
    /// <summary>
    /// These four members differ only by their numeric suffix and hold values 20 through 23; the
    /// enum itself gives no other distinction between them.
    /// </summary>
    FailedDueToIneligibleUsingEntity,
    FailedDueToIneligibleUsingEntity2,
    FailedDueToIneligibleUsingEntity3,
    FailedDueToIneligibleUsingEntity4,
    FailedDueToNotBeingAbleToFindTargetRegion,
    StoppedExecutionDueToReferencedChunkNotBeingRelevantToLocalProcess,
    FailedDueToChunkNotGeneratedAndUnexploredDoorsLocked,
    NotSupposedToFinishExecution,
    FailedDueToTargetPointInvalid,
    FailedDueToEntityHasAlreadyDoneSecondaryJumpSinceLastTouchingGround,
    FailedDueToUsingEntityIneligibleToTransplantGlyph,
    FailedDueToNotBeingAbleToFindNPC,
    FailedDueToUsingEntityAlreadyAtMaximumHealth,
    FailedDueToUsingEntityAlreadyAtMaximumMana,
    FailedDueToTargetSettlementAlreadyHavingMoreThanZeroNPCs,
    FailedDueToTargetRegionHasNoSettlement,
    FailedDueToMissingTargetEntity,
    FailedDueToUnauthorizedDevCommand,
    FailedDueToMissingPlayerAccount,
    FailedDueToIneligibleTargetEntity,
    FailedDueToUsingEntityNotStandardSizeHuman,
    FailedDueToBlankCraftingOrder,
    FailedDueToCraftingOrderMissingProfessionType,
    FailedDueToSpawnerAlreadyAtCapacity,
    FailedDueToBeingSuppressed,
    FailedDueToSelectingNoneAsEntityTypeToSpawn,
    FailedDueToPlayerBeingOnBlacklistOrNotOnWhitelist,
    FailedDueToNotBeingAbleToFindRegionForNPC,
    FailedDueToNotBeingAbleToFindTargetMacrogameLocation,
    FailedDueToDeathAlreadyProcessedByServer,
    ExceptionOccurredDoNotEchoUnderAnyCircumstances,
    FailedDueToSettlementHasNullCityData,
    /// <summary>
    /// Removing this member would shift every later member down by one, changing the integer stored
    /// for each of them; this one holds 52.
    /// </summary>
    Unused,
    FailedDueToCityCannotPerformTask,
    FailedDueToTargetRegionAlreadyScouted,
    /// <summary>
    /// Holds 55; the same renumbering rule applies, so deleting it lowers every member after it by
    /// one.
    /// </summary>
    Unused2,
    FailedDueToTargetRegionHavingNoVortexPylon,
    FailedDueToTargetRegionHavingNoRescuableNPC,
    FailedDueToRescuingNPCNotHavingRegionToBringTargetBackTo,
    FailedDueToNotBeingAbleToFindTargetTacticalUnit,
    FailedDueToTargetTacticalUnitNotHavingListOfDemands,
    FailedDueToCityDataNotHavingParentSettlementData,
    FailedDueToParentSettlementNotHavingRegion,
    FailedDueToSpecifiedNPCNotExistingInSpecifiedSettlement,
    FailedDueToNoStructureAtTargetPointInCity,
    /// <summary>
    /// Holds 65 and starts a run of members prefixed CityMap_ or StrategyMap_, interleaved rather
    /// than grouped, which ends just before FailedDueToNotBeingAbleToFindTargetDungeon at 90.
    /// </summary>
    CityMap_ThatLocationAlreadyHasAStructure,
    CityMap_NotEnoughRoomAtThatLocationForThatStructure,
    StrategyMap_NoNPCSelected,
    StrategyMap_NPCIsDead,
    StrategyMap_NotEnoughTimeUnitsEvenForPartial,
    StrategyMap_NotEnoughTimeUnits,
    CityMap_ThatObjectCannotBeDemolished,
    CityMap_ThatStructureCannotBeUpgraded,
    CityMap_ThatCharacterIsAlreadyAssignedToThatStructure,
    CityMap_NoMoreCharactersCanBeAssignedToThatStructure,
    StrategyMap_ThatRegionHasAlreadyBeenScouted,
    StrategyMap_ThatRegionCannotBeScoutedBecauseItIsNotTheScoutingNPCsRegionOrARegionAdjacentToAnotherScoutedRegion,
    StrategyMap_ThatRegionAlreadyHasAWindShelter,
    StrategyMap_ThatRegionDoesNotHaveASuitableSiteForAWindShelter,
    StrategyMap_ThatRegionDoesNotHaveAnyNodes,
    StrategyMap_ThatNodeHasAlreadyBeenLinked,
    StrategyMap_YouMustDestroyTheMonstersGuardingTheNodeBeforeYouCanLinkIt,
    StrategyMap_ThatNodeIsAlreadyNotLinked,
    StrategyMap_ThatRegionDoesNotHaveAnyPylons,
    StrategyMap_ThatPylonHasAlreadyBeenDestroyed,
    StrategyMap_ThatRegionHasNotBeenScoutedYet,
    StrategyMap_ThereAreNoCharactersInThatRegionToMigrate,
    StrategyMap_ThisSettlementDoesNotHaveEnoughFoodProductionToMigrateAnotherNPC,
    StrategyMap_ThereAreNoRampagingMonstersWithDemandsInThatRegion,
    StrategyMap_ThisCityDoesNotHaveEnoughResourcesToPayOffTheseRampagingMonsters,
    FailedDueToNotBeingAbleToFindTargetDungeon,
    FailedDueToNotBeingAbleToFindOriginSlotItem,
    FailedDueToExpectedItemBeingNull,
    FailedDueToOriginSlotItemNotMatchingExpectedOriginItem,
    FailedDueToOriginSlotNotHavingExpectedQuantity,
    FailedDueToTargetSlotItemNotMatchingExpectedTargetItem,
    FailedDueToTargetSlotQuantityNotMatchingExpectedTargetItemQuantity,
    FailedDueToMissingCharacterInstanceSubDataOnUsingEntity,
    FailedDueToNotEnoughUpgradeStones,
    FailedDueToCharacterNotBeingInSettlement,
    FailedDueToNotBeingAbleToFindTargetMission,
    FailedDueToContinentAlreadyHavingActiveMission,
    FailedDueToTargetMissionNotBeingTheActiveOne,
    FailedDueToCannotWarpFromInsideMissionArea,
    FailedDueToCannotAbandonMissionWhenConnectedPlayersAreInTheMissionArea,
    FailedDueToSpellNotUnlockedOnContinent,
    FailedDueToContinentSettlementAlreadyHasThatTypeOfStructure,
    FailedDueToContinentSettlementStockpileDoesNotContainEnoughOfThatResource,
    FailedDueToInvalidGuardianPowerType,
    FailedDueToNotBeingAbleToFindTargetContinent,
    FailedDueToContinentSettlementDoesNotContainAnyGuardianPowerScrollsOfThatType,
    FailedDueToPresenceOfPreventingCondition,
    FailedDueToNoTargetEntityType,
    FailedDueToInvalidUnlockType,
    FailedDueToNoNPCCapableOfThatGuardianPower,
    FailedDueToTargetRegionAlreadyHasAvailableMission,
    FailedDueToTargetRegionCannotHaveMacrogameLocations,
    FailedDueToTargetRegionCannotHaveHumanUsableSites,
    FailedDueToTargetRegionNotHavingAnyEligibleRareCommodities,
    FailedDueToTargetRegionBeingHostileTerrainAndMissionTypeNotAllowedInHostileTerrain,
    FailedDueToTargetRegionBeingWaterTerrainAndMissionTypeNotAllowedInWaterTerrain,
    FailedDueToTargetRegionAlreadyHasHumanUsableSite,
    FailedDueToTargetRegionHavingMacrogameLocationThatDoesNotAllowSeedingOfMissions,
    FailedDueToInvalidEquipmentSlot,
    FailedDueToItemDoesNotMatchEquipmentSlot,
    FailedDueToLackOfNearbyWarpGate,
    FailedDueToMaximumUpgradesAlradyApplied,
    FailedDueToNewWindSheltersCanOnlyBeConstructedInAStormyRegion,
    FailedDueToNewWindSheltersCanOnlyBeConstructedAdjacentToANonStormyRegion,
    FailedDueToNoSurvivorsCanEverBeInThatRegion,
    FailedDueToNotBeingAbleToFindTargetRegionInteriorData,
    FailedDueToTargetChunkAlreadyHasASecretMission,
    FailedDueToTargetRegionNotOfEligibleType,
    FailedDueToTargetRegionAlreadyHasAMacrogameLocation,
    SpawnFromItemAbilityFailedDueToCannotFindPlaceToPutNewEntity,
    FailedDueToMissionTypeNotYetUnlocked,
    FailedDueToTargetRegionNotBeingEligibleForWorldMapMissionsUntilRelevantGameplayMechanicUnlocked,
    FailedDueToMayNotExecuteTargetedGuardianPowerInPortRegion,
    FailedDueToNotBeingAbleToFindTargetTile,
    FailedDueToTargetRegionNotHavingAnIcePiratePatrolShip,
    FailedDueToMissingTargetChunk,
    FailedDueToThatContinentWideEffectAlreadyBeingPresent,
    FailedDueToPlayerNotHavingPermission,
    /// <summary>
    /// Last member, value 143; appending new members after it means no existing member's integer
    /// changes, which matters wherever these values are saved or sent as numbers.
    /// </summary>
    FailedDueToNoneOfTheMissionsThisPowerCanGeneratedBeingEligibleForSpawningHere
}
