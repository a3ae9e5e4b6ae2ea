/*
 * Shows a window with a paged grid of unlock conditions, filtered by the chosen UnlockablesView.
 * Show stores the view and a header. SetSectionDisplay refills the shared static currentUnlocks
 * list through ResetCurrentUnlocks, and SetCurrentPage clamps the page, rebuilds the buttons with
 * SetUpControls, fills them from the list, then sizes the window and right-aligns the bottom
 * buttons. The grid size comes from the current screen size, so items per page can differ between
 * calls. currentUnlocks is public and static, so any caller of ResetCurrentUnlocks changes what
 * the next page refresh shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ViewUnlocksMenu : AbstractZenmevelWindow {
    /// <summary>
    /// The constructor is private, so Instance is the only window, and the page and up-level
    /// delegates go through it.
    /// </summary>
    private ViewUnlocksMenu() {
        AllowsDragging = false;
        IsWindowBackgroundDrawn = true;
        AllowsKeyboardNavigation = false;
    }
    public static ViewUnlocksMenu Instance = new ViewUnlocksMenu();

    protected override void SubclassReinitializeForNewGame() { }

    private const int ButtonWidth = 390;
    private const int ButtonHeight = 70;
    private const int AbsoluteMaxRows = 8;
    /// <summary>
    /// Rows that fit vertically after 210 pixels of margin, capped at 8: a height of 1080 gives 870
    /// / 70 = 12, so 8 rows; a height of 600 gives 390 / 70 = 5 rows.
    /// </summary>
    private int CurrentNumberOfRows { get { 
        int Result = ( Game.Instance.ActualHeight - 210 )   / ButtonHeight;
        if ( Result > AbsoluteMaxRows ) Result = AbsoluteMaxRows;
        return Result;
    } }
    /// <summary>
    /// Each column takes the button width plus a 10 pixel gap after 80 pixels of margin: a width of
    /// 1920 gives 1840 / 400 = 4 columns, so 4 * 8 = 32 items per page.
    /// </summary>
    private int CurrentNumberOfColumns { get { 
        return ( Game.Instance.ActualWidth - 80 )  / ( ButtonWidth + 10 ); 
    } }
    private int CurrentItemsPerPage { get {
        return ( CurrentNumberOfColumns * CurrentNumberOfRows );
    } }

	/// <summary>
	/// Filled by ResetCurrentUnlocks and read by SetCurrentPage. Page slices are index ranges into
	/// this list, so it must not change between building and filling the buttons.
	/// </summary>
	public static List<UnlockConditionTypeData> currentUnlocks = new List<UnlockConditionTypeData>();
    
    private ZenmevelButton btnPageBack = null;
    private ZenmevelButton btnPageForward = null;
    private ZenmevelButton btnUpLevel = null;
    private ZenmevelButton btnClose = null;

    /// <summary>
    /// The item buttons for the page on screen, rebuilt on each page change; button i shows
    /// currentUnlocks[firstIndex + i].
    /// </summary>
    private List<ZenmevelCraftingButton> referenceItems = new List<ZenmevelCraftingButton>();

    private readonly ZenmevelCharacterDoubleBuffer tooltipBuffer = new ZenmevelCharacterDoubleBuffer();

    private string HeaderText = "";

    /// <summary>
    /// Chooses the filter in ResetCurrentUnlocks, what an item click does, and where the up-level
    /// button returns to.
    /// </summary>
    public UnlockablesView UnlockablesView = UnlockablesView.DeveloperHijinks;

    private int currentPage = 0;
    /// <summary>
    /// Clears the window and builds up to one page of item buttons in column-major order, starting
    /// a new column after each full set of rows. With 8 rows and 10 items there is a column of 8
    /// and a column of 2. Below the grid goes one row of four bottom buttons, and SetFromControls
    /// runs last.
    /// </summary>
    private void SetUpControls( int NumberOfItemsNeeded ) {
        ClearAndResetWindowContent();
        referenceItems.Clear();

        BeginUnionedArea();

        int itemsPerPage = CurrentItemsPerPage;

        // On the last page only the remaining items get buttons, so no blank buttons are created.
        if ( itemsPerPage > NumberOfItemsNeeded ) itemsPerPage = NumberOfItemsNeeded;

        int rows = CurrentNumberOfRows;
        for ( int rowsOnThisColumn = 0, i = 0; i < itemsPerPage; i++ ) {
            if ( rowsOnThisColumn == rows ) {
                rowsOnThisColumn = 0;
                EndLayoutColumnAndStartAnother();
            }
            referenceItems.Add( AddCraftingButton( ButtonWidth, ButtonHeight, "", null ) );
            rowsOnThisColumn++;
        }

        EndUnionedArea();
        
        BeginRow();

        // The page buttons only pass a new index to SetCurrentPage, which clamps it to the valid
        // range.
        btnPageBack = AddButton( 150, 26, Language.Current.GetValue( "ViewUnlocksMenu_btnPageBack" ), delegate() {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );

            Instance.SetCurrentPage( Instance.currentPage - 1 );
        } );

        btnPageForward = AddButton( 150, 26, Language.Current.GetValue( "ViewUnlocksMenu_btnPageForward" ), delegate() {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );

            Instance.SetCurrentPage( Instance.currentPage + 1 );
        } );

        // Returns to the developer window, or reopens ReferenceMenu at the section that matches
        // the view. Views without a case reopen ReferenceMenu without changing its section. This
        // window closes in both paths.
        btnUpLevel = AddButton( 150, 26, Language.Current.GetValue( "ViewUnlocksMenu_btnUpLevel" ), delegate() {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );

            if ( this.UnlockablesView == UnlockablesView.DeveloperHijinks )
                DeveloperHijinksWindow.Instance.Show();
            else {
                ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
                switch ( this.UnlockablesView ) {
                    case UnlockablesView.ReferenceAll: ReferenceMenu.Instance.SetSectionDisplay( ReferenceMenu.ReferenceSection.GiantEncyclopedia ); break;
                    case UnlockablesView.VitalUnlockablesToPursue: ReferenceMenu.Instance.SetSectionDisplay( ReferenceMenu.ReferenceSection.ThingsToDo ); break;
                    case UnlockablesView.LessImportantUnlockablesToPursue: ReferenceMenu.Instance.SetSectionDisplay( ReferenceMenu.ReferenceSection.OtherActivitiesOfInterest ); break;
                    default: break;
                }
            }

            Instance.ShouldBeDrawnNextGUIFrame = false;
        } );

        btnClose = AddButton( 150, 26, Language.Current.GetValue( "ViewUnlocksMenu_btnClose" ), delegate() {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );

            ShouldBeDrawnNextGUIFrame = false;
        } );

        EndRow();

        SetFromControls();
    }

    #region ExtraSubclassSpecifics
    protected override void SubclassInit() { }

    public override void PerformPreGUILogic() {
        // The window closes itself on a multiplayer server, at game start, or while a multi-stage
        // process is running.
        bool input = 
            !(Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.RunStatus != RunStatus.GameStart) ||
            Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None;

        if (input)
            ShouldBeDrawnNextGUIFrame = false;
    }
    protected override void SubclassPreShow() { }
    /// <summary>
    /// The size changes with each page, so the window is centered again before every render.
    /// </summary>
    protected override bool SubclassPreRender() {
        CenterWindow();

        return base.SubclassPreRender();
    }
    #endregion

    /// <summary>
    /// The list is rebuilt, sorted, for the UnlockablesView already stored, so that field must be
    /// set before this call, as Show does. The page then goes back to 0.
    /// </summary>
    public void SetSectionDisplay(string HeaderText) {
        this.HeaderText = HeaderText;

        ResetCurrentUnlocks( UnlockablesView, true );

        FadeInAmount = 0; //This is to force the window to go completely semi-opaque as it reloads
        SetCurrentPage( 0 );
    }
    public void SetCurrentPage( int PageIndex ) {
        this.currentPage = PageIndex;
        if ( currentPage < 0 ) currentPage = 0;
        int currentItemsPerPage = this.CurrentItemsPerPage;
        // This is the page count, not the last index: 70 unlocks at 32 per page gives ceil(2.19) =
        // 3 pages, indices 0 to 2.
        int maxPageIndex = Mathf.CeilToInt( (float)currentUnlocks.Count / (float)currentItemsPerPage );
        // With an empty list the page count is 0 and currentPage becomes -1. The firstIndex clamp
        // below then gives 0, and SetUpControls builds no item buttons.
        if ( currentPage >= maxPageIndex )
            currentPage = maxPageIndex - 1;

        int firstIndex = currentPage * currentItemsPerPage;
        if ( firstIndex < 0 ) firstIndex = 0;

        // For the example's page index 2, 70 - 64 = 6 buttons are built.
        SetUpControls( currentUnlocks.Count - firstIndex );

        int prevPage = currentPage - 1;
        int nextPage = currentPage + 1;

        // Back shows only past the first page, and forward only while a later page exists.
        if ( prevPage >= 0 )
            btnPageBack.IsVisible = true;
        else
            btnPageBack.IsVisible = false;

        if ( nextPage < maxPageIndex )
            btnPageForward.IsVisible = true;
        else
            btnPageForward.IsVisible = false;

        btnUpLevel.IsVisible = true;

        this.ToolbarText = HeaderText;
        // The page counter is added only with more than one page, as in "(2/3)".
        if ( maxPageIndex > 1 )
            this.ToolbarText += "    (" + ( currentPage + 1 ) + "/" + maxPageIndex + ")";

        float maxWidth = 0, maxHeight = 0;

        int ongoingIndex = firstIndex;
        string ongoingText = "";

        // ongoingIndex walks the list from firstIndex in step with the buttons.
        for ( int i = 0; i < referenceItems.Count; i++ ) {
            if ( ongoingIndex < currentUnlocks.Count ) {
                UnlockConditionTypeData data = currentUnlocks[ongoingIndex];
                ZenmevelCraftingButton referenceItem = referenceItems[i];

                referenceItem.IsVisible = true;
                ongoingText = data.GetName(true);
                referenceItem.Image = data.Image;
                referenceItem.MainText = ongoingText;
                referenceItem.MainTextCharacterSize = 13;

                // data is declared inside the loop, so each delegate captures its own entry. Items
                // unlock on click only in the developer view and only on a test world or in
                // developer mode; otherwise a click shows a popup with the name and description.
                if ( ( World.Instance.IsTestWorld || Game.Instance.IsDeveloperMode ) && this.UnlockablesView == UnlockablesView.DeveloperHijinks ) {
                    referenceItem.SetClickDelegate( AddDelegate( data ) );
                } else {
                    referenceItem.SetClickDelegate( delegate() { Game.Instance.ShowPopup( data.GetName( false ), data.GetDescription( true ) ); } );
                }

                // Entries not yet unlocked use Game.defButton; unlocked entries have Style set to
                // null.
                if ( !data.GetHasBeenUnlockedInCurrentWorld() ) {
                    referenceItem.Style = Game.defButton;
                } else
                    referenceItem.Style = null;
                // Tracks the furthest right and bottom edges of the item buttons to size the
                // window.
                if ( referenceItem.childBounds.xMax > maxWidth ) maxWidth = referenceItem.childBounds.xMax;
                if ( referenceItem.childBounds.yMax > maxHeight ) maxHeight = referenceItem.childBounds.yMax;
            }
            ongoingIndex++;
        }
        // Width of the bottom row: each visible button plus a 4 pixel gap. The window takes
        // whichever is wider, this row or the grid.
        float bottomButtonXCoord = 0;

        //add the width of the two page control buttons
        if ( btnPageBack.IsVisible )
            bottomButtonXCoord += btnPageBack.childBounds.width + 4;
        if ( btnPageForward.IsVisible )
            bottomButtonXCoord += btnPageForward.childBounds.width + 4;
        if ( btnUpLevel.IsVisible )
            bottomButtonXCoord += btnUpLevel.childBounds.width + 4;
        if ( btnClose.IsVisible )
            bottomButtonXCoord += btnClose.childBounds.width + 4;

        if ( bottomButtonXCoord > maxWidth ) maxWidth = bottomButtonXCoord;

        // Adds one bottom-button row, plus its gap, to the grid height.
        maxHeight += btnClose.childBounds.height + 4;

        SetWidth( Mathf.CeilToInt( maxWidth ) );
        SetHeight( Mathf.CeilToInt( maxHeight + 20 ) ); //plus a smidge for the toolbar text

        //Now align from the right
        maxHeight -= btnClose.childBounds.height;

        // Places the buttons right to left from the window's right edge, in the order Close, Up,
        // Forward, Back, at the row just under the grid. Hidden buttons are skipped and leave no
        // gap.
        AlignBottomButton( btnClose, ref maxWidth, maxHeight );
        AlignBottomButton( btnUpLevel, ref maxWidth, maxHeight ); 
        AlignBottomButton( btnPageForward, ref maxWidth, maxHeight );
        AlignBottomButton( btnPageBack, ref maxWidth, maxHeight );
    }
    /// <summary>
    /// x is passed by ref so the calls chain. With x = 1600 and a 150 wide button, the button goes
    /// at 1450 and x becomes 1446 for the next one.
    /// </summary>
    private void AlignBottomButton( ZenmevelButton Button, ref float x, float y ) {
        if ( Button.IsVisible ) {
            x -= Button.childBounds.width;
            Button.childBounds.y = y;
            Button.childBounds.x = x;
            x -= 4;
        }
    }

    #region SubclassKeyboard
    /// <summary>
    /// Cancel marks the up-level button, or the close button if the up-level one is unusable, as
    /// the control that last received the confirm press. Any other key returns false, as does
    /// Cancel when neither button is usable.
    /// </summary>
    protected override bool CustomHandleKeyboard( KeyBind Bind ) {
        switch ( Bind ) {
            case KeyBind.Menu_Cancel:
                if ( btnUpLevel.IsEnabled && btnUpLevel.IsVisible ) {
                    ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = btnUpLevel;
                    return true;
                }
                if ( btnClose.IsEnabled && btnClose.IsVisible ) {
                    ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = btnClose;
                    return true;
                }
                return false;

            default: return false;
        }
    }
    #endregion

    /// <summary>
    /// Clears and refills the shared list. The depth limit is the local continent's tier, replaced
    /// by the current chunk's effective tier when the controlled entity is in a chunk.
    /// </summary>
    public static void ResetCurrentUnlocks(UnlockablesView ViewToResetFor, bool DoSorting) {
        ViewUnlocksMenu.currentUnlocks.Clear();

        int highestAllowedDepthLevel = Game.Instance.LocalPlayerAccount.GetLocalContinentEvenIfNotInChunk().GetCurrentContinentTier();
        if ( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null )
            highestAllowedDepthLevel = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.GetEffectiveChunkTier();

        UnlockConditionTypeData data;
        // This walks the enum from its first value up to Length, not counting it, and uses
        // each value as an index into Lookup. It depends on the enum being contiguous and in the
        // same order as Lookup.
        for ( UnlockConditionType i = UnlockConditionType.KillEnemy_GiantAmoeba_8; i < UnlockConditionType.Length; i++ ) {
            data = UnlockConditionTypeData.Lookup[(int)i];

            if ( data.IsHiddenUnlock ) continue; //this applies across the board

            // The developer and reference-all views take every entry that is not hidden, and the
            // counting views split entries by unlocked state. Inside a switch, continue skips to
            // the next loop value, so the entry is not added.
            switch ( ViewToResetFor ) {
                case UnlockablesView.DeveloperHijinks:
                case UnlockablesView.ReferenceAll:
                    break; //apply no further restrictions for now
                case UnlockablesView.IncompleteCountingOnly:
                    if ( data.GetHasBeenUnlockedInCurrentWorld() ) continue;
                    break;
                case UnlockablesView.CompleteCountingOnly:
                    if ( !data.GetHasBeenUnlockedInCurrentWorld() ) continue;
                    break;
                case UnlockablesView.VitalUnlockablesToPursue:
                case UnlockablesView.LessImportantUnlockablesToPursue:
                    if ( !data.GetShouldAppearOnThingsToDoList() ) continue; //this is the actual source check
                    //But also this one
                    if ( data.GetHasBeenUnlockedInCurrentWorld() ) continue;
                    // The to-pursue views also drop entries that are already unlocked, deeper than
                    // the limit, or tied to an entity, region or mission that is still locked. At
                    // tier 3, an entry with depth 5 is dropped (5 > 4) and one with depth 4 is
                    // kept.
                    if ( data.RequiredChunkTier > highestAllowedDepthLevel ) continue;
                    if ( data.RelatedGameEntityTypeData != null && !data.RelatedGameEntityTypeData.GetHasBeenUnlockedInCurrentWorld( highestAllowedDepthLevel ) ) continue;
                    if ( data.RelatedSuperRegionTypeData != null && !data.RelatedSuperRegionTypeData.IsUnlockedCalculated ) continue;
                    if ( data.RelatedMissionTypeData != null && !data.RelatedMissionTypeData.GetHasBeenUnlockedInCurrentWorld(false) ) continue;
                    //Below depth level 5, ignore anything more than one depth level past the current one
                    if ( highestAllowedDepthLevel < 5 && data.DepthThatMustBeReached > highestAllowedDepthLevel+1 ) continue;

                    // The importance test splits the to-pursue entries, so an entry lands in
                    // exactly one of the two lists.
                    switch ( ViewToResetFor ) {
                        case UnlockablesView.VitalUnlockablesToPursue: //These are things that have been designated as important in the UnlockConditionTypeData
                            if ( !data.IsPositiveUnlockableOfImportance() ) continue;
                            break;
                        case UnlockablesView.LessImportantUnlockablesToPursue:
                            if ( data.IsPositiveUnlockableOfImportance() ) continue;
                            break;
                    }



                    break;
            }


			// A view with no case in the switch adds every entry that is not hidden.
			ViewUnlocksMenu.currentUnlocks.Add( data );
		}


        if ( !DoSorting ) return;

        // Ascending order by continents, then missions, then kill count, then chunk tier, with the
        // name breaking ties.
        ViewUnlocksMenu.currentUnlocks.Sort(
            delegate( UnlockConditionTypeData t1, UnlockConditionTypeData t2 ) {
                int comparison = t1.NumberOfContinentsThatMustBeReached.CompareTo( t2.NumberOfContinentsThatMustBeReached );
                if ( comparison != 0 ) return comparison;

                comparison = t1.NumberOfMissionsThatMustBeWon.CompareTo( t2.NumberOfMissionsThatMustBeWon );
                if ( comparison != 0 ) return comparison;

                comparison = t1.NumberToKill.CompareTo( t2.NumberToKill );
                if ( comparison != 0 ) return comparison;

                comparison = t1.RequiredChunkTier.CompareTo( t2.RequiredChunkTier );
                if ( comparison != 0 ) return comparison;

                comparison = t1.GetName().CompareTo( t2.GetName() );
                return comparison;
            }
        );
    }

    /// <summary>
    /// The conditions are checked again at click time: no action at game start, outside single
    /// player, or without a test world or developer mode. The list is not rebuilt after the unlock.
    /// </summary>
    private ZenmevelButtonClickDelegate AddDelegate( UnlockConditionTypeData Data ) {
        return delegate() {
            if ( Game.Instance.RunStatus == RunStatus.GameStart ) return;
            if ( Game.Instance.ProcessMode != ProcessMode.SinglePlayer ) return;
            if ( !World.Instance.IsTestWorld && !Game.Instance.IsDeveloperMode ) return;

            Data.DebugOnly_Unlock();
        };
    }

    /// <summary>
    /// The two counting-only views have no case here, so for them the list and page are not
    /// rebuilt; the window shows what the last build left.
    /// </summary>
    public void Show( UnlockablesView UnlockablesView ) {
        ShouldBeDrawnNextGUIFrame = true;

        this.UnlockablesView = UnlockablesView;

        switch(UnlockablesView) {
            case UnlockablesView.DeveloperHijinks: 
                SetSectionDisplay( Language.Current.GetValue( "ViewUnlocksMenu_HeaderFromDeveloperHijinks" ) );
                break;
            case UnlockablesView.ReferenceAll: 
                SetSectionDisplay( Language.Current.GetValue( "Ref_UnlocksDigest_Name" ) );
                break;
            case UnlockablesView.VitalUnlockablesToPursue: 
                SetSectionDisplay( Language.Current.GetValue( "Ref_UnlocksToDo_Name" ) );
                break;
            case UnlockablesView.LessImportantUnlockablesToPursue: 
                SetSectionDisplay( Language.Current.GetValue( "Ref_OtherUnlocks_Name" ) );
                break;
        }
    }
}
