using Zenmevel.Universal;
using Ionic.Zip;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Lidgren.Network;

/// <summary>
/// We used to have a pure IEnumerable GameImageSet implementation that cleaned things up a bit more, but it led to some
/// issues during hot-reloading.  This also performs better.
/// </summary>
public class GameImage: IGameImage
{
    private static int NextID = 1;
    /////////////////////////////////////////////////////////////////////////
    // Public Fields and Properties
    /////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// If this is set to true, then the sprite won't be rotated if you do something like zoom into the game.
    /// This is an important setting because it has pretty substantial performance implications.
    /// </summary>
    public bool IsImmuneToOverallRotations { get { return this.isImmuneToOverallRotations; } set { this.isImmuneToOverallRotations = value; } }
    public string Filename = "";
    public string TextureLookupName = "";
    public Texture2D Texture = null;
    public bool IsCurrentlyLoading = false;
    public bool IsHighPriorityLoad = false;
    public bool FailedToLoad = false;
    public bool shouldSkipSortingBasedOnShader = false;
    public bool shouldInvertSortingBasedOnDrawOrder = false;
    public bool isImmuneToOverallRotations = false;
    public bool ExtraData_ValidForUVAnimation = true;
    public bool ExtraData_RememberToFlipY = false;
    public int ImageHalfWidth = 0;
    public int ImageWidth = 0;
    public int ImageHalfHeight = 0;
    public int ImageHeight = 0;
    public int DesiredImageSize = -1;
    public int id = -1;
    public ShaderType PreferredShader = ShaderType.Normal;
    public bool IsCustomTexture = false;
    public CompressionType Compression = CompressionType.None;
    public TextureWrapMode wrapMode = TextureWrapMode.Clamp;
    private bool shouldLoadEvenOnServer = false;

    public int ID { get { return this.id; } }

    public TextureWrapMode WrapMode { get { return this.wrapMode; } }

    #region Textures
    public static int LoadedTextureWWWs = 0;
    public static int LoadedTextureWWWErrors = 0;

    public class TextureData
    {
        private Texture2D rootTexture = null;
        private Texture2D clampTexture = null;
        private Texture2D repeatTexture = null;
        public List<GameImage> Subscribers = new List<GameImage>();

        public void SetTexture( Texture2D Texture )
        {
            // The first texture set wins, and later calls are ignored, so a cache entry never
            // swaps its root once it is filled.
            if ( this.rootTexture != null )
                return;
            this.rootTexture = Texture;
        }
        public Texture2D GetRepeat()
        {
            if ( this.repeatTexture != null )
                return this.repeatTexture;

            // Clamp and repeat must not share one Texture2D, because wrapMode is a property of the
            // texture itself. Whichever variant is asked for first takes the root texture as is,
            // and the second one gets its own pixel copy. Copying needs the root to be readable,
            // and it is created without mipmaps.
            if ( this.clampTexture == rootTexture )
            { //copy necessary
                repeatTexture = new Texture2D( rootTexture.width, rootTexture.height, rootTexture.format, false );
                repeatTexture.SetPixels( rootTexture.GetPixels() );
                repeatTexture.Apply();
            }
            else
            { //no copy necessary
                repeatTexture = rootTexture;
            }

            return repeatTexture;
        }

        public Texture2D GetClamp()
        {
            if ( this.clampTexture != null )
                return this.clampTexture;

            // The mirror case of GetRepeat: if the repeat variant already took the root texture,
            // the clamp variant gets a copy.
            if ( this.repeatTexture == rootTexture )
            { //copy necessary
                clampTexture = new Texture2D( rootTexture.width, rootTexture.height, rootTexture.format, false );
                clampTexture.SetPixels( rootTexture.GetPixels() );
                clampTexture.Apply();
                clampTexture.wrapMode = TextureWrapMode.Clamp;
            }
            else
            { //no copy necessary
                clampTexture = rootTexture;
            }

            return clampTexture;
        }

        public void UnloadTexture()
        {
            // A variant is destroyed on its own only when it is a copy. The variant that is the
            // root itself is freed once, through rootTexture below, so nothing is destroyed twice.
            if ( this.clampTexture != null && this.clampTexture != this.rootTexture )
                UnityEngine.Object.Destroy( this.clampTexture );
            this.clampTexture = null;
            if ( this.repeatTexture != null && this.repeatTexture != this.rootTexture )
                UnityEngine.Object.Destroy( this.repeatTexture );
            this.repeatTexture = null;
            if ( this.rootTexture != null )
            {
                UnityEngine.Object.Destroy( this.rootTexture );
                this.rootTexture = null;
            }
        }
    }
    /// <summary>
    /// The key is TextureLookupName. A null value means a load was tried and failed. Callers tell
    /// this apart from "never loaded" with ContainsKey, so failed names are not retried.
    /// </summary>
    public static Dictionary<String, TextureData> LoadedTextures = new Dictionary<String, TextureData>();
    #endregion
    /////////////////////////////////////////////////////////////////////////
    // Private Fields
    /////////////////////////////////////////////////////////////////////////
    #region Materials
    private Material matAdditive = null;
    private Material matExperimental = null;
    private Material matInverseAdditive = null;
    private Material matInverseAdditiveWithAlpha = null;
    private Material matInverseSubtractive = null;
    private Material matMultiplicative = null;
    private Material matNormal = null;
    private Material matPartialBlend = null;
    private Material matHSV = null;
    private Material matHSVAdditive = null;
    #endregion

    public GameImage( string TextureLookupName, bool IsRaw, CompressionType Compression, TextureWrapMode WrapMode, bool ShouldLoadEvenOnServer )
    {
        this.Filename = ( IsRaw ? "" : "Images/" ) + TextureLookupName + ".png";
        this.TextureLookupName = TextureLookupName;
        this.Compression = Compression;
        this.wrapMode = WrapMode;
        this.shouldLoadEvenOnServer = ShouldLoadEvenOnServer;

        this.id = NextID;
        NextID++;
    }

    public GameImage( Texture2D Tex )
    {
        this.IsCustomTexture = true;
        this.SetTexture( Tex );

        this.id = NextID;
        NextID++;
    }

    public void QueueForLoading()
    {
        // Returns early when a texture is already set, when there is no name (as with textures
        // built in code), or when an earlier load failed, so a failed image is not queued again.
        if ( this.Texture != null || this.TextureLookupName == "" || this.FailedToLoad ) return;
        if(!shouldLoadEvenOnServer && Game.Instance.ProcessMode == ProcessMode.MultiplayerServer) return;
        // The image is already cached (or cached as failed), so this takes the shared texture at
        // once instead of queueing a new load. A null entry returns without setting FailedToLoad.
        if (LoadedTextures.ContainsKey(TextureLookupName))
        {
            TextureData td = LoadedTextures[ TextureLookupName ];
            if ( td == null )
                return;
            // Registering as a subscriber lets UnloadTexture on any image that shares this name
            // also clear this one.
            this.SetTexture( this.WrapMode == TextureWrapMode.Clamp ? td.GetClamp() : td.GetRepeat() );
            td.Subscribers.Add( this );
        }
        else
        {
            // Only one GameImage per lookup name is queued. Other images with the same name pick
            // up the result through LoadedTextures once it is there.
            if ( Game.Instance.LoadingGameImages.ContainsKey( TextureLookupName ) )
                return; //already queued
            if ( IsCurrentlyLoading ) 
                return;
            Game.Instance.LoadingGameImages[ TextureLookupName ] = this;            
        }
    }
    /// <summary>
    /// Just kick out the load directly, can only be called from the main thread.
    /// </summary>
    public bool StartLoading()
    {
        if(this.Texture != null || this.TextureLookupName == "" ) return false;
        if(!shouldLoadEvenOnServer && Game.Instance.ProcessMode == ProcessMode.MultiplayerServer) return false;
        if ( LoadedTextures.ContainsKey( TextureLookupName ) )
        {
            // Another image already filled the cache under this name, so this one only attaches to
            // it. Returns false because no new load was started.
            CheckLoad();
            return false;
        }
        else
        {
            if ( IsCurrentlyLoading ) 
                return false;
            // No more than 12 file reads run at once. Returning false here, or when the window has
            // no focus, leaves the image unloaded so it can be tried again later.
            if(Game.Instance.inProgressWWWs.Count >= 12) return false;

            if ( !Game.ApplicationHasFocus ) return false;

            try
            {
                FileInfo FI = new FileInfo( Configuration.CurrentDirectory + Filename );
                if ( !FI.Exists || FI.Length <= 0 )
                {
                    // A missing or empty file is stored as null, so later calls treat it as failed
                    // and do not touch the disk again.
                    LoadedTextures[ TextureLookupName ] = null;
                    ZenmevelDebugging.TellTheDeveloper( "File " + TextureLookupName + " does not exist!" );
                }
                else
                {
                    if ( Game.HasHadPThreadError )
                    {
                        ZenmevelGUIManager.Instance.AddLocalMessage( "Could not load image '" + this.TextureLookupName + "' because of pthread_getschedparam error!  Advice: save your game and restart the program asap.", ColorMath.LightRed );
                        LoadedTextures[ TextureLookupName ] = null;
                    }
                    else
                    {
                        MainCameraLogic.Instance.StartCoroutine( LoadTextureFromFileAsyncInner( Filename, TextureLookupName ) );
                    }
                }
            }
            catch ( Exception e )
            {
                LoadedTextures[ TextureLookupName ] = null;
                ZenmevelDebugging.TellTheDeveloper( "File " + TextureLookupName + " error: " + e.ToString() );
                Configuration.WriteToErrorFile("GameImageErrors.txt", "StartLoading Error", e.ToString());
            }

            // Set even when the read failed at once and nothing was started. The next CheckLoad
            // then finds the null entry, clears this flag and puts in the placeholder.
            this.IsCurrentlyLoading = true;
            return true;
        }
    }
    private IEnumerator LoadTextureFromFileAsyncInner( string Filename, string TextureLookupName)
    {
        // Start a download of the given URL  
        string url = "file://" + Configuration.CurrentDirectory + Filename;
        Texture2D tex = null;

        // yield on completion  

        using ( WWW www = new WWW( url ) )
        {
            GameImage.LoadedTextureWWWs++;
            Game.Instance.inProgressWWWs.Add( www );
            yield return www;

            // The texture is stored in LoadedTextures but is not set on this image here. The image
            // picks it up later through CheckLoad.
            if(www.error == null )
            {
                // assign texture  
                tex = www.texture;
                tex.filterMode = FilterMode.Bilinear;
                tex.mipMapBias = -.5f;
                tex.anisoLevel = 1;

                
                // The first loader's wrap mode is the one baked into the root texture. Images with
                // the other mode get a copy through GetClamp or GetRepeat.
                tex.wrapMode = this.WrapMode;

                switch ( this.Compression )
                {
                    case CompressionType.OptionalCompressed:
                        // OptionalCompressed depends on a user setting, while ForceCompressed
                        // always compresses. Compress(true) asks for high quality.
                        if ( Game.Instance.GameSettings.EnableExtraImageCompression )
                            tex.Compress( true );
                        break;
                    case CompressionType.ForceCompressed:
                        tex.Compress( true );
                        break;
                }

                TextureData td = new TextureData();
                td.SetTexture( tex );
                td.Subscribers.Add( this );

                LoadedTextures[ TextureLookupName ] = td;
            }
            else
            {
                GameImage.LoadedTextureWWWErrors++;
                LoadedTextures[ TextureLookupName ] = null;
                Debug.Log( "Error loading " + TextureLookupName + " " + www.error );
            }

            // Removed only after the result is stored, so the 12-read limit counts this read until
            // its cache entry exists.
            Game.Instance.inProgressWWWs.Remove( www );
        }
        yield break;
    }

    #region Explict IGameImage Implementation

    public bool ShouldSkipSortingBasedOnShader
    {
        get            
        {
            return this.shouldSkipSortingBasedOnShader;
        }
        set
        {
            this.shouldSkipSortingBasedOnShader = value;
        }
    }
    public bool ShouldInvertSortingBasedOnDrawOrder
    {
        get
        {
            return this.shouldInvertSortingBasedOnDrawOrder;
        }
        set
        {
            this.shouldInvertSortingBasedOnDrawOrder = value;
        }
    }

    public bool CheckLoad()
    {
        if ( this.Texture != null ) return true;

        if ( LoadedTextures.ContainsKey( TextureLookupName ) )
        {
            TextureData td = LoadedTextures[ TextureLookupName ];
            Texture2D tex = null;
            if ( td != null )
            {
                tex = this.WrapMode == TextureWrapMode.Clamp ? td.GetClamp() : td.GetRepeat();
                td.Subscribers.Add( this );
            }
            else
            {
                Debug.Log( "File " + TextureLookupName + " missing in CheckLoad!" );
            }
            // When the entry is null, a null texture is passed on purpose: SetTexture then marks
            // the load as failed and puts in a placeholder, so the image stops waiting.
            this.SetTexture( tex );
            this.IsCurrentlyLoading = false;

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// There are some things you need to take care of every time the UI sets the texture.
    /// </summary>
    /// <param name="Tex"></param>
    private void SetTexture( Texture2D Tex )
    {
        this.Texture = Tex;
        if ( this.Texture == null )
        {
            this.FailedToLoad = true;
            // The placeholder is square, DesiredImageSize on each side when that is at least 2, or
            // 32 otherwise. Its width and height still feed the sizes below, so a failed image
            // keeps a drawable size.
            int size = DesiredImageSize >= 2 ? DesiredImageSize : 32;
            Texture = ColorMath.CreateColoredTexture( size, size, ColorMath.HotPink, false );
            Debug.Log( "Could not load image '" + this.Filename + "'" );
        }
        else
            this.FailedToLoad = false;

        //only bother to add to the message log if it's actually a real image
        if ( Game.Instance.GameSettings != null &&
             Game.Instance.GameSettings.ShowImagesLoadingDuringGameplayInChatLog &&
             !LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame &&
             Game.Instance.RunStatus != RunStatus.GameStart &&
             this.Filename != "" &&
             Game.Instance.ProcessMode != ProcessMode.MultiplayerServer &&             
             Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null &&
             !Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly
             )
        {
            //kill a couple of the noisiest ones, since they just messes everything up
            if ( this.Filename.Contains( "Portrait" ) ||
                 this.Filename.Contains( "Misc/" ) ||
                 this.Filename.Contains( "ItemIcons/" ) ||
                 this.Filename.Contains( "MacrogameLocationIcons/" ) ||
                 this.Filename.Contains( "AbilityIcons/" )
                 )
            { }
            else
                ZenmevelGUIManager.Instance.AddLocalMessage( "Loaded texture:" + this.Filename, Color.white );
        }

        // Set the renderable rect of the sprite in a way that it's properly centered
        this.ImageWidth = this.Texture.width;
        // A shift right by one halves the size and rounds down, so a width of 33 gives 16.
        this.ImageHalfWidth = this.ImageWidth >> 1;
        this.ImageHeight = this.Texture.height;
        this.ImageHalfHeight = this.ImageHeight >> 1;

        //always go ahead and pre load the normal material right off the bat, even if this isn't the right one
        this.GetMaterial( FinalShaderType.Normal );

        // Sprites under the Particles folder also get their Additive material built ahead of time.
        if ( this.Filename.Contains( "Particles/" ) )
            this.GetMaterial( FinalShaderType.Additive );
    }
    /// <summary>
    /// Returns true if the Checkload failed, false if it already loaded or loads now.
    /// </summary>
    /// <returns></returns>
    public bool CheckIfNeedsToLoad()
    {
        if ( this.Texture == null )
        {
            // While a load is under way this only reports that the image is not ready.
            // QueueForLoading is not run again.
            if ( !IsCurrentlyLoading )
                this.QueueForLoading();
            return true;
        }
        else
            return false;
    }

    public bool IsTextureReady { get { return this.Texture != null; } }
    public int SpriteWidth { get { return this.ImageWidth; } }
    public int SpriteHalfWidth { get { return this.ImageHalfWidth; } }
    public int SpriteHeight { get { return this.ImageHeight; } }
    public int SpriteHalfHeight { get { return this.ImageHalfHeight; } }
    public String ImageDisplayName { get { return this.TextureLookupName; } }

    public Texture2D GetTexture()
    {
        return this.Texture;
    }

    #endregion

    #region Implicit IGameImage Implementations
    //Careful here.  GetMaterial can only be called from the main thread, because the Unity API created all the
    //materials on that thread. 

    /// <summary>
    /// Call this for the final material to use for blitting the sprite.
    /// </summary>
    public Material GetMaterial( FinalShaderType ShaderType )
    {
        // Returns null until a texture, or the failure placeholder, has been set. Callers must
        // handle that before drawing.
        if ( this.Texture == null )
            return null;

        switch ( ShaderType )
        {
            case FinalShaderType.Additive:
                if ( this.matAdditive == null )
                {
                    // Each material is made once per image and holds the texture that was current
                    // at the time. DerefernceTextureInternal destroys all of them, so a reload
                    // builds new ones.
                    this.matAdditive = new Material( Game.Instance.ssAdditive );
                    this.matAdditive.mainTexture = this.Texture;
                }
                return this.matAdditive;

            case FinalShaderType.Experimental:
                if ( this.matExperimental == null )
                {
                    this.matExperimental = new Material( Game.Instance.ssExperimental );
                    this.matExperimental.mainTexture = this.Texture;
                }
                return this.matExperimental;

            case FinalShaderType.InverseAdditive:
                if ( this.matInverseAdditive == null )
                {
                    this.matInverseAdditive = new Material( Game.Instance.ssInverseAdditive );
                    this.matInverseAdditive.mainTexture = this.Texture;
                }
                return this.matInverseAdditive;

            case FinalShaderType.InverseAdditiveWithAlpha:
                if ( this.matInverseAdditiveWithAlpha == null )
                {
                    this.matInverseAdditiveWithAlpha = new Material( Game.Instance.ssInverseAdditiveWithAlpha );
                    this.matInverseAdditiveWithAlpha.mainTexture = this.Texture;
                }
                return this.matInverseAdditiveWithAlpha;

            case FinalShaderType.InverseSubtractive:
                if ( this.matInverseSubtractive == null )
                {
                    this.matInverseSubtractive = new Material( Game.Instance.ssInverseSubtractive );
                    this.matInverseSubtractive.mainTexture = this.Texture;
                }
                return this.matInverseSubtractive;

            case FinalShaderType.Multiplicative:
                if ( this.matMultiplicative == null )
                {
                    this.matMultiplicative = new Material( Game.Instance.ssMultiplicative );
                    this.matMultiplicative.mainTexture = this.Texture;
                }
                return this.matMultiplicative;

            case FinalShaderType.HSV:
                if ( this.matHSV == null )
                {
                    this.matHSV = new Material( Game.Instance.ssHSV );
                    this.matHSV.mainTexture = this.Texture;
                }
                return this.matHSV;

            case FinalShaderType.HSVAdditive:
                if ( this.matHSVAdditive == null )
                {
                    this.matHSVAdditive = new Material( Game.Instance.ssHSVAdditive );
                    this.matHSVAdditive.mainTexture = this.Texture;
                }
                return this.matHSVAdditive;

            // DontDrawAtAll still returns the Normal material, so callers always get a usable
            // material and decide for themselves whether to skip drawing.
            case FinalShaderType.DontDrawAtAll:
            case FinalShaderType.Normal:
                if ( this.matNormal == null )
                {
                    this.matNormal = new Material( Game.Instance.ssNormal );
                    this.matNormal.mainTexture = this.Texture;
                }
                return this.matNormal;

            case FinalShaderType.PartialBlend:
                if ( this.matPartialBlend == null )
                {
                    this.matPartialBlend = new Material( Game.Instance.ssPartialBlend );
                    this.matPartialBlend.mainTexture = this.Texture;
                }
                return this.matPartialBlend;
        }

        // Reached only for a FinalShaderType value that has no case above.
        throw new Exception( "ShaderType " + ShaderType + " not defined for GetMaterial!" );
    }
    public static FinalShaderType GetFinalShaderType( ShaderType ShaderType )
    {
        switch ( ShaderType )
        {
            case ShaderType.Normal:
            case ShaderType.NormalAffectsLighting:
            case ShaderType.NormalImmuneToDiffuseOffsets:
                return FinalShaderType.Normal;
            case ShaderType.Additive:
            case ShaderType.AdditiveAffectsLighting:
                // With additive blending turned off in the settings, both additive types fall back
                // to Normal.
                if ( Game.Instance.GameSettings.DisableAdditiveBlending )
                    return FinalShaderType.Normal;
                return FinalShaderType.Additive;
            case ShaderType.PartialBlend:
                return FinalShaderType.PartialBlend;
            case ShaderType.Multiplicative:
                return FinalShaderType.Multiplicative;
            case ShaderType.InverseAdditive:
                return FinalShaderType.InverseAdditive;
            case ShaderType.InverseAdditiveWithAlpha:
                return FinalShaderType.InverseAdditiveWithAlpha;
            case ShaderType.InverseSubtractive:
                return FinalShaderType.InverseSubtractive;
            case ShaderType.Experimental:
                return FinalShaderType.Experimental;
            case ShaderType.HSV:
                return FinalShaderType.HSV;
            case ShaderType.HSVAdditive:
                return FinalShaderType.HSVAdditive;

            case ShaderType.Invalid:
            case ShaderType.InvisibleAffectsLighting:
                return FinalShaderType.DontDrawAtAll;
        }
        // Unknown types are reported and then mapped to DontDrawAtAll instead of throwing.
        ZenmevelDebugging.TellTheDeveloper( "GetFinalShaderType: no switch definition for ShaderType: " + ShaderType );
        return FinalShaderType.DontDrawAtAll;
    }
    /// <summary>
    /// Faster than calling "GetTexture().GetPixel," but still not hugely fast.  This returns the pixels according to the normal Unity coordinate 
    /// system (bottom to top), not the way most image programs work (top to bottom).
    /// </summary>
    private Color GetColorAtIndex(Color[] Colors, int BaseIndex, int AddX, int AddY, int Width, int Height)
    {
        // BaseIndex is split into a column and a row of a Width-wide grid, and the offset is
        // applied to those. A step past an edge therefore gives transparent, and does not wrap
        // onto the next row. With Width 4, BaseIndex 7 is x=3, y=1, and AddX=1 lands outside.
        int x = BaseIndex % Width;
        int y = BaseIndex / Width;

        x += AddX;
        y += AddY;
        if ( x < 0 || x >= Width || y < 0 || y >= Height )
            return ColorMath.Transparent;//transparent, which is how we pad the sides of the array that we pad (as a desperate way to quash an artifact with Unity's filtering)

        int index = y * Width + x;
        if ( index < 0 || index >= Colors.Length )
            return ColorMath.Transparent;//transparent, which is how we pad the sides of the array that we pad (as a desperate way to quash an artifact with Unity's filtering)

        return Colors[index];
    }
    /// <summary>
    /// This is NOT a way of changing a sprite on an object with images on it.  Because of that, we have to properly put it back in
    /// the dictionary once we load it.
    /// </summary>
    public void UnloadTexture()
    {
        if ( this.Texture == null || this.TextureLookupName == "" )
            return;
        // A read still under way would put the texture back into LoadedTextures right after it was
        // removed, so unloading is skipped until the read has finished.
        if ( this.IsCurrentlyLoading )
            return; //don't unload if it's currently being loaded (the other thread could rebuild it back into the loaded textures right after we unload it here

        TextureData Set = null;
        if ( LoadedTextures.ContainsKey( this.TextureLookupName ) )
        {
            Set = LoadedTextures[ this.TextureLookupName ];
            // The entry is removed and not set to null, so a later QueueForLoading reads the file
            // again instead of treating it as failed.
            LoadedTextures.Remove( this.TextureLookupName );
        }

        // This image is cleared first. It is normally also in Subscribers, so
        // DerefernceTextureInternal runs on it twice, and the second run finds only nulls.
        this.DerefernceTextureInternal();
        if ( Set != null )
        {
            // Every image sharing this name drops its texture and materials before the shared
            // textures are destroyed. The list is not emptied, but the TextureData has already
            // left the cache.
            for ( int i = 0; i < Set.Subscribers.Count; i++ )
                Set.Subscribers[ i ].DerefernceTextureInternal();
            Set.UnloadTexture();

            //we won't reload it right away, obviously.  If it's needed, it'll naturally take care of being loaded.
        }
    }
    /// <summary>
    /// Do the actual texture resetting in here, because we have to do it on multiple sets so far.  As they get more complicated,
    /// we may need to have that actually call a set of ISetTexture calls.
    /// </summary>
    private void DerefernceTextureInternal()
    {
        this.IsCurrentlyLoading = false;
        if (this.Texture != null )
        {
            // This may be the shared root or variant texture, and it is destroyed again later by
            // TextureData.UnloadTexture. A texture that is already destroyed compares equal to
            // null in Unity, so the checks there skip it.
            UnityEngine.Object.Destroy( this.Texture );
            this.Texture = null;
        }
        if ( this.matAdditive != null )
        {
            UnityEngine.Object.Destroy( this.matAdditive );
            this.matAdditive = null;
        }
        if ( this.matExperimental != null )
        {
            UnityEngine.Object.Destroy( this.matExperimental );
            this.matExperimental = null;
        }
        if ( this.matInverseAdditive != null )
        {
            UnityEngine.Object.Destroy( this.matInverseAdditive );
            this.matInverseAdditive = null;
        }
        if ( this.matInverseAdditiveWithAlpha != null )
        {
            UnityEngine.Object.Destroy( this.matInverseAdditiveWithAlpha );
            this.matInverseAdditiveWithAlpha = null;
        }
        if ( this.matInverseSubtractive != null )
        {
            UnityEngine.Object.Destroy( this.matInverseSubtractive );
            this.matInverseSubtractive = null;
        }
        if ( this.matMultiplicative != null )
        {
            UnityEngine.Object.Destroy( this.matMultiplicative );
            this.matMultiplicative = null;
        }
        if ( this.matHSV != null )
        {
            UnityEngine.Object.Destroy( this.matHSV );
            this.matHSV = null;
        }
        if ( this.matHSVAdditive != null )
        {
            UnityEngine.Object.Destroy( this.matHSVAdditive );
            this.matHSVAdditive = null;
        }
        if ( this.matNormal != null )
        {
            UnityEngine.Object.Destroy( this.matNormal );
            this.matNormal = null;
        }
        if ( this.matPartialBlend != null )
        {
            UnityEngine.Object.Destroy( this.matPartialBlend );
            this.matPartialBlend = null;
        }
    }
    #endregion
}

/// <summary>
/// The image indexer is an interesting thing.  Do NOT get confused and call it a multi-image.  That's not
/// what it does at all.
/// 
/// What essentially happens is that if you have THREE in-game sprites and they all draw - every frame -
/// the exact image of exactly THREE tiny rectangles that are side by side, then these three rectangles
/// become an alternative to having three separate images.
/// 
/// It's a BIG performance gain for Unity, which gets even bigger if the images are the same: but also a
/// small performance gain for most GPUs
/// </summary>
public class GameImageIndexer : IGameImage
{
    public GameImage Image;
    public int DrawSize = 0;
    public int DrawHalfSize = 0;
    public int DrawIndex = 0;

    public float Draw_IndexX = -1;
    public float Draw_IndexY = -1;
    public float Draw_WidthPercentage = -1;
    public float Draw_HeightPercentage = -1;

    public GameImageIndexer( GameImage Image, int DrawSize, int DrawIndex )
    {
        this.Image = Image;
        this.DrawSize = DrawSize;
        // Integer division, so an odd DrawSize rounds down (15 gives 7).
        this.DrawHalfSize = DrawSize / 2;
        this.DrawIndex = DrawIndex;
    }

    #region Explict IGameImage Implementation
    public bool CheckIfNeedsToLoad() { return this.Image.CheckIfNeedsToLoad(); }
    public bool IsImmuneToOverallRotations { get { return this.Image.isImmuneToOverallRotations; } set { this.Image.isImmuneToOverallRotations = value; } }
    public bool ShouldSkipSortingBasedOnShader { get { return this.Image.shouldSkipSortingBasedOnShader; } set { this.Image.shouldSkipSortingBasedOnShader = value; } }
    public bool ShouldInvertSortingBasedOnDrawOrder { get { return this.Image.shouldInvertSortingBasedOnDrawOrder; } set { this.Image.shouldInvertSortingBasedOnDrawOrder = value; } }
    public bool IsTextureReady { get { return this.Image.Texture != null; } }
    public int SpriteWidth { get { return this.DrawSize; } }
    public int SpriteHalfWidth { get { return this.DrawHalfSize; } }
    public int SpriteHeight { get { return this.DrawSize; } }
    public int SpriteHalfHeight { get { return this.DrawHalfSize; } }
    public int ID { get { return this.Image.id; } }


    #endregion

    public String ImageDisplayName { get { return this.Image.TextureLookupName + " (Index " + DrawIndex + ")"; } }
    public Texture2D GetTexture()
    {
        return this.Image.Texture;
    }

    public TextureWrapMode WrapMode { get { return this.Image.wrapMode; } }

    #region Indexer specific offset calculations
    public void CheckOffsets()
    {
        // Draw_WidthPercentage starts at -1 and is set once the texture exists, so the offsets are
        // worked out on the first call after loading and then cached. If the texture is later
        // unloaded and reloaded at another size, these cached values are not recomputed.
        if ( this.Draw_WidthPercentage >= 0 )
            return;
        if ( this.Image.Texture == null )
            return;

        // The fraction of the sheet one tile covers. A 16-pixel tile on a 256-pixel-wide sheet
        // gives 0.0625.
        this.Draw_WidthPercentage = (float)DrawSize / (float)this.Image.Texture.width;
        this.Draw_HeightPercentage = (float)DrawSize / (float)this.Image.Texture.height;

        {
            int imageWidth = this.Image.Texture.width;
            int imageHeight = this.Image.Texture.height;

            //scan in the opposite direction of how we do for TextConsoleRenderer.  This means that the index is both flipped
            //AND on the wrong side of the image for text purposes, so have to flip that too.
            int curIndex = 0;
            // Tile indices count from the top-left of the sheet, but Unity textures run bottom to
            // top, so the row starts at the top row (imageHeight / DrawSize - 1) and y goes down
            // while j goes up. For a 64x64 sheet with DrawSize 16, index 0 gives x=0, y=3 and
            // index 5 gives x=1, y=2.
            int y = imageHeight / DrawSize - 1;
            // Only whole tiles count, so a partial strip at the right or top edge never gets an
            // index. The outer x is reset on every row and only exists to carry the column out of
            // the inner loop.
            for ( int j = 0, x = 0; j + DrawSize <= imageHeight; j += DrawSize )
            {
                x = 0;
                for ( int i = 0; i + DrawSize <= imageWidth; i += DrawSize )
                {
                    if ( curIndex == this.DrawIndex )
                    {
                        this.Draw_IndexX = x;
                        this.Draw_IndexY = y;
                        return;
                    }
                    curIndex++;
                    x++;
                }
                y--;
            }
        }

        // Reached when DrawIndex is negative or past the last whole tile. The first tile is used
        // instead, and the offsets stay set so this path runs only once.
        this.Draw_IndexX = 0;
        this.Draw_IndexY = 0;
        UnityEngine.Debug.Log( "Failed to find index! " + this.Image.Filename + "," + this.DrawIndex );
    }
    public Material GetMaterial( FinalShaderType ShaderType )
    {
        this.CheckOffsets();
        return this.Image.GetMaterial( ShaderType );
    }
    #endregion

    /// <summary>
    /// This is NOT a way of changing a sprite on an object with images on it.  Because of that, we have to properly put it back in
    /// the dictionary once we load it.
    /// </summary>
    public void UnloadTexture()
    {
        this.Image.UnloadTexture();
    }
}
