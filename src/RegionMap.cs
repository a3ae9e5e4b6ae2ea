/*
 * Singleton that draws the current region's dungeons as a vector-line map in the bottom-right of
 * the screen, with a clickable screen zone over each dungeon. UpdateNonSim keeps visibility in
 * line with warp-room state and the saved LastShowRegionMap setting, flags a refresh when the
 * resolution changes, and scrolls lines and zones together while the shift key binds are held.
 * Render either tears the map down or calls RenderForRegion, which rebuilds zones and lines only
 * when the region or the player's chunk differs from the cached IDs, then draws location markers
 * and the title every frame. ReinitializeForNewGame resets those caches; setting them to -1 forces
 * the next rebuild. A zone click opens DungeonMap for that dungeon, and hovering sets the dungeon
 * shown by DungeonDescriptionWindow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RegionMap
{
  /// <summary>
  /// One zone per drawn dungeon; a non-zero Count is how UpdateNonSim and Render tell that a map
  /// has been built.
  /// </summary>
  public readonly List<ZenmevelRawGUIActiveScreenZone> NodeActiveScreenZones = new List<ZenmevelRawGUIActiveScreenZone>();
  public bool IsVisible = false;
  /// <summary>
  /// -1 never equals a region or chunk ID stored here, so it forces the next RenderForRegion to
  /// rebuild.
  /// </summary>
  private int LastRenderedRegionID = -1;
  private int ChunkIDAtLastRender = -1;
  private ZenmevelVectorLineBatch vectorLineBatch = ZenmevelVectorLineBatch.Create(DrawLayer.GUI_RegionAndDungeonMaps);
  /// <summary>
  /// Consumed by UpdateNonSim, which also sets it after a resolution change.
  /// </summary>
  public bool MapShouldRefreshOnNextDisplay = false;
  /// <summary>
  /// Starting at 0 makes the first UpdateNonSim see a resolution change and flag a refresh.
  /// </summary>
  private int resolutionActualWidthBeforeLastUpdateNonSim = 0;
  private int resolutionActualHeightBeforeLastUpdateNonSim = 0;
  /// <summary>
  /// Marked with the target indicator, but only when the player is outside a warp room.
  /// </summary>
  public int TargetDungeonID = 0;
  public DateTime LastMapClickedTime = DateTime.Now;
  public static RegionMap Instance = new RegionMap();

  private RegionMap()
  {
  }

  public void ToggleVisible(bool ShouldPlaySounds, bool OnlyTurnOnInsteadOfToggle, bool ShouldChangePermanentSetting)
  {
    // In a warp room the map can only be turned on, and that change is not saved as the player's
    // preference.
    bool relatedBool = DungeonMap.CalculateIsLocalPlayerInWarpRoomNonSim();
    if (relatedBool)
    {
      OnlyTurnOnInsteadOfToggle = true;
      ShouldChangePermanentSetting = false;
    }
    if (RegionMap.Instance.IsVisible)
    {
      if (!OnlyTurnOnInsteadOfToggle)
      {
        // Hiding goes through a full reinitialize, which sets IsVisible to false and disables and
        // drops all zones and lines.
        this.ReinitializeForNewGame(true);
        if (ShouldPlaySounds)
          Game.Instance.PlaySound("Constrain", SoundType.Interface);
      }
    }
    else
    {
      RegionMap.Instance.IsVisible = true;
      if (ShouldPlaySounds)
        Game.Instance.PlaySound("Extend", SoundType.Interface);
    }
    // Saves the resulting visibility, so the next UpdateNonSim outside a warp room keeps it.
    if (ShouldChangePermanentSetting)
      Game.Instance.GameSettings.LastShowRegionMap = RegionMap.Instance.IsVisible;
    // Every call, including one that changes nothing, flags DungeonMap for a refresh.
    DungeonMap.Instance.MapShouldRefreshOnNextDisplay = true;
  }

  /// <summary>
  /// With false it only clears the cached IDs and refresh flag so the next render rebuilds; with
  /// true it also hides the map, disables zones, forgets the resolution (so the next UpdateNonSim
  /// flags a refresh) and clears the line batch.
  /// </summary>
  public void ReinitializeForNewGame(bool IsFullRefresh)
  {
    this.LastRenderedRegionID = -1;
    this.ChunkIDAtLastRender = -1;
    this.MapShouldRefreshOnNextDisplay = false;
    if (!IsFullRefresh)
      return;
    RegionMap.Instance.IsVisible = false;
    this.ClearAllRawGUIZones();
    this.resolutionActualWidthBeforeLastUpdateNonSim = 0;
    this.resolutionActualHeightBeforeLastUpdateNonSim = 0;
    this.vectorLineBatch.Clear();
  }

  public void ResetRegionRenderDueToNewDungeonMetadata()
  {
    // Clearing only the region ID is enough to make the next RenderForRegion rebuild the zones and
    // lines.
    this.LastRenderedRegionID = -1;
  }

  public void UpdateNonSim()
  {
    bool relatedBool = DungeonMap.CalculateIsLocalPlayerInWarpRoomNonSim();
    // A warp room forces the map on; ShouldChangePermanentSetting is false, so the saved
    // preference is untouched.
    if (relatedBool && !RegionMap.Instance.IsVisible)
      this.ToggleVisible(false, true, false);
    // Outside a warp room, visibility follows the saved setting.
    if (!relatedBool && RegionMap.Instance.IsVisible != Game.Instance.GameSettings.LastShowRegionMap)
      this.ToggleVisible(false, false, false);
    if (this.resolutionActualWidthBeforeLastUpdateNonSim != Game.Instance.ActualWidth || this.resolutionActualHeightBeforeLastUpdateNonSim != Game.Instance.ActualHeight)
    {
      this.MapShouldRefreshOnNextDisplay = true;
      this.resolutionActualWidthBeforeLastUpdateNonSim = Game.Instance.ActualWidth;
      this.resolutionActualHeightBeforeLastUpdateNonSim = Game.Instance.ActualHeight;
    }
    if (this.MapShouldRefreshOnNextDisplay)
    {
      // A hidden map has nothing to rebuild, so the flag is just dropped.
      if (!RegionMap.Instance.IsVisible)
      {
        this.MapShouldRefreshOnNextDisplay = false;
      }
      else
      {
        // Partial reinitialize: clears only the caches, so the next render rebuilds at the new
        // size.
        this.ReinitializeForNewGame(false);
        RegionMap.Instance.IsVisible = true;
        this.MapShouldRefreshOnNextDisplay = false;
      }
    }
    // Scrolling applies only once a map has been built.
    if (this.NodeActiveScreenZones.Count <= 0)
      return;
    // Scrolls 200 pixels per second, truncated to whole pixels, e.g. a delta of 0.016 gives 3.2,
    // then 3; a delta below 0.005 gives 0, so no scroll that frame.
    int scrollAmount = (int) (200f * Game.Instance.GameDeltaTime);
    if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Visualizer_ShiftWest_UKB1] != InputSource.None)
    {
      // Lines and zones move by the same amount so click areas stay over the drawn dungeons; a
      // rebuild recomputes positions and discards the scroll.
      this.vectorLineBatch.MoveAllPointsBy(-scrollAmount, 0);
      this.ShiftAllScreenZones(-scrollAmount, 0);
    }
    if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Visualizer_ShiftEast_UKB1] != InputSource.None)
    {
      this.vectorLineBatch.MoveAllPointsBy(scrollAmount, 0);
      this.ShiftAllScreenZones(scrollAmount, 0);
    }
    if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Visualizer_ShiftDown_UKB1] != InputSource.None)
    {
      this.vectorLineBatch.MoveAllPointsBy(0, scrollAmount);
      this.ShiftAllScreenZones(0, scrollAmount);
    }
    if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Visualizer_ShiftUp_UKB1] == InputSource.None)
      return;
    this.vectorLineBatch.MoveAllPointsBy(0, -scrollAmount);
    this.ShiftAllScreenZones(0, -scrollAmount);
  }

  public void Render(UnityRenderer R)
  {
    // When the map cannot apply (server, game start, no controlled entity, or on the world map),
    // any built map is torn down but IsVisible is restored, so the map returns once the condition
    // clears.
    if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer || Game.Instance.RunStatus == RunStatus.GameStart || (Game.Instance.LocalPlayerAccount == null || Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == null) || Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly)
    {
      bool isVisible = RegionMap.Instance.IsVisible;
      if (this.NodeActiveScreenZones.Count > 0)
        this.ReinitializeForNewGame(true);
      RegionMap.Instance.IsVisible = isVisible;
    }
    else if (!RegionMap.Instance.IsVisible)
    {
      // A hidden map is torn down once; after that Count is 0 and this returns immediately.
      if (this.NodeActiveScreenZones.Count <= 0)
        return;
      this.ReinitializeForNewGame(true);
    }
    else
      RegionMap.Instance.RenderForRegion(this.GetRelevantRegion(), R);
  }

  private Region GetRelevantRegion()
  {
    Chunk visualRelevanceNonSim = Game.Instance.GetChunkOfAudioVisualRelevance(false);
    // With no chunk of relevance there is no region, and RenderForRegion draws nothing.
    if (visualRelevanceNonSim == null)
      return null;
    return visualRelevanceNonSim.Region;
  }

  private void RenderForRegion(Region Region, UnityRenderer R)
  {
    if (Region == null)
      return;
    int mapBottomY = Game.Instance.ActualHeight;
    // The map sits above the dungeon map when that is visible and has rendered; -1 means it has
    // not rendered.
    if (DungeonMap.Instance.IsVisible && DungeonMap.Instance.LastRenderedTopY != -1)
      mapBottomY = DungeonMap.Instance.LastRenderedTopY;
    int currentChunkID = -1;
    if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null)
      currentChunkID = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.ChunkPrimaryKeyID;
    // Rebuilds only when the region or the player's chunk changed, or after a cache was reset to
    // -1.
    if (RegionMap.Instance.LastRenderedRegionID != Region.RegionPrimaryKeyID || RegionMap.Instance.ChunkIDAtLastRender != currentChunkID)
    {
      this.ClearAllRawGUIZones();
      Region.CalculateDrawData();
      RegionMap.Instance.LastRenderedRegionID = Region.RegionPrimaryKeyID;
      RegionMap.Instance.ChunkIDAtLastRender = currentChunkID;
      // Right-aligns the map with a 10-pixel margin, e.g. screen width 1920 and a region spanning
      // 400 gives 1920 - 400 - 10 = 1510; a map wider than the screen is clamped to 0.
      int offsetX = Game.Instance.ActualWidth - (Region.MaxX - Region.MinX) - 10;
      int offsetY = mapBottomY - (Region.MaxY - Region.MinY) - 10;
      if (offsetX < 0)
        offsetX = 0;
      // A negative MinX shifts the map right by its size, e.g. MinX -50 adds 50.
      if (Region.MinX < 0)
        offsetX -= Region.MinX;
      if (offsetY < 0)
        offsetY = 0;
      if (Region.MinY < 0)
        offsetY -= Region.MinY;
      int vectorCount = 0;
      RegionInteriorData interiorData = Region.GetInteriorData();
      // First pass: creates a zone for each drawable dungeon and totals the vectors needed, so the
      // batch can be sized before any are added.
      for (int index = 0; index < interiorData.DungeonMetadatas.Count; ++index)
      {
        DungeonMetadata dungeonMetadata = interiorData.DungeonMetadatas[index];
        if (dungeonMetadata.ShouldBeDrawn)
        {
          vectorCount += dungeonMetadata.GetNumberOfVectorsNeededForDrawing();
          ZenmevelRawGUIActiveScreenZone rawScreenZone = ZenmevelRawGUIActiveScreenZone.Create("RegionMap\nDungeonMetadatas\n" + index, true);
          rawScreenZone.RelatedEntityID = dungeonMetadata.DungeonID;
          rawScreenZone.RelatedBool = false;
          // Each iteration has its own copy, so each zone's handler reports its own dungeon.
          int nodeIDForDelegate = dungeonMetadata.DungeonID;
          rawScreenZone.HandleMouseEventDelegate = MouseInput => this.HandleMouseEvent_Dungeon(MouseInput, nodeIDForDelegate);
          this.NodeActiveScreenZones.Add(rawScreenZone);
          // Uses the same offset as the vectors added in the second pass, so the zone covers the
          // drawn dungeon.
          rawScreenZone.ScreenRectangle.X = offsetX + dungeonMetadata.DrawX;
          rawScreenZone.ScreenRectangle.Y = offsetY + dungeonMetadata.DrawY;
          rawScreenZone.ScreenRectangle.Width = dungeonMetadata.DrawWidth;
          rawScreenZone.ScreenRectangle.Height = dungeonMetadata.DrawHeight;
          rawScreenZone.Enable();
        }
      }
      // With fewer than 2 vectors the batch is not rebuilt and this frame draws no markers or
      // title; the IDs were already stored, so later frames skip the rebuild.
      if (vectorCount < 2)
        return;
      this.vectorLineBatch.Clear();
      this.vectorLineBatch.StartDefiningVectors(vectorCount);
      interiorData = Region.GetInteriorData();
      // Second pass uses the same ShouldBeDrawn filter as the first, so the number of vectors
      // added matches the count given to StartDefiningVectors.
      for (int index = 0; index < interiorData.DungeonMetadatas.Count; ++index)
      {
        DungeonMetadata dungeonMetadata = interiorData.DungeonMetadatas[index];
        if (dungeonMetadata.ShouldBeDrawn)
          dungeonMetadata.AddVectorsForDrawingAtScreenCoordinates(offsetX + dungeonMetadata.DrawX, offsetY + dungeonMetadata.DrawY, this.vectorLineBatch);
      }
      this.vectorLineBatch.EndAddingVectors();
    }
    // -10 stands for no dungeon found; no marker is drawn for these unless a zone carries that ID.
    int currentDungeonID = -10;
    int targetDungeonID = -10;
    if (Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null)
    {
      // In a warp room, the current dungeon is the one linked behind the first present, rendered
      // static object in the chunk that has entrance definitions; no target is marked there.
      if (DungeonMap.CalculateIsLocalPlayerInWarpRoomNonSim())
      {
        Chunk currentChunk = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk;
        DungeonNode relatedEntity = null;
        for (int index1 = 0; index1 < currentChunk.GameEntities.Count; ++index1)
        {
          GameEntity gameEntity = currentChunk.GameEntities[index1];
          if (gameEntity.TypeData.Category == GameEntityCategory.StaticObject)
          {
            if (gameEntity.TypeData.StaticObjectSubData.EntranceDefinitions != null && !gameEntity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking) && gameEntity.GetShouldRender())
            {
              relatedEntity = gameEntity.GetLinkedDungeonNodeBehindDoorNonSim(0, false);
              if (relatedEntity != null)
                break;
            }
          }
        }
        if (relatedEntity != null && relatedEntity.Dungeon != null)
          currentDungeonID = relatedEntity.Dungeon.DungeonID;
      }
      else
      {
        currentDungeonID = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.Metadata.DungeonNode.Dungeon.DungeonID;
        targetDungeonID = RegionMap.Instance.TargetDungeonID;
      }
      ChunkMetadata relatedChunkMetadata = null;
      for (int index1 = 0; index1 < World.Instance.AllPlayerAccounts.Count; ++index1)
      {
        PlayerAccount allPlayerAccount = World.Instance.AllPlayerAccounts[index1];
        // Other players count only if they are active, have valid saved region and chunk IDs, are
        // in this region, and their saved chunk has metadata here.
        if (allPlayerAccount != Game.Instance.LocalPlayerAccount && allPlayerAccount.CurrentlyControlledEntity != null && (allPlayerAccount.SavedRegionID >= 0 && allPlayerAccount.SavedChunkID >= 0 && (allPlayerAccount.SavedRegionID == Region.RegionPrimaryKeyID && allPlayerAccount.ServerSaysThisPlayerAccountIsActiveNonSim)) && ((relatedChunkMetadata = Region.FindMetadataForChunkID(allPlayerAccount.SavedChunkID)) != null))
        {
          for (int index2 = 0; index2 < RegionMap.Instance.NodeActiveScreenZones.Count; ++index2)
          {
            ZenmevelRawGUIActiveScreenZone nodeActiveScreenZone = RegionMap.Instance.NodeActiveScreenZones[index2];
            if (nodeActiveScreenZone.RelatedEntityID == relatedChunkMetadata.DungeonNode.Dungeon.DungeonID)
            {
              // The marker is drawn 6 pixels lower when it shares the local player's dungeon, so
              // the two markers do not sit on top of each other; the scale pulses between 0.6 and
              // 1.0 about every 1.57 seconds.
              Game.Instance.renderer.DrawImageScaled(Game.imgMapLocationIndicatorOtherPlayer, nodeActiveScreenZone.ScreenRectangle.CenterX, nodeActiveScreenZone.ScreenRectangle.CenterY + (relatedChunkMetadata.DungeonNode.Dungeon.DungeonID == currentDungeonID ? 6 : 0), ColorMath.White, ShaderType.NormalImmuneToDiffuseOffsets, 0.0f, 0.0f, 0.8f + Mathf.Sin(Game.Instance.NonSimTime * 4f) * 0.2f, DrawFrom.CenterScreen, DrawLayer.GUI_RegionAndDungeonMaps);
              break;
            }
          }
        }
      }
    }
    for (int index = 0; index < RegionMap.Instance.NodeActiveScreenZones.Count; ++index)
    {
      ZenmevelRawGUIActiveScreenZone nodeActiveScreenZone = RegionMap.Instance.NodeActiveScreenZones[index];
      if (nodeActiveScreenZone.RelatedEntityID == currentDungeonID)
      {
        Game.Instance.renderer.DrawImageScaled(Game.imgMapLocationIndicator, nodeActiveScreenZone.ScreenRectangle.CenterX, nodeActiveScreenZone.ScreenRectangle.CenterY, ColorMath.White, ShaderType.NormalImmuneToDiffuseOffsets, 0.0f, 0.0f, 0.8f + Mathf.Sin(Game.Instance.NonSimTime * 4f) * 0.2f, DrawFrom.CenterScreen, DrawLayer.GUI_RegionAndDungeonMaps);
      }
      else
      {
        // The else branch means a target that is also the current dungeon shows only the
        // current-location marker.
        if (nodeActiveScreenZone.RelatedEntityID == targetDungeonID)
          Game.Instance.renderer.DrawImageScaled(Game.imgMapLocationIndicatorTarget, nodeActiveScreenZone.ScreenRectangle.CenterX, nodeActiveScreenZone.ScreenRectangle.CenterY, ColorMath.White, ShaderType.NormalImmuneToDiffuseOffsets, 0.0f, 0.0f, 0.8f + Mathf.Sin(Game.Instance.NonSimTime * 4f) * 0.2f, DrawFrom.CenterScreen, DrawLayer.GUI_RegionAndDungeonMaps);
      }
    }
    int titleX = this.vectorLineBatch.MinX;
    // The title goes 20 pixels above y, which is the screen height minus the line batch's MaxY.
    int y = Game.Instance.ActualHeight - this.vectorLineBatch.MaxY;
    string text = Language.RegionMapTitle;
    int width = R.MeasureSpriteText(text, BitmapFontType.SommetBlackOutline, 12f).Width;
    // Pulls the title left if it would pass the right margin, e.g. width 1920, title 100 and MinX
    // 1850 gives 1810; then it is moved 16 further left, but not below x = 10.
    if (titleX + width > Game.Instance.ActualWidth - 10)
      titleX = Game.Instance.ActualWidth - width - 10;
    int textX = titleX - 16;
    if (textX < 10)
      textX = 10;
    R.DrawSpriteText(text, textX, y - 20, 12f, ColorMath.White, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, DrawLayer.GUI_RegionAndDungeonMaps);
  }

  private void ClearAllRawGUIZones()
  {
    // Each zone is disabled before the list is cleared, so none stays active after it is dropped.
    for (int index = 0; index < RegionMap.Instance.NodeActiveScreenZones.Count; ++index)
      RegionMap.Instance.NodeActiveScreenZones[index].Disable();
    RegionMap.Instance.NodeActiveScreenZones.Clear();
  }

  private void ShiftAllScreenZones(int X, int Y)
  {
    // Moves only the zone rectangles; callers move the line batch by the same amount.
    int count = RegionMap.Instance.NodeActiveScreenZones.Count;
    for (int index = 0; index < count; ++index)
    {
      ZenmevelRawGUIActiveScreenZone nodeActiveScreenZone = RegionMap.Instance.NodeActiveScreenZones[index];
      nodeActiveScreenZone.ScreenRectangle.X += X;
      nodeActiveScreenZone.ScreenRectangle.Y += Y;
    }
  }

  private bool HandleMouseEvent_Dungeon(ZenmevelMouseInput MouseInput, int DungeonID)
  {
    // Clicks and hovers over any shown window belong to that window, not the map.
    if (ZenmevelGUIManager.Instance.GetIsZenmevelPointWithinAShownWindow(MouseInput.ScreenPoint))
      return false;
    switch (MouseInput.OriginalEventType)
    {
      case EventType.MouseDown:
      case EventType.MouseMove:
      case EventType.Repaint:
      case EventType.Layout:
        // The dungeon is looked up in the current relevant region; if the region or dungeon is
        // gone, the event is ignored.
        Region relevantRegion = this.GetRelevantRegion();
        if (relevantRegion == null)
          return false;
        DungeonMetadata dungeonById = relevantRegion.FindDungeonByID(DungeonID);
        if (dungeonById == null)
          return false;
        switch (MouseInput.OriginalEventType)
        {
          case EventType.MouseDown:
            // A click opens the dungeon map on this dungeon along with the node description
            // window.
            RegionMap.Instance.LastMapClickedTime = DateTime.Now;
            DungeonMap.Instance.OverridingDungeonIDToRender = DungeonID;
            DungeonMap.Instance.ToggleVisible(false, true, true);
            DungeonNodeDescriptionWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
            Game.Instance.PlaySound("Extend", SoundType.Interface);
            break;
          default:
            // Hover, layout and repaint events set this dungeon as the one shown in the
            // description window.
            DungeonDescriptionWindow.Instance.ItemBeingShown = dungeonById;
            break;
        }
        // Returns false in every case.
        return false;
      default:
        return false;
    }
  }
}
