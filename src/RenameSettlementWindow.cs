/*
 * Single-instance popup where the player types a new name for a settlement. Show stores the target
 * settlement and fills the textbox with its name, and PerformPreGUILogic keeps the window drawn
 * only while that target is non-null. SubclassReinitializeForNewGame clears the target, and Close
 * goes through ReinitializeForNewGame. A confirmed name takes effect only as a queued
 * RenameSettlement ability.
 */
using UnityEngine;
using Zenmevel.Universal;

public class RenameSettlementWindow : AbstractZenmevelWindow
{

    public static RenameSettlementWindow Instance = new RenameSettlementWindow();

    //Logic (and other assorted vars)
    public MacrogameLocation SettlementToRename = null;
    //Controls
    private ZenmevelTextbox txtInput;
    private ZenmevelButton btnConfirm;
    private ZenmevelButton btnCancel;

    private RenameSettlementWindow()
    {
        IsPaletteStyleWindow = true;
        AllowsDragging = false;
        DrawLayer = DrawLayer.GUI_LesserPopups;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        SettlementToRename = null;
    }

    protected override void SubclassInit()
    {
        ToolbarText = Language.Current.GetValue( "RenameSettlementWindow_Header" );
        txtInput = AddTextbox( 300, 26, "" );
        BeginRow();
        btnCancel = AddButton( 200, 26, Language.Current.GetValue( "Cancel" ), RenameSettlementWindow_Cancel );
        btnConfirm = AddButton( 200, 26, Language.Current.GetValue( "RenameSettlementWindow_Confirm" ), RenameSettlementWindow_Confirm );
        EndRow();
        SetFromControls();
        CenterWindow();
    }

    public void RenameSettlementWindow_Cancel()
    {
        Close();
    }

    public void RenameSettlementWindow_Confirm()
    {
        string newNameForSettlement = txtInput.GetText();
        newNameForSettlement = newNameForSettlement.Trim();

        // The input is trimmed and compared ignoring case, so " riverton " against "Riverton"
        // queues nothing and just closes. Any other text is queued, including an empty one.
        if ( !newNameForSettlement.Equals( SettlementToRename.Name, System.StringComparison.OrdinalIgnoreCase ) )
        {
            // The ability is issued by the entity the local player controls. It targets the
            // settlement's region ID and carries the new name in StringValueToActOn.
            QueuedAbilityUse use = QueuedAbilityUse.Create( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create( AbilityType.RenameSettlement ) );
            use.TargetRegionID = SettlementToRename.CalculateRegion().RegionPrimaryKeyID;
            use.StringValueToActOn = newNameForSettlement;
            Game.Instance.QueueAbilityUse( use );
        }
        Close();
    }

    public override void PerformPreGUILogic()
    {
        // Visibility follows the target: while SettlementToRename is null, the window is not
        // drawn.
        ShouldBeDrawnNextGUIFrame = SettlementToRename != null;
    }

    protected override void SubclassPreShow()
    {
        // Controls go to the origin, with both buttons 10 pixels below the textbox, before
        // SetFromControls. The horizontal centering below uses Bounds.width as it stands after
        // that call.
        txtInput.childBounds.x = 0;
        txtInput.childBounds.y = 0;
        txtInput.SetText( SettlementToRename.Name );
        btnConfirm.childBounds.y = txtInput.childBounds.yMax + 10;
        btnCancel.childBounds.y = txtInput.childBounds.yMax + 10;
        SetFromControls();

        txtInput.childBounds.x = (Bounds.width - txtInput.childBounds.width) / 2;
        btnConfirm.childBounds.x = btnCancel.childBounds.xMax + 10;
        // Half the width left over after both buttons and their 10-pixel gap becomes cancel's left
        // margin, which centers the pair.
        btnCancel.childBounds.x = (Bounds.width - btnConfirm.childBounds.width - btnCancel.childBounds.width - 10 ) / 2;
    }

    protected override bool SubclassPreRender()
    {
        CenterWindow();
        return base.SubclassPreRender();
    }

    //Show Logic
    public void Show( MacrogameLocation SettlementToRename )
    {
        // A call while the window is already showing is ignored, so an open rename keeps its first
        // target; a null settlement is ignored too.
        if ( !ShouldBeDrawnNextGUIFrame )
        {
            if ( SettlementToRename == null )
                return;
            this.SettlementToRename = SettlementToRename;
            string nameOfSettlement = this.SettlementToRename.Name;
            if ( !HasInitialized )
                PreShow();
            ZenmevelGUIManager.Instance.HideAnyVisibleInterruptWindows();
            ShouldBeDrawnNextGUIFrame = true;
            this.txtInput.SetText( nameOfSettlement );
            this.txtInput.SetFocus();
            SetFocus();
        }
    }
    private void Close()
    {
        ReinitializeForNewGame();
    }

    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        // Returning true marks the key as handled; both bound keys end in Close.
        switch ( Bind )
        {
            case KeyBind.Menu_ConfirmOrAction2:
                RenameSettlementWindow_Confirm();
                return true;
            case KeyBind.Menu_Cancel:
                RenameSettlementWindow_Cancel();
                return true;
            default:
                return false;
        }
    }

}
