/*
 * Builds and holds one settings record for each RegionType, and animates the texture offsets those
 * records use when drawn. Initialize constructs a record for every enum value from None up to, but
 * not including, Length. It stores each record in Lookup at the value's integer index and copies
 * those flagged as demo types into DemoRegionTypes. The constructor fills in each region's music,
 * sky weights, monsters, gems, map styles, backdrops and names, then reports gaps through
 * TellTheDeveloper. UpdateAnimators and UpdateWaterAndWindNonSim move the scrolling UV offsets
 * once per frame. The two random-pick methods reuse shared static draw bags, so their contents
 * only hold for the length of one call.
 */
using System.Collections.Generic;

/// <summary>
/// One instance per RegionType, built only by the constructor's switch and reached through the
/// static Lookup array. Almost every field is public and mutable, so anything set here can be
/// changed after Initialize. Instance fields start at the defaults written on them, and each switch
/// case overrides only what differs for its region.
/// </summary>
public class RegionTypeData {
    /// <summary>
    /// Static border and icon images are shared by every region type rather than held per instance.
    /// Initialize loads these four after all records exist, so they stay null until Initialize has
    /// run once.
    /// </summary>
    public static GameImage imgTacticalMapBorder = null;
    public static GameImage imgMapBorderNS = null;
    public static GameImage imgMapBorderEW = null;
    public static GameImage imgDeepSeaMenuIcon = null;

    public RegionType Type;
    /// <summary>
    /// Entity types that seeding may place in this region, filled by exactly one Add…Monsters call
    /// per playable case. Being readonly stops the list from being replaced but not from being
    /// changed. Each instance gets its own list, so two regions that share a monster method do not
    /// share entries.
    /// </summary>
    public readonly List<GameEntityType> GameEntityTypesThatMayBeSeededHere = new List<GameEntityType>();
    /// <summary>
    /// Default of 2000 for every region except TheDeep, whose case raises it to 4000.
    /// </summary>
    public int PopulationBudgetPerChunkFloor = 2000;

    /// <summary>
    /// Weighted bags for the four resource families, each filled by the same Add…Monsters call that
    /// fills the seeding list. Those methods pass a count of 3 for a region's main colour and 1 for
    /// a secondary colour. Where a bag gets only one entry, as in Desert, that entry is the only
    /// thing it can yield. The constructor reports any bag left empty, except for regions that take
    /// the alternate action on entry.
    /// </summary>
    public ZenmevelRandomDrawBag<GameEntityType> GemVeins = ZenmevelRandomDrawBag<GameEntityType>.Create();
    public ZenmevelRandomDrawBag<GameEntityType> NonHearthGuardianStones = ZenmevelRandomDrawBag<GameEntityType>.Create();
    public ZenmevelRandomDrawBag<GameEntityType> NeutralIlariStones = ZenmevelRandomDrawBag<GameEntityType>.Create();
    /// <summary>
    /// Unlike the three bags above, this one holds MaterialType values rather than GameEntityType
    /// values, in the same colours as the gem veins.
    /// </summary>
    public ZenmevelRandomDrawBag<MaterialType> ConsciousnessShards = ZenmevelRandomDrawBag<MaterialType>.Create();

    /// <summary>
    /// Starts at None so the constructor can detect a case that never picked a style. Every
    /// playable case sets it. If one did not, the validation block would substitute
    /// ExteriorIceAge_160_80 and report it.
    /// </summary>
    public InteriorGenerationStyle OutdoorMapStyle = InteriorGenerationStyle.None;
        /// <summary>
        /// The settlement style is never overridden by any case. The boss style is replaced with
        /// OutdoorBossArenaHardToTraverse for LavaFlats, TemperateForestDeciduous, Swamp and
        /// TheDeep. Ocean reuses its outdoor map style, and OceanShallows gets its own boss style.
        /// </summary>
        public InteriorGenerationStyle OutdoorSettlementMapStyle = InteriorGenerationStyle.ExteriorSettlement_140_25;
        public InteriorGenerationStyle OutdoorBossMapStyle = InteriorGenerationStyle.OutdoorBossArena;
    /// <summary>
    /// LavaFlats switches to the dirty underground map, and Ocean and OceanShallows use their
    /// underwater styles. The dungeon style becomes UndergroundMostlyLinear for
    /// GrasslandsWithTreeClumps, Desert, Swamp and TheDeep, and stays heavy-branching elsewhere.
    /// </summary>
    public InteriorGenerationStyle UndergroundMapStyle = InteriorGenerationStyle.UndergroundClean_100_100;
    public DungeonGenerationStyle UndergroundDungeonStyle = DungeonGenerationStyle.UndergroundHeavyBranching;

        /// <summary>
        /// Both strings stay empty for None and Length, because their case returns before the
        /// language lookup. Every other region gets localized text after the switch.
        /// </summary>
        public string Name = "";
        public string Description = "";
        /// <summary>
        /// Left at None only for the None and Length records. Every other case assigns a period,
        /// including DeepSeaPort.
        /// </summary>
        public TimePeriod FromTimePeriod = TimePeriod.None;
        /// <summary>
        /// The three music arrays stay null unless a case assigns them. The two IceAgeThawing cases
        /// set underground and interior music but no surface music, and DeepSeaPort sets none. Code
        /// reading MusicTypesSurface therefore has to expect null for those types. Some arrays
        /// repeat a track, such as Labyrinth or HighTechnology, so a repeated entry appears more
        /// than once in the array.
        /// </summary>
        public MusicType[] MusicTypesSurface = null;
        public MusicType[] MusicTypesUnderground = null;
        public MusicType[] MusicTypesInterior = null;
        /// <summary>
        /// Sky choices, weighted only by repetition, as AddSkyTypes adds the same value several
        /// times. Grasslands ends with ten WarmAreaSunny entries and one WarmAreaRainy, which is
        /// eleven in total. The constructor reports an empty list for every playable region, and
        /// the None and Length records get a single SkyType.None.
        /// </summary>
        public List<SkyType> AllowedSkyTypes = new List<SkyType>();
        /// <summary>
        /// The underground type names are plain strings rather than enum values, so a misspelling
        /// is not caught when compiling. By default the "after" name is LavaFlatsUnderground. Only
        /// TheDeep, Ocean and OceanShallows replace the "after" name, setting it equal to their
        /// "before" name.
        /// </summary>
        public string UndergroundTypeBeforeTopSolidPlatformsRunOut = "GeneralUnderground";
        public string UndergroundTypeAfterTopSolidPlatformsRunOut = "LavaFlatsUnderground";
        /// <summary>
        /// 2400 for every region, since no case changes it.
        /// </summary>
        public float GravityMaxRate = 2400;
        /// <summary>
        /// All four severities default to 0 except heat after the platforms run out, which defaults
        /// to 100. The ice age cases set cold-before to 100, or 50 for thawing, and LavaFlats sets
        /// heat-before to 50. TheDeep, Ocean and OceanShallows reset heat-after to 0.
        /// </summary>
        public int ColdSeverityBeforeTopSolidPlatformsRunOut = 0;
        public int HeatSeverityBeforeTopSolidPlatformsRunOut = 0;
        public int ColdSeverityAfterTopSolidPlatformsRunOut = 0;
        public int HeatSeverityAfterTopSolidPlatformsRunOut = 100;
        /// <summary>
        /// Set only by Ocean and OceanShallows.
        /// </summary>
        public bool UsesUnderwaterMonsterNests = false;
        /// <summary>
        /// Only Ocean sets this to true. DeepSeaPort sets it to false explicitly, which matches the
        /// default.
        /// </summary>
        public bool IsHostileTerrain = false;
        /// <summary>
        /// No case changes this, so it stays true for all regions.
        /// </summary>
        public bool BeKindOnFirstStepIntoHostileTerrain = true;
        /// <summary>
        /// Defaults to true, and cases opt out. After checking each case, the demo set holds
        /// Grasslands, GrasslandsWithTreeClumps, IceAgeSnowyPlains, IceAgeSnowyWoods,
        /// JunkyardCrates, SmallTown, LavaFlats and Desert, which is eight types. Initialize copies
        /// exactly these into DemoRegionTypes.
        /// </summary>
        public bool IsDemoRegionType = true;
        public bool IsWaterTerrain = false;
        /// <summary>
        /// Set for Ocean and DeepSeaPort only. OceanShallows keeps the default of false.
        /// </summary>
        public bool IsImmuneToWindstorms = false;
        /// <summary>
        /// True for Ocean, OceanShallows and DeepSeaPort.
        /// </summary>
        public bool IsTerrainUponWhichThePlayerWouldBeUsingAtACanoe = false;
    /// <summary>
    /// Loaded after the switch from "RegionIcons/MenuIcons/" plus the enum name. That includes
    /// DeepSeaPort, which therefore has both this icon and the static imgDeepSeaMenuIcon.
    /// </summary>
    public GameImage MenuIcon = null;
    public GameImage WorldMapBackground = null;
    /// <summary>
    /// Each case builds a fresh InteriorGenerationData around a new DungeonGenerationData. Regions
    /// with the same name string, such as Ocean and OceanShallows with "MissionsOcean", still hold
    /// separate objects. DeepSeaPort leaves this null and turns off the missing-data report.
    /// </summary>
    public InteriorGenerationData StandardInteriorGenerationDataForMissions = null;
    /// <summary>
    /// Loaded only by GrasslandsWithTreeClumps, the two IceAgeThawing cases and OceanShallows.
    /// </summary>
    public GameImage MiddlelayImage = null;
    /// <summary>
    /// Static water and wind images with offsets shared by every region. UpdateWaterAndWindNonSim
    /// advances these offsets, and only while all four of its images are loaded with non-zero size.
    /// Nothing in the constructor assigns the images.
    /// </summary>
    public static GameImage WaterImageOverlay = null;
    public static GameImage WaterImage = null;
    public static float WaterImageUVX = 0;
    public static float WaterImageUVY = 0;
    public static GameImage WindImage = null;
    public static float WindImageUVX = 0;
    public static float WindImageUVY = 0;
    /// <summary>
    /// The top layer image is drawn with OverlayShader. IceAgeSnowyWoods, IceAgeThawingWoods,
    /// JunkyardCrates and LavaFlats load one, and only LavaFlats switches the shader to Additive.
    /// </summary>
    public GameImage OverlayImage = null;
    public GameImage TopmostIconImage = null;
        public ShaderType OverlayShader = ShaderType.Normal;
        /// <summary>
        /// Current scroll offsets and their speeds per unit of GameDeltaTime, updated by
        /// UpdateNonSim. Only JunkyardCrates (-15, -5) and LavaFlats (-30, 10) set non-zero speeds,
        /// so other overlays never move.
        /// </summary>
        public float OverlayUVX = 0;
        public float OverlayUVY = 0;
        public float OverlayUVSpeedX = 0;
        public float OverlayUVSpeedY = 0;
        /// <summary>
        /// True for Ocean and OceanShallows, whose world-map background then shares the water
        /// offsets rather than staying still.
        /// </summary>
        public bool UsesWaterUVOffsetsForWorldMapBackground = false;
        /// <summary>
        /// Ground-level chunk range. Grasslands, GrasslandsWithTreeClumps, Desert, both temperate
        /// forests and Swamp double both ends after construction starts. For those regions the
        /// 9..13 range becomes 18..26.
        /// </summary>
        public int MinimumNumberOfGroundLevelChunks = 9;
        public int MaximumNumberOfGroundLevelChunks = 13;
        /// <summary>
        /// Sub-dungeon, dungeon-chunk and side-link ranges keep these defaults in every case. The
        /// exceptions are LavaFlats and TheDeep, which set both dungeon depth bounds to -1.
        /// </summary>
        public int MinimumNumberOfGroundLevelChunksPerUndergroundSubDungeon = 3;
        public int MaximumNumberOfGroundLevelChunksPerUndergroundSubDungeon = 5;
        public int MinimumNumberOfUndergroundDungeonChunks = 5;
        public int MaximumNumberOfUndergroundDungeonChunks = 25;
        public int MinimumUndergroundDungeonDepth = 3;
        public int MaximumUndergroundDungeonDepth = 8;
        public int MinimumNumberOfUndergroundSideLinks = 0;
        public int MaximumNumberOfUndergroundSideLinks = 10;
        /// <summary>
        /// Ocean and DeepSeaPort clear both flags. LavaFlats, Swamp, TheDeep and OceanShallows
        /// clear only the human-usable-sites flag, and OceanShallows keeps it true.
        /// </summary>
        public bool CanIncludeMacrogameLocations = true;
        public bool CanIncludeHumanUsableSites = true;
        /// <summary>
        /// The starting value is lowered to 80 for Grasslands, 60 for GrasslandsWithTreeClumps and
        /// TheDeep, 90 for IceAgeSnowyWoods, and 0 for LavaFlats, Ocean and OceanShallows. The
        /// reduction step drops from 20 to 10 for IceAgeSnowyPlains and to 15 for IceAgeSnowyWoods.
        /// </summary>
        public int StartingUndergroundPercentageOfTheTimeToSeedTopSolidPlatforms = 100;
        public int AmountToReduceUndergroundPercentageOfTheTimeToSeedTopSolidPlatformsPerDepth = 20;
        /// <summary>
        /// Plain string key. The ice age cases use "Snow", JunkyardCrates and LavaFlats use
        /// "HardSurface", Swamp uses "ShallowWater", and the rest keep "Ground".
        /// </summary>
        public string GroundSoundType = "Ground";
        /// <summary>
        /// Only DeepSeaPort sets this. Besides its effect on entering, it makes the constructor
        /// skip the whole final validation block. That is why DeepSeaPort can leave its bags, sky
        /// list and map style empty without any report.
        /// </summary>
        public bool TakesAlternateActionWhenPlayerTriesToEnter = false;
        /// <summary>
        /// Cleared for Ocean, OceanShallows and DeepSeaPort.
        /// </summary>
        public bool DrawsLinesBetweenSelfAndMissingRegions = true;
        /// <summary>
        /// Every playable case except Ocean, OceanShallows and DeepSeaPort loads both backdrops at
        /// 1024 with repeat wrapping, so those three keep null here. No case changes the four
        /// parallax factors. The minimum offset is set to 100 for GrasslandsWithTreeClumps and
        /// SmallTown, to 200 for LavaFlats, Desert and TheDeep, and to 400 for JunkyardCrates and
        /// Swamp.
        /// </summary>
        public GameImage Backdrop1 = null;
        public GameImage Backdrop2 = null;
        public float Backdrop1ParallaxFactorX = 0.9f;
        public float Backdrop2ParallaxFactorX = 0.7f;
        public float Backdrop1ParallaxFactorY = 0.1f;
        public float Backdrop2ParallaxFactorY = 0.5f;
        public int ParallaxBackdropMinOffsets = 0;
        /// <summary>
        /// Set only by Ocean.
        /// </summary>
        public bool IsImmuneToMigration = false;
    /// <summary>
    /// Static overlay images and the vortex animator belong to the class, so there is one copy for
    /// all region types, separate from the per-instance overlay fields.
    /// </summary>
    public static GameImage imgUnscoutedOverlay = null;
    public static GameImage imgCharacterStandingOverlay = null;
    public static GameImage imgBlockedByVortexOverlaySingleFrame = null;
    public static OtherAnimator animBlockedByVortexOverlay = null;
    public static GameImage imgActiveMissionOverlay = null;
    public static GameImage imgActiveEnvironmentalThreatOverlay = null;

    /// <summary>
    /// Scratch bags shared by every instance. Each random-pick method clears its bag first, so
    /// results never carry over between calls. Two picks running at once would share the same
    /// contents.
    /// </summary>
    private static ZenmevelRandomDrawBag<MaterialType> workingMaterialGrabBag = ZenmevelRandomDrawBag<MaterialType>.Create();
    private static ZenmevelRandomDrawBag<GuardianPowerType> workingPowerGrabBag = ZenmevelRandomDrawBag<GuardianPowerType>.Create();

    /// <summary>
    /// Filled by Initialize in enum order, from the records whose IsDemoRegionType is still true
    /// after construction.
    /// </summary>
    public static List<RegionTypeData> DemoRegionTypes = new List<RegionTypeData>();
    /// <summary>
    /// Must run before UpdateAnimators can do any work and before Lookup holds anything. It needs
    /// Game.Instance, because both the constructor and the image loads below call LoadImage and
    /// Language.Current.
    /// </summary>
    public static void Initialize() {
        // The flag is set before any record is built, so a second call returns at once even if the
        // first threw partway. Repeated calls never add duplicates to DemoRegionTypes.
        if ( HasInitialized ) return;
        HasInitialized = true;

        // The loop includes None but stops before Length, so the constructor's Length case is
        // reached only if something constructs that value directly. Any enum value between them
        // without a switch case makes the constructor throw and stops the loop there.
        for ( RegionType type = RegionType.None; type < RegionType.Length; type++ ) {
            RegionTypeData data = new RegionTypeData( type );
            // The slot is chosen by the enum's integer value, and the array was sized from Length,
            // so the loop's range matches the array's size.
            Lookup[(int)type] = data;

            if ( data.IsDemoRegionType )
                DemoRegionTypes.Add( data );
        }

        // These images are loaded only after every record exists. A failure in any constructor
        // therefore leaves them null as well.
        imgTacticalMapBorder = Game.Instance.LoadImage( "Misc/TacticalMapBorder", 64, CompressionType.None, UnityEngine.TextureWrapMode.Clamp, false );
        imgMapBorderNS = Game.Instance.LoadImage( "Misc/MapBorderNS", 64, CompressionType.None, UnityEngine.TextureWrapMode.Clamp, true );
        imgMapBorderEW = Game.Instance.LoadImage( "Misc/MapBorderEW", 64, CompressionType.None, UnityEngine.TextureWrapMode.Clamp, true );

        imgDeepSeaMenuIcon = Game.Instance.LoadImage( "RegionIcons/MenuIcons/DeepSea", 256, CompressionType.None, UnityEngine.TextureWrapMode.Clamp );
    }

    /// <summary>
    /// Per-frame entry point for overlay scrolling. It does nothing before Initialize or on a
    /// multiplayer server, where the offsets would only matter for drawing.
    /// </summary>
    public static void UpdateAnimators() {
        if ( !HasInitialized || Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
            return;

        // Visits every slot in Lookup. Records without an overlay return straight away inside
        // UpdateNonSim, so only the four regions that load one do any work.
        for ( int i = 0; i < Lookup.Length; i++ )
            Lookup[i].UpdateNonSim();
    }
    
    /// <summary>
    /// Configures the record entirely from the switch, then fills in names and the menu icon and
    /// reports anything missing. Cases only assign fields or append to lists and bags. Because each
    /// instance starts with its field defaults, a case's `*= 2` on chunk counts always doubles 9
    /// and 13, never an earlier value.
    /// </summary>
    public RegionTypeData( RegionType type ) {
        this.Type = type;
        
        // The four flags control the work done after the switch. Only the DeepSeaPort case turns
        // off the two "need" checks. The None and Length case clears all four but returns before
        // they are read.
        bool names = true;
        bool menuIcons = true;
        bool need_interior_data_for_missions = true;
        bool need_background_image = true;

        switch ( this.Type ) {
            // Placeholder values get one SkyType.None entry and no names, icons or checks. The
            // early return skips everything after the switch, including localization and
            // validation. IsDemoRegionType is cleared twice here, with the same result.
            case RegionType.None:
            case RegionType.Length:
                this.IsDemoRegionType = false;
                this.AllowedSkyTypes.Add( SkyType.None );
                names = false; menuIcons = false; this.IsDemoRegionType = false;
                need_interior_data_for_missions = false;
                need_background_image = false;
                return;
            // Ten sunny entries to one rainy entry, doubled ground chunks, and a lower starting
            // seed percentage of 80.
            case RegionType.Grasslands:
                this.SetWorldMapBackground( "Grassland" );
                this.MusicTypesSurface = new MusicType[1] { MusicType.WindAndMusic};
                this.MusicTypesUnderground = new MusicType[] { MusicType.InteriorQuietMenacing, MusicType.Cave, MusicType.UrbanMix, MusicType.UrbanMix2, MusicType.UndergroundTheme};
                this.MusicTypesInterior = new MusicType[] { MusicType.InteriorQuiet, MusicType.Wilderness, MusicType.InsideRuralBuilding };
                this.AddSkyTypes( 10, SkyType.WarmAreaSunny );
                this.AddSkyTypes( 1, SkyType.WarmAreaRainy );
                this.AddModern5th_IndustrialRevolutionGrasslandsMonsters();
                this.OutdoorMapStyle = InteriorGenerationStyle.ExteriorGrasslands_256_55;
                this.MinimumNumberOfGroundLevelChunks *= 2;
                this.MaximumNumberOfGroundLevelChunks *= 2;
                this.FromTimePeriod = TimePeriod.Modern5th_IndustrialRevolution;
                this.StartingUndergroundPercentageOfTheTimeToSeedTopSolidPlatforms = 80;
                this.Backdrop1 = Game.Instance.LoadImage( "Backdrops/GrasslandsBackdrop", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );
                this.Backdrop2 = Game.Instance.LoadImage( "Backdrops/GrasslandsBackdrop2", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );

                this.StandardInteriorGenerationDataForMissions = new InteriorGenerationData( new DungeonGenerationData(), "MissionsGrasslands" );
                break;
            // Same monster set and music as Grasslands. The differences are an extra middle-layer
            // tree image, an 8:1 sky mix, a mostly linear dungeon, a starting seed percentage of
            // 60 and a backdrop offset of 100.
            case RegionType.GrasslandsWithTreeClumps:
                this.SetWorldMapBackground( "Grassland" );
                this.MiddlelayImage = Game.Instance.LoadImage( "RegionIcons/GrasslandTreeClumps", 256, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat, false );
                this.MusicTypesSurface = new MusicType[1] { MusicType.WindAndMusic };
                this.MusicTypesUnderground = new MusicType[] { MusicType.InteriorQuietMenacing, MusicType.Cave, MusicType.UrbanMix, MusicType.UrbanMix2, MusicType.UndergroundTheme };
                this.MusicTypesInterior = new MusicType[] { MusicType.InteriorQuiet, MusicType.Wilderness, MusicType.InsideRuralBuilding };
                this.AddSkyTypes( 8, SkyType.WarmAreaSunny );
                this.AddSkyTypes( 1, SkyType.WarmAreaRainy );
                this.AddModern5th_IndustrialRevolutionGrasslandsMonsters();
                this.OutdoorMapStyle = InteriorGenerationStyle.ExteriorGrasslands_256_55;
                this.MinimumNumberOfGroundLevelChunks *= 2;
                this.MaximumNumberOfGroundLevelChunks *= 2;
                this.UndergroundDungeonStyle = DungeonGenerationStyle.UndergroundMostlyLinear;
                this.FromTimePeriod = TimePeriod.Modern5th_IndustrialRevolution;
                this.StartingUndergroundPercentageOfTheTimeToSeedTopSolidPlatforms = 60;
                this.Backdrop1 = Game.Instance.LoadImage( "Backdrops/GrasslandsWithTreesBackdrop", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );
                this.Backdrop2 = Game.Instance.LoadImage( "Backdrops/GrasslandsWithTreesBackdrop2", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );

                this.StandardInteriorGenerationDataForMissions = new InteriorGenerationData( new DungeonGenerationData(), "MissionsGrasslands" );
                this.ParallaxBackdropMinOffsets = 100;
                break;
            // Cold severity of 100 before the platforms run out, the IceAgeUnderground type, and a
            // per-depth reduction of 10 instead of 20. The sky list holds two light-snow entries
            // and one clear entry.
            case RegionType.IceAgeSnowyPlains:
                this.SetWorldMapBackground( "IceAgeSnowyPlains" );
                this.MusicTypesSurface = new MusicType[1] { MusicType.WindAndMusic };
                this.MusicTypesUnderground = new MusicType[] { MusicType.DarkSnowfields, MusicType.Cave, MusicType.UrbanMix, MusicType.UrbanMix2, MusicType.UndergroundTheme };
                this.MusicTypesInterior = new MusicType[] { MusicType.SnowyWoodlands, MusicType.InsideIceAgeBuilding, MusicType.OutdoorCityTheme };
                this.AddSkyTypes( 2, SkyType.IceAgeSkyLightSnow );
                this.AddSkyTypes( 1, SkyType.IceAgeSky );
                this.AddModern9th_IceAgeMonsters();
                this.OutdoorMapStyle = InteriorGenerationStyle.ExteriorIceAge_160_80;
                this.FromTimePeriod = TimePeriod.Modern9th_IceAge;
                this.ColdSeverityBeforeTopSolidPlatformsRunOut = 100;
                this.UndergroundTypeBeforeTopSolidPlatformsRunOut = "IceAgeUnderground";
                this.AmountToReduceUndergroundPercentageOfTheTimeToSeedTopSolidPlatformsPerDepth = 10;
                this.Backdrop1 = Game.Instance.LoadImage( "Backdrops/SnowyPlainsBackdrop", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );
                this.Backdrop2 = Game.Instance.LoadImage( "Backdrops/SnowyPlainsBackdrop2", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );

                this.StandardInteriorGenerationDataForMissions = new InteriorGenerationData( new DungeonGenerationData(), "MissionsIceAge" );
                this.GroundSoundType = "Snow";
                break;
            // Differs from the snowy plains by a tree overlay with zero scroll speed, a starting
            // seed percentage of 90 and a per-depth reduction of 15.
            case RegionType.IceAgeSnowyWoods:
                this.SetWorldMapBackground( "IceAgeSnowyPlains" );
                this.MusicTypesSurface = new MusicType[1] { MusicType.WindAndMusic };
                this.OverlayImage = Game.Instance.LoadImage( "RegionIcons/IceAgeSnowyWoods", 256, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat, false );
                this.MusicTypesUnderground = new MusicType[] { MusicType.DarkSnowfields, MusicType.Cave, MusicType.UrbanMix, MusicType.UrbanMix2, MusicType.UndergroundTheme };
                this.MusicTypesInterior = new MusicType[] { MusicType.SnowyWoodlands, MusicType.InsideIceAgeBuilding, MusicType.OutdoorCityTheme };
                this.AddSkyTypes( 2, SkyType.IceAgeSkyLightSnow );
                this.AddSkyTypes( 1, SkyType.IceAgeSky );
                this.AddModern9th_IceAgeMonsters();
                this.OutdoorMapStyle = InteriorGenerationStyle.ExteriorIceAge_160_80;
                this.FromTimePeriod = TimePeriod.Modern9th_IceAge;
                this.ColdSeverityBeforeTopSolidPlatformsRunOut = 100;
                this.UndergroundTypeBeforeTopSolidPlatformsRunOut = "IceAgeUnderground";
                this.StartingUndergroundPercentageOfTheTimeToSeedTopSolidPlatforms = 90;
                this.AmountToReduceUndergroundPercentageOfTheTimeToSeedTopSolidPlatformsPerDepth = 15;
                this.Backdrop1 = Game.Instance.LoadImage( "Backdrops/SnowyForestBackdrop", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );
                this.Backdrop2 = Game.Instance.LoadImage( "Backdrops/SnowyForestBackdrop2", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );

                this.StandardInteriorGenerationDataForMissions = new InteriorGenerationData( new DungeonGenerationData(), "MissionsIceAge" );
                this.GroundSoundType = "Snow";
                break;
            // Uses the snowy-plains world map background with a thawing middle layer, half the
            // cold severity (50) and a thawing underground type. No surface music is assigned, so
            // MusicTypesSurface stays null. It is excluded from the demo list.
            case RegionType.IceAgeThawingPlains:
                this.SetWorldMapBackground( "IceAgeSnowyPlains" );
                this.MiddlelayImage = Game.Instance.LoadImage( "RegionIcons/IceAgeThawingPlains", 256, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat, false );
                this.MusicTypesUnderground = new MusicType[] { MusicType.DarkSnowfields, MusicType.Cave, MusicType.UrbanMix, MusicType.UrbanMix2, MusicType.UndergroundTheme };
                this.MusicTypesInterior = new MusicType[] { MusicType.SnowyWoodlands, MusicType.InsideIceAgeBuilding, MusicType.HighTechnology, MusicType.HighTechnology };
                this.AddSkyTypes( 4, SkyType.ThawingSky );
                this.AddSkyTypes( 1, SkyType.ThawingLightSnow );
                this.AddModern9th_IceAgeThawingMonsters();
                this.OutdoorMapStyle = InteriorGenerationStyle.ExteriorIceAgeThawing_160_80;
                this.FromTimePeriod = TimePeriod.Modern9th_IceAge;
                this.ColdSeverityBeforeTopSolidPlatformsRunOut = 50;
                this.UndergroundTypeBeforeTopSolidPlatformsRunOut = "IceAgeThawingUnderground";
                this.IsDemoRegionType = false;
                this.Backdrop1 = Game.Instance.LoadImage( "Backdrops/ThawingPlainsBackdrop", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );
                this.Backdrop2 = Game.Instance.LoadImage( "Backdrops/ThawingPlainsBackdrop2", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );

                this.StandardInteriorGenerationDataForMissions = new InteriorGenerationData( new DungeonGenerationData(), "MissionsThawing" );
                this.GroundSoundType = "Snow";
                break;
            // Combines the thawing middle layer with the snowy-woods overlay. It shares the
            // thawing monsters, music and severity, but loads forest backdrops.
            case RegionType.IceAgeThawingWoods:
                this.SetWorldMapBackground( "IceAgeSnowyPlains" );
                this.MiddlelayImage = Game.Instance.LoadImage( "RegionIcons/IceAgeThawingPlains", 256, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat, false );
                this.OverlayImage = Game.Instance.LoadImage( "RegionIcons/IceAgeSnowyWoods", 256, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat, false );
                this.MusicTypesUnderground = new MusicType[] { MusicType.DarkSnowfields, MusicType.Cave, MusicType.UrbanMix, MusicType.UrbanMix2, MusicType.UndergroundTheme };
                this.MusicTypesInterior = new MusicType[] { MusicType.SnowyWoodlands, MusicType.InsideIceAgeBuilding, MusicType.HighTechnology, MusicType.HighTechnology };
                this.AddSkyTypes( 4, SkyType.ThawingSky );
                this.AddSkyTypes( 1, SkyType.ThawingLightSnow );
                this.AddModern9th_IceAgeThawingMonsters();
                this.OutdoorMapStyle = InteriorGenerationStyle.ExteriorIceAgeThawing_160_80;
                this.FromTimePeriod = TimePeriod.Modern9th_IceAge;
                this.ColdSeverityBeforeTopSolidPlatformsRunOut = 50;
                this.UndergroundTypeBeforeTopSolidPlatformsRunOut = "IceAgeThawingUnderground";
                this.IsDemoRegionType = false;
                this.Backdrop1 = Game.Instance.LoadImage( "Backdrops/ThawingForestBackdrop", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );
                this.Backdrop2 = Game.Instance.LoadImage( "Backdrops/ThawingForestBackdrop2", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );

                this.StandardInteriorGenerationDataForMissions = new InteriorGenerationData( new DungeonGenerationData(), "MissionsThawing" );
                this.GroundSoundType = "Snow";
                break;
            // The only sky entry is JunkyardGreenClouds, so its count of 4 does not change the
            // outcome. A small green cloud overlay scrolls at -15 and -5 per unit of
            // GameDeltaTime.
            case RegionType.JunkyardCrates:
                this.SetWorldMapBackground( "JunkyardCrates" );
                this.MusicTypesSurface = new MusicType[1] { MusicType.WindAndMusic };
                this.MusicTypesUnderground = new MusicType[] { MusicType.Cave, MusicType.UrbanMix, MusicType.UrbanMix2, MusicType.Labyrinth, MusicType.Labyrinth, MusicType.UndergroundTheme };
                this.MusicTypesInterior = new MusicType[] { MusicType.HighTechnology, MusicType.UrbanMix, MusicType.UrbanMix2, MusicType.Labyrinth, MusicType.Labyrinth };
                this.AddSkyTypes( 4, SkyType.JunkyardGreenClouds );
                this.AddModern30th_AfterPeopleJunkyardMonsters();
                this.OutdoorMapStyle = InteriorGenerationStyle.ExteriorJunkyard_256_100;
                this.OverlayImage = Game.Instance.LoadImage( "RegionIcons/GreenClouds", 64, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat, false );
                this.OverlayUVSpeedX = -15;
                this.OverlayUVSpeedY = -5;
                this.FromTimePeriod = TimePeriod.Modern30th_AfterPeople;
                this.Backdrop1 = Game.Instance.LoadImage( "Backdrops/JunkyardBackdrop", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );
                this.Backdrop2 = Game.Instance.LoadImage( "Backdrops/JunkyardBackdrop2", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );

                this.StandardInteriorGenerationDataForMissions = new InteriorGenerationData( new DungeonGenerationData(), "MissionsJunkyard" );
                this.ParallaxBackdropMinOffsets = 400;
                this.GroundSoundType = "HardSurface";
                break;
            case RegionType.SmallTown:
                this.SetWorldMapBackground( "SmallTown" );
                this.MusicTypesSurface = new MusicType[1] { MusicType.WindAndMusic };
                this.MusicTypesUnderground = new MusicType[] { MusicType.Cave, MusicType.UrbanMix, MusicType.UrbanMix2, MusicType.Labyrinth, MusicType.Labyrinth, MusicType.UndergroundTheme };
                this.MusicTypesInterior = new MusicType[] { MusicType.Suburbs, MusicType.Suburbs, MusicType.OutdoorCityTheme, MusicType.ChinaTheme };
                this.AddSkyTypes( 3, SkyType.WarmAreaSunny );
                this.AddSkyTypes( 1, SkyType.WarmAreaRainy );
                this.AddModern6th_ContemporarySmallTownMonsters();
                this.OutdoorMapStyle = InteriorGenerationStyle.ExteriorSmallTown_200_80;
                this.FromTimePeriod = TimePeriod.Modern6th_Contemporary;
                this.Backdrop1 = Game.Instance.LoadImage( "Backdrops/SmallTownBackdrop", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );
                this.Backdrop2 = Game.Instance.LoadImage( "Backdrops/SmallTownBackdrop2", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );

                this.StandardInteriorGenerationDataForMissions = new InteriorGenerationData( new DungeonGenerationData(), "MissionsSmallTown" );
                this.ParallaxBackdropMinOffsets = 100;
                break;
            // The single-track music arrays and single sky type leave no variety. The additive red
            // overlay scrolls at -30 and 10. Both dungeon depth bounds are -1, human-usable sites
            // are off, and the starting seed percentage is 0.
            case RegionType.LavaFlats:
                this.SetWorldMapBackground( "LavaFlats" );
                this.MusicTypesSurface = new MusicType[1] { MusicType.LavaAmbientTrack };
                this.MusicTypesUnderground = new MusicType[1] { MusicType.Lava };
                this.MusicTypesInterior = new MusicType[1] { MusicType.Lava };
                this.AddSkyTypes( 1, SkyType.LavaFlats );
                this.AddAncientUnknown_WildGardenAgeLavaFlatsMonsters();
                this.OutdoorMapStyle = InteriorGenerationStyle.ExteriorLavaFlats_200_44;
                this.UndergroundMapStyle = InteriorGenerationStyle.UndergroundDirty_100_100;
                this.OverlayImage = Game.Instance.LoadImage( "RegionIcons/RedClouds", 64, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat, false );
                this.OverlayShader = ShaderType.Additive;
                this.OverlayUVSpeedX = -30;
                this.OverlayUVSpeedY = 10;

                this.MinimumUndergroundDungeonDepth = -1;
                this.MaximumUndergroundDungeonDepth = -1;
                this.CanIncludeHumanUsableSites = false;
                this.FromTimePeriod = TimePeriod.AncientUnknown_WildGardenAge;
                this.HeatSeverityBeforeTopSolidPlatformsRunOut = 50;
                this.UndergroundTypeBeforeTopSolidPlatformsRunOut = "LavaFlatsUnderground";
                this.StartingUndergroundPercentageOfTheTimeToSeedTopSolidPlatforms = 0;
                this.OutdoorBossMapStyle = InteriorGenerationStyle.OutdoorBossArenaHardToTraverse;
                this.Backdrop1 = Game.Instance.LoadImage( "Backdrops/LavaBackdrop", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );
                this.Backdrop2 = Game.Instance.LoadImage( "Backdrops/LavaBackdrop2", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );

                this.StandardInteriorGenerationDataForMissions = new InteriorGenerationData( new DungeonGenerationData(), "MissionsLavaFlats" );
                this.ParallaxBackdropMinOffsets = 200;
                this.GroundSoundType = "HardSurface";
                break;
            // Music and sky differ only in weighting, with four burning entries to one
            // blowing-sand entry. The desert monster method fills each bag with a single colour,
            // so every draw yields citrine or yellow.
            case RegionType.Desert:
                this.SetWorldMapBackground( "Desert" );
                this.MusicTypesSurface = new MusicType[1] { MusicType.DesertAmbientTrack };
                this.MusicTypesUnderground = new MusicType[1] { MusicType.Desert };
                this.MusicTypesInterior = new MusicType[1] { MusicType.Desert };
                this.AddSkyTypes( 4, SkyType.DesertBurning );
                this.AddSkyTypes( 1, SkyType.DesertBlowingSand );
                this.AddAncient4th_BronzeAgeDesertMonsters();
                this.OutdoorMapStyle = InteriorGenerationStyle.ExteriorDesert_256_128;
                this.MinimumNumberOfGroundLevelChunks *= 2;
                this.MaximumNumberOfGroundLevelChunks *= 2;
                this.UndergroundDungeonStyle = DungeonGenerationStyle.UndergroundMostlyLinear;
                this.FromTimePeriod = TimePeriod.Ancient4th_BronzeAge;
                this.UndergroundTypeBeforeTopSolidPlatformsRunOut = "DesertUnderground";
                this.Backdrop1 = Game.Instance.LoadImage( "Backdrops/DesertBackdrop", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );
                this.Backdrop2 = Game.Instance.LoadImage( "Backdrops/DesertBackdrop2", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );

                this.StandardInteriorGenerationDataForMissions = new InteriorGenerationData( new DungeonGenerationData(), "MissionsDesert" );
                this.ParallaxBackdropMinOffsets = 200;
                break;
            // Uses the hard-to-traverse boss arena and doubled ground chunks, and is excluded from
            // the demo list. Underground and interior music both use the single
            // DeepForestDecidious track.
            case RegionType.TemperateForestDeciduous:
                this.SetWorldMapBackground( "TemperateForestDeciduous" );
                this.MusicTypesSurface = new MusicType[1] { MusicType.WindAndMusic };
                this.MusicTypesUnderground = new MusicType[1] { MusicType.DeepForestDecidious };
                this.MusicTypesInterior = new MusicType[1] { MusicType.DeepForestDecidious };
                this.AddSkyTypes( 3, SkyType.WarmAreaSunny );
                this.AddSkyTypes( 1, SkyType.WarmAreaRainy );
                this.AddAncient3rd_TimeOfMagicForestMonsters();
                this.OutdoorMapStyle = InteriorGenerationStyle.ExteriorAdvancedDarkForest_256_90;
                this.MinimumNumberOfGroundLevelChunks *= 2;
                this.MaximumNumberOfGroundLevelChunks *= 2;
                this.IsDemoRegionType = false;
                this.FromTimePeriod = TimePeriod.Ancient3rd_TimeOfMagic;
                this.OutdoorBossMapStyle = InteriorGenerationStyle.OutdoorBossArenaHardToTraverse;
                this.Backdrop1 = Game.Instance.LoadImage( "Backdrops/DeciduousForestBackdrop", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );
                this.Backdrop2 = Game.Instance.LoadImage( "Backdrops/DeciduousForestBackdrop2", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );

                this.StandardInteriorGenerationDataForMissions = new InteriorGenerationData( new DungeonGenerationData(), "MissionsDeciduousForest" );
                break;
            // Like the deciduous forest in sizing and music layout, but with the pre-industrial
            // monster set and the ExteriorDarkForest style, and it keeps the default boss arena.
            case RegionType.TemperateForestEvergreen:
                this.SetWorldMapBackground( "TemperateForestEvergreen" );
                this.MusicTypesSurface = new MusicType[1] { MusicType.WindAndMusic };
                this.MusicTypesUnderground = new MusicType[1] { MusicType.DeepForestEvergreen };
                this.MusicTypesInterior = new MusicType[1] { MusicType.DeepForestEvergreen };
                this.AddSkyTypes( 3, SkyType.WarmAreaSunny );
                this.AddSkyTypes( 1, SkyType.WarmAreaRainy );
                this.AddModern4th_PreIndustrialForestMonsters();
                this.OutdoorMapStyle = InteriorGenerationStyle.ExteriorDarkForest_256_25;
                this.MinimumNumberOfGroundLevelChunks *= 2;
                this.MaximumNumberOfGroundLevelChunks *= 2;
                this.IsDemoRegionType = false;
                this.FromTimePeriod = TimePeriod.Modern4th_PreIndustrial;
                this.Backdrop1 = Game.Instance.LoadImage( "Backdrops/ForestBackdrop", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );
                this.Backdrop2 = Game.Instance.LoadImage( "Backdrops/ForestBackdrop2", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );

                this.StandardInteriorGenerationDataForMissions = new InteriorGenerationData( new DungeonGenerationData(), "MissionsEvergreenForest" );
                break;
            // Rain is the only sky type. Doubled ground chunks, no human-usable sites and a
            // ShallowWater ground sound.
            case RegionType.Swamp:
                this.SetWorldMapBackground( "Swamp" );
                this.MusicTypesSurface = new MusicType[1] { MusicType.SwampAmbientTrack };
                this.MusicTypesUnderground = new MusicType[1] { MusicType.TheDeep };
                this.MusicTypesInterior = new MusicType[1] { MusicType.TheDeep };
                this.AddSkyTypes( 1, SkyType.WarmAreaRainy );
                this.AddAncient1st_MedievalSwampMonsters();
                this.OutdoorMapStyle = InteriorGenerationStyle.ExteriorSwamp_256_80;
                this.MinimumNumberOfGroundLevelChunks *= 2;
                this.MaximumNumberOfGroundLevelChunks *= 2;
                this.UndergroundDungeonStyle = DungeonGenerationStyle.UndergroundMostlyLinear;
                this.CanIncludeHumanUsableSites = false;
                this.IsDemoRegionType = false;
                this.FromTimePeriod = TimePeriod.Ancient1st_Medieval;
                this.OutdoorBossMapStyle = InteriorGenerationStyle.OutdoorBossArenaHardToTraverse;
                this.Backdrop1 = Game.Instance.LoadImage( "Backdrops/SwampBackdrop", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );
                this.Backdrop2 = Game.Instance.LoadImage( "Backdrops/SwampBackdrop2", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );

                this.StandardInteriorGenerationDataForMissions = new InteriorGenerationData( new DungeonGenerationData(), "MissionsSwamp" );
                this.ParallaxBackdropMinOffsets = 400;
                this.GroundSoundType = "ShallowWater";
                break;
            // The only region with a population floor of 4000. Depth bounds are -1, and both
            // underground names are TheDeepUnderground. Heat after the platforms run out is reset
            // to 0, so it does not pick up the default 100.
            case RegionType.TheDeep:
                this.SetWorldMapBackground( "TheDeep" );
                this.MusicTypesSurface = new MusicType[1] { MusicType.WindAndMusic };
                this.MusicTypesUnderground = new MusicType[1] { MusicType.TheDeep };
                this.MusicTypesInterior = new MusicType[1] { MusicType.TheDeep };
                this.AddSkyTypes( 1, SkyType.BlackRain );
                this.AddAncient1st_MedievalTheDeepMonsters();
                this.OutdoorMapStyle = InteriorGenerationStyle.ExteriorTheDeep_128_256;
                this.UndergroundDungeonStyle = DungeonGenerationStyle.UndergroundMostlyLinear;
                this.MinimumUndergroundDungeonDepth = -1;
                this.MaximumUndergroundDungeonDepth = -1;
                this.CanIncludeHumanUsableSites = false;
                this.IsDemoRegionType = false;
                this.FromTimePeriod = TimePeriod.Ancient1st_Medieval;
                this.UndergroundTypeBeforeTopSolidPlatformsRunOut = "TheDeepUnderground";
                this.UndergroundTypeAfterTopSolidPlatformsRunOut = "TheDeepUnderground";
                this.HeatSeverityAfterTopSolidPlatformsRunOut = 0;
                this.StartingUndergroundPercentageOfTheTimeToSeedTopSolidPlatforms = 60;
                this.Backdrop1 = Game.Instance.LoadImage( "Backdrops/TheDeepBackdrop", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );
                this.Backdrop2 = Game.Instance.LoadImage( "Backdrops/TheDeepBackdrop2", 1024, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat );

                this.StandardInteriorGenerationDataForMissions = new InteriorGenerationData( new DungeonGenerationData(), "MissionsTheDeep" );
                this.ParallaxBackdropMinOffsets = 200;
                this.PopulationBudgetPerChunkFloor = 4000;
                this.OutdoorBossMapStyle = InteriorGenerationStyle.OutdoorBossArenaHardToTraverse;
                break;
            // Hostile, windstorm-immune and migration-immune water terrain, with no macrogame
            // locations or human-usable sites. The boss map reuses the outdoor ocean style, and
            // the world-map background scrolls with the water offsets.
            case RegionType.Ocean:
                this.SetWorldMapBackground( "Ocean" );

                this.UsesWaterUVOffsetsForWorldMapBackground = true;
                this.DrawsLinesBetweenSelfAndMissingRegions = false;

                this.IsHostileTerrain = true;
                this.IsImmuneToWindstorms = true;
                this.MusicTypesSurface = new MusicType[1] { MusicType.Ocean };
                this.MusicTypesUnderground = new MusicType[1] { MusicType.Ocean };
                this.MusicTypesInterior = new MusicType[1] { MusicType.Ocean };
                this.AddSkyTypes( 1, SkyType.WarmAreaSunny );
                this.AddAncientUnknown_WildGardenAgeOceanMonsters();
                this.OutdoorMapStyle = InteriorGenerationStyle.ExteriorOcean_256_70;
                this.OutdoorBossMapStyle = InteriorGenerationStyle.ExteriorOcean_256_70;
                this.UndergroundMapStyle = InteriorGenerationStyle.UndergroundUnderwaterClean_100_100;
                this.CanIncludeMacrogameLocations = false;
                this.CanIncludeHumanUsableSites = false;
                this.IsDemoRegionType = false;
                this.UsesUnderwaterMonsterNests = true;

                this.IsWaterTerrain = true;
                this.FromTimePeriod = TimePeriod.AncientUnknown_WildGardenAge;
                this.UndergroundTypeBeforeTopSolidPlatformsRunOut = "OceanUnderground";
                this.UndergroundTypeAfterTopSolidPlatformsRunOut = "OceanUnderground";
                this.HeatSeverityAfterTopSolidPlatformsRunOut = 0;
                this.StartingUndergroundPercentageOfTheTimeToSeedTopSolidPlatforms = 0;

                this.StandardInteriorGenerationDataForMissions = new InteriorGenerationData( new DungeonGenerationData(), "MissionsOcean" );
                this.IsImmuneToMigration = true;
                this.IsTerrainUponWhichThePlayerWouldBeUsingAtACanoe = true;
                break;
            // A shallower water region that keeps CanIncludeMacrogameLocations and human-usable
            // sites. It adds a middle-layer image and uses its own outdoor, boss and underground
            // styles.
            case RegionType.OceanShallows:
                this.SetWorldMapBackground( "Ocean" );

                this.UsesWaterUVOffsetsForWorldMapBackground = true;
                this.DrawsLinesBetweenSelfAndMissingRegions = false;

                this.MiddlelayImage = Game.Instance.LoadImage( "RegionIcons/OceanShallows", 256, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat, false );
                this.MusicTypesSurface = new MusicType[1] { MusicType.WindAndMusic};
                this.MusicTypesUnderground = new MusicType[1] { MusicType.Ocean };
                this.MusicTypesInterior = new MusicType[1] { MusicType.Ocean };
                this.AddSkyTypes( 1, SkyType.WarmAreaSunny );
                this.AddModern6th_ContemporaryOceanShallowsMonsters();
                this.OutdoorMapStyle = InteriorGenerationStyle.ExteriorOceanShallows_256_140;
                this.OutdoorBossMapStyle = InteriorGenerationStyle.ExteriorOceanShallowsBoss_140_100;
                this.UndergroundMapStyle = InteriorGenerationStyle.UndergroundOceanShallows_200_100;
                this.IsDemoRegionType = false;
                this.UsesUnderwaterMonsterNests = true;

                this.FromTimePeriod = TimePeriod.Modern6th_Contemporary;
                this.UndergroundTypeBeforeTopSolidPlatformsRunOut = "OceanUnderground";
                this.UndergroundTypeAfterTopSolidPlatformsRunOut = "OceanUnderground";
                this.HeatSeverityAfterTopSolidPlatformsRunOut = 0;
                this.StartingUndergroundPercentageOfTheTimeToSeedTopSolidPlatforms = 0;

                this.StandardInteriorGenerationDataForMissions = new InteriorGenerationData( new DungeonGenerationData(), "MissionsOcean" );
                this.IsTerrainUponWhichThePlayerWouldBeUsingAtACanoe = true;
                break;
            // A marker region that the player does not enter. Setting
            // TakesAlternateActionWhenPlayerTriesToEnter makes the constructor skip the validation
            // block. Together with the two cleared flags, this suppresses every missing-field
            // report for its absent music, monsters, sky, map style and mission data. It still
            // gets a name and a menu icon.
            case RegionType.DeepSeaPort:
                need_background_image = false; //this one doesn't have its own background image

                this.IsHostileTerrain = false;
                this.TakesAlternateActionWhenPlayerTriesToEnter = true;

                this.DrawsLinesBetweenSelfAndMissingRegions = false;

                this.IsImmuneToWindstorms = true;
                this.TopmostIconImage = Game.Instance.LoadImage( "RegionIcons/DeepSeaPort", 64, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat, false );
                //don't need music because we don't go here!
                //don't need monsters because we don't go here!
                this.CanIncludeMacrogameLocations = false;
                this.CanIncludeHumanUsableSites = false;
                this.IsDemoRegionType = false;

                this.FromTimePeriod = TimePeriod.Modern9th_IceAge;
                //don't need the rest of this because we don't go here!

                this.StandardInteriorGenerationDataForMissions = null;
                this.IsTerrainUponWhichThePlayerWouldBeUsingAtACanoe = true;
                need_interior_data_for_missions = false;
                break;
                // Any enum value without a case throws, and the exception escapes Initialize. A
                // new RegionType therefore needs a case here before the game can start.
                default:
                    throw new System.Exception( "RegionTypeData.ctor: no switch case defined for RegionType '" + this.Type + "'!" );
        }
        
        // The language keys are built from the enum name. Renaming an enum value changes the key
        // that is looked up.
        if ( names ) {
            this.Name = Language.Current.GetValue( "RegionType_Name_" + this.Type.ToString() );
            this.Description = Language.Current.GetValue( "RegionType_Description_" + this.Type.ToString() );
        }

        // Reports rather than throws, so construction carries on with null mission data.
        if ( need_interior_data_for_missions && this.StandardInteriorGenerationDataForMissions == null )
            ZenmevelDebugging.TellTheDeveloper( "No StandardInteriorGenerationDataForMissions set for " + this.Type + "!" );

        // The icon path also comes from the enum name, and it is loaded uncompressed with clamp
        // wrapping, unlike the repeat-wrapped map images.
        if ( menuIcons )
            this.MenuIcon = Game.Instance.LoadImage( "RegionIcons/MenuIcons/" + this.Type, 256, CompressionType.None, UnityEngine.TextureWrapMode.Clamp );
        if ( need_background_image && this.WorldMapBackground == null )
            ZenmevelDebugging.TellTheDeveloper( "No WorldMapBackground set for " + this.Type + "!" );

        // These checks only report to the developer, except for a missing outdoor style, which is
        // also replaced so the record stays usable.
        if ( !this.TakesAlternateActionWhenPlayerTriesToEnter ) {
            if ( this.OutdoorMapStyle == InteriorGenerationStyle.None ) {
                this.OutdoorMapStyle = InteriorGenerationStyle.ExteriorIceAge_160_80;
                ZenmevelDebugging.TellTheDeveloper( "No outdoor map style set for " + this.Type + "!" );
            }

            if ( this.AllowedSkyTypes.Count == 0 )
                ZenmevelDebugging.TellTheDeveloper( "RegionTypeData.ctor: no sky types set up for RegionType '" + this.Type + "'!" );

            if ( !this.GemVeins.GetHasItems() )
                ZenmevelDebugging.TellTheDeveloper( "No GemVeins set for " + this.Type + "!" );
            if ( !this.NonHearthGuardianStones.GetHasItems() )
                ZenmevelDebugging.TellTheDeveloper( "No NonHearthGuardianStones set for " + this.Type + "!" );
            if ( !this.NeutralIlariStones.GetHasItems() )
                ZenmevelDebugging.TellTheDeveloper( "No NeutralIlariStones set for " + this.Type + "!" );
            if ( !this.ConsciousnessShards.GetHasItems() )
                ZenmevelDebugging.TellTheDeveloper( "No ConsciousnessShards set for " + this.Type + "!" );
        }
    }

    #region Monsters
    /// <summary>
    /// Sea creatures plus the two overlords that every monster method adds. Gems, shards and both
    /// stone kinds use purple at count 3 and red at count 1.
    /// </summary>
    private void AddAncientUnknown_WildGardenAgeOceanMonsters() {
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Jellyfish );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantJellyfish );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SeaWorm );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Carp );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.WhaleBlue );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.WhaleBlack );
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotOverlord );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.DraconiteOverlord );

        this.GemVeins.AddItems( 3, GameEntityType.PurpleDispersiaVein );
            this.GemVeins.AddItems( 1, GameEntityType.RedRubyVein );
        this.ConsciousnessShards.AddItems( 3, MaterialType.ConsciousnessShardPurple );
            this.ConsciousnessShards.AddItems( 1, MaterialType.ConsciousnessShardRed );
        this.NonHearthGuardianStones.AddItems( 3, GameEntityType.PurpleDispersiaGuardianStone );
            this.NonHearthGuardianStones.AddItems( 1, GameEntityType.RedRubyGuardianStone );
        this.NeutralIlariStones.AddItems( 3, GameEntityType.PurpleDispersiaNeutralIlariStone );
            this.NeutralIlariStones.AddItems( 1, GameEntityType.RedRubyNeutralIlariStone );
    }

    /// <summary>
    /// Fire and amoeba types for LavaFlats. All four bags are red at 3 and purple at 1, the reverse
    /// of the ocean mix.
    /// </summary>
    private void AddAncientUnknown_WildGardenAgeLavaFlatsMonsters() {
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.FireBat );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Utahraptor );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantAmoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantRedAmoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantGreenAmoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantShadowBat );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GreenFairy );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.RedFairy );
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotOverlord );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.DraconiteOverlord );

        this.GemVeins.AddItems( 3, GameEntityType.RedRubyVein );
            this.GemVeins.AddItems( 1, GameEntityType.PurpleDispersiaVein );
        this.ConsciousnessShards.AddItems( 3, MaterialType.ConsciousnessShardRed );
            this.ConsciousnessShards.AddItems( 1, MaterialType.ConsciousnessShardPurple );
        this.NonHearthGuardianStones.AddItems( 3, GameEntityType.RedRubyGuardianStone );
            this.NonHearthGuardianStones.AddItems( 1, GameEntityType.PurpleDispersiaGuardianStone );
        this.NeutralIlariStones.AddItems( 3, GameEntityType.RedRubyNeutralIlariStone );
            this.NeutralIlariStones.AddItems( 1, GameEntityType.PurpleDispersiaNeutralIlariStone );
    }

    /// <summary>
    /// Adds Bat and FireBat alongside the desert burrower. Each bag holds a single citrine or
    /// yellow entry, so counts of 3 versus 1 make no difference.
    /// </summary>
    private void AddAncient4th_BronzeAgeDesertMonsters() {
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.DesertBurrower );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Esper );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantAmoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantRedAmoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantGreenAmoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantShadowBat );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GreenFairy );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.RedFairy );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Bat );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.FireBat );
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotOverlord );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.DraconiteOverlord );
        this.GemVeins.AddItems( 3, GameEntityType.YellowCitrineVein );
        this.ConsciousnessShards.AddItems( 3, MaterialType.ConsciousnessShardYellow );
        this.NonHearthGuardianStones.AddItems( 1, GameEntityType.YellowCitrineGuardianStone );
        this.NeutralIlariStones.AddItems( 1, GameEntityType.YellowCitrineNeutralIlariStone );
    }

    /// <summary>
    /// Green at 3 and yellow at 1 for veins, shards and neutral stones. The non-hearth guardian
    /// stones hold only yellow citrine.
    /// </summary>
    private void AddAncient3rd_TimeOfMagicForestMonsters() {
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Esper );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.WaterEsper );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Bat );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.FireBat );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Amoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.RedAmoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantAmoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantRedAmoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantGreenAmoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantShadowBat );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GreenFairy );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.RedFairy );
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotOverlord );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.DraconiteOverlord );
        this.GemVeins.AddItems( 3, GameEntityType.GreenJadeVein );
            this.GemVeins.AddItems( 1, GameEntityType.YellowCitrineVein );
        this.ConsciousnessShards.AddItems( 3, MaterialType.ConsciousnessShardGreen );
            this.ConsciousnessShards.AddItems( 1, MaterialType.ConsciousnessShardYellow );
        this.NonHearthGuardianStones.AddItems( 1, GameEntityType.YellowCitrineGuardianStone );
        this.NeutralIlariStones.AddItems( 3, GameEntityType.GreenJadeNeutralIlariStone );
            this.NeutralIlariStones.AddItems( 1, GameEntityType.YellowCitrineNeutralIlariStone );
    }

    /// <summary>
    /// Blue at 3 and green at 1, except that the non-hearth guardian stones hold only blue
    /// sapphire.
    /// </summary>
    private void AddAncient1st_MedievalSwampMonsters() {
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.WillOTheWisp );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Esper );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.WaterEsper );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Bat );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.FireBat );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantAmoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantRedAmoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantGreenAmoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantShadowBat );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GreenFairy );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.RedFairy );
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotOverlord );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.DraconiteOverlord );
        this.GemVeins.AddItems( 3, GameEntityType.BlueSapphireVein );
            this.GemVeins.AddItems( 1, GameEntityType.GreenJadeVein );
        this.ConsciousnessShards.AddItems( 3, MaterialType.ConsciousnessShardBlue );
            this.ConsciousnessShards.AddItems( 1, MaterialType.ConsciousnessShardGreen );
        this.NonHearthGuardianStones.AddItems( 3, GameEntityType.BlueSapphireGuardianStone );
        this.NeutralIlariStones.AddItems( 3, GameEntityType.BlueSapphireNeutralIlariStone );
            this.NeutralIlariStones.AddItems( 1, GameEntityType.GreenJadeNeutralIlariStone );
    }

    /// <summary>
    /// White at 3 and blue at 1 in all four bags, the same pairing as the thawing ice age set.
    /// </summary>
    private void AddAncient1st_MedievalTheDeepMonsters() {
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Esper );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.WaterEsper );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Bat );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.FireBat );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantAmoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantRedAmoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantGreenAmoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantShadowBat );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GreenFairy );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.RedFairy );
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotOverlord );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.DraconiteOverlord );
        this.GemVeins.AddItems( 3, GameEntityType.WhiteOpalVein );
            this.GemVeins.AddItems( 1, GameEntityType.BlueSapphireVein );
            this.ConsciousnessShards.AddItems( 3, MaterialType.ConsciousnessShardWhite );
                this.ConsciousnessShards.AddItems( 1, MaterialType.ConsciousnessShardBlue );
        this.NonHearthGuardianStones.AddItems( 3, GameEntityType.WhiteOpalGuardianStone );
            this.NonHearthGuardianStones.AddItems( 1, GameEntityType.BlueSapphireGuardianStone );
        this.NeutralIlariStones.AddItems( 3, GameEntityType.WhiteOpalNeutralIlariStone );
            this.NeutralIlariStones.AddItems( 1, GameEntityType.BlueSapphireNeutralIlariStone );
    }

    /// <summary>
    /// Adds Eagle alongside the shared forest creatures. Red at 3 and green at 1, with non-hearth
    /// guardian stones only red.
    /// </summary>
    private void AddModern4th_PreIndustrialForestMonsters() {
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Esper );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.WaterEsper );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Eagle );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Bat );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.FireBat );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Amoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.RedAmoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantAmoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantRedAmoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantGreenAmoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantShadowBat );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GreenFairy );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.RedFairy );
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotOverlord );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.DraconiteOverlord );
        this.GemVeins.AddItems( 3, GameEntityType.RedRubyVein );
            this.GemVeins.AddItems( 1, GameEntityType.GreenJadeVein );
        this.ConsciousnessShards.AddItems( 3, MaterialType.ConsciousnessShardRed );
            this.ConsciousnessShards.AddItems( 1, MaterialType.ConsciousnessShardGreen );
        this.NonHearthGuardianStones.AddItems( 3, GameEntityType.RedRubyGuardianStone );
        this.NeutralIlariStones.AddItems( 3, GameEntityType.RedRubyNeutralIlariStone );
            this.NeutralIlariStones.AddItems( 1, GameEntityType.GreenJadeNeutralIlariStone );
    }

    /// <summary>
    /// The only method that also lists SkelebotGiant before the overlords. Green at 3 and yellow at
    /// 1, with non-hearth guardian stones only yellow.
    /// </summary>
    private void AddModern5th_IndustrialRevolutionGrasslandsMonsters() {
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.ClockworkProbe );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Esper );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.WaterEsper );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Amoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.RedAmoeba );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.CrippledDragon );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Rhino );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantShadowBat );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GreenFairy );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.RedFairy );
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotGiant );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotOverlord );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.DraconiteOverlord );
        this.GemVeins.AddItems( 3, GameEntityType.GreenJadeVein );
            this.GemVeins.AddItems( 1, GameEntityType.YellowCitrineVein );
        this.ConsciousnessShards.AddItems( 3, MaterialType.ConsciousnessShardGreen );
            this.ConsciousnessShards.AddItems( 1, MaterialType.ConsciousnessShardYellow );
        this.NonHearthGuardianStones.AddItems( 1, GameEntityType.YellowCitrineGuardianStone );
        this.NeutralIlariStones.AddItems( 3, GameEntityType.GreenJadeNeutralIlariStone );
            this.NeutralIlariStones.AddItems( 1, GameEntityType.YellowCitrineNeutralIlariStone );
    }

    /// <summary>
    /// Urban types plus the shared fliers. Purple at 3 and red at 1 in all four bags.
    /// </summary>
    private void AddModern6th_ContemporarySmallTownMonsters() {
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Esper );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.WaterEsper );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.UrbanCrawler );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotGiant );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.UrbanPredator );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.CrippledDragon );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantShadowBat );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GreenFairy );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.RedFairy );
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotOverlord );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.DraconiteOverlord );
        this.GemVeins.AddItems( 3, GameEntityType.PurpleDispersiaVein );
            this.GemVeins.AddItems( 1, GameEntityType.RedRubyVein );
        this.ConsciousnessShards.AddItems( 3, MaterialType.ConsciousnessShardPurple );
            this.ConsciousnessShards.AddItems( 1, MaterialType.ConsciousnessShardRed );
        this.NonHearthGuardianStones.AddItems( 3, GameEntityType.PurpleDispersiaGuardianStone );
            this.NonHearthGuardianStones.AddItems( 1, GameEntityType.RedRubyGuardianStone );
        this.NeutralIlariStones.AddItems( 3, GameEntityType.PurpleDispersiaNeutralIlariStone );
            this.NeutralIlariStones.AddItems( 1, GameEntityType.RedRubyNeutralIlariStone );
    }

    /// <summary>
    /// Three sea creatures plus the overlords, with the same purple-and-red weights as the ocean
    /// set.
    /// </summary>
    private void AddModern6th_ContemporaryOceanShallowsMonsters() {
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Jellyfish );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantJellyfish );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SeaWorm );
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotOverlord );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.DraconiteOverlord );
        this.GemVeins.AddItems( 3, GameEntityType.PurpleDispersiaVein );
            this.GemVeins.AddItems( 1, GameEntityType.RedRubyVein );
        this.ConsciousnessShards.AddItems( 3, MaterialType.ConsciousnessShardPurple );
            this.ConsciousnessShards.AddItems( 1, MaterialType.ConsciousnessShardRed );
        this.NonHearthGuardianStones.AddItems( 3, GameEntityType.PurpleDispersiaGuardianStone );
            this.NonHearthGuardianStones.AddItems( 1, GameEntityType.RedRubyGuardianStone );
        this.NeutralIlariStones.AddItems( 3, GameEntityType.PurpleDispersiaNeutralIlariStone );
            this.NeutralIlariStones.AddItems( 1, GameEntityType.RedRubyNeutralIlariStone );
    }

    /// <summary>
    /// Skelebot variants and ice creatures. Blue at 3 and white at 1 in all four bags.
    /// </summary>
    private void AddModern9th_IceAgeMonsters() {
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Skelebot );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotSniper );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.IceBat );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotDwarf );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.IcicleLeaper );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotGiant );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotCenturion );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.UrbanPredator );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.CrippledDragon );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantShadowBat );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GreenFairy );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.RedFairy );
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotOverlord );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.DraconiteOverlord );
        this.GemVeins.AddItems( 3, GameEntityType.BlueSapphireVein );
            this.GemVeins.AddItems( 1, GameEntityType.WhiteOpalVein );
        this.ConsciousnessShards.AddItems( 3, MaterialType.ConsciousnessShardBlue );
            this.ConsciousnessShards.AddItems( 1, MaterialType.ConsciousnessShardWhite );
        this.NonHearthGuardianStones.AddItems( 3, GameEntityType.BlueSapphireGuardianStone );
            this.NonHearthGuardianStones.AddItems( 1, GameEntityType.WhiteOpalGuardianStone );
        this.NeutralIlariStones.AddItems( 3, GameEntityType.BlueSapphireNeutralIlariStone );
            this.NeutralIlariStones.AddItems( 1, GameEntityType.WhiteOpalNeutralIlariStone );
    }

    /// <summary>
    /// The same entity list as the frozen ice age, but the colours are swapped to white at 3 and
    /// blue at 1.
    /// </summary>
    private void AddModern9th_IceAgeThawingMonsters() {
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Skelebot );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotSniper );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.IceBat );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotDwarf );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.IcicleLeaper );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotGiant );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotCenturion );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.UrbanPredator );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.CrippledDragon );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantShadowBat );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GreenFairy );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.RedFairy );
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotOverlord );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.DraconiteOverlord );
        this.GemVeins.AddItems( 3, GameEntityType.WhiteOpalVein );
            this.GemVeins.AddItems( 1, GameEntityType.BlueSapphireVein );
        this.ConsciousnessShards.AddItems( 3, MaterialType.ConsciousnessShardWhite );
            this.ConsciousnessShards.AddItems( 1, MaterialType.ConsciousnessShardBlue );
        this.NonHearthGuardianStones.AddItems( 3, GameEntityType.WhiteOpalGuardianStone );
            this.NonHearthGuardianStones.AddItems( 1, GameEntityType.BlueSapphireGuardianStone );
        this.NeutralIlariStones.AddItems( 3, GameEntityType.WhiteOpalNeutralIlariStone );
            this.NeutralIlariStones.AddItems( 1, GameEntityType.BlueSapphireNeutralIlariStone );
    }

    /// <summary>
    /// Skelebot variants without the ice creatures. Red at 3 and purple at 1 in all four bags.
    /// </summary>
    private void AddModern30th_AfterPeopleJunkyardMonsters() {
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.Skelebot );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotSniper );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotDwarf );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotCenturion );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotGiant );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GiantShadowBat );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.GreenFairy );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.RedFairy );
        this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.SkelebotOverlord );
            this.GameEntityTypesThatMayBeSeededHere.Add( GameEntityType.DraconiteOverlord );
        this.GemVeins.AddItems( 3, GameEntityType.RedRubyVein );
            this.GemVeins.AddItems( 1, GameEntityType.PurpleDispersiaVein );
        this.ConsciousnessShards.AddItems( 3, MaterialType.ConsciousnessShardRed );
            this.ConsciousnessShards.AddItems( 1, MaterialType.ConsciousnessShardPurple );
        this.NonHearthGuardianStones.AddItems( 3, GameEntityType.RedRubyGuardianStone );
            this.NonHearthGuardianStones.AddItems( 1, GameEntityType.PurpleDispersiaGuardianStone );
        this.NeutralIlariStones.AddItems( 3, GameEntityType.RedRubyNeutralIlariStone );
            this.NeutralIlariStones.AddItems( 1, GameEntityType.PurpleDispersiaNeutralIlariStone );
    }
    #endregion

    /// <summary>
    /// Appends every listed sky type NumberToAdd times, so a count of 0 or less adds nothing.
    /// Calling it again adds to the list rather than replacing it.
    /// </summary>
    private void AddSkyTypes( int NumberToAdd, params SkyType[] SkyTypes ) {
        for ( int i = 0; i < SkyTypes.Length; i++ ) {
            for ( int j = 0; j < NumberToAdd; j++ )
                this.AllowedSkyTypes.Add( SkyTypes[i] );
        }
    }

    /// <summary>
    /// Weighted pick of an arcane ingredient for this region and tier. Each ingredient type
    /// supplies its own unlock amount, and only positive amounts enter the bag. For regular
    /// world-map missions, the materials dropped by this region's gem veins can be added to the
    /// bag, which fills gaps when few ingredients are unlocked. Returns None when nothing
    /// qualifies.
    /// </summary>
    public MaterialType GetRandomMaterialTypeForArcaneIngredients( MersenneTwister Random, int ForTier, bool ForRegularWorldMapMission ) {
        workingMaterialGrabBag.Clear();
        
        for ( int i = 0; i < MaterialTypeData.AllArcaneIngredientTypes.Count; i++ ) {
            MaterialTypeData data = MaterialTypeData.AllArcaneIngredientTypes[i];
            int amount = data.GetArcaneIngredientUnlockAmountForRegionTypeAndTier( this.Type, ForTier );
            if ( amount > 0 )
                workingMaterialGrabBag.AddItems( amount, data.Type );
        }

        // The room left for gem materials shrinks by 2 for each ingredient entry in the bag. If
        // InternalListSize reads 4, space is 12 - 8 = 4 and each vein material is added with count
        // 4. At 6 or more, space is 0 or less and no vein material is added.
        int spaceRemaining = 12 - 2 * workingMaterialGrabBag.InternalListSize;
        if ( ForRegularWorldMapMission && spaceRemaining > 0 ) {
            // Walks the vein bag's internal list by index and turns each GameEntityType into its
            // data record via Lookup. It takes the base material of the first entry in that
            // record's AlwaysDropsOnDeath.
            for ( int i = 0; i < this.GemVeins.InternalListSize; i++ ) {
                GameEntityTypeData gemData = GameEntityTypeData.Lookup[(int)this.GemVeins.GetInternalListItemAtIndex( i )];
                workingMaterialGrabBag.AddItems( spaceRemaining, gemData.AlwaysDropsOnDeath[0].BaseMaterialType );
            }
        }

        // Checked before picking so that an empty bag yields None rather than asking it for an
        // item.
        if ( !workingMaterialGrabBag.GetHasItems() )
            return MaterialType.None;

        return workingMaterialGrabBag.PickRandomItemAndReplace( Random );
    }

    /// <summary>
    /// Weighted pick of a guardian power for a mission reward. Each power type reports a seeding
    /// frequency from region, tier, continent, creation type and forced category, and only positive
    /// frequencies go into the shared bag. Returns None when no power qualifies.
    /// </summary>
    public GuardianPowerType GetRandomGuardianPowerTypeForMissionReward( MersenneTwister Random, int ForTier, Continent ForContinent, MissionCreationType ForCreationType, GuardianPowerSeedingCategory ForceSeedingCategory ) {
        workingPowerGrabBag.Clear();

        // The loop starts at the DeprecatedDoNotRemove value, so enum values before it, such as
        // None, are never asked for a frequency.
        for ( GuardianPowerType type = GuardianPowerType.DeprecatedDoNotRemove_ExtendContinentLifetime_Minor; type < GuardianPowerType.Length; type++ ) {
            GuardianPowerTypeData data = GuardianPowerTypeData.Lookup[(int)type];
            int amount = data.GetPowerSeedingFrequencyForRegionTypeAndTier( this.Type, ForTier, ForContinent, ForCreationType, ForceSeedingCategory );
            if ( amount > 0 )
                workingPowerGrabBag.AddItems( amount, data.Type );
        }

        if ( !workingPowerGrabBag.GetHasItems() )
            return GuardianPowerType.None;

        GuardianPowerType toReturn = workingPowerGrabBag.PickRandomItemAndReplace( Random );
        return toReturn;
    }

    /// <summary>
    /// Loads "RegionIcons/" plus the given name at 256 with repeat wrapping. Several regions pass
    /// the same name, so they share an asset path even though each call loads it separately.
    /// </summary>
    public void SetWorldMapBackground( string IconName ) {
        WorldMapBackground = Game.Instance.LoadImage( "RegionIcons/" + IconName, 256, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Repeat, false );
    }

    /// <summary>
    /// Guards Initialize against running twice and stops UpdateAnimators until Initialize has run.
    /// </summary>
    private static bool HasInitialized = false;
    /// <summary>
    /// Indexed by the enum's integer value and sized by Length. Slots stay null until Initialize
    /// fills them.
    /// </summary>
    public static RegionTypeData[] Lookup = new RegionTypeData[(int)RegionType.Length];

    /// <summary>
    /// Advances this region's overlay offsets by speed times GameDeltaTime, then wraps them back
    /// into the range 0 to the sprite size. For example, with a width of 64, a speed of -15 and a
    /// delta of 0.2, an offset of 2 becomes -1 and wraps to 63.
    /// </summary>
    public void UpdateNonSim() {
        // With no overlay or a zero-sized sprite there is nothing to scroll. Returning here also
        // keeps the wrap loops below from running with a step of 0.
        if ( OverlayImage == null || OverlayImage.SpriteWidth == 0 || OverlayImage.SpriteHeight == 0 )
            return;

        if ( OverlayUVSpeedX != 0 )
            OverlayUVX += OverlayUVSpeedX * Game.Instance.GameDeltaTime;
        if ( OverlayUVSpeedY != 0 )
            OverlayUVY += OverlayUVSpeedY * Game.Instance.GameDeltaTime;
        // The while loops cover any distance, even several widths in a single long frame. The
        // upper test is strict, so an offset exactly equal to the width stays as it is.
        if ( OverlayImage.SpriteWidth > 0 ) {
            while ( OverlayUVX < 0 )
                OverlayUVX += OverlayImage.SpriteWidth;
            while ( OverlayUVX > OverlayImage.SpriteWidth )
                OverlayUVX -= OverlayImage.SpriteWidth;
        }
        // Same wrapping on Y. With a height of 64, LavaFlats' speed of 10 and a delta of 0.5 take
        // 60 to 65, which wraps to 1.
        if ( OverlayImage.SpriteHeight > 0 ) {
            while ( OverlayUVY < 0 )
                OverlayUVY += OverlayImage.SpriteHeight;
            while ( OverlayUVY > OverlayImage.SpriteHeight )
                OverlayUVY -= OverlayImage.SpriteHeight;
        }
    }
    /// <summary>
    /// Scrolls the shared water and wind offsets at fixed rates. Both images must be loaded with
    /// non-zero size, so if either is missing neither set of offsets moves. UpdateAnimators does
    /// not call this method.
    /// </summary>
    public static void UpdateWaterAndWindNonSim() {
        if ( WaterImage == null || WaterImage.SpriteWidth == 0 || WaterImage.SpriteHeight == 0 || WindImage == null || WindImage.SpriteWidth == 0 || WindImage.SpriteHeight == 0 )
            return;
        
        {
            // Water moves at -14 on X and -4 on Y per unit of GameDeltaTime. Both go negative, so
            // the lower wrap loops do most of the correcting.
            WaterImageUVX += -14 * Game.Instance.GameDeltaTime;
            WaterImageUVY += -4 * Game.Instance.GameDeltaTime;
            if ( WaterImage.SpriteWidth > 0 ) {
                while ( WaterImageUVX < 0 )
                    WaterImageUVX += WaterImage.SpriteWidth;
                while ( WaterImageUVX > WaterImage.SpriteWidth )
                    WaterImageUVX -= WaterImage.SpriteWidth;
            }
            if ( WaterImage.SpriteHeight > 0 ) {
                while ( WaterImageUVY < 0 )
                    WaterImageUVY += WaterImage.SpriteHeight;
                while ( WaterImageUVY > WaterImage.SpriteHeight )
                    WaterImageUVY -= WaterImage.SpriteHeight;
            }
        }

        {
            // Wind moves faster than the water, at -45 on X and +85 on Y. Its Y offset grows, so
            // the upper wrap loop subtracts the height instead.
            WindImageUVX += -45 * Game.Instance.GameDeltaTime;
            WindImageUVY += 85 * Game.Instance.GameDeltaTime;
            if ( WindImage.SpriteWidth > 0 ) {
                while ( WindImageUVX < 0 )
                    WindImageUVX += WindImage.SpriteWidth;
                while ( WindImageUVX > WindImage.SpriteWidth )
                    WindImageUVX -= WindImage.SpriteWidth;
            }
            if ( WindImage.SpriteHeight > 0 ) {
                while ( WindImageUVY < 0 )
                    WindImageUVY += WindImage.SpriteHeight;
                while ( WindImageUVY > WindImage.SpriteHeight )
                    WindImageUVY -= WindImage.SpriteHeight;
            }
        }
    }

    /// <summary>
    /// Ship and canoe sprites for each direction, held once for the whole class rather than per
    /// region type.
    /// </summary>
    public static GameImage imgShipNorth = null;
    public static GameImage imgShipSouth = null;
    public static GameImage imgShipEast = null;
    public static GameImage imgShipWest = null;
    public static GameImage imgCanoeNS = null;
    public static GameImage imgCanoeEW = null;
}
