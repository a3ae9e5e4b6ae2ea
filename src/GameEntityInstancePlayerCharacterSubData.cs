using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-instance data of a player character: where it stands on the world map and what the local
/// client draws there. Fields ending in NonSim are local presentation only and are never sent.
/// </summary>
public class GameEntityInstancePlayerCharacterSubData
{
    /// <summary>
    /// Read through GameEntity, which also moves the entity in or out of its chunk when this
    /// changes.
    /// </summary>
    public bool IsOnWorldMap_DoNotSetDirectly = false;
    public ZenmevelPoint WorldMapLocationSim = ZenmevelPoint.ZeroZeroPoint;
    public PlayerWorldMapStatus WorldMapStatus = PlayerWorldMapStatus.Normal;

    /// <summary>
    /// The draw position glides towards WorldMapLocationSim in world-map tile units.
    /// </summary>
    public Vector2 WorldMapLocationDrawNonSim = new Vector2( 0, 0 );
    public float WorldMapMovementSpeedXNonSim = 0f;
    public float WorldMapMovementSpeedYNonSim = 0f;
    public bool IsWorlMapLocallyPausedNonSim = false;
    public GameImage LastWorldMapShipImageNonSim = null;
    public GameImage LastWorldMapCanoeImageNonSim = null;

    /// <summary>
    /// Chunk ID and when this character was last in it.
    /// </summary>
    public List<Pair<int, DateTime>> ChunkLastVisitedTimes = new List<Pair<int, DateTime>>();

    public GameEntity CurrentlyTalkingToNPC = null;

    public float LastOffsetXOfGlyphBearer = 0f;
    public float RemainingTimeToShowGlyphAsDamaged = 0f;

    /// <summary>
    /// Moves the simulated location. The draw position jumps along only when SnapToCenter is set;
    /// otherwise it keeps gliding from where it was drawn.
    /// </summary>
    public void SetWorldMapLocation( ZenmevelPoint NewLocation, bool SnapToCenter )
    {
        this.WorldMapLocationSim = NewLocation;
        if ( SnapToCenter )
            this.WorldMapLocationDrawNonSim = new Vector2( NewLocation.X, NewLocation.Y );
    }
}
