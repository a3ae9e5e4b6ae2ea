/*
 * Wraps one music track. The constructor checks the file and starts a coroutine that loads it
 * through WWW; on success the coroutine builds an AudioSource on a clone of the game's music
 * object. Until loading succeeds, CheckBeforeUse turns EnsurePlaying, Pause and Stop into no-ops.
 * EnsurePlaying is meant to be called repeatedly: each call raises the fade-in, reapplies the
 * volume, and starts or resumes playback. Once a started, unpaused clip stops playing, it sets
 * HasFinishedPlaying. Destroy releases the clip, source, object and request, and removes them from
 * the game's shared lists.
 */
using System;
using System.Collections;
using UnityEngine;
using System.IO;
using Zenmevel.Universal;

/// <summary>
/// Stores an individual music file, including the AudioClip and AudioSource.  Also does some
/// very basic logic management for it to keep track of how long until the clip is done playing.
/// </summary>
public class GameMusic {
    /// <summary>
    /// Counts of load requests begun and failed across all tracks.
    /// </summary>
    public static int LoadedMusicWWWs = 0;
    public static int LoadedMusicWWWErrors = 0;

    public MusicType MusicType;
    public string PartialFilename = "";
    public string FullFilename = "";
    public AudioClip Clip = null;
    public GameObject SourceObject = null;
    public AudioSource Source = null;
    public WWW www = null;

    public float FadeInPercent = 0f;
    public float FadeInIncrement = 0f;
    public bool HasStartedPlaying = false;
    public bool HasFinishedPlaying = false;
    private bool isPaused = false;

    public GameMusic( string FullFilename, MusicType MusicType, float FadeInPercent, float FadeInIncrement ) {
        this.FullFilename = FullFilename;
        this.MusicType = MusicType;
        // PartialFilename removes every occurrence of the current directory and of .ogg from the
        // full path.
        this.PartialFilename = FullFilename.Replace( Configuration.CurrentDirectory, "" ).Replace( ".ogg", "" );
        this.FadeInPercent = FadeInPercent;

        this.FadeInIncrement = FadeInIncrement;

        // After a pthread error no load starts. A missing file is only reported and leaves the
        // object without a source, so every later use does nothing.
        if ( Game.HasHadPThreadError ) {
            this.Destroy();
        } else if ( !System.IO.File.Exists( FullFilename ) ) {
            ZenmevelDebugging.TellTheDeveloper( "Missing music file: " + FullFilename );
        } else
            MainCameraLogic.Instance.StartCoroutine( this.LoadMusicAsyncInner() );
    }

    IEnumerator LoadMusicAsyncInner() {
        this.www = new WWW( "file://" + this.FullFilename );
        LoadedMusicWWWs++;
        Game.Instance.inProgressWWWs.Add( this.www );
        yield return this.www;
        // The request is null here if Destroy ran while it was loading, and that case is counted
        // as an error.
        if ( this.www == null ) {
            LoadedMusicWWWErrors++;
            Destroy();
        } else if ( this.www.error == "" || this.www.error == null ) {
            this.Clip = this.www.audioClip;
            this.SourceObject = (GameObject) GameObject.Instantiate( Game.Instance.musicObj );
            Game.Instance.audioObjects.Add( this.SourceObject );
            this.Source = (AudioSource) this.SourceObject.GetComponent( "AudioSource" );
            this.Source.clip = this.Clip;
            // Priority 0 is Unity's highest, so other sounds cannot steal the music's voice. A pan
            // level of 0 plays it as 2D regardless of position.
            this.Source.priority = 0; //def = 128
            this.Source.panLevel = 0f;
        } else {
            Debug.Log( www.error );
            LoadedMusicWWWErrors++;
            Destroy();
        }
    }

    private bool CheckBeforeUse() {
        return this.Source != null && this.Source.clip != null && this.Source.clip.isReadyToPlay;
    }

    public void IncrementFadeIn() {
        if ( this.FadeInPercent >= 1f )
            return;
        // Example: starting from 0 with an increment of 0.25, four calls reach 1. With an
        // increment of 0.3, the fourth call reaches 1.2 and is clamped to 1.
        this.FadeInPercent += this.FadeInIncrement;
        if ( this.FadeInPercent > 1f )
            this.FadeInPercent = 1f;
    }

    public void EnsurePlaying() {
        // Multiplayer servers play no music.
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
            return;
        if ( !CheckBeforeUse() )
            return;

        IncrementFadeIn();
        SetVolume();
        Source.loop = false;
        // A paused track goes through the else branch, so the next call resumes it with Play
        // instead of marking it finished.
        if ( this.HasStartedPlaying && !isPaused ) {
            if ( !Source.isPlaying )
                this.HasFinishedPlaying = true;
        } else {
            this.isPaused = false;
            this.HasStartedPlaying = true;
            if ( !Source.isPlaying )
                Source.Play();
        }
    }

    public void SetVolume() {
        float trueVolume = 0f;
        if ( this.FadeInPercent >= 1f )
            trueVolume = Game.Instance.GameSettings.EffectiveMusicVolume;
        else
            trueVolume = Game.Instance.GameSettings.EffectiveMusicVolume * this.FadeInPercent;
        // The volume is written only when it changes, since this runs on every EnsurePlaying call.
        // For example, an effective volume of 0.8 at fade 0.5 gives 0.4.
        if ( Source.volume != trueVolume )
            Source.volume = trueVolume;
    }

    /// <summary>
    /// Note that music that is paused is in so many respects a separate variant of the music from when it's stopped, that they require their own checks and flags
    /// </summary>
    public void Pause( float FadeInPercent ) {
        // The fade value is stored even when nothing is playing, so a later resume fades from it.
        this.FadeInPercent = FadeInPercent;
        if ( !CheckBeforeUse() )
            return;
        if ( !this.Source.isPlaying )
            return;
        SetVolume();
        this.isPaused = true;
        this.Source.Pause();
    }

    public void Stop() {
        if ( !CheckBeforeUse() )
            return;
        if ( !Source.isPlaying )
            return;
        Source.Stop();
    }

    public void Destroy() {
        // Stop is wrapped so that a failure there cannot block the rest of the cleanup. Each field
        // is nulled after release, so a second Destroy finds nothing left to release.
        try {
            this.Stop();
        } catch {
        }
        if ( Clip != null ) {
            MonoBehaviour.Destroy( Clip );
            Clip = null;
        }
        if ( Source != null ) {
            MonoBehaviour.Destroy( Source );
            Source = null;
        }
        if ( this.SourceObject != null ) {
            Game.Instance.audioObjects.Remove(this.SourceObject);
            MonoBehaviour.Destroy( SourceObject );
            SourceObject = null;
        }
        if ( this.www != null ) {
            try {
                this.www.Dispose();
            } catch {
            }
            Game.Instance.inProgressWWWs.Remove( this.www );
            this.www = null;
        }
    }
}
