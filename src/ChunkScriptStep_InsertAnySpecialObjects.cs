/*
 * Populates one generated chunk with special objects, as a single chunk script step. Execute first
 * scans the tiles for the ten EntitySpecialGoodie markers and, keyed by dungeon node type, places
 * tutorial items, signs, enemies and passages exactly on those tiles, then resets the markers.
 * After that, a chain of node-type and mission-type switches searches the chunk for free spots for
 * settlement fixtures, mission bases, boss gangs, exits, passages, sidelinks, warp gates, stashes
 * and loot. The placements go through the private Add helpers at the bottom or call
 * Chunk.GetRandomLocationForNewEntityOfType and Chunk.ResultGenerationOnly_AddNewEntity directly.
 * The static extraEntitiesToSpawnAtEnd list and the chunk's working lists are cleared at both the
 * start and the end of Execute.
 */
using System;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// A chunk script step whose work all happens in Execute. Its only field is the static
/// extraEntitiesToSpawnAtEnd list, so every instance of the step shares that one list.
/// </summary>
public class ChunkScriptStep_InsertAnySpecialObjects : ChunkScriptStep {
    public ChunkScriptStep_InsertAnySpecialObjects() : base() {
    }

    /// <summary>
    /// Reads nothing from the XML node, so the step has no per-script settings. Every placement
    /// rule lives in Execute, keyed by node type, region type, mission type and tile markers.
    /// </summary>
    public override void ReadFromNode(Region Region, DungeonMetadata Dungeon, XmlNode Node) {
    }

    /// <summary>
    /// Runs the phases in a fixed order: marker scan, marker cleanup, node-specific fixtures,
    /// macrogame locations, boss and mission content, secret entrances, mission exits, victory
    /// exit, floating decorations, then (outside tutorials) passages, sidelinks, warp gate, stash
    /// and loot, and finally the deferred extra entities. Each entity is added before the next
    /// location search starts, so later searches run against a chunk that already holds the earlier
    /// objects. The same Random instance drives every draw except the stash location searches, so
    /// reordering phases changes what a given seed produces.
    /// </summary>
    protected override void Execute(Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random) {
        // Three sort methods are fixed once per run from IsWorldMapOnLeft and reused later. The
        // front one serves settlement fixtures, primary workbenches, the mission entrance gate and
        // the neutral ilari stone. The outpost one is used only for secondary workbenches. The
        // settlement one is used only when the deferred extra entities are placed.
        SortMethod useFrontmostSortMethod = Chunk.Metadata.IsWorldMapOnLeft ? SortMethod.LeftmostAvailable : SortMethod.RightmostAvailable;      //things behind the player should be closest
        SortMethod useBackmostSortMethod_ForNPCOutposts = Chunk.Metadata.IsWorldMapOnLeft ? SortMethod.CenterMovingRight : SortMethod.CenterMovingLeft;  //things in front of the player should be closest
        // Settlement NPCs use a random far third rather than the extreme far edge, which spreads
        // them out without sending them to the very end.
        SortMethod useBackmostSortMethod_ForNPCSettlements = Chunk.Metadata.IsWorldMapOnLeft ? SortMethod.RightmostThird : SortMethod.LeftmostThird; //we want these to be in the far part of the chunk, but not too far

        // Continent stays null when the chunk has no region or no super-region. In that case
        // playerMission stays null and continentTier stays 1, which turns off every
        // mission-dependent branch below.
        Continent continent = null;
        if (Chunk.Region != null && Chunk.Region.SuperRegion != null) continent = Chunk.Region.SuperRegion.Continent;

        // Looked up by the dungeon's ParentMissionID, and always null when there is no continent.
        // When null, the code skips the NPC rescue, the stealth-boss exit, the staging-area gear
        // and the floating-decoration sections.
        Mission playerMission = null;
        if (continent != null)
            playerMission = continent.GetMissionByID(Chunk.Metadata.DungeonNode.Dungeon.ParentMissionID);

        // The tier is read only by the starting-equipment roll of 52. There, a tier below 2 swaps
        // the diluter enchant for upgrade stones, and the default of 1 always takes that swap.
        int continentTier = 1;
        if (continent != null) continentTier = continent.GetCurrentContinentTier();

        #region General Special Object Population
        // Emptied before any placement, so entries left from an earlier run cannot spawn in this
        // chunk. The list is read in the last section of Execute and emptied again there.
        extraEntitiesToSpawnAtEnd.Clear();

        // These three calls run before the tile scan, so the scan and every later location search
        // see the chunk as the calls leave it. The same ClearAllWorkingLists call also closes
        // Execute.
        Chunk.ClearAllWorkingLists();
        Chunk.SpreadOutWaterIfNeeded();
        Chunk.HandleAnyChunkCellCopies(); 
        
        // Visits every tile once, row by row. Only tiles whose behavior is one of the ten
        // EntitySpecialGoodie markers do anything. Markers are not reset during this scan; the
        // cleanup pass below resets them. Because of that, a marker next to another marker is
        // still seen here and still gets its object.
        for (int rowInChunk = 0; rowInChunk < Chunk.CurrentHeightInTiles; rowInChunk++) {
            for (int colInChunk = 0; colInChunk < Chunk.CurrentWidthInTiles; colInChunk++) {
                Tile tile = Chunk.Tiles[rowInChunk][colInChunk];
                switch (tile.BehaviorType) {
                    case TileBehaviorType.EntitySpecialGoodie1:
                    case TileBehaviorType.EntitySpecialGoodie2:
                    case TileBehaviorType.EntitySpecialGoodie3:
                    case TileBehaviorType.EntitySpecialGoodie4:
                    case TileBehaviorType.EntitySpecialGoodie5:
                    case TileBehaviorType.EntitySpecialGoodie6:
                    case TileBehaviorType.EntitySpecialGoodie7:
                    case TileBehaviorType.EntitySpecialGoodie8:
                    case TileBehaviorType.EntitySpecialGoodie9:
                    case TileBehaviorType.EntitySpecialGoodie0:
                        // The first of two consecutive switches on the node type. This one handles
                        // only tileset-driven pieces (lamps, doors and passages) for tutorial
                        // building A and the underground tutorials, using the string overload of
                        // AddGameEntityToTile. The second switch then handles the remaining
                        // markers. In the rooms shown, the two switches use different markers. For
                        // example, in the atrium, markers 0, 7, 8 and 9 are placed here, while 1,
                        // 3, 4, 5 and 6 are placed below.
                        switch (Chunk.Metadata.DungeonNode.NodeType) {
                            //This is for where the player starts on their first run.  Various special goodies on the ground in the initial play area
                            #region Tutorial A
                            case DungeonNodeType.InteriorAtriumTutorialBuildingA:
                            case DungeonNodeType.InteriorLivingRoom1TutorialBuildingA:
                            case DungeonNodeType.InteriorLivingRoom2TutorialBuildingA:
                            case DungeonNodeType.InteriorLivingRoom3TutorialBuildingA:
                            case DungeonNodeType.InteriorBedroom1TutorialBuildingA:
                            case DungeonNodeType.InteriorBedroom2TutorialBuildingA:
                            case DungeonNodeType.InteriorBedroom3TutorialBuildingA:
                            case DungeonNodeType.InteriorBedroom4TutorialBuildingA:
                            case DungeonNodeType.InteriorBedroom5TutorialBuildingA:
                            case DungeonNodeType.InteriorBedroom6TutorialBuildingA:
                                // Markers 0, 7, 8 and 9 are building A's shared fixtures and are
                                // the same in all ten rooms. Any other marker falls through
                                // untouched and is left to the second switch.
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie0:
                                        AddGameEntityToTile(Chunk, Context, tile, Random, "InteriorHangingLamp");
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie9:
                                        AddGameEntityToTile(Chunk, Context, tile, Random, "InteriorDoorToExterior");
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie8:
                                        AddGameEntityToTile(Chunk, Context, tile, Random, "InteriorDoorOutward");
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie7:
                                        AddGameEntityToTile(Chunk, Context, tile, Random, "InteriorDoorInward");
                                        break;
                                }
                                break;
                            case DungeonNodeType.UndergroundTutorial1:
                            case DungeonNodeType.UndergroundTutorial2:
                            case DungeonNodeType.UndergroundTutorial3:
                            case DungeonNodeType.UndergroundTutorial4:
                            case DungeonNodeType.UndergroundTutorial5:
                            case DungeonNodeType.UndergroundTutorial6:
                            case DungeonNodeType.UndergroundTutorial7:
                            case DungeonNodeType.UndergroundTutorial5Destroyed:
                                // In every underground tutorial node, including the destroyed
                                // variant of tutorial 5, markers 7, 8 and 9 become passages drawn
                                // from the named tilesets. Marker 0 is not listed here, so in
                                // these nodes it is handled only by the second switch, for example
                                // as an IcicleLeaper in underground tutorial 1.
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie9:
                                        AddGameEntityToTile(Chunk, Context, tile, Random, "UndergroundPassageInterOutward");
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie8:
                                        AddGameEntityToTile(Chunk, Context, tile, Random, "UndergroundPassageIntraUp");
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie7:
                                        AddGameEntityToTile(Chunk, Context, tile, Random, "UndergroundPassageIntraDown");
                                        break;
                                }
                                break;
                            // These four ground-level tutorial cases place nothing in the first
                            // switch. All their markers are handled by the second switch.
                            case DungeonNodeType.GroundLevelTutorial4:
                                break;
                            case DungeonNodeType.GroundLevelTutorial5:
                                break;
                            case DungeonNodeType.GroundLevelTutorial6:
                                break;
                            case DungeonNodeType.GroundLevelTutorial7:
                                break;
                        }
                        // The second switch maps each node type's markers to fixed contents. Most
                        // calls here use the Tile overloads, which put the object at the tile's
                        // lower central seed spot instead of searching the chunk. The position
                        // therefore comes from where the marker was painted in the tile layout,
                        // and no other object can take that spot first.
                        switch (Chunk.Metadata.DungeonNode.NodeType) {
                            #endregion
                            #region Exterior Tutorial A
                            case DungeonNodeType.GroundLevelTutorial1:
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie1:
                                        // Marker 1 gets a difficulty shrine, marker 2 a coffer
                                        // holding the FireTouch spell gem, and marker 3 a pickup
                                        // holding 200 blue shards, each created separately. Marker
                                        // 4 gets a tombstone whose text is read from
                                        // Language.Current.
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.DifficultyShrine);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie2:
                                        AddSpellGemCofferToTile(Chunk, tile, Random, AbilityType.FireTouch);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie3:
                                        AddMaterialTypeCacheToTile(Chunk, tile, Random, MaterialType.ConsciousnessShardBlue, 200);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie4:
                                        AddMessageTombstoneToTile(Chunk, tile, Random, Language.Current.GetValue("Epitaph_GroundLevelTutorial1"));
                                        break;
                                }
                                break;
                            case DungeonNodeType.GroundLevelTutorial2:
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie1:
                                        AddMessageTombstoneToTile(Chunk, tile, Random, Language.Current.GetValue("Epitaph_GroundLevelTutorial2"));
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie2:
                                        // Coffer with 30 wood platforms. The helper creates one
                                        // DeployableItem and passes that same object to
                                        // AddItemToInventory 30 times.
                                        AddDeployableItemCofferToTile(Chunk, tile, Random, GameEntityType.WoodPlatform, 30);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie3:
                                        AddEnchantPickupToTile(Chunk, tile, Random, InventoryItemType.FeatherweightEnchant);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie4:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.GraniteOutcrop);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie5:
                                        // The epitaph text is a format string. String.Format
                                        // inserts the player's current readable binding for
                                        // OpenInventory_Commodities, so the message names the key
                                        // as the player has it set.
                                        AddMessageTombstoneToTile(Chunk, tile, Random, String.Format(Language.Current.GetValue("Epitaph_GroundLevelTutorial2A"),
                                            Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.OpenInventory_Commodities)));
                                        break;
                                }
                                break;
                            case DungeonNodeType.GroundLevelTutorial3:
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie1:
                                        AddMessageTombstoneToTile(Chunk, tile, Random, Language.Current.GetValue("Epitaph_GroundLevelTutorial3"));
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie2:
                                        AddMaterialTypeCacheToTile(Chunk, tile, Random, MaterialType.ConsciousnessShardRed, 200);
                                        break;
                                }
                                break;
                            case DungeonNodeType.GroundLevelTutorial4:
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie1:
                                        // A building placed directly on marker 1. Like every Tile
                                        // overload, it uses the lower central seed spot with an
                                        // offset of 1 and does no collision search.
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.IceAgeBridgeHouseTutorialA);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie2:
                                        AddMessageTombstoneToTile(Chunk, tile, Random, Language.Current.GetValue("Epitaph_GroundLevelTutorial4"));
                                        break;
                                }
                                break;
                            case DungeonNodeType.GroundLevelTutorial5:
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie1:
                                        AddMessageTombstoneToTile(Chunk, tile, Random, Language.Current.GetValue("Epitaph_GroundLevelTutorial5A"));
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie2:
                                        AddMessageTombstoneToTile(Chunk, tile, Random, Language.Current.GetValue("Epitaph_GroundLevelTutorial5B"));
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie3:
                                        AddMessageTombstoneToTile(Chunk, tile, Random, Language.Current.GetValue("Epitaph_GroundLevelTutorial5C"));
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie4:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.RedSlime);
                                        break;
                                }
                                break;
                            case DungeonNodeType.GroundLevelTutorial6:
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie0:
                                        // Uses the same coffer helper as tutorial 2, but with 90
                                        // wood platforms instead of 30. Markers 0 to 9 are all
                                        // used in this node, and marker 9 is a signpost rather
                                        // than a tombstone.
                                        AddDeployableItemCofferToTile(Chunk, tile, Random, GameEntityType.WoodPlatform, 90);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie1:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.IcicleLeaper);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie2:
                                        AddMessageTombstoneToTile(Chunk, tile, Random, Language.Current.GetValue("Epitaph_GroundLevelTutorial6"));
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie3:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.DoorStoneArchDown);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie4:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.RedYellowSlime);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie5:
                                        AddEnchantCofferToTile(Chunk, tile, Random, InventoryItemType.LightEmittingEnchant);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie6:
                                        AddMessageTombstoneToTile(Chunk, tile, Random, Language.Current.GetValue("Epitaph_GroundLevelTutorial6B"));
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie7:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.PurpleDispersiaNeutralIlariStone);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie8:
                                        AddMessageTombstoneToTile(Chunk, tile, Random, Language.Current.GetValue("Epitaph_GroundLevelTutorial6C"));
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie9:
                                        AddMessageSignpostToTile(Chunk, tile, Random, Language.Current.GetValue("Notice_GroundLevelTutorial6D"));
                                        break;
                                }
                                break;
                            case DungeonNodeType.GroundLevelTutorial7:
                            // The destroyed variant shares every marker mapping with the intact
                            // tutorial 7.
                            case DungeonNodeType.GroundLevelTutorial7Destroyed:
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie1:
                                        AddMessageTombstoneToTile(Chunk, tile, Random, Language.Current.GetValue("Epitaph_GroundLevelTutorial7"));
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie2:
                                        // The miniboss spawns only when the node is flagged as a
                                        // boss chunk. Otherwise marker 2 places nothing and is
                                        // simply reset by the cleanup pass.
                                        if (Chunk.Metadata.DungeonNode.IsBossChunk)
                                            AddBossToTile(Chunk, tile, Random, GameEntityType.SkelebotGiant, BossType.Miniboss);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie3:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.IcicleLeaper);
                                        break;
                                }
                                break;
                            #endregion
                            #region Interior Tutorial A
                            case DungeonNodeType.InteriorAtriumTutorialBuildingA:
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie1:
                                        AddMessageTombstoneToTile(Chunk, tile, Random, Language.Current.GetValue("Epitaph_InteriorAtriumTutorialBuildingA1"));
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie3:
                                        AddDeployableItemCofferToTile(Chunk, tile, Random, GameEntityType.WoodPlatform, 30);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie4:
                                        // Another format-string notice. The inserted text is the
                                        // readable binding for OpenInventory_Enchants2.
                                        AddMessageSignpostToTile(Chunk, tile, Random, String.Format(Language.Current.GetValue("Notice_InteriorAtriumTutorialBuildingA3"),
                                            Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.OpenInventory_Enchants2)));
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie5:
                                        AddEnchantCofferToTile(Chunk, tile, Random, InventoryItemType.LightEmittingEnchant);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie6:
                                        // Draws from the UndergroundOrInteriorSidelinkFrom
                                        // tileset. The general sidelink section near the end of
                                        // Execute also uses this tileset for each live
                                        // SideLinksFrom entry.
                                        AddGameEntityToTile(Chunk, Context, tile, Random, "UndergroundOrInteriorSidelinkFrom");
                                        break;
                                }
                                break;
                            case DungeonNodeType.InteriorLivingRoom1TutorialBuildingA:
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie1:
                                        AddMessageTombstoneToTile(Chunk, tile, Random, Language.Current.GetValue("Epitaph_InteriorLivingRoom1TutorialBuildingA"));
                                        break;
                                }
                                break;
                            // Three rooms share one mapping: marker 1 becomes the same
                            // destroyed-room notice in each.
                            case DungeonNodeType.InteriorLivingRoom3TutorialBuildingA:
                            case DungeonNodeType.InteriorBedroom1TutorialBuildingA:
                            case DungeonNodeType.InteriorBedroom5TutorialBuildingA:
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie1:
                                        AddMessageSignpostToTile(Chunk, tile, Random, Language.Current.GetValue("Notice_ZTutorialDestroyedRoomNote"));
                                        break;
                                }
                                break;
                            case DungeonNodeType.InteriorBedroom2TutorialBuildingA:
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie1:
                                        // A pickup of 8 UpgradeStone single-use objects. One item
                                        // object is created and added 8 times.
                                        AddSingleUseAbilityObjectPickupToTile(Chunk, tile, Random, AbilityType.UpgradeStone, 8);
                                        break;
                                }
                                break;
                            case DungeonNodeType.InteriorBedroom3TutorialBuildingA:
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie1:
                                        // Marker 1 is recognised here but places nothing. Its tile
                                        // and its neighbours are still reset by the cleanup pass.
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie2:
                                        AddMessageSignpostToTile(Chunk, tile, Random, Language.Current.GetValue("Notice_ZTutorialStashRoomNote"));
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie3:
                                        AddSpellGemCofferToTile(Chunk, tile, Random, AbilityType.StormDash);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie4:
                                        AddSingleUseAbilityObjectPickupToTile(Chunk, tile, Random, AbilityType.UpgradeStone, 8);
                                        break;
                                }
                                break;
                            case DungeonNodeType.InteriorBedroom4TutorialBuildingA:
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie1:
                                        //not currently used
                                        break;
                                }
                                break;
                            case DungeonNodeType.InteriorBedroom6TutorialBuildingA:
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie1:
                                        AddMessageTombstoneToTile(Chunk, tile, Random, Language.Current.GetValue("Epitaph_ZTutorialBedroom6TutorialBuildingA"));
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie2:
                                        AddSpellGemCofferToTile(Chunk, tile, Random, AbilityType.BallLightning);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie3:
                                        // The To end of a sidelink, drawn from the same tileset
                                        // name that the general sidelink section uses for
                                        // SideLinksTo entries.
                                        AddGameEntityToTile(Chunk, Context, tile, Random, "UndergroundOrInteriorSidelinkTo");
                                        break;
                                }
                                break;
                            #endregion
                            #region Underground Tutorial A
                            case DungeonNodeType.UndergroundTutorial1:
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie0:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.IcicleLeaper);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie1:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.GraniteOutcrop);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie2:
                                        AddMessageTombstoneToTile(Chunk, tile, Random, Language.Current.GetValue("Epitaph_ZUndergroundTutorial1"));
                                        break;
                                }
                                break;
                            case DungeonNodeType.UndergroundTutorial2:
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie0:
                                        // Passing several types makes the helper pick one entry
                                        // uniformly by index. Listing Skelebot three times and
                                        // SkelebotSniper once gives the plain Skelebot three
                                        // chances in four at this tile.
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.Skelebot, GameEntityType.Skelebot, GameEntityType.Skelebot, GameEntityType.SkelebotSniper);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie1:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.GraniteOutcrop);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie2:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.QuartzRockOutcrop);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie3:
                                        AddGameEntityToTile(Chunk, Context, tile, Random, "UndergroundOrInteriorSidelinkFrom");
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie4:
                                        AddMessageSignpostToTile(Chunk, tile, Random, Language.Current.GetValue("Notice_ZTutorialUndergroundDeadEndNote"));
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie5:
                                        AddMessageTombstoneToTile(Chunk, tile, Random, Language.Current.GetValue("Epitaph_UndergroundTutorial2"));
                                        break;
                                }
                                break;
                            case DungeonNodeType.UndergroundTutorial3:
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie0:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.Skelebot, GameEntityType.Skelebot, GameEntityType.Skelebot, GameEntityType.SkelebotSniper);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie1:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.GraniteOutcrop);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie2:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.QuartzRockOutcrop);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie3:
                                        // A pickup holding 40 green shards. Underground tutorial 3
                                        // also places 40 purple shards on marker 5, and tutorial 4
                                        // places 60 yellow and 60 white shards on markers 3 and 4.
                                        AddMaterialTypeCacheToTile(Chunk, tile, Random, MaterialType.ConsciousnessShardGreen, 40);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie4:
                                        AddMessageSignpostToTile(Chunk, tile, Random, Language.Current.GetValue("Notice_ZTutorialUndergroundDeadEndNote"));
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie5:
                                        AddMaterialTypeCacheToTile(Chunk, tile, Random, MaterialType.ConsciousnessShardPurple, 40);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie6:
                                        AddMessageTombstoneToTile(Chunk, tile, Random, Language.Current.GetValue("Epitaph_ZTutorialUnderground3"));
                                        break;
                                }
                                break;
                            case DungeonNodeType.UndergroundTutorial4:
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie0:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.Skelebot, GameEntityType.Skelebot, GameEntityType.Skelebot, GameEntityType.SkelebotSniper);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie1:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.GraniteOutcrop);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie2:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.QuartzRockOutcrop);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie3:
                                        AddMaterialTypeCacheToTile(Chunk, tile, Random, MaterialType.ConsciousnessShardYellow, 60);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie4:
                                        AddMaterialTypeCacheToTile(Chunk, tile, Random, MaterialType.ConsciousnessShardWhite, 60);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie5:
                                        AddMessageTombstoneToTile(Chunk, tile, Random, Language.Current.GetValue("Epitaph_ZTutorialUnderground4"));
                                        break;
                                }
                                break;
                            case DungeonNodeType.UndergroundTutorial5:
                            case DungeonNodeType.UndergroundTutorial5Destroyed:
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie0:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.Bat);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie1:
                                        // As in ground-level tutorial 7, the GiantShadowBat
                                        // miniboss appears only in a boss chunk. Both underground
                                        // tutorial 5 variants share this mapping.
                                        if (Chunk.Metadata.DungeonNode.IsBossChunk)
                                            AddBossToTile(Chunk, tile, Random, GameEntityType.GiantShadowBat, BossType.Miniboss);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie2:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.RedSlime);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie3:
                                        AddMaterialTypeCacheToTile(Chunk, tile, Random, MaterialType.ConsciousnessShardPurple, 30);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie4:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.RedYellowSlime);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie5:
                                        AddSingleUseAbilityObjectPickupToTile(Chunk, tile, Random, AbilityType.UpgradeStone, 16);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie6:
                                        AddGameEntityToTile(Chunk, Context, tile, Random, "UndergroundOrInteriorSidelinkTo");
                                        break;
                                }
                                break;
                            case DungeonNodeType.UndergroundTutorial6:
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie0:
                                        // Weighted pick again: IcicleLeaper is listed three times
                                        // and Bat once, so the leaper wins three times in four.
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.IcicleLeaper, GameEntityType.IcicleLeaper, GameEntityType.IcicleLeaper, GameEntityType.Bat);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie1:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.WorkbenchSpellgem);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie2:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.BlueSapphireVein);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie3:
                                        //not currently used
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie4:
                                        AddMaterialTypeCacheToTile(Chunk, tile, Random, MaterialType.ConsciousnessShardGreen, 40);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie5:
                                        // The warp note's format string receives the readable
                                        // binding for OpenRegionMap.
                                        AddMessageSignpostToTile(Chunk, tile, Random, String.Format(Language.Current.GetValue("Notice_ZTutorialUndergroundWarpNote"),
                                            Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.OpenRegionMap)));
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie6:
                                        AddMessageSignpostToTile(Chunk, tile, Random, Language.Current.GetValue("Notice_ZTutorialUndergroundGemVeinNote"));
                                        break;
                                }
                                break;
                            case DungeonNodeType.UndergroundTutorial7:
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie0:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.Skelebot, GameEntityType.Skelebot, GameEntityType.Skelebot, GameEntityType.SkelebotSniper);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie1:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.WorkbenchSpellgem);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie2:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.GreenJadeVein);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie3:
                                        //not currently used
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie4:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.RedYellowSlime);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie5:
                                        AddMessageSignpostToTile(Chunk, tile, Random, Language.Current.GetValue("Notice_ZTutorialUndergroundWarpNote"));
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie6:
                                        AddMessageSignpostToTile(Chunk, tile, Random, Language.Current.GetValue("Notice_ZTutorialUndergroundGemVeinNote"));
                                        break;
                                }
                                break;
                            #endregion
                            //empty until we need something
                            case DungeonNodeType.InteriorLivingRoom2TutorialBuildingA:
                                break;

                            #region Warp Gate
                            // The interior warp gate room: marker 1 is the door back outside, and
                            // markers 2 and 3 are two tip signposts. The advanced tip is formatted
                            // with the region-map key binding.
                            case DungeonNodeType.InteriorWarpGate:
                                switch (tile.BehaviorType) {
                                    case TileBehaviorType.EntitySpecialGoodie1:
                                        AddGameEntityToTile(Chunk, tile, Random, GameEntityType.DoorInteriorWarpGateToExterior);
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie2:
                                        AddMessageSignpostToTile(Chunk, tile, Random, Language.Current.GetValue("WarpGate_Tip"));
                                        break;
                                    case TileBehaviorType.EntitySpecialGoodie3:
                                        AddMessageSignpostToTile(Chunk, tile, Random, String.Format(Language.Current.GetValue("WarpGate_AdvancedTip"),
                                            Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.OpenRegionMap)));
                                        break;
                                }
                                break;
                            #endregion

                            // These mission and special-room node types are listed with no
                            // placement, so any markers painted in them place nothing in this
                            // scan. They are still reset by the cleanup pass, and these rooms get
                            // their content from the later node-type sections.
                            case DungeonNodeType.GroundLevelMissionStagingArea:
                                //left intentionally blank
                                break;
                            case DungeonNodeType.GroundLevelMutualBaseAttackBattleground:
                                //left intentionally blank
                                break;
                            case DungeonNodeType.GroundLevelSecretMissionEntrance:
                                //left intentionally blank
                                break;
                            case DungeonNodeType.InteriorSecretMissionEntrance:
                                //left intentionally blank
                                break;
                            case DungeonNodeType.UndergroundSecretMissionEntrance:
                                //left intentionally blank
                                break;
                            case DungeonNodeType.InteriorNPCRescueMission:
                                //left intentionally blank
                                break;
                            case DungeonNodeType.InteriorMissionStagingArea:
                                //left intentionally blank
                                break;
                            case DungeonNodeType.UndergroundMissionStagingArea:
                                //left intentionally blank
                                break;
                            case DungeonNodeType.InteriorLargeRoomsMiscellaneous:
                                //left intentionally blank
                                break;
                            case DungeonNodeType.InteriorStealthBoss:
                                //left intentionally blank
                                break;
                            case DungeonNodeType.UndergroundStealthBoss:
                                //left intentionally blank
                                break;
                            case DungeonNodeType.UndergroundNPCRescueMission:
                                //left intentionally blank
                                break;
                            case DungeonNodeType.UndergroundBossGangChamber:
                                //left intentionally blank
                                break;
                            case DungeonNodeType.InteriorBossGangRoom:
                                //left intentionally blank
                                break;
                            case DungeonNodeType.InteriorLavaEscapeRoom:
                                //left intentionally blank
                                break;
                            case DungeonNodeType.UndergroundLavaEscapeChamber:
                                //left intentionally blank
                                break;
                            case DungeonNodeType.UndergroundFormerSwitchRoom:
                                //left intentionally blank
                                break;
                        }
                        break;
                }
            }
        }
        #endregion

        #region Goodie Cleanup
        // Runs only after the population scan has finished, so every marker has already been acted
        // on. Each marker tile and its immediate left and right neighbours are reset to Normal. A
        // neighbour that was itself a marker gets reset before this loop reaches it; it is then no
        // longer a marker, but it had already been handled in the scan.
        for (int rowInChunk = 0; rowInChunk < Chunk.CurrentHeightInTiles; rowInChunk++) {
            for (int colInChunk = 0; colInChunk < Chunk.CurrentWidthInTiles; colInChunk++) {
                Tile tile = Chunk.Tiles[rowInChunk][colInChunk];
                switch (tile.BehaviorType) {
                    case TileBehaviorType.EntitySpecialGoodie1:
                    case TileBehaviorType.EntitySpecialGoodie2:
                    case TileBehaviorType.EntitySpecialGoodie3:
                    case TileBehaviorType.EntitySpecialGoodie4:
                    case TileBehaviorType.EntitySpecialGoodie5:
                    case TileBehaviorType.EntitySpecialGoodie6:
                    case TileBehaviorType.EntitySpecialGoodie7:
                    case TileBehaviorType.EntitySpecialGoodie8:
                    case TileBehaviorType.EntitySpecialGoodie9:
                    case TileBehaviorType.EntitySpecialGoodie0:
                        ClearTileBehaviorTypesToLeftAndRight(Chunk, tile);
                        break;
                }
            }
        }
        #endregion
        
        // Fixtures that do not depend on painted markers. Only the settlement and the two NPC
        // rescue node types are handled here; every other node type passes through this switch
        // unchanged.
        switch ( Chunk.Metadata.DungeonNode.NodeType ) {
            #region General Special Cases
            // Builds the settlement in a fixed order: first-pass entity types, the welcome
            // signpost, second-pass types, two coffers, a light enchant and the optional catch-up
            // enchants. Every search uses the front sort with the usual-range flag on. Each entity
            // is added before the next search, so the order of these calls decides which objects
            // are in place first.
            case DungeonNodeType.GroundLevelSettlement: {
                    #region First Pass Entities
                    GameEntityType entityType = GameEntityType.None;
                    // One search and one add per entry in the first-pass type array, in array
                    // order. The resulting entity is not kept or changed afterwards.
                    for ( int i = 0; i < InventoryItemTypeData.FirstPassSettlementEntityTypes.Length; i++ ) {
                        entityType = InventoryItemTypeData.FirstPassSettlementEntityTypes[i];
                        ZenmevelPoint location =
                            Chunk.GetRandomLocationForNewEntityOfType( entityType,
                                                                          FindLocationType.ForBossORNPC,
                                                                          CollisionFlags.None, PlayerCollisionType.None, 500,
                                                                          true,//yes, do try to stay in the usual range
                                                                          useFrontmostSortMethod,
                                                                          Override.None,
                                                                          Random );
                        GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity( entityType,
                                                                                      location,
                                                                                      1f, Random );
                    }
                    #endregion
                    #region Welcome Sign Message
                    // The welcome sign is placed between the two entity passes with the same front
                    // sort, so it is searched for after every first-pass entity is already in the
                    // chunk.
                    AddMessageSignpost( Chunk, Random, useFrontmostSortMethod, Language.Current.GetValue( "Notice_SettlementSignpost" ) );
                    #endregion
                    #region Second Pass Entities
                    for ( int i = 0; i < InventoryItemTypeData.SecondPassSettlementEntityTypes.Length; i++ ) {
                        entityType = InventoryItemTypeData.SecondPassSettlementEntityTypes[i];
                        ZenmevelPoint location =
                            Chunk.GetRandomLocationForNewEntityOfType( entityType,
                                                                      FindLocationType.ForBossORNPC,
                                                                      CollisionFlags.None, PlayerCollisionType.None, 500,
                                                                      true,//yes, do try to stay in the usual range
                                                                      useFrontmostSortMethod,
                                                                      Override.None,
                                                                      Random );
                        GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity( entityType,
                                                                                      location,
                                                                                      1f, Random );
                    }
                    #endregion
                    #region Deployable Items
                    // Two unlimited-item coffers with 30 wood platforms and 30 player crates. Each
                    // coffer receives one item object added 30 times.
                    AddDeployableItemCoffer( Chunk, Random, useFrontmostSortMethod, GameEntityType.WoodPlatform, 30 );
                    AddDeployableItemCoffer( Chunk, Random, useFrontmostSortMethod, GameEntityType.PlayerCrate, 30 );

                    AddEnchantPickup( Chunk, Random, useFrontmostSortMethod, InventoryItemType.MidsizeLightEmittingEnchant );

                    // Each of the ten calls below runs its own random search and adds a container
                    // only when that search returns a non-negative X. Depending on free space,
                    // zero to ten containers can appear.
                    if (World.Instance.GameStartType >= GameStartType.Normal && World.Instance.AllContinents.Count <= 1)
                    {
                        //on an outpost region at the start of a normal or harder game, add a pile of catchup enchants
                        for (int i = 0; i < 10; i++)
                        {
                            AddCatchupEnchantContainer(Chunk, Random);
                        }
                    }
                    #endregion
                }
                break;
            // The rescuable NPC is placed only when the chunk has a region, the mission is known,
            // its descriptor has a live entity, and that entity is not already marked
            // IsNPCBeingRescued. If any check fails, the chunk gets no NPC from this step.
            case DungeonNodeType.InteriorNPCRescueMission:
            case DungeonNodeType.UndergroundNPCRescueMission:
                {
                    if (Chunk.Region != null) {
                        if (playerMission != null) {
                            NPCStateDescriptor potentiallyRescuable = World.Instance.FindDescriptorForNPC(playerMission.RescuableNPCID);
                            if (potentiallyRescuable != null && potentiallyRescuable.Entity != null
                                && !potentiallyRescuable.Entity.GetHasCondition(OngoingConditionType.IsNPCBeingRescued)) {

                                // The NPC goes to the location of the first InvisibleNPCSeedSpot
                                // entity found using FullSimulationChecking. With no such spot,
                                // the NPC is left where it was.
                                GameEntity spot = Chunk.FindFirstGameEntityOfType(GameEntityType.InvisibleNPCSeedSpot, AbsenteeType.FullSimulationChecking);
                                if (spot != null) {
                                    ZenmevelPoint location = spot.CurrentLocation;
                                    potentiallyRescuable.PlaceInChunk(Chunk, location, true);
                                }
                            }
                        }
                    }
                }
                break;
            #endregion
        }

        #region Submission Zones
        // A broken mission-entrance gate goes on the exit chunk of a ground-level dungeon whose
        // ParentMissionTypeID is 0 or below. Dungeons that belong to a mission type skip this.
        if (Chunk.Metadata.DungeonNode.Dungeon.IsGroundLevel && Chunk.Metadata.DungeonNode.IsExitChunk
            && Chunk.Metadata.DungeonNode.Dungeon.ParentMissionTypeID <= 0) {

            GameEntityType type = GameEntityType.MissionEntranceBrokenGate;
            ZenmevelPoint location =
                Chunk.GetRandomLocationForNewEntityOfType(type,
                                                              FindLocationType.ForBossORNPC,
                                                              CollisionFlags.None, PlayerCollisionType.None, 500,
                                                              true,//yes, do try to stay in the usual range
                                                              useFrontmostSortMethod,
                                                              Override.None,
                                                              Random);

            //if we can't stay in the usual range, then gate won't fit, so break instead
            if (location.X <= 0) {//<0 is an error code, but also typically causes a check to fail
                // Falls back to the broken door type with the same search settings. The add below
                // runs with whichever location the last search returned. A null entity raises an
                // assertion through ZenmevelDebugging.
                type = GameEntityType.MissionEntranceBrokenDoor;
                location =
                Chunk.GetRandomLocationForNewEntityOfType(type,
                                                              FindLocationType.ForBossORNPC,
                                                              CollisionFlags.None, PlayerCollisionType.None, 500,
                                                              true,//yes, do try to stay in the usual range
                                                              useFrontmostSortMethod,
                                                              Override.None,
                                                              Random);
            }


            GameEntity entity =
                Chunk.ResultGenerationOnly_AddNewEntity(type,
                                                        location,
                                                        1f, Random);

            if (entity == null) ZenmevelDebugging.ProcessAssertionFailure("ChunkScriptStep_InsertAnySpecialObjects.Execute: failed to spawn MissionEntrancePortal");
        }
        #region MacrogameLocation Population
        // Each macrogame location of the region is checked against this chunk's node type. A
        // matching location can receive a commodity pickup and turns its pending entity requests
        // into queued ability uses.
        if (Chunk.Region != null && Chunk.Region.MacrogameLocations != null)
        {
            List<GameEntityType> possibleNPCTypes = GameEntityTypeActorSubData.AllNPCTypesByTimePeriod[(int)Chunk.Region.TypeData.FromTimePeriod];
            for (int i = 0; i < Chunk.Region.MacrogameLocations.Count; i++)
            {
                MacrogameLocation loc = Chunk.Region.MacrogameLocations[i];
                // allowed starts false, so node types with no case here, and the two blank ones,
                // never populate any location. Example: in a settlement chunk only HumanUsableSite
                // locations with site type Settlement pass, and an EvilOutpost location is
                // skipped.
                bool allowed = false;
                switch(Chunk.Metadata.DungeonNode.NodeType)
                {
                    case DungeonNodeType.GroundLevelSettlement: 
                        allowed = loc.TypeData.Type == MacrogameLocationType.HumanUsableSite && loc.HumanSiteType == HumanSiteType.Settlement;
                        break;
                    case DungeonNodeType.GroundLevelPotentialWindshelter:
                    case DungeonNodeType.GroundLevelActualWindshelter:
                        // Wind shelter chunks, actual or potential, accept human sites typed
                        // WindShelter, Outpost or None.
                        allowed = loc.TypeData.Type == MacrogameLocationType.HumanUsableSite && (loc.HumanSiteType == HumanSiteType.WindShelter || loc.HumanSiteType == HumanSiteType.Outpost 
                            || loc.HumanSiteType == HumanSiteType.None);
                        break;
                    case DungeonNodeType.GroundLevelEvilOutpost:
                        allowed = loc.TypeData.Type == MacrogameLocationType.EvilOutpost;
                        break;
                    case DungeonNodeType.GroundLevelOverlordKeep:
                        allowed = loc.TypeData.Type == MacrogameLocationType.EvilOverlord;
                        break;
                    case DungeonNodeType.GroundLevelTest:
                    case DungeonNodeType.GroundLevelLinkToSubDungeon:
                        //left intentionally blank
                        break;
                }
                //not allowed for this subzone, skip to the next one
                if (!allowed) continue;

                //Attempt to give it its contained commodity
                if (loc.ContainedCommodityType != MaterialType.None)
                {
                    // One pickup holds exactly one commodity item of the contained type. The first
                    // search uses random sort inside the usual range. A result with X of 0 or
                    // below triggers a retry with the range flag off and
                    // Override.ForceAbsolutelyAnywhere. The add happens only when X is not
                    // negative.
                    MaterialTypeData materialType = MaterialTypeData.Lookup[(int)loc.ContainedCommodityType];
                    GameEntityType entityType = GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist;
                    ZenmevelPoint location =
                        Chunk.GetRandomLocationForNewEntityOfType(entityType,
                                                                      FindLocationType.NonBossORNPC,
                                                                      CollisionFlags.None, PlayerCollisionType.None, 400,
                                                                      true,//yes, do try to stay in the usual range
                                                                      SortMethod.Random,
                                                                      Override.None,
                                                                      Random);

                    if (location.X <= 0)
                        location =
                            Chunk.GetRandomLocationForNewEntityOfType(entityType,
                                                                          FindLocationType.NonBossORNPC,
                                                                          CollisionFlags.None, PlayerCollisionType.None, 400,
                                                                          false,//no, DO NOT stay in the usual range
                                                                          SortMethod.Random,
                                                                          Override.ForceAbsolutelyAnywhere,
                                                                          Random);

                    if (location.X >= 0)
                    {
                        GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(entityType,
                                                                                    location,
                                                                                    1f, Random);
                        if (entity != null)
                        {
                            // Created after the entity exists, so a failed add leaves the location
                            // without its commodity instead of holding an item nowhere.
                            InventoryItem resource = InventoryItem.CreateWithBaseMaterial(InventoryItemType.Commodity, loc.ContainedCommodityType);
                            entity.AddItemToInventory(resource);
                        }
                    }
                }

                if (loc.RequestedEntities != null)
                {
                    for (int j = 0; j < loc.RequestedEntities.Count; j++)
                    {
                        MacrogameRequestForEntityGeneration req = loc.RequestedEntities[j];
                        // Each request becomes its own queued
                        // Macrogame_FulfillRequestForEntityGeneration ability, aimed at this
                        // region, this chunk and this macrogame location by their IDs. Generation
                        // itself is left to whatever processes the queue.
                        QueuedAbilityUse useAbility = QueuedAbilityUse.Create(-1, Ability.Create(AbilityType.Macrogame_FulfillRequestForEntityGeneration));
                        useAbility.TargetRegionID = Chunk.RegionPrimaryKeyID;
                        useAbility.TargetChunkID = Chunk.ChunkPrimaryKeyID;
                        useAbility.TargetMacrogameLocationID = loc.MacrogameLocationID;
                        useAbility.MacrogameRequestForEntityGenerationToFulfill = req;
                        Game.Instance.QueueAbilityUse(useAbility);
                    }
                    // Cleared after queuing, so each request is queued only once. Example: a
                    // location with two requests queues two ability uses and ends with an empty
                    // list.
                    loc.RequestedEntities.Clear();
                }
            }
        }
        #endregion
        #endregion

        int pickBoundaryForEscape = -1;
        // The main node-type switch for structures and combat content: settlement workbenches,
        // site structures, the mutual-base battleground, boss and challenge rooms, gem veins, the
        // neutral ilari stone and rising lava.
        switch ( Chunk.Metadata.DungeonNode.NodeType ) {
            #region Workbenches
            // Primary workbenches are searched with the front sort, secondary ones with the
            // outpost sort, one entity per entry of each type array. Because primaries go first,
            // they are placed before any secondary workbench is searched for.
            case DungeonNodeType.GroundLevelSettlement:
                {
                    for (int i = 0; i < InventoryItemTypeData.PrimaryWorkbenchEntityTypes.Length; i++)
                    {
                        GameEntityType type = InventoryItemTypeData.PrimaryWorkbenchEntityTypes[i];
                        ZenmevelPoint result =
                            Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                          FindLocationType.ForBossORNPC,
                                                                          CollisionFlags.None, PlayerCollisionType.None, 500,
                                                                          true,//yes, do try to stay in the usual range
                                                                          useFrontmostSortMethod,
                                                                          Override.None,
                                                                          Random);
                        GameEntity entity =
                            Chunk.ResultGenerationOnly_AddNewEntity(type,
                                                                    result,
                                                                    1f, Random);
                    }
                    for (int i = 0; i < InventoryItemTypeData.SecondaryWorkbenchEntityTypes.Length; i++) {
                        GameEntityType type = InventoryItemTypeData.SecondaryWorkbenchEntityTypes[i];
                        ZenmevelPoint result =
                            Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                          FindLocationType.ForBossORNPC,
                                                                          CollisionFlags.None, PlayerCollisionType.None, 500,
                                                                          true,//yes, do try to stay in the usual range
                                                                          useBackmostSortMethod_ForNPCOutposts,
                                                                          Override.None,
                                                                          Random);
                        GameEntity entity =
                            Chunk.ResultGenerationOnly_AddNewEntity(type,
                                                                    result,
                                                                    1f, Random);
                    }
                }
                break;
            #endregion

            #region Site Structures
            // type starts as PotentialWindShelterSite, which GroundLevelPotentialWindshelter
            // keeps. The other four node types swap in WindShelter, RareCommodityTower,
            // EvilOutpost or EvilOverlordKeep. Each gets one random-sort search and one add.
            case DungeonNodeType.GroundLevelPotentialWindshelter:
            case DungeonNodeType.GroundLevelActualWindshelter:
            case DungeonNodeType.GroundLevelBossTower:
            case DungeonNodeType.GroundLevelEvilOutpost:
            case DungeonNodeType.GroundLevelOverlordKeep:
                {
                    GameEntityType type = GameEntityType.PotentialWindShelterSite;
                    SortMethod sort = SortMethod.Random;
                    OngoingCondition condition = null;
                    switch (Chunk.Metadata.DungeonNode.NodeType) {
                        case DungeonNodeType.GroundLevelActualWindshelter:
                            type = GameEntityType.WindShelter;
                            break;
                        case DungeonNodeType.GroundLevelBossTower:
                            type = GameEntityType.RareCommodityTower;
                            break;
                        case DungeonNodeType.GroundLevelEvilOutpost:
                            type = GameEntityType.EvilOutpost;
                            break;
                        case DungeonNodeType.GroundLevelOverlordKeep:
                            type = GameEntityType.EvilOverlordKeep;
                            break;
                    }
                    if (type != GameEntityType.None) {
                        ZenmevelPoint location =
                            Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                          FindLocationType.NonBossORNPC,
                                                                          CollisionFlags.None, PlayerCollisionType.None, 500,
                                                                          true,//yes, do try to stay in the usual range
                                                                          sort,
                                                                          Override.None,
                                                                          Random);
                        GameEntity entity =
                            Chunk.ResultGenerationOnly_AddNewEntity(type,
                                                                    location,
                                                                    1f, Random);
                        if (entity != null && condition != null)
                            entity.AddOngoingCondition(condition);
                    }
                }
                break;
            #endregion

            #region Mutual Base Attack Battleground
            // The enemy base takes the rightmost spot and the ally base the leftmost. Each base
            // gets its generating ongoing condition, and its position is recorded only when the
            // entity was actually created. Both recorded points start at ZeroZeroPoint.
            case DungeonNodeType.GroundLevelMutualBaseAttackBattleground:
                {
                    ZenmevelPoint enemyBaseLocation = ZenmevelPoint.ZeroZeroPoint;
                    ZenmevelPoint allyBaseLocation = ZenmevelPoint.ZeroZeroPoint;

                    GameEntityType type = GameEntityType.EnemyMissionBase;
                    SortMethod sort = SortMethod.RightmostAvailable;
                    OngoingCondition condition = OngoingCondition.Create(OngoingConditionType.EnemyMissionBaseGeneratesEntitiesOverTime);
                    ZenmevelPoint location =
                        Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                      FindLocationType.NonBossORNPC,
                                                                      CollisionFlags.None, PlayerCollisionType.None, 500,
                                                                      true,//yes, do try to stay in the usual range
                                                                      sort,
                                                                      Override.None,
                                                                      Random);
                    GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(type, location, 1f, Random);
                    if (entity != null) {
                        entity.AddOngoingCondition(condition);
                        enemyBaseLocation = entity.CurrentLocation;
                    }

                    type = GameEntityType.AllyMissionBase;
                    sort = SortMethod.LeftmostAvailable;
                    condition = OngoingCondition.Create(OngoingConditionType.AllyMissionBaseGeneratesEntitiesOverTime);
                    location =
                        Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                      FindLocationType.NonBossORNPC,
                                                                      CollisionFlags.None, PlayerCollisionType.None, 500,
                                                                      true,//yes, do try to stay in the usual range
                                                                      sort,
                                                                      Override.None,
                                                                      Random);
                    entity = Chunk.ResultGenerationOnly_AddNewEntity(type, location, 1f, Random);
                    if (entity != null) {
                        entity.AddOngoingCondition(condition);
                        allyBaseLocation = entity.CurrentLocation;
                    }

                    // Elemental towers are seeded only when both bases were created with a
                    // positive X. They are placed along the row at the enemy base's Y, between a
                    // start X and a limit set by the chunk width and the enemy base.
                    if (enemyBaseLocation.X > 0 && allyBaseLocation.X > 0) {
                        int stepX = 1408;
                        int startX = 2560;
                        // Subtraction binds tighter than the shift, so this is (width in tiles
                        // minus 20) times 64. Example: a chunk 100 tiles wide gives 80 << 6 =
                        // 5120.
                        int endX = Chunk.CurrentWidthInTiles - 20 << 6;
                        // Keeps towers short of the enemy base by four times its actor half-width.
                        // Example: base X 6000 and half-width 100 give a limit of 5600. The
                        // smaller of this and the width bound is used.
                        int limitX = enemyBaseLocation.X - (GameEntityTypeData.Lookup[(int)GameEntityType.EnemyMissionBase].BaseCollisionWithActorHalfWidth << 2);
                        if (endX > limitX) endX = limitX;

                        // Walks seed points 1408 apart from X 2560. Example: with endX 5120,
                        // points 2560 and 3968 are tried, and 5376 stops the loop, so at most two
                        // towers appear. Each seed point picks a random tower type between RedFire
                        // and PurpleEntropy, inclusive.
                        for (int seedX = startX; seedX < endX; seedX += stepX) {
                            type = (GameEntityType)Random.NextInclus((int)GameEntityType.EnemyMissionTower_RedFire,
                                                                     (int)GameEntityType.EnemyMissionTower_PurpleEntropy);
                            ZenmevelPoint focalPoint = ZenmevelPoint.Create(seedX, enemyBaseLocation.Y);
                            // Collects seed-ready tiles near the focal point for this tower's
                            // seeding type. With none found, this seed point is skipped without
                            // any location search.
                            Chunk.FillBoundedSeedReadyTilesNearFocalPoint(focalPoint, GameEntityTypeData.Lookup[(int)type].CollisionProfile.SeedingType, 2, 50);
                            if (Chunk.TilesNearFocalPoint.Count <= 0)
                                continue;

                            // Uses LowestAvailable so the tower takes the lowest free spot among
                            // those tiles. A search with X of 0 or below, or a null entity, skips
                            // the seed point.
                            sort = SortMethod.LowestAvailable;
                            location =
                                Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                              FindLocationType.NonBossORNPC,
                                                                              CollisionFlags.None, PlayerCollisionType.None, 500,
                                                                              true,//yes, do try to stay in the usual range
                                                                              sort,
                                                                              Override.None,
                                                                              Random);
                            if (location.X <= 0)
                                continue;
                            entity = Chunk.ResultGenerationOnly_AddNewEntity(type, location, 1f, Random);
                            if (entity == null)
                                continue;
                            // Adds 50 extra elemental modifier for one random element from RedFire
                            // through PurpleEntropy. This element is drawn separately from the
                            // tower type, so the two need not match.
                            MagicElement element = (MagicElement)Random.Next((int)MagicElement.RedFire,
                                                                             1 + (int)MagicElement.PurpleEntropy);
                            entity.CharacterInstanceSubData.AddToExtraElementalModifier(element, 50);
                        }
                    }
                }
                break;
            #endregion

            case DungeonNodeType.GroundLevelTest:
                {
                    
                }
                break;
            case DungeonNodeType.GroundLevelLinkToSubDungeon:
                {
                }
                break;

            #region BAAAAASSSSSSSSSSSSSS
            // Boss, gang and challenge rooms share one routine. The inner switch sets how many
            // drawn enemies to seed, whether they become bosses, which migration pool to draw
            // from, and how many towers, scouts and draconites to add afterwards.
            case DungeonNodeType.GroundLevelOutdoorBoss:
            case DungeonNodeType.UndergroundBoss:
            case DungeonNodeType.InteriorGeneralBoss:
            case DungeonNodeType.InteriorStealthBoss:
            case DungeonNodeType.UndergroundStealthBoss:
            case DungeonNodeType.UndergroundBossGangChamber:
            case DungeonNodeType.InteriorBossGangRoom:
            case DungeonNodeType.UndergroundUmbraVortexChamber:
            case DungeonNodeType.UndergroundFixTheAnachronismsChamber:
            case DungeonNodeType.InteriorFixTheAnachronismsRoom:
            case DungeonNodeType.GroundLevelJourneyToPerfection:
            case DungeonNodeType.InteriorJourneyToPerfection:
            case DungeonNodeType.UndergroundJourneyToPerfection:
            case DungeonNodeType.GroundLevelScoutEscape:
            case DungeonNodeType.InteriorScoutEscape:
            case DungeonNodeType.UndergroundScoutEscape:
            case DungeonNodeType.GroundLevelDraconiteDunk:
            case DungeonNodeType.InteriorDraconiteDunk:
            case DungeonNodeType.UndergroundDraconiteDunk:
            {
                // Defaults: a node type that only reaches the default case seeds nothing and adds
                // nothing. The settings below switch on each part for the node types that use it.
                BossType bossType = BossType.Miniboss;
                int pickXAsSeedsCount = 0;
                bool useMicroboss = false;
                MigrationType migrationType = MigrationType.Normal;
                bool useStrictRangesForModifiedCharacators = false;
                int numberOfAntiAirRoboticTowers = 0;
                int numberOfEnemyScouts = 0;
                SortMethod sortMethod = SortMethod.Random;
                int numberOfDraconites = 0;
                // Summary of the settings: plain boss rooms seed 1 miniboss; gang rooms seed 3
                // minibosses from the microboss bag; umbra vortex chambers seed 3 to 10
                // microbosses. Anachronism rooms seed 10 plain enemies twice. Journey and scout
                // rooms seed 60 plain enemies plus 20 towers, and scout rooms add one scout.
                // Draconite rooms seed only 3 draconites.
                switch (Chunk.Metadata.DungeonNode.NodeType)
                {
                    default:
                        break;
                    case DungeonNodeType.GroundLevelOutdoorBoss:
                    case DungeonNodeType.UndergroundBoss:
                    case DungeonNodeType.InteriorGeneralBoss:
                    case DungeonNodeType.InteriorStealthBoss:
                    case DungeonNodeType.UndergroundStealthBoss:
                        pickXAsSeedsCount = 1;
                        useStrictRangesForModifiedCharacators = true;
                        break;
                    case DungeonNodeType.UndergroundBossGangChamber:
                    case DungeonNodeType.InteriorBossGangRoom:
                        pickXAsSeedsCount = 3;
                        useMicroboss = true;
                        useStrictRangesForModifiedCharacators = true;
                        break;
                    case DungeonNodeType.UndergroundUmbraVortexChamber:
                        // The seed count grows with the highest unlocked umbra vortex enemy-count mechanic: 10,
                        // then 8, 5, or 3 when none is unlocked.
                        if (GameMechanicTypeData.Lookup[(int)GameMechanicType.UmbraVortex_TenEnemiesPer].IsUnlockedCalculated) pickXAsSeedsCount = 10;
                        else if (GameMechanicTypeData.Lookup[(int)GameMechanicType.UmbraVortex_EightEnemiesPer].IsUnlockedCalculated) pickXAsSeedsCount = 8;
                        else if (GameMechanicTypeData.Lookup[(int)GameMechanicType.UmbraVortex_FiveEnemiesPer].IsUnlockedCalculated) pickXAsSeedsCount = 5;
                        else pickXAsSeedsCount = 3;
                        useStrictRangesForModifiedCharacators = true;
                        useMicroboss = true;
                        bossType = BossType.MicroBoss;
                        break;
                    case DungeonNodeType.UndergroundFixTheAnachronismsChamber:
                    case DungeonNodeType.InteriorFixTheAnachronismsRoom:
                        pickXAsSeedsCount = 10;
                        useMicroboss = true;
                        bossType = BossType.None;
                        migrationType = MigrationType.SeedFromRegionTypesOnContinentThatIsNotFromTheLocalTimePeriod;
                        break;
                    case DungeonNodeType.GroundLevelJourneyToPerfection:
                    case DungeonNodeType.InteriorJourneyToPerfection:
                    case DungeonNodeType.UndergroundJourneyToPerfection:
                        pickXAsSeedsCount = 60;
                        numberOfAntiAirRoboticTowers = 20;
                        bossType = BossType.None;
                        break;
                    case DungeonNodeType.GroundLevelScoutEscape:
                    case DungeonNodeType.InteriorScoutEscape:
                    case DungeonNodeType.UndergroundScoutEscape:
                        pickXAsSeedsCount = 60;
                        numberOfAntiAirRoboticTowers = 20;
                        numberOfEnemyScouts = 1;
                        bossType = BossType.None;
                        switch (Chunk.Metadata.DungeonNode.NodeType)
                        {
                            case DungeonNodeType.GroundLevelScoutEscape:
                                sortMethod = SortMethod.LeftmostAvailable;
                                break;
                            case DungeonNodeType.UndergroundScoutEscape:
                                int whichOne = 0;
                                if (pickBoundaryForEscape > 0)
                                    whichOne = pickBoundaryForEscape;
                                else
                                    whichOne = Random.Next(0, 4);
                                // whichOne is drawn with Random.Next(0, 4): 0 gives
                                // LowestAvailable, 1 HighestAvailable, 2 RightmostAvailable, and
                                // anything else LeftmostAvailable. The chosen sort is used for the
                                // scout and any draconites in this room.
                                if (whichOne == 0)
                                    sortMethod = SortMethod.LowestAvailable;
                                else if (whichOne == 1)
                                    sortMethod = SortMethod.HighestAvailable;
                                else if (whichOne == 2)
                                    sortMethod = SortMethod.RightmostAvailable;
                                else
                                    sortMethod = SortMethod.LeftmostAvailable;
                                break;
                            case DungeonNodeType.InteriorScoutEscape:
                                sortMethod = SortMethod.LowestAvailable;
                                break;
                        }
                        break;
                    case DungeonNodeType.GroundLevelDraconiteDunk:
                    case DungeonNodeType.InteriorDraconiteDunk:
                    case DungeonNodeType.UndergroundDraconiteDunk:
                        numberOfDraconites = 3;
                        bossType = BossType.None;
                        break;
                }
                FindLocationType typeThatCanBeAnyLocation = bossType == BossType.None ? FindLocationType.NonBossORNPC : FindLocationType.NonBossORNPC;
                //first generate the regular enemies
                if (pickXAsSeedsCount > 0)
                {
                    //choose the enemies to seed in this zone
                    Chunk.FillEffectiveEntityDrawBag(bossType, useMicroboss, migrationType);

                    // Each seed slot tries up to 100 draws. A draw counts only when the drawn type
                    // gets a location with X above 0. Draws use PickRandomItemAndReplace, so one
                    // type can win several slots unless its own prune list removes it.
                    for (int i = 0; i < pickXAsSeedsCount; i++)
                    {
                        GameEntityType type = GameEntityType.None;
                        ZenmevelPoint loc = ZenmevelPoint.ZeroZeroPoint;

                        int attempts = 0;
                        while (type == GameEntityType.None && attempts < 100)
                        {
                            // The draw bag is read through Region.workingEntityDrawBag.
                            // Chunk.FillEffectiveEntityDrawBag is called just before this loop
                            // with the room's boss type, microboss flag and migration type.
                            type = Region.workingEntityDrawBag.PickRandomItemAndReplace(Random);
                            loc =
                                Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                              typeThatCanBeAnyLocation,
                                                                              CollisionFlags.None, PlayerCollisionType.None, 1000,
                                                                              false, SortMethod.Random, Override.None, Random);
                            // The forced retry is only used in strict-range nodes. A result of
                            // zero or less is treated as failure in this routine.
                            if (loc.X <= 0 && useStrictRangesForModifiedCharacators)
                                loc =
                                    Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                                  typeThatCanBeAnyLocation,
                                                                                  CollisionFlags.None, PlayerCollisionType.None, 1000,
                                                                                  false, SortMethod.Random, Override.ForceAbsolutelyAnywhere, Random);
                            // After 100 failed attempts the slot ends with type None and is
                            // skipped. A crowded chunk can therefore end up with fewer enemies
                            // than pickXAsSeedsCount.
                            if (loc.X <= 0)
                            {
                                //Can't just evaluate as loop condition, as type is a local var
                                type = GameEntityType.None;
                            }
                            attempts++;
                        }
                        //Only add non-Nones
                        if (type != GameEntityType.None && loc.X > 0)
                        {
                            // Copies after the first run their own search. When that search fails,
                            // they reuse firstPoint, so a type with NumberToSeedWhenMiniBoss of 3
                            // always gets three add calls, overlapping if space runs out.
                            ZenmevelPoint firstPoint = loc;

                            GameEntityTypeData entityType = GameEntityTypeData.Lookup[(int)type];
                            for (int j = 0; j < entityType.ActorSubData.NumberToSeedWhenMiniBoss; j++)
                            {
                                if (j > 0)
                                {
                                    loc =
                                        Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                                      typeThatCanBeAnyLocation,
                                                                                      CollisionFlags.None, PlayerCollisionType.None, 1000,
                                                                                      false, SortMethod.Random, Override.None, Random);
                                    if (loc.X <= 0 && useStrictRangesForModifiedCharacators)
                                        loc =
                                            Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                                          typeThatCanBeAnyLocation,
                                                                                          CollisionFlags.None, PlayerCollisionType.None, 1000,
                                                                                          false, SortMethod.Random, Override.ForceAbsolutelyAnywhere, Random);
                                    //if it fails to find a spot, just overlap
                                    if (loc.X <= 0) loc = firstPoint;
                                }
                                if (loc.X != 0)
                                {
                                    GameEntity entity =
                                        Chunk.ResultGenerationOnly_AddNewEntity(type,
                                                                                loc,
                                                                                1f, Random);
                                    // Applied to every copy whenever bossType is above None. For
                                    // example, each umbra vortex seed becomes a MicroBoss, while
                                    // the anachronism, journey and scout rooms set None and keep
                                    // plain enemies.
                                    if (bossType > BossType.None) entity.TransformIntoBossMonster(bossType);

                                    // A seeded type can list other types to remove from the bag.
                                    // Once it is placed, later slots in this room cannot draw
                                    // those types.
                                    if (entity.TypeData.ActorSubData.RemoveTheseTypesFromTheBagIfThisIsSeededInABossGang != null)
                                    {
                                        for (int z = 0; z < entity.TypeData.ActorSubData.RemoveTheseTypesFromTheBagIfThisIsSeededInABossGang.Length; z++)
                                        {
                                            GameEntityType toRemove = entity.TypeData.ActorSubData.RemoveTheseTypesFromTheBagIfThisIsSeededInABossGang[z];
                                            Region.workingEntityDrawBag.RemoveAnyItemsMatching(toRemove);
                                        }
                                    }
                                }
                            }
                        }

                        // This switch sits inside the per-slot loop. In the stealth rooms
                        // pickXAsSeedsCount is 1, so the stealth-assassination mission exit is
                        // placed once, after the boss.
                        switch (Chunk.Metadata.DungeonNode.NodeType)
                        {
                            case DungeonNodeType.InteriorStealthBoss:
                            case DungeonNodeType.UndergroundStealthBoss:
                                if (playerMission != null)
                                {
                                    switch (playerMission.TypeData.Type)
                                    {
                                        case MissionType.StealthAssassinationInterior:
                                        case MissionType.StealthAssassinationUnderground:
                                            ZenmevelPoint result =
                                                Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.MissionExit,
                                                                                              FindLocationType.NonBossORNPC,
                                                                                              CollisionFlags.None, PlayerCollisionType.None, 400,
                                                                                              true,
                                                                                              SortMethod.Random,
                                                                                              Override.None,
                                                                                              Random);
                                            // The stealth rooms set the strict-range flag, so a
                                            // failed search is retried with the range off and
                                            // ForceAbsolutelyAnywhere. The exit is added when X is
                                            // not negative.
                                            if (result.X <= 0 && useStrictRangesForModifiedCharacators)
                                                result =
                                                    Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.MissionExit,
                                                                                                  FindLocationType.NonBossORNPC,
                                                                                                  CollisionFlags.None, PlayerCollisionType.None, 400,
                                                                                                  false,
                                                                                                  SortMethod.Random,
                                                                                                  Override.ForceAbsolutelyAnywhere,
                                                                                                  Random);
                                            if (result.X >= 0)
                                                Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.MissionExit,
                                                                                        result,
                                                                                        1f, Random);
                                            break;
                                    }
                                }
                                break;
                        }
                    }
                }

                
                //Place the Bosses
                bool needToRepeatMainAssignment = false;
                // Only the anachronism rooms set the out-of-period migration, so only they get a
                // second pass. The bag is refilled from the local time period, and
                // pickXAsSeedsCount more seeds are placed, this time searching with ForBossORNPC.
                // Example: an anachronism room gets 10 out-of-period seeds plus 10 local ones.
                if (migrationType == MigrationType.SeedFromRegionTypesOnContinentThatIsNotFromTheLocalTimePeriod)
                {
                    needToRepeatMainAssignment = true;
                    migrationType = MigrationType.SeedFromRegionTypeOnContinentThatIsFromTheLocalTimePeriod;
                }
                if (needToRepeatMainAssignment)
                {
                    //choose the enemies to seed in this zone
                    Chunk.FillEffectiveEntityDrawBag(bossType, useMicroboss, migrationType);

                    for (int z = 0; z < pickXAsSeedsCount; z++)
                    {
                        GameEntityType type = GameEntityType.None;
                        ZenmevelPoint loc = ZenmevelPoint.ZeroZeroPoint;

                        int attempts = 0;
                        while (type == GameEntityType.None && attempts < 100)
                        {
                            type = Region.workingEntityDrawBag.PickRandomItemAndReplace(Random);
                            loc =
                                Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                              FindLocationType.ForBossORNPC,
                                                                              CollisionFlags.None, PlayerCollisionType.None, 1000,
                                                                              false, SortMethod.Random, Override.None, Random);
                            if (loc.X <= 0 && useStrictRangesForModifiedCharacators)
                                loc =
                                    Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                                  FindLocationType.ForBossORNPC,
                                                                                  CollisionFlags.None, PlayerCollisionType.None, 1000,
                                                                                  false, SortMethod.Random, Override.ForceAbsolutelyAnywhere, Random);
                            if (loc.X <= 0)
                            {
                                //Can't just evaluate as loop condition, as type is a local var
                                type = GameEntityType.None;
                            }
                            attempts++;
                        }
                        if (type != GameEntityType.None && loc.X > 0)
                        {
                            ZenmevelPoint firstPoint = loc;

                            //We need this step separate from the draw one, or there will be cases where the initial missions after the tutorial will not work
                            GameEntityTypeData entityType = GameEntityTypeData.Lookup[(int)type];
                            for (int j = 0; j < entityType.ActorSubData.NumberToSeedWhenMiniBoss; j++)
                            {
                                if (j > 0)
                                {
                                    loc =
                                        Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                                      FindLocationType.ForBossORNPC,
                                                                                      CollisionFlags.None, PlayerCollisionType.None, 1000,
                                                                                      false, SortMethod.Random, Override.None, Random);
                                    if (loc.X <= 0 && useStrictRangesForModifiedCharacators)
                                    loc =
                                        Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                                      FindLocationType.ForBossORNPC,
                                                                                      CollisionFlags.None, PlayerCollisionType.None, 1000,
                                                                                      false, SortMethod.Random, Override.ForceAbsolutelyAnywhere, Random);
                                    //if it fails to find a spot, just overlap
                                    if (loc.X <= 0) loc = firstPoint;
                                }
                                if (loc.X != 0)
                                {
                                    GameEntity entity =
                                        Chunk.ResultGenerationOnly_AddNewEntity(type,
                                                                                loc,
                                                                                1f, Random);
                                    // bossType is None for the anachronism rooms, so in practice
                                    // this transform is skipped on the second pass. Bag pruning
                                    // still applies as in the first pass.
                                    if (bossType > BossType.None) entity.TransformIntoBossMonster(bossType);

                                    if (entity.TypeData.ActorSubData.RemoveTheseTypesFromTheBagIfThisIsSeededInABossGang != null)
                                    {
                                        for (int i = 0; i < entity.TypeData.ActorSubData.RemoveTheseTypesFromTheBagIfThisIsSeededInABossGang.Length; i++)
                                        {
                                            GameEntityType toRemove = entity.TypeData.ActorSubData.RemoveTheseTypesFromTheBagIfThisIsSeededInABossGang[i];
                                            Region.workingEntityDrawBag.RemoveAnyItemsMatching(toRemove);
                                        }
                                    }
                                }
                            }

                        }
                    }
                }


                bool shouldDraw = false;

                // Only the journey and scout rooms set a tower count of 20. Each tower gets up to
                // 100 searches. Neither node type sets the strict-range flag, so the forced retry
                // never runs for them, and a tower whose searches all fail is dropped.
                if (numberOfAntiAirRoboticTowers > 0)
                {
                    shouldDraw = true;
                }
                
                if (shouldDraw)
                {
                    GameEntityType type = GameEntityType.AntiAirRoboticTower;
                    for (int i = 0; i < numberOfAntiAirRoboticTowers; i++)
                    {
                        ZenmevelPoint loc = ZenmevelPoint.ZeroZeroPoint;

                        int attempts = 0;
                        while (loc.X <= 0 && attempts < 100)
                        {
                            loc =
                                Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                              FindLocationType.ForBossORNPC,
                                                                              CollisionFlags.None, PlayerCollisionType.None, 1000,
                                                                              false, SortMethod.Random, Override.None, Random);
                            if (loc.X <= 0 && useStrictRangesForModifiedCharacators)
                                loc =
                                    Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                                  FindLocationType.ForBossORNPC,
                                                                                  CollisionFlags.None, PlayerCollisionType.None, 1000,
                                                                                  false, SortMethod.Random, Override.ForceAbsolutelyAnywhere, Random);
                            attempts++;
                        }
                        if (loc.X > 0)
                        {
                            //We need this step separate from the draw one, or there will be cases where the initial missions after the tutorial will not work
                            GameEntityTypeData entityType = GameEntityTypeData.Lookup[(int)type];
                            if (loc.X != 0)
                            {
                                GameEntity entity =
                                    Chunk.ResultGenerationOnly_AddNewEntity(type,
                                                                            loc,
                                                                            1f, Random);
                            }
                        }
                    }
                }

                shouldDraw = false;

                if (numberOfEnemyScouts > 0)
                {
                    shouldDraw = true;
                }

                if (shouldDraw)
                {
                    // One scout for the scout-escape rooms, searched with the room's sortMethod.
                    // Unlike the towers, every failed search is retried at once with
                    // ForceAbsolutelyAnywhere, with up to 100 rounds.
                    GameEntityType type = GameEntityType.EnemyScout;
                    for (int i = 0; i < numberOfEnemyScouts; i++)
                    {
                        ZenmevelPoint loc = ZenmevelPoint.ZeroZeroPoint;

                        int attempts = 0;
                        while (loc.X <= 0 && attempts < 100)
                        {
                            loc =
                                Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                              FindLocationType.NonBossORNPC,
                                                                              CollisionFlags.None, PlayerCollisionType.None, 1000,
                                                                              false, sortMethod, Override.None, Random);
                            if (loc.X <= 0) loc =
                                    Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                                  FindLocationType.NonBossORNPC,
                                                                                  CollisionFlags.None, PlayerCollisionType.None, 1000,
                                                                                  false, sortMethod, Override.ForceAbsolutelyAnywhere, Random);
                            attempts++;
                        }
                        if (loc.X > 0)
                        {
                            //We need this step separate from the draw one, or there will be cases where the initial missions after the tutorial will not work
                            GameEntityTypeData entityType = GameEntityTypeData.Lookup[(int)type];
                            if (loc.X != 0)
                            {
                                GameEntity entity =
                                    Chunk.ResultGenerationOnly_AddNewEntity(type,
                                                                            loc,
                                                                            1f, Random);
                            }
                        }
                    }
                }


                shouldDraw = false;

                if (numberOfDraconites > 0)
                {
                    shouldDraw = true;
                }

                if (shouldDraw)
                {
                    // Three draconites for the dunk rooms. Their sortMethod is still Random,
                    // because only the scout-escape rooms change it. The search and retry follow
                    // the scout pattern.
                    GameEntityType type = GameEntityType.Draconite;
                    for (int i = 0; i < numberOfDraconites; i++)
                    {
                        ZenmevelPoint loc = ZenmevelPoint.ZeroZeroPoint;

                        int attempts = 0;
                        while (loc.X <= 0 && attempts < 100)
                        {
                            loc =
                                Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                              FindLocationType.NonBossORNPC,
                                                                              CollisionFlags.None, PlayerCollisionType.None, 1000,
                                                                              false, sortMethod, Override.None, Random);
                            if (loc.X <= 0) loc =
                                    Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                                  FindLocationType.NonBossORNPC,
                                                                                  CollisionFlags.None, PlayerCollisionType.None, 1000,
                                                                                  false, sortMethod, Override.ForceAbsolutelyAnywhere, Random);
                            attempts++;
                        }
                        if (loc.X > 0)
                        {
                            //We need this step separate from the draw one, or there will be cases where the initial missions after the tutorial will not work
                            GameEntityTypeData entityType = GameEntityTypeData.Lookup[(int)type];
                            if (loc.X != 0)
                            {
                                GameEntity entity =
                                    Chunk.ResultGenerationOnly_AddNewEntity(type,
                                                                            loc,
                                                                            1f, Random);
                            }
                        }
                    }
                }
                            }
                break;
            #endregion
                
            case DungeonNodeType.UndergroundNormal:
                {
                    
                }
                break;
            case DungeonNodeType.UndergroundLinkToSubDungeon:
                {

                }
                break;
            case DungeonNodeType.UndergroundGemVein:
                // Gem veins are added only the first time the chunk is generated, so regenerating
                // the chunk does not stack more veins. Three types are drawn with replacement from
                // the region's GemVeins bag, so duplicates can occur.
                if (!Chunk.Metadata.HasChunkEverBeenGenerated)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameEntityType entityType = Chunk.Region.TypeData.GemVeins.PickRandomItemAndReplace(Random);
                        ZenmevelPoint position =
                            Chunk.GetRandomLocationForNewEntityOfType(entityType,
                                                                      FindLocationType.NonBossORNPC,
                                                                      CollisionFlags.None, PlayerCollisionType.None, 500,
                                                                      true, SortMethod.Random,
                                                                      Override.None,
                                                                      Random);
                        // Retries without the usual range but with no override. A vein whose two
                        // searches both return X of 0 or below is dropped.
                        if (position.X <= 0)
                            position = Chunk.GetRandomLocationForNewEntityOfType(entityType,
                                                                          FindLocationType.NonBossORNPC,
                                                                          CollisionFlags.None, PlayerCollisionType.None, 500,
                                                                          false,//no, DO NOT stay in the usual range
                                                                          SortMethod.Random,
                                                                          Override.None,
                                                                          Random);
                        if (position.X > 0)
                        {
                            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(entityType,
                                                                                        position,
                                                                                        1f, Random);
                        }
                    }
                }
                break;
            case DungeonNodeType.UndergroundNeutralIlariStone:
                {
                    // Removes every NPC descriptor tied to this chunk, either by chunk ID or
                    // because its entity currently stands here, and marks the world as needing a
                    // save. Decrementing i after RemoveAt keeps the next descriptor from being
                    // skipped when the list shifts left.
                    for (int i = 0; i < World.Instance.NPCStateDescriptors.Count; i++)
                    {
                        NPCStateDescriptor desc = World.Instance.NPCStateDescriptors[i];
                        if (desc.ChunkID == Chunk.ChunkPrimaryKeyID || (desc.Entity != null && desc.Entity.CurrentChunk == Chunk))
                        {
                            //we need to remove the NPC from this chunk so there is room for the Ilari stone
                            World.Instance.NPCStateDescriptors.RemoveAt(i);
                            World.Instance.MarkAsNeedingToBeSavedToDisk();
                            i--;
                            continue;
                        }
                    }

                    // The stone type is drawn from the region's NeutralIlariStones bag. It is
                    // searched three times with looser settings each time: usual range, then no
                    // range, then no range with ForceAbsolutelyAnywhere. The add then runs with
                    // the final location.
                    GameEntityType entityType = Chunk.Region.TypeData.NeutralIlariStones.PickRandomItemAndReplace(Random);
                    ZenmevelPoint position =
                        Chunk.GetRandomLocationForNewEntityOfType(entityType,
                                                                  FindLocationType.ForBossORNPC,
                                                                  CollisionFlags.None, PlayerCollisionType.None, 500,
                                                                  true,//yes, do try to stay in the usual range
                                                                  useFrontmostSortMethod,
                                                                  Override.None,
                                                                  Random);
                    if (position.X <= 0)
                        position = Chunk.GetRandomLocationForNewEntityOfType(entityType,
                                                                      FindLocationType.ForBossORNPC,
                                                                      CollisionFlags.None, PlayerCollisionType.None, 500,
                                                                      false,//no, DO NOT stay in the usual range
                                                                      useFrontmostSortMethod,
                                                                      Override.None,
                                                                      Random);
                    if (position.X <= 0)
                        position = Chunk.GetRandomLocationForNewEntityOfType(entityType,
                                                                      FindLocationType.ForBossORNPC,
                                                                      CollisionFlags.None, PlayerCollisionType.None, 500,
                                                                      false,//no, DO NOT stay in the usual range
                                                                      useFrontmostSortMethod,
                                                                      Override.ForceAbsolutelyAnywhere,
                                                                      Random);

                    GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(entityType,
                                                                                position,
                                                                                1f, Random);
                    //we have to spawn the NPCs after this so that it does not give precedence to the Ilari stone
                    QueuedAbilityUse useAbility = QueuedAbilityUse.Create(-1, Ability.Create(AbilityType.Macrogame_SpawnSingleNPCForNeutralIlariRoom));
                    // The queued use carries only region and chunk IDs, so the NPC is spawned
                    // later, after the stone already occupies its spot.
                    useAbility.TargetRegionID = Chunk.RegionPrimaryKeyID;
                    useAbility.TargetChunkID = Chunk.ChunkPrimaryKeyID;
                    Game.Instance.QueueAbilityUse(useAbility);
                }
                break;
            case DungeonNodeType.UndergroundBossBuff:
                {
                }
                break;
            case DungeonNodeType.InteriorLavaEscapeRoom:
            case DungeonNodeType.UndergroundLavaEscapeChamber:
                // Both lava-escape room types get the flowing lava layer as the chunk's rising
                // lava. They also receive a victory exit in the section after the mission exits.
                Chunk.RisingLavaTileLayerTypeData = TileLayerTypeData.Lookup[(int)TileLayerType.LavaFlowing];
                break;
        }

        // A one-shot secret entrance takes precedence, and a node that qualifies for both gets
        // only the one-shot kind. Both kinds retry once without the usual range but with no
        // override, and place nothing when X is still negative.
        if (Chunk.Metadata.DungeonNode.GetIsOneShotSecretMissionEntranceNode()) {
            GameEntityType type = GameEntityType.OneShotSecretMissionEntrance;
            ZenmevelPoint loc =
                Chunk.GetRandomLocationForNewEntityOfType(type,
                                                              FindLocationType.NonBossORNPC,
                                                              CollisionFlags.None, PlayerCollisionType.None, 400,
                                                              true,//yes, do try to stay in the usual range
                                                              SortMethod.Random,
                                                              Override.None,
                                                              Random);
            if (loc.X <= 0) loc =
                Chunk.GetRandomLocationForNewEntityOfType(type,
                                                              FindLocationType.NonBossORNPC,
                                                              CollisionFlags.None, PlayerCollisionType.None, 400,
                                                              false,//no, DO NOT stay in the usual range
                                                              SortMethod.Random,
                                                              Override.None,
                                                              Random);

            //Nothing found?  Oh well...
            if (loc.X >= 0)
                Chunk.ResultGenerationOnly_AddNewEntity(type,
                                                        loc,
                                                        1f, Random);
        } else if (Chunk.Metadata.DungeonNode.GetIsSecretMissionEntranceNode()) {
            GameEntityType type = GameEntityType.SecretMissionEntrance;
            ZenmevelPoint loc =
                Chunk.GetRandomLocationForNewEntityOfType(type,
                                                              FindLocationType.NonBossORNPC,
                                                              CollisionFlags.None, PlayerCollisionType.None, 400,
                                                              true,//yes, do try to stay in the usual range
                                                              SortMethod.Random,
                                                              Override.None,
                                                              Random);
            if (loc.X <= 0) loc =
                Chunk.GetRandomLocationForNewEntityOfType(type,
                                                              FindLocationType.NonBossORNPC,
                                                              CollisionFlags.None, PlayerCollisionType.None, 400,
                                                              false,//no, DO NOT stay in the usual range
                                                              SortMethod.Random,
                                                              Override.None,
                                                              Random);

            //Nothing found?  Oh well...
            if (loc.X >= 0)
                Chunk.ResultGenerationOnly_AddNewEntity(type,
                                                        loc,
                                                        1f, Random);
        }

        switch ( Chunk.Metadata.DungeonNode.NodeType ) {
            #region MissionExits
            // Mission finale and staging chunks each get one MissionExit. The in-code note says
            // exits ignore tile line-up. A failed first search is retried with the range off and
            // ForceAbsolutelyAnywhere.
            case DungeonNodeType.InteriorMissionFinale:
            case DungeonNodeType.GroundLevelMissionStagingArea:
            case DungeonNodeType.InteriorMissionStagingArea:
            case DungeonNodeType.UndergroundMissionStagingArea:
                {
                    {
                        //NOTE: MissionExits are expected to always ignore tile line up restrictions.
                        GameEntityType type = GameEntityType.MissionExit;
                        ZenmevelPoint loc = Chunk.GetRandomLocationForNewEntityOfType(type,
                                                              FindLocationType.NonBossORNPC,
                                                              CollisionFlags.None, PlayerCollisionType.None, 400,
                                                              true,//yes, do try to stay in the usual range
                                                              SortMethod.Random,
                                                              Override.None,
                                                              Random);
                        if (loc.X <= 0) loc = Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                      FindLocationType.NonBossORNPC,
                                                                      CollisionFlags.None, PlayerCollisionType.None, 400,
                                                                      false,//no, DO NOT stay in the usual range
                                                                      SortMethod.Random,
                                                                      Override.ForceAbsolutelyAnywhere,
                                                                      Random);

                        if (loc.X >= 0)
                            Chunk.ResultGenerationOnly_AddNewEntity(type,
                                                                    loc,
                                                                    1f, Random);

                    }
                    // Staging areas, unlike the finale, also get an explanation sign placed with
                    // the same two-step search, plus mission-specific gear.
                    switch (Chunk.Metadata.DungeonNode.NodeType) {
                        case DungeonNodeType.GroundLevelMissionStagingArea:
                        case DungeonNodeType.InteriorMissionStagingArea:
                        case DungeonNodeType.UndergroundMissionStagingArea:
                            {
                                GameEntityType type = GameEntityType.MissionExplanationSign;
                                ZenmevelPoint loc = Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                      FindLocationType.NonBossORNPC,
                                                                      CollisionFlags.None, PlayerCollisionType.None, 400,
                                                                      true,//yes, do try to stay in the usual range
                                                                      SortMethod.Random,
                                                                      Override.None,
                                                                      Random);
                                if (loc.X <= 0) loc = Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                              FindLocationType.NonBossORNPC,
                                                                              CollisionFlags.None, PlayerCollisionType.None, 400,
                                                                              false,//no, DO NOT stay in the usual range
                                                                              SortMethod.Random,
                                                                              Override.ForceAbsolutelyAnywhere,
                                                                              Random);

                                if (loc.X >= 0)
                                    Chunk.ResultGenerationOnly_AddNewEntity(type,
                                                                            loc,
                                                                            1f, Random);
                            }
                            // Lava-escape missions add one infinite-use heatsuit pickup.
                            // Battleground missions add a coffer holding the
                            // BattlefieldCommandFlare spell gem. Other mission types add nothing
                            // here.
                            if (playerMission != null) {
                                switch ( playerMission.TypeData.Type ) {
                                    case MissionType.LavaEscapeInterior:
                                    case MissionType.LavaEscapeUnderground:
                                        AddInfiniteUseAbilityObjectWithBlacklist(Chunk, Random, AbilityType.TogglePlayerHeatsuit, 1);
                                        break;
                                    case MissionType.Battleground:
                                            AddSpellGemCoffer(Chunk, Random, SortMethod.Random, AbilityType.BattlefieldCommandFlare);
                                            break;
                                }
                            }
                            break;
                    }
                }
                break;

            #endregion
        }

        #region MissionVictoryExitUnactivated
        {
            // Picks where the unactivated victory exit goes: highest for the interior lava,
            // journey and scout rooms and the underground lava chamber; leftmost for underground
            // journey and scout; rightmost for ground-level journey and scout.
            // GroundLevelFormerSwitchArea leaves shouldAdd false, so it gets no exit here.
            bool shouldAdd = false;
            SortMethod useSort = SortMethod.Random;
            switch ( Chunk.Metadata.DungeonNode.NodeType ) {
                case DungeonNodeType.InteriorLavaEscapeRoom:
                case DungeonNodeType.UndergroundLavaEscapeChamber:
                case DungeonNodeType.InteriorJourneyToPerfection:
                case DungeonNodeType.InteriorScoutEscape:
                    shouldAdd = true;
                    useSort = SortMethod.HighestAvailable;
                    break;
                case DungeonNodeType.UndergroundJourneyToPerfection:
                case DungeonNodeType.UndergroundScoutEscape:
                    shouldAdd = true;
                    useSort = SortMethod.LeftmostAvailable;
                    break;
                case DungeonNodeType.GroundLevelJourneyToPerfection:
                case DungeonNodeType.GroundLevelScoutEscape:
                    shouldAdd = true;
                    useSort = SortMethod.RightmostAvailable;
                    break;
                case DungeonNodeType.GroundLevelFormerSwitchArea:
                    break;
            }
            if (shouldAdd) {
                GameEntityType victoryEntityType = GameEntityType.MissionVictoryExitUnactivated;
                ZenmevelPoint victoryLoc =
                    Chunk.GetRandomLocationForNewEntityOfType(victoryEntityType,
                                                                  FindLocationType.NonBossORNPC,
                                                                  CollisionFlags.None, PlayerCollisionType.None, 400,
                                                                  true,//yes, do try to stay in the usual range
                                                                  useSort,
                                                                  Override.None,
                                                                  Random);
                // Same two-step search as the mission exits, but the fallback keeps the chosen
                // sort instead of switching to random.
                if (victoryLoc.X <= 0) victoryLoc =
                    Chunk.GetRandomLocationForNewEntityOfType(victoryEntityType,
                                                                  FindLocationType.NonBossORNPC,
                                                                  CollisionFlags.None, PlayerCollisionType.None, 400,
                                                                  false,//no, DO NOT stay in the usual range
                                                                  useSort,
                                                                  Override.ForceAbsolutelyAnywhere,
                                                                  Random);

                if (victoryLoc.X >= 0)
                    Chunk.ResultGenerationOnly_AddNewEntity(victoryEntityType,
                                                            victoryLoc,
                                                            1f, Random);
            }
        }
        #endregion

        #region Floating Decorations
        // Decorations are added only for lava-escape and umbra-vortex missions, and only when both
        // the background and foreground lists are empty. A chunk that already has any decoration
        // keeps it unchanged.
        if (playerMission != null) {
            switch (playerMission.TypeData.Type)
            {
                case MissionType.LavaEscapeInterior:
                case MissionType.LavaEscapeUnderground:
                    //if no existing floating decorations, add some to the environment.  If we would do the environment ones above, this is just a way to
                    //make sure those meteors remain, in case it was added
                    if (Chunk.FloatingDecorationsBackground.Count == 0 && Chunk.FloatingDecorationsForeground.Count == 0)
                    {
                        //background ones
                        {
                            // Each layer is a separate SeedFloatingDecorations step, configured in
                            // code and run through TryExecute with this chunk's context and
                            // Random. Lava missions get 10 background and 5 foreground lava clouds
                            // plus 25 ground-level ones. Only the ground-level set lets each cloud
                            // pick its own direction.
                            ChunkScriptStep_SeedFloatingDecorations seed = new ChunkScriptStep_SeedFloatingDecorations();
                            seed.FloatingDecorationTypes = new FloatingDecorationType[] { FloatingDecorationType.CloudsLava, };
                            seed.MinimumNumberOfDecorations = 10;
                            seed.MaximumNumberOfDecorations = 10;
                            seed.MinimumDXPerSecond = 175;
                            seed.MinimumDXPerSecond = 225;
                            seed.MinimumDYPerSecond = 125;
                            seed.MinimumDYPerSecond = 275;

                            seed.AllowDXInversion = true;
                            seed.AllowDYInversion = true;

                            seed.AllUseSameDirection = true;

                            seed.TryExecute(Chunk, Context, Random);
                        }

                        //foreground ones
                        {
                            ChunkScriptStep_SeedFloatingDecorations seed = new ChunkScriptStep_SeedFloatingDecorations();
                            seed.FloatingDecorationTypes = new FloatingDecorationType[] { FloatingDecorationType.CloudsLava, };
                            seed.MinimumNumberOfDecorations = 5;
                            seed.MaximumNumberOfDecorations = 5;
                            seed.MinimumDXPerSecond = 175;
                            seed.MinimumDXPerSecond = 225;
                            seed.MinimumDYPerSecond = 125;
                            seed.MinimumDYPerSecond = 275;

                            seed.AllowDXInversion = true;
                            seed.AllowDYInversion = true;

                            seed.AllUseSameDirection = true;

                            seed.TryExecute(Chunk, Context, Random);
                        }

                        //ground type ones
                        {
                            ChunkScriptStep_SeedFloatingDecorations seed = new ChunkScriptStep_SeedFloatingDecorations();
                            seed.FloatingDecorationTypes = new FloatingDecorationType[] { FloatingDecorationType.CloudsLavaGroundLevel, };
                            seed.MinimumNumberOfDecorations = 25;
                            seed.MaximumNumberOfDecorations = 25;
                            seed.MinimumDXPerSecond = 275;
                            seed.MinimumDXPerSecond = 325;
                            seed.MinimumDYPerSecond = 225;
                            seed.MinimumDYPerSecond = 375;

                            seed.AllowDXInversion = true;
                            seed.AllowDYInversion = true;

                            seed.AllUseSameDirection = false;

                            seed.TryExecute(Chunk, Context, Random);
                        }
                    }
                    break;
                case MissionType.UmbraVortexUnderground:
                    //do the same thing, but with vortex clouds, the vortex is less powerful than the crater but more powerful than a unit
                    //so we have the wind pushing us somewhat more than a unit can.  Counter that by lowering the amount of the
                    //cloud types on the field, otherwise we will have us getting repeatedly knocked over the wall if we don't move at all
                    if (Chunk.FloatingDecorationsBackground.Count == 0 && Chunk.FloatingDecorationsForeground.Count == 0) {
                        //background ones
                        {
                            // Vortex missions use fewer clouds, 5 background and 3 foreground,
                            // each free to take its own direction, which keeps the wind push
                            // described above within bounds.
                            ChunkScriptStep_SeedFloatingDecorations seed = new ChunkScriptStep_SeedFloatingDecorations();
                            seed.FloatingDecorationTypes = new FloatingDecorationType[] { FloatingDecorationType.CloudsVortex, };
                            seed.MinimumNumberOfDecorations = 5;
                            seed.MaximumNumberOfDecorations = 5;
                            seed.MinimumDXPerSecond = 105;
                            seed.MinimumDXPerSecond = 425;
                            seed.MinimumDYPerSecond = 25;
                            seed.MinimumDYPerSecond = 575;

                            seed.AllowDXInversion = true;
                            seed.AllowDYInversion = true;

                            seed.AllUseSameDirection = false;

                            seed.TryExecute(Chunk, Context, Random);
                        }

                        //foreground ones
                        {
                            ChunkScriptStep_SeedFloatingDecorations seed = new ChunkScriptStep_SeedFloatingDecorations();
                            seed.FloatingDecorationTypes = new FloatingDecorationType[] { FloatingDecorationType.CloudsVortex, };
                            seed.MinimumNumberOfDecorations = 3;
                            seed.MaximumNumberOfDecorations = 3;
                            seed.MinimumDXPerSecond = 75;
                            seed.MinimumDXPerSecond = 325;
                            seed.MinimumDYPerSecond = 125;
                            seed.MinimumDYPerSecond = 475;

                            seed.AllowDXInversion = true;
                            seed.AllowDYInversion = true;

                            seed.AllUseSameDirection = false;

                            seed.TryExecute(Chunk, Context, Random);
                        }
                    }
                    break;

            }
        }
        #endregion

        // Everything up to the extra-entity section applies only to non-tutorial chunks. The
        // tutorial layouts get their passages from the marker scan instead.
        if (!Chunk.Metadata.DungeonNode.IsTutorialChunk) {
            #region Link to Subdungeon
            switch (Chunk.Metadata.DungeonNode.NodeType) {
                case DungeonNodeType.GroundLevelLinkToSubDungeon:
                case DungeonNodeType.UndergroundLinkToSubDungeon:
                    {
                        #region Check if there is an exit
                        // An exit counts only if it is a static with entrance definitions, uses
                        // the region's underground population scripts, is not absent under full
                        // simulation, and has non-negative coordinates. The first match ends the
                        // scan.
                        bool hasExit = false;
                        {
                            for (int i = 0; i < Chunk.GameEntities.Count; i++) {
                                GameEntity entity = Chunk.GameEntities[i];
                                if (entity.TypeData.StaticObjectSubData != null) {
                                    if (entity.TypeData.StaticObjectSubData.EntranceDefinitions != null && entity.TypeData.StaticObjectSubData.EntranceDefinitions.Length > 0
                                            //limit to statics that use the basic underground population to avoid seeding special things like Plinths and Gateposts that could destroy the critical path
                                            && entity.TypeData.StaticObjectSubData.UsesRegionUndergroundPopulationScripts) {
                                        if (entity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking))
                                            continue;
                                        if (entity.CurrentLocation.X < 0 || entity.CurrentLocation.Y < 0)
                                            continue;

                                        //valid static found, stop, we already have one
                                        hasExit = true;
                                        break;
                                    }
                                }
                            }
                        }
                        #endregion
                        
                        //failure to place an exit often makes the entire dungeon useless, so ensure at least one
                        if (!hasExit) {
                            // When no exit exists, one type is drawn from the
                            // UndergroundPassageOverflowInterDown tileset and placed with
                            // LowestAvailable. It is added only when X is above 0. A missing
                            // context or empty tileset leaves the chunk with no added exit.
                            GameEntityType type = GameEntityType.None;
                            ChunkScriptTileset tileset = null;
                            if (Context != null) tileset = Context.GetTilesetByName("UndergroundPassageOverflowInterDown");
                            if (tileset != null && tileset.EntityPossibilities != null && tileset.EntityPossibilities.Count > 0)
                                type = tileset.EntityPossibilities[Random.Next(0, tileset.EntityPossibilities.Count)].DrawTypeOutOfBag(Context, Random);
                            if (type != GameEntityType.None) {
                                ZenmevelPoint loc = Chunk.GetRandomLocationForNewEntityOfType(type, FindLocationType.NonBossORNPC,
                                                        CollisionFlags.None, PlayerCollisionType.None, 800,
                                                        true, SortMethod.LowestAvailable,
                                                        Override.None,
                                                        Random);
                                if(loc.X > 0) Chunk.ResultGenerationOnly_AddNewEntity(type, loc, 1f, Random);
                            }
                        }

                    }
                    break;
            }
            #endregion


            #region 1 Vertical Road In, 1 or More Road Up Out
            // Interior and underground dungeons get their vertical connections checked. The code
            // counts the existing doors, then adds up-holes, outward passages and down-holes until
            // each required count is met.
            if (!Chunk.Metadata.DungeonNode.Dungeon.IsGroundLevel) {
                #region Count and Determine Entrances and Exits
                int interiorNumberOfSideEntrances = 0;
                int intraChunkUpEntrances = 0;
                int intraChunkDownEntrances = 0;
                // Entities with negative X, or marked for removal now or after shrinks, are
                // ignored. Only statics with at least one entrance definition are counted.
                for (int i = 0; i < Chunk.GameEntities.Count; i++) {
                    GameEntity entity = Chunk.GameEntities[i];
                    if (entity.CurrentLocation.X < 0 || entity.DoNotSetDirectly_ToBeRemovedNow || entity.ToBeRemovedAfterShrinks)
                        continue;
                    if (entity.TypeData.StaticObjectSubData != null && entity.TypeData.StaticObjectSubData.EntranceDefinitions != null
                                && entity.TypeData.StaticObjectSubData.EntranceDefinitions.Length > 0) {
                        if (entity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking))
                            continue;
                        if (entity.CurrentLocation.X < 0 || entity.CurrentLocation.Y < 0)
                            continue;

                        // IntraDungeon doors flagged as interior side entrances count as up
                        // entrances, and every other IntraDungeon door counts as down.
                        // InterDungeon doors count only when flagged as interior side entrances.
                        if (entity.TypeData.StaticObjectSubData.DoorType == DoorType.IntraDungeon) {
                            if (entity.TypeData.StaticObjectSubData.IsInteriorSideEntrance)
                                intraChunkUpEntrances++;
                            else
                                intraChunkDownEntrances++;
                        } else if (entity.TypeData.StaticObjectSubData.DoorType == DoorType.InterDungeon) {
                            if (entity.TypeData.StaticObjectSubData.IsInteriorSideEntrance)
                                interiorNumberOfSideEntrances++;
                        }
                    }
                }
                #endregion
                // An up-hole is added when the parent node exists, is not destroyed, and no up
                // entrance was counted. A destroyed parent therefore gets no hole leading back to
                // it.
                if (Chunk.Metadata.DungeonNode.ParentNode != null && !Chunk.Metadata.DungeonNode.ParentNode.HasBeenDestroyed && intraChunkUpEntrances <= 0) {
                    GameEntityType type = GameEntityType.None;
                    ChunkScriptTileset tileset = null;
                    if (Context != null) tileset = Context.GetTilesetByName("UndergroundOrInteriorOverflowHoleUp");
                    if (tileset != null && tileset.EntityPossibilities != null && tileset.EntityPossibilities.Count > 0)
                        type = tileset.EntityPossibilities[Random.Next(0, tileset.EntityPossibilities.Count)].DrawTypeOutOfBag(Context, Random);
                    if (type != GameEntityType.None) {
                        ZenmevelPoint loc = Chunk.GetRandomLocationForNewEntityOfType(type, FindLocationType.NonBossORNPC,
                                                CollisionFlags.None, PlayerCollisionType.None, 400,
                                                false, //prioritize tile alignment
                                                SortMethod.Random,
                                                Override.None,
                                                Random);
                        Chunk.ResultGenerationOnly_AddNewEntity(type, loc, 1f, Random);
                    }
                }
                // The exit chunk gets one outward passage when it has no inter-dungeon side
                // entrance, unless it is a mission staging node.
                if (Chunk.Metadata.DungeonNode.IsExitChunk && interiorNumberOfSideEntrances <= 0 && !Chunk.Metadata.DungeonNode.GetIsMissionStagingAreaNode()) {
                    GameEntityType type = GameEntityType.None;
                    ChunkScriptTileset tileset = null;
                    if (Context != null) tileset = Context.GetTilesetByName("UndergroundPassageOverflowInterUp");
                    if (tileset != null && tileset.EntityPossibilities != null && tileset.EntityPossibilities.Count > 0)
                        type = tileset.EntityPossibilities[Random.Next(0, tileset.EntityPossibilities.Count)].DrawTypeOutOfBag(Context, Random);
                    if (type != GameEntityType.None) {
                        ZenmevelPoint loc = Chunk.GetRandomLocationForNewEntityOfType(type, FindLocationType.NonBossORNPC,
                                                CollisionFlags.None, PlayerCollisionType.None, 400,
                                                false, //prioritize tile alignment
                                                SortMethod.Random,
                                                Override.None,
                                                Random);
                        Chunk.ResultGenerationOnly_AddNewEntity(type, loc, 1f, Random);
                    }
                }
                #endregion

                #region 1 Vertical Road Down per Sub-Chunk + Exit
                {
                    // A sub-chunk needs a down-hole unless both this node and that sub-chunk are
                    // destroyed. Example: an intact node with 3 sub-chunks needs 3; a destroyed
                    // node whose 3 sub-chunks include one destroyed one needs 2.
                    int neededCount = 0;
                    for (int i = 0; i < Chunk.Metadata.DungeonNode.SubChunks.Count; i++) {
                        if(!Chunk.Metadata.DungeonNode.HasBeenDestroyed || !Chunk.Metadata.DungeonNode.SubChunks[i].HasBeenDestroyed)
                                neededCount++;
                    }
                    while (intraChunkDownEntrances < neededCount) {
                        GameEntityType type = GameEntityType.None;
                        ChunkScriptTileset tileset = null;
                        if (Context != null) tileset = Context.GetTilesetByName("UndergroundOrInteriorOverflowHoleDown");

                        if (tileset != null && tileset.EntityPossibilities != null && tileset.EntityPossibilities.Count > 0)
                            type = tileset.EntityPossibilities[Random.Next(0, tileset.EntityPossibilities.Count)].DrawTypeOutOfBag(Context, Random);
                        if (type != GameEntityType.None) {
                            ZenmevelPoint loc = Chunk.GetRandomLocationForNewEntityOfType(type, FindLocationType.NonBossORNPC,
                                                    CollisionFlags.None, PlayerCollisionType.None, 400,
                                                    false, //prioritize tile alignment
                                                    SortMethod.Random,
                                                    Override.None,
                                                    Random);
                            Chunk.ResultGenerationOnly_AddNewEntity(type, loc, 1f, Random);
                            intraChunkDownEntrances++;
                        } else {
                            // If the tileset yields no type, the count cannot grow. Without this
                            // break the while loop would never end.
                            break;
                        }
                    }
                }
                #endregion
            } 

            #region Sidelinks
            {//From
                // One From entity is added for each live entry in SideLinksFrom; destroyed links
                // are skipped. Ground-level dungeons get none.
                if (!Chunk.Metadata.DungeonNode.Dungeon.IsGroundLevel) {
                    for (int i = 0; i < Chunk.Metadata.DungeonNode.SideLinksFrom.Count; i++) {
                        if (Chunk.Metadata.DungeonNode.SideLinksFrom[i].HasBeenDestroyed)
                            continue;

                        GameEntityType type = GameEntityType.None;
                        ChunkScriptTileset tileset = null;
                        if (Context != null) tileset = Context.GetTilesetByName("UndergroundOrInteriorSidelinkFrom");
                        if (tileset != null && tileset.EntityPossibilities != null && tileset.EntityPossibilities.Count > 0)
                            type = tileset.EntityPossibilities[Random.Next(0, tileset.EntityPossibilities.Count)].DrawTypeOutOfBag(Context, Random);
                        if (type != GameEntityType.None) {
                            ZenmevelPoint loc = Chunk.GetRandomLocationForNewEntityOfType(type, FindLocationType.NonBossORNPC,
                                                    CollisionFlags.None, PlayerCollisionType.None, 400,
                                                    true, //yes, do try to stay in the usual range
                                                    SortMethod.Random,
                                                    Override.None,
                                                    Random);
                            Chunk.ResultGenerationOnly_AddNewEntity(type, loc, 1f, Random);
                        }
                    }
                }
            }
            {//To
                // The same pattern for SideLinksTo, using the To tileset.
                if (!Chunk.Metadata.DungeonNode.Dungeon.IsGroundLevel) {
                    for (int i = 0; i < Chunk.Metadata.DungeonNode.SideLinksTo.Count; i++) {
                        if (Chunk.Metadata.DungeonNode.SideLinksTo[i].HasBeenDestroyed)
                            continue;

                        GameEntityType type = GameEntityType.None;
                        ChunkScriptTileset tileset = null;
                        if (Context != null) tileset = Context.GetTilesetByName("UndergroundOrInteriorSidelinkTo");
                        if (tileset != null && tileset.EntityPossibilities != null && tileset.EntityPossibilities.Count > 0)
                            type = tileset.EntityPossibilities[Random.Next(0, tileset.EntityPossibilities.Count)].DrawTypeOutOfBag(Context, Random);
                        if (type != GameEntityType.None) {
                            ZenmevelPoint loc = Chunk.GetRandomLocationForNewEntityOfType(type, FindLocationType.NonBossORNPC,
                                                    CollisionFlags.None, PlayerCollisionType.None, 400,
                                                    true, //yes, do try to stay in the usual range
                                    SortMethod.Random,
                                                    Override.None,
                                                    Random);
                            Chunk.ResultGenerationOnly_AddNewEntity(type, loc, 1f, Random);
                        }
                    }
                }
            }
            #endregion

            #region Some features, like warp gates and stashes
            // Skipped for destroyed nodes and mission staging areas. The warp gate, stash exit and
            // starting loot below all depend on this check.
            if (!Chunk.Metadata.DungeonNode.HasBeenDestroyed && !Chunk.Metadata.DungeonNode.IsMissionStagingArea) {
                #region Warp Gate
                if (Chunk.Metadata.DungeonNode.HasWarpGate && !Chunk.Metadata.DungeonNode.IsTutorialChunk) {
                    //these are complex enough that they have their own code in Macrogame.  Go there for potentials

                    //the reason we keep this step is to make sure it returns a viable location, and to set its
                    //baseElement type so the spawn point reflects that
                    GameEntityType type;
                    // Chunk.GetRandomLocationAndTypeForWarpGate returns both the location and the
                    // gate type through the out parameter. The gate is added when X is not
                    // negative.
                    ZenmevelPoint loc =
                        Chunk.GetRandomLocationAndTypeForWarpGate(out type, Random);
                    if (loc.X >= 0)
                        Chunk.ResultGenerationOnly_AddNewEntity(type,
                                                                loc,
                                                                1f, Random);
                }
                #endregion
                #region Stash
                // A stash gets its fast-travel exit when the node is more than 3 steps from the
                // dungeon exterior or reports a negative distance. Example: distances 4 and -1
                // qualify, while 2 does not.
                if (Chunk.Metadata.DungeonNode.HasStash
                    && (Chunk.Metadata.DungeonNode.DistanceFromDungeonExterior > 3
                      || Chunk.Metadata.DungeonNode.DistanceFromDungeonExterior < 0))
                        {
                    // Both location searches here draw from Configuration.PermanentRandom instead
                    // of the Random passed to Execute. The add call still uses Random.
                    GameEntityType type = GameEntityType.InteriorFastTravelExit;
                    ZenmevelPoint loc =
                        Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                      FindLocationType.NonBossORNPC,
                                                                      CollisionFlags.None, PlayerCollisionType.None, 400,
                                                                      true,//yes, do try to stay in the usual range
                                                                      SortMethod.Random,
                                                                      Override.None,
                                                                      Configuration.PermanentRandom);
                    if (loc.X <= 0) loc =
                        Chunk.GetRandomLocationForNewEntityOfType(type,
                                                                      FindLocationType.NonBossORNPC,
                                                                      CollisionFlags.None, PlayerCollisionType.None, 400,
                                                                      false,//no, DO NOT stay in the usual range
                                                                      SortMethod.Random,
                                                                      Override.ForceAbsolutelyAnywhere,
                                                                      Configuration.PermanentRandom);

                    //Nothing found?  Oh well...
                    if (loc.X >= 0)
                        Chunk.ResultGenerationOnly_AddNewEntity(type,
                                                                loc,
                                                                1f, Random);
                }
                #endregion
                #region Starting Equipment
                // Starting loot is placed only in interior dungeons, and only the first time the
                // chunk is generated, so a regenerated chunk does not get it again.
                if (Chunk.Metadata.DungeonNode.Dungeon.IsInterior && !Chunk.Metadata.HasChunkEverBeenGenerated)
                {
                    if (Chunk.Metadata.DungeonNode.HasStash) {
                        // Stash chunks draw Random.Next(3, 6) loot rolls. usedSpecial allows only
                        // one special reward per chunk; later special rolls fall back to
                        // experience containers or upgrade stones.
                        int numberOfThings = Random.Next(3, 6);
                        bool usedSpecial = false;
                        for (int i = 0; i < numberOfThings; i++) {
                            // Roll table: below 12 is the special slot, 12 to 17 gives 16 upgrade
                            // stones, 18 to 24 gives 8, and 25 to 51 gives an experience
                            // container. 52 to 57 are single rare rolls, 58 to 65 gives a glyph
                            // transplant scroll, and 66 or more goes to the deployable sub-roll.
                            int whichResult = Random.Next(0, 100);
                            if (whichResult < 12) {
                                if (usedSpecial)
                                    AddGameEntity(Chunk, Random, SortMethod.Random,
                                                                   GameEntityType.ExperiencePointsContainer);
                                else {
                                    usedSpecial = true;

                                    // More than one step from a ground-level dungeon, the special
                                    // reward is 8 bat scrolls regardless of region. Closer chunks
                                    // use the region table, and a region type not listed gets
                                    // nothing for this roll.
                                    if (Chunk.CalculateDistanceFromGroundLevelDungeon() > 1) {
                                        AddSpellScroll(Chunk, Random, AbilityType.TogglePlayerBatScroll, 8);
                                    } else {
                                        switch (Chunk.Region.TypeData.Type) {
                                            case RegionType.JunkyardCrates:
                                                AddDeployableItem(Chunk, Random, GameEntityType.BearTrap, 20);
                                                break;
                                            case RegionType.TheDeep:
                                                AddDeployableItem(Chunk, Random, GameEntityType.DecoyFireworks, 2);
                                                break;
                                            case RegionType.IceAgeThawingPlains:
                                            case RegionType.IceAgeThawingWoods:
                                                AddInfiniteUseAbilityObjectWithBlacklist(Chunk, Random, AbilityType.TogglePlayerSnowsuit, 1);
                                                break;
                                            case RegionType.IceAgeSnowyPlains:
                                            case RegionType.IceAgeSnowyWoods:
                                                AddDeployableItem(Chunk, Random, GameEntityType.MoonLamp, 20);
                                                break;
                                            case RegionType.Desert:
                                                // whichResult is still the first roll here, which is
                                                // below 12, so only a roll of 0 gives the heatsuit.
                                                // Rolls 1 to 11 give 4 upgrade stones.
                                                if (whichResult < 1)
                                                    AddInfiniteUseAbilityObjectWithBlacklist(Chunk, Random, AbilityType.TogglePlayerHeatsuit, 1);
                                                else
                                                    AddSingleUseAbilityObjectWithBlacklist(Chunk, Random, AbilityType.UpgradeStone, 4);
                                                break;
                                            case RegionType.LavaFlats:
                                                // Lava flats re-roll: below 5 gives the advanced
                                                // heatsuit, and anything else gives the basic one.
                                                whichResult = Random.Next(0, 100);
                                                if (whichResult < 5)
                                                    AddInfiniteUseAbilityObjectWithBlacklist(Chunk, Random, AbilityType.TogglePlayerHeatsuitAdvanced, 1);
                                                else
                                                    AddInfiniteUseAbilityObjectWithBlacklist(Chunk, Random, AbilityType.TogglePlayerHeatsuit, 1);
                                                break;
                                            case RegionType.TemperateForestEvergreen:
                                            case RegionType.TemperateForestDeciduous:
                                                AddSpellScroll(Chunk, Random, AbilityType.GlyphTransplantScroll, 20);
                                                break;
                                        }
                                    }
                                }
                            } else if (whichResult < 18)
                                AddSingleUseAbilityObjectWithBlacklist(Chunk, Random, AbilityType.UpgradeStone, 16);
                            else if (whichResult < 25)
                                AddSingleUseAbilityObjectWithBlacklist(Chunk, Random, AbilityType.UpgradeStone, 8);
                            else if (whichResult < 52)
                                AddGameEntity(Chunk, Random, SortMethod.Random,
                                              GameEntityType.ExperiencePointsContainer);
                            else if (whichResult < 53) {
                                // The diluter enchant needs a continent tier of at least 2. The
                                // tier is capped at 4, then NextInclus picks a level from 2 up to
                                // it. Example: tier 3 picks 2 or 3, and tier 6 picks 2, 3 or 4.
                                if (continentTier < 2 || usedSpecial)
                                    AddSingleUseAbilityObjectWithBlacklist(Chunk, Random, AbilityType.UpgradeStone, 8);
                                else {
                                    usedSpecial = true;

                                    int max = continentTier;
                                    if (max > 4) max = 4;
                                    switch (Random.NextInclus(2, max)) {
                                        case 2:
                                            AddEnchantPickup(Chunk, Random, InventoryItemType.Diluter2Enchant);
                                            break;
                                        case 3:
                                            AddEnchantPickup(Chunk, Random, InventoryItemType.Diluter3Enchant);
                                            break;
                                        case 4:
                                            AddEnchantPickup(Chunk, Random, InventoryItemType.Diluter4Enchant);
                                            break;
                                    }
                                }
                            } else if (whichResult < 54) {
                                if (usedSpecial)
                                    AddSingleUseAbilityObjectWithBlacklist(Chunk, Random, AbilityType.UpgradeStone, 8);
                                else {
                                    usedSpecial = true;
                                    // Half the time an elemental seeker, with one element from
                                    // RedFire through PurpleEntropy. Otherwise it is a slot
                                    // seeker.
                                    if (Random.NextBool())//bias a bit away from the seekers that belong to the player
                                    {
                                        switch ((MagicElement)Random.Next((int)MagicElement.RedFire,
                                                                          1 + (int)MagicElement.PurpleEntropy)) {
                                            case MagicElement.RedFire:
                                                AddEnchantPickup(Chunk, Random, InventoryItemType.RedFireSeekerEnchant);
                                                break;
                                            case MagicElement.GreenEarth:
                                                AddEnchantPickup(Chunk, Random, InventoryItemType.GreenEarthSeekerEnchant);
                                                break;
                                            case MagicElement.BlueWater:
                                                AddEnchantPickup(Chunk, Random, InventoryItemType.BlueWaterSeekerEnchant);
                                                break;
                                            case MagicElement.YellowAir:
                                                AddEnchantPickup(Chunk, Random, InventoryItemType.YellowAirSeekerEnchant);
                                                break;
                                            case MagicElement.WhiteLight:
                                                AddEnchantPickup(Chunk, Random, InventoryItemType.WhiteLightSeekerEnchant);
                                                break;
                                            case MagicElement.PurpleEntropy:
                                                AddEnchantPickup(Chunk, Random, InventoryItemType.PurpleEntropySeekerEnchant);
                                                break;
                                        }
                                    } else {
                                        // The slot is drawn from Legs through Head. Head maps to
                                        // the torso seeker, so the torso enchant has two chances
                                        // where the other slots have one.
                                        switch ((EquipmentSlotType)Random.Next((int)EquipmentSlotType.Legs,
                                                                               1 + (int)EquipmentSlotType.Head)) {
                                            case EquipmentSlotType.Torso:
                                            case EquipmentSlotType.Head:
                                                AddEnchantPickup(Chunk, Random, InventoryItemType.TorsoSeekerEnchant);
                                                break;
                                            case EquipmentSlotType.Legs:
                                                AddEnchantPickup(Chunk, Random, InventoryItemType.LegsSeekerEnchant);
                                                break;
                                            case EquipmentSlotType.RightArm:
                                                AddEnchantPickup(Chunk, Random, InventoryItemType.RightArmSeekerEnchant);
                                                break;
                                            case EquipmentSlotType.LeftArm:
                                                AddEnchantPickup(Chunk, Random, InventoryItemType.LeftArmSeekerEnchant);
                                                break;
                                        }
                                    }
                                }
                            } else if (whichResult < 55)
                                AddEnchantPickup(Chunk, Random, InventoryItemType.AcidGillsEnchant);
                            else if (whichResult < 56)
                                AddDeployableItem(Chunk, Random, GameEntityType.MoonLamp, 10);
                            else if (whichResult < 57)
                                AddDeployableItem(Chunk, Random, GameEntityType.BearTrap, 20);
                            else if (whichResult < 58) {
                                AddSpellScroll(Chunk, Random, AbilityType.ElusionScroll, 1);
                            } else if (whichResult < 66)
                                AddSpellScroll(Chunk, Random, AbilityType.GlyphTransplantScroll, 1);
                            else {
                                // Deployable sub-roll: crates of 5, 20 or 100, or wood platforms
                                // of 5, 20 or 80, by tenths of a fresh roll, with 60 to 79 giving
                                // 80 platforms. Example: a roll of 55 gives 100 crates.
                                whichResult = Random.Next(0, 100);
                                if (whichResult < 10)
                                    AddDeployableItem(Chunk, Random, GameEntityType.PlayerCrate, 5);
                                else if (whichResult < 20)
                                    AddDeployableItem(Chunk, Random, GameEntityType.PlayerCrate, 20);
                                else if (whichResult < 30)
                                    AddDeployableItem(Chunk, Random, GameEntityType.WoodPlatform, 5);
                                else if (whichResult < 40)
                                    AddDeployableItem(Chunk, Random, GameEntityType.WoodPlatform, 20);
                                else if (whichResult < 50)
                                    AddDeployableItem(Chunk, Random, GameEntityType.PlayerCrate, 20);
                                else if (whichResult < 60)
                                    AddDeployableItem(Chunk, Random, GameEntityType.PlayerCrate, 100);
                                else if (whichResult < 80)
                                    AddDeployableItem(Chunk, Random, GameEntityType.WoodPlatform, 80);
                                else
                                    AddDeployableItem(Chunk, Random, GameEntityType.WoodPlatform, 20);

                                // Every deployable sub-roll also adds a pickup of 3 upgrade
                                // stones.
                                AddSingleUseAbilityObjectWithBlacklist(Chunk, Random, AbilityType.UpgradeStone, 3);
                            }
                        }
                    }

                    // Room-type loot, rolled for every first-generation interior chunk that
                    // reaches here, with or without a stash. Atriums and hallways add nothing.
                    switch (Chunk.Metadata.DungeonNode.NodeType) {
                        case DungeonNodeType.InteriorAtrium:
                        case DungeonNodeType.InteriorHallway:
                            { }
                            break;
                        case DungeonNodeType.InteriorOffice:
                        case DungeonNodeType.InteriorPrivateOffice:
                        case DungeonNodeType.InteriorHomeLibrary:
                        case DungeonNodeType.InteriorHomeStudy://"home" rooms are those owned and populated by the people, a good place to get papers
                            {
                                // A shard cache of 75 to 100 appears when the roll is below the
                                // room's threshold. Example: a home study has threshold 80, so
                                // rolls 0 to 79 add a cache. The home library keeps 0 and never
                                // adds one.
                                int result = Random.Next(0, 100);
                                int specificResultToSkip = 0;
                                switch (Chunk.Metadata.DungeonNode.NodeType) {
                                    case DungeonNodeType.InteriorHomeStudy:
                                        specificResultToSkip = 80;
                                        break;
                                    case DungeonNodeType.InteriorHomeLibrary:
                                        //none
                                        break;
                                    case DungeonNodeType.InteriorOffice:
                                    case DungeonNodeType.InteriorPrivateOffice:
                                        specificResultToSkip = 90;
                                        break;
                                }
                                if(result < specificResultToSkip)
                                    AddConsciousnessShardCache(Chunk, Random,
                                                                Random.NextInclus(75, 100));
                            }
                            break;
                        default:
                            {
                                // Other rooms: rolls below 30 add nothing, 30 to 69 add a shard
                                // cache of 25 to 45, and 70 or more add a single upgrade stone.
                                int result = Random.Next(0, 100);
                                if (result < 30) {
                                }
                                else if (result < 70)
                                    AddConsciousnessShardCache(Chunk, Random,
                                                                Random.NextInclus(25, 45));
                                else
                                    AddSingleUseAbilityObjectWithBlacklist(Chunk, Random,
                                                                AbilityType.UpgradeStone);
                            }
                            break;
                    }

                }
                #endregion
            }
            #endregion
        }
        #region Extra Entities, Handled Last
        // Each deferred pair is placed with its left point passed to the location search alongside
        // its type. Settlements use the settlement sort; other nodes search randomly. The entity
        // is added when X is not negative.
        for (int i = 0; i < extraEntitiesToSpawnAtEnd.Count; i++) {
            Pair<ZenmevelPoint, GameEntityType> pair = extraEntitiesToSpawnAtEnd[i];
            
            ZenmevelPoint loc =
                Chunk.GetRandomLocationForNewEntityOfType( pair.RightItem,
                                                              FindLocationType.ForBossORNPC, pair.LeftItem,
                                                              CollisionFlags.None, PlayerCollisionType.None, 500,
                                                              true,//yes, do try to stay in the usual range
                                                              Chunk.Metadata.DungeonNode.NodeType == DungeonNodeType.GroundLevelSettlement
                                                                    ? useBackmostSortMethod_ForNPCSettlements :
                                                                    SortMethod.Random,
                                                              Override.None,
                                                              Random);
            if ( loc.X >= 0 )
                Chunk.ResultGenerationOnly_AddNewEntity( pair.RightItem,
                                                        loc,
                                                        1f, Random );
        }
        // Emptied so nothing carries over, since the static list is shared with every other chunk
        // this step runs on.
        extraEntitiesToSpawnAtEnd.Clear();
        #endregion
        // Closes the run the same way it began, leaving no working-list contents behind for the
        // next step.
        Chunk.ClearAllWorkingLists();
    }
    /// <summary>
    /// Places one pickup at a random spot and fills it with CountToAdd shards. A new item is
    /// created for each shard, and each one's material is drawn with replacement from the region's
    /// ConsciousnessShards bag, so a cache of 30 can mix colours.
    /// </summary>
    private void AddConsciousnessShardCache(Chunk Chunk, MersenneTwister Random, int CountToAdd)
    {
        ZenmevelPoint location = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
                                                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 100,
                                                                        true, SortMethod.Random, Override.None, Random );
        if (location.X >= 0) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
                                                    location,
                                                    1f, Random );
            if (entity != null) {
                InventoryItem invItem = null;
                for (int i = 0; i < CountToAdd; i++ ) {
                    invItem = InventoryItem.CreateWithBaseMaterial( InventoryItemType.Commodity,
                        Chunk.Region.TypeData.ConsciousnessShards.PickRandomItemAndReplace( Random ) );
                    entity.AddItemToInventory( invItem );
                }
            }
        }
    }

    /// <summary>
    /// Places a blacklisting pickup at a random spot holding one single-use object of the given
    /// ability. If the search returns a negative X or the add returns null, nothing happens.
    /// </summary>
    private void AddSingleUseAbilityObjectWithBlacklist(Chunk Chunk, MersenneTwister Random, AbilityType AbilityType)
    {
        ZenmevelPoint location = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.ItemPickupWithBlacklist,
                                                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 100,
                                                                        true, SortMethod.Random, Override.None, Random );
        if ( location.X >= 0 ) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity( GameEntityType.ItemPickupWithBlacklist,
                                                    location,
                                                    1f, Random );
            if ( entity != null ) {
                AbilityTypeData typeData = AbilityTypeData.Lookup[(int)AbilityType];
                
                InventoryItem invItem = InventoryItem.CreateAbilityRelated( InventoryItemType.SingleUseAbilityObject,
                    AbilityType );
                
                entity.AddItemToInventory( invItem );
            }
        }
    }

    /// <summary>
    /// Same as the one-item overload, but the single created item object is passed to
    /// AddItemToInventory Count times.
    /// </summary>
    private void AddSingleUseAbilityObjectWithBlacklist(Chunk Chunk, MersenneTwister Random, AbilityType AbilityType, int Count)
    {
        ZenmevelPoint location = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.ItemPickupWithBlacklist,
                                                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 100,
                                                                        true, SortMethod.Random, Override.None, Random );
        if ( location.X >= 0 ) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity( GameEntityType.ItemPickupWithBlacklist,
                                                    location,
                                                    1f, Random );
            if ( entity != null ) {
                AbilityTypeData typeData = AbilityTypeData.Lookup[(int)AbilityType];
                
                InventoryItem invItem = InventoryItem.CreateAbilityRelated( InventoryItemType.SingleUseAbilityObject,
                    AbilityType );
                
                for ( int i = 0; i < Count; i++ )
                    entity.AddItemToInventory( invItem );
            }
        }
    }

    /// <summary>
    /// Same shape as the blacklisting single-use helper, but uses the pickup type that uses neither
    /// whitelist nor blacklist.
    /// </summary>
    private void AddSingleUseAbilityObjectThatDoesNotUseBlacklist(Chunk Chunk, MersenneTwister Random, AbilityType AbilityType)
    {
        ZenmevelPoint location = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
                                                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 100,
                                                                        true, SortMethod.Random, Override.None, Random );
        if ( location.X >= 0 ) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity( GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
                                                    location,
                                                    1f, Random );
            if ( entity != null ) {
                AbilityTypeData typeData = AbilityTypeData.Lookup[(int)AbilityType];
                
                InventoryItem invItem = InventoryItem.CreateAbilityRelated( InventoryItemType.SingleUseAbilityObject,
                    AbilityType );
                
                entity.AddItemToInventory( invItem );
            }
        }
    }

    /// <summary>
    /// Count variant of the non-blacklisting single-use pickup. One item object is created and
    /// added Count times.
    /// </summary>
    private void AddSingleUseAbilityObjectThatDoesNotUseBlacklist(Chunk Chunk, MersenneTwister Random, AbilityType AbilityType, int Count)
    {
        ZenmevelPoint location = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
                                                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 100,
                                                                        true, SortMethod.Random, Override.None, Random );
        if ( location.X >= 0 ) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity( GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
                                                    location,
                                                    1f, Random );
            if ( entity != null ) {
                AbilityTypeData typeData = AbilityTypeData.Lookup[(int)AbilityType];
                
                InventoryItem invItem = InventoryItem.CreateAbilityRelated( InventoryItemType.SingleUseAbilityObject,
                    AbilityType );
                
                for ( int i = 0; i < Count; i++ )
                    entity.AddItemToInventory( invItem );
            }
        }
    }
    /// <summary>
    /// Puts Count single-use objects of one ability into an unlimited-item coffer found by random
    /// search, adding one item object Count times.
    /// </summary>
    private void AddSingleUseAbilityCoffer(Chunk Chunk, MersenneTwister Random, AbilityType AbilityType, int Count)
    {
        ZenmevelPoint location = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.UnlimitedItemCoffer,
                                                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 100,
                                                                        true, SortMethod.Random, Override.None, Random );
        if ( location.X >= 0 ) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity( GameEntityType.UnlimitedItemCoffer,
                                                    location,
                                                    1f, Random );
            if ( entity != null ) {
                AbilityTypeData typeData = AbilityTypeData.Lookup[(int)AbilityType];
                
                InventoryItem invItem = InventoryItem.CreateAbilityRelated( InventoryItemType.SingleUseAbilityObject,
                    AbilityType );
                
                for ( int i = 0; i < Count; i++ )
                    entity.AddItemToInventory( invItem );
            }
        }
    }

    /// <summary>
    /// Places a blacklisting pickup holding one infinite-use ability object. This overload is the
    /// one the shown code calls without a count.
    /// </summary>
    private void AddInfiniteUseAbilityObjectWithBlacklist(Chunk Chunk, MersenneTwister Random, AbilityType AbilityType)
    {
        ZenmevelPoint location = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.ItemPickupWithBlacklist,
                                                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 100,
                                                                        true, SortMethod.Random, Override.None, Random );
        if ( location.X >= 0 ) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity( GameEntityType.ItemPickupWithBlacklist,
                                                    location,
                                                    1f, Random );
            if ( entity != null ) {
                AbilityTypeData typeData = AbilityTypeData.Lookup[(int)AbilityType];
                
                InventoryItem invItem = InventoryItem.CreateAbilityRelated( InventoryItemType.InfiniteAbilityObject,
                    AbilityType );
                
                entity.AddItemToInventory( invItem );
            }
        }
    }

    /// <summary>
    /// Count variant of the infinite-use pickup. The Execute callers pass a count of 1 for
    /// heatsuits and snowsuits.
    /// </summary>
    private void AddInfiniteUseAbilityObjectWithBlacklist(Chunk Chunk, MersenneTwister Random, AbilityType AbilityType, int Count)
    {
        ZenmevelPoint location = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.ItemPickupWithBlacklist,
                                                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 100,
                                                                        true, SortMethod.Random, Override.None, Random );
        if ( location.X >= 0 ) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity( GameEntityType.ItemPickupWithBlacklist,
                                                    location,
                                                    1f, Random );
            if ( entity != null ) {
                AbilityTypeData typeData = AbilityTypeData.Lookup[(int)AbilityType];

                InventoryItem invItem = InventoryItem.CreateAbilityRelated( InventoryItemType.InfiniteAbilityObject,
                    AbilityType );
                
                for ( int i = 0; i < Count; i++ )
                    entity.AddItemToInventory( invItem );
            }
        }
    }

    /// <summary>
    /// Non-blacklisting infinite-use pickup holding one item.
    /// </summary>
    private void AddInfiniteUseAbilityObjectThatDoesNotUseBlacklist(Chunk Chunk, MersenneTwister Random, AbilityType AbilityType) {
        ZenmevelPoint location = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
                                                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 100,
                                                                        true, SortMethod.Random, Override.None, Random );
        if (location.X >= 0) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
                                                    location,
                                                    1f, Random);
            if (entity != null) {
                AbilityTypeData typeData = AbilityTypeData.Lookup[(int)AbilityType];

                InventoryItem invItem = InventoryItem.CreateAbilityRelated(InventoryItemType.InfiniteAbilityObject,
                    AbilityType);

                entity.AddItemToInventory(invItem);
            }
        }
    }

    /// <summary>
    /// Count variant of the non-blacklisting infinite-use pickup.
    /// </summary>
    private void AddInfiniteUseAbilityObjectThatDoesNotUseBlacklist(Chunk Chunk, MersenneTwister Random, AbilityType AbilityType, int Count) {
        ZenmevelPoint location = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
                                                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 100,
                                                                        true, SortMethod.Random, Override.None, Random );
        if (location.X >= 0) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
                                                    location,
                                                    1f, Random);
            if (entity != null) {
                AbilityTypeData typeData = AbilityTypeData.Lookup[(int)AbilityType];

                InventoryItem invItem = InventoryItem.CreateAbilityRelated(InventoryItemType.InfiniteAbilityObject,
                    AbilityType);

                for (int i = 0; i < Count; i++)
                    entity.AddItemToInventory(invItem);
            }
        }
    }
    /// <summary>
    /// Unlimited-item coffer filled with Count infinite-use ability objects, sharing one created
    /// item object.
    /// </summary>
    private void AddInfiniteUseAbilityCoffer(Chunk Chunk, MersenneTwister Random, AbilityType AbilityType, int Count)
    {
        ZenmevelPoint location = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.UnlimitedItemCoffer,
                                                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 100,
                                                                        true, SortMethod.Random, Override.None, Random );
        if ( location.X >= 0 ) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity( GameEntityType.UnlimitedItemCoffer,
                                                    location,
                                                    1f, Random );
            if ( entity != null ) {
                AbilityTypeData typeData = AbilityTypeData.Lookup[(int)AbilityType];
                
                InventoryItem invItem = InventoryItem.CreateAbilityRelated( InventoryItemType.InfiniteAbilityObject,
                    AbilityType );
                
                for ( int i = 0; i < Count; i++ )
                    entity.AddItemToInventory( invItem );
            }
        }
    }

    /// <summary>
    /// Places a coffer holding one spell scroll directly at the tile's lower central seed spot,
    /// with no search, when that spot's X is not negative.
    /// </summary>
    private void AddSpellScrollCofferToTile(Chunk Chunk, Tile T, MersenneTwister Random, AbilityType AbilityType) {
        ZenmevelPoint location = T.CalculateEntityLowerCentralSeedSpot(1);
        if (location.X >= 0) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.UnlimitedItemCoffer,
                                                    location,
                                                    1f, Random);
            if ( entity != null ) {
                AbilityTypeData typeData = AbilityTypeData.Lookup[(int)AbilityType];

                InventoryItem invItem = InventoryItem.CreateAbilityRelated(InventoryItemType.SpellScroll,
                    AbilityType);

                entity.AddItemToInventory(invItem);
            }
        }
    }

    /// <summary>
    /// Returns the created pickup, or null when the search fails. When the add itself returns null,
    /// that null is returned as well.
    /// </summary>
    private GameEntity AddSpellScroll(Chunk Chunk, MersenneTwister Random, AbilityType AbilityType) {
        ZenmevelPoint location = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.ItemPickupWithBlacklist,
                                                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 100,
                                                                        true, SortMethod.Random, Override.None, Random );
        if ( location.X >= 0 ) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity( GameEntityType.ItemPickupWithBlacklist,
                                                    location,
                                                    1f, Random );
            if ( entity != null ) {
                AbilityTypeData typeData = AbilityTypeData.Lookup[(int)AbilityType];
                
                InventoryItem invItem = InventoryItem.CreateAbilityRelated( InventoryItemType.SpellScroll,
                    AbilityType );
                
                entity.AddItemToInventory( invItem );
            }
            return entity;
        }

        return null;
    }

    /// <summary>
    /// Count variant that returns the pickup. Stash loot uses it for 8 bat scrolls, 20 or 1 glyph
    /// transplant scrolls, and 1 elusion scroll.
    /// </summary>
    private GameEntity AddSpellScroll(Chunk Chunk, MersenneTwister Random, AbilityType AbilityType, int Count) {
        ZenmevelPoint location = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.ItemPickupWithBlacklist,
                                                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 100,
                                                                        true, SortMethod.Random, Override.None, Random );
        if ( location.X >= 0 ) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity( GameEntityType.ItemPickupWithBlacklist,
                                                    location,
                                                    1f, Random );
            if ( entity != null ) {
                AbilityTypeData typeData = AbilityTypeData.Lookup[(int)AbilityType];
                
                InventoryItem invItem = InventoryItem.CreateAbilityRelated( InventoryItemType.SpellScroll,
                    AbilityType );

                for ( int i = 0; i < Count; i++ )
                    entity.AddItemToInventory( invItem );
            }
            return entity;
        }

        return null;
    }
    /// <summary>
    /// Returns the created coffer holding Count spell scrolls, or null when no spot is found.
    /// </summary>
    private GameEntity AddSpellScrollCoffer(Chunk Chunk, MersenneTwister Random, AbilityType AbilityType, int Count)
    {
        ZenmevelPoint location = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.UnlimitedItemCoffer,
                                                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 100,
                                                                        true, SortMethod.Random, Override.None, Random );
        if ( location.X >= 0 ) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity( GameEntityType.UnlimitedItemCoffer,
                                                    location,
                                                    1f, Random );
            if ( entity != null ) {
                AbilityTypeData typeData = AbilityTypeData.Lookup[(int)AbilityType];
                
                InventoryItem invItem = InventoryItem.CreateAbilityRelated( InventoryItemType.SpellScroll,
                    AbilityType );
                
                for ( int i = 0; i < Count; i++ )
                    entity.AddItemToInventory( invItem );
            }
            return entity;
        }

        return null;
    }
    /// <summary>
    /// Blacklisting pickup holding one deployable item of the given entity type.
    /// </summary>
    private void AddDeployableItem(Chunk Chunk, MersenneTwister Random, GameEntityType EntityType)
    {
        ZenmevelPoint location = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.ItemPickupWithBlacklist,
                                                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 100,
                                                                        true, SortMethod.Random, Override.None, Random );
        if ( location.X >= 0 ) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity( GameEntityType.ItemPickupWithBlacklist,
                                                    location,
                                                    1f, Random );
            if ( entity != null ) {
                GameEntityTypeData typeData = GameEntityTypeData.Lookup[(int)EntityType];
                
                InventoryItem invItem = InventoryItem.CreateEntityTypeRelated( InventoryItemType.DeployableItem,
                    EntityType );
                
                entity.AddItemToInventory( invItem );
            }
        }
    }

    /// <summary>
    /// Count variant used by the stash loot, for example 20 bear traps or 100 crates in one pickup.
    /// </summary>
    private void AddDeployableItem(Chunk Chunk, MersenneTwister Random, GameEntityType EntityType, int Count)
    {
        ZenmevelPoint location = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.ItemPickupWithBlacklist,
                                                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 100,
                                                                        true, SortMethod.Random, Override.None, Random );
        if ( location.X >= 0 ) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity( GameEntityType.ItemPickupWithBlacklist,
                                                    location,
                                                    1f, Random );
            if ( entity != null ) {
                GameEntityTypeData typeData = GameEntityTypeData.Lookup[(int)EntityType];
                
                InventoryItem invItem = InventoryItem.CreateEntityTypeRelated( InventoryItemType.DeployableItem,
                    EntityType );
                
                for ( int i = 0; i < Count; i++ )
                    entity.AddItemToInventory( invItem );
            }
        }
    }
    
    /// <summary>
    /// Unlike the other coffer helpers, this one takes a sort method and searches with the 500
    /// argument the settlement calls use. It is used there with the front sort.
    /// </summary>
    private void AddDeployableItemCoffer(Chunk Chunk, MersenneTwister Random, SortMethod SortMethod, GameEntityType EntityType, int Count)
    {
        ZenmevelPoint location = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.UnlimitedItemCoffer,
                                                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 500,
                                                                        true, SortMethod, Override.None, Random );
        if ( location.X >= 0 ) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity( GameEntityType.UnlimitedItemCoffer,
                                                    location,
                                                    1f, Random );
            if ( entity != null ) {
                GameEntityTypeData typeData = GameEntityTypeData.Lookup[(int)EntityType];
                
                InventoryItem invItem = InventoryItem.CreateEntityTypeRelated( InventoryItemType.DeployableItem,
                    EntityType );

                for ( int i = 0; i < Count; i++ )
                    entity.AddItemToInventory( invItem );
            }
        }
    }

    /// <summary>
    /// Forwards with a random sort.
    /// </summary>
    private void AddEnchantPickup(Chunk Chunk, MersenneTwister Random, InventoryItemType EnchantType)
    {
        AddEnchantPickup(Chunk, Random, SortMethod.Random, EnchantType);
    }

    /// <summary>
    /// Creates the enchant and, when its type lists mandatory ongoing conditions, copies them into
    /// a fresh list on the item. An enchant with none keeps whatever EnchantActualConditionTypes it
    /// was created with.
    /// </summary>
    private void AddEnchantPickup(Chunk Chunk, MersenneTwister Random, SortMethod SortMethod, InventoryItemType EnchantType)
    {
        ZenmevelPoint location = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.ItemPickupWithBlacklist,
                                                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 100,
                                                                        true, SortMethod, Override.None, Random);
        if (location.X >= 0)
        {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.ItemPickupWithBlacklist,
                                                    location,
                                                    1f, Random);
            if (entity != null)
            {
                InventoryItem item = InventoryItem.Create(EnchantType);
                if (item.TypeData.EnchantGeneration_MandatoryOngoingConditionTypes.Count > 0)
                {
                    item.EnchantActualConditionTypes = new List<OngoingConditionType>();
                    for (int i = 0; i < item.TypeData.EnchantGeneration_MandatoryOngoingConditionTypes.Count; i++)
                        item.EnchantActualConditionTypes.Add(item.TypeData.EnchantGeneration_MandatoryOngoingConditionTypes[i]);
                }
                entity.AddItemToInventory(item);
            }
        }
    }
    /// <summary>
    /// Forwards with a random sort. The tile overload never reads the sort, because the position
    /// comes from the tile.
    /// </summary>
    private void AddEnchantPickupToTile(Chunk Chunk, Tile T, MersenneTwister Random,
                                        InventoryItemType EnchantType) {
        AddEnchantPickupToTile(Chunk, T, Random, SortMethod.Random, EnchantType);
    }

    /// <summary>
    /// The tile version of the enchant pickup, with the same mandatory-condition copy. The
    /// SortMethod parameter is not used for placement.
    /// </summary>
    private void AddEnchantPickupToTile(Chunk Chunk, Tile T, MersenneTwister Random,
                                        SortMethod SortMethod, InventoryItemType EnchantType) {
        ZenmevelPoint location = T.CalculateEntityLowerCentralSeedSpot(1);
        if (location.X >= 0) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.ItemPickupWithBlacklist,
                                                    location,
                                                    1f, Random);
            if (entity != null) {
                InventoryItem item = InventoryItem.Create(EnchantType);
                if (item.TypeData.EnchantGeneration_MandatoryOngoingConditionTypes.Count > 0) {
                    item.EnchantActualConditionTypes = new List<OngoingConditionType>();
                    for (int i = 0; i < item.TypeData.EnchantGeneration_MandatoryOngoingConditionTypes.Count; i++)
                        item.EnchantActualConditionTypes.Add(item.TypeData.EnchantGeneration_MandatoryOngoingConditionTypes[i]);
                }
                entity.AddItemToInventory(item);
            }
        }
    }

    /// <summary>
    /// Coffer with one spell gem, placed at the tile's seed spot. The tutorials use it for
    /// FireTouch, StormDash and BallLightning.
    /// </summary>
    private void AddSpellGemCofferToTile(Chunk Chunk, Tile T, MersenneTwister Random, AbilityType AbilityType) {
        ZenmevelPoint location = T.CalculateEntityLowerCentralSeedSpot(1);
        if (location.X >= 0) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.UnlimitedItemCoffer,
                                                    location,
                                                    1f, Random);
            if (entity != null) {
                AbilityTypeData typeData = AbilityTypeData.Lookup[(int)AbilityType];

                InventoryItem invItem = InventoryItem.CreateAbilityRelated(InventoryItemType.SpellGem,
                    AbilityType);

                entity.AddItemToInventory(invItem);
            }
        }
    }
    /// <summary>
    /// Searched version of the spell-gem coffer. The staging area uses it for the battlefield
    /// flare.
    /// </summary>
    private void AddSpellGemCoffer(Chunk Chunk, MersenneTwister Random,
                                        SortMethod SortMethod, AbilityType AbilityType) {
        ZenmevelPoint location = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.UnlimitedItemCoffer,
                                                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 100,
                                                                        true, SortMethod, Override.None, Random);
        if (location.X >= 0) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.UnlimitedItemCoffer,
                                                    location,
                                                    1f, Random);
            if (entity != null) {
                AbilityTypeData typeData = AbilityTypeData.Lookup[(int)AbilityType];

                InventoryItem invItem = InventoryItem.CreateAbilityRelated(InventoryItemType.SpellGem,
                    AbilityType);

                entity.AddItemToInventory(invItem);
            }
        }
    }

    /// <summary>
    /// Coffer holding one enchant, with the mandatory conditions copied in the same way as for
    /// pickups.
    /// </summary>
    private void AddEnchantCofferToTile(Chunk Chunk, Tile T, MersenneTwister Random, InventoryItemType EnchantType) {
        ZenmevelPoint location = T.CalculateEntityLowerCentralSeedSpot(1);
        if (location.X >= 0) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.UnlimitedItemCoffer,
                                                    location,
                                                    1f, Random);
            if (entity != null) {
                InventoryItem item = InventoryItem.Create(EnchantType);
                if (item.TypeData.EnchantGeneration_MandatoryOngoingConditionTypes.Count > 0) {
                    item.EnchantActualConditionTypes = new List<OngoingConditionType>();
                    for (int i = 0; i < item.TypeData.EnchantGeneration_MandatoryOngoingConditionTypes.Count; i++)
                        item.EnchantActualConditionTypes.Add(item.TypeData.EnchantGeneration_MandatoryOngoingConditionTypes[i]);
                }
                entity.AddItemToInventory(item);
            }
        }
    }

    /// <summary>
    /// Tombstone at the tile's seed spot. The message is set only when the created entity has actor
    /// sub-data.
    /// </summary>
    private void AddMessageTombstoneToTile(Chunk Chunk, Tile T, MersenneTwister Random,
                                            string Message) {
        ZenmevelPoint location = T.CalculateEntityLowerCentralSeedSpot(1);
        if (location.X >= 0) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.MessageTombstone,
                                                    location,
                                                    1f, Random);
            if (entity != null && entity.ActorInstanceSubData != null)
                entity.ActorInstanceSubData.MessageToShow = Message;
        }
    }

    /// <summary>
    /// Searched tombstone using the 500 search argument.
    /// </summary>
    private void AddMessageTombstone(Chunk Chunk, MersenneTwister Random,
                                            SortMethod SortMethod, string Message) {
        ZenmevelPoint location = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.MessageTombstone,
                                                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 500,
                                                                        true, SortMethod, Override.None, Random);
        if (location.X >= 0) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.MessageTombstone,
                                                    location,
                                                    1f, Random);
            if (entity != null && entity.ActorInstanceSubData != null)
                entity.ActorInstanceSubData.MessageToShow = Message;
        }
    }

    /// <summary>
    /// Signpost at the tile's seed spot. Its message is set only when the entity has actor
    /// sub-data, just as for tombstones.
    /// </summary>
    private void AddMessageSignpostToTile(Chunk Chunk, Tile T, MersenneTwister Random,
                                            string Message) {
        ZenmevelPoint location = T.CalculateEntityLowerCentralSeedSpot(1);
        if (location.X >= 0) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.MessageSignpost,
                                                    location,
                                                    1f, Random);
            if (entity != null && entity.ActorInstanceSubData != null)
                entity.ActorInstanceSubData.MessageToShow = Message;
        }
    }

    /// <summary>
    /// Searched signpost, used for the settlement welcome sign with the front sort.
    /// </summary>
    private void AddMessageSignpost(Chunk Chunk, MersenneTwister Random,
                                            SortMethod SortMethod, string Message) {
        ZenmevelPoint location = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.MessageSignpost,
                                                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 500,
                                                                        true, SortMethod, Override.None, Random);
        if (location.X >= 0) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.MessageSignpost,
                                                    location,
                                                    1f, Random);
            if (entity != null && entity.ActorInstanceSubData != null)
                entity.ActorInstanceSubData.MessageToShow = Message;
        }
    }
    /// <summary>
    /// Coffer at the tile holding Count copies of one deployable item object, for example 30 or 90
    /// wood platforms in the tutorials.
    /// </summary>
    private void AddDeployableItemCofferToTile(Chunk Chunk, Tile T, MersenneTwister Random, GameEntityType EntityType, int Count) {
        ZenmevelPoint location = T.CalculateEntityLowerCentralSeedSpot(1);
        if (location.X >= 0) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.UnlimitedItemCoffer,
                                                    location,
                                                    1f, Random);
            if (entity != null) {
                GameEntityTypeData typeData = GameEntityTypeData.Lookup[(int)EntityType];

                InventoryItem invItem = InventoryItem.CreateEntityTypeRelated(InventoryItemType.DeployableItem,
                    EntityType);

                for (int i = 0; i < Count; i++)
                    entity.AddItemToInventory(invItem);
            }
        }
    }

    /// <summary>
    /// Coffer at the tile holding Count single-use objects, all one item object.
    /// </summary>
    private void AddSingleUseAbilityObjectCofferToTile(Chunk Chunk, Tile T, MersenneTwister Random,
                                                       AbilityType AbilityType, int Count) {
        ZenmevelPoint location = T.CalculateEntityLowerCentralSeedSpot(1);
        if (location.X >= 0) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.UnlimitedItemCoffer,
                                                    location,
                                                    1f, Random);
            if (entity != null) {
                AbilityTypeData typeData = AbilityTypeData.Lookup[(int)AbilityType];

                InventoryItem invItem = InventoryItem.CreateAbilityRelated(InventoryItemType.SingleUseAbilityObject,
                    AbilityType);

                for (int i = 0; i < Count; i++)
                    entity.AddItemToInventory(invItem);
            }
        }
    }

    /// <summary>
    /// Blacklisting pickup at the tile holding Count single-use objects, for example 8 or 16
    /// upgrade stones in the tutorials.
    /// </summary>
    private void AddSingleUseAbilityObjectPickupToTile(Chunk Chunk, Tile T, MersenneTwister Random,
                                                       AbilityType AbilityType, int Count) {
        ZenmevelPoint location = T.CalculateEntityLowerCentralSeedSpot(1);
        if (location.X >= 0) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.ItemPickupWithBlacklist,
                                        location,
                                        1f, Random);
            if (entity != null) {
                AbilityTypeData typeData = AbilityTypeData.Lookup[(int)AbilityType];

                InventoryItem invItem = InventoryItem.CreateAbilityRelated(InventoryItemType.SingleUseAbilityObject,
                    AbilityType);

                for (int i = 0; i < Count; i++)
                    entity.AddItemToInventory(invItem);
            }
        }
    }

    /// <summary>
    /// Coffer at the tile holding Count spell scrolls.
    /// </summary>
    private void AddSpellScrollCofferToTile(Chunk Chunk, Tile T, MersenneTwister Random,
                                            AbilityType AbilityType, int Count) {
        ZenmevelPoint location = T.CalculateEntityLowerCentralSeedSpot(1);
        if (location.X >= 0) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.UnlimitedItemCoffer,
                                                    location,
                                                    1f, Random);
            if (entity != null) {
                AbilityTypeData typeData = AbilityTypeData.Lookup[(int)AbilityType];

                InventoryItem invItem = InventoryItem.CreateAbilityRelated(InventoryItemType.SpellScroll,
                    AbilityType);

                for (int i = 0; i < Count; i++)
                    entity.AddItemToInventory(invItem);
            }
        }
    }

    /// <summary>
    /// One catch-up enchant container at a random spot. It places nothing when the search returns a
    /// negative X.
    /// </summary>
    private void AddCatchupEnchantContainer(Chunk Chunk, MersenneTwister Random)
    {
        ZenmevelPoint location = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType.CatchupEnchantContainer,
                                                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 100,
                                                                        true, SortMethod.Random, Override.None, Random);
        if ( location.X >= 0 ) {
            Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType.CatchupEnchantContainer,
                                                                location,
                                                                1f, Random);
        }
    }

    /// <summary>
    /// Resets the tile and its immediate left and right neighbours to Normal, staying inside the
    /// row. Example: a marker in column 0 clears itself and column 1 only.
    /// </summary>
    private void ClearTileBehaviorTypesToLeftAndRight(Chunk Chunk, Tile T) {
        T.BehaviorType = TileBehaviorType.Normal;
        if (T.ColumnInChunk > 0)
            Chunk.Tiles[T.RowInChunk][T.ColumnInChunk - 1].BehaviorType = TileBehaviorType.Normal;
        if (T.ColumnInChunk < Chunk.CurrentWidthInTiles - 1)
            Chunk.Tiles[T.RowInChunk][T.ColumnInChunk + 1].BehaviorType = TileBehaviorType.Normal;
    }

    /// <summary>
    /// Places one entity at the tile's lower seed spot with offset 1. With several types, it picks
    /// one uniformly by index, so repeating a type in the argument list weights it.
    /// </summary>
    private void AddGameEntityToTile(Chunk Chunk, Tile T, MersenneTwister Random, params GameEntityType[] EntityTypes) {
        ZenmevelPoint location = T.CalculateEntityLowerCentralSeedSpot(1);
        if (location.X >= 0) {
            if (EntityTypes.Length == 1)
                Chunk.ResultGenerationOnly_AddNewEntity(EntityTypes[0], location,
                                                    1f, Random);
            else
                Chunk.ResultGenerationOnly_AddNewEntity(EntityTypes[Random.Next(0, EntityTypes.Length)], location,
                                                        1f, Random);
        }
    }

    /// <summary>
    /// Draws an entity from the named tileset: first a random possibility, then a type out of its
    /// bag. A missing or empty tileset, or a None draw, is reported through TellTheDeveloper and
    /// places nothing. Types seeded from the cell top use the upper seed spot plus their collision
    /// height; others use the lower spot with their own seeding offset.
    /// </summary>
    private void AddGameEntityToTile(Chunk Chunk, ChunkScriptContext Context, Tile T,
                                     MersenneTwister Random, string Tileset) {
        ChunkScriptTileset tileSet = Context.GetTilesetByName(Tileset);
        if (tileSet == null || tileSet.EntityPossibilities == null || tileSet.EntityPossibilities.Count == 0) {
            ZenmevelDebugging.TellTheDeveloper("No entities could be seeded for '" + Tileset + "'");
            return;
        }
        GameEntityType entityType = tileSet.EntityPossibilities[Random.Next(0, tileSet.EntityPossibilities.Count)]
            .DrawTypeOutOfBag(Context, Random);
        if (entityType == GameEntityType.None) {
            ZenmevelDebugging.TellTheDeveloper("Random entity was null for '" + Tileset + "'" );
            return;
        }
        GameEntityTypeData typeData = GameEntityTypeData.Lookup[(int)entityType];

        if (typeData.IsSeededFromTopOfCell) {
            ZenmevelPoint location = T.CalculateEntityUpperCentralSeedSpot();
            location.Y += typeData.BaseCollisionWithActorHeight;
            Chunk.ResultGenerationOnly_AddNewEntity(entityType, location, 1f, Random);
        } else {
            Chunk.ResultGenerationOnly_AddNewEntity(entityType,
                T.CalculateEntityLowerCentralSeedSpot( typeData.OffsetAboveTileLevelWhenSeeding ),
                1f, Random);
        }
    }
    
    /// <summary>
    /// Searched placement of a bare entity type, used for the stash experience containers.
    /// </summary>
    private void AddGameEntity(Chunk Chunk, MersenneTwister Random, SortMethod SortMethod, GameEntityType GameEntityType)
    {
        ZenmevelPoint location = Chunk.GetRandomLocationForNewEntityOfType(GameEntityType,
                                                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 500,
                                                                        true, SortMethod, Override.None, Random);
        if ( location.X >= 0 )
            Chunk.ResultGenerationOnly_AddNewEntity(GameEntityType, location,
                                                    1f, Random);
    }

    /// <summary>
    /// Places the entity at the tile and turns it into a boss of the given type when creation
    /// succeeds.
    /// </summary>
    private void AddBossToTile(Chunk Chunk, Tile T, MersenneTwister Random, GameEntityType EntityType, BossType BossType)
    {
        ZenmevelPoint location = T.CalculateEntityLowerCentralSeedSpot(1);
        if (location.X >= 0) {
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(EntityType,
                location,
                1f, Random);
            if (entity != null)
                entity.TransformIntoBossMonster(BossType);
        }
    }

    /// <summary>
    /// Pickup at the tile holding CountToAdd commodities of one material. Each commodity is a
    /// separately created item, for example 200 blue shards in the first tutorial.
    /// </summary>
    private void AddMaterialTypeCacheToTile(Chunk Chunk, Tile T, MersenneTwister Random, MaterialType Material, int CountToAdd) {
        ZenmevelPoint location = T.CalculateEntityLowerCentralSeedSpot( 1 );
        if (location.X >= 0) {
            MaterialTypeData typeData = MaterialTypeData.Lookup[(int)Material];
            GameEntityType chosen = GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist;
            GameEntity entity = Chunk.ResultGenerationOnly_AddNewEntity(chosen, location,
                                                    1f, Random);
            if (entity != null) {
                InventoryItem invItem = null;
                for (int i = 0; i < CountToAdd; i++) {
                    invItem = InventoryItem.CreateWithBaseMaterial(InventoryItemType.Commodity, Material);
                    entity.AddItemToInventory(invItem);
                }
            }
        }
    }

    /// <summary>
    /// Static, so every instance of the step shares it. Execute empties it at both ends and places
    /// its pairs, each a location hint and a type, last of all.
    /// </summary>
    private static List<Pair<ZenmevelPoint, GameEntityType>> extraEntitiesToSpawnAtEnd = new List<Pair<ZenmevelPoint, GameEntityType>>();
}
