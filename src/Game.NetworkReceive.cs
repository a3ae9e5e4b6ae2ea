/*
 * Dispatches incoming multiplayer messages on both sides of a connection. ServerReceivingData
 * handles typed messages from clients by connection index, while ClientReceivingEncodedData splits
 * a "type|payload" string and hands it to ClientReceivingData. Login is a handshake across both:
 * the client answers a customer ID request with its ID and version, the server replies with the
 * ID/username pairs it knows, the client picks one through DoActualSendCredentialsToServer, and
 * the server then binds or creates the account, gives it a free slot and sends back compressed
 * world data. Payloads are delimited buffers read field by field, so each reader must consume
 * fields in exactly the order the matching writer added them. Both dispatchers catch every
 * exception and write it to an error file instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

public partial class Game {

  #region Multiplayer Stuff

  /// <summary>
  /// Handles one message from a client. ConnectionIndex -1 marks a message this process sent to
  /// itself. The sender's account is looked up first and may be null before login; handlers that
  /// need a sender reject the message in that case.
  /// </summary>
  public void ServerReceivingData( int ConnectionIndex, NetworkMessageType Type, string Message ) {
    PlayerAccount fromPlayerAccount = World.Instance.GetPlayerAccountByConnectionIndex( ConnectionIndex );
    // Activity is noted for any message from a known account before the message is validated,
    // including messages that are later dropped.
    if ( fromPlayerAccount != null )
      fromPlayerAccount.ServerOnly_NoteJustReceivedMessageFromThisAccount();
    // Every handler runs inside this try. A malformed payload that makes a read throw only writes
    // the exception to ServerReceivingData.txt and drops that one message.
    try {
      switch ( Type ) {
        // Final login step, reached after the client picked an ID/username pair. The payload is a
        // customer ID followed by a username, as written by DoActualSendCredentialsToServer.
        case NetworkMessageType.S_SendCredentials: {
          // No login is handled until the world has finished loading. The message is ignored and
          // this method sends no reply.
          if ( !World.Instance.GetIsLoaded() )
            return;
          // Capacity check that counts only connected accounts. With LastMaxConnectedPlayers 4 and
          // four connected accounts, 4 >= 4 refuses the newcomer with the lack-of-room notice.
          int numberOfPeoplePlayingNow = 0;
          for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ ) {
            PlayerAccount playerAccount = World.Instance.AllPlayerAccounts[i];
            if ( !playerAccount.IsConnected )
              continue;
            numberOfPeoplePlayingNow++;
          }
          if ( numberOfPeoplePlayingNow >= Instance.GameSettings.LastMaxConnectedPlayers ) {
            NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType.C_NotifyOfRefusedLoginDueToLackOfRoom, "", ConnectionIndex );
            return;
          }
          int customerID = 0;
          string username = "";
          using ( ZenmevelDeserializationBuffer buffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer() ) {
            buffer.ClearAndSwitchTo( Message ); //seems to be a lot less allocatey
            customerID = buffer.ReadInt32();
            username = buffer.ReadString();
            // A negative customer ID is refused as a trial player before any account lookup.
            if ( customerID < 0 ) {
              NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType.C_NotifyOfRefusedLoginDueToTrialPlayer, "", ConnectionIndex );
              return;
            }
          }

          if ( World.Instance.BannedCustomerIDs.Contains( customerID ) ) {
            NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType.C_NotifyOfRefusedLoginDueToBan, "", ConnectionIndex );
            return;
          }
          // An existing account matches only when both the customer ID and the username match, so
          // one customer ID can own several usernames, each its own account.
          PlayerAccount account = World.Instance.FindPlayerAccountByCustomerIDAndUsername( customerID, username );
          if ( account != null ) {
            if ( World.Instance.BannedCustomerIDs.Contains( account.CustomerID ) ) {
              NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType.C_NotifyOfRefusedLoginDueToBan, "", ConnectionIndex );
              return;
            }
            // An account already connected on another connection is refused. The refusal carries
            // the account's display name, which the client formats into its message.
            if ( account.IsConnected ) {
              ZenmevelDebugging.TellTheDeveloper( "Refused attempt by player account #" + customerID + " (" + username + ")  to connect because it is already in use (connected)." );
              NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType.C_NotifyOfRefusedLoginDueToPlayerAccountAlreadyInUse, account.GetNameForShowingToOtherPlayers(), ConnectionIndex );
              return;
            }
            // Rebinding an existing account means giving it the new connection index and a fresh
            // activity note.
            account.CurrentConnectionIndex = ConnectionIndex;
            account.ServerOnly_NoteJustReceivedMessageFromThisAccount();
          } else {
            // No match, so a brand-new account is created and announced. The account is serialized
            // once and sent to every other account; then it gets an intermediate entity, and that
            // entity is announced. Sending the account first lets each receiving client's lookup
            // by primary ID find it when the entity message arrives; otherwise that client only
            // logs the ID as unknown.
            account = PlayerAccount.CreateBrandNew( customerID, username );
            account.CurrentConnectionIndex = ConnectionIndex;
            using ( ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer() ) {
              account.SerializeTo( buffer, true );
              for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ ) {
                PlayerAccount otherAccount = World.Instance.AllPlayerAccounts[i];
                if ( otherAccount == account )
                  continue;
                otherAccount.ServerOnlySendMessageToThisAccount( NetworkMessageType.C_NotifyOfNewPlayerAccount, buffer );
              }
            }
            account.WorldOwnerOnly_AssignNewEntity( GameEntityType.PlayerJustCreatedAccountIntermediateState, 0, 0, true );
            using ( ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer() ) {
              // This layout is read back under
              // C_NotifyOfPlayerAccountTakingControlOfBrandNewEntity: player primary key,
              // delimiter, then the serialized entity.
              buffer.Add( account.PlayerPrimaryKeyID ).AddDelimiter();
              account.CurrentlyControlledEntity.SerializeTo( buffer, true );
              for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ ) {
                PlayerAccount otherAccount = World.Instance.AllPlayerAccounts[i];
                if ( otherAccount == account )
                  continue;
                otherAccount.ServerOnlySendMessageToThisAccount( NetworkMessageType.C_NotifyOfPlayerAccountTakingControlOfBrandNewEntity, buffer );
              }
            }
          }

          if ( account != null ) {
            // The account is marked connected before the slot search. SlotOnServer is reset to -1
            // so that this value means "no slot found" after the loop.
            account.SetIsConnected( true );
            account.SlotOnServer = -1;
            // Takes the lowest slot that is empty or held by a disconnected account. With slots 0
            // and 1 held by connected players and slot 2 by a disconnected one, the account gets
            // slot 2.
            for ( int slot = 0; slot < World.MAX_SLOTS_ON_SERVER; slot++ ) {
              PlayerAccount slotAccount = World.Instance.GetPlayerAccountBySlotOnServer( slot );
              if ( slotAccount == null || !slotAccount.IsConnected ) {
                account.SlotOnServer = slot;
                break;
              }
            }
            // With every slot busy, the account is marked disconnected again and an assertion
            // failure is raised. This branch sends no world data.
            if ( account.SlotOnServer == -1 ) {
              account.SetIsConnected( false );
              ZenmevelDebugging.ProcessAssertionFailure( "ServerReceivingData:S_SendCredentials: no available player slots!" );
            } else {
              Instance.ComposeAndSendIngameChat( string.Format( Language.Current.GetValue( "PlayerConnected" ), account.GetNameForShowingToOtherPlayers() ) );
              string compressedWorldData;
              // World data layout, which the client reads in the same order under C_SendWorldData:
              // player primary key, slot, the controlled entity's saved X and Y, then the world
              // metadata. The whole string is gzip-compressed with the false flag that the
              // client's inner decompression also passes.
              using ( ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer() ) {
                buffer.Add( account.PlayerPrimaryKeyID );
                buffer.AddDelimiterAnd( account.SlotOnServer );
                buffer.AddDelimiterAnd( account.deserializedCurrentlyControlledEntityLocation.X );
                buffer.AddDelimiterAnd( account.deserializedCurrentlyControlledEntityLocation.Y ).AddDelimiter();
                World.Instance.SerializeWorldMetadataTo( buffer, true );
                compressedWorldData = Compressor.CompressStringGZip( buffer.ToString(), false );
              }
              // The compressed string is added as a single field so the client can read it back
              // with one ReadString.
              using ( ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer() ) {
                buffer.Add( compressedWorldData );
                account.ServerOnlySendMessageToThisAccount( NetworkMessageType.C_SendWorldData, buffer );
                // A server that has already logged an unhandled exception also tells each joining
                // client, which only sets a flag on receipt.
                if ( Instance.HasLoggedUnhandledException ) {
                  ZenmevelSerializationBuffer emptyBuffer = new ZenmevelSerializationBuffer();
                  account.ServerOnlySendMessageToThisAccount( NetworkMessageType.C_NotifyOfServerHadFatalError, emptyBuffer );
                }
              }
            }
          }
          break;
        }
        // Pause state is relayed to all clients unchanged. The client treats "1" as pausing and
        // anything else as running.
        case NetworkMessageType.S_ReportPause:
          NetworkServerWrapper.Instance.SendGlobalMessage( true, NetworkMessageType.C_ReportPause, Message );
          break;
        case NetworkMessageType.S_ReceiveCustomerID: {//This is the server receiving the Customer ID sent from the client. Now the server needs to respond appropriately
          if ( !World.Instance.GetIsLoaded() )
            return;
          int numberOfPeoplePlayingNow = 0;
          for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ ) {
            PlayerAccount playerAccount = World.Instance.AllPlayerAccounts[i];
            if ( !playerAccount.IsConnected )
              continue;
            numberOfPeoplePlayingNow++;
          }
          if ( numberOfPeoplePlayingNow >= Instance.GameSettings.LastMaxConnectedPlayers ) {
            NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType.C_NotifyOfRefusedLoginDueToLackOfRoom, "", ConnectionIndex );
            return;
          }
          // The payload is the customer ID followed, when present, by the game version.
          // TryReadInt32 reports through hasVersion whether the second field was there instead of
          // throwing.
          int customerID = 0;
          using ( ZenmevelDeserializationBuffer buffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer() ) {
            buffer.ClearAndSwitchTo( Message ); //seems to be a lot less allocatey
            customerID = buffer.ReadInt32();
            bool hasVersion;
            int javaGameVersion = buffer.TryReadInt32( out hasVersion, false );
            // The trial check runs before the version checks, so a negative ID is refused as a
            // trial player whatever version it sent.
            if ( customerID < 0 ) {
              NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType.C_NotifyOfRefusedLoginDueToTrialPlayer, "", ConnectionIndex );
              return;
            }

            // A client that sent no version gets a mismatch refusal. Its first field is a fixed
            // string and its second is this server's version string.
            if ( !hasVersion ) {
              NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType.C_NotifyOfRefusedLoginDueToVersionMismatch, "<=" + 0.545.ToString( "0.000" ) + "," + GameVersionString, ConnectionIndex );
              return;
            }
            // The version must match exactly. The first field is the client's integer version
            // divided by 1000 with three decimals, so 1234 becomes "1.234"; the second is this
            // server's version string. The client splits the two on the comma.
            if ( javaGameVersion != GameVersion ) {
              NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType.C_NotifyOfRefusedLoginDueToVersionMismatch, ( javaGameVersion / 1000.0 ).ToString("0.000") + "," + GameVersionString, ConnectionIndex );
              return;
            }
          }
          if ( World.Instance.BannedCustomerIDs.Contains( customerID ) ) {
            NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType.C_NotifyOfRefusedLoginDueToBan, "", ConnectionIndex );
            return;
          }
          // Replies with every ID/username pair known for the customer ID: a count, then
          // alternating ID and username fields. With two accounts this is 2, ID, name, ID, name,
          // and the client reads the count first to know how many pairs follow.
          using ( ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer() ) {
            List<Pair<int, string>> availablePairs = World.Instance.FindIDUsernamePairsByCustomerID( customerID, false );
            buffer.Add( availablePairs.Count );
            for ( int i = 0; i < availablePairs.Count; i++ ) {
              buffer.AddDelimiterAnd( availablePairs[i].LeftItem );
              buffer.AddDelimiterAnd( availablePairs[i].RightItem );
            }
            NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType.C_RequestCredentials, buffer.ToString(), ConnectionIndex );
          }
        }
          break;
        case NetworkMessageType.S_ChatMessage: {
          // Chat from this process goes to SendIngameChat as raw text, so that text must already
          // be in the sender-ID-then-text layout.
          if ( ConnectionIndex == -1 ) { //a message from this process itself
            using ( ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer() ) {
              buffer.AddRaw( Message );
              SendIngameChat( buffer );
            }
            break;
          }
          // Remote chat is only relayed from a logged-in account.
          if ( fromPlayerAccount == null ) {
            ZenmevelDebugging.TellTheDeveloper( "Rejected S_ChatMessage because fromPlayerAccount == null" );
            break;
          }
          string chatMessage;
          using ( ZenmevelDeserializationBuffer buffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer() ) {
            buffer.ClearAndSwitchTo( Message );
            buffer.ReadInt32(); //the sender is taken from the connection instead
            chatMessage = buffer.ReadString();
          }
          // The message is rebuilt in the same ID-then-text layout that AddIngameChatMessageRaw
          // reads on receipt.
          using ( ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer() ) {
            buffer.Add( fromPlayerAccount.PlayerPrimaryKeyID );
            buffer.AddDelimiterAnd( chatMessage );
            SendIngameChat( buffer );
          }
        }
          break;
        case NetworkMessageType.S_SendUpdateOnLocalClientPlayerEntity: //so a client just sent us their position for us to sync them up with
          // Updates are only accepted from a logged-in account that controls an entity.
          if ( fromPlayerAccount == null ) {
            ZenmevelDebugging.TellTheDeveloper( "Rejected S_SendUpdateOnLocalClientPlayerEntity because fromPlayerAccount == null" );
            break;
          }
          if ( fromPlayerAccount.CurrentlyControlledEntity == null ) {
            ZenmevelDebugging.TellTheDeveloper( "Rejected S_SendUpdateOnLocalClientPlayerEntity because fromPlayerAccount.CurrentlyControlledEntity == null" );
            break;
          }
          using ( ZenmevelDeserializationBuffer buffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer() ) {
            buffer.ClearAndSwitchTo( Message );
            // Payload order is: facing flag (true means East), response ID, X correction, Y
            // correction. The X value goes through AcceptLocationCorrectionFromNetwork together
            // with the response ID, while Y is written straight into TargetMovementDeltaY.
            ActorFacingDirection incomingFacing = ( buffer.ReadBool() ? ActorFacingDirection.East : ActorFacingDirection.West );
            int responseID = buffer.ReadInt32();
            int attemptedLocationCorrectionX = buffer.ReadInt32();
            int attemptedLocationCorrectionY = buffer.ReadInt32();
            fromPlayerAccount.CurrentlyControlledEntity.ActorInstanceSubData.SetFacing( incomingFacing, true );
            fromPlayerAccount.CurrentlyControlledEntity.AcceptLocationCorrectionFromNetwork( responseID, attemptedLocationCorrectionX );
            fromPlayerAccount.CurrentlyControlledEntity.ActorInstanceSubData.TargetMovementDeltaY = attemptedLocationCorrectionY;
          }
          // Any accepted position update marks the world as needing to be saved.
          World.Instance.MarkAsNeedingToBeSavedToDisk();
          break;
        case NetworkMessageType.S_RequestAbilityUse: {
          QueuedAbilityUse useReceivedFromClient = null;
          using ( ZenmevelDeserializationBuffer buffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer() ) {
            buffer.ClearAndSwitchTo( Message );
            useReceivedFromClient = QueuedAbilityUse.DeserializeFrom( buffer );
          }
          // A use that fails to deserialize or has no ability is dropped without logging.
          if ( useReceivedFromClient == null || useReceivedFromClient.Ability == null )
            break;
          // On a multiplayer server, abilities preprocessed on the client are flagged as already
          // processed, so only their playback runs here. Client-only abilities are dropped after
          // an assertion failure. Other model types go on with no flag change.
          if ( Instance.ProcessMode == ProcessMode.MultiplayerServer ) {
            bool canProceed = true;
            switch ( useReceivedFromClient.Ability.GetEffectiveMultiplayerModelType() ) {
              case AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients:
              case AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients:
                useReceivedFromClient.HasAlreadyBeenProcessed = true;
                break;
              case AbilityMultiplayerModelType.ProcessOnClientOnly:
                ZenmevelDebugging.ProcessAssertionFailure( "S_RequestAbilityUse received with ability's MP model == ProcessOnClientOnly!" );
                canProceed = false;
                break;
            }
            if ( !canProceed )
              break;
          }
          // A use from this process is replayed as if the server had broadcast it, and
          // ClientReceivingData first gzip-decompresses any non-empty message, so this same string
          // passes through that step. Uses from clients are tagged with their connection index
          // before queuing.
          if ( ConnectionIndex == -1 ) {
            Instance.ClientReceivingData( NetworkMessageType.C_NotifyOfAbilityUse, Message ); //If the connection index is "-1" then we are sending a message to ourselves!
          } else {
            useReceivedFromClient.CameFromMultiplayerClientConnectionIndex = ConnectionIndex;
            Instance.QueueAbilityUse( useReceivedFromClient );
          }
        }
          break;
        case NetworkMessageType.S_RequestInventoryAction:
          break;
        default:
          // Unknown types are logged with the raw payload and otherwise ignored.
          Configuration.WriteToErrorFile( "ServerReceivingData.txt", "Unknown server message type", Type + "|" + Message );
          break;
      }
    } catch ( Exception e ) {
      Configuration.WriteToErrorFile( "ServerReceivingData.txt", "Server Receiving Data", e.ToString() );
    }
  }

  /// <summary>
  /// Splits a "type|payload" string at its first '|'. The left part must be all digits and at most
  /// 255. For "12|abc" the type is 12 and the payload is "abc"; "x|abc", or a string with no '|',
  /// is dropped.
  /// </summary>
  public void ClientReceivingEncodedData( string EncodedMessage ) {
    if ( EncodedMessage == "" || EncodedMessage.IndexOf( "|" ) < 0 )
      return;
    string Left = EncodedMessage.Substring( 0, EncodedMessage.IndexOf( "|" ) );
    // Only the first '|' splits, so the payload may itself contain '|' characters.
    string Right = EncodedMessage.Substring( EncodedMessage.IndexOf( "|" ) + 1 );
    NetworkMessageType Type = NetworkMessageType.None;
    for ( int i = 0; i < Left.Length; i++ )
      if ( !Char.IsDigit( Left[i] ) ) return;
    int type = Convert.ToInt32( Left );
    if ( type > 255 ) return;
    Type = (NetworkMessageType)type;
    ClientReceivingData( Type, Right );
  }

  /// <summary>
  /// Handles one message from the server. Every non-empty message is gzip-decompressed with the
  /// true flag before the switch, so each handler below sees plain text.
  /// </summary>
  public void ClientReceivingData( NetworkMessageType Type, string Message ) {
    if ( Message != "" ) Message = Compressor.DecompressStringGZip( Message, true );
    try {
      switch ( Type ) {
        // Start of the client's login handshake. It switches to multiplayer client mode and
        // answers with the local customer ID and GameVersion, which the server checks under
        // S_ReceiveCustomerID.
        case NetworkMessageType.C_ReceiveRequestForCustomerID: {
          Instance.SetProcessMode( ProcessMode.MultiplayerClient );
          Instance.DisconnectedFromServer = false;

          string returnMessage;
          using ( ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer() ) {
            buffer.Add( Instance.LocalCustomerID ); buffer.AddDelimiterAnd( GameVersion );
            returnMessage = buffer.ToString();
          }
          NetworkClientWrapper.Instance.SendMessageToServer( NetworkMessageType.S_ReceiveCustomerID, returnMessage );
        }
          break;
        // Reads the count and pairs written by the server under S_ReceiveCustomerID. A pair
        // matching both the local customer ID and the username in settings is the exact match,
        // tracked by replacing the -1 sentinel in LeftItem.
        case NetworkMessageType.C_RequestCredentials: {
          List<Pair<int, string>> availablePairs = new List<Pair<int, string>>();
          Pair<int, string> exactMatch = Pair<int, string>.Create( -1, "" ); // CustomerID == -1 is the flag for "no match"
          using ( ZenmevelDeserializationBuffer buffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer() ) {
            buffer.ClearAndSwitchTo( Message );
            int count = buffer.ReadInt32();
            for ( int i = 0; i < count; i++ ) {
              Pair<int, string> aravailablePair = Pair<int, string>.Create( buffer.ReadInt32(), buffer.ReadString() );
              availablePairs.Add( aravailablePair );
              if ( aravailablePair.LeftItem == Instance.LocalCustomerID && aravailablePair.RightItem == Instance.GameSettings.UsernameCurrentlyInUse )
                exactMatch = aravailablePair; // this is what we want. There shouldn't be any other CustomerID/UsernamePair matches because we shouldn't have been allowed to create one with the same username earlier!
            }
          }

          // An exact match is sent at once. Otherwise, and always in developer mode, the username
          // popup is shown with the pairs and DoActualSendCredentialsToServer as its callback.
          if ( exactMatch.LeftItem != -1 && !Instance.IsDeveloperMode )
            DoActualSendCredentialsToServer( exactMatch );
          else {
            ChangeUsernamePopup.Instance.Show( availablePairs, DoActualSendCredentialsToServer, true );
          }
        }
          break;
        case NetworkMessageType.C_ReportPause:
          // "1" pauses; any other value resumes by setting the run status to Running.
          if ( Message == "1" )
            IsPausing = true;
          else
            SetRunStatus( RunStatus.Running );
          break;
        case NetworkMessageType.C_ReconnectPlayer: {
          // Only the first '|' field is used, as the local player number. A non-negative number is
          // echoed back to the server.
          string[] parts = Message.Split( new char[] { '|' } );
          LocalPlayerNumber = Convert.ToInt32( parts[0] );
          if ( LocalPlayerNumber >= 0 )
            NetworkClientWrapper.Instance.SendMessageToServer( NetworkMessageType.S_RememberPlayerConnection, LocalPlayerNumber.ToString() );
          break;
        }
        case NetworkMessageType.C_NotifyOfRefusedLoginDueToPlayerAccountAlreadyInUse: {
          // The server puts the in-use account's display name in the payload, and it fills the
          // localized format's placeholder.
          string message = string.Format( Language.Current.GetValue( "MessageToShowFor_C_NotifyOfRefusedLoginDueToPlayerAccountAlreadyInUse" ), Message );
          ZenmevelGUIManager.Instance.AddLocalMessage( message, ColorMath.LightRed );
          ConnectionStatusWindow.Instance.SetStatus( message );
          
          // Every refusal ends the same way: back to single-player mode, marked disconnected, and
          // the client wrapper shut down.
          Instance.SetProcessMode( ProcessMode.SinglePlayer );
          DisconnectedFromServer = true;
          NetworkClientWrapper.Instance.ShutDown( false );
        }
          break;
        case NetworkMessageType.C_NotifyOfRefusedLoginDueToVersionMismatch: {
          // The server sends two comma-separated fields: the version it received from this client,
          // then its own version string. They fill the format's first and second placeholders in
          // that order, and a missing field shows as "?.???".
          string[] parts = Message.Split( new char[] { ',' } );
          string serverVersion = "?.???";
          if ( parts.Length > 0 )
            serverVersion = parts[0];
          string localVersion = "?.???";
          if ( parts.Length > 1 )
            localVersion = parts[1];
          string message = string.Format( Language.Current.GetValue( "MessageToShowFor_C_NotifyOfRefusedLoginDueToVersionMismatch" ), serverVersion, localVersion );
          ZenmevelGUIManager.Instance.AddLocalMessage( message, ColorMath.LightRed );
          ConnectionStatusWindow.Instance.SetStatus( message );
          
          Instance.SetProcessMode( ProcessMode.SinglePlayer );
          DisconnectedFromServer = true;
          NetworkClientWrapper.Instance.ShutDown( false );
          break;
        }
        case NetworkMessageType.C_NotifyOfRefusedLoginDueToLackOfRoom:
        case NetworkMessageType.C_NotifyOfRefusedLoginDueToBan:
        case NetworkMessageType.C_NotifyOfRefusedLoginDueToTrialPlayer: {
          // The localization key is built from the enum name, so C_NotifyOfRefusedLoginDueToBan
          // looks up "MessageToShowFor_C_NotifyOfRefusedLoginDueToBan". Each refusal type handled
          // here needs such an entry.
          string message = Language.Current.GetValue( "MessageToShowFor_" + Type );
          ZenmevelGUIManager.Instance.AddLocalMessage( message, ColorMath.LightRed );
          ConnectionStatusWindow.Instance.SetStatus( message );
          
          Instance.SetProcessMode( ProcessMode.SinglePlayer );
          DisconnectedFromServer = true;
          NetworkClientWrapper.Instance.ShutDown( false );
          break;
        }
        case NetworkMessageType.C_NotifyOfAdminKick: {
          // The client is marked disconnected, the game is torn down to the main menu, and only
          // then is the kick message added.
          DisconnectedFromServer = true;
          QuitGameAndTransitionToMainMenu();
          string message = Language.Current.GetValue( "MessageToShowFor_" + Type );
          ZenmevelGUIManager.Instance.AddLocalMessage( message, ColorMath.LightRed );
          break;
        }
        case NetworkMessageType.C_SendWorldData: {
          // The payload has two layers. After the general decompression it holds one string field,
          // which is itself gzip-compressed with the false flag the server used. The inner text is
          // then read in the server's order: player ID, slot, X, Y, world metadata.
          ZenmevelDeserializationBuffer receptacleBuffer = ZenmevelDeserializationBuffer.Create( Message );
          string miniMessage = receptacleBuffer.ReadString();
          ZenmevelDeserializationBuffer buffer = ZenmevelDeserializationBuffer.Create( Compressor.DecompressStringGZip( miniMessage, false ) );
          
          //deserialize the player's IDs, to look for the current player
          int localPlayerAccountID = buffer.ReadInt32();
          int positionSlotOnServer = buffer.ReadInt32();
          
          int regionRelativePlayerX = buffer.ReadInt32();
          int regionRelativePlayerY = buffer.ReadInt32();
          
          World.Instance.DeserializeWorldMetadataFrom( buffer, true );

          // The local account is found by the primary key the server sent, so it must be among the
          // accounts in the metadata just deserialized. Patch-up runs after the slot is set.
          Instance.SetRunStatus( RunStatus.Running );
          SetLocalPlayerAccount( World.Instance.GetPlayerAccountByPrimaryID( localPlayerAccountID ) );
          Instance.LocalPlayerAccount.SlotOnServer = positionSlotOnServer;

          World.Instance.PerformPostWorldDeserializationDataPatchup();

          // Any queued cross-chunk effects are replaced with a single menu-background effect.
          if ( Instance.QueuedCrossChunkEffects.Count > 0 )
            Instance.QueuedCrossChunkEffects.Clear();
          Instance.QueuedCrossChunkEffects.Add( new CrossChunkEffect( Instance.MenuBackgroundChunk, true ) );

          // Spawning at the saved chunk needs both saved IDs set to something other than -1, and
          // places the player at the region-relative point the server sent. Otherwise only the
          // exit-from-menu effect is queued. Either way, earlier queued uses are cancelled first,
          // so the new one is the only pending use.
          if ( Instance.LocalPlayerAccount.SavedChunkID != -1 && Instance.LocalPlayerAccount.SavedRegionID != -1 ) {
            Debug.Log( "Loading saved chunk: " + Instance.LocalPlayerAccount.SavedChunkID );
            QueuedAbilityUse spawnUse = QueuedAbilityUse.Create( Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create( AbilityType.SpawnInChunkFromMainMenu ) );
            spawnUse.TargetChunkID = Instance.LocalPlayerAccount.SavedChunkID;
            spawnUse.TargetRegionID = Instance.LocalPlayerAccount.SavedRegionID;
            spawnUse.TargetPoint.X = regionRelativePlayerX;
            spawnUse.TargetPoint.Y = regionRelativePlayerY;
            Instance.CancelAllQueuedAbilityUses();
            Instance.QueueAbilityUse( spawnUse );
          } else {
            Debug.Log( "No saved chunk to load!" );
            QueuedAbilityUse exitEffectUse = QueuedAbilityUse.Create( Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create( AbilityType.PlayExitCrossChunkEffectFromMainMenu ) );
            Instance.CancelAllQueuedAbilityUses();
            Instance.QueueAbilityUse( exitEffectUse );
          }

          // Distances are computed from the world-map location only when the controlled entity has
          // player character subdata.
          if ( Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData != null ) {
            World.Instance.CalculateDistancesFromLocalCharacter( Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim.X, Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y, 1 );
          }
          // Once the world is in place, drawing waits for assets and all windows are hidden.
          Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = true;
          ZenmevelGUIManager.Instance.HideAllWindows();
          
          break;
        }
        case NetworkMessageType.C_NotifyOfNewPlayerAccount: {
          PlayerAccount returnedAccount;
          using ( ZenmevelDeserializationBuffer buffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer() ) {
            buffer.ClearAndSwitchTo( Message );
            returnedAccount = PlayerAccount.DeserializeFrom( buffer, 99, true );
          }

          // The announced account is appended to the local list. Its entity arrives in a separate
          // message that looks the account up by primary ID.
          World.Instance.AllPlayerAccounts.Add( returnedAccount );
          break;
        }
        case NetworkMessageType.C_NotifyOfPlayerAccountTakingControlOfBrandNewEntity: {
          ZenmevelPoint regionRelativePoint;
          int playerID;
          GameEntity entity;
          using ( ZenmevelDeserializationBuffer buffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer() ) {
            buffer.ClearAndSwitchTo( Message );
            playerID = buffer.ReadInt32();
            entity = GameEntity.DeserializeFrom( buffer, null, true, out regionRelativePoint );
          }

          // If the account is unknown, for example because its announcement has not been handled
          // yet, the entity is only logged and discarded.
          PlayerAccount playerAccount = World.Instance.GetPlayerAccountByPrimaryID( playerID );
          if ( playerAccount != null )
            playerAccount.SetCurrentlyControlledEntity( entity );
          else
            Debug.Log( "ClientReceivingData:C_NotifyOfPlayerAccountTakingControlOfBrandNewEntity: Player Account ID " + playerID + " is not known to this client" );

          break;
        }
        case NetworkMessageType.C_SendEntityUpdates: {
          // Updates apply only to entities in the local player's current chunk. Without a chunk
          // the whole message is skipped.
          Chunk container = Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk;
          if ( container != null ) {
            using ( ZenmevelDeserializationBuffer buffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer() ) {
              buffer.ClearAndSwitchTo( Message );
              int count = buffer.ReadInt32();
              float latency = 0f;
              for ( int i = 0; i < count; i++ ) {
                // Per-entity field order is: ID (64-bit), facing flag, graphical Y offset, X and Y
                // corrections, AI behaviour index, latency. All seven are read even when the
                // entity is not found, which keeps the next entity's fields aligned.
                long entityID = buffer.ReadInt64();
                ActorFacingDirection facing = ( buffer.ReadBool() ? ActorFacingDirection.East : ActorFacingDirection.West );
                int updatedGraphicalOffsetY = buffer.ReadInt32();

                int attemptedLocationCorrectionX = buffer.ReadInt32();
                int attemptedLocationCorrectionY = buffer.ReadInt32();
                int aiBehaviorIndex = buffer.ReadInt32();
                latency = buffer.ReadFloat();

                GameEntity entity = container.GetEntityByPrimaryKeyID( entityID );
                if ( entity != null ) {
                  // An entity with no actor subdata cannot take movement and is reported instead.
                  if ( entity.ActorInstanceSubData == null ) {
                    ZenmevelDebugging.TellTheDeveloper( "Tried to send an actor movement command to " + entity.TypeData.Type + "!" );
                  } else {
                    entity.ActorInstanceSubData.SetFacing( facing, true );
                    entity.SetCurrentAIBehaviorFromIndex( aiBehaviorIndex );
                    entity.BeginSmoothUpdateToLocationCorrectionFromNetwork( updatedGraphicalOffsetY, attemptedLocationCorrectionX, attemptedLocationCorrectionY, latency );
                  }
                }
              }
            }
          }
          break;
        }
        case NetworkMessageType.C_NotifyOfAbilityUse: {
          QueuedAbilityUse useReceivedFromServer;
          using ( ZenmevelDeserializationBuffer buffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer() ) {
            buffer.ClearAndSwitchTo( Message );
            useReceivedFromServer = QueuedAbilityUse.DeserializeFrom( buffer );
          }
          if ( useReceivedFromServer == null ) break;
          // Uses from the server are flagged as processed, so queuing only plays them back.
          useReceivedFromServer.HasAlreadyBeenProcessed = true;
          Chunk fromChunk = null;
          // The execution chunk is looked up only when both the chunk and region IDs are
          // non-negative.
          if ( useReceivedFromServer.ExecutionContextChunkID >= 0 && useReceivedFromServer.ExecutionContextRegionID >= 0 ) {
            fromChunk = World.Instance.GetChunkByPrimaryKeyID( useReceivedFromServer.ExecutionContextChunkID, useReceivedFromServer.ExecutionContextRegionID, true );
          }
          // The client stops waiting for the reply to its chunk transition request when three
          // things hold: the echoed use is the local player's own chunk-switching ability, the
          // process is a multiplayer client, and the game is past its start status.
          if ( Instance.ProcessMode == ProcessMode.MultiplayerClient && Instance.RunStatus != RunStatus.GameStart && useReceivedFromServer.UsingEntityID == Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID && useReceivedFromServer.Ability.GetEffectiveTypeData().CanQueueProcessChunkSwitchAbilityUse ) {
            Instance.IsClientWaitingForResponseToSentChunkTransitionQueueingAbilityMessage = false;
          }
          
          Instance.QueueAbilityUse( useReceivedFromServer );
          // Uses this client sent itself are matched by MessageID and removed from the pending
          // list. i is stepped back after each removal so that the element shifted into index i is
          // still checked.
          if ( Instance.ProcessMode == ProcessMode.MultiplayerClient && Instance.LocalPlayerAccount.PlayerPrimaryKeyID == useReceivedFromServer.SendingPlayerAccountID ) {
            for ( int i = 0; i < Instance.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Count; i++ ) {
              QueuedAbilityUse receivedUse = Instance.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse[i];
              if ( receivedUse.MessageID == useReceivedFromServer.MessageID ) {
                Instance.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.RemoveAt( i );
                i--;
              }
            }
          }
        }
          break;
        // Ping responses need no handling here.
        case NetworkMessageType.C_PingResponse:
          break;
        case NetworkMessageType.C_ChatMessage:
          // The chat payload is the sender ID then the text, as the server writes it under
          // S_ChatMessage.
          using ( ZenmevelDeserializationBuffer buffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer() ) {
            buffer.ClearAndSwitchTo( Message );
            AddIngameChatMessageRaw( buffer );
          }
          break;
        case NetworkMessageType.C_NotifyOfServerHadFatalError:
          // Only sets a flag recording that the server had a fatal error.
          Instance.HasLoggedServerUnhandledException = true;
          break;
        // Server-bound and inventory types are not handled on the client and are logged like
        // unknown types.
        case NetworkMessageType.S_SendCredentials:
        case NetworkMessageType.S_RequestAbilityUse:
        case NetworkMessageType.S_SendUpdateOnLocalClientPlayerEntity:
        case NetworkMessageType.S_RequestInventoryAction:
        case NetworkMessageType.C_NotifyOfInventoryAction:
        default:
          Configuration.WriteToErrorFile( "ClientReceivingData.txt", "Unknown client message type", Type + "|" + Message );
          break;
      }
    } catch ( Exception e ) {
      // The error log includes the message type and the payload, decompressed if it was not empty.
      Configuration.WriteToErrorFile( "ClientReceivingData.txt", "Client Receiving Data:" + Type, Message + "\n\n" + e.ToString() );
    }
  }

  /// <summary>
  /// Sends the chosen pair as S_SendCredentials, which the server reads as customer ID then
  /// username. The chosen username is saved to settings only when the pair belongs to the local
  /// customer ID. The method always returns true.
  /// </summary>
  static bool DoActualSendCredentialsToServer( Pair<int, string> IDUsernamePair ) {
    string finalString;
    using ( ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer() ) {
      if ( IDUsernamePair.LeftItem == Instance.LocalCustomerID )
        Instance.GameSettings.UsernameCurrentlyInUse = IDUsernamePair.RightItem;
      buffer.Add( IDUsernamePair.LeftItem ); buffer.AddDelimiterAnd( IDUsernamePair.RightItem );
      finalString = buffer.ToString();
    }
    NetworkClientWrapper.Instance.SendMessageToServer( NetworkMessageType.S_SendCredentials, finalString );
    return true;
  }

  #endregion Multiplayer stuff

  /// <summary>
  /// Clears the running game, returns to the start status and leaves client mode, shuts down both
  /// the client and server wrappers, and finally queues the menu-background cross-chunk effect. A
  /// single-player or server process keeps its process mode.
  /// </summary>
  public static void QuitGameAndTransitionToMainMenu() {
    Instance.ClearAllTraceOfExistingGame();
    Instance.SetRunStatus( RunStatus.GameStart );
    if ( Instance.ProcessMode == ProcessMode.MultiplayerClient )
      Instance.SetProcessMode( ProcessMode.SinglePlayer );
    MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;

    NetworkClientWrapper.Instance.ShutDown( false );
    NetworkServerWrapper.Instance.ShutDown( false );
    
    //quickly play the preexisting effect from this chunk to switch back to the menu background
    Instance.QueuedCrossChunkEffects.Add( new CrossChunkEffect( Instance.MenuBackgroundChunk, false ) );
  }

	#region Chat window business

  /// <summary>
  /// Reads a chat buffer laid out as sender account ID then text, the layout written by the server
  /// and received under C_ChatMessage.
  /// </summary>
  public void AddIngameChatMessageRaw( ZenmevelDeserializationBuffer InputBuffer ) {
    int fromPlayerAccountID = InputBuffer.ReadInt32();
    string chatMessage = InputBuffer.ReadString();

    AddIngameChatMessageRaw( fromPlayerAccountID, chatMessage );
  }

  
  /// <summary>
  /// Nothing is shown without a renderer or while at the start status. The ID -57 is labelled with
  /// the localized "ServerConsole" name, and an ID with no known account shows "?".
  /// </summary>
  private void AddIngameChatMessageRaw( int FromPlayerAccountID, string ChatMessage ) {
    if ( renderer == null || RunStatus == RunStatus.GameStart )
      return;
    PlayerAccount playerAccount = World.Instance.GetPlayerAccountByPrimaryID( FromPlayerAccountID );
    string playerName;
    if ( FromPlayerAccountID == -57 )
      playerName = Language.Current.GetValue( "ServerConsole" );
    else
      playerName = playerAccount == null ? "?" : playerAccount.GetNameForShowingToOtherPlayers();

    // The bracketed color tags make the time gray, the name green and the text white. The line
    // stays on screen for 30 seconds.
    string message = "[#999999]" + Configuration.ToTimeWithSecondsString( DateTime.Now ) + " [#26ff26]" + playerName + ": [#ffffff]" + ChatMessage;
    TextLine line = new TextLine( message, BitmapFontType.SommetLight, 14f, ColorMath.White );
    line.IsDisplayUntilSet = true;
    line.DisplayUntil = DateTime.Now.AddSeconds( 30 );
    ZenmevelGUIManager.Instance.AddLocalMessage( line );
  }
  #endregion
}
