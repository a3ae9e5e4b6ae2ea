/*
 * Tracks one status effect on a game entity, built from a shared type entry and driven once per
 * simulation step by its owner. ProcessConditionAddedLogic runs when it is applied.
 * ProcessPerStepLogic advances its timers, fires pulse abilities and gravity pulls, decides
 * whether it stays, and adds its modifiers to the entity's running totals. UpdateNonSim spawns
 * visual effects everywhere but the multiplayer server. AccumulatedMagnitude and
 * TotalDurationThusFar serve several mechanics, so their meaning depends on the type.
 * PerformCleanupBeforeRemovalFromAffectedEntity must run on removal to stop looping visuals, and
 * SerializeTo and DeserializeFrom must agree on field order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class OngoingCondition
{
    /// <summary>
    /// Shared per-type settings, looked up by the type's integer value. Almost every branch below
    /// reads its flags, so the instance holds only the state that changes.
    /// </summary>
    public OngoingConditionTypeData TypeData;
    /// <summary>
    /// Its meaning depends on the type. While concentrating on a spell crest it is charge progress
    /// and then a pulse accumulator. For types with AbilityToApplyPerPulse it counts seconds toward
    /// the next pulse. Starting a pulse break resets it to zero.
    /// </summary>
    public float AccumulatedMagnitude = 0f;
    /// <summary>
    /// It is only counted down in ProcessPerStepLogic, and only when the type has a positive
    /// DurationInSeconds or IsDurationSetByInstance. Otherwise the value is ignored and never
    /// serialized.
    /// </summary>
    public float SecondsRemaining = 0f; //used both to special case player characters that will last until a certain point, as well as in general
    public InventoryItem RelatedSpellCrest = null;
    /// <summary>
    /// Also serves as the phase clock for pulse breaks, reset to zero at each switch between active
    /// and break. For continuously firing spell crests it is the build-up clock.
    /// </summary>
    public float TotalDurationThusFar = 0; //for conditions that have a limited duration themselves, irrespective of the pulsebreaks
    /// <summary>
    /// Rolled once per instance between the type's min and max. Example: with 3 here and 1 in
    /// TimeOfPulseBreaks, the condition is active for 3 seconds, rests for 1, and repeats.
    /// </summary>
    public float TimeBetweenPulseBreaks = 0; //if we have pulse breaks, what seconds of non-activity should we have between our duration?
    public float TimeOfPulseBreaks = 0; //if we have pulse breaks, how many seconds should we break for?
    /// <summary>
    /// While true, AbilityToApplyPerPulse pulses are suppressed.
    /// </summary>
    public bool IsCurrentlyInPulseBreak = false;
    /// <summary>
    /// Set from CurrentPower when the condition is added. ProcessPerStepLogic applies this value,
    /// not CurrentPower, to the entity's speed totals each step.
    /// </summary>
    public int OriginalPower = 0; //there are cases where we need to do some reversions, and for that we need to keep track of the original power
    public int CurrentPower = 0; //there are cases where we need to do some reversions, and for that we need to keep track of the original power
    /// <summary>
    /// Zero disables the pull in ProcessPerStepLogic. Any positive radius makes the condition pull
    /// hostile actors in the same chunk toward the affected entity.
    /// </summary>
    public int GravityWellRadius = 0; //we mick this from the spell crest properties the same as the OriginalPower above
    public int GravityWellEdgePullingForce = 0; //we mick this from the spell crest properties the same as the OriginalPower above
    public int GravityWellCenterAdditionalPullingForce = 0; //we mick this from the spell crest properties the same as the OriginalPower above
    /// <summary>
    /// Defaults to 1, so the per-tier speed bonus, which multiplies by Tier - 1, adds nothing at
    /// the base tier. It is also passed to the mana cost lookup.
    /// </summary>
    public int Tier = 1; //we mick this from the spell crest properties the same as the OriginalPower above


    /// <summary>
    /// Makes the always-on visual effects spawn at most once per instance. It is only set after the
    /// entity has a chunk, so an entity between chunks retries on a later call.
    /// </summary>
    private bool haveCheckedForStartingAlwaysOnEffects = false;
    /// <summary>
    /// Shared by the DX and DY ending rules, so movement on either axis arms both. Until the entity
    /// has moved once, standing still does not end the condition.
    /// </summary>
    private bool hasAffectedEntityDXOrDYEverBeenNonZero = false;
    /// <summary>
    /// Holds the effects handed back by the spawning profiles so they can be stopped when the
    /// condition is removed. Null until the first always-on effect is spawned.
    /// </summary>
    private List<NonSimEffect> spawnedAlwaysOnEffects = null;
    /// <summary>
    /// Carries the fractional mana drain between steps, since mana is deducted only in whole
    /// points. It is not serialized, so a reload restarts it at zero.
    /// </summary>
    private float PartialManaAccumulatedCostSavedFromPreviousSteps = 0;

    //We have to explicitly track the time remaining for each effect we do in the update loop, so we can catch it later. It would be easier to track these by keeping one queue of effects that needs to fire for this ongoing condition, and simultaneously spawn a stopper or timer to remove it from that list,
    // but that involves passing this stuff back and forth. Simpler to just stick it right here and in config, to just keep track of time remaining in state and reference stuff by stable known index every update
    public List<float> AlwaysOnRepeatingNonSimEffectSpawningProfileAccumulatedSeconds = null; //do not call this list directly, as it is declared null initially for space savings, and will create as needed
    public List<float> PerFrameNonSimEffectSpawningProfileAccumulatedSeconds = null; //do not call this list directly, as it is declared null initially for space savings, and will create as needed
    public List<float> OnTriggerNonSimEffectSpawningProfileAccumulatedSeconds = null; //do not call this list directly, as it is declared null initially for space savings, and will create as needed

    /// <summary>
    /// Private, so instances come only from Create, CreateCloneOf or DeserializeFrom, which fill
    /// TypeData before any other member reads it.
    /// </summary>
    private OngoingCondition() { }


    /// <summary>
    /// Starts the countdown and magnitude from the type defaults and rolls pulse break timings only
    /// when the type allows breaks. Tier, powers and gravity well fields stay at their defaults for
    /// the caller to set.
    /// </summary>
    public static OngoingCondition Create(OngoingConditionType Type)
    {
        OngoingCondition OC = new OngoingCondition();
        OC.TypeData = OngoingConditionTypeData.Lookup[(int)Type];
        OC.SecondsRemaining = OC.TypeData.DurationInSeconds;
        OC.AccumulatedMagnitude = OC.TypeData.StartingAccumulatedMagnitude;
        if (OC.TypeData.MaxTimeOfPulseBreaks > 0) {
            // Both values come from Configuration.PermanentRandom. They stay fixed for the
            // instance's life, and DeserializeFrom re-rolls one only when a loaded value is not
            // positive.
            OC.TimeBetweenPulseBreaks = Configuration.PermanentRandom.NextFloat(OC.TypeData.MinTimeBetweenPulseBreaks, OC.TypeData.MaxTimeBetweenPulseBreaks);
            OC.TimeOfPulseBreaks = Configuration.PermanentRandom.NextFloat(OC.TypeData.MinTimeOfPulseBreaks, OC.TypeData.MaxTimeOfPulseBreaks);
        }
        return OC;
    }
    /// <summary>
    /// Copies only the gravity well settings. Timers, magnitude, powers and Tier come fresh from
    /// Create, so a clone starts with the type's full duration and Tier 1.
    /// </summary>
    public static OngoingCondition CreateCloneOf(OngoingCondition OtherCondition) {
        OngoingCondition OC = Create(OtherCondition.TypeData.Type);
        OC.GravityWellRadius = OtherCondition.GravityWellRadius;
        OC.GravityWellEdgePullingForce = OtherCondition.GravityWellEdgePullingForce;
        OC.GravityWellCenterAdditionalPullingForce = OtherCondition.GravityWellCenterAdditionalPullingForce;
        return OC;
    }

    #region Serialization
    /// <summary>
    /// Writes the type as an int, then only the fields that type uses, in a fixed order that
    /// DeserializeFrom mirrors for current data. Any new field must be appended to both, behind a
    /// version check on the read side.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer Buffer)
    {
        // The type id leads the record so the reader can look up TypeData before deciding which
        // optional fields follow.
        Buffer.Add((int)this.TypeData.Type).AddDelimiterAnd(this.AccumulatedMagnitude);

        // Uses the same test as the countdown in ProcessPerStepLogic, so types without a duration
        // save no SecondsRemaining.
        if (this.TypeData.DurationInSeconds > 0 || this.TypeData.IsDurationSetByInstance)
            Buffer.AddDelimiterAnd(this.SecondsRemaining);

        if (this.TypeData.Type == OngoingConditionType.ConcentratingOnSpellCrest)
        {
            // A null spell crest is written as the single character '0' after the delimiter.
            Buffer.AddDelimiter();
            if (this.RelatedSpellCrest == null)
                Buffer.Add('0');
            else
                this.RelatedSpellCrest.SerializeTo(Buffer);
        }
        // Written for concentration and pulse-break types. DeserializeFrom reads it back only for
        // data of version 50 or later.
        if (this.TypeData.Type == OngoingConditionType.ConcentratingOnSpellCrest || this.TypeData.MaxTimeOfPulseBreaks > 0) {
            Buffer.AddDelimiterAnd(this.TotalDurationThusFar);
        }
        if (this.TypeData.MaxTimeOfPulseBreaks > 0) {
            Buffer.AddDelimiterAnd(this.TimeBetweenPulseBreaks);
            Buffer.AddDelimiterAnd(this.TimeOfPulseBreaks);
            Buffer.AddDelimiterAnd(this.IsCurrentlyInPulseBreak);
        }
        // These six ints are written for every type, so the reader relies on its version gates to
        // know which of them are present.
        Buffer.AddDelimiterAnd(this.CurrentPower);
        Buffer.AddDelimiterAnd(this.OriginalPower);
        Buffer.AddDelimiterAnd(this.GravityWellRadius);
        Buffer.AddDelimiterAnd(this.GravityWellEdgePullingForce);
        Buffer.AddDelimiterAnd(this.GravityWellCenterAdditionalPullingForce);
        Buffer.AddDelimiterAnd(this.Tier);
    }

    /// <summary>
    /// Reads fields in the order SerializeTo writes them, with version checks so older data skips
    /// fields it never held. Fields absent from older data keep their initializer values, so Tier
    /// stays 1 below version 54.
    /// </summary>
    public static OngoingCondition DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, int FromEntitySerializationVersion, bool IsLoadingFromNetwork)
    {
        OngoingCondition OC = new OngoingCondition();

        OC.TypeData = OngoingConditionTypeData.Lookup[InputBuffer.ReadInt32()];
        OC.AccumulatedMagnitude = InputBuffer.ReadFloat();
        // Outside network loading, the saved magnitude is read to advance the buffer and then
        // replaced by the type's starting value. Charge and pulse progress therefore restart after
        // a local load.
        if (!IsLoadingFromNetwork)
            OC.AccumulatedMagnitude = OC.TypeData.StartingAccumulatedMagnitude;

        if (OC.TypeData.DurationInSeconds > 0 || OC.TypeData.IsDurationSetByInstance)
            OC.SecondsRemaining = InputBuffer.ReadFloat();
        // The crest is read only for concentration conditions, matching the write side.
        if (OC.TypeData.Type == OngoingConditionType.ConcentratingOnSpellCrest)
            OC.RelatedSpellCrest = InventoryItem.DeserializeFrom(InputBuffer, FromEntitySerializationVersion);
        // These timing fields exist from version 50 on. Older data leaves them at zero, which the
        // block below repairs for pulse-break types.
        if (FromEntitySerializationVersion >= 50) {
            if (OC.TypeData.Type == OngoingConditionType.ConcentratingOnSpellCrest || OC.TypeData.MaxTimeOfPulseBreaks > 0) {
                OC.TotalDurationThusFar = InputBuffer.ReadFloat();
            }
            if (OC.TypeData.MaxTimeOfPulseBreaks > 0) {
                OC.TimeBetweenPulseBreaks = InputBuffer.ReadFloat();
                OC.TimeOfPulseBreaks = InputBuffer.ReadFloat();
                OC.IsCurrentlyInPulseBreak = InputBuffer.ReadBool();
            }
        }
        // Any pulse-break type loaded with a non-positive interval or length gets a fresh random
        // roll, so the phase clock in ProcessPerStepLogic never compares against zero.
        if (OC.TypeData.MaxTimeOfPulseBreaks > 0) {
            if (OC.TimeBetweenPulseBreaks <= 0)
                OC.TimeBetweenPulseBreaks = Configuration.PermanentRandom.NextFloat(OC.TypeData.MinTimeBetweenPulseBreaks, OC.TypeData.MaxTimeBetweenPulseBreaks);
            if (OC.TimeOfPulseBreaks <= 0)
                OC.TimeOfPulseBreaks = Configuration.PermanentRandom.NextFloat(OC.TypeData.MinTimeOfPulseBreaks, OC.TypeData.MaxTimeOfPulseBreaks);
        }
        //9 to 54
        if (FromEntitySerializationVersion >= 9 && FromEntitySerializationVersion < 55)
            InputBuffer.ReadInt32();

        // Powers appear from versions 39 and 40, gravity well settings from 52 and Tier from 54.
        // Each read is gated so older buffers are not overrun.
        if(FromEntitySerializationVersion >= 39)
            OC.CurrentPower = InputBuffer.ReadInt32();
        if(FromEntitySerializationVersion >= 40)
            OC.OriginalPower = InputBuffer.ReadInt32();
        if (FromEntitySerializationVersion >= 52) {
            OC.GravityWellRadius = InputBuffer.ReadInt32();
            OC.GravityWellEdgePullingForce = InputBuffer.ReadInt32();
            OC.GravityWellCenterAdditionalPullingForce = InputBuffer.ReadInt32();
        }
        if(FromEntitySerializationVersion >= 54) {
            OC.Tier = InputBuffer.ReadInt32();
        }
        return OC;
    }
    #endregion

    /// <summary>
    /// Sets up speed powers when the condition is applied and reports whether it should be kept.
    /// Example: MovementSpeedModifierPercent -30 with ExtraMovementSpeedModifierPercentPerTier -10
    /// at Tier 3 gives -30 + -10 * 2 = -50. A cold-immune actor on a cold-mitigated type halves
    /// that to -25, using integer division that truncates toward zero.
    /// </summary>
    public bool ProcessConditionAddedLogic(GameEntity AffectedEntity) {
        bool HasProcessedAnyChange = false;
        // Non-actors skip the speed setup entirely, so OriginalPower and CurrentPower keep
        // whatever they held before.
        if(AffectedEntity.TypeData.Category == GameEntityCategory.Actor) {
            if (this.TypeData.MovementSpeedModifierPercent != 0) {
                if (HasProcessedAnyChange)
                    ZenmevelDebugging.TellTheDeveloper("OngoingCondition.ProcessConditionAddedLogic: condition had more than one effect that needs to use CurrentPower and OriginalPower! (" + TypeData.Type + ")");
                HasProcessedAnyChange = true;
                this.CurrentPower = this.TypeData.MovementSpeedModifierPercent;
                if (TypeData.ExtraMovementSpeedModifierPercentPerTier != 0)
                    CurrentPower += TypeData.ExtraMovementSpeedModifierPercentPerTier * (Tier - 1);
                if (TypeData.IsMitigatedByColdResistance && AffectedEntity.TypeData.ActorSubData != null && AffectedEntity.TypeData.ActorSubData.ColdResistance >= 100)
                    CurrentPower = CurrentPower / 2; //was previously (this.TypeData.MovementSpeedModifierPercent / 2) which was wrong, as that only worked on first application and wouldn't update if you got cold resistance afterward
                OriginalPower = CurrentPower;
            }
        }
        // Returns false only for a fire damage-over-time condition on a player character whose
        // actor data has heat resistance of 100 or more. Every other path returns true.
        switch (TypeData.Type) {
            case OngoingConditionType.FireDamageOverTime:
                if (AffectedEntity.PlayerCharacterInstanceSubData != null) {
                    //We need to protect the player from fire being like 10% on their meter in lava, sims can be timed 10x faster for balancing reasons
                    if (AffectedEntity.TypeData.ActorSubData != null && AffectedEntity.TypeData.ActorSubData.HeatResistance >= 100) {
                        return false;
                    }
                }
                break;
        }
        return true;
    }

    public void PerformCleanupBeforeRemovalFromAffectedEntity(GameEntity AffectedEntity)
    {
        //if we had any active repeating effects, kill them
        if (this.spawnedAlwaysOnEffects != null) {
            // The list is null when nothing was ever spawned, and the guard above keeps
            // KillAllExistingAlwaysOnEffects from dereferencing it.
            this.KillAllExistingAlwaysOnEffects();
        }

        // The role check keeps the stopping ability from being queued by a process that may not
        // request ability uses for this entity. The queued use carries this condition's type in
        // OngoingConditionTypeToRemove.
        if (TypeData.AbilityToApplyWhenStopping != null && AffectedEntity.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity()) {
            QueuedAbilityUse Q = QueuedAbilityUse.Create(AffectedEntity.PrimaryKeyID, TypeData.AbilityToApplyWhenStopping);
            Q.OngoingConditionTypeToRemove = this.TypeData.Type;
            Game.Instance.QueueAbilityUse(Q);
        }
    }

    /// <summary>
    /// Visual-only companion to ProcessPerStepLogic. On anything but the multiplayer server, it
    /// spawns the per-frame effects on every call and the always-on effects once. It does nothing
    /// while the entity has no chunk.
    /// </summary>
    public void UpdateNonSim(GameEntity AffectedEntity)
    {
        GameEntity Entity = AffectedEntity;
        if (Entity.CurrentChunk == null)
            return; //maybe this would be more graceful with a queuing system to mimic the NearbyChunk behavior, but 
                    //for now if we're between chunks, or in a dead chunk, just don't update it at all


        if (!(Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)) {
            //Okay. This here sure is a hack! Here's how it came to be: some of the mission types in the game should disable the "stop scroll shenanigans" effect,
            //which is typically applied from the "emits light" effect.
            //And yet I don't want to go running 50 places adjusting that logic strewn far and wide.
            //So. Instead, in the scroll pickup logic, I move the "without scroll ability" BEFORE the "enchant" for removal.
            //Then I have a second ongoing condition. And... I kind of feel like this is a real hack. Extract, don't inject.
            //(ie, extract the special case from the localfilecache that is overridden by the mission type, do not inject,
            //which would be like calling  a whole slew of different methods that were lighting the entity up, re-lighting the chunk)
            //But it does make this very easy to adjust/remove later, so I'm going to just leave it here and not make it more complicated.
            OngoingConditionTypeData TypeData = this.TypeData;
            // Shadowing TypeData with a local lets a mission swap in the Torso_1 light profile for
            // this call only; the stored TypeData, and so the simulation, is unchanged. The swap
            // is skipped for Torso_1 itself, at game start, and outside mission dungeons, where
            // ParentMissionID is -1.
            if (TypeData.IsLightEmittingEnchant && TypeData.Type != OngoingConditionType.LightEmittingEnchant_Torso_1 && Game.Instance.RunStatus != RunStatus.GameStart) {
                if (Entity.CurrentChunk.Metadata.DungeonNode.Dungeon.ParentMissionID != -1) {
                    Continent Continent = Entity.GetContinentIAmOnEvenIfNotInChunk();
                    if (Continent != null) {
                        Mission Mission = Continent.GetMissionByID(Entity.CurrentChunk.Metadata.DungeonNode.Dungeon.ParentMissionID);
                        if (Mission != null && Mission.TypeData.DiminishesLightEmittingOngoingConditions)
                            TypeData = OngoingConditionTypeData.Lookup[(int)OngoingConditionType.LightEmittingEnchant_Torso_1];
                    }
                }
            }
            // Profiles fire on every call, each with its own timer slot. Timers are matched to
            // profiles by index, so a swapped-in TypeData reuses the slots at the same positions.
            if (TypeData.PerFrameNonSimEffectSpawningProfiles != null) {
                #region do-per-frame-effects
                //this is an example of a case where we need to keep track of the time remaining for the effect,
                //so we can catch it as it expires and then tell the effect to stop and clean up
                float NonSimTimeRemainingOfCurrentEffect = 0;
                if (PerFrameNonSimEffectSpawningProfileAccumulatedSeconds == null)
                    PerFrameNonSimEffectSpawningProfileAccumulatedSeconds = new List<float>();
                // Padding only grows the list. If TypeData switches to a type with fewer profiles,
                // the extra slots simply go unread.
                while (PerFrameNonSimEffectSpawningProfileAccumulatedSeconds.Count < TypeData.PerFrameNonSimEffectSpawningProfiles.Count)
                    PerFrameNonSimEffectSpawningProfileAccumulatedSeconds.Add(10000); //pre-fill it if it needs it
                for (int i = 0; i < TypeData.PerFrameNonSimEffectSpawningProfiles.Count; i++) {
                    //first get the time remaining and read it into the val
                    NonSimTimeRemainingOfCurrentEffect = PerFrameNonSimEffectSpawningProfileAccumulatedSeconds[i];

                    NonSimEffectSpawningProfile Profile = TypeData.PerFrameNonSimEffectSpawningProfiles[i];
                    //then see whether it shouldn't fire at all
                    if (!TypeData.NonSimEffectsDoNotFireWhenReducedStimulationIsOn || !Game.Instance.GameSettings.ReduceVisualStimulation) {
                        //The logic after this was created because spell crests do not stay relative to the entity, they just call it once on cast, since spell crests were
                        //very short-lived entities that cast predominantly an explosion over on the player. So that's the case TypeData.ShouldStayRelativeToEntity was created for,
                        //but then later the charge effects went and needed this too.
                        if (Profile.ShouldStayRelativeToEntity)
                            Profile.CreateEffect(Entity, 0, 0, ref NonSimTimeRemainingOfCurrentEffect);
                        else
                            Profile.CreateEffect(Entity.CurrentChunk, Entity, Entity.CurrentLocation, 0, 0, ref NonSimTimeRemainingOfCurrentEffect);
                    }

                    //what to do if the effect we created above has caused the remainingtime to drop below 0 (or didn't cause it, but it was < 0 anyway)
                    PerFrameNonSimEffectSpawningProfileAccumulatedSeconds[i] = NonSimTimeRemainingOfCurrentEffect;
                }
                #endregion
            }


            // Always-on effects are spawned once and then live on their own. The flag is set even
            // when the type has none, or when reduced visual stimulation blocked their creation,
            // so turning that setting off later does not spawn them for this instance.
            if (!haveCheckedForStartingAlwaysOnEffects) {
                // The location is captured once, so every non-relative profile in this pass spawns
                // at the same point.
                ZenmevelPoint TargetLocation = Entity.CurrentLocation;
                if (TypeData.AlwaysOnRepeatingNonSimEffectSpawningProfiles != null) {
                    #region do-maintained-effects
                    //this is an example of a case where we need to keep track of the time remaining for the effect,
                    //so we can catch it as it expires and then tell the effect to stop and clean up
                    float NonSimTimeRemainingOfCurrentEffect = 0;
                    if (AlwaysOnRepeatingNonSimEffectSpawningProfileAccumulatedSeconds == null)
                        AlwaysOnRepeatingNonSimEffectSpawningProfileAccumulatedSeconds = new List<float>();
                    while (AlwaysOnRepeatingNonSimEffectSpawningProfileAccumulatedSeconds.Count < TypeData.AlwaysOnRepeatingNonSimEffectSpawningProfiles.Count)
                        AlwaysOnRepeatingNonSimEffectSpawningProfileAccumulatedSeconds.Add(10000); //pre-fill it if it needs it
                    for (int i = 0; i < TypeData.AlwaysOnRepeatingNonSimEffectSpawningProfiles.Count; i++) {
                        //first get the time remaining and read it into the val
                        NonSimTimeRemainingOfCurrentEffect = AlwaysOnRepeatingNonSimEffectSpawningProfileAccumulatedSeconds[i];
                        NonSimEffectSpawningProfile Profile = TypeData.AlwaysOnRepeatingNonSimEffectSpawningProfiles[i];
                        //then see whether it shouldn't fire at all
                        if (this.spawnedAlwaysOnEffects == null)
                            this.spawnedAlwaysOnEffects = new List<NonSimEffect>();

                        if (!TypeData.NonSimEffectsDoNotFireWhenReducedStimulationIsOn || !Game.Instance.GameSettings.ReduceVisualStimulation) {
                            if (Profile.ShouldStayRelativeToEntity)
                                Profile.CreateEffect(Entity, 0, 0, ref NonSimTimeRemainingOfCurrentEffect);
                            else
                                Profile.CreateEffect(Entity.CurrentChunk, Entity, TargetLocation, 0, 0, ref NonSimTimeRemainingOfCurrentEffect);

                            //now, it puts the effects it creates in the queue, but not here, so we need to add it to our list
                            for (int j = 0; j < NonSimEffectSpawningProfile.NewlyCreatedNonSimEffects.Count; j++) {
                                // CreateEffect reports what it made through the static
                                // NewlyCreatedNonSimEffects list. Copying the entries here is what
                                // lets KillAllExistingAlwaysOnEffects stop them later.
                                spawnedAlwaysOnEffects.Add(NonSimEffectSpawningProfile.NewlyCreatedNonSimEffects[j]);
                            }
                            // Clearing the shared static list after copying keeps the next caller
                            // from adopting these effects as its own.
                            NonSimEffectSpawningProfile.NewlyCreatedNonSimEffects.Clear();
                        }

                        //what to do if the effect we created above has caused the remainingtime to drop below 0 (or didn't cause it, but it was < 0 anyway)
                        //for consistency with how it was originally we just let these die whenever, whee
                        AlwaysOnRepeatingNonSimEffectSpawningProfileAccumulatedSeconds[i] = NonSimTimeRemainingOfCurrentEffect;
                    }
                    #endregion
                }
                haveCheckedForStartingAlwaysOnEffects = true;
            }
        }
    }

    /// <summary>
    /// Runs one simulation step and returns true to keep the condition, false to remove it. The
    /// order matters. Removal checks that return early come first, then the timed mechanics, then
    /// the keep-or-remove rules. Modifiers are added to the entity's totals only when the condition
    /// survives this step.
    /// </summary>
    public bool ProcessPerStepLogic(GameEntity AffectedEntity)
    {
        GameEntity Entity = AffectedEntity;
        bool NeedsToBeRemoved = false;
        // The condition survives only while the entity's type still lists a starting condition of
        // this same type. A null entity, type data or starting list counts as no match.
        if (TypeData.MustBePartOfStartingConditionsOrGetsRemoved) {
            if (AffectedEntity == null || AffectedEntity.TypeData == null || AffectedEntity.TypeData.StartingConditions == null) {
                NeedsToBeRemoved = true;
                return !NeedsToBeRemoved;
            }


            bool foundMatch = false;
            for (int i = 0; i < AffectedEntity.TypeData.StartingConditions.Count; i++) {
                OngoingCondition Condition = AffectedEntity.TypeData.StartingConditions[i];
                if (Condition != null && Condition.TypeData.Type == TypeData.Type) {
                    foundMatch = true;
                    break;
                }
            }
            if (!foundMatch) {
                NeedsToBeRemoved = true;
                return !NeedsToBeRemoved;
            }
        }

        // Concentration first charges up to the crest's charge rate. For continuously firing
        // crests it then emits pulses while TotalDurationThusFar runs to the build-up limit. A
        // concentration condition with no crest is removed at once.
        if(this.TypeData.Type == OngoingConditionType.ConcentratingOnSpellCrest)
        {
            if (this.RelatedSpellCrest == null)
                return false;
            // Summing both magnitudes means a crest that allows overcharge needs longer charging.
            // A crest with neither effect skips straight to the firing branch.
            int chargeRate = RelatedSpellCrest.GetEquipEffectMagnitude(InventoryItemEquipEffectType.RequiresCharge)
                + RelatedSpellCrest.GetEquipEffectMagnitude(InventoryItemEquipEffectType.AllowsOvercharge);
            int continuouslyFiring = RelatedSpellCrest.GetEquipEffectMagnitude(InventoryItemEquipEffectType.FiresContinuously);
            
            if (chargeRate > 0 && this.AccumulatedMagnitude < chargeRate) //no outer bound, because we want to make sure they can overcharge, but as part of that, we don't want them to be perpetually stuck creating an ongoing condition for every frame they charge, so at chargerate they're done
            {
                //increase the magnitude until we reach full charge; use RequiresCharge rather than FiresContinuously to determine the number of steps to charge
                float modForCrestsWithChargeReduction = 1f;
                if (RelatedSpellCrest != null) {
                    // Example: ReducesChargeRate 30 makes the multiplier 0.7, so a charge rate of
                    // 3 takes about 3 / 0.7 ≈ 4.3 seconds of game time. A value of 95 would give
                    // 0.05, which is raised to the 0.1 floor.
                    int bonusIfAnyFromChargeReductionEffect = RelatedSpellCrest.GetEquipEffectMagnitude(InventoryItemEquipEffectType.ReducesChargeRate);
                    if (bonusIfAnyFromChargeReductionEffect > 0) {
                        modForCrestsWithChargeReduction -= ((float)bonusIfAnyFromChargeReductionEffect) / 100f;
                        if (modForCrestsWithChargeReduction < 0.1f)
                            modForCrestsWithChargeReduction = 0.1f;
                    }
                }
                // Charge progress is game seconds scaled by the multiplier, so charging pauses
                // whenever GameDeltaTime is zero.
                AccumulatedMagnitude += Game.Instance.GameDeltaTime * modForCrestsWithChargeReduction;
            }
            else if (continuouslyFiring > 0)
            {
                //when it's reached full charge, the accumulated magnitude becomes pulse counter rather than charge progress

                float timeBetweenStepsAfterBuildUp = 1f; //default to 1 second
                // The pulse rate ramps linearly from 1 to 10 pulses per second over the first 5
                // seconds of firing and then holds at 10. Firing stops once 10 seconds have
                // elapsed.
                float startingTimeBetweenSteps = 1f;
                float endingTimeBetweenSteps = 10f;
                float timeOfWarmup = 5.0f;
                float timeOfBuildup = 10;
                // Once TotalDurationThusFar reaches the build-up limit, this branch does nothing
                // more, and the interrupt queued below ends the concentration.
                if (TotalDurationThusFar < timeOfBuildup) {
                    TotalDurationThusFar += Game.Instance.GameDeltaTime;
                    float timeElapsedForCertainModifications = startingTimeBetweenSteps;
                    // Example: at 2.5 seconds the multiplier is 1 + 9 * (2.5 / 5) = 5.5. A 0.2
                    // second step then adds 1.1, fires one pulse and carries 0.1.
                    if (TotalDurationThusFar >= timeOfWarmup)
                        timeElapsedForCertainModifications = endingTimeBetweenSteps;
                    else
                        timeElapsedForCertainModifications = startingTimeBetweenSteps + ((endingTimeBetweenSteps - startingTimeBetweenSteps) * (TotalDurationThusFar / timeOfWarmup));


                    AccumulatedMagnitude += Game.Instance.GameDeltaTime * timeElapsedForCertainModifications;
                    // The subtraction sits outside the chunk and role checks, so the loop always
                    // ends and pulses are consumed even on a process that does not queue them. A
                    // long step can fire several pulses at once.
                    while (AccumulatedMagnitude >= timeBetweenStepsAfterBuildUp) {
                        if (AffectedEntity.CurrentChunk != null) {
                            if (AffectedEntity.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity())
                                AffectedEntity.CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(AffectedEntity.PrimaryKeyID, Ability.Create(AbilityType.ContinuousFireSpellCrestPulse)));
                        }
                        AccumulatedMagnitude -= timeBetweenStepsAfterBuildUp;
                    }

                    // The interrupt is queued in the step that pushes the clock past the limit,
                    // and only once, because the enclosing check fails on every later step.
                    if (TotalDurationThusFar >= timeOfBuildup) {
                        //We are no longer holding, so interrupt the concentration
                        if (AffectedEntity.CurrentChunk != null) {
                            if (AffectedEntity.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity())
                                AffectedEntity.CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(AffectedEntity.PrimaryKeyID, Ability.Create(AbilityType.InterruptConcentratingOnSpellCrest)));
                        }
                    }
                }
            }
        }

        // Pulls every hostile, mobile, gravity-affected actor in the owner's chunk toward the
        // owner. The weight is ((radius - distance) / radius)^4. Example: radius 200 and distance
        // 100 give 0.5^4 = 0.0625, so an edge force of 200 and a center force of 100 give 200 +
        // 6.25 = 206.25 per second, scaled by GameDeltaTime.
        if(this.GravityWellRadius > 0) {
            if (AffectedEntity.CurrentChunk != null) {
                for (int i = 0; i < AffectedEntity.CurrentChunk.GameEntities.Count; i++) {
                    GameEntity ActorForGravityWell = AffectedEntity.CurrentChunk.GameEntities[i];
                    if (ActorForGravityWell.TypeData.Category != GameEntityCategory.Actor)
                        continue;
                    // Skips actors that cannot move, are immune to gravity, are absent for
                    // collisions, are invincible this frame, or are not hostile to the well's
                    // owner.
                    if (ActorForGravityWell.TypeData.ActorSubData.MaximumMovementRate <= 0)
                        continue; //only applies to stuff that can move
                    if (ActorForGravityWell.TypeData.ActorSubData.IsImmuneToGravity)
                        continue;
                    if (ActorForGravityWell.GetIsConsideredAbsentFromChunk(AbsenteeType.CollisionsWhereIShouldNotGoThroughSolidWallsAndStuff) || ActorForGravityWell.ActorInstanceSubData.IsInvincibleThisFrame)
                        continue;
                    if (!AffectedEntity.GetIsHostileTo(ActorForGravityWell))
                        continue; //player spell wells only affect enemies, monster spell wells only hurt the player

                    // Characters and monsters get the vertical handling below; other actors are
                    // pulled horizontally only.
                    bool IsCharacterOrMonster = ActorForGravityWell.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions;
                    

                    // The radius is passed as a third argument to the fast distance helper.
                    // Anything at or beyond the radius is ignored, which keeps radius minus
                    // distance positive in the weight below.
                    int dist = Mat.ApproxDistanceBetweenPointsFast(AffectedEntity.CurrentLocation, ActorForGravityWell.CurrentLocation, GravityWellRadius);
                    if (dist >= GravityWellRadius)
                        continue;

                    float distWeight = ((float)GravityWellRadius - (float)dist) / GravityWellRadius;
                    distWeight = distWeight * distWeight;
                    distWeight = distWeight * distWeight; //weighting for quadratic regression (to exaggerate the effect towards the center of the well)

                    //before we get into the weeds, first, and most importantly, make falling entities easier to catch
                    if (IsCharacterOrMonster) {

                        // This runs before the pull and uses the same weight. The actor's positive
                        // Y rate is cut by twice its personal gravity acceleration times the
                        // weight and step time, and floored at zero rather than reversed.
                        if (ActorForGravityWell.ActorInstanceSubData.CurrentMovementRateY > 0 && !ActorForGravityWell.TypeData.ActorSubData.GetEffectiveCanFly(ActorForGravityWell)
                            && ActorForGravityWell.CurrentLocation.Y > AffectedEntity.CurrentLocation.Y) {
                            //if they are current rising, aren't able to fly, and are above us, then we need to pull their current rising speed down with gravity
                            //that's most important to do as, if we don't, the gravity well will be constantly canceled out. Or worse, if we validate it with
                            //the chunk boundaries, it will cause them to spaz as they constantly accelerate upwards into the same wall.
                            ActorForGravityWell.ActorInstanceSubData.CurrentMovementRateY -=
                                ((ActorForGravityWell.GetEffectivePersonalGravityAcceleration() + ActorForGravityWell.GetEffectivePersonalGravityAcceleration())
                                * distWeight * Game.Instance.GameDeltaTime);
                            if(ActorForGravityWell.ActorInstanceSubData.CurrentMovementRateY < 0) {
                                //hit 0 before the full amount, so that's all we can give
                                ActorForGravityWell.ActorInstanceSubData.CurrentMovementRateY = 0;
                            }
                        }
                    }

                    // The edge force applies anywhere in range, and the center force is added in
                    // proportion to the weight, so a target at the very center gets edge plus
                    // center force.
                    float force = GravityWellEdgePullingForce;
                    //the obvious way to do this would be... 200 force at the edge of the radius, and then +100 force... at the edge of the radius? Which would give double force to anything at the edge of the radius, obviously not intended
                    force += distWeight * GravityWellCenterAdditionalPullingForce; //Otherwise, we're pulling harder the closer they are to the center
                    
                    force *= Game.Instance.GameDeltaTime; //we're now ready for standard application

                    // The angle runs from the pulled actor to the owner, so the cos and sin
                    // components point toward the owner.
                    float angleRad = (float)Mat.AngleBetweenPointsRadiansDouble(ActorForGravityWell.CurrentLocation, AffectedEntity.CurrentLocation); //gotta pull 'em towards the center
                    double dxPixels = force * Mathf.Cos(angleRad);
                    double dyPixels = force * Mathf.Sin(angleRad);

                    // Each axis is passed through Mat.ClampMovement with the actor's and the
                    // owner's float coordinates on that axis.
                    dxPixels = Mat.ClampMovement(ActorForGravityWell.CurrentLocationF.X, AffectedEntity.CurrentLocationF.X, dxPixels);
                    dyPixels = Mat.ClampMovement(ActorForGravityWell.CurrentLocationF.Y, AffectedEntity.CurrentLocationF.Y, dyPixels);

                    if (!IsCharacterOrMonster) //only move nonphysical objects in the horizontal axis
                        dyPixels = 0;

                    ActorForGravityWell.AddToCurrentLocation(dxPixels, dyPixels, CollisionType.WithActor, MovementType.ActorMovement);
                }
            }
        }

        #region pulse-break-theta
        // Alternates active and break phases, using TotalDurationThusFar as the phase clock and
        // resetting it to zero on every switch. Starting a break zeroes AccumulatedMagnitude, so
        // pulse progress does not carry across it.
        if (TypeData.MaxTimeBetweenPulseBreaks > 0) {
            TotalDurationThusFar += Game.Instance.GameDeltaTime;
            if (IsCurrentlyInPulseBreak) {
                if(TotalDurationThusFar >= TimeOfPulseBreaks) {
                    TotalDurationThusFar = 0;
                    IsCurrentlyInPulseBreak = false;
                }
            }
            else {
                if (TotalDurationThusFar >= TimeBetweenPulseBreaks) {
                    TotalDurationThusFar = 0;
                    IsCurrentlyInPulseBreak = true;
                    AccumulatedMagnitude = 0;
                }
            }
        }
        #endregion
        // Fires AbilityToApplyPerPulse once every SecondsPerPulse of possibly scaled game time
        // while not in a break. Near a monster spawner suppressor, the step time is multiplied by
        // AttemptedSuppressionAccumulationRateMultiplier, and a result of zero freezes the timer.
        if (TypeData.AbilityToApplyPerPulse != null && TypeData.SecondsPerPulse > 0 && !IsCurrentlyInPulseBreak) {
            float deltaTimeToUse = Game.Instance.GameDeltaTime;
            if (TypeData.AttemptedSuppressionAccumulationRateMultiplier != 1.0f && AffectedEntity.CalculateIsNearMonsterSpawnerSuppressor()) {
                deltaTimeToUse *= TypeData.AttemptedSuppressionAccumulationRateMultiplier;
            }
            if(deltaTimeToUse != 0) {
                AccumulatedMagnitude += deltaTimeToUse;
                // The test is strictly greater than, and at most one pulse fires per step.
                // Example: with SecondsPerPulse 2 and a 3 second step, the magnitude goes from 0
                // to 3, one pulse fires and 1 carries over.
                if (AccumulatedMagnitude > TypeData.SecondsPerPulse) {
                    if (AffectedEntity.CurrentChunk == null) {
                        //this seems like it should be impossible, but is the case for bats in particular, which turn into ongoing conditions as they start to fall,
                        //but also continue to exist while falling and can't create entity ability usages because they have no linkage anymore to their enclosing chunk
                    } else {
                        if (AffectedEntity.GetRoleOfThisProcessInSimulatingThisEntity().GetMayGenerateOngoingConditionPulsesForThisEntity())
                            //CurrentChunk can be null if performing a BATPANIC, even after the if-statement check
                            AffectedEntity.CurrentChunk.QueueAbilityUse(
                                QueuedAbilityUse.Create(AffectedEntity, AffectedEntity, TypeData.AbilityToApplyPerPulse)
                                );
                        // This is subtracted even when this process may not generate pulses, so
                        // every process keeps the same timing. With no chunk nothing is
                        // subtracted, so the magnitude keeps growing and pulses resume one per
                        // step once a chunk is back.
                        AccumulatedMagnitude -= TypeData.SecondsPerPulse;
                    }
                }
            }
        }
        bool HasNonSimEffectBeenTriggered = false;
        // Marks which types trigger the on-trigger visuals this step and runs small per-type
        // rules. RunePushback and unlisted types do nothing here.
        switch (this.TypeData.Type) {
            #region triggered-only-on-add
            case OngoingConditionType.RunePushback:
                break;
            case OngoingConditionType.JustEnteredChunkInvincibility:
                HasNonSimEffectBeenTriggered = true;
                break;
            #endregion
            #region triggered-during-loop
            case OngoingConditionType.VisuallyFlamingPreForegroundNonSim:
            case OngoingConditionType.VisuallyIcyPreForegroundNonSim:
            case OngoingConditionType.VisuallyEsperLightningNonSim:
            case OngoingConditionType.EmitLight:
                HasNonSimEffectBeenTriggered = true;
                break;
            case OngoingConditionType.IsNPCBeingRescued:
                if (AffectedEntity.CurrentChunk != null) {
                    // A rescue condition outside a mission dungeon, where ParentMissionID is
                    // negative, is marked for removal. Inside one, it flags the chunk for this
                    // step.
                    if (AffectedEntity.CurrentChunk.Metadata.DungeonNode.Dungeon.ParentMissionID < 0) {
                        //this shouldn't happen
                        NeedsToBeRemoved = true;
                    } else {
                        AffectedEntity.CurrentChunk.HadNPCBeingRescuedThisSimStep = true;
                }
                }
                break;
            case OngoingConditionType.ForcedIntoPlayerBatForm_Mission:
                // Repeats every step on clients until the local player's entity becomes one of the
                // listed player forms. It attempts the bat ability directly instead of queueing
                // it.
                if (AffectedEntity.TypeData.Type != GameEntityType.PlayerBat
                        && AffectedEntity.TypeData.Type != GameEntityType.PlayerGhost
                        && AffectedEntity.TypeData.Type != GameEntityType.PlayerBonesGamePaused
                        && AffectedEntity.TypeData.Type != GameEntityType.PlayerBonesGameNotYetPaused
                        && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer
                        && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID == AffectedEntity.PrimaryKeyID
                    ) {
                    AffectedEntity.TryToUseAbility(QueuedAbilityUse.Create(AffectedEntity.PrimaryKeyID,
                        Ability.Create(AbilityType.TurnPlayerIntoBatWithoutScroll)
                        ));
                }
                break;
            #endregion
            default: break;
        }

        // On-trigger visuals are skipped on the multiplayer server, like the other non-sim
        // effects, and run only on steps where the switch above set the trigger flag.
        if (!(Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)) {
            ZenmevelPoint TargetLocation = Entity.CurrentLocation;
            if (HasNonSimEffectBeenTriggered && this.TypeData.OnTriggerNonSimEffectSpawningProfiles != null) {
                #region do-on-trigger-effects
                //this is an example of a case where we need to keep track of the time remaining for the effect,
                //so we can catch it as it expires and then tell the effect to stop and clean up
                float NonSimTimeRemainingOfCurrentEffect = 0;
                // Lazy creation and the 10000 padding match the per-frame list in UpdateNonSim,
                // with one timer per profile index.
                if (OnTriggerNonSimEffectSpawningProfileAccumulatedSeconds == null)
                    OnTriggerNonSimEffectSpawningProfileAccumulatedSeconds = new List<float>();
                while (OnTriggerNonSimEffectSpawningProfileAccumulatedSeconds.Count < TypeData.OnTriggerNonSimEffectSpawningProfiles.Count)
                    OnTriggerNonSimEffectSpawningProfileAccumulatedSeconds.Add(10000); //pre-fill it if it needs it
                for (int i = 0; i < TypeData.OnTriggerNonSimEffectSpawningProfiles.Count; i++) {
                    //first get the time remaining and read it into the val
                    NonSimTimeRemainingOfCurrentEffect = OnTriggerNonSimEffectSpawningProfileAccumulatedSeconds[i];

                    NonSimEffectSpawningProfile Profile = TypeData.OnTriggerNonSimEffectSpawningProfiles[i];
                    //then see whether it shouldn't fire at all
                    if (!TypeData.NonSimEffectsDoNotFireWhenReducedStimulationIsOn || !Game.Instance.GameSettings.ReduceVisualStimulation) {
                        //The logic after this was created because spell crests do not stay relative to the entity, they just call it once on cast, since spell crests were
                        //very short-lived entities that cast predominantly an explosion over on the player. So that's the case TypeData.ShouldStayRelativeToEntity was created for,
                        //but then later the charge effects went and needed this too.
                        if (Profile.ShouldStayRelativeToEntity)
                            Profile.CreateEffect(Entity, 0, 0, ref NonSimTimeRemainingOfCurrentEffect);
                        else
                            Profile.CreateEffect(Entity.CurrentChunk, Entity, TargetLocation, 0, 0, ref NonSimTimeRemainingOfCurrentEffect);

                    }

                    //what to do if the effect we created above has caused the remainingtime to drop below 0 (or didn't cause it, but it was < 0 anyway)
                    OnTriggerNonSimEffectSpawningProfileAccumulatedSeconds[i] = NonSimTimeRemainingOfCurrentEffect;
                }
                #endregion
            }
        }


        // Uses the same duration test as serialization, so only types that save SecondsRemaining
        // count it down. The condition is removed once the value reaches zero or below.
        if (TypeData.DurationInSeconds > 0 || TypeData.IsDurationSetByInstance)
        {
            this.SecondsRemaining -= Game.Instance.GameDeltaTime;
            if (this.SecondsRemaining <= 0)
                NeedsToBeRemoved = true;
        }
        // The keep-or-remove rules below run only on a process that may request ability uses for
        // this entity. Elsewhere the condition ends only through the checks above.
        if (AffectedEntity.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity()) {
            if (TypeData.EndsIfTargetDXIsNear0OrDucking && AffectedEntity.ActorInstanceSubData != null) {
                // A target DX under 0.1 in magnitude, or ducking, counts as stopped. That ends the
                // condition only after the entity has moved at least once, so a condition applied
                // while standing still is not dropped on its first step.
                if (Mathf.Abs(AffectedEntity.ActorInstanceSubData.TargetMovementDeltaX) < 0.1f || AffectedEntity.ActorInstanceSubData.IsDucking) {
                    if (hasAffectedEntityDXOrDYEverBeenNonZero)
                        NeedsToBeRemoved = true;
                }
                else
                    hasAffectedEntityDXOrDYEverBeenNonZero = true;
            }
            if (TypeData.EndsIfTargetDYIsNear0 && AffectedEntity.ActorInstanceSubData != null) {
                if (Mathf.Abs(AffectedEntity.ActorInstanceSubData.TargetMovementDeltaY) < 0.1f) {
                    if (hasAffectedEntityDXOrDYEverBeenNonZero)
                        NeedsToBeRemoved = true;
                }
                else
                    hasAffectedEntityDXOrDYEverBeenNonZero = true;
            }

            // The drain per second is 250 / L + 250 / 3, where L is the effective mana lasting
            // time for this tier and entity. Example: L = 10 gives 25 + 83.33 = 108.33 per second,
            // so a 0.1 second step adds 10.83, deducts 10 whole mana and carries 0.83.
            if(!NeedsToBeRemoved && TypeData.GetEffectiveManaCostLastsForSecondsAtBaseline(Tier, AffectedEntity) > 0) {
                PartialManaAccumulatedCostSavedFromPreviousSteps += (250f / TypeData.GetEffectiveManaCostLastsForSecondsAtBaseline(Tier, AffectedEntity)
                    + 250f / 3f)
                    * Game.Instance.GameDeltaTime;
                // The test is strictly greater than 1, so an exact 1.0 waits for the next step.
                while (PartialManaAccumulatedCostSavedFromPreviousSteps > 1) {
                    AffectedEntity.AddToMana(-1);
                    PartialManaAccumulatedCostSavedFromPreviousSteps -= 1;
                }
                // Running out of mana removes the condition. This block only runs when
                // NeedsToBeRemoved is false, so the else branch cannot cancel an earlier removal.
                if (AffectedEntity.CurrentMana <= 0) {
                    NeedsToBeRemoved = true;
                } else
                    NeedsToBeRemoved = false;
            }
            // Enchant-granted conditions end as soon as the item in their slot no longer lists
            // this condition type. The check runs on the server, on entities no player controls,
            // and on the local player's own entity, so a client does not judge other players'
            // equipment.
            if (!NeedsToBeRemoved && TypeData.ComesFromItemInEquipmentSlotType != EquipmentSlotType.None) {
                if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer || !AffectedEntity.GetIsDirectlyControlledByAnyPlayer() || AffectedEntity == Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity) {
                    bool wentThroughSearchSuccessfully = false;
                    if (AffectedEntity.CharacterInstanceSubData != null && AffectedEntity.CharacterInstanceSubData.EquipmentSlots != null) {
                        EquipmentSlot slot = AffectedEntity.CharacterInstanceSubData.EquipmentSlots[(int)TypeData.ComesFromItemInEquipmentSlotType];
                        if (slot != null) {
                            InventoryItem Item = slot.EquippedItem;
                            if (Item != null && Item.EnchantActualConditionTypes != null) {
                                for (int k = 0; k < Item.EnchantActualConditionTypes.Count; k++) {
                                    if (TypeData.Type == Item.EnchantActualConditionTypes[k]) {
                                        wentThroughSearchSuccessfully = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (!wentThroughSearchSuccessfully)
                        NeedsToBeRemoved = true;
                }
            }
            // Mission conditions survive only while the entity is in a mission whose lists include
            // this type for the entity's group: players, allied monster-team minions, enemy
            // non-bosses or enemy bosses. Staging-area nodes can opt out, and with no continent or
            // no mission the condition is removed.
            if (!NeedsToBeRemoved && TypeData.ComesFromMissionEffect && Entity.CurrentChunk != null) {
                bool missionSaysThisShouldComeHere = false;
                Continent Continent = Entity.GetContinentIAmOnEvenIfNotInChunk();
                if (Continent != null) {
                    Mission Mission = Continent.GetMissionByID(Entity.CurrentChunk.Metadata.DungeonNode.Dungeon.ParentMissionID);
                    if (Mission != null && (!Mission.TypeData.DoNotApplyAutoConditionsInStagingArea || !Entity.CurrentChunk.Metadata.DungeonNode.GetIsMissionStagingAreaNode())) {
                        if(!missionSaysThisShouldComeHere && Mission.TypeData.ConditionsAppliedToPlayersInsideMissionArea.Contains(TypeData.Type)) {
                            if (Entity.GetIsDirectlyControlledByAnyPlayer())
                                missionSaysThisShouldComeHere = true;
                        }
                        if(!missionSaysThisShouldComeHere && Mission.TypeData.ConditionsAppliedToAlliedMinionsInsideMissionArea.Contains(TypeData.Type)) {
                            if (Entity.TypeData.Category == GameEntityCategory.Actor
                                && Entity.TypeData.ActorSubData.MonsterScale > MonsterScale.None //actual monsters only
                                && Entity.GetIsHostileTo(AttackStance.IAmOnTheMonsterTeam) //on the monsters team, and not a worm
                                ) {
                                missionSaysThisShouldComeHere = true;
                            }
                        }
                        if(!missionSaysThisShouldComeHere && Mission.TypeData.ConditionsAppliedToEnemyNonBossMonstersInsideMissionArea.Contains(TypeData.Type)) {
                            if(Entity.TypeData.Category == GameEntityCategory.Actor
                                && Entity.TypeData.ActorSubData.MonsterScale > MonsterScale.None //actual monsters only
                                && Entity.CharacterInstanceSubData.BossType == BossType.None
                                && Entity.GetIsHostileTo(AttackStance.IAmOnThePlayerTeam)) {
                                missionSaysThisShouldComeHere = true;
                            }
                        }
                        if(!missionSaysThisShouldComeHere && Mission.TypeData.ConditionsAppliedToEnemyBossMonstersInsideMissionArea.Contains(TypeData.Type)) {
                            if(Entity.TypeData.Category == GameEntityCategory.Actor
                                && Entity.TypeData.ActorSubData.MonsterScale > MonsterScale.None //actual monsters only
                                && Entity.CharacterInstanceSubData.BossType != BossType.None
                                && Entity.GetIsHostileTo(AttackStance.IAmOnThePlayerTeam)) {
                                missionSaysThisShouldComeHere = true;
                            }
                        }
                    }
                }
                if (!missionSaysThisShouldComeHere)
                    NeedsToBeRemoved = true;
            }
            // The condition is kept only while the continent has an unexpired entry of this type.
            // Expired entries met during the scan are pruned from the continent's list, and i is
            // stepped back so the next entry is not skipped.
            if (!NeedsToBeRemoved && TypeData.ComesFromContinentWideEffect) {
                bool continentWideSaysThisShouldComeHere = false;
                Continent Continent = Entity.GetContinentIAmOnEvenIfNotInChunk();
                if(Continent != null) {
                    for(int i = 0; i < Continent.CurrentContinentWidePlayerConditions.Count; i++) {
                        ContinentWideOngoingConditionEntry Condition = Continent.CurrentContinentWidePlayerConditions[i];
                        if (Condition.ConditionType != TypeData.Type)
                            continue; //not a match for this ongoing condition

                        if (Condition.GetRemainingWorldSeconds() <= 0) {
                            Continent.CurrentContinentWidePlayerConditions.RemoveAt(i);
                            i--;
                            continue; //it's there, but it has expired; get rid of it while we're here, not that it matters
                        }

                        continentWideSaysThisShouldComeHere = true;
                        break; //skip the remainder of the list, we found one is active, that's all we needed
                    }
                }
                if (!continentWideSaysThisShouldComeHere)
                    NeedsToBeRemoved = true;
            }
        }
        // Modifiers are added to the entity's running totals on every step the condition survives,
        // so stacked conditions sum. Nothing is added on the step the condition is removed.
        if (!NeedsToBeRemoved) {
            if (AffectedEntity.TypeData.Category == GameEntityCategory.Actor) {
                if (TypeData.MovementSpeedModifierPercent != 0) {
                    // OriginalPower, set when the condition was added, decides the bucket.
                    // Example: with a minimum of -60, an existing negative total of -40 plus -30
                    // here gives -70, which is clamped to -60.
                    if (this.OriginalPower > 0)
                        AffectedEntity.ActorInstanceSubData.BonusPositiveMoveSpeedMultiplierPercentFromOngoingConditions += OriginalPower;
                    else if (OriginalPower < 0) {
                        AffectedEntity.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromOngoingConditions += OriginalPower;
                        if (AffectedEntity.TypeData.ActorSubData.MinimumNegativeMoveSpeedMultiplierPercentFromOngoingConditions > AffectedEntity.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromOngoingConditions) {
                            AffectedEntity.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromOngoingConditions = AffectedEntity.TypeData.ActorSubData.MinimumNegativeMoveSpeedMultiplierPercentFromOngoingConditions;
                        }
                    }
                }
            }
            // These totals are character-only. Entities without character data get only the actor
            // speed change above and the type switch below.
            if (AffectedEntity.CharacterInstanceSubData != null) {
                if (TypeData.IncomingDamageModifierPercent != 0)
                    AffectedEntity.CharacterInstanceSubData.TotalIncomingDamageModifierPercentFromOngoingConditions += TypeData.IncomingDamageModifierPercent;

                if (TypeData.JumpModifierPercent != 0)
                    AffectedEntity.CharacterInstanceSubData.TotalJumpModifierPercentFromOngoingConditions += TypeData.JumpModifierPercent;
                
                if (TypeData.OutgoingDamageModifierPercent != 0)
                    AffectedEntity.CharacterInstanceSubData.TotalOutgoingDamageModifierPercentFromOngoingConditions += TypeData.OutgoingDamageModifierPercent;
                // Walks every element from RedFire up to MagicElement.Length, adding each nonzero
                // per-element percent into the matching slot.
                for(MagicElement ME = MagicElement.RedFire; ME < MagicElement.Length; ME++) {
                    int Percent = TypeData.OutgoingDamageModifierPercentByElement[(int)ME];
                    if (Percent != 0)
                        AffectedEntity.CharacterInstanceSubData.TotalOutgoingDamageModifierPercentByElementFromOngoingConditions[(int)ME] += Percent;
                }
                if (TypeData.ManaCostModifierPercent != 0)
                    AffectedEntity.CharacterInstanceSubData.TotalManaCostModifierPercentFromOngoingConditions += TypeData.ManaCostModifierPercent;

                if (TypeData.ShotSpeedModifierPercent != 0)
                    AffectedEntity.CharacterInstanceSubData.TotalShotSpeedModifierPercentFromOngoingConditions += TypeData.ShotSpeedModifierPercent;

                if (TypeData.ShotTimeToLiveModifierPercent != 0)
                    AffectedEntity.CharacterInstanceSubData.TotalShotTimeToLiveModifierPercentFromOngoingConditions += TypeData.ShotTimeToLiveModifierPercent;

                if (TypeData.CooldownModifierPercent != 0)
                    AffectedEntity.CharacterInstanceSubData.TotalCooldownModifierPercentFromOngoingConditions += TypeData.CooldownModifierPercent;

                if (TypeData.EnemyDetectionRangeModifierPercent != 0)
                    AffectedEntity.CharacterInstanceSubData.TotalEnemyDetectionRangeModifierPercentFromOngoingConditions += TypeData.EnemyDetectionRangeModifierPercent;

                if (TypeData.FallingVelocityModifierPercent != 0)
                    AffectedEntity.CharacterInstanceSubData.TotalFallingVelocityModifierPercentFromOngoingConditions += TypeData.FallingVelocityModifierPercent;

                // Immunity and ability flags are only ever set to true here; this code never
                // clears them.
                if (TypeData.MakesEntityImmuneToAcidWater)
                    AffectedEntity.CharacterInstanceSubData.IsEntityImmuneToAcidWaterFromOngoingConditions = true;

                if (TypeData.MakesEntityImmuneToFallingDamage)
                    AffectedEntity.CharacterInstanceSubData.IsEntityImmuneToFallingDamageFromOngoingConditions = true;

                if (TypeData.MakesEntityAbleToPowerslide)
                    AffectedEntity.CharacterInstanceSubData.IsEntityAbleToPowerslideFromOngoingConditions = true;

                if (TypeData.MakesEntityAGoodSwimer)
                    AffectedEntity.CharacterInstanceSubData.IsEntityAGoodSwimerFromOngoingConditions = true;

                if (TypeData.AddedNumberOfJumps > 0)
                    AffectedEntity.CharacterInstanceSubData.TotalAddedJumpsFromOngoingConditions += TypeData.AddedNumberOfJumps;

                if (TypeData.MakesEntityImmuneToWindstorms)
                    AffectedEntity.CharacterInstanceSubData.IsEntityImmuneToWindstormsFromOngoingConditions = true;
            }
            switch (this.TypeData.Type)
            {
                case OngoingConditionType.RideTheLightning:
                    //this happens here rather than character.gravity because they're going to have updatemode freeze, so when it reaches the updatemode pass, it won't do the gravity stuff
                    if(AffectedEntity.CharacterInstanceSubData != null)
                        AffectedEntity.CharacterInstanceSubData.CurrentExtraYVelocityFromOngoingConditions = -700;
                    break;
                // Sets the scale field to 0.25 on every step while the condition lasts.
                case OngoingConditionType.Miniature:
                    if (AffectedEntity.CharacterInstanceSubData != null)
                        AffectedEntity.CharacterInstanceSubData.MaximumScaleSimFromOngoingConditions = 0.25f;
                    break;
                // Each shield adds -25 to its element's bonus modifier through
                // AddToBonusElementalModifierFromOngoingConditions on every surviving step.
                case OngoingConditionType.FireShield:
                    AffectedEntity.AddToBonusElementalModifierFromOngoingConditions(MagicElement.RedFire, -25);
                    break;
                case OngoingConditionType.WaterShield:
                    AffectedEntity.AddToBonusElementalModifierFromOngoingConditions(MagicElement.BlueWater, -25);
                    break;
                case OngoingConditionType.AirShield:
                    AffectedEntity.AddToBonusElementalModifierFromOngoingConditions(MagicElement.YellowAir, -25);
                    break;
                case OngoingConditionType.EarthShield:
                    AffectedEntity.AddToBonusElementalModifierFromOngoingConditions(MagicElement.GreenEarth, -25);
                    break;
                //All the non-sim effects get processed in the non-sim block now rather than fired on removal
                //These have no ongoing effects, though, they only make non-sim effects
                case OngoingConditionType.GeneratesMagmaBlobsIfNotInSwitchRoom:
                // These types fall through to a plain break and change nothing in the simulation
                // step.
                case OngoingConditionType.EmitLight:
                case OngoingConditionType.Unused4:
                case OngoingConditionType.StormDash:
                    break;
            }
        }

        return !NeedsToBeRemoved;
    }

    /// <summary>
    /// Stops every tracked looping effect, flags each to die immediately when the type asks for
    /// that, and empties the list. haveCheckedForStartingAlwaysOnEffects stays set, so UpdateNonSim
    /// does not respawn them for this instance.
    /// </summary>
    private void KillAllExistingAlwaysOnEffects()
    {
        for (int i = 0; i < spawnedAlwaysOnEffects.Count; i++) {
            spawnedAlwaysOnEffects[i].StopLooping();
            if(TypeData.RepeatingNonSimEffectsShouldDieImmediatelyWithEntity)
                spawnedAlwaysOnEffects[i].NeedsToDieImmediately = true;
        }
        spawnedAlwaysOnEffects.Clear();
    }

    /// <summary>
    /// Adds the other condition's remaining seconds to this one, so 4 seconds left plus an incoming
    /// 6 gives 10. Magnitude, power, tier and gravity well settings are left as they are, and the
    /// other condition is not changed.
    /// </summary>
    public void ExtendDurationWith(OngoingCondition OtherCondition)
    {
        SecondsRemaining += OtherCondition.SecondsRemaining;
        //that's about the simplest approach I could have here
    }
}
