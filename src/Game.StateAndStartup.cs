/*
 * Holds process-wide game state for this partial class and the startup routines that run before
 * play. LoadFirstCriticalData works out the runtime data directory from the engine's data path and
 * the platform, then deletes old error logs. It then initializes localization, fonts, nine-part
 * panel meshes, settings, licensing, and sky and weather data, in an order where later steps read
 * what earlier ones set. The local player account is reached only through a getter and setter that
 * report assertion failures in server mode or while RunStatus is GameStart. Pending ability uses
 * live in two private lists that GetAreThereAnyPendingAbilityUsesForEntity searches. Target
 * cycling fills the shared Chunk.workingEntities list and always empties it again when it
 * finishes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.Threading;

public partial class Game {
    public bool IsSteamVersion = false;
    public bool IsDeveloperMode = false;
    public bool IsTestingMultiplayerSerializationEvenInSinglePlayer = false;

    public bool IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing = true;
    /// <summary>
    /// Holds a queued use rather than a flag; null means no use is recorded here.
    /// </summary>
    public QueuedAbilityUse IsInAbilityDeserializationOrProcessing = null;
    public bool IsInInitialWorldRegionGenerationOrWorldUpgrade = false;

    public bool IsClientWaitingForResponseToSentChunkTransitionQueueingAbilityMessage = false;

    public UnityEngine.GameObject[] soundObjs = new UnityEngine.GameObject[16];

    public bool TestMode = false;
    public string DebugText = "";
    public List<VersionData> OfficialUpdates = new List<VersionData>();
    public List<VersionData> BetaUpdates = new List<VersionData>();
    
	/// <summary>
	/// Scans both private queues in turn and returns true at the first use whose UsingEntityID
	/// matches and whose ability raw type is in AbilityTypesToCheckFor. For example, if entity 42
	/// has a Fireball use only in the sent-and-waiting list, a check for (Fireball) finds nothing
	/// in the first loop and returns true in the second. An entity with no uses in either list
	/// yields false.
	/// </summary>
	public bool GetAreThereAnyPendingAbilityUsesForEntity(long UsingEntityID, params AbilityType[] AbilityTypesToCheckFor) {
		for ( int i = 0; i < this.queuedAbilityUses.Count; i++ ) {
			QueuedAbilityUse use = this.queuedAbilityUses[i];
			if ( use.UsingEntityID == UsingEntityID ) {
				if ( ZenmevelArrayMethods.Contains( AbilityTypesToCheckFor, use.Ability.TypeData.RawType ) )
					return true;
			}
		}
		// Uses this process has already sent and is still waiting on also count as pending, so a
		// check does not report false just because the use has left the local queue.
		for ( int i = 0; i < this.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Count; i++ ) {
			QueuedAbilityUse use = this.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse[i];
			if ( use.UsingEntityID == UsingEntityID ) {
				if ( ZenmevelArrayMethods.Contains( AbilityTypesToCheckFor, use.Ability.TypeData.RawType ) )
					return true;
			}
		}
		return false;
	}

    /// <summary>
    /// Reads are reported as assertion failures in server mode, and while RunStatus is still
    /// GameStart (its starting value). The value handed back is the private localPlayerAccount
    /// field.
    /// </summary>
    public PlayerAccount LocalPlayerAccount {
		get {
			if ( Instance.ProcessMode == ProcessMode.MultiplayerServer )
				ZenmevelDebugging.ProcessAssertionFailure( "Error: attempt to get LocalPlayerAccount when ProcessMode == MultiplayerServer!" );
			if ( Instance.RunStatus == RunStatus.GameStart )
				ZenmevelDebugging.ProcessAssertionFailure( "Error: attempt to get LocalPlayerAccount when RunStatus == GameStart!"  );
			return localPlayerAccount;
        }   
    }
    /// <summary>
    /// Applies the same two assertion checks as the getter. A null account is accepted; images are
    /// preloaded only when the new account has a controlled entity.
    /// </summary>
    public void SetLocalPlayerAccount( PlayerAccount PlayerAccount ) {
		if ( Instance.ProcessMode == ProcessMode.MultiplayerServer )
			ZenmevelDebugging.ProcessAssertionFailure( "Error: attempt to set LocalPlayerAccount when ProcessMode == MultiplayerServer!" );
		if ( Instance.RunStatus == RunStatus.GameStart )
			ZenmevelDebugging.ProcessAssertionFailure( "Error: attempt to get LocalPlayerAccount when RunStatus == GameStart!"  );
		// Assigning the account that is already set returns here, so PreloadAllImages is not run
		// again for the same entity.
		if ( this.localPlayerAccount == PlayerAccount )
			return;
        this.localPlayerAccount = PlayerAccount;
        if ( localPlayerAccount != null && localPlayerAccount.CurrentlyControlledEntity != null )
            localPlayerAccount.CurrentlyControlledEntity.PreloadAllImages();
    }
    public Dictionary<string, GameImage> GameImagesClamp = new Dictionary<string, GameImage>();
    public Dictionary<string, GameImage> GameImagesRepeat = new Dictionary<string, GameImage>();
    public Dictionary<string, GameImage> LoadingGameImages = new Dictionary<string, GameImage>();

    public Dictionary<string, RefPair<AudioClip, DateTime>> InstantSounds = new Dictionary<string, RefPair<AudioClip, DateTime>>();

    #region public void InitializeCharacterWithBasicLoadout( GameEntity Entity )
    /// <summary>
    /// First ensures the player-character sub data exists and recalculates world-map distances from
    /// its location. It then grants items only when the inventory is null or empty. Dead players
    /// get nothing. Ghosts get an exit-to-world-map gem only in a test world. Actors that can be
    /// NPCs get nothing outside a test world and a large kit inside one.
    /// </summary>
    public void InitializeCharacterWithBasicLoadout( GameEntity Entity ) {
        // Must run before the distance call below, which reads WorldMapLocationSim from this sub
        // data.
        if ( Entity.PlayerCharacterInstanceSubData == null )
            Entity.PlayerCharacterInstanceSubData = new GameEntityInstancePlayerCharacterSubData();
        World.Instance.CalculateDistancesFromLocalCharacter( Entity.PlayerCharacterInstanceSubData.WorldMapLocationSim.X, Entity.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y, 1 );

        // A second call on an entity that already carries anything adds no items, although the
        // distance recalculation above has still run.
        if ( Entity.Inventory != null && Entity.Inventory.GetHasAnyItems() )
            return;

        if ( Entity.TypeData.IsDeadPlayer ) {
            //Do Nothing
        } else if ( Entity.TypeData.Type == GameEntityType.PlayerGhost ) {
            if ( World.Instance.IsTestWorld ) {
                InventoryItem spellGem = InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, AbilityType.ExitToWorldMapSpell );
                Entity.AddItemToInventory( spellGem );
            }
        } else {
			// PlayerCharacterInstanceSubData is always non-null here because of the first step, so
			// this branch turns only on the NPC check and IsTestWorld. Entities whose ActorSubData
			// is null, or that cannot be NPCs, fail both branches and receive nothing.
			if ( Entity.TypeData.ActorSubData != null && Entity.TypeData.ActorSubData.GetCanBeNPC( true, true ) && Entity.PlayerCharacterInstanceSubData != null && !World.Instance.IsTestWorld ) {
                return;
			} else if ( Entity.TypeData.ActorSubData != null && Entity.TypeData.ActorSubData.GetCanBeNPC( true, true ) && World.Instance.IsTestWorld ) {
				InventoryItem spellGem = InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, AbilityType.Fireball );
                Entity.AddItemToInventory( spellGem );
				InventoryItem woodPlatform = InventoryItem.CreateEntityTypeRelated( InventoryItemType.DeployableItem, GameEntityType.WoodPlatform );
                // The same InventoryItem object is passed on each of the 9999 calls; the other
                // 9999 loops below do the same with their item.
                for ( int i = 0; i < 9999; i++ )
					Entity.AddItemToInventory( woodPlatform );
                spellGem = InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, AbilityType.MiasmaWhip );
                Entity.AddItemToInventory( spellGem );
                spellGem = InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, AbilityType.StormDash );
				Entity.AddItemToInventory( spellGem );
				// spellGem still refers to the StormDash gem added just above, so EnergySlice is
				// socketed into that gem instead of being added to the inventory by itself.
				InventoryItem spellGemEarly = InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, AbilityType.EnergySlice );
                spellGem.AddGemSocket( spellGemEarly );
                // Reassigning spellGem here does not affect the StormDash gem, which is already in
                // the inventory with its socket filled.
                spellGem = InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, AbilityType.TidalPulse );
				Entity.AddItemToInventory(spellGem);
				spellGem = InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, AbilityType.CreepingDeath );
				Entity.AddItemToInventory(spellGem);
				spellGem = InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, AbilityType.ForestRage );
				Entity.AddItemToInventory(spellGem);
                spellGem = InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, AbilityType.ExitToWorldMapSpell );
                Entity.AddItemToInventory( spellGem );
				spellGem = InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, AbilityType.Nightfall );
				Entity.AddItemToInventory(spellGem);
				spellGem = InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, AbilityType.Sunrise );
                Entity.AddItemToInventory(spellGem);
				InventoryItem playerCrate = InventoryItem.CreateEntityTypeRelated( InventoryItemType.DeployableItem, GameEntityType.PlayerCrate );
				for ( int i = 0; i < 9999; i++ )
					Entity.AddItemToInventory( playerCrate );
                InventoryItem upgradeStone = InventoryItem.CreateAbilityRelated( InventoryItemType.SingleUseAbilityObject, AbilityType.UpgradeStone );
                for ( int i = 0; i < 9999; i++ ) 
					Entity.AddItemToInventory( upgradeStone );
                InventoryItem glyphTransplantScroll = InventoryItem.CreateAbilityRelated( InventoryItemType.SingleUseAbilityObject, AbilityType.GlyphTransplantScroll );
                for ( int i = 0; i < 9999; i++ ) 
					Entity.AddItemToInventory( glyphTransplantScroll );
                InventoryItem decoyFireworks = InventoryItem.CreateEntityTypeRelated( InventoryItemType.DeployableItem, GameEntityType.DecoyFireworks );
                for (int i = 0; i < 9999; i++)
                    Entity.AddItemToInventory(decoyFireworks);
                spellGem = InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, AbilityType.RideTheLightning );
				Entity.AddItemToInventory(spellGem);
                spellGem = InventoryItem.CreateAbilityRelated(InventoryItemType.SpellGem, AbilityType.Miniature);
                Entity.AddItemToInventory(spellGem);
                InventoryItem lightEmittingEnchant = InventoryItem.CreateEnchant( InventoryItemType.LightEmittingEnchant );
				Entity.AddItemToInventory(lightEmittingEnchant);
				InventoryItem heatsuitEnchant = InventoryItem.CreateAbilityRelated( InventoryItemType.InfiniteAbilityObject, AbilityType.TogglePlayerHeatsuitAdvanced );
                Entity.AddItemToInventory( heatsuitEnchant );
				InventoryItem snowsuitEnchant = InventoryItem.CreateAbilityRelated( InventoryItemType.InfiniteAbilityObject, AbilityType.TogglePlayerSnowsuit );
                Entity.AddItemToInventory( snowsuitEnchant );
                InventoryItem batScroll = InventoryItem.CreateAbilityRelated( InventoryItemType.SpellScroll, AbilityType.TogglePlayerBatScroll );
                for (int i = 0; i < 9999; i++)
                    Entity.AddItemToInventory(batScroll);
            }
        }
    }
    #endregion

	#region public void InitializeCharacterWithCatchupLoadout( GameEntity Entity )
	/// <summary>
	/// Unlike the basic loadout, this method performs no checks on entity type, world or existing
	/// inventory. It always adds 60 wood platforms and 16 upgrade stones, each loop passing one
	/// shared item object.
	/// </summary>
	public void InitializeCharacterWithCatchupLoadout( GameEntity Entity ) {
		InventoryItem woodPlatform = InventoryItem.CreateEntityTypeRelated( InventoryItemType.DeployableItem, GameEntityType.WoodPlatform );
        for ( int i = 0; i < 60; i++ ) 
			Entity.AddItemToInventory( woodPlatform );
		InventoryItem upgradeStone = InventoryItem.CreateAbilityRelated( InventoryItemType.SingleUseAbilityObject, AbilityType.UpgradeStone );
        for ( int i = 0; i < 16; i++ ) 
			Entity.AddItemToInventory( upgradeStone );
	}
	#endregion

    #region public void NonSim_TryToDirectlyTargetADifferentHostileEntity()
    /// <summary>
    /// Collects hostile, targetable actors from the controlled entity's current chunk and sorts
    /// them nearest first. It then moves the direct target to the entry after the current one. With
    /// sorted [A at 10, B at 25, C at 40], no current target gives A, current B gives C, and
    /// current C wraps to A. A current target that is not in the list also falls back to A. If no
    /// candidate qualifies, the existing target is left unchanged.
    /// </summary>
    public void NonSim_TryToDirectlyTargetADifferentHostileEntity() {
        if ( this.LocalPlayerAccount == null || this.LocalPlayerAccount.CurrentlyControlledEntity == null || this.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk == null )
            return;

        ZenmevelPoint playerPoint = this.LocalPlayerAccount.CurrentlyControlledEntity.CalculateCenterOfMass( 0 );
        ZenmevelRectangle viewportRectangle = this.GetViewportRectangle();
        
        // Chunk.workingEntities is a shared static list; it is cleared before filling, and the
        // finally block clears it again on every return path.
        Chunk.workingEntities.Clear();
        try {
            for ( int n = 0; n < this.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.GameEntities.Count; n++ ) {
				GameEntity entity = this.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.GameEntities[n];
				if ( entity.TypeData.Category != GameEntityCategory.Actor )
					continue;
                if ( entity.TypeData.CollisionProfile.AttackStance != AttackStance.IAmOnTheMonsterTeam )
                    continue;
                if ( !entity.TypeData.CanBeDirectlyTargetedByRangedSpells )
                    continue;
                if ( !entity.TypeData.CanBeDestroyed )
                    continue;
                if ( entity.GetIsConsideredAbsentFromChunk( AbsenteeType.MostPessimisticForTargeting ) )
                    continue;
				// Bosses and vengeful ghosts stay candidates even when off-screen. Every other
				// actor qualifies only when its spell collision rectangle intersects the viewport.
				if (!(entity.CharacterInstanceSubData != null && entity.TypeData.ActorSubData != null && (entity.CharacterInstanceSubData.BossType != BossType.None || entity.TypeData.ActorSubData.IsVengefulGhost))
                    && !viewportRectangle.IntersectsWith(entity.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell)))
                    continue;
                // The distance is stored on the entity itself so the sort comparator below can
                // read it, which overwrites any earlier WorkingInt value.
                entity.ActorInstanceSubData.WorkingInt = Mat.ApproxDistanceBetweenPointsFast( playerPoint, entity.CalculateCenterOfMass( 0 ) );
                Chunk.workingEntities.Add( entity );
            }

            // Orders candidates by ascending stored distance, so index 0 is the nearest.
            Chunk.workingEntities.Sort( delegate( GameEntity e1, GameEntity e2 ) {
                return e1.ActorInstanceSubData.WorkingInt.CompareTo( e2.ActorInstanceSubData.WorkingInt );
            } );

            GameEntity lastEntity = null;
            // This is true when a target already exists; in that case the loop looks for the entry
            // after it, not simply the nearest one.
            bool clearOldTargettedEntity = this.NonSim_DirectlyTargettedEntity != null;
            bool isRightEntity = false;
            for ( int i = 0; i < Chunk.workingEntities.Count; i++ ) {
                GameEntity entity = Chunk.workingEntities[i];
                // Only the first, nearest candidate passes this test, because lastEntity is set
                // here when a target exists and the method returns when none does.
                if ( lastEntity == null ) {
                    if ( !clearOldTargettedEntity ) {
                        this.NonSim_DirectlyTargettedEntity = entity;
                        return;
                    } else {
                        // The nearest candidate is remembered as the wrap-around choice used when
                        // no entry follows the current target.
                        lastEntity = entity;
                    }
                }
                // The first pass over the current target only sets isRightEntity; the next
                // candidate after it becomes the new target.
                if ( clearOldTargettedEntity ) {
                    if ( !isRightEntity ) {
                        if ( entity == this.NonSim_DirectlyTargettedEntity )
                            isRightEntity = true;
                    } else {
                        this.NonSim_DirectlyTargettedEntity = entity;
                        return;
                    }
                }
            }
            // This is reached when the current target was last in the order or absent from the
            // list, so the nearest candidate is chosen.
            if ( lastEntity != null ) {
                this.NonSim_DirectlyTargettedEntity = lastEntity;
                return;
            }
        } finally {
            Chunk.workingEntities.Clear();
        }
    } 
    #endregion
    public List<IncomingDamageResult> currentIncomingDamageResultQueue = new List<IncomingDamageResult>();
    private List<string> WorkingStringItemsToRemove = new List<string>();

    public int CurrentNonSimCycle = 0;
    public ColorCycle CurrentTargetDiffuse = new ColorCycle(
        /*Frequency:*/          0.2f,
        /* Color 1: */           ColorMath.White,
        /* Color 2: */           ColorMath.Red,
        /* Color 3: */           ColorMath.Black );
    public ColorCycle WorldMapEntityDiffuse = new ColorCycle(
        /*Frequency:*/  0.6f,
        /*Normal Color*/ ColorMath.FromAlphaAndColor( ColorMath.Orange, 0.7f ),
        /*Seized Color*/  ColorMath.FromAlphaAndColor( ColorMath.Black, 0.7f )    );
    public ColorCycle SeizedDiffuse = new ColorCycle(
        /*Frequency:*/          1f,
        /* Color 1: */           ColorMath.White,
        /* Color 2: */           ColorMath.Purple );

    public float CurrentNonSimJumpRotation = 0;
    public float NonSimTime = 0;
    private bool hasUpdatedCrossChunkEffects = false;

    public DateTime LastPingSent = DateTime.Now;
    public DateTime LastPingRecieved = DateTime.Now;
    public int GameSecond = 0;

    public bool WasMusicJustEnabled = false;

    public bool DisconnectedFromServer = false;
    public DateTime LastTriedReconnect = DateTime.Now;

    public bool FreezeGameLoop = false;

    /// <summary>
    /// LocalPlayerAccount reports assertion failures until this leaves GameStart.
    /// </summary>
    public RunStatus RunStatus = RunStatus.GameStart;
    public bool IsRunningCycle = false;
    public bool IsPausing = false;

    public List<WWW> inProgressWWWs = new List<WWW>();
    private bool isCheckingForUpdate = false;
    private bool hasExternalBeenRun = false;
    public bool UpdaterNoShell = false;
    public string UpdateCacheFolder = "";
    public string UpdaterFile = "";
    public string UpdaterArguments = "";
    public bool HasCanceledUpdate = false;

    public List<VersionData> UpdatesToDownload = new List<VersionData>();
    public List<VersionData> DownloadedUpdates = new List<VersionData>();
    public VersionData CurrentUpdateData = null;
    public bool HasCurrentUpdateData = false;

    public WWW UpdateWWW = null;
    public bool HasStartedInit = false;
    public bool HasFinishedInit = false;
    public Chunk MenuBackgroundChunk = null;

    private bool needToSaveWorldToDisk = false;
    private bool needToSaveRegionsToDisk = false;

	public int ActualWidth = 0;
	public int ActualHeight = 0;
    public UnityRenderer renderer = new UnityRenderer();

    public bool MouseCursorWasOverClickableElementSinceLastCheck = false;

    public List<NonSimFloatingText> HUDNonSimFloatingTexts = new List<NonSimFloatingText>();

    public MersenneTwister GameRandom = null;

    private readonly ZenmevelCharacterDoubleBuffer versionMessageBufferTop = new ZenmevelCharacterDoubleBuffer();
    private readonly ZenmevelCharacterDoubleBuffer versionMessageBufferBottom = new ZenmevelCharacterDoubleBuffer();

    public bool IsAnySkyTileVisible = true;
    

    public List<GameObject> audioObjects = new List<GameObject>();
    private int LastWidth = 0;
    private int LastHeight = 0;
    public int relatedPlayer = 0;
    #region public void DoFirstFixedUpdateInitialization()
    /// <summary>
    /// Scans every command-line argument, including the executable path that GetCommandLineArgs
    /// puts first. Only an argument exactly equal to "steam" (case-sensitive) sets
    /// IS_STEAM_VERSION; all others are ignored.
    /// </summary>
    public void DoFirstFixedUpdateInitialization(  ) {
        string[] args = Environment.GetCommandLineArgs();
		if ( args.Length > 0 ) {
			foreach ( string arg in args ) {
				switch ( arg ) {
					case "steam":
						IS_STEAM_VERSION = true;
						break;
				}
			}
		}
    }
    #endregion

    private bool hasLoadedFirstCriticalData = false;
    public bool IsApplicationExiting = false;
    #region public void LoadFirstCriticalData()
    /// <summary>
    /// The guard flag is set before any work, so a second call returns at once even if the first
    /// call hit an error partway through.
    /// </summary>
    public void LoadFirstCriticalData() {
        if ( this.hasLoadedFirstCriticalData )
            return;
        this.hasLoadedFirstCriticalData = true;

		try {
		// Records the calling thread as the main thread for later checks against it.
		Instance.MainThread = Thread.CurrentThread;
		Configuration.CurrentDirectory = UnityEngine.Application.dataPath;
		// Backslashes become forward slashes so the suffix tests below match on Windows paths as
		// well.
		Configuration.CurrentDirectory = Configuration.CurrentDirectory.Replace( "\\", "/" );
		bool isSetDirectory = false;
        if ( !Configuration.CurrentDirectory.EndsWith( "/" ) )
			Configuration.CurrentDirectory += "/";
        // When the data path ends in a known suffix, that suffix is cut off and RuntimeData/ is
        // appended. For example, the editor path C:/proj/Assets/ becomes C:/proj/RuntimeData/.
        switch ( UnityEngine.Application.platform ) {
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.WindowsEditor:
				if ( Configuration.CurrentDirectory.EndsWith( "Assets/" ) ) {
					Configuration.CurrentDirectory = Configuration.CurrentDirectory.Substring( 0,
						Configuration.CurrentDirectory.LastIndexOf( "Assets/" ) );
					Configuration.CurrentDirectory += "RuntimeData/";
					isSetDirectory = true;
				}
				break;
			case RuntimePlatform.WindowsPlayer:
				// D:/Game/AVVW_Data/ becomes D:/Game/RuntimeData/ by cutting at the last
				// occurrence of the suffix.
				if ( Configuration.CurrentDirectory.EndsWith( "AVVW_Data/" ) ) {
					Configuration.CurrentDirectory = Configuration.CurrentDirectory.Substring( 0,
						Configuration.CurrentDirectory.LastIndexOf( "AVVW_Data/" ) );
					Configuration.CurrentDirectory += "RuntimeData/";
					isSetDirectory = true;
				}
				break;
			case RuntimePlatform.OSXPlayer:
				if ( Configuration.CurrentDirectory.EndsWith( "AVVW.app/Contents/" ) ) {
					Configuration.CurrentDirectory = Configuration.CurrentDirectory.Substring( 0,
						Configuration.CurrentDirectory.LastIndexOf( "AVVW.app/Contents/" ) );
					Configuration.CurrentDirectory += "RuntimeData/";
					isSetDirectory = true;
				}
				break;
			// These platforms deliberately leave the directory unset, which sends them to the
			// working-directory fallback below.
			case RuntimePlatform.OSXWebPlayer:
			case RuntimePlatform.OSXDashboardPlayer:
			case RuntimePlatform.WindowsWebPlayer:
			case RuntimePlatform.WiiPlayer:
				isSetDirectory = false;
				break;
		}

		// Falls back to RuntimeData/ resolved against the process working directory.
		if ( !isSetDirectory ) {
			Configuration.CurrentDirectory = Path.GetFullPath( "RuntimeData/" );
			Configuration.CurrentDirectory = Configuration.CurrentDirectory.Replace( "\\", "/" );
		}
        // If the directory is missing, three trailing segments are removed: /a/b/c/d/RuntimeData/
        // loses the trailing slash, then RuntimeData, then d, and becomes /a/b/c/RuntimeData/. A
        // path with fewer slashes makes Substring throw, and the catch below logs the exception.
        if ( !Directory.Exists( Configuration.CurrentDirectory ) ) {
            for ( int i = 0; i < 3; i++ )
				Configuration.CurrentDirectory = Configuration.CurrentDirectory.Substring(0, Configuration.CurrentDirectory.LastIndexOf("/"));
			Configuration.CurrentDirectory += "/RuntimeData/";
        }
        // Every occurrence of /RuntimeData is removed, so /a/b/c/RuntimeData/ gives the base
        // directory /a/b/c/.
        Configuration.CurrentBaseDirectory = Configuration.CurrentDirectory.Replace( "/RuntimeData", "" );
		} catch ( System.Exception e ) {
			MainCameraLogic.Instance.LogWritten( "Load error: " + e.ToString() , e.StackTrace, LogType.Error, e );
	    }

        // Each call deletes the named log from the local application data folder if it exists; a
        // missing file is skipped.
        ClearErrorFileIfExists( "LocalizationMissingErrors.txt" );
        ClearErrorFileIfExists( "MysteryErrors.txt" );
        ClearErrorFileIfExists( "DPS.txt" );
        ClearErrorFileIfExists( "MonsterHealth.txt" );

        NonWindowFadeDisplayTypeData.Initialize();

		// This must precede the server world-name default below, which reads from
		// Language.Current.
		Language.Initialize("en");
        Mystery.Initialize("en");

        SpriteFont.Initialize();
        ChunkScript.Initialize();

		// The normal and highlighted variants of panels, buttons and menu tabs are built with
		// identical numbers.
		defPanel = new Sprite9PartMeshDefinition( 105, 49, 49, 65 );
		defPanelTrans = new Sprite9PartMeshDefinition( 105, 49, 49, 65 );
        defPanelTextWhite = new Sprite9PartMeshDefinition( 8, 8, 8, 8 );
        defPanelTextWhiteExtendsLeft = new Sprite9PartMeshDefinition( 8, 8, 13, 8 );
        defPanelDarkness = new Sprite9PartMeshDefinition( 0, 0, 0, 0 );

        defButton = new Sprite9PartMeshDefinition( 9, 12, 98, 26 ).Offsets( 0, -2 ).Padding( 9, 10, 10, 9 );
		defButtonHighlighted = new Sprite9PartMeshDefinition( 9, 12, 98, 26 ).Offsets( 0, -2 ).Padding( 9, 10, 10, 9 );
		defMenuTab = new Sprite9PartMeshDefinition( 7, 12, 90, 16 ).Padding( 4, 8, 8, 8 );
		defMenuTabHighlighted = new Sprite9PartMeshDefinition( 7, 12, 90, 16 ).Padding( 4, 8, 8, 8 );
		defVerticalScrollbar = new Sprite9PartMeshDefinition( 5, 5, 23, 19 );
		defVerticalScrollbarThumb = new Sprite9PartMeshDefinition( 4, 4, 10, 8 );
		defHorizontalSlider = new Sprite9PartMeshDefinition( 0, 4, 10, 0 );
		defTextbox = new Sprite9PartMeshDefinition( 8, 8, 19, 19 );
		defSingleSelectLabel = new Sprite9PartMeshDefinition( 8, 11, 28, 36 ).Padding( 6, 12, 32, 6 );
        defSingleSelectEntry = new Sprite9PartMeshDefinition( 9, 12, 98, 26 ).Offsets( 0, -2 ).Padding( 9, 10, 10, 9 );
       
		// In server mode, a world name given on the command line is kept, and only a null name
		// receives the localized default.
		if ( Instance.ProcessMode == ProcessMode.MultiplayerServer ) {
			if ( Instance.ServerModeWorldNameFromCommandLine == null )
				Instance.ServerModeWorldNameFromCommandLine = Language.Current.GetValue( "MultiplayerDefaultWorldName" );
		}
		// Settings must be loaded before the quality level is chosen and before the licence check,
		// which reads LicenseKey from them.
		this.GameSettings = GameSettings.LoadFromDisk();
        if ( this.GameSettings.UseVSync == true )
            UnityEngine.QualitySettings.currentLevel = QualityLevel.Beautiful;
        else
            UnityEngine.QualitySettings.currentLevel = QualityLevel.Good;
        // Processes without UI skip both platform initialization and the licence check, so
        // LocalCustomerID keeps its starting value of -1.
        if ( !IsUILess ) {
            Steamworks.Initialize();
            Instance.CheckLicenseKey(Instance.GameSettings.LicenseKey);
        }

		SkyTypeData.Initialize();
        WeatherTypeData.Initialize();
    }
    #endregion

    /// <summary>
    /// The filename is appended directly to the local application data folder path, and the file is
    /// deleted only if it exists.
    /// </summary>
    public static void ClearErrorFileIfExists( string ErrorFilename ) {
        string filenameLocalizationMissing = Configuration.GetLocalApplicationDataFolder() + ErrorFilename;
        if ( System.IO.File.Exists( filenameLocalizationMissing ) )
            System.IO.File.Delete( filenameLocalizationMissing );
    }

    public void ShowPopup( string Caption, string Text )
    {
        Popup.Instance.Show(Caption, Text, false, OptOutType.None);
    }

    /// <summary>
    /// Makes exactly the same Popup.Instance.Show call as ShowPopup.
    /// </summary>
    public void ShowModelessPopup( string Caption, string Text ) {
        Popup.Instance.Show(Caption, Text, false, OptOutType.None);
    }

    /// <summary>
    /// Appends the current stack trace, then writes the combined text both to the Unity log and to
    /// FailedAssertions.txt.
    /// </summary>
    public static void MainThreadOnly_DebugLogParanoiaAssertFailed( string Message ) {
        string fullMessage = Message + "\n-----------------------------------Stack Trace: " + Environment.StackTrace + "\n";
        UnityEngine.Debug.Log( fullMessage );
        Configuration.WriteToErrorFile( "FailedAssertions.txt", "FailedAssertions", fullMessage );
    }

    private DateTime lastDebugTextTime = DateTime.Now;
    private string lastDebugText = "";
    public string NextDebugText = "";
    public bool DebugOutputOn = false;
    public bool DebugShowAllRegionsOn = false;
    public bool DebugShowCollisionBoxes = false;
    public bool DebugShowBaseTileLayerInfo = false;
    public bool DebugShowCTLTileLayerInfo = false;
    public bool DebugHideGhost = false;
    public bool NetworkOutputOn = false;
    public bool IsMenuShowing = false;
    public bool ShowMenuRegardlessOfWindowState = false;
    public bool IsRendering = false;
    public bool ShouldUnloadImagesOnNextWorldMapLoad = false;
    public Tile DebugTileWithMouseCursorOverIt = null;

    private int viewportX = 0;
    private int viewportY = 0;
    private int viewportWidth = 0;
    private int viewportHeight = 0;
    private int viewportBaseWidth = 0;
    private int viewportBaseHeight = 0;
    private float viewportCenterXActual = 0f;
    private float viewportCenterYActual = 0f;
    private int viewportCenterXRounded = 0;
    private int viewportCenterYRounded = 0;
    /// <summary>
    /// Readonly and set to Mat.One, so zoom stays at one for the life of the object.
    /// </summary>
    private readonly FInt zoom = Mat.One;

    public bool WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = false;
    public int WaitUntilAllAssetsAreLoadedBeforeTryingToDrawSuccessCount = 0;

    
    public float GameDeltaTime = 0f;
    public bool LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall = false;
    public float PartialManaRechargeSavedFromPreviousSteps = 0f;
    public bool HasLoggedUnhandledException = false;
    public bool HasLoggedServerUnhandledException = false;
    private bool platformSupportsInGameResolutionChanges = false;
    private bool haveCalculated_platformSupportsInGameResolutionChanges = false;

    public List<CrossChunkEffect> QueuedCrossChunkEffects = new List<CrossChunkEffect>();
    private int lastDarknessDrawCycle = -1;
    public bool hasEverDrawnDarkness = false;
	private bool hasFinishedInitializingGUI = false;

    public ProcessMode ProcessMode = ProcessMode.SinglePlayer;
    public string ServerModeWorldNameFromCommandLine = null;

    public MusicTypeData currentMusicTypeData = null;
    public GameMusic currentMusic = null;
    public GameAmbientTrack currentAmbientTrack = null;
    public int MapRandomSeed = -1;

    #region public bool GetIsMouseCursorInsideGameWindow() {
    /// <summary>
    /// Uses the raw Input.mousePosition rounded to whole pixels. The bounds are inclusive, so with
    /// ActualWidth 1280, x = 1280 counts as inside, while x = 1281 or any negative coordinate
    /// returns false.
    /// </summary>
    public bool GetIsMouseCursorInsideGameWindow() {
        ZenmevelPoint MousePos = ZenmevelMouseInput.Instance.ScreenPoint;
        MousePos = ZenmevelPoint.Create(Mathf.RoundToInt(Input.mousePosition.x), Mathf.RoundToInt(Input.mousePosition.y));
        if (MousePos.X < 0 || MousePos.Y < 0 || MousePos.X > Game.Instance.ActualWidth || MousePos.Y > Game.Instance.ActualHeight)
            return false;
        else
            return true;
    } 
    #endregion

    /// <summary>
    /// Sorts by layer first and breaks ties by type name. Two structures on layer 2 are ordered by
    /// name, and a layer-1 structure always comes before either of them.
    /// </summary>
    private static int CompareCityStructuresByLayerThenName( CityStructure First, CityStructure Second ) {
        int result = First.TypeData.Layer.CompareTo( Second.TypeData.Layer );
        if ( result != 0 )
            return result;
        return First.TypeData.Name.CompareTo( Second.TypeData.Name );
    }

    #region public InputSource[] ActiveKeyBinds = new InputSource[105];
    /// <summary>
    /// Each of these arrays holds one slot per KeyBind value, indexed by the enum cast to int.
    /// </summary>
    public InputSource[] ActiveKeyBinds = new InputSource[(int)KeyBind.Length];
    public InputSource[] KeyBindsActiveLastStep = new InputSource[(int)KeyBind.Length];
    public InputSource[] DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress = new InputSource[(int)KeyBind.Length];
    public List<KeyBind> KeyBindsActivatedByGUIAliasLastFrame = new List<KeyBind>();
    public bool CanDoFullInputCheck = true;
    #endregion

    #region public bool[] ActiveKeyboardKeyCodes = new bool[410];
    public bool[] ActiveKeyboardKeyCodes = new bool[410];
    private KeyBind lastButtonDownFirstBind = KeyBind.None;
    private DateTime lastButtonDownFirstTime = DateTime.Now;
    private KeyBind nextToLastButtonDownFirstBind = KeyBind.None;
    private DateTime nextToLastButtonDownFirstTime = DateTime.Now;
    #endregion
    public int LocalCustomerID = -1;

    /// <summary>
    /// No licence key is issued or accepted by this build, so every key leaves LocalCustomerID at
    /// -1 and the game runs as the trial.
    /// </summary>
    public void CheckLicenseKey( string LicenseKey ) {
        this.LocalCustomerID = -1;
    }
    public bool HadButtonMouseOver = false;
    public int PlanetPriorityLevel = -1;
    public bool IsFindByShipShipType = false;


    #region MULTIPLAYER DEBUGGING
    public List<string> ServerReceivingDataLog = new List<string>();
    public StringBuilder ClientReceivingDataLog = new StringBuilder();
    public StringBuilder ClientServerReceivingDataLog = new StringBuilder();
    public StringBuilder ClientMessagesSentToServer = new StringBuilder();
	public readonly Dictionary<int, int> ClientReceivingData_tempParentToModuleFGNumberMappings = new Dictionary<int, int>();
    #endregion

    #region MULTIPLAYER MULTI-STEP PROCESSES
    public MultiStageProcessType CurrentMultiStageProcess = MultiStageProcessType.None;
    public int CurrentMultiStageProcessStep = -1;
    public string CurrentMultiStageProcessMessage = "";
    public MultiStageProcessType LastGUIMultiStageProcess = MultiStageProcessType.None;
    public int LastGUIMultiStageProcessStep = -1;


    #region public void LoadGame( int Width, int Height), //public void UnloadGame()
    public bool MustFullSyncAfterLoad = false;

    public string LoadingGameFilename = "";
    public string[] LoadingGameMessages = null;
    public int LoadingVersionInternal = 0;
    public int MessageParsingIndex = 0;
    public int LoadingItems = 0;
    public int LoadingHighPriorityItems = 0;
    public int LoadingImageCount = 0;
    #endregion
    #endregion

	public long TotalQueuedAbilityUsesThisSession = 0;
	/// <summary>
	/// Both queues are private and readonly; outside this file they are reached through
	/// GetAreThereAnyPendingAbilityUsesForEntity.
	/// </summary>
	private readonly List<QueuedAbilityUse> queuedAbilityUses = new List<QueuedAbilityUse>();
	private readonly List<QueuedAbilityUse> queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse = new List<QueuedAbilityUse>();

    public bool WorldClockShouldBeRunning = true;
    public float SecondsSinceProcessHasProcessedAnAbilityThatKeepsTheWorldClockGoing = 0;
    public float SecondsSinceThisClientHasSentHeartbeatMessageToServerWhileOnWorldMap = 0;

    /// <summary>
    /// Backing field for LocalPlayerAccount; SetLocalPlayerAccount is the setter shown, and it
    /// preloads images on a change.
    /// </summary>
    private PlayerAccount localPlayerAccount = null;
    public InputSource NonSim_LastUsedInputSource = InputSource.Mouse;
    public GameEntity NonSim_DirectlyTargettedEntity = null;
    public NonSimEffectSpawningProfile DirectlyTargettedNonSimEffectProfile = null;
    public MersenneTwister GameAIRandom = null;

    public int GameVersionInternal = 1;
    public int LocalPlayerNumber = 0;
}
