/*
 * Wraps native Steam functions loaded from SteamInterfaceLibrary through Cdecl P/Invoke.
 * Initialize sets IsRunning; nearly every wrapper returns early or false when it is false and
 * swallows exceptions from the native call. PerCycleCheck drives the native callbacks and a stats
 * state machine: GetCurrentStats marks a request as pending, and once valid stats arrive
 * HasLoadedStats is set and achievements are read and synced. Trial mode blocks achievement and
 * leaderboard writes.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using UnityEngine;

internal class Steamworks
{
    public const string SteamInterfaceLibrary = "AVWWST";

    /// <summary>
    /// Set only by Initialize and cleared by Shutdown.
    /// </summary>
    public static bool IsRunning = false;
    public static string PersonaName = "";

    #region steam callbacks

    [DllImport( Steamworks.SteamInterfaceLibrary, CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
    private static extern int InitSteam();

    public static void Initialize()
    {
        try
        {
            // Only a native return value of 1 counts as success; a thrown exception is logged and
            // leaves IsRunning unchanged.
            IsRunning = Steamworks.InitSteam() == 1;
        }
        catch ( Exception e )
        {
            Debug.Log( e.ToString() );
        }
    }

    [DllImport( Steamworks.SteamInterfaceLibrary, EntryPoint = "GetIsSubscribedApp", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
    private static extern void InitData();

    [DllImport( Steamworks.SteamInterfaceLibrary, CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
    private static extern int GetIsSubscribedApp();

    [DllImport( Steamworks.SteamInterfaceLibrary, CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
    private static extern String GetSteamPersona();

    /// <summary>
    /// Returns an empty string on success; failure text is returned only when IsSteamVersion is
    /// true, so other builds get an empty string either way. The steps run in order: subscription
    /// check (skipped in trial), persona name, InitData, then the login message.
    /// </summary>
    public static String RunningCheck()
    {
        if ( !IsRunning )
            return Game.Instance.IsSteamVersion ? "InitSteam Failed!" : "";
        if ( !Game.Instance.IsTrialModeEffective )
        {
            //we can only do this in the full, in the trial version we're always used as a friend
            if ( !( GetIsSubscribedApp() == 1 ) )
            {
                Debug.Log( "IsSubscribedApp Failed" );
                return Game.Instance.IsSteamVersion ? "IsSubscribedApp Failed" : "";
            }
        }
        if ( IsRunning )
            PersonaName = GetSteamPersona();
        try
        {
            InitData();
        }
        catch ( Exception e )
        {
            Debug.Log( e.ToString() );
            return Game.Instance.IsSteamVersion ? "InitData Failed" : "";
        }

        ZenmevelGUIManager.Instance.AddLocalMessage( "Steam User logged in: " + PersonaName, ColorMath.White );
        return "";
    }

    [DllImport( Steamworks.SteamInterfaceLibrary, CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
    private static extern void ShutdownSteam();

    /// <summary>
    /// Clears IsRunning before the native call so that later wrappers stop even if shutdown throws.
    /// </summary>
    public static void Shutdown()
    {
        if ( !IsRunning )
            return;
        IsRunning = false;
        try
        {
            ShutdownSteam();
        }
        catch ( Exception )
        {
        }
    }

    [DllImport( Steamworks.SteamInterfaceLibrary, CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
    private static extern void RunCallbacks();
    #endregion
    #region Stats and Achievements

    /// <summary>
    /// IsGettingStats marks a pending request and HasLoadedStats a completed one; PerCycleCheck
    /// moves between them.
    /// </summary>
    static bool IsGettingStats = false;
    public static bool HasLoadedStats = false;
    [DllImport( Steamworks.SteamInterfaceLibrary, CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
    private static extern void RequestCurrentStats();

    /// <summary>
    /// Allows at most one request in flight and none after loading; on an exception the pending
    /// flag is cleared so the next PerCycleCheck tries again.
    /// </summary>
    public static void GetCurrentStats()
    {
        if ( !IsRunning || IsGettingStats || HasLoadedStats )
            return;
        IsGettingStats = true;
        try
        {
            RequestCurrentStats();
        }
        catch ( Exception )
        {
            IsGettingStats = false;
        }
    }

    [DllImport( Steamworks.SteamInterfaceLibrary, EntryPoint = "GetHasValidStats", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
    private static extern int GetHasValidStatsInternal();

    public static bool GetHasValidStats()
    {
        if ( !IsRunning )
            return false;
        try
        {
            return GetHasValidStatsInternal() == 1;
        }
        catch ( Exception )
        {
            return false;
        }
    }
    [DllImport( Steamworks.SteamInterfaceLibrary, EntryPoint = "SetAchievement", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
    private static extern void SetAchievementInternal( String AchievementName );
    public static void SetAchievement( String AchievementName )
    {
        if ( !IsRunning || Game.Instance.IsTrialModeEffective )
            return;
        try
        {
            SetAchievementInternal( AchievementName );
        }
        catch ( Exception )
        {
        }
    }

    [DllImport( Steamworks.SteamInterfaceLibrary, EntryPoint = "FinishSetAchievements", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
    private static extern void FinishSetAchievementsInternal();
    public static void FinishSetAchievements()
    {
        if ( !IsRunning || Game.Instance.IsTrialModeEffective )
            return;
        try
        {
            FinishSetAchievementsInternal();
        }
        catch ( Exception )
        {
        }
    }

    public static bool IsRunningAchievements
    {
        get
        {
            if ( IsRunning && !Game.Instance.IsTrialModeEffective )
                return true;
            return false;
        }
    }

    [DllImport( Steamworks.SteamInterfaceLibrary, EntryPoint = "GetAchievement", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
    private static extern int GetAchievementInternal( String AchievementName );

    /// <summary>
    /// Always false until HasLoadedStats is set, so it is only meaningful once the stats have
    /// arrived.
    /// </summary>
    public static bool GetAchievement( String AchievementName )
    {
        if ( !IsRunning || !HasLoadedStats || Game.Instance.IsTrialModeEffective )
            return false;
        try
        {
            return GetAchievementInternal( AchievementName ) == 1;
        }
        catch ( Exception )
        {
            return false;
        }
    }

    [DllImport( Steamworks.SteamInterfaceLibrary, EntryPoint = "GetIsOverlayActive", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
    private static extern int GetIsOverlayActiveInternal();

    /// <summary>
    /// Cached value refreshed by PerCycleCheck, while GetIsOverlayActive queries the native side
    /// directly.
    /// </summary>
    public static bool IsOverlayActive = false;
    public static bool GetIsOverlayActive()
    {
        if ( !IsRunning )
            return false;
        try
        {
            return GetIsOverlayActiveInternal() == 1;
        }
        catch ( Exception )
        {
            return false;
        }
    }

    [DllImport( Steamworks.SteamInterfaceLibrary, EntryPoint = "LogScoreToLeaderboard", CallingConvention = CallingConvention.Cdecl ), SuppressUnmanagedCodeSecurity]
    private static extern void LogScoreToLeaderboardInternal( String Scoreboard, int Score );

    public static void LogScoreToLeaderboard( String Scoreboard, long Score )
    {
        if ( !IsRunning || Game.Instance.IsTrialModeEffective )
            return;
        try
        {
            var IntScore = 0;
            // Clamps the long to the int range the native call takes: 5,000,000,000 becomes
            // 2,147,483,647.
            if ( Score > Int32.MaxValue )
                IntScore = Int32.MaxValue;
            else if ( Score < Int32.MinValue )
                IntScore = Int32.MinValue;
            else
                IntScore = Convert.ToInt32( Score );
            LogScoreToLeaderboardInternal( Scoreboard, IntScore );
        }
        catch ( Exception )
        {
        }
    }

    /// <summary>
    /// PerCycleCheck does nothing until at least 500 ms have passed since this value.
    /// </summary>
    public static DateTime LastChecked = DateTime.Now;
    public static void PerCycleCheck()
    {
        if ( !IsRunning )
            return;
        if ( ( DateTime.Now - LastChecked ).TotalMilliseconds < 500 )
            return;
        if ( Game.Instance == null || Game.Instance.GameSettings == null )
            return;
        // Callbacks run before the overlay and stats are read, so results from earlier native
        // requests are already applied.
        RunCallbacks();
        IsOverlayActive = GetIsOverlayActive();
        if ( IsGettingStats )
        {
            if ( GetHasValidStats() )
            {
                // HasLoadedStats must be set before the loop, or GetAchievement would return false
                // for every entry.
                HasLoadedStats = true;
                IsGettingStats = false;
                // The map is rebuilt from Steam's values, covering only achievements marked for
                // display.
                Game.Instance.GameSettings.CompletedAchievementsSteam.Clear();
                foreach ( var Achievement in Achievement.Achievements.Values )
                {
                    if ( !Achievement.IsToBeDisplayed )
                        continue;
                    if ( GetAchievement( Achievement.Type.ToString() ) )
                        Game.Instance.GameSettings.CompletedAchievementsSteam[Achievement.Type] = true;
                    else
                    {
                        //we might already have it but not have synced it up to steam, see if we need to do that
                        if ( Game.Instance.GameSettings.AllTimeStatistics != null && Game.Instance.GameSettings.AllTimeStatistics.Achievements != null
                            && Game.Instance.GameSettings.AllTimeStatistics.Achievements.ContainsKey( Achievement.Type ) )
                        {
                            // Earned locally but not reported on Steam, so it is pushed now; its
                            // CompletedAchievementsSteam entry is not set in this pass.
                            SetAchievement( Achievement.Type.ToString() );
                            ZenmevelGUIManager.Instance.AddLocalMessage( "Set " + Achievement.Type, ColorMath.White );
                        }
                    }
                }
            }
        }
        else
        {
            // Starts a request when none is pending and nothing is loaded yet.
            if ( !HasLoadedStats )
                GetCurrentStats();
        }
    }
    #endregion
}
