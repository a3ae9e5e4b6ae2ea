/*
 * Walks off the first chunk onto the world map and picks the first available mission that has both
 * reward materials and reward powers and whose region can be walked to. On the region detail
 * window it then checks that the first material icon and the first power icon are drawn side by
 * side on one row. Icons are found by the exact image object they show. Each tooltip is read from
 * ZenmevelGUIManager's private CurrentToolTipText after the mouse has rested over that icon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class MissionRewardIconTests
{
    [Fact]
    public void OnTheWorldMapAMissionsRewardIconsStandSideBySideAndEachShowsItsOwnTooltip()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Rewards" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            GameEntityInstancePlayerCharacterSubData player = Character.PlayerCharacterInstanceSubData;
            Assert.True( WalkUntil( KeyCode.D, () => player.IsOnWorldMap_DoNotSetDirectly, 1200 ) );
            Assert.True( GameDriver.RunUntil( () => Game.Instance.QueuedCrossChunkEffects.Count == 0 && Game.Instance.LoadingItems <= 0, 600 ) );
            Continent continent = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk();
            Mission mission = null;
            // ToArray copies the list before walking. Once a mission is chosen, && stops before
            // WalkOnWorldMapTo, so no further regions are walked to.
            foreach ( Mission candidate in continent.AvailableMissions.ToArray() )
                if ( mission == null && candidate.AdditionalRewardMaterials.Count > 0 && candidate.AdditionalRewardPowers.Count > 0 && WalkOnWorldMapTo( player, candidate.GetRegion() ) )
                    mission = candidate;
            Assert.NotNull( mission );
            CloseHint();

            MaterialTypeData material = MaterialTypeData.Lookup[ (int)mission.AdditionalRewardMaterials[ 0 ].ResourceType ];
            GuardianPowerTypeData power = GuardianPowerTypeData.Lookup[ (int)mission.AdditionalRewardPowers[ 0 ] ];
            ZenmevelLabel materialIcon = null, powerIcon = null;
            Assert.True( GameDriver.RunUntil( () => ( materialIcon = DrawnIcon( material.GetStaticIcon() ) ) != null && ( powerIcon = DrawnIcon( power.Icon ) ) != null, 120 ) );
            Rect first = GameDriver.DrawnBounds( materialIcon ), second = GameDriver.DrawnBounds( powerIcon );
            // The power icon must begin at or right of where the material icon ends.
            Assert.True( second.xMin >= first.xMax, "the power's icon at " + second + " is not beside the material's at " + first );
            // The vertical ranges must overlap, so both icons share a row.
            Assert.True( second.yMin < first.yMax && first.yMin < second.yMax, "the icons at " + first + " and " + second + " are not on one row" );

            // The material tooltip must begin with the material's name and a newline.
            Assert.StartsWith( material.GetMaterialName() + "\n", TooltipOver( first ) );
            Assert.Contains( power.Name, TooltipOver( second ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }

    private static ZenmevelLabel DrawnIcon( IGameImage Image )
    {
        // A label counts only if it is visible, shows the same image object and has been drawn
        // with a width above zero.
        return GameDriver.Controls( RegionDetailWindow.Instance ).OfType<ZenmevelLabel>()
            .FirstOrDefault( Label => Label.IsVisible && Label.Image == Image && GameDriver.DrawnBounds( Label ).width > 0 );
    }

    private static string TooltipOver( Rect Bounds )
    {
        // The mouse is set to the rectangle's centre, with Y counted up from the bottom against
        // Screen.height. For example, a height of 1080 with y 100 and height 40 gives 960.
        Input.SetMousePosition( Bounds.x + Bounds.width / 2, Screen.height - ( Bounds.y + Bounds.height / 2 ) );
        GameDriver.RunFrames( 3 );
        // Three frames let the hover register before the private tooltip field is read.
        return (string)typeof( ZenmevelGUIManager ).GetField( "CurrentToolTipText", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( ZenmevelGUIManager.Instance );
    }
}
