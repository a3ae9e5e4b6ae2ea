/*
 * Continent-level tests. One lets the world clock run, sends a Skelebot to kill the character, and
 * checks that the continent events window lists the death by name and date. The other steps frames
 * at half a second until every offered world-map mission has expired, then checks that as many
 * replacements are offered, all in other regions. Both start in a fresh world and end back at the
 * main menu.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class ContinentTests
{
    [Fact]
    public void AsPlayGoesOnTheWorldClockRunsAndACharacterKilledIsListedByNameWithItsDateInTheContinentEventsWindow()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Events" );
            CloseHint();
            // The first character is kept because Character refers to its replacement once it
            // dies.
            GameEntity character = Character;
            TakeFireTouchFromTheCoffer();
            long start = World.Instance.WorldSecondForDateTimePurposes;
            // The condition is always false, so the full 45 * 60 budget runs; at least 40 world
            // seconds must pass.
            RunWhileCasting( () => false, 45 * 60 );
            CloseHint();
            Assert.True( World.Instance.WorldSecondForDateTimePurposes - start >= 40 );

            Chunk chunk = character.CurrentChunk;
            // The Skelebot is placed two spots to the left, and the left arrow is held only until
            // it pursues the character.
            GameEntity monster = chunk.ResultGenerationOnly_AddNewEntity( GameEntityType.Skelebot, SeedSpotBesideCharacter( -2 ), 1f, Configuration.PermanentRandom );
            GameDriver.RunFrames( 30 );
            Input.PressKey( KeyCode.LeftArrow );
            GameDriver.RunUntil( () => monster.ActorInstanceSubData.PursuingTarget == character, 600 );
            Input.ReleaseKey( KeyCode.LeftArrow );
            // The Skelebot takes a stamina a second, and a new character has up to 127 (all seven
            // of its stat points on stamina).
            Assert.True( GameDriver.RunUntil( () => Character != character, 150 * 60 ) );
            // The date is read as soon as the replacement character appears, for matching against
            // the event text.
            string dateOfDeath = Configuration.SecondsToNodeDate( World.Instance.WorldSecondForDateTimePurposes ).GetFormattedAsString();
            CloseHint();

            // The death is the only continent event, so it is shown at index 0.
            Assert.Single( Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk().ContinentEvents );
            ShowContinentEvent( 0 );
            Assert.Contains( character.GetEffectiveEntityName(), Popup.Instance.ToolbarText );
            Assert.Contains( GameDriver.Controls( Popup.Instance ).OfType<ZenmevelLabel>(), l => l.GetText().Contains( dateOfDeath ) && l.GetText().Contains( character.GetEffectiveEntityName() ) );
            GameDriver.Click( Popup.Instance, "OK" );
            GameDriver.Click( ViewContinentEventsWindow.Instance, "ReferenceMen_btnClose" );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    /// <summary>
    /// The frames are stepped at half a second, the longest step the game takes, so 6000 world
    /// seconds pass in bounded time; the character keeps casting, which keeps the world clock going.
    /// </summary>
    [Fact]
    public void WorldMapMissionsNobodyTakesExpireAsTimePassesAndNewOnesAreOfferedInOtherRegions()
    {
        GameDriver.Start();
        // The normal frame step is saved so it can be restored both after the run and in finally,
        // whatever the outcome.
        float frameSeconds = EngineLoop.SimulatedFrameSeconds;
        try
        {
            GameDriver.CreateWorld( "Expiry" );
            CloseHint();
            Continent continent = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk();
            Mission[] offered = continent.AvailableMissions.ToArray();
            Assert.NotEmpty( offered );
            TakeFireTouchFromTheCoffer();
            EngineLoop.SimulatedFrameSeconds = 0.5f;
            // The run ends once none of the first offered missions is still available. At 0.5 s a
            // frame, 2 * 6100 frames cover 6100 world seconds.
            Assert.True( RunWhileCasting( () => !offered.Any( m => continent.AvailableMissions.Contains( m ) ), 2 * 6100 ) );
            EngineLoop.SimulatedFrameSeconds = frameSeconds;
            Assert.True( World.Instance.WorldSecondForDateTimePurposes >= 6000 );
            Assert.Equal( offered.Length, continent.AvailableMissions.Count );
            // Replacements keep the count unchanged and avoid every region that held an expired
            // mission, even though the first of those regions may again generate one.
            Assert.DoesNotContain( continent.AvailableMissions, m => offered.Any( o => o.RegionID == m.RegionID ) );
            Assert.True( offered[ 0 ].GetRegion().GetMayGenerateAMissionNow( false, MissionCreationType.WorldMap, false, -1 ) > 0 );
        }
        finally
        {
            EngineLoop.SimulatedFrameSeconds = frameSeconds;
            CloseHint();
            // The main menu is left by the escape route only if it is not already showing.
            if ( !MainMenu.Instance.ShouldBeDrawnNextGUIFrame )
                GameDriver.ReturnToMainMenu();
            GameDriver.ShowOuterMainMenu();
        }
    }
}
