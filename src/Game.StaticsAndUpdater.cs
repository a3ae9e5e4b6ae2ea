/*
 * Part of the Game class that holds global static state. This includes frame-rate counters, focus
 * and OnGUI flags, web endpoints, and HUD and GUI image slots that start null. It also holds two
 * update coroutines. LookForAndDoUpdateOperations fetches an update list from the local web server
 * and passes its text to ParseUpdatesIntoList. RunUpdateBuildLoop takes one queued VersionData per
 * run, downloads it and saves it as a zip in the update cache folder. Both coroutines add their
 * pending WWW request to Game.Instance.inProgressWWWs while it runs and dispose it afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Collections;

public partial class Game {
    /// <summary>
    /// Formatting with "0.000" always gives three decimals, so 1.0 becomes "1.000". The decimal
    /// separator comes from the current culture, so a comma culture yields "1,000".
    /// </summary>
    public static string GameVersionString = ( 1.0 ).ToString( "0.000" );
    public static int numberOfFrames = 0;
    public static float AverageFramesPerSecond = 0;
    public static int[] FramesPerSecond = new int[ 4 ];
    public static int lastUpdateSecond = 0;
    public static bool ApplicationHasFocus = true;
    public static int NumberUpdateCallsSinceLastPostRender = 0;
    public static long NumberSkippedCallsWhileApplicationDoesNotHaveFocus = 0;
    public static int OnGUICallsSinceApplicationLastGotFocus = 0;

    /// <summary>
    /// Created when the type is first initialized. The coroutines below reach the in-progress
    /// request list through Game.Instance rather than this, so they always share the singleton's
    /// list.
    /// </summary>
    public static readonly Game Instance = new Game();
    
    /// <summary>
    /// Counts every update-list request started by LookForAndDoUpdateOperations, whether or not it
    /// succeeds.
    /// </summary>
    public static int LoadedUpdateWWWs = 0;
    /// <summary>
    /// Incremented only when the update-list request finishes with a non-null error.
    /// </summary>
    public static int LoadedUpdateWWWErrors = 0;
    public static string[] VendorLines = null;
    public static string VendorURL = "http://www.game-store.example/store.php";
    /// <summary>
    /// The update-list file name is appended directly to this string, so the trailing slash must
    /// stay or the path runs into the port number.
    /// </summary>
    public static string WebServerAddress = "http://127.0.0.1:53231/";

    public static bool DEBUG_MODE = true;

    public static string StartingDirectory = "";

    public static bool HasHadPThreadError = false;

    #region IfServerThenSendStringAsChatMessageToPlayer
    private static ZenmevelSerializationBuffer tempBuffer_IfServerThenSendStringAsChatMessageToPlayer = new ZenmevelSerializationBuffer();

    public static bool COMMAND_LOG = false;

    #region tempChunksToSim
    private static readonly List<Chunk> tempChunksToSim = new List<Chunk>();
    #endregion
    #endregion

    #region sprite management
    #region HUD
    public static GameImage imgDarkness = null;
    public static GameImage imgDarknessCircle = null;

    public static OtherAnimator animGlyphBearer = null;
    public static OtherAnimator animMouseCursor = null;
    public static OtherAnimator animMouseCursorUnderlay = null;
    public static OtherAnimator animMouseCursor2 = null;
    public static OtherAnimator animLifeMeter = null;
    public static GameImage imgLifeMeterBackground = null;
    
    public static GameImage imgPercentageBarSmallBackground = null;
    public static GameImage imgPercentageBarSmallForeground = null;
    public static GameImage imgPercentageBarBackground = null;
    public static GameImage imgPercentageBarForeground = null;
    public static GameImage imgHUDButton = null;

    public static GameImage imgMagicMeterBackground = null;
    public static GameImage imgMagicMeterBar = null;
    public static GameImage imgMagicMeterOverlay = null;

    public static GameImage imgMouseCursor = null;
    public static GameImage imgMouseCursor2 = null;
    public static GameImage imgKeyboardCursor = null;

    public static GameImage imgMapLocationIndicator = null;
    public static GameImage imgMapLocationIndicatorTarget = null;
    public static GameImage imgMapLocationIndicatorOtherPlayer = null;
    public static GameImage imgMapLocationIndicatorNPC = null;
    public static GameImage imgMapLocationIndicatorWarpOff = null;
    public static GameImage imgMapLocationIndicatorWarpOn = null;
    public static GameImage imgMapLocationIndicatorEnemy = null;
    public static GameImage imgMapLocationIndicatorBoss = null;
    public static GameImage imgMapHelp = null;

    public static GameImage imgLeftArrow = null;
    public static GameImage imgRightArrow = null;
    public static GameImage imgUpArrow = null;
    public static GameImage imgDownArrow = null;
    public static GameImage imgLeftArrowTiny = null;
    public static GameImage imgRightArrowTiny = null;

    #endregion

    #region GUI
    public static GameImage guiButton = null;
    public static GameImage guiHighlighedMenuTab = null;
    public static GameImage guiHighlightedButton = null;
    public static GameImage guiHorizontalScrollbar = null;
    public static GameImage guiHorizontalScrollbarThumb = null;
    public static GameImage guiHorizontalSlider = null;
    public static GameImage guiHorizontalSliderThumb = null;
    public static GameImage guiHorizontalSliderThumbActive = null;
    public static GameImage guiMenuTab = null;
    public static GameImage guiPanel = null;
    public static GameImage guiPanelDarkness = null;
    public static GameImage guiPanelTextWhite = null;
    public static GameImage guiPanelTextWhiteExtendsLeft = null;
    public static GameImage guiSingleSelectEntry = null;
    public static GameImage guiSingleSelectLabel = null;
    public static GameImage guiTextBox = null;
    public static GameImage guiTextboxActive = null;
    public static GameImage guiToggle = null;
    public static GameImage guiToggleOn = null;
    public static GameImage guiVerticalScrollbar = null;
    public static GameImage guiVerticalScrollbarThumb = null;

    public static Sprite9PartMeshDefinition defPanel = null;
    public static Sprite9PartMeshDefinition defPanelTrans = null;
    public static Sprite9PartMeshDefinition defPanelTextWhite = null;
    public static Sprite9PartMeshDefinition defPanelTextWhiteExtendsLeft = null;
    public static Sprite9PartMeshDefinition defPanelDarkness = null;
    public static Sprite9PartMeshDefinition defButton = null;
    public static Sprite9PartMeshDefinition defButtonHighlighted = null;
    public static Sprite9PartMeshDefinition defMenuTab = null;
    public static Sprite9PartMeshDefinition defMenuTabHighlighted = null;
    public static Sprite9PartMeshDefinition defVerticalScrollbar = null;
    public static Sprite9PartMeshDefinition defVerticalScrollbarThumb = null;
    public static Sprite9PartMeshDefinition defHorizontalSlider = null;
    public static Sprite9PartMeshDefinition defTextbox = null;
    public static Sprite9PartMeshDefinition defSingleSelectLabel = null;
    public static Sprite9PartMeshDefinition defSingleSelectEntry = null;
    #endregion

    #region Font
    
    #endregion

    public static GameImage gameLogo = null;
    public static GameImage zenmevelLogo = null;
    public static GameImage vendorLogo = null;
    #endregion
    private static int drawCycleNonSim = 0;

    private static List<Region> regionsToDraw = new List<Region>();

    #region OnGUI
    public static bool IsFirstOnGUICallOfGUIFrame = false;
    public static bool IsLastOnGUICallBeforeActualRepaint = false;
    #endregion

    #region OnMouse
    /// <summary>
    /// Starts one minute before type initialization, so any time-since-last-move check already
    /// reads at least a minute at startup.
    /// </summary>
    public static DateTime lastCursorMovedTime = DateTime.Now.AddMinutes( -1 );
    public static ZenmevelPoint lastCursorPoint = ZenmevelPoint.ZeroZeroPoint;
    #endregion

    #region False players
    public static int FalsePlayerCount = 0;
    #endregion

    #region Steam support
    public static bool IS_STEAM_VERSION = false;
    #endregion

    #region Room creation user interface
    public static bool IsUILess = false;
    #endregion

    public static string VendorCode = "";

    #region Update loop
    private IEnumerator LookForAndDoUpdateOperations() {
        // Set before the first yield and cleared in the finally block, so it is reset whether the
        // request succeeds or fails.
        this.isCheckingForUpdate = true;

        // Both lists are emptied before the request, so a failed fetch leaves them empty rather
        // than holding the previous results.
        this.OfficialUpdates.Clear();
        this.BetaUpdates.Clear();

        UnityEngine.WWW w = new UnityEngine.WWW( WebServerAddress + "AVWWUpdatesList.xml" );
        try {
            LoadedUpdateWWWs++;
            Game.Instance.inProgressWWWs.Add( w );
            // Suspends the coroutine until Unity finishes the request; the code after this line
            // runs on a later frame.
            yield return w;
            // A null error means the download succeeded. Otherwise the error is counted and shown
            // to the player as a light red local message.
            if ( w.error == null ) {
                this.ParseUpdatesIntoList( w.text );
            } else {
                LoadedUpdateWWWErrors++;
                ZenmevelGUIManager.Instance.AddLocalMessage( w.error.ToString(), ColorMath.LightRed );
            }
            Game.Instance.inProgressWWWs.Remove( w );
        } finally {
            w.Dispose();
            this.isCheckingForUpdate = false;
        }
        yield break;
    }

    /// <summary>
    /// Handles at most one download per run. A non-null UpdateWWW means a download is already in
    /// flight, so nothing starts. For example, with 1.1 and 1.2 queued, this run downloads 1.1 and
    /// leaves 1.2 for a later run.
    /// </summary>
    private IEnumerator RunUpdateBuildLoop() {
        if ( UpdatesToDownload.Count > 0 && UpdateWWW == null ) {
            VersionData data = UpdatesToDownload[0];
            UpdatesToDownload.RemoveAt( 0 );

            // The request is kept both in the field and in the local w. Other code may null the
            // field while it waits, and the finally block still needs w to dispose the request.
            UnityEngine.WWW w = this.UpdateWWW = new UnityEngine.WWW( data.DownloadLocation );
            try {
                Game.Instance.inProgressWWWs.Add( this.UpdateWWW );
                yield return this.UpdateWWW;
                bool isSuccess = false;
                // If the field was cleared during the wait, every remaining queued update is
                // dropped.
                if ( this.UpdateWWW == null ) {
                    this.UpdatesToDownload.Clear();
                } else {
                    try {
                        if ( this.UpdateWWW.error == null )
                            isSuccess = true;
                    } catch {
                        // Reading error threw, so the request is treated as failed and the whole
                        // queue is cleared.
                        this.UpdatesToDownload.Clear();
                    }
                }

                // When HasCanceledUpdate is set, nothing is written, but the remaining queue is
                // left as it is.
                if ( isSuccess == true && HasCanceledUpdate == false ) {
                    if ( this.UpdateWWW.error == null ) {
                        // The path is plain concatenation, so UpdateCacheFolder must end with a
                        // separator. For version number 1.1 the file is 1.1.zip in that folder.
                        // FileMode.Create overwrites any earlier file of that name.
                        using ( FileStream fs = new FileStream(
                            this.UpdateCacheFolder + data.VersionNumber + ".zip",
                            FileMode.Create
                        ) )
                        {
                            fs.Write( this.UpdateWWW.bytes, 0, this.UpdateWWW.bytes.Length );
                            fs.Close();
                        }
                        // Recorded only after the bytes are written, so DownloadedUpdates lists
                        // only updates that have a saved zip.
                        this.DownloadedUpdates.Add( data );
                    } else
                        this.UpdatesToDownload.Clear();
                }
            } finally {
                w.Dispose();
            }
            Game.Instance.inProgressWWWs.Remove( this.UpdateWWW );
            // Resetting the field lets the guard at the top start the next queued download on a
            // later run.
            this.UpdateWWW = null;
        }
        yield break;
    }
    #endregion
}
