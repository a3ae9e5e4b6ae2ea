/*
 * A tooltip-style window describes the item in a single inventory or equipment slot. Show only
 * records the slot. PerformPreGUILogic shows the window only while that slot holds an item, and
 * SubclassPreRender builds the statistics text, places the window above the inventory bar and then
 * forgets the slot. So callers must call Show again every frame to keep the tooltip open. When the
 * tooltip goes from shown to hidden, its remembered state is cleared, so the next item fades in
 * fresh.
 */
using System;
using UnityEngine;

public class ItemDescriptionWindow : AbstractZenmevelWindow
{
  public static ItemDescriptionWindow Instance = new ItemDescriptionWindow();

  private ZenmevelDoubleBufferedLabel label = null;
  private ZenmevelLabel elementIconLabel = null;
  /// <summary>
  /// The item and quantity from the previous render; a change in either restarts the fade-in.
  /// </summary>
  private InventoryItem lastItemShown = null;
  private int lastQuantityShown = 0;

  /// <summary>
  /// At most one of these is set at a time, because each Show overload clears the other field.
  /// </summary>
  private InventorySlot InventorySlotBeingShown = null;
  private EquipmentSlot EquipmentSlotBeingShown = null;

  private ItemDescriptionWindow()
  {
    this.IsPaletteStyleWindow = true;
    this.AllowsDragging = false;
    this.IsTooltipStyleWindow = true;
    this.OverrideBackgroundStyle = Game.defPanelTextWhite;
    this.DrawLayer = DrawLayer.GUI_TooltipWindows;
  }

  protected override void SubclassReinitializeForNewGame()
  {
    this.InventorySlotBeingShown = null;
    this.EquipmentSlotBeingShown = null;
    this.lastItemShown = null;
    this.lastQuantityShown = 0;
  }
  
  protected override void SubclassInit()
  {
    this.BeginRow();
    this.label = AddDoubleBufferedLabel(200, 20, BitmapFontType.SommetBlackOutline, 13);
    this.elementIconLabel = AddLabel(36, 36, "");
    this.EndRow();
    this.SetFromControls();
  }
  
  public override void PerformPreGUILogic()
  {
    bool preShown = this.ShouldBeDrawnNextGUIFrame;

    if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
      this.ShouldBeDrawnNextGUIFrame = false;
    else
    {
      this.ShouldBeDrawnNextGUIFrame = this.GetShouldBeShown();
    }

    // Clearing lastItemShown on hide means that hovering the same item again still fades in.
    if (preShown && !this.ShouldBeDrawnNextGUIFrame)
      this.SubclassReinitializeForNewGame();    
  }

  private bool GetShouldBeShown()
  {
    if (this.InventorySlotBeingShown != null)
      return this.InventorySlotBeingShown.Item != null;
    else if (this.EquipmentSlotBeingShown != null)
      return this.EquipmentSlotBeingShown.EquippedItem != null;
    else
      return false;
  }

  protected override bool SubclassPreRender()
  {
    if (!this.GetShouldBeShown())
      return false;

    InventoryItem item = this.GetItemBeingShown();
    int quantity = this.GetQuantityOfItemBeingShown();

    if (item != this.lastItemShown || quantity != this.lastQuantityShown)
    {
      this.FadeInAmount = 0f;
    }
    
    // Items with no associated ability are described at tier 0. Otherwise the ability's tier is
    // used, with a minimum of 1.
    int tloTier = 0;
    MagicElement element = MagicElement.None;

    Ability tloAbility = item.GetAssociatedAbility();
    if (tloAbility != null)
    {
      element = tloAbility.TypeData.Element;
      tloTier = tloAbility.TypeData.GetTierOnLocalClientContinent_NonSim();
      if (tloTier < 1)
        tloTier = 1;
    }

    this.label.Buffer.Clear();
    item.WriteItemStatisticsToBuffer(this.label.Buffer, InventoryItem.WriteStatisticsToBufferType.Normal, tloTier, quantity, false);
    this.label.SizeTextLabel(300,600);

    if (element == MagicElement.None)
      this.elementIconLabel.IsEnabled = this.elementIconLabel.IsVisible = false;
    else
    {
      MagicElementData elementData = MagicElementData.Lookup[(int)element];

      this.elementIconLabel.IsEnabled = this.elementIconLabel.IsVisible = true;
      // Places the element icon at the top-right corner of the statistics label.
      this.elementIconLabel.childBounds.x = label.childBounds.xMax - this.elementIconLabel.childBounds.width;
      this.elementIconLabel.childBounds.y = label.childBounds.y;
      this.elementIconLabel.Image = elementData.BaseImage;
      this.elementIconLabel.SetMouseoverDelegate(delegate 
      {
        ZenmevelGUIManager.Instance.AddLineToNextTooltip(elementData.Name, TooltipLinePriorityType.Normal);
      });
    }

    this.SetFromControls();

    Inventory playerInventory = null;
    if (Game.Instance.LocalPlayerAccount != null
      && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null
      && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.Inventory != null)
      playerInventory = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.Inventory;

    int startingX = ChunkNonGUIHUD.MaxInventoryStartingX + 20;

    // Sits 72 pixels above the inventory bar's top, allowing for the window's own height.
    int startingY = ChunkNonGUIHUD.MaxInventoryStartingY - Mathf.RoundToInt(this.windowBoxBounds.height) - 72;
    if (this.InventorySlotBeingShown != null)
    {
      if (playerInventory != null)
      {
        ZenmevelPoint pointForBox = ChunkNonGUIHUD.TranslateInterfacePointToActualPoint(playerInventory.FindPointWith(this.InventorySlotBeingShown));
        // Moves 50 pixels right per inventory column. For example, column 3 gives +150. A negative
        // X is treated as not found.
        if (pointForBox.X >= 0)
          startingX += pointForBox.X * 50;
      }
    }
    else if (this.EquipmentSlotBeingShown != null)
    {
      // Equipment slots are offset by their enum value minus 1, times 50, so the slot with value 1
      // gets no offset.
      startingX += ((int)this.EquipmentSlotBeingShown.Type-1) * 50;
    }
    this.SetPosition(startingX, startingY);

    this.lastItemShown = item;
    this.lastQuantityShown = quantity;
    // Forgetting the slot here makes the tooltip close next frame unless Show is called again.
    this.InventorySlotBeingShown = null;
    this.EquipmentSlotBeingShown = null;
    return true;
  }

  private InventoryItem GetItemBeingShown()
  {
    if (this.InventorySlotBeingShown != null)
      return this.InventorySlotBeingShown.Item;
    else if (this.EquipmentSlotBeingShown != null)
      return this.EquipmentSlotBeingShown.EquippedItem;
    else
      return null;
  }

  private int GetQuantityOfItemBeingShown()
  {
    if (this.InventorySlotBeingShown != null)
      return this.InventorySlotBeingShown.NumberOfItems;
    else if (this.EquipmentSlotBeingShown != null)
      return 1;
    else
      return 0;
  }

  public void Show(EquipmentSlot EquipmentSlotToShow)
  {
    this.InventorySlotBeingShown = null;
    this.EquipmentSlotBeingShown = EquipmentSlotToShow;
  }

  public void Show(InventorySlot InventorySlotToShow)
  {
    this.EquipmentSlotBeingShown = null;
    this.InventorySlotBeingShown = InventorySlotToShow;
  }
}
