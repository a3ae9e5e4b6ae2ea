/*
 * Draws the local player's in-chunk HUD: the minimap with entity and player markers, either a
 * single ability bar or the open inventory grid with an equipment row, the health and magic meters
 * and the planning button. It also turns mouse input on those widgets into queued inventory
 * abilities. UpdateNonSim runs each frame to advance a pulse timer and to ease
 * CurrentMinimapDrawScale, which RenderChunkMap then draws with. RenderStats lays out pre-built
 * screen zones each frame between MarkAllRawGUIZones and SweepAllRawGUIZones, and those zones call
 * the mouse handlers with interface row and column numbers. A left-button drag keeps its origin in
 * shared static state; on release TranslateInterfacePointToActualPoint maps both ends to real row
 * indices, and a swap, drop, equip or unequip ability is queued on the player's chunk, or on the
 * game when there is no chunk.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmevel.Universal;

/// <summary>
/// Every member is static, so the class is one shared HUD state for the local player. The static
/// constructor builds the screen zones and their mouse delegates once. ReinitializeForNewGame
/// resets interaction state between games without rebuilding those zones.
/// </summary>
public class ChunkNonGUIHUD
{
    public const int HudBarAlignmentSizeInner = 150;
    public const int HudBarAlignmentSizeOuter = 175;

    /// <summary>
    /// RenderChunkMap checks both the chunk's tile width and its tile height against this value and
    /// draws no minimap when either is larger, so a 300x40 chunk gets no map even though its height
    /// would fit.
    /// </summary>
    public const int MinimapMaxHeight = 256;
    /// <summary>
    /// RenderChunkMap divides this by the chunk's tile width and height to get per-tile fractions;
    /// for a 128-tile-wide chunk that is 256 / 128 = 2.
    /// </summary>
    public const int MinimapImageSize = 256;

    public const int XSpacing = 100;

    public static readonly Color
        MinimapUnexploredBaseColor = ColorMath.DarkerGray,
        MinimapExploredBaseColor = ColorMath.LightGray,
        MinimapExploredBlockedMoreColor = ColorMath.Transparent,
        MinimapExploredBlockedMostColor = ColorMath.FromAlphaAndColor(ColorMath.Black, 0.8f),
        MinimapExploredBlockedLesserColor = ColorMath.FromAlphaAndColor(ColorMath.DarkGray, 0.8f),
        MinimapExploredLightShadingColor = ColorMath.LightestGray,

        EntranceColorUnexploredColor = ColorMath.Red,
        EntranceColorExploredColor = ColorMath.Green,
        EntranceColorWindshelterColor = ColorMath.Yellow,

        PlayerBagColor = ColorMath.FromRGB(255, 107, 0),
        MonsterNestColor = ColorMath.FromRGB(185, 14, 255),
        PlayerLightColor = ColorMath.LightSkyBlue,
        GuardianStoneColor = ColorMath.LightBlue,
        WorkbenchColor = ColorMath.LightOrange,
        GoodieColor = ColorMath.LightGreen,

        LocalPlayerColor = ColorMath.Blue,
        AlliedPlayerColor = ColorMath.Yellow,
        NPCColor = ColorMath.YellowGreen,
        SummonedMonsterColor = ColorMath.Orange,
        BossColor = ColorMath.Crimson;

    /// <summary>
    /// Sizes EquipmentSlotActiveScreenZones. RenderStatsHelper_RenderEquipmentSlotRow indexes that
    /// array with (int)slotType - 1 for slot types from Legs up to, but not including, Length, so
    /// those enum values must stay within 1 to 5 for the lookup to stay in bounds.
    /// </summary>
    private const int numberOfEquipmentSlots = 5;
    /// <summary>
    /// Equipment zones pass this as their row number in place of an inventory interface row.
    /// Interface rows run from 0 to 10, so the shared mouse handler and the stored drag origin can
    /// tell an equipment slot apart from an inventory slot.
    /// </summary>
    private const int EQUIPMENT_SLOT_ROW_SPECIAL_IDENTIFIER = 999;

    /// <summary>
    /// Slot frame images drawn by the row renderers; they start null here. The Mouse variants mark
    /// the first mouse-ability column and the keyboard-highlighted slots, and the NotUsable
    /// variants mark items whose ability is not known on the continent or is forbidden by the
    /// current mission.
    /// </summary>
    public static GameImage
        imgAbilityBarNumbers = null,
        imgAbilityItemSlot = null,
        imgAbilityItemSlotNotUsable = null,
        imgAbilityItemSlotMouse = null,
        imgAbilityItemSlotMouseNotUsable = null;

    /// <summary>
    /// Vertical offsets below a slot's Y: the cooldown or charge bar is drawn at Y + 24, and the
    /// stack or item quantity text at Y + 30.
    /// </summary>
    private static int
        SLOT_PERCENTAGEBAR_OFFSET = 24,
        SLOT_TEXT_OFFSET = 30;

    /// <summary>
    /// Minimap draw-scale units per second of game delta time. At a 0.016 s frame the scale moves
    /// 20 * 0.016 = 0.32 toward its target, and each step is clamped so it cannot overshoot.
    /// </summary>
    private const float MinimapScaleSpeed = 20.0f;

    /// <summary>
    /// TimeSinceLastShift drives a 0.45 second step cycle in UpdateNonSim. PlayerSizeOffset is the
    /// step value that cycle produces, between 0.5 and 2.0, and RenderChunkMap multiplies it into
    /// the thickness of coloured minimap markers.
    /// </summary>
    private static float TimeSinceLastShift = 0.0f, PlayerSizeOffset = 1.0f;
    /// <summary>
    /// IsShiftingUp flips each time the 0.45 s cycle completes, and the warp-gate minimap icon and
    /// the low health and magic colours read it, so they blink in step. Each mouse handler here
    /// returns false while IsDisplayingStats is false. IsDisplayingInventory chooses between the
    /// full inventory grid and the single ability bar.
    /// </summary>
    public static bool IsShiftingUp = false, IsDisplayingStats = false, IsDisplayingInventory = false;

    /// <summary>
    /// The keyboard cursor is held as a reference to the row array itself plus a column.
    /// RenderStats tests that reference with rows.Contains each inventory frame and re-homes the
    /// cursor once the array is no longer in the list being shown.
    /// </summary>
    private static InventorySlot[] keyboardCursorInventorySlotRow = null;
    private static int keyboardCursorInventorySlotRowColumn = 0;

    /// <summary>
    /// Origin of a keyboard press-and-drag; a column of -1 means none. While a column is set,
    /// UpdateNonSim stops advancing the keyboard cursor timer. RenderStats clears both fields once
    /// the stored row array drops out of the row list.
    /// </summary>
    private static InventorySlot[] keyboardPressAndDragOriginInventorySlotRow = null;
    private static int keyboardPressAndDragOriginInventorySlotRowColumn = -1;

    /// <summary>
    /// Origin of a mouse drag in interface coordinates: Y is the interface row, or the 999
    /// equipment sentinel, and X is the column. (-1, -1) means no drag. A left-button down only
    /// starts a drag from that idle state, and both mouse-up paths put it back to (-1, -1).
    /// </summary>
    private static ZenmevelPoint mouseClickAndDragOriginRowAndColumn = ZenmevelPoint.Create(-1, -1);

    /// <summary>
    /// While true, RenderStats leaves the keyboard cursor where it is and keeps an empty extra row
    /// on screen. It waits for the row count to grow, or for a swap notification, and then moves
    /// the cursor to cursorRow and clears this flag.
    /// </summary>
    private static bool waitingOnNewRowFromInventoryAction = false;

    /// <summary>
    /// Read, and then cleared, by the next inventory pass of RenderStats, so one notification
    /// affects at most one frame's cursor decision.
    /// </summary>
    public static bool NotifiedByAbilityExecutionThatSwapPerformed = false;

    /// <summary>
    /// RenderChunkMap rebuilds the minimap base texture when the chunk ID or the region's
    /// wind-event state differs from these values. They are written only after a texture is
    /// confirmed present, so a missing texture leads to another rebuild attempt on the next frame.
    /// </summary>
    private static int LastChunkIDRendered = -1;
    private static bool LastWasHavingWindEvent = false;

    /// <summary>
    /// RenderChunkMap compares this with the chunk's own gauge of the same name. A difference
    /// triggers a texture rebuild only once more than 1000 ms have passed since
    /// LastTimeMinimapUpdated, so blip-driven rebuilds happen no more than about once per second.
    /// </summary>
    public static int LastImmobileOrBlipObjectGaugeNonSim = 0;
    public static System.DateTime LastTimeMinimapUpdated = System.DateTime.Now;

    /// <summary>
    /// Row count seen in the previous inventory frame. It is set to 0 whenever the single bar is
    /// drawn or RenderStats bails out, so on the first frame after the inventory opens any
    /// non-empty row list counts as growth.
    /// </summary>
    private static int lastNumberOfInventoryRows = 0;

    /// <summary>
    /// Screen Y of the minimap's bottom edge, 5 + tile height * draw scale. It is not written while
    /// the map is at Full scale, so it keeps the last windowed value.
    /// </summary>
    public static float LastMinimapMaxY = 0.0f;

    /// <summary>
    /// Eleven zone rows indexed by interface row. RenderStats uses interface row rows.Count -
    /// rowOffset, which runs from 1 to 10 for up to ten item rows. Row 0 is used for the blank or
    /// extra drop row, which maps back to actual row rows.Count.
    /// </summary>
    public static readonly ZenmevelRawGUIActiveScreenZone[][]
        InventorySlotActiveScreenZones = new ZenmevelRawGUIActiveScreenZone[11][];
    public static readonly ZenmevelRawGUIActiveScreenZone[]
        EquipmentSlotActiveScreenZones = new ZenmevelRawGUIActiveScreenZone[numberOfEquipmentSlots];
    /// <summary>
    /// Zones for the health bar, the magic bar and the planning button. RenderStats copies each
    /// drawn widget's rectangle into its zone every frame, and the planning zone is disabled on
    /// frames where the button is hidden.
    /// </summary>
    public static ZenmevelRawGUIActiveScreenZone
        healthBarRawZone = null,
        magicBarRawZone = null,
        planningButtonRawZone = null;

    /// <summary>
    /// Enabled when a left-button drag starts on a slot, and disabled by both mouse-up paths. Its
    /// delegate routes the release to HandleMouseUp_InventoryMode.
    /// </summary>
    public static ZenmevelRawGUINextMouseUpListener
        InventorySlotDragNextMouseUpListener;

    /// <summary>
    /// The keyboard slot highlight is drawn only while the timer is below this 10 second threshold.
    /// The timer starts equal to the threshold, so no highlight shows until the timer is set lower.
    /// It grows by game delta time whenever no keyboard drag is in progress.
    /// </summary>
    private static float THRESHOLD_TimeSinceLastInventoryKeyboardCursorMove = 10.0f;
    private static float TimeSinceLastInventoryKeyboardCursorMove = THRESHOLD_TimeSinceLastInventoryKeyboardCursorMove;

    public static InventoryMode InventoryMode = InventoryMode.Usables;

    /// <summary>
    /// CurrentMinimapScale is the chosen mode. CurrentMinimapDrawScale is the eased multiplier that
    /// UpdateNonSim moves toward that mode's target and that RenderChunkMap uses for both the image
    /// and the marker positions.
    /// </summary>
    public static MinimapScale CurrentMinimapScale = MinimapScale.Normal;
    public static float CurrentMinimapDrawScale = 1.0f;
    /// <summary>
    /// Last inner image size seen. A change makes UpdateNonSim snap the draw scale straight to its
    /// target instead of easing, so a new chunk's map appears at its final size at once.
    /// </summary>
    private static int LastMinimapCurrentMinimapImageInnerWidth = 0;
    private static int LastMinimapCurrentMinimapImageInnerHeight = 0;

    /// <summary>
    /// Builds the eleven rows of inventory zones, the equipment zones, the bar zones and the
    /// drag-release listener once. Each lambda captures copies of the loop indices made inside the
    /// loop body. Capturing index directly would give every delegate the loop's final value,
    /// because a for-loop variable is one variable shared by all iterations.
    /// </summary>
    static ChunkNonGUIHUD()
    {
        for (int index = 0; index < InventorySlotActiveScreenZones.Length; index++)
        {
            ZenmevelRawGUIActiveScreenZone[] innerArray = InventorySlotActiveScreenZones[index] = new ZenmevelRawGUIActiveScreenZone[Inventory.NUMBER_OF_SLOTS_PER_ROW];
            for (int index2 = 0; index2 < innerArray.Length; index2++)
            {
                ZenmevelRawGUIActiveScreenZone raw = ZenmevelRawGUIActiveScreenZone.Create("ChunkNonGUIHUD\nInventory\n" + index + "_" + index2, true);
                innerArray[index2] = raw;
                int rowNumberForDelegate = index, columnNumberForDelegate = index2;
                // All inventory zones route to the same handler with their own row and column, so
                // the handler receives interface coordinates and translates them itself.
                raw.HandleMouseEventDelegate = (ZenmevelMouseInput MouseInput) => { return HandleMouseEvent_InventorySlot(MouseInput, rowNumberForDelegate, columnNumberForDelegate); };
            }
        }

        InventorySlotDragNextMouseUpListener = new ZenmevelRawGUINextMouseUpListener();
        InventorySlotDragNextMouseUpListener.Delegate = (ZenmevelMouseInput MouseInput) => { return HandleMouseUp_InventoryMode(MouseInput); };

        for (int index = 0; index < EquipmentSlotActiveScreenZones.Length; index++)
        {
            EquipmentSlotActiveScreenZones[index] = ZenmevelRawGUIActiveScreenZone.Create("ChunkNonGUIHUD\nEquipment\n" + index, false);
            ZenmevelRawGUIActiveScreenZone raw = EquipmentSlotActiveScreenZones[index];
            int columnNumberForDelegate = index;
            // Equipment zones pass the 999 sentinel as row and their array index as column;
            // TranslateInterfaceColumnToActualEquipmentSlot later turns column c into slot type c
            // + 1.
            raw.HandleMouseEventDelegate = (ZenmevelMouseInput MouseInput) => { return HandleMouseEvent_InventorySlot(MouseInput, EQUIPMENT_SLOT_ROW_SPECIAL_IDENTIFIER, columnNumberForDelegate); };
        }

        healthBarRawZone = ZenmevelRawGUIActiveScreenZone.Create("ChunkNonGUIHUD\nHPBar", false);
        healthBarRawZone.HandleMouseEventDelegate = HandleMouseEvent_HealthBar;

        magicBarRawZone = ZenmevelRawGUIActiveScreenZone.Create("ChunkNonGUIHUD\nMPBar", false);
        magicBarRawZone.HandleMouseEventDelegate = HandleMouseEvent_MagicBar;

        planningButtonRawZone = ZenmevelRawGUIActiveScreenZone.Create("ChunkNonGUIHUD\nPlanningButton", true);
        planningButtonRawZone.HandleMouseEventDelegate = HandleMouseEvent_PlanningBar;
    }

    /// <summary>
    /// Resets interface state for a new game. With the inventory closed and the mode back at
    /// Usables, the first frame draws the single ability bar, and the keyboard cursor re-homes on
    /// the first inventory frame.
    /// </summary>
    public static void ReinitializeForNewGame()
    {
        IsDisplayingInventory = false;

        InventoryMode = InventoryMode.Usables;

        keyboardCursorInventorySlotRow = null;
        keyboardCursorInventorySlotRowColumn = 0;
        keyboardPressAndDragOriginInventorySlotRow = null;
        keyboardPressAndDragOriginInventorySlotRowColumn = -1;
        waitingOnNewRowFromInventoryAction = false;
        NotifiedByAbilityExecutionThatSwapPerformed = false;

        IsDisplayingStats = false;

        // Seeding the last-seen mouse offset with the current setting keeps
        // CheckForMouseSlotOffsetPopupEmission from treating the new game's value as a change and
        // showing its message.
        lastCurrentMouseSlotOffset = Game.Instance.GameSettings.FirstMouseAbilityOffset;

        // A mark pass followed at once by a sweep pass, with no Enable calls between them, puts
        // the zones through the same cycle as a frame in which no HUD widget was drawn.
        MarkAllRawGUIZones();
        SweepAllRawGUIZones();
    }
    /// <summary>
    /// Per-frame update of HUD timers: it advances the marker pulse and the keyboard cursor timer,
    /// then eases the minimap draw scale. Each minimap mode computes its own target and returns
    /// after easing toward it, so only one mode branch runs per call.
    /// </summary>
    public static void UpdateNonSim()
    {
        TimeSinceLastShift += Game.Instance.GameDeltaTime;

        // The cycle steps PlayerSizeOffset through 0.5, 1.0, 1.5, 2.0 while growing, and 2.0, 1.5,
        // 1.0, 0.5 while shrinking, one step per 0.15 s. For example, just after a flip to
        // shrinking at 2.0, t = 0.2 gives 1.5 and t = 0.35 gives 1.0; t = 0.5 then sets 0.5,
        // resets the timer and flips back to growing. A full round trip takes about 0.9 s.
        if (IsShiftingUp)
        { //player is below normal size

            if (TimeSinceLastShift > 0.45f)
            { //start shift up
                PlayerSizeOffset = 2.0f;
                TimeSinceLastShift = 0.0f;
                IsShiftingUp = false;
            }
            else
                if (TimeSinceLastShift > 0.3f)
                    PlayerSizeOffset = 1.5f;
                else
                    if (TimeSinceLastShift > 0.15f)
                        PlayerSizeOffset = 1.0f;
        }
        else
        { //player is above normal size

            if (TimeSinceLastShift > 0.45f)
            { //start shift down
                PlayerSizeOffset = 0.5f;
                TimeSinceLastShift = 0.0f;
                IsShiftingUp = true;
            }
            else
                if (TimeSinceLastShift > 0.3f)
                    PlayerSizeOffset = 1.0f;
                else
                    if (TimeSinceLastShift > 0.15f)
                        PlayerSizeOffset = 1.5f;
        }

        // Reduced visual stimulation pins the size at 1.0 after the cycle has run, so IsShiftingUp
        // still flips every 0.45 s. The health and magic colours test ReduceVisualStimulation
        // separately.
        if (Game.Instance.GameSettings.ReduceVisualStimulation)
            PlayerSizeOffset = 1.0f;

        // The cursor timer is frozen during a keyboard press-and-drag, so the highlight cannot
        // time out mid-drag.
        if (keyboardPressAndDragOriginInventorySlotRowColumn == -1)
            TimeSinceLastInventoryKeyboardCursorMove += Game.Instance.GameDeltaTime;


        bool isSizeChanging = false;

        // Detects a change in the inner image size since the last frame. All three mode branches
        // below snap to their target on such a frame.
        if (LastMinimapCurrentMinimapImageInnerWidth != Chunk.CurrentMinimapImageInnerWidth
            || LastMinimapCurrentMinimapImageInnerHeight != Chunk.CurrentMinimapImageInnerHeight)
        {
            LastMinimapCurrentMinimapImageInnerWidth = Chunk.CurrentMinimapImageInnerWidth;
            LastMinimapCurrentMinimapImageInnerHeight = Chunk.CurrentMinimapImageInnerHeight;
            isSizeChanging = true;
        }

        // Full mode fits the inner image into the screen less a 5 px margin on each side, and caps
        // the scale at 10. For example, on a 1920x1080 screen with a 128x64 image, scaleX = 1910 /
        // 128 ≈ 14.9 and scaleY = 1070 / 64 ≈ 16.7; the smaller one wins, and the cap brings it
        // down to 10.
        if (CurrentMinimapScale == MinimapScale.Full)
        {
            float myWidth = (float)Game.Instance.ActualWidth - ( 5 * 2 );
            float myHeight = (float)Game.Instance.ActualHeight - ( 5 * 2 );

            float scaleX = myWidth / Chunk.CurrentMinimapImageInnerWidth;
            float scaleY = myHeight / Chunk.CurrentMinimapImageInnerHeight;
            float newTarget = scaleX < scaleY ? scaleX : scaleY;
            if (newTarget > 10.0f)
                newTarget = 10.0f;

            // Easing rule shared by all modes: snap on a size change; otherwise step by 20 * delta
            // toward the target and clamp at it. Going from 4 to 10 at 60 fps therefore takes
            // about 0.3 s.
            if (isSizeChanging)
                CurrentMinimapDrawScale = newTarget;
            else if (CurrentMinimapDrawScale < newTarget)
            {
                CurrentMinimapDrawScale += MinimapScaleSpeed * Game.Instance.GameDeltaTime;
                if (CurrentMinimapDrawScale > newTarget)
                    CurrentMinimapDrawScale = newTarget;
            }
            else if (CurrentMinimapDrawScale > newTarget)
            {
                CurrentMinimapDrawScale -= MinimapScaleSpeed * Game.Instance.GameDeltaTime;
                if (CurrentMinimapDrawScale < newTarget)
                    CurrentMinimapDrawScale = newTarget;
            }
            return;
        }

        // Off mode targets 0, so the map shrinks at 20 units per second, e.g. from 3.0 to 0 in
        // 0.15 s. RenderChunkMap keeps drawing the image at the shrinking scale.
        if (CurrentMinimapScale == MinimapScale.Off)
        {
            float newTarget = 0.0f;

            if (isSizeChanging)
                CurrentMinimapDrawScale = newTarget;
            else if (CurrentMinimapDrawScale < newTarget)
            {
                CurrentMinimapDrawScale += MinimapScaleSpeed * Game.Instance.GameDeltaTime;
                if (CurrentMinimapDrawScale > newTarget)
                    CurrentMinimapDrawScale = newTarget;
            }
            else if (CurrentMinimapDrawScale > newTarget)
            {
                CurrentMinimapDrawScale -= MinimapScaleSpeed * Game.Instance.GameDeltaTime;
                if (CurrentMinimapDrawScale < newTarget)
                    CurrentMinimapDrawScale = newTarget;
            }
            return;
        }
        //If we get to this point, the minimap must be on in some way, either regular or half
        {
            // Windowed modes fit the image into a fraction of the screen taken from the settings.
            // For example, a 1920-wide screen with a 0.25 width fraction and a 128-tile-wide image
            // gives scaleX = 480 / 128 = 3.75. The smaller of scaleX and scaleY wins so both
            // limits hold, and then the setting's maximum scale caps the result.
            float myWidth = (float)Game.Instance.ActualWidth * Game.Instance.GameSettings.EffectiveMaxMinimapWidthPercent;
            float myHeight = (float)Game.Instance.ActualHeight * Game.Instance.GameSettings.EffectiveMaxMinimapHeightPercent;

            float scaleX = myWidth / Chunk.CurrentMinimapImageInnerWidth;
            float scaleY = myHeight / Chunk.CurrentMinimapImageInnerHeight;
            float newTarget = scaleX < scaleY ? scaleX : scaleY;
            if (newTarget > Game.Instance.GameSettings.EffectiveMaxMinimapScale)
                newTarget = Game.Instance.GameSettings.EffectiveMaxMinimapScale;

            // Double mode doubles the windowed target and then caps it at the full-screen fit,
            // including that fit's limit of 10. For example, a windowed target of 3.75 doubles to
            // 7.5, but on a 1080-high screen with a 200-tile-tall image the full fit is 1070 / 200
            // = 5.35, so 5.35 is used.
            if (CurrentMinimapScale == MinimapScale.Double)
            {
                newTarget *= 2.0f;

                float myDoubledWidth = (float)Game.Instance.ActualWidth - (5 * 2);
                float myDoubledHeight = (float)Game.Instance.ActualHeight - (5 * 2);

                float scaleDoubledX = myDoubledWidth / Chunk.CurrentMinimapImageInnerWidth;
                float scaleDoubledY = myDoubledHeight / Chunk.CurrentMinimapImageInnerHeight;
                float newDoubledTarget = scaleDoubledX < scaleDoubledY ? scaleDoubledX : scaleDoubledY;
                if (newDoubledTarget > 10.0f)
                    newDoubledTarget = 10.0f;

                //In this case, we need to also make sure we don't overflow our combined bounds
                if (newTarget > newDoubledTarget)
                    newTarget = newDoubledTarget;
            }

            // The comparisons come in the opposite order from the other branches, but the outcome
            // is the same: snap on a size change, otherwise step toward the target and clamp.
            if (isSizeChanging)
                CurrentMinimapDrawScale = newTarget;
            else if (CurrentMinimapDrawScale > newTarget)
            {
                CurrentMinimapDrawScale -= MinimapScaleSpeed * Game.Instance.GameDeltaTime;
                if (CurrentMinimapDrawScale < newTarget)
                    CurrentMinimapDrawScale = newTarget;
            }
            else if (CurrentMinimapDrawScale < newTarget)
            {
                CurrentMinimapDrawScale += MinimapScaleSpeed * Game.Instance.GameDeltaTime;
                if (CurrentMinimapDrawScale > newTarget)
                    CurrentMinimapDrawScale = newTarget;
            }
        }
    }

    /// <summary>
    /// Draws the minimap for the chunk of audiovisual relevance: the base image at (5, 5), then
    /// entity markers, then player markers, then a floor label below. The base texture is rebuilt
    /// first when the chunk, the wind state or the blip gauge has changed.
    /// </summary>
    public static void RenderChunkMap(UnityRenderer R)
    {
        // Both HUD renderers return at once while this debug flag is set.
        if (Game.Instance.DebugHideGhost)
            return;

        Chunk C = Game.Instance.GetChunkOfAudioVisualRelevance(false);
        // No map for a missing chunk, a negative tile width, the menu background chunk, the
        // diffuse-alternative render mode, or a chunk larger than MinimapMaxHeight in either
        // direction.
        if (C == null || C.CurrentWidthInTiles < 0 || C == Game.Instance.MenuBackgroundChunk
            || Game.Instance.renderer.BaseUseDiffuseAlternative
            || C.CurrentWidthInTiles > MinimapMaxHeight || C.CurrentHeightInTiles > MinimapMaxHeight)
            return;

        // Metadata is optional. Without it no mission data is looked up, so no mission can disable
        // the map.
        MissionTypeData missionData = null;
        if (C.Metadata != null)
            missionData = C.Metadata.DungeonNode.Dungeon.GetRelatedMissionTypeData(C.Region);
        if (missionData != null && missionData.IsChunkMapToBeDisabled)
            return;


        //Don't re-draw the minimap more often than once per second if our units are at least sending blips
        //This allows for LOS updates during blips, while not over-updating
        if (LastChunkIDRendered != C.ChunkPrimaryKeyID
            || LastWasHavingWindEvent != C.Region.GetIsHavingWindEvent())
        {
            // A chunk change or a wind-event change rebuilds the texture at once, without the
            // one-second limit that applies below.
            C.UpdateMinimapBaseTextureWithCurrentPOIStatus();
        }
        else if (LastImmobileOrBlipObjectGaugeNonSim != C.LastImmobileOrBlipObjectGaugeNonSim
            && System.DateTime.Now.Subtract(LastTimeMinimapUpdated).TotalMilliseconds > 1000)
        {
            C.UpdateMinimapBaseTextureWithCurrentPOIStatus();
        }

        if (Chunk.CurrentMinimapImage == null || Chunk.CurrentMinimapImage.Texture == null)
            return;

        DrawLayer StandardLayer = DrawLayer.PreGUI_ChunkMapNotFullScaleUnsorted;
        if (CurrentMinimapScale == MinimapScale.Full)
            StandardLayer = DrawLayer.GUI_ChunkMapFullScaleUnsorted;

        // Recorded only after the texture check passes, so a chunk whose texture is still missing
        // keeps triggering the immediate rebuild branch.
        LastChunkIDRendered = C.ChunkPrimaryKeyID;
        LastWasHavingWindEvent = C.Region.GetIsHavingWindEvent();

        int width = C.CurrentWidthInTiles;
        int height = C.CurrentHeightInTiles;

        float xFractionPerTile = (float)ChunkNonGUIHUD.MinimapImageSize / width;
        float yFractionPerTile = (float)ChunkNonGUIHUD.MinimapImageSize / height;

        int thisX = width, thisY = height;
        // The 5 px origin matches the margin UpdateNonSim takes off each side in Full mode, so the
        // scaled map plus both margins fits on the screen.
        int halfThisY = thisY / 2, mapStartingY = 5, mapStartingX = 5;

        //Figure out the center points, so we can draw things (like the player) in the proper place on the map
        R.DrawImageScaled(Chunk.CurrentMinimapImage, mapStartingX, mapStartingY, ColorMath.White, ShaderType.NormalImmuneToDiffuseOffsets,
            0f, 0f, ChunkNonGUIHUD.CurrentMinimapDrawScale, DrawFrom.UpperLeftScreen, StandardLayer);

        // For example, a 64-tile-tall chunk at draw scale 3 gives 5 + 192 = 197. Full-scale frames
        // leave the previous value in place.
        if (ChunkNonGUIHUD.CurrentMinimapScale != MinimapScale.Full)
            ChunkNonGUIHUD.LastMinimapMaxY = mapStartingY + (thisY * ChunkNonGUIHUD.CurrentMinimapDrawScale);

        //This only happens here so we know the scale

        float mapX, mapY;

        //Draw each actor
        {
            bool isTestChunk = C.Metadata != null && C.Metadata.IsTestChunk;
            // radius is half the length of a coloured marker line, and radiusBorder is its
            // thickness, which pulses with PlayerSizeOffset between 0.5 and 2 times the draw
            // scale.
            float radius = ChunkNonGUIHUD.CurrentMinimapDrawScale;
            float radiusBorder = ChunkNonGUIHUD.PlayerSizeOffset * ChunkNonGUIHUD.CurrentMinimapDrawScale;
            bool isSpecialEvenAtNight4 = false;
            // On these node types, monsters of Normal scale or larger get an enemy marker, as they
            // do on test chunks; elsewhere they get a marker only through the other rules below.
            if (C.Metadata != null)
            switch (C.Metadata.DungeonNode.NodeType)
            {
                case DungeonNodeType.GroundLevelMutualBaseAttackBattleground:
                case DungeonNodeType.GroundLevelSupplyDepotMeteorStormArea:
                case DungeonNodeType.UndergroundFixTheAnachronismsChamber:
                case DungeonNodeType.InteriorFixTheAnachronismsRoom:
                    isSpecialEvenAtNight4 = true;
                    break;
            }
            for (int index = 0; index < C.GameEntities.Count; index++)
            {
                GameEntity en = C.GameEntities[index];
                if (en == null) continue;

                // Entities that are absent for display, or that have no stamina left, are skipped,
                // so defeated actors drop off the map.
                if (en.GetIsConsideredAbsentFromChunk(AbsenteeType.Display))
                    continue;

                if (en.CurrentStamina <= 0.0f)
                    continue;

                Color C2 = ColorMath.Transparent;
                IGameImage image = null;
                bool requiresExplored = true;
                // The first matching rule picks the marker. The order is: a type-specific minimap
                // image, NPC-capable actors that are not player characters, monster allies or map
                // revealers, vengeful ghosts, large monsters on the special node types, bosses,
                // and large monsters on test chunks.
                if (en.TypeData.ActorSubData != null)
                {
                    if ( en.TypeData.ActorSubData.SpecialImageToUseOnMinimap != null)
                    {
                        image = en.TypeData.ActorSubData.SpecialImageToUseOnMinimap;
                        requiresExplored = en.TypeData.ActorSubData.SpecialImageToUseOnMinimapRequiresExplored;
                    }
                    else if (en.TypeData.ActorSubData.GetCanBeNPC(true, true) && en.PlayerCharacterInstanceSubData == null)
                    {
                        image = Game.imgMapLocationIndicatorNPC;
                        requiresExplored = false;
                    }
                    else if (en.TypeData.ActorSubData.MonsterAllyType > MonsterAllyType.None
                        || en.TypeData.ActorSubData.RevealsTheMinimap)
                    {
                        image = Game.imgMapLocationIndicatorNPC;
                        requiresExplored = false;
                    }
                    else if (en.TypeData.ActorSubData.IsVengefulGhost)
                    {
                        image = Game.imgMapLocationIndicatorBoss;
                    }
                    else if (isSpecialEvenAtNight4 && en.TypeData.ActorSubData.MonsterScale >= MonsterScale.Normal)
                    {
                        image = Game.imgMapLocationIndicatorEnemy;
                    }
                    else if (en.CharacterInstanceSubData != null && en.CharacterInstanceSubData.BossType != BossType.None)
                    {
                        image = Game.imgMapLocationIndicatorBoss;
                    }
                    else if (isTestChunk && en.TypeData.ActorSubData.MonsterScale >= MonsterScale.Normal)
                    {
                        image = Game.imgMapLocationIndicatorEnemy;
                    }
                }
                else
                {
                    switch (en.TypeData.Type)
                    {
                        case GameEntityType.WarpGateNoWater:
                        case GameEntityType.WarpGateWaterOrNon:
                        case GameEntityType.WarpGateWaterOnly:
                            // Warp gates swap between on and off icons as IsShiftingUp flips, so
                            // they blink on a 0.45 s rhythm. Interior fast-travel exits are listed
                            // so that they get no marker.
                            image = ChunkNonGUIHUD.IsShiftingUp ? Game.imgMapLocationIndicatorWarpOn : Game.imgMapLocationIndicatorWarpOff;
                            break;
                        case GameEntityType.InteriorFastTravelExit:
                            break;
                    }
                }

                // Entities for which no rule chose an image or a colour get no marker.
                if (C2 == ColorMath.Transparent && image == null)
                    continue;
                // Markers that need exploration are hidden until the entity touches an explored
                // tile.
                if (requiresExplored && !en.GetIsTouchingExploredTile())
                    continue;

                // Positions are shifted right by 6, a floor division by 64, before scaling. For
                // example, a centre X of 1000 becomes 15, and at draw scale 3 the marker lands at
                // 5 + 45 = 50 px.
                ZenmevelPoint Com = en.CalculateCenterOfMass(0);
                mapX = mapStartingX + ((Com.X >> 6) * ChunkNonGUIHUD.CurrentMinimapDrawScale);
                mapY = mapStartingY + ((Com.Y >> 6) * ChunkNonGUIHUD.CurrentMinimapDrawScale);
                // Marker icons pulse in scale as 0.8 + 0.2 * sin(NonSimTime * 4), between 0.6 and
                // 1.0, with one cycle about every 1.57 s. They are drawn from their centre, so the
                // pulse stays on the entity's position.
                if (image != null)
                    Game.Instance.renderer.DrawImageScaled(image, Mathf.RoundToInt(mapX), Mathf.RoundToInt(mapY), ColorMath.White,
                        ShaderType.NormalImmuneToDiffuseOffsets, 0.0f, 0.0f, 0.8f + (Mathf.Sin(Game.Instance.NonSimTime * 4f) * 0.2f),
                            DrawFrom.CenterScreen, StandardLayer);

                if (C2 != ColorMath.Transparent)
                    Game.Instance.renderer.DrawLineHorizontal(Mathf.RoundToInt(mapX - (radius)), Mathf.RoundToInt(mapX + (radius)), Mathf.RoundToInt(mapY), radiusBorder,
                    C2, ShaderType.NormalImmuneToDiffuseOffsets, DrawIn.ScreenUnits, true, StandardLayer);
            }
        }

        // Player markers come after the entity pass and use each controlled entity's
        // CurrentLocation instead of its centre of mass. Accounts whose entity is in another chunk
        // are skipped, and the local player gets a different icon from other players.
        for (int index = 0; index < World.Instance.AllPlayerAccounts.Count; index++)
        {
            PlayerAccount PA = World.Instance.AllPlayerAccounts[index];
            GameEntity controlledEntity = PA.CurrentlyControlledEntity;
            if (controlledEntity == null || controlledEntity.CurrentChunk != C)
                continue;

            mapX = mapStartingX + ((controlledEntity.CurrentLocation.X >> 6) * ChunkNonGUIHUD.CurrentMinimapDrawScale);
            mapY = mapStartingY + ((controlledEntity.CurrentLocation.Y >> 6) * ChunkNonGUIHUD.CurrentMinimapDrawScale);

            if (PA == Game.Instance.LocalPlayerAccount)
            {
                Game.Instance.renderer.DrawImageScaled(Game.imgMapLocationIndicator, Mathf.RoundToInt(mapX), Mathf.RoundToInt(mapY), ColorMath.White,
                    ShaderType.NormalImmuneToDiffuseOffsets, 0.0f, 0.0f, 0.8f + (Mathf.Sin(Game.Instance.NonSimTime * 4f) * 0.2f), DrawFrom.CenterScreen, StandardLayer);
            }
            else
            {
                Game.Instance.renderer.DrawImageScaled(Game.imgMapLocationIndicatorOtherPlayer, Mathf.RoundToInt(mapX), Mathf.RoundToInt(mapY), ColorMath.White,
                    ShaderType.NormalImmuneToDiffuseOffsets, 0.0f, 0.0f, 0.8f + (Mathf.Sin(Game.Instance.NonSimTime * 4f) * 0.2f), DrawFrom.CenterScreen, StandardLayer);
            }
        }

        // The label holds the floor text followed by the floor number, and is shown only when the
        // dungeon node's floor is not 0; a floor of -2, for example, appends "-2".
        string ChunkMapString = "";
        if (C.Metadata != null && C.Metadata.DungeonNode.Floor != 0)
        {
            if (ChunkMapString != "")
                ChunkMapString += " ";
            ChunkMapString += Language.DirectlyControlledCharacterHUD_Floor + C.Metadata.DungeonNode.Floor;
        }
        // The label sits just below the image, at Y = 5 + inner image height * draw scale.
        if (ChunkMapString != "")
            Game.Instance.renderer.DrawSpriteText(ChunkMapString, mapStartingX, mapStartingY + Mathf.RoundToInt(Chunk.CurrentMinimapImageInnerHeight * CurrentMinimapDrawScale),
                12.0f, ColorMath.White, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, StandardLayer);
    }


    /// <summary>
    /// Draws the player's HUD for one frame: either the inventory grid (with an equipment row in
    /// Enchants mode) or the active ability bar, then the health meter, magic meter and planning
    /// button, each placing its screen zone, and finally the dragged item's icon at the cursor.
    /// </summary>
    public static void RenderStats(int StartingX, int StartingY, int MaxHeight, UnityRenderer R, Chunk C)
    {
        if (Game.Instance.DebugHideGhost)
            return;

        // These states leave nothing to draw. The row count is reset so that the next inventory
        // frame compares against 0.
        if (Game.Instance.LocalPlayerAccount == null ||
            Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == null ||
            Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData == null ||
            Game.Instance.QueuedCrossChunkEffects.Count > 0 ||
            C == Game.Instance.MenuBackgroundChunk || //Normally we wouldn't render an actual chunk IN game while at the main menu, but in this particular case we're just about to do so.
            Game.Instance.IsClientWaitingForResponseToSentChunkTransitionQueueingAbilityMessage) //only possible in multiplayer clients
        {
            lastNumberOfInventoryRows = 0;
            return;
        }

        PlayerAccount PA = Game.Instance.LocalPlayerAccount;
        GameEntity Entity = PA.CurrentlyControlledEntity;

        // Every zone is marked here, the widgets below enable the zones they draw, and the sweep
        // at the end comes after the last Enable. New widgets must enable their zones between
        // these two calls.
        MarkAllRawGUIZones();

        if (IsDisplayingInventory)
        {
            // The grid is anchored 53 px above the bottom of the screen and stacks upward in 50 px
            // rows.
            int useStartingY = Game.Instance.ActualHeight - (50) - 3; //move this up a little since now we reserve the very top rows for the keyboard controls

            if (Entity.Inventory == null)
                Entity.Inventory = Inventory.Create();

            if (Entity.Inventory != null)
            {
                // Rows depend on the mode. Enchants always reports active row 0, and Usables uses
                // the account's active usables row.
                List<InventorySlot[]> rows = GetInventoryRowListBeingWorkedWith();

                int currentRowOffset = GetActiveRowBeingWorkedWith();

                // cursorRow is the row just before the active one, wrapping to the last row; for
                // example, with 4 rows an active row of 2 gives 1, and an active row of 0 gives 3.
                int cursorRow;
                if (currentRowOffset == 0)
                    cursorRow = rows.Count-1;
                else
                    cursorRow = currentRowOffset - 1;

                if (rows.Count > 0 && !ChunkNonGUIHUD.waitingOnNewRowFromInventoryAction)
                {
                    // The cursor is re-homed to cursorRow when its stored array is no longer in
                    // the list. The case of a null cursor during a keyboard drag is skipped, so
                    // the drag keeps control of the highlight.
                    if ((ChunkNonGUIHUD.keyboardCursorInventorySlotRow != null
                        || ChunkNonGUIHUD.keyboardPressAndDragOriginInventorySlotRow == null)
                        && !rows.Contains(ChunkNonGUIHUD.keyboardCursorInventorySlotRow)
                        && cursorRow >= 0 && cursorRow < rows.Count)
                        ChunkNonGUIHUD.keyboardCursorInventorySlotRow = rows[cursorRow];
                    // A keyboard drag whose origin row has vanished is cancelled, so the highlight
                    // and the press-and-drag state do not point at a stale array.
                    if (ChunkNonGUIHUD.keyboardPressAndDragOriginInventorySlotRow != null && !rows.Contains(ChunkNonGUIHUD.keyboardPressAndDragOriginInventorySlotRow))
                    {
                        ChunkNonGUIHUD.keyboardPressAndDragOriginInventorySlotRow = null;
                        ChunkNonGUIHUD.keyboardPressAndDragOriginInventorySlotRowColumn = -1;
                    }
                }

                int myNumberOfInventoryRows = rows.Count;
                // After an inventory action, the cursor moves to cursorRow once a new row appears
                // or a swap is reported. If cursorRow is out of range the flag stays set and the
                // check repeats next frame.
                if ((myNumberOfInventoryRows > lastNumberOfInventoryRows || ChunkNonGUIHUD.NotifiedByAbilityExecutionThatSwapPerformed)
                    && waitingOnNewRowFromInventoryAction)
                {
                    if (cursorRow >= 0 && cursorRow < rows.Count)
                    {
                        ChunkNonGUIHUD.keyboardCursorInventorySlotRow = rows[cursorRow];
                        ChunkNonGUIHUD.waitingOnNewRowFromInventoryAction = false;
                    }
                }

                ChunkNonGUIHUD.NotifiedByAbilityExecutionThatSwapPerformed = false; //reset this after attempting to use it, so that this doesn't affect further calls to RenderStats
                lastNumberOfInventoryRows = myNumberOfInventoryRows;

                // The rows are drawn in two passes, from the active row to the end and then from 0
                // up to the active row, so the active row sits at the bottom. For example, with 4
                // rows and active row 2, rows 2, 3, 0, 1 go at base, base-50, base-100 and
                // base-150 with interface rows 2, 1, 4, 3.
                InventorySlot[] inventorySlotRow = null;
                int workingV = useStartingY;
                int actualInventorySlotRowNumber = rows.Count;
                for (int rowOffset = currentRowOffset; rowOffset < rows.Count; rowOffset++)
                {
                    int interfaceRowOffset = rows.Count - rowOffset;
                    // Interface row rows.Count - rowOffset runs from 1 to rows.Count; rows that
                    // would need a zone row beyond index 10 are skipped.
                    if (rowOffset < 0 || interfaceRowOffset < 0 || interfaceRowOffset >= InventorySlotActiveScreenZones.Length
                        || rowOffset >= rows.Count)
                        continue;
                    ZenmevelRawGUIActiveScreenZone[] row = InventorySlotActiveScreenZones[interfaceRowOffset];
                    inventorySlotRow = rows[rowOffset];
                    RenderStatsHelper_RenderInventorySlotRow(R, Entity, StartingX, workingV, inventorySlotRow, row, interfaceRowOffset /*cursor*/,
                        /*CorrespondingKeyboardCursorRow*/ actualInventorySlotRowNumber, false /*mouse*/, true /*keyboard*/, false /*numbers*/);
                    workingV -= 50;
                    actualInventorySlotRowNumber--;
                }

                for (int rowOffset = 0; rowOffset < currentRowOffset; rowOffset++)
                {
                    int interfaceRowOffset = rows.Count - rowOffset;
                    if (rowOffset < 0 || interfaceRowOffset < 0 || rowOffset >= rows.Count)
                        continue;
                    ZenmevelRawGUIActiveScreenZone[] row = InventorySlotActiveScreenZones[interfaceRowOffset];
                    inventorySlotRow = rows[rowOffset];
                    RenderStatsHelper_RenderInventorySlotRow(R, Entity, StartingX, workingV, inventorySlotRow, row, interfaceRowOffset /*cursor*/, actualInventorySlotRowNumber /*keyboardcursor*/,
                        false /*mouse*/, true /*keyboard*/, false /*numbers*/);
                    workingV -= 50;
                    actualInventorySlotRowNumber--;
                }

                // With no rows, one blank row is drawn on zone row 0, so the grid still shows and
                // still takes clicks.
                if (myNumberOfInventoryRows <= 0)
                {
                    RenderStatsHelper_RenderInventorySlotRow(R, Entity, StartingX, workingV, null, InventorySlotActiveScreenZones[0], 0, actualInventorySlotRowNumber, false, true, false);
                    workingV -= 50;
                    actualInventorySlotRowNumber--;
                }

                // An extra blank row on zone row 0 appears above the grid while a drag or an
                // inventory action is pending, or while there are 1 or 0 rows, as long as fewer
                // than 10 rows exist. It maps to actual row rows.Count, the new-row drop target.
                if ((waitingOnNewRowFromInventoryAction || keyboardPressAndDragOriginInventorySlotRowColumn != -1
                    || mouseClickAndDragOriginRowAndColumn.Y != -1 || myNumberOfInventoryRows <= 1)
                    && rows.Count < 10)
                {
                    RenderStatsHelper_RenderInventorySlotRow(R, Entity, StartingX, workingV, null, InventorySlotActiveScreenZones[0], 0, actualInventorySlotRowNumber, false, true, false);
                    workingV -= 50;
                    actualInventorySlotRowNumber--;
                }

                // The equipment row is stacked above the last inventory row, and workingV moves up
                // to keep spacing for anything after it.
                if (InventoryMode == InventoryMode.Enchants)
                {
                    RenderStatsHelper_RenderEquipmentSlotRow(R, Entity, StartingX, workingV, EquipmentSlotActiveScreenZones);
                        workingV -= 50;
                }
            }
        }
        else
        {
            // The wind notice is shown only in bar view on ground-level chunks of a region with an
            // active wind event.
            if ( C.Region.GetIsHavingWindEvent() && C.GetIsGroundLevelChunk() )
            {
                R.DrawSpriteText(Language.Current.GetValue("DirectlyControlledCharacterHUD_WindEvent"),
                        StartingX + 160, StartingY + 20, 16.0f,
                        ColorMath.White, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff);
            }

            // Closing the inventory drops back to Usables, so the next time it opens it starts on
            // the usables rows.
            InventoryMode = InventoryMode.Usables;
            int xStart = StartingX, vStart = StartingY + 98;

            bool didShow = false;
            if (Entity.Inventory != null)
            {
                // The bar uses interface row Count - activeRow, so clicks translate back to the
                // active row; for example, with 3 rows and active row 1 the zone row is 2, and 3 -
                // 2 = 1. An out-of-range active row draws a blank bar on zone row 0.
                int activeRow = PA.GetCurrentlyActiveUsablesInventoryRowIndex(Entity.Inventory);
                if (activeRow >= 0 && activeRow < Entity.Inventory.OnHandUsablesSlotRows.Count)
                {
                    didShow = true;
                    InventorySlot[] inventorySlotRow = Entity.Inventory.OnHandUsablesSlotRows[activeRow];
                    int interfaceRowOffset = Entity.Inventory.OnHandUsablesSlotRows.Count - activeRow;

                    RenderStatsHelper_RenderInventorySlotRow(R, Entity, xStart, vStart, inventorySlotRow, InventorySlotActiveScreenZones[interfaceRowOffset],
                        -1 /*cursor always off here, since it can never be selected*/, -1, true /*mouse*/, false /*keyboard*/, true /*numbers*/);

                    // The union of the bar's zone rectangles gives the whole bar's bounds. The
                    // all-zeros rectangle marks the first pass, and the centre of the bounds
                    // anchors the mouse-offset popup.
                    ZenmevelRectangle abilityBarScreenRect = ZenmevelRectangle.AllZerosInstance;
                    for (int index = 0; index < InventorySlotActiveScreenZones[interfaceRowOffset].Length; index++)
                    {
                        ZenmevelRawGUIActiveScreenZone eachZone = InventorySlotActiveScreenZones[interfaceRowOffset][index];
                        if (abilityBarScreenRect.Equals(ZenmevelRectangle.AllZerosInstance))
                            abilityBarScreenRect = eachZone.ScreenRectangle;
                        else
                            abilityBarScreenRect = abilityBarScreenRect.GetUnionWith(eachZone.ScreenRectangle);
                    }
                    CheckForMouseSlotOffsetPopupEmission(abilityBarScreenRect.CalculateCenterPoint());
                }
            }
            if (!didShow)
            {
                RenderStatsHelper_RenderInventorySlotRow(R, Entity, xStart, vStart, null, InventorySlotActiveScreenZones[0], 0, -1, 
                    true /*mouse*/, false /*keyboard*/, true /*numbers*/);
            }
            lastNumberOfInventoryRows = 0;
        }

        // The mode label sits 25 px above MaxInventoryStartingY, which the row helpers leave at
        // the Y of the top-most row they drew.
        if (IsDisplayingInventory)
        {
            string invstr = "";
            switch (InventoryMode)
            {
                case InventoryMode.Usables:
                    invstr = string.Format(Language.Current.GetValue("InventoryUsables"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.OpenInventory_Usable2));
                    break;
                case InventoryMode.Enchants:
                    invstr = string.Format(Language.Current.GetValue("InventoryEnchants"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.OpenInventory_Enchants2));
                    break;
                default:
                    break;
            }
            R.DrawSpriteText(invstr, StartingX + 5, (MaxInventoryStartingY - 25),
                15.0f, ColorMath.White, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, DrawLayer.GUI_InventoryItemText);
        }

        // The meters sit 60 px above the top inventory row when the grid is open, or 55 px below
        // StartingY in bar view.
        int x = StartingX, v = IsDisplayingInventory ? MaxInventoryStartingY - 60 : StartingY + 55;

        //Health
        {
            // Thresholds pick the inner colour: below 0.33 red, below 0.66 yellow, otherwise
            // green. For example, 30 out of 100 gives 0.3 and red, which uses the flash shade
            // while IsShiftingUp is set unless visual stimulation is reduced.
            float healthPercentage = Entity.CurrentStamina / Entity.GetEffectiveMaxStamina(HealthMaxType.Normal);

            Color colorToUseForHealthInner = ColorMath.HealthGreenInner;
            if (healthPercentage < 0.33f)
            {
                //For a few MS, it goes to normal red
                if (ChunkNonGUIHUD.IsShiftingUp && !Game.Instance.GameSettings.ReduceVisualStimulation)
                    colorToUseForHealthInner = ColorMath.HealthRedFlashInner;
                else
                    //but if paused, or when the time shifts, it turns bright red
                    colorToUseForHealthInner = ColorMath.HealthRedNormalInner;
            }
            else
                if (healthPercentage < 0.66f)
                colorToUseForHealthInner = ColorMath.HealthYellowInner;

            //Current Stamina is the health of the player
            ZenmevelRectangle healthBarRect;
            // The meter's anchor is an 85x85 box at (x + 60, v - 65); RenderLifeMeterBar draws its
            // background and frame further left and up from this point, while the zone uses the
            // box itself.
            healthBarRect.X = x + 60;
            healthBarRect.Y = v - 65;
            healthBarRect.Width = 85;
            healthBarRect.Height = 85;

            // These strings are language keys; RenderLifeMeterBar looks them up with
            // Language.Current.GetValue and draws the result under the number.
            string invincibleString = "";
            if (Entity.TypeData.IsDeadPlayer)
                invincibleString = "Perished";
            else
                if (Entity.ActorInstanceSubData.IsInvincibleThisFrame)
                invincibleString = "Invincible";

            float healthVal = Entity.CurrentStamina;

            ChunkNonGUIHUD.RenderLifeMeterBar(healthBarRect.X, healthBarRect.Y, healthPercentage, R, colorToUseForHealthInner, healthVal, invincibleString,
                DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff);

            ChunkNonGUIHUD.CheckForHealthPopupEmission(healthBarRect.CalculateTopCenterPoint(), healthVal, Entity.ActorInstanceSubData.IsInvincibleThisFrame);

            healthBarRawZone.ScreenRectangle = healthBarRect;
            healthBarRawZone.Enable();
        }


        // The widgets line up left to right: health at x + 60, magic at x + 145, and the planning
        // button 226 px after the magic bar's left edge.
        x += 145;

        //Magic
        {

            int numberToUse = PA.CurrentlyControlledEntity.CurrentMana;
            int fullNumberToUse = PA.CurrentlyControlledEntity.GetEffectiveMaxMana();
            // For example, 45 out of 150 mana gives 0.3, which gets the red range and the same
            // flash rule as health.
            float percentage = (float)numberToUse / (float)fullNumberToUse;

            Color colorToUse = ColorMath.MagicGreenInner;
            if (percentage < .33f)
            {
                //For a few MS, it goes to normal red
                if (ChunkNonGUIHUD.IsShiftingUp && !Game.Instance.GameSettings.ReduceVisualStimulation)
                    colorToUse = ColorMath.MagicRedFlashInner;
                else
                    //but if paused, or when the time shifts, it turns bright red
                    colorToUse = ColorMath.MagicRedNormalInner;
            }
            else
                if (percentage < .66f)
                colorToUse = ColorMath.MagicYellowInner;

            ZenmevelRectangle magicBarRect;
            magicBarRect.X = x;
            magicBarRect.Y = v - 17;
            magicBarRect.Width = 220;
            magicBarRect.Height = 29;
            ChunkNonGUIHUD.RenderMagicMeterBar(magicBarRect.X, magicBarRect.Y, percentage, R, colorToUse, numberToUse, PercentBarType.Normal, DrawIn.ScreenUnits,
                DrawLayer.GUI_LowestFreestandingStuff);

            magicBarRawZone.ScreenRectangle = magicBarRect;
            magicBarRawZone.Enable();
        }

        x += 220;
        x += 6;

        //Planning Screen Button
        {

            ZenmevelRectangle buttonRect;
            buttonRect.X = x;
            buttonRect.Y = v - 20;
            buttonRect.Width = 120;
            buttonRect.Height = 29;
            // The button is not drawn while hostiles are in the player's chunk, and its zone is
            // then disabled so it takes no clicks.
            bool wasDrawn = ChunkNonGUIHUD.RenderHUDButtonText(buttonRect.X, buttonRect.Y, Language.HUDManagementAndPlanning, 
                R, ColorMath.White, 0, PercentBarType.Normal, DrawIn.ScreenUnits,
                DrawLayer.GUI_LowestFreestandingStuff);

            // The civilization popup rises from the button's top centre, using the player's
            // continent even when the entity is not in a chunk.
            ChunkNonGUIHUD.CheckForCivilizationProgressPopupEmission(buttonRect.CalculateTopCenterPoint(), Entity.GetContinentIAmOnEvenIfNotInChunk());

            planningButtonRawZone.ScreenRectangle = buttonRect;
            if (wasDrawn)
                planningButtonRawZone.Enable();
            else
                planningButtonRawZone.Disable();
        }

        SweepAllRawGUIZones();

        bool mustBeScaled = false;
        // The dragged item's icon follows the cursor. Icons that must be scaled are fitted so
        // their longer side is 40 px; an 80x64 sprite gets scale 0.5.
        IGameImage animator = GetImageToDrawNearMouseCursor(out mustBeScaled);

        if (animator != null)
        {
            if (mustBeScaled)
            {
                float scale = 40.0f / (animator.SpriteHeight > animator.SpriteWidth ? animator.SpriteHeight : animator.SpriteWidth);
                R.DrawImageScaled(animator, ZenmevelMouseInput.Instance.ScreenPoint.X, ZenmevelMouseInput.Instance.ScreenPoint.Y, ColorMath.White,
                   ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f, scale, DrawFrom.CenterScreen, DrawLayer.JustUnderMouseCursor);

            }
            else
                R.DrawImage(animator, ZenmevelMouseInput.Instance.ScreenPoint.X, ZenmevelMouseInput.Instance.ScreenPoint.Y,
                    ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f, DrawFrom.CenterScreen, DrawLayer.JustUnderMouseCursor);
        }
    }

    private static int lastCurrentVitalityInt = 0;
    private static float lastCurrentVitalityFloat = 0.0f;
    private static System.DateTime lastCurrentVitalityPopupTime = System.DateTime.Now;
    /// <summary>
    /// Shows a floating health change when the rounded health value differs from the last one. The
    /// baseline is not updated while throttled, so changes inside one second add up into the next
    /// popup; for example, health going from 50 to 47.6 shows "-2.4" in red.
    /// </summary>
    private static void CheckForHealthPopupEmission(ZenmevelPoint LocationCenter, float CurrentVitalityFloat, bool IsInvincibleThisFrame)
    {
        int currentValueAsInt = Mathf.RoundToInt(CurrentVitalityFloat);
        if (lastCurrentVitalityInt == currentValueAsInt)
            return;
        
        // Returning here leaves the stored values alone, so the next allowed popup reports the
        // full change since the last one shown.
        if ((System.DateTime.Now - ChunkNonGUIHUD.lastCurrentVitalityPopupTime).TotalSeconds < 1.0d)//cap this so it never emits more than once per second
            return;
        ChunkNonGUIHUD.lastCurrentVitalityPopupTime = System.DateTime.Now;

        float delta = CurrentVitalityFloat - ChunkNonGUIHUD.lastCurrentVitalityFloat;
        ChunkNonGUIHUD.lastCurrentVitalityInt = currentValueAsInt;
        ChunkNonGUIHUD.lastCurrentVitalityFloat = CurrentVitalityFloat;

        // The baseline is updated before this check, so damage taken while invincible never
        // appears in a later popup.
        if (IsInvincibleThisFrame)
            return;

        // Gains get an explicit "+"; losses already carry their minus sign from ToString.
        Game.Instance.AddHUDNonSimFloatingText((delta < 0.0f ? "" : "+")+delta.ToString("#,##0.#"), LocationCenter, BitmapFontType.SommetBlackOutline,
            14.0f, 14.0f, 4.0f, delta < 0.0f ? ColorMath.LessLightRed : ColorMath.LightGreen, DrawLayer.GUI_PopupsAboveLowestFreestandingStuff);
    }

    public static int lastSeenCivilizationProgressContinentID = -1;
    private static int lastSeenCivilizationProgress = 0;
    private static System.DateTime lastCivilizationProgressPopupTime = System.DateTime.Now;
    /// <summary>
    /// Shows the rise in continent civilization progress at most once every 6 s, together with the
    /// remaining progress to the next tier when there is one. For example, progress going from 120
    /// to 135 with a next threshold of 200 shows a gain of 15 and 65 remaining.
    /// </summary>
    private static void CheckForCivilizationProgressPopupEmission(ZenmevelPoint LocationCenter, Continent C)
    {
        // A new continent, or a drop in progress, resets the baseline without a popup.
        if (ChunkNonGUIHUD.lastSeenCivilizationProgressContinentID != C.ContinentPrimaryKeyID
            || ChunkNonGUIHUD.lastSeenCivilizationProgress > C.CurrentCivilizationProgress)
        {
            //continent switched, OR somehow it went DOWN, which should never happen
            ChunkNonGUIHUD.lastSeenCivilizationProgressContinentID = C.ContinentPrimaryKeyID;
            ChunkNonGUIHUD.lastSeenCivilizationProgress = C.CurrentCivilizationProgress;
        }
        int delta = C.CurrentCivilizationProgress - lastSeenCivilizationProgress;
        if (delta <= 0)
            return;

        // While throttled the baseline stays put, so gains inside the 6 s window add up into one
        // popup.
        if ((System.DateTime.Now - ChunkNonGUIHUD.lastCivilizationProgressPopupTime).TotalSeconds < 6.0d)
            return;
        ChunkNonGUIHUD.lastCivilizationProgressPopupTime = System.DateTime.Now;

        ChunkNonGUIHUD.lastSeenCivilizationProgress = C.CurrentCivilizationProgress;


        // The remaining-progress text goes 8 px above the button's top centre, and the gain text
        // 16 px higher again.
        LocationCenter.Y -= 8; //now drop this a little so these can be differentiated, and shift this down another 8 each time

        if (C.GetNextContinentTierThreshhold() > 0)
            Game.Instance.AddHUDNonSimFloatingText(string.Format(Language.Current.GetValue("CivilizationProgressIncreased2"),
                (C.GetNextContinentTierThreshhold() - C.CurrentCivilizationProgress).ToString("#,##0.##")),
                LocationCenter, BitmapFontType.SommetBlackOutline, 13.0f, 2.0f, 16.0f, ColorMath.White, DrawLayer.GUI_PopupsAboveLowestFreestandingStuff);

        LocationCenter.Y -= 16;

        Game.Instance.AddHUDNonSimFloatingText(string.Format(Language.Current.GetValue("CivilizationProgressIncreased1"),
            delta.ToString("#,##0.##")), LocationCenter, BitmapFontType.SommetBlackOutline,
            13.0f, 2.0f, 16.0f, ColorMath.White, DrawLayer.GUI_PopupsAboveLowestFreestandingStuff);
    }


    private static int lastCurrentMouseSlotOffset = 0;

    private static System.DateTime lastCurrentMouseSlotOffsetPopupTime = System.DateTime.Now;
    /// <summary>
    /// Shows a message when the first mouse-ability column setting changes.
    /// </summary>
    private static void CheckForMouseSlotOffsetPopupEmission(ZenmevelPoint LocationToDrawAt)
    {
        if (lastCurrentMouseSlotOffset == Game.Instance.GameSettings.FirstMouseAbilityOffset)
            return; //no change
        // The new value is stored before the throttle and game-start checks, so a change
        // suppressed by either is never shown later.
        lastCurrentMouseSlotOffset = Game.Instance.GameSettings.FirstMouseAbilityOffset; //store it

        if ((System.DateTime.Now - ChunkNonGUIHUD.lastCurrentMouseSlotOffsetPopupTime).TotalSeconds < 1.0d) //cap this so it never emits more than once per second
            return;
        ChunkNonGUIHUD.lastCurrentMouseSlotOffsetPopupTime = System.DateTime.Now;

        if (Game.Instance.RunStatus == RunStatus.GameStart)
            return; //don't pop this up every time the person changes their mind about the settings^^;

        Game.Instance.AddHUDNonSimFloatingText(Language.Current.GetValue("MouseSlotOffsetChangeFloatingText"), LocationToDrawAt, BitmapFontType.SommetBlackOutline,
            14.0f, 14.0f, 4.0f, ColorMath.LightYellow, DrawLayer.GUI_InventorySlotChangedMessage);
    }

    private static System.DateTime lastWasDraggingTime = System.DateTime.Now;

    public static int MaxInventoryStartingX = 0;
    public static int MaxInventoryStartingY = 0;

    /// <summary>
    /// True during a mouse drag, and for 500 ms after one ends, so a fast second click right after
    /// a drop is still treated as part of the drag. The timestamp only refreshes when this is
    /// called while a drag is active.
    /// </summary>
    public static bool GetIsDraggingInventoryItem()
    {
        if (mouseClickAndDragOriginRowAndColumn.Y != -1 && mouseClickAndDragOriginRowAndColumn.X != -1)
        {
            lastWasDraggingTime = System.DateTime.Now;
            return true;
        }
        return (System.DateTime.Now - lastWasDraggingTime).TotalMilliseconds < 500.0d;//if they try to fast double click, handle that case.
    }

    private static IGameImage GetImageToDrawNearMouseCursor(out bool MustBeScaled)
    {
        MustBeScaled = false;
        InventoryItem item = GetInventoryItemBeingDragged();
        if (item != null)
            return item.GetIconAnimatorImage(true, out MustBeScaled);
        return null;
    }

    /// <summary>
    /// Looks up the item under the drag origin. Equipment origins go through the column-to-slot
    /// mapping; inventory origins go through TranslateInterfacePointToActualPoint, and the extra
    /// row (actual row rows.Count) yields null because it holds no items.
    /// </summary>
    private static InventoryItem GetInventoryItemBeingDragged()
    {
        if (mouseClickAndDragOriginRowAndColumn.Y == -1 || mouseClickAndDragOriginRowAndColumn.X == -1)
            return null;//nothing being dragged

        GameEntity Entity = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;

        if (mouseClickAndDragOriginRowAndColumn.Y == EQUIPMENT_SLOT_ROW_SPECIAL_IDENTIFIER)
        {
            if (Entity.CharacterInstanceSubData == null || Entity.CharacterInstanceSubData.EquipmentSlots == null)
                return null;

            EquipmentSlotType type = TranslateInterfaceColumnToActualEquipmentSlot(mouseClickAndDragOriginRowAndColumn.X);
            if (type <= EquipmentSlotType.None || type >= EquipmentSlotType.Length)
                return null;

            EquipmentSlot sourceSlot = Entity.CharacterInstanceSubData.EquipmentSlots[(int)type];
            if (sourceSlot == null)
                return null;

            if (sourceSlot.EquippedItem == null)
                return null;

            return sourceSlot.EquippedItem;
        }
        else
        {
            if (Entity.Inventory == null)
                return null;

            //source point is where this relative to the actual row
            ZenmevelPoint actualOriginPoint = TranslateInterfacePointToActualPoint(mouseClickAndDragOriginRowAndColumn);

            List<InventorySlot[]> rows = GetInventoryRowListBeingWorkedWith();
            if (actualOriginPoint.X < 0 || actualOriginPoint.Y < 0 || actualOriginPoint.Y > rows.Count)
                return null;

            if (actualOriginPoint.Y == rows.Count)
                return null; //ignore it

            InventorySlot[] sourceRow = rows[actualOriginPoint.Y];
            if (actualOriginPoint.X >= sourceRow.Length)
                return null;

            InventorySlot sourceSlot = sourceRow[actualOriginPoint.X];
            if (sourceSlot.Item == null)
                return null;

            return sourceSlot.Item;
        }
    }

    /// <summary>
    /// Calls Mark on every inventory, equipment and bar zone; the matching sweep pass runs after
    /// the frame's Enable calls.
    /// </summary>
    private static void MarkAllRawGUIZones()
    {
        for (int rowOffset = 0; rowOffset < InventorySlotActiveScreenZones.Length; rowOffset++)
        {
            for (int columnOffset = 0; columnOffset < Inventory.NUMBER_OF_SLOTS_PER_ROW; columnOffset++)
            {
                InventorySlotActiveScreenZones[rowOffset][columnOffset].Mark();
            }
        }
        for (int columnOffset = 0; columnOffset < EquipmentSlotActiveScreenZones.Length; columnOffset++)
        {
            EquipmentSlotActiveScreenZones[columnOffset].Mark();
        }

        healthBarRawZone.Mark();
        magicBarRawZone.Mark();
        planningButtonRawZone.Mark();
    }

    /// <summary>
    /// Calls Sweep on the same zones in the same order as MarkAllRawGUIZones.
    /// </summary>
    private static void SweepAllRawGUIZones()
    {
        for (int rowOffset = 0; rowOffset < InventorySlotActiveScreenZones.Length; rowOffset++)
        {
            for (int columnOffset = 0; columnOffset < Inventory.NUMBER_OF_SLOTS_PER_ROW; columnOffset++)
            {
                InventorySlotActiveScreenZones[rowOffset][columnOffset].Sweep();
            }
        }
        for (int columnOffset = 0; columnOffset < EquipmentSlotActiveScreenZones.Length; columnOffset++)
        {
            EquipmentSlotActiveScreenZones[columnOffset].Sweep();
        }

        healthBarRawZone.Sweep();
        magicBarRawZone.Sweep();
        planningButtonRawZone.Sweep();
    }

    /// <summary>
    /// Draws one row of item slots at 50 px steps: frame, item icon, rarity niche, quantity, key
    /// and mouse binding labels, and a charge, overcharge, duration or cooldown bar. It also places
    /// and enables this row's zones. The latest call's X and Y are left in MaxInventoryStartingX
    /// and Y.
    /// </summary>
    private static void RenderStatsHelper_RenderInventorySlotRow(UnityRenderer R, GameEntity Entity, int X, int Y,
        InventorySlot[] InventorySlotRow, ZenmevelRawGUIActiveScreenZone[] ZoneRow, int CursorRowForInputChecking, int CorrespondingKeyboardCursorRow,
        bool ShowMouseSelection, bool ShowKeyboardSelection, bool RenderNumbersOverlay)
    {
        MaxInventoryStartingX = X;
        MaxInventoryStartingY = Y;

        OngoingCondition oc = Entity.GetOngoingConditionOfTypeOrNull(OngoingConditionType.ConcentratingOnSpellCrest);

        int priorNumberAsOffset = Game.Instance.GameSettings.FirstMouseAbilityOffset + 1;
        if (priorNumberAsOffset >= 10)
            priorNumberAsOffset = 0;

        // Each slot's zone is a 49x49 box at (X, Y - 5), while the frame image is drawn at Y - 8;
        // X advances 50 px per column.
        for (int columnOffset = 0; columnOffset < Inventory.NUMBER_OF_SLOTS_PER_ROW; columnOffset++)
        {
            if (ZoneRow != null)
            {
                ZenmevelRawGUIActiveScreenZone zone = ZoneRow[columnOffset];
                zone.ScreenRectangle.X = X;
                zone.ScreenRectangle.Y = Y - 5; //inner border--note that traditional item slot required a height of -1 offset to line up nicely, but this one needs -5
                zone.ScreenRectangle.Width = 49;
                zone.ScreenRectangle.Height = 49;

                zone.Enable();
            }

            // Columns 0 to 8 map to keys 1 to 9, and column 9 to key 0.
            KeyBind binding = KeyBind.Ingame_UseAbility1;
            KeyBind mouseBinding = KeyBind.Ingame_MouseAbility1_UKB1;
            switch (columnOffset)
            {
                case 0:
                    binding = KeyBind.Ingame_UseAbility1;
                    break;
                case 1:
                    binding = KeyBind.Ingame_UseAbility2;
                    break;
                case 2:
                    binding = KeyBind.Ingame_UseAbility3;
                    break;
                case 3:
                    binding = KeyBind.Ingame_UseAbility4;
                    break;
                case 4:
                    binding = KeyBind.Ingame_UseAbility5;
                    break;
                case 5:
                    binding = KeyBind.Ingame_UseAbility6;
                    break;
                case 6:
                    binding = KeyBind.Ingame_UseAbility7;
                    break;
                case 7:
                    binding = KeyBind.Ingame_UseAbility8;
                    break;
                case 8:
                    binding = KeyBind.Ingame_UseAbility9;
                    break;
                case 9:
                    binding = KeyBind.Ingame_UseAbility0;
                    break;
                default:
                    break;
            }

            // The seven mouse bindings start at the configured first mouse column and wrap around
            // ten columns. For example, with an offset of 8, column 8 gets Mouse1, column 9
            // Mouse2, column 0 (0 - 8 + 10 = 2) Mouse3, up to column 4 with Mouse7; column 5 gives
            // 7 and no binding.
            int keyBindOffset = columnOffset - Game.Instance.GameSettings.FirstMouseAbilityOffset;
            if (keyBindOffset < 0)
                keyBindOffset += 10;
            switch (keyBindOffset)
            {
                case 0:
                    mouseBinding = KeyBind.Ingame_MouseAbility1_UKB1;
                    break;
                case 1:
                    mouseBinding = KeyBind.Ingame_MouseAbility2_UKB1;
                    break;
                case 2:
                    mouseBinding = KeyBind.Ingame_MouseAbility3_UKB1;
                    break;
                case 3:
                    mouseBinding = KeyBind.Ingame_MouseAbility4_UKB1;
                    break;
                case 4:
                    mouseBinding = KeyBind.Ingame_MouseAbility5_UKB1;
                    break;
                case 5:
                    mouseBinding = KeyBind.Ingame_MouseAbility6_UKB1;
                    break;
                case 6:
                    mouseBinding = KeyBind.Ingame_MouseAbility7_UKB1;
                    break;
                default:
                    mouseBinding = KeyBind.None;
                    break;
            }


            IGameImage imageToUse = null;
            // The frame is chosen in order: the mouse frame for the first mouse column, overridden
            // by the keyboard highlight, and otherwise the not-usable variant for unusable items.
            // A keyboard-highlighted slot skips the usability check.
            if (ShowMouseSelection && columnOffset == Game.Instance.GameSettings.FirstMouseAbilityOffset)
                imageToUse = imgAbilityItemSlotMouse;
            else
                imageToUse = imgAbilityItemSlot;

            // The keyboard highlight needs both a recent cursor move and a match by array
            // reference and column with either the cursor or the keyboard drag origin.
            if (ShowKeyboardSelection && TimeSinceLastInventoryKeyboardCursorMove < THRESHOLD_TimeSinceLastInventoryKeyboardCursorMove
                && (InventorySlotRow == keyboardCursorInventorySlotRow && columnOffset == keyboardCursorInventorySlotRowColumn
                || InventorySlotRow == keyboardPressAndDragOriginInventorySlotRow && columnOffset == keyboardPressAndDragOriginInventorySlotRowColumn))
                imageToUse = imgAbilityItemSlotMouse;
            else
                if (InventorySlotRow != null)
            {
                InventorySlot IS = InventorySlotRow[columnOffset];
                InventoryItem item = IS.Item;
                if (item != null)
                {
                    //if not used yet, display the not used image
                    if (!AbilityTypeData.Lookup[(int)item.CanBeUsedToPerformAbility].GetIsAnyTierKnownOnContinent(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity)
                        || Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetIsForbiddenByMission(item.CanBeUsedToPerformAbility, false))
                    {
                        if (ShowMouseSelection && columnOffset == Game.Instance.GameSettings.FirstMouseAbilityOffset)
                            imageToUse = imgAbilityItemSlotMouseNotUsable;
                        else
                            imageToUse = imgAbilityItemSlotNotUsable;
                    }
                }
            }


            R.DrawImage(imageToUse, X, Y - 8, ShaderType.NormalImmuneToDiffuseOffsets, 0.0f, 0.0f, DrawFrom.UpperLeftScreen, DrawLayer.GUI_InventorySlot1);
            if (InventorySlotRow != null)
            {
                InventorySlot IS = InventorySlotRow[columnOffset];
                InventoryItem item = IS.Item;
                if (item != null)
                {

                    Ability ability = item.GetAssociatedAbility();
                    bool mustBeScaled;
                    IGameImage animator = item.GetIconAnimatorImage(true, out mustBeScaled);
                    if (animator != null)
                    {
                        if (mustBeScaled)
                        {
                            // Scaled icons are fitted to 40 px on the longer side and centred in
                            // the 50 px slot. For example, a 64x32 sprite gets scale 0.625,
                            // becomes 40x20, and sits 5 px in and 15 px down.
                            float scale = 40.0f / (float)(animator.SpriteHeight > animator.SpriteWidth ? animator.SpriteHeight : animator.SpriteWidth);
                            int scaledWidth = Mathf.RoundToInt(animator.SpriteWidth * scale);
                            int scaledHeight = Mathf.RoundToInt(animator.SpriteHeight * scale);
                            R.DrawImageScaled(animator, X + ((50 - scaledWidth) / 2), ((Y - 8)) + ((50 - scaledHeight) / 2),
                                ColorMath.White, ShaderType.NormalImmuneToDiffuseOffsets,
                                0f, 0f, scale, DrawFrom.UpperLeftScreen, DrawLayer.GUI_InventoryItemsUnsorted);

                        }
                        else
                            R.DrawImage(animator, X + ((50 - animator.SpriteWidth) / 2), ((Y - 8)) + ((50 - animator.SpriteHeight) / 2),
                                ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f, DrawFrom.UpperLeftScreen, DrawLayer.GUI_InventoryItemsUnsorted);
                    }

                    // The rarity niche is drawn right-aligned in the slot, 4 px above Y.
                    IGameImage nicheImage = item.GetRarityNicheImage();
                    if (nicheImage != null)
                    {
                        R.DrawImage(nicheImage, X + (50 - nicheImage.SpriteWidth), (Y - 4),
                            ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f, DrawFrom.UpperLeftScreen, DrawLayer.GUI_InventoryItemsUnsorted);
                    }

                    // The stack count shows for stacks above one, or for every stack of item types
                    // flagged to show their quantity.
                    int stackSizeQty = IS.NumberOfItems;
                    if (item.TypeData.ShouldDisplayInventoryQuantityOfAssociatedItemOnAbilityBar || stackSizeQty > 1)
                    {
                        string stackSizeString = stackSizeQty.ToString();

                        ZenmevelSize stackSizeSize = R.MeasureSpriteText(stackSizeString, BitmapFontType.SommetBlackOutline, 12.0f);
                        R.DrawSpriteText(stackSizeString, X + ((50 - stackSizeSize.Width) / 2), (Y + SLOT_TEXT_OFFSET),
                            stackSizeSize.Width, stackSizeSize.Height, 12.0f, ColorMath.White, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, DrawLayer.GUI_InventoryItemText);
                    }

                    if (RenderNumbersOverlay)
                    {
                        // The mouse label appears 30 px above the slot and only in
                        // keyboard-and-mouse action mode; the key label goes 20 px above.
                        if (mouseBinding != KeyBind.None && Game.Instance.GameSettings.CurrentControlMode == ControlMode.KeyboardAndMouseAction)
                        {
                            string mouseString = Game.Instance.GameSettings.GetHumanReadableMouseBindingDescription(mouseBinding, true, BindingDisplayPurpose.AbilityBarMouseBind);
                            if (mouseString.Length > 0)
                            {
                                ZenmevelSize mouseSize = R.MeasureSpriteText(mouseString, BitmapFontType.SommetBlackOutline, 10.0f);
                                R.DrawSpriteText(mouseString, X + ((50 - mouseSize.Width) / 2), (Y - 30), mouseSize.Width, mouseSize.Height, 10.0f,
                                    ColorMath.White, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, DrawLayer.GUI_InventoryItemText);
                            }
                        }

                        string keyBindString = Game.Instance.GameSettings.GetHumanReadableBindingDescription(binding);
                        ZenmevelSize keyBindSize = R.MeasureSpriteText(keyBindString, BitmapFontType.SommetBlackOutline, 16.0f);
                        R.DrawSpriteText(keyBindString, X + ((50 - keyBindSize.Width) / 2), (Y - 20),
                            keyBindSize.Width, keyBindSize.Height, 16.0f, ColorMath.White, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, DrawLayer.GUI_InventoryItemText);
                    }
                    if (ability != null)
                    {
                        int barX = X + 5;

                        bool alreadyDrawn = false;

                        // While the entity concentrates on this item's spell crest, its charge,
                        // overcharge and duration bars replace the cooldown bar.
                        if (oc != null)
                        {
                            if (oc.RelatedSpellCrest != null)
                            {
                                //this has to be the active concentration
                                if (oc.RelatedSpellCrest.GetIsSameItemAs(ability.RelatedItem, false))
                                {
                                    //we're concentrating on this
                                    int chargeNeeded = oc.RelatedSpellCrest.GetEquipEffectMagnitude(InventoryItemEquipEffectType.RequiresCharge);
                                    if (chargeNeeded > 0)
                                    {
                                        // Charge fill is accumulated magnitude over the required
                                        // charge; for example, 3 out of 6 fills half the bar.
                                        float perVal = (oc.AccumulatedMagnitude / chargeNeeded);
                                        if (perVal > 0)
                                        {
                                            alreadyDrawn = true;
                                            RenderPercentageBar(barX, Y + SLOT_PERCENTAGEBAR_OFFSET, PercentageBarSize.s40_6, perVal, R, ColorMath.Transparent, ColorMath.White, -1, DrawIn.ScreenUnits, DrawLayer.GUI_InventoryItemText);
                                        }
                                    }

                                    int overchargeAllowed = oc.RelatedSpellCrest.GetEquipEffectMagnitude(InventoryItemEquipEffectType.AllowsOvercharge);
                                    if (overchargeAllowed > 0)
                                    {
                                        // The overcharge level is the floor of the magnitude past
                                        // the required charge, and the fill is the fractional
                                        // part. For example, a requirement of 4 and a magnitude of
                                        // 5.3 give level 1, a red outer and yellow inner bar, and
                                        // 0.3 fill. Level 4 or more shows a full blue bar, and a
                                        // negative level draws nothing.
                                        int ocInt = Mathf.FloorToInt(oc.AccumulatedMagnitude - chargeNeeded);
                                        Color C = ColorMath.Transparent, C2 = ColorMath.Transparent;

                                        switch (ocInt)
                                        {
                                            case 0:
                                                C2 = ColorMath.Red;
                                                break;
                                            case 1:
                                                C = ColorMath.Red;
                                                C2 = ColorMath.Yellow;
                                                break;
                                            case 2:
                                                C = ColorMath.Yellow;
                                                C2 = ColorMath.Green;
                                                break;
                                            case 3:
                                                C = ColorMath.Green;
                                                C2 = ColorMath.Blue;
                                                break;
                                            case 4:
                                            default:
                                                if (ocInt >= 4)
                                                {
                                                    C = ColorMath.Blue;
                                                    C2 = ColorMath.Blue;
                                                }
                                                break;
                                        }

                                        if (C != ColorMath.Transparent || C2 != ColorMath.Transparent)
                                        {
                                            float perVal = (oc.AccumulatedMagnitude % 1.0f);
                                            if (ocInt >= 4)
                                                perVal = 1.0f;

                                            alreadyDrawn = true;
                                            RenderPercentageBar(X + 9, Y + 35,
                                                PercentageBarSize.s32_6, perVal, R, C, C2, -1, DrawIn.ScreenUnits, DrawLayer.GUI_InventoryItemText);
                                        }
                                    }

                                    // A continuous-fire crest shows time left out of a fixed 10 s;
                                    // for example, 2.5 s elapsed gives 0.75.
                                    float duration = oc.RelatedSpellCrest.GetEquipEffectMagnitude(InventoryItemEquipEffectType.FiresContinuously);
                                    if (duration > 0 )
                                    {
                                        duration = 10.0f; //hard coded at the moment
                                        float diff = duration - oc.TotalDurationThusFar;
                                        float perVal = diff / duration;
                                        if (perVal > 0)
                                        {
                                            alreadyDrawn = true;
                                            RenderPercentageBar(barX, Y + SLOT_PERCENTAGEBAR_OFFSET, PercentageBarSize.s40_6, perVal, R, ColorMath.Transparent, ColorMath.White, -1, DrawIn.ScreenUnits, DrawLayer.GUI_InventoryItemText);
                                        }
                                    }
                                }
                            }
                        }

                        if (!alreadyDrawn)
                        {
                            // Without a concentration bar, a cooldown under 1 draws a grey and
                            // blue bar. When the cooldown is finished, abilities flagged to show
                            // item quantity show how many of the related item are held, at the
                            // same spot as the stack count.
                            float per = Entity.GetCooldownPercentageFor(ability);
                            if (per < 1.0f)
                            {
                                RenderPercentageBar(barX, Y + SLOT_PERCENTAGEBAR_OFFSET, PercentageBarSize.s40_6, per, R, ColorMath.DarkerGray, ColorMath.LessLightBlue, -1, DrawIn.ScreenUnits, DrawLayer.GUI_InventoryItemText);
                            }
                            else
                            {
                                if (ability.RelatedItem != null)
                                {
                                    if (ability.TypeData.ShouldDisplayInventoryQuantityOfAssociatedItemOnAbilityBar)
                                    {
                                        string itemQtyString = Entity.GetAmountOfItemInInventory(ability.RelatedItem).ToString();
                                        ZenmevelSize sizeSize = R.MeasureSpriteText(itemQtyString, BitmapFontType.SommetBlackOutline, 12.0f);
                                        R.DrawSpriteText(itemQtyString, X + ((50 - sizeSize.Width) / 2), (Y + SLOT_TEXT_OFFSET), sizeSize.Width, sizeSize.Height, 12.0f,
                                            ColorMath.White, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, DrawLayer.GUI_InventoryItemText);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            X += 50;
        }

        // The number strip is drawn once per row, at the row's own top-left, offset 2 px left and
        // 24 px up.
        if ( RenderNumbersOverlay )
            R.DrawImage(imgAbilityBarNumbers, MaxInventoryStartingX - 2, MaxInventoryStartingY - 24, ShaderType.NormalImmuneToDiffuseOffsets, 0.0f, 0.0f,
                DrawFrom.UpperLeftScreen, DrawLayer.GUI_InventoryItemText);
    }

    /// <summary>
    /// Draws the equipment row in slot-type order from Legs up to Length, placing the zones as it
    /// goes. While an item is being dragged, only the slot its type may be equipped in is drawn.
    /// </summary>
    private static void RenderStatsHelper_RenderEquipmentSlotRow(UnityRenderer R, GameEntity Entity, int X, int Y, ZenmevelRawGUIActiveScreenZone[] ZoneRow)
    {
        if (Entity == null || Entity.CharacterInstanceSubData == null)
            return;

        //Show the applicable equipment slot if we're dragging something around
        EquipmentSlotType matchingSlot = EquipmentSlotType.None;
        // A dragged item that cannot be equipped reports None, so all slots stay visible while it
        // is dragged.
        InventoryItem itemBeingDragged = GetInventoryItemBeingDragged();
        if (itemBeingDragged != null)
            matchingSlot = itemBeingDragged.TypeData.MayBeEquippedInSlotType;


        MaxInventoryStartingX = X;
        MaxInventoryStartingY = Y;

        for (EquipmentSlotType oneSlotType = EquipmentSlotType.Legs; oneSlotType < EquipmentSlotType.Length; oneSlotType++)
        {
            if (ZoneRow != null)
            {
                // Zone index (int)slot - 1 is the inverse of
                // TranslateInterfaceColumnToActualEquipmentSlot, so a click on a zone maps back to
                // the slot drawn there. Zones are enabled even for slots hidden during a drag.
                ZenmevelRawGUIActiveScreenZone zone = ZoneRow[((int)oneSlotType) - 1];
                zone.ScreenRectangle.X = X;
                zone.ScreenRectangle.Y = Y - 5; //inner border--note that traditional item slot required a height of -1 offset to line up nicely, but this one needs -5
                zone.ScreenRectangle.Width = 49;
                zone.ScreenRectangle.Height = 49;

                zone.Enable();
            }

            // Equipment slots always use the highlighted frame.
            IGameImage imageToUse = imgAbilityItemSlotMouse;

            EquipmentSlot slot;
            if (Entity.CharacterInstanceSubData.EquipmentSlots == null)
                slot = null;
            else
                slot = Entity.CharacterInstanceSubData.EquipmentSlots[(int)oneSlotType];

            //Show an empty equipment slot if the type matches, or if we're not dragging something around anyway
            if (matchingSlot == EquipmentSlotType.None || matchingSlot == oneSlotType)
            {
                InventoryItem item;
                if (slot == null)
                    item = null;
                else
                    item = slot.EquippedItem;

                R.DrawImage(imageToUse, X, Y - 8, ShaderType.NormalImmuneToDiffuseOffsets, 0.0f, 0.0f, DrawFrom.UpperLeftScreen, DrawLayer.GUI_InventorySlot1);
                if (item != null)
                {
                    bool mustBeScaled;
                    IGameImage animator = item.GetIconAnimatorImage(true, out mustBeScaled);
                    if (animator != null)
                    {
                        if (mustBeScaled)
                        {
                            float scale = 40.0f / (float)(animator.SpriteHeight > animator.SpriteWidth ? animator.SpriteHeight : animator.SpriteWidth);
                            int scaledWidth = Mathf.RoundToInt(animator.SpriteWidth * scale);
                            int scaledHeight = Mathf.RoundToInt(animator.SpriteHeight * scale);
                            R.DrawImageScaled(animator, X + ((50 - scaledWidth) / 2), (Y - 8) + ((50 - scaledHeight) / 2),
                                ColorMath.White, ShaderType.NormalImmuneToDiffuseOffsets,
                                0f, 0f, scale, DrawFrom.UpperLeftScreen, DrawLayer.GUI_InventoryItemsUnsorted);
                        }
                        else
                            R.DrawImage(animator, X + ((50 - animator.SpriteWidth) / 2), (Y - 8) + ((50 - animator.SpriteHeight) / 2),
                                ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f, DrawFrom.UpperLeftScreen, DrawLayer.GUI_InventoryItemsUnsorted);
                    }

                    IGameImage nicheImage = item.GetRarityNicheImage();
                    if (nicheImage != null)
                    {
                        R.DrawImage(nicheImage, X + (50 - nicheImage.SpriteWidth), (Y - 4),
                            ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f, DrawFrom.UpperLeftScreen, DrawLayer.GUI_InventoryItemsUnsorted);
                    }
                }
                // The slot label key is built from the enum name, so renaming an EquipmentSlotType
                // value needs a matching language key.
                string slotName = Language.Current.GetValue("EquipmentSlotType_Name_" + oneSlotType);
                ZenmevelSize sizeSize = R.MeasureSpriteText(slotName, BitmapFontType.SommetBlackOutline, 12.0f);
                R.DrawSpriteText(slotName, X + ((50 - sizeSize.Width) / 2), (Y + SLOT_TEXT_OFFSET),
                        sizeSize.Width, sizeSize.Height, 12.0f, ColorMath.White, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, DrawLayer.GUI_InventoryItemText);

            }
            X += 50;
        }
    }

    /// <summary>
    /// Shorthand that passes no prefix and the Normal bar type.
    /// </summary>
    public static void RenderPercentageBar(int LocationX, int LocationY, PercentageBarSize PercentageBarSize, float Percentage, UnityRenderer R,
        Color OuterColor, Color InnerColor, int NumberToShow, DrawIn DrawIn, DrawLayer Layer)
    {
        RenderPercentageBar(LocationX, LocationY, PercentageBarSize, Percentage, R, OuterColor, InnerColor, NumberToShow, "", PercentBarType.Normal, DrawIn, Layer);
    }

    /// <summary>
    /// Shorthand that passes no prefix.
    /// </summary>
    public static void RenderPercentageBar(int LocationX, int LocationY, PercentageBarSize PercentageBarSize, float Percentage, UnityRenderer R,
        Color OuterColor, Color InnerColor, int NumberToShow, PercentBarType BarType, DrawIn DrawIn, DrawLayer Layer)
    {
        RenderPercentageBar(LocationX, LocationY, PercentageBarSize, Percentage, R, OuterColor, InnerColor, NumberToShow, "", BarType, DrawIn, Layer);
    }

    /// <summary>
    /// Draws a bar from a background image tinted OuterColor and a foreground image tinted
    /// InnerColor, cut to Percentage of its width, plus an optional number. A Transparent colour
    /// skips that layer, and an unknown size or image reports to the developer and draws nothing.
    /// </summary>
    public static void RenderPercentageBar(int LocationX, int LocationY, PercentageBarSize PercentageBarSize, float Percentage, UnityRenderer R,
        Color OuterColor, Color InnerColor, int NumberToShow, string NumberToShowPrefix, PercentBarType BarType, DrawIn DrawIn, DrawLayer Layer)
    {
        if (Percentage < 0.0f)
            Percentage = 0.0f;
        if (Percentage > 1.0f)
            Percentage = 1.0f;

        int itemPixelSize = 0, itemPixelHeight = 0;
        PercentBarImage pixelCountToUse = PercentBarImage.s100_12;
        // The 6 px-high sizes from 32 to 50 use the small 50x6 images; the 75 and 100 px sizes
        // keep the default 100x12 images.
        switch (PercentageBarSize)
        {
            case PercentageBarSize.s32_6:
                itemPixelSize = 32;
                itemPixelHeight = 6;
                pixelCountToUse = PercentBarImage.s50_6;
                break;
            case PercentageBarSize.s40_6:
                itemPixelSize = 40;
                itemPixelHeight = 6;
                pixelCountToUse = PercentBarImage.s50_6;
                break;
            case PercentageBarSize.s50_6:
                itemPixelSize = 50;
                itemPixelHeight = 6;
                pixelCountToUse = PercentBarImage.s50_6;
                break;
            case PercentageBarSize.s75_6:
                itemPixelSize = 75;
                itemPixelHeight = 6;
                break;
            case PercentageBarSize.s75_12:
                itemPixelSize = 75;
                itemPixelHeight = 12;
                break;
            case PercentageBarSize.s100_12:
                itemPixelSize = 100;
                itemPixelHeight = 12;
                break;
            default:
                ZenmevelDebugging.TellTheDeveloper("No RenderPercentageBar entry for PercentageBarSize " + PercentageBarSize + "!");
                return;
        }

        GameImage backgroundResource = null, foregroundResource = null;
        int backgroundSize = 0, backgroundSizeHeight = 0;
        switch (pixelCountToUse)
        {
            case PercentBarImage.s50_6:
                backgroundResource = Game.imgPercentageBarSmallBackground;
                foregroundResource = Game.imgPercentageBarSmallForeground;
                backgroundSize = 50;
                backgroundSizeHeight = 6;
                break;
            case PercentBarImage.s100_12:
                backgroundResource = Game.imgPercentageBarBackground;
                foregroundResource = Game.imgPercentageBarForeground;
                backgroundSize = 100;
                backgroundSizeHeight = 12;
                break;
            default:
                ZenmevelDebugging.TellTheDeveloper("No RenderPercentageBar entry for PercentBarImage " + pixelCountToUse + "!");
                return;
        }

        //The widths are scaled as floats, since items are layed out {Width}px apart, not 50px
        float scaleMultiplier = ((float)itemPixelSize / backgroundSize);
        float scaleBakedMultiplierForHeight = ((float)itemPixelHeight / backgroundSizeHeight);

        DrawFrom from = DrawFrom.UpperLeftScreen;
        if (DrawIn == DrawIn.GameUnits)
            from = DrawFrom.UpperLeftGameUnits;

        if (OuterColor != ColorMath.Transparent)
        {
            int myWidth = Mathf.RoundToInt(backgroundResource.SpriteWidth * scaleMultiplier);
            int myHeight = Mathf.RoundToInt(backgroundResource.SpriteHeight * scaleBakedMultiplierForHeight);
            if (myWidth > 0 && myHeight > 0)
                R.DrawImage(backgroundResource, LocationX, LocationY, OuterColor, ShaderType.NormalImmuneToDiffuseOffsets, 0.0f, 0.0f, false, false, 0.0f, 0.0f,
                    myWidth, myHeight, false, UVUseType.ExtendedStretched, from, Layer);
        }

        if (InnerColor != ColorMath.Transparent)
        {
            // The fill width also scales by Percentage; for example, s40_6 at 0.25 with a 50 px
            // sprite gives 50 * 0.8 * 0.25 = 10 px. A width that rounds to 0 draws nothing.
            int myWidth = Mathf.RoundToInt(foregroundResource.SpriteWidth * scaleMultiplier * Percentage);
            int myHeight = Mathf.RoundToInt(foregroundResource.SpriteHeight * scaleBakedMultiplierForHeight);
            if (myWidth > 0 && myHeight > 0)
                R.DrawImage(foregroundResource, LocationX, LocationY, InnerColor, ShaderType.NormalImmuneToDiffuseOffsets, 0.0f, 0.0f, false, false, 0.0f, 0.0f,
                    myWidth, myHeight, false, UVUseType.ExtendedStretched, from, Layer);
        }
        // A NumberToShow of -1 hides the text unless the bar type allows negatives;
        // DrawPercentSign adds "%", and the prefix goes in front.
        if (NumberToShow >= 0 || BarType == PercentBarType.AllowNegatives)
        {
            string statString = NumberToShow.ToString("#,##0");
            switch (BarType)
            {
                case PercentBarType.Normal:
                case PercentBarType.AllowNegatives:
                    break;
                case PercentBarType.DrawPercentSign:
                    statString = statString + "%";
                    break;
                default:
                    break;
            }

            if (NumberToShowPrefix != "")
                statString = NumberToShowPrefix + statString;
            ZenmevelSize statSize = R.MeasureSpriteText(statString, BitmapFontType.SommetBlackOutline, 12.0f);

            // Under half full, the number sits right-aligned 2 px inside the bar's end, over the
            // empty part; otherwise it sits 2 px from the left, over the fill. For example, 12 px
            // of text on a 40 px bar starts at 26.
            bool isSmall = Percentage < 0.5f;
            Color colorToUseForStat = InnerColor;
            int useStatX = isSmall ? itemPixelSize - statSize.Width - 2 : 2;
            int useStatY = (itemPixelHeight - statSize.Height) / 2;
            R.DrawSpriteText(statString, LocationX + useStatX, LocationY + useStatY+2, 12.0f, colorToUseForStat,
                BitmapFontType.SommetBlackOutline, DrawIn, Layer);
        }
    }

    /// <summary>
    /// Draws the round life meter: a background, one of 21 fill frames, the number centred in a
    /// 70x70 box, and optional secondary text below it.
    /// </summary>
    public static void RenderLifeMeterBar(int LocationX, int LocationY, float Percentage, UnityRenderer R, Color InnerColor, float NumberToShow, string SecondaryText,
        DrawIn DrawIn, DrawLayer Layer)
    {
        if (Percentage < 0.0f)
            Percentage = 0.0f;
        if (Percentage > 1.0f)
            Percentage = 1.0f;

        // The frame index is the fraction times 20, rounded; for example, 0.47 gives 9.4 and frame
        // 9, and a full meter gives frame 20.
        int index = Mathf.RoundToInt(Percentage * 20.0f);

        //In case we've got bad data, fix it
        if (index > 20)
            index = 20;
        if (index < 0)
            index = 0;

        IGameImage image = Game.animLifeMeter.Images[index];

        // The background is drawn 90 px left and 29 px up of the given point, the frame 29 px left
        // and up, while the text box starts at the point itself.
        R.DrawImage(Game.imgLifeMeterBackground, LocationX - 90, LocationY - 29,
            ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f, DrawFrom.UpperLeftScreen, Layer);

        R.DrawImage(image, LocationX - 29, LocationY - 29,
            ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f, DrawFrom.UpperLeftScreen, Layer);

        if (NumberToShow >= 0.0f)
        {
            string statString = NumberToShow.ToString("#,##0.#");
            ZenmevelSize statSize = R.MeasureSpriteText(statString, BitmapFontType.SommetBlackOutline, 14.0f);
            
            Color colorToUseForStat = InnerColor;

            int useStatX = (70 - statSize.Width) / 2;
            int useStatY = (70 - statSize.Height) / 2;
            R.DrawSpriteText(statString, LocationX + useStatX, LocationY + useStatY + 2, 14.0f, colorToUseForStat,
                BitmapFontType.SommetBlackOutline, DrawIn, Layer);

            //secondary text
            if (SecondaryText != "")
            {

                // SecondaryText is a language key, looked up here and drawn 12 px below the number
                // in the same colour.
                statString = Language.Current.GetValue(SecondaryText);
                statSize = R.MeasureSpriteText(statString, BitmapFontType.SommetBlackOutline, 12.0f);

                useStatX = (70 - statSize.Width) / 2;
                //again use usestatY
                R.DrawSpriteText(statString, LocationX + useStatX, LocationY + useStatY + 14, 12.0f, colorToUseForStat, BitmapFontType.SommetBlackOutline, DrawIn, Layer);
            }
        }
    }

    /// <summary>
    /// Draws the magic meter as background, tiled fill and overlay, with the number centred across
    /// the 220x29 bar.
    /// </summary>
    public static void RenderMagicMeterBar(int LocationX, int LocationY, float Percentage, UnityRenderer R, Color InnerColor,
        int NumberToShow, PercentBarType BarType, DrawIn DrawIn, DrawLayer Layer)
    {
        if (Percentage < 0.0f)
            Percentage = 0.0f;
        if (Percentage > 1.0f)
            Percentage = 1.0f;

        // The fill is 193 px times the fraction plus a fixed 15 px. For example, 0.4 gives 77.2,
        // rounded to 77, for 92 px; an empty meter still shows 15 px.
        int myWidth = Mathf.RoundToInt(193.0f * Percentage);
        if (myWidth < 0)
            myWidth = 0;
        if (myWidth > 193)
            myWidth = 193;
        myWidth += 15;

        R.DrawImage(Game.imgMagicMeterBackground, LocationX, LocationY, ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f, DrawFrom.UpperLeftScreen, Layer);

        R.DrawImage(Game.imgMagicMeterBar, LocationX, LocationY, ColorMath.White, ShaderType.NormalImmuneToDiffuseOffsets,
            0f, 0f, false, false, 0f, 0f,
            myWidth, 32, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, Layer);

        R.DrawImage(Game.imgMagicMeterOverlay, LocationX, LocationY, ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f, DrawFrom.UpperLeftScreen, Layer);
        if (NumberToShow >= 0 || BarType == PercentBarType.AllowNegatives)
        {
            string statString = NumberToShow.ToString("#,##0");
            switch (BarType)
            {
                case PercentBarType.Normal:
                case PercentBarType.AllowNegatives:
                    break;
                case PercentBarType.DrawPercentSign:
                    statString = statString + "%";
                    break;
                default:
                    break;
            }

            ZenmevelSize statSize = R.MeasureSpriteText(statString, BitmapFontType.SommetBlackOutline, 14.0f);

            Color colorToUseForStat = InnerColor;

            int useStatX = (220 - statSize.Width) / 2;
            int useStatY = (29 - statSize.Height) / 2;
            R.DrawSpriteText(statString, LocationX + useStatX, LocationY + useStatY + 2, 14.0f, colorToUseForStat,
                BitmapFontType.SommetBlackOutline, DrawIn, Layer);
        }
    }

    /// <summary>
    /// Draws the planning button with centred text and returns true; it returns false without
    /// drawing while hostiles are in the local player's chunk.
    /// </summary>
    public static bool RenderHUDButtonText(int LocationX, int LocationY, string Text, UnityRenderer R, Color InnerColor,
        int NumberToShow, PercentBarType BarType, DrawIn DrawIn, DrawLayer Layer)
    {
        // The hostile check is skipped on a multiplayer server and when no controlled entity or
        // chunk exists. An entity that is invincible this frame also skips it and keeps the
        // button.
        if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer
            && Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null
            && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null )
        {
            GameEntity ge = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
            if (ge.ActorInstanceSubData != null && !ge.ActorInstanceSubData.IsInvincibleThisFrame)
            {
                if (ge.CurrentChunk.GetHasAnyHostiles())
                    return false;
            }
        }

        R.DrawImage(Game.imgHUDButton, LocationX, LocationY, ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f, DrawFrom.UpperLeftScreen, DrawLayer.GUI_LowestFreestandingStuff);

            ZenmevelSize statSize = R.MeasureSpriteText(Text, BitmapFontType.SommetBlackOutline, 12.0f);

            Color colorToUseForStat = InnerColor;

            int useStatX = (120 - statSize.Width) / 2;
            int useStatY = (29 - statSize.Height) / 2;
            R.DrawSpriteText(Text, LocationX + useStatX, LocationY + useStatY + 2, 12.0f, colorToUseForStat,
                BitmapFontType.SommetBlackOutline, DrawIn, Layer);

            return true;
    }

    /// <summary>
    /// Stops at the second slot that holds an item with a positive count; a null row gives false.
    /// </summary>
    private static bool GetContainsAtLeastTwoPopulatedSlots(InventorySlot[] Row)
    {
        if (Row == null)
            return false;

        bool foundOneAlready = false;

        InventorySlot IS;
        for (int index = 0; index < Row.Length; index++)
        {
            IS = Row[index];
            if (IS.Item != null && IS.NumberOfItems > 0)
            {
                if (foundOneAlready)
                    return true;
                foundOneAlready = true;
            }
        }
        return false;
    }


    /// <summary>
    /// Returns 0 unless the list being worked with has exactly ten rows.
    /// </summary>
    private static int GetMinimumKeyboardCursorRow()
    {
        GameEntity Entity = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
        if (Entity.Inventory == null)
            return 0;

        List<InventorySlot[]> rows = GetInventoryRowListBeingWorkedWith();
        if (rows.Count == 10)
            return 1; //in this case, the top row is added purely for swapping and dragging, and can never be the active row
        return 0; //this can be selected for its own sake, and just needs our standard offset.
    }

    /// <summary>
    /// Turns row arrays into list indices before swapping. A null row stands for the extra row at
    /// index rows.Count, and an array not in the list gives -1 from IndexOf, which stops the swap
    /// at the helper's bounds check.
    /// </summary>
    private static void SwapItemsInSlots(InventorySlot[] SourceRow, int SourceColumn, InventorySlot[] TargetRow, int TargetColumn)
    {
        GameEntity Entity = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
        if (Entity.Inventory == null)
            return;

        List<InventorySlot[]> rows = GetInventoryRowListBeingWorkedWith();

        ZenmevelPoint originPoint; //ok, this sucks, so since these two rows could both be one extra, I gotta do this
        originPoint.X = SourceColumn;
        if (SourceRow == null)
            originPoint.Y = rows.Count; //dragging from extra slot
        else
            originPoint.Y = rows.IndexOf(SourceRow); //dragging from one of the list
        ZenmevelPoint targetPoint;
        targetPoint.X = TargetColumn;
        if (TargetRow == null)
            targetPoint.Y = rows.Count; //dragging from extra slot
        else
            targetPoint.Y = rows.IndexOf(TargetRow); //dragging from one of the list

        SwapItemsInSlotsHelper(originPoint, targetPoint);
    }

    /// <summary>
    /// With the inventory closed, the usables rows are used whatever the mode. A mode without a
    /// case gives null.
    /// </summary>
    private static List<InventorySlot[]> GetInventoryRowListBeingWorkedWith()
    {
        GameEntity Entity = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
        if (Entity.Inventory == null)
            return null;

        if (!IsDisplayingInventory)//stats only
            return Entity.Inventory.OnHandUsablesSlotRows;

        switch (InventoryMode)
        {
            case InventoryMode.Usables:
                return Entity.Inventory.OnHandUsablesSlotRows;
            case InventoryMode.Enchants:
                return Entity.Inventory.OnHandEnchantsSlotRows;
        }
        return null;
    }

    /// <summary>
    /// Translates both interface points to actual points and hands them to the helper.
    /// </summary>
    private static void SwapItemsInSlots(ZenmevelPoint InterfacePoint1, ZenmevelPoint InterfacePoint2)
    {
        //source point is where this relative to the actual row
        ZenmevelPoint actualPoint1 = TranslateInterfacePointToActualPoint(InterfacePoint1);
        ZenmevelPoint actualPoint2 = TranslateInterfacePointToActualPoint(InterfacePoint2);

        SwapItemsInSlotsHelper(actualPoint1, actualPoint2);
    }

    /// <summary>
    /// Builds and queues a swap or drop ability for two actual slot points. Identical points do
    /// nothing. The ability carries the source item and count, and the target's item and count, so
    /// the receiver can compare them with what it finds.
    /// </summary>
    private static void SwapItemsInSlotsHelper(ZenmevelPoint ActualOriginPoint, ZenmevelPoint ActualTargetPoint)
    {
        if (ActualOriginPoint.X == ActualTargetPoint.X && ActualOriginPoint.Y == ActualTargetPoint.Y)
            return;//invalid

        GameEntity Entity = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
        if (Entity.Inventory == null)
            return;


        List<InventorySlot[]> rows = GetInventoryRowListBeingWorkedWith();
        // A negative target column marks a drop rather than a swap; the mouse-up listener passes
        // (-1, -1), whose column stays -1 after translation. A drop is abandoned when there is no
        // source slot or the entity is in no chunk.
        bool wasShiftClicked = ActualTargetPoint.X < 0;
        InventorySlot sourceSlot = Entity.Inventory.GetSlotAtPoint(InventoryMode, ActualOriginPoint);
        InventorySlot targetSlot = Entity.Inventory.GetSlotAtPoint(InventoryMode, ActualTargetPoint);

        if (wasShiftClicked )//otherwise it's shift-clicking to take off our weapon
        {
            if ( sourceSlot == null )
                return; //If it wasn't shift clicking, but we don't have our weapon in that slot, then NO WEAPON EXISTS TO BE TAKEN OFF OF US, SO THIS IS ILLEGAL.
            if (Entity.CurrentChunk == null)
                return; //this case shouldn't ever happen, but just in case.
        }

        QueuedAbilityUse qau = QueuedAbilityUse.Create(Entity.PrimaryKeyID, Ability.Create(wasShiftClicked ? AbilityType.DropItemFromSlot : AbilityType.SwapItemsInSlots));
        qau.OriginPoint = ActualOriginPoint;
        qau.TargetPoint = ActualTargetPoint;
        qau.InventoryMode = ChunkNonGUIHUD.InventoryMode;

        //special case - The drag and drop was into some row that is not there right now.  Inform the server that we want to add a row at this index,
        //and use that instead when it's all over
        if (ActualOriginPoint.Y >= rows.Count || ActualTargetPoint.Y >= rows.Count)
        {
            int currentActiveRow = ChunkNonGUIHUD.GetActiveRowBeingWorkedWith();
            if (currentActiveRow > 0)
                qau.InsertNewInventorySlotRowAtIndex = currentActiveRow;
        }

        if (sourceSlot != null)
        {
            qau.GemToSocketOrItemToDrop = sourceSlot.Item;
            qau.Magnitude = sourceSlot.NumberOfItems;
            // A drop of a stack larger than one sends a quantity of 1 unless the force-drop-all
            // binding is active; for example, dropping a stack of 12 drops one item.
            if (wasShiftClicked && qau.Magnitude > 1
                && Game.Instance.ActiveKeyBinds[(int)KeyBind.ForceDropQuantityToAll] == InputSource.None)
                qau.Magnitude = 1;
        }
        if (targetSlot != null)
        {
            qau.ExpectedTargetInventorySlotItem = targetSlot.Item;
            qau.ExpectedTargetInventorySlotQuantity = targetSlot.NumberOfItems;
        }

        // A negative row on either end discards the built ability without queueing it.
        if (qau.OriginPoint.Y < 0 || qau.TargetPoint.Y < 0)
            return; //out of bounds, do nothing

        // The ability goes to the entity's chunk when it has one, otherwise to the game's queue.
        if (Entity.CurrentChunk != null)
            Entity.CurrentChunk.QueueAbilityUse(qau);
        else
            Game.Instance.QueueAbilityUse(qau);
    }

    private static void SwapFromEquipmentSlotToInventorySlot(ZenmevelPoint EquipmentSlotPoint, ZenmevelPoint InventorySlotPoint)
    {
        // Turns an equipment column into its slot type before the swap.
        SwapFromEquipmentSlotToInventorySlot(TranslateInterfaceColumnToActualEquipmentSlot(EquipmentSlotPoint.X), InventorySlotPoint);
    }

    private static void SwapFromEquipmentSlotToInventorySlot(EquipmentSlotType EquipmentSlotType, ZenmevelPoint InventorySlotPoint)
    {
        // None and Length mark columns outside the slot range and are rejected here.
        if (EquipmentSlotType <= EquipmentSlotType.None || EquipmentSlotType >= EquipmentSlotType.Length)
            return;

        ZenmevelPoint actualPoint = TranslateInterfacePointToActualPoint(InventorySlotPoint);

        SwapFromEquipmentSlotToInventorySlot_Helper(EquipmentSlotType, actualPoint);
    }

    /// <summary>
    /// Builds and queues a move between an equipment slot and an inventory slot, or a drop from the
    /// equipment slot when the target column is negative. The inventory point uses the current
    /// mode's rows.
    /// </summary>
    private static void SwapFromEquipmentSlotToInventorySlot_Helper(EquipmentSlotType ActualEquipmentSlot, ZenmevelPoint ActualTargetPoint)
    {
        GameEntity Entity = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
        if (Entity.Inventory == null)
            return;

        if (Entity.CharacterInstanceSubData == null)
            return;

        if (ActualEquipmentSlot <= EquipmentSlotType.None || ActualEquipmentSlot >= EquipmentSlotType.Length)
            return;

        List<InventorySlot[]> rows = Entity.Inventory.OnHandEnchantsSlotRows;
        bool wasShiftClicked = ActualTargetPoint.X < 0;
        EquipmentSlot equipmentSlot;
        if (Entity.CharacterInstanceSubData.EquipmentSlots == null)
            equipmentSlot = null;
        else
            equipmentSlot = Entity.CharacterInstanceSubData.EquipmentSlots[(int)ActualEquipmentSlot];
        InventorySlot targetSlot = Entity.Inventory.GetSlotAtPoint(InventoryMode, ActualTargetPoint);

        if (wasShiftClicked)//otherwise it's shift-clicking to take off our weapon
        {
            if (equipmentSlot == null)
                return; //If it wasn't shift clicking, but we don't have our weapon in that slot, then NO WEAPON EXISTS TO BE TAKEN OFF OF US, SO THIS IS ILLEGAL.
            if (Entity.CurrentChunk == null)
                return; //this case shouldn't ever happen, but just in case.
        }

        // An occupied target must hold an item equippable in this very slot; otherwise nothing is
        // queued.
        if (targetSlot != null && targetSlot.Item != null)
        {
            if (targetSlot.Item.TypeData.MayBeEquippedInSlotType != ActualEquipmentSlot)
                return; //can't swap into this slot
        }

        QueuedAbilityUse qau = QueuedAbilityUse.Create(Entity.PrimaryKeyID, Ability.Create(wasShiftClicked ? AbilityType.DropItemFromEquipmentSlot : AbilityType.SwapItemFromEquipmentSlotToOrFromInventorySlot));
        qau.TargetEquipmentSlot = ActualEquipmentSlot;
        qau.TargetPoint = ActualTargetPoint;
        qau.InventoryMode = ChunkNonGUIHUD.InventoryMode;

        if (equipmentSlot != null)
        {
            qau.GemToSocketOrItemToDrop = equipmentSlot.EquippedItem;
            qau.Magnitude = 1;
        }
        if (targetSlot != null)
        {
            qau.ExpectedTargetInventorySlotItem = targetSlot.Item;
            qau.ExpectedTargetInventorySlotQuantity = 1;
        }

        if (qau.OriginPoint.Y < 0 || qau.TargetPoint.Y < 0)
            return; //out of bounds, do nothing

        if (Entity.CurrentChunk != null)
            Entity.CurrentChunk.QueueAbilityUse(qau);
        else
            Game.Instance.QueueAbilityUse(qau);
    }

    /// <summary>
    /// Returns the account's active usables row, or 0 in Enchants mode.
    /// </summary>
    private static int GetActiveRowBeingWorkedWith()
    {
        PlayerAccount PA = Game.Instance.LocalPlayerAccount;
        GameEntity Entity = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;

        if (!IsDisplayingInventory)
            return PA.GetCurrentlyActiveUsablesInventoryRowIndex(Entity.Inventory); //currently active is 0 in this case.

        switch (InventoryMode)
        {
            case InventoryMode.Usables:
                return PA.GetCurrentlyActiveUsablesInventoryRowIndex(Entity.Inventory);
            case InventoryMode.Enchants:
                return 0;
        }
        return 0;
    }

    /// <summary>
    /// Maps an interface row to a list index as rows.Count - interface row; the column passes
    /// through unchanged. With 4 rows, interface rows 4, 1 and 0 map to actual rows 0, 3 and 4,
    /// where 4 is the extra drop row. The formula is its own inverse, so it undoes the zone-row
    /// formula RenderStats used.
    /// </summary>
    public static ZenmevelPoint TranslateInterfacePointToActualPoint(ZenmevelPoint InterfacePoint)
    {
        GameEntity Entity = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;

        ZenmevelPoint actualPoint;

        List<InventorySlot[]> rows = GetInventoryRowListBeingWorkedWith();
        if (rows != null)
            actualPoint.Y = rows.Count - InterfacePoint.Y; //in some cases, we can at maximum one additional row, to which we operate at one index below where we should show, hence rows.Count rather than rows.Count-1
        else
            actualPoint.Y = InterfacePoint.Y; //for items in a row on the HUD, just take the actual point

        actualPoint.X = InterfacePoint.X;
        return actualPoint;
    }

    /// <summary>
    /// Shared handler for every inventory and equipment zone, given interface row and column.
    /// Right-click uses, equips or unequips at once; left-button down starts a drag; left-button up
    /// completes it; and hover events show item descriptions. Points inside a shown window are left
    /// to that window.
    /// </summary>
    private static bool HandleMouseEvent_InventorySlot(ZenmevelMouseInput MouseInput, int Row, int Column)
    {
        if (!IsDisplayingStats)
            return false;
        if (ZenmevelGUIManager.Instance.GetIsZenmevelPointWithinAShownWindow(MouseInput.ScreenPoint))
            return false;

        GameEntity Entity = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
        List<InventorySlot[]> rows = GetInventoryRowListBeingWorkedWith();

        switch (MouseInput.OriginalEventType)
        {
            case UnityEngine.EventType.MouseDown:
                // Right-clicking an equipment slot queues an unequip of its item into the
                // inventory.
                if (MouseInput.GetOriginalEventClickType() == ClickType.Right)
                {
                    //In inventory: It's being dumped
                    if (Entity.Inventory != null)
                    {
                        //dropping equipment into inventory
                        if (Row == EQUIPMENT_SLOT_ROW_SPECIAL_IDENTIFIER)
                        {
                            if (Entity.CharacterInstanceSubData != null && Entity.CharacterInstanceSubData.EquipmentSlots != null)
                            {
                                EquipmentSlotType type = TranslateInterfaceColumnToActualEquipmentSlot(Column);

                                if (type > EquipmentSlotType.None && type < EquipmentSlotType.Length)
                                {
                                    EquipmentSlot sourceSlot = Entity.CharacterInstanceSubData.EquipmentSlots[(int)type];

                                    {
                                        if (sourceSlot != null && sourceSlot.EquippedItem != null)
                                        {
                                            QueuedAbilityUse qau = QueuedAbilityUse.Create(Entity.PrimaryKeyID, Ability.Create(AbilityType.UnequipItemIntoInventory));
                                            qau.TargetEquipmentSlot = type;
                                            qau.InventoryMode = ChunkNonGUIHUD.InventoryMode;

                                            qau.GemToSocketOrItemToDrop = sourceSlot.EquippedItem;

                                            if (Entity.CurrentChunk != null)
                                                Entity.CurrentChunk.QueueAbilityUse(qau);
                                            else
                                                Game.Instance.QueueAbilityUse(qau);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            ZenmevelPoint actualOriginPoint = TranslateInterfacePointToActualPoint(ZenmevelPoint.Create(Column, Row));

                            if (actualOriginPoint.Y >= 0 && actualOriginPoint.Y < rows.Count)
                            {
                                InventorySlot[] sourceRow = rows[actualOriginPoint.Y];
                                if (actualOriginPoint.X >= 0 && actualOriginPoint.X < sourceRow.Length)
                                {
                                    InventoryItem item = sourceRow[actualOriginPoint.X].Item;

                                    //right click on equipment
                                    if (InventoryMode == InventoryMode.Enchants)
                                    {
                                        if (item != null)
                                        {
                                            SwapFromEquipmentSlotToInventorySlot(item.TypeData.MayBeEquippedInSlotType, ZenmevelPoint.Create(Column, Row));
                                        }
                                    }
                                    else
                                    {
                                        //right clicking on a slot
                                        if (actualOriginPoint.Y >= 0 && actualOriginPoint.Y < rows.Count)
                                        {
                                            // In Usables mode, right-clicking uses the item's
                                            // ability as a keyboard use.
                                            Game.Instance.NonSim_LastUsedInputSource = InputSource.Keyboard;
                                            Entity.TryToUseAbilityFromItem(KeyBind.None, item, true, false, InputSource.Keyboard, true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Right-clicks are reported as handled whether or not anything was queued.
                    return true;
                }
                else
                    if (MouseInput.GetOriginalEventClickType() == ClickType.Left && (mouseClickAndDragOriginRowAndColumn.X == -1 || mouseClickAndDragOriginRowAndColumn.Y == -1))
                {
                    //Mouse down begins a drag
                    mouseClickAndDragOriginRowAndColumn.Y = Row;
                    // The origin keeps interface coordinates, or 999 as the row for equipment, and
                    // is translated only when the drag ends.
                    mouseClickAndDragOriginRowAndColumn.X = Column;

                    InventorySlotDragNextMouseUpListener.Enable();

                    return true;
                }
                return false;
            // A left-button release ends a drag. Dragging one equipment slot onto another does
            // nothing, and releasing on the origin slot does nothing. The other combinations queue
            // a swap, then the drag state and listener are cleared.
            case UnityEngine.EventType.MouseUp:
                //In inventory: if we are dragging, this is the drag end
                if (MouseInput.GetOriginalEventClickType() == ClickType.Left && mouseClickAndDragOriginRowAndColumn.X != -1 && mouseClickAndDragOriginRowAndColumn.Y != -1)
                {
                    if (Row == EQUIPMENT_SLOT_ROW_SPECIAL_IDENTIFIER && mouseClickAndDragOriginRowAndColumn.Y == EQUIPMENT_SLOT_ROW_SPECIAL_IDENTIFIER)
                    {
                        //Do nothing, can't drag an equipment slot onto another one
                    }
                    else if (Row == EQUIPMENT_SLOT_ROW_SPECIAL_IDENTIFIER)
                    {
                        // Releasing on an equipment slot puts that slot first and the drag origin
                        // second, so a drag from the inventory onto equipment becomes a move
                        // between that equipment slot and the origin inventory slot.
                        SwapFromEquipmentSlotToInventorySlot(ZenmevelPoint.Create(Column, Row), mouseClickAndDragOriginRowAndColumn);
                    }
                    else if (mouseClickAndDragOriginRowAndColumn.Y == EQUIPMENT_SLOT_ROW_SPECIAL_IDENTIFIER)
                    {
                        SwapFromEquipmentSlotToInventorySlot(mouseClickAndDragOriginRowAndColumn, ZenmevelPoint.Create(Column, Row));
                    }
                    else
                    {
                        if (Row != mouseClickAndDragOriginRowAndColumn.Y || Column != mouseClickAndDragOriginRowAndColumn.X)
                        {
                            SwapItemsInSlots(mouseClickAndDragOriginRowAndColumn, ZenmevelPoint.Create(Column, Row));
                        }
                    }
                    InventorySlotDragNextMouseUpListener.Disable();

                    mouseClickAndDragOriginRowAndColumn = ZenmevelPoint.Create(-1, -1);
                    return true;
                }
                return false;
            // Hover events show the slot's description. Outside the inventory the setting may
            // choose the name-only window instead. These events return false even after showing
            // something.
            case UnityEngine.EventType.MouseMove:
            case UnityEngine.EventType.Repaint:
            case UnityEngine.EventType.Layout:
                if (Row == EQUIPMENT_SLOT_ROW_SPECIAL_IDENTIFIER)
                {
                    if (Entity.CharacterInstanceSubData != null && Entity.CharacterInstanceSubData.EquipmentSlots != null) {
                        EquipmentSlotType type = TranslateInterfaceColumnToActualEquipmentSlot(Column);

                    if (type > EquipmentSlotType.None && type < EquipmentSlotType.Length)
                    {
                        EquipmentSlot sourceSlot = Entity.CharacterInstanceSubData.EquipmentSlots[(int)type];

                        if (IsDisplayingInventory)
                            ItemDescriptionWindow.Instance.Show(sourceSlot);
                    }
                }
                }
                else
                {
                    ZenmevelPoint actualPoint = TranslateInterfacePointToActualPoint(ZenmevelPoint.Create(Column, Row));
                    if (rows != null && actualPoint.Y >= 0 && actualPoint.Y < rows.Count)
                    {
                        InventorySlot targetSlot = rows[actualPoint.Y][actualPoint.X];
                        if (IsDisplayingInventory || !Game.Instance.GameSettings.ShowBriefItemDescriptionsUnlessInventoryOpen)
                            ItemDescriptionWindow.Instance.Show(targetSlot);
                        else
                            ItemNameOnlyWindow.Instance.SlotBeingShown = targetSlot;
                    }
                }
                return false;
        }
        return false;
    }



    /// <summary>
    /// Handles a release routed through the drag listener. With a drag active and the inventory
    /// open, the item is dropped: from an equipment slot in Enchants mode as an equipment drop,
    /// otherwise as an inventory drop, both via the (-1, -1) target. The drag is cleared whether or
    /// not anything was dropped.
    /// </summary>
    private static bool HandleMouseUp_InventoryMode(ZenmevelMouseInput MouseInput)
    {
        if (!IsDisplayingStats)
            return false;

        if (mouseClickAndDragOriginRowAndColumn.X >= 0 && IsDisplayingInventory)
        {
            if (InventoryMode == InventoryMode.Enchants && mouseClickAndDragOriginRowAndColumn.Y == EQUIPMENT_SLOT_ROW_SPECIAL_IDENTIFIER)
            {
                //In this case, a drag from an equipment slot + drop into nothing should be an unequip
                SwapFromEquipmentSlotToInventorySlot(mouseClickAndDragOriginRowAndColumn, ZenmevelPoint.Create(-1, -1));
            }
            else
            {
                //Dropped into world
                SwapItemsInSlots(mouseClickAndDragOriginRowAndColumn, ZenmevelPoint.Create(-1, -1));
            }
        }
        InventorySlotDragNextMouseUpListener.Disable();

        mouseClickAndDragOriginRowAndColumn = ZenmevelPoint.Create(-1, -1);
        return true;
    }

    /// <summary>
    /// Maps column c to slot type c + 1, clamped into None to Length; for example, column 0 gives
    /// value 1, and column -2 gives -1, clamped to None. Callers reject both None and Length.
    /// </summary>
    private static EquipmentSlotType TranslateInterfaceColumnToActualEquipmentSlot(int InterfaceColumn)
    {
        EquipmentSlotType actualSlot = (EquipmentSlotType)(InterfaceColumn + 1);

        if (actualSlot < EquipmentSlotType.None)
            actualSlot = EquipmentSlotType.None;
        if (actualSlot > EquipmentSlotType.Length)
            actualSlot = EquipmentSlotType.Length;
        return actualSlot;
    }

    /// <summary>
    /// Closes the inventory and runs a mark-then-sweep with no Enable calls between, as for a frame
    /// in which no HUD widget was drawn.
    /// </summary>
    public static void MakeSureIsHiddenBecauseWeAreNotRenderingAnInGameChunkRightNow()
    {
        if (ChunkNonGUIHUD.IsDisplayingInventory)
            ChunkNonGUIHUD.IsDisplayingInventory = false;

        MarkAllRawGUIZones();
        SweepAllRawGUIZones();
    }

    /// <summary>
    /// The tooltip shows the maximum health without bonuses next to the normal effective maximum,
    /// and is added only when no window is open.
    /// </summary>
    private static bool HandleMouseEvent_HealthBar(ZenmevelMouseInput MouseInput)
    {
        if (!IsDisplayingStats)
            return false;

        if (!ZenmevelGUIManager.Instance.GetHasOpenWindow(true, true, true))
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(string.Format(Language.Current.GetValue("HUD_HealthBar"), 
                Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetEffectiveMaxStamina(HealthMaxType.NoBonusesOrMultipliers).ToString("#,##0.#"),
                Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetEffectiveMaxStamina(HealthMaxType.Normal).ToString("#,##0.#")),
                TooltipLinePriorityType.Normal);
        return true;
    }
    /// <summary>
    /// The tooltip is formatted from a fixed constant rounded to whole numbers by "#,##0".
    /// </summary>
    private static bool HandleMouseEvent_MagicBar(ZenmevelMouseInput MouseInput)
    {
        if (!IsDisplayingStats)
            return false;

        if (!ZenmevelGUIManager.Instance.GetHasOpenWindow(true, true, true))
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(string.Format(Language.Current.GetValue("HUD_MagicBar"),
                83.333336f.ToString("#,##0")), TooltipLinePriorityType.Normal);
        return true;
    }
    /// <summary>
    /// A first left or right press opens the reference menu on its master section and plays a
    /// click. The tooltip shows the chunk tier, the continent's progress and the progress still
    /// needed.
    /// </summary>
    private static bool HandleMouseEvent_PlanningBar(ZenmevelMouseInput MouseInput)
    {
        if (!IsDisplayingStats)
            return false;

        if (MouseInput.IsUnhandledLeftMouseDownFirstEvent || MouseInput.IsUnhandledRightMouseDownFirstEvent)
        {

            //Enable the clients reference menu
            ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;

            //Switch the reference menu to the master section
            ReferenceMenu.Instance.SetSectionDisplay(ReferenceMenu.ReferenceSection.Master);
            Game.Instance.PlaySound("ButtonClick", SoundType.Interface);

        }

        Chunk chunk = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk;
        Continent continent = chunk.Region.SuperRegion.Continent;
        // The remaining value is the next threshold minus progress, or 0 when no threshold above 0
        // exists; for example, progress of 1,250 with a threshold of 2,000 shows 750.
        if (!ZenmevelGUIManager.Instance.GetHasOpenWindow(true, true, true))
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(string.Format(Language.Current.GetValue("HUD_PlanningBar"),
                chunk.GetEffectiveChunkTier(),
                continent.CurrentCivilizationProgress.ToString("#,##0"),
                ( (continent.GetNextContinentTierThreshhold() > 0 ? continent.GetNextContinentTierThreshhold() : continent.CurrentCivilizationProgress) - continent.CurrentCivilizationProgress).ToString("#,##0")),
                TooltipLinePriorityType.Normal);
        return true;
    }
}
