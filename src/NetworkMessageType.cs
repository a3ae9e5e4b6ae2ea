using Lidgren.Network;
/// <summary>
/// These values go over the wire as a single byte, so host, server and clients must all share this
/// exact ordering. There is room for at most 256 codes.
/// </summary>
public enum NetworkMessageType : byte
{
    /// <summary>
    /// Zero, so a message type that was never set reads as None.
    /// </summary>
    None,

    /// <summary>
    /// When a client sends a new or different name to the server
    /// </summary>
    C_LobbyPlayerNameCheck,

    /// <summary>
    /// This lets all players know that a new player has arrived and they may want to say hello
    /// </summary>
    S_LobbyPlayerConnecting,

    /// <summary>
    /// When the server has successfully seen the player and assigned it a number
    /// </summary>
    C_LobbyPlayerNumberAssigned,
    
    /// <summary>
    /// When the client tries to connect but there's no room for it
    /// </summary>
    C_LobbyGameIsFull,

    /// <summary>
    /// Used when a client connects to send it data about an existing player in the pre game lobby
    /// </summary>
    S_LobbyPlayerInit,
    
    /// <summary>
    /// When a player changes its readiness or other aspects
    /// </summary>
    C_LobbyPlayerUpdate,
    
    /// <summary>
    /// When a player changes thier readiness or other aspects to everyone EXCEPT the one who made the change
    /// </summary>
    S_LobbyPlayerUpdate,

    /// <summary>
    /// This happens when someone changes the map. This is centralized at the server because peer to peer lobby updates were missing some of the time
    /// </summary>
    C_LobbyMapUpdate,

    /// <summary>
    /// Gives the server a chat message to send out to all players
    /// </summary>
    S_LobbyChatMessage,

    /// <summary>
    /// Sends a chat message to the server before seending it back out. This message is a chat message when in the menue
    /// </summary>
    C_LobbyChatMessage,

    /// <summary>
    /// Check that the client version matches that of the server
    /// </summary>
    C_LobbyVersionCheck,

    /// <summary>
    /// A lobby previewer needs to request all planet control for planets, so it can know which players are in control of what preview
    /// </summary>
    S_LobbyQueryAllPlanetControl,

    /// <summary>
    /// The message hoster asks to start
    /// </summary>
    C_BeginGameFromLobby,

    /// <summary>
    /// Tells the server that this player owns new planets
    /// </summary>
    C_LobbyPlanetControlChange,

    /// <summary>
    /// Host is sending new BasePlanetController references
    /// </summary>
    S_PlanetControlChangeRequest,

    /// <summary>
    /// Value 16.
    /// </summary>
    C_ForceDisconnect,

    /// <summary>
    /// A server has discovered a reconnecting client and tried to refresh them
    /// </summary>
    C_ReconnectPlayer,

    /// <summary>
    /// When a host discovers that it's asking a dedicated server to sync because there was a connection issue
    /// </summary>
    S_RequestFullSync,

    /// <summary>
    /// Host is asking the server to clear the game if the game says that will happen
    /// </summary>
    C_ClearEntireGame,

    /// <summary>
    /// Host is telling the server about the planet so that the server can save it and send it back later
    /// </summary>
    C_SyncPlanet,

    /// <summary>
    /// Host is sending foreground obejcts over after a planet is sent
    /// </summary>
    C_SyncForegroundObjects,

    /// <summary>
    /// Sends character sheets to the server
    /// </summary>
    C_SyncPlayer,

    /// <summary>
    /// Host says all data has been sent
    /// </summary>
    C_SyncComplete,

    /// <summary>
    /// The host is beginning to send data to the client and informs it to save connection details
    /// </summary>
    S_RememberPlayerConnection,

    /// <summary>
    /// When a player is done with their physics updates they send out the timer value
    /// </summary>
    C_TurnTimer,

    /// <summary>
    /// The server or some client gets told to start
    /// </summary>
    S_TurnStarting,

    /// <summary>
    /// This tells the host that some client is ready
    /// </summary>
    C_LobbyReadinessUpdate,

    /// <summary>
    /// This tells the players if the host has released the map which means players can start
    /// </summary>
    S_LobbyReadinessUpdate,

    /// <summary>
    /// The player clicked on the unpause button and is telling eveyrbody
    /// </summary>
    S_ReportPause,

    /// <summary>
    /// The player clicked on the pause button and is telling eveyrbody
    /// </summary>
    C_ReportPause,

    /// <summary>
    /// When the server gets a request to share the message it does
    /// </summary>
    S_ChatMessage,

    /// <summary>
    /// The client gets a message and sends it to the server so it can share it
    /// </summary>
    C_ChatMessage,

    /// <summary>
    /// When a player wants to choose new game options
    /// </summary>
    C_LobbyGameOptionsUpdate,

    /// <summary>
    /// The turn is starting, this should be very small and so you can predict at what time each player will recieve this
    /// </summary>
    C_FullSync,

    /// <summary>
    /// The client thinks they are falling way behind, so they ask for less game time
    /// </summary>
    S_RequestSpeedChange,

    /// <summary>
    /// Client doesn't need the ping
    /// </summary>
    C_Unused,

    /// <summary>
    /// Client doesn't need the response
    /// </summary>
    C_PingResponse,

    /// <summary>
    /// The host has started the game and wants to tell the server that it is starting
    /// </summary>
    C_PreSync,

    /// <summary>
    /// The host is not ready, so it tells the server it made a god decision so it must wait some more
    /// </summary>
    C_GameBeingGeneratedByHost = 40,

    /// <summary>
    /// The server is sending clients a load progress update on the host
    /// </summary>
    S_LoadProgress,

    /// <summary>
    /// The host is sending clients data
    /// </summary>
    C_LoadProgress,

    /// <summary>
    /// Host is giving legacy journal entries to save
    /// </summary>
    C_SyncLegacyJournalEntry,

    /// <summary>
    /// When a host wants to send options when it is ready
    /// </summary>
    C_SyncOptions,

    /// <summary>
    /// No summary is given here. Its value follows from its position after C_SyncOptions.
    /// </summary>
    S_LobbyQueryAllData,

    /// <summary>
    /// Host is giving journal entries to save
    /// </summary>
    C_SyncJournalEntry,

    /// <summary>
    /// Host is giving state variables to save
    /// </summary>
    C_SyncGalaxyWideStateVariables,

    /// <summary>
    /// Values 48, 49 and 50 in order. The S_ and C_ prefixes follow the same naming scheme as the
    /// rest of this enum.
    /// </summary>
    C_RequestCredentials,
    S_SendCredentials,
    C_SendWorldData,

    /// <summary>
    /// When a user activates one of thier abilities
    /// </summary>
    S_RequestAbilityUse,

    /// <summary>
    /// When someone else sees a player use an ability, they inform the server so it can inform other players
    /// </summary>
    C_NotifyOfAbilityUse,

    /// <summary>
    /// When a character is summoned to the world
    /// </summary>
    C_SendEntityUpdates,

    /// <summary>
    /// When a user windows out of its inventory and such, this is so users know to update thier inventory UIs
    /// </summary>
    S_RequestInventoryAction,

    /// <summary>
    /// When someone else sees a player use an ability, they inform the server so it can inform other players
    /// </summary>
    C_NotifyOfInventoryAction,

    /// <summary>
    /// A player joins the game for the first time, they need to be announced
    /// </summary>
    C_NotifyOfNewPlayerAccount,

    /// <summary>
    /// A player is taking control of an NPC who was filled in after everyone left, so the joining player can become an NPC
    /// </summary>
    C_NotifyOfPlayerAccountTakingControlOfBrandNewEntity,

    /// <summary>
    /// A player cannot join because another player is already using thier account. This doesn't stop two clients from working together but
    /// Doesn't let different copies of the same player have different achievments
    /// </summary>
    C_NotifyOfRefusedLoginDueToPlayerAccountAlreadyInUse,

    /// <summary>
    /// When something changes on the player's side which affects other clients such as inventory
    /// </summary>
    S_SendUpdateOnLocalClientPlayerEntity,
    /// <summary>
    /// A client is not the right version
    /// </summary>
    C_NotifyOfRefusedLoginDueToVersionMismatch,

    C_NotifyOfRefusedLoginDueToLackOfRoom,
    C_NotifyOfAdminKick,
    C_NotifyOfRefusedLoginDueToBan,
    C_NotifyOfRefusedLoginDueToTrialPlayer,

    /// <summary>
    /// When the server has experieneced a fatal error. Note that there are only like 4 fatal checks in network code
    /// Most problems can be watched with the admin inputs
    /// </summary>
    C_NotifyOfServerHadFatalError,

    C_ReceiveRequestForCustomerID,
    S_ReceiveCustomerID,
}
