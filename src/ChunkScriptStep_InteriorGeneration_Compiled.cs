/*
 * Prepares one chunk's tile palette and then fills its map. Execute first records chunk facts,
 * creates a stamp and builds the tile variables shared by every layout. It then registers tileset
 * choices on the script context, keyed by slot names such as "Crate" or "WaterOrLava", depending
 * on region type, dungeon node type and mission. Next it builds one set of tile variables for
 * interiors and another for underground or surface maps, most of them naming slots like
 * "Tileset_Crate" or "Tileset_WaterOrLava". Last it adds the goodie and warp-gate variables and
 * calls FillMap with a seed derived from the dungeon and node, logging slow runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep
{
    /// <summary>
    /// The Random argument is not read here; randomness for the layout comes from the seed computed
    /// near the end, so identical dungeon and node values rebuild the same map.
    /// </summary>
    protected override void Execute(Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random)
    {
        // Cached before anything else so that later generation can read which side the world map
        // lies on without going back to the chunk metadata.
        IsWorldMapOnLeft = Chunk.Metadata.IsWorldMapOnLeft;

        // Every tileset registration below passes this same tier, so all slot choices for the
        // chunk are resolved against one tier value.
        int EffectiveTier = Chunk.GetEffectiveChunkTier();

        // The stamp is named "InteriorMap" when IsInterior is true and "OutdoorMap" otherwise, and
        // it gets a new empty row list so it starts with no cells.
        stamp = Context.CreateNewStamp(IsInterior ? "InteriorMap" : "OutdoorMap");
        stamp.Cells = new List<List<ChunkScriptStampCell>>();

        // These five variables are built before the interior and outdoor branches because both
        // layouts use them; the two GroundBackground variants give seed tiles a ground background,
        // while the others carry only a behavior type.
        NotYetDefined = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "");
        EntitySeedNonInteractiveOnly = SetNonContextVariable(Chunk, "", TileBehaviorType.EntitySeedSurfaceNonInteractiveOnly);
        EntitySeedAny = SetNonContextVariable(Chunk, "", TileBehaviorType.EntitySeedSurfaceAny);
        EntityAndGroundBGSeedNonInteractiveOnly = SetNonContextVariable(Chunk, "", TileBehaviorType.EntitySeedSurfaceNonInteractiveOnly, "Tileset_GroundBackground");
        EntityAndGroundBGSeedAny = SetNonContextVariable(Chunk, "", TileBehaviorType.EntitySeedSurfaceAny, "Tileset_GroundBackground");

        // The "WaterOrLava" slot is registered on both paths, so later variables that name
        // "Tileset_WaterOrLava" always have a choice: LavaFlowing for the two cases listed,
        // WaterDeadSea for every other region type.
        switch (Chunk.Region.TypeData.Type)
        {
            case RegionType.LavaFlats: // Only these two region types can have lava
            case RegionType.TheDeep:
                Context.SetTilesetOnlyIfNotAlreadySet("WaterOrLava", "", "LavaFlowing", EffectiveTier);
                break;
            default:
                Context.SetTilesetOnlyIfNotAlreadySet("WaterOrLava", "", "WaterDeadSea", EffectiveTier);
                break;
        }

        // The meteor storm supply depot uses the even-if-already-set form so its mission crate
        // takes the "Crate" slot ahead of the WoodCrate, MetalCrate or MetalCrate2 defaults
        // registered later with the only-if-not-set form.
        switch (Chunk.Metadata.DungeonNode.NodeType)
        {
            case DungeonNodeType.GroundLevelSupplyDepotMeteorStormArea:
                Context.SetTilesetEvenIfAlreadySet("Crate", "SupplyDepotMissionCrate", "", EffectiveTier);
                break;
        }

        //used to know if lights should be disabled if mission is also disabling light emitting stuff
        bool DisabledLights = false;
        // Each link of the chain is checked so a chunk without a region, super region or continent
        // simply keeps DisabledLights false.
        if (Chunk.Region != null && Chunk.Region.SuperRegion != null && Chunk.Region.SuperRegion.Continent != null)
        {
            // The mission is looked up by the parent mission ID of the node's dungeon; a null
            // result also leaves DisabledLights false.
            Mission mission = Chunk.Region.SuperRegion.Continent.GetMissionByID(Chunk.Metadata.DungeonNode.Dungeon.ParentMissionID);
            if (mission != null && mission.TypeData.DiminishesLightEmittingOngoingConditions) DisabledLights = true;
        }

        // Interior maps register lamps, vents, holes, traps, crates, switches, ladders and glass,
        // and build their tile variables over the "Tileset_BackgroundWall1" background.
        if (IsInterior)
        {
            // Interior overflow holes and sidelinks use vent tilesets, while the underground
            // branch registers hole tilesets for the same four slot names.
            Context.SetTilesetOnlyIfNotAlreadySet("InteriorHangingLamp", "ChainLamp", "", EffectiveTier);
            Context.SetTilesetOnlyIfNotAlreadySet("UndergroundOrInteriorOverflowHoleUp", "VentLightGrayOverflowUp", "", EffectiveTier);
            Context.SetTilesetOnlyIfNotAlreadySet("UndergroundOrInteriorOverflowHoleDown", "VentLightGrayOverflowDown", "", EffectiveTier);
            Context.SetTilesetOnlyIfNotAlreadySet("UndergroundOrInteriorSidelinkFrom", "VentLightGrayFrom", "", EffectiveTier);
            Context.SetTilesetOnlyIfNotAlreadySet("UndergroundOrInteriorSidelinkTo", "VentLightGrayTo", "", EffectiveTier);
            // Mission staging area nodes skip the upward inter-passage overflow slot, but the
            // downward slot on the next line is registered for every interior node.
            if (!Chunk.Metadata.DungeonNode.GetIsMissionStagingAreaNode()) Context.SetTilesetOnlyIfNotAlreadySet("UndergroundPassageOverflowInterUp", "HoleOverflowInterUp,Hole2OverflowInterUp,Hole3OverflowInterUp,Hole4OverflowInterUp", "", EffectiveTier);
            Context.SetTilesetOnlyIfNotAlreadySet("UndergroundPassageOverflowInterDown", "HoleOverflowInterDown,Hole2OverflowInterDown,Hole3OverflowInterDown,Hole4OverflowInterDown", "", EffectiveTier);
            Context.SetTilesetOnlyIfNotAlreadySet("InteriorHangingTrap", "HangingTrap", "", EffectiveTier);
            // WoodCrate is the interior default for "Crate"; the switch below can replace it for
            // basements and attics.
            Context.SetTilesetOnlyIfNotAlreadySet("Crate", "WoodCrate", "", EffectiveTier);
            switch (Chunk.Metadata.DungeonNode.NodeType)
            {
                case DungeonNodeType.InteriorBasement:
                case DungeonNodeType.InteriorAttic:
                    // The even-if-already-set form lets CardboardCrate replace the WoodCrate
                    // registered a few lines above.
                    Context.SetTilesetEvenIfAlreadySet("Crate", "CardboardCrate", "", EffectiveTier); break;
                case DungeonNodeType.InteriorSwitchRoom1:
                case DungeonNodeType.InteriorSwitchRoom2:
                case DungeonNodeType.InteriorSwitchRoom3:
                case DungeonNodeType.InteriorSwitchRoom4:
                case DungeonNodeType.InteriorSwitchRoom5:
                case DungeonNodeType.InteriorSwitchRoom6:
                case DungeonNodeType.InteriorLavaEscapeRoom:
                case DungeonNodeType.InteriorJourneyToPerfection:
                case DungeonNodeType.InteriorScoutEscape:
                    // Switch rooms, the lava escape room and the journey and scout escape rooms
                    // get the plain "Switch" tileset.
                    Context.SetTilesetOnlyIfNotAlreadySet("InteriorSwitch", "Switch", "", EffectiveTier); break;
                default:
                    // Every other interior node type gets "SwitchActivated" for the same
                    // "InteriorSwitch" slot.
                    Context.SetTilesetOnlyIfNotAlreadySet("InteriorSwitch", "SwitchActivated", "", EffectiveTier); break;
            }

            // The interior ladder slot resolves to the top-solid-platform tileset, and
            // WaterOrLavaTopSolidPlatform further down stacks that ladder over water or lava.
            Context.SetTilesetOnlyIfNotAlreadySet("InteriorLadder", "", "TopSolidPlatform", EffectiveTier);
            Context.SetTilesetOnlyIfNotAlreadySet("Glass", "", "GlassVisible", EffectiveTier); // Interior Only

            // BackgroundWall and BackgroundWallBlockedToBosses are built with identical arguments
            // here, so any difference between them has to come from how the two fields are used
            // elsewhere.
            BackgroundWall = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_BackgroundWall1");
            BackgroundWallBlockedToBosses = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_BackgroundWall1");
            // Floor and FloorWithDoodads use a SetNonContextVariable overload that takes two
            // strings before the behavior type; the doodad variant adds "Tileset_FloorDoodads"
            // after the floor.
            Floor = SetNonContextVariable(Chunk, "", "", TileBehaviorType.Normal, "Tileset_Floor");
            FloorWithDoodads = SetNonContextVariable(Chunk, "", "", TileBehaviorType.Normal, "Tileset_Floor", "Tileset_FloorDoodads");
            // Angled floor tiles carry "CopyCenterWaterFromTileAboveIfWaterOrLava" so that a slope
            // under water or lava picks up the liquid from the tile above.
            FloorAngledWithStairs = SetNonContextVariable(Chunk, "", "", TileBehaviorType.Normal, "Tileset_FloorAngledWithStairs", "Tileset_BackgroundWall1", "CopyCenterWaterFromTileAboveIfWaterOrLava");
            Blocks = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_BackgroundWall1", "Tileset_Blocks");
            GlassTransparent = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "GlassTransparent");
            GlassVisible = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "GlassVisible");
            Rubble = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_BackgroundWall1", "Tileset_Rubble");
            // Crates take their tileset from the "Crate" slot resolved earlier, which can be the
            // supply depot crate, WoodCrate or CardboardCrate.
            Crates = SetNonContextVariable(Chunk, "Tileset_Crate", TileBehaviorType.Normal, "Tileset_BackgroundWall1");

            PuzzlePlanetRed = SetNonContextVariable(Chunk, "PuzzlePlanetRed", TileBehaviorType.Normal, "Tileset_BackgroundWall1");
            PuzzlePlanetBlue = SetNonContextVariable(Chunk, "PuzzlePlanetBlue", TileBehaviorType.Normal, "Tileset_BackgroundWall1");

            InteriorDoorInward = SetNonContextVariable(Chunk, "Tileset_InteriorDoorInward", TileBehaviorType.Normal, "Tileset_BackgroundWall1");
            InteriorDoorOutward = SetNonContextVariable(Chunk, "Tileset_InteriorDoorOutward", TileBehaviorType.Normal, "Tileset_BackgroundWall1");
            // A staging area node gets an empty first argument, so its door-to-exterior tile has
            // no door tileset and shows only the background wall.
            if (Chunk.Metadata.DungeonNode.GetIsMissionStagingAreaNode()) InteriorDoorToExterior = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_BackgroundWall1");
            else InteriorDoorToExterior = SetNonContextVariable(Chunk, "Tileset_InteriorDoorToExterior", TileBehaviorType.Normal, "Tileset_BackgroundWall1");
            InteriorGoodieLocation = SetNonContextVariable(Chunk, "", TileBehaviorType.EntitySeedUndergroundGoodies, "Tileset_BackgroundWall1");
            InteriorEntitySeedAny = SetNonContextVariable(Chunk, "", TileBehaviorType.EntitySeedSurfaceAny, "Tileset_BackgroundWall1");
            // When the mission dims light-emitting conditions the lamp tileset name is replaced by
            // an empty string, leaving only the wall background.
            InteriorHangingLamp = SetNonContextVariable(Chunk, (DisabledLights ? "" : "Tileset_InteriorHangingLamp"), TileBehaviorType.Normal, "Tileset_BackgroundWall1");
            InteriorHangingTrap = SetNonContextVariable(Chunk, "Tileset_InteriorHangingTrap", TileBehaviorType.Normal, "Tileset_BackgroundWall1");
            InteriorSwitch = SetNonContextVariable(Chunk, "Tileset_InteriorSwitch", TileBehaviorType.Normal, "Tileset_BackgroundWall1");
            InteriorNPC = SetNonContextVariable(Chunk, "InvisibleNPCSeedSpot", TileBehaviorType.Normal, "Tileset_BackgroundWall1");
            InteriorLadder = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_BackgroundWall1", "Tileset_InteriorLadder");
            InteriorLadderWithNoBackground = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_InteriorLadder");
            WaterOrLavaTopSolidPlatform = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_BackgroundWall1", "Tileset_WaterOrLava", "Tileset_InteriorLadder");
            InteriorEXPPickupLocation = SetNonContextVariable(Chunk, "", TileBehaviorType.EntitySeedInteriorEXPPickup, "Tileset_BackgroundWall1");
            WaterOrLava = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_BackgroundWall1", "Tileset_WaterOrLava");
            // The inaccessible variant adds "GlassVisible" on top of the liquid, unlike the plain
            // WaterOrLava variable above it.
            WaterOrLavaInaccessible = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_BackgroundWall1", "Tileset_WaterOrLava", "GlassVisible");
            WaterOrLavaWithCavernEdge = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_BackgroundWall1", "Tileset_WaterOrLava");
            SkyBlockedToBosses = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "");
        }
        else
        {
            // Underground maps use hole tilesets for the overflow and sidelink slots, while
            // surface maps register only a tunnel entrance and a different crate.
            if (IsUnderground)
            {
                // Each of these slots gets a comma-separated list of four hole variants rather
                // than a single tileset name.
                Context.SetTilesetOnlyIfNotAlreadySet("UndergroundOrInteriorOverflowHoleUp", "HoleOverflowUp,Hole2OverflowUp,Hole3OverflowUp,Hole4OverflowUp", "", EffectiveTier);
                Context.SetTilesetOnlyIfNotAlreadySet("UndergroundOrInteriorOverflowHoleDown", "HoleOverflowDown,Hole2OverflowDown,Hole3OverflowDown,Hole4OverflowDown", "", EffectiveTier);
                Context.SetTilesetOnlyIfNotAlreadySet("UndergroundOrInteriorSidelinkFrom", "HoleFrom,Hole2From,Hole3From,Hole4From", "", EffectiveTier);
                Context.SetTilesetOnlyIfNotAlreadySet("UndergroundOrInteriorSidelinkTo", "HoleTo,Hole2To,Hole3To,Hole4To", "", EffectiveTier);
                // As in the interior branch, staging area nodes skip only the upward overflow
                // slot.
                if (!Chunk.Metadata.DungeonNode.GetIsMissionStagingAreaNode()) Context.SetTilesetOnlyIfNotAlreadySet("UndergroundPassageOverflowInterUp", "HoleOverflowInterUp,Hole2OverflowInterUp,Hole3OverflowInterUp,Hole4OverflowInterUp", "", EffectiveTier);
                Context.SetTilesetOnlyIfNotAlreadySet("UndergroundPassageOverflowInterDown", "HoleOverflowInterDown,Hole2OverflowInterDown,Hole3OverflowInterDown,Hole4OverflowInterDown", "", EffectiveTier);
                Context.SetTilesetOnlyIfNotAlreadySet("UndergroundPassageIntraUp", "DoorUndergroundHoleUp", "", EffectiveTier);
                Context.SetTilesetOnlyIfNotAlreadySet("UndergroundPassageIntraDown", "DoorUndergroundHoleDown", "", EffectiveTier);
                Context.SetTilesetOnlyIfNotAlreadySet("Crate", "MetalCrate", "", EffectiveTier);
            }
            else
            {
                // On the surface, the downward inter-passage overflow slot uses TunnelEntranceDown
                // instead of the four-hole list.
                Context.SetTilesetOnlyIfNotAlreadySet("UndergroundPassageOverflowInterDown", "TunnelEntranceDown", "", EffectiveTier);
                Context.SetTilesetOnlyIfNotAlreadySet("Crate", "MetalCrate2", "", EffectiveTier);
            }
            // Only the five node types in the first group register "Switch" here; the three cases
            // that just break and all unlisted types add nothing to "InteriorSwitch" in this
            // branch.
            switch (Chunk.Metadata.DungeonNode.NodeType)
            {
                case DungeonNodeType.UndergroundLavaEscapeChamber:
                case DungeonNodeType.GroundLevelJourneyToPerfection:
                case DungeonNodeType.UndergroundJourneyToPerfection:
                case DungeonNodeType.GroundLevelScoutEscape:
                case DungeonNodeType.UndergroundScoutEscape:
                    Context.SetTilesetOnlyIfNotAlreadySet("InteriorSwitch", "Switch", "", EffectiveTier); break;
                case DungeonNodeType.InteriorJourneyToPerfection:
                    break;
                case DungeonNodeType.GroundLevelFormerSwitchArea:
                    break;
                case DungeonNodeType.InteriorScoutEscape:
                    break;
            }
            // Stone arch doors and the sky and ground top-solid platforms are registered for both
            // underground and surface maps.
            Context.SetTilesetOnlyIfNotAlreadySet("UndergroundPassageInterOutward", "DoorStoneArchUp", "", EffectiveTier);
            Context.SetTilesetOnlyIfNotAlreadySet("UndergroundPassageInterInward", "DoorStoneArchDown", "", EffectiveTier);
            Context.SetTilesetOnlyIfNotAlreadySet("SkyTopSolidPlatform", "", "TopSolidPlatform", EffectiveTier);
            Context.SetTilesetOnlyIfNotAlreadySet("GroundTopSolidPlatform", "", "TopSolidPlatform", EffectiveTier);

            // The outdoor Blocks and Rubble variables pass an empty tileset name after
            // "Tileset_GroundBackground", unlike the interior versions, which name
            // "Tileset_Blocks" and "Tileset_Rubble".
            Blocks = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_GroundBackground", "");
            Rubble = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_GroundBackground", "");
            BackgroundWall = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_GroundBackground");
            BackgroundWallBlockedToBosses = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_GroundBackground");
            // This assignment is replaced by the one near the end of the branch, so outdoor maps
            // end up with SkyBlockedToBosses carrying an empty name.
            SkyBlockedToBosses = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_GroundBackground");

            // Outdoors, Floor and Ground use the same "Tileset_Ground" tileset.
            Floor = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_Ground");
            InteriorNPC = SetNonContextVariable(Chunk, "InvisibleNPCSeedSpot", TileBehaviorType.Normal, "Tileset_GroundBackground");
            InteriorSwitch = SetNonContextVariable(Chunk, "Tileset_InteriorSwitch", TileBehaviorType.Normal, "Tileset_GroundBackground");
            Ground = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_Ground");
            GroundWithPlants = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_Ground", "Tileset_Plants");
            GroundWithCavernEdge = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_Ground", "Tileset_CavernEdge");

            // The angled ground variables differ in seed behavior (any, non-interactive only, or
            // none) and in whether they stack the background and background cavern edge under the
            // angled ground; all of them copy water or lava from the tile above.
            AngledYesSeedGroundWithPlants = SetNonContextVariable(Chunk, "", TileBehaviorType.EntitySeedSurfaceOrUndergroundAny, "Tileset_GroundAngled", "Tileset_Plants", "CopyCenterWaterFromTileAboveIfWaterOrLava");
            AngledYesSeedGroundWithCavernEdgeAndBackground = SetNonContextVariable(Chunk, "", TileBehaviorType.EntitySeedSurfaceNonInteractiveOnly, "Tileset_GroundBackground", "Tileset_GroundAngled", "Tileset_CavernEdge", "CopyCenterWaterFromTileAboveIfWaterOrLava");
            AngledNoSeedGroundWithCavernEdgeAndBackground = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_GroundBackground", "Tileset_GroundAngled", "Tileset_CavernEdge", "CopyCenterWaterFromTileAboveIfWaterOrLava");
            AngledYesSeedGroundWithCavernEdgeAndBackgroundCavernEdge = SetNonContextVariable(Chunk, "", TileBehaviorType.EntitySeedSurfaceNonInteractiveOnly, "Tileset_GroundBackground", "Tileset_BackgroundCavernEdge", "Tileset_GroundAngled", "Tileset_CavernEdge", "CopyCenterWaterFromTileAboveIfWaterOrLava");
            AngledNoSeedGroundWithCavernEdgeAndBackgroundCavernEdge = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_GroundBackground", "Tileset_BackgroundCavernEdge", "Tileset_GroundAngled", "Tileset_CavernEdge", "CopyCenterWaterFromTileAboveIfWaterOrLava");

            // World map entrances and cross-chunk transitions copy their background from the tile
            // above instead of naming a tileset.
            OutdoorWorldMapEntrance = SetNonContextVariable(Chunk, "", TileBehaviorType.OutdoorWorldMapEntrance, "CopyBGFromTileAbove");
            OutdoorCrossChunkInward = SetNonContextVariable(Chunk, "", TileBehaviorType.OutdoorCrossChunkInward, "CopyBGFromTileAbove");
            OutdoorCrossChunkOutward = SetNonContextVariable(Chunk, "", TileBehaviorType.OutdoorCrossChunkOutward, "CopyBGFromTileAbove");
            // Two windstorm variables share one behavior; one has no background, the other sits on
            // the ground background.
            WindstormLostAtSky = SetNonContextVariable(Chunk, "", TileBehaviorType.WindstormLostAt, "");
            WindstormLostAtWithBackground = SetNonContextVariable(Chunk, "", TileBehaviorType.WindstormLostAt, "Tileset_GroundBackground");
            GroundBackground = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_GroundBackground");
            GroundBackgroundBlockedToBosses = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_GroundBackground");
            GroundBackgroundWithCavernEdge = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_GroundBackground", "Tileset_BackgroundCavernEdge");
            GroundNotToDig = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_Ground");
            UndergroundPassageIntraUp = SetNonContextVariable(Chunk, "Tileset_UndergroundPassageIntraUp", TileBehaviorType.Normal, "Tileset_GroundBackground");
            UndergroundPassageIntraDown = SetNonContextVariable(Chunk, "Tileset_UndergroundPassageIntraDown", TileBehaviorType.Normal, "Tileset_GroundBackground");
            // At staging area nodes the outward inter-passage tile has no door tileset, the same
            // rule used for the interior door to the exterior.
            if (Chunk.Metadata.DungeonNode.GetIsMissionStagingAreaNode()) UndergroundPassageInterOutward = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_GroundBackground");
            else UndergroundPassageInterOutward = SetNonContextVariable(Chunk, "Tileset_UndergroundPassageInterOutward", TileBehaviorType.Normal, "Tileset_GroundBackground");
            UndergroundPassageInterInward = SetNonContextVariable(Chunk, "Tileset_UndergroundPassageInterInward", TileBehaviorType.Normal, "Tileset_GroundBackground");
            UndergroundGoodieLocation = SetNonContextVariable(Chunk, "", TileBehaviorType.EntitySeedUndergroundGoodies, "Tileset_GroundBackground");
            // This surface goodie spot shares the underground goodie behavior type but carries no
            // background tileset names.
            SurfaceGoodieLocation = SetNonContextVariable(Chunk, "", TileBehaviorType.EntitySeedUndergroundGoodies);
            WithinJumpingRange = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "");
            WaterOrLava = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_GroundBackground", "Tileset_WaterOrLava");
            WaterOrLavaWithCavernEdge = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_GroundBackground", "Tileset_BackgroundCavernEdge", "Tileset_WaterOrLava");
            UndergroundTopSolidPlatform = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_GroundBackground", "Tileset_GroundTopSolidPlatform");
            WaterOrLavaTopSolidPlatform = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_GroundBackground", "Tileset_WaterOrLava", "Tileset_GroundTopSolidPlatform");
            SkyTopSolidPlatform = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "Tileset_SkyTopSolidPlatform");
            SkyBlockedToBosses = SetNonContextVariable(Chunk, "", TileBehaviorType.Normal, "");
            // Outdoor crates take their background from the first non-empty neighbouring side
            // rather than from the tile above.
            Crates = SetNonContextVariable(Chunk, "Tileset_Crate", TileBehaviorType.Normal, "CopyBGFromFirstNonEmptySide");
        }

        // Picks the background for special goodies and the warp gate: "Tileset_BackgroundWall1"
        // for interiors, "Tileset_GroundBackground" for underground, and a copy of the tile above
        // for surface maps.
        string DefaultBGForNoBG = "CopyBGFromTileAbove";
        if (IsInterior) DefaultBGForNoBG = "Tileset_BackgroundWall1";
        else if (IsUnderground) DefaultBGForNoBG = "Tileset_GroundBackground";

        // All ten special-goodie variables differ only in their behavior type, from
        // EntitySpecialGoodie1 through EntitySpecialGoodie0.
        Special1 = SetNonContextVariable(Chunk, "", TileBehaviorType.EntitySpecialGoodie1, DefaultBGForNoBG);
        Special2 = SetNonContextVariable(Chunk, "", TileBehaviorType.EntitySpecialGoodie2, DefaultBGForNoBG);
        Special3 = SetNonContextVariable(Chunk, "", TileBehaviorType.EntitySpecialGoodie3, DefaultBGForNoBG);
        Special4 = SetNonContextVariable(Chunk, "", TileBehaviorType.EntitySpecialGoodie4, DefaultBGForNoBG);
        Special5 = SetNonContextVariable(Chunk, "", TileBehaviorType.EntitySpecialGoodie5, DefaultBGForNoBG);
        Special6 = SetNonContextVariable(Chunk, "", TileBehaviorType.EntitySpecialGoodie6, DefaultBGForNoBG);
        Special7 = SetNonContextVariable(Chunk, "", TileBehaviorType.EntitySpecialGoodie7, DefaultBGForNoBG);
        Special8 = SetNonContextVariable(Chunk, "", TileBehaviorType.EntitySpecialGoodie8, DefaultBGForNoBG);
        Special9 = SetNonContextVariable(Chunk, "", TileBehaviorType.EntitySpecialGoodie9, DefaultBGForNoBG);
        Special0 = SetNonContextVariable(Chunk, "", TileBehaviorType.EntitySpecialGoodie0, DefaultBGForNoBG);

        // The warp gate uses the "WarpGateWaterOrNon" tileset over the same background as the
        // special goodies.
        WarpGate = SetNonContextVariable(Chunk, "WarpGateWaterOrNon", TileBehaviorType.Normal, DefaultBGForNoBG);

        // The start time comes from the shared MapGenerator timer, so the logged delta covers only
        // the seed computation and the FillMap call.
        long before = MapGenerator.timer.ElapsedMilliseconds;
        if (Chunk.Metadata == null)
        {
            Debug.Log("Null metadata on new chunk for interior generation!");
        }
        else
        {
            // Adding the node ID to the dungeon's map seed gives each node in a dungeon its own
            // stable seed, for example 5000 + 3 = 5003; in the default unchecked context a sum
            // above int.MaxValue wraps to a negative value.
            int RandomSeed = Chunk.Metadata.DungeonNode.Dungeon.MapRandomSeed + Chunk.Metadata.DungeonNode.NodeID;
            if (Game.Instance.DebugOutputOn) Debug.Log("FillMap: " + GenerationStyle + "," + RandomSeed);
            // FillMap gets the generation style and this seed, after every tile variable and
            // tileset slot above has been set up.
            FillMap(GenerationStyle, RandomSeed);

            long after = MapGenerator.timer.ElapsedMilliseconds;
            // Timing is not logged on a multiplayer server.
            if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer)
            {
                long delta = after - before;
                // The log fires only when the run takes more than 100 ms, so 150 ms is logged and
                // exactly 100 ms is not.
                if (delta > 100) Debug.Log("InteriorGeneration Elapsed MS: " + delta);
            }
        }
    }
}
