/*
 * Shows a singleton window with a paged grid of crafting recipes, filtered by known status,
 * material, cooldown and element. SetSectionDisplay stores the filter, and ResetCurrentRecipes
 * copies the matching recipes out of a shared working list. SetCurrentPage then rebuilds the
 * controls for one page through SetUpControls, fills the recipe buttons, sizes the window and
 * right-aligns the bottom buttons. Clicking a recipe opens the description window. A server notice
 * of a successful craft starts a fading message at screen centre, counted down in
 * SubclassUpdateNonSim and drawn in SubclassCustomRender, and PerformPreGUILogic hides the window
 * outside active play.
 */
using Zenmevel.Universal;
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmevel.Universal;

public class CraftingEquipKnownMenu : AbstractZenmevelWindow
{
    #region Constructor and Singleton

    #region Constructors
        /// <summary>
        /// Private, so the static Instance is the only object created. Dragging and keyboard
        /// navigation are switched off, and the window background is drawn.
        /// </summary>
        private CraftingEquipKnownMenu(){
            this.AllowsDragging = false;
            this.IsWindowBackgroundDrawn = true;
            this.AllowsKeyboardNavigation = false;
    }
    #endregion Constructors

    #region Singleton
    /// <summary>
    /// Built when the type is first used. Every button handler below goes through this field rather
    /// than through a local reference.
    /// </summary>
    public static CraftingEquipKnownMenu Instance = new CraftingEquipKnownMenu();
    #endregion Singleton

    #endregion Constructor and Singleton

    #region Data Members
        public const float CRAFTING_SUCCESSFUL_MESSAGE_TIME = 3.0f;
        public const BitmapFontType CRAFTING_SUCCESSFUL_MESSAGE_FONT_TYPE = BitmapFontType.SommetBlackGradient;
        public const float CRAFTING_SUCCESSFUL_MESSAGE_FONT_SIZE = 32f;
        /// <summary>
        /// Seconds left for the success message, which is drawn while this is zero or more. At zero
        /// the alpha is also zero, and the first update then drives the value negative.
        /// </summary>
        private float ShouldShowCraftingSuccessfulMessageForThisManyMoreSeconds = 0f;
        /// <summary>
        /// Item name placed into the success message, taken from tooltipBuffer when a craft
        /// succeeds.
        /// </summary>
        private String craftingSuccessfulMessageItemName = "";

        /// <summary>
        /// Reused for each success notice, so the description text is written into one buffer
        /// instead of a new one per craft.
        /// </summary>
        private readonly ZenmevelCharacterDoubleBuffer tooltipBuffer = new ZenmevelCharacterDoubleBuffer();

        private const int ButtonWidth = 360;
        private const int ButtonHeight = 70;//if you adjust this and add a new style anywhere below, make sure you put the image in there, too
        /// <summary>
        /// Caps the rows in a column on tall screens, whatever the height allows.
        /// </summary>
        private const int AbsoluteMaxRows = 8;

        /// <summary>
        /// Snapshot of the recipes that match the current filter, rebuilt by ResetCurrentRecipes
        /// and indexed by page offset.
        /// </summary>
        private List<AbilityTypeData> currentRecipes = new List<AbilityTypeData>();
        private CraftingKnownStatus currentKnownStatus = CraftingKnownStatus.AnyAndEvenShowHidden;
        private MaterialType currentMaterial = MaterialType.None;
        private CooldownType currentCooldown = CooldownType.None;
        private MagicElement currentElement = MagicElement.None;
        /// <summary>
        /// Category the up-level button returns to. The value Length hides that button.
        /// </summary>
        private CraftingCategoryMenu.CraftingCategory ParentCategory = CraftingCategoryMenu.CraftingCategory.Master;
        private string HeaderText = "";

        private int currentPage = 0;

        private ZenmevelButton btnPageBack = null;
        private ZenmevelButton btnPageForward = null;
        private ZenmevelButton btnUpLevel = null;
        private ZenmevelButton btnClose = null;

        /// <summary>
        /// Recipe buttons built for the current page, in creation order. Button i shows the recipe
        /// at the page offset plus i.
        /// </summary>
        private List<ZenmevelCraftingButton> referenceItems = new List<ZenmevelCraftingButton>();
    #endregion Data Members

    #region Methods

    #region Subclass Methods
        protected override void SubclassReinitializeForNewGame(){
            ShouldShowCraftingSuccessfulMessageForThisManyMoreSeconds = 0f;
        }

        /// <summary>
        /// Stores the filter, rebuilds the recipe list, zeroes FadeInAmount and lays out the first
        /// page.
        /// </summary>
        public void SetSectionDisplay(CraftingCategoryMenu.CraftingCategory ParentCategory, string HeaderText, CraftingKnownStatus KnownStatus, MaterialType Material, CooldownType Cooldown, MagicElement Element){
            this.currentKnownStatus = KnownStatus;
            this.currentMaterial = Material;
            this.currentCooldown = Cooldown;
            this.currentElement = Element;
            this.ParentCategory = ParentCategory;
            this.HeaderText = HeaderText;

            ResetCurrentRecipes();            

            this.FadeInAmount = 0f;

            SetCurrentPage(0);
        }

        public void ResetCurrentRecipes(){
            currentRecipes.Clear();
            // Fills a static list shared through AbilityTypeData. Its entries are copied out and
            // the shared list is cleared afterwards, so it is not left holding this menu's
            // results.
            AbilityTypeData.FillWorkingCraftingRecipeData(currentKnownStatus, currentMaterial, currentCooldown, currentElement, 0);
            for (int i = 0; i < AbilityTypeData.workingCraftingRecipeData.Count; i++){
                currentRecipes.Add(AbilityTypeData.workingCraftingRecipeData[i]);
            }
            AbilityTypeData.workingCraftingRecipeData.Clear();
        }

        /// <summary>
        /// Keeps the current page, which SetCurrentPage re-clamps if the list has shrunk since the
        /// last layout.
        /// </summary>
        public void Refresh(){
            ResetCurrentRecipes();
            SetCurrentPage(currentPage);
        }

        public void SetCurrentPage(int PageIndex){
            currentPage = PageIndex;
            if (currentPage < 0) currentPage = 0;
            int currentItemsPerPage = CurrentItemsPerPage;
            // Page count, rounded up: 25 recipes at 12 per page gives 3 pages, indices 0 to 2.
            // With no recipes it is 0, the page becomes -1 and the offset is clamped back to 0.
            int maxPageIndex = (int)UnityEngine.Mathf.Ceil((float)currentRecipes.Count / (float)currentItemsPerPage);
            if (currentPage >= maxPageIndex) currentPage = maxPageIndex - 1;
            int offset = currentPage * currentItemsPerPage;
            if (offset < 0) offset = 0;

            // Passes the number of recipes from this page onward, which SetUpControls caps at one
            // page. On page 3 of 25 at 12 per page the offset is 24, so one button is built.
            this.SetUpControls(currentRecipes.Count - offset);

            int prevPage = currentPage - 1;
            int nextPage = currentPage + 1;

            if (prevPage >= 0)
                btnPageBack.IsVisible = true;
            else
                btnPageBack.IsVisible = false;
            if (nextPage < maxPageIndex)
                btnPageForward.IsVisible = true;
            else
                btnPageForward.IsVisible = false;

            // The up-level button is hidden only when the parent category is Length.
            if (this.ParentCategory != CraftingCategoryMenu.CraftingCategory.Length)
                btnUpLevel.IsVisible = true;
            else
                btnUpLevel.IsVisible = false;

            ToolbarText = HeaderText;

            float maxX = 0f;
            float maxY = 0f;

            // A page suffix such as "(2/3)" is appended only when there is more than one page.
            if (maxPageIndex > 1){
                ToolbarText += "    (" + (currentPage + 1) + "/" + maxPageIndex + ")";
            }

            string label;
            AbilityTypeData data;
            ZenmevelCraftingButton button;
            // The offset advances once per button, so button i reads the recipe at the page offset
            // plus i.
            for (int i = 0; i < referenceItems.Count; i++){
                if (offset < currentRecipes.Count){
                    data = currentRecipes[offset];
                    button = referenceItems[i];
                    button.IsVisible = true;
                    label = data.GetAbilityName(data.GetTierOnLocalClientContinent_NonSim());
                    bool isKnown;
                    // Known status is looked up only on a non-server process that is past
                    // GameStart and has a controlled entity. Otherwise every recipe is shown as
                    // not yet known.
                    if ((Game.Instance.RunStatus != RunStatus.GameStart && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer) && 
                        Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null){
                        isKnown = data.GetIsAnyTierKnownOnContinent(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity);
                    }else{
                        isKnown = false;
                    }
                    button.MainText = label;
                    if (isKnown){
                        button.Image = data.Icon;
                        button.Style = Game.defButton;

                        button.ErrorText = "";
                        // Counts spell gems of this ability type in the inventory. A missing
                        // inventory counts as 0, and the count is shown in green only when it is
                        // above 0.
                        int num = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.Inventory == null ? 0 :
                                  Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.Inventory.GetCountOfItemWithTypeAndAbilityType(
                                    InventoryItemType.SpellGem, data.RawType);
                        if (num > 0){
                            button.ErrorText = String.Format(Language.Current.GetValue("Crafting_NumberInInventory"), num);
                            button.ErrorColor = ColorMath.LightGreen;
                        }
                    }else{
                        // An unknown recipe loses its icon and button style and shows red
                        // not-yet-known text.
                        button.Image = null;
                        button.Style = null;
                        button.ErrorText = Language.Current.GetValue("Crafting_NotYetKnown");
                        button.ErrorColor = ColorMath.LightRed;
                    }

                    // A per-iteration copy is needed because data is declared outside the loop.
                    // Capturing it directly would make every button open whichever recipe was
                    // filled last.
                    AbilityTypeData dataForMouseover = data;
                    button.SetClickDelegate(() => {
                        CraftingItemDescriptionWindow.Instance.Show(CraftingWindowType.EquipKnown, dataForMouseover);
                    });

                    // Tracks the farthest right and bottom edges of the filled buttons, which are
                    // used to size the window.
                    if (button.childBounds.xMax > maxX)
                        maxX = button.childBounds.xMax;
                    if (button.childBounds.yMax > maxY)
                        maxY = button.childBounds.yMax;
                }
                offset++;
            }

            // Width of the bottom row: each visible button plus a 4-pixel gap. The window takes
            // whichever is wider, the grid or this row.
            float xForBottom = 0;
            if (btnPageBack.IsVisible)
                xForBottom += btnPageBack.childBounds.width + 4;
            if (btnPageForward.IsVisible)
                xForBottom += btnPageForward.childBounds.width + 4;
            if (btnUpLevel.IsVisible)
                xForBottom += btnUpLevel.childBounds.width + 4;
            if (btnClose.IsVisible)
                xForBottom += btnClose.childBounds.width + 4;
            if (xForBottom > maxX)
                maxX = xForBottom;
            // Adds the bottom row's height and gap. The window gets a further 20 pixels, and maxY
            // is then moved back to the top of that row.
            maxY += btnClose.childBounds.height + 4;

            SetWidth((int)UnityEngine.Mathf.Ceil(maxX));
            SetHeight((int)UnityEngine.Mathf.Ceil(maxY + 20));
            maxY -= btnClose.childBounds.height;

            // Placed from right to left, Close outermost, while maxX moves leftward after each
            // visible button.
            AlignBottomButton(btnClose, ref maxX, maxY);
            AlignBottomButton(btnUpLevel, ref maxX, maxY);
            AlignBottomButton(btnPageForward, ref maxX, maxY);
            AlignBottomButton(btnPageBack, ref maxX, maxY);
        }

        /// <summary>
        /// Puts a visible button just left of x and moves x past it plus 4. Example: x 740 and
        /// width 150 place the button at 590 and leave x at 586. Hidden buttons take no space.
        /// </summary>
        private void AlignBottomButton(ZenmevelButton Button, ref float x, float y){
            if (Button.IsVisible){
                x -= Button.childBounds.width;
                Button.childBounds.y = y;
                Button.childBounds.x = x;
                x -= 4;
            }
        }

        public void ReceiveNotificationOfCraftingPerformedFromServer(GameEntity UsingEntity, AbilityTypeData AbilityThatWasCrafted, bool WasSuccessful){
            // Acts only on a non-server process, for the locally controlled entity, and only while
            // this window is to be drawn. A failed craft still refreshes the list.
            if( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer &&
                UsingEntity == Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity && 
                this.ShouldBeDrawnNextGUIFrame){

                if (WasSuccessful){
                    int tier = AbilityThatWasCrafted.GetTierOnLocalClientContinent_NonSim();
                    // Tiers below 1 are raised to 1 before the description is written.
                    if (tier < 1) tier = 1;
                    AbilityThatWasCrafted.WriteCraftingDescriptionTo(null, tooltipBuffer, true, null, tier, true);

                    ShouldShowCraftingSuccessfulMessageForThisManyMoreSeconds = CRAFTING_SUCCESSFUL_MESSAGE_TIME;
                    craftingSuccessfulMessageItemName = tooltipBuffer.GetStringAndResetForNextUpdate();
                }

                Refresh();
            }
        }

        /// <summary>
        /// Counts down by game delta time and stops once the value goes below zero.
        /// </summary>
        public override void SubclassUpdateNonSim(bool ThisWindowShouldActuallyBeDrawing){
            if (ShouldShowCraftingSuccessfulMessageForThisManyMoreSeconds >= 0f){
                ShouldShowCraftingSuccessfulMessageForThisManyMoreSeconds -= Game.Instance.GameDeltaTime;
            }
        }

        protected override void SubclassCustomRender(UnityRenderer R){
            if (ShouldShowCraftingSuccessfulMessageForThisManyMoreSeconds >= 0f){
                // Fades linearly with time: 1.5 seconds left of 3 gives an alpha of 0.5.
                float textAlpha = ShouldShowCraftingSuccessfulMessageForThisManyMoreSeconds / CRAFTING_SUCCESSFUL_MESSAGE_TIME;

                String messageText = String.Format(Language.Current.GetValue("CraftingInterface_EquipSuccessfulMessage"), craftingSuccessfulMessageItemName);
                ZenmevelSize size = R.MeasureSpriteText(messageText, CRAFTING_SUCCESSFUL_MESSAGE_FONT_TYPE, CRAFTING_SUCCESSFUL_MESSAGE_FONT_SIZE);
                ZenmevelRectangle pos;
                // The shifts halve the values, centring the text on the screen.
                pos.X = (Game.Instance.ActualWidth >> 1) - (size.Width >> 1);
                pos.Y = (Game.Instance.ActualHeight >> 1) - (size.Height >> 1);
                pos.Width = size.Width;
                pos.Height = size.Height;

                ZenmevelRectangle bar;
                bar.X = 10;
                // A dark bar behind the text, spanning the screen with 10 pixels each side and 20
                // pixels taller than the text.
                bar.Width = Game.Instance.ActualWidth - (bar.X << 1);
                bar.Height = pos.Height + 20;
                bar.Y = (Game.Instance.ActualHeight >> 1) - (bar.Height >> 1);

                R.DrawLineHorizontal(bar.Left, bar.Right, bar.CenterY, (float)(bar.Height >> 1), ColorMath.FromAlphaAndColor(ColorMath.Black, textAlpha), DrawIn.ScreenUnits, DrawLayer.GUI_TooltipBars);
                R.DrawSpriteText(messageText, pos.X, pos.Y, CRAFTING_SUCCESSFUL_MESSAGE_FONT_SIZE, ColorMath.FromAlphaAndColor(ColorMath.White, textAlpha), CRAFTING_SUCCESSFUL_MESSAGE_FONT_TYPE, DrawIn.ScreenUnits, DrawLayer.GUI_TooltipBars);
            }
        }
    #endregion Subclass Methods

    #region Onscreen Content Methods
        private int CurrentNumberOfRows{
            get{
                // Screen height less 210, divided into 70-pixel rows and capped at 8. At 720 high
                // this gives (720 - 210) / 70 = 7.
                int rows = (Game.Instance.ActualHeight - 210) / ButtonHeight;//may be changed by resolution
                if (rows > AbsoluteMaxRows) rows = AbsoluteMaxRows;
                return rows;
            }
        }
        private int CurrentNumberOfColumns{
            get{
                // Screen width less 80, divided by 370 per column. At 1920 wide this gives 1840 /
                // 370 = 4, so 1920x1080 shows 4 x 8 = 32 recipes per page.
                return (Game.Instance.ActualWidth - 80) / (ButtonWidth + 10);//may be changed by resolution
            }
        }
        private int CurrentItemsPerPage{
            get{
                return CurrentNumberOfColumns * CurrentNumberOfRows;
            }
        }

        /// <summary>
        /// Discards all window controls and rebuilds them. The paging, up-level and close buttons
        /// are recreated on every call, so the fields point at new objects afterwards.
        /// </summary>
        private void SetUpControls(int NumberOfItemsNeeded){
            ClearAndResetWindowContent();
            referenceItems.Clear();

            //start
            this.BeginUnionedArea();

            //main section
            int numberOfColumns = CurrentNumberOfColumns;
            int numberOfRows = CurrentNumberOfRows;
            int itemsPerPage = CurrentItemsPerPage;

            //prepopulate them, so we can disable them if they are not used
            int numPlaced = 0;
            if (itemsPerPage > NumberOfItemsNeeded) itemsPerPage = NumberOfItemsNeeded;
            // Fills each column top to bottom, starting a new column after every numberOfRows
            // buttons, and creates only as many buttons as there are recipes to show.
            for (int i = 0; i < itemsPerPage; i++){
                if (numPlaced == numberOfRows){
                    numPlaced = 0;
                    EndLayoutColumnAndStartAnother();
                }
                referenceItems.Add(AddCraftingButton(ButtonWidth, ButtonHeight, "", null));
                numPlaced++;
            }


            //last row, which is the bottom buttons
            this.EndUnionedArea();
            // The bottom buttons form one row below the unioned grid area.
            this.BeginRow();

            
            btnPageBack = AddButton(150, 26, Language.Current.GetValue("CraftingMen_btnPageBack"), () => {
                Game.Instance.PlaySound("TabChange", SoundType.Interface);
                // SetCurrentPage clamps the index, so paging past either end stays on the first or
                // last page.
                CraftingEquipKnownMenu.Instance.SetCurrentPage(CraftingEquipKnownMenu.Instance.currentPage - 1);
            });
            btnPageForward = AddButton(150, 26, Language.Current.GetValue("CraftingMen_btnPageForward"), () => {
                Game.Instance.PlaySound("TabChange", SoundType.Interface);
                CraftingEquipKnownMenu.Instance.SetCurrentPage(CraftingEquipKnownMenu.Instance.currentPage + 1);
            });            
            btnUpLevel = AddButton(150, 26, Language.Current.GetValue("CraftingMen_btnUpLevel"), () => {
                Game.Instance.PlaySound("TabChange", SoundType.Interface);
                // Shows the category menu at this menu's parent category, keeping that menu's
                // page, then hides this window.
                CraftingCategoryMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
                CraftingCategoryMenu.Instance.NeedsPreShow = false;
                CraftingCategoryMenu.Instance.SetSectionDisplayButKeepCurrentPage(CraftingEquipKnownMenu.Instance.ParentCategory);
                CraftingEquipKnownMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
            });
            btnClose = AddButton(150, 26, Language.Current.GetValue("CraftingMen_btnClose"), () => {
                Game.Instance.PlaySound("TabChange", SoundType.Interface);
                this.ShouldBeDrawnNextGUIFrame = false;
            });


            //end
            this.EndRow();
            this.SetFromControls();
        }

        protected override void SubclassInit(){ }
    #endregion Onscreen Content Methods


    public override void PerformPreGUILogic(){
        // True on any non-server process once the game has left GameStart. Being in game also
        // requires that no multi-stage process is running.
        bool isMPClient = (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.RunStatus != RunStatus.GameStart);
        bool isInGame = isMPClient && Game.Instance.CurrentMultiStageProcess == MultiStageProcessType.None;

        if (!isInGame)
            this.ShouldBeDrawnNextGUIFrame = false;
    }

    protected override void SubclassPreShow(){ }
        
    protected override bool SubclassPreRender(){
        // Recentred on every render before the base pre-render runs.
        CenterWindow();

        return base.SubclassPreRender();
    }

    protected override bool CustomHandleKeyboard(KeyBind Bind){
        // Cancel and confirm are left unhandled while the description window is showing.
        // Otherwise, Cancel routes the confirm press to up-level if it is usable, or else to
        // close, and confirm is consumed.
        switch (Bind){
            case KeyBind.Menu_Cancel:
                if (CraftingItemDescriptionWindow.Instance.ShouldBeDrawnNextGUIFrame) return false;
                if (btnUpLevel.IsEnabled && btnUpLevel.IsVisible){
                    ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = btnUpLevel;
                    return true;
                }else if (btnClose.IsEnabled && btnClose.IsVisible){
                    ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = btnClose;
                    return true;
                }
                return false;
            case KeyBind.Menu_ConfirmOrAction2:
                if (CraftingItemDescriptionWindow.Instance.ShouldBeDrawnNextGUIFrame) return false;
                return true;
        }
        return false;
    }
    #endregion Methods
}
