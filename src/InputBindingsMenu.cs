/*
 * Shows the player's input bindings in five tabs, ten per page, with a dropdown to load a saved
 * binding set. SubclassInit builds the tab buttons, a fixed pool of ten
 * InputBindingLineItemControlSet rows and the paging controls once. Changing tab swaps the list of
 * bindings being shown and resets to page one. Changing page only refills the same ten rows.
 * SubclassPreShow normally resets to the first tab and rescans the saved set files, but after a
 * return from the edit window it only refreshes the rows, so the player keeps their place.
 */
using System;
using System.Collections.Generic;

public class InputBindingsMenu : AbstractZenmevelWindow
{
  public static InputBindingsMenu Instance = new InputBindingsMenu();

  /// <summary>
  /// The declaration order gives each tab its index into tabButtons. Length is a count, not a real
  /// tab; it sizes that array and bounds the loop in SubclassInit.
  /// </summary>
  private enum InputBindingsWindowTab
  {
    InGameGeneral, //initial tab
    InGameAbilities,
    InCharacterMenuBindings,
    InVisualizerMode,
    UtilityAnytime,
    Length
  }
  private const InputBindingsWindowTab DefaultTab = InputBindingsWindowTab.InGameGeneral;

  private InputBindingsWindowTab currentTab = InputBindingsWindowTab.InGameGeneral;
  private readonly ZenmevelButton[] tabButtons = new ZenmevelButton[(int)InputBindingsWindowTab.Length];

  /// <summary>
  /// Per-tab control lists that HideAllTabSpecificElements and ShowElementsForTab toggle. Every tab
  /// needs an entry here, or ShowElementsForTab throws when switching to it.
  /// </summary>
  private Dictionary<InputBindingsWindowTab, List<AbstractZenmevelControl>> tabSpecificControls = new Dictionary<InputBindingsWindowTab, List<AbstractZenmevelControl>>();
  private InputBindingsWindowTab tabCurrentlyAddingControlsTo = InputBindingsWindowTab.InGameGeneral; //initial value

  private const int MAX_BINDINGS_PER_PAGE = 10;

  public bool WasNotOpenedFromSettingsThisTime = false; //solely for keeping track of the back button--has no other purpose

  /// <summary>
  /// A row's edit button sets this before EditInputBindingWindow opens, and the next
  /// SubclassPreShow reads it and clears it.
  /// </summary>
  public bool SkipReinitializationOnNextPreShow = false;//Just to allow us to ignore when we're told to reinitialize

  private InputBindingsMenu() : base()
  {
    this.AllowsDragging = false;
    this.SuppressesGameHUD = true;
    this.AllowsKeyboardNavigation = true;
  }

  protected override void SubclassReinitializeForNewGame()
  {
  }

  private void SwitchToTab(InputBindingsWindowTab NewTab, bool IsForPreShow)
  {
    // Clicking the tab that is already shown does nothing. PreShow passes IsForPreShow to force a
    // full refresh even when the tab is unchanged.
    if (this.currentTab != NewTab || IsForPreShow)
    {
      // The old tab's button is restored before currentTab moves, otherwise two buttons would keep
      // the highlight.
      this.tabButtons[(int)this.currentTab].RevertTextColorToDefault();
      this.tabButtons[(int)this.currentTab].UnselectedStyle = Game.defMenuTab;
      this.currentTab = NewTab;
      this.tabButtons[(int)this.currentTab].TextColor = ColorMath.Yellow;
      this.tabButtons[(int)this.currentTab].UnselectedStyle = Game.defMenuTabHighlighted;

      this.HideAllTabSpecificElements();
      // Any expanded dropdown or active textbox is closed before the visible contents change.
      ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
      this.ShowElementsForTab(this.currentTab);
      // Reloads the binding list for the new tab and resets to page one.
      UpdatePagingAfterTabChange(NewTab);
    }
  }

  private void StartAddingControlsToTab(InputBindingsWindowTab Tab)
  {
    this.tabCurrentlyAddingControlsTo = Tab;
    // Calling again for the same tab keeps its existing list instead of throwing on a duplicate
    // key.
    if (!this.tabSpecificControls.ContainsKey(this.tabCurrentlyAddingControlsTo))
      this.tabSpecificControls.Add(this.tabCurrentlyAddingControlsTo, new List<AbstractZenmevelControl>());
      
    // Each tab begins a new alternate content section of the unioned area opened in SubclassInit.
    this.StartNewAlternateContentForUnionedArea();
  }
  
  private void AddControlToCurrentTab(AbstractZenmevelControl Control)
  {
    // The control goes to whichever tab StartAddingControlsToTab last selected.
    this.tabSpecificControls[this.tabCurrentlyAddingControlsTo].Add(Control);
  }


  private void HideAllTabSpecificElements()
  {
    foreach (KeyValuePair<InputBindingsWindowTab, List<AbstractZenmevelControl>> pair in this.tabSpecificControls)
    {
      foreach (AbstractZenmevelControl control in pair.Value)
        control.IsVisible = false;
    }
  }

  private void ShowElementsForTab(InputBindingsWindowTab Tab)
  {
    List<AbstractZenmevelControl> controlsToShow = this.tabSpecificControls[Tab];
    foreach (AbstractZenmevelControl control in controlsToShow)
      control.IsVisible = true;
  }


  protected override void SubclassInit()
  {
    this.ToolbarText = Language.Current.GetValue("WindowHeader_ViewInputBinding");
    this.BeginRow();

    for (InputBindingsWindowTab tab = InputBindingsWindowTab.InGameGeneral; tab < InputBindingsWindowTab.Length; tab++)
    {
      // A per-iteration copy, so each button's delegate switches to its own tab rather than to the
      // loop variable's final value, Length.
      InputBindingsWindowTab tabForDelegate = tab;
      // The label key is built from the enum name, for example
      // InputBindingsWindowTab_Name_InGameAbilities.
      this.tabButtons[(int)tabForDelegate] = this.AddButton(140, 26, Language.Current.GetValue("InputBindingsWindowTab_Name_" + tabForDelegate.ToString()), delegate { this.SwitchToTab(tabForDelegate, false); });
      this.tabButtons[(int)tabForDelegate].UnselectedStyle = Game.defMenuTab;
      this.tabButtons[(int)tabForDelegate].TextColor = ColorMath.AlmostWhite;
    }

    this.EndRow();
    this.EndLayoutHorizontalSectionAndStartAnother();


    this.BeginUnionedArea();

    // All five tabs are registered in turn with nothing added between them. Each gets an empty
    // control list and its own section, which gives ShowElementsForTab an entry for every tab.
    this.StartAddingControlsToTab(InputBindingsWindowTab.InGameGeneral);
    this.StartAddingControlsToTab(InputBindingsWindowTab.InGameAbilities);
    this.StartAddingControlsToTab(InputBindingsWindowTab.InCharacterMenuBindings);
    this.StartAddingControlsToTab(InputBindingsWindowTab.InVisualizerMode);
    this.StartAddingControlsToTab(InputBindingsWindowTab.UtilityAnytime);
    //Once this next method is called, we're no longer adding to a tab
    this.StartNewAlternateContentForUnionedArea();//Make sure these controls aren't a part of the previous tab

    this.AddLabel(20, 28, ""); //padding for the tabs, not seeming to be able to pad at elements like textbox

    // Ten rows are created once and reused for every tab and page. They start hidden until paging
    // fills them.
    for (int i = 0; i < MAX_BINDINGS_PER_PAGE; i++)
    {
      this.BeginRow();
      visibleInputBindingControlSets.Add(new InputBindingLineItemControlSet(this));
      this.EndRow();
    }

    this.AddLabel(20, 30, ""); //padding for the super end of input binding lines

    this.BeginRow();
    previousBindingPageButton = this.AddButton(30, 26, "<", delegate 
    {
      Game.Instance.PlaySound("TabChange", SoundType.Interface);
      // Stops at page zero. The label and rows are refreshed even when the page did not change.
      if (currentPageOfInputBindings > 0)
        currentPageOfInputBindings--;

      UpdatePagingAfterPageChange();
    });

    pagingDescriptionLabel = this.AddLabel(100, 20, "");

    nextBindingPageButton = this.AddButton(30, 26, ">", delegate
    {
      Game.Instance.PlaySound("TabChange", SoundType.Interface);
      // Only advances while another page exists: with 3 pages, index 2 is the last.
      if (currentPageOfInputBindings + 1 < numberOfPagesInCurrentKeyBindList)
        currentPageOfInputBindings++;

      UpdatePagingAfterPageChange();
    });

    this.EndRow();

    this.EndUnionedArea();

    this.AddLabel(20, 30, ""); //padding for the super end of input binding lines

    this.BeginRow();

    ZenmevelButton backButton = this.AddButton(150, 26, Language.Current.GetValue("Back"), delegate { Game.Instance.PlaySound("TabChange", SoundType.Interface);  this.Close(); });
    this.AddLabel(100, 20, "");
    // Items are the file names of saved sets. The display text is the localized string for
    // SavedInputBindingSetsLocalization_ plus the name when that key exists, and the raw name
    // otherwise.
    this.savedInputBindingSetSelect = this.AddSingleSelect<string>(250, 26, null, null, (string Item) => { string tooltip; string key = "SavedInputBindingSetsLocalization_" + Item; if (Language.Current.Contains(key)) tooltip = Language.Current.GetValue(key); else tooltip = Item; return tooltip; });
    this.AddButton(200, 26, Language.Current.GetValue("LoadSavedBindings"), delegate 
        {
      string selectedSetToLoad = this.savedInputBindingSetSelect.GetSelectedItem();
      // With no selection or an empty name, no confirmation is shown.
      if (selectedSetToLoad == null ||
          selectedSetToLoad.Length <= 0)
        return;
          ConfirmPopup.Instance.Show(Language.Current.GetValue("LoadSavedBindings_Confirm_Header"),
            Language.Current.GetValue("LoadSavedBindings_Confirm_Content"), delegate
            {
              // The selection is read again when the player confirms, so a change made while the
              // popup was open is what gets loaded.
              string selectedSetToLoadFinal = this.savedInputBindingSetSelect.GetSelectedItem();
              if (selectedSetToLoadFinal == null ||
                  selectedSetToLoadFinal.Length <= 0)
                return;
              // Loads the chosen set from the SavedInputBindingSets folder into settings, then
              // redraws the rows of the current page.
              Game.Instance.GameSettings.ReadInputBindings("SavedInputBindingSets/", selectedSetToLoadFinal);
              this.UpdatePagingAfterPageChange();
            }, null);
    });

    this.EndRow();

    this.SetFromControls();

    this.KeyboardNavigationMap = WindowKeyNavigationMap.Create();
  }

  protected override void SubclassPreShow()
  {
    // Returning from the edit window: the current tab and page are kept, and only the rows are
    // redrawn so an edited binding shows its new keys.
    if (SkipReinitializationOnNextPreShow)
    {
      SkipReinitializationOnNextPreShow = false;
      UpdatePagingAfterPageChange();
    }
    else
    {
      // A normal open always goes back to the first tab and page, forced even if that tab is
      // already current.
      this.SwitchToTab(InputBindingsWindowTab.InGameGeneral, true);
      try
      {
        // Cleared first, so if the folder cannot be listed, the empty catch below leaves the
        // dropdown empty rather than showing old entries.
        this.savedInputBindingSetSelect.SetItems(null);
        // Only .dat files directly in the folder count, and each becomes its file name without
        // extension, e.g. Default.dat becomes Default.
        string[] items = System.IO.Directory.GetFiles(Configuration.GetLocalApplicationDataFolder() + "SavedInputBindingSets/", "*.dat", System.IO.SearchOption.TopDirectoryOnly);
        for (int i = 0; i < items.Length; i++)
          items[i] = System.IO.Path.GetFileNameWithoutExtension(items[i]);
        this.savedInputBindingSetSelect.SetItems(items);
        // A set named Default is preselected when present. Otherwise the first item is selected,
        // but only if nothing is selected yet.
        if (ZenmevelArrayMethods.Contains<string>(items, "Default"))
          this.savedInputBindingSetSelect.SetSelectedItem("Default");
        else
          this.savedInputBindingSetSelect.SetSelectionToFirstItemIfCurrentlyNull();
      }
      catch { }
    }
  }

  protected override bool SubclassPreRender()
  {
    this.CenterWindow(); //To handle resolution changes, or just adding padding

    return base.SubclassPreRender();
  }

  public void Close()
  {
    this.ShouldBeDrawnNextGUIFrame = false;
    // One-shot flag: if it is set, closing only hides this window and clears the flag; otherwise
    // closing also reopens SettingsMenu.
    if (this.WasNotOpenedFromSettingsThisTime)
      this.WasNotOpenedFromSettingsThisTime = false;
    else
      SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
  }

  protected override bool CustomHandleKeyboard(KeyBind Bind)
  {
    switch (Bind)
    {
      // The cancel key behaves like the Back button, and returning true marks the key as handled
      // here.
      case KeyBind.Menu_Cancel:
        this.Close();
        return true;
    }
    return false;
  }

  #region Paging stuff
  /// <summary>
  /// Fixed pool of MAX_BINDINGS_PER_PAGE rows, filled in SubclassInit. Row i always shows list
  /// entry page * 10 + i.
  /// </summary>
  private readonly List<InputBindingLineItemControlSet> visibleInputBindingControlSets = new List<InputBindingLineItemControlSet>();
  private ZenmevelSingleSelectDropdown<string> savedInputBindingSetSelect = null;

  private int currentPageOfInputBindings = 0;
  private ZenmevelButton previousBindingPageButton = null;
  private ZenmevelButton nextBindingPageButton = null;
  private ZenmevelLabel pagingDescriptionLabel = null;

  /// <summary>
  /// The current tab's list, taken from the game settings' bindings by visible context.
  /// </summary>
  private List<InputBindings.InputKeyBinding> keyBindsCurrentlyBeingWorkedWith = null;
  private int numberOfPagesInCurrentKeyBindList = 0;

  private void UpdatePagingAfterTabChange(InputBindingsWindowTab NewTab)
  {
    this.previousBindingPageButton.IsVisible = true;
    this.nextBindingPageButton.IsVisible = true;
    this.pagingDescriptionLabel.IsVisible = true;

    switch (NewTab)
    {
      case InputBindingsWindowTab.InGameGeneral:
        this.keyBindsCurrentlyBeingWorkedWith = Game.Instance.GameSettings.Bindings.BindingsByVisibleContext[InputVisibleContext.InGameGeneral];
        break;
      case InputBindingsWindowTab.InGameAbilities:
        this.keyBindsCurrentlyBeingWorkedWith = Game.Instance.GameSettings.Bindings.BindingsByVisibleContext[InputVisibleContext.InGameAbilities];
        break;
      case InputBindingsWindowTab.InCharacterMenuBindings:
        // The character menu tab shows the bindings of the keyboard-navigable menu context.
        this.keyBindsCurrentlyBeingWorkedWith = Game.Instance.GameSettings.Bindings.BindingsByVisibleContext[InputVisibleContext.OnKeyboardNavigableMenu];
        break;
      case InputBindingsWindowTab.InVisualizerMode:
        this.keyBindsCurrentlyBeingWorkedWith = Game.Instance.GameSettings.Bindings.BindingsByVisibleContext[InputVisibleContext.InVisualizerMode];
        break;
      case InputBindingsWindowTab.UtilityAnytime:
        this.keyBindsCurrentlyBeingWorkedWith = Game.Instance.GameSettings.Bindings.BindingsByVisibleContext[InputVisibleContext.UtilityAnytime];
        break;
      default:
        this.keyBindsCurrentlyBeingWorkedWith = null;
        break;
    }

    this.currentPageOfInputBindings = 0;
    // Ceiling division: 23 bindings gives 23 / 10 = 2 full pages, plus one for the remaining 3, so
    // 3 pages.
    this.numberOfPagesInCurrentKeyBindList = this.keyBindsCurrentlyBeingWorkedWith.Count / MAX_BINDINGS_PER_PAGE;

    if (this.keyBindsCurrentlyBeingWorkedWith.Count % MAX_BINDINGS_PER_PAGE > 0)
      this.numberOfPagesInCurrentKeyBindList++;

    this.UpdatePagingAfterPageChange();
  }

  private void UpdatePagingAfterPageChange()
  {
    // Page numbers are shown one-based, so index 0 of 3 pages reads as page 1 of 3, with the words
    // localized.
    this.pagingDescriptionLabel.SetText(Language.Current.GetValue("Page") + " " + (currentPageOfInputBindings + 1) + " " + Language.Current.GetValue("Of") + " " + numberOfPagesInCurrentKeyBindList);
    // First list index on this page: page 2 starts at 20.
    int initialIndentForCurrentPage = this.currentPageOfInputBindings * MAX_BINDINGS_PER_PAGE;
    for (int i = 0; (i < MAX_BINDINGS_PER_PAGE); i++)
    {
      int indentOfKeyBindToUpdateAgainst = initialIndentForCurrentPage + i;

      // Rows past the end of the list are hidden. With 23 bindings on page 2, rows 0 to 2 show
      // entries 20 to 22 and rows 3 to 9 are hidden.
      if (this.keyBindsCurrentlyBeingWorkedWith.Count > indentOfKeyBindToUpdateAgainst)
        visibleInputBindingControlSets[i].InitializeFromKeyBind(this.keyBindsCurrentlyBeingWorkedWith[indentOfKeyBindToUpdateAgainst]);
      else
        visibleInputBindingControlSets[i].Hide();
    }

  }
  #endregion
}
