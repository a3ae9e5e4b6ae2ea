/*
 * Builds and holds one render and collision description per TileLayerType. Initialize constructs
 * each type once into the static Lookup table. Each constructor uses a switch on the type to pick
 * image paths, draw layer, collision flags and cross-tile claim sizes, then a fixed tail derives
 * the dependent settings. Images are wrapped in OtherAnimator lists by the AddOtherAnimatorsToList
 * overloads, which also register multi-frame animators in a shared static list, while types with
 * scrolling UVs register themselves in a second list. UpdateAnimators ticks both lists each call,
 * and a flag means a repeated preload, or an unload without a preload, returns at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TileLayerTypeData
{
	/// <summary>
	/// Appended to by the animated AddOtherAnimatorsToList overloads whenever an animator has more
	/// than one frame, and ticked once per UpdateAnimators call. It is static and only ever grows,
	/// so building the types a second time would tick animators twice; Initialize's guard keeps
	/// that from happening.
	/// </summary>
	public static List<OtherAnimator> TileLayerTypeDataAnimatorsThatAreActuallyAnimated = new List<OtherAnimator>(); //always needed anytime anything that uses animators has animated maybe
	/// <summary>
	/// Gets a type added by its constructor when UsesUVAnimation is on and UVXYMax is above zero.
	/// UpdateAnimators then calls UpdateNonSim on each entry so the shared UV offsets scroll.
	/// </summary>
	public static List<TileLayerTypeData> TileLayerTypeDataThatAreAnimated = new List<TileLayerTypeData>();

	/// <summary>
	/// Four shared skew settings, one per direction name. Each puts 32 or -32 in a different one of
	/// the four constructor slots, and because they are static every consumer shares the same
	/// instance.
	/// </summary>
	public static IZenmevelSkews AngledGroundNWSkew = new ZenmevelAngledGroundSkews( 32, 0, 0, 0 );
	public static IZenmevelSkews AngledGroundSWSkew = new ZenmevelAngledGroundSkews( 0, -32, 0, 0 );
	public static IZenmevelSkews AngledGroundNESkew = new ZenmevelAngledGroundSkews( 0, 0, 32, 0 );
	public static IZenmevelSkews AngledGroundSESkew = new ZenmevelAngledGroundSkews( 0, 0, 0, -32 );

	/// <summary>
	/// Advanced by UpdateAnimators at 0.1 per second of game time and reset to 0 once it passes 1.
	/// SetHSVIfNeeded hands it to renderers for types with UseIceAgeHue.
	/// </summary>
	public static float IceAgeHue = 0f;
	
	public TileLayerType Type;
	public CollisionProfile CollisionProfile; //directly reference this for collisions, plz
	/// <summary>
	/// Work runs in three stages: the settings shared by every type, then the type switch, then a
	/// tail that derives values from what the switch set. A new case should only set fields and
	/// leave the tail to finish them. Any enum value without a case reaches the default branch and
	/// throws, which makes Initialize fail.
	/// </summary>
	public TileLayerTypeData( TileLayerType Type )
	{
		//Setup Type-independant fields
		this.Type = Type;
		// Every type gets its own CollisionProfile, with these two flags set first; the switch
		// then adds the ground, floor, angled, water and standing flags.
		this.CollisionProfile = new CollisionProfile();
		this.CollisionProfile.IsTileLayer = true; //for pathfinding
		this.CollisionProfile.IsAbleToBePlacedOnNonGroundLocations = true;
		
		//Setup Type-specific state; here is where you should put all your custom animator behavior, everything else should be set via the TileData
		switch ( this.Type )
		{
			// Placeholder values, including None and Length, load no images and leave every
			// animator list null; they only mark themselves as glass or sky.
			case TileLayerType.None: IsGlassOrSky = true; break; //Needed for render
			case TileLayerType.Unused: IsGlassOrSky = true; break; //Needed for render
			case TileLayerType.Unused2: IsGlassOrSky = true; break; //Needed for render
			case TileLayerType.Unused3: IsGlassOrSky = true; break; //Needed for render
			case TileLayerType.Unused4: IsGlassOrSky = true; break; //Needed for render
			case TileLayerType.Unused5: IsGlassOrSky = true; break; //Needed for render
			case TileLayerType.Unused6: IsGlassOrSky = true; break; //Needed for render
			case TileLayerType.Unused7: IsGlassOrSky = true; break; //Needed for render
			case TileLayerType.Unused8: IsGlassOrSky = true; break; //Needed for render
			case TileLayerType.Unused9: IsGlassOrSky = true; break; //Needed for render
			case TileLayerType.Unused10: IsGlassOrSky = true; break; //Needed for render
			case TileLayerType.Unused11: IsGlassOrSky = true; break; //Needed for render
			case TileLayerType.Unused12: IsGlassOrSky = true; break; //Needed for render
			case TileLayerType.Unused13: IsGlassOrSky = true; break; //Needed for render
			case TileLayerType.Unused14: IsGlassOrSky = true; break; //Needed for render
			case TileLayerType.Unused15: IsGlassOrSky = true; break;
			case TileLayerType.Unused16: IsGlassOrSky = true; break;
			case TileLayerType.Unused17: IsGlassOrSky = true; break;
			case TileLayerType.Unused18: IsGlassOrSky = true; break;
			case TileLayerType.Unused19: IsGlassOrSky = true; break;
			case TileLayerType.Length: IsGlassOrSky = true; break;
			// Copy types set only a layer function and load no images, so all of their animator
			// lists stay null.
			case TileLayerType.CopyBGFromTileAbove:
			case TileLayerType.CopyBGFromTileBelow:
			case TileLayerType.CopyBGFromFirstNonEmptySide:
				LayerFunction = TileLayerFunction.BG;
				break;
			case TileLayerType.CopyCenterWaterFromTileAboveIfWaterOrLava:
				LayerFunction = TileLayerFunction.CenterWater;
				break;
			// LayerFunction is left at its CenterWalls default here, so the minimap check after
			// the switch keeps this type counted as blocked.
			case TileLayerType.Inaccessible:
				this.CollisionProfile.IsFloor = true;
				CountsAsBlockedOnMinimap = true;
				UseAutomatedCrossTileLogic = true;
				CrossTileMaxClaimRows = 8;
				CrossTileMaxClaimColumns = 8;
				AddOtherAnimatorsToList(ref BaseCenterAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Repeat,
				                        "LayerBases/Inaccessible/Inaccessible" );
				this.CollisionProfile.CannotBeStoodUpon = true; //not needed for this to work, but used for pathfinding and LOS
				break;
			case TileLayerType.BackgroundScrubCanadianBlueJointThawing: 
			case TileLayerType.BackgroundScrubCanadianBlueJointSnow: 
			case TileLayerType.BackgroundScrubCanadianBlueJointGreen: 
			case TileLayerType.BackgroundScrubCanadianBlueJointFire: 
			case TileLayerType.BackgroundScrubCanadianBlueJoint: 
			case TileLayerType.BackgroundSnowPlants: 
			case TileLayerType.BackgroundDeadPlants: 
			case TileLayerType.BackgroundSandEdge: 
			case TileLayerType.BackgroundBlackPlants: 
			{
				// Number of numbered image variants to load: 3 by default, 2 for the scrub types
				// and 1 for sand edge.
				int maxVariants = 3;
				switch( this.Type )
				{
					default:break;
					case TileLayerType.BackgroundScrubCanadianBlueJointGreen:
					case TileLayerType.BackgroundScrubCanadianBlueJointThawing:
					case TileLayerType.BackgroundScrubCanadianBlueJointSnow:
					case TileLayerType.BackgroundScrubCanadianBlueJointFire:
					case TileLayerType.BackgroundScrubCanadianBlueJoint: maxVariants = 2; break;
					case TileLayerType.BackgroundSandEdge: maxVariants = 1; break;
				}
				// Strips the fixed prefix from the enum name, so BackgroundSandEdge gives realName
				// "SandEdge". Every case that reaches this line begins with that prefix.
				string realName = this.Type.ToString().Substring( "Background".Length );
				// Variant 1 uses no suffix and later variants append their number. For
				// BackgroundSnowPlants, variant 2 of the north image is
				// "LayerBases/SnowPlants/BackgroundSnowPlants/BackgroundSnowPlantsN2".
				for( int variant = 1; variant <= maxVariants; variant++ )
				{
					AddOtherAnimatorsToList(ref BaseNorthAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true,
					                        "LayerBases/"+realName+"/"+this.Type+"/"+this.Type+"N" + (variant == 1 ? "" : variant.ToString()) );
					AddOtherAnimatorsToList(ref BaseNorthWestAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true,
					                        "LayerBases/"+realName+"/"+this.Type+"/"+this.Type+"NW" + (variant == 1 ? "" : variant.ToString()) );
					AddOtherAnimatorsToList(ref BaseNorthWestEastAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true,
					                        "LayerBases/"+realName+"/"+this.Type+"/"+this.Type+"NWE" + (variant == 1 ? "" : variant.ToString()) );
					// The NS, NWAngled and AllFour images use only realName. BackgroundSandEdge
					// therefore loads "LayerBases/SandEdge/SandEdgeNS", the same path the SandEdge
					// case loads, while the N, NW and NWE images come from a subfolder named after
					// the full type.
					AddOtherAnimatorsToList(ref BaseNorthSouthAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true,
					                        "LayerBases/"+realName+"/"+realName+"NS" + (variant == 1 ? "" : variant.ToString()) );
					AddOtherAnimatorsToList(ref BaseNorthWestAngledAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true,
					                        "LayerBases/"+realName+"/"+realName+"NWAngled" + (variant == 1 ? "" : variant.ToString()) );
	                AddOtherAnimatorsToList(ref BaseCenterAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true,
	                                        "LayerBases/"+realName+"/"+realName+"AllFour" + (variant == 1 ? "" : variant.ToString()) );
				}
				// Picks images according to the side type of the BG layer instead of this layer's
				// own function. The tail then turns UsesDisplaySideType on, because this flag is
				// set.
				SetsMainAnimatorFromSideType = true;
				UsesDisplaySideTypeOf = TileLayerFunction.BG;
					
				// Shifts drawing up and left by half a tile, so these edge images straddle the
				// tile border.
				DrawOffsetX = -Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS / 2;
				DrawOffsetY = -Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS / 2;
				IsOpaque = false;
					
				// BGForward has no DrawsLate here, so GetDrawLayer returns the early BGForward
				// layers for this type.
				LayerFunction = TileLayerFunction.BGForward;
				break;
			}
			// Loads 14 rock images, named Rock and Rock2 through Rock14, all into the center list.
			case TileLayerType.ShadowRocks:
				AddOtherAnimatorsToList(ref BaseCenterAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Clamp,
				                        "LayerDoodads/"+this.Type+"/Rock" );
				for( int a = 2; a <= 14; a++ )
					AddOtherAnimatorsToList(ref BaseCenterAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Clamp,
				                        "LayerDoodads/"+this.Type+"/Rock"+a );
                
                DrawOffsetX = -Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS / 2;
                DrawOffsetY = -Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS / 2;
				IsOpaque = false;
				this.CollisionProfile.CannotBeStoodUpon = true;
				LayerFunction = TileLayerFunction.ForegroundMain;
				// ForegroundMain is not CenterWalls, so the tail downgrades this flag to light
				// shading on the minimap.
				CountsAsBlockedOnMinimap = true;
				break;
			case TileLayerType.ShadowFloorEdgeRocks:
			case TileLayerType.ShadowFloorEdgeClouds:
			{
				// Both variants reuse the 14-image layout, with the folder and file prefix
				// switched for clouds.
				string name = "ShadowRocks";
				string nameExtension = "/Rock";
				DrawOffsetX = -Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS / 2;
				DrawOffsetY = -Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS / 2;
				if( this.Type == TileLayerType.ShadowFloorEdgeClouds )
				{
					name = "ShadowClouds";
					nameExtension = "/Cloud";
					// Clouds shift one and a half tiles up and left, a full tile further than
					// rocks, which stay at half a tile.
					DrawOffsetX = -Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS / 2 - Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;
					DrawOffsetY = -Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS / 2 - Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS;
				}
				AddOtherAnimatorsToList(ref BaseCenterAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Clamp,
				                        "LayerDoodads/"+name+nameExtension );
				for( int a = 2; a <= 14; a++ )
					AddOtherAnimatorsToList(ref BaseCenterAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Clamp,
				                        "LayerDoodads/"+name+nameExtension+a );
                
				IsOpaque = false;
				LayerFunction = TileLayerFunction.ForegroundMain;
				break;
			}
			case TileLayerType.ScrubCanadianBlueJointGreen: 
			case TileLayerType.ScrubCanadianBlueJointThawing: 
			case TileLayerType.ScrubCanadianBlueJoint: 
			case TileLayerType.SnowPlants: 
			case TileLayerType.ScrubCanadianBlueJointSnow: 
			case TileLayerType.DeadPlants: 
			case TileLayerType.ScrubCanadianBlueJointFire: 
			case TileLayerType.SandEdge: 
			case TileLayerType.ShadowFloorEdge: 
			case TileLayerType.ShadowFloorEdgeLessDestroyed:
			case TileLayerType.ShadowFloorEdgePristine:
			case TileLayerType.ShadowFloorEdgePristine2:
			case TileLayerType.BlackPlants:
			{
				// Normally the enum name doubles as folder and file prefix; the ShadowFloorEdge
				// variants below override it to share the ShadowFloorEdge images.
				string theName = this.Type.ToString();
				int maxVariants = 3;
				// When onlyThisOne is 0 or more, it limits loading to that single variant number.
				// Any variant equal to orThisOther or alsoThis is added four times to each list
				// instead of once.
				int onlyThisOne = -1;
				int orThisOther = -1;
				int alsoThis = -1;
				bool shouldHaveOnlyAllFour = true;
				switch( this.Type )
				{
					default:break;
					case TileLayerType.ScrubCanadianBlueJointGreen:
					case TileLayerType.ScrubCanadianBlueJointThawing:
					case TileLayerType.ScrubCanadianBlueJointSnow:
					case TileLayerType.ScrubCanadianBlueJointFire:
					case TileLayerType.ScrubCanadianBlueJoint: maxVariants = 2; break;
					case TileLayerType.SandEdge: maxVariants = 1; break;
					case TileLayerType.ShadowFloorEdge: maxVariants = 6; shouldHaveOnlyAllFour = false; break;
					// Both markers are 4. Each list therefore holds variants 1, 2, 3, 5 and 6 once
					// and variant 4 four times: nine entries, all for six images.
					case TileLayerType.ShadowFloorEdgeLessDestroyed: theName = "ShadowFloorEdge"; maxVariants = 6; alsoThis = 4; orThisOther = 4; shouldHaveOnlyAllFour = false; break;
					// Only variant 3 is loaded, so each list holds one entry, such as
					// "LayerBases/ShadowFloorEdge/ShadowFloorEdgeAllFour3".
					case TileLayerType.ShadowFloorEdgePristine: theName = "ShadowFloorEdge"; onlyThisOne = 3; maxVariants = 6; shouldHaveOnlyAllFour = false; break;
					case TileLayerType.ShadowFloorEdgePristine2: theName = "ShadowFloorEdge"; onlyThisOne = 4; maxVariants = 6; shouldHaveOnlyAllFour = false; break;
				}
				for( int variant = 1; variant <= maxVariants; variant++ )
				{
					// Skips every variant other than the chosen one; with the default of -1
					// nothing is skipped.
					if( onlyThisOne >= 0 && variant != onlyThisOne ) continue;
                    // The count argument is 4 for a marked variant and 1 otherwise. The list then
                    // holds the same animator instance that many times.
                    AddOtherAnimatorsToList(ref BaseCenterAnimators, variant == orThisOther || variant == alsoThis ? 4 : 1, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true,
					                        "LayerBases/"+theName+"/"+theName+"AllFour" + (variant == 1 ? "" : variant.ToString()) );
					AddOtherAnimatorsToList(ref BaseNorthAnimators, variant == orThisOther || variant == alsoThis ? 4 : 1, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true,
					                        "LayerBases/"+theName+"/"+theName+"N" + (variant == 1 ? "" : variant.ToString()) );
					AddOtherAnimatorsToList(ref BaseNorthWestAnimators, variant == orThisOther || variant == alsoThis ? 4 : 1, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true,
					                        "LayerBases/"+theName+"/"+theName+"NW" + (variant == 1 ? "" : variant.ToString()) );
					// The NWAngled image loads only while this flag is true, so for the four
					// ShadowFloorEdge types BaseNorthWestAngledAnimators stays null.
					if( shouldHaveOnlyAllFour )
						AddOtherAnimatorsToList(ref BaseNorthWestAngledAnimators, variant == orThisOther || variant == alsoThis ? 4 : 1, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true,
					                        "LayerBases/"+theName+"/"+theName+"NWAngled" + (variant == 1 ? "" : variant.ToString()) );
					AddOtherAnimatorsToList(ref BaseNorthWestEastAnimators, variant == orThisOther || variant == alsoThis ? 4 : 1, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true,
					                        "LayerBases/"+theName+"/"+theName+"NWE" + (variant == 1 ? "" : variant.ToString()) );
					AddOtherAnimatorsToList(ref BaseNorthSouthAnimators, variant == orThisOther || variant == alsoThis ? 4 : 1, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true,
					                        "LayerBases/"+theName+"/"+theName+"NS" + (variant == 1 ? "" : variant.ToString()) );
				}
				SetsMainAnimatorFromSideType = true;
				// Chooses images from the CenterWalls side type rather than from this layer's own
				// ForegroundMain function.
				UsesDisplaySideTypeOf = TileLayerFunction.CenterWalls;
					
				DrawOffsetX = -Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS / 2;
				DrawOffsetY = -Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS / 2;
				IsOpaque = false;
					
				LayerFunction = TileLayerFunction.ForegroundMain;
				break;
			}
			case TileLayerType.WaterDeadSea: 
			case TileLayerType.WaterOcean: 
			case TileLayerType.WaterBlack:
			{
				// Base water image wraps with Repeat so the UV scrolling set up below can tile it.
				AddOtherAnimatorsToList(ref BaseCenterAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Repeat, true,
				                        "LayerBases/Water/"+this.Type );
				switch( this.Type )
				{
					case TileLayerType.WaterBlack:
						// The topper has 3 frames at 10 frames per second. The frame count is
						// above 1, so the overload registers it for ticking in UpdateAnimators.
						AddOtherAnimatorsToList(ref OverlayNorthAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Repeat, true, 3/*frames*/, false, 10f/*fps*/,
				                        "LayerBases/WaterTopper/WaterTopperBlack" );
						break;
					default:
						AddOtherAnimatorsToList(ref OverlayNorthAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Repeat, true, 3/*frames*/, false, 10f/*fps*/,
				                        "LayerBases/WaterTopper/WaterTopperCyan" );
						break;
				}
				
				// UsesDisplaySideTypeOf is still at its Length default, so the tail sets it to
				// CenterWater.
				UsesDisplaySideType = true;
				LayerFunction = TileLayerFunction.CenterWater;
				IsOpaque = false;
				
				// All three water types get the same AcidWater collision setting here; only the
				// textures and scroll speeds differ.
				this.CollisionProfile.WaterType = WaterType.AcidWater;
				CountsAsLightShadingOnMinimap = true;
				SetsMainAnimatorFromSideType = false;
				// Draws the north overlay half a tile higher than the base image.
				OverlayDrawOffsetY = -Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS / 2;

				UseAutomatedCrossTileLogic = true;
				CrossTileMaxClaimRows = 8;
				CrossTileMaxClaimColumns = 8;
				
				DrawsWithWaterUVOffsets = true;
				UsesUVAnimation = true;
				// Dead sea and black water scroll 10 units per second and wrap at 512, while ocean
				// scrolls 20 and wraps at 1024. Both give UVXYMax above zero, so the tail
				// registers the type for UpdateNonSim.
				switch ( this.Type )
				{
					case TileLayerType.WaterDeadSea:
					case TileLayerType.WaterBlack:
						UVXYMax = 512;
						UVYSpeed = 10f;
					break;
					case TileLayerType.WaterOcean:
						UVXYMax = 1024;
						UVYSpeed = 20f;
					break;
				}
				// The overlay scrolls leftward at 10 per second and wraps in a 32-unit range. For
				// example, 0.2 minus 0.5 gives -0.3, which UpdateNonSim wraps to 31.7.
				UsesUVAnimationOverlay = true;
				UVXSpeedOverlay = -10f;
				UVXYMaxOverlay = 32;
			}
			break;
		// Same layout as the water case, but with a red topper at 15 frames per second,
		// WaterType.Lava and lighting driven by the normal map.
		case TileLayerType.LavaFlowing:
		case TileLayerType.LavaFlowing2:
		case TileLayerType.LavaFlowing3:
			{
				AddOtherAnimatorsToList(ref BaseCenterAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Repeat,
				                        "LayerBases/LavaFlowing/"+this.Type );
				AddOtherAnimatorsToList(ref OverlayNorthAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Repeat, true, 3/*frames*/, false, 15f/*fps*/,
				                        "LayerBases/WaterTopper/WaterTopperRed" );
				UsesDisplaySideType = true;
				LayerFunction = TileLayerFunction.CenterWater;
				IsOpaque = false;
				
				// GetRandomLavaLayerTypeData selects types by this value, so only the three
				// LavaFlowing types are in its pool.
				this.CollisionProfile.WaterType = WaterType.Lava;
				CountsAsLightShadingOnMinimap = true;
				SetsMainAnimatorFromSideType = false;
				OverlayDrawOffsetY = -Tile.TILE_WIDTH_AND_HEIGHT_IN_PIXELS / 2;
				// Keeps the tint white but lowers alpha to 0.9, so whatever is behind shows
				// through slightly.
				DiffuseColor = ColorMath.FromAlphaAndColor(ColorMath.White, 0.9f);

				UseAutomatedCrossTileLogic = true;
				CrossTileMaxClaimRows = 8;
				CrossTileMaxClaimColumns = 8;

				DrawsWithWaterUVOffsets = true;
				UsesUVAnimation = true;
				UVYSpeed = 20f;
				UVXYMax = 512;
				this.ShaderType = ShaderType.NormalAffectsLighting;
				TileBehaviorTypeToSet = TileBehaviorType.NormalButDoNotChangeBehaviorType;
				UsesUVAnimationOverlay = true;
				UVXSpeedOverlay = -10f;
				UVXYMaxOverlay = 32;
			}
			break;
		// Solid ground types keep the CenterWalls default, so they remain blocked on the minimap.
		// The 8 by 8 claim size makes the tail turn UseCrossTileLogic on.
		case TileLayerType.Sand: 
	    case TileLayerType.Lava3:
	    case TileLayerType.Lava5: 
	    case TileLayerType.DryGrass: 
	    case TileLayerType.DryGrass2:
	    case TileLayerType.DryGrass3:
	    case TileLayerType.PineNeedles:
	    case TileLayerType.PineNeedles2:
	    case TileLayerType.Rocky:
	    case TileLayerType.Snow3:
	    case TileLayerType.Snow5:
	    case TileLayerType.ThawingSnow:
	    case TileLayerType.Sand2: 
	    case TileLayerType.Rock: 
	    case TileLayerType.Rock2: 
	    case TileLayerType.Rocky2: 
	    case TileLayerType.GreenGrass: 
	    case TileLayerType.Deep: 
	    case TileLayerType.Deep2: 
	    case TileLayerType.SwampGround: 
	    case TileLayerType.MudRocky: 
	    case TileLayerType.OceanFloor: 
	    case TileLayerType.OceanFloor2:
			this.CollisionProfile.IsGround = true;
			UsesDisplaySideType = true;
			CountsAsBlockedOnMinimap = true;
			UseAutomatedCrossTileLogic = true;
			CrossTileMaxClaimRows = 8;
			CrossTileMaxClaimColumns = 8;
			AddOtherAnimatorsToList(ref BaseCenterAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Repeat,
			                        "Ground/" + this.Type.ToString() );
			this.CollisionProfile.CannotBeStoodUpon = true; //not needed for this to work, but used for pathfinding and LOS
			// Links each ground type to its angled counterpart: Sand yields SandAngled. If no enum
			// value had that name, ParseFromString would show a message and put None in the array.
			MatchingTypes = new TileLayerType[] { TileLayerTypeData.ParseFromString( this.Type+"Angled" ) };
			break;
	    // Angled ground claims a single tile, so the tail's size check would not enable cross-tile
	    // logic; it is switched on here directly.
	    case TileLayerType.Snow3Angled: 
	    case TileLayerType.Snow5Angled: 
	    case TileLayerType.SwampGroundAngled: 
	    case TileLayerType.ThawingSnowAngled: 
	    case TileLayerType.DeepAngled: 
	    case TileLayerType.Deep2Angled: 
	    case TileLayerType.DryGrassAngled: 
	    case TileLayerType.DryGrass2Angled: 
	    case TileLayerType.DryGrass3Angled: 
	    case TileLayerType.GreenGrassAngled: 
	    case TileLayerType.Lava3Angled: 
	    case TileLayerType.Lava5Angled: 
	    case TileLayerType.PineNeedlesAngled: 
	    case TileLayerType.PineNeedles2Angled: 
	    case TileLayerType.RockAngled: 
	    case TileLayerType.Rock2Angled: 
	    case TileLayerType.RockyAngled: 
	    case TileLayerType.Rocky2Angled: 
	    case TileLayerType.SandAngled: 
	    case TileLayerType.Sand2Angled: 
	    case TileLayerType.MudRockyAngled: 
	    case TileLayerType.OceanFloorAngled: 
	    case TileLayerType.OceanFloor2Angled:
		{
		    this.CollisionProfile.IsGround = true;
		    CountsAsBlockedOnMinimap = true;
		    UseCrossTileLogic = true;
			UseGroundAngledSkew = true;
			CrossTileMaxClaimRows = 1;
			CrossTileMaxClaimColumns = 1;
		    // Removes the suffix to find the flat texture and type, so SandAngled reuses the
		    // Ground/Sand image and matches back to Sand.
		    string colored = this.Type.ToString().Replace( "Angled", "" );
		    AddOtherAnimatorsToList(ref BaseCenterAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Repeat,
		                            "Ground/" + colored );
		    this.CollisionProfile.CannotBeStoodUpon = true; //not needed for this to work, but used for pathfinding and LOS
		    this.CollisionProfile.IsAngled = true;
			UsesAngledCollisions = true;
			MatchingTypes = new TileLayerType[] { TileLayerTypeData.ParseFromString( colored ) };
		}
		break;
		// Background fills set no collision flags and load from Ground/Background, drawn in the BG
		// layer with 8 by 8 cross-tile claims.
		case TileLayerType.MudDeep: 
			case TileLayerType.Mud: 
			case TileLayerType.CaveMud: 
			case TileLayerType.Lava: 
			case TileLayerType.Lava2:
			case TileLayerType.Lava4:
			case TileLayerType.Snow2: 
			case TileLayerType.Snow4: 
			case TileLayerType.ThawingSnow2: 
			case TileLayerType.Mud2: 
			case TileLayerType.Mud3: 
			case TileLayerType.CaveMud2: 
			case TileLayerType.MudRocky2: 
			case TileLayerType.MudSwamp: 
			case TileLayerType.OceanBackground: 
			case TileLayerType.Snow6:
			case TileLayerType.Snow7:
			case TileLayerType.Snow8:
			case TileLayerType.RockyBackground: 
			case TileLayerType.RockyBackground2: 
			case TileLayerType.RockyBackground3:
			case TileLayerType.RockyBackground4:
			case TileLayerType.RockyBackground5:
			case TileLayerType.RockyBackground6:
			case TileLayerType.DesertCrystal:
			case TileLayerType.DesertCrystal2:
			case TileLayerType.LavaCrystal:
			case TileLayerType.LavaCrystal2:
			case TileLayerType.OceanCrystal:
			case TileLayerType.OceanCrystal2:
			case TileLayerType.OceanCrystal3:
			case TileLayerType.DeepCrystal:
			case TileLayerType.DeepCrystal2:
			case TileLayerType.CrystalCave:
			case TileLayerType.CrystalCave2:
			case TileLayerType.CrystalCave3:
			case TileLayerType.CrystalCave4:
			case TileLayerType.CrystalCave5:
			case TileLayerType.CrystalCave6:
			case TileLayerType.CrystalCave7:
			case TileLayerType.CrystalCave8:
			case TileLayerType.CrystalCave9:
			case TileLayerType.CrystalCave10: 
			LayerFunction = TileLayerFunction.BG;
			UseAutomatedCrossTileLogic = true;
			CrossTileMaxClaimRows = 8;
			CrossTileMaxClaimColumns = 8;
			AddOtherAnimatorsToList(ref BaseCenterAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Repeat,
			                        "Ground/Background/" + this.Type.ToString() );
			
			break;
			
			// Walls are drawn in the BG function and get no collision flags from this constructor;
			// the images come from LayerBases/Wall under the enum name.
			case TileLayerType.WallBathroomTile: 
			case TileLayerType.WallBathroomTile2: 
			case TileLayerType.WallBathroomTile3: 
			case TileLayerType.WallBrick: 
			case TileLayerType.WallBrick2: 
			case TileLayerType.WallBrick3: 
			case TileLayerType.WallBrick4:
			case TileLayerType.WallBrick5:
			case TileLayerType.WallBrick6:
			case TileLayerType.WallBrick7:
			case TileLayerType.WallBrick8:
			case TileLayerType.WallBrushedSteel: 
			case TileLayerType.WallCorrodedMetal: 
			case TileLayerType.WallCottage: 
			case TileLayerType.WallCottageDark: 
			case TileLayerType.WallCrustyConcrete: 
			case TileLayerType.WallCrustyConcrete2: 
			case TileLayerType.WallDesert: 
			case TileLayerType.WallDesert2: 
			case TileLayerType.WallFarFuture: 
			case TileLayerType.WallFarFuture2: 
			case TileLayerType.WallFarFuture3: 
			case TileLayerType.WallFarFuture4:
			case TileLayerType.WallFarFuture5:
			case TileLayerType.WallFarFuture6:
			case TileLayerType.WallGreenGrowth: 
			case TileLayerType.WallIceAge:
			case TileLayerType.WallIceAge2:
			case TileLayerType.WallIceAge3:
			case TileLayerType.WallIceAgeBasement:
			case TileLayerType.WallIceAgeBasement2:
			case TileLayerType.WallKitchenTile: 
			case TileLayerType.WallKitchenTile2: 
			case TileLayerType.WallLogs: 
			case TileLayerType.WallLogs2: 
			case TileLayerType.WallMarble: 
			case TileLayerType.WallOldBasement: 
			case TileLayerType.WallOpalTile: 
			case TileLayerType.WallPlaster: 
			case TileLayerType.WallPlaster2: 
			case TileLayerType.WallRuralBrown: 
			case TileLayerType.WallRusty: 
			case TileLayerType.WallSilverStucco: 
			case TileLayerType.WallSlime: 
			case TileLayerType.WallSlime2: 
			case TileLayerType.WallStone: 
			case TileLayerType.WallStone2: 
			case TileLayerType.WallStone3: 
			case TileLayerType.WallStoneTile: 
			case TileLayerType.WallWhite: 
			case TileLayerType.WallWhite2: 
			case TileLayerType.WallWhite3: 
			case TileLayerType.WallWood:
			case TileLayerType.WallDesert3:
			case TileLayerType.WallBrick4Deep:
			case TileLayerType.WallDeepBasement:
			case TileLayerType.WallDeepPlaster:
			LayerFunction = TileLayerFunction.BG;
			UseAutomatedCrossTileLogic = true;
			CrossTileMaxClaimRows = 8;
			CrossTileMaxClaimColumns = 8;
			AddOtherAnimatorsToList(ref BaseCenterAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Repeat,
			                        "LayerBases/Wall/" + this.Type.ToString() );
			break;
			// Adds a second, always-drawn image on top of the wall texture. The base scrolls
			// leftward at 20 per second and the overlay scrolls vertically at -600, both wrapping
			// at 512. The sine speed and offset fields are stored for whoever draws the overlay.
			case TileLayerType.WallWarpGate:
			LayerFunction = TileLayerFunction.BG;
			UseAutomatedCrossTileLogic = true;
			CrossTileMaxClaimRows = 8;
			CrossTileMaxClaimColumns = 8;
			AddOtherAnimatorsToList(ref BaseCenterAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Repeat,
			                        "LayerBases/Wall/" + this.Type.ToString() );
			OverlayAlwaysImage = Game.Instance.LoadImage( "LayerBases/Wall/WallWarpGate2", 512, CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
			UVXYMax = 512;
			UVXSpeed = -20f;
			UVXYMaxOverlay = 512;
			UVYSpeedOverlay = -600f;
			UVAnimationSineSpeedXOverlay = 0.5f;
			UVAnimationSineOffsetXOverlay = 100f;
			UsesUVAnimation = true;
			UsesUVAnimationOverlay = true;
			this.ShaderType = ShaderType.NormalAffectsLighting;

			break;
			// The outer settings are set first; the inner switch below then replaces the claim
			// size with 1 by 1 and swaps automated logic for plain cross-tile logic.
			case TileLayerType.FloorShadow2Angled:
				this.CollisionProfile.IsFloor = true;
				CountsAsBlockedOnMinimap = true;
				this.CollisionProfile.CannotBeStoodUpon = true;

				CrossTileMaxClaimRows = 16;
				CrossTileMaxClaimColumns = 16;
				
			    UseAutomatedCrossTileLogic = true;
				CrossTileIsAlignedToChunk0X = false;
				CrossTileIsAlignedToChunk0Y = false;
				CrossTileSizeUpToImageIfWouldDrawSmaller = true;
				
				// The folder chosen by the inner switch decides the image path, so this type loads
				// "LayerBases/Stairs/Stairs".
				string folder = "";
				switch( this.Type )
				{
				case TileLayerType.FloorShadow2Angled:
					folder = "Stairs/Stairs";
					// Mirrors the base image horizontally when the tile to the left is a different
					// type.
					MirrorOnXIfHasUnlikeTileToLeft = true;
					this.CollisionProfile.IsAngled = true;
					UsesAngledCollisions = true;
				    UseAutomatedCrossTileLogic = false;
				    UseCrossTileLogic = true;
				    CrossTileMaxClaimRows = 1;
				    CrossTileMaxClaimColumns = 1;
					break;
				}
				AddOtherAnimatorsToList( ref BaseCenterAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Repeat,
				                        "LayerBases/"+folder );
			break;
			// Flat floors set CollisionProfile.IsFloor, and GetMatchesType uses that flag to treat
			// any two such floors as matching.
			case TileLayerType.FloorConcrete:
			case TileLayerType.FloorCarpet:
			case TileLayerType.FloorCarpet2:
			case TileLayerType.FloorCarpet3:
			case TileLayerType.FloorCarpet4:
			case TileLayerType.FloorCarpet5:
			case TileLayerType.FloorCarpet6:
			case TileLayerType.FloorCarpet7:
			case TileLayerType.FloorConcrete2:
			case TileLayerType.FloorWood:
			case TileLayerType.FloorWood2:
			case TileLayerType.FloorWood3:
			case TileLayerType.FloorWood4:
			case TileLayerType.FloorWood5:
			case TileLayerType.FloorWood6:
			case TileLayerType.FloorWood7:
			case TileLayerType.FloorWood8:
			case TileLayerType.FloorIceAge:
			case TileLayerType.FloorIceAge2:
			case TileLayerType.FloorStoneBlock:
			case TileLayerType.FloorStoneBlock2:
			case TileLayerType.FloorStoneBlock3:
			case TileLayerType.FloorStoneBlock4:
			case TileLayerType.FloorStoneBlock5:
			case TileLayerType.FloorStoneBlock6:
			case TileLayerType.FloorStoneBlock7:
				this.CollisionProfile.IsFloor = true;
				CountsAsBlockedOnMinimap = true;
				UseAutomatedCrossTileLogic = true;
				CrossTileMaxClaimRows = 8;
				CrossTileMaxClaimColumns = 8;
				AddOtherAnimatorsToList(ref BaseCenterAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Repeat,
				                        "LayerBases/Floor/" + this.Type.ToString() );
				this.CollisionProfile.CannotBeStoodUpon = true; //not needed for this to work, but used for pathfinding and LOS
				MatchingTypes = new TileLayerType[] { TileLayerTypeData.ParseFromString( this.Type+"Angled" ) };
				break;
			// Angled floors reuse the flat floor texture and add the stairs overlay image, which
			// is loaded with Clamp wrap at size 64. Only the overlay is mirrored when the tile to
			// the left differs.
			case TileLayerType.FloorCarpetAngled:
			case TileLayerType.FloorCarpet2Angled:
			case TileLayerType.FloorCarpet3Angled:
			case TileLayerType.FloorCarpet4Angled:
			case TileLayerType.FloorCarpet5Angled:
			case TileLayerType.FloorCarpet6Angled:
			case TileLayerType.FloorCarpet7Angled:
			case TileLayerType.FloorConcreteAngled:
			case TileLayerType.FloorConcrete2Angled:
			case TileLayerType.FloorWoodAngled:
			case TileLayerType.FloorWood2Angled:
			case TileLayerType.FloorWood3Angled:
			case TileLayerType.FloorWood4Angled:
			case TileLayerType.FloorWood5Angled:
			case TileLayerType.FloorWood6Angled:
			case TileLayerType.FloorWood7Angled:
			case TileLayerType.FloorWood8Angled:
			case TileLayerType.FloorIceAgeAngled:
			case TileLayerType.FloorIceAge2Angled:
			case TileLayerType.FloorStoneBlockAngled:
			case TileLayerType.FloorStoneBlock2Angled:
			case TileLayerType.FloorStoneBlock3Angled:
			case TileLayerType.FloorStoneBlock4Angled:
			case TileLayerType.FloorStoneBlock5Angled:
			case TileLayerType.FloorStoneBlock6Angled:
			case TileLayerType.FloorStoneBlock7Angled:
			{
				this.CollisionProfile.IsFloor = true;
				CountsAsBlockedOnMinimap = true;
				this.CollisionProfile.CannotBeStoodUpon = true;
				CrossTileIsAlignedToChunk0X = false;
				CrossTileIsAlignedToChunk0Y = false;
				CrossTileSizeUpToImageIfWouldDrawSmaller = true;
				MirrorOverlayOnXIfHasUnlikeTileToLeft = true;
				this.CollisionProfile.IsAngled = true;
				UsesAngledCollisions = true;

			    UseCrossTileLogic = true;
			    string colored = this.Type.ToString().Replace( "Angled", "" );
			    AddOtherAnimatorsToList(ref BaseCenterAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Repeat,
			                            "LayerBases/Floor/" + colored );
				OverlayAlwaysImage = Game.Instance.LoadImage( "LayerBases/Stairs/StairsOverlay", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
			    MatchingTypes = new TileLayerType[] { TileLayerTypeData.ParseFromString( colored ) };
			}
			break;
		    // Claims up to 16 rows and 1 column, and DrawsLate moves it to the late BGForward draw
		    // layers in GetDrawLayer.
		    case TileLayerType.TopSolidPlatform:
		    AddOtherAnimatorsToList(ref BaseCenterAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Repeat, true,
				                        "LayerBases/TopSolidPlatforms/TopSolidPlatform" );
			LayerFunction = TileLayerFunction.BGForward;
			IsOpaque = false;
			this.CollisionProfile.IsTopSolidOnly = true;
			CountsAsLightShadingOnMinimap = true;
		    DrawsLate = true;
			UseAutomatedCrossTileLogic = true;
			CrossTileMaxClaimRows = 16;
			CrossTileMaxClaimColumns = 1;
		    break;
		    // Visible glass loads a repeating glass image; the transparent variant below sets the
		    // same collision flags but loads no images at all.
		    case TileLayerType.GlassVisible:
			this.CollisionProfile.IsGround = true;
			CountsAsBlockedOnMinimap = true;
			UseAutomatedCrossTileLogic = true;
			CrossTileMaxClaimRows = 8;
			CrossTileMaxClaimColumns = 8;
			AddOtherAnimatorsToList(ref BaseCenterAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Repeat,
			                        "LayerBases/Glass/Glass" );
			this.CollisionProfile.CannotBeStoodUpon = true; //not needed for this to work, but used for pathfinding and LOS
			IsOpaque = false;
			IsGlassOrSky = true;
			break;
		    case TileLayerType.GlassTransparent:
			this.CollisionProfile.IsGround = true;
			CountsAsBlockedOnMinimap = true;
			this.CollisionProfile.CannotBeStoodUpon = true; //not needed for this to work, but used for pathfinding and LOS
			IsOpaque = false;
			IsGlassOrSky = true;
			break;
		    // Reached by any enum value missing from the cases above; Initialize builds every
		    // value, so adding one without a case makes startup throw.
		    default:
			throw new System.Exception("TileLayerTypeData.ctor: no switch case defined for TileLayerType '"+this.Type.ToString()+"'!");
		}

		// A blocked minimap mark is kept only for layers still in the CenterWalls function; others
		// are shown as light shading instead. For example, ShadowRocks is ForegroundMain, so it
		// ends up as light shading.
		if( CountsAsBlockedOnMinimap && LayerFunction != TileLayerFunction.CenterWalls )
		{
			CountsAsBlockedOnMinimap = false;
			CountsAsLightShadingOnMinimap = true;
		}
		
		// When any claim size is above 1, cross-tile logic is switched on and the max and check
		// sizes are raised to at least the must and prefer sizes. With the 8 by 8 max used above
		// and all others at 1, only the flag changes.
		if ( CrossTileDefinitelyMustClaimRows > 1 || CrossTileDefinitelyMustClaimColumns > 1 ||
		    CrossTilePrefersToClaimRows > 1 || CrossTilePrefersToClaimColumns > 1 ||
		    CrossTileMaxClaimRows > 1 || CrossTileMaxClaimColumns > 1 )
		{
			UseCrossTileLogic = true;
			if ( CrossTileMaxClaimColumns < CrossTileDefinitelyMustClaimColumns )
				CrossTileMaxClaimColumns = CrossTileDefinitelyMustClaimColumns;
			if ( CrossTileMaxClaimRows < CrossTileDefinitelyMustClaimRows )
				CrossTileMaxClaimRows = CrossTileDefinitelyMustClaimRows;
			if ( CrossTileMaxClaimColumns < CrossTilePrefersToClaimColumns )
				CrossTileMaxClaimColumns = CrossTilePrefersToClaimColumns;
			if ( CrossTileMaxClaimRows < CrossTilePrefersToClaimRows )
				CrossTileMaxClaimRows = CrossTilePrefersToClaimRows;
			
			if ( CrossTileCheckClaimColumns < CrossTileDefinitelyMustClaimColumns )
				CrossTileCheckClaimColumns = CrossTileDefinitelyMustClaimColumns;
			if ( CrossTileCheckClaimColumns < CrossTilePrefersToClaimColumns )
				CrossTileCheckClaimColumns = CrossTilePrefersToClaimColumns;
			if ( CrossTileCheckClaimRows < CrossTileDefinitelyMustClaimRows )
				CrossTileCheckClaimRows = CrossTileDefinitelyMustClaimRows;
			if ( CrossTileCheckClaimRows < CrossTilePrefersToClaimRows )
				CrossTileCheckClaimRows = CrossTilePrefersToClaimRows;
		}

		// Registers for UpdateNonSim only when a base wrap range exists; overlay scrolling on its
		// own, without base UV animation, is not registered.
		if ( UsesUVAnimation && UVXYMax > 0 ) TileLayerTypeDataThatAreAnimated.Add( this );
		
		// Must run before the next line, so that types which only set SetsMainAnimatorFromSideType
		// also get their side-type function filled in.
		if( SetsMainAnimatorFromSideType ) UsesDisplaySideType = true;
		
		// Length works as a "not set" marker: in that case the side type is read from this layer's
		// own function. The background plant types set BG explicitly and keep it.
		if( UsesDisplaySideType && UsesDisplaySideTypeOf == TileLayerFunction.Length ) UsesDisplaySideTypeOf = LayerFunction;
		
		// Invalid means "same as the base", so the overlay inherits ShaderType; lava and the warp
		// gate therefore draw their overlays with NormalAffectsLighting too.
		if( OverlayShaderType == ShaderType.Invalid ) OverlayShaderType = this.ShaderType;
	}

	/// <summary>
	/// Returns true for the same type, for two types whose CollisionProfile marks them as floors,
	/// or when OtherType is listed in this type's MatchingTypes. Only this object's list is
	/// checked: Sand against SandAngled matches through Sand's list, and SandAngled against Sand
	/// matches through SandAngled's list.
	/// </summary>
	public bool GetMatchesType( TileLayerTypeData OtherType )
	{
		if ( OtherType.Type == this.Type ) return true;
		if ( this.CollisionProfile.IsFloor && OtherType.CollisionProfile.IsFloor ) return true;
		if ( this.MatchingTypes != null )
		{
			for ( int i = 0; i < this.MatchingTypes.Length; i++ )
			{
				if ( this.MatchingTypes[i] == OtherType.Type ) return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Sets the IsFloor field of this object rather than CollisionProfile.IsFloor, which
	/// GetMatchesType reads; the images load with rotation immunity on.
	/// </summary>
	public void InitializeStandardFloor( string Filename )
	{
		AddOtherAnimatorsToList(ref BaseCenterAnimators, 1, CompressionType.OptionalCompressed, TextureWrapMode.Repeat, true,
		                        Filename );
		UseAutomatedCrossTileLogic = true;
		CrossTileMaxClaimRows = 8;
		CrossTileMaxClaimColumns = 8;
		IsOpaque = true;
		IsFloor = true;
	}
	
	/// <summary>
	/// Only types with UseIceAgeHue change the renderer's next hue shift; for every other type R is
	/// left as it was.
	/// </summary>
	public void SetHSVIfNeeded( UnityRenderer R )
	{
		if( this.UseIceAgeHue ) R.NextHueShift = IceAgeHue;
	}
	
	/// <summary>
	/// Shortcut for single-frame images without rotation immunity; it forwards false to the
	/// overload below.
	/// </summary>
	private void AddOtherAnimatorsToList(ref List<OtherAnimator> List, int NumberToAdd, CompressionType Compression, TextureWrapMode WrapMode,
	                                     params string[] Filenames)
	{
		AddOtherAnimatorsToList( ref List, NumberToAdd, Compression, WrapMode, false, Filenames );
	}
	/// <summary>
	/// Creates the list on first use, because every animator list field starts null. Each filename
	/// becomes one single-frame, non-looping animator; these are never added to the ticked static
	/// list.
	/// </summary>
	private void AddOtherAnimatorsToList(ref List<OtherAnimator> List, int NumberToAdd, CompressionType Compression, TextureWrapMode WrapMode,
	                                     bool IsImmuneToOverallRotations,
	                                     params string[] Filenames)
	{
		if( List == null ) List = new List<OtherAnimator>();
		OtherAnimator oa;
		for( int i = 0; i < Filenames.Length; i++ )
		{
			oa = OtherAnimator.Create( Filenames[i], 1/*NumberOfFrames*/, false/*IsLooping*/, 20f/*AnimationSpeed*/, Compression, WrapMode, 0, SpriteDict.None, false );
			if( IsImmuneToOverallRotations )
			{
				// Marks every image of the animator, so it ignores overall rotations when drawn.
				for( int x = 0; x < oa.Images.Length; x++ ) oa.Images[x].IsImmuneToOverallRotations = true;
			}
			// Adds the same animator instance NumberToAdd times, so the repeated entries share one
			// animator rather than copies.
			for( int c = 0; c < NumberToAdd; c++ ) List.Add( oa );
		}
	}
	/// <summary>
	/// Takes per-animator frame counts and speeds from AnimatorMetadata. It registers any animator
	/// with more than one frame for ticking, and it has no rotation-immunity option.
	/// </summary>
	private void AddOtherAnimatorsToList(ref List<OtherAnimator> List, int NumberToAdd, CompressionType Compression, TextureWrapMode WrapMode,
	                                     params AnimatorMetadata[] AnimatorTypes)
	{
		if( List == null ) List = new List<OtherAnimator>();
		for( int i = 0; i < AnimatorTypes.Length; i++ )
		{
			AnimatorMetadata oam = AnimatorTypes[i];
			OtherAnimator oa = OtherAnimator.Create( oam.Filename, oam.NumberOfFrames, oam.IsAnimationLooping, oam.AnimationSpeed, Compression, WrapMode, 0, SpriteDict.None, false );
			if( oam.NumberOfFrames > 1 ) TileLayerTypeDataAnimatorsThatAreActuallyAnimated.Add( oa );
			
			for( int c = 0; c < NumberToAdd; c++ ) List.Add( oa );
		}
	}
	/// <summary>
	/// Value bundle of filename and animation settings consumed by the AnimatorMetadata overload
	/// above.
	/// </summary>
	private struct AnimatorMetadata
	{
		public string Filename;
		public int NumberOfFrames;
		public bool IsAnimationLooping;
		public float AnimationSpeed;

		/// <summary>
		/// Builds and returns a new value from the arguments; none of the fields of the instance it
		/// is called on are read.
		/// </summary>
		public AnimatorMetadata Create( string Filename, int NumberOfFrames, bool IsAnimationLooping, float AnimationSpeed )
		{
			AnimatorMetadata metadata;
			metadata.Filename = Filename;
			metadata.NumberOfFrames = NumberOfFrames;
			metadata.IsAnimationLooping = IsAnimationLooping;
			metadata.AnimationSpeed = AnimationSpeed;
			return metadata;
		}
	}
	/// <summary>
	/// Used for animated toppers: MaxAnimationIndex is passed on as the frame count, and any count
	/// above 1 adds the animator to the static ticked list before the copies are appended.
	/// </summary>
	private void AddOtherAnimatorsToList(ref List<OtherAnimator> List, int NumberToAdd, CompressionType Compression, TextureWrapMode WrapMode,
	                                     bool IsImmuneToOverallRotations, int MaxAnimationIndex, bool IsAnimationLooping, float AnimationSpeed,
	                                     params string[] Filenames)
	{
		if( List == null ) List = new List<OtherAnimator>();
		OtherAnimator oa;
		for( int i = 0; i < Filenames.Length; i++ )
		{
			oa = OtherAnimator.Create( Filenames[i], MaxAnimationIndex, IsAnimationLooping, AnimationSpeed, Compression, WrapMode, 0, SpriteDict.None, false );
			if( MaxAnimationIndex > 1 ) TileLayerTypeDataAnimatorsThatAreActuallyAnimated.Add( oa );
			if( IsImmuneToOverallRotations )
			{
				for( int x = 0; x < oa.Images.Length; x++ ) oa.Images[x].IsImmuneToOverallRotations = true;
			}
			for( int c = 0; c < NumberToAdd; c++ ) List.Add( oa );
		}
	}
	
	/// <summary>
	/// Maps the layer function and the overlay/middlelay request to a DrawLayer. For water and
	/// walls, middlelay is checked before overlay, so it wins if both are true. BG and
	/// ForegroundMain ignore IsForMiddlelay.
	/// </summary>
	public DrawLayer GetDrawLayer( bool IsForOverlay, bool IsForMiddlelay )
	{
		switch( this.LayerFunction )
		{
			case TileLayerFunction.BG:
				if( IsForOverlay ) return DrawLayer.TileFunction_BG_Overlay;
				else return DrawLayer.TileFunction_BG;
			// Types with DrawsLate, such as TopSolidPlatform, go to the late BGForward layers; the
			// rest go to the early ones.
			case TileLayerFunction.BGForward:
				if( DrawsLate )
				{
					if( IsForOverlay ) return DrawLayer.TileFunction_BGForward_Late_Overlay;
					return DrawLayer.TileFunction_BGForward_Late;
				}
				if( IsForOverlay ) return DrawLayer.TileFunction_BGForward_Early_Overlay;
				return DrawLayer.TileFunction_BGForward_Early;
			
			
			case TileLayerFunction.CenterWater:
				if( IsForMiddlelay ) return DrawLayer.TileFunction_CenterWater_Middlelay;
				if( IsForOverlay ) return DrawLayer.TileFunction_CenterWater_Overlay;
				return DrawLayer.TileFunction_CenterWater;
			case TileLayerFunction.CenterWalls:
				if( IsForMiddlelay ) return DrawLayer.TileFunction_CenterWalls_Middlelay;
				if( IsForOverlay ) return DrawLayer.TileFunction_CenterWalls_Overlay;
				return DrawLayer.TileFunction_CenterWalls;
			case TileLayerFunction.ForegroundMain:
				if( IsForOverlay ) return DrawLayer.TileFunction_ForegroundMain_Overlay;
				return DrawLayer.TileFunction_ForegroundMain;
		}
		// Reached for any function without a case above, for example the Length marker, and falls
		// back to the plain BG layer.
		return DrawLayer.TileFunction_BG;
	}
	/// <summary>
	/// Scrolls the shared UV offsets by speed times game delta and wraps each one back into the
	/// range 0 to its max. At 20 units per second and 0.05 seconds a frame, Y grows by 1; a value
	/// of 512.5 with max 512 wraps to 0.5. Every tile of the type shares these offsets.
	/// </summary>
	public void UpdateNonSim()
	{
		if( this.UsesUVAnimation )
		{
			this.UVAnimationX += this.UVXSpeed * Game.Instance.GameDeltaTime;
			this.UVAnimationY += this.UVYSpeed * Game.Instance.GameDeltaTime;
			
			while ( this.UVAnimationX < 0f ) this.UVAnimationX += this.UVXYMax;
			while ( this.UVAnimationY < 0f ) this.UVAnimationY += this.UVXYMax;
			while ( this.UVAnimationX > this.UVXYMax ) this.UVAnimationX -= this.UVXYMax;
			while ( this.UVAnimationY > this.UVXYMax ) this.UVAnimationY -= this.UVXYMax;
		}
		
		// The overlay offsets use their own speeds and range, so a 32-unit overlay can wrap many
		// times while the base is still within its 512-unit range.
		if ( this.UsesUVAnimationOverlay )
		{
			this.UVAnimationXOverlay += this.UVXSpeedOverlay * Game.Instance.GameDeltaTime;
			this.UVAnimationYOverlay += this.UVYSpeedOverlay * Game.Instance.GameDeltaTime;

			while ( this.UVAnimationXOverlay < 0f ) this.UVAnimationXOverlay += this.UVXYMaxOverlay;
			while ( this.UVAnimationYOverlay < 0f ) this.UVAnimationYOverlay += this.UVXYMaxOverlay;
			while ( this.UVAnimationXOverlay > this.UVXYMaxOverlay ) this.UVAnimationXOverlay -= this.UVXYMaxOverlay;
			while ( this.UVAnimationYOverlay > this.UVXYMaxOverlay ) this.UVAnimationYOverlay -= this.UVXYMaxOverlay;
		}
	}
	
	/// <summary>
	/// Fields below are defaults that the constructor switch overrides per type; the tail of the
	/// constructor then reads several of them.
	/// </summary>
	public bool IsOpaque = false;
	public bool IsGlassOrSky = false;
	public ShaderType ShaderType = ShaderType.Normal;
	/// <summary>
	/// Invalid is a marker for "not set"; the constructor replaces it with ShaderType.
	/// </summary>
	public ShaderType OverlayShaderType = ShaderType.Invalid;
	public int VerticalTileSortingOffsetY = 0;
	public bool IsHole = false;
	
	/// <summary>
	/// Extra types that GetMatchesType accepts besides the same type; null means none.
	/// </summary>
	public TileLayerType[] MatchingTypes = null;
	public TileBehaviorType TileBehaviorTypeToSet = TileBehaviorType.Normal;
	public bool CanBeSeededOnWater = false;
	public bool CanOverrideDoNotAlterTilesFurther = false;
	
	/// <summary>
	/// All animator lists start null and are created by AddOtherAnimatorsToList on first add, so
	/// any list a type never fills stays null; preload and unload check for null before use.
	/// </summary>
	public List<OtherAnimator> BaseCenterAnimators = null;
	public List<OtherAnimator> BaseNorthAnimators = null;
	public List<OtherAnimator> BaseNorthWestAnimators = null;
	public List<OtherAnimator> BaseNorthWestAngledAnimators = null;
	public List<OtherAnimator> BaseNorthWestEastAnimators = null;
	public List<OtherAnimator> BaseNorthSouthAnimators = null;
	
	public List<OtherAnimator> OverlayNorthAnimators = null;
	/// <summary>
	/// A single image rather than an animator list; preload queues it and unload releases its
	/// texture.
	/// </summary>
	public GameImage OverlayAlwaysImage = null;
	
	public bool UsesDisplaySideType = false;
	public bool SetsMainAnimatorFromSideType = false;
	/// <summary>
	/// Length is the marker value that the constructor replaces with LayerFunction when side types
	/// are in use.
	/// </summary>
	public TileLayerFunction UsesDisplaySideTypeOf = TileLayerFunction.Length; //defaults to the tile's LayerFunction

	public bool DrawsWithWaterUVOffsets = false;

	public bool UsesUVAnimation = false;
	public float UVXSpeed = 0f;
	public float UVYSpeed = 0f;
	public float UVAnimationX = 0f;
	public float UVAnimationY = 0f;
	/// <summary>
	/// Wrap range for the base UV offsets; it must be above zero for the type to be registered for
	/// UpdateNonSim.
	/// </summary>
	public int UVXYMax = 0;
	
	public bool UsesUVAnimationOverlay = false;
	public float UVXSpeedOverlay = 0f;
	public float UVYSpeedOverlay = 0f;
	public float UVAnimationXOverlay = 0f;
	public float UVAnimationYOverlay = 0f;
	public int UVXYMaxOverlay = 0;
    public float UVAnimationSineOffsetXOverlay = 0f;
    public float UVAnimationSineOffsetYOverlay = 0f;
    public float UVAnimationSineSpeedXOverlay = 0f;
    public float UVAnimationSineSpeedYOverlay = 0f;

	public bool UseIceAgeHue = false;
	
	/// <summary>
	/// Defaults to CenterWalls, which is the only function allowed to keep a blocked minimap mark.
	/// </summary>
	public TileLayerFunction LayerFunction = TileLayerFunction.CenterWalls;
	public bool IsWall = false;
	public bool IsFloor = false;
	public bool UseCrossTileLogic = false;
	public bool UseAutomatedCrossTileLogic = false;
	public bool UseGroundAngledSkew = false;
	/// <summary>
	/// Claim sizes in tiles. The constructor raises the max and check sizes to at least the must
	/// and prefer sizes whenever any of them exceeds 1.
	/// </summary>
	public int CrossTileDefinitelyMustClaimRows = 1;
	public int CrossTileDefinitelyMustClaimColumns = 1;
	public int CrossTilePrefersToClaimRows = 1;
	public int CrossTilePrefersToClaimColumns = 1;
	public int CrossTileCheckClaimRows = 1;
	public int CrossTileCheckClaimColumns = 1;
	public int CrossTileMaxClaimRows = 1;
	public int CrossTileMaxClaimColumns = 1;
	/// <summary>
	/// Angled floors and stairs set these to false; every other type keeps the true default.
	/// </summary>
	public bool CrossTileIsAlignedToChunk0X = true;
	public bool CrossTileIsAlignedToChunk0Y = true;
	public bool CrossTileSizeUpToImageIfWouldDrawSmaller = false;
	public int DrawOffsetX = 0;
	public int DrawOffsetY = 0;
	public Color DiffuseColor = ColorMath.White;

	public int OverlayDrawOffsetX = 0;
	public int OverlayDrawOffsetY = 0;
	
	public bool AlwaysMirrorOnXAxis = false;
	public bool AlwaysMirrorOnYAxis = false;
	public bool AllowedToMirrorOnXAxis = false;
	public bool AllowedToMirrorOnYAxis = false;
	public bool MirrorOnXIfHasUnlikeTileToLeft = false; //used for wall doodads, and not setting the main background
	public bool MirrorOverlayOnXIfHasUnlikeTileToLeft = false; //used for wall doodads, and not setting the main background
	
	public bool UsesAngledCollisions = false;
	
	public bool ViewportCenterXGetsAddedToUVX = false;

	/// <summary>
	/// Set in the switch but then downgraded to light shading by the constructor for any layer
	/// function other than CenterWalls.
	/// </summary>
	public bool CountsAsBlockedOnMinimap = false;
	public bool CountsAsLightShadingOnMinimap = false;
	public bool DrawsLate = false;

	public IZenmevelSkews ImageSkews = null;
	public float GlobalUVOffsetX = 0f;
	public float GlobalUVOffsetY = 0f;

	/// <summary>
	/// Static per-frame tick. It does nothing before Initialize or on a multiplayer server, so a
	/// server never scrolls UVs or steps animator frames.
	/// </summary>
	public static void UpdateAnimators()
	{
		if( !TileLayerTypeData.HasInitialized || Game.Instance.ProcessMode == ProcessMode.MultiplayerServer ) return;
		
		for( int i = 0; i < TileLayerTypeData.TileLayerTypeDataAnimatorsThatAreActuallyAnimated.Count; i++ )
		{
			TileLayerTypeData.TileLayerTypeDataAnimatorsThatAreActuallyAnimated[i].UpdateNonSim();
		}
		
		for( int i = 0; i < TileLayerTypeData.TileLayerTypeDataThatAreAnimated.Count; i++ )
		{
			TileLayerTypeData.TileLayerTypeDataThatAreAnimated[i].UpdateNonSim();
		}
		
		// At 0.1 per second the hue takes about ten seconds to pass 1; it is then set to 0, so any
		// overshoot beyond 1 is dropped.
		TileLayerTypeData.IceAgeHue += Game.Instance.GameDeltaTime * 0.1f;
		if( TileLayerTypeData.IceAgeHue > 1f ) TileLayerTypeData.IceAgeHue = 0f;
	}
	/// <summary>
	/// Pairs preload and unload: preload returns while it is true and unload returns while it is
	/// false, so repeated calls do nothing.
	/// </summary>
	private bool hasPreloadedImages = false;
	/// <summary>
	/// Skipped on a multiplayer server. Each list is walked in full, so an animator added several
	/// times has PreloadAllImages called once per entry.
	/// </summary>
	public void PreloadAllImages()
	{
		if( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer ) return;
		if( this.hasPreloadedImages ) return;
		if( this.BaseCenterAnimators != null ) for( int i = 0; i < this.BaseCenterAnimators.Count; i++ ) this.BaseCenterAnimators[i].PreloadAllImages();
		if( this.BaseNorthAnimators != null ) for( int i = 0; i < this.BaseNorthAnimators.Count; i++ ) this.BaseNorthAnimators[i].PreloadAllImages();
		if( this.BaseNorthWestAnimators != null ) for( int i = 0; i < this.BaseNorthWestAnimators.Count; i++ ) this.BaseNorthWestAnimators[i].PreloadAllImages();
		if( this.BaseNorthWestAngledAnimators != null ) for( int i = 0; i < this.BaseNorthWestAngledAnimators.Count; i++ ) this.BaseNorthWestAngledAnimators[i].PreloadAllImages();
		if( this.BaseNorthWestEastAnimators != null ) for( int i = 0; i < this.BaseNorthWestEastAnimators.Count; i++ ) this.BaseNorthWestEastAnimators[i].PreloadAllImages();
		if( this.BaseNorthSouthAnimators != null ) for( int i = 0; i < this.BaseNorthSouthAnimators.Count; i++ ) this.BaseNorthSouthAnimators[i].PreloadAllImages();
		if( this.OverlayNorthAnimators != null ) for( int i = 0; i < this.OverlayNorthAnimators.Count; i++ ) this.OverlayNorthAnimators[i].PreloadAllImages();
		if( this.OverlayAlwaysImage != null ) this.OverlayAlwaysImage.QueueForLoading();
		
		this.hasPreloadedImages = true;
	}
	/// <summary>
	/// Releases the same lists and overlay image that PreloadAllImages loads, then clears the flag
	/// so a later preload runs again.
	/// </summary>
	public void UnloadAllImages()
	{
		if( !this.hasPreloadedImages ) return;
		if( this.BaseCenterAnimators != null ) for( int i = 0; i < this.BaseCenterAnimators.Count; i++ ) this.BaseCenterAnimators[i].UnloadAllImages();
		if( this.BaseNorthAnimators != null ) for( int i = 0; i < this.BaseNorthAnimators.Count; i++ ) this.BaseNorthAnimators[i].UnloadAllImages();
		if( this.BaseNorthWestAnimators != null ) for( int i = 0; i < this.BaseNorthWestAnimators.Count; i++ ) this.BaseNorthWestAnimators[i].UnloadAllImages();
		if( this.BaseNorthWestAngledAnimators != null ) for( int i = 0; i < this.BaseNorthWestAngledAnimators.Count; i++ ) this.BaseNorthWestAngledAnimators[i].UnloadAllImages();
		if( this.BaseNorthWestEastAnimators != null ) for( int i = 0; i < this.BaseNorthWestEastAnimators.Count; i++ ) this.BaseNorthWestEastAnimators[i].UnloadAllImages();
		if( this.BaseNorthSouthAnimators != null ) for( int i = 0; i < this.BaseNorthSouthAnimators.Count; i++ ) this.BaseNorthSouthAnimators[i].UnloadAllImages();
		if( this.OverlayNorthAnimators != null ) for( int i = 0; i < this.OverlayNorthAnimators.Count; i++ ) this.OverlayNorthAnimators[i].UnloadAllImages();
		if( this.OverlayAlwaysImage != null ) this.OverlayAlwaysImage.UnloadTexture();
		
		this.hasPreloadedImages = false;
	}
	
	/// <summary>
	/// Lookup entries stay null until Initialize runs, so calling this earlier unloads nothing.
	/// </summary>
	public static void UnloadAllTileLayerImages()
	{
		for( int i = 0; i < Lookup.Length; i++ )
		{
			TileLayerTypeData ttd = Lookup[i];
			if( ttd != null ) ttd.UnloadAllImages();
		}
	}

	/// <summary>
	/// Indexed by the integer value of TileLayerType and sized to Length, so the Length value
	/// itself has no slot.
	/// </summary>
	public static TileLayerTypeData[] Lookup = new TileLayerTypeData[(int)TileLayerType.Length];
	private static bool HasInitialized = false;
	/// <summary>
	/// The flag is set before construction, so any later call returns at once, and UpdateAnimators
	/// starts ticking from the next call onward.
	/// </summary>
	public static void Initialize()
	{
		if( HasInitialized ) return;
		HasInitialized = true;
		
		// Builds every value from None up to, but not including, Length. Each constructor may
		// append to the static animated lists, so this loop must run only once.
		for( TileLayerType type = TileLayerType.None; type < TileLayerType.Length; type++ )
		{
			Lookup[(int)type] = new TileLayerTypeData( type );
		}
	}
	
    /// <summary>
    /// Parses an enum name ignoring case. Unknown names show a light red local message, are logged,
    /// and yield None instead of an exception.
    /// </summary>
    public static TileLayerType ParseFromString( string Value )
    {
        try
        {
            // The true argument turns off case sensitivity, so "sandangled" parses to SandAngled.
            return (TileLayerType)System.Enum.Parse(typeof(TileLayerType), Value, true );
        }
        catch
        {
			ZenmevelGUIManager.Instance.AddLocalMessage( "Unknown TileLayerType '" + Value + "'", ColorMath.LightRed );
			Debug.Log( "Unknown TileLayerType '"+Value+"'" );
			return TileLayerType.None;
        }
    }

	/// <summary>
	/// Cached on the first call to GetRandomLavaLayerTypeData and never rebuilt; an early call
	/// before Initialize would cache an empty list.
	/// </summary>
	private static List<TileLayerType> listOfLavaLayerTypes = null;
	/// <summary>
	/// Returns the data of a randomly chosen type whose collision water type is Lava, or null when
	/// no such type exists in Lookup.
	/// </summary>
	public static TileLayerTypeData GetRandomLavaLayerTypeData( MersenneTwister RandomToUse )
	{
		if( listOfLavaLayerTypes == null )
		{
			listOfLavaLayerTypes = new List<TileLayerType>();
			for( int i = 0; i < TileLayerTypeData.Lookup.Length; i++ )
			{
				TileLayerTypeData ttd = TileLayerTypeData.Lookup[i];
				if( ttd == null ) continue; //might be a range that is otherwise invalid
				if( ttd.CollisionProfile.WaterType != WaterType.Lava ) continue;
				listOfLavaLayerTypes.Add( ttd.Type );
			}
		}
		
		if( listOfLavaLayerTypes.Count <= 0 ) return null;
		// Picks an index between 0 and the list count with the given generator, then maps the
		// chosen type back through Lookup.
		return TileLayerTypeData.Lookup[(int)listOfLavaLayerTypes[RandomToUse.Next( 0, listOfLavaLayerTypes.Count )]];
	}
}
