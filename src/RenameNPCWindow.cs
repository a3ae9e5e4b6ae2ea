/*
 * Small popup for giving an NPC a new name. Show stores the NPC, prepares the controls and fills
 * the textbox with the NPC's current effective name. PerformPreGUILogic derives visibility from
 * NPCToRename, so the window stays up while it is set. Confirming queues a RenameNPC ability
 * carrying the trimmed name. Both confirm and cancel close through ReinitializeForNewGame, whose
 * subclass hook clears NPCToRename.
 */
using System;

public class RenameNPCWindow : AbstractZenmevelWindow
{
  public static RenameNPCWindow Instance = new RenameNPCWindow();
  public NPCStateDescriptor NPCToRename = null;

  private ZenmevelTextbox txtInput;
  private ZenmevelButton btnConfirm;
  private ZenmevelButton btnCancel;

  private RenameNPCWindow()
    : base()
  {
    this.IsPaletteStyleWindow = true;
    this.AllowsDragging = false;
    this.DrawLayer = global::DrawLayer.GUI_LesserPopups;
  }

  protected override void SubclassReinitializeForNewGame()
  {
    this.NPCToRename = null;
  }

  protected override void SubclassInit()
  {
    this.ToolbarText = Language.Current.GetValue("RenameNPCWindow_Header");

    this.txtInput = AddTextbox(300, 26, "");
    this.BeginRow();
    this.btnCancel = AddButton(200, 26, Language.Current.GetValue("Cancel"), RenameNPCWindow_Cancel);
    this.btnConfirm = AddButton(200, 26, Language.Current.GetValue("RenameNPCWindow_Confirm"), RenameNPCWindow_Confirm);
    this.EndRow();

    this.SetFromControls();
    this.CenterWindow();
  }

  public void RenameNPCWindow_Cancel()
  {
    this.Close();
  }

  public void RenameNPCWindow_Confirm()
  {
    string newName = txtInput.GetText();
    newName = newName.Trim();

    // Ordinal comparison after trimming: "  Bob " against a nickname of "Bob" queues nothing and
    // only closes, while a change in letter case does count as a rename.
    if (!newName.Equals(NPCToRename.Entity.CharacterInstanceSubData.Nickname, StringComparison.InvariantCulture))
    {
      //queue ability
      QueuedAbilityUse queuedAbility = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create(AbilityType.RenameNPC));
      queuedAbility.StrategyOrCityOrderPerformingNPCID = NPCToRename.Entity.PrimaryKeyID;
      queuedAbility.StringValueToActOn = newName;
      Game.Instance.QueueAbilityUse(queuedAbility);
    }
    this.Close();
  }

  public override void PerformPreGUILogic()
  {
    // Visibility follows NPCToRename on every pass, so clearing it is what hides the window.
    this.ShouldBeDrawnNextGUIFrame = (this.NPCToRename != null);
  }

  protected override void SubclassPreShow()
  {
    // The textbox is reset to the origin and the buttons are placed 10 below it before
    // SetFromControls runs. Only after that are the x positions centred against Bounds.width.
    this.txtInput.childBounds.x = 0;
    this.txtInput.childBounds.y = 0;
    this.txtInput.SetText(NPCToRename.Entity.GetEffectiveEntityName());
    this.btnConfirm.childBounds.y = this.txtInput.childBounds.yMax + 10;
    this.btnCancel.childBounds.y = this.txtInput.childBounds.yMax + 10;

    SetFromControls();

    // For example, a Bounds.width of 420 and a 300-wide textbox put the textbox at x = 60.
    this.txtInput.childBounds.x = (this.Bounds.width - this.txtInput.childBounds.width) / 2;
    this.btnConfirm.childBounds.x = this.btnCancel.childBounds.xMax + 10;
    // Centres the two 200-wide buttons and their 10 gap: with a width of 420, (420 - 200 - 200 -
    // 10) / 2 = 5.
    this.btnCancel.childBounds.x = (this.Bounds.width - this.btnConfirm.childBounds.width - this.btnCancel.childBounds.width - 10) / 2;
  }

  protected override bool SubclassPreRender()
  {
    this.CenterWindow();

    return base.SubclassPreRender();
  }

  public void Show(NPCStateDescriptor NPCToRename)
  {
    // Ignored while the window is already open, and for a null NPC or one without an Entity, so
    // the current rename is left untouched.
    if (ShouldBeDrawnNextGUIFrame)
      return;
    if (NPCToRename == null)
      return;
    if (NPCToRename.Entity == null)
      return;

    this.NPCToRename = NPCToRename;
    string newName = this.NPCToRename.Entity.GetEffectiveEntityName();

    // PreShow runs first if the window has not initialized yet, so the textbox set below already
    // exists.
    if (!this.HasInitialized)
      this.PreShow();

    ZenmevelGUIManager.Instance.HideAnyVisibleInterruptWindows();

    this.ShouldBeDrawnNextGUIFrame = true;

    this.txtInput.SetText(newName);
    this.txtInput.SetFocus();
    this.SetFocus();
  }

  private void Close()
  {
    this.ReinitializeForNewGame();
  }

  protected override bool CustomHandleKeyboard(KeyBind Bind)
  {
    switch (Bind)
    {
      // The confirm key submits the same way as the button. Any other key returns false and is not
      // handled here.
      case KeyBind.Menu_ConfirmOrAction2:
        this.RenameNPCWindow_Confirm();
        return true;
      case KeyBind.Menu_Cancel:
        this.RenameNPCWindow_Cancel();
        return true;
      default:
        return false;
    }
  }
}
