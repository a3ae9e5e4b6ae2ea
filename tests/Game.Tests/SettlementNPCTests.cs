using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class SettlementNPCTests
{
    /// <summary>
    /// Right-clicks the NPC's button in the settlement's NPC list, types the name over the one shown and confirms.
    /// </summary>
    private static void RenameNPC( string OldName, string NewName )
    {
        ZenmevelCraftingButton button = null;
        GameDriver.RunUntil( () => ( button = GameDriver.Controls( ViewCityNPCsWindow.Instance ).OfType<ZenmevelCraftingButton>()
            .FirstOrDefault( b => b.IsVisible && b.MainText.StartsWith( OldName + "\n" ) && GameDriver.DrawnBounds( b ).width > 0 ) ) != null, 60 );
        Assert.NotNull( button );
        Rect bounds = GameDriver.DrawnBounds( button );
        Input.SetMousePosition( bounds.x + bounds.width / 2, Screen.height - ( bounds.y + bounds.height / 2 ) );
        GameDriver.RunFrames( 1 );
        Input.PressMouseButton( 1 );
        GameDriver.RunFrames( 1 );
        Input.ReleaseMouseButton( 1 );
        GameDriver.RunFrames( 3 );
        Assert.True( RenameNPCWindow.Instance.ShouldBeDrawnNextGUIFrame );
        GameDriver.Click( GameDriver.Controls( RenameNPCWindow.Instance ).OfType<ZenmevelTextbox>().First() );
        for ( int i = OldName.Length; i > 0; i-- )
            GameDriver.PressKey( KeyCode.Backspace );
        GameDriver.TypeText( NewName );
        GameDriver.Click( RenameNPCWindow.Instance, "RenameNPCWindow_Confirm" );
        Assert.False( RenameNPCWindow.Instance.ShouldBeDrawnNextGUIFrame );
    }

    private static List<string> ListedNPCNames()
    {
        return GameDriver.Controls( ViewCityNPCsWindow.Instance ).OfType<ZenmevelCraftingButton>().Where( b => b.IsVisible )
            .Select( b => b.MainText.Split( '\n' )[ 0 ] ).Distinct().ToList();
    }

    [Fact]
    public void ASkipIntroSettlementListsItsResidentNPCsAndOneIsRenamedAndGivenBackItsNameByAnEmptyOne()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "NPCs1", GameStartType.SkipIntroMission );
            if ( Popup.Instance.ShouldBeDrawnNextGUIFrame )
                GameDriver.Click( Popup.Instance, "OK" );
            MacrogameLocation settlement = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk().GetSettlement();
            Assert.Equal( 3, settlement.ResidentNPCIDs.Count );

            OpenReferenceSection( ReferenceMenu.ReferenceSection.ContinentStatus );
            GameDriver.Click( ButtonStartingWithText( ReferenceMenu.Instance, Language.Current.GetValue( "Ref_NPCsInSettlement_Name" ) ) );
            Assert.True( ViewCityNPCsWindow.Instance.ShouldBeDrawnNextGUIFrame );
            List<string> names = ListedNPCNames();
            Assert.Equal( 3, names.Count );

            NPCStateDescriptor npc = World.Instance.FindDescriptorForNPC( settlement.ResidentNPCIDs[ 0 ] );
            string bornName = npc.Entity.GetEffectiveEntityName();
            Assert.Contains( bornName, names );
            RenameNPC( bornName, "Mira" );
            Assert.True( GameDriver.RunUntil( () => npc.Entity.GetEffectiveEntityName() == "Mira", 60 ) );
            Assert.Contains( "Mira", ListedNPCNames() );

            // The window has no check of its own for an empty name: it clears the nickname, and the NPC is called by its own name again.
            RenameNPC( "Mira", "" );
            Assert.True( GameDriver.RunUntil( () => npc.Entity.GetEffectiveEntityName() == bornName, 60 ) );
            Assert.Contains( bornName, ListedNPCNames() );
            GameDriver.Click( ViewCityNPCsWindow.Instance, "ViewCityNPCsWindow_btnClose" );
        }
        finally
        {
            BackToMainMenu();
        }
    }
}
