/*
 * Builds and keeps one descriptor per NonSimEffectType, each holding the data needed to make and
 * manage that effect's sprite animation. Initialize fills the static Lookup table once by running
 * the constructor for every enum value from None up to Length. The constructor picks the frame
 * count, sprite size, sprite dictionary and load policy in a switch, then builds a single
 * ReferenceAnimator from them. Callers then use PreloadAllImages and UnloadAllImages on a
 * descriptor to load or release that animator's images, and ParseFromString turns text into an
 * effect type with None as the fallback.
 */
using UnityEngine;

/// <summary>
/// Holds per-effect-type settings; instances are meant to live in Lookup, indexed by the integer
/// value of their Type.
/// </summary>
public class NonSimEffectTypeData
{
    /// <summary>
    /// Sized by the Length sentinel, so every real enum value below Length has a slot; the slots
    /// stay null until Initialize runs.
    /// </summary>
    public static NonSimEffectTypeData[] Lookup = new NonSimEffectTypeData[(int)NonSimEffectType.Length];
    /// <summary>
    /// Set at the start of Initialize so that later calls return without rebuilding or replacing
    /// the Lookup entries.
    /// </summary>
    private static bool HasInitialized = false;

    public NonSimEffectType Type;
    /// <summary>
    /// Resource path for the frames; it stays null for None and Length, and in that case the
    /// constructor creates no ReferenceAnimator.
    /// </summary>
    private string AnimatorCreationString = null;
    /// <summary>
    /// Number of distinct frames on disk; single-image effects use 1 here and pad the sequence with
    /// NumberOfTimesToCopySingleFrame.
    /// </summary>
    private int AnimatorFrames = 0;
    public OtherAnimator ReferenceAnimator = null;
    public AnchorLocation AnchorType = AnchorLocation.Center;
    public int ViewportCullingDistance = 256;
    private SpriteDict AnimatorCreationSpriteDict = SpriteDict.None;
    /// <summary>
    /// Readonly, so only the constructor can set it; it stays 0 for the dedicated-glow, SunFlare
    /// and UnderlyingDarkness cases, which never assign it.
    /// </summary>
    public readonly int AnimatorSpriteSize = 0;
    /// <summary>
    /// Extra copies of a single frame appended to the animation; for example SunFlare uses 1 frame
    /// plus 23 copies, a 24-entry sequence.
    /// </summary>
    private int NumberOfTimesToCopySingleFrame = 0;
    /// <summary>
    /// Every type keeps PreCentral except UnderlyingDarkness, which switches to Background.
    /// </summary>
    public NonSimEffectLevel NonSimEffectLevel = NonSimEffectLevel.PreCentral;
    public bool SkipsFirstFrame = false;
    /// <summary>
    /// Passed to OtherAnimator.Create and also checked in UnloadAllImages, which returns early for
    /// the types that set it, so their images are never released through this class.
    /// </summary>
    public bool LoadImmediatelyAndNeverUnload = false;

    /// <summary>
    /// Fills the fields for one effect type through the switch and then builds the shared
    /// ReferenceAnimator. Glow cases read Game.Instance, so that must be set before these types are
    /// built. Unknown types throw.
    /// </summary>
    public NonSimEffectTypeData(NonSimEffectType Type)
    {
        this.Type = Type;

        // Set only for Fire, FireB and MiasmaRing2; after the animator exists it is copied onto
        // each of its images.
        bool useLightingAdjustments = false;
        // Local flag that is copied onto the animator's images only when it is true after the
        // switch.
        bool ShouldInvertSortingBasedOnDrawOrder = false;

        // Each case sets the asset path, frame count and sprite layout; shared settings are
        // applied after the switch so every case can rely on them.
        switch (this.Type)
        {
            // Sentinel values get no asset path, so they end up with ReferenceAnimator left null,
            // and Preload and Unload do nothing for them.
            case NonSimEffectType.None:
            case NonSimEffectType.Length:
                break;
            case NonSimEffectType.DeathExplosion:
                // The path repeats the enum name as folder and file stem, so DeathExplosion yields
                // "Particles/DeathExplosion/DeathExplosion"; renaming an enum value therefore
                // changes the asset path it looks for.
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 24;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d1024_1024;
                LoadImmediatelyAndNeverUnload = true;
                break;
            case NonSimEffectType.Dots:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 19;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d1024_512;
                break;
            case NonSimEffectType.EnemyDrop:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 34;
                AnimatorSpriteSize = 64;
                AnimatorCreationSpriteDict = SpriteDict.d512;
                LoadImmediatelyAndNeverUnload = true;
                break;
            case NonSimEffectType.ExplosionDusty:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 55;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d1024_1024_1024_1024;
                break;
            case NonSimEffectType.ExplosionDustyNoDust:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 49;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d1024_1024_1024_1024;
                break;
            case NonSimEffectType.ExplosionDustyNoExplosion:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 54;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d1024_1024_1024_1024;
                LoadImmediatelyAndNeverUnload = true;
                break;
            case NonSimEffectType.Fire:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 33;
                AnimatorSpriteSize = 128;
                AnimatorCreationSpriteDict = SpriteDict.d1024;
                useLightingAdjustments = true;
                break;
            case NonSimEffectType.FireB:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 27;
                AnimatorSpriteSize = 128;
                AnimatorCreationSpriteDict = SpriteDict.d1024;
                useLightingAdjustments = true;
                break;
            case NonSimEffectType.FireDedicatedGlow:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                // Single-frame glow: one source image repeated 28 times, giving 29 entries in all.
                AnimatorFrames = 1;
                NumberOfTimesToCopySingleFrame = 28;
                // Loads the image list directly here, passing 1 as the start and AnimatorFrames +
                // NumberOfTimesToCopySingleFrame (1 + 28 = 29) as the third argument, before the
                // shared OtherAnimator.Create call below runs.
                Game.Instance.LoadImageListUsingNewNamingConvention(AnimatorCreationString, 1, AnimatorFrames + NumberOfTimesToCopySingleFrame, 256, false, CompressionType.OptionalCompressed, TextureWrapMode.Clamp);
                break;
            case NonSimEffectType.FireGasBlue:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 33;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d1024_1024_256;
                break;
            // Both gold fire variants share the same frame count and layout, but the path is built
            // from Type, so each loads its own folder.
            case NonSimEffectType.FireGold:
            case NonSimEffectType.FireGoldOrange:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 30;
                AnimatorSpriteSize = 128;
                AnimatorCreationSpriteDict = SpriteDict.d512_512;
                break;
            case NonSimEffectType.FireTouch:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 32;
                AnimatorSpriteSize = 128;
                AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.FireRedSpark:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 44;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d1024_1024_1024;
                break;
            case NonSimEffectType.GlitterRainbow:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 46;
                AnimatorSpriteSize = 128;
                AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.IcyBurn:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 44;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d1024_1024_1024;
                break;
            case NonSimEffectType.ElectricSpinSparks:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 32;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d1024_1024;
                break;
            case NonSimEffectType.WaterSplash:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 23;
                AnimatorSpriteSize = 128;
                AnimatorCreationSpriteDict = SpriteDict.d512_512;
                break;
            case NonSimEffectType.IceA:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 32;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d1024_1024;
                break;
            case NonSimEffectType.BallOfLight:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 119;
                AnimatorSpriteSize = 128;
                AnimatorCreationSpriteDict = SpriteDict.d1024_1024;
                break;
            case NonSimEffectType.GlyphBearer:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 131;
                AnimatorSpriteSize = 64;
                AnimatorCreationSpriteDict = SpriteDict.d1024;
                LoadImmediatelyAndNeverUnload = true;
                break;
            case NonSimEffectType.Hit:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 11;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.HitB:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 10;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.InvincibilityLightning:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 42;
                AnimatorSpriteSize = 128;
                AnimatorCreationSpriteDict = SpriteDict.d1024;
                LoadImmediatelyAndNeverUnload = true;
                break;
            case NonSimEffectType.InsectSlash:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 19;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d1024_512;
                break;
            case NonSimEffectType.LightWaveSpin:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 48;
                AnimatorSpriteSize = 128;
                AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.Magic:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 24;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d1024_1024;
                break;
            case NonSimEffectType.MagicDedicatedGlow:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 1;
                NumberOfTimesToCopySingleFrame = 23;
                // Same pattern as the fire glow with 23 copies, so 1 + 23 = 24 is passed as the
                // third argument.
                Game.Instance.LoadImageListUsingNewNamingConvention(AnimatorCreationString, 1, AnimatorFrames + NumberOfTimesToCopySingleFrame, 256, false, CompressionType.OptionalCompressed, TextureWrapMode.Clamp);
                break;
            case NonSimEffectType.MiasmaRing:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 30;
                AnimatorSpriteSize = 128;
                AnimatorCreationSpriteDict = SpriteDict.d512_512;
                break;
            case NonSimEffectType.MiasmaRing2:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 48;
                AnimatorSpriteSize = 128;
                AnimatorCreationSpriteDict = SpriteDict.d1024;
                useLightingAdjustments = true;
                break;
            case NonSimEffectType.MiasmaRing3:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 64;
                AnimatorSpriteSize = 128;
                AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.SunFlare:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 1;
                NumberOfTimesToCopySingleFrame = 23;
                // Differs from the other glow cases only in the value 512 passed where they pass
                // 256 or 64.
                Game.Instance.LoadImageListUsingNewNamingConvention(AnimatorCreationString, 1, AnimatorFrames + NumberOfTimesToCopySingleFrame, 512, false, CompressionType.OptionalCompressed, TextureWrapMode.Clamp);
                break;
            case NonSimEffectType.PointOfInterestGlow:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 1;
                NumberOfTimesToCopySingleFrame = 30;
                Game.Instance.LoadImageListUsingNewNamingConvention(AnimatorCreationString, 1, AnimatorFrames + NumberOfTimesToCopySingleFrame, 64, false, CompressionType.OptionalCompressed, TextureWrapMode.Clamp);
                break;
            case NonSimEffectType.Sparkle:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 31;
                AnimatorSpriteSize = 32;
                AnimatorCreationSpriteDict = SpriteDict.d128_128;
                LoadImmediatelyAndNeverUnload = true;
                break;
            case NonSimEffectType.SparkleDedicatedGlow:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 1;
                NumberOfTimesToCopySingleFrame = 30;
                Game.Instance.LoadImageListUsingNewNamingConvention(AnimatorCreationString, 1, AnimatorFrames + NumberOfTimesToCopySingleFrame, 64, false, CompressionType.OptionalCompressed, TextureWrapMode.Clamp);
                break;
            case NonSimEffectType.Teleport:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 43;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d1024_1024_1024;
                break;
            case NonSimEffectType.CastSpell:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 30;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d1024_1024;
                break;
            case NonSimEffectType.Heal:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 30;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d1024_1024;
                LoadImmediatelyAndNeverUnload = true;
                break;
            case NonSimEffectType.HealMagicPoints:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 39;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d1024_1024_1024;
                break;
            case NonSimEffectType.WaterSpell:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 48;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d1024_1024_1024;
                break;
            // All four shield types share one layout of 29 frames at size 256 in d1024_1024, each
            // with its own folder derived from the type name.
            case NonSimEffectType.WaterShield:
            case NonSimEffectType.FireShield:
            case NonSimEffectType.EarthShield:
            case NonSimEffectType.AirShield:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 29;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d1024_1024;
                break;
            case NonSimEffectType.UnderlyingDarkness:
                // Written out literally, yet it matches what the usual Type.ToString() pattern
                // would produce for this value.
                AnimatorCreationString = "Particles/UnderlyingDarkness/UnderlyingDarkness";
                AnimatorFrames = 1;
                // 99 copies plus the single frame make 100 entries, the longest padded sequence in
                // this switch.
                NumberOfTimesToCopySingleFrame = 99;
                NonSimEffectLevel = NonSimEffectLevel.Background;
                // The only preload call here that passes ForceCompressed; the other direct loads
                // pass OptionalCompressed.
                Game.Instance.LoadImageListUsingNewNamingConvention(AnimatorCreationString, 1, AnimatorFrames + NumberOfTimesToCopySingleFrame, 256, false, CompressionType.ForceCompressed, TextureWrapMode.Clamp);
                break;
            case NonSimEffectType.IceShardShatter:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 31;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d1024_1024;
                break;
            // Sets a 16-pixel size and one frame but no sprite dictionary, so
            // AnimatorCreationSpriteDict stays None when passed to Create.
            case NonSimEffectType.IceShardTiny:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 1;
                AnimatorSpriteSize = 16;
                break;
            case NonSimEffectType.LightningSpear:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 21;
                AnimatorSpriteSize = 256;
                AnimatorCreationSpriteDict = SpriteDict.d1024_1024;
                break;
            case NonSimEffectType.MagicZip:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 32;
                AnimatorSpriteSize = 128;
                AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.BlackSmoke:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 51;
                AnimatorSpriteSize = 128;
                AnimatorCreationSpriteDict = SpriteDict.d1024;
                break;
            case NonSimEffectType.LeafySpell:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 1;
                AnimatorSpriteSize = 128;
                AnimatorCreationSpriteDict = SpriteDict.d128;
                break;
            case NonSimEffectType.LightPulse:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 31;
                AnimatorSpriteSize = 64;
                AnimatorCreationSpriteDict = SpriteDict.d512;
                break;
            case NonSimEffectType.WarpGate:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 16;
                AnimatorSpriteSize = 128;
                AnimatorCreationSpriteDict = SpriteDict.d512;
                // Sets the flag to false, its starting value, so the invert-sorting loop after the
                // switch is not run for this type.
                ShouldInvertSortingBasedOnDrawOrder = false;
                break;
            case NonSimEffectType.WarpGate2:
                AnimatorCreationString = "Particles/" + Type.ToString() + "/" + Type.ToString();
                AnimatorFrames = 73;
                AnimatorSpriteSize = 128;
                AnimatorCreationSpriteDict = SpriteDict.d1024_512;
                ShouldInvertSortingBasedOnDrawOrder = false;
                LoadImmediatelyAndNeverUnload = true;
                break;
            // Any enum value added without a case makes construction throw, and that exception
            // propagates out of Initialize.
            default:
                throw new System.Exception("NonSimEffectTypeData.ctor: no switch case defined for NonSimEffectType '" + Type.ToString() + "'!");
        }

        // Null only for the None and Length cases, so every other type gets an animator.
        if (AnimatorCreationString != null)
        {
            // Built from the fields chosen in the switch; the same CompressionType.None, wrap mode
            // Clamp and 40f are passed for every type.
            ReferenceAnimator = OtherAnimator.Create(AnimatorCreationString, AnimatorFrames, NumberOfTimesToCopySingleFrame, false, 40f, CompressionType.None, UnityEngine.TextureWrapMode.Clamp, AnimatorSpriteSize, AnimatorCreationSpriteDict, LoadImmediatelyAndNeverUnload);

            // The Images check keeps the loop from dereferencing a null array if the animator has
            // no image list.
            if (useLightingAdjustments &&
                ReferenceAnimator.Images != null)
            {
                for (int i = 0; i < ReferenceAnimator.Images.Length; i++)
                {
                    // Assigns true to every image, because the loop only runs when the flag is
                    // true.
                    ReferenceAnimator.Images[i].ShouldSkipSortingBasedOnShader = useLightingAdjustments;
                }
            }

            // Runs only when a case left the flag true; the Images null check works the same way
            // as the loop above.
            if (ShouldInvertSortingBasedOnDrawOrder &&
                ReferenceAnimator.Images != null)
            {
                for (int i = 0; i < ReferenceAnimator.Images.Length; i++)
                {
                    ReferenceAnimator.Images[i].ShouldInvertSortingBasedOnDrawOrder = ShouldInvertSortingBasedOnDrawOrder;
                }
            }
        }
    }

    /// <summary>
    /// Builds every Lookup entry once. Call it before reading Lookup, because entries are null
    /// until then.
    /// </summary>
    public static void Initialize()
    {
        // A repeated call returns here, so entries built earlier stay in place.
        if (HasInitialized)
            return;
        HasInitialized = true;

        // Starts at None and stops before Length, so the Length slot itself is never built, while
        // None gets a descriptor with no animator.
        for (int i = (int)NonSimEffectType.None; i < (int)NonSimEffectType.Length; i++)
        {
            Lookup[i] = new NonSimEffectTypeData((NonSimEffectType)i);
        }
    }

    /// <summary>
    /// Loads all images of this type's animator; it does nothing for sentinel types that have no
    /// animator.
    /// </summary>
    public void PreloadAllImages()
    {
        if (ReferenceAnimator != null)
        {
            // The catch only records which effect type failed before passing the exception on;
            // nothing is swallowed.
            try
            {
                ReferenceAnimator.PreloadAllImages();
            }
            catch
            {
                // Adds the type name to the assertion report so the failing effect can be found
                // among the many built by Initialize.
                ZenmevelDebugging.ProcessAssertionFailure("NonSimEffectTypeData.PreloadAllImages:exception thrown for NonSimEffectType." + Type.ToString());
                // A bare throw rethrows the original exception with its stack trace intact, so
                // callers still see the failure.
                throw;
            }
        }
    }

    /// <summary>
    /// Releases the animator's images unless this type is flagged to stay loaded.
    /// </summary>
    public void UnloadAllImages()
    {
        // Types with LoadImmediatelyAndNeverUnload, such as DeathExplosion, Heal and WarpGate2,
        // return here and keep their images.
        if (LoadImmediatelyAndNeverUnload)
            return;

        if (ReferenceAnimator != null)
            ReferenceAnimator.UnloadAllImages();
    }

    /// <summary>
    /// Converts text to an effect type, case-insensitively, and returns None when it can't, instead
    /// of throwing.
    /// </summary>
    public static NonSimEffectType ParseFromString(string Value)
    {
        try
        {
            // With ignoreCase true, "hit" and "HIT" both give Hit. Enum.Parse also accepts numeric
            // strings and names like "Length", so such input does not fall through to None.
            return (NonSimEffectType)System.Enum.Parse(typeof(NonSimEffectType), Value, true);
        }
        catch
        {
            // Null, empty or unknown names make Enum.Parse throw; this reports the bad value in
            // the on-screen messages and in the Unity log.
            ZenmevelGUIManager.Instance.AddLocalMessage("Unknown NonSimEffectType '" + Value + "'", ColorMath.LightRed);
            Debug.Log("Unknown NonSimEffectType '" + Value + "'");
            // None carries no animator, so a caller that uses the result gets a descriptor that
            // loads nothing.
            return NonSimEffectType.None;
        }
    }
}
