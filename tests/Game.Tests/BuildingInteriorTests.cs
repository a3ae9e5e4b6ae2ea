using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class BuildingInteriorTests
{
    [Fact]
    public void TheBossTowerIsEnteredWalkedFromItsAtriumThroughAHallwayIntoARoomAndLeftToTheRegion()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Tower" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            string errors = Path.Combine( GameDriver.AppDataFolder, "UnhandledErrors.txt" );
            long errorsBefore = File.Exists( errors ) ? new FileInfo( errors ).Length : 0;

            // A new continent's missions are Boss Towers: over the world map to one, into its
            // region, through its mission gate (brought to the character) and inward to the tower's
            // chunk.
            Continent continent = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk();
            GameEntityInstancePlayerCharacterSubData player = Character.PlayerCharacterInstanceSubData;
            Assert.True( WalkUntil( KeyCode.D, () => player.IsOnWorldMap_DoNotSetDirectly, 1200 ) );
            Assert.True( GameDriver.RunUntil( () => Game.Instance.QueuedCrossChunkEffects.Count == 0 && Game.Instance.LoadingItems <= 0, 600 ) );
            Mission mission = continent.AvailableMissions.ToArray().FirstOrDefault( Candidate => Candidate.TypeData.Type == MissionType.BossTower && WalkOnWorldMapTo( player, Candidate.GetRegion() ) );
            Assert.NotNull( mission );
            CloseHint();
            InteractUntilInAnotherChunk();
            Character.CurrentChunk.GameEntities.Find( Entity => Entity.TypeData.StaticObjectSubData != null && Entity.TypeData.StaticObjectSubData.IsDoorToMissionArea )
                .SetCurrentLocation( Character.CurrentLocation, CollisionType.WithActor, true );
            GameDriver.RunFrames( 10 );
            InteractUntilInAnotherChunk();
            CrossInwardUntil( Node => Node.NodeType == DungeonNodeType.GroundLevelBossTower );

            // The tower stands on a random spot of a large, uneven chunk, so it is brought to the
            // character; E enters it.
            Chunk outside = Character.CurrentChunk;
            GameEntity tower = outside.GameEntities.Find( Entity => Entity.TypeData.Type == GameEntityType.RareCommodityTower );
            tower.SetCurrentLocation( Character.CurrentLocation, CollisionType.WithActor, true );
            GameDriver.RunFrames( 10 );
            InteractUntilInAnotherChunk();
            DungeonNode atrium = Character.CurrentChunk.Metadata.DungeonNode;
            Assert.Equal( DungeonNodeType.InteriorAtrium, atrium.NodeType );
            Assert.Equal( tower.PrimaryKeyID, atrium.Dungeon.ContainingGameEntityID );

            // A room of the large miscellaneous kind may take its map from the boss rooms, so
            // another room is taken where the tower has one. Each room's monsters fall as if killed
            // before the character crosses it.
            DungeonNode room = atrium.SubChunks.SelectMany( Hallway => Hallway.SubChunks ).OrderBy( Node => Node.NodeType == DungeonNodeType.InteriorLargeRoomsMiscellaneous ).First();
            DefeatTheHostilesOf( Character.CurrentChunk );
            GoThrough( DoorTo( room.ParentNode ) );
            Assert.Equal( DungeonNodeType.InteriorHallway, Character.CurrentChunk.Metadata.DungeonNode.NodeType );
            DefeatTheHostilesOf( Character.CurrentChunk );
            GoThrough( DoorTo( room ) );
            Assert.Same( room, Character.CurrentChunk.Metadata.DungeonNode );

            DefeatTheHostilesOf( Character.CurrentChunk );
            GoThrough( DoorOut( DoorType.IntraDungeon ) );
            Assert.Same( room.ParentNode, Character.CurrentChunk.Metadata.DungeonNode );
            GoThrough( DoorOut( DoorType.IntraDungeon ) );
            Assert.Same( atrium, Character.CurrentChunk.Metadata.DungeonNode );
            GoThrough( DoorOut( DoorType.InterDungeon ) );
            Assert.Equal( outside.ChunkPrimaryKeyID, Character.CurrentChunk.ChunkPrimaryKeyID );
            Assert.Equal( errorsBefore, File.Exists( errors ) ? new FileInfo( errors ).Length : 0 );
        }
        finally
        {
            BackToMainMenu();
        }
    }
}
