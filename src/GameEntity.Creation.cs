using System;
using System.Collections.Generic;
using UnityEngine;

public partial class GameEntity //note that this class uses a custom-written serialization process and not the standard Unity one! So do not use the [SerializeField] attribute, or public variables, or any of Unity's serialization methods at all, ever.... or really even use a lot of Unity classes. :)
{
    private float lostStamina = 0; //not bools for the sake of being picky on data saving
    private int lostMana = 0;
    public int LastExtraOffsetY = 0; //this is used so that the invisible helper objects have some info about y offset based on facing
    public float OverridingAttackPower = -1f;
    public long CreatedByEntityWithID = -1;
    public Inventory Inventory = null;

    public List<OngoingCondition> OngoingConditions = null; //these are shared across every entity (performance concerns aside)
    
    public GameEntityInstanceActorSubData ActorInstanceSubData = null; //This will be created if and only if the Type's Category is an Actor
    public GameEntityInstanceStaticObjectSubData StaticObjectInstanceSubData = null; //This will be created if and only if the Type's Category is a StaticObject

    public GameEntityInstancePlayerCharacterSubData PlayerCharacterInstanceSubData = null; //This will be created if and only if the Type IsPlayerCharacter
    public GameEntityInstanceCharacterSubData CharacterInstanceSubData = null; //This will be created if and only if the Type has Category Actor and any of: GetCanBeNPC(false, false) == True | ActorSubData.MonsterScale > None

    public float CurrentScaleSim = 1f; //This is different than MaximumBaseScaleSim because of the whole shrink anim thing.
    public float CurrentHeightOnlyScaleSim = 1f; //This is used to look up the effect. It does not ever return to MinimumBaseScaleSim after the entity scales down past that color (as with CurrentScaleSim), it stays that color even on a dead entity because it looks better for vanishing twilight sparkles animations

    public long ParentEntityIDToFind = -1; //this is used by the missile command dude and basically no other archetype, so that the should-be-child object doesn't try to find its parent until later because of loading order stuff

    public float SecondsSinceDeathByProcessedByServer = -1f; //this is usually irrelevant, as it only happens on servers, and only for monsters or players. 
    public float CurrentLightAmount = 0f; //variable about flashlights
    public bool HasBeenLitThisFrame = false; //variable about flashlights
    public bool IsFlashingUp = false;
    public float FlashAmount = 0f; //Used when things get hurt or are healed
    
    private string effectiveCharacterName = "";

    public float RemainingTimeToShowHealthBarSim = 0;
    public bool HasBeenDamagedByAnyPlayerSim = false;
    
    private EntitySimulationProcessRole calculatedEntitySimulationProcessRole = EntitySimulationProcessRole.NotYetComputed;
    public float MaximumBaseScaleSim = 1f; //this has to be non-sim not only because of rendering concerns, but because of ability targeting code concerns

    //private, must use these only
    private Chunk currentChunk = null;

    public List<Tile> TilesUnderCollisionFootprint = null;

    public RemovalData CurrentRemovalData = null;
    public bool DoNotSetDirectly_ToBeRemovedNow; //never directly set these two guys below either!  Always use SetRemoval()
    public bool ToBeRemovedAfterShrinks;

    public bool IsPulledOutOfTime = false; //this is a very ephemeral thing used sometimes by the ExtraHelperEntityType_GiveFacingCollisionHack, by the way

    public bool DoPreemptiveFadeoutDueToDetectedDeath = false; //this is set when an entity has swept through 30% of the dying ability's radius
	public bool DoPreemptiveStopSimAndRenderDueToDetectedDeath = false; //this is set when an entity has swept through 70% of the dying ability's radius

    public int[] BonusElementalModifiersFromOngoingConditions = null; //This is seriously to be used ONLY by StatCalculations.GetElementalModifierFor()

    public int LastEntityToEntityCollisionCheckCycleNonSim = -1; //performance optimization corner.  Not serialized to disk, only used in-game
    public int LastChunkToEntityCollisionCheckCycleNonSim = -1;
    public List<float> PerFrameNonSimEffectSpawningProfileAccumulatedSeconds = null;

    public string WarningText = null;
    public string DebugText = null;
    public ZenmevelRectangle DebugLastMeleeCollisionRectangle = ZenmevelRectangle.AllZerosInstance;

    public int LargestNumberOfPlayersPresentInDungeonAtTheSameTime = 0; //not serialized

    public List<GameEntity> ChildEntities = null;
    private GameEntity parentEntity = null;
    
    public float AdditionalRotationDegrees = 0f;
    public float RotationSpeed = 0f;

    private List<GameEntity.ResendThresholdEntry> ResendThresholds = null;
    public float TimeOnscreenUntilNextIntermittentSoundEffectNonSim = 10000f;
    private ZenmevelPoint lastSpatialPartitioningPoint = ZenmevelPoint.ZeroZeroPoint;
    public CollisionType nextCollisionType = CollisionType.SkipCollision;
    public bool hasPendingCollisionCheck = false;

    //only intended for use by the World constructor
    private GameEntity(long PrimaryKeyID, GameEntityType Type, Chunk Chunk)
    {
        this.PrimaryKeyID = PrimaryKeyID;
        // TypeData is set first because everything below branches on it.
        TypeData = GameEntityTypeData.Lookup[(int)Type];
        switch (TypeData.Category)
        {
            case GameEntityCategory.Actor:
                this.ActorInstanceSubData = new GameEntityInstanceActorSubData(this);
				// Character data is created for NPC-capable types and for monsters of any scale,
				// which matches the condition in the field comment above.
				if (TypeData.ActorSubData.GetCanBeNPC(false, false) || TypeData.ActorSubData.MonsterScale > MonsterScale.None)
					this.CharacterInstanceSubData = new GameEntityInstanceCharacterSubData();
				if (TypeData.ActorSubData.StartingTimeToLive > 0)
					this.ActorInstanceSubData.TimeToLive = CalculateStartingTimeToLive(Chunk);
                break;
            case GameEntityCategory.StaticObject:
                this.StaticObjectInstanceSubData = new GameEntityInstanceStaticObjectSubData(this);
                break;
        }
        // A null chunk is allowed here; the world-map and tactical-unit creators pass one.
        if (Chunk != null)
            this.SetCurrentChunk(Chunk, false, false);
        if (TypeData.StartingConditions != null)
        {
            for (int i = 0; i < TypeData.StartingConditions.Count; i++)
            {
                // Each starting condition is cloned, so changing one entity's condition never
                // affects the type's shared list.
                AddOngoingCondition(OngoingCondition.CreateCloneOf(TypeData.StartingConditions[i]));
            }
        }
    }
    public static GameEntity CreateNew(long EntityIDFromChunkOwner, GameEntityType Type, ZenmevelPoint Location, float StartingScale, GameEntity CreatedBy, Chunk Chunk, GuardianPowerProfessionType OverridingProfessionType)
    {
        // IDs must be positive. A zero or negative ID is logged to the info file and then throws,
        // before any entity is built.
        if (EntityIDFromChunkOwner <= 0)
        {
            Configuration.WriteToInfoFile("NegativeOneInvestigation.txt", "In GameEntity::CreateNew:" + EntityIDFromChunkOwner);
            throw new System.Exception("In GameEntity::CreateNew:" + EntityIDFromChunkOwner);
        }
        GameEntity newEntity = new GameEntity(EntityIDFromChunkOwner, Type, Chunk);
        // Types flagged IsNeverConsideredCreatedByAnotherEntity keep CreatedByEntityWithID at -1
        // even when a creator is passed, so tag 8 is never written for them.
        if (CreatedBy != null && (newEntity.TypeData.ActorSubData == null || !newEntity.TypeData.ActorSubData.IsNeverConsideredCreatedByAnotherEntity))
        {
            newEntity.CreatedByEntityWithID = CreatedBy.PrimaryKeyID;
        }
        newEntity.CurrentScaleSim = StartingScale;
        // When there is a creator, the type's starting scale acts as a cap on the scale that was
        // passed in; it is never used to raise it.
        if (CreatedBy != null && newEntity.TypeData.StartingScaleWhenCreatedByNotNull < newEntity.CurrentScaleSim)
            newEntity.CurrentScaleSim = newEntity.TypeData.StartingScaleWhenCreatedByNotNull;
        newEntity.SetCurrentLocation(Location, newEntity.TypeData.SkipsAllCollisionsWhenCreatedOnly ? CollisionType.SkipCollision : newEntity.TypeData.WithWorldStartingCollisionType, true);
        // The NPC descriptor has to exist before post-processing, because post-processing looks it
        // up to assign a profession.
        AddNPCDataIfNotAlreadyHeld( newEntity );
        newEntity.CreateNewPostProcessing(OverridingProfessionType);
        // Any non-negative StartingScaleRegardlessOfCreatedBy overrides both the scale passed in
        // and the creator cap. This runs last so nothing after it can change it.
        if (newEntity.TypeData.StartingScaleRegardlessOfCreatedBy >= 0)
            newEntity.CurrentScaleSim = newEntity.TypeData.StartingScaleRegardlessOfCreatedBy;
        return newEntity;
    }
    public static GameEntity CreateNewPlayableEntityInNonChunkSpace(long EntityIDFromChunkOwner, GameEntityType Type, int WorldMapCoordinateX, int WorldMapCoordinateY, GuardianPowerProfessionType OverridingProfessionType)
    {
        if (EntityIDFromChunkOwner <= 0)
        {
            Configuration.WriteToInfoFile("NegativeOneInvestigation.txt", "In GameEntity::CreateNewOnWorldMap:" + EntityIDFromChunkOwner);
            throw new System.Exception("In GameEntity::CreateNewOnWorldMap:" + EntityIDFromChunkOwner);
        }
        GameEntity newEntity = new GameEntity(EntityIDFromChunkOwner, Type, null);
        newEntity.PlayerCharacterInstanceSubData = new GameEntityInstancePlayerCharacterSubData();
        newEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim.X = WorldMapCoordinateX;
        newEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y = WorldMapCoordinateY;
        newEntity.PlayerCharacterInstanceSubData.WorldMapLocationDrawNonSim = new Vector2(WorldMapCoordinateX, WorldMapCoordinateY);
        // Player characters made here have no chunk, so they are placed straight onto the world
        // map.
        newEntity.SetIsOnWorldMap(true, false);
        newEntity.CreateNewPostProcessing(OverridingProfessionType);
        return newEntity;
    }
    public static NPCStateDescriptor CreateNewRescuableNPCForMission( Mission Mission, AbilityUseResult Result, GuardianPowerProfessionType OverridingProfessionType )
    {
        // New NPCs are rolled only during world generation or upgrade, or by the process that is
        // generating the result. Every other caller takes the NPC that process already created, so
        // that every machine ends up with the same NPC.
        if ( Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade || Result.IsBeingGeneratedByThisProcess )
        {
            Region region = Mission.GetRegion();
            if ( region == null ) return null;
            // A region that has no time period has no rescuable NPC list, so nothing is created
            // for it.
            if ( region.TypeData.FromTimePeriod == TimePeriod.None ) return null;

            List<GameEntityType> potentialTypes = GameEntityTypeActorSubData.RescuableNPCTypesByTimePeriod[(int)region.TypeData.FromTimePeriod];
            if ( potentialTypes == null || potentialTypes.Count <= 0 ) return null;

            GameEntityType type = potentialTypes[Configuration.PermanentRandom.Next( 0, potentialTypes.Count )];

            long EntityIDFromChunkOwner = World.Instance.GetNextGameEntityPrimaryKeyID(type);
            GameEntity newEntity = new GameEntity(EntityIDFromChunkOwner, type, null);
            newEntity.SetStatsAndOverridingTierIfNeeded();

            //now make the NPC data explicitly, and make them unassigned
            NPCStateDescriptor newDescriptor = NPCStateDescriptor.CreateBrandNew(newEntity.PrimaryKeyID);
            newDescriptor.Entity = newEntity;
            newDescriptor.SuperRegionID = Mission.GetRegion().SuperRegion.SuperRegionPrimaryKeyID;
            newDescriptor.SetRegionID(Mission.GetRegion().RegionPrimaryKeyID); //yes, set this during world initialization even though this is usually a no-no :)
            newDescriptor.ChunkID = -1;
            newDescriptor.LocationType = NPCLocationType.InTacticalUnitSpace;
            newDescriptor.TargetChunkID = -1;
            newDescriptor.TargetRegionID = -1;
            // The descriptor is registered in the world before post-processing. Post-processing
            // looks the descriptor up by ID to set the profession, and would not find it
            // otherwise.
            World.Instance.NPCStateDescriptors.Add(newDescriptor); //might as well
            Game.Instance.NeedToSaveWorldToDisk = true;
            newEntity.CreateNewPostProcessing( OverridingProfessionType );
            // During world generation the NPC is not queued on the result. It is queued only when
            // this process is generating the result.
            if ( !Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade )
                Result.AddNewlyCreatedNPC( newDescriptor );
            return newDescriptor;
        }
        else //this isn't really the best place for this, but it'll do as a "just to be safe" thing, which is enough for just this case!
        {
            NPCStateDescriptor newDescriptor = Result.GetNextNewlyCreatedNPCAndAddToWorldAndChunkIfNotNull( null );
            return newDescriptor;
        }
    }
    public static NPCStateDescriptor CreateNewForTacticalUnit(long EntityIDFromChunkOwner, GameEntityType Type, SuperRegion SuperRegion )
    {
        // A null super-region returns null before the ID check, so a bad ID with no super-region
        // does not throw.
        if ( SuperRegion == null ) return null; //no one to belong to!

        if ( EntityIDFromChunkOwner <= 0 )
        {
            Configuration.WriteToInfoFile( "NegativeOneInvestigation.txt", "In GameEntity::CreateNew:" + EntityIDFromChunkOwner );
            throw new System.Exception( "In GameEntity::CreateNew:" + EntityIDFromChunkOwner );
        }
        GameEntity newEntity = new GameEntity( EntityIDFromChunkOwner, Type, null);
        newEntity.SetStatsAndOverridingTierIfNeeded();

        //now make the NPC data explicitly, and make them unassigned
        NPCStateDescriptor newDescriptor = NPCStateDescriptor.CreateBrandNew(newEntity.PrimaryKeyID);
        newDescriptor.Entity = newEntity;
        newDescriptor.SuperRegionID = SuperRegion.SuperRegionPrimaryKeyID;
        newDescriptor.SetRegionID( -1 );
        newDescriptor.ChunkID = -1;
        newDescriptor.LocationType = NPCLocationType.InTacticalUnitSpace;
        newDescriptor.TargetChunkID = -1;
        newDescriptor.TargetRegionID = -1;
        World.Instance.NPCStateDescriptors.Add(newDescriptor); //might as well
        Game.Instance.NeedToSaveWorldToDisk = true;
        newEntity.CreateNewPostProcessing( GuardianPowerProfessionType.None );
        return newDescriptor;
    }
    /// <summary>
    /// This overload builds and registers the same unassigned descriptor as the one above, with no
    /// super-region, but returns the entity instead of the descriptor.
    /// </summary>
    public static GameEntity CreateNewForTacticalUnit(long EntityIDFromChunkOwner, GameEntityType Type)
    {
        if ( EntityIDFromChunkOwner <= 0 )
        {
            Configuration.WriteToInfoFile( "NegativeOneInvestigation.txt", "In GameEntity::CreateNew:" + EntityIDFromChunkOwner );
            throw new System.Exception( "In GameEntity::CreateNew:" + EntityIDFromChunkOwner );
        }
        GameEntity newEntity = new GameEntity( EntityIDFromChunkOwner, Type, null);
        newEntity.SetStatsAndOverridingTierIfNeeded();

        //now make the NPC data explicitly, and make them unassigned
        NPCStateDescriptor newDescriptor = NPCStateDescriptor.CreateBrandNew(newEntity.PrimaryKeyID);
        newDescriptor.Entity = newEntity;
        newDescriptor.SuperRegionID = -1;
        newDescriptor.SetRegionID( -1 );
        newDescriptor.ChunkID = -1;
        newDescriptor.LocationType = NPCLocationType.InTacticalUnitSpace;
        newDescriptor.TargetChunkID = -1;
        newDescriptor.TargetRegionID = -1;
        World.Instance.NPCStateDescriptors.Add(newDescriptor); //might as well
        Game.Instance.NeedToSaveWorldToDisk = true;
        newEntity.CreateNewPostProcessing( GuardianPowerProfessionType.None );
        return newEntity;
    }

    public static void AddNPCDataIfNotAlreadyHeld( GameEntity Entity )
        {
            if (Entity == null) return;
            // This checks GetCanBeNPC(true, false). Post-processing uses (false, false) and (true,
            // true), so the three sets of types can differ.
            if (Entity.TypeData.Category == GameEntityCategory.Actor
                && Entity.TypeData.ActorSubData.GetCanBeNPC(true, false))
            {
                //if we don't have NPC state data already, add it. Otherwise if we do, just leave it alone
                NPCStateDescriptor descriptor = World.Instance.FindDescriptorForNPC(Entity.PrimaryKeyID);
                // An existing descriptor is left untouched, so calling this again for the same
                // entity never creates a duplicate record.
                if (descriptor != null) return; //nothing to do here

                descriptor = NPCStateDescriptor.CreateBrandNew(Entity.PrimaryKeyID);
                descriptor.Entity = Entity;
                if (Entity.CurrentChunk != null && Entity.CurrentChunk.Region != null)
                {
                    descriptor.SetRegionID( Entity.CurrentChunk.Region.RegionPrimaryKeyID );
                    descriptor.ChunkID = Entity.CurrentChunk.ChunkPrimaryKeyID;
                    descriptor.LocationWithinChunk = Entity.CurrentLocation;
                }
                else
                {
                    descriptor.SetRegionID( -1 );
                    descriptor.ChunkID = -1;
                }
                // LocationType is InChunk even when no chunk or region is known. In that case
                // ChunkID and RegionID are -1.
                descriptor.LocationType = NPCLocationType.InChunk;
                descriptor.TargetChunkID = -1;
                descriptor.TargetRegionID = -1;
                World.Instance.NPCStateDescriptors.Add(descriptor);
                Game.Instance.NeedToSaveWorldToDisk = true;
            }
        }
    private void CreateNewPostProcessing(GuardianPowerProfessionType OverridingProfessionType)
    {
        if ( TypeData.AutomaticallyHasOngoingCondition != OngoingConditionType.None )
            this.AddOngoingCondition( OngoingCondition.Create( TypeData.AutomaticallyHasOngoingCondition ) );

        switch ( this.TypeData.Category )
        {
            case GameEntityCategory.StaticObject:
                break; //no special processing they can't do anything
            case GameEntityCategory.Actor:
                if (TypeData.ActorSubData.GetCanBeNPC(false, false))
                {
                    CharacterInstanceSubData.FirstName = TypeData.ActorSubData.GetRandomFirstName();
                    CharacterInstanceSubData.NameCharacterSeparator = TypeData.ActorSubData.BaseSeparatorBetweenFirstAndLastName;
                    CharacterInstanceSubData.LastName = TypeData.ActorSubData.GetRandomLastName();

                    DialogueType[] dialogueList = TypeData.ActorSubData.AvailableDialogueTypes;
                    // An entity that has been transformed takes its dialogue choices from its
                    // untransformed type rather than its current one.
                    if (CharacterInstanceSubData.TypeAsUntransformedCharacter != GameEntityType.None
                        && CharacterInstanceSubData.TypeAsUntransformedCharacter != TypeData.Type)
                        dialogueList = GameEntityTypeData.Lookup[(int)CharacterInstanceSubData.TypeAsUntransformedCharacter].ActorSubData.AvailableDialogueTypes;
                    // With a null dialogue list, DialogueType stays at its default. If the list
                    // has zero entries, Next(0, 0) is called.
                    if (dialogueList != null)
                        CharacterInstanceSubData.DialogueType = dialogueList[Configuration.PermanentRandom.Next(0, dialogueList.Length)];

                    //now do the its-new-so-there-isn't-anything-here-yet check
                    if (TypeData.ActorSubData.GetCanBeNPC(true, true))
                    {
                        NPCStateDescriptor descriptor = World.Instance.FindDescriptorForNPC(this.PrimaryKeyID);
                        if (descriptor != null)
                            descriptor.InitializeProfessionAndDesiredBuildings( OverridingProfessionType, Configuration.PermanentRandom );
                    }
                }
                // Portraits are picked for any entity with character data, monsters included, and
                // not only for NPCs.
                if (this.CharacterInstanceSubData != null)
                {
                    if (TypeData.ActorSubData != null && TypeData.ActorSubData.PortraitImages != null)
                        this.CharacterInstanceSubData.PortraitIndex = Configuration.PermanentRandom.Next(0, TypeData.ActorSubData.PortraitImages.Length);
                }
                break;
        }
    }

    public void InitilializeWorkingRandomFromGameEntityID()
    {
        // The ID is reduced modulo int.MaxValue so the cast to int below cannot overflow. For
        // example, 2147483650 becomes 3. Two IDs that differ by a multiple of int.MaxValue will
        // get the same seed.
        long clampedSeed = this.PrimaryKeyID % int.MaxValue; //clamp this to an int, because otherwise mersenne twister will just do modulo that; this makes it far less restrictive as a seed
        workingRandom.ReinitializeWithSeed( (int)clampedSeed ); //initialize this for this one entity here, based on the ID
    }
    /// <summary>
    /// Scale is seeded from the entity ID, so a given entity always gets the same
    /// MaximumBaseScaleSim every time this runs. Types whose scale range is exactly 1 to 1 keep 1.
    /// </summary>
    public void ProcedurallyApplyNonStatAllocations()
    {
        if (TypeData.MinimumScaleMultiplier < 1f
            || TypeData.MaximumScaleMultiplier > 1f)
        {
            InitilializeWorkingRandomFromGameEntityID();
            // The +0.01 lets the top of the range be reached. For a range of 0.8 to 1.2 the draw
            // comes from 0.8 to 1.21.
            MaximumBaseScaleSim = workingRandom.NextFloat(TypeData.MinimumScaleMultiplier, TypeData.MaximumScaleMultiplier + 0.01f);
        }
    }
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
        // Record layout: a leading 1, the serialization version, type, ID, location and scale,
        // then optional sections each opened by a numeric tag (2, 3, 4, 5, 6, 7, 8, 13, 9, 10, 12,
        // 19, 21, 22, 24, 26, 27) and closed by a final -1. A reader has to consume the fields of
        // each section in exactly this order, so a new field goes into a new tag rather than into
        // the middle of an existing section.
        Buffer.Add( 1 ).AddDelimiterAnd( GAME_ENTITY_SERIALIZATION_VERSION ).AddDelimiterAnd( (int)TypeData.Type ).AddDelimiterAnd( PrimaryKeyID ).AddDelimiterAnd( CurrentLocation.X ).AddDelimiterAnd( CurrentLocation.Y ).AddDelimiterAnd( CurrentScaleSim );
        if ( TypeData.Category == GameEntityCategory.Actor )
            Buffer.AddDelimiterAnd( 2 ).AddDelimiterAnd( (int)ActorInstanceSubData.Stance ).AddDelimiterAnd( (int)ActorInstanceSubData.Facing );
        // Stamina is floored to a whole number before writing, so 12.7 lost stamina is stored as
        // 12. Lost mana is written only when sending over the network; a disk save always records
        // 0.
        Buffer.AddDelimiterAnd( 3 ).AddDelimiterAnd( Mathf.FloorToInt( this.lostStamina ) ).AddDelimiterAnd( IsForSendingOverNetwork ? this.lostMana : 0 ).AddDelimiterAnd( this.OverridingAttackPower );
        if ( PlayerCharacterInstanceSubData != null )
        {
            // Only player characters write section 4. It reads ActorInstanceSubData.Cooldowns
            // without a null check on ActorInstanceSubData, so a player character has to be an
            // Actor. The cooldown count goes first so the reader knows how many triples of type,
            // highest remaining and remaining follow.
            Buffer.AddDelimiterAnd( 4 ).AddDelimiterAnd( PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly ).AddDelimiterAnd( PlayerCharacterInstanceSubData.WorldMapLocationSim.X ).AddDelimiterAnd( PlayerCharacterInstanceSubData.WorldMapLocationSim.Y ).AddDelimiterAnd( (int)PlayerCharacterInstanceSubData.WorldMapStatus ).AddDelimiterAnd( ActorInstanceSubData.Cooldowns == null ? 0 : ActorInstanceSubData.Cooldowns.Count );
            if ( ActorInstanceSubData.Cooldowns != null )
                for ( int i = 0; i < ActorInstanceSubData.Cooldowns.Count; i++ )
                {
                    CooldownListEntry entry = ActorInstanceSubData.Cooldowns[i];
                    Buffer.AddDelimiterAnd( (int)entry.CooldownType ).AddDelimiterAnd( entry.HighestRemainingCooldownSinceLastClear ).AddDelimiterAnd( entry.RemainingCooldownUntilNextClear );
                }
        }
        // No tag 5 is written when the list is null or empty. With a non-empty list, tag 5 is
        // still written even if every condition is skipped, and the count is then 0.
        if ( this.OngoingConditions != null && this.OngoingConditions.Count > 0 )
        {
            // The counting loop has to skip exactly the same conditions as the writing loop below.
            // If the two filters differ, the count will not match the number of entries that
            // follow.
            int count = 0;
            for ( int i = 0; i < this.OngoingConditions.Count; i++ )
            {
                OngoingCondition typeData = this.OngoingConditions[i];
                if ( !IsForSendingOverNetwork && typeData.TypeData.IsNotSerializedToDisk )
                    continue;
                count++;
            }

            Buffer.AddDelimiterAnd( 5 ).AddDelimiterAnd( count );
            for ( int i = 0; i < this.OngoingConditions.Count; i++ )
            {
                OngoingCondition typeData = this.OngoingConditions[i];
                if ( !IsForSendingOverNetwork && typeData.TypeData.IsNotSerializedToDisk )
                    continue;
                Buffer.AddDelimiter();
                typeData.SerializeTo( Buffer );
            }
        }
        if ( TypeData.Category == GameEntityCategory.StaticObject )
        {
            Buffer.AddDelimiterAnd( 6 );
            Buffer.AddDelimiterAnd( this.StaticObjectInstanceSubData.HasBeenSeized );
        }
        // Tag 7 appears only when the inventory exists and holds at least one item, so an empty
        // inventory leaves no trace in the record.
        if ( this.Inventory != null && this.Inventory.GetHasAnyItems() )
        {
            Buffer.AddDelimiterAnd( 7 ).AddDelimiter();
            this.Inventory.SerializeTo( Buffer );
        }
        // -1 means no creator. CreatedByEntityWithID keeps that value unless CreateNew set it from
        // a creating entity.
        if ( this.CreatedByEntityWithID >= 0 )
        {
            Buffer.AddDelimiterAnd( 8 ).AddDelimiterAnd( CreatedByEntityWithID );
        }
        if ( TypeData.Category == GameEntityCategory.Actor )
        {
            // Times are rounded to whole numbers on write, so 3.4 seconds to live is saved as 3.
            // Any fraction of a second is lost.
            Buffer.AddDelimiterAnd( 13 ).AddDelimiterAnd( Mathf.RoundToInt( ActorInstanceSubData.TimeToLive ) );
            Buffer.AddDelimiterAnd( Mathf.RoundToInt( ActorInstanceSubData.TimeLeftBeforeAppearing ) );
            Buffer.AddDelimiterAnd( ActorInstanceSubData.MessageToShow );
            Buffer.AddDelimiterAnd( ActorInstanceSubData.OverridingTier );
        }
		if (CharacterInstanceSubData != null)
		{
            // DialogueType None writes no tag 9, so the reader must treat a missing tag 9 as None.
            if (CharacterInstanceSubData.DialogueType != DialogueType.None)
            {
                Buffer.AddDelimiterAnd( 9 ).AddDelimiterAnd( (int)CharacterInstanceSubData.DialogueType );
            }
            Buffer.AddDelimiterAnd( 10 );
            Buffer.AddDelimiterAnd( CharacterInstanceSubData.FirstName );
            Buffer.AddDelimiterAnd( CharacterInstanceSubData.LastName );
            Buffer.AddDelimiterAnd( CharacterInstanceSubData.NameCharacterSeparator );
            Buffer.AddDelimiterAnd( (int)CharacterInstanceSubData.BossType );
            Buffer.AddDelimiterAnd( CharacterInstanceSubData.PortraitIndex );
            Buffer.AddDelimiterAnd( (int)CharacterInstanceSubData.TypeAsUntransformedCharacter );
            Buffer.AddDelimiterAnd( CharacterInstanceSubData.RandomSeed );
			Buffer.AddDelimiterAnd( CharacterInstanceSubData.MaxHealthMultiplier );
			Buffer.AddDelimiterAnd( CharacterInstanceSubData.UpgradedMaxManaPoints );
			Buffer.AddDelimiterAnd( CharacterInstanceSubData.UpgradedMagicalAttackPoints );
			// Equipment is counted first and tag 12 is written only when at least one slot holds
			// an item. Empty or null slots are never written, and each item that is written is
			// preceded by its slot type.
			if ( CharacterInstanceSubData.EquipmentSlots != null )
			{
				int count = 0;
				for ( int i = 0; i < CharacterInstanceSubData.EquipmentSlots.Length; i++ )
				{
					EquipmentSlot slot = CharacterInstanceSubData.EquipmentSlots[i];
					if ( slot == null || slot.EquippedItem == null )
						continue;
					count++;
				}
			
				if ( count > 0 )
				{
					Buffer.AddDelimiterAnd( 12 ).AddDelimiterAnd( count );
				
					for ( int i = 0; i < CharacterInstanceSubData.EquipmentSlots.Length; i++ )
					{
						EquipmentSlot slot = CharacterInstanceSubData.EquipmentSlots[i];
						if ( slot == null || slot.EquippedItem == null )
							continue;
						Buffer.AddDelimiterAnd( (int)slot.Type );
						Buffer.AddDelimiter();
						slot.EquippedItem.SerializeTo( Buffer );
					}
				}
			}
		}
		// The nickname is written only when it is non-empty, which saves the space a blank field
		// would take.
		if ( CharacterInstanceSubData != null && CharacterInstanceSubData.Nickname != null && CharacterInstanceSubData.Nickname != "" )
		{
			Buffer.AddDelimiterAnd( 19 );
			Buffer.AddDelimiterAnd( CharacterInstanceSubData.Nickname );
		}
        if ( TypeData.Category == GameEntityCategory.Actor )
        {
            // Tag 21 is written when either list has entries. Both counts are then always present,
            // with 0 standing in for a null list, so the reader can always parse two counted
            // lists.
            if ((ActorInstanceSubData.BlacklistedPlayerAccountIDsForPickup != null && ActorInstanceSubData.BlacklistedPlayerAccountIDsForPickup.Count > 0)
                || (ActorInstanceSubData.WhitelistedPlayerAccountIDsForPickup != null && ActorInstanceSubData.WhitelistedPlayerAccountIDsForPickup.Count > 0))
            {
                Buffer.AddDelimiterAnd( 21 );
                if ( ActorInstanceSubData.BlacklistedPlayerAccountIDsForPickup == null )
                    Buffer.AddDelimiterAnd( 0 );
                else
                {
                    Buffer.AddDelimiterAnd( ActorInstanceSubData.BlacklistedPlayerAccountIDsForPickup.Count );
                    for ( int i = 0; i < ActorInstanceSubData.BlacklistedPlayerAccountIDsForPickup.Count; i++ )
                        Buffer.AddDelimiterAnd( ActorInstanceSubData.BlacklistedPlayerAccountIDsForPickup[i] );
                }
                if ( ActorInstanceSubData.WhitelistedPlayerAccountIDsForPickup == null )
                    Buffer.AddDelimiterAnd( 0 );
                else
                {
                    Buffer.AddDelimiterAnd( ActorInstanceSubData.WhitelistedPlayerAccountIDsForPickup.Count );
                    for ( int i = 0; i < ActorInstanceSubData.WhitelistedPlayerAccountIDsForPickup.Count; i++ )
                        Buffer.AddDelimiterAnd( ActorInstanceSubData.WhitelistedPlayerAccountIDsForPickup[i] );
                }
            }
            // Movement deltas go out for every network send, but a player character's deltas are
            // never saved to disk.
            if ( IsForSendingOverNetwork || PlayerCharacterInstanceSubData == null )
            {
                    Buffer.AddDelimiterAnd( 22 ).AddDelimiterAnd( ActorInstanceSubData.TargetMovementDeltaX ).AddDelimiterAnd( ActorInstanceSubData.TargetMovementDeltaY );
            }
        }
        if ( this.ParentEntity != null )
        {
            Buffer.AddDelimiterAnd( 24 ).AddDelimiterAnd( this.ParentEntity.PrimaryKeyID );
        }
        if ( TypeData.Category == GameEntityCategory.Actor && (TypeData.ActorSubData.SineWaveDisplacementAtMaximumTimeToLive != 0 || TypeData.ActorSubData.AdditionalSineWaveDisplacementAtNoRemainingTimeToLive != 0))
        {
            Buffer.AddDelimiterAnd( 26 ).AddDelimiterAnd( ActorInstanceSubData.OriginalDXForSineMovementCalculation ).AddDelimiterAnd( ActorInstanceSubData.OriginalDYForSineMovementCalculation );
        }
        // Death timing and the two removal flags are sent only over the network. A negative value
        // means the server has not processed a death, so nothing is sent.
        if ( IsForSendingOverNetwork )
        {
            if ( SecondsSinceDeathByProcessedByServer >= 0f )
            {
                Buffer.AddDelimiterAnd( 27 );
                Buffer.AddDelimiterAnd( SecondsSinceDeathByProcessedByServer );
                Buffer.AddDelimiterAnd( this.ToBeRemovedAfterShrinks );
                Buffer.AddDelimiterAnd( this.DoNotSetDirectly_ToBeRemovedNow );
            }
        }
        // -1 is the end marker. Every tag used here is positive, so the reader can stop at -1
        // without confusion.
        Buffer.AddDelimiterAnd( -1 );
    }
}
