/*
 * Builds a fixed window of buttons, each running one game action at once: opening other menus,
 * queuing an ability through Game.QueueAbilityUse, or writing world state directly. Show opens it
 * only in developer mode and only once the run has left the GameStart status; Close just stops it
 * drawing. The buttons are laid out in SubclassInit, and the window is then sized from them and
 * pinned near the top-left corner.
 */
using System;


public class DeveloperHijinksWindow : AbstractZenmevelWindow
{
	/// <summary>
	/// The constructor is private, so this is the only instance; it changes nothing but the
	/// background style.
	/// </summary>
	public static DeveloperHijinksWindow Instance = new DeveloperHijinksWindow();


	private DeveloperHijinksWindow() : base()
	{
		this.OverrideBackgroundStyle = Game.defPanelTextWhite;
	}

	protected override void SubclassReinitializeForNewGame()
	{
	}

	protected override void SubclassInit()
	{
		this.AddButton( 250, 26, "Crafting", delegate
			{
				CraftingCategoryMenu.Instance.IsCurrentlyWorkingInGrimoreMode = false;
				CraftingCategoryMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
				CraftingCategoryMenu.Instance.SetSectionDisplay( CraftingCategoryMenu.CraftingCategory.Master );
			} );
		this.AddButton( 250, 26, "Unlocks", delegate
			{
				ViewUnlocksMenu.Instance.Show( UnlockablesView.DeveloperHijinks );
			} );
		this.AddButton( 250, 26, "Guardian Powers", delegate
			{
				// The world-map flag is passed twice, as is and negated, so the interface gets two
				// opposite flags for the same state.
				bool isOnWorldMap = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly;
				GuardianPowerInterface.Instance.Show( isOnWorldMap, !isOnWorldMap, FromWindowType.DeveloperHijinx );
			} );
		this.AddButton( 250, 26, "City Structure Config", delegate
			{
				// Acts as a toggle, closing the configuration window if it is drawing and opening
				// it otherwise.
				if ( CityStructureTypeDataConfigurationWindow.Instance.ShouldBeDrawnNextGUIFrame )
					CityStructureTypeDataConfigurationWindow.Instance.Close();
				else
					CityStructureTypeDataConfigurationWindow.Instance.Show();
			} );
		this.AddButton( 250, 26, "Cause Overlord Coronary", delegate
			{
				QueuedAbilityUse queue = QueuedAbilityUse.Create( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create( AbilityType.DevOnly_CauseOverlordCoronary) );
				Game.Instance.QueueAbilityUse( queue );
			} );
		this.AddButton( 250, 26, "Succeed Mission I'm In", delegate
			{
				Mission mission = EscapeMenu.Instance.GetLocalMission();
				// Clicking while not in a mission does nothing.
				if ( mission == null ) return;
				mission.SendMissionSuccessAbilityMessage();
			} );
		this.AddButton( 250, 26, "+50 CP", delegate
			{
				// Passes -1 where the other buttons pass the controlled entity's PrimaryKeyID.
				QueuedAbilityUse queue = QueuedAbilityUse.Create( -1, Ability.Create( AbilityType.DevOnly_DirectlyModifyCivilizationProgress ) );
				// Both CP buttons queue the same ability and differ only in the sign of
				// FloatMagnitude, +50 here and -50 below.
				queue.FloatMagnitude = 50;
				Game.Instance.QueueAbilityUse( queue );
			} );
		this.AddButton( 250, 26, "-50 CP", delegate
			{
				QueuedAbilityUse queue = QueuedAbilityUse.Create( -1, Ability.Create( AbilityType.DevOnly_DirectlyModifyCivilizationProgress ) );
				queue.FloatMagnitude = -50;
				Game.Instance.QueueAbilityUse( queue );
			} );
		this.AddButton( 350, 26, "Give Enchant", delegate
			{
				QueuedAbilityUse queue = QueuedAbilityUse.Create( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create( AbilityType.DevOnly_DirectlyModifyTotalCollectedEnchantPoints ) );
				// Sets the integer Magnitude, not the FloatMagnitude used by the CP buttons.
				queue.Magnitude = 133;
				Game.Instance.QueueAbilityUse( queue );
			} );
		this.AddButton( 350, 26, "Find Random Clue", delegate
			{
				QueuedAbilityUse queue = QueuedAbilityUse.Create( -1, Ability.Create( AbilityType.DevOnly_FindRandomClue ) );
				Game.Instance.QueueAbilityUse( queue );
			} );
		this.AddButton( 350, 26, "Unlock ALL Unlockables Right Now", delegate
			{
				// Writes every flag in the world's unlock array directly, without going through
				// the ability queue the other buttons use.
				for ( int i = 0; i < World.Instance.UnlockedConditionStates.Length; i++ )
				{
					World.Instance.UnlockedConditionStates[i] = true;
				}
			} );
		this.AddButton( 250, 26, "Cause CPU Aneurism", delegate
			{
				QueuedAbilityUse queue = QueuedAbilityUse.Create( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create( AbilityType.DevOnly_CauseLogicAneurism ) );
				Game.Instance.QueueAbilityUse( queue );
			} );

		// SetFromControls sizes the window from the buttons added above, so it has to come after
		// them.
		this.SetFromControls();
		this.SetX( 7 );
		this.SetY( 7 );
	}

	public void Show()
	{
		//Cannot open this *before* the world is generated
		if ( Game.Instance.RunStatus == RunStatus.GameStart ) return;

		//Only available in developer mode
		if ( !Game.Instance.IsDeveloperMode ) return;

		this.ShouldBeDrawnNextGUIFrame = true;
	}
	public void Close()
	{
		this.ShouldBeDrawnNextGUIFrame = false;
	}
}
