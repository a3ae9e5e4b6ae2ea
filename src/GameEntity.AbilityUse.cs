using UnityEngine;
using System;

public partial class GameEntity {
    /// <summary>
    /// Flags a movement change on the first call and seeds the X delta from the current target, so
    /// only Y changes and the existing X is kept. Later calls overwrite only Y.
    /// </summary>
    private void SetMovementDesiredDeltaY(ref bool doMovementDeltaChange, ref float desiredDY, ref float desiredDX, float newDesiredDY) {
        if (!doMovementDeltaChange) {
            doMovementDeltaChange = true;
            desiredDX = this.ActorInstanceSubData.TargetMovementDeltaX;
        }
        desiredDY = newDesiredDY;
    }
	#region AI Simulation
	/// <summary>
	/// Every flag narrows the result, so a call with all flags false accepts any destroyable,
	/// rangeable actor that is present and not invincible. Cheap type-data checks come first so
	/// most entities fail early.
	/// </summary>
	private bool AI_GetIsValidChaseTargetForEntitySimulatedByThisProcess(bool MustBePlayer, bool MustBeNPCFullOrPlayer, bool MustBeNotFullHealth, bool MustBeCharacterOrMonsterForCollisions, bool MustBeHostile, bool MustBeNPCTargetableByMonsters, bool MustBeInFrontOfCharacterFacing, ActorFacingDirection ChaserFacingDirection, int ChaserXCoordinate, bool CameFromPlayerAccountLoop, int ChaserChunkID) {
		//This is a critical method -- needs to be as fast as possible!@#$%
		if (this.TypeData.ActorSubData == null) return false; //no AI for entities that are NOT actors
		if (!this.TypeData.CanBeDestroyed) return false; //it's on our side, basically
		if (!this.TypeData.CanBeDirectlyTargetedByRangedSpells) return false;
        // Entities reached from the player-account loop must be in the chaser's own chunk,
        // present, not invincible and targetable by monsters. A null chunk always rejects.
        if (CameFromPlayerAccountLoop) {
            if (this.CurrentChunk == null || this.CurrentChunk.ChunkPrimaryKeyID != ChaserChunkID
                || this.ActorInstanceSubData.IsInvincibleThisFrame || this.GetIsConsideredAbsentFromChunk(AbsenteeType.MostPessimisticForTargeting)
                || !this.TypeData.ActorSubData.CanBeTargetedByMonsters
                ) return false;
        }
        // Only entities whose stance is exactly IAmOnTheMonsterTeam count as hostile.
        // LovesEveryone and CaresAboutTeamColor fail this check.
        if (MustBeHostile) {
			if (this.TypeData.CollisionProfile.AttackStance != AttackStance.IAmOnTheMonsterTeam) return false;
		}
		if (MustBeCharacterOrMonsterForCollisions) {
			if (!this.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions) return false;
		}
        if (MustBeNPCTargetableByMonsters) {
            //this has to hit npcs but not monsters, so there's not an option for it in MustBeCharacterOrMonsterForCollisions
			if (!this.TypeData.ActorSubData.CanBeTargetedByMonsters) return false;
            // Both flags are passed as false here, a narrower NPC test than the (true, true) call
            // used for MustBeNPCFullOrPlayer.
            if (!this.TypeData.ActorSubData.GetCanBeNPC(false, false)) return false;
		}
        if (this.ActorInstanceSubData.IsInvincibleThisFrame || GetIsConsideredAbsentFromChunk(AbsenteeType.MostPessimisticForTargeting)) return false; //invincibility this frame basically ignores all projectiles
        if (MustBePlayer) {
			if (!this.GetIsDirectlyControlledByAnyPlayer()) return false;
		}
        if (MustBeNPCFullOrPlayer) {
			if (this.TypeData.ActorSubData == null || !this.TypeData.ActorSubData.GetCanBeNPC(true, true)) return false;
		}
        //don't target things that don't matter
        if (GetIsDirectlyControlledByAnyPlayer() && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && this.PrimaryKeyID != Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID) {
            return false;
        }
        if (MustBeNotFullHealth) {
			// Lost stamina is rounded first, so 0.4 lost counts as full health and 0.6 counts as
			// hurt.
			if (Mathf.RoundToInt(this.lostStamina) <= 0) return false;
		}
		if (MustBeInFrontOfCharacterFacing) {
			// A west-facing chaser rejects targets with a larger X, and an east-facing one rejects
			// targets with a smaller X. A target at exactly the chaser's X passes in both
			// directions.
			if (ChaserFacingDirection == ActorFacingDirection.West && ChaserXCoordinate < this.CurrentLocation.X) return false;
			if (ChaserFacingDirection == ActorFacingDirection.East && ChaserXCoordinate > this.CurrentLocation.X) return false;
		}
		return true;
	}
	/// <summary>
	/// OtherAttackStance is the shooter's own team, not the team of whoever fired it. Team rules
	/// are applied after the basic presence and platform checks.
	/// </summary>
	private bool AI_GetIsValidTargetToFireAtForEntitySimulatedByThisProcess(bool MustBeTargetableByMonsters, bool MustBeSkyboundTarget, AttackStance OtherAttackStance) {
		if (this.TypeData.ActorSubData == null) return false; //no AI for entities that are NOT actors
		if (!this.TypeData.CanBeDestroyed) return false; //it's on our side, basically
		if (!this.TypeData.CanBeDirectlyTargetedByRangedSpells) return false;
		if (this.ActorInstanceSubData.IsInvincibleThisFrame || GetIsConsideredAbsentFromChunk(AbsenteeType.MostPessimisticForTargeting)) return false; //invincibility this frame basically ignores all projectiles
		if (MustBeTargetableByMonsters) {
			if (!this.TypeData.ActorSubData.CanBeTargetedByMonsters) return false; //no CanBeHitByProjectiles for this entity == skip silently
		}
        // Platforms you can only stand on top of are never fired at, whatever the team.
        if (this.TypeData.CollisionProfile.IsTopSolidOnly) return false; //don't target platforms!
		// Monster-team shots skip monster-team and LovesEveryone targets. Non-monster shots skip
		// their own side and stanceless targets but may hit LovesEveryone. Stanceless shooters
		// never get a target here.
		switch (OtherAttackStance) {
			case AttackStance.IAmOnTheMonsterTeam: //for projectiles this is the attack stance ( = see this.TypeData.CollisionProfile.AttackStance handling below = check basically what team I am on, not what team the USER is on)
                switch (this.TypeData.CollisionProfile.AttackStance) {
					case AttackStance.IAmOnTheMonsterTeam: //both on monster team
						return false;
					case AttackStance.LovesEveryone: //loves everyone
						return false;
                }
				break;
			case AttackStance.IAmOnThePlayerTeam:
                switch (this.TypeData.CollisionProfile.AttackStance) {
					case AttackStance.IAmOnThePlayerTeam: //both not on monster team
						return false;
					case AttackStance.LovesEveryone:
						break;
					case AttackStance.None:
						return false;
				}
				break;
			case AttackStance.LovesEveryone:
			//should never hit this, but this behavior may be wanted
				break;
			case AttackStance.None:
				return false;
		}
		// Skybound targets are only fliers or entities with RideTheLightning. Everything else is
		// rejected even if it passed the team rules.
		if (MustBeSkyboundTarget) {
			if (this.GetEffectiveCanFly(false)) return true; //have to be willing to fly TO be flying
            if (this.GetHasCondition(OngoingConditionType.RideTheLightning)) return true; //can always target those
			return false;
		}
		return true;
	}
	/// <summary>
	/// The role is worked out once and cached. A later change of process mode, controller or type
	/// leaves the cached role unchanged until the field is reset to NotYetComputed.
	/// </summary>
	public EntitySimulationProcessRole GetRoleOfThisProcessInSimulatingThisEntity() {
		if (this.calculatedEntitySimulationProcessRole == EntitySimulationProcessRole.NotYetComputed) {
			EntitySimulationProcessRole role;
			switch (Game.Instance.ProcessMode) {
				case ProcessMode.MultiplayerClient:
					//On the client, is it controlling this unit?
					if (this.TypeData.Category != GameEntityCategory.Actor) role = EntitySimulationProcessRole.ProcessAsTargetOnly;
					else {

						PlayerAccount pa = this.GetAssociatedPlayerAccount();
						// Any entity tied to a player account is fully simulated only on the
						// machine controlling it. Other clients only apply its movement updates.
						if (pa != null) {
							//special player behavior on the client for all players
							if (this.PrimaryKeyID != Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID) role = EntitySimulationProcessRole.ProcessMovementUpdatesOnly;
							else role = EntitySimulationProcessRole.PrimarySimulation;
						}

						//non-PC minions/clones/etc created by an entity that another player controls
						else if (World.Instance.GetPlayerControllingEntityID(this.CreatedByEntityWithID) != null
							&& this.CreatedByEntityWithID != Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID) {
							switch (this.TypeData.ActorSubData.MultiplayerModelType) {
								case EntityMultiplayerModelType.MustBeSpawnedOnClientSimmedOnEachClient: role = EntitySimulationProcessRole.SecondarySimulation; break;
								default: role = EntitySimulationProcessRole.ProcessMovementUpdatesOnly; break;
							}
						}

						//everything else
						else {
							switch (this.TypeData.ActorSubData.MultiplayerModelType) {
								case EntityMultiplayerModelType.MustBeSpawnedOnServerSimmedOnEachClient: role = EntitySimulationProcessRole.SecondarySimulation; break;
								case EntityMultiplayerModelType.MustBeSpawnedOnServerAIOnServerCollidedOnEachClient:
								case EntityMultiplayerModelType.MustBeSpawnedOnServerAIOnServerCollidedOnEachClientAndOnServer:
									role = EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly;
									break;
								case EntityMultiplayerModelType.MustBeSpawnedOnClientSimmedOnSpawningClient:
									//obscrutely complex, but it works, it's just using the "stamp" to determine its spawning player slot on the server
									long stamp = World.Instance.GetStampFromGameEntityID(this.PrimaryKeyID);
									// The stamp encodes the spawning player's slot plus one, so
									// slot 0 matches stamp 1. Only the spawning client runs the
									// primary simulation.
									if (stamp == (Game.Instance.LocalPlayerAccount.SlotOnServer + 1)) role = EntitySimulationProcessRole.PrimarySimulation;
									else role = EntitySimulationProcessRole.ProcessMovementUpdatesOnly;
									break;
								case EntityMultiplayerModelType.MustBeSpawnedOnClientSimmedOnEachClient:
									long stamp2 = World.Instance.GetStampFromGameEntityID(this.PrimaryKeyID);
									// Same stamp test as above, but non-spawning clients still run
									// a secondary simulation instead of only taking movement.
									if (stamp2 == (Game.Instance.LocalPlayerAccount.SlotOnServer + 1)) role = EntitySimulationProcessRole.PrimarySimulation;
									else role = EntitySimulationProcessRole.SecondarySimulation;
									break;
								default: {
										ZenmevelDebugging.ProcessAssertionFailure("GameEntity.GetRoleOfThisProcessInSimulatingThisEntity() encountered unexpected this.TypeData.ActorSubData.MultiplayerModelType:" + this.TypeData.ActorSubData.MultiplayerModelType);
										role = EntitySimulationProcessRole.DoNotSimulateAtAll;
										break;
									}
							}
						}
					}
					break;
				case ProcessMode.MultiplayerServer:
					//on the server...
					if (this.TypeData.Category != GameEntityCategory.Actor) role = EntitySimulationProcessRole.ProcessAsTargetOnly;
					else {
						switch (this.TypeData.ActorSubData.MultiplayerModelType) {
							case EntityMultiplayerModelType.MustBeSpawnedOnServerSimmedOnEachClient: role = EntitySimulationProcessRole.DoNotSimulateAtAll; break;
							case EntityMultiplayerModelType.MustBeSpawnedOnServerAIOnServerCollidedOnEachClient:
								// Player characters with this model type are simulated on clients,
								// so the server only tracks them as movement and as targets.
								if (this.GetAssociatedPlayerAccount() != null) role = EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly; //player characters are simmed on clients
								else role = EntitySimulationProcessRole.SimulateAIAndTileCollisionOnly;
								break;
							case EntityMultiplayerModelType.MustBeSpawnedOnServerAIOnServerCollidedOnEachClientAndOnServer: 
								role = EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly;
								break;
							case EntityMultiplayerModelType.MustBeSpawnedOnClientSimmedOnSpawningClient:
								role = EntitySimulationProcessRole.DoNotSimulateAtAll;
								break;
							case EntityMultiplayerModelType.MustBeSpawnedOnClientSimmedOnEachClient:
								//I don't see a reason to do logic for this, because everything should be self contained within the client's control, and
								//the server can never fully replicate it reliably, nor is it likely to ever want to have a way it could (it would probably
								//have to be fixed-step, which sucks)
								role = EntitySimulationProcessRole.DoNotSimulateAtAll;
								break;
							default: {
									ZenmevelDebugging.ProcessAssertionFailure("GameEntity.GetRoleOfThisProcessInSimulatingThisEntity() encountered unexpected this.TypeData.ActorSubData.MultiplayerModelType:" + this.TypeData.ActorSubData.MultiplayerModelType);
									role = EntitySimulationProcessRole.DoNotSimulateAtAll;
									break;
								}
						}
					}
					break;
				case ProcessMode.SinglePlayer:
				default:
					// Single player, and any unlisted mode, simulates everything fully.
					role = EntitySimulationProcessRole.PrimarySimulation;
					break;
			}
			this.calculatedEntitySimulationProcessRole = role;
		}
		return this.calculatedEntitySimulationProcessRole;
	}
	#endregion
	#region Abilities & Attacks
	public bool GetIsDirectlyControlledByAnyPlayer() {
		if (this.PlayerCharacterInstanceSubData != null) return true;
		return false;
    }
	private void TryToBeginTelegraphingAbility(AbilityType AbilityType, GameEntity TargetEntity) {
		// While a telegraph is running, calls for a different ability are dropped. Calls for the
		// same ability only retarget it.
		if (this.ActorInstanceSubData.RemainingTelegraphingTime > 0) { //if we are still telegraphing, only allow further calls to this if it's for the same ability
			if (this.ActorInstanceSubData.IsTelegraphingForAbilityType != AbilityType) return; //note the ability in question is still finishing its telegraphing
			// -1 stands for no target entity.
			this.ActorInstanceSubData.ProvisionalTargetOfTelegraphedAbility = TargetEntity == null ? -1 : TargetEntity.PrimaryKeyID; //just shift the target a bit, as long as we haven't queued the ability use yet
        } else if (!this.ActorInstanceSubData.IsWaitingOnProcessingOfBeginTelegraph) {
            AbilityTypeData TypeData = AbilityTypeData.Lookup[(int)AbilityType];
            // A zero or negative telegraph time skips telegraphing and goes straight to the normal
            // use path, which does its own cooldown check.
            if (TypeData.TelegraphingTime <= 0) {
                //in this case, we start with the metaphorical telegraph delay having already completed
                TryToUseAbility(Ability.Create(AbilityType), TargetEntity);
            } else {
                // The cooldown is checked against a shared reference instance of the ability type,
                // not against a new one.
                if (this.GetIsStillOnCooldown(AbilityTypeData.GetNonSimReferenceInstanceFor(AbilityType))) return;
                //otherwise...
				QueuedAbilityUse QA = QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(global::AbilityType.BeginTelegraphingForAbilityType));
				QA.AbilityTypeToTelegraph = AbilityType; //it gets transmitted to other machines correctly because of constructor and how it constructs networkable ATTs vs not
				// This path assumes CurrentChunk is not null.
				this.CurrentChunk.QueueAbilityUse(QA);
                // Blocks queuing a second begin-telegraph until the first has been processed. The
                // flag is cleared elsewhere.
                this.ActorInstanceSubData.IsWaitingOnProcessingOfBeginTelegraph = true;
            }
        }
    }
	public bool TryToUseChunkTransitionAbility(AbilityType ChunkTransitionAbilityUse, GameEntity TargetEntity, int TargetEntranceIndex, int TargetChunkID, bool IgnoreCooldownsAndResendThresholds, bool DoNotWithdrawFromTimeFirst) {
		return TryToUseChunkTransitionAbility( ChunkTransitionAbilityUse,  TargetEntity,  TargetEntranceIndex,  TargetChunkID,  IgnoreCooldownsAndResendThresholds,  DoNotWithdrawFromTimeFirst, false );
	}
	/// <summary>
	/// Queues the transition, optionally wrapped in a withdraw-from-time ability that queues the
	/// transition when it completes. Returns false when any gate refuses.
	/// </summary>
	public bool TryToUseChunkTransitionAbility(AbilityType ChunkTransitionAbilityUse, GameEntity TargetEntity, int TargetEntranceIndex, int TargetChunkID, bool IgnoreCooldownsAndResendThresholds, bool DoNotWithdrawFromTimeFirst, bool IsToResolveBeingStuckInInvalidChunk) {
		Ability WithdrawingAbility = Ability.Create(AbilityType.WithdrawFromTimeBeforeChunkTransition);
		Ability CAU = Ability.Create(ChunkTransitionAbilityUse);
        // A rescue from an invalid chunk always skips the withdraw step.
        if (IsToResolveBeingStuckInInvalidChunk) DoNotWithdrawFromTimeFirst = true;
		if (!IgnoreCooldownsAndResendThresholds) {
            // Resend thresholds only apply while the entity is in a chunk. The withdraw threshold
            // only matters if a withdraw will actually be queued.
            if (this.CurrentChunk != null) {
                //WITHDRAWING Not allowed while in another chunk
                if (!DoNotWithdrawFromTimeFirst && GetHasRemainingResendThresholdGreaterThanZero(WithdrawingAbility)) return false;

                if (GetHasRemainingResendThresholdGreaterThanZero(CAU)) return false;
            }

			if (GetIsStillOnCooldown(CAU)) return false;

			// Checking items here stops a transition from starting without the items it needs.
			if (!CAU.CanGetNecessaryItemsFrom(this.Inventory, null)) return false; //important to check for chunk transition abilities, so you don't try to move without the right items
		}

		// The mission ban applies even when cooldowns and resends are ignored. A resend threshold
		// is started so repeated presses don't repeat the refusal message every frame.
		if (GetIsForbiddenByMission(ChunkTransitionAbilityUse, true)) { //there is no reason to allow resends on this
			StartResendThresholdFor(Ability.Create(ChunkTransitionAbilityUse));
            return false;
		}
		QueuedAbilityUse QA = QueuedAbilityUse.Create(this, TargetEntity, CAU);
		QA.TargetGemSocketIndexOrEntranceIndex = TargetEntranceIndex;
        QA.TargetChunkID = TargetChunkID;
        if (DoNotWithdrawFromTimeFirst) {
            // With no current chunk the use goes to the game-level queue, otherwise to the chunk
            // queue.
            if (this.CurrentChunk == null) Game.Instance.QueueAbilityUse(QA, IsToResolveBeingStuckInInvalidChunk);
            else this.CurrentChunk.QueueAbilityUse(QA, IsToResolveBeingStuckInInvalidChunk);
        } else {
            QueuedAbilityUse WithdrawingQA = QueuedAbilityUse.Create(this.PrimaryKeyID, WithdrawingAbility);
            // The transition only runs after the withdraw completes, so only the withdraw is
            // queued directly.
            WithdrawingQA.InnerQueuedAbilityUseToQueueAfterCompletionOfThisOne = QA;
            if (this.CurrentChunk == null) Game.Instance.QueueAbilityUse(WithdrawingQA, IsToResolveBeingStuckInInvalidChunk);
            else this.CurrentChunk.QueueAbilityUse(WithdrawingQA, IsToResolveBeingStuckInInvalidChunk);
            StartResendThresholdFor(WithdrawingAbility);
        }
        // The transition's resend threshold starts in both branches, so a second request is held
        // back even while the withdraw is still pending.
        StartResendThresholdFor(CAU);
		return true;
	}
	public bool TryToUseAbility(Ability Ability, GameEntity TargetEntity) {
		return TryToUseAbility(Ability, TargetEntity, -1, ZenmevelPoint.ZeroZeroPoint);
	}
	public bool TryToUseAbility(Ability Ability, GameEntity TargetEntity, ZenmevelPoint TargetPoint) {
		return TryToUseAbility(Ability, TargetEntity, -1, TargetPoint);
	}
	/// <summary>
	/// Gates run in order: resend, cooldown, mission, items, mana, preventing conditions. Only the
	/// mission refusal starts a resend threshold.
	/// </summary>
	public bool TryToUseAbility(Ability Ability, GameEntity TargetEntity, int TargetEntranceIndex, ZenmevelPoint TargetPoint) {
        if (this.CurrentChunk != null) {
            if (GetHasRemainingResendThresholdGreaterThanZero(Ability)) return false;
        }

        if (GetIsStillOnCooldown(Ability)) return false;

        if (GetIsForbiddenByMission(Ability.TypeData.BaseType, true)) { //there is no reason to allow resends on this
			StartResendThresholdFor(Ability);
            return false;
		}

        if (!Ability.CanGetNecessaryItemsFrom(this.Inventory, null)) {
            return false;
        }

        if (!Ability.CanGetNeccessaryManaFrom(this)) {
            return false;
        }

        // A null PreventedByConditionTypes list means no condition blocks the ability.
        if (Ability.TypeData.PreventedByConditionTypes != null) {
			for (int i = 0; i < Ability.TypeData.PreventedByConditionTypes.Count; i++) {
				OngoingConditionType type = Ability.TypeData.PreventedByConditionTypes[i];
				if (this.GetHasCondition(type)) return false;
			}
		}
		
		//target substitution based on the ability used
		AbilityTypeData TD = Ability.TypeData;
		// An item that performs another ability swaps in that ability's type data. The swap only
		// affects the target choice below; the gates above used the ability's own data.
		if (Ability.RelatedItem != null && Ability.RelatedItem.CanBeUsedToPerformAbility != AbilityType.None) {
			TD = AbilityTypeData.Lookup[(int)Ability.RelatedItem.CanBeUsedToPerformAbility];
		}
		if (TD.IsUsedToTargetTalkingToNPC) {
            //totally bypass the target of the ability, and instead use the NPC we are talking to
            TargetEntity = null;
			if (this.PlayerCharacterInstanceSubData != null) TargetEntity = this.PlayerCharacterInstanceSubData.CurrentlyTalkingToNPC;
			// The NPC being talked to only counts if it is present for new ability uses and in the
			// same chunk as this entity.
			if (TargetEntity != null && (TargetEntity.GetIsConsideredAbsentFromChunk(AbsenteeType.NewAbilityUse) || (TargetEntity.CurrentChunk != this.CurrentChunk))) {
                TargetEntity = null; //gotta turn this into null if this person can't be targeted
            }
            // With no valid NPC the use fails. The buzz and message only play for the local
            // player's own entity, never on the server.
            if (TargetEntity == null) {
                //no target
                if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer
                    && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID == this.PrimaryKeyID) { //only if this is a local player performing the action!!!
                    Game.Instance.PlaySound("Buzz", SoundType.Interface);
                    switch (TD.BaseType) {
                        case AbilityType.GlyphTransplantScroll:
                            ZenmevelGUIManager.Instance.AddLocalMessage(Language.Current.GetValue("CannotUseGlyphTransplantWithoutTalkingToNPC"), ColorMath.LightRed);
                            break;
                            //add others here if it gets much conditional-er
                    }
                }
				return false;
            }
		}

		QueuedAbilityUse QA = null;

		// Starting to concentrate on a crest with no charge, overcharge or continuous-fire effect
		// turns into an immediate discharge. The related item is copied onto the new ability.
		if (Ability.TypeData.BaseType == AbilityType.BeginConcentratingOnSpellCrest) {
			if (Ability.RelatedItem == null) return false;
			if (Ability.RelatedItem.GetEquipEffectMagnitude(InventoryItemEquipEffectType.RequiresCharge) <= 0
				&& Ability.RelatedItem.GetEquipEffectMagnitude(InventoryItemEquipEffectType.AllowsOvercharge) <= 0
				&& Ability.RelatedItem.GetEquipEffectMagnitude(InventoryItemEquipEffectType.FiresContinuously) <= 0)
			{
				//change the ability up to a discharge!
				QA = QueuedAbilityUse.Create(this, TargetEntity, Ability.Create(AbilityType.DischargeSpellCrest));
				QA.Ability.RelatedItem = Ability.RelatedItem;
			} else {
				// A charging crest is queued without a target entity, so any substituted target is
				// dropped.
				QA = QueuedAbilityUse.Create(this.PrimaryKeyID, Ability); //ignore any overriden targetentity if this ability is a continuous cast
				QA.Ability.RelatedItem = Ability.RelatedItem;
			}
		} else {
            // Other abilities are refused while concentrating on a crest.
            if (GetHasCondition(OngoingConditionType.ConcentratingOnSpellCrest)) return false; //only stop other abilities from being used if the charge up is reguarular, as opposed to overcharging etc.
            //regular path
            QA = QueuedAbilityUse.Create(this, TargetEntity, Ability);
			QA.TargetGemSocketIndexOrEntranceIndex = TargetEntranceIndex;
		}

		if (QA == null) return false;
		QA.TargetPoint = TargetPoint;
        // Abilities that every client must process go to the game-level queue even when the entity
        // is in a chunk.
        if (this.CurrentChunk == null || QA.Ability.GetEffectiveTypeData().MustBeProcessedByAllClients) Game.Instance.QueueAbilityUse(QA);
        else this.CurrentChunk.QueueAbilityUse(QA);
		// The resend threshold is started for the ability that was passed in, even when a
		// discharge ability was queued instead.
		StartResendThresholdFor(Ability);
		return true;
	}

	/// <summary>
	/// Returns false when the entity is in no mission. Messages show only when asked for, and only
	/// on the local player's own process.
	/// </summary>
	public bool GetIsForbiddenByMission(AbilityType AbilityType, bool ShowMessages) {
		bool forbidden = false;
		MissionTypeData MTD = GetMissionTypeDataIAmIn();
		if (MTD != null) {
			if (MTD.ForbiddenAbilityTypes.Contains(AbilityType))
				forbidden = true;
		}
		if (forbidden) {
			if (ShowMessages) {
				if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer
					&& Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID == this.PrimaryKeyID) { //only if this is a local player performing the action!!!
					Game.Instance.PlaySound("Buzz", SoundType.Interface);
					ZenmevelGUIManager.Instance.AddLocalMessage(Language.Current.GetValue("CannotUseThatAbilityInThisTypeOfMission"), ColorMath.LightRed);
					CreateFloatingTextForMinorEvent(Language.Current.GetValue("CannotUseThatAbilityInThisTypeOfMission"), ColorMath.LightRed, 12f, 3);
				}
			}
		}
		return forbidden;
	}
	/// <summary>
	/// Same gates as the overload above, but no target substitution, crest handling or
	/// preventing-condition list. The concentrating check runs last.
	/// </summary>
	public bool TryToUseAbility(QueuedAbilityUse AbilityUse) {
		if (this.CurrentChunk != null) {
            if (GetHasRemainingResendThresholdGreaterThanZero(AbilityUse.Ability)) return false;
        }

        if (GetIsStillOnCooldown(AbilityUse.Ability)) return false;

        if (GetIsForbiddenByMission(AbilityUse.Ability.TypeData.BaseType, true)) { //there is no reason to allow resends on this
			StartResendThresholdFor(AbilityUse.Ability);
            return false;
		}

        if (!AbilityUse.Ability.CanGetNecessaryItemsFrom(this.Inventory, null)) {
            return false;
        }

        if (!AbilityUse.Ability.CanGetNeccessaryManaFrom(this)) {
            return false;
        }

        if (GetHasCondition(OngoingConditionType.ConcentratingOnSpellCrest)) return false; //only stop other abilities from being used if the charge up is reguarular, as opposed to overcharging etc.
		//regular path
		
		if (this.CurrentChunk == null || AbilityUse.Ability.GetEffectiveTypeData().MustBeProcessedByAllClients) Game.Instance.QueueAbilityUse(AbilityUse);
		else this.CurrentChunk.QueueAbilityUse(AbilityUse);

		StartResendThresholdFor(AbilityUse.Ability);
		return true;
	}

	/// <summary>
	/// Queues with no checks at all, so repeated calls queue repeated uses and start no resend
	/// threshold.
	/// </summary>
	public bool TryToUseAbilityWhileIgnoringResendsAndAnyOtherNormalFactors(QueuedAbilityUse AbilityUse) {
        if (AbilityUse == null) return false;
        
		//regular path
		
		if (this.CurrentChunk == null || AbilityUse.Ability.GetEffectiveTypeData().MustBeProcessedByAllClients) Game.Instance.QueueAbilityUse(AbilityUse);
		else this.CurrentChunk.QueueAbilityUse(AbilityUse);
		
		return true;
	}

	/// <summary>
	/// Only the resend threshold is respected, which keeps repeated calls from stacking.
	/// </summary>
	public bool TryToUseAbilityWhileIgnoringAnyNormalFactorsOtherThanResends(QueuedAbilityUse AbilityUse) {
        if (AbilityUse == null) return false;

        if (GetHasRemainingResendThresholdGreaterThanZero(AbilityUse.Ability)) return false;
		
		//regular path
		
		if (this.CurrentChunk == null || AbilityUse.Ability.GetEffectiveTypeData().MustBeProcessedByAllClients) Game.Instance.QueueAbilityUse(AbilityUse);
		else this.CurrentChunk.QueueAbilityUse(AbilityUse);

		StartResendThresholdFor(AbilityUse.Ability);
		return true;
	}

    /// <summary>
    /// Returns true only when a release action was queued. False tells the caller to treat the
    /// release as a regular ability.
    /// </summary>
    private bool TryUseOnReleaseEffectOfAbility(Ability Ability, GameEntity TargetEntity, ZenmevelPoint TargetPoint) {
		//is the thing we are using a continuous cast spell crest?  or one that has a special release mechanic?
		if (this.CurrentChunk == null) return false;
		if (Ability.TypeData.BaseType != AbilityType.BeginConcentratingOnSpellCrest) return false;
		if (Ability.RelatedItem == null) return false;
		// Continuous-fire crests stop on release. Manually charged ones discharge at the release
		// point.
		if (Ability.RelatedItem.GetEquipEffectMagnitude(InventoryItemEquipEffectType.FiresContinuously) > 0) {
			//hypercharger, one that fires continually without being manually charged
			QueuedAbilityUse QA = QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.InterruptConcentratingOnSpellCrest));
			QA.TargetPoint = TargetPoint;
			this.CurrentChunk.QueueAbilityUse(QA);
			return true;
		} else if (Ability.RelatedItem.GetEquipEffectMagnitude(InventoryItemEquipEffectType.RequiresCharge) > 0
			|| Ability.RelatedItem.GetEquipEffectMagnitude(InventoryItemEquipEffectType.AllowsOvercharge) > 0) {
			//any "old school" ones that have to be manually charged
			QueuedAbilityUse QA = QueuedAbilityUse.Create(this, TargetEntity, Ability.Create(AbilityType.DischargeSpellCrest));
			QA.TargetPoint = TargetPoint;
			this.CurrentChunk.QueueAbilityUse(QA);
			return true;
		}
		return false; //regular one, continue!
	}
    #endregion
	#region Mission Messages and Timeout-tied stuff
	/// <summary>
	/// Shown only on the local player's own process, never during game start. A chunk-entry
	/// invincibility is granted so the player is not hurt while the popup is up.
	/// </summary>
	public void PopUpDoNotWorryMessageIfLocalPlayer(string MessageToShow) {
		if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer) return;
		if (Game.Instance.RunStatus == RunStatus.GameStart) return;
		// This version compares references, while the opt-out version below compares primary keys.
		if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != this) return;
		TryToUseAbilityWhileIgnoringAnyNormalFactorsOtherThanResends(QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.AddJustEnteredChunkInvincibility)));
		Game.Instance.PlayInstantSound("Achievement2", SoundType.Interface, false);
		Popup.Instance.Show(Language.Current.GetValue("DoNotWorry"), MessageToShow, true, OptOutType.None);
	}
	public void PopUpOptOutDoNotWorryMessageIfLocalPlayer(OptOutType OptOutType) { 
		if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer) return;
		if (Game.Instance.RunStatus == RunStatus.GameStart) return;
		if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID != this.PrimaryKeyID) return;
		// An opted-out type shows nothing at all, not even the invincibility. None can never be
		// opted out.
		if (OptOutType != OptOutType.None && Game.Instance.GameSettings.OptOutStatuses[(int)OptOutType]) return;
		TryToUseAbilityWhileIgnoringAnyNormalFactorsOtherThanResends(QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.AddJustEnteredChunkInvincibility)));
		string mainHeader = Language.Current.GetValue("DoNotWorry");
		switch (this.TypeData.Type) {
			case GameEntityType.PlayerBonesGameNotYetPaused:
			case GameEntityType.PlayerBonesGamePaused: mainHeader = Language.Current.GetValue("DoNotWorry_YouAreDead"); break;
		}
		// The text key is built from the enum name, so renaming an OptOutType member changes which
		// text is looked up.
		string innerExplanation = Language.Current.GetValue("OptOutType_PopupExplanation_" + OptOutType.ToString()); //lolol generated keys
		switch (OptOutType) {
			case OptOutType.PlayerJustEnteredASettlement: 
			// These texts contain a format placeholder that is filled with the player's current
			// key binding.
			case OptOutType.PlayerJustEnteredWorldMap: innerExplanation = string.Format(innerExplanation, Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.OpenReference_Planning)); break;
			case OptOutType.PlayerJustEnteredOceanRegionOnWorldMap: innerExplanation = string.Format(innerExplanation, Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_ConfirmOrAction2)); break;
			case OptOutType.PlayerJustGot11thOrMoreInventorySlotInIntroMissionOrSettlementOrStashRoom: innerExplanation = string.Format(innerExplanation, Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.OpenInventory_Usable2)); break;
			case OptOutType.PlayerJustHitAMonsterWithSomethingItHadResistanceAgainstInIntroMission: innerExplanation = string.Format(innerExplanation, Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.PauseLocalChunk)); break;
			case OptOutType.PlayerJustEnteredCompletelyDarkRoomWithNoLightEnchant: innerExplanation = string.Format(innerExplanation, Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.OpenInventory_Enchants2)); break;
			case OptOutType.PlayerJustGotTierOrb:
			case OptOutType.PlayerJustEnteredMissionArea:
			case OptOutType.PlayerJustDied:
			default: break;
		}
		Game.Instance.PlayInstantSound("Achievement3", SoundType.Interface, false);
		Popup.Instance.Show(mainHeader, innerExplanation, true, OptOutType);
    }
	#endregion
	#region Condition Lookup Helpers
	/// <summary>
	/// Returns the first match in list order. A null list behaves like an empty one.
	/// </summary>
	public OngoingCondition GetOngoingConditionOfTypeOrNull(OngoingConditionType Type) {
        if (this.OngoingConditions == null) return null;
        for (int i = 0; i < this.OngoingConditions.Count; i++) {
			OngoingCondition oc = this.OngoingConditions[i];
			if (oc.TypeData.Type != Type) continue;
			return oc;
		}
		return null;
    }
	/// <summary>
	/// Matches on the stacking group, so it can return a condition of a different type from the
	/// same group.
	/// </summary>
	public OngoingCondition GetOngoingConditionOfTypeForStackingOrNull(OngoingConditionType TypeForStacking) {
        if (this.OngoingConditions == null) return null;
        for (int i = 0; i < this.OngoingConditions.Count; i++) {
			OngoingCondition oc = this.OngoingConditions[i];
			if (oc.TypeData.TypeForStacking != TypeForStacking) continue;
			return oc;
		}
		return null;
    }
	public bool GetHasOngoingConditionThatSupressesFallingAvoidance() {
        if (this.OngoingConditions == null) return false;
        for (int i = 0; i < this.OngoingConditions.Count; i++) {
			OngoingCondition oc = this.OngoingConditions[i];
			if (!oc.TypeData.SupressesFallingAvoidance) continue;
			return true;
		}
		return false;
	}
	#endregion
	#region Please don't die
	/// <summary>
	/// Y grows while falling here. A start point of 0 or less means no fall is being tracked.
	/// </summary>
	public void TryToApplyFallingDamage() {
		if (PlayerCharacterInstanceSubData != null && !GetEffectiveIsImmuneToFallingDamage() && ActorInstanceSubData.PointHasBeenFallingSince > 0
			&& ActorInstanceSubData.PointHasBeenFallingSince < CurrentLocation.Y) {
			//ooh, we are falling still...so that means we landed, do damage!
			int difference = CurrentLocation.Y - ActorInstanceSubData.PointHasBeenFallingSince;
            // Only falls of more than 1000 units hurt. Starting at 2000 and landing at 3200 gives
            // a magnitude of 1200, while a fall of exactly 1000 does nothing.
            if (difference > 1000) { //only do a hurt if they fell at least this much
				// Damage is requested only by the controlling client or single-player process, so
				// the server and other clients never apply it twice.
				if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID == this.PrimaryKeyID) {
                    QueuedAbilityUse QA = QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.PlayerEntityTakeFallingDamageOfMagnitude));
                    QA.Magnitude = difference;
                    TryToUseAbility(QA);
                    // Next's upper bound is exclusive, so any entry of the sound array can be
                    // picked.
                    if (TypeData.ActorSubData.LandingDamageSoundEffects != null) Game.Instance.PlayInstantSound(TypeData.ActorSubData.LandingDamageSoundEffects[Configuration.PermanentRandom.Next(0, TypeData.ActorSubData.LandingDamageSoundEffects.Length)], SoundType.GeneralSound, false);
                }
			}
		}
		// The fall start is reset every call, so each call measures only the drop since the
		// previous one.
		ActorInstanceSubData.PointHasBeenFallingSince = CurrentLocation.Y;
	}
	/// <summary>
	/// Keeps the local player invincible for as long as a do-not-worry popup is showing, and
	/// reapplies it once the condition lapses.
	/// </summary>
	private void CheckStatusOfDoNotWorryPopUpIfLocalPlayer() {
		if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer) return;
		if (Game.Instance.RunStatus == RunStatus.GameStart) return;
		if (!Popup.Instance.ShouldBeDrawnNextGUIFrame) return;
		if (!Popup.Instance.ShouldApplyDoNotWorryConditions) return;
		if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != this) return;
		if (GetHasCondition(OngoingConditionType.JustEnteredChunkInvincibility)) return;
		TryToUseAbilityWhileIgnoringAnyNormalFactorsOtherThanResends(QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.AddJustEnteredChunkInvincibility)));
	}
	#endregion
}
