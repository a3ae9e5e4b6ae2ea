/*
 * Builds one record per MusicType that holds the music file paths for that type, and sorts boss
 * themes into surface, underground and interior pools. Initialize fills Lookup once, and each
 * constructor chooses its paths by type and then adds itself to the static boss lists. On a
 * multiplayer server, entries keep empty path lists and join no pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

public class MusicTypeData
{
    public static List<MusicTypeData> SurfaceBossMusic = new List<MusicTypeData>();
    public static List<MusicTypeData> UndergroundBossMusic = new List<MusicTypeData>();
    public static List<MusicTypeData> InteriorBossMusic = new List<MusicTypeData>();

    /// <summary>
    /// Indexed by (int)MusicType and sized by MusicType.Length.
    /// </summary>
    public static MusicTypeData[] Lookup = new MusicTypeData[(int)MusicType.Length];
    
    private static bool HasInitialized = false;


    public MusicType Type;
    public List<string> MusicList = new List<string>();
    public List<string> MusicRemainingList = new List<string>();


    public MusicTypeData(MusicType Type)
    {
        this.Type = Type;

        //if this is the server, we dont need music
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            return; 

        switch (this.Type)
        {
            case MusicType.None:
                break;
            case MusicType.TitleTheme:
                this.MusicList.Add(Configuration.CurrentDirectory + "Music/TitleTheme.ogg");
                break;
            case MusicType.IntroMission:
                this.MusicList.Add(Configuration.CurrentDirectory + "Music/Ingame/IntroMission.ogg");

                break;  
            case MusicType.Ocean:
                this.MusicList.Add(Configuration.CurrentDirectory + "Music/Ingame/Ocean1.ogg");
                this.MusicList.Add(Configuration.CurrentDirectory + "Music/Ingame/Ocean2.ogg");
                break;

            default:

                this.MusicList.Add(Configuration.CurrentDirectory + "Music/Ingame/" + this.Type + ".ogg");

                // get variations
                int variation = 2;
                string file = "";

                // Checks variations numbered 2 through 10 in order and stops at the first missing
                // file. If 2 and 3 exist but 4 does not, 5 is never checked.
                while (variation <= 10)
                {
                    file = Configuration.CurrentDirectory + "Music/Ingame/Variations/" + this.Type + variation + ".ogg";

                    if (File.Exists(file))
                        MusicList.Add(file);
                    else
                        break;

                    variation++;
                }

                break;
        }

        switch (this.Type)
        {
            // OverlordBattle is the one type placed in all three pools.
            case MusicType.OverlordBattle:
                SurfaceBossMusic.Add(this);
                UndergroundBossMusic.Add(this);
                InteriorBossMusic.Add(this);
                break; 
            case MusicType.UndergroundBossBattle:
                UndergroundBossMusic.Add(this);
                break;
        }
    }

    public static void Initialize()
    {
        // Makes repeat calls do nothing. Without this, the constructors would add duplicate
        // entries to the static boss lists.
        if (HasInitialized)
            return;

        HasInitialized = true;
        
        for (MusicType m = MusicType.None; (int)m < Lookup.Length; m++)
            Lookup[(int)m] = new MusicTypeData(m);
    }
    
}
