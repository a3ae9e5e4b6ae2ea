/*
 * Lists game servers advertised through a web service, one page of up to 100 at a time, and lets
 * the player sort, filter, page through and connect to them. The window is a singleton built once
 * in SubclassInit, and SubclassPreShow resets the sort and starts a search each time the window is
 * shown. Every search runs StartDiscovery, which empties ServerEntryList and the grid and then
 * calls GetInternetServers. That method records the page, raises GetInternetServersWaitingOnResult
 * and calls the web service; its callback parses the reply into ServerEntryList, lowers the flag
 * and redraws the grid through RefreshHostListGridFromData. The sort, toggle, retry and paging
 * handlers ignore input while the flag is up, and each restarts the search with StopDiscovery
 * followed by StartDiscovery.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class FindInternetGames : AbstractZenmevelWindow {

    /// <summary>
    /// Created eagerly through the private constructor, so every caller shares this one window and
    /// its state.
    /// </summary>
    public static FindInternetGames Instance = new FindInternetGames();
    
    /// <summary>
    /// Page size used both for paging math and to decide whether a Next page may exist: a page
    /// holding fewer than 100 entries is treated as the last one.
    /// </summary>
    private const int MAX_HOSTS_PER_PAGE = 100;

    private ZenmevelLabel lblMessage = null;
    /// <summary>
    /// Entries of the currently loaded page, in the order the service returned them; rebuilt from
    /// scratch on every search.
    /// </summary>
    private List<ServerEntryForFindInternetGames> ServerEntryList = new List<ServerEntryForFindInternetGames>();
    private ZenmevelGrid hostListGrid = null;

    /// <summary>
    /// Timestamp of the last blink of the status label, used by SubclassPreRender.
    /// </summary>
    private DateTime lastColorChangeTime = DateTime.Now;

    private ZenmevelButton pagingPreviousButton = null;
    private ZenmevelButton pagingNextButton = null;
    private ZenmevelLabel pagingStatusLabel = null;

    private ZenmevelToggle excludeRecordsWithNoRoomToggle = null;
    private ZenmevelToggle excludeRecordsWithDifferentVersionToggle = null;
    private ZenmevelTextbox serverNameFilterTextbox = null;

    /// <summary>
    /// Current sort column and direction; sent with each request, so sorting is done by the service
    /// rather than here.
    /// </summary>
    private HostAdvertisementSortOption LastSortOption = HostAdvertisementSortOption.None;
    private bool LastSortUsingDescending = false;

    /// <summary>
    /// Localized yes/no texts, loaded lazily on the first grid refresh.
    /// </summary>
    private string gridCellYes = null;
    private string gridCellNo = null;
    private Color yesColor = ColorMath.LightGreen;
    private Color noColor = ColorMath.LightOrange;

    /// <summary>
    /// True from the moment a request is sent until its callback finishes; the UI handlers check it
    /// so a new search is not started while one is pending.
    /// </summary>
    private bool GetInternetServersWaitingOnResult = false;
    /// <summary>
    /// Zero-based page of the latest request; page N covers entries N*100 up to N*100+99.
    /// </summary>
    private int GetInternetServersLastPageToLoad = 0;

    private FindInternetGames() : base() {

    } 
    protected override void SubclassReinitializeForNewGame() {
    }

    /// <summary>
    /// Builds the controls top to bottom: message label, grid with its header row, filter toggles,
    /// name filter, then the button row and paging label. Field references are kept only for
    /// controls that later code reads or moves.
    /// </summary>
    protected override void SubclassInit() {
        this.ToolbarText = Language.Current.GetValue("MultiplayerMenuFindInternet");

        lblMessage = AddLabel(400, 26, "");
        hostListGrid = AddZenmevelGrid(650, 300);
        { //header row around the grid's column headers
		    ZenmevelGridRow hdr = hostListGrid.AddRow();
            hdr.MinimumHeight = 20;
            hdr.MaximumHeight = 60;
		    // Column order here must match the order in which RefreshHostListGridFromData fills
		    // each row's cells; the Connect column gets no sort option and so stays unclickable.
		    AddHostListGridColumn(hdr, "HostAdvertisement_Connect", HostAdvertisementSortOption.None);
		    AddHostListGridColumn(hdr, "HostAdvertisement_ServerName", HostAdvertisementSortOption.ServerName);
		    AddHostListGridColumn(hdr, "HostAdvertisement_Players", HostAdvertisementSortOption.NumberOfConnectedPlayers);
		    AddHostListGridColumn(hdr, "HostAdvertisement_TotalPlayerAccounts", HostAdvertisementSortOption.NumberOfPlayerAccounts);
		    AddHostListGridColumn(hdr, "HostAdvertisement_NumberOfContinents", HostAdvertisementSortOption.NumberOfContinents);
		    AddHostListGridColumn(hdr, "HostAdvertisement_Unlocks", HostAdvertisementSortOption.NumberOfUnlocks);
		    AddHostListGridColumn(hdr, "HostAdvertisement_Version", HostAdvertisementSortOption.GameVersion);
        }

        AddLabel(100, 20, ""); //spacer
		{ //row with the exclude checkboxes
			// While a request is pending the delegate returns false and does not restart the
			// search; otherwise a change of filter restarts from page 0, since the old page number
			// may no longer exist.
			excludeRecordsWithNoRoomToggle = AddToggle(200, 20, Language.Current.GetValue("excludeRecordsWithNoRoomToggle"), (a) => {
				if( this.GetInternetServersWaitingOnResult )
					return false;

				StopDiscovery();
				StartDiscovery(0);

				return true;
			});
			excludeRecordsWithDifferentVersionToggle = AddToggle(200, 20, Language.Current.GetValue("excludeRecordsWithDifferentVersionToggle"), (a) => {
				if( this.GetInternetServersWaitingOnResult )
					return false;
				
				StopDiscovery();
				StartDiscovery(0);
				
				return true;
			});

		}

		BeginRow(); {
            AddLabel(150, 20, Language.Current.GetValue("ServerNameFilter"));
            // The filter has no handler of its own: its text is read only when GetInternetServers
            // builds the next request, so typing takes effect on the next retry, sort or page
            // change.
            serverNameFilterTextbox = AddTextbox(200, 26, "");
            serverNameFilterTextbox.MaxTextLength = 20;
        }
        EndRow();

        BeginRow(); { //paging buttons; created left-to-right
            AddButton(80, 26, Language.Current.GetValue("Back"), this.ProcessClick_Back);
            AddLabel(20, 26, ""); //spacer
            // Retry always goes back to page 0 with the current sort and filters.
            AddButton(80, 26, Language.Current.GetValue("TryAgain"), () => {
                    if (!GetInternetServersWaitingOnResult) {
                        StopDiscovery();
                        StartDiscovery(0);
                    }
                }
            );
            AddLabel(30, 20, ""); //spacer

            pagingPreviousButton = AddButton(50, 26, Language.Current.GetValue("HostGrid_Previous"), () => {
                    if (!GetInternetServersWaitingOnResult) {
                        // Page 0 has no predecessor, so the button does nothing there.
                        if (GetInternetServersLastPageToLoad > 0) {
                            StopDiscovery();
                            StartDiscovery(GetInternetServersLastPageToLoad - 1);
                        }
                    }
                }
            );
            AddLabel(20, 26, ""); //spacer
            pagingNextButton = AddButton(50, 26, Language.Current.GetValue("HostGrid_Next"), () => {
                    if (!GetInternetServersWaitingOnResult) {
                        // A full page of 100 entries is taken as a hint that more may follow; the
                        // page number is also capped at Int16.MaxValue.
                        if (GetInternetServersLastPageToLoad < Int16.MaxValue && 
                            ServerEntryList.Count >= MAX_HOSTS_PER_PAGE) {
                            StopDiscovery();
                            StartDiscovery(GetInternetServersLastPageToLoad + 1);
                        }
                    }
                }
            );
        } EndRow();

        pagingStatusLabel = AddLabel(200, 26, "");
        SetFromControls();
        CenterWindow();
    }

	/// <summary>
	/// Adds one header cell and its column definition. When SortOption is not None, clicking the
	/// header picks that sort and restarts the search at page 0.
	/// </summary>
	private void AddHostListGridColumn(ZenmevelGridRow HeaderRow, String ColumnHeadLabelLocaKey, HostAdvertisementSortOption SortOption) {
		ZenmevelGridCell ch = HeaderRow.AddCell(Language.Current.GetValue(ColumnHeadLabelLocaKey), false);
		ch.ForegoundColor = ColorMath.LightYellow;
		ch.BackgroundColor = Color.black;
		ZenmevelGridColumnDefinition chdef = HeaderRow.Table.AddColumn();
        chdef.MinimumWidth = 20;
        // The width cap reuses MAX_HOSTS_PER_PAGE, so it is 100 and would change together with the
        // page size.
        chdef.MaximumWidth = MAX_HOSTS_PER_PAGE;
        chdef.PaddingWidth = 10;
		if( SortOption != HostAdvertisementSortOption.None ) {
			HostAdvertisementSortOption sortOptionForDelegate = SortOption;	// To be used in delegate below
			ch.ClickDelegate = () => {
				if( this.GetInternetServersWaitingOnResult )
					return;

				// Clicking the active column flips the direction; clicking another column starts
				// ascending. Example: ServerName, ServerName, Players gives ascending, descending,
				// then Players ascending.
				if (this.LastSortOption == sortOptionForDelegate) {
					this.LastSortUsingDescending = !this.LastSortUsingDescending;
				} else {
					this.LastSortUsingDescending = false;
				}
	            
				this.LastSortOption = sortOptionForDelegate;
	            
				StopDiscovery();
				StartDiscovery(0);
	        };
		}
	}

    /// <summary>
    /// Empties the grid contents and hides all paging controls; RefreshHostListGridFromData later
    /// decides which ones to show again.
    /// </summary>
    private void ClearHostListGrid() {
        hostListGrid.ClearRowCellContents(1, true);
        pagingStatusLabel.IsVisible = false;
        pagingNextButton.IsVisible = false;
        pagingPreviousButton.IsVisible = false;
    }

    /// <summary>
    /// Rebuilds one grid row per entry in ServerEntryList, then sets the paging controls from the
    /// entry count and the current page.
    /// </summary>
    private void RefreshHostListGridFromData() {
        ClearHostListGrid();

        if( gridCellYes == null || gridCellNo == null ) {
            gridCellYes = Language.Current.GetValue("HostListGridCellYes");
            gridCellNo = Language.Current.GetValue("HostListGridCellNo");
        }
        ZenmevelGridRow r;
        ServerEntryForFindInternetGames entry;
        int cellIndex = 0;
        for (int i = 0; i < ServerEntryList.Count; i++) {
            r = hostListGrid.AddRow();
            r.MinimumHeight = 20;
            r.MaximumHeight = 200;
            // Each row first gets an empty cell for every column so the cells below can be set by
            // index.
            for( int j = 0; j < hostListGrid.ColumnDefinitions.Count; j++) r.AddCell("", false);

            entry = ServerEntryList[i];
            cellIndex = 0;

			r.Cells[cellIndex].Text = Language.Current.GetValue("Connect");
			// Each row's click handler captures its own entry through this per-iteration local.
			ServerEntryForFindInternetGames entryForDelegate = entry;
			// Checks run in this order and the first failing one shows a popup: no entry, same
			// public IP as this client, game version other than 1000, then server full (for
			// example 8/8). Only when all pass does it connect.
			r.Cells[cellIndex].ClickDelegate = () => { 
				if (entryForDelegate == null) {
                    Popup.Instance.Show(Language.Current.GetValue("NoServerSelected"), Language.Current.GetValue("MustSelectServer"), false, OptOutType.None);
                } else if (entryForDelegate.ServerName == "HadSamePublicIP") {
                    Popup.Instance.Show(Language.Current.GetValue("CannotConnectToServer"), Language.Current.GetValue("CannotConnectToServer_HadSamePublicIP"), false, OptOutType.None);
                } else if (entryForDelegate.GameVersion != 1000) {
                    Popup.Instance.Show(Language.Current.GetValue("CannotConnectToServer"), Language.Current.GetValue("CannotConnectToServer_GameVersionMismatch"), false, OptOutType.None);
                } else if (entryForDelegate.CurrentConnectedPlayers >= entryForDelegate.MaxConnectedPlayers) {
                    Popup.Instance.Show(Language.Current.GetValue("CannotConnectToServer"), Language.Current.GetValue("CannotConnectToServer_ServerIsFull"), false, OptOutType.None);
                } else {
                    this.StopDiscovery();
                    ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
					
                    int portNumber = entryForDelegate.PortNumber;
                    // A negative advertised port falls back to the port in the game settings.
                    if(portNumber < 0) portNumber = Game.Instance.GameSettings.NetworkPort; // No provided port number - use default
                    // ServerName holds the dotted address text built by GetInternetServers, not a
                    // display name.
                    NetworkClientWrapper.Instance.ConnectClient(entryForDelegate.ServerName, portNumber);
                }
            };
            cellIndex++;
            // The second column, headed as the server name, shows the advertised message.
            r.Cells[cellIndex].Text = entry.ServerMessage;
            cellIndex++;
            r.Cells[cellIndex].Text = entry.CurrentConnectedPlayers.ToString() + "/" + entry.MaxConnectedPlayers.ToString();
            cellIndex++;
            r.Cells[cellIndex].Text = entry.TotalPlayerAccounts.ToString();
            cellIndex++;
            r.Cells[cellIndex].Text = entry.NumberOfContinents.ToString();
            cellIndex++;
            r.Cells[cellIndex].Text = entry.NumberOfUnlocksUnlocked.ToString() + "/" + entry.TotalNumberOfUnlocks.ToString();
            cellIndex++;
            // Versions are stored times 1000, so 1000 is shown as 1.000 and 1250 as 1.250.
            r.Cells[cellIndex].Text = (((float)entry.GameVersion) / 1000.0f).ToString("0.000");
            cellIndex++;
        }
        if (ServerEntryList.Count > 0) {
            pagingStatusLabel.IsVisible = true;
            // Next shows only after a full page, Previous only past page 0.
            pagingNextButton.IsVisible = (ServerEntryList.Count >= MAX_HOSTS_PER_PAGE);
            pagingPreviousButton.IsVisible = (GetInternetServersLastPageToLoad > 0);

            // Example: page 2 with 37 entries shows 200 through 237.
            Int32 displayedFirstId = GetInternetServersLastPageToLoad * MAX_HOSTS_PER_PAGE;
            Int32 displayedLastId = displayedFirstId + ServerEntryList.Count;
            pagingStatusLabel.SetText(Language.Current.GetValue("HostGridShowing")
                                                + " " + displayedFirstId.ToString()
                                                + " " + Language.Current.GetValue("HostGridThrough") + " "
                                                + displayedLastId.ToString(),
                                      pagingStatusLabel.FontType,
                                      13f);
        }
        else {
            pagingStatusLabel.IsVisible = false;
            pagingNextButton.IsVisible = false;
            pagingPreviousButton.IsVisible = false;
        }
    }

    /// <summary>
    /// Shows the other side's value as yes/no and colors it green when it matches the local value
    /// and orange when it differs.
    /// </summary>
    private void AssignYesNoTextAndColorToCell(ZenmevelGridCell Cell, bool TheirValue, bool MyValue) {
        Cell.Text = TheirValue ? gridCellYes : gridCellNo;
        Cell.ForegoundColor = (TheirValue == MyValue) ? yesColor : noColor;
    }

    /// <summary>
    /// While a request is pending, the message label alternates between white and yellow about
    /// every half second; otherwise it is reset to white.
    /// </summary>
    protected override bool SubclassPreRender() {
        if (this.GetInternetServersWaitingOnResult) {
            if ((DateTime.Now - this.lastColorChangeTime).TotalMilliseconds > 500) {
                this.lastColorChangeTime = DateTime.Now;
                if (lblMessage.InnerColor == ColorMath.AlmostWhite) lblMessage.InnerColor = ColorMath.LightYellow;
                else lblMessage.InnerColor = ColorMath.AlmostWhite;
            }
        }
        else lblMessage.InnerColor = ColorMath.AlmostWhite;

        return true;
    }

    /// <summary>
    /// Runs each time the window is shown: resets the sort, starts a search for page 0 and
    /// right-aligns the paging controls against the window width.
    /// </summary>
    protected override void SubclassPreShow() {
        //initial sorting settings
        this.LastSortOption = HostAdvertisementSortOption.None;
        this.LastSortUsingDescending = false;
        StartDiscovery(0);
        
        pagingNextButton.childBounds.x = this.Bounds.width - 10 - pagingNextButton.childBounds.width;
        // Previous sits 10 pixels left of Next. Example: width 700 with 50-pixel buttons puts Next
        // at 640 and Previous at 580.
        pagingPreviousButton.childBounds.x = pagingNextButton.childBounds.xMin - 10 - pagingPreviousButton.childBounds.width;
        pagingStatusLabel.childBounds.x = this.Bounds.width - 10 - pagingStatusLabel.childBounds.width;
    }

    private void ProcessClick_Back()
    {
        ZenmevelGUIManager.Instance.HideAllWindows();
        MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
    }
    /// <summary>
    /// Drops the old results before requesting StartingGridPage, so the grid stays empty until the
    /// callback fills it.
    /// </summary>
    public void StartDiscovery(Int32 StartingGridPage) {
        ClearHostListGrid();
        ServerEntryList.Clear();
        lblMessage.SetText(Language.Current.GetValue("FindingInternetServers"), BitmapFontType.SommetBlackOutline, 13f);

        GetInternetServers(StartingGridPage);
    }
    /// <summary>
    /// Sets the message label from the current ServerEntryList count; the handlers call it before
    /// StartDiscovery, which then replaces the text.
    /// </summary>
    public void StopDiscovery()
    {
        if (ServerEntryList.Count == 0)
        {
            lblMessage.SetText(Language.Current.GetValue("NoServersFound"), BitmapFontType.SommetBlackOutline, 13f);
            lblMessage.InnerColor = ColorMath.LightRed;
        }
        else
        {
            lblMessage.SetText(Language.Current.GetValue("SearchComplete"), BitmapFontType.SommetBlackOutline, 13f);
            lblMessage.InnerColor = ColorMath.AlmostWhite;
        }
    }

    /// <summary>
    /// Sends one request for PageToLoad with the current filters and sort, and parses the reply in
    /// the callback.
    /// </summary>
    private void GetInternetServers(Int32 PageToLoad) {
        GetInternetServersLastPageToLoad = PageToLoad;
        // The page and the flag are set before the call, so the guards in the handlers see the
        // request as pending right away.
        GetInternetServersWaitingOnResult = true;

		List<Pair<String, String>> parms = new List<Pair<String, String>>();
        parms.Add(Pair<String, String>.Create("StartingPage", PageToLoad.ToString()));
		// Filter values are read from the controls at request time, not when they change.
		parms.Add( Pair<String, String>.Create("ExcludeRecordsWithNoRoom", Configuration.WriteBool(this.excludeRecordsWithNoRoomToggle.GetIsOn())) );
		parms.Add( Pair<String, String>.Create("ExcludeRecordsWithDifferentVersion", Configuration.WriteBool(this.excludeRecordsWithDifferentVersionToggle.GetIsOn())) );
        parms.Add(Pair<String, String>.Create("ExcludeServerNamesNotContaining", serverNameFilterTextbox.GetText()));
        parms.Add(Pair<String, String>.Create("SortOption", LastSortOption.ToString()));
        parms.Add(Pair<String, String>.Create("SortUsingDescending", Configuration.WriteBool(LastSortUsingDescending)));
        ZenmevelWebServices.Instance.InvokeWebService(
            "AVWWGetRecentHostAdvertisements"
            , parms
            , (string ResultData) => {
                lock (hostListGrid) {
                    ClearHostListGrid();

                    string longString = ResultData;
                    // Each newline-separated line is one advertisement of pipe-separated fields:
                    // address, version, connected players, max players, accounts, continents,
                    // unlocks, total unlocks, message, port.
                    string[] lines = longString.Split(new Char[] { '\n' });
                    foreach (String line in lines)
                    {
                        string[] splitLine = line.Split(new Char[] { '|' });
                        // Lines with fewer than 10 fields, such as a trailing empty line, are
                        // skipped without logging. Fields past the tenth are ignored, and a '|'
                        // inside the message would shift the port field.
                        if ((splitLine.Length) > 9)
                        {
                            try
                            {
								string serverIPEncoded32Bit = splitLine[0];

								string serverIPString;

								if( serverIPEncoded32Bit == "SamePublicIPAsRequestor" )
								{
									serverIPString = "HadSamePublicIP";
								} else {
									// The address arrives as a signed 32-bit decimal; casting
									// through uint maps negatives into 0..4294967295, for example
									// -1 to 255.255.255.255. IPAddress takes the lowest byte as
									// the first octet, so 16777343 becomes 127.0.0.1.
									System.Net.IPAddress serverIP = new System.Net.IPAddress( (long)(uint)Convert.ToInt32(serverIPEncoded32Bit) ); 
									serverIPString = serverIP.ToString();
								}
								
                                // Version and player counts must fit in Int16; an out-of-range or
                                // non-numeric field throws and drops the whole line.
                                Int16 gameVersion = Convert.ToInt16(splitLine[1]);

                                Int16 conPlayers = Convert.ToInt16(splitLine[2]);
                                Int16 maxPlayers = Convert.ToInt16(splitLine[3]);
                            
                                Int32 totalPlayerAccounts = Convert.ToInt32(splitLine[4]);
                                Int32 totalContinents = Convert.ToInt32(splitLine[5]);
                                Int32 numUnlocks = Convert.ToInt32(splitLine[6]);
                                Int32 totalUnlocks = Convert.ToInt32(splitLine[7]);
                            
                                string serverMessage = splitLine[8];

                                Int32 serverPortNumber = Convert.ToInt32(splitLine[9]);

                                // The sound plays once per successfully parsed entry, after every
                                // conversion has passed.
                                Game.Instance.PlaySound("CivilizationLevelUp", SoundType.Interface);
                                                            
                                ServerEntryList.Add(new ServerEntryForFindInternetGames(serverIPString, serverMessage, gameVersion, conPlayers, maxPlayers, totalPlayerAccounts, totalContinents, numUnlocks, totalUnlocks, serverPortNumber));

                            }
                            catch (Exception e)
                            {
                                // A bad line is logged and skipped, and the remaining lines are
                                // still parsed.
                                Debug.Log("Was Unable to parse this line as a server ad due to error; line: "
                                    + Environment.NewLine
                                    + line
                                    + Environment.NewLine
                                    + "error:" + e.Message);
                            }
                        }
                    }
                }

                // The flag is lowered even if no line parsed, so the UI accepts input again before
                // the grid is redrawn.
                GetInternetServersWaitingOnResult = false;
                RefreshHostListGridFromData();
            }
        );
    }
}

/// <summary>
/// One parsed advertisement, filled only by GetInternetServers and read by the grid and the Connect
/// handler.
/// </summary>
public class ServerEntryForFindInternetGames {
    /// <summary>
    /// Either a dotted address or the marker HadSamePublicIP.
    /// </summary>
    public string ServerName;
    public string ServerMessage;
    /// <summary>
    /// Version times 1000; the Connect handler accepts only 1000.
    /// </summary>
    public Int16 GameVersion;

    public Int16 CurrentConnectedPlayers;
    public Int16 MaxConnectedPlayers;

    public Int32 TotalPlayerAccounts;
    public Int32 NumberOfContinents;
    public Int32 NumberOfUnlocksUnlocked;
    public Int32 TotalNumberOfUnlocks;

    /// <summary>
    /// A negative value means the default network port is used when connecting.
    /// </summary>
    public Int32 PortNumber;

    public ServerEntryForFindInternetGames(string ServerName, string ServerMessage, Int16 GameVersion, Int16 CurrentConnectedPlayers
            , Int16 MaxConnectedPlayers, Int32 TotalPlayerAccounts, Int32 NumberOfContinents, Int32 NumberOfUnlocksUnlocked, Int32 TotalNumberOfUnlocks, Int32 PortNumber)
    {
        this.ServerName = ServerName;
        this.ServerMessage = ServerMessage;
        this.GameVersion = GameVersion;
        this.CurrentConnectedPlayers = CurrentConnectedPlayers;
        this.MaxConnectedPlayers = MaxConnectedPlayers;
        this.TotalPlayerAccounts = TotalPlayerAccounts;
        this.NumberOfContinents = NumberOfContinents;
        this.NumberOfUnlocksUnlocked = NumberOfUnlocksUnlocked;
        this.TotalNumberOfUnlocks = TotalNumberOfUnlocks;
        this.PortNumber = PortNumber;
    }

    public override int GetHashCode() {
        return base.GetHashCode();
    }

    /// <summary>
    /// Combines the address and the message, separated by a space.
    /// </summary>
    public override string ToString() {
        return ServerName + " " + ServerMessage;
    }
}
