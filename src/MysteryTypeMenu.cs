/*
 * Shows a centered, paged menu of mystery clues. The nested MysteryTypeData builds a list of
 * ButtonData rows for each MysteryType: AllMysteries lists the Glyphs and WindBasics mysteries
 * with their clue counts, and every other section lists its clues or, while locked, the condition
 * that unlocks it. SetSectionDisplay picks a section, and SetCurrentPage rebuilds that list,
 * recreates the button grid through SetUpControls, fills the buttons from the page's slice and
 * resizes the window around them. MysteryTypeData.Initialize must have filled Lookup before any
 * section is shown, since each of these paths indexes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;



public class MysteryTypeMenu : AbstractZenmevelWindow
{
	public static MysteryTypeMenu Instance = new MysteryTypeMenu();

	/// <summary>
	/// Holds one section's title, its parent for the up-level button, and its rows; the rows are
	/// rebuilt on every PreShow.
	/// </summary>
	public class MysteryTypeData
	{
		public string SectionTitle;
		/// <summary>
		/// MysteryType.Length stands for "no parent"; AllMysteries keeps it, so its up-level button
		/// falls through to the reference menu.
		/// </summary>
		public MysteryType ParentSection = MysteryType.Length;
		public MysteryType Section = MysteryType.Length;
		public List<ButtonData> Data = new List<ButtonData>();


		public MysteryTypeData( MysteryType Section )
		{
			this.Section = Section;
			// For MysteryType.Glyphs the language key is "Mystery_Name_Glyphs".
			SectionTitle = Language.Current.GetValue( "Mystery_Name_" + Section );
		}

		public void PreShow()
		{
			// Clearing first keeps repeated page changes from piling up duplicate rows.
			Data.Clear();

			switch ( Section )
			{
				case MysteryType.AllMysteries:
					Add( MysteryType.Glyphs );
					Add( MysteryType.WindBasics );
					break;
				default:
					// The parent is set here, not in the constructor, so it stays Length until
					// this section is shown once.
					ParentSection = MysteryType.AllMysteries;

					Mystery mystery = Mystery.Lookup[(int)Section];
					// When unlocked, each entry gets one row in order, and clues not yet found
					// show as "???" so the count and positions still match the mystery.
					if ( mystery.IsUnlockedCalculated )
					{
						string govName = World.Instance.GetNameOfFirstSettlement();
						for ( int i = 0; i < mystery.Entries.Count; i++ )
						{
							MysteryEntry entry = mystery.Entries[i];
							if ( entry.World_HasThisClueBeenFound )
								AddMysteryClue( entry.Name, entry.GetAdjustedDetails( govName ) );
							else
								AddMysteryClue( "???", Language.Current.GetValue( "MysteryClueNotYetUnlocked" ) );
						}
					}
					else
					{
						AddLabelOnly( Language.Current.GetValue( "MysteryNotYetUnlocked1" ) );
						AddLabelOnly( Language.Current.GetValue( "MysteryNotYetUnlocked2" ) );
						// The mystery's unlock condition, cast to int, indexes the condition table
						// to get the name shown as the last label.
						AddLabelOnly( UnlockConditionTypeData.Lookup[ ((int)mystery.MustBeUnlockedBy) ].GetName() );
					}
					break;
			}
		}

		/// <summary>
		/// Adds a clickable row whose popup shows the captured title and details; it returns true
		/// in every case.
		/// </summary>
		bool AddMysteryClue( string Display, string PopupData )
		{
			Data.Add( new ButtonData( Display, "",
				delegate
				{
					Popup.Instance.Show( Display, PopupData, true, OptOutType.None );
				}
			) );

			return true;
		}

		/// <summary>
		/// Counts the found clues to build the suffix: 5 entries with 2 found give " (2/5)" behind
		/// a color tag, while a locked mystery shows the localized MysteryLocked text instead.
		/// Clicking drills into that section, and the title comes from Lookup, so Initialize must
		/// have run.
		/// </summary>
		void Add( MysteryType Type )
		{
			int cluesDiscovered = 0;
			int cluesTotal = 0;
			Mystery mystery = Mystery.Lookup[(int)Type];
			for ( int i = 0; i < mystery.Entries.Count; i++ )
			{
				MysteryEntry entry = mystery.Entries[i];
				cluesTotal++;
				if ( entry.World_HasThisClueBeenFound ) cluesDiscovered++;
			}
			string clueString = mystery.IsUnlockedCalculated
				? " [#fffc26](" + cluesDiscovered + "/" + cluesTotal + ")"
				: " [#ff4646](" + Language.Current.GetValue("MysteryLocked") + ")";
			Data.Add( new ButtonData( MysteryTypeData.Lookup[(int)Type].SectionTitle, clueString,
				delegate
				{
					Instance.SetSectionDisplay( Type );
				}
			) );
		}

		/// <summary>
		/// A label row has a null click delegate, which SetCurrentPage draws without a button
		/// style.
		/// </summary>
		void AddLabelOnly( string Label )
		{
			Data.Add( new ButtonData( Label, "",
				null
			) );
		}

		//static initialize all will call this once
		public static void Initialize()
		{
			// The guard turns every call after the first into a no-op.
			if ( HasInitialized ) return;
			HasInitialized = true;

			//Will automatically call constructors that add to the lookup in order
			MysteryTypeData dataType = null;
			// Fills one slot for each MysteryType from AllMysteries up to, but not including,
			// Length.
			for ( MysteryType t = MysteryType.AllMysteries; t < MysteryType.Length; t++ )
			{
				dataType = new MysteryTypeData( t );
				Lookup[ (int)t ] = dataType;
			}
		}
		public static MysteryTypeData[] Lookup = new MysteryTypeData[ (int)MysteryType.Length ];
		static bool HasInitialized = false;
	}



	public class ButtonData
	{
		public string DisplayPart1 = null;
		public string DisplayPart2 = null;
		public string DisplayPart3 = null;
		public ZenmevelButtonClickDelegate OnClick = null;
		public GameImage Image = null;
		public ButtonData( string DisplayPart1, string DisplayPart2, ZenmevelButtonClickDelegate OnClick )
		{
			this.DisplayPart1 = DisplayPart1;
			this.DisplayPart2 = DisplayPart2;
			this.OnClick = OnClick;
		}
		public ButtonData( string DisplayPart1, string DisplayPart2, string DisplayPart3, GameImage Image, ZenmevelButtonClickDelegate OnClick )
		{
			this.DisplayPart1 = DisplayPart1;
			this.DisplayPart2 = DisplayPart2;
			this.DisplayPart3 = DisplayPart3;
			this.Image = Image;
			this.OnClick = OnClick;
		}
	}


	//////////////////////////////////////


	MysteryType section = MysteryType.Length;

	/// <summary>
	/// Instance is the only object ever created, so this and Instance are the same window in the
	/// delegates below.
	/// </summary>
	private MysteryTypeMenu() : base()
	{
		this.AllowsDragging = false;
		this.IsWindowBackgroundDrawn = true;
		this.AllowsKeyboardNavigation = false;
	}

	protected override void SubclassReinitializeForNewGame()
	{
	}
	public void SetSectionDisplayButKeepCurrentPage(MysteryType Section)
	{
		// SetSectionDisplay goes back to page 0, so the old page is saved and restored;
		// SetCurrentPage clamps it if the new section has fewer pages.
		int oldPage = this.currentPage;

		SetSectionDisplay( Section );

		this.SetCurrentPage( oldPage );
	}

	public void SetSectionDisplay(MysteryType Section)
	{
		this.section = Section;

		this.FadeInAmount = 0;

		this.SetCurrentPage( 0 );
		// Switching section also hides the two crafting submenus if they are open.
		if ( CraftingCraftNewMenu.Instance.ShouldBeDrawnNextGUIFrame ) CraftingCraftNewMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
		if ( CraftingEquipKnownMenu.Instance.ShouldBeDrawnNextGUIFrame ) CraftingEquipKnownMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
	}

	int currentPage = 0;
	const int AbsoluteMaxRows = 16;
	/// <summary>
	/// These starting sizes are replaced with 490 by 40 on every SetUpControls call.
	/// </summary>
	int CurrentButtonWidth = 390;
	int CurrentButtonHeight = 70;


	public void SetCurrentPage(int PageIndex)
	{
		this.currentPage = PageIndex;
		if ( this.currentPage < 0 ) this.currentPage = 0;

		MysteryTypeData thisData = MysteryTypeMenu.MysteryTypeData.Lookup[( int )section];
		thisData.PreShow();

		// Taken from the current button-size fields, which SetUpControls, called below, resets to
		// 490 by 40.
		int itemsPerPage = this.CurrentItemsPerPage;

		// With 25 rows and 12 per page, totalPages is ceil(25/12) = 3; page 2 starts at offset 24
		// and shows one row.
		int totalPages = Mathf.CeilToInt( (float)thisData.Data.Count / (float)itemsPerPage );
		// If itemsPerPage is zero or the list is empty, currentPage ends up at -1 here, and the
		// offset clamp below brings the slice back to 0.
		if ( this.currentPage >= totalPages ) this.currentPage = totalPages - 1;

		int itemOffset = this.currentPage * itemsPerPage;
		if ( itemOffset < 0 ) itemOffset = 0;

		// Passes the count of rows from this page onward; SetUpControls caps it at one page.
		this.SetUpControls( thisData.Data.Count - itemOffset );

		int prev = this.currentPage - 1;
		int next = this.currentPage + 1;

		if ( prev >= 0 ) this.btnPageBack.IsVisible = true;
		else this.btnPageBack.IsVisible = false;

		if ( next < totalPages ) this.btnPageForward.IsVisible = true;
		else this.btnPageForward.IsVisible = false;

		btnUpLevel.IsVisible = true;

		this.ToolbarText = thisData.SectionTitle;
		if ( totalPages > 1 )
			this.ToolbarText += "    (" + ( this.currentPage + 1 ) + "/" + totalPages + ")";

		float w = 0;
		float h = 0;
		// referenceItems holds only as many buttons as this page needs, and the offset check keeps
		// reads inside the list.
		for ( int i = 0; i < this.referenceItems.Count; i++ )
		{
			if ( itemOffset < thisData.Data.Count )
			{
				ButtonData data = thisData.Data[itemOffset];
				ZenmevelButton button = this.referenceItems[i];
				button.IsVisible = true;

				button.SetText( data.DisplayPart1 + data.DisplayPart2 );
				button.SetClickDelegate( data.OnClick );
				// Rows without a click delegate lose the button style and read as plain labels.
				if ( data.OnClick == null )
					button.UnselectedStyle = null;
				else
					button.UnselectedStyle = Game.defButton;

				// The window's size follows the right-most and lowest button edges.
				if ( button.childBounds.xMax > w ) w = button.childBounds.xMax;
				if ( button.childBounds.yMax > h ) h = button.childBounds.yMax;
			}
			itemOffset++;
		}

		//Control buttons at the bottom
		float bottomW = 0;
		// Each visible control button adds its width plus a 4-pixel gap, so the window is at least
		// as wide as the bottom row.
		if ( this.btnPageBack.IsVisible ) bottomW += this.btnPageBack.childBounds.width + 4;
		if ( this.btnPageForward.IsVisible ) bottomW += this.btnPageForward.childBounds.width + 4;
		if ( this.btnUpLevel.IsVisible ) bottomW += this.btnUpLevel.childBounds.width + 4;
		if ( this.btnClose.IsVisible ) bottomW += this.btnClose.childBounds.width + 4;

		if ( bottomW > w ) w = bottomW;
		h += this.btnClose.childBounds.height + 4;

		this.SetWidth( Mathf.CeilToInt( w ) );
		// Adds 20 pixels of padding below the bottom row.
		this.SetHeight( Mathf.CeilToInt( h + 20 ) );

		// Removing the close button's height again leaves h at the grid bottom plus 4, the y at
		// which the bottom row is placed.
		h -= this.btnClose.childBounds.height;
		// Buttons are placed from the right edge leftward, so Close is right-most and Back is
		// left-most.
		AlignBottomButton( this.btnClose, ref w, h );
		AlignBottomButton( this.btnUpLevel, ref w, h );
		AlignBottomButton( this.btnPageForward, ref w, h );
		AlignBottomButton( this.btnPageBack, ref w, h );
	}
	/// <summary>
	/// x starts as the right edge and moves left by each visible button's width plus 4, so hidden
	/// buttons leave no gap.
	/// </summary>
	void AlignBottomButton( ZenmevelButton Button, ref float x, float y )
	{
		if ( Button.IsVisible )
		{
			x = x - Button.childBounds.width;
			Button.childBounds.y = y;
			Button.childBounds.x = x;

			x = x - 4;
		}
	}


	int CurrentNumberOfRows
	{
		get
		{
			// At 1080 pixels high with 40-pixel buttons this gives (1080-210)/40 = 21, capped to
			// 16.
			int rows = ( Game.Instance.ActualHeight - 210 ) / CurrentButtonHeight;
			if ( rows > AbsoluteMaxRows ) rows = AbsoluteMaxRows;
			return rows;
		}
	}
	int CurrentNumberOfColumns
	{
		get
		{
			// At 1920 pixels wide with 490-pixel buttons this gives (1920-80)/500 = 3 columns.
			return ( Game.Instance.ActualWidth - 80 ) / (CurrentButtonWidth + 10);
		}
	}
	int CurrentItemsPerPage
	{
		get
		{
			return this.CurrentNumberOfColumns * this.CurrentNumberOfRows;
		}
	}

	ZenmevelButton btnPageBack = null;
	ZenmevelButton btnPageForward = null;
	ZenmevelButton btnUpLevel = null;
	ZenmevelButton btnClose = null;

	List<ZenmevelButton> referenceItems = new List<ZenmevelButton>();

	void SetUpControls(int NumberOfItemsNeeded)
	{
		// Clearing the window also removes the bottom buttons, so they are recreated below and
		// their fields replaced on every page change.
		this.ClearAndResetWindowContent();
		this.referenceItems.Clear();

		//Begin union sizing, so that these end up being equal
		this.BeginUnionedArea();

		this.CurrentButtonHeight = 40;
		this.CurrentButtonWidth = 490;

		int displayItems = this.CurrentItemsPerPage;
		if ( displayItems > NumberOfItemsNeeded ) displayItems = NumberOfItemsNeeded; //Clamp bottom to number of items

		int currentRowCheck = this.CurrentNumberOfRows;
		int currentRow = 0;


		for ( int i = 0; i < displayItems; i++ )
		{
			// Starts a new column after every CurrentNumberOfRows buttons, so items fill each
			// column top to bottom.
			if ( currentRow == currentRowCheck )
			{
				currentRow = 0;
				this.EndLayoutColumnAndStartAnother();
			}

			// The buttons start blank; SetCurrentPage fills in text, click delegate and style.
			referenceItems.Add( this.AddButton( CurrentButtonWidth, CurrentButtonHeight, "", null ) );

			currentRow++;
		}

		this.EndUnionedArea();

		//Control buttons at the bottom
		this.BeginRow();
		this.btnPageBack = this.AddButton( 150, 26, Language.Current.GetValue( "CraftingMen_btnPageBack" ), delegate
			{
				Game.Instance.PlaySound( "TabChange", SoundType.Interface );
				Instance.SetCurrentPage( Instance.currentPage - 1 );
			} );
		this.btnPageForward = this.AddButton( 150, 26, Language.Current.GetValue( "CraftingMen_btnPageForward" ), delegate
			{
				Game.Instance.PlaySound( "TabChange", SoundType.Interface );
				Instance.SetCurrentPage( Instance.currentPage + 1 );
			} );
		btnUpLevel = this.AddButton( 150, 26, Language.Current.GetValue( "CraftingMen_btnUpLevel" ), delegate
			{
				Game.Instance.PlaySound( "TabChange", SoundType.Interface );
				MysteryTypeData thisData = MysteryTypeMenu.MysteryTypeData.Lookup[(int)Instance.section];
				// Goes up to the parent section when there is one; otherwise it leaves for the
				// reference menu's GiantEncyclopedia section.
				if ( thisData != null
					&& thisData.ParentSection != MysteryType.Length )
					Instance.SetSectionDisplay( thisData.ParentSection );
				else
				{
					ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
					ReferenceMenu.Instance.SetSectionDisplay( ReferenceMenu.ReferenceSection.GiantEncyclopedia );
				}
			} );
		btnClose = this.AddButton( 150, 26, Language.Current.GetValue( "CraftingMen_btnClose" ), delegate
			{
				Game.Instance.PlaySound( "TabChange", SoundType.Interface );
				this.ShouldBeDrawnNextGUIFrame = false;
			} );
		this.EndRow();

		this.SetFromControls();
	}



	protected override void SubclassInit()
	{
		// Only picks AllMysteries while no section has been set yet, so re-initializing keeps the
		// section being viewed.
		if ( this.section == MysteryType.Length ) this.SetSectionDisplay( MysteryType.AllMysteries );
	}

	public override void PerformPreGUILogic()
	{
		bool forceClose = false;

		// The menu is forced shut on a multiplayer server, before the world exists, or while a
		// multi-stage process runs.
		if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer
			|| Game.Instance.RunStatus == RunStatus.GameStart
			|| Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None )
		{
			forceClose = true;
		}

		if ( forceClose ) this.ShouldBeDrawnNextGUIFrame = false;
	}

	protected override void SubclassPreShow()
	{
	}

	protected override bool SubclassPreRender()
	{
		// Recentered before every render, since the window's size changes with each page.
		this.CenterWindow();
		return base.SubclassPreRender();
	}

	protected override bool CustomHandleKeyboard(KeyBind Bind)
	{
		switch ( Bind )
		{
			case KeyBind.Menu_Cancel:
				// Cancel goes to the up-level button before Close, stepping back out of a section
				// before closing the menu.
				if ( this.btnUpLevel.IsEnabled && this.btnUpLevel.IsVisible )
				{
					ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = this.btnUpLevel;
					return true;
				}
				else if ( this.btnClose.IsEnabled && this.btnClose.IsVisible )
				{
					ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = this.btnClose;
					return true;
				}
				return false;
		}
		return false;
	}
}
