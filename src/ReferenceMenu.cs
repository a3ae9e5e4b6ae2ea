/*
 * Builds a paged, nested reference window. Its sections are named by the ReferenceSection enum and
 * held in the static ReferenceSectionData.Lookup table, which Initialize must fill before any
 * section is shown or linked. Each time a section is displayed, SetSectionDisplay and
 * SetCurrentPage call that section's PreShow, which clears and rebuilds its ReferenceData entries
 * from live game state such as supplies, unlocks, mysteries, settlement NPCs and materials.
 * SetCurrentPage then has SetUpControls recreate a grid of blank buttons sized to the screen,
 * copies the current page's entries onto them, sizes the window to fit, and right-aligns the
 * navigation buttons beneath.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ReferenceMenu : AbstractZenmevelWindow
{
	#region SubClasses
	/// <summary>
	/// Describes one reference section: its title, the parent used by the up-level button, and the
	/// entries it lists. Lookup holds one instance per ReferenceSection value, and that same
	/// instance is reused every time the section is shown, with Data rebuilt by PreShow.
	/// </summary>
	public class ReferenceSectionData
	{
		/// <summary>
		/// ReferenceSection.Length is the no-parent marker, and SetCurrentPage hides the up-level
		/// button while the parent is still Length. Only PreShow assigns a parent, so the value
		/// stays unset until the section has been shown once. Master never sets one.
		/// </summary>
		public ReferenceSection ParentSection = ReferenceSection.Length; //null by default
		public ReferenceSection Section = ReferenceSection.Length;
		public string SectionTitle;
		/// <summary>
		/// Entries in display order. PreShow fills this list and SetCurrentPage reads it by index.
		/// </summary>
		public List<ReferenceData> Data = new List<ReferenceData>();
		public ReferenceSectionData( ReferenceSection Section )
		{
			this.Section = Section;
			// The title key is built from the enum name, so ReferenceSection.Master reads
			// "Ref_Master_Name". It is looked up once, here, so the stored title keeps whatever
			// language was current when Initialize ran.
			this.SectionTitle = Language.Current.GetValueOnce( "Ref_" + Section + "_Name" );
		}

		/// <summary>
		/// Rebuilds Data for this section from current game state and sets ParentSection. Several
		/// branches call into ViewSuppliesMenu, ViewUnlocksMenu, Mystery or MaterialTypeData, which
		/// refill shared static lists. Each count is therefore read straight after its matching
		/// reset call, before the next call replaces the list.
		/// </summary>
		public void PreShow()
		{
			// Clearing first keeps repeated shows from appending duplicate entries.
			this.Data.Clear();
			switch ( this.Section )
			{
				case ReferenceSection.Master:
				{
					// Master only links to four subsections. Add(ReferenceSection) reads each
					// target's title from Lookup, so those links need Initialize to have run.
					Add( ReferenceSection.ContinentStatus );
					Add( ReferenceSection.ThingsToDo );
					Add( ReferenceSection.WhereToFindThings );
					Add( ReferenceSection.GiantEncyclopedia );
					
					break;
				}
				case ReferenceSection.ThingsToDo:
				{
					this.ParentSection = ReferenceSection.Master;

					// Fills ViewSuppliesMenu.currentSupplies with vital shortages, and the count
					// is taken before any later reset refills that list. The entry appears only
					// when at least one shortage exists.
					ViewSuppliesMenu.ResetCurrentSupplies( SuppliesView.VitalSuppliesYouAreShortOn, false );
					int countOfImportantShortages = ViewSuppliesMenu.currentSupplies.Count;
					if ( countOfImportantShortages > 0 )
						Add( Language.Current.GetValue( "Ref_VitalSuppliesYouAreShortOn_Name" ),
							" [#fffc26](" + countOfImportantShortages + ")",
							delegate
							{
								// The click opens the supplies window on the same view that
								// produced the count.
								ViewSuppliesMenu.Instance.Show( SuppliesView.VitalSuppliesYouAreShortOn );
							} );

					#region Spell
					{
						NextTierSpellsHandler nextTierSpells = new NextTierSpellsHandler();
						// The target is one tier above the local continent's current tier, capped
						// at 5. A tier-2 continent gives 3; a tier-5 continent gives 6, which is
						// capped back to 5.
						nextTierSpells.targetContinentTier = 1 + Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk().GetCurrentContinentTier();
						if ( nextTierSpells.targetContinentTier > 5 )
							nextTierSpells.targetContinentTier = 5;

						// Becomes true only once two qualifying spell gems of different elements
						// are found in the controlled entity's inventory. A null inventory leaves
						// it false, so the entry is added.
						bool hasAtLeastTwoKnownNextTierRangedOffensiveSpells = false;
						Inventory inventory = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.Inventory;
						if ( inventory != null )
						{
							bool hasFoundAtLeastOneRangedOffensiveSpellThatIsNextTier = false;
							MagicElement lastElementForARangedSpell = MagicElement.None;
							int i = 0;
							// Walks inventory slots from index 0 until GetItemAtIndex returns
							// null. An item qualifies when it is a spell gem that performs an
							// ability, that ability has an offensive long-range cooldown, and its
							// tier on this continent is at least the target.
							while ( true )
							{
								InventoryItem item = inventory.GetItemAtIndex( i++, false );
								if ( item == null )
                                    break; //at the end of the inventory; doesn't have to be a break statement, but this lets us simplify the control flow
								if ( item.TypeData.Type != InventoryItemType.SpellGem )
									continue;

								if ( item.CanBeUsedToPerformAbility == AbilityType.None )
									continue;
								AbilityTypeData typeData = AbilityTypeData.Lookup[ (int)item.CanBeUsedToPerformAbility ];
								if ( !typeData.GetHasCooldownOfType( CooldownType.OffensiveLongRangeSpell ) )
									continue;

								if ( typeData.GetTierOnLocalClientContinent_NonSim() < nextTierSpells.targetContinentTier )
									continue;

								// A qualifying spell with the same element as the first one
								// accepted is skipped. With fire, fire and ice gems at the target
								// tier, the second fire is skipped and the ice gem sets the flag.
								if ( lastElementForARangedSpell != MagicElement.None &&
									typeData.Element == lastElementForARangedSpell )
									continue;

								// The first qualifying spell records its element. The next
								// qualifying spell of another element ends the scan with success.
								if ( hasFoundAtLeastOneRangedOffensiveSpellThatIsNextTier )
								{
									hasAtLeastTwoKnownNextTierRangedOffensiveSpells = true;
									break;
								}
								hasFoundAtLeastOneRangedOffensiveSpellThatIsNextTier = true;
								lastElementForARangedSpell = typeData.Element;
							}
						}

						// The entry text gets the target tier through string.Format. Clicking
						// shows the handler's list of candidate spells for that tier.
						if ( !hasAtLeastTwoKnownNextTierRangedOffensiveSpells )
							Add( string.Format( Language.Current.GetValue( "Ref_AcquireTwoOrMoreNextTierRangedOffensiveSpells_ButtonText" ), nextTierSpells.targetContinentTier ),
								nextTierSpells.ShowPopup );
					}
					#endregion

					#region NPCProfessions
					{
						// Profession entries are built only when the local continent has a
						// settlement.
						MacrogameLocation location = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk().GetSettlement();
						if ( location != null )
							for ( GuardianPowerProfessionType professionType = GuardianPowerProfessionType.Stonebinding;
								professionType < GuardianPowerProfessionType.Length; professionType++ )
							{
								// A fresh handler per profession keeps each entry's click bound to
								// its own level and profession type.
								ProfessionHandler professionHandler = new ProfessionHandler();
								GuardianPowerProfessionTypeData professionData = GuardianPowerProfessionTypeData.Lookup[(int)professionType];

								//find maximum potential of the location
								int targetMaxPotentialSkillLevel = 0;
								// targetMaxPotentialSkillLevel ends as the highest
								// RequiredProfessionTier among powers of this profession for which
								// the settlement holds at least one scroll. It is 0 if there are
								// none.
								for ( int i = 0; i < GuardianPowerTypeData.Lookup.Length; i++ )
								{
									GuardianPowerTypeData power = GuardianPowerTypeData.Lookup[i];
									if (power == null)
										continue;
									if ( power.ProfessionTypeData == null || power.ProfessionTypeData.Type != professionData.Type )
										continue;
									if ( power.RequiredProfessionTier <= targetMaxPotentialSkillLevel )
										continue;
									if ( !location.CitySubData.GetHasAtLeastOneGuardianPowerScrollOfType( power.Type ) )
										continue;

									targetMaxPotentialSkillLevel = power.RequiredProfessionTier;
								}

								//find the highest level that the current profession has
								int professionMaxLevel = 0;
								// professionMaxLevel ends as the highest tier any resident NPC of
								// this profession reaches in this city. It is 0 when none live
								// there or when ResidentNPCIDs is null.
								if (location.ResidentNPCIDs != null)
									for ( int i = 0; i < location.ResidentNPCIDs.Count; i++ )
									{
										NPCStateDescriptor npc = World.Instance.FindDescriptorForNPC( location.ResidentNPCIDs[i] );
										if ( npc == null )
											continue;
										if ( npc.GuardianPowerProfessionType != professionData.Type )
											continue;
										if ( npc.GetGuardianPowerProfessionTier(location.CitySubData) <= professionMaxLevel )
											continue;

										professionMaxLevel = npc.GetGuardianPowerProfessionTier(location.CitySubData);
									}
							
								// No entry is added when residents already reach what the held
								// scrolls allow. Example: scrolls for tiers 1 and 3 with a best
								// resident at tier 1 give a target of 3, so an entry is added
								// whose popup explains reaching tier 2.
								if (targetMaxPotentialSkillLevel <= professionMaxLevel)
									continue;

								professionHandler.targetSkillLevelForDelegate = professionMaxLevel + 1; //add one to get the next level
								professionHandler.professionTypeForDelegate = professionType;
								// The button names the highest useful tier, while the popup
								// explains only the single next step stored in the handler.
								Add( string.Format( Language.Current.GetValue( "Ref_GetProfessionOfSkillLevel" ),
									professionData.PerformerAdjective, targetMaxPotentialSkillLevel ),
									professionHandler.ShowPopup );
							}
						
						
					}
					#endregion

					// Same pattern as supplies: refill currentUnlocks, read its count at once, and
					// add the entry only when the count is above zero.
					ViewUnlocksMenu.ResetCurrentUnlocks( UnlockablesView.VitalUnlockablesToPursue, false );
					int countOfImportantUnlocksToPursue = ViewUnlocksMenu.currentUnlocks.Count;
					if ( countOfImportantUnlocksToPursue > 0 )
						Add( Language.Current.GetValue( "Ref_UnlocksToDo_Name" ),
							" [#fffc26](" + countOfImportantUnlocksToPursue + ")",
							delegate
							{
								ViewUnlocksMenu.Instance.Show( UnlockablesView.VitalUnlockablesToPursue );
							} );

					Continent currentContinent = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk();
					// The last element of AllContinents is taken as the final continent. The visit
					// entry is shown only while the current continent's primary key is lower than
					// that one's.
					Continent finalContinent = World.Instance.AllContinents[World.Instance.AllContinents.Count - 1];
					if ( currentContinent.ContinentPrimaryKeyID < finalContinent.ContinentPrimaryKeyID )
					{
						// The two-string Add makes an entry that opens a text popup. The
						// description is formatted with the total number of continents.
						Add(
							Language.Current.GetValue( "Ref_VisitOtherContinents_Name" ),
							string.Format( Language.Current.GetValue( "Ref_VisitOtherContinents_Desc" ), World.Instance.AllContinents.Count ) );
					}

					// This overload draws the given text as overlay beneath the subsection title
					// instead of a count.
					Add( ReferenceSection.OtherActivitiesOfInterest, Language.Current.GetValue( "Ref_OtherActivitiesOfInterest_Name2" ) );												
					break;
				}
				case ReferenceSection.OtherActivitiesOfInterest:
				{
					// The parent is ThingsToDo, so the up-level button returns there rather than
					// to Master.
					this.ParentSection = ReferenceSection.ThingsToDo;
					ViewSuppliesMenu.ResetCurrentSupplies( SuppliesView.LessImportantSuppliesToPursue, false );
					int countOfNotImportantShortages = ViewSuppliesMenu.currentSupplies.Count;
					if ( countOfNotImportantShortages > 0 )
						Add( Language.Current.GetValue( "Ref_OtherSuppliesToFind_Name" ),
							" [#fffc26](" + countOfNotImportantShortages + ")",
							delegate
							{
								ViewSuppliesMenu.Instance.Show( SuppliesView.LessImportantSuppliesToPursue );
							} );
					ViewUnlocksMenu.ResetCurrentUnlocks( UnlockablesView.LessImportantUnlockablesToPursue, false );
					int countOfNotImportantUnlocksToPursue = ViewUnlocksMenu.currentUnlocks.Count;
					// Unlike the supplies entry above it, this entry is added even when the count
					// is 0.
					Add( Language.Current.GetValue( "Ref_OtherUnlocks_Name" ),
						" [#fffc26](" + countOfNotImportantUnlocksToPursue + ")",
						delegate
						{
							ViewUnlocksMenu.Instance.Show( UnlockablesView.LessImportantUnlockablesToPursue );
						} );

					//this is not something you can figure out how many of, and is not vital, so just show the static text
					Add( Language.Current.GetValue( "Ref_FindEnchantContainers_Name" ), " [#fffc26](???)",
						delegate
						{
							Game.Instance.ShowPopup( Language.Current.GetValue( "Ref_FindEnchantContainers_Name" ),
								Language.Current.GetValue( "Ref_FindEnchantContainers_Desc" ) );
						} );

					//remember that Mystery clues are the little phrases that you get for finding notes, while Mysteries are the overarching things that encompass multiple clues
					MysteryCluesHandler mysteryClues = new MysteryCluesHandler();
					// Refills Mystery.WorkingAvailableCluesToUnlock. The count is copied into the
					// handler, so the popup shows the number seen at PreShow time.
					Mystery.CalculateWorkingAvailableCluesToUnlock( true );
					mysteryClues.availableClueCount = Mystery.WorkingAvailableCluesToUnlock.Count;
					if ( mysteryClues.availableClueCount > 0 )
						Add( Language.Current.GetValue( "Ref_FindMysteryClues_Name" ),
							" [#fffc26](" + mysteryClues.availableClueCount + ")",
							mysteryClues.ShowPopup );
					break;
				}
				case ReferenceSection.WhereToFindThings:
				{
					this.ParentSection = ReferenceSection.Master;

					ViewSuppliesMenu.ResetCurrentSupplies( SuppliesView.Reference, false );
					int countOfSpecializedSupplies = ViewSuppliesMenu.currentSupplies.Count;
					Add( Language.Current.GetValue( "Ref_WhereToFindSupplies_Name" ),
						" [#fffc26](" + countOfSpecializedSupplies + ")",
						delegate
						{
							ViewSuppliesMenu.Instance.Show( SuppliesView.WhereToFind );
						} );

					// Each category entry shows how many materials its filter currently matches.
					// Only unlocked materials count here, whereas the compendium categories also
					// count locked ones.
					AddMaterialCategory( ReferenceSection.WhereToFindCraftingIngredients,
						MaterialClass.None, LockedStatus.Unlocked, true, true );
					AddMaterialCategory( ReferenceSection.WhereToFindBuildingMaterials,
						MaterialClass.BuildingMaterial, LockedStatus.Unlocked, false, true );
					break;
				}
				case ReferenceSection.GiantEncyclopedia:
				{
					this.ParentSection = ReferenceSection.Master;

					//Although we could have a sub-menu here, why bother? these only go to one level
					Add( Language.Current.GetValue( "Ref_CraftingGrimoire_Name" ),
						Language.Current.GetValue( "Ref_CraftingGrimoire_Name2" ),
						true,
						delegate
						{
							CraftingCategoryMenu.Instance.IsCurrentlyWorkingInGrimoreMode = true;
							CraftingCategoryMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
							CraftingCategoryMenu.Instance.SetSectionDisplay( CraftingCategoryMenu.CraftingCategory.GrimoreSpells );
							ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
						} );

					Add( ReferenceSection.MaterialCompendium );
					// Opens the guardian power interface marked as coming from the reference
					// window, then hides this window.
					Add( Language.Current.GetValue( "Ref_GuardianPowerGrimoire_Name" ),
						delegate
						{
							GuardianPowerInterface.Instance.Show( true, true, FromWindowType.ReferenceInfo );
							ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
						} );

					ViewSuppliesMenu.ResetCurrentSupplies( SuppliesView.Reference, false );
					int countOfReferenceSupplies = ViewSuppliesMenu.currentSupplies.Count;
					Add( Language.Current.GetValue( "Ref_SuppliesManifestComplete_Name" ),
						" [#fffc26](" + countOfReferenceSupplies + ")",
						delegate
						{
							ViewSuppliesMenu.Instance.Show( SuppliesView.Reference );
						} );

					// Counts every entry of every non-null mystery, and how many of those have
					// been found. Two mysteries with 3 and 4 entries and 5 clues found make the
					// button read (5/7).
					int countCompleted = 0;
					int countTotal = 0;
					for ( int i = 0; i < Mystery.Lookup.Length; i++ )
					{
						Mystery mystery = Mystery.Lookup[i];
						if (mystery == null)
							continue;
						for ( int j = 0; j < mystery.Entries.Count; j++ )
						{
							MysteryEntry entry = mystery.Entries[j];
							countTotal++;
							if ( entry.World_HasThisClueBeenFound )
								countCompleted++;
						}
					}
					Add( Language.Current.GetValue( "Ref_Mysteries_Name" ),
						" [#fffc26](" + countCompleted + "/" + countTotal + ")",
						delegate
						{
							MysteryTypeMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
							ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
							MysteryTypeMenu.Instance.SetSectionDisplay( MysteryType.AllMysteries );
						} );

					// Two resets run in a row. The incomplete count must be read before the second
					// call refills currentUnlocks with completed ones, and the total is the sum of
					// both counts.
					ViewUnlocksMenu.ResetCurrentUnlocks( UnlockablesView.IncompleteCountingOnly, false );
					int countUnlocksNotCompleted = ViewUnlocksMenu.currentUnlocks.Count;
					ViewUnlocksMenu.ResetCurrentUnlocks( UnlockablesView.CompleteCountingOnly, false );
					int countUnlocksCompleted = ViewUnlocksMenu.currentUnlocks.Count;
					Add( Language.Current.GetValue( "Ref_UnlocksDigest_Name" ),
						" [#fffc26](" + countUnlocksCompleted + "/" + (countUnlocksCompleted + countUnlocksNotCompleted) + ")",
						delegate
						{
							ViewUnlocksMenu.Instance.Show( UnlockablesView.ReferenceAll );
						} );
					// Achievements and the maps guide each open their own window and hide this one
					// in the same click.
					Add( Language.Current.GetValue( "MainMen_btnAchievements" ),
						delegate
						{
							AchievementsWindow.Instance.Show( AchievementsWindow.AchievementsWindowTab.Achievements );
							ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
						} );

					Add( Language.Current.GetValue( "Ref_MapsGuide_Name" ),
						delegate
						{
							MapHelpPopup.Instance.Show( true );
							ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
						} );

					Add( ReferenceSection.TipsAndAdvice );
					break;
				}
				case ReferenceSection.TipsAndAdvice:
				{
					// All eight tip subsections share TipsAndAdvice as parent, and each lists one
					// language tips dictionary.
					this.ParentSection = ReferenceSection.GiantEncyclopedia;
					Add( ReferenceSection.Tips_Environ );
					Add( ReferenceSection.Tips_Crafting );
					Add( ReferenceSection.Tips_Expeditions );
					Add( ReferenceSection.Tips_CharacterProgression );
					Add( ReferenceSection.Tips_CivilizationProgress );
					Add( ReferenceSection.Tips_Overlords );
					Add( ReferenceSection.Tips_MultiplayerGeneralCommands );
					Add( ReferenceSection.Tips_MultiplayerAdminCommands );

					break;
				}
				case ReferenceSection.Tips_Environ:
				{
					this.ParentSection = ReferenceSection.TipsAndAdvice;
					// Each dictionary key becomes the button text and its value the popup body, in
					// the dictionary's enumeration order.
					foreach ( KeyValuePair<string,string> kv in Language.CurrentTips_Environ.Dictionary )
						Add(kv.Key, kv.Value);
					break;
				}
				case ReferenceSection.Tips_Crafting:
				{
					this.ParentSection = ReferenceSection.TipsAndAdvice;
					foreach ( KeyValuePair<string,string> kv in Language.CurrentTips_Crafting.Dictionary )
						Add(kv.Key, kv.Value);
					
					break;
				}
				case ReferenceSection.Tips_Expeditions:
				{
					this.ParentSection = ReferenceSection.TipsAndAdvice;
					foreach ( KeyValuePair<string,string> kv in Language.CurrentTips_Expeditions.Dictionary )
						Add(kv.Key, kv.Value);
					
					break;
				}
				case ReferenceSection.Tips_CharacterProgression:
				{
					this.ParentSection = ReferenceSection.TipsAndAdvice;
					foreach ( KeyValuePair<string,string> kv in Language.CurrentTips_CharacterProgression.Dictionary )
						Add(kv.Key, kv.Value);
					
					break;
				}
				case ReferenceSection.Tips_CivilizationProgress:
				{
					this.ParentSection = ReferenceSection.TipsAndAdvice;
					foreach ( KeyValuePair<string,string> kv in Language.CurrentTips_CivilizationProgress.Dictionary )
						Add(kv.Key, kv.Value);
					
					break;
				}
				case ReferenceSection.Tips_Overlords:
				{
					this.ParentSection = ReferenceSection.TipsAndAdvice;
					foreach ( KeyValuePair<string,string> kv in Language.CurrentTips_Overlords.Dictionary )
						Add(kv.Key, kv.Value);
					
					break;
				}
				case ReferenceSection.Tips_MultiplayerGeneralCommands:
				{
					this.ParentSection = ReferenceSection.TipsAndAdvice;
					foreach ( KeyValuePair<string,string> kv in Language.CurrentTips_MultiplayerGeneralCommands.Dictionary )
						Add(kv.Key, kv.Value);
					
					break;
				}
				case ReferenceSection.Tips_MultiplayerAdminCommands:
				{
					this.ParentSection = ReferenceSection.TipsAndAdvice;
					foreach ( KeyValuePair<string,string> kv in Language.CurrentTips_MultiplayerAdminCommands.Dictionary )
						Add(kv.Key, kv.Value);
					
					break;
				}
				case ReferenceSection.ContinentStatus:
				{
					this.ParentSection = ReferenceSection.Master;

					// ResetCurrentNPCs refreshes npcsList before it is counted.
					ViewCityNPCsWindow.Instance.ResetCurrentNPCs();
					int countOfNPCsInRegion = ViewCityNPCsWindow.Instance.npcsList.Count;
					Add( Language.Current.GetValue( "Ref_NPCsInSettlement_Name" ),
						" [#fffc26](" + countOfNPCsInRegion + ")",
						delegate
						{
							ViewCityNPCsWindow.Instance.Show( false );
						} );

					int countOfStructuresInRegion = ViewCityStructuresWindow.Instance.GetCountOfStructures();
					Add( Language.Current.GetValue( "Ref_StructuresInSettlement_Name" ),
						" [#fffc26](" + countOfStructuresInRegion + ")",
						delegate
						{
							ViewCityStructuresWindow.Instance.Show( false );
						} );

					// The second text is empty. The click resolves the controlled entity's
					// continent and settlement at click time and does nothing if either is
					// missing.
					Add( Language.Current.GetValue( "Ref_RenameSettlement_Name" ),
						"",
						delegate
						{
							Continent currentContinentLocal = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetContinentIAmOnEvenIfNotInChunk();
							if ( currentContinentLocal == null )
								return;
							MacrogameLocation settlement = currentContinentLocal.GetSettlement();
							if ( settlement == null )
								return;
							RenameSettlementWindow.Instance.Show( settlement );
						} );

					// Scroll and event counts come from their windows at PreShow time and are not
					// refreshed until the section is shown again.
					int countOfScrollsHeld = GuardianPowerInterface.Instance.GetCountOfGuardianPowerScrolls();
					Add( Language.Current.GetValue( "Ref_GuardianPowerScrolls_Name" ),
						" [#fffc26](" + countOfScrollsHeld + ")",
						delegate
						{
							GuardianPowerInterface.Instance.Show( true, true, FromWindowType.Normal );
						} );

					int countOfContinentEventsHere = ViewContinentEventsWindow.Instance.GetCountOfEvents();
					Add( Language.Current.GetValue( "Ref_ContinentEvents_Name" ),
						" [#fffc26](" + countOfContinentEventsHere + ")",
						delegate
						{
							ViewContinentEventsWindow.Instance.Show();
						} );
					break;
				}
				case ReferenceSection.MaterialCompendium:
				{
					this.ParentSection = ReferenceSection.GiantEncyclopedia;

					// Compendium categories use LockedStatus.Any, so counts include materials not
					// yet unlocked. The first category requires current crafting use; the other
					// three filter by material class.
					AddMaterialCategory( ReferenceSection.MaterialCompendium_Crafting_All,
						MaterialClass.None, LockedStatus.Any, true, true );
					AddMaterialCategory( ReferenceSection.MaterialCompendium_CommonIngredients,
						MaterialClass.CommonIngredient, LockedStatus.Any, false, true );
					AddMaterialCategory( ReferenceSection.MaterialCompendium_ArcaneIngredients,
						MaterialClass.ArcaneIngredient, LockedStatus.Any, false, true );
					AddMaterialCategory( ReferenceSection.MaterialCompendium_BuildingMaterials,
						MaterialClass.BuildingMaterial, LockedStatus.Any, false, true );
					break;
				}
				case ReferenceSection.MaterialCompendium_Crafting_All:
				{
					this.ParentSection = ReferenceSection.MaterialCompendium;

					// Fills the shared static list that the loop reads, then clears it afterwards.
					// The last argument to AddTwoLineDisplay sets the button background, so locked
					// materials are drawn without one.
					MaterialTypeData.FillWorkingMaterialTypeDatas( MaterialClass.None, LockedStatus.Any, true, true );
					for ( int i = 0; i < MaterialTypeData.workingMaterialTypeDatas.Count; i ++ )
					{
						MaterialTypeData material = MaterialTypeData.workingMaterialTypeDatas[i];

						AddTwoLineDisplay( material.GetMaterialName(),
							material.GetMaterialSecondLineDisplay( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity ),
							material.GetMaterialDescription(),
							material.GetHasBeenUnlockedInCurrentWorld() );
					}
					MaterialTypeData.workingMaterialTypeDatas.Clear();
					break;
				}
				case ReferenceSection.WhereToFindCraftingIngredients:
				{
					this.ParentSection = ReferenceSection.WhereToFindThings;

					// Same fill, list and clear steps as the compendium, but restricted to
					// unlocked materials, so every entry gets a button background.
					MaterialTypeData.FillWorkingMaterialTypeDatas( MaterialClass.None, LockedStatus.Unlocked, true, true );
					for ( int i = 0; i < MaterialTypeData.workingMaterialTypeDatas.Count; i ++ )
					{
						MaterialTypeData material = MaterialTypeData.workingMaterialTypeDatas[i];

						AddTwoLineDisplay( material.GetMaterialName(),
							material.GetMaterialSecondLineDisplay( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity ),
							material.GetMaterialDescription(),
							material.GetHasBeenUnlockedInCurrentWorld() ); //note that we know this is unlocked, because we are grabbing just unlocked things
					}
					MaterialTypeData.workingMaterialTypeDatas.Clear();
					break;
				}
				case ReferenceSection.MaterialCompendium_CommonIngredients:
				{
					this.ParentSection = ReferenceSection.MaterialCompendium;

					// Common ingredients of any lock state, without the crafting-use requirement.
					MaterialTypeData.FillWorkingMaterialTypeDatas( MaterialClass.CommonIngredient, LockedStatus.Any, false, true );
					for ( int i = 0; i < MaterialTypeData.workingMaterialTypeDatas.Count; i ++ )
					{
						MaterialTypeData material = MaterialTypeData.workingMaterialTypeDatas[i];

						AddTwoLineDisplay( material.GetMaterialName(),
							material.GetMaterialSecondLineDisplay( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity ),
							material.GetMaterialDescription(),
							material.GetHasBeenUnlockedInCurrentWorld() );
					}
					MaterialTypeData.workingMaterialTypeDatas.Clear();
					break;
				}
				case ReferenceSection.MaterialCompendium_ArcaneIngredients:
				{
					this.ParentSection = ReferenceSection.MaterialCompendium;

					// Arcane ingredients of any lock state, without the crafting-use requirement.
					MaterialTypeData.FillWorkingMaterialTypeDatas( MaterialClass.ArcaneIngredient, LockedStatus.Any, false, true );
					for ( int i = 0; i < MaterialTypeData.workingMaterialTypeDatas.Count; i ++ )
					{
						MaterialTypeData material = MaterialTypeData.workingMaterialTypeDatas[i];

						AddTwoLineDisplay( material.GetMaterialName(),
							material.GetMaterialSecondLineDisplay( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity ),
							material.GetMaterialDescription(),
							material.GetHasBeenUnlockedInCurrentWorld() );
					}
					MaterialTypeData.workingMaterialTypeDatas.Clear();
					break;
				}
				case ReferenceSection.MaterialCompendium_BuildingMaterials:
				{
					this.ParentSection = ReferenceSection.MaterialCompendium;

					// Building materials of any lock state. WhereToFindBuildingMaterials below
					// uses the same class but only unlocked ones.
					MaterialTypeData.FillWorkingMaterialTypeDatas( MaterialClass.BuildingMaterial, LockedStatus.Any, false, true );
					for ( int i = 0; i < MaterialTypeData.workingMaterialTypeDatas.Count; i ++ )
					{
						MaterialTypeData material = MaterialTypeData.workingMaterialTypeDatas[i];

						AddTwoLineDisplay( material.GetMaterialName(),
							material.GetMaterialSecondLineDisplay( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity ),
							material.GetMaterialDescription(),
							material.GetHasBeenUnlockedInCurrentWorld() );
					}
					MaterialTypeData.workingMaterialTypeDatas.Clear();
					break;
				}
				case ReferenceSection.WhereToFindBuildingMaterials:
				{
					this.ParentSection = ReferenceSection.WhereToFindThings;

					MaterialTypeData.FillWorkingMaterialTypeDatas( MaterialClass.BuildingMaterial, LockedStatus.Unlocked, false, true );
					for ( int i = 0; i < MaterialTypeData.workingMaterialTypeDatas.Count; i ++ )
					{
						MaterialTypeData material = MaterialTypeData.workingMaterialTypeDatas[i];

						AddTwoLineDisplay( material.GetMaterialName(),
							material.GetMaterialSecondLineDisplay( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity ),
							material.GetMaterialDescription(),
							material.GetHasBeenUnlockedInCurrentWorld() ); //note that we know this is unlocked, because we are grabbing just unlocked things
					}
					MaterialTypeData.workingMaterialTypeDatas.Clear();
					break;
				}
			}
		}

		/// <summary>
		/// Plain button entry with no second text. Every Add overload turns the button background
		/// on; only AddTwoLineDisplay lets the caller choose.
		/// </summary>
		private void Add( string Display, ZenmevelButtonClickDelegate OnClick)
		{
			this.Data.Add( new ReferenceData( Display, "", false, true, OnClick ) );
		}
		/// <summary>
		/// The second text is appended to the first on the button, for example a name followed by a
		/// coloured count.
		/// </summary>
		private void Add( string Display, string Display2, ZenmevelButtonClickDelegate OnClick)
		{
			this.Data.Add( new ReferenceData( Display, Display2, false, true, OnClick ) );
		}
		private void Add( string Display, string Display2, bool IsPart2OverlayText, ZenmevelButtonClickDelegate OnClick)
		{
			this.Data.Add( new ReferenceData( Display, Display2, IsPart2OverlayText, true, OnClick ) );
		}
		/// <summary>
		/// Text entry. The handler captures the title and body, so clicking shows them in an
		/// internal popup.
		/// </summary>
		private void Add( string Display, string DisplayString)
		{
			TextPopupHandler handler = new TextPopupHandler();
			handler.Display = Display;
			handler.DisplayString = DisplayString;
			this.Data.Add( new ReferenceData( Display, "", false, true, handler.ShowPopup ) );
		}

		/// <summary>
		/// DisplayLine2 appears only as overlay on the button. The popup shows DisplayLine1 and
		/// DisplayString instead.
		/// </summary>
		private void AddTwoLineDisplay( string DisplayLine1, string DisplayLine2, string DisplayString, bool ShouldShowButtonBackground )
		{
			TwoLinePopupHandler handler = new TwoLinePopupHandler();
			handler.DisplayLine1 = DisplayLine1;
			handler.DisplayString = DisplayString;
			this.Data.Add( new ReferenceData( DisplayLine1, DisplayLine2, true, ShouldShowButtonBackground,
				handler.ShowPopup ) );
		}
		
		/// <summary>
		/// The popup shows the crafting description for the ability's tier on this continent,
		/// raised to at least 1.
		/// </summary>
		private void Add( string Display, AbilityTypeData RecipeData)
		{
			RecipePopupHandler handler = new RecipePopupHandler();
			handler.Display = Display;
			handler.RecipeData = RecipeData;
			this.Data.Add( new ReferenceData( Display, "", false, true, handler.ShowPopup ) );
		}
		/// <summary>
		/// Links to another section. The title is read from Lookup, so if Initialize has not run
		/// the slot is null and reading SectionTitle throws a NullReferenceException.
		/// </summary>
		private void Add( ReferenceSection Section )
		{
			SectionHandler handler = new SectionHandler();
			handler.Section = Section;
			this.Data.Add( new ReferenceData( Lookup[(int)handler.Section].SectionTitle, "", false, true, 
				handler.ShowSection ) );
		}
		/// <summary>
		/// Same link as above, but with the text drawn as overlay under the title and the
		/// background on.
		/// </summary>
		private void Add( ReferenceSection Section, string DisplayP2 )
		{
			SectionWithTextHandler handler = new SectionWithTextHandler();
			handler.Section = Section;
			this.Data.Add( new ReferenceData( Lookup[(int)handler.Section].SectionTitle, DisplayP2, true, true,
				handler.ShowSection ) );
		}

		/// <summary>
		/// Fills the shared working material list only to count it for the label, and leaves it
		/// filled. The target section's PreShow refills it with the same filter when that section
		/// is opened.
		/// </summary>
		private void AddMaterialCategory( ReferenceSection Section, MaterialClass Class, LockedStatus Lock,
			bool MustCurrentlyBeUsedForCrafting, bool SkipAnythingThatIsImpossibleToUnlock )
		{
			MaterialCategoryHandler handler = new MaterialCategoryHandler();
			handler.Section = Section;
			MaterialTypeData.FillWorkingMaterialTypeDatas( Class, Lock, MustCurrentlyBeUsedForCrafting, SkipAnythingThatIsImpossibleToUnlock );
			this.Data.Add( new ReferenceData( Lookup[(int)handler.Section].SectionTitle,
				" [#fffc26](" + MaterialTypeData.workingMaterialTypeDatas.Count + ")",
				false, true, handler.ShowSection ) );
		}

		private static bool HasInitialized = false;
		/// <summary>
		/// Builds one ReferenceSectionData for each enum value from Master up to, but not
		/// including, Length. HasInitialized makes later calls return at once, so titles are never
		/// rebuilt.
		/// </summary>
		public static void Initialize()
		{
			if ( HasInitialized )
				return;

			HasInitialized = true;
			for ( ReferenceSection section = ReferenceSection.Master;
				section < ReferenceSection.Length;
				section++ )
			{
				ReferenceSectionData data = new ReferenceSectionData( section );
				Lookup[(int)section] = data;
			}
		}

		/// <summary>
		/// Indexed by (int)ReferenceSection and sized by Length, so every real section has a slot.
		/// Slots stay null until Initialize runs.
		/// </summary>
		public static ReferenceSectionData[] Lookup = new ReferenceSectionData[ (int)ReferenceSection.Length ];
		#region Delegates
		/// <summary>
		/// Delegate targets: each entry gets its own handler object whose fields hold the values
		/// the click needs. The handler's method is passed as the ZenmevelButtonClickDelegate.
		/// </summary>
		internal sealed class NextTierSpellsHandler
		{
			public int targetContinentTier;
			public NextTierSpellsHandler()
			{
			}
			/// <summary>
			/// Lists every ability with an offensive long-range cooldown whose tier here is exactly
			/// one below the target and whose crafting materials are all unlocked for the target
			/// tier. Names are coloured by element, reset to white, comma separated, and shown as
			/// ??? when none qualify.
			/// </summary>
			public void ShowPopup()
			{
				string sb = "";
				for ( int i = 0; i < AbilityTypeData.Lookup.Length; i++ )
				{
					AbilityTypeData abilityData = AbilityTypeData.Lookup[i];
					if ( !abilityData.GetHasCooldownOfType( CooldownType.OffensiveLongRangeSpell ) )
						continue;
					if ( abilityData.GetTierOnLocalClientContinent_NonSim() != this.targetContinentTier - 1 )
						continue;
					if ( !abilityData.GetHaveAllCraftingMaterialsBeenUnlocked( targetContinentTier ) )
						continue;

					if ( sb != "" )
						sb += ", ";
					sb += abilityData.GetAbilityElementColor() + abilityData.GetAbilityName( targetContinentTier ) + "[#ffffff]";
				}
				if ( sb == "" )
					sb = "???";
				Popup.Instance.Show(
					Language.Current.GetValue( "Ref_AcquireTwoOrMoreNextTierRangedOffensiveSpells_PopupHeader" ),
					string.Format( Language.Current.GetValue( "Ref_AcquireTwoOrMoreNextTierRangedOffensiveSpells_PopupExplanation" ), sb ),
					false, OptOutType.None );
			}
		}

		internal sealed class ProfessionHandler
		{
			public int targetSkillLevelForDelegate;
			public GuardianPowerProfessionType professionTypeForDelegate;
			public ProfessionHandler()
			{
			}
			public void ShowPopup()
			{
				GuardianPowerProfessionTypeData professionDataInsideClosure =
					GuardianPowerProfessionTypeData.Lookup[ (int)professionTypeForDelegate ];
				string whatItMeans;
				// Levels 1 to 3 each pick a different explanation, and level 3 also names the
				// building the profession needs for tier 3. Any other level, including 4 and 5,
				// returns without showing a popup.
				switch ( this.targetSkillLevelForDelegate )
				{
					case 1:
						whatItMeans = string.Format(
							Language.Current.GetValue( "Ref_GetProfessionOfSkillLevel_PopupExplanation_GetAnNPCOfThisProfession" ),
							professionDataInsideClosure.PerformerAdjective );
						break;
					case 2:
						whatItMeans = string.Format(
							Language.Current.GetValue( "Ref_GetProfessionOfSkillLevel_PopupExplanation_BuildAResidenceAndStorageTower" ),
							professionDataInsideClosure.PerformerAdjective );
						break;
					case 3:
						CityStructureTypeData structureData3 =
							CityStructureTypeData.Lookup[(int)professionDataInsideClosure.BuildingRequiredForTier3];
						whatItMeans = string.Format(
							Language.Current.GetValue( "Ref_GetProfessionOfSkillLevel_PopupExplanation_BuildProfessionLevel3Building" ),
							professionDataInsideClosure.PerformerAdjective, structureData3.Name );
						break;
					case 5:
					default:
						return;
				}
										
				Popup.Instance.Show(
					Language.Current.GetValue( "Ref_GetProfessionOfSkillLevel_PopupHeader" ),
					whatItMeans,
					false, OptOutType.None );
			}
		}

		internal sealed class MysteryCluesHandler
		{
			public int availableClueCount;
			public MysteryCluesHandler()
			{
			}
			public void ShowPopup()
			{
				Game.Instance.ShowPopup( Language.Current.GetValue( "Ref_FindMysteryClues_Name" ),
					string.Format( Language.Current.GetValue( "Ref_FindMysteryClues_Desc" ), availableClueCount ) );
			}
		}

		internal sealed class TextPopupHandler
		{
			public string Display;
			public string DisplayString;
			public TextPopupHandler()
			{
			}
			public void ShowPopup()
			{
				// Shows the stored title and body, both captured when the entry was built.
				Game.Instance.ShowInternalPopup( this.Display, this.DisplayString );
			}
		}

		internal sealed class TwoLinePopupHandler
		{
			public string DisplayLine1;
			public string DisplayString;
			public TwoLinePopupHandler()
			{
			}
			public void ShowPopup()
			{
				Game.Instance.ShowInternalPopup( this.DisplayLine1, this.DisplayString );
			}
		}

		internal sealed class RecipePopupHandler
		{
			public string Display;
			public AbilityTypeData RecipeData;
			public RecipePopupHandler()
			{
			}
			public void ShowPopup()
			{
				int techTier = RecipeData.GetTierOnLocalClientContinent_NonSim();
				if ( techTier < 1 )
					techTier = 1;
				Game.Instance.ShowInternalPopup( this.Display, RecipeData.GetCraftingDescription( techTier ) );
			}
		}

		internal sealed class SectionHandler
		{
			public ReferenceSection Section;
			public SectionHandler()
			{
			}
			/// <summary>
			/// All three section handlers switch the singleton menu to their stored section, which
			/// also resets it to page 0.
			/// </summary>
			public void ShowSection()
			{
				ReferenceMenu.Instance.SetSectionDisplay( this.Section );
			}
		}
		internal sealed class SectionWithTextHandler
		{
			public ReferenceSection Section;
			public SectionWithTextHandler()
			{
			}
			public void ShowSection()
			{
				ReferenceMenu.Instance.SetSectionDisplay( this.Section );
			}
		}

		internal sealed class MaterialCategoryHandler
		{
			public ReferenceSection Section;
			public MaterialCategoryHandler()
			{
			}
			public void ShowSection()
			{
				ReferenceMenu.Instance.SetSectionDisplay( this.Section );
			}
		}
		#endregion
	}

	/// <summary>
	/// One button's content, built through the Add helpers in ReferenceSectionData.
	/// </summary>
	public class ReferenceData
	{
		public string DisplayPart1;
		public string DisplayPart2;
		/// <summary>
		/// When true, SetCurrentPage draws DisplayPart2 as 12-point overlay text 18 pixels down,
		/// with the main text unwrapped. When false, the two parts are joined into one wrapped
		/// label.
		/// </summary>
		public bool IsPart2OverlayText = false;
		/// <summary>
		/// When false, the button's unselected style is set to null instead of Game.defButton.
		/// </summary>
		public bool ShouldShowButtonBackground = false;
		public ZenmevelButtonClickDelegate OnClick;
		public ReferenceData( string DisplayPart1, string DisplayPart2, bool IsPart2OverlayText, bool ShouldShowButtonBackground, ZenmevelButtonClickDelegate OnClick )
		{
			this.DisplayPart1 = DisplayPart1;
			this.DisplayPart2 = DisplayPart2;
			this.IsPart2OverlayText = IsPart2OverlayText;
			this.OnClick = OnClick;
			this.ShouldShowButtonBackground = ShouldShowButtonBackground;
		}
	}

	/// <summary>
	/// The numeric values index Lookup, so they must stay contiguous from 0. The declared order is
	/// not the on-screen order, which PreShow sets. Length is the number of sections and doubles as
	/// the no-section marker.
	/// </summary>
	public enum ReferenceSection
	{
		Master = 0,
		TipsAndAdvice = 1,
		Tips_Environ = 2,
		Tips_Crafting = 3,
		Tips_Expeditions = 4,
		Tips_Overlords = 5,
		Tips_CharacterProgression = 6,
		MaterialCompendium = 7,
		MaterialCompendium_Crafting_All = 8,
		MaterialCompendium_BuildingMaterials = 9,
		MaterialCompendium_CommonIngredients = 10,
		MaterialCompendium_ArcaneIngredients = 11,
		ContinentStatus = 12,
		Tips_CivilizationProgress = 13,
		ThingsToDo = 14,
		WhereToFindThings = 15,
		GiantEncyclopedia = 16,
		OtherActivitiesOfInterest = 17,
		WhereToFindCraftingIngredients = 18,
		WhereToFindBuildingMaterials = 19,
		Tips_MultiplayerGeneralCommands = 20,
		Tips_MultiplayerAdminCommands = 21,
		Length = 22,
	}

	#endregion

	/// <summary>
	/// Single shared window. The private constructor keeps other code from creating more.
	/// </summary>
	public static ReferenceMenu Instance = new ReferenceMenu();

	private int currentPage = 0;
	private int CurrentButtonWidth = 360;
	private int CurrentButtonHeight = 70;
	private const int AbsoluteMaxRows = 16;
	/// <summary>
	/// Rows fit the screen height less 210 pixels, capped at 16. At 1080 high with 70-pixel
	/// buttons, 870 / 70 gives 12 rows.
	/// </summary>
	private int CurrentNumberOfRows
	{ get { int rows = (Game.Instance.ActualHeight - 210) / CurrentButtonHeight; if ( rows > AbsoluteMaxRows ) rows = AbsoluteMaxRows; return rows; } }
	/// <summary>
	/// Columns fit the width less 80, with 10 pixels between buttons. At 1920 wide with 360-pixel
	/// buttons, 1840 / 370 gives 4 columns, so 48 items per page.
	/// </summary>
	private int CurrentNumberOfColumns
	{ get { return (Game.Instance.ActualWidth - 80) / (this.CurrentButtonWidth + 10); } }
	private int CurrentItemsPerPage
	{ get { return this.CurrentNumberOfColumns * this.CurrentNumberOfRows; } }
	
	/// <summary>
	/// Length means no section has been chosen yet, and SubclassInit then opens Master.
	/// </summary>
	private ReferenceSection section = ReferenceSection.Length;

	private ZenmevelButton btnPageBack = null;
	private ZenmevelButton btnPageForward = null;
	private ZenmevelButton btnUpLevel = null;
	private ZenmevelButton btnClose = null;
	private List<ZenmevelButton> referenceItems = new List<ZenmevelButton>();
	
	private ReferenceMenu() : base()
	{
		this.AllowsDragging = false;
		this.IsWindowBackgroundDrawn = true;
	}
	
	protected override void SubclassReinitializeForNewGame()
	{
	}

    /// <summary>
    /// Switches section, restarts the fade-in from 0 and rebuilds from the first page.
    /// </summary>
    public void SetSectionDisplay(ReferenceSection Section)
    {
        this.section = Section;
        this.FadeInAmount = 0.0f;
        this.SetCurrentPage(0);
    }
	/// <summary>
	/// Rebuilds the section's entries and the window for one page, clamping the page index to 0 and
	/// to the last page. With no entries maxPages is 0, so the page becomes -1; the negative offset
	/// is then clamped to 0, leaving only the navigation row.
	/// </summary>
	public void SetCurrentPage( int PageIndex )
	{
		this.currentPage = PageIndex;
		if ( this.currentPage < 0 )
			this.currentPage = 0;


         ReferenceSectionData data = ReferenceSectionData.Lookup[(int)this.section];
        data.PreShow();

		int pageSize = this.CurrentItemsPerPage;
		// Example: 50 entries at 48 per page give ceil(1.04) = 2 pages.
		int maxPages = Mathf.CeilToInt( (float) data.Data.Count / (float) pageSize );
		
		if ( this.currentPage >= maxPages )
			this.currentPage = maxPages - 1;

		int offset = this.currentPage * pageSize;
		if ( offset < 0 )
			offset = 0;
        // Only the entries remaining from offset are requested, and SetUpControls caps that at one
        // full page. Page 2 of 50 entries therefore gets 2 buttons.
        this.SetUpControls(data.Data.Count - offset);
		
		int prevIndex = this.currentPage - 1;
		int nextIndex = this.currentPage + 1;
		if ( prevIndex >= 0 )
			btnPageBack.IsVisible = true;
		else
			btnPageBack.IsVisible = false;
		if ( nextIndex < maxPages )
			btnPageForward.IsVisible = true;
		else
			btnPageForward.IsVisible = false;
			
		if ( data.ParentSection != ReferenceSection.Length )
			btnUpLevel.IsVisible = true;
		else
			btnUpLevel.IsVisible = false;
			
		// The toolbar shows the section title and, when there is more than one page, a position
		// such as (2/3).
		this.ToolbarText = data.SectionTitle;
		if ( maxPages > 1 )
			this.ToolbarText += "    (" + (this.currentPage + 1) + "/" + maxPages + ")";

		float maxX = 0;
		float maxY = 0;


        // Copies entries from offset onward onto the freshly created buttons. It also tracks the
        // furthest right and bottom edges, which set the window size.
        for ( int i = 0; i < referenceItems.Count; i ++ )
        {
			if ( offset >= data.Data.Count )
				break;
	        ReferenceData refData = data.Data[offset];

	        ZenmevelButton button = referenceItems[i];
	        button.IsVisible = true;
			if ( refData.IsPart2OverlayText )
			{
			    button.OverlayCharacterSize = 12f;
				button.OverlayTextOffset = ZenmevelPoint.Create( 0, 18 );
	        	button.SetText( refData.DisplayPart1 );
				button.SetOverlayText( refData.DisplayPart2 );
				button.IsMainTextWordWrapped = false;
			}
			else
			{
	        	button.SetText( refData.DisplayPart1 + refData.DisplayPart2 );
				button.IsMainTextWordWrapped = true;
				button.SetOverlayText( "" );
			}
	        button.SetClickDelegate( refData.OnClick );
			
			if ( refData.ShouldShowButtonBackground )
		        button.UnselectedStyle = Game.defButton;
			else
				button.UnselectedStyle = null;
				
	        if ( button.childBounds.xMax > maxX )
	        	maxX = button.childBounds.xMax;
	        if ( button.childBounds.yMax > maxY )
	        	maxY = button.childBounds.yMax;
			
			offset ++;
		}
		
		// btnX is the total width of the visible bottom buttons plus 4-pixel gaps. The window is
		// made at least that wide.
		float btnX = 0;
		if ( btnPageBack.IsVisible )
			btnX += btnPageBack.childBounds.width + 4;
		if ( btnPageForward.IsVisible )
			btnX += btnPageForward.childBounds.width + 4;
		if ( btnUpLevel.IsVisible )
			btnX += btnUpLevel.childBounds.width + 4;
		if ( btnClose.IsVisible )
			btnX += btnClose.childBounds.width + 4;
			
		if ( btnX > maxX )
			maxX = btnX;
		// Reserves room for one row of bottom buttons plus a 4-pixel gap below the content.
		maxY += btnClose.childBounds.height + 4;

		
		this.SetWidth( Mathf.CeilToInt( maxX ) );
        this.SetHeight( Mathf.CeilToInt( maxY + 20 ) ); //to alow for the toolbar height up top, since the internals know nothing about that, just adding an onggoing 20, will always give you 20 past the content, like you want


		// Moves back to the bottom buttons' top edge. They are placed from the right edge leftward
		// in the order close, up level, forward, back, so close ends up rightmost.
		maxY -= btnClose.childBounds.height;
		this.AlignBottomButton( btnClose, ref maxX, maxY );
		this.AlignBottomButton( btnUpLevel, ref maxX, maxY );
		this.AlignBottomButton( btnPageForward, ref maxX, maxY );
		this.AlignBottomButton( btnPageBack, ref maxX, maxY );
	}

	/// <summary>
	/// Places a visible button with its right edge at x, then moves x left by the button's width
	/// plus 4; hidden buttons leave x unchanged. With x at 740 and 150-wide buttons, close sits at
	/// 590 and the next button at 436.
	/// </summary>
	private void AlignBottomButton( ZenmevelButton Button, ref float x, float y )
	{
		if ( Button.IsVisible )
		{
			x -= Button.childBounds.width;
			Button.childBounds.y = y;
			Button.childBounds.x = x;
			x -= 4;
		}
	}

	/// <summary>
	/// Recreates the whole control set. Window content and referenceItems are cleared, so the
	/// button fields and the list always refer to the latest call. It must run before the fill loop
	/// in SetCurrentPage, which indexes referenceItems.
	/// </summary>
	private void SetUpControls( int NumberOfItemsNeeded )
	{
        this.ClearAndResetWindowContent();
		this.referenceItems.Clear();
        this.BeginUnionedArea();
		// Button size depends on the section. It is stored in the fields that CurrentItemsPerPage
		// and CurrentNumberOfRows read.
		switch ( this.section )
		{
			case ReferenceSection.Tips_MultiplayerGeneralCommands:
			case ReferenceSection.Tips_MultiplayerAdminCommands:
				{ //this has writing that is more than fits in 360 px across. enlarge
                    CurrentButtonHeight = 40;
                    CurrentButtonWidth = 480;
					break;
				}
			default:
				{
			        CurrentButtonHeight = 70;
			        CurrentButtonWidth = 360;
					break;
				}
		}

		int itemsPerPage = this.CurrentItemsPerPage;
		if ( itemsPerPage > NumberOfItemsNeeded )
			itemsPerPage = NumberOfItemsNeeded;
		int maxRows = this.CurrentNumberOfRows;
		int rowCounter = 0;
		// Fills each column top to bottom and starts a new one after maxRows buttons. Thirty items
		// with 12 rows give columns of 12, 12 and 6.
		for ( int i = 0; i < itemsPerPage; i ++ )
        {
            if ( rowCounter == maxRows )
            {
                rowCounter = 0;
                this.EndLayoutColumnAndStartAnother();
            }

            this.referenceItems.Add( this.AddButton( CurrentButtonWidth, CurrentButtonHeight, "", null) );
            rowCounter++;
        }

        this.EndUnionedArea();

        //add back and forth data, as well as the "go up a level" button
        this.BeginRow();
        // A blank 80 by 60 label placed at the start of the navigation row.
        this.AddLabel( 80, 60, "" );
        this.btnPageBack = AddButton( 150, 26, Language.Current.GetValue( "ReferenceMen_btnPageBack" ), delegate
        {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            // Page changes go through SetCurrentPage, which clamps the index and rebuilds the
            // section.
            Instance.SetCurrentPage( Instance.currentPage - 1 );
        } );
        this.btnPageForward = AddButton( 150, 26, Language.Current.GetValue( "ReferenceMen_btnPageForward" ), delegate
        {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            Instance.SetCurrentPage( Instance.currentPage + 1 );
        } );
        this.btnUpLevel = AddButton( 150, 26, Language.Current.GetValue( "ReferenceMen_btnUpLevel" ), delegate
        {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            // Reads the parent from the shown section's data and navigates only when a parent is
            // set.
            ReferenceSectionData data = ReferenceSectionData.Lookup[(int)Instance.section];
            if ( data != null && data.ParentSection != ReferenceSection.Length )
                Instance.SetSectionDisplay( data.ParentSection );
        } );
        this.btnClose = AddButton( 150, 26, Language.Current.GetValue( "ReferenceMen_btnClose" ), delegate
        {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            // Closing only stops the window being drawn; section and page stay as they were.
            ShouldBeDrawnNextGUIFrame = false;
        } );
        this.EndRow();
		this.SetFromControls();
	}
	
	public override void PerformPreGUILogic()
	{
		// Closes unless the game is running and this process is not a multiplayer server. It also
		// closes whenever a multi-stage process is active.
		bool shouldClose = !(Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.RunStatus == RunStatus.Running) ||
			Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None;
		
		if ( shouldClose )
			this.ShouldBeDrawnNextGUIFrame = false;
	}

	protected override void SubclassInit()
	{
		// Opens Master only the first time, so later inits keep the last section shown.
		if (this.section == ReferenceSection.Length)
            this.SetSectionDisplay( ReferenceSection.Master );
	}
	
	protected override void SubclassPreShow()
	{
	}
		
	protected override bool SubclassPreRender()
	{
		// Recentres on each render, keeping the window centred after SetCurrentPage changes its
		// size.
		this.CenterWindow();
		return base.SubclassPreRender();
	}

	#region Keyboard Handling

	protected override bool CustomHandleKeyboard( KeyBind Bind )
	{
		switch ( Bind )
		{
			//the close/cancel command
			case KeyBind.Menu_Cancel:
				// Cancel acts on the up-level button first when it is usable, so it walks back
				// through parents before closing. Setting ControlLastReceivingKeyboardConfirmPress
				// hands the press to that button, and returning true reports the key as handled.
				if ( this.btnUpLevel.IsEnabled && this.btnUpLevel.IsVisible )
				{
					ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = this.btnUpLevel;
					return true;
				}
				else if ( this.btnClose.IsEnabled && this.btnClose.IsVisible )
				{
					ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = this.btnClose;
					return true;
				}
				else
					return false;

			//suppress these so the control behind doesn't respond
			case KeyBind.Menu_ConfirmOrAction2:
				return true;

			//default to base
			default:
				// Other binds are left unhandled and return false.
				return false;
		}
	}

	#endregion
}
