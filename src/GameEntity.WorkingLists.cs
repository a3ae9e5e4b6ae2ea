using System.Collections.Generic;

public partial class GameEntity
{
    /// <summary>
    /// Stats of every entity under the mouse while paused, gathered during entity rendering and
    /// shown as one tooltip. Game clears it each frame before rendering.
    /// </summary>
    public static readonly ZenmevelCharacterDoubleBuffer PausedMenuBuffer = new ZenmevelCharacterDoubleBuffer();

    /// <summary>
    /// Stamped on other entities during one collision pass so that each is checked once per pass.
    /// </summary>
    private static int EntityCollisionCheckCycleNonSim = 0;
    private static readonly List<GameEntity> workingEntitiesCollidedWith = new List<GameEntity>();
    private static readonly List<GameEntity> workingExplosiveEntitiesCollidedWith = new List<GameEntity>();
    private static readonly MersenneTwister workingRandomForDirections = new MersenneTwister( 0 );
    private static readonly MersenneTwister workingRandom = new MersenneTwister( 0 );
    private static readonly List<Pair<MagicElement, int>> workingMagicElements = new List<Pair<MagicElement, int>>();
    private static readonly List<Pair<InventoryItem, int>> tempInventoryTransferQuantities = new List<Pair<InventoryItem, int>>();
    private static long NonSim_IDOfLastGameEntityToCauseTombstoneOptOutMessage = -1;

    private readonly List<GameEntity> workingPotentialFiringTargets = new List<GameEntity>();
    private readonly List<GameEntity> workingPotentialPursuitTargets = new List<GameEntity>();

    /// <summary>
    /// True if any tile under the entity counts as explored; a tile tied to no point of interest
    /// always does.
    /// </summary>
    public bool GetIsTouchingExploredTile()
    {
        if ( this.CurrentChunk == null )
            return false;
        List<Tile> tiles = this.CurrentChunk.GetAllTilesOverlappedByRectangle( GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular ) );
        for ( int i = 0; i < tiles.Count; i++ )
        {
            if ( tiles[ i ].GetPointOfInterestIsExplored( this.CurrentChunk ) )
                return true;
        }
        return false;
    }
}
