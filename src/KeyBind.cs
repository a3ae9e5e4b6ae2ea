/// <summary>
/// Every bindable action, including debug toggles, movement, aiming, ability slots, menu navigation
/// and inventory screens. Values are implicit from None = 0 in declaration order, so inserting a
/// member before Length shifts every value after it.
/// </summary>
public enum KeyBind
{
    None,
    TakeScreenshot,
    MarkAllLocalMessagesAsNew,
    PauseLocalChunk,
    Debug,
    DebugNetwork,
    DebugCollision,
    DebugGhostInvisible,
    DebugBaseTileLayerInfo,
    DebugCTLTileLayerInfo,
    DebugEntityAlignmentMode,
    Ingame_Left,
    Ingame_Right,
    Ingame_Down,
    Ingame_Up,
    Ingame_Jump,
    Ingame_ConfirmOrAction2,
    SwitchDirectlyTargetedEntity,
    SwitchActiveAbilityBar,
    SwitchActiveAbilityBarReverse,
    SwitchFirstMouseAbilitySlot_UKB2,
    SwitchFirstMouseAbilitySlotReverse_UKB2,
    Ingame_AimUp,
    Ingame_AimDown,
    Ingame_AimLeft,
    Ingame_AimRight,
    /// <summary>
    /// Ability keys 1 to 9 and then 0 take values 26 to 35, in number-row order.
    /// </summary>
    Ingame_UseAbility1,
    Ingame_UseAbility2,
    Ingame_UseAbility3,
    Ingame_UseAbility4,
    Ingame_UseAbility5,
    Ingame_UseAbility6,
    Ingame_UseAbility7,
    Ingame_UseAbility8,
    Ingame_UseAbility9,
    Ingame_UseAbility0,
    /// <summary>
    /// Seven mouse ability slots, with values 36 to 42.
    /// </summary>
    Ingame_MouseAbility1_UKB1,
    Ingame_MouseAbility2_UKB1,
    Ingame_MouseAbility3_UKB1,
    Ingame_MouseAbility4_UKB1,
    Ingame_MouseAbility5_UKB1,
    Ingame_MouseAbility6_UKB1,
    Ingame_MouseAbility7_UKB1,
    OpenMenu_System,
    OpenChatPopup_UKB2,
    OpenChunkMap,
    OpenDungeonMap,
    OpenRegionMap,
    Menu_CursorDown,
    Menu_CursorUp,
    Menu_CursorLeft,
    Menu_CursorRight,
    Menu_ConfirmOrAction2,
    Menu_Cancel,
    Menu_SwitchToNextMainTab,
    
    /// <summary>
    /// Values resume at 55 after Menu_SwitchToNextMainTab (54); the blank lines between groups add
    /// no gaps.
    /// </summary>
    SwitchToGhostMode_UKB1,
    SwitchToNonGhostMode_UKB1,
    TriggerAllPointsOfInterest,
    DebugRecreateTestChunk,
    DebugReloadParticlePatterns,
    DebugReloadLanguageFiles,
    DebugShowAllRegions,
    OpenDebugMenu,
    ResetAimingReticle,
    Ingame_DoLookAhead_UKB1,
    Ingame_Walk,

    OpenInventory_Usable2,
    OpenInventory_Commodities,
    OpenReference_Planning,

    Visualizer_ShiftWest_UKB1,
    Visualizer_ShiftEast_UKB1,
    Visualizer_ShiftUp_UKB1,
    Visualizer_ShiftDown_UKB1,

    SwapLeftAndRightMouseButtons,

    ForceDropQuantityToAll,

    OpenInventory_Enchants2,

    DebugDoMemoryProfilingSample,

    Ingame_ShowAllRegionLevels,

    /// <summary>
    /// This run starts at 11, after UseAbility0, with values 78 to 97. Slot number and value share
    /// no single offset across both runs: UseAbility9 is 34, but UseAbility11 is 78.
    /// </summary>
    Ingame_UseAbility11,
    Ingame_UseAbility12,
    Ingame_UseAbility13,
    Ingame_UseAbility14,
    Ingame_UseAbility15,
    Ingame_UseAbility16,
    Ingame_UseAbility17,
    Ingame_UseAbility18,
    Ingame_UseAbility19,
    Ingame_UseAbility20,
    Ingame_UseAbility21,
    Ingame_UseAbility22,
    Ingame_UseAbility23,
    Ingame_UseAbility24,
    Ingame_UseAbility25,
    Ingame_UseAbility26,
    Ingame_UseAbility27,
    Ingame_UseAbility28,
    Ingame_UseAbility29,
    Ingame_UseAbility30,

    /// <summary>
    /// Named ability keys take 98 to 104, leaving Length at 105.
    /// </summary>
    Ingame_UseCrate,
    Ingame_UsePlatform,
    Ingame_UseShield,
    Ingame_UseBallOfLight,
    Ingame_UseFlare,
    Ingame_UseLightSnake,
    Ingame_UseFlashOfLight,
    
    Length,
}
