/// <summary>
/// A floating window to show dungeon information
/// </summary>
public class DungeonDescriptionWindow : AbstractZenmevelWindow {
    public static DungeonDescriptionWindow Instance = new DungeonDescriptionWindow();
    #region Labels and Display Controls
    private ZenmevelLabel label = null;
    #endregion
    #region Internals
    private readonly ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
    /// <summary>
    /// Remembers the entity whose text is currently in the label, so the text block is rebuilt and
    /// the fade-in restarted only when a different entity is shown.
    /// </summary>
    private DungeonMetadata lastItemShown = null;

    public DungeonMetadata ItemBeingShown = null;
    #endregion

    #region Initialization
    private DungeonDescriptionWindow() {
        IsPaletteStyleWindow = true;
        AllowsDragging = false;
        IsTooltipStyleWindow = true;
        this.OverrideBackgroundStyle = Game.defPanelTextWhite;
        this.DrawLayer = global::DrawLayer.GUI_TooltipWindows;
    }

    protected override void SubclassReinitializeForNewGame() {
        this.ItemBeingShown = null;
        this.lastItemShown = null;
    }

    protected override void SubclassInit() {
        this.label = this.AddLabel(200, 350, "", BitmapFontType.SommetBlackOutline, 13f, false);
        this.SetFromControls();
    }
    #endregion
    #region UI Display
    public override void PerformPreGUILogic() {
        bool wasOpenLastFrame = this.ShouldBeDrawnNextGUIFrame;
        // An open popup takes precedence: clearing the request here hides this tooltip for the
        // frame.
        if ( Popup.Instance.ShouldBeDrawnNextGUIFrame )
            this.ItemBeingShown = null;

        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer ) //don't process on the server, no GUI is shown there anyway
            this.ShouldBeDrawnNextGUIFrame = false;
        else
            this.ShouldBeDrawnNextGUIFrame = (this.ItemBeingShown != null);

        // On the frame the window closes, both fields are cleared, so reopening over the same
        // dungeon is treated as new and fades in with rebuilt text.
        if ( wasOpenLastFrame && !this.ShouldBeDrawnNextGUIFrame )
            this.SubclassReinitializeForNewGame();
    }

    protected override bool SubclassPreRender() {
        if ( this.ItemBeingShown == null )
            return false;

        //if we just switched to a new item, fade in
        if ( this.ItemBeingShown != this.lastItemShown ) {
            this.FadeInAmount = 0f;
            this.lastItemShown = this.ItemBeingShown;
            //and build out the text block
            this.buffer.Clear();
            this.ItemBeingShown.WriteStatisticsToBuffer(this.buffer);
            //explain how to switch to the dungeon map
            this.buffer.Add('\n').Add(string.Format(Language.Current.GetValue("MapSwitchToDungeonMapTooltipLine"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.OpenDungeonMap)));
            string text = this.buffer.ToString();
            // Wraps the finished text to 250 pixels in the label's own font and size, and the
            // label is then sized to fit the wrapped text.
            Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref text, 250f, this.label.FontType, this.label.CharacterSize);
            this.label.SetText(text);
            this.label.SetSizeToText();

        }
        this.SetFromControls();

        // Centres the window horizontally on the cursor and puts its bottom 20 pixels above it;
        // for example, cursor Y 50 and height 100 gives -70, so the window flips to 20 pixels
        // below the cursor (Y 70).
        float xSpot = ZenmevelMouseInput.Instance.ScreenPoint.X - (this.windowBoxBounds.width / 2f);
        float ySpot = ZenmevelMouseInput.Instance.ScreenPoint.Y - this.windowBoxBounds.height - 20f;
        if ( ySpot < 0 )
            ySpot = ZenmevelMouseInput.Instance.ScreenPoint.Y + 20;

        if ( xSpot < 0 )
            xSpot = 0;
        // The right clamp runs after the left one, so a window wider than the screen minus 20 ends
        // up aligned to the right margin even if its left edge goes off screen.
        if ( (xSpot + this.windowBoxBounds.width) > (Game.Instance.ActualWidth - 20) )
            xSpot = (Game.Instance.ActualWidth - 20) - this.windowBoxBounds.width;

        this.SetPosition(xSpot, ySpot);
        this.lastItemShown = this.ItemBeingShown;
        // Consumes the request, which is what makes the one-frame contract above hold.
        this.ItemBeingShown = null;
        return true;
    }
    #endregion
}
