/*
 * Holds the player's options (display sizes, volumes, minimap limits, network values, opt-out
 * flags, all-time statistics and input bindings) and stores them as text "Name:value" lines in the
 * local application data folder. SaveToDisk writes two file pairs, settings and inputbindings,
 * each as a .dat plus a .bak copy, using WriteStateToStringBuilder and
 * WriteInputBindingsStateToStringBuilder. LoadFromDisk reads settings.dat, falls back to
 * settings.bak and then to a fresh instance, checks the license key, and then applies the bindings
 * file over the defaults through ReadInputBindings. Several int properties keep a paired Effective
 * float in step, so set them through the property and not the backing field.
 */
using Ionic.Zlib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class GameSettings
{
	/// <summary>
	/// Sentinel for no play-time limit: WriteStateToStringBuilder omits the
	/// NumberOfMinutesToAllowPlay line while the value equals this, so a later load keeps the
	/// default.
	/// </summary>
	private const int DEFAULT_NumberOfMinutesToAllowPlay = -1;

	public bool DisableSound = false;
	public bool DisableMusic = false;
	public bool AutomaticallyCheckForUpdates = true;
	public bool PromptForWorldFolderBackupOnLoad = true;
	public bool SizeWindow = false;
	/// <summary>
	/// The 1024x768 window and fullscreen sizes here are replaced in the constructor by the current
	/// screen resolution, as is the zero refresh rate below.
	/// </summary>
	public int WindowWidth = 1024;
	public int WindowHeight = 768;
	public bool IsFullscreen = true;
	public int FullscreenWidth = 1024;
	public int FullscreenHeight = 768;
	public int FullscreenPreferredRefreshRate = 0;
	public int TargetFramerate = 60;
	public int CursorUnderlayScaleIndex = 7;

	public bool DisableAdditiveBlending = false;
	public bool DisableStaticSkyStormClouds = false;
	public bool DisableWeatherPrecipitation1 = false;
	public bool DisableWeatherPrecipitation2 = false;
	public bool DisableWeatherPrecipitation3 = false;
	public bool DisableParallaxBackgrounds = false;
	public bool UseVSync = false;
	public bool ShowFPSInChatLog = false;
	public bool ShowImagesLoadingDuringGameplayInChatLog = false;

	/// <summary>
	/// Index of last world folder used. For saving/loading purposes.
	/// </summary>
	public string LastWorldFolder = "";

	public bool UseOSMouseCursor = false;
	public bool DisableCustomMouseCursor = false;
	public int NetworkPort = 32322;
	public int MaximumTransmissionUnit = 1400;
	public string LastManualServerIP = "";
	public string LicenseKey = "";

	/// <summary>
	/// Starts as the default binding set; ReadInputBindings later reassigns single entries from the
	/// inputbindings file on top of it, so any bind missing from the file keeps its default.
	/// </summary>
	public InputBindings Bindings = InputBindings.CreateDefaultInputBindings();

	/// <summary>
	/// Backing fields hold whole percentages; write them through SoundVolume, MusicVolume and
	/// AmbientTrackVolume so the Effective fractions are recomputed.
	/// </summary>
	private int musicVolume = MUSIC_DEFAULT;
	private int ambientTrackVolume = AMBIENT_DEFAULT;
	private int soundVolume = SOUND_DEFAULT;

	public NetworkSyncSize NetworkSyncSize = NetworkSyncSize.NOver1200;
	public bool ReduceVisualStimulation = false;
	public bool EnableExtraImageCompression = false;
	/// <summary>
	/// One flag per OptOutType value, sized by the enum's Length member; loading fills only as many
	/// entries as both the saved list and this array have, so newly added types stay false.
	/// </summary>
	public bool[] OptOutStatuses = new bool[(int)OptOutType.Length];
	/// <summary>
	/// The Effective minimap fields are fractions derived from the int percent properties below;
	/// the constructor reassigns those properties so each fraction matches its int.
	/// </summary>
	public float EffectiveMaxMinimapWidthPercent = 0.5f;
	private int maxMinimapWidthPercent = 20;
	public float EffectiveMaxMinimapHeightPercent = 0.5f;
	private int maxMinimapHeightPercent = 15;
	public float EffectiveMaxMinimapScale = 4;
	private int maxMaxMinimapScale = 400;
	public bool MouseCursorDynamicallyMovesCamera = false;
	public int DoubleTapMilliseconds = 200;
	public string LastServerName = "";
	public int LastMaxConnectedPlayers = 8;
	public string AdminPassword = "";
	public int NumberOfMinutesToAllowPlay = DEFAULT_NumberOfMinutesToAllowPlay;
	public bool LastShowRegionMap = false;
	public bool LastShowDungeonMap = true;
	public bool ShowBriefItemDescriptionsUnlessInventoryOpen = false;
	public int FirstMouseAbilityOffset = 0;
	public bool EnableChatLogOffMode = false;
	public bool EnableMinimapOffMode = false;
	/// <summary>
	/// Replaced by StatisticSet.ReadFromStringArray when the settings file holds an AllTime block,
	/// and recreated if found null before saving or after loading.
	/// </summary>
	public StatisticSet AllTimeStatistics = new StatisticSet( true );
	public ControlMode CurrentControlMode = ControlMode.KeyboardAndMouseAction;

	/// <summary>
	/// Stay at zero until a volume property is set; the constructor does that, e.g. SOUND_DEFAULT
	/// 80 gives EffectiveSoundVolume 0.8.
	/// </summary>
	public float EffectiveSoundVolume = 0;
	public float EffectiveMusicVolume = 0;
	public float EffectiveAmbientTrackVolume = 0;
	/// <summary>
	/// Has no field initializer; the constructor gives it a placeholder profile name, which a saved
	/// UsernameCurrentlyInUse line overwrites.
	/// </summary>
	public string UsernameCurrentlyInUse;

	public Dictionary<AchievementType, bool> CompletedAchievementsSteam = new Dictionary<AchievementType, bool>();

	/// <summary>
	/// Builds the defaults: sizes follow the current screen resolution, and volumes and minimap
	/// limits go through their properties so the paired Effective floats are computed.
	/// DeserializeFromLines starts from this, so any key missing from a file keeps these values.
	/// </summary>
	public GameSettings()
	{
		// Set some defaults at the end
		this.FullscreenWidth = Screen.currentResolution.width;
		this.FullscreenHeight = Screen.currentResolution.height;
		this.FullscreenPreferredRefreshRate = Screen.currentResolution.refreshRate;

		this.WindowWidth = Screen.currentResolution.width;
		this.WindowHeight = Screen.currentResolution.height;

		// Going through the properties rather than the fields fills the Effective volumes; the
		// field initializers alone would leave them at 0.
		this.SoundVolume = SOUND_DEFAULT;
		this.MusicVolume = MUSIC_DEFAULT;
		this.AmbientTrackVolume = AMBIENT_DEFAULT;

		// Also recomputes the Effective minimap fields: 20 gives 0.2, 15 gives 0.15 and 400 gives
		// 4.
		this.MaxMinimapWidthPercent = 20; // 20%
		this.MaxMinimapHeightPercent = 15; // 15%
		this.MaxMinimapScale = 400; // 400%

		this.UsernameCurrentlyInUse = "Name Your Profile";
	}

	public const int AMBIENT_DEFAULT = 60;
	public const int MUSIC_DEFAULT = 70;
	public const int SOUND_DEFAULT = 80;

	/// <summary>
	/// Prefix put before every settings and bindings file name. A MultiplayerServer process
	/// therefore uses names such as serversettings.dat and serverinputbindings.bak, and every other
	/// mode uses the plain names.
	/// </summary>
	public static string FileAddendum
	{
		get
		{
			ProcessMode processMode = Game.Instance.ProcessMode;

			switch ( processMode )
			{
				case ProcessMode.MultiplayerServer:
					return "server";

				default:
					return "";
			}
		}
	}

	/// <summary>
	/// Writes each file in the same order: the old .dat is moved to .bak, the .bak is rewritten
	/// from the new text, and then the .dat is deleted and rewritten, so for most of the sequence
	/// one complete copy stays on disk for LoadFromDisk's fallback. Each file step has its own
	/// empty catch, so an I/O failure skips only that step and nothing is thrown to the caller.
	/// </summary>
	public void SaveToDisk()
	{
		string settingsDatFilePath = Configuration.GetLocalApplicationDataFolder() + GameSettings.FileAddendum + "settings.dat";
		string settingsBakFilePath = Configuration.GetLocalApplicationDataFolder() + GameSettings.FileAddendum + "settings.bak";

		try
		{
			// Keeps the previous save as the backup before anything new is written; an existing
			// .bak is removed first because File.Move does not overwrite a target.
			if ( System.IO.File.Exists( settingsDatFilePath ) )
			{
				if ( System.IO.File.Exists( settingsBakFilePath ) )
					System.IO.File.Delete( settingsBakFilePath );
				System.IO.File.Move( settingsDatFilePath, settingsBakFilePath );
			}
		}
		catch // Not a big deal if this fails
		{
		}

		// Text is built once and written to both files, so .dat and .bak hold the same content.
		StringBuilder settingsStringBuilder = new StringBuilder();
		WriteStateToStringBuilder( settingsStringBuilder );

		try
		{
			// The rotated old copy is discarded here. The writes go through AppendTextToFile, so
			// each target is deleted first to make it start empty.
			if ( System.IO.File.Exists( settingsBakFilePath ) )
				System.IO.File.Delete( settingsBakFilePath );
		}
		catch
		{
		}

		try
		{
			// New backup first, then the main file; if writing the .dat fails, LoadFromDisk can
			// still read this copy.
			Configuration.AppendTextToFile( settingsBakFilePath, settingsStringBuilder.ToString() );
		}
		catch // Not a big deal if this fails
		{
		}

		try
		{
			if ( System.IO.File.Exists( settingsDatFilePath ) )
				System.IO.File.Delete( settingsDatFilePath );
		}
		catch
		{
		}

		try
		{
			Configuration.AppendTextToFile( settingsDatFilePath, settingsStringBuilder.ToString() );
		}
		catch // Not a big deal if this fails
		{
		}

		// Bindings repeat the rotate, write-backup, write-main order in their own files, with the
		// same addendum prefix.
		string inputBindingsDatFilePath = Configuration.GetLocalApplicationDataFolder() + GameSettings.FileAddendum + "inputbindings.dat";
		string inputBindingsBakFilePath = Configuration.GetLocalApplicationDataFolder() + GameSettings.FileAddendum + "inputbindings.bak";

		try
		{
			if ( System.IO.File.Exists( inputBindingsDatFilePath ) )
			{
				if ( System.IO.File.Exists( inputBindingsBakFilePath ) )
					System.IO.File.Delete( inputBindingsBakFilePath );
				System.IO.File.Move( inputBindingsDatFilePath, inputBindingsBakFilePath );
			}
		}
		catch // Not a big deal if this fails
		{
		}

		// The reused builder now holds the KeyBinding lines instead of the settings.
		settingsStringBuilder = new StringBuilder();
		WriteInputBindingsStateToStringBuilder( settingsStringBuilder );

		try
		{
			if ( System.IO.File.Exists( inputBindingsBakFilePath ) )
				System.IO.File.Delete( inputBindingsBakFilePath );
		}
		catch
		{
		}

		try
		{
			Configuration.AppendTextToFile( inputBindingsBakFilePath, settingsStringBuilder.ToString() );
		}
		catch // Not a big deal if this fails
		{
		}

		try
		{
			if ( System.IO.File.Exists( inputBindingsDatFilePath ) )
				System.IO.File.Delete( inputBindingsDatFilePath );
		}
		catch
		{
		}

		try
		{
			Configuration.AppendTextToFile( inputBindingsDatFilePath, settingsStringBuilder.ToString() );
		}
		catch // Not a big deal if this fails
		{
		}
	}

	/// <summary>
	/// Emits one "Name:value" line per setting, and each name must match a case label in
	/// DeserializeFromLines; some stored names differ from the members, such as UseOSMouseCursor2,
	/// NetworkPort2 and the lowercase volume names. Bools go through Configuration.WriteBool, enums
	/// are written as their int values and strings as they are. Reading splits only at the first
	/// colon, so a colon inside a value survives.
	/// </summary>
	public void WriteStateToStringBuilder( StringBuilder Builder )
	{
		Builder.AppendLine( "DisableSound:" + Configuration.WriteBool( this.DisableSound ) );
		Builder.AppendLine( "DisableMusic:" + Configuration.WriteBool( this.DisableMusic ) );
		Builder.AppendLine( "AutomaticallyCheckForUpdates:" + Configuration.WriteBool( this.AutomaticallyCheckForUpdates ) );
		Builder.AppendLine( "PromptForWorldFolderBackupOnLoad:" + Configuration.WriteBool( this.PromptForWorldFolderBackupOnLoad ) );
		Builder.AppendLine( "SizeWindow:" + Configuration.WriteBool( this.SizeWindow ) );
		Builder.AppendLine( "UseVSync:" + Configuration.WriteBool( this.UseVSync ) );
		Builder.AppendLine( "ShowFPSInChatLog:" + Configuration.WriteBool( this.ShowFPSInChatLog ) );
		Builder.AppendLine( "ShowImagesLoadingDuringGameplayInChatLog:" + Configuration.WriteBool( this.ShowImagesLoadingDuringGameplayInChatLog ) );
		Builder.AppendLine( "UseOSMouseCursor2:" + Configuration.WriteBool( this.UseOSMouseCursor ) );
		Builder.AppendLine( "DisableCustomMouseCursor:" + Configuration.WriteBool( this.DisableCustomMouseCursor ) );
		Builder.AppendLine( "DisableAdditiveBlending:" + Configuration.WriteBool( this.DisableAdditiveBlending ) );
		Builder.AppendLine( "DisableStaticSkyStormClouds:" + Configuration.WriteBool( this.DisableStaticSkyStormClouds ) );
		Builder.AppendLine( "DisableWeatherPrecipitation1:" + Configuration.WriteBool( this.DisableWeatherPrecipitation1 ) );
		Builder.AppendLine( "DisableWeatherPrecipitation2:" + Configuration.WriteBool( this.DisableWeatherPrecipitation2 ) );
		Builder.AppendLine( "DisableWeatherPrecipitation3:" + Configuration.WriteBool( this.DisableWeatherPrecipitation3 ) );
		Builder.AppendLine( "DisableParallaxBackgrounds:" + Configuration.WriteBool( this.DisableParallaxBackgrounds ) );
		Builder.AppendLine( "IsFullscreen:" + Configuration.WriteBool( this.IsFullscreen ) );
		Builder.AppendLine( "ReduceVisualStimulation:" + Configuration.WriteBool( this.ReduceVisualStimulation ) );
		Builder.AppendLine( "EnableExtraImageCompression:" + Configuration.WriteBool( this.EnableExtraImageCompression ) );
		Builder.AppendLine( "MouseCursorDynamicallyMovesCamera:" + Configuration.WriteBool( this.MouseCursorDynamicallyMovesCamera ) );
		Builder.AppendLine( "LastShowDungeonMap:" + Configuration.WriteBool( this.LastShowDungeonMap ) );
		Builder.AppendLine( "LastShowRegionMap:" + Configuration.WriteBool( this.LastShowRegionMap ) );
		Builder.AppendLine( "ShowBriefItemDescriptionsUnlessInventoryOpen:" + Configuration.WriteBool( this.ShowBriefItemDescriptionsUnlessInventoryOpen ) );
		Builder.AppendLine( "EnableChatLogOffMode:" + Configuration.WriteBool( this.EnableChatLogOffMode ) );
		Builder.AppendLine( "EnableMinimapOffMode:" + Configuration.WriteBool( this.EnableMinimapOffMode ) );
		Builder.AppendLine( "WindowWidth:" + this.WindowWidth.ToString() );
		Builder.AppendLine( "WindowHeight:" + this.WindowHeight.ToString() );
		Builder.AppendLine( "NetworkPort2:" + this.NetworkPort.ToString() );
		Builder.AppendLine( "MaximumTransmissionUnit:" + this.MaximumTransmissionUnit.ToString() );
		// Raw percentages from the backing fields; loading sends them back through the properties,
		// which recompute the Effective volumes.
		Builder.AppendLine( "soundVolume:" + this.soundVolume.ToString() );
		Builder.AppendLine( "musicVolume:" + this.musicVolume.ToString() );
		Builder.AppendLine( "ambientTrackVolume:" + this.ambientTrackVolume.ToString() );
		Builder.AppendLine( "FullscreenWidth:" + this.FullscreenWidth.ToString() );
		Builder.AppendLine( "FullscreenHeight:" + this.FullscreenHeight.ToString() );
		Builder.AppendLine( "FullscreenPreferredRefreshRate:" + this.FullscreenPreferredRefreshRate.ToString() );
		Builder.AppendLine( "TargetFramerate:" + this.TargetFramerate.ToString() );
		Builder.AppendLine( "CursorUnderlayScaleIndex:" + this.CursorUnderlayScaleIndex.ToString() );
		// These properties return the raw percent ints, not the clamped Effective fractions, so a
		// value outside the clamp range is saved as entered.
		Builder.AppendLine( "MaxMinimapWidthPercent:" + this.MaxMinimapWidthPercent.ToString() );
		Builder.AppendLine( "MaxMinimapHeightPercent:" + this.MaxMinimapHeightPercent.ToString() );
		Builder.AppendLine( "MaxMinimapScale:" + this.MaxMinimapScale.ToString() );
		Builder.AppendLine( "DoubleTapMilliseconds:" + this.DoubleTapMilliseconds.ToString() );
		Builder.AppendLine( "LastMaxConnectedPlayers:" + this.LastMaxConnectedPlayers.ToString() );
		// Written only when different from -1, so a file without this line loads as no limit.
		if ( this.NumberOfMinutesToAllowPlay != DEFAULT_NumberOfMinutesToAllowPlay )
			Builder.AppendLine( "NumberOfMinutesToAllowPlay:" + this.NumberOfMinutesToAllowPlay.ToString() );
		Builder.AppendLine( "FirstMouseAbilityOffset:" + this.FirstMouseAbilityOffset.ToString() );
		Builder.AppendLine( "LastManualServerIP:" + this.LastManualServerIP );
		Builder.AppendLine( "LastWorldFolder:" + this.LastWorldFolder );
		Builder.AppendLine( "UsernameCurrentlyInUse:" + this.UsernameCurrentlyInUse );
		Builder.AppendLine( "LastServerName:" + this.LastServerName );
		Builder.AppendLine( "AdminPassword:" + this.AdminPassword );
		Builder.AppendLine( "NetworkSyncSize:" + ( (int)this.NetworkSyncSize ).ToString() );
		Builder.AppendLine( "CurrentControlMode:" + ( (int)this.CurrentControlMode ).ToString() );
		// Stored GZip-compressed through Compressor with the false flag; DeserializeFromLines
		// reverses it with the same flag.
		Builder.AppendLine( "LicenseKey:" + Compressor.CompressStringGZip( LicenseKey, false ) );

		// All flags go on one comma-separated line in array order, e.g. three types give
		// OptOutStatuses:False,True,False, and each item is read back with Configuration.ReadBool.
		Builder.Append( "OptOutStatuses:" );
		bool first = true;
		for( int i = 0; i < this.OptOutStatuses.Length; i++ )
		{
			if ( first )
				first = false;
			else
				Builder.Append( ',' );
			Builder.Append( this.OptOutStatuses[i].ToString() );
		}
		Builder.AppendLine();

		// Makes sure a statistics block is written; the "AllTime" name passed here must match the
		// value DeserializeFromLines checks on BeginningOfStatisticSet lines.
		if ( this.AllTimeStatistics == null )
			this.AllTimeStatistics = new StatisticSet( true );
		this.AllTimeStatistics.SerializeToStringBuilder( Builder, "AllTime" );
	}
	/// <summary>
	/// Tries settings.dat, then settings.bak, then defaults. A file counts as failed if reading
	/// throws or DeserializeFromLines returns null, which happens when parsing any line throws. It
	/// then checks the license key and applies the input bindings, so callers get a populated
	/// instance even when no files exist.
	/// </summary>
	public static GameSettings LoadFromDisk()
	{
		GameSettings result = null;

		string settingsDatFilePath = Configuration.GetLocalApplicationDataFolder() + GameSettings.FileAddendum + "settings.dat";

		if ( System.IO.File.Exists( settingsDatFilePath ) )
		{
			try
			{
				string[] lines = System.IO.File.ReadAllLines( settingsDatFilePath );
				result = GameSettings.DeserializeFromLines( lines );
			}
			catch( Exception exc )
			{
				Debug.Log( exc );
			}
		}

		// The backup is tried only when the main file was missing, failed to read, or deserialized
		// to null.
		if ( result == null )
		{
			string settingsBakFilePath = Configuration.GetLocalApplicationDataFolder() + GameSettings.FileAddendum + "settings.bak";

			if ( System.IO.File.Exists( settingsBakFilePath ) )
			{
				try
				{
					string[] lines = System.IO.File.ReadAllLines( settingsBakFilePath );
					result = GameSettings.DeserializeFromLines( lines );
				}
				catch( Exception exc )
				{
					Debug.Log( exc );
				}
			}
		}

		// Last resort: constructor defaults, so a first run or two unreadable files never yield
		// null.
		if ( result == null )
			result = new GameSettings();

		// Runs on every load, whichever source supplied the settings.
		Game.Instance.CheckLicenseKey( result.LicenseKey );

		// In developer mode a fresh default binding set replaces the current one before the saved
		// bindings are applied over it.
		if ( Game.Instance.IsDeveloperMode )
			result.Bindings = InputBindings.CreateDefaultInputBindings();
		// An empty subdirectory with the base name inputbindings gives the same path SaveToDisk
		// writes.
		result.ReadInputBindings( "", "inputbindings" );

		return result;
	}

	/// <summary>
	/// Builds the path from the data folder, SubdirectoryName, the addendum, the name and .dat, and
	/// applies that file over the current Bindings. Only when that file is absent does it try the
	/// fixed inputbindings.bak name directly in the data folder. Read errors are logged and leave
	/// the bindings applied so far in place.
	/// </summary>
	public void ReadInputBindings( string SubdirectoryName, string FilenameWithoutExtension )
	{
		string inputBindingsDatFilePath = Configuration.GetLocalApplicationDataFolder() + SubdirectoryName + GameSettings.FileAddendum + FilenameWithoutExtension + ".dat";

		if ( System.IO.File.Exists( inputBindingsDatFilePath ) )
		{
			try
			{
				string[] lines = System.IO.File.ReadAllLines( inputBindingsDatFilePath );
				this.DeserializeInputBindingsStateFromLines( lines );
			}
			catch( Exception exc )
			{
				Debug.Log( exc );
			}
		}
		else
		{
			string settingsDatFilePath = Configuration.GetLocalApplicationDataFolder() + GameSettings.FileAddendum + "inputbindings.bak";

			if ( System.IO.File.Exists( settingsDatFilePath ) )
			{
				try
				{
					string[] lines = System.IO.File.ReadAllLines( settingsDatFilePath );
					this.DeserializeInputBindingsStateFromLines( lines );
				}
				catch( Exception exc )
				{
					Debug.Log( exc );
				}
			}
		}
	}

	/// <summary>
	/// Returns the short display text of a binding, or the localized "Unbound" text when the
	/// binding is null or its description comes back null or empty.
	/// </summary>
	public string GetHumanReadableBindingDescription( KeyBind Bind )
	{
		string result = "";
		if ( this.Bindings.Bindings[Bind] != null )
			result = Game.Instance.GameSettings.Bindings.Bindings[Bind].GetHumanReadableDescription( true, false, BindingDisplayPurpose.None, true, ResponseType.Short );
		if ( result == null || result == "" )
			result = Language.Current.GetValue( "Unbound" );

		return result;
	}

	/// <summary>
	/// Same as the first overload, but asks for the SecondaryKeyboardDisplay form.
	/// </summary>
	public string GetSecondKeyboardHumanReadableBindingDescription( KeyBind Bind )
	{
		string result = "";
		if ( this.Bindings.Bindings[Bind] != null )
			result = Game.Instance.GameSettings.Bindings.Bindings[Bind].GetHumanReadableDescription( true, false, BindingDisplayPurpose.SecondaryKeyboardDisplay, true, ResponseType.Short );
		if ( result == null || result == "" )
			result = Language.Current.GetValue( "Unbound" );

		return result;
	}

	/// <summary>
	/// Variant that lets the caller choose the response type instead of Short.
	/// </summary>
	public string GetHumanReadableBindingDescription( KeyBind Bind, ResponseType ResponseType )
	{
		string result = "";
		if ( this.Bindings.Bindings[Bind] != null )
			result = Game.Instance.GameSettings.Bindings.Bindings[Bind].GetHumanReadableDescription( true, false, BindingDisplayPurpose.None, true, ResponseType );
		if ( result == null || result == "" )
			result = Language.Current.GetValue( "Unbound" );

		return result;
	}

	/// <summary>
	/// Mouse bindings have a limited resolution set
	/// </summary>
	/// <returns></returns>
	public string GetHumanReadableMouseBindingDescription( KeyBind Bind, bool ReturnEmptyStringForUnbound, BindingDisplayPurpose BindingDisplayPurpose )
	{
		// Passes true as the second flag and false as the fourth, unlike the other description
		// methods, along with the caller's display purpose. When the bind is unbound and
		// ReturnEmptyStringForUnbound is set, it returns the empty string instead of "Unbound".
		string result = "";
		if ( this.Bindings.Bindings[Bind] != null )
			result = Game.Instance.GameSettings.Bindings.Bindings[Bind].GetHumanReadableDescription( true, true, BindingDisplayPurpose, false, ResponseType.Short );

		if ( result == null || result == "" )
		{
			if ( !ReturnEmptyStringForUnbound )
				result = Language.Current.GetValue( "Unbound" );
		}

		return result;
	}

	/// <summary>
	/// The setter stores the whole percent and derives EffectiveSoundVolume by dividing by 100,
	/// e.g. 80 gives 0.8. There is no clamping, so 150 gives 1.5 and a negative value stays
	/// negative.
	/// </summary>
	public int SoundVolume
	{
		get
		{
			return this.soundVolume;
		}
		set
		{
			this.soundVolume = value;
			this.EffectiveSoundVolume = this.soundVolume / 100f;
		}
	}

	/// <summary>
	/// Same percent-to-fraction rule: MUSIC_DEFAULT 70 gives 0.7.
	/// </summary>
	public int MusicVolume
	{
		get
		{
			return this.musicVolume;
		}
		set
		{
			this.musicVolume = value;
			this.EffectiveMusicVolume = this.musicVolume / 100f;
		}
	}

	/// <summary>
	/// Same rule again: AMBIENT_DEFAULT 60 gives 0.6.
	/// </summary>
	public int AmbientTrackVolume
	{
		get
		{
			return this.ambientTrackVolume;
		}
		set
		{
			this.ambientTrackVolume = value;
			this.EffectiveAmbientTrackVolume = this.ambientTrackVolume / 100f;
		}
	}

	private const double MIN_VOL = -5000;

	/// <summary>
	/// Keeps the raw percent as given but clamps the derived fraction to 0.01..1, e.g. 20 gives
	/// 0.2, 0 gives 0.01 and 250 gives 1; the getter returns the unclamped int.
	/// </summary>
	public int MaxMinimapWidthPercent
	{
		get
		{
			return this.maxMinimapWidthPercent;
		}
		set
		{
			this.maxMinimapWidthPercent = value;
			this.EffectiveMaxMinimapWidthPercent = this.maxMinimapWidthPercent / 100f;
			if ( this.EffectiveMaxMinimapWidthPercent < 0.01f )
				this.EffectiveMaxMinimapWidthPercent = 0.01f;
			if ( this.EffectiveMaxMinimapWidthPercent > 1f )
				this.EffectiveMaxMinimapWidthPercent = 1f;
		}
	}
	
	/// <summary>
	/// Same clamping as the width: 15 gives 0.15 and 200 gives 1.
	/// </summary>
	public int MaxMinimapHeightPercent
	{
		get
		{
			return this.maxMinimapHeightPercent;
		}
		set
		{
			this.maxMinimapHeightPercent = value;
			this.EffectiveMaxMinimapHeightPercent = this.maxMinimapHeightPercent / 100f;
			if ( this.EffectiveMaxMinimapHeightPercent < 0.01f )
				this.EffectiveMaxMinimapHeightPercent = 0.01f;
			if ( this.EffectiveMaxMinimapHeightPercent > 1f )
				this.EffectiveMaxMinimapHeightPercent = 1f;
		}
	}
	
	/// <summary>
	/// Maps the scale percent to a factor clamped to 0.01..10, e.g. 400 gives 4 and 1500 gives 10,
	/// so its upper bound is ten times that of the width and height fractions.
	/// </summary>
	public int MaxMinimapScale
	{
		get
		{
			return this.maxMaxMinimapScale;
		}
		set
		{
			this.maxMaxMinimapScale = value;
			this.EffectiveMaxMinimapScale = this.maxMaxMinimapScale / 100f;
			if ( this.EffectiveMaxMinimapScale < 0.01f )
				this.EffectiveMaxMinimapScale = 0.01f;
			if ( this.EffectiveMaxMinimapScale > 10f )
				this.EffectiveMaxMinimapScale = 10f;
		}
	}

	/// <summary>
	/// Starts from a default instance and overlays each line, split at its first colon into name
	/// and value; lines without a colon and unknown names are ignored. Any exception while parsing
	/// a line, such as a non-numeric int, is logged and makes the whole result null, which
	/// LoadFromDisk treats as a failed file.
	/// </summary>
	public static GameSettings DeserializeFromLines( string[] Lines )
	{
		GameSettings result = new GameSettings();

		for( int i = 0; i < Lines.Length; i++ )
		{
			try
			{
				// The limit of 2 keeps later colons in the value, e.g. "a:b:c" gives name "a" and
				// value "b:c".
				string[] splitArr = Lines[i].Split( new char[] { ':' }, 2 );
				if ( splitArr.Length < 2 )
					continue;

				string var = splitArr[0];
				string val = splitArr[1];

				switch ( var )
				{
					case "DisableSound":
						result.DisableSound = Configuration.ReadBool( val );
						break;
					case "DisableMusic":
						result.DisableMusic = Configuration.ReadBool( val );
						break;
					case "AutomaticallyCheckForUpdates":
						result.AutomaticallyCheckForUpdates = Configuration.ReadBool( val );
						break;
					case "PromptForWorldFolderBackupOnLoad":
						result.PromptForWorldFolderBackupOnLoad = Configuration.ReadBool( val );
						break;
					case "SizeWindow":
						result.SizeWindow = Configuration.ReadBool( val );
						break;
					case "UseOSMouseCursor2":
						result.UseOSMouseCursor = Configuration.ReadBool( val );
						break;
					case "DisableCustomMouseCursor":
						result.DisableCustomMouseCursor = Configuration.ReadBool( val );
						break;
					case "UseVSync":
						result.UseVSync = Configuration.ReadBool( val );
						break;
					case "ShowFPSInChatLog":
						result.ShowFPSInChatLog = Configuration.ReadBool( val );
						break;
					case "ShowImagesLoadingDuringGameplayInChatLog":
						result.ShowImagesLoadingDuringGameplayInChatLog = Configuration.ReadBool( val );
						break;
					case "DisableAdditiveBlending":
						result.DisableAdditiveBlending = Configuration.ReadBool( val );
						break;
					case "DisableStaticSkyStormClouds":
						result.DisableStaticSkyStormClouds = Configuration.ReadBool( val );
						break;
					case "DisableWeatherPrecipitation1":
						result.DisableWeatherPrecipitation1 = Configuration.ReadBool( val );
						break;
					case "DisableWeatherPrecipitation2":
						result.DisableWeatherPrecipitation2 = Configuration.ReadBool( val );
						break;
					case "DisableWeatherPrecipitation3":
						result.DisableWeatherPrecipitation3 = Configuration.ReadBool( val );
						break;
					case "DisableParallaxBackgrounds":
						result.DisableParallaxBackgrounds = Configuration.ReadBool( val );
						break;
					case "IsFullscreen":
						result.IsFullscreen = Configuration.ReadBool( val );
						break;
					case "ReduceVisualStimulation":
						result.ReduceVisualStimulation = Configuration.ReadBool( val );
						break;
					case "EnableExtraImageCompression":
						result.EnableExtraImageCompression = Configuration.ReadBool( val );
						break;
					case "MouseCursorDynamicallyMovesCamera":
						result.MouseCursorDynamicallyMovesCamera = Configuration.ReadBool( val );
						break;
					case "LastShowDungeonMap":
						result.LastShowDungeonMap = Configuration.ReadBool( val );
						break;
					case "LastShowRegionMap":
						result.LastShowRegionMap = Configuration.ReadBool( val );
						break;
					case "ShowBriefItemDescriptionsUnlessInventoryOpen":
						result.ShowBriefItemDescriptionsUnlessInventoryOpen = Configuration.ReadBool( val );
						break;
					case "EnableChatLogOffMode":
						result.EnableChatLogOffMode = Configuration.ReadBool( val );
						break;
					case "EnableMinimapOffMode":
						result.EnableMinimapOffMode = Configuration.ReadBool( val );
						break;

					case "WindowWidth":
						result.WindowWidth = Convert.ToInt32( val );
						break;
					case "WindowHeight":
						result.WindowHeight = Convert.ToInt32( val );
						break;
					case "NetworkPort2":
						result.NetworkPort = Convert.ToInt32( val );
						break;
					case "MaximumTransmissionUnit":
						result.MaximumTransmissionUnit = Convert.ToInt32( val );
						break;
					// Assigned through the properties so the Effective volumes are derived again.
					case "soundVolume":
						result.SoundVolume = Convert.ToInt32( val );
						break;
					case "musicVolume":
						result.MusicVolume = Convert.ToInt32( val );
						break;
					case "ambientTrackVolume":
						result.AmbientTrackVolume = Convert.ToInt32( val );
						break;
					case "FullscreenWidth":
						result.FullscreenWidth = Convert.ToInt32( val );
						break;
					case "FullscreenHeight":
						result.FullscreenHeight = Convert.ToInt32( val );
						break;
					case "FullscreenPreferredRefreshRate":
						result.FullscreenPreferredRefreshRate = Convert.ToInt32( val );
						break;
					case "TargetFramerate":
						result.TargetFramerate = Convert.ToInt32( val );
						break;
					case "CursorUnderlayScaleIndex":
						result.CursorUnderlayScaleIndex = Convert.ToInt32( val );
						break;
					// Through the properties, which clamp the Effective minimap fractions.
					case "MaxMinimapWidthPercent":
						result.MaxMinimapWidthPercent = Convert.ToInt32( val );
						break;
					case "MaxMinimapHeightPercent":
						result.MaxMinimapHeightPercent = Convert.ToInt32( val );
						break;
					case "MaxMinimapScale":
						result.MaxMinimapScale = Convert.ToInt32( val );
						break;
					case "DoubleTapMilliseconds":
						result.DoubleTapMilliseconds = Convert.ToInt32( val );
						break;
					case "LastMaxConnectedPlayers":
						result.LastMaxConnectedPlayers = Convert.ToInt32( val );
						break;
					case "NumberOfMinutesToAllowPlay":
						result.NumberOfMinutesToAllowPlay = Convert.ToInt32( val );
						break;
					case "FirstMouseAbilityOffset":
						result.FirstMouseAbilityOffset = Convert.ToInt32( val );
						break;

					case "LastManualServerIP":
						result.LastManualServerIP = val;
						break;
					case "LastWorldFolder":
						result.LastWorldFolder = val;
						break;
					case "UsernameCurrentlyInUse":
						result.UsernameCurrentlyInUse = val;
						break;
					case "LastServerName":
						result.LastServerName = val;
						break;
					case "AdminPassword":
						result.AdminPassword = val;
						break;
					case "NetworkSyncSize":
						// Casting an int to an enum accepts any number, so an unknown value is
						// stored as it is without an error.
						result.NetworkSyncSize = (NetworkSyncSize)Convert.ToInt32( val );
						break;
					case "CurrentControlMode":
						result.CurrentControlMode = (ControlMode)Convert.ToInt32( val );
						break;
					case "LicenseKey":
						// Reverses the compression applied when saving.
						result.LicenseKey = Compressor.DecompressStringGZip( val, false );
						break;

					case "OptOutStatuses":
						{
							// Saved entries beyond OptOutStatuses.Length are dropped, and entries
							// the line lacks keep false.
							string[] splitArr2 = val.Split( ',' );
							for( int i2 = 0; i2 < splitArr2.Length && i2 < result.OptOutStatuses.Length; i2++ )
								result.OptOutStatuses[i2] = Configuration.ReadBool( splitArr2[i2] );
						}
						break;

					case "BeginningOfStatisticSet":
						{
							// ReadFromStringArray gets the loop index by ref, so it can consume
							// the block's lines and move i past them before the for loop
							// continues.
							if ( val == "AllTime" )
								result.AllTimeStatistics = StatisticSet.ReadFromStringArray( Lines, ref i, true );
						}
						break;
				}
			}
			catch( Exception exc )
			{
				MainCameraLogic.Instance.LogWritten( "GS1: " + exc.ToString(), exc.StackTrace, LogType.Error, exc );
				return null;
			}
		}

		// Guards against a null from ReadFromStringArray, so callers can rely on a statistics
		// object.
		if ( result.AllTimeStatistics == null )
			result.AllTimeStatistics = new StatisticSet( true );

		return result;
	}

	/// <summary>
	/// Writes one line per binding: KeyBinding, the bind name and eight |-separated fields (two
	/// keyboard keys, two modifiers, mouse key, joystick key, axis and noise-canceling index), in
	/// the order DeserializeInputBindingsStateFromLines reads them. A null binding is written as
	/// None for each name field and 0 for the index.
	/// </summary>
	private void WriteInputBindingsStateToStringBuilder( StringBuilder Builder )
	{
		foreach( KeyValuePair<KeyBind,InputBindings.InputKeyBinding> pair in this.Bindings.Bindings )
		{
			Builder.Append( "KeyBinding:" );
			Builder.Append( pair.Key.ToString() );
			if ( pair.Value != null )
			{
				Builder.Append( "|" ).Append( pair.Value.KeyboardKey1.ToString() );
				Builder.Append( "|" ).Append( pair.Value.KeyboardKey2.ToString() );
				Builder.Append( "|" ).Append( pair.Value.KeyboardModifierKey1.ToString() );
				Builder.Append( "|" ).Append( pair.Value.KeyboardModifierKey2.ToString() );
				Builder.Append( "|" ).Append( pair.Value.MouseKey.ToString() );
				Builder.Append( "|" ).Append( pair.Value.JoystickKey.ToString() );
				Builder.Append( "|" ).Append( pair.Value.Axis.ToString() );
				// The index is written as a number; every other field is an enum name that
				// Enum.Parse reads back.
				Builder.Append( "|" ).Append( pair.Value.AxisNoiseCancelingIndex );
			}
			else
			{
				Builder.Append( "|" ).Append( "None" );
				Builder.Append( "|" ).Append( "None" );
				Builder.Append( "|" ).Append( "None" );
				Builder.Append( "|" ).Append( "None" );
				Builder.Append( "|" ).Append( "None" );
				Builder.Append( "|" ).Append( "None" );
				Builder.Append( "|" ).Append( "None" );
				Builder.Append( "|" ).Append( 0 );
			}
			Builder.AppendLine();
		}
	}

	/// <summary>
	/// Applies KeyBinding lines over the current Bindings through ReassignBinding. Lines with only
	/// seven parts take the axis and index from the binding's current values. An error inside a
	/// KeyBinding entry is swallowed silently; an error before the switch, such as a line with no
	/// colon, is logged, and the loop moves on in both cases.
	/// </summary>
	private void DeserializeInputBindingsStateFromLines( string[] Lines )
	{
		// The shared static buffer on InputBindings is emptied before this pass of reassignments.
		InputBindings.tempReassignBindingBuffer.Clear();

		for( int i = 0; i < Lines.Length; i++ )
		{
			try
			{
				string line = Lines[i];
				// Splits at every colon, unlike the settings reader; lines written by
				// WriteInputBindingsStateToStringBuilder hold only enum names and numbers, which
				// contain no colons.
				string[] lineVarValueArr = line.Split( ':' );
				string var = lineVarValueArr[0];
				string varValue = lineVarValueArr[1];
				switch ( var )
				{
					case "KeyBinding":
						{
							try
							{
								string[] splitArr = varValue.Split( '|' );
								// Needs the bind name plus six key fields, so seven parts is the
								// shortest accepted form.
								if ( splitArr.Length >= 7 )
								{
									// Enum.Parse expects the names ToString wrote; a name not in
									// the enum throws, and the inner catch skips the line.
									KeyBind keyBind = (KeyBind)Enum.Parse( typeof( KeyBind ), splitArr[0] );
									KeyCode keyboardKey1 = (KeyCode)Enum.Parse( typeof( KeyCode ), splitArr[1] );
									KeyCode keyboardKey2 = (KeyCode)Enum.Parse( typeof( KeyCode ), splitArr[2] );
									KeyCode modifierKey = (KeyCode)Enum.Parse( typeof( KeyCode ), splitArr[3] );
									KeyCode modifierKey2 = (KeyCode)Enum.Parse( typeof( KeyCode ), splitArr[4] );
									KeyCode mouseKey = (KeyCode)Enum.Parse( typeof( KeyCode ), splitArr[5] );
									KeyCode joystickKey = (KeyCode)Enum.Parse( typeof( KeyCode ), splitArr[6] );
									CustomAxis customAxis = CustomAxis.None;
									// Starting value only; both branches below overwrite it.
									int axisNoiseCancelingIndex = 5;
									if ( splitArr.Length > 7 )
										customAxis = (CustomAxis)Enum.Parse( typeof( CustomAxis ), splitArr[7] );
									else
										customAxis = this.Bindings.GetCustomAxisForBinding( keyBind );
									if ( splitArr.Length > 8 )
										axisNoiseCancelingIndex = Convert.ToInt32( splitArr[8] );
									else
										axisNoiseCancelingIndex = this.Bindings.GetCustomAxisNoiseCancelingIndexForBinding( keyBind );

									this.Bindings.ReassignBinding( keyBind, keyboardKey1, keyboardKey2, modifierKey, modifierKey2, mouseKey, joystickKey, customAxis, axisNoiseCancelingIndex );
								}
							}
							catch
							{
							}
						}
						break;
				}
			}
			catch( Exception exc )
			{
				MainCameraLogic.Instance.LogWritten( "IB1: " + exc.ToString(), exc.StackTrace, LogType.Error, exc );
			}
		}
	}
}
