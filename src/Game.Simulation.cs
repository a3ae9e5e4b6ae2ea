/*
 * Runs the per-frame work of the game outside of drawing. UpdateStreaming limits how many image
 * downloads run at once, picks and rotates background music, keeps the ambient loop in step with
 * the current chunk, and drives update downloads. RunNextCycle gates ProcessSimStep, which gathers
 * the chunks to simulate, runs queued ability uses, advances the world clock, pushes network
 * updates, and then either saves to disk or, on a multiplayer client, drops every chunk except the
 * active one. UpdateDisplay first resets render state through IncrementDrawCycle, then draws sky,
 * game, debug and version text, line batches and GUI, in that order. The shared state includes
 * LoadingGameImages, queuedAbilityUses, QueuedCrossChunkEffects and drawCycleNonSim.
 */
using System;
using System.Collections.Generic;
using Lidgren.Network;
using System.Linq;
using UnityEngine;

public partial class Game
{
    /// <summary>
    /// Works from a budget of concurrent downloads (remainingWWWs) and makes two passes over
    /// LoadingGameImages. The first pass charges the budget for items already loading and counts
    /// high-priority items that are still waiting. The second pass starts new loads while budget
    /// remains. While any high-priority item waits, it starts only high-priority ones. Example:
    /// budget 4, one item loading and two high-priority items waiting gives 3 left and a waiting
    /// count of 2. Starting both drops the count to 0, so one normal item met later in the loop may
    /// take the last slot.
    /// </summary>
    public void UpdateStreaming()
    {
        int highPriorityItemsFound = 0;
        int highPriorityItemsEncountered = 0;
        // Four is the default budget; the Windows platforms listed below raise it to
        // MAX_INPROGRESS_WWW.
        int remainingWWWs = 4;
        switch (Application.platform)
        {
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsWebPlayer:
            case RuntimePlatform.WindowsEditor:
                remainingWWWs = MAX_INPROGRESS_WWW;
                break;
            default:
                break;
        }
        // A zero budget here, together with the same check on the block below, means no image is
        // started or cleared while the first queued cross-chunk effect is fading out.
        if ( this.IsCrossChunkEffectExit )
            remainingWWWs = 0; //no streaming in the middle of an effect! It just ruins it.


        // Finished keys are collected into this reused list and removed only after the loop,
        // because a Dictionary cannot be modified while a foreach is enumerating it.
        this.WorkingStringItemsToRemove.Clear();
        // The count is rebuilt from scratch on every call rather than kept incrementally.
        this.LoadingImageCount = 0;
        if ( this.LoadingGameImages.Count > 0 && !this.IsCrossChunkEffectExit )
        {
            foreach ( KeyValuePair<string, GameImage> pair in Game.Instance.LoadingGameImages )
            {
                if ( pair.Value.IsHighPriorityLoad )
                    highPriorityItemsFound++;
                // Loads already in flight use up budget before anything new is considered.
                if ( pair.Value.IsCurrentlyLoading )
                {
                    this.LoadingImageCount++;
                    remainingWWWs--;
                }
                else
                    if ( pair.Value.IsHighPriorityLoad )
                        highPriorityItemsEncountered++;
            }
            foreach ( KeyValuePair<string, GameImage> pair in Game.Instance.LoadingGameImages )
            {
				// An item that is loading, or for which CheckLoad reports true, is never started
				// again. Only items whose CheckLoad returns true are queued for removal.
				if ( pair.Value.IsCurrentlyLoading || pair.Value.CheckLoad() )
				{
					if ( pair.Value.CheckLoad() )
						this.WorkingStringItemsToRemove.Add( pair.Key );
				}
				else if ( remainingWWWs > 0 && ( highPriorityItemsEncountered <= 0 || pair.Value.IsHighPriorityLoad ) )
				{
					// The budget and counters change only when StartLoading succeeds, so a failed
					// start leaves the slot for a later item in the same pass.
					if ( pair.Value.StartLoading() )
					{
						remainingWWWs--;
						this.LoadingImageCount++;
						if ( pair.Value.IsHighPriorityLoad )
							highPriorityItemsEncountered--;
					}
				}
            }
        }

        // Removal happens here, after enumeration has ended. The ContainsKey guard makes a key
        // listed twice harmless.
        if ( this.WorkingStringItemsToRemove.Count > 0 )
        {
            foreach ( string stringToRemove in this.WorkingStringItemsToRemove )
            {
                if ( Game.Instance.LoadingGameImages.ContainsKey( stringToRemove ) )
                    Game.Instance.LoadingGameImages.Remove( stringToRemove );
            }
        }

        // Counts every high-priority entry seen in the first pass, including ones started or
        // removed during this call. The value is 0 when nothing is loading or during an exit
        // effect, because the counting block is then skipped.
        this.LoadingHighPriorityItems = highPriorityItemsFound;


        if ( !Game.IsUILess )
        {
            // Music is suppressed while one of these wind or rain ambient loops is playing, so the
            // two do not play over each other.
            bool disableMusic = false;
            if ( this.currentAmbientTrack != null )
                switch ( this.currentAmbientTrack.PartialFilename )
                {
                    case "HowlingWind":
                    case "HowlingWindMuffled":
                    case "WindyRain":
                    case "WindyRainMuffled":
                        disableMusic = true;
                        break;
                    default: //already false
                        break;
                }
            // Any one of these conditions destroys the current music outright instead of pausing
            // it: music disabled in settings, running as the dedicated server, no music lookup
            // loaded, or a suppressing ambient track.
            if ( Game.Instance.GameSettings.DisableMusic || Game.Instance.ProcessMode == ProcessMode.MultiplayerServer || MusicTypeData.Lookup == null || disableMusic )
            {
                if ( this.currentMusic != null )
                {
                    this.currentMusic.Destroy();
                    this.currentMusic = null;
                }
            }
            else
            {
                // Set from the chunk or world-map pause state below. A paused game keeps its track
                // loaded but silenced.
                bool musicIsPaused = false;

                //figure out the current music type
                if ( this.RunStatus == RunStatus.GameStart )
                    this.currentMusicTypeData = MusicTypeData.Lookup[(int)MusicType.TitleTheme]; //main menu stuff
                else if ( this.LocalPlayerAccount != null && this.LocalPlayerAccount.CurrentlyControlledEntity != null )
                {
                    if ( this.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null ) //we're actually playing in a chunk
                    {
                        this.currentMusicTypeData = this.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.MusicFromDungeon;
                        musicIsPaused = this.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.IsChunkSimulationPaused;
                    }
                    else if ( this.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData != null
                        && this.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly ) //world map
                    {
                        PlayerWorldMapStatus worldMapStatus = this.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapStatus;
                        if ( worldMapStatus == PlayerWorldMapStatus.InDeepSeaShip )
                            this.currentMusicTypeData = MusicTypeData.Lookup[(int)MusicType.ShipSailingTheme];
                        else
                            this.currentMusicTypeData = MusicTypeData.Lookup[(int)MusicType.WorldMap];
                        musicIsPaused = this.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsWorlMapLocallyPausedNonSim;
                    }
                }


                // A track is replaced when it has finished or when the desired music type has
                // changed. Otherwise the same GameMusic keeps playing across frames.
                if ( this.currentMusicTypeData != null )
                {
                    //kill old music if needed
                    if ( this.currentMusic != null
                        && ( this.currentMusic.HasFinishedPlaying
                            || this.currentMusic.MusicType != this.currentMusicTypeData.Type
                            )
                        )
                    {
                        this.currentMusic.Destroy();
                        this.currentMusic = null;
                    }

                    //start new music if needed
                    if ( this.currentMusic == null
                        && this.currentMusicTypeData.Type != MusicType.None
                        )
                    {
                        // MusicRemainingList lives on the MusicTypeData and works as a shuffle
                        // bag. When empty, it is refilled from MusicList and shuffled. Each start
                        // takes index 0 and removes it, so every song in the list plays once
                        // before any song repeats.
                        List<string> musicList = this.currentMusicTypeData.MusicList;
                        List<string> remainingList = this.currentMusicTypeData.MusicRemainingList;
                        if ( musicList.Count > 0 )
                        {
                            if ( remainingList.Count == 0 )
                            {
                                //fill from the entire list
                                foreach ( string musicFile in musicList  )
                                    remainingList.Add( musicFile );
                                //randomize it
                                Configuration.Randomize<string>( remainingList, Configuration.PermanentRandom );
                                // Randomize is applied several times in a row on the same list;
                                // each call reshuffles the result of the previous one.
                                Configuration.Randomize<string>( remainingList, Configuration.PermanentRandom );
                                Configuration.Randomize<string>( remainingList, Configuration.PermanentRandom );
                                Configuration.Randomize<string>( remainingList, Configuration.PermanentRandom );
                                Configuration.Randomize<string>( remainingList, Configuration.PermanentRandom );

                                //make sure we don't hear the SAME song as before, if possible
                                string previousFilename = "";
                                if ( this.currentMusic != null )
                                    previousFilename = this.currentMusic.FullFilename;
                                // Reshuffling cannot change the first entry of a one-song list, so
                                // the check is skipped there. The 100-attempt cap keeps the loop
                                // bounded in any case.
                                if ( remainingList.Count > 1 )
                                {
                                    int verifyCount = 0;
                                    while ( remainingList[0] == previousFilename && verifyCount < 100 )
                                    {
                                        Configuration.Randomize<string>( remainingList, Configuration.PermanentRandom );
                                        verifyCount++;
                                    }
                                }
                            }

                            //start the new one
                            //only if not too many downloads are in progress
                            if ( Game.Instance.inProgressWWWs.Count < MAX_INPROGRESS_WWW )
                            {
                                // The new track is built from the first name in the shuffled bag;
                                // RemoveAt(0) below consumes it.
                                this.currentMusic = new GameMusic( remainingList[0], this.currentMusicTypeData.Type, 0.2f, 0.005f );
                                remainingList.RemoveAt( 0 );
                            }
                        }
                    }
                    if ( this.currentMusic != null )
                    {
                        // Music plays only when no multi-stage process is running and the current
                        // chunk or world map is not paused. Otherwise it is paused with the same
                        // 0.2f value passed at creation.
                        if ( this.CurrentMultiStageProcess == MultiStageProcessType.None && !musicIsPaused )
                            this.currentMusic.EnsurePlaying();
                        else
                            this.currentMusic.Pause( 0.2f );
                    }
                }
            }
        }


        //ensure the ambient track
        Chunk chunkToPlayAmbientLoopFor = null;
        if ( !Game.IsUILess )
        {
            // Passing true lets a queued cross-chunk effect's target chunk take precedence, so
            // ambience can switch along with the effect.
            chunkToPlayAmbientLoopFor = this.GetChunkOfAudioVisualRelevance( true );
            if ( chunkToPlayAmbientLoopFor == this.MenuBackgroundChunk ) //we don't want the main menu sound, we have music
                chunkToPlayAmbientLoopFor = null;
            // The order of the checks matters: Region is tested for null before WeatherTypeData is
            // reached. EnsureAmbientTrackPlaying is the call that keeps the loop going, and when
            // it returns false the current track is destroyed as well.
            if ( Game.Instance.GameSettings.DisableSound || Game.Instance.ProcessMode == ProcessMode.MultiplayerServer
                    || chunkToPlayAmbientLoopFor == null || chunkToPlayAmbientLoopFor.Region == null
                    || !chunkToPlayAmbientLoopFor.Region.WeatherTypeData.EnsureAmbientTrackPlaying( chunkToPlayAmbientLoopFor ) )
            {
                if ( this.currentAmbientTrack != null )
                {
                    this.currentAmbientTrack.Destroy();
                    this.currentAmbientTrack = null;
                }
            }
        }

        //now that high priority file stuff is done, do via low priority file stuff


        if ( Game.Instance.UpdatesToDownload.Count > 0 || Game.Instance.UpdateWWW != null )
        {
            if ( !UpdateProgress.Instance.ShouldBeDrawnNextGUIFrame )
                UpdateProgress.Instance.ShouldBeDrawnNextGUIFrame = true;
            Game.Instance.StartDownloadingNextUpdate();
        }
        else if ( Game.Instance.DownloadedUpdates.Count > 0 )
        {
            UpdateProgress.Instance.ShouldBeDrawnNextGUIFrame = false;
            Game.Instance.StartDownloadingNextUpdate();
        }
        else
            UpdateProgress.Instance.ShouldBeDrawnNextGUIFrame = false;  //when none left
    }

    /// <summary>
    /// Has an empty body, so calling it has no effect.
    /// </summary>
    public void PingHandling()
    {

    }


    /// <summary>
    /// Stores the new status. When the status is GameStart and a menu background chunk exists, it
    /// preloads that chunk's images and chooses a viewport center for the main menu.
    /// </summary>
    public void SetRunStatus( RunStatus Status )
    {
        RunStatus oldStatus = this.RunStatus;
        this.RunStatus = Status;


        if ( this.RunStatus == RunStatus.GameStart )
        {
            if ( this.MenuBackgroundChunk != null )
            {
                this.MenuBackgroundChunk.PreloadChunkImages();
                //find an entity on the map to center on, so the GUI doesn't look all screwed up
                if ( this.MenuBackgroundChunk.GameEntities.Count > 0 )
                {
                    // Starts at a random entity and walks forward, wrapping to 0, until it finds
                    // one whose seeding type is one of the two surface seed-spot types. Example
                    // with 5 entities starting at 3: it checks 3, 4, 0, 1, 2, and on returning to
                    // 3 after the wrap it stops without rechecking. So if nothing matches, the
                    // randomly chosen starting entity is used. With a single entity, the loop
                    // stops after one check.
                    int searchIndex = Configuration.PermanentRandom.Next( 0, this.MenuBackgroundChunk.GameEntities.Count );
                    int originalIndex = searchIndex;
                    GameEntity entityToTry = this.MenuBackgroundChunk.GameEntities[searchIndex];
                    bool hasLooped = false;
                    while ( !hasLooped || searchIndex != originalIndex )
                    {
                        if ( entityToTry.TypeData.CollisionProfile.SeedingType == EntitySeedingType.InteractiveEntitySurfaceSeedSpotOnly
                            || entityToTry.TypeData.CollisionProfile.SeedingType == EntitySeedingType.AnyEntitySurfaceSeedSpot
                            )
                            break;
                        searchIndex++;
                        if ( searchIndex >= this.MenuBackgroundChunk.GameEntities.Count )
                        {
                            hasLooped = true;
                            searchIndex = 0;
                        }
                        entityToTry = this.MenuBackgroundChunk.GameEntities[searchIndex];
                    }
                    ZenmevelPoint centerPoint = entityToTry.CalculateCenterOfMass( 0 );
                    this.MainMenuViewportCenterX = centerPoint.X;
                    this.MainMenuViewportCenterY = centerPoint.Y;
                    // SetViewportCenter is given the requested point. The stored main-menu center
                    // is then read back from ViewportCenterX/Y, so it matches whatever center was
                    // actually applied.
                    this.SetViewportCenter( this.MenuBackgroundChunk, this.MainMenuViewportCenterX, this.MainMenuViewportCenterY, true );
                    this.MainMenuViewportCenterX = this.ViewportCenterX;
                    this.MainMenuViewportCenterY = this.ViewportCenterY;
                }
                else
                {
                    // With no entities to aim at, a random pixel within the chunk's current width
                    // and height is used instead.
                    this.MainMenuViewportCenterX = Configuration.PermanentRandom.Next( 0, this.MenuBackgroundChunk.CurrentWidthInPixels );
                    this.MainMenuViewportCenterY = Configuration.PermanentRandom.Next( 0, this.MenuBackgroundChunk.CurrentHeightInPixels );
                    this.SetViewportCenter( this.MenuBackgroundChunk, this.MainMenuViewportCenterX, this.MainMenuViewportCenterY, true );
                    this.MainMenuViewportCenterX = this.ViewportCenterX;
                    this.MainMenuViewportCenterY = this.ViewportCenterY;
                }
            }
        }
    }

    /// <summary>
    /// Does nothing while FreezeGameLoop is set. The simulation step runs only when the world is
    /// loaded and the game is Running or Paused, or always on a multiplayer server. A true result
    /// from ProcessSimStep would skip the pause handling below; the shown body only ever returns
    /// false.
    /// </summary>
    private void RunNextCycle( bool DoRendering )
    {
        if ( this.FreezeGameLoop )
            return;
        if ( ( this.RunStatus == RunStatus.Running || this.RunStatus == RunStatus.Paused || this.ProcessMode == ProcessMode.MultiplayerServer ) && World.Instance.GetIsLoaded() )
        {
            if (ProcessSimStep())
                return;
        }
        // A pending pause is applied after the step, so the step already under way completes
        // before the status becomes Paused.
        if ( this.IsPausing )
        {
            this.IsPausing = false;
            this.SetRunStatus( RunStatus.Paused );
        }
    }

    /// <summary>
    /// The setter writes only on a real change. ProcessSimStep reads this flag to decide whether a
    /// throttled world save runs.
    /// </summary>
    public bool NeedToSaveWorldToDisk
    {
        get { return needToSaveWorldToDisk; }
        set
        {
            if ( needToSaveWorldToDisk == value )
                return;
            needToSaveWorldToDisk = value;
            return;
        }
    }

    /// <summary>
    /// Same pattern as NeedToSaveWorldToDisk, but it gates the region save.
    /// </summary>
    public bool NeedToSaveRegionsToDisk
    {
        get { return needToSaveRegionsToDisk; }
        set
        {
            if ( needToSaveRegionsToDisk == value )
                return;
            needToSaveRegionsToDisk = value;
            return;
        }
    }

    /// <summary>
    /// Runs one simulation tick in a fixed order: play-time limit, reconnect prompt, chunk
    /// gathering, chunk simulation, queued abilities, world clock, network flushing, then saving
    /// (host or single player) or chunk pruning (client).
    /// </summary>
    private bool ProcessSimStep()
    {
        //start by seeing if we should run out of play time

        bool alreadyExpired = false;
        // Applies only in single player while Running with a positive limit. Example: with a
        // 30-minute limit and StartedPlayingAt 31 minutes ago, the start time is earlier than now
        // minus 30 minutes, so play has expired. The message is re-sent on each step while this
        // holds, and alreadyExpired keeps the local chunk out of the simulation below.
        if ( Game.Instance.ProcessMode == ProcessMode.SinglePlayer
            && Game.Instance.RunStatus == RunStatus.Running
            && Game.Instance.GameSettings.NumberOfMinutesToAllowPlay > 0
            && World.Instance.StartedPlayingAt < DateTime.Now.AddMinutes( -Game.Instance.GameSettings.NumberOfMinutesToAllowPlay )
            )
        {
            //YOU ARE DONE PLAYING!
            ZenmevelGUIManager.Instance.StartCentralScreenMessage( Language.Current.GetValue( "NumberOfMinutesToAllowPlay_Expired" ), 3f );
            alreadyExpired = true;
        }

        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
        {
            // Offers a reconnect prompt at most once every 60 seconds, and only while none of the
            // listed menus or popups is showing.
            if ( this.DisconnectedFromServer
                && ( DateTime.Now - this.LastTriedReconnect ).TotalSeconds > 60
                && !SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame
                && !EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame
                && !ChatPopup.Instance.ShouldBeDrawnNextGUIFrame
                && !InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame
                && !EditInputBindingWindow.Instance.ShouldBeDrawnNextGUIFrame
                )
            {
                this.LastTriedReconnect = DateTime.Now;
                ConfirmPopup.Instance.Show( "", Language.Current.GetValue( "Reconnect" ), NetworkClientWrapper.Instance.TryReconnect, null );
            }
        }

        //get the list of all chunks so we can sim them all
        bool hasUnactivatedChunk = false;
        // tempChunksToSim is reused across steps to avoid allocating a new list. It is cleared
        // here and again after simulation.
        List<Chunk> chunksToSim = tempChunksToSim;
        chunksToSim.Clear();
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
        {
            for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
            {
                PlayerAccount account = World.Instance.AllPlayerAccounts[i];
                if ( !account.IsConnected )
                    continue;

                // An account found idle has a disconnection ability queued, but only if one is not
                // already pending for its entity, so the same disconnection is not queued twice.
                // The account is then skipped for this step.
                if ( account.ServerOnly_CheckForNeedToAutoDisconnectDueToInactivity() )
                {
                    //automatic disconnection
                    if ( !Game.Instance.GetAreThereAnyPendingAbilityUsesForEntity( account.CurrentlyControlledEntity, AbilityType.ProcessDisconnectionOfPlayerControllingEntity ) )
                    {
                        QueuedAbilityUse use = QueuedAbilityUse.Create( account.CurrentlyControlledEntity.PrimaryKeyID,
                            Ability.Create(AbilityType.ProcessDisconnectionOfPlayerControllingEntity) );
                        Game.Instance.QueueAbilityUse( use );
                    }
                    continue;
                }


                if ( account.CurrentlyControlledEntity != null )
                {
                    if ( account.CurrentlyControlledEntity.CurrentChunk != null )
                    {
                        // Several players can share a chunk; the Contains check ensures each chunk
                        // is simulated only once per step.
                        if ( !chunksToSim.Contains( account.CurrentlyControlledEntity.CurrentChunk ) )
                            chunksToSim.Add( account.CurrentlyControlledEntity.CurrentChunk );
                    }
                    else
                        hasUnactivatedChunk = true;
                }
            }
        }
        else //singleplayer or client mode
        {
            if ( Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null )
            {
                // When play time has expired, the local chunk is not added and the flag is set
                // instead. Non-chunk bookkeeping still runs, but the world-map update below is
                // skipped.
                if ( !alreadyExpired && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null )
                {
                    if ( !chunksToSim.Contains( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk ) )
                        chunksToSim.Add( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk );
                }
                else
                    hasUnactivatedChunk = true;
            }
        }

        // The mouse's world position is refreshed every step before any chunk simulation, whether
        // or not a chunk is simulated.
        ZenmevelMouseInput.Instance.UpdateWorldPointFromScreenPoint();

        //do actual sim
        if ( this.RunStatus == RunStatus.Running || this.RunStatus == RunStatus.Paused || this.ProcessMode == ProcessMode.MultiplayerServer )
        {
            if ( chunksToSim.Count > 0 || hasUnactivatedChunk )
            {
                // Having anything to simulate means the connection has settled, so an open
                // connection-status window is closed.
                if ( ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame )
                    ConnectionStatusWindow.Instance.Close( true );
                for ( int i = 0; i < chunksToSim.Count; i++ )
                {
                    chunksToSim[i].ProcessSimStep();
                }

                // Entities that are in no chunk are not covered by any chunk's simulation. Here
                // they get their cooldowns advanced and their mana filled to max on every step.
                for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
                {
                    PlayerAccount account = World.Instance.AllPlayerAccounts[i];
                    if ( account.CurrentlyControlledEntity != null
                        && account.CurrentlyControlledEntity.CurrentChunk == null
                        )
                    {
                        account.CurrentlyControlledEntity.UpdateCooldowns();
                        account.CurrentlyControlledEntity.SetManaToMax();
                    }
                }

                if ( hasUnactivatedChunk )
                {
                    // This runs only for the local player, and never on the server, at game start,
                    // or after play has expired. On a server, the flag may have come from any
                    // account.
                    if ( !alreadyExpired && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.RunStatus != RunStatus.GameStart )
                    {
                        //there are some simulation methods that should only be called by the client
                        //specifically, those that update the world map for the player controlling this guy
                        LocalPlayerAccount.CurrentlyControlledEntity.ProcessChangesFromDirectControlsForWorldMap();
                    }
                }
            }

            //process ability uses in this chunk
            try
            {
                // Runs through the queue by index. A use that executes is cleaned up and removed,
                // and i-- keeps the next entry from being skipped. A use whose TryExecute returns
                // false stays queued to be retried on a later step.
                for ( int i = 0; i < this.queuedAbilityUses.Count; i++ )
                {
                    QueuedAbilityUse queuedUse = this.queuedAbilityUses[i];
                    // Marks which use is being processed while TryExecute runs. Both finally
                    // blocks clear the mark even when an exception escapes; there is no catch, so
                    // the exception still leaves the method.
                    this.IsInAbilityDeserializationOrProcessing = queuedUse;
                    try
                    {
                        if ( queuedUse.TryExecute() )
                        {
                            queuedUse.CleanupAfterUse();
                            this.queuedAbilityUses.RemoveAt( i );
                            i--;
                            // On a client, the local player's executed uses that still await a
                            // server reply are moved to a tracking list so the wait time can be
                            // measured.
                            if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient && queuedUse.SendingPlayerAccountID == Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID && queuedUse.IsWaitingOnResponseFromServer )
                                this.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Add( queuedUse );
                        }
                    }
                    finally
                    {
                        this.IsInAbilityDeserializationOrProcessing = null;
                    }
                }
            }
            finally
            {
                this.IsInAbilityDeserializationOrProcessing = null;
            }

            for ( int i = 0; i < queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Count; i++ )
            {
                QueuedAbilityUse queuedUse = this.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse[i];
                queuedUse.SecondsSinceSentToTheServer += Game.Instance.GameDeltaTime;
                // Each tracked use is aged by the game's delta time. It is dropped once the reply
                // arrives or after 60 seconds, with i-- keeping the index correct after each
                // removal.
                if ( !queuedUse.IsWaitingOnResponseFromServer || queuedUse.SecondsSinceSentToTheServer >= 60f ) //60 second max time, no waiting longer than that
                {
                    this.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.RemoveAt( i );
                    i--;
                }
            }
        }

        chunksToSim.Clear();

        if ( Game.Instance.WorldClockShouldBeRunning )
        {
            // Fractional time accumulates until it reaches a whole second. Example: 0.7 carried
            // plus a 0.5 delta gives 1.2. Both world counters then advance by 1, and 0.2 carries
            // into the next step.
            World.Instance.AccumulatedPartialElapsedSeconds += Game.Instance.GameDeltaTime;
            if ( World.Instance.AccumulatedPartialElapsedSeconds >= 1.0f )
            {
                int wholeSeconds = Mathf.FloorToInt( World.Instance.AccumulatedPartialElapsedSeconds );
                World.Instance.WorldSecondForDateTimePurposes += wholeSeconds;
                World.Instance.WorldSecondActuallyPlayed += wholeSeconds;
                World.Instance.AccumulatedPartialElapsedSeconds -= wholeSeconds;
                if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
                    StatisticSet.RecordSecondPlayed( 1 );
                if ( World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess() )
                {
                    // The check runs only on steps where a whole second was added. It fires when
                    // the played-seconds counter lands exactly on a multiple of 21.
                    if ( World.Instance.WorldSecondActuallyPlayed % 21 == 0 ) //once every 21 seconds
                    {
                        //not fond of this, but this is one of those weird cases where none of our ability types makes sense to actually use
                        //so instead we're gonna send it up
                        QueuedAbilityUse use = QueuedAbilityUse.Create( -1, //-1 is the "don't look up a monster!" value
                            Ability.Create( AbilityType.UpdateWorldTime ) );
                        Game.Instance.QueueAbilityUse( use );
                    }
                    // Mission expiry is checked for every continent once per elapsed whole second,
                    // and only by the process that primarily simulates the macrogame.
                    for ( int i = 0; i < World.Instance.AllContinents.Count; i++ )
                    {
                        Continent continent = World.Instance.AllContinents[i];
                        for ( int j = 0; j < continent.AvailableMissions.Count; j++ )
                            continent.AvailableMissions[j].CheckForExpiration();
                    }
                }
            }
        }

        // The server flushes each account's queued entity updates once per step, after the
        // simulation and abilities have run.
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
        {
            for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
                World.Instance.AllPlayerAccounts[i].SendQueuedEntityUpdatesFromServerToClient();
        }

        // A client in a game reports on its own controlled entity every step. At the title screen
        // it does not.
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient && Game.Instance.RunStatus != RunStatus.GameStart )
            Game.Instance.LocalPlayerAccount.CheckForUpdatingServerOnTheEntityControlledByThisAccount();

        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerClient )
        {
            // Throttles saves to at most one every two seconds. LastWorldSaveSecond is reset
            // whenever the window opens, even if neither flag asks for a save. The region-interior
            // and chunk checks run on every step and receive doSave as an argument.
            bool doSave = ( DateTime.Now - World.Instance.LastWorldSaveSecond ).TotalSeconds > 2;
            if ( doSave )
            {
                World.Instance.LastWorldSaveSecond = DateTime.Now;
                if ( this.NeedToSaveWorldToDisk )
                    World.Instance.SaveWorldToDisk();
                if ( this.NeedToSaveRegionsToDisk )
                    World.Instance.SaveRegionsToDisk();
            }

            World.Instance.CheckForRegionInteriorsNeedingSavedToDisk( doSave, false );
            World.Instance.CheckForChunksNeedingSavedToDisk( doSave, false );
        }
        else //ProcessMode.MultiplayerClient
        {
            //clear out extra chunks and clear out references to chunks
            if ( Game.Instance.RunStatus != RunStatus.GameStart )
            {
                // A client keeps only the chunk the local entity is in, plus chunks flagged as
                // just received for a chunk switch. primaryKeyToKeep stays -1 when the local
                // entity is in no chunk.
                int primaryKeyToKeep = -1;
                if ( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null )
                    primaryKeyToKeep = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.ChunkPrimaryKeyID;

                //clear references to other chunks

                for ( int i = 0; i < World.Instance.ChunksInMemory.Count; i++ )
                {
                    Chunk chunk = World.Instance.ChunksInMemory[i];
                    if ( chunk.ChunkPrimaryKeyID == primaryKeyToKeep ) //keep
                        continue;
                    if ( chunk.WasJustReceivedFromServerAndShouldBeKeptForProcessChunkSwitch )
                        continue;
                    // Decrementing i assumes DumpChunkFromMemory removes the chunk from
                    // ChunksInMemory. Without that removal, the next chunk would be skipped.
                    World.Instance.DumpChunkFromMemory( chunk, true );
                    i--;
                }

                // Other players' entities that point at a chunk being dropped are detached from
                // it, using the same keep rules as the chunk loop above.
                for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
                {
                    PlayerAccount account = World.Instance.AllPlayerAccounts[i];
                    if ( account.CurrentlyControlledEntity == null )
                        continue;
                    if ( account.CurrentlyControlledEntity.CurrentChunk == null )
                        continue;
                    if ( account.CurrentlyControlledEntity.CurrentChunk.ChunkPrimaryKeyID == primaryKeyToKeep )
                        continue;
                    if ( account.CurrentlyControlledEntity.CurrentChunk.WasJustReceivedFromServerAndShouldBeKeptForProcessChunkSwitch )
                        continue;
                    account.CurrentlyControlledEntity.SetCurrentChunk( null, false, false );
                }

                // NPC entities in dropped chunks are detached the same way, using the same keep
                // rules.
                for ( int i = 0; i < World.Instance.NPCStateDescriptors.Count; i++ )
                {
                    NPCStateDescriptor descriptor = World.Instance.NPCStateDescriptors[i];
                    if ( descriptor.Entity == null )
                        continue;
                    if ( descriptor.Entity.CurrentChunk == null )
                        continue;
                    if ( descriptor.Entity.CurrentChunk.ChunkPrimaryKeyID == primaryKeyToKeep )
                        continue;
                    if ( descriptor.Entity.CurrentChunk.WasJustReceivedFromServerAndShouldBeKeptForProcessChunkSwitch )
                        continue;
                    descriptor.Entity.SetCurrentChunk( null, false, false );
                }
            }

        }

        return false;
    }




    /// <summary>
    /// Simply forwards to CalculateShowingNonChunkSky; UpdateDisplay uses it to skip rendering the
    /// sky type.
    /// </summary>
    public bool CalculateShouldHideAllSkies
    {
        get
        {
            return this.CalculateShowingNonChunkSky;
        }
    }

    /// <summary>
    /// True only outside the title screen, on a non-server process, while the local controlled
    /// entity is on the world map.
    /// </summary>
    public bool CalculateShowingNonChunkSky
    {
        get
        {
            if ( this.RunStatus != RunStatus.GameStart
                && this.ProcessMode != ProcessMode.MultiplayerServer
                )
            {
                if ( LocalPlayerAccount != null && LocalPlayerAccount.CurrentlyControlledEntity != null
                    && LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly )
                    return true;
            }
            return false;
        }
    }



    /// <summary>
    /// Creates a floating text positioned in screen units rather than world units and adds it to
    /// HUDNonSimFloatingTexts, to be shown over the HUD.
    /// </summary>
    public void AddHUDNonSimFloatingText( string Text, ZenmevelPoint LocationCenter, BitmapFontType FontType, float CharacterSize, float MovementSpeedY, float TimeToLive, Color Color, DrawLayer Layer )
    {
        NonSimFloatingText text = NonSimFloatingText.Create( Text, FontType, CharacterSize, MovementSpeedY, TimeToLive, Layer );
        text.DrawIn = DrawIn.ScreenUnits;
        text.LocationCenter = LocationCenter.ToVector2();
        text.Color = Color;
        this.HUDNonSimFloatingTexts.Add( text );
    }

    /// <summary>
    /// Does nothing in UI-less mode. The order matters: IncrementDrawCycle resets the renderers
    /// first, sky and darkness come before the game, renderer lighting flags are reset after
    /// DrawGame, and after the GUI renders, SortToOptimize runs last on what was queued.
    /// </summary>
    public void UpdateDisplay( bool IsFullVisualUpdate )
    {
        if ( !Game.IsUILess )
        {
            IncrementDrawCycle();

            if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
            {
                CrossChunkEffect.SetRenderVariablesFromLastCrossChunkEffect();
                if ( SkyTypeData.CurrentSkyTypeData != null && !Instance.CalculateShouldHideAllSkies )
                    SkyTypeData.CurrentSkyTypeData.Render( this.renderer );
                Instance.DrawDarknessOverSkyIfNeeded();
            }

            NonWindowFadeDisplayTypeData.IncrementDrawCycle();

            // The game itself is not drawn on a server, or while the change-username popup is
            // showing.
            if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && !ChangeUsernamePopup.Instance.ShouldBeDrawnNextGUIFrame )
                DrawGame();

            this.renderer.BaseUseDiffuseAlternative = false;
            this.renderer.UseDiffuseOffset = false;
            this.renderer.UseMiddlingLightingModel = false;

            DrawDebugText();
            
            if ( Game.Instance.RunStatus == RunStatus.GameStart
                || EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame
                )
            {
                // Both version buffers are built fresh each frame and emptied by
                // GetStringAndResetForNextUpdate when read.
                versionMessageBufferTop.Add( Language.Start_version ).Add( ' ' ).Add( Game.GameVersionString );
                if ( Instance.IsDeveloperMode )
                    versionMessageBufferTop.Add( "  [#f0e938]DEV MODE[#ffffff]" );
                if ( !this.hasFinishedInitializingGUI )
                    versionMessageBufferTop.Add( " GUI INIT..." );
                if ( NetworkServerWrapper.Instance.IsServerRunning )
                    versionMessageBufferTop.Add( " (" ).Add( Language.Start_server ).Add( ' ' ).Add( Game.Instance.GameSettings.NetworkPort ).Add( ')' );
                if ( NetworkClientWrapper.Instance.IsClientRunning )
                    versionMessageBufferTop.Add( " (" ).Add( Language.Start_client ).Add( ' ' ).Add( NetworkClientWrapper.Instance.LastPort ).Add( ')' );
                if ( this.IsTrialModeEffective )
                    versionMessageBufferBottom.Add( Language.Start_trial );
                if ( Game.IS_STEAM_VERSION || Steamworks.IsRunning )
                {
                    // A blank line separates the trial notice from the Steam line when both are
                    // present.
                    if ( versionMessageBufferBottom.GetLength() > 0 )
                        versionMessageBufferBottom.Add( '\n' );
                    versionMessageBufferBottom.Add( '\n' ).Add( Language.Start_Steam ).Add( " (" ).Add( Steamworks.PersonaName ).Add( ')' );
                }

                renderer.DrawSpriteText( this.versionMessageBufferTop.GetStringAndResetForNextUpdate(), 2, 2, 14f, ColorMath.White, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff );
                if ( Game.Instance.CurrentMultiStageProcess == MultiStageProcessType.None )
                {
                    // The bottom text is hidden while a multi-stage process runs, but the buffer
                    // is still emptied, so text does not pile up across frames.
                    renderer.DrawSpriteText( this.versionMessageBufferBottom.GetStringAndResetForNextUpdate(), 2, 24, 13f, ColorMath.White, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff );
                }
                else
                    this.versionMessageBufferBottom.GetStringAndResetForNextUpdate();
            }

            // Every line batch is registered with the delayed renderer under its own draw layer,
            // so it is drawn with that layer.
            if ( ZenmevelVectorLineBatch.lineBatches != null )
            {
                for ( int i = 0; i < ZenmevelVectorLineBatch.lineBatches.Count; i++ )
                {
                    ZenmevelVectorLineBatch batch = ZenmevelVectorLineBatch.lineBatches[i];
                    DelayedRenderer.RegisterLineBatchForDrawingInLayer( batch.DrawLayer, batch );
                }
            }

            ZenmevelGUIManager.Instance.Render( this.renderer );

            DelayedRenderer.SortToOptimize();
        }
    }

    /// <summary>
    /// Advances the non-simulation draw counter and wraps it to 0 past 200000. It also resets
    /// delayed sprite usage and the renderer for the new frame. DrawDarknessOverSkyIfNeeded
    /// compares against this counter so its work runs at most once per cycle.
    /// </summary>
    public void IncrementDrawCycle()
    {
        drawCycleNonSim++;
        if ( drawCycleNonSim > 200000 ) //not really needed, but don't let it get super huge
            drawCycleNonSim = 0;

        DelayedRenderer.ResetUsage();
        Delayed9PartSprite.ResetUsage();

        ClearDisplay( Color.black );

        this.renderer.Reset();
    }

    /// <summary>
    /// Has an empty body, so the clear called from IncrementDrawCycle has no effect.
    /// </summary>
    public void ClearDisplay( Color ColorToClearTo )
    {
    }

    /// <summary>
    /// Closes any open popup before showing the new one. A null or empty header is replaced with
    /// the localized "GeneralNotice" text.
    /// </summary>
    public void ShowExternalPopup( string Header, string Text )
    {
        if ( Popup.Instance.ShouldBeDrawnNextGUIFrame )
            Popup.Instance.Close();
        if ( Header != null && Header != "" )
        {
        }
        else
            Header = Language.Current.GetValue( "GeneralNotice" );
        Popup.Instance.Show( Header, Text, false, OptOutType.None );
    }

    /// <summary>
    /// Same as ShowExternalPopup, except the header is passed through unchanged, even when null or
    /// empty.
    /// </summary>
    public void ShowInternalPopup( string Header, string Text )
    {
        if ( Popup.Instance.ShouldBeDrawnNextGUIFrame )
            Popup.Instance.Close();
        Popup.Instance.Show( Header, Text, false, OptOutType.None );
    }

    /// <summary>
    /// Runs only when the screen size has changed. An orthographic size of half the pixel height
    /// makes one world unit equal one screen pixel. Placing the camera at half width and half
    /// height (z -1) puts world (0,0) at the screen's bottom-left. The music, sound and audio
    /// objects are moved to the same spot as the camera.
    /// </summary>
    public void SetOrthographicPerfect()
    {
        if ( Game.Instance == null || Game.Instance.MainCameraCamera == null )
            return;
        if ( this.LastWidth != this.ActualWidth || this.LastHeight != this.ActualHeight )
        {
            this.LastWidth = this.ActualWidth;
            this.LastHeight = this.ActualHeight;

            Game.Instance.MainCameraCamera.orthographicSize = Game.Instance.MainCameraCamera.pixelHeight / 2f;
            Vector3 moveToHere = new Vector3( Game.Instance.MainCameraCamera.pixelWidth / 2f, Game.Instance.MainCameraCamera.pixelHeight / 2f, -1f );
            Game.Instance.MainCameraCamera.transform.position = moveToHere;
            if ( Game.Instance.musicObj != null )
                Game.Instance.musicObj.transform.position = moveToHere;
            GameObject soundObj;
            for ( int i = 0; i < Game.Instance.soundObjs.Length; i++ )
            {
                soundObj = Game.Instance.soundObjs[i];
                if ( soundObj != null )
                    soundObj.transform.position = moveToHere;
            }
            foreach ( GameObject audioObj in this.audioObjects )
                audioObj.transform.position = moveToHere;

            SetViewportSize( ActualWidth, ActualHeight );

            Vector.SetCamera( true );
        }
    }

    /// <summary>
    /// True only while the first queued cross-chunk effect is fading out. With no queued effects,
    /// it is false.
    /// </summary>
    public bool IsCrossChunkEffectExit
    {
        get
        {
            if ( QueuedCrossChunkEffects.Count == 0 )
                return false;
            return QueuedCrossChunkEffects[0].IsFadingOut;
        }
    }

    /// <summary>
    /// Returns null on a server. With IncludeQueued, the first queued effect's target chunk wins,
    /// even at the title screen. Otherwise it returns the menu chunk at game start, or the local
    /// controlled entity's chunk, which may be null.
    /// </summary>
    public Chunk GetChunkOfAudioVisualRelevance( bool IncludeQueued )
    {
        if ( this.ProcessMode == ProcessMode.MultiplayerServer )
            return null;
        Chunk result = null;
        if ( IncludeQueued )
        {
            if ( this.QueuedCrossChunkEffects.Count > 0 )
                return this.QueuedCrossChunkEffects[0].ChunkToUseEffectOn;
        }
        if ( Game.Instance.RunStatus == RunStatus.GameStart )
            result = this.MenuBackgroundChunk;
        else
        {
            if ( this.LocalPlayerAccount != null && this.LocalPlayerAccount.CurrentlyControlledEntity != null )
                result = this.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk;
        }

        return result;
    }

    /// <summary>
    /// Skips repeat calls within the same draw cycle by comparing against drawCycleNonSim. It also
    /// creates the renderer if none exists yet.
    /// </summary>
    public void DrawDarknessOverSkyIfNeeded()
    {
        if ( this.lastDarknessDrawCycle == drawCycleNonSim )
            return; //already did it!
        this.lastDarknessDrawCycle = drawCycleNonSim;
        if ( Game.Instance.renderer == null )
            Game.Instance.renderer = new UnityRenderer();
    }
}
