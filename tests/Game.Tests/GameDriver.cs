using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Starts the game in this process as the start program does, in a folder of its own, and drives
/// it through the engine stand-in's input: frames, clicks on the controls where they were last
/// drawn, keys and typed text.
/// </summary>
public static class GameDriver
{
    public static string RepositoryRoot;
    public static string WorkFolder;
    public static string AppDataFolder;
    private static bool started;

    public static void Start()
    {
        if ( started )
            return;
        started = true;
        RepositoryRoot = FindRepositoryRoot();
        WorkFolder = Path.Combine( Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString( "N" ) );
        CopyFolder( Path.Combine( RepositoryRoot, "RuntimeData" ), Path.Combine( WorkFolder, "RuntimeData" ) );
        Environment.CurrentDirectory = WorkFolder;
        Environment.SetEnvironmentVariable( "XDG_DATA_HOME", Path.Combine( WorkFolder, "appdata" ) );
        AppDataFolder = Path.Combine( WorkFolder, "appdata", "Zenmevel" );
        EngineLoop.SimulatedFrameSeconds = 1f / 60;
        Program.SetUpScene();
        if ( !RunUntil( () => MainMenu.Instance.ShouldBeDrawnNextGUIFrame && FindButton( MainMenu.Instance, Language.Current.GetValue( "MainMen_btnSinglePlayer" ) ) != null, 600 ) )
            throw new Exception( "the main menu did not come up" );
        RunFrames( 30 );
    }

    public static string FindRepositoryRoot()
    {
        foreach ( AssemblyMetadataAttribute attribute in typeof( GameDriver ).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>() )
            if ( attribute.Key == "RepositoryRoot" )
                return attribute.Value;
        throw new Exception( "the build did not record the repository root" );
    }

    public static void CopyFolder( string From, string To )
    {
        Directory.CreateDirectory( To );
        foreach ( string file in Directory.GetFiles( From ) )
            File.Copy( file, Path.Combine( To, Path.GetFileName( file ) ), true );
        foreach ( string folder in Directory.GetDirectories( From ) )
            CopyFolder( folder, Path.Combine( To, Path.GetFileName( folder ) ) );
    }

    public static void RunFrames( int Count )
    {
        for ( int i = 0; i < Count; i++ )
            EngineLoop.RunFrame();
    }

    public static bool RunUntil( Func<bool> Condition, int MaxFrames )
    {
        for ( int i = 0; i < MaxFrames; i++ )
        {
            if ( Condition() )
                return true;
            EngineLoop.RunFrame();
        }
        return Condition();
    }

    public static List<AbstractZenmevelControl> Controls( AbstractZenmevelWindow Window )
    {
        List<AbstractZenmevelControl> result = new List<AbstractZenmevelControl>();
        for ( Type type = Window.GetType(); type != null; type = type.BaseType )
            foreach ( FieldInfo field in type.GetFields( BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly ) )
            {
                if ( typeof( AbstractZenmevelControl ).IsAssignableFrom( field.FieldType ) )
                    result.Add( (AbstractZenmevelControl)field.GetValue( Window ) );
                else if ( field.GetValue( Window ) is System.Collections.IEnumerable list && !( field.GetValue( Window ) is string ) )
                    foreach ( object item in list )
                        if ( item is AbstractZenmevelControl control )
                            result.Add( control );
                        else if ( item is System.Collections.IEnumerable inner && !( item is string ) )
                            foreach ( object innerItem in inner )
                                if ( innerItem is AbstractZenmevelControl innerControl )
                                    result.Add( innerControl );
            }
        result.RemoveAll( control => control == null );
        return result;
    }

    public static ZenmevelButton FindButton( AbstractZenmevelWindow Window, string Text )
    {
        foreach ( AbstractZenmevelControl control in Controls( Window ) )
            if ( control is ZenmevelButton button && button.IsVisible && button.GetText() == Text )
                return button;
        return null;
    }

    /// <summary>
    /// The world's button in the main menu's world list, paging forward while it is on a later page.
    /// </summary>
    public static ZenmevelButton FindWorldButton( string Name )
    {
        string forwardFormat = Language.Current.GetValue( "MainMen_btnLoadWorldForward" );
        string forwardEnd = forwardFormat.Substring( forwardFormat.LastIndexOf( '}' ) + 1 );
        for ( int page = 0; page < 50; page++ )
        {
            ZenmevelButton world = null;
            if ( RunUntil( () => ( world = FindButton( MainMenu.Instance, Name ) ) != null && DrawnBounds( world ).width > 0, 10 ) )
                return world;
            ZenmevelButton forward = Controls( MainMenu.Instance ).OfType<ZenmevelButton>()
                .FirstOrDefault( button => button.IsVisible && button.GetText().EndsWith( forwardEnd ) && DrawnBounds( button ).width > 0 );
            if ( forward == null )
                return null;
            Click( forward );
        }
        return null;
    }

    public static Rect DrawnBounds( AbstractZenmevelControl Control )
    {
        for ( Type type = Control.GetType(); type != null; type = type.BaseType )
        {
            FieldInfo field = type.GetField( "lastAdjustedScreenBounds", BindingFlags.Instance | BindingFlags.NonPublic );
            if ( field != null )
                return (Rect)field.GetValue( Control );
        }
        throw new Exception( Control.GetType() + " keeps no drawn bounds" );
    }

    public static void ClickAt( float X, float YFromTop )
    {
        Input.SetMousePosition( X, Screen.height - YFromTop );
        RunFrames( 1 );
        Input.PressMouseButton( 0 );
        RunFrames( 1 );
        Input.ReleaseMouseButton( 0 );
        RunFrames( 3 );
    }

    public static void Click( AbstractZenmevelControl Control )
    {
        Rect bounds = DrawnBounds( Control );
        if ( bounds.width <= 0 )
            throw new Exception( "the control was not drawn" );
        if ( Control.GetType().IsGenericType && Control.GetType().GetGenericTypeDefinition() == typeof( ZenmevelSingleSelectDropdown<> ) )
            WaitOut( ZenmevelGUIManager.Instance.LastDropdownExpandedChangedTime, 200 );
        ClickAt( bounds.x + bounds.width / 2, bounds.y + bounds.height / 2 );
    }

    /// <summary>
    /// A real wait until more than the milliseconds of wall-clock time have passed since the time, as a
    /// player's clicks are spaced where the game takes no click sooner (a dropdown none within 200 ms
    /// of the last opening or closing of one).
    /// </summary>
    public static void WaitOut( DateTime Since, int Milliseconds )
    {
        while ( ( DateTime.Now - Since ).TotalMilliseconds <= Milliseconds )
            System.Threading.Thread.Sleep( 10 );
    }

    public static void Click( AbstractZenmevelWindow Window, string LanguageKey )
    {
        string text = Language.Current.GetValue( LanguageKey );
        ZenmevelButton button = null;
        RunUntil( () => ( button = FindButton( Window, text ) ) != null && DrawnBounds( button ).width > 0, 60 );
        if ( button == null )
            throw new Exception( "no button '" + text + "' in " + Window.GetType() );
        Click( button );
    }

    public static void PressKey( KeyCode Key )
    {
        Input.PressKey( Key );
        RunFrames( 1 );
        Input.ReleaseKey( Key );
        RunFrames( 2 );
    }

    public static void TypeText( string Text )
    {
        Input.TypeText( Text );
        RunFrames( 2 );
    }

    /// <summary>
    /// From the main menu (any display): Single Player, Create New World, the name typed
    /// over the suggested one, OK, the centre character of the picker; then frames until that
    /// character stands in its chunk and the game runs with no loading or transition pending
    /// (IsInChunk). The world's files are written by the game's own periodic save and by the quit
    /// in ReturnToMainMenu. Throws when a step does not come. Another start type is picked in the
    /// popup's dropdown.
    /// </summary>
    public static void CreateWorld( string Name, GameStartType StartType = GameStartType.Normal )
    {
        OpenSinglePlayerMenu();
        Click( MainMenu.Instance, "MainMen_btnCreateNewWorld" );
        if ( !RunUntil( () => StartNewWorldPopup.Instance.ShouldBeDrawnNextGUIFrame, 60 ) )
            throw new Exception( "the new world popup did not open" );
        RunFrames( 10 );
        for ( int i = ( (ZenmevelTextbox)ZenmevelGUIManager.Instance.ActiveTextbox ).GetText().Length; i > 0; i-- )
            PressKey( KeyCode.Backspace );
        TypeText( Name );
        if ( StartType != GameStartType.Normal )
            Choose( Controls( StartNewWorldPopup.Instance ).OfType<ZenmevelSingleSelectDropdown<GameStartType>>().First(), (int)StartType );
        Click( StartNewWorldPopup.Instance, "OK" );
        if ( !RunUntil( () => PickNewCharacterMenu.Instance.ShouldBeDrawnNextGUIFrame, 600 ) )
            throw new Exception( "the character picker did not open" );
        RunFrames( 30 );
        ZenmevelButton[] portraits = (ZenmevelButton[])typeof( PickNewCharacterMenu ).GetField( "buttons", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( PickNewCharacterMenu.Instance );
        Click( portraits[ 2 ] );
        if ( !RunUntil( IsInChunk, 6000 ) )
            throw new Exception( "the character of world '" + Name + "' did not come to stand in a chunk" );
    }

    /// <summary>
    /// Opens the dropdown with a click, then clicks the item at Index where its open list drew it.
    /// </summary>
    public static void Choose( AbstractZenmevelControl Dropdown, int Index )
    {
        Click( Dropdown );
        object list = Dropdown.GetType().GetField( "Popup", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( Dropdown );
        Rect item = ( (List<Rect>)list.GetType().GetField( "itemLastRects", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( list ) )[ Index ];
        ClickAt( item.x + item.width / 2, item.y + item.height / 2 );
    }

    /// <summary>
    /// Back on the main menu until its outer display (Single Player, Settings...) shows.
    /// </summary>
    public static void ShowOuterMainMenu()
    {
        string singlePlayer = Language.Current.GetValue( "MainMen_btnSinglePlayer" );
        for ( int i = 0; i < 3 && FindButton( MainMenu.Instance, singlePlayer ) == null; i++ )
            Click( MainMenu.Instance, "MainMen_btnBackToMainMenu" );
    }

    public static void OpenSinglePlayerMenu()
    {
        ShowOuterMainMenu();
        Click( MainMenu.Instance, "MainMen_btnSinglePlayer" );
    }

    /// <summary>
    /// True while the local character (not the just-created placeholder) is in a chunk, the game
    /// runs and nothing is loading or fading.
    /// </summary>
    public static bool IsInChunk()
    {
        GameEntity character = Game.Instance.LocalPlayerAccount == null ? null : Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
        return Game.Instance.RunStatus == RunStatus.Running && character != null && character.CurrentChunk != null
            && character.TypeData.Type != GameEntityType.PlayerJustCreatedAccountIntermediateState
            && Game.Instance.LoadingItems <= 0 && Game.Instance.QueuedCrossChunkEffects.Count == 0 && !MainMenu.Instance.ShouldBeDrawnNextGUIFrame;
    }

    /// <summary>
    /// From in a game: frames until any crossing to another chunk has ended (the game takes no
    /// keys while it fades), then Escape (up to five times, as open windows take it first: a
    /// settlement's NPC list takes four) opens the escape menu, then Exit, Quit (which saves the
    /// world) and the confirmation; then frames until the main menu shows and takes input, and
    /// Back there until its outer display shows. Throws when the escape menu does not open.
    /// </summary>
    public static void ReturnToMainMenu()
    {
        RunUntil( () => Game.Instance.QueuedCrossChunkEffects.Count == 0, 600 );
        for ( int i = 0; i < 5 && !EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame; i++ )
            PressKey( KeyCode.Escape );
        // A hidden window's buttons still count as visible where they were last drawn, so clicks on
        // the escape menu's and the confirmation's buttons would land on whatever is drawn there now.
        if ( !EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame )
            throw new Exception( "the escape menu did not open" );
        if ( FindButton( EscapeMenu.Instance, Language.Current.GetValue( "EscapeMen_System_Quit" ) ) == null )
            Click( EscapeMenu.Instance, "EscapeMen_btnExit" );
        Click( EscapeMenu.Instance, "EscapeMen_System_Quit" );
        Click( ConfirmPopup.Instance, "ReallyQuitYes" );
        if ( !RunUntil( () => MainMenu.Instance.ShouldBeDrawnNextGUIFrame, 600 ) )
            throw new Exception( "the main menu did not come back" );
        RunFrames( 30 );
        ShowOuterMainMenu();
    }
}
