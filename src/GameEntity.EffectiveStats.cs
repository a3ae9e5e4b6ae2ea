/*
 * Gathers a character's per-frame presentation and derived-stat logic: HUD bars and a nameplate
 * drawn above the entity, image preloading, a viewport test for whether its sounds are heard, and
 * a colour-tagged stat summary for tooltips. Settlement stockpile access always goes entity →
 * region → super region → continent → settlement through GetContinentIAmOnEvenIfNotInChunk, then
 * to the associated player account. Equipping goes through RemoveItemInSlot before placing the new
 * item, and item bonuses are applied or withdrawn via UpdateBonusStats. Most movement and combat
 * getters share one pattern: a base value plus base × (percent total from ongoing conditions /
 * 100), with some modifiers clamped.
 */
using System;
using System.Collections.Generic;
using Lidgren.Network;
using UnityEngine;

public partial class GameEntity
{
	/// <summary>
	/// Draws up to three stacked 50x6 bars above the entity the local player controls: mana lowest,
	/// stamina 10 units higher, water shield 10 above that. Nothing is drawn on a multiplayer
	/// server, during game start, or for any entity the local player does not control.
	/// </summary>
	public void RenderLocalPlayerHealthAndManaBar( UnityRenderer R, DrawLayer Layer )
	{
		if( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer ||
		    Game.Instance.RunStatus == RunStatus.GameStart ||
		    Game.Instance.LocalPlayerAccount == null ||
		    Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != this )
			return;

		ZenmevelPoint Location = this.CurrentLocation;
		PercentageBarSize PBSize = PercentageBarSize.s50_6;
		int PBWidth = 50;
		int PBHeight = 6;
		// Centres the bar on the entity: the left edge sits half the width (25) left of X. For
		// example, X=400 gives PBX=375.
		int PBX = CurrentLocation.X - ( PBWidth >> 1 );
		// Places the bar above the collision box. Subtracting moves it up, as the later PBY -= 10
		// steps do. For example, Y=600 with a collision height of 40 gives 600-40-8-6 = 546.
		int PBY = Location.Y - this.GetEffectiveCollisionWithActorHeight() - 8 - PBHeight;
		
		// The casts keep integer mana from truncating the ratio. Clamping to 0..1 keeps an
		// overflowing or negative mana value inside the bar.
		float Percent = (float) CurrentMana / (float) this.GetEffectiveMaxMana();
		if( Percent < 0f )
			Percent = 0f;
		if( Percent > 1f )
			Percent = 1f;

		// A full bar is not drawn, so the mana bar only shows while mana is below its effective
		// max.
		if( Percent < 1f )
		{
			Color Outer = ColorMath.MagicGreenOuter;
			Color Inner = ColorMath.MagicGreenInner;
			// Colour bands: below 0.33 is red, 0.33 up to 0.66 is yellow, and anything else stays
			// green. For example, 0.5 is yellow and 0.7 is green.
			if( Percent < 0.33f )
			{
				Outer = ColorMath.MagicRedNormalOuter;
				Inner = ColorMath.MagicRedNormalInner;
			}
			else if( Percent < 0.66f )
			{
				Outer = ColorMath.MagicYellowOuter;
				Inner = ColorMath.MagicYellowInner;
			}

			ChunkNonGUIHUD.RenderPercentageBar( PBX, PBY, PBSize, Percent, R, Outer, Inner,
			                                    -1, DrawIn.GameUnits, Layer );
		}
		
		// Moves up 10 units for the next bar; with a bar height of 6 this leaves a 4-unit gap.
		PBY -= 10;

		// Stamina is the value that WriteStatisticsToBuffer labels as current health, so this is
		// the health bar.
		Percent = this.CurrentStamina / this.GetEffectiveMaxStamina( HealthMaxType.Normal );
		if( Percent < 0f )
			Percent = 0f;
		if( Percent > 1f )
			Percent = 1f;

		if( Percent < 1f )
		{
			Color Outer = ColorMath.HealthGreenOuter;
			Color Inner = ColorMath.HealthGreenInner;
			// Black wins over the red and yellow bands when stamina is at or below zero or the
			// entity type cannot be destroyed.
			if( Percent <= 0f || !this.TypeData.CanBeDestroyed )
			{
				Outer = ColorMath.HealthBlackOuter;
				Inner = ColorMath.HealthBlackInner;
			}
			else if( Percent < 0.33f )
			{
				Outer = ColorMath.HealthRedNormalOuter;
				Inner = ColorMath.HealthRedNormalInner;
			}
			else if( Percent < 0.66f )
			{
				Outer = ColorMath.HealthYellowOuter;
				Inner = ColorMath.HealthYellowInner;
			}

			ChunkNonGUIHUD.RenderPercentageBar( PBX, PBY, PBSize, Percent, R, Outer, Inner,
			                                    -1, DrawIn.GameUnits, Layer );
		}
		
		PBY -= 10;

		// Only player characters get the water shield row. Unlike the other two bars, it is drawn
		// even when full.
		if( this.PlayerCharacterInstanceSubData != null )
		{
			OngoingCondition OC = this.GetOngoingConditionOfTypeForStackingOrNull( OngoingConditionType.WaterShield );
			if( OC != null )
			{
				// Remaining over original power. For example, 30 of 120 gives 0.25, which falls in
				// the red band.
				Percent = (float) OC.CurrentPower / (float) OC.OriginalPower;
				if( Percent < 0f )
					Percent = 0f;
				if( Percent > 1f )
					Percent = 1f;

				Color Outer = ColorMath.HealthGreenOuter;
				Color Inner = ColorMath.HealthGreenInner;
				if( Percent <= 0f || !this.TypeData.CanBeDestroyed )
				{
					Outer = ColorMath.HealthBlackOuter;
					Inner = ColorMath.HealthBlackInner;
				}
				else if( Percent < 0.33f )
				{
					Outer = ColorMath.HealthRedNormalOuter;
					Inner = ColorMath.HealthRedNormalInner;
				}
				else if( Percent < 0.66f )
				{
					Outer = ColorMath.HealthYellowOuter;
					Inner = ColorMath.HealthYellowInner;
				}

				ChunkNonGUIHUD.RenderPercentageBar( PBX, PBY, PBSize, Percent, R, Inner, Outer,
				                                    -1, DrawIn.GameUnits, Layer );
			}
		}
	}

	/// <summary>
	/// Draws the associated account's display name centred above the entity at font size 11, using
	/// the same vertical offset formula as the HUD bars. Entities without player data or without an
	/// account get no plate.
	/// </summary>
	public void RenderNamePlate( UnityRenderer R )
	{
		if( this.PlayerCharacterInstanceSubData == null )
			return;

		PlayerAccount Account = this.GetAssociatedPlayerAccount();
		if( Account == null )
			return;

		string Text = Account.GetNameForShowingToOtherPlayers();
		// The measured width centres the text: PBX = X - width/2. The measured height lifts it
		// clear of the collision box.
		ZenmevelSize Size = R.MeasureSpriteText( Text, BitmapFontType.SommetBlackOutline, 11f );
		int PBX = CurrentLocation.X - ( Size.Width >> 1 );
		int PBY = CurrentLocation.Y - GetEffectiveCollisionWithActorHeight() - 8 - Size.Height;
		R.DrawSpriteText( Account.GetNameForShowingToOtherPlayers(), PBX, PBY, 11f, ColorMath.White,
		                  BitmapFontType.SommetBlackOutline, DrawIn.GameUnits,
		                  DrawLayer.PreGUI_IngameHealthBars );
	}

	/// <summary>
	/// Warms image loading for everything this entity may draw: its type, each ongoing condition's
	/// type, every item in every inventory row list, and door icons when it is a static object
	/// linked to a dungeon node. A multiplayer server skips all of it.
	/// </summary>
	public void PreloadAllImages()
	{
		if( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
			return;

		this.TypeData.PreloadAllImages();
		int i;

		if( this.OngoingConditions != null )
			for( i = 0; i < this.OngoingConditions.Count; i++ )
				this.OngoingConditions[i].TypeData.PreloadAllImages();

		if( Inventory != null )
		{
			List<InventorySlot[]> Rows;
			InventorySlot[] Row;
			InventoryItem Item;
			// The inventory holds NUMBER_OF_SLOT_ROW_LISTS lists, each a list of slot rows. Slots
			// whose Item is null are skipped.
			for( int RowIndex = 0; RowIndex < Inventory.NUMBER_OF_SLOT_ROW_LISTS; RowIndex++ )
			{
				Rows = this.Inventory.GetRowListByIndex( RowIndex );
				for( int j = 0; j < Rows.Count; j++ )
				{
					Row = Rows[j];
					for( i = 0; i < Row.Length; i++ )
					{
						Item = Row[i].Item;
						if( Item != null )
							Item.PreloadAllImages();
					}
				}
			}
		}

		if( this.TypeData.StaticObjectSubData != null )
		{
			// Only the node behind this door matters; the icons for that node's type are loaded if
			// they are not yet.
			DungeonNode DN = this.GetLinkedDungeonNodeBehindDoorNonSim( 0, false );
			if( DN != null )
			{
				DungeonNodeTypeData Node = DungeonNodeTypeData.Lookup[(int) DN.NodeType];
				if( Node.DoorIcon != null )
					Node.DoorIcon.CheckIfNeedsToLoad();
				if( Node.DoorIconIfParentNode != null )
					Node.DoorIconIfParentNode.CheckIfNeedsToLoad();
			}
		}
	}

	/// <summary>
	/// Decides whether this entity's sounds should play for the local player. The entity the player
	/// controls always plays. Any other entity must share the controlled entity's chunk and may
	/// then face a viewport test chosen by the two flags, the onscreen test winning when both are
	/// set.
	/// </summary>
	public bool GetShouldPlaySounds( bool MustBeOnscreenToPlay, bool MustBeNearScreenIfNotOnscreen )
	{
		if( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer ||
		    Game.Instance.RunStatus == RunStatus.GameStart ||
		    Game.Instance.LocalPlayerAccount == null )
			return false;

		GameEntity LocalPlayerCharacter = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
		if( LocalPlayerCharacter == this )
			return true;

		if( LocalPlayerCharacter == null )
			return false;

		// While the controlled entity is in no chunk (the world map), no other entity plays sound.
		if( LocalPlayerCharacter.CurrentChunk == null )
		{
			if( LocalPlayerCharacter == this )
				return true; //full volume no matter what
			else
				return false;
		}

		// Entities in a different chunk are silent regardless of distance.
		if( LocalPlayerCharacter.CurrentChunk != this.CurrentChunk )
			return false;

		//If we're in render mode, we don't want to play ANY sounds if we're totally offscreen
		if( MustBeOnscreenToPlay )
		{
			// The horizontal test widens the entity by its collision half-width, so a partly
			// visible entity still counts. For example, with viewport X 1000, an entity at X 990
			// with half-width 20 reaches 1010 and passes.
			if( this.CurrentLocation.X + this.TypeData.BaseCollisionWithActorHalfWidth <
			    Game.Instance.ViewportX )
				return false;
			if( this.CurrentLocation.X - this.TypeData.BaseCollisionWithActorHalfWidth >
			    ( Game.Instance.ViewportX + Game.Instance.ViewportBaseWidth ) )
				return false;
			// Y is treated as the bottom of the entity and Y minus the collision height as its
			// top. An entity whose bottom is above the viewport top is rejected.
			if( this.CurrentLocation.Y < Game.Instance.ViewportY )
				return false;
			if( this.CurrentLocation.Y - this.TypeData.BaseCollisionWithActorHeight >
			    ( Game.Instance.ViewportY + Game.Instance.ViewportBaseHeight ) )
				return false;
		}
		else if( MustBeNearScreenIfNotOnscreen )
		{
			//end condition: not SPECIFICALLY onscreen, but hey....well not too low quality, either
			if( this.CurrentLocation.X < Game.Instance.ViewportCenterX - Game.Instance.ViewportBaseWidth )
				return false;
			// The near-screen box extends one full viewport width and height from the viewport
			// centre in each direction, twice the viewport per axis. For example, with width 800
			// and centre X 1400, X from 600 to 2200 passes.
			if( this.CurrentLocation.X > Game.Instance.ViewportCenterX + Game.Instance.ViewportBaseWidth )
				return false;
			if( this.CurrentLocation.Y < Game.Instance.ViewportCenterY - Game.Instance.ViewportBaseHeight )
				return false;
			if( this.CurrentLocation.Y > Game.Instance.ViewportCenterY + Game.Instance.ViewportBaseHeight )
				return false;
		}

		// With neither flag set, every entity in the same chunk plays.
		return true;
	}

	/// <summary>
	/// Chooses the tooltip variant. The only difference in this code is that ForRescuableNPCTooltip
	/// leaves out the guardian skill-level text.
	/// </summary>
	public enum StatisticsOutputMode
	{
		Normal,
		ForRescuableNPCTooltip
	}

	/// <summary>
	/// Appends a stat summary marked up with "[#rrggbb]" colour tags. It writes the name, health,
	/// continent shielding, attack, mana and upgrades, then either guardian-profession details
	/// (NPCs with a profession) or enchant progress, and ends with minor actor traits. Entities
	/// without character data write nothing.
	/// </summary>
	public void WriteStatisticsToBuffer( ZenmevelCharacterDoubleBuffer Buffer,
	                                     GameEntity.StatisticsOutputMode OutputMode,
	                                     bool IncludeNewlineAtStart )
	{
		if( this.CharacterInstanceSubData == null )
			return;

		if( IncludeNewlineAtStart )
			Buffer.Add( '\n' );

		//color it for the living
		Buffer.Add( "[#fffc26]" ).Add( GetEffectiveEntityName() );
		Buffer.Add( '\n' );

		// The maximum is appended only when below it, e.g. "12.5 / 40". At full health just the
		// current value is shown.
		float CurrentStamina = this.CurrentStamina;
		float MaxStamina = this.GetEffectiveMaxStamina( HealthMaxType.Normal );

		Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "CharacterStats_CurrentHealth" ) )
			.Add( ": [#ffffff]" ).Add( CurrentStamina.ToString( "#,##0.#" ) );
		if( CurrentStamina < MaxStamina )
			Buffer.Add( " / " ).Add( MaxStamina.ToString( "#,##0" ) );

		//Defense
		if( this.TypeData.ActorSubData != null )
		{
			Continent Continent = this.GetContinentIAmOnEvenIfNotInChunk();
			// Falls back to tier 1 when the entity is on no continent.
			int CurrentContinentTier = Continent == null ? 1 : Continent.GetCurrentContinentTier();
			// Converts the incoming damage modifier into a shielding percentage. For example, 0.75
			// gives 25%. The line is shown only above 10, so a modifier of 0.9 or more is hidden.
			float ExtraEHP = 100 - Configuration.GetCharacterIncomingDamageModifierForTier(
				                 CurrentContinentTier,
				                 World.Instance.CombatDifficulty ) * 100;
			if( ExtraEHP > 10 )
				Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "CharacterStats_ContinentShielding" ) )
					.Add( ": [#ffffff]" ).Add( ExtraEHP.ToString( "#,##0.##" ) ).Add( "%" );
		}

		//Attack
		Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "CharacterStats_Attack" ) )
			.Add( ": [#ffffff]" ).Add( ( this.GetEffectiveAttackStrengthPercentage( 0 ) * 100f ).ToString( "0" ) )
			.Add( "%" );

		//Magic Supply
		Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "CharacterStats_Mana" ) )
			.Add( ": [#ffffff]" ).Add( CurrentMana ).Add( '/' ).Add( GetEffectiveMaxMana() );

		//Upgrades
		Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "CharacterStats_RemainingUpgrades" ) )
			.Add( ": [#ffffff]" ).Add( CharacterInstanceSubData.GetRemainingUpgrades() ).Add( "/" ).Add( 10 );

		// Looks up the NPC descriptor by primary key. Only an entity with a descriptor and a
		// profession other than None takes the guardian branch; everything else takes the enchant
		// branch.
		NPCStateDescriptor NPC = World.Instance.FindDescriptorForNPC( this.PrimaryKeyID );
		if( NPC != null && NPC.GuardianPowerProfessionType != GuardianPowerProfessionType.None )
		{
			int Tier = NPC.GetGuardianPowerProfessionTier( this );
			GuardianPowerProfessionTypeData GPPTD =
				GuardianPowerProfessionTypeData.Lookup[(int) NPC.GuardianPowerProfessionType];
			Buffer.Add( '\n' );
			Buffer.Add( "\n[#999999]" )
				.Add( Language.Current.GetValue( "CharacterStats_GuardianPowerProfession" ) )
				.Add( ": [#ffffff]" ).Add( GPPTD.PerformerAdjective );
			// Only Normal mode appends "(skill level N)"; the rescuable-NPC tooltip shows just the
			// profession adjective.
			switch( OutputMode )
			{
				case GameEntity.StatisticsOutputMode.Normal:
					Buffer.Add( " (" ).Add( Language.Current.GetValue( "CharacterStats_GuardianPowerProfessionSkillLevel" ) )
						.Add( ' ' ).Add( Tier ).Add( ')' );
					break;
			}

			// The tier checks cascade. Tier 1 lists the fixed residential tower for level 2 and
			// the profession's tier-3 building. Tier 2 lists only the tier-3 building. Tier 3 or
			// higher lists neither.
			if( Tier <= 1 )
			{
				CityStructureTypeData CSTD = CityStructureTypeData.Lookup[(int) CityStructureType.ResidentialAndStorageTower];
				Buffer.Add( "\n[#999999]" )
					.Add( Language.Current.GetValue( "CharacterStats_BuildingNeededForSkillLevel2" ) );
				Buffer.Add( ": [#ffffff]" ).Add( CSTD.Name );
			}

			if( Tier <= 2 )
			{
				CityStructureTypeData CSTD = CityStructureTypeData.Lookup[(int) GPPTD.BuildingRequiredForTier3];
				Buffer.Add( "\n[#999999]" )
					.Add( Language.Current.GetValue( "CharacterStats_BuildingNeededForSkillLevel3" ) );
				Buffer.Add( ": [#ffffff]" ).Add( CSTD.Name );
			}

			// Buildings for levels 4 and 5 are shown only once Skill4And5GuardianPowerScrolls is
			// unlocked. The second building is listed only if there is a first one.
			if( NPC.FirstDesiredBuildingTypeForProfessionHighTiers != CityStructureType.None &&
			    GameMechanicTypeData.Lookup[(int) GameMechanicType.Skill4And5GuardianPowerScrolls].IsUnlockedCalculated )
			{
				CityStructureTypeData CSTD =
					CityStructureTypeData.Lookup[(int) NPC.FirstDesiredBuildingTypeForProfessionHighTiers];
				Buffer.Add( "\n[#999999]" )
					.Add( Language.Current.GetValue( "CharacterStats_BuildingNeededForSkillLevel4Or5" ) );
				Buffer.Add( ": [#ffffff]" ).Add( CSTD.Name );
				if( NPC.SecondDesiredBuildingTypeForProfessionHighTiers != CityStructureType.None )
				{
					CSTD = CityStructureTypeData.Lookup[(int) NPC
						.SecondDesiredBuildingTypeForProfessionHighTiers];
					Buffer.Add( "\n[#999999]" )
						.Add( Language.Current.GetValue( "CharacterStats_BuildingNeededForSkillLevel4Or5" ) );
					Buffer.Add( ": [#ffffff]" ).Add( CSTD.Name );
				}
			}

			// Both branches end with the minor traits, preceded by an extra blank line.
			WriteMinorActorStatisticsToBuffer( Buffer, OutputMode, true );
		}
		else
		{
			PlayerAccount Account = this.GetAssociatedPlayerAccount();
			if( Account != null )
			{
				// The value is printed directly before a percent sign with one decimal. For
				// example, 42.37 prints as 42.4%, in light yellow, followed by a reset to white.
				float percent = Account.GetPercentProgressTowardsNextEnchant();
				Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "CharacterStats_EnchantProgress" ) )
					.Add( ": " ).Add( ColorMath.LightYellowString ).Add( percent.ToString( "0.#" ) ).Add( '%' )
					.Add( ColorMath.WhiteString );
			}

			WriteMinorActorStatisticsToBuffer( Buffer, OutputMode, true );
		}
	}

	/// <summary>
	/// Applies only to actors. Writes cold and heat tolerance lines, where a resistance of 100 or
	/// more counts as tolerant (99 shows "No"), then the time period if the actor is limited to
	/// one.
	/// </summary>
	private void WriteMinorActorStatisticsToBuffer( ZenmevelCharacterDoubleBuffer Buffer,
	                                                GameEntity.StatisticsOutputMode OutputMode,
	                                                bool IncludeExtraNewlineAtStart )
	{
		if( this.TypeData.ActorSubData == null )
			return;

		if( IncludeExtraNewlineAtStart )
			Buffer.Add( '\n' );

		if( this.TypeData.ActorSubData.ColdResistance >= 100 )
			Buffer.Add( '\n' ).Add( Language.Current.GetValue( "CharacterStats_ColdToleranceYes" ) );
		else
			Buffer.Add( '\n' ).Add( Language.Current.GetValue( "CharacterStats_ColdToleranceNo" ) );

		if( this.TypeData.ActorSubData.HeatResistance >= 100 )
			Buffer.Add( '\n' ).Add( Language.Current.GetValue( "CharacterStats_HeatToleranceYes" ) );
		else
			Buffer.Add( '\n' ).Add( Language.Current.GetValue( "CharacterStats_HeatToleranceNo" ) );

		// TimePeriod.Length marks "not limited". Any other value indexes the period table.
		if( this.TypeData.ActorSubData.LimitedToTimePeriod != TimePeriod.Length )
		{
			TimePeriodData TPD = TimePeriodData.Lookup[(int) TypeData.ActorSubData.LimitedToTimePeriod];
			if( TPD != null )
				Buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "CharacterStats_TimePeriod" ) )
					.Add( ": [#ffffff]" ).Add( TPD.Name );
		}
	}

	public static void ReinitializeForNewGame()
	{
	}

	/// <summary>
	/// Returns how much of a material the settlement on this entity's continent holds for the
	/// associated player account. It returns 0 if the continent, settlement, city data or account
	/// is missing.
	/// </summary>
	public int GetCountOfMaterialInRelevantSettlementInventory( MaterialType Material )
	{
		Continent SpawningContinent = this.GetContinentIAmOnEvenIfNotInChunk();
		if( SpawningContinent == null )
			return 0;
		MacrogameLocation Settlement = SpawningContinent.GetSettlement();
		if( Settlement == null || Settlement.CitySubData == null )
			return 0;

		PlayerAccount PlayerAccount = this.GetAssociatedPlayerAccount();
		if( PlayerAccount == null )
			return 0;

		return Settlement.CitySubData.GetAmountInStockpile( PlayerAccount, Material );
	}

	/// <summary>
	/// Removes exactly one unit and returns true only if at least one was in stock. Any missing
	/// link or an empty stock returns false and leaves the stockpile unchanged.
	/// </summary>
	public bool WithdrawOneOfMaterialFromRelevantSettlementInventory( MaterialType Material )
	{
		Continent SpawningContinent = this.GetContinentIAmOnEvenIfNotInChunk();
		if( SpawningContinent == null )
			return false;
		MacrogameLocation Settlement = SpawningContinent.GetSettlement();
		if( Settlement == null || Settlement.CitySubData == null )
			return false;

		PlayerAccount PlayerAccount = this.GetAssociatedPlayerAccount();
		if( PlayerAccount == null )
			return false;

		// The count check comes first, so removal is never requested from an empty stock.
		if( Settlement.CitySubData.GetAmountInStockpile( PlayerAccount, Material ) < 1 )
			return false;

		Settlement.CitySubData.RemoveFromStockpile( PlayerAccount, Material, 1 );
		return true;
	}

	/// <summary>
	/// Turns the entity into a boss: sets the boss type, rolls a new first and last name and
	/// separator from the actor type, then recomputes stats. Character and actor data must be
	/// present, since neither is checked.
	/// </summary>
	public void TransformIntoBossMonster( BossType BossType )
	{
		this.CharacterInstanceSubData.BossType = BossType;

		this.CharacterInstanceSubData.FirstName = this.TypeData.ActorSubData.GetRandomFirstName();
		this.CharacterInstanceSubData.NameCharacterSeparator =
			this.TypeData.ActorSubData.BaseSeparatorBetweenFirstAndLastName;
		this.CharacterInstanceSubData.LastName = this.TypeData.ActorSubData.GetRandomLastName();

		// Runs after the boss type is set, so the recalculation sees the new type.
		this.SetStatsAndOverridingTierIfNeeded();
	}

	/// <summary>
	/// Clears the same cached name field that NotifyOfNeedToReevaluateEntityName clears, so the
	/// nickname change is picked up. Entities without character data ignore the call.
	/// </summary>
	public void SetNickname( string NewNickname )
	{
		if( this.CharacterInstanceSubData == null )
			return;

		this.effectiveCharacterName = "";
		this.CharacterInstanceSubData.Nickname = NewNickname;
	}

	public void NotifyOfNeedToReevaluateEntityName()
	{
		this.effectiveCharacterName = "";
	}

	/// <summary>
	/// Sets the cached role back to NotYetComputed.
	/// </summary>
	public void NotifyOfNeedToReevaluateProcessRoleInSimulation()
	{
		this.calculatedEntitySimulationProcessRole = EntitySimulationProcessRole.NotYetComputed;
	}

	/// <summary>
	/// The target must lie inside the bounding rectangle of all continents. Within it, ghosts may
	/// always move, player characters only while on a deep-sea ship, and every other entity never.
	/// </summary>
	public bool GetIsAllowedToMoveIntoNonRegionSpaceOfWorldMap( ZenmevelPoint TargetWorldCoordinates )
	{
		if( !Continent.GetWorldSetOfContinentsOverallBoundingRectangle()
			    .ContainsPoint( TargetWorldCoordinates ) )
		{
			return false;
		}

		if( this.TypeData.Type == GameEntityType.PlayerGhost )
			return true;
		else if( this.PlayerCharacterInstanceSubData != null )
			return this.PlayerCharacterInstanceSubData.WorldMapStatus ==
			       PlayerWorldMapStatus.InDeepSeaShip;

		return false;
	}

	/// <summary>
	/// Resolves the continent through region → super region → continent. Inside a chunk it uses the
	/// chunk's region. On the world map, players use their world-map location and NPCs use their
	/// descriptor's region ID. It returns null when any link is missing.
	/// </summary>
	public Continent GetContinentIAmOnEvenIfNotInChunk()
	{
		Region Region = null;
		if( this.CurrentChunk == null )
		{
			//in the world map, chunk is null
			if( this.PlayerCharacterInstanceSubData != null )
				Region = World.Instance.FindRegionAtWorldMapLocation(
					this.PlayerCharacterInstanceSubData.WorldMapLocationSim );
			else
			{
				NPCStateDescriptor NPC = World.Instance.FindDescriptorForNPC( this.PrimaryKeyID );
				if( NPC != null )
					Region = World.Instance.GetRegionByPrimaryKeyID( NPC.RegionID );
			}
		}
		else
		{
			Region = this.CurrentChunk.Region;
		}

		if( Region == null || Region.SuperRegion == null )
			return null;
		return Region.SuperRegion.Continent;
	}
	
	/// <summary>
	/// A negative ParentMissionTypeID means the dungeon belongs to no mission. The node's Dungeon
	/// is read without a null check.
	/// </summary>
	public MissionTypeData GetMissionTypeDataIAmIn()
	{
		if( this.CurrentChunk == null || CurrentChunk.Metadata == null ||
		    CurrentChunk.Metadata.DungeonNode == null ||
		    CurrentChunk.Metadata.DungeonNode.Dungeon.ParentMissionTypeID < 0 )
			return null;
		return MissionTypeData.Lookup[CurrentChunk.Metadata.DungeonNode.Dungeon.ParentMissionTypeID];
	}

	/// <summary>
	/// The continent must resolve first, because the mission instance is looked up on it by the
	/// dungeon's ParentMissionID.
	/// </summary>
	public Mission GetActualMissionIAmIn()
	{
		Continent Continent = this.GetContinentIAmOnEvenIfNotInChunk();
		if( Continent == null )
			return null;
		if( this.CurrentChunk == null || this.CurrentChunk.Metadata == null ||
		    CurrentChunk.Metadata.DungeonNode == null )
			return null;
		return Continent.GetMissionByID( CurrentChunk.Metadata.DungeonNode.Dungeon.ParentMissionID );
	}

	/// <summary>
	/// Unlike withdrawal, the deposit takes no player account. If the continent, settlement or city
	/// data is missing, the material is silently not deposited.
	/// </summary>
	public void DepositItemInAppropriateSettlementStockpile( MaterialType MaterialType, int Amount )
	{
		Continent Continent = this.GetContinentIAmOnEvenIfNotInChunk();
		if( Continent == null )
			return;
		MacrogameLocation Location = Continent.GetSettlement();
		if( Location == null )
			return;
		if( Location.CitySubData == null )
			return;

		Location.CitySubData.AddToStockpile( MaterialType, Amount );
	}

	/// <summary>
	/// The slot array and the slot object are created only when a non-null item is being placed, so
	/// equipping null into an empty slot allocates nothing. Passing null for an occupied slot
	/// unequips it into the inventory.
	/// </summary>
	public void EquipItemInSlot( InventoryItem Item, EquipmentSlotType SlotType )
	{
		if( CharacterInstanceSubData == null )
			return;

		if( SlotType == EquipmentSlotType.None )
			return;

		if( CharacterInstanceSubData.EquipmentSlots == null )
		{
			if( Item == null )
				return;
			// The array is indexed by (int)SlotType, so every slot type used must have a value
			// below 6.
			CharacterInstanceSubData.EquipmentSlots = new EquipmentSlot[6];
		}

		if( CharacterInstanceSubData.EquipmentSlots[(int) SlotType] == null )
		{
			if( Item == null )
				return;
			CharacterInstanceSubData.EquipmentSlots[(int) SlotType] = EquipmentSlot.Create( SlotType );
		}

		EquipmentSlot Slot = CharacterInstanceSubData.EquipmentSlots[(int) SlotType];
		if( Slot.EquippedItem != null )
		{
			// Re-equipping the same item, by reference or by GetIsSameItemAs, returns early so its
			// bonuses are not removed and re-added.
			if( Slot.EquippedItem == Item || Slot.EquippedItem.GetIsSameItemAs( Item, false ) )
				return; //no change actually necessary
			// The old item goes back to the inventory with its bonuses withdrawn before the new
			// item takes the slot.
			RemoveItemInSlot( SlotType, true );
			// If the old item is still in place, the swap is abandoned and the old item stays
			// equipped.
			if( Slot.EquippedItem != null ) //couldn't remove
				return;
		}

		Slot.EquippedItem = Item;
		// Bonuses are applied only after the item is in the slot.
		if( Item != null )
			Item.UpdateBonusStats( CharacterInstanceSubData, true );
	}

	/// <summary>
	/// Unequips a slot. It optionally returns the item to the inventory, empties the slot and
	/// withdraws the item's bonuses. A missing array, slot or item is a no-op.
	/// </summary>
	public void RemoveItemInSlot( EquipmentSlotType SlotType, bool PlaceInInventory )
	{
		if( CharacterInstanceSubData == null )
			return;

		if( CharacterInstanceSubData.EquipmentSlots == null )
			return;

		if( CharacterInstanceSubData.EquipmentSlots[(int) SlotType] == null )
		{
			return; //already removed
		}

		EquipmentSlot Slot = CharacterInstanceSubData.EquipmentSlots[(int) SlotType];
		InventoryItem Item = Slot.EquippedItem;
		if( Item == null )
			return; //nothing to remove

		if( PlaceInInventory )
			this.AddItemToInventory( Item );

		Slot.EquippedItem = null;
		Item.UpdateBonusStats( CharacterInstanceSubData, false );
	}

	/// <summary>
	/// Any target horizontal movement that rounds to non-zero stops ducking; 0.4 rounds to 0 and
	/// still allows it, while 0.6 does not. Otherwise only a player character with a positive
	/// target Y (downward) that cannot fly ducks, and only while standing on solid ground.
	/// </summary>
	public void RecalculateIsDucking()
	{
		if( this.ActorInstanceSubData == null )
			return;

		if( Mathf.RoundToInt( this.ActorInstanceSubData.TargetMovementDeltaX ) != 0 )
		{
			this.ActorInstanceSubData.IsDucking = false;
		}
		else if( this.PlayerCharacterInstanceSubData == null ||
		         this.ActorInstanceSubData.TargetMovementDeltaY <= 0 ||
		         this.TypeData.ActorSubData.GetEffectiveCanFly( this ) )
			this.ActorInstanceSubData.IsDucking = false;
		else
			this.ActorInstanceSubData.IsDucking = this.ActorInstanceSubData.IsStandingOnSolidGroundNoTopSolidAllowed;
	}

	/// <summary>
	/// Keeps the parent's ChildEntities list in step with this link: it removes this entity from
	/// the old parent's list and adds it to the new one, creating the list on first use. The
	/// Contains checks prevent duplicates, and assigning the current parent again does nothing.
	/// </summary>
	public GameEntity ParentEntity
	{
		get => this.parentEntity;
		set
		{
			if( this.parentEntity == value )
				return;

			if( this.parentEntity != null )
			{
				if( this.parentEntity.ChildEntities != null && this.parentEntity.ChildEntities.Contains( this ) )
					this.parentEntity.ChildEntities.Remove( this );
			}

			this.parentEntity = value;

			if( this.parentEntity != null )
			{
				if( this.parentEntity.ChildEntities == null )
					this.parentEntity.ChildEntities = new List<GameEntity>();
				if( !this.parentEntity.ChildEntities.Contains( this ) )
					this.parentEntity.ChildEntities.Add( this );
			}
		}
	}


	/// <summary>
	/// Scales the actor's maximum jump rate by the total jump percent. For example, a base of 10
	/// with +20% gives 12. Actor data must be present.
	/// </summary>
	private float GetEffectiveMaximumJumpRate()
	{
		if( this.CharacterInstanceSubData != null &&
		    this.CharacterInstanceSubData.TotalJumpModifierPercentFromOngoingConditions != 0 )
		{
			float Diff = this.TypeData.ActorSubData.MaximumJumpRate
			             * ( this.CharacterInstanceSubData.TotalJumpModifierPercentFromOngoingConditions /
			                 100f );
			float Result = this.TypeData.ActorSubData.MaximumJumpRate + Diff;
			return Result;
		}

		return this.TypeData.ActorSubData.MaximumJumpRate;
	}

	/// <summary>
	/// The same jump percent scales the maximum time a single jump may last.
	/// </summary>
	private float GetEffectiveMaximumElapsedJumpTime()
	{
		if( this.CharacterInstanceSubData != null &&
		    CharacterInstanceSubData.TotalJumpModifierPercentFromOngoingConditions != 0 )
		{
			float Diff = this.TypeData.ActorSubData.MaximumElapsedJumpTime
			             * ( this.CharacterInstanceSubData.TotalJumpModifierPercentFromOngoingConditions /
			                 100f );
			float Result = this.TypeData.ActorSubData.MaximumElapsedJumpTime + Diff;
			return Result;
		}

		return this.TypeData.ActorSubData.MaximumElapsedJumpTime;
	}

	/// <summary>
	/// In a dungeon whose parent mission type ID is 17, players, and other entities once that game
	/// mechanic is unlocked, get 1,000,000 jumps. Otherwise non-players and heavy characters get 1.
	/// Players get 1 plus their added jumps, with negative totals clamped, so -2 still gives 1.
	/// </summary>
	public int GetEffectiveMaxNumberOfJumps()
	{
		if( this.CurrentChunk != null && CurrentChunk.Metadata != null &&
		    CurrentChunk.Metadata.DungeonNode != null &&
		    CurrentChunk.Metadata.DungeonNode.Dungeon.ParentMissionTypeID == 17 )
		{
			if( this.PlayerCharacterInstanceSubData != null ||
			    GameMechanicTypeData.Lookup[(int) GameMechanicType.UmbraVortex_EnemiesGetInfiniteJumps].IsUnlockedCalculated )
				return 1000000;
		}

		if( this.PlayerCharacterInstanceSubData == null || this.CharacterInstanceSubData == null )
			return 1;
		if( this.TypeData.ActorSubData.IsHeavyCharacter )
			return 1;

		int Extra = CharacterInstanceSubData.TotalAddedJumpsFromOngoingConditions;
		if( Extra < 0 )
			Extra = 0;

		return 1 + Extra;
	}

	/// <summary>
	/// All jumps are disabled once the used count reaches the maximum. On the last allowed jump,
	/// they are disabled only if that jump itself has expired. For example, with a max of 2 and 1
	/// used, the answer comes from GetIsCurrentJumpDisabled.
	/// </summary>
	public bool GetAreAllJumpsDisabled()
	{
		if( this.ActorInstanceSubData == null )
			return true;

		int MaxJumps = this.GetEffectiveMaxNumberOfJumps();
		if( this.ActorInstanceSubData.NumberOfJumpsUsed >= MaxJumps )
			return true;

		if( ActorInstanceSubData.NumberOfJumpsUsed == MaxJumps - 1 )
			return GetIsCurrentJumpDisabled();
		else
			return false;
	}

	/// <summary>
	/// The current jump ends once its elapsed time reaches the effective maximum or the jump count
	/// is used up.
	/// </summary>
	public bool GetIsCurrentJumpDisabled()
	{
		if( this.ActorInstanceSubData == null )
			return true;

		if( this.ActorInstanceSubData.ElapsedJumpTimeThisJump >= GetEffectiveMaximumElapsedJumpTime() )
			return true;

		return ( this.ActorInstanceSubData.NumberOfJumpsUsed >= GetEffectiveMaxNumberOfJumps() );
	}

	/// <summary>
	/// The base comes from the type multiplier, with negative meaning 1. The general and
	/// per-element percents each scale the base and are added, not compounded. For example, 1.5
	/// with +20% general and +10% for the element gives 1.5 + 0.3 + 0.15 = 1.95.
	/// </summary>
	public float GetEffectiveOutgoingDamageMultiplierForElement( MagicElement Element )
	{
		float Base;
		if( this.TypeData.OffensiveValuesMultiplier < 0 )
			Base = 1f;
		else
			Base = this.TypeData.OffensiveValuesMultiplier;
		if( this.CharacterInstanceSubData != null )
		{
			float Result = Base;
			float Diff;

			if( this.CharacterInstanceSubData.TotalOutgoingDamageModifierPercentFromOngoingConditions != 0 )
			{
				Diff = Base * ( this.CharacterInstanceSubData
					                .TotalOutgoingDamageModifierPercentFromOngoingConditions / 100f );
				Result += Diff;
			}

			if( this.CharacterInstanceSubData.TotalOutgoingDamageModifierPercentByElementFromOngoingConditions[
				    (int) Element] != 0 )
			{
				Diff = Base * ( this.CharacterInstanceSubData
					                .TotalOutgoingDamageModifierPercentByElementFromOngoingConditions[
						                (int) Element] / 100f );
				Result += Diff;
			}

			return Result;
		}
		else
			return Base;
	}

	/// <summary>
	/// Clamps the reduction to 80%, so the multiplier never drops below 0.2. For example, -95%
	/// gives 0.2 and +25% gives 1.25.
	/// </summary>
	public float GetEffectiveManaCostMultiplier()
	{
		float Base = 1f;
		if( this.CharacterInstanceSubData != null &&
		    this.CharacterInstanceSubData.TotalManaCostModifierPercentFromOngoingConditions != 0 )
		{
			float Mod = this.CharacterInstanceSubData.TotalManaCostModifierPercentFromOngoingConditions / 100f;
			if( Mod < -0.8f )
				Mod = -0.8f;

			float Diff = Base * Mod;
			float Result = Base + Diff;
			return Result;
		}

		return Base;
	}

	/// <summary>
	/// Shot speed has no clamp: -100% gives a multiplier of 0 and -150% gives -0.5.
	/// </summary>
	public float GetEffectiveShotSpeedMultiplier()
	{
		float Base = 1f;
		if( this.CharacterInstanceSubData != null &&
		    this.CharacterInstanceSubData.TotalShotSpeedModifierPercentFromOngoingConditions != 0 )
		{
			float Diff = Base
			             * ( this.CharacterInstanceSubData.TotalShotSpeedModifierPercentFromOngoingConditions /
			                 100f );
			float Result = Base + Diff;
			return Result;
		}

		return Base;
	}

	/// <summary>
	/// Shot lifetime uses the same unclamped percent pattern as shot speed.
	/// </summary>
	public float GetEffectiveShotTimeToLiveMultiplier()
	{
		float Base = 1f;
		if( this.CharacterInstanceSubData != null &&
		    this.CharacterInstanceSubData.TotalShotTimeToLiveModifierPercentFromOngoingConditions != 0 )
		{
			float Diff = Base
			             * ( this.CharacterInstanceSubData
				                 .TotalShotTimeToLiveModifierPercentFromOngoingConditions / 100f );
			float Result = Base + Diff;
			return Result;
		}

		return Base;
	}

	/// <summary>
	/// Cooldown reductions are clamped at 80%, giving a floor of 0.2. Increases are not capped.
	/// </summary>
	public float GetEffectiveCooldownMultiplier()
	{
		const float Base = 1f;
		if( this.CharacterInstanceSubData != null &&
		    this.CharacterInstanceSubData.TotalCooldownModifierPercentFromOngoingConditions != 0 )
		{
			float Mod = this.CharacterInstanceSubData.TotalCooldownModifierPercentFromOngoingConditions / 100f;
			if( Mod < -0.8f )
				Mod = -0.8f;

			float Diff = Base * Mod;
			float Result = Base + Diff;
			return Result;
		}

		return Base;
	}

	/// <summary>
	/// Detection range reductions are clamped at 90%, giving a floor of 0.1.
	/// </summary>
	public float GetEffectiveEnemyDetectionRangeMultiplier()
	{
		const float Base = 1f;
		if( this.CharacterInstanceSubData != null &&
		    this.CharacterInstanceSubData
			    .TotalEnemyDetectionRangeModifierPercentFromOngoingConditions != 0 )
		{
			float Mod = this.CharacterInstanceSubData
				            .TotalEnemyDetectionRangeModifierPercentFromOngoingConditions / 100f;
			if( Mod < -0.9f )
				Mod = -0.9f;

			float Diff = Base * Mod;
			float Result = Base + Diff;
			return Result;
		}

		return Base;
	}

	/// <summary>
	/// True when the entity aims to move down (positive target Y) or is heavy. Non-actors return
	/// false.
	/// </summary>
	public bool GetIsCharacterHeavyOrTryingToMoveDown()
	{
		if( this.ActorInstanceSubData == null || this.TypeData.ActorSubData == null )
			return false;
		return this.ActorInstanceSubData.TargetMovementDeltaY > 0 ||
		       this.TypeData.ActorSubData.IsHeavyCharacter;
	}

	/// <summary>
	/// Non-actors get 0. While moving up (negative Y rate) the base is returned unmodified.
	/// Otherwise the falling percent applies, except that heavy or down-moving entities only accept
	/// increases. For example, base 2 with -50% gives 1 normally but stays 2 for a heavy entity.
	/// </summary>
	public float GetEffectivePersonalGravityAcceleration()
	{
		if( this.TypeData.Category != GameEntityCategory.Actor )
			return 0f;
		float Base = this.TypeData.ActorSubData.PersonalGravityAcceleration;
		bool IsHeavy = this.GetIsCharacterHeavyOrTryingToMoveDown();

		if( this.ActorInstanceSubData.CurrentMovementRateY < 0 ) //trying to go up
			return Base; //no affection

		if( this.CharacterInstanceSubData != null &&
		    this.CharacterInstanceSubData.TotalFallingVelocityModifierPercentFromOngoingConditions != 0 &&
		    ( !IsHeavy || this.CharacterInstanceSubData.TotalFallingVelocityModifierPercentFromOngoingConditions > 0 )
		    )
		{
			float Mod = this.CharacterInstanceSubData
				            .TotalFallingVelocityModifierPercentFromOngoingConditions / 100f;
			float Diff = Base * Mod;
			float Result = Base + Diff;
			return Result;
		}

		return Base;
	}

	/// <summary>
	/// The cap comes from the region type, and is 0 outside a chunk or region. The heavy rule
	/// matches gravity acceleration, but here the modifier applies whatever the vertical direction.
	/// </summary>
	public float GetEffectiveMaxGravityRate()
	{
		if( this.CurrentChunk == null || this.CurrentChunk.Region == null )
			return 0f;
		float Base = this.CurrentChunk.Region.TypeData.GravityMaxRate;
		bool IsHeavy = this.GetIsCharacterHeavyOrTryingToMoveDown();

		if( this.CharacterInstanceSubData != null &&
		    this.CharacterInstanceSubData.TotalFallingVelocityModifierPercentFromOngoingConditions != 0 &&
		    ( !IsHeavy || this.CharacterInstanceSubData.TotalFallingVelocityModifierPercentFromOngoingConditions > 0 )
		    )
		{
			float Mod = this.CharacterInstanceSubData
				            .TotalFallingVelocityModifierPercentFromOngoingConditions / 100f;
			float Diff = Base * Mod;
			float Result = Base + Diff;
			return Result;
		}

		return Base;
	}

	public bool GetEffectiveIsImmuneToAcidWater()
	{
		if( this.CharacterInstanceSubData != null &&
		    this.CharacterInstanceSubData.IsEntityImmuneToAcidWaterFromOngoingConditions )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Immunity from the actor type wins first. Heavy characters are never immune otherwise, even
	/// when a condition grants immunity.
	/// </summary>
	public bool GetEffectiveIsImmuneToFallingDamage()
	{
		if( this.TypeData.Category == GameEntityCategory.Actor &&
		    this.TypeData.ActorSubData.IsImmuneToFallingDamage )
			return true;
		if( this.TypeData.ActorSubData.IsHeavyCharacter )
			return false;

		if( this.CharacterInstanceSubData != null &&
		    this.CharacterInstanceSubData.IsEntityImmuneToFallingDamageFromOngoingConditions )
			return true;

		return false;
	}

	public bool GetEffectiveIsAbleToPowerslide()
	{
		if( this.CharacterInstanceSubData != null &&
		    this.CharacterInstanceSubData.IsEntityAbleToPowerslideFromOngoingConditions )
			return true;
		return false;
	}

	public bool GetEffectiveIsAGoodSwimmer()
	{
		if( this.CharacterInstanceSubData != null &&
		    this.CharacterInstanceSubData.IsEntityAGoodSwimerFromOngoingConditions )
			return true;
		return false;
	}

	/// <summary>
	/// Either an ongoing condition or the actor type grants windstorm immunity.
	/// </summary>
	public bool GetEffectiveIsImmuneToWindstorms()
	{
		if( this.CharacterInstanceSubData != null &&
		    this.CharacterInstanceSubData.IsEntityImmuneToWindstormsFromOngoingConditions )
			return true;

		if( this.TypeData.ActorSubData != null && this.TypeData.ActorSubData.IsImmuneToWindstorms )
			return true;

		return false;
	}
	
	/// <summary>
	/// Counts equipped items of the given type, skipping empty slots and items without type data,
	/// then adds the inventory's count of that type.
	/// </summary>
	public int GetCountOfEnchantType( InventoryItemType EnchantType )
	{
		int Result = 0;

		if( this.CharacterInstanceSubData != null && this.CharacterInstanceSubData.EquipmentSlots != null )
		{
			EquipmentSlot Slot;
			for( int i = 0; i < this.CharacterInstanceSubData.EquipmentSlots.Length; i++ )
			{
				Slot = this.CharacterInstanceSubData.EquipmentSlots[i];
				if( Slot == null || Slot.EquippedItem == null || Slot.EquippedItem.TypeData == null )
					continue;
				if( Slot.EquippedItem.TypeData.Type == EnchantType )
					Result++;
			}
		}

		if( this.Inventory != null )
			Result += this.Inventory.GetCountOfItemWithType( EnchantType );

		return Result;
	}
}
