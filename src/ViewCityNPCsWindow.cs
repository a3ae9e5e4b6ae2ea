/*
 * Shows a paged grid of the NPCs living in the settlement on the continent where the local
 * player's controlled entity stands. Show checks that a settlement exists and calls
 * SetSectionDisplay, which rebuilds npcsList through ResetCurrentNPCs and then calls
 * SetCurrentPage. SetCurrentPage clamps the page and calls SetUpControls to rebuild one crafting
 * button per visible NPC plus a bottom row of navigation buttons. It then fills each button with
 * the NPC's portrait and text, sizes the window to fit, and places the bottom row from right to
 * left. PerformPreGUILogic hides the window on the server, at game start, or while a multi-stage
 * process runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ViewCityNPCsWindow : AbstractZenmevelWindow
{
    //columns are 430
    private const int ButtonWidth = 420;
    /// <summary>
    /// Row count is the usable screen height divided by this value, so it sets both the button
    /// height and the vertical step between buttons.
    /// </summary>
    private const int ButtonHeight = 140;
    /// <summary>
    /// Caps the row count on tall screens: a height of 1600 gives (1600 - 210) / 140 = 9 rows,
    /// which is clamped to 8.
    /// </summary>
    private const int AbsoluteMaxRows = 8;

    //singleton pattern
    public static ViewCityNPCsWindow Instance = new ViewCityNPCsWindow();
    /// <summary>
    /// The constructor is private because the static Instance is the only copy. It turns off
    /// dragging and keyboard navigation and draws the background.
    /// </summary>
    private ViewCityNPCsWindow()
    {
        this.AllowsDragging = false;
        this.IsWindowBackgroundDrawn = true;
        this.AllowsKeyboardNavigation = false;
    }

    #region Subclass methods
    /// <summary>
    /// Empties the NPC list and detaches the mouseover delegates that capture NPC IDs, so nothing
    /// from the previous game stays reachable through the buttons.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
        this.npcsList.Clear();
        this.ClearReferencesToAnyNPCSFromControls();
        this.isWaitingOnResponseFromServer = false;
    }
    /// <summary>
    /// Only mouseover delegates are nulled here. It runs before the buttons are cleared and
    /// rebuilt.
    /// </summary>
    private void ClearReferencesToAnyNPCSFromControls()
    {
        for ( int i = 0; i < this.referenceItems.Count; i++ )
        {
            if ( this.referenceItems[i] != null )
                this.referenceItems[i].SetMouseoverDelegate( null );
        }
    }

    //This window handles its own pagination by storing pre-built buttons
    private int CurrentNumberOfRows
    {
        get
        {
            // Integer division: a height of 1080 gives (1080 - 210) / 140 = 6 rows.
            int rows = ((Game.Instance.ActualHeight - 210) / ButtonHeight);

            if ( rows > AbsoluteMaxRows )
                rows = AbsoluteMaxRows; //clamp for UI reasons

            return rows;
        }
    }
    private int CurrentNumberOfColumns
    {
        get
        {
            // Integer division by the 430-pixel column width: a width of 1920 gives 1840 / 430 = 4
            // columns, so 4 × 6 = 24 items per page at 1920×1080.
            return (Game.Instance.ActualWidth - 80) / 430;
        }
    }

    private int CurrentItemsPerPage
    {
        get
        {
            return this.CurrentNumberOfColumns * this.CurrentNumberOfRows;
        }
    }

    /// <summary>
    /// Rebuilds every control from scratch. The buttons start out empty, and SetCurrentPage fills
    /// them in afterwards.
    /// </summary>
    private void SetUpControls( int NumberOfItemsNeeded )
    {
        this.ClearReferencesToAnyNPCSFromControls();
        this.ClearAndResetWindowContent();
        this.referenceItems.Clear();

        //use unioning, so that we save some calcs on redrawing
        this.BeginUnionedArea();
        int itemsPerPage = this.CurrentItemsPerPage;
        // On the last page fewer buttons are built. For example, 30 NPCs at 24 per page leaves 6
        // buttons on page two.
        if ( itemsPerPage > NumberOfItemsNeeded )
            itemsPerPage = NumberOfItemsNeeded; //clamp for UI reasons
        int rowMax = this.CurrentNumberOfRows;
        // Buttons fill a column from top to bottom. When rowCurrent reaches rowMax, a new layout
        // column starts before the next button is added, so 10 items with 6 rows give columns of 6
        // and 4.
        for ( int i = 0, rowCurrent = 0; i < itemsPerPage; i++ )
        {
            if ( rowCurrent == rowMax )
            {
                rowCurrent = 0;
                this.EndLayoutColumnAndStartAnother();
            }

            this.referenceItems.Add( this.AddCraftingButton( ButtonWidth, ButtonHeight, "", null ) );
            rowCurrent++;
        }
        this.EndUnionedArea();

        //Bottom row
        this.BeginRow();
        {
            // The four bottom buttons are added in this order. AlignBottomButton later moves them
            // into place from the right edge.
            this.btnPageBack = AddButton( 150, 26, Language.Current.GetValue( "ViewCityNPCsWindow_btnPageBack" ),
            delegate () //click
            {
                Game.Instance.PlaySound( "TabChange", SoundType.Interface );
                this.SetCurrentPage( this.currentPage - 1 );
            } );

            this.btnPageForward = AddButton( 150, 26, Language.Current.GetValue( "ViewCityNPCsWindow_btnPageForward" ),
            delegate () //click
            {
                Game.Instance.PlaySound( "TabChange", SoundType.Interface );
                this.SetCurrentPage( this.currentPage + 1 );
            } );

            this.btnUpLevel = AddButton( 150, 26, Language.Current.GetValue( "ViewCityNPCsWindow_btnUpLevel" ),
            delegate () //click
            {
                Game.Instance.PlaySound( "TabChange", SoundType.Interface );

                // Goes back to whichever window opened this one: the developer window in that
                // mode, otherwise the reference menu on its continent status section.
                if ( this.IsCurrentlyInDeveloperHijinksWindowMode )
                    DeveloperHijinksWindow.Instance.Show();
                else
                {
                    ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
                    ReferenceMenu.Instance.SetSectionDisplay( ReferenceMenu.ReferenceSection.ContinentStatus );
                }
                this.ShouldBeDrawnNextGUIFrame = false;
            } );

            this.btnClose = AddButton( 150, 26, Language.Current.GetValue( "ViewCityNPCsWindow_btnClose" ),
            delegate () //click
            {
                Game.Instance.PlaySound( "TabChange", SoundType.Interface );
                this.ShouldBeDrawnNextGUIFrame = false;
            } );
        }
        this.EndRow();

        this.SetFromControls();
    }
    protected override void SubclassInit()
    {
    }

    #region Action choice methods
    /// <summary>
    /// shouldDrop is true when this process is the multiplayer server, when the run is at game
    /// start, or while any multi-stage process is active. In each of those cases the window hides
    /// itself before the GUI pass.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        //This check has a lot of components to it.
        //The MultiStageProcess check here: on the client, we need to wait until the multi-stage process is done.  That is because during the main thread, we have not yet dispatched to the server - and we want to leave the window open until we know we hear back about the results
        bool shouldDrop = !((Game.Instance.ProcessMode != ProcessMode.MultiplayerServer)
                && (Game.Instance.RunStatus != RunStatus.GameStart)) || (Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None);
        if ( shouldDrop )
            this.ShouldBeDrawnNextGUIFrame = false;
    }
    #endregion
    protected override bool SubclassPreRender()
    {
        // Recentred before every render because SetCurrentPage changes the window size with the
        // number of buttons on the page.
        CenterWindow();
        return base.SubclassPreRender();
    }

    /// <summary>
    /// When TryToRetainCurrentPage is true, the current page index is reused, and SetCurrentPage
    /// clamps it if the list has shrunk. Otherwise the fade restarts from zero and page 0 is shown.
    /// </summary>
    public void SetSectionDisplay( string HeaderText, bool TryToRetainCurrentPage )
    {
        this.HeaderText = HeaderText;
        this.ResetCurrentNPCs();
        if ( !TryToRetainCurrentPage )
            this.FadeInAmount = 0f;
        this.SetCurrentPage( TryToRetainCurrentPage ? this.currentPage : 0 );
    }

    /// <summary>
    /// Clamps the page, rebuilds the controls for it, and fills them starting at npcsList index
    /// currentPage × itemsPerPage.
    /// </summary>
    public void SetCurrentPage( int PageIndex )
    {
        this.currentPage = PageIndex;
        if ( this.currentPage < 0 )
            this.currentPage = 0;
        int itemsPerPage = this.CurrentItemsPerPage;

        // Page count. 30 NPCs at 24 per page gives Ceil(1.25) = 2 pages.
        int maxPageIndex = Mathf.CeilToInt( (float)this.npcsList.Count / (float)itemsPerPage );
        // With an empty list maxPageIndex is 0, so currentPage becomes -1. firstVisibleIndex is
        // then clamped to 0, no buttons are built, and both page buttons stay hidden.
        if ( this.currentPage >= maxPageIndex )
            this.currentPage = maxPageIndex - 1;

        int firstVisibleIndex = this.currentPage * itemsPerPage;
        if ( firstVisibleIndex < 0 )
            firstVisibleIndex = 0;
        // Passes how many NPCs remain from this page onward, and SetUpControls clamps that to one
        // page's worth.
        this.SetUpControls( this.npcsList.Count - firstVisibleIndex );

        int backPage = this.currentPage - 1;
        int forwardPage = this.currentPage + 1;

        if ( backPage >= 0 )
            this.btnPageBack.IsVisible = true;
        else
            this.btnPageBack.IsVisible = false;
        if ( forwardPage < maxPageIndex )
            this.btnPageForward.IsVisible = true;
        else
            this.btnPageForward.IsVisible = false;

        this.btnUpLevel.IsVisible = true;

        this.ToolbarText = this.HeaderText;
        // The page counter is appended only when there is more than one page, for example "(2/2)"
        // on the second of two pages.
        if ( maxPageIndex > 1 )
            this.ToolbarText += "    (" + (this.currentPage + 1) + "/" + maxPageIndex + ")";

        //set maximum size
        float maxX = 0f;
        float maxY = 0f;

        string name = "";
        for ( int i = 0; i < this.referenceItems.Count; i ++ )
        {
            // firstVisibleIndex moves forward once per button, so this stops filling buttons when
            // the list runs out.
            if ( firstVisibleIndex >= this.npcsList.Count )
                break; //clamp for UI reasons

            int thisIndex = firstVisibleIndex;
            NPCStateDescriptor temp = this.npcsList[thisIndex];
            ZenmevelCraftingButton button = this.referenceItems[i];
            button.IsVisible = true;

            // The temporary buffer is released in the finally block, so it is handed back even if
            // building the text throws.
            ZenmevelCharacterBuffer buffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
            try
            {
                buffer.Add( temp.Entity.GetEffectiveEntityName() );
                // Profession details are added only for NPCs with a guardian power profession
                // whose continent has a settlement, because the tier is read from that
                // settlement's city data.
                if ( temp.GuardianPowerProfessionType != GuardianPowerProfessionType.None )
                {
                    Continent continent = temp.Entity.GetContinentIAmOnEvenIfNotInChunk();
                    if ( continent != null )
                    {
                        MacrogameLocation location = continent.GetSettlement();
                        if ( location != null )
                        {
                            buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "CharacterStats_GuardianPowerProfession" ) );
                            buffer.Add( ": [#ffffff]" ).Add( GuardianPowerProfessionTypeData.Lookup[ (int) temp.GuardianPowerProfessionType ].PerformerAdjective );

                            buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "CharacterStats_GuardianPowerProfessionSkillLevel" ) );
                            // Each label is wrapped in grey (#999999) colour markup and each value
                            // in white (#ffffff).
                            buffer.Add( ": [#ffffff]" ).Add( temp.GetGuardianPowerProfessionTier( location.CitySubData ) );

                            buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "CharacterStats_RemainingUpgrades" ) ).Add( ": [#ffffff]" ).Add( temp.Entity.CharacterInstanceSubData.GetRemainingUpgrades() ).Add( "/" ).Add( 10 );
                            // Building requirement lines need both a desired first building and
                            // the unlocked skill 4 and 5 scroll mechanic. A second line is added
                            // only when a second building is set.
                            if ( temp.FirstDesiredBuildingTypeForProfessionHighTiers != CityStructureType.None
                                && GameMechanicTypeData.Lookup[ (int) GameMechanicType.Skill4And5GuardianPowerScrolls ].IsUnlockedCalculated )
                            {
                                CityStructureTypeData buildingType = CityStructureTypeData.Lookup[ (int) temp.FirstDesiredBuildingTypeForProfessionHighTiers ];
                                buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "CharacterStats_BuildingNeededForSkillLevel4Or5VeryBrief" ) ).Add( ": " ).Add( buildingType.Name );
                                if ( temp.SecondDesiredBuildingTypeForProfessionHighTiers != CityStructureType.None )
                                {
                                    buildingType = CityStructureTypeData.Lookup[ (int) temp.SecondDesiredBuildingTypeForProfessionHighTiers ];
                                    buffer.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "CharacterStats_BuildingNeededForSkillLevel4Or5VeryBrief" ) ).Add( ": " ).Add( buildingType.Name );
                                }
                            }
                        }
                    }
                }
                
                name = buffer.ToString();
            }
            finally
            {
                ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
            }
            // The portrait is picked from the actor type's portrait list by the NPC's own portrait
            // index.
            button.Image = temp.Entity.TypeData.ActorSubData.PortraitImages[ temp.Entity.CharacterInstanceSubData.PortraitIndex ];
            button.MainText = name;
            button.MainTextCharacterSize = 13f;
            button.MainTextXOffset = 90;
            button.SetClickDelegate( this.AddDelegate( temp.Entity.PrimaryKeyID ) );

            // This local is declared inside the loop, so each button's delegates capture their own
            // NPC ID.
            long idForMouseover = temp.Entity.PrimaryKeyID;
            button.SetMouseoverDelegate( () =>
            {
                if ( Popup.Instance.ShouldBeDrawnNextGUIFrame )
                    return;
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "ViewNPCButtonTooltip" ), TooltipLinePriorityType.Normal );
            } );
            // The NPC is looked up by ID at click time. If it no longer exists the click does
            // nothing, and nothing happens while a popup is open.
            button.SetClickDelegate( delegate () //click
            {
                if ( Popup.Instance.ShouldBeDrawnNextGUIFrame )
                    return;
                NPCStateDescriptor narg = World.Instance.FindDescriptorForNPC( idForMouseover );
                if ( narg == null )
                    return;
                // A right click opens the rename window. A left click writes the NPC's statistics
                // into this window's buffer and shows them in a popup.
                if ( ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right )
                {
                    RenameNPCWindow.Instance.Show( narg );
                }
                else
                {
                    if ( narg.Entity != null )
                    {
                        narg.Entity.WriteStatisticsToBuffer( this.tooltipBuffer, GameEntity.StatisticsOutputMode.Normal, true );
                        Game.Instance.ShowPopup( narg.Entity.GetEffectiveEntityName(), this.tooltipBuffer.GetStringAndResetForNextUpdate() );
                    }
                }

            } );

            // Tracks the far right and bottom edges of all filled buttons, which become the
            // content size.
            if ( button.childBounds.xMax > maxX )
                maxX = button.childBounds.xMax;
            if ( button.childBounds.yMax > maxY )
                maxY = button.childBounds.yMax;

            firstVisibleIndex++;
        }

        // Each visible bottom button adds its width plus 4 pixels of spacing. The window is
        // widened if this row is wider than the button grid.
        float totalWidth = 0f;
        if ( this.btnPageBack.IsVisible )
            totalWidth += this.btnPageBack.childBounds.width + 4;
        if ( this.btnPageForward.IsVisible )
            totalWidth += this.btnPageForward.childBounds.width + 4;
        if ( this.btnUpLevel.IsVisible )
            totalWidth += this.btnUpLevel.childBounds.width + 4;
        if ( this.btnClose.IsVisible )
            totalWidth += this.btnClose.childBounds.width + 4;
        
        if ( totalWidth > maxX )
            maxX = totalWidth;

        // Height is the grid plus one bottom button and a 4-pixel gap, with 20 more pixels added
        // when the height is set.
        maxY += this.btnClose.childBounds.height + 4f;
        this.SetWidth( Mathf.CeilToInt( maxX ) );
        this.SetHeight( Mathf.CeilToInt( maxY + 20f ) );
        // Subtracting the button height leaves maxY at the row's top edge, 4 pixels below the
        // grid. The close, up-level, forward and back buttons are then placed leftward from maxX
        // in that order.
        maxY -= this.btnClose.childBounds.height;
        //align all bottom buttons
        this.AlignBottomButton( this.btnClose, ref maxX, maxY );
        this.AlignBottomButton( this.btnUpLevel, ref maxX, maxY );
        this.AlignBottomButton( this.btnPageForward, ref maxX, maxY );
        this.AlignBottomButton( this.btnPageBack, ref maxX, maxY );
    }
    /// <summary>
    /// Moves x left by the button's width, places the button there, then moves x left another 4
    /// pixels. Hidden buttons are skipped, so the visible ones stay packed against the right edge.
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
    /// Cancel is ignored while a popup or the rename window is open. Otherwise it goes to the
    /// up-level button if that is enabled and visible, and to the close button if not.
    /// </summary>
    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        switch ( Bind )
        {
            case KeyBind.Menu_Cancel:
                if ( Popup.Instance.ShouldBeDrawnNextGUIFrame ||
                     RenameNPCWindow.Instance.ShouldBeDrawnNextGUIFrame )
                    return false;
                if ( this.btnUpLevel.IsEnabled && this.btnUpLevel.IsVisible )
                {
                    ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = this.btnUpLevel;
                    return true;
                }
                if ( this.btnClose.IsEnabled && this.btnClose.IsVisible )
                {
                    ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = this.btnClose;
                    return true;
                }
                return false;
            // Confirm is consumed unless a popup or the rename window is open.
            case KeyBind.Menu_ConfirmOrAction2:
                if ( Popup.Instance.ShouldBeDrawnNextGUIFrame ||
                     RenameNPCWindow.Instance.ShouldBeDrawnNextGUIFrame )
                    return false;
                return true;
        }
        return false;
    }
    #endregion
    /// <summary>
    /// Builds a click delegate for an NPC ID. It returns early while a server response is pending
    /// or when the controlled entity is on no continent.
    /// </summary>
    private ZenmevelButtonClickDelegate AddDelegate( long NPCID )
    {
        return delegate () //click
        {
            if ( this.isWaitingOnResponseFromServer )
                return; //wait until the server is ready to talk again
            Continent continent = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetContinentIAmOnEvenIfNotInChunk();
            if ( continent == null )
                return;
        };
    }

    #region Variables
    /// <summary>
    /// Orders NPCs by effective name using string.CompareTo. Descriptors with the same primary key
    /// compare as equal before any name is read.
    /// </summary>
    private System.Comparison<NPCStateDescriptor> onSortComparison = delegate ( NPCStateDescriptor LeftItem, NPCStateDescriptor RightItem )
    {
        if ( LeftItem.Entity.PrimaryKeyID == RightItem.Entity.PrimaryKeyID )
            return 0;

        return LeftItem.Entity.GetEffectiveEntityName().CompareTo( RightItem.Entity.GetEffectiveEntityName() );
    };
    /// <summary>
    /// The list is cleared first, so if there is no continent or settlement the window shows no
    /// NPCs.
    /// </summary>
    public void ResetCurrentNPCs()
    {
        this.npcsList.Clear();
        Continent continent = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetContinentIAmOnEvenIfNotInChunk();
        if ( continent == null )
            return;
        MacrogameLocation settlementData = continent.GetSettlement();
        if ( settlementData == null || settlementData.ResidentNPCIDs == null )
            return;

        for ( int i = 0; i < settlementData.ResidentNPCIDs.Count; i++ )
        {
            NPCStateDescriptor npc = World.Instance.FindDescriptorForNPC( settlementData.ResidentNPCIDs[i] );
            // Skips IDs with no descriptor, no entity, no character data, or a type that is not an
            // actor, and then any actor type that GetCanBeNPC rejects.
            if ( npc == null || npc.Entity == null ||
                 npc.Entity.CharacterInstanceSubData == null ||
                 npc.Entity.TypeData.Category != GameEntityCategory.Actor )
                continue;
            if ( !npc.Entity.TypeData.ActorSubData.GetCanBeNPC( true, true ) )
                continue;
            // A descriptor already in the list is not added a second time.
            if ( this.npcsList.Contains( npc ) )
                continue;
            this.npcsList.Add( npc );
        }

        // Sorting here keeps page contents stable, because SetCurrentPage slices the list by
        // index.
        this.npcsList.Sort( this.onSortComparison );
    }
    #endregion
    /// <summary>
    /// Clears the pending-response flag and rebuilds the display, keeping the current page.
    /// </summary>
    public void ReceiveNotificationFromServerOfOrderPerformed()
    {
        this.isWaitingOnResponseFromServer = false;

        this.SetSectionDisplay( Language.Current.GetValue( "ViewCityNPCsWindow_Header" ), true );
    }

    /// <summary>
    /// Does nothing on the multiplayer server, at game start, or when the controlled entity's
    /// continent has no settlement.
    /// </summary>
    public void Show( bool IsCurrentlyInDeveloperHijinksWindowMode )
    {
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer ) return;
        if ( Game.Instance.RunStatus == RunStatus.GameStart ) return;

        Continent continent = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetContinentIAmOnEvenIfNotInChunk();
        if ( continent == null )
            return;
        MacrogameLocation location = continent.GetSettlement();
        if ( location == null )
            return;

        this.ShouldBeDrawnNextGUIFrame = true;
        this.IsCurrentlyInDeveloperHijinksWindowMode = IsCurrentlyInDeveloperHijinksWindowMode;
        this.SetSectionDisplay( Language.Current.GetValue( "ViewCityNPCsWindow_Header" ), false );
    }

    /// <summary>
    /// Resets state through the base ReinitializeForNewGame before hiding the window.
    /// </summary>
    public void Close()
    {
        this.ReinitializeForNewGame();
        this.ShouldBeDrawnNextGUIFrame = false;
    }

    //Variables
    ZenmevelButton btnPageBack = null;
    ZenmevelButton btnPageForward = null;
    ZenmevelButton btnUpLevel = null;
    ZenmevelButton btnClose = null;
    /// <summary>
    /// Buttons built by SetUpControls, in the same order as the NPCs shown on the current page.
    /// </summary>
    List<ZenmevelCraftingButton> referenceItems = new List<ZenmevelCraftingButton>();
    /// <summary>
    /// Holds statistics text for the left-click popup.
    /// </summary>
    private readonly ZenmevelCharacterDoubleBuffer tooltipBuffer = new ZenmevelCharacterDoubleBuffer();

    /// <summary>
    /// Filtered, name-sorted NPCs of the current settlement. Pages are index ranges into this list.
    /// </summary>
    public readonly List<NPCStateDescriptor> npcsList = new List<NPCStateDescriptor>();
    /// <summary>
    /// Set false on reset and when the server reports an order. While true, the delegate from
    /// AddDelegate returns immediately.
    /// </summary>
    private bool isWaitingOnResponseFromServer = false;
    private string HeaderText = "";
    public bool IsCurrentlyInDeveloperHijinksWindowMode = false;

    //pagination
    private int currentPage = 0;
}
