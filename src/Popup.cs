/*
 * Single modal message popup with an OK button and an optional opt-out toggle tied to a saved
 * settings flag. Show does nothing if that flag is already set. Otherwise it closes any current
 * popup and stores the caption, content and an optional OK callback. If the window is already
 * initialised, it lays the popup out at once. The OK button, confirm key and cancel key all run
 * HandleOKClick.
 */
using UnityEngine;

public class Popup : AbstractZenmevelWindow
{
    private ZenmevelLabel label;
    private ZenmevelButton btnOK;
    private ZenmevelToggle optOutToggle;

    private string content = "";
    public bool ShouldApplyDoNotWorryConditions = false;
    private OptOutType OptOutType = OptOutType.None;
    private ZenmevelButtonClickDelegate OkClickedDelegate = null;
    /// <summary>
    /// Incremented on every Show; HandleOKClick compares it to learn whether its callback opened a
    /// new popup.
    /// </summary>
    private int showCount = 0;

    public static Popup Instance = new Popup();
    private Popup()
    {
        this.IsPopupAndShouldPreventOtherInput = true;
        this.IsPaletteStyleWindow = true;
        this.IsInterruptWindow = true;
        this.ShouldDrawUnderlyingBox = true;
        this.AllowsKeyboardNavigation = true;

        this.DrawLayer = DrawLayer.GUI_MainPopupOnly;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        this.ToolbarText = "";
        this.content = "";
        this.ShouldBeDrawnNextGUIFrame = false;
        this.ShouldApplyDoNotWorryConditions = false;
        this.OptOutType = OptOutType.None;
    }
    protected override void SubclassInit()
    {
        this.label = AddLabel(20, 20, content);
        label.childBounds.y = 40f;

        this.btnOK = AddButton(100, 26, Language.Current.GetValue("OK"), HandleOKClick);
        this.optOutToggle = AddToggle(200, 20, Language.Current.GetValue("OptOutToggle"), OptOutToggleChangedOldBuggyLambda);

        this.SetFromControls();
        this.CenterWindow();
        // Only the OK button takes part in keyboard navigation.
        this.KeyboardNavigationMap = this.GetKeyboardNavigationMap();
    }
    protected override void SubclassPreShow()
    {
        string text = this.content;
        // The content is measured at a 500-wide wrap, text is passed by ref so it may be
        // rewritten, and the label takes the measured size.
        ZenmevelSize size = Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref text, 500f, BitmapFontType.SommetBlackOutline, 13f);
        this.label.childBounds.x = 20f;
        this.label.childBounds.y = 20f;
        this.label.childBounds.width = size.Width;
        this.label.childBounds.height = size.Height;
        this.label.SetText(text, BitmapFontType.SommetBlackOutline, 13f);

        // Controls stack vertically: the label, the OK button 10 below it, then the toggle 2 below
        // the button when visible.
        this.btnOK.childBounds.y = this.label.childBounds.yMax + 10f;
        this.btnOK.childBounds.x = this.label.childBounds.x;

        optOutToggle.IsEnabled = optOutToggle.IsVisible = (this.OptOutType != OptOutType.None);
        if (optOutToggle.IsVisible)
        {
            optOutToggle.childBounds.x = this.label.childBounds.x;
            optOutToggle.childBounds.y = btnOK.childBounds.yMax + 2f;
        }

        // The button is centred only after SetFromControls computes Bounds: a 300-wide window with
        // the 100-wide button puts it at x 100.
        this.SetFromControls(20, 20, true);
        this.btnOK.childBounds.x = (Bounds.width - this.btnOK.childBounds.width) / 2f;
    }

    protected override bool SubclassPreRender()
    {
        // Recentred every frame so size changes stay centred on screen.
        this.CenterWindow();
        return base.SubclassPreRender();
    }
    public void Show(string Caption, string Content, bool ApplyDoNotWorryConditions, OptOutType OptOutType)
    {
        this.Show(Caption, Content, ApplyDoNotWorryConditions, OptOutType, null);
    }
    public void Show(string Caption, string Content, bool ApplyDoNotWorryConditions, OptOutType OptOutType, ZenmevelButtonClickDelegate OkClickedDelegate)
    {
        // An opted-out message returns before Close, so a popup already open stays up.
        if (OptOutType != OptOutType.None && Game.Instance.GameSettings.OptOutStatuses[(int)OptOutType])
            return;
        // Close resets the caption, content, opt-out type and visibility; the lines below set them
        // again.
        this.Close();

        // The toggle is null until SubclassInit has run.
        if (this.optOutToggle != null)
            this.optOutToggle.SetIsOn(false);
        this.ToolbarText = Caption;
        content = Content;
        this.OkClickedDelegate = OkClickedDelegate;
        this.showCount++;

        this.ShouldBeDrawnNextGUIFrame = true;
        this.ShouldApplyDoNotWorryConditions = ApplyDoNotWorryConditions;
        this.OptOutType = OptOutType;
        // Before initialisation the controls do not exist, so the layout and toggle state are not
        // applied here.
        if (this.HasInitialized)
        {
            this.SubclassPreShow();
            if(this.OptOutType == OptOutType.None)
                this.optOutToggle.SetIsOn(false);
            else this.optOutToggle.SetIsOn(Game.Instance.GameSettings.OptOutStatuses[(int)this.OptOutType]);
        }
    }
    public void Close()
    {
        this.ReinitializeForNewGame();
    }

    public void HandleOKClick()
    {
        int shownBefore = this.showCount;
        if(this.OkClickedDelegate != null)
            OkClickedDelegate();
        // Closing after the delegate runs lets the delegate still read this popup's state; a
        // delegate that calls Show again keeps its new popup open.
        if (this.showCount == shownBefore)
            Instance.Close();
    }
    private WindowKeyNavigationMap GetKeyboardNavigationMap()
    {
        WindowKeyNavigationMap Map = WindowKeyNavigationMap.Create();
        Map.AddControl(this.btnOK, 0, 0, 1, 1, true);

        return Map;
    }
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        switch (Bind)
        {
            // Confirm and cancel both just acknowledge the message.
            case KeyBind.Menu_ConfirmOrAction2:
            case KeyBind.Menu_Cancel:
                this.HandleOKClick();
                return true;


            default:
                return false;
        }
    }
    /// <summary>
    /// Writes and saves the opt-out flag only when it actually changes; with no opt-out type it
    /// returns false without touching settings.
    /// </summary>
    private bool OptOutToggleChangedOldBuggyLambda(bool NewValue)
    {
        if (this.OptOutType == OptOutType.None)
            return false;

        if (Game.Instance.GameSettings.OptOutStatuses[(int)this.OptOutType] != NewValue)
        {
            Game.Instance.GameSettings.OptOutStatuses[(int)this.OptOutType] = NewValue;
            Game.Instance.GameSettings.SaveToDisk();
        }

        return true;
    }
}
