using System;
using UnityEngine;

/// <summary>
/// Does what the engine's scene does: a camera object carrying MainCameraLogic, with the skin and
/// styles that the scene gives it, and an object named "audio" that the game copies for its sound
/// objects; then runs the engine's frame loop. "--frames N" ends the loop after N frames.
/// </summary>
public static class Program
{
    public static int Main( string[] args )
    {
        int frames = 0;
        int index = Array.IndexOf( args, "--frames" );
        if ( index >= 0 && index + 1 < args.Length )
            frames = int.Parse( args[index + 1] );
        SetUpScene();
        return EngineLoop.Run( frames );
    }

    public static MainCameraLogic SetUpScene()
    {
        GameObject audio = new GameObject( "audio" );
        audio.AddComponent<AudioSource>();

        GameObject cameraObject = new GameObject( "Main Camera" );
        cameraObject.AddComponent<Camera>();
        MainCameraLogic logic = cameraObject.AddComponent<MainCameraLogic>();
        logic.CurrentSkin = new GUISkin();
        logic.StyleLightNormal = new GUIStyle();
        logic.StyleLightNormalNowrap = new GUIStyle();
        logic.StyleLightSmall = new GUIStyle();
        logic.StyleBlackSemiSmall = new GUIStyle();
        logic.StyleBlackSmall = new GUIStyle();
        logic.StyleBlackTiny = new GUIStyle();
        logic.StyleBlackSemiTiny = new GUIStyle();
        logic.StyleChatText = new GUIStyle();
        return logic;
    }
}
