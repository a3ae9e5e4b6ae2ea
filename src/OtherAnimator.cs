/*
 * Builds a list of animation frames and steps through it with a Counter, so callers always draw
 * Image. The frames come from a single image, from an array already prepared, or are loaded by
 * SpriteDict layout. Dictionary layouts load one or more sheets and cut each into square cells
 * through GameImageIndexer, and the None layout loads numbered files or repeats one image.
 * UpdateNonSim advances the Counter on each call and swaps Image when the frame index changes.
 * Preload and unload pass through to every frame.
 */
using UnityEngine;

public class OtherAnimator
{
    /// <summary>
    /// Frames in play order; Image holds the one to draw.
    /// </summary>
    public IGameImage[] Images;
    public string BaseImageName = "";
    public IGameImage Image = null;
    /// <summary>
    /// Built with the range 0 to Images.Length in the loading and array constructors; the
    /// single-image constructor leaves it null, and UpdateNonSim returns before using it because
    /// BaseImageName stays empty.
    /// </summary>
    public Counter Counter;
    /// <summary>
    /// Frame index from the last Counter update, compared so that Image is only reassigned when the
    /// frame changes.
    /// </summary>
    public int LastAnimation = 0;

    /// <summary>
    /// BaseImageName stays empty, so UpdateNonSim returns at once and this image never changes.
    /// </summary>
    private OtherAnimator( GameImage SoleImage )
    {
        this.Images = new IGameImage[1] { SoleImage };
        this.Image = SoleImage;
    }
    private OtherAnimator( string BaseImageName, int MaxAnimationIndex, int NumberOfTimesToCopySingleFrame, bool IsAnimationLooping, float AnimationSpeed,
                           CompressionType Compression, TextureWrapMode WrapMode, int SpriteImageSize, SpriteDict SpriteDict, bool LoadImmediately )
    {
        this.BaseImageName = BaseImageName;
        // Write position shared by successive AddImagesFromDictionary calls, so a second sheet
        // continues where the first stopped.
        int currentIndex = 0;
        switch ( SpriteDict )
        {
            // Each dictionary case allocates MaxAnimationIndex slots and loads one sheet per size
            // in its name; for example, d128_128 with 64-pixel sprites yields 4 cells per sheet,
            // up to 8 frames.
            case SpriteDict.d64:
            this.Images = new IGameImage[MaxAnimationIndex];
            AddImagesFromDictionary( 64, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            break;
            case SpriteDict.d128:
            this.Images = new IGameImage[MaxAnimationIndex];
            AddImagesFromDictionary( 128, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            break;
            case SpriteDict.d128_128:
            this.Images = new IGameImage[MaxAnimationIndex];
            AddImagesFromDictionary( 128, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            AddImagesFromDictionary( 128, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            break;
            case SpriteDict.d512:
            this.Images = new IGameImage[MaxAnimationIndex];
            AddImagesFromDictionary( 512, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            break;
            case SpriteDict.d512_512:
            this.Images = new IGameImage[MaxAnimationIndex];
            AddImagesFromDictionary( 512, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            AddImagesFromDictionary( 512, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            break;
            case SpriteDict.d1024:
            this.Images = new IGameImage[MaxAnimationIndex];
            AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            break;
            case SpriteDict.d1024_1024:
            this.Images = new IGameImage[MaxAnimationIndex];
            AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            break;
            case SpriteDict.d1024_1024_1024:
            this.Images = new IGameImage[MaxAnimationIndex];
            AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            break;
            case SpriteDict.d1024_1024_512:
            this.Images = new IGameImage[MaxAnimationIndex];
            AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            AddImagesFromDictionary( 512, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            break;
            case SpriteDict.d1024_1024_256:
            this.Images = new IGameImage[MaxAnimationIndex];
            AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            AddImagesFromDictionary( 256, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            break;
            case SpriteDict.d1024_512:
            this.Images = new IGameImage[MaxAnimationIndex];
            AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            AddImagesFromDictionary( 512, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            break;
            case SpriteDict.d1024_1024_1024_1024:
            this.Images = new IGameImage[MaxAnimationIndex];
            AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
            break;
            // With BaseImageName empty, Images is an empty array.
            case SpriteDict.None:
            if ( this.BaseImageName != "" )
            {
                // Frame 0 loads BaseImageName and frame i loads BaseImageName followed by i + 1,
                // so three frames load base, base2 and base3; a file that fails to load throws
                // with a localized message and the path.
                if ( MaxAnimationIndex > 1 )
                {
                    this.Images = new IGameImage[MaxAnimationIndex];
                    for ( int i = 0; i < Images.Length; i++ )
                    {
                        string path;
                        if ( i == 0 )
                            path = BaseImageName;
                        else
                            path = BaseImageName + ( i + 1 );
                        GameImage image = Game.Instance.LoadImage( path, 0, Compression, WrapMode, LoadImmediately );
                        if ( image == null )
                            throw new System.Exception( Language.Current.GetValue( "CouldNotLoadImage" ) + " " + path );
                        Images[i] = image;
                    }
                }
                else
                {
                    // With MaxAnimationIndex of 1 or less, one image fills 1 + N slots; N = 3
                    // gives four identical frames, so the Counter spends four steps on it.
                    this.Images = new IGameImage[1 + NumberOfTimesToCopySingleFrame];
                    GameImage image = Game.Instance.LoadImage( this.BaseImageName, 0, Compression, WrapMode, LoadImmediately );
                    if ( image == null )
                        throw new System.Exception( Language.Current.GetValue( "CouldNotLoadImage" ) + " " + this.BaseImageName );
                    for ( int i = 0; i < Images.Length; i++ )
                        Images[i] = image;
                }
                Image = Images[0];
            }
            else
                this.Images = new IGameImage[0];
            break;
        }
        // Sets Image for the dictionary cases, which do not set it themselves; an empty array
        // leaves it null.
        if ( this.Image == null && this.Images.Length > 0 )
            this.Image = this.Images[0];
        // The last argument is the negation of IsAnimationLooping, so a non-looping animation
        // passes true.
        this.Counter = new Counter( AnimationSpeed, 0, this.Images.Length, !IsAnimationLooping );
    }

    int dictionaryAddCallNumber = 1; //used for when the filenames are like "xxx.png" and "xxx2.png" to explain the 2, that sort of thing
    private void AddImagesFromDictionary( int DictionaryImageSize, int SpriteImageSize, CompressionType Compression,
                                          TextureWrapMode WrapMode, ref int CurrentIndex, bool LoadImmediately )
    {
        // Cells per side, found by integer division; a 1024 sheet with 256-pixel sprites has 4 per
        // side, for 16 frames.
        int squareRoot = DictionaryImageSize / SpriteImageSize;
        int count = squareRoot * squareRoot;

        // The first call loads BaseImageName_Dict, the second _Dict2, the third _Dict3, and so on,
        // because the call number persists on the instance.
        GameImage image = Game.Instance.LoadImage( BaseImageName + "_Dict" + ( dictionaryAddCallNumber > 1 ? dictionaryAddCallNumber.ToString() : "" ), 0, Compression, WrapMode, LoadImmediately );
        // Stops when the sheet's cells run out or Images is full, whichever comes first; extra
        // cells are dropped, and slots past the last cell stay null.
        for ( int i = 0; i < count && CurrentIndex < Images.Length; i++ )
        {
            // Wraps cell i of the loaded sheet at the given sprite size.
            Images[CurrentIndex] = new GameImageIndexer( image, SpriteImageSize, i );
            CurrentIndex++;
        }
        dictionaryAddCallNumber++;
    }
    #region Creator functions

    public static OtherAnimator Create( GameImage SoleImage )
    {
        return new OtherAnimator( SoleImage );
    }

    /// <summary>
    /// Uses the array as given; an empty array leaves Image null, and a Counter with zero frames is
    /// still created.
    /// </summary>
    private OtherAnimator( string BaseImageName, IGameImage[] Images, bool IsAnimationLooping, float AnimationSpeed )
    {
        this.BaseImageName = BaseImageName;
        this.Images = Images;
        if ( this.Images.Length > 0 )
            this.Image = this.Images[0];

        this.Counter = new Counter( AnimationSpeed, 0, this.Images.Length, !IsAnimationLooping );
    }
    /// <summary>
    /// If MaxAnimationIndex is 1, this becomes "Static"... and if it's 0, it'll spit claims if you even want to show it.
    /// </summary>
    public static OtherAnimator Create( string BaseImageName, int MaxAnimationIndex, CompressionType Compression, TextureWrapMode WrapMode, int SpriteImageSize, SpriteDict SpriteDict, bool LoadImmediately )
    {
        // Uses fixed defaults: looping, a speed of 40 and no copied frames.
        return new OtherAnimator( BaseImageName, MaxAnimationIndex, 0, true, 40, Compression, WrapMode, SpriteImageSize, SpriteDict, LoadImmediately );
    }
    /// <summary>
    /// If MaxAnimationIndex is 1, this becomes "Static"... and if it's 0, it'll spit claims if you even want to show it.
    /// </summary>
    public static OtherAnimator Create( string BaseImageName, int MaxAnimationIndex, bool IsAnimationLooping, float AnimationSpeed, CompressionType Compression, TextureWrapMode WrapMode, int SpriteImageSize, SpriteDict SpriteDict, bool LoadImmediately )
    {
        return new OtherAnimator( BaseImageName, MaxAnimationIndex, 0, IsAnimationLooping, AnimationSpeed, Compression, WrapMode, SpriteImageSize, SpriteDict, LoadImmediately );
    }

    /// <summary>
    /// Note: for this one, set MaxAnimationIndex to just 1! Use NumberOfTimesToCopySingleFrame to get the rest!
    /// </summary>
    public static OtherAnimator Create( string BaseImageName, int MaxAnimationIndex, int NumberOfTimesToCopySingleFrame, bool IsAnimationLooping, float AnimationSpeed, CompressionType Compression, TextureWrapMode WrapMode, int SpriteImageSize, SpriteDict SpriteDict, bool LoadImmediately )
    {
        return new OtherAnimator( BaseImageName, MaxAnimationIndex, NumberOfTimesToCopySingleFrame, IsAnimationLooping, AnimationSpeed, Compression, WrapMode, SpriteImageSize, SpriteDict, LoadImmediately );
    }

    /// <summary>
    /// If you've already got your images all put together and loaded
    /// </summary>
    public static OtherAnimator Create( string BaseImageName, IGameImage[] Images, bool IsAnimationLooping, float AnimationSpeed )
    {
        return new OtherAnimator( BaseImageName, Images, IsAnimationLooping, AnimationSpeed );
    }
    #endregion

    #region Update and LateUpdate lifecycle functions

    /// <summary>
    /// This happens NonSim!
    /// </summary>
    public void UpdateNonSim()
    {
        // Skips stepping when there is no base name, as with the single-image constructor or an
        // array built with an empty name, or when there is only one frame.
        if ( BaseImageName == "" || Images.Length == 1 )
            return;

        // The Counter returns the index of the current frame.
        int nextAnimation = this.Counter.Update();
        if ( nextAnimation != LastAnimation )
        {
            LastAnimation = nextAnimation;
            Image = Images[LastAnimation];
        }
    }
    #endregion


    /// <summary>
    /// What it says on the tin
    /// </summary>
    public void PreloadAllImages()
    {
        // Asks each frame in turn to load if it needs to; dictionary frames go through their
        // GameImageIndexer wrappers.
        for ( int i = 0; i < Images.Length; i++ )
        {
            IGameImage img = Images[i];
            img.CheckIfNeedsToLoad();
        }
    }
    /// <summary>
    /// Unloads each layer... good for when we exit the map that an effect lives on!
    /// </summary>
    public void UnloadAllImages()
    {
        // Unloads each frame's texture in turn.
        for ( int i = 0; i < Images.Length; i++ )
        {
            IGameImage img = Images[i];
            img.UnloadTexture();
        }
    }
}
