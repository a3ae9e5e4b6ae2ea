/*
 * Paged grid of 64-pixel icon buttons listing the events of the continent that the locally
 * controlled entity is on. Show refuses on a multiplayer server, at game start, or when there is
 * no continent. Otherwise SetSectionDisplay copies the events into distinctContinentEventList, and
 * SetCurrentPage re-creates every control for one page, assigns icons and popups, and resizes the
 * window. Rows and columns are recomputed from the screen size each time they are read.
 */
using UnityEngine;
using Zenmevel.Universal;
using System.Collections.Generic;

public class ViewContinentEventsWindow : AbstractZenmevelWindow {

	public static ViewContinentEventsWindow Instance = new ViewContinentEventsWindow();
	
	private ViewContinentEventsWindow() {
		AllowsDragging = false;
		IsWindowBackgroundDrawn = true;
		AllowsKeyboardNavigation = false;
	}

	protected override void SubclassReinitializeForNewGame()
	{
		distinctContinentEventList.Clear();
		isWaitingOnResponseFromServer = false;
	}

	private const int ButtonWidth = 64;
	private const int ButtonHeight = 64;
	private const int AbsoluteMaxRows = 15;
	private int currentPage = 0;
	private int CurrentNumberOfRows
	{
		get
		{
			// Rows fit the screen height minus 210 pixels, capped at 15: a 1080-pixel screen gives
			// 870 / 64 = 13 rows.
			int rows = ( Game.Instance.ActualHeight - 210 ) / ButtonHeight;
			if ( rows > AbsoluteMaxRows )
				rows = AbsoluteMaxRows;
			return rows;
		}
	}
	private int CurrentNumberOfColumns
	{
		get
		{
			// Each column takes the button width plus 10 pixels: a 1920-pixel screen gives 1840 /
			// 74 = 24 columns, so 13 × 24 = 312 items per page.
			return ( Game.Instance.ActualWidth - 80 ) / ( ButtonWidth + 10 );
		}
	}
	private int CurrentItemsPerPage { get { return CurrentNumberOfColumns * CurrentNumberOfRows; } }

	private ZenmevelButton btnPageBack = null;
	private ZenmevelButton btnPageForward = null;
	private ZenmevelButton btnUpLevel = null;
	private ZenmevelButton btnClose = null;
    private List<ZenmevelButton> referenceItems = new List<ZenmevelButton>();
	private readonly ZenmevelCharacterDoubleBuffer tooltipBuffer = new ZenmevelCharacterDoubleBuffer();
	private readonly List<ContinentEvent> distinctContinentEventList = new List<ContinentEvent>();
	private bool isWaitingOnResponseFromServer = false;
    private string HeaderText = "";

	public bool IsCurrentlyInDeveloperHijinksWindowMode = false;

	/// <summary>
	/// Layout logic.
	/// </summary>
	private void SetUpControls( int NumberOfItemsNeeded )
	{
		ClearAndResetWindowContent();
		referenceItems.Clear();

		BeginUnionedArea();
		int NumberOnPage = CurrentItemsPerPage;
		if ( NumberOnPage > NumberOfItemsNeeded )
			NumberOnPage = NumberOfItemsNeeded;
		BeginRow();
		// A new row starts after every CurrentNumberOfColumns buttons. The buttons are created
		// with no click handler, and SetCurrentPage fills one in later.
		for ( int i = 0, count = 0; i < NumberOnPage; i++ )
		{
			if ( count == CurrentNumberOfColumns )
			{
				count = 0;
				EndRow();
				BeginRow();
			}
			ZenmevelButton button = AddButton( ButtonWidth, ButtonHeight, "", null );
			this.referenceItems.Add( button );
			count++;
		}

		EndRow();
		EndUnionedArea();
		BeginRow();
		btnPageBack = AddButton( 150, 26, Language.Current.GetValue( "ReferenceMen_btnPageBack" ), delegate() {
			Game.Instance.PlaySound( "TabChange", SoundType.Interface ); SetCurrentPage( currentPage - 1 );
		} );
		btnPageForward = AddButton( 150, 26, Language.Current.GetValue( "ReferenceMen_btnPageForward" ), delegate() {
			Game.Instance.PlaySound( "TabChange", SoundType.Interface ); SetCurrentPage( currentPage + 1 );
		} );
		// Going up opens either DeveloperHijinksWindow or the continent-status section of
		// ReferenceMenu, depending on the mode flag. It hides this window in both cases.
		btnUpLevel = AddButton( 150, 26, Language.Current.GetValue( "ReferenceMen_btnUpLevel" ), delegate () {
			Game.Instance.PlaySound( "TabChange", SoundType.Interface );
			if ( IsCurrentlyInDeveloperHijinksWindowMode )
				DeveloperHijinksWindow.Instance.Show();
			else
			{
				ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
				ReferenceMenu.Instance.SetSectionDisplay( ReferenceMenu.ReferenceSection.ContinentStatus );
			}
			ShouldBeDrawnNextGUIFrame = false;
		} );
		btnClose = AddButton( 150, 26, Language.Current.GetValue( "ReferenceMen_btnClose" ), delegate () {
			Game.Instance.PlaySound( "TabChange", SoundType.Interface ); ShouldBeDrawnNextGUIFrame = false;
		} );
		EndRow();
		SetFromControls();
	}

	protected override void SubclassInit()
	{

	}
	/// <summary>
	/// Only hides the window: on a multiplayer server, at game start, or while a multi-stage
	/// process runs. It never makes the window visible.
	/// </summary>
	public override void PerformPreGUILogic()
	{
		bool EntityAppearsToBePlaying = true;
		if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer || Game.Instance.RunStatus == RunStatus.GameStart )
			EntityAppearsToBePlaying = false;
		else if ( Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None )
			EntityAppearsToBePlaying = false;

		if ( !EntityAppearsToBePlaying )
		{
			ShouldBeDrawnNextGUIFrame = false;
		}
	}
	protected override bool SubclassPreRender()
	{
		CenterWindow();
		return base.SubclassPreRender();
	}

	public void SetSectionDisplay( string HeaderText, bool TryToRetainCurrentPage )
    {
		this.HeaderText = HeaderText;
		ResetCurrentStructures();
		// A fresh display restarts the fade-in and goes to page 0; a refresh keeps the fade and
		// tries to stay on the same page. The page back and forward buttons pass unchecked
		// indexes, which this clamping handles.
		if ( !TryToRetainCurrentPage )
			FadeInAmount = 0;
		SetCurrentPage( TryToRetainCurrentPage ? currentPage : 0 );
	}

	public void SetCurrentPage( int PageIndex )
	{
		currentPage = PageIndex;
		if ( currentPage < 0 )
			currentPage = 0;
		int max = CurrentItemsPerPage;
		// With 700 events and 312 per page, totalPages is ceil(2.24) = 3. A request for page 5 is
		// clamped to index 2, which starts at event 624 and leaves 76 buttons to build.
		int totalPages = Mathf.CeilToInt( ( float )distinctContinentEventList.Count / ( float )max );
		if ( currentPage >= totalPages )
			currentPage = totalPages - 1;

		int firstIndexOfPage = currentPage * max;
		// An empty list gives totalPages 0 and page -1, so the start is pulled back to 0. No icons
		// are built, and both arrow buttons end up hidden.
		if ( firstIndexOfPage < 0 )
			firstIndexOfPage = 0;

		SetUpControls( distinctContinentEventList.Count - firstIndexOfPage );

		int leftArrowPressed = currentPage - 1;
		int rightArrowPressed = currentPage + 1;
		if ( leftArrowPressed >= 0 )
			btnPageBack.IsVisible = true;
		else
			btnPageBack.IsVisible = false;
		if ( rightArrowPressed < totalPages )
			btnPageForward.IsVisible = true;
		else
			btnPageForward.IsVisible = false;

		btnUpLevel.IsVisible = true;

		ToolbarText = HeaderText;
		if ( totalPages > 1 )
			ToolbarText += "    (" + ( currentPage + 1 ) + "/" + totalPages + ")";

		float width = 0;
		float height = 0;
		// firstIndexOfPage advances once per button, so button i shows event firstIndexOfPage + i.
		// width and height collect the lower-right extent of the icon grid.
		for ( int i = 0; i < this.referenceItems.Count; i++ )
		{
			if ( firstIndexOfPage < this.distinctContinentEventList.Count )
			{
				ContinentEvent continentEvent = this.distinctContinentEventList[firstIndexOfPage];
				ZenmevelButton button = this.referenceItems[i];
				button.IsVisible = true;

				button.MiddleImage = continentEvent.GetIcon();
				button.SetClickDelegate( AddDelegate( continentEvent ) );
				// The popup is titled with the event's name. Its body is built in the shared
				// tooltipBuffer from a colour tag, the date of WorldSecond, a second colour tag
				// with a newline, and then the description.
				button.SetClickDelegate( delegate () { this.tooltipBuffer.Add( "[#fffc26]" ).Add( Configuration.SecondsToNodeDate( continentEvent.WorldSecond ).GetFormattedAsString() )
					.Add( "[#ffffff]\n" ).Add( continentEvent.GetDescription() ); Game.Instance.ShowPopup( continentEvent.GetName(), this.tooltipBuffer.GetStringAndResetForNextUpdate() ); } );
				if ( button.childBounds.xMax > width )
					width = button.childBounds.xMax;
				if ( button.childBounds.yMax > height )
					height = button.childBounds.yMax;
			}
			firstIndexOfPage++;
		}

		float xOffset = 0;
		if ( btnPageBack.IsVisible )
			xOffset += btnPageBack.childBounds.width + 4;
		if ( btnPageForward.IsVisible )
			xOffset += btnPageForward.childBounds.width + 4;
		if ( btnUpLevel.IsVisible )
			xOffset += btnUpLevel.childBounds.width + 4;
		if ( btnClose.IsVisible )
			xOffset += btnClose.childBounds.width + 4;
		if ( xOffset > width )
			width = xOffset;

		// Height gains one bottom-button row plus 4 pixels, and the window adds 20 more. Height is
		// then reduced again, so the bottom buttons sit 4 pixels under the icon grid.
		height += btnClose.childBounds.height + 4;

		SetWidth( Mathf.CeilToInt( width ) );

		SetHeight( Mathf.CeilToInt( height + 20 ) );
		height -= btnClose.childBounds.height;

		// Buttons are placed right to left starting from the window's width: Close ends up
		// rightmost, followed by up-level, forward and back.
		AlignBottomButton( btnClose, ref width, height );
		AlignBottomButton( btnUpLevel, ref width, height );
		AlignBottomButton( btnPageForward, ref width, height );
		AlignBottomButton( btnPageBack, ref width, height );
	}
	/// <summary>
	/// Moves x left by the button's width, places the button there on row y, then leaves a 4-pixel
	/// gap. Hidden buttons take no space.
	/// </summary>
	private void AlignBottomButton( ZenmevelButton Button, ref float x, float y )
	{
		if ( Button.IsVisible )
		{
			x -= Button.childBounds.width;
			Button.childBounds.y = y;
			Button.childBounds.x = x;
			x -= 4;
		}
	}
	protected override bool CustomHandleKeyboard( KeyBind Bind )
	{
		switch ( Bind )
		{
			case KeyBind.Menu_Cancel:
				// Cancel goes to the up-level button if it is usable, otherwise to Close. It is
				// sent by recording the button as the control that received the confirm press, not
				// by running its delegate here.
				if ( this.btnUpLevel.IsEnabled && this.btnUpLevel.IsVisible )
				{
					ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = btnUpLevel;
					return true;
				}

				if ( this.btnClose.IsEnabled && this.btnClose.IsVisible )
				{
					ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = btnClose;
					return true;
				}
				return false;
			default:
				return false;
        }
    }

	private ZenmevelButtonClickDelegate AddDelegate( ContinentEvent Data )
	{
		ZenmevelButtonClickDelegate buttonDelegate =
			delegate ()
			{
				if ( this.isWaitingOnResponseFromServer )
					return;
				Continent myContinent = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetContinentIAmOnEvenIfNotInChunk();
				if ( myContinent == null )
					return;
			};
		return buttonDelegate;
	}

	/// <summary>
	/// Counts the live continent's events, which can differ from the cached list until
	/// ResetCurrentStructures runs again. Returns 0 when there is no continent.
	/// </summary>
	public int GetCountOfEvents()
	{
		Continent continent = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetContinentIAmOnEvenIfNotInChunk();
		if ( continent == null )
			return 0;
		return continent.ContinentEvents.Count;
	}

	public void ResetCurrentStructures()
	{
		distinctContinentEventList.Clear();
		Continent continent = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetContinentIAmOnEvenIfNotInChunk();
		if ( continent == null )
			return;

		for ( int i = 0; i < continent.ContinentEvents.Count; i++ )
			distinctContinentEventList.Add( continent.ContinentEvents[i] );
	}

	public void ReceiveNotificationFromServerOfOrderPerformed()
	{
		this.isWaitingOnResponseFromServer = false;
		SetSectionDisplay( Language.Current.GetValue( "ViewContinentEventsWindow_Header" ), true );
	}

	public void Show()
	{
		if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
		{
			return;
		}
		if ( Game.Instance.RunStatus == RunStatus.GameStart )
			return;

		Continent continent = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.GetContinentIAmOnEvenIfNotInChunk();
		if ( continent == null )
			return;

		ShouldBeDrawnNextGUIFrame = true;
		SetSectionDisplay( Language.Current.GetValue( "ViewContinentEventsWindow_Header" ), false );
	}
	/// <summary>
	/// Resets through ReinitializeForNewGame, then hides the window directly, since visibility here
	/// is not tied to any field.
	/// </summary>
	public void Close()
	{
		ReinitializeForNewGame();
		ShouldBeDrawnNextGUIFrame = false;
	}
}
