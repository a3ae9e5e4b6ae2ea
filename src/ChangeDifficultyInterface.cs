/*
 * Shows a centered window with two dropdowns, one for combat difficulty and one for platforming
 * difficulty, each filled with a fixed list of enum values and showing localized names. Each time
 * the window is shown, both dropdowns are reset to the world's current difficulties. Save packs
 * both selections into an ability use that is queued for the locally controlled entity, so this
 * window never writes the world values itself. Cancel or the menu-cancel key only hides the
 * window. SubclassPreShow dereferences the dropdown fields, so SubclassInit must have built them
 * first.
 */
using UnityEngine;

public class ChangeDifficultyInterface : AbstractZenmevelWindow
{
	/// <summary>
	/// Shared instance; the private constructor keeps other code from creating more.
	/// </summary>
	public static ChangeDifficultyInterface Instance = new ChangeDifficultyInterface();

	private ZenmevelSingleSelectDropdown<CombatDifficultyLevel> combatDifficultyLevelDropdown = null;
	private ZenmevelSingleSelectDropdown<PlatformingDifficultyLevel> platformingDifficultyLevelDropdown = null;

	private ChangeDifficultyInterface()
	{
		AllowsDragging = false;
		AllowsKeyboardNavigation = true;
		SuppressesGameHUD = true;
	}

	protected override void SubclassReinitializeForNewGame()
	{
	}

	protected override void SubclassInit()
	{
		ToolbarText = Language.Current.GetValue( "ChangeDifficultyInterface_WindowHeader" );

		AddLabel( 30, 15, "" ); // padding

		int controlWidth = 500;

		// The selection-changed handler is empty because the choice is read only when Save is
		// clicked. The name delegate builds the localization key from the enum member's name, so
		// d3_Adept looks up "CombatDifficulty_Name_d3_Adept".
		combatDifficultyLevelDropdown = AddSingleSelect<CombatDifficultyLevel>(controlWidth, 26, null,
			delegate(CombatDifficultyLevel NewSelection)
			{
				// nothing
			},
			delegate( CombatDifficultyLevel Item )
			{
				return Language.Current.GetValue( "CombatDifficulty_Name_" + Item );
			}
			);
		combatDifficultyLevelDropdown.SetItems( new CombatDifficultyLevel[]
{
CombatDifficultyLevel.d1_Featherweight,
CombatDifficultyLevel.d2_Apprentice,
CombatDifficultyLevel.d3_Adept,
CombatDifficultyLevel.d4_Skilled,
CombatDifficultyLevel.d5_Hero,
CombatDifficultyLevel.d6_MasterHero,
CombatDifficultyLevel.d7_TheChosenOne,
} );
		// Default choice only, because SubclassPreShow replaces it with the world's current value
		// whenever the window opens.
		combatDifficultyLevelDropdown.SetSelectedItem( CombatDifficultyLevel.d3_Adept );
		combatDifficultyLevelDropdown.SetMouseoverDelegate(
			delegate() {
				ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "CombatDifficultyLevel_Tooltip" ), TooltipLinePriorityType.DropdownItem );
			} );

		// Built the same way as the combat dropdown; keys take the form
		// "PlatformingDifficulty_Name_" followed by the member name.
		platformingDifficultyLevelDropdown = AddSingleSelect<PlatformingDifficultyLevel>(controlWidth, 26, null,
			delegate(PlatformingDifficultyLevel NewSelection)
			{
				// nothing
			},
			delegate( PlatformingDifficultyLevel Item )
			{
				return Language.Current.GetValue( "PlatformingDifficulty_Name_" + Item );
			}
			);
		platformingDifficultyLevelDropdown.SetItems( new PlatformingDifficultyLevel[]
{
PlatformingDifficultyLevel.d1_IHaveNoDesireToBeTheGuy,
PlatformingDifficultyLevel.d2_IAmAfraidOfHeights,
PlatformingDifficultyLevel.d3_ICanJumpThankYou,
PlatformingDifficultyLevel.d4_TheyMistakeMeForACertainPlumber,
PlatformingDifficultyLevel.d5_IAmNotTheGuyButIAmClose,
PlatformingDifficultyLevel.d6_IAmAlreadyTheGuy,
} );
		platformingDifficultyLevelDropdown.SetSelectedItem( PlatformingDifficultyLevel.d3_ICanJumpThankYou );
		platformingDifficultyLevelDropdown.SetMouseoverDelegate(
			delegate() {
				ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "PlatformingDifficultyLevel_Tooltip" ), TooltipLinePriorityType.DropdownItem );
			} );

		// Empty labels like this one only reserve space in the layout.
		AddLabel( 30, 30, "" );

		AddLabel( controlWidth, 130, Language.Current.GetValue( "ChangeDifficultyInterface_Notices" ),
				 BitmapFontType.SommetBlackOutline, 13 );

		AddLabel( 20, 10, "" );

		BeginRow();
		// With controlWidth 500 the spacer is (500 - 300) / 2 = 100 wide, which is half the room
		// left after the two 150-wide buttons.
		AddLabel( (controlWidth - 300) / 2, 20, "" ); // to center align the 2 buttons
		AddButton( 150, 26, Language.Current.GetValue( "Cancel" ),
			delegate() {
				Game.Instance.PlaySound( "TabChange", SoundType.Interface);
				ShouldBeDrawnNextGUIFrame = false;

			} );
		AddButton( 150, 26, Language.Current.GetValue( "Save" ),
			delegate() {
				Game.Instance.PlaySound( "TabChange", SoundType.Interface);
				// The selections are read at click time, so whatever the dropdowns show when Save
				// is clicked is what gets sent.
				CombatDifficultyLevel difficulty = combatDifficultyLevelDropdown.GetSelectedItem();
				PlatformingDifficultyLevel platformingDifficultyLevel = platformingDifficultyLevelDropdown.GetSelectedItem();

				GameEntity myEntity = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
				// The change goes out as a SetDifficultyLevels ability use for the controlled
				// entity instead of being set on World directly.
				QueuedAbilityUse abilityUse = QueuedAbilityUse.Create( myEntity.PrimaryKeyID, Ability.Create( AbilityType.SetDifficultyLevels ) );
				// Both levels are cast to int and carried as the X and Y of TargetPoint, so the
				// receiver must read X as the combat level and Y as the platforming level.
				abilityUse.TargetPoint = ZenmevelPoint.Create( (int)difficulty, (int)platformingDifficultyLevel );
				Game.Instance.QueueAbilityUse( abilityUse );

				ShouldBeDrawnNextGUIFrame = false;
			} );
		EndRow();
		SetFromControls();
	}

	protected override void SubclassPreShow() {
		// GetOptionNavigationMap adds no entries, so this installs an empty map.
		KeyboardNavigationMap = GetOptionNavigationMap();
		
		// Resetting to the live world values means that reopening after a Cancel drops any
		// dropdown changes that were not saved.
		combatDifficultyLevelDropdown.SetSelectedItem(World.Instance.CombatDifficulty);
		platformingDifficultyLevelDropdown.SetSelectedItem(World.Instance.PlatformingDifficulty);

	}

	protected override bool SubclassPreRender() {
		// The window is re-centered before every render, so it stays centered.
		CenterWindow();
		return base.SubclassPreRender();
	}

	protected override bool CustomHandleKeyboard( KeyBind Bind ) {
		switch ( Bind ) {
			// Menu_Cancel hides the window like the Cancel button, but plays no sound. Returning
			// true marks the key as handled; every other bind returns false.
			case KeyBind.Menu_Cancel: ShouldBeDrawnNextGUIFrame = false;return true;
		}
		return false;
	}

	private WindowKeyNavigationMap GetOptionNavigationMap() {
		WindowKeyNavigationMap map = WindowKeyNavigationMap.Create();
		return map;
	}

}
