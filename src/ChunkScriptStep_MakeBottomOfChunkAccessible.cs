/*
 * A chunk-script step with no settings to read; running it only calls the chunk's own
 * MakeBottomOfChunkAccessible, so all the work lives in Chunk.
 */
using System;
using System.Xml;

/// <summary>
/// Chunkscript step: make bottom of chunk accessible
/// </summary>
public class ChunkScriptStep_MakeBottomOfChunkAccessible : ChunkScriptStep {
    public ChunkScriptStep_MakeBottomOfChunkAccessible() {
    }

    public override void ReadFromNode( Region Region, DungeonMetadata Dungeon, XmlNode Node ) {
    }

    protected override void Execute( Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random ) {
        Chunk.MakeBottomOfChunkAccessible();
    }
}
