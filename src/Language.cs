/*
 * Loads localized text from XML files into per-instance string tables and returns values by ID,
 * writing missing files, bad nodes and missing keys to an error file. Each instance first reads a
 * file under Language/trans that does not depend on the language name, then the language's own
 * file, which once a trans file has loaded only fills IDs still absent. Initialize must run first:
 * it sets the error-file path, builds the main table and eight tip tables, and then
 * InitializeFromCurrent copies fixed UI strings into static fields, removing each one from the
 * main table as it is read.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using UnityEngine;
using Zenmevel.Universal;


public class Language
{
    /// <summary>
    /// Main table built by Initialize; it is null until then, so InitializeFromCurrent or any
    /// Current lookup made earlier throws a NullReferenceException.
    /// </summary>
    public static Language Current = null;
    /// <summary>
    /// Initialize sets this only while it is still empty, so a path assigned before Initialize is
    /// kept.
    /// </summary>
    public static string LanguageErrorsFile = "";
    /// <summary>
    /// Running total across every instance and every file, counted only while
    /// Game.Instance.TestMode is on; nothing here resets it.
    /// </summary>
    public static int WordsLoaded = 0;

    /// <summary>
    /// These static strings stay empty until InitializeFromCurrent fills them from Current.
    /// </summary>
    public static string NoneSelected = "";
    public static string LoadingImage = "";
    /// <summary>
    /// Each tip table is a separate instance loaded from its own file name, with its own error
    /// bookkeeping.
    /// </summary>
    public static Language CurrentTips_Environ = null;
    public static Language CurrentTips_Crafting = null;
    public static Language CurrentTips_Expeditions = null;
    public static Language CurrentTips_Overlords = null;
    public static Language CurrentTips_CharacterProgression = null;
    public static Language CurrentTips_CivilizationProgress = null;
    public static Language CurrentTips_MultiplayerGeneralCommands = null;
    public static Language CurrentTips_MultiplayerAdminCommands = null;
    public static string Start_version = "";
    public static string Start_server = "";
    public static string Start_client = "";
    public static string Start_host = "";
    public static string Start_trial = "";
    public static string Start_trial_expansion = "";
    public static string Start_Steam = "";
    public static string ConnectionLost = "";
    public static string DirectlyControlledCharacterHUD_RegionLevel = "";
    public static string HUDManagementAndPlanning = "";
    public static string EnemyHealth_TierWithYellow = "";
    public static string EnemyHealth_TierWithRed = "";
    public static string EnemyHealth_TierWithGreen = "";
    public static string DirectlyControlledCharacterHUD_Depth = "";
    public static string DirectlyControlledCharacterHUD_Elevation = "";
    public static string DirectlyControlledCharacterHUD_Floor = "";
    public static string DirectlyControlledCharacterHUD_DistanceFromWorldMap = "";
    public static string RegionMapTitle = "";
    public static string DungeonMapTitle = "";
    public static string FPS = "";
    public static string MetersAbbrev = "";
    public static string HoursAbbrev = "";
    public static string MinutesAbbrev = "";
    public static string SecondsAbbrev = "";
    public static string MillisecondsAbbrev = "";
    public static string MissionOtherTier = "";
    public static string MissionSameTier = "";
    public static string GuardianPowerMission = "";
    public static string WorldMapVisited = "";
    public static string WorldMapWindstorm = "";
    public static string WorldMapTurbulent = "";
    
    public static string FoundUpdates = "";
    public static string Official = "";
    public static string Beta = "";


    /// <summary>
    /// Hands out the live internal table, not a copy, so entries added or removed through it change
    /// what every lookup below returns.
    /// </summary>
    public Dictionary<string,string> Dictionary
    { 
        get 
        { 
            return valuesDictionary; 
        } 
    }

    public string LanguageName = "";
    public string LanguageFile = "";

    /// <summary>
    /// True once the language-specific file parsed as XML; it stays false if that file is missing
    /// or fails to load.
    /// </summary>
    public bool WasFileOpened = false;

    private Dictionary<string, string> valuesDictionary = new Dictionary<string, string>();
    /// <summary>
    /// Per-instance record of IDs already reported. GetValue, GetValueOnce and
    /// LogUselessLocaKeyIfExists all share it, so an ID reported by one of them is never written
    /// again by any of them.
    /// </summary>
    private Dictionary<string, bool> missingValues = new Dictionary<string, bool>();

    /// <summary>
    /// Once set, later loads into this instance switch from adding every node to filling only the
    /// IDs not yet present.
    /// </summary>
    public bool HasLoadedTrans = false;

    public Language( string LanguageName, string LanguageFile )
    {
        this.LanguageName = LanguageName;
        this.LanguageFile = LanguageFile;

        // If transonly.txt exists, the language-specific file is skipped entirely and only trans
        // text is loaded.
        bool TransOnly = File.Exists( Configuration.CurrentDirectory + "Language/trans/transonly.txt" );
        // The trans file is read first so that its entries take precedence over the language file
        // for the same ID.
        OpenLanguageFile( true );
        if ( !TransOnly )
            OpenLanguageFile( false );
    }

    public Language( string LanguageName, string LanguageFile, bool IncludeInUILess )
    {
        this.LanguageName = LanguageName;
        this.LanguageFile = LanguageFile;

        // In UI-less mode a table that has not opted in stays empty, so every GetValue on it
        // returns the missing-localization placeholder.
        if ( Game.IsUILess && !IncludeInUILess )
            return;

        bool TransOnly = File.Exists( Configuration.CurrentDirectory + "Language/trans/transonly.txt" );
        // Expansion number 0 selects the unprefixed file names.
        OpenLanguageFile( 0, true );
        if ( !TransOnly )
            OpenLanguageFile( 0, false );
    }

    private void OpenLanguageFile( bool Trans )
    {
        string FilePath;
        if ( Trans )
            FilePath = Configuration.CurrentDirectory + "Language/trans/" + this.LanguageFile + ".xml";
        else
            FilePath = Configuration.CurrentDirectory + "Language/" + this.LanguageName + "/" + this.LanguageFile + ".xml";

        // A missing trans file is silent because it is optional; only a missing language-specific
        // file is reported.
        if ( !File.Exists( FilePath ) )
        {
            if ( !Trans )
                Configuration.WriteToErrorFile( LanguageErrorsFile, "Missing file", FilePath );
            
            return;
        }
        XmlDocument XDoc = null;
        XmlElement XRoot = null;
        try
        {
            XDoc = new XmlDocument();
            XDoc.Load( FilePath );
            XRoot = XDoc.DocumentElement;
        } catch
        {
            if ( !Trans )
                Configuration.WriteToErrorFile( LanguageErrorsFile, "Error Opening file", FilePath );
            return;
        }

        // The flags are set as soon as the XML parses, even if the root element is absent or
        // contains no ln elements.
        if ( Trans )
            this.HasLoadedTrans = true;
        else
            this.WasFileOpened = true;

        if ( XRoot == null )
        {
            Configuration.WriteToErrorFile( LanguageErrorsFile, "Missing root xml element in file", FilePath );
        }
        else
        {
            // These separators are used only for the TestMode word count, e.g. "Hello,
            // world-wide." splits into Hello, world and wide, which counts as 3.
            char[] delims = new char[] {' ', '.', ',', '-'};
            // GetElementsByTagName matches ln elements at any depth, not just children of the
            // root. The id attribute becomes the key and the inner text the value.
            foreach ( XmlNode XN in XRoot.GetElementsByTagName( "ln" ) )
            {
                try
                {
                    // When loading the trans file, or when no trans file loaded, Add is used, so a
                    // duplicate id throws, is logged below and the first value is kept. Otherwise
                    // an id already taken from the trans file is skipped silently.
                    if ( Trans || !this.HasLoadedTrans )
                    {
                        valuesDictionary.Add( XN.Attributes["id"].Value, FormatInnerText( XN.InnerText ) );
                        if ( Game.Instance.TestMode )
                            WordsLoaded += XN.InnerText.Split( delims, StringSplitOptions.RemoveEmptyEntries ).Length;
                    } else
                    {
                        if ( !valuesDictionary.ContainsKey( XN.Attributes["id"].Value ) )
                        {
                            valuesDictionary.Add( XN.Attributes["id"].Value, FormatInnerText( XN.InnerText ) );
                            if ( Game.Instance.TestMode )
                                WordsLoaded += XN.InnerText.Split( delims, StringSplitOptions.RemoveEmptyEntries ).Length;
                        }
                    }
                }
                catch ( Exception e )
                {
                    // The error is logged and the loop continues with the next node, so one bad
                    // entry does not stop the rest of the file from loading.
                    Configuration.WriteToErrorFile( LanguageErrorsFile, "Node add error", "Error adding " + XN.Attributes["id"].Value + "(" + FilePath + "): " + e );
                }
            }
        }
    }

    /// <summary>
    /// Normalizes \r\n, \n\r and lone \r to \n, then expands each tab to five spaces, e.g.
    /// "a\r\n\tb" becomes "a\n     b".
    /// </summary>
    public static string FormatInnerText( string InnerText )
    {
        // Because of this early exit, tabs are expanded only when the text also contains a line
        // break.
        if ( InnerText.IndexOf( '\r' ) < 0 && InnerText.IndexOf( '\n' ) < 0 )
            return InnerText; //early exit for plain strings that have no \r\n embedded
        return InnerText.Replace( "\r\n", "\n" ).Replace( "\n\r", "\n" ).Replace( "\r", "\n" ).Replace( "\t", "     " );
    }

    public bool Contains( string ID )
    {
        return valuesDictionary.ContainsKey( ID );
    }

    /// <summary>
    /// Reports an ID that does exist in the table, at most once per ID, and does nothing for absent
    /// IDs.
    /// </summary>
    public void LogUselessLocaKeyIfExists( string ID )
    {
        if ( !valuesDictionary.ContainsKey( ID ) )
            return;
        if ( !missingValues.ContainsKey( ID ) )
        {
            missingValues[ID] = true;
            Configuration.WriteToErrorFileSingleLine( LanguageErrorsFile, "USELESS LOCALIZATION KEY", ID );
        }
    }
    
    /// <summary>
    /// For an absent ID, it returns the text "MISSING LOCALIZATION:" followed by the ID instead of
    /// throwing. The first miss for that ID is written to the error file and the Unity console, and
    /// later misses are not.
    /// </summary>
    public string GetValue( string ID )
    {
        if ( valuesDictionary.ContainsKey( ID ) )
            return valuesDictionary[ID];

        if ( !missingValues.ContainsKey( ID ) )
        {
            missingValues[ID] = true;
            Configuration.WriteToErrorFileSingleLine( LanguageErrorsFile, "MISSING LOCALIZATION", ID );
            Debug.Log( "MISSING LOCALIZATION: " + ID );
        }
        return "MISSING LOCALIZATION:" + ID;
    }

    /// <summary>
    /// Removes the entry after reading it, so a second call with the same ID returns the
    /// placeholder and logs it as missing.
    /// </summary>
    public string GetValueOnce( string ID )
    {
        if ( valuesDictionary.ContainsKey( ID ) )
        {
            string toReturn = valuesDictionary[ID];
            valuesDictionary.Remove( ID ); //this is removed, because we only  want it ever called once
            return toReturn;
        }

        if ( !missingValues.ContainsKey( ID ) )
        {
            missingValues[ID] = true;
            Configuration.WriteToErrorFileSingleLine( LanguageErrorsFile, "MISSING LOCALIZATION", ID );
            Debug.Log( "MISSING LOCALIZATION: " + ID );
        }
        return "MISSING LOCALIZATION:" + ID;
    }

    /// <summary>
    /// Returns an empty string for an absent ID, with no logging and no entry in missingValues.
    /// </summary>
    public string GetValueIfExists( string ID )
    {
        if ( valuesDictionary.ContainsKey( ID ) )
            return valuesDictionary[ID];
        else
            return "";
    }

    /// <summary>
    /// Calling this again builds fresh tables, which lets InitializeFromCurrent read its keys once
    /// more. The error-file path is kept from the first call.
    /// </summary>
    public static void Initialize( string LanguageSet )
    {
        if ( LanguageErrorsFile == "" )
            LanguageErrorsFile = Configuration.GetLocalApplicationDataFolder() + "LocalizationMissingErrors.txt";

        // IncludeInUILess is false for all nine tables, so in UI-less mode all of them stay empty.
        Current = new Language( LanguageSet, "avww", false );
        
        CurrentTips_Environ = new Language( LanguageSet, "tips_environ", false );
        CurrentTips_Crafting = new Language( LanguageSet, "tips_crafting", false );
        CurrentTips_Expeditions = new Language( LanguageSet, "tips_expeditions", false );
        CurrentTips_Overlords = new Language( LanguageSet, "tips_overlords", false );
        CurrentTips_CharacterProgression = new Language( LanguageSet, "tips_characterprogression", false );
        CurrentTips_CivilizationProgress = new Language( LanguageSet, "tips_civilizationprogress", false );
        CurrentTips_MultiplayerGeneralCommands = new Language( LanguageSet, "tips_multiplayergeneralcommands", false );
        CurrentTips_MultiplayerAdminCommands = new Language( LanguageSet, "tips_multiplayeradmincommands", false );


        InitializeFromCurrent();
    }

    /// <summary>
    /// Each key is removed from Current as it is read. Calling this a second time without
    /// Initialize sets every field to its placeholder and logs each key as missing.
    /// </summary>
    public static void InitializeFromCurrent()
    {
        NoneSelected = Current.GetValueOnce( "NoneSelected" );
        LoadingImage = Current.GetValueOnce( "LoadingImage" );
        Start_version = Current.GetValueOnce( "Start_version" );
        Start_server = Current.GetValueOnce( "Start_server" );
        Start_client = Current.GetValueOnce( "Start_client" );
        Start_host = Current.GetValueOnce( "Start_host" );
        Start_trial = Current.GetValueOnce( "Start_trial" );
        Start_trial_expansion = Current.GetValueOnce( "Start_trial_expansion" );
        Start_Steam = Current.GetValueOnce( "Start_Steam" );
        ConnectionLost = Current.GetValueOnce( "ConnectionLost" );
        DirectlyControlledCharacterHUD_RegionLevel = Current.GetValueOnce( "DirectlyControlledCharacterHUD_RegionLevel" );
        HUDManagementAndPlanning = Current.GetValueOnce( "HUDManagementAndPlanning" );
        EnemyHealth_TierWithYellow = Current.GetValueOnce( "EnemyHealth_TierWithYellow" );
        EnemyHealth_TierWithGreen = Current.GetValueOnce( "EnemyHealth_TierWithGreen" );
        EnemyHealth_TierWithRed = Current.GetValueOnce( "EnemyHealth_TierWithRed" );
        DirectlyControlledCharacterHUD_Depth = Current.GetValueOnce( "DirectlyControlledCharacterHUD_Depth" );
        DirectlyControlledCharacterHUD_Elevation = Current.GetValueOnce( "DirectlyControlledCharacterHUD_Elevation" );
        DirectlyControlledCharacterHUD_Floor = Current.GetValueOnce( "DirectlyControlledCharacterHUD_Floor" );
        DirectlyControlledCharacterHUD_DistanceFromWorldMap = Current.GetValueOnce( "DirectlyControlledCharacterHUD_DistanceFromWorldMap" );
        RegionMapTitle = Current.GetValueOnce( "RegionMapTitle" );
        DungeonMapTitle = Current.GetValueOnce( "DungeonMapTitle" );
        FPS = Current.GetValueOnce( "FPS" );
        MetersAbbrev = Current.GetValueOnce( "MetersAbbrev" );
        HoursAbbrev = Current.GetValueOnce( "HoursAbbrev" );
        MinutesAbbrev = Current.GetValueOnce( "MinutesAbbrev" );
        SecondsAbbrev = Current.GetValueOnce( "SecondsAbbrev" );
        MillisecondsAbbrev = Current.GetValueOnce( "MillisecondsAbbrev" );
        MissionOtherTier = Current.GetValueOnce( "MissionOtherTier" );
        MissionSameTier = Current.GetValueOnce( "MissionSameTier" );
        GuardianPowerMission = Current.GetValueOnce( "GuardianPowerMission" );
        WorldMapVisited = Current.GetValueOnce( "WorldMapVisited" );
        WorldMapWindstorm = Current.GetValueOnce( "WorldMapWindstorm" );
        WorldMapTurbulent = Current.GetValueOnce( "WorldMapTurbulent" );
        FoundUpdates = Current.GetValueOnce( "FoundUpdates" );
        Official = Current.GetValueOnce( "Official" );
        Beta = Current.GetValueOnce( "Beta" );
    }

    /// <summary>
    /// A positive ExpansionNumber prefixes the file name, e.g. 2 with "avww" gives
    /// "Language/trans/2avww.xml". Zero or a negative number gives the base name.
    /// </summary>
    private void OpenLanguageFile( int ExpansionNumber, bool Trans )
    {
        string FilePath;
        if ( Trans )
        {
            if ( ExpansionNumber <= 0 )
                FilePath = Configuration.CurrentDirectory + "Language/trans/" + this.LanguageFile + ".xml";
            else
                FilePath = Configuration.CurrentDirectory + "Language/trans/" + ExpansionNumber + this.LanguageFile + ".xml";
        }
        else
        {
            if ( ExpansionNumber <= 0 )
                FilePath = Configuration.CurrentDirectory + "Language/" + this.LanguageName + "/" + this.LanguageFile + ".xml";
            else
                FilePath = Configuration.CurrentDirectory + "Language/" + this.LanguageName + "/" + ExpansionNumber + this.LanguageFile + ".xml";
        }
        if ( !File.Exists( FilePath ) )
        {
            // Missing expansion files and missing trans files are silent; only the base
            // language-specific file is reported.
            if ( ExpansionNumber <= 0 && !Trans )
            {
                Debug.Log( "Missing LF: " + LanguageFile + " : " + ExpansionNumber );
                Configuration.WriteToErrorFile( LanguageErrorsFile, "MISSING FILE", FilePath );
            }
            return;
        }
        XmlDocument XDoc = null;
        XmlElement XRoot = null;

        try
        {
            XDoc = new XmlDocument();
            XDoc.Load( FilePath );
            XRoot = XDoc.DocumentElement;
        } catch
        {
            if ( !Trans )
                Configuration.WriteToErrorFile( LanguageErrorsFile, "Error Opening file", FilePath );
            return;
        }

        if ( Trans )
            this.HasLoadedTrans = true;
        else
            this.WasFileOpened = true;

        if ( XRoot == null )
        {
            Configuration.WriteToErrorFile( LanguageErrorsFile, "Missing root xml element in file", FilePath );
        }
        else
        {
            char[] delims = new char[] {' ', '.', ',', '-'};
            foreach ( XmlNode XN in XRoot.GetElementsByTagName( "ln" ) )
            {
                try
                {
                    // The merge rule is the same as in the other overload: trans entries win, and
                    // duplicates within an Add pass are logged and skipped.
                    if ( Trans || !this.HasLoadedTrans )
                    {
                        valuesDictionary.Add( XN.Attributes["id"].Value, FormatInnerText( XN.InnerText ) );
                        if ( Game.Instance.TestMode )
                            WordsLoaded += XN.InnerText.Split( delims, StringSplitOptions.RemoveEmptyEntries ).Length;
                    } else
                    {
                        if ( !valuesDictionary.ContainsKey( XN.Attributes["id"].Value ) )
                        {
                            valuesDictionary.Add( XN.Attributes["id"].Value, FormatInnerText( XN.InnerText ) );
                            if ( Game.Instance.TestMode )
                                WordsLoaded += XN.InnerText.Split( delims, StringSplitOptions.RemoveEmptyEntries ).Length;
                        }
                    }
                }
                catch ( Exception e )
                {
                    Configuration.WriteToErrorFile( LanguageErrorsFile, "Error adding node", "Error adding " + XN.Attributes["id"].Value + "(" + FilePath + "): " + e );
                }
            }
        }
    }
}
