/*
 * Runs the game from one Unity camera's callbacks. Each Update runs one cycle of game logic and
 * then renders. OnGUI draws the menu layer and the custom mouse cursor, and OnPostRender draws the
 * delayed render queue after the camera has drawn. Startup is lazy: the first focused Update runs
 * StartInternal, which reads command-line switches, builds the shared sprite lists, shaders and
 * sound objects on Game.Instance, and sets HasStarted. Engine log messages and caught exceptions
 * both go through LogWritten, which drops plain logs and warnings and appends errors to one of two
 * error files. Static counters on Game tie the callbacks together: one throttles rendering when
 * OnPostRender stops arriving, and one holds back input for a short while after focus returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MainCameraLogic : MonoBehaviour
{

    /// <summary>
    /// Static, and set once StartInternal gets past its guard; OnGUI, OnPostRender and
    /// ActuallyRender do nothing until it is true.
    /// </summary>
    public static bool HasStarted = false;
    public static MainCameraLogic Instance = null;
    /// <summary>
    /// Every message text received from the engine callback; outside the editor a text already in
    /// this list is dropped, so each distinct message is reported once per run.
    /// </summary>
    private readonly List<string> errorMessagesReceivedFromUnityDuringThisExecution = new List<string>();
    /// <summary>
    /// Once true, StartInternal, OnGUI and MainUpdateLogic all return early, which stops game logic
    /// and GUI drawing.
    /// </summary>
    public bool HasHadError = false;
    public GUIStyle StyleLightNormal;
    public GUIStyle StyleLightNormalNowrap;
    public GUIStyle StyleLightSmall;
    public GUIStyle StyleBlackSemiSmall;
    public GUIStyle StyleBlackSmall;
    public GUIStyle StyleBlackTiny;
    public GUIStyle StyleBlackSemiTiny;
    public GUIStyle StyleChatText;
    /// <summary>
    /// Of the style and skin fields, only this one is read in this file: OnGUI passes it to
    /// EnsureSkinIsSet on every call.
    /// </summary>
    public GUISkin CurrentSkin;

    /// <summary>
    /// Only sets the instance and the log hook; game initialization waits for the first focused
    /// Update, which calls StartInternal.
    /// </summary>
    private void Start()
    {
        Instance = this;
        RegisterLogCallback();

        // Update keeps firing while unfocused, but MainUpdateLogic returns early without focus,
        // after running only the mouse update and the server display update.
        Application.runInBackground = true;
        Application.backgroundLoadingPriority = ThreadPriority.High;//should help the game load in a more timely fashion
    }

    /// <summary>
    /// OnEnable runs before Start and again on every re-enable, so Steamworks is initialized and
    /// the log hook registered here as well as in Start.
    /// </summary>
    private void OnEnable()
    {
        Steamworks.Initialize();
        RegisterLogCallback();
    }

    private void RegisterLogCallback()
    {
        // The legacy API holds a single handler, so the repeated calls from Start, OnEnable and
        // the first frames of MainUpdateLogic replace the hook rather than stacking it.
        Application.RegisterLogCallback(LogWrittenFromUnity);
    }

    private void StartInternal()
    {
        // Runs at most once; example arguments "game.exe -server -world Alpha" select server mode
        // and set the world name to "Alpha", and "-world -server Alpha" gives the same result
        // because "-server" does not clear the flag.
        if (HasStarted || this.HasHadError == true) return;

        String[] args = System.Environment.GetCommandLineArgs();

        // When true, the next argument that is neither "-server" nor "-world" becomes the world
        // name. The flag is then cleared, so later arguments leave the name alone.
        bool nextArgIsWorld = false;
        for (int i = 0; i < args.Length; i++)
        {
            // Index 0 is normally the executable path; it is logged, and with the flag still false
            // it is otherwise ignored.
            Debug.Log(i + ":" + args[i]);
            if (args[i] == "-server")
            {
                Game.Instance.SetProcessMode(ProcessMode.MultiplayerServer);
            }
            else if (args[i] == "-world")
            {
                nextArgIsWorld = true;
            }
            else if (nextArgIsWorld)
            {
                Game.Instance.ServerModeWorldNameFromCommandLine = args[i];
                nextArgIsWorld = false;
            }
        }

        // Hardware and driver details go into a single log entry, written once per run.
        Debug.Log(
            "graphicsShaderLevel:" + SystemInfo.graphicsShaderLevel
            + "\ngraphicsDeviceID:" + SystemInfo.graphicsDeviceID
            + "\ngraphicsDeviceName:" + SystemInfo.graphicsDeviceName
            + "\ngraphicsDeviceVendor:" + SystemInfo.graphicsDeviceVendor
            + "\ngraphicsDeviceVendorID:" + SystemInfo.graphicsDeviceVendorID
            + "\ngraphicsDeviceVersion:" + SystemInfo.graphicsDeviceVersion
            + "\ngraphicsMemorySize:" + SystemInfo.graphicsMemorySize
            + "\ngraphicsPixelFillrate:" + SystemInfo.graphicsPixelFillrate
            + "\noperatingSystem:" + SystemInfo.operatingSystem
            + "\nprocessorCount:" + SystemInfo.processorCount
            + "\nprocessorType:" + SystemInfo.processorType
            + "\nsupportsImageEffects:" + SystemInfo.supportsImageEffects
            + "\nsupportsRenderTextures:" + SystemInfo.supportsRenderTextures
            + "\nsupportsShadows:" + SystemInfo.supportsShadows
            + "\nsupportsVertexPrograms:" + SystemInfo.supportsVertexPrograms
            + "\nsystemMemorySize:" + SystemInfo.systemMemorySize
            );

        Instance = this;
        // HasStarted is set before the try block, so if anything inside throws, the error is
        // logged but not retried, and the next Update goes straight on to normal game logic.
        HasStarted = true;
        try
        {
            // Runs before any sprite list or shader is assigned below.
            Game.Instance.DoFirstFixedUpdateInitialization();
            // In each list, the first and third arguments match the numbers in the field name, and
            // the second and fourth are half of them, e.g. sn64x128 gets (64, 32, 128, 64).
            Game.Instance.sn2x2 = new SpriteObjectList(2, 1, 2, 1);
            Game.Instance.sn4x4 = new SpriteObjectList(4, 2, 4, 2);
            Game.Instance.sn4x128 = new SpriteObjectList(4, 2, 128, 64);
            Game.Instance.sn8x8 = new SpriteObjectList(8, 4, 8, 4);
            Game.Instance.sn16x16 = new SpriteObjectList(16, 8, 16, 8);
            Game.Instance.sn16x32 = new SpriteObjectList(16, 8, 32, 16);
            Game.Instance.sn32x32 = new SpriteObjectList(32, 16, 32, 16);
            Game.Instance.sn64x8 = new SpriteObjectList(64, 32, 8, 4);
            Game.Instance.sn64x32 = new SpriteObjectList(64, 32, 32, 16);
            Game.Instance.sn64x64 = new SpriteObjectList(64, 32, 64, 32);
            Game.Instance.sn64x128 = new SpriteObjectList(64, 32, 128, 64);
            Game.Instance.sn64x256 = new SpriteObjectList(64, 32, 256, 128);
            Game.Instance.sn128x4 = new SpriteObjectList(128, 64, 4, 2);
            Game.Instance.sn128x128 = new SpriteObjectList(128, 64, 128, 64);
            Game.Instance.sn128x64 = new SpriteObjectList(128, 64, 64, 32);
            Game.Instance.sn128x16 = new SpriteObjectList(128, 64, 16, 8);
            Game.Instance.sn128x32 = new SpriteObjectList(128, 64, 32, 16);
            Game.Instance.sn128x256 = new SpriteObjectList(128, 64, 256, 128);
            Game.Instance.sn128x512 = new SpriteObjectList(128, 64, 512, 256);
            Game.Instance.sn256x256 = new SpriteObjectList(256, 128, 256, 128);
            Game.Instance.sn256x128 = new SpriteObjectList(256, 128, 128, 64);
            Game.Instance.sn256x64 = new SpriteObjectList(256, 128, 64, 32);
            Game.Instance.sn256x32 = new SpriteObjectList(256, 128, 32, 16);
            Game.Instance.sn256x512 = new SpriteObjectList(256, 128, 512, 256);
            Game.Instance.sn256x1024 = new SpriteObjectList(256, 128, 1024, 512);
            Game.Instance.sn512x512 = new SpriteObjectList(512, 256, 512, 256);
            Game.Instance.sn512x256 = new SpriteObjectList(512, 256, 256, 128);
            Game.Instance.sn512x128 = new SpriteObjectList(512, 256, 128, 64);
            Game.Instance.sn512x32 = new SpriteObjectList(512, 256, 32, 16);
            Game.Instance.sn512x1024 = new SpriteObjectList(512, 256, 1024, 512);
            Game.Instance.sn1024x1024 = new SpriteObjectList(1024, 512, 1024, 512);
            Game.Instance.sn1024x512 = new SpriteObjectList(1024, 512, 512, 256);
            Game.Instance.sn1024x256 = new SpriteObjectList(1024, 512, 256, 128);
            // Shader.Find returns null for a name that is not in the build, so a missing shader
            // leaves its field null without throwing here.
            Game.Instance.ssNormal = Shader.Find("Sprite Shader Main");
            Game.Instance.ssAdditive = Shader.Find("Sprite Shader Additive");
            Game.Instance.ssPartialBlend = Shader.Find("Sprite Shader Partial Blend");
            Game.Instance.ssMultiplicative = Shader.Find("Sprite Shader Multiplicative");
            Game.Instance.ssInverseAdditive = Shader.Find("Sprite Shader Inverse Additive");
            Game.Instance.ssInverseAdditiveWithAlpha = Shader.Find("Sprite Shader Inverse Additive With Alpha");
            Game.Instance.ssInverseSubtractive = Shader.Find("Sprite Shader Inverse Subtractive");
            Game.Instance.ssExperimental = Shader.Find("Sprite Shader Experimental");
            Game.Instance.ssHSV = Shader.Find("Sprite Shader HSV");
            Game.Instance.ssHSVAdditive = Shader.Find("Sprite Shader HSV Additive");
            // The scene object named "audio" is kept as musicObj and cloned once into every slot
            // of soundObjs.
            Game.Instance.musicObj = GameObject.Find("audio");
            for (int i = 0; i < Game.Instance.soundObjs.Length; i++)
            {
                Game.Instance.soundObjs[i] = (GameObject)(Instantiate(Game.Instance.musicObj));
            }
            // The legacy camera accessor; the camera clears to solid black, and MainUpdateLogic
            // sets the clear flags again whenever they change.
            Game.Instance.MainCameraCamera = gameObject.camera;
            Game.Instance.MainCameraCamera.backgroundColor = Color.black;
            Game.Instance.MainCameraCamera.clearFlags = CameraClearFlags.SolidColor;
        }
        catch (Exception e)
        {
            // Passing the exception sends the entry down the non-engine path of LogWritten, into
            // the unhandled-errors file.
            LogWritten("StartInternal: " + e.ToString(), e.StackTrace, LogType.Error, e);
        }

        // Outside the try, so it runs even after a failure above, and an exception thrown by it is
        // not caught here.
        Game.Instance.LoadFirstCriticalData();
    }

    public void LogWrittenFromUnity(string LogString, string StackTrace, LogType Type)
    {
        // In the editor every repeat is still reported; in a built player the same text thrown
        // every frame is written only once.
        if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
        {
            if (errorMessagesReceivedFromUnityDuringThisExecution.Contains(LogString))
                return; //don't flood the player with repeats of the same message
        }
        // Added even in the editor, so there the list can hold the same text many times.
        errorMessagesReceivedFromUnityDuringThisExecution.Add(LogString);
        LogWritten(LogString, StackTrace, Type, null, true);
    }

    /// <summary>
    /// Entry point for the game's own caught exceptions; marks them as not coming from the engine.
    /// </summary>
    public void LogWritten(string LogString, string StackTrace, LogType Type, Exception Cause)
    {
        LogWritten(LogString, StackTrace, Type, Cause, false);
    }
    public void LogWritten(string LogString, string StackTrace, LogType Type, Exception Cause, bool CameFromUnity)
    {
        // Only Error, Assert and Exception types go on to be written.
        switch (Type)
        {
            case LogType.Log:
            case LogType.Warning:
                return; //don't log these, only error and above
        }

        // The first pthread_getschedparam message gets resource counters appended and a notice
        // shown to the player. Every later one is dropped entirely, because the static flag stays
        // set.
        if (LogString.Contains("pthread_getschedparam"))
        {
            if (!Game.HasHadPThreadError)
            {
                // Counters use the "#,##0" format, so 1234567 is shown as 1,234,567, with the
                // group separator of the current culture.
                LogString = LogString + " (audioObjects: " + Game.Instance.audioObjects.Count + ", inProgressWWWs: " + Game.Instance.inProgressWWWs.Count + ", GC.GetTotalMemory: " + GC.GetTotalMemory(false).ToString("#,##0") + ", LoadedTextureWWWs: " + GameImage.LoadedTextureWWWs.ToString("#,##0") + " [" + GameImage.LoadedTextureWWWErrors.ToString("#,##0") + "], LoadedMusicWWWs: " + GameMusic.LoadedMusicWWWs.ToString("#,##0") + " [" + GameMusic.LoadedMusicWWWErrors.ToString("#,##0") + "], LoadedAmbientWWWs: " + GameAmbientTrack.LoadedAmbientWWWs.ToString("#,##0") + " [" + GameAmbientTrack.LoadedAmbientWWWErrors.ToString("#,##0") + "], LoadedWebServiceWWWs: " + ZenmevelWebServices.LoadedWebServiceWWWs.ToString("#,##0") + " [" + ZenmevelWebServices.LoadedWebServiceWWWErrors.ToString("#,##0") + "], LoadedUpdateWWWs: " + Game.LoadedUpdateWWWs.ToString("#,##0") + " [" + Game.LoadedUpdateWWWErrors.ToString("#,##0") + "])";
                Game.HasHadPThreadError = true;
                ZenmevelGUIManager.Instance.AddLocalMessage("Sound disabled by pthread_getschedparam error!  Advice: save your game and restart the program asap.", ColorMath.LightRed);
            }
            else
            {
                return; //don't bother with audio-related stuff after we've triggered the warning once
            }
        }

        // The entry holds the time, the game version, a banner with the log type, the log string
        // and the stack trace; a null string or trace is written as empty.
        string Message = DateTime.Now + " (" + Game.GameVersionString + ")\n-----------------------------------" + Type + "-----------------------------------"
            + "Log String: " + (LogString == null ? "" : LogString)
            + "\nStack Trace: " + (StackTrace == null ? "" : StackTrace) + "\n"
            ;

        // Debug.Log re-enters LogWrittenFromUnity with type Log, which the switch above drops, so
        // this does not recurse into another write.
        Debug.Log(Message);
        // Engine-reported errors and the game's own exceptions go to separate files.
        if (CameFromUnity)
            Configuration.WriteToErrorFile("ErrorsReportedByEngine.txt", "ErrorsReportedByEngine", Message);
        else 
        {
            // Only the first non-engine error of the run can broadcast; on a server it tells every
            // connected player that the server hit a fatal error.
            if (!Game.Instance.HasLoggedUnhandledException)
            {
                Game.Instance.HasLoggedUnhandledException = true;
                if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
                { //let all the players know that things are hosed
                    // The buffer stays empty: the message type alone carries the notice.
                    ZenmevelSerializationBuffer buffer = new ZenmevelSerializationBuffer();
                    World.Instance.ServerOnlySendToAllPlayers(NetworkMessageType.C_NotifyOfServerHadFatalError, buffer);
                }
            }
			

            Configuration.WriteToErrorFile("UnhandledErrors.txt", "UnhandledErrors", Message);
        }


    }

    static bool hasAlerted = false;
    /// <summary>
    /// The first call only sets the static flag; the second and every later call go to ExitAndOpen.
    /// </summary>
    private static void AlertAndClose(string LogString, LogType Type)
    {
        if (hasAlerted)
        {
            ExitAndOpen();
        }
        else
            hasAlerted = true;
    }

    private static void ExitAndOpen()
    {
        // Tries to open the unhandled-errors file with the operating system's default handler; any
        // failure is ignored, so ForceClose always runs.
        try
        {
            System.Diagnostics.Process.Start(Configuration.GetLocalApplicationDataFolder() + "UnhandledErrors.txt");
        }
        catch { /*don't care about failure here*/ }

        Game.Instance.ForceClose();
    }

    //DO NOT REMOVE THIS METHOD, it is required for Unity or something
    private void OnGUI()
    {
        //I thought I'd try this just in case. 
        if (Game.NumberUpdateCallsSinceLastPostRender > 20)
        {
            // More than 20 Updates have gone by without an OnPostRender (see ActuallyRender), so
            // the GUI is skipped as well, including the focus counter increment at the end.
            return;
        }

        // Set before the early returns below, so every pass uses this depth.
        GUI.depth = 1;

        if (!Game.ApplicationHasFocus)
            return;
        if (!HasStarted)
            return;
        if (this.HasHadError == true)
            return;

        // GUI setup happens here, on the first OnGUI after start, not in StartInternal.
        Game.Instance.InitializeGUIIfNotInitialized();

        //OnGUI is called many times per frame, because pretty much anything of note calls it.
        //So we need to know some things about the current OnGUI call: whether it's the first call of the "frame" and whether it's the LAST call of the frame
        //(where it will happen right before actual draw). So:
        Game.IsFirstOnGUICallOfGUIFrame = (Event.current.rawType == EventType.Layout);
        // Unity sends a Layout event before a Repaint event, so these two flags mark the start and
        // the end of one GUI frame.
        Game.IsLastOnGUICallBeforeActualRepaint = (Event.current.rawType == EventType.Repaint);

        if (Game.IsLastOnGUICallBeforeActualRepaint)
            Game.Instance.SetLastGUIMultiStageProcess();
        // For the first 20 OnGUI calls after focus returns, the mouse checks around DrawGUI are
        // skipped; MainUpdateLogic clears input over the same window.
        if (Game.OnGUICallsSinceApplicationLastGotFocus > 20 && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer)
            Game.Instance.CheckMouseInputFromGUIBeforeDrawGUI();

        try{
            // The menus draw and the delayed renderer takes input only once both the settings and
            // the language are loaded.
            if (Game.Instance.GameSettings != null && Language.Current != null)
            {
                ZenmevelGUIManager.Instance.EnsureSkinIsSet(this.CurrentSkin);
                ZenmevelGUIManager.Instance.DrawGUI();
                DelayedRenderer.RunInputForAll();
            }

            // A server always shows the OS cursor and never the custom one, and the settings are
            // forced to match on every call.
            if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            {
                Game.Instance.GameSettings.DisableCustomMouseCursor = true;
                Game.Instance.GameSettings.UseOSMouseCursor = true;
                Screen.showCursor = true;
            }
            else
            {
                // The custom cursor is handled only while a textbox is active.
                if (Game.Instance.GameSettings != null && ZenmevelGUIManager.Instance.ActiveTextbox != null)
                {//if we are actively working in a textbox, we need to do some fancy footwork
                    // If both cursors are turned off, the OS cursor is switched back on, so one
                    // cursor always shows.
                    if (Game.Instance.GameSettings.DisableCustomMouseCursor && !Game.Instance.GameSettings.UseOSMouseCursor)
                        Game.Instance.GameSettings.UseOSMouseCursor = true; //they tried to disable both?  No can do.  give them the OS cursor

                    // Screen.showCursor is written only when it differs from the setting.
                    if (Screen.showCursor != Game.Instance.GameSettings.UseOSMouseCursor)
                        Screen.showCursor = Game.Instance.GameSettings.UseOSMouseCursor;

                    if (!Game.Instance.GameSettings.DisableCustomMouseCursor)
                    {
                        // The hover image shows only while something keeps setting the hover flag,
                        // since the flag is cleared on every draw.
                        GameImage imgMouse = Game.Instance.MouseCursorWasOverClickableElementSinceLastCheck ? Game.imgMouseCursor2 : Game.imgMouseCursor;
                        Game.Instance.MouseCursorWasOverClickableElementSinceLastCheck = false;
                        if (imgMouse != null)
                        {
                            // While the image is still loading, no cursor is drawn on this call.
                            if (!imgMouse.CheckIfNeedsToLoad())
                            {
                                ZenmevelPoint curLoc = ZenmevelMouseInput.Instance.ScreenPoint;
                                // Only real movement resets the idle timer.
                                if (Game.lastCursorPoint != curLoc)
                                {
                                    Game.lastCursorPoint = curLoc;
                                    Game.lastCursorMovedTime = DateTime.Now;
                                }
                                const int Timeout = 15000;
                                // The cursor shows if it moved within the last 15000 ms or if the
                                // mouse was the last input used; with a controller in use and the
                                // mouse idle for 20 s, it is hidden.
                                if ((DateTime.Now - Game.lastCursorMovedTime).TotalMilliseconds < Timeout || Game.Instance.NonSim_LastUsedInputSource == InputSource.Mouse)
                                {
                                    Texture2D texMouse = imgMouse.GetTexture();
                                    // Centred on the pointer: a 32x32 texture at (100, 100) is
                                    // drawn from (84, 84), since width >> 1 is 16.
                                    GUI.DrawTexture(new Rect((float)(curLoc.X - (texMouse.width >> 1)), (float)(curLoc.Y - (texMouse.height >> 1)), (float)texMouse.width, (float)texMouse.height), texMouse);
                                }
                            }
                        }
                    }
                }
            }

        } catch (Exception e) {
            // Drawing errors are logged, and the after-draw mouse check and counter update below
            // still run.
            LogWritten("OnGUI: " + e.ToString(), e.StackTrace, LogType.Error, e);
        }

        if (Game.OnGUICallsSinceApplicationLastGotFocus > 20 && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer)
            Game.Instance.CheckMouseInputFromGUIAfterDrawGUI();

        //render debug renderer
        if (ZenmevelRawGUIManager.Instance.DebugDisplayOn)
            ZenmevelRawGUIManager.Instance.DrawAllEnabledScreenZones(Game.Instance.renderer);

        // Capped at 10000, so once the value passes 20 the input checks stay on until the next
        // focus reset.
        Game.OnGUICallsSinceApplicationLastGotFocus++;
        if (Game.OnGUICallsSinceApplicationLastGotFocus > 10000)
            Game.OnGUICallsSinceApplicationLastGotFocus = 10000; //just so we don't wrap the int after like 7 months
    }

    private void Update()
    {
        // Logic runs before rendering, so the fallback render draws this frame's state.
        this.MainUpdateLogic();
        this.ActuallyRender();
    }

    private void MainUpdateLogic()
    {
        // Runs before the focus and start checks, so the mouse position stays current while the
        // game is unfocused or still starting.
        ZenmevelMouseInput.Instance.UpdateMouseLocationFromUpdate(); //done really early just because we will often need it for checks generally

        // The server status display updates even without focus, since this check comes before the
        // focus return.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer
            && NetworkServerWrapper.Instance != null
            && NetworkServerWrapper.Instance.IsServerRunning
            && World.Instance != null
            && ServerMainDisplay.Instance.ShouldBeDrawnNextGUIFrame)
        {
            ServerMainDisplay.Instance.DoUpdateLogic(); //we want to do this on every tick that we really want to be drawing
        }

        if (!Game.ApplicationHasFocus)
            return;
        if (HasHadError)
            return;
        if (!HasStarted)
        {
            // The first focused Update only starts the game; the logic cycle begins on the next
            // one.
            this.StartInternal();
            return;
        }
        else if ( Game.Instance == null )
            return;

        if ( Game.Instance.MainCameraCamera.clearFlags != CameraClearFlags.SolidColor )
            Game.Instance.MainCameraCamera.clearFlags = CameraClearFlags.SolidColor; // required not sure why not loaded in the startup

        //this is where all game logic goes!
        int dw, dh;
        try
        {
            dw = Mathf.CeilToInt(camera.pixelWidth);
            dh = Mathf.CeilToInt(camera.pixelHeight);
            // Display variables are rebuilt only when the camera's pixel size changes, but
            // SetOrthographicPerfect runs every frame.
            if (Game.Instance.ActualWidth != dw || Game.Instance.ActualHeight != dh)
            {
                Game.Instance.ActualWidth = dw;
                Game.Instance.ActualHeight = dh;
                Game.Instance.InitializeDisplayVariablesFromDeviceDimensions();
            }
            Game.Instance.SetOrthographicPerfect();
        }
        catch (Exception exception)
        {
            this.LogWritten("FixedUpdate: " + exception.ToString(), exception.StackTrace, LogType.Error, exception);
        }
        // While a multi-stage process runs, music and ambient audio are paused again every frame.
        if (Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None)
        {
            Game.Instance.ContinueMultiStageProcess();
            if (Game.Instance.currentMusic != null) Game.Instance.currentMusic.Pause(0.2f);
            if (Game.Instance.currentAmbientTrack != null) Game.Instance.currentAmbientTrack.Pause(0.2f);
        }

        // The log hook is registered again on each of the first four frames, then the counter
        // stops at 4.
        if (Game.numberOfFrames < 4)
        {
            Game.numberOfFrames++;
            RegisterLogCallback();
        }


        if (!Game.Instance.HasStartedInit)
            Game.Instance.InitializeGame();

        // Snapshot taken before RunFrame, used for the loading display below.
        int StartingRemainingItems = Game.Instance.RemainingItems;
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            Application.targetFrameRate = 60;
        else
            Application.targetFrameRate = Game.Instance.GameSettings.TargetFramerate;

        // The accumulated delta is reset only after a step that actually ran. Example at 4 ms per
        // frame: 0.004 and 0.008 are skipped, then 0.012 runs with the full 0.012.
        if (!Game.Instance.LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall)
            Game.Instance.GameDeltaTime = 0f;

        //if we got here, then we are going to try to run a cycle of the game engine. For now we will assume that is successful, although I suppose it may fail halfway.
        //That's one case in particular that prompts doing all this stuff after the game cycle, so that we catch all of that and alert them about it
        Game.Instance.GameDeltaTime += Time.deltaTime;

        if (Game.Instance.GameDeltaTime < 0.010f)
            Game.Instance.LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall = true;
        else
            Game.Instance.LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall = false;

        // Input is checked or cleared, and networking polled, even on steps skipped for a small
        // delta, since the skip return comes after them.
        if ( Game.OnGUICallsSinceApplicationLastGotFocus > 20)
        {
            Game.Instance.CanDoFullInputCheck = true;
            Game.Instance.CheckInput();
        }
        else
        {
            Game.Instance.ClearAllInputDueToHavingRecentlyRegainedFocus();
        }

        if (!Game.IsUILess)
        {
            Steamworks.PerCycleCheck();
            NetworkClientWrapper.Instance.CheckClient();
            NetworkServerWrapper.Instance.CheckServer();
            NetworkClientWrapper.Instance.DiscoveryStatusCheck();
        }

        if (Game.Instance.LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall)
            return;

        Game.Instance.UpdateNonFixedAnimations();
        Game.Instance.UpdateStreaming();
        
        //for a correct frame time
        Game.Instance.DoNetworkHandling();
        // When the game has a UI, this is the second Steamworks check of this Update.
        Steamworks.PerCycleCheck();

        Game.Instance.PingHandling();

        // The GUI manager gets the uncapped delta and RunFrame the capped one: a 2 s hitch adds 2
        // here but runs the frame with 0.5.
        ZenmevelGUIManager.Instance.DeltaTimeSinceLastRepaint += Game.Instance.GameDeltaTime;
        if ( Game.Instance.GameDeltaTime > .5f )
            Game.Instance.GameDeltaTime = .5f;
        try
        {
            // A failed frame is logged, and the display update below still runs.
            Game.Instance.RunFrame();
        }
        catch (Exception e)
        {
            this.LogWritten("FixedUpdate: " + e.ToString(), e.StackTrace, LogType.Error, e);
        }

        try
        {
            // While loading, LoadingItems never drops below the snapshot. Example: a snapshot of
            // 150 sets it to 150, later snapshots of 40 leave it at 150, and a snapshot of 0 sets
            // it to 0, after which the next frame takes the normal display path. A fresh load of
            // 100 items or fewer never shows the loading display.
            if (Game.Instance.LoadingItems > 0 || StartingRemainingItems > 100)
            {
                if (Game.Instance.LoadingItems < StartingRemainingItems)
                    Game.Instance.LoadingItems = StartingRemainingItems;
                if (StartingRemainingItems == 0)
                    Game.Instance.LoadingItems = 0;
                Game.Instance.UpdateDisplay(false);
            }
            else
            {
                Game.Instance.LoadingItems = 0;
                Game.Instance.UpdateDisplay(true);
            }
        }
        catch (Exception e)
        {
            this.LogWritten("Update: " + e.ToString(), e.StackTrace, LogType.Error, e);
        }
    }

    private void OnPostRender()
    {
        // This counter is also increased when the game has not started, not only when focus is
        // lost.
        if (!Game.ApplicationHasFocus || !HasStarted || Game.Instance == null)
        {
          Game.NumberSkippedCallsWhileApplicationDoesNotHaveFocus ++;
            return;
        }

        if (Camera.current != Game.Instance.MainCameraCamera)
            return;

        // Resetting the counter lets ActuallyRender and OnGUI run again after they were throttled.
        Game.NumberUpdateCallsSinceLastPostRender = 0; //this says that our data might potentially be a stale frame behind
        //OK, we have some data, so do our rendering with the potentially slightly stale data
        DelayedRenderer.RenderAll(true);
    }

    /// <summary>
    /// Fallback render from Update: each call increases the counter that OnPostRender resets, so
    /// after 21 calls in a row without an OnPostRender, both this method and OnGUI stop until one
    /// arrives.
    /// </summary>
    private void ActuallyRender()
    {
        if (!Game.ApplicationHasFocus)
        {
            ++Game.NumberSkippedCallsWhileApplicationDoesNotHaveFocus;
            return;
        }

        if (!HasStarted || Game.Instance == null)
            return;
        if (Camera.current != Game.Instance.MainCameraCamera)
            return;

        if (Game.NumberUpdateCallsSinceLastPostRender > 20)
        {
            //too many Updates have gone by since the last time our OnPostRender was called.
            //do not trust our data, let rendering catch up first
            ++Game.NumberSkippedCallsWhileApplicationDoesNotHaveFocus;
            return;
        }

        ++Game.NumberUpdateCallsSinceLastPostRender;

        //this is used for debug output only
        if (Game.lastUpdateSecond != DateTime.Now.Second)
        {
            Game.lastUpdateSecond = DateTime.Now.Second;
            //this pushes the array one element along to keep all data, adding 1 for this latest second
            for (int i = Game.FramesPerSecond.Length - 1; i > 0; --i)
            {
                Game.FramesPerSecond[i] = Game.FramesPerSecond[i - 1];
            }

            Game.FramesPerSecond[0] = 0;
        }

        Game.FramesPerSecond[0]++;

        float total = 0f;
        float numSeconds = 0f;
        int num = 0;
        // Slot 0 is still partial and is left out, as are empty slots; with [5, 60, 58, 0, 0] the
        // average is 118 / 2 = 59.
        for (int i = 1; i < Game.FramesPerSecond.Length; ++i)
        {
            num = Game.FramesPerSecond[i];
            if (num == 0)
                continue;
            total += num;
            ++numSeconds;
        }

        if (numSeconds > 0f)
            Game.AverageFramesPerSecond = total / numSeconds;

        // The mouse is read again so the cursor is placed from the latest position.
        ZenmevelMouseInput.Instance.UpdateMouseLocationFromUpdate();

        DelayedRenderer.RepositionMouseCursor(); //we do this absolutely first, so that it happens as soon after the touch event is processed as absolutely possible
        DelayedRenderer.RenderAll(false); //OnPostRender isn't always called. So, until timing is figured out, use it to render a potentially stale frame if we have to
    }

    void OnApplicationPause()
    {
    }

    void OnApplicationFocus()
    {
        // Nothing in this file sets the focus flag to false; resetting the counter starts the
        // 20-call input hold-off again.
        Game.ApplicationHasFocus = true;
        Game.OnGUICallsSinceApplicationLastGotFocus = 0;
    }

    void OnApplicationQuit()
    {
        Debug.Log("Saving everything as we exit...");
        // Only a single-player game or a server with a loaded world saves; the world is saved only
        // while running, but the filesystem lock is released in every case that reaches here.
        if (Game.Instance != null && (Game.Instance.ProcessMode == ProcessMode.SinglePlayer || Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            && World.Instance != null)
        {
            
            if (Game.Instance.RunStatus == RunStatus.Running)
                World.Instance.SaveEverythingRightNow();
            World.Instance.ReleaseFilesystemLock();
            //if we are showing an error-related shutdown, the player can decide whether they want to save or not. we won't mess it up just because they exited
            
        }
    }
}
