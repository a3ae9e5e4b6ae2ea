using System.Collections.Generic;

/// <summary>
/// One mission available on a continent: its type, the region it is in, how it was created, and
/// the rewards it offers. The continent owns the list; the dungeons made for a mission carry its
/// MissionID as their ParentMissionID.
/// </summary>
public class Mission
{
    /// <summary>
    /// World-map missions that nobody finishes expire after this many world seconds.
    /// </summary>
    private const long WORLD_SECONDS_BEFORE_WORLD_MAP_MISSION_EXPIRES = 6000;
    private const int TARGET_NUMBER_OF_REWARD_POWERS_FOR_WORLD_MAP_MISSIONS = 2;
    private const int TARGET_NUMBER_OF_REWARD_POWERS_FOR_OTHER_MISSIONS = 1;

    public int MissionID = -1;
    public MissionTypeData TypeData;
    public int RegionID = -1;
    public MissionCreationType CreationType = MissionCreationType.Invalid;
    public int MinimumTier = 0;
    public int IsSecretMissionForChunkID = -1;
    public long RescuableNPCID = -1;
    public int NumberOfMissionRelatedEnvironmentalAttackProfileEntriesTriggered = 0;
    public long WorldSecondOfCreation = 0;
    public readonly List<MissionRewardEntry> AdditionalRewardMaterials = new List<MissionRewardEntry>();
    public readonly List<GuardianPowerType> AdditionalRewardPowers = new List<GuardianPowerType>();
    /// <summary>
    /// Set once this process has queued the success, failure or expiration message, so that it is
    /// queued only once while the message waits to be processed.
    /// </summary>
    private bool hasSentConclusionMessage = false;
    private bool hasHadRewardsChange = false;

    private Mission() { }

    public static Mission CreateBrandNew( MissionType Type )
    {
        Mission result = new Mission();
        result.MissionID = World.Instance.GetNextMissionPrimaryKeyID();
        result.TypeData = MissionTypeData.Lookup[ (int)Type ];
        result.WorldSecondOfCreation = World.Instance.WorldSecondForDateTimePurposes;
        return result;
    }

    public Region GetRegion()
    {
        return World.Instance.GetRegionByPrimaryKeyID( RegionID );
    }

    private int GetEffectiveTier()
    {
        Region region = GetRegion();
        int tier = MinimumTier;
        if ( region != null && region.SuperRegion != null && region.SuperRegion.Continent != null && region.SuperRegion.Continent.GetCurrentContinentTier() > tier )
            tier = region.SuperRegion.Continent.GetCurrentContinentTier();
        return tier < 1 ? 1 : tier;
    }

    /// <summary>
    /// Fills in whatever the mission still lacks for its region: the NPC to rescue for rescue
    /// missions, and its rewards. Safe to call again after loading, when nothing is missing.
    /// </summary>
    public void InitilizeOrReinitializeInstanceDataForRegion( bool ForceCannotAwardPowers, AbilityUseResult Result )
    {
        bool isGenerating = Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade || ( Result != null && Result.IsBeingGeneratedByThisProcess );
        if ( !isGenerating )
            return;

        if ( TypeData.CanSeedAsRescueMission && RescuableNPCID < 0 )
        {
            NPCStateDescriptor npc = GameEntity.CreateNewRescuableNPCForMission( this, Result, GuardianPowerProfessionType.None );
            if ( npc != null )
                RescuableNPCID = npc.Entity.PrimaryKeyID;
        }

        if ( CreationType == MissionCreationType.WorldMap && AdditionalRewardMaterials.Count == 0 )
        {
            Region region = GetRegion();
            if ( region != null )
            {
                MaterialType material = region.TypeData.GetRandomMaterialTypeForArcaneIngredients( Configuration.PermanentRandom, GetEffectiveTier(), true );
                if ( material != MaterialType.None )
                    AdditionalRewardMaterials.Add( MissionRewardEntry.Create( material, 1 ) );
            }
        }

        if ( !ForceCannotAwardPowers )
            FillAdditionalRewardPowersUpToTarget();
    }

    /// <summary>
    /// Draws guardian powers, weighted by their seeding frequency for this region and tier, until
    /// the mission offers its target number or nothing eligible is left.
    /// </summary>
    public void FillAdditionalRewardPowersUpToTarget()
    {
        Region region = GetRegion();
        if ( region == null || region.SuperRegion == null )
            return;
        Continent continent = region.SuperRegion.Continent;
        int target = CreationType == MissionCreationType.WorldMap ? TARGET_NUMBER_OF_REWARD_POWERS_FOR_WORLD_MAP_MISSIONS : TARGET_NUMBER_OF_REWARD_POWERS_FOR_OTHER_MISSIONS;
        int tier = GetEffectiveTier();
        while ( AdditionalRewardPowers.Count < target )
        {
            int totalWeight = 0;
            for ( int i = 1; i < GuardianPowerTypeData.Lookup.Length; i++ )
                totalWeight += GetRewardWeight( GuardianPowerTypeData.Lookup[ i ], region, tier, continent );
            if ( totalWeight <= 0 )
                return;
            int roll = Configuration.PermanentRandom.Next( 0, totalWeight );
            for ( int i = 1; i < GuardianPowerTypeData.Lookup.Length; i++ )
            {
                GuardianPowerTypeData data = GuardianPowerTypeData.Lookup[ i ];
                roll -= GetRewardWeight( data, region, tier, continent );
                if ( roll >= 0 )
                    continue;
                AdditionalRewardPowers.Add( data.Type );
                break;
            }
        }
    }

    private int GetRewardWeight( GuardianPowerTypeData Data, Region Region, int Tier, Continent Continent )
    {
        if ( Data == null || AdditionalRewardPowers.Contains( Data.Type ) )
            return 0;
        int weight = Data.GetPowerSeedingFrequencyForRegionTypeAndTier( Region.TypeData.Type, Tier, Continent, CreationType, GuardianPowerSeedingCategory.None );
        return weight < 0 ? 0 : weight;
    }

    public void MarkAsHavingHadRewardsChange()
    {
        hasHadRewardsChange = true;
    }

    /// <summary>
    /// Succeeds once every hostile is gone from the mission's own chunk, the one past its staging
    /// area, or once an escape's victory exit there has been activated and made it a former switch
    /// node; in an anachronisms room once no monster from another time period is left in it, and
    /// a wind shelter site must first have become the wind shelter. Only the process that
    /// simulates the macrogame decides.
    /// </summary>
    public void CheckForMissionCompletion( Chunk Chunk )
    {
        if ( hasSentConclusionMessage || !World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess() )
            return;
        if ( Chunk.Metadata == null || Chunk.Metadata.DungeonNode == null || Chunk.Metadata.DungeonNode.Dungeon.ParentMissionID != MissionID )
            return;
        DungeonNodeType nodeType = Chunk.Metadata.DungeonNode.NodeType;
        if ( Chunk.Metadata.DungeonNode.GetIsMissionStagingAreaNode() || nodeType == DungeonNodeType.GroundLevelPotentialWindshelter )
            return;
        if ( !Chunk.Metadata.DungeonNode.GetIsFormerSwitchNode()
            && ( nodeType == DungeonNodeType.InteriorFixTheAnachronismsRoom || nodeType == DungeonNodeType.UndergroundFixTheAnachronismsChamber
            ? Chunk.GetHasAnyMonsters( Chunk.Region.TypeData.FromTimePeriod ) : Chunk.GetHasAnyHostiles() ) )
            return;
        SendMissionSuccessAbilityMessage();
    }

    public void CheckForExpiration()
    {
        if ( hasSentConclusionMessage || CreationType != MissionCreationType.WorldMap || !World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess() )
            return;
        if ( World.Instance.WorldSecondForDateTimePurposes - WorldSecondOfCreation < WORLD_SECONDS_BEFORE_WORLD_MAP_MISSION_EXPIRES )
            return;
        if ( GetAreAnyConnectedPlayersInMissionAreaForMissionID( MissionID ) )
            return;
        SendConclusionAbilityMessage( AbilityType.AnnounceMissionExpiration );
    }

    public void SendMissionSuccessAbilityMessage()
    {
        SendConclusionAbilityMessage( AbilityType.AnnounceMissionSuccess );
    }

    public void SendMissionFailureAbilityMessage()
    {
        SendConclusionAbilityMessage( AbilityType.AnnounceMissionFailure );
    }

    private void SendConclusionAbilityMessage( AbilityType ConclusionAbility )
    {
        if ( hasSentConclusionMessage )
            return;
        hasSentConclusionMessage = true;
        QueuedAbilityUse use = QueuedAbilityUse.Create( -1L, Ability.Create( ConclusionAbility ) );
        use.TargetMissionID = MissionID;
        Game.Instance.QueueAbilityUse( use );
    }

    /// <summary>
    /// Ends the mission on every process: it leaves the continent's list, its place waits before
    /// another mission may be made there, the continent is given new missions, and on success its
    /// reward materials and power scrolls go to the continent's settlement stockpile, a rescued NPC
    /// becomes a resident of the settlement, and the completion is logged as a continent event.
    /// </summary>
    public void Conclude( Continent Continent, MissionConclusionType Conclusion, AbilityUseResult Result )
    {
        Continent.AvailableMissions.Remove( this );
        Game.Instance.NeedToSaveWorldToDisk = true;
        Region region = GetRegion();
        if ( IsSecretMissionForChunkID >= 0 )
            Continent.WorldSecondOfLastSecretMissionConclusionByChunkID.SetItemForKey( IsSecretMissionForChunkID, World.Instance.WorldSecondForDateTimePurposes );
        else if ( region != null )
        {
            region.WorldSecondOfLastNonSecretMissionConclusion = World.Instance.WorldSecondForDateTimePurposes;
            region.MarkAsNeedingToBeSavedToDisk();
        }
        Continent.GenerateNewMissionsIfNeeded( Result );
        if ( Conclusion != MissionConclusionType.Success )
            return;
        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
            StatisticSet.RecordMissionCompletion( TypeData.Type, CreationType );
        MacrogameLocation settlement = Continent.GetSettlement();
        if ( settlement != null && settlement.CitySubData != null && !TypeData.ShouldNotGrantNonInherentRewards )
        {
            for ( int i = 0; i < AdditionalRewardMaterials.Count; i++ )
                settlement.CitySubData.AddToStockpile( AdditionalRewardMaterials[ i ].ResourceType, AdditionalRewardMaterials[ i ].Quantity );
            for ( int i = 0; i < AdditionalRewardPowers.Count; i++ )
                settlement.CitySubData.AddToStockpile( AdditionalRewardPowers[ i ], 1 );
        }
        NPCStateDescriptor rescued = RescuableNPCID < 0 ? null : World.Instance.FindDescriptorForNPC( RescuableNPCID );
        if ( settlement != null && rescued != null )
            MoveRescuedNPCToSettlement( rescued, Continent.GetSettlementRegion(), settlement, Result );
        if ( World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess() )
        {
            ContinentEventType eventType = CreationType == MissionCreationType.WorldMap ? ContinentEventType.WorldMapMissionComplete
                : IsSecretMissionForChunkID >= 0 ? ContinentEventType.SecretMissionComplete : ContinentEventType.GuardianPowerMissionComplete;
            ContinentEvent completion = ContinentEvent.CreateMissionCompletion( Continent.ContinentPrimaryKeyID, eventType, World.Instance.WorldSecondForDateTimePurposes, TypeData.Type );
            Result.AddNewEventLogEntryResult( completion );
            Continent.AddContinentEvent( completion, false );
        }
        else
            Continent.AddContinentEvent( Result.GetNextNewEventLogEntryResult(), false );
    }

    /// <summary>
    /// What a chunk dropped from memory does for an NPC migrating out of it, done at once: the NPC
    /// is bound for the settlement's ground-level chunk, arrives there when that chunk is next
    /// loaded, and is counted a resident from now on.
    /// </summary>
    private static void MoveRescuedNPCToSettlement( NPCStateDescriptor Rescued, Region SettlementRegion, MacrogameLocation Settlement, AbilityUseResult Result )
    {
        Rescued.SetRegionID( SettlementRegion.RegionPrimaryKeyID );
        Rescued.ChunkID = SettlementRegion.GetGroundLevelChunkIDToSpawnIn( false, Result );
        Rescued.LocationType = NPCLocationType.WillMigrateToChunkOnNextLoad;
        Settlement.AddResidentNPCID( Rescued.Entity.PrimaryKeyID );
    }

    private static int GetMissionIDOfChunk( Chunk Chunk )
    {
        if ( Chunk == null || Chunk.Metadata == null || Chunk.Metadata.DungeonNode == null )
            return -1;
        return Chunk.Metadata.DungeonNode.Dungeon.ParentMissionID;
    }

    public static bool GetAreAnyConnectedPlayersInMissionAreaForMissionID( int MissionID )
    {
        for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
        {
            PlayerAccount account = World.Instance.AllPlayerAccounts[ i ];
            if ( !account.IsConnected || account.CurrentlyControlledEntity == null )
                continue;
            if ( GetMissionIDOfChunk( account.CurrentlyControlledEntity.CurrentChunk ) == MissionID )
                return true;
        }
        return false;
    }

    /// <summary>
    /// Checks where the account was saved, which for a player who is not connected is where they
    /// will come back.
    /// </summary>
    public static bool GetIsPlayerInMissionAreaForMissionIDEvenIfNotConnected( PlayerAccount Account, int MissionID )
    {
        if ( Account.CurrentlyControlledEntity != null && GetMissionIDOfChunk( Account.CurrentlyControlledEntity.CurrentChunk ) == MissionID )
            return true;
        if ( Account.SavedRegionID < 0 || Account.SavedChunkID < 0 )
            return false;
        Region region = World.Instance.GetRegionByPrimaryKeyID( Account.SavedRegionID );
        if ( region == null )
            return false;
        DungeonNode node = region.FindDungeonNodeContainingChunkID( Account.SavedChunkID );
        return node != null && node.Dungeon.ParentMissionID == MissionID;
    }

    public string GetMissionName( bool IncludeTier, string SeparatorBeforeTier )
    {
        if ( !IncludeTier || MinimumTier <= 0 )
            return TypeData.BaseName;
        return TypeData.BaseName + SeparatorBeforeTier + " " + string.Format( Language.Current.GetValue( "Mission_TierSuffix" ), MinimumTier );
    }

    public string GetMissionLabel()
    {
        return TypeData.BaseName;
    }

    public string GetMissionDescription()
    {
        string description = TypeData.BaseDescription;
        if ( TypeData.DeathMeansFailure )
            description += "\n\n" + Language.Current.GetValue( "Mission_DeathMeansFailure" );
        return description;
    }

    public RegionDetailWindowEntry GetRegionDetailWindowEntry( string MissionExpirationSeperator )
    {
        RegionDetailWindowEntry entry = RegionDetailWindowEntry.Create();
        entry.Type = RegionDetailWindowEntryType.Mission;
        entry.Icon = TypeData.GetIcon();
        entry.Name = GetMissionName( true, "" );
        if ( CreationType == MissionCreationType.WorldMap )
        {
            long secondsLeft = WORLD_SECONDS_BEFORE_WORLD_MAP_MISSION_EXPIRES - ( World.Instance.WorldSecondForDateTimePurposes - WorldSecondOfCreation );
            if ( secondsLeft < 0 )
                secondsLeft = 0;
            entry.Name += MissionExpirationSeperator + string.Format( Language.Current.GetValue( "Mission_ExpiresIn" ), secondsLeft );
        }
        entry.Description = GetMissionDescription();
        entry.MissionType = TypeData.Type;
        entry.MissionRescuableNPCID = RescuableNPCID;
        entry.MissionRewardEntries = new List<MissionRewardEntry>();
        entry.MissionRewardEntries.AddRange( AdditionalRewardMaterials );
        for ( int i = 0; i < AdditionalRewardPowers.Count; i++ )
            entry.MissionRewardEntries.Add( MissionRewardEntry.Create( AdditionalRewardPowers[ i ], 1 ) );
        if ( AdditionalRewardMaterials.Count > 0 )
            entry.MissionCommodityType = AdditionalRewardMaterials[ 0 ].ResourceType;
        return entry;
    }

    /// <summary>
    /// The line shown all the time while inside the mission's area; empty unless dying there ends
    /// the mission, or the rewards changed since the mission was offered.
    /// </summary>
    public void WriteAlwaysDisplayedAlertToBuffer( Chunk InChunk, ZenmevelCharacterBuffer Buffer )
    {
        if ( GetMissionIDOfChunk( InChunk ) != MissionID )
            return;
        if ( TypeData.DeathMeansFailure )
            Buffer.Add( Language.Current.GetValue( "MissionAlert_DeathMeansFailure" ) );
        if ( hasHadRewardsChange )
        {
            if ( TypeData.DeathMeansFailure )
                Buffer.Add( "\n" );
            Buffer.Add( Language.Current.GetValue( "MissionAlert_RewardsChanged" ) );
        }
    }

    public void SerializeTo( ZenmevelSerializationBuffer Buffer )
    {
        Buffer.Add( MissionID )
            .AddDelimiterAnd( (int)TypeData.Type )
            .AddDelimiterAnd( RegionID )
            .AddDelimiterAnd( (int)CreationType )
            .AddDelimiterAnd( MinimumTier )
            .AddDelimiterAnd( IsSecretMissionForChunkID )
            .AddDelimiterAnd( RescuableNPCID )
            .AddDelimiterAnd( NumberOfMissionRelatedEnvironmentalAttackProfileEntriesTriggered )
            .AddDelimiterAnd( WorldSecondOfCreation )
            .AddDelimiterAnd( hasHadRewardsChange );
        Buffer.AddDelimiterAnd( AdditionalRewardMaterials.Count );
        for ( int i = 0; i < AdditionalRewardMaterials.Count; i++ )
        {
            Buffer.AddDelimiterAnd( (int)AdditionalRewardMaterials[ i ].ResourceType );
            Buffer.AddDelimiterAnd( AdditionalRewardMaterials[ i ].Quantity );
        }
        Buffer.AddDelimiterAnd( AdditionalRewardPowers.Count );
        for ( int i = 0; i < AdditionalRewardPowers.Count; i++ )
            Buffer.AddDelimiterAnd( (int)AdditionalRewardPowers[ i ] );
    }

    public static Mission DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, int WorldDeserializationVersion, int DeserializingGameVersion )
    {
        Mission result = new Mission();
        result.MissionID = InputBuffer.ReadInt32();
        result.TypeData = MissionTypeData.Lookup[ InputBuffer.ReadInt32() ];
        result.RegionID = InputBuffer.ReadInt32();
        result.CreationType = (MissionCreationType)InputBuffer.ReadInt32();
        result.MinimumTier = InputBuffer.ReadInt32();
        result.IsSecretMissionForChunkID = InputBuffer.ReadInt32();
        result.RescuableNPCID = InputBuffer.ReadInt64();
        result.NumberOfMissionRelatedEnvironmentalAttackProfileEntriesTriggered = InputBuffer.ReadInt32();
        result.WorldSecondOfCreation = InputBuffer.ReadInt64();
        result.hasHadRewardsChange = InputBuffer.ReadBool();
        int count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
        {
            MaterialType material = (MaterialType)InputBuffer.ReadInt32();
            result.AdditionalRewardMaterials.Add( MissionRewardEntry.Create( material, InputBuffer.ReadInt32() ) );
        }
        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            result.AdditionalRewardPowers.Add( (GuardianPowerType)InputBuffer.ReadInt32() );
        return result;
    }
}
