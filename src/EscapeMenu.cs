/*
 * Runs the in-game pause menu as one shared window that switches among three groups of controls:
 * the outer menu, an inventories-and-maps submenu and an exit submenu. SubclassInit builds every
 * control once and files it into a per-display list, and SetMenuDisplay changes which list is
 * visible and rebuilds keyboard navigation from it. Each frame, SubclassPreRender shows or hides
 * the character-dependent buttons, stacks the visible controls and sizes and places the window.
 * SubclassCustomRender then draws player, continent and hotkey panels to the window's right.
 * GetShouldNotShow keeps the window shut in every entry path, and SubclassInit must fill the lists
 * before any other method indexes them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EscapeMenu : AbstractZenmevelWindow
{
    /// <summary>
    /// Length is a count rather than a display: it sizes MenuDisplayControls and bounds the
    /// hide-all loop in SetMenuDisplay.
    /// </summary>
    public enum EscapeMenuDisplay
    {
        OuterMenu
    ,
        InventoriesAndMapsMenu
    ,
        ExitMenu
    ,
        Length
    }

    /// <summary>
    /// The single instance is created eagerly, and the private constructor prevents any other
    /// instance.
    /// </summary>
    public static EscapeMenu Instance = new EscapeMenu();

    private EscapeMenu()
    {
        AllowsDragging = false;
        IsWindowBackgroundDrawn = true;
        AllowsKeyboardNavigation = true;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    /// <summary>
    /// Switching displays restarts the fade-in and resets keyboard focus to the top of the new
    /// list.
    /// </summary>
    public void SetMenuDisplay( EscapeMenu.EscapeMenuDisplay MenuDisplay )
    {
        menuDisplay = MenuDisplay;
        FadeInAmount = 0; // set to 0 so that fading in logic restarts going from 0 to 1, which makes the window fade in gradually

        // Every list is hidden before the chosen one is shown, because btnBackToOuter sits in two
        // lists. If the order were reversed, switching between the two submenus would hide the
        // shared back button again.
        int i;
        for ( i = 0; i < (int)EscapeMenuDisplay.Length; i++ )
        {
            List<AbstractZenmevelControl> Display;
            Display = MenuDisplayControls[i];
            int c;
            for (c = 0; c < Display.Count; c++) {
                Display[c].IsVisible = false;
            }
        }

        List<AbstractZenmevelControl> MenuDisplayful = MenuDisplayControls[(int)MenuDisplay];
        int j;
        for ( j = 0; j < MenuDisplayful.Count; j++ )
        {
            MenuDisplayful[j].IsVisible = true;
        }

        // Only the outer menu holds the dropdown, so it is resynced to the saved control mode
        // whenever that menu is shown.
        if (MenuDisplay == EscapeMenuDisplay.OuterMenu)
            controlModeDropdown.SetSelectedItem(Game.Instance.GameSettings.CurrentControlMode);

        SetKeyboardNavigationMap();
    }

    /// <summary>
    /// The map is rebuilt from the current display's list and the cursor starts at column 0, row 0.
    /// Call this only after menuDisplay has been updated.
    /// </summary>
    private void SetKeyboardNavigationMap()
    {
        this.KeyboardNavigationMap = GetKeyboardNavigationMap();
        this.KeyboardNavigationMap.SetColumnManually(0);
        this.KeyboardNavigationMap.SetRowManually(0);
    }

    /// <summary>
    /// Each button is 240 wide and 40 high, while the dropdown is 240 by 26. Those heights feed the
    /// stacking in SubclassPreRender.
    /// </summary>
    protected override void SubclassInit()
    {
        int buttonLength = 240;
        int buttonHeight = 40;

        // OuterMenu
        for ( int i = 0; i < MenuDisplayControls.Length; i++ )
            MenuDisplayControls[i] = new List<AbstractZenmevelControl>( );
        // All three lists must exist before anything is added.
        MenuDisplayControls[(int)EscapeMenuDisplay.OuterMenu].Add( this.controlModeDropdown = this.AddSingleSelect<ControlMode>( buttonLength, 26, ControlModeExtensionMethods.AllControlModes, delegate(ControlMode NewSelection )
        {
            // Settings are written to disk only when the choice actually changes, so picking the
            // current mode again does nothing.
            if ( Game.Instance.GameSettings.CurrentControlMode != NewSelection )
            {
                Game.Instance.GameSettings.CurrentControlMode = NewSelection;
                Game.Instance.GameSettings.SaveToDisk( );
            }
        }, delegate(ControlMode Item )
        {
            return Item.GetDisplayName();
        } ) );
        this.controlModeDropdown.SetItemMouseoverDelegate( delegate( ControlMode Item )
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( Item.GetDescription(), TooltipLinePriorityType.DropdownItem );
        } );

        // Opening the reference screen hides this window and asks ReferenceMenu to open at its
        // Master section.
        MenuDisplayControls[(int)EscapeMenuDisplay.OuterMenu].Add(AddButton(buttonLength, buttonHeight,
            Language.Current.GetValue("EscapeMen_btnReference"), delegate() {
                Game.Instance.PlaySound("TabChange", SoundType.Interface);
                ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
                this.ShouldBeDrawnNextGUIFrame = false;
                ReferenceMenu.Instance.SetSectionDisplay(ReferenceMenu.ReferenceSection.Master);
            })); 
        MenuDisplayControls[(int)EscapeMenuDisplay.OuterMenu].Add( this.btnOpenInventoriesMenu = AddButton( buttonLength, buttonHeight, Language.Current.GetValue( "EscapeMen_btnInventoriesAndMaps" ), delegate
        {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            this.SetMenuDisplay( EscapeMenu.EscapeMenuDisplay.InventoriesAndMapsMenu );
        } ) );
        // Abandoning needs a controlled entity and is confirmed first. Without an entity the
        // button only plays a buzz sound. The entity is read again when the player confirms.
        MenuDisplayControls[(int)EscapeMenuDisplay.OuterMenu].Add( this.btnAbandonCharacter = AddButton( buttonLength, buttonHeight, Language.Current.GetValue( "EscapeMen_btnAbandonCharacter" ), delegate
        {
            if ( Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null )
            {
                ConfirmPopup.Instance.Show( Language.Current.GetValue( "ReallyAbandonCharacter" ), Language.Current.GetValue( "ConfirmAbandonCharacter" ), delegate
                {
                    this.ShouldBeDrawnNextGUIFrame = false;
                    Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.TryToUseAbility( Ability.Create( AbilityType.AbandonCharacter ), null );
                }, null );
            }
            else
                Game.Instance.PlaySound( "Buzz", SoundType.Interface );
        } ) );
        // This handler does not test for an entity itself. SubclassPreRender enables the button
        // only when an account and a controlled entity exist.
        MenuDisplayControls[(int)EscapeMenuDisplay.OuterMenu].Add( this.btnWarpToOrigin = AddButton( buttonLength, buttonHeight, Language.Current.GetValue( "EscapeMen_btnWarpToOrigin" ), delegate
        {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            this.ShouldBeDrawnNextGUIFrame = false;
            Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.TryToUseAbility( Ability.Create( AbilityType.WarpToOrigin ), null );
        } ) );
        MenuDisplayControls[(int)EscapeMenuDisplay.OuterMenu].Add(AddButton(buttonLength, buttonHeight,
            Language.Current.GetValue("MainMen_btnSetting"), delegate() {
                Game.Instance.PlaySound("TabChange", SoundType.Interface);
                this.ShouldBeDrawnNextGUIFrame = false;
                SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
            }));
        MenuDisplayControls[(int)EscapeMenuDisplay.OuterMenu].Add( AddButton( buttonLength, buttonHeight, Language.Current.GetValue( "EscapeMen_btnExit" ), delegate
        {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            this.SetMenuDisplay( EscapeMenu.EscapeMenuDisplay.ExitMenu );
        } ) );
        MenuDisplayControls[(int)EscapeMenuDisplay.OuterMenu].Add( AddButton( buttonLength, buttonHeight, Language.Current.GetValue( "EscapeMen_btnBackToGame" ), delegate
        {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            this.ShouldBeDrawnNextGUIFrame = false;
        } ) );

        // InventoriesAndMapsMenu
        MenuDisplayControls[(int)EscapeMenuDisplay.InventoriesAndMapsMenu].Add( AddButton( buttonLength, buttonHeight, string.Format( Language.Current.GetValue( "EscapeMen_btnInv_Usables" ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.OpenInventory_Usable2 ) ), delegate
        {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            this.ShouldBeDrawnNextGUIFrame = false;
            ChunkNonGUIHUD.IsDisplayingInventory = !ChunkNonGUIHUD.IsDisplayingInventory;
            ChunkNonGUIHUD.InventoryMode = InventoryMode.Usables;
        } ) );
        MenuDisplayControls[(int)EscapeMenuDisplay.InventoriesAndMapsMenu].Add( AddButton( buttonLength, buttonHeight, string.Format( Language.Current.GetValue( "EscapeMen_btnInv_Enchants" ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.OpenInventory_Enchants2 ) ), delegate
        {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            this.ShouldBeDrawnNextGUIFrame = false;
            ChunkNonGUIHUD.IsDisplayingInventory = !ChunkNonGUIHUD.IsDisplayingInventory;
            ChunkNonGUIHUD.InventoryMode = InventoryMode.Enchants;
        } ) );
        // The stockpile window toggles open or closed, and only when a controlled entity exists.
        // This menu closes in every case.
        MenuDisplayControls[(int)EscapeMenuDisplay.InventoriesAndMapsMenu].Add( AddButton( buttonLength, buttonHeight, string.Format( Language.Current.GetValue( "EscapeMen_btnInv_Commodities" ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.OpenInventory_Commodities ) ), delegate
        {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            this.ShouldBeDrawnNextGUIFrame = false;
            if ( Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null )
            {
                if ( SettlementStockpileWindow.Instance.ShouldBeDrawnNextGUIFrame )
                    SettlementStockpileWindow.Instance.Close( );
                else
                    SettlementStockpileWindow.Instance.Show( );
            }
        } ) );

        // ExitMenu
        MenuDisplayControls[(int)EscapeMenuDisplay.ExitMenu].Add( AddButton( buttonLength, buttonHeight, Language.Current.GetValue( "EscapeMen_System_Quit" ), delegate
            {
                Game.Instance.PlaySound( "TabChange", SoundType.Interface );
                HandleQuit( false );
            } ) );
        MenuDisplayControls[(int)EscapeMenuDisplay.ExitMenu].Add( AddButton( buttonLength, buttonHeight, Language.Current.GetValue( "EscapeMen_System_ExitToOS" ), delegate
        {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            HandleQuit( true );
        } ) );

        // Back buttons
        this.btnBackToOuter = AddButton( buttonLength, buttonHeight, Language.Current.GetValue( "EscapeMen_btnBackToEscapeMenu" ), delegate
        {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            this.SetMenuDisplay( EscapeMenu.EscapeMenuDisplay.OuterMenu );
        } );
        MenuDisplayControls[(int)EscapeMenuDisplay.InventoriesAndMapsMenu].Add(btnBackToOuter);
        MenuDisplayControls[(int)EscapeMenuDisplay.ExitMenu].Add(btnBackToOuter);

        // This hides the submenu lists from the start and builds the first navigation map.
        SetMenuDisplay( EscapeMenuDisplay.OuterMenu );
    }

    /// <summary>
    /// This closes the window on any frame where the show conditions stop holding, even if it is
    /// already open.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        if ( GetShouldNotShow() )
            this.ShouldBeDrawnNextGUIFrame = false;
    }

    /// <summary>
    /// Returns true on a multiplayer server, while RunStatus is GameStart, or while any multi-stage
    /// process runs. By De Morgan, !(A &amp;&amp; B) equals !A || !B. For example, a single-player
    /// game in play with no process running gives false, so the menu may show.
    /// </summary>
    private static bool GetShouldNotShow()
    {
        return !( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.RunStatus != RunStatus.GameStart )
                || Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None;
    }

    /// <summary>
    /// Every opening starts on the outer menu. In single player it also saves the world at once.
    /// </summary>
    protected override void SubclassPreShow()
    {
        if ( GetShouldNotShow() )
            return;

        SetMenuDisplay( EscapeMenuDisplay.OuterMenu );

        if ( Game.Instance.ProcessMode == ProcessMode.SinglePlayer )
        {
            World.Instance.SaveEverythingRightNow();
            // The saving notice appears at most once every 10 seconds. Because the timestamp
            // starts at construction, an opening within 10 seconds of that saves without the
            // notice.
            if ( ( DateTime.Now - lastSavedEverythingMessage ).TotalSeconds > 10f )
            {
                ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "EscapeMen_SavingMessage" ), ColorMath.LightGray );
                lastSavedEverythingMessage = DateTime.Now;
            }
        }
    }

    protected override bool SubclassPreRender()
    {
        if ( GetShouldNotShow() )
            return false;

        // This is true only on the outer menu with a controlled entity that is inside a chunk. It
        // drives the inventories and abandon buttons, and it is recomputed every frame.
        bool isInEscapeModeAndWantsMainMenu = Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null
            && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null && menuDisplay == EscapeMenuDisplay.OuterMenu;

        this.btnOpenInventoriesMenu.IsEnabled = this.btnOpenInventoriesMenu.IsVisible = isInEscapeModeAndWantsMainMenu;
        this.btnAbandonCharacter.IsEnabled = this.btnAbandonCharacter.IsVisible = isInEscapeModeAndWantsMainMenu;
        // On the outer menu, warp appears exactly when there is an entity with no current chunk.
        // This makes it the alternative to the inventory and abandon buttons.
        this.btnWarpToOrigin.IsEnabled = this.btnWarpToOrigin.IsVisible = ( !isInEscapeModeAndWantsMainMenu && menuDisplay == EscapeMenuDisplay.OuterMenu
            && Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null );

        // workingButtons is cleared and reused on each call and collects only the visible controls
        // of the current display.
        List<AbstractZenmevelControl> buttons = MenuDisplayControls[(int)menuDisplay];
        workingButtons.Clear();

        for ( int i = 0; i < buttons.Count; i++ )
        {
            if ( buttons[i].IsVisible )
                workingButtons.Add( buttons[i] );
        }

		// The last entry of each list is never hidden by this method: "back to game" on the outer
		// menu and the shared back button on the submenus. So workingButtons has at least one
		// element here.
		AbstractZenmevelControl lastVisibleButton = workingButtons[ workingButtons.Count - 1 ];

        // With 240-wide buttons, 60 minus 240 gives -180, which is clamped to 30, so the window's
        // X becomes 30.
        int spaceFromRight = 60;
        spaceFromRight -= Mathf.CeilToInt( lastVisibleButton.childBounds.width );
		if ( spaceFromRight < 30 )
			spaceFromRight = 30;

		float ButtonY = 0;

        // Controls stack at x 0 from y 0. For example, on the outer menu with an entity in a
        // chunk, the heights are 26+4 plus six times 40+4, giving 294. That total includes the
        // trailing 4.
        for (int i = 0; i < workingButtons.Count; i++ )
        {
            AbstractZenmevelControl ControlCurr = workingButtons[i];
            if ( !ControlCurr.IsVisible )
                continue;
            AlignButton( workingButtons[i], 0, ref ButtonY );
        }

		// The width is taken from the last visible control alone, and the height is the stacked
		// total.
		SetWidth( Mathf.CeilToInt( lastVisibleButton.childBounds.width ) );
        SetHeight( Mathf.CeilToInt( ButtonY ) );

		SetX( spaceFromRight );
        // The window is centred vertically using windowBoxBounds after the size has been set.
        SetY( Mathf.RoundToInt( ( Game.Instance.ActualHeight - windowBoxBounds.height ) / 2 ) );

        return base.SubclassPreRender();
    }

    /// <summary>
    /// Panels are drawn only when a controlled entity exists. They share one fade and draw layer.
    /// </summary>
    protected override void SubclassCustomRender( UnityRenderer R )
    {
        if ( GetShouldNotShow() )
            return;

        if ( Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null )
        {
            int statsTop = Mathf.RoundToInt( windowBoxBounds.yMax ) + ( WindowPaddingHorizontal + 16 );
            int statsBottom = Game.Instance.ActualHeight - statsTop;

            // The text buffers are rebuilt only when lastStatsBufferUpdated is at least 1000 ms
            // old. Because that field starts an hour in the past, the first check always passes.
            if ( ( DateTime.Now - lastStatsBufferUpdated ).TotalMilliseconds >= 1000 )
            {
                playerStatsDoubleBuffer.Clear();
                Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.WriteStatisticsToBuffer( playerStatsDoubleBuffer, GameEntity.StatisticsOutputMode.Normal, false );
                playerStats = playerStatsDoubleBuffer.GetStringAndResetForNextUpdate();

                continentStatsDoubleBuffer.Clear();
                // The continent is looked up even if the entity is not in a chunk. The entity's
                // CurrentChunk is passed on and may be null.
                Continent continent = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetContinentIAmOnEvenIfNotInChunk();
                if ( continent != null )
                    continent.WriteStatisticsToBuffer( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk, continentStatsDoubleBuffer );
                continentStats = continentStatsDoubleBuffer.GetStringAndResetForNextUpdate();

                continentPowerEffectsStatsDoubleBuffer.Clear();
                if ( continent != null )
                {
                    // Conditions with no remaining world seconds are skipped. The header is
                    // written once, before the first live condition, so with none the text stays
                    // empty and its panel is not drawn.
                    bool wroteAtLeastOne = false;
                    for ( int i = 0; i < continent.CurrentContinentWidePlayerConditions.Count; i++ )
                    {
                        ContinentWideOngoingConditionEntry condition = continent.CurrentContinentWidePlayerConditions[i];

                        if ( condition.GetRemainingWorldSeconds() <= 0f )
                            continue;

                        if ( !wroteAtLeastOne )
                        {
                            continentPowerEffectsStatsDoubleBuffer.Add( Language.Current.GetValue( "ContinentWideEffects" ) ).Add( '\n' );
                            wroteAtLeastOne = true;
                        }

                        // Each live condition adds its description followed by its remaining time
                        // in minutes, in parentheses.
                        OngoingConditionTypeData.Lookup[(int)condition.ConditionType].EnchantOnly_WriteDescriptionToBuffer( continentPowerEffectsStatsDoubleBuffer, null );
                        continentPowerEffectsStatsDoubleBuffer.Add( " (" );
                        continentPowerEffectsStatsDoubleBuffer.Add( Configuration.ToMinutesString( Mathf.RoundToInt( condition.GetRemainingWorldSeconds() ) ) );
                        continentPowerEffectsStatsDoubleBuffer.Add( ')' );
                    }
                }
                continentPowerEffectStats = continentPowerEffectsStatsDoubleBuffer.GetStringAndResetForNextUpdate();

                currentControlsString = MainMenu.GetCurrentControlsString();
            }

            ZenmevelSize playerStatsRenderedBounds = Game.Instance.renderer.MeasureSpriteText( playerStats, BitmapFontType.SommetBlackOutline, 13 );
            ZenmevelSize continentStatsRenderedBounds = Game.Instance.renderer.MeasureSpriteText( continentStats, BitmapFontType.SommetBlackOutline, 13 );
            ZenmevelSize continentPowerEffectStatsRenderedBounds = Game.Instance.renderer.MeasureSpriteText( continentPowerEffectStats, BitmapFontType.SommetBlackOutline, 13 );
            ZenmevelSize currentControlsStringRenderedBounds = Game.Instance.renderer.MeasureSpriteText( currentControlsString, BitmapFontType.SommetBlackOutline, 11 );

            // The panels start 40 units right of the window's right edge and level with its top.
            int statsXPseudoRight = Mathf.RoundToInt( windowBoxBounds.xMax + 40 );
            int statsYStart = Mathf.RoundToInt( windowBoxBounds.yMin );

            // This height is three blocks plus two 20-unit gaps. If the bottom would pass
            // ActualHeight minus 20, the start moves up, but never above 20. For example, at
            // height 720 with a start of 213 and a total of 600, the start becomes 100. With a
            // total of 750 it would be -50, which is clamped to 20.
            int totalHeightFromPlayerStatsTopToControlHotkeysBottom = playerStatsRenderedBounds.Height + 20 + continentStatsRenderedBounds.Height + 20 + continentPowerEffectStatsRenderedBounds.Height;
			if ( statsYStart + totalHeightFromPlayerStatsTopToControlHotkeysBottom > Game.Instance.ActualHeight - 20 )
			{
				statsYStart = Game.Instance.ActualHeight - 20 - totalHeightFromPlayerStatsTopToControlHotkeysBottom;
				if ( statsYStart < 20 )
					statsYStart = 20;
			}

			// All drawing below, including the portrait and hotkeys, depends on the player stats
			// being non-empty.
			if ( playerStats.Length > 0 )
            {
                // widestX tracks the rightmost edge (x plus width) of the drawn text blocks. The
                // hotkey panel uses it to avoid overlapping them.
                int widestX = 0;
                Game.Instance.renderer.Draw9PartSprite( Game.defPanelTextWhite, statsXPseudoRight, statsYStart,
                    playerStatsRenderedBounds.Width, playerStatsRenderedBounds.Height, true, DrawIn.ScreenUnits,
                    NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White ), DrawLayer.GUI_MainWindow_PopupUnderlays );
                Game.Instance.renderer.DrawSpriteText( playerStats, statsXPseudoRight, statsYStart, 13,
                    NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White ), BitmapFontType.SommetBlackOutline,
                    SpriteText.Alignment_Type.Right, DrawIn.ScreenUnits, DrawLayer.GUI_MainWindow_PopupUnderlays );
                if ( widestX < statsXPseudoRight + playerStatsRenderedBounds.Width )
                    widestX = statsXPseudoRight + playerStatsRenderedBounds.Width;

                int continentStatsYStart = statsYStart + playerStatsRenderedBounds.Height + 20;
                if ( continentStats.Length > 0 )
                {
                    Game.Instance.renderer.Draw9PartSprite( Game.defPanelTextWhite, statsXPseudoRight, continentStatsYStart,
                        continentStatsRenderedBounds.Width, continentStatsRenderedBounds.Height, true, DrawIn.ScreenUnits,
                        NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White ), DrawLayer.GUI_MainWindow_PopupUnderlays );
                    Game.Instance.renderer.DrawSpriteText( continentStats, statsXPseudoRight, continentStatsYStart, 13,
                        NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White ), BitmapFontType.SommetBlackOutline,
                        SpriteText.Alignment_Type.Right, DrawIn.ScreenUnits, DrawLayer.GUI_MainWindow_PopupUnderlays );
                    if ( widestX < statsXPseudoRight + continentStatsRenderedBounds.Width )
                        widestX = statsXPseudoRight + continentStatsRenderedBounds.Width;
                }

                // Both 20-unit gaps and the continent block's measured height are added whether or
                // not that block was drawn.
                int continentPowerStatsYStart = statsYStart + playerStatsRenderedBounds.Height + 20 + continentStatsRenderedBounds.Height + 20;
                if ( continentPowerEffectStats.Length > 0 )
                {
                    Game.Instance.renderer.Draw9PartSprite( Game.defPanelTextWhite, statsXPseudoRight, continentPowerStatsYStart,
                        continentPowerEffectStatsRenderedBounds.Width, continentPowerEffectStatsRenderedBounds.Height, true, DrawIn.ScreenUnits,
                        NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White ), DrawLayer.GUI_MainWindow_PopupUnderlays );
                    Game.Instance.renderer.DrawSpriteText( continentPowerEffectStats, statsXPseudoRight, continentPowerStatsYStart, 13,
                        NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White ), BitmapFontType.SommetBlackOutline,
                        SpriteText.Alignment_Type.Right, DrawIn.ScreenUnits, DrawLayer.GUI_MainWindow_PopupUnderlays );
                    if ( widestX < statsXPseudoRight + continentPowerEffectStatsRenderedBounds.Width )
                        widestX = statsXPseudoRight + continentPowerEffectStatsRenderedBounds.Width;
                }

                if ( Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null
                    && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.TypeData.ActorSubData != null
                    && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CharacterInstanceSubData != null
                    && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData != null )
                {
                    GameEntity Ent = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
                    GameEntityTypeData data = Ent.TypeData;
                    // When TypeAsUntransformedCharacter is set and differs from the current type,
                    // that type's data supplies the portrait instead.
                    if ( Ent.CharacterInstanceSubData.TypeAsUntransformedCharacter != GameEntityType.None
                        && Ent.CharacterInstanceSubData.TypeAsUntransformedCharacter != data.Type )
                        data = GameEntityTypeData.Lookup[(int)Ent.CharacterInstanceSubData.TypeAsUntransformedCharacter];
                    GameImage img = data.ActorSubData.GetPortraitImage( Ent.CharacterInstanceSubData.PortraitIndex );
                    if ( img != null )
                    {
                        // The portrait goes 10 units right of the player stats block. It does not
                        // update widestX.
                        statsXPseudoRight += playerStatsRenderedBounds.Width + 10;

                        R.Draw9PartSprite( Game.defPanelTextWhiteExtendsLeft, statsXPseudoRight, statsYStart,
                            img.SpriteWidth, img.SpriteHeight, true, DrawIn.ScreenUnits,
                            NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White ), DrawLayer.GUI_MainWindow_PopupUnderlays );

                        R.DrawImage( img, statsXPseudoRight, statsYStart,
                            NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White ), ShaderType.NormalImmuneToDiffuseOffsets, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer.GUI_MainWindow_PopupUnderlays );
                    }
                }

                if ( currentControlsString.Length > 0 )
                {
                    // The hotkeys are placed 10 units in from the screen's right and bottom edges.
                    // They are skipped entirely when their start would not clear widestX.
                    int hotkeysXPseudoRight = Game.Instance.ActualWidth - 10 - currentControlsStringRenderedBounds.Width;
                    int hotkeysYPseudoBottom = Game.Instance.ActualHeight - 10 - currentControlsStringRenderedBounds.Height;

                    if ( hotkeysXPseudoRight > widestX )
                    {
                        Game.Instance.renderer.Draw9PartSprite( Game.defPanelTextWhite, hotkeysXPseudoRight, hotkeysYPseudoBottom,
                            currentControlsStringRenderedBounds.Width, currentControlsStringRenderedBounds.Height, true, DrawIn.ScreenUnits,
                            NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White ), DrawLayer.GUI_MainWindow_PopupUnderlays );
                        Game.Instance.renderer.DrawSpriteText( currentControlsString, hotkeysXPseudoRight, hotkeysYPseudoBottom, 11,
                            NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White ), BitmapFontType.SommetBlackOutline,
                            SpriteText.Alignment_Type.Right, DrawIn.ScreenUnits, DrawLayer.GUI_MainWindow_PopupUnderlays );
                    }
                }

            }
        }
    }

    public const int WindowPaddingHorizontal = 24;

    /// <summary>
    /// Places the control at the given position and advances y by its height plus 4 only if it is
    /// visible. Hidden controls are moved but take no space.
    /// </summary>
    private static void AlignButton( AbstractZenmevelControl ButtonToBeAligned, float ButtonX, ref float ButtonY )
    {
        ButtonToBeAligned.childBounds.x = ButtonX;
        ButtonToBeAligned.childBounds.y = ButtonY;
        if ( ButtonToBeAligned.IsVisible )
            ButtonY += ButtonToBeAligned.childBounds.height + 4; // BUTTON_SECTION_SPACING
    }

    /// <summary>
    /// Shared by the quit and exit-to-OS buttons. ExitToOS selects the confirmation texts and which
    /// quit ability is queued.
    /// </summary>
    private static void HandleQuit( bool ExitToOS )
    {
        bool extO = ExitToOS;

        // The save and the release of the filesystem lock happen before the popup is shown, so
        // they run even if the player declines.
        if ( Game.Instance.ProcessMode == ProcessMode.SinglePlayer )
        {
            World.Instance.SaveEverythingRightNow();
            World.Instance.ReleaseFilesystemLock();
        }

        ConfirmPopup.Instance.Show( Language.Current.GetValue( extO ? "ReallyExit" : "ReallyQuit" ),
            Language.Current.GetValue( extO ? "ConfirmExit" : "ConfirmQuit" ),
            delegate()
            {
                // On confirm, the network client and server are shut down. Queued uses are then
                // cancelled before the quit ability is queued, so it is not left behind earlier
                // uses.
                NetworkClientWrapper.Instance.ShutDown( false );
                NetworkServerWrapper.Instance.ShutDown( false );
                QueuedAbilityUse NewMovement = QueuedAbilityUse.Create( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create( extO ? AbilityType.QuitGameAndExitToOS : AbilityType.QuitGame ) );
                Game.Instance.CancelAllQueuedAbilityUses();
                Game.Instance.QueueAbilityUse( NewMovement );
            },
            null, Language.Current.GetValue( extO ? "ReallyExitYes" : "ReallyQuitYes" ), Language.Current.GetValue( "ReallyQuitNo" ) );
    }

    /// <summary>
    /// This is the currently shown display. SubclassPreRender, GetKeyboardNavigationMap and the
    /// warp and abandon visibility all read it.
    /// </summary>
    private EscapeMenu.EscapeMenuDisplay menuDisplay = EscapeMenu.EscapeMenuDisplay.OuterMenu;

    // ButtonNav display = primary (outer) menu
    private ZenmevelButton btnBackToOuter = null;
    private ZenmevelButton btnOpenInventoriesMenu = null;
    private ZenmevelButton btnAbandonCharacter = null;
    private ZenmevelButton btnWarpToOrigin = null;
    private ZenmevelSingleSelectDropdown<ControlMode> controlModeDropdown = null;

    /// <summary>
    /// Indexed by casting EscapeMenuDisplay to int, with one list per display. The entries are null
    /// until SubclassInit creates them.
    /// </summary>
    private List<AbstractZenmevelControl>[] MenuDisplayControls = new List<AbstractZenmevelControl>[(int)EscapeMenuDisplay.Length];

    private DateTime lastSavedEverythingMessage = DateTime.Now;

    #region buttons and spaghetti zenmevel stuff
    /// <summary>
    /// Each ZenmevelButton in the current list becomes row i in column 0. Rows keep their list
    /// indices even when non-button entries are skipped. Visibility is not checked here.
    /// </summary>
    private WindowKeyNavigationMap GetKeyboardNavigationMap()
    {
        WindowKeyNavigationMap result;
        result = WindowKeyNavigationMap.Create();

        #region --- populate ButtonNav for current display
        List<AbstractZenmevelControl> MenuDisplayful = MenuDisplayControls[(int)this.menuDisplay];
        int i;
        for ( i = 0; i < MenuDisplayful.Count; i++ )
        {
            if ( MenuDisplayful[i] is ZenmevelButton )
                result.AddControl( MenuDisplayful[i], 0, i, 1, 1, false );
        }
        #endregion

        return result;
    }
    /// <summary>
    /// A reused scratch list, so the per-frame layout does not allocate a new list.
    /// </summary>
    readonly List<AbstractZenmevelControl> workingButtons = new List<AbstractZenmevelControl>();

    /// <summary>
    /// Only Menu_Cancel is handled. On a submenu the back button is visible and becomes the control
    /// last receiving a confirm press. On the outer menu it is hidden, so cancel closes the window.
    /// Before SubclassInit creates the button, the key is not consumed.
    /// </summary>
    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        KeyBind keyBind = Bind;
        if ( keyBind != KeyBind.Menu_Cancel )
        {
            return false;
        }

        if ( btnBackToOuter != null ) {
            if ( btnBackToOuter.IsEnabled && btnBackToOuter.IsVisible ) {
                ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = btnBackToOuter;
            } else
                this.ShouldBeDrawnNextGUIFrame = false;

            return true;
        }

        return false; // fallthrough false
    }
    #endregion

    /// <summary>
    /// Returns null when there is no local account or no controlled entity. Otherwise it returns
    /// that entity's mission.
    /// </summary>
    public Mission GetLocalMission()
    {
        if ( Game.Instance.LocalPlayerAccount == null )
            return null;
        if ( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == null )
            return null;
        
        return Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetActualMissionIAmIn();
    }

    /// <summary>
    /// These hold the last rebuilt panel texts. Empty text suppresses its panel. The strings stay
    /// null until the first rebuild in SubclassCustomRender.
    /// </summary>
    private string playerStats;
    private string continentStats;
    private string continentPowerEffectStats;
    /// <summary>
    /// Each panel has its own buffer. They are cleared before writing, and
    /// GetStringAndResetForNextUpdate takes the text out.
    /// </summary>
    private ZenmevelCharacterDoubleBuffer playerStatsDoubleBuffer = new ZenmevelCharacterDoubleBuffer();
    private ZenmevelCharacterDoubleBuffer continentStatsDoubleBuffer = new ZenmevelCharacterDoubleBuffer();
    private ZenmevelCharacterDoubleBuffer continentPowerEffectsStatsDoubleBuffer = new ZenmevelCharacterDoubleBuffer();
    private string currentControlsString = "";
    /// <summary>
    /// Starting one hour back makes the first age test in SubclassCustomRender pass at once.
    /// </summary>
    private DateTime lastStatsBufferUpdated = DateTime.Now.AddHours( -1d );
    /// <summary>
    /// Requests drawing only when GetShouldNotShow allows it. Otherwise the call is ignored.
    /// </summary>
    public void Show()
    {
        if ( GetShouldNotShow() )
            return;

        this.ShouldBeDrawnNextGUIFrame = true;
    }
}
