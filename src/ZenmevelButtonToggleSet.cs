using UnityEngine;
using System.Collections.Generic;
using System;

//A button set that allows the player to toggle selections
//Can allow multiple or one item at a time to be toggled on. Toggling off is always allowed
//Also contains a scrollbar, for presenting large numbers of buttons without it swamping the display
public class ZenmevelButtonToggleSet<ItemType> : AbstractZenmevelControl
{
  public ZenmevelScrollbarVertical Scrollbar;
  public bool AllowMultiSelect = true;
  public bool AlwaysShowScrollbar = false;

  private List<ItemType> items = new List<ItemType>();

  private List<Rect> itemLastRects = new List<Rect>();
  private List<bool> selectionStates = new List<bool>();
  private ZenmevelSize sizePerItem = ZenmevelSize.Create(0,0);
  private ZenmevelButtonSetItemClicked<ItemType> itemClickedDelegate = null; 
  private ZenmevelButtonSetItemToGUIContentDelegate<ItemType> itemToGUIContentDelegate = null;
  private ZenmevelButtonSetItemMouseoverDelegate<ItemType> itemMouseoverDelegate = null;
  public int TopOffsetY = 12; //this is to keep the top of the highlight button from being cut off!!  Yes, it's a magic number...
  public float LastMaxInnerY = 0;
  private Dictionary<ItemType, bool> rememberedSelectionStates;

  public ZenmevelButtonToggleSet() : base()
  {
    Scrollbar = new ZenmevelScrollbarVertical();
  }

  #region Initial Setup
  public void SetItems(IEnumerable<ItemType> Items)
  {
    items.Clear();
    selectionStates.Clear();
    if (Items != null)
    {
      items.AddRange(Items);
      while (selectionStates.Count < items.Count) selectionStates.Add(false);
    }
  }
  //memorize the contents of the selection state, so if we clear or reorder the items, you can recall it by reapplying
  public void MemorizeSelectionStates()
  {
    if (rememberedSelectionStates == null)
      rememberedSelectionStates = new Dictionary<ItemType, bool>();
    else
      rememberedSelectionStates.Clear();
    for (int i = 0; i < selectionStates.Count; i++)
    {
      if (selectionStates[i])
        rememberedSelectionStates[items[i]] = true;
    }
  }
  //recall the contents of the selection state
  public void RecallSelectionStates()
  {
    // Recall only sets states to true. Anything already selected stays selected, and a new item
    // that matches a remembered one becomes selected too.
    if (rememberedSelectionStates == null) return;
    for (int i = 0; i < items.Count; i++)
    {
      if (rememberedSelectionStates.ContainsKey(items[i]))
        selectionStates[i] = true;
    }
  }
  #endregion
  #region Read/Write Selection States
  //Add an item to the list of things that are currently selected
  public void AddSelectedItem(ItemType NewSelectedItem)
  {
    // In single-select mode the old pick is cleared first. Every index equal to the new item is
    // then marked, so duplicates all light up.
    if (!AllowMultiSelect) ClearSelection();
    for (int i = 0; i < items.Count; i++)
      if ((items[i] == null && NewSelectedItem == null) ||
          ((items[i] != null && NewSelectedItem != null) && 
            items[i].Equals(NewSelectedItem)))
        selectionStates[i] = true;
  }
  //Add an item to the list of things that are currently selected
  public void AddSelectedItems(IEnumerable<ItemType> NewSelectedItem)
  {
    foreach (ItemType item in NewSelectedItem)
      AddSelectedItem(item);
  }
  //Remove an item from the list of things that are currently selected
  public void RemoveSelectedItem(ItemType NewSelectedItem)
  {
    // Calls Equals on the stored item, so a null argument matches only null entries.
    for (int i = 0; i < items.Count; i++)
      if ((items[i] == null && NewSelectedItem == null) ||
          (items[i] != null && items[i].Equals(NewSelectedItem)))
        selectionStates[i] = false;
  }
  //Clears the list of selected things to be nothing
  public void ClearSelection()
  {
    for (int i = 0; i < items.Count; i++)
      selectionStates[i] = false;
  }
  //Clears the list of selected things to be everything
  public void SetAllSelected()
  {
    for (int i = 0; i < items.Count; i++)
      selectionStates[i] = true;
  }
  //Clears the list of selected things to be random
  public void RandomizeSelection()
  {
    for (int i = 0; i < items.Count; i++)
      selectionStates[i] = Configuration.PermanentRandom.NextBool();
  }
  //returns the item list itself
  public List<ItemType> GetItems()
  {
    // This is the live list, not a copy. Adding or removing through it leaves selectionStates out
    // of step with items.
    return this.items;
  }
  //clears all items from both the selections and also the display.  Useful for copying and reordering things.
  public void ClearItems()
  {//clears all items from both the selections and also the display.  Useful for copying and reordering things.
    items.Clear();
    selectionStates.Clear();
  }
  //adds to the item and selections list.  Useful for adding new data to be displayed... and then selected or not
  public void AddItem(ItemType Item)
  {
    items.Add(Item);
    selectionStates.Add(false);
  }
  #endregion
  #region Read Formatted Data
  //returns an IEnumerable with all of the items that are currently toggled on
  public IEnumerable<ItemType> GetSelectedItems()
  {
    for (int i = 0; i < items.Count; i++)
    {
      if (selectionStates[i])
      {
        yield return items[i];
      }
    }
  }
  //returns the first selected item, or null if none was selected
  public ItemType GetFirstSelectedItemOrNull()
  {
    for (int i = 0; i < items.Count; i++)
      if (selectionStates[i])
        return items[i];
    // For value types this returns the default value, not null, so it cannot tell "none selected"
    // apart from a selected default.
    return default(ItemType);
  }
  //returns the number of items toggled on
  public int SelectedItemCount
  {
    get
    {
      int ToReturn = 0;
      for (int i = 0; i < items.Count; i++)
        if (selectionStates[i])
          ToReturn++;
      return ToReturn;
    }
  }
  //returns all items
  public int TotalItemCount
  {
    get
    {
      return items.Count;
    }
  }
  #endregion
  #region Delegates
  //the size used for figuring out the size of each element. Defaults to 0
  public void SetSizePerItem(ZenmevelSize SizePerItem)
  {
    this.sizePerItem = SizePerItem;
  }
  //Set delegate to be called when one of the displayed items is clicked
  public void SetItemClickedDelegate(ZenmevelButtonSetItemClicked<ItemType> NewItemClickedDelegate)
  {
    itemClickedDelegate = NewItemClickedDelegate;
  }
  //Set delegate should the button need to rename an item... by default, the button callout is the ToString of the item, but if not, it will call this delegate and replace the text with whatever is in there.
  public void SetItemToGUIContentDelegate(ZenmevelButtonSetItemToGUIContentDelegate<ItemType> NewItemToGUIContentDelegate)
  {//Set delegate should the button need to rename an item... by default, the button callout is the ToString of the item, but if not, it will call this delegate and replace the text with whatever is in there.
    itemToGUIContentDelegate = NewItemToGUIContentDelegate;
  }
  //Set delegate that will be called whenever the player merely mouses over an item
  public void SetItemMouseoverDelegate(ZenmevelButtonSetItemMouseoverDelegate<ItemType> NewItemMouseoverDelegate)
  {//Set delegate that will be called whenever the player merely mouses over an item
    itemMouseoverDelegate = NewItemMouseoverDelegate;
  }
  #endregion

  public override void OnPreShow()
  {
    Scrollbar.OnPreShow();
  }

  float lastClicked = 0;

  Rect lastAdjustedScreenBounds;
  public override void OnInput(Vector3 MousePositionFromTopLeft)
  {
    Scrollbar.OnInput(MousePositionFromTopLeft);
    // The click is tested against the bounds and item rects saved by the last RenderNonGUI. Before
    // the first render, lastAdjustedScreenBounds is an empty Rect.
    if (CanReceiveMouseInput && IsEnabled && ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown && lastAdjustedScreenBounds.Contains(MousePositionFromTopLeft))
    {
      bool isDoubleClick = false;
      float timeSince = Time.time - lastClicked;
      // A second click within 0.3 seconds of the last hit on any item counts as a double click.
      // This flag is what goes to the clicked delegate as its second argument.
      if (timeSince < 0.3)
        isDoubleClick = true;
      bool clickFound = false;
      for (int i = 0; i < items.Count; i++)
      {
        ItemType item = items[i];
        // Items added since the last render have no rect yet, so they cannot be clicked until they
        // have been drawn.
        if (itemLastRects.Count <= i) continue;
        Rect itemRect = itemLastRects[i];
        if (itemRect.Contains(MousePositionFromTopLeft))
        {
          clickFound = true;
          if (itemClickedDelegate != null)
            ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled(itemClickedDelegate, item, isDoubleClick);
          if (this.IsEnabled && CanReceiveMouseInput)
          {
            //toggle current state
            bool currentState = selectionStates[i];
            // The current state is read before clearing, so clicking the selected item in
            // single-select mode turns it off.
            if (!AllowMultiSelect) ClearSelection();

            selectionStates[i] = !currentState;
          }
        }
      }
      // The double-click timer only restarts when an item was actually hit.
      if (clickFound) lastClicked = Time.time;
    }
    if (itemMouseoverDelegate != null && lastAdjustedScreenBounds.Contains(MousePositionFromTopLeft))
    {
      //check for mouseover events
      for (int i = 0; i < items.Count; i++)
      {
        ItemType item = items[i];
        if (itemLastRects.Count <= i) continue;
        Rect itemRect = itemLastRects[i];
        if (itemRect.Contains(MousePositionFromTopLeft))
        {
          itemMouseoverDelegate(item);
        }
      }
    }
  }
  public override void RenderNonGUI(UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
  {
    DelayedRenderer.RegisterControlForInputInLayer(DrawLayer, this);
    Rect adjustedScreenBounds = this.GetBounds(ParentBounds);
    lastAdjustedScreenBounds = adjustedScreenBounds;
    // Scroll range is the content height measured on the previous frame minus the visible height.
    // A change in item count therefore takes one frame to show up.
    Scrollbar.MaxScrollingOffset = LastMaxInnerY - this.childBounds.height;
    Scrollbar.RenderNonGUI(R, DrawLayer, DrawColor, lastAdjustedScreenBounds, EffectiveScrollPosition, MousePositionFromTopLeft);

    float rightX = adjustedScreenBounds.width;
    // Wrapping happens 26 units before the right edge. For example, with a width of 300 and
    // 50-wide items, four fit per row, because 200+50 > 274.
    rightX -= 26; //this is to keep the right side of the highlight button from being cut off!!  Yes, it's a magic number...
    float offsetY = TopOffsetY;  //this is to keep the top of the highlight button from being cut off!!  Yes, it's a magic number...

    float offsetX = 0;
    int i_fromZero = 0;

    bool isSelected = false;

    Color highlightColor = ColorMath.Yellow;

    LastMaxInnerY = 0;

    ZenmevelGUIContent toAppend;

    float topToStartRender = adjustedScreenBounds.y + TopOffsetY;
    float bottomToStopRender = adjustedScreenBounds.yMax;

    for (int i = 0; i < items.Count; i++)
    {
      ItemType item = items[i];

      if (itemToGUIContentDelegate == null)
        toAppend = ZenmevelGUIContent.GetNextFree(item.ToString());
      else
        toAppend = itemToGUIContentDelegate(item);

      // i_fromZero always equals i, so the state and the item share an index.
      isSelected = selectionStates[i_fromZero];

      Sprite9PartMeshDefinition backingBox = null;
      // A style returned by the content delegate replaces the normal and highlighted backings, so
      // selection then shows only through the text colour.
      if (toAppend.Style != null)
        backingBox = toAppend.Style;
      else if (isSelected)
        backingBox = Game.defButtonHighlighted;
      else
        backingBox = Game.defButton;
      // y is in content space here, so LastMaxInnerY measures content height without the screen
      // position or the scroll.
      Rect childBounds2 = new Rect(adjustedScreenBounds.x + offsetX, offsetY, sizePerItem.Width, sizePerItem.Height);
      if (LastMaxInnerY < childBounds2.yMax) LastMaxInnerY = childBounds2.yMax;
      childBounds2.y += adjustedScreenBounds.y; //only do this after factoring it out of the MaxInnerY above
      childBounds2.y -= Scrollbar.CurrentScrollingOffset; //only do this after factoring it out of the MaxInnerY above

      // Rects are stored even for items that are not drawn, so hit-testing stays index-aligned.
      // Extra rects left over from longer lists are never trimmed.
      if (this.itemLastRects.Count <= i)
        this.itemLastRects.Add(childBounds2);
      else
        this.itemLastRects[i] = childBounds2;

      float halfHeight = childBounds2.height / 2;
      // The fade band is half the item height, capped at 18. For example, a 50-high item uses 18
      // and a 20-high item uses 10.
      if (halfHeight > 18)
        halfHeight = 18;
      if (Scrollbar.CalculateShouldDrawElementAtAll(childBounds2.y, halfHeight, topToStartRender, bottomToStopRender))
      {
        Color toUse = ColorMath.White;
        toUse.a = Scrollbar.CalculateFadeColorAlpha(childBounds2.y, halfHeight, topToStartRender, bottomToStopRender);
        if (backingBox != null)
          R.Draw9PartSprite(backingBox, (Mathf.RoundToInt(childBounds2.x)), (Mathf.RoundToInt(childBounds2.y)), Mathf.RoundToInt(childBounds2.width), Mathf.RoundToInt(childBounds2.height), true, DrawIn.ScreenUnits, DrawColor * toUse, DrawLayer);

        if (toAppend.BottomImage != null)
        { //centers the bottom image within the button
          float bottomImageStartingX = childBounds2.x + (childBounds2.width - toAppend.BottomImage.SpriteWidth) / 2;
          float bottomImageStartingY = childBounds2.y + (childBounds2.height - toAppend.BottomImage.SpriteHeight) / 2;
          Game.Instance.renderer.DrawImage(toAppend.BottomImage, Mathf.RoundToInt(bottomImageStartingX + toAppend.BottomImageOffset.X), Mathf.RoundToInt(bottomImageStartingY + toAppend.BottomImageOffset.Y), DrawColor * toUse,
            ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer);

        }

        if (toAppend.Text != null && toAppend.Text != "")
        {
          ZenmevelGUIManager.Instance.DrawSpriteTextViaRenderer(childBounds2, toAppend.Text, BitmapFontType.SommetLight, 14,
            true, true, (isSelected ? highlightColor : ColorMath.MenuTextColor) * DrawColor * toUse, DrawLayer);
        }

      }
      offsetX += sizePerItem.Width;
      // Moves to a new row once the next item would go past rightX.
      if (offsetX + sizePerItem.Width > rightX)
      {
        offsetX = 0;
        offsetY += sizePerItem.Height;
      }
      i_fromZero++;
    }

    // The top offset is added so the scroll range also covers the padding at the top.
    LastMaxInnerY += TopOffsetY;
  }
  public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
  {
  } 
  public void EnsureItemWithThisIndexIsWithinScrollArea(int ItemIndex)
  {
    if (ItemIndex < 0 || items == null || ItemIndex >= items.Count) return;

    // Assumes one item per row. With several columns, the index times the height goes beyond the
    // item's real row.
    int lowerBoundForMinimum = sizePerItem.Height * ItemIndex;
    int lowerBoundForMaximum = lowerBoundForMinimum - (int)this.childBounds.height + sizePerItem.Height;

    // Scrolls down just enough to show the item's bottom, then up if its top is above the view. If
    // the item is taller than the view, the top wins.
    if (Scrollbar.CurrentScrollingOffset < lowerBoundForMaximum)
      Scrollbar.CurrentScrollingOffset = lowerBoundForMaximum;
    if (Scrollbar.CurrentScrollingOffset > lowerBoundForMinimum)
      Scrollbar.CurrentScrollingOffset = lowerBoundForMinimum;
  }

}
