/*
 * Shows the guardian powers that the local player's character can reach on its current continent's
 * settlement as a paged grid of crafting buttons, and lets the player confirm one to queue an
 * ability use. Show checks the context and stores the targeted and non-targeted filters and the
 * origin window; SetSectionDisplay then rebuilds distinctPowersList through ResetCurrentPowers and
 * lays out the page through SetCurrentPage, which also wires each button's click handler. A click
 * builds a tooltip in the shared tooltipBuffer and opens either an information popup or a confirm
 * popup whose accept handler, built by AddDelegate, queues the ability and sets
 * isWaitingOnResponseFromServer. ReceiveNotificationFromServerOfOrderPerformed clears that flag
 * and rebuilds the list while keeping the current page. Page size comes from the game's current
 * screen size and is recalculated on every page change.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuardianPowerInterface : AbstractZenmevelWindow {
    /// <summary>
    /// Single shared instance; the constructor is private, so other code reaches the window only
    /// through this field.
    /// </summary>
    public static GuardianPowerInterface Instance = new GuardianPowerInterface();

    /// <summary>
    /// Button size feeds both the layout in SetUpControls and the row and column counts below.
    /// </summary>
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
    /// Buttons of the current page only; entry i shows distinctPowersList[currentPage *
    /// CurrentItemsPerPage + i].
    /// </summary>
    private List<ZenmevelCraftingButton> referenceItems = new List<ZenmevelCraftingButton>();
    /// <summary>
    /// Shared by every click delegate: each click writes a full description into it, and
    /// GetStringAndResetForNextUpdate empties it when the popup takes the text.
    /// </summary>
    private readonly ZenmevelCharacterDoubleBuffer tooltipBuffer = new ZenmevelCharacterDoubleBuffer();

    /// <summary>
    /// Filtered and sorted power types built by ResetCurrentPowers; SetCurrentPage pages through
    /// this list.
    /// </summary>
    private readonly List<GuardianPowerType> distinctPowersList = new List<GuardianPowerType>();

    /// <summary>
    /// Set after a power is queued so that a second confirm does nothing until the server
    /// notification or a reinitialize clears it.
    /// </summary>
    private bool isWaitingOnResponseFromServer = false;

    private string HeaderText = "";
    public bool ShouldShowTargetedPowers = false;
    public bool ShouldShowNonTargetedPowers = false;
    public FromWindowType FromWindowType = FromWindowType.Normal;
    private int currentPage = 0;

    /// <summary>
    /// Deferred opt-out message chosen by Show and shown once by SubclassPreRender, which then
    /// resets it to None.
    /// </summary>
    private OptOutType ShowPopupOnNextRenderIfNeeded = OptOutType.None;

    private GuardianPowerInterface() {
        AllowsDragging = false;
        IsWindowBackgroundDrawn = true;
        AllowsKeyboardNavigation = false;
    }

    /// <summary>
    /// Clears the list and the wait flag so that neither carries over into a new game.
    /// </summary>
    protected override void SubclassReinitializeForNewGame() {
        this.distinctPowersList.Clear();
        this.isWaitingOnResponseFromServer = false;
    }

    private int CurrentNumberOfRows {
        get {
            // Rows are the height left after 210 reserved pixels divided by the 70-pixel button
            // height; at a height of 1080 that is 870 / 70 = 12, capped to 8, and at 700 it is 490
            // / 70 = 7.
            int result = (Game.Instance.ActualHeight - 210) / ButtonHeight;
            if (result > AbsoluteMaxRows)
                result = AbsoluteMaxRows;

            return result;
        }
    }

    private int CurrentNumberOfColumns {
        get {
            // Columns are the width after an 80-pixel margin divided by 400 (button plus a
            // 10-pixel gap); at a width of 1920 that is 1840 / 400 = 4.
            return (Game.Instance.ActualWidth - 80) / (ButtonWidth + 10);
        }
    }

    private int CurrentItemsPerPage {
        get {
            // At 1920x1080 this is 4 * 8 = 32 buttons per page.
            return this.CurrentNumberOfColumns * this.CurrentNumberOfRows;
        }
    }

    // this method places controls on the window itself; it should not access any game 'data'.
    private void SetUpControls(int NumberOfItemsNeeded) {
        // Every page change rebuilds the controls from scratch; the buttons are created blank and
        // SetCurrentPage fills them in afterwards.
        this.ClearAndResetWindowContent();
        this.referenceItems.Clear();

        BeginUnionedArea();
        int itemsToAdd = this.CurrentItemsPerPage;
        // Creates no more buttons than the page still needs, so a last page with 5 powers left
        // gets 5 buttons.
        if (itemsToAdd > NumberOfItemsNeeded)
            itemsToAdd = NumberOfItemsNeeded;

        int maxYPerColumn = CurrentNumberOfRows;

        int currentY = 0;
        for (int i = 0; i < itemsToAdd; i++) {
            // Fills each column top to bottom; with 8 rows the ninth button starts the second
            // column.
            if (currentY == maxYPerColumn) {
                currentY = 0;
                EndLayoutColumnAndStartAnother();
            }
            ZenmevelCraftingButton result = AddCraftingButton(GuardianPowerInterface.ButtonWidth, GuardianPowerInterface.ButtonHeight, "", null);
            this.referenceItems.Add(result);
            currentY++;
        }
        EndUnionedArea();

        BeginRow();
        this.btnPageBack = AddButton(150, 26, Language.Current.GetValue("GuardianPowerInterface_btnPageBack"), delegate {
            Game.Instance.PlaySound("TabChange", SoundType.Interface);
            // SetCurrentPage clamps the index, so these handlers step the page without checking
            // bounds themselves.
            this.SetCurrentPage(this.currentPage - 1);
        });
        this.btnPageForward = AddButton(150, 26, Language.Current.GetValue("GuardianPowerInterface_btnPageForward"), delegate {
            Game.Instance.PlaySound("TabChange", SoundType.Interface);
            this.SetCurrentPage(this.currentPage + 1);
        });
        btnUpLevel = AddButton(150, 26, Language.Current.GetValue("GuardianPowerInterface_btnUpLevel"), delegate {
            Game.Instance.PlaySound("TabChange", SoundType.Interface);
            // Goes back to the window this one was opened from, as recorded in FromWindowType, and
            // then hides this window.
            if ( this.FromWindowType == FromWindowType.DeveloperHijinx ) {
                DeveloperHijinksWindow.Instance.Show();
            } else if ( this.FromWindowType == FromWindowType.ReferenceInfo ) {
                ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
                ReferenceMenu.Instance.SetSectionDisplay( ReferenceMenu.ReferenceSection.GiantEncyclopedia );
            } else {
                ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
                ReferenceMenu.Instance.SetSectionDisplay( ReferenceMenu.ReferenceSection.ContinentStatus );
            }
            this.ShouldBeDrawnNextGUIFrame = false;
        });
        btnClose = AddButton(150, 26, Language.Current.GetValue("GuardianPowerInterface_btnClose"), delegate {
            Game.Instance.PlaySound("TabChange", SoundType.Interface);
            this.ShouldBeDrawnNextGUIFrame = false;
        });
        EndRow();

        SetFromControls();
    }

    protected override void SubclassInit() {
    }

    //we need this method basically just because we need to stop showing this if the player is no longer able to select
    public override void PerformPreGUILogic() {
        // Checked before every GUI frame, so the window closes itself on a multiplayer server, at
        // game start, or while a multi-stage process is running.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer || Game.Instance.RunStatus == RunStatus.GameStart || Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None)
            this.ShouldBeDrawnNextGUIFrame = false;
    }

    protected override bool SubclassPreRender() {
        // Centered on every render because SetCurrentPage changes the window's width and height.
        CenterWindow();

        if (this.ShowPopupOnNextRenderIfNeeded != OptOutType.None) {
            // Shown here rather than in Show so that the message appears once the window is
            // actually rendering.
            Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PopUpOptOutDoNotWorryMessageIfLocalPlayer( this.ShowPopupOnNextRenderIfNeeded );
            this.ShowPopupOnNextRenderIfNeeded = OptOutType.None;
        }

        return base.SubclassPreRender();
    }

    /// <summary>
    /// Rebuilds the power list and then the page; with TryToRetainCurrentPage the page index is
    /// kept, clamped if the list shrank, and the fade is left alone, otherwise the fade restarts
    /// from 0 and page 0 is shown.
    /// </summary>
    public void SetSectionDisplay(string HeaderText, bool TryToRetainCurrentPage) {
        this.HeaderText = HeaderText;
        this.ResetCurrentPowers();
        if (!TryToRetainCurrentPage)
            this.FadeInAmount = 0f;
        this.SetCurrentPage(TryToRetainCurrentPage ? this.currentPage : 0);
    }
    public void SetCurrentPage(int PageIndex) {
        this.currentPage = PageIndex;
        if (this.currentPage < 0)
            this.currentPage = 0;

        int itemsPerPage = CurrentItemsPerPage;

        // With 33 powers and 32 per page this is 2 pages; an empty list gives 0 pages, so
        // currentPage ends as -1 and startAt is clamped back to 0 below.
        int numberOfPages = Mathf.CeilToInt((float)distinctPowersList.Count / (float)itemsPerPage);
        if (this.currentPage >= numberOfPages)
            this.currentPage = numberOfPages - 1;

        // Index of the first power on this page; page 1 at 32 per page starts at 32.
        int startAt = this.currentPage * itemsPerPage;
        if (startAt < 0)
            startAt = 0;


        // Passes the number of powers left from startAt, so with 33 powers page 1 creates a single
        // button.
        SetUpControls(distinctPowersList.Count - startAt);

        int previousPage = this.currentPage - 1;
        int nextPage = this.currentPage + 1;
        if (previousPage >= 0)
            this.btnPageBack.IsVisible = true;
        else
            this.btnPageBack.IsVisible = false;

        if (nextPage < numberOfPages)
            this.btnPageForward.IsVisible = true;
        else
            this.btnPageForward.IsVisible = false;

        // The button that goes back up a level is shown only when both kinds of power are listed.
        if (ShouldShowNonTargetedPowers && ShouldShowTargetedPowers)
            this.btnUpLevel.IsVisible = true;
        else
            this.btnUpLevel.IsVisible = false;

        this.ToolbarText = this.HeaderText;
        // Adds a page indicator such as "    (2/3)" only when there is more than one page.
        if (numberOfPages > 1)
            this.ToolbarText += "    (" + ( this.currentPage + 1 ) + "/" + numberOfPages + ")";

        float maxWidth = 0;
        float maxHeight = 0;

        bool canUseTargetedPowers;
        bool canUseNonTargetedPowers;

        // A null CurrentChunk allows only targeted powers and a non-null one allows only
        // non-targeted powers; on a multiplayer server or at game start neither kind is allowed.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer || Game.Instance.RunStatus == RunStatus.GameStart) {
            canUseTargetedPowers = false;
            canUseNonTargetedPowers = false;
        } else if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk == null) {
            canUseTargetedPowers = true;
            canUseNonTargetedPowers = false;
        } else {
            canUseTargetedPowers = false;
            canUseNonTargetedPowers = true;
        }

        //update the individual crafting buttons
        for (int i = 0; i < this.referenceItems.Count; i++) {
            // Guards against a button index past the end of the list.
            if (startAt >= this.distinctPowersList.Count)
                continue;
            // The lookup table is indexed by the enum's integer value.
            GuardianPowerTypeData data = GuardianPowerTypeData.Lookup[ (int)this.distinctPowersList[startAt] ];

            ZenmevelCraftingButton button = this.referenceItems[i];
            button.IsVisible = true;
            button.Image = data.Icon;
            button.MainTextCharacterSize = 13f;

            // Despite its name this means "usable now": it is cleared when the location forbids
            // this kind of power or when the eligibility check returns anything but Unknown, which
            // this code treats as success.
            bool hasEnoughResources = true;
            bool disabledDueToInWrongPlace_ForDelegate = false;

            if (data.RequiresTargetWorldMapCoordinates && !canUseTargetedPowers) {
                disabledDueToInWrongPlace_ForDelegate = true;
                hasEnoughResources = false;
            } else if ( !data.RequiresTargetWorldMapCoordinates && !canUseNonTargetedPowers) {
                disabledDueToInWrongPlace_ForDelegate = true;
                hasEnoughResources = false;
            }

            if ( hasEnoughResources && GetResultTypeIfPowerWereAttempted( data ) != AbilityUseResultType.Unknown )
                hasEnoughResources = false;

            // Per-iteration local captured by the delegates below, so each button's handler refers
            // to its own power.
            GuardianPowerTypeData dataForMouseover = data;
            // Usable buttons recheck eligibility at click time, because the game state may have
            // changed since layout; a problem found then gives an information popup, otherwise a
            // confirm popup whose accept delegate comes from AddDelegate.
            if (hasEnoughResources) {
                button.Style = Game.defButton;
                button.SetClickDelegate(delegate {
                    bool hasProblem = false;
                    dataForMouseover.WriteDescriptionForGuardianPowerInterfaceTooltip(true, this.tooltipBuffer);
                    if ( disabledDueToInWrongPlace_ForDelegate ) {
                        this.tooltipBuffer.Add("\n\n");
                        this.tooltipBuffer.Add(ColorMath.LightRedString);
                        if ( dataForMouseover.RequiresTargetWorldMapCoordinates )
                            this.tooltipBuffer.Add(Language.Current.GetValue("GuardianPowerInterface_CannotUseBecauseNotOnWorldMap"));
                        else
                            this.tooltipBuffer.Add(Language.Current.GetValue("GuardianPowerInterface_CannotUseBecauseOnWorldMap"));
                        this.tooltipBuffer.Add(ColorMath.WhiteString);
                        hasProblem = true;
                    } else {
                        AbilityUseResultType resultIfPowerWasUsedNow = GetResultTypeIfPowerWereAttempted( dataForMouseover );
                        if ( resultIfPowerWasUsedNow != AbilityUseResultType.Unknown ) {
                            this.tooltipBuffer.Add("\n\n");
                            this.tooltipBuffer.Add(ColorMath.LightRedString);
                            this.tooltipBuffer.Add( dataForMouseover.GetErrorExplanationMessage( resultIfPowerWasUsedNow ) );
                            this.tooltipBuffer.Add(ColorMath.WhiteString);
                            hasProblem = true;
                        }
                    }
                    if ( hasProblem )
                        Game.Instance.ShowPopup( dataForMouseover.GetTextForGuardianInterfaceButton( !hasProblem ).Replace("\n"," ").Replace("\r"," "), this.tooltipBuffer.GetStringAndResetForNextUpdate() );
                    else
                        ConfirmPopup.Instance.Show( dataForMouseover.GetTextForGuardianInterfaceButton( !hasProblem ).Replace("\n"," ").Replace("\r"," "), this.tooltipBuffer.GetStringAndResetForNextUpdate(),
                            this.AddDelegate( dataForMouseover ), null,
                            Language.Current.GetValue("GuardianPowerInterface_UseThisPower"), Language.Current.GetValue("GuardianPowerInterface_DoNotUseThisPower") );
                });
            } else {
                // Unusable buttons always open an information popup with the description and,
                // where one applies, the reason in light red.
                button.Style = null; //delete it just out of an abundance of paranoid safety, since the default is necessary for the growing Scroll to show up right
                button.SetClickDelegate(delegate {
                    dataForMouseover.WriteDescriptionForGuardianPowerInterfaceTooltip(true, this.tooltipBuffer);
                    if ( disabledDueToInWrongPlace_ForDelegate ) {
                        this.tooltipBuffer.Add("\n\n");
                        this.tooltipBuffer.Add(ColorMath.LightRedString);
                        if ( dataForMouseover.RequiresTargetWorldMapCoordinates )
                            this.tooltipBuffer.Add(Language.Current.GetValue("GuardianPowerInterface_CannotUseBecauseNotOnWorldMap"));
                        else
                            this.tooltipBuffer.Add(Language.Current.GetValue("GuardianPowerInterface_CannotUseBecauseOnWorldMap"));
                        this.tooltipBuffer.Add(ColorMath.WhiteString);
                    } else {
                        AbilityUseResultType resultIfPowerWasUsedNow = GetResultTypeIfPowerWereAttempted( dataForMouseover );
                        if ( resultIfPowerWasUsedNow != AbilityUseResultType.Unknown ) {
                            this.tooltipBuffer.Add("\n\n");
                            this.tooltipBuffer.Add(ColorMath.LightRedString);
                            this.tooltipBuffer.Add( dataForMouseover.GetErrorExplanationMessage( resultIfPowerWasUsedNow ) );
                            this.tooltipBuffer.Add(ColorMath.WhiteString);
                        }
                    }
                    Game.Instance.ShowPopup( dataForMouseover.GetTextForGuardianInterfaceButton( false ).Replace("\n"," ").Replace("\r"," "), this.tooltipBuffer.GetStringAndResetForNextUpdate() );
                });
            }
            // Button text differs between usable and unusable powers.
            button.MainText = data.GetTextForGuardianInterfaceButton( hasEnoughResources );

            // Tracks the furthest right and bottom edges of the buttons so the window can be sized
            // to fit them.
            if ( button.childBounds.xMax > maxWidth)
                maxWidth = button.childBounds.xMax;
            if ( button.childBounds.yMax > maxHeight)
                maxHeight = button.childBounds.yMax;
            
            startAt++;
        }

        // Width of the bottom row: each visible button adds its width plus a 4-pixel gap, and the
        // window is widened if this exceeds the button grid.
        float totalNeededWidth = 0f;
        if (btnPageBack.IsVisible)
            totalNeededWidth += btnPageBack.childBounds.width + 4f;
        if (btnPageForward.IsVisible)
            totalNeededWidth += btnPageForward.childBounds.width + 4f;
        if (btnUpLevel.IsVisible)
            totalNeededWidth += btnUpLevel.childBounds.width + 4f;
        if (btnClose.IsVisible)
            totalNeededWidth += btnClose.childBounds.width + 4f;
        if (totalNeededWidth > maxWidth)
            maxWidth = totalNeededWidth;
        // Adds room for the bottom row plus 4 pixels; the window height then adds another 20
        // pixels.
        maxHeight += this.btnClose.childBounds.height + 4f;

        SetWidth( Mathf.CeilToInt( maxWidth ) );
        SetHeight( Mathf.CeilToInt( maxHeight + 20f ) );

        // Moves back up to the top edge of the bottom row, which becomes the y of the bottom
        // buttons.
        maxHeight -= this.btnClose.childBounds.height;

        // Places the buttons right to left from the window's width; with a width of 800 and
        // 150-pixel buttons, close lands at x 650, up-level at 496, forward at 342 and back at
        // 188.
        AlignBottomButton( this.btnClose, ref maxWidth, maxHeight);
        AlignBottomButton( this.btnUpLevel, ref maxWidth, maxHeight);
        AlignBottomButton( this.btnPageForward, ref maxWidth, maxHeight);
        AlignBottomButton( this.btnPageBack, ref maxWidth, maxHeight);
    }
    /// <summary>
    /// Hidden buttons take no space; each visible one moves x left by its width, is placed there,
    /// and then leaves a 4-pixel gap.
    /// </summary>
    private void AlignBottomButton( ZenmevelButton Button, ref float x, float y ) {
        if ( Button.IsVisible ) {
            x -= Button.childBounds.width;
            Button.childBounds.y = y;
            Button.childBounds.x = x;
            x -= 4f;
        }
    }

    protected override bool CustomHandleKeyboard(KeyBind Bind) {
        switch (Bind) {
            case KeyBind.Menu_Cancel:
                // While a confirm popup is open the key is left unhandled so the popup can take
                // it.
                if (ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame)
                    return false; //ignore in that case
                // Cancel prefers the up-level button and falls back to close, recording the chosen
                // button as the control that last received a keyboard confirm press.
                if (this.btnUpLevel.IsEnabled && this.btnUpLevel.IsVisible) {
                    ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = this.btnUpLevel;
                    return true;
                } else if (this.btnClose.IsEnabled && this.btnClose.IsVisible) {
                    ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = this.btnClose;
                    return true;
                }
                return false;
            case KeyBind.Menu_ConfirmOrAction2:
                if (ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame)
                    return false; //ignore in that case
                // This key is consumed without further action unless a confirm popup is open.
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Builds the confirm popup's accept handler, which checks eligibility one more time at confirm
    /// time, then queues a guardian-power ability use for the controlled entity, adding the target
    /// point only for targeted powers and the debug override only when opened from the developer
    /// window.
    /// </summary>
    private ZenmevelButtonClickDelegate AddDelegate(GuardianPowerTypeData Data) {
        return delegate {
            // Ignores repeated confirms while an earlier use is still waiting on the server.
            if (this.isWaitingOnResponseFromServer)
                return;

            ZenmevelPoint targetPoint = GetCurrentTargetPoint( Data );

            AbilityUseResultType resultIfPowerWasUsedNow = GetResultTypeIfPowerWereAttempted( Data );
            if ( resultIfPowerWasUsedNow != AbilityUseResultType.Unknown ) {
                // A failed recheck plays the rejected sound and explains the result instead of
                // queuing anything.
                ZenmevelGUIManager.Instance.PlayInputRejectedSound();
                Popup.Instance.Show("", Data.GetErrorExplanationMessage( resultIfPowerWasUsedNow ), false, OptOutType.None );
                return;
            }

            ZenmevelGUIManager.Instance.PlayThatClickingSoundThatJalranoAlwaysAsksFor();
            QueuedAbilityUse queuedAbilityUse = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID,
                Ability.Create(AbilityType.UseGuardianPower));
            queuedAbilityUse.GuardianPowerType = Data.Type;
            
            if (Data.RequiresTargetWorldMapCoordinates) {
                queuedAbilityUse.TargetPoint = targetPoint;            
            }

            if ( this.FromWindowType == FromWindowType.DeveloperHijinx )
                queuedAbilityUse.UsingDevDebugOverride = true;

            Game.Instance.QueueAbilityUse( queuedAbilityUse );

            // Stays set until ReceiveNotificationFromServerOfOrderPerformed or a reinitialize
            // clears it.
            isWaitingOnResponseFromServer = true;
        };
    }

    // returns ZenmevelPoint.ZeroZeroPoint if not relevant
    private ZenmevelPoint GetCurrentTargetPoint(GuardianPowerTypeData Data) {
        // Targeted powers aim at the character's own world map location; there is no separate
        // target selection.
        ZenmevelPoint result;
        if (Data.RequiresTargetWorldMapCoordinates)
            result = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim;
        else
            result = ZenmevelPoint.ZeroZeroPoint;

        return result;
    }

    //if the power was used, would it be a success or not?
    private AbilityUseResultType GetResultTypeIfPowerWereAttempted(GuardianPowerTypeData Data) {
        // Returns Unknown when the character is on no continent, which callers treat the same as
        // success; the developer-window flag is passed into both eligibility checks.
        AbilityUseResultType resultType;

        Continent continent = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetContinentIAmOnEvenIfNotInChunk();
        if ( continent != null ) {
            ZenmevelPoint targetPoint = GetCurrentTargetPoint( Data );
            if ( Data.RequiresTargetWorldMapCoordinates )
                resultType = Data.GetIsEligibleToExecuteTargeted( continent, targetPoint, this.FromWindowType == FromWindowType.DeveloperHijinx, null );
            else
                resultType = Data.GetIsEligibleToExecuteNonTargeted( continent, this.FromWindowType == FromWindowType.DeveloperHijinx, null );
        } else
            resultType = AbilityUseResultType.Unknown;

        return resultType;
    }

    /// <summary>
    /// Returns 0 when there is no continent or settlement, otherwise the number of scrolls stored
    /// in the settlement.
    /// </summary>
    public int  GetCountOfGuardianPowerScrolls() {
        Continent result = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetContinentIAmOnEvenIfNotInChunk();
        if ( result == null )
            return 0;
        MacrogameLocation settlement = result.GetSettlement();
        if ( settlement == null )
            return 0;

        return settlement.CitySubData.StoredGuardianPowerScrolls.Count;
    }

    /// <summary>
    /// Leaves the list empty when there is no continent or settlement; otherwise it keeps each
    /// valid power that passes every filter: stock above zero in Normal mode, the targeted and
    /// non-targeted switches, city-building powers only when the chunk's node is a ground-level
    /// settlement, and unlocked in the current world unless opened from the developer window.
    /// </summary>
    public void ResetCurrentPowers() {
        this.distinctPowersList.Clear();

        Continent continent = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetContinentIAmOnEvenIfNotInChunk();
        if ( continent == null )
            return;

        MacrogameLocation settlement = continent.GetSettlement();
        if ( settlement == null )
            return;

        bool isOnWorldMap = false;
        Chunk chunk = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk;
        if ( chunk != null )
            isOnWorldMap = chunk.Metadata.DungeonNode.NodeType == DungeonNodeType.GroundLevelSettlement;

        GuardianPowerTypeData data;
        // Walks every enum value from 0 up to, but not including, Length.
        for ( GuardianPowerType i = 0 ; i < GuardianPowerType.Length; i++ ) {
            data = GuardianPowerTypeData.Lookup[ (int)i ];
            if ( data.IsNotValidPower )
                continue;

            if ( this.distinctPowersList.Contains(i) ) {
                continue; //no duplicates
            }

            if ( FromWindowType == FromWindowType.Normal && settlement.CitySubData.GetAmountInStockpile( i ) <= 0 ) {
                //this is a player event, and they don't have a powerup of that sort
                continue;
            }

            if ( this.ShouldShowTargetedPowers == false &&
                data.RequiresTargetWorldMapCoordinates ) {
                continue;
            }

            if ( this.ShouldShowNonTargetedPowers == false &&
                !data.RequiresTargetWorldMapCoordinates ) {
                continue;
            }

            if ( !isOnWorldMap &&
                data.SeedingCategory == GuardianPowerSeedingCategory.CityBuilding ) {
                continue;
            }

            if ( FromWindowType != FromWindowType.DeveloperHijinx ) {
                if ( data.GetHasBeenUnlockedInCurrentWorld() == false )
                    continue; //skip
            }

            this.distinctPowersList.Add( i );
        }

        // Orders by seeding category, then profession type, then enchant category, then enchant
        // magnitude, and finally by name.
        this.distinctPowersList.Sort(delegate(GuardianPowerType LeftItem, GuardianPowerType RightItem) {
            if (LeftItem == RightItem) return 0;

            GuardianPowerTypeData left = GuardianPowerTypeData.Lookup[(int)LeftItem];
            GuardianPowerTypeData right = GuardianPowerTypeData.Lookup[(int)RightItem];

            if ( left.SeedingCategory != right.SeedingCategory )
                return left.SeedingCategory.CompareTo( right.SeedingCategory );

            if ( left.ProfessionTypeData.Type != right.ProfessionTypeData.Type )
                return left.ProfessionTypeData.Type.CompareTo( right.ProfessionTypeData.Type );

            if ( left.ForSortingOnly_EnchantCategory != right.ForSortingOnly_EnchantCategory )
                return left.ForSortingOnly_EnchantCategory.CompareTo( right.ForSortingOnly_EnchantCategory );
            if ( left.ForSortingOnly_EnchantMagnitude != right.ForSortingOnly_EnchantMagnitude )
                return left.ForSortingOnly_EnchantMagnitude.CompareTo( right.ForSortingOnly_EnchantMagnitude );
            
            return left.Name.CompareTo( right.Name );
        });
    }

    /// <summary>
    /// Clears the wait and rebuilds the list while keeping the page, so stock used by the last
    /// order is reflected.
    /// </summary>
    public void ReceiveNotificationFromServerOfOrderPerformed() {
        this.isWaitingOnResponseFromServer = false;
        this.SetSectionDisplay( Language.Current.GetValue("GuardianPowerInterface_Header"), true );
    }

    /// <summary>
    /// Refuses to open on a multiplayer server, at game start, or with no continent or settlement;
    /// the window is marked visible before the list is built, so in Normal mode an empty list hides
    /// it again and shows an explanation popup instead.
    /// </summary>
    public void Show( bool ShouldShowTargetedPowers, bool ShouldShowNonTargetedPowers, FromWindowType FromWindowType ) {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer || Game.Instance.RunStatus == RunStatus.GameStart)
            return; //can never bring this up either

        Continent continent = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetContinentIAmOnEvenIfNotInChunk();
        if ( continent == null )
            return;

        MacrogameLocation settlement = continent.GetSettlement();
        if (settlement == null)
            return;

        this.ShouldBeDrawnNextGUIFrame = true;
        this.ShouldShowTargetedPowers = ShouldShowTargetedPowers;
        this.ShouldShowNonTargetedPowers = ShouldShowNonTargetedPowers;
        this.FromWindowType = FromWindowType;
        SetSectionDisplay( Language.Current.GetValue("GuardianPowerInterface_Header"), false );

        if ( FromWindowType == FromWindowType.Normal ) {
            if ( ShouldShowNonTargetedPowers ) {
                if ( this.distinctPowersList.Count <= 0 ) {
                    this.ShouldBeDrawnNextGUIFrame = false;
                    Game.Instance.ShowPopup( Language.Current.GetValue("GuardianPowerInterface_Header"), Language.Current.GetValue("CannotOpenSettlementGuardianPowersWindow_Explanation"));
                } else {
                    // Which opt-out message is queued depends on whether non-targeted powers were
                    // requested.
                    this.ShowPopupOnNextRenderIfNeeded = OptOutType.PlayerJustTalkedToHearthGuardianStoneAboutGuardianPowerScroll;
                }
            } else {
                if ( this.distinctPowersList.Count <= 0 ) {
                    this.ShouldBeDrawnNextGUIFrame = false;
                    Game.Instance.ShowPopup( Language.Current.GetValue("GuardianPowerInterface_Header"), Language.Current.GetValue("CannotOpenTargetedGuardianPowersWindow_Explanation"));
                } else {
                    this.ShowPopupOnNextRenderIfNeeded = OptOutType.PlayerJustOpenedGuardianPowersMenuOnMap;
                }
            }
        }
    }

    /// <summary>
    /// Reinitializes before hiding, so the next Show starts without a stale wait flag or power
    /// list.
    /// </summary>
    public void Close() {
        this.ReinitializeForNewGame();
        this.ShouldBeDrawnNextGUIFrame = false;
    }
}
