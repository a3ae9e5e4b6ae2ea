/*
 * Shows one shared modal OK/Cancel dialog. A caller passes Show a header, a message and two
 * optional callbacks. Show stores them, sets the button captions and marks the window for drawing.
 * SubclassPreShow then word-wraps the message and stacks the label, the confirm button and the
 * cancel button from top to bottom. Mouse clicks and the keyboard handler both end in
 * HandleConfirmClick or HandleCancelClick, which hide the window and then run the stored callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConfirmPopup : AbstractZenmevelWindow
{
    /// <summary>
    /// The constructor is private, so this instance is the only dialog, and every caller shares its
    /// Content, callbacks and layout.
    /// </summary>
    public static ConfirmPopup Instance = new ConfirmPopup();

    private ZenmevelLabel label;
    private ZenmevelButton btnConfirm, btnCancel;

    public string Content = "";

    /// <summary>
    /// Each Show that is accepted replaces these. Either may be null, and then the matching button
    /// only closes the window.
    /// </summary>
    private ZenmevelButtonClickDelegate ConfirmClickedDelegate = null, CancelClickedDelegate = null;

    /// <summary>
    /// Show fills this with every other window that is marked for drawing at that moment. It is
    /// cleared on a new game.
    /// </summary>
    private readonly List<AbstractZenmevelWindow> windowsVisibleOnLastShow = new List<AbstractZenmevelWindow>();

    private ConfirmPopup()
    {
        this.IsPopupAndShouldPreventOtherInput = true;
        this.IsPaletteStyleWindow = true;
        this.IsInterruptWindow = true;
        this.ShouldDrawUnderlyingBox = true;
        this.AllowsKeyboardNavigation = true;
        DrawLayer = DrawLayer.GUI_ConfirmPopups;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        Content = "";
        windowsVisibleOnLastShow.Clear();
    }

    protected override void SubclassInit()
    {
        // The label starts with whatever Content holds. SubclassPreShow resizes it and sets its
        // text before each showing.
        label = AddLabel(20, 20, Content);

        btnConfirm = AddButton(450, 26, Language.Current.GetValue("OK"), HandleConfirmClick);
        btnCancel = AddButton(450, 26, Language.Current.GetValue("Cancel"), HandleCancelClick);
        SetFromControls();

        CenterWindow();
    }
    protected override void SubclassPreShow()
    {
        // The wrap call takes the text by ref and may rewrite it, so it works on a copy and
        // Content keeps the caller's text. The wrap width of 450 equals the button width.
        string ContentCopy = Content;
        ZenmevelSize DesiredLabelSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref ContentCopy, 450, BitmapFontType.SommetBlackOutline, 13f);
        label.childBounds.x = 20;
        label.childBounds.y = 20;
        label.childBounds.width = DesiredLabelSize.Width;
        label.childBounds.height = DesiredLabelSize.Height;
        label.SetText(ContentCopy, BitmapFontType.SommetBlackOutline, 13f);

        // Example: a label 40 high at y 20 puts the confirm button at y 70. With its height of 26,
        // the cancel button goes to y 106.
        btnConfirm.childBounds.y = label.childBounds.yMax + 10;
        btnConfirm.childBounds.x = label.childBounds.x;

        btnCancel.childBounds.y = btnConfirm.childBounds.yMax + 10;
        btnCancel.childBounds.x = btnConfirm.childBounds.x;

        this.SetFromControls(20, 20);

        // The window width is only known after SetFromControls, so centring comes afterwards. A
        // window 490 wide gives each 450-wide button x = 20.
        btnConfirm.childBounds.x = (this.Bounds.width - btnConfirm.childBounds.width) / 2f;
        btnCancel.childBounds.x = (this.Bounds.width - btnCancel.childBounds.width) / 2f;

        this.KeyboardNavigationMap = GetKeyboardNavigationMap();
    }
    protected override bool SubclassPreRender()
    {
        // The window is re-centred on every render, not only when it is shown.
        CenterWindow();
        return base.SubclassPreRender();
    }

    public void Show(string Header, string Content, ZenmevelButtonClickDelegate ConfirmClickedDelegate, ZenmevelButtonClickDelegate CancelClickedDelegate)
    {
        Show(Header, Content, ConfirmClickedDelegate, CancelClickedDelegate, null, null);
    }
    public void Show(string Header, string Content, ZenmevelButtonClickDelegate ConfirmClickedDelegate, ZenmevelButtonClickDelegate CancelClickedDelegate, string CustomConfirmButtonContent, string CustomCancelButtonContent)
    {
        // The header is set before the visibility test. A call while the dialog is open therefore
        // replaces its header but not its message, captions or callbacks.
        this.ToolbarText = Header;
        if (!this.ShouldBeDrawnNextGUIFrame)
        {
            // Forces setup on first use, so the buttons exist before their captions are set below.
            if ( !this.HasInitialized )
                this.PreShow();

            windowsVisibleOnLastShow.Clear();
            foreach (AbstractZenmevelWindow Window in ZenmevelGUIManager.Instance.AllWindows)
                if (Window.ShouldBeDrawnNextGUIFrame
                    && Window != this)
                    windowsVisibleOnLastShow.Add(Window);

            this.Content = Content;

            this.ConfirmClickedDelegate = ConfirmClickedDelegate;
            this.CancelClickedDelegate = CancelClickedDelegate;

            // Only null selects the localized default. An empty string is used as given.
            if (CustomConfirmButtonContent == null)
                btnConfirm.SetText(Language.Current.GetValue("OK"));
            else
                btnConfirm.SetText(CustomConfirmButtonContent);

            if (CustomCancelButtonContent == null)
                btnCancel.SetText(Language.Current.GetValue("Cancel"));
            else
                btnCancel.SetText(CustomCancelButtonContent);

            this.ShouldBeDrawnNextGUIFrame = true;
        }
    }

    public void HandleConfirmClick()
    {
        // Both handlers ignore clicks while hidden, so a callback cannot fire twice. The window
        // hides before the callback runs, so a callback that calls Show opens a follow-up dialog.
        if (!this.ShouldBeDrawnNextGUIFrame)
            return;
        this.ShouldBeDrawnNextGUIFrame = false;
        if ( ConfirmClickedDelegate != null )
            ConfirmClickedDelegate();
    }

    public void HandleCancelClick()
    {
        if (!this.ShouldBeDrawnNextGUIFrame)
            return;
        this.ShouldBeDrawnNextGUIFrame = false;
        if ( CancelClickedDelegate != null )
            CancelClickedDelegate();
    }

    private WindowKeyNavigationMap GetKeyboardNavigationMap()
    {
        WindowKeyNavigationMap Result = WindowKeyNavigationMap.Create();
        // Confirm sits in row 0 and cancel in row 1 of one column, matching the vertical layout
        // from SubclassPreShow.
        Result.AddControl(btnConfirm, 0,0, 1,1, false);
        Result.AddControl(btnCancel, 0,1, 1,1, true);

        return Result;
    }

    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        switch (Bind)
        {
            case KeyBind.Menu_ConfirmOrAction2:
                AbstractZenmevelControl CurrentControl = KeyboardNavigationMap.GetCurrentControl();
                // With no focused control the confirm action runs. The bind counts as handled
                // either way.
                if (CurrentControl == null)
                    this.HandleConfirmClick();
                else
                {
                    if (CurrentControl == btnConfirm)
                        this.HandleConfirmClick();
                    else
                        this.HandleCancelClick();
                }
                return true;
            case KeyBind.Menu_Cancel:
                this.HandleCancelClick();
                return true;
        }

        // Only the two binds above are reported as handled.
        return false;
    }
}
