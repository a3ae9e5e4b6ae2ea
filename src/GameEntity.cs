/*
 * Derives an entity's effective physical and combat numbers from its type data and per-instance
 * sub-data: collision size under scaling, spawn points for new entities placed relative to its
 * body, stamina and mana, incoming damage after elemental, condition and tier modifiers, movement
 * speed, and upgrade-stone costs. Stamina and mana are both stored as the amount lost below a
 * maximum that is recomputed on every read, so a changing maximum keeps the damage taken rather
 * than the current value. The maximums and multipliers read World.Instance.CombatDifficulty and
 * the entity's continent, and health scaling also depends on the peak player count in the dungeon.
 * AddToStamina can forward changes to a parent entity, and elemental resistances are gathered into
 * a static list shared by every entity.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.IO;

public partial class GameEntity
{
	public const int GAME_ENTITY_SERIALIZATION_VERSION = 60;
	public GameEntityTypeData TypeData;
	public readonly long PrimaryKeyID;
	/// <summary>
	/// True when the player sub-data marks the entity as on the world map, or when its pending
	/// removal sends it there; false when neither sub-data exists.
	/// </summary>
	public bool GetIsOnlyMovingToWorldMapCalculated()
	{
		if ( this.PlayerCharacterInstanceSubData != null && this.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly ) return true;
		if ( this.CurrentRemovalData != null && this.CurrentRemovalData.ShouldGoToWorldMap ) return true;
		return false;
	}
	/// <summary>
	/// Shrinking the height offsets the scale by the remaining fraction of the base height. For
	/// example, base 100 with offset 30 gives 0.7, and ducking makes it 0.35. An offset below 1, or
	/// one that leaves less than 1 of the height, leaves the scale at 1: a box less than one unit
	/// high can round to no height and fall through the ground it stands on.
	/// </summary>
	public float CalculateTargetHeightOnlyScale()
	{
		if ( this.ActorInstanceSubData != null )
		{
			float mod = 1.0f;
			if ( this.ActorInstanceSubData.AmountToOffsetImagesAndShrinkHeightY >= 1f
				&& this.TypeData.BaseCollisionWithActorHeight > 0 )
			{
				float extraMovementValue = (this.TypeData.BaseCollisionWithActorHeight - this.ActorInstanceSubData.AmountToOffsetImagesAndShrinkHeightY);
				if ( extraMovementValue >= 1f )
					mod = extraMovementValue / (float)this.TypeData.BaseCollisionWithActorHeight;
			}
			// Ducking is checked first and the rescued case is a separate branch, so the two
			// halvings never stack: a ducking NPC being rescued still gets 0.5 * mod, not 0.25.
			if ( this.ActorInstanceSubData.IsDucking )
				return 0.5f * mod;
			else if ( this.GetHasCondition( OngoingConditionType.IsNPCBeingRescued  ) )
				return 0.5f * mod;
			else
				return 1f * mod;
		}
		else
			return 1f;
	}
	/// <summary>
	/// Both scales apply to height, and the result is rounded. Example: base 100, height-only scale
	/// 0.5, uniform scale 1.2 gives 60. When both scales are exactly 1, the base integer is
	/// returned without float math.
	/// </summary>
	public int GetEffectiveCollisionWithActorHeight()
	{
		if ( this.CurrentHeightOnlyScaleSim != 1f || this.CurrentScaleSim != 1f )
			return Mathf.RoundToInt( (float)this.TypeData.BaseCollisionWithActorHeight
				* this.CurrentHeightOnlyScaleSim
				* this.CurrentScaleSim );
		else
			return this.TypeData.BaseCollisionWithActorHeight;
	}
	/// <summary>
	/// Only the uniform scale affects width, so ducking or shrinking height never narrows the box.
	/// Example: base half width 20 at scale 1.5 gives 30.
	/// </summary>
	public int GetEffectiveCollisionWithActorHalfWidth()
	{
		if ( this.CurrentScaleSim != 1f )
			return Mathf.RoundToInt( (float)this.TypeData.BaseCollisionWithActorHalfWidth
				* this.CurrentScaleSim );
		else
			return this.TypeData.BaseCollisionWithActorHalfWidth;
	}

	/// <summary>
	/// Acts only on players inside a chunk, and treats an X of zero or less as having no valid
	/// position.
	/// </summary>
	public void FindValidLocationIfInvalidAndPlayer()
	{
		if ( this.PlayerCharacterInstanceSubData == null )
			return;
		Chunk chunk = this.CurrentChunk;
		if ( chunk == null )
			return;

		if ( this.CurrentLocation.X <= 0 )
		{
			// Reseeding the chunk's shared random with the chunk's key makes repeated calls in the
			// same chunk pick the same spot.
			Chunk.workingRandom.ReinitializeWithSeed( chunk.ChunkPrimaryKeyID );
			this.SetCurrentLocation( chunk.GetRandomLocationForNewEntityOfType( this.TypeData.Type, FindLocationType.NonBossORNPC, CollisionFlags.IgnoreCharactersWhenWeAreBothCharactersOrMonsters | CollisionFlags.IgnoreMonstersWhenWeAreBothCharactersOrMonsters, PlayerCollisionType.FromInvinciblePlayer, 500, false, SortMethod.Random, Override.None, Chunk.workingRandom ), CollisionType.WithActor, true );
			// The second call differs from the first only in Override.ForceAbsolutelyAnywhere, and
			// it runs only when the normal search also returned an X of zero or less.
			if ( this.CurrentLocation.X <= 0 )
			{ //try anywhere if we find nothing good
				this.SetCurrentLocation( chunk.GetRandomLocationForNewEntityOfType( this.TypeData.Type, FindLocationType.NonBossORNPC, CollisionFlags.IgnoreCharactersWhenWeAreBothCharactersOrMonsters | CollisionFlags.IgnoreMonstersWhenWeAreBothCharactersOrMonsters, PlayerCollisionType.FromInvinciblePlayer, 500, false, SortMethod.Random, Override.ForceAbsolutelyAnywhere, Chunk.workingRandom ), CollisionType.WithActor, true );
			}
		}
	}
	/// <summary>
	/// False for non-bosses and for entities outside a chunk. Otherwise it scans the chunk,
	/// skipping absent entities and itself, and returns false as soon as it finds any other boss of
	/// any type.
	/// </summary>
	public bool GetIsLastBossInChunk()
	{
		if ( this.CharacterInstanceSubData == null
			|| this.CharacterInstanceSubData.BossType == BossType.None
			|| this.CurrentChunk == null )
			return false;
		GameEntity otherEntity = null;
		for ( int i = 0, count = this.CurrentChunk.GameEntities.Count; i < count; i++ )
		{
			otherEntity = this.CurrentChunk.GameEntities[i];
			if ( otherEntity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) )
				continue;
			if ( otherEntity == this )
				continue;
			if ( otherEntity.CharacterInstanceSubData != null
				&& otherEntity.CharacterInstanceSubData.BossType != BossType.None )
			{
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Read-only from outside. Every setter below funnels into SetCurrentLocationInner, which
	/// receives coordinates as doubles.
	/// </summary>
	private ZenmevelPoint currentLocation;
	public ZenmevelPoint CurrentLocation { get { return this.currentLocation; } }
	public ZenmevelDoublePoint CurrentLocationF; //the XY location
	private double oldX;
	private double oldY;
	/// <summary>
	/// Both absolute setters tag the move as MovementType.WorldSetup. The Vector2 overload passes
	/// its floats through as doubles.
	/// </summary>
	public void SetCurrentLocation( ZenmevelPoint Location, CollisionType CollisionType, bool CanCenterCamera )
	{
		this.SetCurrentLocationInner( Location.X, Location.Y, CollisionType, CanCenterCamera, MovementType.WorldSetup );
	}
	public void SetCurrentLocation( UnityEngine.Vector2 LocationF, CollisionType CollisionType, bool CanCenterCamera )
	{
		this.SetCurrentLocationInner( LocationF.x, LocationF.y, CollisionType, CanCenterCamera, MovementType.WorldSetup );
	}
	/// <summary>
	/// Offsets the double-precision position rather than the integer one, so sub-unit steps
	/// accumulate across calls. It never recenters the camera.
	/// </summary>
	public void AddToCurrentLocation( double XDiff, double YDiff, CollisionType CollisionType, MovementType MovementType )
	{
		this.SetCurrentLocationInner( this.CurrentLocationF.X + XDiff, this.CurrentLocationF.Y + YDiff, CollisionType, false, MovementType );
	}
	/// <summary>
	/// Returns -1 for players and for actors with no behavior. SetCurrentAIBehaviorFromIndex
	/// ignores negative indexes, so a -1 that is saved and restored leaves the behavior unchanged.
	/// </summary>
	public int CalculateCurrentAIBehaviorIndex()
	{
		if ( ActorInstanceSubData == null || ActorInstanceSubData.aiCurrentBehavior == null )
			return -1;
		if ( PlayerCharacterInstanceSubData != null )
			return -1;
		return ActorInstanceSubData.aiCurrentBehavior.PrecalculatedIndex;
	}
	public PlayerCollisionType CalculatePlayerCollisionType()
	{
		if ( PlayerCharacterInstanceSubData == null )
			return PlayerCollisionType.None;
		if ( ActorInstanceSubData != null && ActorInstanceSubData.IsInvincibleThisFrame )
			return PlayerCollisionType.FromInvinciblePlayer;
		return PlayerCollisionType.FromActivePlayer;
	}
	/// <summary>
	/// Does nothing for players, for negative indexes, or for an index past the end of the type's
	/// behavior list.
	/// </summary>
	public void SetCurrentAIBehaviorFromIndex( int Index )
	{
		if ( ActorInstanceSubData == null || PlayerCharacterInstanceSubData != null || Index < 0 )
			return;
		if ( this.TypeData.ActorSubData == null
			|| this.TypeData.ActorSubData.BehaviorPatterns == null
			|| this.TypeData.ActorSubData.BehaviorPatterns.Count <= Index )
			return;
		this.ActorInstanceSubData.aiCurrentBehavior = this.TypeData.ActorSubData.BehaviorPatterns[Index];
	} 
	/// <summary>
	/// Moves Y up by half this entity's effective height and back down by half the attacker's
	/// height, using integer halves. Example: Y 500, own height 80, attacker height 20 gives 500 -
	/// 40 + 10 = 470. Odd heights round down.
	/// </summary>
	public ZenmevelPoint CalculateCenterOfMass( int HeightOfAttacker )
	{
		ZenmevelPoint Result = this.CurrentLocation;
		int ActualHeight = this.GetEffectiveCollisionWithActorHeight() >> 1;
		Result.Y -= ActualHeight;
		Result.Y += ( HeightOfAttacker >> 1 );
		return Result;
	}

	/// <summary>
	/// Non-actors have no ActorInstanceSubData, so they default to facing east.
	/// </summary>
	public ZenmevelPoint CalculateForwardFacingCenterOfMass( int HeightOfNewEntity, int HalfWidthOfNewEntity )
	{
		ActorFacingDirection facingDirection = ActorFacingDirection.East;
		if ( this.ActorInstanceSubData != null )
			facingDirection = this.ActorInstanceSubData.Facing;
		int actualHeight = this.GetEffectiveCollisionWithActorHeight() >> 1;
		int actualHalfWidth = this.GetEffectiveCollisionWithActorHalfWidth();
		ZenmevelPoint Result = this.CurrentLocation;
		//start with the vertical part of things, the easy part
		Result.Y -= actualHeight;
		Result.Y += ( HeightOfNewEntity >> 1 );

		//now decide what horizontal offset we're using
		if ( this.TypeData.Category == GameEntityCategory.Actor )
		{
			// The magic emission offset depends on facing and current scale and is added on both
			// axes.
			ZenmevelPoint weaponOffset = this.TypeData.ActorSubData.GetEffectiveMagicEmissionPointOffset( this.ActorInstanceSubData.Facing, this.CurrentScaleSim );
			Result.X += weaponOffset.X;
			Result.Y += weaponOffset.Y;
		}

		//now calculate how much more is actually needed, in the direction of our forward facing
		int ExtraAmountNeeded = HalfWidthOfNewEntity - actualHalfWidth;
		// Pushes a new entity that is wider than this one further forward by the difference in
		// half widths. Example: own half width 10 and new half width 25 move it 15 units. Any
		// facing other than East moves it west.
		if ( ExtraAmountNeeded > 0 )
		{ //make it forward of the facing direction; note that if these are stationary/immobile things, facing is assumed to always be "east"
			if ( facingDirection == ActorFacingDirection.East )
				Result.X += ExtraAmountNeeded;
			else
				Result.X -= ExtraAmountNeeded;
		}
		return Result;
	}
	/// <summary>
	/// Uses the same vertical start and emission offset as the forward-facing version, but shifts
	/// toward TargetPoint instead of along the facing direction. When the target shares an X or Y
	/// with the result, that axis gets no shift.
	/// </summary>
	public ZenmevelPoint CalculateCenterOfMassTowardTargetPoint( int HeightOfNewEntity, int HalfWidthOfNewEntity, ZenmevelPoint TargetPoint )
	{
		int actualHeight = this.GetEffectiveCollisionWithActorHeight() >> 1;
		int actualHalfWidth = this.GetEffectiveCollisionWithActorHalfWidth();
		ZenmevelPoint Result = this.CurrentLocation;
		//start with the vertical part of things, the easy part
		Result.Y -= actualHeight;
		Result.Y += ( HeightOfNewEntity >> 1 );

		if ( this.TypeData.Category == GameEntityCategory.Actor )
		{
			ZenmevelPoint weaponOffset = this.TypeData.ActorSubData.GetEffectiveMagicEmissionPointOffset( this.ActorInstanceSubData.Facing, this.CurrentScaleSim );
			Result.X += weaponOffset.X;
			Result.Y += weaponOffset.Y;
		}

		//now decide what horizontal offset we're using
		int ExtraAmountNeeded = HalfWidthOfNewEntity - actualHalfWidth;
		if ( ExtraAmountNeeded > 0 )
		{ //make it closer to the target location
			if ( TargetPoint.X > Result.X )
				Result.X += ExtraAmountNeeded;
			else if ( TargetPoint.X < Result.X )
				Result.X -= ExtraAmountNeeded;
		}

		//now also deal with the vertical
		int HalfHeaightOfNewEntity = HeightOfNewEntity >> 1;
		// actualHeight is already halved, so this compares half heights. Example: own height 40
		// (20) and new height 100 (50) give a 30-unit shift toward the target's Y.
		ExtraAmountNeeded = HalfHeaightOfNewEntity - actualHeight;
		if ( ExtraAmountNeeded > 0 )
		{ //make it closer to the target location
			if ( TargetPoint.Y > Result.Y )
				Result.Y += ExtraAmountNeeded;
			else if ( TargetPoint.Y < Result.Y )
				Result.Y -= ExtraAmountNeeded;
		}
		return Result;
	}
	/// <summary>
	/// A seized static object always collides at Central depth, whatever its type data says.
	/// </summary>
	public GameEntityDepth EffectiveEntityCollisionDepth
	{
		get
		{
			if ( this.StaticObjectInstanceSubData != null
				&& this.StaticObjectInstanceSubData.HasBeenSeized )
				return GameEntityDepth.Central;
			return this.TypeData.EntityCollisionDepth;
		}
	}
	/// <summary>
	/// Caches the name in effectiveCharacterName, where an empty string means not yet computed.
	/// Nothing in this method clears the cache, so later nickname changes are not picked up here.
	/// </summary>
	public string GetEffectiveEntityName()
	{
		if ( this.effectiveCharacterName != "" )
			return this.effectiveCharacterName;
		if ( this.CharacterInstanceSubData != null )
		{
			// A nickname wins. Otherwise first name, separator and last name are concatenated. If
			// that concatenation is empty, the check below falls back to the type name.
			if ( this.CharacterInstanceSubData.Nickname != null && this.CharacterInstanceSubData.Nickname != "" )
				this.effectiveCharacterName = this.CharacterInstanceSubData.Nickname;
			else
				this.effectiveCharacterName = this.CharacterInstanceSubData.FirstName + this.CharacterInstanceSubData.NameCharacterSeparator + this.CharacterInstanceSubData.LastName;
		}
		if ( this.effectiveCharacterName == "" )
			this.effectiveCharacterName = this.TypeData.Name;
		return this.effectiveCharacterName;
	}

	/// <summary>
	/// The boss multiplier is computed first but discarded for players, who always get 1.
	/// NPC-capable actors and monster allies keep only the boss multiplier. Enemies are also scaled
	/// by combat difficulty and by the continent's multiplier.
	/// </summary>
	public float GetCharacterTypeAttackMultiplier()
	{
		float result = this.GetCharacterTypeMultiplierInner( false );
		if ( this.PlayerCharacterInstanceSubData != null )
		{
			return 1f;
		}
		else
		{
			bool isNPCButNotEnemy = false;
			if ( this.TypeData.ActorSubData != null )
			{
				isNPCButNotEnemy = this.TypeData.ActorSubData.GetCanBeNPC( true, true );
				if ( !isNPCButNotEnemy )
					isNPCButNotEnemy = this.TypeData.ActorSubData.MonsterAllyType != MonsterAllyType.None;
			}
			if ( !isNPCButNotEnemy )
			{
				if ( this.TypeData.ActorSubData != null )
				{
					// Example: a MicroBoss (2.0) on Adept (0.5) gives 1.0 before the continent
					// multiplier. Hero leaves the value unchanged.
					switch( World.Instance.CombatDifficulty )
					{
						case CombatDifficultyLevel.d1_Featherweight:
							result *= 0.1f;
							break;
						case CombatDifficultyLevel.d2_Apprentice:
							result *= 0.25f;
							break;
						case CombatDifficultyLevel.d3_Adept:
							result *= 0.5f;
							break;
						case CombatDifficultyLevel.d4_Skilled:
							result *= 0.75f;
							break;
						case CombatDifficultyLevel.d5_Hero:
							break;
						case CombatDifficultyLevel.d6_MasterHero:
							result *= 1.5f;
							break;
						case CombatDifficultyLevel.d7_TheChosenOne:
							result *= 3.0f;
							break;
					}
				}
				result *= Configuration.GetMonsterAttackPowerMultiplierForContinent( this.GetContinentIAmOnEvenIfNotInChunk() );
			}
			return result;
		}
	}
	/// <summary>
	/// Players always get 1. Only enemies that count as monster-like are scaled: those with a
	/// monster scale, a spawner type or behavior patterns, or static objects that use an ability on
	/// players who touch them. Everything else keeps only the boss multiplier.
	/// </summary>
	public float GetCharacterHealthMultiplier()
	{
		float result = this.GetCharacterTypeMultiplierInner( true );
		if ( this.PlayerCharacterInstanceSubData != null )
		{
			return 1f;
		}
		else
		{
			bool isNPCButNotEnemy = false;
			bool isMonsterOrMonsterProducing = false;
			if ( this.TypeData.ActorSubData != null )
			{
				isNPCButNotEnemy = this.TypeData.ActorSubData.GetCanBeNPC( true, true );
				if ( !isNPCButNotEnemy )
					isNPCButNotEnemy = this.TypeData.ActorSubData.MonsterAllyType != MonsterAllyType.None;
				isMonsterOrMonsterProducing = this.TypeData.ActorSubData.MonsterScale != MonsterScale.None || this.TypeData.ActorSubData.MonsterSpawnerType != MonsterSpawnerType.None || (this.TypeData.ActorSubData.BehaviorPatterns != null && this.TypeData.ActorSubData.BehaviorPatterns.Count > 0);
			}
			if ( !isMonsterOrMonsterProducing && this.TypeData.StaticObjectSubData != null && this.TypeData.StaticObjectSubData.TouchingPlayersUseThisOnThemselves != AbilityType.None )
				isMonsterOrMonsterProducing = true;
			if ( !isNPCButNotEnemy && isMonsterOrMonsterProducing )
			{
				// Health grows linearly with the most players ever in the dungeon at once.
				// Example: an Overlord (8x) after three players were present reaches 24x before
				// the difficulty and continent multipliers.
				if ( this.LargestNumberOfPlayersPresentInDungeonAtTheSameTime > 1 )
					result *= this.LargestNumberOfPlayersPresentInDungeonAtTheSameTime;
				result *= Configuration.GetMonsterHealthMultiplierForCombatDifficulty( World.Instance.CombatDifficulty );
				result *= Configuration.GetMonsterHealthMultiplierForContinent( this.GetContinentIAmOnEvenIfNotInChunk() );
			}
			return result;
		}
	}
	/// <summary>
	/// Only actors are affected. Lieutenants and Overlords break out of the switch for attack and
	/// fall through to 1. Both miniboss kinds return 1 for health as well as attack.
	/// </summary>
	private float GetCharacterTypeMultiplierInner( bool IsForHealth )
	{
		if ( this.TypeData.ActorSubData == null )
			return 1f;
		if ( this.CharacterInstanceSubData != null )
		{
			if ( this.CharacterInstanceSubData.BossType != BossType.None )
			{
				switch ( this.CharacterInstanceSubData.BossType )
				{
					case BossType.MicroBoss:
						if ( IsForHealth )
							return 4.0f;
						else
							return 2.0f;
					case BossType.Miniboss:
						return 1.0f;
					case BossType.MinibossThatActsLikeMicroBoss:
						return 1.0f;
					case BossType.Lieutenant:
						if ( IsForHealth )
							return 4.0f;
						break;
					case BossType.Overlord:
						if ( IsForHealth )
							return 8.0f;
						break;
				}
			}
		}
		return 1f;
	}

	/// <summary>
	/// A dead player always reads 1. When the maximum is zero or less, the maximum is treated as
	/// lost + 1, so the result is 1 rather than zero or negative.
	/// </summary>
	public float CurrentStamina
	{
		get
		{
			if ( this.TypeData.IsDeadPlayer )
				return 1;
			float max = this.GetEffectiveMaxStamina( HealthMaxType.Normal );
			if ( max <= 0 )
				max = this.lostStamina+1;
			return max - this.lostStamina;
		}
	}
	/// <summary>
	/// Invincibility blocks only damage, meaning negative amounts; healing always goes through.
	/// </summary>
	public void AddToStamina( float AmountToAdd )
	{
		if ( AmountToAdd < 0 )
		{ //we were damaging it; let's first check the invincibility status
			if ( this.ActorInstanceSubData != null && this.ActorInstanceSubData.IsInvincibleThisFrame )
				return; //all good
		}
		this.AddToStaminaInner( AmountToAdd );
	}
	private void AddToStaminaInner( float AmountToAdd )
	{
		// While a living parent is present, an entity flagged to ignore damage discards the change
		// entirely, healing included.
		if ( this.TypeData.IgnoresDamageBecauseParentTakesIt && this.ParentEntity != null && ! this.ParentEntity.GetIsConsideredAbsentFromChunk( AbsenteeType.HealthChangesAfterEntityIsDead ) )
			return;
		// Forwards to the parent's inner method, so the parent's invincibility check is skipped.
		// The self-parent guard prevents endless recursion.
		if ( this.TypeData.PassesAllHealthChangesToParentEntity && this.ParentEntity != null && ! this.ParentEntity.GetIsConsideredAbsentFromChunk( AbsenteeType.HealthChangesAfterEntityIsDead ) && this.ParentEntity != this )
		{
			this.ParentEntity.AddToStaminaInner( AmountToAdd );
		}
		else
		{
			// Lost stamina is clamped at zero but not at the maximum, so overkill damage can make
			// CurrentStamina negative.
			this.lostStamina -= AmountToAdd;
			if ( this.lostStamina < 0 )
				this.lostStamina = 0;
			if ( AmountToAdd < 0 )
			{ //this was damage
				if ( this.PlayerCharacterInstanceSubData != null )
				{
					//make the player's glyph flash for a couple seconds
					this.PlayerCharacterInstanceSubData.RemainingTimeToShowGlyphAsDamaged = 2f;
				}
				this.IsFlashingUp = true;
				this.FlashAmount = 0f;
				if ( this.TypeData.Category == GameEntityCategory.Actor
				&& ( this.TypeData.ActorSubData.OutOfControlCondition != OngoingConditionType.None || ( this.TypeData.ActorSubData.MetamorphosesIntoOnDeath != GameEntityType.None  && ! this.TypeData.ActorSubData.OnlyMetamorphOnDeathIfControlledByPlayer ) )
				&& this.CurrentStamina <= 0 )
				{
					if ( this.TypeData.ActorSubData.OutOfControlCondition != OngoingConditionType.None )
					{
						// Instead of dying, the actor is left at 1 stamina and gains its
						// out-of-control condition once. Example: max 50 sets lost to 49.
						this.lostStamina = this.GetEffectiveMaxStamina( HealthMaxType.Normal )-1;
						if ( this.lostStamina < 0 )
							this.lostStamina = 0;
						if ( ! this.GetHasCondition( this.TypeData.ActorSubData.OutOfControlCondition ) )
							this.AddOngoingCondition( OngoingCondition.Create( this.TypeData.ActorSubData.OutOfControlCondition ) );
					}
					else if ( this.TypeData.ActorSubData.MetamorphosesIntoOnDeath != GameEntityType.None && ! this.TypeData.ActorSubData.OnlyMetamorphOnDeathIfControlledByPlayer )
					{
						this.NonPlayerActorEntityOnly_MetamorphoseOnDeath( this.TypeData.ActorSubData.MetamorphosesIntoOnDeath );
					}
				}
			}
			// The health bar timer is reset for healing as well as damage.
			this.RemainingTimeToShowHealthBarSim = 2f;
		}
	}
	/// <summary>
	/// Skips the invincibility check in AddToStamina, while parent redirection and death handling
	/// still apply.
	/// </summary>
	public void FromChunkOwner_AddToStamina( float AmountToAdd )
	{
		this.AddToStaminaInner( AmountToAdd );
	}
	public void SetStaminaToTrueMax()
	{
		this.lostStamina = 0f;
	}
	/// <summary>
	/// No clamping is done. Example: 0.25 of a 200 maximum stores 150 lost. A portion above 1
	/// stores a negative loss.
	/// </summary>
	public void SetStaminaToPercent( float PortionOutOf1 )
	{
		float max = this.GetEffectiveMaxStamina( HealthMaxType.Normal );
		float desired = max * PortionOutOf1;
		this.lostStamina = max - desired;
	}
	/// <summary>
	/// Clamps the target into [0, max] before converting it to a loss.
	/// </summary>
	public void SetStaminaTo( float NewStamina )
	{
		float max = this.GetEffectiveMaxStamina( HealthMaxType.Normal );
		if ( NewStamina > max )
			NewStamina = max;
		if ( NewStamina < 0 )
			NewStamina = 0;
		this.lostStamina = max - NewStamina;
	}
	public void SetStaminaToZero()
	{
		this.lostStamina = this.GetEffectiveMaxStamina( HealthMaxType.Normal );
	}
	public float GetLostStamina()
	{
		return this.lostStamina;
	}
	/// <summary>
	/// Non-characters start from the type's inherent stamina, characters from their own MaxStamina.
	/// Only the Normal max type applies the upgrade multiplier and flat bonus. The bonus is added
	/// after tier scaling but before the health multiplier. Example: MaxStamina 100, multiplier 2,
	/// bonus 30 gives (30 + tier-scaled 200) times the health multiplier.
	/// </summary>
	public float GetEffectiveMaxStamina( HealthMaxType MaxType )
	{
		float max = this.TypeData.InherentMaxStamina;
		float bonusMax = 0f;
		if ( this.CharacterInstanceSubData != null )
		{
			max = this.CharacterInstanceSubData.MaxStamina;
			switch ( MaxType )
			{
				case HealthMaxType.Normal:
				{
					max *= this.CharacterInstanceSubData.MaxHealthMultiplier;
					bonusMax = this.CharacterInstanceSubData.BonusMaxHealth;
					break;
				}
				case HealthMaxType.NoBonusesOrMultipliers:
				{
					//nothing additional
					break;
				}
			}
		}
		float result = bonusMax + this.MultiplyStatValueForEffectiveTier( max );
		result *= this.GetCharacterHealthMultiplier();
		return result;
	}

	/// <summary>
	/// Cost is 2^(multiplier + 3), with the multiplier floored at 1. Multiplier 1 costs 16 and
	/// multiplier 2 costs 32. Without character data the cost is a fixed 1000000.
	/// </summary>
	public int CalculateNumberOfUpgradeStonesNeededForNextHealthMultiplier()
	{
		if ( this.CharacterInstanceSubData == null )
			return 1000000;
		int start = this.CharacterInstanceSubData.MaxHealthMultiplier;
		if ( start < 1 )
			start = 1;
		start += 3;
		return (int)Math.Round( Math.Pow( 2f, (double)start ) );
	}

	/// <summary>
	/// Same lost-amount pattern as CurrentStamina: with a maximum of zero or less, the result is 1.
	/// </summary>
	public int CurrentMana
	{
		get
		{
			int max = this.GetEffectiveMaxMana();
			if ( max <= 0 )
				max = this.lostMana+1;
			return max - this.lostMana;
		}
	}
	public void AddToMana( int AmountToAdd )
	{
		this.AddToManaInner( AmountToAdd );
	}
	/// <summary>
	/// Keeps lost mana within [0, max], with max floored at 1, so large gains simply refill and
	/// large drains stop at empty.
	/// </summary>
	private void AddToManaInner( int AmountToAdd )
	{
		this.lostMana -= AmountToAdd;
		if ( this.lostMana < 0 )
			this.lostMana = 0;
		int maxMana = this.GetEffectiveMaxMana();
		if ( maxMana < 1 )
			 maxMana = 1;
		if ( this.lostMana > maxMana )
			this.lostMana = maxMana;
	}
	/// <summary>
	/// Sets lost mana directly, with no clamping against the maximum.
	/// </summary>
	public void FromChunkOwner_SetLostManaTo( int AmountLost )
	{
		this.lostMana = AmountLost;
	}
	public int GetLostMana()
	{
		return this.lostMana;
	}
	public void SetManaToMax()
	{
		this.lostMana = 0;
	}
	public void SetManaToZero()
	{
		this.lostMana = this.GetEffectiveMaxMana();
	}

	/// <summary>
	/// Non-characters get a flat 10000. Characters add upgrade points times the per-point gain to
	/// their base MaxMana.
	/// </summary>
	public int GetEffectiveMaxMana()
	{
		if ( this.CharacterInstanceSubData == null )
			return 10000;
		int max = this.CharacterInstanceSubData.MaxMana;
		if ( this.CharacterInstanceSubData.UpgradedMaxManaPoints > 0 )
			max += this.CharacterInstanceSubData.UpgradedMaxManaPoints * this.GetEffectiveManaAddedPerUpgradePoint();

		return max;
	}
	/// <summary>
	/// MaxMana / 250 * 50 works out to a fifth of the base, rounded, with a minimum of 50. Example:
	/// 500 gives 100, while 200 gives 40, which is raised to 50.
	/// </summary>
	public int GetEffectiveManaAddedPerUpgradePoint()
	{
		if ( this.CharacterInstanceSubData == null )
			return 0;
		float extra = (float)this.CharacterInstanceSubData.MaxMana / 250f;
		int addedPerUpgradePoint = Mathf.RoundToInt( extra * 50 );
		if ( addedPerUpgradePoint < 50 )
			addedPerUpgradePoint = 50;
		return addedPerUpgradePoint;
	}
	/// <summary>
	/// Cost is 2^(points + 3): 8 stones at zero points, then doubling with each point.
	/// </summary>
	public int CalculateNumberOfUpgradeStonesNeededForNextMaxManaUpgrade()
	{
		if ( this.CharacterInstanceSubData == null )
			return 1000000;
		int start = this.CharacterInstanceSubData.UpgradedMaxManaPoints;
		if ( start < 0 )
			start = 0;
		start += 3;
		return (int)Math.Round( Math.Pow( 2f, (double)start ) );
	}

	/// <summary>
	/// TheoreticalAddedUpgradePoints lets a caller preview the value after more upgrades. The order
	/// is base plus upgrades, then tier scaling, then the type attack multiplier, with a floor of
	/// 0.01. Example: AttackPercentage 1.05 with 3 points gives 1.05 + 0.3 = 1.35 before scaling.
	/// </summary>
	public float GetEffectiveAttackStrengthPercentage( int TheoreticalAddedUpgradePoints )
	{
		if ( this.TypeData.ActorSubData == null || this.CharacterInstanceSubData == null )
			return 1f;
		float effectiveStrength = this.CharacterInstanceSubData.AttackPercentage;
		int pointsToUse = this.CharacterInstanceSubData.UpgradedMagicalAttackPoints + TheoreticalAddedUpgradePoints;
		if ( pointsToUse > 0 )
			effectiveStrength += this.GetEffectiveAttackStrengthPercentageAddedPerUpgradePoint() * pointsToUse;
		effectiveStrength = this.MultiplyStatValueForEffectiveTier( effectiveStrength );

		effectiveStrength *= this.GetCharacterTypeAttackMultiplier();
		if ( effectiveStrength < 0.01f )
			effectiveStrength = 0.01f;
		return effectiveStrength;
	}
	/// <summary>
	/// AttackPercentage / 1.05 is clamped to [0.6, 2] and then divided by ten, so each point adds
	/// between 0.06 and 0.2.
	/// </summary>
	public float GetEffectiveAttackStrengthPercentageAddedPerUpgradePoint()
	{
		if ( this.CharacterInstanceSubData == null )
			return 0f;
		float max = this.CharacterInstanceSubData.AttackPercentage / 1.05f;
		if ( max < 0.6f )
			max = 0.6f;
		if ( max > 2.0f )
			max = 2f;
		return max * 0.1f;
	}
	public int CalculateNumberOfUpgradeStonesNeededForNextMagicalAttackUpgrade()
	{
		if ( this.CharacterInstanceSubData == null )
			return 1000000;
		int start = this.CharacterInstanceSubData.UpgradedMagicalAttackPoints;
		if ( start < 0 )
			start = 0;
		start += 3;
		return (int)Math.Round( Math.Pow( 2f, (double)start ) );
	}
	/// <summary>
	/// The elemental step runs first and may already flip damage into healing. Condition modifiers
	/// come next and are capped at -80%, so at least a fifth of the damage remains. Example: 100
	/// damage with a -90 modifier yields 20. Tier scaling applies only to NPC-capable actors.
	/// </summary>
	public float CalculateEffectiveIncomingDamage( float IncomingDamage, MagicElement Element, bool IgnoreContinentTier, out int EffectiveElementalMultiplierModifier ) // returns negative values for healing
	{
		IncomingDamage = this.GetEffectiveElementalDamageToDo( Element, IncomingDamage, out EffectiveElementalMultiplierModifier );
		if ( this.CharacterInstanceSubData == null )
			return IncomingDamage;
		float IncomingPercentage = IncomingDamage;
		if ( this.CharacterInstanceSubData.TotalIncomingDamageModifierPercentFromOngoingConditions != 0 )
		{
			float mod = ( this.CharacterInstanceSubData.TotalIncomingDamageModifierPercentFromOngoingConditions / 100f );
			if ( mod < -0.8f )
				mod = -0.8f;
			float modValue = IncomingDamage * mod;
			IncomingPercentage += modValue;
		}

		if ( ! IgnoreContinentTier )
		{
			if ( this.TypeData.ActorSubData != null && this.TypeData.ActorSubData.GetCanBeNPC( true, true ) )
			{ //by definition, then, this is not a player character!  SO WE CAN MULTIPLY INCOMING DAMAGE
				Continent continentImOn = this.GetContinentIAmOnEvenIfNotInChunk();
				if ( continentImOn != null )
				{
					int tier = continentImOn.GetCurrentContinentTier();
					IncomingPercentage *= Configuration.GetCharacterIncomingDamageModifierForTier( tier, World.Instance.CombatDifficulty );
				}
			}
		}

		return IncomingPercentage;
	}

	/// <summary>
	/// Fills the shared static list with every element whose multiplier is nonzero, sorted from
	/// highest to lowest. Because the list is shared, the result stays valid only until the next
	/// call from any entity.
	/// </summary>
	public void CalculateWorkingEffectiveElementalResistance()
	{
		GameEntity.workingMagicElements.Clear();
		int amt;
		for ( MagicElement element = MagicElement.RedFire; element < MagicElement.Length; element++ )
		{
			amt = this.GetEffectiveElementalDamageMultiplier( element, false );
			if ( amt == 0 )
				continue;
			GameEntity.workingMagicElements.Add( Pair<MagicElement, int>.Create( element, amt ) );
		}
		if ( GameEntity.workingMagicElements.Count == 0 )
			return;

		GameEntity.workingMagicElements.Sort( delegate( Pair<MagicElement, int> t1, Pair<MagicElement, int> t2 ) { return t2.RightItem.CompareTo( t1.RightItem ); } );
	}

	/// <summary>
	/// Zero damage and healing pass through with a modifier of 0. The multiplier is a percent: 0 is
	/// neutral and -100 is immune. Between -100 and 0 it reduces damage, so -40 turns 100 into 60.
	/// Below -100 it absorbs: -150 becomes 50, so 100 damage grows to 150 and is returned as -150,
	/// which is healing.
	/// </summary>
	public float GetEffectiveElementalDamageToDo( MagicElement Element, float Damage, out int EffectiveElementalMultiplierModifier )
	{
		if ( Damage <= 0 )
		{
			EffectiveElementalMultiplierModifier = 0;
			return Damage;
		}
		int EffectiveElementalMultiplier = this.GetEffectiveElementalDamageMultiplier( Element, false );
		EffectiveElementalMultiplierModifier = EffectiveElementalMultiplier;
		bool WasNegative = false;
		if ( EffectiveElementalMultiplier == 0 )
			return Damage; //neutral

		if ( EffectiveElementalMultiplier == -100 )
			return 0; // 0 damage

		if ( EffectiveElementalMultiplier < -100 )
		{
			EffectiveElementalMultiplier += 100;
			EffectiveElementalMultiplier = -EffectiveElementalMultiplier;
			WasNegative = true;
		}

		float ElementalModifier = EffectiveElementalMultiplier / 100f;
		float DamageElementallyModified = ElementalModifier * Damage;

		Damage += DamageElementallyModified;
		// A floor of 0.01 means any element short of immunity always does some damage.
		if ( Damage < 0.01f )
			Damage = 0.01f;

		return WasNegative ? -Damage : Damage;
	}
	/// <summary>
	/// Sums the inherent, character-specific and condition-based modifiers, capped at 1000. When
	/// the inherent value is negative, that value becomes the cap, so bonuses can lower it further
	/// but never raise it. Example: inherent -50 plus +80 in extras gives 30, which is capped back
	/// to -50.
	/// </summary>
	public int GetEffectiveElementalDamageMultiplier( MagicElement Element, bool IgnoreBonuses )
	{
		if ( this.TypeData.ActorSubData == null )
			return 0;
		int maxMult = 1000;
		int result = 0;
		if ( this.TypeData.ActorSubData.InherentElementalMultipliers != null )
		{
			result = this.TypeData.ActorSubData.InherentElementalMultipliers[(int)Element];
			if ( result < 0 )
				maxMult = result;
		}
		if ( this.CharacterInstanceSubData != null )
			result += this.CharacterInstanceSubData.GetExtraElementalModifier( Element );
		if ( ! IgnoreBonuses )
			result += this.GetBonusElementalModifierFromOngoingConditions( Element );
		if ( result > maxMult )
			result = maxMult;
		return result;
	}

	//move speed modifications
	public float GetEffectiveMaximumLateralMovementAcceleration()
	{
		if ( this.TypeData.Category != GameEntityCategory.Actor )
			return 0;
		// Bosses use their own acceleration only when it is configured as positive.
		float Result = this.TypeData.ActorSubData.MovementAcceleration;
		if ( this.CharacterInstanceSubData != null )
		{
			if ( this.CharacterInstanceSubData.BossType != BossType.None )
			{
				if ( this.TypeData.ActorSubData.MovementAccelerationWhenBoss > 0 )
					Result = this.TypeData.ActorSubData.MovementAccelerationWhenBoss;
			}
		}
		if ( this.TypeData.Category == GameEntityCategory.Actor
			&& ! this.TypeData.ActorSubData.IsImmuneToBonusMoveSpeedMultipliers )
		{ //just calculating percentages!  We're adding a percentage (positive or negative) to the normal movement value
			// Each source that is not exactly 100 adds the base times its percent, and the running
			// total is floored at half the base after every step. Example: base 10 with one source
			// at 120 gives 10 + 12 = 22.
			if ( this.ActorInstanceSubData.BonusPositiveMoveSpeedMultiplierPercentFromOngoingConditions != 100 )
			{
				Result += this.TypeData.ActorSubData.MovementAcceleration * (this.ActorInstanceSubData.BonusPositiveMoveSpeedMultiplierPercentFromOngoingConditions / 100f);
				if ( Result < this.TypeData.ActorSubData.MovementAcceleration/2 )
					Result = this.TypeData.ActorSubData.MovementAcceleration/2;
			}
			if ( this.ActorInstanceSubData.BonusPositiveMoveSpeedMultiplierPercentFromPermanentSources != 100 )
			{
				Result += this.TypeData.ActorSubData.MovementAcceleration * (this.ActorInstanceSubData.BonusPositiveMoveSpeedMultiplierPercentFromPermanentSources / 100f);
				if ( Result < this.TypeData.ActorSubData.MovementAcceleration/2 )
					Result = this.TypeData.ActorSubData.MovementAcceleration/2;
			}
			if ( this.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromOngoingConditions != 100 )
			{
				Result += this.TypeData.ActorSubData.MovementAcceleration * (this.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromOngoingConditions / 100f);
				if ( Result < this.TypeData.ActorSubData.MovementAcceleration/2 )
					Result = this.TypeData.ActorSubData.MovementAcceleration/2;
			}
			if ( this.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromPermanentSources != 100 )
			{
				Result += this.TypeData.ActorSubData.MovementAcceleration * (this.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromPermanentSources / 100f);
				if ( Result < this.TypeData.ActorSubData.MovementAcceleration/2 )
					Result = this.TypeData.ActorSubData.MovementAcceleration/2;
			}
		}
		// The current speed modifier scales the total after all bonuses.
		Result *= this.ActorInstanceSubData.CurrentCalculatedSpeedModifier;
		return Result;
	}
	/// <summary>
	/// Zero for non-actors, and zero for entities that need a qualifying child when no such child
	/// is present in the chunk. Bosses use their own rate only when it is positive.
	/// </summary>
	public float GetEffectiveBaseMaximumMovementRate()
	{
		if ( this.TypeData.Category != GameEntityCategory.Actor )
			return 0;
		if ( this.TypeData.NotAbleToMoveWithoutAppropriateChildEntity )
		{ //special cases need to be present to make this work.  This is to support things like the Hideaway Cod
			bool foundImportantChild = false;
			if ( this.ChildEntities != null )
			{
				for ( int i = 0, count = this.ChildEntities.Count; i < count; i++ )
				{
					GameEntity entity = this.ChildEntities[i];
					if ( entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) )
						continue;
					if ( ! entity.TypeData.IfPresentAllowsParentToMove )
						continue;
					foundImportantChild = true;
					break;
				}
			}
			if ( !foundImportantChild )
				return 0;
		}
		float Result = this.TypeData.ActorSubData.MaximumMovementRate;
		if ( this.CharacterInstanceSubData != null )
		{
			if ( this.CharacterInstanceSubData.BossType != BossType.None )
			{
				if ( this.TypeData.ActorSubData.MaximumMovementRateWhenBoss > 0 )
					Result = this.TypeData.ActorSubData.MaximumMovementRateWhenBoss;
			}
		}
		//we leave the corrections for ongoing/permanent movement adjustments to the movement acceleration settings, because it's difficult to express an infinite rate that can still be between X% and X-related-something%

		Result *= this.ActorInstanceSubData.CurrentCalculatedSpeedModifier;
		return Result;
	}
	/// <summary>
	/// Combines multiplicatively: 0.8 while concentrating on a spell crest, each bonus percent that
	/// is not 100, and the current behavior's speed modifier, floored at 0. Example: sources of 120
	/// and 50 give 0.6, or 0.48 while concentrating.
	/// </summary>
	public float GetEffectiveMaximumMovementRateMultiplier()
	{
		if ( this.TypeData.Category != GameEntityCategory.Actor )
			return 0;
		float msMult = 1.0f;

		OngoingCondition concentrate = this.GetCondition( OngoingConditionType.ConcentratingOnSpellCrest );
		if ( concentrate != null && concentrate.RelatedSpellCrest != null )
		{
			float ms = 0.8f;
			if ( ms != 1f )
				msMult *= ms;
		}
		if ( this.TypeData.Category == GameEntityCategory.Actor
			&& ! this.TypeData.ActorSubData.IsImmuneToBonusMoveSpeedMultipliers )
		{ //just calculating percentages!  We're adding a percentage (positive or negative) to the normal movement rate value
			if ( this.ActorInstanceSubData.BonusPositiveMoveSpeedMultiplierPercentFromOngoingConditions != 100 )
				msMult *= (this.ActorInstanceSubData.BonusPositiveMoveSpeedMultiplierPercentFromOngoingConditions / 100f);
			if ( this.ActorInstanceSubData.BonusPositiveMoveSpeedMultiplierPercentFromPermanentSources != 100 )
				msMult *= (this.ActorInstanceSubData.BonusPositiveMoveSpeedMultiplierPercentFromPermanentSources / 100f);
			if ( this.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromOngoingConditions != 100 )
				msMult *= (this.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromOngoingConditions / 100f);
			if ( this.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromPermanentSources != 100 )
				msMult *= (this.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromPermanentSources / 100f);
		}
		if ( this.ActorInstanceSubData != null )
		{
			if ( this.ActorInstanceSubData.aiCurrentBehavior != null )
				msMult *= this.ActorInstanceSubData.aiCurrentBehavior.MovementSpeedModifier;
		}
		if ( msMult < 0 )
			msMult = 0;
		return msMult;
	}

	//jumping
	public bool GetEffectiveCanFly( bool IgnoreInstanceSpecificConsiderations )
	{
		if ( this.TypeData.Category != GameEntityCategory.Actor )
			return false;
		return TypeData.ActorSubData.GetEffectiveCanFly( IgnoreInstanceSpecificConsiderations ? null : this );
	}
	/// <summary>
	/// Jumping needs a positive jump acceleration and is denied to anything that can fly.
	/// </summary>
	public bool GetEffectiveCanJump( bool IgnoreInstanceSpecificConsiderations )
	{
		if ( this.TypeData.Category != GameEntityCategory.Actor )
			return false;
		if ( this.TypeData.ActorSubData.JumpAcceleration <= 0 )
			return false;
		if ( this.GetEffectiveCanFly( IgnoreInstanceSpecificConsiderations ) )
			return false;
		return true;
	}

	/// <summary>
	/// Non-actors never show a tier. Monsters, spawners and monster spells always do. Other actors
	/// show one only when their OverridingTier is above 1.
	/// </summary>
	public bool GetShouldShowTier()
	{
		if ( this.ActorInstanceSubData == null )
			return false;

		bool IsMonsterOrMonsterProducing = this.TypeData.ActorSubData != null && ( this.TypeData.ActorSubData.MonsterSpawnerType > MonsterSpawnerType.None || this.TypeData.ActorSubData.MonsterScale != MonsterScale.None || this.TypeData.ActorSubData.IsMonsterSpell );
		if ( ! IsMonsterOrMonsterProducing )
		{
			if ( this.ActorInstanceSubData.OverridingTier > 1 )
				return true;
			else
				return false;
		}

		return true;
	}
}
