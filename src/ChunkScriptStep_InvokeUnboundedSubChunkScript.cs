/*
 * Picks sub-scripts at random from XML files in a folder and runs them against a chunk, grouping
 * the runs into batches that share a starting point. ReadFromNode works out the folder and reads
 * the counts and node-type filters from attributes. The first Execute call loads the candidate
 * scripts and keeps them for every later call. Execute then decides how many scripts to run and
 * how often each runs, and hands each run to ExecuteScript, which passes the batch's top-left
 * point back by ref.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using UnityEngine.SceneManagement;

public class ChunkScriptStep_InvokeUnboundedSubChunkScript : ChunkScriptStep
{
	private int MinimumNumberToExecute = 1;
	private int MaximumNumberToExecute = 1;
	private int BatchSize = 1;
	private int MinimumNumberOfTimesToExecuteEach = 1;
	private int MaximumNumberOfTimesToExecuteEach = 1;
	/// <summary>
	/// Stays null until the first Execute fills it, then is kept for the life of the step, so the
	/// folder is read only once.
	/// </summary>
	private List<SubChunkScript> PossibleSubScripts = null;
	/// <summary>
	/// Cleared and refilled on each Execute; choices are made with replacement, so it can hold the
	/// same script more than once.
	/// </summary>
	private List<SubChunkScript> ChosenSubScripts = new List<SubChunkScript>();
	private List<DungeonNodeType> RestrictedToDungeonNodeTypes = null;
	private List<DungeonNodeType> AnyButDungeonNodeTypes = null;
	
	private String folderToLoadFrom = "";
	private String overridingfilename = "";
	
	public ChunkScriptStep_InvokeUnboundedSubChunkScript() : base()
	{
		
	}
	
	public override void ReadFromNode(Region Region, DungeonMetadata Dungeon, XmlNode Node)
	{
		String categoryName = Node.Attributes["category"] == null ? "" : Node.Attributes["category"].Value;
		
		// Later attributes win: with region A and interior B the folder becomes
		// Logic/Interiors/B/, because the interior check runs last.
		folderToLoadFrom = "Logic/IntraChunk/";
		XmlAttribute RegionAttr = Node.Attributes["region"];
		if (RegionAttr != null)
			folderToLoadFrom = "Logic/Regions/"+RegionAttr.Value+"/";
		RegionAttr = Node.Attributes["underground"];
		if (RegionAttr != null)
			folderToLoadFrom = "Logic/Undergrounds/" + RegionAttr.Value + "/";
		RegionAttr = Node.Attributes["interiorobjects"];
		if (RegionAttr != null)
			folderToLoadFrom = "Logic/InteriorObjects/" + RegionAttr.Value + "/";
		RegionAttr = Node.Attributes["interior"];
		if (RegionAttr != null)
			folderToLoadFrom = "Logic/Interiors/" + RegionAttr.Value + "/";
		// A category, if given, becomes a subfolder: region X with category Y gives
		// Configuration.CurrentDirectory + Logic/Regions/X/Y/.
		folderToLoadFrom = Configuration.CurrentDirectory + folderToLoadFrom + (categoryName == "" ? "" : categoryName+"/");

		// On a missing folder, reading stops here, so the override, the counts and the filters
		// keep their defaults; folderToLoadFrom is still stored, and Execute reports the missing
		// directory again when it loads.
		if (!System.IO.Directory.Exists(folderToLoadFrom))
		{
			ZenmevelGUIManager.Instance.AddLocalMessage("Could not find folder " + folderToLoadFrom + " for sub chunk script!", ColorMath.LightRed);
			Debug.Log("Could not find folder " + folderToLoadFrom + " for sub chunk script!");
			return;
		}

		XmlAttribute OverridingFileNameAttr = Node.Attributes["overridingfilename"];
		if (OverridingFileNameAttr != null)
			overridingfilename = Node.Attributes["overridingfilename"].Value + ".xml";

		XmlAttribute minToExecuteAttr = Node.Attributes["minimum_number_to_execute"];
		if (minToExecuteAttr != null)
		{
			this.MinimumNumberToExecute = Convert.ToInt32(minToExecuteAttr.Value);
		}

		XmlAttribute maxToExecuteAttr = Node.Attributes["maximum_number_to_execute"];
		if (maxToExecuteAttr != null)
		{
			this.MaximumNumberToExecute = Convert.ToInt32(maxToExecuteAttr.Value);
		}

		XmlAttribute minToExecuteEachAttr = Node.Attributes["min_number_times_to_execute_each"];
		if (minToExecuteEachAttr != null)
		{
			this.MinimumNumberOfTimesToExecuteEach = Convert.ToInt32(minToExecuteEachAttr.Value);
		}

		XmlAttribute maxToExecuteEachAttr = Node.Attributes["max_number_times_to_execute_each"];
		if (maxToExecuteEachAttr != null)
		{
			this.MaximumNumberOfTimesToExecuteEach = Convert.ToInt32(maxToExecuteEachAttr.Value);
		}
		
		XmlAttribute batchAttr = Node.Attributes["batch_size"];
		if ( batchAttr != null)
		{
			this.BatchSize = Convert.ToInt32(batchAttr.Value);
		}
		
		XmlAttribute restrictedToNodeTypesAttr = Node.Attributes["restricted_to_node_types"];
		if ( restrictedToNodeTypesAttr != null)
		{
			this.RestrictedToDungeonNodeTypes = new List<DungeonNodeType>();
			ChunkScript.ParseCommaDelimitedStringIntoDungeonNodeTypeList( restrictedToNodeTypesAttr.Value, this.RestrictedToDungeonNodeTypes );
		}
		XmlAttribute AnyButNodeTypesAttr = Node.Attributes["any_but_node_types"];
		if ( AnyButNodeTypesAttr != null)
		{
			this.AnyButDungeonNodeTypes = new List<DungeonNodeType>();
			ChunkScript.ParseCommaDelimitedStringIntoDungeonNodeTypeList( AnyButNodeTypesAttr.Value, this.AnyButDungeonNodeTypes );
		}			
	}

	protected override void Execute(Chunk Chunk, ChunkScriptContext OuterContext, MersenneTwister Random)
	{
		// A missing link anywhere from chunk to dungeon makes the step do nothing instead of
		// throwing.
		if (Chunk == null || Chunk.Region == null || Chunk.Metadata == null || Chunk.Metadata.DungeonNode == null || Chunk.Metadata.DungeonNode.Dungeon == null)
			return;
		
		// Both filters test EffectiveNodeTypeForRestrictions, and an empty list counts as no
		// filter; a type listed in both lists is skipped.
		if ( this.RestrictedToDungeonNodeTypes != null && this.RestrictedToDungeonNodeTypes.Count > 0 )
		{
			if ( !this.RestrictedToDungeonNodeTypes.Contains( Chunk.Metadata.DungeonNode.EffectiveNodeTypeForRestrictions ) )
				return;
		}
		
		if ( this.AnyButDungeonNodeTypes != null && this.AnyButDungeonNodeTypes.Count > 0 )
		{
			if ( this.AnyButDungeonNodeTypes.Contains( Chunk.Metadata.DungeonNode.EffectiveNodeTypeForRestrictions ) )
				return;
		}

		// The scripts are built with the Region and Dungeon of the first chunk that reaches here,
		// then reused for every later chunk. An override loads that one file; otherwise every
		// top-level .xml file becomes a candidate.
		if (this.PossibleSubScripts == null)
		{
			this.PossibleSubScripts = new List<SubChunkScript>();
			if (overridingfilename != "")
				this.PossibleSubScripts.Add(new SubChunkScript(Chunk.Region, Chunk.Metadata.DungeonNode.Dungeon, folderToLoadFrom + overridingfilename, false));
			else
			{
				if (System.IO.Directory.Exists(folderToLoadFrom))
				{
					foreach (String fileName in System.IO.Directory.GetFiles(folderToLoadFrom, "*.xml", System.IO.SearchOption.TopDirectoryOnly))
					{
						this.PossibleSubScripts.Add(new SubChunkScript(Chunk.Region, Chunk.Metadata.DungeonNode.Dungeon, fileName, false));
					}
					Configuration.ExpandListToMinimumGoodSizeForRandomChoice(this.PossibleSubScripts);
				}
				else
					ZenmevelDebugging.TellTheDeveloper("Missing directory: " + folderToLoadFrom);
			}
		}
		
		if ( this.PossibleSubScripts.Count <= 0 )
			return;

		// If the maximum is not above the minimum, the minimum is used: min 3 with max 1 always
		// gives 3, while min 2 with max 5 draws Random.Next(2, 5).
		int numberToExecute = this.MinimumNumberToExecute;
		if ( this.MaximumNumberToExecute > this.MinimumNumberToExecute )
			numberToExecute = Random.Next(this.MinimumNumberToExecute, this.MaximumNumberToExecute);
		
		int numberTimesToExecuteEach = this.MinimumNumberOfTimesToExecuteEach;
		if ( this.MaximumNumberOfTimesToExecuteEach > this.MinimumNumberOfTimesToExecuteEach)
			numberTimesToExecuteEach = Random.Next(this.MinimumNumberOfTimesToExecuteEach, this.MaximumNumberOfTimesToExecuteEach);

		this.ChosenSubScripts.Clear();
		// Each draw is independent, so with three candidates and numberToExecute 4, at least one
		// script repeats.
		for ( int i = 0; i < numberToExecute; i++)
			this.ChosenSubScripts.Add( this.PossibleSubScripts[Random.Next(0, this.PossibleSubScripts.Count)] );
		
		ZenmevelPoint topLeftOfRectangle = ZenmevelPoint.Create(-1,-1);
		int countSoWeKnowWhenToCareAboutResettingTopLeft = 0;
		bool firstPlacedForThisBatch = true;
		// The batch counter runs across both loops. With 3 chosen scripts, 2 passes and BatchSize
		// 2 there are six runs, and runs 1, 3 and 5 each start a new batch with a reset point. A
		// BatchSize of zero or less resets before every run.
		for ( int loop = 0; loop < numberTimesToExecuteEach; loop++ )
		{
			for ( int i = 0; i < this.ChosenSubScripts.Count; i++ )
			{
				if ( countSoWeKnowWhenToCareAboutResettingTopLeft >= this.BatchSize)
				{
					countSoWeKnowWhenToCareAboutResettingTopLeft = 0;
					topLeftOfRectangle.X = -1;
					topLeftOfRectangle.Y = -1;
					firstPlacedForThisBatch = true;
				}
				// firstPlacedForThisBatch doubles as ExecuteScript's AddPOI flag, so only the
				// first run of each batch may add a point of interest.
				ExecuteScript( Chunk, OuterContext, Random, ref topLeftOfRectangle, this.ChosenSubScripts[i], firstPlacedForThisBatch );
				countSoWeKnowWhenToCareAboutResettingTopLeft++;
				firstPlacedForThisBatch = false;
			}
		}
	}
	
	private void ExecuteScript(Chunk Chunk, ChunkScriptContext OuterContext, MersenneTwister Random, ref ZenmevelPoint topLeftOfRectangle, SubChunkScript ScriptToExecute, Boolean AddPOI)
	{
		ScriptToExecute.OpenFileIfNotOpened( Chunk.Region, Chunk.Metadata.DungeonNode.Dungeon );
		ChunkScriptContext InnerContext = OuterContext.CreateCopy();

		// Each sub-script works on a copy of the context, so its focal point and settings do not
		// leak into the outer context. Within a batch, later runs start from the focal point that
		// the batch's first run recorded.
		if ( topLeftOfRectangle.X >= 0 )
		{
			InnerContext.IntraChunkFocalPoint = ZenmevelPoint.Create( topLeftOfRectangle.X, topLeftOfRectangle.Y );
			InnerContext.ShouldSetIntraChunkFocalPoint = false;
		}
		else
		{
			InnerContext.IntraChunkFocalPoint = ZenmevelPoint.ZeroZeroPoint;
			InnerContext.ShouldSetIntraChunkFocalPoint = true;
		}
		// Steps run in file order on one InnerContext, so a step can set the focal point that
		// later steps and the checks below read. Any step over 100 ms is logged, except on a
		// multiplayer server.
		for (int i = 0; i < ScriptToExecute.Steps.Count; i++)
		{
			ChunkScriptStep intraStep = ScriptToExecute.Steps[i];
			long stepStartMS = MapGenerator.timer.ElapsedMilliseconds;
			if ( Game.Instance.DebugOutputOn) Debug.Log("Sub-Step: " + intraStep.GetType());
			intraStep.TryExecute(Chunk, InnerContext, Random);
			long stepEndMS = MapGenerator.timer.ElapsedMilliseconds;
			if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer)
			{
				long stepLengthMS = stepEndMS - stepStartMS;
				if (stepLengthMS > 100)
					Debug.Log(intraStep.OriginalNodeName + " Elapsed MS: " + stepLengthMS);
			}
		}
		// A point is recorded only by a run that started without one and left a positive focal X;
		// a focal X of 0 or less leaves it unset, so the next run in the batch also starts fresh.
		if ( topLeftOfRectangle.X < 0 && InnerContext.IntraChunkFocalPoint.X > 0 )
			topLeftOfRectangle = ZenmevelPoint.Create( InnerContext.IntraChunkFocalPoint.X, InnerContext.IntraChunkFocalPoint.Y );
		// Skipped for display-only chunks and when the focal X is not positive.
		if ( AddPOI && !Chunk.IsDisplayOnlyChunk && InnerContext.IntraChunkFocalPoint.X > 0 )
		{
			Chunk.SetUnexploredPointOfInterestAsCloseAsPossibleToCoordinate( InnerContext.IntraChunkFocalPoint.X, InnerContext.IntraChunkFocalPoint.Y );
		}
	}
}
