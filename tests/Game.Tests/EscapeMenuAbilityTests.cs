/*
 * Tests of the escape menu and the pause key. Abandoning leaves a dead-player character in the
 * same chunk and opens the new-character menu, whose third button starts a live character. Warp to
 * origin moves a world-map walker from a region two steps away back to the region at zero-zero. P
 * halts the chunk's simulation and a second P resumes it.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class EscapeMenuAbilityTests
{
    [Fact]
    public void AbandonCharacterEndsTheCharacterAndOffersANewOne()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Abandon" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            GameEntity abandoned = Character;
            Chunk chunk = abandoned.CurrentChunk;
            GameDriver.PressKey( KeyCode.Escape );
            GameDriver.Click( EscapeMenu.Instance, "EscapeMen_btnAbandonCharacter" );
            GameDriver.Click( ConfirmPopup.Instance, "OK" );

            Assert.True( GameDriver.RunUntil( () => PickNewCharacterMenu.Instance.ShouldBeDrawnNextGUIFrame, 120 ) );
            // The replacement is a dead-player entity left in the chunk where the abandoned
            // character stood.
            Assert.True( GameDriver.RunUntil( () => Character != abandoned && Character.TypeData.IsDeadPlayer, 120 ) );
            Assert.Same( chunk, Character.CurrentChunk );
            GameDriver.RunFrames( 30 );
            // The menu's buttons are a private field read by reflection, and the third one is
            // clicked.
            GameDriver.Click( ( (ZenmevelButton[])typeof( PickNewCharacterMenu ).GetField( "buttons", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( PickNewCharacterMenu.Instance ) )[ 2 ] );
            // A live character with stamina must reach a chunk.
            Assert.True( GameDriver.RunUntil( () => GameDriver.IsInChunk() && !Character.TypeData.IsDeadPlayer && Character.CurrentStamina > 0, 1200 ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void WarpToOriginTakesTheCharacterOnTheWorldMapBackToTheOriginRegion()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Origin" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            GameEntityInstancePlayerCharacterSubData player = Character.PlayerCharacterInstanceSubData;
            // A new character starts in the region at the world map's zero-zero, the origin.
            Region origin = Character.CurrentChunk.Region;
            // The outward key depends on the side the world map lies on; inward is the opposite
            // key.
            KeyCode outward = Character.CurrentChunk.Metadata.IsWorldMapOnLeft ? KeyCode.A : KeyCode.D;
            // A null chunk means the character is on the world map.
            Assert.True( WalkUntil( outward, () => Character.CurrentChunk == null, 1500 ) );
            Assert.True( GameDriver.RunUntil( () => Game.Instance.QueuedCrossChunkEffects.Count == 0 && !Character.IsPulledOutOfTime, 600 ) );
            CloseHint();
            // Any region of the same continent whose coordinate distance from zero-zero is 2, such
            // as (1,1) or (2,0), that the character can enter.
            Region away = World.Instance.AllRegions.Find( Region => Region.SuperRegion.ContinentID == origin.SuperRegion.ContinentID && Region != origin
                && Math.Abs( Region.WorldMapCoordinateX ) + Math.Abs( Region.WorldMapCoordinateY ) == 2 && Region.GetCanBeEnteredBy( Character ) );
            Assert.True( WalkOnWorldMapTo( player, away ) );

            GameDriver.PressKey( KeyCode.Escape );
            GameDriver.Click( EscapeMenu.Instance, "EscapeMen_btnWarpToOrigin" );
            // The warp is checked without running any frames, so it takes effect within the click.
            Assert.Equal( ZenmevelPoint.Create( 0, 0 ), player.WorldMapLocationSim );
            Assert.Same( origin, World.Instance.FindRegionAtWorldMapLocation( player.WorldMapLocationSim ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    [Fact]
    public void PPausesTheChunkSoItsEntitiesStopAndPAgainResumesIt()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Pause" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            Chunk chunk = Character.CurrentChunk;
            KeyCode inward = chunk.Metadata.IsWorldMapOnLeft ? KeyCode.D : KeyCode.A;

            GameDriver.PressKey( KeyCode.P );
            // The pause takes effect on the key press itself.
            Assert.True( chunk.IsChunkSimulationPaused );
            int pausedAt = Character.CurrentLocation.X;
            Input.PressKey( inward );
            GameDriver.RunFrames( 60 );
            Input.ReleaseKey( inward );
            // Sixty frames with the inward key held must leave X unchanged.
            Assert.Equal( pausedAt, Character.CurrentLocation.X );

            GameDriver.PressKey( KeyCode.P );
            Assert.False( chunk.IsChunkSimulationPaused );
            // Once resumed, walking inward must move the character more than 100 within 120
            // frames.
            Assert.True( WalkUntil( inward, () => Math.Abs( Character.CurrentLocation.X - pausedAt ) > 100, 120 ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }
}
