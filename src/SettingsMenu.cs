/*
 * A singleton settings window lets the player view and edit the values in
 * Game.Instance.GameSettings across four tabs: Game, Graphics, Audio and Networking. SubclassInit
 * builds every control once, inside a unioned area. Each tabbed control is recorded in
 * tabSpecificControls, so SwitchToTab can hide every list and then show one. Below that area sit
 * the data-directory box and the Cancel and Save buttons, which stay visible. SubclassPreShow
 * copies the stored settings into the controls, records the current volumes and forces the Game
 * tab. Moving a volume slider writes to GameSettings at once, so Cancel and View Controls put the
 * recorded volumes back. Save checks the window size and copies every control back into
 * GameSettings. It then saves to disk, applies the screen resolution and, where needed, shuts down
 * networking or changes the quality level.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class SettingsMenu : AbstractZenmevelWindow
{
    /// <summary>
    /// The single shared window, created at type initialisation; the constructor is private, so
    /// other code reaches the menu only through this field.
    /// </summary>
    public static SettingsMenu Instance = new SettingsMenu();

    /// <summary>
    /// Tab that SubclassPreShow selects each time the window is shown, whichever tab was open when
    /// it was last closed.
    /// </summary>
    private const SettingsWindowTab DEFAULT_TAB = SettingsWindowTab.Game;

    /// <summary>
    /// Tab whose button is highlighted and whose controls are visible; it also indexes tabButtons,
    /// so it must always hold a real tab, never Length.
    /// </summary>
    private SettingsWindowTab currentTab = SettingsWindowTab.Game;

    /// <summary>
    /// One button per real tab, sized by the Length sentinel (4 slots) and indexed by casting the
    /// tab enum to int.
    /// </summary>
    private readonly ZenmevelButton[] tabButtons = new ZenmevelButton[(int)SettingsWindowTab.Length];

    /// <summary>
    /// Controls whose visibility follows the selected tab. Anything not added here, such as the
    /// footer textbox and buttons, is never hidden by SwitchToTab.
    /// </summary>
    private Dictionary<SettingsWindowTab, List<AbstractZenmevelControl>> tabSpecificControls = new Dictionary<SettingsWindowTab, List<AbstractZenmevelControl>>();

    /// <summary>
    /// Build-time cursor read by AddControlToCurrentTab; it only matters while SubclassInit is
    /// adding controls and is set by StartAddingControlsToTab.
    /// </summary>
    private SettingsWindowTab tabCurrentlyAddingControlsTo = SettingsWindowTab.Game;

    /// <summary>
    /// Control references stay null until SubclassInit runs; SubclassPreShow writes to them and the
    /// Save handler reads them, so both depend on SubclassInit having run first.
    /// </summary>
    private ZenmevelTextbox gameDataDirectoryTextbox = null;
    private ZenmevelToggle automaticallyCheckForUpdatesOnGameStartToggle = null;
    private ZenmevelToggle promptForWorldFolderBackupOnLoadToggle = null;
    private ZenmevelHorizontalSlider<int> cursorUnderlayScaleSlider = null;
    private ZenmevelTextbox networkPortTextbox = null;
    private ZenmevelTextbox maximumTransmissionUnitTextbox = null;
    private ZenmevelTextbox usernameTextbox = null;
    private ZenmevelToggle useGameWindowSizeToggle = null; 
    private ZenmevelTextbox gameWindowWidthTextbox = null;
    private ZenmevelTextbox gameWindowHeightTextbox = null;
    private ZenmevelToggle isFullscreenToggle = null;
    private ZenmevelSingleSelectDropdown<ScreenResolutionData> fullscreenResolutionDropdown = null;
    private ZenmevelHorizontalSlider<int> fullscreenRefreshSlider = null;
    private ZenmevelHorizontalSlider<int> targetFramerateSlider = null;
    private ZenmevelTextbox minimapWidthPercentTextbox = null;
    private ZenmevelTextbox minimapHeightPercentTextbox = null;
    private ZenmevelTextbox minimapScaleTextbox = null;
    private ZenmevelToggle reduceVisualStimulationToggle = null;
    private ZenmevelToggle useVSyncToggle = null;
    private ZenmevelToggle showFPSInChatLogToggle = null;
    private ZenmevelToggle showImagesLoadingDuringGameplayInChatLogToggle = null;
    private ZenmevelToggle useOSMouseCursorToggle = null;
    private ZenmevelToggle disableCustomMouseCursorToggle = null;
    private ZenmevelToggle disableAdditiveBlendingToggle = null;
    private ZenmevelToggle disableStaticSkyStormCloudsToggle = null;
    private ZenmevelToggle disableWeatherPrecipitation1Toggle = null;
    private ZenmevelToggle disableWeatherPrecipitation2Toggle = null;
    private ZenmevelToggle disableWeatherPrecipitation3Toggle = null;
    private ZenmevelToggle disableParallaxBackgroundsToggle = null;
    private ZenmevelToggle mouseCursorDynamicallyMovesCameraToggle = null;
    private ZenmevelTextbox doubleTapMillisecondsTextbox = null;
    private ZenmevelToggle showBriefItemDescriptionsUnlessInventoryOpenToggle = null;
    private ZenmevelToggle enableChatLogOffModeToggle = null;
    private ZenmevelToggle enableMinimapOffModeToggle = null;
    /// <summary>
    /// The only control exposed publicly, so code outside this class can read or change the
    /// selected control mode directly.
    /// </summary>
    public ZenmevelSingleSelectDropdown<ControlMode> controlModeDropdown = null;
    private ZenmevelHorizontalSlider<int> musicVolumeSlider = null;
    private ZenmevelHorizontalSlider<int> ambientTrackVolumeSlider = null;
    private ZenmevelHorizontalSlider<int> soundVolumeSlider = null;
    private ZenmevelToggle disableMusicToggle = null;
    private ZenmevelToggle disableSoundToggle = null;
    /// <summary>
    /// Volumes captured when the window is shown and again after a Save; RevertToStartingVolume
    /// writes them back to undo the live preview from the sliders.
    /// </summary>
    private int StartingSoundVolume = 0;
    private int StartingMusicVolume = 0;
    private int StartingAmbientTrackVolume = 0;

    //these are just 'cached' so we don't have to interrogate the controls constantly
    private ScreenResolutionData currentlySelectedFullscreenResolutionData = null;



    #region Constructor and Init
    /// <summary>
    /// Window flags only. Dragging is off, which agrees with SubclassPreRender re-centring the
    /// window before every render.
    /// </summary>
    private SettingsMenu()
    {
        this.AllowsDragging = false;
        this.SuppressesGameHUD = true;
        this.AllowsKeyboardNavigation = false;
    }

    /// <summary>
    /// Nothing is kept per game, because every control is reloaded from GameSettings in
    /// SubclassPreShow each time the window opens.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
    }

    /// <summary>
    /// The IsForPreShow flag forces the whole refresh even when NewTab equals currentTab. For
    /// example, on the first show currentTab is already Game, so without the flag nothing would be
    /// highlighted, hidden or shown.
    /// </summary>
    private void SwitchToTab(SettingsWindowTab NewTab, bool IsForPreShow)
    {
        if (this.currentTab != NewTab || IsForPreShow)
        {
            // The old button is reset before currentTab is overwritten at the assignment below;
            // reversing the order would un-highlight the new tab instead.
            this.tabButtons[(int)this.currentTab].RevertTextColorToDefault();
            this.tabButtons[(int)this.currentTab].UnselectedStyle = Game.defMenuTab;

            this.currentTab = NewTab;

            this.tabButtons[(int)this.currentTab].TextColor = ColorMath.Yellow;
            this.tabButtons[(int)this.currentTab].UnselectedStyle = Game.defMenuTabHighlighted;

            // Hides every tab's controls, including the target tab's, and then shows just the
            // target's list, so a control registered twice still ends up visible.
            this.HideAllTabSpecificElements();

            // Closes any open dropdown list or focused textbox so it does not stay active over
            // controls that have just been hidden.
            ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();

            this.ShowElementsForTab(this.currentTab);
        }
    }

    /// <summary>
    /// Creates the tab's list only if it is missing, so a second call for the same tab appends to
    /// the existing list. Each call also begins a new alternate content within the area opened by
    /// BeginUnionedArea.
    /// </summary>
    private void StartAddingControlsToTab(SettingsWindowTab Tab)
    {
        this.tabCurrentlyAddingControlsTo = Tab;
        if (!this.tabSpecificControls.ContainsKey(this.tabCurrentlyAddingControlsTo))
            this.tabSpecificControls.Add(this.tabCurrentlyAddingControlsTo, new List<AbstractZenmevelControl>());
        this.StartNewAlternateContentForUnionedArea();
    }

    /// <summary>
    /// Precondition: StartAddingControlsToTab must already have been called for the cursor's tab.
    /// Otherwise the dictionary indexer throws KeyNotFoundException, since the dictionary starts
    /// empty.
    /// </summary>
    private void AddControlToCurrentTab(AbstractZenmevelControl Control)
    {
        this.tabSpecificControls[this.tabCurrentlyAddingControlsTo].Add(Control);
    }

    /// <summary>
    /// Walks every registered tab's list, because the window does not track which controls are
    /// currently shown.
    /// </summary>
    private void HideAllTabSpecificElements()
    {
        foreach (KeyValuePair<SettingsWindowTab, List<AbstractZenmevelControl>> kvp in this.tabSpecificControls)
        {
            foreach (AbstractZenmevelControl control in kvp.Value )
                control.IsVisible = false;
        }
    }

    /// <summary>
    /// Uses the indexer, so it throws if the tab was never registered; SubclassInit registers all
    /// four tabs.
    /// </summary>
    private void ShowElementsForTab(SettingsWindowTab Tab)
    {
        List<AbstractZenmevelControl> controls = this.tabSpecificControls[Tab];
        foreach (AbstractZenmevelControl control in controls)
            control.IsVisible = true;
    }

    /// <summary>
    /// Snapshot taken at the end of SubclassPreShow, after the sliders have been loaded from the
    /// same values.
    /// </summary>
    private void RememberStartingVolume()
    {
        GameSettings settings = Game.Instance.GameSettings;
        this.StartingSoundVolume = settings.SoundVolume;
        this.StartingMusicVolume = settings.MusicVolume;
        this.StartingAmbientTrackVolume = settings.AmbientTrackVolume;
    }

    /// <summary>
    /// Writes only to the in-memory GameSettings and saves nothing to disk; it undoes whatever
    /// TemporarilyChangeRealVolume applied since the snapshot.
    /// </summary>
    private void RevertToStartingVolume()
    {
        Game.Instance.GameSettings.SoundVolume = this.StartingSoundVolume;
        Game.Instance.GameSettings.MusicVolume = this.StartingMusicVolume;
        Game.Instance.GameSettings.AmbientTrackVolume = this.StartingAmbientTrackVolume;
    }

    /// <summary>
    /// Called from each volume slider's change callback and from the defaults button. All three
    /// values are written together, so moving one slider also re-applies the other two sliders'
    /// current selections.
    /// </summary>
    private void TemporarilyChangeRealVolume()
    {
        Game.Instance.GameSettings.SoundVolume = this.soundVolumeSlider.GetSelectedItem();
        Game.Instance.GameSettings.MusicVolume = this.musicVolumeSlider.GetSelectedItem();
        Game.Instance.GameSettings.AmbientTrackVolume = this.ambientTrackVolumeSlider.GetSelectedItem();
    }

    /// <summary>
    /// Builds the window in layout order: the tab button row first, then each tab's controls inside
    /// the unioned area, then the footer. After every StartAddingControlsToTab call, each control
    /// added through AddControlToCurrentTab belongs to that tab until the next call.
    /// </summary>
    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue("WindowHeader_Settings");
        this.BeginRow();

        // Creates one button per real tab (Game through Networking); the label key is the enum
        // name plus "Settings", for example "AudioSettings".
        for (SettingsWindowTab i = SettingsWindowTab.Game; i < SettingsWindowTab.Length; i++)
        {
            // A C# for-loop variable is a single variable shared across iterations. Without this
            // copy every lambda would see i after the loop ends, which is Length, and index past
            // the end of tabButtons.
            SettingsWindowTab tabForDelegate = i;
            this.tabButtons[(int)i] = this.AddButton(140, 26, Language.Current.GetValue(i.ToString() + "Settings"), (() => { this.SwitchToTab(tabForDelegate, false); }));
        }
        
        // Gives every button the plain style; SwitchToTab later highlights the current tab's
        // button.
        for (SettingsWindowTab i = SettingsWindowTab.Game; i < SettingsWindowTab.Length; i++)
        {
            this.tabButtons[(int)i].UnselectedStyle = Game.defMenuTab;
            this.tabButtons[(int)i].TextColor = ColorMath.AlmostWhite;
        }
                
        this.EndRow();
        this.EndLayoutHorizontalSectionAndStartAnother();
        // Every tab's controls go inside this area; only controls added after EndUnionedArea are
        // shown whatever tab is selected.
        this.BeginUnionedArea();
        #region Game
        this.StartAddingControlsToTab(SettingsWindowTab.Game);
        // Empty labels added throughout act as vertical spacers and are registered with the tab so
        // they hide along with it.
        this.AddControlToCurrentTab(this.AddLabel(30, 30, ""));
        // Leaving for the bindings menu counts as not saving, so the previewed volumes are
        // reverted before this window is hidden and the bindings window is shown.
        this.AddControlToCurrentTab(this.AddButton(360, 40, Language.Current.GetValue("ViewControls"), () =>
        {
            Game.Instance.PlaySound("TabChange", SoundType.Interface);
            this.RevertToStartingVolume();
            this.ShouldBeDrawnNextGUIFrame = false;
            InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        }));
        this.AddControlToCurrentTab(this.AddLabel(30, 30, ""));
        // Toggles get no change callback; their state is only read when Save is pressed.
        this.AddControlToCurrentTab(this.automaticallyCheckForUpdatesOnGameStartToggle = this.AddToggle(360, 20, Language.Current.GetValue("chkAutomaticallyCheckForUpdates"), null));
        this.AddControlToCurrentTab(this.promptForWorldFolderBackupOnLoadToggle = this.AddToggle(360, 20, Language.Current.GetValue("chkPromptForWorldFolderBackupOnLoad"), null));
        this.AddControlToCurrentTab(this.useOSMouseCursorToggle = this.AddToggle(360, 20, Language.Current.GetValue("Settings_UseOSMouseCursor"), null));
        this.useOSMouseCursorToggle.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_UseOSMouseCursor_Tooltip"), TooltipLinePriorityType.Normal);
        });
        this.AddControlToCurrentTab(this.disableCustomMouseCursorToggle = this.AddToggle(360, 20, Language.Current.GetValue("Settings_DisableCustomMouseCursor"), null));
        this.disableCustomMouseCursorToggle.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_DisableCustomMouseCursor_Tooltip"), TooltipLinePriorityType.Normal);
        });
        this.BeginRow();
        this.AddControlToCurrentTab(this.AddLabel(160, 26, Language.Current.GetValue("Settings_MinimapScale"), BitmapFontType.SommetLight, 14f, true));
        this.AddControlToCurrentTab(this.minimapWidthPercentTextbox = this.AddTextbox(80, 26, ""));
        // Integer validation on each numeric textbox goes with the Save handler, which parses
        // these fields with Convert.ToInt32.
        this.minimapWidthPercentTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
        this.minimapWidthPercentTextbox.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_MinimapScaleWidth_Tooltip"), TooltipLinePriorityType.Normal);
        });
        this.AddControlToCurrentTab(this.AddLabel(20, 26, "x", BitmapFontType.SommetLight, 14f, true));
        this.AddControlToCurrentTab(this.minimapHeightPercentTextbox = this.AddTextbox(80, 26, ""));
        this.minimapHeightPercentTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
        this.minimapHeightPercentTextbox.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_MinimapScaleHeight_Tooltip"), TooltipLinePriorityType.Normal);
        });
        this.EndRow();
        this.BeginRow();
        this.AddControlToCurrentTab(this.AddLabel(160, 26, Language.Current.GetValue("Settings_MinimapMaxScale"), BitmapFontType.SommetLight, 14f, true));
        this.AddControlToCurrentTab(this.minimapScaleTextbox = this.AddTextbox(80, 26, ""));
        this.minimapScaleTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
        this.minimapScaleTextbox.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_MinimapMaxScale_Tooltip"), TooltipLinePriorityType.Normal);
        });
        this.EndRow();
        // Kept in a local so its vertical position can be matched with the reset button's after
        // both columns are laid out.
        ZenmevelButton achievementsButton;
        this.AddControlToCurrentTab(achievementsButton = this.AddButton(360, 40, Language.Current.GetValue("MainMen_btnAchievements"), () =>
        {
            ZenmevelGUIManager.Instance.PlayThatClickingSoundThatJalranoAlwaysAsksFor();
            AchievementsWindow.Instance.Show(AchievementsWindow.AchievementsWindowTab.Achievements);
        }));

        // Ends the first column of the Game tab; the controls that follow form the second column.
        this.EndLayoutColumnAndStartAnother();

        this.AddControlToCurrentTab(this.AddLabel(30, 30, ""));
        this.AddControlToCurrentTab(this.AddButton(360, 40, Language.Current.GetValue("LicenseKeysAndExpansions"), () =>
        {
            LicenseKeysWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        }));
        this.AddControlToCurrentTab(this.AddLabel(30, 30, ""));
        this.AddControlToCurrentTab(this.AddLabel(200, 20, Language.Current.GetValue("controlModeDropdown")));
        // Items come from ControlModeExtensionMethods.AllControlModes, and a null change callback
        // means the choice is only read at Save. Each item is shown by its display name, and its
        // description is used as that item's tooltip.
        this.AddControlToCurrentTab(this.controlModeDropdown = this.AddSingleSelect(270, 26, ControlModeExtensionMethods.AllControlModes, null, (ControlMode Item) =>
        {
            return Item.GetDisplayName();
        }));
        this.controlModeDropdown.SetItemMouseoverDelegate((ControlMode Item) =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Item.GetDescription(), TooltipLinePriorityType.DropdownItem);
        });
        this.AddControlToCurrentTab(this.mouseCursorDynamicallyMovesCameraToggle = this.AddToggle(360, 20, Language.Current.GetValue("mouseCursorDynamicallyMovesCameraToggle"), null));
        this.mouseCursorDynamicallyMovesCameraToggle.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("mouseCursorDynamicallyMovesCameraToggle_Tooltip"), TooltipLinePriorityType.Normal);
        });
        this.AddControlToCurrentTab(this.showBriefItemDescriptionsUnlessInventoryOpenToggle = this.AddToggle(360, 20, Language.Current.GetValue("showBriefItemDescriptionsUnlessInventoryOpenToggle"), null));
        this.showBriefItemDescriptionsUnlessInventoryOpenToggle.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("showBriefItemDescriptionsUnlessInventoryOpenToggle_Tooltip"), TooltipLinePriorityType.Normal);
        });
        this.AddControlToCurrentTab(this.enableChatLogOffModeToggle = this.AddToggle(360, 20, Language.Current.GetValue("enableChatLogOffModeToggle"), null));
        this.enableChatLogOffModeToggle.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("enableChatLogOffModeToggle_Tooltip"), TooltipLinePriorityType.Normal);
        });
        this.AddControlToCurrentTab(this.enableMinimapOffModeToggle = this.AddToggle(360, 20, Language.Current.GetValue("enableMinimapOffModeToggle"), null));
        this.enableMinimapOffModeToggle.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("enableMinimapOffModeToggle_Tooltip"), TooltipLinePriorityType.Normal);
        });
        this.BeginRow();
        ZenmevelLabel doubleTapMillisecondsLabel;
        this.AddControlToCurrentTab(doubleTapMillisecondsLabel = this.AddLabel(160, 26, Language.Current.GetValue("Settings_DoubleTapMilliseconds"), BitmapFontType.SommetLight, 14f, true));
        doubleTapMillisecondsLabel.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_DoubleTapMilliseconds_Tooltip"), TooltipLinePriorityType.Normal);
        });
        this.AddControlToCurrentTab(this.doubleTapMillisecondsTextbox = this.AddTextbox(80, 26, ""));
        this.doubleTapMillisecondsTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
        this.doubleTapMillisecondsTextbox.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_DoubleTapMilliseconds_Tooltip"), TooltipLinePriorityType.Normal);
        });
        this.EndRow();
        this.AddControlToCurrentTab(this.AddLabel(350, 26, Language.Current.GetValue("Settings_CursorUnderlayScale")));
        // Values 0 to 20, which are 21 entries. The display shows value times 10, so 0% to 200% in
        // 10% steps; the raw value is what Save stores as CursorUnderlayScaleIndex.
        int[] cursorUnderlayScaleValues = new int[21];
        for (int i = 0; i < cursorUnderlayScaleValues.Length; i++)
            cursorUnderlayScaleValues[i] = i;
        this.AddControlToCurrentTab(this.cursorUnderlayScaleSlider = this.AddHorizontalSlider(300, 20, 50, cursorUnderlayScaleValues, null, (int value) => { return (value * 10) + "%"; }));
        this.cursorUnderlayScaleSlider.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_CursorUnderlayScale_Tooltip"), TooltipLinePriorityType.Normal);
        });
        this.AddControlToCurrentTab(this.AddLabel(30, 30, ""));
        ZenmevelButton resetMessageOptOutsButton;
        // Clears every opt-out flag in GameSettings at once rather than at Save. Cancel only
        // restores volumes, so it does not bring the flags back.
        this.AddControlToCurrentTab(resetMessageOptOutsButton = this.AddButton(360, 40, Language.Current.GetValue("ResetMessageOptOuts"), () =>
        {
            ZenmevelGUIManager.Instance.PlayThatClickingSoundThatJalranoAlwaysAsksFor();
            for (int i = 0; i < Game.Instance.GameSettings.OptOutStatuses.Length; i++)
                Game.Instance.GameSettings.OptOutStatuses[i] = false;
        }));
        // Moves the lower of the two bottom buttons' y to both so they line up across the columns.
        // For example, achievements at y 300 and reset at y 420 both end at 420.
        if (achievementsButton.childBounds.y < resetMessageOptOutsButton.childBounds.y)
            achievementsButton.childBounds.y = resetMessageOptOutsButton.childBounds.y;
        else
            resetMessageOptOutsButton.childBounds.y = achievementsButton.childBounds.y;
        #endregion
        #region Graphics
        // The Graphics tab uses the same two-column pattern. Its resolution list is filled in at
        // show time, not here.
        this.StartAddingControlsToTab(SettingsWindowTab.Graphics);
        this.AddControlToCurrentTab(this.AddLabel(30, 15, ""));

        this.AddControlToCurrentTab(this.AddLabel(300, 20, Language.Current.GetValue("WindowSettings")));
        this.BeginRow();
        this.AddControlToCurrentTab(this.useGameWindowSizeToggle = this.AddToggle(170, 20, Language.Current.GetValue("SizeWindow"), null));
        this.AddControlToCurrentTab(this.gameWindowWidthTextbox = this.AddTextbox(80, 26, ""));
        this.gameWindowWidthTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
        this.AddControlToCurrentTab(this.AddLabel(20, 26, "x", BitmapFontType.SommetLight, 14f, true));
        this.AddControlToCurrentTab(this.gameWindowHeightTextbox = this.AddTextbox(80, 26, ""));
        this.gameWindowHeightTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
        this.EndRow();
        this.AddControlToCurrentTab(this.AddLabel(300, 26, Language.Current.GetValue("Settings_FullscreenResolution")));
        // Created with no items; SubclassPreShow fills it from ScreenResolutionData.List each
        // time. The selection callback only caches the choice, and Save reads the cached value.
        this.AddControlToCurrentTab(this.fullscreenResolutionDropdown = this.AddSingleSelect<ScreenResolutionData>(360, 26, null, (ScreenResolutionData NewSelection) =>
        {
            this.currentlySelectedFullscreenResolutionData = NewSelection;
        }, (ScreenResolutionData Item) =>
        {
            return Item.Name;
        }));
        this.AddControlToCurrentTab(this.isFullscreenToggle = this.AddToggle(360, 20, Language.Current.GetValue("Settings_chkIsFullscreen"), null));
        this.isFullscreenToggle.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_chkIsFullscreen_ToolTip"), TooltipLinePriorityType.Normal);
        });
        this.AddControlToCurrentTab(this.AddLabel(300, 26, Language.Current.GetValue("Settings_FullscreenRefresh")));
        // Refresh choices are every integer from 0 to 299, so the slider can select whatever value
        // is stored in FullscreenPreferredRefreshRate.
        int[] refreshOptions = new int[300];
        for (int i = 0; i < refreshOptions.Length; i++)
            refreshOptions[i] = i;
        this.AddControlToCurrentTab(this.fullscreenRefreshSlider = this.AddHorizontalSlider(300, 20, 50,refreshOptions, null, null));
        this.fullscreenRefreshSlider.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_FullscreenRefresh_Tooltip"), TooltipLinePriorityType.Normal);
        });
        this.AddControlToCurrentTab(this.AddLabel(300, 26, Language.Current.GetValue("Settings_TargetFramerate")));
        // The length is (180 + 21) - 100 = 101, and entries are 20 + i, so the slider runs from 20
        // to 120 inclusive.
        int[] targetframerateOptions = new int[(180 + 21)  - 100];
        for (int i = 0; i < targetframerateOptions.Length; i++)
        {
            targetframerateOptions[i] = 20 + i;
        }
        this.AddControlToCurrentTab(this.targetFramerateSlider = this.AddHorizontalSlider(300, 20, 50, targetframerateOptions, null, null));
        this.targetFramerateSlider.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_TargetFramerate_Tooltip"), TooltipLinePriorityType.Normal);
        });
        // Second Graphics column, holding the visual-effect toggles.
        this.EndLayoutColumnAndStartAnother();
        this.AddControlToCurrentTab(this.AddLabel(30, 15, ""));
        this.AddControlToCurrentTab(this.disableStaticSkyStormCloudsToggle = this.AddToggle(360, 20, Language.Current.GetValue("Settings_DisableStaticSkyStormClouds"), null));
        this.disableStaticSkyStormCloudsToggle.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_DisableStaticSkyStormClouds_Tooltip"), TooltipLinePriorityType.Normal);
        });
        this.AddControlToCurrentTab(this.disableWeatherPrecipitation1Toggle = this.AddToggle(360, 20, Language.Current.GetValue("Settings_DisableWeatherPrecipitation1"), null));
        this.disableWeatherPrecipitation1Toggle.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_DisableWeatherPrecipitation1_Tooltip"), TooltipLinePriorityType.Normal);
        });
        this.AddControlToCurrentTab(this.disableWeatherPrecipitation2Toggle = this.AddToggle(360, 20, Language.Current.GetValue("Settings_DisableWeatherPrecipitation2"), null));
        this.disableWeatherPrecipitation2Toggle.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_DisableWeatherPrecipitation2_Tooltip"), TooltipLinePriorityType.Normal);
        });
        this.AddControlToCurrentTab(this.disableWeatherPrecipitation3Toggle = this.AddToggle(360, 20, Language.Current.GetValue("Settings_DisableWeatherPrecipitation3"), null));
        this.disableWeatherPrecipitation3Toggle.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_DisableWeatherPrecipitation3_Tooltip"), TooltipLinePriorityType.Normal);
        });
        this.AddControlToCurrentTab(this.disableParallaxBackgroundsToggle = this.AddToggle(360, 20, Language.Current.GetValue("Settings_DisableParallaxBackgrounds"), null));
        this.disableParallaxBackgroundsToggle.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_DisableParallaxBackgrounds_Tooltip"), TooltipLinePriorityType.Normal);
        });
        this.AddControlToCurrentTab(this.disableAdditiveBlendingToggle = this.AddToggle(360, 20, Language.Current.GetValue("Settings_DisableAdditiveBlending"), null));
        this.disableAdditiveBlendingToggle.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_DisableAdditiveBlending_Tooltip"), TooltipLinePriorityType.Normal);
        });
        this.AddControlToCurrentTab(this.reduceVisualStimulationToggle = this.AddToggle(360, 20, Language.Current.GetValue("ReduceVisualStimulationToggle"), null));
        this.reduceVisualStimulationToggle.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("ReduceVisualStimulationToggle_Tooltip"), TooltipLinePriorityType.Normal);
        });
        this.AddControlToCurrentTab(this.useVSyncToggle = this.AddToggle(360, 20, Language.Current.GetValue("Settings_UseVSync"), null));
        this.useVSyncToggle.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_UseVSync_Tooltip"), TooltipLinePriorityType.Normal);
        });
        this.AddControlToCurrentTab(this.showFPSInChatLogToggle = this.AddToggle(360, 20, Language.Current.GetValue("Settings_ShowFPSInChatLog"), null));
        this.showFPSInChatLogToggle.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_ShowFPSInChatLog_Tooltip"), TooltipLinePriorityType.Normal);
        });
        this.AddControlToCurrentTab(this.showImagesLoadingDuringGameplayInChatLogToggle = this.AddToggle(360, 20, Language.Current.GetValue("Settings_ShowImagesLoadingDuringGameplayInChatLog"), null));
        this.showImagesLoadingDuringGameplayInChatLogToggle.SetMouseoverDelegate(() =>
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_ShowImagesLoadingDuringGameplayInChatLog_Tooltip"), TooltipLinePriorityType.Normal);
        });
        #endregion
        #region Audio
        // Each slider's callback ignores the new item and calls TemporarilyChangeRealVolume, which
        // reads all three sliders, so the change is heard before Save.
        this.StartAddingControlsToTab(SettingsWindowTab.Audio);
        this.AddControlToCurrentTab(this.AddLabel(30, 15, ""));
        this.BeginRow();
        this.AddControlToCurrentTab(this.AddLabel(200, 20, Language.Current.GetValue("MusicVolume")));
        this.AddControlToCurrentTab(this.musicVolumeSlider = this.AddHorizontalSlider(360, 20, 0, Configuration.ValidVolumes, (int NewItem) => this.TemporarilyChangeRealVolume(), null));
        this.EndRow();
        this.BeginRow();
        this.AddControlToCurrentTab(this.AddLabel(200, 20, Language.Current.GetValue("AmbientTrackVolume")));
        this.AddControlToCurrentTab(this.ambientTrackVolumeSlider = this.AddHorizontalSlider(360, 20, 0, Configuration.ValidVolumes, (int NewItem) => this.TemporarilyChangeRealVolume(), null));
        this.EndRow();
        this.BeginRow();
        this.AddControlToCurrentTab(this.AddLabel(200, 20, Language.Current.GetValue("MasterSoundVolume")));
        this.AddControlToCurrentTab(this.soundVolumeSlider = this.AddHorizontalSlider(360, 20, 0, Configuration.ValidVolumes, (int NewItem) => this.TemporarilyChangeRealVolume(), null));
        this.EndRow();
        this.BeginRow();
        // Applies fixed levels (music 70, ambient 60, sound 80). The explicit call makes the
        // preview take effect whether or not SetSelectedItem raises the sliders' change callbacks.
        this.AddControlToCurrentTab(this.AddButton(200, 26, Language.Current.GetValue("SetDefaultLevels"), () =>
        {
            this.musicVolumeSlider.SetSelectedItem(70);
            this.ambientTrackVolumeSlider.SetSelectedItem(60);
            this.soundVolumeSlider.SetSelectedItem(80);
            this.TemporarilyChangeRealVolume();
        }));
        // The disable toggles take effect only at Save; the Save handler also compares
        // DisableMusic to raise WasMusicJustEnabled.
        this.AddControlToCurrentTab(this.disableMusicToggle = this.AddToggle(175, 20, Language.Current.GetValue("DisableMusic"), null));
        this.AddControlToCurrentTab(this.disableSoundToggle = this.AddToggle(175, 20, Language.Current.GetValue("DisableSound"), null));
        this.EndRow();
        #endregion
        #region Online
        // Networking tab: port, MTU and username, followed by help text and buttons that open
        // external pages.
        this.StartAddingControlsToTab(SettingsWindowTab.Networking);
        this.AddControlToCurrentTab(this.AddLabel(30, 15, ""));
        this.BeginRow();
        this.AddControlToCurrentTab(this.AddLabel(250, 20, Language.Current.GetValue("NetworkPort")));
        this.AddControlToCurrentTab(this.networkPortTextbox = this.AddTextbox(70, 26, ""));
        this.networkPortTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
        // Bounds 0 to 65535 match the 16-bit range of TCP and UDP port numbers.
        this.networkPortTextbox.MinimumValueDelegate = (ZenmevelTextbox a) => { return 0; };
        this.networkPortTextbox.MaximumValueDelegate = (ZenmevelTextbox a) => { return 65535; };
        this.EndRow();
        this.BeginRow();
        this.AddControlToCurrentTab(this.AddLabel(250, 20, Language.Current.GetValue("MTU")));
        this.AddControlToCurrentTab(this.maximumTransmissionUnitTextbox = this.AddTextbox(70, 26, ""));
        this.maximumTransmissionUnitTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
        // MTU is bounded 0 to 99999 at entry; Save stores whatever integer is in the box.
        this.maximumTransmissionUnitTextbox.MinimumValueDelegate = (ZenmevelTextbox a) => { return 0; };
        this.maximumTransmissionUnitTextbox.MaximumValueDelegate = (ZenmevelTextbox a) => { return 99999; };
        this.EndRow();
        this.BeginRow();
        this.AddControlToCurrentTab(this.AddLabel(180, 20, Language.Current.GetValue("Username")));
        this.AddControlToCurrentTab(this.usernameTextbox = this.AddTextbox(140, 26, ""));
        // Caps the username at 20 characters; Save may still leave the stored name unchanged when
        // running as a multiplayer client.
        this.usernameTextbox.MaxTextLength = 20;
        this.EndRow();

        // Only spacer labels go into these extra columns before a new horizontal section holds the
        // help text.
        this.EndLayoutColumnAndStartAnother();
        this.AddControlToCurrentTab(this.AddLabel(30, 20, ""));
        this.EndLayoutColumnAndStartAnother();
        this.AddControlToCurrentTab(this.AddLabel(20, 30, ""));
        this.AddControlToCurrentTab(this.AddLabel(30, 46, ""));
        this.EndLayoutHorizontalSectionAndStartAnother();
        this.AddControlToCurrentTab(this.AddLabel(20, 30, ""));
        this.AddControlToCurrentTab(this.AddLabel(300, 20, Language.Current.GetValue("grpNetworkHelp"), BitmapFontType.SommetBlackOutline, 11f));
        // Wraps the detailed help text into a label 750 units wide whose height follows the text.
        this.AddControlToCurrentTab(this.AddAutosizedMultiLineLabel(
            Language.Current.GetValue("lblNetworkingDetailedHelp"),
            BitmapFontType.SommetBlackOutline, 11f, 750));
        this.BeginRow();
        // Each link button plays the tab sound and passes a web address to the operating system
        // shell, which opens it with the default handler; nothing in the game waits for it.
        this.AddControlToCurrentTab(this.AddButton(200, 20, Language.Current.GetValue("lnkPortForward"), () =>
        {
            Game.Instance.PlaySound("TabChange", SoundType.Interface);
            Process.Start(new ProcessStartInfo("http://portforward.com/help/portforwarding.htm") { UseShellExecute = true });
        }));
        this.AddControlToCurrentTab(this.AddButton(200, 20, Language.Current.GetValue("lnkWhatIsMyIP"), () =>
        {
            Game.Instance.PlaySound("TabChange", SoundType.Interface);
            Process.Start(new ProcessStartInfo("http://whatismyipaddress.com/") { UseShellExecute = true });
        }));
        this.AddControlToCurrentTab(this.AddButton(200, 20, Language.Current.GetValue("lnkAVWWTechSupport"), () =>
        {
            Game.Instance.PlaySound("TabChange", SoundType.Interface);
            Process.Start(new ProcessStartInfo("http://www.gamestudio.example/forums/index.php/board,93.0.html") { UseShellExecute = true });
        }));
        this.EndRow();
        #endregion
        // Controls added after this line are not registered with any tab and stay visible on every
        // tab.
        this.EndUnionedArea();

        this.AddLabel(20, 10, "");
        this.BeginRow();
        this.AddLabel(300, 26, Language.Current.GetValue("GameDataDir")).CenterVertically = true;
        // Display only: disabled, and set from Configuration.CurrentDirectory in SubclassPreShow.
        this.gameDataDirectoryTextbox = this.AddTextbox(450, 26, "");
        this.gameDataDirectoryTextbox.IsEnabled = false;
        this.EndRow();
        this.BeginRow();
        this.AddLabel(440, 20, "");
        // Discards edits by restoring the previewed volumes and hiding the window; other fields
        // are reloaded at the next show anyway. The escape menu reopens only when the game is past
        // GameStart and the process is not a multiplayer server.
        this.AddButton(150, 26, Language.Current.GetValue("Cancel"), () =>
        {
            Game.Instance.PlaySound("TabChange", SoundType.Interface);
            this.RevertToStartingVolume();
            this.ShouldBeDrawnNextGUIFrame = false;
            if (!(Game.Instance.RunStatus == RunStatus.GameStart))
                if (!(Game.Instance.ProcessMode == ProcessMode.MultiplayerServer))
                    EscapeMenu.Instance.Show();
        });
        // Saves in steps: check the window size first, then record what changed, then copy every
        // control into GameSettings, save and apply.
        this.AddButton(150, 26, Language.Current.GetValue("Save"), () =>
        {
            Game.Instance.PlaySound("TabChange", SoundType.Interface);
            GameSettings settings = Game.Instance.GameSettings;
            // Width must be 800 to 6000 and height 600 to 6000. A failure shows a popup and
            // returns before anything is written; for example, 1024 x 500 passes the width check
            // and fails the height check.
            int newWindowWidth = Convert.ToInt32(this.gameWindowWidthTextbox.GetText());
            int newWindowHeight = Convert.ToInt32(this.gameWindowHeightTextbox.GetText());
            //invalidate window size
            if (newWindowWidth > 6000 || newWindowWidth < 800)
            {
                Game.Instance.ShowPopup(Language.Current.GetValue("InvalidSettings"), Language.Current.GetValue("InvalidWindowWidth"));
                return;
            }
            if (newWindowHeight > 6000 || newWindowHeight < 600)
            {
                Game.Instance.ShowPopup(Language.Current.GetValue("InvalidSettings"), Language.Current.GetValue("InvalidWindowHeight"));
                return;
            }

            // Must run before DisableMusic is overwritten further down: the flag is raised only
            // when music was disabled in the stored settings and the toggle is now off.
            if (!this.disableMusicToggle.GetIsOn() && settings.DisableMusic)
                Game.Instance.WasMusicJustEnabled = true;

            // Port and MTU are compared with the stored values before they are overwritten, so a
            // change can shut down both network wrappers once the new values are in GameSettings.
            bool networkingInvalidated = false;
            bool mtuInvalidated = false;
            if (Convert.ToInt32(this.networkPortTextbox.GetText()) != settings.NetworkPort)
                networkingInvalidated = true;
            if (Convert.ToInt32(this.maximumTransmissionUnitTextbox.GetText()) != settings.MaximumTransmissionUnit)
                mtuInvalidated = true;

            settings.AutomaticallyCheckForUpdates = this.automaticallyCheckForUpdatesOnGameStartToggle.GetIsOn();
            settings.PromptForWorldFolderBackupOnLoad = this.promptForWorldFolderBackupOnLoadToggle.GetIsOn();
            settings.MaxMinimapWidthPercent = Convert.ToInt32(this.minimapWidthPercentTextbox.GetText());
            settings.MaxMinimapHeightPercent = Convert.ToInt32(this.minimapHeightPercentTextbox.GetText());
            settings.MaxMinimapScale = Convert.ToInt32(this.minimapScaleTextbox.GetText());


            settings.CurrentControlMode = this.controlModeDropdown.GetSelectedItem();

            //update window size settings
            settings.SizeWindow = this.useGameWindowSizeToggle.GetIsOn();
            settings.WindowWidth = Convert.ToInt32(this.gameWindowWidthTextbox.GetText());
            settings.WindowHeight = Convert.ToInt32(this.gameWindowHeightTextbox.GetText());

            //full screen resolution
            if (this.currentlySelectedFullscreenResolutionData != null)
            {
                settings.FullscreenWidth = this.currentlySelectedFullscreenResolutionData.Width;
                settings.FullscreenHeight= this.currentlySelectedFullscreenResolutionData.Height;
            }
            settings.FullscreenPreferredRefreshRate = this.fullscreenRefreshSlider.GetSelectedItem();

            //target framerate
            settings.TargetFramerate = this.targetFramerateSlider.GetSelectedItem();

            // Stores the slider's raw value, 0 to 20, not the percentage shown.
            settings.CursorUnderlayScaleIndex = this.cursorUnderlayScaleSlider.GetSelectedItem();

            //apply different graphic settings
            settings.IsFullscreen = this.isFullscreenToggle.GetIsOn();
            // Computed before UseVSync is overwritten; the quality-level switch at the end of this
            // handler runs only when this is true.
            bool vsyncInvalidated = settings.UseVSync != this.useVSyncToggle.GetIsOn();
            settings.UseVSync = this.useVSyncToggle.GetIsOn();
            settings.ShowFPSInChatLog = this.showFPSInChatLogToggle.GetIsOn();
            settings.ShowImagesLoadingDuringGameplayInChatLog = this.showImagesLoadingDuringGameplayInChatLogToggle.GetIsOn();
            settings.UseOSMouseCursor = this.useOSMouseCursorToggle.GetIsOn();
            settings.DisableCustomMouseCursor = this.disableCustomMouseCursorToggle.GetIsOn();


            settings.DisableAdditiveBlending = this.disableAdditiveBlendingToggle.GetIsOn();
            settings.DisableStaticSkyStormClouds = this.disableStaticSkyStormCloudsToggle.GetIsOn();
            settings.DisableWeatherPrecipitation1 = this.disableWeatherPrecipitation1Toggle.GetIsOn();
            settings.DisableWeatherPrecipitation2 = this.disableWeatherPrecipitation2Toggle.GetIsOn();
            settings.DisableWeatherPrecipitation3 = this.disableWeatherPrecipitation3Toggle.GetIsOn();
            settings.DisableParallaxBackgrounds = this.disableParallaxBackgroundsToggle.GetIsOn();

            settings.DoubleTapMilliseconds = Convert.ToInt32(this.doubleTapMillisecondsTextbox.GetText());

            settings.MouseCursorDynamicallyMovesCamera = this.mouseCursorDynamicallyMovesCameraToggle.GetIsOn();
            settings.ShowBriefItemDescriptionsUnlessInventoryOpen = this.showBriefItemDescriptionsUnlessInventoryOpenToggle.GetIsOn();
            settings.EnableChatLogOffMode = this.enableChatLogOffModeToggle.GetIsOn();
            settings.EnableMinimapOffMode = this.enableMinimapOffModeToggle.GetIsOn();
            settings.ReduceVisualStimulation = this.reduceVisualStimulationToggle.GetIsOn();

            settings.MusicVolume = this.musicVolumeSlider.GetSelectedItem();
            settings.AmbientTrackVolume = this.ambientTrackVolumeSlider.GetSelectedItem();
            settings.SoundVolume = this.soundVolumeSlider.GetSelectedItem();
            settings.DisableMusic = this.disableMusicToggle.GetIsOn();
            settings.DisableSound = this.disableSoundToggle.GetIsOn();

            settings.NetworkPort = Convert.ToInt32(this.networkPortTextbox.GetText());

            // While running as a multiplayer client the name in use is kept, whatever the textbox
            // holds.
            if (!(Game.Instance.ProcessMode == ProcessMode.MultiplayerClient))
                settings.UsernameCurrentlyInUse = this.usernameTextbox.GetText();

            settings.MaximumTransmissionUnit = Convert.ToInt32(this.maximumTransmissionUnitTextbox.GetText());

            // Both client and server wrappers are shut down when either the port or the MTU
            // changed.
            if (networkingInvalidated || mtuInvalidated)
            {
                NetworkClientWrapper.Instance.ShutDown(true);
                NetworkServerWrapper.Instance.ShutDown(true);
            }

            // Written to disk only after every field has been copied, then the screen resolution
            // is applied from the new values.
            settings.SaveToDisk();

            Game.SetScreenResolution();

            // The saved volumes become the new baseline, so a later Cancel reverts only to these
            // values and not to those from before the Save.
            this.StartingSoundVolume = settings.SoundVolume;
            this.StartingMusicVolume = settings.MusicVolume;
            this.StartingAmbientTrackVolume = settings.AmbientTrackVolume;

            this.ShouldBeDrawnNextGUIFrame = false;

            // Quality level follows VSync: Beautiful when it is on and Good when it is off,
            // changed only when the VSync setting itself changed.
            if (vsyncInvalidated)
            {
                if (settings.UseVSync)
                    QualitySettings.currentLevel = QualityLevel.Beautiful;
                else
                    QualitySettings.currentLevel = QualityLevel.Good;
            }
        });

        this.EndRow();
        this.SetFromControls();
    }

    /// <summary>
    /// Loads every control from GameSettings, picks the fullscreen resolution entry, records the
    /// volumes and forces the default tab. It dereferences every control field, so SubclassInit
    /// must already have run.
    /// </summary>
    protected override void SubclassPreShow()
    {
        GameSettings gameSettings = Game.Instance.GameSettings;
        this.gameDataDirectoryTextbox.SetText(Configuration.CurrentDirectory);
        this.automaticallyCheckForUpdatesOnGameStartToggle.SetIsOn(gameSettings.AutomaticallyCheckForUpdates);
        this.promptForWorldFolderBackupOnLoadToggle.SetIsOn(gameSettings.PromptForWorldFolderBackupOnLoad);
        this.minimapWidthPercentTextbox.SetText(gameSettings.MaxMinimapWidthPercent.ToString());
        this.minimapHeightPercentTextbox.SetText(gameSettings.MaxMinimapHeightPercent.ToString());
        this.minimapScaleTextbox.SetText(gameSettings.MaxMinimapScale.ToString());
        this.controlModeDropdown.SetSelectedItem(gameSettings.CurrentControlMode);
        this.mouseCursorDynamicallyMovesCameraToggle.SetIsOn(gameSettings.MouseCursorDynamicallyMovesCamera);
        this.doubleTapMillisecondsTextbox.SetText(gameSettings.DoubleTapMilliseconds.ToString());
        this.showBriefItemDescriptionsUnlessInventoryOpenToggle.SetIsOn(gameSettings.ShowBriefItemDescriptionsUnlessInventoryOpen);
        this.enableChatLogOffModeToggle.SetIsOn(gameSettings.EnableChatLogOffMode);
        this.enableMinimapOffModeToggle.SetIsOn(gameSettings.EnableMinimapOffMode);

        this.useGameWindowSizeToggle.SetIsOn(gameSettings.SizeWindow);

        this.isFullscreenToggle.SetIsOn(gameSettings.IsFullscreen);

        //look for exact match winform size setting
        this.currentlySelectedFullscreenResolutionData = null;
        foreach(ScreenResolutionData item in ScreenResolutionData.List)
        {
            ScreenResolutionData currentCandidate = item;
            if (gameSettings.FullscreenWidth == currentCandidate.Width && gameSettings.FullscreenHeight == currentCandidate.Height)
            {
                this.currentlySelectedFullscreenResolutionData = currentCandidate;
                break;
            }
        }
        //if we can not find any, find the current size (but in the list)
        if (this.currentlySelectedFullscreenResolutionData == null)
        {
            foreach (ScreenResolutionData item in ScreenResolutionData.List)
            {
                ScreenResolutionData currentCandidate = item;
                if (Game.Instance.ActualWidth == currentCandidate.Width && Game.Instance.ActualHeight == currentCandidate.Height)
                {
                    this.currentlySelectedFullscreenResolutionData = currentCandidate;
                    break;
                }
            }
        }

        // Items are replaced before the selection is set, so the selection refers to an entry of
        // the list just supplied.
        this.fullscreenResolutionDropdown.SetItems(ScreenResolutionData.List);
        this.fullscreenResolutionDropdown.SetSelectedItem(this.currentlySelectedFullscreenResolutionData);
        this.fullscreenRefreshSlider.SetSelectedItem(gameSettings.FullscreenPreferredRefreshRate);
        this.targetFramerateSlider.SetSelectedItem(gameSettings.TargetFramerate);
        this.cursorUnderlayScaleSlider.SetSelectedItem(gameSettings.CursorUnderlayScaleIndex);
        this.gameWindowWidthTextbox.SetText(gameSettings.WindowWidth.ToString());
        this.gameWindowHeightTextbox.SetText(gameSettings.WindowHeight.ToString());

        this.reduceVisualStimulationToggle.SetIsOn(gameSettings.ReduceVisualStimulation);
        this.useVSyncToggle.SetIsOn(gameSettings.UseVSync);
        this.showFPSInChatLogToggle.SetIsOn(gameSettings.ShowFPSInChatLog);
        this.showImagesLoadingDuringGameplayInChatLogToggle.SetIsOn(gameSettings.ShowImagesLoadingDuringGameplayInChatLog);
        this.useOSMouseCursorToggle.SetIsOn(gameSettings.UseOSMouseCursor);
        this.disableCustomMouseCursorToggle.SetIsOn(gameSettings.DisableCustomMouseCursor);

        this.disableAdditiveBlendingToggle.SetIsOn(gameSettings.DisableAdditiveBlending);
        this.disableStaticSkyStormCloudsToggle.SetIsOn(gameSettings.DisableStaticSkyStormClouds);
        this.disableWeatherPrecipitation1Toggle.SetIsOn(gameSettings.DisableWeatherPrecipitation1);
        this.disableWeatherPrecipitation2Toggle.SetIsOn(gameSettings.DisableWeatherPrecipitation2);
        this.disableWeatherPrecipitation3Toggle.SetIsOn(gameSettings.DisableWeatherPrecipitation3);
        this.disableParallaxBackgroundsToggle.SetIsOn(gameSettings.DisableParallaxBackgrounds);

        this.musicVolumeSlider.SetSelectedItem(gameSettings.MusicVolume);
        this.ambientTrackVolumeSlider.SetSelectedItem(gameSettings.AmbientTrackVolume);
        this.soundVolumeSlider.SetSelectedItem(gameSettings.SoundVolume);
        this.disableMusicToggle.SetIsOn(gameSettings.DisableMusic);
        this.disableSoundToggle.SetIsOn(gameSettings.DisableSound);

        this.networkPortTextbox.SetText(gameSettings.NetworkPort.ToString());
        this.usernameTextbox.SetText(gameSettings.UsernameCurrentlyInUse);
        this.maximumTransmissionUnitTextbox.SetText(gameSettings.MaximumTransmissionUnit.ToString());

        // Called after the volume sliders are loaded, so the snapshot matches what the sliders
        // show.
        this.RememberStartingVolume();

        // Passes true to force the refresh even when currentTab is already Game.
        this.SwitchToTab(DEFAULT_TAB, true);
    }

    protected override bool SubclassPreRender()
    {
        // Re-centres before every render, so the window stays centred if the screen size changes
        // while it is open.
        this.CenterWindow();
        return base.SubclassPreRender();
    }

    #endregion

    /// <summary>
    /// Only hides the window; unlike Cancel it does not restore the remembered volumes or reopen
    /// the escape menu.
    /// </summary>
    public void Close()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
    }

    /// <summary>
    /// Returns true only for Menu_Cancel, meaning that bind has been handled; every other bind
    /// returns false.
    /// </summary>
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        if (Bind == KeyBind.Menu_Cancel)
        {
            this.Close();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Length is a sentinel that sizes tabButtons and bounds both loops in SubclassInit, so it must
    /// stay last and equal the number of tabs. A new tab needs a value before it and a
    /// StartAddingControlsToTab call, otherwise ShowElementsForTab throws for that tab.
    /// </summary>
    private enum SettingsWindowTab
    {
        Game = 0,
        Graphics = 1,
        Audio = 2,
        Networking = 3,
        Length = 4,
    }
}
