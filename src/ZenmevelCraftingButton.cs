/*
 * Implements a clickable crafting-list button that draws a nine-part background, an optional icon,
 * a main caption and an optional error line, and turns clicks or keyboard confirms into a queued
 * delegate call. RenderNonGUI registers the control for input in its draw layer and stores the
 * screen rectangle that OnInput later hit-tests against. IsMouseDown acts as a latch: an accepted
 * click sets it, which stops repeated mouse-down events from counting until a mouse-up or
 * OnPreShow clears it.
 */
using System;
using UnityEngine;

public class ZenmevelCraftingButton : AbstractZenmevelControl
{
    #region Private Fields
    /// <summary>
    /// Screen rectangle saved by the latest RenderNonGUI call; OnInput uses it for hit-testing and
    /// mouseover.
    /// </summary>
    private Rect lastAdjustedScreenBounds;
    #endregion
    #region Public Members
    public String MainText = "";
    public String ErrorText = "";
    public Color ErrorColor = ColorMath.LightRed;
    public IGameImage Image = null;
    public Sprite9PartMeshDefinition Style = Game.defButton;
    public bool IsMouseDown = false;
    public BitmapFontType MainTextFont = BitmapFontType.SommetBlackOutline;
    public float MainTextCharacterSize = 14.5f;
    public int MainTextXOffset = 0;
    private ZenmevelButtonClickDelegate clickDelegate = null;
	/// <summary>
	/// When true, the mouse is never checked, so only a keyboard confirm aimed at this control can
	/// click it.
	/// </summary>
	public bool OmitActualButtonAndMouseSupport = false;
    #endregion
    #region Constructors
    public ZenmevelCraftingButton() { }
    #endregion
    #region Public Methods
    public void SetClickDelegate(ZenmevelButtonClickDelegate NewClickDelegate) { clickDelegate = NewClickDelegate; }
    #endregion
    #region Functions from ZenmevelGUIControl
    public override void OnPreShow()
    {
        IsMouseDown = false;
    }

    public override void OnInput(Vector3 MousePositionFromTopLeft)
    {
        bool clicked = false;
        if (!OmitActualButtonAndMouseSupport)
        {
            // A mouse-down counts only inside the stored bounds and only while no press is already
            // latched.
            if (ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown && !this.IsMouseDown)
                clicked = this.lastAdjustedScreenBounds.Contains(MousePositionFromTopLeft);
        }
        clicked = this.CanReceiveMouseInput ? clicked : false;
        // A keyboard confirm aimed at this control counts even when mouse input is blocked. The
        // manager's field is cleared so the confirm fires once, and IsEnabled still gates it on
        // the next line.
        if (ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress == this)
        {
            clicked = true;
            ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = null;
        }
        clicked = this.IsEnabled ? clicked : false;
        if (clicked)
        {
            this.IsMouseDown = true;
            // With a delegate, the click sound plays and the manager queues the call instead of
            // running it here. Without one, a buzz plays, but the press still latches IsMouseDown.
            if (this.clickDelegate != null)
            {
                Game.Instance.PlaySound("ButtonClick", SoundType.Interface);
                ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled(this.clickDelegate);
            }
            else
                Game.Instance.PlaySound("Buzz", SoundType.Interface);
        }
        else if (ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseUp)
            this.IsMouseDown = false;
        // Mouseover reacts only when a click would actually reach a delegate.
        this.TryMouseoverEvent(this.lastAdjustedScreenBounds, MousePositionFromTopLeft, this.CanReceiveMouseInput && IsEnabled && this.clickDelegate != null);
    }
    #endregion
    #region Rendering
    #region Overrides from AbstractZenmevelControl
    public override void RenderNonGUI(UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        DelayedRenderer.RegisterControlForInputInLayer(DrawLayer, this);
        Rect bounds = GetBounds(ParentBounds);
		this.lastAdjustedScreenBounds = bounds;
        if (Style != null)
            R.Draw9PartSprite(Style, Mathf.RoundToInt(bounds.x), Mathf.RoundToInt(bounds.y), Mathf.RoundToInt(bounds.width), Mathf.RoundToInt(bounds.height), true, DrawIn.ScreenUnits, DrawColor, DrawLayer);
        if (Image != null)
        {
            // Uses the image's width as its height to centre it vertically. For example, a child
            // height of 80 and a width of 64 give ystart 8.
            float ystart = this.childBounds.height / 2 - Image.SpriteWidth / 2;
            Game.Instance.renderer.DrawImage(Image, Mathf.RoundToInt(bounds.x + 10), Mathf.RoundToInt(bounds.y + ystart), DrawFrom.UpperLeftScreen, DrawLayer);
        }
        if (MainText != "")
        {
            // Text starts 72 units in, past the icon, and wraps at the width minus 82. For
            // example, a width of 300 wraps at 218.
            Game.Instance.renderer.DrawSpriteText(MainText, (int)Mathf.Round(bounds.x + 72) + MainTextXOffset, (int)Mathf.Round(bounds.y + 20),
                              Mathf.RoundToInt(bounds.width - 82), 100000, this.MainTextCharacterSize, ColorMath.MenuTextColor, MainTextFont, DrawIn.ScreenUnits, DrawLayer);
            // The error line is drawn only with a main caption, 26 units lower, at size 11.
            if (ErrorText != "")
            {
                Game.Instance.renderer.DrawSpriteText(ErrorText, (int)Mathf.Round(bounds.x + 72) + MainTextXOffset, (int)Mathf.Round(bounds.y + 46),
                                  Mathf.RoundToInt(bounds.width - 82), 100000, 11, ErrorColor, BitmapFontType.SommetBlackOutline, DrawIn.ScreenUnits, DrawLayer);
            }
        }
    }
    /// <summary>
    /// All drawing happens in RenderNonGUI, so the Unity GUI pass has nothing to do here.
    /// </summary>
    public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
    }
    #endregion
    #endregion
}
