/*
 * Loads an .ogg file from the Sounds folder under Configuration.CurrentDirectory and plays it as a
 * looping ambient sound that fades in. The constructor starts LoadMusicAsyncInner as a coroutine
 * on MainCameraLogic.Instance. Until that coroutine succeeds, Source is null and CheckBeforeUse
 * makes EnsurePlaying, Pause and Stop return early. Each EnsurePlaying call advances the fade and
 * sets the volume. Destroy releases the clip, the audio object and the WWW, and removes them from
 * the lists on Game.Instance.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameAmbientTrack
	{
		public string PartialFilename = "";
		public string FullFilename = "";
		/// <summary>
		/// These static counters are shared by all tracks: loads started and loads that failed.
		/// </summary>
		public static int LoadedAmbientWWWs = 0;
		public static int LoadedAmbientWWWErrors = 0;

		public AudioClip Clip = null;
		public GameObject SourceObject = null;
		public AudioSource Source = null;
		public WWW www = null;
		public float FadeInPercent = 0;
		public float FadeInIncrement = 0;

		public GameAmbientTrack( string PartialFilename, float FadeInPercent, float FadeInIncrement )	
		{
			this.PartialFilename = PartialFilename;
			this.FullFilename = Configuration.CurrentDirectory + "/Sounds/" + this.PartialFilename + ".ogg";
			this.FadeInPercent = FadeInPercent;
			this.FadeInIncrement = FadeInIncrement;
			// When Game.HasHadPThreadError is set, no load starts and the track is torn down at
			// once.
			if ( Game.HasHadPThreadError )
			{
				Destroy();
				return;
			}
			// A missing file is reported but leaves the track inert: no coroutine runs, so Source
			// stays null.
			if ( !System.IO.File.Exists( this.FullFilename ) )
			{
				ZenmevelDebugging.TellTheDeveloper( "Missing ambient sounds file: " + this.FullFilename );
				return;
			}

			MainCameraLogic.Instance.StartCoroutine( this.LoadMusicAsyncInner() );
		}

		private IEnumerator LoadMusicAsyncInner()
        {
			this.www = new WWW("file://" + this.FullFilename );
			GameAmbientTrack.LoadedAmbientWWWs++;
			// The request stays in Game.Instance.inProgressWWWs after a successful load; only
			// Destroy removes it.
			Game.Instance.inProgressWWWs.Add( this.www );
			yield return this.www;

			if ( this.www == null )
			{
				GameAmbientTrack.LoadedAmbientWWWErrors++;
				this.Destroy();
				yield break;
			}

			if ( this.www.error == null ||
				this.www.error == "" ) // for whatever reason, on windows it gives us blank rather than null?
			{
				this.Clip = this.www.audioClip;
				// Each track gets its own copy of Game.Instance.musicObj, registered in
				// Game.Instance.audioObjects so that Destroy can remove it.
				this.SourceObject = (GameObject)UnityEngine.Object.Instantiate( Game.Instance.musicObj );
				Game.Instance.audioObjects.Add( this.SourceObject );
				this.Source = (AudioSource)this.SourceObject.GetComponent( "AudioSource" );
				this.Source.clip = this.Clip;
				this.Source.priority = 0;
				this.Source.panLevel = 0;
				this.Source.loop = true;
			}
			else
			{
				Debug.Log( this.www.error );
				GameAmbientTrack.LoadedAmbientWWWErrors++;
				this.Destroy();
			}
			yield break;
		}

		private bool CheckBeforeUse()
        {
			if ( this.Source == null ||
				this.Source.clip == null ||
				this.Source.clip.isReadyToPlay == false )
				return false;

			return true;
		}

		/// <summary>
		/// Example: starting at FadeInPercent 0 with increment 0.3, calls give 0.3, 0.6 and 0.9,
		/// then 1.2, which is clamped to 1.
		/// </summary>
		public void IncrementFadeIn()
        {
			if ( this.FadeInPercent >= 1 )
				return;

			this.FadeInPercent += this.FadeInIncrement;
			if ( this.FadeInPercent > 1 )
				this.FadeInPercent = 1;
		}

		public void EnsurePlaying()
        {
			if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
			{
				//do nothing
			}
			else //client or host
			{
				if ( !this.CheckBeforeUse() )
					return;

				this.IncrementFadeIn();
				this.SetVolume();
				this.Source.loop = true;

				if ( this.Source.isPlaying == false )
					this.Source.Play();
			}
		}

		public void SetVolume()
        {
			float volume = 0;
			// At full fade the volume is EffectiveAmbientTrackVolume itself; before that it is
			// scaled by the fade fraction, so a fade of 0.5 at volume 0.8 gives 0.4.
			if ( this.FadeInPercent >= 1 )
            {
				volume = Game.Instance.GameSettings.EffectiveAmbientTrackVolume;
            }
            else
            {
				volume = Game.Instance.GameSettings.EffectiveAmbientTrackVolume * this.FadeInPercent;
			}
			if ( this.Source.volume != volume )
				this.Source.volume = volume;
		}

		public void Pause( float FadeInPercent )
		{
			// The fade value is stored even when the clip is not ready or not playing, so the next
			// EnsurePlaying resumes the fade from it.
			this.FadeInPercent = FadeInPercent;
			if ( !this.CheckBeforeUse() )
				return;

			if ( !this.Source.isPlaying )
				return;

			this.SetVolume();

			this.Source.Pause();
		}

		public void Stop()
		{
            if ( !this.CheckBeforeUse() )
                return;

            if ( !this.Source.isPlaying )
                return;

            this.Source.Stop();
		}

		public void Destroy()
		{
			// Stop runs inside a catch-all so that the rest of the teardown still happens if it
			// throws.
			try {
				this.Stop();
			} catch {
			}

			// Each field is set to null after release, so a second Destroy finds nothing left to
			// free.
			if ( this.Clip != null )
			{
				UnityEngine.Object.Destroy( this.Clip );
				this.Clip = null;
			}
			if ( this.Source != null )
			{
				UnityEngine.Object.Destroy( this.Source );
				this.Source = null;
			}
			if ( this.SourceObject != null )
			{
				Game.Instance.audioObjects.Remove( this.SourceObject );
				UnityEngine.Object.Destroy( this.SourceObject );
				this.SourceObject = null;
			}
			if ( this.www != null )
			{
				try {
					this.www.Dispose();
				} catch {
				}
				Game.Instance.inProgressWWWs.Remove( this.www );
				this.www = null;
			}
		}
	}
