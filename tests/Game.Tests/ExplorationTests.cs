using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class ExplorationTests
{
    /// <summary>
    /// The minimap pixel of a tile: rows are stored from the texture's top row down.
    /// </summary>
    private static Color MinimapPixelOf( Tile Tile )
    {
        return Chunk.CurrentMinimapImage.Texture.GetPixels()[ ( 255 - Tile.RowInChunk ) * 256 + Tile.ColumnInChunk ];
    }

    [Fact]
    public void WalkingToAnUnexploredPointOfInterestExploresItAndRevealsItOnTheMinimap()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Explore" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            Chunk chunk = Character.CurrentChunk;
            Tile target = chunk.Tiles.SelectMany( Row => Row ).Where( Tile => Tile.PointOfInterestType == TilePointOfInterestType.Unexplored ).OrderBy( Tile => Math.Abs( Tile.ColumnInChunk - Character.GetTileCol() ) ).First();
            // The minimap's first four and last three columns mark the chunk's ends in their own colours, explored or not,
            // so a point there (one start chunk in a few hundred has its only unexplored one at column 3) is seen beside them.
            Tile shown = chunk.Tiles[ target.RowInChunk ][ Math.Max( 4, Math.Min( chunk.CurrentWidthInTiles - 4, target.ColumnInChunk ) ) ];
            Assert.Equal( ChunkNonGUIHUD.MinimapUnexploredBaseColor, MinimapPixelOf( shown ) );

            Assert.True( WalkUntil( target.ColumnInChunk < Character.GetTileCol() ? KeyCode.LeftArrow : KeyCode.RightArrow, () => target.PointOfInterestType == TilePointOfInterestType.Explored, 2400 ) );
            Assert.True( GameDriver.RunUntil( () => MinimapPixelOf( shown ) != ChunkNonGUIHUD.MinimapUnexploredBaseColor, 10 ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }
}
