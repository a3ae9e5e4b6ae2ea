/*
 * Decides how a game entity touches other entities: broad-phase overlap tests,
 * falling-onto-platform checks, whether a collision counts, and what follows from a hit (pierce,
 * melee, explosion, weakspot and knockback angle). It also applies location corrections from the
 * network, either at once or through a smoothing queue. The hit methods share one order: they run
 * the cheap rejections first, then record the melee or pierce, then check invincibility, and only
 * then build a QueuedAbilityUse and hand it to CurrentChunk. They fill that use with the results
 * of GetAffectedWeakspotFromCollisionWith and CalculateKnockbackAngle. The collision rectangle and
 * intersection helpers at the end sit under IsValidToCollideWithOtherEntity-style callers, and the
 * coarse GetIsThereAnyChance tests gate the exact rectangle math.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;


// ---------------------------------------------
//
// -----------------------
//
// ----------------------------------
//
// --------------------------------
//
// =================================================
//
// THIS FILE IS SHARED BETWEEN THE CLIENT AND SERVER
//
// =================================================
//
// --------------------------------
//
// ----------------------------------
//
// -----------------------
//
// ---------------------------------------------
//



public partial class GameEntity
{
	#region Hot paths
	// -----------------------------------------
	// Network-Related...called sometimes -----
	// -----------------------------------------
	public void AcceptLocationCorrectionFromNetwork( double LocationCorrectionX, double LocationCorrectionY )
	{
		// Snaps straight to the corrected position with no collision or validity checks of any
		// kind.
		ActuallySetLocation( LocationCorrectionX, LocationCorrectionY ); //NOTE: we don't want to do any checks here because the server totally outranks us

		// PriorLocation is set to the new spot so the correction does not count as travel between
		// two points. CalculateIsThisFallingFromAboveTile reads PriorLocation when the proposed
		// point equals the current one.
		if ( ActorInstanceSubData != null )
			ActorInstanceSubData.PriorLocation = this.currentLocation;

		// The neighbour grid must be rebuilt after the direct set, or spatial queries would still
		// find the entity in its old cell.
		RefreshSpatialPartitioning(); //but obviously we do want to have our grid neighbor stack right
	}
	#endregion



	#region Owner, Allegiance, creator, etc

	// ---------------------------------------
	// Networking-related - called sometimes -
	// ---------------------------------------
	public PlayerAccount GetAssociatedPlayerAccount()
	{
		// Linear scan over every account in the world, matching on PrimaryKeyID rather than
		// reference, so a different object with the same key still matches. The first match wins.
		PlayerAccount playerAccount;
		for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
		{
			playerAccount = World.Instance.AllPlayerAccounts[i];
			if ( playerAccount.CurrentlyControlledEntity != null && playerAccount.CurrentlyControlledEntity.PrimaryKeyID == this.PrimaryKeyID ) return playerAccount;
		}

		// No account controls this entity, which covers simple entities and NPCs.
		return null;
	}
	#endregion owner

	#region Basic accessors

	// ---------------------------------------
	// Used heavily, must be highly efficient -
	// ---------------------------------------
	public ActorFacingDirection GetFacing() { if ( this.ActorInstanceSubData == null ) return ActorFacingDirection.Length; else return this.ActorInstanceSubData.Facing; }
	#endregion

	#region hit calcs
	// ----------------------------
	// Used heavily in hot paths --
	// ----------------------------
	public bool CalculateIsThisFallingFromAboveTile( ZenmevelPoint ProposedLocation, int OtherY )
	{
		// Unpacks the point and forwards to the int overload.
		return CalculateIsThisFallingFromAboveTile( ProposedLocation.X, ProposedLocation.Y, OtherY );
	}

	// ----------------------------
	// Used heavily in hot paths --
	// ----------------------------
	public bool CalculateIsThisFallingFromAboveTile( int ProposedX, int ProposedY, int OtherY )
	{
		// Entities that ignore top-solid rules always count as falling onto the tile, so they land
		// on every platform.
		if ( this.TypeData.CollisionProfile.IgnoresAllTopSolidConstraints ) return true;

		// Returns false for non-actors, for fliers, and while the vertical movement rate is
		// negative, since the check only applies to a non-flying actor that is not rising.
		if ( this.ActorInstanceSubData == null || this.TypeData.ActorSubData == null || this.GetEffectiveCanFly( false ) || this.ActorInstanceSubData.CurrentMovementRateY < 0f ) return false; //don't do anything for simple entities

		int ThisY, LastY;
		// When the proposed point is the current one, the step measured is the last tick's move
		// from PriorLocation. Otherwise it is the move from the current location to the proposed
		// one.
		if ( ProposedX == this.CurrentLocation.X && ProposedY == this.CurrentLocation.Y )
		{
			ThisY = this.CurrentLocation.Y;
			LastY = this.ActorInstanceSubData.PriorLocation.Y;
		}
		else
		{
			ThisY = ProposedY;
			LastY = this.CurrentLocation.Y;
		}

		// The step counts as falling onto the tile only if it crosses OtherY: LastY must be at or
		// before it and ThisY at or past it. For example, LastY 95, ThisY 102 and OtherY 100 gives
		// true, while LastY 101 gives false because the entity was already past the edge.
		if ( ThisY < OtherY ) return false;
		if ( LastY > OtherY ) return false;

		return true;
	}

	// ----------------------------
	// Used heavily in hot paths --
	// ----------------------------
	public bool CalculateIsThisFallingFromAboveEntity( ZenmevelPoint ProposedLocation, GameEntity OtherEntity )
	{
		// Unpacks the point and forwards to the int overload.
		return CalculateIsThisFallingFromAboveEntity( ProposedLocation.X, ProposedLocation.Y, OtherEntity );
	}

	// ----------------------------
	// Used heavily in hot paths --
	// ----------------------------
	public bool CalculateIsThisFallingFromAboveEntity( int ProposedX, int ProposedY, GameEntity OtherEntity )
	{
		// A missing other entity never counts as a landing surface.
		if ( OtherEntity == null ) return false;
		if ( this.TypeData.CollisionProfile.IgnoresAllTopSolidConstraints ) return true;
		// When the other entity is fully solid and not top-solid-only, the method returns true, so
		// only top-solid entities get the positional test below.
		if ( !OtherEntity.TypeData.CollisionProfile.IsTopSolidOnly ) return true;

		// Same rejection as the tile version: non-actors, fliers and rising actors are never
		// falling.
		if ( this.ActorInstanceSubData == null || this.TypeData.ActorSubData == null || this.GetEffectiveCanFly( false ) || this.ActorInstanceSubData.CurrentMovementRateY < 0f ) return false; //don't do anything for simple entities

		// The other entity spans Y from its location minus its effective height up to its location
		// Y.
		int OtherHeight = OtherEntity.GetEffectiveCollisionWithActorHeight();
		int OtherTop = OtherEntity.CurrentLocation.Y;
		int OtherBottom = OtherEntity.CurrentLocation.Y - OtherHeight;

		// The proposed Y must lie inside that span, ends included. For example, the other entity
		// at Y 500 with height 40 spans 460 to 500, so a proposed Y of 480 returns true and 505
		// returns false.
		if ( ProposedY >= OtherBottom && ProposedY <= OtherTop )
			return true;

		return false;
	}
	#endregion hit calcs
	#region hit effects

	/// <summary>
	/// Convenience overload that uses this entity's current attack stance.
	/// </summary>
	public bool IsValidToCollideWithOtherEntity( GameEntity OtherEntity, ZenmevelPoint ProposedLocation, bool CanBeFallingFromAbove, CollisionType CollisionType, CollisionFlags CollisionFlags, ref int LowestTopSolidY )
	{
		return IsValidToCollideWithOtherEntity( OtherEntity, ProposedLocation, this.GetAttackStance(), CanBeFallingFromAbove, CollisionType, CollisionFlags, ref LowestTopSolidY );
	}

	// -------------------------
	// Hot paths - called a lot -
	// -------------------------
	public bool IsValidToCollideWithOtherEntity( GameEntity OtherEntity, ZenmevelPoint ProposedLocation, AttackStance ThisAttackStance, bool CanBeFallingFromAbove, CollisionType CollisionType, CollisionFlags CollisionFlags, ref int LowestTopSolidY )
	{
		// Each side is checked with a different absentee type: one for this entity passing through
		// things, one for the other entity blocking things.
		if ( this.GetIsConsideredAbsentFromChunk( AbsenteeType.CollisionsWhereIShouldNotGoThroughSolidWallsAndStuff ) || OtherEntity.GetIsConsideredAbsentFromChunk( AbsenteeType.CollisionsWhereOtherEntitiesShouldNotBeBlockedByMe ) ) return false;

		// A scale of zero or less, or a non-negative seconds-since-death on either side, rules the
		// collision out before any profile work.
		if ( this.CurrentScaleSim <= 0f || OtherEntity.CurrentScaleSim <= 0f ) return false;
		if ( this.SecondsSinceDeathByProcessedByServer >= 0f || OtherEntity.SecondsSinceDeathByProcessedByServer >= 0f ) return false;

		// Falling is only computed when the caller allows it, which skips the entity-falling test
		// otherwise.
		bool falling = CanBeFallingFromAbove && CalculateIsThisFallingFromAboveEntity( ProposedLocation, OtherEntity );

		bool thisMovingUp = this.ActorInstanceSubData != null && this.ActorInstanceSubData.CurrentMovementRateY < 0f;
		
		// The larger of the two player collision types is passed on, going by enum value order, so
		// the more significant party decides.
		PlayerCollisionType myPlayerType = this.CalculatePlayerCollisionType();
		PlayerCollisionType otherPlayerType = OtherEntity.CalculatePlayerCollisionType();
		PlayerCollisionType bestPlayerType = myPlayerType > otherPlayerType ? myPlayerType : otherPlayerType;

		//collision profile checks
		if ( !this.TypeData.CollidesWith( OtherEntity.TypeData, this.EffectiveEntityCollisionDepth, OtherEntity.EffectiveEntityCollisionDepth, falling, thisMovingUp, CollisionType, CollisionFlags, bestPlayerType ) )
			return false;

		//don't allow entities to collide with themselves or their creators
		if ( OtherEntity == this ) return false;
		// The creator exemption is checked in both directions, each governed by its own type's
		// CanCollideWithCreator flag.
		if ( !this.TypeData.CanCollideWithCreator && OtherEntity.PrimaryKeyID == this.CreatedByEntityWithID )
			return false;
		if ( !OtherEntity.TypeData.CanCollideWithCreator && this.PrimaryKeyID == OtherEntity.CreatedByEntityWithID )
			return false;

		//child parent relationships
		if (this.ParentEntity != null && this.ParentEntity.PrimaryKeyID == OtherEntity.PrimaryKeyID ) return false;
		// A child and its parent never collide, whichever side is the child.
		if (OtherEntity.ParentEntity != null && OtherEntity.ParentEntity.PrimaryKeyID == this.PrimaryKeyID ) return false;

		// When the caller asks for it, entities whose movement this process may be replaying are
		// skipped.
		if ( (CollisionFlags & CollisionFlags.IgnoreEntitiesThatAreHavingTheirMovementPlayedBack ) == CollisionFlags.IgnoreEntitiesThatAreHavingTheirMovementPlayedBack )
		{
			if ( OtherEntity.GetRoleOfThisProcessInSimulatingThisEntity().GetMayPlayBackMovementUpdatesForThisEntity() )
				return false;
		}

		// Applies when either type disallows same-allegiance collisions. Two actors then pass
		// through each other if they share an attack stance, unless this entity's stance is
		// LovesEveryone.
		if ( !this.TypeData.CanCollideWithActorsOfTheSameAllegianceAsTheCreator || ! OtherEntity.TypeData.CanCollideWithActorsOfTheSameAllegianceAsTheCreator )
		{
		if ( OtherEntity.TypeData.Category == GameEntityCategory.Actor && this.TypeData.Category == GameEntityCategory.Actor && ThisAttackStance != AttackStance.LovesEveryone && OtherEntity.GetAttackStance() == ThisAttackStance ) return false; //our monsters won't collide with their spells or character
		if ( OtherEntity.TypeData.Category == GameEntityCategory.Actor && this.TypeData.Category == GameEntityCategory.Actor && ThisAttackStance != AttackStance.LovesEveryone && OtherEntity.GetAttackStance() == ThisAttackStance ) return false; //our characters won't collide with their spells or monsters 
		}

		// Landing on a top-solid entity lowers the shared LowestTopSolidY to one below that
		// entity's span start. For example, with an OtherBottom of 460 and LowestTopSolidY at 600,
		// it becomes 459. A later platform with a bottom of 470 does not change it.
		if ( falling && OtherEntity.TypeData.CollisionProfile.IsTopSolidOnly && this.TypeData.CollisionProfile.CanCollideWithTopSolid )
		{
			int OtherHeight = OtherEntity.GetEffectiveCollisionWithActorHeight();
			int OtherBottom = OtherEntity.CurrentLocation.Y - OtherHeight;
			if ( OtherBottom < LowestTopSolidY ) LowestTopSolidY = OtherBottom - 1;
		}

		// Actor-versus-actor collisions ignore projectiles that pierce or explode, unless their
		// type explicitly allows blocking.
		if ( CollisionType == CollisionType.WithActor )
		{
			if ( OtherEntity.TypeData.ActorSubData != null && !OtherEntity.TypeData.ActorSubData.AllowCollisionsWithEntityEvenIfExplosiveOrPiercing )
			{
				//projectiles pierce or explode, so they don't block actors
				if ( OtherEntity.TypeData.ActorSubData.PiercesOnCollision || OtherEntity.TypeData.ActorSubData.ExplodesOnCollision )
					return false;
			}
		}

		// Top-solid entities block only while TargetMovementDeltaY is not positive.
		if ( OtherEntity.TypeData.CollisionProfile.IsTopSolidOnly && this.TypeData.CollisionProfile.CanCollideWithTopSolid )
		{
			//moving upward passes through top-solid entities
			if ( this.ActorInstanceSubData != null && this.ActorInstanceSubData.TargetMovementDeltaY > 0f )
			{
				// This is a side effect inside a validity check: the falling start point is reset
				// to the current Y whenever a top-solid collision is refused this way.
				this.ActorInstanceSubData.PointHasBeenFallingSince = this.CurrentLocation.Y;
				return false;
			}
		}

		//tada!
		return true;
	}




	// ----------------------------
	// Used heavily in hot paths --
	// ----------------------------
	public void TryToPierceOtherEntity( GameEntity OtherEntity )
	{
		// Only full actors that are inside a chunk can apply abilities, because the chunk owns the
		// ability queue.
		if ( this.ActorInstanceSubData == null || CurrentChunk == null )
			return; //only check for the real true entities.  Simple? No collisions, no killing, etcs

		// Types with no pierce ability do nothing on contact.
		if ( this.TypeData.ActorSubData.AbilityToApplyOnPierce == null )
			return;

		if ( !this.GetCanMeleeOrPierceOtherEntity( OtherEntity ) ) return;

		if ( OtherEntity == this ) return; //don't do pvp with yourself
		// The target is skipped if it is flagged for removal or has no stamina left.
		if ( OtherEntity.DoNotSetDirectly_ToBeRemovedNow || OtherEntity.CurrentStamina <= 0f ) return; //skip invalid, removed entities
		if ( OtherEntity.GetIsConsideredAbsentFromChunk( AbsenteeType.NewAbilityUse ) || this.GetIsConsideredAbsentFromChunk( AbsenteeType.NewAbilityUse ) ) return;
		if ( this.GetIsOtherEntityImmuneToFriendlyFireFromMe( OtherEntity ) ) return;
		// The pierce ability's cooldown is checked against this entity before anything is logged.
		if ( this.GetIsStillOnCooldown( this.TypeData.ActorSubData.AbilityToApplyOnPierce.TypeData ) ) return;
		// The hit is logged with a fixed 1 second before the invincibility check, so an invincible
		// target is still recorded as touched.
		LogMeleeOrPierceAgainstOtherEntity( OtherEntity, 1f );

		if ( OtherEntity.ActorInstanceSubData != null && OtherEntity.ActorInstanceSubData.IsInvincibleThisFrame ) return;

		// The queued use carries the weakspot index and, in FloatMagnitude, the knockback angle in
		// radians.
		QueuedAbilityUse use = QueuedAbilityUse.Create( this, OtherEntity, this.TypeData.ActorSubData.AbilityToApplyOnPierce );
		use.AffectedWeakspotIndex = GetAffectedWeakspotFromCollisionWith( OtherEntity );
		use.FloatMagnitude = CalculateKnockbackAngle( OtherEntity, this.TypeData.ActorSubData.AbilityToApplyOnPierce.TypeData );
		CurrentChunk.QueueAbilityUse( use );
	}

	// ----------------------------
	// Used heavily in hot paths --
	// ----------------------------
	public void TryToMeleeOtherEntity( GameEntity OtherEntity )
	{
		// Requires a full actor in a chunk with a current AI behaviour that has a melee attack
		// other than None.
		if ( this.ActorInstanceSubData == null || CurrentChunk == null || this.ActorInstanceSubData.aiCurrentBehavior == null
			|| this.ActorInstanceSubData.aiCurrentBehavior.MeleeAttack == null
			|| this.ActorInstanceSubData.aiCurrentBehavior.MeleeAttack.RawType == AbilityType.None )
			return; //only check for the real true entities.  Simple? No collisions, no killing, etcs

		// Unless the attack is exempt, this process must be allowed to request ability uses that
		// target the other entity.
		if ( !this.ActorInstanceSubData.aiCurrentBehavior.MeleeAttack.DoesNotRequireTargetingPermissionNetworkingPurposes && !OtherEntity.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesTargetingThisEntity() ) return;
		if ( !this.GetCanMeleeOrPierceOtherEntity( OtherEntity ) ) return;

		if ( OtherEntity == this ) return; //don't do pvp with yourself
		if ( OtherEntity.DoNotSetDirectly_ToBeRemovedNow || OtherEntity.CurrentStamina <= 0f ) return; //skip invalid, removed entities
		if ( OtherEntity.GetIsConsideredAbsentFromChunk( AbsenteeType.NewAbilityUse ) || this.GetIsConsideredAbsentFromChunk( AbsenteeType.NewAbilityUse ) ) return;
		if ( this.GetIsOtherEntityImmuneToFriendlyFireFromMe( OtherEntity ) ) return;
		// Types that cannot melee spells skip targets whose collision profile marks them as spell
		// actors.
		if (!this.TypeData.ActorSubData.CanUseMeleeAgainstSpells)
		{
			if (OtherEntity.TypeData.CollisionProfile.IsSpellActorForCollisions) return;

		}
		// Targets that explode on collision are never meleed.
		if ( OtherEntity.TypeData.ActorSubData != null && OtherEntity.TypeData.ActorSubData.ExplodesOnCollision ) return;

		// Uses the type's static stance, not GetAttackStance(). Monster-team and player-team
		// attackers skip their own team, a LovesEveryone attacker never melees, and HatesEveryone
		// attacks every stance.
		switch ( this.TypeData.CollisionProfile.AttackStance )
		{
			case AttackStance.IAmOnTheMonsterTeam:
				if ( OtherEntity.TypeData.CollisionProfile.AttackStance == AttackStance.IAmOnTheMonsterTeam )
					return;
				break;
			case AttackStance.IAmOnThePlayerTeam:
				if ( OtherEntity.TypeData.CollisionProfile.AttackStance == AttackStance.IAmOnThePlayerTeam )
					return;
				break;
			case AttackStance.LovesEveryone:
				return;
			case AttackStance.HatesEveryone:
				//nothing is ignored here
				break;
		}

		// No attacker melees a LovesEveryone target.
		if ( OtherEntity.TypeData.CollisionProfile.AttackStance == AttackStance.LovesEveryone )
			return;


		// Looks up the ability type data by the raw enum value of the behaviour's melee attack.
		AbilityTypeData data = AbilityTypeData.Lookup[(int)this.ActorInstanceSubData.aiCurrentBehavior.MeleeAttack.RawType];

		if (this.GetIsStillOnCooldown( data )) return;
		// The logged duration is the longest effective cooldown, with a floor of 0.5 seconds. For
		// example, cooldowns of 0.3 and 1.2 give 1.2, and cooldowns all below 0.5 give 0.5.
		float longestCD = .5f;//go with something to prevent getting hit by a bunch of things at the same time
		if (data.Cooldowns != null)
		{
			AbilityTypeCooldownEntry entry;
			for ( int j = 0; j < data.Cooldowns.Length; j++ )
			{
				entry = data.Cooldowns[j];
				if ( entry.GetEffectiveCooldownFor( this, data ) > longestCD ) longestCD = entry.GetEffectiveCooldownFor( this, data );
			}
		}
		// Logging comes before the invincibility check, as in the pierce path.
		LogMeleeOrPierceAgainstOtherEntity( OtherEntity, longestCD );

		if ( OtherEntity.ActorInstanceSubData != null && OtherEntity.ActorInstanceSubData.IsInvincibleThisFrame ) return;

		// A fresh Ability is created per hit from the raw melee type.
		QueuedAbilityUse use = QueuedAbilityUse.Create( this, OtherEntity, Ability.Create(this.ActorInstanceSubData.aiCurrentBehavior.MeleeAttack.RawType) );
		use.AffectedWeakspotIndex = GetAffectedWeakspotFromCollisionWith( OtherEntity );
		use.FloatMagnitude = CalculateKnockbackAngle( OtherEntity, data );
		CurrentChunk.QueueAbilityUse( use );

		// After a hit, the turn timers restart so the attacker turns poorly for the type's
		// configured time.
		this.ActorInstanceSubData.SecondsDuringCurrentMaximumAngularTurn = 0;
		this.ActorInstanceSubData.SecondsRemainingForPoorAngularTurn = this.TypeData.ActorSubData.SecondsRemainingForPoorAngularTurnAfterHit;
	}

	// ----------------------------
	// Used heavily in hot paths --
	// ----------------------------
	public void TryToExplodeAgainstOtherEntity( GameEntity OtherEntity )
	{
		// Only full actors inside a chunk can queue the explosion ability.
		if ( this.ActorInstanceSubData == null || CurrentChunk == null )
			return; //only check for the real true entities.  Simple? No collisions, no killing, etcs

		if ( this.TypeData.ActorSubData.AbilityToApplyOnExplosion == null )
			return;

		// Same targeting-permission gate as melee, taken from the explosion ability's type data.
		if ( !this.TypeData.ActorSubData.AbilityToApplyOnExplosion.TypeData.DoesNotRequireTargetingPermissionNetworkingPurposes && !OtherEntity.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesTargetingThisEntity() ) return;

		if ( !this.GetCanMeleeOrPierceOtherEntity( OtherEntity ) ) return;

		if ( OtherEntity == this ) return; //don't do pvp with yourself
		if ( OtherEntity.DoNotSetDirectly_ToBeRemovedNow || OtherEntity.CurrentStamina <= 0f ) return; //skip invalid, removed entities
		if ( OtherEntity.GetIsConsideredAbsentFromChunk( AbsenteeType.NewAbilityUse ) || this.GetIsConsideredAbsentFromChunk( AbsenteeType.NewAbilityUse ) ) return;
		// Invincibility only stops the explosion here when the target type can be an NPC, and it
		// is checked before logging, unlike pierce and melee.
		if ( OtherEntity.ActorInstanceSubData != null && OtherEntity.ActorInstanceSubData.IsInvincibleThisFrame && OtherEntity.TypeData.ActorSubData != null && OtherEntity.TypeData.ActorSubData.GetCanBeNPC( false,false ) ) return;
		if ( this.GetIsStillOnCooldown( this.TypeData.ActorSubData.AbilityToApplyOnExplosion.TypeData ) ) return;
		// Friendly-fire immunity does not cancel the explosion. It drops the target, so the
		// ability is still queued with no target, a weakspot of -1 and a knockback angle of 0.
		if ( this.GetIsOtherEntityImmuneToFriendlyFireFromMe( OtherEntity ) ) OtherEntity = null;

		LogMeleeOrPierceAgainstOtherEntity( OtherEntity, 1f );

		QueuedAbilityUse use = QueuedAbilityUse.Create( this, OtherEntity, this.TypeData.ActorSubData.AbilityToApplyOnExplosion );
		use.AffectedWeakspotIndex = GetAffectedWeakspotFromCollisionWith( OtherEntity );
		use.FloatMagnitude = CalculateKnockbackAngle( OtherEntity, this.TypeData.ActorSubData.AbilityToApplyOnExplosion.TypeData );
		CurrentChunk.QueueAbilityUse( use );
	}
	#endregion hit effects


	#region hit weakspot calcs

	// ----------------------------
	// Used heavily in hot paths --
	// ----------------------------
	//NOTE: This results in a bit more computation than really needed, because it still does the intersection rect calc
	//while this isn't really necessary if we are just checking areas.
	private int GetAffectedWeakspotFromCollisionWith( GameEntity OtherEntity )
	{
		// With no target there is no weakspot, and -1 means none was found.
		if ( OtherEntity == null ) return -1;

		#region fast path - simple hitboxes
		// Only actors with at least one weakspot are examined, and every other case returns -1.
		if ( OtherEntity.TypeData.Category == GameEntityCategory.Actor && OtherEntity.TypeData.ActorSubData.Weakspots.Count > 0 )
		{
			// Both rectangles use the WithActor type and the spell flavor, whatever the actual
			// entity kinds are.
			ZenmevelRectangle ThisEntityCollisionRectangle = this.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell );
			int ThisArea = ThisEntityCollisionRectangle.Width * ThisEntityCollisionRectangle.Height;
			ZenmevelRectangle OtherEntityCollisionRectangle = OtherEntity.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell );
			ZenmevelRectangle OriginalIntersection = ThisEntityCollisionRectangle.GetIntersectionWith( OtherEntityCollisionRectangle );
			int OriginalArea = OriginalIntersection.Width * OriginalIntersection.Height;
			// Half of the full attacker-and-target overlap, by integer shift. For example, an
			// overlap of 200 gives 100.
			int HalfArea = OriginalArea >> 1;

			// ReSharper disable once ForCanBeConvertedToForeach
			for ( int i = 0; i < OtherEntity.TypeData.ActorSubData.Weakspots.Count; i++ )
			{
				// Weakspots are tested in list order, and the first qualifying one is returned.
				Weakspot Weakspot = OtherEntity.TypeData.ActorSubData.Weakspots[i];
				ZenmevelRectangle AdjustedBoundaries = Weakspot.GetEffectiveRectangle( OtherEntity );

				// A non-aggressive weakspot smaller in area than the attacker's whole rectangle is
				// skipped outright.
				if ( !Weakspot.TypeData.IsAggressivelyCollided )
				{
					int SubArea = AdjustedBoundaries.Width * AdjustedBoundaries.Height;
					if ( ThisArea > SubArea ) continue;
				}

				// An aggressive weakspot needs any overlap with the attacker. Any other weakspot
				// needs more than half of the full overlap. For example, a 12x10 overlap of 120
				// against a half of 100 qualifies.
				ZenmevelRectangle SubIntersection = ThisEntityCollisionRectangle.GetIntersectionWith( AdjustedBoundaries );
				int SubArea2 = SubIntersection.Width * SubIntersection.Height;
				if ((Weakspot.TypeData.IsAggressivelyCollided && SubArea2 > 0) || SubArea2 > HalfArea)
				{
					//yes, there's a collision here.  Record which one we found
					return i;
				}
			}
		}
		#endregion

		#region slow path - rectangular hitboxes 
		else
		{
			// Types that are not actors, or actors without weakspots, never report a weakspot.
			return -1;
		}
		#endregion

		// Reached when no weakspot qualified.
		return -1;
	}
	#endregion

	#region knockback calcs
	/// <summary>
	/// Returns the angle in radians from this entity's reference point to the target's aim point,
	/// and it ends up in QueuedAbilityUse.FloatMagnitude.
	/// </summary>
	public float CalculateKnockbackAngle( GameEntity TargetEntity, AbilityTypeData AbilityTypeData)
	{
		// With no target the angle is 0, which the explosion path relies on when it drops a
		// friendly target.
		if ( TargetEntity == null ) return 0;

		// The aim point starts at the target's centre of mass.
		ZenmevelPoint TargetPoint = TargetEntity.CalculateCenterOfMass( 0 );

		//flying monsters need no more help in not being hit, for gameplay reasons, and we also need to let spells hit their owners
		//so in that outstanding case, don't try to buff up the knockback
		if ( !TargetEntity.GetEffectiveCanFly( true ) && 
			TargetEntity.CalculateIsAboveGroundWhereShouldNotShowFalling() && AbilityTypeData.KnockbackHeightOffsetMultiplier != 1f && this.TypeData.ActorSubData.MonsterScale != MonsterScale.None) TargetPoint.Y = this.CurrentLocation.Y - Mathf.RoundToInt( this.GetEffectiveCollisionWithActorHeight() * AbilityTypeData.KnockbackHeightOffsetMultiplier );

		// Spell actors measure from the first point they were simulated at this session, not from
		// where they are now.
		ZenmevelPoint MyPoint = this.CurrentLocation;
		if ( this.TypeData.CollisionProfile.IsSpellActorForCollisions ) MyPoint = this.ActorInstanceSubData.FirstSimmedPointThisSession;

		//We could do a line trace....but for now, we're going with the center of mass for the knockback calculations
		//if it's important, we could always store the Location where the last collision occurred and use that instead...

		double angle = Mat.AngleBetweenPointsRadiansDouble( MyPoint.X, MyPoint.Y, TargetPoint.X, TargetPoint.Y );

		return (float)angle;
	}
	#endregion hit weakspot calcs
	#region smooth network updates

	/// <summary>
	/// Large jumps are applied at once, while small corrections are queued so the actor can ease
	/// toward them over AmountOfTimeTaken.
	/// </summary>
	public void BeginSmoothUpdateToLocationCorrectionFromNetwork( int LocationCorrectionX, int LocationCorrectionY, int TargetYDirection, float AmountOfTimeTaken )
	{
		if ( this.ActorInstanceSubData == null )
		{
			// Only actors have a smoothing queue, so anything else is reported to the developer
			// and ignored.
			ZenmevelDebugging.TellTheDeveloper( "Tried to call BeginSmoothUpdateToLocationCorrectionFromNetwork on " + TypeData.Type + "!" );
			return;
		}

		//NOTE: there are some racing concerns here, but they're pretty recoverable;
		//might just want to change the below to discard too much of an update even with a queueing mechanism
		int dx = LocationCorrectionX - this.currentLocation.X;
		int dy = LocationCorrectionY - this.currentLocation.Y;
		// Beyond 2000 units on either axis the correction snaps immediately. For example, a
		// current X of 100 and a correction of 2500 give dx 2400, which snaps.
		if ( System.Math.Abs( dx ) > 2000 || System.Math.Abs( dy ) > 2000 ) //NOTE: this really shouldn't be necessary, but it's here as a failsafe anyway
		{
			AcceptLocationCorrectionFromNetwork( LocationCorrectionX, LocationCorrectionY );
			// The snap path sets the vertical intent directly, since no queue entry will carry it.
			ActorInstanceSubData.TargetMovementDeltaY = TargetYDirection;
		}
		else
		{
			// The queue is created on first use.
			if ( this.ActorInstanceSubData.SmoothingQueue == null )
				this.ActorInstanceSubData.SmoothingQueue = new Queue<SmoothingQueueData>();
			// Each entry stores the target point, the Y direction, the start location at enqueue
			// time and the duration.
			this.ActorInstanceSubData.SmoothingQueue.Enqueue( SmoothingQueueData.Create( ZenmevelPoint.Create( LocationCorrectionX, LocationCorrectionY ), TargetYDirection, this.CurrentLocation, AmountOfTimeTaken ) );
		}
	}
	#endregion

	#region entity-data based collision calcs, mostly for the GUI


	#region hot path
	// -------------------------
	// Hot paths - called a lot -
	// -------------------------
	public bool GetIsThereAnyChanceOfIntersectionBetweenTheseEntities( GameEntity OtherEntity )
	{
		// Tests from the current location.
		return GetIsThereAnyChanceOfIntersectionBetweenTheseEntities( this.CurrentLocation, OtherEntity );
	}

	// ---------------------------------------
	// Used somewhat heavily in hot paths ----
	// ---------------------------------------
	public bool GetIsThereAnyChanceOfIntersectionBetweenTheseEntities( ZenmevelPoint ProposedLocation, GameEntity OtherEntity )
	{
		// Null or self never intersects.
		if ( OtherEntity == null || OtherEntity == this ) return false;

		ZenmevelPoint OtherEntityLocation = OtherEntity.CurrentLocation;

		// Coarse box test using base type sizes with a 10-unit margin, ignoring current scale. For
		// example, this Y of 300, a height of 50 and another Y of 200 give 240 > 200, which rules
		// out an overlap.
		if ( ProposedLocation.Y - this.TypeData.BaseCollisionWithActorHeight - 10 > OtherEntityLocation.Y ) return false;
		if ( OtherEntityLocation.Y - OtherEntity.TypeData.BaseCollisionWithActorHeight - 10 > ProposedLocation.Y ) return false;

		// Horizontal version of the same test, using half-widths on each side of the X
		// coordinates.
		if ( ProposedLocation.X - this.TypeData.BaseCollisionWithActorHalfWidth - 10 > OtherEntityLocation.X + OtherEntity.TypeData.BaseCollisionWithActorHalfWidth ) return false;
		if ( OtherEntityLocation.X - OtherEntity.TypeData.BaseCollisionWithActorHalfWidth - 10 > ProposedLocation.X + this.TypeData.BaseCollisionWithActorHalfWidth ) return false;

		return true;
	}

	// ---------------------------------------
	// Used somewhat heavily in hot paths ----
	// ---------------------------------------
	public bool GetIsThereAnyChanceOfIntersectionBetweenThisEntityAndAnotherEntityType( ZenmevelPoint OtherEntityLocation, GameEntityTypeData OtherEntityTypeData )
	{
		// An X of zero or less is treated as no location, which returns false.
		if ( OtherEntityTypeData == null || OtherEntityLocation.X <= 0 ) return false;

		ZenmevelPoint ThisEntityLocation = this.CurrentLocation;

		//using a bit of margin here, since if this fails, better to 'pass', and let the upper level
		//deal with checking further
		if ( ThisEntityLocation.Y - this.TypeData.BaseCollisionWithActorHeight - 10 > OtherEntityLocation.Y ) return false;
		// Same vertical and horizontal margin tests as above, but against a type at a given point
		// instead of a live entity.
		if ( OtherEntityLocation.Y - OtherEntityTypeData.BaseCollisionWithActorHeight - 10 > ThisEntityLocation.Y ) return false;

		if ( ThisEntityLocation.X - this.TypeData.BaseCollisionWithActorHalfWidth - 10 > OtherEntityLocation.X + OtherEntityTypeData.BaseCollisionWithActorHalfWidth ) return false;
		if ( OtherEntityLocation.X - OtherEntityTypeData.BaseCollisionWithActorHalfWidth - 10 > ThisEntityLocation.X + this.TypeData.BaseCollisionWithActorHalfWidth ) return false;

		return true;
	}

	// -------------------------
	// Hot paths - called a lot -
	// -------------------------
	public ZenmevelRectangle GetCollisionIntersectionWithEntity( CollisionType CollisionType, GameEntity Entity )
	{
		// Uses the current location and no extra buffer.
		return GetCollisionIntersectionWithEntity( this.CurrentLocation, CollisionType, 0, Entity );
	}

	// ---------------------------------------
	// Used somewhat heavily in hot paths ----
	// ---------------------------------------
	public ZenmevelRectangle GetCollisionIntersectionWithEntity( ZenmevelPoint ProposedLocation, CollisionType CollisionType, GameEntity Entity )
	{
		// Forwards with no extra buffer.
		return GetCollisionIntersectionWithEntity( ProposedLocation, CollisionType, 0, Entity );
	}

	// ---------------------------------------
	// Used somewhat heavily in hot paths ----
	// ---------------------------------------
	public ZenmevelRectangle GetCollisionIntersectionWithEntity( ZenmevelPoint ProposedLocation, CollisionType CollisionType, int ExtraBuffer, GameEntity OtherEntity )
	{
		// The cheap test fails first, and then the all-zeros rectangle means no overlap.
		if ( !GetIsThereAnyChanceOfIntersectionBetweenTheseEntities( ProposedLocation, OtherEntity ) ) return ZenmevelRectangle.AllZerosInstance;

		// Regular flavor is kept only when neither party is a spell actor and they are not both
		// characters or monsters. Either of those cases switches to the spell flavor.
		CollisionFlavor effectiveFlavor = CollisionFlavor.Regular;

		if ( OtherEntity.TypeData.CollisionProfile.IsSpellActorForCollisions || this.TypeData.CollisionProfile.IsSpellActorForCollisions )
			effectiveFlavor = CollisionFlavor.EitherPartyIsASpell;
		if ( OtherEntity.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions && this.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions )
			effectiveFlavor = CollisionFlavor.EitherPartyIsASpell;

		// This entity's rectangle is placed at the proposed point, the other's at its current
		// location, and both get the same buffer.
		return GetCollisionRectangle( ProposedLocation, CollisionType, effectiveFlavor, ExtraBuffer ).GetIntersectionWith( OtherEntity.GetCollisionRectangle( OtherEntity.CurrentLocation, CollisionType, effectiveFlavor, ExtraBuffer ) );
	}

	// -------------------------
	// Hot paths - called a lot -
	// -------------------------
	public ZenmevelRectangle GetCollisionRectangle( CollisionType CollisionType, CollisionFlavor CollisionFlavor )
	{
		// Builds the rectangle at the current location.
		return GetCollisionRectangle( CurrentLocation, CollisionType, CollisionFlavor );
	}

	// --------------------------
	// Hot-ish paths - called a lot
	// barring any sim limit bullets going nuts -
	// --------------------------
	public ZenmevelRectangle GetCollisionRectangle( ZenmevelPoint ProposedLocation, CollisionType CollisionType, CollisionFlavor CollisionFlavor )
	{
		// Scale and height-only scale both come from the live simulation values, so a shrunk
		// entity gets a smaller rectangle.
		return TypeData.GetCollisionRectangle( ProposedLocation.X, ProposedLocation.Y, CurrentScaleSim, CurrentHeightOnlyScaleSim, CollisionType, CollisionFlavor );
	}

	// --------------------------
	// Hot-ish paths - called a lot
	// barring any sim limit bullets going nuts -
	// --------------------------
	public ZenmevelRectangle GetCollisionRectangle( ZenmevelPoint ProposedLocation, CollisionType CollisionType, CollisionFlavor CollisionFlavor, int ExtraBuffer )
	{
		// Same as above, with ExtraBuffer passed through to the type data.
		return TypeData.GetCollisionRectangle( ProposedLocation.X, ProposedLocation.Y, CurrentScaleSim, CurrentHeightOnlyScaleSim, CollisionType, CollisionFlavor, ExtraBuffer );
	}
	#endregion
	#endregion entity-data based collision calcs, mostly for the GUI
}
