using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Grows the world map: super regions and their regions, placed on the world grid of a continent.
/// Also holds the shared clock that the chunk generation steps time themselves with.
/// </summary>
public class MapGenerator
{
    public static readonly MapGenerator Instance = new MapGenerator();
    public static readonly Stopwatch timer = Stopwatch.StartNew();
    /// <summary>
    /// While true every entity may collide, whichever process simulates it.
    /// </summary>
    public static bool IsGeneratingChunk = false;
    public static int DebugLastMapSeedUsed = 0;

    /// <summary>
    /// Read and cleared by the next Region.CreateBrandNew, which then builds the test world's region.
    /// </summary>
    public bool IsNextForTestWorld = false;

    /// <summary>
    /// A super region grows at most this many regions, as a guard against shapes that never stop.
    /// </summary>
    private const int MAXIMUM_REGIONS_PER_SUPER_REGION = 200;

    private readonly List<ZenmevelPoint> workingFrontier = new List<ZenmevelPoint>();

    private MapGenerator() { }

    /// <summary>
    /// Starts a new super region at the given world map point and grows it outward into empty
    /// points, as far as its type's shape allows. None picks the continent's first type for its
    /// first super region, and a random type by seeding rarity otherwise.
    /// </summary>
    public void GenerateRegion( SuperRegionType ForcedSuperRegionType, int WorldCoordinateX, int WorldCoordinateY, Continent Continent, AbilityUseResult Result )
    {
        if ( World.Instance.FindRegionAtWorldMapLocation( WorldCoordinateX, WorldCoordinateY ) != null )
            return;

        SuperRegionType type = ForcedSuperRegionType;
        if ( type == SuperRegionType.None && Continent.GetNumberOfSuperRegions() == 0 )
            type = Continent.OnlySetDuringInitialGeneration_FirstSuperRegionType;
        if ( type == SuperRegionType.None )
            type = PickRandomSuperRegionType();
        if ( type == SuperRegionType.None )
            return;

        SuperRegion superRegion = SuperRegion.CreateBrandNew( type, "", Result );
        Continent.AddSuperRegion( superRegion );
        Region.CreateBrandNew( PickRegionType( superRegion.TypeData ), superRegion.SuperRegionPrimaryKeyID, WorldCoordinateX, WorldCoordinateY, Continent, Result );

        workingFrontier.Clear();
        workingFrontier.Add( ZenmevelPoint.Create( WorldCoordinateX, WorldCoordinateY ) );
        int regionCount = 1;
        while ( workingFrontier.Count > 0 && regionCount < MAXIMUM_REGIONS_PER_SUPER_REGION )
        {
            ZenmevelPoint from = workingFrontier[ 0 ];
            workingFrontier.RemoveAt( 0 );
            for ( int direction = 0; direction < 4; direction++ )
            {
                int x = from.X + ( direction == 0 ? 1 : direction == 1 ? -1 : 0 );
                int y = from.Y + ( direction == 2 ? 1 : direction == 3 ? -1 : 0 );
                if ( World.Instance.FindRegionAtWorldMapLocation( x, y ) != null )
                    continue;
                if ( Configuration.PermanentRandom.Next( 0, 100 ) >= superRegion.GetChanceOutOfAHundredOfExtendingTo( x, y ) )
                    continue;
                Region.CreateBrandNew( PickRegionType( superRegion.TypeData ), superRegion.SuperRegionPrimaryKeyID, x, y, Continent, Result );
                workingFrontier.Add( ZenmevelPoint.Create( x, y ) );
                regionCount++;
            }
        }
        workingFrontier.Clear();
    }

    /// <summary>
    /// Places one region of the given type in a super region of its own. None picks the first super
    /// region type that can hold that region type.
    /// </summary>
    public void GenerateRegion( RegionType RegionType, SuperRegionType SuperRegionType, int WorldCoordinateX, int WorldCoordinateY, Continent Continent, AbilityUseResult Result )
    {
        if ( World.Instance.FindRegionAtWorldMapLocation( WorldCoordinateX, WorldCoordinateY ) != null )
            return;

        if ( SuperRegionType == SuperRegionType.None )
        {
            for ( int i = 0; i < SuperRegionTypeData.Lookup.Length; i++ )
            {
                SuperRegionTypeData data = SuperRegionTypeData.Lookup[ i ];
                if ( data != null && data.PossibleRegionTypes != null && System.Array.IndexOf( data.PossibleRegionTypes, RegionType ) >= 0 )
                {
                    SuperRegionType = data.Type;
                    break;
                }
            }
        }

        SuperRegion superRegion = SuperRegion.CreateBrandNew( SuperRegionType, "", Result );
        Continent.AddSuperRegion( superRegion );
        Region.CreateBrandNew( RegionType, superRegion.SuperRegionPrimaryKeyID, WorldCoordinateX, WorldCoordinateY, Continent, Result );
    }

    /// <summary>
    /// Builds a chunk that was never saved from its metadata: the population script's steps run in
    /// order over a chunk of the script's size, with a random seeded from the dungeon's map seed
    /// and the node, so the same node always comes out the same; the chunk is then seeded with its
    /// monsters and set up as a loaded chunk is.
    /// </summary>
    public Chunk GenerateChunk( ChunkMetadata Metadata, Region Region, AbilityUseResult Result )
    {
        if ( Metadata == null )
            return null;
        ChunkPopulationScript script = Metadata.LoadChunkPopulationScript( Region, Metadata.DungeonNode.Dungeon );
        if ( script == null )
            return null;
        DebugLastMapSeedUsed = Metadata.DungeonNode.Dungeon.MapRandomSeed + Metadata.DungeonNode.NodeID;
        MersenneTwister random = new MersenneTwister( DebugLastMapSeedUsed );
        Chunk chunk = Chunk.CreateBrandNew( Metadata.ChunkID, script.Columns, script.Rows, Metadata, Region, false );
        chunk.RandomSeedForGeneratingNonSerializedStuff = random.Next( 0, int.MaxValue );
        ChunkScriptContext context = ChunkScriptContext.Create( script );
        context.RightmostColumn = script.Columns - 1;
        context.BottommostRow = script.Rows - 1;
        IsGeneratingChunk = true;
        try
        {
            for ( int i = 0; i < script.Steps.Count; i++ )
                script.Steps[ i ].TryExecute( chunk, context, random );
            chunk.DoInitialChunkCreationMonsterSpawn();
        }
        finally
        {
            IsGeneratingChunk = false;
            context.CleanupAfterAllUseIsDone();
        }
        chunk.PerformChunkLoadInitialization( false, int.MaxValue );
        Region.UpdateMetadataFor( chunk, Result );
        chunk.HasRunSimStepSinceLastSave = true;
        return chunk;
    }

    /// <summary>
    /// Tiles whose layers shade them on the minimap (walls behind, roofs above) are out of the
    /// daylight, so they take darkness from the lighting model even in a fully lit chunk; tiles
    /// that emit light themselves are left out.
    /// </summary>
    public void AutodetectTilesWithoutLight( Chunk Chunk )
    {
        if ( Chunk.Tiles == null )
            return;
        for ( int y = 0; y < Chunk.Tiles.Length; y++ )
        {
            Tile[] row = Chunk.Tiles[ y ];
            for ( int x = 0; x < row.Length; x++ )
            {
                Tile tile = row[ x ];
                if ( tile == null )
                    continue;
                tile.UsesLightingModel = tile.BaseCountsAsLightShadingOnMinimap && !tile.GetHasLightEmittingTile();
            }
        }
    }

    /// <summary>
    /// Rolls a rarity (5% rare, 10% semi-rare, 25% less common, 60% common), then a type of that
    /// rarity that is unlocked; a rarity with nothing eligible falls back to common.
    /// </summary>
    private static SuperRegionType PickRandomSuperRegionType()
    {
        int roll = Configuration.PermanentRandom.Next( 0, 100 );
        SuperRegionSeedingType seedingType = roll < 5 ? SuperRegionSeedingType.Rare
            : roll < 15 ? SuperRegionSeedingType.SemiRare
            : roll < 40 ? SuperRegionSeedingType.LessCommon
            : SuperRegionSeedingType.Common;
        SuperRegionType result = PickUnlockedTypeFrom( SuperRegionTypeData.GetSuperRegionTypesForSeeding( seedingType ) );
        if ( result == SuperRegionType.None && seedingType != SuperRegionSeedingType.Common )
            result = PickUnlockedTypeFrom( SuperRegionTypeData.GetSuperRegionTypesForSeeding( SuperRegionSeedingType.Common ) );
        return result;
    }

    private static SuperRegionType PickUnlockedTypeFrom( List<SuperRegionTypeData> Candidates )
    {
        if ( Candidates == null || Candidates.Count == 0 )
            return SuperRegionType.None;
        int start = Configuration.PermanentRandom.Next( 0, Candidates.Count );
        for ( int i = 0; i < Candidates.Count; i++ )
        {
            SuperRegionTypeData data = Candidates[ ( start + i ) % Candidates.Count ];
            if ( data.IsUnlockedCalculated )
                return data.Type;
        }
        return SuperRegionType.None;
    }

    private static RegionType PickRegionType( SuperRegionTypeData SuperRegionTypeData )
    {
        RegionType[] possible = SuperRegionTypeData.PossibleRegionTypes;
        return possible[ Configuration.PermanentRandom.Next( 0, possible.Length ) ];
    }
}
