using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class RescueMissionTests
{
    [Fact]
    public void AnImprisonedNPCFoundByScanningForSurvivorsIsRescuedAndJoinsTheSettlement()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Rescue" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ), GameStartType.SkipIntroMission );
            CloseHint();
            Continent continent = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk();
            MacrogameLocation settlement = continent.GetSettlement();
            CityManagementSubData city = settlement.CitySubData;
            // World generation may have given the settlement's region a mission of its own.
            continent.AvailableMissions.RemoveAll( Other => Other.RegionID == Character.CurrentChunk.Region.RegionPrimaryKeyID );
            // Scan For Survivors needs a tier-3 healer (Apothekinesis, with a residential tower and
            // an apothekinesis tower in the settlement), its scroll and 100 white shards: all far
            // into a game, so the settlement is given them.
            World.Instance.FindDescriptorForNPC( settlement.ResidentNPCIDs[ 0 ] ).GuardianPowerProfessionType = GuardianPowerProfessionType.Apothekinesis;
            city.AddObject( CityStructure.CreateBrandNew( CityStructureType.ResidentialAndStorageTower ) );
            city.AddObject( CityStructure.CreateBrandNew( CityStructureType.ApothekinesisTower ) );
            city.AddToStockpile( GuardianPowerType.ScanForSurvivors, 1 );
            city.AddToStockpile( MaterialType.ConsciousnessShardWhite, 100 );

            // On the world map, over the settlement's region, the scroll is used from the
            // settlement's scrolls; it puts a rescue mission (interior or underground) there.
            GameEntityInstancePlayerCharacterSubData player = Character.PlayerCharacterInstanceSubData;
            Chunk home = Character.CurrentChunk;
            Assert.True( WalkUntil( home.Metadata.IsWorldMapOnLeft ? KeyCode.LeftArrow : KeyCode.RightArrow, () => player.IsOnWorldMap_DoNotSetDirectly, 2400 ) );
            Assert.True( GameDriver.RunUntil( () => Game.Instance.QueuedCrossChunkEffects.Count == 0 && Game.Instance.LoadingItems <= 0, 600 ) );
            OpenReferenceSection( ReferenceMenu.ReferenceSection.ContinentStatus );
            GameDriver.Click( ButtonStartingWith( ReferenceMenu.Instance, "Ref_GuardianPowerScrolls_Name" ) );
            CloseHint();
            string scan = GuardianPowerTypeData.Lookup[ (int)GuardianPowerType.ScanForSurvivors ].Name;
            GameDriver.Click( GameDriver.Controls( GuardianPowerInterface.Instance ).OfType<ZenmevelCraftingButton>().First( b => b.IsVisible && b.MainText.StartsWith( scan ) ) );
            GameDriver.RunFrames( 5 );
            GameDriver.Click( ConfirmPopup.Instance, "GuardianPowerInterface_UseThisPower" );
            Region region = World.Instance.FindRegionAtWorldMapLocation( player.WorldMapLocationSim );
            Assert.True( GameDriver.RunUntil( () => region.GetAvailableNonSecretMission() != null, 120 ) );
            Mission mission = region.GetAvailableNonSecretMission();
            Assert.True( mission.TypeData.CanSeedAsRescueMission );
            GameDriver.Click( GuardianPowerInterface.Instance, "GuardianPowerInterface_btnClose" );
            if ( ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame )
                GameDriver.PressKey( KeyCode.V );

            // Into the region and through its mission gate (brought to the character, as its spot
            // is random) to the staging area; from there by its door into the rescue room.
            InteractUntilInAnotherChunk();
            Assert.False( player.IsOnWorldMap_DoNotSetDirectly );
            Assert.Equal( home.ChunkPrimaryKeyID, Character.CurrentChunk.ChunkPrimaryKeyID );
            home = Character.CurrentChunk;
            Chunk staging = EnterStagingAreaByTheGate( mission );
            GoThroughTheDoorInward();
            Chunk room = Character.CurrentChunk;
            Assert.True( room.Metadata.DungeonNode.GetIsNPCRescueMissionNode() );
            GameEntity npc = World.Instance.FindDescriptorForNPC( mission.RescuableNPCID ).Entity;
            Assert.Same( room, npc.CurrentChunk );
            GameEntity cameInBy = room.GameEntities.Find( Entity => Entity.TypeData.StaticObjectSubData != null && Entity.TypeData.StaticObjectSubData.IsInteriorSideEntrance );

            // The prisoner is held at the far end of the room, hundreds of tiles of random layout
            // away; E there begins the rescue.
            BeginTheRescueOf( npc );
            Assert.True( room.CalculateAreAllDoorsLocked() );
            Assert.Contains( mission, continent.AvailableMissions );
            Assert.DoesNotContain( npc.PrimaryKeyID, settlement.ResidentNPCIDs );

            // The mission is won once the room holds no hostiles. Its nests and monsters (a hundred
            // and more) fall as if killed: fighting them all down takes far longer than a test may.
            DefeatTheHostilesOf( room );
            Assert.True( GameDriver.RunUntil( () => !continent.AvailableMissions.Contains( mission ), 600 ) );
            Assert.Contains( continent.ContinentEvents, Event => Event.TypeData.Type == ContinentEventType.GuardianPowerMissionComplete );
            Assert.Contains( npc.PrimaryKeyID, settlement.ResidentNPCIDs );
            Assert.Equal( home.ChunkPrimaryKeyID, World.Instance.FindDescriptorForNPC( npc.PrimaryKeyID ).ChunkID );

            // Out by the door it came in by (brought back to it from the prisoner's end of the room),
            // no longer locked, and the staging area's mission exit: home, whose NPC list now shows
            // the rescued NPC.
            Character.SetCurrentLocation( cameInBy.CurrentLocation, CollisionType.WithActor, true );
            InteractUntilInAnotherChunk();
            Assert.Same( staging, Character.CurrentChunk );
            GoThrough( staging.GameEntities.Find( Entity => Entity.TypeData.StaticObjectSubData != null && Entity.TypeData.StaticObjectSubData.IsMissionExit ) );
            Assert.Equal( home.ChunkPrimaryKeyID, Character.CurrentChunk.ChunkPrimaryKeyID );

            OpenReferenceSection( ReferenceMenu.ReferenceSection.ContinentStatus );
            GameDriver.Click( ButtonStartingWith( ReferenceMenu.Instance, "Ref_NPCsInSettlement_Name" ) );
            Assert.True( ViewCityNPCsWindow.Instance.ShouldBeDrawnNextGUIFrame );
            Assert.True( GameDriver.RunUntil( () => GameDriver.Controls( ViewCityNPCsWindow.Instance ).OfType<ZenmevelCraftingButton>()
                .Any( b => b.IsVisible && b.MainText.StartsWith( npc.GetEffectiveEntityName() + "\n" ) ), 60 ) );
            GameDriver.Click( ViewCityNPCsWindow.Instance, "ViewCityNPCsWindow_btnClose" );
        }
        finally
        {
            BackToMainMenu();
        }
    }
}
