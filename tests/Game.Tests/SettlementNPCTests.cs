using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class SettlementNPCTests
{
    /// <summary>
    /// The NPC's own button in the settlement's NPC list: the window lays its buttons out in the
    /// order of its list of NPCs, and all three residents fit on its first page.
    /// </summary>
    private static ZenmevelCraftingButton NPCButton( NPCStateDescriptor NPC )
    {
        List<ZenmevelCraftingButton> buttons = (List<ZenmevelCraftingButton>)typeof( ViewCityNPCsWindow ).GetField( "referenceItems", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( ViewCityNPCsWindow.Instance );
        int index = ViewCityNPCsWindow.Instance.npcsList.IndexOf( NPC );
        return index >= 0 && index < buttons.Count ? buttons[ index ] : null;
    }

    /// <summary>
    /// Right-clicks the NPC's button in the settlement's NPC list, types the new name over the one
    /// shown and confirms. The button is found by the NPC, not by its name, as two residents can
    /// bear the same name.
    /// </summary>
    private static void RenameNPC( NPCStateDescriptor NPC, string NewName )
    {
        string oldName = NPC.Entity.GetEffectiveEntityName();
        ZenmevelCraftingButton button = null;
        GameDriver.RunUntil( () => ( button = NPCButton( NPC ) ) != null && button.IsVisible && button.MainText.Split( '\n' )[ 0 ] == oldName
            && GameDriver.DrawnBounds( button ).width > 0, 60 );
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
        for ( int i = oldName.Length; i > 0; i-- )
            GameDriver.PressKey( KeyCode.Backspace );
        GameDriver.TypeText( NewName );
        GameDriver.Click( RenameNPCWindow.Instance, "RenameNPCWindow_Confirm" );
        Assert.False( RenameNPCWindow.Instance.ShouldBeDrawnNextGUIFrame );
    }

    /// <summary>
    /// The name on each NPC button shown, one for each button (the window's controls hold each
    /// button twice), so that a name two residents bear is listed twice: the names are drawn from
    /// ten first and ten last names.
    /// </summary>
    private static List<string> ListedNPCNames()
    {
        return GameDriver.Controls( ViewCityNPCsWindow.Instance ).OfType<ZenmevelCraftingButton>().Where( Button => Button.IsVisible ).Distinct()
            .Select( Button => Button.MainText.Split( '\n' )[ 0 ] ).ToList();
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
            RenameNPC( npc, "Mira" );
            Assert.True( GameDriver.RunUntil( () => npc.Entity.GetEffectiveEntityName() == "Mira", 60 ) );
            Assert.Contains( "Mira", ListedNPCNames() );

            // The window has no check of its own for an empty name: it clears the nickname, and the NPC is called by its own name again.
            RenameNPC( npc, "" );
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
