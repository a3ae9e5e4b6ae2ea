/*
 * A singleton paged grid listing each distinct structure type in the settlement on the continent
 * of the local controlled entity. Show checks that a settlement exists; SetSectionDisplay then
 * rebuilds the sorted, de-duplicated type list. SetCurrentPage clamps the page, rebuilds a button
 * grid sized to the screen, fills the buttons, sizes the window and right-aligns the bottom
 * buttons. Clicking an entry opens a popup with that type's description. The up-level button goes
 * to DeveloperHijinksWindow or to ReferenceMenu's continent status, depending on the mode passed
 * to Show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class ViewCityStructuresWindow : AbstractZenmevelWindow
{
  public static ViewCityStructuresWindow Instance = new ViewCityStructuresWindow();
  private const int ButtonWidth = 390;
  private const int ButtonHeight = 70;
  /// <summary>
  /// Upper limit on rows however tall the screen is.
  /// </summary>
  private const int AbsoluteMaxRows = 8;
  private ZenmevelButton btnPageBack = null;
  private ZenmevelButton btnPageForward = null;
  private ZenmevelButton btnUpLevel = null;
  private ZenmevelButton btnClose = null;
  /// <summary>
  /// Entry buttons for the current page only; SetUpControls recreates them on every page change.
  /// </summary>
  private List<ZenmevelCraftingButton> referenceItems = new List<ZenmevelCraftingButton>();
  private readonly ZenmevelCharacterDoubleBuffer tooltipBuffer = new ZenmevelCharacterDoubleBuffer();
  private readonly List<CityStructureTypeData> distinctStructureTypesList = new List<CityStructureTypeData>();
  /// <summary>
  /// While true, the entry handler from AddDelegate does nothing; reset on reinitialization and by
  /// the server notification.
  /// </summary>
  private bool isWaitingOnResponseFromServer = false;
  private string HeaderText = "";
  public bool IsCurrentlyInDeveloperHijinksWindowMode = false;
  /// <summary>
  /// Zero-based page index, clamped by SetCurrentPage.
  /// </summary>
  private int currentPage = 0;

  private ViewCityStructuresWindow()
  {
    this.AllowsDragging = false;
    this.IsWindowBackgroundDrawn = true;
    this.AllowsKeyboardNavigation = false;
  }

  protected override void SubclassReinitializeForNewGame()
  {
    this.distinctStructureTypesList.Clear();
    this.isWaitingOnResponseFromServer = false;
  }

  private int CurrentNumberOfRows
  {
    get
    {
      int height = Game.Instance.ActualHeight;
      // 210 px is reserved for other content. Example: a height of 800 gives (800-210)/70 = 8
      // rows, 1080 gives 12, capped to 8, and below 280 gives 0.
      int rows = (height - 210) / ButtonHeight;
      if (rows > AbsoluteMaxRows)
        rows = AbsoluteMaxRows;
      return rows;
    }
  }

  private int CurrentNumberOfColumns
  {
    get
    {
      int width = Game.Instance.ActualWidth;
      // Counts a 400-pixel pitch per column after an 80-pixel margin; a width of 1280 gives 3
      // columns.
      return (width - 80) / 400;
    }
  }

  private int CurrentItemsPerPage
  {
    get
    {
      // Example: 3 columns by 8 rows gives 24 entries per page.
      return this.CurrentNumberOfColumns * this.CurrentNumberOfRows;
    }
  }

  private void SetUpControls(int NumberOfItemsNeeded)
  {
    // The whole content is rebuilt because the grid size depends on the current screen size.
    this.ClearAndResetWindowContent();
    this.referenceItems.Clear();
    this.BeginUnionedArea();
    int currentItemsPerPage = this.CurrentItemsPerPage;
    // Only as many buttons as entries remain are made; e.g. 30 types at 24 per page leaves 6 on
    // the second page.
    if (currentItemsPerPage > NumberOfItemsNeeded)
      currentItemsPerPage = NumberOfItemsNeeded;
    int currentNumberOfRows = this.CurrentNumberOfRows;
    int rowInColumn = 0;
    for (int index = 0; index < currentItemsPerPage; ++index)
    {
      // Fills each column top to bottom and starts a new column after currentNumberOfRows buttons.
      if (rowInColumn == currentNumberOfRows)
      {
        rowInColumn = 0;
        this.EndLayoutColumnAndStartAnother();
      }
      ++rowInColumn;
      this.referenceItems.Add(this.AddCraftingButton(ButtonWidth, ButtonHeight, "", null));
    }
    this.EndUnionedArea();
    this.BeginRow();
    this.btnPageBack = this.AddButton(150, 26, Language.Current.GetValue("ViewCityStructuresWindow_btnPageBack"), new ZenmevelButtonClickDelegate(() =>
    {
      Game.Instance.PlaySound("TabChange", SoundType.Interface);
      // Paging goes through SetCurrentPage, which clamps out-of-range indices.
      this.SetCurrentPage(this.currentPage - 1);
    }));
    this.btnPageForward = this.AddButton(150, 26, Language.Current.GetValue("ViewCityStructuresWindow_btnPageForward"), new ZenmevelButtonClickDelegate(() =>
    {
      Game.Instance.PlaySound("TabChange", SoundType.Interface);
      this.SetCurrentPage(this.currentPage + 1);
    }));
    this.btnUpLevel = this.AddButton(150, 26, Language.Current.GetValue("ViewCityStructuresWindow_btnUpLevel"), new ZenmevelButtonClickDelegate(() =>
    {
      Game.Instance.PlaySound("TabChange", SoundType.Interface);
      // The mode flag comes from Show and decides where the up-level button returns to.
      if (this.IsCurrentlyInDeveloperHijinksWindowMode)
      {
        DeveloperHijinksWindow.Instance.Show();
      }
      else
      {
        ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        ReferenceMenu.Instance.SetSectionDisplay(ReferenceMenu.ReferenceSection.ContinentStatus);
      }
      this.ShouldBeDrawnNextGUIFrame = false;
    }));
    this.btnClose = this.AddButton(150, 26, Language.Current.GetValue("ViewCityStructuresWindow_btnClose"), new ZenmevelButtonClickDelegate(() =>
    {
      Game.Instance.PlaySound("TabChange", SoundType.Interface);
      this.ShouldBeDrawnNextGUIFrame = false;
    }));
    this.EndRow();
    this.SetFromControls();
  }

  protected override void SubclassInit()
  {
  }

  public override void PerformPreGUILogic()
  {
    // Only forces the window hidden, on a server, at game start or during a multi-stage process;
    // it never shows it.
    bool mustHide = Game.Instance.ProcessMode == ProcessMode.MultiplayerServer || Game.Instance.RunStatus == RunStatus.GameStart || Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None;
    if (!mustHide)
      return;
    this.ShouldBeDrawnNextGUIFrame = false;
  }

  protected override bool SubclassPreRender()
  {
    this.CenterWindow();
    return base.SubclassPreRender();
  }

  public void SetSectionDisplay(string HeaderText, bool TryToRetainCurrentPage)
  {
    // Kept so that later page changes can rebuild the toolbar text.
    this.HeaderText = HeaderText;
    // The type list is re-read from the current settlement on every call.
    this.ResetCurrentStructures();
    // Fade-in restarts only when the window is freshly shown, not when it is refreshed in place.
    if (!TryToRetainCurrentPage)
      this.FadeInAmount = 0.0f;
    this.SetCurrentPage(!TryToRetainCurrentPage ? 0 : this.currentPage);
  }

  public void SetCurrentPage(int PageIndex)
  {
    this.currentPage = PageIndex;
    if (this.currentPage < 0)
      this.currentPage = 0;
    int currentItemsPerPage = this.CurrentItemsPerPage;
    // Example: 30 types at 24 per page gives ceil(1.25) = 2 pages. An empty list gives 0 pages, so
    // currentPage drops to -1 and entryIndex is clamped to 0 below.
    int pageCount = Mathf.CeilToInt((float) this.distinctStructureTypesList.Count / (float) currentItemsPerPage);
    if (this.currentPage >= pageCount)
      this.currentPage = pageCount - 1;
    int entryIndex = this.currentPage * currentItemsPerPage;
    if (entryIndex < 0)
      entryIndex = 0;
    // Passes the count remaining from this page's first entry; SetUpControls caps it at one page.
    this.SetUpControls(this.distinctStructureTypesList.Count - entryIndex);
    int previousPage = this.currentPage - 1;
    int nextPage = this.currentPage + 1;
    if (previousPage >= 0)
      this.btnPageBack.IsVisible = true;
    else
      this.btnPageBack.IsVisible = false;
    if (nextPage < pageCount)
      this.btnPageForward.IsVisible = true;
    else
      this.btnPageForward.IsVisible = false;
    this.btnUpLevel.IsVisible = true;
    this.ToolbarText = this.HeaderText;
    if (pageCount > 1)
    {
      // The page number is shown 1-based after the header, e.g. "Header    (2/3)".
      this.ToolbarText = string.Concat(new object[] { this.ToolbarText, "    (", this.currentPage + 1, "/", pageCount, ")" });
    }
    float x = 0.0f;
    float y = 0.0f;
    string MainText = "";
    for (int index = 0; index < this.referenceItems.Count; ++index)
    {
      // entryIndex advances for every button, and this guard skips any button past the end of the
      // list.
      if (entryIndex < this.distinctStructureTypesList.Count)
      {
        CityStructureTypeData distinctStructureTypes = this.distinctStructureTypesList[entryIndex];
        ZenmevelCraftingButton referenceItem = this.referenceItems[index];
        referenceItem.IsVisible = true;
        MainText = distinctStructureTypes.Name;
        GameImage texture = distinctStructureTypes.MenuIcon;
        referenceItem.Image = texture;
        referenceItem.MainText = MainText;
        referenceItem.MainTextCharacterSize = 13f;
        referenceItem.SetClickDelegate(this.AddDelegate(distinctStructureTypes));
        CityStructureTypeData dataForMouseover = distinctStructureTypes;
        // Shows a popup titled with the type name, with the description written into tooltipBuffer
        // and the buffer reset for its next use.
        referenceItem.SetClickDelegate(new ZenmevelButtonClickDelegate(() =>
        {
          dataForMouseover.WriteDescriptionForViewCityStructuresWindowTooltip(this.tooltipBuffer);
          Game.Instance.ShowPopup(dataForMouseover.Name, this.tooltipBuffer.GetStringAndResetForNextUpdate());
        }));
        // Tracks the furthest right and bottom edges of the entries to size the window.
        if (referenceItem.childBounds.xMax > x)
          x = referenceItem.childBounds.xMax;
        if (referenceItem.childBounds.yMax > y)
          y = referenceItem.childBounds.yMax;
      }
      ++entryIndex;
    }
    // Adds the width of each visible bottom button plus a 4-pixel gap; the window widens if this
    // row is wider than the grid.
    float bottomButtonsWidth = 0.0f;
    if (this.btnPageBack.IsVisible)
      bottomButtonsWidth += this.btnPageBack.childBounds.width + 4f;
    if (this.btnPageForward.IsVisible)
      bottomButtonsWidth += this.btnPageForward.childBounds.width + 4f;
    if (this.btnUpLevel.IsVisible)
      bottomButtonsWidth += this.btnUpLevel.childBounds.width + 4f;
    if (this.btnClose.IsVisible)
      bottomButtonsWidth += this.btnClose.childBounds.width + 4f;
    if (bottomButtonsWidth > x)
      x = bottomButtonsWidth;
    // Makes room for one row of bottom buttons plus a 4-pixel gap; the window height adds a
    // further 20.
    float y1 = y + (this.btnClose.childBounds.height + 4f);
    this.SetWidth(Mathf.CeilToInt(x));
    this.SetHeight(Mathf.CeilToInt(y1 + 20f));
    float y2 = y1 - this.btnClose.childBounds.height;
    // Buttons are placed right to left from the right edge, so on screen they read back, forward,
    // up-level, close.
    this.AlignBottomButton(this.btnClose, ref x, y2);
    this.AlignBottomButton(this.btnUpLevel, ref x, y2);
    this.AlignBottomButton(this.btnPageForward, ref x, y2);
    this.AlignBottomButton(this.btnPageBack, ref x, y2);
  }

  private void AlignBottomButton(ZenmevelButton Button, ref float x, float y)
  {
    if (!Button.IsVisible)
      return;
    // Example: x 800 and width 150 put the button at 650, and the next one ends at 646.
    x -= Button.childBounds.width;
    Button.childBounds.y = y;
    Button.childBounds.x = x;
    x = x - 4f;
  }

  protected override bool CustomHandleKeyboard(KeyBind Bind)
  {
    switch (Bind)
    {
      case KeyBind.Menu_Cancel:
        // Cancel is left to the popup while one is shown; otherwise the press is routed to
        // up-level, or to close if up-level is unusable.
        if (Popup.Instance.ShouldBeDrawnNextGUIFrame)
          return false;
        if (this.btnUpLevel.IsEnabled && this.btnUpLevel.IsVisible)
        {
          ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = this.btnUpLevel;
          return true;
        }
        if (!this.btnClose.IsEnabled || !this.btnClose.IsVisible)
          return false;
        ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = this.btnClose;
        return true;
      case KeyBind.Menu_ConfirmOrAction2:
        // Confirm is consumed unless a popup is open.
        return !Popup.Instance.ShouldBeDrawnNextGUIFrame;
      default:
        return false;
    }
  }

  private ZenmevelButtonClickDelegate AddDelegate(CityStructureTypeData Data)
  {
    return new ZenmevelButtonClickDelegate(() =>
    {
      // Clicks are ignored while a server response is pending.
      if (this.isWaitingOnResponseFromServer)
        return;
      Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetContinentIAmOnEvenIfNotInChunk();
    });
  }

  public int GetCountOfStructures()
  {
    // Counts every structure, duplicates of a type included, unlike the de-duplicated list;
    // returns 0 without a continent or settlement.
    Continent continentIaMOnEvenIfNotInChunk = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetContinentIAmOnEvenIfNotInChunk();
    if (continentIaMOnEvenIfNotInChunk == null)
      return 0;
    MacrogameLocation settlement = continentIaMOnEvenIfNotInChunk.GetSettlement();
    if (settlement == null)
      return 0;
    return settlement.CitySubData.Structures.Count;
  }

  public void ResetCurrentStructures()
  {
    this.distinctStructureTypesList.Clear();
    Continent continentIaMOnEvenIfNotInChunk = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetContinentIAmOnEvenIfNotInChunk();
    if (continentIaMOnEvenIfNotInChunk == null)
      return;
    MacrogameLocation settlement = continentIaMOnEvenIfNotInChunk.GetSettlement();
    if (settlement == null)
      return;
    for (int index = 0; index < settlement.CitySubData.Structures.Count; ++index)
    {
      CityStructure structure = settlement.CitySubData.Structures[index];
      CityStructureTypeData typeData = structure.TypeData;
      // De-duplicates by list membership, so each type appears once however many structures share
      // it.
      if (!this.distinctStructureTypesList.Contains(typeData))
        this.distinctStructureTypesList.Add(typeData);
    }
    // Entries are ordered by name; two entries with the same Type compare as equal.
    this.distinctStructureTypesList.Sort((leftItem, rightItem) =>
    {
      if (leftItem.Type == rightItem.Type)
        return 0;
      return leftItem.Name.CompareTo(rightItem.Name);
    });
  }

  public void ReceiveNotificationFromServerOfOrderPerformed()
  {
    this.isWaitingOnResponseFromServer = false;
    // Refreshes the list while keeping the current page where possible.
    this.SetSectionDisplay(Language.Current.GetValue("ViewCityStructuresWindow_Header"), true);
  }

  public void Show(bool IsCurrentlyInDeveloperHijinksWindowMode)
  {
    // Does nothing on a server, at game start, or when the entity's continent has no settlement.
    if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer || Game.Instance.RunStatus == RunStatus.GameStart)
      return;
    Continent continentIaMOnEvenIfNotInChunk = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetContinentIAmOnEvenIfNotInChunk();
    if (continentIaMOnEvenIfNotInChunk == null)
      return;
    MacrogameLocation settlement = continentIaMOnEvenIfNotInChunk.GetSettlement();
    if (settlement == null)
      return;
    this.ShouldBeDrawnNextGUIFrame = true;
    this.IsCurrentlyInDeveloperHijinksWindowMode = IsCurrentlyInDeveloperHijinksWindowMode;
    this.SetSectionDisplay(Language.Current.GetValue("ViewCityStructuresWindow_Header"), false);
  }

  public void Close()
  {
    // State is reset through ReinitializeForNewGame before the window is hidden.
    this.ReinitializeForNewGame();
    this.ShouldBeDrawnNextGUIFrame = false;
  }
}
