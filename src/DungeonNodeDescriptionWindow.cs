/// <summary>
/// A singleton tooltip window that shows one DungeonNode's statistics beside the mouse cursor.
/// Callers set ItemBeingShown each frame. PerformPreGUILogic turns that field into visibility.
/// SubclassPreRender rebuilds the wrapped text only when the node changes, places the window, and
/// then clears the field, so the tooltip disappears unless it is set again next frame.
/// </summary>
public class DungeonNodeDescriptionWindow : AbstractZenmevelWindow
{
	public static DungeonNodeDescriptionWindow Instance = new DungeonNodeDescriptionWindow();
	private ZenmevelLabel label = null;
	private readonly ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
	private DungeonNode lastItemShown = null;
	public DungeonNode ItemBeingShown = null;

	private DungeonNodeDescriptionWindow()
	{
		this.IsPaletteStyleWindow = true;
		this.AllowsDragging = false;
		this.IsTooltipStyleWindow = true;
		this.OverrideBackgroundStyle = Game.defPanelTextWhite;
		this.DrawLayer = global::DrawLayer.GUI_TooltipWindows;
	}

	protected override void SubclassReinitializeForNewGame()
	{
		this.ItemBeingShown = null;
		this.lastItemShown = null;
	}

	protected override void SubclassInit()
	{
		this.label = this.AddLabel(200, 350, "", BitmapFontType.SommetBlackOutline, 13f, false);
		this.SetFromControls();
	}

	public override void PerformPreGUILogic()
	{
		// Keep the visibility from before this update so a change from shown to hidden can be
		// detected below.
		bool shouldBeDrawnNextGUIFrame = this.ShouldBeDrawnNextGUIFrame;
		// An open popup suppresses this tooltip.
		if (Popup.Instance.ShouldBeDrawnNextGUIFrame)
			this.ItemBeingShown = null;
		if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
			this.ShouldBeDrawnNextGUIFrame = false;
		else
			this.ShouldBeDrawnNextGUIFrame = (this.ItemBeingShown != null);
		// On the shown-to-hidden change, lastItemShown is forgotten, so hovering the same node
		// again rebuilds the text and restarts the fade-in.
		if (shouldBeDrawnNextGUIFrame && !this.ShouldBeDrawnNextGUIFrame)
			this.SubclassReinitializeForNewGame();
	}

	protected override bool SubclassPreRender()
	{
		if (this.ItemBeingShown == null) return false;

		// Reference comparison: statistics are written and word-wrapped only when a different node
		// is hovered, not on every frame.
		if (this.ItemBeingShown != this.lastItemShown)
		{
			this.FadeInAmount = 0.0f;
			this.lastItemShown = this.ItemBeingShown;
			this.buffer.Clear();

			DungeonMap.Instance.WriteStatisticsToBuffer(this.ItemBeingShown, this.buffer);

			string text = this.buffer.ToString();
			// Wraps the text to a 250-pixel width for the label's font and size before the label
			// is sized to fit it.
			Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref text, 250f, this.label.FontType, this.label.CharacterSize);
			this.label.SetText(text);
			this.label.SetSizeToText();
		}

		// Called before windowBoxBounds is read for positioning below.
		this.SetFromControls();
		// Horizontally centred on the cursor and placed 20 px above it. Example: cursor Y 50 with
		// a window 100 high gives -70, so the window goes to Y 70, below the cursor.
		float x = ZenmevelMouseInput.Instance.ScreenPoint.X - this.windowBoxBounds.width / 2f;
		float num = ZenmevelMouseInput.Instance.ScreenPoint.Y - this.windowBoxBounds.height - 20f;
		if (num < 0f)
		{
			num = ZenmevelMouseInput.Instance.ScreenPoint.Y + 20;
		}
		if (x < 0f)
		{
			x = 0f;
		}
		// The right edge is kept 20 px inside the screen; this check runs after the left clamp, so
		// it wins when both apply.
		if (x + this.windowBoxBounds.width > Game.Instance.ActualWidth - 20)
		{
			x = Game.Instance.ActualWidth - 20 - this.windowBoxBounds.width;
		}
		this.SetPosition(x, num);
		// Cleared after each render, so the caller must set it again every frame to keep the
		// tooltip up.
		this.ItemBeingShown = null;
		return true;
	}
}
