using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class ShotTests
{
    [Fact]
    public void AShotCastAtAMonsterBeyondTheNearSideOfAShedBehindTheActorsFliesPastTheShedAndHitsTheMonster()
    {
        GameDriver.Start();
        try
        {
            // The monster is brought five tiles beside the character, on a side where the floor
            // runs level that far with no tree or other breakable object on the way to take the
            // shot (another world when neither side has such a way).
            int side = 0;
            for ( int worlds = 0; worlds < 3 && side == 0; worlds++ )
            {
                if ( worlds > 0 )
                    BackToMainMenu();
                GameDriver.CreateWorld( "Shot" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
                TakeFireTouchFromTheCoffer();
                side = new[] { 1, -1 }.FirstOrDefault( Side => IsWayClear( Side, 5 ) );
            }
            Assert.NotEqual( 0, side );

            // A shed, one of the buildings regions seed on their ground level behind the actors,
            // is brought six tiles out: its near side stands between the character and the monster.
            GameEntity monster = AddEntityBesideCharacter( GameEntityType.Skelebot, 5 * side );
            GameEntity shed = AddEntityBesideCharacter( GameEntityType.OldShed, 6 * side );
            shed.SetCurrentLocation( SeedSpotBesideCharacter( 6 * side ), CollisionType.WithActor, false );
            ZenmevelRectangle shedBox = shed.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular );
            int nearSide = side > 0 ? shedBox.X : shedBox.Right;
            Assert.True( ( nearSide - Character.CurrentLocation.X ) * side > 0 && ( monster.CurrentLocation.X - nearSide ) * side > 0 );

            float fullHealth = monster.CurrentStamina;
            CastAt( monster, KeyCode.Alpha1 );
            Assert.True( GameDriver.RunUntil( () => monster.CurrentStamina < fullHealth, 60 ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    /// <summary>
    /// Whether the tiles of the character's row out to the given number of tiles on the side let a
    /// shot through, the last stands on floor, and no object a shot may break stands on the way.
    /// </summary>
    private static bool IsWayClear( int Side, int Tiles )
    {
        Chunk chunk = Character.CurrentChunk;
        int size = Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;
        int row = ( Character.CurrentLocation.Y - 1 ) / size;
        int column = Character.CurrentLocation.X / size;
        int last = column + Side * Tiles;
        if ( last < 0 || last >= chunk.CurrentWidthInTiles
            || !chunk.Tiles[ row + 1 ][ last ].GetBasicWouldEntityCollideWithLayers( Character.TypeData.CollisionProfile, PlayerCollisionType.None ) )
            return false;
        CollisionProfile shot = GameEntityTypeData.Lookup[ (int)GameEntityType.FireBurst ].CollisionProfile;
        for ( int tiles = 1; tiles <= Tiles; tiles++ )
            if ( chunk.Tiles[ row ][ column + Side * tiles ].GetBasicWouldEntityCollideWithLayers( shot, PlayerCollisionType.None ) )
                return false;
        ZenmevelRectangle way = ZenmevelRectangle.Create( Math.Min( column, last ) * size, ( row - 1 ) * size, ( Tiles + 1 ) * size, 2 * size );
        return !chunk.GameEntities.Any( Entity => Entity.TypeData.StaticObjectSubData != null && Entity.TypeData.CanBeDestroyed
            && Entity.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular ).GetIntersectionWith( way ).Width > 0 );
    }
}
