/*
 * Plays the game through the driver to check that a first monster kill and a first death each earn
 * an achievement dated today. Each test makes a uniquely named world, brings a Skelebot near the
 * character, and waits for the kill or the death. It then returns to the main menu in a finally
 * block, and only after that reads the date from the achievements window.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class AchievementStatisticsTests
{
    [Fact]
    public void KillingAMonsterEarnsTheFirstKillAchievement()
    {
        GameDriver.Start();
        try
        {
            // The eight-hex-digit suffix from a new Guid gives each run its own world name, so
            // worlds from earlier runs never clash.
            GameDriver.CreateWorld( "Kill" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            TakeFireTouchFromTheCoffer();
            // The monster is brought before the character: meeting one by walking takes unbounded time.
            GameEntity monster = AddEntityBeforeCharacter( GameEntityType.Skelebot );
            // At most 12 casts, each followed by a wait that ends once stamina reaches zero; the
            // assert below, not this loop, decides the result.
            for ( int i = 0; i < 12 && monster.CurrentStamina > 0; i++ )
            {
                CastAt( monster, KeyCode.Alpha1 );
                GameDriver.RunUntil( () => monster.CurrentStamina <= 0, 60 );
            }
            Assert.True( GameDriver.RunUntil( () => monster.SecondsSinceDeathByProcessedByServer >= 0, 120 ) );
        }
        finally
        {
            BackToMainMenu();
        }
        Assert.Equal( DateTime.Now.ToShortDateString(), DateShownInTheAchievementsWindow( AchievementType.KillMonster_1 ) );
    }

    [Fact]
    public void TheCharactersDeathEarnsTheFirstDeathAchievement()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Die" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            GameEntity character = Character;
            // The monster is brought beside the character: meeting one by walking takes unbounded time.
            GameEntity monster = AddEntityBesideCharacter( GameEntityType.Skelebot, -2 );
            GameDriver.RunFrames( 30 );
            Assert.True( WalkUntil( KeyCode.LeftArrow, () => monster.ActorInstanceSubData.PursuingTarget == character, 600 ) );
            // Character stops being the old entity when the character dies, because the game puts
            // a dead-player entity in its place.
            Assert.True( GameDriver.RunUntil( () => Character != character, 120 * 60 ) );
            CloseHint();
        }
        finally
        {
            BackToMainMenu();
        }
        Assert.Equal( DateTime.Now.ToShortDateString(), DateShownInTheAchievementsWindow( AchievementType.Die_1 ) );
    }

    /// <summary>
    /// From the main menu: Achievements, the date in the achievement's row, then OK.
    /// </summary>
    private static string DateShownInTheAchievementsWindow( AchievementType Type )
    {
        GameDriver.Click( MainMenu.Instance, "MainMen_btnAchievements" );
        ZenmevelGrid grid = GameDriver.Controls( AchievementsWindow.Instance ).OfType<ZenmevelGrid>().First();
        // The row is found by the achievement's name in any of its cells; the date is read from
        // its first cell.
        ZenmevelGridRow row = grid.Rows.First( r => r.Cells.Any( cell => cell.Text == Achievement.Achievements[ Type ].Name ) );
        string date = row.Cells[ 0 ].Text;
        GameDriver.Click( AchievementsWindow.Instance, "OK" );
        return date;
    }
}
