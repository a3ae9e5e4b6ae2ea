/*
 * Lists the hosts found by a LAN discovery run and connects to the one the user picks. Showing the
 * window calls StartDiscovery, which empties the host list and starts discovery on
 * NetworkClientWrapper. Hosts then come in through ShowFoundServer, and the elapsed time through
 * DiscoveryProgress. Back, Try Again and Connect each call StopDiscovery, which sets the final
 * status text and clears the wrapper's discovering flag. A connect request hides this window,
 * shows ConnectionStatusWindow and passes the first selected address and the configured port to
 * ConnectClient.
 */
using System.Collections.Generic;
using System.Net;
using UnityEngine;

public class FindLANGameWindow : AbstractZenmevelWindow {
	public static FindLANGameWindow Instance = new FindLANGameWindow();
	ZenmevelLabel statusLabel = null;
	ZenmevelButtonToggleSet<IPAddress> FoundHostsButtonSet = null;

	private FindLANGameWindow() {
		this.AllowsDragging = false;
	}

    protected override void SubclassReinitializeForNewGame() {
	}

    protected override void SubclassInit() {
		this.AddLabel(400, 150, "").Image = Game.gameLogo;
		this.AddLabel(20, 20, "");
		this.statusLabel = this.AddLabel(400, 20, "");
		// Keeps the selection to one host: if a click leaves more than one item selected, only the
		// clicked item stays selected. A double-click re-selects the item if the click toggled it
		// off, then connects.
		this.FoundHostsButtonSet = this.AddButtonToggleSet<IPAddress>(400, 182, ZenmevelSize.Create(400, 26), null, (IPAddress Item, bool IsDoubleClick) => {
				if (FoundHostsButtonSet.SelectedItemCount > 1) {
					FoundHostsButtonSet.ClearSelection();
					FoundHostsButtonSet.AddSelectedItem(Item);
				}
				if (IsDoubleClick) {
					if (FoundHostsButtonSet.SelectedItemCount == 0) {
						FoundHostsButtonSet.AddSelectedItem(Item);
					}
					HandleActualRequestToConnect();
				}
			}, delegate(IPAddress Item) {
				ZenmevelGUIContent content = ZenmevelGUIContent.GetNextFree();
				content.Text = Item.ToString();
				return content;
			});
		ClearServers();
		AddLabel(20, 20, "");
		this.BeginRow();
		this.AddButton( 98, 26, Language.Current.GetValue("Back"), delegate() {
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			this.StopDiscovery();
			this.ShouldBeDrawnNextGUIFrame = false;
		} );
		this.AddButton( 98, 26, Language.Current.GetValue("TryAgain"), delegate() {
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			this.StopDiscovery();
			this.StartDiscovery();
		} );
		this.AddButton( 98, 26, Language.Current.GetValue("Connect"), delegate() {
			HandleActualRequestToConnect();
		} );
		this.EndRow();
		this.SetFromControls();
	}

    protected override void SubclassPreShow() {
		StartDiscovery();
	}

    protected override bool SubclassPreRender() {
		this.CenterWindow();
		return true;
	}

	public void StartDiscovery() {
		this.ClearServers();
		this.statusLabel.SetText(Language.Current.GetValue("FindingLANServers"));
		NetworkClientWrapper.Instance.StartServerDiscovery();
		this.UpdateMessageColor();
	}
	public void StopDiscovery() {
		// The final status depends on whether any host was listed: red "no servers" text for an
		// empty list, black "complete" text otherwise.
		if ( this.FoundHostsButtonSet.GetItems().Count == 0 ) {
			this.statusLabel.SetText(Language.Current.GetValue("NoServersFound"));
			this.statusLabel.InnerColor = ColorMath.Red;
		}
		else {
			this.statusLabel.SetText(Language.Current.GetValue("SearchComplete"));
			this.statusLabel.InnerColor = ColorMath.Black;
		}
		NetworkClientWrapper.Instance.IsDiscovering = false;
	}
	/// <summary>
	/// Flips between black and dark green, so a restart after a successful search shows dark green
	/// and a restart after a failed (red) search shows black.
	/// </summary>
	public void UpdateMessageColor() {
		if ( this.statusLabel.InnerColor == ColorMath.Black )
			this.statusLabel.InnerColor = ColorMath.DarkGreen;
		else this.statusLabel.InnerColor = ColorMath.Black;
	}
	public void DiscoveryProgress( int ElapsedSeconds ) {
		this.statusLabel.SetText(Language.Current.GetValue("FindingLANServers") + " (" + ElapsedSeconds + ")");
	}

	public void ClearServers() {
		this.FoundHostsButtonSet.ClearItems();
	}

	/// <summary>
	/// Hosts are matched by their string form, so a repeat report of the same address is ignored.
	/// Server must be a parsable address, or IPAddress.Parse throws FormatException.
	/// </summary>
	public void ShowFoundServer( string Server, string ServerMessage ) {
		//Make sure we haven't already recorded this one; don't spam the GUI with repeat servers
		foreach ( IPAddress address in this.FoundHostsButtonSet.GetItems() ) {
			if ( Server == address.ToString() )
				return;
		}
		Game.Instance.PlaySound("CivilizationLevelUp", SoundType.Interface);
		IPAddress addressFound = IPAddress.Parse(Server);
		this.FoundHostsButtonSet.AddItem(addressFound);
		// The first host found is selected automatically, so Connect works without a click.
		if (this.FoundHostsButtonSet.GetItems().Count == 1) {
			this.FoundHostsButtonSet.ClearSelection();
			this.FoundHostsButtonSet.AddSelectedItem(addressFound);
		}
	}
	private void HandleActualRequestToConnect() {
		Game.Instance.PlaySound("TabChange", SoundType.Interface);
		if (this.FoundHostsButtonSet.SelectedItemCount == 0) {
			Game.Instance.ShowModelessPopup(Language.Current.GetValue("NoServerSelected"), Language.Current.GetValue("MustSelectServer"));
		}
		else {
			List<IPAddress> IPAddresses = new List<IPAddress>();
			IPAddresses.AddRange(this.FoundHostsButtonSet.GetSelectedItems());
			// Only the first selected address is used.
			IPAddress SelectedIP = IPAddresses[0];
			if (SelectedIP == null) return;
			this.StopDiscovery();
			this.ShouldBeDrawnNextGUIFrame = false;
			ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
			NetworkClientWrapper.Instance.ConnectClient(SelectedIP.ToString(), Game.Instance.GameSettings.NetworkPort);
		}
	}
}
