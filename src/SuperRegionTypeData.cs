/*
 * Holds static data for each kind of super region: its shape rules, the region types it may
 * contain, its unlock condition, its name-part folders and the seeding pool it joins. SuperRegion
 * is one live group of regions. It keeps each member's ID and coordinates, and derives a bounding
 * rectangle and an averaged center from them. Those two values drive the percent chance of growing
 * onto a nearby tile. SuperRegionTypeData.Initialize must run before CreateBrandNew or
 * DeserializeFrom, because both index its Lookup. Names come from text files on disk, and the
 * instance state is written and read through the Zenmevel buffers in a fixed field order.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 
/// TYPE DATA
/// 
/// </summary>
public class SuperRegionTypeData
{
    #region initialize lookup
    /// <summary>
    /// These four pools are filled while Initialize constructs each type, because the constructor
    /// calls AddSuperRegionTypeToList. Each seeded type appears twice in exactly one pool.
    /// </summary>
    public static List<SuperRegionTypeData> RareSuperRegionTypesForSeeding = new List<SuperRegionTypeData>();
    public static List<SuperRegionTypeData> SemiRareSuperRegionTypesForSeeding = new List<SuperRegionTypeData>();
    public static List<SuperRegionTypeData> LessCommonSuperRegionTypesForSeeding = new List<SuperRegionTypeData>();
    public static List<SuperRegionTypeData> CommonSuperRegionTypesForSeeding = new List<SuperRegionTypeData>();
    /// <summary>
    /// Indexed by (int)SuperRegionType. The None slot holds an object with default fields that sits
    /// in no seeding pool.
    /// </summary>
    public static SuperRegionTypeData[] Lookup = new SuperRegionTypeData[ (int)SuperRegionType.Length ];
    private static bool HasInitialized = false;
    public static void Initialize()
    {
        // Without this guard, a second call would rebuild Lookup and append every type to the
        // pools again, doubling their entries.
        if ( HasInitialized ) return;
        HasInitialized = true;
        for ( SuperRegionType Type = SuperRegionType.None; Type < SuperRegionType.Length; Type++ )
            Lookup[(int)Type] = new SuperRegionTypeData( Type );

        //do 3 rounds of shuffling, just for a little extra chaos
        for ( int i = 0; i < 3; i++ )
        {
            // The final order of the pools depends on the state of Configuration.PermanentRandom
            // when this runs.
            Configuration.Randomize( RareSuperRegionTypesForSeeding, Configuration.PermanentRandom );
            Configuration.Randomize( SemiRareSuperRegionTypesForSeeding, Configuration.PermanentRandom );
            Configuration.Randomize( LessCommonSuperRegionTypesForSeeding, Configuration.PermanentRandom );
            Configuration.Randomize( CommonSuperRegionTypesForSeeding, Configuration.PermanentRandom );
        }

    }
    #endregion

    public SuperRegionType Type;
    public SuperRegionShapeType ShapeType;
    public int MinimumWidth;
    public int MinimumHeight;
    /// <summary>
    /// GetChanceOutOfAHundredOfExtendingTo compares this with the member count. Once the count
    /// reaches it, growth chances drop to 1 or 2 percent.
    /// </summary>
    public int MaximumNumberOfContiguousTilesBeforeChanceDiminishes;

    #region regions that this superregion can turn into!
    /// <summary>
    /// Stays null for None and Length, since the constructor returns before any case sets it. The
    /// repeated entries are kept exactly as listed.
    /// </summary>
    public RegionType[] PossibleRegionTypes = null;
    #endregion

    #region unlock conditions
    /// <summary>
    /// Answers true without touching the world when there is no condition. Otherwise it needs
    /// World.Instance to exist.
    /// </summary>
    public bool IsUnlockedCalculated
    {
        get
        {
            //check to make sure we're even restricted from creation!
            if ( MustBeUnlockedBy == UnlockConditionType.None ) return true;

            //the world is what stashes the unlock data, so that it's easy to get at on a per-game level
            return World.Instance.GetIsConditionUnlocked( MustBeUnlockedBy );
        }
    }
    /// <summary>
    /// The default None means always unlocked. DeepSeaPort uses ImpossibleToUnlock yet is still
    /// placed in the Common pool.
    /// </summary>
    public UnlockConditionType MustBeUnlockedBy = UnlockConditionType.None;
    #endregion

    #region naming
    /// <summary>
    /// Stays empty for None and Length, because their constructor path returns before the language
    /// lookup.
    /// </summary>
    public string Name = "";
    /// <summary>
    /// These are folder names under Logic/RegionNames used by SuperRegion.CreateRegionName. An
    /// empty string means that part is unused, and which folders are set decides the naming
    /// pattern.
    /// </summary>
    public string NameNounFolder = "";
    public string NameNounPart2Folder = "";
    public string NamePreAdjectiveFolder = "";
    public string NamePostNameFolder = "";

    #endregion

    /// <summary>
    /// Set to false for LavaFlats, TheDeep and Ocean. It stays true for every other type.
    /// </summary>
    public bool IsValidInSuperRegionCount = true;

    /// <summary>
    /// Each case sets the region list, shape, minimum size, tile cap, seeding pool and name
    /// folders. It then breaks to the shared Name lookup at the end. The object adds itself to a
    /// static pool during construction, so the pools fill as Initialize walks the enum.
    /// </summary>
    public SuperRegionTypeData( SuperRegionType Type )
	{
        this.Type = Type;
        switch ( this.Type )
        {
            #region standard land
            case SuperRegionType.Grassland:
                this.PossibleRegionTypes = new RegionType[] {
                    RegionType.Grasslands,
                    RegionType.Grasslands,
                    RegionType.Grasslands,
                    RegionType.GrasslandsWithTreeClumps,
                    RegionType.Grasslands,
                    RegionType.Grasslands,
                    RegionType.Grasslands,
                };

                // Blob shapes reach 100 percent growth on either axis until the bounding box
                // reaches 3x3. After that the chance is 25 percent, or 1 percent once 6 members
                // exist.
                ShapeType = SuperRegionShapeType.Blob;
                MinimumWidth = 3;
                MinimumHeight = 3;
                MaximumNumberOfContiguousTilesBeforeChanceDiminishes = 6;
                AddSuperRegionTypeToList( SuperRegionSeedingType.Common );

                NameNounFolder = "GrasslandNoun";
                NamePreAdjectiveFolder = "GrasslandPreAdjective";
                NamePostNameFolder = "GrasslandPostName";
                break;
            case SuperRegionType.IceAgeGeneral:
                this.PossibleRegionTypes = new RegionType[] {
                    RegionType.IceAgeSnowyPlains,
                    RegionType.IceAgeSnowyPlains,
                    RegionType.IceAgeSnowyPlains,
                    RegionType.IceAgeSnowyWoods
                };

                // Vertical with 2x5 favors height. Growth along Y runs at 50 percent after the
                // minimum, against 10 percent along X.
                ShapeType = SuperRegionShapeType.Vertical;
                MinimumWidth = 2;
                MinimumHeight = 5;
                MaximumNumberOfContiguousTilesBeforeChanceDiminishes = 6;
                AddSuperRegionTypeToList( SuperRegionSeedingType.Common );

                NameNounFolder = "IceAgeNoun";
                NamePreAdjectiveFolder = "IceAgePreAdjective";
                NamePostNameFolder = "IceAgePostName";
                break;
            case SuperRegionType.IceAgeThawing:
                this.PossibleRegionTypes = new RegionType[] {
                    RegionType.IceAgeThawingPlains,
                    RegionType.IceAgeThawingPlains,
                    RegionType.IceAgeThawingPlains,
                    RegionType.IceAgeThawingWoods
                };

                ShapeType = SuperRegionShapeType.Vertical;
                MinimumWidth = 2;
                MinimumHeight = 5;
                MaximumNumberOfContiguousTilesBeforeChanceDiminishes = 6;
                AddSuperRegionTypeToList( SuperRegionSeedingType.LessCommon );

                NameNounFolder = "IceAgeNoun";
                NamePreAdjectiveFolder = "IceAgePreAdjective";
                NamePostNameFolder = "IceAgePostName";
                break;
            case SuperRegionType.Junkyard:
                this.PossibleRegionTypes = new RegionType[] {
                    RegionType.JunkyardCrates,
                };

                ShapeType = SuperRegionShapeType.Blob;
                MinimumWidth = 2;
                MinimumHeight = 2;
                MaximumNumberOfContiguousTilesBeforeChanceDiminishes = 6;
                AddSuperRegionTypeToList( SuperRegionSeedingType.Rare );

                // There is no post-name folder, so CreateRegionName always uses adjective plus
                // noun for this type.
                NameNounFolder = "JunkyardNoun";
                NamePreAdjectiveFolder = "JunkyardPreAdjective";
                break;
            case SuperRegionType.LavaFlats:
                this.PossibleRegionTypes = new RegionType[] {
                    RegionType.LavaFlats
                };
                // Until two continents exist, IsUnlockedCalculated asks the world about this
                // condition.
                this.MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_2;
                ShapeType = SuperRegionShapeType.Blob;
                MinimumWidth = 4;
                MinimumHeight = 4;
                MaximumNumberOfContiguousTilesBeforeChanceDiminishes = 6;
                AddSuperRegionTypeToList( SuperRegionSeedingType.Rare );

                NameNounFolder = "LavaFlatsNoun";
                NamePreAdjectiveFolder = "LavaFlatsPreAdjective";
                NamePostNameFolder = "LavaFlatsPostName";
                this.IsValidInSuperRegionCount = false;
                break;
            case SuperRegionType.SmallTown:
                this.PossibleRegionTypes = new RegionType[] {
                    RegionType.SmallTown
                };

                ShapeType = SuperRegionShapeType.Blob;
                // A 1x1 minimum means the bounding box is already large enough after the first
                // member. Growth then starts at the normal rate rather than 100.
                MinimumWidth = 1;
                MinimumHeight = 1;
                MaximumNumberOfContiguousTilesBeforeChanceDiminishes = 4;
                AddSuperRegionTypeToList( SuperRegionSeedingType.SemiRare );

                // There is no adjective folder but a second noun folder, so names are two noun
                // parts joined with no space.
                NameNounFolder = "US2000sNounPart1";
                NameNounPart2Folder = "US2000sNounPart2";
                break;
            case SuperRegionType.Desert:
                this.PossibleRegionTypes = new RegionType[] {
                    RegionType.Desert
                };
                
                // Horizontal with 5x2 is the mirror of Vertical. X growth runs at 50 percent after
                // the minimum, and Y growth at 10.
                ShapeType = SuperRegionShapeType.Horizontal;
                MinimumWidth = 5;
                MinimumHeight = 2;
                MaximumNumberOfContiguousTilesBeforeChanceDiminishes = 6;
                AddSuperRegionTypeToList( SuperRegionSeedingType.Common );


                NameNounFolder = "DesertNoun";
                NamePreAdjectiveFolder = "DesertPreAdjective";
                NamePostNameFolder = "DesertPostName";
                break;
            case SuperRegionType.TemperateForestDeciduous:
                this.PossibleRegionTypes = new RegionType[] {
                    RegionType.TemperateForestDeciduous
                };
                this.MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_3;
                ShapeType = SuperRegionShapeType.Vertical;
                MinimumWidth = 2;
                MinimumHeight = 5;
                MaximumNumberOfContiguousTilesBeforeChanceDiminishes = 6;
                AddSuperRegionTypeToList( SuperRegionSeedingType.SemiRare );

                //same names as other forests below
                NameNounFolder = "ForestNoun";
                NamePreAdjectiveFolder = "ForestPreAdjective";
                NamePostNameFolder = "ForestPostName";
                break;
            case SuperRegionType.TemperateForestEvergreen:
                this.PossibleRegionTypes = new RegionType[] {
                    RegionType.TemperateForestEvergreen
                };

                ShapeType = SuperRegionShapeType.Horizontal;
                MinimumWidth = 5;
                MinimumHeight = 2;
                MaximumNumberOfContiguousTilesBeforeChanceDiminishes = 6;
                AddSuperRegionTypeToList( SuperRegionSeedingType.Common );

                NameNounFolder = "ForestNoun";
                NamePreAdjectiveFolder = "ForestPreAdjective";
                NamePostNameFolder = "ForestPostName";
                break;
            case SuperRegionType.TheDeep:
                this.PossibleRegionTypes = new RegionType[] {
                    RegionType.TheDeep
                };
                this.MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_2;
                ShapeType = SuperRegionShapeType.Horizontal;
                MinimumWidth = 5;
                MinimumHeight = 2;
                MaximumNumberOfContiguousTilesBeforeChanceDiminishes = 6;
                AddSuperRegionTypeToList( SuperRegionSeedingType.SemiRare );

                NameNounFolder = "TheDeepNoun";
                NamePreAdjectiveFolder = "TheDeepPreAdjective";
                NamePostNameFolder = "TheDeepPostName";
                this.IsValidInSuperRegionCount = false;
                break;
            case SuperRegionType.Swamp:
                this.PossibleRegionTypes = new RegionType[] {
                    RegionType.Swamp
                };

                this.MustBeUnlockedBy = UnlockConditionType.UnlockedWhenContinentCountReaches_3;
                ShapeType = SuperRegionShapeType.Blob;
                MinimumWidth = 3;
                MinimumHeight = 3;
                MaximumNumberOfContiguousTilesBeforeChanceDiminishes = 8;
                AddSuperRegionTypeToList( SuperRegionSeedingType.LessCommon );

                NameNounFolder = "SwampNoun";
                NamePreAdjectiveFolder = "SwampPreAdjective";
                NamePostNameFolder = "SwampPostName";
                break;
            #endregion
            #region non-land
            case SuperRegionType.Ocean:
                this.PossibleRegionTypes = new RegionType[] {
                    RegionType.Ocean,
                    RegionType.Ocean,
                    RegionType.Ocean,
                    RegionType.Ocean,
                    RegionType.Ocean,
                    RegionType.Ocean,
                    RegionType.Ocean,
                    RegionType.Ocean,
                    RegionType.Ocean,
                    RegionType.Ocean,
                    RegionType.Ocean,
                    RegionType.Ocean,
                    RegionType.OceanShallows
                };

                ShapeType = SuperRegionShapeType.Blob;
                MinimumWidth = 8;
                MinimumHeight = 8;
                // The cap is 40 members before the Blob chance falls from 25 to 1 percent.
                MaximumNumberOfContiguousTilesBeforeChanceDiminishes = 4 * 10;
                AddSuperRegionTypeToList( SuperRegionSeedingType.Common );

                NameNounFolder = "OceanNoun";
                NamePreAdjectiveFolder = "OceanPreAdjective";
                NamePostNameFolder = "OceanPostName";
                this.IsValidInSuperRegionCount = false;
                break;
            case SuperRegionType.DeepSeaPort:
                this.PossibleRegionTypes = new RegionType[] {
                    RegionType.DeepSeaPort,
                };

                this.MustBeUnlockedBy = UnlockConditionType.ImpossibleToUnlock;
                ShapeType = SuperRegionShapeType.Blob;
                MinimumWidth = 1;
                MinimumHeight = 1;
                MaximumNumberOfContiguousTilesBeforeChanceDiminishes = 4 * 10;
                AddSuperRegionTypeToList( SuperRegionSeedingType.Common );

                NameNounFolder = "OceanNoun";
                NamePreAdjectiveFolder = "OceanPreAdjective";
                NamePostNameFolder = "OceanPostName";
                break;
            #endregion
            case SuperRegionType.None:
            case SuperRegionType.Length:
                // Returning here skips the Name lookup, so the sentinel entries keep an empty
                // Name.
                return;
            default:
                // Any enum value without a case throws during Initialize.
                throw new Exception( "SuperRegionTypeData.ctor: no switch case defined for ItemType '" + this.Type.ToString() + "'!" );
        }

        // The key is built from the enum name. For example, Desert reads
        // "SuperRegionType_Name_Desert".
        Name = Language.Current.GetValueOnce( "SuperRegionType_Name_" + Type.ToString() );
    }
    /// <summary>
    /// Adds this type twice to the chosen pool. A seeding type outside the four listed adds
    /// nothing.
    /// </summary>
    private void AddSuperRegionTypeToList( SuperRegionSeedingType SeedingType )
    {
        //by putting twice in for most, that means that nearly all times a random one is picked out, it'll be added twice.
        //this gets the randomness overdone enough that we hopefully get a fair place
        switch ( SeedingType )
        {
            case SuperRegionSeedingType.Rare:
                for ( int i = 0; i < 2; i++ )
                    RareSuperRegionTypesForSeeding.Add( this );
                break;
            case SuperRegionSeedingType.SemiRare:
                for ( int i = 0; i < 2; i++ )
                    SemiRareSuperRegionTypesForSeeding.Add( this );
                break;
            case SuperRegionSeedingType.LessCommon:
                for ( int i = 0; i < 2; i++ )
                    LessCommonSuperRegionTypesForSeeding.Add( this );
                break;
            case SuperRegionSeedingType.Common:
                for ( int i = 0; i < 2; i++ )
                    CommonSuperRegionTypesForSeeding.Add( this );
                break;
        }
    }
    /// <summary>
    /// Returns the live static list itself, so a caller that changes it changes the pool. Any other
    /// seeding type gives null.
    /// </summary>
    public static List<SuperRegionTypeData> GetSuperRegionTypesForSeeding( SuperRegionSeedingType SeedingType )
    {
        switch ( SeedingType )
        {
            case SuperRegionSeedingType.Rare:
                return RareSuperRegionTypesForSeeding;
            case SuperRegionSeedingType.SemiRare:
                return SemiRareSuperRegionTypesForSeeding;
            case SuperRegionSeedingType.LessCommon:
                return LessCommonSuperRegionTypesForSeeding;
            case SuperRegionSeedingType.Common:
                return CommonSuperRegionTypesForSeeding;
            default:
                return null;
        }
    }

    /// <summary>
    /// Has an empty body, so calling it does nothing.
    /// </summary>
    public void PreloadAllImages()
    {
    }
    
    /// <summary>
    /// Looks up the data for MustBeUnlockedBy and defers the whole check to it. A null entry in
    /// that table makes the answer false.
    /// </summary>
    public bool GetDoesExplicitlyOrImplicitlyRequireUnlockOrHaveRecursiveCycle( List<UnlockConditionType> Unlocks )
    {
        UnlockConditionTypeData unlockConditionTypeData = UnlockConditionTypeData.Lookup[(int)MustBeUnlockedBy];
        if ( unlockConditionTypeData == null ) return false;
        return unlockConditionTypeData.GetDoesExplicitlyOrImplicitlyRequireUnlockOrHaveRecursiveCycle( Unlocks );
    }
}














/// <summary>
/// 
/// INSTANCE DATA
/// 
/// </summary>
public class SuperRegion
{
    /// <summary>
    /// Set from World.GetNextSuperRegionPrimaryKeyID for new super regions, or read back in
    /// DeserializeFrom.
    /// </summary>
    public int SuperRegionPrimaryKeyID;
    /// <summary>
    /// IMPORTANT: UNLIKE ALL OTHER TYPES, THIS USES int AS ITS TYPE FOR THE ID FIELDS!
    /// </summary>
    public readonly List<RegionIDToCoordinateMapping> RegionMappings = new List<RegionIDToCoordinateMapping>();
    public SuperRegionTypeData TypeData = null;
    public string Name = "";
    /// <summary>
    /// AveragedCenter and BoundingRectangle are cached and only refreshed by
    /// UpdateBoundingRectangleAndAveragedCenter. Code that edits RegionMappings without calling it
    /// leaves them stale.
    /// </summary>
    private ZenmevelPoint AveragedCenter = ZenmevelPoint.ZeroZeroPoint;
    private ZenmevelRectangle BoundingRectangle = ZenmevelRectangle.AllZerosInstance;
    /// <summary>
    /// Only DeserializeFrom assigns this here, for save versions 56 and up. Otherwise it keeps the
    /// default 0.
    /// </summary>
    public int ContinentID;
    /// <summary>
    /// Holds the result of the Continent property lookup. A null result is not cached, so the
    /// lookup is retried on the next read.
    /// </summary>
    private Continent continent = null;

    /// <summary>
    /// Being private, this forces creation through CreateBrandNew or DeserializeFrom.
    /// </summary>
    private SuperRegion()
    {
    }
    /// <summary>
    /// Takes a fresh ID, attaches the type data for Type, chooses a name and registers the result
    /// in World.Instance.AllSuperRegions. It then flags the world for saving. AbilityResult is only
    /// touched outside initial generation or world upgrade.
    /// </summary>
    public static SuperRegion CreateBrandNew( SuperRegionType Type, string RegionName, AbilityUseResult AbilityResult )
    {
        SuperRegion result = new SuperRegion();
        result.SuperRegionPrimaryKeyID = World.Instance.GetNextSuperRegionPrimaryKeyID();
        result.TypeData = SuperRegionTypeData.Lookup[(int)Type];
        // Only an empty string triggers a random name; any other value, even whitespace, is used
        // as given.
        if ( RegionName == "" )
            result.Name = CreateRegionName( result.TypeData );
        else
            result.Name = RegionName;

        World.Instance.AllSuperRegions.Add( result );

        Game.Instance.NeedToSaveWorldToDisk = true;

        if ( !Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade )
            AbilityResult.AddNewSuperRegionResult( result );

        return result;
    }
    /// <summary>
    /// Picks two folders and a separator from the type's non-empty folder names, then draws one
    /// line from each. For Desert, which has all three folders, Next(0,100) is below 5 for values 0
    /// to 4, giving noun plus post-name 5 times in 100. Otherwise Desert gets adjective plus noun.
    /// SmallTown joins its two noun parts with no separator.
    /// </summary>
    public static string CreateRegionName( SuperRegionTypeData TypeData )
    {
        string PrefixName = "";
        string PostName = "";
        string Separator = " ";
        if ( TypeData.NamePreAdjectiveFolder != "" && TypeData.NamePostNameFolder != "" )
        {
            if (Configuration.PermanentRandom.Next(0, 100) < 5)
            {
                PrefixName = TypeData.NameNounFolder;
                PostName = TypeData.NamePostNameFolder;
            }
            else
            {
                PrefixName = TypeData.NamePreAdjectiveFolder;
                PostName = TypeData.NameNounFolder;
            }
        }
        else if ( TypeData.NamePreAdjectiveFolder != "" )
        {
            PrefixName = TypeData.NamePreAdjectiveFolder;
            PostName = TypeData.NameNounFolder;
        }
        else if ( TypeData.NameNounPart2Folder != "" )
        {
            PrefixName = TypeData.NameNounFolder;
            PostName = TypeData.NameNounPart2Folder;
            Separator = "";
        }
        else
            throw new Exception( "Unknown naming pattern for " + TypeData.Type );
        
        // If a folder yields nothing, that part is an empty string. The separator is still added,
        // so the name can start or end with a space.
        return GetRandomNamePartInner( PrefixName ) + Separator + GetRandomNamePartInner( PostName );
    }

    /// <summary>
    /// This scratch list is shared across calls and cleared before and after each use, so it never
    /// holds lines between calls.
    /// </summary>
    private static readonly List<string> RandomNameTempList = new List<string>();
    /// <summary>
    /// Gathers every line of every .txt file in the folder under Configuration.CurrentDirectory,
    /// blank lines included. It returns one line at random. An empty folder name, a missing
    /// directory or a folder with no lines all give "".
    /// </summary>
    private static string GetRandomNamePartInner( string FolderName )
    {
        if ( FolderName == "" )
            return "";
        RandomNameTempList.Clear();
        string path = Configuration.CurrentDirectory + "Logic/RegionNames/" + FolderName;
        if ( !System.IO.Directory.Exists( path ) )
            return "";
        string[] files = System.IO.Directory.GetFiles( path, "*.txt" );
        for ( int i = 0; i < files.Length; ++i )
        {
            string FilePath = files[i];
            string[] Lines = System.IO.File.ReadAllLines( FilePath );
            for ( int j = 0; j < Lines.Length; ++j )
            {
                string Line = Lines[j];
                RandomNameTempList.Add( Line );
            }
        }
        string result;
        if ( RandomNameTempList.Count > 0 )
            result = RandomNameTempList[ Configuration.PermanentRandom.Next( 0, RandomNameTempList.Count ) ];
        else
            result = "";
        RandomNameTempList.Clear();
        return result;
    }
    /// <summary>
    /// Stores the region's coordinates as they are now. It then rescans every mapping to refresh
    /// the bounds, so each add costs time in proportion to the member count.
    /// </summary>
    public void AddRegion( Region Region )
    {
        RegionMappings.Add( RegionIDToCoordinateMapping.Create( Region.RegionPrimaryKeyID, Region.WorldMapCoordinateX, Region.WorldMapCoordinateY ) );
        UpdateBoundingRectangleAndAveragedCenter();
    }
    /// <summary>
    /// Each mapping still holds the region's old coordinates when this runs. The world lookup is
    /// updated at those old coordinates with the region object, and only then does the mapping take
    /// the region's new coordinates. Reversing those steps would pass the new coordinates twice.
    /// </summary>
    public void DoPostContinentRecenteringRecalculations()
    {
        for ( int i = 0; i < RegionMappings.Count; i++ )
        {
            RegionIDToCoordinateMapping Mapping = RegionMappings[ i ];

            Region Region = World.Instance.GetRegionByPrimaryKeyID( Mapping.RegionPrimaryKeyID );
            World.Instance.UpdateRegionInCoordinateLookup( Mapping.RegionWorldCoordinateX, Mapping.RegionWorldCoordinateY, Region );
            Mapping.RegionWorldCoordinateX = Region.WorldMapCoordinateX;
            Mapping.RegionWorldCoordinateY = Region.WorldMapCoordinateY;
            // The list holds structs, so the changed copy must be written back or the update is
            // lost.
            RegionMappings[ i ] = Mapping;

            //also, go through and update all units' WorldMapCoordinateX/Y as well
            for ( int l = 0; l < World.Instance.TacticalUnits.Count; l++ )
            {
                TacticalUnit Unit = World.Instance.TacticalUnits[ l ];
                if ( Unit.RegionID != Mapping.RegionPrimaryKeyID )
                    continue;
                
                //and the regionid
                Unit.SetRegionID( Mapping.RegionPrimaryKeyID, false );
            }
        }

        // Bounds and center are recomputed after every mapping has its new coordinates.
        UpdateBoundingRectangleAndAveragedCenter();

        World.Instance.MarkAsNeedingToBeSavedToDisk();
    }
    /// <summary>
    /// The offset from the averaged center picks an axis: Y when |Y| is strictly larger, else X, so
    /// ties go to X. Take a Desert (Horizontal, minimum 5x2, cap 6) centered at (10,4). A candidate
    /// at (13,4) uses X: it returns 100 while the width is under 5, then 2 at 6 or more members,
    /// else 50. A candidate at (10,7) uses Y and returns 100 while the height is 1.
    /// </summary>
    public int GetChanceOutOfAHundredOfExtendingTo( int WorldCoordinateX, int WorldCoordinateY )
    {
        int X = WorldCoordinateX - this.AveragedCenter.X;
        int Y = WorldCoordinateY - this.AveragedCenter.Y;
        bool YIsMoreImportant = Math.Abs( Y ) > Math.Abs( X );
        // True once the member count is at least the cap. For Grassland that means 6 or more
        // members.
        bool ArrivesAtMaximumTiles = this.TypeData.MaximumNumberOfContiguousTilesBeforeChanceDiminishes <= this.RegionMappings.Count;

        switch ( this.TypeData.ShapeType )
        {
            case SuperRegionShapeType.Blob:
                //we want it fairly balanced
                if ( YIsMoreImportant )
                {
                    //if it's not yet TALL enough, don't do anything else
                    if ( this.BoundingRectangle.Height < this.TypeData.MinimumHeight )
                        return 100;
                    //if we've gotten up to the max contiguous tile amount, greatly diminish the odds
                    else if ( ArrivesAtMaximumTiles )
                        return 1;
                    else
                        return 25;
                }
                else
                {
                    //if it's not yet WIDE enough, don't do anything else
                    if ( this.BoundingRectangle.Width < this.TypeData.MinimumWidth )
                        return 100;
                    //if we've gotten up to the max contiguous tile amount, greatly diminish the odds
                    else if ( ArrivesAtMaximumTiles )
                        return 1;
                    else
                        return 25;
                }
            case SuperRegionShapeType.Vertical:
                //we want it TALL
                if ( YIsMoreImportant )
                {
                    //if it's not yet TALL enough, don't do anything else
                    if ( this.BoundingRectangle.Height < this.TypeData.MinimumHeight )
                        return 100;
                    //if we've gotten up to the max contiguous tile amount, greatly diminish the odds
                    else if ( ArrivesAtMaximumTiles )
                        return 2;
                    else
                        return 50;
                }
                else
                {
                    //if it's not yet WIDE enough, don't do anything else
                    if ( this.BoundingRectangle.Width < this.TypeData.MinimumWidth )
                        return 100;
                    //if we've gotten up to the max contiguous tile amount, greatly diminish the odds
                    else if ( ArrivesAtMaximumTiles )
                        return 1;
                    else
                        return 10;
                }
            case SuperRegionShapeType.Horizontal:
                //we want it WIDE
                if ( YIsMoreImportant )
                {
                    //if it's not yet TALL enough, don't do anything else
                    if ( this.BoundingRectangle.Height < this.TypeData.MinimumHeight )
                        return 100;
                    //if we've gotten up to the max contiguous tile amount, greatly diminish the odds
                    else if ( ArrivesAtMaximumTiles )
                        return 1;
                    else
                        return 10;
                }
                else
                {
                    //if it's not yet WIDE enough, don't do anything else
                    if ( this.BoundingRectangle.Width < this.TypeData.MinimumWidth )
                        return 100;
                    //if we've gotten up to the max contiguous tile amount, greatly diminish the odds
                    else if ( ArrivesAtMaximumTiles )
                        return 2;
                    else
                        return 50;
                }
        }
        
        // Reached only for a shape type with no case above.
        return 0;
    }
    /// <summary>
    /// Sums are kept in long so that adding many int coordinates cannot overflow. The average uses
    /// integer division, which truncates toward zero. For example, X values 1 and 2 give 1, and -1
    /// and -2 give -1. An empty list resets both values to zero.
    /// </summary>
    public void UpdateBoundingRectangleAndAveragedCenter()
    {
        if ( this.RegionMappings.Count <= 0 )
        {
            this.AveragedCenter = ZenmevelPoint.ZeroZeroPoint;
            this.BoundingRectangle = ZenmevelRectangle.AllZerosInstance;
            return;
        }

        long SumX = 0;
        long SumY = 0;

        int SmallestX = this.RegionMappings[0].RegionWorldCoordinateX;
        int LargestX = this.RegionMappings[0].RegionWorldCoordinateX;
        int SmallestY = this.RegionMappings[0].RegionWorldCoordinateY;
        int LargestY = this.RegionMappings[0].RegionWorldCoordinateY;

        for ( int i = 0; i < this.RegionMappings.Count; i++ )
        {
            RegionIDToCoordinateMapping Mapping = this.RegionMappings[i];
            SumX += Mapping.RegionWorldCoordinateX;
            SumY += Mapping.RegionWorldCoordinateY;

            if ( SmallestX > Mapping.RegionWorldCoordinateX )
                SmallestX = Mapping.RegionWorldCoordinateX;
            if ( LargestX < Mapping.RegionWorldCoordinateX )
                LargestX = Mapping.RegionWorldCoordinateX;
            if ( SmallestY > Mapping.RegionWorldCoordinateY )
                SmallestY = Mapping.RegionWorldCoordinateY;
            if ( LargestY < Mapping.RegionWorldCoordinateY )
                LargestY = Mapping.RegionWorldCoordinateY;
        }

        this.AveragedCenter.X = (int)(SumX / this.RegionMappings.Count);
        this.AveragedCenter.Y = (int)(SumY / this.RegionMappings.Count);

        this.BoundingRectangle.X = SmallestX;
        this.BoundingRectangle.Y = SmallestY;
        // Width and height count tiles inclusively, so X values 3 to 5 give a width of 3.
        this.BoundingRectangle.Width = LargestX - SmallestX + 1;
        this.BoundingRectangle.Height = LargestY - SmallestY + 1;
    }
    /// <summary>
    /// Writes the ID, type, mapping count, one ID/X/Y triple per mapping, then the name and
    /// continent ID. DeserializeFrom reads the same order for current versions, so any change here
    /// must be matched there.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer )
    {
        Buffer.Add( this.SuperRegionPrimaryKeyID ).AddDelimiterAnd( (int)this.TypeData.Type ).AddDelimiterAnd( this.RegionMappings.Count );
        for ( int i = 0; i < this.RegionMappings.Count; i++)
        {
            RegionIDToCoordinateMapping Mapping = this.RegionMappings[i];
            Buffer.AddDelimiterAnd( Mapping.RegionPrimaryKeyID ).AddDelimiterAnd( Mapping.RegionWorldCoordinateX ).AddDelimiterAnd( Mapping.RegionWorldCoordinateY );
        }
        Buffer.AddDelimiterAnd( this.Name );
        Buffer.AddDelimiterAnd( this.ContinentID );
    }
    public static SuperRegion DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, int WorldDeserializationVersion )
    {
        SuperRegion result = new SuperRegion();
        result.SuperRegionPrimaryKeyID = InputBuffer.ReadInt32();
        // The raw int indexes Lookup directly, so Initialize must have run. A value outside the
        // enum range throws.
        result.TypeData = SuperRegionTypeData.Lookup[InputBuffer.ReadInt32()];
        int RegionMappingCount = InputBuffer.ReadInt32();
        for ( int i = 0; i < RegionMappingCount; i++ )
        {
            result.RegionMappings.Add( RegionIDToCoordinateMapping.Create( InputBuffer.ReadInt32(), InputBuffer.ReadInt32(), InputBuffer.ReadInt32() ) );
        }
        // Bounds are rebuilt from the loaded coordinates, since they are not stored in the save.
        result.UpdateBoundingRectangleAndAveragedCenter();
        
        // Keeps the world's last-used ID at least as high as every loaded one.
        if ( result.SuperRegionPrimaryKeyID > World.Instance.GlobalLastSuperRegionPrimaryKeyID )
            World.Instance.GlobalLastSuperRegionPrimaryKeyID = result.SuperRegionPrimaryKeyID;

        // Saves from versions 4 to 17 carry an extra int here, which is read and thrown away to
        // keep the reader aligned.
        if (WorldDeserializationVersion >= 4 && WorldDeserializationVersion < 18)
            InputBuffer.ReadInt32(); //deleted "PermanentFaction_"
        if (WorldDeserializationVersion >= 5)
            result.Name = InputBuffer.ReadString();
        else
            result.Name = CreateRegionName( result.TypeData );

        // Versions 37 to 49 hold one more int that is read and discarded.
        if ( WorldDeserializationVersion >= 37 && WorldDeserializationVersion < 50 )
            InputBuffer.ReadInt32(); //deleted "LandTypeString"

        // Older saves leave ContinentID at 0.
        if ( WorldDeserializationVersion >= 56 )
            result.ContinentID = InputBuffer.ReadInt32();
        
        return result;
    }

    public ZenmevelRectangle GetBoundingRectangle()
    {
        return this.BoundingRectangle;
    }

    /// <summary>
    /// Resolves ContinentID through the world on first use and caches it. A changed ContinentID is
    /// not noticed once a continent is cached. A missing continent is logged on each read and null
    /// is returned.
    /// </summary>
    public Continent Continent
    {
        get
        {
            if ( this.continent == null )
            {
                this.continent = World.Instance.GetContinentByPrimaryKeyID( this.ContinentID );
                if ( this.continent == null )
                    ZenmevelDebugging.ZenmevelDebugLog( "SuperRegion.Continent: unable to find continent ID " + this.ContinentID );
            }
            return this.continent;
        }
    }
}

/// <summary>
/// A value type, so a copy read from a List must be written back for changes to stick.
/// </summary>
public struct RegionIDToCoordinateMapping
{
    /// <summary>
    /// ALSO CAREFUL: THIS IS PER CONTINENT, NOT GLOBAL!!
    /// </summary>
    public int RegionPrimaryKeyID;
    /// <summary>
    /// These coordinates are the ones recorded by AddRegion or the last recentering. They may
    /// differ from the region's live coordinates in between.
    /// </summary>
    public int RegionWorldCoordinateX;
    public int RegionWorldCoordinateY;

    public static RegionIDToCoordinateMapping Create( int RegionPrimaryKeyID, int RegionWorldCoordinateX, int RegionWorldCoordinateY )
    {
        RegionIDToCoordinateMapping result;
        result.RegionPrimaryKeyID = RegionPrimaryKeyID;
        result.RegionWorldCoordinateX = RegionWorldCoordinateX;
        result.RegionWorldCoordinateY = RegionWorldCoordinateY;
        return result;
    }
}
