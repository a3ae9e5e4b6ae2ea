/*
 * Records the outcome of one ability use so that another process can replay it. The producing side
 * fills the record through setters and Add methods. SerializeTo turns it into a flag word followed
 * by a delimited body, and DeserializeFrom rebuilds a copy whose GetNext methods return items one
 * at a time in the order they were added. Every accessor throws when the game requires ability
 * processing and none is running, and writers also throw unless the instance came from CreateNew
 * or is still inside DeserializeFrom. Each list keeps its own read cursor, which is not
 * serialized, so consumers must pull items in the same order and number the producer added them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// This is the result of using an ability.  These can be buffered and sent in for processing by effected clients and the server.
/// Doesn't include the actual damage done, the entities created, etc.  Instead, it has information that can be used by the client to
/// replicate what happened on the server.  Combination of sourc data and server results, essentially.
/// Note, if you're not familiar with .net / c#, you may also need to know: 
/// You can have global bools/ints/floats/enums in this class, but if you set them to something other than A) bool false, B) int 0, C) float 0f, or D) the first values in your enum, then that begin the default values, then when SerializeTo() and DeserializeFrom() are called you need to include changes to set it to something different.
/// If you set a value to a class (because you have a class as a variable), then you need to SerializeTo() and DeserializeFrom() work even if they are null.
/// But if those are List&lt;&gt; executing “if List == null return 0” is sufficient.
/// </summary>
public class AbilityUseResult
{
    /// <summary>
    /// Matches the initializer of spawnedAVengefulGhost. SerializeTo writes that field, and sets
    /// its flag bit, only when the value is true, so a reader that finds the bit clear keeps false.
    /// </summary>
    private const bool DEFAULT_spawnedAVengefulGhost = false;
    /// <summary>
    /// Matches the initializer of rewardTierOrbType. SerializeTo writes that field only when it is
    /// not MaterialType.None, so a reader that finds the flag clear keeps None.
    /// </summary>
    private const MaterialType DEFAULT_RewardTierOrbType = MaterialType.None;

    /// <summary>
    /// Starts as Unknown and is the first value SerializeTo writes to the body. A deserialized copy
    /// therefore carries whatever the generator set, or Unknown if it set nothing.
    /// </summary>
    private AbilityUseResultType resultType = AbilityUseResultType.Unknown;

    /// <summary>
    /// One record shared by the damage, healing and mana recorders. All three write
    /// DamageOrHealingDoneToTarget, so the last of them to be called decides that amount. It is
    /// serialized right after ResultType.
    /// </summary>
    private RecordedDamageConsequence recordedDamageConsequence;
    /// <summary>
    /// The getter needs only the processing check. The setter also needs a writable instance, so
    /// DeserializeFrom can assign it while its flag is set, but a finished deserialized copy
    /// rejects changes.
    /// </summary>
    public AbilityUseResultType ResultType
    {
        get
        {
            // Pattern repeated on every accessor. When the game demands that these results be
            // touched only during ability work and IsInAbilityDeserializationOrProcessing is null,
            // meaning no such work is running, the call throws. When the demand flag is false, the
            // second test is never evaluated and access is allowed.
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.ResultType_get called when not in ability processing");

            return resultType;
        }
        set
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.ResultType_set called when not in ability processing");
            // Second gate used by every writer: the instance must have been built by CreateNew in
            // this process, or it must be inside DeserializeFrom. This makes a copy rebuilt from
            // the stream unchangeable once DeserializeFrom clears
            // isInTheMiddleOfBeingDeserialized.
            if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
                throw new Exception(
                    "Error: AbilityUseResult.ResultType_set called when !this.IsBeingGeneratedByThisProcess");
            resultType = value;
        }
    }

    /// <summary>
    /// Overwrites all six fields of the shared record at once, so a second call keeps only the
    /// second call's values. The healing and mana recorders write into the same record but replace
    /// only some of its fields.
    /// </summary>
    public void
    RecordDamageDoneToTarget(float DamageOrHealingDoneToTarget,
        bool TargetHadLessThanOrEqualToZeroHealthAfterChange,
        bool TargetHadMaxHealthAfterChange, int DamageAbsorbedByShield,
        OngoingConditionType ShieldTypeDoingTheAbsorbing, int ElementalMultiplierModifier)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.RecordDamageDoneToTarget called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.RecordDamageDoneToTarget called when !this.IsBeingGeneratedByThisProcess");
        recordedDamageConsequence.DamageOrHealingDoneToTarget = DamageOrHealingDoneToTarget;
        recordedDamageConsequence.TargetHadLessThanOrEqualToZeroHealthAfterChange =
            TargetHadLessThanOrEqualToZeroHealthAfterChange;
        recordedDamageConsequence.TargetHadMaxHealthAfterChange = TargetHadMaxHealthAfterChange;
        recordedDamageConsequence.DamageAbsorbedByShield = DamageAbsorbedByShield;
        recordedDamageConsequence.ShieldTypeDoingTheAbsorbing = ShieldTypeDoingTheAbsorbing;
        recordedDamageConsequence.ElementalMultiplierModifier = ElementalMultiplierModifier;
    }

    /// <summary>
    /// Needs only the processing check, so both the generating copy and a deserialized copy can be
    /// read. Example: a damage record with DamageAbsorbedByShield 5, followed by
    /// RecordHealingDoneToTarget(30f, true), returns 30 as the amount but still 5 absorbed, because
    /// healing leaves the shield fields alone.
    /// </summary>
    public RecordedDamageConsequence GetRecordedDamageConsequence()
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.GetDamageDoneToTarget called when not in ability processing");

        return recordedDamageConsequence;
    }

    /// <summary>
    /// Writes only the amount and the max-health flag. The zero-health flag, shield absorption,
    /// shield type and elemental modifier keep whatever an earlier RecordDamageDoneToTarget stored.
    /// </summary>
    public void
        RecordHealingDoneToTarget(float HealingDoneToTarget, bool TargetHadMaxHealthAfterChange)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.RecordHealingDoneToTarget called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.RecordHealingDoneToTarget called when !this.IsBeingGeneratedByThisProcess");
        recordedDamageConsequence.DamageOrHealingDoneToTarget = HealingDoneToTarget;
        recordedDamageConsequence.TargetHadMaxHealthAfterChange = TargetHadMaxHealthAfterChange;
    }

    /// <summary>
    /// Converts the int to float and stores it in the shared amount slot. It replaces any damage or
    /// healing amount recorded earlier on this result, and every other field of the record is left
    /// untouched.
    /// </summary>
    public void RecordManaRestoredToTarget(int ManaRestoredToTarget)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.RecordManaRestoredToTarget called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.RecordManaRestoredToTarget called when !this.IsBeingGeneratedByThisProcess");
        recordedDamageConsequence.DamageOrHealingDoneToTarget = ManaRestoredToTarget;
    }

    /// <summary>
    /// Reads the shared float slot back through Mathf.RoundToInt. An int stored by
    /// RecordManaRestoredToTarget returns unchanged up to 16,777,216, below which float represents
    /// every integer; for example, 40 becomes 40f and returns as 40. If a damage or healing amount
    /// was written last instead, it is rounded: 12.7f gives 13.
    /// </summary>
    public int GetManaRestoredToTarget()
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.GetManaRestoredToTarget called when not in ability processing");

        return UnityEngine.Mathf.RoundToInt(recordedDamageConsequence.DamageOrHealingDoneToTarget);
    }

    //Did the target die as a result of an AbilityUseResult?
    private bool targetHadLessThanOrEqualToZeroHealthAfterChange = false;

    /// <summary>
    /// Always serialized, directly after the damage record and before the conditional mana field.
    /// </summary>
    private int numberOfPlayersNowInDungeon = 0;

    public int NumberOfPlayersNowInDungeon
    {
        get
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.NumberOfPlayersNowInDungeon_get called when not in ability processing");

            return numberOfPlayersNowInDungeon;
        }
        set
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.NumberOfPlayersNowInDungeon_set called when not in ability processing");
            if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
                throw new Exception(
                    "Error: AbilityUseResult.NumberOfPlayersNowInDungeon_set called when !this.IsBeingGeneratedByThisProcess");

            numberOfPlayersNowInDungeon = value;
        }
    }

    /// <summary>
    /// Serialized only when TypeData.GetManaCost(1, false, null) is above zero. Otherwise the
    /// reader never assigns it and it stays 0 on the deserialized copy.
    /// </summary>
    private int amountOfManaLostAfterAbility = 0;

    public int AmountOfManaLostAfterAbility
    {
        get
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.AmountOfManaLostAfterAbility_get called when not in ability processing");

            return amountOfManaLostAfterAbility;
        }
        set
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.AmountOfManaLostAfterAbility_set called when not in ability processing");
            if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
                throw new Exception(
                    "Error: AbilityUseResult.AmountOfManaLostAfterAbility_set called when !this.IsBeingGeneratedByThisProcess");

            amountOfManaLostAfterAbility = value;
        }
    }

    /// <summary>
    /// Parallel lists: entry i of DroppedItemEntityLocations is the drop position for entry i of
    /// DroppedItemEntities. Both stay null until the first add, and SerializeTo writes a zero count
    /// when the entity list is null.
    /// </summary>
    private List<GameEntity> DroppedItemEntities = null;
    private List<ZenmevelPoint> DroppedItemEntityLocations = null;
    /// <summary>
    /// Read cursor for GetNextDroppedItemEntityOrNullIfLastEntity. Like every notSerialized_index
    /// field, SerializeTo does not write it and nothing in this class resets it. A deserialized
    /// copy therefore starts at 0, and each entry can be taken only once.
    /// </summary>
    private int notSerialized_index_GetNextDroppedItemEntity = 0;

    /// <summary>
    /// Creates each list on demand and appends to both together, which keeps their indexes aligned.
    /// DeserializeFrom also calls this, passing the position it reads after each entity.
    /// </summary>
    public void AddDroppedItemEntity(GameEntity DroppedItemEntity, ZenmevelPoint Location)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.AddDroppedItemEntity called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.AddDroppedItemEntity called when !this.IsBeingGeneratedByThisProcess");

        if (DroppedItemEntities == null)
            DroppedItemEntities = new List<GameEntity>();

        if (DroppedItemEntityLocations == null)
            DroppedItemEntityLocations = new List<ZenmevelPoint>();

        DroppedItemEntities.Add(DroppedItemEntity);
        DroppedItemEntityLocations.Add(Location);
    }

    /// <summary>
    /// Returns the entity at the cursor, outputs its recorded drop position, and then advances.
    /// When no entity remains, or none was ever added, it returns null with Location set to
    /// ZeroZeroPoint, which is how callers detect the end. With two entries, calls 1 and 2 return
    /// them and call 3 returns null.
    /// </summary>
    public GameEntity GetNextDroppedItemEntityOrNullIfLastEntity(out ZenmevelPoint Location)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.GetNextDroppedItemEntityID called when not in ability processing");

        if (DroppedItemEntities == null || DroppedItemEntities.Count <=
                notSerialized_index_GetNextDroppedItemEntity)
        {
            Location = ZenmevelPoint.ZeroZeroPoint;
            return null;
        }

        // Reached only when an entity exists at the cursor. A missing location at the same index
        // means the two lists are out of step, so this throws rather than invent a position.
        if (DroppedItemEntityLocations == null || DroppedItemEntityLocations.Count <=
                notSerialized_index_GetNextDroppedItemEntity)
            throw new Exception(
                "AbilityUseResult.GetNextDroppedItemEntityID(): error, no new locations left!  Indicates client not processing result from server properly, or it would be spawning exactly the same number of entities as the server.");

        // Entity and location are both read at the current index before the cursor moves, so the
        // pair returned always belongs together.
        GameEntity toReturn = DroppedItemEntities[notSerialized_index_GetNextDroppedItemEntity];
        Location = DroppedItemEntityLocations[notSerialized_index_GetNextDroppedItemEntity];

        notSerialized_index_GetNextDroppedItemEntity++;

        return toReturn;
    }

    /// <summary>
    /// Serialized as its int value on every result, even when it is still GameEntityType.None.
    /// </summary>
    private GameEntityType randomlySelectedItemDropType = GameEntityType.None;

    public GameEntityType RandomlySelectedItemDropType
    {
        get
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.RandomlySelectedItemDropType_get called when not in ability processing");

            return randomlySelectedItemDropType;
        }
        set
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.RandomlySelectedItemDropType_set called when not in ability processing");
            if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
                throw new Exception(
                    "Error: AbilityUseResult.RandomlySelectedItemDropType_set called when !this.IsBeingGeneratedByThisProcess");

            randomlySelectedItemDropType = value;
        }
    }

    /// <summary>
    /// Stays null until the first non-null item is added. SerializeTo writes a zero count for null,
    /// and DeserializeFrom re-adds each item through AddNewlyGeneratedItem, so an empty result is
    /// null again after a round trip.
    /// </summary>
    private List<InventoryItem> itemsToDrop = null;

    /// <summary>
    /// Null items are ignored once the guard checks pass, so they never reach the list or the
    /// serialized count.
    /// </summary>
    public void AddNewlyGeneratedItem(InventoryItem Item)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception("Error: AbilityUseResult.AddItemToDrop called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.AddItemToDrop called when !this.IsBeingGeneratedByThisProcess");

        if (Item == null)
            return;

        if (itemsToDrop == null) itemsToDrop = new List<InventoryItem>();
        itemsToDrop.Add(Item);
    }

    /// <summary>
    /// Returns a new list holding the same item objects, so callers can add or remove entries
    /// without changing this result. It returns null, not an empty list, when nothing was added.
    /// </summary>
    public List<InventoryItem> GetCopyOfItemsToDropListOrNull()
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.ItemsToDrop called when not in ability processing");

        if (itemsToDrop == null)
            return null;

        List<InventoryItem> toReturn = new List<InventoryItem>();

        toReturn.AddRange(itemsToDrop);

        return toReturn;
    }

    /// <summary>
    /// Chunk carried whole with the result. SerializeTo compresses it into its own field, and
    /// GetRequestedChunk completes its load setup when it is first read.
    /// </summary>
    private Chunk RequestedChunk = null;

    /// <summary>
    /// Entities of connected players that were inside RequestedChunk. On the generating side
    /// InitializeRequestedChunk fills this list. On a deserialized copy DeserializeFrom fills it,
    /// together with the location list below.
    /// </summary>
    private List<GameEntity> PlayerControlledGameEntitiesInRequestedChunk = null;
    /// <summary>
    /// Positions matching PlayerControlledGameEntitiesInRequestedChunk by index, taken from each
    /// entity's deserialized location. While this list is null, AddPlayerEntitiesToRequestedChunk
    /// uses each entity's current location instead.
    /// </summary>
    private List<ZenmevelPoint>
        DoNotWriteDirectly_SpawningPlayerControlledGameEntitiesInRequestedChunkLocations = null;

    /// <summary>
    /// Stores the chunk and its metadata, then snapshots which connected players' controlled
    /// entities are currently in that chunk. The list is reused through Clear, so a second call
    /// replaces the earlier snapshot instead of adding to it. The metadata goes through the
    /// RequestedChunkMetadata setter, so the guards run a second time.
    /// </summary>
    public void InitializeRequestedChunk(Chunk Chunk, ChunkMetadata ChunkMetadata)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.InitializeRequestedChunk called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.InitializeRequestedChunk called when !this.IsBeingGeneratedByThisProcess");

        RequestedChunk = Chunk;
        RequestedChunkMetadata = ChunkMetadata;
        if (PlayerControlledGameEntitiesInRequestedChunk == null)
            PlayerControlledGameEntitiesInRequestedChunk = new List<GameEntity>();
        else
            PlayerControlledGameEntitiesInRequestedChunk.Clear();
        // Skips disconnected accounts and accounts with no controlled entity. An entity is
        // included when its CurrentChunk compares equal to the requested chunk.
        for (int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++)
        {
            PlayerAccount account = World.Instance.AllPlayerAccounts[i];
            if (!account.IsConnected)
                continue;
            if (account.CurrentlyControlledEntity != null &&
                account.CurrentlyControlledEntity.CurrentChunk == RequestedChunk)
            {
                PlayerControlledGameEntitiesInRequestedChunk.Add(account.CurrentlyControlledEntity);
            }
        }
    }

    /// <summary>
    /// Reading side of the chunk transfer. While the chunk still reports that it needs load
    /// initialization, this runs that initialization, then places remote players' entities and
    /// rebinds NPC descriptors to entities in the chunk. Both follow-up steps run only inside that
    /// branch. There is no writable-instance check, so a deserialized copy can call this.
    /// </summary>
    public Chunk GetRequestedChunk()
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.GetRequestedChunk called when not in ability processing");

        if (RequestedChunk != null && RequestedChunk.NeedToPerformChunkLoadInitialization)
        {
            RequestedChunk.PerformChunkLoadInitialization(true, 18);
            AddPlayerEntitiesToRequestedChunk();
            LinkUpNPCObjectsToEntitiesInRequestedChunk();
        }

        return RequestedChunk;
    }

    /// <summary>
    /// Gives each remote player's account the entity carried in the result and switches that entity
    /// into RequestedChunk. It returns early if either the chunk or the entity list is null, and it
    /// skips entities that no account controls.
    /// </summary>
    private void AddPlayerEntitiesToRequestedChunk()
    {
        if (RequestedChunk == null || PlayerControlledGameEntitiesInRequestedChunk == null)
            return;

        for (int i = 0; i < PlayerControlledGameEntitiesInRequestedChunk.Count; i++)
        {
            GameEntity entity = PlayerControlledGameEntitiesInRequestedChunk[i];

            PlayerAccount playerAccount = World.Instance.GetPlayerControllingEntity(entity);
            // The local player's own entity is skipped, so this result never reassigns or moves
            // it.
            if (playerAccount == Game.Instance.LocalPlayerAccount)
                continue;

            if (playerAccount != null)
            {
                // Runs before SetCurrentlyControlledEntity below, so the entity detached to a null
                // chunk is the one the account controlled before, not the one from the result.
                if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient)
                {
                    //in this mode, we need to force a switch out, because the player machines
                    //themselves thought their entities were somewhere else
                    if (playerAccount.CurrentlyControlledEntity != null)
                    {
                        if (playerAccount.CurrentlyControlledEntity.CurrentChunk != null)
                        {
                            playerAccount.CurrentlyControlledEntity.ActuallyPerformSwitchToChunk(null,
                                ZenmevelPoint.ZeroZeroPoint, null);
                        }
                    }
                }

                // The account is switched first, and the switch into RequestedChunk is then made
                // through the account's new CurrentlyControlledEntity.
                playerAccount.SetCurrentlyControlledEntity(entity);
                // Index i assumes the locations list was filled alongside the entity list, which
                // happens in DeserializeFrom. The locations list has no other writer, so a result
                // built locally uses the entity's current location instead.
                playerAccount.CurrentlyControlledEntity.ActuallyPerformSwitchToChunk(RequestedChunk,
                    DoNotWriteDirectly_SpawningPlayerControlledGameEntitiesInRequestedChunkLocations != null
                        ? DoNotWriteDirectly_SpawningPlayerControlledGameEntitiesInRequestedChunkLocations[i]
                        : entity.CurrentLocation,
                    null);
            }
        }
    }

    /// <summary>
    /// Points each NPC descriptor at the entity instance now in RequestedChunk, matched by the
    /// entity's PrimaryKeyID. Entities without ActorSubData, and entities with no descriptor, are
    /// skipped. Each rebound entity is then asked to reevaluate its name.
    /// </summary>
    private void LinkUpNPCObjectsToEntitiesInRequestedChunk()
    {
        if (RequestedChunk == null)
            return;

        for (int i = 0; i < RequestedChunk.GameEntities.Count; i++)
        {
            GameEntity entity = RequestedChunk.GameEntities[i];
            if (entity.TypeData.ActorSubData == null)
                continue;

            NPCStateDescriptor npc = World.Instance.FindDescriptorForNPC(entity.PrimaryKeyID);
            if (npc == null)
                continue;

            npc.Entity = entity;
            npc.Entity.NotifyOfNeedToReevaluateEntityName();
        }
    }

    /// <summary>
    /// Runs both guards. It returns null when RequestedChunk is null and throws when a chunk is
    /// present, so no recipient is returned in either case.
    /// </summary>
    public PlayerAccount SendChunkToIntendedRecipientAndReturnThatRecipient(
        GameEntity AbilityUsingEntity, QueuedAbilityUse QueuedAbilityUse)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.SendChunkToIntendedRecipientAndReturnThatRecipient called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.SendChunkToIntendedRecipientAndReturnThatRecipient called when !this.IsBeingGeneratedByThisProcess");

        PlayerAccount toReturn = null;

        if (RequestedChunk != null)
        {
            throw new Exception(
                "Should not be here after recent refactors (SendChunkToIntendedRecipientAndReturnThatRecipient, found RequestedChunk)");
        }

        return toReturn;
    }

    /// <summary>
    /// Serialized behind a bool marker. It is set by InitializeRequestedChunk or directly through
    /// the property, and CleanupAfterUse sets it back to null.
    /// </summary>
    private ChunkMetadata requestedChunkMetadata = null;

    public ChunkMetadata RequestedChunkMetadata
    {
        get
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.RequestedChunkMetadata_get called when not in ability processing");

            return requestedChunkMetadata;
        }
        set
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.RequestedChunkMetadata_set called when not in ability processing");
            if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
                throw new Exception(
                    "Error: AbilityUseResult.RequestedChunkMetadata_set called when !this.IsBeingGeneratedByThisProcess");
            requestedChunkMetadata = value;
        }
    }

    /// <summary>
    /// Serialized behind a bool marker with SerializeTo(Buffer, true, null). The reader rebuilds it
    /// through RegionInteriorData.DeserializeFromNetwork.
    /// </summary>
    private RegionInteriorData requestedRegionInteriorData = null;

    public RegionInteriorData RequestedRegionInteriorData
    {
        get
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.RequestedRegionInteriorData_get called when not in ability processing");

            return requestedRegionInteriorData;
        }
        set
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.RequestedRegionInteriorData_get called when not in ability processing");
            if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
                throw new Exception(
                    "Error: AbilityUseResult.RequestedRegionInteriorData_set called when !this.IsBeingGeneratedByThisProcess");
            requestedRegionInteriorData = value;
        }
    }

    /// <summary>
    /// Always serialized, paired with EnterChunkLocationY right after the items-to-drop list.
    /// </summary>
    private int enterChunkLocationX = 0;

    public int EnterChunkLocationX
    {
        get
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.EnterChunkLocationX_get called when not in ability processing");

            return enterChunkLocationX;
        }
        set
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.EnterChunkLocationX_set called when not in ability processing");
            if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
                throw new Exception(
                    "Error: AbilityUseResult.EnterChunkLocationX_set called when !this.IsBeingGeneratedByThisProcess");

            enterChunkLocationX = value;
        }
    }

    private int enterChunkLocationY = 0;

    public int EnterChunkLocationY
    {
        get
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.EnterChunkLocationY_get called when not in ability processing");

            return enterChunkLocationY;
        }
        set
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.EnterChunkLocationY_set called when not in ability processing");
            if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
                throw new Exception(
                    "Error: AbilityUseResult.EnterChunkLocationY_set called when !this.IsBeingGeneratedByThisProcess");

            enterChunkLocationY = value;
        }
    }

    /// <summary>
    /// Shared by AddUpdatedRegion and AddNearbyRegion. Regions from both methods form one sequence,
    /// in the order they were added, read through one cursor.
    /// </summary>
    private List<Region> updatedRegionData = null;
    private int notSerialized_index_GetNextUpdatedRegionData = 0;

    /// <summary>
    /// Appends without creating anything but the list itself. DeserializeFrom also uses this to
    /// re-add each region it reads.
    /// </summary>
    public void AddUpdatedRegion(Region Region)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.AddUpdatedRegion called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.AddUpdatedRegion called when !this.IsBeingGeneratedByThisProcess");

        if (updatedRegionData == null) updatedRegionData = new List<Region>();
        updatedRegionData.Add(Region);
    }

    /// <summary>
    /// Same as AddUpdatedRegion except that a null region is ignored.
    /// </summary>
    public void AddNearbyRegion(Region Region)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception("Error: AbilityUseResult.AddNearbyRegion called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.AddNearbyRegion called when !this.IsBeingGeneratedByThisProcess");

        if (Region == null)
            return;

        if (updatedRegionData == null) updatedRegionData = new List<Region>();
        updatedRegionData.Add(Region);
    }

    /// <summary>
    /// Returns regions in insertion order through the shared cursor and returns null once all have
    /// been taken.
    /// </summary>
    public Region GetNextUpdatedRegionData()
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.GetNextUpdatedRegionData called when not in ability processing");

        if (updatedRegionData == null || updatedRegionData.Count <= notSerialized_index_GetNextUpdatedRegionData)
            return null;

        Region toReturn = updatedRegionData[notSerialized_index_GetNextUpdatedRegionData];
        notSerialized_index_GetNextUpdatedRegionData++;
        return toReturn;
    }

    /// <summary>
    /// Searches from the start of the list regardless of the cursor and returns the first region
    /// whose RegionPrimaryKeyID matches. A later region with the same ID is never returned. Returns
    /// null when the list is null or nothing matches.
    /// </summary>
    public Region GetUpdatedRegionDataFor(int RegionID)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.UnspecifiedMember called when not in ability processing");

        if (updatedRegionData == null)
            return null;

        for (int i = 0; i < updatedRegionData.Count; i++)
        {
            Region data = updatedRegionData[i];
            if (data.RegionPrimaryKeyID != RegionID)
                continue;
            return data;
        }

        return null;
    }

    /// <summary>
    /// Entity list plus the location each entity had when it was added. The location is a snapshot,
    /// so moving the entity afterwards on the generating side does not change what is sent.
    /// </summary>
    private List<GameEntity> newlySpawnedEntities = null;
    private List<ZenmevelPoint> newlySpawnedEntityLocations = null;
    private int notSerialized_index_GetNextNewlySpawnedEntity = 0;

    /// <summary>
    /// Reads NewEntity.CurrentLocation at once, so the entity must already stand where the replay
    /// should place it.
    /// </summary>
    public void AddNewlySpawnedEntity(GameEntity NewEntity)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.AddNewlySpawnedEntity called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.AddNewlySpawnedEntity called when !this.IsBeingGeneratedByThisProcess");

        if (newlySpawnedEntities == null) newlySpawnedEntities = new List<GameEntity>();
        if (newlySpawnedEntityLocations == null) newlySpawnedEntityLocations = new List<ZenmevelPoint>();
        newlySpawnedEntities.Add(NewEntity);
        newlySpawnedEntityLocations.Add(NewEntity.CurrentLocation);
    }

    /// <summary>
    /// Returns the live list, not a copy, or null if nothing was spawned. Unlike the other readers
    /// it also demands a writable instance, so it throws on a finished deserialized copy.
    /// </summary>
    public IEnumerable<GameEntity> GetNewlySpawnedEntitiesAddedDuringThisProcessing()
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.GetNewlySpawnedEntitiesAddedDuringThisProcessing called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.GetNewlySpawnedEntitiesAddedDuringThisProcessing called when !this.IsBeingGeneratedByThisProcess");

        return newlySpawnedEntities;
    }

    /// <summary>
    /// Unlike most GetNext methods, this throws when the entities run out instead of returning
    /// null, so replay code should check GetHasMoreNewlySpawnedEntities first. Given a chunk, it
    /// adds the entity to the chunk and moves it to the recorded position. Given null, only the
    /// cursor advances.
    /// </summary>
    public GameEntity GetNextNewlySpawnedEntityAndAddThemToChunk(Chunk ChunkToSpawnIn)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.GetNextNewlySpawnedEntity called when not in ability processing");

        if (newlySpawnedEntities == null || newlySpawnedEntities.Count <=
                notSerialized_index_GetNextNewlySpawnedEntity)
            throw new Exception(
                "AbilityUseResult.GetNextNewlySpawnedEntity(): error, no new entities left!  Indicates client not processing result from server properly. (probably was AbilityType." +
                Game.Instance.IsInAbilityDeserializationOrProcessing + ")");
        if (newlySpawnedEntityLocations == null || newlySpawnedEntityLocations.Count <=
                notSerialized_index_GetNextNewlySpawnedEntity)
            throw new Exception(
                "AbilityUseResult.GetNextNewlySpawnedEntity(): error, no new locations left!  Indicates client not processing result from server properly, or it would be spawning exactly the same number of entities as the server. (probably was AbilityType." +
                Game.Instance.IsInAbilityDeserializationOrProcessing + ")");

        GameEntity toReturn = newlySpawnedEntities[notSerialized_index_GetNextNewlySpawnedEntity];
        ZenmevelPoint loc = newlySpawnedEntityLocations[notSerialized_index_GetNextNewlySpawnedEntity];

        notSerialized_index_GetNextNewlySpawnedEntity++;

        if (ChunkToSpawnIn != null)
        {
            ChunkToSpawnIn.ResultPlaybackOnly_AddExistingEntity(toReturn);
            // Uses the position stored by AddNewlySpawnedEntity or read from the stream, not the
            // location carried inside the deserialized entity, which DeserializeFrom discards.
            toReturn.AcceptLocationCorrectionFromNetwork(loc.X, loc.Y);
        }

        return toReturn;
    }

    /// <summary>
    /// Has no guard checks. Returns true only when both the entity list and the location list still
    /// hold an element at the cursor, which is exactly when
    /// GetNextNewlySpawnedEntityAndAddThemToChunk will not throw.
    /// </summary>
    public bool GetHasMoreNewlySpawnedEntities()
    {
        if (newlySpawnedEntities == null)
            return false;
        if (newlySpawnedEntities.Count <= notSerialized_index_GetNextNewlySpawnedEntity)
            return false;
        if (newlySpawnedEntityLocations == null)
            return false;
        if (newlySpawnedEntityLocations.Count <= notSerialized_index_GetNextNewlySpawnedEntity)
            return false;

        return true;
    }

    /// <summary>
    /// Always serialized as an int, after the newly spawned entities.
    /// </summary>
    private int chargeLevel = 0;

    public int ChargeLevel
    {
        get
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.ChargeLevel_get called when not in ability processing");
            return chargeLevel;
        }
        set
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.ChargeLevel_set called when not in ability processing");
            if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
                throw new Exception(
                    "Error: AbilityUseResult.ChargeLevel_set called when !this.IsBeingGeneratedByThisProcess");
            chargeLevel = value;
        }
    }

    /// <summary>
    /// Tactical units carry no separate position. Each one is written with its own SerializeTo, and
    /// the reader re-adds it through AddNewlyCreatedTacticalUnit.
    /// </summary>
    private List<TacticalUnit> NewTacticalUnits = null;
    private int notSerialized_index_GetNewlyCreatedTacticalUnit = 0;

    public void AddNewlyCreatedTacticalUnit(TacticalUnit NewTacticalUnit)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.AddNewlyCreatedTacticalUnit called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.AddNewlyCreatedTacticalUnit called when !this.IsBeingGeneratedByThisProcess");

        if (NewTacticalUnits == null) NewTacticalUnits = new List<TacticalUnit>();
        NewTacticalUnits.Add(NewTacticalUnit);
    }

    /// <summary>
    /// Returns units in insertion order and returns null once all have been taken.
    /// </summary>
    public TacticalUnit GetNewlyCreatedTacticalUnit()
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.GetNewlyCreatedTacticalUnit called when not in ability processing");

        if (NewTacticalUnits == null || NewTacticalUnits.Count <= notSerialized_index_GetNewlyCreatedTacticalUnit)
            return null;

        TacticalUnit toReturn = NewTacticalUnits[notSerialized_index_GetNewlyCreatedTacticalUnit];
        notSerialized_index_GetNewlyCreatedTacticalUnit++;
        return toReturn;
    }

    /// <summary>
    /// NPC descriptors, with parallel spawn positions taken from each descriptor's Entity when it
    /// is added.
    /// </summary>
    private List<NPCStateDescriptor> NewNPCs = null;
    private List<ZenmevelPoint> newlySpawnedNPCLocations = null;
    private int notSerialized_index_GetNextNewlyCreatedNPC = 0;

    /// <summary>
    /// Reads NewNPC.Entity.CurrentLocation, so the descriptor must already have an entity placed at
    /// its spawn position.
    /// </summary>
    public void AddNewlyCreatedNPC(NPCStateDescriptor NewNPC)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.AddNewlyCreatedNPC called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.AddNewlyCreatedNPC called when !this.IsBeingGeneratedByThisProcess");

        if (NewNPCs == null) NewNPCs = new List<NPCStateDescriptor>();

        if (newlySpawnedNPCLocations == null) newlySpawnedNPCLocations = new List<ZenmevelPoint>();

        NewNPCs.Add(NewNPC);
        newlySpawnedNPCLocations.Add(NewNPC.Entity.CurrentLocation);
    }

    /// <summary>
    /// Each call registers the next descriptor in World.Instance.NPCStateDescriptors whether or not
    /// a chunk is given. The chunk only decides whether the entity is also added to it and moved to
    /// the recorded position. Because the cursor advances on every call, this method registers each
    /// descriptor at most once per result. It returns null once the descriptors run out, and it
    /// throws if a descriptor has no matching location.
    /// </summary>
    public NPCStateDescriptor GetNextNewlyCreatedNPCAndAddToWorldAndChunkIfNotNull(Chunk ChunkToSpawnIn)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.GetNextNewlyCreatedNPC called when not in ability processing");

        if (NewNPCs == null || NewNPCs.Count <= notSerialized_index_GetNextNewlyCreatedNPC)
            return null;

        if (newlySpawnedNPCLocations == null || newlySpawnedNPCLocations.Count <=
                notSerialized_index_GetNextNewlyCreatedNPC)
            throw new Exception(
                "AbilityUseResult.GetNextNewlyCreatedNPC(): error, no new locations left!  Indicates client not processing result from server properly, or it would be spawning exactly the same number of entities as the server. (probably was AbilityType." +
                Game.Instance.IsInAbilityDeserializationOrProcessing + ")");

        NPCStateDescriptor toReturn = NewNPCs[notSerialized_index_GetNextNewlyCreatedNPC];
        ZenmevelPoint loc = newlySpawnedNPCLocations[notSerialized_index_GetNextNewlyCreatedNPC];
        notSerialized_index_GetNextNewlyCreatedNPC++;

        World.Instance.NPCStateDescriptors.Add(toReturn);

        if (ChunkToSpawnIn != null)
        {
            ChunkToSpawnIn.ResultPlaybackOnly_AddExistingEntity(toReturn.Entity);
            toReturn.Entity.AcceptLocationCorrectionFromNetwork(loc.X, loc.Y);
        }

        return toReturn;
    }

    /// <summary>
    /// Random values drawn while the result was generated, returned in the same order on the
    /// reading side.
    /// </summary>
    private List<int> GeneratedRandomInts = null;
    private int notSerialized_index_GetGeneratedRandomInt = 0;

    public void AddGeneratedRandomInt(int RandomInt)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.AddGeneratedRandomInt called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.AddGeneratedRandomInt called when !this.IsBeingGeneratedByThisProcess");

        if (GeneratedRandomInts == null) GeneratedRandomInts = new List<int>();
        GeneratedRandomInts.Add(RandomInt);
    }

    /// <summary>
    /// Returns 0 once the values run out, which cannot be told apart from a recorded 0, so callers
    /// must read exactly as many values as were added. Example: after adding 7 and then 3,
    /// successive calls return 7, 3, 0, 0.
    /// </summary>
    public int GetGeneratedRandomInt()
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.UnspecifiedMember called when not in ability processing");

        if (GeneratedRandomInts == null || GeneratedRandomInts.Count <=
                notSerialized_index_GetGeneratedRandomInt)
            return 0;

        int toReturn = GeneratedRandomInts[notSerialized_index_GetGeneratedRandomInt];
        notSerialized_index_GetGeneratedRandomInt++;
        return toReturn;
    }

    /// <summary>
    /// Serialized after the guardian power rewards with SerializeTo(Buffer, true), and read back
    /// through AddNewlyCreatedMacrogameLocation.
    /// </summary>
    private List<MacrogameLocation> NewMacrogameLocations = null;
    private int notSerialized_index_GetNextNewlyCreatedMacrogameLocation = 0;

    public void AddNewlyCreatedMacrogameLocation(MacrogameLocation NewMacrogameLocation)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.AddNewlyCreatedMacrogameLocation called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.AddNewlyCreatedMacrogameLocation called when !this.IsBeingGeneratedByThisProcess");

        if (NewMacrogameLocations == null) NewMacrogameLocations = new List<MacrogameLocation>();

        NewMacrogameLocations.Add(NewMacrogameLocation);
    }

    public MacrogameLocation GetNextNewlyCreatedMacrogameLocation()
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.UnspecifiedMember called when not in ability processing");

        if (NewMacrogameLocations == null ||
            NewMacrogameLocations.Count <= notSerialized_index_GetNextNewlyCreatedMacrogameLocation)
            return null;

        MacrogameLocation toReturn =
            NewMacrogameLocations[notSerialized_index_GetNextNewlyCreatedMacrogameLocation];

        notSerialized_index_GetNextNewlyCreatedMacrogameLocation++;

        return toReturn;
    }

    /// <summary>
    /// This field has the same name as its type. global:: in the methods below makes the type, not
    /// the field, the target of Create and DeserializeFrom.
    /// </summary>
    private MacrogameResult MacrogameResult = null;

    /// <summary>
    /// Creates the macrogame result on first request and returns the same object afterwards, so
    /// callers fill it in place. Requires a writable instance.
    /// </summary>
    public MacrogameResult GetStrategyOrderResultForWriting()
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.GetStrategyOrderResultForWriting called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.GetStrategyOrderResultForWriting called when !this.IsBeingGeneratedByThisProcess");

        if (this.MacrogameResult == null)
            this.MacrogameResult = global::MacrogameResult.Create();

        return this.MacrogameResult;
    }

    /// <summary>
    /// Returns null when nothing was ever written. Unlike the writing variant, it creates nothing.
    /// </summary>
    public MacrogameResult GetStrategyOrderResultForReading()
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.UnspecifiedMember called when not in ability processing");

        return this.MacrogameResult;
    }

    /// <summary>
    /// Event log entries, serialized with a plain 0 count when null and read back through
    /// AddNewEventLogEntryResult.
    /// </summary>
    private List<ContinentEvent> NewEventLogEntries = null;
    private int notSerialized_index_GetNextNewEventLogEntryResult = 0;

    public void AddNewEventLogEntryResult(ContinentEvent Item)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.AddNewEventLogEntryResult called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.AddNewEventLogEntryResult called when !this.IsBeingGeneratedByThisProcess");

        if (NewEventLogEntries == null) NewEventLogEntries = new List<ContinentEvent>();
        NewEventLogEntries.Add(Item);
    }

    /// <summary>
    /// Returns entries in insertion order and returns null once all have been taken.
    /// </summary>
    public ContinentEvent GetNextNewEventLogEntryResult()
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.UnspecifiedMember called when not in ability processing");

        if (NewEventLogEntries == null || NewEventLogEntries.Count <=
                notSerialized_index_GetNextNewEventLogEntryResult)
            return null;

        ContinentEvent toReturn = NewEventLogEntries[notSerialized_index_GetNextNewEventLogEntryResult];
        notSerialized_index_GetNextNewEventLogEntryResult++;
        return toReturn;
    }

    /// <summary>
    /// Always serialized, followed immediately by ChunkDiedInWasProtectedByIlari as a bool.
    /// </summary>
    private int transitioningToChunkID = 0;

    public int TransitioningToChunkID
    {
        get
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.TransitioningToChunkID_get called when not in ability processing");

            return transitioningToChunkID;
        }
        set
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.TransitioningToChunkID_set called when not in ability processing");
            if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
                throw new Exception(
                    "Error: AbilityUseResult.TransitioningToChunkID_set called when !this.IsBeingGeneratedByThisProcess");

            transitioningToChunkID = value;
        }
    }

    private bool chunkDiedInWasProtectedByIlari = false;

    public bool ChunkDiedInWasProtectedByIlari
    {
        get
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.ChunkDiedInWasProtectedByIlari_get called when not in ability processing");
            return chunkDiedInWasProtectedByIlari;
        }
        set
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.ChunkDiedInWasProtectedByIlari_set called when not in ability processing");
            if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
                throw new Exception(
                    "Error: AbilityUseResult.ChunkDiedInWasProtectedByIlari_set called when !this.IsBeingGeneratedByThisProcess");
            chunkDiedInWasProtectedByIlari = value;
        }
    }

    /// <summary>
    /// Plain int IDs. GetNextIDOfDestroyedMacrogameLocation returns 0 once they run out, so a
    /// stored ID of 0 looks the same as the end.
    /// </summary>
    private List<int> idsOfDestroyedMacrogameLocations = null;
    private int notSerialized_index_GetNextIDOfDestroyedMacrogameLocation = 0;

    public void AddIDOfDestroyedMacrogameLocation(int MacrogameLocationID)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.AddIDOfDestroyedMacrogameLocation called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.AddIDOfDestroyedMacrogameLocation called when !this.IsBeingGeneratedByThisProcess");

        if (idsOfDestroyedMacrogameLocations == null)
            idsOfDestroyedMacrogameLocations = new List<int>();

        idsOfDestroyedMacrogameLocations.Add(MacrogameLocationID);
    }

    /// <summary>
    /// Returns IDs in insertion order and returns 0 when the list is null or exhausted.
    /// </summary>
    public int GetNextIDOfDestroyedMacrogameLocation()
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.GetNextIDOfDestroyedMacrogameLocation called when not in ability processing");

        if (idsOfDestroyedMacrogameLocations == null || idsOfDestroyedMacrogameLocations.Count <=
                notSerialized_index_GetNextIDOfDestroyedMacrogameLocation)
            return 0;

        int toReturn = idsOfDestroyedMacrogameLocations[notSerialized_index_GetNextIDOfDestroyedMacrogameLocation];
        notSerialized_index_GetNextIDOfDestroyedMacrogameLocation++;
        return toReturn;
    }

    /// <summary>
    /// Serialized behind a bool marker after the destroyed-location IDs.
    /// </summary>
    private DungeonMetadata newDungeonMetadata = null;

    public DungeonMetadata NewDungeonMetadata
    {
        get
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.NewDungeonMetadata_get called when not in ability processing");

            return newDungeonMetadata;
        }
        set
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.NewDungeonMetadata_set called when not in ability processing");
            if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
                throw new Exception(
                    "Error: AbilityUseResult.NewDungeonMetadata_set called when !this.IsBeingGeneratedByThisProcess");
            newDungeonMetadata = value;
        }
    }

    /// <summary>
    /// Serialized with a count after the dungeon metadata. CleanupAfterUse clears this list but
    /// leaves its cursor unchanged.
    /// </summary>
    private List<Continent> NewContinents = null;
    private int notSerialized_index_GetNextNewContinentResult = 0;

    public void AddNewContinentResult(Continent Item)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.AddNewContinentResult called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.AddNewContinentResult called when !this.IsBeingGeneratedByThisProcess");

        if (NewContinents == null) NewContinents = new List<Continent>();
        NewContinents.Add(Item);
    }

    /// <summary>
    /// Returns continents in insertion order and returns null once all have been taken.
    /// </summary>
    public Continent GetNextNewContinentResult()
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.GetNextNewContinentResult called when not in ability processing");

        if (NewContinents == null || NewContinents.Count <= notSerialized_index_GetNextNewContinentResult)
            return null;

        Continent toReturn = NewContinents[notSerialized_index_GetNextNewContinentResult];
        notSerialized_index_GetNextNewContinentResult++;
        return toReturn;
    }

    /// <summary>
    /// Serialized with a count directly after the continents and read back through
    /// AddNewMissionResult.
    /// </summary>
    private List<Mission> NewMissions = null;
    private int notSerialized_index_GetNextNewMissionResult = 0;

    public void AddNewMissionResult(Mission Item)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.AddNewMissionResult called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.AddNewMissionResult called when !this.IsBeingGeneratedByThisProcess");

        if (NewMissions == null) NewMissions = new List<Mission>();
        NewMissions.Add(Item);
    }

    /// <summary>
    /// Returns missions in insertion order and returns null once all have been taken.
    /// </summary>
    public Mission GetNextNewMissionResult()
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.GetNextNewMissionResult called when not in ability processing");

        if (NewMissions == null || NewMissions.Count <= notSerialized_index_GetNextNewMissionResult)
            return null;

        Mission toReturn = NewMissions[notSerialized_index_GetNextNewMissionResult];
        notSerialized_index_GetNextNewMissionResult++;
        return toReturn;
    }

    /// <summary>
    /// Written as a long and read back with ReadInt64, between the missions and the newly unlocked
    /// unlocks.
    /// </summary>
    private long newWorldTimeInSeconds = 0;

    public long NewWorldTimeInSeconds
    {
        get
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.newWorldTimeInSeconds_get called when not in ability processing");

            return newWorldTimeInSeconds;
        }
        set
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.newWorldTimeInSeconds_set called when not in ability processing");
            if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
                throw new Exception(
                    "Error: AbilityUseResult.newWorldTimeInSeconds_set called when !this.IsBeingGeneratedByThisProcess");
            newWorldTimeInSeconds = value;
        }
    }

    /// <summary>
    /// Enum values stored and serialized as ints. A null list writes a 0 count.
    /// </summary>
    private List<UnlockConditionType> NewlyUnlockedUnlocks = null;
    private int notSerialized_index_GetNextNewlyUnlockedUnlockResult = 0;

    public void AddNewlyUnlockedUnlockResult(UnlockConditionType Item)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.AddNewlyUnlockedUnlockResult called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.AddNewlyUnlockedUnlockResult called when !this.IsBeingGeneratedByThisProcess");

        if (NewlyUnlockedUnlocks == null) NewlyUnlockedUnlocks = new List<UnlockConditionType>();
        NewlyUnlockedUnlocks.Add(Item);
    }

    /// <summary>
    /// Returns UnlockConditionType.None once exhausted, so None serves both as a possible stored
    /// value and as the end marker.
    /// </summary>
    public UnlockConditionType GetNextNewlyUnlockedUnlockResult()
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.GetNextNewlyUnlockedUnlockResult called when not in ability processing");

        if (NewlyUnlockedUnlocks == null || NewlyUnlockedUnlocks.Count <=
                notSerialized_index_GetNextNewlyUnlockedUnlockResult)
            return UnlockConditionType.None;

        UnlockConditionType toReturn = NewlyUnlockedUnlocks[notSerialized_index_GetNextNewlyUnlockedUnlockResult];
        notSerialized_index_GetNextNewlyUnlockedUnlockResult++;
        return toReturn;
    }

    /// <summary>
    /// Enum values stored and serialized as ints, right after the newly unlocked unlocks.
    /// </summary>
    private List<GuardianPowerType> UpdatedGuardianPowerRewards = null;
    private int notSerialized_index_GetNextUpdatedGuardianPowerRewardResult = 0;

    public void AddUpdatedGuardianPowerRewardResult(GuardianPowerType Item)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.AddUpdatedGuardianPowerRewardResult called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.AddUpdatedGuardianPowerRewardResult called when !this.IsBeingGeneratedByThisProcess");

        if (UpdatedGuardianPowerRewards == null) UpdatedGuardianPowerRewards = new List<GuardianPowerType>();
        UpdatedGuardianPowerRewards.Add(Item);
    }

    /// <summary>
    /// Returns GuardianPowerType.None once exhausted, in the same way the unlock readers return
    /// None.
    /// </summary>
    public GuardianPowerType GetNextUpdatedGuardianPowerRewardResult()
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.GetNextUpdatedGuardianPowerRewardResult called when not in ability processing");

        if (UpdatedGuardianPowerRewards == null || UpdatedGuardianPowerRewards.Count <=
                notSerialized_index_GetNextUpdatedGuardianPowerRewardResult)
            return GuardianPowerType.None;

        GuardianPowerType toReturn =
            UpdatedGuardianPowerRewards[notSerialized_index_GetNextUpdatedGuardianPowerRewardResult];
        notSerialized_index_GetNextUpdatedGuardianPowerRewardResult++;
        return toReturn;
    }

    /// <summary>
    /// Written as a long and read with ReadInt64. It is always serialized, and it is the last field
    /// before the flag-controlled optional fields.
    /// </summary>
    long autoTargetedEntityID = 0;

    public long AutoTargetedEntityID
    {
        get
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.autoTargetedEntityID_get called when not in ability processing");

            return autoTargetedEntityID;
        }
        set
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.autoTargetedEntityID_set called when not in ability processing");
            if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
                throw new Exception(
                    "Error: AbilityUseResult.autoTargetedEntityID_set called when !this.IsBeingGeneratedByThisProcess");
            autoTargetedEntityID = value;
        }
    }

    /// <summary>
    /// First optional field. SerializeTo writes it only when true, so a written value is always
    /// true, and a clear flag leaves false on the reader.
    /// </summary>
    private bool spawnedAVengefulGhost = false;

    public bool SpawnedAVengefulGhost
    {
        get
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.SpawnedAVengefulGhost_get called when not in ability processing");
            return spawnedAVengefulGhost;
        }
        set
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.SpawnedAVengefulGhost_set called when not in ability processing");
            if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
                throw new Exception(
                    "Error: AbilityUseResult.SpawnedAVengefulGhost_set called when !this.IsBeingGeneratedByThisProcess");
            spawnedAVengefulGhost = value;
        }
    }

    /// <summary>
    /// Second optional field, written only when it is not None. Its int value follows the ghost
    /// flag when both are present.
    /// </summary>
    private MaterialType rewardTierOrbType = MaterialType.None;

    public MaterialType RewardTierOrbType
    {
        get
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.RewardTierOrbType_get called when not in ability processing");
            return rewardTierOrbType;
        }
        set
        {
            if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                Game.Instance.IsInAbilityDeserializationOrProcessing == null)
                throw new Exception(
                    "Error: AbilityUseResult.RewardTierOrbType_set called when not in ability processing");
            if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
                throw new Exception(
                    "Error: AbilityUseResult.RewardTierOrbType_set called when !this.IsBeingGeneratedByThisProcess");
            rewardTierOrbType = value;
        }
    }

    /// <summary>
    /// Optional. It is written only when the list exists and holds at least one entry, so a
    /// non-null empty list comes back as null after a round trip.
    /// </summary>
    private List<SuperRegion> NewSuperRegions = null;
    private int notSerialized_index_GetNextNewSuperRegionResult = 0;

    public void AddNewSuperRegionResult(SuperRegion Item)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.AddNewSuperRegionResult called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.AddNewSuperRegionResult called when !this.IsBeingGeneratedByThisProcess");

        if (NewSuperRegions == null) NewSuperRegions = new List<SuperRegion>();
        NewSuperRegions.Add(Item);
    }

    public SuperRegion GetNextNewSuperRegionResult()
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.GetNextNewSuperRegionResult called when not in ability processing");

        if (NewSuperRegions == null || NewSuperRegions.Count <= notSerialized_index_GetNextNewSuperRegionResult)
            return null;

        SuperRegion toReturn = NewSuperRegions[notSerialized_index_GetNextNewSuperRegionResult];
        notSerialized_index_GetNextNewSuperRegionResult++;
        return toReturn;
    }

    /// <summary>
    /// Optional, written after the super regions, with the same rule: present only when the list
    /// has entries.
    /// </summary>
    private List<UnlockConditionType> UnlockMissionWonIncrements = null;
    private int notSerialized_index_GetNextUnlockMissionWonIncrementResult = 0;

    public void AddUnlockMissionWonIncrementResult(UnlockConditionType Item)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.AddUnlockMissionWonIncrementResult called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.AddUnlockMissionWonIncrementResult called when !this.IsBeingGeneratedByThisProcess");

        if (UnlockMissionWonIncrements == null) UnlockMissionWonIncrements = new List<UnlockConditionType>();
        UnlockMissionWonIncrements.Add(Item);
    }

    public UnlockConditionType GetNextUnlockMissionWonIncrementResult()
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.GetNextUnlockMissionWonIncrementResult called when not in ability processing");

        if (UnlockMissionWonIncrements == null || UnlockMissionWonIncrements.Count <=
                notSerialized_index_GetNextUnlockMissionWonIncrementResult)
            return UnlockConditionType.None;

        UnlockConditionType toReturn = UnlockMissionWonIncrements[notSerialized_index_GetNextUnlockMissionWonIncrementResult];
        notSerialized_index_GetNextUnlockMissionWonIncrementResult++;
        return toReturn;
    }

    /// <summary>
    /// Optional and the last field of the serialized body, written only when the list has entries.
    /// </summary>
    private List<UnlockConditionType> UnlockMonsterKilledIncrements = null;
    private int notSerialized_index_GetNextUnlockMonsterKilledIncrementResult = 0;

    public void AddUnlockMonsterKilledIncrementResult(UnlockConditionType Item)
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.AddUnlockMonsterKilledIncrementResult called when not in ability processing");
        if (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized)
            throw new Exception(
                "Error: AbilityUseResult.AddUnlockMonsterKilledIncrementResult called when !this.IsBeingGeneratedByThisProcess");

        if (UnlockMonsterKilledIncrements == null) UnlockMonsterKilledIncrements = new List<UnlockConditionType>();
        UnlockMonsterKilledIncrements.Add(Item);
    }

    public UnlockConditionType GetNextUnlockMonsterKilledIncrementResult()
    {
        if (Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
            Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            throw new Exception(
                "Error: AbilityUseResult.GetNextUnlockMonsterKilledIncrementResult called when not in ability processing");

        if (UnlockMonsterKilledIncrements == null || UnlockMonsterKilledIncrements.Count <=
                notSerialized_index_GetNextUnlockMonsterKilledIncrementResult)
            return UnlockConditionType.None;

        UnlockConditionType toReturn = UnlockMonsterKilledIncrements[notSerialized_index_GetNextUnlockMonsterKilledIncrementResult];
        notSerialized_index_GetNextUnlockMonsterKilledIncrementResult++;
        return toReturn;
    }

    /// <summary>
    /// Fixed at construction: true for instances from CreateNew, false for those built by
    /// DeserializeFrom.
    /// </summary>
    public bool IsBeingGeneratedByThisProcess
    {
        get { return isBeingGeneratedByThisProcess; }
    }

    private readonly bool isBeingGeneratedByThisProcess = false;
    /// <summary>
    /// True only between the start and the end of DeserializeFrom. It lets the setters and Add
    /// methods fill a copy that is otherwise read-only.
    /// </summary>
    private bool isInTheMiddleOfBeingDeserialized = false;

    /// <summary>
    /// Private, so instances come only from CreateNew, which makes a writable one, or from
    /// DeserializeFrom.
    /// </summary>
    private AbilityUseResult(bool isBeingGeneratedByThisProcess)
    {
        this.isBeingGeneratedByThisProcess = isBeingGeneratedByThisProcess;
    }

    /// <summary>
    /// Only way to get an instance that the setters and Add methods accept after construction.
    /// </summary>
    public static AbilityUseResult CreateNew()
    {
        return new AbilityUseResult(true);
    }

    /// <summary>
    /// Writes the body to a shared staging buffer, then writes the optional-field flags and that
    /// body into ExternalOutputBuffer. The body is staged because the flags are known only after
    /// the optional fields at the end have been examined, yet the reader needs the flags first. The
    /// field order here must mirror DeserializeFrom exactly, and TypeData must match the reader's,
    /// since the mana field depends on it. Values are read through the guarded getters, so this
    /// throws outside ability processing when the game demands it.
    /// </summary>
    public void SerializeTo(AbilityTypeData TypeData, ZenmevelSerializationBuffer ExternalOutputBuffer)
    {
        AbilityUseResultField FlagsSet = AbilityUseResultField.None;

        // Static and shared by all instances, and cleared at the start of every call, so one
        // serialization must finish before another starts or the bodies would mix.
        ZenmevelSerializationBuffer Buffer = tempSerializationBuffer;
        Buffer.Clear();

        // The body opens with ResultType, the damage record and the player count, which
        // DeserializeFrom reads in the same sequence.
        Buffer.Add((int)ResultType);
        Buffer.AddDelimiter();
        recordedDamageConsequence.SerializeTo(Buffer);
        Buffer.AddDelimiterAnd(NumberOfPlayersNowInDungeon);

        // Conditional field. The reader applies the same test to its own TypeData, so both sides
        // must use the same ability type or every later field shifts.
        if (TypeData.GetManaCost(1, false, null) > 0)
            Buffer.AddDelimiterAnd(AmountOfManaLostAfterAbility);

        // A null list writes '0' in the count slot. DeserializeFrom reads that slot with ReadInt32
        // and runs its loop zero times.
        if (DroppedItemEntities == null)
            Buffer.AddDelimiterAnd('0');
        else
        {
            Buffer.AddDelimiterAnd(DroppedItemEntities.Count);
            for (int i = 0; i < DroppedItemEntities.Count; i++)
            {
                Buffer.AddDelimiter();
                // Each entry is the entity followed by its drop position as two ints. The reader
                // takes the position from those ints, not from the entity's own serialized
                // location.
                DroppedItemEntities[i].SerializeTo(Buffer, true);
                ZenmevelPoint Location = DroppedItemEntityLocations[i];
                Buffer.AddDelimiterAnd(Location.X);
                Buffer.AddDelimiterAnd(Location.Y);
            }
        }

        Buffer.AddDelimiterAnd((int)RandomlySelectedItemDropType);

        if (itemsToDrop == null)
            Buffer.AddDelimiterAnd('0');
        else
        {
            Buffer.AddDelimiterAnd(itemsToDrop.Count);
            for (int i = 0; i < itemsToDrop.Count; i++)
            {
                Buffer.AddDelimiter();
                itemsToDrop[i].SerializeTo(Buffer);
            }
        }

        // Entry coordinates are written as two ints on every result, even when both are 0.
        Buffer.AddDelimiterAnd(EnterChunkLocationX).AddDelimiterAnd(EnterChunkLocationY);

        if (updatedRegionData == null) Buffer.AddDelimiterAnd('0');
        else
        {
            Buffer.AddDelimiterAnd(updatedRegionData.Count);
            for (int i = 0; i < updatedRegionData.Count; i++)
            {
                Buffer.AddDelimiter();
                updatedRegionData[i].SerializeTo(Buffer, true);
            }
        }

        // No positions are written here. The reader takes each position from the out parameter of
        // GameEntity.DeserializeFrom and keeps them in the matching location list.
        if (PlayerControlledGameEntitiesInRequestedChunk == null)
            Buffer.AddDelimiterAnd('0');
        else
        {
            Buffer.AddDelimiterAnd(PlayerControlledGameEntitiesInRequestedChunk.Count);
            for (int i = 0; i < PlayerControlledGameEntitiesInRequestedChunk.Count; i++)
            {
                Buffer.AddDelimiter();
                PlayerControlledGameEntitiesInRequestedChunk[i].SerializeTo(Buffer, true);
            }
        }

        if (newlySpawnedEntities == null)
            Buffer.AddDelimiterAnd('0');
        else
        {
            Buffer.AddDelimiterAnd(newlySpawnedEntities.Count);
            for (int i = 0; i < newlySpawnedEntities.Count; i++)
            {
                Buffer.AddDelimiter();
                newlySpawnedEntities[i].SerializeTo(Buffer, true);
                ZenmevelPoint Location = newlySpawnedEntityLocations[i];
                Buffer.AddDelimiterAnd(Location.X);
                Buffer.AddDelimiterAnd(Location.Y);
            }
        }

        Buffer.AddDelimiterAnd(ChargeLevel);

        // Single optional objects use a bool marker instead of a count, and the object follows
        // only after true.
        if (RequestedRegionInteriorData == null)
            Buffer.AddDelimiterAnd(false);
        else
        {
            Buffer.AddDelimiterAnd(true).AddDelimiter();
            RequestedRegionInteriorData.SerializeTo(Buffer, true, null);
        }

        if (RequestedChunkMetadata == null)
            Buffer.AddDelimiterAnd(false);
        else
        {
            Buffer.AddDelimiterAnd(true).AddDelimiter();
            RequestedChunkMetadata.SerializeTo(Buffer);
        }

        // The chunk is serialized into its own buffer and GZip-compressed into a single string
        // field, placed after a true marker.
        if (RequestedChunk == null)
            Buffer.AddDelimiterAnd(false);
        else
        {
            Buffer.AddDelimiterAnd(true);
            ZenmevelSerializationBuffer ChunkBuffer = new ZenmevelSerializationBuffer();
            RequestedChunk.SerializeTo(ChunkBuffer, true);
            Buffer.AddDelimiterAnd(Compressor.CompressStringGZip(ChunkBuffer.ToString(), false));
        }

        if (NewNPCs == null)
            Buffer.AddDelimiterAnd('0');
        else
        {
            Buffer.AddDelimiterAnd(NewNPCs.Count);
            for (int i = 0; i < NewNPCs.Count; i++)
            {
                Buffer.AddDelimiter();
                NewNPCs[i].SerializeTo(Buffer, true);
                // As with spawned entities, each NPC's recorded position follows the descriptor as
                // two ints, which the reader keeps as the position to apply on replay.
                ZenmevelPoint Location = newlySpawnedNPCLocations[i];
                Buffer.AddDelimiterAnd(Location.X);
                Buffer.AddDelimiterAnd(Location.Y);
            }
        }

        if (NewTacticalUnits == null)
            Buffer.AddDelimiterAnd('0');
        else
        {
            Buffer.AddDelimiterAnd(NewTacticalUnits.Count);
            for (int i = 0; i < NewTacticalUnits.Count; i++)
            {
                Buffer.AddDelimiter();
                NewTacticalUnits[i].SerializeTo(Buffer);
            }
        }

        if (GeneratedRandomInts == null)
            Buffer.AddDelimiterAnd('0');
        else
        {
            Buffer.AddDelimiterAnd(GeneratedRandomInts.Count);
            for (int i = 0; i < GeneratedRandomInts.Count; i++)
                Buffer.AddDelimiterAnd(GeneratedRandomInts[i]);
        }

        // Bool marker, then the macrogame result itself when one was created through
        // GetStrategyOrderResultForWriting.
        if (this.MacrogameResult == null)
            Buffer.AddDelimiterAnd(false);
        else
        {
            Buffer.AddDelimiterAnd(true);
            Buffer.AddDelimiter();
            this.MacrogameResult.SerializeTo(Buffer);
        }

        if (NewEventLogEntries == null)
            Buffer.AddDelimiterAnd(0);
        else
        {
            Buffer.AddDelimiterAnd(NewEventLogEntries.Count);
            for (int i = 0; i < NewEventLogEntries.Count; i++)
            {
                Buffer.AddDelimiter();
                NewEventLogEntries[i].SerializeTo(Buffer);
            }
        }

        Buffer.AddDelimiterAnd(TransitioningToChunkID);
        Buffer.AddDelimiterAnd(ChunkDiedInWasProtectedByIlari);

        if (idsOfDestroyedMacrogameLocations == null)
            Buffer.AddDelimiterAnd('0');
        else
        {
            Buffer.AddDelimiterAnd(idsOfDestroyedMacrogameLocations.Count);
            for (int i = 0; i < idsOfDestroyedMacrogameLocations.Count; i++)
                Buffer.AddDelimiterAnd(idsOfDestroyedMacrogameLocations[i]);
        }

        if (NewDungeonMetadata == null)
            Buffer.AddDelimiterAnd(false);
        else
        {
            Buffer.AddDelimiterAnd(true).AddDelimiter();
            NewDungeonMetadata.SerializeTo(Buffer);
        }

        if (NewContinents == null)
            Buffer.AddDelimiterAnd(0);
        else
        {
            Buffer.AddDelimiterAnd(NewContinents.Count);
            for (int i = 0; i < NewContinents.Count; i++)
            {
                Buffer.AddDelimiter();
                NewContinents[i].SerializeTo(Buffer);
            }
        }

        if (NewMissions == null)
            Buffer.AddDelimiterAnd(0);
        else
        {
            Buffer.AddDelimiterAnd(NewMissions.Count);
            for (int i = 0; i < NewMissions.Count; i++)
            {
                Buffer.AddDelimiter();
                NewMissions[i].SerializeTo(Buffer);
            }
        }

        // Written as a long, matching the ReadInt64 on the reading side.
        Buffer.AddDelimiterAnd(NewWorldTimeInSeconds);

        if (NewlyUnlockedUnlocks == null)
            Buffer.AddDelimiterAnd(0);
        else
        {
            Buffer.AddDelimiterAnd(NewlyUnlockedUnlocks.Count);
            for (int i = 0; i < NewlyUnlockedUnlocks.Count; i++)
                Buffer.AddDelimiterAnd((int)NewlyUnlockedUnlocks[i]);
        }

        if (UpdatedGuardianPowerRewards == null)
            Buffer.AddDelimiterAnd(0);
        else
        {
            Buffer.AddDelimiterAnd(UpdatedGuardianPowerRewards.Count);
            for (int i = 0; i < UpdatedGuardianPowerRewards.Count; i++)
                Buffer.AddDelimiterAnd((int)UpdatedGuardianPowerRewards[i]);
        }

        if (NewMacrogameLocations == null)
            Buffer.AddDelimiterAnd(0);
        else
        {
            Buffer.AddDelimiterAnd(NewMacrogameLocations.Count);
            for (int i = 0; i < NewMacrogameLocations.Count; i++)
            {
                Buffer.AddDelimiter();
                NewMacrogameLocations[i].SerializeTo(Buffer, true);
            }
        }

        Buffer.AddDelimiterAnd(AutoTargetedEntityID);

        //Optionals
        if (SpawnedAVengefulGhost)
        {
            // From here on each field is written only when it differs from its default, and it
            // sets its bit in FlagsSet. The reader tests the same bits in the same order, so a new
            // optional field must be appended both here and at the end of DeserializeFrom, in
            // matching order.
            FlagsSet |= AbilityUseResultField.SpawnedAVengefulGhost;
            Buffer.AddDelimiterAnd(SpawnedAVengefulGhost);
        }

        if (RewardTierOrbType != MaterialType.None)
        {
            FlagsSet |= AbilityUseResultField.RewardTierOrbType;
            Buffer.AddDelimiterAnd((int)RewardTierOrbType);
        }

        // An empty list is treated like null: no bit and no count are written, so the reader
        // leaves the list null.
        if (NewSuperRegions != null && NewSuperRegions.Count > 0)
        {
            FlagsSet |= AbilityUseResultField.NewSuperRegions;
            Buffer.AddDelimiterAnd(NewSuperRegions.Count);
            for (int i = 0; i < NewSuperRegions.Count; i++)
            {
                Buffer.AddDelimiter();
                NewSuperRegions[i].SerializeTo(Buffer);
            }
        }

        if (UnlockMissionWonIncrements != null && UnlockMissionWonIncrements.Count > 0)
        {
            FlagsSet |= AbilityUseResultField.UnlockMissionWonIncrements;
            Buffer.AddDelimiterAnd(UnlockMissionWonIncrements.Count);
            for (int i = 0; i < UnlockMissionWonIncrements.Count; i++)
                Buffer.AddDelimiterAnd((int)UnlockMissionWonIncrements[i]);
        }

        if (UnlockMonsterKilledIncrements != null && UnlockMonsterKilledIncrements.Count > 0)
        {
            FlagsSet |= AbilityUseResultField.UnlockMonsterKilledIncrements;
            Buffer.AddDelimiterAnd(UnlockMonsterKilledIncrements.Count);
            for (int i = 0; i < UnlockMonsterKilledIncrements.Count; i++)
                Buffer.AddDelimiterAnd((int)UnlockMonsterKilledIncrements[i]);
        }

        // The flags come first in the external output, ahead of the staged body, because
        // DeserializeFrom reads them before anything else.
        ExternalOutputBuffer.Add((int)FlagsSet);
        ExternalOutputBuffer.AddDelimiter();
        ExternalOutputBuffer.AddRaw(Buffer.ToString());
    }

    /// <summary>
    /// Rebuilds a result from data written by SerializeTo with the same TypeData. The new instance
    /// is marked as not generated here, and the mid-deserialization flag lets the setters and Add
    /// methods fill it. Lists refill only when their count is above zero, so empty lists come back
    /// as null. All read cursors start at 0.
    /// </summary>
    public static AbilityUseResult DeserializeFrom(AbilityTypeData TypeData,
        ZenmevelDeserializationBuffer InputBuffer)
    {
        AbilityUseResultField FieldsSet = (AbilityUseResultField)InputBuffer.ReadInt32();

        AbilityUseResult toReturn = new AbilityUseResult(false);
        // Without this, the writable-instance check in every setter would throw on the first
        // assignment, because the constructor was given false.
        toReturn.isInTheMiddleOfBeingDeserialized = true;

        toReturn.ResultType = (AbilityUseResultType)InputBuffer.ReadInt32();
        toReturn.recordedDamageConsequence = RecordedDamageConsequence.DeserializeFrom(InputBuffer);
        toReturn.NumberOfPlayersNowInDungeon = InputBuffer.ReadInt32();
        // Must use the same test as SerializeTo. If the mana cost differs between the two sides,
        // this read takes the next field's data.
        if (TypeData.GetManaCost(1, false, null) > 0)
            toReturn.AmountOfManaLostAfterAbility = InputBuffer.ReadInt32();

        int count = InputBuffer.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            ZenmevelPoint Location;
            // The entity's own location is discarded. The drop position comes from the two ints
            // that follow.
            GameEntity entity = GameEntity.DeserializeFrom(InputBuffer, null, true, out Location);
            ZenmevelPoint ItemDropLocation;
            ItemDropLocation.X = InputBuffer.ReadInt32();
            ItemDropLocation.Y = InputBuffer.ReadInt32();
            toReturn.AddDroppedItemEntity(entity, ItemDropLocation);
        }

        toReturn.RandomlySelectedItemDropType = (GameEntityType)InputBuffer.ReadInt32();
        count = InputBuffer.ReadInt32();
        // AddNewlyGeneratedItem drops nulls, so if InventoryItem.DeserializeFrom returns null for
        // an entry, the rebuilt list is shorter than the count.
        for (int i = 0; i < count; i++)
            toReturn.AddNewlyGeneratedItem(InventoryItem.DeserializeFrom(InputBuffer, 60));

        toReturn.EnterChunkLocationX = InputBuffer.ReadInt32();
        toReturn.EnterChunkLocationY = InputBuffer.ReadInt32();

        count = InputBuffer.ReadInt32();
        for (int i = 0; i < count; i++)
            toReturn.AddUpdatedRegion(Region.DeserializeFrom(InputBuffer, 52, true));

        count = InputBuffer.ReadInt32();
        // Assigned directly instead of through an Add method, and only when the count is positive.
        // Zero entries leave both lists null, so GetRequestedChunk has no remote players to place.
        if (count > 0)
        {
            toReturn.PlayerControlledGameEntitiesInRequestedChunk = new List<GameEntity>();
            toReturn.DoNotWriteDirectly_SpawningPlayerControlledGameEntitiesInRequestedChunkLocations =
                new List<ZenmevelPoint>();
            for (int i = 0; i < count; i++)
            {
                ZenmevelPoint Location;
                toReturn.PlayerControlledGameEntitiesInRequestedChunk.Add(GameEntity.DeserializeFrom(InputBuffer,
                    null, true, out Location));
                toReturn.DoNotWriteDirectly_SpawningPlayerControlledGameEntitiesInRequestedChunkLocations.Add(
                    Location);
            }
        }

        count = InputBuffer.ReadInt32();
        if (count > 0)
        {
            toReturn.newlySpawnedEntities = new List<GameEntity>();
            toReturn.newlySpawnedEntityLocations = new List<ZenmevelPoint>();
            for (int i = 0; i < count; i++)
            {
                ZenmevelPoint Location;
                // The entity's own location is discarded. The position read next is stored as the
                // correction that GetNextNewlySpawnedEntityAndAddThemToChunk applies.
                GameEntity entity = GameEntity.DeserializeFrom(InputBuffer, null, true, out Location);
                ZenmevelPoint Correction;
                Correction.X = InputBuffer.ReadInt32();
                Correction.Y = InputBuffer.ReadInt32();
                toReturn.newlySpawnedEntities.Add(entity);
                toReturn.newlySpawnedEntityLocations.Add(Correction);
            }
        }

        toReturn.ChargeLevel = InputBuffer.ReadInt32();

        // The three bool markers are read in the order SerializeTo wrote them: region interior
        // data, chunk metadata, then the compressed chunk.
        if (InputBuffer.ReadBool())
        {
            toReturn.RequestedRegionInteriorData = RegionInteriorData.DeserializeFromNetwork(InputBuffer);
        }

        if (InputBuffer.ReadBool())
        {
            toReturn.RequestedChunkMetadata = ChunkMetadata.DeserializeFrom(InputBuffer, 52);
        }

        if (InputBuffer.ReadBool())
        {
            int OutputCount;
            // Chunk.DeserializeFrom consumes the compressed chunk field; OutputCount is not used
            // afterwards.
            toReturn.RequestedChunk = Chunk.DeserializeFrom(InputBuffer, true, out OutputCount);
        }

        count = InputBuffer.ReadInt32();
        // Like the spawned entities, the NPC lists are created only for a positive count, and each
        // descriptor is paired with the position written after it.
        if (count > 0)
        {
            toReturn.NewNPCs = new List<NPCStateDescriptor>();
            toReturn.newlySpawnedNPCLocations = new List<ZenmevelPoint>();

            for (int i = 0; i < count; i++)
            {
                NPCStateDescriptor npc = NPCStateDescriptor.DeserializeFrom(InputBuffer, 99, true);
                ZenmevelPoint Correction;
                Correction.X = InputBuffer.ReadInt32();
                Correction.Y = InputBuffer.ReadInt32();
                toReturn.NewNPCs.Add(npc);
                toReturn.newlySpawnedNPCLocations.Add(Correction);
            }
        }

        count = InputBuffer.ReadInt32();
        for (int i = 0; i < count; i++)
            toReturn.AddNewlyCreatedTacticalUnit(TacticalUnit.DeserializeFrom(InputBuffer, 99, false));

        count = InputBuffer.ReadInt32();
        for (int i = 0; i < count; i++)
            toReturn.AddGeneratedRandomInt(InputBuffer.ReadInt32());

        // Assigned to the field directly, without going through GetStrategyOrderResultForWriting.
        if (InputBuffer.ReadBool())
            toReturn.MacrogameResult = global::MacrogameResult.DeserializeFrom(InputBuffer);

        count = InputBuffer.ReadInt32();
        for (int i = 0; i < count; i++)
            toReturn.AddNewEventLogEntryResult(ContinentEvent.DeserializeFrom(InputBuffer, 99));

        toReturn.TransitioningToChunkID = InputBuffer.ReadInt32();
        toReturn.ChunkDiedInWasProtectedByIlari = InputBuffer.ReadBool();

        count = InputBuffer.ReadInt32();
        for (int i = 0; i < count; i++)
            toReturn.AddIDOfDestroyedMacrogameLocation(InputBuffer.ReadInt32());

        if (InputBuffer.ReadBool())
            toReturn.NewDungeonMetadata = DungeonMetadata.DeserializeFrom(InputBuffer, true, 52);

        count = InputBuffer.ReadInt32();
        // Continents and missions are re-added through their Add methods, so a zero count leaves
        // those lists null.
        for (int i = 0; i < count; i++)
            toReturn.AddNewContinentResult(Continent.DeserializeFrom(InputBuffer, 99, 1000));

        count = InputBuffer.ReadInt32();
        for (int i = 0; i < count; i++)
            toReturn.AddNewMissionResult(Mission.DeserializeFrom(InputBuffer, 99, 1000));

        toReturn.NewWorldTimeInSeconds = InputBuffer.ReadInt64();

        count = InputBuffer.ReadInt32();
        for (int i = 0; i < count; i++)
            toReturn.AddNewlyUnlockedUnlockResult((UnlockConditionType)InputBuffer.ReadInt32());

        count = InputBuffer.ReadInt32();
        for (int i = 0; i < count; i++)
            toReturn.AddUpdatedGuardianPowerRewardResult((GuardianPowerType)InputBuffer.ReadInt32());

        count = InputBuffer.ReadInt32();
        for (int i = 0; i < count; i++)
            toReturn.AddNewlyCreatedMacrogameLocation(MacrogameLocation.DeserializeFrom(InputBuffer, 52, true));

        toReturn.AutoTargetedEntityID = InputBuffer.ReadInt64();

        // Optional fields are read only when their flag bit is set, in the order SerializeTo wrote
        // them. Fields whose bit is clear keep their initializers.
        if ((FieldsSet & AbilityUseResultField.SpawnedAVengefulGhost) != 0)
            toReturn.SpawnedAVengefulGhost = InputBuffer.ReadBool();

        if ((FieldsSet & AbilityUseResultField.RewardTierOrbType) != 0)
            toReturn.RewardTierOrbType = (MaterialType)InputBuffer.ReadInt32();

        if ((FieldsSet & AbilityUseResultField.NewSuperRegions) != 0)
        {
            count = InputBuffer.ReadInt32();
            for (int i = 0; i < count; i++)
                toReturn.AddNewSuperRegionResult(SuperRegion.DeserializeFrom(InputBuffer, 99));
        }

        if ((FieldsSet & AbilityUseResultField.UnlockMissionWonIncrements) != 0)
        {
            count = InputBuffer.ReadInt32();
            for (int i = 0; i < count; i++)
                toReturn.AddUnlockMissionWonIncrementResult((UnlockConditionType)InputBuffer.ReadInt32());
        }

        if ((FieldsSet & AbilityUseResultField.UnlockMonsterKilledIncrements) != 0)
        {
            count = InputBuffer.ReadInt32();
            for (int i = 0; i < count; i++)
                toReturn.AddUnlockMonsterKilledIncrementResult((UnlockConditionType)InputBuffer.ReadInt32());
        }

        // From here on the copy is read-only: setters and Add methods throw because it was not
        // generated by this process.
        toReturn.isInTheMiddleOfBeingDeserialized = false;

        return toReturn;
    }

    /// <summary>
    /// Releases references held by the result without using the guarded accessors, so it can run
    /// outside ability processing. It clears the dropped-entity, spawned-entity, continent and
    /// player-entity lists and sets the chunk and its metadata to null. Scalar fields, the other
    /// lists, the location lists and every read cursor are left as they are.
    /// </summary>
    public void CleanupAfterUse()
    {
        if (DroppedItemEntities != null)
            DroppedItemEntities.Clear();

        if (newlySpawnedEntities != null)
            newlySpawnedEntities.Clear();

        if (NewContinents != null)
            NewContinents.Clear();

        if (RequestedChunk != null)
            RequestedChunk = null;

        if (requestedChunkMetadata != null)
            requestedChunkMetadata = null;

        if (PlayerControlledGameEntitiesInRequestedChunk != null)
            PlayerControlledGameEntitiesInRequestedChunk.Clear();
    }

    /// <summary>
    /// Staging buffer for SerializeTo. Because it is static, every instance writes into this same
    /// object.
    /// </summary>
    private static readonly ZenmevelSerializationBuffer tempSerializationBuffer =
        new ZenmevelSerializationBuffer();
}
