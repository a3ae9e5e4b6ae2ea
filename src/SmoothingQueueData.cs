/// <summary>
/// One pending smoothing step that moves an entity toward a server-corrected location over a
/// bounded time.
/// </summary>
public class SmoothingQueueData
{
    public ZenmevelPoint SmoothingTarget;
    public int TargetYDirection;
    public double DXToUse;
    public double DYToUse;
    public double MaxTimeRemainingToSmoothThisQueueItem;

    public const int MIN_SMOOTHING_DISTANCE = 1;
    /// <summary>
    /// Above this per-axis gap, Create makes the item snap instead of gliding.
    /// </summary>
    public const int MAX_SMOOTHING_DISTANCE = 2000; //waaaay up there, because the server now can hug faster; we want to avoid snap, which is MOSTLY especially visible once smoothing stops

    public const int DISTANCE_AT_WHICH_FARAWAY_SMOOTHING_USED = 3072;
    public const float MAX_TIME_TO_GO_WITHOUT_CLIENT_PING_TO_SERVER = 4f, MAX_TIME_FOR_SMOOTHING = 8f, ABSOLUTE_MIN_TIME_FOR_SMOOTHING = 0.1f;
    public const double MIN_REMAINING_TIME_FOR_SMOOTHING = 0.0000001f;
    public const float MIN_TIME_FOR_SMOOTHING_IF_FARAWAY = 1f;//if the server is behind and we're kind of lagging behind to the other side of the map, we don't want to spent more than 1 second moving it over. This will feel faster, and combined with the going through all the queue at once, should catch us up much more quickly.

    /// <summary>
    /// A time above MAX_TIME_FOR_SMOOTHING, near zero or negative, or a gap above
    /// MAX_SMOOTHING_DISTANCE on either axis produces a snap item with zero time left and huge
    /// rates.
    /// </summary>
    public static SmoothingQueueData Create(ZenmevelPoint SmoothingTarget, int TargetYDirection, ZenmevelPoint CurrentLocation, double AmountOfTimeForSmoothingToTake)
    {
        SmoothingQueueData Result = new SmoothingQueueData();
        Result.SmoothingTarget = SmoothingTarget;
        Result.TargetYDirection = TargetYDirection;

        if (AmountOfTimeForSmoothingToTake > MAX_TIME_FOR_SMOOTHING || AmountOfTimeForSmoothingToTake <= MIN_REMAINING_TIME_FOR_SMOOTHING || UnityEngine.Mathf.Abs(SmoothingTarget.X - CurrentLocation.X) > MAX_SMOOTHING_DISTANCE || UnityEngine.Mathf.Abs(SmoothingTarget.Y - CurrentLocation.Y) > MAX_SMOOTHING_DISTANCE)
        {
            Result.DXToUse = 10000000;
            Result.DYToUse = 10000000;
            Result.MaxTimeRemainingToSmoothThisQueueItem = 0;
        }
        else
        {
            // These clamps are a guard only; the branch above already rejects both out-of-range
            // cases.
            if (AmountOfTimeForSmoothingToTake > MAX_TIME_FOR_SMOOTHING)
                AmountOfTimeForSmoothingToTake = MAX_TIME_FOR_SMOOTHING;
            if (AmountOfTimeForSmoothingToTake < MIN_REMAINING_TIME_FOR_SMOOTHING)
                AmountOfTimeForSmoothingToTake = MIN_REMAINING_TIME_FOR_SMOOTHING;

            // Example: target X 1100, current X 1000, time 0.5 gives DXToUse 200 units per second.
            Result.DXToUse = (SmoothingTarget.X - CurrentLocation.X) / AmountOfTimeForSmoothingToTake;
            Result.DYToUse = (SmoothingTarget.Y - CurrentLocation.Y) / AmountOfTimeForSmoothingToTake;
            Result.MaxTimeRemainingToSmoothThisQueueItem = AmountOfTimeForSmoothingToTake;
        }

        return Result;
    }
    /// <summary>
    /// Returns true once the item has finished by snapping to the target, false while still
    /// gliding.
    /// </summary>
    public bool SimStepForGameEntity(GameEntity Entity, int NumberInQueueAtMoment)
    {
        if (Game.Instance.NetworkOutputOn)
            Entity.DebugText = Entity.ActorInstanceSubData.SmoothingQueue.Count + "";

        //if at the back of the queue, increase gamedelta by 20% per queue item.
        //  This will get it caught up through the back of the queue,
        //  while the initial assessment of time left by the incoming packet queue check above ensures that you try to
        //  reach the server within the required time
        double SpeedMultiplier = 1;
        // Example: the third queued item runs at 1 + 0.2 * 2 = 1.4 times game time, draining older
        // backlog faster.
        if (NumberInQueueAtMoment > 1)
            SpeedMultiplier += 0.2 * (NumberInQueueAtMoment - 1);

        // Only the time budget is sped up; the per-frame move below uses unscaled GameDeltaTime,
        // and the rate is recomputed from the shorter remaining time instead.
        MaxTimeRemainingToSmoothThisQueueItem -= Game.Instance.GameDeltaTime * SpeedMultiplier;

        // The 10000000 rate set by Create for a snap item is above this limit, so such items snap
        // on their first step even if time remains.
        if (MaxTimeRemainingToSmoothThisQueueItem <= MIN_REMAINING_TIME_FOR_SMOOTHING ||
            DXToUse > MAX_SMOOTHING_DISTANCE * 500) //teleport if too athletic
        {
            Entity.AcceptLocationCorrectionFromNetwork(SmoothingTarget.X, SmoothingTarget.Y);
            return true;
        }
        else
        {
            // Rates are recomputed each step from the current position, so earlier corrections or
            // drift do not accumulate error.
            DXToUse = (SmoothingTarget.X - Entity.CurrentLocation.X) / MaxTimeRemainingToSmoothThisQueueItem;
            DYToUse = (SmoothingTarget.Y - Entity.CurrentLocation.Y) / MaxTimeRemainingToSmoothThisQueueItem;

            double XToUse = Entity.CurrentLocationF.X, YToUse = Entity.CurrentLocationF.Y;
            if (!IsMoveComplete(SmoothingTarget.X, Entity.CurrentLocation.X, DXToUse))
            {
                XToUse += DXToUse * Game.Instance.GameDeltaTime;
                if (DXToUse < 0)
                {
                    // Clamping stops a large delta from overshooting the target, which would
                    // otherwise flip the direction next step.
                    if (XToUse < SmoothingTarget.X)
                        XToUse = SmoothingTarget.X;
                }
                else
                {
                    if (XToUse > SmoothingTarget.X)
                        XToUse = SmoothingTarget.X;
                }
            }

            if (!IsMoveComplete(SmoothingTarget.Y, Entity.CurrentLocation.Y, DYToUse))
            {
                YToUse += DYToUse * Game.Instance.GameDeltaTime;
                if (DYToUse < 0)
                {
                    if (YToUse < SmoothingTarget.Y)
                        YToUse = SmoothingTarget.Y;
                }
                else
                {
                    if (YToUse > SmoothingTarget.Y)
                        YToUse = SmoothingTarget.Y;
                }
            }

            Entity.AcceptLocationCorrectionFromNetwork(XToUse, YToUse);


            //Okay, make them animate
            Entity.ActorInstanceSubData.IsMoving = true;
            Entity.ActorInstanceSubData.CurrentMovementRateX = (float)DXToUse;
            Entity.ActorInstanceSubData.CurrentMovementRateY = (float)DYToUse;
            Entity.ActorInstanceSubData.TargetMovementDeltaY = TargetYDirection;

            //there are 3 relevant stances, so we need to pick one
            Entity.ActorInstanceSubData.Stance = ActorImageStance.Moving;//default to moving
            // Negative Y movement is treated as upward here; anything else, including zero, takes
            // the fall branch.
            if (DYToUse < 0)
            {//jump
                if (Entity.TypeData.ActorSubData.UsesJumpStance && !Entity.TypeData.ActorSubData.GetEffectiveCanFly(Entity)) //don't do a jump stance for a flying entity going up
                    Entity.ActorInstanceSubData.Stance = ActorImageStance.Jump;
            }
            else
            {//fall
                if (Entity.TypeData.ActorSubData.GetCanBeNPC(true, true) && !Entity.CalculateIsAboveGroundWhereShouldNotShowFalling()) //don't do a fall stance if the entity is over ground
                    Entity.ActorInstanceSubData.Stance = ActorImageStance.Fall;
            }
            // This check runs last so it overrides the jump and fall choices above.
            if (Entity.GetHasCondition(OngoingConditionType.IsNPCBeingRescued))
                Entity.ActorInstanceSubData.Stance = ActorImageStance.Fall;//no matter what, this should override stances on the client

            return false;
        }
    }
    /// <summary>
    /// Done once the current position has reached or passed the target in the direction of travel;
    /// a zero speed counts as moving forward.
    /// </summary>
    private bool IsMoveComplete(int SmoothingTarget, int CurrentLocation, double MoveSpeed)
    {
        if (MoveSpeed < 0)
            return CurrentLocation <= SmoothingTarget;
        else
            return CurrentLocation >= SmoothingTarget;
    }
}
