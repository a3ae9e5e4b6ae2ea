/// <summary>
/// Builds and sizes a tooltip-style message panel that ignores the mouse and is anchored at the top
/// right of the screen. Each GUI frame, PerformPreGUILogic rebuilds the shared messageTextLines
/// list from scratch. Status lines come first: play-time limit, fatal errors, latency simulation,
/// paused chunk or world map, FPS, and mission and puzzle-room alerts. The manager's local messages
/// follow, filtered by the effective log scale, and the same method decides whether the window is
/// drawn at all. SubclassPreRender then caps the height by scale, widens the window to the widest
/// line or header, positions it and hands it the list. Status TextLine objects are created lazily
/// once and reused, with only their text updated.
/// </summary>
public class MessagesWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Single shared instance; the constructor is private, so all callers go through this field.
    /// </summary>
    public static MessagesWindow Instance = new MessagesWindow();
    private ZenmevelLabel header = null;
    private ZenmevelButtonTextlineSet buttonSet = null;
    /// <summary>
    /// Rebuilt by PerformPreGUILogic each frame and read by SubclassPreRender, so the pre-GUI pass
    /// has to run first in a frame for the rendered list to be current.
    /// </summary>
    private static readonly System.Collections.Generic.List<TextLine> messageTextLines = new System.Collections.Generic.List<TextLine>();
    /// <summary>
    /// These status lines are created the first time they are needed and then reused, so each frame
    /// adds the same object rather than allocating a new one.
    /// </summary>
    private static TextLine errorLine;
    private static TextLine latencySimLine;
    private static TextLine pausedChunkLine;
    private static TextLine pausedWorldMapLine;
    private static TextLine missionAlertLine;
    private static TextLine mysteryAlertLine;
    private static TextLine fpsDisplayLine;
    private static TextLine remainingTimeToPlayLine;

    /// <summary>
    /// Sets the window up as a non-draggable overlay that takes no mouse input, stays visible even
    /// when an interrupt window is open and is never auto-closed.
    /// </summary>
    private MessagesWindow()
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.IsTooltipStyleWindow = true;
        this.DoesNotImpactOtherWindows = true;
        this.CanReceiveMouseInput = false;
        this.ShowsEvenWhenHasInterruptWindow = true;
        this.CanBeAutoClosed = false;
        OverrideBackgroundStyle = Game.defPanelTextWhite;
        this.DrawLayer = global::DrawLayer.GUI_MessagesWindow;
    }

    /// <summary>
    /// Only the shared line list is emptied; the cached status TextLine objects carry over into the
    /// next game.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
	    messageTextLines.Clear();
    }

    protected override void SubclassInit()
    {
        // Header and list both start 300 wide; SubclassPreRender resets both widths every frame,
        // and the list's starting height of 115 matches the Normal-scale cap there.
        header = AddLabel(300, 12, "", BitmapFontType.SommetBlackOutline, 11f);
	    header.CenterHorizontally = true;
        header.InnerColor = ColorMath.White;
	    buttonSet = AddButtonTextlineSet(300, 115, null, null);
	    buttonSet.CenterTextHorizontally = false; //so the numbers line up
	    SetFromControls();
    }

    /// <summary>
    /// Guarded because buttonSet only exists after SubclassInit; before that this call does
    /// nothing.
    /// </summary>
    public void ResetScrollPosition()
    {
	    if (buttonSet != null)
		    buttonSet.ResetScrollPosition();
    }

    /// <summary>
    /// An open chat popup forces Full so expired messages are listed too; otherwise the manager's
    /// chosen scale applies. It is evaluated on every access, so the pre-GUI pass and the render
    /// step read it separately.
    /// </summary>
    public MessageLogScale EffectiveMessageLogScale
    {
        get
        {
            if (ChatPopup.Instance.ShouldBeDrawnNextGUIFrame)
                return MessageLogScale.Full;
            else
                return ZenmevelGUIManager.Instance.CurrentMessageLogScale;
        }
    }

    /// <summary>
    /// The order of the Add calls below is the top-to-bottom order of lines on screen.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        // Before init finishes, nothing is changed, so last frame's list and draw flag stay as
        // they were.
        if (!Game.Instance.HasFinishedInit)
            return;

        messageTextLines.Clear();

        if (Game.Instance.ProcessMode == ProcessMode.SinglePlayer
            && Game.Instance.RunStatus == RunStatus.Running
            && Game.Instance.GameSettings.NumberOfMinutesToAllowPlay > 0)
        {
            // Remaining time is start time plus the allowed minutes minus now, rounded to whole
            // seconds and clamped at zero; e.g. 30 minutes allowed and started 29m15s ago gives 45
            // seconds.
            int remainingSeconds = UnityEngine.Mathf.RoundToInt((float)(World.Instance.StartedPlayingAt.AddMinutes(Game.Instance.GameSettings.NumberOfMinutesToAllowPlay) - System.DateTime.Now).TotalSeconds);
            if (remainingSeconds < 0)
                remainingSeconds = 0;

            if (remainingTimeToPlayLine == null)
                remainingTimeToPlayLine = new TextLine("", BitmapFontType.SommetLight, 14, ColorMath.White);

            remainingTimeToPlayLine.SetDrawnText(string.Format(Language.Current.GetValue("RemainingTimeToPlay"), Configuration.ToMinutesString(remainingSeconds)));

            messageTextLines.Add(remainingTimeToPlayLine);
        }

        // Returning here leaves only the play-time line in the list and skips the visibility
        // decision at the end, so ShouldBeDrawnNextGUIFrame keeps its value from the previous
        // frame.
        if (ChangeUsernamePopup.Instance.ShouldBeDrawnNextGUIFrame)
            return; //don't draw these other things. too distracting.

        bool localChunkHasBeenPaused = false;
        bool worldMapHasBeenPaused = false;
        Mission missionHere = null;
        Chunk puzzleChunk = null;

        // The local player's controlled entity is only inspected once past the game-start phase
        // and when not running as a multiplayer server.
        if (Game.Instance.RunStatus != RunStatus.GameStart
            && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer)
        {
            // A null current chunk leaves the pause flag, the mission and the puzzle chunk at
            // their defaults.
            if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null)
            {
                if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.IsChunkSimulationPaused)
                    localChunkHasBeenPaused = true;

                missionHere = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.GetContainingMissionOrNull();

                if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.Metadata != null
                    && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.Metadata.DungeonNode != null)
                {
                    // Only the three mystery puzzle room node types record the chunk; any other
                    // node type leaves puzzleChunk null.
                    switch (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.Metadata.DungeonNode.NodeType)
                    {
                        case DungeonNodeType.InteriorMysteryPuzzleRoomIncomplete:
                        case DungeonNodeType.InteriorMysteryPuzzleRoomComplete:
                        case DungeonNodeType.InteriorMysteryPuzzleRoomEmpty:
                            puzzleChunk = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk;
                            break;
                    }
                }
            }

            // The world-map pause is only reported when the chunk pause is not, so at most one of
            // the two pause lines appears.
            if (!localChunkHasBeenPaused
                && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData != null
                && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly
                && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsWorlMapLocallyPausedNonSim)
                worldMapHasBeenPaused = true;
        }

        if (Game.Instance.HasLoggedUnhandledException)
        {
	        if (errorLine == null)
                errorLine = new TextLine(Language.Current.GetValue("HasHadFatalError"), BitmapFontType.SommetLight, 14, ColorMath.LightRed);
	        messageTextLines.Add(errorLine);
        }
        if (Game.Instance.HasLoggedServerUnhandledException)
        {
            if (errorLine == null)
                errorLine = new TextLine(Language.Current.GetValue("ServerHasHadAFatalError"), BitmapFontType.SommetLight, 14, ColorMath.LightRed);
            messageTextLines.Add(errorLine);
        }
        // Shown whenever latency simulation is configured; unlike the other status lines, its text
        // is a fixed string rather than a language lookup.
        if (Configuration.SimulateLatancy)
        {
	        if (latencySimLine == null)
		        latencySimLine = new TextLine("Network latency simulation is on!  If you're seeing this in a release build, the developers really messed up.", BitmapFontType.SommetLight, 14, ColorMath.LightRed);
	        messageTextLines.Add(latencySimLine);
        }
        if (localChunkHasBeenPaused)
        {
	        if (pausedChunkLine == null)
		        pausedChunkLine = new TextLine(Language.Current.GetValue("LocalChunkPaused"), BitmapFontType.SommetLight, 14, ColorMath.Yellow);
	        messageTextLines.Add(pausedChunkLine);
        }
        if (worldMapHasBeenPaused)
        {
	        if (pausedWorldMapLine == null)
		        pausedWorldMapLine = new TextLine(Language.Current.GetValue("WorldMapPaused"), BitmapFontType.SommetLight, 14, ColorMath.Yellow);
	        messageTextLines.Add(pausedWorldMapLine);
        }
        if (Game.Instance.GameSettings != null
            && Game.Instance.GameSettings.ShowFPSInChatLog)
        {
            if (fpsDisplayLine == null)
                fpsDisplayLine = new TextLine("", BitmapFontType.SommetLight, 14, ColorMath.White);

            // Rebuilt each frame from the average frame rate to one decimal, the indirect total
            // (renderers plus text plus extra draw calls), the direct renderer-plus-text count and
            // the direct material set count.
            fpsDisplayLine.SetDrawnText(string.Format(Language.FPS, Game.AverageFramesPerSecond.ToString("0.0"), DelayedRenderer.LastIndirect_RendererCount + DelayedRenderer.LastIndirect_TextCount + DelayedRenderer.LastExtraDrawCallCount, DelayedRenderer.LastDirect_RendererCount + DelayedRenderer.LastDirect_TextCount, DelayedRenderer.LastDirect_MaterialSetCount));

            messageTextLines.Add(fpsDisplayLine);
        }

        if (missionHere != null)
        {
            // The temporary buffer must be released after use; the finally block releases it even
            // if writing the alert throws, and the text is copied out with ToString before
            // release.
            ZenmevelCharacterBuffer missionAlert = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
            try
            {
                missionHere.WriteAlwaysDisplayedAlertToBuffer(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk, missionAlert);
                // An empty alert adds no line.
                if (!missionAlert.GetIsEmpty())
                {
                    if (missionAlertLine == null)
                        missionAlertLine = new TextLine("", BitmapFontType.SommetLight, 14, ColorMath.Yellow);
                    missionAlertLine.SetDrawnText(missionAlert.ToString());

                    messageTextLines.Add(missionAlertLine);
                }
            }
            finally
            {
                ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
            }
        }

        if (puzzleChunk != null)
        {
            if (mysteryAlertLine == null)
                mysteryAlertLine = new TextLine("", BitmapFontType.SommetLight, 14, ColorMath.Yellow);

            string newDetails = ""; //we're not putting this in ZenmevelCharBuff, cause that stuff is slow, and this doesn't change that often. Niche use-case. Just perty optimization pattern.

            int planetsIncomplete;
            int planetsComplete;

            // For an incomplete room the format receives the complete count first, then the
            // incomplete count; e.g. 3 solved and 2 unsolved planets give arguments 3 and 2.
            switch (puzzleChunk.Metadata.DungeonNode.NodeType)
            {
                case DungeonNodeType.InteriorMysteryPuzzleRoomIncomplete:
                    puzzleChunk.CalculateCountOfPuzzlePlanets(out planetsIncomplete, out planetsComplete);
                    newDetails = string.Format(Language.Current.GetValue("MysteryPuzzleRoomIncomplete"), planetsComplete, planetsIncomplete);
                    break;
                case DungeonNodeType.InteriorMysteryPuzzleRoomComplete:
                    newDetails = Language.Current.GetValue("MysteryPuzzleRoomComplete");
                    break;
                case DungeonNodeType.InteriorMysteryPuzzleRoomEmpty:
                    newDetails = Language.Current.GetValue("MysteryPuzzleRoomEmpty");
                    break;
            }
            // A string left empty adds no line.
            if (newDetails != "")
            {
                mysteryAlertLine.SetDrawnText(newDetails);
                messageTextLines.Add(mysteryAlertLine);
            }
        }

        // With no status lines and the log switched off, the window hides without touching the
        // local messages at all.
        if (messageTextLines.Count == 0
            && this.EffectiveMessageLogScale == MessageLogScale.Off)
        {
            this.ShouldBeDrawnNextGUIFrame = false;
            return;
        }

        if (this.EffectiveMessageLogScale != MessageLogScale.Off)
        {
            System.DateTime rightNow = System.DateTime.Now;

            // First pass clears each message's new flag and gives any message without an expiry
            // one ten seconds from now, so a message's timer starts the first time the log is
            // visible.
            for (int i = 0; i < ZenmevelGUIManager.Instance.LocalMessages.Count; i++)
            {
                TextLine message = ZenmevelGUIManager.Instance.LocalMessages[i];
                if (message.IsNew)
                    message.IsNew = false;
                if (!message.IsDisplayUntilSet) //some might be added this way
                {
                    message.DisplayUntil = System.DateTime.Now.AddSeconds(10);
                    message.IsDisplayUntilSet = true;
                }
            }

            TextLine Message = null;
            // In Normal scale, messages past their expiry are skipped; in Full, every message is
            // listed. A message given its expiry in the pass above is always kept, since that
            // expiry is about ten seconds after rightNow.
            for (int i = 0; i < ZenmevelGUIManager.Instance.LocalMessages.Count; i++)
            {
                Message = ZenmevelGUIManager.Instance.LocalMessages[i];
                if (Message.DisplayUntil < rightNow
                    && this.EffectiveMessageLogScale != MessageLogScale.Full)
                    continue; //get out

                messageTextLines.Add(Message);
            }
        }

        // The window is drawn only if at least one status line or message remains.
        if (messageTextLines.Count == 0)
        {
            this.ShouldBeDrawnNextGUIFrame = false;
            return;
        }
        else
        {
            this.ShouldBeDrawnNextGUIFrame = true;
        }
    }

    /// <summary>
    /// Sizes and places the window from the lines gathered this frame, then returns true so it
    /// renders.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        // Starts from the height the list content reached at its last layout, then caps it: Full
        // allows up to screen height minus 40, Normal up to 115. E.g. content 300 high on a
        // 720-high screen stays 300 in Full but becomes 115 in Normal. Other scales leave it
        // uncapped and keep the previous header text.
        float maxMessageHeight = buttonSet.LastMaxInnerY;
        switch (EffectiveMessageLogScale)
        {
            case MessageLogScale.Full:
                if (maxMessageHeight > Game.Instance.ActualHeight - 40)
                    maxMessageHeight = Game.Instance.ActualHeight - 40;

                header.SetText(string.Format(Language.Current.GetValue("FullMessageLog"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.MarkAllLocalMessagesAsNew)));
                break;
            case MessageLogScale.Normal:
                if (maxMessageHeight > 115)
                    maxMessageHeight = 115;

                header.SetText(string.Format(Language.Current.GetValue("NormalMessageLog"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.MarkAllLocalMessagesAsNew)));
                break;
        }

        buttonSet.SetHeight(maxMessageHeight);
        // Width is the largest of 100, the header text and every line; e.g. a widest line of 240
        // gives 240 + 26 = 266 for both the list and the header.
        int largestTextWidthWeCanFind = 100;
        int headerWidth = Game.Instance.renderer.MeasureSpriteText(header.GetText(), header.FontType, header.CharacterSize).Width;
        if (largestTextWidthWeCanFind < headerWidth)
            largestTextWidthWeCanFind = headerWidth;

        TextLine field;
        for (int i = 0; i < messageTextLines.Count; i++)
        {
            field = messageTextLines[i];
            if (field.TextSize.Width > largestTextWidthWeCanFind)
                largestTextWidthWeCanFind = field.TextSize.Width;
        }
        buttonSet.SetWidth(largestTextWidthWeCanFind + 15 + 6 + 5);
        header.SetWidth(largestTextWidthWeCanFind + 15 + 6 + 5);
        // Window bounds are recomputed from the resized controls before positioning, so the right
        // edge lands 12 units in from the screen's right edge and the top sits 14 down.
        this.SetFromControls();

        this.SetPosition(Game.Instance.ActualWidth - this.Bounds.width - 12, 14);
        // The list is handed to the button set only after sizing is done.
        buttonSet.SetItems(messageTextLines);
        return true; //success
    }
}
