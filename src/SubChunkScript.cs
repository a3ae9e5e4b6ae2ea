/*
 * Loads a sub-chunk script whose XML root may contain only steps elements. Each child of those
 * elements is read as a step and added in document order. Any other root child name throws, which
 * stops the load.
 */
using System;
using System.Xml;
using UnityEngine;

public class SubChunkScript : ChunkScript
{
    public SubChunkScript(Region Region, DungeonMetadata Dungeon, string Filename, bool OpenImmediately) : base(Region, Dungeon, Filename, OpenImmediately)
	{}

	protected override void ProcessLoadedXml(Region Region, DungeonMetadata Dungeon, XmlElement Root)
	{
		XmlNode node;
		XmlNodeList mainChildren = Root.ChildNodes;
		for ( int i = 0; i < mainChildren.Count; i++ )
		{
			node = mainChildren[i];
			
			switch ( node.Name )
			{
				case "steps":
					ProcessLoadedSteps( Region, Dungeon, node );
					break;
				default:
					throw new Exception( "Unknown node name '" + node.Name + "'" );
			}
		}
	}
	private void ProcessLoadedSteps( Region Region, DungeonMetadata Dungeon, XmlNode StepNode )
	{
		XmlNode stepNode;
		XmlNodeList steps = StepNode.ChildNodes;
		ChunkScriptStep step;
		for ( int i = 0; i < steps.Count; i++ )
		{
			stepNode = steps[i];

			// XML comment nodes are not filtered here, so they are passed to ReadStepNode as well;
			// a step returned as null is dropped.
			step = ChunkScriptStep.ReadStepNode( Region, Dungeon, stepNode, Filename );
			if ( step != null )
				this.Steps.Add( step );
		}
	}
}
