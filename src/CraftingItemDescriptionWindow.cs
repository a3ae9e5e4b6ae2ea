/*
 * A single shared popup that describes one crafting ability choice while either the equip-known
 * menu or the craft-new menu is being drawn. Show stores the choice and window type and raises a
 * rebuild flag, and the rebuild runs later in SubclassPreRender, once one of those two menus
 * reports it will draw. The rebuild clears the controls and then lays out a header, an optional
 * icon, a description and tier details. In the learning modes it adds material icons with
 * mouseover tooltips, then an action button and a close or cancel button, and centers the window.
 * The action and close buttons null the choice, which hides the window on the next
 * PerformPreGUILogic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class CraftingItemDescriptionWindow : CustomPositioningWindow
{
    /// <summary>
    /// Side length in pixels of the square icon label, and also the lowest y at which the button
    /// row may start, so the buttons never sit over the icon.
    /// </summary>
    const int SECOND_COLUMN_WIDTH_AND_HEIGHT = 220;
    const int THIRD_COLUMN_OPTIONAL_WIDTH = 500;

    /// <summary>
    /// Width shared by the header, description and tier-detail labels.
    /// </summary>
    public const int CRAFTING_DESCRIPTION_WIDTH = 500;


    #region Variables and Constructor
    /// <summary>
    /// Created eagerly, and the constructor is private, so every caller uses this one instance.
    /// </summary>
    public static CraftingItemDescriptionWindow Instance = new CraftingItemDescriptionWindow();

    private CraftingItemDescriptionWindow()
    {
        IsPopupAndShouldPreventOtherInput = true;
        IsPaletteStyleWindow = true;
        IsInterruptWindow = true;
        ShouldDrawUnderlyingBox = true;

        this.DrawLayer = DrawLayer.GUI_LesserPopups;
    }

    /// <summary>
    /// The ability being shown; while it is null, PerformPreGUILogic keeps the window hidden and
    /// ReinInit builds nothing.
    /// </summary>
    AbilityTypeData ChoiceToShow = null;
    /// <summary>
    /// Scratch buffer reused for each label in ReinInit; every use ends with
    /// GetStringAndResetForNextUpdate so one label's text never carries into the next.
    /// </summary>
    ZenmevelCharacterDoubleBuffer workingBuffer = new ZenmevelCharacterDoubleBuffer();
    /// <summary>
    /// Kept apart from workingBuffer because the tooltip delegates fill it later, on mouseover,
    /// long after the layout pass is done.
    /// </summary>
    private readonly ZenmevelCharacterDoubleBuffer tooltipBuffer = new ZenmevelCharacterDoubleBuffer();
    #endregion


    /// <summary>
    /// With the choice nulled, ReinInit returns at its first check without clearing NeedsToReInit,
    /// so the flag stays raised until the next Show supplies a choice.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
        base.SubclassReinitializeForNewGame();
        ChoiceToShow = null;

        NeedsToReInit = true;
    }

    protected override void SubclassInit()
    {
        base.SubclassInit();
    }

    /// <summary>
    /// Also requires one of the two crafting menus to be drawing, so closing either menu hides this
    /// popup even though the choice is kept.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        ShouldBeDrawnNextGUIFrame = ChoiceToShow != null &&
            ( CraftingEquipKnownMenu.Instance.ShouldBeDrawnNextGUIFrame || CraftingCraftNewMenu.Instance.ShouldBeDrawnNextGUIFrame );
    }

    /// <summary>
    /// The rebuild happens here, just before drawing, so it picks up whatever Show set since the
    /// last frame; the method always returns true.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        base.SubclassPreRender();

        if ( NeedsToReInit )
            ReinInit();

        return true;
    }
    /// <summary>
    /// Raised by Show and by the new-game reset; lowered only once ReinInit passes both of its
    /// early exits and builds the controls.
    /// </summary>
    bool NeedsToReInit = false;
    /// <summary>
    /// Decides whether material costs are listed and which action button appears; it stays
    /// EquipKnown until Show sets it.
    /// </summary>
    CraftingWindowType CraftingWindowType = CraftingWindowType.EquipKnown;

    private void ReinInit()
    {
        if ( ChoiceToShow == null )
            return; //we probably just got closed

        if ( ( !CraftingEquipKnownMenu.Instance.ShouldBeDrawnNextGUIFrame &&
            !CraftingCraftNewMenu.Instance.ShouldBeDrawnNextGUIFrame ) )
            return; //didn't figure out whether we're drawing equipped, or crafting a new one, yet

        // Lowered only after both early exits, so a rebuild that had to wait is tried again on
        // every pre-render until a menu opens.
        NeedsToReInit = false;


        this.ClearAndResetWindowContent();

        // Example: known tier 2 with the craft-new menu drawing shows tier 3; a result below 1 is
        // raised to 1, and anything above GetHighestPossibleTier is capped, so known tier 3 of
        // highest 3 in craft-new still shows 3.
        int tier = ChoiceToShow.GetTierOnLocalClientContinent_NonSim();
        if ( CraftingCraftNewMenu.Instance.ShouldBeDrawnNextGUIFrame )
            tier++;
        if ( tier < 1 )
            tier = 1;
        if ( tier > ChoiceToShow.GetHighestPossibleTier() )
            tier = ChoiceToShow.GetHighestPossibleTier();

        BeginRow();
        BeginVerticalGroupWithinRow();

        BeginVerticalGroupWithinRow();

        //main header
        ZenmevelLabel header = AddLabel( CRAFTING_DESCRIPTION_WIDTH, 20, "", BitmapFontType.SommetBlackOutline, 15.0f );

        // Each of the three WriteCraftingDescriptionTo calls puts workingBuffer in a different
        // buffer slot and null in the others, so each label gets only the text routed to that
        // slot; the third argument is true when the equip-known menu is drawing.
        ChoiceToShow.WriteCraftingDescriptionTo( null, workingBuffer, CraftingEquipKnownMenu.Instance.ShouldBeDrawnNextGUIFrame, null, tier, true );
        // Prepends an inline color tag to the header text.
        header.SetText( "[#fffc26]" + workingBuffer.GetStringAndResetForNextUpdate() );
        header.InnerColor = ColorMath.White;
        // Moves the header 200 pixels right so it clears the icon column.
        header.childBounds.x += 200;

        // Fixed position given to the icon label inside the window.
        ZenmevelPoint customFrameOffsetPoint;
        customFrameOffsetPoint.X = -30;
        customFrameOffsetPoint.Y = -20;

        GameImage icon = null;
        ZenmevelPoint iconOffsetPoint;
        // LargeIcon is preferred and Icon is the fallback, but when Icon is null no icon is shown,
        // even if LargeIcon is set.
        if ( ChoiceToShow.Icon == null )
            icon = null;
        else if ( ChoiceToShow.LargeIcon != null )
        {
            icon = ChoiceToShow.LargeIcon;
            iconOffsetPoint = GetOffsetPointToAchieveCenterPoint( 102, 112, ChoiceToShow.LargeIcon.SpriteWidth, ChoiceToShow.LargeIcon.SpriteHeight );
        }
        else
        {
            icon = ChoiceToShow.Icon;
            iconOffsetPoint = GetOffsetPointToAchieveCenterPoint( 102, 112, ChoiceToShow.Icon.SpriteWidth, ChoiceToShow.Icon.SpriteHeight );
        }

        //second column: icon
        if ( icon != null )
        {
            ZenmevelLabel docked = AddLabel( SECOND_COLUMN_WIDTH_AND_HEIGHT, SECOND_COLUMN_WIDTH_AND_HEIGHT, "" );
            docked.Image = icon;
            docked.childBounds.x = customFrameOffsetPoint.X;
            docked.childBounds.y = customFrameOffsetPoint.Y;
        }

        //second and third columns: blurb
        ZenmevelLabel blurb = AddLabel( CRAFTING_DESCRIPTION_WIDTH, 20, "", BitmapFontType.SommetBlackOutline, 13.0f );
        // If the tier-1 crafting materials are not all unlocked, a localized placeholder that
        // names the ability replaces the description.
        if ( ChoiceToShow.GetHaveAllCraftingMaterialsBeenUnlocked( 1 ) )
            ChoiceToShow.WriteCraftingDescriptionTo( workingBuffer, null, CraftingEquipKnownMenu.Instance.ShouldBeDrawnNextGUIFrame, null, tier, true );
        else
            workingBuffer.Add( string.Format( Language.Current.GetValue( "DetailsCurrentlyHidden" ),ChoiceToShow.GetAbilityName( 1 ) ) );
        blurb.SetText( workingBuffer.GetStringAndResetForNextUpdate() );
        // Sizing the height to the wrapped text lets the next label be stacked at this label's
        // yMax.
        blurb.SetHeightToTextAndWordWrap();
        blurb.InnerColor = ColorMath.White;
        blurb.childBounds.x += 200;
        blurb.childBounds.y += 20;

        // Left edge and running bottom that the later labels and icon rows are placed against.
        float currentX = blurb.childBounds.x;
        float currentY = blurb.childBounds.yMax;

        //third column: DSP (details on tier)
        blurb = AddLabel( CRAFTING_DESCRIPTION_WIDTH, 20, "", BitmapFontType.SommetBlackOutline, 13.0f );
        ChoiceToShow.WriteCraftingDescriptionTo( null, null, CraftingEquipKnownMenu.Instance.ShouldBeDrawnNextGUIFrame, workingBuffer, tier, true );
        blurb.SetText( workingBuffer.GetStringAndResetForNextUpdate() );
        blurb.SetHeightToTextAndWordWrap();
        // Tier details are light yellow, and they turn light red only when not all tiers are known
        // and crafting cannot be performed for the controlled entity.
        blurb.InnerColor = ColorMath.LightYellow;
        if ( !ChoiceToShow.GetAreAllTiersKnownOnContinent( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity ) &&
            !ChoiceToShow.CanCraftingBePerformed( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity ) )
            blurb.InnerColor = ColorMath.LightRed;
        blurb.childBounds.x = currentX;
        blurb.childBounds.y = currentY;

        currentY = blurb.childBounds.yMax;

        // Integer running bottom that later sets where the buttons begin; the materials section
        // pushes it further down.
        int currentYInt = Mathf.RoundToInt( currentY );

        //FOURTH COLUMN: TOOLTIPS

        switch ( CraftingWindowType )
        {
            default:
                break;
            // Costs are listed only in Reference and LearnNew modes; EquipKnown falls to the
            // default case and lists none.
            case global::CraftingWindowType.Reference:
            case global::CraftingWindowType.LearnNew:
            //if we've already learned it, don't show costs to reach the next tier
            if ( !ChoiceToShow.GetAreAllTiersKnownOnContinent( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity ) )
            {
                // Each list entry stands for one unit, so a material type that appears twice gets
                // two icons and a count of 2 in its tooltip.
                List<MaterialTypeData> craftingMaterialCosts = ChoiceToShow.GetCraftingCostsForTier( tier );

                #region Material Costs to Unlock
                blurb = AddLabel( CRAFTING_DESCRIPTION_WIDTH, 20, Language.Current.GetValue( "Crafting_CraftingCostsToLearnNetTier" ), BitmapFontType.SommetBlackOutline, 13.0f );

                blurb.childBounds.x = currentX;
                blurb.childBounds.y = currentY;

                currentY = blurb.childBounds.yMax;

                currentYInt = Mathf.RoundToInt( currentY );

                //FOURTH COLUMN: MATERIAL NAMES
                if ( craftingMaterialCosts != null )
                {
                    // One 32-pixel icon row is reserved here, and each wrap adds another, so the
                    // buttons stay below the icons.
                    currentYInt += 32;

                    int count = 0;
                    float startingX = currentX;
                    for ( int i = 0; i < craftingMaterialCosts.Count; i++ )
                    {
                        MaterialTypeData material = craftingMaterialCosts[i];

                        //skip anything that doesn't actually have a staticiconcode
                        if ( material.GetStaticIcon() == null )
                            continue;

                        // Each icon takes 32 + 4 pixels, so a full row of ten spans 360 pixels;
                        // the eleventh icon starts a new row 32 pixels lower at the starting x.
                        if ( count >= 10 )
                        {
                            currentYInt += 32;
                            count = 0;
                            currentX = startingX;
                            currentY += 32;
                        }

                        ZenmevelLabel staticLabel = AddLabel( 32, 32, "");

                        staticLabel.Image = material.GetStaticIcon();
                        staticLabel.childBounds.x = currentX;
                        staticLabel.childBounds.y = currentY;

                        currentX += 32 + 4;

                        count++;

                        // The delegate captures this iteration's material and the whole cost list,
                        // so the tooltip is rebuilt on every mouseover with the current settlement
                        // stock.
                        staticLabel.SetMouseoverDelegate( delegate()
                            {
                                ZenmevelCharacterDoubleBuffer buffer = this.tooltipBuffer;

                                buffer.Add( "[#fffc26]" ).Add( material.GetMaterialName() ).Add( "[#ffffff]\n" );
                                buffer.Add( material.GetMaterialDescription() );

                                // Counts list entries of this material's type; for a list A, B, A,
                                // material A shows 2.
                                int materialCostsIfOnlyUpgradingSrc = 0;
                                for ( int f = 0; f < craftingMaterialCosts.Count; f++ )
                                {
                                    if ( craftingMaterialCosts[f].Type == material.Type )
                                        materialCostsIfOnlyUpgradingSrc++;
                                }

                                int materialsInStockpile = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetCountOfMaterialInRelevantSettlementInventory( material.Type );

                                buffer.Add( ColorMath.WhiteString );

                                buffer.Add( '\n' );
                                buffer.Add( '\n' ).Add( Language.Current.GetValue( "Crafting_MaterialsToCraft" ) ).Add( ":    " ).Add( materialCostsIfOnlyUpgradingSrc.ToString("#,##0") );
                                // The stockpile line turns light red when there is less in stock
                                // than needed, and WhiteString then resets the color.
                                if ( materialsInStockpile < materialCostsIfOnlyUpgradingSrc )
                                    buffer.Add( ColorMath.LightRedString );
                                buffer.Add( '\n' ).Add( Language.Current.GetValue( "Crafting_SettlmentMaterials" ) ).Add( ":    " ).Add( materialsInStockpile.ToString("#,##0") );
                                buffer.Add( ColorMath.WhiteString );
                                // Taking the string resets tooltipBuffer, so each mouseover starts
                                // with an empty buffer.
                                ZenmevelGUIManager.Instance.AddLineToNextTooltip( buffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal );
                            } );
                    }
                }
                #endregion
            }
            break;
        }

        EndVerticalGroupWithinRow();

        EndRow();


        // Example: if the content ends at y 150, it is raised to 220 and the buttons start at 228,
        // which is 8 pixels below the icon.
        if ( currentYInt < SECOND_COLUMN_WIDTH_AND_HEIGHT )
            currentYInt = SECOND_COLUMN_WIDTH_AND_HEIGHT;

        currentYInt += 8;

        int AddToInventoryButtonWidth = 720;
        int AddToInventoryButtonHeight = 40;
        string text;
        ZenmevelButtonClickDelegate clickDelegate;
        ZenmevelButton buttY;
        switch ( CraftingWindowType )
        {
            default:
                break;
            case global::CraftingWindowType.EquipKnown:
            // The label is formatted with the number of spell gem items of this ability type held
            // in the inventory, or 0 when there is no inventory.
            text = string.Format( Language.Current.GetValue( "Crafting_AddToInventory" ),
            Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.Inventory == null || ChoiceToShow == null ? 0 :
            Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.Inventory.GetCountOfItemWithTypeAndAbilityType( InventoryItemType.SpellGem, ChoiceToShow.RawType ) );
            // Queues a PerformEquipKnown ability for the controlled entity for this ability type,
            // then hides the window by nulling the choice.
            clickDelegate = delegate()
                {
                    if ( ChoiceToShow != null )
                    {
                        Game.Instance.PlaySound( "TabChange", SoundType.Interface);
                        QueuedAbilityUse queued = QueuedAbilityUse.Create( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create( AbilityType.PerformEquipKnown) );
                        queued.AbilityTypeToCraft = ChoiceToShow.RawType;
                        Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.TryToUseAbilityWhileIgnoringResendsAndAnyOtherNormalFactors( queued );
                    }
                    ShouldBeDrawnNextGUIFrame = false;
                    ChoiceToShow = null;
                };
            buttY = AddButton( AddToInventoryButtonWidth, AddToInventoryButtonHeight, text, clickDelegate );
            buttY.childBounds.y = currentYInt;
            currentYInt = Mathf.RoundToInt( buttY.childBounds.yMax );
            break;
            case global::CraftingWindowType.LearnNew:
            // The learn button appears only if crafting can be performed, the prerequisite is
            // unlocked and the top tier is not yet reached; in trial mode the next tier must also
            // be at most 2, so tier 1 reached shows it and tier 2 reached hides it.
            int currentTierReached = ChoiceToShow == null ? 0 : ChoiceToShow.GetTierOnLocalClientContinent_NonSim();
            int highestTier = ChoiceToShow == null ? 0 : ChoiceToShow.GetHighestPossibleTier();
            bool hasPrerequisite = ChoiceToShow != null && ChoiceToShow.GetHasPrerequisiteBeenUnlockedOnContinent_NonSim();
            if ( ChoiceToShow != null && ChoiceToShow.CanCraftingBePerformed( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity ) &&
                ( !Game.Instance.IsTrialModeEffective || currentTierReached + 1 <= 2 ) && hasPrerequisite != false &&
                currentTierReached < highestTier )
            {
                int buttonWidth = 720;
                int buttonHeight = 40;

                
                // The enclosing condition already requires currentTierReached < highestTier, so
                // the label shows currentTierReached + 1.
                text = string.Format( Language.Current.GetValue( "Crafting_LearnNextTier" ),
                    currentTierReached < highestTier ? currentTierReached + 1 : currentTierReached );

                // Reads ChoiceToShow at click time to queue a PerformCraft ability for the
                // controlled entity, then hides the window.
                clickDelegate = delegate()
                {
                    Game.Instance.PlaySound( "TabChange", SoundType.Interface);
                    QueuedAbilityUse queued = QueuedAbilityUse.Create( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create( AbilityType.PerformCraft) );
                    queued.AbilityTypeToCraft = ChoiceToShow.RawType;
                    Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.TryToUseAbilityWhileIgnoringResendsAndAnyOtherNormalFactors( queued );
                    ShouldBeDrawnNextGUIFrame = false;
                    ChoiceToShow = null;
                };
                buttY = AddButton( buttonWidth, buttonHeight, text, clickDelegate );
                buttY.childBounds.y = currentYInt;
                currentYInt = Mathf.RoundToInt( buttY.childBounds.yMax );
            }
            break;
        }



        // Reference mode says Close and the other modes say Cancel; this button is always placed
        // below any action button.
        text = Language.Current.GetValue( ( CraftingWindowType == CraftingWindowType.Reference ? "Close" : "Cancel" ) );
        clickDelegate = delegate()
            {
                Game.Instance.PlaySound( "TabChange", SoundType.Interface);
                ShouldBeDrawnNextGUIFrame = false;
                ChoiceToShow = null;
            };
        buttY = AddButton( AddToInventoryButtonWidth, AddToInventoryButtonHeight, text, clickDelegate );
        buttY.childBounds.y = currentYInt;

        SetFromControls();
        CenterWindow();
    }
    /// <summary>
    /// Builds nothing itself; it only raises the flag, and the layout follows on the next
    /// pre-render once a crafting menu is drawing.
    /// </summary>
    public void Show( CraftingWindowType WindowType, AbilityTypeData Choice )
    {
        this.ChoiceToShow = Choice;
        this.CraftingWindowType = WindowType;
        NeedsToReInit = true;
    }

    /// <summary>
    /// Goes through the base reinitialize path rather than nulling the choice directly.
    /// </summary>
    public void Close()
    {
        this.ReinitializeForNewGame();
    }

    /// <summary>
    /// Halves the size by a right shift; a 64 by 48 sprite centered on (102, 112) gives (70, 88).
    /// </summary>
    private ZenmevelPoint GetOffsetPointToAchieveCenterPoint( int DesiredCenterX, int DesiredCenterY, int Width, int Height )
    {
        ZenmevelPoint aP;
        aP.X = DesiredCenterX - ( Width >> 1 );
        aP.Y = DesiredCenterY - ( Height >> 1 );
        return aP;
    }

    /// <summary>
    /// Both the cancel bind and Menu_ConfirmOrAction2 close the window; returning true marks the
    /// key as handled, and false leaves it for other handlers.
    /// </summary>
    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        switch ( Bind )
        {
            //cancel
            case KeyBind.Menu_ConfirmOrAction2:
            case KeyBind.Menu_Cancel:
            Close();
            return true;
        }

        //some other bind
        return false;
    }
    
}
