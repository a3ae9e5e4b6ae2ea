using System;
using System.Collections.Generic;

/// <summary>
/// One use-able ability: its type, and for abilities that come from an inventory item (scrolls,
/// gems, deployables, crests) the item that grants it. Abilities travel inside QueuedAbilityUse and
/// run through TryExecute on every process that handles the use.
/// </summary>
public class Ability
{
    public readonly AbilityTypeData TypeData;
    public InventoryItem RelatedItem = null;

    private Ability( AbilityTypeData TypeData )
    {
        this.TypeData = TypeData;
    }

    public static Ability Create( AbilityType AbilityType )
    {
        return new Ability( AbilityTypeData.Lookup[ (int)AbilityType ] );
    }

    public static Ability CreateItemRelated( AbilityType AbilityType, InventoryItem RelatedItem )
    {
        Ability result = Create( AbilityType );
        result.RelatedItem = RelatedItem;
        return result;
    }

    /// <summary>
    /// Scrolls and ability objects carry a general ability type (UseSpellScroll and the like); what
    /// they actually do is the ability their item can perform.
    /// </summary>
    public AbilityTypeData GetEffectiveTypeData()
    {
        if ( RelatedItem != null && RelatedItem.CanBeUsedToPerformAbility != AbilityType.None )
        {
            switch ( TypeData.BaseType )
            {
                case AbilityType.UseSpellScroll:
                case AbilityType.UseInfiniteAbilityObject:
                case AbilityType.UseSingleUseAbilityObject:
                    return AbilityTypeData.Lookup[ (int)RelatedItem.CanBeUsedToPerformAbility ];
            }
        }
        return TypeData;
    }

    public AbilityMultiplayerModelType GetEffectiveMultiplayerModelType()
    {
        return GetEffectiveTypeData().MultiplayerModelType;
    }

    /// <summary>
    /// Same type and the same item (or both without one), for resend thresholds.
    /// </summary>
    public bool GetIsSameAbilityAs( Ability Other )
    {
        if ( Other == null || Other.TypeData != this.TypeData )
            return false;
        if ( this.RelatedItem == null || Other.RelatedItem == null )
            return this.RelatedItem == Other.RelatedItem;
        return this.RelatedItem.GetIsSameItemAs( Other.RelatedItem, false );
    }

    /// <summary>
    /// Item-granted abilities need at least one of their item in the inventory. Result may be null;
    /// when given and generated here, a missing item is recorded in it.
    /// </summary>
    public bool CanGetNecessaryItemsFrom( Inventory Inventory, AbilityUseResult Result )
    {
        if ( RelatedItem == null )
            return true;
        if ( Inventory != null && Inventory.GetAmountOfItem( RelatedItem ) > 0 )
            return true;
        if ( Result != null && Result.IsBeingGeneratedByThisProcess )
            Result.ResultType = AbilityUseResultType.FailedDueToMissingItem;
        return false;
    }

    /// <summary>
    /// Only player characters pay mana; monsters and objects use their abilities freely.
    /// </summary>
    public bool CanGetNeccessaryManaFrom( GameEntity UsingEntity )
    {
        return UsingEntity == null || UsingEntity.CurrentMana >= GetManaCostFor( UsingEntity );
    }

    private int GetManaCostFor( GameEntity UsingEntity )
    {
        if ( UsingEntity == null || UsingEntity.PlayerCharacterInstanceSubData == null )
            return 0;
        AbilityTypeData data = GetEffectiveTypeData();
        return data.GetManaCost( data.GetTierOnContinent( UsingEntity ), false, UsingEntity );
    }

    /// <summary>
    /// Abilities that use up their item: scrolls, single-use objects, grow gems and deployables.
    /// Infinite objects, spell gems and crests stay in the inventory, and so do upgrade stones,
    /// which are spent by the upgrade they are used for.
    /// </summary>
    private bool GetConsumesRelatedItem()
    {
        if ( RelatedItem == null || RelatedItem.CanBeUsedToPerformAbility == AbilityType.UpgradeStone )
            return false;
        switch ( RelatedItem.TypeData.Type )
        {
            case InventoryItemType.SpellScroll:
            case InventoryItemType.SingleUseAbilityObject:
            case InventoryItemType.GrowGem:
            case InventoryItemType.DeployableItem:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// The process that generates the result checks whether the ability may run and records the
    /// outcome in Result; every process then plays back the same consequences, the others taking
    /// spawned entities and damage numbers from Result instead of rolling their own.
    /// </summary>
    public AbilityUseResultType TryExecute( GameEntity UsingEntity, GameEntity TargetEntity, QueuedAbilityUse Use, AbilityUseResult Result )
    {
        AbilityTypeData data = GetEffectiveTypeData();
        if ( Result.IsBeingGeneratedByThisProcess )
        {
            AbilityUseResultType failure = GetFailureTypeOrUnknown( UsingEntity, data );
            if ( failure != AbilityUseResultType.Unknown )
            {
                Result.ResultType = failure;
                return failure;
            }
            Result.ResultType = AbilityUseResultType.Success;
        }
        else if ( Result.ResultType != AbilityUseResultType.Success )
            return Result.ResultType;

        if ( UsingEntity != null )
        {
            if ( UsingEntity.ActorInstanceSubData != null )
                UsingEntity.StartCooldownFor( this, 1f );
            int manaCost = GetManaCostFor( UsingEntity );
            if ( manaCost > 0 )
                UsingEntity.AddToMana( -manaCost );
            if ( GetConsumesRelatedItem() )
                UsingEntity.RemoveOneOfThisItemFromInventory( RelatedItem );
            if ( UsingEntity.PlayerCharacterInstanceSubData != null && data.CountsAsAbilityThatKeepsTheWorldClockGoingIfUsedByPlayerEntity )
                Game.Instance.SecondsSinceProcessHasProcessedAnAbilityThatKeepsTheWorldClockGoing = 0;
        }

        if ( !TryExecuteSpecificAbility( data, UsingEntity, TargetEntity, Use, Result ) )
            ExecuteStandardAbility( data, UsingEntity, TargetEntity, Use, Result );
        if ( UsingEntity != null && ( data.SelfDestructsUserImmediately || data.SelfDestructsUserNonImmediately ) )
            UsingEntity.ProcessFirstStageOfRemoval( new RemovalData( UsingEntity, data.ShouldShowExplosionsAndAllowDropsOnDeath, false ), data.SelfDestructsUserImmediately );
        return Result.ResultType;
    }

    private AbilityUseResultType GetFailureTypeOrUnknown( GameEntity UsingEntity, AbilityTypeData Data )
    {
        if ( UsingEntity == null )
            return AbilityUseResultType.Unknown;
        if ( UsingEntity.ActorInstanceSubData != null && UsingEntity.GetIsStillOnCooldown( this ) )
            return AbilityUseResultType.FailedDueToCooldownNotFinished;
        if ( !CanGetNecessaryItemsFrom( UsingEntity.Inventory, null ) )
            return AbilityUseResultType.FailedDueToMissingItem;
        if ( !CanGetNeccessaryManaFrom( UsingEntity ) )
            return AbilityUseResultType.FailedDueToInsufficientCharge;
        if ( Data.PreventedByConditionTypes != null )
        {
            for ( int i = 0; i < Data.PreventedByConditionTypes.Count; i++ )
            {
                if ( UsingEntity.GetHasCondition( Data.PreventedByConditionTypes[ i ] ) )
                    return AbilityUseResultType.FailedDueToPresenceOfPreventingCondition;
            }
        }
        return AbilityUseResultType.Unknown;
    }

    /// <summary>
    /// Abilities whose work is a call to an existing method of the entity or its inventory. Returns
    /// false for every other ability, which then runs as a standard one.
    /// </summary>
    private bool TryExecuteSpecificAbility( AbilityTypeData Data, GameEntity UsingEntity, GameEntity TargetEntity, QueuedAbilityUse Use, AbilityUseResult Result )
    {
        switch ( Data.BaseType )
        {
            case AbilityType.ProcessChunkSwitch:
                if ( UsingEntity == null )
                    return true;
                Chunk chunk = Use.TargetChunkID < 0 ? null : World.Instance.GetChunkByPrimaryKeyID( Use.TargetChunkID, Use.TargetRegionID, true );
                UsingEntity.ActuallyPerformSwitchToChunk( chunk, Use.TargetPoint, Result );
                if ( chunk != null && chunk.Metadata != null )
                    chunk.Region.ScoutFromChunk( chunk.Metadata.DungeonNode, Result );
                return true;
            case AbilityType.SwapItemsInSlots:
                if ( UsingEntity != null && UsingEntity.Inventory != null )
                    UsingEntity.Inventory.SwapUsableItemSlots( Use.OriginPoint, Use.TargetPoint, Use.InsertNewInventorySlotRowAtIndex, Use.InventoryMode, UsingEntity, Result );
                return true;
            case AbilityType.DropItemFromSlot:
                if ( UsingEntity != null && UsingEntity.Inventory != null )
                    UsingEntity.Inventory.DropItemFromSlot( Use.OriginPoint, Use.InventoryMode, Use.Magnitude, UsingEntity, Result );
                return true;
            case AbilityType.GetAllItemsFromContainer:
                if ( UsingEntity != null && TargetEntity != null )
                {
                    GameEntityTypeActorSubData container = TargetEntity.TypeData.ActorSubData;
                    if ( TargetEntity.TransferAllInventoryTo( UsingEntity, UsingEntity == Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity, UsingEntity.GetEffectiveEntityName(),
                        container != null && container.InventoryCanNeverBeReduced, container != null && container.UsesEitherWhitelistOrBlacklistForPickup, false ) )
                        TargetEntity.ProcessFirstStageOfRemoval( new RemovalData( TargetEntity, false, false ), true );
                    PlayerAccount taker = UsingEntity.GetAssociatedPlayerAccount();
                    if ( taker != null && container != null )
                        TargetEntity.AddPlayerIDToBlacklistOrRemoveFromWhitelistIfApplicable( taker.PlayerPrimaryKeyID );
                }
                return true;
            case AbilityType.SwapItemFromEquipmentSlotToOrFromInventorySlot:
                if ( UsingEntity != null && UsingEntity.Inventory != null && UsingEntity.CharacterInstanceSubData != null )
                {
                    InventorySlot slot = UsingEntity.Inventory.GetSlotAtPoint( Use.InventoryMode, Use.TargetPoint );
                    InventoryItem toEquip = slot == null || slot.Item == null ? null : UsingEntity.RemoveOneOfThisItemFromInventory( slot.Item, slot );
                    if ( toEquip == null )
                        UsingEntity.RemoveItemInSlot( Use.TargetEquipmentSlot, true );
                    else
                        UsingEntity.EquipItemInSlot( toEquip, Use.TargetEquipmentSlot );
                }
                return true;
            case AbilityType.UnequipItemIntoInventory:
                if ( UsingEntity != null )
                    UsingEntity.RemoveItemInSlot( Use.TargetEquipmentSlot, true );
                return true;
            case AbilityType.MinorHealFromAttractiveDrop:
            case AbilityType.MinorHealFromAttractiveDrop_HealingNonPlayerEntity:
                if ( UsingEntity != null && TargetEntity != null && !TargetEntity.ToBeRemovedAfterShrinks && !TargetEntity.DoNotSetDirectly_ToBeRemovedNow )
                {
                    UsingEntity.AddToStamina( Data.GetEffectiveAttackStrengthForEntity( UsingEntity, -1 ) );
                    TargetEntity.ProcessFirstStageOfRemoval( new RemovalData( TargetEntity, false, false ), true );
                }
                return true;
            case AbilityType.PerformCraft:
                if ( UsingEntity != null && Use.AbilityTypeToCraft != AbilityType.None )
                {
                    AbilityTypeData toCraft = AbilityTypeData.Lookup[ (int)Use.AbilityTypeToCraft ];
                    int currentTier = toCraft.GetTierOnContinent( UsingEntity );
                    if ( toCraft.PerformCraftBy( UsingEntity, ( currentTier < 0 ? 0 : currentTier ) + 1 ) && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer
                        && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == UsingEntity )
                        StatisticSet.RecordSpellCrafted( toCraft.RawType, toCraft.GetTierOnContinent( UsingEntity ) );
                }
                return true;
            case AbilityType.UpdateWorldTime:
                if ( Result.IsBeingGeneratedByThisProcess )
                    Result.NewWorldTimeInSeconds = World.Instance.WorldSecondForDateTimePurposes;
                else
                    World.Instance.WorldSecondForDateTimePurposes = Result.NewWorldTimeInSeconds;
                return true;
            case AbilityType.PlayExitCrossChunkEffectFromMainMenu:
                Game.Instance.QueuedCrossChunkEffects.Add( new CrossChunkEffect( null, false ) );
                return true;
            case AbilityType.QuitGame:
                Game.QuitGameAndTransitionToMainMenu();
                return true;
            case AbilityType.QuitGameAndExitToOS:
                Game.Instance.ForceClose();
                return true;
            case AbilityType.SetDifficultyLevels:
                World.Instance.CombatDifficulty = (CombatDifficultyLevel)Use.TargetPoint.X;
                World.Instance.PlatformingDifficulty = (PlatformingDifficultyLevel)Use.TargetPoint.Y;
                return true;
            case AbilityType.StopUsingOngoingCondition:
                if ( UsingEntity != null )
                    UsingEntity.RemoveAnyInstancesOfCondition( Use.OngoingConditionTypeToRemove );
                return true;
            case AbilityType.AddJustEnteredChunkInvincibility:
            case AbilityType.AddJustEnteredChunkInvincibilityWithCooldown:
                if ( UsingEntity != null && !UsingEntity.GetHasCondition( OngoingConditionType.JustEnteredChunkInvincibility ) )
                    UsingEntity.AddOngoingCondition( OngoingCondition.Create( OngoingConditionType.JustEnteredChunkInvincibility ) );
                return true;
            case AbilityType.RemoveJustEnteredChunkInvincibilityFromPlayerEntity:
            case AbilityType.RemoveInvincibilityFromNonPlayerEntity:
                if ( UsingEntity != null )
                    UsingEntity.RemoveAnyInstancesOfCondition( OngoingConditionType.JustEnteredChunkInvincibility );
                return true;
            case AbilityType.SelfDestructImmediatelyFromTimeToLiveExpiration:
            case AbilityType.SelfDestructNonImmediately:
                if ( UsingEntity != null )
                    UsingEntity.ProcessFirstStageOfRemoval( new RemovalData( UsingEntity, true, false ), Data.BaseType == AbilityType.SelfDestructImmediatelyFromTimeToLiveExpiration );
                return true;
            case AbilityType.Macrogame_ProcessPreDeathConsequences:
                if ( UsingEntity != null && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == UsingEntity )
                    StatisticSet.RecordDeath( UsingEntity.TypeData.Type );
                if ( UsingEntity != null )
                    World.Instance.ProcessNPCDeath( UsingEntity.PrimaryKeyID, Result );
                if ( UsingEntity != null && UsingEntity.ActorInstanceSubData != null && UsingEntity.PlayerCharacterInstanceSubData != null )
                    UsingEntity.ActorEntityOnly_CheckForSpawnVengefulGhost( Result );
                if ( UsingEntity != null && UsingEntity.TypeData.ActorSubData != null && UsingEntity.TypeData.ActorSubData.OnlyMetamorphOnDeathIfControlledByPlayer
                    && World.Instance.GetPlayerControllingEntity( UsingEntity ) != null )
                    UsingEntity.PlayerEntityOnlyMetamorphoseInto( UsingEntity.TypeData.ActorSubData.MetamorphosesIntoOnDeath, true, false, false, false, Result );
                return true;
            case AbilityType.ProcessDeathInChunkConsequences:
                if ( UsingEntity != null )
                {
                    UsingEntity.SecondsSinceDeathByProcessedByServer = 0f;
                    UsingEntity.CheckForDroppingItemsOnDeath( Result );
                    if ( UsingEntity.ActorInstanceSubData != null && UsingEntity.PlayerCharacterInstanceSubData == null )
                        UsingEntity.ActorEntityOnly_CheckForSpawnVengefulGhost( Result );
                    if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && UsingEntity.HasBeenDamagedByAnyPlayerSim && UsingEntity.CurrentStamina <= 0 && UsingEntity.TypeData.ActorSubData != null
                        && UsingEntity.TypeData.ActorSubData.MonsterScale > MonsterScale.None && UsingEntity.GetIsHostileTo( AttackStance.IAmOnThePlayerTeam ) )
                        StatisticSet.RecordKill( UsingEntity.TypeData.Type, UsingEntity.CharacterInstanceSubData == null ? BossType.None : UsingEntity.CharacterInstanceSubData.BossType );
                }
                return true;
            case AbilityType.StartNewCharacterSelection:
                OfferNewCharacters( UsingEntity, Result );
                return true;
            case AbilityType.SelectNewCharacter:
                if ( UsingEntity != null )
                    SelectNewCharacter( UsingEntity, Use, Result );
                return true;
            case AbilityType.SpawnInChunkFromInGame:
            case AbilityType.SpawnInChunkFromMainMenu:
            case AbilityType.SpawnInChunkWithoutTransitions:
                if ( UsingEntity != null )
                    SpawnInChunk( UsingEntity, Use, Result );
                return true;
            case AbilityType.WithdrawFromTimeBeforeChunkTransition:
                if ( UsingEntity != null )
                    WithdrawFromTime( UsingEntity, Use );
                return true;
            case AbilityType.BringBackIntoTime:
                if ( UsingEntity != null )
                    UsingEntity.IsPulledOutOfTime = false;
                return true;
            case AbilityType.ExitToWorldMapChunk:
            case AbilityType.EnterGroundLevelChunkMovingInward:
            case AbilityType.EnterGroundLevelChunkMovingOutward:
            case AbilityType.EnterGroundLevelChunkOfCurrentRegion:
                if ( UsingEntity != null )
                    EnterAnotherChunk( Data.BaseType, UsingEntity, Result );
                return true;
            case AbilityType.EnterLinkedChunkThroughDoor:
            case AbilityType.EnterLinkedChunkViaOpenPassage:
            case AbilityType.EnterLinkedChunkViaWarpGate:
                if ( UsingEntity != null && TargetEntity != null && TargetEntity.CurrentChunk != null )
                    EnterThroughDoor( UsingEntity, TargetEntity, Use, Result );
                return true;
            case AbilityType.Macrogame_FulfillRequestForEntityGeneration:
                FulfillRequestForEntityGeneration( Use, Result );
                return true;
            case AbilityType.EnterOutermostChunkOfMissionDungeon:
                if ( UsingEntity != null && UsingEntity.CurrentChunk != null )
                    EnterMissionDungeon( UsingEntity, Result );
                return true;
            case AbilityType.ExitToParentDungeonFromMission:
                if ( UsingEntity != null && UsingEntity.CurrentChunk != null && UsingEntity.CurrentChunk.Metadata != null )
                    ExitMissionDungeon( UsingEntity, Result );
                return true;
            case AbilityType.AnnounceMissionSuccess:
            case AbilityType.AnnounceMissionFailure:
            case AbilityType.AnnounceMissionExpiration:
            case AbilityType.AbandonMission:
                for ( int i = 0; i < World.Instance.AllContinents.Count; i++ )
                {
                    Mission mission = World.Instance.AllContinents[ i ].GetMissionByID( Use.TargetMissionID );
                    if ( mission != null )
                        mission.Conclude( World.Instance.AllContinents[ i ], Data.BaseType == AbilityType.AnnounceMissionSuccess ? MissionConclusionType.Success
                            : Data.BaseType == AbilityType.AnnounceMissionFailure ? MissionConclusionType.Failure
                            : Data.BaseType == AbilityType.AbandonMission ? MissionConclusionType.Abandonment : MissionConclusionType.Expiration, Result );
                }
                return true;
            case AbilityType.UseGuardianPower:
                if ( UsingEntity != null )
                    UseGuardianPower( UsingEntity, Use, Result );
                return true;
            case AbilityType.RenameSettlement:
                Region settlementRegion = World.Instance.GetRegionByPrimaryKeyID( Use.TargetRegionID );
                MacrogameLocation settlement = settlementRegion == null ? null : settlementRegion.GetSettlement();
                if ( settlement != null )
                {
                    settlement.Name = Use.StringValueToActOn;
                    settlementRegion.MarkRegionAsNeedingToBeSavedToDisk();
                }
                return true;
            case AbilityType.RenameNPC:
                NPCStateDescriptor npc = World.Instance.FindDescriptorForNPC( Use.StrategyOrCityOrderPerformingNPCID );
                if ( npc != null && npc.Entity != null )
                {
                    npc.Entity.SetNickname( Use.StringValueToActOn );
                    Game.Instance.NeedToSaveWorldToDisk = true;
                }
                if ( Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == UsingEntity )
                    ViewCityNPCsWindow.Instance.ReceiveNotificationFromServerOfOrderPerformed();
                return true;
            case AbilityType.AbandonCharacter:
                if ( UsingEntity != null )
                    AbandonCharacter( UsingEntity, Result );
                return true;
            case AbilityType.WarpToOrigin:
                // The origin is the world map's zero-zero (one column over in a test world), where
                // Region seeds the starting region and its settlement.
                if ( UsingEntity != null )
                    UsingEntity.UpdateEntityWorldMapLocation( ZenmevelPoint.Create( World.Instance.IsTestWorld ? 1 : 0, 0 ), true );
                return true;
            case AbilityType.PauseLocalChunk:
            case AbilityType.UnpauseLocalChunk:
                if ( UsingEntity != null && UsingEntity.CurrentChunk != null )
                    UsingEntity.CurrentChunk.IsChunkSimulationPaused = Data.BaseType == AbilityType.PauseLocalChunk;
                return true;
            case AbilityType.ProcessDisconnectionOfPlayerControllingEntity:
                if ( UsingEntity != null )
                    ProcessDisconnectionOfPlayer( UsingEntity, Result );
                return true;
            case AbilityType.BeginConcentratingOnSpellCrest:
                if ( UsingEntity != null && RelatedItem != null )
                {
                    OngoingCondition concentration = OngoingCondition.Create( Data.RelatedOngoingConditionType );
                    concentration.RelatedSpellCrest = RelatedItem;
                    UsingEntity.AddOngoingCondition( concentration );
                }
                return true;
            case AbilityType.DischargeSpellCrest:
            case AbilityType.ContinuousFireSpellCrestPulse:
                if ( UsingEntity != null )
                    FireSpellCrest( Data.BaseType == AbilityType.DischargeSpellCrest, UsingEntity, TargetEntity, Use, Result );
                return true;
            case AbilityType.InterruptConcentratingOnSpellCrest:
                if ( UsingEntity != null )
                    UsingEntity.RemoveAnyInstancesOfCondition( OngoingConditionType.ConcentratingOnSpellCrest );
                return true;
            case AbilityType.BeginRescueOfNPC:
                if ( TargetEntity != null )
                    TargetEntity.AddOngoingCondition( OngoingCondition.Create( OngoingConditionType.IsNPCBeingRescued ) );
                return true;
            case AbilityType.ConvertBuildingSiteToBuilding:
                if ( TargetEntity != null && TargetEntity.CurrentChunk != null )
                    ReplaceWhereItStands( TargetEntity, TargetEntity.TypeData.CanReceivePlaceableBuilding, Result );
                return true;
            case AbilityType.TriggerExplorationOfPointOfInterest:
                if ( UsingEntity != null && UsingEntity.CurrentChunk != null )
                {
                    UsingEntity.CurrentChunk.Tiles[ Use.TargetPoint.Y ][ Use.TargetPoint.X ].PointOfInterestType = TilePointOfInterestType.Explored;
                    UsingEntity.CurrentChunk.IsMinimapPOIStatusUpdateNeededNonSim = true;
                }
                return true;
            case AbilityType.FindRandomClueFromRoom:
                if ( Result.IsBeingGeneratedByThisProcess )
                {
                    MysteryEntry clue = Mystery.UnlockRandomClue();
                    Result.AddGeneratedRandomInt( clue == null ? -1 : (int)clue.MysteryType );
                    Result.AddGeneratedRandomInt( clue == null ? -1 : clue.Index );
                }
                else
                    Mystery.SilentUnlockMysteryClueByIndex( (MysteryType)Result.GetGeneratedRandomInt(), Result.GetGeneratedRandomInt() );
                return true;
            case AbilityType.Macrogame_SpawnSingleNPCForNeutralIlariRoom:
                Region ilariRegion = World.Instance.GetRegionByPrimaryKeyID( Use.TargetRegionID );
                Chunk ilariRoom = ilariRegion == null ? null : World.Instance.GetChunkByPrimaryKeyID( Use.TargetChunkID, Use.TargetRegionID, true );
                if ( ilariRoom != null )
                    SpawnNPCOfRegionTimePeriod( ilariRegion, ilariRoom, Result );
                return true;
            case AbilityType.GenerateSecretMissionForChunk:
                GenerateSecretMissionForChunk( Use, Result );
                return true;
            case AbilityType.UpdateMissionRewardPowersList:
                UpdateMissionRewardPowersList( Use, Result );
                return true;
            case AbilityType.PlayerEntityTakeWaterDamage1Over60:
            case AbilityType.NonPlayerEntityTakeWaterDamage1Over60:
                if ( UsingEntity != null )
                    TakeDamageOfPortionOfMaximumHealth( UsingEntity, 1f / 60f );
                return true;
            case AbilityType.PlayerEntityTakeLavaDamage1Over5:
            case AbilityType.NonPlayerEntityTakeLavaDamage1Over5:
                if ( UsingEntity != null )
                    TakeDamageOfPortionOfMaximumHealth( UsingEntity, 1f / 5f );
                return true;
            case AbilityType.RegenOneTenthPerSecondPulse:
                if ( TargetEntity != null )
                    TargetEntity.AddToStamina( TargetEntity.GetEffectiveMaxStamina( HealthMaxType.Normal ) / 10f );
                return true;
            case AbilityType.DoChunkMonsterSpawning:
            case AbilityType.SpawnMonstersAtPoint:
                Chunk spawningChunk = World.Instance.GetChunkByPrimaryKeyID( Use.ExecutionContextChunkID, Use.ExecutionContextRegionID, true );
                if ( spawningChunk != null )
                    SpawnChunkMonsters( Data.BaseType, spawningChunk, Use, Result );
                return true;
            case AbilityType.SpawnNonSimEffectsForEnvironmentalThreatAttackProfile:
                Chunk threatenedChunk = World.Instance.GetChunkByPrimaryKeyID( Use.ExecutionContextChunkID, Use.ExecutionContextRegionID, true );
                if ( threatenedChunk != null )
                    SpawnEnvironmentalThreatTriggerEffects( threatenedChunk, Use );
                return true;
            case AbilityType.NonPlayerChangeForm:
                if ( UsingEntity != null && Use.TargetEntityType != GameEntityType.None )
                    UsingEntity.NonPlayerActorEntityOnly_MetamorphoseDueToChangeFormAbility( Use.TargetEntityType );
                return true;
            case AbilityType.WarpFromMap:
                if ( UsingEntity != null && UsingEntity.CurrentChunk != null )
                    WarpToNodeChosenOnMap( UsingEntity, Use, Result );
                return true;
            case AbilityType.ExitToParentDungeonFromInterior:
                if ( UsingEntity != null && UsingEntity.CurrentChunk != null && UsingEntity.CurrentChunk.Metadata != null )
                    LeaveInteriorByFastTravelExit( UsingEntity, Result );
                return true;
            case AbilityType.EnterWorldMapShip:
            case AbilityType.ExitWorldMapShip:
                if ( UsingEntity != null && UsingEntity.PlayerCharacterInstanceSubData != null )
                    UsingEntity.PlayerCharacterInstanceSubData.WorldMapStatus = Data.BaseType == AbilityType.EnterWorldMapShip ? PlayerWorldMapStatus.InDeepSeaShip : PlayerWorldMapStatus.Normal;
                return true;
            case AbilityType.AnnounceChangeInWorldMapPosition:
                if ( UsingEntity != null && UsingEntity.PlayerCharacterInstanceSubData != null )
                    UsingEntity.PlayerCharacterInstanceSubData.SetWorldMapLocation( Use.TargetPoint, false );
                return true;
            case AbilityType.DeployItem:
            case AbilityType.DeployMediumTrap:
            case AbilityType.UseGrowGem:
                if ( UsingEntity != null && UsingEntity.CurrentChunk != null && RelatedItem != null && RelatedItem.GrowsOrDeploysInto != GameEntityType.None )
                    DeployRelatedItem( UsingEntity, Use, Result );
                return true;
            case AbilityType.DropItemFromEquipmentSlot:
                if ( UsingEntity != null && UsingEntity.CurrentChunk != null && UsingEntity.CharacterInstanceSubData != null && UsingEntity.CharacterInstanceSubData.EquipmentSlots != null )
                    DropEquippedItemAsBag( UsingEntity, Use.TargetEquipmentSlot, Result );
                return true;
            case AbilityType.AbsorbEnchantContainer:
                if ( UsingEntity != null && TargetEntity != null && !TargetEntity.ToBeRemovedAfterShrinks && !TargetEntity.DoNotSetDirectly_ToBeRemovedNow )
                    AbsorbEnchantContainer( UsingEntity, TargetEntity, Result );
                return true;
            case AbilityType.Macrogame_GainEnchantPointsFromCollectingEnchantPointsContainer:
                if ( UsingEntity != null )
                    World.Instance.GrantEnchantPoints( Use.Magnitude, UsingEntity.GetAssociatedPlayerAccount(), Result );
                return true;
            case AbilityType.Macrogame_GainRareEnchant:
            case AbilityType.Macrogame_GainCatchupEnchant:
                if ( UsingEntity != null )
                    World.Instance.CheckForGrantingEnchant( UsingEntity.GetAssociatedPlayerAccount(), true, Data.BaseType == AbilityType.Macrogame_GainRareEnchant ? 1 : 0, Result );
                return true;
            case AbilityType.AbsorbAttractiveItems:
                // An attractive drop is emptied into the one it reached as any other container is.
                return TryExecuteSpecificAbility( AbilityTypeData.Lookup[ (int)AbilityType.GetAllItemsFromContainer ], UsingEntity, TargetEntity, Use, Result );
            case AbilityType.PutOnPlayerSnowsuitNPC:
            case AbilityType.PutOnPlayerHeatsuitNPC:
                if ( UsingEntity != null && UsingEntity.CharacterInstanceSubData != null && UsingEntity.ActorInstanceSubData != null )
                    TogglePlayerForm( Data.BaseType == AbilityType.PutOnPlayerSnowsuitNPC ? AbilityType.TogglePlayerSnowsuit : AbilityType.TogglePlayerHeatsuit, UsingEntity );
                return true;
            case AbilityType.TurnPlayerIntoBatWithoutScroll:
            case AbilityType.TogglePlayerSnowsuit:
            case AbilityType.TogglePlayerHeatsuit:
            case AbilityType.TogglePlayerHeatsuitAdvanced:
            case AbilityType.TogglePlayerBatScroll:
                if ( UsingEntity != null && UsingEntity.CharacterInstanceSubData != null && UsingEntity.ActorInstanceSubData != null )
                    TogglePlayerForm( Data.BaseType, UsingEntity );
                return true;
            case AbilityType.ExitToWorldMapSpell:
            case AbilityType.ElusionScroll:
                if ( UsingEntity != null )
                    EnterAnotherChunk( AbilityType.ExitToWorldMapChunk, UsingEntity, Result );
                return true;
            case AbilityType.Sunrise:
            case AbilityType.Nightfall:
                if ( Result.IsBeingGeneratedByThisProcess )
                    Result.NewWorldTimeInSeconds = GetWorldSecondOfNext( Data.BaseType );
                World.Instance.WorldSecondForDateTimePurposes = Result.NewWorldTimeInSeconds;
                return true;
            case AbilityType.UnlockEntityFromPlayerInteraction:
                if ( TargetEntity != null && TargetEntity.CurrentChunk != null && TargetEntity.TypeData.TransformsIntoUponPlayerInteraction != GameEntityType.None
                    && !TargetEntity.ToBeRemovedAfterShrinks && !TargetEntity.DoNotSetDirectly_ToBeRemovedNow )
                    ReplaceWhereItStands( TargetEntity, TargetEntity.TypeData.TransformsIntoUponPlayerInteraction, Result );
                return true;
            case AbilityType.BeginTelegraphingForAbilityType:
                if ( UsingEntity != null && UsingEntity.ActorInstanceSubData != null && Use.AbilityTypeToTelegraph != AbilityType.None )
                {
                    UsingEntity.ActorInstanceSubData.IsWaitingOnProcessingOfBeginTelegraph = false;
                    UsingEntity.ActorInstanceSubData.IsTelegraphingForAbilityType = Use.AbilityTypeToTelegraph;
                    UsingEntity.ActorInstanceSubData.RemainingTelegraphingTime = AbilityTypeData.Lookup[ (int)Use.AbilityTypeToTelegraph ].TelegraphingTime;
                }
                return true;
            case AbilityType.PerformEquipKnown:
                if ( UsingEntity != null && Use.AbilityTypeToCraft != AbilityType.None )
                    EquipKnownSpell( AbilityTypeData.Lookup[ (int)Use.AbilityTypeToCraft ], UsingEntity, Result );
                return true;
            case AbilityType.ChangeActiveUsablesInventoryRow:
                PlayerAccount rowOwner = UsingEntity == null ? null : UsingEntity.GetAssociatedPlayerAccount();
                if ( rowOwner != null )
                    rowOwner.CurrentlyActiveUsablesInventoryRowIndex = Use.Magnitude;
                return true;
            case AbilityType.UpgradeStone:
                if ( Game.Instance.LocalPlayerAccount != null && UsingEntity == Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity )
                    UpgradeWindow.Instance.ShowForEntity();
                return true;
            case AbilityType.UpgradeStone_UsedForHealth:
            case AbilityType.UpgradeStone_UsedForMagicalAttack:
            case AbilityType.UpgradeStone_UsedForMaxMana:
                if ( UsingEntity != null && UsingEntity.CharacterInstanceSubData != null && UsingEntity.Inventory != null )
                    SpendUpgradeStones( Data.BaseType, UsingEntity, Result );
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// The character dies where it stands, as a killed one does (its bones, drops and death
    /// consequences follow from the chunk), and the new-character picker is offered at once.
    /// </summary>
    private static void AbandonCharacter( GameEntity UsingEntity, AbilityUseResult Result )
    {
        UsingEntity.ProcessFirstStageOfRemoval( new RemovalData( UsingEntity, true, false ), false );
        if ( Result.IsBeingGeneratedByThisProcess )
            Game.Instance.QueueAbilityUse( QueuedAbilityUse.Create( UsingEntity.PrimaryKeyID, Ability.Create( AbilityType.StartNewCharacterSelection ) ) );
    }

    /// <summary>
    /// The account keeps where its character stood (for the next join) and is no longer connected;
    /// the character leaves its chunk for the world map meanwhile.
    /// </summary>
    private static void ProcessDisconnectionOfPlayer( GameEntity UsingEntity, AbilityUseResult Result )
    {
        PlayerAccount account = World.Instance.GetPlayerControllingEntity( UsingEntity );
        if ( account != null )
            account.HandleAccountHasDisconnected();
        UsingEntity.ActuallyPerformSwitchToChunk( null, ZenmevelPoint.ZeroZeroPoint, Result );
    }

    /// <summary>
    /// A crest casts the spell of the gem socketed in it. A discharge ends the concentration and
    /// casts once the crest's required charge is reached (a crest used without concentrating, as
    /// its item ability, casts at once); a continuous-fire pulse casts and keeps concentrating.
    /// </summary>
    private void FireSpellCrest( bool IsDischarge, GameEntity UsingEntity, GameEntity TargetEntity, QueuedAbilityUse Use, AbilityUseResult Result )
    {
        OngoingCondition concentration = UsingEntity.GetCondition( OngoingConditionType.ConcentratingOnSpellCrest );
        InventoryItem crest = RelatedItem ?? ( concentration == null ? null : concentration.RelatedSpellCrest );
        if ( IsDischarge && concentration != null )
            UsingEntity.RemoveAnyInstancesOfCondition( OngoingConditionType.ConcentratingOnSpellCrest );
        if ( crest == null )
            return;
        if ( IsDischarge && RelatedItem == null && ( concentration == null || concentration.AccumulatedMagnitude < crest.GetEquipEffectMagnitude( InventoryItemEquipEffectType.RequiresCharge ) ) )
            return;
        Ability spell = crest.GetSocketedAbility();
        if ( spell != null )
            spell.ExecuteStandardAbility( spell.GetEffectiveTypeData(), UsingEntity, TargetEntity, Use, Result );
    }

    /// <summary>
    /// The target gives way to the given type, placed where it stood: a building site to the
    /// building it can receive, a switch or other thing the character worked to what it turns into.
    /// </summary>
    private static void ReplaceWhereItStands( GameEntity Target, GameEntityType Replacement, AbilityUseResult Result )
    {
        Chunk chunk = Target.CurrentChunk;
        if ( Result.IsBeingGeneratedByThisProcess )
            Result.AddNewlySpawnedEntity( chunk.ResultGenerationOnly_AddNewEntity( Replacement, Target.CurrentLocation, 1f, Configuration.PermanentRandom ) );
        else if ( Result.GetHasMoreNewlySpawnedEntities() )
            Result.GetNextNewlySpawnedEntityAndAddThemToChunk( chunk );
        Target.ProcessFirstStageOfRemoval( new RemovalData( Target, false, false ), true );
    }

    /// <summary>
    /// One NPC of the region's time period on a free spot of the chunk; the generating process
    /// picks it, the others take it from the result. Null when none could be placed.
    /// </summary>
    private static GameEntity SpawnNPCOfRegionTimePeriod( Region Region, Chunk Chunk, AbilityUseResult Result )
    {
        if ( !Result.IsBeingGeneratedByThisProcess )
            return Result.GetHasMoreNewlySpawnedEntities() ? Result.GetNextNewlySpawnedEntityAndAddThemToChunk( Chunk ) : null;
        List<GameEntityType> types = GameEntityTypeActorSubData.AllNPCTypesByTimePeriod[ (int)Region.TypeData.FromTimePeriod ];
        if ( types == null || types.Count == 0 )
            return null;
        GameEntityType type = types[ Configuration.PermanentRandom.Next( 0, types.Count ) ];
        ZenmevelPoint spot = Chunk.GetRandomLocationForNewEntityOfType( type, FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 500, true, SortMethod.Random, Override.None, Configuration.PermanentRandom );
        if ( spot.X < 0 )
            return null;
        GameEntity npc = Chunk.ResultGenerationOnly_AddNewEntity( type, spot, 1f, Configuration.PermanentRandom );
        Result.AddNewlySpawnedEntity( npc );
        return npc;
    }

    /// <summary>
    /// The secret mission behind a chunk's secret entrance: a rescue behind a one-shot rescue
    /// entrance, else any secret mission, of the chunk's own kind of place (surface, interior or
    /// underground). The generating process makes it; the others take it from the result.
    /// </summary>
    private static void GenerateSecretMissionForChunk( QueuedAbilityUse Use, AbilityUseResult Result )
    {
        Region region = World.Instance.GetRegionByPrimaryKeyID( Use.TargetRegionID );
        DungeonNode node = region == null ? null : region.FindDungeonNodeContainingChunkID( Use.TargetChunkID );
        if ( node == null )
            return;
        Continent continent = region.SuperRegion.Continent;
        if ( !Result.IsBeingGeneratedByThisProcess )
        {
            for ( Mission mission = Result.GetNextNewMissionResult(); mission != null; mission = Result.GetNextNewMissionResult() )
            {
                if ( continent.GetMissionByID( mission.MissionID ) != null )
                    continue;
                continent.AvailableMissions.Add( mission );
                Result.GetNextNewlyCreatedNPCAndAddToWorldAndChunkIfNotNull( null );
            }
            return;
        }
        if ( continent.GetSecretMissionForChunkID( Use.TargetChunkID ) != null )
            return;
        MissionLocationType place = node.Dungeon.IsGroundLevel ? MissionLocationType.Surface : node.Dungeon.IsUnderground ? MissionLocationType.Underground : MissionLocationType.Interior;
        continent.GenerateNewMission( node.GetIsOneShotSecretMissionEntranceNode() ? MissionCreationType.SecretRescue : MissionCreationType.SecretGeneral,
            0, place, Use.TargetChunkID, region, false, Result );
    }

    /// <summary>
    /// The simulating process has already changed the mission's reward powers; it sends the new
    /// list, which the others take over. Either way the mission shows that its rewards changed.
    /// </summary>
    private static void UpdateMissionRewardPowersList( QueuedAbilityUse Use, AbilityUseResult Result )
    {
        Mission mission = null;
        for ( int i = 0; i < World.Instance.AllContinents.Count && mission == null; i++ )
            mission = World.Instance.AllContinents[ i ].GetMissionByID( Use.TargetMissionID );
        if ( mission == null )
            return;
        if ( Result.IsBeingGeneratedByThisProcess )
        {
            for ( int i = 0; i < mission.AdditionalRewardPowers.Count; i++ )
                Result.AddUpdatedGuardianPowerRewardResult( mission.AdditionalRewardPowers[ i ] );
        }
        else
        {
            mission.AdditionalRewardPowers.Clear();
            for ( GuardianPowerType power = Result.GetNextUpdatedGuardianPowerRewardResult(); power != GuardianPowerType.None; power = Result.GetNextUpdatedGuardianPowerRewardResult() )
                mission.AdditionalRewardPowers.Add( power );
        }
        mission.MarkAsHavingHadRewardsChange();
    }

    /// <summary>
    /// Water and lava take a set portion of the entity's full health each time they are applied
    /// (the ability's name gives it: 1 over 60, 1 over 5); every process takes the same portion.
    /// </summary>
    private static void TakeDamageOfPortionOfMaximumHealth( GameEntity Entity, float Portion )
    {
        Entity.AddToStamina( -Entity.GetEffectiveMaxStamina( HealthMaxType.Normal ) * Portion );
        Entity.ProcessPotentialDeathAfterBeingSubjectToAbility( null );
    }

    /// <summary>
    /// The chunk's own spawning, decided on the generating process: the periodic top-up of its
    /// population (Magnitude: the budget to count as already spent, -1 for none), or Magnitude
    /// worth of monsters at the target point. Other processes add the monsters it recorded.
    /// </summary>
    private static void SpawnChunkMonsters( AbilityType Type, Chunk Chunk, QueuedAbilityUse Use, AbilityUseResult Result )
    {
        if ( !Result.IsBeingGeneratedByThisProcess )
        {
            while ( Result.GetHasMoreNewlySpawnedEntities() )
                Result.GetNextNewlySpawnedEntityAndAddThemToChunk( Chunk );
            return;
        }
        if ( Type == AbilityType.DoChunkMonsterSpawning )
            Chunk.DoPostCreationMonsterSpawn( Use.Magnitude, Result );
        else
            Chunk.SpawnMonstersWithBudget( Use.Magnitude, Configuration.PermanentRandom.Next(), true, new List<ZenmevelPoint> { Use.TargetPoint }, Result );
    }

    /// <summary>
    /// The visual warning of an environmental threat's triggered attack profile; its effects are
    /// placed from the screen's upper left, as their profiles draw.
    /// </summary>
    private static void SpawnEnvironmentalThreatTriggerEffects( Chunk Chunk, QueuedAbilityUse Use )
    {
        for ( int i = 0; i < Chunk.MacrogameEnvironmentalThreats.Count; i++ )
        {
            MacrogameEnvironmentalThreat threat = Chunk.MacrogameEnvironmentalThreats[ i ].Threat;
            if ( threat.MacrogameEnvironmentalThreatID != Use.TargetMacrogameEnvironmentalThreatID )
                continue;
            EnvironmentalThreatAttackProfile profile = threat.TypeData.AttackProfiles.GetItemByIndex( Use.EnvironmentalThreatAttackProfileIndex );
            if ( profile == null )
                return;
            for ( int j = 0; j < profile.OnTriggerNonSimEffectProfiles.Count; j++ )
            {
                float secondsSinceEmission = 0f;
                profile.OnTriggerNonSimEffectProfiles[ j ].CreateEffect( Chunk, null, ZenmevelPoint.ZeroZeroPoint, 0f, 0f, ref secondsSinceEmission );
            }
            return;
        }
    }

    /// <summary>
    /// From the interior map: into the chunk of the chosen node of the user's region, arriving at
    /// its warp gate (the chunk's entry point when it has none).
    /// </summary>
    private static void WarpToNodeChosenOnMap( GameEntity UsingEntity, QueuedAbilityUse Use, AbilityUseResult Result )
    {
        if ( !Result.IsBeingGeneratedByThisProcess )
            return;
        Chunk chunk = LoadOrGenerateChunk( UsingEntity.CurrentChunk.Region, Use.TargetChunkID, Result );
        if ( chunk == null )
        {
            Result.ResultType = AbilityUseResultType.TargetMissing;
            return;
        }
        ZenmevelPoint point = chunk.FindGameEntityToSpawnAt( false, false, false, false, true, Result );
        UsingEntity.EnqueueSwitchToChunk( chunk, point == ZenmevelPoint.ZeroZeroPoint ? chunk.FindOutdoorPointToSpawnAt( TileBehaviorType.OutdoorWorldMapEntrance, true, Result ) : point );
    }

    /// <summary>
    /// By an interior's fast travel exit: out to the chunk of the node that holds the interior, at
    /// the building it is the inside of.
    /// </summary>
    private static void LeaveInteriorByFastTravelExit( GameEntity UsingEntity, AbilityUseResult Result )
    {
        if ( !Result.IsBeingGeneratedByThisProcess )
            return;
        Chunk chunk = LoadOrGenerateChunkEnteredFrom( UsingEntity.CurrentChunk, Result );
        GameEntity building = chunk == null ? null : chunk.GetEntityByPrimaryKeyID( UsingEntity.CurrentChunk.Metadata.DungeonNode.Dungeon.ContainingGameEntityID );
        if ( building == null )
        {
            Result.ResultType = AbilityUseResultType.TargetMissing;
            return;
        }
        EntranceDefinition entrance = building.TypeData.GetEntranceDefinitionByIndex( 0 );
        UsingEntity.EnqueueSwitchToChunk( chunk, entrance == null ? building.CurrentLocation : entrance.GetSpawnPoint( building ) );
    }

    /// <summary>
    /// Enchant points an experience points container adds to the world's collected points. Nothing
    /// in the code gives the amount; this one makes 19 containers one enchant (ENCHANT_COST 133).
    /// </summary>
    private const int ENCHANT_POINTS_PER_EXPERIENCE_CONTAINER = 7;

    /// <summary>
    /// The item's entity (what a deployable puts down, or what a shrink hit turned into the grow
    /// gem), made at the target point the key bind worked out (just past the user on its facing
    /// side, or where it aimed), at the user when there is none.
    /// </summary>
    private void DeployRelatedItem( GameEntity UsingEntity, QueuedAbilityUse Use, AbilityUseResult Result )
    {
        Chunk chunk = UsingEntity.CurrentChunk;
        ZenmevelPoint spot = Use.TargetPoint == ZenmevelPoint.ZeroZeroPoint ? UsingEntity.CalculateCenterOfMass( 0 ) : Use.TargetPoint;
        if ( Result.IsBeingGeneratedByThisProcess )
            Result.AddNewlySpawnedEntity( chunk.ResultGenerationOnly_AddNewEntity( RelatedItem.GrowsOrDeploysInto, spot, 1f, Configuration.PermanentRandom, UsingEntity ) );
        else if ( Result.GetHasMoreNewlySpawnedEntities() )
            Result.GetNextNewlySpawnedEntityAndAddThemToChunk( chunk );
    }

    /// <summary>
    /// The equipped item leaves its slot, and its bonuses with it, for a bag at the user's feet.
    /// </summary>
    private static void DropEquippedItemAsBag( GameEntity UsingEntity, EquipmentSlotType SlotType, AbilityUseResult Result )
    {
        if ( SlotType <= EquipmentSlotType.None || SlotType >= EquipmentSlotType.Length )
            return;
        EquipmentSlot slot = UsingEntity.CharacterInstanceSubData.EquipmentSlots[ (int)SlotType ];
        if ( slot == null || slot.EquippedItem == null )
            return;
        InventorySlot dropped = InventorySlot.Create( slot.EquippedItem, 1 );
        UsingEntity.RemoveItemInSlot( SlotType, false );
        if ( Result.IsBeingGeneratedByThisProcess )
            dropped.DropQuantityAsBag( UsingEntity, 1, Result );
        else if ( Result.GetHasMoreNewlySpawnedEntities() )
            Result.GetNextNewlySpawnedEntityAndAddThemToChunk( UsingEntity.CurrentChunk );
    }

    /// <summary>
    /// The container is used up; what it gives its player is a macrogame matter, queued for the
    /// whole game: enchant points from an experience container, one enchant (with an elite effect
    /// when rare) from the others.
    /// </summary>
    private static void AbsorbEnchantContainer( GameEntity UsingEntity, GameEntity Container, AbilityUseResult Result )
    {
        Container.ProcessFirstStageOfRemoval( new RemovalData( Container, false, false ), true );
        if ( !Result.IsBeingGeneratedByThisProcess || UsingEntity.GetAssociatedPlayerAccount() == null )
            return;
        AbilityType gain;
        switch ( Container.TypeData.Type )
        {
            case GameEntityType.RareEnchantContainer:
                gain = AbilityType.Macrogame_GainRareEnchant;
                break;
            case GameEntityType.CatchupEnchantContainer:
                gain = AbilityType.Macrogame_GainCatchupEnchant;
                break;
            default:
                gain = AbilityType.Macrogame_GainEnchantPointsFromCollectingEnchantPointsContainer;
                break;
        }
        QueuedAbilityUse use = QueuedAbilityUse.Create( UsingEntity.PrimaryKeyID, Create( gain ) );
        if ( gain == AbilityType.Macrogame_GainEnchantPointsFromCollectingEnchantPointsContainer )
            use.Magnitude = ENCHANT_POINTS_PER_EXPERIENCE_CONTAINER;
        Game.Instance.QueueAbilityUse( use );
    }

    /// <summary>
    /// Into the suit or bat form of the toggle, or back into the character it was when it already
    /// has that form. The entity keeps its ID, inventory and conditions; suits come in the
    /// character's gender.
    /// </summary>
    private static void TogglePlayerForm( AbilityType Toggle, GameEntity UsingEntity )
    {
        GameEntityInstanceCharacterSubData character = UsingEntity.CharacterInstanceSubData;
        GameEntityType untransformed = character.TypeAsUntransformedCharacter != GameEntityType.None ? character.TypeAsUntransformedCharacter : UsingEntity.TypeData.Type;
        GameEntityTypeActorSubData untransformedActor = GameEntityTypeData.Lookup[ (int)untransformed ].ActorSubData;
        bool isFemale = untransformedActor != null && untransformedActor.IsFemale;
        GameEntityType form;
        switch ( Toggle )
        {
            case AbilityType.TogglePlayerSnowsuit:
                form = isFemale ? GameEntityType.SnowsuitFemale : GameEntityType.SnowsuitMale;
                break;
            case AbilityType.TogglePlayerHeatsuit:
                form = isFemale ? GameEntityType.HeatsuitFemale : GameEntityType.HeatsuitMale;
                break;
            case AbilityType.TogglePlayerHeatsuitAdvanced:
                form = isFemale ? GameEntityType.HeatsuitAdvancedFemale : GameEntityType.HeatsuitAdvancedMale;
                break;
            default:
                form = GameEntityType.PlayerBat;
                break;
        }
        character.TypeAsUntransformedCharacter = untransformed;
        UsingEntity.ActorEntityOnly_MetamorphoseInto_Replace( UsingEntity.TypeData.Type == form ? untransformed : form );
    }

    /// <summary>
    /// The world second, from now on, at which this season's sunrise (or sunset) next begins.
    /// </summary>
    private static long GetWorldSecondOfNext( AbilityType SunriseOrNightfall )
    {
        int season = World.Instance.CurrentSeason;
        float hour = SunriseOrNightfall == AbilityType.Sunrise ? SkyTypeData.SunriseStart( season ) : SkyTypeData.SunsetStart( season );
        float hoursAhead = ( hour - World.Instance.CurrentTimeOfDay + 24f ) % 24f;
        return World.Instance.WorldSecondForDateTimePurposes + (long)Math.Ceiling( hoursAhead / 24f * 600f );
    }

    /// <summary>
    /// A spell the user's account knows on this continent is handed out as a spell gem, as a craft
    /// hands one out, unless the user already holds one.
    /// </summary>
    private static void EquipKnownSpell( AbilityTypeData Spell, GameEntity UsingEntity, AbilityUseResult Result )
    {
        if ( !Spell.GetIsAnyTierKnownOnContinent( UsingEntity ) )
        {
            if ( Result.IsBeingGeneratedByThisProcess )
                Result.ResultType = AbilityUseResultType.FailedDueToSpellNotUnlockedOnContinent;
            return;
        }
        if ( UsingEntity.Inventory == null || UsingEntity.Inventory.GetAmountsOfItemsThatCanCastThisSpell( Spell.RawType ) <= 0 )
            UsingEntity.AddItemToInventory( InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, Spell.RawType ) );
    }

    /// <summary>
    /// The next step of health, attack or mana costs upgrade stones, twice as many at each step,
    /// out of ten steps in all; the local player's upgrade window then shows the new values.
    /// </summary>
    private static void SpendUpgradeStones( AbilityType Type, GameEntity UsingEntity, AbilityUseResult Result )
    {
        GameEntityInstanceCharacterSubData character = UsingEntity.CharacterInstanceSubData;
        int cost = Type == AbilityType.UpgradeStone_UsedForHealth ? UsingEntity.CalculateNumberOfUpgradeStonesNeededForNextHealthMultiplier()
            : Type == AbilityType.UpgradeStone_UsedForMaxMana ? UsingEntity.CalculateNumberOfUpgradeStonesNeededForNextMaxManaUpgrade()
            : UsingEntity.CalculateNumberOfUpgradeStonesNeededForNextMagicalAttackUpgrade();
        if ( Result.IsBeingGeneratedByThisProcess )
        {
            if ( character.GetRemainingUpgrades() <= 0 )
                Result.ResultType = AbilityUseResultType.FailedDueToMaximumUpgradesAlradyApplied;
            else if ( UsingEntity.Inventory.GetCountOfItemWithTypeAndAbilityType( InventoryItemType.SingleUseAbilityObject, AbilityType.UpgradeStone ) < cost )
                Result.ResultType = AbilityUseResultType.FailedDueToNotEnoughUpgradeStones;
            if ( Result.ResultType != AbilityUseResultType.Success )
                return;
        }
        for ( int i = 0; i < cost; i++ )
            UsingEntity.Inventory.WithdrawOneOfThisItem( InventoryItemType.SingleUseAbilityObject, AbilityType.UpgradeStone );
        if ( Type == AbilityType.UpgradeStone_UsedForHealth )
            character.MaxHealthMultiplier++;
        else if ( Type == AbilityType.UpgradeStone_UsedForMaxMana )
            character.UpgradedMaxManaPoints++;
        else
            character.UpgradedMagicalAttackPoints++;
        if ( Game.Instance.LocalPlayerAccount != null && UsingEntity == Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity && UpgradeWindow.Instance.ShouldBeDrawnNextGUIFrame )
            UpgradeWindow.Instance.ShowForEntity();
    }

    /// <summary>
    /// Through a mission door: into the first chunk of the mission's dungeon, made under the door's
    /// node the first time, arriving at its mission exit; the secret mission of the chunk, else the
    /// region's open mission.
    /// </summary>
    private static void EnterMissionDungeon( GameEntity UsingEntity, AbilityUseResult Result )
    {
        if ( !Result.IsBeingGeneratedByThisProcess )
            return;
        Region region = UsingEntity.CurrentChunk.Region;
        Mission mission = UsingEntity.CurrentChunk.GetSecretMissionOrNull() ?? region.GetAvailableNonSecretMission();
        if ( mission == null )
        {
            Result.ResultType = AbilityUseResultType.TargetMissing;
            return;
        }
        Chunk chunk = LoadOrGenerateStagingAreaOf( mission, region, UsingEntity.CurrentChunk.Metadata.DungeonNode, Result );
        if ( chunk == null )
        {
            Result.ResultType = AbilityUseResultType.TargetMissing;
            return;
        }
        UsingEntity.EnqueueSwitchToChunk( chunk, chunk.FindGameEntityToSpawnAt( false, false, false, true, false, Result ) );
    }

    /// <summary>
    /// The first chunk of the mission's outermost dungeon in the region, its staging area; the
    /// dungeon is made under the given node when it was never made (null: it is not made).
    /// </summary>
    private static Chunk LoadOrGenerateStagingAreaOf( Mission Mission, Region Region, DungeonNode MadeUnder, AbilityUseResult Result )
    {
        DungeonMetadata dungeon = null;
        List<DungeonMetadata> dungeons = Region.GetInteriorData().DungeonMetadatas;
        for ( int i = 0; i < dungeons.Count && dungeon == null; i++ )
            if ( dungeons[ i ].GetIsOutermostDungeonOfMission( Mission.MissionID, Region ) )
                dungeon = dungeons[ i ];
        if ( dungeon == null && MadeUnder != null )
            dungeon = Region.CreateMissionDungeon( MadeUnder, Mission.MissionID, (int)Mission.TypeData.Type, Mission.TypeData.RootDungeonGenerationStyle );
        if ( dungeon == null || dungeon.DungeonNodeList.Count == 0 )
            return null;
        DungeonNode node = dungeon.DungeonNodeList[ 0 ];
        ChunkMetadata.CreateFromDungeonNodeIfNotExists( node, Region );
        return LoadOrGenerateChunk( Region, node.ChunkID, Result );
    }

    /// <summary>
    /// The chunk from memory or disk, else generated from its metadata; null without a region or chunk.
    /// </summary>
    private static Chunk LoadOrGenerateChunk( Region Region, int ChunkID, AbilityUseResult Result )
    {
        if ( Region == null || ChunkID < 0 )
            return null;
        Chunk chunk = World.Instance.GetChunkByPrimaryKeyID( ChunkID, Region, true );
        if ( chunk == null )
            chunk = MapGenerator.Instance.GenerateChunk( Region.FindMetadataForChunkID( ChunkID ), Region, Result );
        return chunk;
    }

    /// <summary>
    /// The chunk of the node the chunk's dungeon (a mission's, an interior) was entered from; null
    /// when it has none.
    /// </summary>
    private static Chunk LoadOrGenerateChunkEnteredFrom( Chunk Inner, AbilityUseResult Result )
    {
        DungeonMetadata dungeon = Inner.Metadata.DungeonNode.Dungeon;
        DungeonMetadata parent = Inner.Region.FindDungeonByID( dungeon.ParentDungeonID );
        DungeonNode node = parent == null ? null : parent.FindNodeBySubDungeonID( dungeon.DungeonID );
        return node == null ? null : LoadOrGenerateChunk( Inner.Region, node.ChunkID, Result );
    }

    /// <summary>
    /// Out of a mission's dungeon: back to the chunk of the node it was entered from, at its
    /// mission door.
    /// </summary>
    private static void ExitMissionDungeon( GameEntity UsingEntity, AbilityUseResult Result )
    {
        if ( !Result.IsBeingGeneratedByThisProcess )
            return;
        Chunk chunk = LoadOrGenerateChunkEnteredFrom( UsingEntity.CurrentChunk, Result );
        if ( chunk == null )
        {
            Result.ResultType = AbilityUseResultType.TargetMissing;
            return;
        }
        UsingEntity.EnqueueSwitchToChunk( chunk, chunk.FindGameEntityToSpawnAt( false, false, true, false, false, Result ) );
    }

    /// <summary>
    /// Spends one of the settlement's scrolls of the power and the power's materials from its
    /// stockpile, then lets the power act; a refusal is reported back to the user's window.
    /// </summary>
    private static void UseGuardianPower( GameEntity UsingEntity, QueuedAbilityUse Use, AbilityUseResult Result )
    {
        GuardianPowerTypeData power = GuardianPowerTypeData.Lookup[ (int)Use.GuardianPowerType ];
        Continent continent = UsingEntity.GetContinentIAmOnEvenIfNotInChunk();
        AbilityUseResultType outcome = power.RequiresTargetWorldMapCoordinates
            ? power.ExecuteTargeted( continent, Use.TargetPoint, Use.UsingDevDebugOverride, Result )
            : power.ExecuteNonTargeted( UsingEntity, continent, Use.UsingDevDebugOverride, Result );
        if ( outcome == AbilityUseResultType.Unknown && !Use.UsingDevDebugOverride )
        {
            CityManagementSubData city = continent.GetSettlement().CitySubData;
            city.RemoveOneGuardianPowerScrollOfType( power.Type );
            for ( int i = 0; i < power.CostEntries.Count; i++ )
                city.RemoveFromStockpile( UsingEntity.GetAssociatedPlayerAccount(), power.CostEntries[ i ].MaterialType, power.CostEntries[ i ].Quantity );
            Game.Instance.NeedToSaveWorldToDisk = true;
        }
        else if ( outcome != AbilityUseResultType.Unknown )
            Result.ResultType = outcome;
        if ( outcome == AbilityUseResultType.Unknown && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == UsingEntity )
            StatisticSet.RecordGuardianPowerUsed( power.Type );
        if ( Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == UsingEntity )
            GuardianPowerInterface.Instance.ReceiveNotificationFromServerOfOrderPerformed();
    }

    /// <summary>
    /// A friendly NPC asked for by a settlement when its chunk was generated: placed on a free spot
    /// of that chunk and made a resident of the settlement.
    /// </summary>
    private static void FulfillRequestForEntityGeneration( QueuedAbilityUse Use, AbilityUseResult Result )
    {
        if ( Use.MacrogameRequestForEntityGenerationToFulfill == null || Use.MacrogameRequestForEntityGenerationToFulfill.Type != MacrogameRequestForEntityGenerationType.FriendlyNPC )
            return;
        Region region = World.Instance.GetRegionByPrimaryKeyID( Use.TargetRegionID );
        Chunk chunk = region == null ? null : World.Instance.GetChunkByPrimaryKeyID( Use.TargetChunkID, Use.TargetRegionID, true );
        MacrogameLocation location = region == null ? null : region.GetMacrogameLocationByID( Use.TargetMacrogameLocationID );
        if ( chunk == null || location == null )
            return;
        GameEntity npc = SpawnNPCOfRegionTimePeriod( region, chunk, Result );
        if ( npc != null )
            location.AddResidentNPCID( npc.PrimaryKeyID );
    }

    /// <summary>
    /// The generating process rolls the characters to choose from (one of each full NPC type of
    /// the first settlement's time period); the picker shows them when the asking entity is the
    /// local player's.
    /// </summary>
    private static void OfferNewCharacters( GameEntity UsingEntity, AbilityUseResult Result )
    {
        List<GameEntity> choices = PickNewCharacterMenu.Instance.AvailableEntities;
        choices.Clear();
        if ( Result.IsBeingGeneratedByThisProcess )
        {
            Region settlementRegion = World.Instance.AllContinents.Count > 0 ? World.Instance.AllContinents[ 0 ].GetSettlementRegion() : null;
            List<GameEntityType> types = GameEntityTypeActorSubData.RescuableNPCTypesByTimePeriod[ (int)( settlementRegion != null ? settlementRegion.TypeData.FromTimePeriod : TimePeriod.None ) ];
            for ( int i = 0; i < types.Count; i++ )
            {
                GameEntity choice = GameEntity.CreateNewPlayableEntityInNonChunkSpace( World.Instance.GetNextGameEntityPrimaryKeyID( types[ i ] ), types[ i ], 0, 0, GuardianPowerProfessionType.None );
                Result.AddNewlySpawnedEntity( choice );
                choices.Add( choice );
            }
        }
        else
        {
            while ( Result.GetHasMoreNewlySpawnedEntities() )
                choices.Add( Result.GetNextNewlySpawnedEntityAndAddThemToChunk( null ) );
        }
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer || Game.Instance.LocalPlayerAccount == null || UsingEntity != Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity )
            return;
        PickNewCharacterMenu.Instance.IsWaitingOnChoicesFromServer = false;
        PickNewCharacterMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
    }

    /// <summary>
    /// The account takes over the chosen character, which then spawns in the staging area of the
    /// mission the account's last character died in when death there is no failure and the mission
    /// is still offered, else in the ground-level chunk of the first continent's settlement.
    /// </summary>
    private static void SelectNewCharacter( GameEntity UsingEntity, QueuedAbilityUse Use, AbilityUseResult Result )
    {
        PlayerAccount account = World.Instance.GetPlayerControllingEntity( UsingEntity );
        GameEntity chosen = PickNewCharacterMenu.Instance.AvailableEntities.Find( Entity => Entity != null && Entity.PrimaryKeyID == Use.SelectingNewCharacterID );
        PickNewCharacterMenu.Instance.IsWaitingOnResultOfChoiceFromServer = false;
        if ( account == null || chosen == null )
        {
            if ( Result.IsBeingGeneratedByThisProcess )
                Result.ResultType = AbilityUseResultType.TargetMissing;
            return;
        }
        Mission mission = null;
        for ( int i = 0; i < World.Instance.AllContinents.Count && mission == null; i++ )
            mission = World.Instance.AllContinents[ i ].GetMissionByID( account.ShouldRespawnInAreaOfMissionID );
        account.ShouldRespawnInAreaOfMissionID = -1;
        account.WorldOwnerOnly_AssignExistingEntity( chosen );
        PickNewCharacterMenu.Instance.AvailableEntities.Clear();
        Chunk staging = mission == null || !Result.IsBeingGeneratedByThisProcess ? null : LoadOrGenerateStagingAreaOf( mission, mission.GetRegion(), null, Result );
        Region region = staging != null ? staging.Region : World.Instance.AllContinents.Count > 0 ? World.Instance.AllContinents[ 0 ].GetSettlementRegion() : null;
        if ( region == null || !Result.IsBeingGeneratedByThisProcess )
            return;
        chosen.PlayerCharacterInstanceSubData.WorldMapLocationSim.X = region.WorldMapCoordinateX;
        chosen.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y = region.WorldMapCoordinateY;
        QueuedAbilityUse spawn = QueuedAbilityUse.Create( chosen.PrimaryKeyID, Ability.Create( AbilityType.SpawnInChunkFromMainMenu ) );
        spawn.TargetRegionID = region.RegionPrimaryKeyID;
        spawn.TargetChunkID = staging != null ? staging.ChunkPrimaryKeyID : region.GetGroundLevelChunkIDToSpawnIn( false, Result );
        if ( staging != null )
            spawn.TargetPoint = staging.FindGameEntityToSpawnAt( false, false, false, true, false, Result );
        Game.Instance.QueueAbilityUse( spawn );
    }

    /// <summary>
    /// Loads the target chunk, or generates it when it was never saved, and queues the switch into
    /// it at the target point (a zero point means the chunk's own entry point).
    /// </summary>
    private static void SpawnInChunk( GameEntity UsingEntity, QueuedAbilityUse Use, AbilityUseResult Result )
    {
        Region region = World.Instance.GetRegionByPrimaryKeyID( Use.TargetRegionID );
        if ( !Result.IsBeingGeneratedByThisProcess )
        {
            if ( region != null )
                region.EnsureInteriorDataIsAvailableToProcess( Result );
            Chunk received = Result.GetRequestedChunk();
            if ( received != null )
            {
                received.WasJustReceivedFromServerAndShouldBeKeptForProcessChunkSwitch = true;
                received.EnsureIsInChunksInMemoryListAndRefreshKeepalive();
            }
            return;
        }
        Chunk chunk = LoadOrGenerateChunk( region, Use.TargetChunkID, Result );
        if ( chunk == null )
        {
            Result.ResultType = AbilityUseResultType.TargetMissing;
            return;
        }
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
        {
            region.EnsureInteriorDataIsAvailableToProcess( Result );
            Result.InitializeRequestedChunk( chunk, region.FindMetadataForChunkID( Use.TargetChunkID ) );
        }
        ZenmevelPoint point = Use.TargetPoint;
        if ( point == ZenmevelPoint.ZeroZeroPoint )
            point = chunk.FindOutdoorPointToSpawnAt( TileBehaviorType.OutdoorWorldMapEntrance, true, Result );
        UsingEntity.EnqueueSwitchToChunk( chunk, point );
    }

    /// <summary>
    /// The entity leaves the simulation while its transition, queued behind this, is carried out;
    /// the local player's screen fades out meanwhile. It comes back into time once settled.
    /// </summary>
    private static void WithdrawFromTime( GameEntity UsingEntity, QueuedAbilityUse Use )
    {
        UsingEntity.IsPulledOutOfTime = true;
        if ( UsingEntity.CurrentChunk != null && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer
            && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == UsingEntity )
            Game.Instance.QueuedCrossChunkEffects.Add( new CrossChunkEffect( UsingEntity.CurrentChunk, true ) );
        QueuedAbilityUse transition = Use.InnerQueuedAbilityUseToQueueAfterCompletionOfThisOne;
        if ( transition == null )
            return;
        if ( UsingEntity.CurrentChunk == null )
            Game.Instance.QueueAbilityUse( transition );
        else
            UsingEntity.CurrentChunk.QueueAbilityUse( transition );
    }

    /// <summary>
    /// Leaving a ground-level chunk by its edge goes on to the next chunk of its dungeon (inward) or
    /// back to the previous one (outward), arriving at the marker on the side it came in by; from the
    /// world map the entity enters the ground level of the region it stands on, and leaving the
    /// outermost chunk puts it on the world map.
    /// </summary>
    private static void EnterAnotherChunk( AbilityType Type, GameEntity UsingEntity, AbilityUseResult Result )
    {
        if ( !Result.IsBeingGeneratedByThisProcess )
            return;
        if ( Type == AbilityType.ExitToWorldMapChunk )
        {
            UsingEntity.EnqueueSwitchToChunk( null, ZenmevelPoint.ZeroZeroPoint );
            return;
        }
        Region region;
        int chunkID = -1;
        TileBehaviorType arrivalMarker = TileBehaviorType.OutdoorWorldMapEntrance;
        if ( Type == AbilityType.EnterGroundLevelChunkOfCurrentRegion )
        {
            region = UsingEntity.PlayerCharacterInstanceSubData == null ? null : World.Instance.FindRegionAtWorldMapLocation( UsingEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim );
            if ( region != null )
                chunkID = region.GetGroundLevelChunkIDToSpawnIn( false, Result );
        }
        else
        {
            region = UsingEntity.CurrentChunk == null ? null : UsingEntity.CurrentChunk.Region;
            DungeonNode node = region == null || UsingEntity.CurrentChunk.Metadata == null ? null : UsingEntity.CurrentChunk.Metadata.DungeonNode;
            bool isInward = Type == AbilityType.EnterGroundLevelChunkMovingInward;
            if ( node != null )
                node = isInward ? ( node.SubChunks.Count > 0 ? node.SubChunks[ 0 ] : null ) : node.ParentNode;
            if ( node != null )
            {
                ChunkMetadata.CreateFromDungeonNodeIfNotExists( node, region );
                chunkID = node.ChunkID;
            }
            arrivalMarker = isInward ? TileBehaviorType.OutdoorCrossChunkOutward : TileBehaviorType.OutdoorCrossChunkInward;
        }
        Chunk chunk = LoadOrGenerateChunk( region, chunkID, Result );
        if ( chunk == null )
        {
            Result.ResultType = AbilityUseResultType.TargetMissing;
            return;
        }
        UsingEntity.EnqueueSwitchToChunk( chunk, chunk.FindOutdoorPointToSpawnAt( arrivalMarker, true, Result ) );
    }

    /// <summary>
    /// Through a door or passage: into the chunk of the node behind it, made the first time, at the
    /// entrance there that pairs with this door (the chunk's entry point when it has none).
    /// </summary>
    private static void EnterThroughDoor( GameEntity UsingEntity, GameEntity Door, QueuedAbilityUse Use, AbilityUseResult Result )
    {
        if ( !Result.IsBeingGeneratedByThisProcess )
            return;
        Region region = Door.CurrentChunk.Region;
        int entranceIndex;
        DungeonNode node = Door.GetLinkedDungeonNodeBehindDoorSim( Use.TargetGemSocketIndexOrEntranceIndex, false, out entranceIndex, Result );
        if ( node != null )
            ChunkMetadata.CreateFromDungeonNodeIfNotExists( node, region );
        Chunk chunk = node == null ? null : LoadOrGenerateChunk( region, node.ChunkID, Result );
        if ( chunk == null )
        {
            Result.ResultType = AbilityUseResultType.TargetMissing;
            return;
        }
        GameEntity arrival = chunk.GetEntityWithEntranceToSpawnAt( Door );
        EntranceDefinition entrance = arrival == null ? null : arrival.TypeData.GetEntranceDefinitionByIndex( entranceIndex ) ?? arrival.TypeData.GetEntranceDefinitionByIndex( 0 );
        UsingEntity.EnqueueSwitchToChunk( chunk, entrance == null ? chunk.FindOutdoorPointToSpawnAt( TileBehaviorType.OutdoorWorldMapEntrance, true, Result ) : entrance.GetSpawnPoint( arrival ) );
    }

    /// <summary>
    /// The data-driven part every ability shares: an ability that auto-targets an entity type takes
    /// the closest one in the chunk as its target and target point, when there is one; an ability
    /// with a related entity type spawns it from the user (one without a user, an environmental
    /// threat's shot, from the use's origin point in the chunk that queued it, with the use's
    /// magnitude as its attack power in place of the user's), aimed at the target point (or the
    /// target, or ahead); an attacking ability with a target and no entity hits that target; a
    /// related condition goes on the target, or on the user when there is none.
    /// </summary>
    private void ExecuteStandardAbility( AbilityTypeData Data, GameEntity UsingEntity, GameEntity TargetEntity, QueuedAbilityUse Use, AbilityUseResult Result )
    {
        Chunk chunk = UsingEntity != null ? UsingEntity.CurrentChunk : World.Instance.GetChunkByPrimaryKeyID( Use.ExecutionContextChunkID, Use.ExecutionContextRegionID, true );
        ZenmevelPoint origin = UsingEntity != null ? UsingEntity.CalculateCenterOfMass( 0 ) : Use.OriginPoint;
        GameEntity closest = Data.AutoTargetsGameEntityType == GameEntityType.None || chunk == null ? null
            : chunk.FindClosestGameEntityOfType( Data.AutoTargetsGameEntityType, origin, AbsenteeType.MostPessimisticForTargeting );
        if ( closest != null )
        {
            TargetEntity = closest;
            Use.TargetPoint = closest.CalculateCenterOfMass( 0 );
        }
        if ( Data.RelatedGameEntityType != GameEntityType.None && chunk != null )
        {
            if ( Result.IsBeingGeneratedByThisProcess )
            {
                GameEntity spawned = chunk.ResultGenerationOnly_AddNewEntity( Data.RelatedGameEntityType, origin, 1f, Configuration.PermanentRandom, UsingEntity );
                if ( Data.GetFlatEffectiveAttackStrength() > 0 )
                    spawned.OverridingAttackPower = UsingEntity != null ? Data.GetEffectiveAttackStrengthForEntity( UsingEntity, -1 ) : Use.FloatMagnitude;
                if ( spawned.ActorInstanceSubData != null )
                    AimSpawnedEntity( spawned, UsingEntity, TargetEntity, Use, origin );
                Result.AddNewlySpawnedEntity( spawned );
                Mission mission = Data.ContributesToMissionEnvironmentalShotsFiredCounter ? chunk.GetContainingMissionOrNull() : null;
                if ( mission != null )
                    mission.NumberOfMissionRelatedEnvironmentalAttackProfileEntriesTriggered++;
            }
            else if ( Result.GetHasMoreNewlySpawnedEntities() )
                Result.GetNextNewlySpawnedEntityAndAddThemToChunk( chunk );
        }
        else if ( TargetEntity != null && ( Data.GetFlatEffectiveAttackStrength() > 0 || Data.BaseType == AbilityType.ShrinkHit || Data.BaseType == AbilityType.SeizeHit ) )
        {
            bool wasAlreadyDead = TargetEntity.CurrentStamina <= 0;
            TargetEntity.ProcessBeingSubjectToStandardAbility( this, UsingEntity, wasAlreadyDead, Use.AffectedWeakspotIndex, Result );
        }

        if ( Data.RelatedOngoingConditionType != OngoingConditionType.None )
        {
            GameEntity affected = TargetEntity ?? UsingEntity;
            if ( affected != null )
            {
                OngoingCondition condition = OngoingCondition.Create( Data.RelatedOngoingConditionType );
                if ( condition.TypeData.IsDurationSetByInstance )
                    condition.SecondsRemaining = Data.GetEffectiveSecondsEffectLasts( Data.GetTierOnContinent( UsingEntity ) );
                affected.AddOngoingCondition( condition );
            }
        }
    }

    private static void AimSpawnedEntity( GameEntity Spawned, GameEntity UsingEntity, GameEntity TargetEntity, QueuedAbilityUse Use, ZenmevelPoint Origin )
    {
        float dx, dy;
        if ( Use.TargetPoint != ZenmevelPoint.ZeroZeroPoint )
        {
            dx = Use.TargetPoint.X - Origin.X;
            dy = Use.TargetPoint.Y - Origin.Y;
        }
        else if ( TargetEntity != null )
        {
            ZenmevelPoint target = TargetEntity.CalculateCenterOfMass( 0 );
            dx = target.X - Origin.X;
            dy = target.Y - Origin.Y;
        }
        else
        {
            dx = UsingEntity.ActorInstanceSubData != null && UsingEntity.ActorInstanceSubData.Facing == ActorFacingDirection.West ? -1f : 1f;
            dy = 0f;
        }
        float length = (float)Math.Sqrt( dx * dx + dy * dy );
        if ( length <= 0f )
        {
            dx = 1f;
            length = 1f;
        }
        float speed = Spawned.GetEffectiveBaseMaximumMovementRate() * Spawned.GetEffectiveMaximumMovementRateMultiplier();
        Spawned.ActorInstanceSubData.TargetMovementDeltaX = dx / length * speed;
        Spawned.ActorInstanceSubData.TargetMovementDeltaY = dy / length * speed;
        Spawned.ActorInstanceSubData.SetFacing( dx < 0 ? ActorFacingDirection.West : ActorFacingDirection.East, true );
    }

    public void SerializeTo( ZenmevelSerializationBuffer Buffer )
    {
        Buffer.Add( (int)TypeData.RawType ).AddDelimiter();
        if ( RelatedItem == null )
            Buffer.Add( '0' );
        else
            RelatedItem.SerializeTo( Buffer );
    }

    public static Ability DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, int FromEntitySerializationVersion )
    {
        AbilityType type = (AbilityType)InputBuffer.ReadInt32();
        InventoryItem relatedItem = InventoryItem.DeserializeFrom( InputBuffer, FromEntitySerializationVersion );
        return relatedItem == null ? Create( type ) : CreateItemRelated( type, relatedItem );
    }
}
