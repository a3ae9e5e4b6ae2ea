/*
 * Advances one game entity through a single simulation step, with every timer and rate scaled by
 * Game.Instance.GameDeltaTime. The step first handles a delayed appearance, an invalid chunk,
 * display timers and the scale animation, including the death shrink and removal. It then branches
 * three ways: entities pulled out of time are made invincible and request a return, actors out of
 * stamina request self-destruction, and all others run the full update. The full update covers
 * contact, pickups, hazards, conditions, homing, wind, jumping, movement, attachment, effects and
 * edge transitions. Much of the work is queued as ability uses on the current chunk rather than
 * applied in place, gated by the process mode and GetRoleOfThisProcessInSimulatingThisEntity.
 * Later stages read per-step state that earlier stages write in ActorInstanceSubData, such as
 * IsInvincibleThisFrame, Stance and the movement rates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lidgren.Network;
using UnityEngine;

public partial class GameEntity
{
	/// <summary>
	/// Called once per step for this entity. Several early returns end the step partway through.
	/// Only the final branch reaches CheckForNeedToUpdateClients.
	/// </summary>
	public void ProcessSimStep()
	{
		// This runs before any early return, so it also runs while the entity is still waiting to
		// appear or is shrinking away.
		this.UpdateResendThresholds();
		// Delayed appearance countdown. With 0.05 seconds left and a delta of 0.02, the value
		// becomes 0.03 and the whole step is skipped. Once it reaches zero or below, the step
		// carries on, and the block is not entered again because the timer stays non-positive.
		if (this.ActorInstanceSubData != null && this.ActorInstanceSubData.TimeLeftBeforeAppearing > 0f)
		{
			this.ActorInstanceSubData.TimeLeftBeforeAppearing -= Game.Instance.GameDeltaTime;
			if (this.ActorInstanceSubData.TimeLeftBeforeAppearing > 0f)
			{
				return;
			}
			// On the step the delay expires, the entity is placed at the anchor entity's location,
			// using actor collision.
			if (this.ActorInstanceSubData.EntityToAppearNextToWhenTimeLeftBeforeAppearingExpires != null)
			{
				this.SetCurrentLocation(this.ActorInstanceSubData.EntityToAppearNextToWhenTimeLeftBeforeAppearingExpires.CurrentLocation, CollisionType.WithActor, false);
			}
		}
		// Attached or child entities stay frozen, with no scale, movement or timers, while their
		// parent is still waiting to appear.
		if (this.parentEntity != null && this.parentEntity.ActorInstanceSubData != null && this.parentEntity.ActorInstanceSubData.TimeLeftBeforeAppearing > 0f)
		{
			return;
		}
		// A chunk with no metadata that is flagged invalid sends the locally controlled entity
		// back to the world map and shows a warning. The step then continues rather than
		// returning.
		if (this.CurrentChunk.Metadata == null && this.CurrentChunk.IsChunkIsInvalid && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this)
		{
			ZenmevelGUIManager.Instance.AddLocalMessage(Language.Current.GetValue("InvalidChunk"), ColorMath.LightRed);
			this.TryToUseChunkTransitionAbility(AbilityType.ExitToWorldMapChunk, null, -1, -1, false, false, true);
		}
		// Health bar display timer, clamped at zero. The shrink-removal path below waits for it to
		// reach zero, so the bar is seen before the entity disappears.
		if (this.RemainingTimeToShowHealthBarSim > 0f)
		{
			this.RemainingTimeToShowHealthBarSim -= Game.Instance.GameDeltaTime;
			if (this.RemainingTimeToShowHealthBarSim < 0f)
			{
				this.RemainingTimeToShowHealthBarSim = 0f;
			}
		}
		// The damaged-glyph display timer uses the same countdown and clamp pattern.
		if (this.PlayerCharacterInstanceSubData != null && this.PlayerCharacterInstanceSubData.RemainingTimeToShowGlyphAsDamaged > 0f)
		{
			this.PlayerCharacterInstanceSubData.RemainingTimeToShowGlyphAsDamaged -= Game.Instance.GameDeltaTime;
			if (this.PlayerCharacterInstanceSubData.RemainingTimeToShowGlyphAsDamaged < 0f)
			{
				this.PlayerCharacterInstanceSubData.RemainingTimeToShowGlyphAsDamaged = 0f;
			}
		}
		// Only the locally controlled player character in a chunk with rising lava gets this
		// warning text. On any other process or entity it is cleared every step.
		if (this.PlayerCharacterInstanceSubData != null && this.CurrentChunk != null && this.CurrentChunk.RisingLavaHeight > 0f && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this)
		{
			// Distance from the entity to the lava surface: chunk height minus lava height minus
			// Y, divided by 54 and formatted with at most one decimal. For example, height 1000,
			// lava 200 and Y 260 give 540 / 54 = 10, shown as "10" with the metres abbreviation
			// and a colour tag prefix.
			this.WarningText = "[#ff2626]" + ((float)(this.CurrentChunk.CurrentHeightInPixels - this.CurrentChunk.RisingLavaHeight - this.CurrentLocation.Y) / 54f).ToString("#,##0.#") + Language.MetersAbbrev;
		}
		else
		{
			this.WarningText = null;
		}
		// Exactly one scale rule applies per step, in this priority: follow the parent, play the
		// death effect, fade an excluded pickup, ease toward the AI behaviour's target scale, or
		// grow toward the effective maximum.
		if (this.parentEntity != null && (this.TypeData.IgnoresDamageBecauseParentTakesIt || this.parentEntity.ToBeRemovedAfterShrinks || this.parentEntity.CurrentScaleSim < this.parentEntity.GetEffectiveMaxScaleSim()))
		{
			// A child copies its parent's scale while it lets the parent take its damage, or while
			// the parent is shrinking away or still below its own maximum scale.
			this.CurrentScaleSim = this.parentEntity.CurrentScaleSim;
		}
		else if (this.ToBeRemovedAfterShrinks || this.DoPreemptiveFadeoutDueToDetectedDeath || this.DoPreemptiveStopSimAndRenderDueToDetectedDeath || this.SecondsSinceDeathByProcessedByServer >= 0f)
		{
			// The death branch runs when removal is pending, a death has been detected locally, or
			// the server has reported a death (its seconds-since-death value is at least zero).
			// Death effects other than the two handled cases leave the scale unchanged and fall
			// through.
			switch (this.TypeData.DeathEffect)
			{
			case DeathEffect.Shrink:
				// Shrink proceeds at 4 scale units per second, so a scale of 1 reaches 0 in 0.25
				// seconds. Every path of this case returns, so a shrinking entity skips the rest
				// of the step.
				if (this.CurrentScaleSim > 0f)
				{
					this.CurrentScaleSim -= 4f * Game.Instance.GameDeltaTime;
				}
				if (this.CurrentScaleSim <= 0f)
				{
					this.CurrentScaleSim = 0f;
					// Removal waits until the shrink is complete and the health bar timer has run
					// out. The three flags are cleared first so this branch does not fire again.
					// Removal goes through CurrentRemovalData when one is set, and otherwise
					// through the direct removal call.
					if (this.ToBeRemovedAfterShrinks && this.RemainingTimeToShowHealthBarSim <= 0f)
					{
						this.ToBeRemovedAfterShrinks = false;
						this.DoPreemptiveFadeoutDueToDetectedDeath = false;
						this.DoPreemptiveStopSimAndRenderDueToDetectedDeath = false;
						if (this.CurrentRemovalData != null)
						{
							this.CurrentRemovalData.ProcessRemovalNow(this);
							return;
						}
						this.DoNotDirectlyCall_SetToBeRemovedNow(true);
						return;
					}
				}
				return;
			case DeathEffect.DieImmediately:
				// Immediate death clears the same flags and removes at once. Unlike Shrink, this
				// case breaks rather than returns, so the step continues below.
				this.ToBeRemovedAfterShrinks = false;
				this.DoPreemptiveFadeoutDueToDetectedDeath = false;
				this.DoPreemptiveStopSimAndRenderDueToDetectedDeath = false;
				if (this.CurrentRemovalData != null)
				{
					this.CurrentRemovalData.ProcessRemovalNow(this);
				}
				else
				{
					this.DoNotDirectlyCall_SetToBeRemovedNow(true);
				}
				break;
			}
		}
		else if (this.ActorInstanceSubData != null && this.TypeData.ActorSubData.UsesEitherWhitelistOrBlacklistForPickup && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.RunStatus > RunStatus.GameStart && this.GetIsPlayerIDExcludedFromPickingThisUpByBlacklistOrWhitelist(Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID))
		{
			// A pickup the local player is barred from, by blacklist or whitelist, shrinks away on
			// the client only after the game has started. When it reaches zero the step ends
			// early, so it stops simulating for this player.
			this.CurrentScaleSim -= 4f * Game.Instance.GameDeltaTime;
			if (this.CurrentScaleSim <= 0f)
			{
				this.CurrentScaleSim = 0f;
				return;
			}
		}
		else if (this.ActorInstanceSubData != null && this.ActorInstanceSubData.aiCurrentBehavior != null && this.ActorInstanceSubData.aiCurrentBehavior.TargetScaleSim != 1f)
		{
			// The scale eases toward the current AI behaviour's target at 4 units per second,
			// clamped so it never overshoots. Starting at 1 with a target of 0.5 and a delta of
			// 0.1 gives 0.6, then clamps to 0.5. A target of exactly 1 falls through to the
			// default rule instead.
			if (this.CurrentScaleSim < this.ActorInstanceSubData.aiCurrentBehavior.TargetScaleSim)
			{
				this.CurrentScaleSim += 4f * Game.Instance.GameDeltaTime;
				if (this.CurrentScaleSim >= this.ActorInstanceSubData.aiCurrentBehavior.TargetScaleSim)
				{
					this.CurrentScaleSim = this.ActorInstanceSubData.aiCurrentBehavior.TargetScaleSim;
				}
			}
			else if (this.CurrentScaleSim > this.ActorInstanceSubData.aiCurrentBehavior.TargetScaleSim)
			{
				this.CurrentScaleSim -= 4f * Game.Instance.GameDeltaTime;
				if (this.CurrentScaleSim <= this.ActorInstanceSubData.aiCurrentBehavior.TargetScaleSim)
				{
					this.CurrentScaleSim = this.ActorInstanceSubData.aiCurrentBehavior.TargetScaleSim;
				}
				// The lower clamp keeps a negative behaviour target from driving the scale below
				// zero.
				if (this.CurrentScaleSim <= 0f)
				{
					this.CurrentScaleSim = 0f;
				}
			}
		}
		else
		{
			// Default rule: a scale above the effective maximum snaps straight down to it. A
			// smaller scale grows at 6 units per second unless the entity is pulled out of time.
			float maxScale = this.GetEffectiveMaxScaleSim();
			if (this.CurrentScaleSim > maxScale)
			{
				this.CurrentScaleSim = maxScale;
			}
			else if (this.CurrentScaleSim < maxScale && !this.IsPulledOutOfTime)
			{
				// The previous scale is kept so that growth which would make the entity overlap
				// something can be undone. For example, 0.8 plus 6 × 0.05 becomes 1.1, clamps to
				// 1.0, and reverts to 0.8 if that size is invalid. Growth is retried on each later
				// step.
				float currentScaleSim = this.CurrentScaleSim;
				this.CurrentScaleSim += 6f * Game.Instance.GameDeltaTime;
				if (this.CurrentScaleSim > maxScale)
				{
					this.CurrentScaleSim = maxScale;
				}
				if (this.CurrentChunk.GetIsValidLocationForExistingEntity(this, this.CurrentLocation, true, CollisionType.WithActor, CollisionFlags.None, false) > InvalidLocationTypeFlags.None)
				{
					this.CurrentScaleSim = currentScaleSim;
				}
			}
		}
		// Height-only scale moves toward its calculated target at 8 units per second in either
		// direction, without overshooting. The change is undone if the taller or shorter body no
		// longer fits at the current location.
		float targetHeightOnlyScale = this.CalculateTargetHeightOnlyScale();
		float currentHeightOnlyScaleSim = this.CurrentHeightOnlyScaleSim;
		// This flag limits the location-validity query to steps where the height actually changed.
		bool isHeightScaleChanging = false;
		if (this.CurrentHeightOnlyScaleSim < targetHeightOnlyScale)
		{
			isHeightScaleChanging = true;
			this.CurrentHeightOnlyScaleSim += 8f * Game.Instance.GameDeltaTime;
			if (this.CurrentHeightOnlyScaleSim > targetHeightOnlyScale)
			{
				this.CurrentHeightOnlyScaleSim = targetHeightOnlyScale;
			}
		}
		else if (this.CurrentHeightOnlyScaleSim > targetHeightOnlyScale)
		{
			isHeightScaleChanging = true;
			this.CurrentHeightOnlyScaleSim -= 8f * Game.Instance.GameDeltaTime;
			if (this.CurrentHeightOnlyScaleSim < targetHeightOnlyScale)
			{
				this.CurrentHeightOnlyScaleSim = targetHeightOnlyScale;
			}
		}
		if (isHeightScaleChanging && this.CurrentChunk.GetIsValidLocationForExistingEntity(this, this.CurrentLocation, true, CollisionType.WithActor, CollisionFlags.None, false) > InvalidLocationTypeFlags.None)
		{
			this.CurrentHeightOnlyScaleSim = currentHeightOnlyScaleSim;
		}
		// An entity already marked for immediate removal gets its scale updates but nothing else.
		if (this.DoNotSetDirectly_ToBeRemovedNow)
		{
			return;
		}
		// Invincibility is recomputed from scratch each step. Here it comes from the
		// just-entered-chunk condition, a standard chunk spawner in a chunk that should have none,
		// or an NPC on a rescue-mission node that no player controls and that is not being
		// rescued. More sources are added further down.
		if (this.ActorInstanceSubData != null)
		{
			this.ActorInstanceSubData.IsInvincibleThisFrame = false;
			if (this.GetHasCondition(OngoingConditionType.JustEnteredChunkInvincibility))
			{
				this.ActorInstanceSubData.IsInvincibleThisFrame = true;
			}
			else if (this.TypeData.ActorSubData.MonsterSpawnerType == MonsterSpawnerType.StandardForChunk && !this.CurrentChunk.GetShouldHaveStandardMonsterSpawners(true))
			{
				this.ActorInstanceSubData.IsInvincibleThisFrame = true;
			}
			else if (this.CurrentChunk.Metadata.DungeonNode.GetIsNPCRescueMissionNode() && this.TypeData.ActorSubData.GetCanBeNPC(true, true) && !this.GetIsDirectlyControlledByAnyPlayer() && !this.GetHasCondition(OngoingConditionType.IsNPCBeingRescued))
			{
				this.ActorInstanceSubData.IsInvincibleThisFrame = true;
			}
		}
		// While pulled out of time the entity is invincible and the whole regular update below is
		// skipped.
		if (this.IsPulledOutOfTime)
		{
			if (this.ActorInstanceSubData != null)
			{
				this.ActorInstanceSubData.IsInvincibleThisFrame = true;
			}
			// BringBackIntoTime is requested only when no cross-chunk effects are queued, the
			// entity is not being removed, and no ability use for it is already pending. The
			// pending check keeps the request from being queued again on every step while the
			// first one waits.
			if (Game.Instance.QueuedCrossChunkEffects.Count <= 0 && !this.ToBeRemovedAfterShrinks && !this.DoNotSetDirectly_ToBeRemovedNow && this.CurrentChunk != null && !Game.Instance.GetAreThereAnyPendingAbilityUsesForEntity(this) && this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity())
			{
				this.CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.BringBackIntoTime)));
			}
		}
		else
		{
			// An actor with no stamina that is not always-invincible skips the regular update.
			// Stats are refreshed first, and self-destruction is requested only if stamina is
			// still zero afterwards.
			if (this.CurrentStamina <= 0f && this.TypeData.Category == GameEntityCategory.Actor && !this.TypeData.ActorSubData.ShouldAlwaysBeInvincible)
			{
				this.SetStatsAndOverridingTierIfNeeded();
				// The pending-use check on SelfDestructNonImmediately keeps the request from being
				// queued on every step until it is processed.
				if (this.CurrentStamina <= 0f && !this.DoNotSetDirectly_ToBeRemovedNow && !this.ToBeRemovedAfterShrinks && !Game.Instance.GetAreThereAnyPendingAbilityUsesForEntity(this, new AbilityType[]
				{
					AbilityType.SelfDestructNonImmediately
				}) && this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity())
				{
					this.CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.SelfDestructNonImmediately)));
				}
			}
			else
			{
				// Regular update. The ground-contact flags are recomputed first, because the
				// movement, jump and falling-damage logic later in the step reads them.
				this.ReCalculateIsStandingOnSolidGround();
				this.ReCalculateIsStandingOnSolidGroundNoTopSolidAllowed();
				this.CheckStatusOfDoNotWorryPopUpIfLocalPlayer();
				if (this.ActorInstanceSubData != null)
				{
					// Player-character data is dropped once no player controls the entity, which
					// switches later checks to their non-player paths.
					if (this.PlayerCharacterInstanceSubData != null && World.Instance.GetPlayerControllingEntity(this) == null)
					{
						this.PlayerCharacterInstanceSubData = null;
					}
					if (this.ActorInstanceSubData.GameEntityIDsDamageCooldowns != null)
					{
						// The loop runs backwards so RemoveAt does not shift entries that are
						// still to be visited. An entry is removed once its remaining cooldown
						// reaches zero or below.
						for (int i = this.ActorInstanceSubData.GameEntityIDsDamageCooldowns.Count - 1; i >= 0; i--)
						{
							RefPair<long, float> refPair = this.ActorInstanceSubData.GameEntityIDsDamageCooldowns[i];
							refPair.RightItem -= Game.Instance.GameDeltaTime;
							if (refPair.RightItem <= 0f)
							{
								this.ActorInstanceSubData.GameEntityIDsDamageCooldowns.RemoveAt(i);
							}
						}
					}
					// The speed modifier is rebuilt from type data every step before any contact
					// slowing is applied, so the slowdown does not compound across steps.
					this.ActorInstanceSubData.CurrentCalculatedSpeedModifier = this.TypeData.CalculateMonsterSpellSpeedPercent();
					// Among overlapping live entities that share the same slowing-contact type,
					// one with a lower PrimaryKeyID slows this entity to 0.25×. Failing that, one
					// with a higher ID speeds it up to 1.25×. For IDs 5 and 9 overlapping, 9 runs
					// at 0.25× and 5 at 1.25×. The scan stops at the first lower ID because that
					// result cannot change.
					if (this.TypeData.ActorSubData.SlowingWhenInContactWithType != GameEntityType.None)
					{
						bool isSlowedByLowerID = false;
						bool isOverlappingHigherID = false;
						for (int j = 0; j < this.CurrentChunk.GameEntities.Count; j++)
						{
							GameEntity gameEntity = this.CurrentChunk.GameEntities[j];
							if (gameEntity.TypeData.ActorSubData != null && gameEntity.TypeData.ActorSubData.SlowingWhenInContactWithType == this.TypeData.ActorSubData.SlowingWhenInContactWithType && !gameEntity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking) && gameEntity.CurrentStamina > 0f && gameEntity != this && this.GetCollisionRectangle(CollisionType.SlowingWhenInContactWithType, CollisionFlavor.EitherPartyIsASpell).IntersectsWith(gameEntity.GetCollisionRectangle(CollisionType.SlowingWhenInContactWithType, CollisionFlavor.EitherPartyIsASpell)))
							{
								if (gameEntity.PrimaryKeyID > this.PrimaryKeyID)
								{
									isOverlappingHigherID = true;
								}
								else if (gameEntity.PrimaryKeyID < this.PrimaryKeyID)
								{
									isSlowedByLowerID = true;
									break;
								}
							}
						}
						if (isSlowedByLowerID)
						{
							this.ActorInstanceSubData.CurrentCalculatedSpeedModifier *= 0.25f;
						}
						else if (isOverlappingHigherID)
						{
							this.ActorInstanceSubData.CurrentCalculatedSpeedModifier *= 1.25f;
						}
					}
					if (this.CurrentChunk != null && this.CurrentChunk.GameEntities != null)
					{
						GameEntity other = null;
						int lowestTopSolidY = 0;
						// Melee contact: for every other entity whose actor collision overlaps
						// this one's (using the extra margin argument of 4) and that is valid to
						// collide with, each side tries to melee the other. lowestTopSolidY is a
						// ref scratch value carried across the loop.
						for (int k = 0; k < this.CurrentChunk.GameEntities.Count; k++)
						{
							other = this.CurrentChunk.GameEntities[k];
							if (other != this)
							{
								ZenmevelRectangle collisionIntersectionWithEntity = this.GetCollisionIntersectionWithEntity(this.CurrentLocation, CollisionType.WithActor, 4, other);
								if (collisionIntersectionWithEntity.Width > 0 && collisionIntersectionWithEntity.Height > 0 && this.IsValidToCollideWithOtherEntity(other, this.CurrentLocation, false, CollisionType.WithActor, CollisionFlags.IgnoreGhostlyConstraints, ref lowestTopSolidY))
								{
									this.TryToMeleeOtherEntity(other);
									other.TryToMeleeOtherEntity(this);
								}
							}
						}
					}
				}
				// The creator link, where -1 means none, is cleared once the creator can no longer
				// be found in this chunk or is being removed.
				if (this.CreatedByEntityWithID != -1L)
				{
					GameEntity creator = null;
					if (this.CurrentChunk != null)
					{
						creator = this.CurrentChunk.GetEntityByPrimaryKeyID(this.CreatedByEntityWithID);
					}
					if (creator == null || creator.DoNotSetDirectly_ToBeRemovedNow || creator.ToBeRemovedAfterShrinks)
					{
						this.CreatedByEntityWithID = -1L;
					}
				}
				// Exploration applies to player characters this process may act for, and to
				// minimap-revealing actors on any non-server process. Standing on an unexplored
				// point of interest queues its exploration, with the tile's column and row as the
				// target point.
				if ((this.PlayerCharacterInstanceSubData != null && this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity()) || (this.TypeData.ActorSubData != null && this.TypeData.ActorSubData.RevealsTheMinimap && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer))
				{
					Tile currentPointOfInterest = this.GetCurrentPointOfInterest();
					if (currentPointOfInterest != null && currentPointOfInterest.PointOfInterestType == TilePointOfInterestType.Unexplored)
					{
						QueuedAbilityUse queuedAbilityUse = QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.TriggerExplorationOfPointOfInterest));
						queuedAbilityUse.TargetPoint.X = currentPointOfInterest.ColumnInChunk;
						queuedAbilityUse.TargetPoint.Y = currentPointOfInterest.RowInChunk;
						this.CurrentChunk.QueueAbilityUse(queuedAbilityUse);
					}
				}
				// canMove starts true and is cleared later when an action stance should stop
				// movement. It gates jumping, target velocity and acceleration in the movement
				// section.
				bool canMove = true;
				if (this.TypeData.Category == GameEntityCategory.Actor)
				{
					// Time to live counts down, but types flagged to wait only start counting
					// after first touching the ground. On expiry, self-destruction is requested
					// only where this process may request abilities for the entity, but the local
					// visual fade starts in every case.
					if (this.TypeData.ActorSubData.StartingTimeToLive > 0f && (this.ActorInstanceSubData.HasEverTouchedGround || !this.TypeData.ActorSubData.TimeToLiveDoesNotCountDownUntilGroundHasBeenTouched))
					{
						this.ActorInstanceSubData.TimeToLive -= Game.Instance.GameDeltaTime;
						if (this.ActorInstanceSubData.TimeToLive <= 0f && !this.TypeData.ActorSubData.DoNotDieWhenTimeToLiveExpires && this.CurrentChunk != null)
						{
							if (this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity())
							{
								this.CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.SelfDestructImmediatelyFromTimeToLiveExpiration)));
							}
							this.DoPreemptiveVisualFadeOutAfterDetectingDeath(false);
						}
					}
					// Two movement paths. A process that plays back movement updates consumes the
					// smoothing queue. Otherwise the entity is simulated locally in the else
					// branch.
					if (this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayPlayBackMovementUpdatesForThisEntity())
					{
						if (this.ActorInstanceSubData.SmoothingQueue != null && this.ActorInstanceSubData.SmoothingQueue.Count > 0)
						{
							// The front update is given the queue length and stays at the head
							// until it reports itself finished by returning true.
							if (this.ActorInstanceSubData.SmoothingQueue.Peek().SimStepForGameEntity(this, this.ActorInstanceSubData.SmoothingQueue.Count))
							{
								this.ActorInstanceSubData.SmoothingQueue.Dequeue();
							}
						}
						else
						{
							// An empty queue leaves the entity standing still with zero rates.
							// Network debug output shows "0" in that case.
							if (Game.Instance.NetworkOutputOn)
							{
								this.DebugText = "0";
							}
							this.ActorInstanceSubData.CurrentMovementRateX = 0f;
							this.ActorInstanceSubData.CurrentMovementRateY = 0f;
							this.ActorInstanceSubData.IsMoving = false;
							this.ActorInstanceSubData.Stance = ActorImageStance.Standing;
							// A still entity being pushed by wind is drawn in the Hit stance.
							if (this.ActorInstanceSubData.Stance == ActorImageStance.Standing && this.ActorInstanceSubData.WindblownRate != 0f)
							{
								this.ActorInstanceSubData.Stance = ActorImageStance.Hit;
							}
						}
						// Stance overrides are applied in order, so later ones win: ducking gives
						// Hit, then the soft-outline stance, then telegraphing gives Magic, then
						// being rescued gives Fall.
						this.RecalculateIsDucking();
						if (this.ActorInstanceSubData.IsDucking)
						{
							this.ActorInstanceSubData.Stance = ActorImageStance.Hit;
						}
						// The soft-outline stance replaces the current one except when an
						// NPC-capable entity is Moving and the soft-outline stance is Magic, so a
						// walking NPC keeps its walk animation while casting.
						if (this.ActorInstanceSubData.SoftOutlineStance != ActorImageStance.Standing && (!this.TypeData.ActorSubData.GetCanBeNPC(true, true) || this.ActorInstanceSubData.Stance != ActorImageStance.Moving || this.ActorInstanceSubData.SoftOutlineStance != ActorImageStance.Magic))
						{
							this.ActorInstanceSubData.Stance = this.ActorInstanceSubData.SoftOutlineStance;
						}
						// The telegraphing timer only counts down on this playback path while it
						// forces Magic. The local path below only reads it.
						if (this.ActorInstanceSubData.RemainingTelegraphingTime > 0f)
						{
							this.ActorInstanceSubData.Stance = ActorImageStance.Magic;
							this.ActorInstanceSubData.RemainingTelegraphingTime -= Game.Instance.GameDeltaTime;
						}
						if (this.GetHasCondition(OngoingConditionType.IsNPCBeingRescued))
						{
							this.ActorInstanceSubData.Stance = ActorImageStance.Fall;
						}
					}
					else
					{
						this.RecalculateIsDucking();
						// On ground-level chunks, a non-boss actor flagged to turn around reverses
						// its target X direction when its half-width reaches a side edge while
						// heading outward. At X 20 with a half-width of 24, 20 - 24 = -4 ≤ 0, so a
						// target of -150 becomes 150.
						if (this.TypeData.ActorSubData.TurnsAroundOverrideWhenOffSideOfGroundLevelChunk && (this.CharacterInstanceSubData == null || this.CharacterInstanceSubData.BossType == BossType.None) && this.CurrentChunk != null && this.CurrentChunk.GetIsGroundLevelChunk())
						{
							if (this.CurrentLocation.X - this.TypeData.BaseCollisionWithActorHalfWidth <= 0)
							{
								if (this.ActorInstanceSubData != null && this.ActorInstanceSubData.TargetMovementDeltaX < 0f)
								{
									this.ActorInstanceSubData.TargetMovementDeltaX = -this.ActorInstanceSubData.TargetMovementDeltaX;
								}
							}
							else if (this.CurrentLocation.X + this.TypeData.BaseCollisionWithActorHalfWidth >= this.CurrentChunk.CurrentWidthInPixels && this.ActorInstanceSubData != null && this.ActorInstanceSubData.TargetMovementDeltaX > 0f)
							{
								this.ActorInstanceSubData.TargetMovementDeltaX = -this.ActorInstanceSubData.TargetMovementDeltaX;
							}
						}
						// Knockback decays proportionally above 400 (losing 5 × rate × delta) and
						// linearly below (3000 per second). A rate of 1000 with a delta of 0.02
						// drops to 900, and 300 drops to 240. Once negative, the rate and angle
						// both reset to zero.
						if (this.ActorInstanceSubData.KnockbackRate > 0f)
						{
							GameEntityInstanceActorSubData actorData = this.ActorInstanceSubData;
							if (actorData.KnockbackRate > 400f)
							{
								actorData.KnockbackRate -= actorData.KnockbackRate * 5f * Game.Instance.GameDeltaTime;
							}
							else
							{
								actorData.KnockbackRate -= 3000f * Game.Instance.GameDeltaTime;
							}
							if (actorData.KnockbackRate < 0f)
							{
								actorData.KnockbackRate = 0f;
								actorData.KnockbackAngle = 0f;
							}
						}
						if (this.ActorInstanceSubData.KnockbackRate > 0f)
						{
							GameEntityInstanceActorSubData actorData = this.ActorInstanceSubData;
							// On ground-level chunks, knockback within 192 pixels of either side
							// edge is cancelled outright instead of pushing the entity along.
							if (this.CurrentChunk.GetIsGroundLevelChunk() && (this.CurrentLocation.X < 192 || this.CurrentLocation.X > this.CurrentChunk.CurrentWidthInPixels - 192))
							{
								actorData.KnockbackRate = 0f;
								actorData.KnockbackAngle = 0f;
							}
							else
							{
								// The displacement is the rate along the knockback angle in
								// radians times delta. A rate of 500 at angle 0 with a delta of
								// 0.02 moves 10 pixels in X and 0 in Y.
								double xChangeToAdd = (double)(actorData.KnockbackRate * (float)Math.Cos((double)actorData.KnockbackAngle) * Game.Instance.GameDeltaTime);
								double yChangeToAdd = (double)(actorData.KnockbackRate * (float)Math.Sin((double)actorData.KnockbackAngle) * Game.Instance.GameDeltaTime);
								this.AddToCurrentLocation(xChangeToAdd, yChangeToAdd, CollisionType.WithActor, MovementType.ActorMovement);
							}
						}
						if (this.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions)
						{
							// Wind pushes a character or monster only when it is not in the Hit
							// stance, stays 192 pixels inside both edges, and is either
							// player-controlled or has recently moved in X (under 0.25 seconds at
							// the same X) without an active auto-jump override. Spell actors are
							// always pushed. WindblownRate itself is updated further down.
							if (this.ActorInstanceSubData.WindblownRate != 0f && this.ActorInstanceSubData.Stance != ActorImageStance.Hit && this.CurrentLocation.X >= 192 && this.CurrentLocation.X <= this.CurrentChunk.CurrentWidthInPixels - 192 && ((!this.ActorInstanceSubData.IsOverridingZeroTargetMovementDeltaY && this.ActorInstanceSubData.AmountOfTimeAtLastXPosition < 0.25f) || this.GetIsDirectlyControlledByAnyPlayer()))
							{
								this.AddToCurrentLocation((double)(this.ActorInstanceSubData.WindblownRate * Game.Instance.GameDeltaTime), 0.0, CollisionType.WithActor, MovementType.ActorMovement);
							}
						}
						else if (this.TypeData.CollisionProfile.IsSpellActorForCollisions && this.ActorInstanceSubData.WindblownRate != 0f)
						{
							this.AddToCurrentLocation((double)(this.ActorInstanceSubData.WindblownRate * Game.Instance.GameDeltaTime), 0.0, CollisionType.WithActor, MovementType.ActorMovement);
						}
					}
					// This block only queues or uses abilities, so it is skipped where this
					// process may not request them, or while the entity counts as absent for new
					// ability uses.
					if (this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity() && !this.GetIsConsideredAbsentFromChunk(AbsenteeType.NewAbilityUse))
					{
						if (this.PlayerCharacterInstanceSubData != null && this.CurrentMana < this.GetEffectiveMaxMana() && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && this.GetAssociatedPlayerAccount() == Game.Instance.LocalPlayerAccount)
						{
							// Mana regeneration for the local player accrues 83.333336 per second
							// into an accumulator on Game.Instance. Whole points are rounded off
							// and added. With a delta of 0.016667 the accumulator holds 1.3889, so
							// 1 point is added and 0.3889 is carried. Because rounding can go up,
							// 0.6 adds 1 and carries -0.4.
							Game.Instance.PartialManaRechargeSavedFromPreviousSteps += 83.333336f * Game.Instance.GameDeltaTime;
							int wholeManaPoints = Mathf.RoundToInt(Game.Instance.PartialManaRechargeSavedFromPreviousSteps);
							if (wholeManaPoints > 0)
							{
								Game.Instance.PartialManaRechargeSavedFromPreviousSteps -= (float)wholeManaPoints;
								this.AddToMana(wholeManaPoints);
							}
						}
						// NPC-capable actors find static objects through the entities registered
						// on the tiles under their footprint. An actual rectangle overlap makes
						// the actor use that object's touch ability on itself directly, not
						// through the queue.
						if (this.TypeData.Category == GameEntityCategory.Actor && this.TilesUnderCollisionFootprint != null && this.TypeData.ActorSubData.GetCanBeNPC(true, true) && this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayIssueTouchingStaticObjectAbilitiesForThisEntity())
						{
							ZenmevelRectangle collisionRectangle = this.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular);
							for (int l = 0; l < this.TilesUnderCollisionFootprint.Count; l++)
							{
								Tile tile = this.TilesUnderCollisionFootprint[l];
								if (tile.GameEntitiesWithCollisionFootprintOnThisTile != null)
								{
									for (int m = 0; m < tile.GameEntitiesWithCollisionFootprintOnThisTile.Count; m++)
									{
										GameEntity entityOnTile = tile.GameEntitiesWithCollisionFootprintOnThisTile[m];
										if (entityOnTile.TypeData.Category == GameEntityCategory.StaticObject && entityOnTile.TypeData.StaticObjectSubData.TouchingPlayersUseThisOnThemselves != AbilityType.None && !entityOnTile.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking) && collisionRectangle.IntersectsWith(entityOnTile.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular)))
										{
											this.TryToUseAbility(Ability.Create(entityOnTile.TypeData.StaticObjectSubData.TouchingPlayersUseThisOnThemselves), null);
										}
									}
								}
							}
						}
						// The touch-special ability is checked always when its threshold is zero
						// or less, and otherwise only once the remaining time to live falls below
						// the threshold. With a threshold of 2, a time to live of 3 skips the
						// check and 1.5 runs it.
						if (this.TypeData.Category == GameEntityCategory.Actor && this.TypeData.ActorSubData.UsesSpecialAbilityOnTouchingThisEntityType != GameEntityType.None && (this.TypeData.ActorSubData.DoesNotCheckForTouchSpecialAbilityUntilTimeToLiveLessThan <= 0f || this.ActorInstanceSubData.TimeToLive < this.TypeData.ActorSubData.DoesNotCheckForTouchSpecialAbilityUntilTimeToLiveLessThan))
						{
							ZenmevelRectangle collisionRectangle = this.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular);
							for (int n = 0; n < this.TilesUnderCollisionFootprint.Count; n++)
							{
								Tile tile = this.TilesUnderCollisionFootprint[n];
								if (tile.GameEntitiesWithCollisionFootprintOnThisTile != null)
								{
									for (int entityOnTileIndex = 0; entityOnTileIndex < tile.GameEntitiesWithCollisionFootprintOnThisTile.Count; entityOnTileIndex++)
									{
										GameEntity entityOnTile = tile.GameEntitiesWithCollisionFootprintOnThisTile[entityOnTileIndex];
										// The pending-use check keeps one queued special ability
										// per type, even if several matching entities overlap.
										if (entityOnTile.TypeData.Type == this.TypeData.ActorSubData.UsesSpecialAbilityOnTouchingThisEntityType && !entityOnTile.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking) && collisionRectangle.IntersectsWith(entityOnTile.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular)) && !Game.Instance.GetAreThereAnyPendingAbilityUsesForEntity(this, new AbilityType[]
										{
											this.TypeData.ActorSubData.SpecialAbilityTypeForTouchingSpecialEntityType
										}))
										{
											this.CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(this.PrimaryKeyID, entityOnTile.PrimaryKeyID, Ability.Create(this.TypeData.ActorSubData.SpecialAbilityTypeForTouchingSpecialEntityType)));
										}
									}
								}
							}
						}
						// This timer gates the hazard checks below, which run once it reaches one
						// second and then reset it.
						this.ActorInstanceSubData.TimeSinceLastLocationalDamageCheck += Game.Instance.GameDeltaTime;
						bool mayCorrectPosition;
						// Who may pull an entity out of an invalid position: single player for
						// everything, the server only for non-player entities, and a client only
						// for the entity it controls. Any other mode never does.
						switch (Game.Instance.ProcessMode)
						{
						case ProcessMode.SinglePlayer:
							mayCorrectPosition = true;
							break;
						case ProcessMode.MultiplayerServer:
							mayCorrectPosition = (this.PlayerCharacterInstanceSubData == null);
							break;
						case ProcessMode.MultiplayerClient:
							mayCorrectPosition = (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this);
							break;
						default:
							mayCorrectPosition = false;
							break;
						}
						// Unsticking applies to characters and monsters that allow it and do not
						// skip their own collisions. The trapped flag is cleared first and only
						// stays set if the entity is invalidly placed or at X ≤ 0 and the search
						// below finds no free spot.
						if (mayCorrectPosition && this.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions && this.TypeData.ActorSubData.CanCorrectInvalidPositions && !this.TypeData.SkipsAllCollisionsFromSelf)
						{
							GameEntity blocker = null;
							this.ActorInstanceSubData.IsCurrentlyTrappedInInvalidPosition = false;
							if (this.CurrentLocation.X <= 0 || this.CurrentChunk.GetIsValidLocationForExistingEntity(this, this.CurrentLocation, true, CollisionType.WithActor, CollisionFlags.None, false, out blocker) > InvalidLocationTypeFlags.None)
							{
								// The search moves one pixel per probe, upward by default
								// (negative Y). It allows 10 probes, or 256 when there is no
								// blocker, or the blocker is a character or monster, or it floats
								// in water.
								int stepY = -1;
								int stepX = 0;
								int maxSteps = 10;
								if (blocker == null || blocker.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions || (blocker.TypeData.ActorSubData != null && blocker.TypeData.ActorSubData.FloatsInWater))
								{
									maxSteps = 256;
								}
								// NPC-capable and floating entities only search vertically, and
								// move downward instead when a non-floating blocker sits above
								// them. Other entities step horizontally away from the blocker's
								// side.
								bool searchesOnlyVertically = this.TypeData.ActorSubData.GetCanBeNPC(true, true) || this.TypeData.ActorSubData.FloatsInWater;
								if (searchesOnlyVertically)
								{
									if (blocker != null && blocker.CurrentLocation.Y < this.CurrentLocation.Y && (blocker.TypeData.ActorSubData == null || !blocker.TypeData.ActorSubData.FloatsInWater))
									{
										stepY = 1;
									}
								}
								else if (blocker != null)
								{
									if (blocker.CurrentLocation.X < this.CurrentLocation.X)
									{
										stepX = 1;
									}
									else
									{
										stepX = -1;
									}
									stepY = 0;
								}
								this.ActorInstanceSubData.IsCurrentlyTrappedInInvalidPosition = true;
								bool foundValidSpot = false;
								ZenmevelPoint currentLocation = this.CurrentLocation;
								int step = 0;
								// Each probe offsets from the original location. A probe that
								// collides with tiles ends the search, so the search only works
								// through spots blocked by entities. With a free spot three pixels
								// up, the probes at Y-1 and Y-2 fail and Y-3 succeeds.
								while (!foundValidSpot && step < maxSteps)
								{
									currentLocation.Y += stepY;
									currentLocation.X += stepX;
									InvalidLocationTypeFlags invalidFlags = this.CurrentChunk.GetIsValidLocationForExistingEntity(this, currentLocation, true, CollisionType.WithActor, CollisionFlags.KeepsCheckingEvenAfterFoundEntityToCollideWith, false);
									if (invalidFlags == InvalidLocationTypeFlags.None)
									{
										foundValidSpot = true;
									}
									else if ((invalidFlags & InvalidLocationTypeFlags.CollidedWithTiles) == InvalidLocationTypeFlags.CollidedWithTiles || (invalidFlags & InvalidLocationTypeFlags.CollidedWithTiles) == InvalidLocationTypeFlags.CollidedWithTiles)
									{
										break;
									}
									step++;
								}
								// When the horizontal pass finds nothing, a second pass restarts
								// from the original location vertically, moving down if the
								// blocker is above and otherwise up.
								if (!searchesOnlyVertically && !foundValidSpot && stepY == 0)
								{
									stepX = 0;
									stepY = -1;
									currentLocation = this.CurrentLocation;
									if (blocker != null && blocker.CurrentLocation.Y < this.CurrentLocation.Y)
									{
										stepY = 1;
									}
									step = 0;
									while (!foundValidSpot && step < maxSteps)
									{
										currentLocation.Y += stepY;
										currentLocation.X += stepX;
										InvalidLocationTypeFlags invalidFlags = this.CurrentChunk.GetIsValidLocationForExistingEntity(this, currentLocation, true, CollisionType.WithActor, CollisionFlags.KeepsCheckingEvenAfterFoundEntityToCollideWith, false);
										if (invalidFlags == InvalidLocationTypeFlags.None)
										{
											foundValidSpot = true;
										}
										else if ((invalidFlags & InvalidLocationTypeFlags.CollidedWithTiles) == InvalidLocationTypeFlags.CollidedWithTiles || (invalidFlags & InvalidLocationTypeFlags.CollidedWithTiles) == InvalidLocationTypeFlags.CollidedWithTiles)
										{
											break;
										}
										step++;
									}
								}
								// The found spot has already been validated, so the location is
								// set without collision. PointHasBeenFallingSince is reset so the
								// move does not count as a fall.
								if (foundValidSpot)
								{
									this.ActorInstanceSubData.IsCurrentlyTrappedInInvalidPosition = false;
									this.ActorInstanceSubData.IsCurrentlyTrappedInInvalidPosition = false;
									this.SetCurrentLocation(currentLocation, CollisionType.SkipCollision, false);
									if (this.ActorInstanceSubData != null)
									{
										this.ActorInstanceSubData.PointHasBeenFallingSince = -1;
									}
								}
								else if (this.CurrentLocation.X <= 0)
								{
									currentLocation = this.CurrentChunk.GetRandomLocationForNewEntityOfType(this.TypeData.Type, FindLocationType.ForBossORNPC, CollisionFlags.None, this.CalculatePlayerCollisionType(), 300, false, SortMethod.Random, Override.ForceAbsolutelyAnywhere, Configuration.PermanentRandom);
									if (currentLocation.X > 0)
									{
										this.ActorInstanceSubData.IsCurrentlyTrappedInInvalidPosition = false;
										this.SetCurrentLocation(currentLocation, CollisionType.SkipCollision, false);
										if (this.ActorInstanceSubData != null)
										{
											this.ActorInstanceSubData.PointHasBeenFallingSince = -1;
										}
									}
								}
							}
						}
						if (this.ActorInstanceSubData.TimeSinceLastLocationalDamageCheck >= 1f)
						{
							this.ActorInstanceSubData.TimeSinceLastLocationalDamageCheck = 0f;
							// Liquid damage once per second for destroyable, non-boss characters
							// and monsters. On the server the non-player variants are always
							// queued, even for player entities. On clients the local player's own
							// entity gets the player variants.
							if (this.TypeData.CanBeDestroyed && this.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions && (this.CharacterInstanceSubData == null || this.CharacterInstanceSubData.BossType == BossType.None))
							{
								WaterType waterType = this.CalculateIsInWater();
								if (waterType != WaterType.AcidWater)
								{
									if (waterType == WaterType.Lava)
									{
										if (!this.TypeData.ActorSubData.IsImmuneToLava)
										{
											if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID == this.PrimaryKeyID)
											{
												this.CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.PlayerEntityTakeLavaDamage1Over5)));
											}
											else
											{
												this.CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.NonPlayerEntityTakeLavaDamage1Over5)));
											}
										}
									}
								}
								else if (!this.TypeData.ActorSubData.IsImmuneToAcidWater && !this.GetEffectiveIsImmuneToAcidWater())
								{
									if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID == this.PrimaryKeyID)
									{
										this.CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.PlayerEntityTakeWaterDamage1Over60)));
									}
									else
									{
										this.CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.NonPlayerEntityTakeWaterDamage1Over60)));
									}
								}
							}
							// Cold and heat checks are skipped in protected chunks, for monster
							// scales above Normal, and for spawners. Damage magnitude is severity
							// minus resistance, so a cold severity of 5 against a resistance of 2
							// queues magnitude 3.
							if (!this.CurrentChunk.IsUnderIlariProtection && this.TypeData.ActorSubData.MonsterScale <= MonsterScale.Normal && this.TypeData.ActorSubData.MonsterSpawnerType == MonsterSpawnerType.None)
							{
								if (this.CurrentChunk != null && this.TypeData.CanBeDestroyed && this.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions && this.CurrentChunk.ColdSeverity > this.TypeData.ActorSubData.ColdResistance && (this.CharacterInstanceSubData == null || this.CharacterInstanceSubData.BossType == BossType.None))
								{
									if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID == this.PrimaryKeyID)
									{
										QueuedAbilityUse coldDamageUse = QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.PlayerEntityTakeAmbientColdDamage));
										coldDamageUse.Magnitude = this.CurrentChunk.ColdSeverity - this.TypeData.ActorSubData.ColdResistance;
										this.CurrentChunk.QueueAbilityUse(coldDamageUse);
									}
									// Non-player-controlled standard-size humans that can be NPCs
									// get a protective suit ability queued on each once-per-second
									// check while exposed.
									if (this.TypeData.ActorSubData.GetCanBeNPC(true, true) && this.TypeData.ActorSubData.IsStandardSizeHuman && !this.CalculateIsThisAPlayerControlledEntity())
									{
										this.CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.PutOnPlayerSnowsuitNPC)));
									}
								}
								if (this.CurrentChunk != null && this.TypeData.CanBeDestroyed && this.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions && this.CurrentChunk.HeatSeverity > this.TypeData.ActorSubData.HeatResistance && (this.CharacterInstanceSubData == null || this.CharacterInstanceSubData.BossType == BossType.None))
								{
									if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID == this.PrimaryKeyID)
									{
										QueuedAbilityUse heatDamageUse = QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.PlayerEntityTakeAmbientHeatDamage));
										heatDamageUse.Magnitude = this.CurrentChunk.HeatSeverity - this.TypeData.ActorSubData.HeatResistance;
										this.CurrentChunk.QueueAbilityUse(heatDamageUse);
									}
									if (this.TypeData.ActorSubData.GetCanBeNPC(true, true) && this.TypeData.ActorSubData.IsStandardSizeHuman && !this.CalculateIsThisAPlayerControlledEntity())
									{
										this.CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.PutOnPlayerHeatsuitNPC)));
									}
								}
							}
						}
					}
					if (!this.GetIsConsideredAbsentFromChunk(AbsenteeType.NewAbilityUse))
					{
						// Pickups are handled only for player characters with an account. Clients
						// handle only their own player, while the server and single player handle
						// all players.
						PlayerAccount playerAccount = (this.PlayerCharacterInstanceSubData == null) ? null : this.GetAssociatedPlayerAccount();
						if (Game.Instance.RunStatus > RunStatus.GameStart && playerAccount != null && (Game.Instance.ProcessMode != ProcessMode.MultiplayerClient || playerAccount == Game.Instance.LocalPlayerAccount))
						{
							ZenmevelRectangle collisionRectangle = this.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular);
							List<GameEntity> allCollidingEntitiesOfType = this.CurrentChunk.GetAllCollidingEntitiesOfType(collisionRectangle, CollisionType.WithActor, new GameEntityType[]
							{
								GameEntityType.ItemPickupWithBlacklist,
								GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist,
								GameEntityType.ItemDroppedOnDeath,
								GameEntityType.ItemAttractiveDroppedOnDeath,
								GameEntityType.UnlimitedItemCoffer,
								GameEntityType.MinorHealingAttractiveDrop,
								GameEntityType.ExperiencePointsContainer,
								GameEntityType.RareEnchantContainer,
								GameEntityType.CatchupEnchantContainer
							});
							for (int collidingIndex = 0; collidingIndex < allCollidingEntitiesOfType.Count; collidingIndex++)
							{
								GameEntity collidingEntity = allCollidingEntitiesOfType[collidingIndex];
								// Items are skipped if absent, already held by the local player,
								// or barred to this player's ID by blacklist or whitelist.
								if (!collidingEntity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking) && !collidingEntity.GetDoesLocalPlayerAlreadyHaveItemNonSim() && !collidingEntity.GetIsPlayerIDExcludedFromPickingThisUpByBlacklistOrWhitelist(playerAccount.PlayerPrimaryKeyID))
								{
									GameEntityType type = collidingEntity.TypeData.Type;
									AbilityType abilityType;
									switch (type)
									{
									case GameEntityType.ExperiencePointsContainer:
									case GameEntityType.RareEnchantContainer:
									case GameEntityType.CatchupEnchantContainer:
										abilityType = AbilityType.AbsorbEnchantContainer;
										break;
									case GameEntityType.ItemAttractiveDroppedOnDeath:
										abilityType = AbilityType.AbsorbAttractiveItems;
										break;
									case GameEntityType.MinorHealingAttractiveDrop:
										abilityType = AbilityType.MinorHealFromAttractiveDrop;
										// A minor healing drop goes only to the lowest-health
										// player or NPC within range 1000. For anyone else,
										// continue skips the queueing below.
										if (collidingEntity.FindLowestHealthPlayerOrNPCInRange(1000) != this)
										{
											continue;
										}
										break;
									default:
										abilityType = AbilityType.GetAllItemsFromContainer;
										break;
									}
									this.CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(this, collidingEntity, Ability.Create(abilityType)));
									// On clients, a picked-up item whose inventory can be reduced
									// starts fading locally right away, instead of waiting for its
									// removal to arrive.
									if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient && collidingEntity.TypeData.ActorSubData != null && !collidingEntity.TypeData.ActorSubData.InventoryCanNeverBeReduced)
									{
										collidingEntity.DoPreemptiveVisualFadeOutAfterDetectingDeath(false);
									}
								}
							}
							allCollidingEntitiesOfType.Clear();
							// On non-server processes, a player who has lost at least half a point
							// of stamina (rounded) or has any harmful condition uses the ability
							// of an overlapping healer directly.
							if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && (Mathf.RoundToInt(this.lostStamina) > 0 || this.GetHasAnyHarmfulConditions()))
							{
								GameEntity collidingHealer = this.GetCollidingHealer();
								if (collidingHealer != null && collidingHealer.TypeData.ActorSubData != null && collidingHealer.TypeData.ActorSubData.HealingAbilityAppliedToCollidingPlayers != AbilityType.None)
								{
									this.TryToUseAbility(QueuedAbilityUse.Create(this, collidingHealer, Ability.Create(collidingHealer.TypeData.ActorSubData.HealingAbilityAppliedToCollidingPlayers)));
								}
							}
						}
						// While the locally controlled entity lacks its required infinite-use
						// item, the penalty ability is queued on itself each step.
						if (Game.Instance.RunStatus > RunStatus.GameStart && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this && this.TypeData.MustHaveInfiniteUseAbilityObjectOfTypeInInventoryIfPlayer != AbilityType.None)
						{
							InventorySlot inventorySlot = this.Inventory.FindSlotWithOneOfThisItem(InventoryItemType.InfiniteAbilityObject, this.TypeData.MustHaveInfiniteUseAbilityObjectOfTypeInInventoryIfPlayer);
							bool isMissingRequiredItem = false;
							if (inventorySlot == null || inventorySlot.Item == null || inventorySlot.NumberOfItems <= 0)
							{
								isMissingRequiredItem = true;
							}
							if (isMissingRequiredItem)
							{
								this.CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(this, this, Ability.Create(this.TypeData.MustHaveInfiniteUseAbilityObjectOfTypeInInventoryIfPlayer_PenaltyAbility)));
							}
						}
						// Non-player NPC-capable actors can absorb minor healing drops too, but
						// only as the lowest-health candidate in range. The use is queued only if
						// the ability needs no targeting permission or this process may target the
						// drop.
						if (this.PlayerCharacterInstanceSubData == null && this.TypeData.ActorSubData != null && this.TypeData.ActorSubData.GetCanBeNPC(true, true) && this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity())
						{
							ZenmevelRectangle collisionRectangle = this.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular);
							List<GameEntity> collidingDrops = this.CurrentChunk.GetAllCollidingEntitiesOfType(collisionRectangle, CollisionType.WithActor, new GameEntityType[]
							{
								GameEntityType.MinorHealingAttractiveDrop
							});
							for (int dropIndex = 0; dropIndex < collidingDrops.Count; dropIndex++)
							{
								GameEntity drop = collidingDrops[dropIndex];
								if (!drop.ToBeRemovedAfterShrinks && !drop.DoNotSetDirectly_ToBeRemovedNow)
								{
									GameEntityType dropType = drop.TypeData.Type;
									if (dropType == GameEntityType.MinorHealingAttractiveDrop)
									{
										AbilityType healAbility = AbilityType.MinorHealFromAttractiveDrop_HealingNonPlayerEntity;
										if (drop.FindLowestHealthPlayerOrNPCInRange(1000) == this)
										{
											if (AbilityTypeData.Lookup[(int)healAbility].DoesNotRequireTargetingPermissionNetworkingPurposes || drop.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesTargetingThisEntity())
											{
												this.CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(this, drop, Ability.Create(healAbility)));
											}
											// The drop fades whenever this entity is the chosen
											// recipient, even if no use was queued on this
											// process.
											if (drop.TypeData.ActorSubData != null && !drop.TypeData.ActorSubData.InventoryCanNeverBeReduced)
											{
												drop.DoPreemptiveVisualFadeOutAfterDetectingDeath(false);
											}
										}
									}
								}
							}
							collidingDrops.Clear();
						}
					}
				}
				this.UpdateCooldowns();
				if (this.TypeData.Category == GameEntityCategory.Actor)
				{
					// Invincibility set earlier in the step is kept. Otherwise it comes from the
					// type's always-invincible flag, and then from the left and right group flags.
					if (!this.ActorInstanceSubData.IsInvincibleThisFrame)
					{
						this.ActorInstanceSubData.IsInvincibleThisFrame = this.TypeData.ActorSubData.ShouldAlwaysBeInvincible;
					}
					// In a group flagged for the right, every member except the rightmost present
					// one is invincible. With members at X 100, 200 and 300, only the unit at 300
					// can be damaged.
					if (!this.ActorInstanceSubData.IsInvincibleThisFrame && this.TypeData.ActorSubData.IsInvincibleIfAnotherUnitWithThisFlagExistsToTheRight)
					{
						for (int entityIndex = 0; entityIndex < this.CurrentChunk.GameEntities.Count; entityIndex++)
						{
							GameEntity otherEntity = this.CurrentChunk.GameEntities[entityIndex];
							if (otherEntity.TypeData.Category == GameEntityCategory.Actor && otherEntity.TypeData.ActorSubData.IsInvincibleIfAnotherUnitWithThisFlagExistsToTheRight && otherEntity.CurrentLocation.X > this.CurrentLocation.X && !otherEntity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking))
							{
								this.ActorInstanceSubData.IsInvincibleThisFrame = true;
								break;
							}
						}
					}
					if (!this.ActorInstanceSubData.IsInvincibleThisFrame && this.TypeData.ActorSubData.IsInvincibleIfAnotherUnitWithThisFlagExistsToTheLeft)
					{
						for (int entityIndex = 0; entityIndex < this.CurrentChunk.GameEntities.Count; entityIndex++)
						{
							GameEntity otherEntity = this.CurrentChunk.GameEntities[entityIndex];
							// The left group mirrors this, but members at X ≤ 0 are ignored, so
							// they neither grant invincibility nor count as leftmost.
							if (otherEntity.TypeData.Category == GameEntityCategory.Actor && otherEntity.TypeData.ActorSubData.IsInvincibleIfAnotherUnitWithThisFlagExistsToTheLeft && otherEntity.CurrentLocation.X < this.CurrentLocation.X && !otherEntity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking) && otherEntity.CurrentLocation.X > 0)
							{
								this.ActorInstanceSubData.IsInvincibleThisFrame = true;
								break;
							}
						}
					}
				}
				if (this.CharacterInstanceSubData != null)
				{
					// Enchant conditions from equipped items are added if missing. The server does
					// this for every character, and clients only for entities no player controls
					// directly or for their own entity.
					if (this.CharacterInstanceSubData.EquipmentSlots != null && (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer || !this.GetIsDirectlyControlledByAnyPlayer() || this == Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity))
					{
						for (int slotIndex = 0; slotIndex < this.CharacterInstanceSubData.EquipmentSlots.Length; slotIndex++)
						{
							EquipmentSlot equipmentSlot = this.CharacterInstanceSubData.EquipmentSlots[slotIndex];
							if (equipmentSlot != null)
							{
								InventoryItem equippedItem = equipmentSlot.EquippedItem;
								if (equippedItem != null && equippedItem.EnchantActualConditionTypes != null)
								{
									for (int conditionIndex = 0; conditionIndex < equippedItem.EnchantActualConditionTypes.Count; conditionIndex++)
									{
										OngoingConditionType conditionType = equippedItem.EnchantActualConditionTypes[conditionIndex];
										if (!this.GetHasCondition(conditionType))
										{
											this.AddOngoingCondition(OngoingCondition.Create(conditionType));
										}
									}
								}
							}
						}
					}
					Continent continentIAmOnEvenIfNotInChunk = this.GetContinentIAmOnEvenIfNotInChunk();
					if (continentIAmOnEvenIfNotInChunk != null && continentIAmOnEvenIfNotInChunk.CurrentContinentWidePlayerConditions.Count > 0 && this.GetIsDirectlyControlledByAnyPlayer())
					{
						// Expired continent-wide entries are removed from the continent's shared
						// list during the loop, with the index stepped back so the shifted entry
						// is not skipped. Remaining entries are applied to directly controlled
						// entities.
						for (int conditionIndex = 0; conditionIndex < continentIAmOnEvenIfNotInChunk.CurrentContinentWidePlayerConditions.Count; conditionIndex++)
						{
							ContinentWideOngoingConditionEntry continentWideOngoingConditionEntry = continentIAmOnEvenIfNotInChunk.CurrentContinentWidePlayerConditions[conditionIndex];
							if (continentWideOngoingConditionEntry.GetRemainingWorldSeconds() <= 0f)
							{
								continentIAmOnEvenIfNotInChunk.CurrentContinentWidePlayerConditions.RemoveAt(conditionIndex);
								conditionIndex--;
							}
							else if (!this.GetHasCondition(continentWideOngoingConditionEntry.ConditionType))
							{
								this.AddOngoingCondition(OngoingCondition.Create(continentWideOngoingConditionEntry.ConditionType));
							}
						}
					}
					// Mission-area conditions apply only in dungeons with a parent mission type.
					// When the mission type excludes its staging area, they are not applied on
					// staging-area nodes.
					if (this.CurrentChunk.Metadata.DungeonNode.Dungeon.ParentMissionTypeID >= 0)
					{
						MissionTypeData missionTypeData = MissionTypeData.Lookup[this.CurrentChunk.Metadata.DungeonNode.Dungeon.ParentMissionTypeID];
						if (!missionTypeData.DoNotApplyAutoConditionsInStagingArea || !this.CurrentChunk.Metadata.DungeonNode.GetIsMissionStagingAreaNode())
						{
							if (missionTypeData.ConditionsAppliedToPlayersInsideMissionArea.Count > 0 && this.GetIsDirectlyControlledByAnyPlayer())
							{
								for (int conditionIndex = 0; conditionIndex < missionTypeData.ConditionsAppliedToPlayersInsideMissionArea.Count; conditionIndex++)
								{
									OngoingConditionType conditionType = missionTypeData.ConditionsAppliedToPlayersInsideMissionArea[conditionIndex];
									if (!this.GetHasCondition(conditionType))
									{
										this.AddOngoingCondition(OngoingCondition.Create(conditionType));
									}
								}
							}
							// Allied minions are monster-scale actors hostile to the monster team.
							// The next two groups are enemy non-bosses and enemy bosses, both
							// hostile to the player team.
							if (missionTypeData.ConditionsAppliedToAlliedMinionsInsideMissionArea.Count > 0 && this.TypeData.Category == GameEntityCategory.Actor && this.TypeData.ActorSubData.MonsterScale > MonsterScale.None && this.GetIsHostileTo(AttackStance.IAmOnTheMonsterTeam))
							{
								for (int conditionIndex = 0; conditionIndex < missionTypeData.ConditionsAppliedToAlliedMinionsInsideMissionArea.Count; conditionIndex++)
								{
									OngoingConditionType conditionType = missionTypeData.ConditionsAppliedToAlliedMinionsInsideMissionArea[conditionIndex];
									if (!this.GetHasCondition(conditionType))
									{
										this.AddOngoingCondition(OngoingCondition.Create(conditionType));
									}
								}
							}
							if (missionTypeData.ConditionsAppliedToEnemyNonBossMonstersInsideMissionArea.Count > 0 && this.TypeData.Category == GameEntityCategory.Actor && this.TypeData.ActorSubData.MonsterScale > MonsterScale.None && this.CharacterInstanceSubData.BossType == BossType.None && this.GetIsHostileTo(AttackStance.IAmOnThePlayerTeam))
							{
								for (int conditionIndex = 0; conditionIndex < missionTypeData.ConditionsAppliedToEnemyNonBossMonstersInsideMissionArea.Count; conditionIndex++)
								{
									OngoingConditionType conditionType = missionTypeData.ConditionsAppliedToEnemyNonBossMonstersInsideMissionArea[conditionIndex];
									if (!this.GetHasCondition(conditionType))
									{
										this.AddOngoingCondition(OngoingCondition.Create(conditionType));
									}
								}
							}
							if (missionTypeData.ConditionsAppliedToEnemyBossMonstersInsideMissionArea.Count > 0 && this.TypeData.Category == GameEntityCategory.Actor && this.TypeData.ActorSubData.MonsterScale > MonsterScale.None && this.CharacterInstanceSubData.BossType != BossType.None && this.GetIsHostileTo(AttackStance.IAmOnThePlayerTeam))
							{
								for (int conditionIndex = 0; conditionIndex < missionTypeData.ConditionsAppliedToEnemyBossMonstersInsideMissionArea.Count; conditionIndex++)
								{
									OngoingConditionType conditionType = missionTypeData.ConditionsAppliedToEnemyBossMonstersInsideMissionArea[conditionIndex];
									if (!this.GetHasCondition(conditionType))
									{
										this.AddOngoingCondition(OngoingCondition.Create(conditionType));
									}
								}
							}
						}
					}
				}
				// Per-step condition effects are cleared before every condition reapplies its own.
				// A condition whose per-step logic returns false is cleaned up and removed, and
				// the index is stepped back so the next one is not skipped.
				this.ResetPerStepOngoingConditionEffects();
				if (this.OngoingConditions != null)
				{
					for (int conditionIndex = 0; conditionIndex < this.OngoingConditions.Count; conditionIndex++)
					{
						if (!this.OngoingConditions[conditionIndex].ProcessPerStepLogic(this))
						{
							this.OngoingConditions[conditionIndex].PerformCleanupBeforeRemovalFromAffectedEntity(this);
							this.OngoingConditions.RemoveAt(conditionIndex);
							conditionIndex--;
						}
					}
				}
				if (this.TypeData.Category == GameEntityCategory.Actor)
				{
					if (this.ActorInstanceSubData != null)
					{
						// Pursuit and firing targets are dropped when absent, invincible this
						// frame or in another chunk. The target's flag is whatever its own step
						// last set.
						if (this.ActorInstanceSubData.PursuingTarget == null || this.ActorInstanceSubData.PursuingTarget.GetIsConsideredAbsentFromChunk(AbsenteeType.MostPessimisticForTargeting) || (this.ActorInstanceSubData.PursuingTarget.ActorInstanceSubData != null && this.ActorInstanceSubData.PursuingTarget.ActorInstanceSubData.IsInvincibleThisFrame) || this.ActorInstanceSubData.PursuingTarget.CurrentChunk != this.CurrentChunk)
						{
							this.ActorInstanceSubData.PursuingTarget = null;
						}
						if (this.ActorInstanceSubData.FiringAtTarget == null || this.ActorInstanceSubData.FiringAtTarget.GetIsConsideredAbsentFromChunk(AbsenteeType.MostPessimisticForTargeting) || (this.ActorInstanceSubData.FiringAtTarget.ActorInstanceSubData != null && this.ActorInstanceSubData.FiringAtTarget.ActorInstanceSubData.IsInvincibleThisFrame) || this.ActorInstanceSubData.FiringAtTarget.CurrentChunk != this.CurrentChunk)
						{
							this.ActorInstanceSubData.FiringAtTarget = null;
						}
					}
					// This snapshot of AI motion, taken before this step's movement, is used at
					// the end to strip spawn invincibility from an AI that has started moving.
					// Upward motion is a negative Y rate.
					bool isAIMoving = false;
					if (this.PlayerCharacterInstanceSubData == null && !this.ActorInstanceSubData.aiIsBlockedFromActualMovement && !this.ActorInstanceSubData.aiIsGuarding && (Mathf.RoundToInt(this.ActorInstanceSubData.CurrentMovementRateX) != 0 || Mathf.RoundToInt(this.ActorInstanceSubData.CurrentMovementRateY) < 0))
					{
						isAIMoving = true;
					}
					// Action stances stop movement for types flagged for it, and the Hit stance
					// stops NPC-capable entities.
					if (this.ActorInstanceSubData.SoftOutlineStance != ActorImageStance.Standing && (this.TypeData.ActorSubData.IsStoppedFromMovingByActionStances || (this.TypeData.ActorSubData.GetCanBeNPC(true, true) && this.ActorInstanceSubData.SoftOutlineStance == ActorImageStance.Hit)))
					{
						canMove = false;
					}
					// A zero delta, such as when paused, skips homing, wind, movement and the
					// stance and jump bookkeeping entirely.
					if (Game.Instance.GameDeltaTime != 0f)
					{
						// Homing turns the target movement vector toward the pursued target's
						// centre of mass. A target that has become absent or left the chunk ends
						// homing instead.
						if (this.ActorInstanceSubData.PursuingTarget != null && this.ActorInstanceSubData.IsCurrentlyHoming)
						{
							if (this.ActorInstanceSubData.PursuingTarget.GetIsConsideredAbsentFromChunk(AbsenteeType.MostPessimisticForTargeting) || this.ActorInstanceSubData.PursuingTarget.CurrentChunk == null || this.ActorInstanceSubData.PursuingTarget.CurrentChunk != this.CurrentChunk)
							{
								this.ActorInstanceSubData.PursuingTarget = null;
								this.ActorInstanceSubData.IsCurrentlyHoming = false;
							}
							else
							{
								// Homing works in radians. headingRadians is the current heading from
								// the target movement delta, and bearingRadians is the bearing to the
								// target's centre of mass.
								double headingRadians = Mat.AngleBetweenPointsRadiansDouble((float)this.CurrentLocation.X, (float)this.CurrentLocation.Y, this.CurrentLocation.X + this.ActorInstanceSubData.TargetMovementDeltaX, this.CurrentLocation.Y + this.ActorInstanceSubData.TargetMovementDeltaY);
								bool isTurnBeyondOneStep = false;
								ZenmevelPoint zenmevelPoint = this.ActorInstanceSubData.PursuingTarget.CalculateCenterOfMass(this.GetEffectiveCollisionWithActorHeight());
								double bearingRadians = Mat.AngleBetweenPointsRadiansDouble((float)this.CurrentLocation.X, (float)this.CurrentLocation.Y, (float)zenmevelPoint.X, (float)zenmevelPoint.Y);
								// The difference is wrapped into the range -π to π so the turn
								// takes the short way round. A bearing of 3.0 with a heading of
								// -3.0 gives 6.0, which becomes -(2π - 6.0) ≈ -0.283.
								double turnRadians = bearingRadians - headingRadians;
								if (turnRadians > Math.PI)
								{
									turnRadians = -(Math.Tau - turnRadians);
								}
								else if (turnRadians < -Math.PI)
								{
									turnRadians = Math.Tau + turnRadians;
								}
								float baseTurnRate = this.TypeData.ActorSubData.MaximumHomingRadiansChangePerSecond;
								// A positive per-instance override replaces the type's base turn
								// rate.
								if (this.ActorInstanceSubData.OverridingMaximumHomingRadiansChangePerSecond > 0f)
								{
									baseTurnRate = this.ActorInstanceSubData.OverridingMaximumHomingRadiansChangePerSecond;
								}
								float turnRate = baseTurnRate;
								// While a poor-turn period is active the rate drops to a fifth,
								// and ramp time is neither accumulated nor reset. Otherwise a turn
								// larger than one base step accumulates time toward the increased
								// rate, and a small turn resets that time.
								if (this.ActorInstanceSubData.SecondsRemainingForPoorAngularTurn <= 0f)
								{
									float baseTurnThisStep = baseTurnRate * Game.Instance.GameDeltaTime;
									if (Math.Abs(turnRadians) <= (double)baseTurnThisStep)
									{
									}
									else if (turnRadians < 0.0)
									{
										isTurnBeyondOneStep = true;
									}
									else if (turnRadians > 0.0)
									{
										isTurnBeyondOneStep = true;
									}
									if (isTurnBeyondOneStep)
									{
										this.ActorInstanceSubData.SecondsDuringCurrentMaximumAngularTurn += Game.Instance.GameDeltaTime;
										if (this.TypeData.ActorSubData.IncreasedMaximumHomingRadiansChangePerSecond > baseTurnRate)
										{
											float rampedTurnRate;
											if (this.ActorInstanceSubData.SecondsDuringCurrentMaximumAngularTurn >= this.TypeData.ActorSubData.SecondsToReachIncreasedMaximumHomingRadiansFromTurning)
											{
												rampedTurnRate = this.TypeData.ActorSubData.IncreasedMaximumHomingRadiansChangePerSecond;
											}
											else
											{
												float rampStart = baseTurnRate;
												float rampRange = this.TypeData.ActorSubData.IncreasedMaximumHomingRadiansChangePerSecond - baseTurnRate;
												float rampFraction = this.ActorInstanceSubData.SecondsDuringCurrentMaximumAngularTurn / this.TypeData.ActorSubData.SecondsToReachIncreasedMaximumHomingRadiansFromTurning;
												rampedTurnRate = rampStart + rampRange * rampFraction;
											}
											// The result replaces the base rate held in turnRate.
											// With a base of 2, an increase to 4 and half the
											// ramp time elapsed, rampedTurnRate = 3 and turnRate = 3
											// rad/s.
											turnRate = rampedTurnRate;
										}
									}
									else
									{
										this.ActorInstanceSubData.SecondsDuringCurrentMaximumAngularTurn = 0f;
									}
								}
								else
								{
									turnRate /= 5f;
								}
								// A turn within one step's allowance snaps exactly onto the
								// bearing. A larger turn rotates by the allowance toward it. At 2
								// rad/s with a delta of 0.05 the allowance is 0.1, so a needed
								// turn of -0.283 rotates the heading by -0.1.
								float turnThisStep = turnRate * Game.Instance.GameDeltaTime;
								double newHeadingRadians;
								if (Math.Abs(turnRadians) <= (double)turnThisStep)
								{
									newHeadingRadians = bearingRadians;
								}
								else if (turnRadians < 0.0)
								{
									newHeadingRadians = headingRadians - (double)turnThisStep;
								}
								else if (turnRadians > 0.0)
								{
									newHeadingRadians = headingRadians + (double)turnThisStep;
								}
								else
								{
									newHeadingRadians = headingRadians;
								}
								// A changed heading rewrites the target vector at the full
								// effective maximum speed. With a speed of 300 at heading 0 the
								// result is (300, 0). An unchanged heading keeps the previous
								// vector and its magnitude.
								if (newHeadingRadians != headingRadians)
								{
									float maxSpeed = this.GetEffectiveBaseMaximumMovementRate() * this.GetEffectiveMaximumMovementRateMultiplier();
									this.ActorInstanceSubData.TargetMovementDeltaX = (float)(maxSpeed * Math.Cos(newHeadingRadians));
									this.ActorInstanceSubData.TargetMovementDeltaY = (float)(maxSpeed * Math.Sin(newHeadingRadians));
								}
							}
						}
						// Local physics runs only where this process does not play back movement
						// updates, and the poor-turn timer only counts down here.
						if (!this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayPlayBackMovementUpdatesForThisEntity())
						{
							if (this.ActorInstanceSubData.SecondsRemainingForPoorAngularTurn > 0f)
							{
								this.ActorInstanceSubData.SecondsRemainingForPoorAngularTurn -= Game.Instance.GameDeltaTime;
								if (this.ActorInstanceSubData.SecondsRemainingForPoorAngularTurn < 0f)
								{
									this.ActorInstanceSubData.SecondsRemainingForPoorAngularTurn = 0f;
								}
							}
							// Separate vertical and horizontal deltas let the jump window limit
							// vertical motion only.
							float verticalDeltaTime = Game.Instance.GameDeltaTime;
							float horizontalDeltaTime = Game.Instance.GameDeltaTime;
							WaterType waterType = this.CalculateIsInWater();
							FourDirection fourDirection = this.CalculateIsBeingBlownInWindstorm();
							// FourDirection.Length serves as the no-wind value. Water or being out
							// of time cancels any windstorm.
							if (waterType != WaterType.None || this.IsPulledOutOfTime)
							{
								fourDirection = FourDirection.Length;
							}
							if (fourDirection != FourDirection.Length)
							{
								// Wind speed caps: 60 for ordinary stances and 200 for others.
								// Spells get 800, but 0 when the wind blows east while their X
								// rate is under 50, or west while it is over 50.
								int windCap = 60;
								if (this.TypeData.CollisionProfile.IsSpellActorForCollisions)
								{
									windCap = 800;
									if (fourDirection == FourDirection.East && this.ActorInstanceSubData.CurrentMovementRateX < 50f)
									{
										windCap = 0;
									}
									else if (fourDirection == FourDirection.West && this.ActorInstanceSubData.CurrentMovementRateX > 50f)
									{
										windCap = 0;
									}
								}
								else
								{
									switch (this.ActorInstanceSubData.Stance)
									{
									case ActorImageStance.Standing:
									case ActorImageStance.Moving:
									case ActorImageStance.Hit:
									case ActorImageStance.Magic:
										break;
									default:
										windCap = 200;
										break;
									}
								}
								// In the Hit stance, wind speed decays toward ±1 rather than zero.
								// The nonzero rate keeps the standing-to-Hit check below turning
								// Standing into Hit.
								if (this.ActorInstanceSubData.Stance == ActorImageStance.Hit)
								{
									if (this.ActorInstanceSubData.WindblownRate > 0f)
									{
										this.ActorInstanceSubData.WindblownRate -= this.TypeData.ActorSubData.PersonalWindblownAcceleration * Game.Instance.GameDeltaTime;
										if (this.ActorInstanceSubData.WindblownRate < 1f)
										{
											this.ActorInstanceSubData.WindblownRate = 1f;
										}
									}
									else if (this.ActorInstanceSubData.WindblownRate < 0f)
									{
										this.ActorInstanceSubData.WindblownRate += this.TypeData.ActorSubData.PersonalWindblownAcceleration * Game.Instance.GameDeltaTime;
										if (this.ActorInstanceSubData.WindblownRate > -1f)
										{
											this.ActorInstanceSubData.WindblownRate = -1f;
										}
									}
								}
								else if (fourDirection == FourDirection.West)
								{
									// With westward wind the rate accelerates negative up to the
									// cap. If it is beyond the cap by no more than 10 it snaps to
									// the cap, and further beyond it eases back. With a cap of 60,
									// -65 becomes -60 while -100 only gains one step of
									// acceleration. East mirrors this.
									if (this.ActorInstanceSubData.WindblownRate < -windCap)
									{
										if (this.ActorInstanceSubData.WindblownRate > -(windCap + 10))
										{
											this.ActorInstanceSubData.WindblownRate = -windCap;
										}
										else
										{
											this.ActorInstanceSubData.WindblownRate += this.TypeData.ActorSubData.PersonalWindblownAcceleration * Game.Instance.GameDeltaTime;
										}
									}
									else
									{
										this.ActorInstanceSubData.WindblownRate -= this.TypeData.ActorSubData.PersonalWindblownAcceleration * Game.Instance.GameDeltaTime;
									}
								}
								else if (fourDirection == FourDirection.East)
								{
									if (this.ActorInstanceSubData.WindblownRate > windCap)
									{
										if (this.ActorInstanceSubData.WindblownRate < windCap + 10)
										{
											this.ActorInstanceSubData.WindblownRate = windCap;
										}
										else
										{
											this.ActorInstanceSubData.WindblownRate -= this.TypeData.ActorSubData.PersonalWindblownAcceleration * Game.Instance.GameDeltaTime;
										}
									}
									else
									{
										this.ActorInstanceSubData.WindblownRate += this.TypeData.ActorSubData.PersonalWindblownAcceleration * Game.Instance.GameDeltaTime;
									}
								}
							}
							else
							{
								// Without wind the rate decays toward zero at the personal
								// acceleration without crossing it.
								if (this.ActorInstanceSubData.WindblownRate > 0f)
								{
									this.ActorInstanceSubData.WindblownRate -= this.TypeData.ActorSubData.PersonalWindblownAcceleration * Game.Instance.GameDeltaTime;
									if (this.ActorInstanceSubData.WindblownRate < 0f)
									{
										this.ActorInstanceSubData.WindblownRate = 0f;
									}
								}
								else if (this.ActorInstanceSubData.WindblownRate < 0f)
								{
									this.ActorInstanceSubData.WindblownRate += this.TypeData.ActorSubData.PersonalWindblownAcceleration * Game.Instance.GameDeltaTime;
									if (this.ActorInstanceSubData.WindblownRate > 0f)
									{
										this.ActorInstanceSubData.WindblownRate = 0f;
									}
								}
							}
							bool effectiveCanFly = this.GetEffectiveCanFly(false);
							// hasGravity marks entities subject to gravity. Floaters in water are
							// switched to it below, even when they could fly.
							bool hasGravity = !effectiveCanFly;
							bool canJump = canMove && this.GetEffectiveCanJump(false);
							if (effectiveCanFly)
							{
								this.ActorInstanceSubData.NumberOfJumpsUsed = 0;
							}
							// Y degradation adds a downward drift to the target Y each step,
							// accumulating over time.
							if (this.TypeData.ActorSubData.YMovementDegradation > 0f)
							{
								this.ActorInstanceSubData.TargetMovementDeltaY += this.TypeData.ActorSubData.YMovementDegradation * Game.Instance.GameDeltaTime;
							}
							// A floating type in water loses flight and gains gravity for this
							// step, so the floating branch further down handles it.
							if (this.TypeData.ActorSubData.FloatsInWater && waterType != WaterType.None)
							{
								effectiveCanFly = false;
								hasGravity = true;
							}
							float targetDeltaX = this.ActorInstanceSubData.TargetMovementDeltaX;
							// Entities that can jump get no vertical target while the current jump
							// is disabled.
							float targetDeltaY = (!canJump || !this.GetIsCurrentJumpDisabled()) ? this.ActorInstanceSubData.TargetMovementDeltaY : 0f;
							if (this.CharacterInstanceSubData != null && this.CharacterInstanceSubData.CurrentExtraYVelocityFromOngoingConditions != 0)
							{
								targetDeltaY += (float)this.CharacterInstanceSubData.CurrentExtraYVelocityFromOngoingConditions;
							}
							// Guarding is recomputed each step. It starts when a grounded pursuer
							// has three free tiles above it and its target is higher, within 60
							// pixels horizontally and more than a body height apart. At Y 500 with
							// a height of 64, a target at Y 400 satisfies 400 < 436. Guarding
							// blocks movement and requests spawn invincibility if missing.
							this.ActorInstanceSubData.aiIsGuarding = false;
							if (this.TypeData.ActorSubData.BecomesInvincibleAndStopsMovingWhenChasingTargetThatIsTooFarAboveOrBelow && this.ActorInstanceSubData.PursuingTarget != null && this.ActorInstanceSubData.IsStandingOnSolidGround && this.CalculateIsValidSpaceForMeForNumberOfTilesAbove(3))
							{
								GameEntity pursuingTarget = this.ActorInstanceSubData.PursuingTarget;
								if (pursuingTarget != null && pursuingTarget.CurrentLocation.Y < this.CurrentLocation.Y)
								{
									// Guarding applies when the target is higher and within 60
									// pixels horizontally, and the two are separated vertically by
									// more than one body height.
									int distanceX = Math.Abs(this.CurrentLocation.X - pursuingTarget.CurrentLocation.X);
									bool isVerticallyApart = false;
									if (pursuingTarget.CurrentLocation.Y < this.CurrentLocation.Y - this.TypeData.BaseCollisionWithActorHeight)
									{
										isVerticallyApart = true;
									}
									else if (this.CurrentLocation.Y < pursuingTarget.CurrentLocation.Y - pursuingTarget.TypeData.BaseCollisionWithActorHeight)
									{
										isVerticallyApart = true;
									}
									if (distanceX < 60 && isVerticallyApart)
									{
										this.ActorInstanceSubData.aiIsGuarding = true;
										if (!this.GetHasCondition(OngoingConditionType.JustEnteredChunkInvincibility))
										{
											this.TryToUseAbility(Ability.Create(AbilityType.AddJustEnteredChunkInvincibilityWithCooldown), null);
										}
									}
								}
							}
							this.ActorInstanceSubData.aiIsBlockedFromActualMovement = this.ActorInstanceSubData.aiIsGuarding;
							// A non-player that would walk off a ledge either sets the
							// reckless-leap flag, or is blocked from moving and optionally
							// requests invincibility.
							if (!this.ActorInstanceSubData.aiIsBlockedFromActualMovement && this.PlayerCharacterInstanceSubData == null && canMove && this.GetShouldCareAboutMovingForwardWithoutFalling() && !this.CalculateCanMoveForwardWithoutFalling())
							{
								if (this.TypeData.ActorSubData.LeapsRecklesslyWhenChasingEnemy)
								{
									this.ActorInstanceSubData.aiIsLeapingRecklessly = true;
								}
								else
								{
									this.ActorInstanceSubData.aiIsBlockedFromActualMovement = true;
									if (this.TypeData.ActorSubData.BecomesInvincibleWhenAvoidingFalling && this.ActorInstanceSubData.PursuingTarget != null && this.CalculateIsValidSpaceForMeForNumberOfTilesAbove(3) && !this.GetHasCondition(OngoingConditionType.JustEnteredChunkInvincibility))
									{
										this.TryToUseAbility(Ability.Create(AbilityType.AddJustEnteredChunkInvincibilityWithCooldown), null);
									}
								}
							}
							if (this.ActorInstanceSubData.aiIsBlockedFromActualMovement)
							{
								targetDeltaX = 0f;
								this.ActorInstanceSubData.CurrentMovementRateX = 0f;
							}
							if (!canMove)
							{
								targetDeltaX = 0f;
								targetDeltaY = 0f;
							}
							// While jumping upward, vertical motion is limited to the time left in
							// the jump window. With a maximum of 0.3 seconds, 0.29 elapsed and a
							// delta of 0.02, only 0.01 seconds of vertical movement applies.
							if (canJump && this.ActorInstanceSubData.TargetMovementDeltaY < 0f && !this.GetIsCurrentJumpDisabled())
							{
								float remainingJumpTime = this.GetEffectiveMaximumElapsedJumpTime() - this.ActorInstanceSubData.ElapsedJumpTimeThisJump;
								if (verticalDeltaTime > remainingJumpTime)
								{
									verticalDeltaTime = remainingJumpTime;
								}
								this.ActorInstanceSubData.ElapsedJumpTimeThisJump += Game.Instance.GameDeltaTime;
							}
							// Integration is skipped only when the entity is at rest, weightless
							// and has no target velocity.
							if (this.ActorInstanceSubData.CurrentMovementRateX != 0f || this.ActorInstanceSubData.CurrentMovementRateY != 0f || hasGravity || targetDeltaX != 0f || targetDeltaY != 0f)
							{
								float effectiveMaximumMovementRateMultiplier = this.GetEffectiveMaximumMovementRateMultiplier();
								targetDeltaX *= effectiveMaximumMovementRateMultiplier;
								// Forward or backward speed multipliers depend on the current X
								// rate compared with facing. Moving east while facing west uses
								// the backward multiplier.
								if (this.TypeData.ActorSubData.ForwardMovementSpeedMultiplier != 1f || this.TypeData.ActorSubData.BackwardMovementSpeedMultiplier != 1f)
								{
									if (this.ActorInstanceSubData.CurrentMovementRateX > 0f)
									{
										if (this.ActorInstanceSubData.Facing == ActorFacingDirection.East)
										{
											targetDeltaX *= this.TypeData.ActorSubData.ForwardMovementSpeedMultiplier;
										}
										else
										{
											targetDeltaX *= this.TypeData.ActorSubData.BackwardMovementSpeedMultiplier;
										}
									}
									else if (this.ActorInstanceSubData.CurrentMovementRateX < 0f)
									{
										if (this.ActorInstanceSubData.Facing == ActorFacingDirection.West)
										{
											targetDeltaX *= this.TypeData.ActorSubData.ForwardMovementSpeedMultiplier;
										}
										else
										{
											targetDeltaX *= this.TypeData.ActorSubData.BackwardMovementSpeedMultiplier;
										}
									}
								}
								if (effectiveCanFly)
								{
									// A flyer whose type's maximum movement rate is zero or less
									// cannot move vertically.
									if (this.TypeData.ActorSubData.MaximumMovementRate <= 0f)
									{
										targetDeltaY = 0f;
										this.ActorInstanceSubData.CurrentMovementRateY = 0f;
									}
									else
									{
										targetDeltaY *= effectiveMaximumMovementRateMultiplier;
									}
								}
								float lateralAcceleration = this.GetEffectiveMaximumLateralMovementAcceleration();
								// upwardAcceleration is the jump value when the entity can jump, the
								// lateral value when it is flying, and otherwise 0.
								// downwardAcceleration is gravity for grounded movers, the lateral value
								// for flyers.
								float upwardAcceleration = (canJump ? this.TypeData.ActorSubData.JumpAcceleration : (effectiveCanFly ? lateralAcceleration : 0f));
								float downwardAcceleration = hasGravity ? this.GetEffectivePersonalGravityAcceleration() : (effectiveCanFly ? lateralAcceleration : 0f);
								float minimumJumpRate = canJump ? this.TypeData.ActorSubData.MinimumJumpRate : 0f;
								bool canTurnAbruptly = effectiveCanFly && this.TypeData.ActorSubData.CanMakeAbruptTurnsWhileFlying;
								// An entity that cannot move loses every acceleration except
								// gravity, so it still falls.
								if (!canMove)
								{
									lateralAcceleration = 0f;
									upwardAcceleration = 0f;
									if (!hasGravity)
									{
										downwardAcceleration = 0f;
									}
									minimumJumpRate = 0f;
								}
								float lateralDeceleration = lateralAcceleration;
								// Ducking zeroes the X target. Powersliding decelerates at a fifth
								// of the normal rate. Otherwise deceleration is 20000 per second,
								// which at a delta of 0.02 removes 400 of speed per step.
								if (this.ActorInstanceSubData.IsDucking)
								{
									targetDeltaX = 0f;
									if (this.GetEffectiveIsAbleToPowerslide())
									{
										lateralDeceleration *= 0.2f;
									}
									else
									{
										lateralDeceleration = 20000f;
									}
								}
								// Reversing direction decelerates at three times the rate, and
								// abrupt flyers stop dead. From -200 toward +300 with a
								// deceleration of 1000 and a delta of 0.02, the rate becomes -140.
								// Same-direction changes accelerate or brake toward the target
								// without overshooting it.
								if (targetDeltaX > 0f)
								{
									if (this.ActorInstanceSubData.CurrentMovementRateX < 0f)
									{
										if (canTurnAbruptly)
										{
											this.ActorInstanceSubData.CurrentMovementRateX = 0f;
										}
										else
										{
											this.ActorInstanceSubData.CurrentMovementRateX += (lateralDeceleration + lateralDeceleration + lateralDeceleration) * horizontalDeltaTime;
										}
									}
									else if (this.ActorInstanceSubData.CurrentMovementRateX > targetDeltaX)
									{
										this.ActorInstanceSubData.CurrentMovementRateX -= lateralAcceleration * horizontalDeltaTime;
										if (this.ActorInstanceSubData.CurrentMovementRateX < targetDeltaX)
										{
											this.ActorInstanceSubData.CurrentMovementRateX = targetDeltaX;
										}
									}
									else
									{
										this.ActorInstanceSubData.CurrentMovementRateX += lateralAcceleration * horizontalDeltaTime;
										if (this.ActorInstanceSubData.CurrentMovementRateX > targetDeltaX)
										{
											this.ActorInstanceSubData.CurrentMovementRateX = targetDeltaX;
										}
									}
								}
								else if (targetDeltaX < 0f)
								{
									if (this.ActorInstanceSubData.CurrentMovementRateX > 0f)
									{
										if (canTurnAbruptly)
										{
											this.ActorInstanceSubData.CurrentMovementRateX = 0f;
										}
										else
										{
											this.ActorInstanceSubData.CurrentMovementRateX -= (lateralDeceleration + lateralDeceleration + lateralDeceleration) * horizontalDeltaTime;
										}
									}
									else if (this.ActorInstanceSubData.CurrentMovementRateX < targetDeltaX)
									{
										this.ActorInstanceSubData.CurrentMovementRateX += lateralAcceleration * horizontalDeltaTime;
										if (this.ActorInstanceSubData.CurrentMovementRateX > targetDeltaX)
										{
											this.ActorInstanceSubData.CurrentMovementRateX = targetDeltaX;
										}
									}
									else
									{
										this.ActorInstanceSubData.CurrentMovementRateX -= lateralAcceleration * horizontalDeltaTime;
										if (this.ActorInstanceSubData.CurrentMovementRateX < targetDeltaX)
										{
											this.ActorInstanceSubData.CurrentMovementRateX = targetDeltaX;
										}
									}
								}
								else if (canTurnAbruptly)
								{
									// With no X target, abrupt flyers stop at once and others
									// brake toward zero without crossing it.
									this.ActorInstanceSubData.CurrentMovementRateX = 0f;
								}
								else if (this.ActorInstanceSubData.CurrentMovementRateX > 0f)
								{
									this.ActorInstanceSubData.CurrentMovementRateX -= lateralDeceleration * horizontalDeltaTime;
									if (this.ActorInstanceSubData.CurrentMovementRateX < 0f)
									{
										this.ActorInstanceSubData.CurrentMovementRateX = 0f;
									}
								}
								else
								{
									this.ActorInstanceSubData.CurrentMovementRateX += lateralDeceleration * horizontalDeltaTime;
									if (this.ActorInstanceSubData.CurrentMovementRateX > 0f)
									{
										this.ActorInstanceSubData.CurrentMovementRateX = 0f;
									}
								}
								if (targetDeltaY > 0f && effectiveCanFly)
								{
									// A flyer moving down accelerates toward its downward target,
									// clamped at the target.
									this.ActorInstanceSubData.CurrentMovementRateY += downwardAcceleration * verticalDeltaTime;
									if (this.ActorInstanceSubData.CurrentMovementRateY > targetDeltaY)
									{
										this.ActorInstanceSubData.CurrentMovementRateY = targetDeltaY;
									}
								}
								else if (targetDeltaY < 0f)
								{
									// A downward speed is cancelled first for abrupt flyers and
									// jumpers, so an upward input takes effect immediately.
									if (this.ActorInstanceSubData.CurrentMovementRateY > 0f && (canTurnAbruptly || canJump))
									{
										this.ActorInstanceSubData.CurrentMovementRateY = 0f;
									}
									this.ActorInstanceSubData.CurrentMovementRateY -= upwardAcceleration * verticalDeltaTime;
									// The upward speed is kept between the minimum jump rate
									// (−minimumJumpRate) and the target (targetDeltaY). For example, with a
									// minimum of 300 and a target of −800, a speed of −100 becomes −300,
									// and a speed of −900 becomes −800.
									if (this.ActorInstanceSubData.CurrentMovementRateY > -minimumJumpRate)
									{
										this.ActorInstanceSubData.CurrentMovementRateY = -minimumJumpRate;
									}
									if (this.ActorInstanceSubData.CurrentMovementRateY < targetDeltaY)
									{
										this.ActorInstanceSubData.CurrentMovementRateY = targetDeltaY;
									}
									// While rising, the falling start point follows the entity, so
									// a fall is measured from the top of the rise.
									this.ActorInstanceSubData.PointHasBeenFallingSince = this.CurrentLocation.Y;
								}
								else if (effectiveCanFly)
								{
									// A flyer with no vertical target brakes toward zero at twice
									// the lateral rate, or stops at once if it can turn abruptly.
									if (canTurnAbruptly)
									{
										this.ActorInstanceSubData.CurrentMovementRateY = 0f;
									}
									else if (this.ActorInstanceSubData.CurrentMovementRateY > 0f)
									{
										this.ActorInstanceSubData.CurrentMovementRateY -= (lateralAcceleration + lateralAcceleration) * verticalDeltaTime;
										if (this.ActorInstanceSubData.CurrentMovementRateY < 0f)
										{
											this.ActorInstanceSubData.CurrentMovementRateY = 0f;
										}
									}
									else
									{
										this.ActorInstanceSubData.CurrentMovementRateY += (lateralAcceleration + lateralAcceleration) * verticalDeltaTime;
										if (this.ActorInstanceSubData.CurrentMovementRateY > 0f)
										{
											this.ActorInstanceSubData.CurrentMovementRateY = 0f;
										}
									}
								}
								else if (this.TypeData.ActorSubData.PersonalGravityFixedRate != 0)
								{
									// Fixed-rate gravity falls at a constant speed while airborne
									// and stops on ground, with no acceleration.
									if (!this.ActorInstanceSubData.IsStandingOnSolidGround)
									{
										this.ActorInstanceSubData.CurrentMovementRateY = (float)this.TypeData.ActorSubData.PersonalGravityFixedRate;
										this.ActorInstanceSubData.WasLastStandingOnSolidGround = false;
									}
									else
									{
										this.ActorInstanceSubData.CurrentMovementRateY = 0f;
										this.ActorInstanceSubData.WasLastStandingOnSolidGround = true;
									}
								}
								else if (downwardAcceleration > 0f)
								{
									bool isStandingOnGround = false;
									if (this.TypeData.ActorSubData.FloatsInWater && waterType != WaterType.None)
									{
										// Floaters probe for water above them, three times the Y
										// rate away and at least 5 pixels up. A rate of 10 gives
										// 30, which is clamped to -5, while -200 gives -600. Water
										// at the probe makes them rise at 200 per second, and
										// otherwise they hover.
										int waterProbeOffsetY = Mathf.FloorToInt(this.ActorInstanceSubData.CurrentMovementRateY + this.ActorInstanceSubData.CurrentMovementRateY + this.ActorInstanceSubData.CurrentMovementRateY);
										if (waterProbeOffsetY > -5)
										{
											waterProbeOffsetY = -5;
										}
										if (this.CalculateIsInWater(waterProbeOffsetY) != WaterType.None)
										{
											this.ActorInstanceSubData.CurrentMovementRateY = -200f;
											this.ActorInstanceSubData.WasLastStandingOnSolidGround = false;
										}
										else
										{
											this.ActorInstanceSubData.CurrentMovementRateY = 0f;
											this.ActorInstanceSubData.WasLastStandingOnSolidGround = false;
										}
									}
									else if (!this.ActorInstanceSubData.IsStandingOnSolidGround)
									{
										// Leaving ground from rest starts the fall at 400, then
										// adds gravity and caps at the maximum fall rate. With
										// gravity of 2000 and a delta of 0.02, the first step
										// gives 440.
										if (this.ActorInstanceSubData.WasLastStandingOnSolidGround && this.ActorInstanceSubData.CurrentMovementRateY == 0f)
										{
											this.ActorInstanceSubData.CurrentMovementRateY = 400f;
										}
										this.ActorInstanceSubData.CurrentMovementRateY += downwardAcceleration * verticalDeltaTime;
										if (this.ActorInstanceSubData.CurrentMovementRateY > this.GetEffectiveMaxGravityRate())
										{
											this.ActorInstanceSubData.CurrentMovementRateY = this.GetEffectiveMaxGravityRate();
										}
										this.ActorInstanceSubData.WasLastStandingOnSolidGround = false;
									}
									else
									{
										isStandingOnGround = true;
										this.ActorInstanceSubData.WasLastStandingOnSolidGround = true;
										this.ActorInstanceSubData.CurrentMovementRateY = 0f;
									}
									// Falling damage is attempted on each step the entity is on
									// ground or in liquid.
									if (isStandingOnGround || waterType != WaterType.None)
									{
										this.TryToApplyFallingDamage();
									}
								}
							}
							// Blocked or telegraphing entities do not move at all this step.
							// Movement is applied only in the third branch.
							if (this.ActorInstanceSubData.aiIsBlockedFromActualMovement)
							{
								this.ActorInstanceSubData.LastMovedX = 0.0;
								this.ActorInstanceSubData.LastMovedY = 0.0;
								this.ActorInstanceSubData.IsMoving = false;
								this.ActorInstanceSubData.Stance = ActorImageStance.Standing;
							}
							else if (this.ActorInstanceSubData.RemainingTelegraphingTime > 0f)
							{
								this.ActorInstanceSubData.LastMovedX = 0.0;
								this.ActorInstanceSubData.LastMovedY = 0.0;
								this.ActorInstanceSubData.IsMoving = false;
								this.ActorInstanceSubData.Stance = ActorImageStance.Magic;
							}
							else if (this.ActorInstanceSubData.CurrentMovementRateX != 0f || this.ActorInstanceSubData.CurrentMovementRateY != 0f || fourDirection != FourDirection.Length)
							{
								this.ActorInstanceSubData.LastMovedX = 0.0;
								this.ActorInstanceSubData.LastMovedY = 0.0;
								// Liquid drag changes only the local copies of the rates, so the
								// stored rates stay unchanged. For an ordinary swimmer in acid, X
								// 300 becomes 150, and a fall of 400 becomes 40, or about 66.7
								// when heavy or pressing down.
								float rateX = this.ActorInstanceSubData.CurrentMovementRateX;
								float rateY = this.ActorInstanceSubData.CurrentMovementRateY;
								switch (waterType)
								{
								case WaterType.AcidWater:
									if (!this.TypeData.ActorSubData.IsImmuneToAcidWater)
									{
										bool isCharacterHeavyOrTryingToMoveDown = this.GetIsCharacterHeavyOrTryingToMoveDown();
										if (this.GetEffectiveIsAGoodSwimmer())
										{
											rateX *= 0.9f;
											if (hasGravity)
											{
												if (rateY > 0f)
												{
													rateY /= (isCharacterHeavyOrTryingToMoveDown ? 4f : 8f);
												}
												else
												{
													rateY /= 1.1f;
												}
											}
											else
											{
												rateY *= 0.9f;
											}
										}
										else if (this.TypeData.ActorSubData.IsHeavyCharacter)
										{
											rateX *= 0.75f;
											if (hasGravity)
											{
												if (rateY > 0f)
												{
													rateY /= (isCharacterHeavyOrTryingToMoveDown ? 5f : 9f);
												}
												else
												{
													rateY /= 1.1f;
												}
											}
											else
											{
												rateY *= 0.9f;
											}
										}
										else
										{
											rateX /= 2f;
											if (hasGravity)
											{
												if (rateY > 0f)
												{
													rateY /= (isCharacterHeavyOrTryingToMoveDown ? 6f : 10f);
												}
												else
												{
													rateY /= 1.5f;
												}
											}
											else
											{
												rateY /= 2f;
											}
										}
									}
									break;
								// Lava uses stronger drag tiers. An ordinary entity moves at a
								// quarter of its X rate and falls 15 to 20 times slower.
								case WaterType.Lava:
									if (!this.TypeData.ActorSubData.IsImmuneToLava)
									{
										bool isCharacterHeavyOrTryingToMoveDown = this.GetIsCharacterHeavyOrTryingToMoveDown();
										if (this.TypeData.ActorSubData.IsAdvancedLavaProtection)
										{
											rateX *= 0.75f;
											if (hasGravity)
											{
												if (rateY > 0f)
												{
													rateY /= (isCharacterHeavyOrTryingToMoveDown ? 5f : 9f);
												}
												else
												{
													rateY /= 1.1f;
												}
											}
											else
											{
												rateY *= 0.9f;
											}
										}
										else if (this.TypeData.ActorSubData.IsHeavyCharacter)
										{
											rateX /= 2f;
											if (hasGravity)
											{
												if (rateY > 0f)
												{
													rateY /= (isCharacterHeavyOrTryingToMoveDown ? 10f : 15f);
												}
												else
												{
													rateY /= 2.5f;
												}
											}
											else
											{
												rateY /= 3f;
											}
										}
										else
										{
											rateX /= 4f;
											if (hasGravity)
											{
												if (rateY > 0f)
												{
													rateY /= (isCharacterHeavyOrTryingToMoveDown ? 15f : 20f);
												}
												else
												{
													rateY /= 3f;
												}
											}
											else
											{
												rateY /= 4f;
											}
										}
									}
									break;
								}
								// The pre-move location is kept so the actual displacement after
								// collisions can be measured.
								double x = this.CurrentLocationF.X;
								double y = this.CurrentLocationF.Y;
								float moveX = rateX * horizontalDeltaTime;
								float moveY = rateY * verticalDeltaTime;
								if (this.TypeData.ActorSubData.SineWaveDisplacementAtMaximumTimeToLive != 0f || this.TypeData.ActorSubData.AdditionalSineWaveDisplacementAtNoRemainingTimeToLive != 0f)
								{
									if (this.TypeData.ActorSubData.StartingTimeToLive > 0f && this.TypeData.ActorSubData.SineWaveDisplacementPeriod > 0f)
									{
										float originalDYForSineMovementCalculation = this.ActorInstanceSubData.OriginalDYForSineMovementCalculation;
										float perpendicularY = -this.ActorInstanceSubData.OriginalDXForSineMovementCalculation;
										if (originalDYForSineMovementCalculation != 0f || perpendicularY != 0f)
										{
											// The sideways direction (dy, -dx) is normalised by
											// the sum of absolute values rather than Euclidean
											// length. An original (3, 4) gives (4, -3) / 7 ≈
											// (0.571, -0.429).
											float perpendicularLength = Mathf.Abs(originalDYForSineMovementCalculation) + Mathf.Abs(perpendicularY);
											float unitX = originalDYForSineMovementCalculation / perpendicularLength;
											float unitY = perpendicularY / perpendicularLength;
											float startingTimeToLive = this.CalculateStartingTimeToLive(this.CurrentChunk);
											float elapsedTimeToLive = startingTimeToLive - this.ActorInstanceSubData.TimeToLive;
											float amplitude = this.TypeData.ActorSubData.SineWaveDisplacementAtMaximumTimeToLive;
											if (this.TypeData.ActorSubData.AdditionalSineWaveDisplacementAtNoRemainingTimeToLive != 0f)
											{
												// Amplitude grows linearly from the base value to
												// base plus the additional value as time to live
												// elapses.
												amplitude += this.TypeData.ActorSubData.AdditionalSineWaveDisplacementAtNoRemainingTimeToLive * (elapsedTimeToLive / startingTimeToLive);
											}
											float elapsedTimesTwoPi = elapsedTimeToLive * 6.2831855f;
											// The phase completes one cycle per period. With a
											// period of 0.5 and 0.125 elapsed, sin(π/2) = 1 and
											// the full amplitude is added to this step's
											// displacement.
											float phase = elapsedTimesTwoPi / this.TypeData.ActorSubData.SineWaveDisplacementPeriod;
											float sine = Mathf.Sin(phase);
											float offset = amplitude * sine;
											moveX += unitX * offset;
											moveY += unitY * offset;
										}
									}
								}
								this.AddToCurrentLocation((double)moveX, (double)moveY, CollisionType.WithActor, MovementType.ActorMovement);
								// Time spent at an unchanged X feeds the wind gate above and the
								// automatic jump below.
								if (this.ActorInstanceSubData.LastXPosition == this.CurrentLocation.X)
								{
									this.ActorInstanceSubData.AmountOfTimeAtLastXPosition += Game.Instance.GameDeltaTime;
								}
								else
								{
									this.ActorInstanceSubData.LastXPosition = this.CurrentLocation.X;
									this.ActorInstanceSubData.AmountOfTimeAtLastXPosition = 0f;
								}
								// Unchanged Y means vertical motion was blocked. A jumper with a Y
								// target stops vertically. Otherwise upward speed is cleared, and
								// a non-player stuck at the same X for 0.01 seconds or more that
								// can jump up starts an automatic jump at the maximum jump rate.
								if (y == this.CurrentLocationF.Y)
								{
									rateY = 0f;
									this.ActorInstanceSubData.LastMovedY = 0.0;
									if (canJump)
									{
										if (this.ActorInstanceSubData.TargetMovementDeltaY != 0f)
										{
											this.ActorInstanceSubData.CurrentMovementRateY = 0f;
										}
										else
										{
											if (this.ActorInstanceSubData.CurrentMovementRateY < 0f)
											{
												this.ActorInstanceSubData.CurrentMovementRateY = 0f;
											}
											if (this.PlayerCharacterInstanceSubData == null && this.ActorInstanceSubData.AmountOfTimeAtLastXPosition >= 0.01f && !this.GetIsCurrentJumpDisabled() && this.CalculateCanJumpUp())
											{
												this.ActorInstanceSubData.IsOverridingZeroTargetMovementDeltaY = true;
												this.ActorInstanceSubData.TargetMovementDeltaY = -this.GetEffectiveMaximumJumpRate();
											}
										}
									}
								}
								// Once the automatic jump has moved the entity in X, the override
								// ends and a small upward rate of -2 is set.
								if (this.ActorInstanceSubData.IsOverridingZeroTargetMovementDeltaY && x != this.CurrentLocationF.X)
								{
									this.ActorInstanceSubData.IsOverridingZeroTargetMovementDeltaY = false;
									this.ActorInstanceSubData.TargetMovementDeltaY = 0f;
									this.ActorInstanceSubData.CurrentMovementRateY = -2f;
								}
								// Facing follows the X rate unless the entity is concentrating on
								// a spell crest.
								if (!this.GetHasCondition(OngoingConditionType.ConcentratingOnSpellCrest))
								{
									if (rateX > 0f)
									{
										this.ActorInstanceSubData.SetFacing(ActorFacingDirection.East, false);
									}
									else if (rateX < 0f)
									{
										this.ActorInstanceSubData.SetFacing(ActorFacingDirection.West, false);
									}
								}
								// LastMoved holds the actual displacement after collisions, while
								// LastNonZeroMoved holds rates after liquid drag.
								this.ActorInstanceSubData.LastMovedX = this.CurrentLocationF.X - x;
								this.ActorInstanceSubData.LastMovedY = this.CurrentLocationF.Y - y;
								if (rateY != 0f)
								{
									this.ActorInstanceSubData.LastNonZeroMovedY = (double)rateY;
								}
								if (rateX != 0f)
								{
									this.ActorInstanceSubData.LastNonZeroMovedX = (double)rateX;
								}
								// Rising or horizontal motion always counts as moving. Moving down
								// counts only for weightless or airborne entities, so sinking into
								// ground does not.
								bool isMovingDown = this.ActorInstanceSubData.LastMovedY > 0.0 && (!hasGravity || !this.ActorInstanceSubData.IsStandingOnSolidGround);
								if (rateX != 0f || rateY < 0f)
								{
									this.ActorInstanceSubData.IsMoving = true;
								}
								else
								{
									this.ActorInstanceSubData.IsMoving = isMovingDown;
								}
								// NPC-capable jumpers show Jump while rising and Fall while
								// descending, except when walking over ground that should not show
								// a fall. Other types use Jump and Fall only if they have those
								// stances.
								if (this.ActorInstanceSubData.IsMoving)
								{
									this.ActorInstanceSubData.Stance = ActorImageStance.Moving;
									if (canJump)
									{
										if (this.TypeData.ActorSubData.GetCanBeNPC(true, true))
										{
											if (this.ActorInstanceSubData.CurrentMovementRateY < 0f)
											{
												this.ActorInstanceSubData.Stance = ActorImageStance.Jump;
											}
											else if (isMovingDown)
											{
												if (this.ActorInstanceSubData.LastMovedX != 0.0 && !this.GetIsCurrentJumpDisabled() && this.CalculateIsAboveGroundWhereShouldNotShowFalling())
												{
													this.ActorInstanceSubData.Stance = ActorImageStance.Moving;
												}
												else
												{
													this.ActorInstanceSubData.Stance = ActorImageStance.Fall;
												}
											}
										}
										else if (this.TypeData.ActorSubData.UsesJumpStance)
										{
											if (this.ActorInstanceSubData.CurrentMovementRateY < 0f)
											{
												this.ActorInstanceSubData.Stance = ActorImageStance.Jump;
											}
											else if (this.TypeData.ActorSubData.UsesFallStance)
											{
												if (this.ActorInstanceSubData.LastMovedX != 0.0 && !this.GetIsCurrentJumpDisabled() && this.CalculateIsAboveGroundWhereShouldNotShowFalling())
												{
													this.ActorInstanceSubData.Stance = ActorImageStance.Moving;
												}
												else
												{
													this.ActorInstanceSubData.Stance = ActorImageStance.Fall;
												}
											}
											else
											{
												this.ActorInstanceSubData.Stance = ActorImageStance.Moving;
											}
										}
									}
								}
								else
								{
									this.ActorInstanceSubData.Stance = ActorImageStance.Standing;
								}
								if (this.ActorInstanceSubData.IsDucking)
								{
									this.ActorInstanceSubData.Stance = ActorImageStance.Hit;
								}
							}
							else
							{
								this.ActorInstanceSubData.IsMoving = false;
								if (this.ActorInstanceSubData.IsDucking)
								{
									this.ActorInstanceSubData.Stance = ActorImageStance.Hit;
								}
								else
								{
									this.ActorInstanceSubData.Stance = ActorImageStance.Standing;
								}
							}
						}
						// These overrides mirror the playback path, so both paths end with
						// matching stance rules.
						if (this.ActorInstanceSubData.Stance == ActorImageStance.Standing && this.ActorInstanceSubData.WindblownRate != 0f)
						{
							this.ActorInstanceSubData.Stance = ActorImageStance.Hit;
						}
						if (this.ActorInstanceSubData.SoftOutlineStance != ActorImageStance.Standing && (!this.TypeData.ActorSubData.GetCanBeNPC(true, true) || this.ActorInstanceSubData.Stance != ActorImageStance.Moving || this.ActorInstanceSubData.SoftOutlineStance != ActorImageStance.Magic))
						{
							this.ActorInstanceSubData.Stance = this.ActorInstanceSubData.SoftOutlineStance;
						}
						if (this.GetHasCondition(OngoingConditionType.IsNPCBeingRescued))
						{
							this.ActorInstanceSubData.Stance = ActorImageStance.Fall;
						}
						// An AI that was moving at the start of this step loses its spawn
						// invincibility through a queued ability. Clients never queue this, and
						// the pending check keeps it to one request.
						if (this.PlayerCharacterInstanceSubData == null && Game.Instance.ProcessMode != ProcessMode.MultiplayerClient && this.GetHasCondition(OngoingConditionType.JustEnteredChunkInvincibility) && isAIMoving && !Game.Instance.GetAreThereAnyPendingAbilityUsesForEntity(this, new AbilityType[]
						{
							AbilityType.RemoveInvincibilityFromNonPlayerEntity
						}))
						{
							this.CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.RemoveInvincibilityFromNonPlayerEntity)));
						}
						// While jumping is disabled, any automatic-jump target is cancelled.
						// Landing with no upward speed applies falling damage and resets the jump
						// state.
						if (this.GetIsCurrentJumpDisabled())
						{
							if (this.ActorInstanceSubData.IsOverridingZeroTargetMovementDeltaY)
							{
								this.ActorInstanceSubData.TargetMovementDeltaY = 0f;
							}
							if (this.ActorInstanceSubData.CurrentMovementRateY >= 0f && this.ActorInstanceSubData.IsStandingOnSolidGround)
							{
								this.TryToApplyFallingDamage();
								this.ActorInstanceSubData.ElapsedJumpTimeThisJump = 0f;
								this.ActorInstanceSubData.NumberOfJumpsUsed = 0;
								this.ActorInstanceSubData.IsOverridingZeroTargetMovementDeltaY = false;
								this.ActorInstanceSubData.aiIsLeapingRecklessly = false;
							}
						}
						else if (this.TypeData.ActorSubData.JumpAcceleration > 0f && this.ActorInstanceSubData.TargetMovementDeltaY == 0f)
						{
							// With no vertical target, a jumper moving vertically above ground
							// where a fall should show, or still rising, has its jump window
							// marked used up. The remaining jump time used for vertical clipping
							// is then zero.
							if (Mathf.RoundToInt(this.ActorInstanceSubData.CurrentMovementRateY) != 0 && !this.CalculateIsAboveGroundWhereShouldNotShowFalling())
							{
								this.ActorInstanceSubData.ElapsedJumpTimeThisJump = this.GetEffectiveMaximumElapsedJumpTime();
							}
							else if (this.ActorInstanceSubData.CurrentMovementRateY < 0f)
							{
								this.ActorInstanceSubData.ElapsedJumpTimeThisJump = this.GetEffectiveMaximumElapsedJumpTime();
							}
						}
					}
				}
				// The parent is looked up once by ID. The ID is cleared even when not found, so
				// there is no retry.
				if (this.ParentEntityIDToFind >= 0L && this.CurrentChunk != null)
				{
					if (this.CurrentChunk.GameEntitiesByID.ContainsKey(this.ParentEntityIDToFind))
					{
						this.ParentEntity = this.CurrentChunk.GameEntitiesByID[this.ParentEntityIDToFind];
					}
					this.ParentEntityIDToFind = -1L;
				}
				if (this.ParentEntity != null)
				{
					int pieceX = this.ParentEntity.currentLocation.X;
					// The piece offset is mirrored when an actor parent faces west and can flip.
					// With a parent at X 500 and an offset of 20, the piece sits at 520 facing
					// east and 480 facing west.
					if (this.ParentEntity.TypeData.Category != GameEntityCategory.Actor || this.ParentEntity.ActorInstanceSubData.Facing == ActorFacingDirection.East || !this.ParentEntity.TypeData.ActorSubData.CanFlipImageBasedOnFacing)
					{
						pieceX += this.TypeData.ThisExtraPieceLocationOffsetX;
					}
					else
					{
						pieceX -= this.TypeData.ThisExtraPieceLocationOffsetX;
					}
					int pieceY = this.ParentEntity.currentLocation.Y + this.TypeData.ThisExtraPieceLocationOffsetY;
					// The piece snaps to its parent without collision, and only when its position
					// has changed.
					if (this.currentLocation.X != pieceX || this.currentLocation.Y != pieceY)
					{
						this.SetCurrentLocation(ZenmevelPoint.Create(pieceX, pieceY), CollisionType.SkipCollision, false);
					}
				}
				if (this.TypeData.PerFrameNonSimEffectSpawningProfiles != null && this.TypeData.PerFrameNonSimEffectSpawningProfiles.Count > 0 && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer)
				{
					bool isOtherPlayersEntity = false;
					// On clients, entities immune to monsters and stamped with another player's
					// slot (slot + 1, where 0 means no stamp) spawn no visual effects locally.
					if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient && Game.Instance.RunStatus != RunStatus.GameStart && this.TypeData.CollisionProfile.IsImmuneToMonstersForCollisions)
					{
						int stampFromGameEntityID = World.Instance.GetStampFromGameEntityID(this.PrimaryKeyID);
						if (stampFromGameEntityID != 0 && stampFromGameEntityID != Game.Instance.LocalPlayerAccount.SlotOnServer + 1)
						{
							isOtherPlayersEntity = true;
						}
					}
					if (!isOtherPlayersEntity)
					{
						int passes = 1;
						// Each charge level adds one more spawning pass per step.
						if (this.TypeData.Category == GameEntityCategory.Actor && this.ActorInstanceSubData.ChargeLevel > 0)
						{
							passes += this.ActorInstanceSubData.ChargeLevel;
						}
						if (this.PerFrameNonSimEffectSpawningProfileAccumulatedSeconds == null)
						{
							this.PerFrameNonSimEffectSpawningProfileAccumulatedSeconds = new List<float>();
						}
						// Accumulators are matched to profiles by index. New entries start at
						// 10000.
						while (this.PerFrameNonSimEffectSpawningProfileAccumulatedSeconds.Count < this.TypeData.PerFrameNonSimEffectSpawningProfiles.Count)
						{
							this.PerFrameNonSimEffectSpawningProfileAccumulatedSeconds.Add(10000f);
						}
						for (int pass = 0; pass < passes; pass++)
						{
							for (int profileIndex = 0; profileIndex < this.TypeData.PerFrameNonSimEffectSpawningProfiles.Count; profileIndex++)
							{
								NonSimEffectSpawningProfile nonSimEffectSpawningProfile = this.TypeData.PerFrameNonSimEffectSpawningProfiles[profileIndex];
								// Each profile updates its own accumulator by ref, and the result
								// is stored back for the next step.
								float accumulatedSeconds = this.PerFrameNonSimEffectSpawningProfileAccumulatedSeconds[profileIndex];
								if (nonSimEffectSpawningProfile.ShouldStayRelativeToEntity)
								{
									nonSimEffectSpawningProfile.CreateEffect(this, this.ActorInstanceSubData == null ? 0f : ((float)this.ActorInstanceSubData.LastMovedX), this.ActorInstanceSubData == null ? 0f : ((float)this.ActorInstanceSubData.LastMovedY), ref accumulatedSeconds);
								}
								else
								{
									nonSimEffectSpawningProfile.CreateEffect(this.CurrentChunk, this, this.CurrentLocation, this.ActorInstanceSubData == null ? 0f : ((float)this.ActorInstanceSubData.LastMovedX), this.ActorInstanceSubData == null ? 0f : ((float)this.ActorInstanceSubData.LastMovedY), ref accumulatedSeconds);
								}
								this.PerFrameNonSimEffectSpawningProfileAccumulatedSeconds[profileIndex] = accumulatedSeconds;
							}
						}
					}
				}
				// Edge transitions apply only to the locally controlled entity on ground-level
				// chunks larger than 4 tiles in either direction, and not while a transition
				// request awaits a reply.
				if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this && this.CurrentChunk.GetIsGroundLevelChunk() && (this.CurrentChunk.CurrentWidthInTiles > 4 || this.CurrentChunk.CurrentHeightInTiles > 4) && !Game.Instance.IsClientWaitingForResponseToSentChunkTransitionQueueingAbilityMessage)
				{
					ZenmevelRectangle collisionRectangle = this.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular);
					ZenmevelRectangle zenmevelRectangle;
					// The inner band spans X 128 to width - 128. In a chunk 2048 pixels wide that
					// is 128 to 1920. Leaving it completely triggers a transition.
					zenmevelRectangle.X = 128;
					zenmevelRectangle.Y = 0;
					zenmevelRectangle.Width = this.CurrentChunk.CurrentWidthInPixels - 256;
					zenmevelRectangle.Height = this.CurrentChunk.CurrentHeightInPixels;
					if (!collisionRectangle.IntersectsWith(zenmevelRectangle))
					{
						if (this.CurrentChunk.Metadata == null)
						{
							this.TryToUseChunkTransitionAbility(AbilityType.ExitToWorldMapChunk, null, -1, -1, false, false, false);
						}
						else
						{
							// Near the left edge means X ≤ 256. Leaving toward the world-map side
							// exits an exit chunk or moves outward to the parent node. Leaving the
							// other side moves inward to the first sub-chunk.
							bool isNearLeftEdge = this.CurrentLocation.X <= 256;
							DungeonNode dungeonNode = null;
							if (this.CurrentChunk.Metadata.IsWorldMapOnLeft == isNearLeftEdge)
							{
								if (this.CurrentChunk.Metadata.DungeonNode.IsExitChunk)
								{
									if (this.CurrentChunk.Metadata.DungeonNode.Dungeon.ParentMissionID >= 0)
									{
										this.TryToUseChunkTransitionAbility(AbilityType.ExitToParentDungeonFromMission, null, -1, -1, false, false, false);
									}
									else
									{
										this.TryToUseChunkTransitionAbility(AbilityType.ExitToWorldMapChunk, null, -1, -1, false, false, false);
									}
								}
								else
								{
									dungeonNode = this.CurrentChunk.Metadata.DungeonNode.ParentNode;
								}
							}
							else if (this.CurrentChunk.Metadata.DungeonNode.SubChunks.Count > 0)
							{
								dungeonNode = this.CurrentChunk.Metadata.DungeonNode.SubChunks[0];
							}
							// The chosen node only decides whether a transition happens. The
							// ability receives no node, only the inward or outward direction.
							if (dungeonNode != null)
							{
								if (this.CurrentChunk.Metadata.IsWorldMapOnLeft == isNearLeftEdge)
								{
									this.TryToUseChunkTransitionAbility(AbilityType.EnterGroundLevelChunkMovingOutward, null, -1, -1, false, false, false);
								}
								else
								{
									this.TryToUseChunkTransitionAbility(AbilityType.EnterGroundLevelChunkMovingInward, null, -1, -1, false, false, false);
								}
							}
						}
					}
				}
				if (this.ActorInstanceSubData != null && this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayInitiateTimeToLifeShorteningAbilityChanges())
				{
					// Stationary time accumulates while the rounded larger displacement component
					// is zero.
					if ((int)Math.Round(Math.Max(Math.Abs(this.ActorInstanceSubData.LastMovedX), Math.Abs(this.ActorInstanceSubData.LastMovedY))) == 0)
					{
						this.ActorInstanceSubData.TimeHasBeenStationary += Game.Instance.GameDeltaTime;
					}
					else
					{
						this.ActorInstanceSubData.TimeHasBeenStationary = 0f;
					}
					// A flagged spell that stays still for more than 0.4 seconds has its time to
					// live set to zero. The time-to-live check above then ends it on the next
					// step.
					if (this.TypeData.CollisionProfile.IsSpellActorForCollisions && this.ActorInstanceSubData.TimeHasBeenStationary > 0.4f && this.TypeData.ActorSubData != null && this.TypeData.ActorSubData.TimeToLiveIsShortenedByRemainingStationaryIfSpell)
					{
						this.ActorInstanceSubData.TimeToLive = 0f;
					}
				}
				// Client updates are checked only here, so the early returns and the out-of-time
				// and zero-stamina branches skip this check.
				this.CheckForNeedToUpdateClients();
			}
		}
	}
}
