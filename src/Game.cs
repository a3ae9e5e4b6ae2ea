/*
 * Holds the game-wide services of a Unity game: a name-keyed texture cache with one dictionary per
 * wrap mode, pools of sprite objects picked by exact texture size, display-mode setup, staged
 * start-up, and a self-update flow. Images are registered through LoadImage, LoadImageRaw or the
 * animation-list helpers. Once an image's texture is ready, GetSpriteForImage matches it to a
 * pooled sprite. Updating runs in order: ParseUpdatesIntoList fills the official and beta lists,
 * StartUpdateProcess queues versions oldest first, and each StartDownloadingNextUpdate call
 * fetches at most one file into the cache folder. Once the queue is empty, an external updater is
 * launched and the game closes.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using Zenmevel.Universal;

public partial class Game {

	public GameSettings GameSettings;

	/// <summary>
	/// ParseUpdatesIntoList compares against this number, so only listed versions above it count as
	/// updates.
	/// </summary>
	public const int GameVersion = 1000;

	public const int MIN_HEIGHT = 600;
	public const int MAX_HEIGHT = 6000;

	public const int MIN_WIDTH = 800;
	public const int MAX_WIDTH = 6000;

	public const int LAYER_NORMAL = 20;
	public const int LAYER_CLIPPED_TO_GAMEPLAY = 21;
	public const int LAYER_SECONDARY = 26;
	public const int LAYER_HIDDEN = 31;

	public const int MAX_INPROGRESS_WWW = 12;

	public const KeyCode KeyCode_MAX_VALUE = KeyCode.Joystick3Button19;

	/// <summary>
	/// These match the button indices that Unity's Input mouse functions take.
	/// </summary>
	public const int MOUSE_BUTTON_LEFT = 0;
	public const int MOUSE_BUTTON_RIGHT = 1;
	public const int MOUSE_BUTTON_MIDDLE = 2;

	/// <summary>
	/// A negative LocalCustomerID marks a trial copy, but a process running as multiplayer server
	/// is never treated as trial.
	/// </summary>
	public bool IsTrialModeBaseGame {
		get {
			return this.LocalCustomerID < 0 && !( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer );
		}
	}
	/// <summary>
	/// This currently gives the same answer as IsTrialModeBaseGame.
	/// </summary>
	public bool IsTrialModeEffective {
		get {
			if ( this.IsTrialModeBaseGame ) return true;
			return false;
		}
	}
	public void ProcessProducerConsumerQueue() {
	}

	/// <summary>
	/// There is one pool per exact sprite width and height, and GetSpriteForImage hands out objects
	/// from the pool matching a ready image's SpriteWidth by SpriteHeight, so a new size needs both
	/// a field here and a case there.
	/// </summary>
	public SpriteObjectList sn2x2;
	public SpriteObjectList sn4x4;
	public SpriteObjectList sn4x128;
	public SpriteObjectList sn8x8;
	public SpriteObjectList sn16x16;
	public SpriteObjectList sn16x32;
	public SpriteObjectList sn32x32;
	public SpriteObjectList sn64x8;
	public SpriteObjectList sn64x32;
	public SpriteObjectList sn64x64;
	public SpriteObjectList sn64x128;
	public SpriteObjectList sn64x256;
	public SpriteObjectList sn128x128;
	public SpriteObjectList sn128x4;
	public SpriteObjectList sn128x16;
	public SpriteObjectList sn128x32;
	public SpriteObjectList sn128x64;
	public SpriteObjectList sn128x256;
	public SpriteObjectList sn128x512;
	public SpriteObjectList sn256x256;
	public SpriteObjectList sn256x128;
	public SpriteObjectList sn256x64;
	public SpriteObjectList sn256x32;
	public SpriteObjectList sn256x512;
	public SpriteObjectList sn256x1024;
	public SpriteObjectList sn512x512;
	public SpriteObjectList sn512x256;
	public SpriteObjectList sn512x32;
	public SpriteObjectList sn512x128;
	public SpriteObjectList sn512x1024;
	public SpriteObjectList sn1024x1024;
	public SpriteObjectList sn1024x512;
	public SpriteObjectList sn1024x256;

	public Shader ssNormal;
	public Shader ssAdditive;
	public Shader ssPartialBlend;
	public Shader ssMultiplicative;
	public Shader ssInverseAdditive;
	public Shader ssInverseAdditiveWithAlpha;
	public Shader ssInverseSubtractive;
	public Shader ssExperimental;
	public Shader ssHSV;
	public Shader ssHSVAdditive;
	public GameObject musicObj;
	public Camera MainCameraCamera;

	public Thread MainThread;

	public int MainMenuViewportCenterX;
	public int MainMenuViewportCenterY;

	public ZenmevelPoint NonSim_DirectlyTargetedAimingReticleRelativePoint;

	private const int TileCullingDistance = 64;
	private const int VIEWPORT_SCROLL_CUTOFF = 100;

	public const int SCREEN_WIDTH = 800;
	public const int SCREEN_HEIGHT = 600;

	public const float MiddlingLightingModelDarknessAddStrength = -240f;
	public const float MiddlingLightingModelLitAddStrength = 160f;
	public const float MiddlingLightingModelLitRemoveStrength = 80f;
	public const float MiddlingLightingModelLitFullMax = 40f;
	public const float MiddlingLightingModelLitEyesightMax = 32f;

	public int RemainingItems {
		get { return LoadingGameImages.Count; }
	}

	public bool InvokeRequired {
		// MainThread must be assigned on the main thread before this is used; while it is null,
		// the comparison makes this true on every thread.
		get { return this.MainThread != Thread.CurrentThread; }
	}


	#region AnimationLists
	/// <summary>
	/// Frames are looked up by number: with three PNG files in Images/Fire, frames Images/Fire/1,
	/// Images/Fire/2 and Images/Fire/3 are registered without an extension, so the files must be
	/// numbered 1 to N with no gaps. A list that already has entries is left alone, so one list can
	/// be shared, and a missing folder leaves the list empty.
	/// </summary>
	public void FillAnimationList( List<GameImage> ImageList, string FolderName, int DesiredImageSize, bool LoadImmediately, CompressionType Compression, TextureWrapMode WrapMode ) {
		//if shared, return
		if ( ImageList.Count > 0 ) return;

		//if file missing, return
		string localFolderName = "Images/" + FolderName;
		string relativePath = Configuration.CurrentDirectory + localFolderName;
		if ( !Directory.Exists( relativePath ) ) return;

		string[] files = Directory.GetFiles( relativePath, "*.png" );
		
		GameImage image;
		// Counting runs from 1 through files.Length, so N files give N frames, and because
		// LoadImageRaw returns any cached entry, the same frame name in two lists yields the same
		// GameImage.
		for (int i = 1; i  <= files.Length; i++) {
			image = Instance.LoadImageRaw( localFolderName + "/" + i , DesiredImageSize, LoadImmediately, Compression, WrapMode, false );
			ImageList.Add( image );
		}
	}
	/// <summary>
	/// This works the same as FillAnimationList, except that FolderName is used as given, with no
	/// Images/ prefix, both for the folder check and for the frame names.
	/// </summary>
	public void FillAnimationListRaw( List<GameImage> ImageList, string FolderName, int DesiredImageSize, bool LoadImmediately, CompressionType Compression, TextureWrapMode WrapMode ) {
		//if shared, return
		if ( ImageList.Count > 0 ) return;

		//if file missing, return
		string relativePath = Configuration.CurrentDirectory + FolderName;
		if ( !Directory.Exists( relativePath ) ) return;

		string[] files = Directory.GetFiles( relativePath, "*.png" );
		
		int count = files.Length;
		GameImage image;
		for (int i = 1; i  <= count; i++) {
			image = Instance.LoadImageRaw( FolderName + "/" + i , DesiredImageSize, LoadImmediately, Compression, WrapMode, false );
			ImageList.Add( image );
		}
	}
	#endregion AnimationLists

	/// <summary>
	/// Applies the saved display mode: the chosen fullscreen resolution, the chosen window size, or
	/// simply windowed. Platforms without in-game resolution changes only switch fullscreen.
	/// </summary>
	public static void SetScreenResolution() {
		GameSettings settings = Instance.GameSettings;
		if ( !Instance.PlatformSupportsInGameResolutionChanges ) {
			Screen.fullScreen = settings.IsFullscreen;
			return;
		}
		// Fullscreen takes precedence over SizeWindow; when neither flag is set, fullscreen is
		// only turned off and no size is requested.
		if ( settings.IsFullscreen )
			Screen.SetResolution( settings.FullscreenWidth, settings.FullscreenHeight, true, settings.FullscreenPreferredRefreshRate );
		else if ( settings.SizeWindow )
			Screen.SetResolution( settings.WindowWidth, settings.WindowHeight, false );
		else
			Screen.fullScreen = false;
	}

	/// <summary>
	/// This is true only for the Windows player, the Mac player and the Windows editor; every other
	/// platform, including the Mac editor, takes the fullscreen-only path in SetScreenResolution.
	/// </summary>
	public bool PlatformSupportsInGameResolutionChanges {
		get {
			if ( this.haveCalculated_platformSupportsInGameResolutionChanges == false ) {
				this.platformSupportsInGameResolutionChanges =
					Application.platform == RuntimePlatform.WindowsPlayer ||
					Application.platform == RuntimePlatform.OSXPlayer ||
					Application.platform == RuntimePlatform.WindowsEditor;
			}
			return this.platformSupportsInGameResolutionChanges;
		}
	}
	/// <summary>
	/// The shorter overloads default LoadImmediately and ShouldLoadEvenOnServer to false.
	/// </summary>
	public GameImage LoadImage( string TextureLookupName, int DesiredImageSize, CompressionType Compression, TextureWrapMode WrapMode ) {
		return LoadImage( TextureLookupName, DesiredImageSize, Compression, WrapMode, false, false );
	}
	public GameImage LoadImage( string TextureLookupName, int DesiredImageSize, CompressionType Compression, TextureWrapMode WrapMode, bool LoadImmediately ) {
		return LoadImage( TextureLookupName, DesiredImageSize, Compression, WrapMode, LoadImmediately, false );
	}
	/// <summary>
	/// On a cache hit, DesiredImageSize, Compression and LoadImmediately are ignored, so the first
	/// registration decides them and nothing is queued. Clamp has its own dictionary and every
	/// other wrap mode shares the Repeat one, so the same name can exist once in each. On a miss,
	/// the new image is stored first and queued only when LoadImmediately is true.
	/// </summary>
	public GameImage LoadImage( string TextureLookupName, int DesiredImageSize, CompressionType Compression, TextureWrapMode WrapMode, bool LoadImmediately, bool ShouldLoadEvenOnServer ) {
		if ( WrapMode == TextureWrapMode.Clamp ) {
			if ( GameImagesClamp.ContainsKey( TextureLookupName ) )
				return GameImagesClamp[TextureLookupName];
		} else {
			if ( GameImagesRepeat.ContainsKey( TextureLookupName ) )
				return GameImagesRepeat[TextureLookupName];
		}

		GameImage img = new GameImage( TextureLookupName, false, Compression, WrapMode, ShouldLoadEvenOnServer );
		img.IsHighPriorityLoad = false;
		img.DesiredImageSize = DesiredImageSize;

		if ( WrapMode == TextureWrapMode.Clamp )
			GameImagesClamp[TextureLookupName] = img;
		else
			GameImagesRepeat[TextureLookupName] = img;

		if ( LoadImmediately ) img.QueueForLoading();
		return img;
	}
	/// <summary>
	/// Registers the frames of an animation at the size wanted, before an animator asks for them.
	/// Frames are named Base, Base2, Base3 and so on, with no number on the first.
	/// </summary>
	public void LoadImageListUsingNewNamingConvention( string BaseName, int FirstNumber, int Count, int DesiredImageSize, bool LoadImmediately, CompressionType Compression, TextureWrapMode WrapMode ) {
		// With FirstNumber 1 and Count 3 this registers Base, Base2 and Base3; with FirstNumber 0,
		// both 0 and 1 map to Base, and the second call just returns the cached entry.
		for ( int i = FirstNumber; i < FirstNumber + Count; i++ )
			this.LoadImage( i <= 1 ? BaseName : BaseName + i, DesiredImageSize, Compression, WrapMode, LoadImmediately );
	}
	/// <summary>
	/// This is a lookup only: it never creates or queues anything and returns null for a name not
	/// registered in that wrap mode's dictionary.
	/// </summary>
	public GameImage GetGameImage( string TextureLookupName, TextureWrapMode WrapMode ) {
		if ( WrapMode == TextureWrapMode.Clamp ) {
			if ( GameImagesClamp.ContainsKey( TextureLookupName ) )
				return GameImagesClamp[TextureLookupName];
		} else {
			if ( GameImagesRepeat.ContainsKey( TextureLookupName ) )
				return GameImagesRepeat[TextureLookupName];
		}
		return null;
	}
	/// <summary>
	/// Unlike LoadImage, a cache hit here does queue the image when LoadImmediately is true, while
	/// a miss still returns null and registers nothing.
	/// </summary>
	public GameImage GetGameImage( string TextureLookupName, TextureWrapMode WrapMode, bool LoadImmediately ) {
		GameImage img;
		if ( WrapMode == TextureWrapMode.Clamp ) {
			if ( GameImagesClamp.ContainsKey( TextureLookupName ) ) {
				img = GameImagesClamp[TextureLookupName];
				if ( LoadImmediately && img != null )
					img.QueueForLoading();
				return img;
			}
		} else {
			if ( GameImagesRepeat.ContainsKey( TextureLookupName ) ) {
				img = GameImagesRepeat[TextureLookupName];
				if ( LoadImmediately && img != null )
					img.QueueForLoading();
				return img;
			}
		}

		return null;
	}
	/// <summary>
	/// This uses the same cache and registration as LoadImage and differs only in passing true as
	/// the second GameImage constructor argument; the animation-list helpers use this path.
	/// </summary>
	public GameImage LoadImageRaw( string TextureLookupName, int DesiredImageSize, bool LoadImmediately, CompressionType Compression, TextureWrapMode WrapMode, bool ShouldLoadEvenOnServer ) {
		if ( WrapMode == TextureWrapMode.Clamp ) {
			if ( GameImagesClamp.ContainsKey( TextureLookupName ) )
				return GameImagesClamp[TextureLookupName];
		} else {
			if ( GameImagesRepeat.ContainsKey( TextureLookupName ) )
				return GameImagesRepeat[TextureLookupName];
		}

		GameImage img = new GameImage( TextureLookupName, true, Compression, WrapMode, ShouldLoadEvenOnServer );
		img.IsHighPriorityLoad = false;
		img.DesiredImageSize = DesiredImageSize;

		if ( WrapMode == TextureWrapMode.Clamp )
			GameImagesClamp[TextureLookupName] = img;
		else
			GameImagesRepeat[TextureLookupName] = img;

		if ( LoadImmediately ) img.QueueForLoading();
		return img;
	}

	/// <summary>
	/// An image whose texture is not ready gives null. Dimensions must match a pool exactly: a
	/// 64x128 image gets the next object from sn64x128, while 64x16 or 100x100 falls through every
	/// case, logs the size, sets DebugText and returns null.
	/// </summary>
	public SpriteObject GetSpriteForImage( IGameImage Img ) {
		if ( Img == null || !Img.IsTextureReady ) return null;
		switch ( Img.SpriteWidth ) {
		case 2:
			if ( Img.SpriteHeight == 2 ) return this.sn2x2.GetNextSpriteObject();  break;

		case 4:
			switch ( Img.SpriteHeight ) {
			case 4: return this.sn4x4.GetNextSpriteObject(); break;
			case 128: return this.sn4x128.GetNextSpriteObject(); break;
			}
			break;

		case 8:
			if ( Img.SpriteHeight == 8 ) return this.sn8x8.GetNextSpriteObject();
			break;

		case 16:
			if ( Img.SpriteHeight == 16 ) return this.sn16x16.GetNextSpriteObject(); else
			if ( Img.SpriteHeight == 32 ) return this.sn16x32.GetNextSpriteObject();
			break;

		case 32:
			if ( Img.SpriteHeight == 32 ) return this.sn32x32.GetNextSpriteObject();
			break;

		case 64:
			if ( Img.SpriteHeight == 8 ) return this.sn64x8.GetNextSpriteObject(); else
			if ( Img.SpriteHeight == 32 ) return this.sn64x32.GetNextSpriteObject(); else
			if ( Img.SpriteHeight == 64 ) return this.sn64x64.GetNextSpriteObject(); else
			if ( Img.SpriteHeight == 128 ) return this.sn64x128.GetNextSpriteObject(); else
			if ( Img.SpriteHeight == 256 ) return this.sn64x256.GetNextSpriteObject();
			break;

		case 128:
			if ( Img.SpriteHeight == 4 ) return this.sn128x4.GetNextSpriteObject(); else
			if ( Img.SpriteHeight == 16 ) return this.sn128x16.GetNextSpriteObject(); else
			if ( Img.SpriteHeight == 32 ) return this.sn128x32.GetNextSpriteObject(); else
			if ( Img.SpriteHeight == 64 ) return this.sn128x64.GetNextSpriteObject(); else
			if ( Img.SpriteHeight == 128 ) return this.sn128x128.GetNextSpriteObject(); else
			if ( Img.SpriteHeight == 256 ) return this.sn128x256.GetNextSpriteObject(); else
			if ( Img.SpriteHeight == 512 ) return this.sn128x512.GetNextSpriteObject();
			break;

		case 256:
			if ( Img.SpriteHeight == 32 ) return this.sn256x32.GetNextSpriteObject(); else
			if ( Img.SpriteHeight == 64 ) return this.sn256x64.GetNextSpriteObject(); else
			if ( Img.SpriteHeight == 128 ) return this.sn256x128.GetNextSpriteObject(); else
			if ( Img.SpriteHeight == 256 ) return this.sn256x256.GetNextSpriteObject(); else
			if ( Img.SpriteHeight == 512 ) return this.sn256x512.GetNextSpriteObject(); else
			if ( Img.SpriteHeight == 1024 ) return this.sn256x1024.GetNextSpriteObject();
			break;

		case 512:
			if ( Img.SpriteHeight == 32 ) return this.sn512x32.GetNextSpriteObject(); else
			if ( Img.SpriteHeight == 128 ) return this.sn512x128.GetNextSpriteObject(); else
			if ( Img.SpriteHeight == 256 ) return this.sn512x256.GetNextSpriteObject(); else
			if ( Img.SpriteHeight == 512 ) return this.sn512x512.GetNextSpriteObject(); else
			if ( Img.SpriteHeight == 1024 ) return this.sn512x1024.GetNextSpriteObject();
			break;

		case 1024:
			if ( Img.SpriteHeight == 256 ) return this.sn1024x256.GetNextSpriteObject(); else
			if ( Img.SpriteHeight == 512 ) return this.sn1024x512.GetNextSpriteObject(); else
			if ( Img.SpriteHeight == 1024 ) return this.sn1024x1024.GetNextSpriteObject();
			break;

		}
		Debug.Log( "Cannot Get Sprite for texture '" + Img.ImageDisplayName + "' because No standard image size " + Img.SpriteWidth + "x" + Img.SpriteHeight + "!" );
		Instance.DebugText = "No standard image size " + Img.SpriteWidth + "x" + Img.SpriteHeight + "!";
		return null;
	}
	/// <summary>
	/// In the editors and web players this does nothing, so the game keeps running; on other
	/// platforms Steamworks is shut down before the application quits.
	/// </summary>
	public void ForceClose() {
		switch ( Application.platform ) {
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXWebPlayer:
		case RuntimePlatform.WindowsWebPlayer:
		case RuntimePlatform.WindowsEditor:

		break;
		default:
			Steamworks.Shutdown();
			Application.Quit();
		break;
		}
	}
	
	/// <summary>
	/// The check is skipped when settings exist and turn automatic checks off, after a pthread
	/// error has been flagged, or while a check is marked as running; a null GameSettings does not
	/// block it.
	/// </summary>
	public void CheckForUpdates(MonoBehaviour Behavior) {
		if (this.GameSettings != null && !this.GameSettings.AutomaticallyCheckForUpdates) return;

		if (HasHadPThreadError) return;
		if ( !isCheckingForUpdate ) Behavior.StartCoroutine( CheckForUpdatesInner() );
	}
	private IEnumerator CheckForUpdatesInner() {
		if ( isCheckingForUpdate ) yield break;
		// The update work runs as a coroutine on MainCameraLogic rather than on the Behavior
		// passed in, so it lives as long as that object does.
		yield return MainCameraLogic.Instance.StartCoroutine( this.LookForAndDoUpdateOperations() );
	}
	/// <summary>
	/// Both lists are cleared first, so unreadable XML or a missing root leaves no updates listed;
	/// setting XmlResolver to null stops the document from pulling in external resources it
	/// references.
	/// </summary>
	private void ParseUpdatesIntoList( string Data ) {
		this.OfficialUpdates.Clear();
		this.BetaUpdates.Clear();

		XmlElement xml = null;
		XmlDocument xdoc = null;
		try {
			using ( var stringReader = new StringReader( Data ) ) {
				xdoc = new XmlDocument();
				xdoc.XmlResolver = null;
				xdoc.Load( stringReader );
				xml = xdoc.DocumentElement;
			}
		} catch ( Exception ) {
			return;
		}
		if ( xml == null )
			return;

		int Highest = GameVersion;
		int HighestOver1000 = GameVersion;

		int VersionNumber;
		bool IsPrerelease = false;
		string[] Data2;
		// Each update element's text is "version|data", where a leading B marks a beta; for
		// example, "B1004|x" gives beta 1004, and every B in the first field is removed before
		// parsing. Only versions above GameVersion are kept. A beta below the highest official
		// version read so far is dropped, so order matters: beta 1003 listed after official 1005
		// is skipped, but listed before it, 1003 is kept. An entry with no pipe or a non-numeric
		// version throws and only that entry is skipped.
		foreach ( XmlNode vn in xml.GetElementsByTagName( "update" ) ) {
			try {

				Data2 = vn.InnerText.Split( new char[] { '|' } );
				IsPrerelease = Data2[0].StartsWith( "B" );
				VersionNumber = System.Convert.ToInt32( Data2[0].Replace( "B", "" ) );
				if ( VersionNumber > GameVersion ) {
					if ( IsPrerelease ) {
						if ( VersionNumber < Highest ) continue;
						if ( VersionNumber > HighestOver1000 ) HighestOver1000 = VersionNumber;
						this.BetaUpdates.Add( VersionData.Create( VersionNumber, Data2[1] ) );
					} else {
						if ( VersionNumber > Highest ) Highest = VersionNumber;
						this.OfficialUpdates.Add( VersionData.Create( VersionNumber, Data2[1] ) );
					}
				}
			} catch ( Exception ) {
			}
		}
	}


	//Call this each time you are starting updates, as the way you do this may have changed (user may have changed options)
	public void SetUpdaterVariables() {
		string baseDirectory = "";
		// On Windows, the updater executable in the base directory is started directly. Everywhere
		// else, the system open command launches the updater app with -n for a new instance and
		// passes the rest after --args, with shell execution turned off.
		if ( Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor ) {
			baseDirectory = Configuration.CurrentBaseDirectory;
			this.UpdaterFile = baseDirectory + "AVWWAutoupdater-windows.exe";
			this.UpdaterArguments = "";
			this.UpdaterNoShell = false;
		} else {
			baseDirectory = Configuration.CurrentBaseDirectory;
			this.UpdaterFile = "open";
			this.UpdaterArguments = "-a '" + baseDirectory + "AVWWAutoUpdater-osx.app' -n --args ";
			this.UpdaterNoShell = true;
		}


		if ( this.UpdaterFile == "" ) {
			Instance.ShowInternalPopup( Language.Current.GetValue( "Err_GeneralH" ), Language.Current.GetValue( "Err_NoUpdater" ) );
			return;
		} else {
			// The cache folder sits under the local application data folder and is created here,
			// which StartUpdateProcess relies on when it lists the folder's files.
			this.UpdateCacheFolder =  Configuration.GetLocalApplicationDataFolder() + "updates/";
			if ( !Directory.Exists( this.UpdateCacheFolder ) ) Directory.CreateDirectory( this.UpdateCacheFolder );
		}
	}
	public void StartUpdateProcess() {
		// This must run after the update lists are filled; each call resets the cancel flag and
		// the download queue.
		this.SetUpdaterVariables();
		this.HasCanceledUpdate = false;
		this.UpdatesToDownload.Clear();

		VersionData VD;
		// Official updates take precedence, and betas are queued only when no official update is
		// listed. Sorting ascending turns 1004, 1002, 1003 into 1002, 1003, 1004, so downloads go
		// oldest first, because the downloader always takes index 0.
		if ( Instance.OfficialUpdates.Count > 0 ) {
			//set up to queue up the official updates
			Instance.OfficialUpdates.Sort( ( VersionData v1, VersionData v2 ) => { return v1.VersionNumber.CompareTo( v2.VersionNumber ); } );
			foreach ( VersionData ver in Instance.OfficialUpdates ) {
				VD = ver;
				this.UpdatesToDownload.Add( VD );
			}
		} else if ( Instance.BetaUpdates.Count > 0 ) {
			//set up to queue up the beta updates
			Instance.BetaUpdates.Sort( ( VersionData v1, VersionData v2 ) => { return v1.VersionNumber.CompareTo( v2.VersionNumber ); } );
			foreach ( VersionData ver in Instance.BetaUpdates ) {
				VD = ver;
				this.UpdatesToDownload.Add( VD );
			}
		}

		//wipe out the old updates folder!
		string[] files = Directory.GetFiles( this.UpdateCacheFolder );
		// Every file in the cache folder is deleted, so any version file
		// StartDownloadingNextUpdateInner finds there later was written after this call.
		foreach ( string file in files ) File.Delete( file );
	}
	/// <summary>
	/// This returns at once if the updater paths are empty or the update was canceled. Each call
	/// starts at most one download, and only while UpdateWWW is null. UpdateWWW is cleared only
	/// after a successful save, so a failed or canceled download leaves it set and no further
	/// download starts.
	/// </summary>
	public void StartDownloadingNextUpdate() {
		if ( this.UpdaterFile == "" || this.UpdateCacheFolder == "" || this.HasCanceledUpdate ) return;

		if ( this.UpdatesToDownload.Count > 0 ) {
			if ( this.UpdateWWW == null ) {
				if ( HasHadPThreadError ) {
					ZenmevelGUIManager.Instance.AddLocalMessage( "Could not download update because of pthread_getschedparam error!  Advice: save your game and restart the program asap.", ColorMath.LightRed );
					return;
				} else MainCameraLogic.Instance.StartCoroutine( StartDownloadingNextUpdateInner() );
			}
		} else {
			// When the queue is empty and at least one version was downloaded, the versions are
			// written in ascending order, separated by spaces, to updatelist.txt, for example
			// "1002 1003 1004". The list is then cleared before the updater runs, so a later call
			// writes nothing again.
			if ( this.DownloadedUpdates.Count > 0 && this.UpdateWWW == null ) {
				this.DownloadedUpdates.Sort( ( VersionData v1, VersionData v2 ) => { return v1.VersionNumber.CompareTo( v2.VersionNumber ); } );
				bool first = true;

				using ( var sw = new System.IO.StreamWriter( this.UpdateCacheFolder + "updatelist.txt", false ) ) {
					foreach ( VersionData ver in this.DownloadedUpdates ) {
						if ( first ) first = false;
						else sw.Write( " " );
						sw.Write( ver.VersionNumber );
					}
					sw.Close();
				}
				this.DownloadedUpdates.Clear();

				RunExternalUpdater( false );
			}
		}
	}
	/// <summary>
	/// Without ForceRun, the updater is launched at most once for this Game instance, because
	/// hasExternalBeenRun is set before the attempt even if the launch fails. Both branches pass
	/// the cache folder after --updatesdir and close the game right after starting the process.
	/// </summary>
	public void RunExternalUpdater( bool ForceRun ) {
		if ( !ForceRun ) {
			if ( this.hasExternalBeenRun ) return;
		}
		this.hasExternalBeenRun = true;
		if ( this.UpdaterNoShell ) {
			try {
				System.Diagnostics.Process.Start( new System.Diagnostics.ProcessStartInfo( this.UpdaterFile, this.UpdaterArguments + " --updatesdir \"" + this.UpdateCacheFolder + "\"" ) { UseShellExecute = false } );
				Instance.ForceClose();
			} catch {
				Instance.ShowInternalPopup( Language.Current.GetValue( "Err_GeneralH" ), Language.Current.GetValue( "UpdatePackageFailed1" ) + UpdaterFile + this.UpdaterArguments + "\n\n" + Language.Current.GetValue( "UpdatePackageFailed2" ) );
			}
		} else {
			// A failed launch on this path is swallowed with no message and the game keeps
			// running; the error popup is shown only on the non-shell path.
			try {
				System.Diagnostics.Process.Start( this.UpdaterFile, " --updatesdir \"" + this.UpdateCacheFolder + "\"" );
				Instance.ForceClose();
			} catch {
			}
		}
	}

	/// <summary>
	/// This handles only the first queued version. The platform name picks the server folder, and
	/// on platforms not listed it stays empty.
	/// </summary>
	private IEnumerator StartDownloadingNextUpdateInner() {
		string BaseURL = WebServerAddress + "updates/";
		string PlatformString = "";
		switch ( Application.platform ) {
		case RuntimePlatform.WindowsEditor:
		case RuntimePlatform.WindowsPlayer:
			PlatformString = "Windows";
			break;
		case RuntimePlatform.WindowsWebPlayer:
			PlatformString = "WindowsWeb";
			break;
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
			PlatformString = "Mac";
			break;
		case RuntimePlatform.OSXWebPlayer:
			PlatformString = "MacWeb";
			break;
		}
		string RestOfURL = "";

		VersionData verData = this.UpdatesToDownload[0];
		//check to see if we already have downloaded this file
		string[] files = Directory.GetFiles( this.UpdateCacheFolder, verData.VersionNumber + ".txt" );
		// A file named after the version, such as 1003.txt, means that version is already
		// downloaded, so it moves to DownloadedUpdates without a request; the next
		// StartDownloadingNextUpdate call moves on.
		if ( files.Length > 0 ) {
			this.UpdatesToDownload.RemoveAt( 0 );
			this.DownloadedUpdates.Add( verData );
			yield break;
		} else {
			//if they cancel
			if ( Game.Instance.HasCanceledUpdate ) yield break;

			RestOfURL = PlatformString + "/" + verData.DownloadURLWithoutZipExtension;

			//if they cancel
			if ( Game.Instance.HasCanceledUpdate ) yield break;

			// The random query value is a whole number from 0 to 99 and makes repeated requests
			// differ, so caches are less likely to return an old copy. UpdateWWW and the
			// current-update fields are set before yielding, so other code can see that a download
			// is in flight.
			WWW www = new WWW( BaseURL + RestOfURL + "?cachekiller=" + Mathf.FloorToInt( UnityEngine.Random.value * 100f ) );
			this.UpdateWWW = www;
			Instance.CurrentUpdateData = verData;
			Instance.HasCurrentUpdateData = true;
			yield return www;

			Instance.HasCurrentUpdateData = false;

			//they may have canceled while WWW was running
			if ( Game.Instance.HasCanceledUpdate ) yield break;

			// On success, the bytes are written only if the cache folder holds no .wav file;
			// otherwise a popup is shown and the version stays queued. The saved name, the version
			// plus .txt, is what the earlier check looks for and what updatelist.txt lists.
			if ( String.IsNullOrEmpty( www.error ) ) {
				bool IsClear = true;
				if ( Directory.Exists( this.UpdateCacheFolder ) ) {
					files = Directory.GetFiles( this.UpdateCacheFolder, "*.wav" );
					if ( files.Length > 0 ) IsClear = false;
				}
				if ( IsClear ) {
					File.WriteAllBytes( this.UpdateCacheFolder + verData.VersionNumber + ".txt", www.bytes );
					this.UpdatesToDownload.RemoveAt( 0 );
					this.DownloadedUpdates.Add( verData );
					this.UpdateWWW = null;
				} else {
					Instance.ShowInternalPopup( Language.Current.GetValue( "UpdateDownloadFailed" ), Language.Current.GetValue( "Err_UpdateInUseClearUpdates" ) );
				}
			} else {
				//if they cancel
				if ( Game.Instance.HasCanceledUpdate ) yield break;

				// A download error is logged and shown with the error text and the relative URL,
				// and the version stays first in the queue.
				Debug.Log( "Error downloading update: " + www.error );
				Instance.ShowInternalPopup( Language.Current.GetValue( "UpdateDownloadFailed" ), string.Format( Language.Current.GetValue( "Err_UpdateCheckFailed1" ), www.error, RestOfURL ) );
			}
		}

	}

	public void InitializeGame() {
		this.StartMultiStageProcess( MultiStageProcessType.GameInit );
		// HasStartedInit is set only after StartMultiStageProcess returns, so if that call throws,
		// the flag stays false.
		this.HasStartedInit = true;
	}

	/// <summary>
	/// The second half of start-up, after LoadFirstCriticalData: one step per call, so the loading
	/// window shows each step. The type tables are built in dependency order, since constructors
	/// read the tables built before them. Returns false once start-up is complete.
	/// </summary>
	public bool ContinueInitializeGame() {
		// Steps follow CurrentMultiStageProcessStep, so steps 0 to 6 each run once and any later
		// step value finishes start-up.
		switch ( this.CurrentMultiStageProcessStep ) {
		case 0:
			ParticlePatternData.Initialize();
			NonSimEffectTypeData.Initialize();
			return true;
		case 1:
			MissionTypeData.Initialize();
			GuardianPowerProfessionTypeData.Initialize();
			CityStructureTypeData.Initialize();
			CityManagementTaskTypeData.Initialize();
			MacrogameLocationTypeData.Initialize();
			MacrogameEnvironmentalThreatTypeData.Initialize();
			StrategyMapTaskTypeData.Initialize();
			return true;
		case 2:
			InventoryItemTypeData.Initialize();
			GuardianPowerTypeData.Initialize();
			RegionTypeData.Initialize();
			MaterialTypeData.Initialize();
			return true;
		case 3:
			AbilityTypeData.Initialize();
			OngoingConditionTypeData.Initialize();
			return true;
		case 4:
			GameEntityTypeData.Initialize();
			return true;
		case 5:
			SuperRegionTypeData.Initialize();
			UnlockConditionTypeData.Initialize();
			ContinentEventTypeData.Initialize();
			Achievement.Initialize();
			FloatingDecorationTypeData.Initialize();
			TileLayerTypeData.Initialize();
			MusicTypeData.Initialize();
			DungeonNodeTypeData.Initialize();
			DialogueTypeData.Initialize();
			WeakspotTypeData.Initialize();
			GameMechanicTypeData.Initialize();
			return true;
		case 6:
			KeyBindData.Initialize();
			CustomAxisInternalData.Initialize();
			CustomAxisData.Initialize();
			ScreenResolutionData.Initialize();
			CraftingCategoryMenu.CraftingCategoryData.Initialize();
			MysteryTypeMenu.MysteryTypeData.Initialize();
			ReferenceMenu.ReferenceSectionData.Initialize();
			// The HUD art is registered with size 0, clamp wrapping and no compression, and
			// without LoadImmediately, so nothing is queued for loading here.
			animLifeMeter = OtherAnimator.Create( "HUD/LifeMeter", 21, CompressionType.None, TextureWrapMode.Clamp, 0, SpriteDict.None, false );
			imgLifeMeterBackground = this.LoadImage( "HUD/LifeMeterBackground", 0, CompressionType.None, TextureWrapMode.Clamp );
			imgPercentageBarSmallBackground = this.LoadImage( "HUD/PercentageBarSmallBackground", 0, CompressionType.None, TextureWrapMode.Clamp );
			imgPercentageBarSmallForeground = this.LoadImage( "HUD/PercentageBarSmallForeground", 0, CompressionType.None, TextureWrapMode.Clamp );
			imgPercentageBarBackground = this.LoadImage( "HUD/PercentageBarBackground", 0, CompressionType.None, TextureWrapMode.Clamp );
			imgPercentageBarForeground = this.LoadImage( "HUD/PercentageBarForeground", 0, CompressionType.None, TextureWrapMode.Clamp );
			return true;
		default:
			// HasFinishedInit is set before the server world loads, so it is true even if that
			// load fails. A multiplayer server loads the world named on the command line and
			// starts the network server only when the load succeeds; otherwise it shows the folder
			// it looked in.
			this.HasFinishedInit = true;
			if ( this.ProcessMode == ProcessMode.MultiplayerServer ) {
				if ( World.Instance.LoadWorldFromDisk( this.ServerModeWorldNameFromCommandLine, false ) ) {
					this.SetRunStatus( RunStatus.Running );
					NetworkServerWrapper.Instance.StartServer();
				} else
					Instance.ShowInternalPopup( Language.Current.GetValue( "ErrorCouldNotLoadWorld" ), Language.Current.GetValue( "ErrorCouldNotLoadWorldDetails" ) + Configuration.CurrentDirectory + "Worlds/" + this.ServerModeWorldNameFromCommandLine );
			}
			// The update check runs in every process mode once start-up is done, and returning
			// false tells the caller to stop stepping.
			this.CheckForUpdates( MainCameraLogic.Instance );
			return false;
		}
	}

	/// <summary>
	/// This collects, then allocates MegabytesToAllocate times 1024 arrays of 1024 bytes, all held
	/// at once. For example, 64 gives 65536 arrays, or 64 MB, so the runtime's heap must grow to
	/// hold them; dropping the reference and collecting again frees them. Zero allocates nothing
	/// beyond the two collections, and a negative value throws when the outer array is created.
	/// </summary>
	public void StretchTheGC( int MegabytesToAllocate ) { System.GC.Collect();
		object[] objs = new object[MegabytesToAllocate * 1024];
		for ( int i = 0; i < objs.Length; i++ )
			objs[i] = new byte[1024];
		objs = null;
		System.GC.Collect();
	}
}
