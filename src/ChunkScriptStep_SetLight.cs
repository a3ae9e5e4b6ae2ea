/*
 * Script step that reads an integer amount attribute and, when executed, writes it to the chunk's
 * LightAmountInt; without the attribute Amount stays 0.
 */
using System;
using UnityEngine;
using System.Xml;

public class ChunkScriptStep_SetLight : ChunkScriptStep {

    public int Amount;
    public ChunkScriptStep_SetLight()
    {
    }

    public override void ReadFromNode(Region Region, DungeonMetadata Dungeon, XmlNode Node)
    {
        XmlAttribute amountAttribute = Node.Attributes["amount"];
        if ( amountAttribute != null )
        {
            // Convert.ToInt32 throws on non-numeric text.
            Amount = Convert.ToInt32( amountAttribute.Value );
        }
    }

    protected override void Execute( Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random ) {

        Chunk.LightAmountInt = Amount;

    }
    
}
