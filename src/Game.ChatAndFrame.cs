/*
 * Routes in-game chat and admin commands, steps multi-stage processes such as game init, batches
 * incoming damage reports and drives the per-frame non-sim animation update.
 * ComposeAndSendIngameChat packs chat text as a sender ID plus a string. SendIngameChat forwards
 * that to the server on clients; on a server or in single player it unpacks it, runs a cmd:
 * command or shows the text, and a server then rebroadcasts plain chat. Command replies go through
 * IfServerThenSendStringAsChatMessageToPlayer. Damage entries are found or created per source and
 * flushed as messages by ProcessDamageResults, which UpdateNonFixedAnimations calls every frame
 * along with the cross-chunk effect update.
 */
using System.Collections.Generic;
using Zenmevel.Universal;
using Path=System.IO.Path;

/// <summary>
/// Overall sim manager.
/// </summary>
public partial class Game 
{
    /// <summary>
    /// Handles a packed chat message (sender ID, then text) according to the process mode. Clients
    /// only forward it, while single player and servers interpret it here. On a server, plain chat
    /// is shown locally and then rebroadcast to every player using the original buffer; command
    /// lines are never rebroadcast.
    /// </summary>
    public void SendIngameChat(ZenmevelSerializationBuffer Buffer)
    {
        switch(this.ProcessMode)
        {
            case ProcessMode.SinglePlayer:
            case ProcessMode.MultiplayerServer:
                bool commandHandled = false;
                // The temporary buffer is shared, so it is released in the finally block even if
                // parsing throws. The reads below must follow the order in which the text was
                // written: an Int32 sender ID, then the string.
                ZenmevelDeserializationBuffer deBuffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
                try
                {
                    // Reads back the buffer's serialized text, so the server parses exactly what
                    // was packed, the same form a client sends.
                    deBuffer.ClearAndSwitchTo(Buffer.ToString());
                    // This ID is used both to look up the account issuing a command and as the
                    // author of plain chat.
                    int CustomerToWhomThisIsSentSoWeCanShowTheirRealName = deBuffer.ReadInt32();
                    string chat = deBuffer.ReadString();
                    string cmdPrefix = "cmd:";
                    // Any text starting with the case-sensitive prefix cmd: counts as a command
                    // and is marked handled. An unknown or rejected command is therefore neither
                    // shown nor broadcast.
                    if (chat.StartsWith(cmdPrefix))
                    {
                        commandHandled = true;
                        PlayerAccount targetPlayerAccount = World.Instance.GetPlayerAccountByPrimaryID(CustomerToWhomThisIsSentSoWeCanShowTheirRealName);
                        // This break leaves the whole ProcessMode switch, not just this block. For
                        // an unknown or disconnected sender no reply is sent, and the finally
                        // block still releases the buffer.
                        if (targetPlayerAccount == null || !targetPlayerAccount.IsConnected)
                            break;
                        //removes "cmd:" prefix
                        string command = chat.Substring(cmdPrefix.Length);
                        // Splitting on single spaces leaves empty pieces where spaces repeat, and
                        // those are dropped. Example: cmd:ban_player  12 splits into ban_player,
                        // an empty piece and 12, so the parameters become ban_player and 12.
                        string[] splitText = command.Split(' ');
                        List<string> parameters = new List<string>();
                        for (int i = 0; i < splitText.Length; i++)
                        {
                            // Trim strips other whitespace, such as tabs or a newline, left around
                            // a word, since the split was on spaces only.
                            splitText[i] = splitText[i].Trim();
                            if (splitText[i].Length > 0)
                                parameters.Add(splitText[i]);
                        }
                        // A bare cmd: with no words is still consumed as a command and does
                        // nothing.
                        if (parameters.Count > 0)
                        {
                            string commandName = parameters[0];
                            AdminCommandType adminCommandType = AdminCommandType.None;
                            // Compares the first word against every enum name from None up to
                            // Length, exactly and case-sensitively. A word that matches nothing
                            // leaves None, which no case below handles, so the command is silently
                            // ignored.
                            for (AdminCommandType e = AdminCommandType.None; e < AdminCommandType.Length; e++)
                            {
                                if (commandName.Equals(e.ToString()))
                                {
                                    adminCommandType = e;
                                    break;
                                }
                            }
                            switch (adminCommandType)
                            {
                                // The checks run in order: missing password word, empty configured
                                // password, wrong password, already an admin. Rights are granted
                                // only when all of them pass.
                                case AdminCommandType.claim_admin_rights:
                                    if (!(parameters.Count > 1))
                                        IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_claim_admin_rights_Failure_PasswordParameterMissing"));
                                    else if (Instance.GameSettings.AdminPassword == "")
                                        IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_claim_admin_rights_Failure_PasswordHasNotBeenSet"));
                                    else if(Instance.GameSettings.AdminPassword != parameters[1])
                                        IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_claim_admin_rights_Failure_PasswordWrong"));
                                    else if (targetPlayerAccount.HasAdminRights)
                                        IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_claim_admin_rights_Failure_AlreadyHadRights"));
                                    else
                                    {
                                        // Rights go to the sender's own account, and every
                                        // admin-only command below checks this flag.
                                        targetPlayerAccount.HasAdminRights = true;
                                        IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_claim_admin_rights_Success"));
                                    }
                                    break;
                                // Releasing rights needs no password; it only checks that the
                                // sender currently has rights.
                                case AdminCommandType.release_admin_rights:
                                    if (!targetPlayerAccount.HasAdminRights)
                                        IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_release_admin_rights_Failure_AlreadyDidNotHaveRights"));
                                    else
                                    {
                                        targetPlayerAccount.HasAdminRights = false;
                                        IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_release_admin_rights_Success"));
                                    }
                                    break;
                                // These per-player commands share one path. The sender must be an
                                // admin, a second word must be present and parse as an integer
                                // player primary-key ID, and that account must exist before the
                                // command-specific switch runs. Reply keys are built from the enum
                                // name; for example, ban_player with no target looks up
                                // CmdResponse_ban_player_Failure_TargetParameterMissing.
                                case AdminCommandType.kick_player:
                                case AdminCommandType.ban_player:
                                case AdminCommandType.unban_player:
                                case AdminCommandType.grant_player_guardian_scroll_permission:
                                case AdminCommandType.revoke_player_guardian_scroll_permission:
                                case AdminCommandType.grant_player_glyph_transplant_permission:
                                case AdminCommandType.revoke_player_glyph_transplant_permission:
                                case AdminCommandType.grant_player_increase_cp_permission:
                                case AdminCommandType.revoke_player_increase_cp_permission:
                                case AdminCommandType.grant_player_change_difficulty_permission:
                                case AdminCommandType.revoke_player_change_difficulty_permission:
                                    if (!targetPlayerAccount.HasAdminRights)
                                        IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_NoAdminRights"));
                                    else if (!(parameters.Count > 1))
                                        IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_TargetParameterMissing"));
                                    else
                                    {
                                        int targetPlayerPrimaryKeyID;
                                        // The target is named by player primary-key ID, as in
                                        // kick_player 12; a word such as 12a is rejected here.
                                        if (!int.TryParse(parameters[1], out targetPlayerPrimaryKeyID))
                                            IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_TargetParameterNotInteger"));
                                        else
                                        {
                                            // Kicking is refused in single player. This break
                                            // exits the command switch, which skips the account
                                            // lookup and the success reply.
                                            if(adminCommandType == AdminCommandType.kick_player)
                                                if (Instance.ProcessMode == ProcessMode.SinglePlayer)
                                                {
                                                    IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_ProcessModeIsSinglePlayer"));
                                                    break;
                                                }
                                            // The account is looked up whether or not it is
                                            // connected, so ban, unban and permission changes also
                                            // apply to offline accounts.
                                            PlayerAccount playerAccount = World.Instance.GetPlayerAccountByPrimaryID(targetPlayerPrimaryKeyID);
                                            if (playerAccount == null)
                                                IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_TargetPlayerAccountDoesNotExist"));
                                            else
                                            {
                                                // Each branch sets this flag once it has sent its
                                                // own failure reply. The shared success reply below
                                                // is therefore sent only when the change was
                                                // actually made.
                                                bool doNotContinuePastThis = false;
                                                switch (adminCommandType)
                                                {
                                                    case AdminCommandType.kick_player:
                                                        // Kicking requires the target to be connected.
                                                        // Banning below kicks only a connected target and
                                                        // otherwise just records the ban.
                                                        if (!playerAccount.IsConnected)
                                                        {
                                                            IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_TargetPlayerAccountIsNotConnected"));
                                                            doNotContinuePastThis = true;
                                                        }
                                                        else
                                                            playerAccount.KickPlayer();
                                                        break;
                                                    case AdminCommandType.ban_player:
                                                        // A ban is refused when the customer ID is already
                                                        // banned, equals -1, or equals the local customer
                                                        // ID. Otherwise a connected target is kicked first,
                                                        // and the customer ID, not the player ID, is added
                                                        // to the ban list.
                                                        if (World.Instance.BannedCustomerIDs.Contains(playerAccount.CustomerID))
                                                        {
                                                            IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_TargetPlayerAccountOwnerIsAlreadyBanned"));
                                                            doNotContinuePastThis = true;
                                                        }
                                                        else if (playerAccount.CustomerID == -1)
                                                        {
                                                            IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_TargetPlayerAccountOwnerIsInTrialMode"));
                                                            doNotContinuePastThis = true;
                                                        }
                                                        else if (playerAccount.CustomerID == Instance.LocalCustomerID)
                                                        {
                                                            IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_TargetPlayerAccountOwnerIsRunningWorld"));
                                                            doNotContinuePastThis = true;
                                                        }
                                                        else 
                                                        {
                                                            if (playerAccount.IsConnected)
                                                                playerAccount.KickPlayer();
                                                            World.Instance.BannedCustomerIDs.Add(playerAccount.CustomerID);
                                                        }
                                                        break;
                                                    case AdminCommandType.unban_player:
                                                        // Unban removes the customer ID of the named player
                                                        // account, so the target is given by player ID even
                                                        // though bans are stored by customer ID.
                                                        if (!World.Instance.BannedCustomerIDs.Contains(playerAccount.CustomerID))
                                                        {
                                                            IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_TargetPlayerAccountOwnerIsAlreadyNotBanned"));
                                                            doNotContinuePastThis = true;
                                                        }
                                                        else
                                                            World.Instance.BannedCustomerIDs.Remove(playerAccount.CustomerID);
                                                        break;
                                                    // The grant and revoke pairs below all follow one
                                                    // pattern. If the flag already has the requested
                                                    // value, they reply AlreadyInTargetState and skip
                                                    // the success reply; otherwise they set the flag.
                                                    case AdminCommandType.grant_player_guardian_scroll_permission:
                                                        if (playerAccount.HasSpecificallyBeenGivenGuardianScrollPermission)
                                                        {
                                                            IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_TargetPlayerAccountAlreadyInTargetState"));
                                                            doNotContinuePastThis = true;
                                                        }
                                                        else
                                                            playerAccount.HasSpecificallyBeenGivenGuardianScrollPermission = true;
                                                        break;
                                                    case AdminCommandType.revoke_player_guardian_scroll_permission:
                                                        if (!playerAccount.HasSpecificallyBeenGivenGuardianScrollPermission)
                                                        {
                                                            IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_TargetPlayerAccountAlreadyInTargetState"));
                                                            doNotContinuePastThis = true;
                                                        }
                                                        else
                                                            playerAccount.HasSpecificallyBeenGivenGuardianScrollPermission = false;
                                                        break;
                                                    case AdminCommandType.grant_player_glyph_transplant_permission:
                                                        if (playerAccount.HasSpecificallyBeenGivenGlyphTransplantPermission)
                                                        {
                                                            IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_TargetPlayerAccountAlreadyInTargetState"));
                                                            doNotContinuePastThis = true;
                                                        }
                                                        else
                                                            playerAccount.HasSpecificallyBeenGivenGlyphTransplantPermission = true;
                                                        break;
                                                    case AdminCommandType.revoke_player_glyph_transplant_permission:
                                                        if (!playerAccount.HasSpecificallyBeenGivenGlyphTransplantPermission)
                                                        {
                                                            IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_TargetPlayerAccountAlreadyInTargetState"));
                                                            doNotContinuePastThis = true;
                                                        }
                                                        else
                                                            playerAccount.HasSpecificallyBeenGivenGlyphTransplantPermission = false;
                                                        break;
                                                    case AdminCommandType.grant_player_increase_cp_permission:
                                                        if (playerAccount.HasSpecificallyBeenGivenIncreaseCPPermission)
                                                        {
                                                            IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_TargetPlayerAccountAlreadyInTargetState"));
                                                            doNotContinuePastThis = true;
                                                        }
                                                        else
                                                            playerAccount.HasSpecificallyBeenGivenIncreaseCPPermission = true;
                                                        break;
                                                    case AdminCommandType.revoke_player_increase_cp_permission:
                                                        if (!playerAccount.HasSpecificallyBeenGivenIncreaseCPPermission)
                                                        {
                                                            IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_TargetPlayerAccountAlreadyInTargetState"));
                                                            doNotContinuePastThis = true;
                                                        }
                                                        else
                                                            playerAccount.HasSpecificallyBeenGivenIncreaseCPPermission = false;
                                                        break;
                                                    case AdminCommandType.grant_player_change_difficulty_permission:
                                                        if (playerAccount.HasSpecificallyBeenGivenChangeDifficultyPermission)
                                                        {
                                                            IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_TargetPlayerAccountAlreadyInTargetState"));
                                                            doNotContinuePastThis = true;
                                                        }
                                                        else
                                                            playerAccount.HasSpecificallyBeenGivenChangeDifficultyPermission = true;
                                                        break;
                                                    case AdminCommandType.revoke_player_change_difficulty_permission:
                                                        if (!playerAccount.HasSpecificallyBeenGivenChangeDifficultyPermission)
                                                        {
                                                            IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_TargetPlayerAccountAlreadyInTargetState"));
                                                            doNotContinuePastThis = true;
                                                        }
                                                        else
                                                            playerAccount.HasSpecificallyBeenGivenChangeDifficultyPermission = false;
                                                        break;
                                                }
                                                // One success reply serves every per-player command,
                                                // keyed by the enum name, for example
                                                // CmdResponse_unban_player_Success.
                                                if (!doNotContinuePastThis)
                                                    IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Success"));
                                            }
                                        }
                                    }
                                    break;
                                // Default-permission commands take a second word that must parse
                                // as exactly 0 or 1, mapped to false or true. For example,
                                // set_default_player_increase_cp_permission 1 turns the world
                                // default on, while 2 or yes gets the NotZeroOrOne reply.
                                case AdminCommandType.set_default_player_guardian_scroll_permission:
                                case AdminCommandType.set_default_player_glyph_transplant_permission:
                                case AdminCommandType.set_default_player_increase_cp_permission:
                                case AdminCommandType.set_default_player_change_difficulty_permission:
                                    if (!targetPlayerAccount.HasAdminRights)
                                        IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_NoAdminRights"));
                                    else if (!(parameters.Count > 1))
                                        IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_ParameterMissing"));
                                    else
                                    {
                                        int value;
                                        if (!int.TryParse(parameters[1], out value) || (value != 0 && value != 1))
                                            IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_TargetParameterNotZeroOrOne"));
                                        else
                                        {
                                            bool boolValue = (value == 1);
                                            bool doNotContinuePastThis = false;
                                            // As with the per-player flags, a value equal to the
                                            // current world default is reported as already in
                                            // target state and skips the success reply.
                                            switch (adminCommandType)
                                            {
                                                case AdminCommandType.set_default_player_guardian_scroll_permission:
                                                    if (World.Instance.DefaultUseGuardianScrollPermission == boolValue)
                                                    {
                                                        IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_TargetFlagAlreadyInTargetState"));
                                                        doNotContinuePastThis = true;
                                                    }
                                                    else
                                                        World.Instance.DefaultUseGuardianScrollPermission = boolValue;
                                                    break;
                                                case AdminCommandType.set_default_player_glyph_transplant_permission:
                                                    if (World.Instance.DefaultUseGlyphTransplantPermission == boolValue)
                                                    {
                                                        IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_TargetFlagAlreadyInTargetState"));
                                                        doNotContinuePastThis = true;
                                                    }
                                                    else
                                                        World.Instance.DefaultUseGlyphTransplantPermission = boolValue;
                                                    break;
                                                case AdminCommandType.set_default_player_increase_cp_permission:
                                                    if (World.Instance.DefaultIncreaseCPPermission == boolValue)
                                                    {
                                                        IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_TargetFlagAlreadyInTargetState"));
                                                        doNotContinuePastThis = true;
                                                    }
                                                    else
                                                        World.Instance.DefaultIncreaseCPPermission = boolValue;
                                                    break;
                                                case AdminCommandType.set_default_player_change_difficulty_permission:
                                                    if (World.Instance.DefaultChangeDifficultyPermission == boolValue)
                                                    {
                                                        IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Failure_TargetFlagAlreadyInTargetState"));
                                                        doNotContinuePastThis = true;
                                                    }
                                                    else
                                                        World.Instance.DefaultChangeDifficultyPermission = boolValue;
                                                    break;
                                            }
                                            if (!doNotContinuePastThis)
                                                IfServerThenSendStringAsChatMessageToPlayer(targetPlayerAccount, Language.Current.GetValue("CmdResponse_" + adminCommandType.ToString() + "_Success"));
                                        }
                                    }
                                    break;
                                // Acts only in single player and needs no admin rights. It clears
                                // the recorded Steam achievements and the StatisticSet
                                // achievements, replaces all-time statistics with a new set and
                                // saves the settings. No reply is sent, and in multiplayer the
                                // command does nothing.
                                case AdminCommandType.reset_all_achievements:
                                    if (Instance.ProcessMode == ProcessMode.SinglePlayer)
                                    {
                                        Instance.GameSettings.CompletedAchievementsSteam.Clear();
                                        StatisticSet.ClearAllAchievements();
                                        Instance.GameSettings.AllTimeStatistics = new StatisticSet(true);
                                        Instance.GameSettings.SaveToDisk();
                                    }
                                    break;
                            }    
                        }
                    }
                    else
                        AddIngameChatMessageRaw(CustomerToWhomThisIsSentSoWeCanShowTheirRealName, chat);
                }
                finally
                {
                    // Runs on every path, including the early breaks above, so the shared
                    // deserialization buffer is always returned.
                    ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
                }
                // Only a server relays plain chat, sending the original buffer to all players as
                // C_ChatMessage. Single player shows it only through the local add above.
                if(this.ProcessMode == ProcessMode.MultiplayerServer && !commandHandled)
                    World.Instance.ServerOnlySendToAllPlayers(NetworkMessageType.C_ChatMessage, Buffer);
                break;
            case ProcessMode.MultiplayerClient:
                // Clients do no parsing or command handling; they send the serialized text to the
                // server as S_ChatMessage.
                NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_ChatMessage, Buffer.ToString());
                break;
        }
    }
    /// <summary>
    /// Sends a reply to one player. On a server it goes out as a C_ChatMessage packed like normal
    /// chat with sender ID -57; in single player it goes straight into local chat with the same ID;
    /// on a client nothing happens.
    /// </summary>
    public static void IfServerThenSendStringAsChatMessageToPlayer(PlayerAccount playerAccount, string Message)
    {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
        {
            // The static buffer is reused across calls and cleared first, so each message starts
            // empty. Its layout of an Int32 followed by a delimiter and the text matches what
            // SendIngameChat reads.
            tempBuffer_IfServerThenSendStringAsChatMessageToPlayer.Clear();
            tempBuffer_IfServerThenSendStringAsChatMessageToPlayer.Add(-57);
            tempBuffer_IfServerThenSendStringAsChatMessageToPlayer.AddDelimiterAnd(Message);
            playerAccount.ServerOnlySendMessageToThisAccount(NetworkMessageType.C_ChatMessage, tempBuffer_IfServerThenSendStringAsChatMessageToPlayer);
        }
        else if (Game.Instance.ProcessMode == ProcessMode.SinglePlayer)
        {
            Game.Instance.AddIngameChatMessageRaw(-57, Message);
        }
    }
    /// <summary>
    /// Composes a chat message from the given text and sends it
    /// </summary>
    public void ComposeAndSendIngameChat(string InputText)
    {
        // Null or empty input sends nothing.
        if (InputText != null && InputText != "")
        {
            ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
            try
            {
                // The sender ID is the local player's primary-key ID only on a non-server process
                // past the start screen. A server, or any process still at GameStart, uses -57
                // instead.
                if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.RunStatus != RunStatus.GameStart)
                    buffer.Add(Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID);
                else
                    buffer.Add(-57);
                // The ID and text are written in the order SendIngameChat reads them back.
                buffer.AddDelimiterAnd(InputText);
                SendIngameChat(buffer);
            }
            finally
            {
                ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
            }
        }
    }

    /// <summary>
    /// Starting while another process is running is refused with a buzz sound and leaves the
    /// running one untouched. A new process starts at step 0 with the GUI record set to None and
    /// -1. ContinueMultiStageProcess therefore will not run step 0 until
    /// SetLastGUIMultiStageProcess has been called.
    /// </summary>
    public void StartMultiStageProcess( MultiStageProcessType Process )
    {
        if (CurrentMultiStageProcess != MultiStageProcessType.None)
        {
            Instance.PlaySound("Buzz", SoundType.Interface);
            return;
        }

        CurrentMultiStageProcess = Process;
        CurrentMultiStageProcessStep = 0;
        LastGUIMultiStageProcess = MultiStageProcessType.None;
        LastGUIMultiStageProcessStep = -1;
    }
    /// <summary>
    /// Resets the process to None and the step to -1, leaving the GUI record as it was.
    /// </summary>
    public void StopMultiStageProcess()
    {
        CurrentMultiStageProcess = MultiStageProcessType.None;
        CurrentMultiStageProcessStep = -1;
    }
    /// <summary>
    /// Runs one step only after SetLastGUIMultiStageProcess has recorded the current process and
    /// step, so every step is followed by a GUI update. Example: after
    /// StartMultiStageProcess(GameInit), step 0 waits for the record GameInit/0, runs and advances
    /// to 1. The next call then returns early until the record becomes GameInit/1.
    /// </summary>
    public void ContinueMultiStageProcess()
    {
        if (LastGUIMultiStageProcess != CurrentMultiStageProcess ||
            LastGUIMultiStageProcessStep != CurrentMultiStageProcessStep)
            return;//make sure the GUI has updated since the last tick

        // GameInit is the only process type handled; any other type throws.
        switch (CurrentMultiStageProcess)
        {
            default:
                throw new System.Exception(CurrentMultiStageProcess + " not defined!");
            case MultiStageProcessType.GameInit :
                // When ContinueInitializeGame returns false, initialization is finished, and the
                // process stops instead of advancing a step.
                if (!this.ContinueInitializeGame())
                    this.StopMultiStageProcess();//we determined we were done
                break;
        }

        // The step advances only while a process is still running, so after a stop it stays at -1.
        if (CurrentMultiStageProcess != MultiStageProcessType.None)
            CurrentMultiStageProcessStep++;

        System.GC.Collect(0);//the init might have finished, or not; just run a light GC either way
    }
    /// <summary>
    /// Records the current process and step as seen by the GUI. ContinueMultiStageProcess waits for
    /// this handshake before each step.
    /// </summary>
    public void SetLastGUIMultiStageProcess()
    {
        LastGUIMultiStageProcess = CurrentMultiStageProcess;
        LastGUIMultiStageProcessStep = CurrentMultiStageProcessStep;
    }

    public void DoFullSync(bool IsForSave, bool IsForDump, bool ShowDialogs, bool SendBeginFromLobby, int JustForPlayerNumber)
    {
    }

    /// <summary>
    /// The master sim frame of the game
    /// </summary>
    public void RunFrame()
    {
        // IsRunningCycle is true only for the span of the RunNextCycle call.
        this.IsRunningCycle = true;

            this.RunNextCycle(true);

        this.IsRunningCycle = false;
    }

    /// <summary>
    /// for definite damage, it's much easier if we just find the existing thing and update it... the initial report will be informative, further ones less so.
    /// </summary>
    public IncomingDamageResult FindOrCreateDamageResultForDefiniteDamage(string DamageSource)
    {
        // Searches linearly for an exact match on the source string. A repeat report from the same
        // source resets the since-last-reported timer, which keeps the entry open, and counts one
        // more source.
        for (int i = 0; i < currentIncomingDamageResultQueue.Count; i++)
        {
            IncomingDamageResult result = currentIncomingDamageResultQueue[i];
            if (result.DamageSource == DamageSource)
            {
                result.GameTimeSinceLastReported = 0.0f;
                result.NumberOfSources++;
                return result;
            }
        }
        // A source not yet in the queue gets a new entry counted as one source.
        IncomingDamageResult ret = new IncomingDamageResult(DamageSource);
        ret.NumberOfSources = 1;
        currentIncomingDamageResultQueue.Add(ret);
        return ret;
    }

    private void ProcessDamageResults()
    {
        // Iterates backwards so that RemoveAt does not skip the entry after a removed one.
        for (int i = currentIncomingDamageResultQueue.Count - 1; i >= 0; i--)
        {
            IncomingDamageResult result = currentIncomingDamageResultQueue[i];
            result.GameTimeSinceFirstReported += Game.Instance.GameDeltaTime;
            result.GameTimeSinceLastReported += Game.Instance.GameDeltaTime;

            // An entry is flushed after 1.5 seconds of game time with no new report, or 5 seconds
            // after its first report even if reports keep coming. Example: a source reporting
            // every second keeps the last-report timer under 1.5, so it is flushed once its
            // first-report timer passes 5 seconds.
            if (result.GameTimeSinceLastReported > 1.5f || result.GameTimeSinceFirstReported > 5.0f)
            {
                // A source reported three times gets " x3" appended to its name in the message.
                if (result.NumberOfSources > 1)
                    result.DamageSource += " x" + result.NumberOfSources;

                string message = "";
                // When a shield absorbed damage, the shown amount is total minus blocked, clamped
                // at zero; for example, 120 total with 150 blocked shows 0.0. The format #,##0.0
                // turns 1234.56 into 1,234.6.
                if (result.DamageBlockedByShield > 0.0f)
                {
                    float TotalDamage = result.TotalDamage - result.DamageBlockedByShield;
                    if (TotalDamage < 0.0f)
                        TotalDamage = 0.0f;

                    message = string.Format(Language.Current.GetValue("DamageFromSourceAndShield"), TotalDamage.ToString("#,##0.0"), result.DamageSource, result.DamageBlockedByShield);
                }
                else
                {
                    message = string.Format(Language.Current.GetValue("DamageFromSource"), result.TotalDamage.ToString("#,##0.0"), result.DamageSource);
                }
                ZenmevelGUIManager.Instance.AddLocalMessage(message, ColorMath.White);

                // A flushed entry leaves the queue, so a later report from the same source starts
                // a new entry with fresh timers.
                currentIncomingDamageResultQueue.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Animates the constituent parts of the game at a sim-independent pace
    /// </summary>
    public void UpdateNonFixedAnimations()
    {
        // Runs every frame regardless of sim pacing. The GUI, fade displays, damage batching,
        // cursors and floating texts update before any of the early returns below, so they never
        // stall.
        ZenmevelGUIManager.Instance.UpdateNonSim();
        NonWindowFadeDisplayTypeData.UpdateAllNonSim();
        this.ProcessDamageResults();

        // Clearing this flag lets UpdateCrossChunkEffects do its work once during this call; any
        // further call in the same frame returns at once.
        this.hasUpdatedCrossChunkEffects = false;

        if (animMouseCursor != null)
            animMouseCursor.UpdateNonSim();
        if (animMouseCursorUnderlay != null)
            animMouseCursorUnderlay.UpdateNonSim();
        if (animMouseCursor2 != null)
            animMouseCursor2.UpdateNonSim();
        // Entries whose UpdateNonSim returns false are removed, and i steps back so the entry
        // shifted into that index is not skipped.
        for (int i = 0; i < HUDNonSimFloatingTexts.Count; i++)
        {
            NonSimFloatingText text = HUDNonSimFloatingTexts[i];
            if (!text.UpdateNonSim())
            {
                HUDNonSimFloatingTexts.RemoveAt(i);
                i--;
            }
        }

        // While the change-username popup is shown, nothing below runs: no cross-chunk effects,
        // world clock, chunk or animator updates.
        if (ChangeUsernamePopup.Instance.ShouldBeDrawnNextGUIFrame)
            return;

        // While the loading window would be shown, non-server processes let a queued cross-chunk
        // effect advance only once it is fading out. They also keep the effect render variables
        // and sky darkness current.
        if (LoadingWindow.Instance.WouldBeShownIfNotBlocked)
        {
            if(Instance.ProcessMode != ProcessMode.MultiplayerServer)
            {
                this.UpdateCrossChunkEffects(true);
                CrossChunkEffect.SetRenderVariablesFromLastCrossChunkEffect();
                Instance.DrawDarknessOverSkyIfNeeded();
            }
        }
        else  if (Instance.ProcessMode == ProcessMode.MultiplayerServer)
        {
            // A server discards all queued cross-chunk effects instead of playing them.
            if (QueuedCrossChunkEffects.Count > 0)
                QueuedCrossChunkEffects.Clear();
        }
        else
        {
            // While images are still loading, a queued effect is held until it fades out, the same
            // as during the loading window.
            if (LoadingImageCount > 0)
                this.UpdateCrossChunkEffects(true);
            else
                this.UpdateCrossChunkEffects(false);
                
            CrossChunkEffect.SetRenderVariablesFromLastCrossChunkEffect();

            // The non-sim cycle counter wraps to 0 after passing 200,000,000, which keeps it well
            // inside int range.
            this.CurrentNonSimCycle++;
            if (this.CurrentNonSimCycle > 200000000)
                this.CurrentNonSimCycle = 0;

            //updated new chunks in memory
            if(Instance.RunStatus == RunStatus.GameStart)
            {
                // On the start screen only the menu background chunk animates; in a game, the HUD,
                // dungeon map and region map animate instead.
                if (this.MenuBackgroundChunk != null)
                    this.MenuBackgroundChunk.UpdateNonSim();
            }
            else
            {
                ChunkNonGUIHUD.UpdateNonSim();
                DungeonMap.Instance.UpdateNonSim();
                RegionMap.Instance.UpdateNonSim();
            }

            //update whether or not the world clock should be running
            if(Instance.RunStatus != RunStatus.GameStart)
            {
                // This counter grows by game time every frame and is never reset in this method.
                // Once it passes 30 seconds, the world clock stops regardless of chunk state.
                Instance.SecondsSinceProcessHasProcessedAnAbilityThatKeepsTheWorldClockGoing += Instance.GameDeltaTime;
                
                bool shouldBeRunning = false;
                if (Instance.ProcessMode == ProcessMode.MultiplayerClient)//all clients assume it is running
                    shouldBeRunning = true;
                else
                {
                    // In single player or on a server, the clock runs if at least one chunk in
                    // memory is neither paused nor halted for lack of living players.
                    for (int i = 0; i < World.Instance.ChunksInMemory.Count; i++)
                    {
                        Chunk ch = World.Instance.ChunksInMemory[i];
                        if (ch.IsChunkSimulationPaused)
                            continue;
                        if (ch.IsChunkSimulationHaltedForNonPlayersDueToNoLivingPlayers)
                            continue;

                        shouldBeRunning = true;
                        break;
                    }
                }

                // Example: with one active chunk and the counter at 12 seconds, the clock runs; at
                // 31 seconds it stops even though a chunk is active.
                Instance.WorldClockShouldBeRunning = shouldBeRunning && Instance.SecondsSinceProcessHasProcessedAnAbilityThatKeepsTheWorldClockGoing <= 30f;
            }

            //get focal chunk
            Chunk focalChunk = this.GetChunkOfAudioVisualRelevance(true);
            // A paused focal chunk ends the frame here, which freezes NonSimTime, the diffuse
            // colors, the jump rotation, and the entity and animator updates below.
            if(focalChunk != null && focalChunk.IsChunkSimulationPaused)
                return;

            // This is set only after the pause check, so it keeps its last value while the focal
            // chunk is paused.
            this.NonSimTime = UnityEngine.Time.time;

            this.CurrentTargetDiffuse.Update();
            this.WorldMapEntityDiffuse.Update();
            this.SeizedDiffuse.Update();
            // Jump rotation advances 600 degrees per second of game time and is wrapped with one
            // subtraction. Example: 350 + 600 × 0.033 = 369.8, which becomes 9.8.
            this.CurrentNonSimJumpRotation += 600f * Instance.GameDeltaTime;
            if (this.CurrentNonSimJumpRotation >= 360f)
                this.CurrentNonSimJumpRotation -= 360f;

            // checkUnloaded is set only when the local player controls an entity that has no
            // current chunk. In that case the block below updates the regions in view and the
            // entities outside chunks.
            bool checkUnloaded = false;
            if (Instance.RunStatus != RunStatus.GameStart)
            {
                //update entities in memory
                if (Instance.LocalPlayerAccount != null && Instance.LocalPlayerAccount.CurrentlyControlledEntity != null)
                {
                    if (LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null)
                        LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.UpdateNonSim();
                    else
                        checkUnloaded = true;
                }
            }
            // Only regions whose world rectangle intersects the world map viewport are animated.
            if (checkUnloaded)
            {
                ZenmevelRectangle worldMapViewport = this.GetWorldMapViewport();
                for (int i = 0; i < World.Instance.AllRegions.Count; i++)
                {
                    Region region = World.Instance.AllRegions[i];
                    if (region.RegionRectangleInWorldCoordinates.IntersectsWith(worldMapViewport))
                        region.UpdateNonSim();
                }

                // Updates every player's controlled entity that is outside any chunk, skipping
                // null account slots and accounts that control no entity.
                for (int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++)
                {
                    PlayerAccount pa = World.Instance.AllPlayerAccounts[i];
                    if (pa == null)
                        continue;
                    if (pa.CurrentlyControlledEntity == null)
                        continue;
                    if (pa.CurrentlyControlledEntity.CurrentChunk == null)
                        pa.CurrentlyControlledEntity.UpdateNonSim(true);                        
                }

                // An NPC is updated here when it is outside any chunk, or when its type has a
                // MonsterScale other than None even while it is inside a chunk.
                for (int i = 0; i < World.Instance.NPCStateDescriptors.Count; i++)
                {
                    NPCStateDescriptor desc = World.Instance.NPCStateDescriptors[i];
                    if (desc.Entity.CurrentChunk == null || 
                        (desc.Entity.TypeData.ActorSubData != null && desc.Entity.TypeData.ActorSubData.MonsterScale != MonsterScale.None)
                         )
                        desc.Entity.UpdateNonSim(true);
                }
            }
            //update other animations
            TileLayerTypeData.UpdateAnimators();
            // These type-level animators run whenever the focal chunk is not paused, including on
            // the start screen.
            InventoryItemTypeData.UpdateAnimators();
            RegionTypeData.UpdateAnimators();
            SkyTypeData.UpdateNonSim(focalChunk);
            GameEntityTypeData.UpdateNonSim();
            if (RegionTypeData.animBlockedByVortexOverlay != null)
                RegionTypeData.animBlockedByVortexOverlay.UpdateNonSim();
            RegionTypeData.UpdateWaterAndWindNonSim();
            if (animGlyphBearer != null)
                animGlyphBearer.UpdateNonSim();
        }
    }

    /// <summary>
    /// Advances only the head of the queue, one effect at a time, at most once per
    /// UpdateNonFixedAnimations call because of hasUpdatedCrossChunkEffects. The static update runs
    /// each time the guard is passed, even when the queue is empty.
    /// </summary>
    public void UpdateCrossChunkEffects(bool MustBeFadingOut)
    {
        if (hasUpdatedCrossChunkEffects)
            return;

        hasUpdatedCrossChunkEffects = true;

        CrossChunkEffect.UpdateStaticNonSim();
        
        if(this.QueuedCrossChunkEffects.Count > 0)
        {
            CrossChunkEffect currentPhosphor = this.QueuedCrossChunkEffects[0];
            // When fading is required, or drawing waits for all assets, an effect that has not
            // started fading out is frozen here, so only fade-outs progress.
            if ((MustBeFadingOut || this.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw) && !currentPhosphor.IsFadingOut)
                return;
            // An effect whose update returns true is finished and removed, and the next one starts
            // on a later call.
            if (currentPhosphor.UpdateNonSim())
                this.QueuedCrossChunkEffects.RemoveAt(0);
        }
    }
}
