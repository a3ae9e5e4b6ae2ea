/*
 * Finds the dungeon node behind a door entity, decides whether items can be picked up or are
 * already owned, and draws the entity on the world map along with its health, shield and
 * time-to-live bars. Door lookup has two versions: GetLinkedDungeonNodeBehindDoorNonSim only reads
 * existing dungeon data, and GetLinkedDungeonNodeBehindDoorSim can also create a missing child
 * dungeon and reports which entrance to arrive at. For side-link and intra-dungeon doors, both
 * versions match a door to a link by its position among similar doors in
 * CurrentChunk.GameEntities, so that list's order matters. RenderOnWorldMap calls
 * CalculateImageToUseOnWorldMap, which updates the facing and the remembered ship and canoe images
 * from the world map movement speed. RenderHealthBar and RenderTimeToLiveBar draw through
 * ChunkNonGUIHUD.RenderPercentageBar.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class GameEntity
{
    /// <summary>
    /// Returns the node a door leads to, or null, using only data that already exists. The door's
    /// StaticObjectSubData.DoorType picks the path. WorldMapExit gives null. SideLink and
    /// IntraDungeon doors are matched to a link list by their position among similar doors in the
    /// chunk. Any other door, including one with no static sub data, either leads out to the parent
    /// dungeon (interior side) or into the child dungeon owned by this entity. AllowDebugLogging
    /// only controls whether the reason for a null result is logged.
    /// </summary>
    public DungeonNode GetLinkedDungeonNodeBehindDoorNonSim(int EntranceIndexBeingStoodAt,
        bool AllowDebugLogging)
    {
        if (TypeData.StaticObjectSubData != null
            && TypeData.StaticObjectSubData.DoorType == DoorType.WorldMapExit)
            return null;

        if (TypeData.StaticObjectSubData != null
            && TypeData.StaticObjectSubData.DoorType == DoorType.SideLink)
        {
            // Counts how many earlier doors in the chunk's entity list are also side links on the
            // same interior or exterior side. For example, if this is the third such door, myIndex
            // is 2. The loop stops when it reaches this entity.
            int myIndex = 0;
            foreach (GameEntity ge in CurrentChunk.GameEntities)
            {
                if (ge == this)
                    break;
                else if (ge.TypeData.StaticObjectSubData != null
                    && ge.TypeData.StaticObjectSubData.DoorType == DoorType.SideLink
                    && ge.TypeData.StaticObjectSubData.IsInteriorSideEntrance == TypeData.StaticObjectSubData.IsInteriorSideEntrance)
                    myIndex++;
            }
            // Interior-side doors use the current node's SideLinksTo list and exterior-side doors
            // use SideLinksFrom, so the two kinds of door are numbered separately.
            List<DungeonNode> dungeonNodes = TypeData.StaticObjectSubData.IsInteriorSideEntrance ? CurrentChunk.Metadata.DungeonNode.SideLinksTo : CurrentChunk.Metadata.DungeonNode.SideLinksFrom;
            // There are more side-link doors than links, so this door has no destination.
            if (myIndex >= dungeonNodes.Count)
            {
                if (AllowDebugLogging)
                    Debug.Log("Door index of " + myIndex + " is too high for the current side link count of " + dungeonNodes.Count + "!");
                return null;
            }
            return DungeonNode.GetNodeAtIndex(dungeonNodes, myIndex);
        }

        if (TypeData.StaticObjectSubData != null
         && TypeData.StaticObjectSubData.DoorType == DoorType.IntraDungeon)
        {
            // The interior side of an intra-dungeon door leads back up to the node that owns this
            // one. It returns null when the chunk has no metadata or the node has no parent.
            if (TypeData.StaticObjectSubData.IsInteriorSideEntrance)
            {
                if (CurrentChunk.Metadata == null || CurrentChunk.Metadata.DungeonNode.ParentNode == null)
                {
                    if (AllowDebugLogging)
                        Debug.Log("Null Parent node for current dungeon node!");
                    return null;
                }
                return CurrentChunk.Metadata.DungeonNode.ParentNode;
            }

            // Only outward (non-interior) intra-dungeon doors are counted, because their position
            // is the index into SubChunks.
            int myIndex = 0;
            foreach (GameEntity ge in CurrentChunk.GameEntities)
            {
                if (ge == this)
                    break;
                else if (ge.TypeData.StaticObjectSubData != null
                    && ge.TypeData.StaticObjectSubData.DoorType == DoorType.IntraDungeon
                    && !ge.TypeData.StaticObjectSubData.IsInteriorSideEntrance)
                    myIndex++;
            }

            // This check uses the full SubChunks count, including destroyed entries, so it cannot
            // rule out the destroyed-skipping search below finding nothing.
            if (myIndex >= CurrentChunk.Metadata.DungeonNode.SubChunks.Count)
            {
                if (AllowDebugLogging)
                    Debug.Log("Door index of " + myIndex + " is too high for the current subchunk count of " + CurrentChunk.Metadata.DungeonNode.SubChunks.Count + "!");
                return null;
            }

            DungeonNode toReturn = null;
            //In case any of the chunks in the dungeon were destroyed, skip them when working out where the door leads to,
            //so that it stays consistent across different machines.
            if (CurrentChunk.Metadata.DungeonNode.HasBeenDestroyed)
            {
                DungeonNode current = null;
                int actualIndex = 0;
                // Walks SubChunks and counts only entries that are not destroyed. For example,
                // with [A destroyed, B, C] and myIndex 1, A is skipped, B is surviving index 0 and
                // C is surviving index 1, so C is returned. If too few survive, toReturn stays
                // null.
                for (int i = 0; i < CurrentChunk.Metadata.DungeonNode.SubChunks.Count; i++)
                {
                    current = CurrentChunk.Metadata.DungeonNode.SubChunks[i];
                    if (current.HasBeenDestroyed)
                        continue;
                    if (actualIndex == myIndex)
                    {
                        toReturn = current;
                        break;
                    }
                    actualIndex++;
                }
            }
            else
                toReturn = DungeonNode.GetNodeAtIndex(CurrentChunk.Metadata.DungeonNode.SubChunks, myIndex);

            return toReturn;
        }


        // Any other door on the interior side leads out of a nested dungeon. This needs valid
        // (non-negative) ContainingGameEntityID and ParentDungeonID on the current dungeon.
        if (TypeData.StaticObjectSubData != null && TypeData.StaticObjectSubData.IsInteriorSideEntrance)
        {
            if (CurrentChunk.Metadata.DungeonNode.Dungeon.ContainingGameEntityID < 0)
            {
                if (AllowDebugLogging)
                    Debug.Log("Null ContainingEntityID for current dungeon!");
                return null;
            }
            if (CurrentChunk.Metadata.DungeonNode.Dungeon.ParentDungeonID < 0)
            {
                if (AllowDebugLogging)
                    Debug.Log("Null ParentDungeonID for current dungeon!");
                return null;
            }

            // Looks up the parent dungeon in the same region, then finds the node in it that holds
            // the current dungeon as a sub-dungeon.
            DungeonMetadata parentDungeon = CurrentChunk.Region.FindDungeonByID(CurrentChunk.Metadata.DungeonNode.Dungeon.ParentDungeonID);
            DungeonNode parentNode = parentDungeon.FindNodeBySubDungeonID(CurrentChunk.Metadata.DungeonNode.Dungeon.DungeonID);
            if (parentNode == null)
            {
                if (AllowDebugLogging)
                    Debug.Log("Could not find parentNode for current dungeon!");
                return null;
            }
            return parentNode;
        }
        else
        {
            // An exterior door leads into the dungeon whose containing entity is this door,
            // matched by PrimaryKeyID.
            DungeonMetadata childDungeon = CurrentChunk.Region.FindDungeonByContainingGameEntityID(PrimaryKeyID);

            if (childDungeon == null)
            {
                if (AllowDebugLogging)
                    Debug.Log("Could not find childDungeon for exterior-leading-in " + TypeData.Type + " (" + PrimaryKeyID + ")!");
                return null;
            }

            if (childDungeon.DungeonNodeList.Count == 0)
            {
                if (AllowDebugLogging)
                    Debug.Log("No dungeon nodes in child dungeon!");
                return null;
            }
            // Defaults to the first node. When EntranceIndexBeingStoodAt is positive, the node
            // whose ExtraExitIndex equals it is used instead. For example, 2 picks the node with
            // ExtraExitIndex 2. If no node matches, node 0 stays selected.
            DungeonNode childNode = childDungeon.DungeonNodeList[0];
            if (EntranceIndexBeingStoodAt > 0)
            {
                for (int i = 0; i < childDungeon.DungeonNodeList.Count; i++)
                {
                    DungeonNode node = childDungeon.DungeonNodeList[i];
                    if (node.ExtraExitIndex == EntranceIndexBeingStoodAt)
                    {
                        childNode = node;
                        break;
                    }
                }
            }
            // Only reachable when the first entry in DungeonNodeList is itself null.
            if (childNode == null)
            {
                if (AllowDebugLogging)
                    Debug.Log("Could not find childNode for child dungeon!");
                return null;
            }

            return childNode;
        }
    }


    /// <summary>
    /// Simulation-side version of the lookup above, with the same SideLink and IntraDungeon rules.
    /// Three things differ. It returns null straight away when there is no static sub data. When
    /// leaving to a parent dungeon, it reports the entrance to arrive at through
    /// EntranceIndexToFind. When a missing child dungeon is being generated by this process, it
    /// creates that dungeon instead of failing.
    /// </summary>
    public DungeonNode GetLinkedDungeonNodeBehindDoorSim(int EntranceIndexBeingStoodAt,
        bool AllowDebugLogging, out int EntranceIndexToFind, AbilityUseResult Result)
    {
        // The out value stays 0 on every path except the interior-side exit to a parent dungeon.
        EntranceIndexToFind = 0;
        if (TypeData.StaticObjectSubData == null)
            return null;

        switch (TypeData.StaticObjectSubData.DoorType)
        {
            case DoorType.WorldMapExit:
                return null;

            case DoorType.SideLink:
                {
                    // Same door numbering as the non-sim version: count earlier side-link doors on
                    // the same side until this entity is reached.
                    int myIndex = 0;
                    foreach (GameEntity ge in CurrentChunk.GameEntities)
                    {
                        if (ge == this)
                            break;
                        else if (ge.TypeData.StaticObjectSubData != null
                            && ge.TypeData.StaticObjectSubData.DoorType == DoorType.SideLink
                            && ge.TypeData.StaticObjectSubData.IsInteriorSideEntrance == TypeData.StaticObjectSubData.IsInteriorSideEntrance)
                            myIndex++;
                    }
                    List<DungeonNode> dungeonNodes = TypeData.StaticObjectSubData.IsInteriorSideEntrance ? CurrentChunk.Metadata.DungeonNode.SideLinksTo : CurrentChunk.Metadata.DungeonNode.SideLinksFrom;
                    if (myIndex >= dungeonNodes.Count)
                    {
                        if (AllowDebugLogging)
                            Debug.Log("Door index of " + myIndex + " is too high for the current side link count of " + dungeonNodes.Count + "!");
                        return null;
                    }
                    return DungeonNode.GetNodeAtIndex(dungeonNodes, myIndex);
                }

            case DoorType.IntraDungeon:
                {
                    if (TypeData.StaticObjectSubData.IsInteriorSideEntrance)
                    {
                        if (CurrentChunk.Metadata == null || CurrentChunk.Metadata.DungeonNode.ParentNode == null)
                        {
                            if (AllowDebugLogging)
                                Debug.Log("Null Parent node for current dungeon node!");
                            return null;
                        }
                        return CurrentChunk.Metadata.DungeonNode.ParentNode;
                    }


                    // Outward intra-dungeon doors are numbered by their order in the chunk's
                    // entity list, matching the SubChunks index.
                    int myIndex = 0;
                    foreach (GameEntity ge in CurrentChunk.GameEntities)
                    {
                        if (ge == this)
                            break;
                        else if (ge.TypeData.StaticObjectSubData != null
                            && ge.TypeData.StaticObjectSubData.DoorType == DoorType.IntraDungeon
                            && !ge.TypeData.StaticObjectSubData.IsInteriorSideEntrance)
                        {
                            myIndex++;
                        }
                    }

                    if (myIndex >= CurrentChunk.Metadata.DungeonNode.SubChunks.Count)
                    {
                        if (AllowDebugLogging)
                            Debug.Log("Door index of " + myIndex + " is too high for the current subchunk count of " + CurrentChunk.Metadata.DungeonNode.SubChunks.Count + "!");
                        return null;
                    }

                    DungeonNode toReturn = null;
                    //In case any of the chunks in the dungeon were destroyed, skip them when working out where the door leads to,
                    //so that it stays consistent across different machines.
                    if (CurrentChunk.Metadata.DungeonNode.HasBeenDestroyed)
                    {
                        DungeonNode current = null;
                        int actualIndex = 0;
                        // When the current node's HasBeenDestroyed flag is set, destroyed
                        // sub-chunks are skipped. This keeps the surviving index the same on every
                        // machine. It returns null if fewer entries survive than myIndex + 1.
                        for (int i = 0; i < CurrentChunk.Metadata.DungeonNode.SubChunks.Count; i++)
                        {
                            current = CurrentChunk.Metadata.DungeonNode.SubChunks[i];
                            if (current.HasBeenDestroyed)
                                continue;
                            if (actualIndex == myIndex)
                            {
                                toReturn = current;
                                break;
                            }
                            actualIndex++;
                        }
                    }
                    else
                        toReturn = DungeonNode.GetNodeAtIndex(CurrentChunk.Metadata.DungeonNode.SubChunks, myIndex);

                    return toReturn;
                }


            default:
                {
                    // The interior side of a door that is not a side link or intra-dungeon door
                    // exits the nested dungeon into the node of the parent dungeon that contains
                    // it.
                    if (TypeData.StaticObjectSubData.IsInteriorSideEntrance)
                    {
                        if (CurrentChunk.Metadata.DungeonNode.Dungeon.ContainingGameEntityID < 0)
                        {
                            if (AllowDebugLogging)
                                Debug.Log("Null ContainingEntityID for current dungeon!");
                            return null;
                        }
                        if (CurrentChunk.Metadata.DungeonNode.Dungeon.ParentDungeonID < 0)
                        {
                            if (AllowDebugLogging)
                                Debug.Log("Null ParentDungeonID for current dungeon!");
                            return null;
                        }

                        DungeonMetadata parentDungeon = CurrentChunk.Region.FindDungeonByID(CurrentChunk.Metadata.DungeonNode.Dungeon.ParentDungeonID);
                        DungeonNode parentNode = parentDungeon.FindNodeBySubDungeonID(CurrentChunk.Metadata.DungeonNode.Dungeon.DungeonID);
                        if (parentNode == null)
                        {
                            if (AllowDebugLogging)
                                Debug.Log("Could not find parentNode for current dungeon!");
                            return null;
                        }
                        // Passes the current node's ExtraExitIndex back so the caller knows which
                        // entrance of the parent corresponds to this exit.
                        EntranceIndexToFind = CurrentChunk.Metadata.DungeonNode.ExtraExitIndex;
                        return parentNode;
                    }
                    else
                    {
                        DungeonMetadata childDungeon = CurrentChunk.Region.FindDungeonByContainingGameEntityID(PrimaryKeyID);

                        if (childDungeon == null)
                        {
                            // A missing child dungeon is created only when Result says this
                            // process is generating the outcome. Otherwise the method fails like
                            // the non-sim version. Doors with
                            // UsesRegionUndergroundPopulationScripts get a region underground
                            // dungeon; other doors build their own interior dungeon.
                            if (Result.IsBeingGeneratedByThisProcess)
                            {
                                if (TypeData.StaticObjectSubData.UsesRegionUndergroundPopulationScripts)
                                    childDungeon = CurrentChunk.Region.CreateUndergroundDungeon(PrimaryKeyID, TypeData.Type, CurrentChunk.Metadata.DungeonNode);
                                else
                                    childDungeon = TypeData.StaticObjectSubData.CreateInteriorDungeon(PrimaryKeyID, TypeData.Type, CurrentChunk.Region, CurrentChunk.Metadata.DungeonNode);
                            }
                            else
                            {
                                if (AllowDebugLogging)
                                    Debug.Log("Could not find childDungeon for exterior-leading-in " + TypeData.Type + " (" + PrimaryKeyID + ")!");
                                return null;
                            }
                        }

                        if (childDungeon.DungeonNodeList.Count == 0)
                        {
                            if (AllowDebugLogging)
                                Debug.Log("No dungeon nodes in child dungeon!");
                            return null;
                        }
                        // Entry node selection: node 0 unless a positive EntranceIndexBeingStoodAt
                        // matches some node's ExtraExitIndex.
                        DungeonNode childNode = childDungeon.DungeonNodeList[0];
                        if (EntranceIndexBeingStoodAt > 0)
                        {
                            for (int i = 0; i < childDungeon.DungeonNodeList.Count; i++)
                            {
                                DungeonNode node = childDungeon.DungeonNodeList[i];
                                if (node.ExtraExitIndex == EntranceIndexBeingStoodAt)
                                {
                                    childNode = node;
                                    break;
                                }
                            }
                        }
                        if (childNode == null)
                        {
                            if (AllowDebugLogging)
                                Debug.Log("Could not find childNode for child dungeon!");
                            return null;
                        }

                        return childNode;
                    }
                }
        }
    }

    /// <summary>
    /// Reports whether the locally controlled character already owns every item this entity's
    /// inventory offers. This only applies to actors flagged InventoryCanNeverBeReduced; any other
    /// entity gives false.
    /// </summary>
    public bool GetDoesLocalPlayerAlreadyHaveItemNonSim()
    {
        if (Inventory == null || this.TypeData.ActorSubData == null
            || !this.TypeData.ActorSubData.InventoryCanNeverBeReduced)
            return false;

        // A multiplayer server has no local player, so it always answers true here.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            return true;


        // While the run status is still GameStart, nothing counts as owned.
        if (Game.Instance.RunStatus == RunStatus.GameStart)
            return false;

        GameEntity local = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
        if (local == null || local.Inventory == null)
            return false;

        InventorySlot me = null;
        int counter = 0;
        // Walks the inventory slots by index until a null slot is returned or 1000 slots have been
        // checked. The continue jumps to the loop condition, so a null slot ends the loop and an
        // empty slot is skipped.
        do
        {
            me = Inventory.GetItemSlotAtIndex(counter);
            counter++;
            if (me == null || me.Item == null)
                continue;

            // Owned count is the amount in the local inventory plus one for each equipped item
            // that matches. For example, holding 1 and wearing 1 gives 2, which covers a slot
            // offering 2.
            int localCount = local.Inventory.GetAmountOfItem(me.Item);
            if (local.CharacterInstanceSubData.EquipmentSlots != null)
            {
                //equipped copies count as already owned too
                EquipmentSlot equipped;
                for (int i = 0; i < local.CharacterInstanceSubData.EquipmentSlots.Length; i++)
                {
                    equipped = local.CharacterInstanceSubData.EquipmentSlots[i];
                    if (equipped == null)
                        continue;
                    if (equipped.EquippedItem == null)
                        continue;
                    if (!equipped.EquippedItem.GetIsSameItemAs(me.Item, true))
                        continue;
                    localCount++;
                }
            }
            // A single slot whose count is not covered makes the whole answer false.
            if (localCount < me.NumberOfItems)
                return false;
        } while (me != null && counter < 1000);
        // Every non-empty slot was covered, including the case where the inventory has no items at
        // all.
        return true;
    }


    /// <summary>
    /// True when the player is kept from picking this up. The blacklist applies only when the type
    /// enables it and the ID is listed. When the whitelist is enabled, any ID missing from it is
    /// excluded, and a null whitelist excludes everyone.
    /// </summary>
    public bool GetIsPlayerIDExcludedFromPickingThisUpByBlacklistOrWhitelist(int PlayerAccountID)
    {
        if (TypeData.ActorSubData.ShouldUseBlacklistedPlayerAccountIDsForPickup)
        {
            if (this.ActorInstanceSubData.BlacklistedPlayerAccountIDsForPickup != null
                && this.ActorInstanceSubData.BlacklistedPlayerAccountIDsForPickup.Contains(PlayerAccountID))
                return true;
        }

        if (TypeData.ActorSubData.ShouldUseWhitelistedPlayerAccountIDsForPickup)
        {
            if (this.ActorInstanceSubData.WhitelistedPlayerAccountIDsForPickup == null
                || !this.ActorInstanceSubData.WhitelistedPlayerAccountIDsForPickup.Contains(PlayerAccountID))
                return true;
        }

        return false;
    }


    /// <summary>
    /// Updates the same lists that GetIsPlayerIDExcludedFromPickingThisUpByBlacklistOrWhitelist
    /// reads, so the player counts as excluded afterwards under whichever lists the type enables.
    /// </summary>
    public void AddPlayerIDToBlacklistOrRemoveFromWhitelistIfApplicable(int PlayerAccountID)
    {
        if (TypeData.ActorSubData.ShouldUseBlacklistedPlayerAccountIDsForPickup)
        {
            // The blacklist is created on first use, and the ID is added only once, so repeated
            // calls do not create duplicates.
            if (this.ActorInstanceSubData.BlacklistedPlayerAccountIDsForPickup == null)
                this.ActorInstanceSubData.BlacklistedPlayerAccountIDsForPickup = new List<int>();

            if (!this.ActorInstanceSubData.BlacklistedPlayerAccountIDsForPickup.Contains(PlayerAccountID))
                this.ActorInstanceSubData.BlacklistedPlayerAccountIDsForPickup.Add(PlayerAccountID);
        }

        if (TypeData.ActorSubData.ShouldUseWhitelistedPlayerAccountIDsForPickup)
        {
            // A null whitelist is left as it is. It already excludes everyone.
            if (this.ActorInstanceSubData.WhitelistedPlayerAccountIDsForPickup != null)
                this.ActorInstanceSubData.WhitelistedPlayerAccountIDsForPickup.Remove(PlayerAccountID);
        }
    }

    /// <summary>
    /// Draws this entity on the world map. For a player character, the region overlay is drawn
    /// first, then a ship or canoe replaces the character when at sea or on canoe terrain.
    /// Otherwise only Actor-category entities are drawn, as a scaled sprite plus a tinted overlay
    /// pass.
    /// </summary>
    public void RenderOnWorldMap(UnityRenderer R, ZenmevelRectangle ViewportRectangleInWorldCoordinates,
            ZenmevelPoint CenterScreenPoint, bool DrawAtHalfSize)
    {
        if (TypeData.Type == GameEntityType.PlayerJustCreatedAccountIntermediateState)
            return;

        if (this.PlayerCharacterInstanceSubData != null)
        {
            // The standing overlay is placed at the upper-left of the player's region, converted
            // to screen space by subtracting the viewport's world position.
            Region r = World.Instance.FindRegionAtWorldMapLocation(this.PlayerCharacterInstanceSubData.WorldMapLocationSim);
            if (r != null)
            {
                R.DrawImage(RegionTypeData.imgCharacterStandingOverlay,
                    r.RegionRectangleInWorldCoordinates.X - ViewportRectangleInWorldCoordinates.X,
                    r.RegionRectangleInWorldCoordinates.Y - ViewportRectangleInWorldCoordinates.Y,
                    DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_MobileUnitsUnderlay);
            }
            if (PlayerCharacterInstanceSubData.WorldMapStatus == PlayerWorldMapStatus.InDeepSeaShip)
            {
                bool FlipMainX;
                // The returned image is not used here, but the call updates
                // LastWorldMapShipImageNonSim from the current movement direction before it is
                // drawn.
                IGameImage img = CalculateImageToUseOnWorldMap(false, out FlipMainX);
                if (PlayerCharacterInstanceSubData.LastWorldMapShipImageNonSim == null)
                    PlayerCharacterInstanceSubData.LastWorldMapShipImageNonSim = RegionTypeData.imgShipNorth;
                // The ship bobs vertically by Mathf.Sin(time * 4) * 2 rounded, so between -2 and 2
                // pixels. North is the fallback before any movement has set an image.
                R.DrawImage(PlayerCharacterInstanceSubData.LastWorldMapShipImageNonSim, CenterScreenPoint.X,
                    CenterScreenPoint.Y + Mathf.RoundToInt(Mathf.Sin(Game.Instance.NonSimTime * 4) * 2f),
                    DrawFrom.CenterScreen, DrawLayer.WorldMap_MobileUnits);
                return;
            }

            if (r != null && r.TypeData.IsTerrainUponWhichThePlayerWouldBeUsingAtACanoe)
            {
                bool FlipMainX;
                IGameImage img = CalculateImageToUseOnWorldMap(false, out FlipMainX);
                if (PlayerCharacterInstanceSubData.LastWorldMapCanoeImageNonSim == null)
                    PlayerCharacterInstanceSubData.LastWorldMapCanoeImageNonSim = RegionTypeData.imgCanoeNS;
                // The canoe bobs more slowly and by at most 1 pixel, because the rounded sine is
                // only -1, 0 or 1.
                R.DrawImage(PlayerCharacterInstanceSubData.LastWorldMapCanoeImageNonSim, CenterScreenPoint.X,
                    CenterScreenPoint.Y + Mathf.RoundToInt(Mathf.Sin(Game.Instance.NonSimTime * 2)),
                    DrawFrom.CenterScreen, DrawLayer.WorldMap_MobileUnits);
                return;
            }
        }

        switch (this.TypeData.Category)
        {
            case GameEntityCategory.Actor:
                {
                    bool FlipMainX;
                    IGameImage img = CalculateImageToUseOnWorldMap(false, out FlipMainX);
                    if (img == null)
                    {
                        GameEntityInstanceActorSubData sdCur = this.ActorInstanceSubData;
                        ZenmevelDebugging.TellTheDeveloper(TypeData.Type + "," + sdCur.Stance + ", " + sdCur.Facing + "," + sdCur.CurrentAnimationIndex + " null!");
                        return;
                    }

                    // Skips drawing for this frame if the image still reports that it needs to
                    // load.
                    if (img.CheckIfNeedsToLoad())
                        return;

                    // Non-player actors pulse in size by up to 0.02 around their world map scale,
                    // clamped at 0. Player characters keep a steady scale.
                    float scale = TypeData.ActorSubData.ScaleToShowOnWorldMap;
                    if (this.PlayerCharacterInstanceSubData == null)
                    {
                        scale -= Mathf.Sin(Game.Instance.NonSimTime * 4) * 0.02f;
                        if (scale < 0)
                            scale = 0;
                    }

                    if (DrawAtHalfSize)
                        scale /= 2f;

                    // A negative image offset is dropped. A positive one is scaled with the
                    // sprite, for example 10 at scale 0.5 becomes 5.
                    int offsetY = GetMainImageOffsetY();
                    if (offsetY < 0)
                        offsetY = 0;

                    if (offsetY > 0)
                        offsetY = Mathf.RoundToInt(offsetY * scale);

                    int mountOffset = 0;
                    if (mountOffset != 0)
                        mountOffset = Mathf.RoundToInt(mountOffset * scale);

                    // Drawn bottom-centered at the map point, first normally on the mobile units
                    // layer.
                    R.DrawImageScaled(img, CenterScreenPoint.X, CenterScreenPoint.Y + offsetY + mountOffset, ColorMath.White, ShaderType.Normal, 
                        0f, 0f, scale, FlipMainX, false, false, DrawFrom.BottomCenterScreen, AnchorLocation.Center, 
                        DrawLayer.WorldMap_MobileUnits );

                    // Drawn a second time on the overlay layer with the world map entity diffuse
                    // colour, using the inverse additive shader.
                    R.DrawImageScaled(img, CenterScreenPoint.X, CenterScreenPoint.Y + offsetY + mountOffset, 
                        Game.Instance.WorldMapEntityDiffuse.CurrentColor, ShaderType.InverseAdditiveWithAlpha, 0f, 0f, scale, FlipMainX, false, false,
                        DrawFrom.BottomCenterScreen, AnchorLocation.Center,
                            DrawLayer.WorldMap_MobileUnits_Overlay);
                }
                break;
        }
    }

    /// <summary>
    /// Picks the world map sprite. Non-players always use frame 0 of the Hit stance and start its
    /// load. Players get their facing and remembered ship and canoe images updated from movement
    /// speed, then use their current stance and animation frame.
    /// </summary>
    public IGameImage CalculateImageToUseOnWorldMap(bool UseStandingPose, out bool FlipMainX)
    {
        GameEntityInstanceActorSubData sd = this.ActorInstanceSubData;
        if (this.PlayerCharacterInstanceSubData == null)
        {
            FlipMainX = false;
            IGameImage toReturn = this.TypeData.ActorSubData.ImageSet.GetActorMainImage(ActorImageStance.Hit, 0);
            toReturn.CheckIfNeedsToLoad();
            return toReturn;
        }

        if (this.PlayerCharacterInstanceSubData != null)
        {
            // Horizontal movement sets the facing and the east/west vehicle images. A zero X speed
            // leaves the facing and images unchanged.
            if (PlayerCharacterInstanceSubData.WorldMapMovementSpeedXNonSim < 0)
            {
                sd.SetFacing(ActorFacingDirection.West, true);
                PlayerCharacterInstanceSubData.LastWorldMapShipImageNonSim = RegionTypeData.imgShipWest;
                PlayerCharacterInstanceSubData.LastWorldMapCanoeImageNonSim = RegionTypeData.imgCanoeEW;
            }
            else if (PlayerCharacterInstanceSubData.WorldMapMovementSpeedXNonSim > 0)
            {
                sd.SetFacing(ActorFacingDirection.East, true);
                PlayerCharacterInstanceSubData.LastWorldMapShipImageNonSim = RegionTypeData.imgShipEast;
                PlayerCharacterInstanceSubData.LastWorldMapCanoeImageNonSim = RegionTypeData.imgCanoeEW;
            }

            // Vertical movement is checked second, so it overrides the ship and canoe images when
            // moving diagonally. For example, X -1 and Y +1 gives West facing, a south ship and a
            // north-south canoe.
            if (PlayerCharacterInstanceSubData.WorldMapMovementSpeedYNonSim < 0)
            {
                PlayerCharacterInstanceSubData.LastWorldMapShipImageNonSim = RegionTypeData.imgShipNorth;
                PlayerCharacterInstanceSubData.LastWorldMapCanoeImageNonSim = RegionTypeData.imgCanoeNS;
            }
            else if (PlayerCharacterInstanceSubData.WorldMapMovementSpeedYNonSim > 0)
            {
                PlayerCharacterInstanceSubData.LastWorldMapShipImageNonSim = RegionTypeData.imgShipSouth;
                PlayerCharacterInstanceSubData.LastWorldMapCanoeImageNonSim = RegionTypeData.imgCanoeNS;
            }
        }

        // The sprite is mirrored only when facing West and the type allows flipping by facing.
        FlipMainX = (sd.Facing == ActorFacingDirection.West
                        && this.TypeData.ActorSubData.CanFlipImageBasedOnFacing);
        return this.TypeData.ActorSubData.ImageSet.GetActorMainImage(sd.Stance, sd.CurrentAnimationIndex);
    }


    /// <summary>
    /// Builds the tier prefix shown before the entity name, or an empty string when the tier should
    /// not be shown.
    /// </summary>
    String GetTierDisplay()
    {
        if (!GetShouldShowTier())
            return "";
        // Green for monster allies, yellow for ordinary enemies, and red for bosses or vengeful
        // ghosts. The tier uses thousands separators, for example 12345 becomes "12,345", and the
        // fixed suffix comes after it.
        return (TypeData.ActorSubData.MonsterAllyType != MonsterAllyType.None ? Language.EnemyHealth_TierWithGreen :
            ((CharacterInstanceSubData == null
                    || CharacterInstanceSubData.BossType == BossType.None)
                    && !TypeData.ActorSubData.IsVengefulGhost) ?
                                Language.EnemyHealth_TierWithYellow :
                                Language.EnemyHealth_TierWithRed)
                            + GetEffectiveTier().ToString("#,##0") + " [#ffffff]";
    }


    /// <summary>
    /// Draws the name, health or shield bar and elemental resistance icons above this entity in
    /// screen units. It returns true only when something was drawn. A false result covers dead
    /// players, hidden bars, shrunk entities, the locally controlled entity, the character picker
    /// being open, faded-out bars and culled off-screen bars.
    /// </summary>
    public bool RenderHealthBar(UnityRenderer R, bool RenderSmaller,
            bool RenderForShieldBar, DrawLayer Layer )
    {
        if (this.TypeData.IsDeadPlayer)
            return false;
        if (!TypeData.CanShowHealthBar)
            return false;

        if (CurrentScaleSim <= 0)
            return false; //dont show health bar when shrunk!

        // The local player's own bar is not drawn over their character, except on a server or at
        // game start.
        if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer
            && Game.Instance.RunStatus != RunStatus.GameStart
            && Game.Instance.LocalPlayerAccount != null
            && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this)
        {
            return false;
        }

        if (PickNewCharacterMenu.Instance.ShouldBeDrawnNextGUIFrame)
            return false;

        ZenmevelPoint p = this.CurrentLocation;


        // The fill is the share of effective maximum stamina remaining, and the number shown is
        // the stamina rounded up.
        float percentage = this.CurrentStamina / GetEffectiveMaxStamina(HealthMaxType.Normal);
        int durabilityToDisplay = Mathf.CeilToInt(this.CurrentStamina);
        OngoingCondition shield = null;
        // The shield bar reuses this method but shows the WaterShield condition's current power
        // over its original power. For example, 30 of 120 gives 0.25.
        if (RenderForShieldBar)
        {
            //if we don't have an entity, don't show (this only applies to the local player)
            if (PlayerCharacterInstanceSubData == null)
                return false;

            //if they don't have a shield, let it just drop away
            shield = GetOngoingConditionOfTypeForStackingOrNull(OngoingConditionType.WaterShield);
            if (shield == null)
                return false;

            percentage = (float)shield.CurrentPower / (float)shield.OriginalPower;
            durabilityToDisplay = shield.CurrentPower;
        }
        if (percentage < 0)
            percentage = 0;
        if (percentage > 1)
            percentage = 1;

        // The full-size bar is 100 by 12. The smaller one is 75 by 12.
        PercentageBarSize size = PercentageBarSize.s100_12;
        int width = 100;
        int height = 12;
        if (RenderSmaller)
        {
            size = PercentageBarSize.s75_12;
            width = 75;
            height = 12;
        }

        // The bar sits above the collision height with 3 + 5 pixels of gap. For example, Y 500,
        // height 40 and bar height 12 gives 500 - 40 - 3 - 12 - 5 = 440, centered by half the
        // width.
        int y = p.Y - GetEffectiveCollisionWithActorHeight() - 3 - height - 5;
        int x = CurrentLocation.X - (width >> 1);

        Color OuterColor = ColorMath.HealthGreenOuter;
        Color InnerColor = ColorMath.HealthGreenInner;
        // Black for an empty bar or an entity that cannot be destroyed. Red below one third,
        // yellow below two thirds, green otherwise. For example, 0.5 is yellow.
        if (percentage <= 0 || !TypeData.CanBeDestroyed)
        {
            OuterColor = ColorMath.HealthBlackOuter;
            InnerColor = ColorMath.HealthBlackInner;
        }
        else if (percentage < .33f)
        {
            OuterColor = ColorMath.HealthRedNormalOuter;
            InnerColor = ColorMath.HealthRedNormalInner;
        }

        else if (percentage < .66f)
        {
            OuterColor = ColorMath.HealthYellowOuter;
            InnerColor = ColorMath.HealthYellowInner;
        }



        // While ChunkNonGUIHUD.IsShiftingUp, a boss bar's outer colour is black.
        if ((CharacterInstanceSubData != null) && (CharacterInstanceSubData.BossType != BossType.None)
            && ChunkNonGUIHUD.IsShiftingUp)
        {
            OuterColor = ColorMath.Black;
        }

        // Swapping outer and inner colours makes the shield bar look different from the health bar
        // in the same colour band.
        if (RenderForShieldBar)
        {
            Color swap = OuterColor;
            OuterColor = InnerColor;
            InnerColor = swap;
        }

        Color bgColor = ColorMath.AlmostBlack;
        Color nameColor = ColorMath.White;
        Color alphaToUse = ColorMath.White;
        if ((CharacterInstanceSubData != null) && (CharacterInstanceSubData.BossType != BossType.None))
            bgColor = ColorMath.DarkRed;
        else if (TypeData.ActorSubData != null && TypeData.ActorSubData.IsVengefulGhost)
            bgColor = ColorMath.DarkMagenta;


        // Small non-boss, non-shield bars fade once RemainingTimeToShowHealthBarSim drops below 1,
        // using it as alpha. For example, 0.4 draws at 40%. They disappear at 0 or below. Damaged
        // actors that can be NPCs never fade.
        if (RenderSmaller && RemainingTimeToShowHealthBarSim < 1f
            && (CharacterInstanceSubData == null || CharacterInstanceSubData.BossType == BossType.None)
            && !RenderForShieldBar
            && !(GetLostStamina() > 0
                && TypeData.ActorSubData != null && TypeData.ActorSubData.GetCanBeNPC(true, true)))
        {
            if (RemainingTimeToShowHealthBarSim <= 0)
                return false;
            OuterColor = ColorMath.FromAlphaAndColor(OuterColor, RemainingTimeToShowHealthBarSim);
            InnerColor = ColorMath.FromAlphaAndColor(InnerColor, RemainingTimeToShowHealthBarSim);
            bgColor = ColorMath.FromAlphaAndColor(bgColor, RemainingTimeToShowHealthBarSim);
            nameColor = ColorMath.FromAlphaAndColor(nameColor, RemainingTimeToShowHealthBarSim);
            alphaToUse = ColorMath.FromAlphaAndColor(alphaToUse, RemainingTimeToShowHealthBarSim);
        }


        ZenmevelPoint Cursor = Game.Instance.PointToCursor(x, y);

        // Bars are culled when more than 20 pixels off screen. This is skipped for entities
        // damaged by a player and for bosses touching an explored tile, which are clamped onto the
        // screen instead.
        if (!HasBeenDamagedByAnyPlayerSim
            && !(CharacterInstanceSubData != null && CharacterInstanceSubData.BossType != BossType.None
                && GetIsTouchingExploredTile()))
        {
            if (Cursor.Y < -20)
                return false;
            if (Cursor.Y > Game.Instance.ActualHeight + 20)
                return false;
            if (Cursor.X + width < -20)
                return false;
            if (Cursor.X > Game.Instance.ActualWidth + 20)
                return false;
        }

        Cursor = Game.SnapPointToScreen(width, height, Cursor);
        // The name, with any tier prefix, is drawn 13 pixels above the bar.
        String nameToDisplay = GetTierDisplay() + GetEffectiveEntityName();
        R.DrawSpriteText(nameToDisplay, Cursor.X, Cursor.Y - 13, 11f, nameColor,
            BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, Layer);

        // No bar is drawn for entities whose damage is handled by a parent entity. Indestructible
        // entities pass -1 so no number is shown.
        if (!TypeData.PassesAllHealthChangesToParentEntity
            && !TypeData.IgnoresDamageBecauseParentTakesIt)
            ChunkNonGUIHUD.RenderPercentageBar(Cursor.X, Cursor.Y,
            size, percentage,
            R, OuterColor, InnerColor,
            TypeData.CanBeDestroyed ? durabilityToDisplay : -1,
            DrawIn.ScreenUnits, Layer);




        // Fills workingMagicElements, which the loop below reads. This call must come before the
        // loop.
        CalculateWorkingEffectiveElementalResistance();

        int xSpot = 0;
        // One icon per element, spaced 18 pixels apart and 45 pixels above the bar. A positive
        // value uses the element's up image and any other value uses its down image.
        for (int i = 0; i < workingMagicElements.Count; i++)
        {
            Pair<MagicElement, int> counter = workingMagicElements[i];

            MagicElementData type = MagicElementData.Lookup[(int)counter.LeftItem];
            R.DrawImage(counter.RightItem > 0 ? type.UpImage : type.DownImage, Cursor.X + xSpot, Cursor.Y - 45,
                alphaToUse, ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f, DrawFrom.UpperLeftScreen, Layer);
            xSpot += 18;
        }


        return true; //rendered each time here
    }

    /// <summary>
    /// Draws a 75 by 6 green bar in game units showing remaining time to live over the starting
    /// time to live. It is only drawn for actors whose type enables it and that are not absent from
    /// the chunk for display.
    /// </summary>
    public void RenderTimeToLiveBar(UnityRenderer R, DrawLayer Layer)
    {
        if (this.ActorInstanceSubData == null || this.TypeData.ActorSubData == null)
            return;

        if (!this.TypeData.ActorSubData.ShowTimeToLive)
            return;

        if (GetIsConsideredAbsentFromChunk(AbsenteeType.Display))
            return; //skip if absent from the chunk

        ZenmevelPoint p = this.CurrentLocation;

        // The fraction is clamped to 0..1, so for example 5 of 20 gives 0.25.
        float percentage = this.ActorInstanceSubData.TimeToLive / CalculateStartingTimeToLive(this.CurrentChunk);
        if (percentage < 0)
            percentage = 0;
        if (percentage > 1)
            percentage = 1;

        PercentageBarSize size = PercentageBarSize.s75_6;
        int width = 75;
        int height = 6;

        // Uses the same base position as the health bar plus the type's vertical offset, then
        // moves 10 pixels down.
        int y = p.Y - GetEffectiveCollisionWithActorHeight() - 3 - height - 5 + TypeData.ActorSubData.VerticalOffsetForShowingTimeToLive;
        y += 10;

        int x = CurrentLocation.X - (width >> 1);


        Color OuterColor = ColorMath.MagicGreenOuter;
        Color InnerColor = ColorMath.MagicGreenInner;

        // Passes -1 so no number is drawn on the bar.
        ChunkNonGUIHUD.RenderPercentageBar(x, y, size, percentage, R,
            OuterColor, InnerColor, -1, DrawIn.GameUnits, Layer);
    }
}
