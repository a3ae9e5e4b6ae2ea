/*
 * Builds a paged, single-instance crafting menu whose pages are the CraftingCategory values. Each
 * page has a CraftingCategoryData entry in a static Lookup table. On every page change the entry's
 * PreShow rebuilds its list of ButtonData by querying AbilityTypeData filters. SetCurrentPage then
 * clamps the page, recreates the grid and bottom-row buttons through SetUpControls, copies text
 * and click delegates onto them, and sizes the window to fit. Button clicks either switch this
 * window to another section, open the equip-known or craft-new menus with a filter, or walk up
 * through ParentSection. CraftingCategoryData.Initialize must run before any page is shown,
 * because Lookup entries stay null until it does.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CraftingCategoryMenu : AbstractZenmevelWindow
{
    /// <summary>
    /// When true, the up-level button stays visible even on a section with no parent, and clicking
    /// it there opens the ReferenceMenu encyclopedia section instead of doing nothing.
    /// </summary>
    public bool IsCurrentlyWorkingInGrimoreMode = false;

    //these will be the pages shown
    public enum CraftingCategory : int
    {
        Master = 0,
        NoNewSpellsToLearn,

        GrimoreSpells,           
                GrimoreSpells_ByCategory, //sub-page of grimoreSpells
                GrimoreSpells_ByTier, //sub-page of grimoreSpells
                GrimoreSpells_ByMaterial, //sub-page of grimoreSpells
                GrimoreSpells_ByElement, //sub-page of grimoreSpells

        /// <summary>
        /// Length is not a page: it sizes the Lookup array and serves as the "no section" value for
        /// ParentSection and for the window's current section, so real categories must be declared
        /// above it.
        /// </summary>
        Length
    }

    /// <summary>
    /// Built eagerly through the private constructor; every button delegate below reaches the
    /// window through this field rather than capturing an instance.
    /// </summary>
    public static CraftingCategoryMenu Instance = new CraftingCategoryMenu();
    
    #region Category Data

    //Holds all of the data related to each category page
    public class CraftingCategoryData
    {
        public string SectionTitle;
        /// <summary>
        /// Left at Length (no parent) until PreShow runs for this section, so it is only meaningful
        /// after PreShow, which SetCurrentPage always calls before reading it.
        /// </summary>
        public CraftingCategory ParentSection = CraftingCategory.Length;
        public CraftingCategory Section = CraftingCategory.Length;
        public List<ButtonData> Data = new List<ButtonData>();

        /// <summary>
        /// Indexed by (int)CraftingCategory; filled once by Initialize, and read both by
        /// SetCurrentPage and by Add when labelling navigation buttons.
        /// </summary>
        public static CraftingCategoryData[] Lookup = new CraftingCategoryData[(int)CraftingCategory.Length];

        public CraftingCategoryData(CraftingCategory Section)
        {
            this.Section = Section;
            // The title is resolved once at construction from a key built with the enum name, e.g.
            // GrimoreSpells_ByTier gives "Craft_GrimoreSpells_ByTier_Name".
            this.SectionTitle = Language.Current.GetValueOnce("Craft_" + Section + "_Name");
        }

        /// <summary>
        /// Rebuilds Data from scratch for the current game state; each Add helper re-runs its
        /// recipe query, so the counts in the labels are fresh on every call.
        /// </summary>
        public void PreShow()
        {
            // PreShow runs on every SetCurrentPage, including plain page flips, so without this
            // clear the same buttons would pile up each time.
            Data.Clear();

            switch (Section)
            {
                case CraftingCategory.Master:
                    // This row is added only when at least one known spell matches the filter;
                    // AddEquipKnown returns false and adds nothing otherwise.
                    this.AddEquipKnown(Language.Current.GetValue("Craft_EquipKnownSpell_Name"),
                        Language.Current.GetValue("Craft_EquipKnownSpell_Name2"),
                        Game.Instance.LoadImage("Misc/Categories/EquipKnownSpell", 128, CompressionType.None, TextureWrapMode.Clamp),
                        this.Section,
                        CraftingKnownStatus.AtLeastTier1Known, MaterialType.None,
                        CooldownType.None, MagicElement.None);
                        
                    // Because an image is passed, this row is kept even when the query finds
                    // nothing; clicking it then switches to the NoNewSpellsToLearn page instead of
                    // opening the craft window.
                    this.AddCraftNew(Language.Current.GetValue("Craft_CraftNewSpell_Name"),
                        Language.Current.GetValue("Craft_CraftNewSpell_Name2"),
                        Game.Instance.LoadImage("Misc/Categories/LearnNewSpell", 128, CompressionType.None, TextureWrapMode.Clamp),
                        this.Section,
                        CraftingKnownStatus.LessThanMaxTierIsKnownAndAllResourcesAreHeld, MaterialType.None,
                        CooldownType.None, MagicElement.None,
                        CraftingWindowType.LearnNew);
                    break;

                case CraftingCategory.NoNewSpellsToLearn:
                    this.ParentSection = CraftingCategory.Master;

                    // These rows have no click delegate, so SetCurrentPage gives them no button
                    // style and they act as plain text.
                    this.AddLabelOnly(Language.Current.GetValue("Craft_CraftNewNothingToCraft"));

                    this.AddLabelOnly(Language.Current.GetValue("Craft_CraftNewNothingToCraftNote1"));
                    this.AddLabelOnly(Language.Current.GetValue("Craft_CraftNewNothingToCraftNote2"));
                    break;

                case CraftingCategory.GrimoreSpells:
                    // The first and last rows are filtered recipe lists. Without an image, each is
                    // dropped when its query is empty. The four Add calls between them are
                    // navigation rows titled from the sub-pages' own Lookup entries.
                    this.AddCraftNew(Language.Current.GetValue("Craft_GrimoreSpells_MustHaveMaterials_Name"),
                        this.Section,
                        CraftingKnownStatus.LessThanMaxTierIsKnownAndAllResourcesAreHeld, MaterialType.None,
                        CooldownType.None, MagicElement.None,
                        CraftingWindowType.Reference);

                    //one page
                    this.Add(CraftingCategory.GrimoreSpells_ByCategory);

                    //one page
                    this.Add(CraftingCategory.GrimoreSpells_ByTier);

                    //one page
                    this.Add(CraftingCategory.GrimoreSpells_ByMaterial);

                    //one page
                    this.Add(CraftingCategory.GrimoreSpells_ByElement);

                    this.AddCraftNew(Language.Current.GetValue("Craft_GrimoreSpells_AllSpells_Name"),
                        this.Section,
                        CraftingKnownStatus.AnyAndEvenShowHidden, MaterialType.None,
                        CooldownType.None, MagicElement.None,
                        CraftingWindowType.Reference);

                    break;

                case CraftingCategory.GrimoreSpells_ByTier:
                    this.ParentSection = CraftingCategory.GrimoreSpells;
                    
                    // Counts how many of the five tier rows survived their queries, since each
                    // AddCraftNew returns false when it adds nothing.
                    int numShown = 0;

                    if (this.AddCraftNew(Language.Current.GetValue("Craft_GrimoreSpells_Tier1ReadyToBeLearned_Name"),
                        this.Section,
                        CraftingKnownStatus.Tier1ReadyToBeLearned, MaterialType.None,
                        CooldownType.None, MagicElement.None,
                        CraftingWindowType.Reference)) numShown++;

                    if (this.AddCraftNew(Language.Current.GetValue("Craft_GrimoreSpells_Tier2ReadyToBeLearned_Name"),
                        this.Section,
                        CraftingKnownStatus.Tier2ReadyToBeLearned, MaterialType.None,
                        CooldownType.None, MagicElement.None,
                        CraftingWindowType.Reference)) numShown++;

                    if (this.AddCraftNew(Language.Current.GetValue("Craft_GrimoreSpells_Tier3ReadyToBeLearned_Name"),
                        this.Section,
                        CraftingKnownStatus.Tier3ReadyToBeLearned, MaterialType.None,
                        CooldownType.None, MagicElement.None,
                        CraftingWindowType.Reference)) numShown++;

                    if (this.AddCraftNew(Language.Current.GetValue("Craft_GrimoreSpells_Tier4ReadyToBeLearned_Name"),
                        this.Section,
                        CraftingKnownStatus.Tier4ReadyToBeLearned, MaterialType.None,
                        CooldownType.None, MagicElement.None,
                        CraftingWindowType.Reference)) numShown++;

                    if (this.AddCraftNew(Language.Current.GetValue("Craft_GrimoreSpells_Tier5ReadyToBeLearned_Name"),
                        this.Section,
                        CraftingKnownStatus.Tier5ReadyToBeLearned, MaterialType.None,
                        CooldownType.None, MagicElement.None,
                        CraftingWindowType.Reference)) numShown++;

                    // The combined row appears only when two or more tier rows were shown; e.g.
                    // tiers 1 and 3 matching gives numShown 2 and adds it, while a single matching
                    // tier does not.
                    if (numShown > 1)
                    {
                        this.AddCraftNew(Language.Current.GetValue("Craft_GrimoreSpells_LessThanMaxTierIsKnown_Name"),
                            this.Section,
                            CraftingKnownStatus.LessThanMaxTierIsKnown, MaterialType.None,
                            CooldownType.None, MagicElement.None,
                            CraftingWindowType.Reference);
                    }
                    break;

                case CraftingCategory.GrimoreSpells_ByCategory:
                    this.ParentSection = CraftingCategory.GrimoreSpells;

                    // Each label comes from the key "CooldownType_Name_" plus the cooldown enum
                    // name, and each row filters on that cooldown alone, including hidden recipes.
                    this.AddCraftNew(Language.Current.GetValue("CooldownType_Name_" + CooldownType.OffensiveMeleeSpell),
                        this.Section,
                        CraftingKnownStatus.AnyAndEvenShowHidden, MaterialType.None,
                        CooldownType.OffensiveMeleeSpell, MagicElement.None,
                        CraftingWindowType.Reference);

                    this.AddCraftNew(Language.Current.GetValue("CooldownType_Name_" + CooldownType.OffensiveLongRangeSpell),
                        this.Section,
                        CraftingKnownStatus.AnyAndEvenShowHidden, MaterialType.None,
                        CooldownType.OffensiveLongRangeSpell, MagicElement.None,
                        CraftingWindowType.Reference);

                    this.AddCraftNew(Language.Current.GetValue("CooldownType_Name_" + CooldownType.OffensiveAreaOfEffectSpell),
                        this.Section,
                        CraftingKnownStatus.AnyAndEvenShowHidden, MaterialType.None,
                        CooldownType.OffensiveAreaOfEffectSpell, MagicElement.None,
                        CraftingWindowType.Reference);

                    this.AddCraftNew(Language.Current.GetValue("CooldownType_Name_" + CooldownType.MovementSpell),
                        this.Section,
                        CraftingKnownStatus.AnyAndEvenShowHidden, MaterialType.None,
                        CooldownType.MovementSpell, MagicElement.None,
                        CraftingWindowType.Reference);

                    this.AddCraftNew(Language.Current.GetValue("CooldownType_Name_" + CooldownType.DefensiveSpell),
                        this.Section,
                        CraftingKnownStatus.AnyAndEvenShowHidden, MaterialType.None,
                        CooldownType.DefensiveSpell, MagicElement.None,
                        CraftingWindowType.Reference);

                    this.AddCraftNew(Language.Current.GetValue("CooldownType_Name_" + CooldownType.LogisticalSpell),
                        this.Section,
                        CraftingKnownStatus.AnyAndEvenShowHidden, MaterialType.None,
                        CooldownType.LogisticalSpell, MagicElement.None,
                        CraftingWindowType.Reference);

                    this.AddCraftNew(Language.Current.GetValue("CooldownType_Name_" + CooldownType.SummonSpell),
                        this.Section,
                        CraftingKnownStatus.AnyAndEvenShowHidden, MaterialType.None,
                        CooldownType.SummonSpell, MagicElement.None,
                        CraftingWindowType.Reference);
                    break;

                case CraftingCategory.GrimoreSpells_ByElement:
                    this.ParentSection = CraftingCategory.GrimoreSpells;

                    // Element labels are taken from MagicElementData.Lookup indexed by the
                    // element, and each row filters on that element only.
                    this.AddCraftNew(MagicElementData.Lookup[(int)MagicElement.RedFire].Name,
                        this.Section,
                        CraftingKnownStatus.AnyAndEvenShowHidden, MaterialType.None,
                        CooldownType.None, MagicElement.RedFire,
                        CraftingWindowType.Reference);

                    this.AddCraftNew(MagicElementData.Lookup[(int)MagicElement.BlueWater].Name,
                        this.Section,
                        CraftingKnownStatus.AnyAndEvenShowHidden, MaterialType.None,
                        CooldownType.None, MagicElement.BlueWater,
                        CraftingWindowType.Reference);

                    this.AddCraftNew(MagicElementData.Lookup[(int)MagicElement.GreenEarth].Name,
                        this.Section,
                        CraftingKnownStatus.AnyAndEvenShowHidden, MaterialType.None,
                        CooldownType.None, MagicElement.GreenEarth,
                        CraftingWindowType.Reference);

                    this.AddCraftNew(MagicElementData.Lookup[(int)MagicElement.YellowAir].Name,
                        this.Section,
                        CraftingKnownStatus.AnyAndEvenShowHidden, MaterialType.None,
                        CooldownType.None, MagicElement.YellowAir,
                        CraftingWindowType.Reference);

                    this.AddCraftNew(MagicElementData.Lookup[(int)MagicElement.WhiteLight].Name,
                        this.Section,
                        CraftingKnownStatus.AnyAndEvenShowHidden, MaterialType.None,
                        CooldownType.None, MagicElement.WhiteLight,
                        CraftingWindowType.Reference);

                    this.AddCraftNew(MagicElementData.Lookup[(int)MagicElement.PurpleEntropy].Name,
                        this.Section,
                        CraftingKnownStatus.AnyAndEvenShowHidden, MaterialType.None,
                        CooldownType.None, MagicElement.PurpleEntropy,
                        CraftingWindowType.Reference);
                    break;

                case CraftingCategory.GrimoreSpells_ByMaterial:
                    this.ParentSection = CraftingCategory.GrimoreSpells;

                    // Fills the shared static material list, and the loop below then adds one row
                    // per listed material, filtered by that material's type.
                    MaterialTypeData.FillWorkingMaterialTypeDatas(MaterialClass.None, LockedStatus.Any, true, false);
                    foreach (MaterialTypeData data in MaterialTypeData.workingMaterialTypeDatas)
                    {
                        this.AddCraftNew(data.GetMaterialName(),
                            this.Section, 
                            CraftingKnownStatus.AnyAndEvenShowHidden, data.Type,
                            CooldownType.None, MagicElement.None,
                            CraftingWindowType.Reference);
                    }
                    break;
            }
        }
        /// <summary>
        /// Shortcut for an equip row with no third text part and no image.
        /// </summary>
        private bool AddEquipKnown(string Display, CraftingCategory CurrentSection, CraftingKnownStatus KnownStatus,
            MaterialType Material, CooldownType Cooldown, MagicElement Element)
        {
            return this.AddEquipKnown(Display, "", null, CurrentSection,
                KnownStatus, Material,
                Cooldown, Element);
        }
        /// <summary>
        /// Adds an equip-known row for the given filter and reports whether one was added. An empty
        /// query result always means no row, whatever image is passed.
        /// </summary>
        private bool AddEquipKnown(string Display, string DisplayPart3, GameImage Image, CraftingCategory CurrentSection, CraftingKnownStatus KnownStatus,
            MaterialType Material, CooldownType Cooldown, MagicElement Element)
        {
            //At least one spell can be equipped
            AbilityTypeData.FillWorkingCraftingRecipeData(KnownStatus, Material, Cooldown, Element, 0);

            // The count is read straight after the fill because workingCraftingRecipeData is a
            // shared static list that the next query overwrites.
            if (AbilityTypeData.workingCraftingRecipeData.Count == 0)
            {
                //nothing to display to the player
                return false;
            }

            // The second text part shows the match count inside the bracketed markup; e.g. three
            // matches gives " [#fffc26](3)".
            this.Data.Add(new ButtonData(Display,
                " [#fffc26](" + AbilityTypeData.workingCraftingRecipeData.Count + ")",
                DisplayPart3, Image,
                delegate
                {
                    // The equip menu is flagged for drawing and given this row's filter, then this
                    // window hides itself so only the equip menu shows.
                    CraftingEquipKnownMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
                    CraftingEquipKnownMenu.Instance.SetSectionDisplay(CurrentSection, Display, KnownStatus,
                        Material, Cooldown, Element);

                    Instance.ShouldBeDrawnNextGUIFrame = false;
                }));

            return true;
        }

        /// <summary>
        /// Shortcut for a craft row with no third text part and no image.
        /// </summary>
        private bool AddCraftNew(string Display, CraftingCategory CurrentSection, CraftingKnownStatus KnownStatus,
         MaterialType Material, CooldownType Cooldown, MagicElement Element, CraftingWindowType CraftingWindowType)
        {
            return this.AddCraftNew(Display, "", null, CurrentSection,
                KnownStatus, Material, 
                Cooldown, Element, CraftingWindowType);
        }
        /// <summary>
        /// Adds a craft-new row for the given filter and reports whether one was added; unlike
        /// AddEquipKnown, a row with an image is added even with zero matches.
        /// </summary>
        private bool AddCraftNew(string Display, string DisplayPart3, GameImage Image, CraftingCategory CurrentSection, CraftingKnownStatus KnownStatus,
            MaterialType Material, CooldownType Cooldown, MagicElement Element,
            CraftingWindowType CraftingWindowType)
        {
            //At least one thing can be crafted
            AbilityTypeData.FillWorkingCraftingRecipeData(KnownStatus, Material, Cooldown, Element, 1);

            // Both conditions are needed: an empty row is dropped only when it has no image, which
            // keeps the image-bearing Master button always present.
            if (AbilityTypeData.workingCraftingRecipeData.Count == 0 && Image == null)
            {
                //nothing to display to the player
                return false;
            }
            
            // Snapshot taken now because the shared list is refilled by every later Add call, so
            // its Count at click time would belong to a different query.
            int countForDelegate = AbilityTypeData.workingCraftingRecipeData.Count;

            this.Data.Add(new ButtonData(Display, 
                " [#fffc26](" + AbilityTypeData.workingCraftingRecipeData.Count + ")",
                DisplayPart3, Image,
                delegate
                {
                    // A zero-count row can only exist here when it carries an image, and clicking
                    // it shows the explanatory page in this same window.
                    if (countForDelegate == 0)
                    {
                        Instance.SetSectionDisplay(CraftingCategory.NoNewSpellsToLearn);
                    }
                    else
                    {
                        // Draw flag first, then the filter, then this window is hidden; calling
                        // this window's own SetSectionDisplay afterwards would clear that draw
                        // flag again.
                        CraftingCraftNewMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
                        CraftingCraftNewMenu.Instance.SetSectionDisplay(CurrentSection, Display, KnownStatus,
                            Material, Cooldown, Element, CraftingWindowType);

                        Instance.ShouldBeDrawnNextGUIFrame = false;

                        // Only the Master page uses LearnNew, so only its craft button asks the
                        // craft menu for its popup.
                        if (CraftingWindowType == CraftingWindowType.LearnNew)
                            CraftingCraftNewMenu.Instance.ShowPopupOnNextRenderIfNeeded = true;
                    }
                }));

            return true;
        }
        /// <summary>
        /// Navigation row to another section, titled from that section's Lookup entry, so
        /// Initialize must already have created every entry.
        /// </summary>
        private void Add(CraftingCategory Section)
        {
            this.Data.Add(new ButtonData(CraftingCategoryData.Lookup[(int)Section].SectionTitle,
                "",
                delegate
                {
                    Instance.SetSectionDisplay(Section);
                }));
        }
        /// <summary>
        /// Same navigation row with an image; its DisplayPart2 argument is stored as the button's
        /// DisplayPart3, with an empty second part.
        /// </summary>
        private void Add(CraftingCategory Section, string DisplayPart2,
            GameImage Image)
        {
            this.Data.Add(new ButtonData(CraftingCategoryData.Lookup[(int)Section].SectionTitle,
                "",
                DisplayPart2, Image,
                delegate
                {
                    Instance.SetSectionDisplay(Section);
                }));
        }
        /// <summary>
        /// Text-only row: the null delegate is what SetCurrentPage checks to drop the button style.
        /// </summary>
        private void AddLabelOnly(string Label)
        {
            this.Data.Add(new ButtonData(Label,
                "",
                null));
        }

        private static bool HasInitialized = false;
        /// <summary>
        /// Creates one entry per category from Master up to, but not including, Length; repeated
        /// calls return at once because of HasInitialized.
        /// </summary>
        public static void Initialize()
        {
            if (HasInitialized)
                return;

            HasInitialized = true;
            CraftingCategoryData data;
            for (CraftingCategory section = CraftingCategory.Master; section < CraftingCategory.Length; section++)
            {
                data = new CraftingCategoryData(section);
                Lookup[(int)section] = data;
            }
        }
    }
    /// <summary>
    /// One grid entry: the three text parts are joined in order to form the button text, and Image
    /// is shown as the button's middle image.
    /// </summary>
    public class ButtonData
    {
        //We separate it into three parts in case we want to do fancy colors
        public string DisplayPart1;
        public string DisplayPart2;
        public string DisplayPart3;

        public ZenmevelButtonClickDelegate OnClick;
        public GameImage Image;
        /// <summary>
        /// Leaves DisplayPart3 and Image null; joining a null string in C# adds nothing, so the
        /// button text is just the first two parts.
        /// </summary>
        public ButtonData(string DisplayPart1,
            string DisplayPart2,
            ZenmevelButtonClickDelegate OnClick)
        {
            this.DisplayPart1 = DisplayPart1;
            this.DisplayPart2 = DisplayPart2;
            this.OnClick = OnClick;
        }
        public ButtonData(string DisplayPart1,
            string DisplayPart2,
            string DisplayPart3, GameImage Image,
            ZenmevelButtonClickDelegate OnClick)
        {
            this.DisplayPart1 = DisplayPart1;
            this.DisplayPart2 = DisplayPart2;
            this.DisplayPart3 = DisplayPart3;
            this.Image = Image;
            this.OnClick = OnClick;
        }
    }

    #endregion
    
    #region Member variables
    /// <summary>
    /// Private so that Instance is the only window; keyboard navigation is off, and
    /// CustomHandleKeyboard below handles cancel itself.
    /// </summary>
    private CraftingCategoryMenu()
    {
        this.AllowsDragging = false;
        this.IsWindowBackgroundDrawn = true;
        this.AllowsKeyboardNavigation = false;
    }
    protected override void SubclassReinitializeForNewGame()
    {
    }

    /// <summary>
    /// Stays Length until the first SetSectionDisplay; SubclassInit uses that value to detect a
    /// window that has never chosen a page.
    /// </summary>
    private CraftingCategory section = CraftingCategory.Length;
    /// <summary>
    /// Switches section but tries to keep the page index; SetCurrentPage clamps it, so a section
    /// with fewer pages lands on its last page.
    /// </summary>
    public void SetSectionDisplayButKeepCurrentPage(CraftingCategory Section)
    {
        int currentPage = this.currentPage;
        this.SetSectionDisplay(Section);
        this.SetCurrentPage(currentPage); //this will fail gracefully
    }
    /// <summary>
    /// Switching section always restarts at page 0 and the fade-in, which also rebuilds the page
    /// data and controls.
    /// </summary>
    public void SetSectionDisplay(CraftingCategory Section)
    {
        this.section = Section;
        this.FadeInAmount = 0f;
        this.SetCurrentPage(0);

        // Hides the craft-new and equip-known menus, so returning to this window from a button
        // click leaves only this window flagged for drawing.
        if (CraftingCraftNewMenu.Instance.ShouldBeDrawnNextGUIFrame)
            CraftingCraftNewMenu.Instance.ShouldBeDrawnNextGUIFrame = false;

        if (CraftingEquipKnownMenu.Instance.ShouldBeDrawnNextGUIFrame)
            CraftingEquipKnownMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
   }

    private int currentPage = 0;

    /// <summary>
    /// Defaults only; SetUpControls overwrites both per section, 480×116 for Master and 390×70
    /// otherwise.
    /// </summary>
    private int CurrentButtonWidth = 390;
    private int CurrentButtonHeight = 70;
    /// <summary>
    /// Rebuilds the whole visible page: regenerates the section data, clamps the page, recreates
    /// the buttons, fills them, then sizes the window and lays out the bottom row.
    /// </summary>
    public void SetCurrentPage(int PageIndex)
    {
        this.currentPage = PageIndex;
        if (currentPage < 0)
            currentPage = 0;

        CraftingCategoryData data = CraftingCategoryData.Lookup[(int)this.section];
        data.PreShow();

        // Computed the same way as the CurrentItemsPerPage property, from the current screen size
        // and button size.
        int CurrentItemsPerPage = CurrentNumberOfColumns * CurrentNumberOfRows;
        // Example: 11 entries with 3 columns × 3 rows gives 9 per page and ceil(11/9) = 2 pages;
        // page index 1 then starts at index 9 with 2 items needed.
        int pageCount = UnityEngine.Mathf.CeilToInt((float)data.Data.Count / (float)CurrentItemsPerPage);
        // With no entries pageCount is 0 and currentPage becomes -1, which is why the index is
        // clamped to 0 below.
        if (currentPage >= pageCount)
            currentPage = pageCount - 1; //sets us to the highest page in case we are over

        int index = currentPage * CurrentItemsPerPage;
        if (index < 0)
            index = 0;

        // Remaining entries from the start of this page; SetUpControls caps it at one page's worth
        // of buttons.
        int itemsNeeded = data.Data.Count - index;
        this.SetUpControls(itemsNeeded);

        // Back is hidden on the first page and forward on the last, so the page buttons never step
        // outside the range.
        int newPage = this.currentPage - 1;
        int newPage2 = this.currentPage + 1;

        if (newPage < 0)
            this.btnPageBack.IsVisible = false;
        else
            this.btnPageBack.IsVisible = true;

        if (newPage2 >= pageCount)
            this.btnPageForward.IsVisible = false;
        else
            this.btnPageForward.IsVisible = true;

        // The up-level button is hidden only on a section with no parent, and only outside grimore
        // mode.
        if (data.ParentSection == CraftingCategory.Length && (!IsCurrentlyWorkingInGrimoreMode)) //if they are working in the grimore, they should always be able to get a back button
            this.btnUpLevel.IsVisible = false; //master
        else
            this.btnUpLevel.IsVisible = true;

        this.ToolbarText = data.SectionTitle;
        if (pageCount > 1)
        {
            // Page numbers are shown 1-based, e.g. "    (2/3)" on the second of three pages.
            this.ToolbarText += "    (" + (this.currentPage + 1) + "/" + pageCount + ")";
        }

        //Button text
        float FurthestRight = 0f;
        float FurthestDown = 0f;

        ButtonData bData;
        ZenmevelButton bButton;
        bool isTransparent;
        // Walks the grid buttons in creation order, pairing each with the next entry starting at
        // the page's first index.
        for (int i=0;i<referenceItems.Count;i++)
        {
           if (index >= data.Data.Count)
               isTransparent = true;
           else
               isTransparent  = false;
               
           if (!isTransparent)
           {
               bData = data.Data[index];
               bButton = referenceItems[i];
               bButton.IsVisible = true;

               bButton.SetText(
                   bData.DisplayPart1 +
                   bData.DisplayPart2 +                                                          
                   bData.DisplayPart3);

               bButton.SetClickDelegate(bData.OnClick);
               bButton.MiddleImage = bData.Image;

               // Only Master buttons drop centering and shift their text 140 to the right to clear
               // the image; other sections keep the defaults of the freshly created buttons.
               switch (this.section)
               {
                   case CraftingCategory.Master:
                    bButton.IsMiddleImageCentered = false;
                    bButton.IsMainTextCentered = false;
                    bButton.TextOffset.X = 140;
                    break;

               }

               // A missing click delegate marks a label row, which gets no unselected style so it
               // does not look clickable.
               if (bData.OnClick == null)
                   bButton.UnselectedStyle = null;
               else
                   bButton.UnselectedStyle = Game.defButton;

               // Tracks the far right and bottom edges of the grid; these set the window size
               // below.
               if (bButton.childBounds.xMax > FurthestRight)
                   FurthestRight = bButton.childBounds.xMax;
               if (bButton.childBounds.yMax > FurthestDown)
                   FurthestDown = bButton.childBounds.yMax;
           }
           index++;
        }

        //Back and close buttons
        float FurthestRightForBackAndClose = 0f;
        if (this.btnPageBack.IsVisible)
        {
            FurthestRightForBackAndClose += this.btnPageBack.childBounds.width + 4f;
        }
        if (this.btnPageForward.IsVisible)
        {
            FurthestRightForBackAndClose += this.btnPageForward.childBounds.width + 4f;
        }
        if (this.btnUpLevel.IsVisible)
        {
            FurthestRightForBackAndClose += this.btnUpLevel.childBounds.width + 4f;
        }
        if (this.btnClose.IsVisible)
        {
            FurthestRightForBackAndClose += this.btnClose.childBounds.width + 4f;
        }

        if (FurthestRightForBackAndClose > FurthestRight)
            FurthestRight = FurthestRightForBackAndClose;

        //extra height for the bottom row
        FurthestDown += this.btnClose.childBounds.height + 4f;

        //Actually make the window
        this.SetWidth(UnityEngine.Mathf.CeilToInt(FurthestRight));
        this.SetHeight(UnityEngine.Mathf.CeilToInt(FurthestDown + 20f));

        //we've reached the bottom, so we want to set this back to where it was so that we can EndRow
        FurthestDown -= this.btnClose.childBounds.height;

        //bottommost
        this.AlignBottomButton(this.btnClose, ref FurthestRight, FurthestDown);
        this.AlignBottomButton(this.btnUpLevel, ref FurthestRight, FurthestDown);
        this.AlignBottomButton(this.btnPageForward, ref FurthestRight, FurthestDown);
        this.AlignBottomButton(this.btnPageBack, ref FurthestRight, FurthestDown);
    }

    /// <summary>
    /// Places a visible button ending at x, then moves x left past it and a 4 gap; e.g. x 480 and
    /// width 150 put the button at 330 and leave x at 326. Hidden buttons take no space.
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
    #endregion
    
    #region Controls

    /// <summary>
    /// Upper limit on grid rows, whatever the screen height.
    /// </summary>
    private const int AbsoluteMaxRows = 8;

    private int CurrentNumberOfRows
    {
        get
        {
            // Integer division of the space left after 210 reserved pixels; e.g. height 1080 and
            // button height 70 give 870/70 = 12, capped to 8, while Master's 116 gives 7.
            int numRows = (Game.Instance.ActualHeight - 210) / this.CurrentButtonHeight;
            if (numRows > AbsoluteMaxRows)
                numRows = AbsoluteMaxRows;

            return numRows;
        }
    }
    private int CurrentNumberOfColumns
    {
        get
        {
            // Each column takes the button width plus 10; e.g. width 1920 gives 1840/400 = 4
            // columns normally and 1840/490 = 3 for Master.
            return (Game.Instance.ActualWidth - 80) / (this.CurrentButtonWidth + 10);
        }
    }
    private int CurrentItemsPerPage
    {
        get
        {
            return CurrentNumberOfColumns * CurrentNumberOfRows;
        }
    }

    /// <summary>
    /// Recreated by every SetUpControls call, so these references always point at the current
    /// page's bottom row.
    /// </summary>
    private ZenmevelButton btnPageBack = null,
        btnPageForward = null,
        btnUpLevel = null,
        btnClose = null;

    /// <summary>
    /// Grid buttons of the current page in creation order; SetCurrentPage maps them one to one onto
    /// the page's entries.
    /// </summary>
    private List<ZenmevelButton> referenceItems = new List<ZenmevelButton>();

    /// <summary>
    /// Throws away all window content and rebuilds it. Grid button count is the smaller of one page
    /// and ItemsNeeded, and the bottom row comes after the grid. The button size must be set before
    /// itemsPerPage is read, because rows and columns depend on it.
    /// </summary>
    private void SetUpControls(int ItemsNeeded)
    {
        this.ClearAndResetWindowContent();
        this.referenceItems.Clear();
        this.BeginUnionedArea();
        
        switch (section)
        {
            case CraftingCategory.Master:
                this.CurrentButtonHeight = 116;
                this.CurrentButtonWidth = 480;
                break;
                
            default:
                this.CurrentButtonHeight = 70;
                this.CurrentButtonWidth = 390;
                break;
        }
        
        int itemsPerPage = this.CurrentItemsPerPage;

        if (itemsPerPage > ItemsNeeded)
            itemsPerPage = ItemsNeeded;

        int maxRows = this.CurrentNumberOfRows;
        int rowsSoFar = 0;

        ZenmevelButton newButton;
        for (int i=0;i<itemsPerPage;i++)
        {
            // Starts a new column after maxRows buttons, so the grid fills top to bottom first;
            // e.g. 8 rows and 10 items give columns of 8 and 2.
            if (rowsSoFar == maxRows)
            {
                rowsSoFar = 0;
                this.EndLayoutColumnAndStartAnother();
            }

            newButton = this.AddButton(this.CurrentButtonWidth, this.CurrentButtonHeight, "", null);
            this.referenceItems.Add(newButton);
            
            rowsSoFar++;
        }
        
        this.EndUnionedArea();

        this.BeginRow();
        {
            // Page buttons step Instance's page by one; visibility set in SetCurrentPage keeps
            // them from being clicked past either end.
            this.btnPageBack = this.AddButton(150, 26, Language.Current.GetValue("CraftingMen_btnPageBack"), delegate
            {
                Game.Instance.PlaySound("TabChange", SoundType.Interface);
                Instance.SetCurrentPage(Instance.currentPage - 1);
            });
            this.btnPageForward= this.AddButton(150, 26, Language.Current.GetValue("CraftingMen_btnPageForward"), delegate
            {
                Game.Instance.PlaySound("TabChange", SoundType.Interface);
                Instance.SetCurrentPage(Instance.currentPage + 1);
            });

            this.btnUpLevel = this.AddButton(150, 26, Language.Current.GetValue("CraftingMen_btnUpLevel"), this.HandleUpLevelClick);
            this.btnClose = this.AddButton(150, 26, Language.Current.GetValue("CraftingMen_btnClose"), this.HandleCloseClick);
        }
        this.EndRow();

        this.SetFromControls();
    }
    protected override void SubclassInit()
    {
        // Only a window that has never had a section defaults to Master; later inits keep the
        // section already chosen.
        if (this.section == CraftingCategory.Length)
            this.SetSectionDisplay(CraftingCategory.Master);
    }

    public override void PerformPreGUILogic()
    {
        // The window is forced hidden while the game runs as a multiplayer server, while the run
        // status is GameStart, or while any multi-stage process is active.
        bool HandlingServerMessageFromMatchInfo = Game.Instance.ProcessMode == ProcessMode.MultiplayerServer ||
              Game.Instance.RunStatus == RunStatus.GameStart;
        bool atResultsOrBeyond = Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None;

        if (atResultsOrBeyond || HandlingServerMessageFromMatchInfo)
            this.ShouldBeDrawnNextGUIFrame = false;
    }
    protected override void SubclassPreShow()
    { }
    protected override bool SubclassPreRender()
    {
        // Recentered every render because the width and height change with each page and section.
        this.CenterWindow();
        return base.SubclassPreRender();
    }

    /// <summary>
    /// Goes to the parent section when there is one. With no parent, grimore mode opens the
    /// reference menu's encyclopedia, and otherwise only the sound plays.
    /// </summary>
    private void HandleUpLevelClick()
    {
        Game.Instance.PlaySound("TabChange", SoundType.Interface);
        CraftingCategoryData data = CraftingCategoryData.Lookup[(int)Instance.section];
        // ParentSection is valid here because SetCurrentPage ran PreShow for the current section
        // before the button could be clicked.
        if (data != null && data.ParentSection != CraftingCategory.Length)
            Instance.SetSectionDisplay(data.ParentSection);
        else
        {
            if (this.IsCurrentlyWorkingInGrimoreMode)
            {
                ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
                ReferenceMenu.Instance.SetSectionDisplay(ReferenceMenu.ReferenceSection.GiantEncyclopedia);
            }
        }
    }
    /// <summary>
    /// Hides only this window; the section and page are kept for the next time it is shown.
    /// </summary>
    private void HandleCloseClick()
    {
        Game.Instance.PlaySound("TabChange", SoundType.Interface);
        this.ShouldBeDrawnNextGUIFrame = false;
    }

    /// <summary>
    /// Override to provide custom keyboard handling for your window.  Only handles NEW keypresses, NOT held down keypresses.
    /// </summary>
    /// <param name="Bind">The key bind that has just been pressed this frame.</param>
    /// <returns>True if you've handled this key.</returns>
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        // Cancel prefers the up-level action, then close, and returns false when neither button is
        // both visible and enabled, leaving the key unhandled.
        switch (Bind)
        {
            case KeyBind.Menu_Cancel:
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
                else
                {
                    return false;
                }

            // This bind is reported as handled without doing anything.
            case KeyBind.Menu_ConfirmOrAction2:
                return true;
        }
        
        return false;
    }
    #endregion
}
