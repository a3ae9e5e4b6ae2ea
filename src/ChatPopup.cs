/*
 * A single shared chat-entry window with a text box and Cancel and Send buttons. Show lazily
 * prepares it, hides any visible interrupt windows, then clears and focuses the box. Send passes
 * the typed text to the game's chat sender and hides the window. The window is re-centred before
 * every render.
 */
using UnityEngine;

public class ChatPopup : AbstractZenmevelWindow
{
	public static ChatPopup Instance = new ChatPopup();

	private ZenmevelLabel label;
	public ZenmevelTextbox txtInput;
	private ZenmevelButton btnConfirm, btnCancel;
	
	public string Content = "";

	private ChatPopup()
	{
		IsPaletteStyleWindow = true;
		AllowsDragging = false;
		DrawLayer = DrawLayer.GUI_ChatPopup;
	}
	protected override void SubclassReinitializeForNewGame()
	{
		Content = "";
	}
	protected override void SubclassInit()
	{
		ToolbarText = Language.Current.GetValue( "WindowHeader_Chat" );
		// The label shows Content, which SubclassPreShow copies into it each time the window is
		// prepared. Content is blanked just below, so the label starts empty.
		label = AddLabel( 70, 20, Content );
		CanBeAutoClosed = false;

		Content = "";
		txtInput = AddTextbox( 700, 26, "" );
        txtInput.ShouldAlwaysBecomeActiveTextboxWhenVisible = true;

        BeginRow(); //Row 2
            AddLabel( 300, 20, Content );
            btnCancel = AddButton( 200, 26, Language.Current.GetValue( "Cancel" ), new ZenmevelButtonClickDelegate( ChatPopup_Cancel ) );
			btnConfirm = AddButton( 200, 26, Language.Current.GetValue( "Send" ), new ZenmevelButtonClickDelegate( ChatPopup_Send ) );
		EndRow(); //End Row 2

		SetFromControls();
		CenterWindow();
	}

	public void ChatPopup_Cancel()
	{
		ShouldBeDrawnNextGUIFrame = false;
	}

	public void ChatPopup_Send()
	{
		Game.Instance.ComposeAndSendIngameChat( txtInput.GetText() );
		ShouldBeDrawnNextGUIFrame = false;
	}

	protected override void SubclassPreShow()
	{
		label.SetText( Content, BitmapFontType.SommetLight, 14f );
	}

	protected override bool SubclassPreRender()
	{
		// Centring runs on every frame that renders, not only once in SubclassInit.
		CenterWindow();
		return base.SubclassPreRender();
	}

	public void Show()
	{
		// A second Show while the window is already visible does nothing, so text the player has
		// typed is kept.
		if ( !ShouldBeDrawnNextGUIFrame )
		{
			if ( !HasInitialized )
				PreShow(); //just in case this hasn't been init'ed, this could be the first time it is used.
			ZenmevelGUIManager.Instance.HideAnyVisibleInterruptWindows();
			ShouldBeDrawnNextGUIFrame = true;
			txtInput.SetText("");
			txtInput.SetFocus();
            SetFocus();
		}
	}
}
