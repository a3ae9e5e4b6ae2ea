/*
 * Draws the world map, the periodic debug overlay and the in-chunk camera for the Game class, and
 * also handles GUI texture setup and the local queue of ability uses. DrawWorldMap centers a
 * screen-sized rectangle on the controlled character's world-map position, gathers the visible
 * regions, draws all backgrounds, then all overlays, then the character. RecalculateViewport
 * derives the zoomed viewport size from the base size set by
 * InitializeDisplayVariablesFromDeviceDimensions. It then moves the camera center toward a target
 * each frame, clamps it to the viewing chunk and stores the top-left that GetViewportRectangle
 * returns. SetViewportCenter writes both float and rounded centers, and the recalculation reads
 * them back. Ability uses are added to queuedAbilityUses, and the pending checks also scan the
 * sent-and-waiting list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Lidgren.Network;

public partial class Game
{
    /// <summary>
    /// Builds the in-chunk camera rectangle from the stored top-left and zoomed size, so it is only
    /// as current as the last RecalculateViewport call.
    /// </summary>
    public ZenmevelRectangle GetViewportRectangle()
    {
        ZenmevelRectangle r = ZenmevelRectangle.Create( this.ViewportX, this.ViewportY, this.ViewportWidth, this.ViewportHeight );
        return r;
    }
    public ZenmevelRectangle GetWorldMapViewport()
    {
        // Until a character with world-map data exists, a zero-size rectangle at the origin is
        // returned rather than null.
        if( RunStatus == RunStatus.GameStart
            || LocalPlayerAccount == null
            || LocalPlayerAccount.CurrentlyControlledEntity == null
            || LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData == null )
            return ZenmevelRectangle.Create( 0, 0, 0, 0 );

        int halfWidth = Instance.ActualWidth >> 1;
        int halfHeight = Instance.ActualHeight >> 1;

        // Each world-map coordinate spans 64 pixels, and the +32 reaches the middle of the cell.
        // Example: location x 10.5 with ActualWidth 1280 gives centerX 672 + 32 = 704, so the
        // rectangle X is 704 - 640 = 64.
        int centerX = Mathf.RoundToInt(LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapLocationDrawNonSim.x * 64f) + 32;
        int centerY = Mathf.RoundToInt(LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapLocationDrawNonSim.y * 64f) + 32;

        ZenmevelRectangle r = ZenmevelRectangle.Create(centerX - halfWidth, centerY - halfHeight, Instance.ActualWidth, Instance.ActualHeight);

        return r;
    }
    private void DrawWorldMap()
    {
        // Uses the same readiness checks as GetWorldMapViewport; with no character, nothing is
        // drawn and a log line is written on every call.
        if( RunStatus == RunStatus.GameStart
            || LocalPlayerAccount == null
            || LocalPlayerAccount.CurrentlyControlledEntity == null
            || LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData == null )
        {
            Debug.Log( "no character!" );
            return;
        }

        // Unloading happens once per setting of the flag, on the first world-map draw after it,
        // and clearing the flag makes later frames skip it.
        if( this.ShouldUnloadImagesOnNextWorldMapLoad )
        {
            GameEntityTypeData.UnloadAllNonLocalPlayerEntityTypeImages();
            TileLayerTypeData.UnloadAllTileLayerImages();
            this.ShouldUnloadImagesOnNextWorldMapLoad = false;
        }

        // Reset on each world-map draw; DrawDebugText reports this flag as "Sky".
        IsAnySkyTileVisible = false;

        ZenmevelRectangle viewportRect = GetWorldMapViewport();

        // The integer sim location finds the region the character stands in, while the viewport
        // follows the smoothed draw location.
        int characterCoordX = this.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim.X;
        int characterCoordY = this.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y;

        Region thisRegion = null;
        if( RegionTypeData.WaterImage != null )
        {
            // C# % keeps the sign of the dividend, so the offsets fall in -127..127 and the
            // 128-pixel textures scroll opposite to the viewport. Example: viewport X 300 gives
            // -300 % 128 = -44. The vertical offset is taken from the viewport's bottom edge.
            int transX = -viewportRect.X % 128;
            int transY = -(viewportRect.Y + ActualHeight) % 128;

            // The water layer bobs vertically by up to 2 pixels, following sin(NonSimTime * 4)
            // rounded to whole pixels; the wind layer uses the same scroll without the bob.
            renderer.DrawImage( RegionTypeData.WaterImageOverlay, 0, 0, ColorMath.White
                , ShaderType.Normal, 0f, 0f, false, false, transX + RegionTypeData.WaterImageUVX, transY + RegionTypeData.WaterImageUVY + Mathf.RoundToInt( (Mathf.Sin( Instance.NonSimTime * 4f )) * 2f ), ActualWidth, ActualHeight, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_WaterUnsorted );
            renderer.DrawImage( RegionTypeData.WindImage, 0, 0, ColorMath.White
                , ShaderType.Normal, 0f, 0f, false, false, transX + RegionTypeData.WindImageUVX, transY + RegionTypeData.WindImageUVY, ActualWidth, ActualHeight, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_WaterUnsorted );
        }

        // Dead players and accounts still in the just-created intermediate state get the same
        // flag, which is passed to every region's RenderOverlay below.
        bool isDeadPlayer = LocalPlayerAccount.CurrentlyControlledEntity.TypeData.IsDeadPlayer
            || LocalPlayerAccount.CurrentlyControlledEntity.TypeData.Type == GameEntityType.PlayerJustCreatedAccountIntermediateState;

        // regionsToDraw is reused each frame: it is cleared before filling and again after
        // drawing.
        regionsToDraw.Clear();

        // The all-regions world bounds are zeroed on each world-map draw, before any region is
        // visited.
        Region.MinAllRegionsInWorldX = 0;
        Region.MaxAllRegionsInWorldX = 0;
        Region.MinAllRegionsInWorldY = 0;
        Region.MaxAllRegionsInWorldY = 0;
        for( int i = 0; i < World.Instance.AllRegions.Count; i++ )
        {
            Region r = World.Instance.AllRegions[i];
            // One pass over every region both picks the visible ones and finds the region at the
            // character's cell; thisRegion stays null when no region matches.
            if( r.CalculateShouldDraw( viewportRect ) )
                regionsToDraw.Add( r );

            if( r.WorldMapCoordinateX == characterCoordX
                && r.WorldMapCoordinateY == characterCoordY )
                thisRegion = r;
        }

        // Row-major order: lower WorldMapCoordinateY first, with ties broken by X, so regions are
        // submitted row by row and left to right within a row.
        regionsToDraw.Sort( ( r1, r2 ) =>
        {
            int returnValue = r1.WorldMapCoordinateY.CompareTo( r2.WorldMapCoordinateY );
            if( returnValue == 0 )
                returnValue = r1.WorldMapCoordinateX.CompareTo( r2.WorldMapCoordinateX );
            return returnValue;
        } );

        //draw backgrounds (regionimage)
        for( int i = 0; i < regionsToDraw.Count; i++)
        {
            Region r = regionsToDraw[i];

            // The canoe-blocking refresh runs only for regions that are visible this frame.
            r.RecalcualteIsTileBlockedToCanoesNonSim();

            // Backgrounds and windstorms of all visible regions are drawn in this first loop and
            // overlays in the second, so every overlay is submitted after every background.
            r.RenderBackground( renderer, viewportRect );
            r.RenderWindstorm( renderer, viewportRect );
            
        }

        //draw overlays (icons etc)
        for (int i = 0; i < regionsToDraw.Count; i++)
        {
            Region r = regionsToDraw[i];

            r.RenderOverlay( renderer, isDeadPlayer, viewportRect );
        }
        regionsToDraw.Clear();

        // Continent names are drawn only while the character is in a deep-sea ship.
        if( Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapStatus == PlayerWorldMapStatus.InDeepSeaShip )
        {
            for( int i = 0; i < World.Instance.AllContinents.Count; i++ )
            {
                Continent c = World.Instance.AllContinents[i];

                ZenmevelPoint pt = c.GetBoundingRectangle().CalculateCenterPoint();

                string text = c.Name;

                BitmapFontType bmpFont = BitmapFontType.SommetBlackOutline;
                int textSize = 14;
                
                ZenmevelSize size = renderer.MeasureSpriteText( text, bmpFont, textSize );

                // The bounding-box center is in world-map cells; << 6 multiplies by 64 to get map
                // pixels, and subtracting the viewport origin gives screen coordinates. Example:
                // center (20, 5) with viewport origin (1000, 100) gives screen (280, 220) before
                // snapping.
                ZenmevelRectangle r = ZenmevelRectangle.Create( ( pt.X << 6 ) - viewportRect.X, ( pt.Y << 6 ) - viewportRect.Y, size.Width, size.Height );

                // Snapping uses twice the text height, which keeps the label further from the
                // bottom edge; the text is then centered horizontally on the snapped rectangle.
                ZenmevelPoint snappedPoint = SnapPointToScreen( r.Width, r.Height << 1, ZenmevelPoint.Create( r.X, r.Y ) );
                r.X = snappedPoint.X;
                r.Y = snappedPoint.Y;

                renderer.DrawSpriteText( text, r.CenterX - size.Width / 2, r.CenterY, textSize, ColorMath.LightYellow,
                    bmpFont, DrawIn.ScreenUnits, DrawLayer.WorldMapContinentDirectionIndicators );
            }
        }

        int halfWidth = Instance.ActualWidth >> 1;
        int halfHeight = Instance.ActualHeight >> 1;

        // The character is drawn at the screen center, matching GetWorldMapViewport, which centers
        // the rectangle on its draw location.
        LocalPlayerAccount.CurrentlyControlledEntity.RenderOnWorldMap( renderer, viewportRect, ZenmevelPoint.Create( halfWidth, halfHeight ), false );
    }

    public void DrawDebugText()
    {
        // The text is rebuilt at most every 200 ms of wall-clock time; between rebuilds, the
        // cached lastDebugText is drawn on every call.
        if( (DateTime.Now - lastDebugTextTime).TotalMilliseconds >= 200.0 )
        {
            lastDebugTextTime = DateTime.Now;

            // Queued text is promoted only while the game is Running; otherwise it waits in
            // NextDebugText for a later refresh.
            if( NextDebugText != ""
               && RunStatus == RunStatus.Running )
            {
                this.DebugText = NextDebugText;
                NextDebugText = "";
            }

            string thisFramesDebugText = this.DebugText;
            // Detailed stats take precedence; network statistics appear only when DebugOutputOn is
            // off and NetworkOutputOn is on.
            if( this.DebugOutputOn )
            {
                StringBuilder s = new StringBuilder();
                s.AppendLine();
                s.AppendLine( "------------- GAME SPEED -----------------" );
                s.Append( "FPS: " ).Append( AverageFramesPerSecond.ToString( "0.0" ) )
                    .Append( " Delta Time: " ).Append( Instance.GameDeltaTime.ToString( "0.0000" ) )
                    .Append( " Indirect Draws: " ).Append( ( DelayedRenderer.LastIndirect_RendererCount + DelayedRenderer.LastIndirect_TextCount ).ToString() )
                    .Append( " Direct Draws: " ).Append( ( DelayedRenderer.LastDirect_RendererCount + DelayedRenderer.LastDirect_TextCount ).ToString() )
                    .Append( " Direct Texture Swaps: " ).AppendLine( DelayedRenderer.LastDirect_MaterialSetCount.ToString() );
                // GetTotalMemory(false) reads the current managed heap size without forcing a
                // collection.
                s.Append( "Memory: " ).Append( GC.GetTotalMemory( false ).ToString( "#,##0" ) )
                    .Append( " / Max Gen: " ).Append( GC.MaxGeneration.ToString() )
                    .Append( " / Collect0: " ).Append( GC.CollectionCount( 0 ).ToString() )
                    .Append( " / CollectMax: " ).AppendLine( GC.CollectionCount( GC.MaxGeneration ).ToString() );
                // The skipped-frames line appears only once at least one call has been skipped.
                if( Game.NumberSkippedCallsWhileApplicationDoesNotHaveFocus > 0 )
                    s.Append( "Skipped Frames While Application Did Not Have Focus: " ).AppendLine( Game.NumberSkippedCallsWhileApplicationDoesNotHaveFocus.ToString( "#,##0" ) );

                s.AppendLine( "------------- COMMANDS -----------------" );
                s.Append( " Total Ability Uses: " ).Append( this.TotalQueuedAbilityUsesThisSession.ToString( "#,##0" ) )
                    .Append( " / Current Queue: " ).Append( this.queuedAbilityUses.Count.ToString( "#,##0" ) )
                    .Append( " / Current Waiting-on-response: " ).AppendLine( this.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Count.ToString( "#,##0" ) );

                s.AppendLine( "------------- MISC STATS -----------------" );
                s.Append( "Music: " ).Append( this.currentMusic == null ? "None" : this.currentMusic.PartialFilename )
                    .Append( " / Ambient: " ).Append( this.currentAmbientTrack == null ? "None" : this.currentAmbientTrack.PartialFilename )
                    .Append( " / Disk Theads: " ).AppendLine( this.inProgressWWWs.Count.ToString() );
                s.Append( "Screen: " ).Append( this.ActualWidth ).Append( "x" ).Append( this.ActualHeight )
                    .Append( " / Viewport: " ).Append( this.ViewportWidth ).Append( "x" ).AppendLine( this.ViewportHeight.ToString() );
                s.Append( "LastSeed: " ).Append( MapGenerator.DebugLastMapSeedUsed );
                s.Append( " Sky: " );
                s.Append( this.IsAnySkyTileVisible ? "Y" : "N" );
                s.Append( " World NPCs: " ).Append( World.Instance.NPCStateDescriptors.Count );
                s.AppendLine();

                // Chunk details are added only when a relevant chunk exists and has a region.
                Chunk currentChunk = GetChunkOfAudioVisualRelevance( true );
                if( currentChunk != null
                    && currentChunk.Region != null )
                {
                    Region r = currentChunk.Region;
                    ChunkMetadata md = r.FindMetadataForChunkID( currentChunk.ChunkPrimaryKeyID );
                    if( World.Instance.IsTestWorld )
                    {
                        // Test worlds also get per-chunk counts. tbr counts entities the server
                        // has already processed as dead or that are absent for display, and these
                        // entities are left out of the monster and nest counts.
                        int monsters = 0, nests = 0, tbr = 0;
                        for( int i = 0; i < currentChunk.GameEntities.Count; i++ )
                        {
                            GameEntity e = currentChunk.GameEntities[i];
                            if( e.SecondsSinceDeathByProcessedByServer >= 0f
                                || e.GetIsConsideredAbsentFromChunk( AbsenteeType.Display ) )
                            {
                                tbr++;
                                continue;
                            }
                            if( e.TypeData.ActorSubData != null )
                            {
                                if( e.TypeData.ActorSubData.MonsterScale > MonsterScale.None )
                                    monsters++;
                                if( e.TypeData.ActorSubData.MonsterSpawnerType == MonsterSpawnerType.StandardForChunk )
                                    nests++;
                            }
                        }
                        s.Append( "Monsters: " ).Append( monsters ).Append( " Nests: " ).Append( nests ).Append( " TBR: " ).Append( tbr ).Append( " Spells: " ).Append( currentChunk.CalculateCountOfUnresolvedSpellsInChunk() ).Append( " Entities: " ).Append( currentChunk.GameEntities.Count )
                            .Append( " Gauge: " ).Append( currentChunk.LastImmobileOrBlipObjectGaugeNonSim )
                            .Append( " SeedAll: " ).Append( currentChunk.entitySeedAllSurfaceOrUndergroundTiles.Count )
                            .Append( " SeedInter: " ).Append( currentChunk.entitySeedInteractiveSurfaceOrUndergroundTiles.Count )
                            .Append( " Light: " ).Append(currentChunk.LightAmountInt)
                            .Append( " MinimapSecondsAgo: " ).Append( DateTime.Now.Subtract( ChunkNonGUIHUD.LastTimeMinimapUpdated ).TotalSeconds.ToString("0.00") )
                            ;
                        s.AppendLine();
                    }

                    s.Append("ChunkScript: ");
                    s.Append(md.ChunkScriptGroup);
                    s.Append("/ ");
                    s.Append(md.ChunkScriptType);
                    s.Append("/");
                    s.Append(md.ChunkScriptFileNameWithoutPathOrExtension);
                    s.AppendLine();
                    s.Append("MapRandomSeed: ");
                    // The seed shown is the dungeon's seed plus the node id.
                    s.Append(md.DungeonNode.Dungeon.MapRandomSeed + md.DungeonNode.NodeID);
                    s.Append(" " + md.DungeonNode.NodeType);
                    s.Append(" " + md.DungeonNode.Floor);
                    s.Append(" " + md.DungeonNode.TilesetIndex);
                    s.AppendLine();
                    s.Append( "Chunk: " );
                    s.Append( md.ChunkID );
                    s.Append( " Region: " );
                    s.Append( r.RegionPrimaryKeyID );
                    s.Append(" Dungeon: ");
                    s.Append(md.DungeonNode.Dungeon.DungeonID);
                    s.Append(" Node: ");
                    s.Append(md.DungeonNode.NodeID);
                    // Container details are appended only when the dungeon has a non-negative
                    // containing entity id.
                    if ( md.DungeonNode.Dungeon.ContainingGameEntityID >= 0 )
                    {
                        s.Append(" ContainedBy: ");
                        s.Append(md.DungeonNode.Dungeon.ContainingGameEntityID);
                        s.Append(" " + md.DungeonNode.Dungeon.BaseContainingEntityType);
                    }
                    if (r.SuperRegion != null && r.SuperRegion.Continent != null)
                    {
                        s.Append(" Continent: ");
                        s.Append(r.SuperRegion.Continent.ContinentPrimaryKeyID);
                    }
                    s.AppendLine();
                    this.WriteDebugBuildingProgessTo( s );
                }
                // The stats are appended after the current DebugText rather than replacing it.
                thisFramesDebugText += s.ToString();
            }
            else if( this.NetworkOutputOn )
            {
                thisFramesDebugText += "\n\n**************CLIENT**************\n" +
                    NetworkClientWrapper.Instance.GetPerformanceString() +
                                       "\n**************SERVER**************\n" +
                    NetworkServerWrapper.Instance.GetPerformanceString();
            }
            
            lastDebugText = thisFramesDebugText;
        }

        // Nothing is drawn when the cached string is empty; otherwise the text is anchored
        // lower-left at (10, 10) and wrapped to the screen width less 10.
        if( lastDebugText != "" )
            renderer.DrawSpriteTextAutosized( lastDebugText, 0x0A, 0x0A, Mathf.FloorToInt( (float)( ActualWidth - 10 ) ), 0, 0, AnchorLocation.DownLeft, ColorMath.LightGray,
                    BitmapFontType.SommetBlackTinyPlain, 11, DrawIn.ScreenUnits, NonWindowFadeDisplayType.DebugText, false, Game.defPanelTextWhite, DrawLayer.DebugText );
    }

    private void WriteDebugBuildingProgessTo( StringBuilder debugStringBuilder )
    {
        
    }

    #region Viewport Values

    /// <summary>
    /// Top-left of the in-chunk viewport, written only at the end of RecalculateViewport.
    /// </summary>
    public int ViewportX { get { return this.viewportX; } }
    public int ViewportY { get { return this.viewportY; } }

    /// <summary>
    /// Zoomed size: the base size divided by the zoom factor in RecalculateViewport.
    /// </summary>
    public int ViewportWidth { get { return this.viewportWidth; } }
    public int ViewportHeight { get { return this.viewportHeight; } }

    /// <summary>
    /// Unzoomed size, set from the screen dimensions by SetViewportSize.
    /// </summary>
    public int ViewportBaseWidth { get { return this.viewportBaseWidth; } }
    public int ViewportBaseHeight { get { return this.viewportBaseHeight; } }

    /// <summary>
    /// Whole-pixel centers; the float centers behind them are stored separately.
    /// </summary>
    public int ViewportCenterX { get { return this.viewportCenterXRounded; } }
    public int ViewportCenterY { get { return this.viewportCenterYRounded; } }
    public void SetViewportCenter(Chunk ViewingChunk, float CenterX, float CenterY, bool Recalculate )
    {
        // Keeping the float center lets small per-frame camera steps add up, since rounding alone
        // would drop moves smaller than half a pixel. With Recalculate false only the centers
        // change, and viewportX and viewportY keep their old values until RecalculateViewport
        // runs.
        this.viewportCenterXActual = CenterX;
        this.viewportCenterYActual = CenterY;
        this.viewportCenterXRounded = Mathf.RoundToInt( CenterX );
        this.viewportCenterYRounded = Mathf.RoundToInt( CenterY );

        if( Recalculate )
            this.RecalculateViewport( ViewingChunk );
    }

    public void RecalculateViewport( Chunk ViewingChunk )
    {
        // Example: a base of 1280x720 with a zoom factor of 2 gives a 640x360 viewport; a factor
        // below 1 enlarges it.
        float f = zoom.ToFloatNonSim();
        this.viewportWidth = Mathf.RoundToInt( this.viewportBaseWidth / f );
        this.viewportHeight = Mathf.RoundToInt( this.viewportBaseHeight / f );

        // Camera following runs only on a non-server process that is in game and not viewing the
        // menu background chunk; the other cases go straight to clamping.
        if ( this.ProcessMode != ProcessMode.MultiplayerServer
            && RunStatus != RunStatus.GameStart
            && ViewingChunk != this.MenuBackgroundChunk )
        {
            GameEntity character = LocalPlayerAccount.CurrentlyControlledEntity;
            int halfViewportWidth = this.viewportWidth >> 1;

            // True whenever the look-ahead key bind's active entry is anything other than
            // InputSource.None; it widens the targets and raises the speeds in both camera modes.
            bool isGoingToMove = !(Instance.ActiveKeyBinds[(int)KeyBind.Ingame_DoLookAhead_UKB1] == InputSource.None);

            float xCenter = this.viewportCenterXActual;
            float yCenter = this.viewportCenterYActual;

            // Mouse mode places the target between the character and the mouse world point.
            // Example: with the mouse 400 px to the right and no look-ahead, the target is 140 px
            // right (0.35); with look-ahead it is 220 px.
            if (Instance.GameSettings.MouseCursorDynamicallyMovesCamera)
            {
                //time to dynamically adjust the camera, for mouse aim!
                int p_x = character.CurrentLocation.X;
                int p_y = character.CalculateCenterOfMass(0).Y;

                int m_x = ZenmevelMouseInput.Instance.WorldPoint.X - p_x;
                int m_y = ZenmevelMouseInput.Instance.WorldPoint.Y - p_y;

                int that_x = p_x + Mathf.RoundToInt( m_x * ( isGoingToMove ? .55f : .35f ) );
                int that_y = p_y + Mathf.RoundToInt( m_y * ( isGoingToMove ? .45f : .25f ) );

                // The target's offset is capped at a third of the viewport on each axis. Example:
                // a width of 1280 caps the horizontal shift at 426 px.
                int maxShiftableX = this.viewportWidth / 3;
                if ( that_x < ( p_x - maxShiftableX ) )
                    that_x = p_x - maxShiftableX;
                else if( that_x > ( p_x + maxShiftableX ) )
                    that_x = p_x + maxShiftableX;

                int maxShiftableY = this.viewportHeight / 3;
                if ( that_y < ( p_y - maxShiftableY ) )
                    that_y = p_y - maxShiftableY;
                else if( that_y > ( p_y + maxShiftableY ) )
                    that_y = p_y + maxShiftableY;

                // Speed is the last non-zero movement magnitude, with a floor of 250 on X or 150
                // on Y, scaled by frame time. Look-ahead multiplies X by 6 instead of 3 and Y by 3
                // instead of 1. Example: at rest with dt 0.016, X moves 250 * 3 * 0.016 = 12 px
                // per frame.
                float moveX = Mathf.Abs( (float)character.ActorInstanceSubData.LastNonZeroMovedX );
                if (moveX < 250f)
                    moveX = 250f;
                moveX *= (isGoingToMove ? 6 : 3) * Instance.GameDeltaTime;

                float moveY = Mathf.Abs( (float)character.ActorInstanceSubData.LastNonZeroMovedY );
                if (moveY < 150f)
                    moveY = 150f;
                moveY *= (isGoingToMove ? 3 : 1) * Instance.GameDeltaTime;

                //################### X ###################
                if ( that_x < xCenter )
                {
                    // Each step moves toward the target and stops on it, so the center never
                    // overshoots; the Y branches below work the same way.
                    xCenter -= moveX;
                    if( xCenter < that_x )
                        xCenter = that_x;
                }
                else if ( that_x > xCenter )
                {
                    xCenter += moveX;
                    if( xCenter > that_x )
                        xCenter = that_x;
                }

                //################### Y ###################
                if ( that_y < yCenter )
                {
                    yCenter -= moveY;
                    if( yCenter < that_y )
                        yCenter = that_y;
                }
                else if ( that_y > yCenter )
                {
                    yCenter += moveY;
                    if( yCenter > that_y )
                        yCenter = that_y;
                }
                
            }
            else
            {
                // Keyboard mode moves the center only when the character comes within a buffer of
                // a viewport edge. Example: a width of 1280 without look-ahead gives leftBuffer
                // 512 and rightBuffer 896; with look-ahead, both are 1120.
                xCenter = this.viewportCenterXActual;

                int leftBuffer = isGoingToMove ? viewportWidth * 7 / 8 : viewportWidth * 2 / 5;
                int rightBuffer = isGoingToMove ? viewportWidth * 7 / 8 : viewportWidth * 7 / 10;

                float moveX = Mathf.Abs( (float)character.ActorInstanceSubData.LastNonZeroMovedX );
                if (moveX < 250f)
                    moveX = 250f;
                // X speed has a floor of 250, is multiplied by 8 with look-ahead or 3 otherwise,
                // then by frame time.
                moveX *= isGoingToMove ? 8 : 3;
                moveX *= Instance.GameDeltaTime;
                if ( character.ActorInstanceSubData.Facing == ActorFacingDirection.West )
                {
                    // Facing west, dist is how far the character is inside leftBuffer, measured
                    // from the viewport's left edge. A positive value moves the camera left by
                    // moveX; if that overshoots, the camera is pulled back to sit exactly at the
                    // buffer.
                    float dist = leftBuffer - ( character.CurrentLocation.X - ( xCenter - halfViewportWidth ) );
                    if ( dist > 0 )
                    {
                        xCenter -= moveX;
                        dist = leftBuffer - ( character.CurrentLocation.X - ( xCenter - halfViewportWidth ) );
                        if( dist < 0 )
                            xCenter -= dist;
                    }

                    // While the character is actually moving horizontally, a second half-speed
                    // shift is applied against rightBuffer, still measured from the left edge.
                    if ( character.ActorInstanceSubData.LastMovedX != 0 && character.ActorInstanceSubData.IsMoving )
                    {
                        dist = rightBuffer - ( character.CurrentLocation.X - ( xCenter - halfViewportWidth ) );
                        if ( dist > 0 )
                        {
                            xCenter -= moveX / 2;
                            dist = rightBuffer - ( character.CurrentLocation.X - ( xCenter - halfViewportWidth ) );
                            if( dist < 0 )
                                xCenter -= dist;
                        }
                    }
                }
                else if ( character.ActorInstanceSubData.Facing == ActorFacingDirection.East )
                {
                    // Facing east mirrors the west case, measuring from the viewport's right edge
                    // to the character.
                    float dist = leftBuffer - ( xCenter + halfViewportWidth - character.CurrentLocation.X );
                    if ( dist > 0 )
                    {
                        xCenter += moveX;
                        dist = leftBuffer - ( xCenter + halfViewportWidth - character.CurrentLocation.X );
                        if( dist < 0 )
                            xCenter += dist;
                    }

                    if ( character.ActorInstanceSubData.LastMovedX != 0 && character.ActorInstanceSubData.IsMoving )
                    {
                        dist = rightBuffer - ( xCenter + halfViewportWidth - character.CurrentLocation.X );
                        if ( dist > 0 )
                        {
                            xCenter += moveX / 2;
                            dist = rightBuffer - ( xCenter + halfViewportWidth - character.CurrentLocation.X );
                            if( dist < 0 )
                                xCenter += dist;
                        }
                    }
                }

                // Vertical target: flying characters are offset by half their collision height,
                // and others by an eighth of the viewport height.
                yCenter = ( character.GetEffectiveCanFly(true) ) ? ( character.CurrentLocation.Y - ( character.TypeData.BaseCollisionWithActorHeight >> 1 ) ) :
                    ( character.CurrentLocation.Y - ( this.viewportHeight >> 3 ) );

                // Y speed grows with the gap to the target, so the camera eases in. Example: a
                // base of 50 and a 100 px gap give 50 * 10 = 500 px per second, scaled by frame
                // time and stopped at the target.
                float moveY = Mathf.Abs( (float)character.ActorInstanceSubData.LastNonZeroMovedY );
                moveY *= .1f;
                if (moveY < 50f)
                    moveY = 50f;
                moveY *= Mathf.Abs( this.viewportCenterYActual - yCenter ) / 10f;
                moveY *= Instance.GameDeltaTime;

                float aim = yCenter;
                // Steps from the previous center toward aim and stops on it.
                if ( this.viewportCenterYActual > yCenter )
                {
                    yCenter = this.viewportCenterYActual - moveY;
                    if( yCenter < aim )
                        yCenter = aim;
                }
                else
                {
                    yCenter = this.viewportCenterYActual + moveY;
                    if( yCenter > aim )
                        yCenter = aim;
                }
            }

            float top = viewportCenterYActual - viewportHeight / 2;
            float bottom = top + viewportHeight;
            if( ViewingChunk != this.MenuBackgroundChunk )
            {
                // A catch-up push of 500 px per second applies when the character is outside the
                // viewport horizontally (with a 32 px margin) or beyond half the base height
                // vertically, with VIEWPORT_SCROLL_CUTOFF added on the lower-Y side.
                int viewportBuffer = this.ViewportBaseHeight >> 1;
                GameEntity followed = LocalPlayerAccount.CurrentlyControlledEntity;
                if ( followed.CurrentLocation.X - 32 < xCenter - halfViewportWidth )
                    xCenter -= 500f * Instance.GameDeltaTime;
                else if ( followed.CurrentLocation.X + 32 > xCenter + halfViewportWidth )
                    xCenter += 500f * Instance.GameDeltaTime;
                
                if ( followed.CurrentLocation.Y - VIEWPORT_SCROLL_CUTOFF < yCenter - viewportBuffer )
                    yCenter -= 500f * Instance.GameDeltaTime;
                else if ( followed.CurrentLocation.Y > yCenter + viewportBuffer )
                    yCenter += 500f * Instance.GameDeltaTime;
            }
            // The results are stored without recalculating, and the clamping below reads the new
            // centers.
            this.SetViewportCenter( ViewingChunk, xCenter, yCenter, false );
        }

        if( ViewingChunk != null )
        {
            // The lower bounds keep the center at least half a viewport from the chunk's low
            // edges. Menu and ground-level chunks add a zoom-scaled buffer, and ground level adds
            // 128 more on Y only.
            int minX = viewportWidth >> 1;
            int minY = viewportHeight >> 1;
            int minYOriginal = viewportHeight >> 1;

            if ( ViewingChunk == this.MenuBackgroundChunk )
            {
                int buffer = Mathf.RoundToInt( 128f / f );
                minX += buffer;
                minY += buffer;
                minYOriginal += buffer;
            }
            else if( ViewingChunk.GetIsGroundLevelChunk() )
            {//give the ground level chunks a bit of leeway, so that you can see the sky even when moving towards the chunk edge
                int buffer = Mathf.RoundToInt( 64f / f );
                minX += buffer;
                minY += buffer;
                minYOriginal += buffer;
                minY += 128;
            }

            int maxX = minX;
            int maxY = minY;
            // Chunk sizes are divided by the zoom factor, like the viewport; the upper Y bound
            // allows 176 extra pixels except for the menu background chunk.
            int chunkWidth = Mathf.RoundToInt( ViewingChunk.CurrentWidthInPixels / f );
            int maxWidth = chunkWidth - minX;
            int chunkHeight = Mathf.RoundToInt( ViewingChunk.CurrentHeightInPixels / f );
            int maxHeight = chunkHeight + ( ( ViewingChunk == this.MenuBackgroundChunk ) ? 0 : 176 ) - minYOriginal;
            // A chunk narrower than the viewport pins the center to its middle. Example: a 1000 px
            // chunk with a 1280 viewport at factor 1 sets both X bounds to 500.
            if ( chunkWidth < ViewportWidth )
            {
                int center = chunkWidth / 2;
                maxX = center;
                maxWidth = center;
            }
            // A chunk shorter than the viewport height less 175 pins Y to (chunkHeight + 175) / 2
            // - 175. Example: a 400 px chunk with a 720 viewport gives 287 - 175 = 112.
            if ( chunkHeight < ViewportHeight - 175 )
            {
                int center = ( chunkHeight + 175 ) / 2;
                maxY = center - 175;
                maxHeight = center - 175;
            }

            // Lower bounds are applied before upper ones, so when the two conflict the upper bound
            // wins.
            if ( this.viewportCenterXActual < maxX )
                this.SetViewportCenter( ViewingChunk, maxX, this.viewportCenterYActual, false );
            if ( this.viewportCenterXActual > maxWidth )
                this.SetViewportCenter( ViewingChunk, maxWidth, this.viewportCenterYActual, false );
            if ( this.viewportCenterYActual < maxY )
                this.SetViewportCenter( ViewingChunk, this.viewportCenterXActual, maxY, false );
            if ( this.viewportCenterYActual > maxHeight )
                this.SetViewportCenter( ViewingChunk, this.viewportCenterXActual, maxHeight, false );
        }
        
        // The top-left is the rounded center minus half the size. Example: center (800, 500) with
        // a 640x360 viewport gives (480, 320).
        ZenmevelRectangle viewport = ZenmevelRectangle.Create( this.viewportCenterXRounded - ( this.viewportWidth / 2 ), this.viewportCenterYRounded - ( this.viewportHeight / 2 ), this.viewportWidth, this.viewportHeight );

        this.viewportX = viewport.X;
        this.viewportY = viewport.Y;

        // The mouse world point is refreshed after viewportX and viewportY are set, so it follows
        // the new position.
        ZenmevelMouseInput.Instance.UpdateWorldPointFromScreenPoint();
    }
    public bool GetIsBottomOfViewportClearerThanTopForWindowPlacement()
    {
        // Returns false when there is no character.
        if( RunStatus == RunStatus.GameStart
                   || LocalPlayerAccount == null
                   || LocalPlayerAccount.CurrentlyControlledEntity == null
                   )
            return false;

        ZenmevelRectangle viewport = GetViewportRectangle();

        GameEntity followed = LocalPlayerAccount.CurrentlyControlledEntity;
        // True when the character's Y is less than 300 past the viewport's top Y, including when
        // it is above the top.
        int buffer = viewport.Y + 300;
        if( followed.CurrentLocation.Y < buffer )
            return true;
        else
            return false;
    }
    #endregion
    #region Screen Values
    
    public void InitializeDisplayVariablesFromDeviceDimensions()
    {
        // Zero screen dimensions leave the base size unchanged.
        if( this.ActualWidth == 0 || this.ActualHeight == 0 )
            return;

        SetViewportSize( this.ActualWidth, this.ActualHeight );
    }
    /// <summary>
    /// Only the base sizes are set; the zoomed width and height change on the next
    /// RecalculateViewport.
    /// </summary>
    private void SetViewportSize( int Width, int Height )
    {
        this.viewportBaseHeight = Height;
        this.viewportBaseWidth = Width;
    }
    #endregion

    #region GUI
    /// <summary>
    /// Meant to be called repeatedly. Each call checks all three text field states, queues any
    /// missing textures for loading, and marks completion only when every check returned true.
    /// </summary>
    public void InitializeGUIIfNotInitialized()
    {
        if( this.hasFinishedInitializingGUI )
            return;

        bool keepChecking = false;

        // The checks are not short-circuited, so one unloaded texture does not delay queueing the
        // others.
        if( !this.CheckForGUIImageInit_GUIStyleStateBackground( MainCameraLogic.Instance.CurrentSkin.textField.normal, guiTextboxActive ) )
            keepChecking = true;
        if( !this.CheckForGUIImageInit_GUIStyleStateBackground( MainCameraLogic.Instance.CurrentSkin.textField.active, guiTextboxActive ) )
            keepChecking = true;
        if( !this.CheckForGUIImageInit_GUIStyleStateBackground( MainCameraLogic.Instance.CurrentSkin.textField.focused, guiTextboxActive ) )
            keepChecking = true;


        if( keepChecking )
            return;

        this.hasFinishedInitializingGUI = true;
    }
    /// <summary>
    /// Returns false for a null image or one whose texture is not loaded yet, queueing the load in
    /// the latter case. Once loaded, the texture becomes the custom style's normal background only
    /// if none is set. CustomStyle is used directly as an index into customStyles.
    /// </summary>
    private bool CheckForGUIImageInit_CustomStyleNormalBackground( int CustomStyle, GameImage Image )
    {
        if( Image == null )
            return false;
        else if( Image.Texture == null )
        {
            Image.QueueForLoading();
            return false;
        }
        else
        {
            if( MainCameraLogic.Instance.CurrentSkin.customStyles[ CustomStyle ].normal.background == null )
                MainCameraLogic.Instance.CurrentSkin.customStyles[ CustomStyle ].normal.background = Image.Texture;
            return true;
        }
    }
    /// <summary>
    /// Same as the custom-style variant, but it fills any GUIStyleState passed in; an existing
    /// background is kept.
    /// </summary>
    private bool CheckForGUIImageInit_GUIStyleStateBackground( GUIStyleState State, GameImage Image )
    {
        if( Image == null )
            return false;
        else if( Image.Texture == null )
        {
            Image.QueueForLoading();
            return false;
        }
        else
        {
            if( State.background == null )
                State.background = Image.Texture;
            return true;
        }
    }
    #endregion
    
    /// <summary>
    /// Clamps a top-left point so a rectangle of the given size stays on screen, with a top margin
    /// of at least 14 px. The bottom and right clamps run after the top and left ones, so a
    /// rectangle larger than the screen gets a negative coordinate. Example: height 40 on a 720
    /// screen limits Y to 14..680.
    /// </summary>
    public static ZenmevelPoint SnapPointToScreen( int DrawingRectangleWidth, int DrawingRectangleHeight, ZenmevelPoint DrawingRectangleCurrentTopLeft )
    {
        if( DrawingRectangleCurrentTopLeft.Y < 14 )
            DrawingRectangleCurrentTopLeft.Y = 14;
        if( DrawingRectangleCurrentTopLeft.Y > Game.Instance.ActualHeight - DrawingRectangleHeight )
            DrawingRectangleCurrentTopLeft.Y = Game.Instance.ActualHeight - DrawingRectangleHeight;

        if( DrawingRectangleCurrentTopLeft.X < 0 )
            DrawingRectangleCurrentTopLeft.X = 0;
        if( DrawingRectangleCurrentTopLeft.X > Game.Instance.ActualWidth - DrawingRectangleWidth )
            DrawingRectangleCurrentTopLeft.X = Game.Instance.ActualWidth - DrawingRectangleWidth;

        return DrawingRectangleCurrentTopLeft;
    }

    /// <summary>
    /// Setting the same mode does nothing and is checked first; any change away from
    /// MultiplayerServer throws, so a server process stays a server.
    /// </summary>
    public void SetProcessMode( ProcessMode ProcessMode )
    {
        if( this.ProcessMode == ProcessMode )
            return;
        if( this.ProcessMode == ProcessMode.MultiplayerServer )
            throw new Exception( "SetProcessMode: attempted to change from MultiplayerServer to another mode (" + ProcessMode.ToString() + ")" );

        this.ProcessMode = ProcessMode;
    }

    /// <summary>
    /// Centers on the middle of the character's collision height in its current chunk and
    /// recalculates, so chunk clamping applies at once; servers and missing characters are skipped.
    /// </summary>
    public void CenterOnDirectlyControlledEntity()
    {
        if ( this.ProcessMode == ProcessMode.MultiplayerServer )
            return;

        if ( LocalPlayerAccount == null || LocalPlayerAccount.CurrentlyControlledEntity == null )
            return;

        this.SetViewportCenter( LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk,
            LocalPlayerAccount.CurrentlyControlledEntity.CurrentLocation.X,
            LocalPlayerAccount.CurrentlyControlledEntity.CurrentLocation.Y - ( LocalPlayerAccount.CurrentlyControlledEntity.TypeData.BaseCollisionWithActorHeight >> 1 ),
            true );
    }

    /// <summary>
    /// Clears both the queued uses and those sent and awaiting a response; the session total is not
    /// reset.
    /// </summary>
    public void CancelAllQueuedAbilityUses()
    {
        this.queuedAbilityUses.Clear();
        this.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Clear();
    }
    /// <summary>
    /// A use counts as pending while it is queued or sent and still awaiting a response.
    /// </summary>
    public bool GetHasQueuedAbilityUses()
    {
        return this.queuedAbilityUses.Count > 0
            || this.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Count > 0;
    }
    public void QueueAbilityUse( QueuedAbilityUse QueuedAbilityUse )
    {
        QueueAbilityUse( QueuedAbilityUse, false );
    }
    /// <summary>
    /// On a multiplayer client, an unprocessed chunk-switch-capable use by the controlled entity is
    /// rejected in two cases: a chunk-transition response is still awaited, or the type-filtered
    /// pending check finds one for this entity and base type. IsToResolveBeingStuckInInvalidChunk
    /// bypasses both checks. A rejected use is logged, then neither counted nor queued.
    /// </summary>
    public void QueueAbilityUse( QueuedAbilityUse QueuedAbilityUse, bool IsToResolveBeingStuckInInvalidChunk )
    {
        if( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient
            && Game.Instance.RunStatus != RunStatus.GameStart
            && QueuedAbilityUse.UsingEntityID == Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID
            && QueuedAbilityUse.Ability.GetEffectiveTypeData().CanQueueProcessChunkSwitchAbilityUse
            && !QueuedAbilityUse.HasAlreadyBeenProcessed )
        {
            bool causeIsResponseWaiting = !IsToResolveBeingStuckInInvalidChunk && this.IsClientWaitingForResponseToSentChunkTransitionQueueingAbilityMessage;
            bool causeIsQueueIsFull = !IsToResolveBeingStuckInInvalidChunk && GetAreThereAnyPendingAbilityUsesForEntity( QueuedAbilityUse.UsingEntityID, QueuedAbilityUse.Ability.TypeData.BaseType );
            if( causeIsResponseWaiting
                || causeIsQueueIsFull )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "(causes:" + causeIsResponseWaiting + "," + causeIsQueueIsFull + ") Rejecting queueing of " + QueuedAbilityUse.Ability.TypeData.BaseType );
                return;
            }
        }


        // Untargeted abilities have their target forced to -1 before they are queued.
        if( QueuedAbilityUse.Ability.TypeData.MustBeUntargeted )
            QueuedAbilityUse.TargetEntityID = -1;

        this.TotalQueuedAbilityUsesThisSession++;

        this.queuedAbilityUses.Add( QueuedAbilityUse );
    }
    /// <summary>
    /// A linear scan of both lists by primary key; a null entity gives false.
    /// </summary>
    public bool GetAreThereAnyPendingAbilityUsesForEntity( GameEntity UsingEntity )
    {
        if( UsingEntity == null )
            return false;

        for( int i = 0; i < this.queuedAbilityUses.Count; i++ )
        {
            if( this.queuedAbilityUses[ i ].UsingEntityID == UsingEntity.PrimaryKeyID )
                return true;
        }
        for( int i = 0; i < this.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Count; i++ )
        {
            if( this.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse[ i ].UsingEntityID == UsingEntity.PrimaryKeyID )
                return true;
        }
        return false;
    }
    /// <summary>
    /// Null is checked here, then the check is delegated by primary key to the id-based overload.
    /// </summary>
    public bool GetAreThereAnyPendingAbilityUsesForEntity( GameEntity UsingEntity, params AbilityType[] AbilityTypesToCheckFor )
    {
        if( UsingEntity == null )
            return false;

        return GetAreThereAnyPendingAbilityUsesForEntity( UsingEntity.PrimaryKeyID, AbilityTypesToCheckFor );
    }
}
