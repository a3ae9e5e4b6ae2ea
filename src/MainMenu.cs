/*
 * Runs the title-screen menu. The menu is a column of buttons split across seven displays, with a
 * scrolling story-and-credits column beside it and a panel showing the current control bindings.
 * SubclassInit builds every button once and files each into per-display lists. SetMenuDisplay then
 * switches which list is visible, rescans the Worlds folder for the four world-list displays, and
 * calls SetLoadMenuPage to fill ten-slot pages. Each frame, PerformPreGUILogic decides whether the
 * menu shows, SubclassPreRender stacks the visible buttons and places the window, and
 * SubclassCustomRender draws the logo, the controls panel and the scrolling text. A new world
 * starts through StartGameButton_HandleClick; loading runs LoadOrBackupGame, then LoadGameInner,
 * then the static DoActualStartWorld methods that bind a player account and queue the spawn.
 */
using UnityEngine;
using Lidgren.Network;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System;

/// <summary>
/// Only one instance exists, held in the static field below, and every button and list belongs to
/// it. Buttons are created once in SubclassInit and afterwards only have their visibility and text
/// changed.
/// </summary>
public class MainMenu : AbstractZenmevelWindow
{
    /// <summary>
    /// Created during static initialization through the private constructor, so the window flags
    /// set there are already in place before SubclassInit runs.
    /// </summary>
    public static MainMenu Instance = new MainMenu();

    public const int WindowPaddingHorizontal = 24;
    /// <summary>
    /// Left edge, in screen pixels, of the story column. SubclassPreRender rewrites it every frame
    /// from the window's right edge plus textAreaSpacing. SubclassCustomRender then reads it to
    /// centre each story line.
    /// </summary>
    public static int TextScrollOffset = 0;
    /// <summary>
    /// Width in pixels of the story column. It is used both to centre the button window in the
    /// space left of the column and to centre each line inside the column.
    /// </summary>
    public const int TextScrollWidth = 500;
    /// <summary>
    /// Sets the length of the four slot-button arrays and the page arithmetic in SetLoadMenuPage.
    /// With 10, a page covers the world indices page*10 up to page*10+9.
    /// </summary>
    private const int ItemsPerLoadMenuPage = 10;
    /// <summary>
    /// Chosen in SubclassPreRender. It is true when fewer than 200 pixels remain to the right of
    /// the story column. SubclassCustomRender then draws the controls panel at the lower left
    /// instead of the lower right.
    /// </summary>
    private bool currentControlsDrawOnLeft = false;
    #region main menu enums etc.
    //our current menu display
    private MainMenuDisplay menuDisplay = MainMenuDisplay.OuterMenu;
    /// <summary>
    /// Each value indexes MenuDisplayButtons. Length must stay last and equal to the number of real
    /// displays, because it sizes that array and bounds the loops over it.
    /// </summary>
    public enum MainMenuDisplay
    {
        OuterMenu = 0,
        SinglePlayerMenu = 1,
        LoadWorldMenu = 2,
        DeleteWorldMenu = 3,
        BackupWorldMenu = 4,
        MultiplayerMenu = 5,
        LaunchMultiplayerWorldMenu = 6,
        Length = 7
    }

    //tracking for our load menu
    private int loadMenuPage = 0;
    /// <summary>
    /// Folder names found under Worlds/. SetMenuDisplay rebuilds this list each time one of the
    /// four list displays opens, and the load, delete, backup and launch pages all read from it.
    /// </summary>
    private List<string> loadMenuWorldFiles = new List<string>();

    //buttons in play
    ZenmevelButton btnUpdates = null;
    ZenmevelButton btnQuickLoad = null;
    ZenmevelButton btnLoadWorldMenuPageBack = null, btnLoadWorldMenuPageForward = null;
    /// <summary>
    /// One button per page slot. SetLoadMenuPage writes the world name into each button's text, and
    /// the click handler reads it back from there, so the text is the only link between a slot and
    /// its world.
    /// </summary>
    ZenmevelButton[] btnLoadWorldOnlyMenuItems = new ZenmevelButton[ItemsPerLoadMenuPage];
    ZenmevelButton[] btnDeleteWorldOnlyMenuItems = new ZenmevelButton[ItemsPerLoadMenuPage];
    ZenmevelButton[] btnBackupWorldOnlyMenuItems = new ZenmevelButton[ItemsPerLoadMenuPage];
    ZenmevelButton[] btnLaunchMultiplayerWorldOnlyMenuItems = new ZenmevelButton[ItemsPerLoadMenuPage];
    /// <summary>
    /// A single back button is added to every display list except the outer menu. Its handler picks
    /// the parent display from menuDisplay at click time.
    /// </summary>
    ZenmevelButton btnBackToOuter = null;
    ZenmevelButton btnCreateNewWorld = null;

    //keeping track of menu options for each state
    List<ZenmevelButton>[] MenuDisplayButtons = new List<ZenmevelButton>[(int)MainMenuDisplay.Length];
    #endregion
    #region story scrolling
    //how much we've scrolled
    private float storyScrollProgress = 0;
    //how many pixels per second we scroll
    const float storyScrollProgressStepPerSecond = 10.0f;
    #endregion
    #region layout and display tracking
    /// <summary>
    /// Reused every frame to collect the visible buttons of the current display, so layout does not
    /// allocate a new list per frame.
    /// </summary>
    private List<ZenmevelButton> workingButtons = new List<ZenmevelButton>();
    /// <summary>
    /// Gap in pixels between the button window and the story column. It is reset to
    /// WindowPaddingHorizontal at the start of each SubclassPreRender.
    /// </summary>
    public int textAreaSpacing = 0;
    /// <summary>
    /// The last controls text that was measured. It is compared each frame so the text is
    /// re-measured only when a binding or the control mode changes.
    /// </summary>
    private string currentControlsString = "";
    /// <summary>
    /// Starts at zero size. A zero width forces the first measurement in SubclassPreRender even if
    /// the text matches.
    /// </summary>
    private ZenmevelSize currentControlsSize = ZenmevelSize.ZeroZeroInstance;
    /// <summary>
    /// Caches the disk check for the quick-load button. The folder is only checked again when the
    /// saved last-world setting changes, so SubclassPreRender does not hit the file system every
    /// frame.
    /// </summary>
    private string lastWorldFolderChecked = "";
    private bool lastWorldFolderExisted = false;
    #endregion

    #region subclass overrides
    #region constructor
    /// <summary>
    /// Private, so the static Instance is the only window. It turns dragging off and keyboard
    /// navigation on before any button exists.
    /// </summary>
    private MainMenu()
    {
        this.AllowsDragging = false;
        this.IsWindowBackgroundDrawn = true;
        AllowsKeyboardNavigation = true;
    }
    #endregion

    protected override void SubclassReinitializeForNewGame()
    {
    }

    /// <summary>
    /// Switches the visible display. Every button is hidden, then the current display's list is
    /// shown, the world list is refreshed for the list displays, fullscreen is matched to settings,
    /// and the keyboard map is rebuilt for the new list.
    /// </summary>
    public void SetMenuDisplay(MainMenuDisplay MenuDisplay)
    {
        this.menuDisplay = MenuDisplay;
        // Restarts the window's fade-in, so each display change fades in again.
        this.FadeInAmount = 0;
        List<ZenmevelButton> CurrentMenu;
        //hide all
        for (int i = 0; i < MenuDisplayButtons.Length; i++)
        {
            // Back and paging buttons sit in several lists at once. That is why every list is
            // hidden first and only then is the current list shown. If lists were shown and hidden
            // in one pass, a later list could hide a shared button again.
            CurrentMenu = MenuDisplayButtons[i];
            //set all to not visible
            for (int j = 0; j < CurrentMenu.Count; j++)
                CurrentMenu[j].IsVisible = false;
        }
        //show current
        CurrentMenu = MenuDisplayButtons[(int)MenuDisplay];
        for (int i = 0; i < CurrentMenu.Count; i++)
        {
            CurrentMenu[i].IsVisible = true;
        }
        // This step must come after the show pass. That pass made all ten slot buttons and both
        // paging buttons visible, and SetLoadMenuPage trims them down to the worlds that actually
        // exist on the page.
        switch (MenuDisplay)
        {
            case MainMenuDisplay.LoadWorldMenu:
            case MainMenuDisplay.DeleteWorldMenu:
            case MainMenuDisplay.BackupWorldMenu:
            case MainMenuDisplay.LaunchMultiplayerWorldMenu:
                // Keeps only the last path segment of each folder and skips names starting with a
                // dot. Entries keep the order returned by Directory.GetDirectories.
                string[] directories = Directory.GetDirectories(Configuration.CurrentDirectory + "Worlds/");
                this.loadMenuWorldFiles.Clear();
                for (int i = 0; i < directories.Length; i++)
                {
                    string namePart = Path.GetFileName(directories[i]);
                    if (!namePart.StartsWith("."))
                        this.loadMenuWorldFiles.Add(namePart);
                }
                // Every entry into a list display starts on the first page, including the reload
                // after a delete.
                SetLoadMenuPage(0);
                break;
        }
		//make sure we're on the right fullscreen status
		if (UnityEngine.Screen.fullScreen != Game.Instance.GameSettings.IsFullscreen)
		{
			// Any mismatch with the saved setting, for example after the launch-server buttons
			// turn fullscreen off, is corrected the next time the display changes.
			UnityEngine.Screen.fullScreen = Game.Instance.GameSettings.IsFullscreen;
		}

        // Rows in the map follow positions in the current list, so the map must be rebuilt
        // whenever menuDisplay changes.
        SetKeyboardNavigationMap();
    }

    /// <summary>
    /// Replaces the navigation map with one built from the current display and sets the starting
    /// cursor to column 0.
    /// </summary>
    private void SetKeyboardNavigationMap()
    {
        KeyboardNavigationMap = GetKeyboardNavigationMap();

        KeyboardNavigationMap.SetColumnManually(0);

        switch (this.menuDisplay)
        {
            case MainMenuDisplay.OuterMenu:
                // Row 1 is the second button added to the outer list, the quick-load button. Row
                // 0, the updates button, is passed over as the starting point. Other displays
                // start on their first button.
                KeyboardNavigationMap.SetRowManually(1);
                break;
            default:
                KeyboardNavigationMap.SetRowManually(0);
                break;
        }
    }

    /// <summary>
    /// Clamps the requested page, sets the back and forward buttons, then shows and labels the slot
    /// buttons of the current list display. Example: 23 worlds gives 3 pages. A request for page 5
    /// clamps to 2, so back shows page 2 of 3, forward hides, and slots 0–2 show worlds 20–22.
    /// </summary>
    public void SetLoadMenuPage(int PageIndex)
    {
        loadMenuPage = PageIndex;
        if (loadMenuPage < 0) loadMenuPage = 0;
        // Rounds up so a partly filled last page counts. Example: 10 worlds give 1 page, 11 give
        // 2.
        int totalPages = Mathf.CeilToInt(loadMenuWorldFiles.Count / (float)ItemsPerLoadMenuPage);
        // With no worlds, totalPages is 0 and the page becomes -1. Both paging buttons then hide,
        // and the index clamp below brings the start back to 0, so no slot gets text.
        if (loadMenuPage >= totalPages) loadMenuPage = totalPages - 1;
        int previousPage = loadMenuPage - 1;
        int nextPage = loadMenuPage + 1;
        if (previousPage >= 0)
        {
            // The localized template receives the 1-based number of the target page and the page
            // total.
            btnLoadWorldMenuPageBack.SetText(string.Format(Language.Current.GetValue("MainMen_btnLoadWorldBack"), previousPage + 1, totalPages));
            btnLoadWorldMenuPageBack.IsVisible = true;
        }
        else
            btnLoadWorldMenuPageBack.IsVisible = false;
        if (nextPage < totalPages)
        {
            btnLoadWorldMenuPageForward.SetText(string.Format(Language.Current.GetValue("MainMen_btnLoadWorldForward"), nextPage + 1, totalPages));
            btnLoadWorldMenuPageForward.IsVisible = true;
        }
        else
            btnLoadWorldMenuPageForward.IsVisible = false;

        // Every slot in all four arrays is hidden first, because only the array that matches
        // menuDisplay is refilled below.
        for (int i = 0; i < btnLoadWorldOnlyMenuItems.Length; i++)
            btnLoadWorldOnlyMenuItems[i].IsVisible = false;
        for (int i = 0; i < btnDeleteWorldOnlyMenuItems.Length; i++)
            btnDeleteWorldOnlyMenuItems[i].IsVisible = false;
        for (int i = 0; i < btnBackupWorldOnlyMenuItems.Length; i++)
            btnBackupWorldOnlyMenuItems[i].IsVisible = false;
        for (int i = 0; i < btnLaunchMultiplayerWorldOnlyMenuItems.Length; i++)
            btnLaunchMultiplayerWorldOnlyMenuItems[i].IsVisible = false;
        // First world index on this page, e.g. page 2 starts at 20.
        int index = this.loadMenuPage * ItemsPerLoadMenuPage;
        // Guards the -1 page left by an empty world list.
        if (index < 0) index = 0;
        if (this.menuDisplay == MainMenuDisplay.LoadWorldMenu)
        {
            for (int i = 0; i < btnLoadWorldOnlyMenuItems.Length; i++)
            {
                if (index < this.loadMenuWorldFiles.Count)
                {
                    //visible
                    btnLoadWorldOnlyMenuItems[i].IsVisible = true;
                    //text
                    btnLoadWorldOnlyMenuItems[i].SetText(this.loadMenuWorldFiles[index]);
                }
                index += 1;
            }
        }
        else if (this.menuDisplay == MainMenuDisplay.BackupWorldMenu)
        {
            for (int i = 0; i < btnBackupWorldOnlyMenuItems.Length; i++)
            {
                if (index < this.loadMenuWorldFiles.Count)
                {
                    //visible
                    btnBackupWorldOnlyMenuItems[i].IsVisible = true;
                    //text
                    btnBackupWorldOnlyMenuItems[i].SetText(this.loadMenuWorldFiles[index]);
                }
                index += 1;
            }
        }
        else if (this.menuDisplay == MainMenuDisplay.LaunchMultiplayerWorldMenu)
        {
            for (int i = 0; i < btnLaunchMultiplayerWorldOnlyMenuItems.Length; i++)
            {
                if (index < this.loadMenuWorldFiles.Count)
                {
                    //visible
                    btnLaunchMultiplayerWorldOnlyMenuItems[i].IsVisible = true;
                    //text
                    btnLaunchMultiplayerWorldOnlyMenuItems[i].SetText(this.loadMenuWorldFiles[index]);
                }
                index += 1;
            }
        }
        else
        {
            // Fills the delete slots for any display not matched above. Slots past the end of the
            // list stay hidden, while index still advances.
            for (int i = 0; i < btnDeleteWorldOnlyMenuItems.Length; i++)
            {
                if (index < this.loadMenuWorldFiles.Count)
                {
                    //visible
                    btnDeleteWorldOnlyMenuItems[i].IsVisible = true;
                    //text
                    btnDeleteWorldOnlyMenuItems[i].SetText(this.loadMenuWorldFiles[index]);
                }
                index += 1;
            }
        }
    }

    /// <summary>
    /// Builds the whole button set once. Each button's position in its display list becomes its
    /// layout order and keyboard row. The paging and back buttons are then added to several lists,
    /// and the method finishes by opening the outer display.
    /// </summary>
    protected override void SubclassInit()
    {
        //initialize our button structure
        for (int i = 0; i < this.MenuDisplayButtons.Length; i++)
            this.MenuDisplayButtons[i] = new List<ZenmevelButton>();

        //initialize all of the buttons
        int buttonWidth = 240, buttonHeight = 40;

        ZenmevelButton temp;
        #region outer menu
        // Outer menu order: updates, quick load, single player, multiplayer, settings,
        // achievements, what's new, quit. SubclassPreRender turns the first two on or off each
        // frame.
        this.MenuDisplayButtons[(int)MainMenuDisplay.OuterMenu].Add(temp = this.btnUpdates = AddButton(buttonWidth, buttonHeight, Language.Current.GetValue("MainMen_btnUpdates"), delegate()
        {
            UpdaterLaunchWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        }));

        // Starts with no text. SubclassPreRender fills in the last world's folder name each frame
        // while it is visible.
        this.MenuDisplayButtons[(int)MainMenuDisplay.OuterMenu].Add(temp = this.btnQuickLoad = AddButton(buttonWidth, buttonHeight, "", delegate()
        {
            this.LoadOrBackupGame(Game.Instance.GameSettings.LastWorldFolder);
        }));

        this.MenuDisplayButtons[(int)MainMenuDisplay.OuterMenu].Add(AddButton(buttonWidth, buttonHeight, Language.Current.GetValue("MainMen_btnSinglePlayer"), delegate()
        {
            SetMenuDisplay(MainMenuDisplay.SinglePlayerMenu);
        }));
        this.MenuDisplayButtons[(int)MainMenuDisplay.OuterMenu].Add(AddButton(buttonWidth, buttonHeight, Language.Current.GetValue("MainMen_btnMultiPlayer"), delegate()
        {
            SetMenuDisplay(MainMenuDisplay.MultiplayerMenu);
        }));
        // Hides this window and shows the settings window. PerformPreGUILogic keeps the menu
        // hidden while that window is drawn.
        this.MenuDisplayButtons[(int)MainMenuDisplay.OuterMenu].Add(AddButton(buttonWidth, buttonHeight, Language.Current.GetValue("MainMen_btnSetting"), delegate()
        {
            this.ShouldBeDrawnNextGUIFrame = false;
            SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        }));
        this.MenuDisplayButtons[(int)MainMenuDisplay.OuterMenu].Add(AddButton(buttonWidth, buttonHeight, Language.Current.GetValue("MainMen_btnAchievements"), delegate()
        {
            AchievementsWindow.Instance.Show(AchievementsWindow.AchievementsWindowTab.Achievements);
        }));
        this.MenuDisplayButtons[(int)MainMenuDisplay.OuterMenu].Add(AddButton(buttonWidth, buttonHeight, Language.Current.GetValue("MainMen_btnWhatsNew"), delegate()
        {
            // UseShellExecute lets the operating system open the web address in its default
            // handler.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://gamesite.example/mediawiki/index.php?title=AVWW_-_Beta_Series_3_Release_Notes") { UseShellExecute = true });
        }));
        this.MenuDisplayButtons[(int)MainMenuDisplay.OuterMenu].Add(AddButton(buttonWidth, buttonHeight, Language.Current.GetValue("MainMen_btnQuit"), delegate()
        {
            Game.Instance.ForceClose();
        }));
        #endregion
        #region single player menu
        // Proposes a free default name, then opens the new-world popup. The callback starts the
        // game only when the chosen folder name is valid and not already taken.
        this.MenuDisplayButtons[(int)MainMenuDisplay.SinglePlayerMenu].Add(temp = this.btnCreateNewWorld = AddButton(buttonWidth, buttonHeight, Language.Current.GetValue("MainMen_btnCreateNewWorld"), delegate()
        {
            string defaultWorldName = Language.Current.GetValue("WorldNameAutonumberPrefix");
            string defaultPath = Configuration.CurrentDirectory + "Worlds/" + defaultWorldName;
            // Finds the first unused numbered name. Example: if folders "N" and "N 2" exist, the
            // name becomes "N 3". The search stops once i reaches 1000 even if that folder exists.
            if (System.IO.Directory.Exists(defaultPath))
            {
                defaultPath += " ";
                defaultWorldName += " ";
                int i = 2;
                while (System.IO.Directory.Exists(defaultPath + i) && i < 1000) i++;
                // Only the number is appended. The separating space was already added to both the
                // path and the name.
                defaultWorldName += i;//probably don't need to bother localizing this...
            }
            // Returns false for an invalid or already-used name, after showing a message in the
            // latter case. It returns true only after the username is saved and the new game has
            // started.
            StartNewWorldPopup.Instance.Show(defaultWorldName, delegate(string FolderName, string Username, GameStartType GameStartType, CombatDifficultyLevel CombatDifficulty, PlatformingDifficultyLevel PlatformingDifficulty)
            {
                if (!Configuration.ValidateFilename(FolderName)) return false;
                if (System.IO.Directory.Exists(Configuration.CurrentDirectory + "Worlds/" + FolderName))
                {
                    Game.Instance.ShowInternalPopup("", string.Format(Language.Current.GetValue("NewWorldNameAlreadyExists"), FolderName));
                    return false;
                }
                //remember for any other products/characters
                Game.Instance.GameSettings.UsernameCurrentlyInUse = Username;
                // The chosen username is written to disk before the game starts, so
                // StartGameButton_HandleClick creates the account under it.
                Game.Instance.GameSettings.SaveToDisk();
                StartGameButton_HandleClick(FolderName, GameStartType, CombatDifficulty, PlatformingDifficulty, false);
                return true;
            }, null);
        }));
        this.MenuDisplayButtons[(int)MainMenuDisplay.SinglePlayerMenu].Add(AddButton(buttonWidth, buttonHeight, Language.Current.GetValue("MainMen_btnLoadWorld"), delegate()
        {
            this.SetMenuDisplay(MainMenuDisplay.LoadWorldMenu);
        }));
        this.MenuDisplayButtons[(int)MainMenuDisplay.SinglePlayerMenu].Add(AddButton(buttonWidth, buttonHeight, Language.Current.GetValue("MainMen_btnBackupWorld"), delegate()
        {
            this.SetMenuDisplay(MainMenuDisplay.BackupWorldMenu);
        }));
        this.MenuDisplayButtons[(int)MainMenuDisplay.SinglePlayerMenu].Add(AddButton(buttonWidth, buttonHeight, Language.Current.GetValue("MainMen_btnDeleteWorld"), delegate()
        {
            this.SetMenuDisplay(MainMenuDisplay.DeleteWorldMenu);
        }));
        //if we have the test world enabled
        if (Game.Instance.IsDeveloperMode)
            this.MenuDisplayButtons[(int)MainMenuDisplay.SinglePlayerMenu].Add(AddButton(buttonWidth, buttonHeight, Language.Current.GetValue("MainMen_btnCreateTestWorld"), delegate()
            {
                // Local customer ID 1 gets the d5 combat and platforming levels, and every other
                // ID gets d3.
                CombatDifficultyLevel combatDifficultyLevel = CombatDifficultyLevel.d3_Adept;
                if (Game.Instance.LocalCustomerID == 1) combatDifficultyLevel = CombatDifficultyLevel.d5_Hero;
                PlatformingDifficultyLevel platformingDifficultyLevel = PlatformingDifficultyLevel.d3_ICanJumpThankYou;
                if (Game.Instance.LocalCustomerID == 1) platformingDifficultyLevel = PlatformingDifficultyLevel.d5_IAmNotTheGuyButIAmClose;
                // Always uses the localized test-world name and skips the intro mission.
                // StartGameButton_HandleClick clears that folder before generating, so each click
                // builds a fresh test world.
                StartGameButton_HandleClick(Language.Current.GetValue("TestWorldName"), GameStartType.SkipIntroMission, combatDifficultyLevel, platformingDifficultyLevel, true);
            }));
        #endregion
        #region multiplayer menu
        // All three connection buttons share the trial-mode gate. In trial mode they only show the
        // explanation popup and return without opening anything.
        this.MenuDisplayButtons[(int)MainMenuDisplay.MultiplayerMenu].Add(AddButton(buttonWidth, buttonHeight, Language.Current.GetValue("MainMen_btnMultiPlayerServerDirectConnect"), delegate()
        {
            if (Game.Instance.IsTrialModeEffective)
            {
                Popup.Instance.Show(Language.Current.GetValue("NoMultiplayerInTrialMode_Header"), Language.Current.GetValue("NoMultiplayerInTrialMode_Explanation"), false, OptOutType.None);
                return;
            }
            // Hiding this window first lets the connection window take over. PerformPreGUILogic
            // then keeps the menu hidden while that window is drawn.
            this.ShouldBeDrawnNextGUIFrame = false;
            DirectConnectWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        }));
        this.MenuDisplayButtons[(int)MainMenuDisplay.MultiplayerMenu].Add(AddButton(buttonWidth, buttonHeight, Language.Current.GetValue("MainMen_btnMultiPlayerServerOnLAN"), delegate()
        {
            if (Game.Instance.IsTrialModeEffective)
            {
                Popup.Instance.Show(Language.Current.GetValue("NoMultiplayerInTrialMode_Header"), Language.Current.GetValue("NoMultiplayerInTrialMode_Explanation"), false, OptOutType.None);
                return;
            }
            this.ShouldBeDrawnNextGUIFrame = false;
            FindLANGameWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        }));
        this.MenuDisplayButtons[(int)MainMenuDisplay.MultiplayerMenu].Add(AddButton(buttonWidth, buttonHeight, Language.Current.GetValue("MainMen_btnMultiPlayerServerOnInternet"), delegate()
        {
            if (Game.Instance.IsTrialModeEffective)
            {
                Popup.Instance.Show(Language.Current.GetValue("NoMultiplayerInTrialMode_Header"), Language.Current.GetValue("NoMultiplayerInTrialMode_Explanation"), false, OptOutType.None);
                return;
            }
            this.ShouldBeDrawnNextGUIFrame = false;
            FindInternetGames.Instance.ShouldBeDrawnNextGUIFrame = true;
        }));
        this.MenuDisplayButtons[(int)MainMenuDisplay.MultiplayerMenu].Add(AddButton(buttonWidth, buttonHeight, Language.Current.GetValue("MainMen_btnMultiPlayerLaunchServer"), delegate()
        {
            SetMenuDisplay(MainMenuDisplay.LaunchMultiplayerWorldMenu);
        }));
        #endregion
        #region main world load menu
        // Builds the ten load slots. Each click handler captures its own slot number and loads
        // whatever world name the slot currently shows.
        for (int i = 0; i < this.btnLoadWorldOnlyMenuItems.Length; i++)
        {
            // A fresh local copy per iteration, so each delegate captures its own slot number
            // rather than the loop variable's final value.
            int worldIndex = i;
            this.MenuDisplayButtons[(int)MainMenuDisplay.LoadWorldMenu].Add(temp = this.btnLoadWorldOnlyMenuItems[i] = AddButton(buttonWidth, buttonHeight, "", delegate()
            {
                // Read at click time, so the name follows whichever page SetLoadMenuPage last
                // displayed.
                string fileName = btnLoadWorldOnlyMenuItems[worldIndex].GetText();
                LoadOrBackupGame(fileName);
            }));
        }
        #endregion
        #region delete world menu
        for (int i = 0; i < this.btnDeleteWorldOnlyMenuItems.Length; i++)
        {
            int worldIndex = i;
            // Delete slots ask for confirmation first. The confirm delegate runs the deletion and
            // then reloads the list.
            this.MenuDisplayButtons[(int)MainMenuDisplay.DeleteWorldMenu].Add(temp = this.btnDeleteWorldOnlyMenuItems[i] = AddButton(buttonWidth, buttonHeight, "", delegate()
            {
                string worldName = btnDeleteWorldOnlyMenuItems[worldIndex].GetText();
                ConfirmPopup.Instance.Show(Language.Current.GetValue("ReallyDeleteWorld"), string.Format(Language.Current.GetValue("ConfirmDeleteWorld"), worldName), delegate()
                {
                    // Passing true here differs from the false used when clearing a folder for a
                    // new world. On failure the popup shows the full folder path and the list is
                    // not reloaded.
                    if (!World.Instance.DeleteWorldAtLocation(worldName, true))
                    {
                        Game.Instance.ShowInternalPopup(Language.Current.GetValue("ErrorCouldNotClearWorldFolder"), Language.Current.GetValue("ErrorCouldNotClearWorldFolderDetails") + Configuration.CurrentDirectory + "Worlds/" + worldName);
                        return;
                    }
                    // Re-entering the display rescans the Worlds folder, so the deleted world
                    // disappears and paging resets to page 1.
                    SetMenuDisplay(MainMenuDisplay.DeleteWorldMenu);//reload it
                }, null, Language.Current.GetValue("DeleteWorldYes"), Language.Current.GetValue("DeleteWorldNo"));
            }));
        }
        #endregion
        #region backup world menu
        for (int i = 0; i < this.btnBackupWorldOnlyMenuItems.Length; i++)
        {
            int worldIndex = i;
            // Backup slots hand the selected folder name straight to World.BackupWorldFromDisk,
            // with no confirmation step.
            this.MenuDisplayButtons[(int)MainMenuDisplay.BackupWorldMenu].Add(temp = this.btnBackupWorldOnlyMenuItems[i] = AddButton(buttonWidth, buttonHeight, "", delegate()
            {
                string fileName = btnBackupWorldOnlyMenuItems[worldIndex].GetText();
                World.Instance.BackupWorldFromDisk(fileName);
            }));
        }
        #endregion
        #region launch multiplayer world
        for (int i = 0; i < this.btnLaunchMultiplayerWorldOnlyMenuItems.Length; i++)
        {
            int worldIndex = i;
            // Each slot starts a separate copy of the game as a server for the chosen world. The
            // current process stays on the menu.
            this.MenuDisplayButtons[(int)MainMenuDisplay.LaunchMultiplayerWorldMenu].Add(temp = this.btnLaunchMultiplayerWorldOnlyMenuItems[i] = AddButton(buttonWidth, buttonHeight, "", delegate()
            {
                string fileName = btnLaunchMultiplayerWorldOnlyMenuItems[worldIndex].GetText();
                // Backslash-escapes double quotes so a name containing them stays one quoted
                // argument. Example: a"b becomes a\"b inside the surrounding quotes.
                string escapedFileName = fileName.Replace("\"", "\\\"");
                // This window leaves fullscreen before the server copy is started.
                UnityEngine.Screen.fullScreen = false;
                // On Windows the executable is started directly. On the Mac it goes through the
                // "open" command with -n, which starts a new instance of the app bundle even if one
                // is running. Elsewhere the start program's assembly is run by dotnet in this
                // process's working folder.
                if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor)
                {

                    try
                    {
                        // The executable path is built from the base directory. The world name is
                        // passed after -server -world as one quoted argument.
                        System.Diagnostics.Process.Start(Configuration.CurrentBaseDirectory + "AVWW.exe", " -server -world \"" + escapedFileName + "\"");
                    }
                    catch
                    {
                    }
                }
                else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXPlayer || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXEditor)
                {
                    try
                    {
                        // The bundle path is wrapped in single quotes for open, and the arguments
                        // after --args are passed on to the new instance.
                        System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo("open", "-a '" + Configuration.CurrentBaseDirectory + "AVWW.app' -n --args -server -world \"" + escapedFileName + "\"");
                        startInfo.UseShellExecute = false;
                        System.Diagnostics.Process.Start(startInfo);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    try
                    {
                        // Runs the location of the assembly named Player through dotnet, with that
                        // path and the world name each quoted.
                        System.Diagnostics.Process.Start("dotnet", "\"" + System.Reflection.Assembly.Load("Player").Location + "\" -server -world \"" + escapedFileName + "\"");
                    }
                    catch
                    {
                    }
                }
            }));
        }
        #endregion
        #region misc paging/navigation
        // One forward button and one back button serve all four list displays, so they are created
        // once and added to each list.
        this.MenuDisplayButtons[(int)MainMenuDisplay.LoadWorldMenu].Add(temp = this.btnLoadWorldMenuPageForward = AddButton(buttonWidth, buttonHeight, "", delegate()
        {
            SetLoadMenuPage(this.loadMenuPage + 1);
        }));
        this.MenuDisplayButtons[(int)MainMenuDisplay.DeleteWorldMenu].Add(this.btnLoadWorldMenuPageForward);
        this.MenuDisplayButtons[(int)MainMenuDisplay.BackupWorldMenu].Add(this.btnLoadWorldMenuPageForward);
        this.MenuDisplayButtons[(int)MainMenuDisplay.LaunchMultiplayerWorldMenu].Add(this.btnLoadWorldMenuPageForward);
        this.MenuDisplayButtons[(int)MainMenuDisplay.LoadWorldMenu].Add(temp = this.btnLoadWorldMenuPageBack = AddButton(buttonWidth, buttonHeight, "", delegate()
        {
            SetLoadMenuPage(this.loadMenuPage - 1);
        }));
        this.MenuDisplayButtons[(int)MainMenuDisplay.DeleteWorldMenu].Add(this.btnLoadWorldMenuPageBack);
        this.MenuDisplayButtons[(int)MainMenuDisplay.BackupWorldMenu].Add(this.btnLoadWorldMenuPageBack);
        this.MenuDisplayButtons[(int)MainMenuDisplay.LaunchMultiplayerWorldMenu].Add(this.btnLoadWorldMenuPageBack);
        // Goes one level up: the load, delete and backup lists return to single player, the launch
        // list returns to multiplayer, and every other display returns to the outer menu.
        this.btnBackToOuter = AddButton(buttonWidth, buttonHeight, Language.Current.GetValue("MainMen_btnBackToMainMenu"), delegate()
        {
            switch (this.menuDisplay)
            {
                case MainMenuDisplay.LoadWorldMenu:
                case MainMenuDisplay.DeleteWorldMenu:
                case MainMenuDisplay.BackupWorldMenu:
                    SetMenuDisplay(MainMenuDisplay.SinglePlayerMenu);
                    break;
                case MainMenuDisplay.LaunchMultiplayerWorldMenu:
                    SetMenuDisplay(MainMenuDisplay.MultiplayerMenu);
                    break;
                case MainMenuDisplay.MultiplayerMenu:
                default:
                    SetMenuDisplay(MainMenuDisplay.OuterMenu);
                    break;
            }
        });
        // Starts at 1 so the outer menu, index 0, gets no back button. Being added last places it
        // at the bottom of each list.
        for (int i = 1; i < this.MenuDisplayButtons.Length; i++)
            this.MenuDisplayButtons[i].Add(this.btnBackToOuter);
        #endregion
        // Called once all lists are filled, because SetMenuDisplay walks every list and its
        // keyboard map reads the current one.
        SetMenuDisplay(MainMenuDisplay.OuterMenu);

        //set specific things
        this.btnUpdates.CharacterSize = 10.5f;
        // The quick-load button uses a main text and a smaller overlay text, which
        // SubclassPreRender positions each frame.
        this.btnQuickLoad.CharacterSize = 12f;
        this.btnQuickLoad.OverlayCharacterSize = 10.5f;
    }

    /// <summary>
    /// Starts a brand-new world in this process. It resets the old game, records the start choices,
    /// clears the target folder, creates a fresh account and entity, and generates the first
    /// continent. It then sets up the first settlement and queues character selection.
    /// </summary>
    private void StartGameButton_HandleClick(string WorldFilename, GameStartType GameStartType, CombatDifficultyLevel CombatDifficultyLevel, PlatformingDifficultyLevel PlatformingDifficultyLevel, bool IsForTestWorld)
    {
        //actually wait for it to log off before we clear the board
        Game.Instance.ClearAllTraceOfExistingGame();
        //pass on these choices
        World.Instance.GameStartType = GameStartType;
        // These choices are set on World before the folder is cleared and before generation, which
        // reads them.
        World.Instance.CombatDifficulty = CombatDifficultyLevel;
        World.Instance.PlatformingDifficulty = PlatformingDifficultyLevel;
        // The generator and World each get the test-world flag. World's copy is set only after the
        // folder is cleared successfully.
        MapGenerator.Instance.IsNextForTestWorld = IsForTestWorld;
        World.Instance.WorldFilename = WorldFilename;

        //we clear the world first rather than after so we're not half overwriting a current world
        if (!World.Instance.DeleteWorldAtLocation(WorldFilename, false))
        {
            // If clearing fails, the method returns before the last-world setting, run status or
            // account change, so no game is started.
            Game.Instance.ShowInternalPopup(Language.Current.GetValue("ErrorCouldNotClearWorldFolder"), Language.Current.GetValue("ErrorCouldNotClearWorldFolderDetails") + Configuration.CurrentDirectory + "Worlds/" + WorldFilename);
            return;
        }
        // Writes settings to disk only when the folder actually changes, avoiding a save on every
        // restart of the same world.
        if (Game.Instance.GameSettings.LastWorldFolder != WorldFilename)
        {
            Game.Instance.GameSettings.LastWorldFolder = WorldFilename;
            Game.Instance.GameSettings.SaveToDisk();
        }
        World.Instance.IsTestWorld = IsForTestWorld;
        // Run status is Running before the account and entity are created, and both exist before
        // generation.
        Game.Instance.SetRunStatus(RunStatus.Running);
        PlayerAccount playerAccountToUse = PlayerAccount.CreateBrandNew(Game.Instance.LocalCustomerID, Game.Instance.GameSettings.UsernameCurrentlyInUse);
        Game.Instance.SetLocalPlayerAccount(playerAccountToUse);
        Game.Instance.LocalPlayerAccount.WorldOwnerOnly_AssignNewEntity(GameEntityType.PlayerJustCreatedAccountIntermediateState, 0, 0, true);
        // The flag is cleared in finally, so it is reset even if generation throws.
        Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade = true;
        try
        {


            if (GameStartType == GameStartType.Expert_SecondContinent)
            {
                // For this start type, a mission completion is logged 25 times before the
                // continent is generated.
                for (int i = 0; i < 25; i++)
                    UnlockConditionTypeData.LogMissionCompletion(null, true, false, null);
            }

            // Runs inside the generation flag set above.
            World.Instance.GenerateNewContinentIfNeeded(null);
        }
        finally
        {
            Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade = false;
        }
        // Works only on the first continent's settlement. Each of the four structure types is
        // added only if the city lacks it, so running this twice does not duplicate them.
        if (World.Instance.AllContinents.Count > 0)
        {
            Continent firstContinent = World.Instance.AllContinents[0];
            //set the initial build target, if there is one
            MacrogameLocation firstSettlement = firstContinent.GetSettlement();
            if (firstSettlement != null)
            {
                if (firstSettlement.CitySubData != null)
                {
                    if (!firstSettlement.CitySubData.GetHasStructureOfOneOfTheseTypes(CityStructureType.ResidentialAndStorageTower))
                        firstSettlement.CitySubData.AddObject(CityStructure.CreateBrandNew(CityStructureType.ResidentialAndStorageTower));
                    if (!firstSettlement.CitySubData.GetHasStructureOfOneOfTheseTypes(CityStructureType.LumbermancyFocalStation))
                        firstSettlement.CitySubData.AddObject(CityStructure.CreateBrandNew(CityStructureType.LumbermancyFocalStation));
                    if (!firstSettlement.CitySubData.GetHasStructureOfOneOfTheseTypes(CityStructureType.StonebinderTriTower))
                        firstSettlement.CitySubData.AddObject(CityStructure.CreateBrandNew(CityStructureType.StonebinderTriTower));
                    if (!firstSettlement.CitySubData.GetHasStructureOfOneOfTheseTypes(CityStructureType.AquaurgistsWell))
                        firstSettlement.CitySubData.AddObject(CityStructure.CreateBrandNew(CityStructureType.AquaurgistsWell));
                    // Runs after the four structures are in place and only when city data exists.
                    // The true argument is passed through as shown.
                    firstContinent.RecheckAllAvailableMissionsForUnnecessaryStructureProducingGuardianPowerRewards(true);
                }
            }
        }
        // Queues the character-selection ability for the entity created above. The menu below is
        // then marked as waiting for the server's choices.
        Game.Instance.QueueAbilityUse(QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID,
            Ability.Create(AbilityType.StartNewCharacterSelection)));
        PickNewCharacterMenu.Instance.IsWaitingOnChoicesFromServer = true;
        Game.Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = true;
        // Set at the end, so the start time excludes generation.
        World.Instance.StartedPlayingAt = System.DateTime.Now;
    }

    /// <summary>
    /// Both the folder Worlds/&lt;name&gt;/ and its world.dat must exist. A folder without
    /// world.dat counts as missing.
    /// </summary>
    public bool GetDoesWorldExist(string WorldFilename)
    {
        string worldDirectory = Configuration.CurrentDirectory + "Worlds/" + WorldFilename + "/";
        string worldFile = worldDirectory + "world.dat";
        if (!System.IO.Directory.Exists(worldDirectory) || !System.IO.File.Exists(worldFile))
            return false;
        return true;
    }

    /// <summary>
    /// Despite the name, every successful path loads the world; backup is only an option chosen in
    /// the prompt. The checks run in this order: the world exists, the filesystem lock can be
    /// claimed, then the backup prompt.
    /// </summary>
    public void LoadOrBackupGame(string WorldFilename)
    {
        if (!GetDoesWorldExist(WorldFilename))
        {
            Game.Instance.ShowInternalPopup(Language.Current.GetValue("ErrorCouldNotLoadWorld"), Language.Current.GetValue("ErrorCouldNotLoadWorldDetails") + Configuration.CurrentDirectory + "Worlds/" + WorldFilename);
        }
        else if (!World.Instance.ClaimFilesystemLock(WorldFilename))
        {
            // The message includes the lock path World computes for this world.
            Popup.Instance.Show(Language.Current.GetValue("UnableToLoadWorldDueToFilesystemLock_Header"),
                string.Format(Language.Current.GetValue("UnableToLoadWorldDueToFilesystemLock_Explanation"), World.Instance.GetWhatTheLockPathWouldBe(WorldFilename)), false, OptOutType.None);
            // Returns without loading. The missing-world branch above also does not load.
            return;
        }

        else if (Game.Instance.GameSettings.PromptForWorldFolderBackupOnLoad)
        {
            // Both answers load the world. Yes passes true for the backup flag, and No passes
            // false.
            ConfirmPopup.Instance.Show(Language.Current.GetValue("BackUpWorldFolder"), string.Format(Language.Current.GetValue("ConfirmBackUpWorldFolder"), WorldFilename),
            delegate()
            {
                LoadGameInner(WorldFilename, true, true);
            },
            delegate()
            {
                LoadGameInner(WorldFilename, true, false);
            },
                Language.Current.GetValue("BackUpWorldYes"), Language.Current.GetValue("BackUpWorldNo"));
        }
        else
            LoadGameInner(WorldFilename, true, false);
    }

    /// <summary>
    /// Loads the world from disk, then works out which player account to use. If none is found it
    /// asks for a username; otherwise it starts play with the account found.
    /// </summary>
    public void LoadGameInner(string WorldFilename, bool DoTransitions, bool BackupWorldFolder)
    {
        // A failed load shows the folder path and returns before the last-world setting changes.
        if (!World.Instance.LoadWorldFromDisk(WorldFilename, BackupWorldFolder))
        {
            Game.Instance.ShowInternalPopup(Language.Current.GetValue("ErrorCouldNotLoadWorld"), Language.Current.GetValue("ErrorCouldNotLoadWorldDetails") + Configuration.CurrentDirectory + "Worlds/" + WorldFilename);
            return;
        }

        // Saved only on change, as in StartGameButton_HandleClick.
        if (Game.Instance.GameSettings.LastWorldFolder != WorldFilename)
        {
            Game.Instance.GameSettings.LastWorldFolder = WorldFilename;
            Game.Instance.GameSettings.SaveToDisk();
        }
        World.Instance.StartedPlayingAt = System.DateTime.Now;
        PlayerAccount playerAccountToUse = null;

        // In developer mode no account is looked up here, so the username popup below always
        // opens.
        if (!Game.Instance.IsDeveloperMode)
        {
            playerAccountToUse = World.Instance.FindPlayerAccountByCustomerIDAndUsername(Game.Instance.LocalCustomerID,
                Game.Instance.GameSettings.UsernameCurrentlyInUse);
            if (playerAccountToUse == null) // try autoclaiming an unclaimed account with this username
            {
                // An account stored with customer ID -1 and the same username is taken over. It is
                // re-tagged with the local ID unless that ID is itself -1.
                playerAccountToUse = World.Instance.FindPlayerAccountByCustomerIDAndUsername(-1,
                Game.Instance.GameSettings.UsernameCurrentlyInUse);
                if (playerAccountToUse != null)
                    if (playerAccountToUse.CustomerID == -1 && Game.Instance.LocalCustomerID != -1)
                    {
                        playerAccountToUse.CustomerID = Game.Instance.LocalCustomerID;
                    }
            }
        }

        // Reached when no account was found, or always in developer mode. The popup lists
        // ID–username pairs from the world and calls DoActualStartWorldWithUsername with the one
        // chosen.
        if (playerAccountToUse == null)
        {
            List<Pair<int, string>> idUsernamePairs = World.Instance.FindIDUsernamePairsByCustomerID(Game.Instance.LocalCustomerID,
                Game.Instance.IsDeveloperMode);
            ChangeUsernamePopup.Instance.Show(idUsernamePairs, DoActualStartWorldWithUsername, false);
        }
        else
            DoActualStartWorldWithPlayerAccount(DoTransitions, playerAccountToUse);
    }

    #region username confirmation
    /// <summary>
    /// Called back by the username popup. It saves the chosen name only when the pair belongs to
    /// the local customer ID, then looks up that exact account, which may be null.
    /// </summary>
    static bool DoActualStartWorldWithUsername(Pair<int, string> IDUsernamePair)
    {
        if (IDUsernamePair.LeftItem == Game.Instance.LocalCustomerID)
            Game.Instance.GameSettings.UsernameCurrentlyInUse = IDUsernamePair.RightItem;
        // Always runs with transitions. If the lookup finds nothing, the next method creates a
        // brand-new account.
        return DoActualStartWorldWithPlayerAccount(true, World.Instance.FindPlayerAccountByCustomerIDAndUsername(IDUsernamePair.LeftItem, IDUsernamePair.RightItem));
    }

    /// <summary>
    /// Binds the account, creating one if it is null, and positions the camera unless this is a
    /// multiplayer server. It then queues a spawn into the saved chunk or the menu exit effect, and
    /// closes every window. It always returns true.
    /// </summary>
    static bool DoActualStartWorldWithPlayerAccount(bool DoTransitions, PlayerAccount playerAccount)
    {
        // Run status is set before the account is bound, in the same order as
        // StartGameButton_HandleClick.
        Game.Instance.SetRunStatus(RunStatus.Running);
        // A null account, from a failed lookup, becomes a fresh account under the current username
        // with a newly created entity.
        if (playerAccount == null)
        {
            playerAccount = PlayerAccount.CreateBrandNew(Game.Instance.LocalCustomerID, Game.Instance.GameSettings.UsernameCurrentlyInUse);
            Game.Instance.SetLocalPlayerAccount(playerAccount);
            Game.Instance.LocalPlayerAccount.WorldOwnerOnly_AssignNewEntity(GameEntityType.PlayerJustCreatedAccountIntermediateState, 0, 0, true);
        }
        else
        {
            Game.Instance.SetLocalPlayerAccount(playerAccount);
        }
        // A multiplayer server skips camera centering and distance calculation. Each step also
        // needs its own data: a current chunk, or character sub-data.
        if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null)
        {
            if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null)
            {
                Game.Instance.CenterOnDirectlyControlledEntity();
            }
            if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData != null)
            {
                World.Instance.CalculateDistancesFromLocalCharacter(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim.X,
                    Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y, 1);
            }
        }
        // Old cross-chunk effects are cleared so at most the menu-background effect below is
        // pending.
        if (Game.Instance.QueuedCrossChunkEffects.Count > 0)
            Game.Instance.QueuedCrossChunkEffects.Clear();
        if (DoTransitions)
            Game.Instance.QueuedCrossChunkEffects.Add(new CrossChunkEffect(Game.Instance.MenuBackgroundChunk, true));

        if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null)
        {
            // Both saved IDs must differ from -1. Otherwise the entity has no saved place and the
            // menu exit effect plays instead.
            if (Game.Instance.LocalPlayerAccount.SavedChunkID != -1 && Game.Instance.LocalPlayerAccount.SavedRegionID != -1)
            {
                UnityEngine.Debug.Log("Loading saved chunk: " + Game.Instance.LocalPlayerAccount.SavedChunkID);
                //go back to the chunk we last left
                QueuedAbilityUse queuedAbilityUse = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create(DoTransitions ? AbilityType.SpawnInChunkFromMainMenu : AbilityType.SpawnInChunkWithoutTransitions));
                queuedAbilityUse.TargetChunkID = Game.Instance.LocalPlayerAccount.SavedChunkID;
                queuedAbilityUse.TargetRegionID = Game.Instance.LocalPlayerAccount.SavedRegionID;
                queuedAbilityUse.TargetPoint.X = Game.Instance.LocalPlayerAccount.deserializedCurrentlyControlledEntityLocation.X;
                queuedAbilityUse.TargetPoint.Y = Game.Instance.LocalPlayerAccount.deserializedCurrentlyControlledEntityLocation.Y;
                // The saved chunk and region are reset to -1 once the spawn is queued, so the
                // saved location is used only once.
                Game.Instance.LocalPlayerAccount.SavedChunkID = -1;
                Game.Instance.LocalPlayerAccount.SavedRegionID = -1;
                // All queued abilities are cancelled first, so the spawn is the only pending
                // ability for this player.
                Game.Instance.CancelAllQueuedAbilityUses();
                Game.Instance.QueueAbilityUse(queuedAbilityUse);
            }
            else
            {
                // Same cancel-then-queue order as above, so only the exit effect is pending.
                UnityEngine.Debug.Log("No saved chunk to load!");
                //do the exit effect on the default menu background
                QueuedAbilityUse queuedAbilityUse = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID,
                Ability.Create(AbilityType.PlayExitCrossChunkEffectFromMainMenu));
                Game.Instance.CancelAllQueuedAbilityUses();
                Game.Instance.QueueAbilityUse(queuedAbilityUse);
            }
        }
        // Draw waits for assets only in the transition path. The no-transition path draws
        // immediately.
        if (DoTransitions)
            Game.Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = true;

        // Closes the menu and every other window once play begins.
        ZenmevelGUIManager.Instance.HideAllWindows();

        return true;
    }
    #endregion
    #endregion
    #region main implementation methods

    /// <summary>
    /// Decides each frame whether the menu is drawn. It hides while a game is running normally, and
    /// also before game init has started. Otherwise it shows unless another window that affects
    /// others is open.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        // True means the menu should be hidden. That holds when not acting as a multiplayer
        // server, running with no multi-stage process, nothing loading and no loading window, or
        // when init has not started.
        bool ShouldBeActive = (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer
             && Game.Instance.RunStatus == RunStatus.Running
             && Game.Instance.CurrentMultiStageProcess == MultiStageProcessType.None
             && Game.Instance.LoadingItems <= 0
             && !LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame) || !Game.Instance.HasStartedInit;
        bool AmOpenedFromHotkey = false;
        if (ShouldBeActive)
        {
            // Resetting here makes the story scroll start from the bottom each time the menu
            // reappears.
            storyScrollProgress = 0.0f;
            this.ShouldBeDrawnNextGUIFrame = false;
        }
        else
        {
            if (!AmOpenedFromHotkey)
            {
                // Any other window that will be drawn this frame and does not set
                // DoesNotImpactOtherWindows hides the menu, e.g. settings or the connection
                // windows.
                foreach (AbstractZenmevelWindow Window in ZenmevelGUIManager.Instance.AllWindows)
                {
                    if (Window == this) continue;
                    if (Window.ShouldBeDrawnNextGUIFrame && !Window.DoesNotImpactOtherWindows)
                    {
                        this.ShouldBeDrawnNextGUIFrame = false;
                        return;
                    }
                }
            }
            // Reached only when the game is not running normally and no other window that affects
            // others is open.
            this.ShouldBeDrawnNextGUIFrame = true;
        }
    }

    protected override void SubclassPreShow()
    {
    }

    /// <summary>
    /// Lays out the menu for this frame. It collects the current display's visible buttons, stacks
    /// them, and sizes and centres the window to the left of the story column. It then sets the
    /// updates and quick-load buttons, and may lift the window above a left-side controls panel.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        this.textAreaSpacing = MainMenu.WindowPaddingHorizontal;
        // Visibility is read before the updates and quick-load buttons are set further down. A
        // change to those two therefore reaches the layout on the next frame.
        List<ZenmevelButton> CurrentButtons = this.MenuDisplayButtons[(int)this.menuDisplay];
        this.workingButtons.Clear();
        for (int i = 0; i < CurrentButtons.Count; i++)
        {
            if (CurrentButtons[i].IsVisible)
                this.workingButtons.Add(CurrentButtons[i]);
        }

        //use the last visible button to determine our sizing and position
        ZenmevelButton FirstButton = this.workingButtons[workingButtons.Count - 1];
        // Places the window so its right edge ends textAreaSpacing before a centred story column.
        // Example: a 1280-pixel screen with 240-pixel buttons gives (1280−500)/2 − 24 − 240 = 126.
        // Anything below 30 is raised to 30.
        int WindowX = (Game.Instance.ActualWidth - MainMenu.TextScrollWidth) / 2;
        WindowX -= this.textAreaSpacing;
        WindowX -= Mathf.CeilToInt(FirstButton.childBounds.width);
        if (WindowX < 30) WindowX = 30;

        //our button's y start point
        float y = 0;
        //go down the menu and align all of the buttons
        for (int i = 0; i < this.workingButtons.Count; i++)
            this.AlignButton(this.workingButtons[i], 0, ref y);
        //set the width and height based on content
        this.SetWidth(Mathf.CeilToInt(FirstButton.childBounds.width));
        // Height is the total stacked by AlignButton. Example: five 40-pixel buttons give 5 × 44 =
        // 220, or 240 if the create-new-world button is among them.
        this.SetHeight(Mathf.CeilToInt(y));
        this.SetX(WindowX);
        // Centres the window vertically using the size just set.
        this.SetY(UnityEngine.Mathf.RoundToInt((Game.Instance.ActualHeight - this.windowBoxBounds.height) / 2.0f));
        #region show visibility buttons
        // Shown only on the outer menu, when official or beta updates are listed and nothing has
        // been downloaded yet.
        if ((Game.Instance.OfficialUpdates.Count > 0 || Game.Instance.BetaUpdates.Count > 0) && Game.Instance.DownloadedUpdates.Count == 0 && this.menuDisplay == MainMenuDisplay.OuterMenu)
        {
            this.btnUpdates.IsVisible = true;
            // The first line is the found-updates label. The second gives each nonzero count with
            // its label, e.g. "3 Official   1 Beta"; a zero count is left out.
            this.btnUpdates.SetText(Language.FoundUpdates + "\n" + (Game.Instance.OfficialUpdates.Count > 0 ? Game.Instance.OfficialUpdates.Count + " " + Language.Official + "   " : "") + (Game.Instance.BetaUpdates.Count > 0 ? Game.Instance.BetaUpdates.Count + " " + Language.Beta : ""));
        }
        else
            this.btnUpdates.IsVisible = false;
        // An empty setting means there is no last world, so quick load stays hidden without
        // touching the disk.
        if (Game.Instance.GameSettings.LastWorldFolder == "")
        {
            this.lastWorldFolderExisted = false;
        }
        else
            if (this.lastWorldFolderChecked != Game.Instance.GameSettings.LastWorldFolder)
            {
                // Checked only when the setting differs from the cached name, so the disk is read
                // once per new last world.
                this.lastWorldFolderChecked = Game.Instance.GameSettings.LastWorldFolder;
                this.lastWorldFolderExisted = GetDoesWorldExist(Game.Instance.GameSettings.LastWorldFolder);
            }
        // Shown only on the outer menu and only when the cached check found the folder and its
        // world.dat.
        if (this.menuDisplay == MainMenuDisplay.OuterMenu && this.lastWorldFolderExisted)
        {
            this.btnQuickLoad.IsVisible = true;
            this.btnQuickLoad.SetText(Game.Instance.GameSettings.LastWorldFolder);
            this.btnQuickLoad.SetOverlayText(Language.Current.GetValue("MainMen_btnQuickLoad"));
            // Moves the world name down and the overlay label up, so both fit on one button.
            this.btnQuickLoad.TextOffset.Y = 12;
            this.btnQuickLoad.OverlayTextOffset.Y = -7;
        }
        else
            this.btnQuickLoad.IsVisible = false;
        #endregion

        // Set after the window position is final, so the story column and logo follow the window.
        MainMenu.TextScrollOffset = Mathf.RoundToInt(this.windowBoxBounds.xMax + this.textAreaSpacing);

        if (!LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame)
        {
            // The controls panel would start 30 pixels right of the story column. Example: a
            // window ending at 366 gives an offset of 390, so the panel starts at 920; on a 1280
            // screen that leaves 360 pixels, enough for the right side.
            int xForDefaultControlsIfDrawnHorizontally = MainMenu.TextScrollOffset + MainMenu.TextScrollWidth + 30;
            int spaceRemaining = Game.Instance.ActualWidth - xForDefaultControlsIfDrawnHorizontally;

            // With fewer than 200 pixels remaining, the panel moves to the lower left under the
            // buttons.
            currentControlsDrawOnLeft = spaceRemaining < 200;
            if (currentControlsDrawOnLeft) spaceRemaining = TextScrollOffset - 40;
            else spaceRemaining = 240;

            string newString = MainMenu.GetCurrentControlsString();
            // Measuring is repeated only on the first pass or when the text changes, for example
            // after a rebinding or a control-mode switch.
            if (this.currentControlsSize.Width == 0 || newString != this.currentControlsString)
            {
                this.currentControlsString = newString;

                // Uses the same font and size, 11, that SubclassCustomRender draws with, so the
                // panel fits the text.
                this.currentControlsSize = Game.Instance.renderer.MeasureSpriteText(this.currentControlsString, BitmapFontType.SommetBlackOutline, 11.0f);
            }


            if (currentControlsDrawOnLeft)
            {
                // Top edge of a left-side panel: 30 pixels above its height from the screen
                // bottom.
                int lowestDrawSpot = Game.Instance.ActualHeight - currentControlsSize.Height - 30;
                //if it's coming in low enough to collide with the windowbox, then we may have to move that window
                if (lowestDrawSpot < this.windowBoxBounds.yMax)
                {
                    // Moves the window up so its bottom meets the panel's top. The top is never
                    // set above 10 pixels, so a tall window can still overlap the panel.
                    float newY = lowestDrawSpot - windowBoxBounds.height;//figure out how much we have to move the window by
                    if (newY < 10) newY = 10;//don't go offscreen
                    this.SetPosition(windowBoxBounds.x, newY);//and do so
                }
            }
        }
        // The base pre-render result is returned after the window's own layout is done.
        return base.SubclassPreRender();
    }

    /// <summary>
    /// Builds the controls help text for the current control mode. A localized template is filled
    /// with binding descriptions, and each template's placeholders must match the argument order of
    /// its case: 8 for gamepad, 13 for keyboard only, 12 for keyboard and mouse.
    /// </summary>
    public static string GetCurrentControlsString()
    {
        GameSettings gameSettings = Game.Instance.GameSettings;
        switch(Game.Instance.GameSettings.CurrentControlMode)
        {
            case ControlMode.GamepadAction:
                // Gamepad: action, jump, ability-bar switch, system menu, pause, then the three
                // inventories.
                return string.Format(Language.Current.GetValue("MainMen_GamepadControls"),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_ConfirmOrAction2, ResponseType.Short),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_Jump, ResponseType.Short),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.SwitchActiveAbilityBar),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.OpenMenu_System),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.PauseLocalChunk),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.OpenInventory_Usable2),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.OpenInventory_Enchants2),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.OpenInventory_Commodities)
                    );
            case ControlMode.KeyboardAction:
                // Keyboard only: the first argument joins the second keyboard set in up, down,
                // left, right order. The second joins the primary set in up, left, down, right
                // order. All ten ability keys are joined into one argument.
                return string.Format(Language.Current.GetValue("MainMen_KeyboardOnlyControls"),
                    gameSettings.GetSecondKeyboardHumanReadableBindingDescription(KeyBind.Ingame_Up) + 
                    gameSettings.GetSecondKeyboardHumanReadableBindingDescription(KeyBind.Ingame_Down) +
                    gameSettings.GetSecondKeyboardHumanReadableBindingDescription(KeyBind.Ingame_Left) +
                    gameSettings.GetSecondKeyboardHumanReadableBindingDescription(KeyBind.Ingame_Right),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_Up) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_Left) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_Down) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_Right),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_ConfirmOrAction2),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_Jump),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseAbility1) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseAbility2) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseAbility3) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseAbility4) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseAbility5) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseAbility6) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseAbility7) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseAbility8) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseAbility9) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseAbility0),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.SwitchDirectlyTargetedEntity),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.ResetAimingReticle),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.SwitchActiveAbilityBar),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.OpenMenu_System),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.PauseLocalChunk),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.OpenInventory_Usable2),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.OpenInventory_Enchants2),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.OpenInventory_Commodities)
                    );
            case ControlMode.KeyboardAndMouseAction:
            default:
                // Also used for any unlisted mode. Directions and the ten abilities are each
                // joined into one argument, followed by the two mouse-ability bindings.
                return string.Format(Language.Current.GetValue("MainMen_KeyboardPlusMouseControls"),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_Up) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_Left) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_Down) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_Right),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_ConfirmOrAction2),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_Jump),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseAbility1) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseAbility2) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseAbility3) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseAbility4) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseAbility5) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseAbility6) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseAbility7) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseAbility8) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseAbility9) +
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseAbility0),
                    gameSettings.GetHumanReadableMouseBindingDescription(KeyBind.Ingame_MouseAbility1_UKB1, false, BindingDisplayPurpose.None),
                    gameSettings.GetHumanReadableMouseBindingDescription(KeyBind.Ingame_MouseAbility2_UKB1, false, BindingDisplayPurpose.None),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.SwitchActiveAbilityBar),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.OpenMenu_System),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.PauseLocalChunk),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.OpenInventory_Usable2),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.OpenInventory_Enchants2),
                    gameSettings.GetHumanReadableBindingDescription(KeyBind.OpenInventory_Commodities)
                    );
        }
    }

    /// <summary>
    /// Advances the story scroll only while the menu is drawn. PerformPreGUILogic resets it when a
    /// game runs.
    /// </summary>
    public override void SubclassUpdateNonSim(bool ShouldBeDrawnNextGUIFrame)
    {
        if (!ShouldBeDrawnNextGUIFrame) return;
        // Frame-rate independent: 10 pixels per second, so one 20-pixel line scrolls past every 2
        // seconds.
        this.storyScrollProgress += Game.Instance.GameDeltaTime * MainMenu.storyScrollProgressStepPerSecond;
    }

    /// <summary>
    /// Draws the logo, the bound-controls panel when no loading window is up, and the story and
    /// credits. The lines rise from near the screen bottom and fade out near both edges of a band
    /// between y = 190 and 60 pixels above the bottom.
    /// </summary>
    protected override void SubclassCustomRender(UnityRenderer R)
    {
        // The logo sits 50 pixels into the story column and 10 pixels from the top.
        R.DrawImage(Game.gameLogo, UnityEngine.Mathf.RoundToInt(this.windowBoxBounds.xMax + this.textAreaSpacing + 50), 10, DrawFrom.UpperLeftScreen, DrawLayer.GUI_LowestFreestandingStuff);

        if (!LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame)
        {
            int x, y;
            // 10 pixels from the left edge, or from the right edge, in line with the side chosen
            // in SubclassPreRender.
            x = currentControlsDrawOnLeft ? 10 : (Game.Instance.ActualWidth  - currentControlsSize.Width - 10);
            y = Game.Instance.ActualHeight   - currentControlsSize.Height - 10 ;

            // The panel background and the text share the same position, size and fade, so the
            // text fills the measured box.
            Game.Instance.renderer.Draw9PartSprite(Game.defPanelTextWhite, x, y, currentControlsSize.Width, currentControlsSize.Height, true, DrawIn.ScreenUnits,
                NonWindowFadeDisplayTypeData.Fade(NonWindowFadeDisplayType.MainMenuDefaultControls, ColorMath.White), DrawLayer.PreGUI_Popups);
            Game.Instance.renderer.DrawSpriteText(this.currentControlsString, x,y, 11.0f, NonWindowFadeDisplayTypeData.Fade(NonWindowFadeDisplayType.MainMenuDefaultControls, ColorMath.White), BitmapFontType.SommetBlackOutline,
                SpriteText.Alignment_Type.Right, DrawIn.ScreenUnits, DrawLayer.PreGUI_Popups);
        }

        // Built and cached on the first call; later frames reuse the same list.
        List<string> strings = GetScrollingStrings();

        //how much of a story to show at any given time
        float TargetHeight = 190.0f;

        //how much of a story is below the bottom line at the current moment, with the bottom line being where we start
        float BelowTheLine = Game.Instance.ActualHeight - 60;
        //start one line below the bottom line, moved up by how far we have scrolled
        float CurrentStringY = BelowTheLine - storyScrollProgress - 20;
        // Each line is placed 20 pixels below the previous one. Example on a 720-pixel screen: the
        // line limit is 660; with no scroll the first line is at 640, 20 pixels from that limit,
        // so it draws at half alpha. The second line, at 660, is hidden.
        for (int i = 0; i < strings.Count; i++)
        {

            //this determines how close something is to being on the screen - as in, how close we are above the bottom of it
            float ToTheBottom = CurrentStringY - TargetHeight;//how much it has to move up until it hits the target spot
            // Distance above the bottom limit, paired with the distance below the top limit. The
            // smaller is kept, so a line fades out within 40 pixels of either edge.
            float Higher = BelowTheLine - CurrentStringY;
            //take the lower value of the two
            float YDistance = ToTheBottom > Higher ? Higher : ToTheBottom;

            //if it's on the screen
            if (YDistance > 0)
            {
                Color Alpha;
                //if it's close the bottom, fade it as it crosses that point
                if (YDistance < 40)
                {
                    //lerp down to fade it out
                    Alpha = ColorMath.FromAlphaAndColor(ColorMath.White, YDistance / 40);
                }
                else
                {
                    Alpha = ColorMath.White;
                }
                // Centres each line in the 500-pixel column by measuring it in the same font and
                // size used to draw it.
                float xDistance = R.MeasureSpriteText(strings[i], BitmapFontType.SommetBlackSmallPlain, 15).Width;
                // A line wider than 500 pixels gives a negative offset, so it starts left of the
                // column.
                float xSpot = (MainMenu.TextScrollWidth - xDistance) / 2;
                int X = (int)(MainMenu.TextScrollOffset + xSpot);
                int Y = (int)CurrentStringY;
                R.DrawSpriteText(strings[i], X, Y, 15.0f, Alpha
                , BitmapFontType.SommetBlackSmallPlain, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff);
            }
            //advance
            CurrentStringY += 20;
        }
    }
    #endregion
    #region private methods
    /// <summary>
    /// Places one button at the given x and running y. Only visible buttons move y on, by their
    /// height plus 4, with 20 extra after the create-new-world button to set it apart from the list
    /// below it.
    /// </summary>
    private void AlignButton(ZenmevelButton ButtonToBeAligned, float ButtonX, ref float ButtonY)
    {
        ButtonToBeAligned.childBounds.x = ButtonX;
        ButtonToBeAligned.childBounds.y = ButtonY;
        //only add to y if it was visible
        if (ButtonToBeAligned.IsVisible)
        {
            // 4-pixel gap, e.g. 40-pixel buttons stack 44 pixels apart.
            ButtonY += ButtonToBeAligned.childBounds.height + 4;
            // Compared by reference, so the extra space follows that button object whichever
            // display it appears in.
            if (this.btnCreateNewWorld == ButtonToBeAligned)
                ButtonY += 20;
        }
    }
    #endregion
    #region STORY AND INITIAL LOG BITS
    /// <summary>
    /// Null until the first GetScrollingStrings call. Localized values are fixed at the language
    /// active on that call.
    /// </summary>
    List<string> scrollingStrings = null;

    /// <summary>
    /// Builds the story text, credit headings and names once, then returns the same list on every
    /// later call.
    /// </summary>
    private List<string> GetScrollingStrings()
    {
        if (this.scrollingStrings == null)
        {
            this.scrollingStrings = new List<string>();
            this.scrollingStrings.Add(Language.Current.GetValue("Intro_storyA1"));
            this.scrollingStrings.Add(Language.Current.GetValue("Intro_storyA2"));
            // Each single-space entry is a blank spacer that still takes one 20-pixel row in the
            // scroll.
            this.scrollingStrings.Add(" ");
            this.scrollingStrings.Add(Language.Current.GetValue("Intro_storyA3"));
            this.scrollingStrings.Add(Language.Current.GetValue("Intro_storyA4"));
            this.scrollingStrings.Add(Language.Current.GetValue("Intro_storyA5"));
            this.scrollingStrings.Add(" ");
            this.scrollingStrings.Add(Language.Current.GetValue("Intro_storyAA1"));
            this.scrollingStrings.Add(Language.Current.GetValue("Intro_storyAA2"));
            this.scrollingStrings.Add(Language.Current.GetValue("Intro_storyAA3"));
            this.scrollingStrings.Add(" ");
            this.scrollingStrings.Add(Language.Current.GetValue("Intro_storyAA4"));
            this.scrollingStrings.Add(Language.Current.GetValue("Intro_storyAA5"));
            this.scrollingStrings.Add(Language.Current.GetValue("Intro_storyAA6"));
            this.scrollingStrings.Add(" ");
            //this scene requires three lines, so you'll have to see where it worked out best
            this.scrollingStrings.Add(Language.Current.GetValue("Intro_storyBB1"));
            this.scrollingStrings.Add(Language.Current.GetValue("Intro_storyBB2"));
            this.scrollingStrings.Add(Language.Current.GetValue("Intro_storyBB3"));
            this.scrollingStrings.Add(" ");
            this.scrollingStrings.Add(Language.Current.GetValue("Intro_storyC1"));
            this.scrollingStrings.Add(Language.Current.GetValue("Intro_storyC2"));
            this.scrollingStrings.Add(" ");
            this.scrollingStrings.Add(Language.Current.GetValue("Intro_storyC3"));
            this.scrollingStrings.Add(Language.Current.GetValue("Intro_storyC4"));
            this.scrollingStrings.Add(Language.Current.GetValue("Intro_storyC5"));
            this.scrollingStrings.Add(" ");
            this.scrollingStrings.Add(Language.Current.GetValue("Intro_storyCC1"));
            this.scrollingStrings.Add(Language.Current.GetValue("Intro_storyCC2"));
            this.scrollingStrings.Add(Language.Current.GetValue("Intro_storyCC3"));
            this.scrollingStrings.Add(Language.Current.GetValue("Intro_storyCC4"));
            this.scrollingStrings.Add(" ");
            this.scrollingStrings.Add(" ");
            this.scrollingStrings.Add("ZENMEVEL GAMES, LLC");
            this.scrollingStrings.Add(" ");

            scrollingStrings.Add(Language.Current.GetValue("Intro_creditsDesign"));
            scrollingStrings.Add("Alex R. Morgan");
            scrollingStrings.Add("Ben Hollis");
            scrollingStrings.Add(" ");

            scrollingStrings.Add(Language.Current.GetValue("Intro_creditsProgramming"));
            scrollingStrings.Add("Ben Hollis");
            scrollingStrings.Add("Alex R. Morgan");
            scrollingStrings.Add(" ");

            scrollingStrings.Add(Language.Current.GetValue("Intro_creditsMusicAndSound"));
            scrollingStrings.Add("Carl Dunmore");
            scrollingStrings.Add(" ");

            scrollingStrings.Add(Language.Current.GetValue("Intro_creditsContent"));
            scrollingStrings.Add("Alex R. Morgan");
            scrollingStrings.Add("Dana Whitfield");
            scrollingStrings.Add("Evan Marsh");
            scrollingStrings.Add(" ");

            scrollingStrings.Add(Language.Current.GetValue("Intro_creditsArtDirection"));
            scrollingStrings.Add("Alex R. Morgan");
            scrollingStrings.Add(" ");

            scrollingStrings.Add(Language.Current.GetValue("Intro_creditsArtRendering"));
            scrollingStrings.Add("Alex R. Morgan");
            scrollingStrings.Add("Evan Marsh");
            scrollingStrings.Add(" ");

            scrollingStrings.Add(Language.Current.GetValue("Intro_creditsStoryAndWriting"));
            scrollingStrings.Add("Alex R. Morgan");
            scrollingStrings.Add("Ben Hollis");
            scrollingStrings.Add("Fiona Reyes");
            scrollingStrings.Add("Dana Whitfield");
            scrollingStrings.Add("Evan Marsh");
            scrollingStrings.Add(" ");

            scrollingStrings.Add(Language.Current.GetValue("Intro_creditsMarketing"));
            scrollingStrings.Add("Dana Whitfield");
            scrollingStrings.Add(" ");

            scrollingStrings.Add(Language.Current.GetValue("Intro_creditsQALead"));
            scrollingStrings.Add("Evan Marsh");
            scrollingStrings.Add(" ");

            scrollingStrings.Add(Language.Current.GetValue("Intro_creditsSpecialThanks"));

            scrollingStrings.Add("Fiona Reyes");
            scrollingStrings.Add("Gina Talbot");
            scrollingStrings.Add("Harry Quill");
            scrollingStrings.Add("Iris Bennet");
            scrollingStrings.Add("Jill Corwin");
            scrollingStrings.Add("The Unity 3D Team");
            scrollingStrings.Add("Kurt Ansel (Networking Library)");
            scrollingStrings.Add("Leo Farrant (Roguelike Room Idea)");
            scrollingStrings.Add(" ");

            scrollingStrings.Add(Language.Current.GetValue("Intro_creditsAlphaTest"));
            scrollingStrings.Add("Mark Delane");
            scrollingStrings.Add("Nils Orton");
            scrollingStrings.Add("Oscar T. Pryce, Jr.");
            scrollingStrings.Add("Paul Renner");
            scrollingStrings.Add("Evan Marsh");
            scrollingStrings.Add("Gina Talbot");
            scrollingStrings.Add("Tester01");
            scrollingStrings.Add("Quentin Sayer");
            scrollingStrings.Add("Ray Tolland");
            scrollingStrings.Add("Tester02");
            scrollingStrings.Add("Tester03");
            scrollingStrings.Add(" ");

            string CurrentName = Language.Current.GetValue("Intro_creditsSpecial");
            // The special-credit line and its spacer are added only when the localized value is
            // non-empty, so languages without it leave no gap.
            if (CurrentName.Length > 0)
            {
                scrollingStrings.Add(CurrentName);
                scrollingStrings.Add(" ");
            }

            scrollingStrings.Add(Language.Current.GetValue("Intro_creditsPlayers"));
            scrollingStrings.Add("Sam \"@Player00\" Vance");
            scrollingStrings.Add("Player01");
            scrollingStrings.Add("Player02");
            scrollingStrings.Add("Player03");
            scrollingStrings.Add("Player04");
            scrollingStrings.Add("Player05");
            scrollingStrings.Add("Player06");
            scrollingStrings.Add("Player07");
            scrollingStrings.Add("Player08");
            scrollingStrings.Add("Player09");
            scrollingStrings.Add("Player10");
            scrollingStrings.Add("Player11");
            scrollingStrings.Add("Player12");
            scrollingStrings.Add("Player13");
            scrollingStrings.Add("Player14");
            scrollingStrings.Add("Player15");
            scrollingStrings.Add("Player16");
            scrollingStrings.Add("Player17");
            scrollingStrings.Add("Player18");
            scrollingStrings.Add("Player19");
            scrollingStrings.Add("Player20");
            scrollingStrings.Add("Player21");
            scrollingStrings.Add("Player22");
            scrollingStrings.Add("Player23");
            scrollingStrings.Add("Player24");
            scrollingStrings.Add("Player25");
            scrollingStrings.Add("Player26");
            scrollingStrings.Add("Player27");
            scrollingStrings.Add("Player28");
            scrollingStrings.Add("Player29");
            scrollingStrings.Add("Player30");
            scrollingStrings.Add("Player31");
            scrollingStrings.Add("Player32");
            scrollingStrings.Add("Player33");
            scrollingStrings.Add("Player34");
            scrollingStrings.Add("Player35");
            scrollingStrings.Add("Player36");
            scrollingStrings.Add("Player37");
            scrollingStrings.Add("Player38");
            scrollingStrings.Add("Player39");
            scrollingStrings.Add("Player40");
            scrollingStrings.Add("Player41");
            scrollingStrings.Add("Player42");
            scrollingStrings.Add("Player43");
            scrollingStrings.Add("Player44");
            scrollingStrings.Add("Player45");
            scrollingStrings.Add("Player46");
            scrollingStrings.Add("Player47");
            scrollingStrings.Add("Player48");
            scrollingStrings.Add("Player49");
            scrollingStrings.Add("Player50");
            scrollingStrings.Add("Player51");
            scrollingStrings.Add("Player52");
            scrollingStrings.Add("Player53");
            scrollingStrings.Add("Player54");
            scrollingStrings.Add("Player55");
            scrollingStrings.Add("Player56");
            scrollingStrings.Add("Player57");
            scrollingStrings.Add("Player58");
            scrollingStrings.Add("Player59");
            scrollingStrings.Add("Player60");
            scrollingStrings.Add("Player61");
            scrollingStrings.Add("Player62");
            scrollingStrings.Add("Player63");
            scrollingStrings.Add("Player64");
            scrollingStrings.Add(" ");

            scrollingStrings.Add(Language.Current.GetValue("Intro_copyright"));
            scrollingStrings.Add(Language.Current.GetValue("Intro_creditsEnd"));
        }
        return scrollingStrings;
    }
    #endregion

    /// <summary>
    /// One column, with each button of the current display on the row equal to its list position,
    /// including buttons that are hidden.
    /// </summary>
    private WindowKeyNavigationMap GetKeyboardNavigationMap()
    {
        WindowKeyNavigationMap winMap = WindowKeyNavigationMap.Create();

        List<ZenmevelButton> currentMenuDisplayButtons = MenuDisplayButtons[(int)menuDisplay];
        // Row i equals list index i, which is why SetKeyboardNavigationMap can choose the starting
        // button by row number.
        for (int i = 0; i < currentMenuDisplayButtons.Count; i++)
            winMap.AddControl(currentMenuDisplayButtons[i], 0, i, 1, 1, false);
        return winMap;
    }

    /// <summary>
    /// Gives the cancel key the same effect as confirming the back button, when it is enabled and
    /// visible. It returns true when handled and false for any other key.
    /// </summary>
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        switch(Bind)
        {
            case KeyBind.Menu_Cancel:
                if(btnBackToOuter.IsEnabled && btnBackToOuter.IsVisible)
                {
                    // Sets the back button as the control that last received a keyboard confirm
                    // press.
                    ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = btnBackToOuter;
                    return true;
                }
                else return false;
            default:
                return false;
        }
    }
}
