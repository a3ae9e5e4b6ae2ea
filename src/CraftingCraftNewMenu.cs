/*
 * A singleton crafting window lists the recipes that match a chosen category filter as pages of
 * crafting buttons, with page, up-level and close buttons beneath them. SetSectionDisplay stores
 * the filter and rebuilds the recipe list, and SetCurrentPage rebuilds the controls for one page
 * and sizes the window around them. Page size comes from the current screen size, so every rebuild
 * can change it. When the server reports a successful craft for the local player's entity, the
 * window refreshes and shows a centred success banner that fades out over three seconds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CraftingCraftNewMenu : AbstractZenmevelWindow
{
  /// <summary>
  /// Singleton: the constructor is private, and the page buttons' delegates call back through this
  /// field.
  /// </summary>
  public static CraftingCraftNewMenu Instance = new CraftingCraftNewMenu();

  private readonly ZenmevelCharacterDoubleBuffer tooltipBuffer = new ZenmevelCharacterDoubleBuffer();
  /// <summary>
  /// Countdown in seconds for the success banner. It is decremented each update while it is
  /// non-negative, and the banner is drawn while it is still non-negative.
  /// </summary>
  private float ShouldShowCraftingSuccessfulMessageForThisManyMoreSeconds = 0f;
  private string craftingSuccessfulMessageItemName = "";

  /// <summary>
  /// Recipes for the current filter, copied from AbilityTypeData's shared working list so that this
  /// window keeps its own copy.
  /// </summary>
  private List<AbilityTypeData> currentRecipes = new List<AbilityTypeData>();
  private CraftingKnownStatus currentKnownStatus = CraftingKnownStatus.AnyAndEvenShowHidden;
  private MaterialType currentMaterial = MaterialType.None;
  private CooldownType currentCooldown = CooldownType.None;
  private MagicElement currentElement = MagicElement.None;
  private CraftingWindowType currentCraftingWindowType = CraftingWindowType.EquipKnown;
  private CraftingCategoryMenu.CraftingCategory ParentCategory = CraftingCategoryMenu.CraftingCategory.Master;
  private string HeaderText = "";
  private int currentPage = 0;

  public bool ShowPopupOnNextRenderIfNeeded = false;

  private const int ButtonWidth = 360;
  private const int ButtonHeight = 70;
  private const int AbsoluteMaxRows = 8; //for legacy if someone uses the 480 window size then we do not want more than 8 rows.
  private ZenmevelButton btnPageBack = null;
  private ZenmevelButton btnPageForward = null;
  private ZenmevelButton btnUpLevel = null;
  private ZenmevelButton btnClose = null;
  /// <summary>
  /// One entry per crafting button on the current page, in layout order. SetUpControls rebuilds
  /// this list on every page change.
  /// </summary>
  private List<ZenmevelCraftingButton> referenceItems = new List<ZenmevelCraftingButton>();


  private CraftingCraftNewMenu()
  {
    this.AllowsDragging = false;
    this.IsWindowBackgroundDrawn = true;
    this.AllowsKeyboardNavigation = false;
  }
  
  protected override void SubclassReinitializeForNewGame()
  {
    this.ShouldShowCraftingSuccessfulMessageForThisManyMoreSeconds = 0f;
  }

  /// <summary>
  /// Stores the filter and header, rebuilds the recipe list, restarts the fade-in and always opens
  /// on the first page.
  /// </summary>
  public void SetSectionDisplay(CraftingCategoryMenu.CraftingCategory ParentCategory, string HeaderText, CraftingKnownStatus KnownStatus, MaterialType Material, CooldownType Cooldown, MagicElement Element, CraftingWindowType CraftingWindowType)
  {
    this.currentKnownStatus = KnownStatus;
    this.currentMaterial = Material;
    this.currentCooldown = Cooldown;
    this.currentElement = Element;
    this.currentCraftingWindowType = CraftingWindowType;
    this.ParentCategory = ParentCategory;
    this.HeaderText = HeaderText;
    this.ResetCurrentRecipes();
    this.FadeInAmount = 0f;
    this.SetCurrentPage(0);
  }

  /// <summary>
  /// Fills AbilityTypeData's shared static working list, copies its entries here, then empties the
  /// shared list.
  /// </summary>
  public void ResetCurrentRecipes()
  {
    this.currentRecipes.Clear();
    AbilityTypeData.FillWorkingCraftingRecipeData(this.currentKnownStatus, currentMaterial, currentCooldown, currentElement, 1);
    for (int i = 0; i < AbilityTypeData.workingCraftingRecipeData.Count; i++)
      this.currentRecipes.Add(AbilityTypeData.workingCraftingRecipeData[i]);
    AbilityTypeData.workingCraftingRecipeData.Clear();
  }

  /// <summary>
  /// Keeps the current page; SetCurrentPage clamps it if the recipe count has since shrunk.
  /// </summary>
  public void Refresh()
  {
    this.ResetCurrentRecipes();
    this.SetCurrentPage(this.currentPage);
  }

  /// <summary>
  /// Clamps PageIndex into range, rebuilds the controls, and fills each button with its recipe's
  /// status. For example, 40 recipes at 32 per page gives 2 pages. With no recipes, numPages is 0,
  /// so currentPage becomes -1 and startingIndex is clamped back to 0.
  /// </summary>
  public void SetCurrentPage(int PageIndex)
  {
    this.currentPage = PageIndex;
    if (currentPage < 0)
      currentPage = 0;
    int numPerPage = this.CurrentItemsPerPage;
    int numPages = Mathf.CeilToInt((float)currentRecipes.Count / (float)numPerPage);
    if (currentPage >= numPages)
      currentPage = numPages - 1;

    int startingIndex = currentPage * numPerPage;
    if (startingIndex < 0)
      startingIndex = 0;

    // Must run before the bottom buttons are touched below, because it recreates them and replaces
    // the references.
    SetUpControls(this.currentRecipes.Count - startingIndex);

    int pageBack = currentPage - 1;
    int pageForward = currentPage + 1;
    if (pageBack >= 0)
      this.btnPageBack.IsVisible = true;
    else
      this.btnPageBack.IsVisible = false;
    if (pageForward < numPages)
      this.btnPageForward.IsVisible = true;
    else
      this.btnPageForward.IsVisible = false;
    // The up-level button is hidden only when ParentCategory equals Length.
    if (this.ParentCategory != CraftingCategoryMenu.CraftingCategory.Length)
      this.btnUpLevel.IsVisible = true;
    else
      this.btnUpLevel.IsVisible = false;

    ToolbarText = HeaderText;
    if (numPages > 1)
      ToolbarText = ToolbarText + "    (" + (currentPage + 1) + "/" + numPages + ")";

    float maxX = 0f;
    float maxY = 0f;
    string cachedDisplayName = "";
    int cachedCurrentTier = 0;
    int cachedMaxTier = 0;
    bool cachedHasPrereq = false;
    for (int i = 0; i < referenceItems.Count; i++)
    {
      // SetUpControls creates no more buttons than the recipes remaining, so this check only
      // guards the index.
      if (startingIndex < this.currentRecipes.Count)
      {
        AbilityTypeData checkData = this.currentRecipes[startingIndex];
        ZenmevelCraftingButton button = referenceItems[i];
        button.IsVisible = true;
        cachedCurrentTier = checkData.GetTierOnLocalClientContinent_NonSim();
        cachedMaxTier = checkData.GetHighestPossibleTier();
        cachedHasPrereq = checkData.GetHasPrerequisiteBeenUnlockedOnContinent_NonSim();
        // Shows the name of the next tier, the one that crafting would produce.
        cachedDisplayName = checkData.GetAbilityName(cachedCurrentTier+1);
        button.MainText = cachedDisplayName;
        // The button counts as craftable only when the prerequisite is unlocked, a higher tier
        // still exists and all materials are unlocked; otherwise it gets no image or style.
        if (cachedHasPrereq && cachedCurrentTier < cachedMaxTier && checkData.GetHaveAllCraftingMaterialsBeenUnlocked(1))
        {
          button.Image = checkData.Icon;
          button.Style = Game.defButton;
          button.ErrorText = "";
          // In trial mode the next tier may not exceed 2. For example, current tier 2 makes the
          // next tier 3, so the trial limit message is shown.
          if (Game.Instance.IsTrialModeEffective && cachedCurrentTier + 1 > 2)
          {
            button.ErrorText = Language.Current.GetValue("Crafting_MaxTierReachedForTrial");
            button.ErrorColor = ColorMath.LightRed;
            button.SetClickDelegate(null);
          }
          else if (checkData.CanCraftingBePerformed(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity))
          {
            if (cachedMaxTier > 1)
              button.ErrorText = string.Format(Language.Current.GetValue("Crafting_ReadyToCraftTier"), cachedCurrentTier + 1); 
            else
              button.ErrorText = Language.Current.GetValue("Crafting_ReadyToBeCrafted");
            button.ErrorColor = ColorMath.LightGreen;
          }
          else
          {
            button.ErrorText = string.Format(Language.Current.GetValue("Crafting_MissingNeededMaterials"), checkData.GetNumberOfMissingCraftingMaterials(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity));
            button.ErrorColor = ColorMath.LightRed;
          }
        }
        else
        {
          button.Image = null;
          button.Style = null;
          // Locked materials take priority. Next, if the prerequisite is met, the craftable test
          // can only have failed on tier, so the recipe is already at its highest tier.
          if (!checkData.GetHaveAllCraftingMaterialsBeenUnlocked(1))
          {
            button.ErrorText = Language.Current.GetValue("Crafting_MaterialsNotYetUnlocked");
            button.ErrorColor = ColorMath.LightRed;
          }
          else if (cachedHasPrereq)
          {
            button.ErrorText = Language.Current.GetValue("Crafting_AlreadyKnown");
            button.ErrorColor = ColorMath.Gray;
          }
          else
          {
            button.ErrorText = Language.Current.GetValue("Crafting_PrerequisiteMissing");
            button.ErrorColor = ColorMath.LightRed;
          }
        }
        // The delegate captures this iteration's recipe, so each button opens the description for
        // its own entry.
        AbilityTypeData dataForMouseover = checkData;
        button.SetClickDelegate(delegate
        {
          CraftingItemDescriptionWindow.Instance.Show(this.currentCraftingWindowType, dataForMouseover);
        });

        // Tracks the far right and bottom edges of the button area, for sizing the window.
        if (button.childBounds.xMax > maxX)
          maxX = button.childBounds.xMax;
        if (button.childBounds.yMax > maxY)
          maxY = button.childBounds.yMax;
      }
      startingIndex++;
    }

    //now do the buttons at the bottom
    float buttonsX = 0f;
    if (btnPageBack.IsVisible)
      buttonsX += btnPageBack.childBounds.width + 4f;
    if (btnPageForward.IsVisible)
      buttonsX += btnPageForward.childBounds.width + 4f;
    if (btnUpLevel.IsVisible)
      buttonsX += btnUpLevel.childBounds.width + 4f;
    if (btnClose.IsVisible)
      buttonsX += btnClose.childBounds.width + 4f;
    if (buttonsX > maxX)
      maxX = buttonsX;
    // Adds room for the bottom row, then 20 more pixels of window height.
    maxY += btnClose.childBounds.height + 4f;

    this.SetWidth(Mathf.CeilToInt(maxX));
    this.SetHeight(Mathf.CeilToInt(maxY + 20f));
    //subtract the height because we are at this max, and what we want is just to tell where the button starts
    maxY -= btnClose.childBounds.height;
    // Lays the buttons out right to left from maxX, so Close sits at the far right. For example,
    // with maxX 740 and 150-wide buttons, Close starts at 590 and the up-level button at 436.
    AlignBottomButton(btnClose, ref maxX, maxY);
    AlignBottomButton(btnUpLevel, ref maxX, maxY);
    AlignBottomButton(btnPageForward, ref maxX, maxY);
    AlignBottomButton(btnPageBack, ref maxX, maxY);
  }

  /// <summary>
  /// Visible buttons are placed with their right edge at x; x then moves left past the button and a
  /// 4-pixel gap. Hidden buttons take no space.
  /// </summary>
  private void AlignBottomButton(ZenmevelButton Button, ref float x, float y)
  {
    if (Button.IsVisible)
    {
      x -= Button.childBounds.width;
      Button.childBounds.y = y;
      Button.childBounds.x = x;
      x -= 4f;
    }
  }

  /// <summary>
  /// Reacts only off the multiplayer server, only for the local player's controlled entity and only
  /// while this window is shown. It refreshes after both success and failure, so the button
  /// statuses update.
  /// </summary>
  public void ReceiveNotificationOfCraftingPerformedFromServer(GameEntity UsingEntity, AbilityTypeData AbilityThatWasCrafted, bool WasSuccessful)
  {
    if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && UsingEntity == Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity)
    {
      if (this.ShouldBeDrawnNextGUIFrame)
      {
        if (WasSuccessful)
        {
          int currentTier = AbilityThatWasCrafted.GetTierOnLocalClientContinent_NonSim();
          // Tier 0 is raised to 1 before the crafted item's description is written.
          if (currentTier < 1)
            currentTier = 1;
          AbilityThatWasCrafted.WriteCraftingDescriptionTo(null, this.tooltipBuffer, false, null, currentTier, true);
          this.ShouldShowCraftingSuccessfulMessageForThisManyMoreSeconds = 3f;
          this.craftingSuccessfulMessageItemName = this.tooltipBuffer.GetStringAndResetForNextUpdate();
        }


        this.Refresh();
      }
    }
  }

  public override void SubclassUpdateNonSim(bool ThisWindowShouldActuallyBeDrawing)
  {
    if (this.ShouldShowCraftingSuccessfulMessageForThisManyMoreSeconds >= 0f)
      this.ShouldShowCraftingSuccessfulMessageForThisManyMoreSeconds -= Game.Instance.GameDeltaTime;
  }

  protected override void SubclassCustomRender(UnityRenderer R)
  {    
    if (this.ShouldShowCraftingSuccessfulMessageForThisManyMoreSeconds >= 0f)
    {
      // Opacity falls from 1 to 0 as the countdown runs down; 1.5 seconds left gives an alpha of
      // 0.5.
      float alpha = this.ShouldShowCraftingSuccessfulMessageForThisManyMoreSeconds / 3f;
      string textToDraw = string.Format(Language.Current.GetValue("CraftingInterface_CraftingSuccessfulMessage"), this.craftingSuccessfulMessageItemName);
      ZenmevelSize size = R.MeasureSpriteText(textToDraw, BitmapFontType.SommetBlackGradient, 32f);
      ZenmevelRectangle drawPoint;
      // The right shifts halve the sizes, centring the text on the screen.
      drawPoint.X = Game.Instance.ActualWidth >> 1;
      drawPoint.Y = Game.Instance.ActualHeight >> 1;
      drawPoint.X -= (size.Width >> 1);
      drawPoint.Y -= (size.Height >> 1);
      drawPoint.Width = size.Width;
      drawPoint.Height = size.Height;

      ZenmevelRectangle backingBox = new ZenmevelRectangle();
      // The backing bar spans the screen width minus 10 pixels on each side and is 20 pixels
      // taller than the text. It is centred vertically and drawn as a thick horizontal line
      // through its centre.
      backingBox.X = 10;
      backingBox.Width = Game.Instance.ActualWidth - (backingBox.X << 1);
      backingBox.Height = drawPoint.Height + 20;
      backingBox.Y = (Game.Instance.ActualHeight >> 1);
      backingBox.Y -= backingBox.Height >> 1;
      R.DrawLineHorizontal(backingBox.Left, backingBox.Right, backingBox.CenterY, (float)(backingBox.Height >> 1),
        ColorMath.FromAlphaAndColor(ColorMath.Black, alpha),
        DrawIn.ScreenUnits, DrawLayer.GUI_TooltipBars);
      R.DrawSpriteText(textToDraw, drawPoint.X, drawPoint.Y, 32f, ColorMath.FromAlphaAndColor(ColorMath.White, alpha), BitmapFontType.SommetBlackGradient, DrawIn.ScreenUnits, DrawLayer.GUI_TooltipBars);
    }
  }

  private int CurrentNumberOfRows
  {
    get
    {
      // Leaves 210 pixels of vertical margin. For example, height 720 gives 510/70 = 7 rows, while
      // height 1080 gives 12, which is capped to 8.
      int maxRows = (Game.Instance.ActualHeight - 210) / ButtonHeight;
      if (maxRows > AbsoluteMaxRows)
        maxRows = AbsoluteMaxRows;

      return maxRows;
    }
  }
  private int CurrentNumberOfColumns
  {
    get
    {
      // Each column takes the button width plus 10 pixels, after an 80-pixel margin. For example,
      // width 1920 gives 1840/370 = 4 columns.
      return (Game.Instance.ActualWidth - 80) / (ButtonWidth + 10);
    }
  }

  private int CurrentItemsPerPage
  {
    get
    {
      return this.CurrentNumberOfColumns * this.CurrentNumberOfRows;
    }
  }


  /// <summary>
  /// Clears the window's content and rebuilds it: a grid of crafting buttons that starts a new
  /// column after every CurrentNumberOfRows buttons, then the bottom button row. Only as many
  /// crafting buttons as remaining recipes are created, up to one page.
  /// </summary>
  private void SetUpControls(int NumberOfItemsNeeded)
  {
    ClearAndResetWindowContent();

    this.referenceItems.Clear();
    int numRows = this.CurrentNumberOfRows;

    BeginUnionedArea();
    int itemsPerPage = this.CurrentItemsPerPage;
    if (itemsPerPage > NumberOfItemsNeeded)
      itemsPerPage = NumberOfItemsNeeded;
    int currentRowSinceLastNewColumn = 0;
    for (int i = 0; i < itemsPerPage; i++)
    {
      if (currentRowSinceLastNewColumn == numRows)
      {
        currentRowSinceLastNewColumn = 0;
        EndLayoutColumnAndStartAnother();
      }
      this.referenceItems.Add(AddCraftingButton(CraftingCraftNewMenu.ButtonWidth, CraftingCraftNewMenu.ButtonHeight, "", null));
      currentRowSinceLastNewColumn++;
    }
    EndUnionedArea();
    BeginRow();
    this.btnPageBack = AddButton(150, 26,
      Language.Current.GetValue("CraftingMen_btnPageBack"),
      delegate
      {
        Game.Instance.PlaySound("TabChange", SoundType.Interface);
        CraftingCraftNewMenu.Instance.SetCurrentPage(CraftingCraftNewMenu.Instance.currentPage - 1);
      });
    this.btnPageForward = AddButton(150, 26,
      Language.Current.GetValue("CraftingMen_btnPageForward"),
      delegate
      {
        Game.Instance.PlaySound("TabChange", SoundType.Interface);
        CraftingCraftNewMenu.Instance.SetCurrentPage(CraftingCraftNewMenu.Instance.currentPage + 1);
      });
    this.btnUpLevel = AddButton(150, 26,
     Language.Current.GetValue("CraftingMen_btnUpLevel"),
      new ZenmevelButtonClickDelegate(this.HandleUpLevelClick));
    this.btnClose = AddButton(150, 26,
     Language.Current.GetValue("CraftingMen_btnClose"),
     new ZenmevelButtonClickDelegate(this.HandleCloseClick));

    EndRow();

    SetFromControls();
  }


  protected override void SubclassInit()
  { }



  public override void PerformPreGUILogic()
  {
    // Hides the window when the game is not running outside a multiplayer server, or whenever a
    // multi-stage process is active.
    bool timeToHide = (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.RunStatus != RunStatus.Running)
      || Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None;

    if (timeToHide)
      this.ShouldBeDrawnNextGUIFrame = false;
  }

  protected override void SubclassPreShow()
  { }

  protected override bool SubclassPreRender()
  {
    this.CenterWindow();
    // One-shot flag: it is cleared before the opt-out popup is raised, so the popup fires at most
    // once each time the flag is set.
    if (this.ShowPopupOnNextRenderIfNeeded)
    {
      this.ShowPopupOnNextRenderIfNeeded = false;
      Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PopUpOptOutDoNotWorryMessageIfLocalPlayer(OptOutType.PlayerJustOpenedLearnNewSpellMenu);
    }
    return base.SubclassPreRender();
  }

  private void HandleUpLevelClick()
  {
    Game.Instance.PlaySound("TabChange", SoundType.Interface);
    // Reopens the parent category menu on its current page without re-running its pre-show step,
    // then hides this window.
    CraftingCategoryMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
    CraftingCategoryMenu.Instance.NeedsPreShow = false;
    CraftingCategoryMenu.Instance.SetSectionDisplayButKeepCurrentPage(this.ParentCategory);
    this.ShouldBeDrawnNextGUIFrame = false;
  }

  private void HandleCloseClick()
  {
    Game.Instance.PlaySound("TabChange", SoundType.Interface);
    this.ShouldBeDrawnNextGUIFrame = false;
  }

  protected override bool CustomHandleKeyboard(KeyBind Bind)
  {
    switch (Bind)
    {
      // Cancel goes to the description window first if it is open. Otherwise it goes up a level if
      // that button is usable, or else closes this window.
      case KeyBind.Menu_Cancel:
        if (CraftingItemDescriptionWindow.Instance.ShouldBeDrawnNextGUIFrame)
          return false;
        if (this.btnUpLevel.IsEnabled && this.btnUpLevel.IsVisible)
        {
          this.HandleUpLevelClick();
          return true;
        }
        else if (this.btnClose.IsEnabled && this.btnClose.IsVisible)
        {
          this.HandleCloseClick();
          return true;
        }
        return false;
      // Consumed here unless the description window is open and should handle it.
      case KeyBind.Menu_ConfirmOrAction2:
        if (CraftingItemDescriptionWindow.Instance.ShouldBeDrawnNextGUIFrame)
          return false;
        return true;
      default: return false;
    }
  }
}
