/*
 * Carries one requested ability use between processes and runs it according to the ability's
 * multiplayer model. A QueuedAbilityUse is built through the Create factories, which stamp a
 * per-process message ID and, on a multiplayer client, the local player account. SerializeTo and
 * DeserializeFrom share one fixed field order: the Ability comes first, because both sides need
 * its type data to know whether the condition-removal field is present and to encode the attached
 * result. TryExecute finds the execution chunk and the using and target entities, then runs
 * locally, asks the server, or runs and relays to clients, depending on the process mode and on
 * whether this use has already been processed. The serialized form also travels inside relayed
 * network messages, and an optional inner use is written recursively inside its parent.
 */
using System;
using System.Collections.Generic;

public class QueuedAbilityUse
{
    public TacticalUnitWorldStatus NewTacticalUnitWorldStatus;
    public int NewTacticalUnitSuperRegionID;
    public int TacticalBattlefieldID;
    public int SourceTacticalUnitID;
    /// <summary>
    /// Set only by Create; stays -1 when the use is created outside a multiplayer client.
    /// DeserializeFrom overwrites it with the sender's value, and TryExecute compares it with the
    /// local account to decide whether to wait for the server.
    /// </summary>
    public int SendingPlayerAccountID = -1;
    /// <summary>
    /// Assigned from the static NextMessageID counter by the three-argument Create, or copied from
    /// the wire by DeserializeFrom, so an echoed use keeps the ID its originator gave it.
    /// </summary>
    public int MessageID = -1;
    /// <summary>
    /// Both must be zero or more for TryExecute to look up a sending chunk; with the default -1 no
    /// chunk is resolved and relays go to every player instead of one chunk.
    /// </summary>
    public int ExecutionContextChunkID = -1, ExecutionContextRegionID = -1;



    public int TargetTacticalUnitID;
    public ZenmevelPoint TargetTacticalBattleMapPoint;
    public bool TacticalOrderIsFromCivilizationSide;
    public int TextScenarioID;
    public string StringValueToActOn;
    public int TargetStoryThreadID, TargetStoryNodeID;
    public StrategyMapTaskType StrategyOrderTaskType;
    public long StrategyOrCityOrderPerformingNPCID;
    public CityManagementTaskType CityManagementOrderTaskType;
    public CityStructureType CityStructureType;
    public MaterialType RelatedStrategicResourceMaterialType;
    public int StrategyOrCityOrderSourceSettlementRegionID;
    public AbilityType AbilityTypeToTelegraph;

    /// <summary>
    /// TryExecute resolves this only when it is greater than zero; zero or -1 leaves the using
    /// entity null and the ability runs without one.
    /// </summary>
    public long UsingEntityID = -1;
    /// <summary>
    /// Like UsingEntityID, looked up only when greater than zero; a missing entity for a positive
    /// ID rejects the whole use.
    /// </summary>
    public long TargetEntityID = -1;
    public int TargetChunkID = -1;
    public int TargetRegionID = -1;
    public int TargetMacrogameLocationID = -1;
    public ZenmevelPoint OriginPoint = ZenmevelPoint.ZeroZeroPoint;
    public ZenmevelPoint TargetPoint = ZenmevelPoint.ZeroZeroPoint;
    public int Magnitude = 0;
    public EquipmentSlotType TargetEquipmentSlot = EquipmentSlotType.None;
    public Ability Ability = null;
    //might be gem
    public InventoryItem GemToSocketOrItemToDrop = null;
    public int TargetGemSocketIndexOrEntranceIndex = -1;
    /// <summary>
    /// Created lazily by AddGameEntityIDToAddToTacticalUnit, so a use that never adds an ID keeps
    /// it null, even after a round trip with a count of zero.
    /// </summary>
    public List<long> GameEntityIDsToAddToTacticalUnit = null;
    
    public int TextScenarioOptionIndex = -1;
    public AbilityType AbilityTypeToCraft = AbilityType.None;
    public OngoingConditionType OngoingConditionTypeToRemove = OngoingConditionType.None;
    public int InsertNewInventorySlotRowAtIndex = -1;
    public InventoryMode InventoryMode = InventoryMode.Usables;
    public long SelectingNewCharacterID = -1;
    public MacrogameRequestForEntityGeneration MacrogameRequestForEntityGenerationToFulfill = null;

    /// <summary>
    /// Written recursively inside this use by SerializeTo and read back by a recursive
    /// DeserializeFrom call, so a chain of uses travels as one message.
    /// </summary>
    public QueuedAbilityUse InnerQueuedAbilityUseToQueueAfterCompletionOfThisOne = null;
    public int TargetDungeonID = -1;
    public int TargetDungeonNodeID = -1;
    public InventoryItem ExpectedTargetInventorySlotItem = null;
    public int ExpectedTargetInventorySlotQuantity = 0;
    public int TargetMissionID = -1;
    public GuardianPowerType GuardianPowerType = GuardianPowerType.None;
    public int AffectedWeakspotIndex = -1;
    public int TargetMacrogameEnvironmentalThreatID = -1;
    public int EnvironmentalThreatAttackProfileIndex = -1;
    public float FloatMagnitude = 0f;
    public GameEntityType TargetEntityType = GameEntityType.None;
    public UnlockConditionType UnlockConditionType = UnlockConditionType.None;
    public bool UsingDevDebugOverride = false;
    public int TargetContinentID = -1;






    /// <summary>
    /// Null until TryExecute creates one before running the ability, or until DeserializeFrom reads
    /// one that the server attached. In the already-processed path it is read without being
    /// recreated, so it must have come from the wire.
    /// </summary>
    public AbilityUseResult Result = null;
    /// <summary>
    /// This is both for use on the server after receiving the request from a click client, because
    /// the server needs to know whether to send it out again or not...but also for use by the clients, too, 
    /// when they receive an echo of their move from the server, because they might 
    /// be the process that originated it, in LocalPlayerAccount.CurrentlyControlledEntity 
    /// or, even more unfortunately, the OccupantLord of the EntityWhoseMetaStateThisCharacterIsCurrentlySimulating.
    /// </summary>
    public bool HasAlreadyBeenProcessed = false;

    /// <summary>
    /// Connection that delivered this use to the server; when the server relays an
    /// already-processed use, this connection is skipped so the originator does not get its own
    /// move back.
    /// </summary>
    public int CameFromMultiplayerClientConnectionIndex = -1;
    public float SecondsSinceSentToTheServer = 0f;
    /// <summary>
    /// Set on a client only when the local account sent a request whose model waits for the server
    /// to process it first.
    /// </summary>
    public bool IsWaitingOnResponseFromServer = false;

    /// <summary>
    /// Private so every instance goes through a Create factory, which sets IDs consistently.
    /// </summary>
    private QueuedAbilityUse()
    {
        
    }
    /// <summary>
    /// Target -1 skips target lookup in TryExecute; this overload still consumes a fresh message
    /// ID.
    /// </summary>
    public static QueuedAbilityUse Create( long UsingEntityID, Ability Ability )
    {
        return Create( UsingEntityID, -1, Ability );
    }
    /// <summary>
    /// Leaves NextMessageID untouched and SendingPlayerAccountID at -1. DeserializeFrom uses it so
    /// a received use keeps the sender's message ID instead of taking a local one.
    /// </summary>
    public static QueuedAbilityUse Create(long UsingEntityID, long TargetEntityID, Ability Ability, int MessageID)
    {
        QueuedAbilityUse QAU = new QueuedAbilityUse();
        QAU.UsingEntityID = UsingEntityID;
        QAU.TargetEntityID = TargetEntityID;
        QAU.Ability = Ability;
        QAU.MessageID = MessageID;
        return QAU;
    }

    /// <summary>
    /// Static, so message IDs are counted per process and shared by all uses created locally; they
    /// start at 1.
    /// </summary>
    static int NextMessageID = 1;

    public static QueuedAbilityUse Create(long UsingEntityID, long TargetEntityID, Ability Ability)
    {
        QueuedAbilityUse queuedAbilityUse;

        queuedAbilityUse 
            = Create( UsingEntityID, TargetEntityID, Ability, NextMessageID);

        // Only a multiplayer client stamps its account, letting the server and echo recipients
        // tell who asked; single-player and server uses carry -1.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient)
        {
            queuedAbilityUse.SendingPlayerAccountID = Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID;
        }
        else
            queuedAbilityUse.SendingPlayerAccountID = -1;

        // Advanced after use, so the first use created gets ID 1, the next 2, and so on; the check
        // below returns the counter to 1 at the top of the int range.
        NextMessageID++;
        if (NextMessageID >= int.MaxValue)
            NextMessageID = 1;

        return queuedAbilityUse;
    }
    /// <summary>
    /// Null entities map to -1, which TryExecute treats as no entity because lookups need an ID
    /// greater than zero.
    /// </summary>
    public static QueuedAbilityUse Create(GameEntity UsingEntity, GameEntity TargetEntity, Ability Ability)
    {
        return Create(UsingEntity == null ? -1 : UsingEntity.PrimaryKeyID, 
                    TargetEntity == null ? -1 : TargetEntity.PrimaryKeyID, 
                    Ability);
    }

    /// <summary>
    /// The order of writes here is the wire format; every write must match a read in the same
    /// position in DeserializeFrom, or all later fields shift.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer OutputBuffer)
    {
        // Written first so the reader has the ability's type data before it meets the conditional
        // field and the result, both of which depend on it.
        Ability.SerializeTo(OutputBuffer);

        OutputBuffer.AddDelimiterAnd(SendingPlayerAccountID);
        OutputBuffer.AddDelimiterAnd(MessageID);
        OutputBuffer.AddDelimiterAnd(UsingEntityID);
        OutputBuffer.AddDelimiterAnd(TargetEntityID);
        OutputBuffer.AddDelimiterAnd(ExecutionContextChunkID);
        OutputBuffer.AddDelimiterAnd(ExecutionContextRegionID);

        OutputBuffer.AddDelimiterAnd(TargetChunkID);
        OutputBuffer.AddDelimiterAnd(TargetRegionID);
        OutputBuffer.AddDelimiterAnd(TargetMacrogameLocationID);
        OutputBuffer.AddDelimiterAnd(OriginPoint.X);
        OutputBuffer.AddDelimiterAnd(OriginPoint.Y);
        OutputBuffer.AddDelimiterAnd(TargetPoint.X);
        OutputBuffer.AddDelimiterAnd(TargetPoint.Y);
        OutputBuffer.AddDelimiterAnd(Magnitude);
        OutputBuffer.AddDelimiterAnd((int)TargetEquipmentSlot);
        // This slot has no presence flag: a null item leaves a '0' marker, otherwise the item's
        // own serialized form follows.
        OutputBuffer.AddDelimiter();
        if (this.GemToSocketOrItemToDrop == null)
            OutputBuffer.Add('0');
        else
            this.GemToSocketOrItemToDrop.SerializeTo(OutputBuffer);
        OutputBuffer.AddDelimiterAnd(this.TargetGemSocketIndexOrEntranceIndex);
        // A null list is written as a '0' marker; otherwise the count is written, followed by each
        // ID, so the reader loops count times.
        if (this.GameEntityIDsToAddToTacticalUnit == null)
            OutputBuffer.AddDelimiterAnd('0');
        else
        {
            OutputBuffer.AddDelimiterAnd(this.GameEntityIDsToAddToTacticalUnit.Count);
            for (int i=0;i<this.GameEntityIDsToAddToTacticalUnit.Count;i++)
                OutputBuffer.AddDelimiterAnd(this.GameEntityIDsToAddToTacticalUnit[i]);
        }
        
        OutputBuffer.AddDelimiterAnd((int)this.NewTacticalUnitWorldStatus);
        OutputBuffer.AddDelimiterAnd(this.NewTacticalUnitSuperRegionID);

        OutputBuffer.AddDelimiterAnd(this.TacticalBattlefieldID);
        OutputBuffer.AddDelimiterAnd(this.SourceTacticalUnitID);
        OutputBuffer.AddDelimiterAnd(this.TargetTacticalUnitID);
        OutputBuffer.AddDelimiterAnd(this.TargetTacticalBattleMapPoint.X);
        OutputBuffer.AddDelimiterAnd(this.TargetTacticalBattleMapPoint.Y);
        OutputBuffer.AddDelimiterAnd(this.TacticalOrderIsFromCivilizationSide);
        OutputBuffer.AddDelimiterAnd(this.TextScenarioID);
        OutputBuffer.AddDelimiterAnd(this.TextScenarioOptionIndex);
        OutputBuffer.AddDelimiterAnd(this.StringValueToActOn);
        OutputBuffer.AddDelimiterAnd((int)this.AbilityTypeToCraft);
        // Present only for the condition-stopping ability type; DeserializeFrom makes the same
        // check on the deserialized Ability so both sides agree on whether this field exists.
        if (this.Ability.TypeData.BaseType == AbilityType.StopUsingOngoingCondition)
            OutputBuffer.AddDelimiterAnd((int)OngoingConditionTypeToRemove);

        OutputBuffer.AddDelimiterAnd(this.InsertNewInventorySlotRowAtIndex);
        OutputBuffer.AddDelimiterAnd((int)this.InventoryMode);
        OutputBuffer.AddDelimiterAnd(this.TargetStoryThreadID);
        OutputBuffer.AddDelimiterAnd(this.TargetStoryNodeID);
        OutputBuffer.AddDelimiterAnd((int)this.StrategyOrderTaskType);
        OutputBuffer.AddDelimiterAnd(this.StrategyOrCityOrderPerformingNPCID);
        OutputBuffer.AddDelimiterAnd((int)this.CityManagementOrderTaskType);
        OutputBuffer.AddDelimiterAnd((int)this.CityStructureType);
        OutputBuffer.AddDelimiterAnd((int)this.RelatedStrategicResourceMaterialType);
        OutputBuffer.AddDelimiterAnd(this.StrategyOrCityOrderSourceSettlementRegionID);
        OutputBuffer.AddDelimiterAnd((int)this.AbilityTypeToTelegraph);

        OutputBuffer.AddDelimiterAnd(this.SelectingNewCharacterID);
        // Optional objects from here on are written as a bool flag, then a delimiter and the
        // object only when the flag is true, matching the ReadBool checks in DeserializeFrom.
        if (this.MacrogameRequestForEntityGenerationToFulfill == null)
            OutputBuffer.AddDelimiterAnd(false);
        else
        {
            OutputBuffer.AddDelimiterAnd(true);
            OutputBuffer.AddDelimiter();
            this.MacrogameRequestForEntityGenerationToFulfill.SerializeTo(OutputBuffer);
        }

        if (this.InnerQueuedAbilityUseToQueueAfterCompletionOfThisOne == null)
            OutputBuffer.AddDelimiterAnd(false);
        else
        {
            OutputBuffer.AddDelimiterAnd(true);
            OutputBuffer.AddDelimiter();
            // Recursive call; the inner use writes its own Ability and every field, including its
            // own inner use and result.
            this.InnerQueuedAbilityUseToQueueAfterCompletionOfThisOne.SerializeTo(OutputBuffer);
        }

        OutputBuffer.AddDelimiterAnd(this.TargetDungeonID);
        OutputBuffer.AddDelimiterAnd(this.TargetDungeonNodeID);
        
        if (this.ExpectedTargetInventorySlotItem == null)
            OutputBuffer.AddDelimiterAnd(false);
        else
        {
            OutputBuffer.AddDelimiterAnd(true);
            OutputBuffer.AddDelimiter();
            ExpectedTargetInventorySlotItem.SerializeTo(OutputBuffer);
        }
        OutputBuffer.AddDelimiterAnd(this.ExpectedTargetInventorySlotQuantity);

        OutputBuffer.AddDelimiterAnd(this.TargetMissionID);
        OutputBuffer.AddDelimiterAnd((int)this.GuardianPowerType);

        OutputBuffer.AddDelimiterAnd(AffectedWeakspotIndex);
        OutputBuffer.AddDelimiterAnd(TargetMacrogameEnvironmentalThreatID);
        OutputBuffer.AddDelimiterAnd(EnvironmentalThreatAttackProfileIndex);
        OutputBuffer.AddDelimiterAnd(FloatMagnitude);
        OutputBuffer.AddDelimiterAnd((int)TargetEntityType);
        OutputBuffer.AddDelimiterAnd((int)this.UnlockConditionType);

        OutputBuffer.AddDelimiterAnd(this.UsingDevDebugOverride);
        OutputBuffer.AddDelimiterAnd(this.TargetContinentID);

        // The result is written last, because DeserializeFrom reads it under a reentrancy guard
        // after all other fields are set.
        if (this.Result == null)
            OutputBuffer.AddDelimiterAnd(false);
        else
        {
            OutputBuffer.AddDelimiterAnd(true)
                .AddDelimiter();
            // The result needs the ability's type data to encode itself, and the reader passes the
            // same type data back.
            this.Result.SerializeTo(this.Ability.TypeData, OutputBuffer);
        }
    }
    /// <summary>
    /// Reads fields in exactly the order SerializeTo wrote them; a field added to one method must
    /// be added at the same point in the other.
    /// </summary>
    public static QueuedAbilityUse DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer )
    {
        // Ability is decoded before anything else because later branches test
        // Ability.TypeData.BaseType and the result decoder needs the type data.
        Ability Ability = Ability.DeserializeFrom( InputBuffer, 60 );

        int sendingPlayerAccountID = InputBuffer.ReadInt32();
        int messageID = InputBuffer.ReadInt32();
        long usingEntityID = InputBuffer.ReadInt64();
        long targetEntityID = InputBuffer.ReadInt64();
        // The four-argument Create is used so the sender's message ID survives and the local
        // counter is not advanced; SendingPlayerAccountID is copied afterward because that
        // overload leaves it at -1.
        QueuedAbilityUse QAU = Create(
                                usingEntityID,
                                targetEntityID,
                                Ability,
                                messageID);
        QAU.SendingPlayerAccountID = sendingPlayerAccountID;

        QAU.ExecutionContextChunkID = InputBuffer.ReadInt32();
        QAU.ExecutionContextRegionID = InputBuffer.ReadInt32();

        QAU.TargetChunkID = InputBuffer.ReadInt32();
        QAU.TargetRegionID = InputBuffer.ReadInt32();
        QAU.TargetMacrogameLocationID = InputBuffer.ReadInt32();
        QAU.OriginPoint.X = InputBuffer.ReadInt32();
        QAU.OriginPoint.Y = InputBuffer.ReadInt32();
        QAU.TargetPoint.X = InputBuffer.ReadInt32();
        QAU.TargetPoint.Y = InputBuffer.ReadInt32();
        QAU.Magnitude = InputBuffer.ReadInt32();
        QAU.TargetEquipmentSlot = (EquipmentSlotType)InputBuffer.ReadInt32();
        // Read without a flag, since the writer always fills this slot with either a '0' marker or
        // an item, and the slot goes straight to InventoryItem.DeserializeFrom.
        QAU.GemToSocketOrItemToDrop = InventoryItem.DeserializeFrom(InputBuffer, 60);
        QAU.TargetGemSocketIndexOrEntranceIndex = InputBuffer.ReadInt32();
        // Zero entries leave GameEntityIDsToAddToTacticalUnit null, because the list is only
        // created on the first add.
        int gameEntityIDsCount = InputBuffer.ReadInt32();
        for (int i = 0; i < gameEntityIDsCount; i++ )
            QAU.AddGameEntityIDToAddToTacticalUnit(InputBuffer.ReadInt64());
        
        QAU.NewTacticalUnitWorldStatus = (TacticalUnitWorldStatus)InputBuffer.ReadInt32();
        QAU.NewTacticalUnitSuperRegionID = InputBuffer.ReadInt32();
        QAU.TacticalBattlefieldID = InputBuffer.ReadInt32();
        QAU.SourceTacticalUnitID = InputBuffer.ReadInt32();
        QAU.TargetTacticalUnitID = InputBuffer.ReadInt32();
        QAU.TargetTacticalBattleMapPoint.X = InputBuffer.ReadInt32();
        QAU.TargetTacticalBattleMapPoint.Y = InputBuffer.ReadInt32();
        QAU.TacticalOrderIsFromCivilizationSide = InputBuffer.ReadBool();
        QAU.TextScenarioID = InputBuffer.ReadInt32();
        QAU.TextScenarioOptionIndex = InputBuffer.ReadInt32();
        QAU.StringValueToActOn = InputBuffer.ReadString();
        QAU.AbilityTypeToCraft = (AbilityType)InputBuffer.ReadInt32();
        // Must mirror the same condition in SerializeTo; if the ability is of another type, no
        // value was written and nothing is read here.
        if (Ability.TypeData.BaseType == AbilityType.StopUsingOngoingCondition)
            QAU.OngoingConditionTypeToRemove = (OngoingConditionType)InputBuffer.ReadInt32();
        QAU.InsertNewInventorySlotRowAtIndex = InputBuffer.ReadInt32();
        QAU.InventoryMode = (InventoryMode)InputBuffer.ReadInt32();
        QAU.TargetStoryThreadID = InputBuffer.ReadInt32();
        QAU.TargetStoryNodeID = InputBuffer.ReadInt32();
        QAU.StrategyOrderTaskType = (StrategyMapTaskType)InputBuffer.ReadInt32();
        QAU.StrategyOrCityOrderPerformingNPCID = InputBuffer.ReadInt64();
        QAU.CityManagementOrderTaskType = (CityManagementTaskType)InputBuffer.ReadInt32();
        QAU.CityStructureType = (CityStructureType)InputBuffer.ReadInt32();
        QAU.RelatedStrategicResourceMaterialType = (MaterialType)InputBuffer.ReadInt32();
        QAU.StrategyOrCityOrderSourceSettlementRegionID = InputBuffer.ReadInt32();
        QAU.AbilityTypeToTelegraph = (AbilityType)InputBuffer.ReadInt32();

        QAU.SelectingNewCharacterID = InputBuffer.ReadInt64();
        if (InputBuffer.ReadBool())
            QAU.MacrogameRequestForEntityGenerationToFulfill =  MacrogameRequestForEntityGeneration.DeserializeFrom(InputBuffer, 52);
        
        // Recursive; the inner use is fully decoded, including its own result, before the outer
        // reads its dungeon fields.
        if (InputBuffer.ReadBool())
            QAU.InnerQueuedAbilityUseToQueueAfterCompletionOfThisOne = DeserializeFrom(InputBuffer);

        QAU.TargetDungeonID = InputBuffer.ReadInt32();
        QAU.TargetDungeonNodeID = InputBuffer.ReadInt32();
        if (InputBuffer.ReadBool())
            QAU.ExpectedTargetInventorySlotItem = InventoryItem.DeserializeFrom(InputBuffer, 60);
        QAU.ExpectedTargetInventorySlotQuantity = InputBuffer.ReadInt32();
        QAU.TargetMissionID = InputBuffer.ReadInt32();
        QAU.GuardianPowerType = (GuardianPowerType)InputBuffer.ReadInt32();
        QAU.AffectedWeakspotIndex = InputBuffer.ReadInt32();
        QAU.TargetMacrogameEnvironmentalThreatID = InputBuffer.ReadInt32();
        QAU.EnvironmentalThreatAttackProfileIndex = InputBuffer.ReadInt32();
        QAU.FloatMagnitude = InputBuffer.ReadFloat();
        QAU.TargetEntityType = (GameEntityType)InputBuffer.ReadInt32();
        QAU.UnlockConditionType = (UnlockConditionType)InputBuffer.ReadInt32();
        QAU.UsingDevDebugOverride = InputBuffer.ReadBool();
        // A received developer override is honoured only when this process is in developer mode;
        // otherwise it is cleared before the use can run.
        if (QAU.UsingDevDebugOverride && !Game.Instance.IsDeveloperMode)
            QAU.UsingDevDebugOverride = false; //be sure to undo this on the client when it happens, too
        QAU.TargetContinentID = InputBuffer.ReadInt32();


        // The result flag is last. An inner use reached above has already set and cleared the
        // guard in its own call, so the guard is free again by the time the outer result is read.
        if (InputBuffer.ReadBool())
        {
            // Result decoding must not start while another ability is being deserialized or
            // processed; a nested attempt throws instead of overwriting the marker.
            if (Game.Instance.IsInAbilityDeserializationOrProcessing != null)
                throw new Exception("AbilityUseResult.DeserializeFrom called from within ability deserialization or processing");
            // Stores this use as the one being processed so code running during result decoding
            // can reach it, and the finally block always clears it, even when decoding throws.
            Game.Instance.IsInAbilityDeserializationOrProcessing = QAU;
            try
            {
                QAU.Result = AbilityUseResult.DeserializeFrom(Ability.TypeData, InputBuffer);
            } finally
            {
                Game.Instance.IsInAbilityDeserializationOrProcessing = null;
            }
        }
        return QAU;
    }

    /// <summary>
    /// Returns false only when the ability asks to defer execution; every other outcome, including
    /// rejection, refusal and assertion failure, returns true.
    /// </summary>
    public bool TryExecute()
    {
        // Effective type data decides routing and suppression flags, while log messages name
        // Ability.TypeData.RawType.
        AbilityTypeData data = this.Ability.GetEffectiveTypeData();

        // Stays NotSet in single player, so none of the model switches below match there and the
        // ability just runs.
        AbilityMultiplayerModelType multiplayerType = AbilityMultiplayerModelType.NotSet;
        if (Game.Instance.ProcessMode != ProcessMode.SinglePlayer)
            multiplayerType = this.Ability.GetEffectiveMultiplayerModelType();

        Chunk sendingChunk = null;
        // Both IDs must be set before a chunk lookup is tried; otherwise sendingChunk stays null,
        // and relays later go to all players instead of one chunk.
        if (this.ExecutionContextChunkID >= 0 && this.ExecutionContextRegionID >= 0)
        {
            sendingChunk = World.Instance.GetChunkByPrimaryKeyID(ExecutionContextChunkID, ExecutionContextRegionID, true);
            //This is OK, we may be moving to another client in another chunk in a moment
            if (sendingChunk == null)
            {
                // A missing chunk rejects the use on the server, or when the ability cannot move a
                // player between chunks. A client running a chunk-changing ability carries on with
                // no sending chunk.
                if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer || !data.CanActuallyChangeWhichChunkAPlayerEntityIsIn)
                {
                    // The log is also skipped when the missing chunk is the one this client most
                    // recently dropped from memory, since that miss is expected.
                    if (!data.SuppressRejectedAbilityUseMessages && ExecutionContextChunkID != World.Instance.IDOfLastChunkDumpedFromMemoryAsClientNonSim)
                        ZenmevelDebugging.ZenmevelDebugLog("QueuedAbilityUse.Execute:rejected " + Ability.TypeData.RawType 
                            + " due to ExecutionContextChunkID " + ExecutionContextChunkID 
                            + " not found (last dropped was " + World.Instance.IDOfLastChunkDumpedFromMemoryAsClientNonSim
                            + ") " + Game.Instance.ProcessMode);
                    return true;
                }
            }
        }
        
        GameEntity usingEntity = null;
        if (UsingEntityID > 0)
        {
            if (sendingChunk != null)
                usingEntity = sendingChunk.GetEntityByPrimaryKeyID(UsingEntityID);

            // If the chunk lookup failed or there was no chunk, falls back to scanning every
            // player account for a controlled entity with this ID, so a player's entity is found
            // wherever it is.
            if (usingEntity == null)
                //Honestly, we'd be better off with a lookup of just the entities I think
                for (int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++)
                {
                    PlayerAccount pa = World.Instance.AllPlayerAccounts[i];
                    if (pa.CurrentlyControlledEntity != null && pa.CurrentlyControlledEntity.PrimaryKeyID == UsingEntityID)
                    {
                        usingEntity = pa.CurrentlyControlledEntity;
                        break;
                    }
                }

            //check the Macrogame as well
            if (usingEntity == null && data.CanHaveMacrogameConsequences)
            {
                NPCStateDescriptor npc = World.Instance.FindDescriptorForNPC(UsingEntityID);
                if (npc != null)
                    usingEntity = npc.Entity;
            }

            // A positive using ID that resolves to nothing rejects the use, and the ability never
            // runs with a null user it was meant to have.
            if (usingEntity == null)
            {
                if (!data.SuppressRejectedAbilityUseMessages)
                    ZenmevelDebugging.ZenmevelDebugLog("QueuedAbilityUse.Execute:rejected " + Ability.TypeData.RawType + " due to usingEntityID " + UsingEntityID + " not found:"
                        + (sendingChunk != null) + " " + Game.Instance.ProcessMode);
                return true;
            }
        }
        GameEntity targetEntity = null;
        //this covers a rare case of an ability being sent that has no target entity at all
        if (TargetEntityID > 0)
        {

            //That's all well and fine...but the dev console might specify these!
            if (sendingChunk != null)
                targetEntity = sendingChunk.GetEntityByPrimaryKeyID(TargetEntityID);
            // Only abilities used to start talking to an NPC may resolve their target through the
            // NPC descriptors; all others need the target in the sending chunk.
            if (targetEntity == null && data.IsUsedToTargetTalkingToNPC)
            {
                NPCStateDescriptor npc = World.Instance.FindDescriptorForNPC(TargetEntityID);
                if (npc != null)
                    targetEntity = npc.Entity;
            }

            // Same rule as for the using entity, but the log is written only in developer mode.
            if (targetEntity == null)
            {
                if (!data.SuppressRejectedAbilityUseMessages)
                    if (Game.Instance.IsDeveloperMode)
                        ZenmevelDebugging.ZenmevelDebugLog("QueuedAbilityUse.Execute:rejected " + Ability.TypeData.RawType + " due to targetEntityID " + TargetEntityID + " not found. " + Game.Instance.ProcessMode);
                return true;
            }
        }


        // Single player always runs here. In multiplayer this path handles an echo already
        // processed elsewhere: a client plays back the server's result, and a server replays a
        // client-preprocessed use and relays it.
        if (HasAlreadyBeenProcessed || Game.Instance.ProcessMode == ProcessMode.SinglePlayer)
        {
            // A server receiving an already-processed use whose model says the server alone
            // processes it, or the client alone, refuses it. Only the preprocess models fall
            // through to run and relay.
            if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            {
                switch (multiplayerType)
                {
                    case AbilityMultiplayerModelType.ProcessOnClientOnly:
                        {
                            if (Game.Instance.IsDeveloperMode)
                                ZenmevelDebugging.ProcessAssertionFailure("QueuedAbilityUse.TryExecute: ProcessMode==MultiplayerServer but Model==ProcessOnClientOnly! (" + this.Ability.TypeData.RawType + ")");
                            return true;
                        }
                    case AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients:
                    case AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients:
                    case AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients:
                        {
                            if (Game.Instance.IsDeveloperMode)
                                ZenmevelDebugging.ProcessAssertionFailure("QueuedAbilityUse.TryExecute: ProcessMode==MultiplayerServer, Model==(prefix)ProcessOnServerEchoToClients, but was already processed on client! (" + this.Ability.TypeData.RawType + ")");
                            return true;
                        }
                }
            }

            // A client-only ability should never come back as an echo; if it does, it is refused
            // so it is not applied twice.
            if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient)
                switch (multiplayerType)
                {
                    case AbilityMultiplayerModelType.ProcessOnClientOnly:
                        {
                            if (Game.Instance.IsDeveloperMode)
                                ZenmevelDebugging.ProcessAssertionFailure("QueuedAbilityUse.TryExecute: ProcessMode==MultiplayerClient and Model==ProcessOnClientOnly but was already processed! (" + this.Ability.TypeData.RawType + ")");
                            return true;
                        }
                }

            // Only single player makes a fresh result here; in multiplayer the result came with
            // the message and the ability plays it back.
            if (Game.Instance.ProcessMode == ProcessMode.SinglePlayer)
                Result = AbilityUseResult.CreateNew();
            AbilityUseResultType resultType 
                = this.Ability.TryExecute(usingEntity, targetEntity, this, Result);
            
            //only allowed in multiplayer, only when on a client, and only in particular circumstances
            //which ought to include being like Offensive Move being processed after a longish delay
            //that allows all the entities that exist to exist, so we don't get shifts where one process can't
            //find entity A because it hasn't been sent to them yet, basically
            if (resultType == AbilityUseResultType.DeferExecution)
                return false;

            // Unlike the other paths, which raise a developer assertion and return, a result type
            // left Unknown throws here.
            if (Result.ResultType == AbilityUseResultType.Unknown )
                throw new Exception("QueuedAbilityUse.Execute: SinglePlayer case: Ability.Execute (" + this.Ability.TypeData.RawType + ") did not populate this.Result.ResultType!");

            // After a server runs a client-preprocessed use, it relays it to everyone except the
            // originating connection.
            if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            {
                if (!this.Ability.GetEffectiveTypeData().ShouldNotBeSentToRemoteClients )
                {
                    ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                    try
                    {
                        this.SerializeTo(buffer);
                        // With no sending chunk, or when every client must process the ability,
                        // all players get it; otherwise only players in the sending chunk do.
                        if (sendingChunk == null || this.Ability.GetEffectiveTypeData().MustBeProcessedByAllClients )
                            World.Instance.ServerOnlySendToAllPlayersExcept(NetworkMessageType.C_NotifyOfAbilityUse, buffer, CameFromMultiplayerClientConnectionIndex);
                        else
                            sendingChunk.ServerOnlySendToAllPlayersInChunkExcept(NetworkMessageType.C_NotifyOfAbilityUse, buffer, CameFromMultiplayerClientConnectionIndex);
                    }
                    finally
                    {
                        // The temporary buffer is released in finally, so a throwing serializer or
                        // send cannot leave it held.
                        ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                    }
                }
            }
        }
        else //in a multiplayer client or in a multiplayer server
        {
            // Reached only in multiplayer when this use was not processed yet: the server runs it
            // with authority, while a client checks permissions and asks the server.
            switch (Game.Instance.ProcessMode )
            {
                // The server accepts fresh execution only for models processed on the server, plus
                // the client-or-server preprocess model; any other model is refused with a
                // developer assertion.
                case ProcessMode.MultiplayerServer:
                    {
                        switch (multiplayerType)
                        {
                            case AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients:
                            case AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients:
                            case AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients:
                            case AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients:
                                break;
                            default:
                                {
                                    if (Game.Instance.IsDeveloperMode)
                                        ZenmevelDebugging.ProcessAssertionFailure("QueuedAbilityUse.TryExecute: ProcessMode==MultiplayerServer, Model!=MayBeRequestedByClientOrServerProcessOnServerEchoToClients or MustBeRequestedByServerProcessOnServerEchoToClients, but was requested by server! (" + this.Ability.TypeData.RawType + ")");
                                    return true;
                                }
                        }
                        

                        // A fresh result is created so the ability's output can be serialized with
                        // the use and played back by clients.
                        Result = AbilityUseResult.CreateNew();
                        
                        AbilityUseResultType resultType
                            = this.Ability.TryExecute(usingEntity, targetEntity, this, Result);
                        if (resultType == AbilityUseResultType.DeferExecution)
                            return false;
                        if (Result.ResultType == AbilityUseResultType.Unknown)
                        {
                            if (Game.Instance.IsDeveloperMode)
                                ZenmevelDebugging.ProcessAssertionFailure("QueuedAbilityUse.Execute: MultiplayerServer case: Ability.Execute (" + this.Ability.TypeData.RawType + ") did not populate this.Result.ResultType!");
                            return true;
                        }
                    
                        // A result marked this way is never relayed, so no client sees a use whose
                        // processing threw.
                        if (Result.ResultType == AbilityUseResultType.ExceptionOccurredDoNotEchoUnderAnyCircumstances)
                            return true;


                        //We MUST deliver this one only to the sender and not to any client...go and look for the sender's connection ID and send out only to them
                        if (this.Ability.GetEffectiveTypeData().CanQueueProcessChunkSwitchAbilityUse
                            || this.Ability.GetEffectiveTypeData().ShouldNotBeSentToRemoteClients)
                        {
                            //it's going to one specific place if appropriate
                            PlayerAccount account = World.Instance.GetPlayerControllingEntity(usingEntity);
                            if (account != null)
                            {
                                ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                                try
                                {
                                    this.SerializeTo(buffer);
                                    account.ServerOnlySendMessageToThisAccount(NetworkMessageType.C_NotifyOfAbilityUse, buffer);
                                }
                                finally
                                {
                                    ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                                }
                            }
                        }
                        else //sent to multiple places
                        {
                            int connectionIndexSentPreviously = -1;

                            // The result may already have sent a chunk to one recipient; that
                            // account's connection is excluded from the broadcast below so it does
                            // not get the message a second time.
                            PlayerAccount accountSentPreviously = Result.SendChunkToIntendedRecipientAndReturnThatRecipient(usingEntity, this);
                            if (accountSentPreviously != null)
                                connectionIndexSentPreviously = accountSentPreviously.CurrentConnectionIndex;

                            ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                            try
                            {
                                this.SerializeTo(buffer);

                                if (sendingChunk == null || this.Ability.GetEffectiveTypeData().MustBeProcessedByAllClients)
                                {
                                    for (int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++)
                                    {
                                        PlayerAccount account = World.Instance.AllPlayerAccounts[i];
                                        // Skips accounts with no live connection (index below
                                        // zero) and the one already served above.
                                        if (account.CurrentConnectionIndex < 0 || account.CurrentConnectionIndex == connectionIndexSentPreviously)
                                            continue;
                                        // Region-wide abilities reach only players whose
                                        // controlled entity sits in a chunk of the target region;
                                        // players with no entity or no chunk are skipped.
                                        if (this.Ability.GetEffectiveTypeData().ShouldBeSentToAllPlayersInRegion)
                                        {
                                            //nobody there
                                            if (account.CurrentlyControlledEntity == null || account.CurrentlyControlledEntity.CurrentChunk == null)
                                                continue;
                                            //not in this region
                                            if (account.CurrentlyControlledEntity.CurrentChunk.RegionPrimaryKeyID != this.TargetRegionID)
                                                continue;
                                        }
                                        account.ServerOnlySendMessageToThisAccount(NetworkMessageType.C_NotifyOfAbilityUse, buffer);
                                    }
                                }
                                else
                                    sendingChunk.ServerOnlySendToAllPlayersInChunkExcept(NetworkMessageType.C_NotifyOfAbilityUse, buffer, connectionIndexSentPreviously );
                            }
                            finally
                            {
                                ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                            }
                        }
                    }
                    break;
                // A client runs checks on its own authority before anything is sent, so requests
                // this process may not make never reach the server.
                case ProcessMode.MultiplayerClient:
                    {
                        // A client refuses when its role cannot request uses for the user. The one
                        // exception is a monster melee attack that this client may issue as an AI
                        // command.
                        if (usingEntity != null && !usingEntity.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity()
                            && (!data.IsMonsterMeleeAttackForNetworkingPurposes || !usingEntity.GetRoleOfThisProcessInSimulatingThisEntity().GetMayIssueMeleeAttackAICommandsForThisEntity()))
                        {
                            if (Game.Instance.IsDeveloperMode)
                                ZenmevelDebugging.ZenmevelDebugLog("QueuedAbilityUse.TryExecute:refused to send " + this.Ability.TypeData.RawType + " because this client's role (" + usingEntity.GetRoleOfThisProcessInSimulatingThisEntity() + ") in processing the using entity (#" + usingEntity.PrimaryKeyID + ", player account " + (usingEntity.GetAssociatedPlayerAccount() == null ? "null" : usingEntity.GetAssociatedPlayerAccount().PlayerPrimaryKeyID.ToString()) + ") does not grant authority to initiate ability uses");
                            return true;
                        }
                        // Target permission is checked unless the ability is flagged as not
                        // needing it for networking.
                        if (targetEntity != null && !data.DoesNotRequireTargetingPermissionNetworkingPurposes && !targetEntity.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesTargetingThisEntity())
                        {
                            if (Game.Instance.IsDeveloperMode)
                                ZenmevelDebugging.ZenmevelDebugLog("QueuedAbilityUse.TryExecute:refused to send " + this.Ability.TypeData.RawType + " because this client's role (" + targetEntity.GetRoleOfThisProcessInSimulatingThisEntity() + " in processing the target entity (#" + targetEntity.PrimaryKeyID + ", player account " + (targetEntity.GetAssociatedPlayerAccount() == null ? "null" : targetEntity.GetAssociatedPlayerAccount().PlayerPrimaryKeyID.ToString()) + ") does not grant authority to initiate abilities uses targeting it");
                            return true;
                        }

                        // These three models run locally first so that a failure can stop the
                        // request before it is sent; other models go straight to the server.
                        switch (multiplayerType)
                        {
                            //We're going to process locally...but first see if we'll actually be able to do this
                            case AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients:
                            case AbilityMultiplayerModelType.ProcessOnClientOnly:
                            case AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients:
                                {
                                    //We're going to process locally. Do that now and we may flag it for rejection
                                    //rather than delivery to the server
                                    Result = AbilityUseResult.CreateNew();

                                    AbilityUseResultType resultType
                                        = this.Ability.TryExecute(usingEntity, targetEntity, this, Result);
                                    if (resultType == AbilityUseResultType.DeferExecution)
                                        return false;
                                    if (Result.ResultType == AbilityUseResultType.Unknown)
                                    {
                                        if (Game.Instance.IsDeveloperMode)
                                            ZenmevelDebugging.ProcessAssertionFailure("QueuedAbilityUse.Execute: MultiplayerClient process-on-client-first case: Ability.Execute (" + this.Ability.TypeData.RawType + ") did not populate this.Result.ResultType!");
                                        return true;
                                    }

                                    //Don't actually send it to the server!
                                    if (Result.ResultType == AbilityUseResultType.ExceptionOccurredDoNotEchoUnderAnyCircumstances)
                                        return true;
                                }
                                break;
                        }

                        // Client-only abilities have already run above and are never sent; every
                        // other model sends a request to the server.
                        if (multiplayerType != AbilityMultiplayerModelType.ProcessOnClientOnly)
                        {
                            ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                            try
                            {
                                this.SerializeTo(buffer);
                                // Preprocess models have applied their effect already, so the
                                // client does not wait; for the other models the sending client
                                // waits for the server's answer.
                                switch (multiplayerType)
                                {
                                    case AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients:
                                    case AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients:
                                        break;
                                    default:
                                        if (SendingPlayerAccountID == Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID)
                                            IsWaitingOnResponseFromServer = true;
                                        break;
                                }
                                // The request carries the serialized use, including any
                                // preprocessed result, as the message text.
                                NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_RequestAbilityUse, buffer.ToString());
                                //We also need to do a special update afterward, to make the client prepare for
                                //a chunk switch
                                if (Game.Instance.RunStatus != RunStatus.GameStart && this.UsingEntityID == Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID
                                && this.Ability.GetEffectiveTypeData().CanQueueProcessChunkSwitchAbilityUse )
                                {
                                    Game.Instance.IsClientWaitingForResponseToSentChunkTransitionQueueingAbilityMessage = true;
                                }
                            }
                            finally
                            {
                                ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                            }
                        }
                        break;
                    }
            }
        }
        return true;
    }

    /// <summary>
    /// Hands cleanup to the result, if one was created or received; a use that never ran or was
    /// never sent with a result has nothing to clean.
    /// </summary>
    public void CleanupAfterUse()
    {
        if (Result != null)
            this.Result.CleanupAfterUse();
    }

    /// <summary>
    /// Creates the list on first use, so the field stays null when no IDs are added, which
    /// SerializeTo writes as a '0' marker.
    /// </summary>
    public void AddGameEntityIDToAddToTacticalUnit(long ID)
    {
        if (GameEntityIDsToAddToTacticalUnit == null)
            GameEntityIDsToAddToTacticalUnit = new List<long>();
        GameEntityIDsToAddToTacticalUnit.Add(ID);
    }
}
