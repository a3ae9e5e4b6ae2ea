using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-type actor settings: InitializeType fills this object (and the shared parts of
/// GameEntityTypeData) for one GameEntityType. The field defaults are those of a plain walking
/// actor; InitializeType only sets what differs.
/// </summary>
public class GameEntityTypeActorSubData
{
	#region Static lookups
	/// <summary>
	/// Indexed by TimePeriod. The playable NPC types and the full non-playable ones are listed
	/// under each period they are not limited away from; the rescuable lists hold the playable
	/// ones only.
	/// </summary>
	public static readonly List<GameEntityType>[] AllNPCTypesByTimePeriod = CreateListPerTimePeriod();
	public static readonly List<GameEntityType>[] RescuableNPCTypesByTimePeriod = CreateListPerTimePeriod();
	#endregion

	#region Identity, seeding and NPC status
	public MonsterScale MonsterScale = MonsterScale.None;
	public MonsterSpawnerType MonsterSpawnerType = MonsterSpawnerType.None;
	public MonsterAllyType MonsterAllyType = MonsterAllyType.None;
	public NonPlayableNPCType NonPlayableNPCType = NonPlayableNPCType.None;
	public EntityMultiplayerModelType MultiplayerModelType = EntityMultiplayerModelType.MustBeSpawnedOnServerAIOnServerCollidedOnEachClient;
	public bool IsMonsterSpell = false;
	public bool IsGuardianStone = false;
	public bool IsVengefulGhost = false;
	public GameEntityType VengefulGhostTypeOnDeath = GameEntityType.None;
	public bool IsFemale = false;
	public bool IsStandardSizeHuman = false;
	public bool IsHeavyCharacter = false;
	/// <summary>
	/// TimePeriod.Length means the type belongs to no single period.
	/// </summary>
	public TimePeriod LimitedToTimePeriod = TimePeriod.Length;

	public bool CanBeSeededOnSurface = true;
	public bool CanBeSeededInUndergrounds = true;
	public bool CanBeSeededInInteriors = true;
	public bool IsAtLeastMiniboss = false;
	public bool IsOverlordOnly = false;
	public bool CannotBeMicrobossEvenThoughNotAtLeastAMiniboss = false;
	public bool MissionAvailability_SupplyDepot = false;
	public bool MissionAvailability_Anachronism = false;
	public int RelativeChanceOfBeingSeeded = 100;
	public int PopulationBudgetCost = 0;
	public int NumberToSeedWhenMiniBoss = 1;
	public GameEntityType[] RemoveTheseTypesFromTheBagIfThisIsSeededInABossGang = null;
	public bool IsMonsterSpawnerThatIsImmuneToSuppression = false;
	public bool IsNeverConsideredCreatedByAnotherEntity = false;

	public string BaseSeparatorBetweenFirstAndLastName = " ";
	public bool ShouldOnlyHaveFirstNames = false;
	public DialogueType[] AvailableDialogueTypes = null;
	public int CharacterBonusMaxMana = 0;
	public float CharacterBonusAttactPercentage = 0f;

	private bool canBeFullNPC = false;
	private GameEntityType type = GameEntityType.None;
	/// <summary>
	/// Types an NPC can turn into (its behaviour patterns' forms, its form on death).
	/// </summary>
	private static readonly HashSet<GameEntityType> npcStatusForms = new HashSet<GameEntityType>();
	private bool canFly = false;
	private string[] firstNames = null;
	private string[] lastNames = null;
	private string loadNameForLists = "";
	#endregion

	#region Images and sounds
	public ActorImageSet ImageSet = null;
	public bool HasEmptyMainImage = false;
	public GameImage[] PortraitImages = null;
	public GameImage SpecialImageToUseOnMinimap = null;
	public bool SpecialImageToUseOnMinimapRequiresExplored = true;
	public bool RevealsTheMinimap = false;
	public float ScaleToShowOnWorldMap = 1f;
	public GameImage DrawsImageAsBackgroundWhenItemHeld = null;
	public GameImage DrawsImageAsBackgroundWhenItemNotHeld = null;
	public bool DrawsItemIconIfContainsOnlyOne = false;
	public bool CanFlipImageBasedOnFacing = true;
	public bool RotatesImageToMatchMovement = false;
	public bool SpinsWhileJumping = false;
	public bool UsesJumpStance = false;
	public bool UsesFallStance = false;
	public bool UsesMagicCastingScaling = false;
	public bool AnimationsIgnoreSpeedPercent = false;
	/// <summary>
	/// Degrees the image leans on a slope; 0 keeps it upright.
	/// </summary>
	public int AngleToRotateWhenOnAngledSurface = 0;
	public bool CanDrawStealthLines = false;
	public ZenmevelPoint BaseMagicEmissionPointOffset = ZenmevelPoint.ZeroZeroPoint;
	public List<Weakspot> Weakspots = new List<Weakspot>();
	public string[] HitDamageSoundEffects = null;
	public string[] LandingDamageSoundEffects = null;
	public bool ShowTimeToLive = false;
	public int VerticalOffsetForShowingTimeToLive = 0;
	#endregion

	#region Movement
	public float MaximumMovementRate = 400f;
	public float MovementAcceleration = 2400f;
	public float MaximumMovementRateWhenBoss = 0f;
	public float MovementAccelerationWhenBoss = 0f;
	public bool IsOkayUsingReallyLowAndOddAcceleration = false;
	public float ForwardMovementSpeedMultiplier = 1f;
	public float BackwardMovementSpeedMultiplier = 1f;
	public bool CanMakeAbruptTurnsWhileFlying = false;
	public float OverridingDYYMovementMultiplier = 1f;
	public float YMovementDegradation = 0f;
	public bool BouncesWhenMovingHorizontally = false;
	public bool IsImmuneToBonusMoveSpeedMultipliers = false;
	public int MinimumNegativeMoveSpeedMultiplierPercentFromOngoingConditions = 0;
	public bool IsStoppedFromMovingByActionStances = false;
	public bool CanCorrectInvalidPositions = true;

	public float JumpAcceleration = 6000f;
	public float MinimumJumpRate = 300f;
	public float MaximumJumpRate = 900f;
	public float MaximumElapsedJumpTime = 0.25f;
	public float AmountOfTimeBetweenDoubleJumpsIfMonster = 1f;
	public float AmountOfTimeMustBeOnSolidGroundBeforeJumping = 0f;
	public int NumberOfTilesHighToCheckForCanJump = 2;
	public int NumberOfTilesExtraCheckingForFallingAvoidance = 2;
	public AIAvoidsFallingType AIAvoidsFallingType = AIAvoidsFallingType.AvoidsGreaterThanTilesCanJump;
	public int JumpsWhenChasingHigherTargetThatIsWithinDistance = 0;

	public float PersonalGravityAcceleration = 2400f;
	/// <summary>
	/// When non-zero, the entity falls at this constant rate instead of accelerating.
	/// </summary>
	public int PersonalGravityFixedRate = 0;
	public float PersonalWindblownAcceleration = 300f;
	public bool FloatsInWater = false;

	public float MaximumHomingRadiansChangePerSecond = 0f;
	public float IncreasedMaximumHomingRadiansChangePerSecond = 0f;
	public float SecondsToReachIncreasedMaximumHomingRadiansFromTurning = 1f;
	public float SecondsRemainingForPoorAngularTurnAfterHit = 0f;
	public float SineWaveDisplacementAtMaximumTimeToLive = 0f;
	public float AdditionalSineWaveDisplacementAtNoRemainingTimeToLive = 0f;
	public float SineWaveDisplacementPeriod = 0f;
	public float MovementDegradationOnPierce = 0f;
	public bool TurnsAroundWhenOffSideOfGroundLevelChunk = true;
	public bool TurnsAroundOverrideWhenOffSideOfGroundLevelChunk = false;
	#endregion

	#region AI
	public List<BehaviorPattern> BehaviorPatterns = null;
	public bool NeverSwitchesChaseTarget = false;
	public bool LeapsRecklesslyWhenChasingEnemy = false;
	public bool BecomesInvincibleWhenAvoidingFalling = false;
	public bool BecomesInvincibleAndStopsMovingWhenChasingTargetThatIsTooFarAboveOrBelow = false;
	public bool CanOnlyChangeFacingOnceAfterDeserializationFromDisk = false;
	public float MaxFlyingTimeBeforeOnePositionIsDifferent = 1f;
	public float MaxFlyingTimeBeforeBothPositionIsDifferent = 3f;
	/// <summary>
	/// Rows above the target, in tiles, that a flyer aims for when it shoots from the sky.
	/// </summary>
	public int MinHeightInSkyToShootFor = 2;
	public int MaxHeightInSkyToShootFor = 5;
	public bool CanBeTargetedByMonsters = true;
	public bool CanUseMeleeAgainstSpells = false;
	public List<OngoingCondition> ConditionsAppliedToMeleeTargets = null;
	#endregion

	#region Combat and survival
	public bool ShouldAlwaysBeInvincible = false;
	public bool IsInvincibleIfAnotherUnitWithThisFlagExistsToTheLeft = false;
	public bool IsInvincibleIfAnotherUnitWithThisFlagExistsToTheRight = false;
	public float StartingOverridingAttackPower = -1f;
	/// <summary>
	/// Indexed by MagicElement; null means no inherent weakness or resistance.
	/// </summary>
	public int[] InherentElementalMultipliers = null;
	public int ColdResistance = 0;
	public int HeatResistance = 0;
	public int KockbackRateResistance = 0;
	public bool IsImmuneToAcidWater = false;
	public bool IsImmuneToLava = false;
	public bool IsAdvancedLavaProtection = false;
	public bool IsImmuneToFallingDamage = false;
	public bool IsImmuneToGravity = false;
	public bool IsImmuneToWindstorms = false;
	public OngoingConditionType OutOfControlCondition = OngoingConditionType.None;
	public GameEntityType MetamorphosesIntoOnDeath = GameEntityType.None;
	public bool OnlyMetamorphOnDeathIfControlledByPlayer = false;
	public float HealthDropQuantityMultiplier = 1f;
	public bool InventoryCanNeverBeReduced = false;
	public AbilityType HealingAbilityAppliedToCollidingPlayers = AbilityType.None;

	public GameEntityType SlowingWhenInContactWithType = GameEntityType.None;
	public int SlowingWhenInContactWithTypeBuffer = 0;
	public GameEntityType UsesSpecialAbilityOnTouchingThisEntityType = GameEntityType.None;
	public AbilityType SpecialAbilityTypeForTouchingSpecialEntityType = AbilityType.None;
	public float DoesNotCheckForTouchSpecialAbilityUntilTimeToLiveLessThan = 0f;
	#endregion

	#region Shots and explosions
	public bool ExplodesOnCollision = false;
	public bool ExplodesOnCollisionWithEntityOnly = false;
	public bool PiercesOnCollision = false;
	public bool PiercesOnCollisionWithEntityOnly = false;
	public bool IsPowerfulPiercingShot = false;
	public bool AllowCollisionsWithEntityEvenIfExplosiveOrPiercing = false;
	public Ability AbilityToApplyOnExplosion = null;
	public Ability AbilityToApplyOnPierce = null;
	public int ExplosionHalfRadius = 0;
	public float ExplosionIntensity = 0f;
	#endregion

	#region Time to live
	/// <summary>
	/// 0 means the entity lives until killed; the overrides apply when above 0.
	/// </summary>
	public float StartingTimeToLive = 0f;
	public float StartingTimeToLiveOverride_SmallInterior = 0f;
	public float StartingTimeToLiveOverride_UndergroundOrLargeInterior = 0f;
	public float StartingTimeToLiveOverride_Surface = 0f;
	public bool DoNotDieWhenTimeToLiveExpires = false;
	public bool TimeToLiveDoesNotCountDownUntilGroundHasBeenTouched = false;
	public bool TimeToLiveExpiresWhenHasReturnedToCreator = false;
	public bool TimeToLiveIsShortenedByRemainingStationaryIfSpell = false;
	public float NoTargetingUntilTimeToLiveLessThan = 0f;
	#endregion

	#region Pickup
	public bool ShouldUseBlacklistedPlayerAccountIDsForPickup = false;
	public bool ShouldUseWhitelistedPlayerAccountIDsForPickup = false;
	public bool UsesEitherWhitelistOrBlacklistForPickup
	{
		get { return this.ShouldUseBlacklistedPlayerAccountIDsForPickup || this.ShouldUseWhitelistedPlayerAccountIDsForPickup; }
	}
	#endregion

	public bool HasNoBehaviorPatterns
	{
		get { return this.BehaviorPatterns == null || this.BehaviorPatterns.Count == 0; }
	}

	#region NPC status
	/// <summary>
	/// Full NPCs (the playable character types) always count. IncludeNonPlayable adds types with a
	/// NonPlayableNPCType; IncludeNPCStatusForms adds the forms an NPC can take on (transformations
	/// and the like), which should be treated as NPCs even though they are not characters of
	/// their own.
	/// </summary>
	public bool GetCanBeNPC( bool IncludeNonPlayable, bool IncludeNPCStatusForms )
	{
		if ( this.canBeFullNPC )
			return true;
		if ( IncludeNonPlayable && this.NonPlayableNPCType != NonPlayableNPCType.None )
			return true;
		if ( IncludeNPCStatusForms && npcStatusForms.Contains( this.type ) )
			return true;
		return false;
	}

	/// <summary>
	/// A null entity asks about the type alone; conditions on an entity cannot yet lift or ground
	/// it, so both give the type's answer.
	/// </summary>
	public bool GetEffectiveCanFly( GameEntity EntityOrNull )
	{
		return this.canFly;
	}

	/// <summary>
	/// The emission offset is authored facing east: facing west mirrors X, and both axes follow the
	/// entity's scale.
	/// </summary>
	public ZenmevelPoint GetEffectiveMagicEmissionPointOffset( ActorFacingDirection Facing, float Scale )
	{
		int x = this.BaseMagicEmissionPointOffset.X;
		int y = this.BaseMagicEmissionPointOffset.Y;
		if ( Facing == ActorFacingDirection.West )
			x = -x;
		if ( Scale != 1f )
		{
			x = Mathf.RoundToInt( x * Scale );
			y = Mathf.RoundToInt( y * Scale );
		}
		return ZenmevelPoint.Create( x, y );
	}

	/// <summary>
	/// An index outside the portraits falls back to the first one; null when the type has none.
	/// </summary>
	public GameImage GetPortraitImage( int PortraitIndex )
	{
		if ( this.PortraitImages == null || this.PortraitImages.Length == 0 )
			return null;
		if ( PortraitIndex < 0 || PortraitIndex >= this.PortraitImages.Length )
			PortraitIndex = 0;
		return this.PortraitImages[PortraitIndex];
	}

	/// <summary>
	/// Picks among the patterns whose tier range (the boss range for bosses, where set) covers the
	/// chunk's tier; -1 bounds are open. When none fits, any pattern may be picked.
	/// </summary>
	public BehaviorPattern GetRandomBehaviorPattern( Chunk Chunk, bool IsBoss )
	{
		if ( this.HasNoBehaviorPatterns )
			return null;
		int tier = Chunk == null ? 1 : Chunk.GetEffectiveChunkTier();
		int validCount = 0;
		for ( int i = 0; i < this.BehaviorPatterns.Count; i++ )
		{
			if ( GetIsPatternValidForTier( this.BehaviorPatterns[i], tier, IsBoss ) )
				validCount++;
		}
		if ( validCount == 0 )
			return this.BehaviorPatterns[Configuration.PermanentRandom.Next( 0, this.BehaviorPatterns.Count )];
		int pick = Configuration.PermanentRandom.Next( 0, validCount );
		for ( int i = 0; i < this.BehaviorPatterns.Count; i++ )
		{
			if ( !GetIsPatternValidForTier( this.BehaviorPatterns[i], tier, IsBoss ) )
				continue;
			if ( pick == 0 )
				return this.BehaviorPatterns[i];
			pick--;
		}
		return this.BehaviorPatterns[0];
	}

	private static bool GetIsPatternValidForTier( BehaviorPattern Pattern, int Tier, bool IsBoss )
	{
		int min = Pattern.MinimumTier;
		int max = Pattern.MaximumTier;
		if ( IsBoss && ( Pattern.MinimumTierWhenBoss >= 0 || Pattern.MaximumTierWhenBoss >= 0 ) )
		{
			min = Pattern.MinimumTierWhenBoss;
			max = Pattern.MaximumTierWhenBoss;
		}
		if ( min >= 0 && Tier < min )
			return false;
		if ( max >= 0 && Tier > max )
			return false;
		return true;
	}

	public string GetRandomFirstName()
	{
		if ( this.firstNames == null )
			this.firstNames = LoadNameList( "FirstNames", this.IsFemale ? "Female" : "Male" );
		if ( this.firstNames.Length == 0 )
			return "";
		return this.firstNames[Configuration.PermanentRandom.Next( 0, this.firstNames.Length )];
	}

	public string GetRandomLastName()
	{
		if ( this.ShouldOnlyHaveFirstNames )
			return "";
		if ( this.lastNames == null )
			this.lastNames = LoadNameList( "LastNames", "All" );
		if ( this.lastNames.Length == 0 )
			return "";
		return this.lastNames[Configuration.PermanentRandom.Next( 0, this.lastNames.Length )];
	}

	/// <summary>
	/// Comma-separated names from the language file: the type's own list
	/// ("GameEntityType_FirstNames_Valeria") if it has one, else the shared one
	/// ("CharacterFirstNames_Female"). Empty when neither exists.
	/// </summary>
	private string[] LoadNameList( string Kind, string SharedVariant )
	{
		if ( Language.Current == null )
			return new string[0];
		string key = "GameEntityType_" + Kind + "_" + this.loadNameForLists;
		if ( !Language.Current.Contains( key ) )
			key = "Character" + Kind + "_" + SharedVariant;
		if ( !Language.Current.Contains( key ) )
			return new string[0];
		string[] raw = Language.Current.GetValue( key ).Split( ',' );
		List<string> names = new List<string>();
		for ( int i = 0; i < raw.Length; i++ )
		{
			string name = raw[i].Trim();
			if ( name.Length > 0 )
				names.Add( name );
		}
		return names.ToArray();
	}
	#endregion

	#region Initialization
	/// <summary>
	/// What a shot does to what it hits: the explosion or hit ability named after it (Fireball:
	/// FireballExplosion, ShrinkShot: ShrinkHit), else the silent hit of the element of the attack
	/// spell that fires it. Null for a shot no attack spell fires.
	/// </summary>
	private static Ability GetShotHitAbility( GameEntityType Type, string TypeName )
	{
		AbilityType hit;
		if ( Enum.TryParse( TypeName + "Explosion", out hit ) || Enum.TryParse( TypeName + "Hit", out hit ) ||
			( TypeName.EndsWith( "Shot" ) && Enum.TryParse( TypeName.Substring( 0, TypeName.Length - 4 ) + "Hit", out hit ) ) )
			return Ability.Create( hit );
		for ( int i = 0; i < AbilityTypeData.Lookup.Length; i++ )
		{
			AbilityTypeData data = AbilityTypeData.Lookup[i];
			if ( data == null || data.RelatedGameEntityType != Type || data.Element == MagicElement.None || data.GetsHealingStyleBonus || data.GetFlatEffectiveAttackStrength() <= 0 )
				continue;
			string element = data.Element.ToString();
			int colourLength = 1;
			while ( colourLength < element.Length && char.IsLower( element[colourLength] ) )
				colourLength++;
			if ( Enum.TryParse( element.Substring( 0, colourLength ) + "SilentExplosionAttackHit", out hit ) )
				return Ability.Create( hit );
		}
		return null;
	}

	private static List<GameEntityType>[] CreateListPerTimePeriod()
	{
		List<GameEntityType>[] lists = new List<GameEntityType>[(int)TimePeriod.Length];
		for ( int i = 0; i < lists.Length; i++ )
			lists[i] = new List<GameEntityType>();
		return lists;
	}

	/// <summary>
	/// Sets the per-type values for one actor type from its group (shots, characters, monsters,
	/// guardian stones, containers), loads its image set, numbers its behaviour patterns and
	/// registers NPC types per time period. Tuning per individual type beyond the group is done
	/// in the cases below.
	/// </summary>
	public void InitializeType( GameEntityTypeData TypeData )
	{
		CollisionProfile profile = TypeData.CollisionProfile;
		TypeData.EntityCollisionDepth = GameEntityDepth.Central;
		this.type = TypeData.Type;
		this.loadNameForLists = TypeData.StringToLoadTypeName;
		string typeName = TypeData.TypeAsString;

		if ( profile.IsSpellActorForCollisions )
		{
			this.canFly = true;
			this.MultiplayerModelType = EntityMultiplayerModelType.MustBeSpawnedOnClientSimmedOnEachClient;
			this.MaximumMovementRate = 800f;
			this.MovementAcceleration = 1000000f;
			this.StartingTimeToLive = 3f;
			this.ExplodesOnCollision = true;
			this.CanBeTargetedByMonsters = false;
			this.CanCorrectInvalidPositions = false;
			this.RotatesImageToMatchMovement = true;
			this.AnimationsIgnoreSpeedPercent = true;
			this.IsImmuneToAcidWater = true;
			this.IsImmuneToLava = true;
			this.IsImmuneToFallingDamage = true;
			this.IsImmuneToWindstorms = true;
			this.TurnsAroundWhenOffSideOfGroundLevelChunk = false;
			this.TimeToLiveIsShortenedByRemainingStationaryIfSpell = true;
			this.CanBeSeededOnSurface = false;
			this.CanBeSeededInUndergrounds = false;
			this.CanBeSeededInInteriors = false;
			this.IsMonsterSpell = typeName.StartsWith( "Monster" ) || typeName.StartsWith( "NPC" ) ||
				typeName.StartsWith( "UrbanCrawler" ) || typeName.StartsWith( "Giant" ) ||
				typeName.StartsWith( "IcePirate" ) || typeName.StartsWith( "MeteorStorm" ) || typeName.StartsWith( "SmallMiasma" ) ||
				typeName.StartsWith( "SmallFireball" );
			profile.AttackStance = this.IsMonsterSpell ? AttackStance.IAmOnTheMonsterTeam : AttackStance.IAmOnThePlayerTeam;
			if ( typeName.EndsWith( "Shrapnel" ) )
				this.StartingTimeToLive = 1f;
			if ( typeName.EndsWith( "Canister" ) )
				this.ExplosionHalfRadius = 128;
			// A meteor storm's shots fall from high over its depot to the crates on the ground,
			// further than a shot flies in three seconds.
			if ( TypeData.Type == GameEntityType.MeteorStormShot )
				this.StartingTimeToLive = 10f;
			this.AbilityToApplyOnExplosion = GetShotHitAbility( TypeData.Type, typeName );
			TypeData.CanCollideWithCreator = false;
			TypeData.CanCollideWithActorsOfTheSameAllegianceAsTheCreator = false;
			// Shots reach objects on the other depths too (gem veins and outcrops stand nearer
			// than the centre, trees behind it) and fly past what cannot be destroyed there
			// (buildings, gates, scenery).
			profile.CollidesWithAllLayers = true;
			profile.IsImmuneToInvincibleEntitiesForCollisions = true;
		}
		else
			InitializeNonSpellActor( TypeData, profile );
		if ( profile.IsCharacterOrMonsterForCollisions && !this.ShouldAlwaysBeInvincible )
			TypeData.CanBeDestroyed = true;
		profile.SetBothStancesFromAttackStance( profile.AttackStance );
		profile.MonsterCollisionScale = (MonsterCollisionScale)this.MonsterScale;

		this.ImageSet = new ActorImageSet( TypeData.StringToLoadTypeName, this.HasEmptyMainImage );

		if ( this.BehaviorPatterns != null )
		{
			for ( int i = 0; i < this.BehaviorPatterns.Count; i++ )
			{
				this.BehaviorPatterns[i].PrecalculatedIndex = i;
				this.BehaviorPatterns[i].FinishSetup();
			}
		}

		if ( this.GetCanBeNPC( true, false ) )
		{
			if ( this.BehaviorPatterns != null )
			{
				for ( int i = 0; i < this.BehaviorPatterns.Count; i++ )
				{
					if ( this.BehaviorPatterns[i].ChangesIntoForm != GameEntityType.None )
						npcStatusForms.Add( this.BehaviorPatterns[i].ChangesIntoForm );
				}
			}
			if ( this.MetamorphosesIntoOnDeath != GameEntityType.None )
				npcStatusForms.Add( this.MetamorphosesIntoOnDeath );
		}

		if ( ( this.canBeFullNPC || this.NonPlayableNPCType == NonPlayableNPCType.Full ) && ( this.CanBeSeededOnSurface || this.CanBeSeededInUndergrounds || this.CanBeSeededInInteriors ) )
		{
			for ( int i = 0; i < AllNPCTypesByTimePeriod.Length; i++ )
			{
				if ( i == (int)TimePeriod.None )
					continue;
				if ( this.LimitedToTimePeriod != TimePeriod.Length && (int)this.LimitedToTimePeriod != i )
					continue;
				if ( !AllNPCTypesByTimePeriod[i].Contains( TypeData.Type ) )
					AllNPCTypesByTimePeriod[i].Add( TypeData.Type );
				if ( this.canBeFullNPC && !RescuableNPCTypesByTimePeriod[i].Contains( TypeData.Type ) )
					RescuableNPCTypesByTimePeriod[i].Add( TypeData.Type );
			}
		}
	}

	private void InitializeNonSpellActor( GameEntityTypeData TypeData, CollisionProfile Profile )
	{
		string typeName = TypeData.TypeAsString;
		switch ( TypeData.Type )
		{
			case GameEntityType.Richard2:
			case GameEntityType.Valeria:
				this.canBeFullNPC = true;
				this.IsFemale = TypeData.Type == GameEntityType.Valeria;
				this.IsStandardSizeHuman = true;
				this.UsesJumpStance = true;
				this.UsesFallStance = true;
				this.UsesMagicCastingScaling = true;
				this.MultiplayerModelType = EntityMultiplayerModelType.MustBeSpawnedOnServerAIOnServerCollidedOnEachClientAndOnServer;
				if ( Game.Instance != null )
					this.PortraitImages = new GameImage[] { Game.Instance.LoadImage( "Portraits/" + TypeData.StringToLoadTypeName, 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false ) };
				this.BehaviorPatterns = new List<BehaviorPattern> { BehaviorPattern.CreateAITypeOnly( MonsterAIType.NPCGeneral ) };
				this.MetamorphosesIntoOnDeath = GameEntityType.PlayerBonesGameNotYetPaused;
				this.OnlyMetamorphOnDeathIfControlledByPlayer = true;
				Profile.IsCharacterForCollisions = true;
				Profile.IsCharacterOrMonsterForCollisions = true;
				Profile.AttackStance = AttackStance.IAmOnThePlayerTeam;
				break;
			case GameEntityType.PlayerJustCreatedAccountIntermediateState:
				this.HasEmptyMainImage = true;
				this.ShouldAlwaysBeInvincible = true;
				this.CanBeTargetedByMonsters = false;
				this.MaximumMovementRate = 0f;
				this.CanBeSeededOnSurface = false;
				this.CanBeSeededInUndergrounds = false;
				this.CanBeSeededInInteriors = false;
				Profile.IsCharacterForCollisions = true;
				Profile.AttackStance = AttackStance.IAmOnThePlayerTeam;
				break;
			case GameEntityType.PlayerGhost:
				this.canFly = true;
				this.ShouldAlwaysBeInvincible = true;
				this.CanBeTargetedByMonsters = false;
				this.IsImmuneToAcidWater = true;
				this.IsImmuneToLava = true;
				this.IsImmuneToFallingDamage = true;
				this.IsImmuneToWindstorms = true;
				this.IsImmuneToGravity = true;
				Profile.AttackStance = AttackStance.LovesEveryone;
				break;
			case GameEntityType.PlayerBonesGameNotYetPaused:
			case GameEntityType.PlayerItemBag:
			case GameEntityType.PlayerItemBagB:
			case GameEntityType.PlayerItemBagC:
			case GameEntityType.ItemDroppedOnDeath:
			case GameEntityType.CatchupEnchantContainer:
			case GameEntityType.RareEnchantContainer:
			case GameEntityType.ExperiencePointsContainer:
			case GameEntityType.UnlimitedItemCoffer:
			case GameEntityType.ItemPickupWithBlacklist:
			case GameEntityType.ItemPickupThatDoesNotUseWhitelistOrBlacklist:
			case GameEntityType.ItemAttractiveDroppedOnDeath:
			case GameEntityType.MinorHealingAttractiveDrop:
				this.MaximumMovementRate = 0f;
				this.ShouldAlwaysBeInvincible = true;
				this.CanBeTargetedByMonsters = false;
				this.CanFlipImageBasedOnFacing = false;
				this.DrawsItemIconIfContainsOnlyOne = TypeData.Type != GameEntityType.PlayerBonesGameNotYetPaused;
				this.ShouldUseWhitelistedPlayerAccountIDsForPickup = TypeData.Type == GameEntityType.ItemDroppedOnDeath;
				this.ShouldUseBlacklistedPlayerAccountIDsForPickup = TypeData.Type == GameEntityType.ItemPickupWithBlacklist;
				TypeData.IsDeadPlayer = TypeData.Type == GameEntityType.PlayerBonesGameNotYetPaused;
				this.InventoryCanNeverBeReduced = TypeData.Type == GameEntityType.UnlimitedItemCoffer;
				// Attractive drops home in on the player that should take them.
				if ( typeName.Contains( "Attractive" ) )
				{
					this.canFly = true;
					this.MaximumMovementRate = 400f;
					this.BehaviorPatterns = new List<BehaviorPattern> { BehaviorPattern.CreateAITypeOnly( MonsterAIType.PursuingOrStationaryNonAttacker ) };
				}
				this.IsImmuneToAcidWater = true;
				this.IsImmuneToLava = true;
				this.IsImmuneToFallingDamage = true;
				this.FloatsInWater = true;
				this.CanBeSeededOnSurface = false;
				this.CanBeSeededInUndergrounds = false;
				this.CanBeSeededInInteriors = false;
				this.MultiplayerModelType = EntityMultiplayerModelType.MustBeSpawnedOnServerSimmedOnEachClient;
				Profile.IsImmuneToCharactersAndMonstersForCollisions = true;
				Profile.IsImmuneToSpellActorsForCollisions = true;
				Profile.AttackStance = AttackStance.LovesEveryone;
				break;
			case GameEntityType.MessageTombstone:
			case GameEntityType.MessageSignpost:
			case GameEntityType.BlueSapphireNeutralIlariStone:
			case GameEntityType.GreenJadeNeutralIlariStone:
			case GameEntityType.PurpleDispersiaNeutralIlariStone:
			case GameEntityType.RedRubyNeutralIlariStone:
			case GameEntityType.WhiteOpalNeutralIlariStone:
			case GameEntityType.YellowCitrineNeutralIlariStone:
				if ( typeName.EndsWith( "NeutralIlariStone" ) )
					this.AvailableDialogueTypes = new DialogueType[] { DialogueType.NeutralIlariStone };
				if ( Game.Instance != null )
					this.PortraitImages = new GameImage[] { Game.Instance.LoadImage( "Portraits/" + TypeData.StringToLoadTypeName, 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false ) };
				this.MaximumMovementRate = 0f;
				this.ShouldAlwaysBeInvincible = true;
				this.CanBeTargetedByMonsters = false;
				this.CanFlipImageBasedOnFacing = false;
				this.CanBeSeededOnSurface = false;
				this.CanBeSeededInUndergrounds = false;
				this.CanBeSeededInInteriors = false;
				Profile.IsImmuneToCharactersAndMonstersForCollisions = true;
				Profile.AttackStance = AttackStance.LovesEveryone;
				break;
			case GameEntityType.BlueSapphireGuardianStone:
			case GameEntityType.GreenJadeGuardianStone:
			case GameEntityType.PurpleDispersiaGuardianStone:
			case GameEntityType.RedRubyGuardianStone:
				this.IsGuardianStone = true;
				this.MaximumMovementRate = 0f;
				this.ShouldAlwaysBeInvincible = true;
				this.CanBeTargetedByMonsters = false;
				this.CanFlipImageBasedOnFacing = false;
				this.RevealsTheMinimap = true;
				this.IsImmuneToAcidWater = true;
				this.IsImmuneToLava = true;
				this.IsImmuneToFallingDamage = true;
				this.IsImmuneToWindstorms = true;
				Profile.IsImmobileObjectForCollisions = true;
				Profile.AttackStance = AttackStance.IAmOnThePlayerTeam;
				break;
			case GameEntityType.MoonLamp:
			case GameEntityType.BallOfLight:
				this.canFly = TypeData.Type == GameEntityType.BallOfLight;
				this.MaximumMovementRate = TypeData.Type == GameEntityType.BallOfLight ? 200f : 0f;
				this.ShouldAlwaysBeInvincible = true;
				this.CanBeTargetedByMonsters = false;
				this.IsImmuneToWindstorms = true;
				Profile.AttackStance = AttackStance.LovesEveryone;
				break;
			// What the platform and crate keys put down: it stays where it is put, a platform
			// even in the air.
			case GameEntityType.WoodPlatform:
			case GameEntityType.PlayerCrate:
				this.canFly = TypeData.Type == GameEntityType.WoodPlatform;
				this.MaximumMovementRate = 0f;
				this.CanBeTargetedByMonsters = false;
				this.CanFlipImageBasedOnFacing = false;
				this.IsImmuneToWindstorms = true;
				Profile.IsImmobileObjectForCollisions = true;
				Profile.AttackStance = AttackStance.LovesEveryone;
				break;
			// What the command flare and the douse spell put down: it stays where it is put, on
			// the player team. The douse keeps the nests within 300 of it from spawning, the
			// distance from a player that Chunk.SeedMonsterNestsInChunk and SpawnMonstersWithBudget
			// give for nests and their spawns.
			case GameEntityType.BattlefieldCommandFlare:
			case GameEntityType.DouseMonsterNest:
				this.MaximumMovementRate = 0f;
				this.CanBeTargetedByMonsters = false;
				this.CanFlipImageBasedOnFacing = false;
				this.CanBeSeededOnSurface = false;
				this.CanBeSeededInUndergrounds = false;
				this.CanBeSeededInInteriors = false;
				if ( TypeData.Type == GameEntityType.DouseMonsterNest )
					TypeData.SuppressesMonsterSpawnersAtRange = 300;
				Profile.IsImmobileObjectForCollisions = true;
				Profile.AttackStance = AttackStance.IAmOnThePlayerTeam;
				break;
			// A player's character in its suit or bat form: a full NPC with its portrait as the
			// character is (an NPC that put on its suit is still talked to, rescued and listed, and
			// in a suit behaves as the NPCs do), never seeded, on the player team, turning into its
			// bones on death as the character does.
			case GameEntityType.SnowsuitFemale:
			case GameEntityType.SnowsuitMale:
			case GameEntityType.HeatsuitFemale:
			case GameEntityType.HeatsuitMale:
			case GameEntityType.HeatsuitAdvancedFemale:
			case GameEntityType.HeatsuitAdvancedMale:
			case GameEntityType.PlayerBat:
				this.canBeFullNPC = true;
				this.IsFemale = typeName.EndsWith( "Female" );
				if ( Game.Instance != null )
					this.PortraitImages = new GameImage[] { Game.Instance.LoadImage( "Portraits/" + TypeData.StringToLoadTypeName, 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false ) };
				this.IsStandardSizeHuman = TypeData.Type != GameEntityType.PlayerBat;
				this.canFly = TypeData.Type == GameEntityType.PlayerBat;
				this.UsesJumpStance = true;
				this.UsesFallStance = true;
				if ( typeName.StartsWith( "Snowsuit" ) )
					this.ColdResistance = 100;
				if ( typeName.StartsWith( "Heatsuit" ) )
					this.HeatResistance = 100;
				if ( TypeData.Type != GameEntityType.PlayerBat )
					this.BehaviorPatterns = new List<BehaviorPattern> { BehaviorPattern.CreateAITypeOnly( MonsterAIType.NPCGeneral ) };
				this.CanBeSeededOnSurface = false;
				this.CanBeSeededInUndergrounds = false;
				this.CanBeSeededInInteriors = false;
				this.MultiplayerModelType = EntityMultiplayerModelType.MustBeSpawnedOnServerAIOnServerCollidedOnEachClientAndOnServer;
				this.MetamorphosesIntoOnDeath = GameEntityType.PlayerBonesGameNotYetPaused;
				this.OnlyMetamorphOnDeathIfControlledByPlayer = true;
				Profile.IsCharacterForCollisions = true;
				Profile.IsCharacterOrMonsterForCollisions = true;
				Profile.AttackStance = AttackStance.IAmOnThePlayerTeam;
				break;
			case GameEntityType.SummonedDireButterfly:
				this.canFly = true;
				this.MonsterAllyType = MonsterAllyType.Summon;
				this.MaximumMovementRate = 500f;
				this.StartingTimeToLive = 30f;
					this.CanBeSeededOnSurface = false;
				this.CanBeSeededInUndergrounds = false;
				this.CanBeSeededInInteriors = false;
				this.MultiplayerModelType = EntityMultiplayerModelType.MustBeSpawnedOnClientSimmedOnEachClient;
				this.BehaviorPatterns = new List<BehaviorPattern> {
					BehaviorPattern.CreateMelee( MonsterAIType.PursuingClosestHostileOnly, AbilityType.ButterflyMeleeAttack, 1f ).SetPursuitRange( 800, 1600 ) };
				Profile.IsCharacterOrMonsterForCollisions = true;
				Profile.AttackStance = AttackStance.IAmOnThePlayerTeam;
				break;
			case GameEntityType.InsanityBurstCanister:
				this.canFly = true;
				this.MovementAcceleration = 1000000f;
				this.StartingTimeToLive = 2f;
				this.ExplodesOnCollision = true;
				this.ExplosionHalfRadius = 128;
				this.CanBeTargetedByMonsters = false;
				this.CanBeSeededOnSurface = false;
				this.CanBeSeededInUndergrounds = false;
				this.CanBeSeededInInteriors = false;
				this.MultiplayerModelType = EntityMultiplayerModelType.MustBeSpawnedOnClientSimmedOnEachClient;
				Profile.AttackStance = AttackStance.IAmOnThePlayerTeam;
				break;
			case GameEntityType.NeutralSkelebot:
			case GameEntityType.NeutralDraconite:
			case GameEntityType.NeutralDraconiteGhost:
				this.MonsterScale = MonsterScale.Normal;
				this.NonPlayableNPCType = NonPlayableNPCType.WordlessAlly;
				this.canFly = TypeData.Type == GameEntityType.NeutralDraconiteGhost;
				this.IsVengefulGhost = TypeData.Type == GameEntityType.NeutralDraconiteGhost;
				if ( TypeData.Type == GameEntityType.NeutralDraconite )
					this.VengefulGhostTypeOnDeath = GameEntityType.NeutralDraconiteGhost;
				this.BehaviorPatterns = new List<BehaviorPattern> { BehaviorPattern.CreateAITypeOnly( MonsterAIType.NPCGeneral ) };
				Profile.IsCharacterOrMonsterForCollisions = true;
				Profile.AttackStance = AttackStance.LovesEveryone;
				break;
			case GameEntityType.MonsterNest:
			case GameEntityType.MonsterNest2:
			case GameEntityType.UnderwaterMonsterNest:
			case GameEntityType.MonsterNestBird:
			case GameEntityType.InvincibleMonsterNest:
				this.MonsterSpawnerType = MonsterSpawnerType.StandardForChunk;
				this.MaximumMovementRate = 0f;
				this.CanFlipImageBasedOnFacing = false;
				// Nests fall to attacks: a boss or Draconite Dunk room is won once every hostile,
				// nests included, is gone.
				TypeData.CanBeDestroyed = true;
				Profile.IsImmobileObjectForCollisions = true;
				Profile.AttackStance = AttackStance.IAmOnTheMonsterTeam;
				break;
			// A battleground's bases and towers stand where the generator puts them (giving each
			// tower an element through its character data) and fall to attacks; the ally ones are
			// on the player team.
			case GameEntityType.EnemyMissionBase:
			case GameEntityType.AllyMissionBase:
			case GameEntityType.AllyMissionTower:
			case GameEntityType.EnemyMissionTower_RedFire:
			case GameEntityType.EnemyMissionTower_GreenEarth:
			case GameEntityType.EnemyMissionTower_BlueWater:
			case GameEntityType.EnemyMissionTower_YellowAir:
			case GameEntityType.EnemyMissionTower_WhiteLight:
			case GameEntityType.EnemyMissionTower_PurpleEntropy:
				this.MonsterScale = MonsterScale.Normal;
				this.MaximumMovementRate = 0f;
				this.CanFlipImageBasedOnFacing = false;
				Profile.IsCharacterOrMonsterForCollisions = true;
				Profile.AttackStance = typeName.StartsWith( "Ally" ) ? AttackStance.IAmOnThePlayerTeam : AttackStance.IAmOnTheMonsterTeam;
				break;
			case GameEntityType.BearTrap:
				this.MonsterScale = MonsterScale.Minor;
				this.MaximumMovementRate = 0f;
				this.CanFlipImageBasedOnFacing = false;
				this.PopulationBudgetCost = 1;
				Profile.IsCharacterOrMonsterForCollisions = true;
				Profile.AttackStance = AttackStance.IAmOnTheMonsterTeam;
				break;
			default:
				// The remaining actors (Skelebot, SkelebotSniper, Esper, the bats, DesertBurrower,
				// Octopus, ClingingFetor) are chunk monsters.
				this.MonsterScale = MonsterScale.Normal;
				this.MissionAvailability_Anachronism = true;
				this.MissionAvailability_SupplyDepot = true;
				this.PopulationBudgetCost = 1000;
				TypeData.InherentMaxStamina = 80;
				TypeData.AddStandardMonsterDeathDropTypes();
				this.IsOverlordOnly = typeName.EndsWith( "Overlord" );
				this.IsAtLeastMiniboss = this.IsOverlordOnly || typeName.Contains( "Giant" ) || TypeData.Type == GameEntityType.CrippledDragon;
				this.IsStoppedFromMovingByActionStances = true;
				this.UsesJumpStance = true;
				this.canFly = typeName.EndsWith( "Bat" ) || TypeData.Type == GameEntityType.Octopus;
				if ( TypeData.Type == GameEntityType.FireBat )
					this.HeatResistance = 100;
				if ( TypeData.Type == GameEntityType.IceBat )
					this.ColdResistance = 100;
				if ( TypeData.Type == GameEntityType.Octopus )
					this.FloatsInWater = true;
				if ( typeName.StartsWith( "AntiAirRoboticTower" ) )
					this.MaximumMovementRate = 0f;
				// A type with a melee attack of its own name ("BatMeleeAttack") uses it.
				AbilityType melee;
				if ( !Enum.TryParse( typeName + "MeleeAttack", out melee ) )
					melee = AbilityType.DefaultMonsterMeleeAttack;
				this.BehaviorPatterns = new List<BehaviorPattern> {
					BehaviorPattern.CreateMelee( this.canFly ? MonsterAIType.PathingFlying : MonsterAIType.Pursuing, melee, 1f ).SetPursuitRange( 800, 1600 ) };
				Profile.IsCharacterOrMonsterForCollisions = true;
				Profile.AttackStance = AttackStance.IAmOnTheMonsterTeam;
				break;
		}
	}
	#endregion

	/// <summary>
	/// The frames of one actor type per stance, loaded lazily from
	/// "Actors/{type}/{stance}_{frame}". A stance without frames of its own shows the standing
	/// frames; Counter cycles 0..MaxFrame for every stance.
	/// </summary>
	public class ActorImageSet
	{
		public const int FRAMES_PER_STANCE = 4;
		public const int FRAME_SIZE = 256;

		public float AnimationSpeed = 8f;
		public int MaxFrame = FRAMES_PER_STANCE - 1;
		public bool CountsUpAndDown = false;
		public ShaderType Shader = ShaderType.Normal;

		private readonly GameImage[][] framesByStance = new GameImage[(int)ActorImageStance.Length][];

		public ActorImageSet( string TypeLoadName, bool IsEmpty )
		{
			if ( IsEmpty || Game.Instance == null )
				return;
			for ( int stance = 0; stance < (int)ActorImageStance.Length; stance++ )
			{
				GameImage[] frames = new GameImage[FRAMES_PER_STANCE];
				for ( int frame = 0; frame < FRAMES_PER_STANCE; frame++ )
					frames[frame] = Game.Instance.LoadImage( "Actors/" + TypeLoadName + "/" + (ActorImageStance)stance + "_" + frame,
						FRAME_SIZE, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
				this.framesByStance[stance] = frames;
			}
		}

		/// <summary>
		/// Null when the type has no images; the frame index wraps.
		/// </summary>
		public IGameImage GetActorMainImage( ActorImageStance Stance, int FrameIndex )
		{
			int stanceIndex = (int)Stance;
			GameImage[] frames = stanceIndex >= 0 && stanceIndex < this.framesByStance.Length ? this.framesByStance[stanceIndex] : null;
			if ( frames == null || frames.Length == 0 )
				frames = this.framesByStance[(int)ActorImageStance.Standing];
			if ( frames == null || frames.Length == 0 )
				return null;
			if ( FrameIndex < 0 )
				FrameIndex = 0;
			return frames[FrameIndex % frames.Length];
		}

		public void PreloadAllImages()
		{
			for ( int i = 0; i < this.framesByStance.Length; i++ )
			{
				if ( this.framesByStance[i] == null )
					continue;
				for ( int j = 0; j < this.framesByStance[i].Length; j++ )
					this.framesByStance[i][j].CheckIfNeedsToLoad();
			}
		}

		public void UnloadAllImages()
		{
			for ( int i = 0; i < this.framesByStance.Length; i++ )
			{
				if ( this.framesByStance[i] == null )
					continue;
				for ( int j = 0; j < this.framesByStance[i].Length; j++ )
					this.framesByStance[i][j].UnloadTexture();
			}
		}
	}
}
