/*
 * Models one world-map region: identity, map cell, sky and weather, roads, macrogame locations and
 * a lazily loaded interior of chunk and dungeon metadata, plus its seeding, saving, queries and
 * drawing. On the primary sim, CreateBrandNew or DeserializeFrom builds a region, GetInteriorData
 * reads regioninterior.dat on first use, and the Mark calls set flags that SaveInteriorDataToDisk
 * clears; clients receive interiors through AbilityUseResult instead. Cached location answers are
 * invalidated by AddMacrogameLocation or MarkAsNeedingToRecalculateMacrogameLocationFlags. Static
 * scratch lists and the shared draw bag are reused by every region. Each frame runs
 * CalculateShouldDraw, then RenderBackground, RenderWindstorm and RenderOverlay.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Instances come only from CreateBrandNew and DeserializeFrom, because the constructor is private.
/// Both factories end with FinalizeRegionInitialization, so RegionRectangleInWorldCoordinates is
/// always set once a region exists.
/// </summary>
public class Region {

	#region Properties
	/// <summary>
	/// Assigned from World.Instance.GetNextRegionPrimaryKeyID for non-test regions and left at 0
	/// for test chunks. It also names the on-disk folder Region_&lt;ID&gt;, so changing it changes
	/// where the interior data is read and written.
	/// </summary>
	public int RegionPrimaryKeyID;
	/// <summary>
	/// Key of the owning super region. A negative value marks a test chunk in CreateBrandNew, and
	/// the SuperRegion property resolves the key lazily.
	/// </summary>
	public int ParentSuperRegionPrimayKeyID;
	/// <summary>
	/// World-space rectangle at 64 units per map cell. FinalizeRegionInitialization rebuilds it
	/// from WorldMapCoordinateX/Y, and it is used both for culling and as the origin for all
	/// drawing.
	/// </summary>
	public ZenmevelRectangle RegionRectangleInWorldCoordinates;

	/// <summary>
	/// Returns the actual value of the InteriorData
	/// field, without stopping to attempt to load it from disk if
	/// it hasn't been initialized yet. You basically should never want
	/// to use this, but is here for use in deserializing the interiorData, which
	/// is part of a second-pass deserialization approach.
	/// </summary>
	public RegionInteriorData ForDeserializationOnly_GetActualInteriorDataReference() {
		return interiorData;
	}

	/// <summary>
	/// Like above, for deserialization only.
	/// </summary>
	public void ForDeserializationOnly_SetActualInteriorDataReference( RegionInteriorData InteriorDataObject ) {
		interiorData = InteriorDataObject;
	}

	/// <summary>
	/// Hands back the interior data by reference, loading it from disk on the primary sim if it hasn't been loaded yet.
	/// </summary>
	public RegionInteriorData GetInteriorData() {
		// A loaded interior is returned unchanged. Everything below runs only when the field is
		// still null.
		if ( this.interiorData != null ) { return this.interiorData; }

		// Only the process that primary-sims the macrogame reads from disk. A client gets null
		// here and must receive the data through UpdateInteriorDataFrom, so client-side callers
		// have to handle a null result.
		if ( !World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess() ) {
			ZenmevelDebugging.TellTheDeveloper("Info: MultiplayerClient called Region.GetInteriorData() on a region it had not received interior data for; null returned." );
			return null;
		}

		string regionDir = this.GetRegionDirectory();
		// No folder means the region was never saved. An empty interior is then created in memory
		// and flagged, so the next save pass writes both the folder and the file.
		if ( !Directory.Exists( regionDir ) ) {
			this.interiorData = RegionInteriorData.Create();
			this.HasInteriorEverBeenSavedToDisk = false; //set this, in case we need to save it for the first time
			this.MarkInteriorAsNeedingToBeSavedToDisk(); //save this in the typical way too
			return this.interiorData;
		}
		
		// GetRegionDirectory ends with a slash, so the file name is appended directly.
		string fileNamePlusPath = regionDir + "regioninterior.dat";
		if (!File.Exists( fileNamePlusPath ) ) {
			//this is a "new" region; we should write it to disk
			this.interiorData = RegionInteriorData.Create();
			this.HasInteriorEverBeenSavedToDisk = false; //set this, in case we need to save it for the first time
			this.MarkInteriorAsNeedingToBeSavedToDisk(); //save this in the typical way too
			return this.interiorData;
		}

		// The whole file is read as text into one buffer. The fresh interior is assigned to the
		// field first and then handed to RegionInteriorData.DeserializeFrom to be filled in.
		ZenmevelDeserializationBuffer fileString = ZenmevelDeserializationBuffer.Create( System.IO.File.ReadAllText(fileNamePlusPath) );
		this.interiorData = RegionInteriorData.Create();
		RegionInteriorData.DeserializeFrom( this, this.interiorData, fileString, false );
		return this.interiorData;
	}//GetInteriorData

	/// <summary>
	/// should only be called by primary sims! intended to be called only by the Backgrounder
	/// </summary>
	public void SaveInteriorDataToDisk() {
		if ( this.interiorData == null ) { return; } //this won't happen, but be safe

		// When the runtime's estimate of allocated managed memory exceeds this fixed byte
		// threshold, a full collection is forced before the serialization buffer is built.
		if ( GC.GetTotalMemory(false) > 576716800 ) {
			GC.Collect();
		}

		ZenmevelSerializationBuffer fileString = new ZenmevelSerializationBuffer();
		string regionDir = this.GetRegionDirectory();
		// Creating the folder here covers regions whose interior was made in memory by
		// GetInteriorData and has never been written.
		if ( !Directory.Exists( regionDir ) ) { Directory.CreateDirectory( regionDir ); }
		string fileNamePlusPath = regionDir + "regioninterior.dat";

		fileString.Clear();
		this.interiorData.SerializeTo( fileString, false, this );

		// On failure the needs-save flag stays set, so a later pass retries, and the old file is
		// left in place.
		try {
			Configuration.ReplaceFileWithText( fileNamePlusPath, fileString.ToString() );
			this.NeedsInteriorToBeSavedToDisk = false; //if everything went ok, then this is false
			this.HasInteriorEverBeenSavedToDisk = true;
		} catch ( UnauthorizedAccessException e) {
			// Both failure kinds are reported rather than rethrown, so the caller keeps running.
			// Exception types other than these two are not caught and propagate.
			ZenmevelDebugging.ProcessAssertionFailure( "The operating system is preventing the game from writing to " + fileNamePlusPath + "!" + Environment.NewLine + "Reason given: " + e.Message );
		} catch ( IOException e ) {
			ZenmevelDebugging.ProcessAssertionFailure( "The game could not write to " + fileNamePlusPath + "!" + Environment.NewLine + "Reason given: " + e.Message );
		}
	}//SaveInteriorDataToDisk

	/// <summary>
	/// Null until the interior is loaded from disk, created fresh, received from the primary sim,
	/// or filled inline from a pre-32 record. GetDoesThisProcessHaveInteriorDataForThisRegion,
	/// ScoutFromChunk and UpdateInteriorDataFrom test this field directly, so those checks never
	/// trigger a disk load.
	/// </summary>
	private RegionInteriorData interiorData = null; //see comments for GetInteriorData for why this is stored here

	#endregion

	#region Non-Serialized Data

	/// <summary>
	/// Resolved from World once and then cached. If the lookup returns null, nothing is cached and
	/// the next access tries again.
	/// </summary>
	public SuperRegion SuperRegion {
		get {
			if ( this.superRegion == null ) {
				this.superRegion = World.Instance.GetSuperRegionByPrimaryKeyID( this.ParentSuperRegionPrimayKeyID );
			}
			return this.superRegion;
		}
	}

	private SuperRegion superRegion = null;

	/// <summary>
	/// format: Super Region's name (coordinatesx,coordinatesy)
	/// </summary>
	public string RegionName {
		get {
			if ( this.regionName != "" ) { return this.regionName; }//we'll cache
			// An empty result is not cached, so a region whose super region is missing or still
			// unnamed rebuilds its name later. For example, a super region named Foo with a region
			// at cell (3,-2) caches "Foo (3,-2)".
			if ( this.SuperRegion == null || this.SuperRegion.Name == "" ) { return ""; }
			this.regionName = this.SuperRegion.Name + " (" + this.WorldMapCoordinateX + "," + this.WorldMapCoordinateY + ")";
			return this.regionName;
		}
	}
	private string regionName = "";

	#endregion

	#region Non-Serialized Data Running on Primary Sim and Client Non-Sim as well

	/// <summary>
	/// Has the interior data been changed since it was last saved to disk? Running on the primary sim. Not saved to disk, nor synced to the network.
	/// </summary>
	public bool NeedsInteriorToBeSavedToDisk = false;

	/// <summary>
	/// Set true only by a successful SaveInteriorDataToDisk. It is set false whenever an interior
	/// is created in memory instead of read from disk, and for pre-32 records whose interior
	/// arrived inline.
	/// </summary>
	public bool HasInteriorEverBeenSavedToDisk = false;

	#endregion

	#region Constructors

	private Region() {
		//use static creation methods
	}

	/// <summary>
	/// Builds, seeds and registers a new region. It assigns an ID and type data, may place an evil
	/// outpost, an evil overlord or a settlement, and may build a surface dungeon eagerly. It then
	/// rolls sky and weather and reports the region through AbilityResult unless initial world
	/// generation or an upgrade is running. Every random roll uses Configuration.PermanentRandom.
	/// </summary>
	public static Region CreateBrandNew( RegionType Type, int ParentSuperRegionPrimayKeyID, int WorldCoordinateX, int WorldCoordinateY, Continent Continent, AbilityUseResult AbilityResult ) {
		Region Region = new Region();
		// A negative parent super-region key marks a test chunk. Such a chunk gets no primary key
		// (RegionPrimaryKeyID stays 0) and no macrogame seeding, and it is neither added to the
		// super region or the world nor flagged for saving.
		bool IsTestChunk = ParentSuperRegionPrimayKeyID < 0;
		if ( !IsTestChunk ) {
			Region.RegionPrimaryKeyID = World.Instance.GetNextRegionPrimaryKeyID();
		}
		Region.ParentSuperRegionPrimayKeyID = ParentSuperRegionPrimayKeyID;
		Region.TypeData = RegionTypeData.Lookup[ (int)Type];
		Region.WorldMapCoordinateX = WorldCoordinateX;
		Region.WorldMapCoordinateY = WorldCoordinateY;


		string GroundLevelStyle = "";
		string UndergroundStyle = "";
		string TileStyle = "";
		bool IsForTestWorld = false;
		bool IsFirstContinentalTier2Chunk = false;
		bool ShouldCreateChunkWithOverrides = false;
		// The starting cell is (0,0) in a normal world and (1,0) in a test world. That cell never
		// gets an outpost or overlord and always qualifies for the settlement path below.
		bool IsAtTheZeroZero = WorldCoordinateX == ( World.Instance.IsTestWorld ? 1 : 0 ) && WorldCoordinateY == 0;

		// Macrogame seeding runs only for non-test regions whose type allows macrogame locations.
		// Every other region goes straight to the dungeon and sky setup.
		if ( !IsTestChunk && Region.TypeData.CanIncludeMacrogameLocations ) {
			if ( !World.Instance.IsTestWorld ) {
				//try to prevent mixed-states from mismatched uses of the global
				MapGenerator.Instance.IsNextForTestWorld = false;
			}
			// A positive game start type marks the region as a first tier-2 chunk. That flag later
			// makes CreateSurfaceDungeon skip the intro style at the start cell and also triggers
			// an eager surface dungeon there.
			if ( World.Instance.GameStartType > 0 ) {
				IsFirstContinentalTier2Chunk = true;
			}

			// The test-world flag on MapGenerator is one-shot: it is cleared as soon as it is
			// read, so only the next eligible region is generated with overrides.
			if ( MapGenerator.Instance.IsNextForTestWorld ) {
				MapGenerator.Instance.IsNextForTestWorld = false;
				IsForTestWorld = true;
				ShouldCreateChunkWithOverrides = true;
			} else {
				//ok, standard check for an overlord chunk
				bool HasCreatedOverlordUnitLocalForContinent = false;
				// Fetched by key. This region is added to the super region only near the end of
				// the method.
				SuperRegion superRegion = World.Instance.GetSuperRegionByPrimaryKeyID( ParentSuperRegionPrimayKeyID );
				int SuperRegionCount = Continent.CalculateCountOfSuperRegionsForContinent();
				// An outpost needs more than 8 super regions on the continent, a super-region type
				// that is valid in the count, and a cell other than the start.
				if ( !IsAtTheZeroZero  &&
				     SuperRegionCount > 8 &&
				     superRegion.TypeData.IsValidInSuperRegionCount ) { //not all empty space can host one
					//per n super regions on the continent, give us an overlord
					int CurrentRegionsWithOverlordUnits = Mathf.CeilToInt( SuperRegionCount / 7 );
					if ( CurrentRegionsWithOverlordUnits > Continent.CalculateCountOfRegionsWithEvilOutposts()
					     && ( Configuration.PermanentRandom.Next(0,100) < 20 ) ) {
						// The outpost is guarded by a tactical unit with one member. That member
						// is a Lieutenant boss drawn from the shared draw bag, filled for the
						// continent's current tier and tied to this region's ID.
						MacrogameLocation MacrogameLocationOfEvilOutpost
							= MacrogameLocation.CreateBrandNew( MacrogameLocationType.EvilOutpost );
						Region.AddMacrogameLocation( MacrogameLocationOfEvilOutpost );

						TacticalUnit NewUnit = TacticalUnit.CreateBrandNew();
						NewUnit.WorldStatus = TacticalUnitWorldStatus.Guarding;
						NewUnit.SuperRegionID = ParentSuperRegionPrimayKeyID;
						NewUnit.SetRegionID( Region.RegionPrimaryKeyID, false );
						NewUnit.IsEvilLieutenantUnit = true;
						// FillWorkingEntityDrawBag rebuilds the static workingEntityDrawBag, so
						// the pick on the next line must follow it immediately. The continent tier
						// is passed as both the continent tier and the chunk tier.
						Region.FillWorkingEntityDrawBag( superRegion.Continent.GetCurrentContinentTier(), superRegion.Continent.GetCurrentContinentTier(), false, false, true, BossType.Lieutenant, MigrationType.Normal, null );
						GameEntityType NewEntityType = Region.workingEntityDrawBag.PickRandomItemAndReplace( Configuration.PermanentRandom );
						NPCStateDescriptor NewEntity = GameEntity.CreateNewForTacticalUnit( World.Instance.GetNextGameEntityPrimaryKeyID( NewEntityType ), NewEntityType, superRegion );
						NewEntity.SuperRegionID = NewUnit.SuperRegionID;
						NewEntity.SetRegionID( NewUnit.RegionID );
						NewEntity.Entity.TransformIntoBossMonster( BossType.Lieutenant );
						// During initial generation or a world upgrade nothing is reported through
						// AbilityResult. Otherwise the new NPC and unit are added to it, so the
						// caller learns of them.
						if ( !Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade ) {
							AbilityResult.AddNewlyCreatedNPC( NewEntity );
						}
						NewUnit.GameEntityIDs.Add( NewEntity.Entity.PrimaryKeyID );

						NewUnit.PerformPostFormationInitialization();
						if ( !Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade ) {
							AbilityResult.AddNewlyCreatedTacticalUnit( NewUnit );
						}

						// This flag blocks both the overlord branch and the settlement branch for
						// this region.
						HasCreatedOverlordUnitLocalForContinent = true;
					}

					//Also, if this continent has enough super regions in it, see if it merits an overlord unit being seeded, too
					if ( SuperRegionCount >= 20 && ( Continent == null || Continent.GetOverlordLairOrNullIfDestroyedOrMissing() == null ) ) {
						// At most one of outpost or overlord is placed per region. The overlord
						// also needs at least 20 super regions and a continent whose lair is
						// missing or destroyed.
						if ( !HasCreatedOverlordUnitLocalForContinent ) {
							// Same construction as the outpost above, but with the EvilOverlord
							// location, the overlord flag on the unit and an Overlord boss.
							MacrogameLocation MacrogameLocationOfEvilOverlord
								= MacrogameLocation.CreateBrandNew( MacrogameLocationType.EvilOverlord );
							Region.AddMacrogameLocation( MacrogameLocationOfEvilOverlord );
							TacticalUnit NewUnit = TacticalUnit.CreateBrandNew();
							NewUnit.WorldStatus = TacticalUnitWorldStatus.Guarding;
							NewUnit.SuperRegionID = ParentSuperRegionPrimayKeyID;
							NewUnit.SetRegionID( Region.RegionPrimaryKeyID, false );
							NewUnit.IsEvilOverlordUnit = true;
							Region.FillWorkingEntityDrawBag( superRegion.Continent.GetCurrentContinentTier(), superRegion.Continent.GetCurrentContinentTier(), false, false, true, BossType.Overlord, MigrationType.Normal, null );
							GameEntityType NewEntityType = Region.workingEntityDrawBag.PickRandomItemAndReplace( Configuration.PermanentRandom );
							NPCStateDescriptor NewEntity = GameEntity.CreateNewForTacticalUnit( World.Instance.GetNextGameEntityPrimaryKeyID( NewEntityType ), NewEntityType, superRegion );
							NewEntity.SuperRegionID = NewUnit.SuperRegionID;
							NewEntity.SetRegionID( NewUnit.RegionID );
							NewEntity.Entity.TransformIntoBossMonster( BossType.Overlord );
							if ( !Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade ) {
								AbilityResult.AddNewlyCreatedNPC( NewEntity );
							}
							NewUnit.GameEntityIDs.Add( NewEntity.Entity.PrimaryKeyID );

							NewUnit.PerformPostFormationInitialization();
							if ( !Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade ) {
								AbilityResult.AddNewlyCreatedTacticalUnit( NewUnit );
							}

							HasCreatedOverlordUnitLocalForContinent = true;
						}
					}
				}

				//if we already have an overlord unit, then do not look for a settlement here;
				//there can be only one settlement per continent, with a minor few gotchas
				if ( !HasCreatedOverlordUnitLocalForContinent && ( Continent == null || Continent.GetSettlement() == null )
				     && !( World.Instance.AllContinents.Count > 1 && SuperRegionCount <= 10 ) ) {
					// A non-null continent with no settlement, or the start cell, skips the
					// distance roll and goes straight to placement. With a null continent this
					// stays false.
					bool ContinentLacksSettlement = ( Continent != null && Continent.GetSettlement() == null );
					bool IsNearestRegionToCenterOfWorld = ( IsAtTheZeroZero || ContinentLacksSettlement );
					// Other cells get a roll only on non-hostile terrain whose type can hold human
					// usable sites. The farther away the nearest such site, the higher the chance.
					if ( !IsNearestRegionToCenterOfWorld && !Region.TypeData.IsHostileTerrain && Region.TypeData.CanIncludeHumanUsableSites ) {
						int NearestHulp;
						// NearestHulp receives the distance to the nearest region that has a human
						// usable site.
						World.Instance.GetNearestRegionWithHumanUsableSite( WorldCoordinateX, WorldCoordinateY, out NearestHulp );
						int ChanceToSeedHumanSite = 0;
						// A distance of 9 or more always seeds; 8 gives 70, 7 gives 50, 6 gives
						// 30, 5 gives 10 and 4 gives 5, while under 4 never seeds. For example, a
						// nearest site 6 away passes when Next(0,100) rolls below 30.
						if (        NearestHulp >= 9 ) {	ChanceToSeedHumanSite = 100;
						} else if ( NearestHulp >= 8 ) {	ChanceToSeedHumanSite = 70;
						} else if ( NearestHulp >= 7 ) {	ChanceToSeedHumanSite = 50;
						} else if ( NearestHulp >= 6 ) { ChanceToSeedHumanSite = 30;
						} else if ( NearestHulp >= 5 ) {	ChanceToSeedHumanSite = 10;
						} else if ( NearestHulp >= 4 ) {	ChanceToSeedHumanSite = 5;
						}

						if ( ChanceToSeedHumanSite > 0 && Configuration.PermanentRandom.Next(0, 100 ) < ChanceToSeedHumanSite ) {
							IsNearestRegionToCenterOfWorld = true;
						}
					}

					if ( IsNearestRegionToCenterOfWorld ) {
						// Operator precedence groups the last two tests together. The start cell
						// and a settlement-less continent pass at once; any other cell needs no
						// guardian within distance 1 to 5 and a result of 1 from
						// NextWithInclusiveUpperBound(1,4).
						if ( IsAtTheZeroZero || ContinentLacksSettlement || Region.SearchForRegions( 1, 5, RegionFilterType.HasAnyGuardian, null, false, 1 ).Count <= 0
							&& Configuration.PermanentRandom.NextWithInclusiveUpperBound(1,4) == 1 ) {
							int NearestOfSettlements;
							// NearestOfSettlements receives the distance to the nearest settlement
							// region. The next test is grouped the same way: outside the forced
							// cases, there must be no hearth guardian within distance 1 to 15, and
							// a Next(0,100) roll must be at most 70, plus five per distance unit
							// once the distance reaches 5. A distance of 4 keeps the bound at 70;
							// a distance of 6 raises it to 100.
							World.Instance.GetNearestRegionWithSettlement( WorldCoordinateX, WorldCoordinateY, out NearestOfSettlements );
							//create a new settlement only if nearby has no settlements
							if ( IsAtTheZeroZero || ContinentLacksSettlement || Region.SearchForRegions( 1, 15, RegionFilterType.HasHearthGuardian, null, false, 1 ).Count <= 0
							     && Configuration.PermanentRandom.Next(0,100)
									<= 70 + ( NearestOfSettlements < 5 ? 0 : NearestOfSettlements * 5 ) ) {
								// Ordinary cells need a last roll below 90; the forced cases
								// always place the settlement.
								if ( IsAtTheZeroZero || ContinentLacksSettlement || Configuration.PermanentRandom.Next(0,100) < 90 ) {
									// The settlement is a basic-shelter human usable site. It
									// requests one hearth guardian stone plus three friendly NPCs
									// and takes the super region's name when one was found.
									MacrogameLocation MacrogameLocationOfHumanSite
										= MacrogameLocation.CreateBrandNew( MacrogameLocationType.HumanUsableSite );
									MacrogameLocationOfHumanSite.IsBasicShelter = true;
									// At the start cell the cached shelter and guardian answers
									// are reset explicitly. AddMacrogameLocation below also marks
									// them for re-evaluation.
									if ( IsAtTheZeroZero ) {
										Region.MarkAsNeedingToRecalculateMacrogameLocationFlags();
									}
									MacrogameRequestForEntityGeneration StoneRequest = MacrogameRequestForEntityGeneration.Create();
									StoneRequest.Type = MacrogameRequestForEntityGenerationType.HearthGuardianStone;
									MacrogameLocationOfHumanSite.AddRequestedEntity( StoneRequest );
									Debug.Log("Region-gen flagging region as settlement at:" + WorldCoordinateX + "," + WorldCoordinateY );
									MacrogameLocationOfHumanSite.HumanSiteType = HumanSiteType.Settlement;
									if ( superRegion != null ) { MacrogameLocationOfHumanSite.Name = superRegion.Name; }


									int CharactersToSeed = 3;
									for ( int i = 0; i < CharactersToSeed; i++ ) {
										StoneRequest = MacrogameRequestForEntityGeneration.Create();
										StoneRequest.Type = MacrogameRequestForEntityGenerationType.FriendlyNPC;
										MacrogameLocationOfHumanSite.AddRequestedEntity( StoneRequest );
									}
									Region.AddMacrogameLocation( MacrogameLocationOfHumanSite );
								}
							}
						}
					}
				}
			}
		}

		// Stays unassigned on the ordinary path. Most regions get their surface dungeon later, on
		// demand, through GetGroundLevelDungeon or the spawn-chunk helpers.
		DungeonMetadata surfaceDungeon;

		// The test-world override path passes the empty style strings declared above to
		// CreateWithOverrides. The first node of the surface dungeon becomes the chunk's node.
		if ( ShouldCreateChunkWithOverrides ) {
			surfaceDungeon = Region.CreateSurfaceDungeon( IsForTestWorld, IsFirstContinentalTier2Chunk );
			ChunkMetadata.CreateWithOverrides( World.Instance.GetNextChunkPrimaryKeyID(),
				surfaceDungeon.DungeonNodeList[0], Region,
				GroundLevelStyle, UndergroundStyle, TileStyle );
		} else if ( IsTestChunk || ( IsFirstContinentalTier2Chunk && IsAtTheZeroZero ) || IsForTestWorld ) {
			// Test chunks, the start cell of a tier-2 start, and test-world regions get their
			// surface dungeon and the first chunk's metadata right away.
			surfaceDungeon = Region.CreateSurfaceDungeon( IsForTestWorld, IsFirstContinentalTier2Chunk );
			ChunkMetadata.CreateFromDungeonNodeIfNotExists(
				surfaceDungeon.DungeonNodeList[0], Region );
		}

		// Registration with the super region and the world, and the save flags, apply only to real
		// regions; test chunks are added to neither collection.
		if ( !IsTestChunk ) {
			//don't track test chunks in these collections
			Region.SuperRegion.AddRegion( Region );
			World.Instance.AddRegion( Region );


			Region.HasInteriorEverBeenSavedToDisk = false; //set this, in case we need to save it for the first time
			Region.MarkAsNeedingToBeSavedToDisk(); //save this in the typical way too
		}

		if ( Region.TypeData.AllowedSkyTypes.Count <= 0 ) {
			Region.SkyTypeData = null; //this can still happen, in the test methods, etc. which in some cases will seed
			Region.WeatherTypeData = null; //a bad region type. that's ok
		} else {
			// Sky is picked from the type's allowed list, then weather from the chosen sky's own
			// allowed list, so the weather always belongs to that sky.
			Region.SkyTypeData = global::SkyTypeData.Lookup[(int)Region.TypeData.AllowedSkyTypes[Configuration.PermanentRandom.Next(0, Region.TypeData.AllowedSkyTypes.Count)]];
			Region.WeatherTypeData = global::WeatherTypeData.Lookup[(int)Region.SkyTypeData.AllowedWeatherTypes[Configuration.PermanentRandom.Next(0, Region.SkyTypeData.AllowedWeatherTypes.Count)]];
		}
		// Builds the world rectangle from the final coordinates. This must run before the region
		// is culled or drawn.
		Region.FinalizeRegionInitialization();
		if ( !Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade ) {
			AbilityResult.AddNearbyRegion( Region );
		}

		return Region;
	}

	/// <summary>
	/// To prevent lots of looping for nothing, placing in this explicit method
	/// </summary>
	public bool DuringRegionGenOrUpgradeWorldsOnly_CheckForAddingVortexPylon( SuperRegion SuperRegion, AbilityUseResult AbilityResult ) {
		// Nothing is placed within Manhattan distance 16 of the origin. For example, (10,7) is at
		// distance 17 and passes, while (8,7) at 15 does not.
		if ( Mat.ManhattanDistance( this.WorldMapCoordinateX, this.WorldMapCoordinateY, 0,0 ) < 16 ) { return false; }
		int MinimumDistance = 10;
		// Every existing pylon region must be at least 10 cells away by Manhattan distance. This
		// method only reads RegionsWithVortexPylons and does not add this region to it.
		for ( int i = 0; i < World.Instance.RegionsWithVortexPylons.Count; i++ ) {
			Region PylonRegion = World.Instance.RegionsWithVortexPylons[i];
			int ManhattanDistance = Mat.ManhattanDistance( WorldMapCoordinateX, WorldMapCoordinateY, PylonRegion.WorldMapCoordinateX, PylonRegion.WorldMapCoordinateY );
			if ( ManhattanDistance < MinimumDistance ) { return false; }
		}

		MacrogameLocation MacrogameLocationOfEvilOutpost
			= MacrogameLocation.CreateBrandNew( MacrogameLocationType.VortexPylon );
		this.AddMacrogameLocation( MacrogameLocationOfEvilOutpost );
		return true;
	}

	#endregion

	#region Packing and Saving
	/// <summary>
	/// Writes the region's compact record in a fixed order that DeserializeFrom reads back for the
	/// current version: ID, parent key, type, X, Y, sky, road string, entered flag, wind-shelter
	/// distance, weather, macrogame locations, then the last mission-conclusion second. Chunk and
	/// dungeon data are not included, because they live in regioninterior.dat. The network flag is
	/// passed only to the macrogame locations.
	/// </summary>
	public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork ) {
		Buffer.Add( this.RegionPrimaryKeyID ).AddDelimiterAnd( this.ParentSuperRegionPrimayKeyID )
			.AddDelimiterAnd( (int)this.TypeData.Type )
			.AddDelimiterAnd( this.WorldMapCoordinateX )
			.AddDelimiterAnd( this.WorldMapCoordinateY )
			.AddDelimiterAnd( this.SkyTypeData == null ? (int)SkyType.None : (int)SkyTypeData.Type )
			.AddDelimiterAnd( this.RoadType );
		Buffer.AddDelimiterAnd( this.HasBeenEnteredByHumanPlayer );
		Buffer.AddDelimiterAnd( this.DistanceFromWindShelterNetworkSim );

		if (this.WeatherTypeData == null) {
			Buffer.AddDelimiterAnd( 0 );
		} else {
			Buffer.AddDelimiterAnd((int)WeatherTypeData.Type);
		}

		// A null list writes the character '0' in the count slot. Otherwise the count is followed
		// by each location, each preceded by its own delimiter.
		if ( MacrogameLocations == null ) {
			Buffer.AddDelimiterAnd('0');
		} else {
			Buffer.AddDelimiterAnd( MacrogameLocations.Count );
			for ( int i = 0; i < MacrogameLocations.Count; i++ ) {
				Buffer.AddDelimiter();
				MacrogameLocations[i].SerializeTo( Buffer, IsForSendingOverNetwork );
			}
		}
		Buffer.AddDelimiterAnd( this.WorldSecondOfLastNonSecretMissionConclusion );
	}

	/// <summary>
	/// Current record version. DeserializeFrom receives the version a record was written with and
	/// skips or converts fields that older versions carried.
	/// </summary>
	public const int REGION_SERIALIZATION_VERSION = 52;

	/// <summary>
	/// Rebuilds a region from a buffer written at deserializingRegionVersion. The reads must stay
	/// in exactly this order: each version test either reads a field that version wrote or discards
	/// one no longer used, so moving a read shifts every field after it.
	/// </summary>
	public static Region DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer,
	                                      int deserializingRegionVersion, bool IsFromNetwork ) {

		Region Region = new Region();

		Region.RegionPrimaryKeyID = InputBuffer.ReadInt32();
		if ( deserializingRegionVersion < 0 ) {
			//in this case, the version is stored in the buffer itself
			deserializingRegionVersion = InputBuffer.ReadInt32();
		}
		Region.ParentSuperRegionPrimayKeyID = InputBuffer.ReadInt32();
		Region.TypeData = RegionTypeData.Lookup[InputBuffer.ReadInt32()];
		Region.WorldMapCoordinateX = InputBuffer.ReadInt32();
		Region.WorldMapCoordinateY = InputBuffer.ReadInt32();

		// Versions up to 41 stored one extra integer here, which is read and dropped.
		if ( deserializingRegionVersion < 42 ) {
			InputBuffer.ReadInt32(); //CurrentlyActiveOutpost
		}

		// Before version 25, season and weather integers were stored here. Both are discarded, a
		// sky is rerolled from the region type, and the region is flagged for saving so the new
		// roll is written in the current format.
		if ( deserializingRegionVersion < 25 ) {
			InputBuffer.ReadInt32(); //season
			InputBuffer.ReadInt32(); //weather
			Region.SkyTypeData = global::SkyTypeData.Lookup[ (int)Region.TypeData.AllowedSkyTypes[Configuration.PermanentRandom.Next(0, Region.TypeData.AllowedSkyTypes.Count)]];
			Region.MarkAsNeedingToBeSavedToDisk(); //random overwrite can happen if we used to do deserialze->serialize
		} else {
			Region.SkyTypeData = global::SkyTypeData.Lookup[ InputBuffer.ReadInt32() ];
		}

		// RoadType exists from version 22 on; older records leave it empty.
		if ( deserializingRegionVersion >= 22 ) {
			Region.RoadType = InputBuffer.ReadString();
		}

		// Versions before 32 carried chunk and dungeon metadata inline. These are loaded into a
		// fresh interior marked as never saved, so the first save pass writes regioninterior.dat.
		if ( deserializingRegionVersion < 32 ) {
			Region.interiorData = RegionInteriorData.Create();

			int count = InputBuffer.ReadInt32();
			for ( int i = 0; i < count; i++ ) {
				Region.interiorData.ChunkMetadatas.Add( ChunkMetadata.DeserializeFrom( InputBuffer, deserializingRegionVersion ) );
			}


			count = InputBuffer.ReadInt32();
			for ( int i = 0; i < count; i++ ) {
				Region.interiorData.DungeonMetadatas.Add( DungeonMetadata.DeserializeFrom( InputBuffer, !IsFromNetwork, deserializingRegionVersion ) );
			}

			Region.HasInteriorEverBeenSavedToDisk = false;
		}

		// Versions before 35 wrote one bool here, which is read and discarded.
		if ( deserializingRegionVersion < 35 ) {
			InputBuffer.ReadBool(); //HasBeenReconProbedPlusRange1
		}

		Region.HasBeenEnteredByHumanPlayer = InputBuffer.ReadBool();


		if ( deserializingRegionVersion < 43 ) {
			InputBuffer.ReadInt32(); //OldMissionIDBeingReconed
		}

		// Only version 37 wrote this integer; versions 36 and 38 did not.
		if ( deserializingRegionVersion >= 37 && deserializingRegionVersion < 38 ) {
			InputBuffer.ReadInt32(); //OldLiberationCost
		}

		// Old resource deposits are parsed only to move the buffer past them.
		if ( deserializingRegionVersion < 43 ) {
			int count = InputBuffer.ReadInt32();
			for ( int i = 0; i < count; i++ ) {
				//even if we don't apply these to the new system, at least skip over them
				Configuration.DeserializeOldResourceDeposit( InputBuffer, deserializingRegionVersion );
			}
		}

		// Only file records older than 23 had this bool; network records of that age did not.
		if ( !IsFromNetwork && deserializingRegionVersion < 23 ) {
			InputBuffer.ReadBool();
		}

		if ( deserializingRegionVersion >= 23 ) {
			Region.DistanceFromWindShelterNetworkSim = InputBuffer.ReadInt32();
		}

		// Raises the world's last region key to the largest ID loaded so far.
		if ( World.Instance.GlobalLastRegionPrimaryKeyID < Region.RegionPrimaryKeyID ) {
			World.Instance.GlobalLastRegionPrimaryKeyID = Region.RegionPrimaryKeyID;
		}

		// Before version 25, weather is rerolled from the sky chosen above, the same way the sky
		// was.
		if ( deserializingRegionVersion < 25 ) {
			InputBuffer.ReadInt32(); //old IntValueOfWeatherType
			Region.WeatherTypeData = global::WeatherTypeData.Lookup[(int)Region.SkyTypeData.AllowedWeatherTypes[Configuration.PermanentRandom.Next(0, Region.SkyTypeData.AllowedWeatherTypes.Count)]];
			Region.MarkAsNeedingToBeSavedToDisk(); //random overwrite can happen if we used to do deserialze->serialize
		} else {
			// From version 25 on, WeatherType.None maps to null weather data; any other value
			// indexes the lookup.
			WeatherType WeatherType = (WeatherType)InputBuffer.ReadInt32();
			if ( WeatherType == WeatherType.None ) {
				Region.WeatherTypeData = null;
			} else {
				Region.WeatherTypeData = global::WeatherTypeData.Lookup[(int)WeatherType];
			}
		}

		// Locations go through AddMacrogameLocation, so deprecated types are dropped and the
		// cached flags are marked for re-evaluation.
		int macroCount = InputBuffer.ReadInt32();
		for ( int i = 0; i < macroCount; i++ ) {
			Region.AddMacrogameLocation( MacrogameLocation.DeserializeFrom( InputBuffer, deserializingRegionVersion, IsFromNetwork ) );
		}

		// Records before version 46 keep the default of -1, which GetMayGenerateAMissionNow treats
		// as no previous conclusion.
		if ( deserializingRegionVersion >= 46 ) {
			Region.WorldSecondOfLastNonSecretMissionConclusion = InputBuffer.ReadInt64();
		}
		//Finalize

		if ( deserializingRegionVersion < 32 ) {
			// interiorData was already set by the pre-32 branch, so this call returns it without
			// touching disk. Dungeon post-processing runs only now, after every region field and
			// location has been read.
			Region.GetInteriorData(); //init
			//finish setting these structures up
			for ( int i = 0; i < Region.interiorData.DungeonMetadatas.Count; i++ ) {
				Region.interiorData.DungeonMetadatas[i].ProcessAfterDeserializationLogic( Region );
			}
		}
		Region.FinalizeRegionInitialization();

		return Region;
	} //DeserializeFrom

	/// <summary>
	/// Connects this region by road to nearby destination regions. It scans cell offsets -9 through
	/// +8 on each axis and keeps cells within an approximate distance of 9 that hold a human usable
	/// site with a site type other than None. Road is laid only where the first FindPath setup
	/// finds no path and the second finds one of at most 9 steps. Wind-shelter distances are
	/// recalculated at the end.
	/// </summary>
	public void SetRoadsFromWindShelter() {
		// A region that is already a road starts no new search.
		if ( RoadType != "" ) { return; }
		Region OtherRegion;
		bool IsDestination = false;
		AStarPathfindingResult PathResult;
		MacrogameLocation TempMacrogameLocation;

		for ( int IterateY = WorldMapCoordinateY-9; IterateY < WorldMapCoordinateY+9; IterateY++ ) {
			for ( int IterateX = WorldMapCoordinateX-9; IterateX < WorldMapCoordinateX+9; IterateX++ ) {
				if ( IterateX == WorldMapCoordinateX && IterateY == WorldMapCoordinateY ) { continue; }
				if ( Mat.ApproxDistanceBetweenPointsFast( WorldMapCoordinateX, WorldMapCoordinateY,
				                                          IterateX, IterateY, 9 ) > 9 ) { continue; }
				OtherRegion = World.Instance.FindRegionAtWorldMapLocation( IterateX, IterateY );
				if ( OtherRegion != null && OtherRegion.MacrogameLocations != null ) {
					IsDestination = false;
					for ( int i = 0; i < OtherRegion.MacrogameLocations.Count; i++ ) {
						TempMacrogameLocation = OtherRegion.MacrogameLocations[i];
						if ( TempMacrogameLocation.TypeData.Type == MacrogameLocationType.HumanUsableSite
						     && TempMacrogameLocation.HumanSiteType != HumanSiteType.None ) {
							IsDestination = true;
							break;
						}
					}

					if ( !IsDestination ) { continue; }//If it isn't destination, don't set the roads in it.
					if ( MadeUpAStar.FindPath( this, OtherRegion, true, false ).PathFound ) { continue; }//If a path is already found, then don't bother setting roads.
					PathResult = MadeUpAStar.FindPath( this, OtherRegion, false, true );
					if ( !PathResult.PathFound || PathResult.Path.Count > 9 ) { continue; }//Don't set up roads if we can't find a short terrain-ignoring path

					for ( int i = 0; i < PathResult.Path.Count; i++ ) {
						// Each path step and both ends become roads. SetAsRoad ignores regions
						// that are already roads and updates each neighbour's letters.
						PathResult.Path[i].SetAsRoad();
					}
					SetAsRoad();
					OtherRegion.SetAsRoad();
				}
			}
		}

		// Runs once after the whole scan, not once per road.
		World.Instance.CalculateDistancesFromWindShelterNetwork();
	}

	/// <summary>
	/// The placeholder "o" makes RoadType non-empty, so CalculateRoadType runs for this region and
	/// counts it for its neighbours; the real letters replace it at once. The four neighbours are
	/// then recalculated so their shapes connect to this one.
	/// </summary>
	private void SetAsRoad() {
		if ( RoadType != "" ) { return; } //Don't set it to a road if it's already a road
		RoadType = "o";
		CalculateRoadType();
		Region OtherRegion;
		OtherRegion = World.Instance.FindRegionAtWorldMapLocation( WorldMapCoordinateX, WorldMapCoordinateY-1 );
		if ( OtherRegion != null ) { OtherRegion.CalculateRoadType(); }
		OtherRegion = World.Instance.FindRegionAtWorldMapLocation( WorldMapCoordinateX, WorldMapCoordinateY+1 );
		if ( OtherRegion != null ) { OtherRegion.CalculateRoadType(); }
		OtherRegion = World.Instance.FindRegionAtWorldMapLocation( WorldMapCoordinateX+1, WorldMapCoordinateY );
		if ( OtherRegion != null ) { OtherRegion.CalculateRoadType(); }
		OtherRegion = World.Instance.FindRegionAtWorldMapLocation( WorldMapCoordinateX-1, WorldMapCoordinateY );
		if ( OtherRegion != null ) { OtherRegion.CalculateRoadType(); }
		MarkAsNeedingToBeSavedToDisk();
	}

	private void CalculateRoadType() {
		if ( RoadType == "" ) { return; }//if it's not yet been determined that it's a road, don't calculate any further
		string OldRoadType = RoadType;
		RoadType = ""; //Clear RoadType because we're setting it in the statements below.
		Region OtherRegion;
		// Letters are appended in N, S, E, W order for each neighbour that is a road, with north
		// at Y-1. For example, road neighbours to the north and west give "NW".
		OtherRegion = World.Instance.FindRegionAtWorldMapLocation( WorldMapCoordinateX, WorldMapCoordinateY-1 );
		if ( OtherRegion != null && OtherRegion.RoadType != "" ) { RoadType += "N"; }
		OtherRegion = World.Instance.FindRegionAtWorldMapLocation( WorldMapCoordinateX, WorldMapCoordinateY+1 );
		if ( OtherRegion != null && OtherRegion.RoadType != "" ) { RoadType += "S"; }
		OtherRegion = World.Instance.FindRegionAtWorldMapLocation( WorldMapCoordinateX+1, WorldMapCoordinateY );
		if ( OtherRegion != null && OtherRegion.RoadType != "" ) { RoadType += "E"; }
		OtherRegion = World.Instance.FindRegionAtWorldMapLocation( WorldMapCoordinateX-1, WorldMapCoordinateY );
		if ( OtherRegion != null && OtherRegion.RoadType != "" ) { RoadType += "W"; }
		if ( RoadType == "" ) { RoadType = "NSEW"; }//Set the type to include all sides if it didn't find anything.
		// Only a changed shape marks the region for saving and swaps the image. The new image is
		// loaded under the name Road_ followed by the letters.
		if ( OldRoadType != RoadType ) {
			MarkAsNeedingToBeSavedToDisk();
			RoadTypeImage = null;
			SetRoadTypeImage();
		}
	}

	public void SetRoadTypeImage() {
		// Loads at most once per road shape. CalculateRoadType nulls the image when the shape
		// changes, and RenderOverlay calls this every frame.
		if ( this.RoadTypeImage != null || this.RoadType == "" ) { return; }
		this.RoadTypeImage = Game.Instance.LoadImage( "RegionIcons/Roads/Road_" + this.RoadType, 64, CompressionType.OptionalCompressed, TextureWrapMode.Repeat );
	}

	/// <summary>
	/// Queues the weather and sky images and the type's two backdrops for loading.
	/// UnloadAllInChunkImages below releases the same set.
	/// </summary>
	public void PreloadAllInChunkImages() {
		if ( this.WeatherTypeData != null ) {
			this.WeatherTypeData.PreloadAllImages();
		}
		if ( this.SkyTypeData != null ) {
			this.SkyTypeData.PreloadAllImages();
		}
		if ( this.TypeData.Backdrop1 != null ) {
			this.TypeData.Backdrop1.QueueForLoading();
		}
		if ( this.TypeData.Backdrop2 != null ) {
			this.TypeData.Backdrop2.QueueForLoading();
		}
	}//PreloadAllInChunkImages

	public void UnloadAllInChunkImages() {
		if ( this.WeatherTypeData != null ) {
			this.WeatherTypeData.UnloadAllImages();
		}
		if ( this.SkyTypeData != null ) {
			this.SkyTypeData.UnloadAllImages();
		}
		if ( this.TypeData.Backdrop1 != null ) {
			this.TypeData.Backdrop1.UnloadTexture();
		}
		if ( this.TypeData.Backdrop2 != null ) {
			this.TypeData.Backdrop2.UnloadTexture();
		}
	}//UnloadAllInChunkImages

	/// <summary>
	/// Deletes the region's whole folder recursively, including regioninterior.dat. A null region
	/// or a missing folder does nothing.
	/// </summary>
	public static void TryToDeleteFromDisk( Region Region ) {
		if ( Region == null ) { return; }

		string regionDir = Region.GetRegionDirectory();
		if ( Directory.Exists( regionDir ) ) {
			Directory.Delete( regionDir, true );
		}
	}//TryToDeleteFromDisk

	#endregion

	#region Interior Data, Presumes Primary Sim

	/// <summary>
	/// Returns the region's first dungeon if one exists. Otherwise it generates a ground-level
	/// dungeon, adds it to the interior and flags the interior for saving. The chunk count is 1 at
	/// the start cell and otherwise random within the type's ground-level range; the sub-dungeon
	/// count is that divided by a random chunks-per-sub-dungeon value, so 7 chunks at 3 per
	/// sub-dungeon gives 2. Returns null and adds nothing if generation fails.
	/// </summary>
	public DungeonMetadata CreateSurfaceDungeon( bool IsForTest, bool ShouldSkipIntroMission ) {
		// Makes sure interiorData is loaded or created before it is read directly below.
		this.GetInteriorData();

		if ( this.interiorData.DungeonMetadatas.Count > 0 ) {
			//there is already a ground level
			return this.interiorData.DungeonMetadatas[0];
		}

		ChunkScriptStep_DungeonGeneration ChunkScriptStepDungeonGeneration = new ChunkScriptStep_DungeonGeneration();

		ChunkScriptStepDungeonGeneration.GenData = new DungeonGenerationData();
		// The generator reads which special locations the region has only here, so locations added
		// later do not affect this dungeon.
		ChunkScriptStepDungeonGeneration.RegionHasSettlement = this.GetHasSettlement();
		ChunkScriptStepDungeonGeneration.RegionHasOverlordKeep = this.GetHasMacrogameLocationType( MacrogameLocationType.EvilOverlord );
		ChunkScriptStepDungeonGeneration.RegionHasEvilOutpost = this.GetHasMacrogameLocationType( MacrogameLocationType.EvilOutpost );
		bool IsAtTheZeroZero = this.WorldMapCoordinateX == ( World.Instance.IsTestWorld ? 1 : 0 ) && this.WorldMapCoordinateY == 0;
		if ( IsAtTheZeroZero ) {
			ChunkScriptStepDungeonGeneration.BaseNumberOfChunksToSeed = 1;
		} else {
			ChunkScriptStepDungeonGeneration.BaseNumberOfChunksToSeed = Configuration.PermanentRandom.NextInclus(this.TypeData.MinimumNumberOfGroundLevelChunks, this.TypeData.MaximumNumberOfGroundLevelChunks);
		}

		int GroundLevelChunkPerDungeon = Configuration.PermanentRandom.NextInclus(this.TypeData.MinimumNumberOfGroundLevelChunksPerUndergroundSubDungeon,  this.TypeData.MaximumNumberOfGroundLevelChunksPerUndergroundSubDungeon);
		ChunkScriptStepDungeonGeneration.BaseNumberOfSubDungeons = ChunkScriptStepDungeonGeneration.BaseNumberOfChunksToSeed/GroundLevelChunkPerDungeon;

		// Style priority: the tutorial at the start region, unless the intro is skipped. Then the
		// test layout. Otherwise a coin flip between the two standard sides.
		ChunkScriptStepDungeonGeneration.Execute( IsAtTheZeroZero && !ShouldSkipIntroMission ? DungeonGenerationStyle.OriginRegionGroundLevelFromRight :
		                                          IsForTest ? DungeonGenerationStyle.TestGroundLevel :
		                                          (Configuration.PermanentRandom.NextBool() ? DungeonGenerationStyle.StandardGroundLevelFromLeft :
		                                           DungeonGenerationStyle.StandardGroundLevelFromRight) );

		if ( ChunkScriptStepDungeonGeneration.CurrentDungeon == null ) { return null; }

		ChunkScriptStepDungeonGeneration.CurrentDungeon.CleanupAfterCreationOrDeserialization();

		this.interiorData.DungeonMetadatas.Add( ChunkScriptStepDungeonGeneration.CurrentDungeon );

		// Only the interior flag is set here, not the region and world flags that
		// MarkAsNeedingToBeSavedToDisk also sets.
		if ( this.RegionPrimaryKeyID >= 0 ) {
			//don't track test chunks in these collections
			this.MarkInteriorAsNeedingToBeSavedToDisk(); //save this in the typical way too
		}

		return ChunkScriptStepDungeonGeneration.CurrentDungeon;
	}

	/// <summary>
	/// Generates an underground dungeon below ParentDungeonNode and links it into the tree. It gets
	/// the parent's dungeon ID and a depth one greater, its ID goes into the parent node's
	/// SubDungeonIDs, and it inherits any mission IDs from the parent dungeon. Returns null and
	/// links nothing if generation fails.
	/// </summary>
	public DungeonMetadata CreateUndergroundDungeon( long ContainingGameEntityID, GameEntityType ContainingEntityType, DungeonNode ParentDungeonNode ) {
		ChunkScriptStep_DungeonGeneration ChunkScriptStepDungeonGeneration = new ChunkScriptStep_DungeonGeneration();

		ChunkScriptStepDungeonGeneration.BaseNumberOfChunksToSeed = Configuration.PermanentRandom.NextInclus(this.TypeData.MinimumNumberOfUndergroundDungeonChunks, this.TypeData.MaximumNumberOfUndergroundDungeonChunks);
		// A rolled target depth at or beyond the parent chain's current depth allows one more
		// sub-dungeon. For example, a roll of 2 against a chain depth of 1 gives 1, while a roll
		// of 1 against 2 gives 0.
		int Depth = Configuration.PermanentRandom.NextInclus(this.TypeData.MinimumUndergroundDungeonDepth, this.TypeData.MaximumUndergroundDungeonDepth);
		if ( Depth >= this.CalculateDepthOfDungeon( ParentDungeonNode ) ) {
			ChunkScriptStepDungeonGeneration.BaseNumberOfSubDungeons = 1;
		} else {
			ChunkScriptStepDungeonGeneration.BaseNumberOfSubDungeons = 0;
		}
		ChunkScriptStepDungeonGeneration.GenData = new DungeonGenerationData();
		ChunkScriptStepDungeonGeneration.GenData.MinNumberOfSideLinks = this.TypeData.MinimumNumberOfUndergroundSideLinks;
		ChunkScriptStepDungeonGeneration.GenData.MaxNumberOfSideLinks = this.TypeData.MaximumNumberOfUndergroundSideLinks;
		// A GroundLevelTutorial6 parent node forces the tutorial underground style; every other
		// node uses the region type's style.
		switch ( ParentDungeonNode.NodeType ) {
			case DungeonNodeType.GroundLevelTutorial6:
				ChunkScriptStepDungeonGeneration.Execute( DungeonGenerationStyle.UndergroundTutorialA );
				break;
			default:
				ChunkScriptStepDungeonGeneration.Execute( this.TypeData.UndergroundDungeonStyle );
				break;
		}

		if ( ChunkScriptStepDungeonGeneration.CurrentDungeon == null ) { return null; }
		ChunkScriptStepDungeonGeneration.CurrentDungeon.ContainingGameEntityID = ContainingGameEntityID;
		ChunkScriptStepDungeonGeneration.CurrentDungeon.BaseContainingEntityType = ContainingEntityType;

		ChunkScriptStepDungeonGeneration.CurrentDungeon.CleanupAfterCreationOrDeserialization();

		// The dungeon is added through GetInteriorData, which loads or creates the interior if
		// this is the first access.
		this.GetInteriorData().DungeonMetadatas.Add( ChunkScriptStepDungeonGeneration.CurrentDungeon );
		ChunkScriptStepDungeonGeneration.CurrentDungeon.ParentDungeonID = ParentDungeonNode.Dungeon.DungeonID;
		ChunkScriptStepDungeonGeneration.CurrentDungeon.DungeonDepth = ParentDungeonNode.Dungeon.DungeonDepth + 1;
		ParentDungeonNode.SubDungeonIDs.Add( ChunkScriptStepDungeonGeneration.CurrentDungeon.DungeonID );
		if ( ParentDungeonNode.Dungeon.ParentMissionID >= 0 ) {
			//pass this down; a created underground dungeon from a mission dungeon will also be a part of the same mission
			ChunkScriptStepDungeonGeneration.CurrentDungeon.ParentMissionID = ParentDungeonNode.Dungeon.ParentMissionID;
		}
		if ( ParentDungeonNode.Dungeon.ParentMissionTypeID >= 0 ) {
			ChunkScriptStepDungeonGeneration.CurrentDungeon.ParentMissionTypeID = ParentDungeonNode.Dungeon.ParentMissionTypeID;
		}
		this.MarkAsNeedingToBeSavedToDisk();

		return ChunkScriptStepDungeonGeneration.CurrentDungeon;
	}

	/// <summary>
	/// Generates a mission dungeon in the given style. Its nodes lose their warp gates, the first
	/// node starts scouted, and it carries the mission ID and type. Unlike an underground dungeon,
	/// its depth is copied from the parent dungeon rather than increased, or is 0 without a parent.
	/// </summary>
	public DungeonMetadata CreateMissionDungeon( DungeonNode ParentDungeonNode, int ParentMissionID, int ParentMissionTypeID, DungeonGenerationStyle DungeonStyle ) {
		ChunkScriptStep_DungeonGeneration ChunkScriptStepDungeonGeneration = new ChunkScriptStep_DungeonGeneration();
		ChunkScriptStepDungeonGeneration.GenData = new DungeonGenerationData();
		ChunkScriptStepDungeonGeneration.Execute( DungeonStyle );

		if ( ChunkScriptStepDungeonGeneration.CurrentDungeon == null ) { 
			ZenmevelDebugging.TellTheDeveloper("Null dungeon created for style " + DungeonStyle + "!");
			return null;
		}
		if ( ChunkScriptStepDungeonGeneration.CurrentDungeon.DungeonNodeList != null ) {
			//mission dungeons don't show warp gates
			for ( int i = 0; i < ChunkScriptStepDungeonGeneration.CurrentDungeon.DungeonNodeList.Count; i++ ) {
				ChunkScriptStepDungeonGeneration.CurrentDungeon.DungeonNodeList[i].HasWarpGate = false;
			}
		}

		ChunkScriptStepDungeonGeneration.CurrentDungeon.ParentMissionID = ParentMissionID;
		ChunkScriptStepDungeonGeneration.CurrentDungeon.ParentMissionTypeID = ParentMissionTypeID;
		if ( ChunkScriptStepDungeonGeneration.CurrentDungeon.DungeonNodeList.Count > 0 ) {
			ChunkScriptStepDungeonGeneration.CurrentDungeon.DungeonNodeList[0].HasBeenScouted = true;
		}
		ChunkScriptStepDungeonGeneration.CurrentDungeon.CleanupAfterCreationOrDeserialization();

		this.GetInteriorData().DungeonMetadatas.Add( ChunkScriptStepDungeonGeneration.CurrentDungeon );
		ChunkScriptStepDungeonGeneration.CurrentDungeon.DungeonDepth = 0;
		if ( ParentDungeonNode != null ) {
			ChunkScriptStepDungeonGeneration.CurrentDungeon.ParentDungeonID = ParentDungeonNode.Dungeon.DungeonID;
			ChunkScriptStepDungeonGeneration.CurrentDungeon.DungeonDepth = ParentDungeonNode.Dungeon.DungeonDepth;
			ParentDungeonNode.SubDungeonIDs.Add( ChunkScriptStepDungeonGeneration.CurrentDungeon.DungeonID );
		}
		this.MarkAsNeedingToBeSavedToDisk();

		return ChunkScriptStepDungeonGeneration.CurrentDungeon;
	}

	/// <summary>
	/// Counts ancestors by following ParentDungeonID through this region's interior until it
	/// reaches a negative ID or an unknown dungeon. For example, a node in dungeon C, whose parent
	/// B has parent A with no parent, gives 2. The 1000-step cap ends the walk if the parent links
	/// ever form a loop.
	/// </summary>
	public int CalculateDepthOfDungeon(DungeonNode DungeonNode) {
		int depth = 0;
		int parentDungeonId = DungeonNode.Dungeon.ParentDungeonID;
		DungeonMetadata parentDungeon;

		int AntiProblemCounter = 0;

		while ( parentDungeonId >= 0 && AntiProblemCounter < 1000 ) {
			parentDungeon = this.FindDungeonByID( parentDungeonId ); //Since this would have been loaded higher up the chain, this should work.
			if ( parentDungeon == null ) {
				break;
			}
			depth++;
			parentDungeonId = parentDungeon.ParentDungeonID;

			AntiProblemCounter++;
		}
		return depth;
	}

	public void UpdateNonSim() {
		//no logic for now; this is here just in case
	}

	/// <summary>
	/// The first GetInteriorData call may read regioninterior.dat from disk.
	/// </summary>
	public bool ContainsChunkIDTouchesDisk( int ChunkID ) {
		for ( int i = 0; i < this.GetInteriorData().ChunkMetadatas.Count; i++ ) {
			if ( this.GetInteriorData().ChunkMetadatas[i].ChunkID == ChunkID ) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// These lookups scan the interior linearly and return the first match. They return null when
	/// nothing matches or when this process has no interior.
	/// </summary>
	public DungeonMetadata FindDungeonByID( int DungeonID ) {
		RegionInteriorData ID = this.GetInteriorData();
		if ( ID == null ) { return null; }
		for ( int i = 0; i < ID.DungeonMetadatas.Count; i++ ) {
			if ( ID.DungeonMetadatas[i].DungeonID == DungeonID ) {
				return ID.DungeonMetadatas[i];
			}
		}
		return null;
	}

	public DungeonMetadata FindDungeonByContainingGameEntityID( long ContainingGameEntityID ) {
		RegionInteriorData ID = this.GetInteriorData();
		if ( ID == null ) { return null; }
		for ( int i = 0; i < ID.DungeonMetadatas.Count; i++ ) {
			if ( ID.DungeonMetadatas[i].ContainingGameEntityID == ContainingGameEntityID ) {
				return ID.DungeonMetadatas[i];
			}
		}
		return null;
	}

	/// <summary>
	/// A negative chunk ID returns null at once; otherwise every node of every dungeon is checked.
	/// </summary>
	public DungeonNode FindDungeonNodeContainingChunkID( int ChunkID ) {
		if ( ChunkID < 0 ) { return null; }
		RegionInteriorData ID = this.GetInteriorData();
		if ( ID == null ) { return null; }
		for ( int i = 0; i < ID.DungeonMetadatas.Count; i++ ) {
			DungeonMetadata DM = ID.DungeonMetadatas[i];
			for ( int j = 0; j < DM.DungeonNodeList.Count; j++ ) {
				DungeonNode DN = DM.DungeonNodeList[j];
				if ( DN.ChunkID == ChunkID ) {
					return DN;
				}
			}
		}
		return null;
	}

	public ChunkMetadata FindMetadataForChunkID( int ChunkID ) {
		RegionInteriorData ID = this.GetInteriorData();
		if ( ID == null ) { return null; }
		for ( int i = 0; i < ID.ChunkMetadatas.Count; i++ ) {
			if ( ID.ChunkMetadatas[i].ChunkID == ChunkID ) {
				return ID.ChunkMetadatas[i];
			}
		}
		return null;

	}//FindMetadataForChunkID

	/// <summary>
	/// Keeps the existing object in the list and calls CopyDataFrom on it, so holders of that
	/// object see the new values. Does nothing when the ID is absent.
	/// </summary>
	private void ReplaceMetadataForChunkIDIfItExists( int ChunkID, ChunkMetadata MetadataFromResult ) {
		RegionInteriorData ID = this.GetInteriorData();
		if ( ID == null ) { return; }

		for ( int i = 0; i < ID.ChunkMetadatas.Count; i++ ) {
			if ( ID.ChunkMetadatas[i].ChunkID == ChunkID ) {
				ID.ChunkMetadatas[i].CopyDataFrom( MetadataFromResult );
				return;
			}
		}
	}//ReplaceMetadataForChunkIDIfItExists

	/// <summary>
	/// Picks the chunk a lost character lands in. Starting at the ground level's first node, it
	/// steps into the first sub-chunk up to two times, but any GroundLevelPotentialWindshelter node
	/// takes precedence. Returns -1 when there is no ground level or it has no nodes. Only the
	/// generating process creates the dungeon or the chunk's metadata.
	/// </summary>
	public int GetLostAtGroundLevelChunkID( AbilityUseResult Result ) {
		DungeonMetadata GroundLevelDungeon = this.GetGroundLevelDungeon( Result.IsBeingGeneratedByThisProcess );
		if ( GroundLevelDungeon == null && Result.IsBeingGeneratedByThisProcess ) {
			//no ground level dungeon; might as well generate one
			GroundLevelDungeon = this.CreateSurfaceDungeon( false, false );
		}
		if ( GroundLevelDungeon == null || GroundLevelDungeon.DungeonNodeList.Count == 0 ) { return -1; }
		DungeonNode ChunkNode = GroundLevelDungeon.DungeonNodeList[0];
		int CurrentIteration = 0;
		while ( CurrentIteration < 2 ) {
			CurrentIteration++;
			if ( ChunkNode.SubChunks.Count == 0 ) { break; }//if there are no other chunks, use this one
			ChunkNode = ChunkNode.SubChunks[0]; //if there are other chunks, use that
		}

		for ( int i = 0; i < GroundLevelDungeon.DungeonNodeList.Count; i++ ) {
			if ( GroundLevelDungeon.DungeonNodeList[i].NodeType == DungeonNodeType.GroundLevelPotentialWindshelter ) {
				ChunkNode = GroundLevelDungeon.DungeonNodeList[i];
				break;
			}
		}

		if ( Result.IsBeingGeneratedByThisProcess ) {
			ChunkMetadata.CreateFromDungeonNodeIfNotExists( ChunkNode, this );
		}

		return ChunkNode.ChunkID;
	}

	/// <summary>
	/// Finds the first dungeon that has no parent, is flagged ground level and is not tied to a
	/// mission type. It creates one through CreateSurfaceDungeon only when asked.
	/// </summary>
	public DungeonMetadata GetGroundLevelDungeon( bool ShouldGenerateDungeonIfNotFound ) {
		RegionInteriorData ID = this.GetInteriorData();
		if ( ID == null ) { return null; }

		DungeonMetadata DM;
		for ( int i = 0; i < ID.DungeonMetadatas.Count; i++ ) {
			DM = ID.DungeonMetadatas[i];
			if ( DM.ParentDungeonID < 0 && DM.IsGroundLevel
			     && DM.ParentMissionTypeID < 0 ) { //we don't want a mission to use this
				return DM;
			}
		}
		if ( ShouldGenerateDungeonIfNotFound ) {//we should just create one if we haven't yet
			// If the interior already holds any dungeon, CreateSurfaceDungeon returns the first
			// one even though that dungeon did not match the test above.
			return this.CreateSurfaceDungeon( false, false );
		} else {
		    return null; //the caller has no obligations
		}
	}

	/// <summary>
	/// Returns the chunk ID a character spawns in: a GroundLevelActualWindshelter node if there is
	/// one, otherwise the first node. When SeedAtFurthestChunk is set, the last node overrides
	/// both. Returns -1 when no ground level exists and this process cannot make one.
	/// </summary>
	public int GetGroundLevelChunkIDToSpawnIn( bool SeedAtFurthestChunk, AbilityUseResult Result ) {
		DungeonMetadata GroundLevelDungeon = this.GetGroundLevelDungeon( Result.IsBeingGeneratedByThisProcess );
		if ( GroundLevelDungeon == null ) {
			if ( Result.IsBeingGeneratedByThisProcess ) {
				GroundLevelDungeon = this.CreateSurfaceDungeon( false, false );
				if ( GroundLevelDungeon == null ) { return -1; }
			} else {
				return -1;
			}
		}
		DungeonNode ChunkNode = GroundLevelDungeon.DungeonNodeList[0];
		for ( int i = 0; i < GroundLevelDungeon.DungeonNodeList.Count; i++ ) {
			if ( GroundLevelDungeon.DungeonNodeList[i].NodeType == DungeonNodeType.GroundLevelActualWindshelter ) {
				ChunkNode = GroundLevelDungeon.DungeonNodeList[i];
				break;
			}
		}
		if ( SeedAtFurthestChunk ) {
			ChunkNode = GroundLevelDungeon.DungeonNodeList[ GroundLevelDungeon.DungeonNodeList.Count-1 ];
		}
		if ( Result.IsBeingGeneratedByThisProcess ) {
			ChunkMetadata.CreateFromDungeonNodeIfNotExists( ChunkNode, this );
		}

		return ChunkNode.ChunkID;
	}

	/// <summary>
	/// Returns the chunk ID of the first node of the first matching ground-level dungeon, or -1. It
	/// never generates a dungeon; the flag only controls whether chunk metadata for that node is
	/// created.
	/// </summary>
	public int GetOutermostGroundLevelChunkID( bool ShouldGenerateDungeonIfNotFound ) {
		RegionInteriorData ID = this.GetInteriorData();
		if ( ID == null ) { return -1; }

		DungeonMetadata DM;
		for ( int i = 0; i < ID.DungeonMetadatas.Count; i++ ) {
			DM = ID.DungeonMetadatas[i];
			if ( DM.ParentDungeonID < 0 && DM.IsGroundLevel
			     && DM.ParentMissionTypeID < 0 ) { //we don't want a mission to use this
				if ( DM.DungeonNodeList.Count > 0 ) {
					DungeonNode node = DM.DungeonNodeList[0];
					if ( ShouldGenerateDungeonIfNotFound ) {//we want to create one NOW
						ChunkMetadata.CreateFromDungeonNodeIfNotExists( node, this );
					}
					return node.ChunkID;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// On the primary sim (no Result, or a Result generated here), the chunk's metadata must
	/// already exist or an exception is thrown. The chunk's first generation marks the region for
	/// saving, and the metadata is handed back in Result. On a client, the metadata and any region
	/// update sent by the primary sim are merged in instead.
	/// </summary>
	public void UpdateMetadataFor( Chunk Chunk, AbilityUseResult Result ) {
		ChunkMetadata Data;
		if ( Result == null || Result.IsBeingGeneratedByThisProcess ) {
			Data = this.FindMetadataForChunkID( Chunk.ChunkPrimaryKeyID );

			bool JustExploredNewSquare = false;
			if ( Data == null ) {
				throw new Exception( "Null chunk metadata!" );
			}
			if ( !Data.HasChunkEverBeenGenerated ) {
				Data.HasChunkEverBeenGenerated = true;
				JustExploredNewSquare = true;
			}
			if ( JustExploredNewSquare ) {
				this.MarkAsNeedingToBeSavedToDisk();
			}
			if ( Result != null ) {
				Result.RequestedChunkMetadata = Data;
			}
		} else {
			//in this context, we're taking in what the primary sim sent us
			Data = this.FindMetadataForChunkID( Chunk.ChunkPrimaryKeyID );
			if ( Data == null ) {
				this.GetInteriorData().ChunkMetadatas.Add( Result.RequestedChunkMetadata );
			} else {
				this.ReplaceMetadataForChunkIDIfItExists( Chunk.ChunkPrimaryKeyID, Result.RequestedChunkMetadata );
			}
			Region RegionData = Result.GetUpdatedRegionDataFor( this.RegionPrimaryKeyID );
			if ( RegionData != null ) {
				this.UpdateOwnDataFrom( RegionData, Result );
			}
		}
	}//UpdateMetadataFor

	/// <summary>
	/// Copies no fields. For each incoming location whose ID this region already knows, the cached
	/// location flags are marked for recalculation.
	/// </summary>
	public void UpdateOwnDataFrom( Region UpdatedRegionData, AbilityUseResult Result ) {
		if ( UpdatedRegionData.MacrogameLocations != null ) {
			MacrogameLocation ExistingLocation;
			MacrogameLocation IncomingLocation;
			int i = 0;
			while ( i < UpdatedRegionData.MacrogameLocations.Count ) {
				IncomingLocation = UpdatedRegionData.MacrogameLocations[i];
				ExistingLocation = this.GetMacrogameLocationByID( IncomingLocation.MacrogameLocationID );
				//don't just take macrogamelocations at face value if we don't know them; these are actively managed on the primary sim
				if ( ExistingLocation != null ) {
					this.MarkAsNeedingToRecalculateMacrogameLocationFlags();
				}
				i++;
			}
		}
	}

	/// <summary>
	/// Inserts five steps into Script at slots 0 to 4, ahead of any steps already there: tileset,
	/// interior generation, the OutdoorMap stamp, special objects, then goodies. Columns and rows
	/// come from the map style's enum name split on underscores, with part 1 as columns and part 2
	/// as rows, so a name shaped like Style_8_4 gives 8 columns and 4 rows. A style of None logs a
	/// message and adds nothing.
	/// </summary>
	public void AddUndergroundMapScript( DungeonNode Node, ChunkMetadata Metadata, ChunkPopulationScript Script ) {
		if ( this.TypeData.UndergroundMapStyle == InteriorGenerationStyle.None ) {
			Debug.Log("Null map style on region type " + this.TypeData.Type);
			return;
		}

		string[] name = this.TypeData.UndergroundMapStyle.ToString().Split('_');
		int NumberOfColumnsWanted = Convert.ToInt32(name[1]);
		int NumberOfRowsWanted = Convert.ToInt32(name[2]);

		Script.Rows = NumberOfRowsWanted;
		Script.Columns = NumberOfColumnsWanted;

		ChunkScriptStep_InvokeTilesetScript Tileset = new ChunkScriptStep_InvokeTilesetScript();
		Tileset.WillBeForUnderground = true;
		Script.Steps.Insert( 0, Tileset );

		int TopSolidPlatformPercentage = Metadata.CalculateCurrentTopSolidPlatformPercentageAmountForUndergroundsOnly( this );
		bool IsLinkToSubDungeon = Node.NodeType == DungeonNodeType.UndergroundLinkToSubDungeon;

		ChunkScriptStep_InteriorGeneration ChunkScriptStepInteriorGeneration = new ChunkScriptStep_InteriorGeneration();
		ChunkScriptStepInteriorGeneration.GenerationStyle = ChunkMetadata.CalculateInteriorGenerationStyle(Node, this);
		ChunkScriptStepInteriorGeneration.SetVariablesFromUnderground( NumberOfColumnsWanted, NumberOfRowsWanted, Node.SubChunks.Count, Node.IsExitChunk,
                                                                        TopSolidPlatformPercentage,
                                                                        IsLinkToSubDungeon, Game.Instance.DebugOutputOn );
		Script.Steps.Insert( 1, ChunkScriptStepInteriorGeneration );

		ChunkScriptStep_PlaceStamp PlaceStamp = new ChunkScriptStep_PlaceStamp();
		PlaceStamp.StampName = "OutdoorMap";
		PlaceStamp.StartsAtChunk00 = true;
		PlaceStamp.SizesChunkToSelf = true;
		Script.Steps.Insert( 2, PlaceStamp );

		Script.Steps.Insert( 3, new ChunkScriptStep_InsertAnySpecialObjects() );

		ChunkScriptStep_SeedGoodies SeedGoodies = new ChunkScriptStep_SeedGoodies();
		SeedGoodies.WillBeForUnderground = true;
		Script.Steps.Insert( 4, SeedGoodies );
	}//AddUndergroundMapScript

	/// <summary>
	/// MarkRegionAsNeedingToBeSavedToDisk and MarkAsNeedingToBeSavedToDisk set the same three
	/// flags: the game-wide region and world save flags, plus this region's interior flag.
	/// MarkInteriorAsNeedingToBeSavedToDisk sets only the last one, for changes confined to
	/// regioninterior.dat.
	/// </summary>
	public void MarkRegionAsNeedingToBeSavedToDisk() {
		Game.Instance.NeedToSaveRegionsToDisk = true;
		Game.Instance.NeedToSaveWorldToDisk = true;
		this.NeedsInteriorToBeSavedToDisk = true;
	}

	public void MarkInteriorAsNeedingToBeSavedToDisk() {
		this.NeedsInteriorToBeSavedToDisk = true;
	}

	public void MarkAsNeedingToBeSavedToDisk() {
		Game.Instance.NeedToSaveRegionsToDisk = true;
		Game.Instance.NeedToSaveWorldToDisk = true;
		this.NeedsInteriorToBeSavedToDisk = true;
	}

	#endregion

	/// <summary>
	/// World-unit bounds of every region tested by CalculateShouldDraw. They only grow and start at
	/// 0, so the origin is always inside them.
	/// </summary>
	public static int MinAllRegionsInWorldX = 0;
	public static int MinAllRegionsInWorldY = 0;
	public static int MaxAllRegionsInWorldX = 0;
	public static int MaxAllRegionsInWorldY = 0;

	/// <summary>
	/// Scratch lists shared by all regions for FillWorkingEntityDrawBag's ring walk. They are
	/// cleared at the start and end of that method, so it must not be re-entered or run on two
	/// threads at once.
	/// </summary>
	private static List<Region> workingRegionsToProcessNow = new List<Region>();
	private static List<Region> workingRegionsToProcessNext = new List<Region>();
	private static List<int> workingRegionIDsAlreadyProcessed = new List<int>();
	/// <summary>
	/// Output of FillWorkingEntityDrawBag, shared by every region. A caller must draw from it
	/// before anything refills it.
	/// </summary>
	public static ZenmevelRandomDrawBag<GameEntityType> workingEntityDrawBag = ZenmevelRandomDrawBag<GameEntityType>.Create();


	#region Non-Serialized Data Running on a Client, Done Either in the Sim or the Non-Sim

	/// <summary>
	/// The type data drives most rules here: terrain flags, dungeon ranges, allowed skies, images
	/// and seedable entity types.
	/// </summary>
	public RegionTypeData TypeData = null;
	public int WorldMapCoordinateX = 0;
	public int WorldMapCoordinateY = 0;
	public WeatherTypeData WeatherTypeData = null;
	public List<MacrogameLocation> MacrogameLocations = null;
	public SkyTypeData SkyTypeData = null;
	/// <summary>
	/// DistanceFromWindShelterNetworkSim stays -1 until computed. CalculateIsHavingWindEvent treats
	/// a negative value the same as a distance above 4.
	/// </summary>
	public int OldDistanceFromWindShelterNetworkSim = -1;
	public int DistanceFromWindShelterNetworkSim = -1;
	/// <summary>
	/// -1 means no non-secret mission has concluded here.
	/// </summary>
	public long WorldSecondOfLastNonSecretMissionConclusion = -1;

	/// <summary>
	/// Empty for a non-road. Otherwise it holds the N/S/E/W letters of neighbouring roads, or NSEW
	/// for an isolated road.
	/// </summary>
	public string RoadType = "";
	public bool HasBeenEnteredByHumanPlayer = false;
	/// <summary>
	/// ShouldDraw and the two HasDrawn flags are per-frame state. CalculateShouldDraw resets them
	/// and the render methods set them.
	/// </summary>
	public bool ShouldDraw = false;
	public bool HasDrawnWindstorm = false;
	public bool HasDrawnBackground = false;
	public int MinX = 0;
	public int MaxX = 0;
	public int MinY = 0;
	public int MaxY = 0;
	/// <summary>
	/// RenderOverlay shows labels while this is at least 0.
	/// </summary>
	public int DistanceFromLocalCharacterNonSim = 0;

	/// <summary>
	/// Neighbour links filled by CalculateAdjacentRegions and read by rendering, the canoe checks
	/// and the draw-bag walk. Each is null where no region exists.
	/// </summary>
	public Region RegionToNorth = null;
	public Region RegionToSouth = null;
	public Region RegionToEast = null;
	public Region RegionToWest = null;
	/// <summary>
	/// Region count seen at the last CalculateAdjacentRegions run; that method reruns only when the
	/// world's count differs.
	/// </summary>
	private int lastRegionCountAtCalculateAdjacentRegions = 0;

	public bool IsTileBlockedToCanoesNonSim = false;
	/// <summary>
	/// Wind state read by GetIsHavingWindEvent; it is recomputed while the flag below is set.
	/// </summary>
	private bool isHavingWindEvent = false;
	private bool needsToRecalculateIsHavingWindEvent = true;

	/// <summary>
	/// Scratch list for RenderOverlay's per-type member counts, cleared before and after each use.
	/// </summary>
	private List<Pair<GameEntity,int>> workingGameEntityTypeCounts = new List<Pair<GameEntity,int>>();

	public GameImage RoadTypeImage = null;

	/// <summary>
	/// Lazy: the basic-shelter search runs only when the re-evaluate flag is set, which
	/// AddMacrogameLocation and MarkAsNeedingToRecalculateMacrogameLocationFlags both do.
	/// </summary>
	public bool GetHasBasicShelter() {
		if ( this.needsToReEvaluate_HasBasicShelter ) {
			this.stored_HasBasicShelter = ( this.FindBasicShelterMacrogameLocation() != null );
			this.needsToReEvaluate_HasBasicShelter = false;
		}
		return this.stored_HasBasicShelter;
	}
	private bool stored_HasBasicShelter = false;
	private bool needsToReEvaluate_HasBasicShelter = true;

	/// <summary>
	/// True if any location has a resident NPC whose type is a guardian stone, or a pending request
	/// for a hearth or non-hearth guardian stone, so a stone counts before it is spawned. Cached
	/// the same way as GetHasBasicShelter.
	/// </summary>
	public bool GetHasAnyGuardian() {
		if ( this.needsToReEvaluate_HasAnyGuardian ) {
			this.stored_HasAnyGuardian = false;

			if ( this.MacrogameLocations != null ) {
				MacrogameLocation TempLocation;
				NPCStateDescriptor TempDescriptor;
				MacrogameRequestForEntityGeneration TempRequest;
				for ( int i = 0; i < this.MacrogameLocations.Count; i++ ) {
					TempLocation = this.MacrogameLocations[i];
					if ( TempLocation.ResidentNPCIDs != null ) {
						for ( int j = 0; j < TempLocation.ResidentNPCIDs.Count; j++ ) {
							TempDescriptor = World.Instance.FindDescriptorForNPC( TempLocation.ResidentNPCIDs[j] );
							// Residents whose descriptor or entity cannot be found are skipped
							// rather than counted.
							if ( TempDescriptor == null || TempDescriptor.Entity == null ) { continue; }
							if ( !TempDescriptor.Entity.TypeData.ActorSubData.IsGuardianStone ) { continue; }
							this.stored_HasAnyGuardian = true;
							break;
						}
						if ( this.stored_HasAnyGuardian ) { break; }
					}
					if ( TempLocation.RequestedEntities != null ) {
						for ( int j = 0; j < TempLocation.RequestedEntities.Count; j++ ) {
							TempRequest = TempLocation.RequestedEntities[j];
							if ( TempRequest.Type != MacrogameRequestForEntityGenerationType.HearthGuardianStone
							     && TempRequest.Type != MacrogameRequestForEntityGenerationType.NonHearthGuardianStone ) { continue; }
							this.stored_HasAnyGuardian = true;
							break;
						}
						if ( this.stored_HasAnyGuardian ) { break; }
					}
				}
			}

			this.needsToReEvaluate_HasAnyGuardian = false;
		}
		return this.stored_HasAnyGuardian;
	}
	private bool stored_HasAnyGuardian = false;
	private bool needsToReEvaluate_HasAnyGuardian = true;

	/// <summary>
	/// Same scan as GetHasAnyGuardian, narrowed to residents of type GreenJadeGuardianStone and to
	/// hearth-stone requests.
	/// </summary>
	public bool GetHasHearthGuardian() {
		if ( this.needsToReEvaluate_HasHearthGuardian ) {
			this.stored_HasHearthGuardian = false;

			if ( this.MacrogameLocations != null ) {
				MacrogameLocation TempLocation;
				NPCStateDescriptor TempDescriptor;
				MacrogameRequestForEntityGeneration TempRequest;
				for ( int i = 0; i < this.MacrogameLocations.Count; i++ ) {
					TempLocation = this.MacrogameLocations[i];
					if ( TempLocation.ResidentNPCIDs != null ) {
						for ( int j = 0; j < TempLocation.ResidentNPCIDs.Count; j++ ) {
							TempDescriptor = World.Instance.FindDescriptorForNPC( TempLocation.ResidentNPCIDs[j] );
							if ( TempDescriptor == null || TempDescriptor.Entity == null ) { continue; }
							if ( TempDescriptor.Entity.TypeData.Type != GameEntityType.GreenJadeGuardianStone ) { continue; }
							this.stored_HasHearthGuardian = true;
							break;
						}
						if ( this.stored_HasHearthGuardian ) { break; }
					}
					if ( TempLocation.RequestedEntities != null ) {
						for ( int j = 0; j < TempLocation.RequestedEntities.Count; j++ ) {
							TempRequest = TempLocation.RequestedEntities[j];
							if ( TempRequest.Type != MacrogameRequestForEntityGenerationType.HearthGuardianStone ) { continue; }
							this.stored_HasHearthGuardian = true;
							break;
						}
						if ( this.stored_HasHearthGuardian ) { break; }
					}
				}
			}

			this.needsToReEvaluate_HasHearthGuardian = false;
		}
		return this.stored_HasHearthGuardian;
	}
	private bool stored_HasHearthGuardian = false;
	private bool needsToReEvaluate_HasHearthGuardian = true;

	public MacrogameLocation GetSettlementContainingEntityOrNull( long EntityID ) {
		MacrogameLocation Outpost = this.GetSettlement();
		if ( Outpost == null ) { return null; }
		if ( !Outpost.ContainsResidentNPCID( EntityID ) ) { return null; }
		return Outpost;
	}

	/// <summary>
	/// Unlike GetHasSettlement, this matches on HumanSiteType alone without checking the location
	/// type, and it returns the first match.
	/// </summary>
	public MacrogameLocation GetSettlement() {
		if ( this.MacrogameLocations == null ) { return null; }

		MacrogameLocation MLocation;
		for ( int i = 0; i < this.MacrogameLocations.Count; i++ ) {
			MLocation = this.MacrogameLocations[i];
			if ( MLocation.HumanSiteType != HumanSiteType.Settlement ) { continue; }
			return MLocation;
		}

		return null;
	}

	/// <summary>
	/// Setting true is ignored for a region that a human has entered and that has a settlement.
	/// Clearing always works.
	/// </summary>
	public bool BlockedByVortex {
		get {
			return this.blockedByVortex;
		}
		set {
			if ( this.blockedByVortex == value ) { return; }
			if ( value ) {
				//a visited region with a settlement is never blocked
				if ( this.HasBeenEnteredByHumanPlayer && this.GetSettlement() != null ) {
					return;
				}
				this.blockedByVortex = true;
			} else {
				this.blockedByVortex = false;
			}
		}
	}
	private bool blockedByVortex = false;

	/// <summary>
	/// Scans the continent's mission list for the first mission placed in this region whose
	/// creation type is below SecretGeneral.
	/// </summary>
	public Mission GetAvailableNonSecretMission() {
		if ( this.SuperRegion == null || this.SuperRegion.Continent == null || this.SuperRegion.Continent.AvailableMissions == null ) { return null; }
		Mission Mission;
		for ( int i = 0; i < this.SuperRegion.Continent.AvailableMissions.Count; i++ ) {
			Mission = this.SuperRegion.Continent.AvailableMissions[i];
			if ( Mission.RegionID != this.RegionPrimaryKeyID ) { continue; }
			// Creation types at or above SecretGeneral are secret and never shown as the region's
			// available mission.
			if ( Mission.CreationType >= MissionCreationType.SecretGeneral ) { continue; }
			return Mission;
		}
		return null;
	}

	#region Window on Dungeon Metadata

	/// <summary>
	/// Lays out dungeon boxes for a map view. Each drawable dungeon starts at 15 by 15; the
	/// region's own ground level is widened to 150 and a mission's ground level to 60. The first
	/// dungeon is positioned at the origin, then each root mission dungeon (mission ID set, no
	/// parent) is placed to its right. For example, a first dungeon at X 0 with width 150 puts the
	/// next one at offset 154.
	/// </summary>
	public void CalculateDrawData() {
		RegionInteriorData RegionData = this.GetInteriorData();
		// Dungeon 0 is the anchor below, so an empty list returns early.
		if ( RegionData.DungeonMetadatas.Count <= 0 ) { return; }

		DungeonMetadata DM;
		for ( int i = 0; i < RegionData.DungeonMetadatas.Count; i++ ) {
			DM = RegionData.DungeonMetadatas[i];
			if ( !DM.ShouldBeDrawn ) { continue; }
			DM.DrawWidth = 15;
			DM.DrawHeight = 15;
			if ( DM.IsGroundLevel ) {
				if ( DM.ParentMissionTypeID < 0 ) {
					DM.DrawWidth *= 10;
				} else {
					DM.DrawWidth *= 4;
				}
			}
		}
		DungeonMetadata DMFirst = RegionData.DungeonMetadatas[0];

		DMFirst.CalculateWidthAndHeight( this );
		DMFirst.CalculatePositionRelativeToParent( this, 0, 0 );
		int OffsetXForNonAttached = DMFirst.DrawX + DMFirst.DrawWidth + 2 + 2;
		for ( int i = 0; i < RegionData.DungeonMetadatas.Count; i++ ) {
			DMFirst = RegionData.DungeonMetadatas[i];
			if ( DMFirst.ParentMissionID < 0 || DMFirst.ParentDungeonID >= 0 ) { continue; }
			if ( !DMFirst.ShouldBeDrawn ) { continue; }
			DMFirst.CalculateWidthAndHeight( this );
			DMFirst.CalculatePositionRelativeToParent( this, OffsetXForNonAttached, 0 );
			OffsetXForNonAttached += DMFirst.DrawX + DMFirst.DrawWidth + 2 + 2;
		}
	}
	#endregion


	#endregion

	/// <summary>
	/// Clears every cached location answer and forces re-evaluation on the next read. The
	/// wind-event flag is not touched.
	/// </summary>
	public void MarkAsNeedingToRecalculateMacrogameLocationFlags() {
		this.stored_HasUsableWindShelter = false;
		this.needsToReEvaluate_HasUsableWindShelter = true;
		this.stored_HasBasicShelter = false;
		this.needsToReEvaluate_HasBasicShelter = true;
		this.stored_HasAnyGuardian = false;
		this.needsToReEvaluate_HasAnyGuardian = true;
		this.stored_HasHearthGuardian = false;
		this.needsToReEvaluate_HasHearthGuardian = true;
	}

	/// <summary>
	/// Walks the world's NPC list for the first NPC here that is an actor able to be an NPC, is not
	/// a resident of this region's settlement and is not tied to a player account.
	/// </summary>
	public NPCStateDescriptor GetRescuableNPCOrNull() {
		MacrogameLocation Settlement = this.GetSettlement();
		NPCStateDescriptor NPC;
		for ( int i = 0; i < World.Instance.NPCStateDescriptors.Count; i++ ) {
			NPC = World.Instance.NPCStateDescriptors[i];
			if ( NPC.RegionID != this.RegionPrimaryKeyID ) { continue; }
			if ( NPC.Entity.TypeData.Category != GameEntityCategory.Actor || !NPC.Entity.TypeData.ActorSubData.GetCanBeNPC(true, true) ) { continue; }
			if ( Settlement != null && Settlement.ContainsResidentNPCID( NPC.Entity.PrimaryKeyID ) ) { continue; } //we don't want settlers, we want strangers
			if ( NPC.Entity.GetAssociatedPlayerAccount() != null ) { continue; } //we don't want OTHER players
			return NPC;
		}
		return null;
	}

	/// <summary>
	/// Returns the first unit in this region that is guarding and is neither an overlord nor a
	/// lieutenant unit. RenderOverlay uses it to mark unsecured resource icons.
	/// </summary>
	public TacticalUnit GetResourceDenyingTacticalUnitOrNull() {
		TacticalUnit Unit;
		for ( int i = 0; i < World.Instance.TacticalUnits.Count; i++ ) {
			Unit = World.Instance.TacticalUnits[i];
			if ( Unit.RegionID != this.RegionPrimaryKeyID ) { continue; }
			if ( Unit.WorldStatus != TacticalUnitWorldStatus.Guarding ) { continue; }
			if ( Unit.IsEvilOverlordUnit || Unit.IsEvilLieutenantUnit ) { continue; }
			return Unit;
		}
		return null;
	}

	public bool GetIsEligibleForNPCScoutingFromRegionID( int OtherRegionID ) {
		if ( this.RegionPrimaryKeyID == OtherRegionID ) { return true; }
		//now, are we adjacent to it?
		ZenmevelPoint Adjacency;
		Region FoundRegion;
		// Index 1 holds the offsets at distance 1. This returns true when a neighbouring region
		// has the requested ID.
		List<ZenmevelPoint> FourDistance = Configuration.FourCardinalAdjacencyArrays[1];
		for ( int i = 0; i < FourDistance.Count; i++ ) {
			Adjacency = FourDistance[i];
			FoundRegion = World.Instance.FindRegionAtWorldMapLocation( this.WorldMapCoordinateX + Adjacency.X, this.WorldMapCoordinateY + Adjacency.Y );
			if ( FoundRegion == null ) { continue; }
			if ( FoundRegion.RegionPrimaryKeyID != OtherRegionID ) { continue; }
			return true;
		}
		return false;
	}

	public bool GetHasFriendlyNPCs() {
		return World.Instance.RegionsWithFriendlyNPCs.Contains( this );
	}

	public void RecalcualteIsTileBlockedToCanoesNonSim() {
		this.IsTileBlockedToCanoesNonSim = GetIsTileBlockedToCanoesCalculated();
	}

	/// <summary>
	/// Only ocean can be turbulent. It is blocked unless it, or one of its four neighbours, makes
	/// ocean enterable by canoe.
	/// </summary>
	public bool GetIsTileBlockedToCanoesCalculated() {
		if ( this.TypeData.Type == RegionType.Ocean ) {
			if ( this.GetMakesAdjacentOceanEnterableInCanoe() ) { return false; } //early out!
			// Neighbour links must be current before the pseudo-index loop reads them.
			this.CalculateAdjacentRegions();
			for ( int i = 0; i < ADJACENT_REGIONS_LENGTH; i++ ) {
				Region AdjacentRegion = this.GetAdjacentRegionByPsuedoIndex( i );
				if ( AdjacentRegion == null ) { continue; }
				if ( AdjacentRegion.GetMakesAdjacentOceanEnterableInCanoe() ) { return false; }
			}

			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Checks run in a fixed order: immunity to hostile terrain, the (0,0) cell, a vortex block,
	/// then player-only rules. A non-player entity is therefore stopped only by a vortex.
	/// </summary>
	public bool GetCanBeEnteredBy( GameEntity Entity ) {
		if ( Entity.TypeData.IsImmuneToHostileTerrain ) { return true; }
		if ( this.WorldMapCoordinateX == 0 && this.WorldMapCoordinateY == 0 ) { return true; } //always allow it through at 0,0
		if ( this.BlockedByVortex ) { return false; }
		if ( Entity.PlayerCharacterInstanceSubData == null ) {
			return true;
		}
		// A player in Normal status is blocked only by turbulent ocean. In a deep-sea ship, only
		// Ocean and DeepSeaPort can be entered. Any other status passes.
		switch ( Entity.PlayerCharacterInstanceSubData.WorldMapStatus ) {
			case PlayerWorldMapStatus.Normal: {
				if ( this.GetIsTileBlockedToCanoesCalculated() ) { return false; }
				break;
			}
			case PlayerWorldMapStatus.InDeepSeaShip: {
				switch( this.TypeData.Type ) {
					case RegionType.Ocean:
					case RegionType.DeepSeaPort:
						break;
					case RegionType.OceanShallows:
					default:
						return false; //we can't enter anywhere BUT ocean or deepsea port
				}
				break;
			}
		}

		return true;
	}

	/// <summary>
	/// A land region without a wind event makes neighbouring ocean enterable. Any region, water
	/// included, does so if it has an ocean buoy.
	/// </summary>
	public bool GetMakesAdjacentOceanEnterableInCanoe() {
		switch ( this.TypeData.Type ) {
			case RegionType.Ocean:
			case RegionType.OceanShallows:
			case RegionType.DeepSeaPort:
				break;
			default:
				if ( !this.GetIsHavingWindEvent() ) { return true; }
				break;
		}
		if ( GetHasMacrogameLocationType( MacrogameLocationType.OceanBuoy ) ) { return true; }
		return false;
	}

	/// <summary>
	/// Indices 0 to 3 run clockwise from north, matching ADJACENT_REGIONS_LENGTH; any other index
	/// returns null.
	/// </summary>
	public Region GetAdjacentRegionByPsuedoIndex( int PsuedoIndex ) {
		switch ( PsuedoIndex ) {
			case 0: return this.RegionToNorth;
			case 1: return this.RegionToEast;
			case 2: return this.RegionToSouth;
			case 3: return this.RegionToWest;
			default: return null;
		}
	}

	/// <summary>
	/// The first interior received is adopted as the object itself; later ones are merged into that
	/// object with OverwriteWithDataFrom. Dungeon post-processing then runs on every dungeon each
	/// time.
	/// </summary>
	public void UpdateInteriorDataFrom( RegionInteriorData RegionInteriorData ) {
		if ( RegionInteriorData == null ) { return; }
		if ( this.interiorData == null ) {
			this.interiorData = RegionInteriorData;
		} else {
			this.interiorData.OverwriteWithDataFrom( RegionInteriorData );
		}

		//finish setting these structures up
		for ( int i = 0; i < this.interiorData.DungeonMetadatas.Count; i++ ) {
			this.interiorData.DungeonMetadatas[i].ProcessAfterDeserializationLogic( this );
		}
	}//UpdateInteriorDataFrom

	/// <summary>
	/// Both sides call this for the same request. The primary sim loads its interior and attaches
	/// it to Result, while a client takes the attached interior from Result.
	/// </summary>
	public void EnsureInteriorDataIsAvailableToProcess( AbilityUseResult Result ) {
		if ( World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess() ) {
			Result.RequestedRegionInteriorData = this.GetInteriorData();
		} else {
			this.UpdateInteriorDataFrom( Result.RequestedRegionInteriorData );
		}
	}

	public bool GetDoesThisProcessHaveInteriorDataForThisRegion() {
		return this.interiorData != null;
	}

	/// <summary>
	/// Scouts nodes within distance 2 of the given node and flags the interior for saving only when
	/// MarkAsScoutedOutToDistance returns true. A process without interior data does nothing.
	/// </summary>
	public void ScoutFromChunk( DungeonNode DungeonNode, AbilityUseResult Result ) {
		if ( this.interiorData == null ) { return; }
		if ( DungeonNode == null ) { return; }
		if ( DungeonNode.MarkAsScoutedOutToDistance( 2 ) ) {
			this.MarkInteriorAsNeedingToBeSavedToDisk();
		}
	}

	/// <summary>
	/// Moves the region, flags it for saving and rebuilds its world rectangle.
	/// </summary>
	public void ChangeWorldMapCoordinate( int NewX, int NewY ) {
		this.WorldMapCoordinateX = NewX;
		this.WorldMapCoordinateY = NewY;
		this.MarkAsNeedingToBeSavedToDisk();
		this.FinalizeRegionInitialization();
	}

	public MacrogameEnvironmentalThreat GetMacrogameEnvironmentalThreatBasedHere() {
		if ( this.SuperRegion == null || this.SuperRegion.Continent == null ) { return null; }
		return this.SuperRegion.Continent.GetEnvironmentalThreatAt( this.WorldMapCoordinateX, this.WorldMapCoordinateY );
	}

	/// <summary>
	/// Fills the shared workingEntityDrawBag with entity types eligible for the given context,
	/// weighted by ring distance. Normal migration walks outward ring by ring from this region
	/// across non-immune neighbours. Other migration types put same-continent regions, filtered by
	/// time period, into ring 0 and do not spread. The ring count is ContinentTier - 2, with a
	/// minimum of 1.
	/// </summary>
	public void FillWorkingEntityDrawBag( int ContinentTier, int ChunkTier, bool IsForSurface, bool IsForUnderground, bool IsForInterior, BossType ForBossTypeIfAny, MigrationType MigrationType, MissionTypeData MissionTypeData ) {
		workingRegionsToProcessNow.Clear();
		workingRegionsToProcessNext.Clear();
		workingRegionIDsAlreadyProcessed.Clear();
		workingEntityDrawBag.Clear();

		if ( MigrationType != global::MigrationType.Normal ) {
			int ContinentID = this.SuperRegion.ContinentID;
			for ( int i = 0; i < World.Instance.AllRegions.Count; i++ ) {
				Region OtherRegion = World.Instance.AllRegions[i];
				if ( OtherRegion.SuperRegion.ContinentID != ContinentID ) { continue; }
				if ( MigrationType == global::MigrationType.SeedFromRegionTypesOnContinentThatIsNotFromTheLocalTimePeriod
				     && OtherRegion.TypeData.FromTimePeriod == this.TypeData.FromTimePeriod ) { continue; }
				if ( MigrationType == global::MigrationType.SeedFromRegionTypeOnContinentThatIsFromTheLocalTimePeriod
				     && OtherRegion.TypeData.FromTimePeriod != this.TypeData.FromTimePeriod ) { continue; }
				workingRegionsToProcessNow.Add( OtherRegion );
			}
			// If the filter leaves no regions, the region itself is used instead.
			if ( workingRegionsToProcessNow.Count <= 0 ) {
				workingRegionsToProcessNow.Add( this );
			}
		} else {
			workingRegionsToProcessNow.Add( this );
		}

		// For example, tier 5 gives 3 rings, and tier 3 or lower gives 1.
		int RingsToProcess = ContinentTier - 2;
		if ( RingsToProcess < 1 ) { RingsToProcess = 1; }

		for ( int Ring = 0; Ring < RingsToProcess; Ring++ ) {
			for ( int r = 0; r < workingRegionsToProcessNow.Count; r++ ) {
				Region RegionToProcess = workingRegionsToProcessNow[r];
				RegionToProcess.CalculateAdjacentRegions();
				workingRegionIDsAlreadyProcessed.Add( RegionToProcess.RegionPrimaryKeyID );
				// A migration-immune region other than this one is marked processed but neither
				// spreads nor contributes entities.
				if ( RegionToProcess.RegionPrimaryKeyID != this.RegionPrimaryKeyID && RegionToProcess.TypeData.IsImmuneToMigration ) { continue; }

				if ( !RegionToProcess.TypeData.IsImmuneToMigration && MigrationType == global::MigrationType.Normal ) {
					//spread outward to the neighbors for the next ring
					if ( RegionToProcess.RegionToEast != null && !workingRegionsToProcessNext.Contains( RegionToProcess.RegionToEast )
					     && !workingRegionIDsAlreadyProcessed.Contains( RegionToProcess.RegionToEast.RegionPrimaryKeyID ) ) {
						workingRegionsToProcessNext.Add( RegionToProcess.RegionToEast );
					}
					if ( RegionToProcess.RegionToNorth != null && !workingRegionsToProcessNext.Contains( RegionToProcess.RegionToNorth )
					     && !workingRegionIDsAlreadyProcessed.Contains( RegionToProcess.RegionToNorth.RegionPrimaryKeyID ) ) {
						workingRegionsToProcessNext.Add( RegionToProcess.RegionToNorth );
					}
					if ( RegionToProcess.RegionToSouth != null && !workingRegionsToProcessNext.Contains( RegionToProcess.RegionToSouth )
					     && !workingRegionIDsAlreadyProcessed.Contains( RegionToProcess.RegionToSouth.RegionPrimaryKeyID ) ) {
						workingRegionsToProcessNext.Add( RegionToProcess.RegionToSouth );
					}
					if ( RegionToProcess.RegionToWest != null && !workingRegionsToProcessNext.Contains( RegionToProcess.RegionToWest )
					     && !workingRegionIDsAlreadyProcessed.Contains( RegionToProcess.RegionToWest.RegionPrimaryKeyID ) ) {
						workingRegionsToProcessNext.Add( RegionToProcess.RegionToWest );
					}
				}

				for ( int c = 0; c < RegionToProcess.TypeData.GameEntityTypesThatMayBeSeededHere.Count; c++ ) {
					GameEntityTypeData EntityTypeData = GameEntityTypeData.Lookup[(int)RegionToProcess.TypeData.GameEntityTypesThatMayBeSeededHere[c]];
					// An entity type already in the bag from a nearer ring keeps its earlier
					// weight.
					if ( workingEntityDrawBag.GetHasItem( EntityTypeData.Type ) ) { continue; }
					if ( !EntityTypeData.GetIsEligibleForSpawningAsMonsterOrMinion( IsForSurface, IsForUnderground, IsForInterior, ForBossTypeIfAny, MissionTypeData ) ) { continue; }

					//the closer the ring, the more likely the entity
					int Weight;
					// Ring 0 has weight 4, and later rings are weighted by how many rings remain;
					// with 3 rings, ring 1 has weight 3 and ring 2 has weight 2. The weight
					// multiplies the type's RelativeChanceOfBeingSeeded.
					if ( Ring == 0 ) {
						Weight = 4;
					} else {
						switch ( RingsToProcess - Ring ) {
							case 0: Weight = 1; break;
							case 1: Weight = 2; break;
							case 2: Weight = 3; break;
							default: Weight = 4; break;
						}
					}
					workingEntityDrawBag.AddItem( EntityTypeData.GetEffectiveEntityTypeToSeed( ChunkTier ), EntityTypeData.ActorSubData.RelativeChanceOfBeingSeeded * Weight );
				}
			}

			// The next ring becomes current, and the old list is emptied and reused for the ring
			// after it.
			List<Region> Swap = workingRegionsToProcessNow;
			workingRegionsToProcessNow = workingRegionsToProcessNext;
			workingRegionsToProcessNext = Swap;
			workingRegionsToProcessNext.Clear();
		}

		workingRegionsToProcessNow.Clear();
		workingRegionsToProcessNext.Clear();
		workingRegionIDsAlreadyProcessed.Clear();
	}

	/// <summary>
	/// Returns 0 if a mission may be generated now, otherwise the number of seconds to wait (9999 if not at all)
	/// </summary>
	public int GetMayGenerateAMissionNow( bool IgnoreCooldownTimeBetweenMissions, MissionCreationType CreationType, bool CanOnlyCreateOneSecretMissionEverHere, int ChunkIDIfForSecretMission ) {
		// Creation types at or above SecretGeneral count as secret. A non-secret request in a
		// region that already shows a mission gets 9999.
		bool IsSecret = CreationType >= MissionCreationType.SecretGeneral;
		if ( !IsSecret && this.GetAvailableNonSecretMission() != null ) { return 9999; }

		if ( !IgnoreCooldownTimeBetweenMissions ) {
			long WorldSecondOfLastConclusion;
			if ( IsSecret ) {
				// Secret missions track the last conclusion per chunk on the continent. A stored 0
				// means none and becomes -1, and a one-time secret site returns 9999 once any
				// conclusion exists.
				WorldSecondOfLastConclusion = this.SuperRegion.Continent.WorldSecondOfLastSecretMissionConclusionByChunkID.GetItemForKey( ChunkIDIfForSecretMission );
				if ( WorldSecondOfLastConclusion == 0 ) { WorldSecondOfLastConclusion = -1; }
				if ( CanOnlyCreateOneSecretMissionEverHere && WorldSecondOfLastConclusion > 0 ) { return 9999; }
			} else {
				WorldSecondOfLastConclusion = this.WorldSecondOfLastNonSecretMissionConclusion;
			}
			if ( WorldSecondOfLastConclusion >= 0 ) {
				// The cooldown is 8400 world seconds from the last conclusion. For example, a
				// conclusion at 1000 with the clock at 5000 returns 4400, and from 9400 on it
				// returns 0.
				long SecondsRemaining = 8400 - ( World.Instance.WorldSecondForDateTimePurposes - WorldSecondOfLastConclusion );
				if ( SecondsRemaining > 0 ) { return (int)SecondsRemaining; }
			}
		}
		return 0;
	}

	public bool GetHasAnyMacrogameLocations() {
		if ( this.MacrogameLocations == null ) { return false; }
		return this.MacrogameLocations.Count > 0;
	}

	/// <summary>
	/// Runs only when the world's region count differs from the last run, and fills only the links
	/// that are still null, so existing links are kept.
	/// </summary>
	public void CalculateAdjacentRegions() {
		if ( World.Instance.AllRegions.Count == this.lastRegionCountAtCalculateAdjacentRegions ) { return; }
		this.lastRegionCountAtCalculateAdjacentRegions = World.Instance.AllRegions.Count;
		if ( this.RegionToNorth == null ) { this.RegionToNorth = World.Instance.FindRegionAtWorldMapLocation( this.WorldMapCoordinateX, this.WorldMapCoordinateY - 1 ); }
		if ( this.RegionToSouth == null ) { this.RegionToSouth = World.Instance.FindRegionAtWorldMapLocation( this.WorldMapCoordinateX, this.WorldMapCoordinateY + 1 ); }
		if ( this.RegionToEast == null ) { this.RegionToEast = World.Instance.FindRegionAtWorldMapLocation( this.WorldMapCoordinateX + 1, this.WorldMapCoordinateY ); }
		if ( this.RegionToWest == null ) { this.RegionToWest = World.Instance.FindRegionAtWorldMapLocation( this.WorldMapCoordinateX - 1, this.WorldMapCoordinateY ); }
	}

	/// <summary>
	/// Each map cell spans 64 world units. For example, cell (3,-2) covers X from 192 to 256 and Y
	/// from -128 to -64.
	/// </summary>
	public void FinalizeRegionInitialization() {
		this.RegionRectangleInWorldCoordinates = ZenmevelRectangle.Create( this.WorldMapCoordinateX * 64, this.WorldMapCoordinateY * 64,
			64, 64 );
	}

	/// <summary>
	/// Starts this region's draw for the frame: resets the per-frame flags, widens the static world
	/// bounds, and returns true only if the region intersects the viewport and its background image
	/// is loaded. An unloaded background is queued for loading once, and the region is skipped
	/// until it arrives.
	/// </summary>
	public bool CalculateShouldDraw( ZenmevelRectangle ViewportRectangleInWorldCoordinates ) {
		this.ShouldDraw = false;
		this.HasDrawnBackground = false;
		this.HasDrawnWindstorm = false;
		if ( this.RegionRectangleInWorldCoordinates.X < MinAllRegionsInWorldX ) {
			MinAllRegionsInWorldX = this.RegionRectangleInWorldCoordinates.X;
		}
		if ( this.RegionRectangleInWorldCoordinates.X > MaxAllRegionsInWorldX ) {
			MaxAllRegionsInWorldX = this.RegionRectangleInWorldCoordinates.X;
		}
		if ( this.RegionRectangleInWorldCoordinates.Y < MinAllRegionsInWorldY ) {
			MinAllRegionsInWorldY = this.RegionRectangleInWorldCoordinates.Y;
		}
		if ( this.RegionRectangleInWorldCoordinates.Y > MaxAllRegionsInWorldY ) {
			MaxAllRegionsInWorldY = this.RegionRectangleInWorldCoordinates.Y;
		}

		// The bounds are updated before culling, so off-screen regions still extend them.
		if ( !ViewportRectangleInWorldCoordinates.IntersectsWith( this.RegionRectangleInWorldCoordinates ) ) {
			return false;
		}

		GameImage TestBackground = this.TypeData.WorldMapBackground;
		if ( TestBackground != null && TestBackground.Texture == null ) {
			if ( !TestBackground.IsCurrentlyLoading ) {
				TestBackground.QueueForLoading();
			}
			return false;
		}
		this.CalculateAdjacentRegions();
		this.ShouldDraw = true;
		return true;
	}

	/// <summary>
	/// Draws the background, middle and overlay layers for a block of matching regions with one
	/// call per layer. It first extends east while the next region has the same three images and is
	/// not yet drawn, marking each one drawn. It then adds rows to the south only while each full
	/// row matches the first row's width. For example, this region plus two to the east gives width
	/// 3, and a matching row of 3 below makes height 2.
	/// </summary>
	public void RenderBackground( UnityRenderer R, ZenmevelRectangle ViewportRectangleInWorldCoordinates ) {
		if ( !this.ShouldDraw || this.HasDrawnBackground ) { return; }

		int MergeXWithAdditional = 1;
		int MergeYWithAdditional = 1;
		GameImage ImageToDraw = this.TypeData.WorldMapBackground;
		Region SectorFollowingToMerge = this;
		while ( SectorFollowingToMerge.RegionToEast != null
		        && SectorFollowingToMerge.RegionToEast.TypeData.WorldMapBackground == ImageToDraw
			    && !SectorFollowingToMerge.RegionToEast.HasDrawnBackground
			    && this.TypeData.MiddlelayImage == SectorFollowingToMerge.RegionToEast.TypeData.MiddlelayImage
		        && this.TypeData.OverlayImage == SectorFollowingToMerge.RegionToEast.TypeData.OverlayImage ) {
			MergeXWithAdditional++;
			SectorFollowingToMerge.RegionToEast.HasDrawnBackground = true;
			SectorFollowingToMerge = SectorFollowingToMerge.RegionToEast;
		}
		Region SectorBelowToCheck = this.RegionToSouth;
		while ( SectorBelowToCheck != null && SectorBelowToCheck.TypeData.WorldMapBackground == ImageToDraw
		            && !SectorBelowToCheck.HasDrawnBackground
		            && this.TypeData.MiddlelayImage == SectorBelowToCheck.TypeData.MiddlelayImage
		            && this.TypeData.OverlayImage == SectorBelowToCheck.TypeData.OverlayImage ) {
			int MergeRow = 1;
			SectorFollowingToMerge = SectorBelowToCheck;
			while ( SectorFollowingToMerge.RegionToEast != null && SectorFollowingToMerge.RegionToEast.TypeData.WorldMapBackground == ImageToDraw
			        && !SectorFollowingToMerge.RegionToEast.HasDrawnBackground && MergeRow < MergeXWithAdditional
				    && this.TypeData.MiddlelayImage == SectorFollowingToMerge.RegionToEast.TypeData.MiddlelayImage
				    && this.TypeData.OverlayImage == SectorFollowingToMerge.RegionToEast.TypeData.OverlayImage ) {
				MergeRow++;
				SectorFollowingToMerge = SectorFollowingToMerge.RegionToEast;
			}
			// A shorter row ends the block; that row stays undrawn and will draw itself.
			if ( MergeRow != MergeXWithAdditional ) {
				break;
			}
			MergeRow = 1;
			SectorFollowingToMerge = SectorBelowToCheck;
			// Marks exactly MergeXWithAdditional regions of the accepted row as drawn, starting
			// from its west end.
			while ( MergeRow <= MergeXWithAdditional ) {
				MergeRow++;
				SectorFollowingToMerge.HasDrawnBackground = true;
				SectorFollowingToMerge = SectorFollowingToMerge.RegionToEast;
			}

			MergeYWithAdditional++;
			SectorBelowToCheck = SectorBelowToCheck.RegionToSouth;
		}

		ZenmevelRectangle DrawRegionsFromThisRectangle = ZenmevelRectangle.Create(
			this.RegionRectangleInWorldCoordinates.X - ViewportRectangleInWorldCoordinates.X,
			this.RegionRectangleInWorldCoordinates.Y - ViewportRectangleInWorldCoordinates.Y,
			this.RegionRectangleInWorldCoordinates.Width * MergeXWithAdditional,
			this.RegionRectangleInWorldCoordinates.Height * MergeYWithAdditional );


		float DrawXTexture = 0.0f;
		float DrawYTexture = 0.0f;

		if ( ImageToDraw != null ) {
			// Texture offsets come from the block's world position modulo the sprite size, so the
			// tiling lines up across separately drawn blocks. The Y offset uses the block's bottom
			// edge.
			DrawXTexture = -this.RegionRectangleInWorldCoordinates.X % ImageToDraw.SpriteWidth;
			DrawYTexture = -( this.RegionRectangleInWorldCoordinates.Y + DrawRegionsFromThisRectangle.Height ) % ImageToDraw.SpriteHeight;

			R.DrawImage( ImageToDraw, DrawRegionsFromThisRectangle.X, DrawRegionsFromThisRectangle.Y,
				ColorMath.White, ShaderType.Normal, 0, 0,
				false, false, DrawXTexture + ( this.TypeData.UsesWaterUVOffsetsForWorldMapBackground ? RegionTypeData.WaterImageUVX : 0 ), DrawYTexture + ( this.TypeData.UsesWaterUVOffsetsForWorldMapBackground ? RegionTypeData.WaterImageUVY : 0 ),
				DrawRegionsFromThisRectangle.Width, DrawRegionsFromThisRectangle.Height,
				false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_LandBackground
			);
		}

		//Biome overlay on top of the background
		if ( this.TypeData.MiddlelayImage != null ) {
			// A layer that is not loaded is queued for loading, but its draw call is still issued.
			if ( this.TypeData.MiddlelayImage.Texture == null ) {
				if ( !this.TypeData.MiddlelayImage.IsCurrentlyLoading ) {
					this.TypeData.MiddlelayImage.QueueForLoading();
				}
			} else {
				DrawXTexture = -this.RegionRectangleInWorldCoordinates.X % this.TypeData.MiddlelayImage.SpriteWidth;
				DrawYTexture = -( this.RegionRectangleInWorldCoordinates.Y + DrawRegionsFromThisRectangle.Height ) % this.TypeData.MiddlelayImage.SpriteHeight;
			}
			R.DrawImage( this.TypeData.MiddlelayImage, DrawRegionsFromThisRectangle.X, DrawRegionsFromThisRectangle.Y,
				ColorMath.White, ShaderType.Normal, 0, 0, false, false, DrawXTexture, DrawYTexture,
				DrawRegionsFromThisRectangle.Width, DrawRegionsFromThisRectangle.Height,
				false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_LandMiddlelay
			);
		}

		if ( this.TypeData.OverlayImage != null ) {
			if ( this.TypeData.OverlayImage.Texture == null ) {
				if ( !this.TypeData.OverlayImage.IsCurrentlyLoading ) {
					this.TypeData.OverlayImage.QueueForLoading();
				}
			} else {
				DrawXTexture = -this.RegionRectangleInWorldCoordinates.X % this.TypeData.OverlayImage.SpriteWidth;
				DrawYTexture = -( this.RegionRectangleInWorldCoordinates.Y + DrawRegionsFromThisRectangle.Height ) % this.TypeData.OverlayImage.SpriteHeight;
			}
			R.DrawImage( this.TypeData.OverlayImage, DrawRegionsFromThisRectangle.X, DrawRegionsFromThisRectangle.Y,
				ColorMath.White, this.TypeData.OverlayShader, 0, 0, false, false, DrawXTexture + this.TypeData.OverlayUVX, DrawYTexture + this.TypeData.OverlayUVY,
				DrawRegionsFromThisRectangle.Width, DrawRegionsFromThisRectangle.Height,
				false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_LandOverlay
			);
		}
		this.HasDrawnBackground = true;
	}//RenderBackground

	/// <summary>
	/// Uses the same block merging as RenderBackground, keyed on ShouldDrawWindNonSim and
	/// HasDrawnWindstorm, and draws the shared wind image once per block.
	/// </summary>
	public void RenderWindstorm( UnityRenderer R, ZenmevelRectangle ViewportRectangleInWorldCoordinates ) {
		if ( !this.ShouldDraw || this.HasDrawnWindstorm || RegionTypeData.WindImage == null ) { return; }
		if ( !this.ShouldDrawWindNonSim ) { return; }

		int MergeXWithAdditional = 1;
		int MergeYWithAdditional = 1;
		Region SectorFollowingToMerge = this;
		while ( SectorFollowingToMerge.RegionToEast != null
				&& SectorFollowingToMerge.RegionToEast.ShouldDrawWindNonSim
				&& !SectorFollowingToMerge.RegionToEast.HasDrawnWindstorm ) {
			MergeXWithAdditional++;
			SectorFollowingToMerge.RegionToEast.HasDrawnWindstorm = true;
			SectorFollowingToMerge = SectorFollowingToMerge.RegionToEast;
		}
		Region SectorBelowToCheck = this.RegionToSouth;
		while ( SectorBelowToCheck != null && SectorBelowToCheck.ShouldDrawWindNonSim
				&& !SectorBelowToCheck.HasDrawnWindstorm ) {
			int MergeRow = 1;
			SectorFollowingToMerge = SectorBelowToCheck;
			while ( SectorFollowingToMerge.RegionToEast != null && SectorFollowingToMerge.RegionToEast.ShouldDrawWindNonSim
					&& !SectorFollowingToMerge.RegionToEast.HasDrawnWindstorm 
					&& MergeRow < MergeXWithAdditional) {
				MergeRow++;
				SectorFollowingToMerge = SectorFollowingToMerge.RegionToEast;
			}
			if ( MergeRow != MergeXWithAdditional ) {
				break;
			}
			MergeRow = 1;
			SectorFollowingToMerge = SectorBelowToCheck;
			while ( MergeRow <= MergeXWithAdditional ) {
				MergeRow++;
				SectorFollowingToMerge.HasDrawnWindstorm = true;
				SectorFollowingToMerge = SectorFollowingToMerge.RegionToEast;
			}

			MergeYWithAdditional++;
			SectorBelowToCheck = SectorBelowToCheck.RegionToSouth;
		}

		ZenmevelRectangle DrawRegionsFromThisRectangle = ZenmevelRectangle.Create(
			this.RegionRectangleInWorldCoordinates.X - ViewportRectangleInWorldCoordinates.X,
			this.RegionRectangleInWorldCoordinates.Y - ViewportRectangleInWorldCoordinates.Y,
			this.RegionRectangleInWorldCoordinates.Width * MergeXWithAdditional,
			this.RegionRectangleInWorldCoordinates.Height * MergeYWithAdditional );

		float DrawXTexture = 0.0f;
		float DrawYTexture = 0.0f;


		// A wind image with no size yet is not drawn, though the region is still marked drawn.
		if ( RegionTypeData.WindImage.SpriteHeight > 0 && RegionTypeData.WindImage.SpriteWidth > 0 ) {
			DrawXTexture = -this.RegionRectangleInWorldCoordinates.X % RegionTypeData.WindImage.SpriteWidth;
			DrawYTexture = -( this.RegionRectangleInWorldCoordinates.Y + DrawRegionsFromThisRectangle.Height ) % RegionTypeData.WindImage.SpriteHeight;

			R.DrawImage( RegionTypeData.WindImage, DrawRegionsFromThisRectangle.X, DrawRegionsFromThisRectangle.Y,
				ColorMath.White, ShaderType.Normal, 0, 0,
				false, false, DrawXTexture + RegionTypeData.WindImageUVX, DrawYTexture + RegionTypeData.WindImageUVY,
				DrawRegionsFromThisRectangle.Width, DrawRegionsFromThisRectangle.Height,
				false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_Windstorm
			);
		}

		this.HasDrawnWindstorm = true;
	}//RenderWindstorm

	public string DebugText = "";

	/// <summary>
	/// Runs on the NonSim.
	/// </summary>
	public void RenderOverlay( UnityRenderer R, bool IsCharacterDead, ZenmevelRectangle ViewportRectangleInWorldCoordinates ) {
		// Draws per-region details on top: the type icon, borders, road, labels, vortex, location
		// icons, environmental threats, pillaging units, the mission icon and other players.
		if ( !this.ShouldDraw ) { return; }

		ZenmevelRectangle DrawInThisRectangle = ZenmevelRectangle.Create(
			this.RegionRectangleInWorldCoordinates.X - ViewportRectangleInWorldCoordinates.X,
			this.RegionRectangleInWorldCoordinates.Y - ViewportRectangleInWorldCoordinates.Y,
			this.RegionRectangleInWorldCoordinates.Width,
			this.RegionRectangleInWorldCoordinates.Height );

		if ( this.TypeData.TopmostIconImage != null ) {
			R.DrawImage( this.TypeData.TopmostIconImage, DrawInThisRectangle.X, DrawInThisRectangle.Y,
				ColorMath.White, ShaderType.Normal, 0,0, false, false, false, DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_LandBuiltinIcon );
		}

		//draw the borders if we don't have adjacent regions
		if ( this.RegionToWest == null && this.TypeData.DrawsLinesBetweenSelfAndMissingRegions ) { R.DrawImage( RegionTypeData.imgMapBorderEW, DrawInThisRectangle.X - 2, DrawInThisRectangle.Y - 32, ColorMath.White, ShaderType.Normal, 0, 0, false, false, false, DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_LandBordersEW ); }
		// East and south borders are also drawn where the neighbour has a different background,
		// while west and north borders are drawn only toward missing regions. Each shared edge is
		// therefore drawn once, by the region on its west or north side.
		if ( this.RegionToEast == null && this.TypeData.DrawsLinesBetweenSelfAndMissingRegions
		        || this.RegionToEast != null && this.RegionToEast.TypeData.WorldMapBackground != this.TypeData.WorldMapBackground )
			                                                            { R.DrawImage( RegionTypeData.imgMapBorderEW, DrawInThisRectangle.X + 62, DrawInThisRectangle.Y - 32, ColorMath.White, ShaderType.Normal, 0, 0, false, false, false, DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_LandBordersEW ); }
		if ( this.RegionToNorth == null && this.TypeData.DrawsLinesBetweenSelfAndMissingRegions ) { R.DrawImage( RegionTypeData.imgMapBorderNS, DrawInThisRectangle.X - 32, DrawInThisRectangle.Y - 2, ColorMath.White, ShaderType.Normal, 0, 0, false, false, false, DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_LandBordersNS ); }
		if ( this.RegionToSouth == null && this.TypeData.DrawsLinesBetweenSelfAndMissingRegions
		     || this.RegionToSouth != null && this.RegionToSouth.TypeData.WorldMapBackground != this.TypeData.WorldMapBackground )
			                                                            { R.DrawImage( RegionTypeData.imgMapBorderNS, DrawInThisRectangle.X - 32, DrawInThisRectangle.Y + 62, ColorMath.White, ShaderType.Normal, 0, 0, false, false, false, DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_LandBordersNS ); }

		// Loads the road image on demand, then draws it if there is one.
		this.SetRoadTypeImage();
		if ( this.RoadTypeImage != null ) {
			R.DrawImage( this.RoadTypeImage, DrawInThisRectangle.X, DrawInThisRectangle.Y,
				ColorMath.White, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_LandRoads );
		}

		Mission AvailableMission = this.GetAvailableNonSecretMission();
		// Labels show while the character is alive and either the ShowAllRegionLevels key bind
		// entry is not InputSource.None, the local distance is at least 0, or a mission is
		// available.
		if ( !IsCharacterDead && ( Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_ShowAllRegionLevels] != InputSource.None || ( this.DistanceFromLocalCharacterNonSim >= 0 || AvailableMission != null ) ) ) {
			string SpecialText = "";
			if ( this.GetIsHavingWindEvent() ) {
				if ( SpecialText == "" )
					SpecialText = Language.WorldMapWindstorm;
				else
					SpecialText = SpecialText + "\n" + Language.WorldMapWindstorm;
			}
			if ( this.IsTileBlockedToCanoesNonSim ) {
				if ( SpecialText == "" )
					SpecialText = Language.WorldMapTurbulent;
				else
					SpecialText = SpecialText + "\n" + Language.WorldMapTurbulent;
			}
			// "Visited" is shown only when neither the windstorm nor the turbulence label applies.
			if ( this.HasBeenEnteredByHumanPlayer ) {
				if ( SpecialText == "" )
					SpecialText = Language.WorldMapVisited;
			}

			if ( SpecialText != "" ) {
				int DrawWidth = R.MeasureSpriteText(SpecialText, BitmapFontType.SommetBlackOutline, 11).Width;
				// Colour priority: purple when blocked by a vortex, then red or light green for
				// visited regions, otherwise light red or white. The red variants mark hostile
				// terrain.
				if ( this.BlockedByVortex ) {
					R.DrawSpriteText( SpecialText, DrawInThisRectangle.CenterX - DrawWidth/2,
						DrawInThisRectangle.CenterY,
						11, ColorMath.Purple, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, DrawLayer.WorldMap_RegionWarnings );
				} else if ( this.HasBeenEnteredByHumanPlayer ) {
					R.DrawSpriteText( SpecialText, DrawInThisRectangle.CenterX - DrawWidth/2,
						DrawInThisRectangle.CenterY,
						11, this.TypeData.IsHostileTerrain ? ColorMath.Red : ColorMath.LightGreen, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, DrawLayer.WorldMap_RegionWarnings );
				} else {
					R.DrawSpriteText( SpecialText, DrawInThisRectangle.CenterX - DrawWidth/2,
						DrawInThisRectangle.CenterY,
						11, this.TypeData.IsHostileTerrain ? ColorMath.LightRed : ColorMath.White, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, DrawLayer.WorldMap_RegionWarnings );
				}
			}
			if ( AvailableMission != null ) {
				string TextToMeasureAndShow = AvailableMission.GetMissionLabel();
				int DrawWidth = R.MeasureSpriteText( TextToMeasureAndShow, BitmapFontType.SommetBlackOutline, 11 ).Width;
				R.DrawSpriteText( TextToMeasureAndShow,
					DrawInThisRectangle.CenterX - DrawWidth/2, DrawInThisRectangle.CenterY + 10, 11, ColorMath.Yellow, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, DrawLayer.WorldMap_MissionsUnsorted );
			}
		}

		if ( this.BlockedByVortex && RegionTypeData.animBlockedByVortexOverlay != null ) { R.DrawImage( RegionTypeData.animBlockedByVortexOverlay.Image, DrawInThisRectangle.X, DrawInThisRectangle.Y,
			DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_LandVortexes ); }

		// Icons are centred as a row. The first pass sums half widths; the second draws left to
		// right, advancing by full widths. For example, two icons 32 wide start at CenterX - 32,
		// with centres at -16 and +16.
		if ( this.MacrogameLocations != null ) {
			ZenmevelPoint AdditionalXYToDrawWith;
			int WidthToDraw = 0;
			for ( int i = 0; i < this.MacrogameLocations.Count; i++ ) {
				MacrogameLocation Location = this.MacrogameLocations[i];
				IGameImage IconGameImage = Location.GetAppropriateIcon(this, out AdditionalXYToDrawWith);
				if ( IconGameImage != null ) {
					WidthToDraw += IconGameImage.SpriteHalfWidth;
				}
			}
			int CurX = DrawInThisRectangle.CenterX - WidthToDraw;
			int CurY = DrawInThisRectangle.CenterY;
			for ( int i = 0; i < this.MacrogameLocations.Count; i++ ) {
				MacrogameLocation Location = this.MacrogameLocations[i];
				IGameImage IconGameImage = Location.GetAppropriateIcon(this, out AdditionalXYToDrawWith);
				if ( IconGameImage != null ) {
					R.DrawImage( IconGameImage, CurX + AdditionalXYToDrawWith.X + IconGameImage.SpriteHalfWidth, CurY + AdditionalXYToDrawWith.Y, ColorMath.White, ShaderType.Normal, 0, 0, DrawFrom.CenterScreen, DrawLayer.WorldMap_MacrogameIcons );
					//overlay an X over unsecured resource locations
					if ( Location.TypeData.DisplayXOverIconIfNotSecured && this.GetResourceDenyingTacticalUnitOrNull() != null ) {
						R.DrawImage( CommonStrategyAndCityMembers.imgNonSecuredResourceOverlay,
							CurX + AdditionalXYToDrawWith.X, CurY + AdditionalXYToDrawWith.Y,
							ColorMath.White, ShaderType.Normal, 0, 0, DrawFrom.CenterScreen,
							DrawLayer.WorldMap_MacrogameIcons_Overlay );
					}
					CurX += IconGameImage.SpriteWidth;
				}
			}
		}

		MacrogameEnvironmentalThreat MacroThreat = this.GetMacrogameEnvironmentalThreatBasedHere();
		if ( MacroThreat != null ) {
			// The underlay appears when the local player's map position is within the threat's
			// range by Manhattan distance.
			if ( Mat.ManhattanDistance( ZenmevelPoint.Create( this.WorldMapCoordinateX, this.WorldMapCoordinateY ),
				      Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim )
			      <= MacroThreat.TypeData.RangeInWorldMapDistance ) {
				R.DrawImage( RegionTypeData.imgActiveEnvironmentalThreatOverlay, DrawInThisRectangle.CenterX - 32, DrawInThisRectangle.CenterY - 32,
					DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_MacrogameIcons_Underlay );
			}
			IGameImage IconGameImage = MacroThreat.TypeData.WorldMapIcon;
			if ( !IconGameImage.CheckIfNeedsToLoad() ) {
				int AdditionalY = DrawInThisRectangle.CenterY - IconGameImage.SpriteHalfHeight;

				// Bobbing moves the icon up to 2 pixels either way, following a sine of the
				// non-sim time.
				if ( MacroThreat.TypeData.HasBobbingMotion ) {
					AdditionalY += UnityEngine.Mathf.RoundToInt(Mathf.Sin(Game.Instance.NonSimTime*4f)*2f);
				}
				R.DrawImage( IconGameImage, DrawInThisRectangle.CenterX - IconGameImage.SpriteHalfWidth, AdditionalY,
					DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_MacrogameIcons );
			}
		}


		// Only units in Pillaging status are drawn here.
		TacticalUnit SpawnedUnitHere = World.Instance.GetTacticalUnitToShowForRegionOrNull( this.RegionPrimaryKeyID );
		if ( SpawnedUnitHere != null ) {
			switch( SpawnedUnitHere.WorldStatus ) {
				case TacticalUnitWorldStatus.Pillaging: {
					this.workingGameEntityTypeCounts.Clear();
					GameEntity MostPopulousEntity = null;
					bool FoundExistingType = false;
					 // Counts living, displayed unit members by type data, while tracking the
					 // member with the highest normal max stamina.
					 for ( int j = 0; j < SpawnedUnitHere.GameEntityIDs.Count; j++ ) {
						 NPCStateDescriptor NPCDescriptor = World.Instance.FindDescriptorForNPC( SpawnedUnitHere.GameEntityIDs[j] );
						 if ( NPCDescriptor == null || NPCDescriptor.Entity == null || NPCDescriptor.Entity.CurrentStamina <= 0
								|| NPCDescriptor.Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.Display ) ) { continue; }

						 FoundExistingType = false;
						 for ( int k = 0; k < this.workingGameEntityTypeCounts.Count; k++ ) {
							 Pair<GameEntity,int> PairToSet = this.workingGameEntityTypeCounts[k];
							 if ( PairToSet.LeftItem.TypeData == NPCDescriptor.Entity.TypeData ) {
								 FoundExistingType = true;
								 PairToSet.RightItem = PairToSet.RightItem + 1;
								 break;
							 }
						 }

						 if ( !FoundExistingType ) {
							 this.workingGameEntityTypeCounts.Add( Pair<GameEntity,int>.Create( NPCDescriptor.Entity, 1  ) );
						 }

						 if ( MostPopulousEntity == null || MostPopulousEntity.GetEffectiveMaxStamina(HealthMaxType.Normal) < NPCDescriptor.Entity.GetEffectiveMaxStamina(HealthMaxType.Normal) ) {
							 MostPopulousEntity = NPCDescriptor.Entity;
						 }
					 }

					 // The type with the highest count wins. The strongest member is the starting
					 // choice with a count of 1, so it is kept unless some type counts 2 or more.
					 // For example, counts of A 3 and B 1 with B strongest picks A.
					 GameEntity TempEntity = MostPopulousEntity;
					 int TempCount = 1;
					 for ( int i = 0; i < this.workingGameEntityTypeCounts.Count; i++ ) {
						 Pair<GameEntity,int> ToCheck = this.workingGameEntityTypeCounts[i];
						 if ( TempEntity == null || ToCheck.RightItem > TempCount ) {
							 TempEntity = ToCheck.LeftItem;
							 TempCount = ToCheck.RightItem;
						 }
					 }
					 this.workingGameEntityTypeCounts.Clear();

					 R.DrawImage( RegionTypeData.imgCharacterStandingOverlay, DrawInThisRectangle.X, DrawInThisRectangle.Y,
						DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_MobileUnitsUnderlay );

					// With no living member, the generic hostile unit icon is drawn.
					if ( TempEntity == null ) {
						R.DrawImage( CommonStrategyAndCityMembers.imgHostileTacticalUnit,
							DrawInThisRectangle.CenterX - 16,
							DrawInThisRectangle.CenterY - 16,
							DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_MobileUnits
							);
					} else {
						TempEntity.RenderOnWorldMap( R, ViewportRectangleInWorldCoordinates, ZenmevelPoint.Create(DrawInThisRectangle.CenterX, DrawInThisRectangle.CenterY), false );
					}
					break;
				}
			}
		}

		if ( AvailableMission != null ) {
			IGameImage MissionIcon = AvailableMission.TypeData.GetIcon();
			if ( !MissionIcon.CheckIfNeedsToLoad() ) {
				R.DrawImage( MissionIcon, DrawInThisRectangle.CenterX - MissionIcon.SpriteHalfWidth, DrawInThisRectangle.CenterY - MissionIcon.SpriteHalfHeight,
					DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_MissionsUnsorted
				);
			}
		}

		//draw everyone else's dudes
		if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient ) {
			// On a multiplayer client, each other active account whose character stands on this
			// cell is drawn, skipping ghosts and just-created accounts. The last argument is true
			// while the account has a saved chunk.
			for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ ) {
				PlayerAccount PlayerAccount = World.Instance.AllPlayerAccounts[i];
				if ( !PlayerAccount.ServerSaysThisPlayerAccountIsActiveNonSim
				     || PlayerAccount.PlayerPrimaryKeyID == Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID
				     || PlayerAccount.CurrentlyControlledEntity == null ) { continue; }

				switch( PlayerAccount.CurrentlyControlledEntity.TypeData.Type ) {
					case GameEntityType.PlayerGhost:
					case GameEntityType.PlayerJustCreatedAccountIntermediateState:
						continue;
				}
				if ( PlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim.X != this.WorldMapCoordinateX
				     || PlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y != this.WorldMapCoordinateY ) { continue; }

				PlayerAccount.CurrentlyControlledEntity.RenderOnWorldMap( R, ViewportRectangleInWorldCoordinates,
					ZenmevelPoint.Create(DrawInThisRectangle.CenterX, DrawInThisRectangle.CenterY),
					PlayerAccount.SavedChunkID >= 0 );
			}
		}

		if ( this.DebugText != "" ) {
			R.DrawSpriteText( DebugText, DrawInThisRectangle.X, DrawInThisRectangle.Y,
				11, ColorMath.White, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, DrawLayer.WorldMap_RegionWarnings );
		}

	}//RenderOverlay

	#region SectorTypeData & Location

	/// <summary>
	/// With a trailing /
	/// </summary>
	public string GetRegionDirectory() {
		string saveDir = Configuration.CurrentDirectory+"Worlds/";
		string worldDir = saveDir + World.Instance.WorldFilename + "/";
		// For example, region 12 yields CurrentDirectory + Worlds/ + WorldFilename + /Region_12/.
		return worldDir + "Region_" + this.RegionPrimaryKeyID + "/";
	}

	#endregion

	#region Searching For Other Regions
	/// <summary>
	/// Collects regions ring by ring from StartSearchAtDistance to EndSearchAtDistance, using the
	/// precomputed cardinal-distance offset lists in their stored order; distances beyond the table
	/// end the search. Each hit must pass the ignore list, the optional same-super-region test and
	/// MatchesFilter. A positive StopAfterFindingNRegions returns as soon as that many are found;
	/// CreateBrandNew passes 1 for an existence check.
	/// </summary>
	public List<Region> SearchForRegions( int StartSearchAtDistance, int EndSearchAtDistance, RegionFilterType SearchType,
	                                      List<int> RegionIDsToIgnore=null, bool RestrictToSameSuperRegion = false, int StopAfterFindingNRegions=-1 ) {
		List<Region> ToReturn = new List<Region>();

		List<ZenmevelPoint> FourDistance;
		ZenmevelPoint Adjacency;
		Region FoundRegion;
		for ( int i = StartSearchAtDistance; i <= EndSearchAtDistance; i++ ) {
			if ( i >= Configuration.FourCardinalAdjacencyArrays.Length ) { break; }
			FourDistance = Configuration.FourCardinalAdjacencyArrays[i];
			for ( int j = 0; j < FourDistance.Count; j++ ) {
				Adjacency = FourDistance[j];
				FoundRegion = World.Instance.FindRegionAtWorldMapLocation( this.WorldMapCoordinateX + Adjacency.X, this.WorldMapCoordinateY + Adjacency.Y );
				if ( FoundRegion == null ) { continue; }
				if ( RegionIDsToIgnore != null && RegionIDsToIgnore.Contains( FoundRegion.RegionPrimaryKeyID ) ) { continue; }
				if ( RestrictToSameSuperRegion
				     && FoundRegion.SuperRegion.SuperRegionPrimaryKeyID != this.SuperRegion.SuperRegionPrimaryKeyID ) { continue; }
				if ( !FoundRegion.MatchesFilter( SearchType ) ) { continue; }
				ToReturn.Add( FoundRegion );
				if ( StopAfterFindingNRegions > 0 && ToReturn.Count >= StopAfterFindingNRegions ) {
					return ToReturn;
				}
			}
		}

		return ToReturn;
	}//SearchForRegions
	#endregion

	#region Read and Write Macrogame Locations
	/// <summary>
	/// Null and the two deprecated types are dropped without error, including when old saves are
	/// loaded. Each added location marks every cached location answer for re-evaluation; the
	/// wind-event flag is not touched.
	/// </summary>
	public void AddMacrogameLocation( MacrogameLocation MacrogameLocation ) {
		if ( MacrogameLocation == null ) { return; }
		switch ( MacrogameLocation.TypeData.Type ) {
			case MacrogameLocationType.DeprecatedDoNotRemove_RareCommodityDungeon:
			case MacrogameLocationType.DeprecatedDoNotRemove_ConsciousnessNode:
				break;
			default:
				if ( this.MacrogameLocations == null ) { this.MacrogameLocations = new List<MacrogameLocation>(); }
				this.MacrogameLocations.Add( MacrogameLocation );
				this.needsToReEvaluate_HasUsableWindShelter = true;
				this.needsToReEvaluate_HasBasicShelter = true;
				this.needsToReEvaluate_HasAnyGuardian = true;
				this.needsToReEvaluate_HasHearthGuardian = true;
				break;
		}
	}

	public MacrogameLocation FindFirstMacrogameLocationOfType( MacrogameLocationType LocationType ) {
		if ( this.MacrogameLocations == null ) { return null; }
		for ( int i = 0; i < this.MacrogameLocations.Count; i++ ) if ( this.MacrogameLocations[i].TypeData.Type == LocationType ) { return this.MacrogameLocations[i]; }
		return null;
	}

	public bool GetHasMacrogameLocationType( MacrogameLocationType LocationType ) {
		return this.FindFirstMacrogameLocationOfType(LocationType) != null;
	}

	/// <summary>
	/// Requires both the HumanUsableSite location type and the Settlement site type.
	/// </summary>
	public bool GetHasSettlement() {
		if ( this.MacrogameLocations == null ) { return false; }
		MacrogameLocation MLocation;
		for ( int i = 0; i < this.MacrogameLocations.Count; i++ ) {
			MLocation = this.MacrogameLocations[i];
			if ( MLocation.TypeData.Type != MacrogameLocationType.HumanUsableSite || MLocation.HumanSiteType != HumanSiteType.Settlement ) { continue; }
			return true;
		}
		return false;
	}

	/// <summary>
	/// Matches any human usable site whose site type is not Settlement, None included.
	/// </summary>
	public bool GetHasNonSettlementHumanSite() {
		if ( this.MacrogameLocations == null ) { return false; }
		MacrogameLocation MLocation;
		for ( int i = 0; i < this.MacrogameLocations.Count; i++ ) {
			MLocation = this.MacrogameLocations[i];
			if ( MLocation.TypeData.Type != MacrogameLocationType.HumanUsableSite || MLocation.HumanSiteType == HumanSiteType.Settlement ) { continue; }
			return true;
		}
		return false;
	}

	/// <summary>
	/// Matches on site type alone, for any location type.
	/// </summary>
	public bool GetHasHumanSiteType( HumanSiteType SiteType ) {
		if ( this.MacrogameLocations == null ) { return false; }
		for ( int i = 0; i < this.MacrogameLocations.Count; i++ ) {
			if ( this.MacrogameLocations[i].HumanSiteType != SiteType ) { continue; }
			return true;
		}
		return false;
	}

	/// <summary>
	/// Don't forget to use DeepCopy when assigning these to something!!!! What you get when calling this is the stored value!
	/// </summary>
	public MacrogameLocation GetMacrogameLocationByID( int ID ) {
		if ( this.MacrogameLocations == null ) { return null; }

		MacrogameLocation MLocation;
		for ( int i = 0; i < this.MacrogameLocations.Count; i++ ) {
			MLocation = this.MacrogameLocations[i];
			if ( MLocation.MacrogameLocationID != ID ) { continue; }
			return MLocation;
		}

		return null;
	}
	#endregion

	#region Filtering
	/// <summary>
	/// Treats Filter as bit flags and requires every set flag to hold, trying flags in bit order
	/// from 1 up to RegionFilterType.Length. Some flags impose nothing. HasMonsterNests fails at
	/// once, and HasNoMonsterNests returns true at once without checking higher bits. An unknown
	/// flag throws, so each new RegionFilterType member needs a case here.
	/// </summary>
	public bool MatchesFilter( RegionFilterType Filter ) {
		RegionFilterType FlagToCheck;
		for ( int i = 0; ; i++ ) {
			FlagToCheck = (RegionFilterType)(1 << i );
			if ( FlagToCheck >= RegionFilterType.Length ) { break; }
			if ( !Filter.Contains( FlagToCheck ) ) { continue; }
			switch( FlagToCheck ) {
				case RegionFilterType.IsUnscouted: {
					break;
				}
				case RegionFilterType.IsScouted: {
					break;
				}

				case RegionFilterType.HasMonsterNests: {
					return false;
				}
				case RegionFilterType.HasNoMonsterNests: {
					return true;
				}

				case RegionFilterType.HasResources: {
					break;
				}

				case RegionFilterType.HasUsableWindShelter: {
					if ( !this.GetHasUsableWindShelterOrRoad( false ) ) { return false; }
					break;
				}

				case RegionFilterType.HasBasicShelter: {
					if ( !this.GetHasBasicShelter() ) { return false; }
					break;
				}

				case RegionFilterType.HasAnyGuardian: {
					if ( !this.GetHasAnyGuardian() ) { return false; }
					break;
				}
				case RegionFilterType.HasHearthGuardian: {
					if ( !this.GetHasHearthGuardian() ) { return false; }
					break;
				}

				case RegionFilterType.IsNotHostileTerrain: {
					if ( this.TypeData.IsHostileTerrain ) { return false; }
					break;
				}
				case RegionFilterType.CanBeSeenByCurrentCivLevel: {
					break;
				}
				case RegionFilterType.IsOnSafeTravelNetwork:
				case RegionFilterType.IsWithinSameSuperRegion: {
					//handled in MatchesExtendedFilter
					break;
				}
				default: {
					throw new Exception("Region.MatchesFilter: RegionFilterType " + FlagToCheck + " has no defined case!" );
				}
			}
		}
		return true;
	}//MatchesFilter

	/// <summary>
	/// Applies MatchesFilter first, then the two flags it leaves alone: road or shelter for
	/// IsOnSafeTravelNetwork, and the super-region match for IsWithinSameSuperRegion.
	/// </summary>
	public bool MatchesExtendedFilter( RegionFilterType Filter, int ComparingToSuperRegionID ) {
		if ( !this.MatchesFilter( Filter ) ) { return false; }
		RegionFilterType FlagToCheck;
		for ( int i = 0; ; i++ ) {
			FlagToCheck = (RegionFilterType)(1 << i );
			if ( FlagToCheck >= RegionFilterType.Length ) { break; }
			if ( !Filter.Contains( FlagToCheck ) ) { continue; }
			switch( FlagToCheck ) {
				case RegionFilterType.IsOnSafeTravelNetwork: {
					if ( !this.GetHasUsableWindShelterOrRoad( true ) ) { return false; }
					break;
				}
				case RegionFilterType.IsWithinSameSuperRegion: {
					if ( this.SuperRegion.SuperRegionPrimaryKeyID != ComparingToSuperRegionID ) { return false; }
					break;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Returns 0 for any region with a settlement. Otherwise it adds 10 without a shelter or road
	/// and 30 on hostile terrain, so the result is at most 40.
	/// </summary>
	public int ComputeAbstractDangerPercentage( AbilityUseResult Result ) {
		if ( this.GetHasSettlement() ) { return 0; }

		int ToReturn = 0;
		if ( !this.GetHasUsableWindShelterOrRoad(true) ) {
			ToReturn += 10;
		}
		if ( this.TypeData.IsHostileTerrain ) {
			ToReturn += 30;
		}
		return ToReturn;
	}//ComputeAbstractDangerPercentage

	/// <summary>
	/// Roads count only when IncludeRoads is true, and they bypass the cache. The shelter part is
	/// cached and is true for a wind shelter, outpost or settlement site.
	/// </summary>
	public bool GetHasUsableWindShelterOrRoad( bool IncludeRoads ) {
		if ( IncludeRoads ) {
			if ( this.RoadType != "" ) { return true; }
		}
		if ( this.needsToReEvaluate_HasUsableWindShelter ) {
			this.stored_HasUsableWindShelter = false;
			if ( this.MacrogameLocations != null ) {
				MacrogameLocation MacrogameLocation;
				for ( int i = 0; i < this.MacrogameLocations.Count; i++ ) {
					MacrogameLocation = this.MacrogameLocations[i];
					if ( MacrogameLocation.HumanSiteType != HumanSiteType.WindShelter
					     && MacrogameLocation.HumanSiteType != HumanSiteType.Outpost
					     && MacrogameLocation.HumanSiteType != HumanSiteType.Settlement ) { continue; }
					this.stored_HasUsableWindShelter = true;
					break;
				}
			}
			this.needsToReEvaluate_HasUsableWindShelter = false;
		}
		return this.stored_HasUsableWindShelter;
	}

	private bool stored_HasUsableWindShelter = false;
	private bool needsToReEvaluate_HasUsableWindShelter = true;


	/// <summary>
	/// Same test as the cached part of GetHasUsableWindShelterOrRoad, but computed fresh on each
	/// call.
	/// </summary>
	public bool GetHasAnyWindShelterOutpostOrSettlement() {
		if ( this.MacrogameLocations != null ) {
			MacrogameLocation MacrogameLocation;
			for ( int i = 0; i < this.MacrogameLocations.Count; i++ ) {
				MacrogameLocation = this.MacrogameLocations[i];
				if ( MacrogameLocation.HumanSiteType != HumanSiteType.WindShelter
				     && MacrogameLocation.HumanSiteType != HumanSiteType.Outpost
				     && MacrogameLocation.HumanSiteType != HumanSiteType.Settlement ) { continue; }
				return true;
			}
		}
		return false;
	}

	public MacrogameLocation FindBasicShelterMacrogameLocation() {
		if ( this.MacrogameLocations == null ) { return null; }

		MacrogameLocation MacrogameLocation;
		for ( int i = 0; i < this.MacrogameLocations.Count; i++ ) {
			MacrogameLocation = this.MacrogameLocations[i];
			if ( !MacrogameLocation.IsBasicShelter ) { continue; }
			return MacrogameLocation;
		}
		return null;
	}
	#endregion

	#region Wind
	/// <summary>
	/// Wind is drawn over regions that have a wind event or turbulent ocean.
	/// </summary>
	public bool ShouldDrawWindNonSim {
		get {
			if ( this.GetIsHavingWindEvent() ) return true;

			if ( this.IsTileBlockedToCanoesNonSim ) return true;

			return false;
		}
	}

	/// <summary>
	/// Recomputes while needsToRecalculateIsHavingWindEvent is set, and
	/// NotifyOfNeedToRecalculateIsHavingWindEvent sets it.
	/// </summary>
	public bool GetIsHavingWindEvent() {
		if ( this.needsToRecalculateIsHavingWindEvent ) {
			this.isHavingWindEvent = this.CalculateIsHavingWindEvent();
		}
		return this.isHavingWindEvent;
	}

	public void NotifyOfNeedToRecalculateIsHavingWindEvent() {
		this.needsToRecalculateIsHavingWindEvent = true;
	}

	/// <summary>
	/// The menu background's region and storm-immune types never have wind, and neither does a
	/// region with a wind shelter, outpost or settlement site. Otherwise wind blows when the
	/// network distance is unknown (below 0) or above 4: a distance of 3 is calm and 5 is windy.
	/// </summary>
	private bool CalculateIsHavingWindEvent() {
		if ( Game.Instance.MenuBackgroundChunk != null && Game.Instance.MenuBackgroundChunk.Region == this ) { return false; }
		if ( this.TypeData.IsImmuneToWindstorms ) { return false; }
		if ( this.MacrogameLocations != null ) {
			MacrogameLocation MacrogameLocation;
			for ( int i = 0; i < this.MacrogameLocations.Count; i++ ) {
				MacrogameLocation = this.MacrogameLocations[i];
				if ( MacrogameLocation.TypeData.Type != MacrogameLocationType.HumanUsableSite ) { continue; }
				switch ( MacrogameLocation.HumanSiteType ) {
					case HumanSiteType.WindShelter:
					case HumanSiteType.Outpost:
					case HumanSiteType.Settlement:
						return false;
				}
			}
		}

		if ( this.DistanceFromWindShelterNetworkSim < 0 ) { return true; }
		if ( this.DistanceFromWindShelterNetworkSim > 4 ) { return true; }
		return false;
	}

	#endregion

	#region Image and UV Manipulation
	/// <summary>
	/// Number of pseudo-indices that GetAdjacentRegionByPsuedoIndex accepts; loops over a region's
	/// neighbours run from 0 below this.
	/// </summary>
	public const int ADJACENT_REGIONS_LENGTH = 4;
	#endregion
}//Region
