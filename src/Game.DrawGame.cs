/*
 * Draws one frame of the game through the shared renderer, in a fixed order. It first settles the
 * viewport and a few screen overlays. It then takes one of two paths: with no chunk it draws the
 * world map or a fallback, and with a chunk it decays lighting, then draws sky and parallax
 * backdrops, settlement images, entities, tiles, effects, HUD bars, weather, off-chunk bars, light
 * and darkness, and debug overlays. IsRendering makes a nested call return at once, and an
 * asset-wait flag holds back drawing entirely. Light amounts, IsAnySkyTileVisible and renderer
 * flags carry state from one frame into the next.
 */
using System;
using UnityEngine;
using System.IO;
using System.Diagnostics;
using Lidgren.Network;
using ExcelLibrary;

public partial class Game
{
    /// <summary>
    /// Takes no input and returns nothing; its effects are draw calls queued on renderer and
    /// changes to shared state on Game, the current chunk's tiles and entities, and the HUD and
    /// menu singletons.
    /// </summary>
    public void DrawGame()
    {
        // Cleared first each frame; only the stats step near the end sets it back to true, so
        // after this method it tells whether the stats panel was drawn in this very frame.
        ChunkNonGUIHUD.IsDisplayingStats = false;
        // While waiting for assets, nothing is drawn except the render variables copied from the
        // last cross-chunk effect; the wait is bypassed while IsCrossChunkEffectExit is set.
        if (WaitUntilAllAssetsAreLoadedBeforeTryingToDraw == true && IsCrossChunkEffectExit == false)
        {
            CrossChunkEffect.SetRenderVariablesFromLastCrossChunkEffect();
            if (Instance.RemainingItems == 0)
            {
                // Counts frames in which RemainingItems is zero. The counter isn't reset when
                // items reappear, so the wait ends after 31 such frames in total (the test is >
                // 30), not necessarily in a row; it is then zeroed for the next wait.
                WaitUntilAllAssetsAreLoadedBeforeTryingToDrawSuccessCount += 1;
                if (WaitUntilAllAssetsAreLoadedBeforeTryingToDrawSuccessCount > 30)
                {
                    WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = false;
                    WaitUntilAllAssetsAreLoadedBeforeTryingToDrawSuccessCount = 0;
                }
            }
            // Returning here also skips the debug counters and the IsRendering guard below, so a
            // waiting frame leaves them as they were.
            return;
        }
        // Cycles a debug index through 1..N, where N is the previous frame's draw-image count:
        // with N = 3 it goes 1, 2, 3, then 4 > 3 wraps to 1. The comparison has to come before the
        // next line zeroes LastCycle, or it would compare against 0.
        UnityRenderer.Debug_NumberOfDrawImageCallsToHonorThisCycle += 1;
        if (UnityRenderer.Debug_NumberOfDrawImageCallsToHonorThisCycle > UnityRenderer.Debug_NumberOfDrawImageCallsLastCycle)
            UnityRenderer.Debug_NumberOfDrawImageCallsToHonorThisCycle = 1;
        UnityRenderer.Debug_NumberOfDrawImageCallsLastCycle = 0;
        UnityRenderer.Debug_NumberOfDrawImageCallsHonoredThisCycle = 0;

        // A call made while a draw is in progress returns here; the flag is set further down and
        // cleared in the finally block at the end.
        if (this.IsRendering == true)
            return;
        // Outside the title screen, a controlled entity still in the just-created-account state
        // gets StartNewCharacterSelection queued. This check runs every frame, so the menu's
        // disallow test is what keeps the ability from being queued again on each one.
        if (Instance.RunStatus != RunStatus.GameStart)
        {
            if (this.LocalPlayerAccount.CurrentlyControlledEntity != null)
            {
                if (this.LocalPlayerAccount.CurrentlyControlledEntity.TypeData.Type == GameEntityType.PlayerJustCreatedAccountIntermediateState)
                {
                    if (PickNewCharacterMenu.Instance.GetShouldDisallowFurtherRequestsToStartSelectionOfNewCharacter() == false)
                    {
                        Instance.QueueAbilityUse(QueuedAbilityUse.Create(Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create(AbilityType.StartNewCharacterSelection)));
                        PickNewCharacterMenu.Instance.IsWaitingOnChoicesFromServer = true;
                    }
                }
            }
        }

        // Set only after all the early returns above; from here on the finally block is what
        // clears it.
        this.IsRendering = true;

        int mopBarPos;
        // A translucent dark band 10 pixels tall spans the middle of the screen, reaching 10
        // pixels past each side, behind the character-pick menu; the block below draws the same
        // band in gold for the enchant inventory. Both reuse mopBarPos.
        if (PickNewCharacterMenu.Instance.ShouldBeDrawnNextGUIFrame == true)
        {
            mopBarPos = this.ActualHeight / 2;
            renderer.DrawLineHorizontal(-10, this.ActualWidth + 10, mopBarPos, mopBarPos + 10, ColorMath.BlackThreeQuartersA, DrawIn.ScreenUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
        }

        if (Instance.RunStatus != RunStatus.GameStart)
        {
            if (ChunkNonGUIHUD.IsDisplayingInventory == true)
            {
                if (ChunkNonGUIHUD.InventoryMode == InventoryMode.Enchants)
                {
                    mopBarPos = this.ActualHeight / 2;
                    renderer.DrawLineHorizontal(-10, this.ActualWidth + 10, mopBarPos, mopBarPos + 10, ColorMath.A64Gold, DrawIn.ScreenUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                }
            }
        }

        // The returned chunk picks the frame's branch: the menu background chunk, a real chunk, or
        // null, which leads to the world map or the fallback path.
        Chunk chunkToRender = this.GetChunkOfAudioVisualRelevance(true);
        if (chunkToRender == MenuBackgroundChunk)
        {
            // The menu background always centres on the fixed main-menu coordinates and ignores
            // any controlled entity.
            SetViewportCenter(MenuBackgroundChunk, MainMenuViewportCenterX, MainMenuViewportCenterY, true);
        }
        else if (chunkToRender != null)
        {
            GameEntity PC = this.LocalPlayerAccount.CurrentlyControlledEntity;
            // Recentres only when the controlled entity is within 32 pixels of, or past, the left
            // or right edge, more than 200 pixels above the top, or below the bottom. Example:
            // ViewportX 500 and entity X 520 give 488 < 500, so it recentres. RecalculateViewport
            // then runs in either case.
            if (PC.CurrentLocation.X - 32 < this.ViewportX || PC.CurrentLocation.X + 32 > this.ViewportX + this.ViewportWidth ||
                PC.CurrentLocation.Y + 200 < this.ViewportY || PC.CurrentLocation.Y > this.ViewportY + this.ViewportHeight)
                CenterOnDirectlyControlledEntity();
            RecalculateViewport(chunkToRender);
        }

        try
        {
            // Screen-level floating texts held by Game are drawn without culling, before any chunk
            // content, in every branch below.
            for (int i = 0; i < this.HUDNonSimFloatingTexts.Count; i++)
            {
                NonSimFloatingText t = this.HUDNonSimFloatingTexts[i];
                t.Render(renderer);
            }

            // Emptied each frame before the entity pass, in which a paused chunk calls
            // DoPauseMenuHover on every entity drawn.
            GameEntity.PausedMenuBuffer.Clear();

            // Right and bottom edges in world units; only the sky setup uses them, subtracting the
            // size again to get back the left and top.
            int viewportRight = this.ViewportX + this.ViewportWidth;
            int viewportBottom = this.ViewportY + this.ViewportHeight;
            // Stays false on the null-chunk path and on the title screen; it gates the player
            // messages and decides whether the in-chunk HUD is hidden after the chunk branch.
            bool isLookingAtARealChunk = false;
            if (chunkToRender == null)
            {
                if (Instance.RunStatus != RunStatus.GameStart)
                {
                    // With no chunk chosen, the world map is drawn when the controlled entity is
                    // flagged as on it, or while cross-chunk effects are still queued even if it
                    // isn't.
                    if (this.LocalPlayerAccount.CurrentlyControlledEntity != null && this.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly == true)
                    {
                        DrawWorldMap();
                    }
                    else if (this.QueuedCrossChunkEffects.Count > 0)
                    {
                        DrawWorldMap();
                    }
                    else
                    {
                        // Only when no ability uses are pending does it act: with a controlled
                        // entity it tries the ExitToWorldMapChunk transition rather than drawing
                        // anything, so the attempt is never stacked on queued uses.
                        if (this.GetHasQueuedAbilityUses() == false)
                        {
                            if (this.LocalPlayerAccount.CurrentlyControlledEntity != null)
                            {
                                this.LocalPlayerAccount.CurrentlyControlledEntity.TryToUseChunkTransitionAbility(AbilityType.ExitToWorldMapChunk, null, -1, -1, false, false, true);
                            }
                            else
                            {
                                // Reached with no controlled entity at all: a debug label is drawn
                                // at screen point (100, 100), and in single-player a placeholder
                                // entity of the just-created-account type is assigned at (0, 0)
                                // and character selection is queued for it, the same queueing done
                                // near the top of this method.
                                renderer.DrawSpriteText("Debug:WouldDrawWorldMapButNotOnWorldMap", 100, 100, 40, ColorMath.White, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff);
                                if (Instance.LocalPlayerAccount != null && Instance.LocalPlayerAccount.CurrentlyControlledEntity == null && this.ProcessMode == ProcessMode.SinglePlayer)
                                {
                                    Instance.LocalPlayerAccount.WorldOwnerOnly_AssignNewEntity(GameEntityType.PlayerJustCreatedAccountIntermediateState, 0, 0, true);
                                    if (PickNewCharacterMenu.Instance.GetShouldDisallowFurtherRequestsToStartSelectionOfNewCharacter() == false)
                                    {
                                        Instance.QueueAbilityUse(QueuedAbilityUse.Create(Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create(AbilityType.StartNewCharacterSelection)));
                                        PickNewCharacterMenu.Instance.IsWaitingOnChoicesFromServer = true;

                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {//actually in chunk
                // Title-screen frames that show the menu background chunk still take this branch
                // but count as not real, so they get no player messages and the in-chunk HUD is
                // hidden.
                isLookingAtARealChunk = Instance.RunStatus != RunStatus.GameStart;
                // Set to true just before its own check below, so the lighting decay always runs
                // in this branch.
                renderer.UseMiddlingLightingModel = true;

                // Viewport rectangle in world units, used for every cull and intersection test
                // below.
                ZenmevelRectangle viewportArea = this.GetViewportRectangle();

                // The sky line starts at 0 for outdoor chunks and at the full chunk height for
                // interiors; the tile scan below raises it to the greatest Bottom of any sky-empty
                // tile. Backdrops and settlement images are positioned from this line.
                chunkToRender.LastHighestSkyTileY = 0;
                if (chunkToRender.Metadata.DungeonNode.Dungeon.IsInterior == true)
                    chunkToRender.LastHighestSkyTileY = chunkToRender.CurrentHeightInPixels;

                #region Figure Lighting Values
                if (renderer.UseMiddlingLightingModel == true)
                {
                    // Light fades linearly with frame time: each tile loses
                    // MiddlingLightingModelLitRemoveStrength × GameDeltaTime, clamped at 0.
                    // Example: strength 2 and delta 0.016 remove 0.032, so an amount of 0.02 drops
                    // to 0. Every tile decays, visible or not, so a lit tile dims unless something
                    // raises its amount again.
                    float tileRate = MiddlingLightingModelLitRemoveStrength * Instance.GameDeltaTime;
                    for (int i = 0; i < chunkToRender.CurrentHeightInTiles; i++)
                    {
                        for (int c = 0; c < chunkToRender.CurrentWidthInTiles; c++)
                        {
                            Tile t = chunkToRender.Tiles[i][c];
                            // Cleared on every tile of the chunk each frame; nothing in this
                            // method sets it back to true.
                            t.HasBeenLitThisFrame = false;
                            if (t.MiddlingLightingModelLitAmount > 0)
                            {
                                t.MiddlingLightingModelLitAmount -= tileRate;
                                if (t.MiddlingLightingModelLitAmount < 0) t.MiddlingLightingModelLitAmount = 0; //underflow
                            }

                            // A tile counts toward the sky line only when it is empty for sky
                            // purposes and lies below the current line.
                            if (t.BoundsInWorldCoordinates.Bottom > chunkToRender.LastHighestSkyTileY)
                                if (t.GetIsEmptyForSkyPurposes())
                                    chunkToRender.LastHighestSkyTileY = t.BoundsInWorldCoordinates.Bottom;
                        }
                    }

                    // Entities fade by 1 × GameDeltaTime per frame, clamped at 0; children skip
                    // the fade, are marked lit and copy whatever amount their parent holds at that
                    // moment.
                    float entityRate = 1f * Instance.GameDeltaTime;
                    for (int i = 0; i < chunkToRender.GameEntities.Count; i++)
                    {
                        GameEntity e = chunkToRender.GameEntities[i];

                        if (e.ParentEntity != null)
                        {
                            e.HasBeenLitThisFrame = true;
                            e.CurrentLightAmount = e.ParentEntity.CurrentLightAmount;
                        }
                        else
                        {
                            e.HasBeenLitThisFrame = false;
                            if (e.CurrentLightAmount > 0)
                            {
                                e.CurrentLightAmount -= entityRate;
                                if (e.CurrentLightAmount < 0) e.CurrentLightAmount = 0; //underflow
                            }
                        }
                    }
                }
                #endregion Figure Lighting Values

                // Cached once and passed to each tile's RenderAllTileLayers in the tile pass.
                int currentChunkHeightInPixels = chunkToRender.CurrentHeightInPixels;

                SkyTypeData skyTypeData = chunkToRender.Region.SkyTypeData;
                // The test ground-level node renders with no sky data: no sky variables, no
                // parallax, and the darkness step skips the always-bright and always-dark checks.
                // Weather and the ground-level edge trim further down also leave it out.
                if (chunkToRender.Metadata != null && chunkToRender.Metadata.DungeonNode.NodeType == DungeonNodeType.GroundLevelTest) //don't do it during the test
                    skyTypeData = null;

                #region figure out tile culling bounds limits
                //figure out the region of the chunk that's actually "visible", with some padding
                //additionally doing a gross thing wherein we add to the right to guarantee the niche case of 
                //two tiles on the far right
                int tileHorizontalStart = (ViewportX - TileCullingDistance) / Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;
                // Integer division truncates toward zero, so a start left of or above the chunk
                // comes out 0 or negative and clamps to 0. Example: ViewportX 1000, a culling
                // distance of 128 and 64-pixel tiles give (1000 - 128) / 64 = 13.
                if (tileHorizontalStart < 0) tileHorizontalStart = 0;
                int tileVerticalStart = (ViewportY - TileCullingDistance) / Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;
                if (tileVerticalStart < 0) tileVerticalStart = 0;
                // The end bounds pad by a fixed 128 pixels past the right and bottom rather than
                // TileCullingDistance, are exclusive, and are clamped to the chunk size so the
                // loops can't index past the arrays. Example: viewport right 2300 with 64-pixel
                // tiles gives (2300 + 128) / 64 = 37.
                int tileHorizontalEnd = (ViewportX + ViewportWidth + 128) / Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;
                if (tileHorizontalEnd > chunkToRender.CurrentWidthInTiles) tileHorizontalEnd = chunkToRender.CurrentWidthInTiles;
                int tileVerticalEnd = (ViewportY + ViewportHeight + 128) / Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;
                if (tileVerticalEnd > chunkToRender.CurrentHeightInTiles) tileVerticalEnd = chunkToRender.CurrentHeightInTiles;
                #endregion figure out tile culling bounds limits

                // -1 means no debug tile; both are set only when debug output is on.
                int debugRowTest = -1;
                int debugColTest = -1;
                #region Reset Has Had Render Calls Flag
                // With debug output on, every tile of the chunk, not just visible ones, has its
                // render-call flags cleared, and the tile under the mouse goes into
                // DebugTileWithMouseCursorOverIt. The bounds test keeps a cursor outside the chunk
                // from indexing the jagged array, taking the row length from row 0.
                if (Instance.DebugOutputOn == true)
                {
                    for (int i = 0; i < chunkToRender.CurrentHeightInTiles; i++)
                    {
                        for (int c = 0; c < chunkToRender.CurrentWidthInTiles; c++)
                        {
                            chunkToRender.Tiles[i][c].DebugClearHasHadRenderCallFlags();
                        }
                    }
                    debugRowTest = ZenmevelMouseInput.Instance.WorldPoint.Y / Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;
                    debugColTest = ZenmevelMouseInput.Instance.WorldPoint.X / Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;
                    if (debugRowTest >= 0 && debugRowTest < chunkToRender.Tiles.Length && debugColTest >= 0 && chunkToRender.Tiles[0].Length > 0 && debugColTest < chunkToRender.Tiles[0].Length)
                    {
                        DebugTileWithMouseCursorOverIt = chunkToRender.Tiles[debugRowTest][debugColTest];
                    }
                }
                #endregion Reset Has Had Render Calls Flag

                // The menu background always shows a fixed time of day of 10.5, whatever the world
                // time; the season still follows the world.
                float todToUse = World.Instance.CurrentTimeOfDay;
                if (chunkToRender == this.MenuBackgroundChunk)
                    todToUse = 10.5f;
                int seasonToUse = World.Instance.CurrentSeason;

                // IsAnySkyTileVisible here holds last frame's result, since the tile pass below
                // recomputes it. Without a visible sky tile or sky data, CurrentSkyTypeData is set
                // to null instead.
                if (skyTypeData != null && IsAnySkyTileVisible == true)
                {
                    // The fourth and fifth arguments recover the viewport's left and top from the
                    // right and bottom computed earlier.
                    skyTypeData.SetRenderVariables(
                        chunkToRender.Region.GetIsHavingWindEvent(),
                        chunkToRender.Region.WeatherTypeData.IsBlowingToLeft,
                        chunkToRender.Region.RegionPrimaryKeyID,
                        viewportRight - this.ViewportWidth, viewportBottom - ViewportHeight,
                        chunkToRender.CurrentWidthInPixels, chunkToRender.CurrentHeightInPixels, todToUse, seasonToUse);
                }
                else
                {
                    SkyTypeData.CurrentSkyTypeData = null;
                }


                // The diffuse-offset darkening applies only to ground-level chunks other than the
                // menu background whose sky isn't marked always bright; every other path ends with
                // UseDiffuseOffset false.
                if (chunkToRender != this.MenuBackgroundChunk)
                {
                    if (chunkToRender.GetIsGroundLevelChunk() == true && (skyTypeData == null || skyTypeData.IsAlwaysBright == false))
                    {
                        float sunriseStart = SkyTypeData.SunriseStart(seasonToUse);
                        float sunriseEnd = SkyTypeData.SunriseEnd(seasonToUse);
                        float sunsetStart = SkyTypeData.SunsetStart(seasonToUse);
                        float sunsetEnd = SkyTypeData.SunsetEnd(seasonToUse);
                        // add starts as daylight strength in 0..1: 1 by day, a linear ramp during
                        // sunrise (0 at its start to 1 at its end) and sunset (1 to 0), and 0
                        // before sunrise or after sunset. Example: sunrise from 6 to 8 and a time
                        // of 7 give 1 - (8 - 7) / 2 = 0.5.
                        float add = 1;
                        if (todToUse >= sunriseStart && todToUse <= sunriseEnd)
                        {
                            add = 1 - ((sunriseEnd - todToUse) / (sunriseEnd - sunriseStart));
                        }
                        else if (todToUse >= sunsetStart && todToUse <= sunsetEnd)
                        {
                            add = ((sunsetEnd - todToUse) / (sunsetEnd - sunsetStart));
                        }
                        else if (todToUse < sunriseEnd || todToUse > sunsetStart)
                        {
                            add = 0;
                        }
                        // A completely dark sky overrides the time of day and forces full night.
                        if (skyTypeData != null && skyTypeData.IsAlwaysCompletelyDark == true)
                            add = 0;

                        if (add < 0) add = 0; else if (add > 1) add = 1;
                        // Inverted to a darkness amount: the 0.5 from the sunrise example stays
                        // 0.5, then becomes 0.35 after the 0.7 scale below, and full night reaches
                        // 0.7 at most.
                        add = 1 - add; //inverting
                        if (add > 0)
                        {
                            //apply chunk-specific limits
                            add *= 0.7f; //it has to NEVER get bright, always have some dark
                            // Chunk-wide illumination timer: at 0 or below the darkness stands, at
                            // 3 or more it is removed, and in between it is scaled by
                            // DarknessAlphaMultiplier. The darkness-circle alphas further down
                            // follow the same three cases.
                            if (chunkToRender.RemainingChunkWideIlluminationSeconds <= 0)
                            {

                            }
                            else if (chunkToRender.RemainingChunkWideIlluminationSeconds >= 3f)
                            {
                                add = 0;
                            }
                            else
                            {
                                add *= chunkToRender.DarknessAlphaMultiplier;
                            }

                            if (add > 0)
                            {
                                // The darkness goes to the renderer as an equal offset on all
                                // three channels, e.g. (0.35, 0.35, 0.35).
                                renderer.UseDiffuseOffset = true;
                                renderer.DiffuseOffsets = new UnityEngine.Color(add, add, add);
                            }
                            else
                                renderer.UseDiffuseOffset = false;
                        }
                        else
                            renderer.UseDiffuseOffset = false;
                    }
                    else
                        renderer.UseDiffuseOffset = false;
                }
                else
                    renderer.UseDiffuseOffset = false;

                // Parallax backdrops need a visible sky tile as of last frame, floor 0, the
                // setting not disabling them, and sky data, which the test-level node lacks.
                bool allowScrollingBackground = this.IsAnySkyTileVisible && chunkToRender.Metadata.DungeonNode.Floor == 0 && Instance.GameSettings.DisableParallaxBackgrounds == false && skyTypeData != null;
                // The sky line turned into a screen Y, taken one tile below LastHighestSkyTileY;
                // both backdrops put their bottom edge on it, and it is passed to the settlement
                // placement below.
                int lastHighestSkyTileScreenY = this.PointToCursor(0, chunkToRender.LastHighestSkyTileY + Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS).Y;

                if (allowScrollingBackground && chunkToRender.Region.TypeData.Backdrop2 != null)
                {
                    // Horizontal parallax works through the UV offset, not the draw position: the
                    // image is drawn tiled at x 0 across the full screen width, with its texture
                    // shifted by minus the viewport centre times the factor. Example: centre 2000
                    // and factor 0.25 give -500.
                    float x = -this.ViewportCenterX * chunkToRender.Region.TypeData.Backdrop2ParallaxFactorX;
                    int topEdge = lastHighestSkyTileScreenY - chunkToRender.Region.TypeData.Backdrop2.ImageHeight;
                    int topYTarget = Mathf.RoundToInt(topEdge * chunkToRender.Region.TypeData.Backdrop2ParallaxFactorY);
                    topYTarget += topEdge - topYTarget;
                    renderer.DrawImage(chunkToRender.Region.TypeData.Backdrop2, 0, topYTarget, ColorMath.AlmostWhite, ShaderType.Normal, 0, 0, false, false,
                        x, 0, Instance.ActualWidth, chunkToRender.Region.TypeData.Backdrop2.ImageHeight, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, DrawLayer.Parallax2);
                }

                // Threats flagged for the backdrop are drawn centred on the point the chunk
                // computes for them; an image still loading is skipped and tried again on the next
                // frame, since the list is walked every frame.
                for (int i = 0; i < chunkToRender.MacrogameEnvironmentalThreats.Count; i++)
                {
                    ChunkEnvironmentalThreatData t = chunkToRender.MacrogameEnvironmentalThreats[i];
                    if (t.Threat.TypeData.ShouldBeDrawnInChunkBackdrop == false)
                        continue;
                    ZenmevelPoint point = chunkToRender.GetScreenPointForBackgroundThreat(t, viewportArea);
                    IGameImage img = t.Threat.TypeData.Animator.Image;
                    if (img.CheckIfNeedsToLoad()) continue; //just skip it
                    renderer.DrawImage(img, point.X - img.SpriteHalfWidth, point.Y - img.SpriteHalfHeight, DrawFrom.UpperLeftScreen, DrawLayer.BackgroundEnvironmentalThreats);
                }

                #region Settlement Structures
                // Only TheDeep region type turns this on; it is passed to every
                // NonSimEffect.Render call below.
                bool drawDeepStuff = false;
                if (chunkToRender.Region != null)
                {
                    switch (chunkToRender.Region.TypeData.Type)
                    {
                        case RegionType.TheDeep:
                            drawDeepStuff = true;
                            break;
                    }
                }

                // Effects between the two parallax layers are drawn with no viewport culling,
                // unlike the other effect lists below.
                for (int i = 0; i < chunkToRender.NonSimEffectsBetweenParallax1And2.Count; i++)
                {
                    NonSimEffect effect = chunkToRender.NonSimEffectsBetweenParallax1And2[i];
                    effect.Render(renderer, drawDeepStuff, DrawLayer.NonSimEffects_EnvironmentalBackground);
                }

                // Backdrop1 uses the same placement as Backdrop2 with its own factors, drawn later
                // in this method and on layer Parallax1.
                if (allowScrollingBackground && chunkToRender.Region.TypeData.Backdrop1 != null)
                {
                    float x = -this.ViewportCenterX * chunkToRender.Region.TypeData.Backdrop1ParallaxFactorX;
                    int topEdge = lastHighestSkyTileScreenY - chunkToRender.Region.TypeData.Backdrop1.ImageHeight;
                    int topYTarget = Mathf.RoundToInt(topEdge * chunkToRender.Region.TypeData.Backdrop1ParallaxFactorY);
                    topYTarget += topEdge - topYTarget;
                    renderer.DrawImage(chunkToRender.Region.TypeData.Backdrop1, 0, topYTarget, ColorMath.AlmostWhite, ShaderType.Normal, 0, 0, false, false,
                        x, 0, Instance.ActualWidth, chunkToRender.Region.TypeData.Backdrop1.ImageHeight, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, DrawLayer.Parallax1);
                }

                // Settlement structures are laid out outward from the chunk's horizontal centre,
                // alternating left and right. xLeft and yLeft hold how far the left and right
                // sides have grown, and xPointLeft and yPointLeft, both centre - 384, are the
                // limits those extents are tested against.
                MacrogameLocation settlement = chunkToRender.GetSettlement();
                if (settlement != null && settlement.CitySubData != null)
                {
                    int width = chunkToRender.CurrentWidthInPixels;
                    int xCenter = width / 2;
                    int xPointLeft = xCenter - 128 - 256, yPointLeft = xCenter - 128 - 256, xPointRight = xCenter;
                    int xLeft = 0, yLeft = 0;
                    bool hasLoadedEverythingYet = true;
                    bool doLeftSide = true;
                    int offset = 0;
                    int offsetPos;
                    // Sorts the structure list in place by ParallaxDistance every frame. This
                    // reorders the settlement's own list.
                    settlement.CitySubData.Structures.Sort(delegate(CityStructure a, CityStructure b) { return a.TypeData.ParallaxDistance.CompareTo(b.TypeData.ParallaxDistance); });

                    // Placement depends on list order, which the sort above makes ascending
                    // ParallaxDistance. Once any image is found still loading, every later
                    // structure is skipped for the frame while earlier ones are drawn, so later
                    // positions are never computed without that image's width.
                    for (int i = 0; i < settlement.CitySubData.Structures.Count; i++)
                    {
                        CityStructure s = settlement.CitySubData.Structures[i];
                        if (s.TypeData.SettlementParallaxBackgroundImage == null) continue;

                        IGameImage img = s.TypeData.SettlementParallaxBackgroundImage;
                        if (img.CheckIfNeedsToLoad())
                        {
                            hasLoadedEverythingYet = false;
                            continue; //just skip it
                        }
                        if (hasLoadedEverythingYet == false)
                            continue;

                        // When both sides have reached their limit a new round starts: offset
                        // grows by 128 and both sides restart from it.
                        if (xLeft + img.SpriteHalfWidth >= xPointLeft && yLeft + img.SpriteHalfWidth >= yPointLeft)
                        {
                            offset += 128;
                            xLeft = offset;
                            yLeft = offset;
                        }

                        // The side picked by the toggle is overridden when it has reached its
                        // limit, sending the image to the other side.
                        if (doLeftSide == true)
                        {
                            if (xLeft + img.SpriteHalfWidth >= xPointLeft)
                                doLeftSide = false;
                        }
                        else
                        {
                            if (yLeft + img.SpriteHalfWidth >= yPointLeft)
                                doLeftSide = true;
                        }

                        // Each image advances its side by half its width and is placed that far
                        // from the centre. Example with half widths of 100: left at -100, right at
                        // +100, left at -200, right at +200.
                        if (doLeftSide == true)
                        {
                            xLeft += img.SpriteHalfWidth;
                            offsetPos = -xLeft;
                        }
                        else
                        {
                            yLeft += img.SpriteHalfWidth;
                            offsetPos = yLeft;
                        }

                        // Flips the side for the next image, so sides alternate unless a limit
                        // forces a switch.
                        doLeftSide = !doLeftSide;

                        // Drawn bottom-centre at the computed point only when some part lies
                        // within the screen width, judged by the image's half width.
                        ZenmevelPoint screenPoint = chunkToRender.GetScreenPointForSettlementStructure(s, xPointRight + offsetPos, lastHighestSkyTileScreenY);
                        if (screenPoint.X + img.SpriteHalfWidth > 0 && screenPoint.X - img.SpriteHalfWidth < Instance.ActualWidth)
                            renderer.DrawImage(img, screenPoint.X, screenPoint.Y, DrawFrom.BottomCenterScreen, s.TypeData.Layer);
                    }
                }
                #endregion Settlement Structures

                // Read once so every entity in the pass sees the same paused state.
                bool isChunkPaused = chunkToRender.IsChunkSimulationPaused;

                #region Entities
                for (int i = 0; i < chunkToRender.GameEntities.Count; i++)
                {
                    GameEntity e = chunkToRender.GameEntities[i];

                    // Children are skipped here and drawn only through their parent below; extra
                    // pieces aren't drawn by this pass at all.
                    if (e.ParentEntity != null) continue;
                    if (e.TypeData.IsExtraPiece == true) continue;

                    // Culling tests the image anchor, the location plus the type's main-image
                    // offset, padded per edge by the type's own culling distances, so large
                    // sprites stay drawn while their anchor is just outside the viewport.
                    int entityX = e.CurrentLocation.X + e.GetMainImageOffsetX();
                    int entityY = e.CurrentLocation.Y + e.TypeData.MainImageOffset.Y;
                    if (entityX < viewportArea.X - e.TypeData.ViewportCullingDistanceEast) continue;
                    if (entityX > viewportArea.Right + e.TypeData.ViewportCullingDistanceWest) continue;
                    if (entityY < viewportArea.Y - e.TypeData.ViewportCullingDistanceSouth) continue;
                    if (entityY > viewportArea.Bottom + e.TypeData.ViewportCullingDistanceNorth) continue;
                    // On a multiplayer client an entity immune to monsters is hidden when its
                    // stamp is non-zero and isn't the local slot plus one; stamp 0 is shown to
                    // everyone. Example: local slot 2 shows stamps 0 and 3 only.
                    if (Instance.ProcessMode == ProcessMode.MultiplayerClient && Instance.RunStatus != RunStatus.GameStart)
                    {
                        if(e.TypeData.CollisionProfile.IsImmuneToMonstersForCollisions == true)
                        {
                            //invisibility for immune entities is all based on the stamp
                            int entityStamp = World.Instance.GetStampFromGameEntityID(e.PrimaryKeyID);
                            if (entityStamp != 0 && entityStamp != Instance.LocalPlayerAccount.SlotOnServer + 1)
                                continue;
                        }
                    }

                    // Children flagged DrawsBeforeParent are drawn before the parent and the rest
                    // after it; children aren't culled on their own but follow their parent's
                    // cull.
                    if (e.ChildEntities != null)
                    {
                        for (int t = 0; t < e.ChildEntities.Count; t++)
                        {
                            GameEntity c = e.ChildEntities[t];
                            if (c.TypeData.DrawsBeforeParent == false) continue;
                            c.Render(renderer);
                        }
                    }
                    e.Render(renderer);
                    // Only while the chunk is paused does each drawn entity run its pause-menu
                    // hover check, after the entity itself and before its trailing children.
                    if(isChunkPaused == true)
                    {
                        e.DoPauseMenuHover();
                    }
                    if (e.ChildEntities != null)
                    {
                        for (int t = 0; t < e.ChildEntities.Count; t++)
                        {
                            GameEntity c = e.ChildEntities[t];
                            if (c.TypeData.DrawsBeforeParent == true) continue;
                            c.Render(renderer);
                        }
                    }
                }
                #endregion Entities

                #region Tiles
                // Entities are drawn before tiles in this method; on-screen order comes from the
                // draw layers each call passes.
                Tile[][] tilesArray = chunkToRender.Tiles;

                // Local flag copied to the field after the loop, so the sky and backdrop decisions
                // of the next frame use this frame's result.
                bool isAnySkyTileVisible = false;

                for (int i = tileVerticalStart; i < tileVerticalEnd; i++)
                {
                    Tile[] tileRow = tilesArray[i];
                    for (int c = tileHorizontalStart; c < tileHorizontalEnd; c++)
                    {
                        Tile t = tileRow[c];

                        // Only tiles inside the culling window are drawn, each given
                        // drawCycleNonSim. The sky test stops once it finds a sky-empty tile that
                        // meets the viewport itself, not the padded window.
                        t.RenderAllTileLayers(renderer, drawCycleNonSim, currentChunkHeightInPixels, viewportArea);

                        if (isAnySkyTileVisible == false)
                            if (t.GetIsEmptyForSkyPurposes())
                                if (viewportArea.IntersectsWith(t.BoundsInWorldCoordinates))
                                    isAnySkyTileVisible = true;
                    }
                }

                IsAnySkyTileVisible = isAnySkyTileVisible;
                #endregion Tiles

                #region Non-Sim floating decorations
                // Background floating decorations are drawn unculled after the tiles; the
                // foreground ones follow the effect lists.
                for (int i = 0; i < chunkToRender.FloatingDecorationsBackground.Count; i++)
                    chunkToRender.FloatingDecorationsBackground[i].Render(renderer);
                #endregion Non-Sim floating decorations

                #region NonSim Effects
                // Background, pre-central and pre-foreground effects share one cull rule: skip
                // when the location lies past any viewport edge by more than the type's culling
                // distance.
                for (int i = 0; i < chunkToRender.NonSimEffectsBackground.Count; i++)
                {
                    NonSimEffect effect = chunkToRender.NonSimEffectsBackground[i];
                    if (effect.CurrentLocation.X < viewportArea.X - effect.TypeData.ViewportCullingDistance) continue;
                    if (effect.CurrentLocation.X > viewportArea.Right + effect.TypeData.ViewportCullingDistance) continue;
                    if (effect.CurrentLocation.Y < viewportArea.Y - effect.TypeData.ViewportCullingDistance) continue;
                    if (effect.CurrentLocation.Y > viewportArea.Bottom + effect.TypeData.ViewportCullingDistance) continue;
                    effect.Render(renderer, drawDeepStuff, DrawLayer.NonSimEffects_Background);
                }

                if (Instance.RunStatus != RunStatus.GameStart)
                {
                    // Outside the title screen, a one-unit line in the current target colour joins
                    // the controlled entity's centre of mass to the target's, the target end
                    // lowered by its LastExtraOffsetY.
                    if (Instance.NonSim_DirectlyTargettedEntity != null)
                    {
                        #region Render Targetting Line
                        ZenmevelPoint rtPoint = Instance.LocalPlayerAccount.CurrentlyControlledEntity.CalculateCenterOfMass(0);
                        ZenmevelPoint rtPoint2 = Instance.NonSim_DirectlyTargettedEntity.CalculateCenterOfMass(0);
                        rtPoint2.Y += Instance.NonSim_DirectlyTargettedEntity.LastExtraOffsetY;
                        renderer.DrawLineAngled(rtPoint.X, rtPoint.Y, rtPoint2.X, rtPoint2.Y, 1, Instance.CurrentTargetDiffuse.CurrentColor, ShaderType.NormalImmuneToDiffuseOffsets, null, DrawIn.GameUnits, DrawLayer.NonSimEffects_PreCenterEntities);
                        #endregion Render Targetting Line
                    }
                }

                for (int i = 0; i < chunkToRender.NonSimEffectsPreCentral.Count; i++)
                {
                    NonSimEffect effect = chunkToRender.NonSimEffectsPreCentral[i];
                    if (effect.CurrentLocation.X < viewportArea.X - effect.TypeData.ViewportCullingDistance) continue;
                    if (effect.CurrentLocation.X > viewportArea.Right + effect.TypeData.ViewportCullingDistance) continue;
                    if (effect.CurrentLocation.Y < viewportArea.Y - effect.TypeData.ViewportCullingDistance) continue;
                    if (effect.CurrentLocation.Y > viewportArea.Bottom + effect.TypeData.ViewportCullingDistance) continue;
                    effect.Render(renderer, drawDeepStuff, DrawLayer.NonSimEffects_PreCenterEntities);
                }
                for (int i = 0; i < chunkToRender.NonSimEffectsPreForeground.Count; i++)
                {
                    NonSimEffect effect = chunkToRender.NonSimEffectsPreForeground[i];
                    if (effect.CurrentLocation.X < viewportArea.X - effect.TypeData.ViewportCullingDistance) continue;
                    if (effect.CurrentLocation.X > viewportArea.Right + effect.TypeData.ViewportCullingDistance) continue;
                    if (effect.CurrentLocation.Y < viewportArea.Y - effect.TypeData.ViewportCullingDistance) continue;
                    if (effect.CurrentLocation.Y > viewportArea.Bottom + effect.TypeData.ViewportCullingDistance) continue;
                    effect.Render(renderer, drawDeepStuff, DrawLayer.NonSimEffects_PreForegroundEntities);
                }
                #endregion NonSim Effects

                #region Non-Sim floating decorations
                for (int i = 0; i < chunkToRender.FloatingDecorationsForeground.Count; i++)
                    chunkToRender.FloatingDecorationsForeground[i].Render(renderer);
                #endregion Non-Sim floating decorations

                #region Rising Lava
                // Rising lava is drawn as a screen-wide band whose top is the lava surface.
                // realRisingLavaHeight is the part above the viewport bottom: chunk height 2000,
                // viewport bottom 1800 and lava height 300 give 300 - 200 = 100 pixels, drawn from
                // ActualHeight - 100 to the screen bottom.
                if (chunkToRender.RisingLavaTileLayerTypeData != null && chunkToRender.RisingLavaHeight > 0)
                {
                    float realRisingLavaHeight = chunkToRender.RisingLavaHeight - (chunkToRender.CurrentHeightInPixels - viewportArea.Bottom);
                    if (realRisingLavaHeight > 0)
                    {
                        IGameImage imgBase = chunkToRender.RisingLavaBaseAnimator.Image;
                        IGameImage imgTop = chunkToRender.RisingLavaTopAnimator.Image;
                        if (!imgBase.CheckIfNeedsToLoad() && !imgTop.CheckIfNeedsToLoad())
                        {
                            // The UV offset starts from the negated viewport left and bottom, then
                            // adds the layer's animation and global offsets, so it changes as the
                            // camera moves.
                            float x = -this.ViewportX;
                            float y = -(this.ViewportY + this.ViewportHeight);

                            int drawX = 0;
                            int drawY = Mathf.RoundToInt(Instance.ActualHeight - realRisingLavaHeight);
                            int drawWidth = Instance.ActualWidth;
                            int drawHeight = Mathf.RoundToInt(realRisingLavaHeight);

                            x += chunkToRender.RisingLavaTileLayerTypeData.UVAnimationX + chunkToRender.RisingLavaTileLayerTypeData.GlobalUVOffsetX;
                            y += chunkToRender.RisingLavaTileLayerTypeData.UVAnimationY + chunkToRender.RisingLavaTileLayerTypeData.GlobalUVOffsetY;

                            chunkToRender.RisingLavaTileLayerTypeData.SetHSVIfNeeded(renderer);
                            renderer.DrawImage(imgBase, drawX + chunkToRender.RisingLavaTileLayerTypeData.DrawOffsetX, drawY + chunkToRender.RisingLavaTileLayerTypeData.DrawOffsetY,
                                chunkToRender.RisingLavaTileLayerTypeData.DiffuseColor, chunkToRender.RisingLavaTileLayerTypeData.ShaderType, 0, 0, false, false,
                                x, y, drawWidth, drawHeight, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, AnchorLocation.UpLeft, DrawLayer.TileFunction_CenterAlternateRear);

                            // HSV state is set again before the overlay; the overlay uses its own
                            // draw offsets and overlay UV animation, and only its own image
                            // height, along the same top edge.
                            chunkToRender.RisingLavaTileLayerTypeData.SetHSVIfNeeded(renderer);
                            renderer.DrawImage(imgTop, drawX + chunkToRender.RisingLavaTileLayerTypeData.OverlayDrawOffsetX, drawY + chunkToRender.RisingLavaTileLayerTypeData.OverlayDrawOffsetY,
                                chunkToRender.RisingLavaTileLayerTypeData.DiffuseColor, chunkToRender.RisingLavaTileLayerTypeData.ShaderType, 0, 0, false, false,
                                chunkToRender.RisingLavaTileLayerTypeData.UVAnimationXOverlay, chunkToRender.RisingLavaTileLayerTypeData.UVAnimationYOverlay, drawWidth, imgTop.SpriteHeight, false, UVUseType.ExtendedTiled,
                                DrawFrom.UpperLeftScreen, DrawLayer.TileFunction_CenterAlternateRear_Overlay);
                        }
                    }
                }
                #endregion Rising Lava

                #region HUD Components
                // Every entity in the chunk gets its time-to-live bar without culling; a name
                // plate needs a player character whose actor collision box meets the viewport and
                // who isn't the local player's own entity.
                for (int i = 0; i < chunkToRender.GameEntities.Count; i++)
                {
                    GameEntity e = chunkToRender.GameEntities[i];
                    e.RenderTimeToLiveBar(renderer, DrawLayer.PreGUI_IngameHealthBars);
                    if (e.PlayerCharacterInstanceSubData != null && viewportArea.IntersectsWith(e.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular)) == true)
                        if(Instance.RunStatus != RunStatus.GameStart && Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID != e.PrimaryKeyID)
                            e.RenderNamePlate(renderer); //since it's expensive, only render for player characters we at least kind of see

                    if (e == Instance.NonSim_DirectlyTargettedEntity)
                        continue; //we will instead render this one at the very end

                    if (e.RenderHealthBar(renderer, true, true, DrawLayer.PreGUI_IngameHealthBars) == true)
                        continue; //we decided to render this thing as an onscreen representative for the entity instead, so don't render it again
                    // Second, forced bar draw. When the sim timer for showing the bar has run out
                    // and the entity has no boss type, it is forced only for NPC-capable actors
                    // that have lost stamina; while the timer runs, or for a boss, it is always
                    // forced.
                    bool shouldShowStaminaTooHigh;
                    if (e.RemainingTimeToShowHealthBarSim <= 0 && (e.CharacterInstanceSubData == null || e.CharacterInstanceSubData.BossType == BossType.None) )
                        shouldShowStaminaTooHigh = e.GetLostStamina() > 0 && e.TypeData.ActorSubData != null && e.TypeData.ActorSubData.GetCanBeNPC(true, true); //new: only force it for npcs, for now anyway
                    else
                        shouldShowStaminaTooHigh = true;
                    if (shouldShowStaminaTooHigh == true)
                    {
                        e.RenderHealthBar(renderer, true, false, DrawLayer.PreGUI_IngameHealthBars);
                    }
                }

                // The local player's health and mana bars follow every other entity's bar; the
                // target's bar comes last, on its own layer.
                if (Instance.RunStatus != RunStatus.GameStart)
                    Instance.LocalPlayerAccount.CurrentlyControlledEntity.RenderLocalPlayerHealthAndManaBar(renderer, DrawLayer.PreGUI_IngameHealthBars);

                // A target counted absent under the most pessimistic targeting test is dropped
                // here, so its line and bar stop from the next frame.
                if (Instance.NonSim_DirectlyTargettedEntity != null)
                {
                    if (Instance.NonSim_DirectlyTargettedEntity.GetIsConsideredAbsentFromChunk(AbsenteeType.MostPessimisticForTargeting) == true)
                        Instance.NonSim_DirectlyTargettedEntity = null;
                    else
                        Instance.NonSim_DirectlyTargettedEntity.RenderHealthBar(renderer, false, false, DrawLayer.PreGUI_IngameHealthBarOfTargetEntity);
                }
                #endregion HUD Components


                // Chunk floating texts are culled by their centre, padded by their own measured
                // size.
                for (int i = 0; i < chunkToRender.NonSimFloatingTexts.Count; i++)
                {
                    NonSimFloatingText t = chunkToRender.NonSimFloatingTexts[i];
                    ZenmevelSize size = t.GetSize(renderer);
                    if (t.LocationCenter.x < viewportArea.X - size.Width) continue;
                    if (t.LocationCenter.x > viewportArea.Right + size.Width) continue;
                    if (t.LocationCenter.y < viewportArea.Y - size.Height) continue;
                    if (t.LocationCenter.y > viewportArea.Bottom + size.Height) continue;
                    t.Render(renderer);
                }



                #region Weather
                // Weather is drawn over the chunk content unless region or metadata is missing or
                // the node is the test ground-level one.
                if (chunkToRender.Region != null && chunkToRender.Metadata != null && chunkToRender.Metadata.DungeonNode.NodeType != DungeonNodeType.GroundLevelTest)
                    chunkToRender.Region.WeatherTypeData.Render(renderer, chunkToRender.Region, chunkToRender);
                #endregion Weather

                #region Draw Black Bars For Off Chunk
                // On real ground-level chunks the outer 128 pixels on both the left and right are
                // treated as off-chunk: the right edge moves in and the left bar's threshold moves
                // out by 128.
                bool isGroundLevelForRightEdge = chunkToRender.Metadata != null && chunkToRender.Metadata.DungeonNode.Dungeon.IsGroundLevel == true && chunkToRender.Metadata.DungeonNode.NodeType != DungeonNodeType.GroundLevelTest;
                int chunkDescenderDepth = chunkToRender.CurrentHeightInPixels;
                int chunkWidth = chunkToRender.CurrentWidthInPixels;
                int offsetRight = 0;
                if (isGroundLevelForRightEdge == true)
                {
                    offsetRight = 128;
                    chunkWidth -= offsetRight;
                }

                // bottomDif is how far the viewport reaches below the chunk; leftDif, how far the
                // screen reaches past the chunk's right edge, drives the bar on the right.
                int bottomDif = viewportArea.Bottom - chunkDescenderDepth;

                int upperRightX = this.PointToCursor(chunkWidth, 0).X;
                int leftDif = this.ActualWidth - upperRightX;

                // Each bar's thickness is half the overshoot plus 2, positioned half the overshoot
                // in from the screen edge. Example: a viewport 40 pixels below the chunk gives a
                // bar at ActualHeight - 21 with thickness 22.
                if (bottomDif > 0)
                    renderer.DrawLineHorizontal(-1, this.ActualWidth + 1, ActualHeight - (bottomDif >> 1) - 1, (bottomDif >> 1) + 2, ColorMath.AlmostBlack, ShaderType.Normal, DrawIn.ScreenUnits, true, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                if (viewportArea.Y < 0)
                {
                    int finalNorthOffset = -viewportArea.Y >> 1;
                    renderer.DrawLineHorizontal(-1, this.ActualWidth + 1, -1 + finalNorthOffset, finalNorthOffset + 2, ColorMath.AlmostBlack, ShaderType.Normal, DrawIn.ScreenUnits, true, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                }
                // Shift binds looser than minus, so this is (offsetRight - viewportArea.X) >> 1:
                // offsetRight 128 and X 28 give 50.
                if (viewportArea.X < offsetRight)
                {
                    int finalWestOffset = offsetRight - viewportArea.X >> 1;
                    renderer.DrawLineVertical(-1 + finalWestOffset, -1, this.ActualHeight + 1, finalWestOffset + 2, ColorMath.AlmostBlack, ShaderType.Normal, DrawIn.ScreenUnits, true, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                }
                if (leftDif > 0)
                    renderer.DrawLineVertical(ActualWidth - (leftDif >> 1) - 1, -1, ActualHeight + 1, (leftDif >> 1) + 2, ColorMath.AlmostBlack, ShaderType.Normal, DrawIn.ScreenUnits, true, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                #endregion Draw Black Bars For Off Chunk

                // Drawn in every chunk frame, menu background included.
                ChunkNonGUIHUD.RenderChunkMap(renderer);

                // On the title screen or menu background, a dark strip at mid-height follows
                // MainMenu.TextScrollOffset while the menu is due; otherwise the logo is drawn at
                // x = (ActualWidth - 400) / 2, 10 pixels from the top.
                if (Instance.RunStatus == RunStatus.GameStart || chunkToRender == MenuBackgroundChunk)
                {
                    if (MainMenu.Instance.ShouldBeDrawnNextGUIFrame == true)
                        renderer.DrawLineHorizontal(MainMenu.TextScrollOffset, MainMenu.TextScrollOffset + 500, Instance.ActualHeight >> 1, (Instance.ActualHeight >> 1) + 5, ColorMath.FromAlphaAndColor(Color.black, 0.8f), DrawIn.ScreenUnits, DrawLayer.PreGUI_FreestandingStuffUnsorted);
                    else
                        Instance.renderer.DrawImage(gameLogo, Mathf.RoundToInt((Instance.ActualWidth - 400) / 2), 10, DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_FreestandingStuffUnsorted);
                }

                #region Add Lights and Darkness
                // Each entity with positive light intensity passes the lighting model a square of
                // side round(180 × intensity), centred half its base collision height above its
                // location; intensity 1.5 gives 270. Darkness sources do the same with the
                // darkness add strength, but light wins when both are set. Null and absent
                // entities are skipped.
                float radiusInSpriteModel = 0f;
                for (int i = 0; i < chunkToRender.GameEntities.Count; i++)
                {
                    GameEntity e = chunkToRender.GameEntities[i];
                    if (e == null) continue;
                    if (e.TypeData.LightSourceIntensity > 0)
                    {
                        if (e.GetIsConsideredAbsentFromChunk(AbsenteeType.MostPessimisticForLighting) == true)
                            continue;
                        radiusInSpriteModel = e.TypeData.LightSourceIntensity;
                        ZenmevelPoint offsetPoint = e.CurrentLocation;
                        // Entities spun by an explosion have their light point moved left by six
                        // times AdditionalRotationDegrees, rounded, before the move into screen
                        // space.
                        if (e.StaticObjectInstanceSubData != null &&
                            e.StaticObjectInstanceSubData.ExplosionInducedExtraRotationSpeed != 0)
                        {
                            //fix "twinkle jump"
                            offsetPoint.X -= Mathf.RoundToInt(e.AdditionalRotationDegrees +
                                e.AdditionalRotationDegrees +
                                e.AdditionalRotationDegrees +
                                e.AdditionalRotationDegrees +
                                e.AdditionalRotationDegrees +
                                e.AdditionalRotationDegrees);
                        }
                        offsetPoint = this.PointToCursor(offsetPoint);
                        int renderSize = Mathf.RoundToInt(180 * radiusInSpriteModel);
                        renderer.HandleMiddlingLightingModel(ShaderType.NormalAffectsLighting, offsetPoint.X, offsetPoint.Y - (e.TypeData.BaseCollisionWithActorHeight >> 1), renderSize, renderSize, MiddlingLightingModelLitAddStrength, MiddlingLightingModelLitFullMax, chunkToRender);
                    }
                    else if (e.TypeData.DarknessIntensity > 0)
                    {
                        if (e.GetIsConsideredAbsentFromChunk(AbsenteeType.MostPessimisticForLighting) == true)
                            continue;
                        radiusInSpriteModel = e.TypeData.DarknessIntensity;
                        ZenmevelPoint offsetPoint = this.PointToCursor(e.CurrentLocation);
                        int renderSize = Mathf.RoundToInt(180 * radiusInSpriteModel);
                        renderer.HandleMiddlingLightingModel(ShaderType.NormalAffectsLighting, offsetPoint.X, offsetPoint.Y - (e.TypeData.BaseCollisionWithActorHeight >> 1), renderSize, renderSize, MiddlingLightingModelDarknessAddStrength, MiddlingLightingModelLitFullMax, chunkToRender);
                    }
                }

                #region Global Alpha Stuff
                // Alphas for the darkness circles, following the illumination timer: tiles using
                // the lighting model take tileTileColor's alpha, others gl_fillColor's. At 3 or
                // more both are 0 and no circle shows; at 0 or below, lighting-model tiles keep
                // full alpha.
                UnityEngine.Color clearColor = ColorMath.FromAlphaAndColor(ColorMath.White, 0f);
                UnityEngine.Color tileTileColor = ColorMath.White;
                //global permanent alpha thing
                //this is so gross but fine I guess
                UnityEngine.Color gl_fillColor;
                if (chunkToRender.RemainingChunkWideIlluminationSeconds <= 0)
                {
                    gl_fillColor = clearColor;
                }
                else if (chunkToRender.RemainingChunkWideIlluminationSeconds >= 3f)
                {
                    gl_fillColor = ColorMath.Transparent;
                    tileTileColor = ColorMath.Transparent;
                }
                else
                {
                    gl_fillColor = ColorMath.FromAlphaAndColor(ColorMath.White, chunkToRender.DarknessAlphaMultiplier * clearColor.a);
                    tileTileColor = ColorMath.FromAlphaAndColor(ColorMath.White, chunkToRender.DarknessAlphaMultiplier);
                }

                // On the menu background both alphas are raised to at least 0.3.
                if (chunkToRender == this.MenuBackgroundChunk)
                {
                    if (gl_fillColor.a < 0.3f) gl_fillColor.a = 0.3f;
                    if (tileTileColor.a < 0.3f) tileTileColor.a = 0.3f;
                }
                #endregion Global Alpha Stuff

                // Darkness circles cover the culling window widened by two tiles on each side and
                // clamped, each drawn at scale 2.1, centred 32 pixels into its tile.
                radiusInSpriteModel = 2.1f;
                int dlCutoffNorth = tileVerticalStart - 2;
                if (dlCutoffNorth < 0)
                    dlCutoffNorth = 0;
                int dlCutoffSouth = tileVerticalEnd + 2;
                if (dlCutoffSouth >= chunkToRender.CurrentHeightInTiles)
                    dlCutoffSouth = chunkToRender.CurrentHeightInTiles - 1;
                int dlCutoffWest = tileHorizontalStart - 2;
                if (dlCutoffWest < 0)
                    dlCutoffWest = 0;
                int dlCutoffEast = tileHorizontalEnd + 2;
                if (dlCutoffEast >= chunkToRender.CurrentWidthInTiles)
                    dlCutoffEast = chunkToRender.CurrentWidthInTiles - 1;
                for (int y = dlCutoffNorth; y < dlCutoffSouth; y++)
                {
                    for (int x = dlCutoffWest; x < dlCutoffEast; x++)
                    {
                        Tile t = chunkToRender.Tiles[y][x];
                        // Tiles are passed over when the chunk's light amount is at least 100 and
                        // the tile doesn't use the lighting model, or when marked skipped for
                        // lighting; fully lit tiles draw no circle.
                        if (chunkToRender.LightAmountInt >= 100 && t.UsesLightingModel == false)
                            continue;
                        if (t.IsSkippedForLightingPurposes == true)
                            continue;
                        // Circle alpha is the unlit fraction times the chosen alpha: LitFullMax 1,
                        // lit amount 0.25 and alpha 1 give (1 - 0.25) / 1 = 0.75. The tile's own
                        // rotation turns the circle.
                        if (t.MiddlingLightingModelLitAmount < MiddlingLightingModelLitFullMax)
                            renderer.DrawImageScaled(imgDarknessCircle, t.LeftInWorldCoordinates + 32, t.TopInWorldCoordinates + 32,
                                ColorMath.FromAlphaAndColor(ColorMath.White,
                                    ((MiddlingLightingModelLitFullMax - t.MiddlingLightingModelLitAmount) / MiddlingLightingModelLitFullMax) *
                                    (t.UsesLightingModel ? tileTileColor.a : gl_fillColor.a)),
                                ShaderType.Normal, t.LightingModelRotationDegrees, 0, radiusInSpriteModel, DrawFrom.CenterGameUnits, DrawLayer.PreGUI_Lighting);
                    }
                }
                #endregion Add Lights
                // Debug overlay over the culling window: a non-normal behaviour type in pink, a
                // point of interest in blue below it, and the lit amount in red for tiles that
                // take part in lighting, stacked 14 pixels apart.
                if (Instance.DebugShowBaseTileLayerInfo == true)
                {
                    tilesArray = chunkToRender.Tiles;
                    for (int i = tileVerticalStart; i < tileVerticalEnd; i++)
                    {
                        Tile[] tileRow = tilesArray[i];
                        for (int c = tileHorizontalStart; c < tileHorizontalEnd; c++)
                        {
                            Tile t = tileRow[c];
                            if(t.BehaviorType != TileBehaviorType.Normal)
                                renderer.DrawSpriteText(t.BehaviorType.ToString(), t.LeftInWorldCoordinates, t.TopInWorldCoordinates, 12, ColorMath.Pink, BitmapFontType.SommetBlackOutline, DrawIn.GameUnits, DrawLayer.GUI_LowestFreestandingStuff);
                            if(t.PointOfInterestType != TilePointOfInterestType.None)
                                renderer.DrawSpriteText(t.PointOfInterestType.ToString(), t.LeftInWorldCoordinates, t.TopInWorldCoordinates + 14, 12, ColorMath.LightBlue, BitmapFontType.SommetBlackOutline, DrawIn.GameUnits, DrawLayer.GUI_LowestFreestandingStuff);
                            if (t.IsSkippedForLightingPurposes == false)
                                renderer.DrawSpriteText(t.MiddlingLightingModelLitAmount.ToString(), t.LeftInWorldCoordinates, t.TopInWorldCoordinates + 28, 12, ColorMath.LightRed, BitmapFontType.SommetBlackOutline, DrawIn.GameUnits, DrawLayer.GUI_LowestFreestandingStuff);
                        }
                    }
                }
                // Debug overlay of cross-tile data on the first five layers of each visible tile:
                // parent row, column and layer in red, cross-tile column and row counts in pink,
                // pink winning when both apply. Tiles with fewer layers, null layers or no
                // cross-tile data are passed over.
                if (Instance.DebugShowCTLTileLayerInfo == true)
                {
                    tilesArray = chunkToRender.Tiles;
                    Color color = Color.white;
                    for (int layerIndex = 0; layerIndex < 5; layerIndex++)
                    {
                        if (layerIndex < 0) continue;
                        for (int i = tileVerticalStart; i < tileVerticalEnd; i++)
                        {
                            Tile[] tileRow = tilesArray[i];
                            for (int c = tileHorizontalStart; c < tileHorizontalEnd; c++)
                            {
                                Tile t = tileRow[c];
                                if (t.LayersThatCanIncludeNulls.Length <= layerIndex) continue;
                                TileLayer l = t.LayersThatCanIncludeNulls[layerIndex];
                                if (l == null) continue;
                                if (l.CrossTileData == null) continue;
                                string str = "";
                                if (l.CrossTileData.ParentLayerRow != -1 || l.CrossTileData.ParentLayerColumn != -1 || l.CrossTileData.ParentLayerIndex != -1)
                                {
                                    str += "PR:" + l.CrossTileData.ParentLayerRow + "\nPC:" + l.CrossTileData.ParentLayerColumn + "\nPL:" + l.CrossTileData.ParentLayerIndex;
                                    color = ColorMath.Red;
                                }
                                if (l.CrossTileData.NumberOfCrossTileColumns > 0 || l.CrossTileData.NumberOfCrossTileRows > 0)
                                {
                                    str += "CTC:" + l.CrossTileData.NumberOfCrossTileColumns + "\nCTR:" + l.CrossTileData.NumberOfCrossTileRows;
                                    color = ColorMath.Pink;
                                }
                                if (str != "")
                                    renderer.DrawSpriteText(str, t.LeftInWorldCoordinates, t.TopInWorldCoordinates, 12, color, BitmapFontType.SommetBlackOutline, DrawIn.GameUnits, DrawLayer.GUI_LowestFreestandingStuff);
                            }
                        }
                    }
                }
                // Stealth lines show only while the player's enemy detection modifier from ongoing
                // conditions is -25 or lower. For each present monster-team or hate-everyone actor
                // allowed to draw them, a line runs from the actor: red to the player when within
                // its pursuit range, otherwise blue, ending at Mat.GetPointOnLine(offset,
                // myCenter, range).
                if(Instance.RunStatus != RunStatus.GameStart)
                {
                    if (Instance.LocalPlayerAccount.CurrentlyControlledEntity != null &&
                        Instance.LocalPlayerAccount.CurrentlyControlledEntity.CharacterInstanceSubData != null &&
                        Instance.LocalPlayerAccount.CurrentlyControlledEntity.CharacterInstanceSubData.TotalEnemyDetectionRangeModifierPercentFromOngoingConditions <= -25)
                    {
                        ZenmevelPoint myCenter = Instance.LocalPlayerAccount.CurrentlyControlledEntity.CalculateCenterOfMass(0);
                        int range = 0, distance = 0;
                        for (int i = 0; i < chunkToRender.GameEntities.Count; i++)
                        {
                            GameEntity e = chunkToRender.GameEntities[i];
                            if (e.TypeData.ActorSubData != null && e.TypeData.ActorSubData.MonsterScale > 0 && (e.TypeData.CollisionProfile.AttackStance == AttackStance.IAmOnTheMonsterTeam || e.TypeData.CollisionProfile.AttackStance == AttackStance.HatesEveryone) && e.TypeData.ActorSubData.CanDrawStealthLines)
                            {
                                if (e.GetIsConsideredAbsentFromChunk(AbsenteeType.MostPessimisticForTargeting) == true)
                                    continue;
                                ZenmevelPoint offset = e.CalculateCenterOfMass(0);
                                offset.Y += e.LastExtraOffsetY;
                                range = e.GetEffectivePursuitRangeForTarget(Instance.LocalPlayerAccount.CurrentlyControlledEntity, true);
                                distance = Mat.ApproxDistanceBetweenPointsFast(offset, myCenter, -1);
                                ZenmevelPoint lastPoint;
                                Color color;
                                if (distance <= range)
                                {
                                    lastPoint = myCenter;
                                    color = ColorMath.LightRed;
                                }
                                else
                                {
                                    lastPoint = Mat.GetPointOnLine(offset, myCenter, range);
                                    color = ColorMath.LightBlue;
                                }
                                renderer.DrawLineAngled(offset.X, offset.Y, lastPoint.X, lastPoint.Y, 1, color, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                            }
                        }
                    }
                }

                // Collision debug for every entity in the chunk, unculled: the actor box in hot
                // pink; the world-no-overlap and spell boxes in green and turquoise only when
                // their size differs from the actor box; a scaled spell box in orange when the sim
                // scale isn't 1; and a small mark at the location.
                if(Instance.DebugShowCollisionBoxes == true)
                {
                    for (int i = 0; i < chunkToRender.GameEntities.Count; i++)
                    {
                        GameEntity e = chunkToRender.GameEntities[i];
                        if (e.TypeData.HasCollisionRectangle == true)
                        {
                            ZenmevelRectangle rect = e.TypeData.GetCollisionRectangle(e.CurrentLocation.X, e.CurrentLocation.Y, 1, 1, CollisionType.WithActor, CollisionFlavor.Regular);
                            ZenmevelRectangle rect2 = e.TypeData.GetCollisionRectangle(e.CurrentLocation.X, e.CurrentLocation.Y, 1, 1, CollisionType.WithActor, CollisionFlavor.Regular);
                            if(rect.Width != rect2.Width || rect.Height != rect2.Height)
                            {
                                renderer.DrawLineHorizontal(rect2.Left, rect2.Right, rect2.Top, 0.5f, ColorMath.Yellow, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineHorizontal(rect2.Left, rect2.Right, rect2.Bottom, 0.5f, ColorMath.Yellow, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineVertical(rect2.Left, rect2.Top, rect2.Bottom, 0.5f, ColorMath.Yellow, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineVertical(rect2.Right, rect2.Top, rect2.Bottom, 0.5f, ColorMath.Yellow, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                            }

                            rect2 = e.TypeData.GetCollisionRectangle(e.CurrentLocation.X, e.CurrentLocation.Y, 1, 1, CollisionType.WithWorldNoOverlap, CollisionFlavor.Regular);
                            if (rect.Width != rect2.Width || rect.Height != rect2.Height)
                            {
                                renderer.DrawLineHorizontal(rect2.Left, rect2.Right, rect2.Top, 0.5f, ColorMath.LightGreen, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineHorizontal(rect2.Left, rect2.Right, rect2.Bottom, 0.5f, ColorMath.LightGreen, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineVertical(rect2.Left, rect2.Top, rect2.Bottom, 0.5f, ColorMath.LightGreen, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineVertical(rect2.Right, rect2.Top, rect2.Bottom, 0.5f, ColorMath.LightGreen, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                            }
                            rect2 = e.TypeData.GetCollisionRectangle(e.CurrentLocation.X, e.CurrentLocation.Y, 1, 1, CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell);
                            if (rect.Width != rect2.Width || rect.Height != rect2.Height)
                            {
                                renderer.DrawLineHorizontal(rect2.Left, rect2.Right, rect2.Top, 0.5f, ColorMath.Turquoise, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineHorizontal(rect2.Left, rect2.Right, rect2.Bottom, 0.5f, ColorMath.Turquoise, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineVertical(rect2.Left, rect2.Top, rect2.Bottom, 0.5f, ColorMath.Turquoise, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineVertical(rect2.Right, rect2.Top, rect2.Bottom, 0.5f, ColorMath.Turquoise, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                            }
                            rect2 = rect;
                            renderer.DrawLineHorizontal(rect2.Left, rect2.Right, rect2.Top, 0.5f, ColorMath.HotPink, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                            renderer.DrawLineHorizontal(rect2.Left, rect2.Right, rect2.Bottom, 0.5f, ColorMath.HotPink, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                            renderer.DrawLineVertical(rect2.Left, rect2.Top, rect2.Bottom, 0.5f, ColorMath.HotPink, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                            renderer.DrawLineVertical(rect2.Right, rect2.Top, rect2.Bottom, 0.5f, ColorMath.HotPink, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);

                            if(e.CurrentScaleSim != 1 || e.CurrentHeightOnlyScaleSim != 1)
                            {
                                rect2 = e.TypeData.GetCollisionRectangle(e.CurrentLocation.X, e.CurrentLocation.Y, e.CurrentScaleSim, e.CurrentHeightOnlyScaleSim, CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell);
                                renderer.DrawLineHorizontal(rect2.Left, rect2.Right, rect2.Top, 0.5f, ColorMath.Orange, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineHorizontal(rect2.Left, rect2.Right, rect2.Bottom, 0.5f, ColorMath.Orange, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineVertical(rect2.Left, rect2.Top, rect2.Bottom, 0.5f, ColorMath.Orange, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineVertical(rect2.Right, rect2.Top, rect2.Bottom, 0.5f, ColorMath.Orange, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                            }
                        }

                        // Tiles under the footprint are outlined blue, purple when two entities
                        // share them, orange for three or more.
                        if (e.TilesUnderCollisionFootprint != null)
                        {
                            for (int t = 0; t < e.TilesUnderCollisionFootprint.Count; t++)
                            {
                                Tile tile = e.TilesUnderCollisionFootprint[t];
                                Color color = ColorMath.Blue;
                                if (tile.GameEntitiesWithCollisionFootprintOnThisTile != null)
                                {
                                    if (tile.GameEntitiesWithCollisionFootprintOnThisTile.Count > 2)
                                        color = ColorMath.Orange;
                                    else if (tile.GameEntitiesWithCollisionFootprintOnThisTile.Count > 1)
                                        color = ColorMath.Purple;
                                }
                                int right = tile.LeftInWorldCoordinates + Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;
                                int bottom = tile.TopInWorldCoordinates + Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;
                                renderer.DrawLineHorizontal(tile.LeftInWorldCoordinates, right, tile.TopInWorldCoordinates, 0.5f, color, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineHorizontal(tile.LeftInWorldCoordinates, right, bottom, 0.5f, color, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineVertical(tile.LeftInWorldCoordinates, tile.TopInWorldCoordinates, bottom, 0.5f, color, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineVertical(right, tile.TopInWorldCoordinates, bottom, 0.5f, color, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                            }
                        }
                        renderer.DrawLineHorizontal(e.CurrentLocation.X - 2, e.CurrentLocation.X + 2, e.CurrentLocation.Y, 2, ColorMath.HotPink, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                        // Each entrance shows its footprint, offset by the entity location, in
                        // red, and a 34 by 36 box standing on its spawn point in dark red, with a
                        // short mark at the point.
                        if (e.TypeData.StaticObjectSubData != null && e.TypeData.StaticObjectSubData.EntranceDefinitions != null &&
                            e.TypeData.StaticObjectSubData.EntranceDefinitions.Length > 0)
                        {
                            for (int t = 0; t < e.TypeData.StaticObjectSubData.EntranceDefinitions.Length; t++)
                            {
                                ZenmevelRectangle entRect = e.TypeData.StaticObjectSubData.EntranceDefinitions[t].RelativeFootprint;
                                ZenmevelRectangle innerRect = ZenmevelRectangle.Create(e.CurrentLocation.X + entRect.X, e.CurrentLocation.Y + entRect.Y, entRect.Width, entRect.Height);
                                renderer.DrawLineHorizontal(innerRect.Left, innerRect.Right, innerRect.Top, 0.5f, ColorMath.Red, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineHorizontal(innerRect.Left, innerRect.Right, innerRect.Bottom, 0.5f, ColorMath.Red, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineVertical(innerRect.Left, innerRect.Top, innerRect.Bottom, 0.5f, ColorMath.Red, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineVertical(innerRect.Right, innerRect.Top, innerRect.Bottom, 0.5f, ColorMath.Red, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                ZenmevelPoint spawnPoint = e.TypeData.StaticObjectSubData.EntranceDefinitions[t].GetSpawnPoint(e);
                                ZenmevelRectangle innerRect2 = ZenmevelRectangle.Create(spawnPoint.X - 17, spawnPoint.Y - 36, 34, 36);
                                renderer.DrawLineHorizontal(spawnPoint.X - 1, spawnPoint.X + 1, spawnPoint.Y, 2, ColorMath.DarkRed, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineHorizontal(innerRect2.Left, innerRect2.Right, innerRect2.Top, 0.5f, ColorMath.DarkRed, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineHorizontal(innerRect2.Left, innerRect2.Right, innerRect2.Bottom, 0.5f, ColorMath.DarkRed, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineVertical(innerRect2.Left, innerRect2.Top, innerRect2.Bottom, 0.5f, ColorMath.DarkRed, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineVertical(innerRect2.Right, innerRect2.Top, innerRect2.Bottom, 0.5f, ColorMath.DarkRed, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                            }
                        }
                        // Actors show weak spots in yellow and, for monsters or NPC-capable
                        // actors, a mark at the forward-facing centre of mass.
                        if (e.TypeData.Category == GameEntityCategory.Actor)
                        {
                            for (int t = 0; t < e.TypeData.ActorSubData.Weakspots.Count; t++)
                            {
                                ZenmevelRectangle innerRect = e.TypeData.ActorSubData.Weakspots[t].GetEffectiveRectangle(e);
                                renderer.DrawLineHorizontal(innerRect.Left, innerRect.Right, innerRect.Top, 0.5f, ColorMath.Yellow, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineHorizontal(innerRect.Left, innerRect.Right, innerRect.Bottom, 0.5f, ColorMath.Yellow, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineVertical(innerRect.Left, innerRect.Top, innerRect.Bottom, 0.5f, ColorMath.Yellow, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                renderer.DrawLineVertical(innerRect.Right, innerRect.Top, innerRect.Bottom, 0.5f, ColorMath.Yellow, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                            }
                            if (e.TypeData.ActorSubData.MonsterScale > 0 || e.TypeData.ActorSubData.GetCanBeNPC(false, false))
                            {
                                ZenmevelPoint forwardPoint = e.CalculateForwardFacingCenterOfMass(0, 0);
                                renderer.DrawLineHorizontal(forwardPoint.X - 2, forwardPoint.X + 2, forwardPoint.Y, 4, ColorMath.Yellow, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                            }

                        }
                        // AI state: the path runs in gold from the centre of mass through each
                        // path tile's centre (+32 on both axes); the wander point shows in blue
                        // unless it is (0, 0), treated as unset; pursued and fired-at targets get
                        // blue and red lines.
                        if (e.ActorInstanceSubData != null)
                        {
                            if(e.ActorInstanceSubData.PathToTargetEntity != null)
                            {
                                ZenmevelPoint last = e.CalculateCenterOfMass(0);
                                for (int t = 0; t < e.ActorInstanceSubData.PathToTargetEntity.Count; t++)
                                {
                                    Tile tile = e.ActorInstanceSubData.PathToTargetEntity[t];
                                    ZenmevelPoint point = ZenmevelPoint.Create(tile.LeftInWorldCoordinates + 32, tile.TopInWorldCoordinates + 32);
                                    renderer.DrawLineAngled(last.X, last.Y, point.X, point.Y, 0.5f, ColorMath.Gold, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                                    last = point;
                                }
                            }
                            if(e.ActorInstanceSubData.aiWanderPoint != ZenmevelPoint.ZeroZeroPoint)
                            {
                                ZenmevelPoint last = e.CalculateCenterOfMass(0);
                                ZenmevelPoint point = e.ActorInstanceSubData.aiWanderPoint;
                                renderer.DrawLineAngled(last.X, last.Y, point.X, point.Y, 1, ColorMath.LightBlue, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                            }
                            if(e.ActorInstanceSubData.PursuingTarget != null)
                            {
                                ZenmevelPoint last = e.CalculateCenterOfMass(0);
                                ZenmevelPoint point = e.ActorInstanceSubData.PursuingTarget.CalculateCenterOfMass(0);
                                renderer.DrawLineAngled(last.X, last.Y, point.X, point.Y, 2, ColorMath.LightBlue, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                            }
                            if (e.ActorInstanceSubData.FiringAtTarget != null)
                            {
                                ZenmevelPoint last = e.CalculateCenterOfMass(0);
                                ZenmevelPoint point = e.ActorInstanceSubData.FiringAtTarget.CalculateCenterOfMass(0);
                                renderer.DrawLineAngled(last.X, last.Y, point.X, point.Y, 1f, ColorMath.LightRed, DrawIn.GameUnits, DrawLayer.PreGUI_BlackBarsForOffChunkUnsorted);
                            }
                        }
                    }
                }

                // Player messages only for real chunks, which already excludes the title screen.
                if (isLookingAtARealChunk == true)
                {
                    if (Instance.RunStatus != RunStatus.GameStart)
                        Instance.LocalPlayerAccount.CurrentlyControlledEntity.RenderAnyMessagesForLocalPlayer(renderer);
                }

                #region Keyboard Cursor
                // The keyboard aiming reticle shows only for non-mouse input, with a non-zero aim
                // offset, no direct target, an actor as the controlled entity and the ghost not
                // hidden; it is centred on the offset from the player's centre of mass using half
                // the texture size.
                if (imgKeyboardCursor != null && Instance.RunStatus != RunStatus.GameStart)
                {
                    if ((Instance.NonSim_DirectlyTargetedAimingReticleRelativePoint.X != 0 || Instance.NonSim_DirectlyTargetedAimingReticleRelativePoint.Y != 0)
                        && Instance.NonSim_DirectlyTargettedEntity == null
                        && Instance.LocalPlayerAccount.CurrentlyControlledEntity.ActorInstanceSubData != null
                        && Instance.DebugHideGhost == false
                        && Instance.NonSim_LastUsedInputSource != InputSource.Mouse)
                    {
                        ZenmevelPoint myCenter = PointToCursor(Instance.LocalPlayerAccount.CurrentlyControlledEntity.CalculateCenterOfMass(0));
                        myCenter.X += Instance.NonSim_DirectlyTargetedAimingReticleRelativePoint.X;
                        myCenter.Y += Instance.NonSim_DirectlyTargetedAimingReticleRelativePoint.Y;
                        renderer.DrawImage(imgKeyboardCursor, myCenter.X - (imgKeyboardCursor.Texture.width >> 1), myCenter.Y - (imgKeyboardCursor.Texture.height >> 1), DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_InterfaceLinesUnsorted);
                    }
                }
                #endregion Keyboard Cursor

                #region Render Status Stuff
                // Stats are left out on a server, on the title screen or without a controlled
                // entity, and while a HUD-suppressing window is open; only when drawn, at screen
                // (5, ActualHeight - 151), is IsDisplayingStats set.
                if (Instance.ProcessMode == ProcessMode.MultiplayerServer || Instance.RunStatus == RunStatus.GameStart || Instance.LocalPlayerAccount == null || Instance.LocalPlayerAccount.CurrentlyControlledEntity == null)
                {
                }
                else
                {
                    if (ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow() == false)
                    {
                        ChunkNonGUIHUD.IsDisplayingStats = true;
                        ChunkNonGUIHUD.RenderStats(5, this.ActualHeight - 150 - 1, 150, renderer, chunkToRender);
                    }
                }
                #endregion Render Status Stuff
            }

            // Any frame that didn't draw a real chunk hides the in-chunk HUD, world map frames and
            // title-screen frames on the menu background included.
            if (isLookingAtARealChunk == false)
            {
                ChunkNonGUIHUD.MakeSureIsHiddenBecauseWeAreNotRenderingAnInGameChunkRightNow();
            }


            // The dungeon and region maps are drawn every frame that reaches the try block,
            // whichever branch ran.
            DungeonMap.Instance.Render(renderer);
            RegionMap.Instance.Render(renderer);

            // Cleared so the darkening offset set in the chunk branch doesn't carry into anything
            // drawn after this method.
            renderer.UseDiffuseOffset = false;
        }
        finally
        {
            // Cleared in finally so an exception while drawing doesn't leave the guard set and
            // make every later frame return early.
            this.IsRendering = false;
        }
    }
}
