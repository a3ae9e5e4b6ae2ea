/*
 * Rebuilds a GameEntity from a sectioned binary stream, then keeps its position, floating text and
 * tile registration in step with the chunk it lives in. DeserializeFrom reads tagged sections
 * until an end marker. Section 1 creates the entity and later sections fill its sub-data;
 * afterwards it raises ID counters, sets stats and heals stamina. ConstructNonSerializedData then
 * regenerates random cosmetic values from a seed, so they never need storing. Movement goes
 * through SetCurrentLocationInner, which writes both the double and the rounded integer location
 * and runs a collision check after each step. RefreshSpatialPartitioning maps the collision
 * footprint onto chunk tiles, keeping TilesUnderCollisionFootprint and each tile's own entity list
 * mirror images of each other.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class GameEntity
{
    #region Initialization and Deserialization
    /// <summary>
    /// Reads a game entity from the stream, section by section, until the end marker is reached.
    /// </summary>
    public static GameEntity DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, Chunk Chunk, bool IsLoadingFromNetwork, out ZenmevelPoint DeserializedRawLocation )
    {
        // Stays 0 until section 1 is read. All other sections and the post-processing branch on
        // it, and they use the entity section 1 creates, so the stream must open with section 1.
        int serializationVersion = 0;
        // Assigned only in section 1; every other branch and the post-processing block dereference
        // it.
        GameEntity entityToReturn = null;

        // Hard-wired false, so the Debug.Log dumps of the buffer's remaining contents only run
        // when this is edited to true.
        bool boolIWantToDoTemporaryDebugWork = false;

        if ( boolIWantToDoTemporaryDebugWork )
            Debug.Log( "starting:" + InputBuffer.DebugOnly_GetRemainingContentsAsSeparateString() );

        bool endReached;

        endReached = false;
        // An out parameter must be assigned on every path, so it gets a value before any section
        // is read.
        DeserializedRawLocation = ZenmevelPoint.ZeroZeroPoint;
        while ( !endReached )
        {
            // Each section starts with an int ordinal. -1 ends the entity, and 1 to 27 (with gaps
            // at 23 and 25) select a block. Any other value throws.
            int sectionOrdinal = InputBuffer.ReadInt32();

            if ( boolIWantToDoTemporaryDebugWork )
                Debug.Log( "partType:" + sectionOrdinal + ":" + InputBuffer.DebugOnly_GetRemainingContentsAsSeparateString() );

            switch ( sectionOrdinal )
            {
                case -1:
                    // The break below leaves only the switch, not the while loop; the loop ends
                    // through this flag.
                    endReached = true;
                    break;
                case 1: //base entity
                    #region 1 base entity
                    {
                        // Format version written with the entity. Streams of older versions still
                        // carry fields that are read and discarded further down, so the read
                        // position stays aligned.
                        serializationVersion = InputBuffer.ReadInt32();
                        GameEntityType newEntityType = (GameEntityType)InputBuffer.ReadInt32();
                        long newPrimaryKeyID = InputBuffer.ReadInt64();

                        // The constructor receives the chunk, which is why CurrentChunk can
                        // already be tested a few lines below.
                        entityToReturn = new GameEntity( newPrimaryKeyID, newEntityType, Chunk );

                        // Arguments are evaluated left to right, so X is read before Y. The raw
                        // point goes back to the caller through the out parameter even when there
                        // is no chunk to place the entity in.
                        DeserializedRawLocation = ZenmevelPoint.Create( InputBuffer.ReadInt32(), InputBuffer.ReadInt32() );

                        // Scale exists from version 41; older streams leave CurrentScaleSim at
                        // whatever the constructor set.
                        if ( serializationVersion >= 41 )
                            entityToReturn.CurrentScaleSim = InputBuffer.ReadFloat();

                        if ( entityToReturn.CurrentChunk != null )
                        {
                            // Placement skips collision and passes true for the last argument.
                            // PriorLocation is then copied from the resulting integer location, so
                            // both start out equal.
                            entityToReturn.SetCurrentLocation( DeserializedRawLocation, CollisionType.SkipCollision, true );
                            if ( entityToReturn.ActorInstanceSubData != null )
                                entityToReturn.ActorInstanceSubData.PriorLocation = entityToReturn.currentLocation;
                        }

                        // Every loaded static object is flagged to skip all later collisions of
                        // itself against others.
                        if ( entityToReturn.StaticObjectInstanceSubData != null )
                            entityToReturn.StaticObjectInstanceSubData.SkipAllFurtherCollisionsOfThisWithOthers = true;
                    }
                    #endregion
                    break;
                case 2: //actor
                    #region 2 actor
                    {
                        // The instance may already exist from the constructor; it is only created
                        // when missing.
                        if ( entityToReturn.ActorInstanceSubData == null )
                            entityToReturn.ActorInstanceSubData = new GameEntityInstanceActorSubData( entityToReturn );

                        entityToReturn.ActorInstanceSubData.Stance = (ActorImageStance)InputBuffer.ReadInt32();
                        entityToReturn.ActorInstanceSubData.SetFacing( (ActorFacingDirection)InputBuffer.ReadInt32(), true );

                        // Before version 2 the names lived in this section. They are always read
                        // to advance the stream, but only applied when the type can be an NPC.
                        if ( serializationVersion < 2 )
                        {
                            string firstName = InputBuffer.ReadString();
                            string lastName = InputBuffer.ReadString();
                            if ( entityToReturn.TypeData.ActorSubData.GetCanBeNPC( false, false ) )
                            {
                                entityToReturn.CharacterInstanceSubData.FirstName = firstName;
                                entityToReturn.CharacterInstanceSubData.LastName = lastName;
                                entityToReturn.CharacterInstanceSubData.NameCharacterSeparator = entityToReturn.TypeData.ActorSubData.BaseSeparatorBetweenFirstAndLastName;
                            }
                        }
                        // Stance and facing were still read so the stream advances; a type without
                        // actor data then drops the instance object again.
                        if ( entityToReturn.TypeData.ActorSubData == null )
                            entityToReturn.ActorInstanceSubData = null; //turns out this has no such data
                    }
                    #endregion
                    break;
                case 3: //misc per entity sim data
                    #region 3 misc per entity sim data
                    {
                        // Fields are read in the order they were written, and values no longer
                        // used are read and discarded. Example: version 31 reads spell points,
                        // spell points again and AnimationStatus (three ints), then takes the
                        // final else branch and zeroes lostMana and lostStamina.
                        if ( serializationVersion < 30 )
                            InputBuffer.ReadInt32();
                                //lastLocationDisciplineSkillCheckIsIn, but that was moved elsewhere
                        if ( serializationVersion < 32 )
                            InputBuffer.ReadInt32(); //spell points used
                        else
                        {
                            // The slot exists from version 32, but only streams at or above
                            // GAME_ENTITY_SERIALIZATION_VERSION interpret it as lostStamina; lower
                            // versions discard it.
                            if ( serializationVersion >= GAME_ENTITY_SERIALIZATION_VERSION )
                                entityToReturn.lostStamina = InputBuffer.ReadInt32();
                            else
                                InputBuffer.ReadInt32();
                        }

                        if ( serializationVersion < 30 )
                            InputBuffer.ReadInt32(); //mana regen progress
                        if ( serializationVersion < 32 )
                            InputBuffer.ReadInt32(); //spell points used
                        else
                            entityToReturn.lostMana = InputBuffer.ReadInt32();
                        if ( serializationVersion < 30 )
                        {
                            InputBuffer.ReadInt32(); //StealthStatusPts
                            InputBuffer.ReadInt32(); //StealthAnimationTimeLeft
                            InputBuffer.ReadInt32(); //StealthTextColor
                            InputBuffer.ReadInt32(); //HasTakenNonSneakPenalty
                        }
                        if ( serializationVersion < 53 )
                            InputBuffer.ReadInt32(); //AnimationStatus

                        //old zone tag stuff
                        if ( serializationVersion < 30 )
                            InputBuffer.ReadInt32();
                        if ( serializationVersion < 31 )
                            InputBuffer.ReadInt32();

                        // From version 37 up to the current version this slot held two ints; the
                        // current format stores a single float attack power instead.
                        if ( serializationVersion >= 37 )
                        {
                            if ( serializationVersion >= GAME_ENTITY_SERIALIZATION_VERSION )
                                entityToReturn.OverridingAttackPower = InputBuffer.ReadFloat();
                            else
                            {
                                //previously this was mana-- mana attack and damage
                                InputBuffer.ReadInt32();
                                InputBuffer.ReadInt32();
                            }
                        }
                        else
                        {
                            // Streams before version 37 start with no lost mana or stamina.
                            entityToReturn.lostMana = 0;
                            entityToReturn.lostStamina = 0;
                        }
                    }
                    #endregion
                    break;
                case 4: //player character
                    #region 4 player character
                    {
                        // Later in this section cooldowns are written into ActorInstanceSubData,
                        // so that object must already exist from sections 1 or 2.
                        if ( entityToReturn.PlayerCharacterInstanceSubData == null )
                            entityToReturn.PlayerCharacterInstanceSubData = new GameEntityInstancePlayerCharacterSubData();
                        // World map flag and integer sim position are always present; the status
                        // enum appears from version 45.
                        entityToReturn.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly = InputBuffer.ReadBool();
                        entityToReturn.PlayerCharacterInstanceSubData.WorldMapLocationSim.X = InputBuffer.ReadInt32();
                        entityToReturn.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y = InputBuffer.ReadInt32();
                        if ( serializationVersion >= 45 )
                            entityToReturn.PlayerCharacterInstanceSubData.WorldMapStatus = (PlayerWorldMapStatus)InputBuffer.ReadInt32();

                        // The non-sim draw position is seeded from the sim X and Y just read, so
                        // both start identical.
                        entityToReturn.PlayerCharacterInstanceSubData.WorldMapLocationDrawNonSim = new Vector2(
                            entityToReturn.PlayerCharacterInstanceSubData.WorldMapLocationSim.X,
                            entityToReturn.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y );

                        // Obsolete fields are read and discarded by version range: one int before
                        // 28; one int for versions 21 and 22 only; and before 36, an int from 33
                        // on plus an int and two bools from 35 on.
                        if ( serializationVersion < 28 )
                            InputBuffer.ReadInt32();
                        if ( serializationVersion >= 21 && serializationVersion < 23 )
                            InputBuffer.ReadInt32();
                        if ( serializationVersion < 36 )
                        {
                            if ( serializationVersion >= 33 )
                                InputBuffer.ReadInt32();
                            if ( serializationVersion >= 35 )
                            {
                                InputBuffer.ReadInt32();
                                InputBuffer.ReadBool();
                                InputBuffer.ReadBool();
                            }
                        }
                        if ( serializationVersion >= 44 )
                        {
                            // From version 44 the section holds a count, then that many entries of
                            // type, highest remaining cooldown and remaining cooldown. The list is
                            // replaced, not merged, and a count of 0 leaves it empty.
                            int cooldownCount = InputBuffer.ReadInt32();
                            entityToReturn.ActorInstanceSubData.Cooldowns = new List<CooldownListEntry>();
                            for ( int i = 0; i < cooldownCount; i++ )
                            {
                                // Created with 0, after which both timing fields are overwritten
                                // from the stream.
                                CooldownListEntry entry = CooldownListEntry.Create( (CooldownType)InputBuffer.ReadInt32(), 0f );
                                entry.HighestRemainingCooldownSinceLastClear = InputBuffer.ReadFloat();
                                entry.RemainingCooldownUntilNextClear = InputBuffer.ReadFloat();
                                entityToReturn.ActorInstanceSubData.Cooldowns.Add( entry );
                            }
                        }
                    }
                    #endregion
                    break;
                case 5: //OngoingConditions
                    #region 5 OngoingConditions
                    {
                        if ( entityToReturn.OngoingConditions == null )
                            entityToReturn.OngoingConditions = new List<OngoingCondition>();

                        // Cleared first so a repeated section never duplicates entries.
                        entityToReturn.OngoingConditions.Clear();
                        int count = InputBuffer.ReadInt32();
                        for ( int i = 0; i < count; i++ )
                        {
                            OngoingCondition condition = OngoingCondition.DeserializeFrom( InputBuffer, serializationVersion, IsLoadingFromNetwork );
                            // Every condition is fully read even when rejected, keeping the stream
                            // aligned. Only those whose added-logic call returns true are kept.
                            if ( condition.ProcessConditionAddedLogic( entityToReturn ) )
                                entityToReturn.OngoingConditions.Add( condition );
                        }
                    }
                    #endregion
                    break;
                case 6: //hasBeenSeized
                    #region 6 hasBeenSeized
                    {
                        // Before version 15 an old int leads the section. Before 51 the parent ID
                        // is a 32-bit int here; section 24 carries it as a long. From version 19
                        // the seized flag follows.
                        if ( serializationVersion < 15 )
                            InputBuffer.ReadInt32(); //old ro

                        if ( serializationVersion < 51 )
                            entityToReturn.ParentEntityIDToFind = InputBuffer.ReadInt32();
                        if ( serializationVersion >= 19 )
                            entityToReturn.StaticObjectInstanceSubData.HasBeenSeized = InputBuffer.ReadBool();
                    }
                    #endregion
                    break;
                case 7: //inventory
                    #region 7 inventory
                    {
                        // Replaces any existing inventory outright with the deserialized one.
                        entityToReturn.Inventory = Inventory.DeserializeFrom( InputBuffer, serializationVersion );
                    }
                    #endregion
                    break;
                case 8: //createdBy
                    #region 8 createdBy
                    {
                        entityToReturn.CreatedByEntityWithID = InputBuffer.ReadInt64();
                        // For versions 3 through 47 an extra int follows the creator ID and is
                        // discarded.
                        if ( serializationVersion >= 3 && serializationVersion < 48 )
                            InputBuffer.ReadInt32(); //wasCreatedByPlayer
                    }
                    #endregion
                    break;
                case 9: //character instance sub data
                    #region 9 character instance sub data
                    {
                        // Before version 26 a count of int and string pairs follows the dialogue
                        // type; both parts are read and dropped.
                        entityToReturn.CharacterInstanceSubData.DialogueType = (DialogueType)InputBuffer.ReadInt32();

                        if ( serializationVersion < 26 )
                        {
                            int questCount = InputBuffer.ReadInt32();
                            for ( int i = 0; i < questCount; i++ )
                            {
                                InputBuffer.ReadInt32();
                                InputBuffer.ReadString();
                            }
                        }
                    }
                    #endregion
                    break;
                case 10: //character instance sub data, part 2
                    #region 10 character instance sub data, part 2
                    {
                        entityToReturn.CharacterInstanceSubData.FirstName = InputBuffer.ReadString();
                        entityToReturn.CharacterInstanceSubData.LastName = InputBuffer.ReadString();
                        // Actors whose type allows only first names get the last name blanked even
                        // when the stream held one.
                        if ( entityToReturn.TypeData.Category == GameEntityCategory.Actor && entityToReturn.TypeData.ActorSubData.ShouldOnlyHaveFirstNames )
                            entityToReturn.CharacterInstanceSubData.LastName = ""; // just in case our old data had some last names
                        // Before version 30, archetype picks and five attribute ints sit here; the
                        // spec pick only exists from version 20.
                        if ( serializationVersion < 30 )
                        {
                            InputBuffer.ReadInt32(); //school archetype pick
                            if ( serializationVersion >= 20 )
                                InputBuffer.ReadInt32(); //spec archetype pick
                            InputBuffer.ReadInt32(); //Strength
                            InputBuffer.ReadInt32(); //Agility
                            InputBuffer.ReadInt32(); //Toughness
                            InputBuffer.ReadInt32(); //Creativity
                            InputBuffer.ReadInt32(); //Leadership
                        }
                        // Before version 11 no separator was stored, so the type's base separator
                        // is used.
                        if ( serializationVersion >= 11 )
                            entityToReturn.CharacterInstanceSubData.NameCharacterSeparator = InputBuffer.ReadString();
                        else
                            entityToReturn.CharacterInstanceSubData.NameCharacterSeparator = entityToReturn.TypeData.ActorSubData.BaseSeparatorBetweenFirstAndLastName;
                        // Before version 29 a bool marks a boss: true maps to Miniboss, and false
                        // leaves BossType unchanged. From 29 the full enum is stored.
                        if ( serializationVersion < 29 )
                        {
                            //bool boss
                            if ( InputBuffer.ReadBool() )
                                entityToReturn.CharacterInstanceSubData.BossType = BossType.Miniboss;
                        }
                        else
                            entityToReturn.CharacterInstanceSubData.BossType = (BossType)InputBuffer.ReadInt32();
                        // Streams before version 22 get portrait index 0.
                        if ( serializationVersion >= 22 )
                            entityToReturn.CharacterInstanceSubData.PortraitIndex = InputBuffer.ReadInt32();
                        else
                            entityToReturn.CharacterInstanceSubData.PortraitIndex = 0;

                        // From version 23 the type the character had before any transformation is
                        // stored; the dialogue choice below depends on it.
                        if ( serializationVersion >= 23 )
                            entityToReturn.CharacterInstanceSubData.TypeAsUntransformedCharacter = (GameEntityType)InputBuffer.ReadInt32();

                        // From version 34 a per-character random seed is stored; older streams
                        // keep whatever the constructor set.
                        if ( serializationVersion >= 34 )
                            entityToReturn.CharacterInstanceSubData.RandomSeed = InputBuffer.ReadInt32();

                        if ( serializationVersion >= 43 )
                        {
                            // Clamped to at least 1, so stored values of 0 or -5 both load as 1.
                            entityToReturn.CharacterInstanceSubData.MaxHealthMultiplier = InputBuffer.ReadInt32();
                            if ( entityToReturn.CharacterInstanceSubData.MaxHealthMultiplier < 1 )
                                entityToReturn.CharacterInstanceSubData.MaxHealthMultiplier = 1;
                        }
                        // Version 59 adds the upgraded mana and magical attack points, in that
                        // order.
                        if ( serializationVersion >= 59 )
                        {
                            entityToReturn.CharacterInstanceSubData.UpgradedMaxManaPoints = InputBuffer.ReadInt32();
                            entityToReturn.CharacterInstanceSubData.UpgradedMagicalAttackPoints = InputBuffer.ReadInt32();
                        }

                        // Dialogue is picked again at random when none is stored, or for every
                        // actor from a stream older than version 27. Types without actor data are
                        // skipped entirely.
                        if ( entityToReturn.TypeData.ActorSubData != null && ( entityToReturn.CharacterInstanceSubData.DialogueType == DialogueType.None || serializationVersion < 27 ) )
                        {
                            DialogueType[] dialogueOptions = entityToReturn.TypeData.ActorSubData.AvailableDialogueTypes;
                            // A character whose untransformed type differs from its current type
                            // draws from the untransformed type's options, so a transformed
                            // character keeps the dialogue choices of its original form.
                            if ( entityToReturn.CharacterInstanceSubData.TypeAsUntransformedCharacter != GameEntityType.None && entityToReturn.CharacterInstanceSubData.TypeAsUntransformedCharacter != entityToReturn.TypeData.Type )
                            {
                                dialogueOptions = GameEntityTypeData.Lookup[(int)entityToReturn.CharacterInstanceSubData.TypeAsUntransformedCharacter].ActorSubData.AvailableDialogueTypes;
                            }
                            // A null options array leaves the stored dialogue type unchanged;
                            // otherwise one entry is drawn from Configuration.PermanentRandom.
                            if ( dialogueOptions != null )
                                entityToReturn.CharacterInstanceSubData.DialogueType = dialogueOptions[Configuration.PermanentRandom.Next( 0, dialogueOptions.Length )];
                        }
                    }
                    #endregion
                    break;
                case 11: //WasLoadedFromStartingSchoolData
                    #region 11 WasLoadedFromStartingSchoolData
                    {
                        // Only a single int is consumed; nothing from this section is kept.
                        InputBuffer.ReadInt32(); //was actual school type
                    }
                    #endregion
                    break;
                case 12: //Equipment
                    #region 12 Equipment
                    {
                        // Each entry is a slot enum followed by an item, and EquipItemInSlot
                        // places it, so equipping logic runs during load.
                        int count = InputBuffer.ReadInt32();
                        for ( int i = 0; i < count; i++ )
                        {
                            EquipmentSlotType slot = (EquipmentSlotType)InputBuffer.ReadInt32();
                            InventoryItem item = InventoryItem.DeserializeFrom( InputBuffer, serializationVersion );
                            entityToReturn.EquipItemInSlot( item, slot );
                        }
                    }
                    #endregion
                    break;
                case 13: //ActorSubDataExpansion
                    #region 13 ActorSubDataExpansion
                    {
                        // TimeToLive is always present. The time before appearing, the message and
                        // the overriding tier appear from versions 49, 42 and 53 respectively.
                        entityToReturn.ActorInstanceSubData.TimeToLive = InputBuffer.ReadInt32();
                        if ( serializationVersion >= 49 )
                            entityToReturn.ActorInstanceSubData.TimeLeftBeforeAppearing = InputBuffer.ReadInt32();

                        if ( serializationVersion >= 42 )
                            entityToReturn.ActorInstanceSubData.MessageToShow = InputBuffer.ReadString();

                        if ( serializationVersion >= 53 )
                            entityToReturn.ActorInstanceSubData.OverridingTier = InputBuffer.ReadInt32();
                    }
                    #endregion
                    break;
                case 14: //Trust
                    #region 14 Trust
                    {
                        // Each trust entry starts with an int that is discarded; the rest is
                        // handed to a Configuration helper with the version.
                        int count = InputBuffer.ReadInt32();
                        for ( int i = 0; i < count; i++ )
                        {
                            InputBuffer.ReadInt32();
                            Configuration.DeserializeTrustEntry( InputBuffer, serializationVersion );
                        }
                    }
                    #endregion
                    break;
                case 15: //PersonalityData
                    #region 15 PersonalityData
                    {
                        // Personality traits, hopes and Ilari data are read through Configuration
                        // helpers, not stored on this entity.
                        int count = InputBuffer.ReadInt32();
                        for ( int i = 0; i < count; i++ )
                            Configuration.DeserializePersonalityTrait( InputBuffer, serializationVersion );
                    }
                    #endregion
                    break;
                case 16: //Hopes
                    #region 16 Hopes
                    {
                        int count = InputBuffer.ReadInt32();
                        for ( int i = 0; i < count; i++ )
                            Configuration.DeserializeHope( InputBuffer, serializationVersion );
                    }
                    #endregion
                    break;
                case 17: //IlariData
                    #region 17 IlariData
                    {
                        Configuration.DeserializeIlariData( InputBuffer, serializationVersion );
                    }
                    #endregion
                    break;
                case 18: //Factions
                    #region 18 factions
                    {
                        // Faction entries are four ints each and are all discarded.
                        int count = InputBuffer.ReadInt32();
                        for ( int i = 0; i < count; i++ )
                        {
                            InputBuffer.ReadInt32();
                            InputBuffer.ReadInt32();
                            InputBuffer.ReadInt32();
                            InputBuffer.ReadInt32();
                        }
                    }
                    #endregion
                    break;
                case 19: //character instance sub data, part 3 -- NICKNAMES
                    #region 19 character instance sub data, part 3 -- NICKNAMES
                    {
                        // Nickname is a single string, written straight into the character
                        // sub-data.
                        entityToReturn.CharacterInstanceSubData.Nickname = InputBuffer.ReadString();
                    }
                    #endregion
                    break;
                case 20: //ProceduralCasualEncounter
                    #region 20 ProceduralCasualEncounter
                    {
                        //the procedural casual encounters have been removed
                        InputBuffer.ReadInt64();
                        // With the long just above, the layout is a long, a bool, two ints and a
                        // bool, all discarded.
                        InputBuffer.ReadBool();
                        InputBuffer.ReadInt32();
                        InputBuffer.ReadInt32();
                        InputBuffer.ReadBool();
                    }
                    #endregion
                    break;
                case 21: //actor subdata expansion two
                    #region 21 ActorSubDataExpansionTwo
                    {
                        // Each list is allocated only when its count is positive, so a count of 0
                        // leaves the existing list untouched.
                        int count = InputBuffer.ReadInt32();
                        if ( count > 0 )
                        {
                            entityToReturn.ActorInstanceSubData.BlacklistedPlayerAccountIDsForPickup = new List<int>();
                            for ( int i = 0; i < count; i++ )
                                entityToReturn.ActorInstanceSubData.BlacklistedPlayerAccountIDsForPickup.Add( InputBuffer.ReadInt32() );
                        }

                        count = InputBuffer.ReadInt32();
                        if ( count > 0 )
                        {
                            entityToReturn.ActorInstanceSubData.WhitelistedPlayerAccountIDsForPickup = new List<int>();
                            for ( int i = 0; i < count; i++ )
                                entityToReturn.ActorInstanceSubData.WhitelistedPlayerAccountIDsForPickup.Add( InputBuffer.ReadInt32() );
                        }
                    }
                    #endregion
                    break;
                case 22: //actor subdata expansion three
                    #region 22 ActorSubDataExpansionThree
                    {
                        // Target movement delta, X then Y, as two floats.
                        entityToReturn.ActorInstanceSubData.TargetMovementDeltaX = InputBuffer.ReadFloat();
                        entityToReturn.ActorInstanceSubData.TargetMovementDeltaY = InputBuffer.ReadFloat();
                    }
                    #endregion
                    break;
                case 24: //parent data
                    #region 24 parent data
                    {
                        // The parent is only recorded as an ID to find later; no lookup happens
                        // here.
                        entityToReturn.ParentEntityIDToFind = InputBuffer.ReadInt64();
                    }
                    #endregion
                    break;
                case 26: //ai data
                    #region 26
                    {
                        // Original deltas used by sine movement, X then Y.
                        entityToReturn.ActorInstanceSubData.OriginalDXForSineMovementCalculation = InputBuffer.ReadFloat();
                        entityToReturn.ActorInstanceSubData.OriginalDYForSineMovementCalculation = InputBuffer.ReadFloat();
                    }
                    #endregion
                    break;
                case 27: //SecondsSinceDeathByProcessedByServer
                    #region 27
                    {
                        // Restores death timing and both removal flags as raw values.
                        entityToReturn.SecondsSinceDeathByProcessedByServer = InputBuffer.ReadFloat();
                        entityToReturn.ToBeRemovedAfterShrinks = InputBuffer.ReadBool();
                        entityToReturn.DoNotSetDirectly_ToBeRemovedNow = InputBuffer.ReadBool();
                    }
                    #endregion
                    break;
                default:
                    // Sections carry no length, so an unknown ordinal cannot be skipped and
                    // loading stops with the rest of the buffer in the message.
                    throw new Exception( "GameEntity.DeserializeFrom: invalid sectionOrdinal: " + sectionOrdinal + " remainder of buffer:\n" + InputBuffer.DebugOnly_GetRemainingContentsAsSeparateString() );
            }

            // Leaves the loop as soon as the end marker is seen; the while condition would also
            // stop it on the next test.
            if ( endReached )
                break;
        }

        #region Post-process deserialization stuff
        {
            // The primary key is split into a stamp and an unstamped ID, and the per-stamp
            // high-water mark is raised so it is never below any loaded ID. Example: loading ID
            // 500 under a stamp whose mark is 480 sets the mark to 500; a mark of 600 stays.
            int stamp = World.Instance.GetStampFromGameEntityID( entityToReturn.PrimaryKeyID );
            long guid = World.Instance.GetGameEntityIDWithoutStamp( entityToReturn.PrimaryKeyID );
            if ( guid > World.Instance.GlobalLastGameEntityPrimaryKeyID[stamp] )
                World.Instance.GlobalLastGameEntityPrimaryKeyID[stamp] = guid;

            // Images are preloaded only for player characters.
            if ( entityToReturn.PlayerCharacterInstanceSubData != null )
                entityToReturn.PreloadAllImages();
            // Runs after every section has been read, so it sees the final type and sub-data.
            entityToReturn.SetStatsAndOverridingTierIfNeeded();

            // Versions before 43 zero stamina loss again here, after stats have been set.
            if ( serializationVersion < 43 )
                entityToReturn.lostStamina = 0;

            //do not default the stamina and mana as part of loading from network, but do so for loading
            //from a disk save or what have you.
            if ( !IsLoadingFromNetwork && ( entityToReturn.TypeData.Category != GameEntityCategory.Actor || entityToReturn.TypeData.ActorSubData.MonsterScale != MonsterScale.Minor ) )
            {
                // On disk loads (not network loads), every entity except minor-scale actors resets
                // the dungeon player peak and heals to full stamina, unless its type is flagged
                // not to heal. Non-actors short-circuit before ActorSubData is consulted.
                entityToReturn.LargestNumberOfPlayersPresentInDungeonAtTheSameTime = 0;
                if ( !entityToReturn.TypeData.ShouldNotHealWhenDeserializingFromDisk )
                    entityToReturn.SetStaminaToTrueMax();
            }

            if ( !IsLoadingFromNetwork && entityToReturn.TypeData.Category == GameEntityCategory.Actor )
            {
                // Only disk-loaded actors get this melee AI flag set to true; network loads leave
                // it unchanged.
                entityToReturn.ActorInstanceSubData.aiNonMovementSettingMelee_MayDoCheckMoveUntilActuallyMoves = true;
            }

            if ( serializationVersion < 56 )
            {
                //We fixed some logic around vengeful ghosts after version 56; any vengeful ghost in an earlier save is glitched & should get deleted when loaded
                if ( entityToReturn.TypeData.ActorSubData != null && entityToReturn.TypeData.ActorSubData.IsVengefulGhost )
                { // Make it disappear
                    // The entity is marked for removal, not dropped here, and is still returned to
                    // the caller.
                    entityToReturn.DoNotDirectlyCall_SetToBeRemovedNow( true );
                }
            }
        }
        #endregion

        return entityToReturn;
    }

    /// <summary>
    /// The shortest and most common form of the floating minor event text function.
    /// </summary>
    /// <param name="Text">Text to display.</param>
    /// <param name="Color">Color of text.</param>
    /// <param name="MovementSpeedY">Vertical speed of text.</param>
    public void CreateFloatingTextForMinorEvent( string Text, Color Color, float MovementSpeedY )
    {
        // Delegates with a time to live of 2.
        CreateFloatingTextForMinorEvent( Text, Color, MovementSpeedY, 2f );
    }

    /// <summary>
    /// Shows a floating text over the center of this entity.
    /// </summary>
    public void CreateFloatingTextForMinorEvent( string Text, Color Color, float MovementSpeedY, float TimeToLive )
    {
        // Null or empty text, or no chunk, means nothing is created.
        if ( Text == "" || Text == null || CurrentChunk == null )
            return;

        // Font, size 12 and draw layer are fixed; only text, speed, lifetime and color vary per
        // call.
        NonSimFloatingText entryNonSim = NonSimFloatingText.Create( Text, BitmapFontType.SommetBlackOutline, 12, MovementSpeedY, TimeToLive, DrawLayer.PreGUI_IngameFloatingText );
        // Centered on the entity's center of mass, computed with argument 0.
        entryNonSim.LocationCenter = CalculateCenterOfMass( 0 ).ToVector2();
        entryNonSim.Color = Color;

        // The chunk's list holds the text from here on; the entity keeps no reference to it.
        CurrentChunk.NonSimFloatingTexts.Add( entryNonSim );
    }

    public void CreateFloatingTextForMinorEventAtWeakspot( string Text, Color Color, float MovementSpeedY, int WeakspotIndex )
    {
        // Uses the same default lifetime of 2 as the center-placed overload.
        CreateFloatingTextForMinorEventAtWeakspot( Text, Color, MovementSpeedY, 2f, WeakspotIndex );
    }

    public void CreateFloatingTextForMinorEventAtWeakspot( string Text, Color Color, float MovementSpeedY, float TimeToLive, int WeakspotIndex )
    {
        if ( Text == "" || Text == null || CurrentChunk == null )
            return;

        // Missing actor data, missing weakspots or an out-of-range index all fall back to
        // centering on the entity. Example: with three weakspots, indices 0 to 2 use the spot,
        // while 3 or -1 fall back.
        if ( TypeData.ActorSubData == null || TypeData.ActorSubData.Weakspots == null || TypeData.ActorSubData.Weakspots.Count <= WeakspotIndex || WeakspotIndex < 0 )
        {
            CreateFloatingTextForMinorEvent( Text, Color, MovementSpeedY, TimeToLive );
            return;
        }

        Weakspot spot = TypeData.ActorSubData.Weakspots[WeakspotIndex];

        NonSimFloatingText entryNonSim = NonSimFloatingText.Create( Text, BitmapFontType.SommetBlackOutline, 12, MovementSpeedY, TimeToLive, DrawLayer.PreGUI_IngameFloatingText );
        // The spot's effective rectangle is computed for this entity, and the text is centered on
        // it.
        entryNonSim.LocationCenter = spot.GetEffectiveRectangle( this ).CalculateCenterPoint().ToVector2();
        entryNonSim.Color = Color;

        CurrentChunk.NonSimFloatingTexts.Add( entryNonSim );
    }

    /// <summary>
    /// The vertical main image offset, scaled by the current sim scale.
    /// </summary>
    public int GetMainImageOffsetY()
    {
        // A zero offset or an exact scale of 1 returns the stored value without rounding.
        // Otherwise, for example, an offset of -20 at scale 1.5 gives -30.
        if ( this.TypeData.MainImageOffset.Y == 0 || this.CurrentScaleSim == 1f )
        {
            return this.TypeData.MainImageOffset.Y;
        }

        return Mathf.RoundToInt( this.TypeData.MainImageOffset.Y * this.CurrentScaleSim );
    }

    /// <summary>
    /// The horizontal main image offset, taking facing into account, scaled by the current sim scale.
    /// </summary>
    public int GetMainImageOffsetX()
    {
        // A zero offset stays zero regardless of facing or scale.
        if ( this.TypeData.MainImageOffset.X == 0 )
        {
            return 0;
        }
        else if ( this.CurrentScaleSim == 1f )
        {
            // Actors take the facing-dependent offset from the type; everything else uses the raw
            // X offset.
            if ( this.ActorInstanceSubData == null )
                return this.TypeData.MainImageOffset.X;
            else
                return this.TypeData.GetMainImageOffsetX( this.ActorInstanceSubData.Facing );
        }

        // Same choice as above, then multiplied by scale and rounded to an int.
        if ( this.ActorInstanceSubData == null )
            return Mathf.RoundToInt( this.TypeData.MainImageOffset.X * this.CurrentScaleSim );
        else
            return Mathf.RoundToInt( this.TypeData.GetMainImageOffsetX( this.ActorInstanceSubData.Facing ) * this.CurrentScaleSim );
    }

    /// <summary>
    /// Recomputes cosmetic values that are never serialized. Static objects reseed from the base
    /// seed plus the low 32 bits of the primary key, so each one mirrors the same way on every
    /// load; for example, base 1000 and key 42 give seed 1042.
    /// </summary>
    public void ConstructNonSerializedData( MersenneTwister ReconstructionRandom, int BaseRandomSeedToUseToReconstructNonSerializedData )
    {
        if ( TypeData.Category == GameEntityCategory.StaticObject )
        {
            // Only static objects reseed. Other categories draw their rotation values from
            // wherever the generator's sequence currently stands, so the order in which entities
            // are processed affects their results.
            ReconstructionRandom.ReinitializeWithSeed( BaseRandomSeedToUseToReconstructNonSerializedData + (int)this.PrimaryKeyID );

            GameEntityInstanceStaticObjectSubData sub = this.StaticObjectInstanceSubData;

            // Forced flips take priority over random ones, and each random flip consumes one draw.
            // Changing the draw order (X flip, Y flip, rotation, rotation speed) changes which
            // value each one gets.
            if ( TypeData.StaticObjectSubData.AlwaysFlipHorizontally )
                sub.MirrorOnXAxis = true;
            else if ( TypeData.StaticObjectSubData.AllowedToRandomlyFlipHorizontally )
                sub.MirrorOnXAxis = ReconstructionRandom.NextBool();

            if ( TypeData.StaticObjectSubData.AlwaysFlipVertically )
                sub.MirrorOnYAxis = true;
            else if ( TypeData.StaticObjectSubData.AllowedToRandomlyFlipVertically )
                sub.MirrorOnYAxis = ReconstructionRandom.NextBool();
        }

        // Extra rotation is drawn only when the type allows a positive maximum.
        if ( this.TypeData.MaxAdditionalRandomRotationDegrees > 0 )
            this.AdditionalRotationDegrees = ReconstructionRandom.NextFloat( 0, this.TypeData.MaxAdditionalRandomRotationDegrees );

        // Equal minimum and maximum skip the draw entirely, leaving RotationSpeed untouched.
        if ( this.TypeData.MinRandomRotationSpeed != this.TypeData.MaxRandomRotationSpeed )
            this.RotationSpeed = ReconstructionRandom.NextFloat( this.TypeData.MinRandomRotationSpeed, this.TypeData.MaxRandomRotationSpeed );
    }
    #endregion


    #region Serialization

    #region Change data that matters for Sim/Location purposes
    /// <summary>
    /// Only call this directly after creation; outside of specific exceptions (like dash), things should just
    /// call it directly, none of this proposed target crazy stuff.
    /// </summary>
    private void SetCurrentLocationInner( double NewX, double NewY, CollisionType CollisionType, bool CanCenterCamera, MovementType MovementType )
    {
        // Without a chunk the location is not changed at all.
        if ( CurrentChunk == null )
            return;

        // Moving to the exact current double position does nothing: no collision check and no
        // camera move.
        if ( NewX == this.CurrentLocationF.X && NewY == this.CurrentLocationF.Y )
            return;

        // While an earlier move's collision check is still pending, this whole call is dropped,
        // including the camera step below.
        if ( hasPendingCollisionCheck )
        {
            // We can't handle multiple pending moves in one frame; assume we're doing it correctly, and abort
        }
        else
        {
            // oldX and oldY capture the double position before any step is taken.
            oldX = CurrentLocationF.X;
            oldY = CurrentLocationF.Y;

            if ( this.ActorInstanceSubData != null )
                this.ActorInstanceSubData.PriorLocation = this.currentLocation; //do not set the F points!

            // We only do this because of actors; a 1-pixel movement can be multiple-tile if we're trying to set the
            // location in one big step.  It's not perfect, doesn't catch some issues like suddenly removing an adjacent wall,
            // since the pending collision check picks up the collision type from the last time it was set; but because it
            // fixes a common, visceral bug where actors get stuck in blockers, we'll leave it, for now.
            if ( MovementType == MovementType.ActorMovement )
            {
                // X moves first, then Y, each in steps of at most 5 with a collision check after
                // every step. Example: X from 100 to 112 steps to 105, 110 and 112, taking three
                // checks when nothing blocks.
                int iteration = 0;
                double xMove, newXMove;
                bool didStop = false;

                do
                {
                    iteration++;
                    xMove = NewX - CurrentLocationF.X;
                    if ( xMove > 5.0 )
                        ActuallySetLocationX( CurrentLocationF.X + 5.0 ); //max movement speed per tick is 5 pixels
                    else if ( xMove < -5.0 )
                        ActuallySetLocationX( CurrentLocationF.X - 5.0 );
                    else
                        ActuallySetLocationX( NewX );

                    // Snapshot taken after the step but before collision, to detect whether the
                    // check moved the entity.
                    newXMove = CurrentLocationF.X;

                    hasPendingCollisionCheck = true;
                    nextCollisionType = CollisionType;
                    RunCollisionCheck();

                    // A collision shift of more than 0.1 ends the X loop, leaving the entity
                    // wherever the check put it.
                    if ( Math.Abs( newXMove - CurrentLocationF.X ) > .1f )
                        didStop = true;

                    xMove = NewX - CurrentLocationF.X;
                    // iteration is incremented before this test, so at most 31 steps run, covering
                    // up to 155 on that axis.
                    if ( iteration > 30 ) // Shouldn't be able to happen, but we'll just shrug and quit if it does
                        break;
                } while ( Math.Abs( xMove ) > .1f && !didStop );

                //Repeat for Y
                iteration = 0;
                double yMove, newYMove;
                didStop = false;
                do
                {
                    iteration++;
                    yMove = NewY - CurrentLocationF.Y;
                    if ( yMove > 5.0 )
                        ActuallySetLocationY( CurrentLocationF.Y + 5.0 );
                    else if ( yMove < -5.0 )
                        ActuallySetLocationY( CurrentLocationF.Y - 5.0 );
                    else
                        ActuallySetLocationY( NewY );

                    newYMove = CurrentLocationF.Y;

                    hasPendingCollisionCheck = true;
                    nextCollisionType = CollisionType;
                    RunCollisionCheck();

                    // Unlike X, a blocked Y step rewrites the target to the current Y, so yMove
                    // becomes 0 and the loop ends.
                    if ( Math.Abs( newYMove - CurrentLocationF.Y ) > .1f )
                        NewY = CurrentLocationF.Y;

                    yMove = NewY - CurrentLocationF.Y;
                    if ( iteration > 30 ) // Shouldn't be able to happen, but we'll just shrug and quit if it does
                        break;
                } while ( Math.Abs( yMove ) > .1f && !didStop );
            }
            else
            {
                // Non-actor moves jump straight to the target with a single collision check.
                ActuallySetLocation( NewX, NewY );
                hasPendingCollisionCheck = true;
                nextCollisionType = CollisionType;
                RunCollisionCheck();
            }


            // The camera follows only when not running as the multiplayer server, for the locally
            // controlled entity, outside game start and while it is in a chunk.
            if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
            {
                if ( CanCenterCamera && Game.Instance.RunStatus != RunStatus.GameStart && this == Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity && this.CurrentChunk != null )
                    Game.Instance.CenterOnDirectlyControlledEntity();
            }
        }
    }

    private void ActuallySetLocation( double NewX, double NewY )
    {
        // Double and integer locations are written together. Math.Round by default rounds halves
        // to even, so 2.5 becomes 2 and 3.5 becomes 4.
        this.CurrentLocationF.X = NewX;
        this.currentLocation.X = ( int )Math.Round( NewX );

        this.CurrentLocationF.Y = NewY;
        this.currentLocation.Y = ( int )Math.Round( NewY );
    }

    /// <summary>
    /// Single-axis variants used by the stepped actor movement, so X and Y can be collision-checked
    /// separately.
    /// </summary>
    private void ActuallySetLocationX( double NewX )
    {
        this.CurrentLocationF.X = NewX;
        this.currentLocation.X = ( int )Math.Round( NewX );
    }

    private void ActuallySetLocationY( double NewY )
    {
        this.CurrentLocationF.Y = NewY;
        this.currentLocation.Y = ( int )Math.Round( NewY );
    }

    private void DebugCheckProposedPositionChange( float NewX, float NewY )
    {
        // Logging is limited to multiplayer clients and the WoodPlatform type; everything else
        // returns immediately.
        bool shouldConsoleOut = Game.Instance.ProcessMode == ProcessMode.MultiplayerClient && TypeData.Type == GameEntityType.WoodPlatform;
        if ( !shouldConsoleOut )
            return;

        bool hasXChanged = false;
        {
            if ( NewX != this.CurrentLocationF.X )
                hasXChanged = true;
        }
        // Each axis is reported separately, with the old value, the new value and the entity ID.
        if ( hasXChanged )
            ZenmevelDebugging.TellTheDeveloper( "DebugCheckProposedPositionChange:X:" + this.CurrentLocationF.X + " => " + NewX + " (" + PrimaryKeyID + ")" );

        bool hasYChanged = false;
        {
            if ( NewY != this.CurrentLocationF.Y )
                hasYChanged = true;
        }
        if ( hasYChanged )
            ZenmevelDebugging.TellTheDeveloper( "DebugCheckProposedPositionChange:Y:" + this.CurrentLocationF.Y + " => " + NewY + " (" + PrimaryKeyID + ")" );
    }
    #endregion

    #region CalculateEligibleCollidersInLocality
    /// <summary>
    /// As it sounds.  Recalculates TilesUnderCollisionFootprint.
    /// </summary>
    public void RefreshSpatialPartitioning()
    {
        // Returns early when the integer location matches the last run and the list exists; the
        // point is recorded before the chunk test.
        if ( lastSpatialPartitioningPoint == this.CurrentLocation && TilesUnderCollisionFootprint != null )
            return; //no need to re-run this
        lastSpatialPartitioningPoint = this.CurrentLocation;

        // Without a chunk, the entity unregisters from every tile it was on.
        if ( CurrentChunk == null )
        {
            //no chunk, so just clear out whatever was there, and move on
            if ( TilesUnderCollisionFootprint != null )
            {
                for ( int i = 0; i < TilesUnderCollisionFootprint.Count; i++ )
                    TilesUnderCollisionFootprint[i].RemoveFromGameEntitiesWithCollisionFootprintOnThisTile( this );
                // Clearing keeps the list object, so later calls reuse it.
                TilesUnderCollisionFootprint.Clear();
            }
            return;
        }

        int minColumn = -1;
        int maxColumn = -1;
        int minRow = -1;
        int maxRow = -1;
        Tile[][] tiles = CurrentChunk.Tiles;
        {
            // Pixel bounds become tile indices by shifting right by 6, which divides by 64 and
            // rounds toward negative infinity. Example: a footprint from X 100 to 200 spans
            // columns 1 to 3, while X -10 gives -1 and is clamped to 0.
            ZenmevelRectangle footprint = TypeData.GetCollisionRectangle( currentLocation.X, currentLocation.Y, 1, 1, CollisionType.WithWorldNoOverlap, CollisionFlavor.Regular );
            minColumn = footprint.X >> 6;
            maxColumn = footprint.Right >> 6;
            minRow = footprint.Y >> 6;
            maxRow = footprint.Bottom >> 6;
            // Each bound is clamped into the chunk's current width or height, so the tile indexing
            // below stays in range.
            if ( minColumn < 0 )
                minColumn = 0;
            else if ( minColumn >= CurrentChunk.CurrentWidthInTiles )
                minColumn = CurrentChunk.CurrentWidthInTiles - 1;
            if ( maxColumn < 0 )
                maxColumn = 0;
            else if ( maxColumn >= CurrentChunk.CurrentWidthInTiles )
                maxColumn = CurrentChunk.CurrentWidthInTiles - 1;
            if ( minRow < 0 )
                minRow = 0;
            else if ( minRow >= CurrentChunk.CurrentHeightInTiles )
                minRow = CurrentChunk.CurrentHeightInTiles - 1;
            if ( maxRow < 0 )
                maxRow = 0;
            else if ( maxRow >= CurrentChunk.CurrentHeightInTiles )
                maxRow = CurrentChunk.CurrentHeightInTiles - 1;
        }
        if ( TilesUnderCollisionFootprint == null )
            TilesUnderCollisionFootprint = new List<Tile>();
        // Walks backward so RemoveAt never shifts entries not yet visited; tiles still inside the
        // new range stay registered untouched.
        for ( int i = TilesUnderCollisionFootprint.Count - 1; i >= 0; i-- )
        {
            Tile tile = TilesUnderCollisionFootprint[i];
            if ( tile.RowInChunk >= minRow && tile.RowInChunk <= maxRow && tile.ColumnInChunk >= minColumn && tile.ColumnInChunk <= maxColumn )
                continue; //it's still in the list, so do nothing at all
            tile.RemoveFromGameEntitiesWithCollisionFootprintOnThisTile( this );
            TilesUnderCollisionFootprint.RemoveAt( i );
        }
        // Adds newly covered tiles and registers the entity on both sides. Contains prevents
        // re-adding a tile kept by the loop above.
        for ( int rowID = minRow; rowID <= maxRow; rowID++ )
        {
            for ( int columnID = minColumn; columnID <= maxColumn; columnID++ )
            {
                // The tile array is indexed row first, then column.
                Tile tile = tiles[rowID][columnID];
                if ( !TilesUnderCollisionFootprint.Contains( tile ) )
                {
                    TilesUnderCollisionFootprint.Add( tile );
                    tile.AddToGameEntitiesWithCollisionFootprintOnThisTile( this );
                }
            }
        }
    }
    #endregion
    #endregion
}
