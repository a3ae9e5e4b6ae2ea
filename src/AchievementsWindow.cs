/*
 * Singleton window that lists every displayed achievement in a grid, with local completion date,
 * optional Steam status, icon, name and description. SubclassInit lays out a row of tab labels,
 * then registers the grid and a summary label under the Achievements tab through
 * StartAddingControlsToTab and AddControlToCurrentTab, which file controls into a per-tab list.
 * Show and SwitchToTab hide every registered control and reveal one tab's list, and revealing the
 * Achievements tab rebuilds the grid rows from Achievement data and the completion records in game
 * settings. The OK button, Close and the Menu_Cancel binding all hide the window by clearing
 * ShouldBeDrawnNextGUIFrame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AchievementsWindow : AbstractZenmevelWindow
{
  private const int MAXIMUM_HIGH_SCORES_TO_SHOW = 20;
  private const int GRID_HEIGHT = 395;
  private const AchievementsWindow.AchievementsWindowTab DEFAULT_TAB = AchievementsWindow.AchievementsWindowTab.Achievements;
  private AchievementsWindow.AchievementsWindowTab currentTab = AchievementsWindow.AchievementsWindowTab.Achievements;
  /// <summary>
  /// One slot per tab, indexed by the tab's enum value.
  /// </summary>
  private readonly ZenmevelButton[] tabButtons = new ZenmevelButton[1];
  /// <summary>
  /// Per-tab control lists; every control listed here is hidden whenever any tab is shown, and only
  /// the shown tab's list is made visible again.
  /// </summary>
  private Dictionary<AchievementsWindow.AchievementsWindowTab, List<AbstractZenmevelControl>> tabSpecificControls = new Dictionary<AchievementsWindow.AchievementsWindowTab, List<AbstractZenmevelControl>>();
  /// <summary>
  /// Target list for AddControlToCurrentTab; its key only exists after StartAddingControlsToTab, so
  /// adding a control before that call throws KeyNotFoundException.
  /// </summary>
  private AchievementsWindow.AchievementsWindowTab tabCurrentlyAddingControlsTo = AchievementsWindow.AchievementsWindowTab.Achievements;
  private ZenmevelGrid achievementsGrid = null;
  private ZenmevelLabel achievementsSummaryLabel = null;
  private ZenmevelButton closeButton = null;
  /// <summary>
  /// Single shared instance; the constructor is private.
  /// </summary>
  public static AchievementsWindow Instance = new AchievementsWindow();

  private AchievementsWindow()
  {
    this.AllowsDragging = false;
    this.SuppressesGameHUD = true;
  }

  protected override void SubclassReinitializeForNewGame()
  {
  }

  private void SwitchToTab(AchievementsWindow.AchievementsWindowTab NewTab, bool IsForPreShow)
  {
    // Returns early when the tab is already current, unless IsForPreShow forces the hide, show and
    // grid rebuild anyway.
    if (this.currentTab == NewTab && !IsForPreShow)
      return;
    // The outgoing tab's button gets its default colour back before the new tab's button is
    // highlighted yellow.
    this.tabButtons[(int) this.currentTab].RevertTextColorToDefault();
    this.currentTab = NewTab;
    this.tabButtons[(int) this.currentTab].TextColor = ColorMath.Yellow;
    this.HideAllTabSpecificElements();
    // Closes any expanded dropdown or active textbox so it does not stay open once its tab's
    // controls are hidden.
    ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
    this.ShowElementsForTab(this.currentTab);
  }

  private void StartAddingControlsToTab(AchievementsWindow.AchievementsWindowTab Tab)
  {
    this.tabCurrentlyAddingControlsTo = Tab;
    // The list is created once; calling again for the same tab appends to the existing list.
    if (!this.tabSpecificControls.ContainsKey(this.tabCurrentlyAddingControlsTo))
      this.tabSpecificControls.Add(this.tabCurrentlyAddingControlsTo, new List<AbstractZenmevelControl>());
    this.StartNewAlternateContentForUnionedArea();
  }

  private void AddControlToCurrentTab(AbstractZenmevelControl Control)
  {
    this.tabSpecificControls[this.tabCurrentlyAddingControlsTo].Add(Control);
  }

  private void HideAllTabSpecificElements()
  {
    foreach (KeyValuePair<AchievementsWindow.AchievementsWindowTab, List<AbstractZenmevelControl>> tabControls in this.tabSpecificControls)
    {
      foreach (AbstractZenmevelControl current in tabControls.Value)
        current.IsVisible = false;
    }
  }

  private void ShowElementsForTab(AchievementsWindow.AchievementsWindowTab Tab)
  {
    // Throws KeyNotFoundException for a tab that SubclassInit never registered.
    List<AbstractZenmevelControl> tabSpecificControl = this.tabSpecificControls[Tab];
    foreach (AbstractZenmevelControl current in tabSpecificControl)
      current.IsVisible = true;
    // Only the Achievements tab has data to refresh, and it is rebuilt on every showing so
    // completions made since the last showing appear.
    if (Tab != AchievementsWindow.AchievementsWindowTab.Achievements)
      return;
    this.PopulateAchievementsGrid();
  }

  protected override void SubclassInit()
  {
    ZenmevelLabel label = null;
    this.BeginRow();
    // Adds one label per tab value below Length, with text looked up under
    // "AchievementsWindowTab_" plus the enum name, e.g. "AchievementsWindowTab_Achievements";
    // label ends up holding the last one, which is centred further down.
    for (AchievementsWindow.AchievementsWindowTab achievementsWindowTab = AchievementsWindow.AchievementsWindowTab.Achievements; achievementsWindowTab < AchievementsWindow.AchievementsWindowTab.Length; ++achievementsWindowTab)
      label = this.AddLabel(120, 26, Language.Current.GetValue("AchievementsWindowTab_" + achievementsWindowTab.ToString()), BitmapFontType.SommetBlackOutline, 13f);
    this.EndRow();
    this.EndLayoutHorizontalSectionAndStartAnother();
    this.BeginUnionedArea();
    this.StartAddingControlsToTab(AchievementsWindow.AchievementsWindowTab.Achievements);
    int completeColumnWidth = 90;
    int iconColumnWidth = 68;
    int nameColumnWidth = 190;
    int descriptionColumnWidth = 320;
    // Grid width is the sum of the column widths plus a 2-pixel gap after each column but the
    // last: with Steam running 92 + 92 + 70 + 192 + 320 = 766, without it 674.
    int width = completeColumnWidth + 2 + (Steamworks.IsRunning ? completeColumnWidth + 2 : 0) + iconColumnWidth + 2 + nameColumnWidth + 2 + descriptionColumnWidth;
    this.AddControlToCurrentTab(this.achievementsGrid = this.AddZenmevelGrid(width, 395));
    // Header row; cells are added in the same order as their column definitions, so each header
    // cell lines up with its column.
    ZenmevelGridRow row1 = this.achievementsGrid.AddRow();
    row1.MinimumHeight = 20;
    row1.MaximumHeight = 60;
    ZenmevelGridCell cell1 = row1.AddCell(Language.Current.GetValue("Achievements_Complete"), true);
    cell1.ForegoundColor = ColorMath.LightYellow;
    cell1.BackgroundColor = Color.black;
    ZenmevelGridColumnDefinition gridColumnDefinition1 = this.achievementsGrid.AddColumn();
    gridColumnDefinition1.MinimumWidth = completeColumnWidth;
    gridColumnDefinition1.MaximumWidth = completeColumnWidth;
    // The Steam column exists only while Steamworks is running; PopulateAchievementsGrid checks
    // the same flag so row cells stay aligned with the header.
    if (Steamworks.IsRunning)
    {
      ZenmevelGridCell cell2 = row1.AddCell(Language.Current.GetValue("Achievements_Steam"), true);
      cell2.ForegoundColor = ColorMath.LightYellow;
      cell2.BackgroundColor = Color.black;
      ZenmevelGridColumnDefinition gridColumnDefinition2 = this.achievementsGrid.AddColumn();
      gridColumnDefinition2.MinimumWidth = completeColumnWidth;
      gridColumnDefinition2.MaximumWidth = completeColumnWidth;
    }
    // The icon column has an empty header.
    ZenmevelGridCell cell3 = row1.AddCell("", true);
    ZenmevelGridColumnDefinition gridColumnDefinition3 = this.achievementsGrid.AddColumn();
    gridColumnDefinition3.MinimumWidth = iconColumnWidth;
    gridColumnDefinition3.MaximumWidth = iconColumnWidth;
    ZenmevelGridCell cell4 = row1.AddCell(Language.Current.GetValue("Achievements_Name"), true);
    cell4.ForegoundColor = ColorMath.LightYellow;
    cell4.BackgroundColor = Color.black;
    ZenmevelGridColumnDefinition gridColumnDefinition4 = this.achievementsGrid.AddColumn();
    gridColumnDefinition4.MinimumWidth = nameColumnWidth;
    gridColumnDefinition4.MaximumWidth = nameColumnWidth;
    ZenmevelGridCell cell5 = row1.AddCell(Language.Current.GetValue("Achievements_Description"), true);
    cell5.ForegoundColor = ColorMath.LightYellow;
    cell5.BackgroundColor = Color.black;
    ZenmevelGridColumnDefinition gridColumnDefinition5 = this.achievementsGrid.AddColumn();
    gridColumnDefinition5.MinimumWidth = descriptionColumnWidth;
    gridColumnDefinition5.MaximumWidth = descriptionColumnWidth;
    // The summary spans the full grid width; its text is filled in by PopulateAchievementsGrid.
    this.AddControlToCurrentTab(this.achievementsSummaryLabel = this.AddLabel(width, 20, "", BitmapFontType.SommetBlackOutline, 13f));
    // Not registered to any tab, so tab switches never hide it; clicking it hides the window.
    this.closeButton = this.AddButton(200, 26, Language.Current.GetValue("OK"), () => this.ShouldBeDrawnNextGUIFrame = false);
    this.SetFromControls();
    // Centres the tab label within the window, e.g. an 800-wide window and the 120-wide label give
    // x = 400 - 60 = 340.
    label.childBounds.x = this.Bounds.width / 2f - label.childBounds.width / 2f;
    label.CenterHorizontally = true;
  }

  protected override void SubclassPreShow()
  {
    // Pins the close button to the bottom-right corner of the window bounds.
    this.closeButton.childBounds.y = this.Bounds.height - this.closeButton.childBounds.height;
    this.closeButton.childBounds.x = this.Bounds.width - this.closeButton.childBounds.width;
    this.CenterWindow();
  }

  protected override bool SubclassPreRender()
  {
    this.CenterWindow();
    return true;
  }

  public void Show(AchievementsWindow.AchievementsWindowTab Tab)
  {
    // Does nothing while the window is already showing, so the requested tab is ignored in that
    // case.
    if (this.ShouldBeDrawnNextGUIFrame)
      return;
    // PreShow runs only before the first showing.
    if (!this.HasInitialized)
      this.PreShow();
    this.ShouldBeDrawnNextGUIFrame = true;
    this.currentTab = Tab;
    // Hides every tab's controls first, so only the requested tab's controls end up visible.
    this.HideAllTabSpecificElements();
    this.ShowElementsForTab(this.currentTab);
  }

  private void PopulateAchievementsGrid()
  {
    // Clears from row 1, past the header row built in SubclassInit, so rows from an earlier
    // showing do not pile up.
    this.achievementsGrid.ClearRowCellContents(1, true);
    bool isComplete = false;
    bool isSteamComplete = false;
    int completedCount = 0;
    int totalCount = 0;
    int otherCount = 0;
    int otherCompleted = 0;
    int goldCount = 0;
    int silverCount = 0;
    int goldCompleted = 0;
    int silverCompleted = 0;
    List<AchievementsWindow.AchievementStatus> achievementStatusList = new List<AchievementsWindow.AchievementStatus>();
    AchievementType key;
    Achievement achievement;
    // Walks types in display order; types absent from Achievement.Achievements or not marked for
    // display are skipped and left out of the total.
    for (int index2 = 0; index2 < Achievement.AchievementTypesInDisplayOrder.Count; ++index2)
    {
      key = Achievement.AchievementTypesInDisplayOrder[index2];
      if (Achievement.Achievements.ContainsKey(key))
      {
        achievement = Achievement.Achievements[key];
        if (achievement.IsToBeDisplayed)
        {
          isComplete = false;
          isSteamComplete = false;
          // Local completion is keyed by achievement type, and its value is the completion date
          // read below.
          if (Game.Instance.GameSettings.AllTimeStatistics.Achievements.ContainsKey(achievement.Type))
          {
            isComplete = true;
            ++completedCount;
          }
          // Steam completion is tracked separately and does not count toward completedCount.
          if (Game.Instance.GameSettings.CompletedAchievementsSteam.ContainsKey(achievement.Type))
            isSteamComplete = true;
          // Incomplete entries get DateTime.Now as a date the grid never shows, because the date
          // cell is written only for completed entries.
          achievementStatusList.Add(new AchievementsWindow.AchievementStatus(isComplete, isComplete ? Game.Instance.GameSettings.AllTimeStatistics.Achievements[achievement.Type] : DateTime.Now, isSteamComplete, achievement));
          ++totalCount;
          switch (achievement.Level)
          {
            case AchievementLevel.Gold:
              ++goldCount;
              if (isComplete)
              {
                ++goldCompleted;
                break;
              }
              break;
            case AchievementLevel.Silver:
              ++silverCount;
              if (isComplete)
              {
                ++silverCompleted;
                break;
              }
              break;
            default:
              ++otherCount;
              if (isComplete)
              {
                ++otherCompleted;
                break;
              }
              break;
          }
        }
      }
    }
    // Produces text like "12/40 " followed by the localized total label; only local completions
    // are counted.
    this.achievementsSummaryLabel.SetText(completedCount.ToString() + "/" + totalCount + " " + Language.Current.GetValue("Achievements_Header_Total"));
    foreach (AchievementsWindow.AchievementStatus achievementStatus in achievementStatusList)
    {
      ZenmevelGridRow row = this.achievementsGrid.AddRow();
      row.MinimumHeight = 20;
      row.MaximumHeight = 200;
      // ToShortDateString formats by the current culture; incomplete rows leave the cell empty.
      ZenmevelGridCell cell1 = row.AddCell(achievementStatus.Complete ? achievementStatus.CompletionDate.ToShortDateString() : "", BitmapFontType.SommetBlackOutline, 10f);
      if (achievementStatus.Complete)
        cell1.ForegoundColor = ColorMath.LightGreen;
      // Mirrors the header's Steam condition so this row has the same number of cells as the
      // header.
      if (Steamworks.IsRunning)
      {
        ZenmevelGridCell cell2 = row.AddCell(achievementStatus.SteamComplete ? Language.Current.GetValue("Yes") : "", BitmapFontType.SommetBlackOutline, 10f);
      }
      // Icon is already the on or off image chosen by AchievementStatus.
      ZenmevelGridCell cell3 = row.AddCell(achievementStatus.Icon);
      ZenmevelGridCell cell4 = row.AddCell(achievementStatus.Achievement.Name, BitmapFontType.SommetBlackOutline, 11f);
      if (achievementStatus.Complete)
        cell4.ForegoundColor = ColorMath.LightGreen;
      ZenmevelGridCell cell5 = row.AddCell(achievementStatus.Achievement.Description, BitmapFontType.SommetBlackOutline, 11f);
      if (achievementStatus.Complete)
        cell5.ForegoundColor = ColorMath.LightGreen;
    }
  }

  public void Close()
  {
    this.ShouldBeDrawnNextGUIFrame = false;
  }

  protected override bool CustomHandleKeyboard(KeyBind Bind)
  {
    // Only Menu_Cancel is handled; returning false leaves every other binding to the caller.
    if (Bind != KeyBind.Menu_Cancel)
      return false;
    this.Close();
    return true;
  }

  /// <summary>
  /// Per-row snapshot of an achievement's local and Steam completion, built once per grid rebuild.
  /// </summary>
  public class AchievementStatus
  {
    public System.DateTime CompletionDate;
    public GameImage Icon;
    public bool Complete;
    public bool SteamComplete;
    public Achievement Achievement;

    public AchievementStatus(bool Complete, System.DateTime CompletionDate, bool SteamComplete, Achievement Achievement)
    {
      this.Achievement = Achievement;
      this.Complete = Complete;
      this.CompletionDate = CompletionDate;
      this.SteamComplete = SteamComplete;
      // Completed entries show OnImage, incomplete ones OffImage.
      this.Icon = this.Complete ? Achievement.OnImage : Achievement.OffImage;
    }
  }

  /// <summary>
  /// Length is a count, not a tab; it is the loop bound in SubclassInit, so new tabs go before it.
  /// </summary>
  public enum AchievementsWindowTab
  {
    Achievements,
    Length,
  }
}
