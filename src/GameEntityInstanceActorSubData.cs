using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-instance data of an actor: movement, stance, AI state and cooldowns. GameEntity saves the
/// parts that outlive a session (stance, facing, time to live, pickup lists, movement deltas) field
/// by field; everything else starts afresh when the entity is built.
/// </summary>
public class GameEntityInstanceActorSubData
{
    #region Fields
    private readonly GameEntityTypeData typeData;

    public ActorImageStance Stance = ActorImageStance.Standing;
    public ActorImageStance PriorStance = ActorImageStance.Standing;
    /// <summary>
    /// Change through SetFacing, which honours the type's facing restrictions.
    /// </summary>
    public ActorFacingDirection Facing = ActorFacingDirection.East;

    public Counter AnimationCounter = null;
    public int CurrentAnimationIndex = 0;

    public ActorImageStance SoftOutlineStance = ActorImageStance.Standing;
    public Scaler SoftOutlineScaler = null;
    public Color SoftOutlineColor = ColorMath.Transparent;
    public float SoftOutlineRotation = 0f;
    public float SoftOutlineRotationSpeed = 0f;

    public float TargetMovementDeltaX = 0f;
    public float TargetMovementDeltaY = 0f;
    public bool IsOverridingZeroTargetMovementDeltaY = false;
    public float CurrentMovementRateX = 0f;
    public float CurrentMovementRateY = 0f;
    public float CurrentCalculatedSpeedModifier = 1f;
    public double LastMovedX = 0;
    public double LastMovedY = 0;
    public double LastNonZeroMovedX = 0;
    public double LastNonZeroMovedY = 0;
    public bool IsMoving = false;
    public ZenmevelPoint PriorLocation = ZenmevelPoint.ZeroZeroPoint;
    public ZenmevelPoint FirstSimmedPointThisSession = ZenmevelPoint.ZeroZeroPoint;
    public int LastXPosition = 0;
    public float AmountOfTimeAtLastXPosition = 0f;
    public float TimeHasBeenStationary = 0f;

    public float OriginalDXForSineMovementCalculation = 0f;
    public float OriginalDYForSineMovementCalculation = 0f;

    /// <summary>
    /// Percentages where 100 leaves the movement speed unchanged.
    /// </summary>
    public int BonusPositiveMoveSpeedMultiplierPercentFromOngoingConditions = 100;
    public int BonusNegativeMoveSpeedMultiplierPercentFromOngoingConditions = 100;
    public int BonusPositiveMoveSpeedMultiplierPercentFromPermanentSources = 100;
    public int BonusNegativeMoveSpeedMultiplierPercentFromPermanentSources = 100;

    public float KnockbackRate = 0f;
    public float KnockbackAngle = 0f;
    public float WindblownRate = 0f;

    public bool IsStandingOnSolidGround = false;
    public bool IsStandingOnSolidGroundNoTopSolidAllowed = false;
    public bool WasLastStandingOnSolidGround = false;
    public bool HasEverTouchedGround = false;
    public bool HasTouchedGroundSinceLastSecondaryJump = false;
    public float SecondsHasBeenTouchingSolidGround = 0f;
    /// <summary>
    /// The Y the current fall started from, or -1 when not falling.
    /// </summary>
    public int PointHasBeenFallingSince = -1;
    public bool IsDucking = false;
    public int NumberOfJumpsUsed = 0;
    public float ElapsedJumpTimeThisJump = 0f;
    public float ElapsedDisabledJumpTime = 0f;
    public bool IsCurrentlyTrappedInInvalidPosition = false;

    public float CurrentRotationFromStandingOnAngle = 0f;
    public float CurrentRotationFromTargetMovementDegrees = 0f;
    public float AmountToOffsetImagesAndShrinkHeightY = 0f;

    public bool IsInvincibleThisFrame = false;
    public float TimeToLive = 0f;
    public float TimeLeftBeforeAppearing = 0f;
    public GameEntity EntityToAppearNextToWhenTimeLeftBeforeAppearingExpires = null;
    public string MessageToShow = "";
    public int OverridingTier = 0;
    public int ChargeLevel = 0;
    public float TimeSinceLastLocationalDamageCheck = 0f;

    public List<CooldownListEntry> Cooldowns = new List<CooldownListEntry>();
    /// <summary>
    /// Entity ID and the seconds left before that entity may damage this one again.
    /// </summary>
    public List<RefPair<long, float>> GameEntityIDsDamageCooldowns = null;

    public List<int> BlacklistedPlayerAccountIDsForPickup = null;
    public List<int> WhitelistedPlayerAccountIDsForPickup = null;

    /// <summary>
    /// Server side: one entry per client that is sent updates about this entity.
    /// </summary>
    public List<EntityClientUpdateStatusEntry> UpdateStatusEntries = null;
    /// <summary>
    /// Client side: corrections from the server still being blended in.
    /// </summary>
    public Queue<SmoothingQueueData> SmoothingQueue = null;

    public GameEntity PursuingTarget = null;
    public GameEntity FiringAtTarget = null;
    public bool IsCurrentlyHoming = false;
    public bool IsLockedOntoChaseTargetUntilWeDie = false;
    public bool HaveFacedChaseTarget = false;
    public float OverridingMaximumHomingRadiansChangePerSecond = 0f;
    public float SecondsRemainingForPoorAngularTurn = 0f;
    public float SecondsDuringCurrentMaximumAngularTurn = 0f;

    public AbilityType IsTelegraphingForAbilityType = AbilityType.None;
    public float RemainingTelegraphingTime = 0f;
    public bool IsWaitingOnProcessingOfBeginTelegraph = false;
    public long ProvisionalTargetOfTelegraphedAbility = -1;

    public List<Tile> PathToTargetEntity = null;
    public float TimeSinceLastPathToTargetEntityCheck = 0f;

    public MonsterAIType LastMonsterAIType = MonsterAIType.None;
    public BehaviorPattern aiCurrentBehavior = null;
    public float aiTotalTimeSinceCurrentBehaviorWasDifferent = 0f;
    /// <summary>
    /// ZeroZeroPoint means no wander point has been picked yet.
    /// </summary>
    public ZenmevelPoint aiWanderPoint = ZenmevelPoint.ZeroZeroPoint;
    public float aiTimeRemainingBeforePickNextWanderPoint = 0f;
    public ZenmevelPoint aiOneLastLocation = ZenmevelPoint.ZeroZeroPoint;
    public float aiTimeSinceOneLocationWasDifferent = 0f;
    public ZenmevelPoint aiBothLastLocation = ZenmevelPoint.ZeroZeroPoint;
    public float aiTimeSinceBothLocationWasDifferent = 0f;
    public bool aiIsGuarding = false;
    public bool aiIsBlockedFromActualMovement = false;
    public bool aiIsLeapingRecklessly = false;
    public bool aiNonMovementSettingMelee_MayDoCheckMoveUntilActuallyMoves = false;

    /// <summary>
    /// Scratch value for sorting; holds nothing between uses.
    /// </summary>
    public int WorkingInt = 0;
    #endregion

    /// <summary>
    /// Only the entity's type is kept: the same sub-data may later be handed to another entity of
    /// that type (see the player transfer in GameEntity).
    /// </summary>
    public GameEntityInstanceActorSubData( GameEntity Entity )
    {
        this.typeData = Entity == null ? null : Entity.TypeData;
        if ( Entity != null )
        {
            this.PriorLocation = Entity.CurrentLocation;
            this.LastXPosition = Entity.CurrentLocation.X;
        }
    }

    /// <summary>
    /// A forced change always applies. Otherwise types that may only turn once after loading keep
    /// their facing.
    /// </summary>
    public void SetFacing( ActorFacingDirection NewFacing, bool IsForced )
    {
        if ( NewFacing != ActorFacingDirection.East && NewFacing != ActorFacingDirection.West )
            return;
        if ( !IsForced && this.typeData != null && this.typeData.ActorSubData != null &&
            this.typeData.ActorSubData.CanOnlyChangeFacingOnceAfterDeserializationFromDisk )
            return;
        this.Facing = NewFacing;
    }

    /// <summary>
    /// -1 for upward, 1 for downward, 0 for no vertical intent; this is what the network sends
    /// instead of the exact delta.
    /// </summary>
    public int CalculateTargetYDirection()
    {
        if ( this.TargetMovementDeltaY < 0f )
            return -1;
        if ( this.TargetMovementDeltaY > 0f )
            return 1;
        return 0;
    }

    /// <summary>
    /// Sets a new wander point and gives it the current behaviour's span of seconds (8 to 20 by
    /// default) before another is picked; the stuck timers restart, as the entity has a new aim.
    /// </summary>
    public void SetAIWanderPoint( ZenmevelPoint NewPoint )
    {
        this.aiWanderPoint = NewPoint;
        float minSeconds = 8f;
        float maxSeconds = 20f;
        if ( this.aiCurrentBehavior != null )
        {
            minSeconds = this.aiCurrentBehavior.MinimumTimeBetweenWanderPointChanges;
            maxSeconds = this.aiCurrentBehavior.MaximumTimeBetweenWanderPointChanges;
        }
        this.aiTimeRemainingBeforePickNextWanderPoint = maxSeconds > minSeconds ? Configuration.PermanentRandom.NextFloat( minSeconds, maxSeconds ) : minSeconds;
        this.aiTimeSinceOneLocationWasDifferent = 0f;
        this.aiTimeSinceBothLocationWasDifferent = 0f;
    }

    /// <summary>
    /// Fills PathToTargetEntity with the tiles to walk through, from the one next to StartTile up to
    /// and including EndTile. It stays empty when either tile is missing, they are the same, or no
    /// way through exists. Distances come from the chunk's flood fill; a diagonal step is taken
    /// only when neither corner it cuts is blocked.
    /// </summary>
    public void FindShortestPathBetweenTilesNonSim( Tile StartTile, Tile EndTile, GameEntity PathingEntity, GameEntity TargetEntity )
    {
        if ( this.PathToTargetEntity == null )
            this.PathToTargetEntity = new List<Tile>();
        else
            this.PathToTargetEntity.Clear();

        if ( StartTile == null || EndTile == null || StartTile == EndTile || StartTile.CurrentChunk == null )
            return;
        Chunk chunk = StartTile.CurrentChunk;
        if ( !chunk.FindDistancesFromTilesNonSim( PathingEntity, TargetEntity, StartTile, EndTile ) )
            return;

        Tile current = StartTile;
        int maxSteps = chunk.CurrentWidthInTiles * chunk.CurrentHeightInTiles;
        for ( int step = 0; step < maxSteps; step++ )
        {
            Tile lowest = null;
            int lowestValue = int.MaxValue;
            int x = current.ColumnInChunk;
            int y = current.RowInChunk;
            chunk.GetTileDistance( x - 1, y, ref lowest, ref lowestValue );
            chunk.GetTileDistance( x + 1, y, ref lowest, ref lowestValue );
            chunk.GetTileDistance( x, y - 1, ref lowest, ref lowestValue );
            chunk.GetTileDistance( x, y + 1, ref lowest, ref lowestValue );
            chunk.GetTileDistanceDiagonal( x - 1, y - 1, ref lowest, ref lowestValue, ref current );
            chunk.GetTileDistanceDiagonal( x + 1, y - 1, ref lowest, ref lowestValue, ref current );
            chunk.GetTileDistanceDiagonal( x - 1, y + 1, ref lowest, ref lowestValue, ref current );
            chunk.GetTileDistanceDiagonal( x + 1, y + 1, ref lowest, ref lowestValue, ref current );
            if ( lowest == null )
                break;
            this.PathToTargetEntity.Add( lowest );
            if ( lowestValue == 0 )
                break;
            current = lowest;
        }
    }
}
