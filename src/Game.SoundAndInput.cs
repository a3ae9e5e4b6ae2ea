/*
 * Plays short sound effects and gathers each frame's input for the Game singleton, and resets
 * per-game state. A sound is loaded from Resources the first time its filename is asked for and
 * cached in InstantSounds. Each clip may restart at most once per 200 ms, and it plays on the
 * first idle pooled sound object. CheckInput rebuilds the active input contexts every frame before
 * the bindings check keys, or wipes all key input while the overlay, loading window or queued
 * cross-chunk effects block it. The two GUI mouse checks run before and after DrawGUI, and
 * ClearKeyDownsForBeginningOfNewStep moves current key binds into the last-step array at the start
 * of each step.
 */
using System;
using System.IO;
using Zenmevel.Universal;
using UnityEngine;

public partial class Game {
    #region Methods
    /// <summary>
    /// Resets world, entity and both GUI managers, zeroes the game clock and the carried-over
    /// partial mana recharge, then forces a garbage collection.
    /// </summary>
    public void ClearAllTraceOfExistingGame() {
        if ( Game.Instance == null ) { return; }

		this.DisconnectedFromServer = false;
		World.Instance.ClearAllState();
		// Only a multiplayer client falls back to single player; a server or single-player process
		// keeps its mode.
		if(this.ProcessMode == ProcessMode.MultiplayerClient) {
			this.SetProcessMode(ProcessMode.SinglePlayer);
		}
		this.GameSecond = 0;
		this.LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall = false;
		this.PartialManaRechargeSavedFromPreviousSteps = 0f;
		GameEntity.ReinitializeForNewGame();
		this.IsClientWaitingForResponseToSentChunkTransitionQueueingAbilityMessage = false;
		ZenmevelGUIManager.Instance.ReinitializeForNewGame();
		ZenmevelRawGUIManager.Instance.ReinitializeForNewGame();
		GC.Collect();
    }
    public void PlaySound(string Filename, SoundType Type) {
        PlayInstantSound(Filename, Type, true);
    }
    public void PlayInstantSound(string Filename, SoundType Type, bool PlayOneShot) {
		// The server check reads Game.Instance rather than this, so it applies even before the
		// other settings are consulted.
		if(Game.Instance.ProcessMode == ProcessMode.MultiplayerServer) { return; } //do not have audio play on the MP server

        // An empty name or disabled sound returns before any cache entry is made.
        if (Filename == "" || this.GameSettings.DisableSound) return;

		// First use of a filename searches InstantSounds/ and then InstantSounds/NonMovement/.
		if(!InstantSounds.ContainsKey(Filename)) {
			AudioClip clip = (AudioClip)Resources.Load("InstantSounds/" + Filename);
			if(clip == null) { clip = (AudioClip) Resources.Load("InstantSounds/NonMovement/" + Filename); }

			if(clip == null) {
				if(this.ProcessMode != ProcessMode.MultiplayerServer) {
					Debug.Log(Language.Current.GetValue("CouldNotFindSound") + " '" + Filename + "'");
					ZenmevelGUIManager.Instance.AddLocalMessage(Language.Current.GetValue("CouldNotFindSound") + " '" + Filename + "'", ColorMath.LightRed);
				}
				// A missing clip is cached as null, so the search and message happen once per
				// filename and later calls stop at the null check below.
				InstantSounds[Filename] = null;
			} else {
				// The last-played time starts one minute in the past so the first request passes
				// the 200 ms gate.
				InstantSounds[Filename] = RefPair<AudioClip, DateTime>.Create(clip, DateTime.Now.AddMinutes(-1));
			}
		}

		RefPair<AudioClip,DateTime> refPair = InstantSounds[Filename];
		if(refPair == null || refPair.LeftItem == null) { return; }
		// Per-clip throttle: requests at 0 ms and 150 ms play once, while one at 250 ms plays
		// again.
		if(DateTime.Now.Subtract(refPair.RightItem).TotalMilliseconds < 200) {
			return;
		}

		// With every sound object busy the sound is dropped and the timestamp is left alone, so an
		// immediate retry is not throttled.
		GameObject Obj = GetFirstAvailableSoundObject();
		if(Obj != null) {
			refPair.RightItem = DateTime.Now;
			Obj.audio.volume = GetVolume(Type);
			Obj.audio.clip = refPair.LeftItem;
			Obj.audio.Play();
		}
    }
    /// <summary>
    /// Scans soundObjs in order, skipping null objects, objects without an audio source and ones
    /// still playing; returns null when none is free.
    /// </summary>
    public static GameObject GetFirstAvailableSoundObject() {
        GameObject sndobj;
        for (int i = 0; i < Instance.soundObjs.Length; i++) {
            sndobj = Instance.soundObjs[i];
            if (sndobj == null || sndobj.audio == null || sndobj.audio.isPlaying) {
                continue;
            }
            return sndobj;
        }
        return null;
    }
    /// <summary>
    /// Both known types read the same effective volume; any other SoundType throws.
    /// </summary>
    public static float GetVolume( SoundType Type ) {
        float Volume;
        switch (Type) {
            case SoundType.GeneralSound: Volume = Instance.GameSettings.EffectiveSoundVolume; break;
            case SoundType.Interface:    Volume = Instance.GameSettings.EffectiveSoundVolume; break;
            
            default: throw new Exception("Unknown sound type!");
        }

        // Adds 0.2 and caps at 1, so 0.5 becomes 0.7, 0.9 becomes 1.0 and 0 becomes 0.2.
        Volume = Volume + 0.2f;
		if ( Volume > 1f ) { Volume = 1f; }
		
		return Volume;
    }

    public void CheckInput() {
		//this is how we always get the mouse screen point, updated every frame
		ZenmevelMouseInput.Instance.UpdateMouseLocationFromUpdate();

        // While any of these holds, all key state and contexts are wiped and CheckKeys is skipped
        // for the frame.
        if ((Steamworks.IsOverlayActive)
			|| (LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame)
			|| (Instance.QueuedCrossChunkEffects.Count > 0)
			) {
            ClearAllInputDueToHavingRecentlyRegainedFocus();
            return;
        }

		// The reticle point is zeroed every frame before the bindings run.
		Game.Instance.NonSim_DirectlyTargetedAimingReticleRelativePoint = ZenmevelPoint.ZeroZeroPoint;

		// Returning here leaves the contexts as the previous frame set them, since they have not
		// been reset yet.
		if ( Game.Instance.GameSettings == null || Game.Instance.GameSettings.Bindings == null ) { return; }
		
		// Every context starts off each frame, so only those switched on below are active.
		for ( int i = 0; i < (int)InputContext.Length; i++ ) {
			InputBindings.ActiveInputContexts[i] = false;
		}
		InputBindings.ActiveInputContexts[(int)InputContext.UtilityAnytime] = true;
		InputBindings.ActiveInputContexts[(int)InputContext.OnKeyboardNavigableMenu] = ZenmevelGUIManager.Instance.WindowTakingKeyboardInput != null;
		
		// On the server only this context is added to the utility and keyboard-menu ones.
		if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer ) {
			//MP SERVER
			InputBindings.ActiveInputContexts[(int)InputContext.InGameOrOnMultiplayerServer] = true;
		}
		else {
			//MP/SP CLIENT
			if(Game.Instance.RunStatus != RunStatus.GameStart) {
				// During GameStart none of the in-game contexts is set; otherwise this needs a
				// local account that controls an entity.
				InputBindings.ActiveInputContexts[(int)InputContext.InGameEvenWhileOnKeyboardNavigableMenu] = LocalPlayerAccount != null && LocalPlayerAccount.CurrentlyControlledEntity != null;
				// InGame depends on InGameEvenWhileOnKeyboardNavigableMenu and InGameOrOnMultiplayerServer copies InGame, so this
				// order must be kept.
				InputBindings.ActiveInputContexts[(int)InputContext.InGame] = InputBindings.ActiveInputContexts[(int)InputContext.InGameEvenWhileOnKeyboardNavigableMenu] && !InputBindings.ActiveInputContexts[(int)InputContext.OnKeyboardNavigableMenu];
				InputBindings.ActiveInputContexts[(int)InputContext.InGameOrOnMultiplayerServer] = InputBindings.ActiveInputContexts[(int)InputContext.InGame];
				// Visualizer mode needs either map visible with at least one node screen zone.
				InputBindings.ActiveInputContexts[(int)InputContext.InVisualizerMode] = (DungeonMap.Instance.IsVisible && DungeonMap.Instance.NodeActiveScreenZones.Count > 0) || (RegionMap.Instance.IsVisible && RegionMap.Instance.NodeActiveScreenZones.Count > 0);
			}
		}
		
		// Keys are checked only after every context for this frame is settled.
		Game.Instance.GameSettings.Bindings.CheckKeys();
    }

	public void ClearAllInputDueToHavingRecentlyRegainedFocus() {
		//This clears everything that belongs to InputSource, and also all of the keys that the game checks itself.
		//Mouse input is not cleared here.

		//Clear the input contexts
		for ( int i = 0; i < (int)InputContext.Length; i++ ) {
			InputBindings.ActiveInputContexts[i] = false;
		}
		//clear all key bind actions
		for ( int i = 0; i < this.ActiveKeyBinds.Length; i++ ) {
			// Both the current and previous-step arrays are reset, so no bind shows as active in
			// either step.
			this.ActiveKeyBinds[i] = InputSource.None;
			this.KeyBindsActiveLastStep[i] = InputSource.None;
		}
		//clear all indirectly controllable key bind actions
		for ( int i = 0; i < this.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress.Length; i++ ) {
			this.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[i] = InputSource.None;
		}
		this.KeyBindsActivatedByGUIAliasLastFrame.Clear();
		for(int i = 0; i < this.ActiveKeyboardKeyCodes.Length; i++) {
			this.ActiveKeyboardKeyCodes[i] = false;
		}
	}

	/// <summary>
	/// The mouse location updates for every GUI event, but only mouse events go further.
	/// </summary>
	public void CheckMouseInputFromGUIBeforeDrawGUI() {
		ZenmevelMouseInput.Instance.UpdateMouseLocationFromGUI();
		if ( !ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse ) { return; }
		
		if(ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseDown) {
			if(ZenmevelGUIManager.Instance.ExpandedDropdown != null) {
				// A mouse-down outside the expanded dropdown's bounds closes the dropdown and the
				// active textbox.
				if(!ZenmevelGUIManager.Instance.ExpandedDropdownWindowBounds.Contains(ZenmevelMouseInput.Instance.ScreenPoint.ToVector2())) {
					ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
				}
			}
		}
	}
		
	//This method handles mouse-ups. Rather than going through OnMouseUp, we simply record mouseup on the left/right,
	//then close either on drag cancel, or here
	public void CheckMouseInputFromGUIAfterDrawGUI() {
		// Raw GUI zones get the first chance at the mouse input.
		bool zoneProcessedMouseInput = ZenmevelRawGUIManager.Instance.LetZonesProcessMouseInput(ZenmevelMouseInput.Instance);
		if ( zoneProcessedMouseInput ) { 
			//A Raw GUI processed a click, we should not bother letting 
			//input listeners check for clicks, since it could inadvertently cause something to happen under the window!
			ZenmevelMouseInput.Instance.IsUnhandledLeftMouseDownFirstEvent = false;
			ZenmevelMouseInput.Instance.IsUnhandledLeftMouseDownOngoingEvent = false;
			ZenmevelMouseInput.Instance.IsUnhandledRightMouseDownFirstEvent = false;
			ZenmevelMouseInput.Instance.IsUnhandledRightMouseDownOngoingEvent = false;
		}
		if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseUp ) {
			// Mouse-up listeners are consulted only for a recognized click that no zone already
			// took.
			if (ZenmevelMouseInput.Instance.ForGUI_GetClickType() != ClickType.Unrecognized && !zoneProcessedMouseInput) {
				if (ZenmevelRawGUIManager.Instance.LetNextMouseUpListenersProcessMouseUp(ZenmevelMouseInput.Instance) ) { 
					return;
				}
			}
		}
	}

	public void ClearKeyDownsForBeginningOfNewStep() {
		// This loop runs to KeyBind.Length rather than the array lengths, so both key bind
		// arrays must hold at least that many.
		for ( int i = 0; i < (int)KeyBind.Length; i++ ) {
			// Each bind's current source becomes its last-step value before the current one is
			// cleared, keeping one step of history.
			this.KeyBindsActiveLastStep[i] = this.ActiveKeyBinds[i];
			this.ActiveKeyBinds[i] = InputSource.None;
		}
		// Keyboard key flags are cleared without any history copy.
		for(int i = 0; i < this.ActiveKeyboardKeyCodes.Length; i++) {
			this.ActiveKeyboardKeyCodes[i] = false;
		}
	}

    public void OnAnyKeyDown() {
    }
    #endregion More Instance Methods

    #region Internal and Private methods
    /// <summary>
    /// True while the menu shows or the loading, binding-edit or chat popup window is due to be
    /// drawn.
    /// </summary>
    public bool ShouldDisableInput { get { return Instance.IsMenuShowing || LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame || EditInputBindingWindow.Instance.ShouldBeDrawnNextGUIFrame || ChatPopup.Instance.ShouldBeDrawnNextGUIFrame; } }
    #endregion
}
