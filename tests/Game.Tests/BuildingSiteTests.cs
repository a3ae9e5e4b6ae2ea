using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class BuildingSiteTests
{
    [Fact]
    public void ConfirmingAtABuildingSiteBuildsItsBuildingWhereTheSiteStood()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Site" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ), GameStartType.SkipIntroMission );
            CloseHint();
            // The code places a wind shelter site only in the chunk of a wind shelter mission, which a
            // guardian power of a tier 3 settler makes; one is placed the way that chunk places it, in
            // the open settlement chunk the skip-intro start begins in.
            Chunk chunk = Character.CurrentChunk;
            ZenmevelPoint spot = chunk.GetRandomLocationForNewEntityOfType( GameEntityType.PotentialWindShelterSite, FindLocationType.NonBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 500, true, SortMethod.Random, Override.None, Configuration.PermanentRandom );
            GameEntity site = chunk.ResultGenerationOnly_AddNewEntity( GameEntityType.PotentialWindShelterSite, spot, 1f, Configuration.PermanentRandom );
            Assert.True( WalkOnto( site, 2400 ) );

            Interact();
            Assert.True( GameDriver.RunUntil( () => site.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ), 60 ) );
            GameEntity shelter = chunk.GameEntities.Single( Entity => Entity.TypeData.Type == GameEntityType.WindShelter );
            Assert.Equal( site.CurrentLocation, shelter.CurrentLocation );
        }
        finally
        {
            BackToMainMenu();
        }
    }
}
