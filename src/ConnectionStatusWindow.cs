/*
 * A single shared modal popup shows connection progress text above a Cancel button. SetStatus
 * stores the text and opens the window, unless the loading window is due to be drawn. The next
 * pre-render copies the text onto the label and then clears it.
 */
using UnityEngine;
using System.Xml.Serialization;

public class ConnectionStatusWindow : AbstractZenmevelWindow
{
	public static ConnectionStatusWindow Instance = new ConnectionStatusWindow();
	
	private ZenmevelLabel statusLabel = null;
	private string statusText = "";

	private ConnectionStatusWindow()
	{
		this.IsPopupAndShouldPreventOtherInput = true;
		this.IsPaletteStyleWindow = true;
		this.IsInterruptWindow = true;
		this.IsCenteredDarkness = true;
    }

	protected override void SubclassReinitializeForNewGame()
	{
		
	}
    
    /// <summary>
    /// An empty StatusText still opens the window but leaves the label unchanged, because
    /// pre-render skips empty text.
    /// </summary>
    public void SetStatus( string StatusText )
    {
        if ( LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return;
        
        if ( !ShouldBeDrawnNextGUIFrame )
            ShouldBeDrawnNextGUIFrame = true;
        
        statusText = StatusText;
    }
	
	protected override void SubclassInit()
    {
        statusLabel = AddLabel( 400, 120, Language.Current.GetValue( "Connecting" ), BitmapFontType.SommetBlackOutline, 14 );
        statusLabel.InnerColor = ColorMath.White;

        AddButton( 400, 52, Language.Current.GetValue( "Cancel" ), delegate()
        {
            this.Close(true);
        });
        
		SetFromControls();
    }

    protected override void SubclassPreShow()
    {
        statusLabel.SetText( Language.Current.GetValue( "Connecting" ) );
    }
    
    protected override bool SubclassPreRender()
    {
        // The label is null until SubclassInit runs. Clearing statusText makes each SetStatus call
        // update the label only once.
        if ( statusLabel != null && statusText != "" )
        {
            statusLabel.SetText( statusText );
            statusText = "";
        }
        
        //perform centering during pre-render, so width/height are actually calculated first
        this.CenterWindow();

		return true;
	}



    /// <summary>
    /// Cancel passes true. While the game is still at game start, that shuts down the network
    /// client and shows the main menu.
    /// </summary>
    public void Close(bool ShutDownClientWrapperIfStillInGameStart)
    {
        Game.Instance.PlaySound("TabChange", SoundType.Interface);

        ShouldBeDrawnNextGUIFrame = false;
        if ( ShutDownClientWrapperIfStillInGameStart
          && Game.Instance.RunStatus == RunStatus.GameStart )
        {
            NetworkClientWrapper.Instance.ShutDown(false);
            MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        }
    }
}
