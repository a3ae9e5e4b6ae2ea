/*
 * Draws this chunk's minimap into one shared 256 by 256 texture, saves and loads chunks as files
 * in their region's directory, and answers queries about the chunk's entities. The minimap pass
 * fills a static color array one row at a time, starting from tile row 255. It then stamps door
 * and blip markers through SetMinimapColorInArray and GetMinimapColorInArray, which use the same
 * 255 - Y row mapping, and uploads the array with SetPixels and Apply. Saving writes a gzip temp
 * file, removes any .dat, then moves the temp over the .datc name. Loading prefers .datc. Dropping
 * to disk has a pre step that moves migrating NPCs and a post step that clears tiles and entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Lidgren.Network;
using UnityEngine;
using Ionic.Zip;
using ExcelLibrary.SpreadSheet;


public partial class Chunk
{
    /// <summary>
    /// Rebuilds the shared minimap image for this chunk. The texture and color array are static, so
    /// each call overwrites whatever chunk was drawn before. Cells past the chunk's size stay
    /// transparent. Unity's SetPixels array starts at the bottom texture row, so a 100 by 40 chunk
    /// fills the top-left 100 by 40 corner, with tile row 0 on the top row.
    /// </summary>
    public void UpdateMinimapBaseTextureWithCurrentPOIStatus()
    {
        // A multiplayer server builds no minimap texture.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            return; 

        // Later steps read Metadata.DungeonNode and tile exploration state, so the method needs
        // metadata and at least one completed cycle since loading.
        if (( HasRunFirstCycleSinceLoading == false ) || (Metadata == null))
            return;
        if (this == Game.Instance.MenuBackgroundChunk)
            return; //don't update the minimap for the menu background chunk, so that we can keep that very small

        // The texture is fixed at 256 by 256, so a larger chunk is not drawn at all rather than
        // clipped.
        if (CurrentWidthInTiles > 256 ||
            CurrentHeightInTiles > 256)
            return; //don't update the minimap for the menu background chunk or any other nonsense textures


        // The pending-update request is cleared here; from this point the method always goes on to
        // draw.
        this.IsMinimapPOIStatusUpdateNeededNonSim = false;
        //NOTE: be sure to use these colors elsewhere if ever changing these
        if (Chunk.CurrentMinimapImage == null)
        {
            // Both the texture and its color array are created once and reused by every later
            // chunk. Mipmaps are off (the false argument), so the array maps one to one onto the
            // single texture level.
            Texture2D Tex = new Texture2D(256, 256, TextureFormat.ARGB32, false);
            Tex.filterMode = FilterMode.Bilinear;
            Chunk.CurrentMinimapImage = new GameImage(Tex);
        }
        if (Chunk.currentMinimapBaseTextureWithCurrentPOIStatus == null)
            Chunk.currentMinimapBaseTextureWithCurrentPOIStatus = new Color[256 * 256];
        Texture2D FinalTexture = Chunk.CurrentMinimapImage.Texture;
        // Point filtering overrides the Bilinear mode set at creation, so each tile stays a sharp
        // square when the minimap is scaled up.
        FinalTexture.filterMode = FilterMode.Point;
        Color[] FinalColorArray = Chunk.currentMinimapBaseTextureWithCurrentPOIStatus;

        // Fog of war applies only when the chunk has at least one point-of-interest tile. Without
        // any, every in-range pixel keeps its explored shading.
        bool HasAnyPOIs = false;
        for (int y = 0; y < this.CurrentHeightInTiles; y++)
        {
            for (int x = 0; x < this.CurrentWidthInTiles; x++)
            {
                Tile T = Tiles[y][x];
                if (T.PointOfInterestType != TilePointOfInterestType.None)
                {
                    HasAnyPOIs = true;
                    break;
                }
            }
        }

        ChunkNonGUIHUD.LastTimeMinimapUpdated = DateTime.Now;
        ChunkNonGUIHUD.LastImmobileOrBlipObjectGaugeNonSim = this.LastImmobileOrBlipObjectGaugeNonSim;
        // These inner sizes are static and are shared with the bounds checks in
        // MinimapPixelIsBlocked, MinimapPixelIsRevealed and the array accessors. They must be set
        // to this chunk's size before the fill loop runs.
        CurrentMinimapImageInnerWidth = CurrentWidthInTiles;
        CurrentMinimapImageInnerHeight = CurrentHeightInTiles;

        bool IsGroundLevel = GetIsGroundLevelChunk();
        // A west-facing parent direction swaps the edge bands, so the left edge shows the exit
        // color and the right edge shows the entrance color.
        bool FirstTileIsExitInsteadOfEntrance = Metadata.DungeonNode.Dungeon.ParentDirection == FourDirection.West;
        // Left-edge color on ground level: light blue when the first sub-chunk's ID is zero or
        // more, light red when it is negative. It is transparent, meaning no band, underground or
        // when there are no sub-chunks.
        Color FirstTileEntityColor =
            IsGroundLevel && Metadata.DungeonNode.SubChunks.Count > 0 ? Metadata.DungeonNode.SubChunks[0].ChunkID >= 0 ? ColorMath.LightBlue : ColorMath.LightRed :
            ColorMath.Transparent;
        // Right-edge color: white for a ground-level exit chunk, light blue for any other
        // ground-level chunk, and transparent underground.
        Color LastTileEntityColor =
            IsGroundLevel && Metadata.DungeonNode.IsExitChunk ? ColorMath.White :
            IsGroundLevel ? ColorMath.LightBlue :
            ColorMath.Transparent;

        Color FirstTileColor = FirstTileIsExitInsteadOfEntrance ? LastTileEntityColor : FirstTileEntityColor;
        Color LastTileColor = FirstTileIsExitInsteadOfEntrance ? FirstTileEntityColor : LastTileEntityColor;

        int OffsetIndex = 0;
        // Tile rows are walked from 255 down to 0 while OffsetIndex climbs from 0, so tile row Y
        // lands at array row 255 - Y. The two array accessors below depend on this mapping. For
        // example, tile (3, 0) ends at index 255 * 256 + 3 = 65283.
        for (int FlipY = 255; FlipY >= 0; FlipY--)
        {
            for (int x = 0; x < 256; x++)
            {
                Color C = ChunkNonGUIHUD.MinimapExploredBaseColor;
                if (FlipY >= 0 && FlipY < CurrentMinimapImageInnerHeight && x < CurrentMinimapImageInnerWidth)
                {
                    // Shading priority is More, then Most, then Lesser from the wall check. After
                    // that, a second call with light shading on can only add the light shading
                    // color, and any other tile gets the plain explored color.
                    MinimapPixelBlockedType BlockedType = MinimapPixelIsBlocked(x, FlipY, false);
                    if (BlockedType == MinimapPixelBlockedType.More)
                        C = ChunkNonGUIHUD.MinimapExploredBlockedMoreColor;
                    else if (BlockedType == MinimapPixelBlockedType.Most)
                        C = ChunkNonGUIHUD.MinimapExploredBlockedMostColor;
                    else if (BlockedType == MinimapPixelBlockedType.Lesser)
                        C = ChunkNonGUIHUD.MinimapExploredBlockedLesserColor;
                    else if (MinimapPixelIsBlocked(x, FlipY, true) == MinimapPixelBlockedType.More)
                        C = ChunkNonGUIHUD.MinimapExploredLightShadingColor;
                    else
                        C = ChunkNonGUIHUD.MinimapExploredBaseColor;

                    // An unrevealed pixel turns to the unexplored color unless it already has the
                    // More-blocked color, so those walls stay drawn through the fog while
                    // Most-blocked borders are fogged.
                    if (HasAnyPOIs && !MinimapPixelIsRevealed(x, FlipY) &&
                        C != ChunkNonGUIHUD.MinimapExploredBlockedMoreColor)
                        C = ChunkNonGUIHUD.MinimapUnexploredBaseColor;

                    //do a final tweak to mask colors so that the player knows he's at the ends, if needed
                    if (C != ChunkNonGUIHUD.MinimapExploredBlockedMoreColor &&
                        C != ChunkNonGUIHUD.MinimapExploredBlockedMostColor)
                    {
                        // Bands cover x from 0 to 3 on the left and from inner width minus 3 to
                        // the last column on the right; for a 100-wide chunk that is columns 97 to
                        // 99. Walls and borders keep their colors. Because of the else, the left
                        // band wins where the two overlap in a very narrow chunk.
                        if (x <= 3 && FirstTileColor != ColorMath.Transparent)
                            C = FirstTileColor;
                        else if (x >= CurrentMinimapImageInnerWidth - 3 && LastTileColor != ColorMath.Transparent)
                            C = LastTileColor;
                    }
                }
                else
                {
                    C = ColorMath.Transparent; //keep it transparent once we're outside our tile range
                }

                FinalColorArray[OffsetIndex] = C;

                OffsetIndex++;
            }
        }

        //draw door locations AFTER generating our base overview
        
        for (int i = 0; i < GameEntities.Count; i++)
        {
            GameEntity G = GameEntities[i];
            // Only immobile collision objects that currently render get markers. Entrances are
            // drawn as 2 by 2 squares and other objects as blips.
            if (G.TypeData.CollisionProfile.IsImmobileObjectForCollisions ==
                false)
                continue;
            if (G.GetShouldRender() == false)
                continue;
            // An entity with entrance definitions gets one marker per entrance. Any other entity
            // is drawn only if its blip check passes.
            if (G.TypeData.StaticObjectSubData != null && G.TypeData.StaticObjectSubData.EntranceDefinitions != null && G.TypeData.StaticObjectSubData.EntranceDefinitions.Length > 0)
            {
                for (int e = 0; e < G.TypeData.StaticObjectSubData.EntranceDefinitions.Length; e++)
                {
                    EntranceDefinition E = G.TypeData.StaticObjectSubData.EntranceDefinitions[e];
                    //now find the spawn point.  rather than work that out precisely,
                    //just divide by 64
                    ZenmevelPoint SpawnPoint = E.GetSpawnPoint(G);
                    // Shifting right by 6 divides world pixels by 64 to get the tile. For
                    // non-negative coordinates this rounds down: a spawn point at (200, 130) maps
                    // to tile (3, 2).
                    int spawnX = SpawnPoint.X >> 6;
                    int spawnY = SpawnPoint.Y >> 6;

                    //discard anything if our pixel isn't explored
                    Color PixelColor = GetMinimapColorInArray(FinalColorArray, FinalTexture.width, spawnX, spawnY);
                    // Entrances on fogged pixels are skipped so that unexplored doors stay hidden.
                    // This depends on the base fill above having already applied the fog.
                    if (PixelColor == ChunkNonGUIHUD.MinimapUnexploredBaseColor)
                        continue;

                    DungeonNode OtherNode = G.GetLinkedDungeonNodeBehindDoorNonSim(e, false);
                    if (OtherNode != null && OtherNode.HasBeenDestroyed)
                        continue; //should not ever really happen

                    Color EntranceColor;
                    ChunkMetadata OtherMeta;
                    // The door color tells whether the chunk behind it has ever been generated. A
                    // door with no linked node, or whose node has no metadata in this region, is
                    // drawn as unexplored.
                    if (OtherNode != null)
                        OtherMeta = this.Region.FindMetadataForChunkID(OtherNode.ChunkID);
                    else
                        OtherMeta = null;
                    if ((OtherMeta != null) && OtherMeta.HasChunkEverBeenGenerated)
                        EntranceColor = ChunkNonGUIHUD.EntranceColorExploredColor;
                    else
                        EntranceColor = ChunkNonGUIHUD.EntranceColorUnexploredColor;

                    // Each entrance covers its tile plus the next tile column and row. Any of the
                    // four cells that fall past the inner width or height are dropped by
                    // SetMinimapColorInArray.
                    SetMinimapColorInArray(FinalColorArray, FinalTexture.width, spawnX, spawnY, EntranceColor);
                    SetMinimapColorInArray(FinalColorArray, FinalTexture.width, spawnX + 1, spawnY, EntranceColor);
                    SetMinimapColorInArray(FinalColorArray, FinalTexture.width, spawnX, spawnY + 1, EntranceColor);
                    SetMinimapColorInArray(FinalColorArray, FinalTexture.width, spawnX + 1, spawnY + 1, EntranceColor);
                }
            }
            else if(G.CalculateShouldMinimapBlipBeDrawn())
            {
                // Blips are placed from the entity's current location, again divided by 64 with a
                // shift.
                int centerX = G.CurrentLocation.X >> 6;
                int centerY = G.CurrentLocation.Y >> 6;
                
                //discard anything if our pixel isn't explored
                if (G.TypeData.ShowMinimapBlipEvenIfNotExplored == false &&
                    GetMinimapColorInArray(FinalColorArray, FinalTexture.width, centerX, centerY) ==
                    ChunkNonGUIHUD.MinimapUnexploredBaseColor)
                    continue;

                // A blip is two tile rows tall, so a blip on the last tile row moves up to the
                // previous row to keep both rows inside the chunk.
                if (centerY + 1 >= CurrentMinimapImageInnerHeight)
                    centerY--; //push it back into bounds if it's at the top border

                SetMinimapColorInArray(FinalColorArray, FinalTexture.width, centerX, centerY, G.TypeData.MinimapBlipColor);
                SetMinimapColorInArray(FinalColorArray, FinalTexture.width, centerX, centerY + 1, G.TypeData.MinimapBlipColor);

                // Full-size blips add a second column to form a 2 by 2 square. Half-size blips
                // stay one column wide by two rows tall.
                if (G.TypeData.ShowHalfSizeMinimapBlip == false)
                {
                    SetMinimapColorInArray(FinalColorArray, FinalTexture.width, centerX + 1, centerY, G.TypeData.MinimapBlipColor);
                    SetMinimapColorInArray(FinalColorArray, FinalTexture.width, centerX + 1, centerY + 1, G.TypeData.MinimapBlipColor);
                }
            }
        }
        // Uploads all 65536 entries at once, which matches the fixed 256 by 256 texture.
        FinalTexture.SetPixels(FinalColorArray);

        // Until Apply runs, the GPU copy of the texture still shows the old pixels.
        FinalTexture.Apply(); //must happen outside of AT!
    }
    /// <summary>
    /// Classifies one tile for minimap shading, using the static inner size set by the caller. X
    /// below 0 or above the inner width, and likewise for Y, counts as More. For a blocked tile,
    /// the light-shading pass always reports More. Otherwise angled center walls give Lesser, or
    /// Most on the border; a foreground layer gives Most; anything else gives More. Unblocked
    /// border tiles give Most, which frames the chunk's edge. All remaining tiles give None.
    /// </summary>
    private MinimapPixelBlockedType MinimapPixelIsBlocked(int X, int Y, bool CheckForLightShading)
    {
        if (X < 0 || X > Chunk.CurrentMinimapImageInnerWidth)
            return MinimapPixelBlockedType.More;
        else if (Y < 0 || Y > Chunk.CurrentMinimapImageInnerHeight)
            return MinimapPixelBlockedType.More;

        Tile T = this.Tiles[Y][X];
        if (T.GetCountsAsBlockedOnMinimap(CheckForLightShading) == true)
        {
            if (CheckForLightShading)
                return MinimapPixelBlockedType.More;

            if (T.GetLayerTypeData(TileLayerFunction.CenterWalls).CollisionProfile.IsAngled)
            {
                // Example: with inner width 100, an angled wall at x 0 or x 99 gives Most, while
                // one at x 50 gives Lesser.
                if (Y == 0 || X == 0 || Y == Chunk.CurrentMinimapImageInnerHeight - 1 || X == Chunk.CurrentMinimapImageInnerWidth - 1)
                    return MinimapPixelBlockedType.Most; //mask border wall if we're on the border
                return MinimapPixelBlockedType.Lesser;
            }
            else if (T.GetLayerTypeData(TileLayerFunction.ForegroundMain).Type != TileLayerType.None)
                return MinimapPixelBlockedType.Most;
            else
                return MinimapPixelBlockedType.More;
        }
        // In the light-shading call an unblocked border tile also lands here and returns Most, so
        // the caller's check for More there never shades borders.
        if (Y == 0 || X == 0 || Y == Chunk.CurrentMinimapImageInnerHeight - 1 || X == Chunk.CurrentMinimapImageInnerWidth - 1)
            return MinimapPixelBlockedType.Most; //mask border wall if we're on the border

        return MinimapPixelBlockedType.None;
    }
    /// <summary>
    /// X below 0 or above the inner width, and likewise for Y, counts as revealed and so is never
    /// fogged. In-range tiles report whether their point of interest has been explored, judged
    /// against this chunk.
    /// </summary>
    private bool MinimapPixelIsRevealed(int X, int Y)
    {
        if (X < 0 || X > Chunk.CurrentMinimapImageInnerWidth)
            return true;
        else if (Y < 0 || Y > Chunk.CurrentMinimapImageInnerHeight)
            return true;

        Tile T = this.Tiles[Y][X];
        return T.GetPointOfInterestIsExplored(this);
    }
    /// <summary>
    /// Reads back one cell by tile coordinates. Positions outside the chunk's inner size read as
    /// transparent, so no marker is ever looked up outside the drawn area.
    /// </summary>
    private Color GetMinimapColorInArray(Color[] ColorsArray, int Width, int X, int Y)
    {
        if (Y >= CurrentMinimapImageInnerHeight)
            return ColorMath.Transparent;
        else if (X >= CurrentMinimapImageInnerWidth)
            return ColorMath.Transparent;
        else if (X < 0)
            return ColorMath.Transparent;
        else if (Y < 0)
            return ColorMath.Transparent;

        // This must mirror the FlipY fill order above. Tile row Y sits at array row 255 - Y. For
        // example, Y = 10 with width 256 gives offset 245 * 256 + X.
        int OffsetIndex = (255 - Y) * Width + X;
        // Offsets outside the array are treated as transparent. Offset 0 is also excluded.
        if (OffsetIndex > 0 && OffsetIndex < ColorsArray.Length)
            return ColorsArray[OffsetIndex];

        return ColorMath.Transparent;
    }
    /// <summary>
    /// Writes one marker cell by tile coordinates and silently ignores positions outside the
    /// chunk's inner size.
    /// </summary>
    private void SetMinimapColorInArray(Color[] ColorsArray, int Width, int X, int Y, Color NewColor)
    {
        if (Y >= CurrentMinimapImageInnerHeight)
            return;
        else if (X >= CurrentMinimapImageInnerWidth)
            return;
        else if (X < 0)
            return;
        else if (Y < 0)
            return;
        // This uses the same 255 - Y row mapping as GetMinimapColorInArray, so reads and writes
        // agree on which cell a door or blip occupies.
        int OffsetIndex = (255 - Y) * Width + X;
        // Marker precedence: an existing windshelter, explored-entrance or unexplored-entrance
        // color is never overwritten, so the first door drawn to a cell keeps it. A bag-colored
        // cell can be replaced only by the windshelter color. Base shading and other blip colors
        // are freely overwritten, so a later blip in entity order replaces an earlier one.
        if (OffsetIndex > 0 && OffsetIndex < ColorsArray.Length)
        {
            //being placed at x, y, so lemme just double-check what our old color is
            Color LastColor = ColorsArray[OffsetIndex];
            if (LastColor == ChunkNonGUIHUD.EntranceColorWindshelterColor)
                return;
            if (LastColor == ChunkNonGUIHUD.EntranceColorExploredColor)
                return; //never replace one that's ALREADY explored with an unexplored dot
            if (LastColor == ChunkNonGUIHUD.EntranceColorUnexploredColor)
                return; //never replace one that's ALREADY unexplored color with an unexplored dot
            if (NewColor != ChunkNonGUIHUD.EntranceColorWindshelterColor)
            {
                if (LastColor == ChunkNonGUIHUD.PlayerBagColor)
                    return; //want this one to override the bag color
            }
            ColorsArray[OffsetIndex] = NewColor;
        }
    }



    /// <summary>
    /// Saves only when the section has been simulated since its last save. Both the .dat and .datc
    /// files are replaced once the new data is written, so only the compressed file exists afterward.
    /// </summary>
    public void SaveToDisk()
    {
        // Saving is not expected once the chunk is flagged for dumping from memory, and the
        // assertion handler reports it.
        if ( this.ShouldBeDumpedFromMemory )
            ZenmevelDebugging.ProcessAssertionFailure("SaveToDisk: this's ShouldBeDumpedFromMemory flag is set!");

        if (HasRunSimStepSinceLastSave == false)
            return; //don't bother doing this unless it's been simmed since its last save

        // Without a region there is no directory to write to.
        if (this.Region == null)
        {
            Debug.Log("Chunk.SaveToDisk: unable to save chunk " + ChunkPrimaryKeyID + " because no region was found to contain it!");
            return;
        }

        if (IsChunkIsInvalid)
            return; //don't save or load things that aren't valid

        // The region's interior data is written once, before its first chunk save. It is then
        // marked as needing another save, because this chunk's contents are changing on disk.
        if (Region.HasInteriorEverBeenSavedToDisk == false)
            Region.SaveInteriorDataToDisk();
        Region.MarkInteriorAsNeedingToBeSavedToDisk();

        if (GC.GetTotalMemory(false) > 576716800L) //550 mb
            GC.Collect(); //clear out memory as best we can before saving
        ZenmevelSerializationBuffer Buffer = new ZenmevelSerializationBuffer();
        this.SerializeTo(Buffer, false);

        // Example: chunk 42 writes Chunk_42.datc.tmp in the region directory, deletes any
        // Chunk_42.dat, then moves the temp file over Chunk_42.datc. Writing to a temp file first
        // means a failed compression leaves the previous .datc in place.
        String FileName = this.Region.GetRegionDirectory() + "Chunk_" + this.ChunkPrimaryKeyID + ".dat";
        String UncompressedFileName = FileName;
        FileName += "c";
        
        try
        {
            Compressor.CompressStringGZipToFile(FileName + ".tmp", Buffer.ToString());
            if (File.Exists(UncompressedFileName))
                File.Delete(UncompressedFileName);
            File.Move(FileName + ".tmp", FileName, true);

            // The dirty flags reset only after the move succeeds, so a failed write leaves the
            // chunk due for another save.
            NeedsToBeSavedToDiskASAP = false;
            HasRunSimStepSinceLastSave = false;
        }
        catch (UnauthorizedAccessException e)
        {
            // Only access-denied errors are caught and reported here. Other IO exceptions
            // propagate to the caller.
            ZenmevelDebugging.ProcessAssertionFailure( "The operating system is preventing the game from writing to " + FileName + "!" + System.Environment.NewLine +
                "Reason given: " + e.Message );
        }
    }
    /// <summary>
    /// Deletes both the uncompressed and the compressed file for a chunk ID. A missing file or a
    /// null region does nothing.
    /// </summary>
    public static void TryToDeleteFromDisk(int ChunkID, Region Region)
    {
        if (Region == null)
            return;
        //Region can be null in the trimmed dungeons done at all levels.. no real way to know what region they'll be generated in
        String FileName = Region.GetRegionDirectory() + "Chunk_" + ChunkID + ".dat";
        String CompressedName = FileName + "c";
        if (File.Exists(FileName))
            File.Delete(FileName);
        if (File.Exists(CompressedName))
            File.Delete(CompressedName);
    }
    /// <summary>
    /// Loads a chunk, preferring the compressed .datc file over plain .dat. It returns null when
    /// the region is null or neither file exists.
    /// </summary>
    public static Chunk TryToLoadFromDisk(int ChunkID, Region Region)
    {
        //Region can be null in the trimmed dungeons done at all levels.. no real way to know what region they'll be generated in
        if (Region == null)
        {
            Debug.Log("Chunk::TryToLoadFromDisk: unable to load chunk " + ChunkID + " because no region was found to contain it!");
            return null;
        }

        bool Compressed = false;
        String FileName = Region.GetRegionDirectory() + "Chunk_" + ChunkID + ".dat";
        String CompressedName = FileName + "c";
        if (File.Exists(CompressedName) == true)
        {
            FileName = CompressedName;
            Compressed = true;
        }
        else
        {
            if (File.Exists(FileName) == false)
            {
                return null;
            }
        }
        ZenmevelDeserializationBuffer Buffer;
        if (Compressed)
            Buffer = ZenmevelDeserializationBuffer.Create(Compressor.ReadStringGZipFromFile(FileName));
        else
            Buffer = ZenmevelDeserializationBuffer.Create(File.ReadAllText(FileName));
        int UniqueEntityCountFromDeserialization;
        // The unique entity count read during deserialization is passed straight into load
        // initialization, which must run before the chunk is used.
        Chunk C = Chunk.DeserializeFrom(Buffer, false, out UniqueEntityCountFromDeserialization);
        C.PerformChunkLoadInitialization(false, UniqueEntityCountFromDeserialization);

        // UpdateMetadataFor is called only when the loaded chunk has both a region and metadata.
        if ((C.Region != null) && (C.Metadata != null))
            C.Region.UpdateMetadataFor(C, null);
        return C;
    }

    public void MarkAsNeedingToBeSavedToDiskASAP()
    {
        NeedsToBeSavedToDiskASAP = true;
    }

    /// <summary>
    /// Finds the door in this chunk that pairs with a door in another chunk, chosen by door type.
    /// World-map exits have no partner and return null, as does any case where no matching door is
    /// found.
    /// </summary>
    public GameEntity GetEntityWithEntranceToSpawnAt(GameEntity OtherSideEntity)
    {
        if (OtherSideEntity.TypeData.StaticObjectSubData == null)
            return null;
        if (OtherSideEntity.TypeData.StaticObjectSubData.DoorType == DoorType.WorldMapExit)
            return null;
        if (OtherSideEntity.TypeData.StaticObjectSubData.DoorType == DoorType.SideLink)
        {
            List<DungeonNode> NodeList;
            // A non-interior side door on the other side indexes into this node's outgoing links,
            // and an interior one into its incoming links. The partner door here always has the
            // opposite interior flag.
            if (OtherSideEntity.TypeData.StaticObjectSubData.IsInteriorSideEntrance == false)
                NodeList = this.Metadata.DungeonNode.SideLinksTo;
            else
                NodeList = this.Metadata.DungeonNode.SideLinksFrom;
            // The other chunk's position in the link list picks the door by order in GameEntities.
            // For example, if it sits at index 2, the third opposite-flag side door found here is
            // returned. So door order in GameEntities must follow the list order.
            int WantingIndex = DungeonNode.GetIndexOfNode(NodeList, OtherSideEntity.CurrentChunk.Metadata.DungeonNode);
            int currentSideDoorIndex = 0;
            for (int i = 0; i < GameEntities.Count; i++)
            {
                GameEntity G = GameEntities[i];
                if (G.TypeData.StaticObjectSubData == null)
                    continue;
                if (G.TypeData.StaticObjectSubData.DoorType == DoorType.SideLink &&
                    G.TypeData.StaticObjectSubData.IsInteriorSideEntrance !=
                    OtherSideEntity.TypeData.StaticObjectSubData.IsInteriorSideEntrance)
                {
                    if (currentSideDoorIndex == WantingIndex)
                        return G;
                    currentSideDoorIndex++;
                }
            }

        }
        else if (OtherSideEntity.TypeData.StaticObjectSubData.DoorType == DoorType.IntraDungeon)
        {
            // The interior-side door leads up to this parent chunk. The other node's index among
            // this node's sub-chunks picks which non-interior intra-dungeon door to use, counted
            // in entity order.
            if (OtherSideEntity.TypeData.StaticObjectSubData.IsInteriorSideEntrance == true)
            {
                int WantingIndex = DungeonNode.GetIndexOfNode(this.Metadata.DungeonNode.SubChunks,
                    OtherSideEntity.CurrentChunk.Metadata.DungeonNode);
                int currentSubDoorIndex = 0;
                for (int i = 0; i < GameEntities.Count; i++)
                {
                    GameEntity G = GameEntities[i];
                    if (G.TypeData.StaticObjectSubData == null)
                        continue;
                    if (G.TypeData.StaticObjectSubData.DoorType == DoorType.IntraDungeon &&
                        G.TypeData.StaticObjectSubData.IsInteriorSideEntrance == false)
                    {
                        if (currentSubDoorIndex == WantingIndex)
                            return G;
                        currentSubDoorIndex++;
                    }
                }
            }
            else
            {
                // Coming from the non-interior side, the first interior-side intra-dungeon door in
                // entity order is used.
                for (int i = 0; i < GameEntities.Count; i++)
                {
                    GameEntity G = GameEntities[i];
                    if (G.TypeData.StaticObjectSubData == null)
                        continue;
                    if (G.TypeData.StaticObjectSubData.DoorType == DoorType.IntraDungeon &&
                        G.TypeData.StaticObjectSubData.IsInteriorSideEntrance == true)
                        return G;
                }
            }
        }
        else
        {
            // Every other door type lands here and is paired with inter-dungeon doors.
            if (OtherSideEntity.TypeData.StaticObjectSubData.IsInteriorSideEntrance)
            {
                // Leaving a dungeon from inside: the cached containing entity ID is tried first.
                // If it is unset or not found in this chunk, the first non-interior inter-dungeon
                // door of the dungeon's base containing type is used, and its ID is cached on the
                // dungeon for next time.
                if (OtherSideEntity.CurrentChunk != null && OtherSideEntity.CurrentChunk.Metadata != null &&
                    OtherSideEntity.CurrentChunk.Metadata.DungeonNode.Dungeon
                        .ContainingGameEntityID >= 0)
                {
                    GameEntity ContainingEntity =
                        GetEntityByPrimaryKeyID(OtherSideEntity.CurrentChunk.Metadata.DungeonNode
                            .Dungeon.ContainingGameEntityID);
                    if (ContainingEntity != null)
                        return ContainingEntity;
                }

                for (int i = 0; i < GameEntities.Count; i++)
                {
                    GameEntity G = GameEntities[i];
                    if (G.TypeData.StaticObjectSubData == null)
                        continue;
                    if (G.TypeData.StaticObjectSubData.DoorType == DoorType.InterDungeon &&
                        G.TypeData.StaticObjectSubData.IsInteriorSideEntrance == false &&
                        G.TypeData.Type ==
                        OtherSideEntity.CurrentChunk.Metadata.DungeonNode.Dungeon.BaseContainingEntityType)
                    {
                        OtherSideEntity.CurrentChunk.Metadata.DungeonNode.Dungeon.ContainingGameEntityID =
                            G.PrimaryKeyID;
                        return G;
                    }
                }
            }
            else
            {
                // Entering from outside returns the first interior-side inter-dungeon door, and
                // logs when there is none.
                for (int i = 0; i < GameEntities.Count; i++)
                {
                    GameEntity G = GameEntities[i];
                    if (G.TypeData.StaticObjectSubData == null)
                        continue;
                    if (G.TypeData.StaticObjectSubData.DoorType == DoorType.InterDungeon &&
                        G.TypeData.StaticObjectSubData.IsInteriorSideEntrance == true)
                        return G;
                }
                Debug.Log("could not find interior-side inter-dungeon door!");
            }
        }
        return null;
    }

    /// <summary>
    /// Runs over every NPC descriptor in the world, not only those tied to this chunk, before the
    /// chunk is dropped.
    /// </summary>
    public void PerformPreDropToDiskLogic()
    {
        if (this.ShouldBeDumpedFromMemory)
            ZenmevelDebugging.ProcessAssertionFailure("PerformPreDropToDiskLogic: this's ShouldBeDumpedFromMemory flag is set!");

        for (int i = 0; i < World.Instance.NPCStateDescriptors.Count; i++)
        {
            NPCStateDescriptor NPCDescriptor = World.Instance.NPCStateDescriptors[i];
            // A descriptor waiting to leave this chunk switches to migrating on next load and
            // takes its pending region and chunk targets. Each used target is reset to -1, and a
            // negative target means none is pending. A new chunk target also registers the NPC as
            // a resident of that region's settlement, if it has one, and the world is flagged for
            // saving.
            if (NPCDescriptor.ChunkID == this.ChunkPrimaryKeyID &&
                NPCDescriptor.LocationType == NPCLocationType.WillMigrateFromChunkWhenDroppedToDisk)
            {
                NPCDescriptor.LocationType = NPCLocationType.WillMigrateToChunkOnNextLoad;
                if (NPCDescriptor.TargetRegionID >= 0)
                {
                    NPCDescriptor.SetRegionID(NPCDescriptor.TargetRegionID);
                    NPCDescriptor.TargetRegionID = -1;
                }
                if (NPCDescriptor.TargetChunkID >= 0)
                {
                    NPCDescriptor.ChunkID = NPCDescriptor.TargetChunkID;
                    NPCDescriptor.TargetChunkID = -1;

                    Region OtherRegion = NPCDescriptor.GetRegion();
                    if (OtherRegion != null)
                    {
                        MacrogameLocation Settlement =
                            OtherRegion.GetSettlement();
                        if (Settlement != null)
                            Settlement.AddResidentNPCID(NPCDescriptor.Entity.PrimaryKeyID);
                    }
                }
                Game.Instance.NeedToSaveWorldToDisk = true;
            }

            // Applies to any NPC entity still in this chunk, migrating or not. It loses its
            // cooldowns. If no player account is tied to it, its players-present count is reset,
            // its stamina is restored and it is detached from the chunk.
            if (NPCDescriptor.Entity.CurrentChunk == this)
            {
                if (NPCDescriptor.Entity.ActorInstanceSubData != null)
                    NPCDescriptor.Entity.ActorInstanceSubData.Cooldowns = null;
                if (NPCDescriptor.Entity.GetAssociatedPlayerAccount() == null)
                {
                    NPCDescriptor.Entity.LargestNumberOfPlayersPresentInDungeonAtTheSameTime = 0;
                    NPCDescriptor.Entity.SetStaminaToTrueMax();
                    NPCDescriptor.Entity.SetCurrentChunk(null, false, false);
                }
            }
        }
    }
    /// <summary>
    /// Tears down the chunk's in-memory contents. Each tile runs its own drop logic, then each
    /// entity runs its pre-removal logic while still listed, and only after that is the entity list
    /// cleared.
    /// </summary>
    public void PerformPostDropToDiskLogic()
    {
        if (this.ShouldBeDumpedFromMemory)
            ZenmevelDebugging.ProcessAssertionFailure("PerformPostDropToDiskLogic: this's ShouldBeDumpedFromMemory flag is set!");

        for (int k = 0; k < this.CurrentHeightInTiles; k++)
            for (int i = 0; i < this.CurrentWidthInTiles; i++)
                this.Tiles[k][i].PerformPostDropToDiskLogic();

        for (int i = 0; i < GameEntities.Count; i++)
            GameEntities[i].PerformPreRemovalFromChunkLogic();
        GameEntities.Clear();
    }

    /// <summary>
    /// Starts from the continent tier, or 1 if the region, super region or continent is missing.
    /// Chunks without a dungeon return that value at once. The Deep adds 2. An evil outpost in the
    /// region sets the tier to 4 and an evil overlord sets it to 5, replacing any earlier value, so
    /// the last such location in the list wins.
    /// </summary>
    public int GetEffectiveChunkTier()
    {
        int ToReturn = 1;
        if (Region != null && Region.SuperRegion != null && Region.SuperRegion.Continent != null)
            ToReturn = Region.SuperRegion.Continent.GetCurrentContinentTier();
        if (this.Metadata == null || this.Metadata.DungeonNode == null || this.Metadata.DungeonNode.Dungeon == null)
            return ToReturn;
        switch (Region.TypeData.Type)
        {
            case RegionType.TheDeep:
                ToReturn += 2;
                break;
        }
        if (Region.MacrogameLocations != null)
        {
            for (int i = 0; i < Region.MacrogameLocations.Count; i++)
            {
                MacrogameLocation ML = Region.MacrogameLocations[i];
                if (ML == null)
                    continue;
                switch (ML.TypeData.Type)
                {
                    case MacrogameLocationType.EvilOutpost:
                        if (ToReturn != 4)
                            ToReturn = 4;
                        break;
                    case MacrogameLocationType.EvilOverlord:
                        if (ToReturn != 5)
                            ToReturn = 5;
                        break;
                }
            }
        }
        // Mission dungeons rise to the mission's minimum tier; other dungeons rise to their depth,
        // capped at 10. Example: continent tier 2 in The Deep gives 4. Depth 3 then leaves it at
        // 4, while depth 12 lifts it to 10.
        if (Metadata.DungeonNode.Dungeon.ParentMissionID >= 0)
        {
            //if it's part of a mission, just use the tier the mission says we should be
            Mission M = Region.SuperRegion.Continent.GetMissionByID(Metadata.DungeonNode.Dungeon.ParentMissionID);
            if (M != null)
                if (M.MinimumTier > ToReturn)
                    ToReturn = M.MinimumTier;
        }
        else
        {
            //otherwise, use the generation tiers
            int ChunkGenTier = 1;
            if (Metadata.DungeonNode.Dungeon.DungeonDepth > 1)
                ChunkGenTier = Metadata.DungeonNode.Dungeon.DungeonDepth;
            if (ChunkGenTier > 10)
                ChunkGenTier = 10;
            if (ChunkGenTier > ToReturn)
                ToReturn = ChunkGenTier;
        }

        // Ground-level chunks during a wind event add 1 more, or 2 at master-hero difficulty and
        // above. This comes after every max step, so it can push the tier past the cap of 10.
        if (this.Region != null && this.Region.GetIsHavingWindEvent() && this.GetIsGroundLevelChunk())
        {
            //apply a difficulty spike for every tier in wind
            if (World.Instance.CombatDifficulty < CombatDifficultyLevel.d6_MasterHero)
                ToReturn += 1;
            else
                ToReturn += 2;
        }
        return ToReturn;
    }

    public bool GetHasAnyMonsters()
    {
        return GetHasAnyMonsters(TimePeriod.None);
    }
    /// <summary>
    /// Returns true at the first present monster-team actor of at least Normal monster scale.
    /// Absent entities are skipped. When a time period is given, monsters whose type any region
    /// type of that period may seed are skipped as well.
    /// </summary>
    public bool GetHasAnyMonsters(TimePeriod NotFromTimePeriod)
    {
        for (int i = 0; i < GameEntities.Count; i++)
        {
            GameEntity G = GameEntities[i];
            if (G.TypeData.Category != GameEntityCategory.Actor)
                continue;
            if (G.TypeData.CollisionProfile.AttackStance == AttackStance.IAmOnTheMonsterTeam &&
                G.TypeData.ActorSubData.MonsterScale >= MonsterScale.Normal)
            {
                if (G.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking))
                    continue;
                
                if (NotFromTimePeriod != TimePeriod.None)
                {
                    //look up whether any region type of the excluded time period could create this.  if so, skip
                    bool IsFromThatTimePeriod = false;
                    // The exclusion scans the full region-type lookup for each candidate monster,
                    // so the cost grows with region types times entities.
                    for (int RT = 0; RT < (int)RegionType.Length; RT++)
                    {
                        RegionTypeData RTD = RegionTypeData.Lookup[RT];
                        if (RTD.FromTimePeriod != NotFromTimePeriod)
                            continue;
                        if (RTD.GameEntityTypesThatMayBeSeededHere.Contains(G.TypeData.Type) == false)
                            continue;

                        IsFromThatTimePeriod = true;
                        break;
                    }
                    if (IsFromThatTimePeriod)
                        continue;
                }
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Uses the same test as GetHasAnyMonsters without the time filter, but also accepts
    /// monster-team actors of any scale that have a spawner type.
    /// </summary>
    public bool GetHasAnyMonstersOrMonsterSpawners()
    {
        for (int i = 0; i < GameEntities.Count; i++)
        {
            GameEntity G = GameEntities[i];
            if (G.TypeData.Category != GameEntityCategory.Actor)
                continue;
            if (G.TypeData.CollisionProfile.AttackStance == AttackStance.IAmOnTheMonsterTeam &&
                (G.TypeData.ActorSubData.MonsterScale >= MonsterScale.Normal || G.TypeData.ActorSubData.MonsterSpawnerType > MonsterSpawnerType.None))
            {
                if (G.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking))
                    continue;
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// True for any present monster-team actor, whatever its scale or spawner type.
    /// </summary>
    public bool GetHasAnyHostiles()
    {
        for (int i = 0; i < GameEntities.Count; i++)
        {
            GameEntity G = GameEntities[i];
            if (G.TypeData.Category != GameEntityCategory.Actor)
                continue;
            if (G.TypeData.CollisionProfile.AttackStance == AttackStance.IAmOnTheMonsterTeam)
            {
                if (G.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking))
                    continue;
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Uses the same filters as GetHasAnyMonsters(TimePeriod) but counts every match instead of
    /// stopping at the first. TimePeriod.None turns the period filter off.
    /// </summary>
    public int GetCountOfMonsters(TimePeriod NotFromTimePeriod)
    {
        int Total = 0;
        for (int i = 0; i < GameEntities.Count; i++)
        {
            GameEntity G = GameEntities[i];
            if (G.TypeData.Category != GameEntityCategory.Actor)
                continue;
            if (G.TypeData.CollisionProfile.AttackStance == AttackStance.IAmOnTheMonsterTeam &&
                G.TypeData.ActorSubData.MonsterScale >= MonsterScale.Normal)
            {
                if (G.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking))
                    continue;

                if (NotFromTimePeriod != TimePeriod.None)
                {
                    //look up whether any region type of the excluded time period could create this.  if so, skip
                    bool IsFromThatTimePeriod = false;
                    for (int RT = 0; RT < (int)RegionType.Length; RT++)
                    {
                        RegionTypeData RTD = RegionTypeData.Lookup[RT];
                        if (RTD.FromTimePeriod != NotFromTimePeriod)
                            continue;
                        if (RTD.GameEntityTypesThatMayBeSeededHere.Contains(G.TypeData.Type) == false)
                            continue;

                        IsFromThatTimePeriod = true;
                        break;
                    }
                    if (IsFromThatTimePeriod)
                        continue;
                }
                Total++;
            }
        }
        return Total;
    }
    /// <summary>
    /// Matches by exact entity type only. Unlike the monster checks, it does not skip absent
    /// entities.
    /// </summary>
    public bool GetHasAnAdviserGuardianStone()
    {

        for (int i = 0; i < GameEntities.Count; i++)
        {
            GameEntity G = GameEntities[i];
            if (G.TypeData.Type == GameEntityType.BlueSapphireGuardianStone)
                return true;
        }
        return false;
    }
    /// <summary>
    /// A ground-level settlement chunk is empty when none of its entities is a non-player,
    /// non-guardian-stone actor that either has a monster scale above None or can be an NPC.
    /// Non-settlement chunks and missing metadata return false, so callers cannot tell "not a
    /// settlement" from "occupied".
    /// </summary>
    public bool GetIsEmptySettlement()
    {
        if (Metadata == null || Metadata.DungeonNode.NodeType != DungeonNodeType.GroundLevelSettlement)
            return false;

        for (int i = 0; i < GameEntities.Count; i++)
        {
            GameEntity G = GameEntities[i];
            if (G.TypeData.ActorSubData == null ||
                G.PlayerCharacterInstanceSubData != null ||
                G.TypeData.ActorSubData.IsGuardianStone)
                continue; //we'll assume any monster scale could hurt settlements and prevent them from respawning.. so we're done if we find one

            if (G.TypeData.ActorSubData.MonsterScale > MonsterScale.None)
                return false;

            if (G.TypeData.ActorSubData.GetCanBeNPC(true, true))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the region's settlement only when this chunk is a ground-level settlement node. A
    /// missing region, metadata or node returns null.
    /// </summary>
    public MacrogameLocation GetSettlement()
    {
        if (Region == null)
            return null;
        if (Metadata == null)
            return null;
        if (Metadata.DungeonNode == null)
            return null;
        if (Metadata.DungeonNode.NodeType != DungeonNodeType.GroundLevelSettlement)
            return null;
        return Region.GetSettlement();
    }

    /// <summary>
    /// Adds the chunk to the world's in-memory list at most once, using a linear Contains to skip
    /// duplicates, and resets its keepalive on every call.
    /// </summary>
    public void EnsureIsInChunksInMemoryListAndRefreshKeepalive()
    {
        if ( this.ShouldBeDumpedFromMemory )
            ZenmevelDebugging.ProcessAssertionFailure("EnsureIsInChunksInMemoryListAndRefreshKeepalive: this's ShouldBeDumpedFromMemory flag is set!");

        if (!World.Instance.ChunksInMemory.Contains(this))
            World.Instance.ChunksInMemory.Add(this);
        SecondsToKeepAlive = 5f; //never leave it to just one second, or it may unload immediately when viewing it for the first time
    }

    /// <summary>
    /// Linear search by threat ID that returns the first match, or null.
    /// </summary>
    public ChunkEnvironmentalThreatData GetDataForEnvironmentalThreat(int ThreatID)
    {
        for (int i = 0; i < MacrogameEnvironmentalThreats.Count; i++)
        {
            ChunkEnvironmentalThreatData CETD = MacrogameEnvironmentalThreats[i];
            if (CETD.Threat.MacrogameEnvironmentalThreatID != ThreatID)
                continue;

            return CETD;
        }
        return null;
    }

    /// <summary>
    /// Places a background threat on screen, opposite the viewport's position within the chunk.
    /// Threats not drawn in the backdrop return (-1, -1).
    /// </summary>
    public ZenmevelPoint GetScreenPointForBackgroundThreat(ChunkEnvironmentalThreatData ThreatChunkData, ZenmevelRectangle ViewportRectangleInWorldCoordinates)
    {
        if ( ThreatChunkData.Threat.TypeData.ShouldBeDrawnInChunkBackdrop == false )
            return ZenmevelPoint.Create(-1,-1);

        ZenmevelPoint ToReturn = new ZenmevelPoint();
        // The base Y is a quarter of the screen height: for ActualHeight 1080 that is 540 - 270 =
        // 270.
        ToReturn.Y = Game.Instance.ActualHeight / 2 - Game.Instance.ActualHeight / 4;

        // The vertical ratio is the viewport top divided by the room left to scroll below the
        // highest sky tile; with no room it stays 0.5. The ratio is then squeezed into 0.2 to 0.8,
        // giving an offset from +120 down to -120. Example: top 0 gives 0.2, and 200 - 80 = +120.
        int MaxVerticalSpace = this.LastHighestSkyTileY - ViewportRectangleInWorldCoordinates.Height;
        //which direction are we looking?  let's find out on a 0..1 scale
        float HeightRatio = 0.5f;
        if ( MaxVerticalSpace > 0 )
            HeightRatio = (float)ViewportRectangleInWorldCoordinates.Top / (float)MaxVerticalSpace;
        if ( HeightRatio > 1f )
            HeightRatio = 1f;
        if ( HeightRatio < 0f )
            HeightRatio = 0f;

        HeightRatio *= 0.6f;
        HeightRatio += 0.2f; //put it into the center 60%
        //now move our base downward accordingly
        ToReturn.Y += 200 - Mathf.RoundToInt(400f * HeightRatio);

        // The horizontal ratio is squeezed the same way and then mirrored. Example: width 1920
        // with the viewport at the far left gives 0.2, mirrored to 0.8, so X = 1536.
        int maxHorizontalSpace = this.CurrentWidthInPixels - ViewportRectangleInWorldCoordinates.Width;
        //which direction are we looking?  let's find out on a 0..1 scale
        float xRatio = 0.5f;
        if ( maxHorizontalSpace > 0 )
            xRatio = (float)ViewportRectangleInWorldCoordinates.Left / (float)maxHorizontalSpace;
        if ( xRatio > 1f )
            xRatio = 1f;
        if ( xRatio < 0f )
            xRatio = 0f;

        xRatio *= 0.6f;
        xRatio += 0.2f; //put it into the center 60%
        //mirror it so it's opposite the left or right of the current viewport
        xRatio = 1f - xRatio;
        
        //now move our X accordingly
        ToReturn.X = Mathf.RoundToInt(Game.Instance.ActualWidth * xRatio);

        // Bobbing adds a rounded sine offset of at most 2 pixels either way, repeating every 2π /
        // 4, about 1.57, units of non-sim time.
        if ( ThreatChunkData.Threat.TypeData.HasBobbingMotion )
            ToReturn.Y +=  Mathf.RoundToInt( Mathf.Sin( Game.Instance.NonSimTime * 4f ) * 2f );

        return ToReturn;
    }
}
