/*
 * Drives the settings screens as a player would and checks the results both in memory and through
 * GameSettings.LoadFromDisk. The tests cover control mode, storm clouds, music volume, a key
 * binding, the username and a licence key. Field reads private controls by reflection when the
 * windows offer no other handle. Each test saves the values it changes and writes them back in its
 * finally block. BackToMainMenu hides every window these tests can open, so the next test starts
 * at the main menu.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection( "Game" )]
public class SettingsTests
{
    /// <summary>
    /// Reads an instance field of any visibility by name. A wrong name makes GetField return null
    /// and the call throw, and a wrong T makes the cast fail.
    /// </summary>
    private static T Field<T>( object Owner, string Name )
    {
        return (T)Owner.GetType().GetField( Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public ).GetValue( Owner );
    }

    /// <summary>
    /// Forces each window these tests may leave open to hide, then runs up to 60 frames until the
    /// main menu draws.
    /// </summary>
    private static void BackToMainMenu()
    {
        foreach ( AbstractZenmevelWindow window in new AbstractZenmevelWindow[] { Popup.Instance, ConfirmPopup.Instance, EditInputBindingWindow.Instance, InputBindingsMenu.Instance, LicenseKeysWindow.Instance, SettingsMenu.Instance, ChangeUsernamePopup.Instance } )
            window.ShouldBeDrawnNextGUIFrame = false;
        GameDriver.RunUntil( () => MainMenu.Instance.ShouldBeDrawnNextGUIFrame, 60 );
    }

    [Fact]
    public void SettingsChangedInTheMenuAreReadBackFromTheFileByTheLoader()
    {
        GameDriver.Start();
        GameSettings settings = Game.Instance.GameSettings;
        // The original values are kept so the finally block can restore and save them, even after
        // a failed assert.
        ControlMode controlMode = settings.CurrentControlMode;
        int musicVolume = settings.MusicVolume;
        bool disableStormClouds = settings.DisableStaticSkyStormClouds;
        try
        {
            GameDriver.Click( MainMenu.Instance, "MainMen_btnSetting" );
            Assert.True( SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame );

            ZenmevelSingleSelectDropdown<ControlMode> dropdown = SettingsMenu.Instance.controlModeDropdown;
            Rect dropdownBounds = GameDriver.DrawnBounds( dropdown );
            GameDriver.Click( dropdown );
            // The click lands below the opened dropdown, 1.5 item heights into its list, which is
            // the middle of the second item. With heightPerItem 20, that is 30 pixels in. The test
            // expects that item to be KeyboardAction.
            GameDriver.ClickAt( dropdownBounds.x + 20, dropdownBounds.yMax + 12 + Field<int>( dropdown, "heightPerItem" ) * 1.5f );
            Assert.Equal( ControlMode.KeyboardAction, dropdown.GetSelectedItem() );

            GameDriver.Click( SettingsMenu.Instance, "GraphicsSettings" );
            ZenmevelToggle stormCloudsToggle = Field<ZenmevelToggle>( SettingsMenu.Instance, "disableStaticSkyStormCloudsToggle" );
            GameDriver.Click( stormCloudsToggle );
            Assert.Equal( !disableStormClouds, stormCloudsToggle.GetIsOn() );

            GameDriver.Click( SettingsMenu.Instance, "AudioSettings" );
            Rect slider = Field<Rect>( Field<ZenmevelHorizontalSlider<int>>( SettingsMenu.Instance, "musicVolumeSlider" ), "lastAdjustedScreenBoundsSlider" );
            // The click lands a quarter of the slider's width from 6 pixels in from its left edge,
            // at mid height. The test expects this to set music volume 25.
            GameDriver.ClickAt( slider.x + 6 + slider.width / 4, slider.y + slider.height / 2 );

            GameDriver.Click( SettingsMenu.Instance, "Save" );
            Assert.True( GameDriver.RunUntil( () => MainMenu.Instance.ShouldBeDrawnNextGUIFrame, 60 ) );
            Assert.Equal( 25, settings.MusicVolume );

            // The first load reads settings.dat, which is then deleted. The second load must get
            // the same values from settings.bak, which is deleted in turn. The finally block's
            // SaveToDisk writes the settings out again.
            foreach ( string file in new[] { "settings.dat", "settings.bak" } )
            {
                GameSettings loaded = GameSettings.LoadFromDisk();
                Assert.Equal( ControlMode.KeyboardAction, loaded.CurrentControlMode );
                Assert.Equal( !disableStormClouds, loaded.DisableStaticSkyStormClouds );
                Assert.Equal( 25, loaded.MusicVolume );
                // With the .dat file gone, the loader falls back to the .bak file.
                File.Delete( Path.Combine( GameDriver.AppDataFolder, file ) );
            }
        }
        finally
        {
            BackToMainMenu();
            settings.CurrentControlMode = controlMode;
            settings.MusicVolume = musicVolume;
            settings.DisableStaticSkyStormClouds = disableStormClouds;
            settings.SaveToDisk();
        }
    }

    [Fact]
    public void AReboundKeyIsSavedAndTheMainMenuThenObeysIt()
    {
        GameDriver.Start();
        // The binding object itself is kept, so the edit window must work on this same instance,
        // and the finally block can put DownArrow back.
        InputBindings.InputKeyBinding binding = Game.Instance.GameSettings.Bindings.Bindings[KeyBind.Menu_CursorDown];
        try
        {
            GameDriver.Click( MainMenu.Instance, "MainMen_btnSetting" );
            GameDriver.Click( SettingsMenu.Instance, "ViewControls" );
            GameDriver.Click( InputBindingsMenu.Instance, "InputBindingsWindowTab_Name_InCharacterMenuBindings" );
            string bindingName = KeyBindData.GetDataForBind( KeyBind.Menu_CursorDown ).Name;
            ZenmevelLabel nameLabel = GameDriver.Controls( InputBindingsMenu.Instance ).OfType<ZenmevelLabel>().First( label => label.IsVisible && label.GetText() == bindingName );
            // The Edit button is picked as the one on the same row as the binding's name label,
            // found by equal drawn Y.
            GameDriver.Click( GameDriver.Controls( InputBindingsMenu.Instance ).OfType<ZenmevelButton>().First( button => button.IsVisible
                && button.GetText() == Language.Current.GetValue( "EditInputBinding" ) && GameDriver.DrawnBounds( button ).y == GameDriver.DrawnBounds( nameLabel ).y ) );
            Assert.Same( binding, EditInputBindingWindow.Instance.bindingToEdit );

            // The button showing DownArrow selects that key slot, and the next key pressed, J,
            // replaces it.
            GameDriver.Click( GameDriver.FindButton( EditInputBindingWindow.Instance, InputBindings.GetKeyCodeText( KeyCode.DownArrow ) ) );
            GameDriver.PressKey( KeyCode.J );
            Assert.Equal( KeyCode.J, binding.KeyboardKey1 );
            GameDriver.Click( EditInputBindingWindow.Instance, "Save" );
            GameDriver.Click( InputBindingsMenu.Instance, "Back" );
            // Cancel closes the settings menu, but the binding saved in its own window must still
            // reach the file.
            GameDriver.Click( SettingsMenu.Instance, "Cancel" );
            Assert.True( GameDriver.RunUntil( () => MainMenu.Instance.ShouldBeDrawnNextGUIFrame, 60 ) );

            Assert.Equal( KeyCode.J, GameSettings.LoadFromDisk().Bindings.Bindings[KeyBind.Menu_CursorDown].KeyboardKey1 );

            AbstractZenmevelControl before = MainMenu.Instance.KeyboardNavigationMap.GetCurrentControl();
            // DownArrow must no longer move the menu's keyboard selection, and J must move it.
            GameDriver.PressKey( KeyCode.DownArrow );
            Assert.Same( before, MainMenu.Instance.KeyboardNavigationMap.GetCurrentControl() );
            GameDriver.PressKey( KeyCode.J );
            Assert.NotSame( before, MainMenu.Instance.KeyboardNavigationMap.GetCurrentControl() );
        }
        finally
        {
            BackToMainMenu();
            binding.KeyboardKey1 = KeyCode.DownArrow;
            Game.Instance.GameSettings.SaveToDisk();
        }
    }

    [Fact]
    public void ANameChangedInTheUsernamePopupIsKeptAndAnEmptyOneRefused()
    {
        GameDriver.Start();
        GameSettings settings = Game.Instance.GameSettings;
        string username = settings.UsernameCurrentlyInUse;
        string lastWorldFolder = settings.LastWorldFolder;
        try
        {
            GameDriver.CreateWorld( "Names" );
            GameDriver.ReturnToMainMenu();
            // Returning from the world may leave a submenu showing, so Back is clicked if the
            // settings button is missing.
            if ( GameDriver.FindButton( MainMenu.Instance, Language.Current.GetValue( "MainMen_btnSetting" ) ) == null )
                GameDriver.Click( MainMenu.Instance, "MainMen_btnBackToMainMenu" );
            GameDriver.Click( MainMenu.Instance, "MainMen_btnSetting" );
            GameDriver.Click( SettingsMenu.Instance, "NetworkingSettings" );
            ZenmevelTextbox settingsTextbox = Field<ZenmevelTextbox>( SettingsMenu.Instance, "usernameTextbox" );
            GameDriver.Click( settingsTextbox );
            // Backspace is pressed once per character to empty the text box before typing.
            for ( int i = settingsTextbox.GetText().Length; i > 0; i-- )
                GameDriver.PressKey( KeyCode.Backspace );
            GameDriver.TypeText( "Other" );
            GameDriver.Click( SettingsMenu.Instance, "Save" );
            Assert.Equal( "Other", GameSettings.LoadFromDisk().UsernameCurrentlyInUse );

            // The world has no account named Other, so loading it asks for a name.
            GameDriver.OpenSinglePlayerMenu();
            GameDriver.Click( MainMenu.Instance, "MainMen_btnLoadWorld" );
            GameDriver.Click( GameDriver.FindWorldButton( "Names" ) );
            // The backup offer is declined before loading.
            GameDriver.Click( ConfirmPopup.Instance, "BackUpWorldNo" );
            Assert.True( GameDriver.RunUntil( () => ChangeUsernamePopup.Instance.ShouldBeDrawnNextGUIFrame, 60 ) );
            ZenmevelTextbox popupTextbox = GameDriver.Controls( ChangeUsernamePopup.Instance ).OfType<ZenmevelTextbox>().First();
            for ( int i = popupTextbox.GetText().Length; i > 0; i-- )
                GameDriver.PressKey( KeyCode.Backspace );
            // An empty name must be refused: the popup stays open and the username in use stays
            // Other.
            GameDriver.Click( ChangeUsernamePopup.Instance, "ChangeUsernamePopup_CreateNew" );
            Assert.True( ChangeUsernamePopup.Instance.ShouldBeDrawnNextGUIFrame );
            Assert.Equal( "Other", settings.UsernameCurrentlyInUse );

            GameDriver.TypeText( "Zed" );
            GameDriver.Click( ChangeUsernamePopup.Instance, "ChangeUsernamePopup_CreateNew" );
            Assert.True( GameDriver.RunUntil( () => PickNewCharacterMenu.Instance.ShouldBeDrawnNextGUIFrame, 600 ) );
            GameDriver.RunFrames( 30 );
            // The third button of the character choice is clicked, after 30 frames have let the
            // menu draw.
            GameDriver.Click( Field<ZenmevelButton[]>( PickNewCharacterMenu.Instance, "buttons" )[2] );
            Assert.True( GameDriver.RunUntil( GameDriver.IsInChunk, 6000 ) );
            Assert.Equal( "Zed", Game.Instance.LocalPlayerAccount.Username );
            // Quitting saves the world and, with it, the settings.
            GameDriver.ReturnToMainMenu();
            Assert.Equal( "Zed", GameSettings.LoadFromDisk().UsernameCurrentlyInUse );
        }
        finally
        {
            // A test that failed inside the world leaves it first, so BackToMainMenu can find the
            // main menu.
            if ( Game.Instance.RunStatus != RunStatus.GameStart )
                GameDriver.ReturnToMainMenu();
            BackToMainMenu();
            settings.UsernameCurrentlyInUse = username;
            settings.LastWorldFolder = lastWorldFolder;
            settings.SaveToDisk();
        }
    }

    [Fact]
    public void ALicenceKeyIsRefusedAndTheGameStaysTheTrial()
    {
        GameDriver.Start();
        try
        {
            GameDriver.Click( MainMenu.Instance, "MainMen_btnSetting" );
            GameDriver.Click( SettingsMenu.Instance, "LicenseKeysAndExpansions" );
            Assert.True( LicenseKeysWindow.Instance.ShouldBeDrawnNextGUIFrame );
            GameDriver.Click( GameDriver.Controls( LicenseKeysWindow.Instance ).OfType<ZenmevelTextbox>().First() );
            GameDriver.TypeText( "ABCD-1234-EFGH-5678" );
            GameDriver.Click( LicenseKeysWindow.Instance, "Save" );

            // The key must be refused with the invalid-key popup. The game must stay in trial mode
            // with customer id -1, and no key may be saved to disk.
            Assert.True( Popup.Instance.ShouldBeDrawnNextGUIFrame );
            Assert.Contains( Language.Current.GetValue( "InvalidKeyT" ), GameDriver.Controls( Popup.Instance ).OfType<ZenmevelLabel>().First().GetText() );
            Assert.True( Game.Instance.IsTrialModeEffective );
            Assert.Equal( -1, Game.Instance.LocalCustomerID );
            Assert.Equal( "", GameSettings.LoadFromDisk().LicenseKey );

            GameDriver.Click( Popup.Instance, "OK" );
            Assert.True( LicenseKeysWindow.Instance.ShouldBeDrawnNextGUIFrame );
            // Closing the popup returns to the licence window, and ContinueTrial goes back to the
            // main menu still in trial mode.
            GameDriver.Click( LicenseKeysWindow.Instance, "ContinueTrial" );
            Assert.True( GameDriver.RunUntil( () => MainMenu.Instance.ShouldBeDrawnNextGUIFrame, 60 ) );
            Assert.True( Game.Instance.IsTrialModeEffective );
        }
        finally
        {
            BackToMainMenu();
        }
    }
}
