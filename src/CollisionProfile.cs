/*
 * Holds the flags that describe how one object takes part in collisions, and decides whether two
 * such profiles collide. CollidesWithLeastSpecific tests this profile against the other, and if
 * that fails, it tests again with the roles swapped. Each test passes through
 * CollidesWithLeastSpecificInner1, which calls CollidesWithLeastSpecificInner2 for the category
 * rules and then applies the top-solid rules to a positive result. Inner2 is an ordered chain of
 * early returns, so a rule placed earlier overrides every rule below it. Both inner methods read
 * only the two profiles' fields and their arguments.
 */
using UnityEngine;

public class CollisionProfile {
    /// <summary>
    /// Nearly every flag is read in pairs by CollidesWithLeastSpecificInner2, once for this profile
    /// and once for the other, so setting a flag on either side of a pair is usually enough to
    /// trigger its rule.
    /// </summary>
    public bool IsEntityForCollisions;
    public bool IsStaticObjectForCollisions;
    public bool IsCharacterForCollisions;
    /// <summary>
    /// MonsterCollisionScale.None marks a non-monster. Two profiles that both have a scale other
    /// than None collide only when their scales are equal. An invincible player's collision with
    /// any scale above zero is rejected.
    /// </summary>
    public MonsterCollisionScale MonsterCollisionScale;
    public bool IsCharacterOrMonsterForCollisions;
    public bool IsGhostlyCharacterOrMonsterForCollisions;
    public bool IsGhostlyToActivePlayerCharactersOnly;
    public bool IsGhostlyToCharactersOnly;
    public bool IsBuildingForCollisions;
    public bool IsSpellActorForCollisions;
    public bool IsImmobileObjectForCollisions;
    public bool IsInvincibleEntityForCollisions;
    public bool IsNonSpellActorForCollisions;
    public bool IsImmuneToAllCollisions;
    public bool IsImmuneToNonSpellActorsForCollisions;
    public bool IsImmuneToNonSpellActorsForCollisionsExceptDuringWithWorld;
    public bool IsImmuneToCharactersAndMonstersForCollisions;
    public bool IsImmuneToSpellActorsForCollisions;
    public bool IsImmuneToAngledForCollisions;
    public bool IsImmuneToStaticObjectsForCollisions;
    public bool IsImmuneToTileLayersForCollisions;
    public bool IsImmuneToInvincibleEntitiesForCollisions;
    public bool IsImmuneToMonstersForCollisions;
    public bool IsImmuneToCharactersForCollisions;
    public bool IsImmuneToBuildingsForCollisions;
    public bool IsImmuneToCharactersAndMonstersForCollisionsWithWorldOnly;
    public bool IsImmuneToCharactersAndMonstersDuringWithWorldFlexible;
    public bool IsImmuneToCharactersAndMonstersForCollisionsFromSelfOnly;
    public bool IsTileLayer;
    public bool BlocksAllTileLayers;
    public bool IsAbleToBePlacedOnNonGroundLocations;
    public bool IsGround;
    public bool IsFloor;
    public bool CollidesWithGroundIfSideTypeNormalOrNone;
    public bool CollidesWithGround;
    public bool CollidesWithFloor;
    public bool CollidesWithSpellActorsPreemptively;
    public bool CollidesWithCharactersPreemptively;
    public bool CollidesWithCharactersSuperPreemptively;
    public bool CollidesWithAlliesPreemptively;
    public bool CollidesWithMonstersSuperPreemptively;
    public bool CollidesWithSpellsPreemptively;
    public bool CollidesWithAllLayers;
    public bool CollidesWithAllLayersExceptDuringWithWorldFlexible;
    public WaterType WaterType;
    /// <summary>
    /// AllyScale follows the same rule as MonsterCollisionScale: two profiles whose values are both
    /// not None and differ never collide.
    /// </summary>
    public AllyScale AllyScale;
    public bool CollidesWithAcidWater;
    public bool CollidesWithLava;
    public bool CollidesWithNonAcidWater;
    public bool CollidesWithCompletelyEmptyTiles;
    public bool ShrinksOrSiezes;
    public bool CanBeShrunkOrSiezed;
    public bool CannotBeStoodUpon;
    public bool IsAngled;
    /// <summary>
    /// IsTopSolidOnly drives most of the branching in CollidesWithLeastSpecificInner1. Two
    /// top-solid profiles always pass that step, while a top-solid surface meeting something that
    /// is not top-solid depends on falling, rising and CanCollideWithTopSolid.
    /// </summary>
    public bool IsTopSolidOnly;
    public bool CanCollideWithTopSolid;
    public bool CollidesWithTopSolidDuringWorldSeedingOnly;
    public bool CollidesWithTopSolidAsIfWasTopSolid;
    public bool IgnoresAllTopSolidConstraints;
    public EntitySeedingType SeedingType;
    public AttackStance AttackStance;
    public FollowStance FollowStance;


    /// <summary>
    /// Sets AttackStance and derives the matching FollowStance. Monster team follows the player
    /// team, player team follows monsters, and HatesEveryone follows anyone. Any other stance
    /// leaves FollowStance as it was.
    /// </summary>
    public void SetBothStancesFromAttackStance(AttackStance Stance) {
        AttackStance = Stance;
        switch (Stance) {
            case AttackStance.IAmOnTheMonsterTeam:
                FollowStance = FollowStance.FollowsIAmOnThePlayerTeam;
                break;

            case AttackStance.IAmOnThePlayerTeam:
                FollowStance = FollowStance.FollowsMonsters;
                break;

            case AttackStance.HatesEveryone:
                FollowStance = FollowStance.FollowsAnyone;
                break;
        }
    }
    /// <summary>
    /// If the forward test fails, the reverse test runs with falling and rising both passed as
    /// false, so the direction-dependent top-solid rules only apply from this profile's side.
    /// IsTopSolidCollision ends up holding the value from whichever test ran last.
    /// OtherLayerFunction is passed through unchanged in both directions.
    /// </summary>
    public bool CollidesWithLeastSpecific(CollisionProfile Other, DisplaySideType SideType, TileLayerFunction OtherLayerFunction, bool IsThisFallingFromAbove, bool IsThisRisingFromBelow, CollisionType CollisionType, CollisionFlags CollisionFlags, PlayerCollisionType PlayerCollisionType, out bool IsTopSolidCollision) {


        IsTopSolidCollision = false;

        if (CollidesWithLeastSpecificInner1(Other, SideType, OtherLayerFunction, IsThisFallingFromAbove, IsThisRisingFromBelow, CollisionType, CollisionFlags,
                  out IsTopSolidCollision, true, PlayerCollisionType)) return true;
        else return Other.CollidesWithLeastSpecificInner1(this, SideType, OtherLayerFunction, false, false, CollisionType, CollisionFlags,
                         out IsTopSolidCollision, false, PlayerCollisionType);
    }



    /// <summary>
    /// Returns false whenever Inner2 does. A positive Inner2 result is then either kept or
    /// overturned by the top-solid rules, and IsTopSolidCollision is set only when the other
    /// profile is top-solid and this one does not ignore top-solid constraints.
    /// </summary>
    bool CollidesWithLeastSpecificInner1(CollisionProfile Other, DisplaySideType SideType, TileLayerFunction OtherLayerFunction, bool IsThisFallingFromAbove, bool IsThisRisingFromBelow, CollisionType CollisionType, CollisionFlags CollisionFlags,
           out bool IsTopSolidCollision, bool IsCollisionFromSelf, PlayerCollisionType PlayerCollisionType) {

        IsTopSolidCollision = false;

        bool InnerResult = CollidesWithLeastSpecificInner2(Other, SideType, OtherLayerFunction, IsThisFallingFromAbove, IsThisRisingFromBelow, CollisionType, CollisionFlags, IsCollisionFromSelf, PlayerCollisionType);
       

        if (InnerResult) {
            // Two top-solid profiles, or profiles that act as top-solid, always collide, before
            // any falling or rising test.
            if ((IsTopSolidOnly || CollidesWithTopSolidAsIfWasTopSolid) && (Other.IsTopSolidOnly || Other.CollidesWithTopSolidAsIfWasTopSolid)) return true;
            else {
                if (CollisionType == CollisionType.WithWorldFlexible) { //top solid works a little differently here. we want ghostly entities to be able to collide with non-topsolid objects during withworldflex but not with topsolid onlys.
                    // In WithWorldFlexible, two entities collide only if both or neither are
                    // top-solid-only. For example, a top-solid entity and a plain entity are kept
                    // apart here.
                    if (IsTopSolidOnly != Other.IsTopSolidOnly && Other.IsEntityForCollisions && this.IsEntityForCollisions) return false; //characters use the noOverlap check, which handles them appropriately hopefully.
                }
                if (CollisionType == CollisionType.WithWorldNoOverlap) {
                    // During WithWorldNoOverlap, an object that collides with top-solid only
                    // during world seeding meets a top-solid profile regardless of motion.
                    if ((IsTopSolidOnly && Other.CollidesWithTopSolidDuringWorldSeedingOnly) || (Other.IsTopSolidOnly && CollidesWithTopSolidDuringWorldSeedingOnly))
                        return true;
                }
                if (Other.IsTopSolidOnly && !this.IgnoresAllTopSolidConstraints) {
                    IsTopSolidCollision = true;
                    // A surface that is only solid from the top stops this profile only when this
                    // profile can touch top-solid and is falling onto it. The fallback,
                    // this.IsTopSolidOnly, is false whenever it is reached, because a top-solid
                    // this would already have returned at the first check.
                    if (this.CanCollideWithTopSolid && IsThisFallingFromAbove) return true;
                    else return this.IsTopSolidOnly;
                }

                else {
                    // When this profile is the top-solid one, a rising body that can touch
                    // top-solid collides. A non-top-solid entity that respects top-solid
                    // constraints does not, and everything else keeps Inner2's positive result.
                    if (IsTopSolidOnly && IsThisRisingFromBelow != false && Other.CanCollideWithTopSolid) return true;
                    else if (IsTopSolidOnly && !Other.IsTopSolidOnly && Other.IsEntityForCollisions && !Other.IgnoresAllTopSolidConstraints) return false;
                    else return true;
                }
            }
        }
        else return false;

    }



    //This is kinda sorta horrible!  pray this never becomes a performance bottleneck, though!
    bool CollidesWithLeastSpecificInner2(CollisionProfile Other, DisplaySideType SideType, TileLayerFunction OtherLayerFunction, bool IsAbleToCheckTopSolidCollisions, bool IsAbleToCollideWithThingsThatCollideWithTopSolid, CollisionType CollisionType, CollisionFlags CollisionFlags, bool IsCollisionFromSelf, PlayerCollisionType PlayerCollisionType) {


        // Super-preemptive matches come before the immune-to-all check, so they win even over
        // total immunity.
        if (CollidesWithMonstersSuperPreemptively && Other.MonsterCollisionScale != MonsterCollisionScale.None) return true;
        else if (Other.CollidesWithMonstersSuperPreemptively && MonsterCollisionScale != MonsterCollisionScale.None) return true;
        else if (CollidesWithCharactersSuperPreemptively && Other.IsCharacterForCollisions) return true;
        else if (Other.CollidesWithCharactersSuperPreemptively && IsCharacterForCollisions) return true;
        else if (IsImmuneToAllCollisions || Other.IsImmuneToAllCollisions) return false;

        else {

            // The player rules apply only when PlayerCollisionType is not None.
            // FromInvinciblePlayer is the only case with its own rule, and other values fall out
            // of the switch.
            if (PlayerCollisionType != PlayerCollisionType.None) {

                switch (PlayerCollisionType) {
                    case PlayerCollisionType.FromInvinciblePlayer:
                        if (MonsterCollisionScale > 0 || Other.MonsterCollisionScale > 0) return false;
                        break;
                }

                // Ghostly-to-player profiles block player collisions unless the
                // IgnoreGhostlyConstraints bit is set in CollisionFlags. The masked value must
                // equal the whole flag for the bit to count.
                if (IsGhostlyToActivePlayerCharactersOnly || Other.IsGhostlyToActivePlayerCharactersOnly) {
                    if ((CollisionFlags & CollisionFlags.IgnoreGhostlyConstraints) != CollisionFlags.IgnoreGhostlyConstraints) return false;
                }

            }

            // Ghostly-to-characters applies as soon as either side is a character, whatever the
            // PlayerCollisionType.
            if (IsCharacterForCollisions || Other.IsCharacterForCollisions) {
                if (IsGhostlyToCharactersOnly || Other.IsGhostlyToCharactersOnly) {
                    if ((CollisionFlags & CollisionFlags.IgnoreGhostlyConstraints) != CollisionFlags.IgnoreGhostlyConstraints) return false;
                }
            }

            // The ally and monster scale mismatches are checked before the preemptive matches, so
            // those matches cannot bridge differing scales.
            if (AllyScale != AllyScale.None && Other.AllyScale != AllyScale.None) {
                if (AllyScale != Other.AllyScale) return false;
            }

            if (MonsterCollisionScale != MonsterCollisionScale.None && Other.MonsterCollisionScale != MonsterCollisionScale.None) {
                if (MonsterCollisionScale != Other.MonsterCollisionScale) return false;
            }

            // Between two character-or-monster profiles, the caller's flags can drop character
            // pairs or monster pairs.
            if (IsCharacterOrMonsterForCollisions && Other.IsCharacterOrMonsterForCollisions) {
                if (IsCharacterForCollisions || Other.IsCharacterForCollisions) {
                    if ((CollisionFlags & CollisionFlags.IgnoreCharactersWhenWeAreBothCharactersOrMonsters) == CollisionFlags.IgnoreCharactersWhenWeAreBothCharactersOrMonsters) return false;
                }

                // A side counts as a monster here if it is character-or-monster but not a
                // character, or if it has any monster scale.
                if (((IsCharacterOrMonsterForCollisions && !IsCharacterForCollisions) || MonsterCollisionScale != MonsterCollisionScale.None ||
                    (Other.IsCharacterOrMonsterForCollisions && !Other.IsCharacterForCollisions) || Other.MonsterCollisionScale != MonsterCollisionScale.None) &&
                        (CollisionFlags & CollisionFlags.IgnoreMonstersWhenWeAreBothCharactersOrMonsters) == CollisionFlags.IgnoreMonstersWhenWeAreBothCharactersOrMonsters) return false;
            }

            // Preemptive matches return true before every per-category immunity further down. For
            // example, CollidesWithCharactersPreemptively overrides
            // IsImmuneToCharactersForCollisions on the other side.
            if (CollidesWithCharactersPreemptively && Other.IsCharacterForCollisions) return true;
            else if (Other.CollidesWithCharactersPreemptively && IsCharacterForCollisions) return true;
            else if (CollidesWithSpellsPreemptively && Other.IsSpellActorForCollisions) return true;
            else if (Other.CollidesWithSpellsPreemptively && IsSpellActorForCollisions) return true;
            else if (CollidesWithAlliesPreemptively && Other.AllyScale != AllyScale.None) return true;
            else if (Other.CollidesWithAlliesPreemptively && AllyScale != AllyScale.None) return true;
            else if (CollidesWithSpellActorsPreemptively && Other.IsSpellActorForCollisions) return true;
            else if (Other.CollidesWithSpellActorsPreemptively && IsSpellActorForCollisions) return true;
            else if ((IsTopSolidOnly || CollidesWithTopSolidAsIfWasTopSolid) && (Other.IsTopSolidOnly || Other.CollidesWithTopSolidAsIfWasTopSolid)) return true;
            else {


                // This parameter receives the rising-from-below flag, so the check only runs in
                // the forward direction of CollidesWithLeastSpecific.
                if (IsAbleToCollideWithThingsThatCollideWithTopSolid) {
                    if ((IsTopSolidOnly && Other.CanCollideWithTopSolid) || (Other.IsTopSolidOnly && CollidesWithTopSolidDuringWorldSeedingOnly))
                        return true;
                }

                // In either with-world mode, lava on either side collides with anything that got
                // past the earlier filters.
                if (CollisionType == CollisionType.WithWorldFlexible || CollisionType == CollisionType.WithWorldNoOverlap) {
                    //Lava is Lava
                    if (WaterType == WaterType.Lava || Other.WaterType == WaterType.Lava) return true;
                }


                // Two character-or-monster profiles are decided entirely here, so the immunities
                // below never apply to such pairs. Two characters never collide, and a character
                // and a monster collide unless either is ghostly and the ignore bit is clear.
                if (IsCharacterOrMonsterForCollisions && Other.IsCharacterOrMonsterForCollisions) {
                    if (IsCharacterForCollisions && Other.IsCharacterForCollisions) return false;
                    else {
                        if ((CollisionFlags & CollisionFlags.IgnoreGhostlyConstraints) != CollisionFlags.IgnoreGhostlyConstraints) {
                            if (IsGhostlyCharacterOrMonsterForCollisions || Other.IsGhostlyCharacterOrMonsterForCollisions) return false;
                        }
                        
                        return true;
                    }

                }

                else if (IsSpellActorForCollisions && Other.IsSpellActorForCollisions) return false;
                else if (IsImmuneToNonSpellActorsForCollisions && Other.IsNonSpellActorForCollisions) return false;
                else if (Other.IsImmuneToNonSpellActorsForCollisions && IsNonSpellActorForCollisions) return false;
                else {
                    // The except-during-with-world immunity applies in every mode but
                    // WithWorldNoOverlap, and the with-world-only immunity applies only in that
                    // mode.
                    if (CollisionType != CollisionType.WithWorldNoOverlap) {
                        if (IsImmuneToNonSpellActorsForCollisionsExceptDuringWithWorld && Other.IsNonSpellActorForCollisions) return false;
                        if (Other.IsImmuneToNonSpellActorsForCollisionsExceptDuringWithWorld && IsNonSpellActorForCollisions) return false;
                    }
                    else {
                        if (IsImmuneToCharactersAndMonstersForCollisionsWithWorldOnly && Other.IsCharacterOrMonsterForCollisions) return false;
                        if (Other.IsImmuneToCharactersAndMonstersForCollisionsWithWorldOnly && IsCharacterOrMonsterForCollisions) return false;
                    }

                    // In both directions this checks the flag of the profile on which
                    // CollidesWithLeastSpecific was called. The forward test reads this profile's
                    // flag, and the reverse test reads Other, which is then that same profile. The
                    // other profile's flag is never read.
                    if (IsCollisionFromSelf) {
                        if (IsImmuneToCharactersAndMonstersForCollisionsFromSelfOnly && Other.IsCharacterOrMonsterForCollisions) return false;
                    }
                    else {
                        if (Other.IsImmuneToCharactersAndMonstersForCollisionsFromSelfOnly && IsCharacterOrMonsterForCollisions) return false;
                    }

                    // Each immunity is tested in both directions, and the first match rejects the
                    // collision.
                    if (IsImmuneToSpellActorsForCollisions && Other.IsSpellActorForCollisions) return false;
                    else if (Other.IsImmuneToSpellActorsForCollisions && IsSpellActorForCollisions) return false;
                    else if (IsImmuneToCharactersAndMonstersForCollisions && Other.IsCharacterOrMonsterForCollisions) return false;
                    else if (Other.IsImmuneToCharactersAndMonstersForCollisions && IsCharacterOrMonsterForCollisions) return false;
                    else if (IsImmuneToAngledForCollisions && Other.IsAngled) return false;
                    else if (Other.IsImmuneToAngledForCollisions && IsAngled) return false;
                    else if (IsImmuneToBuildingsForCollisions && Other.IsBuildingForCollisions) return false;
                    else if (Other.IsImmuneToBuildingsForCollisions && IsBuildingForCollisions) return false;
                    else if (IsImmuneToStaticObjectsForCollisions && Other.IsStaticObjectForCollisions) return false;
                    else if (Other.IsImmuneToStaticObjectsForCollisions && IsStaticObjectForCollisions) return false;
                    else if (IsImmuneToInvincibleEntitiesForCollisions && Other.IsInvincibleEntityForCollisions) return false;
                    else if (Other.IsImmuneToInvincibleEntitiesForCollisions && IsInvincibleEntityForCollisions) return false;
                    else {

                        // Between entities, a profile that shrinks or seizes only collides with
                        // entities that can be shrunk or seized. Passing this check does not by
                        // itself mean a collision.
                        if (IsEntityForCollisions && Other.IsEntityForCollisions) {
                            if (ShrinksOrSiezes && !Other.CanBeShrunkOrSiezed) return false;
                            if (Other.ShrinksOrSiezes && !CanBeShrunkOrSiezed) return false;
                        }


                        if (IsImmuneToTileLayersForCollisions && Other.IsTileLayer) return false;
                        else if (Other.IsImmuneToTileLayersForCollisions && IsTileLayer) return false;
                        else if (IsImmuneToMonstersForCollisions && Other.MonsterCollisionScale != MonsterCollisionScale.None) return false;
                        else if (Other.IsImmuneToMonstersForCollisions && MonsterCollisionScale != MonsterCollisionScale.None) return false;
                        else if (IsImmuneToCharactersForCollisions && Other.IsCharacterForCollisions) return false;
                        else if (Other.IsImmuneToCharactersForCollisions && IsCharacterForCollisions) return false;
                        else {

                            // The extra immunity to characters and monsters applies only in
                            // WithWorldFlexible mode.
                            if (CollisionType == CollisionType.WithWorldFlexible) {
                                if (IsImmuneToCharactersAndMonstersDuringWithWorldFlexible && Other.IsCharacterOrMonsterForCollisions) return false;
                                if (Other.IsImmuneToCharactersAndMonstersDuringWithWorldFlexible && IsCharacterOrMonsterForCollisions) return false;
                            }


                            // Ground that is conditional on side type needs a Normal or None side.
                            // With any other side, the pair can still collide through the
                            // unconditional CollidesWithGround check.
                            if ((IsGround && Other.CollidesWithGroundIfSideTypeNormalOrNone) || (Other.IsGround && CollidesWithGroundIfSideTypeNormalOrNone)) {
                                if (SideType == DisplaySideType.Normal || SideType == DisplaySideType.None) return true;
                            }
                            if ((IsGround && Other.CollidesWithGround) || (Other.IsGround && CollidesWithGround)) return true;
                            else if ((IsFloor && Other.CollidesWithFloor) || (Other.IsFloor && CollidesWithFloor)) return true;
                            else if ((WaterType == WaterType.AcidWater && Other.CollidesWithAcidWater) || (Other.WaterType == WaterType.AcidWater && CollidesWithAcidWater)) return true;
                            else if ((WaterType == WaterType.Lava && Other.CollidesWithLava) || (Other.WaterType == WaterType.Lava && CollidesWithLava)) return true;
                            else {


                                // Non-acid water is recognised from the other object's layer
                                // function, and only this profile's CollidesWithNonAcidWater is
                                // consulted.
                                if (OtherLayerFunction == TileLayerFunction.CenterWater) {
                                    if (Other.WaterType != WaterType.AcidWater && CollidesWithNonAcidWater) return true;
                                }

                                // This parameter receives the falling-from-above flag, so
                                // tile-layer top-solid matches are found only in the forward
                                // direction.
                                if (IsAbleToCheckTopSolidCollisions) {
                                    if ((IsTileLayer && IsTopSolidOnly && Other.CanCollideWithTopSolid)
                                        || (Other.IsTileLayer && Other.IsTopSolidOnly && CanCollideWithTopSolid))
                                        return true;
                                }

                                if (CollisionType == CollisionType.WithWorldNoOverlap) {
                                    if ((IsTopSolidOnly && Other.CollidesWithTopSolidDuringWorldSeedingOnly) || (Other.IsTopSolidOnly && CollidesWithTopSolidDuringWorldSeedingOnly))
                                        return true;
                                }

                                // A profile that cannot be placed on non-ground locations collides
                                // with anything that cannot be stood upon. This check is made only
                                // from this side within one call.
                                if (!IsAbleToBePlacedOnNonGroundLocations) {
                                    if (Other.CannotBeStoodUpon) return true;
                                }


                                // The final fallback: two entities collide, and any other pair
                                // that reached this point does not.
                                if (IsEntityForCollisions && Other.IsEntityForCollisions) return true;
                                else return false;
                            }



                        }

                    }

                }

            }




        }
    }
}
