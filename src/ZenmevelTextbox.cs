/*
 * Provides a single-line text input that draws a static skin while inactive and swaps to a real
 * Unity GUI TextField or PasswordField while it is the manager's one active textbox. OnInput
 * decides activation from mouse clicks, and RenderNonGUI draws the inactive look and stores the
 * bounds that both hit-testing and the live field use. Render runs in the GUI pass, filters each
 * edit by ValidationType and MaxTextLength, and reports accepted changes through OnChangeDelegate.
 * An expanded dropdown blocks activation and strips active status from the box. Every instance
 * shares one GUI control name, which works because only the active box draws a real field.
 */
using System;
using UnityEngine;

public class ZenmevelTextbox : AbstractZenmevelControl
{
    #region Private Fields
    private Rect lastAdjustedScreenBounds;
    /// <summary>
    /// Holds the accepted text. Render replaces it only with input that passes validation, so a
    /// rejected keystroke disappears on the next GUI pass.
    /// </summary>
    private String content = "";
    #endregion
    #region Public Members
    /// <summary>
    /// Zero or less means no limit. Otherwise accepted text must be shorter than this value, so 10
    /// allows at most 9 characters. INTEGER validation ignores this limit.
    /// </summary>
    public int MaxTextLength = 0;
    public bool IsPasswordField = false;

    private ZenmevelTextboxValidationType validationType = ZenmevelTextboxValidationType.NONE;
    private ZenmevelIntegerForTextboxDelegate minimumValueDelegate = null;
    private ZenmevelIntegerForTextboxDelegate maximumValueDelegate = null;

    public OnChangeDelegate OnChangeDelegate = null;

    private bool ShouldSetFocusOnNextRender = false;
    /// <summary>
    /// Counts down the GUI passes that still force the cursor to the end. It is re-armed to 20 on
    /// activation and whenever focus has to be pulled back.
    /// </summary>
    private int SetCursorToEndOfControlOnNextNumberOfRenders = 0;
    /// <summary>
    /// When true, clicking elsewhere does not deactivate the box, and Render reclaims activation
    /// whenever the box is not active.
    /// </summary>
    public bool ShouldAlwaysBecomeActiveTextboxWhenVisible = false;
    #endregion
    #region Constructors
    public ZenmevelTextbox() {}
    #endregion
    #region Public Methods
    public void SetText(String NewText) { content = NewText; }
    /// <summary>
    /// Under INTEGER, text that does not parse is returned as "0", including a blank or a lone "-".
    /// Parsed text is re-formatted, and NONE and SERIALIZATION_SAFE_TEXT return the content
    /// unchanged.
    /// </summary>
    public String GetText() {
        if (this.ValidationType == ZenmevelTextboxValidationType.INTEGER)
        {
            int val;
            if (int.TryParse(this.content, out val))
                return val + "";
            else
                return "0";
        }
        else if (this.ValidationType == ZenmevelTextboxValidationType.SERIALIZATION_SAFE_TEXT)
            return this.content;

        return content;
    }
    #endregion
    #region Public Properties
    public ZenmevelTextboxValidationType ValidationType
    {
        get { return this.validationType; }
        set { this.validationType = value; }
    }
    public ZenmevelIntegerForTextboxDelegate MinimumValueDelegate
    {
        get { return this.minimumValueDelegate; }
        set { this.minimumValueDelegate = value; }
    }
    public ZenmevelIntegerForTextboxDelegate MaximumValueDelegate
    {
        get { return this.maximumValueDelegate; }
        set { this.maximumValueDelegate = value; }
    }
    #endregion

    public void SetFocus()
    {
        ShouldSetFocusOnNextRender = true;
    }

    #region Functions from ZenmevelGUIControl
    public override void OnPreShow() { }
    public override void OnInput(Vector3 MousePositionFromTopLeft)
    {
        // While a dropdown is open, no click or mouseover is processed and the box gives up active
        // status.
        if (ZenmevelGUIManager.Instance.ExpandedDropdown != null)
        {
            if (ZenmevelGUIManager.Instance.ActiveTextbox == this)
                ZenmevelGUIManager.Instance.ActiveTextbox = null;
        }
        else
        {
            if (this.lastAdjustedScreenBounds.Contains(MousePositionFromTopLeft)) 
            {
                if (ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown
                    && ZenmevelGUIManager.Instance.ActiveTextbox != this)
                    this.SetAsActiveTextbox();
            }
            else
            {
                // A click outside the box deactivates it, but only if this box is the active one
                // and is not always-active.
                if (ShouldAlwaysBecomeActiveTextboxWhenVisible == false)
                {
                    if (ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown
                        && ZenmevelGUIManager.Instance.ActiveTextbox == this) //Mouse is clicking somewhere else and this textbox should not be automatically active
                        ZenmevelGUIManager.Instance.ActiveTextbox = null;
                }
            }
            this.TryMouseoverEvent(this.lastAdjustedScreenBounds, MousePositionFromTopLeft, false);
        }
    }
    #endregion
    public void SetAsActiveTextbox()
    {
        // These early returns keep repeat calls from re-arming the cursor countdown and stop the
        // box from taking focus while a dropdown is open.
        if (ZenmevelGUIManager.Instance.ActiveTextbox == this)
            return; //Already is the case
        if (ZenmevelGUIManager.Instance.ExpandedDropdown != null)
            return; //This is happening while a dropdown is open, and it should not be allowed to pull focus in this case
        //Otherwise...
        ZenmevelGUIManager.Instance.ActiveTextbox = this;
        this.ShouldSetFocusOnNextRender = true;
        this.SetCursorToEndOfControlOnNextNumberOfRenders = 20;
    }

    #region Overrides from AbstractZenmevelControl
    public override void RenderNonGUI(UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        DelayedRenderer.RegisterControlForInputInLayer(DrawLayer, this);
        Rect bounds = GetBounds(ParentBounds);
		this.lastAdjustedScreenBounds = bounds;
        // The active box draws nothing here because Render places the GUI field over these bounds.
        // The skin is inset and shrunk: a 200x40 box gets a 184x24 skin at +7,+8.
        if (ZenmevelGUIManager.Instance.ActiveTextbox != this)
        {
            R.Draw9PartSprite(Game.defTextbox, Mathf.RoundToInt(bounds.x + 7), Mathf.RoundToInt(bounds.y + 8), Mathf.RoundToInt(bounds.width - 16), Mathf.RoundToInt(bounds.height - 16), true, DrawIn.ScreenUnits, DrawColor, DrawLayer);
            Game.Instance.renderer.DrawSpriteText(content, (int)Mathf.Round(bounds.x + 6), (int)Mathf.Round(bounds.y + 4),
                          14, ColorMath.MenuTextColor * DrawColor, BitmapFontType.SommetLight, DrawIn.ScreenUnits, DrawLayer);
        }
    }
    public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        if (ZenmevelGUIManager.Instance.ActiveTextbox == this)
        {
            // Uses the shared name so the focus check below can find this field.
            GUI.SetNextControlName(CurrentActiveTextboxName);
            String OriginalContent = this.content;
            String curVal = "";
            if (this.IsPasswordField)
                curVal = GUI.PasswordField(this.lastAdjustedScreenBounds, this.content, '*');
            else
            {
                curVal = GUI.TextField(this.lastAdjustedScreenBounds, this.content);
            }
            if (ShouldSetFocusOnNextRender)
            {
            }
            String curControl = GUI.GetNameOfFocusedControl();
            // If Unity focus has moved elsewhere, focus is forced back and the cursor countdown
            // restarts.
            if (curControl != CurrentActiveTextboxName)
            {
                GUI.FocusControl(CurrentActiveTextboxName);
                this.SetCursorToEndOfControlOnNextNumberOfRenders = 20;
            }
            ShouldSetFocusOnNextRender = false;
            if (this.SetCursorToEndOfControlOnNextNumberOfRenders > 0)
            {
                // The TextEditor state of the keyboard-focused control holds the cursor, which is
                // moved to the end on each counted pass.
                TextEditor editor = GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl) as TextEditor;
                if (editor != null)
                {
					editor.MoveTextEnd();
                }
                this.SetCursorToEndOfControlOnNextNumberOfRenders--;
            }

            // While the box is disabled, typed text is never stored, so the field reverts to
            // content on the next pass.
            if (this.IsEnabled)
            {
                switch (this.ValidationType)
                {
                    case ZenmevelTextboxValidationType.NONE:
                        if (this.MaxTextLength <= 0 || curVal.Length < this.MaxTextLength)
                            this.content = curVal;
                        break;
                    case ZenmevelTextboxValidationType.INTEGER:
                        // A blank or a lone "-" is stored as is. It then fails TryParse below,
                        // which leaves that stored value in place.
                        if (curVal == "") //Blank is not really an int, but is okay
                            this.content = "";
                        else if (curVal == "-") //Also okay, then presumably you'll get more characters next
                            this.content = "-";
                        int intNew;
                        // A parsed value is stored normalised, so "007" becomes "7". Values
                        // outside the delegate bounds, or too large for int, leave the previous
                        // content.
                        if (int.TryParse(curVal, out intNew))
                        {
                            if (this.MinimumValueDelegate != null && intNew < this.MinimumValueDelegate(this))
                                break; //Not the new value then
                            if (this.MaximumValueDelegate != null && intNew > this.MaximumValueDelegate(this))
                                break; //Also not this
                            this.content = intNew.ToString();
                        }
                        break;
                    case ZenmevelTextboxValidationType.SERIALIZATION_SAFE_TEXT:
                        // Input is rejected outright if any character is not a letter, digit,
                        // space, hyphen or underscore. For example, "a.b" keeps the old content.
                        // Unicode letters pass char.IsLetterOrDigit.
                        if (this.MaxTextLength <= 0 || curVal.Length < this.MaxTextLength)
                        {
                            char cchar;
                            bool wasBad = false;
                            for (int i = 0; i < curVal.Length; i++)
                            {
                                cchar = curVal[i];
                                if (!char.IsLetterOrDigit(cchar))
                                {
                                    switch (cchar)
                                    {
                                        case ' ':
                                        case '-':
                                        case '_':
                                            break; //Not bad, actually
                                        default:
                                            wasBad = true;
                                            break;
                                    }
                                }
                                if (wasBad)
                                    break;
                            }
                            if (!wasBad)
                                this.content = curVal;
                        }
                        break;
                }
            }

            // The callback gets the old and new text, and only when the stored content actually
            // changed this pass.
            if (OriginalContent != this.content && this.OnChangeDelegate != null)
            {
                this.OnChangeDelegate(OriginalContent, this.content);
            }
        }
        else
        {
            // An always-active box claims activation from the GUI pass, unless a dropdown is open.
            if (this.ShouldAlwaysBecomeActiveTextboxWhenVisible) this.SetAsActiveTextbox();
        }
    }
    #endregion
    /// <summary>
    /// Is the single control name shared by every textbox instance.
    /// </summary>
    private static String CurrentActiveTextboxName = "onlytextbox";
}
