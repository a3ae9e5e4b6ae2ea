/*
 * Seeds entities onto the tiles of a chunk that are marked as entity seed surfaces. ReadFromNode
 * stores the raw entity_types text and an optional extra range. The first Execute parses that text
 * into possibilities for the chunk's effective tier and adds their count to the range. Each seed
 * tile then rolls once in that range, and only a roll that lands on a possibility draws a type.
 * The drawn type is placed if the chunk accepts a new entity at the tile's seed spot.
 */
using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Chunkscript step: Seed random trees
/// </summary>
public class ChunkScriptStep_SeedRandomTrees : ChunkScriptStep {
    private string entityTypesToParse;
    private List<ChunkScriptEntityPossibility> EntityPossibilities = null;

    private int RandomMaxRange = 0;

    public ChunkScriptStep_SeedRandomTrees() {
    }

    public override void ReadFromNode( Region Region, DungeonMetadata Dungeon, XmlNode Node ) {
        this.EntityPossibilities = new List<ChunkScriptEntityPossibility>();
        // entity_types is required, because its Value is read with no check for a missing
        // attribute.
        this.entityTypesToParse = Node.Attributes[ "entity_types" ].Value;
        XmlAttribute tempAttribute = Node.Attributes[ "random_added_range" ];
        if ( tempAttribute != null )
            this.RandomMaxRange += Convert.ToInt32( tempAttribute.Value );
    }

    protected override void Execute( Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random ) {
        CollisionProfile forestCollisionType = GameEntityTypeData.Lookup[ (int) GameEntityType.Cedar ].CollisionProfile;
        // Parsing waits until Execute because it needs the chunk's tier. The empty-list check
        // makes it happen once, unless parsing yields nothing, in which case it runs again on the
        // next Execute.
        if ( this.EntityPossibilities != null && this.EntityPossibilities.Count == 0 ) {
            ChunkScript.ParseCommaDelimitedStringIntoEntityPossibilitiesList( this.entityTypesToParse, this.EntityPossibilities, Chunk.GetEffectiveChunkTier() );
            this.RandomMaxRange += this.EntityPossibilities.Count;
        }

        for ( int y = 0; y < Chunk.CurrentHeightInTiles; y++ ) {
            for ( int x = 0; x < Chunk.CurrentWidthInTiles; x++ ) {
                Tile thisTile = Chunk.Tiles[ y ][ x ];

                if ( thisTile.BehaviorType != TileBehaviorType.EntitySeedSurfaceAny &&
                     thisTile.BehaviorType != TileBehaviorType.EntitySeedSurfaceNonInteractiveOnly )
                    continue;//not a spot for trees          

                // Rolls at or above the possibility count leave the tile empty, so
                // random_added_range sets how sparse the seeding is. For example, with 4
                // possibilities and 6 added, every roll from 4 up is a miss.
                int roll = Random.Next( 0, this.RandomMaxRange );
                if ( roll >= this.EntityPossibilities.Count )
                    continue; //a no result
                GameEntityType theType = this.EntityPossibilities[ roll ].DrawTypeOutOfBag( Context, Random );
                if ( theType == GameEntityType.None )
                    continue; //another kind of no result


                GameEntityTypeData typeData = GameEntityTypeData.Lookup[ (int) theType ];
                // Only types drawn nearer than trees are blocked from staging areas; trees
                // themselves still go in.
                if ( typeData.EntityDrawDepth > GameEntityDepth.DeepBackground1 && Chunk.Metadata != null && Chunk.Metadata.DungeonNode.GetIsMissionStagingAreaNode() )
                    continue; //nothing tall can go into a staging area chunk

                ZenmevelPoint trueCentralSeedSpot = thisTile.CalculateEntityLowerCentralSeedSpot( 1 );
                // The chunk must still accept the entity at this spot without overlapping the
                // world, so crowded seed tiles stay empty.
                if ( Chunk.GetIsValidLocationForNewEntity( typeData, trueCentralSeedSpot, true, CollisionType.WithWorldNoOverlap ) ) {
                    Chunk.ResultGenerationOnly_AddNewEntity( theType, trueCentralSeedSpot, 1f, Random );
                }
            }
        }
    }
}
