/*
 * Lets the player type a server address, resolve it and start a connection. The Connect button
 * resolves the text through NetworkClientWrapper. On failure it shows a popup and keeps the window
 * open. On success it saves the typed text to settings, swaps this window for
 * ConnectionStatusWindow and connects to the resolved address on the configured port.
 * SubclassPreShow fills the textbox from that saved text, so the last successful entry comes back
 * the next time the window opens.
 */
using System;
using System.Net;

public class DirectConnectWindow : AbstractZenmevelWindow
{
  public static DirectConnectWindow Instance = new DirectConnectWindow();

  private ZenmevelTextbox serverAddressTextbox = null;

  private DirectConnectWindow()
    : base()
  {
    this.AllowsDragging = false;
  }

  protected override void SubclassReinitializeForNewGame()
  {
  }

  protected override void SubclassInit()
  {
    this.AddLabel(400, 150, "").Image = Game.gameLogo;
    // Empty label used only as a spacer between the logo and the prompt.
    this.AddLabel(20, 20, "");
    this.AddLabel(400, 20, Language.Current.GetValue("EnterServerAddress"));

    this.serverAddressTextbox = this.AddTextbox(400, 26, "");
    this.BeginRow();
    this.AddLabel(200, 20, "");
    this.AddButton(98, 26, Language.Current.GetValue("Back"), delegate { Game.Instance.PlaySound("TabChange", SoundType.Interface);  this.ShouldBeDrawnNextGUIFrame = false; });
    this.AddButton(98, 26, Language.Current.GetValue("Connect"), delegate
    {
      Game.Instance.PlaySound("TabChange", SoundType.Interface);

      string addressText = this.serverAddressTextbox.GetText();
      ServerAddressResolutionResult result = NetworkClientWrapper.Instance.ResolveServerAddress(addressText);
      if (!result.SuccessfulResolution)
      {
        // Only the two handled result types get a popup. Any other failure type shows nothing, and
        // the window still stays open.
        switch (result.Type)
        {
          case ServerAddressResolutionResultType.HOST_NOT_FOUND:
            Popup.Instance.Show(Language.Current.GetValue("DNSResolutionFailureT"), Language.Current.GetValue("DNSResolutionFailure1"), false, OptOutType.None);
            break;
          case ServerAddressResolutionResultType.MALFORMED_SERVER_ADDRESS:
            Popup.Instance.Show(Language.Current.GetValue("InvalidIPT"), Language.Current.GetValue("InvalidIP1"), false, OptOutType.None);
            break;
        }
        //Do not set ShouldBeDrawnNextGUIFrame to false, so that players can correct any errors
      }
      else
      {
        // The typed text is stored, not the resolved IP, and it is written to disk before the
        // connect attempt starts.
        Game.Instance.GameSettings.LastManualServerIP = addressText;
        Game.Instance.GameSettings.SaveToDisk();
        this.ShouldBeDrawnNextGUIFrame = false;
        ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        NetworkClientWrapper.Instance.ConnectClient(result.IPAddress.ToString(), Game.Instance.GameSettings.NetworkPort);
      }
    });
    this.EndRow();
    this.SetFromControls();
  }

  protected override void SubclassPreShow()
  {
    this.serverAddressTextbox.SetText(Game.Instance.GameSettings.LastManualServerIP);
  }

  protected override bool SubclassPreRender()
  {
    // Recentred on every pre-render pass, so the window stays centred if the screen size changes.
    this.CenterWindow();

    return true;
  }
}
