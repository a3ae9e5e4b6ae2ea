using System.Collections.Generic;

public static class CommonStrategyAndCityMembers
{
    private const int NUMBER_OF_RESOURCES_PER_ROW = 3;
    public const int STRATEGY_MAP_MENU_BUTTON_WIDTH = 192;
    public const int STRATEGY_MAP_MENU_BUTTON_HEIGHT = 33;
    public const int STRATEGY_MAP_MENU_BUTTON_SLIDE_TIME_MILLISECONDS = 500;
    public const int STRATEGY_MAP_MENU_BUTTON_SHORTER_WIDTH = 136;

    public const float END_TURN_TRANSITION_TIME = 3f;

    public const int MOUSE_EDGE_SCROLLING_WIDTH = 10;
    public const int MOUSE_EDGE_SCROLLING_OFF_WINDOW_ZONE_WIDTH = 10000;// really big, because we want mouse panning / scrolling to go anywhere, it's really more of an "are they using the app" test
    public const float STRATEGY_MAP_MOUSE_SCROLLING_SPEED = 192f; //buff it a bit from 170 to 192 for mor ehof a faster drag feel
    public const int WORLD_MAP_SCROLLING_MINIMUM_AMOUNT_ON_SCREEN = 250;//this is the number of pixels that must be on screen when scrolling.  I can't just use MOUSE_EDGE_OFF_WINDOW_ZONE_WIDTH, because it's not really a sign of the map being so small,

    #region SelectNPCForOrderHandleClickOnNextNPC
    /// <summary>
    /// Returns the next eligible NPC after the current one in World order, wrapping round to the
    /// start; null if none is eligible. A null current NPC starts from index 0.
    /// </summary>
    public static NPCStateDescriptor SelectNPCForOrderHandleClickOnNextNPC( NPCStateDescriptor CurrentlySelectedNPC, int MustBeInRegionID )
    {
        NPCStateDescriptor nextNPC = null;
        int indexForFirstLoop = 0;
        //first, find one after the one we already had
        if ( CurrentlySelectedNPC != null )
        {
            // If the current NPC is not in the list, IndexOf gives -1 and the search starts at 0.
            indexForFirstLoop = (World.Instance.NPCStateDescriptors.IndexOf( CurrentlySelectedNPC ) + 1);
        }

        for ( int i = indexForFirstLoop; i < World.Instance.NPCStateDescriptors.Count; i++ )
        {
            NPCStateDescriptor newGuy = World.Instance.NPCStateDescriptors[i];
            if ( !newGuy.GetIsEligibleForInclusionInStrategyOrCityNPCList( MustBeInRegionID ) )
                continue;

            nextNPC = newGuy;
            break;
        }

        //if we didn't find anything, go ahead and restart from the beginning
        if ( nextNPC == null )
        {
            // Wrap-around covers only indexes before the start, and can reach the current NPC
            // itself if it is the only one eligible.
            for ( int i = 0; i < indexForFirstLoop; i++ )
            {
                if ( i >= World.Instance.NPCStateDescriptors.Count )
                    break;
                NPCStateDescriptor newGuy = World.Instance.NPCStateDescriptors[i];
                if ( !newGuy.GetIsEligibleForInclusionInStrategyOrCityNPCList( MustBeInRegionID ) )
                    continue;

                nextNPC = newGuy;
                break;
            }
        }

        return nextNPC;
    }
    #endregion
    #region SelectNPCForOrderHandleClickOnPreviousNPC
    /// <summary>
    /// Mirror of the next-NPC search, walking backwards and wrapping from the end. A null current
    /// NPC falls back to the forward search from the start.
    /// </summary>
    public static NPCStateDescriptor SelectNPCForOrderHandleClickOnPreviousNPC( NPCStateDescriptor CurrentlySelectedNPC, int MustBeInRegionID )
    {
        if ( CurrentlySelectedNPC == null )
            return SelectNPCForOrderHandleClickOnNextNPC( CurrentlySelectedNPC, MustBeInRegionID );

        NPCStateDescriptor previousNPC = null;
        //first, find one before the one we already had
        int indexForFirstLoop = World.Instance.NPCStateDescriptors.IndexOf( CurrentlySelectedNPC ) - 1;
        for ( int i = indexForFirstLoop; i >= 0; i-- )
        {
            NPCStateDescriptor newGuy = World.Instance.NPCStateDescriptors[i];
            if ( !newGuy.GetIsEligibleForInclusionInStrategyOrCityNPCList( MustBeInRegionID ) )
                continue;

            previousNPC = newGuy;
            break;
        }

        //if we didn't find anything, go ahead and restart from the end
        if ( previousNPC == null )
        {
            // Wrap search stops above the start index, so the current NPC at indexForFirstLoop+1
            // is included and can be returned when it is the only eligible one.
            for ( int i = World.Instance.NPCStateDescriptors.Count - 1; i > indexForFirstLoop; i-- )
            {
                if ( i < 0 )
                    break;
                NPCStateDescriptor newGuy = World.Instance.NPCStateDescriptors[i];
                if ( !newGuy.GetIsEligibleForInclusionInStrategyOrCityNPCList( MustBeInRegionID ) )
                    continue;

                previousNPC = newGuy;
                break;
            }
        }

        return previousNPC;
    }
    #endregion

    #region GetSizeOfPortraitHelper
    private static ZenmevelSize GetSizeOfPortraitHelper( GameImage Portrait )
    {
        ZenmevelSize imgSize = ZenmevelSize.ZeroZeroInstance;
        if ( Portrait != null )
        {
            imgSize.Width = Portrait.DesiredImageSize;
            imgSize.Height = Portrait.DesiredImageSize;
        }
        return imgSize;
    }
    #endregion

    //see the comments for where these reside in StrategyMap / CityMap  (for both enum and above var)
    public static bool GetCanElementHandleMouseEvent( StrategyOrCityElement Context )
    {
        // Checks run in order and the first match returns false. The strategy and city groups each
        // return false here, so the later checks for those elements are only reached by any other
        // context.
        if ( ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame )
            return false; //ALWAYS disable this

        //at the moment, we never want to pass events from the popup windows
        if ( Popup.Instance.ShouldBeDrawnNextGUIFrame )
            return false;

        switch ( Context )
        {
            case StrategyOrCityElement.StrategyMenu:
            case StrategyOrCityElement.StrategyTaskExplanation:
            case StrategyOrCityElement.StrategyResourceBar:
            case StrategyOrCityElement.StrategyRegion:
            case StrategyOrCityElement.StrategyNPCList:
            case StrategyOrCityElement.StrategyOverview:
                return false; //disable all of these when we're in a city map
        }
        switch ( Context )
        {
            case StrategyOrCityElement.CityMenu:
            case StrategyOrCityElement.CityTaskExplanation:
            case StrategyOrCityElement.CityResourceBar:
            case StrategyOrCityElement.CityCell:
            case StrategyOrCityElement.CityNPCList:
            case StrategyOrCityElement.CityStructureList:
            case StrategyOrCityElement.CityOverview:
                return false; //disable all of these when we're in a strategy map
        }

        if ( RegionDetailWindow.Instance.ShouldBeDrawnNextGUIFrame )
        {
            switch ( Context )
            {
                case StrategyOrCityElement.StrategyMenu:
                case StrategyOrCityElement.StrategyTaskExplanation:
                case StrategyOrCityElement.StrategyResourceBar:
                case StrategyOrCityElement.StrategyRegion:
                case StrategyOrCityElement.StrategyNPCList:
                case StrategyOrCityElement.StrategyOverview:
                    return false; //disable all of these when we have these other windows open
            }
        }

        switch ( Context )
        {
            case StrategyOrCityElement.CityMenu:
            case StrategyOrCityElement.CityTaskExplanation:
            case StrategyOrCityElement.CityResourceBar:
            case StrategyOrCityElement.CityCell:
            case StrategyOrCityElement.CityNPCList:
            case StrategyOrCityElement.CityOverview: //but not structure list
                return false; //disable all of these when we have one of these windows open
        }

        //See comments where these are setup for some explanation
        switch ( Context )
        {
            case StrategyOrCityElement.CityMenu:
            case StrategyOrCityElement.CityTaskExplanation:
            case StrategyOrCityElement.CityResourceBar:
            case StrategyOrCityElement.CityCell:
            case StrategyOrCityElement.CityNPCList:
            case StrategyOrCityElement.CityStructureList:
            case StrategyOrCityElement.CityOverview:
                return false; //disable all of these when we're in the city map
        }

        // During an end-turn mouseover, and for one render after, everything except the two menus
        // stops taking input.
        if ( EndTurnMouseoverFiredDuringThisRender ||
             EndTurnMouseoverFiredDuringLastRender )
        {
            switch ( Context )
            {
                case StrategyOrCityElement.StrategyTaskExplanation:
                case StrategyOrCityElement.StrategyResourceBar:
                case StrategyOrCityElement.StrategyRegion:
                case StrategyOrCityElement.StrategyNPCList:
                case StrategyOrCityElement.StrategyOverview:
                case StrategyOrCityElement.CityTaskExplanation:
                case StrategyOrCityElement.CityResourceBar:
                case StrategyOrCityElement.CityCell:
                case StrategyOrCityElement.CityNPCList:
                case StrategyOrCityElement.CityStructureList:
                case StrategyOrCityElement.CityOverview:
                    return false; //disable, with this exception
            }
        }

        // During an NPC mouseover, and for one render after, everything except the NPC lists stops
        // taking input.
        if ( NPCMouseoverFiredDuringLastRender ||
             NPCMouseoverFiredDuringThisRender )
        {
            switch ( Context )
            {
                case StrategyOrCityElement.StrategyMenu:
                case StrategyOrCityElement.StrategyTaskExplanation:
                case StrategyOrCityElement.StrategyResourceBar:
                case StrategyOrCityElement.StrategyRegion:
                case StrategyOrCityElement.StrategyOverview:
                case StrategyOrCityElement.CityMenu:
                case StrategyOrCityElement.CityTaskExplanation:
                case StrategyOrCityElement.CityResourceBar:
                case StrategyOrCityElement.CityCell:
                case StrategyOrCityElement.CityStructureList:
                case StrategyOrCityElement.CityOverview:
                    return false; //disable
            }
        }

        // Set when the mouse was inside a blocking rectangle at the end of the last render; then
        // regions and cells ignore the mouse.
        if ( screenPointIsOutsideRegionOrCellMouseHandling )
        {
            switch ( Context )
            {
                case StrategyOrCityElement.StrategyRegion:
                case StrategyOrCityElement.CityCell:
                    return false; //disable
            }
        }

        switch ( Context )
        {
            // The structure list never takes input from this path.
            case StrategyOrCityElement.CityStructureList:
                return false; //special case, can only be enabled when below
        }

        return true;//nothing disabled this, so return true
    }

    #region GetCanElementDraw
    //Next, see the GetCanElementHandleMouseEvent method
    public static bool GetCanElementDraw( StrategyOrCityElement Context )
    {
        // Same order of checks as GetCanElementHandleMouseEvent but with smaller groups, so more
        // elements may draw than may take input.
        switch ( Context )
        {
            case StrategyOrCityElement.StrategyMenu:
            case StrategyOrCityElement.StrategyTaskExplanation:
            case StrategyOrCityElement.StrategyResourceBar:
            case StrategyOrCityElement.StrategyRegion:
            case StrategyOrCityElement.StrategyNPCList:
            case StrategyOrCityElement.StrategyOverview:
                return false; //disable all of these when we're in a city map
            default:
                break;
        }
        switch ( Context )
        {
            case StrategyOrCityElement.CityMenu:
            case StrategyOrCityElement.CityTaskExplanation:
            case StrategyOrCityElement.CityResourceBar:
            case StrategyOrCityElement.CityCell:
            case StrategyOrCityElement.CityNPCList:
            case StrategyOrCityElement.CityStructureList:
            case StrategyOrCityElement.CityOverview:
                return false; //disable all of these when we're in a strategy map
        }

        if ( RegionDetailWindow.Instance.ShouldBeDrawnNextGUIFrame )
        {
            switch ( Context )
            {
                case StrategyOrCityElement.StrategyMenu:
                case StrategyOrCityElement.StrategyTaskExplanation:
                case StrategyOrCityElement.StrategyRegion:
                    return false; //disable all of these when we have these other windows open
            }
        }

        switch ( Context )
        {
            case StrategyOrCityElement.CityMenu:
            case StrategyOrCityElement.CityTaskExplanation:
            case StrategyOrCityElement.CityCell:
                return false; //disable all of these when we have one of these windows open
        }

        //See comments where these are setup for some explanation
        switch ( Context )
        {
            case StrategyOrCityElement.CityMenu:
            case StrategyOrCityElement.CityTaskExplanation:
            case StrategyOrCityElement.CityCell:
                return false; //disable all of these when we're in the city map
        }

        if ( EndTurnMouseoverFiredDuringThisRender ||
             EndTurnMouseoverFiredDuringLastRender )
        {
            switch ( Context )
            {
                case StrategyOrCityElement.StrategyRegion:
                case StrategyOrCityElement.CityCell:
                    return false; //disable, with this exception
            }
        }

        //We do not the context menu for the entire world to come up when we went off the map
        if ( screenPointIsOutsideRegionOrCellMouseHandling )
        {
            switch ( Context )
            {
                case StrategyOrCityElement.StrategyRegion:
                case StrategyOrCityElement.CityCell:
                    return false; //disable, with this exception
            }
        }

        switch ( Context )
        {
            case StrategyOrCityElement.CityStructureList:
                return false; //special case, can only be enabled when below
        }

        return true;//nothing disabled this, so return true
    }
    #endregion

    /// <summary>
    /// Call before rendering. Clears this-render flags and the blocking rectangles, which the
    /// elements add again while drawing.
    /// </summary>
    public static void DoPreRenderFlagSetting()
    {
        EndTurnMouseoverFiredDuringThisRender = false;
        NPCMouseoverFiredDuringThisRender = false;
        ResourceStockpileMouseoverFiredDuringThisRender = false;
        OverviewMouseoverFiredDuringThisRender = false;

        rectanglesThatShouldNotPermitRegionOrCellMouseHandling.Clear();
    }

    public static void DoPostRenderFlagSetting()
    {
        // This-render flags move into the last-render flags, which keeps a mouseover blocking for
        // one more frame.
        EndTurnMouseoverFiredDuringLastRender = EndTurnMouseoverFiredDuringThisRender;
        EndTurnMouseoverFiredDuringThisRender = false;
        NPCMouseoverFiredDuringLastRender = NPCMouseoverFiredDuringThisRender;
        NPCMouseoverFiredDuringThisRender = false;
        ResourceStockpileMouseoverFiredDuringThisRender = false;
        OverviewMouseoverFiredDuringThisRender = false;

        screenPointIsOutsideRegionOrCellMouseHandling = false;
        // Stops at the first rectangle that contains the mouse; the flag is read during the next
        // render.
        for ( int i = 0; i < rectanglesThatShouldNotPermitRegionOrCellMouseHandling.Count; i++ )
        {
            if ( rectanglesThatShouldNotPermitRegionOrCellMouseHandling[ i ].ContainsPoint( ZenmevelMouseInput.Instance.ScreenPoint ) )
            {
                screenPointIsOutsideRegionOrCellMouseHandling = true;
                return;
            }
        }
    }

    //For mouse edge scrolling, and in the future any other type of scrolling when we have it, call
    //this method each time before using it to see if it's allowed.
    public static bool GetCanScroll()
    {
        if ( RegionDetailWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return false;

        return true;
    }

    #region GetAreAnyStrategyOrCityDetailWindowsOpen
    public static bool GetAreAnyStrategyOrCityDetailWindowsOpen()
    {
        if ( RegionDetailWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;

        return false;
    }
    #endregion
    public static void AddRectangleThatShouldNotPermitRegionOrCellMouseHandling( ZenmevelRectangle Rectangle )
    {
        rectanglesThatShouldNotPermitRegionOrCellMouseHandling.Add( Rectangle );
    }


    #region GetNextSettlementRegionID
    /// <summary>
    /// Returns the region after CurrentSettlementID in list order among regions the human player
    /// has entered. If the current one is last or missing, returns the first entered region seen
    /// before it, or CurrentSettlementID when it is the only entered one.
    /// </summary>
    public static int GetNextSettlementRegionID( int CurrentSettlementID )
    {
        bool nextIsUs = false;
        int nextHumanControlledSettlementRegionID = CurrentSettlementID;
        for ( int i = 0; i < World.Instance.RegionsWithSettlements.Count; i++ )
        {
            Region region = World.Instance.RegionsWithSettlements[ i ];
            if ( !region.HasBeenEnteredByHumanPlayer )
                continue;
            
            // Reached one region after the match, so this is the next entered settlement.
            if ( nextIsUs )
                return region.RegionPrimaryKeyID;

            if ( region.RegionPrimaryKeyID == CurrentSettlementID )
                nextIsUs = true;
            else if ( nextHumanControlledSettlementRegionID == CurrentSettlementID )
                nextHumanControlledSettlementRegionID = region.RegionPrimaryKeyID;
        }
        return nextHumanControlledSettlementRegionID;
    }
    #endregion
    #region GetPreviousSettlementRegionID
    /// <summary>
    /// Mirror of GetNextSettlementRegionID, walking the list from the end.
    /// </summary>
    public static int GetPreviousSettlementRegionID( int CurrentSettlementID )
    {
        bool prevIsUs = false;
        int prevHumanControlledRegionID = CurrentSettlementID;
        for ( int i = World.Instance.RegionsWithSettlements.Count - 1; i >= 0; i-- )
        {
            Region region = World.Instance.RegionsWithSettlements[ i ];
            if ( !region.HasBeenEnteredByHumanPlayer )
                continue;

            if ( prevIsUs )
                return region.RegionPrimaryKeyID;

            if ( region.RegionPrimaryKeyID == CurrentSettlementID )
                prevIsUs = true;
            else if ( prevHumanControlledRegionID == CurrentSettlementID )
                prevHumanControlledRegionID = region.RegionPrimaryKeyID;
        }
        return prevHumanControlledRegionID;
    }
    #endregion

    #region HandleTraitsMouseover
    public static void HandleTraitsMouseover( NPCStateDescriptor NPC )
    {
    }
    #endregion

    #region ReinitializeForNewGame
    public static void ReinitializeForNewGame()
    {
        ShouldShowEndTurnTransitionForThisManyMoreSeconds = 0f;
    }
    #endregion

    //a quick list of inactive portraits
    private static readonly GameImage[] inactivePortraits = new GameImage[ 2 ];
    private static readonly bool[] inactivePortraitsGetRedBackground = new bool[2];

    #region Variables
    private readonly static ZenmevelCharacterDoubleBuffer highlightedNPCStatsBuffer = new ZenmevelCharacterDoubleBuffer();
    private readonly static ZenmevelCharacterDoubleBuffer highlightedNPCMoraleBuffer = new ZenmevelCharacterDoubleBuffer();
    private readonly static ZenmevelCharacterDoubleBuffer highlightedNPCHappinessBuffer = new ZenmevelCharacterDoubleBuffer();
    private readonly static ZenmevelCharacterDoubleBuffer highlightedNPCTraitsBuffer = new ZenmevelCharacterDoubleBuffer();
    private readonly static ZenmevelCharacterDoubleBuffer highlightedNPCTimeUnitsBuffer = new ZenmevelCharacterDoubleBuffer();
    private readonly static ZenmevelCharacterDoubleBuffer tooltipBuffer = new ZenmevelCharacterDoubleBuffer();

    private static bool EndTurnMouseoverFiredDuringLastRender = false;
    public static bool EndTurnMouseoverFiredDuringThisRender = false;

    private static bool NPCMouseoverFiredDuringLastRender = false;
    public static bool NPCMouseoverFiredDuringThisRender = false;
    public static bool ResourceStockpileMouseoverFiredDuringThisRender = false;
    public static bool OverviewMouseoverFiredDuringThisRender = false;
    static readonly List<ZenmevelRectangle> rectanglesThatShouldNotPermitRegionOrCellMouseHandling = new List<ZenmevelRectangle>();
    private static bool screenPointIsOutsideRegionOrCellMouseHandling = false;

    public static GameImage imgHostileTacticalUnit = null;
    public static GameImage imgNonSecuredResourceOverlay = null;
    public static float ShouldShowEndTurnTransitionForThisManyMoreSeconds = 0f;
    #endregion
}
