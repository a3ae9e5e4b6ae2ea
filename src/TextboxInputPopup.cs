/*
 * Reusable single-instance popup that shows a wrapped message, a text box and Cancel/OK buttons,
 * and passes the entered text to a delegate supplied by the caller. Show stores the message,
 * starting text and delegates and makes the window visible. SubclassPreShow then lays out the
 * controls around the measured height of the wrapped message. OK closes the popup only when the
 * submit delegate returns true or none was given, and Cancel runs its delegate and always closes.
 */
using System;
using UnityEngine;

public class TextboxInputPopup : AbstractZenmevelWindow
{
    public static TextboxInputPopup Instance = new TextboxInputPopup();

    private ZenmevelLabel label;
    private ZenmevelTextbox txtInput;
    private ZenmevelButton btnConfirm;
    private ZenmevelButton btnCancel;

    public string Content = "";

    /// <summary>
    /// Set by Show and cleared on a new game; its boolean result decides whether OK closes the
    /// popup.
    /// </summary>
    private ZenmevelProcessStringInputDelegate InputSubmittedDelegate = null;
    private ZenmevelButtonClickDelegate CancelClickedDelegate = null;

    private TextboxInputPopup() : base()
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.DrawLayer = DrawLayer.GUI_LesserPopups;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        this.Content = "";
        this.InputSubmittedDelegate = null;
        this.CancelClickedDelegate = null;
    }

    protected override void SubclassInit()
    {
        // Placeholder size; SubclassPreShow resizes the label to the measured text.
        this.label = this.AddLabel(20, 20, this.Content);

        this.CanBeAutoClosed = false;
        this.txtInput = this.AddTextbox(300, 26, "");
        txtInput.ShouldAlwaysBecomeActiveTextboxWhenVisible = true;

        this.BeginRow();
        this.btnCancel = this.AddButton(200, 26, Language.Current.GetValue("Cancel"), this.TextboxInputPopup_Cancel);
        this.btnConfirm = this.AddButton(200, 26, Language.Current.GetValue("OK"), this.TextboxInputPopup_OK);
        this.EndRow();

        this.SetFromControls();

        this.CenterWindow();
    }

    public void TextboxInputPopup_Cancel()
    {
        if (this.CancelClickedDelegate != null)
            this.CancelClickedDelegate();

        this.ShouldBeDrawnNextGUIFrame = false;
    }

    public void TextboxInputPopup_OK()
    {
        if (this.InputSubmittedDelegate != null)
        {
            // A false result keeps the popup open with the current text, so the player can edit it
            // and submit again.
            if (this.InputSubmittedDelegate(this.txtInput.GetText()))
                this.ShouldBeDrawnNextGUIFrame = false;
        }
        else
            this.ShouldBeDrawnNextGUIFrame = false;
    }

    protected override void SubclassPreShow()
    {
        String text = this.Content;
        // Word-wraps Content to 450 px in place and returns the wrapped size, which sets the label
        // bounds.
        ZenmevelSize size = Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref text, 450, BitmapFontType.SommetLight, 14f);

        this.label.childBounds.width = (float)size.Width;
        this.label.childBounds.height = (float)size.Height;
        this.label.SetText(text, BitmapFontType.SommetLight, 14f);

        // Stacks the textbox and then the buttons 10 px apart below the label, before
        // SetFromControls sizes the window from them.
        this.txtInput.childBounds.y = this.label.childBounds.yMax + 10f;
        this.txtInput.childBounds.x = this.label.childBounds.x;

        this.btnCancel.childBounds.y = this.txtInput.childBounds.yMax + 10;
        this.btnConfirm.childBounds.y = this.txtInput.childBounds.yMax + 10;

        this.SetFromControls();

        // Centring happens after SetFromControls so Bounds.width reflects the final window size.
        this.txtInput.childBounds.x = (Bounds.width - this.txtInput.childBounds.width) / 2;

        // Centres the two buttons as a pair with a 10 px gap; e.g. width 500 with 200-wide buttons
        // gives Cancel x = 45 and OK x = 255.
        this.btnCancel.childBounds.x = (Bounds.width - this.btnConfirm.childBounds.width - this.btnCancel.childBounds.width - 10) / 2;
        this.btnConfirm.childBounds.x = this.btnCancel.childBounds.xMax + 10;
    }

    protected override Boolean SubclassPreRender()
    {
        this.CenterWindow();

        return base.SubclassPreRender();
    }

    public void Show(String Content, string StartingText, ZenmevelProcessStringInputDelegate InputSubmittedDelegate,  ZenmevelButtonClickDelegate CancelDelegate)
    {
        // A call while the popup is already showing is ignored, so the first caller's text and
        // delegates stay in place.
        if (this.ShouldBeDrawnNextGUIFrame)
            return;

        // Runs PreShow when the window has not been initialised yet, before txtInput is used
        // below.
        if (!this.HasInitialized)
            PreShow();
        this.ShouldBeDrawnNextGUIFrame = true;
        this.Content = Content;
        this.txtInput.SetText(StartingText);
        this.txtInput.SetFocus();
        this.InputSubmittedDelegate = InputSubmittedDelegate;
        this.CancelClickedDelegate = CancelDelegate;
        this.txtInput.SetFocus();
        this.SetFocus();
    }
}
