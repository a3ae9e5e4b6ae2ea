/*
 * Builds one read-only description for each ongoing condition type: pulse timing, abilities to
 * fire, duration, stacking rule, particle spawning profiles and enchant stat modifiers. Initialize
 * fills the static Lookup table by constructing an entry for each enum value below Length. Each
 * constructor first parses the enum name for an enchant pattern. It then applies a hand-written
 * case or, if none matches, maps the parsed enchant type and mark onto modifier fields. After
 * that, PreloadAllImages loads particle images, GetEffectiveManaCostLastsForSecondsAtBaseline
 * turns tier and mana multiplier into seconds, and EnchantOnly_WriteDescriptionToBuffer writes
 * localized text, using GetTotalFromList to merge one stat across a list of conditions so it
 * prints only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds the static settings for one OngoingConditionType; instances are built by the constructor
/// from the type alone, so two instances for the same type hold the same values.
/// </summary>
public class OngoingConditionTypeData
{
    /// <summary>
    /// The enum value this entry was built for; GetTotalFromList compares it to recognise this
    /// entry inside a list of condition types.
    /// </summary>
    public OngoingConditionType Type;
    /// <summary>
    /// Starts equal to Type; the four shield cases overwrite it with WaterShield, so all of them
    /// share one stacking key.
    /// </summary>
    public OngoingConditionType TypeForStacking;

    /// <summary>
    /// Copies the three profile lists from the pattern's ParticlePatternData entry, overwriting
    /// whatever lists this entry held; if the pattern has no entry, nothing changes and the lists
    /// keep their current values (null unless set before).
    /// </summary>
    public void AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern Pattern)
    {
        // Indexes the pattern table by the enum's integer value, so the pattern must be below that
        // table's length or the indexer throws.
        ParticlePatternData data = ParticlePatternData.Lookup[(int)Pattern];
        if(data == null)
        {
            return;
        }
        // These are assignments of the same List objects, not copies, so a change to a list
        // through this entry is seen through the pattern data as well.
        AlwaysOnRepeatingNonSimEffectSpawningProfiles = data.AlwaysOnRepeatingNonSimEffectSpawningProfiles;
        PerFrameNonSimEffectSpawningProfiles = data.PerFrameNonSimEffectSpawningProfiles;
        OnTriggerNonSimEffectSpawningProfiles = data.OnTriggerNonSimEffectSpawningProfiles;
    }

    /// <summary>
    /// Null means no profiles of this kind; PreloadAllImages checks each of the three lists for
    /// null before walking it.
    /// </summary>
    public List<NonSimEffectSpawningProfile> AlwaysOnRepeatingNonSimEffectSpawningProfiles = null;
    public List<NonSimEffectSpawningProfile> PerFrameNonSimEffectSpawningProfiles = null;
    public List<NonSimEffectSpawningProfile> OnTriggerNonSimEffectSpawningProfiles = null;

    public bool RepeatingNonSimEffectsShouldDieImmediatelyWithEntity = true;
    public Ability AbilityToApplyPerPulse = null;
    public Ability AbilityToApplyWhenStopping = null;
    /// <summary>
    /// Starting value for the pulse accumulator; the spawner cases set it to one and a half pulse
    /// intervals.
    /// </summary>
    public float StartingAccumulatedMagnitude = 0.0f;
    /// <summary>
    /// Zero for types with no pulse ability; the pulsing cases set 1.0, 1.98 or 5.0 seconds.
    /// </summary>
    public float SecondsPerPulse = 0.0f;
    /// <summary>
    /// Zero when the case does not set a fixed length; types with IsDurationSetByInstance leave it
    /// at zero and take their length from the instance.
    /// </summary>
    public float DurationInSeconds = 0.0f;
    public bool IsDurationSetByInstance = false;
    public bool MustBePartOfStartingConditionsOrGetsRemoved = false;
    /// <summary>
    /// How a second application of the same condition is treated: kept as a separate effect,
    /// extending the duration, or replacing the old effect; NoStacking unless a case sets
    /// otherwise.
    /// </summary>
    public OngoingConditionStackingType StackingType = OngoingConditionStackingType.NoStacking;
    /// <summary>
    /// The four pulse-break bounds are set only for the magma blob generator (breaks every 5 to 10
    /// seconds, each lasting 2 to 4 seconds); zero elsewhere.
    /// </summary>
    public float MinTimeBetweenPulseBreaks = 0.0f;
    public float MaxTimeBetweenPulseBreaks = 0.0f;
    public float MinTimeOfPulseBreaks = 0.0f;
    public float MaxTimeOfPulseBreaks = 0.0f;
    public bool NonSimEffectsDoNotFireWhenReducedStimulationIsOn = false;
    public bool IsHarmfulEffectToSelfEntity = false;
    public bool IsNotSerializedToDisk = false;

    /// <summary>
    /// -1 unless a case sets a baseline (StormDash 3 seconds, each shield 6 seconds);
    /// GetEffectiveManaCostLastsForSecondsAtBaseline builds on this value.
    /// </summary>
    private float ManaCostLastsForSecondsAtBaseline = -1;
    /// <summary>
    /// Seconds added for each tier above 1; only StormDash sets it, at 1.5.
    /// </summary>
    private float ManaCostLastsForSecondsAtBaselineModifierPerTier = 0.0f;

    public bool EndsIfTargetDXIsNear0OrDucking = false;
    public bool EndsIfTargetDYIsNear0 = false;
    public bool SupressesFallingAvoidance = false;

    /// <summary>
    /// Multiplier left at 1 except for the enemy mission base generator, which sets 2.
    /// </summary>
    public float AttemptedSuppressionAccumulationRateMultiplier = 1;


    // VVVVV All values below here are for enchants only. VVVVV

    public EquipmentSlotType ComesFromItemInEquipmentSlotType = EquipmentSlotType.None;

    /// <summary>
    /// A value out of one hundred, kept at 100 by every case in this constructor.
    /// </summary>
    public int ChanceOutOfOneHundredOfBeingAvailableWhenEligible = 100;

    public bool ComesFromContinentWideEffect = false;
    public bool ComesFromMissionEffect = false;

    public int JumpModifierPercent = 0; // This is an enchant subtype!
    public int MovementSpeedModifierPercent = 0; // This is an enchant subtype!

    public int ExtraMovementSpeedModifierPercentPerTier = 0;

    public int OutgoingDamageModifierPercent = 0; // This is an enchant subtype!
    /// <summary>
    /// One slot per MagicElement value, indexed by the element's integer value; set only by the
    /// per-element damage enchant cases, and read from RedFire upward by the description writer.
    /// </summary>
    public int[] OutgoingDamageModifierPercentByElement = new int[(int)MagicElement.Length];

    public int ManaCostModifierPercent = 0; // This is an enchant subtype!
    public int ShotSpeedModifierPercent = 0; // This is an enchant subtype!

    public int CooldownModifierPercent = 0; // This is an enchant subtype!
    public int IncomingDamageModifierPercent = 0; // This is an enchant subtype!

    public int EnemyDetectionRangeModifierPercent = 0; // This is an enchant subtype!
    public int FallingVelocityModifierPercent = 0; // This is an enchant subtype!

    public int AddedNumberOfJumps = 0; // This is an enchant subtype!

    public int ShotTimeToLiveModifierPercent = 0; // This is an enchant subtype!

    public bool IsLightEmittingEnchant = false; // This is an enchant subtype!

    // This is just used for text generation in the encyclopedia.
    public MagicElement ForTextDescriptionOnly_IsSeekerEnchantForThisElement = MagicElement.None;
    public EquipmentSlotType ForTextDescriptionOnly_IsSeekerEnchantForThisSlot = EquipmentSlotType.None;

    public bool MakesEntityImmuneToAcidWater = false; // This is an enchant subtype!
    public bool MakesEntityImmuneToFallingDamage = false; // This is an enchant subtype!
    public bool MakesEntityImmuneToWindstorms = false; // This is an enchant subtype!
    public bool MakesEntityAbleToPowerslide = false; // This is an enchant subtype!
    public bool MakesEntityAGoodSwimer = false; // This is an enchant subtype!

    /// <summary>
    /// Set only by FrostSlowing among the cases here.
    /// </summary>
    public bool IsMitigatedByColdResistance = false; // Generally just for non-sims

    /// <summary>
    /// Tier taken straight from the enchant mark; zero means no cap, and the description only
    /// mentions it when non-zero.
    /// </summary>
    public int CapsOrbGainsToTier = 0; // This is an enchant subtype!

    // ^^^^^ All values above here are for enchants only. ^^^^^

    public OngoingConditionTypeData(OngoingConditionType Type)
    {
        // Type must be set before the name parsing below, because that parsing reads
        // this.Type.ToString().
        this.Type = Type;
        // Defaults the stacking key to the type itself; only the shield cases change it.
        this.TypeForStacking = this.Type;
        int internalEnchantMark;
        string internalEnchantType;
        // Parses the enum name once: for names that end in an origin and an integer this sets the
        // origin flags and yields the enchant type text and mark; for other names it yields "" and
        // 0.
        this.SetOriginFlagsAndGetInternalEnchantTypeAndMark(out internalEnchantMark, out internalEnchantType);
        // Named condition types get explicit cases; any value not listed falls to default and is
        // treated as an enchant, so every new non-enchant value needs its own case here or
        // construction throws.
        switch(this.Type)
        {
            // These values get an entry with every field at its default, so Lookup still has an
            // object at their index.
            case OngoingConditionType.None:
            case OngoingConditionType.Unused1:
            case OngoingConditionType.Unused2:
            case OngoingConditionType.Unused3:
            case OngoingConditionType.Unused4:
            case OngoingConditionType.Length:
                break;
            case OngoingConditionType.RegenOneTenthPerSecond:
                this.AbilityToApplyPerPulse = Ability.Create(AbilityType.RegenOneTenthPerSecondPulse);
                this.SecondsPerPulse = 1.0f;
                this.MustBePartOfStartingConditionsOrGetsRemoved = true;
                break;
            case OngoingConditionType.EnemyMissionBaseGeneratesEntitiesOverTime:
                this.AbilityToApplyPerPulse = Ability.Create(AbilityType.SpawnEntityOutside);
                this.SecondsPerPulse = 5.0f;
                // 5 + 5 / 2 = 7.5, so the accumulator starts one and a half pulse intervals in.
                this.StartingAccumulatedMagnitude = this.SecondsPerPulse + (this.SecondsPerPulse / 2.0f);
                this.AttemptedSuppressionAccumulationRateMultiplier = 2.0f;
                break;
            case OngoingConditionType.AllyMissionBaseGeneratesEntitiesOverTime:
                this.AbilityToApplyPerPulse = Ability.Create(AbilityType.SpawnEntityOutside);
                this.SecondsPerPulse = 5.0f;
                this.StartingAccumulatedMagnitude = this.SecondsPerPulse + (this.SecondsPerPulse / 2.0f);
                break;
            case OngoingConditionType.GeneratesMagmaBlobsIfNotInSwitchRoom:
                this.AbilityToApplyPerPulse = Ability.Create(AbilityType.SpawnMagmaBlobOutsideIfNotInSwitchRoom);
                this.SecondsPerPulse = 1.98f;
                this.MinTimeBetweenPulseBreaks = 5.0f;
                this.MaxTimeBetweenPulseBreaks = 10.0f;
                this.MinTimeOfPulseBreaks = 2.0f;
                this.MaxTimeOfPulseBreaks = 4.0f;
                break;
            case OngoingConditionType.GeneratesUrbanPredatorExhaust:
                this.AbilityToApplyPerPulse = Ability.Create(AbilityType.UrbanPredatorSpawnExhaust);
                this.SecondsPerPulse = 1.98f;
                break;
            case OngoingConditionType.FireDamageOverTime:
                this.AbilityToApplyPerPulse = Ability.Create(AbilityType.FireDamageOverTimePulse);
                this.SecondsPerPulse = 1.0f;
                this.DurationInSeconds = 5.0f;
                this.IsHarmfulEffectToSelfEntity = true;
                this.StackingType = OngoingConditionStackingType.CreateSeparateEffect;
                this.AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.FireDamageOverTime);
                break;
            // This name has only two underscore parts, so the parser sets no origin flag for it;
            // the mission flag is set by hand here instead.
            case OngoingConditionType.ForcedIntoPlayerBatForm_Mission:
                this.IsHarmfulEffectToSelfEntity = true;
                this.ComesFromMissionEffect = true;
                break;
            case OngoingConditionType.UrbanCrawlerOutOfControl:
                this.AbilityToApplyPerPulse = Ability.Create(AbilityType.PostOutOfControlSelfDestruct);
                this.SecondsPerPulse = 5.0f;
                // The duration is 0.1 seconds longer than the 5-second pulse interval.
                this.DurationInSeconds = 5.1f;
                this.SupressesFallingAvoidance = true;
                this.IsHarmfulEffectToSelfEntity = true;
                this.StackingType = OngoingConditionStackingType.CreateSeparateEffect;
                this.AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.UrbanCrawlerOutOfControl);
                break;
            case OngoingConditionType.RideTheLightning:
                // No fixed DurationInSeconds; the length comes from the instance, and an extra
                // application extends it.
                this.IsDurationSetByInstance = true;
                this.EndsIfTargetDYIsNear0 = true;
                this.StackingType = OngoingConditionStackingType.ExtendDuration;
                this.AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.RideTheLightning);
                break;
            case OngoingConditionType.StormDash:
                // StormDash lasts 3 seconds at tier 1 and 1.5 more per tier, before the mana
                // multiplier (see GetEffectiveManaCostLastsForSecondsAtBaseline); movement speed
                // is +300% plus 40 per tier.
                this.ManaCostLastsForSecondsAtBaseline = 3.0f;
                this.ManaCostLastsForSecondsAtBaselineModifierPerTier = 1.5f;
                this.MovementSpeedModifierPercent = 300;
                this.ExtraMovementSpeedModifierPercentPerTier = 40;
                this.IncomingDamageModifierPercent = 100;
                this.EndsIfTargetDXIsNear0OrDucking = true;
                this.StackingType = OngoingConditionStackingType.ExtendDuration;
                this.AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.StormDash);
                this.AbilityToApplyWhenStopping = Ability.Create(AbilityType.StopUsingOngoingCondition);
                break;
            case OngoingConditionType.Miniature:
                this.IsDurationSetByInstance = true;
                this.IncomingDamageModifierPercent = 100;
                this.StackingType = OngoingConditionStackingType.ExtendDuration;
                break;
            case OngoingConditionType.EmitLight:
                this.IsDurationSetByInstance = true;
                this.StackingType = OngoingConditionStackingType.ExtendDuration;
                this.AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.InvisibleLightSource);
                break;
            case OngoingConditionType.WaterShield:
                this.ManaCostLastsForSecondsAtBaseline = 6.0f;
                this.StackingType = OngoingConditionStackingType.ReplaceOldEffect;
                // All four shields use ReplaceOldEffect with WaterShield as their stacking key, so
                // they share one key.
                this.TypeForStacking = OngoingConditionType.WaterShield;
                this.AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.WaterShield);
                this.AbilityToApplyWhenStopping = Ability.Create(AbilityType.StopUsingOngoingCondition);
                break;
            case OngoingConditionType.FireShield:
                this.ManaCostLastsForSecondsAtBaseline = 6.0f;
                this.StackingType = OngoingConditionStackingType.ReplaceOldEffect;
                this.TypeForStacking = OngoingConditionType.WaterShield;
                this.AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.FireShield);
                this.AbilityToApplyWhenStopping = Ability.Create(AbilityType.StopUsingOngoingCondition);
                break;
            case OngoingConditionType.EarthShield:
                this.ManaCostLastsForSecondsAtBaseline = 6.0f;
                this.StackingType = OngoingConditionStackingType.ReplaceOldEffect;
                this.TypeForStacking = OngoingConditionType.WaterShield;
                this.AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.EarthShield);
                this.AbilityToApplyWhenStopping = Ability.Create(AbilityType.StopUsingOngoingCondition);
                break;
            case OngoingConditionType.AirShield:
                this.ManaCostLastsForSecondsAtBaseline = 6.0f;
                this.StackingType = OngoingConditionStackingType.ReplaceOldEffect;
                this.TypeForStacking = OngoingConditionType.WaterShield;
                this.AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.AirShield);
                this.AbilityToApplyWhenStopping = Ability.Create(AbilityType.StopUsingOngoingCondition);
                break;
            case OngoingConditionType.FrostSlowing:
                this.DurationInSeconds = 5f;
                this.MovementSpeedModifierPercent = -50;
                this.IsMitigatedByColdResistance = true;
                this.IsHarmfulEffectToSelfEntity = true;
                this.StackingType = OngoingConditionStackingType.CreateSeparateEffect;
                this.AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.FrostSlowing);
                break;
            case OngoingConditionType.VisuallyFlamingPreForegroundNonSim:
                this.AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.VisuallyFlaming);
                break;
            case OngoingConditionType.VisuallyIcyPreForegroundNonSim:
                this.AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.VisuallyIcy);
                break;
            case OngoingConditionType.VisuallyEsperLightningNonSim:
                this.AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.VisuallyEsperLightning);
                break;
            case OngoingConditionType.JustEnteredChunkInvincibility:
                this.NonSimEffectsDoNotFireWhenReducedStimulationIsOn = true;
                this.AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.JustEnteredChunkInvincibility);
                break;
            case OngoingConditionType.ConcentratingOnSpellCrest:
                this.AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.ConcentratingOnSpellCrest);
                break;
            case OngoingConditionType.Jammed:
                this.DurationInSeconds = 5f;
                this.IsHarmfulEffectToSelfEntity = true;
                this.StackingType = OngoingConditionStackingType.ReplaceOldEffect;
                // Jammed reuses the FrostSlowing particle pattern for its visuals.
                this.AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.FrostSlowing);
                break;
            case OngoingConditionType.GravityWell:
                break;
            case OngoingConditionType.IsNPCBeingRescued:
                this.AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.VisuallyEsperLightning);
                break;
            case OngoingConditionType.RunePushback:
                break;
            // Reached for every enchant value; internalEnchantType is the third-from-last part of
            // the name and internalEnchantMark the trailing number.
            default:
                // Increase types store the mark as a positive percent and reduction or decrease
                // types store it negated; "IncomingDamageReduction" with mark 20 gives
                // IncomingDamageModifierPercent = -20.
                switch (internalEnchantType)
                {
                    case "JumpIncrease":
                        this.JumpModifierPercent = internalEnchantMark;
                        break;
                    case "MovementSpeedIncrease":
                        this.MovementSpeedModifierPercent = internalEnchantMark;
                        break;
                    case "OutgoingDamageIncrease":
                        this.OutgoingDamageModifierPercent = internalEnchantMark;
                        break;
                    case "RedFireOutgoingDamageIncrease":
                    case "GreenEarthOutgoingDamageIncrease":
                    case "BlueWaterOutgoingDamageIncrease":
                    case "YellowAirOutgoingDamageIncrease":
                    case "WhiteLightOutgoingDamageIncrease":
                    case "PurpleEntropyOutgoingDamageIncrease":
                        // The element comes from the leading part of the type text, so
                        // "RedFireOutgoingDamageIncrease" writes the mark into the RedFire slot of
                        // the per-element array.
                        this.OutgoingDamageModifierPercentByElement[(int)GetMagicElementFromStartOfString(internalEnchantType)] = internalEnchantMark;
                        break;
                    case "ManaCostReduction":
                        // Stored negated: a mark of 15 becomes -15, which the description prints
                        // as "-15%".
                        this.ManaCostModifierPercent = -internalEnchantMark;
                        break;
                    case "ShotSpeedIncrease":
                        this.ShotSpeedModifierPercent = internalEnchantMark;
                        break;
                    case "ShotTimeToLiveDecrease":
                        this.ShotTimeToLiveModifierPercent = -internalEnchantMark;
                        break;
                    case "CooldownReduction":
                        this.CooldownModifierPercent = -internalEnchantMark;
                        break;
                    case "IncomingDamageReduction":
                        this.IncomingDamageModifierPercent = -internalEnchantMark;
                        break;
                    case "IncomingDamageIncrease":
                        this.IncomingDamageModifierPercent = internalEnchantMark;
                        break;
                    case "LightEmittingEnchant":
                        this.IsLightEmittingEnchant = true;
                        // The mark picks the light size: 1 gives the small light source, any other
                        // mark gives the normal one.
                        if (internalEnchantMark == 1)
                        {
                            this.AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.InvisibleLightSourceSmall);
                        }
                        else
                        {
                            this.AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.InvisibleLightSource);
                        }
                        break;
                    case "ImmuneToAcidWater":
                        this.MakesEntityImmuneToAcidWater = true;
                        break;
                    case "GoodSwimmer":
                        this.MakesEntityAGoodSwimer = true;
                        break;
                    case "ImmuneToFallingDamage":
                        this.MakesEntityImmuneToFallingDamage = true;
                        break;
                    case "Powerslide":
                        this.MakesEntityAbleToPowerslide = true;
                        break;
                    case "ExtraJumps":
                        this.AddedNumberOfJumps = internalEnchantMark;
                        break;
                    case "ImmuneToWindstorm":
                        this.MakesEntityImmuneToWindstorms = true;
                        break;
                    case "EnemyDetectionRangeReduction":
                        this.EnemyDetectionRangeModifierPercent = -internalEnchantMark;
                        break;
                    case "FallingVelocityDecrease":
                        this.FallingVelocityModifierPercent = -internalEnchantMark;
                        break;
                    case "FallingVelocityIncrease":
                        this.FallingVelocityModifierPercent = internalEnchantMark;
                        break;
                    case "CapOrbGainsToTier":
                        this.CapsOrbGainsToTier = internalEnchantMark;
                        break;
                    case "RedFireSeeker":
                    case "GreenEarthSeeker":
                    case "BlueWaterSeeker":
                    case "YellowAirSeeker":
                    case "WhiteLightSeeker":
                    case "PurpleEntropySeeker":
                        // Only the element is kept, for description text; "RedFireSeeker" gives
                        // MagicElement.RedFire.
                        this.ForTextDescriptionOnly_IsSeekerEnchantForThisElement = GetMagicElementFromStartOfString(internalEnchantType);
                        break;
                    case "TorsoSeeker":
                    case "LegsSeeker":
                    case "RightArmSeeker":
                    case "LeftArmSeeker":
                    case "HeadSeeker":
                        // "LegsSeeker" gives EquipmentSlotType.Legs; stored only for description
                        // text.
                        this.ForTextDescriptionOnly_IsSeekerEnchantForThisSlot = GetSlotFromStartOfString(internalEnchantType);
                        break;
                    // Reached by any value not listed above whose name did not parse into a known
                    // enchant type, including names the parser rejected, for which the type text
                    // is "".
                    default:
                        throw new Exception("OngoingConditionTypeData.ctor: no switch case defined for OngoingConditionType '" + this.Type.ToString() + "'!");
                }
                break;
        }

        // An enchant entry is expected to carry at most one origin, so this case only sends a
        // developer warning and leaves both flags set.
        if (this.ComesFromItemInEquipmentSlotType != EquipmentSlotType.None && this.ComesFromContinentWideEffect) {
            ZenmevelDebugging.TellTheDeveloper("Warning: OngoingConditionType." + this.Type + " has both ComesFromItemInEquipmentSlotType != None && ComesFromContinentWideEffect");
        }
    }

    /// <summary>
    /// Returns the first slot from Legs up to (not including) Length whose enum name is a prefix of
    /// the text, or None if no slot matches.
    /// </summary>
    private EquipmentSlotType GetSlotFromStartOfString(string StringToCheck) {
        for (EquipmentSlotType slot = EquipmentSlotType.Legs; slot < EquipmentSlotType.Length; slot++) {
            if (StringToCheck.StartsWith(slot.ToString())) {
                return slot;
            }
        }
        return EquipmentSlotType.None;
    }

    /// <summary>
    /// Walks the elements from RedFire up to Length and returns the first whose enum name starts
    /// the text, so "PurpleEntropySeeker" yields the element whose name is PurpleEntropy; None if
    /// nothing matches.
    /// </summary>
    private static MagicElement GetMagicElementFromStartOfString(string StringToCheck)
    {
        for (MagicElement element = MagicElement.RedFire; element < MagicElement.Length; element++)
        {
            if (StringToCheck.StartsWith(element.ToString()))
            {
                return element;
            }
        }
        return MagicElement.None;
    }

    /// <summary>
    /// Reads the enum name as parts joined by underscores, expecting enchant type, origin and
    /// integer mark as the last three. For a name like "JumpIncrease_Legs_25" it returns type
    /// "JumpIncrease" and mark 25, and sets the slot origin to Legs. Any name that does not fit
    /// returns "" and 0.
    /// </summary>
    private void SetOriginFlagsAndGetInternalEnchantTypeAndMark(out int InternalEnchantMark, out string InternalEnchantType)
    {
        // Splitting by underscore lets the origin and mark be read from the end, so text before
        // the enchant type is ignored.
        string[] nameSplitByUnderscore = this.Type.ToString().Split('_');
        // Names with fewer than three parts, such as "FireDamageOverTime" (one part) or
        // "ForcedIntoPlayerBatForm_Mission" (two), are not enchant names and get "" and 0.
        if (nameSplitByUnderscore.Length < 3)
        {
            InternalEnchantMark = 0;
            InternalEnchantType = "";
            return;
        }
        // The last part must parse as an integer; if it doesn't, the name is not treated as an
        // enchant even with three or more parts.
        if (!int.TryParse(nameSplitByUnderscore[nameSplitByUnderscore.Length - 1], out InternalEnchantMark))
        {
            InternalEnchantMark = 0;
            InternalEnchantType = "";
            return;
        }
        // The origin part picks one flag: Continent and Mission each set a boolean, and any other
        // text must name an equipment slot.
        string originString = nameSplitByUnderscore[nameSplitByUnderscore.Length - 2];
        switch (originString)
        {
            case "Continent":
                this.ComesFromContinentWideEffect = true;
                break;
            case "Mission":
                this.ComesFromMissionEffect = true;
                break;
            default:
                try
                {
                    // Enum.Parse throws on an unknown name, which the catch below turns into a
                    // rejected name; it also accepts numeric text, which is why the range check
                    // follows.
                    this.ComesFromItemInEquipmentSlotType = (EquipmentSlotType)(Enum.Parse(typeof(EquipmentSlotType), originString));
                    // A numeric origin outside None to Length-1 parses without error, so it is
                    // clamped back to None here rather than kept.
                    if (this.ComesFromItemInEquipmentSlotType < EquipmentSlotType.None || this.ComesFromItemInEquipmentSlotType >= EquipmentSlotType.Length)
                    {
                        this.ComesFromItemInEquipmentSlotType = EquipmentSlotType.None;
                    }
                }
                catch
                {
                    // The mark was already filled by TryParse, so it is reset to 0 here along with
                    // the type text so the caller sees a rejected name.
                    InternalEnchantMark = 0;
                    InternalEnchantType = "";
                    this.ComesFromItemInEquipmentSlotType = EquipmentSlotType.None;
                    return;
                }
                break;
        }
        // Assigned only on the success paths; each early return assigns both out values itself.
        InternalEnchantType = nameSplitByUnderscore[nameSplitByUnderscore.Length - 3];
    }


    /// <summary>
    /// Guards Initialize so it builds the table once per process.
    /// </summary>
    private static bool HasInitialized = false;
    /// <summary>
    /// Sized by OngoingConditionType.Length and indexed by the enum's integer value; every slot is
    /// null until Initialize runs.
    /// </summary>
    public static OngoingConditionTypeData[] Lookup = new OngoingConditionTypeData[(int)OngoingConditionType.Length];
    /// <summary>
    /// Runs only once, and later calls return at once. It builds one entry for every enum value
    /// below Length, including None and the unused values, so after this any index in range has an
    /// entry. Construction reads ParticlePatternData.Lookup and AbilityTypeData.Lookup, so those
    /// tables have to be filled before this runs.
    /// </summary>
    public static void Initialize()
    {
        if (HasInitialized)
        {
            return;
        }
        // The flag is set before the loop, so a call after a constructor threw partway returns at
        // once and does not retry.
        HasInitialized = true;

        // Entries are created in enum order, so a constructor that reads Lookup for another
        // condition would find only lower values filled.
        for (OngoingConditionType type = OngoingConditionType.None; type < OngoingConditionType.Length; type++)
        {
            Lookup[(int)type] = new OngoingConditionTypeData(type);
        }
    }

    /// <summary>
    /// Loads the images for every profile in the three particle lists this entry holds; lists that
    /// are null are skipped.
    /// </summary>
    public void PreloadAllImages()
    {
        if (this.PerFrameNonSimEffectSpawningProfiles != null)
        {
            for (int i = 0; i < this.PerFrameNonSimEffectSpawningProfiles.Count; i++)
            {
                this.PerFrameNonSimEffectSpawningProfiles[i].TypeData.PreloadAllImages();
            }
        }
        if (this.AlwaysOnRepeatingNonSimEffectSpawningProfiles != null)
        {
            for (int i = 0; i < this.AlwaysOnRepeatingNonSimEffectSpawningProfiles.Count; i++)
            {
                this.AlwaysOnRepeatingNonSimEffectSpawningProfiles[i].TypeData.PreloadAllImages();
            }
        }
        if (this.OnTriggerNonSimEffectSpawningProfiles != null)
        {
            for (int i = 0; i < this.OnTriggerNonSimEffectSpawningProfiles.Count; i++)
            {
                this.OnTriggerNonSimEffectSpawningProfiles[i].TypeData.PreloadAllImages();
            }
        }
    }

    /// <summary>
    /// Returns how many seconds the condition lasts for its mana cost at the given tier, scaled by
    /// the entity's mana cost multiplier when there is one.
    /// </summary>
    public float GetEffectiveManaCostLastsForSecondsAtBaseline(int Tier, GameEntity AffectedEntity)
    {
        // Tier 1 adds nothing: for StormDash at tier 3 this is 3 + 1.5 * (3 - 1) = 6 seconds; a
        // type that never set a baseline starts from -1.
        float secondsForModifiedConditionLength = this.ManaCostLastsForSecondsAtBaseline + (this.ManaCostLastsForSecondsAtBaselineModifierPerTier * (Tier - 1));

        float secondsForModifiedConditionLengthMultiplier = 1f;
        // With no entity the multiplier stays 1, so the tier-based seconds are returned unchanged.
        if(AffectedEntity != null)
        {
            float multiplier = AffectedEntity.GetEffectiveManaCostMultiplier();
            // A zero multiplier is skipped to avoid dividing by zero; otherwise the seconds are
            // divided by it, so a multiplier of 0.5 turns 6 seconds into 12.
            if(multiplier != 0.0f)
            {
                secondsForModifiedConditionLengthMultiplier = 1.0f / multiplier;
            }
        }
        return secondsForModifiedConditionLength * secondsForModifiedConditionLengthMultiplier;
    }

    /// <summary>
    /// Writes one newline-led text line for each stat this enchant changes. When ConditionTypeList
    /// is given, each stat is summed over the whole list and only the first entry in the list
    /// carrying that stat writes the line. Calling this for every entry in the list prints each
    /// stat once, as a combined total. With a null list, only this entry's own values are written.
    /// </summary>
    public void EnchantOnly_WriteDescriptionToBuffer(ZenmevelCharacterDoubleBuffer Buffer, List<OngoingConditionType> ConditionTypeList)
    {
        bool foundAnotherEffectWithTheSameStatEarlierInTheListThanMe;
        int totalOfStat;
        if(this.JumpModifierPercent != 0)
        {
            // The anonymous delegate picks which field to total; the same pattern repeats for each
            // stat below with a different field and text key.
            totalOfStat = GetTotalFromList(ConditionTypeList, out foundAnotherEffectWithTheSameStatEarlierInTheListThanMe, delegate (OngoingConditionTypeData EnchantEffect)
            {
                return EnchantEffect.JumpModifierPercent;
            });
            // A true flag means an earlier list entry already wrote this stat's combined line, so
            // this entry writes nothing for it.
            if (!foundAnotherEffectWithTheSameStatEarlierInTheListThanMe) {
                EnchantOnly_WriteDescriptionToBuffer_Helper(Buffer, totalOfStat, "EnchantEffect_JumpModifierPercent");
            }
        }
        if (this.MovementSpeedModifierPercent != 0)
        {
            totalOfStat = GetTotalFromList(ConditionTypeList, out foundAnotherEffectWithTheSameStatEarlierInTheListThanMe, delegate (OngoingConditionTypeData EnchantEffect)
            {
                return EnchantEffect.MovementSpeedModifierPercent;
            });
            if (!foundAnotherEffectWithTheSameStatEarlierInTheListThanMe)
            {
                EnchantOnly_WriteDescriptionToBuffer_Helper(Buffer, totalOfStat, "EnchantEffect_MovementSpeedModifierPercent");
            }
        }
        if (this.OutgoingDamageModifierPercent != 0)
        {
            totalOfStat = GetTotalFromList(ConditionTypeList, out foundAnotherEffectWithTheSameStatEarlierInTheListThanMe, delegate (OngoingConditionTypeData EnchantEffect)
            {
                return EnchantEffect.OutgoingDamageModifierPercent;
            });
            if (!foundAnotherEffectWithTheSameStatEarlierInTheListThanMe)
            {
                EnchantOnly_WriteDescriptionToBuffer_Helper(Buffer, totalOfStat, "EnchantEffect_OutgoingDamageModifierPercent");
            }
        }
        // Each element gets its own total and line, so fire and water bonuses are listed
        // separately; the element name is placed between the number and a shared suffix text.
        for (MagicElement element = MagicElement.RedFire; element < MagicElement.Length; element++)
        {
            int valueForThisElement = this.OutgoingDamageModifierPercentByElement[(int)element];
            if (valueForThisElement != 0)
            {
                // The delegate reads the loop variable element when it runs; that is correct here
                // because GetTotalFromList calls it before the loop moves on.
                totalOfStat = GetTotalFromList(ConditionTypeList, out foundAnotherEffectWithTheSameStatEarlierInTheListThanMe, delegate (OngoingConditionTypeData EnchantEffect)
                {
                    return EnchantEffect.OutgoingDamageModifierPercentByElement[(int)element];
                });
                if (!foundAnotherEffectWithTheSameStatEarlierInTheListThanMe)
                {
                    // Same "+N% " layout as the helper, but the element's name goes in front of
                    // the localized suffix, so the helper can't be reused.
                    Buffer.Add('\n');
                    if (totalOfStat > 0)
                    {
                        Buffer.Add('+');
                    }
                    Buffer.Add(totalOfStat);
                    Buffer.Add("% ");
                    Buffer.Add(MagicElementData.Lookup[(int)element].Name);
                    Buffer.Add(' ');
                    Buffer.Add(Language.Current.GetValue("EnchantEffect_OutgoingDamageModifierPercentByElementSuffix"));
                }
            }
        }
        if (this.ManaCostModifierPercent != 0)
        {
            totalOfStat = GetTotalFromList(ConditionTypeList, out foundAnotherEffectWithTheSameStatEarlierInTheListThanMe, delegate (OngoingConditionTypeData EnchantEffect)
            {
                return EnchantEffect.ManaCostModifierPercent;
            });
            if (!foundAnotherEffectWithTheSameStatEarlierInTheListThanMe)
            {
                EnchantOnly_WriteDescriptionToBuffer_Helper(Buffer, totalOfStat, "EnchantEffect_ManaCostModifierPercent");
            }
        }
        if (this.ShotSpeedModifierPercent != 0)
        {
            totalOfStat = GetTotalFromList(ConditionTypeList, out foundAnotherEffectWithTheSameStatEarlierInTheListThanMe, delegate (OngoingConditionTypeData EnchantEffect)
            {
                return EnchantEffect.ShotSpeedModifierPercent;
            });
            if (!foundAnotherEffectWithTheSameStatEarlierInTheListThanMe)
            {
                EnchantOnly_WriteDescriptionToBuffer_Helper(Buffer, totalOfStat, "EnchantEffect_ShotSpeedModifierPercent");
            }
        }
        if (this.ShotTimeToLiveModifierPercent != 0)
        {
            totalOfStat = GetTotalFromList(ConditionTypeList, out foundAnotherEffectWithTheSameStatEarlierInTheListThanMe, delegate (OngoingConditionTypeData EnchantEffect)
            {
                return EnchantEffect.ShotTimeToLiveModifierPercent;
            });
            if (!foundAnotherEffectWithTheSameStatEarlierInTheListThanMe)
            {
                EnchantOnly_WriteDescriptionToBuffer_Helper(Buffer, totalOfStat, "EnchantEffect_ShotTimeToLiveModifierPercent");
            }
        }
        if (this.CooldownModifierPercent != 0)
        {
            totalOfStat = GetTotalFromList(ConditionTypeList, out foundAnotherEffectWithTheSameStatEarlierInTheListThanMe, delegate (OngoingConditionTypeData EnchantEffect)
            {
                return EnchantEffect.CooldownModifierPercent;
            });
            if (!foundAnotherEffectWithTheSameStatEarlierInTheListThanMe)
            {
                EnchantOnly_WriteDescriptionToBuffer_Helper(Buffer, totalOfStat, "EnchantEffect_CooldownModifierPercent");
            }
        }
        if (this.IncomingDamageModifierPercent != 0)
        {
            totalOfStat = GetTotalFromList(ConditionTypeList, out foundAnotherEffectWithTheSameStatEarlierInTheListThanMe, delegate (OngoingConditionTypeData EnchantEffect)
            {
                return EnchantEffect.IncomingDamageModifierPercent;
            });
            if (!foundAnotherEffectWithTheSameStatEarlierInTheListThanMe)
            {
                EnchantOnly_WriteDescriptionToBuffer_Helper(Buffer, totalOfStat, "EnchantEffect_IncomingDamageModifierPercent");
            }
        }
        if (this.EnemyDetectionRangeModifierPercent != 0)
        {
            totalOfStat = GetTotalFromList(ConditionTypeList, out foundAnotherEffectWithTheSameStatEarlierInTheListThanMe, delegate (OngoingConditionTypeData EnchantEffect)
            {
                return EnchantEffect.EnemyDetectionRangeModifierPercent;
            });
            if (!foundAnotherEffectWithTheSameStatEarlierInTheListThanMe)
            {
                EnchantOnly_WriteDescriptionToBuffer_Helper(Buffer, totalOfStat, "EnchantEffect_EnemyDetectionRangeModifierPercent");
            }
        }
        if (this.FallingVelocityModifierPercent != 0)
        {
            totalOfStat = GetTotalFromList(ConditionTypeList, out foundAnotherEffectWithTheSameStatEarlierInTheListThanMe, delegate (OngoingConditionTypeData EnchantEffect)
            {
                return EnchantEffect.FallingVelocityModifierPercent;
            });
            if (!foundAnotherEffectWithTheSameStatEarlierInTheListThanMe)
            {
                EnchantOnly_WriteDescriptionToBuffer_Helper(Buffer, totalOfStat, "EnchantEffect_FallingVelocityModifierPercent");
            }
            if(totalOfStat < 0)
            {
                AddTooHeavyToWorkMessageIfHeavy(Buffer);
            }
        }
        if (this.IsLightEmittingEnchant)
        {
            totalOfStat = GetTotalFromList(ConditionTypeList, out foundAnotherEffectWithTheSameStatEarlierInTheListThanMe, delegate (OngoingConditionTypeData EnchantEffect)
            {
                return EnchantEffect.IsLightEmittingEnchant ? 1 : 0;
            });
            if (!foundAnotherEffectWithTheSameStatEarlierInTheListThanMe)
            {
                Buffer.Add('\n').Add(Language.Current.GetValue("EnchantEffect_IsLightEmittingEnchant"));
            }
        }
        // Seeker stats have no number, so the delegate returns 1 for entries aimed at the same
        // element; only the first such entry in the list writes the line.
        if(this.ForTextDescriptionOnly_IsSeekerEnchantForThisElement != MagicElement.None)
        {
            totalOfStat = GetTotalFromList(ConditionTypeList, out foundAnotherEffectWithTheSameStatEarlierInTheListThanMe, delegate (OngoingConditionTypeData EnchantEffect)
            {
                // The comparison is against this entry's element, so seekers for different
                // elements count as different stats and each gets its own line.
                return EnchantEffect.ForTextDescriptionOnly_IsSeekerEnchantForThisElement == this.ForTextDescriptionOnly_IsSeekerEnchantForThisElement ? 1 : 0;
            });
            if (!foundAnotherEffectWithTheSameStatEarlierInTheListThanMe)
            {
                Buffer.Add('\n').Add(string.Format(Language.Current.GetValue("EnchantEffect_Seeker"), MagicElementData.Lookup[(int)this.ForTextDescriptionOnly_IsSeekerEnchantForThisElement].Name));
            }
        }
        if (this.ForTextDescriptionOnly_IsSeekerEnchantForThisSlot != EquipmentSlotType.None)
        {
            totalOfStat = GetTotalFromList(ConditionTypeList, out foundAnotherEffectWithTheSameStatEarlierInTheListThanMe, delegate (OngoingConditionTypeData EnchantEffect)
            {
                return EnchantEffect.ForTextDescriptionOnly_IsSeekerEnchantForThisSlot == this.ForTextDescriptionOnly_IsSeekerEnchantForThisSlot ? 1 : 0;
            });
            if (!foundAnotherEffectWithTheSameStatEarlierInTheListThanMe)
            {
                // The slot's display name comes from a text key built from
                // "EquipmentSlotType_Name_" plus the enum name.
                Buffer.Add('\n').Add(string.Format(Language.Current.GetValue("EnchantEffect_SeekerSlot"), Language.Current.GetValue("EquipmentSlotType_Name_" + this.ForTextDescriptionOnly_IsSeekerEnchantForThisSlot)));
            }
        }
        if (this.MakesEntityImmuneToAcidWater)
        {
            totalOfStat = GetTotalFromList(ConditionTypeList, out foundAnotherEffectWithTheSameStatEarlierInTheListThanMe, delegate (OngoingConditionTypeData EnchantEffect)
            {
                return EnchantEffect.MakesEntityImmuneToAcidWater ? 1 : 0;
            });
            if (!foundAnotherEffectWithTheSameStatEarlierInTheListThanMe)
            {
                Buffer.Add('\n').Add(Language.Current.GetValue("EnchantEffect_MakesEntityImmuneToAcidWater"));
            }
        }
        if (this.MakesEntityImmuneToFallingDamage)
        {
            totalOfStat = GetTotalFromList(ConditionTypeList, out foundAnotherEffectWithTheSameStatEarlierInTheListThanMe, delegate (OngoingConditionTypeData EnchantEffect)
            {
                return EnchantEffect.MakesEntityImmuneToFallingDamage ? 1 : 0;
            });
            if (!foundAnotherEffectWithTheSameStatEarlierInTheListThanMe)
            {
                Buffer.Add('\n').Add(Language.Current.GetValue("EnchantEffect_MakesEntityImmuneToFallingDamage"));
                AddTooHeavyToWorkMessageIfHeavy(Buffer);
            }
        }
        if (this.MakesEntityAbleToPowerslide)
        {
            totalOfStat = GetTotalFromList(ConditionTypeList, out foundAnotherEffectWithTheSameStatEarlierInTheListThanMe, delegate (OngoingConditionTypeData EnchantEffect)
            {
                return EnchantEffect.MakesEntityAbleToPowerslide ? 1 : 0;
            });
            if (!foundAnotherEffectWithTheSameStatEarlierInTheListThanMe)
            {
                Buffer.Add('\n').Add(Language.Current.GetValue("EnchantEffect_MakesEntityAbleToPowerslide"));
            }
        }
        if (this.MakesEntityAGoodSwimer)
        {
            totalOfStat = GetTotalFromList(ConditionTypeList, out foundAnotherEffectWithTheSameStatEarlierInTheListThanMe, delegate (OngoingConditionTypeData EnchantEffect)
            {
                return EnchantEffect.MakesEntityAGoodSwimer ? 1 : 0;
            });
            if (!foundAnotherEffectWithTheSameStatEarlierInTheListThanMe)
            {
                Buffer.Add('\n').Add(Language.Current.GetValue("EnchantEffect_MakesEntityAGoodSwimer"));
            }
        }
        // Extra jumps are summed across the list, so two enchants adding 1 and 2 jumps print 3
        // from the first of them.
        if (this.AddedNumberOfJumps > 0)
        {
            totalOfStat = GetTotalFromList(ConditionTypeList, out foundAnotherEffectWithTheSameStatEarlierInTheListThanMe, delegate (OngoingConditionTypeData EnchantEffect)
            {
                return EnchantEffect.AddedNumberOfJumps;
            });
            if (!foundAnotherEffectWithTheSameStatEarlierInTheListThanMe)
            {
                Buffer.Add('\n').Add(string.Format(Language.Current.GetValue("EnchantEffect_AddedNumberOfJumps"), totalOfStat));
                AddTooHeavyToWorkMessageIfHeavy(Buffer);
            }
        }
        if (this.MakesEntityImmuneToWindstorms)
        {
            totalOfStat = GetTotalFromList(ConditionTypeList, out foundAnotherEffectWithTheSameStatEarlierInTheListThanMe, delegate (OngoingConditionTypeData EnchantEffect)
            {
                return EnchantEffect.MakesEntityImmuneToWindstorms ? 1 : 0;
            });
            if (!foundAnotherEffectWithTheSameStatEarlierInTheListThanMe)
            {
                Buffer.Add('\n').Add(Language.Current.GetValue("EnchantEffect_MakesEntityImmuneToWindstorms"));
            }
        }
        // No list check is done for this one: each entry with a cap writes its own line with its
        // own tier.
        if (this.CapsOrbGainsToTier != 0)
        {
            Buffer.Add('\n').Add(string.Format(Language.Current.GetValue("EnchantEffect_CapsOrbGainsToTier"), this.CapsOrbGainsToTier));
        }
    }

    /// <summary>
    /// Writes a newline, a "+" only for positive values (negatives carry their own "-", zero gets
    /// no sign), the number, "% " and the localized text; 15 gives "\n+15% text", -20 gives "\n-20%
    /// text".
    /// </summary>
    private static void EnchantOnly_WriteDescriptionToBuffer_Helper(ZenmevelCharacterDoubleBuffer Buffer, int Magnitude, string LocaKey)
    {
        Buffer.Add('\n');
        if (Magnitude > 0)
        {
            Buffer.Add('+');
        }
        Buffer.Add(Magnitude);
        Buffer.Add("% ");
        Buffer.Add(Language.Current.GetValue(LocaKey));
    }

    /// <summary>
    /// Sums one stat over a list of condition types and reports whether an entry before this one
    /// already has that stat. It walks the list in order and marks when it reaches this entry's
    /// Type. The first non-zero value met before that point sets the flag and stops the walk.
    /// Values from this entry onward are added to the total.
    /// </summary>
    private int GetTotalFromList(List<OngoingConditionType> ConditionTypeList, out bool FoundAnotherEffectWithTheSameStatEarlierInTheListThanMe, GetEnchantEffectStatValueDelegate Delegate)
    {
        int total = 0;
        FoundAnotherEffectWithTheSameStatEarlierInTheListThanMe = false;
        if(ConditionTypeList != null)
        {
            OngoingConditionTypeData foundType;
            bool foundMeAlready = false;
            for (int i = 0; i < ConditionTypeList.Count; i++)
            {
                // Each list item is resolved through Lookup, so the table must be filled before
                // descriptions are written.
                foundType = Lookup[(int)ConditionTypeList[i]];
                // Matching is by Type, so a duplicate of this type in the list counts as this
                // entry and both copies add to the total.
                if(foundType.Type == this.Type)
                {
                    foundMeAlready = true;
                }
                // Example: list [A jump 10, B jump 20]; for A the total is 10 + 20 = 30 with the
                // flag false, and for B the walk meets A's 10 first, sets the flag and stops.
                int resultFromFunction = Delegate(foundType);
                if(resultFromFunction != 0)
                {
                    // If this entry's type is missing from the list, the first non-zero value sets
                    // the flag, so this entry writes nothing for that stat.
                    if(!foundMeAlready)
                    {
                        FoundAnotherEffectWithTheSameStatEarlierInTheListThanMe = true;
                        break;
                    }
                    // Entries with a zero value are skipped without setting the flag, so only
                    // entries carrying the stat decide who writes it.
                    total += resultFromFunction;
                }
            }
        }
        else
        {
            // With no list there is nothing to merge, so the total is this entry's own value and
            // the flag stays false.
            total += Delegate(this);
        }
        return total;
    }

    /// <summary>
    /// Picks one integer stat from a condition's data; boolean stats are passed through it as 1 or
    /// 0.
    /// </summary>
    private delegate int GetEnchantEffectStatValueDelegate(OngoingConditionTypeData EnchantEffect);

    /// <summary>
    /// Appends a note that the effect does not work on heavy characters, naming the player's
    /// current entity, but only when that entity's type is marked heavy.
    /// </summary>
    private void AddTooHeavyToWorkMessageIfHeavy(ZenmevelCharacterDoubleBuffer Buffer)
    {
        // Uses the local player's controlled entity, not the entity holding the enchant; with no
        // controlled entity nothing is added.
        GameEntity player = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
        if(player == null)
        {
            return;
        }
        if(player.TypeData.ActorSubData.IsHeavyCharacter)
        {
            // The note goes on the same line after three spaces, with the entity's name filled
            // into the localized text.
            Buffer.Add("   ").Add(string.Format(Language.Current.GetValue("EnchantEffect_DoesNotWorkOnHeavyCharacter"), player.GetEffectiveEntityName()));
        }
    }
}
