/*
 * Shows a paged grid of supply items, drawn from deployables, ability-based supplies and enchant
 * items, in one of several views: a full reference, where-to-find, supplies you are short on,
 * lesser supplies, and a developer view. Show stores the view and header, SetSectionDisplay
 * rebuilds the shared static currentSupplies list through ResetCurrentSupplies, and SetCurrentPage
 * rebuilds the controls for one page, fills each button and sizes the window to fit. Page size
 * follows the screen size through the row and column properties. SupplyItem holds the counts, name
 * and icon for one entry, fixed when the entry is built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ViewSuppliesMenu : AbstractZenmevelWindow {
	public static ViewSuppliesMenu Instance = new ViewSuppliesMenu();
	private const int ButtonWidth = 390;
	private const int ButtonHeight = 70;
	private const int AbsoluteMaxRows = 8;
	public static List<SupplyItem> currentSupplies = new List<SupplyItem>();
	ZenmevelButton btnPageBack = null;
	ZenmevelButton btnPageForward = null;
	ZenmevelButton btnUpLevel = null;
	ZenmevelButton btnClose = null;
	List<ZenmevelCraftingButton> referenceItems = new List<ZenmevelCraftingButton>();
	readonly ZenmevelCharacterDoubleBuffer tooltipBuffer = new ZenmevelCharacterDoubleBuffer();
	private string HeaderText = "";
	/// <summary>
	/// Starts in the developer view until Show sets another one.
	/// </summary>
	public SuppliesView SuppliesView = SuppliesView.DeveloperHijinks;
	private int currentPage = 0;
    private ViewSuppliesMenu() {
		this.AllowsDragging = false;
		this.IsWindowBackgroundDrawn = true;
		this.AllowsKeyboardNavigation = false;
	}
    protected override void SubclassReinitializeForNewGame() {
	}
	/// <summary>
	/// Keeps three button heights free for the toolbar and bottom row, and caps the result at
	/// AbsoluteMaxRows. For example, a height of 800 gives (800-210)/70 = 8 rows, and a height of
	/// 500 gives 290/70 = 4.
	/// </summary>
	private int CurrentNumberOfRows {
		get {
			int height = Game.Instance.ActualHeight - ( ButtonHeight * 3 );
			int rows = height / ButtonHeight;
			if ( rows > AbsoluteMaxRows )
				rows = AbsoluteMaxRows;
			return rows;
		}
	}
	
	/// <summary>
	/// Each column takes a 390-pixel button plus a 10-pixel gap, after an 80-pixel margin. For
	/// example, a width of 1280 gives 1200/400 = 3 columns.
	/// </summary>
	private int CurrentNumberOfColumns {
		get {
			return ( Game.Instance.ActualWidth - 80 ) / ( ButtonWidth + 10 ); 
		}
	}

	/// <summary>
	/// For example, 3 columns by 8 rows gives 24 items per page.
	/// </summary>
	private int CurrentItemsPerPage {
		get {
			return this.CurrentNumberOfColumns * this.CurrentNumberOfRows;
		}
	}
	
	#region Window Setup & Init
	/// <summary>
	/// Clears the window and recreates every control, including the bottom buttons, so the button
	/// fields point to new objects after each call. SetCurrentPage calls this on every page change.
	/// </summary>
	private void SetUpControls(int NumberOfItemsNeeded) {
		this.ClearAndResetWindowContent();
		referenceItems.Clear();
		BeginUnionedArea();
		int itemsPerPage = CurrentItemsPerPage;
		if ( itemsPerPage > NumberOfItemsNeeded ) //don't bother putting down 18 controls if there are only 3 we want
			itemsPerPage = NumberOfItemsNeeded;
		int rows = this.CurrentNumberOfRows;
		int rowCount = 0;
		for ( int i = 0; i < itemsPerPage; i++ ) {
			// Once a column holds the current row count, layout starts a new column.
			if ( rowCount == rows ) {
				rowCount = 0;
				EndLayoutColumnAndStartAnother();
			}
			referenceItems.Add(this.AddCraftingButton( ButtonWidth, ButtonHeight, "", null ));
			rowCount++;
		}
		EndUnionedArea();

		this.BeginRow();
		// The page buttons pass an unchecked index; SetCurrentPage clamps it.
		this.btnPageBack = this.AddButton( 150, 26, Language.Current.GetValue("ViewUnlocksMenu_btnPageBack"), delegate() {
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			ViewSuppliesMenu.Instance.SetCurrentPage(ViewSuppliesMenu.Instance.currentPage - 1);
		} );
		this.btnPageForward = this.AddButton( 150, 26, Language.Current.GetValue("ViewUnlocksMenu_btnPageForward"), delegate() {
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			ViewSuppliesMenu.Instance.SetCurrentPage(ViewSuppliesMenu.Instance.currentPage + 1);
		} );
		// Returns to the parent screen. The developer view opens DeveloperHijinksWindow; every
		// other view opens the ReferenceMenu section that matches it. Either way, this window is
		// then hidden.
		this.btnUpLevel = this.AddButton( 150, 26, Language.Current.GetValue("ViewUnlocksMenu_btnUpLevel"), delegate() {
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			if (this.SuppliesView == SuppliesView.DeveloperHijinks)
				DeveloperHijinksWindow.Instance.Show();
			else {
				ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
				switch (this.SuppliesView) {
					case SuppliesView.WhereToFind:
						ReferenceMenu.Instance.SetSectionDisplay(ReferenceMenu.ReferenceSection.WhereToFindThings);
						break;
					case SuppliesView.Reference:
						ReferenceMenu.Instance.SetSectionDisplay(ReferenceMenu.ReferenceSection.GiantEncyclopedia);
						break;
					case SuppliesView.VitalSuppliesYouAreShortOn:
						ReferenceMenu.Instance.SetSectionDisplay(ReferenceMenu.ReferenceSection.ThingsToDo);
						break;
					case SuppliesView.LessImportantSuppliesToPursue:
						ReferenceMenu.Instance.SetSectionDisplay(ReferenceMenu.ReferenceSection.OtherActivitiesOfInterest);
						break;
				}
			}
			ViewSuppliesMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
		});
		this.btnClose = this.AddButton( 150, 26, Language.Current.GetValue("ViewUnlocksMenu_btnClose"), delegate() {
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			this.ShouldBeDrawnNextGUIFrame = false;
		} );
		this.EndRow();

		this.SetFromControls();
	}

    protected override void SubclassInit() {
    }
	/// <summary>
	/// Hides the window when running as a multiplayer server, at game start, or while a multi-stage
	/// process is active.
	/// </summary>
	public override void PerformPreGUILogic() {
		bool isCampaign = Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.RunStatus != RunStatus.GameStart &&
								Game.Instance.CurrentMultiStageProcess == MultiStageProcessType.None;
		if ( !isCampaign )
			this.ShouldBeDrawnNextGUIFrame = false;
	}
    
    protected override void SubclassPreShow() {
    }

    protected override bool SubclassPreRender() {
		this.CenterWindow();
		return base.SubclassPreRender();
    }

	/// <summary>
	/// Rebuilds the sorted list for the current view, resets FadeInAmount to 0 and shows the first
	/// page.
	/// </summary>
	public void SetSectionDisplay( string HeaderText ) {
		this.HeaderText = HeaderText;
		//Retrieve the list of crafting recipes
		ResetCurrentSupplies(this.SuppliesView, true);
		FadeInAmount = 0;
		SetCurrentPage( 0 );
	}

	/// <summary>
	/// Clamps the page index into range. For example, with 50 supplies at 24 per page there are
	/// ceil(50/24) = 3 pages, so a request for page 5 shows page 2, which starts at item 48 and
	/// builds only 2 buttons. With an empty list there are 0 pages, so currentPage becomes -1, and
	/// both page buttons end up hidden.
	/// </summary>
	public void SetCurrentPage(int PageIndex) {
		float maxX = 0;
		float maxY = 0;
		this.currentPage = PageIndex;
		if ( this.currentPage < 0 )
			this.currentPage = 0;

		int itemsPerPage = CurrentItemsPerPage;
		int totalPages = Mathf.CeilToInt( (float)ViewSuppliesMenu.currentSupplies.Count / (float)itemsPerPage );
		if ( this.currentPage >= totalPages )
			this.currentPage = totalPages - 1;

		int firstItemIndex = this.currentPage * itemsPerPage;
		// Covers the empty-list case, where currentPage is -1 and the first index would be -24.
		// With the index at 0, itemsRemaining is 0 and no item buttons are built.
		if ( firstItemIndex < 0 )
			firstItemIndex = 0;

		int itemsRemaining = ViewSuppliesMenu.currentSupplies.Count - firstItemIndex;
		this.SetUpControls( itemsRemaining );

		int prevPage = this.currentPage - 1;
		int nextPage = this.currentPage + 1;
		if ( prevPage >= 0 )
			this.btnPageBack.IsVisible = true;
		else this.btnPageBack.IsVisible = false;
		if ( nextPage < totalPages )
			this.btnPageForward.IsVisible = true;
		else this.btnPageForward.IsVisible = false;

		this.btnUpLevel.IsVisible = true;
		this.ToolbarText = this.HeaderText;
		if ( totalPages > 1)
			this.ToolbarText += "    (" + ( this.currentPage + 1 ) + "/" + totalPages + ")";

		maxX = 0;
		maxY = 0;
		string tooltip = "";
		int numRecommendedItems = 0;
		// firstItemIndex works as a running index into currentSupplies and moves forward once per
		// button.
		for (int i = 0; i < referenceItems.Count; i++) {
			//If there are any crafting items left to display
			if (firstItemIndex < ViewSuppliesMenu.currentSupplies.Count) {
				SupplyItem CurrentSuppliesRecipe = ViewSuppliesMenu.currentSupplies[firstItemIndex];
				// Set up the button.
				ZenmevelCraftingButton D = referenceItems[i];
				D.IsVisible = true;
				tooltip = CurrentSuppliesRecipe.Name;
				D.Image = CurrentSuppliesRecipe.Image;
				D.MainText = tooltip;
				D.MainTextCharacterSize = 13f;
				// Clicks in the developer view, in a test world or developer mode, go to
				// AddDelegate, which checks its conditions again at click time. Every other click
				// opens a popup that shows the description, or a hidden-details message while
				// details are not visible.
				if ((World.Instance.IsTestWorld || Game.Instance.IsDeveloperMode) && this.SuppliesView == SuppliesView.DeveloperHijinks)
					D.SetClickDelegate(AddDelegate(CurrentSuppliesRecipe));
				else
					D.SetClickDelegate(delegate() {
						Game.Instance.ShowPopup(CurrentSuppliesRecipe.Name,
							CurrentSuppliesRecipe.AreDetailsVisible ? CurrentSuppliesRecipe.GetDescription(): 
							string.Format(Language.Current.GetValue("DetailsCurrentlyHidden"),CurrentSuppliesRecipe.Name)
						);
					});
				// Entries with visible details get the default button style; the others get no
				// style.
				if ( CurrentSuppliesRecipe.AreDetailsVisible ) D.Style = Game.defButton; else D.Style = null;
				// The target count depends on the view: the vital view uses the high-priority
				// count, the lesser view uses the low-priority count, and other views use the
				// larger of the two. For example, high 3 and low 5 gives 5.
				switch (this.SuppliesView) {
					case SuppliesView.VitalSuppliesYouAreShortOn:
						numRecommendedItems = CurrentSuppliesRecipe.NumberRecommendedHighPriority;
						break;
					case SuppliesView.LessImportantSuppliesToPursue:
						numRecommendedItems = CurrentSuppliesRecipe.NumberRecommendedLowPriority;
						break;
					default:
						numRecommendedItems = CurrentSuppliesRecipe.NumberRecommendedHighPriority;
						if (CurrentSuppliesRecipe.NumberRecommendedLowPriority > numRecommendedItems)
							numRecommendedItems = CurrentSuppliesRecipe.NumberRecommendedLowPriority;
						break;
				}
				// With no target, the button shows only the on-hand count, white if any are held
				// and gray if none. With a target, it shows both counts, green when the target is
				// met and red when short. For example, 2 held against 5 recommended is red.
				if (numRecommendedItems <= 0) {
					D.ErrorText = string.Format(Language.Current.GetValue("Crafting_NumberInInventory"), CurrentSuppliesRecipe.NumberOnHand);
					if (CurrentSuppliesRecipe.NumberOnHand > 0)
						D.ErrorColor = ColorMath.White;
					else D.ErrorColor = ColorMath.Gray;
				}
				else {
					D.ErrorText = string.Format(Language.Current.GetValue("Crafting_NumberInInventoryAndRecommended"), CurrentSuppliesRecipe.NumberOnHand, numRecommendedItems);
					if (CurrentSuppliesRecipe.NumberOnHand >= numRecommendedItems)
						D.ErrorColor = ColorMath.LightGreen;
					else D.ErrorColor = ColorMath.LightRed;
				}

				// Tracks the far edge of the item grid, which is used below to size the window.
				if ( D.childBounds.xMax > maxX )
					maxX = D.childBounds.xMax;
				if ( D.childBounds.yMax > maxY )
					maxY = D.childBounds.yMax;
			}
			firstItemIndex++;
		}

		// Adds each visible bottom button's width plus a 4-pixel gap. The window is as wide as the
		// larger of the grid and this button row.
		float minimumWidthNecessary = 0;
		if ( this.btnPageBack.IsVisible )	minimumWidthNecessary += this.btnPageBack.childBounds.width + 4;
		if ( this.btnPageForward.IsVisible )	minimumWidthNecessary += this.btnPageForward.childBounds.width + 4;
		if ( this.btnUpLevel.IsVisible )		minimumWidthNecessary += this.btnUpLevel.childBounds.width + 4;
		if ( this.btnClose.IsVisible )			minimumWidthNecessary += this.btnClose.childBounds.width + 4;
		if ( minimumWidthNecessary > maxX )
			maxX = minimumWidthNecessary;
		// Makes room for the button row and a 4-pixel gap; SetHeight then adds another 20 pixels.
		maxY += this.btnClose.childBounds.height + 4;

		this.SetWidth(Mathf.CeilToInt(maxX));
		this.SetHeight(Mathf.CeilToInt(maxY + 20));
		// Moves maxY back to the top of the button row, which sits 4 pixels below the grid.
		maxY -= this.btnClose.childBounds.height;

		// Places the buttons right to left from the right edge, with Close rightmost, then
		// UpLevel, Forward and Back. Hidden buttons take no space.
		this.AlignBottomButton( this.btnClose, ref maxX, maxY );
		this.AlignBottomButton( this.btnUpLevel, ref maxX, maxY );
		this.AlignBottomButton( this.btnPageForward, ref maxX, maxY );
		this.AlignBottomButton( this.btnPageBack, ref maxX, maxY );
	}

	/// <summary>
	/// Moves x left by the button's width, places the button there, then leaves a 4-pixel gap. x is
	/// passed by ref so the next button continues to its left.
	/// </summary>
	private void AlignBottomButton(ZenmevelButton Button, ref float x, float y) {
		if ( Button.IsVisible ) {
			x -= Button.childBounds.width;
			Button.childBounds.y = y;
			Button.childBounds.x = x;
			x -= 4;
		}
	}

	/// <summary>
	/// Cancel is routed to the up-level button if it is enabled and visible, otherwise to Close.
	/// Returning true marks the key as handled.
	/// </summary>
	protected override bool CustomHandleKeyboard( KeyBind Bind ) {
		switch ( Bind ) {
			case KeyBind.Menu_Cancel:
				//If this window is active
				if ( this.btnUpLevel.IsEnabled && this.btnUpLevel.IsVisible ) {
					ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = this.btnUpLevel;
					return true;
				}
				if ( this.btnClose.IsEnabled && this.btnClose.IsVisible ) {
					ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = this.btnClose;
					return true;
				}
				return false;
		}

		return false;
	}

	#endregion

	/// <summary>
	/// Takes the tier from the local continent, or from the chunk of the controlled entity when
	/// there is one. The three sources are appended in order. Locked deployables and ability
	/// supplies are skipped in the vital, lesser and where-to-find views, but enchant items are
	/// always added. The list is then filtered by priority and, if requested, sorted by Name with
	/// the culture-sensitive string.CompareTo.
	/// </summary>
	public static void ResetCurrentSupplies( SuppliesView ViewToResetFor, bool DoSorting) {
		currentSupplies.Clear();
		//Figure out the current tier we are at
		int tierLevelToUse = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk().GetCurrentContinentTier();
		if ( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null )
			tierLevelToUse = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.GetEffectiveChunkTier();
		for (int i = 0; i < GameEntityTypeData.DeployableItems.Count; i++) {
			GameEntityTypeData D = GameEntityTypeData.DeployableItems[i];
			switch (ViewToResetFor) {
				case SuppliesView.VitalSuppliesYouAreShortOn:
				case SuppliesView.LessImportantSuppliesToPursue:
				case SuppliesView.WhereToFind:
					if (!D.GetHasBeenUnlockedInCurrentWorld( tierLevelToUse ))
						continue;
					break;
			}
			currentSupplies.Add(new SupplyItem(D, tierLevelToUse, Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity));
		}

		for (int i = 0; i < AbilityTypeData.SupplyItems.Count; i++) {
			AbilityTypeData A = AbilityTypeData.SupplyItems[i];
			switch (ViewToResetFor) {
				case SuppliesView.VitalSuppliesYouAreShortOn:
				case SuppliesView.LessImportantSuppliesToPursue:
				case SuppliesView.WhereToFind:
					if (!A.GetHaveAllCraftingMaterialsBeenUnlocked( tierLevelToUse ))
						continue;
					break;
			}
			currentSupplies.Add(new SupplyItem(A, tierLevelToUse, Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity));
		}

		for (int i = 0; i < InventoryItemTypeData.SupplyItems.Count; i++) {
			InventoryItemTypeData E = InventoryItemTypeData.SupplyItems[i];
			currentSupplies.Add(new SupplyItem(E, tierLevelToUse, Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity));
		}

		// Walks backwards so RemoveAt does not shift the items still to be checked. Only the vital
		// and lesser views filter here.
		for (int i = currentSupplies.Count - 1; i >= 0; i--) {
			switch (ViewToResetFor) {
				case SuppliesView.VitalSuppliesYouAreShortOn:
					if (!currentSupplies[i].GetIsConsideredHighPriorityItem())
						currentSupplies.RemoveAt(i);
					break;
				case SuppliesView.LessImportantSuppliesToPursue:
					if (!currentSupplies[i].GetIsConsideredLowPriorityItem())
						currentSupplies.RemoveAt(i);
					break;
			}
		}

		//Sort the supplies by name
		if (DoSorting)
			currentSupplies.Sort(delegate (SupplyItem t1, SupplyItem t2) {
				return t1.Name.CompareTo(t2.Name);
			});
	}

	/// <summary>
	/// Checks its conditions when the click happens, not when the delegate is made: not at game
	/// start, single player only, and a test world or developer mode.
	/// </summary>
	private ZenmevelButtonClickDelegate AddDelegate(SupplyItem Data) {
		return delegate () {
			//Safeguards
			if (Game.Instance.RunStatus == RunStatus.GameStart)
				return;
			if (!(Game.Instance.ProcessMode == ProcessMode.SinglePlayer))
				return;
			if (!(World.Instance.IsTestWorld || Game.Instance.IsDeveloperMode))
				return;
			Data.DebugOnly_Grant100();
		};
	}

	/// <summary>
	/// The view is stored before SetSectionDisplay because ResetCurrentSupplies reads
	/// this.SuppliesView. A value that matches no case sets the flag and view but leaves the list
	/// and page as they were.
	/// </summary>
	public void Show(SuppliesView SuppliesView) {
		this.ShouldBeDrawnNextGUIFrame = true;
		this.SuppliesView = SuppliesView;
		switch (SuppliesView) {
			case SuppliesView.DeveloperHijinks:
				SetSectionDisplay(Language.Current.GetValue("ViewSuppliesMenu_HeaderFromDeveloperHijinks"));
				break;
			case SuppliesView.Reference:
				SetSectionDisplay(Language.Current.GetValue("Ref_SuppliesManifestComplete_Name"));
				break;
			case SuppliesView.WhereToFind:
				SetSectionDisplay(Language.Current.GetValue("Ref_WhereToFindSupplies_Name"));
				break;
			case SuppliesView.VitalSuppliesYouAreShortOn:
				SetSectionDisplay(Language.Current.GetValue("Ref_VitalSuppliesYouAreShortOn_Name"));
				break;
			case SuppliesView.LessImportantSuppliesToPursue:
				SetSectionDisplay(Language.Current.GetValue("Ref_OtherSuppliesToFind_Name"));
				break;
		}
	}
}
/// <summary>
/// Each constructor fills exactly one of the three source fields. That field decides what
/// GetDescription returns, and the name, icon and counts are copied at construction time.
/// </summary>
public class SupplyItem {
	public GameEntityTypeData DeployableItem;
	public AbilityTypeData AbilityBasedItem;
	public InventoryItemTypeData EnchantItem;
	public string Name;
	public IGameImage Image;
	public bool AreDetailsVisible = false;
	public int NumberOnHand = 0;
	public int NumberRecommendedHighPriority = 0;
	public int NumberRecommendedLowPriority = 0;
	public SupplyItem(GameEntityTypeData DeployableItem, int CurrentTier, GameEntity Entity) {
		this.DeployableItem = DeployableItem;
		Name = DeployableItem.Name;
		Image = this.DeployableItem.DeployableIcon;
		// Deployables show details once unlocked for the tier, ability supplies once all their
		// crafting materials are unlocked, and enchant items always.
		AreDetailsVisible = this.DeployableItem.GetHasBeenUnlockedInCurrentWorld(CurrentTier);
		// NumberOnHand stays 0 when there is no entity or no inventory.
		if (Entity != null && Entity.Inventory != null) NumberOnHand = Entity.Inventory.GetAmountsOfItemsThatCanCastThisSpell(this.DeployableItem.Type);
		NumberRecommendedHighPriority = this.DeployableItem.NumberOfHighPriorityDeployableItemsToHave;
		NumberRecommendedLowPriority = this.DeployableItem.NumberOfLowPriorityDeployableItemsToHave;
	}
	public SupplyItem(AbilityTypeData AbilityBasedItem, int CurrentTier, GameEntity Entity) {
		this.AbilityBasedItem = AbilityBasedItem;
		Name = AbilityBasedItem.GetAbilityName(CurrentTier);
		Image = this.AbilityBasedItem.Icon;
		AreDetailsVisible = this.AbilityBasedItem.GetHaveAllCraftingMaterialsBeenUnlocked( CurrentTier );
		if (Entity != null && Entity.Inventory != null) NumberOnHand = Entity.Inventory.GetAmountsOfItemsThatCanCastThisSpell(this.AbilityBasedItem.RawType);
		NumberRecommendedHighPriority = this.AbilityBasedItem.NumberOfHighPrioritySupplyItemsToHave;
		NumberRecommendedLowPriority = this.AbilityBasedItem.NumberOfLowPrioritySupplyItemsToHave;
	}
	public SupplyItem(InventoryItemTypeData EnchantItem, int CurrentTier, GameEntity Entity) {
		this.EnchantItem = EnchantItem;
		Name = EnchantItem.Name;
		Image = this.EnchantItem.BaseIcon;
		AreDetailsVisible = true;
		if (Entity != null && Entity.Inventory != null)  NumberOnHand = Entity.GetCountOfEnchantType(this.EnchantItem.Type);
		NumberRecommendedHighPriority = this.EnchantItem.NumberOfHighPrioritySupplyItemsToHave;
		NumberRecommendedLowPriority = this.EnchantItem.NumberOfLowPrioritySupplyItemsToHave;
	}
	public void DebugOnly_Grant100() {
	}
	/// <summary>
	/// Returns the source's description, then a blank line and where-to-find text for deployables
	/// and abilities. Returns an empty string when no source is set.
	/// </summary>
	public string GetDescription() {
		if (DeployableItem != null) return DeployableItem.EntityDescriptionForCraftingAndInventory + "\n\n" + DeployableItem.WhereToFindDescription;
		else if (AbilityBasedItem != null) return AbilityBasedItem.GetAbilityDescription() + "\n\n" + AbilityBasedItem.WhereToFindDescription;
		else if (EnchantItem != null) return EnchantItem.SupplyDescription;
		else return "";
	}
	/// <summary>
	/// For example, 3 recommended with 1 held is high priority.
	/// </summary>
	public bool GetIsConsideredHighPriorityItem() {
		return NumberRecommendedHighPriority > NumberOnHand;
	}
	/// <summary>
	/// High-priority items are excluded, so the vital and lesser views never list the same item.
	/// For example, with high 0, low 4 and 2 held, the item is low priority; if high were 3, it
	/// would be high priority only.
	/// </summary>
	public bool GetIsConsideredLowPriorityItem() {
		if (this.GetIsConsideredHighPriorityItem()) return false;
		return NumberRecommendedLowPriority > NumberOnHand;
	}
}
