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
            Assert.Equal( ChunkNonGUIHUD.MinimapUnexploredBaseColor, MinimapPixelOf( target ) );

            Assert.True( WalkUntil( target.ColumnInChunk < Character.GetTileCol() ? KeyCode.LeftArrow : KeyCode.RightArrow, () => target.PointOfInterestType == TilePointOfInterestType.Explored, 2400 ) );
            Assert.True( GameDriver.RunUntil( () => MinimapPixelOf( target ) != ChunkNonGUIHUD.MinimapUnexploredBaseColor, 10 ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }
}
