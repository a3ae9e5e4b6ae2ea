/*
 * Turns each bound key press into an immediate action or a queued request for the simulation.
 * OnKeyDownFirst first filters by the bind's input context and the run status. It then uses the
 * same bind's last two press times, kept in fields across calls, to flag a double or triple tap.
 * Finally it switches on the bind to toggle debug flags, HUD scales and windows, queue chunk
 * abilities, or record the bind and its source in
 * DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress. LogKeyDown marks binds active and
 * moves the aiming reticle, and the remaining methods shift points by the viewport offset and
 * react to multiplayer disconnections.
 */
using System;
using System.IO;
using UnityEngine;

public partial class Game
{
  #region Update Loop

  /// <summary>
  /// Runs once per initial press of a bind. Returns early when input is disabled, the context check
  /// fails, or a window consumes the key.
  /// </summary>
  public void OnKeyDownFirst( KeyBind Bind, InputSource Source ) {
    if ( ShouldDisableInput )
      return;
    // Binds whose context is UtilityAnytime or OnKeyboardNavigableMenu skip the gate below. Every
    // other bind needs CanDoFullInputCheck, no menu showing, and a run status of Running or
    // Paused.
    switch ( Instance.GameSettings.Bindings.Bindings[Bind].InputContext ) {
    case InputContext.UtilityAnytime:
    case InputContext.OnKeyboardNavigableMenu:
      break;
    default:
      if ( !CanDoFullInputCheck || Instance.IsMenuShowing ||
         ( Instance.RunStatus != RunStatus.Running &&
         Instance.RunStatus != RunStatus.Paused ) )
        return;
      break;
    }

    // At most one of these ends up true. They are used only by the movement cases further down.
    bool isDoubleTap = false;
    bool isTripleTap = false;

    // A different bind starts a new chain. Only its press time is stored, and neither tap flag is
    // set.
    if ( lastButtonDownFirstBind != Bind ) {
      lastButtonDownFirstBind = Bind;
      lastButtonDownFirstTime = DateTime.Now;
    } else {
      // The previous time must be kept before the overwrite, or the gap below would always measure
      // zero.
      var oldLastButtonDownFirstTime = lastButtonDownFirstTime;

      lastButtonDownFirstBind = Bind;
      lastButtonDownFirstTime = DateTime.Now;

      // For example, with DoubleTapMilliseconds at 250 and a previous press 180 ms ago, the gap
      // passes and this is a double tap.
      isDoubleTap =
        ( DateTime.Now - oldLastButtonDownFirstTime ).TotalMilliseconds <=
        Instance.GameSettings.DoubleTapMilliseconds;

      // If the next-to-last slot held another bind, this is only the second press of the chain, so
      // a triple tap is not possible yet. The slot is shifted to the previous press.
      if ( nextToLastButtonDownFirstBind != Bind ) {
        nextToLastButtonDownFirstBind = Bind;
        nextToLastButtonDownFirstTime = oldLastButtonDownFirstTime;
      } else {
        var olderLastButtonDownFirstTime = nextToLastButtonDownFirstTime;

        nextToLastButtonDownFirstBind = Bind;
        nextToLastButtonDownFirstTime = oldLastButtonDownFirstTime;

        // Both gaps must fit the window. Presses at 0, 200 and 380 ms give gaps of 200 and 180, so
        // this is a triple tap. Presses at 0, 400 and 600 fail the first gap, so this stays a
        // double tap. A fourth quick press also counts as a triple, because the slots keep
        // shifting.
        isTripleTap = isDoubleTap &&
          ( oldLastButtonDownFirstTime - olderLastButtonDownFirstTime ).TotalMilliseconds <=
          Instance.GameSettings.DoubleTapMilliseconds;

        // Clearing the double flag keeps the two flags exclusive. Callers test for either one.
        if ( isTripleTap )
          isDoubleTap = false;
      }
    }

    switch ( Bind ) {
    // Network and debug output are exclusive. Turning one on switches the other off.
    case KeyBind.DebugNetwork:
      DebugOutputOn = false;
      NetworkOutputOn = !NetworkOutputOn;
      break;
    case KeyBind.Debug:
      // When debug text is present, a press only clears it. A second press then toggles debug
      // output.
      if ( DebugText != "" )
        DebugText = "";
      else {
        NetworkOutputOn = false;
        DebugOutputOn = !DebugOutputOn;
      }
      break;
    // This toggle and the ones that follow do nothing outside developer mode.
    case KeyBind.DebugShowAllRegions:
      if ( Instance.IsDeveloperMode )
        DebugShowAllRegionsOn = !DebugShowAllRegionsOn;
      break;
    case KeyBind.DebugCollision:
      if ( Instance.IsDeveloperMode )
        DebugShowCollisionBoxes = !DebugShowCollisionBoxes;
      break;
    case KeyBind.DebugGhostInvisible:
      if ( Instance.IsDeveloperMode )
        DebugHideGhost = !DebugHideGhost;
      break;
    case KeyBind.DebugBaseTileLayerInfo:
      if ( Instance.IsDeveloperMode )
        DebugShowBaseTileLayerInfo = !DebugShowBaseTileLayerInfo;
      break;
    case KeyBind.DebugCTLTileLayerInfo:
      if ( Instance.IsDeveloperMode )
        DebugShowCTLTileLayerInfo = !DebugShowCTLTileLayerInfo;
      break;
    case KeyBind.DebugEntityAlignmentMode:
      if ( Instance.IsDeveloperMode ) {
        // Entity types are repopulated on every press, even when the press hides the window.
        EntityAlignmentEditorWindow.Instance.PopulateEntityTypes();
        EntityAlignmentEditorWindow.Instance.ShouldBeDrawnNextGUIFrame = !EntityAlignmentEditorWindow.Instance.ShouldBeDrawnNextGUIFrame;
      }
      break;
    case KeyBind.DebugDoMemoryProfilingSample:
      if ( Instance.IsDeveloperMode )
        ZenmevelMemoryProfiledType.DoSample( "Manually Triggered Sample", true );
      break;
    case KeyBind.TakeScreenshot:
      // The threshold is computed in long arithmetic: 550 × 1024 × 1024 = 576,716,800 bytes. A
      // full collection is forced only when the reported heap is above that.
      if ( GC.GetTotalMemory( false ) > 550 * (long)1024 * (long)1024 )
        GC.Collect();

      // The folder path is joined without adding a separator, so the result relies on the returned
      // folder ending in one.
      var folder = Configuration.GetLocalApplicationDataFolder();
      var destinationFolder = folder + "Screenshots/";
      if ( !Directory.Exists( destinationFolder ) )
        Directory.CreateDirectory( destinationFolder );
      var filename = destinationFolder + "Screenshot_" + Configuration.GetFormattedDateTimeStamp( DateTime.Now ) + ".png";
      // A failed capture shows a localized light-red message to the player and logs the exception.
      // Input handling then continues.
      try {
        Application.CaptureScreenshot( filename );
      } catch ( Exception exc ) {
        ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "CouldNotTakeScreenshot" ), ColorMath.LightRed );
        Debug.Log( exc );
      }
      break;
    case KeyBind.MarkAllLocalMessagesAsNew:
      // Each press steps the message log scale forward. Stepping past Full wraps to Off when the
      // chat-log off mode is enabled, otherwise to Normal. A wrap plays "Constrain" and any other
      // step plays "Extend".
      ZenmevelGUIManager.Instance.CurrentMessageLogScale += 1;
      if ( ZenmevelGUIManager.Instance.CurrentMessageLogScale > MessageLogScale.Full ) {
        if ( Instance.GameSettings.EnableChatLogOffMode )
          ZenmevelGUIManager.Instance.CurrentMessageLogScale = MessageLogScale.Off;
        else
          ZenmevelGUIManager.Instance.CurrentMessageLogScale = MessageLogScale.Normal;
        Instance.PlaySound( "Constrain", SoundType.Interface );
      } else
        Instance.PlaySound( "Extend", SoundType.Interface );
      break;
    case KeyBind.PauseLocalChunk:
      // Ignored at game start and when this process is a MultiplayerServer.
      if ( Instance.RunStatus == RunStatus.GameStart ||
         Instance.ProcessMode == ProcessMode.MultiplayerServer ) {
        return;
      }
      // Inside a chunk, pausing is not applied directly. An Unpause or Pause ability is queued on
      // the chunk, chosen from its current paused state.
      if ( LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null ) {

        if ( LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.IsChunkSimulationPaused )
          LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.QueueAbilityUse( QueuedAbilityUse.Create(
           LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID,
           Ability.Create( AbilityType.UnpauseLocalChunk ) ) );
        else
          LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.QueueAbilityUse( QueuedAbilityUse.Create(
            LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID,
            Ability.Create( AbilityType.PauseLocalChunk ) ) );
      } else if ( LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData != null &&
         LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly ) {
        //local pause of world map
        Instance.PlaySound( "Pause", SoundType.GeneralSound );
        // On the world map, pausing is a local non-simulation flag. It flips immediately and a
        // sound plays.
        LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsWorlMapLocallyPausedNonSim =
            !LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsWorlMapLocallyPausedNonSim;
      }
      break;

    case KeyBind.DebugRecreateTestChunk:
      if ( Instance.IsDeveloperMode ) {
        // This needs single-player and a complete chain from the account to the chunk's region.
        // Without either, a buzz sounds and the method returns.
        if ( ProcessMode != ProcessMode.SinglePlayer ||
           LocalPlayerAccount == null || LocalPlayerAccount.CurrentlyControlledEntity == null ||
           LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk == null ||
           LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.Region == null ) {
          Instance.PlaySound( "Buzz", SoundType.Interface );
          return;
        }
        // The filename, chunk ID and region are captured now, because ClearAllState later tears
        // down the objects they come from.
        var WorldFilename = World.Instance.WorldFilename;
        var targetID = LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.ChunkPrimaryKeyID;
        var region = LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.Region;
        var md = region.FindMetadataForChunkID( targetID );
        if ( md != null ) {
          // The metadata is reset to ungenerated. Each destroyed boss or tutorial node is also
          // reverted to its live type, so the boss comes back after regeneration. Node types not
          // listed keep their value.
          md.ResetToUnGeneratedStateDebugOnly();

          //and if it's a boss node, set it back
          if ( md.DungeonNode != null ) {
            switch ( md.DungeonNode.NodeType ) {
            case DungeonNodeType.GroundLevelOutdoorDestroyedBoss:
              md.DungeonNode.NodeType = DungeonNodeType.GroundLevelOutdoorBoss;
              break;
            case DungeonNodeType.UndergroundDestroyedBoss:
              md.DungeonNode.NodeType = DungeonNodeType.UndergroundBoss;
              break;
            case DungeonNodeType.InteriorGeneralDestroyedBoss:
              md.DungeonNode.NodeType = DungeonNodeType.InteriorGeneralBoss;
              break;
            case DungeonNodeType.InteriorOverlordDestroyedBoss:
              md.DungeonNode.NodeType = DungeonNodeType.InteriorOverlordBoss;
              break;
            case DungeonNodeType.InteriorLieutenantDestroyedBoss:
              md.DungeonNode.NodeType = DungeonNodeType.InteriorLieutenantBoss;
              break;
            case DungeonNodeType.UndergroundTutorial5Destroyed:
              md.DungeonNode.NodeType = DungeonNodeType.UndergroundTutorial5;
              break;
            case DungeonNodeType.GroundLevelTutorial7Destroyed:
              md.DungeonNode.NodeType = DungeonNodeType.GroundLevelTutorial7;
              break;
            }
          }

          // Marking the region and interior dirty makes the save below write the reset metadata.
          region.MarkRegionAsNeedingToBeSavedToDisk();
          region.MarkInteriorAsNeedingToBeSavedToDisk();
        }
        // The order matters. Everything is saved first, then the chunk's file is deleted, then
        // in-memory state is cleared, and finally the same world is reloaded, so the chunk is read
        // back as ungenerated.
        World.Instance.SaveEverythingRightNow();
        Chunk.TryToDeleteFromDisk( targetID, region );
        World.Instance.ClearAllState();
        MainMenu.Instance.LoadGameInner( WorldFilename, false, false );
      }
      break;
    case KeyBind.DebugReloadParticlePatterns:
      ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "ReloadingParticles" ), ColorMath.Gold );
      ParticlePatternData.ReadAllExternalConfigurationDataFromDisk();
      break;
    case KeyBind.DebugReloadLanguageFiles:
      ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "ReloadingLangaugeFiles" ), ColorMath.Gold );
      // This always reinitializes with "en", whatever language was active before.
      Language.Initialize( "en" );
      break;
    case KeyBind.OpenChunkMap:
      // Uses the same cycle as the message log. Past Full the minimap wraps to Off or Normal
      // depending on EnableMinimapOffMode, with matching sounds.
      ChunkNonGUIHUD.CurrentMinimapScale += 1;
      if ( ChunkNonGUIHUD.CurrentMinimapScale > MinimapScale.Full ) {
        if ( Instance.GameSettings.EnableMinimapOffMode )
          ChunkNonGUIHUD.CurrentMinimapScale = MinimapScale.Off;
        else
          ChunkNonGUIHUD.CurrentMinimapScale = MinimapScale.Normal;
        Instance.PlaySound( "Constrain", SoundType.Interface );
      } else
        Instance.PlaySound( "Extend", SoundType.Interface );
      break;
    case KeyBind.OpenDungeonMap:
      DungeonMap.Instance.ToggleVisible( true, false, true );
      break;
    case KeyBind.OpenRegionMap:
      RegionMap.Instance.ToggleVisible( true, false, true );
      break;
    // The popup opens only if it is hidden and no other textbox has focus. Focus on the chat's own
    // input also counts as no other textbox.
    case KeyBind.OpenChatPopup_UKB2:
      //I seem to need the 'only show if another field isn't selected' check, or Unity goes bonkers
      if ( ChatPopup.Instance.ShouldBeDrawnNextGUIFrame == false &&
         ( ZenmevelGUIManager.Instance.ActiveTextbox == null ||
         ZenmevelGUIManager.Instance.ActiveTextbox == ChatPopup.Instance.txtInput ) )
        ChatPopup.Instance.Show();
        break;
    // These basic controls get handled here so that the game can have a relatively responsive input while it is in the middle of the simulation
    // Anything that does not involve sim side switches should use this mechanism.  For sim-side switches use the DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress 
    case KeyBind.Ingame_Left:
    case KeyBind.Ingame_Right:
    case KeyBind.Ingame_Down:
    case KeyBind.Ingame_Up:
    case KeyBind.SwitchToGhostMode_UKB1:
    case KeyBind.SwitchToNonGhostMode_UKB1:
      // Movement and ghost-mode binds do nothing at game start or on a MultiplayerServer.
      if ( RunStatus == RunStatus.GameStart ||
          ProcessMode == ProcessMode.MultiplayerServer ) {
        return;
      }
      if ( LocalPlayerAccount != null && LocalPlayerAccount.CurrentlyControlledEntity != null ) {
        // On the world map, directions are skipped here. Ghost-mode binds are recorded for the
        // simulation unless the map is locally paused.
        if ( LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly == true ) {
          switch ( Bind ) {
          //I need to exclude the directions, because they get 'handled' (at least for now) by the map as part of the window drawing NonSim frame
          case KeyBind.Ingame_Left:
          case KeyBind.Ingame_Right:
          case KeyBind.Ingame_Down:
          case KeyBind.Ingame_Up:
            break;
          default:
            if ( !LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsWorlMapLocallyPausedNonSim )
              Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)Bind] = Source;
            break;
          }
        } else if ( LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null &&
                    LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null &&
                    LocalPlayerAccount.CurrentlyControlledEntity.Inventory != null ) {
          // In a chunk, directions act here only on a double or triple tap, and the ghost-mode
          // binds take no action.
          switch ( Bind ) {
          case KeyBind.Ingame_Left:
          case KeyBind.Ingame_Right:
            // Left and right look up the item flagged for double-tap direction, and down uses the
            // double-tap-down item. Whatever slot comes back is passed straight to the use
            // attempt.
            if ( isDoubleTap || isTripleTap ) {
              InventoryItem slot =
                LocalPlayerAccount.CurrentlyControlledEntity.Inventory.FindSlotWithCanBeTriggeredByDoubleTapDirection();
              LocalPlayerAccount.CurrentlyControlledEntity.TryToUseAbilityDirectlyFromInventoryItem( slot );
            }
            break;
          case KeyBind.Ingame_Down:
            if ( isDoubleTap || isTripleTap ) {
              InventoryItem slot =
                LocalPlayerAccount.CurrentlyControlledEntity.Inventory.FindSlotWithCanBeTriggeredByDoubleTapDown();
              LocalPlayerAccount.CurrentlyControlledEntity.TryToUseAbilityDirectlyFromInventoryItem( slot );
            }
            break;
          }
        }
      }
      break;
    case KeyBind.Ingame_Jump:
      if ( LocalPlayerAccount != null ) {
        // Jump is recorded only off the world map. Unlike movement, it has no run-status or
        // process-mode check.
        if ( !LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly )
          Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)Bind] = Source;
      }
      break;
    // shooting keys
    case KeyBind.Ingame_UseAbility1:
    case KeyBind.Ingame_UseAbility2:
    case KeyBind.Ingame_UseAbility3:
    case KeyBind.Ingame_UseAbility4:
    case KeyBind.Ingame_UseAbility5:
    case KeyBind.Ingame_UseAbility6:
    case KeyBind.Ingame_UseAbility7:
    case KeyBind.Ingame_UseAbility8:
    case KeyBind.Ingame_UseAbility9:
    case KeyBind.Ingame_UseAbility0:
    case KeyBind.Ingame_MouseAbility1_UKB1:
    case KeyBind.Ingame_MouseAbility2_UKB1:
    case KeyBind.Ingame_MouseAbility3_UKB1:
    case KeyBind.Ingame_MouseAbility4_UKB1:
    case KeyBind.Ingame_MouseAbility5_UKB1:
    case KeyBind.Ingame_MouseAbility6_UKB1:
    case KeyBind.Ingame_MouseAbility7_UKB1:
    case KeyBind.Ingame_UseAbility11:
    case KeyBind.Ingame_UseAbility12:
    case KeyBind.Ingame_UseAbility13:
    case KeyBind.Ingame_UseAbility14:
    case KeyBind.Ingame_UseAbility15:
    case KeyBind.Ingame_UseAbility16:
    case KeyBind.Ingame_UseAbility17:
    case KeyBind.Ingame_UseAbility18:
    case KeyBind.Ingame_UseAbility19:
    case KeyBind.Ingame_UseAbility20:
    case KeyBind.Ingame_UseAbility21:
    case KeyBind.Ingame_UseAbility22:
    case KeyBind.Ingame_UseAbility23:
    case KeyBind.Ingame_UseAbility24:
    case KeyBind.Ingame_UseAbility25:
    case KeyBind.Ingame_UseAbility26:
    case KeyBind.Ingame_UseAbility27:
    case KeyBind.Ingame_UseAbility28:
    case KeyBind.Ingame_UseAbility29:
    case KeyBind.Ingame_UseAbility30:
      break;
    // consumable keys
    case KeyBind.Ingame_UseCrate:
    case KeyBind.Ingame_UsePlatform:
    case KeyBind.Ingame_UseShield:
    case KeyBind.Ingame_UseBallOfLight:
    case KeyBind.Ingame_UseFlare:
    case KeyBind.Ingame_UseLightSnake:
    case KeyBind.Ingame_UseFlashOfLight:
      // Consumable binds are recorded without any run-status, map or pause check.
      Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)Bind] = Source;
      break;
    // Confirm keys
    case KeyBind.Ingame_ConfirmOrAction2:

      //first, if a window is in focus, let it handle it
      if ( ZenmevelGUIManager.Instance.WindowTakingKeyboardInput != null )
        if ( ZenmevelGUIManager.Instance.WindowTakingKeyboardInput.HandleKeyboardNavigation(
           KeyBind.Menu_ConfirmOrAction2 ) )
          return;

      // When the focused window declines, every visible window in AllWindows order is offered
      // Menu_ConfirmOrAction2, and the first to handle it stops the loop. The focused window can
      // be asked a second time here.
      bool confirmHandled = false;
      for ( int i = 0; i < ZenmevelGUIManager.Instance.AllWindows.Count; i++ ) {
        AbstractZenmevelWindow Window = ZenmevelGUIManager.Instance.AllWindows[i];
        if ( Window.ShouldBeDrawnNextGUIFrame == false )
          continue;
        if ( Window.HandleKeyboardNavigation( KeyBind.Menu_ConfirmOrAction2 ) ) {
          confirmHandled = true;
          break;
        }
      }
      if ( confirmHandled )
        return;

      // If no window used the key, confirm is dropped at game start or while the world map is
      // locally paused.
      if ( Instance.RunStatus == RunStatus.GameStart ) {
        return;
      }

      if ( LocalPlayerAccount != null &&
        LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly &&
        LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsWorlMapLocallyPausedNonSim) {
        return;
      }

      // The original Ingame bind is recorded, not the Menu bind that the windows were offered.
      Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)Bind] = Source;
      break;
    case KeyBind.OpenDebugMenu:
      // This toggle has no developer-mode check.
      if ( DeveloperHijinksWindow.Instance.ShouldBeDrawnNextGUIFrame )
        DeveloperHijinksWindow.Instance.Close();
      else
        DeveloperHijinksWindow.Instance.Show();
      break;
    case KeyBind.TriggerAllPointsOfInterest:
      // Allowed only in a test world or in developer mode, with a player entity in a chunk,
      // outside game start and server mode.
      if ( RunStatus == RunStatus.GameStart ||
          ProcessMode == ProcessMode.MultiplayerServer ||
          ( World.Instance.IsTestWorld == false && Instance.IsDeveloperMode == false ) ||
          LocalPlayerAccount == null || LocalPlayerAccount.CurrentlyControlledEntity == null ||
          LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk == null )
        break;
      var chunk = LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk;
      // Tiles are indexed row first. Each Unexplored tile gets its own queued exploration ability
      // aimed at (x, y), so three unexplored tiles queue three uses.
      for ( int y = 0; y < chunk.CurrentHeightInTiles; y++ )
        for ( int x = 0; x < chunk.CurrentWidthInTiles; x++ )
          if ( chunk.Tiles[y][x].PointOfInterestType == TilePointOfInterestType.Unexplored ) {
            //don't trigger hidden items here; that lets people calc out where they should be without the multi-key tiebreaker
            var item = QueuedAbilityUse.Create(
                  LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID,
                  Ability.Create( AbilityType.TriggerExplorationOfPointOfInterest ) );
            item.TargetPoint.X = x;
            item.TargetPoint.Y = y;
            LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.QueueAbilityUse( item );
          }
      if ( Instance.ProcessMode == ProcessMode.SinglePlayer ) {
        //we need to mark dungeon map as needing a refresh once we're sure the chunk is cleared
        DungeonMetadata dungeon = chunk.Metadata.DungeonNode.Dungeon;
        // In single-player, every node of the chunk's dungeon is marked scouted and saved. Both
        // maps are then flagged to redraw the next time they are shown.
        for ( int i = 0; i < dungeon.DungeonNodeList.Count; i++ ) {
          dungeon.DungeonNodeList[i].HasBeenScouted = true;
        }
        chunk.Region.MarkInteriorAsNeedingToBeSavedToDisk();
        chunk.Region.MarkRegionAsNeedingToBeSavedToDisk();
        DungeonMap.Instance.MapShouldRefreshOnNextDisplay = true;
        RegionMap.Instance.MapShouldRefreshOnNextDisplay = true;
      }
      break;
    case KeyBind.SwitchDirectlyTargetedEntity:
      Instance.NonSim_TryToDirectlyTargetADifferentHostileEntity();
      break;
    case KeyBind.SwitchActiveAbilityBar:
      if ( LocalPlayerAccount == null || LocalPlayerAccount.CurrentlyControlledEntity == null ||
           LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData == null )
        break;
      LocalPlayerAccount.SwitchActiveUsablesInventoryRowToNext( LocalPlayerAccount.CurrentlyControlledEntity.Inventory );
      break;
    case KeyBind.SwitchActiveAbilityBarReverse:
      if ( LocalPlayerAccount == null || LocalPlayerAccount.CurrentlyControlledEntity == null ||
           LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData == null )
        break;
      LocalPlayerAccount.SwitchActiveUsablesInventoryRowToPrevious( LocalPlayerAccount.CurrentlyControlledEntity.Inventory );
      break;
    case KeyBind.SwitchFirstMouseAbilitySlot_UKB2:
      if ( ChunkNonGUIHUD.IsDisplayingInventory )
        return;
      // The first mouse ability offset wraps within 0 to 9. For example, 9 steps to 10 and is
      // reset to 0.
      Instance.GameSettings.FirstMouseAbilityOffset += 1;
      if ( Instance.GameSettings.FirstMouseAbilityOffset >= 10 )
        Instance.GameSettings.FirstMouseAbilityOffset = 0;
      break;
    case KeyBind.SwitchFirstMouseAbilitySlotReverse_UKB2:
      if ( ChunkNonGUIHUD.IsDisplayingInventory )
        return;
      // In reverse, 0 steps to -1 and wraps to 9. Both directions are ignored while the inventory
      // is displayed.
      Instance.GameSettings.FirstMouseAbilityOffset -= 1;
      if ( Instance.GameSettings.FirstMouseAbilityOffset < 0 )
        Instance.GameSettings.FirstMouseAbilityOffset = 9;
      break;
    case KeyBind.ResetAimingReticle:
      // Clearing the directly targeted entity resets the aiming reticle.
      NonSim_DirectlyTargettedEntity = null;
      break;
    // menu keys
    case KeyBind.OpenMenu_System:

      //first, if a window is in focus, let it handle it
      AbstractZenmevelWindow focusedWindow = ZenmevelGUIManager.Instance.GetWindowThatIsTakingKeyboardInput();
      // A focused window gets Menu_Cancel only for itself. If it declines, the escape menu opens
      // without trying the other windows.
      if ( focusedWindow != null ) {
        if ( focusedWindow.HandleKeyboardNavigation( KeyBind.Menu_Cancel ) )
          return;
      } else {
        // With no focused window, visible windows are tried in order. The escape menu opens only
        // if none of them handles the cancel.
        bool result = false;
        for ( int i = 0; i < ZenmevelGUIManager.Instance.AllWindows.Count; i++ ) {
          AbstractZenmevelWindow Window = ZenmevelGUIManager.Instance.AllWindows[i];
          if ( Window.ShouldBeDrawnNextGUIFrame == false )
            continue;
          if ( Window.HandleKeyboardNavigation( KeyBind.Menu_Cancel ) ) {
            result = true;
            break;
          }
        }
        if ( result )
          return;
      }

      EscapeMenu.Instance.Show();
      break;
    case KeyBind.OpenInventory_Usable2:
    case KeyBind.OpenInventory_Enchants2:
      if ( LocalPlayerAccount != null && LocalPlayerAccount.CurrentlyControlledEntity != null &&
        LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly == false) {

        // Pressing the bind for the mode already shown toggles the display. Pressing the other
        // mode's bind always shows the inventory in that mode. For example, while Usables is
        // shown, the enchants bind switches to Enchants and plays "Extend".
        InventoryMode modeToUse = InventoryMode.Usables;
        switch ( Bind ) {
        case KeyBind.OpenInventory_Usable2:
          modeToUse = InventoryMode.Usables;
          break;
        case KeyBind.OpenInventory_Enchants2:
          modeToUse = InventoryMode.Enchants;
          break;
        }

        // The comparison uses the old mode, so it must come before InventoryMode is overwritten.
        if ( ChunkNonGUIHUD.InventoryMode == modeToUse )
          ChunkNonGUIHUD.IsDisplayingInventory = !ChunkNonGUIHUD.IsDisplayingInventory;
        else
          ChunkNonGUIHUD.IsDisplayingInventory = true;
        ChunkNonGUIHUD.InventoryMode = modeToUse;
        if ( ChunkNonGUIHUD.IsDisplayingInventory )
          Instance.PlaySound( "Extend", SoundType.Interface );
        else
          Instance.PlaySound( "Constrain", SoundType.Interface );
      }
      break;
    case KeyBind.OpenInventory_Commodities:
      if ( LocalPlayerAccount != null && LocalPlayerAccount.CurrentlyControlledEntity != null ) {
        if ( SettlementStockpileWindow.Instance.ShouldBeDrawnNextGUIFrame )
          SettlementStockpileWindow.Instance.Close();
        else
          SettlementStockpileWindow.Instance.Show();
      }
      break;
    case KeyBind.OpenReference_Planning:
      if ( LocalPlayerAccount != null && LocalPlayerAccount.CurrentlyControlledEntity != null ) {
        if ( ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame ) {
          ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
        } else {
          ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
          // Opening the reference menu always resets it to the Master section.
          ReferenceMenu.Instance.SetSectionDisplay( ReferenceMenu.ReferenceSection.Master );
        }
      }
      break;
    case KeyBind.Menu_CursorDown:
    case KeyBind.Menu_CursorUp:
    case KeyBind.Menu_CursorLeft:
    case KeyBind.Menu_CursorRight:
    case KeyBind.Menu_ConfirmOrAction2:
    case KeyBind.Menu_SwitchToNextMainTab:

      // Navigation goes only to the focused window, and whether it was handled is ignored.
      if ( ZenmevelGUIManager.Instance.WindowTakingKeyboardInput != null )
        ZenmevelGUIManager.Instance.WindowTakingKeyboardInput.HandleKeyboardNavigation( Bind );

      break;
    case KeyBind.Menu_Cancel:

      // Cancel is offered to the focused window. With no focus, visible windows are tried only at
      // game start, and otherwise the press does nothing.
      if ( ZenmevelGUIManager.Instance.WindowTakingKeyboardInput != null ) {
        if ( ZenmevelGUIManager.Instance.WindowTakingKeyboardInput.HandleKeyboardNavigation( Bind ) )
          return;
      } else if ( Instance.RunStatus == RunStatus.GameStart ) {
        bool result = false;
        for ( int i = 0; i < ZenmevelGUIManager.Instance.AllWindows.Count; i++ ) {
          AbstractZenmevelWindow Window = ZenmevelGUIManager.Instance.AllWindows[i];
          if ( Window.ShouldBeDrawnNextGUIFrame == false )
            continue;
          if ( Window.HandleKeyboardNavigation( Bind ) ) {
            result = true;
            break;
          }
        }
        if ( result )
          return;
      }
      break;
    }
  }

  /// <summary>
  /// Runs on key down with an analog magnitude. The bind and its source are recorded as active
  /// before the aim handling below.
  /// </summary>
  public void LogKeyDown( KeyBind Bind, InputSource Source, float PositiveMagnitude ) {
    if ( ShouldDisableInput )
      return;

    ActiveKeyBinds[(int)Bind] = Source;
    switch ( Bind ) {
    case KeyBind.Ingame_AimUp:
      // The reticle offset moves by the magnitude times 100, rounded. A magnitude of 0.37 moves it
      // 37 units, and up decreases Y.
      NonSim_DirectlyTargetedAimingReticleRelativePoint.Y -= Mathf.RoundToInt( PositiveMagnitude * 100 );
      // The cursor move time is set one minute in the past rather than to now.
      lastCursorMovedTime = DateTime.Now.AddMinutes( -1.0 );
      Instance.NonSim_LastUsedInputSource = Source;
      break;
    case KeyBind.Ingame_AimDown:
      NonSim_DirectlyTargetedAimingReticleRelativePoint.Y += Mathf.RoundToInt( PositiveMagnitude * 100 );
      lastCursorMovedTime = DateTime.Now.AddMinutes( -1.0 );
      Instance.NonSim_LastUsedInputSource = Source;
      break;
    case KeyBind.Ingame_AimLeft:
      NonSim_DirectlyTargetedAimingReticleRelativePoint.X -= Mathf.RoundToInt( PositiveMagnitude * 100 );
      lastCursorMovedTime = DateTime.Now.AddMinutes( -1.0 );
      Instance.NonSim_LastUsedInputSource = Source;
      break;
    case KeyBind.Ingame_AimRight:
      NonSim_DirectlyTargetedAimingReticleRelativePoint.X += Mathf.RoundToInt( PositiveMagnitude * 100 );
      lastCursorMovedTime = DateTime.Now.AddMinutes( -1.0 );
      Instance.NonSim_LastUsedInputSource = Source;
      break;
    }
  }
  #endregion

  #region Viewport Handling

  /// <summary>
  /// Cursor-relative points become viewport points by adding the viewport offset. With ViewportX at
  /// 320, a cursor X of 10 becomes 330.
  /// </summary>
  public ZenmevelPoint PointFromCursor( ZenmevelPoint P ) {
    return PointFromCursor( P.X, P.Y );
  }
  public ZenmevelPoint PointFromCursor( int X, int Y ) {
    return ZenmevelPoint.Create( X + ViewportX, Y + ViewportY );
  }
  public ZenmevelPoint PointToCursor( ZenmevelPoint P ) {
    ZenmevelPoint result = PointToCursor( P.X, P.Y );
    return ZenmevelPoint.Create( result.X, result.Y );
  }
  public ZenmevelPoint PointToCursor( int X, int Y ) {
    // Subtracting the offset is the exact inverse of PointFromCursor, so 330 maps back to 10.
    X -= ViewportX; Y -= ViewportY;
    return ZenmevelPoint.Create( X, Y );
  }
  #endregion

  #region Network Handling

  public void DoNetworkHandling() {
  }


  /// <summary>
  /// A disconnect that arrives after this side has returned to game start is ignored.
  /// </summary>
  public void ServerHasDisconnectedClient( int PlayerNumber, int ConnectionIndex ) {
    //we may have quit the game without letting them know, so trap for that
    if ( Instance.RunStatus == RunStatus.GameStart )
      return;

    // An unknown connection index yields no account, and nothing happens.
    PlayerAccount Account = World.Instance.GetPlayerAccountByConnectionIndex( ConnectionIndex );
    if ( Account != null ) {
      // An account without a controlled entity is handled at once. Otherwise a disconnection
      // ability is queued for that entity.
      if ( Account.CurrentlyControlledEntity == null ) {
        Account.HandleAccountHasDisconnected();
      } else {
        // The ability goes on the game-level queue rather than a chunk queue, as the inline note
        // explains.
        QueuedAbilityUse Item = QueuedAbilityUse.Create( Account.CurrentlyControlledEntity.PrimaryKeyID,
            Ability.Create( AbilityType.ProcessDisconnectionOfPlayerControllingEntity ) );
        //we have to use the High Level Global here, because it's on the main thread
        Game.Instance.QueueAbilityUse( Item );
      }
    }
  }

  public void ClientDisconnectedFromServer( string Message ) {
    // Whether this was an in-game client is computed first, because the status setters below
    // overwrite both values.
    bool wasInGame = Instance.ProcessMode == ProcessMode.MultiplayerClient && Instance.RunStatus != RunStatus.GameStart;
    // Teardown runs in order: unfreeze the loop, clear game state, flag the disconnect, reset to
    // game start and single-player, shut the client down, then show the main menu.
    FreezeGameLoop = false; //in case it was pre-emptively frozen
    ClearAllTraceOfExistingGame();
    DisconnectedFromServer = true;
    Instance.SetRunStatus( RunStatus.GameStart );
    Instance.SetProcessMode( ProcessMode.SinglePlayer );
    NetworkClientWrapper.Instance.ShutDown( false ); //don't want to try to disconnect again :/
    MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;

    // A client still at game start gets the connection-failed popup, and an in-game client gets
    // the disconnected popup. Both popups add the server's message on a new line.
    if ( wasInGame == false ) {
      Instance.ShowModelessPopup( Language.Current.GetValue( "ConnectionFailedT" ),
        Language.Current.GetValue( "ConnectionFailed1" ) + "\n" + Message );
    } else {
      Instance.ShowModelessPopup( Language.Current.GetValue( "DisconnectedT" ), Language.Current.GetValue( "Disconnected1" ) + "\n" + Message );
    }
  }
  #endregion

}
