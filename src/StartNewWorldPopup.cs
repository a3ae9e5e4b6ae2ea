/// <summary>
/// A singleton popup for starting a new world. It collects a world name, a profile name, a control
/// mode, combat and platforming difficulty, and a start type. SubclassInit creates the controls.
/// SubclassPreShow lays them out in a centred vertical stack and resets their selections. Show
/// fills in the text and stores the caller's submit and cancel callbacks. OK passes the entered
/// values to the submit callback and closes the popup only if that callback returns true, saving
/// the control mode to disk when it has changed.
/// </summary>
public class StartNewWorldPopup : AbstractZenmevelWindow
{
    /// <summary>
    /// The constructor is private, so every caller uses this one shared instance.
    /// </summary>
    public static StartNewWorldPopup Instance = new StartNewWorldPopup();
    private StartNewWorldPopup()
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
    }
    /// <summary>
    /// Dropping the stored callbacks means OK and Cancel only close the popup until the next Show
    /// supplies new ones.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
        InputSubmittedDelegate = null;
        CancelClickedDelegate = null;
    }

    #region Subclass initialization
    private ZenmevelLabel worldNameLabel;
    private ZenmevelTextbox txtWorldName;

    private ZenmevelLabel usernameLabel;
    private ZenmevelTextbox txtUsername;

    private ZenmevelSingleSelectDropdown<ControlMode> cboControlMode;
    private ZenmevelSingleSelectDropdown<CombatDifficultyLevel> cboCombatDifficultyLevel;
    private ZenmevelSingleSelectDropdown<PlatformingDifficultyLevel> cboPlatformingDifficultyLevel;
    private ZenmevelSingleSelectDropdown<GameStartType> cboStartType;

    private ZenmevelButton btnConfirm;
    private ZenmevelButton btnCancel;

    protected override void SubclassInit()
    {
        this.CanBeAutoClosed = false;

        // The labels start empty at a placeholder 20 by 20 size. SubclassPreShow sets their real
        // text and size.
        this.worldNameLabel = this.AddLabel(20, 20, "");
        this.usernameLabel = this.AddLabel(20, 20, "");

        this.txtWorldName = this.AddTextbox(300, 26, "");
        // Each name is capped at 20 characters.
        this.txtWorldName.MaxTextLength = 20;
        this.txtUsername = this.AddTextbox(300, 26, "");
        this.txtUsername.MaxTextLength = 20;

        // Each entry's display text is the localized "controlModeDropdown" prefix, then ": ", then
        // the mode's display name.
        this.cboControlMode = this.AddSingleSelect<ControlMode>(500, 26,
            ControlModeExtensionMethods.AllControlModes, null, mode => Language.Current.GetValue("controlModeDropdown") + ": " + mode.GetDisplayName());
        this.cboControlMode.SetItemMouseoverDelegate(delegate(ControlMode Item)
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Item.GetDescription(), TooltipLinePriorityType.DropdownItem);
        });

        // The item list starts as null and is filled by SetItems below. Each entry's text is
        // looked up by key, for example "CombatDifficulty_Name_d3_Adept".
        this.cboCombatDifficultyLevel = this.AddSingleSelect<CombatDifficultyLevel>(500, 26, null,
            delegate { }, Item => Language.Current.GetValue("CombatDifficulty_Name_" + Item.ToString()));
        this.cboCombatDifficultyLevel.SetItems( new[] {
            CombatDifficultyLevel.d1_Featherweight,
            CombatDifficultyLevel.d2_Apprentice,
            CombatDifficultyLevel.d3_Adept,
            CombatDifficultyLevel.d4_Skilled,
            CombatDifficultyLevel.d5_Hero,
            CombatDifficultyLevel.d6_MasterHero,
            CombatDifficultyLevel.d7_TheChosenOne
            } );
        this.cboCombatDifficultyLevel.SetSelectedItem(CombatDifficultyLevel.d3_Adept);
        // Every item in this dropdown gets the same tooltip line. The control mode and start type
        // dropdowns instead give each item its own line.
        this.cboCombatDifficultyLevel.SetMouseoverDelegate(delegate { ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("CombatDifficultyLevel_Tooltip"), TooltipLinePriorityType.DropdownItem); });

        this.cboPlatformingDifficultyLevel = this.AddSingleSelect<PlatformingDifficultyLevel>(500, 26, null,
            delegate { }, Item => Language.Current.GetValue("PlatformingDifficulty_Name_" + Item.ToString()));
        this.cboPlatformingDifficultyLevel.SetItems( new[] {
            PlatformingDifficultyLevel.d1_IHaveNoDesireToBeTheGuy,
            PlatformingDifficultyLevel.d2_IAmAfraidOfHeights,
            PlatformingDifficultyLevel.d3_ICanJumpThankYou,
            PlatformingDifficultyLevel.d4_TheyMistakeMeForACertainPlumber,
            PlatformingDifficultyLevel.d5_IAmNotTheGuyButIAmClose,
            PlatformingDifficultyLevel.d6_IAmAlreadyTheGuy
            } );
        this.cboPlatformingDifficultyLevel.SetSelectedItem(PlatformingDifficultyLevel.d3_ICanJumpThankYou);
        this.cboPlatformingDifficultyLevel.SetMouseoverDelegate(delegate { ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("PlatformingDifficultyLevel_Tooltip"), TooltipLinePriorityType.DropdownItem); });

        this.cboStartType = this.AddSingleSelect<GameStartType>(500, 26, null,
            delegate { }, Item => Language.Current.GetValue("GameStartType_Name_" + Item.ToString()));
        // The tooltip key is built from the item, for example
        // "GameStartType_Tooltip_SkipIntroMission".
        this.cboStartType.SetItemMouseoverDelegate(delegate(GameStartType Item)
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("GameStartType_Tooltip_" + Item.ToString()), TooltipLinePriorityType.DropdownItem);
        });
        this.cboStartType.SetItems( new[] {
            GameStartType.Normal,
            GameStartType.SkipIntroMission,
            GameStartType.Expert_SecondContinent
            } );
        this.cboStartType.SetSelectedItem(GameStartType.Normal);

        // Cancel and OK are added as one row. SubclassPreShow later places them side by side.
        this.BeginRow();
        this.btnCancel = this.AddButton(200, 26, Language.Current.GetValue("Cancel"),
            StartNewWorldPopup_Cancel);
        this.btnConfirm = this.AddButton(200, 26, Language.Current.GetValue("OK"),
            StartNewWorldPopup_OK);
        this.EndRow();

        // This layout is provisional. SubclassPreShow moves every control and calls
        // SetFromControls again before each showing.
        this.SetFromControls();
        this.CenterWindow();
    }

    /// <summary>
    /// The cancel callback, if any, runs before the popup is hidden.
    /// </summary>
    public void StartNewWorldPopup_Cancel()
    {
        if (this.CancelClickedDelegate != null)
            this.CancelClickedDelegate();

        this.ShouldBeDrawnNextGUIFrame = false;
    }

    /// <summary>
    /// The submit callback's return value works as a check. False keeps the popup open with its
    /// entries intact. True saves the control mode if needed and hides the popup.
    /// </summary>
    public void StartNewWorldPopup_OK()
    {
        if (this.InputSubmittedDelegate != null)
        {
            if (this.InputSubmittedDelegate(this.txtWorldName.GetText(), this.txtUsername.GetText(),
                this.cboStartType.GetSelectedItem(), this.cboCombatDifficultyLevel.GetSelectedItem(),
                this.cboPlatformingDifficultyLevel.GetSelectedItem()))
            {
                // The settings are written to disk only when the chosen mode differs from the
                // current one.
                if (Game.Instance.GameSettings.CurrentControlMode != this.cboControlMode.GetSelectedItem())
                {
                    Game.Instance.GameSettings.CurrentControlMode = this.cboControlMode.GetSelectedItem();
                    Game.Instance.GameSettings.SaveToDisk();
                }

                this.ShouldBeDrawnNextGUIFrame = false;
            }
        }
        else
        {
            // With no callback, nothing is submitted and the popup simply closes.
            this.ShouldBeDrawnNextGUIFrame = false;
        }
    }
    #endregion
    #region Subclass prerender
    /// <summary>
    /// Each label's text is wrapped to 450 pixels. The controls are then stacked with 10 pixel gaps
    /// and centred, and all selections are reset.
    /// </summary>
    protected override void SubclassPreShow()
    {
        string text = Language.Current.GetValue("WhatToNameNewWorld");
        // The text is passed by ref, so the wrapped text comes back. That wrapped text is what the
        // label displays, matching the measured size.
        ZenmevelSize size = Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref text, 450, BitmapFontType.SommetLight, 14);
        this.worldNameLabel.childBounds.width = size.Width;
        this.worldNameLabel.childBounds.height = size.Height;
        this.worldNameLabel.SetText(text, BitmapFontType.SommetLight, 14);

        // Each control's y is its predecessor's yMax plus 10. These lines must keep this order,
        // because each one reads the bounds set just before it.
        this.txtWorldName.childBounds.y = this.worldNameLabel.childBounds.yMax + 10;
        this.txtWorldName.childBounds.x = this.worldNameLabel.childBounds.x;

        text = Language.Current.GetValue("StartNewWorldPopup_ProfileName");
        size = Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref text, 450, BitmapFontType.SommetLight, 14);
        this.usernameLabel.childBounds.width = size.Width;
        this.usernameLabel.childBounds.height = size.Height;
        this.usernameLabel.childBounds.x = this.txtWorldName.childBounds.x;
        this.usernameLabel.childBounds.y = this.txtWorldName.childBounds.yMax + 10;
        this.usernameLabel.SetText(text, BitmapFontType.SommetLight, 14);

        this.txtUsername.childBounds.y = this.usernameLabel.childBounds.yMax + 10;
        this.txtUsername.childBounds.x = this.usernameLabel.childBounds.x;

        this.cboControlMode.childBounds.y = this.txtUsername.childBounds.yMax + 10;
        this.cboControlMode.childBounds.x = this.txtUsername.childBounds.x;
        this.cboCombatDifficultyLevel.childBounds.y = this.cboControlMode.childBounds.yMax + 10;
        this.cboCombatDifficultyLevel.childBounds.x = this.cboControlMode.childBounds.x;
        this.cboPlatformingDifficultyLevel.childBounds.y = this.cboCombatDifficultyLevel.childBounds.yMax + 10;
        this.cboPlatformingDifficultyLevel.childBounds.x = this.cboCombatDifficultyLevel.childBounds.x;
        this.cboStartType.childBounds.y = this.cboPlatformingDifficultyLevel.childBounds.yMax + 10;
        this.cboStartType.childBounds.x = this.cboPlatformingDifficultyLevel.childBounds.x;

        // Both buttons share the row just below the start type dropdown.
        this.btnCancel.childBounds.y = this.cboStartType.childBounds.yMax + 10;
        this.btnConfirm.childBounds.y = this.cboStartType.childBounds.yMax + 10;

        // The centring lines below read this.Bounds.width, so SetFromControls runs before them.
        this.SetFromControls();
        // Centring uses x = (window width − control width) / 2. For example, a 560 wide window and
        // a 500 wide dropdown give x = 30.
        this.txtWorldName.childBounds.x = (this.Bounds.width - this.txtWorldName.childBounds.width) / 2;
        this.txtUsername.childBounds.x = (this.Bounds.width - this.txtUsername.childBounds.width) / 2;
        this.cboControlMode.childBounds.x = (this.Bounds.width - this.cboControlMode.childBounds.width) / 2;
        this.cboCombatDifficultyLevel.childBounds.x = (this.Bounds.width - this.cboCombatDifficultyLevel.childBounds.width) / 2;
        this.cboPlatformingDifficultyLevel.childBounds.x = (this.Bounds.width - this.cboPlatformingDifficultyLevel.childBounds.width) / 2;
        this.cboStartType.childBounds.x = (this.Bounds.width - this.cboStartType.childBounds.width) / 2;

        // The two buttons and their 10 pixel gap are centred as one group. With a 560 wide window
        // and two 200 wide buttons, Cancel is at (560 − 410) / 2 = 75 and OK at 75 + 200 + 10 =
        // 285.
        this.btnCancel.childBounds.x = (this.Bounds.width - this.btnConfirm.childBounds.width - this.btnCancel.childBounds.width - 10) / 2;
        this.btnConfirm.childBounds.x = this.btnCancel.childBounds.xMax + 10;

        // The defaults are Adept and ICanJumpThankYou. When LocalCustomerID equals 1, they become
        // Hero and IAmNotTheGuyButIAmClose.
        CombatDifficultyLevel combatDifficulty = CombatDifficultyLevel.d3_Adept;
        if (Game.Instance.LocalCustomerID == 1)
        {
            combatDifficulty = CombatDifficultyLevel.d5_Hero;
        }
        PlatformingDifficultyLevel platformingDifficulty = PlatformingDifficultyLevel.d3_ICanJumpThankYou;
        if (Game.Instance.LocalCustomerID == 1)
        {
            platformingDifficulty = PlatformingDifficultyLevel.d5_IAmNotTheGuyButIAmClose;
        }

        // Selections are reset on every showing, so earlier choices don't carry over. The control
        // mode mirrors the saved setting. Index 0 is Normal, given the SetItems order in
        // SubclassInit.
        this.cboControlMode.SetSelectedItem(Game.Instance.GameSettings.CurrentControlMode);
        this.cboCombatDifficultyLevel.SetSelectedItem(combatDifficulty);
        this.cboPlatformingDifficultyLevel.SetSelectedItem(platformingDifficulty);
        this.cboStartType.SetSelectedItemByIndex(0);
    }

    protected override bool SubclassPreRender()
    {
        // The window is re-centred on every prerender, so it stays centred if its size changes.
        this.CenterWindow();

        return base.SubclassPreRender();
    }

    #endregion

    /// <summary>
    /// While the popup is visible, Show does nothing, so a second call cannot replace the text or
    /// the callbacks during entry.
    /// </summary>
    public void Show(string StartingText, StartNewWorldPopupInputDelegate InputSubmittedDelegate, 
        ZenmevelButtonClickDelegate CancelDelegate)
    {
        if (!this.ShouldBeDrawnNextGUIFrame)
        {
            // PreShow is called here only while HasInitialized is false.
            if (!this.HasInitialized)
                this.PreShow();

            this.ShouldBeDrawnNextGUIFrame = true;
            this.txtWorldName.SetText(StartingText);
            this.txtWorldName.SetFocus();
            // The profile name is prefilled with the username from the game settings.
            this.txtUsername.SetText(Game.Instance.GameSettings.UsernameCurrentlyInUse);
            this.txtUsername.SetFocus();
            this.InputSubmittedDelegate = InputSubmittedDelegate;
            this.CancelClickedDelegate = CancelDelegate;

            // Focus ends on the world name box, which also becomes the GUI manager's active
            // textbox, so typing goes there first.
            this.txtWorldName.SetFocus();
            ZenmevelGUIManager.Instance.ActiveTextbox = this.txtWorldName;
            this.SetFocus();
        }
    }
    /// <summary>
    /// Show sets these and SubclassReinitializeForNewGame clears them. While they are null, OK and
    /// Cancel just close the popup.
    /// </summary>
    private StartNewWorldPopupInputDelegate InputSubmittedDelegate = null;
    private ZenmevelButtonClickDelegate CancelClickedDelegate = null;
}
