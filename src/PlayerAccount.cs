/*
 * Keeps one player's persistent and network state: identity, connection status, the entity they
 * control, crafting and enchant tallies, and the active usables row. Save files and network
 * messages both go through the SerializeTo/DeserializeFrom pair, which must write and read fields
 * in the same order. On a server, incoming messages refresh an inactivity clock that a periodic
 * check turns into a disconnect, and entity updates are queued per account and flushed as one
 * message. On a client, the local account throttles position reports for its controlled entity to
 * no faster than the round trip, and sends them only on change or after 4 seconds. Changing the
 * controlled entity always passes through SetCurrentlyControlledEntity, which guards against ID
 * changes during ability processing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Zenmevel.Universal;

public class PlayerAccount
{
    public int PlayerPrimaryKeyID;
    /// <summary>
    /// In single player there is no backing state. The account counts as connected only when it is
    /// the local account and the run status is not GameStart. In every other mode the private flag
    /// set through SetIsConnected is returned.
    /// </summary>
    public bool IsConnected
    {
        get
        {
            if ( Game.Instance.ProcessMode == ProcessMode.SinglePlayer )
            {
                if ( Game.Instance.RunStatus == RunStatus.GameStart )
                    return false;
                else
                    return Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID == this.PlayerPrimaryKeyID;
            }

            return isConnected;
        }
    }
    /// <summary>
    /// An unchanged value returns early, so repeated calls cost nothing and leave admin rights
    /// alone. Any real change in either direction clears HasAdminRights, so rights must be granted
    /// again after each connect. On a server the value is also mirrored into
    /// ServerSaysThisPlayerAccountIsActiveNonSim and the player list display is told to refresh.
    /// </summary>
    public void SetIsConnected( bool IsConnected )
    {
        if (Game.Instance.ProcessMode == ProcessMode.SinglePlayer)
            ZenmevelDebugging.ProcessAssertionFailure("PlayerAccount.SetIsConnected called while in ProcessMode.SinglePlayer");

        if ( this.isConnected == IsConnected )
            return;
        this.isConnected = IsConnected;
        this.HasAdminRights = false;

        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
        {
            this.ServerSaysThisPlayerAccountIsActiveNonSim = IsConnected;
            ServerMainDisplay.Instance.NotifyThatPlayerListHasChanged();
        }
    }
    /// <summary>
    /// Stamps the current time and resets the inactivity counter, so
    /// ServerOnly_CheckForNeedToAutoDisconnectDueToInactivity starts counting again from zero. It
    /// then marks the account connected, which only has an effect the first time after a
    /// disconnect.
    /// </summary>
    public void ServerOnly_NoteJustReceivedMessageFromThisAccount()
    {
        if (!(Game.Instance.ProcessMode == ProcessMode.MultiplayerServer))
            ZenmevelDebugging.TellTheDeveloper("PlayerAccount.ServerOnly_NoteJustReceivedMessageFromThisAccount called when not on server!");

        this.serverOnly_TimeOfLastMessageReceivedFromThisAccount = DateTime.Now;
        this.numberOfChecksSinceTimeOfLastMessageWasInActiveRange = 0;

        this.SetIsConnected( true );
    }
    /// <summary>
    /// The counter only grows while the last message is more than 30 seconds old, and true is
    /// returned only once it passes 100. With one call per check, that means the 101st stale check.
    /// Any received message resets the count.
    /// </summary>
    public bool ServerOnly_CheckForNeedToAutoDisconnectDueToInactivity()
    {
        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
            ZenmevelDebugging.TellTheDeveloper("PlayerAccount.ServerOnly_CheckForNeedToAutoDisconnectDueToInactivity called when not on server!");

        if ( this.serverOnly_TimeOfLastMessageReceivedFromThisAccount < DateTime.Now.AddSeconds( -30d ) )
        {
            this.numberOfChecksSinceTimeOfLastMessageWasInActiveRange++;
            if ( numberOfChecksSinceTimeOfLastMessageWasInActiveRange > 100 )
                return true; 
        }

        return false;
    }

    /// <summary>
    /// A value of -1 in SavedChunkID or SavedRegionID means no saved position. SerializeTo writes
    /// the saved pair instead of the entity's live chunk only when both are set.
    /// </summary>
    public int SavedChunkID = -1;
    public int SavedRegionID = -1;
    public int LastVisitedSettlementRegionID = -1;
    public int LastVisitedSettlementChunkID = -1;
    private GameEntity currentlyControlledEntity = null;
    public bool HasEverCraftedASpellGem = false;
    public bool HasEverCraftedASpellScroll = false;
    public string Username = null;
    /// <summary>
    /// Filled only when loading from the network. Save files neither write nor read this list.
    /// </summary>
    public readonly List<GameEntity> AllPlayableCharacters = new List<GameEntity>();
    public int ShouldRespawnInAreaOfMissionID = -1;
    public int SpentEnchantPoints = 0;
    /// <summary>
    /// Maps a continent primary key ID to a per-material lookup of amounts spent. It is written as
    /// nested counts by SerializeTo and rebuilt the same way by DeserializeFrom.
    /// </summary>
    readonly private ZenmevelSparseLookup<int, ZenmevelSparseLookup<MaterialType, int>> SpentCraftingResourceAmountsByMaterialTypeByContinentID = ZenmevelSparseLookup<int, ZenmevelSparseLookup<MaterialType, int>>.Create();
    /// <summary>
    /// A value of -1 means no row is chosen yet. GetCurrentlyActiveUsablesInventoryRowIndex repairs
    /// any out-of-range value when it is asked with no offset.
    /// </summary>
    public int CurrentlyActiveUsablesInventoryRowIndex = -1;
    public readonly ZenmevelSparseLookup<InventoryItemType, int> NumberOfEnchantsReceivedByBaseType = ZenmevelSparseLookup<InventoryItemType, int>.Create();
    public bool ServerSaysThisPlayerAccountIsActiveNonSim = false;
    public int CustomerID = -1;
    public bool HasSpecificallyBeenGivenGlyphTransplantPermission = false;
    public bool HasSpecificallyBeenGivenGuardianScrollPermission = false;
    public bool HasSpecificallyBeenGivenIncreaseCPPermission = false;
    public bool HasSpecificallyBeenGivenChangeDifficultyPermission = false;
    /// <summary>
    /// Receives the location reported by GameEntity.DeserializeFrom, and is also overwritten with
    /// the live location when the account disconnects while its entity is in a chunk.
    /// </summary>
    public ZenmevelPoint deserializedCurrentlyControlledEntityLocation = ZenmevelPoint.ZeroZeroPoint;
    /// <summary>
    /// The server connection index used for every per-account send. A value of -1 means no
    /// connection; queued entity updates are then discarded instead of sent.
    /// </summary>
    public int CurrentConnectionIndex = -1;
    private bool isConnected = false;
    /// <summary>
    /// Filled by QueueEntityUpdateFromServerToClient and emptied by
    /// SendQueuedEntityUpdatesFromServerToClient.
    /// </summary>
    private readonly List<GameEntity> GameEntitiesToTransmitUpdatesOnFromServerToClient = new List<GameEntity>();
    public float TimeElapsedSinceLastSmoothingSent = 0f;

    public int SlotOnServer = -1;

    /// <summary>
    /// These client-only fields record the last values sent for the controlled entity.
    /// CalculateHasBeenDirtiedSinceLastTransmitFromClientToServer compares against them to decide
    /// whether a new report is needed.
    /// </summary>
    float client_SecondsSinceLastUpdateSentToServerOnEntityControlledByThisAccount = 0f;
    ZenmevelPoint client_LastPointWeToldTheServerWeWereAt = ZenmevelPoint.ZeroZeroPoint;
    ActorFacingDirection client_LastFacingWeToldTheServerWeWereUsing = ActorFacingDirection.East;
    int client_LastTargetYDirectionWeToldTheServerWeWereUsing = 0;

    /// <summary>
    /// Starts at construction time, so a new account gets a 30-second grace period before stale
    /// checks begin counting.
    /// </summary>
    private DateTime serverOnly_TimeOfLastMessageReceivedFromThisAccount = DateTime.Now;
    /// <summary>
    /// Once this hits 100, or is about there, we'll actually drop them
    /// </summary>
    private int numberOfChecksSinceTimeOfLastMessageWasInActiveRange = 0;

    public bool HasAdminRights = false;

    /// <summary>
    /// Private so accounts come only from CreateBrandNew or DeserializeFrom. In a test world both
    /// crafting flags start true. For version 39 and later data, DeserializeFrom then overwrites
    /// them with the stored values.
    /// </summary>
    private PlayerAccount()
    {
        if (World.Instance.IsTestWorld)
        {
            this.HasEverCraftedASpellGem = true;
            this.HasEverCraftedASpellScroll = true;
        }
    }

    /// <summary>
    /// Takes the next primary key from the world and registers the account in
    /// World.Instance.AllPlayerAccounts. DeserializeFrom does not register its result, so the
    /// caller of that method handles it.
    /// </summary>
    public static PlayerAccount CreateBrandNew(int CustomerID, string Username )
    {
        PlayerAccount result = new PlayerAccount();

        result.PlayerPrimaryKeyID = World.Instance.GetNextPlayerPrimaryKeyID();
        result.CustomerID = CustomerID;
        result.Username = Username;

        World.Instance.AllPlayerAccounts.Add( result );

        return result;
    }

    /// <summary>
    /// The field order here must match DeserializeFrom exactly, because the reader relies on
    /// position alone. Network output leaves out CustomerID and the four permission flags. It adds
    /// the playable characters list and the server's active flag.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer OutputBuffer, bool IsForSendingOverNetwork )
    {
        OutputBuffer.Add( this.PlayerPrimaryKeyID );
        if ( !IsForSendingOverNetwork )
            OutputBuffer.AddDelimiterAnd( this.CustomerID );

        OutputBuffer.AddDelimiterAnd( this.Username );

        OutputBuffer.AddDelimiterAnd( this.LastVisitedSettlementRegionID );
        OutputBuffer.AddDelimiterAnd( this.LastVisitedSettlementChunkID );

        // A false flag means no entity block follows. When true, the reader expects a chunk ID, a
        // region ID and then the serialized entity, in that order.
        if ( this.CurrentlyControlledEntity == null )
            OutputBuffer.AddDelimiterAnd( false );
        else
        {
            OutputBuffer.AddDelimiterAnd( true );
            //write the old saved version if possible, in case this is a follower!
            if ( this.SavedChunkID != -1 && this.SavedRegionID != -1 )
            {
                OutputBuffer.AddDelimiterAnd( this.SavedChunkID );
                OutputBuffer.AddDelimiterAnd( this.SavedRegionID );
            }
            else if ( this.CurrentlyControlledEntity.CurrentChunk == null )
            {
                OutputBuffer.AddDelimiterAnd( -1 );
                OutputBuffer.AddDelimiterAnd( -1 );
            }
            else
            {
                OutputBuffer.AddDelimiterAnd( this.CurrentlyControlledEntity.CurrentChunk.ChunkPrimaryKeyID );
                OutputBuffer.AddDelimiterAnd( this.CurrentlyControlledEntity.CurrentChunk.Region.RegionPrimaryKeyID );
            }

            OutputBuffer.AddDelimiter();
            this.CurrentlyControlledEntity.SerializeTo( OutputBuffer, IsForSendingOverNetwork );
        }

        OutputBuffer.AddDelimiterAnd( HasEverCraftedASpellGem );
        OutputBuffer.AddDelimiterAnd( HasEverCraftedASpellScroll );

        // Each playable character is preceded by a delimiter and written in network form. The
        // reader loops over exactly the count written here.
        if (IsForSendingOverNetwork)
        {
            OutputBuffer.AddDelimiterAnd( this.AllPlayableCharacters.Count );
            for ( int i = 0; i < this.AllPlayableCharacters.Count; i++ )
            {
                OutputBuffer.AddDelimiter();
                this.AllPlayableCharacters[i].SerializeTo( OutputBuffer, true );
            }
        }

        if (IsForSendingOverNetwork)
            OutputBuffer.AddDelimiterAnd( this.ServerSaysThisPlayerAccountIsActiveNonSim );
        OutputBuffer.AddDelimiterAnd( this.ShouldRespawnInAreaOfMissionID );
        OutputBuffer.AddDelimiterAnd( this.SpentEnchantPoints );
        // The layout is: continent count, then for each continent its ID, its material count, and
        // that many material-as-int and amount pairs. For example, one continent 7 with 5 of one
        // material becomes 1, 7, 1, material, 5.
        OutputBuffer.AddDelimiterAnd( this.SpentCraftingResourceAmountsByMaterialTypeByContinentID.GetPairCount() );
        // Each continent is looked up again by the key at index i, so the inner lookup written
        // always belongs to the ID just written.
        for ( int i = 0; i < this.SpentCraftingResourceAmountsByMaterialTypeByContinentID.GetPairCount(); i++ )
        {
            int continentID = this.SpentCraftingResourceAmountsByMaterialTypeByContinentID.GetPairByIndex( i ).Key;
            OutputBuffer.AddDelimiterAnd( continentID );
            ZenmevelSparseLookup<MaterialType, int> craftingResourceAmountsForThisContinent = this.SpentCraftingResourceAmountsByMaterialTypeByContinentID.GetItemForKey( continentID );
            OutputBuffer.AddDelimiterAnd( craftingResourceAmountsForThisContinent.GetPairCount() );
            for ( int j = 0; j < craftingResourceAmountsForThisContinent.GetPairCount(); j++ )
            {
                OutputBuffer.AddDelimiterAnd( (int)craftingResourceAmountsForThisContinent.GetPairByIndex( j ).Key );
                OutputBuffer.AddDelimiterAnd( craftingResourceAmountsForThisContinent.GetPairByIndex( j ).Value );
            }
        }
        OutputBuffer.AddDelimiterAnd( this.CurrentlyActiveUsablesInventoryRowIndex );
        // Written as a count followed by base-type-as-int and count pairs, matching the loop in
        // DeserializeFrom.
        OutputBuffer.AddDelimiterAnd( this.NumberOfEnchantsReceivedByBaseType.GetPairCount() );
        for ( int i = 0; i < this.NumberOfEnchantsReceivedByBaseType.GetPairCount(); i++ )
        {
            OutputBuffer.AddDelimiterAnd( (int)this.NumberOfEnchantsReceivedByBaseType.GetPairByIndex( i ).Key );
            OutputBuffer.AddDelimiterAnd( this.NumberOfEnchantsReceivedByBaseType.GetPairByIndex( i ).Value );
        }

        // The order Guardian, Glyph, IncreaseCP, ChangeDifficulty must match the reads, where the
        // last two are gated on versions 96 and 98.
        if ( !IsForSendingOverNetwork )
        {
            OutputBuffer.AddDelimiterAnd( this.HasSpecificallyBeenGivenGuardianScrollPermission );
            OutputBuffer.AddDelimiterAnd( this.HasSpecificallyBeenGivenGlyphTransplantPermission );
            OutputBuffer.AddDelimiterAnd( this.HasSpecificallyBeenGivenIncreaseCPPermission );
            OutputBuffer.AddDelimiterAnd( this.HasSpecificallyBeenGivenChangeDifficultyPermission );
        }
    }
    /// <summary>
    /// Reads fields in SerializeTo order, but each field added later is gated on
    /// WorldDeserializationVersion. Older data keeps the defaults or gets fixed fallbacks.
    /// IsLoadingFromNetwork must match the flag used when writing, or every later read shifts.
    /// </summary>
    public static PlayerAccount DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, int WorldDeserializationVersion, bool IsLoadingFromNetwork )
    {
        PlayerAccount result = new PlayerAccount();

        result.PlayerPrimaryKeyID = InputBuffer.ReadInt32();
        // Data before version 55 has no CustomerID or Username. Those accounts take the local
        // customer ID and the name "default". From the network, CustomerID is never sent, so it
        // stays -1.
        if ( WorldDeserializationVersion >= 55 )
        {
            if ( !IsLoadingFromNetwork )
                result.CustomerID = InputBuffer.ReadInt32();
            else
                result.CustomerID = -1;
            result.Username = InputBuffer.ReadString();
        }
        else
        {
            result.CustomerID = Game.Instance.LocalCustomerID;
            result.Username = "default";
        }

        if ( WorldDeserializationVersion >= 24 )
        {
            result.LastVisitedSettlementRegionID = InputBuffer.ReadInt32();
            result.LastVisitedSettlementChunkID = InputBuffer.ReadInt32();
        }

        bool shouldReadEntity = InputBuffer.ReadBool();
        if ( shouldReadEntity)
        {
            // The stored chunk and region become SavedChunkID/SavedRegionID rather than being
            // resolved now. A later SerializeTo will therefore write them again unchanged.
            result.SavedChunkID = InputBuffer.ReadInt32();
            result.SavedRegionID = InputBuffer.ReadInt32();

            result.currentlyControlledEntity = GameEntity.DeserializeFrom( InputBuffer, null, IsLoadingFromNetwork, out result.deserializedCurrentlyControlledEntityLocation );
        }

        // Raises the world's highest known player ID to at least this account's ID.
        if ( World.Instance.GlobalLastPlayerPrimaryKeyID < result.PlayerPrimaryKeyID )
            World.Instance.GlobalLastPlayerPrimaryKeyID = result.PlayerPrimaryKeyID;

        if ( WorldDeserializationVersion >= 39 )
        {
            // Versions 39 to 53 stored two extra ints before the crafting flags. They are read and
            // discarded only to keep the position in the buffer aligned.
            if ( WorldDeserializationVersion < 54 )
            {
                InputBuffer.ReadInt32();
                InputBuffer.ReadInt32();
            }
            result.HasEverCraftedASpellGem = InputBuffer.ReadBool();
            result.HasEverCraftedASpellScroll = InputBuffer.ReadBool();
        }
        else
        {
            result.HasEverCraftedASpellGem = true;
            result.HasEverCraftedASpellScroll = true;
        }

        if ( IsLoadingFromNetwork )
        {
            int countOfPlayables = InputBuffer.ReadInt32();
            for ( int i = 0; i < countOfPlayables; i++ )
            {
                ZenmevelPoint deserializedPointHolder;
                result.AllPlayableCharacters.Add( GameEntity.DeserializeFrom( InputBuffer, null, true, out deserializedPointHolder ) );
            }
        }

        if ( IsLoadingFromNetwork )
            result.ServerSaysThisPlayerAccountIsActiveNonSim = InputBuffer.ReadBool();
        if ( WorldDeserializationVersion >= 67 )
            result.ShouldRespawnInAreaOfMissionID = InputBuffer.ReadInt32();
        if ( WorldDeserializationVersion >= 77 )
            result.SpentEnchantPoints = InputBuffer.ReadInt32();
        if ( WorldDeserializationVersion >= 87 )
        {
            int pairCount = InputBuffer.ReadInt32();
            for ( int i = 0; i < pairCount; i++ )
            {
                int continentID = InputBuffer.ReadInt32();
                ZenmevelSparseLookup<MaterialType, int> craftingResourceAmountsForThisContinent = ZenmevelSparseLookup<MaterialType, int>.Create();
                result.SpentCraftingResourceAmountsByMaterialTypeByContinentID.SetItemForKey( continentID, craftingResourceAmountsForThisContinent );
                int materialTotal = InputBuffer.ReadInt32();
                for ( int j = 0; j < materialTotal; j++ )
                {
                    // C# evaluates arguments left to right, so the material key is read before its
                    // amount, matching the write order.
                    craftingResourceAmountsForThisContinent.SetItemForKey( (MaterialType)InputBuffer.ReadInt32(), InputBuffer.ReadInt32() );
                }
            }
        }
        if ( WorldDeserializationVersion >= 88 )
        {
            result.CurrentlyActiveUsablesInventoryRowIndex = InputBuffer.ReadInt32();
        }
        if ( WorldDeserializationVersion >= 91 )
        {
            int pairCount = InputBuffer.ReadInt32();
            for ( int i = 0; i < pairCount; i++ )
            {
                // Argument order again guarantees the base type is read before its count.
                result.NumberOfEnchantsReceivedByBaseType.SetItemForKey( (InventoryItemType)InputBuffer.ReadInt32(), InputBuffer.ReadInt32() );
            }
        }

        // Permission flags exist only in save data from version 95 onward. The network path never
        // reads them, so network-loaded accounts keep all four false.
        if ( !IsLoadingFromNetwork && WorldDeserializationVersion >= 95 )
        {
            result.HasSpecificallyBeenGivenGuardianScrollPermission = InputBuffer.ReadBool();
            result.HasSpecificallyBeenGivenGlyphTransplantPermission = InputBuffer.ReadBool();
            if ( WorldDeserializationVersion >= 96 )
                result.HasSpecificallyBeenGivenIncreaseCPPermission = InputBuffer.ReadBool();
            if ( WorldDeserializationVersion >= 98 )
                result.HasSpecificallyBeenGivenChangeDifficultyPermission = InputBuffer.ReadBool();
        }

        return result;
    }

    public GameEntity CurrentlyControlledEntity
    {
        get
        {
            return this.currentlyControlledEntity;
        }
    }
    /// <summary>
    /// Passing the current entity again is a no-op, so the role reevaluation and preloading below
    /// run only on a real change.
    /// </summary>
    public void SetCurrentlyControlledEntity( GameEntity Entity )
    {
        if ( this.CurrentlyControlledEntity == Entity )
            return;

        // This check applies only during ability deserialization or processing, and only when the
        // ability's type data forbids the controlling entity changing ID. Outside that window any
        // change is allowed.
        if ( Game.Instance.IsInAbilityDeserializationOrProcessing != null &&
             !Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.GetEffectiveTypeData().CanResultInLocalPlayerAccountControllingEntityHavingDifferentID )
        {
            // The flag is set when exactly one of old and new is null, or when both exist and
            // their PrimaryKeyIDs differ. Swapping in a different object with the same ID passes
            // silently.
            bool controlledUnitHasntChanged = false;
            if ( ( this.currentlyControlledEntity == null ) != ( Entity == null ) )
                controlledUnitHasntChanged = true;
            else if ( this.currentlyControlledEntity != null && this.currentlyControlledEntity.PrimaryKeyID != Entity.PrimaryKeyID )
                controlledUnitHasntChanged = true;

            if ( controlledUnitHasntChanged )
            {
                bool isOwnedAccount;
                // On a client only the local account counts as owned. On a server or in single
                // player every account does, so the assertion can fire for any of them.
                if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
                    isOwnedAccount = Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID == this.PlayerPrimaryKeyID;
                else
                    isOwnedAccount = true;

                if ( isOwnedAccount )
                    ZenmevelDebugging.ProcessAssertionFailure( "PlayerAccount.SetCurrentlyControlledEntity: called in such a way as to change the entity ID of an owned player account when !Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.TypeData.CanResultInLocalPlayerAccountControllingEntityHavingDifferentID, which is not mp-safe." );
            }
        }

        // The old entity is kept so that both the released and the newly controlled entity are
        // told to reevaluate their simulation role after the swap.
        GameEntity oldEntity = this.currentlyControlledEntity;
        this.currentlyControlledEntity = Entity;

        if ( oldEntity != null )
            oldEntity.NotifyOfNeedToReevaluateProcessRoleInSimulation();
        if ( this.currentlyControlledEntity != null )
            this.currentlyControlledEntity.NotifyOfNeedToReevaluateProcessRoleInSimulation();

        // Client-side preparation runs only for the local account outside a server: images are
        // preloaded and world distances are recomputed from the character's world map position.
        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer &&
             Game.Instance.LocalPlayerAccount == this &&
             this.currentlyControlledEntity != null )
        {
            this.currentlyControlledEntity.PreloadAllImages();
            if ( this.currentlyControlledEntity.PlayerCharacterInstanceSubData != null )
                World.Instance.CalculateDistancesFromLocalCharacter( this.currentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim.X, this.currentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y, 1 );
        }
    }

    public void ServerOnlySendMessageToThisAccount( NetworkMessageType NetworkMessageType, ZenmevelSerializationBuffer OutputBuffer )
    {
        NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType, OutputBuffer.ToString(), this.CurrentConnectionIndex );
    }

    /// <summary>
    /// Entities without ActorInstanceSubData are ignored, because the send step reads facing and
    /// target direction from it. No duplicate check is made, so an entity queued twice is written
    /// twice.
    /// </summary>
    public void QueueEntityUpdateFromServerToClient( GameEntity Entity )
    {
        if ( Entity.ActorInstanceSubData == null )
            return;

        GameEntitiesToTransmitUpdatesOnFromServerToClient.Add( Entity );
    }
    /// <summary>
    /// Sends at most one message per call and always empties the queue afterward. With no
    /// connection (index below 0) the queue is dropped unsent. If the send throws, the buffer is
    /// still released but the queue is kept.
    /// </summary>
    public void SendQueuedEntityUpdatesFromServerToClient()
    {
        if ( GameEntitiesToTransmitUpdatesOnFromServerToClient.Count <= 0 )
            return;

        if ( this.CurrentConnectionIndex < 0 )
        {
            GameEntitiesToTransmitUpdatesOnFromServerToClient.Clear();
            return;
        }

        ZenmevelSerializationBuffer Buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
        try
        {
            Buffer.Add( GameEntitiesToTransmitUpdatesOnFromServerToClient.Count );
            for ( int i = 0; i < GameEntitiesToTransmitUpdatesOnFromServerToClient.Count; i++ )
            {
                GameEntity Entity = GameEntitiesToTransmitUpdatesOnFromServerToClient[i];
                // This account's status entry is found by reference. When none exists, 1 second is
                // sent in its place.
                EntityClientUpdateStatusEntry foundStatus = null;
                if ( Entity.ActorInstanceSubData.UpdateStatusEntries != null )
                {
                    for ( int j = 0; j < Entity.ActorInstanceSubData.UpdateStatusEntries.Count; j++ )
                    {
                        EntityClientUpdateStatusEntry FieldStatusEntry = Entity.ActorInstanceSubData.UpdateStatusEntries[j];
                        if ( FieldStatusEntry.PlayerAccount == this )
                        {
                            foundStatus = FieldStatusEntry;
                            break;
                        }
                    }
                }
                // The layout per entity is: ID, a facing flag that is true for anything but West,
                // X, Y, target Y direction, AI behavior index and the seconds value. It follows a
                // leading entity count.
                ZenmevelPoint loc = Entity.CurrentLocation;
                Buffer.AddDelimiterAnd( Entity.PrimaryKeyID );
                Buffer.AddDelimiterAnd( Entity.ActorInstanceSubData.Facing == ActorFacingDirection.West ? false : true );
                Buffer.AddDelimiterAnd( loc.X );
                Buffer.AddDelimiterAnd( loc.Y );
                Buffer.AddDelimiterAnd( Entity.ActorInstanceSubData.CalculateTargetYDirection() );
                Buffer.AddDelimiterAnd( Entity.CalculateCurrentAIBehaviorIndex() );
                Buffer.AddDelimiterAnd( foundStatus == null ? 1f : foundStatus.SecondsSinceNextToLastTransmit );
            }

            this.ServerOnlySendMessageToThisAccount( NetworkMessageType.C_SendEntityUpdates, Buffer );
        }
        finally
        {
            ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
        }

        GameEntitiesToTransmitUpdatesOnFromServerToClient.Clear();
    }

    /// <summary>
    /// Runs only on a multiplayer client, for the local account, while its entity sits in a chunk.
    /// Elapsed game time builds up between sends and is reset only when a message actually goes
    /// out.
    /// </summary>
    public void CheckForUpdatingServerOnTheEntityControlledByThisAccount()
    {
        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerClient )
            return;
        if ( Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID != this.PlayerPrimaryKeyID )
            return;
        if ( this.CurrentlyControlledEntity == null || this.CurrentlyControlledEntity.CurrentChunk == null )
            return;

        client_SecondsSinceLastUpdateSentToServerOnEntityControlledByThisAccount += Game.Instance.GameDeltaTime;

        double roundTripTimeToServer = NetworkClientWrapper.Instance.GetRoundTripTimeToServer( 0f );
        if ( roundTripTimeToServer < 0.1f ) //cap out this math
            roundTripTimeToServer = 0.1f;
        // The round trip sets the minimum gap between reports. For example, a measured 0.05 s is
        // raised to 0.1 s, so at 0.08 s elapsed nothing is sent.
        if ( client_SecondsSinceLastUpdateSentToServerOnEntityControlledByThisAccount < roundTripTimeToServer )
            return; //Can't go faster than roundtrip...

        // Under 4 seconds a report goes out only if something changed. At 4 seconds or more it is
        // sent even when nothing has moved.
        if ( client_SecondsSinceLastUpdateSentToServerOnEntityControlledByThisAccount < 4f )
        {
            if ( !CalculateHasBeenDirtiedSinceLastTransmitFromClientToServer( this.CurrentlyControlledEntity ) )
                return;
        }

        int TargetYDirection = this.CurrentlyControlledEntity.ActorInstanceSubData.CalculateTargetYDirection();

        ZenmevelSerializationBuffer Buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
        try
        {
            // Facing is sent as true only when East, and is followed by X, Y and the target Y
            // direction.
            Buffer.Add( this.CurrentlyControlledEntity.ActorInstanceSubData.Facing == ActorFacingDirection.East );
            Buffer.AddDelimiterAnd( this.CurrentlyControlledEntity.CurrentLocation.X );
            Buffer.AddDelimiterAnd( this.CurrentlyControlledEntity.CurrentLocation.Y );
            Buffer.AddDelimiterAnd( TargetYDirection );

            NetworkClientWrapper.Instance.SendMessageToServer( NetworkMessageType.S_SendUpdateOnLocalClientPlayerEntity, Buffer );
        }
        finally
        {
            ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
        }

        // These values are recorded only after a send so that the next dirtiness check compares
        // against what the server was last told.
        client_SecondsSinceLastUpdateSentToServerOnEntityControlledByThisAccount = 0f;
        client_LastPointWeToldTheServerWeWereAt = this.CurrentlyControlledEntity.CurrentLocation;
        client_LastFacingWeToldTheServerWeWereUsing = this.CurrentlyControlledEntity.ActorInstanceSubData.Facing;
        client_LastTargetYDirectionWeToldTheServerWeWereUsing = TargetYDirection;
    }
    /// <summary>
    /// Without actor data this always reports clean. Position must move by more than one unit on an
    /// axis to count. For example, a last X of 10 and a current X of 11 is clean, while 12 is
    /// dirty.
    /// </summary>
    bool CalculateHasBeenDirtiedSinceLastTransmitFromClientToServer( GameEntity Entity )
    {
        if (Entity.ActorInstanceSubData == null)
            return false;
        if ( client_LastFacingWeToldTheServerWeWereUsing != Entity.ActorInstanceSubData.Facing ||
            //If anything at all has been updated, and it is not just a roundoff from the target to the actual exact sim unit...
            Mathf.Abs( Entity.CurrentLocation.X - client_LastPointWeToldTheServerWeWereAt.X ) > 1 ||
            Mathf.Abs( Entity.CurrentLocation.Y - client_LastPointWeToldTheServerWeWereAt.Y ) > 1 ||
            //OR the flight movement for another reason has updated
            Entity.ActorInstanceSubData.CalculateTargetYDirection() != client_LastTargetYDirectionWeToldTheServerWeWereUsing )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The world owner draws a fresh ID for the entity type from the world. The entity is built
    /// outside any chunk at the given world map coordinates, prepared, optionally given the basic
    /// loadout, and then made the controlled entity.
    /// </summary>
    public void WorldOwnerOnly_AssignNewEntity( GameEntityType GameEntityType, int WorldMapCoordinateX, int WorldMapCoordinateY, bool IncludeBasicLoadout)
    {
        GameEntity newEntity = GameEntity.CreateNewPlayableEntityInNonChunkSpace( World.Instance.GetNextGameEntityPrimaryKeyID( GameEntityType ),
                                                                                  GameEntityType, WorldMapCoordinateX, WorldMapCoordinateY, GuardianPowerProfessionType.None );
        World.debugging_GetNextGameEntityPrimaryKeyID = false;
        newEntity.PreloadAllImages();
        newEntity.SetStatsAndOverridingTierIfNeeded();

        if ( IncludeBasicLoadout )
            Game.Instance.InitializeCharacterWithBasicLoadout( newEntity );

        this.SetCurrentlyControlledEntity( newEntity );
    }
    /// <summary>
    /// Same steps as the owner version, except the ID comes from the world owner so both sides name
    /// the entity the same way.
    /// </summary>
    public void WorldSubscriberOnly_AssignNewEntity( long EntityIDFromWorldOwner, GameEntityType GameEntityType, int WorldMapCoordinateX, int WorldMapCoordinateY, bool IncludeBasicLoadout )
    {
        GameEntity newEntity = GameEntity.CreateNewPlayableEntityInNonChunkSpace( EntityIDFromWorldOwner, GameEntityType, WorldMapCoordinateX, WorldMapCoordinateY, GuardianPowerProfessionType.None );
        newEntity.PreloadAllImages();
        newEntity.SetStatsAndOverridingTierIfNeeded();

        if ( IncludeBasicLoadout )
            Game.Instance.InitializeCharacterWithBasicLoadout( newEntity );

        this.SetCurrentlyControlledEntity( newEntity );
    }
    /// <summary>
    /// An existing entity always receives the basic loadout before it is preloaded and taken under
    /// control.
    /// </summary>
    public void WorldOwnerOnly_AssignExistingEntity( GameEntity ExistingEntity )
    {
        Game.Instance.InitializeCharacterWithBasicLoadout( ExistingEntity );
        ExistingEntity.PreloadAllImages();

        this.SetCurrentlyControlledEntity( ExistingEntity );
    }
    public void WorldSubscriberOnly_AssignExistingEntity( GameEntity ExistingEntity )
    {
        Game.Instance.InitializeCharacterWithBasicLoadout( ExistingEntity );
        ExistingEntity.PreloadAllImages();

        this.SetCurrentlyControlledEntity( ExistingEntity );
    }

    /// <summary>
    /// Takes a snapshot of the entity's chunk, region and location so the next SerializeTo writes
    /// where the player left. If the entity is outside a chunk, earlier saved values stay as they
    /// were. Then the connection state is cleared. SetIsConnected asserts when called in single
    /// player.
    /// </summary>
    public void HandleAccountHasDisconnected()
    {
        if ( this.CurrentlyControlledEntity != null )
        {
            if ( this.CurrentlyControlledEntity.CurrentChunk != null )
            {
                this.SavedChunkID = this.CurrentlyControlledEntity.CurrentChunk.ChunkPrimaryKeyID;
                this.SavedRegionID = this.CurrentlyControlledEntity.CurrentChunk.RegionPrimaryKeyID;

                this.deserializedCurrentlyControlledEntityLocation = this.CurrentlyControlledEntity.CurrentLocation;
            }
        }
        this.SetIsConnected( false );
        this.CurrentConnectionIndex = -1;
        this.SlotOnServer = -1;
        this.numberOfChecksSinceTimeOfLastMessageWasInActiveRange = 0;
    }

    /// <summary>
    /// For example, a Username of "Pilot" with primary key 12 gives "Pilot (#12)".
    /// </summary>
    public string GetNameForShowingToOtherPlayers()
    {
        return this.Username + " (#" + this.PlayerPrimaryKeyID + ")";
    }

    /// <summary>
    /// Returns null when no entity is controlled. Otherwise it asks the entity, which answers even
    /// when the entity is outside any chunk.
    /// </summary>
    public Continent GetLocalContinentEvenIfNotInChunk()
    {
        GameEntity entity = this.CurrentlyControlledEntity;
        if ( entity == null )
            return null;

        return entity.GetContinentIAmOnEvenIfNotInChunk();
    }
    /// <summary>
    /// Points not yet spent are divided by 133 and capped at 1 before scaling to percent. For
    /// example, 200 collected and 100 spent gives 100/133 ≈ 0.75, or 75.2. Only the upper end is
    /// clamped.
    /// </summary>
    public float GetPercentProgressTowardsNextEnchant()
    {
        float result = ( ( World.Instance.TotalCollectedEnchantPoints - this.SpentEnchantPoints ) / 133f );
        if ( result > 1f )
            result = 1f;
        return result * 100f;
    }

    /// <summary>
    /// This is an amount spent PER CONTINENT
    /// </summary>
    public int GetAmountSpentOfCraftingMaterialTypeOnContinent( MaterialType CraftingMaterialType, Continent Continent )
    {
        // A missing continent or a missing material both read as zero, so callers never see an
        // absent key.
        if ( !this.SpentCraftingResourceAmountsByMaterialTypeByContinentID.GetHasKey( Continent.ContinentPrimaryKeyID ) )
            return 0;
        if ( !this.SpentCraftingResourceAmountsByMaterialTypeByContinentID.GetItemForKey( Continent.ContinentPrimaryKeyID ).GetHasKey( CraftingMaterialType ) )
            return 0;

        return this.SpentCraftingResourceAmountsByMaterialTypeByContinentID.GetItemForKey( Continent.ContinentPrimaryKeyID ).GetItemForKey( CraftingMaterialType );
    }
    /// <summary>
    /// This is an amount spent PER CONTINENT
    /// </summary>
    public void AddToAmountSpentOfCraftingMaterialTypeOnContinent( MaterialType CraftingMaterialType, Continent Continent, int Amount )
    {
        // The per-continent lookup is created on first spend. The new total is the previous value
        // plus Amount; for example, 5 already spent plus 3 stores 8.
        if ( !this.SpentCraftingResourceAmountsByMaterialTypeByContinentID.GetHasKey( Continent.ContinentPrimaryKeyID ) )
            this.SpentCraftingResourceAmountsByMaterialTypeByContinentID.SetItemForKey( Continent.ContinentPrimaryKeyID, ZenmevelSparseLookup<MaterialType, int>.Create() );
        int prevSpenderAmount = this.SpentCraftingResourceAmountsByMaterialTypeByContinentID.GetItemForKey( Continent.ContinentPrimaryKeyID ).GetItemForKey( CraftingMaterialType );
        this.SpentCraftingResourceAmountsByMaterialTypeByContinentID.GetItemForKey( Continent.ContinentPrimaryKeyID ).SetItemForKey( CraftingMaterialType, prevSpenderAmount + Amount );
    }

    public int GetCurrentlyActiveUsablesInventoryRowIndex( Inventory Inventory )
    {
        return this.GetCurrentlyActiveUsablesInventoryRowIndex( Inventory, 0 );
    }
    /// <summary>
    /// A nonzero offset wraps around once. With 3 rows, index 2 and offset +1 gives 0, and index 0
    /// and offset -1 gives 2. An offset larger than the row count can still land out of range,
    /// which returns -1.
    /// </summary>
    public int GetCurrentlyActiveUsablesInventoryRowIndex( Inventory Inventory, int SlotRowOffset )
    {
        int newSlotIndex = this.CurrentlyActiveUsablesInventoryRowIndex + SlotRowOffset;
        if ( SlotRowOffset != 0 )
        {
            if ( newSlotIndex >= Inventory.OnHandUsablesSlotRows.Count )
                newSlotIndex -= Inventory.OnHandUsablesSlotRows.Count;
            if ( newSlotIndex < 0 )
                newSlotIndex += Inventory.OnHandUsablesSlotRows.Count;
        }

        if ( newSlotIndex < 0 || newSlotIndex >= Inventory.OnHandUsablesSlotRows.Count )
        {
            // With no offset, an out-of-range index is repaired: a switch to the next row is
            // queued and the field is set to 0 right away. SwitchActiveUsablesInventoryRowToNext
            // only calls back here when the index is in range, so this cannot loop.
            if ( SlotRowOffset == 0 && Inventory.OnHandUsablesSlotRows.Count > 0 )
            {
                SwitchActiveUsablesInventoryRowToNext( Inventory );
                CurrentlyActiveUsablesInventoryRowIndex = 0;
                return 0;
            }
            else
                return -1;
        }
        else
            return newSlotIndex;

    }
    /// <summary>
    /// The row change is requested by queuing a ChangeActiveUsablesInventoryRow ability whose
    /// magnitude is the target row, rather than by assigning the field here. A controlled entity is
    /// required to supply the entity ID.
    /// </summary>
    public void SwitchActiveUsablesInventoryRowToNext( Inventory Inventory )
    {
        if ( Inventory == null )
            return;
        int newSlot;
        if ( this.CurrentlyActiveUsablesInventoryRowIndex < 0 ||
             this.CurrentlyActiveUsablesInventoryRowIndex >= Inventory.OnHandUsablesSlotRows.Count )
        {
            newSlot = 0;
        }
        else
        {
            int current = GetCurrentlyActiveUsablesInventoryRowIndex( Inventory );
            // The last row wraps to 0. With 4 rows, current 3 becomes 0 and current 1 becomes 2.
            if ( current >= Inventory.OnHandUsablesSlotRows.Count - 1 )
                newSlot = 0;
            else
                newSlot = current + 1;
        }

        // With zero rows the target of 0 fails this test, so nothing is queued.
        if ( newSlot < Inventory.OnHandUsablesSlotRows.Count )
        {
            QueuedAbilityUse queuedResult = QueuedAbilityUse.Create( this.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create( AbilityType.ChangeActiveUsablesInventoryRow ) );
            queuedResult.Magnitude = newSlot;
            Game.Instance.QueueAbilityUse( queuedResult );
        }
    }
    public void SwitchActiveUsablesInventoryRowToPrevious( Inventory Inventory )
    {
        if ( Inventory == null )
            return;
        int newSlot;
        if ( this.CurrentlyActiveUsablesInventoryRowIndex < 0 ||
             this.CurrentlyActiveUsablesInventoryRowIndex >= Inventory.OnHandUsablesSlotRows.Count )
        {
            newSlot = 0;
        }
        else
        {
            int current = GetCurrentlyActiveUsablesInventoryRowIndex( Inventory );
            // Row 0 wraps to the last row. With 4 rows, current 0 becomes 3.
            if ( current <= 0 )
                newSlot = Inventory.OnHandUsablesSlotRows.Count - 1;
            else
                newSlot = current - 1;
        }

        // With zero rows the wrap gives -1, which this test rejects.
        if ( newSlot >= 0 && newSlot < Inventory.OnHandUsablesSlotRows.Count )
        {
            QueuedAbilityUse queuedResult = QueuedAbilityUse.Create( this.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create( AbilityType.ChangeActiveUsablesInventoryRow ) );
            queuedResult.Magnitude = newSlot;
            Game.Instance.QueueAbilityUse( queuedResult );
        }
    }

    /// <summary>
    /// Increments the per-type count by one. Statistics are recorded only for the local account,
    /// and never on a server.
    /// </summary>
    public void RecordReceivedEnchantOfBaseType( InventoryItemType BaseType, EnchantRarity Rarity )
    {
        NumberOfEnchantsReceivedByBaseType.SetItemForKey( BaseType,
            NumberOfEnchantsReceivedByBaseType.GetItemForKey( BaseType ) + 1 );

        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer &&
             Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID == this.PlayerPrimaryKeyID )
        {
            StatisticSet.RecordEnchantGenerated( BaseType, Rarity );
        }
    }
    /// <summary>
    /// This SERVER SIDE function is a way to kick a player.
    /// </summary>
    public void KickPlayer()
    {
        // The kick notice, with an empty payload, must go out first, because
        // HandleAccountHasDisconnected sets CurrentConnectionIndex to -1.
        NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType.C_NotifyOfAdminKick, "", this.CurrentConnectionIndex );

        HandleAccountHasDisconnected();
    }
}
