/*
 * A single shared help window that pages through eight pages of map help and rebuilds its layout
 * on every GUI frame. SubclassInit creates the four buttons once. SubclassPreRender then writes
 * the header, lays out the current page's localized lines and pictures, places the button row, and
 * resizes and centres the window. Show and Close switch drawing on and off. Each block of text
 * comes from numbered localization keys, read until the first key that is missing.
 */
using System;

public class MapHelpPopup : CustomPositioningWindow
{
	/// <summary>
	/// Created when the type is initialized; the constructor is private, so this is the only
	/// instance.
	/// </summary>
	public static MapHelpPopup Instance = new MapHelpPopup();
	/// <summary>
	/// Each page that shows one of these images sets the label to the size written in the field
	/// name rather than reading the size from the image.
	/// </summary>
	public static GameImage MapHelp_Minimap_165_188 = null;
	public static GameImage MapHelp_DungeonMap_297_144 = null; 
	public static GameImage MapHelp_RegionMap_170_78 = null;
	/// <summary>
	/// Re-applied after init and twice per frame, because SetFromControls can shrink the window
	/// below this width.
	/// </summary>
	private const int DESIRED_MINIMUM_WIDTH = 730;
	/// <summary>
	/// Pages run from 1 to LAST_PAGE; the button guards and switch cases 1 to 8 depend on this
	/// range.
	/// </summary>
	private const int LAST_PAGE = 8;

	private ZenmevelButton previousPageButton = null;
	private ZenmevelButton nextPageButton = null;
	private ZenmevelButton closeButton = null;
	private ZenmevelButton parentSectionButton = null;

	private ZenmevelCharacterDoubleBuffer tooltipBuffer = new ZenmevelCharacterDoubleBuffer();

	/// <summary>
	/// One-based and kept within 1..LAST_PAGE by the page buttons; Show and the new-game reset set
	/// it back to 1.
	/// </summary>
	private int PageToShow = 1;
	/// <summary>
	/// Decides whether the up-level button appears and what Cancel does.
	/// </summary>
	private bool IsComingFromReferenceMenu = false;

	private MapHelpPopup()
	{
		this.IsPaletteStyleWindow = true;
		this.AllowsDragging = false;
		this.DrawLayer = global::DrawLayer.GUI_SubMainWindows;
	}

	protected override void SubclassReinitializeForNewGame()
	{
		base.SubclassReinitializeForNewGame();
		// Left empty here; SubclassPreRender writes it again on every frame.
		this.ToolbarText = "";

		this.PageToShow = 1;
	}

	protected override void SubclassInit() 		// one time when the window is first created; will only draw after this is finished
	{
		base.SubclassInit();

		// At page 1 a click does nothing and plays no sound; PreRender also disables the button
		// there.
		this.previousPageButton = this.AddButton(40, 40, "<", delegate() {
			if (this.PageToShow > 1)
			{
				ZenmevelGUIManager.Instance.PlayThatClickingSoundThatJalranoAlwaysAsksFor();
				this.PageToShow--;
			}
		});

		this.nextPageButton = this.AddButton(40, 40, ">", delegate() {
			if (this.PageToShow < LAST_PAGE)
			{
				ZenmevelGUIManager.Instance.PlayThatClickingSoundThatJalranoAlwaysAsksFor();
				this.PageToShow++;
			}
		});

		this.closeButton = this.AddButton(150, 40, Language.Current.GetValue("Close"), delegate() {
			ZenmevelGUIManager.Instance.PlayThatClickingSoundThatJalranoAlwaysAsksFor();
			this.Close();
		});

		// Sends the player back to the reference menu's encyclopedia section by marking that menu
		// to draw before this popup closes.
		this.parentSectionButton = this.AddButton(150, 40, Language.Current.GetValue("ReferenceMen_btnUpLevel"), delegate() { 
			ZenmevelGUIManager.Instance.PlayThatClickingSoundThatJalranoAlwaysAsksFor();
			ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
			ReferenceMenu.Instance.SetSectionDisplay(ReferenceMenu.ReferenceSection.GiantEncyclopedia);
			this.Close();
		});

		this.SetFromControls();
		if (this.Bounds.width < DESIRED_MINIMUM_WIDTH)
			this.SetWidth(DESIRED_MINIMUM_WIDTH);
	}

	protected override bool SubclassPreRender() 	// every GUI frame this is called before it is drawn
	{
		base.SubclassPreRender();

		if (this.Bounds.width < DESIRED_MINIMUM_WIDTH)
			this.SetWidth(DESIRED_MINIMUM_WIDTH);

		// The localized format receives the current page and LAST_PAGE, for example 3 and 8.
		this.ToolbarText = string.Format(Language.Current.GetValue("MapHelpPopup_Header"), PageToShow, LAST_PAGE);
		CustomPositioning_SkipHeight(8);

		// Pages 3, 6 and 8 carry on the previous page's section, so they add no section header of
		// their own.
		switch (PageToShow)
		{			
			case 1:
			{
				MapHelp_AddSectionHeader("MapHelpPopup_Section3_Header");
				MapHelp_AddLines("MapHelpPopup_Section3_Line");

				ZenmevelLabel label = CustomPositioning_GetNextIconLabel();
				label.Image = MapHelp_Minimap_165_188;
				label.SetWidth(165);
				label.SetHeight(188);
				label.CenterHorizontally = true;
				CustomPositioning_PositionControl(label, CustomPositioning_Justification.Center);

				MapHelp_AddLines("MapHelpPopup_Section3_Subsection1_Line");
				break;
			}
			case 2:
			{
				MapHelp_AddSectionHeader("MapHelpPopup_Section4_Header");
				MapHelp_AddLines("MapHelpPopup_Section4_Line");

				ZenmevelLabel label = CustomPositioning_GetNextIconLabel();
				label.Image = MapHelp_DungeonMap_297_144;
				label.SetWidth(297);
				label.SetHeight(144);
				label.CenterHorizontally = true;
				CustomPositioning_PositionControl(label, CustomPositioning_Justification.Center);

				MapHelp_AddLines("MapHelpPopup_Section4_Subsection1_Line");
				break;
			}
			case 3:
			{
				ZenmevelLabel label = CustomPositioning_GetNextIconLabel();
				label.Image = MapHelp_DungeonMap_297_144;
				label.SetWidth(297);
				label.SetHeight(144);
				label.CenterHorizontally = true;
				CustomPositioning_PositionControl(label, CustomPositioning_Justification.Center);

				MapHelp_AddLines("MapHelpPopup_Section4_Subsection2_Line");
				break;
			}
			case 4:
			{
				MapHelp_AddSectionHeader("MapHelpPopup_Section5_Header");
				MapHelp_AddLines("MapHelpPopup_Section5_Line");

				ZenmevelLabel label = CustomPositioning_GetNextIconLabel();
				label.Image = MapHelp_RegionMap_170_78;
				label.SetWidth(170);
				label.SetHeight(78);
				label.CenterHorizontally = true;
				CustomPositioning_PositionControl(label, CustomPositioning_Justification.Center);

				MapHelp_AddLines("MapHelpPopup_Section5_Subsection1_Line");
				break;
			}
			case 5:
			{
				MapHelp_AddSectionHeader("MapHelpPopup_Section2_Header");
				MapHelp_AddLines("MapHelpPopup_Section2_Line");
				MapHelp_AddSubSectionHeader("MapHelpPopup_Section2_Subsection1_Header");
				MapHelp_AddLines("MapHelpPopup_Section2_Subsection1_Line");
				MapHelp_AddSubSectionHeader("MapHelpPopup_Section2_Subsection2_Header");
				MapHelp_AddLines("MapHelpPopup_Section2_Subsection2_Line");
				MapHelp_AddSubSectionHeader("MapHelpPopup_Section2_Subsection3_Header");
				MapHelp_AddLines("MapHelpPopup_Section2_Subsection3_Line");
				break;
			}
			case 6:
			{
				MapHelp_AddSubSectionHeader("MapHelpPopup_Section2_Subsection4_Header");
				MapHelp_AddLines("MapHelpPopup_Section2_Subsection4_Line");
				MapHelp_AddSubSectionHeader("MapHelpPopup_Section2_Subsection5_Header");
				MapHelp_AddLines("MapHelpPopup_Section2_Subsection5_Line");
				break;
			}
			case 7:
			{
				MapHelp_AddSectionHeader("MapHelpPopup_Section7_Header");
				MapHelp_AddLines("MapHelpPopup_Section7_Line");
				MapHelp_AddSubSectionHeader("MapHelpPopup_Section7_Subsection1_Header");
				MapHelp_AddLines("MapHelpPopup_Section7_Subsection1_Line");
				break;
			}
			case 8:
			{
				MapHelp_AddSubSectionHeader("MapHelpPopup_Section7_Subsection2_Header");
				MapHelp_AddLines("MapHelpPopup_Section7_Subsection2_Line");
				break;
			}
		}

		//padding before the buttons
		CustomPositioning_SkipHeight(4);

		// Matches the click guards so the end buttons look inactive at page 1 and at LAST_PAGE.
		this.previousPageButton.IsEnabled = (PageToShow > 1);
		this.nextPageButton.IsEnabled = (PageToShow < LAST_PAGE);

		CustomPositioning_BeginRow();
		this.CustomPositioning_PositionControl(this.previousPageButton, CustomPositioning_Justification.Left);
		this.CustomPositioning_PositionControl(this.nextPageButton, CustomPositioning_Justification.LeftJustifiedAgainstLastControlAlignVertically);
		// When the popup was not opened from the reference menu, the up-level button stays hidden
		// and disabled, so Cancel closes the popup instead.
		if ( IsComingFromReferenceMenu )
		{
			this.parentSectionButton.IsEnabled = true;
			this.parentSectionButton.IsVisible = true;
			this.CustomPositioning_PositionControl(this.parentSectionButton, CustomPositioning_Justification.Center);
		}
		else
		{
			this.parentSectionButton.IsEnabled = false;
			this.parentSectionButton.IsVisible = false;
		}
		this.CustomPositioning_PositionControl(this.closeButton, CustomPositioning_Justification.Center);
		CustomPositioning_EndRow();

		// The size is recomputed from the controls laid out on this frame, then clamped and
		// centred, so the window moves as page heights change.
		this.SetFromControls(0, 0, true);
		if (this.Bounds.width < DESIRED_MINIMUM_WIDTH)
			this.SetWidth(DESIRED_MINIMUM_WIDTH);
		this.CenterWindow();

		return true;
	}

	private void MapHelp_AddLines(string Prefix)
	{
		// Adds keys Prefix1, Prefix2 and so on while each one exists. If keys 1 to 3 exist and 4
		// does not, three lines are added and a key 5 would be ignored. If key 1 is missing,
		// nothing is added.
		int iter = 1;
		string Key = Prefix + iter;

		while (Language.Current.Contains(Key))
		{
			MapHelp_AddLine(Key);
			iter++;
			Key = Prefix + iter;
		}
	}

	private void MapHelp_AddLine(string LocaKey)
	{
		this.Helper_AddLocaLine(LocaKey, 13); //small pointsize, we want more text on a page
	}

	private void Helper_AddLocaLine(string LocaKey, float PointSize)
	{
		this.Helper_AddRawString(Language.Current.GetValue(LocaKey), PointSize);
	}

	private void Helper_AddRawString(string RawString, float PointSize)
	{
		// Takes the next text label from the positioning sequence, fills it with one string, sizes
		// it, and places it left-aligned below the previous control.
		ZenmevelDoubleBufferedLabel label = CustomPositioning_GetNextTextLabel();
		label.Buffer.Add(RawString);
		label.SetFontType( BitmapFontType.SommetBlackOutline, PointSize );
		CustomPositioning_SizeTextLabel(label);
		CustomPositioning_PositionControl(label, CustomPositioning_Justification.Left);
	}

	private void MapHelp_AddSectionHeader(string LocaKey)
	{
		// A single space at a small point size works as a vertical spacer.
		Helper_AddRawString(" ", 10); //spacing before the section header and after the previous section
		Helper_AddLocaLine(LocaKey, 18);
	}

	private void MapHelp_AddSubSectionHeader(string LocaKey)
	{
		Helper_AddRawString(" ", 7); //spacing before the sub section header, but nothing after since it should flow to the following text
		Helper_AddLocaLine(LocaKey, 16);
	}

	public void Close()
	{
		// Runs the window's new-game reinitialization, then stops drawing from the next GUI frame.
		this.ReinitializeForNewGame();
		this.ShouldBeDrawnNextGUIFrame = false;
	}

	public void Show(bool IsComingFromReferenceMenu)
	{
		this.ShouldBeDrawnNextGUIFrame = true;
		this.IsComingFromReferenceMenu = IsComingFromReferenceMenu;
		// Every Show starts again at the first page, whatever page was open before.
		this.PageToShow = 1;
	}

	protected override bool CustomHandleKeyboard(KeyBind Bind)
	{
		if (Bind == KeyBind.Menu_Cancel)
		{
			// Cancel is routed to the up-level button as if it had received a keyboard confirm
			// press, rather than closing directly; otherwise it closes the popup. Either way the
			// key is consumed, and any other binding returns false.
			if (this.parentSectionButton != null && this.parentSectionButton.IsEnabled)
			{
				ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = this.parentSectionButton;
				return true;
			}
			else
			{
				this.Close();
				return true;
			}
		}
		else
		{
			return false;
		}
	}
}
