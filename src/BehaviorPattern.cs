/*
 * Builds monster behavior settings: a static factory picks the AI type and attacks, chained
 * setters adjust ranges, tiers, speed and timing, and FinishSetup then ties the pursuit and firing
 * ranges into a consistent order. Each setter changes the instance in place and returns the same
 * instance, so a whole configuration can be written as one expression. Copy gives a separate
 * instance with every field carried over, so it can be adjusted without touching the source
 * pattern.
 */
using UnityEngine;

public class BehaviorPattern {
    public MonsterAIType AIType_DoNotReferenceDirectly;
    /// <summary>
    /// Stays -1 unless set elsewhere; Copy carries it over unchanged.
    /// </summary>
    public int PrecalculatedIndex = -1;
    
    public float MovementSpeedModifier = 1;
    public float RangedAttackPower = -1;
    /// <summary>
    /// The factories leave a power at -1 when they do not set the matching attack.
    /// </summary>
    public float MeleeAttackPower = -1;
    public float CooldownModifier = 1;
    public float TargetScaleSim = 1;
    public float MinimumTimeBetweenWanderPointChanges = 8;
    public float MaximumTimeBetweenWanderPointChanges = 20;

    public AbilityTypeData RangedAttack = null;
    public AbilityTypeData MeleeAttack = null;
    
    /// <summary>
    /// Tier bounds stay -1 until a tier setter assigns them.
    /// </summary>
    public int MinimumTier = -1;
    public int MaximumTier = -1;
    public int MinimumTierWhenBoss = -1;
    public int MaximumTierWhenBoss = -1;

    /// <summary>
    /// Ranges left at 0 here are filled in by FinishSetup from the pursuit ranges.
    /// </summary>
    public int RangedFiringRange = 0;
    public int RangedFiringRangeWhenDamaged = 0;
    public int PursuitStartRange = 0;
    public int PursuitStopRange = 0;
    public int PursuitStartRangeWhenDamaged = 0;
    public int PursuitStopRangeWhenDamaged = 0;

    public GameEntityType ChangesIntoForm = GameEntityType.None;
    
    
    
    
    
    
    
    
    /// <summary>
    /// Being private, it makes callers start from one of the static factories.
    /// </summary>
    private BehaviorPattern() {
    }

    public static BehaviorPattern CreateAITypeOnly(MonsterAIType AIType) {
        return new BehaviorPattern() {
            AIType_DoNotReferenceDirectly = AIType
        };
    }

    public static BehaviorPattern CreateRanged(MonsterAIType AIType, AbilityType RangedAttack, float RangedAttackPower) {
        
        return new BehaviorPattern() {
            AIType_DoNotReferenceDirectly = AIType,
            RangedAttack = AbilityTypeData.Lookup[(int)RangedAttack],
            RangedAttackPower = RangedAttackPower
        };
    }

    public static BehaviorPattern CreateMelee(MonsterAIType AIType, AbilityType MeleeAttack, float MeleeAttackPower) {
        return new BehaviorPattern() {
            AIType_DoNotReferenceDirectly = AIType,
            MeleeAttack = AbilityTypeData.Lookup[(int)MeleeAttack],
            MeleeAttackPower = MeleeAttackPower
        };
    }

    public static BehaviorPattern CreateMeleeAndRanged(
        MonsterAIType AIType, 
        AbilityType MeleeAttack, float MeleeAttackPower, 
        AbilityType RangedAttack, float RangedAttackPower
        ) {
        return new BehaviorPattern() {
            AIType_DoNotReferenceDirectly = AIType,
            MeleeAttack = AbilityTypeData.Lookup[(int)MeleeAttack],
            MeleeAttackPower = MeleeAttackPower,
            RangedAttack = AbilityTypeData.Lookup[(int)RangedAttack],
            RangedAttackPower = RangedAttackPower
        };
    }
    
    /// <summary>
    /// Leaves PursuitStopRange as it was; if that is 0, FinishSetup later raises it to StartRange.
    /// </summary>
    public BehaviorPattern SetPursuitRange(int StartRange) {
        PursuitStartRange = StartRange;
        return this;
    }
    
    public BehaviorPattern SetPursuitRange(int StartRange, int StopRange) {
        PursuitStartRange = StartRange;
        PursuitStopRange = StopRange;
        return this;
    }
    
    /// <summary>
    /// If this stays below PursuitStartRange, FinishSetup raises it to that value.
    /// </summary>
    public BehaviorPattern SetPursuitRangeWhenDamaged(int StartRange) {
        PursuitStartRangeWhenDamaged = StartRange;
        return this;
    }
    
    public BehaviorPattern SetPursuitRangeWhenDamaged(int StartRange, int StopRange) {
        PursuitStartRangeWhenDamaged = StartRange;
        PursuitStopRangeWhenDamaged = StopRange;
        return this;
    }
    
    /// <summary>
    /// Uses one range for both the normal and the damaged state.
    /// </summary>
    public BehaviorPattern SetRangedFiringRange(int RangedFiringRange) {
        this.RangedFiringRange = RangedFiringRange;
        this.RangedFiringRangeWhenDamaged = RangedFiringRange;
        return this;
    }
    
    public BehaviorPattern SetRangedFiringRange(int RangedFiringRange, int RangedFiringRangeWhenDamaged) {
        this.RangedFiringRange = RangedFiringRange;
        this.RangedFiringRangeWhenDamaged = RangedFiringRangeWhenDamaged;
        return this;
    }
    
    public BehaviorPattern SetMinTier(int MinTier) {
        this.MinimumTier = MinTier;
        return this;
    }
    
    public BehaviorPattern SetMaxTier(int MaxTier) {
        this.MaximumTier = MaxTier;
        return this;
    }
    
    public BehaviorPattern SetMinMaxTiers(int MinTier, int MaxTier) {
        this.MinimumTier = MinTier;
        this.MaximumTier = MaxTier;
        return this;
    }
    
    public BehaviorPattern SetMinTierWhenBoss(int MinTier) {
        this.MinimumTierWhenBoss = MinTier;
        return this;
    }
    
    public BehaviorPattern SetMaxTierWhenBoss(int MaxTier) {
        this.MaximumTierWhenBoss = MaxTier;
        return this;
    }
    
    public BehaviorPattern SetMinMaxTiersWhenBoss(int MinTier, int MaxTier) {
        this.MinimumTierWhenBoss = MinTier;
        this.MaximumTierWhenBoss = MaxTier;
        return this;
    }

    /// <summary>
    /// Sets the boss bounds to 0 and 5 in one call instead of two.
    /// </summary>
    public BehaviorPattern SetMinMaxTiersWhenBossToFull() {
        this.MinimumTierWhenBoss = 0;
        this.MaximumTierWhenBoss = 5;
        return this;
    }

    public BehaviorPattern SetAIType(MonsterAIType AIType) {
        this.AIType_DoNotReferenceDirectly = AIType;
        return this;
    }
    
    public BehaviorPattern SetSpeedMultiplier(float SpeedModifier) {
        this.MovementSpeedModifier = SpeedModifier;
        return this;
    }
    
    public BehaviorPattern SetCooldownMultiplier(float CooldownModifier) {
        this.CooldownModifier = CooldownModifier;
        return this;
    }

    public BehaviorPattern SetChangesIntoForm(GameEntityType Value) {
        this.ChangesIntoForm = Value;
        return this;
    }

    public BehaviorPattern SetTargetSimScale(float Value) {
        return this;
    }

    // Tell the wander behavior to change wander points over other spans than the standard eight to twenty seconds
    public BehaviorPattern SetCooldownMultiplier(float MinTimeBetweenWanderPointChanges, float MaxTimeBetweenWanderPointChanges) {
        this.MinimumTimeBetweenWanderPointChanges = MinTimeBetweenWanderPointChanges;
        this.MaximumTimeBetweenWanderPointChanges = MaxTimeBetweenWanderPointChanges;
        return this;
    }

    /// <summary>
    /// Call this once all setters have run, since it reads their results. Afterwards
    /// PursuitStopRange is at least PursuitStartRange, both damaged ranges are at least their
    /// normal ranges, the damaged stop is at least the damaged start, and the damaged firing range
    /// is at least the normal firing range. For example, with start 10 and everything else 0: stop
    /// becomes 10, damaged start 10, damaged stop 10, firing range 10, damaged firing range 10.
    /// </summary>
    public void FinishSetup() {


        if (this.PursuitStartRange > this.PursuitStopRange) this.PursuitStopRange = this.PursuitStartRange;
        // The damaged start is raised before the next line, so the damaged stop is compared
        // against the raised value.
        if (this.PursuitStartRange > this.PursuitStartRangeWhenDamaged) this.PursuitStartRangeWhenDamaged = this.PursuitStartRange;
        if (this.PursuitStartRangeWhenDamaged > this.PursuitStopRangeWhenDamaged) this.PursuitStopRangeWhenDamaged = this.PursuitStartRangeWhenDamaged;
        // Runs after the line above, so the damaged stop ends up no lower than either the normal
        // stop or the damaged start.
        if (this.PursuitStopRange > this.PursuitStopRangeWhenDamaged) this.PursuitStopRangeWhenDamaged = this.PursuitStopRange;

        // An unset firing range of 0 or less takes the pursuit start range, but only when that
        // range is positive.
        if (this.RangedFiringRange <= 0 && this.PursuitStartRange > 0) this.RangedFiringRange = this.PursuitStartRange;
        if (this.RangedFiringRangeWhenDamaged <= 0 && this.PursuitStartRangeWhenDamaged > 0) this.RangedFiringRangeWhenDamaged = this.PursuitStartRangeWhenDamaged;
        // Runs last, after both firing ranges have their fallback values, so the damaged range is
        // never left below the normal one.
        if (this.RangedFiringRangeWhenDamaged < this.RangedFiringRange) this.RangedFiringRangeWhenDamaged = this.RangedFiringRange;
    }
    
    
    /// <summary>
    /// The new object is built with the private constructor and gets all fields of this one,
    /// PrecalculatedIndex included, so it can be changed further without affecting the original.
    /// </summary>
    public BehaviorPattern Copy() {
        return new BehaviorPattern() {
            MovementSpeedModifier = this.MovementSpeedModifier,
            MeleeAttackPower = this.MeleeAttackPower,
            RangedAttackPower = this.RangedAttackPower,
            CooldownModifier = this.CooldownModifier,
            MinimumTimeBetweenWanderPointChanges = this.MinimumTimeBetweenWanderPointChanges,
            MaximumTimeBetweenWanderPointChanges = this.MaximumTimeBetweenWanderPointChanges,
            RangedAttack = this.RangedAttack,
            MeleeAttack = this.MeleeAttack,
            MinimumTier = this.MinimumTier,
            MaximumTier = this.MaximumTier,
            MinimumTierWhenBoss = this.MinimumTierWhenBoss,
            MaximumTierWhenBoss = this.MaximumTierWhenBoss,
            AIType_DoNotReferenceDirectly = this.AIType_DoNotReferenceDirectly,
            RangedFiringRange = this.RangedFiringRange,
            RangedFiringRangeWhenDamaged = this.RangedFiringRangeWhenDamaged,
            PursuitStartRange = this.PursuitStartRange,
            PursuitStopRange = this.PursuitStopRange,
            PursuitStartRangeWhenDamaged = this.PursuitStartRangeWhenDamaged,
            PursuitStopRangeWhenDamaged = this.PursuitStopRangeWhenDamaged,
            ChangesIntoForm = this.ChangesIntoForm,
            TargetScaleSim = this.TargetScaleSim,
            PrecalculatedIndex = this.PrecalculatedIndex,
        };
    }
}
