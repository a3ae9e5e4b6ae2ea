/*
 * Collects the selectable screen resolutions once per run. It takes the modes Unity reports first,
 * marking each as definitely supported with " *" after its name, and then adds a fixed list.
 * Anything under 800x600 and any width-height pair already seen is skipped. The results go into a
 * list sorted by size and into a dictionary keyed by "WxH". BestMatchingAvailableNativeResolution
 * is not assigned here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScreenResolutionData {
    public static List<ScreenResolutionData> List = new List<ScreenResolutionData>();
    public static Dictionary<string, ScreenResolutionData> Dictionary = new Dictionary<string, ScreenResolutionData>();
    public static ScreenResolutionData BestMatchingAvailableNativeResolution = null;
    private static bool HasInitialized = false;

    public string Name = "";
    public string Key = "";
    public int Width = 0;
    public int Height = 0;
    public int TotalPixels = 0;
    public bool IsDefinitelySupported = false;

    public ScreenResolutionData( int Width, int Height, bool IsDefinitelySupported ) {
        this.Width = Width;
        this.Height = Height;
        this.TotalPixels = this.Width * this.Height;
        this.IsDefinitelySupported = IsDefinitelySupported;
        // The key, for example "1280x720", is what deduplicates entries. Because the device loop
        // runs first, a reported mode wins over an identical predefined one and keeps its " *"
        // mark.
        this.Key = this.Width + "x" + this.Height;
        this.Name = this.Key + ( this.IsDefinitelySupported ? " *" : "" );
    }

    public static void Initialize() {
        if ( HasInitialized )
            return;
        HasInitialized = true;

        ScreenResolutionData ToUse;
        foreach ( Resolution res in Screen.resolutions ) {
            // Skips the mode if either dimension is too small, so 1024x576 is rejected even though
            // its width passes.
            if ( res.height < 600 || res.width < 800 )
                continue;
            ToUse = new ScreenResolutionData( res.width, res.height, true );
            if ( Dictionary.ContainsKey( ToUse.Key ) )
                continue;
            Dictionary.Add( ToUse.Key, ToUse );
            List.Add( ToUse );
        }
        foreach ( int[] res in DefinedResolutions ) {
            if ( res[1] < 600 || res[0] < 800 )
                continue;
            ToUse = new ScreenResolutionData( res[0], res[1], false );
            if ( Dictionary.ContainsKey( ToUse.Key ) )
                continue;
            Dictionary.Add( ToUse.Key, ToUse );
            List.Add( ToUse );
        }

        ScreenResolutionData.SortListOfResolutions( List );
    }

    private static void SortListOfResolutions( List<ScreenResolutionData> ListToSort ) {
        // Sorts ascending by total pixels, breaking ties by height and then width. For example,
        // 1280x600 (768000 pixels) comes before 1024x768 (786432 pixels).
        ListToSort.Sort( delegate( ScreenResolutionData s1, ScreenResolutionData s2 ) {
            int Compared = s1.TotalPixels.CompareTo( s2.TotalPixels );
            if ( Compared != 0 )
                return Compared;
            Compared = s1.Height.CompareTo( s2.Height );
            if ( Compared != 0 )
                return Compared;
            Compared = s1.Width.CompareTo( s2.Width );
            return Compared;
        } );
    }

    /// <summary>
    /// Each entry is { width, height }. All of them are checked against the same 800x600 minimum as
    /// device modes.
    /// </summary>
    public static int[][] DefinedResolutions = new int[][] {
        new int[] { 800, 600 },
        new int[] { 1024, 600 },
        new int[] { 1024, 768 },
        new int[] { 1280, 600 },
        new int[] { 1280, 720 },
        new int[] { 1280, 768 },
        new int[] { 1280, 960 },
        new int[] { 1280, 1024 },
        new int[] { 1400, 1050 },
        new int[] { 1680, 1050 }
    };
}
