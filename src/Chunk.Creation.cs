using UnityEngine;
using System.Collections.Generic;

public partial class Chunk
{
    public readonly List<GameEntity> GameEntities = new List<GameEntity>();
    public int CurrentWidthInTiles = 1; // Needs to be at least one to avoid division by zero errors
    public int CurrentHeightInTiles = 1; // Needs to be at least one to avoid division by zero errors
    public int CurrentWidthInPixels = 1; // Needs to be at least one to avoid division by zero errors
    public int CurrentHeightInPixels = 1; // Needs to be at least one to avoid division by zero errors

    /// <summary>
    /// -1 marks that no seed has been assigned yet.
    /// </summary>
    public int RandomSeedForGeneratingNonSerializedStuff = -1;
    public int LightAmountInt = 100;

    public int RegionPrimaryKeyID = -1;

    /// <summary>
    /// -1 marks that no elapsed time has been recorded yet.
    /// </summary>
    public long LastRecordedNumberOfFullSecondsElapsedSinceFirstStarted = -1;

    public TileLayerTypeData RisingLavaTileLayerTypeData = null;
    public float RisingLavaHeight = 0;

    public readonly List<ChunkEnvironmentalThreatData> MacrogameEnvironmentalThreats = new List<ChunkEnvironmentalThreatData>();

    private bool hasCheckedIfChunkIsInvalid = false;
    public bool IsChunkIsInvalid = false; // Need this to avoid the downward spiral into map corruption in CK Main Menu

    public bool NeedsToBeSavedToDiskASAP = false;

    public float SecondsToKeepAlive = 5f;
    public bool ShouldBeDumpedFromMemory = false;
    /// <summary>
    /// While set, the chunk must not be deleted or dumped even though it was created only a moment
    /// ago.
    /// </summary>
    public bool WasJustReceivedFromServerAndShouldBeKeptForProcessChunkSwitch = false; // Need this to avoid wild chunk checkpoint behaviors - this says to NOT delete or dump the chunk even though it was created just a moment ago

    public bool IsChunkSimulationPaused = false;
    public bool IsChunkSimulationHaltedForNonPlayersDueToNoLivingPlayers = false;

    public List<FloatingDecoration> FloatingDecorationsBackground = new List<FloatingDecoration>();
    public List<FloatingDecoration> FloatingDecorationsForeground = new List<FloatingDecoration>();

    public List<NonSimEffect> NonSimEffectsBetweenParallax1And2 = new List<NonSimEffect>();
    public List<NonSimEffect> NonSimEffectsBackground = new List<NonSimEffect>();
    public List<NonSimEffect> NonSimEffectsPreCentral = new List<NonSimEffect>();
    public List<NonSimEffect> NonSimEffectsPreForeground = new List<NonSimEffect>();
    public List<NonSimFloatingText> NonSimFloatingTexts = new List<NonSimFloatingText>();

    public List<Tile> entitySeedAllSurfaceOrUndergroundTiles = new List<Tile>();
    public List<Tile> entitySeedAllSurfaceTiles = new List<Tile>();
    public List<Tile> entitySeedAllUndergroundTiles = new List<Tile>();
    public List<Tile> entitySeedInteractiveSurfaceOrUndergroundTiles = new List<Tile>();
    public List<Tile> entitySeedInteractiveSurfaceTiles = new List<Tile>();
    public List<Tile> entitySeedInteractiveUndergroundTiles = new List<Tile>();

    public MusicTypeData MusicFromDungeon = null;

    /// <summary>
    /// Lookup by entity ID alongside GameEntities; both are expected to hold the same entities.
    /// </summary>
    public Dictionary<long, GameEntity> GameEntitiesByID = new Dictionary<long, GameEntity>();

    public ChunkMetadata Metadata = null;

    public readonly List<GameEntity> GameEntitiesToRemove = new List<GameEntity>(); // Use a list with all references so we can sweep through 'em on program close

    public int LastHighestSkyTileY = 0;
    public Region Region = null;

    public int LastImmobileOrBlipObjectGaugeNonSim = 0;

    public float RemainingChunkWideIlluminationSeconds = 0f;
    public float DarknessAlphaMultiplier = 1.0f;
    public Color DarknessDiffuseColor = ColorMath.White;

    public bool IsDisplayOnlyChunk = false;

    public bool HasFinishedBeingGenerated = true;

    public bool HasRunFirstCycleSinceLoading = false;
    public long WorldGameSecondAtLoad = 0L;

    /// <summary>
    /// Kept private and paired with the public this-step flag so a change between sim steps can be
    /// detected.
    /// </summary>
    private bool HadNPCBeingRescuedLastSimStep = false;
    public bool HadNPCBeingRescuedThisSimStep = false;

    public readonly List<int> PopulationUsedBudgetHistory = new List<int>();

    public OtherAnimator RisingLavaBaseAnimator = null;
    public OtherAnimator RisingLavaTopAnimator = null;

    public bool NeedToPerformChunkLoadInitialization = true;
    public bool IsMinimapPOIStatusUpdateNeededNonSim = true;

    public bool HasRunSimStepSinceLastSave = false;

    // Or for deserialization
    // Or a result object that isn't supposed to be setup for live object usage
    private Chunk(bool IsActuallyForSinglePlayerTrainingWheelsDeserializationOfResultObject)
    {
        // Result objects built only to hold deserialized data skip registration in the in-memory
        // chunk list and the keep-alive refresh.
        if (!IsActuallyForSinglePlayerTrainingWheelsDeserializationOfResultObject)
            EnsureIsInChunksInMemoryListAndRefreshKeepalive();
    }

    private Chunk(int ChunkPrimaryKeyID, int Width, int Height, ChunkMetadata Metadata)
        : this(false)
    {
        this.ChunkPrimaryKeyID = ChunkPrimaryKeyID;

        // A zero or negative size skips tile setup, leaving the size fields at their default of 1.
        if (Width > 0 && Height > 0)
            InitializeTilesAndSize(Width, Height);

        this.Metadata = Metadata;

        // Auto stuff
        if (!GetIsGroundLevelChunk())
            this.LightAmountInt = 0;
        else
            this.LightAmountInt = 100; // This is the brightness of the ground chunks
    }

    public static Chunk CreateBrandNew(int ChunkPrimaryKeyID, int WidthInTiles, int HeightInTiles, ChunkMetadata Metadata, Region Region, bool IsDisplayOnlyChunk)
    {
        // Region is dereferenced here, so a null Region throws before the chunk is returned; by
        // then the constructor has already run the keep-alive registration.
        return new Chunk(ChunkPrimaryKeyID, WidthInTiles, HeightInTiles, Metadata)
        {
            RegionPrimaryKeyID = Region.RegionPrimaryKeyID,
            Region = Region,
            IsDisplayOnlyChunk = IsDisplayOnlyChunk
        };
    }
}
