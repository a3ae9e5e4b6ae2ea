/*
 * Holds the per-chunk record that links a dungeon node to the chunk script used to populate it,
 * and builds that chunk's population script on demand. A record is created either with script
 * fields supplied by the caller or with fields derived from its node. In both cases its chunk ID
 * is copied onto the node, the record is appended to the region's interior data, and the region is
 * marked dirty once it has a key. LoadChunkPopulationScript later picks a script file if none was
 * chosen, loads it, and prepends floorplan or exterior map steps. SerializeTo and DeserializeFrom
 * carry the ID, the generated flag and the three script strings.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using UnityEngine;

public class ChunkMetadata {
   /// <summary>
   /// DeserializeFrom leaves this null because the node is not part of the serialized data.
   /// </summary>
   public DungeonNode DungeonNode;
   /// <summary>
   /// Same value as DungeonNode.ChunkID; both creation paths set the two together, and
   /// RegionInteriorData matches records by this ID.
   /// </summary>
   public int ChunkID;
   /// <summary>
   /// Group, type and file name together select the script to load. An empty file name means none
   /// has been chosen yet. An empty group with a set file name comes from a test setup, where the
   /// name holds the configured path.
   /// </summary>
   public string ChunkScriptGroup;
   public string ChunkScriptType;
   public string ChunkScriptFileNameWithoutPathOrExtension;
   /// <summary>
   /// Serialized with the record and carried across by CopyDataFrom;
   /// ResetToUnGeneratedStateDebugOnly clears it.
   /// </summary>
   public bool HasChunkEverBeenGenerated = false;

   /// <summary>
   /// Dereferences DungeonNode.Dungeon directly, so both must be set, unlike IsWorldMapOnLeft.
   /// </summary>
   public bool IsTestChunk {
      get {
         return DungeonNode.Dungeon.Style == DungeonGenerationStyle.TestGroundLevel;
      }
   }

   public bool IsWorldMapOnLeft {
      get {
         // With no node or dungeon, such as a record just read by DeserializeFrom, the map counts
         // as being on the left.
         if (this.DungeonNode == null || this.DungeonNode.Dungeon == null)
            return true; //whatever
         return this.DungeonNode.Dungeon.ParentDirection == FourDirection.West;
      }
   }

   private ChunkMetadata() { }

   /// <summary>
   /// Builds a record whose ID and script fields come from the caller rather than from the node,
   /// and writes the ID back onto the node. For a test chunk, the supplied script fields are
   /// replaced when TestSetup.xml supplies a path.
   /// </summary>
   public static ChunkMetadata CreateWithOverrides( int ChunkID, DungeonNode DungeonNode, Region ForRegion, string ChunkScriptGroup, string ChunkScriptType, string ChunkScriptFileNameWithoutPathOrExtension ) {
      ChunkMetadata Metadata = new ChunkMetadata();

      Metadata.DungeonNode = DungeonNode;
      Metadata.ChunkID = ChunkID;
      DungeonNode.ChunkID = Metadata.ChunkID;

      Metadata.DungeonNode = DungeonNode;

      Metadata.ChunkScriptGroup = ChunkScriptGroup;
      Metadata.ChunkScriptType = ChunkScriptType;
      Metadata.ChunkScriptFileNameWithoutPathOrExtension = ChunkScriptFileNameWithoutPathOrExtension;

      // Must come after DungeonNode is assigned, since IsTestChunk reads its dungeon's style.
      if ( Metadata.IsTestChunk )
         Metadata.LoadVariablesForTestChunk();

      // Registering the record with the region is what gets it serialized with the region and
      // found later by chunk ID.
      ForRegion.GetInteriorData().ChunkMetadatas.Add( Metadata );
      if ( ForRegion.RegionPrimaryKeyID >= 0 ) //skip these if in the overworld gen, because it hasn't actually been "saved" yet
         ForRegion.MarkAsNeedingToBeSavedToDisk();
      return Metadata;
   }
   /// <summary>
   /// Chooses a style from the dungeon's kind. Interiors use the effective interior data's
   /// per-node-type table. Underground and ground-level nodes are mapped through the switches
   /// below, with the region type's map styles as fallback. The result stays None for an
   /// undestroyed interior with no style table, or when the chosen region style is itself None.
   /// </summary>
   public static InteriorGenerationStyle CalculateInteriorGenerationStyle( DungeonNode DungeonNode, Region ForRegion ) {
      MissionTypeData MTD = DungeonNode.Dungeon.GetRelatedMissionTypeData( ForRegion );
      InteriorGenerationStyle InteriorGenerationStyle = InteriorGenerationStyle.None;

      if ( DungeonNode.Dungeon.IsInterior ) {
         InteriorGenerationData IGD = DungeonNode.Dungeon.GetEffectiveInteriorGenerationData( ForRegion, DungeonNode.Dungeon );
         // Destroyed overrides the style table unless the node is a tutorial chunk, which keeps
         // its normal style.
         if ( DungeonNode.HasBeenDestroyed && !DungeonNode.IsTutorialChunk ) {
            InteriorGenerationStyle = InteriorGenerationStyle.Destroyed;
         }
         else {
            if ( IGD != null && IGD.InteriorStyleTypes != null ) {
               // The table is indexed by the node type's numeric value, so it needs an entry at
               // that position for every interior node type.
               InteriorGenerationStyle = IGD.InteriorStyleTypes[(int)DungeonNode.NodeType];
            }
         }

         //If this is an underwater base, change the style to use underwater models
         switch ( ForRegion.TypeData.Type ) {
            // Only the general boss room has an underwater variant; every other style is kept
            // unchanged in ocean regions.
            case RegionType.Ocean:
               switch ( InteriorGenerationStyle ) {
                  case InteriorGenerationStyle.GeneralBossRoom: InteriorGenerationStyle = InteriorGenerationStyle.GeneralBossRoomUnderwater; break;
               }
               break;
         }
      }
      else if ( DungeonNode.Dungeon.IsUnderground ) {
         switch ( DungeonNode.NodeType ) {
            case DungeonNodeType.UndergroundBossGangChamber: InteriorGenerationStyle = InteriorGenerationStyle.CavernMultiBossRoom; break;
            case DungeonNodeType.UndergroundUmbraVortexChamber: InteriorGenerationStyle = InteriorGenerationStyle.CavernVortexBattleRoom; break;
            case DungeonNodeType.UndergroundFixTheAnachronismsChamber: InteriorGenerationStyle = InteriorGenerationStyle.CavernForAnachronism; break;
            case DungeonNodeType.UndergroundJourneyToPerfection: InteriorGenerationStyle = InteriorGenerationStyle.CavernJourneyToPerfection; break;
            case DungeonNodeType.UndergroundScoutEscape: InteriorGenerationStyle = InteriorGenerationStyle.CavernJourneyToPerfection; break;
            case DungeonNodeType.UndergroundDraconiteDunk: InteriorGenerationStyle = InteriorGenerationStyle.CavernMultiBossRoom; break;
            case DungeonNodeType.UndergroundSecretMissionEntrance: InteriorGenerationStyle = InteriorGenerationStyle.CavernLargeAtrium; break;
            case DungeonNodeType.UndergroundMissionStagingArea: InteriorGenerationStyle = InteriorGenerationStyle.CavernLargeAtrium; break;
            case DungeonNodeType.UndergroundRescueMissionEntrance: InteriorGenerationStyle = InteriorGenerationStyle.CavernLargeAtrium; break;
            case DungeonNodeType.UndergroundFormerRescueMissionEntrance: InteriorGenerationStyle = InteriorGenerationStyle.CavernLargeAtrium; break;
            case DungeonNodeType.UndergroundNPCRescueMission: InteriorGenerationStyle = InteriorGenerationStyle.CavernNPCRescue; break;
            case DungeonNodeType.UndergroundLavaEscapeChamber: InteriorGenerationStyle = InteriorGenerationStyle.CavernLavaEscape; break;
            case DungeonNodeType.UndergroundTutorial1: InteriorGenerationStyle = InteriorGenerationStyle.ZUndergroundTutorial1; break;
            case DungeonNodeType.UndergroundTutorial2: InteriorGenerationStyle = InteriorGenerationStyle.ZUndergroundTutorial2; break;
            case DungeonNodeType.UndergroundTutorial3: InteriorGenerationStyle = InteriorGenerationStyle.ZUndergroundTutorial3; break;
            case DungeonNodeType.UndergroundTutorial4: InteriorGenerationStyle = InteriorGenerationStyle.ZUndergroundTutorial4; break;
            case DungeonNodeType.UndergroundTutorial5: InteriorGenerationStyle = InteriorGenerationStyle.ZUndergroundTutorial5; break;
            case DungeonNodeType.UndergroundTutorial5Destroyed: InteriorGenerationStyle = InteriorGenerationStyle.ZUndergroundTutorial5; break;
            case DungeonNodeType.UndergroundTutorial6: InteriorGenerationStyle = InteriorGenerationStyle.ZUndergroundTutorial6; break;
            case DungeonNodeType.UndergroundTutorial7: InteriorGenerationStyle = InteriorGenerationStyle.ZUndergroundTutorial7; break;
            // Both boss node types start with the clean arena. Ocean regions then switch to the
            // underwater arena and ocean shallows to the shallows arena.
            case DungeonNodeType.UndergroundBoss: 
            case DungeonNodeType.UndergroundDestroyedBoss:
               InteriorGenerationStyle = InteriorGenerationStyle.UndergroundBossClean_200_200;
               if ( ForRegion != null ) {
                  switch ( ForRegion.TypeData.Type ) {
                     case RegionType.Ocean:
                        InteriorGenerationStyle = InteriorGenerationStyle.UndergroundUnderwaterClean_200_200;
                        break;
                     case RegionType.OceanShallows:
                        InteriorGenerationStyle = InteriorGenerationStyle.UndergroundOceanShallows_200_100;
                        break;
                  }
               }
               break;
            // Any other underground node uses the region type's own underground style.
            default: InteriorGenerationStyle = ForRegion.TypeData.UndergroundMapStyle; break;
         }

      }
      else {
         switch ( DungeonNode.NodeType ) {
            // The three settlement-like node types share the region's outdoor settlement style.
            case DungeonNodeType.GroundLevelSettlement: InteriorGenerationStyle = ForRegion.TypeData.OutdoorSettlementMapStyle; break;
            case DungeonNodeType.GroundLevelPotentialWindshelter: InteriorGenerationStyle = ForRegion.TypeData.OutdoorSettlementMapStyle; break;
            case DungeonNodeType.GroundLevelActualWindshelter: InteriorGenerationStyle = ForRegion.TypeData.OutdoorSettlementMapStyle; break;
            case DungeonNodeType.GroundLevelEvilOutpost: InteriorGenerationStyle = InteriorGenerationStyle.ExteriorEvilBuildingExterior_100_60; break;
            case DungeonNodeType.GroundLevelOverlordKeep: InteriorGenerationStyle = InteriorGenerationStyle.ExteriorEvilBuildingExterior_100_60; break;
            case DungeonNodeType.GroundLevelBossTower: InteriorGenerationStyle = InteriorGenerationStyle.ExteriorEvilBuildingExterior_100_60; break;
            case DungeonNodeType.GroundLevelSecretMissionEntrance: InteriorGenerationStyle = InteriorGenerationStyle.ExteriorBoss_50_50; break;
            case DungeonNodeType.GroundLevelOutdoorBoss:
            case DungeonNodeType.GroundLevelOutdoorDestroyedBoss:
               // The region's outdoor boss style is the default; a related BuildWindShelter
               // mission swaps in the hard-to-traverse arena.
               InteriorGenerationStyle = ForRegion.TypeData.OutdoorBossMapStyle;
               if ( MTD != null ) {
                  //However, different mission types have different required visibility!
                  switch ( MTD.Type ) {
                     case MissionType.BuildWindShelter: InteriorGenerationStyle = InteriorGenerationStyle.OutdoorBossArenaHardToTraverse; break;
                  }
               }
               break;
            case DungeonNodeType.GroundLevelTutorial1: InteriorGenerationStyle = InteriorGenerationStyle.ZTutorial1; break;
            case DungeonNodeType.GroundLevelTutorial2: InteriorGenerationStyle = InteriorGenerationStyle.ZTutorial2; break;
            case DungeonNodeType.GroundLevelTutorial3: InteriorGenerationStyle = InteriorGenerationStyle.ZTutorial3; break;
            case DungeonNodeType.GroundLevelTutorial4: InteriorGenerationStyle = InteriorGenerationStyle.ZTutorial4; break;
            case DungeonNodeType.GroundLevelTutorial5: InteriorGenerationStyle = InteriorGenerationStyle.ZTutorial5; break;
            case DungeonNodeType.GroundLevelTutorial6: InteriorGenerationStyle = InteriorGenerationStyle.ZTutorial6; break;
            case DungeonNodeType.GroundLevelTutorial7: InteriorGenerationStyle = InteriorGenerationStyle.ZTutorial7; break;
            case DungeonNodeType.GroundLevelTutorial7Destroyed: InteriorGenerationStyle = InteriorGenerationStyle.ZTutorial7; break;
            case DungeonNodeType.GroundLevelMissionStagingArea: InteriorGenerationStyle = InteriorGenerationStyle.ExteriorMissionStagingArea_34_25; break;
            case DungeonNodeType.GroundLevelMutualBaseAttackBattleground: InteriorGenerationStyle = InteriorGenerationStyle.ExteriorBattleground_256_40; break;
            case DungeonNodeType.GroundLevelSupplyDepotMeteorStormArea: InteriorGenerationStyle = InteriorGenerationStyle.ExteriorSupplyDepot_140_100; break;
            case DungeonNodeType.GroundLevelJourneyToPerfection: InteriorGenerationStyle = InteriorGenerationStyle.ExteriorJourneyToPerfection_512_120; break;
            case DungeonNodeType.GroundLevelScoutEscape: InteriorGenerationStyle = InteriorGenerationStyle.ExteriorJourneyToPerfection_512_120; break;
            case DungeonNodeType.GroundLevelDraconiteDunk: InteriorGenerationStyle = InteriorGenerationStyle.ExteriorBoss_50_50; break;
            default: InteriorGenerationStyle = ForRegion.TypeData.OutdoorMapStyle; break;
         }

      }
      return InteriorGenerationStyle;
   }
   /// <summary>
   /// A node with a chunk ID of 0 or more already has a record, which is looked up through the
   /// region. Otherwise a record is made with a new world-wide ID, and its group and type are
   /// picked from the dungeon kind. The file name is left empty so LoadChunkPopulationScript
   /// chooses it on first load.
   /// </summary>
   public static ChunkMetadata CreateFromDungeonNodeIfNotExists( DungeonNode DungeonNode, Region ForRegion ) {
      if ( DungeonNode.ChunkID >= 0 ) {
         return ForRegion.FindMetadataForChunkID( DungeonNode.ChunkID );
      }
      else {
         ChunkMetadata Metadata = new ChunkMetadata();
         Metadata.DungeonNode = DungeonNode;
         Metadata.ChunkID = World.Instance.GetNextChunkPrimaryKeyID();
         DungeonNode.ChunkID = Metadata.ChunkID;

         Metadata.DungeonNode = DungeonNode;

         MissionTypeData MTD = DungeonNode.Dungeon.GetRelatedMissionTypeData( ForRegion );

         if ( DungeonNode.Dungeon.IsInterior ) {
            InteriorGenerationData IGD = DungeonNode.Dungeon.GetEffectiveInteriorGenerationData( ForRegion, DungeonNode.Dungeon );
            Metadata.ChunkScriptGroup = "Interiors";
            // IGD is dereferenced here, so an interior dungeon needs effective interior generation
            // data at this point.
            Metadata.ChunkScriptType = IGD.InteriorChunkScriptType;
            Metadata.ChunkScriptFileNameWithoutPathOrExtension = "";
         }
         else if ( DungeonNode.Dungeon.IsUnderground ) {
            //override for blending undergrounds
            Metadata.ChunkScriptGroup = "Undergrounds";
            // Example: with a starting percentage of 60, a reduction of 15 per depth and depth 5,
            // Odds clamps to 0 and the after-run-out type is chosen. At depth 3, Odds is 15 and
            // the before type is chosen.
            int Odds = Metadata.CalculateCurrentTopSolidPlatformPercentageAmountForUndergroundsOnly( ForRegion );
            bool ShowNonTopSolidPlatformChunks = (Odds <= 0);
            Metadata.ChunkScriptType = ( ShowNonTopSolidPlatformChunks ? ForRegion.TypeData.UndergroundTypeAfterTopSolidPlatformsRunOut : ForRegion.TypeData.UndergroundTypeBeforeTopSolidPlatformsRunOut );
            Metadata.ChunkScriptFileNameWithoutPathOrExtension = "";
         }
         else {
            Metadata.ChunkScriptGroup = "Regions";
            // The script type is the region type's enum name.
            Metadata.ChunkScriptType = ForRegion.TypeData.Type.ToString(); 
            Metadata.ChunkScriptFileNameWithoutPathOrExtension = "";
         }
         // Checked after the defaults above so that a test setup file can replace them.
         if ( Metadata.IsTestChunk )
            Metadata.LoadVariablesForTestChunk();

         ForRegion.GetInteriorData().ChunkMetadatas.Add( Metadata );
         if ( ForRegion.RegionPrimaryKeyID >= 0 ) //skip these if in the overworld gen, because it hasn't actually been "saved" yet
            ForRegion.MarkAsNeedingToBeSavedToDisk();
         return Metadata;
      }
   }
   /// <summary>
   /// Takes the region type's starting percentage, subtracts the per-depth reduction times the
   /// depth, and clamps the result at 0. Depths 0 and 1 both count as 0. With start 60 and
   /// reduction 15, depth 1 gives 60, depth 2 gives 30, and depth 5 gives 0 instead of -15.
   /// </summary>
   public int CalculateCurrentTopSolidPlatformPercentageAmountForUndergroundsOnly( Region R ) {
      int Depth = DungeonNode.Dungeon.DungeonDepth;
      if ( Depth <= 1 )
         Depth = 0;

      //Now, we start with the starting amount, and reduce it by the amount per depth.
      int Odds = R.TypeData.StartingUndergroundPercentageOfTheTimeToSeedTopSolidPlatforms
               - ( R.TypeData.AmountToReduceUndergroundPercentageOfTheTimeToSeedTopSolidPlatformsPerDepth * Depth );

      if ( Odds < 0 )
         Odds = 0;
      return Odds;
   }
   
   public void ResetToUnGeneratedStateDebugOnly() {
      HasChunkEverBeenGenerated = false;
   }

   /// <summary>
   /// An interior with interior data and an empty group gets a fresh script holding only the
   /// floorplan steps. Every other chunk loads its script file. Unless it is a test chunk, that
   /// script then gets floorplan steps for interiors or exterior map steps otherwise.
   /// </summary>
   public ChunkPopulationScript LoadChunkPopulationScript( Region RegionToLoadFor, DungeonMetadata DungeonToLoadFor ) {
      InteriorGenerationData IGD = DungeonNode.Dungeon.GetEffectiveInteriorGenerationData( RegionToLoadFor, DungeonNode.Dungeon );
      if ( DungeonNode.Dungeon.IsInterior && IGD != null && this.ChunkScriptGroup == "" ) {
         //the chunk script we're actually going to use is the one based on the "floorplan", which we've already assigned
         ChunkPopulationScript Script = new ChunkPopulationScript();
         IGD.AddInteriorFloorplanScript( this.DungeonNode, RegionToLoadFor, this, Script );
         return Script;
      }
      else {
         if ( ChunkScriptFileNameWithoutPathOrExtension == "" ) {
            //this is a rare situation that shouldn't happen very often,
            //but essentially it means that we've generated the dungeon ahead of time
            //but not populated any of the chunks.
            //Therefore, we need to assign one of their chunk seeds now, so that we don't get different chunk scripts
            //for the same chunk every time they try in this scenario

            RegionToLoadFor.MarkAsNeedingToBeSavedToDisk();

            this.ChunkScriptFileNameWithoutPathOrExtension =
               ChunkScript.GetRandomFilenameWithoutExtension( this.ChunkScriptGroup, this.ChunkScriptType );
         }

         // Still empty when no file exists for this group and type, in which case the caller gets
         // null.
         if ( ChunkScriptFileNameWithoutPathOrExtension == "" )
            return null; //this is very common during world generation

         ChunkPopulationScript Script = (ChunkPopulationScript)ChunkScript.LoadFromFilename<ChunkPopulationScript>( RegionToLoadFor, DungeonToLoadFor, ChunkScriptGroup, ChunkScriptType, ChunkScriptFileNameWithoutPathOrExtension );
         if ( !IsTestChunk ) {
            // Interiors with interior data get floorplan steps; all other chunks, including
            // interiors without that data, go through AddExteriorMapScriptToStart.
            if ( DungeonNode.Dungeon.IsInterior && IGD != null )
               IGD.AddInteriorFloorplanScript( this.DungeonNode, RegionToLoadFor, this, Script );
            else
               AddExteriorMapScriptToStart( Script, RegionToLoadFor, this.DungeonNode, this );
         }
         return Script;
      }
   }

   /// <summary>
   /// Prepends map-building steps ahead of the loaded script's own steps. Underground chunks
   /// delegate this to the region. Other chunks compute a style, size the script from it and insert
   /// five steps.
   /// </summary>
   private void AddExteriorMapScriptToStart( ChunkPopulationScript Script, Region RegionToLoadFor, DungeonNode Node, ChunkMetadata Metadata ) {
      if ( Node.Dungeon.IsUnderground ) {
         RegionToLoadFor.AddUndergroundMapScript( Node, Metadata, Script );
      }
      else {
         InteriorGenerationStyle InteriorGenerationStyle = CalculateInteriorGenerationStyle( Node, RegionToLoadFor );

         // If the node yields no style, the region's outdoor style is tried. If that is also None,
         // nothing is prepended and the script stays as loaded.
         if ( InteriorGenerationStyle == InteriorGenerationStyle.None ) {
            ZenmevelDebugging.TellTheDeveloper( "No exterior map type set!" );
            InteriorGenerationStyle = RegionToLoadFor.TypeData.OutdoorMapStyle;
            if ( InteriorGenerationStyle == InteriorGenerationStyle.None ) //still nothing!
               return;
         }

         // The size comes from the style's name: ExteriorBoss_50_50 splits into three parts,
         // giving width 50 and height 50. A name with fewer than three parts, such as ZTutorial1,
         // leaves both at 0.
         string[] parts = InteriorGenerationStyle.ToString().Split( new char[] { '_' } );
         int width = 0;
         int height = 0;
         if ( parts.Length > 2 ) {
            width = Convert.ToInt32( parts[1] );
            height = Convert.ToInt32( parts[2] );
         }
         
         Script.Rows = height;
         Script.Columns = width;

         // Inserting at fixed indices 0 through 4 keeps the order tileset, exterior generation,
         // OutdoorMap stamp, special objects, goodies, all ahead of every step loaded from the
         // file.
         Script.Steps.Insert( 0, new ChunkScriptStep_InvokeTilesetScript() );

         bool isTutorialChunk = false;
         // The hallway visibility flag is set only for GroundLevelLinkToSubDungeon nodes.
         switch ( Node.NodeType ) {
            case DungeonNodeType.GroundLevelLinkToSubDungeon:
               isTutorialChunk = true;
               break;
         }

         ChunkScriptStep_InteriorGeneration ExteriorGen = new ChunkScriptStep_InteriorGeneration();
         ExteriorGen.GenerationStyle = InteriorGenerationStyle;
         // The exit flag is set only for exit chunks of ground-level dungeons with a parent
         // mission type ID below 0. The puzzle side door is used only when the node has no
         // sub-chunks.
         ExteriorGen.SetVariablesFromExterior( width, //number of squares wide
                                              height, //number of squares high
                                              0, //door thickness
                                              Node.IsExitChunk && Node.Dungeon.IsGroundLevel && Node.Dungeon.ParentMissionTypeID < 0, //should exit
                                              Node.SubChunks.Count == 0, //should use puzzle side door
                                              Node.Dungeon.ParentDirection == FourDirection.West, //should use window on left, not right
                                              isTutorialChunk, //should use hallway enter/exit for visibility
                                              Game.Instance.DebugOutputOn //place triggers
                                              );
         Script.Steps.Insert( 1, ExteriorGen );

         ChunkScriptStep_PlaceStamp StampWriter = new ChunkScriptStep_PlaceStamp();
         StampWriter.StampName = "OutdoorMap";
         StampWriter.StartsAtChunk00 = true;
         StampWriter.SizesChunkToSelf = true;
         Script.Steps.Insert( 2, StampWriter );

         Script.Steps.Insert( 3, new ChunkScriptStep_InsertAnySpecialObjects() );
         Script.Steps.Insert( 4, new ChunkScriptStep_SeedGoodies() );
      }
   }




   /// <summary>
   /// Reads Logic/TestSetup.xml under the configured directory and, if it names a chunk script
   /// path, points this record at that file with empty group and type. A load error is logged and
   /// leaves the fields unchanged. A missing root or path is written to TestSetupErrors.txt and
   /// also leaves them unchanged. A map_seed element sets the dungeon's seed even when no path
   /// follows.
   /// </summary>
   private void LoadVariablesForTestChunk() {
      string filePath = Configuration.CurrentDirectory + "Logic/TestSetup.xml";
      XmlDocument Doc = null;
      XmlElement Root = null;
      try {
         Doc = new XmlDocument();
         // Clearing the resolver stops the loader from fetching external resources such as DTDs.
         Doc.XmlResolver = null;
         Doc.Load( filePath );
         Root = Doc.DocumentElement;
      }
      catch ( Exception e ) {
         Debug.Log( e.ToString() );
         return;
      }

      if ( Root == null ) {
         Configuration.WriteToErrorFile( "TestSetupErrors.txt", "Missing root xml element in file", filePath );
         return;
      }

      string ChunkScriptFilePath = "";
      // Only direct children of the root are read; if an element repeats, the last one wins.
      foreach ( XmlNode node in Root.ChildNodes ) {
         switch ( node.Name ) {
            case "chunk_script_path":
               ChunkScriptFilePath = node.InnerText;
               break;
            case "map_seed":
               this.DungeonNode.Dungeon.MapRandomSeed = Convert.ToInt32( node.InnerText );
               break;
         }
      }

      if ( ChunkScriptFilePath == "" ) {
         Configuration.WriteToErrorFile( "TestSetupErrors.txt", "No chunkScriptPath in file", filePath );
         return;
      }

      // The empty group is what LoadChunkPopulationScript checks for its floorplan-only interior
      // branch.
      this.ChunkScriptGroup = "";
      this.ChunkScriptType = "";
      this.ChunkScriptFileNameWithoutPathOrExtension = ChunkScriptFilePath;
   }

   /// <summary>
   /// Writes ID, generated flag, group, type and file name in that order, which DeserializeFrom
   /// must read back in the same order.
   /// </summary>
   public void SerializeTo( ZenmevelSerializationBuffer Buffer ) {
      Buffer.Add( this.ChunkID );
      Buffer.AddDelimiterAnd( this.HasChunkEverBeenGenerated );
      Buffer.AddDelimiterAnd( this.ChunkScriptGroup );
      Buffer.AddDelimiterAnd( this.ChunkScriptType );
      Buffer.AddDelimiterAnd( this.ChunkScriptFileNameWithoutPathOrExtension );
   }
   public static ChunkMetadata DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, int FromRegionSerializationVersion ) {
      ChunkMetadata Metadata = new ChunkMetadata();
      Metadata.ChunkID = InputBuffer.ReadInt32();
      Metadata.HasChunkEverBeenGenerated = InputBuffer.ReadBool();
      // Data from before version 52 holds an extra int after the flag, and data from before 45
      // holds a second one. Both are read and discarded so that the three strings line up.
      if ( FromRegionSerializationVersion < 52 )
         InputBuffer.ReadInt32(); //read and ignore, to be able to deserialize in 52+, that no longer has this
      if ( FromRegionSerializationVersion < 45 ) //<45 will crash upon world load anyway
         InputBuffer.ReadInt32(); //read and ignore, to be able to deserialize in 45+, that no longer has this
      Metadata.ChunkScriptGroup = InputBuffer.ReadString();
      Metadata.ChunkScriptType = InputBuffer.ReadString();
      Metadata.ChunkScriptFileNameWithoutPathOrExtension = InputBuffer.ReadString();
      return Metadata;
   }

   /// <summary>
   /// Copies only the persisted fields, not DungeonNode, and does nothing unless both records share
   /// a chunk ID.
   /// </summary>
   public void CopyDataFrom( ChunkMetadata OtherNode ) {
      if ( this.ChunkID != OtherNode.ChunkID )
         return; //disallow this being called incorrectly

      this.HasChunkEverBeenGenerated = OtherNode.HasChunkEverBeenGenerated;
      this.ChunkScriptGroup = OtherNode.ChunkScriptGroup;
      this.ChunkScriptType = OtherNode.ChunkScriptType;
      this.ChunkScriptFileNameWithoutPathOrExtension = OtherNode.ChunkScriptFileNameWithoutPathOrExtension;      
   }
}
