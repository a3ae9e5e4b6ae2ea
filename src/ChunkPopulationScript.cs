/*
 * Loads a chunk-population script from XML into an ordered list of steps. It first appends the
 * steps of a shared include loaded under "StepsToPerformBeforeGeneratingEachChunk", then reads the
 * root's columns, rows and steps children. Because the include is added first, its steps always
 * run before this file's own steps.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class ChunkPopulationScript : ChunkScript
{
	public int Columns = 0;
	public int Rows = 0;

	public ChunkPopulationScript(Region Region, DungeonMetadata Dungeon, string Filename, bool OpenImmediately) : base(Region, Dungeon, Filename, OpenImmediately)
	{}
    public ChunkPopulationScript() { }

    protected override void ProcessLoadedXml(Region Region, DungeonMetadata Dungeon, XmlElement Root)
	{
        ChunkScriptInclude foregroundSteps = (ChunkScriptInclude)LoadFromFilename<ChunkScriptInclude>(Region, Dungeon, "", "", "StepsToPerformBeforeGeneratingEachChunk");
        this.Steps.AddRange(foregroundSteps.Steps);

		XmlNode node;
		XmlNodeList mainChildren = Root.ChildNodes;
		for ( int i = 0; i < mainChildren.Count; i++ )
		{
			node = mainChildren[i];
			
			switch ( node.Name )
			{
				case "columns":
					// Convert.ToInt32 throws on non-numeric text, so a malformed columns or rows
					// value aborts the whole load.
					this.Columns = Convert.ToInt32(node.InnerText);
					break;
				case "rows":
					this.Rows = Convert.ToInt32(node.InnerText);
					break;
				case "steps":
					ProcessLoadedSteps( Region, Dungeon, node );
					break;
				// An unknown top-level node is only reported, as an on-screen message and a log
				// line, and loading goes on with the next node.
				default:
					ZenmevelGUIManager.Instance.AddLocalMessage( "Unknown outer node name '" + node.Name + "'", ColorMath.LightRed );
					Debug.Log( "Unknown outer node name '" + node.Name + "'" );
					break;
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

			// XML comments inside a steps block are skipped before ReadStepNode sees them; a step
			// that the reader returns as null is dropped.
			if ((stepNode.NodeType == XmlNodeType.Comment))
			{
				continue;
			}

			step = ChunkScriptStep.ReadStepNode( Region, Dungeon, stepNode, Filename );
			if ( step != null )
				this.Steps.Add( step );
		}
	}
}
