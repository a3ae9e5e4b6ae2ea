using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

//A horizontal slider that will let you pick a single entry out of a list of items
public class ZenmevelHorizontalSlider<ItemType> : AbstractZenmevelControl
{
	public const float ONLY_SLIDER_HEIGHT = 12;
	private Rect lastAdjustedScreenBoundsSliderPlusText;
	private Rect lastAdjustedScreenBoundsSlider;
	/// <summary>
	/// selectedIndex is either -1 for no selection or a position in this list; other values are
	/// clamped when drawn.
	/// </summary>
	private readonly List<ItemType> items = new List<ItemType>();
	private int selectedIndex = -1;
	private Vector3 dragStartMousePositionFromTopLeft;
	private int dragStartSelectedIndex;
	private int sliderValueDisplayWidth = 30;
	private ZenmevelHorizontalSliderSelectionChangedDelegate<ItemType> selectionChangedDelegate = null;
	private ZenmevelHorizontalSliderItemDelegate<ItemType> itemDelegate = null;
	private bool IsMouseDown = false;
	public ZenmevelHorizontalSlider()
	{
	}

	///<summary>
	///Supply the slider with the list of stuff it has to represent. Can be null, caution!  If you do null, you should call this with nonnull again once you're done with that.
	///</summary>
	public void SetItems( IEnumerable<ItemType> Items )
	{
		this.items.Clear();
		if ( Items != null ) this.items.AddRange( Items );
	}
	///<summary>
	///This will attempt to find the item in the list supplied by SetItems, and select it.  If you pass null or an invalid item, the selection is cleared.
	///</summary>
	public void SetSelectedItem( ItemType NewSelectedItem )
	{
		//Invalid, so just select the no item selected position
		if ( this.items.Contains( NewSelectedItem ) )
			this.selectedIndex = this.items.IndexOf( NewSelectedItem );
		else
			this.selectedIndex = -1;
	}

	public void SetSelectedItemToRandom()
	{
		if ( this.items.Count == 0 ) return;
		// The upper bound is exclusive, so for one item the result is always 0.
		this.selectedIndex = Configuration.PermanentRandom.Next( 0, this.items.Count );
	}

	public void SetSelectionToFirstItemIfCurrentlyNull()
	{
		if ( this.selectedIndex == - 1 && this.items.Count > 0 )
			this.selectedIndex = 0;
	}

	///<summary>
	///What is currently selected?
	///</summary>
	public ItemType GetSelectedItem()
	{
		// The index can be past the end after SetItems shrinks the list, so both ends are checked.
		if ( this.selectedIndex == -1 || this.selectedIndex >= this.items.Count )
			return default(ItemType);
		else
			return this.items[this.selectedIndex];
	}
	///<summary>
	///Do we have a selection?
	///</summary>
	public bool HasSelection()
	{
		return !( this.selectedIndex == -1 );
	}

	///<summary>
	/// How many steps of scrolling there are in the item that the player can scroll, effectively
	///</summary>
	private int MaxScrollingOffset
	{
		get
		{
			// This is the number of gaps between positions: 5 items have 4 steps, and 0 items give
			// -1.
			return this.items.Count - 1;
		}
	}


	///<summary>
	///Sets the width of the area where the selected value is shown
	///</summary>
	public void SetValueDisplayWidth( int NewValueDisplayWidth )
	{
		this.sliderValueDisplayWidth = NewValueDisplayWidth;
	}

	///<summary>
	///This supplies a delegate to use when the selection changes
	///</summary>
	public void SetSelectionChangedDelegate( ZenmevelHorizontalSliderSelectionChangedDelegate<ItemType> NewSelectionChangedDelegate )
	{
		this.selectionChangedDelegate = NewSelectionChangedDelegate;
	}

	public void SetItemDelegate( ZenmevelHorizontalSliderItemDelegate<ItemType> NewItemDelegate )
	{
		this.itemDelegate = NewItemDelegate;
	}

	public override void OnPreShow()
	{
		this.IsMouseDown = false;
	}

	public override void OnInput( Vector3 MousePositionFromTopLeft )
	{
		if ( !this.IsVisible ) return;
		// A width of 0 means the slider has never been drawn, or was drawn with fewer than 2
		// items, so there is nothing to click on.
		if ( this.lastAdjustedScreenBoundsSlider.width == 0 ) return;

		if ( this.IsEnabled )
		{
			if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse
				&& ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown
				&& !this.IsMouseDown
				&& this.lastAdjustedScreenBoundsSliderPlusText.Contains( MousePositionFromTopLeft ) )
			{
				this.IsMouseDown = true;
			}
			if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse
				&& ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseUp
				&& this.IsMouseDown )
				this.IsMouseDown = false;

			if ( this.IsMouseDown )
			{
				float diffXRelative = MousePositionFromTopLeft.x - this.lastAdjustedScreenBoundsSlider.x;
				// The click is turned into an index in proportion to the slider width, less a 6 px
				// start inset. Example: width 200, x=106, 4 steps gives (100/200)*4, which rounds
				// to 2.
				int indexWouldBe = Mathf.RoundToInt( ( diffXRelative - 6 ) / ( this.lastAdjustedScreenBoundsSlider.width ) * this.MaxScrollingOffset );
				if ( indexWouldBe < 0 ) indexWouldBe = 0;
				if ( indexWouldBe > this.MaxScrollingOffset ) indexWouldBe = this.MaxScrollingOffset;
				// The mouse-down is consumed on every frame of the drag so that controls
				// underneath do not also react to it.
				ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();

				if ( this.IsEnabled
					&& indexWouldBe != this.selectedIndex
					&& indexWouldBe >= 0
					&& indexWouldBe < this.items.Count )
				{
					this.SetSelectedItem( this.items[indexWouldBe] );
					if ( this.selectionChangedDelegate != null )
						this.selectionChangedDelegate( this.items[this.selectedIndex] );
				}
			}
		}
		else
		{
			this.IsMouseDown = false;
		}

		this.TryMouseoverEvent( this.lastAdjustedScreenBoundsSliderPlusText, MousePositionFromTopLeft, this.CanReceiveMouseInput && this.IsEnabled );
	}
	public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor,
		Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
	{
		// The control registers for input before the visibility check, so a hidden slider stays in
		// the layer's input list.
		DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );

		if ( !this.IsVisible ) return;
		// Clamping here turns "no selection" into index 0 once the slider is drawn, so
		// HasSelection becomes true.
		if ( this.selectedIndex > this.MaxScrollingOffset ) this.selectedIndex = this.MaxScrollingOffset;
		if ( this.selectedIndex < 0 ) this.selectedIndex = 0;

		//Can't do this if it's got just one item, or no items
		if ( this.MaxScrollingOffset <= 0 ) return;

		Rect bounds = this.GetBounds( ParentBounds );

		Rect sliderArea = new Rect( bounds.xMin, bounds.yMin,
			bounds.width - this.sliderValueDisplayWidth, bounds.height );
		Rect valueArea = new Rect( sliderArea.xMax + 10, sliderArea.yMin + 1,
			this.sliderValueDisplayWidth - 2, sliderArea.height );
		this.lastAdjustedScreenBoundsSliderPlusText = ZenmevelRectangle.UnityRect_Union( sliderArea, valueArea );
		this.lastAdjustedScreenBoundsSlider = sliderArea;

		//Normalize the slider, which lets us use sprites of various sizes
		Rect normalizedBounds = sliderArea;
		if ( normalizedBounds.height != ONLY_SLIDER_HEIGHT )
		{
			normalizedBounds.height = ONLY_SLIDER_HEIGHT;
			// The bar is centred vertically inside a taller area.
			normalizedBounds.y += (sliderArea.height - normalizedBounds.height) / 2f;
		}


		R.Draw9PartSprite( Game.defHorizontalSlider,
			Mathf.RoundToInt( normalizedBounds.x ),
			Mathf.RoundToInt( normalizedBounds.y ),
			Mathf.RoundToInt( normalizedBounds.width ),
			Mathf.RoundToInt( normalizedBounds.height ),
			true,
			DrawIn.ScreenUnits, DrawColor, DrawLayer );
		float thumbPosX = normalizedBounds.x + normalizedBounds.width *
			( (float)this.selectedIndex / (float)MaxScrollingOffset );
		R.DrawImage(
			this.IsMouseDown ? Game.guiHorizontalSliderThumbActive : Game.guiHorizontalSliderThumb,
			Mathf.RoundToInt( thumbPosX ),
			Mathf.RoundToInt( normalizedBounds.y - 4 ),
			DrawFrom.UpperLeftScreen, DrawLayer );

		string valueStr;
		if ( this.selectedIndex == -1 || this.selectedIndex >= this.items.Count )
			valueStr = Language.NoneSelected;
		else if ( this.itemDelegate == null )
			valueStr = this.items[this.selectedIndex].ToString();
		else
			valueStr = this.itemDelegate( this.items[this.selectedIndex] );

		R.DrawSpriteText( valueStr,
			Mathf.RoundToInt( valueArea.x ),
			Mathf.RoundToInt( valueArea.y ),
			14, ColorMath.White, BitmapFontType.SommetLight, DrawIn.ScreenUnits, DrawLayer );
	}
	public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
	{
	}

}
