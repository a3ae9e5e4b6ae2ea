/*
 * Shows a carousel of five portrait buttons for picking a new character from AvailableEntities,
 * with slot i showing the entity at centralButtonEntityIndex + (i - 2) and slot 2 as the centre.
 * Each custom render refreshes portraits, the "n / count" indicator, arrow visibility and the stat
 * labels under the three inner slots from that one index. Arrow buttons, side-slot clicks and
 * left/right keys only move the index. Confirming the centre slot queues a SelectNewCharacter
 * ability use for the local player's controlled entity, hides the window and sets
 * IsWaitingOnResultOfChoiceFromServer, which together with visibility and
 * IsWaitingOnChoicesFromServer blocks new selection requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class PickNewCharacterMenu : AbstractZenmevelWindow {
    public static PickNewCharacterMenu Instance = new PickNewCharacterMenu();
    #region Magic Numbers
    /// <summary>
    /// Also used as the width of the position indicator and of every stat label, so the labels line
    /// up under the portraits.
    /// </summary>
    private const int ENTITY_BUTTON_SIDE_LENGTH = 155;
    #endregion
    #region Internal Members
    //external
    public static GameImage imgPortraitBackground = null;
    /// <summary>
    /// The highlighted underlay and overlay are given only to the centre slot, and the normal pair
    /// to the other four.
    /// </summary>
    public static GameImage imgPortraitBackgroundHightlighted = null;
    public static GameImage imgPortraitOverlay = null;
    public static GameImage imgPortraitOverlayHightlighted = null;


    /// <summary>
    /// May hold null entries; rendering and selection check each entry before using it.
    /// </summary>
    public List<GameEntity> AvailableEntities = new List<GameEntity>();

    public bool IsWaitingOnChoicesFromServer = false;
    public bool IsWaitingOnResultOfChoiceFromServer = false;

    /// <summary>
    /// Index of the entity in the centre slot. Buttons and keys keep it between 0 and Count - 1,
    /// but with an empty list a right move sets it to -1, which selection and rendering both treat
    /// as out of range.
    /// </summary>
    private int centralButtonEntityIndex = 0;

    private ZenmevelLabel ominousLabel = null;
    private ZenmevelDoubleBufferedLabel listPositionIndicatorLabel = null;
    /// <summary>
    /// Slot 2 is the centre and slots 0 and 4 are the outermost; labelSets gets entries only at 1,
    /// 2 and 3, so the outer slots have no stat text.
    /// </summary>
    private ZenmevelButton[] buttons = new ZenmevelButton[5];
    private EntityDescriptionLabelSet[] labelSets = new EntityDescriptionLabelSet[5];
    private ZenmevelButton leftArrowButton = null;
    private ZenmevelButton rightArrowButton = null;

    /// <summary>
    /// The stat labels drawn under one inner portrait; every frame all sets are hidden and then
    /// only those with an entity to describe are shown again.
    /// </summary>
    private class EntityDescriptionLabelSet
    {
        public ZenmevelDoubleBufferedLabel NameLabel;

        public ZenmevelDoubleBufferedLabel ToughnessLabel;
        public ZenmevelDoubleBufferedLabel MagicalProwessLabel;
        public ZenmevelDoubleBufferedLabel ManaLabel;
        public ZenmevelDoubleBufferedLabel ColdResistLabel;
        public ZenmevelDoubleBufferedLabel HeatResistLabel;
        void HideOrShowInner(bool NewValue)
        {
            // Visibility and enabled state are always switched together, so hidden labels also
            // stop taking part as controls.
            NameLabel.IsVisible = NameLabel.IsEnabled = NewValue;

            ToughnessLabel.IsVisible = ToughnessLabel.IsEnabled = NewValue;
            MagicalProwessLabel.IsVisible = MagicalProwessLabel.IsEnabled = NewValue;
            ManaLabel.IsVisible = ManaLabel.IsEnabled = NewValue;
            ColdResistLabel.IsVisible = ColdResistLabel.IsEnabled = NewValue;
            HeatResistLabel.IsVisible = HeatResistLabel.IsEnabled = NewValue;

        }
        public void Hide()
        {
            this.HideOrShowInner(false);
        }
        public void Show()
        {
            this.HideOrShowInner(true);
        }
    }
    #endregion
    #region Construction and Initialization
    private PickNewCharacterMenu() {
        AllowsDragging = false;
        ShouldDrawUnderlyingBox = false;
        AllowsKeyboardNavigation = true;
        SuppressesGameHUD = true;
    }

    protected override void SubclassReinitializeForNewGame() {
        for ( int i = 0; i < AvailableEntities.Count; i++ )
            AvailableEntities[i] = null;

        // Empties the choice list and clears both waiting flags; nothing is loaded here.
        AvailableEntities.Clear(); //don't import anything here

        IsWaitingOnChoicesFromServer = false;
        IsWaitingOnResultOfChoiceFromServer = false;
    }

    protected override void SubclassInit() {
        ominousLabel = AddLabel(600, 60, Language.Current.GetValue("OminousCharacterSelectMessage"), BitmapFontType.SommetBlackOutline, 13f);
        ominousLabel.InnerColor = ColorMath.White;
        ominousLabel.CenterHorizontally = true;

        listPositionIndicatorLabel = AddDoubleBufferedLabel(ENTITY_BUTTON_SIDE_LENGTH, 40, BitmapFontType.SommetBlackOutline, 15f);
        listPositionIndicatorLabel.InnerColor = ColorMath.White;
        listPositionIndicatorLabel.CenterHorizontally = true;

        // Lays out one row: a left-arrow column, five slot columns and a right-arrow column; the
        // 124-pixel blank labels push each arrow down toward the portraits' vertical middle.
        BeginRow();

        BeginVerticalGroupWithinRow();
        AddLabel(35, 124, "");
        // Moves the centre one step left, with a floor of 0.
        leftArrowButton = AddButton(35, 64, "", delegate() {
            this.centralButtonEntityIndex--;
            if ( this.centralButtonEntityIndex < 0 )
                this.centralButtonEntityIndex = 0;
        });
        this.leftArrowButton.UnselectedStyle = null;
        this.leftArrowButton.SelectedStyle = null;
        leftArrowButton.MiddleImage = Game.imgLeftArrow;
        EndVerticalGroupWithinRow();
        SetButton(0, imgPortraitBackground, imgPortraitOverlay);
        SetButton(1, imgPortraitBackground, imgPortraitOverlay);
        SetButton(2, imgPortraitBackgroundHightlighted, imgPortraitOverlayHightlighted);
        SetButton(3, imgPortraitBackground, imgPortraitOverlay);
        SetButton(4, imgPortraitBackground, imgPortraitOverlay);
        BeginVerticalGroupWithinRow();
        AddLabel(35, 124, "");
        // Moves the centre one step right, with a ceiling of Count - 1; on an empty list that
        // ceiling is -1.
        rightArrowButton = AddButton(35, 64, "", delegate() {
            this.centralButtonEntityIndex++;
            if ( this.centralButtonEntityIndex >= this.AvailableEntities.Count )
                this.centralButtonEntityIndex = this.AvailableEntities.Count - 1;
        });
        this.rightArrowButton.UnselectedStyle = null;
        this.rightArrowButton.SelectedStyle = null;
        rightArrowButton.MiddleImage = Game.imgRightArrow;
        EndVerticalGroupWithinRow();
        EndRow();

        SetFromControls();

        // The navigation map holds only the centre button; moving between entities with the
        // keyboard goes through CustomHandleKeyboard.
        KeyboardNavigationMap = GetKeyboardNavigationMap();
    }

    /// <summary>
    /// Adds one slot column. The blank spacers above it (90 pixels for the outer slots, 30 for the
    /// next ones, none for the centre) put the slots in an arch with the centre highest. Outer
    /// slots are tinted dark gray and the inner side slots light gray, and the centre is left
    /// untinted.
    /// </summary>
    private void SetButton(int ButtonIndex, GameImage UnderlayImage, GameImage OverlayImage) {
        BeginVerticalGroupWithinRow();
        if ( ButtonIndex == 0 || ButtonIndex == 4 )
            AddLabel(ENTITY_BUTTON_SIDE_LENGTH, 90, "");
        else if ( ButtonIndex == 1 || ButtonIndex == 3 )
            AddLabel(ENTITY_BUTTON_SIDE_LENGTH, 30, "");

        ZenmevelButton button = AddButton(ENTITY_BUTTON_SIDE_LENGTH, ENTITY_BUTTON_SIDE_LENGTH, "", delegate()
        {
            // The closure captures ButtonIndex, so each button reports its own slot back to
            // HandleOptionChosen.
            this.HandleOptionChosen(this.buttons[ButtonIndex]);
        });

        this.buttons[ButtonIndex] = button;

        button.UnselectedStyle = null;
        button.SelectedStyle = null;

        button.UnderlayImage = UnderlayImage;
        button.UnderlayImageToUseWhenHighlighted = UnderlayImage;
        button.OverlayImage = OverlayImage;
        button.OverlayImageToUseWhenHighlighted = OverlayImage;

        if ( ButtonIndex == 0 || ButtonIndex == 4 ) {
            button.DiffuseColor = ColorMath.DarkGray;
        } else {
            // Only the three inner slots get a 10-pixel gap and a stat label set below the
            // portrait.
            AddLabel(ENTITY_BUTTON_SIDE_LENGTH, 10, "");
            if ( ButtonIndex != 2 )
                button.DiffuseColor = ColorMath.LightGray;
            this.labelSets[ButtonIndex] = this.AddEntityDescriptionLabelSet(ButtonIndex, ENTITY_BUTTON_SIDE_LENGTH);
        }
        EndVerticalGroupWithinRow();
    }

    private void HandleOptionChosen(ZenmevelButton Button) {
        // A side slot moves the carousel by its offset from the centre instead of selecting; for
        // example, centre 3 with buttons[0] clicked gives 3 + (0 - 2) = 1. An offset that leaves
        // the list makes ClampIndex return -1.
        if ( Button != this.buttons[2] ) {
            for ( int i = 0; i < this.buttons.Length; i++ ) {
                if ( Button == this.buttons[i] )
                    this.centralButtonEntityIndex = ClampIndex(this.centralButtonEntityIndex + (i - 2));
            }
            return;
        }

        // The controlled entity's key is the source of the queued ability use, so nothing happens
        // without one.
        if ( Game.Instance.LocalPlayerAccount == null
            || Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == null )
            return;

        // Rejects -1 and any index past the end, including every index when the list is empty.
        if ( this.centralButtonEntityIndex < 0 || this.centralButtonEntityIndex >= this.AvailableEntities.Count )
            return;
        GameEntity entity = this.AvailableEntities[this.centralButtonEntityIndex];

        QueuedAbilityUse use = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create(AbilityType.SelectNewCharacter));
        use.SelectingNewCharacterID = entity.PrimaryKeyID;
        Game.Instance.QueueAbilityUse(use);
        // Hides the menu while waiting; within this class the flag is cleared again only by
        // SubclassReinitializeForNewGame.
        this.IsWaitingOnResultOfChoiceFromServer = true;
        this.ShouldBeDrawnNextGUIFrame = false;
    }

    #endregion

    #region UI Display
    /// <summary>
    /// Left empty, so this window decides nothing here before the GUI pass; its visibility comes
    /// from ShouldBeDrawnNextGUIFrame as set by other code and by HandleOptionChosen.
    /// </summary>
    public override void PerformPreGUILogic() {
    }

    protected override void SubclassPreShow() {
        // Every time the menu is shown it starts from the first entity.
        this.centralButtonEntityIndex = 0;
    }

    private void InitializeSlotsFromNewLeftmostButtonEntityIndexEveryFrame() {
        if ( this.buttons == null
            || this.AvailableEntities == null )
            return;

        for ( int i = 0; i < buttons.Length; i++ ) {
            ZenmevelButton button = buttons[i];
            if ( button == null )
                continue;

            // Maps a slot to its entity; for example, with centre 0, slots 0 and 1 map to -2 and
            // -1, ClampIndex turns both into -1, and those buttons are emptied and skipped.
            int indexToday = ClampIndex(this.centralButtonEntityIndex + (i - 2));
            GameEntity entity = indexToday < 0 ? null : AvailableEntities[indexToday];
            // An entity without character instance data is also shown as an empty slot, since its
            // portrait index comes from that data.
            if ( entity != null && entity.CharacterInstanceSubData != null ) {
                button.MiddleImage = entity.TypeData.ActorSubData.GetPortraitImage(entity.CharacterInstanceSubData.PortraitIndex);
                button.SkipAllDrawing = false;
            }
            else
            {
                button.MiddleImage = null;
                button.SkipAllDrawing = true;
            }
        }
    }

    /// <summary>
    /// Does not pull the value to the nearest bound: anything outside 0 to Count - 1 becomes -1,
    /// which callers read as "no entity".
    /// </summary>
    private int ClampIndex(int IndexOfEntity) {
        if ( IndexOfEntity < 0 || IndexOfEntity >= this.AvailableEntities.Count )
            return -1;
        return IndexOfEntity;
    }

    protected override bool SubclassPreRender() {
        if ( !ZenmevelGUIManager.Instance.GetDoesThisControlHaveKeyboardFocus(this.buttons[2]) ) {
        }

        return base.SubclassPreRender();
    }

    protected override void SubclassCustomRender(UnityRenderer R) {
        // Portraits are refreshed first, then all label sets are hidden and only the neighbours
        // that exist are filled, so the sets under empty slots stay hidden.
        this.InitializeSlotsFromNewLeftmostButtonEntityIndexEveryFrame();

        if ( this.listPositionIndicatorLabel == null )
            return;

        // Shows a 1-based position; for example, centre 0 with 7 entities reads "1 / 7".
        this.listPositionIndicatorLabel.Buffer.Add(this.centralButtonEntityIndex + 1).Add(" / ").Add(this.AvailableEntities.Count);

        // Each arrow is hidden at its end of the list.
        this.leftArrowButton.SkipAllDrawing = this.centralButtonEntityIndex <= 0;
        this.rightArrowButton.SkipAllDrawing = this.centralButtonEntityIndex >= (this.AvailableEntities.Count - 1);

        for ( int i = 0; i < this.labelSets.Length; i++ )
            if ( this.labelSets[i] != null )
                this.labelSets[i].Hide();

        // The left and right neighbours go through ClampIndex, and its -1 fails the range check
        // that follows.
        int indexToday = this.ClampIndex(this.centralButtonEntityIndex - 1);
        if ( indexToday >= 0 && indexToday < this.AvailableEntities.Count ) {
            GameEntity entity = this.AvailableEntities[indexToday];
            if ( entity != null )
                this.WriteEntityDescriptionToLabel(entity, this.labelSets[1]);
        }

        indexToday = this.centralButtonEntityIndex;
        if ( indexToday >= 0 && indexToday < this.AvailableEntities.Count ) {
            GameEntity entity = this.AvailableEntities[indexToday];
            if ( entity != null ) {
                this.WriteEntityDescriptionToLabel(entity, this.labelSets[2]);
            }
        }

        indexToday = this.ClampIndex(this.centralButtonEntityIndex + 1);
        if ( indexToday >= 0 && indexToday < this.AvailableEntities.Count ) {
            GameEntity entity = this.AvailableEntities[indexToday];
            if ( entity != null )
                this.WriteEntityDescriptionToLabel(entity, this.labelSets[3]);
        }
        // After the window is centred, both header labels are centred by hand inside the window's
        // width.
        CenterWindow();
        ominousLabel.childBounds.x = (int)(Bounds.width / 2 - ominousLabel.childBounds.width / 2);
        listPositionIndicatorLabel.childBounds.x = (int)(Bounds.width / 2 - listPositionIndicatorLabel.childBounds.width / 2);
    }


    /// <summary>
    /// A name label 35 pixels tall sits above four stat labels 15 pixels tall, and each stat label
    /// adds its own explanation line to the tooltip on mouseover.
    /// </summary>
    private EntityDescriptionLabelSet AddEntityDescriptionLabelSet(int Index, int Width) {
        EntityDescriptionLabelSet set = new EntityDescriptionLabelSet();
        const int nameHeight = 35;
        const int statHeight = 15;

        set.NameLabel = this.AddDoubleBufferedLabel(Width, nameHeight, BitmapFontType.SommetBlackOutline, Index == 2 ? 13f : 13f);
        set.NameLabel.InnerColor = ColorMath.White;
        set.ToughnessLabel = this.AddDoubleBufferedLabel(Width, statHeight, BitmapFontType.SommetBlackOutline, 13f);
        set.ToughnessLabel.SetMouseoverDelegate(delegate() {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("PickNewCharacterMenuTooltip_Health"), TooltipLinePriorityType.Normal);
        });
        set.MagicalProwessLabel = this.AddDoubleBufferedLabel(Width, statHeight, BitmapFontType.SommetBlackOutline, 13f);
        set.MagicalProwessLabel.SetMouseoverDelegate(delegate() {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("PickNewCharacterMenuTooltip_MagicalAttack"), TooltipLinePriorityType.Normal);
        });
        set.ManaLabel = this.AddDoubleBufferedLabel(Width, statHeight, BitmapFontType.SommetBlackOutline, 13f);
        set.ManaLabel.SetMouseoverDelegate(delegate() {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("PickNewCharacterMenuTooltip_Mana"), TooltipLinePriorityType.Normal);
        });
        set.ColdResistLabel = this.AddDoubleBufferedLabel(Width, statHeight, BitmapFontType.SommetBlackOutline, 13f);
        set.ColdResistLabel.SetMouseoverDelegate(delegate() {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("PickNewCharacterMenuTooltip_ColdTolerant"), TooltipLinePriorityType.Normal);
        });
        set.HeatResistLabel = this.AddDoubleBufferedLabel(Width, statHeight, BitmapFontType.SommetBlackOutline, 13f);
        set.HeatResistLabel.SetMouseoverDelegate(delegate() {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("PickNewCharacterMenuTooltip_HeatTolerant"), TooltipLinePriorityType.Normal);
        });
        return set;
    }

    private void WriteEntityDescriptionToLabel(GameEntity Entity, EntityDescriptionLabelSet LabelSet) {
        LabelSet.Show();
        // Stats are prepared on the entity before any of them are read for display.
        Entity.SetStatsAndOverridingTierIfNeeded();

        LabelSet.NameLabel.Buffer.Add(Entity.GetEffectiveEntityName());
        // The [#999999] and [#ffffff] tags draw the caption in gray and the value in white;
        // "#,##0" adds group separators, so 1234 shows as "1,234".
        LabelSet.ToughnessLabel.Buffer.Add("[#999999]" + Language.Current.GetValue("CharacterStats_Health") + ": [#ffffff]" + Entity.GetEffectiveMaxStamina(HealthMaxType.Normal).ToString("#,##0"));
        // The text shows effective stamina, but the colour grades base stamina with no bonuses or
        // multipliers; for example, base 130 is above 125 and turns green, and base 80 falls
        // between the thresholds and stays white.
        LabelSet.ToughnessLabel.InnerColor = GetColorForComparison(Entity.GetEffectiveMaxStamina(HealthMaxType.NoBonusesOrMultipliers), 45f, 61f, 93f, 125f);

        // The attack factor at index 0 is shown as a whole percentage, so 1.05 reads "105%".
        LabelSet.MagicalProwessLabel.Buffer.Add("[#999999]" + Language.Current.GetValue("CharacterStats_Attack") + ": [#ffffff]" + (Entity.GetEffectiveAttackStrengthPercentage(0) * 100).ToString("0") + "%");
        LabelSet.MagicalProwessLabel.InnerColor = GetColorForComparison(Entity.CharacterInstanceSubData.AttackPercentage, .75f, .85f, 1.05f, 1.25f);

        LabelSet.ManaLabel.Buffer.Add("[#999999]" + Language.Current.GetValue("CharacterStats_Mana") + ": [#ffffff]" + Entity.GetEffectiveMaxMana());
        LabelSet.ManaLabel.InnerColor = GetColorForComparison(Entity.CharacterInstanceSubData.MaxMana, 100, 150, 250, 350);

        // Tolerance is a yes/no reading of the type's resistance, with yes at 100 or more.
        if ( Entity.TypeData.ActorSubData.ColdResistance >= 100 )
            LabelSet.ColdResistLabel.Buffer.Add(Language.Current.GetValue("CharacterStats_ColdToleranceYes"));
        else
            LabelSet.ColdResistLabel.Buffer.Add(Language.Current.GetValue("CharacterStats_ColdToleranceNo"));

        if ( Entity.TypeData.ActorSubData.HeatResistance >= 100 )
            LabelSet.HeatResistLabel.Buffer.Add(Language.Current.GetValue("CharacterStats_HeatToleranceYes"));
        else
            LabelSet.HeatResistLabel.Buffer.Add(Language.Current.GetValue("CharacterStats_HeatToleranceNo"));
    }

    /// <summary>
    /// Checks the good thresholds first and then the bad ones, from the strongest result down. For
    /// example, with the stamina thresholds 45, 61, 93 and 125, a value of 100 is not above 125 but
    /// is above 93, so it gets the lighter green.
    /// </summary>
    private static Color GetColorForComparison(int Value, int FirstBadValue, int SecondBadValue, int FirstGoodValue, int SecondGoodValue) {
        if ( Value > SecondGoodValue )
            return ColorMath.LessLightGreen;
        else if ( Value > FirstGoodValue )
            return ColorMath.LighterGreen;
        else if ( Value <= SecondBadValue )
            return ColorMath.LighterRed;
        else if ( Value <= FirstBadValue )
            return ColorMath.LessLightRed;
        else
            return ColorMath.White;
    }

    /// <summary>
    /// Same grading as the integer overload, used for fractional stats such as attack percentage.
    /// </summary>
    private static Color GetColorForComparison(float Value, float FirstBadValue, float SecondBadValue, float FirstGoodValue, float SecondGoodValue) {
        if ( Value > SecondGoodValue )
            return ColorMath.LessLightGreen;
        else if ( Value > FirstGoodValue )
            return ColorMath.LighterGreen;
        else if ( Value <= SecondBadValue )
            return ColorMath.LighterRed;
        else if ( Value <= FirstBadValue )
            return ColorMath.LessLightRed;
        else
            return ColorMath.White;
    }

    public bool GetShouldDisallowFurtherRequestsToStartSelectionOfNewCharacter() {
        // True while the menu is visible or either server response is pending, so a second
        // selection cannot start on top of one in progress.
        bool ShouldDisallow = (this.ShouldBeDrawnNextGUIFrame || IsWaitingOnResultOfChoiceFromServer || IsWaitingOnChoicesFromServer);
        return ShouldDisallow;
    }
    #endregion
    #region Control Handling
    /// <summary>
    /// Left and right follow the same bounds as the arrow buttons, and confirm acts like clicking
    /// the centre slot; returning true marks the key as handled.
    /// </summary>
    protected override bool CustomHandleKeyboard(KeyBind Bind) {
        switch ( Bind ) {
            case KeyBind.Menu_CursorRight:
                centralButtonEntityIndex++;
                if ( centralButtonEntityIndex >= AvailableEntities.Count )
                    centralButtonEntityIndex = this.AvailableEntities.Count - 1;
                return true;
            case KeyBind.Menu_CursorLeft:
                centralButtonEntityIndex--;
                if ( centralButtonEntityIndex < 0 )
                    centralButtonEntityIndex = 0;
                return true;
            case KeyBind.Menu_ConfirmOrAction2:
                this.HandleOptionChosen(buttons[2]);
                return true;
            default:
                return false;
        }
    }

    private WindowKeyNavigationMap GetKeyboardNavigationMap() {
        WindowKeyNavigationMap map = WindowKeyNavigationMap.Create();
        // Registers only the centre button, as a one-by-one cell at the origin.
        map.AddControl(this.buttons[2], 0, 0, 1, 1, true);

        return map;
    }
    #endregion
}
