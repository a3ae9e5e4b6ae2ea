/*
 * Script type whose file holds only steps: ProcessLoadedXml sends each steps element to
 * ProcessLoadedSteps and throws on any other child name, and ProcessLoadedSteps reads each
 * non-comment child with ChunkScriptStep.ReadStepNode.
 */
using UnityEngine;
using System.Xml;
using System;


public class ChunkScriptInclude : ChunkScript {
    
    public ChunkScriptInclude( Region Region, DungeonMetadata Dungeon, string Filename, bool OpenImmediately ) : base(Region, Dungeon, Filename, OpenImmediately ) {
    }

    protected override void ProcessLoadedXml( Region Region, DungeonMetadata Dungeon, XmlElement Root )
    {
        foreach ( XmlNode nodeInMainContainer in Root.ChildNodes )
        {
            switch ( nodeInMainContainer.Name )
            {
                case "steps":
                    ProcessLoadedSteps( Region, Dungeon, nodeInMainContainer );
                    break;
                default:
                    throw new Exception( "Unknown node name '" + nodeInMainContainer.Name + "'" );
            }
        }
    }
    
    private void ProcessLoadedSteps( Region Region, DungeonMetadata Dungeon, XmlNode StepNode )
    {
        foreach ( XmlNode childNode in StepNode.ChildNodes )
        {
            // Comment nodes never reach ReadStepNode, and a null step it returns is not added to
            // Steps.
            if ( childNode.NodeType == XmlNodeType.Comment )
                continue;

            ChunkScriptStep step = ChunkScriptStep.ReadStepNode( Region, Dungeon, childNode, Filename );
            if ( step != null )
                Steps.Add( step );
        }
    }
}
