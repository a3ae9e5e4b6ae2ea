/*
 * Tooltip-style window showing the name of the item in an inventory slot, with an element icon and
 * a hint naming the inventory key bindings. A caller sets SlotBeingShown, and PerformPreGUILogic
 * decides visibility from it; on a multiplayer server the window is always hidden.
 * SubclassPreRender rebuilds the text only when the item or quantity differs from the last shown
 * one. It then positions the window relative to the HUD inventory and clears SlotBeingShown, so
 * the slot must be set again every frame for the window to stay up.
 */
using System.Linq;
using UnityEngine;

public class ItemNameOnlyWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Single shared instance; the private constructor stops other instances.
    /// </summary>
    public static ItemNameOnlyWindow Instance = new ItemNameOnlyWindow();

    const int elementWidth = 200, elementHeight = 20;

    private ZenmevelLabel label = null;
    private ZenmevelLabel elementIconLabel = null;

    /// <summary>
    /// Change-detection state for SubclassPreRender; it is reset to null and 0 when the window
    /// hides, so the next show always rebuilds the text.
    /// </summary>
    private InventoryItem lastItemShown = null;
    private int lastQuantityShown = 0;
    public InventorySlot SlotBeingShown = null;

    /// <summary>
    /// Collects the text pieces; GetStringAndResetForNextUpdate empties it for the next rebuild.
    /// </summary>
    private ZenmevelCharacterDoubleBuffer buffer = new ZenmevelCharacterDoubleBuffer();

    private ItemNameOnlyWindow()
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.IsTooltipStyleWindow = true;
        this.OverrideBackgroundStyle = Game.defPanelTextWhite;

        this.DrawLayer = DrawLayer.GUI_TooltipWindows;
    }
    protected override void SubclassReinitializeForNewGame()
    {
        this.SlotBeingShown = null;
        this.lastItemShown = null;
        this.lastQuantityShown = 0;
    }
    protected override void SubclassInit()
    {
        this.BeginRow();
        this.label = this.AddLabel(elementWidth, elementHeight, "", BitmapFontType.SommetBlackOutline, 13f);
        this.label.InnerColor = ColorMath.White;
        this.elementIconLabel = this.AddLabel(36, 36, "");
        
        this.EndRow();
        this.SetFromControls();
    }

    public override void PerformPreGUILogic()
    {
        // The old value is kept so the shown-to-hidden transition can be detected below.
        bool OldValue = this.ShouldBeDrawnNextGUIFrame;
        //Don't show this in the server
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            this.ShouldBeDrawnNextGUIFrame = false;
        else this.ShouldBeDrawnNextGUIFrame = this.SlotBeingShown != null && this.SlotBeingShown.Item != null;

        // Clearing on hide means reopening over the same item still rebuilds its text.
        if (OldValue && !this.ShouldBeDrawnNextGUIFrame)
            this.SubclassReinitializeForNewGame();
    }

    protected override bool SubclassPreRender()
    {
        if (this.SlotBeingShown == null || this.SlotBeingShown.Item == null)
            return false;

        // A new item or a changed quantity triggers a rebuild and sets FadeInAmount to 0.
        if(this.SlotBeingShown.Item != this.lastItemShown || this.SlotBeingShown.NumberOfItems != this.lastQuantityShown)
        {
            this.FadeInAmount = 0f;
            this.buffer.Add(this.SlotBeingShown.Item.GetItemName());

            Ability itemAbility = this.SlotBeingShown.Item.GetAssociatedAbility();
            bool CanContinue = true;
            MagicElement elementType = MagicElement.None;
            if (itemAbility != null)
            {
                elementType = itemAbility.TypeData.Element;

                // For an ability no tier of which is known to the controlled entity on this
                // continent, a red not-yet-known note is appended and the binding hint is left
                // out.
                if (!itemAbility.TypeData.GetIsAnyTierKnownOnContinent(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity))
                {
                    this.buffer.Add("   [#ff2626](").Add(Language.Current.GetValue("Crafting_NotYetKnown")).Add(")[#ffffff]");
                    CanContinue = false;
                }
            }

            // The localized hint takes three placeholders, filled with the descriptions of the
            // usable, enchant and commodity inventory bindings in that order.
            if (CanContinue)
                this.buffer.Add("[#999999]  -  ").Add(string.Format(Language.Current.GetValue("OpenInventoryForDetails"),
                    Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.OpenInventory_Usable2),
                    Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.OpenInventory_Enchants2),
                    Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.OpenInventory_Commodities)));

            this.label.SetText(this.buffer.GetStringAndResetForNextUpdate());
            // The label is sized before the icon is placed 2 units past its right edge on the same
            // row.
            this.label.SetSizeToText();

            if (elementType == MagicElement.None)
                elementIconLabel.IsEnabled = elementIconLabel.IsVisible = false;
            else
            {
                MagicElementData elementData = MagicElementData.Lookup[(int)elementType];
                this.elementIconLabel.IsEnabled = this.elementIconLabel.IsVisible = true;
                this.elementIconLabel.childBounds.x = this.label.childBounds.xMax + 2f;
                this.elementIconLabel.childBounds.y = label.childBounds.y;
                this.elementIconLabel.Image = elementData.BaseImage;
                // The delegate captures this element's data, so hovering the icon adds that
                // element's name to the next tooltip.
                this.elementIconLabel.SetMouseoverDelegate(delegate ()
                {
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip(elementData.Name, TooltipLinePriorityType.Normal);
                });
            }
        }

        // Recomputed every frame so windowBoxBounds.height is current for the y position below.
        this.SetFromControls();

        Inventory localInventory = null;
        if (Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.Inventory != null)
            localInventory = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.Inventory;

        // Base x sits 10 past the inventory start; a slot whose translated X is 3 shifts the
        // window right by 150.
        int x = ChunkNonGUIHUD.MaxInventoryStartingX + 10;
        // The window's height plus 37 is subtracted so its bottom sits above the inventory's
        // starting y.
        int y = ChunkNonGUIHUD.MaxInventoryStartingY - Mathf.RoundToInt(this.windowBoxBounds.height) - 37;

        if (localInventory != null)
        {
            ZenmevelPoint point = ChunkNonGUIHUD.TranslateInterfacePointToActualPoint(localInventory.FindPointWith(this.SlotBeingShown));
            // A negative X means the slot was not found in the local inventory, and the base x is
            // kept.
            if (point.X >= 0)
                x += point.X * 50;
        }

        this.SetPosition(x, y);

        this.lastItemShown = this.SlotBeingShown.Item;
        this.lastQuantityShown = this.SlotBeingShown.NumberOfItems;
        this.SlotBeingShown = null;

        return true;
    }
}
