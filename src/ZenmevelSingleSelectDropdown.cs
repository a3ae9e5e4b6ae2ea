/*
 * A generic dropdown control that keeps a list of items and a selected index. It draws the
 * selection in a nine-part frame as text, one image or a row of images, depending on what the item
 * delegate returns. RenderNonGUI caches the on-screen bounds that OnInput later hit-tests, so
 * input relies on an earlier render. Expanded state lives in ZenmevelGUIManager: a click here sets
 * or clears it, and while it points at this control the popup, which shares this control's item
 * list, is drawn on top. Selection changes reach the owner through a delegate that the manager
 * queues.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * This provides a dropdown menu, where the user picks one of the items to be selected
 */
public class ZenmevelSingleSelectDropdown<ItemType> : AbstractZenmevelControl
{
	//These are grouped together so that editing this or the popup will make it obvious that you might need to change the other
	private ZenmevelSingleSelectDropdownPopup<ItemType> Popup;

	//using var caching here because the rendering engine has the mouse point cleared, so that the expanded dropdown will work
	//without issue
	private Vector3 lastMousePositionFromTopLeft;
	internal Rect lastAdjustedScreenBounds;



	//data and states
	private List<ItemType> items = new List<ItemType>();
	/// <summary>
	/// -1 means no selection. SetSelectedItemByIndex can also store an out-of-range value, which
	/// the getters and the renderer treat as no selection.
	/// </summary>
	private int selectedIndex = -1;
	internal int heightPerItem = -1;
	private bool autoSizesWidthToItems = false;
	public bool IncludeClearingButtonInDropdown = false;
	public int AmountToAddToPopupWidth = 0;

	//for text coloring in the textbox itself; not yet supported in the popup
	public Dictionary<int, Color> ItemTextColors = null;

	//"events"  The only way (currently) for an item in an ZenmevelSingleSelectDropdown to raise an Event back to wherever this is being used
	internal ZenmevelSingleSelectSelectionChangedDelegate<ItemType> selectionChangedDelegate = null;
	internal ZenmevelSingleSelectItemDelegate<ItemType> itemDelegate = null;
	internal ZenmevelSingleSelectItemMouseoverDelegate<ItemType> itemMouseoverDelegate = null;
	private bool IsMouseDown = false;

	public int InternalContentDrawingOffsetX = 0;
	public int InternalContentDrawingOffsetY = 0;

	public ZenmevelSingleSelectDropdown()
	{
		Popup = new ZenmevelSingleSelectDropdownPopup<ItemType>( this, items );
	}

	public void SetItems( IEnumerable<ItemType> Items )
	{
		items.Clear();
		if ( Items != null )
			items.AddRange( Items );
		// The selection is reset because old indices no longer match the new contents.
		selectedIndex = -1;
		// Only three kinds of value are measured. A Texture2D uses its own size. A GameImage[]
		// uses the first texture's width and height times the count, so three 16x16 images give
		// 48x48. A string is measured in SommetLight at 14. Anything else, including a single
		// GameImage, adds nothing, and an empty list sets both width and height to 0.
		if ( this.AutoSizesToItems )
		{
			object ob;
			ZenmevelSize size;
			float maxWidthFound = 0,
				maxHeightFound = 0;

			ItemType item;
			for ( int i = 0; i < items.Count; i++ )
			{
				item = items[i];
				if ( itemDelegate != null )
					ob = itemDelegate( item );
				else if ( item == null )
					ob = null;
				else 
					ob = item.ToString();

				if ( ob != null )
				{
					if ( ob is Texture2D )
					{
						Texture2D val = (Texture2D)ob;
						if ( maxWidthFound < val.width )
							maxWidthFound = val.width;
						if ( maxHeightFound < val.height )
							maxHeightFound = val.height;
					}
					else if ( ob is GameImage[] )
					{
						GameImage[] val = (GameImage[])ob;
						if ( val.Length > 0 && val[ 0 ].Texture != null )
						{
							float width = val[ 0 ].Texture.width * val.Length;
							float height = val[ 0 ].Texture.height * val.Length;
							if ( maxWidthFound < width )
								maxWidthFound = width;
							if ( maxHeightFound < height )
								maxHeightFound = height;
						}
					}
					else if ( ob is string )
					{
						size = Game.Instance.renderer.MeasureSpriteText( ob.ToString(), BitmapFontType.SommetLight, 14 );

						if ( maxWidthFound < size.Width )
							maxWidthFound = size.Width;
						if ( maxHeightFound < size.Height )
							maxHeightFound = size.Height;
					}
				}
			}
			this.SetWidth( maxWidthFound );
			this.SetHeight( maxHeightFound );
		}
	}

	public List<ItemType> GetItems()
	{
		return items;
	}

	public void SetSelectedItem( ItemType NewSelectedItem )
	{
		// Matching uses the default equality for ItemType. With duplicates the first match wins,
		// and an item not in the list clears the selection.
		if ( items.Contains( NewSelectedItem ) )
			selectedIndex = items.IndexOf( NewSelectedItem );
		else
			selectedIndex = -1;
	}
	public void SetSelectedItemByIndex( int NewIndex )
	{
		// There is no range check. Any value other than -1 makes HasSelectedItem return true, even
		// when GetSelectedItem returns the default.
		selectedIndex = NewIndex;
	}

	public void SetSelectedItemToRandom()
	{
		if ( items.Count == 0 )
			return;
		// The upper bound passed to Next is exclusive, so passing the count lets every item be
		// chosen, and with one item the result is always 0.
		selectedIndex = Configuration.PermanentRandom.Next( 0, items.Count );
	}

	public void SetSelectionToFirstItemIfCurrentlyNull()
	{
		// An existing selection, even an out-of-range one, is left alone.
		if ( selectedIndex == -1 && items.Count > 0 )
			selectedIndex = 0;
	}

	public void ClearSelectedItem()
	{
		selectedIndex = -1;
	}

	public ItemType GetSelectedItem()
	{
		// For value types the default may equal a real item, such as 0 for int, so HasSelectedItem
		// or GetIndexOfSelection is the way to tell an empty selection apart.
		if ( selectedIndex == -1 || selectedIndex >= items.Count )
			return default( ItemType );
		
		return items[ selectedIndex ];
	}
	public int GetIndexOfSelection() {
		return selectedIndex;
	}
	public bool HasSelectedItem() {
		return ( selectedIndex != -1 );
	}

	public void SetHeightPerItem( int HeightPerItem )
	{
		heightPerItem = HeightPerItem;
	}

	public bool AutoSizesToItems {
		get {
			return autoSizesWidthToItems;
		}
		set {
			autoSizesWidthToItems = value;
		}
	}
	
	public void SetSelectionChangedDelegate( ZenmevelSingleSelectSelectionChangedDelegate<ItemType> NewSelectionChangedDelegate )
	{
		selectionChangedDelegate = NewSelectionChangedDelegate;
	}

	/// <summary>
	/// This method is internal, and is how Zenmevel calls the user-provided delegate. You should avoid it, yourself.
	/// </summary>
	public void FireSelectionChangedEvent()
	{
		// The delegate is not called here. The manager is given it and the selected item, or the
		// default when the index is invalid, to call later.
		if ( selectionChangedDelegate != null )
		{
			if ( selectedIndex >= 0 && selectedIndex < items.Count )
				ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled<ItemType>( selectionChangedDelegate, items[ selectedIndex ] );
			else
				ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled<ItemType>( selectionChangedDelegate, default( ItemType ) );
		}
	}


	public void SetItemDelegate( ZenmevelSingleSelectItemDelegate<ItemType> NewItemDelegate )
	{
		itemDelegate = NewItemDelegate;
	}


	public void SetItemMouseoverDelegate( ZenmevelSingleSelectItemMouseoverDelegate<ItemType> NewItemMouseoverDelegate )
	{
		itemMouseoverDelegate = NewItemMouseoverDelegate;
	}


	public override void OnPreShow()
	{
		IsMouseDown = false;
		Popup.OnPreShow();
	}

	public override void OnInput(Vector3  MousePositionFromTopLeft)
	{
		bool mouseOverMe = false;
		// Only a mouse-down event counts, hit-tested against the bounds saved by the last
		// RenderNonGUI call, because the mouse point is cleared during rendering.
		if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse &&
			 ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown &&
			 !IsMouseDown )
		{
			mouseOverMe = this.lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft );
		}
		// The event is consumed so that controls behind this one do not also react to the click.
		if ( mouseOverMe || IsMouseDown )
			ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
		if ( mouseOverMe && IsEnabled )
		{
			// A click closes instead of expanding when this dropdown is already open, or when any
			// dropdown opened or closed in the last 200 ms. For example, a second click 150 ms
			// after another dropdown expanded closes it rather than expanding this one.
			if ( ZenmevelGUIManager.Instance.ExpandedDropdown == this || ( DateTime.Now - ZenmevelGUIManager.Instance.LastDropdownExpandedChangedTime ).TotalMilliseconds < 200 )
			{
				Game.Instance.PlaySound( "ButtonClick", SoundType.Interface );
				ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
			}
			else
			{
				Game.Instance.PlaySound( "ButtonClick", SoundType.Interface );
				ZenmevelGUIManager.Instance.ExpandedDropdown = this;
				ZenmevelGUIManager.Instance.LastDropdownExpandedChangedTime = DateTime.Now;
			}
		}
		else if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseUp )
			IsMouseDown = false;

		if ( TryMouseoverEvent( this.lastAdjustedScreenBounds, MousePositionFromTopLeft, this.CanReceiveMouseInput && this.IsEnabled ) )
		{
			// The mouseover delegate gets the selected item only when the pointer is inside the
			// bounds and the index is valid.
			if ( itemMouseoverDelegate != null && this.lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft ) && selectedIndex > -1 && selectedIndex < items.Count )
				itemMouseoverDelegate( items[ selectedIndex ] );
		}
	}

	public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
	{
		// Registering in this layer is what lets OnInput run for this control. The bounds and
		// mouse position cached here are the ones OnInput later tests.
		DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
		Rect bounds = GetBounds( ParentBounds );
		lastAdjustedScreenBounds = bounds;
		lastMousePositionFromTopLeft = MousePositionFromTopLeft;

		R.Draw9PartSprite( Game.defSingleSelectLabel, Mathf.RoundToInt( bounds.x ), Mathf.RoundToInt( bounds.y ), Mathf.RoundToInt( bounds.width ), Mathf.RoundToInt( bounds.height ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );

		object item = null;
		GameImage image = null;
		GameImage[] images = null;
		if ( selectedIndex == -1 || selectedIndex >= items.Count ) {
			item = Language.NoneSelected;
		}
		else
		{
			if ( itemDelegate == null )
			{
				// Without a delegate the item's text is shown. A null item gives null, which
				// matches no drawing branch below, so only the empty frame appears.
				item = items[ selectedIndex ] == null ? null : items[ selectedIndex ].ToString(); //use the actual selection
			}
			else
			{
				// The delegate may return a string, a GameImage or a GameImage[]. Any other
				// result, such as a Texture2D that auto-sizing does measure, draws nothing in the
				// frame.
				item = itemDelegate( items[ selectedIndex ] );
				if ( item is GameImage )
					image = (GameImage)item;
				else if ( item is GameImage[] )
					images = (GameImage[])item;
			}
		}

		if ( item is string ) {
			Color fontColor = ColorMath.DropdownTextColor;
			// Colours are looked up by item index, not by item, and are multiplied by DrawColor so
			// the control's tint and alpha still apply.
			if ( ItemTextColors != null && ItemTextColors.ContainsKey( selectedIndex ) )
				fontColor = ItemTextColors[ selectedIndex ];
			ZenmevelGUIManager.Instance.DrawSpriteTextNowrapViaRenderer( bounds, item.ToString(), BitmapFontType.SommetBlackOutline, 13f, true, true, fontColor * DrawColor, DrawLayer );
		}
		float x;
		GameImage subImage;
		// Only the single-image case uses the internal drawing offsets; the image row below uses
		// just the 2-pixel inset.
		if ( image != null )
			Game.Instance.renderer.DrawImage( image, Mathf.RoundToInt( bounds.xMin + 2 + InternalContentDrawingOffsetX ), Mathf.RoundToInt( bounds.yMin + 2 + InternalContentDrawingOffsetY ), DrawFrom.UpperLeftScreen, DrawLayer );
		else if ( images != null )
		{
			x = bounds.xMin + 2;
			// Each image starts where the previous one's texture ended. An image with no texture
			// does not advance x, so the next image draws over the same spot.
			for ( int i = 0; i < images.Length; i++ )
			{
				subImage = images[ i ];
				Game.Instance.renderer.DrawImage( subImage, Mathf.RoundToInt( x ), Mathf.RoundToInt( bounds.yMin + 2 ), DrawFrom.UpperLeftScreen, DrawLayer );
				if ( subImage.Texture != null )
					x += subImage.Texture.width;
			}
		}

		// The popup is drawn in its own expanded-dropdown layer, and only while the manager marks
		// this control as the expanded one.
		if ( ZenmevelGUIManager.Instance.ExpandedDropdown == this )
			Popup.RenderNonGUI( R, global::DrawLayer.GUI_ExpandedDropdown, DrawColor, ParentBounds, EffectiveScrollPosition, MousePositionFromTopLeft );
	}

	public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
	{
		//unused
	}
}
