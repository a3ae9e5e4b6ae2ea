/*
 * Lists render layers in stacking order, from hidden junk and the skybox up to the mouse cursor.
 * Values are assigned implicitly from 0. Layers are compared by position, so inserting or moving a
 * member shifts every value after it and can move a layer across a boundary.
 */
using Zenmevel.Universal;

    public enum DrawLayer
    {
        /// <summary>
        /// Value 0, so a DrawLayer left unset falls on this bottom layer.
        /// </summary>
        BottommostHiddenJunkUnsorted,
        SkyboxUnsorted,
        Parallax2,
        BackgroundEnvironmentalThreats,
        NonSimEffects_EnvironmentalBackground,
        BackgroundSettlementStructures_BehindParallax1,
        Parallax1,
        BackgroundSettlementStructures_FurtherBack,
        BackgroundSettlementStructures_Normal,
        BackgroundSettlementStructures_Closer,
        BackgroundSettlementStructures_ExtremelyClose,
        TileFunction_BG,
        TileFunction_BG_Overlay,
        TileFunction_BGForward_Early,
        TileFunction_BGForward_Early_Overlay,
        /// <summary>
        /// Each entity depth band has Underlay, plain and Overlay members in that order, which
        /// keeps a band's three layers adjacent.
        /// </summary>
        Entities_DeepBackground1_Underlay,
        Entities_DeepBackground1,
        Entities_DeepBackground1_Overlay,
        Entities_DeepBackground2_Underlay,
        Entities_DeepBackground2,
        Entities_DeepBackground2_Overlay,
        Entities_NearBackground1_Underlay,
        Entities_NearBackground1,
        Entities_NearBackground1_Overlay,
        Entities_NearBackground2_Underlay,
        Entities_NearBackground2,
        Entities_NearBackground2_Overlay,
        Entities_NearBackground3_Underlay,
        Entities_NearBackground3,
        Entities_NearBackground3_Overlay,
        Weather_Background,
        NonSimEffects_Background,
        TileFunction_BGForward_Late,
        TileFunction_BGForward_Late_Overlay,
        NonSimEffects_PreCenterEntities,
        Entities_RearCentral_Underlay,
        Entities_RearCentral,
        Entities_RearCentral_Overlay,
        Entities_Central_Underlay,
        /// <summary>
        /// The central band merges its regular and overlay layers into one member, so it has two
        /// members instead of three.
        /// </summary>
        Entities_Central_RegularAndOverlay,
        Entities_NearCentral_Underlay,
        Entities_NearCentral,
        Entities_NearCentral_Overlay,
        NonSimEffects_PreCentralTileLayers,
        /// <summary>
        /// Center tile groups add a Middlelay between their base and Overlay members.
        /// </summary>
        TileFunction_CenterAlternateRear,
        TileFunction_CenterAlternateRear_Middlelay,
        TileFunction_CenterAlternateRear_Overlay,
        TileFunction_CenterWater,
        TileFunction_CenterWater_Middlelay,
        TileFunction_CenterWater_Overlay,
        TileFunction_CenterWalls,
        TileFunction_CenterWalls_Middlelay,
        TileFunction_CenterWalls_Overlay,
        TileFunction_ForegroundMain,
        TileFunction_ForegroundMain_Overlay,
        NonSimEffects_PreForegroundEntities,
        Entities_Foreground_Underlay,
        Entities_Foreground,
        Entities_Foreground_Overlay,
        Weather_Foreground,
        PreGUI_Lighting,
        PreGUI_BlackBarsForOffChunkUnsorted,
        PreGUI_InterfaceLinesUnsorted,
        PreGUI_IngameHealthBars,
        PreGUI_IngameHealthBarOfTargetEntity,
        PreGUI_IngameFloatingText,
        /// <summary>
        /// World map layers sit above the in-world and health-bar layers and below the GUI layers,
        /// running from water up to continent labels.
        /// </summary>
        WorldMap_WaterUnsorted,
        WorldMap_LandBackground,
        WorldMap_LandMiddlelay,
        WorldMap_LandOverlay,
        WorldMap_LandBuiltinIcon,
        WorldMap_LandBordersNS,
        WorldMap_LandBordersEW,
        WorldMap_LandRoads,
        WorldMap_LandVortexes,
        WorldMap_MacrogameIcons_Underlay,
        WorldMap_MacrogameIcons,
        WorldMap_MacrogameIcons_Overlay,
        WorldMap_MissionsUnsorted,
        WorldMap_MobileUnitsUnderlay,
        WorldMap_MobileUnits,
        WorldMap_MobileUnits_Overlay,
        WorldMap_Windstorm,
        WorldMap_RegionWarnings,
        WorldMap_ContinentLabels,
        PreGUI_FreestandingStuffUnsorted,
        PreGUI_ChunkMapNotFullScaleUnsorted,
        GUI_LowestFreestandingStuff,
        /// <summary>
        /// Despite its name, this sits low among the GUI layers, far below MouseCursorOnly and on
        /// the deferred side of BELOW_MOUSECURSORONLY.
        /// </summary>
        MouseCursorUnderlayOnly,
        GUI_PopupsAboveLowestFreestandingStuff,
        GUI_InventorySlot1,
        GUI_InventorySlot2,
        GUI_InventoryItemsUnsorted,
        GUI_InventoryItemText,
        GUI_InventorySlotChangedMessage,
        /// <summary>
        /// Marks a boundary only by position: members listed before it are below it and members
        /// after it are above, so moving a member past it changes its side.
        /// </summary>
        DivisorBelowWhichSprite9PartsAndVectorBatchesCannotBeUsed,
        PreGUI_Popups,
        GUI_Dialogue,
        GUI_RegionAndDungeonMaps,
        GUI_ChunkMapFullScaleUnsorted,
        GUI_MessagesWindow,
        GUI_SubMainWindows,
        GUI_MainWindow_PopupUnderlays,
        GUI_MainWindowsUnsorted,
        WorldMapContinentDirectionIndicators,
        DebugText,
        GUI_LesserPopups,
        GUI_MainPopupOnly,
        GUI_ConfirmPopups,
        GUI_ExpandedDropdown,
        GUI_ChatPopup,
        GUI_TooltipWindows,
        GUI_TooltipBars,
        /// <summary>
        /// Last layer with real content before BELOW_MOUSECURSORONLY, so it is the topmost deferred
        /// layer.
        /// </summary>
        JustUnderMouseCursor,
        /// <summary>
        /// Holds nothing; DelayedRenderer draws the layers below it in the deferred pass and those above it immediately.
        /// </summary>
        BELOW_MOUSECURSORONLY,
        /// <summary>
        /// Comes after BELOW_MOUSECURSORONLY, so it is drawn immediately; it is the only drawing
        /// layer on that side.
        /// </summary>
        MouseCursorOnly,

        /// <summary>
        /// Length is implicit and counts every member before it, BELOW_MOUSECURSORONLY included.
        /// </summary>
        Length
    }
