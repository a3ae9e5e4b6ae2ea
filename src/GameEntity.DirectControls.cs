using System;

using Zenmevel.Universal;
using UnityEngine;

public partial class GameEntity
{
  /// <summary>
  /// Per-frame translation of the local player's held and freshly pressed bindings into movement,
  /// jumps, ability uses and contact actions. Only Actor entities take part. When the entity counts
  /// as absent for new ability use, an input-capturing menu is open, or cross-chunk effects are
  /// queued, the entity receives no new input and is only brought to a stop.
  /// </summary>
  public void ProcessChangesFromDirectControlsForLocalPlayer()
  {
    if (TypeData.Category != GameEntityCategory.Actor) return;

    float XPoint = 0;
    float YPoint = 0;

    if (GetIsConsideredAbsentFromChunk(AbsenteeType.NewAbilityUse)
      || SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame
      || InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame
      || EditInputBindingWindow.Instance.ShouldBeDrawnNextGUIFrame
      || ChatPopup.Instance.ShouldBeDrawnNextGUIFrame
      || EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame
      || ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame
      || CraftingCategoryMenu.Instance.ShouldBeDrawnNextGUIFrame
      || CraftingEquipKnownMenu.Instance.ShouldBeDrawnNextGUIFrame
      || CraftingCraftNewMenu.Instance.ShouldBeDrawnNextGUIFrame
      || ViewUnlocksMenu.Instance.ShouldBeDrawnNextGUIFrame
      || ChangeDifficultyInterface.Instance.ShouldBeDrawnNextGUIFrame
      || SettlementStockpileWindow.Instance.ShouldBeDrawnNextGUIFrame
      || Game.Instance.QueuedCrossChunkEffects.Count > 0
      )
    {
      //if we suddenly went from moving to not, zero it out or whatever else needs to happen.
      if (XPoint != ActorInstanceSubData.TargetMovementDeltaX || YPoint != ActorInstanceSubData.TargetMovementDeltaY)
      {
        // XPoint and YPoint are still 0 here, so this queues a zero movement only when the current
        // target is non-zero, which stops a player who was moving when the menu opened.
        if (CurrentChunk != null)
          QueueMovementCommand(XPoint, YPoint); 
      }
    }
    else
    {


      float rate = GetEffectiveBaseMaximumMovementRate(); //get our actual correct rate first
      // Holding the walk binding divides the rate by 4, so the character walks at a quarter of
      // its rate. For example, a base rate of 8 becomes 2 per axis.
      if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Walk] != InputSource.None)
        rate /= 4f;

      // East and west both add to XPoint, so holding both cancels to 0 instead of one direction
      // winning.
      if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Right] != InputSource.None)
        XPoint += rate;
      if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Left] != InputSource.None)
        XPoint += -rate;

      // Y grows downward here: north and jump subtract from YPoint, and south adds to it.
      if (GetEffectiveCanFly(false))
      {
        if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Up] != InputSource.None)
          YPoint += -rate;
        if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Down] != InputSource.None)
          YPoint += rate;
      }
      else //don't have fly, but can jump
      {
        // A jump uses the jump rate instead of the movement rate, and it applies for as long as
        // the binding is held, not only on the first press.
        if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Jump] != InputSource.None)
          YPoint += -GetEffectiveMaximumJumpRate();

        if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Down] != InputSource.None)
          //really we could do nothing here and use the resting speed
          YPoint += rate;
      }


      // A movement command is queued only when the target differs from the current one, so holding
      // a steady direction does not requeue every frame.
      if (ActorInstanceSubData != null && CurrentChunk != null)
      {
        if (XPoint != ActorInstanceSubData.TargetMovementDeltaX || YPoint != ActorInstanceSubData.TargetMovementDeltaY)
        {
          QueueMovementCommand(XPoint, YPoint);

          //check for the removal of the temporary "invincibility just after arriving from travel" condition
          if ((Mathf.RoundToInt(XPoint) != 0 || Mathf.RoundToInt(YPoint) != 0)
            && GetHasCondition(OngoingConditionType.JustEnteredChunkInvincibility)
            && !Game.Instance.GetAreThereAnyPendingAbilityUsesForEntity(this, AbilityType.RemoveJustEnteredChunkInvincibilityFromPlayerEntity)
            )
          {
            //queue up the removal
            CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(
              PrimaryKeyID, Ability.Create(AbilityType.RemoveJustEnteredChunkInvincibilityFromPlayerEntity)));
          }
        }
      }
      // This is the press-edge buffer rather than the held state, so each physical jump press is
      // handled once. It is cleared at the end of this block.
      if (Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyBind.Ingame_Jump] != InputSource.None)
      {
        bool currentJumpDisabled = GetIsCurrentJumpDisabled();
        // When the current jump is disabled but more jumps remain, the jump counter advances and
        // the jump timer restarts. When every jump is used up, the press instead fires a
        // double-jump item from the inventory, if one is found.
        if (currentJumpDisabled && !GetAreAllJumpsDisabled())
        {
          if (ActorInstanceSubData != null)
          {
            ActorInstanceSubData.NumberOfJumpsUsed++;
            ActorInstanceSubData.ElapsedJumpTimeThisJump = 0f;
          }
        }
        else if (currentJumpDisabled && CurrentChunk != null && Inventory != null)
        {
          //get the item associated with double jumps from my inventory
          InventoryItem item = Inventory.FindSlotWithCanBeTriggeredByDoubleJump();
          // The item may be null when nothing in the inventory responds to a double jump; the
          // called method returns false in that case.
          TryToUseAbilityDirectlyFromInventoryItem(item);
        }

        Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyBind.Ingame_Jump] = InputSource.None;
      }

      //we check these bits first and set the flag in order to ensure hard collision checks can only really occur once for any of these
      for (int i = 0; i < AbilityTypeData.KeyBindsThatCanDirectlyTriggerAbilities.Count; i++)
      {
        KeyBind kb = AbilityTypeData.KeyBindsThatCanDirectlyTriggerAbilities[i];
        if (Game.Instance.ActiveKeyBinds[(int)kb] != InputSource.None)
        {
          if (CurrentChunk != null && Inventory != null)
          {
            InventoryItem item = Inventory.FindSlotWithCanBeTriggeredByKeyBind(kb);
            TryToUseAbilityFromItem(kb, item, true, false, Game.Instance.ActiveKeyBinds[(int)kb], false);
          }
        }
      }

      //Clean moment: We need to check these bits last, to try to get the same result, do really eventually we only process one of these things
      if (Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyBind.Ingame_ConfirmOrAction2] != InputSource.None)
      {
        // The press is consumed before anything else runs, so one press triggers at most one of
        // the actions below, chosen in a fixed priority order: respawn, chunk recreation, loot
        // bag, door, NPC rescue, then other interactions.
        Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyBind.Ingame_ConfirmOrAction2] = InputSource.None;

        //now see which of these things we should be doing

        bool doneAlready = false;

        //death is first, nothing else matters
        if (TypeData.IsDeadPlayer)
        {
          doneAlready = true;

          //if this is the local player that is not pending a respawn, try to respawn.
          if (!PickNewCharacterMenu.Instance.GetShouldDisallowFurtherRequestsToStartSelectionOfNewCharacter())
          {
            //need to queue this up as an ability use as well, just in case
            QueuedAbilityUse abilityUse = QueuedAbilityUse.Create(this.PrimaryKeyID,
              Ability.Create(AbilityType.StartNewCharacterSelection));

            Game.Instance.QueueAbilityUse(abilityUse);

            // This flag is set right after queueing so that later presses are refused while the
            // server answers.
            PickNewCharacterMenu.Instance.IsWaitingOnChoicesFromServer = true;
          }
        }

        //if the current chunk is invalid, try to respawn the chunk..
        //not entirely sure how or why this would ever happen anymore.
        if (!doneAlready && CurrentChunk != null && CurrentChunk.CalculateChunkIsInvalid(this))
        {
          doneAlready = true;
          TryToUseAbility(Ability.Create(AbilityType.RecreateDefunctChunk), null);
        }

        if (!doneAlready)
        {
          // Every step from here on dereferences CurrentChunk without a null check. They rely on
          // the earlier checks having set doneAlready or on a chunk being present.
          GameEntity openableItem = CurrentChunk.GetSingleCollidingEntityOfType(GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular),
            CollisionType.WithActor, InventoryItemTypeData.PlayerItemBags);

          if (openableItem != null)
          {
            TryToUseAbility(Ability.Create(AbilityType.GetAllItemsFromContainer), openableItem);

            doneAlready = true;
          }
        }

        //try to transit the world
        if (!doneAlready)
        {
          int cornerIndex;
          GameEntity doorTouching = CurrentChunk.GetCollidingEntrance(GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular), out cornerIndex);
          if (doorTouching != null)
          {          
            //check if this door is to a mission, and if so, treat as mission not dungeon node
            if (doorTouching.TypeData.Category == GameEntityCategory.StaticObject &&
              doorTouching.TypeData.StaticObjectSubData.IsDoorToMissionArea)
            {
              // The region comes from the door's own chunk, while the secret mission below is
              // taken from the player's chunk.
              Region region = doorTouching.CurrentChunk.Region;
              if (doorTouching.TypeData.StaticObjectSubData.IsDoorToSecretMissionArea)
              {
                //if this is a secret region, it will automatically have its secret mission active. so use that one
                Mission secretMission = CurrentChunk.GetSecretMissionOrNull();
                if (secretMission != null)
                {
                  // A mission door enters only when a suitable mission exists. Otherwise
                  // doneAlready stays false and the press falls through to the NPC and interaction
                  // checks.
                  TryToUseChunkTransitionAbility(AbilityType.EnterOutermostChunkOfMissionDungeon, doorTouching, cornerIndex, -1, false, false);

                  doneAlready = true;
                }
              }
              else
              {
                //if a non-secret, look for a non-secret one that is available in this region
                Mission regularMission = region.GetAvailableNonSecretMission();
                if (regularMission != null)
                {
                  TryToUseChunkTransitionAbility(AbilityType.EnterOutermostChunkOfMissionDungeon, doorTouching, cornerIndex, -1, false, false);

                  doneAlready = true;
                }
              }
            }
            else
            {
              DungeonNode node = doorTouching.GetLinkedDungeonNodeBehindDoorNonSim(cornerIndex, false);

              bool doorIsLockedToToUnexploredAreasOnly = false;

              if (node != null)
              {
                // Doors to nodes that have never been generated follow the unexplored-door lock.
                // Doors to known nodes follow the lock on all doors. Warp gates without a node
                // follow the warp-gate block.
                if (!node.GetHasEverBeenGenerated(CurrentChunk.Region))
                  doorIsLockedToToUnexploredAreasOnly = CurrentChunk.CalculateAreUnexploredDoorsLocked();
                else
                  doorIsLockedToToUnexploredAreasOnly = CurrentChunk.CalculateAreAllDoorsLocked();
              }
              else if (doorTouching.TypeData.StaticObjectSubData.EntranceAbilityType == AbilityType.EnterLinkedChunkViaWarpGate)
              {
                doorIsLockedToToUnexploredAreasOnly = CurrentChunk.CalculateAreWarpGatesBlocked();
              }

              if (!doorIsLockedToToUnexploredAreasOnly)
              {
                AbilityType entranceAbilityType = doorTouching.TypeData.StaticObjectSubData.EntranceAbilityType;
                if (entranceAbilityType != AbilityType.None)
                {
                  TryToUseChunkTransitionAbility(entranceAbilityType, doorTouching, cornerIndex, -1, false, false);

                  doneAlready = true;
                }
              }
            }
          }
        }

        //NPC rescues are here, to mirror GetCollidingOpenableItem above, so that the rescues have CMR priority over the NPC menus, in case both are stacked at the exact same place
        if(!doneAlready)
        {
          // Rescue is checked before the general interaction step, so a rescuable NPC standing on
          // an interaction menu wins the press.
          if(CurrentChunk.Metadata.DungeonNode.GetIsNPCRescueMissionNode())
          {
            GameEntity npc = GetCollidingNPC(false, false);
            // An NPC already being rescued is skipped, so a second press cannot start a duplicate
            // rescue.
            if (npc != null && !npc.GetHasCondition(OngoingConditionType.IsNPCBeingRescued))
            {
              doneAlready = true;
              TryToUseAbility(QueuedAbilityUse.Create(this, npc, Ability.Create(AbilityType.BeginRescueOfNPC)));
            }
          }
        }

        //try to interact with whatever else we are touching
        if (!doneAlready)
        {
          GameEntity collision = GetCollidingEntityWithInteractionPossibility();
          if (collision != null)
          {
            switch (collision.TypeData.PlayerInteractionInterfaceType)
            {
              case PlayerInteractionInterfaceType.CraftingInterface_Spellgem:
                doneAlready = true;
                CraftingCategoryMenu.Instance.IsCurrentlyWorkingInGrimoreMode = false;
                CraftingCategoryMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
                CraftingCategoryMenu.Instance.SetSectionDisplay(CraftingCategoryMenu.CraftingCategory.Master);
                break;

              // Each early break leaves doneAlready false, but no later step remains, so the press
              // is simply used up.
              case PlayerInteractionInterfaceType.GuardianPowerInterface:
                //must be in a city
                if (CurrentChunk.GetSettlement() == null) break;
                //tools must be unlocked
                if (!GameMechanicTypeData.Lookup[(int)GameMechanicType.GuardianPowerScrolls].IsUnlockedCalculated) break;

                doneAlready = true;
                GuardianPowerInterface.Instance.Show(false, true, FromWindowType.Normal);
                break;

              case PlayerInteractionInterfaceType.ViewCityStructuresInterface:
                //must be in a city
                if (CurrentChunk.GetSettlement() == null) break;

                doneAlready = true;
                ViewCityStructuresWindow.Instance.Show(false);
                break;

              case PlayerInteractionInterfaceType.ChangeDifficultyInterface:
                doneAlready = true;
                ChangeDifficultyInterface.Instance.ShouldBeDrawnNextGUIFrame = true;
                break;

              case PlayerInteractionInterfaceType.MissionExit:
                doneAlready = true;
                // Leaving an active mission asks for confirmation first. The exit runs only inside
                // the popup's accept callback.
                Mission currentMission = GetActualMissionIAmIn();
                if (currentMission != null)
                {
                  //show a popup
                  ConfirmPopup.Instance.Show(
                    "",
                    Language.Current.GetValue("ExitingOngoingMissionConfirmPrompt"),
                    delegate ()
                    {
                      TryToUseChunkTransitionAbility(AbilityType.ExitToParentDungeonFromMission, null, -1, -1, false, false);
                    },
                    null);
                }
                else
                {
                  TryToUseChunkTransitionAbility(AbilityType.ExitToParentDungeonFromMission, null, -1, -1, false, false);
                }
                break;

              case PlayerInteractionInterfaceType.InteriorFastTravelExit:
                doneAlready = true;
                TryToUseChunkTransitionAbility(AbilityType.ExitToParentDungeonFromInterior, null, -1, -1, false, false);
                break;

              // This case does not set doneAlready; nothing after the switch reads it.
              case PlayerInteractionInterfaceType.AdviserGuardianStone:
                ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
                ReferenceMenu.Instance.SetSectionDisplay(ReferenceMenu.ReferenceSection.ThingsToDo);
                break;

              case PlayerInteractionInterfaceType.None:
                // Both ifs can fire for the same entity, queuing two abilities from one press.
                if (collision.TypeData.CanReceivePlaceableBuilding != GameEntityType.None)
                {
                  TryToUseAbility(Ability.Create(AbilityType.ConvertBuildingSiteToBuilding), collision);
                }
                if (collision.TypeData.TransformsIntoUponPlayerInteraction != GameEntityType.None)
                {
                  TryToUseAbility(Ability.Create(collision.TypeData.AbilityTypeToUseWhenTransforming), collision);
                }
                break;
            }
          }
        }
      }

      //NOTE: The below should never be *added to* anymore.
      //Instead, new direct abilities should be added to AbilityTypeData, with both a keybind and a flag that
      //lets them pull from the inventory. 


      if (Game.Instance.NonSim_DirectlyTargettedEntity != null)
      {
        //switching chunks will immediately kill a direct target lock
        if (Game.Instance.NonSim_DirectlyTargettedEntity.CurrentChunk != this.CurrentChunk)
          Game.Instance.NonSim_DirectlyTargettedEntity = null;
      }

      //these are here to provide an opportunity to skip them in terms of dialogs in the future
      //if so, though, this will have to be rethought, as the "InitialKeyPress" stuff wouldn't be recorded
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility1, 0, 0, InputSource.None);
      // Arguments are the slot column 0–9 and a row offset 0–2 from the active usables row.
      // Binding 10 is named UseAbility0 and maps to column 9.
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility2, 1, 0, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility3, 2, 0, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility4, 3, 0, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility5, 4, 0, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility6, 5, 0, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility7, 6, 0, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility8, 7, 0, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility9, 8, 0, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility0, 9, 0, InputSource.None);
      
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility11, 0, 1, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility12, 1, 1, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility13, 2, 1, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility14, 3, 1, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility15, 4, 1, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility16, 5, 1, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility17, 6, 1, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility18, 7, 1, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility19, 8, 1, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility20, 9, 1, InputSource.None);

      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility21, 0, 2, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility22, 1, 2, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility23, 2, 2, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility24, 3, 2, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility25, 4, 2, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility26, 5, 2, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility27, 6, 2, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility28, 7, 2, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility29, 8, 2, InputSource.None);
      ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAbility30, 9, 2, InputSource.None);


      //THIS HOWEVER, is generally fine, because it simulates “key down” vs “key held down” events, and ensures the hard collisions only get checked once per button,
      //if that matters
      if (!ChunkNonGUIHUD.GetIsDraggingInventoryItem())
      {
        //Also do not allow front/back sword attacks to happen if a popup is triggering with the same click, or a menu is on.
        //We don't worry about GUI-blanketing elements like Pause or Set Location because they do that themselves if they're
        //on, so we don't need the extra protection there.
        if (!DungeonDescriptionWindow.Instance.ShouldBeDrawnNextGUIFrame
          && !DungeonNodeDescriptionWindow.Instance.ShouldBeDrawnNextGUIFrame
          && (DateTime.Now - DungeonMap.Instance.LastMapClickedTime).TotalMilliseconds > 500
          && (DateTime.Now - RegionMap.Instance.LastMapClickedTime).TotalMilliseconds > 500)
        {
          //and finally if it's over a window, don't go do any actions
          if (!ZenmevelGUIManager.Instance.GetIsZenmevelPointWithinAShownWindow(ZenmevelMouseInput.Instance.ScreenPoint))
          {
            // This swaps which mouse button uses column 0 and which uses column 1. Both then get
            // shifted by FirstMouseAbilityOffset in the helper.
            if (Game.Instance.ActiveKeyBinds[(int)KeyBind.SwapLeftAndRightMouseButtons] != InputSource.None)
            {
              if (ZenmevelMouseInput.Instance.IsUnhandledRightMouseDownOngoingEvent)
                ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_MouseAbility2_UKB1, 0, 0, InputSource.Mouse);
              if (ZenmevelMouseInput.Instance.IsUnhandledLeftMouseDownOngoingEvent)
                ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_MouseAbility1_UKB1, 1, 0, InputSource.Mouse);
            }
            else
            {
              if (ZenmevelMouseInput.Instance.IsUnhandledLeftMouseDownOngoingEvent)
                ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_MouseAbility1_UKB1, 0, 0, InputSource.Mouse);
              if (ZenmevelMouseInput.Instance.IsUnhandledRightMouseDownOngoingEvent)
                ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_MouseAbility2_UKB1, 1, 0, InputSource.Mouse);
            }
          }
        }
        
        //never allow these behaviors when there's dragging happening, though, because they can affect the direction of mouseAbility stuff
        {
          // These run even when the cursor is over a window or a map was just clicked; only
          // dragging an inventory item blocks them.
          ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_MouseAbility3_UKB1, 2, 0, InputSource.Mouse);
          ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_MouseAbility4_UKB1, 3, 0, InputSource.Mouse);
          ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_MouseAbility5_UKB1, 4, 0, InputSource.Mouse);
          ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_MouseAbility6_UKB1, 5, 0, InputSource.Mouse);
          ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_MouseAbility7_UKB1, 6, 0, InputSource.Mouse);
        }
      }

      if (World.Instance.IsTestWorld || Game.Instance.IsDeveloperMode)
      {
        if (Game.Instance.ActiveKeyBinds[(int)KeyBind.SwitchToGhostMode_UKB1] != InputSource.None)
        {
          TryToUseAbility(Ability.Create(AbilityType.SwitchToGhostMode), null);
        }
        if (Game.Instance.ActiveKeyBinds[(int)KeyBind.SwitchToNonGhostMode_UKB1] != InputSource.None)
        {
          TryToUseAbility(Ability.Create(AbilityType.SwitchToNonGhostMode), null);
        }
      }
    }
  }
    /// <summary>
    /// The X target is always replaced. A zero Y is skipped while an effect holds the Y override,
    /// so stopping input does not cancel that vertical motion.
    /// </summary>
    private void QueueMovementCommand(float NewDX, float NewDY)
    {
      if (ActorInstanceSubData == null) return;
    
      ActorInstanceSubData.TargetMovementDeltaX = NewDX;
      if (!ActorInstanceSubData.IsOverridingZeroTargetMovementDeltaY
        || NewDY != 0
        )//but don't reset it to 0 if there was an effect in place
        ActorInstanceSubData.TargetMovementDeltaY = NewDY;
    }
  
  /// <summary>
  /// The search box is widened by twice the entity's width toward the facing side and grown to
  /// twice its height, centred vertically. For example, a 10×20 box facing west becomes x−20, width
  /// 30, y−10, height 40. Facings other than west and east leave the box unchanged.
  /// </summary>
  public GameEntity GetCollidingNPC(bool MustBeGuardianStone, bool MustBeStandingStill)
  {
    ZenmevelRectangle rect = GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular);

    int addedWidth = rect.Width + rect.Width;

    //to make this more "comfortable" give an added radius to the box
    switch (ActorInstanceSubData.Facing)
    {
      case ActorFacingDirection.West:
        rect.X -= addedWidth;
        rect.Width += addedWidth;
        rect.Y -= rect.Height >> 1;
        rect.Height += rect.Height;
        break;
      case ActorFacingDirection.East:
        rect.Width += addedWidth;
        rect.Y -= rect.Height >> 1;
        rect.Height += rect.Height;
        break;
    }
    // An entity that could itself count as an NPC, and is not a player character, is excluded from
    // its own search.
    long exceptionForEntityID = -1;
    //avoid colliding with ourselves if we can be an NPC
    if (PlayerCharacterInstanceSubData == null
      && TypeData.ActorSubData.GetCanBeNPC(true, false)
      )
      exceptionForEntityID = PrimaryKeyID;

    return CurrentChunk.GetCollidingNPC(rect, MustBeGuardianStone, MustBeStandingStill, exceptionForEntityID);
  }
  
  public GameEntity GetCollidingHealer()
  {
    return CurrentChunk.GetCollidingHealer(this);
  }
  public GameEntity GetCollidingMessageObject()
  {
    ZenmevelRectangle rect = GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular);

    int addedWidth = rect.Width + rect.Width;

    //to make this more "comfortable" give an added radius to the box
    switch (ActorInstanceSubData.Facing)
    {
      case ActorFacingDirection.West:
        rect.X -= addedWidth;
        rect.Width += addedWidth;
        rect.Y -= rect.Height >> 1;
        rect.Height += rect.Height;
        break;
      case ActorFacingDirection.East:
        rect.Width += addedWidth;
        rect.Y -= rect.Height >> 1;
        rect.Height += rect.Height;
        break;
    }

    return CurrentChunk.GetCollidingMessageObject(rect, this);
  }

  private GameEntity GetCollidingEntityWithInteractionPossibility()
  {
    return GetCollidingEntityWithInteractionPossibility(PlayerInteractionInterfaceType.None);
  }
  /// <summary>
  /// This search extends by only one width in the facing direction, which is narrower than the NPC
  /// and message searches.
  /// </summary>
  public GameEntity GetCollidingEntityWithInteractionPossibility(PlayerInteractionInterfaceType RequiredInteractionType)
  {
    ZenmevelRectangle rect = GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular);

    //slightly different, based on what direction we are facing: eg only in the direction we are facing
    switch (ActorInstanceSubData.Facing)
    {
      case ActorFacingDirection.West:
        rect.X -= rect.Width;
        rect.Width += rect.Width;
        rect.Y -= rect.Height >> 1;
        rect.Height += rect.Height;
        break;
      case ActorFacingDirection.East:
        rect.Width += rect.Width;
        rect.Y -= rect.Height >> 1;
        rect.Height += rect.Height;
        break;
    }

    return CurrentChunk.GetCollidingEntityWithInteractionPossibility(rect, this, RequiredInteractionType);
  }

  public GameEntity GetCollidingEntityOfType(params GameEntityType[] EntityTypes)
  {
    ZenmevelRectangle rect = GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular);

    return CurrentChunk.GetCollidingEntityOfType(rect, this, EntityTypes);
  }
  /// <summary>
  /// Only entities that can be NPCs and have lost at least one whole point of stamina are
  /// candidates. Returns null when none are within Range. Ties keep the first one found.
  /// </summary>
  public GameEntity FindLowestHealthPlayerOrNPCInRange(int Range)
  {
    GameEntity lowestHealth = null;
    GameEntity curEnt = null;
    for (int i = 0; i < CurrentChunk.GameEntities.Count; i++)
    {
      curEnt = CurrentChunk.GameEntities[i];
      if (curEnt.TypeData.ActorSubData == null) continue;
      if (!curEnt.TypeData.ActorSubData.GetCanBeNPC(true, true)) continue;
      if (Mathf.FloorToInt(curEnt.GetLostStamina()) <= 0) continue;
      if (Mat.ApproxDistanceBetweenPointsFast(CurrentLocation, curEnt.CurrentLocation, Range) > Range) continue;
      if (lowestHealth == null || curEnt.CurrentStamina < lowestHealth.CurrentStamina)
        lowestHealth = curEnt;
    }
    return lowestHealth;
  }

  /// <summary>
  /// Returns nothing; the overload below reports whether an ability was attempted.
  /// </summary>
  private void ProcessChangesFromDirectControlsHelper(KeyBind Bind, int SlotIndex, int SlotRowOffset, InputSource Source)
  {
    ProcessChangesFromDirectControlsHelper(Bind, SlotIndex, SlotRowOffset, Source, AbilityTrigger.Normal);
  }
  private bool ProcessChangesFromDirectControlsHelper(KeyBind Bind, int SlotIndex, int SlotRowOffset, InputSource Source, AbilityTrigger TriggerType)
  {
    
    if (GetIsConsideredAbsentFromChunk(AbsenteeType.NewAbilityUse)) return false;
    if (Inventory == null) return false;
    if (CurrentChunk != null && CurrentChunk.IsChunkSimulationPaused) return false;
    switch (TypeData.Type)
    {
      case GameEntityType.PlayerBonesGameNotYetPaused:
      case GameEntityType.PlayerJustCreatedAccountIntermediateState:
      case GameEntityType.PlayerBonesGamePaused:
        return false; //wrong player type for these behaviors
    }
    
    // None means "resolve it here". Without mouse-aiming mode it is always Keyboard. In
    // mouse-aiming mode the source is taken from this step's binding, then last step's. If the
    // binding is in neither, it stays None.
    if (Source == InputSource.None)
    {
      if (!Game.Instance.GameSettings.CurrentControlMode.GetShouldAimKeyboardAbilitiesAtMouseCursor())
        Source = InputSource.Keyboard;
      else if (Game.Instance.ActiveKeyBinds[(int)Bind] != InputSource.None)
        Source = Game.Instance.ActiveKeyBinds[(int)Bind];
      else if (Game.Instance.KeyBindsActiveLastStep[(int)Bind] != InputSource.None)
        Source = Game.Instance.KeyBindsActiveLastStep[(int)Bind];
    }

    bool isFromMouse = Source == InputSource.Mouse;

    if (isFromMouse)
    {
      // Mouse slots wrap within 0–9. For example, with an offset of 3, slot 8 becomes 11, which
      // wraps to 1. This assumes the offset is below 10.
      SlotIndex += Game.Instance.GameSettings.FirstMouseAbilityOffset;
      if (SlotIndex >= 10) SlotIndex -= 10;
    }

    ZenmevelPoint p = ZenmevelPoint.ZeroZeroPoint;
    p.Y = GetAssociatedPlayerAccount().GetCurrentlyActiveUsablesInventoryRowIndex(Inventory, SlotRowOffset);
    p.X = SlotIndex;
    InventoryItem item = Inventory.GetItemAtPoint(InventoryMode.Usables, p);
    bool isDoubleJump = false;
    switch (TriggerType)
    {
      // For a double-jump trigger, the slot must hold an item whose ability allows double-jump
      // triggering; otherwise nothing is used.
      case AbilityTrigger.DoubleJump:
        isDoubleJump = true;
        if (item == null) return false;
        Ability ab = item.GetAssociatedAbility();
        if (ab == null || !ab.TypeData.CanBeTriggeredByDoubleJump) return false;
        break;
    }

    return TryToUseAbilityFromItem(Bind, item, isDoubleJump, false, Source, false);
  }
  /// <summary>
  /// Fires on key down (or ForceKeyDown) and fires the on-release effect only when down is absent
  /// and the binding was active last step. Returns false when there is no item or no ability.
  /// </summary>
  public bool TryToUseAbilityFromItem(KeyBind Bind, InventoryItem Item, bool ForceKeyDown, bool ForceKeyUp, InputSource Source, bool IsFromClickingAbilitySlot)
  {
    switch (TypeData.Type)
    {
      case GameEntityType.PlayerBonesGameNotYetPaused:
      case GameEntityType.PlayerJustCreatedAccountIntermediateState:
      case GameEntityType.PlayerBonesGamePaused:
        return false; //wrong player type for these behaviors
    }
    if (this.CurrentChunk != null && this.CurrentChunk.IsChunkSimulationPaused) return false;
    if (GetIsConsideredAbsentFromChunk(AbsenteeType.NewAbilityUse)) return false;

    Ability ability = null;
    if (Item != null)
      ability = Item.GetAssociatedAbility();

    if (ability != null)
    {
      GameEntity entityTarget = Game.Instance.NonSim_DirectlyTargettedEntity;
      if (ability.TypeData.ShouldIgnoreDirectTargetingAndDirectionalTargeting) entityTarget = null;

      //if this is a key based attack, for a type of user that doesn't want keyboard aiming, but where we do not have a direct target
      //under the mouse cursor, then do the mouse targeting behavior.
      if (!IsFromClickingAbilitySlot && Source == InputSource.Keyboard
        && Game.Instance.GameSettings.CurrentControlMode.GetShouldAimKeyboardAbilitiesAtMouseCursor() && entityTarget == null
      )
        Source = InputSource.Mouse;

      ZenmevelPoint attackSecondaryTarget = ZenmevelPoint.ZeroZeroPoint;
      // Target priority: mouse world point, then the non-zero reticle offset when there is no
      // direct target, then the movement direction. If none applies, the point stays at zero.
      if (Source == InputSource.Mouse)
        attackSecondaryTarget = ZenmevelMouseInput.Instance.WorldPoint;
      else if ((Game.Instance.NonSim_DirectlyTargetedAimingReticleRelativePoint.X != 0
        || Game.Instance.NonSim_DirectlyTargetedAimingReticleRelativePoint.Y != 0)
        && entityTarget == null
      )
      {
        //using the reticle offset
        attackSecondaryTarget = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CalculateCenterOfMass(0);
        attackSecondaryTarget.X += Game.Instance.NonSim_DirectlyTargetedAimingReticleRelativePoint.X;
        attackSecondaryTarget.Y += Game.Instance.NonSim_DirectlyTargetedAimingReticleRelativePoint.Y;
      }
      else if (Game.Instance.GameSettings.CurrentControlMode.GetShouldUseMovementDirectedAiming() && !ability.TypeData.ShouldIgnoreDirectTargetingAndDirectionalTargeting)
      {
        int dx = 0;
        if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Left] != InputSource.None)
          dx--;
        if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Right] != InputSource.None)
          dx++;
        int dy = 0;
        if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Down] != InputSource.None)
          dy--;
        if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Up] != InputSource.None)
          dy++;

        // With no direction held, the aim follows facing: west faces 180°, anything else 0°.
        if (dx == 0 && dy == 0)
        {
          //use whatever the current facing is
          if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.ActorInstanceSubData.Facing == ActorFacingDirection.West)
            dx = -1;
          else
            dx = 1;
        }

        float angle = 0;
        // Angles step by 45°, with north (dy = 1) at 270°. This matches the downward-growing Y
        // used for movement. The target point lies 1000 units from the centre of mass.
        if (dx == 1 && dy == 0) angle = 0;
        else if (dx == 1 && dy == -1) angle = 45f;
        else if (dx == 0 && dy == -1) angle = 90f;
        else if (dx == -1 && dy == -1) angle = 135f;
        else if (dx == -1 && dy == 0) angle = 180f;
        else if (dx == -1 && dy == 1) angle = 225f;
        else if (dx == 0 && dy == 1) angle = 270f;
        else if (dx == 1 && dy == 1) angle = 315f;

        attackSecondaryTarget = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CalculateCenterOfMass(0);
        attackSecondaryTarget = Mat.GetPointFromCircleCenterD(attackSecondaryTarget, 1000, angle);
        //then it just stays that way
      }


      if (ForceKeyDown
        || Game.Instance.ActiveKeyBinds[(int)Bind] != InputSource.None)
      {
        Game.Instance.NonSim_LastUsedInputSource = Source;

        // A deploy with no aim point is placed just past the user's edge on the facing side. For
        // example, half-widths of 5 and 8 place it 5+1+8 = 14 units from the centre, clearing both
        // bodies by one unit.
        if (Mat.IsPointEmpty(attackSecondaryTarget)
          && ability.TypeData.BaseType == AbilityType.DeployItem
          && ability.RelatedItem != null && ability.RelatedItem.GrowsOrDeploysInto != GameEntityType.None)
        {
          GameEntityTypeData buildingTypeData = GameEntityTypeData.Lookup[(int)ability.RelatedItem.GrowsOrDeploysInto];

          //this checks to make sure where the person is facing is a valid spot, and sets it so that if it's not, they will put the item a little bit
          //to the left or the right of them, as appropriate, so that they can be sure the placement will work the same way as a total clientside
          //based item use right now.
          attackSecondaryTarget = CalculateCenterOfMass(buildingTypeData.BaseCollisionWithActorHeight);
          attackSecondaryTarget.Y += buildingTypeData.DeploymentHeightOffset;
          if (ActorInstanceSubData.Facing == ActorFacingDirection.West)
            attackSecondaryTarget.X -= GetEffectiveCollisionWithActorHalfWidth() + 1 + buildingTypeData.BaseCollisionWithActorHalfWidth;
          else
            attackSecondaryTarget.X += GetEffectiveCollisionWithActorHalfWidth() + 1 + buildingTypeData.BaseCollisionWithActorHalfWidth;
        }

        TryToUseAbility(ability, entityTarget, attackSecondaryTarget);
        return true;
      }
      else if (ForceKeyUp
        || Game.Instance.KeyBindsActiveLastStep[(int)Bind] != InputSource.None)
      {
        Game.Instance.NonSim_LastUsedInputSource = Source;

        TryUseOnReleaseEffectOfAbility(ability, entityTarget, attackSecondaryTarget);
        return true;
      }
    }

    return false;
  }
  /// <summary>
  /// Bypasses keybind state and aiming entirely: no target and no secondary point are given.
  /// Returns false for a null item or an item without an ability.
  /// </summary>
  public bool TryToUseAbilityDirectlyFromInventoryItem(InventoryItem Item)
  {
    if (Item == null) return false;
    switch (TypeData.Type)
    {
      case GameEntityType.PlayerBonesGameNotYetPaused:
      case GameEntityType.PlayerJustCreatedAccountIntermediateState:
      case GameEntityType.PlayerBonesGamePaused:
        return false; //wrong player type for these behaviors
    }
    if (this.CurrentChunk != null && this.CurrentChunk.IsChunkSimulationPaused) return false;
    if (GetIsConsideredAbsentFromChunk(AbsenteeType.NewAbilityUse)) return false;

    Ability ability = Item.GetAssociatedAbility();
    if (ability != null)
      return this.TryToUseAbility(ability, null);

    return false;
  }

}
