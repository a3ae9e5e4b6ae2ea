/*
 * Drives menus and windows with real clicks and key presses in created worlds. It covers
 * achievements after visiting a settlement, saving on quit and loading again, exit to desktop,
 * chat, the reference and mysteries menus, and the difficulty shrine. Saved-world checks create a
 * world, leave it, reopen it with LoadWorld and compare the state. WalkUntil steers the character
 * toward an entity, Field reads a private control by reflection, and ButtonStartingWith and
 * Section find visible buttons by the start of their text after letting the window draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class MenuTests
{
    [Fact]
    public void VisitingTheSettlementShowsAsEarnedInTheAchievementsWindow()
    {
        GameDriver.Start();
        try
        {
            // SkipIntroMission starts the character in the settlement, and that visit is what
            // earns the achievement checked below.
            GameDriver.CreateWorld( "Visit", GameStartType.SkipIntroMission );
            Assert.Equal( DungeonNodeType.GroundLevelSettlement, Character.CurrentChunk.Metadata.DungeonNode.NodeType );
        }
        finally
        {
            // A popup may still be open at this point, and it is closed first so ReturnToMainMenu
            // can work.
            if ( Popup.Instance.ShouldBeDrawnNextGUIFrame )
                GameDriver.Click( Popup.Instance, "OK" );
            GameDriver.ReturnToMainMenu();
        }
        // The achievements window is opened from the main menu after the world has been left, so
        // the earned state must outlast the world session.
        GameDriver.Click( MainMenu.Instance, "MainMen_btnAchievements" );
        ZenmevelGrid grid = GameDriver.Controls( AchievementsWindow.Instance ).OfType<ZenmevelGrid>().First();
        // The row is found by the achievement's name in any cell, and its first cell must hold
        // today's short date.
        ZenmevelGridRow row = grid.Rows.First( r => r.Cells.Any( cell => cell.Text == Achievement.Achievements[ AchievementType.VisitASettlement ].Name ) );
        Assert.Equal( DateTime.Now.ToShortDateString(), row.Cells[ 0 ].Text );
        GameDriver.Click( AchievementsWindow.Instance, "OK" );
        Assert.True( GameDriver.RunUntil( () => MainMenu.Instance.ShouldBeDrawnNextGUIFrame, 60 ) );
    }

    [Fact]
    public void QuittingToTheMainMenuSavesTheWorldAndLoadWorldBringsItBack()
    {
        GameDriver.Start();
        GameDriver.CreateWorld( "Menus Save" );
        int startX = Character.CurrentLocation.X;
        Input.PressKey( KeyCode.A );
        GameDriver.RunFrames( 30 );
        Input.ReleaseKey( KeyCode.A );
        GameDriver.RunFrames( 60 );
        int movedX = Character.CurrentLocation.X;
        // Holding A for 30 frames and then settling for 60 must lower X by more than 50, so the
        // saved position is clearly not the start.
        Assert.True( movedX < startX - 50 );
        GameDriver.ReturnToMainMenu();
        Assert.Equal( RunStatus.GameStart, Game.Instance.RunStatus );

        // The reloaded X matches movedX only if quitting saved the moved position.
        LoadWorld( "Menus Save" );
        try
        {
            Assert.Equal( movedX, Character.CurrentLocation.X );
        }
        finally
        {
            GameDriver.ReturnToMainMenu();
        }
    }

    [Fact]
    public void ExitToTheDesktopAsksTheProgramToQuit()
    {
        GameDriver.Start();
        GameDriver.CreateWorld( "Menus Exit" );
        try
        {
            GameDriver.PressKey( KeyCode.Escape );
            GameDriver.Click( EscapeMenu.Instance, "EscapeMen_btnExit" );
            GameDriver.Click( EscapeMenu.Instance, "EscapeMen_System_ExitToOS" );
            GameDriver.Click( ConfirmPopup.Instance, "ReallyExitYes" );
            // Exiting only sets Application.QuitRequested, which the test polls.
            Assert.True( GameDriver.RunUntil( () => Application.QuitRequested, 60 ) );
        }
        finally
        {
            // The flag is cleared, so no later test sees a pending quit.
            Application.QuitRequested = false;
            GameDriver.ReturnToMainMenu();
        }
    }

    [Fact]
    public void AChatLineShowsInTheMessages()
    {
        GameDriver.Start();
        GameDriver.CreateWorld( "Menus Chat" );
        try
        {
            GameDriver.PressKey( KeyCode.T );
            Assert.True( GameDriver.RunUntil( () => ChatPopup.Instance.ShouldBeDrawnNextGUIFrame, 30 ) );
            // 30 frames pass with the chat popup open before typing starts.
            GameDriver.RunFrames( 30 );
            GameDriver.TypeText( "hello over there" );
            GameDriver.PressKey( KeyCode.Return );
            // Return both sends the line and closes the popup.
            Assert.False( ChatPopup.Instance.ShouldBeDrawnNextGUIFrame );
            GameDriver.RunFrames( 5 );
            IEnumerable<TextLine> lines = GameDriver.Controls( MessagesWindow.Instance ).OfType<ZenmevelButtonTextlineSet>().SelectMany( set => set.GetItems() );
            // EndsWith lets the drawn line carry anything in front of the typed text.
            Assert.Contains( lines, line => line.DrawnText.EndsWith( "hello over there" ) );
        }
        finally
        {
            GameDriver.ReturnToMainMenu();
        }
    }

    [Fact]
    public void TheReferenceListsItsTipsAndTheMysteries()
    {
        GameDriver.Start();
        GameDriver.CreateWorld( "Menus Reference" );
        try
        {
            GameDriver.PressKey( KeyCode.Escape );
            GameDriver.Click( EscapeMenu.Instance, "EscapeMen_btnReference" );
            Assert.True( ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame );
            GameDriver.Click( Section( ReferenceMenu.ReferenceSection.GiantEncyclopedia ) );
            GameDriver.Click( Section( ReferenceMenu.ReferenceSection.TipsAndAdvice ) );
            GameDriver.Click( Section( ReferenceMenu.ReferenceSection.Tips_Environ ) );
            GameDriver.Click( ButtonStartingWith( ReferenceMenu.Instance, "Storms" ) );
            Assert.Contains( GameDriver.Controls( Popup.Instance ).OfType<ZenmevelLabel>(), label => label.GetText().Contains( "windstorm" ) );
            GameDriver.Click( Popup.Instance, "OK" );

            GameDriver.Click( ReferenceMenu.Instance, "ReferenceMen_btnUpLevel" );
            // Two steps up from the environment tips lead back to the level where the mysteries
            // entry is listed.
            GameDriver.Click( ReferenceMenu.Instance, "ReferenceMen_btnUpLevel" );
            // The mysteries entry is matched by its localized name, so the check does not depend
            // on the language.
            GameDriver.Click( ButtonStartingWith( ReferenceMenu.Instance, Language.Current.GetValue( "Ref_Mysteries_Name" ) ) );
            Assert.True( MysteryTypeMenu.Instance.ShouldBeDrawnNextGUIFrame );
            Assert.NotNull( ButtonStartingWith( MysteryTypeMenu.Instance, Mystery.Lookup[ (int)MysteryType.Glyphs ].MysteryTypeName ) );
            GameDriver.Click( ButtonStartingWith( MysteryTypeMenu.Instance, Mystery.Lookup[ (int)MysteryType.WindBasics ].MysteryTypeName ) );
            // A mystery not yet unlocked still opens, and it shows the "not yet unlocked" text.
            Assert.NotNull( ButtonStartingWith( MysteryTypeMenu.Instance, Language.Current.GetValue( "MysteryNotYetUnlocked1" ) ) );
            GameDriver.Click( MysteryTypeMenu.Instance, "CraftingMen_btnClose" );
            Assert.False( MysteryTypeMenu.Instance.ShouldBeDrawnNextGUIFrame );
        }
        finally
        {
            GameDriver.ReturnToMainMenu();
        }
    }

    [Fact]
    public void TheDifficultyShrineChangesTheDifficultyAndTheChangeIsKept()
    {
        GameDriver.Start();
        GameDriver.CreateWorld( "Menus Difficulty" );
        try
        {
            Assert.Equal( CombatDifficultyLevel.d3_Adept, World.Instance.CombatDifficulty );
            GameEntity shrine = Character.CurrentChunk.GameEntities.First( entity => entity.TypeData.Type == GameEntityType.DifficultyShrine );
            // The walk ends when the character touches something that offers the change-difficulty
            // interface, which is the shrine.
            Assert.True( WalkUntil( shrine, () => Character.GetCollidingEntityWithInteractionPossibility( PlayerInteractionInterfaceType.ChangeDifficultyInterface ) != null ) );
            GameDriver.PressKey( KeyCode.E );
            Assert.True( ChangeDifficultyInterface.Instance.ShouldBeDrawnNextGUIFrame );
            // Picks entry 4 of the private dropdown, which the next assertion expects to be
            // d5_Hero.
            GameDriver.Choose( Field<AbstractZenmevelControl>( ChangeDifficultyInterface.Instance, "combatDifficultyLevelDropdown" ), 4 );
            GameDriver.Click( ChangeDifficultyInterface.Instance, "Save" );
            Assert.True( GameDriver.RunUntil( () => World.Instance.CombatDifficulty == CombatDifficultyLevel.d5_Hero, 60 ) );
        }
        finally
        {
            GameDriver.ReturnToMainMenu();
        }
        // On the main menu the difficulty reads Adept again, so d5_Hero after loading must come
        // from the saved world.
        Assert.Equal( CombatDifficultyLevel.d3_Adept, World.Instance.CombatDifficulty );

        LoadWorld( "Menus Difficulty" );
        try
        {
            Assert.Equal( CombatDifficultyLevel.d5_Hero, World.Instance.CombatDifficulty );
        }
        finally
        {
            GameDriver.ReturnToMainMenu();
        }
    }

    /// <summary>
    /// Walks the character toward Target, jumping while far from it or stuck, until Reached.
    /// </summary>
    private static bool WalkUntil( GameEntity Target, Func<bool> Reached )
    {
        // lastX starts at int.MinValue, so the first round never counts as stuck.
        int lastX = int.MinValue;
        for ( int i = 0; i < 100 && !Reached(); i++ )
        {
            KeyCode toward = Target.CurrentLocation.X < Character.CurrentLocation.X ? KeyCode.A : KeyCode.D;
            // A jump is added while more than 300 units away or when X has not changed since the
            // last round. For example, a target at X 1000 and the character at 500 gives D and a
            // jump.
            bool jump = Math.Abs( Target.CurrentLocation.X - Character.CurrentLocation.X ) > 300 || Character.CurrentLocation.X == lastX;
            lastX = Character.CurrentLocation.X;
            // Each round holds the direction, may hold Space, runs until Reached or 20, releases
            // Space, runs again and releases the direction. There are at most 100 rounds.
            Input.PressKey( toward );
            if ( jump )
                Input.PressKey( KeyCode.Space );
            GameDriver.RunUntil( Reached, 20 );
            Input.ReleaseKey( KeyCode.Space );
            GameDriver.RunUntil( Reached, 20 );
            Input.ReleaseKey( toward );
        }
        // Ten settle frames run before the final check, so Reached reflects the state after the
        // keys are up.
        GameDriver.RunFrames( 10 );
        return Reached();
    }

    private static void LoadWorld( string Name )
    {
        GameDriver.OpenSinglePlayerMenu();
        GameDriver.Click( MainMenu.Instance, "MainMen_btnLoadWorld" );
        GameDriver.Click( GameDriver.FindWorldButton( Name ) );
        // When loading asks about backing up the world, the answer is no.
        if ( ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame )
            GameDriver.Click( ConfirmPopup.Instance, "BackUpWorldNo" );
        Assert.True( GameDriver.RunUntil( GameDriver.IsInChunk, 3000 ) );
    }

    private static T Field<T>( object Owner, string Name )
    {
        // Reads a non-public instance field by name. A wrong name makes GetField return null,
        // which then throws.
        return (T)Owner.GetType().GetField( Name, BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( Owner );
    }

    private static ZenmevelButton ButtonStartingWith( AbstractZenmevelWindow Window, string Text )
    {
        // Five frames are run first, so the window's buttons are drawn before searching. The
        // result is the first visible match, or null.
        GameDriver.RunFrames( 5 );
        return GameDriver.Controls( Window ).OfType<ZenmevelButton>().FirstOrDefault( button => button.IsVisible && button.GetText().StartsWith( Text ) );
    }

    private static ZenmevelButton Section( ReferenceMenu.ReferenceSection Section )
    {
        // The section's title is looked up by its enum value as an index into
        // ReferenceSectionData.Lookup.
        return ButtonStartingWith( ReferenceMenu.Instance, ReferenceMenu.ReferenceSectionData.Lookup[ (int)Section ].SectionTitle );
    }
}
