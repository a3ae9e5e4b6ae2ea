/*
 * Defines a palette of named colors, built when the type initializes, plus helpers that convert
 * between 0–255 integer channels, Unity Color floats, packed ARGB ints and HSV vectors, and that
 * brighten, tint, subtract or desaturate colors with per-channel clamping. Many of the color
 * helpers return through CreateColor. The texture helpers create ARGB32 textures without mipmaps,
 * write pixels under point filtering and set bilinear filtering once the pixels are applied. Two
 * static caches are filled lazily on first request and never cleared, so each distinct key keeps
 * its texture alive: solid 16×16 textures keyed by color, and health bar images keyed by width,
 * fill level and flashing state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Color, Texture, & Image utilities
public class ColorMath
{
    #region constants

    /// <summary>
    /// FromARGB takes alpha first, so these three whites differ only in opacity: 128, 196 and 64
    /// out of 255.
    /// </summary>
    public static readonly Color WhiteHalfA = FromARGB(128, 255, 255, 255);
    public static readonly Color WhiteThreeQuartersA = FromARGB(196, 255, 255, 255);
    public static readonly Color WhiteQuarterA = FromARGB(64, 255, 255, 255);

    public static readonly Color AlmostBlack = FromRGB(1, 1, 1);
    public static readonly Color AlmostWhite = FromRGB(254, 254, 254);
    /// <summary>
    /// Static readonly fields initialize in textual order, so a field built from another field,
    /// such as AlmostWhite here, must be declared after it; otherwise it would read the default
    /// Color instead.
    /// </summary>
    public static readonly int AlmostWhiteSerialized = SerializeToInt(AlmostWhite);
    public static readonly Color DropdownTextColor = FromRGB(255, 224, 196);
    public static readonly Color MenuTextColor = FromRGB(255, 224, 196);

    public static readonly Color Pink = FromRGB(255, 70, 255);

    public static readonly Color DarkOrange = FromRGB(230, 114, 0);
    public static readonly Color LightOrange = FromRGB(255, 205, 33);
    public static readonly Color LightOrangeHalfA = FromARGB(128, 255, 205, 33);
    public static readonly Color LightYellow = FromRGB(255, 255, 144);
    /// <summary>
    /// Hand-written text-markup literal that is not computed from LightYellow, so changing one
    /// leaves the other as it was.
    /// </summary>
    public static readonly string LightYellowString = "[#fffc26]";
    public static readonly Color LightYellowHalfA = FromARGB(128, 255, 255, 144);
    public static readonly Color Yellow = FromRGB(220, 220, 144);
    public static readonly string YellowString = "[#dcdc26]";
    public static readonly Color YellowFull = FromRGB(255, 255, 60);
    public static readonly int YellowFullSerialized = SerializeToInt(YellowFull);
    public static readonly Color YellowPlain = FromRGB(255, 255, 0);
    public static readonly Color DarkYellow = FromRGB(140, 140, 60);

    public static readonly Color LighterRed = FromRGB(255, 150, 150);
    public static readonly Color LightRed = FromRGB(255, 120, 120);
    public static readonly Color LessLightRed = FromRGB(255, 50, 50);
    public static readonly string LightRedString = "[#ff2626]";
    public static readonly string LightGreenString = "[#26ff26]";
    public static readonly Color LightRedHalfA = FromARGB(128, 255, 120, 120);
    public static readonly Color LightRedQuarterA = FromARGB(60, 255, 120, 120);
    public static readonly Color DarkKhaki = FromRGB(152, 152, 79);

    public static readonly Color LightGray = FromRGB(188, 188, 188);
    public static readonly Color ReallyLightGray = FromRGB(225, 225, 225);
    public static readonly Color DarkGray = FromRGB(78, 78, 78);
    public static readonly Color DarkerGray = FromRGB(48, 48, 48);
    public static readonly Color LightestGray = FromRGB(230, 230, 230);

    public static readonly Color DarkBlue = FromRGB(0, 39, 108);

    public static readonly Color DarkRed = FromRGB(108, 0, 0);
    public static readonly int DarkRedSerialized = SerializeToInt(DarkRed);
    public static readonly Color DarkerRed = FromRGB(48, 0, 0);
    public static readonly Color LightestRed = FromRGB(255, 230, 230);

    public static readonly Color DarkGreen = FromRGB(0, 65, 0);
    public static readonly Color LessLightGreen = FromRGB(50, 255, 50);
    public static readonly Color LightGreen = FromRGB(70, 255, 70);
    public static readonly Color LighterGreen = FromRGB(150, 255, 150);

    public static readonly Color LightSkyBlue = FromRGB(140, 140, 255);

    public static readonly Color RoyalBlue = FromRGB(36, 128, 187);
    public static readonly Color FreeButtonOrange = FromRGB(187, 95, 36);

    public static readonly Color EffectBronze = FromRGB(212, 150, 13);
    public static readonly Color EffectCopper = FromRGB(204, 185, 1);
    public static readonly Color EffectIron = FromRGB(61, 201, 103);
    public static readonly Color EffectSteel = FromRGB(56, 152, 255);

    /// <summary>
    /// The FromARGB overload that takes a Color keeps the RGB of Color.white and only replaces its
    /// alpha with 120/255.
    /// </summary>
    public static readonly Color A120White = FromARGB(120, Color.white);

    public static readonly Color Black = Color.black;
    public static readonly Color BlackHalfA = FromARGB(128, Color.black);
    public static readonly Color BlackThreeQuartersA = FromARGB(192, Color.black);
    /// <summary>
    /// Color.black has alpha 1, so its alpha byte of 255 shifted left 24 bits sets the sign bit and
    /// BlackSerialized is negative: -16777216.
    /// </summary>
    public static readonly int BlackSerialized = SerializeToInt(Black);
    /// <summary>
    /// The three-float Color constructor leaves alpha at 1, so SemiBlack is an opaque 30% gray.
    /// </summary>
    public static readonly Color SemiBlack = new Color(0.3f, 0.3f, 0.3f);
    public static readonly int SemiBlackSerialized = SerializeToInt(SemiBlack);
    public static readonly Color Gray = Color.gray;
    public static readonly Color A120Crimson = FromARGB(120, 220, 20, 60);
    public static readonly Color A120DarkSlateGray = FromARGB(120, 47, 79, 79);
    public static readonly Color A140Gray = FromARGB(140, Color.gray);
    public static readonly Color A150Gray = FromARGB(150, Color.gray);
    public static readonly Color A160Gray = FromARGB(160, Color.gray);
    public static readonly Color A100Gray = FromARGB(100, Color.gray);
    public static readonly Color A80Gray = FromARGB(80, Color.gray);
    public static readonly Color A40Gray = FromARGB(40, Color.gray);
    public static readonly Color A180Gray160 = FromARGB(180, 160, 160, 160);
    public static readonly Color A230Gray30 = FromARGB(230, 30, 30, 30);
    public static readonly Color A160White = FromARGB(160, 255, 255, 255);
    public static readonly Color A140White = FromARGB(140, 255, 255, 255);
    public static readonly Color A60Plum = FromARGB(60, 221, 160, 221);
    public static readonly Color A80Brown = FromARGB(80, 93, 64, 40);
    public static readonly Color YouBlue = FromRGB(110, 180, 252);
    public static readonly Color AlliesYellow = FromRGB(246, 221, 80);
    public static readonly Color EnemyRed = FromRGB(246, 123, 100);
    public static readonly Color ZoomIndicator = FromARGB( 190, 0, 0, 0 );

    public static readonly Color A180Gray40 = FromARGB(180, 40, 40, 40);
    public static readonly Color FogOfWar = FromARGB(140, 10, 10, 10);

    // healthbars

    public static readonly Color HealthGreenOuter = FromRGB(7, 63, 7);
    public static readonly Color HealthGreenInner = FromRGB(22, 206, 22);
    public static readonly Color HealthYellowOuter = FromRGB(63, 50, 7);
    public static readonly Color HealthYellowInner = FromRGB(206, 163, 22);
    public static readonly Color HealthRedNormalOuter = FromRGB(40, 0, 0);
    public static readonly Color HealthRedNormalInner = FromRGB(232, 1, 0);
    /// <summary>
    /// Reuses AlmostWhite as the flashing border, which depends on AlmostWhite being declared
    /// earlier in the class.
    /// </summary>
    public static readonly Color HealthRedFlashOuter = AlmostWhite;
    public static readonly Color HealthRedFlashInner = FromRGB(232, 1, 0);
    public static readonly Color HealthBlackOuter = FromRGB(0, 0, 0);
    public static readonly Color HealthBlackInner = FromRGB(50, 50, 50);

    public static readonly Color MagicGreenOuter = FromRGB(0, 134, 230);
    public static readonly Color MagicGreenInner = FromRGB(62, 230, 255);
    public static readonly Color MagicYellowOuter = FromRGB(0, 66, 206);
    public static readonly Color MagicYellowInner = FromRGB(19, 206, 255);
    public static readonly Color MagicRedNormalOuter = FromRGB(0, 10, 68);
    public static readonly Color MagicRedNormalInner = FromRGB(2, 68, 255);
    public static readonly Color MagicRedFlashOuter = AlmostWhite;
    public static readonly Color MagicRedFlashInner = FromRGB(2, 68, 255);

    public static readonly Color EXPOuter = FromRGB(72, 35, 206);
    public static readonly Color EXPInner = FromRGB(182, 153, 233);

    public static readonly Color ChargeOuter = FromRGB(54, 38, 0);
    public static readonly Color ChargeInner = FromRGB(246, 150, 0);
    public static readonly Color DangerOuter = FromRGB(70, 22, 0);
    public static readonly Color DangerInner = FromRGB(228, 72, 0);

    // texts

    public static readonly Color White = FromARGB(255, 255, 255, 255);
    public static readonly string WhiteString = "[#ffffff]";
    
    public static readonly Color MinimapCanBuildCircle = ColorMath.FromARGB(64, 0, 255, 0);
    public static readonly Color MinimapCanMoveWithoutPenaltyCircle = ColorMath.FromARGB(64, 255, 255, 0);

    // world colors
    public static readonly Color Red = FromRGB(255, 0, 0);
    public static readonly Color RedHalfA = FromARGB(128, 255, 0, 0);
    public static readonly int RedSerialized = SerializeToInt(Red);
    public static readonly Color Green = FromRGB(0, 128, 0);
    public static readonly Color Blue = FromRGB(0, 0, 255);

    public static readonly Color Tomato = FromRGB(255, 99, 71);
    public static readonly Color YellowGreen = FromRGB(154, 205, 50);
    public static readonly int YellowGreenSerialized = SerializeToInt(YellowGreen);
    public static readonly Color PowderBlue = FromRGB(176, 224, 230);
    public static readonly int PowderBlueSerialized = SerializeToInt(PowderBlue);
    public static readonly Color DarkViolet = FromRGB(148, 0, 211);
    public static readonly int DarkVioletSerialized = SerializeToInt(DarkViolet);
    /// <summary>
    /// Raises DarkViolet until its smallest channel reaches 150/255. The offset is 150/255 minus 0,
    /// so red becomes 298/255 and blue 361/255, both clamped to 1, while green becomes 150/255,
    /// giving about (255, 150, 255).
    /// </summary>
    public static readonly Color LightViolet = ConditionallyAdjustBrightness(DarkViolet, 150);
    public static readonly Color HotPink = FromRGB(255, 105, 180);
    public static readonly int HotPinkSerialized = SerializeToInt(HotPink);
    public static readonly Color Turquoise = FromRGB(64, 224, 208);
    public static readonly int TurquoiseSerialized = SerializeToInt(Turquoise);
    public static readonly Color LightBlue = FromRGB(173, 216, 230);
    public static readonly Color LessLightBlue = FromRGB(123, 166, 250);

    public static readonly int LightBlueSerialized = SerializeToInt(LightBlue);
    public static readonly Color Transparent = FromARGB(0, 255, 255, 255);
    /// <summary>
    /// White at zero alpha packs to 0x00FFFFFF, which is 16777215.
    /// </summary>
    public static readonly int TransparentSerialized = SerializeToInt(Transparent);

    public static readonly Color DarkMagenta = FromRGB(139, 0, 139);
    public static readonly Color Maroon = FromRGB(128, 0, 0);
    public static readonly Color Crimson = FromRGB(220, 20, 60);
    public static readonly Color SlateGray = FromRGB(112, 128, 144);
    public static readonly Color DarkSlateGray = FromRGB(47, 79, 79);
    public static readonly Color DarkSlateBlue = FromRGB(72, 61, 139);
    public static readonly Color Lime = FromRGB(0, 255, 0);
    public static readonly Color DarkOliveGreen = FromRGB(85, 107, 47);
    public static readonly Color SeaGreen = FromRGB(46, 139, 87);

    public static readonly Color Orange = FromRGB(255, 165, 0);
    public static readonly Color OrangeRed = FromRGB(255, 69, 0);
    public static readonly Color Plum = FromRGB(221, 160, 221);
    public static readonly Color Cyan = FromRGB(0, 255, 255);
    public static readonly Color LightCyan = FromRGB(125, 252, 250);
    public static readonly Color DeepSkyBlue = FromRGB(0, 191, 255);
    public static readonly Color Brown = FromRGB(165, 42, 42);
    public static readonly Color DarkBrown = FromRGB(56, 37, 0);
    public static readonly Color Beige = FromRGB(245, 245, 220);
    public static readonly Color Salmon = FromRGB(250, 128, 114);
    public static readonly Color LightSalmon = FromRGB(255, 160, 122);
    public static readonly Color Gold = FromRGB(255, 215, 0);
    public static readonly Color A64Gold = FromARGB(64, Gold);
    public static readonly Color SkyBlue = FromRGB(135, 206, 235);
    public static readonly Color LimeGreen = FromRGB(50, 205, 50);
    public static readonly Color Purple = FromRGB(128, 0, 128);
    public static readonly Color IndianRed = FromRGB(205, 92, 92);

    public static readonly Color Tan = FromRGB(210, 180, 140);
    public static readonly Color Thistle = FromRGB(216, 191, 216);
    public static readonly Color RosyBrown = FromRGB(188, 143, 143);
    public static readonly Color SandyBrown = FromRGB(244, 164, 96);
    public static readonly Color PaleVioletRed = FromRGB(219, 112, 147);
    public static readonly Color Orchid = FromRGB(218, 112, 214);
    public static readonly Color Firebrick = FromRGB(178, 34, 34);

    // colors for map generation

    public static readonly Color MapBlueOuter = FromRGB(8, 39, 207);
    public static readonly Color MapBlueInner = FromRGB(85, 111, 249);
    public static readonly Color MapLightBlueOuter = FromRGB(41, 144, 169);
    public static readonly Color MapLightBlueInner = FromRGB(78, 186, 212);
    public static readonly Color MapGreenOuter = FromRGB(38, 113, 27);
    public static readonly Color MapGreenInner = FromRGB(64, 192, 42);
    public static readonly Color MapLightGreenOuter = FromRGB(0, 150, 19);
    public static readonly Color MapLightGreenInner = FromRGB(0, 242, 26);
    public static readonly Color MapYellowOuter = FromRGB(119, 115, 24);
    public static readonly Color MapYellowInner = FromRGB(196, 194, 37);
    public static readonly Color MapOrangeOuter = FromRGB(179, 134, 0);
    public static readonly Color MapOrangeInner = FromRGB(255, 196, 5);
    public static readonly Color MapRedOuter = FromRGB(153, 8, 0);
    public static readonly Color MapRedInner = FromRGB(240, 36, 0);
    public static readonly Color MapPinkOuter = FromRGB(133, 42, 77);
    public static readonly Color MapPinkInner = FromRGB(209, 50, 112);
    public static readonly Color MapPurpleOuter = FromRGB(87, 39, 120);
    public static readonly Color MapPurpleInner = FromRGB(152, 56, 196);
    public static readonly Color MapCyanOuter = FromRGB(46, 112, 102);
    public static readonly Color MapCyanInner = FromRGB(69, 183, 177);
    public static readonly Color MapBrownOuter = FromRGB(120, 77, 0);
    public static readonly Color MapBrownInner = FromRGB(191, 140, 0);
    public static readonly Color MapDarkGreenOuter = FromRGB(14, 67, 9);
    public static readonly Color MapDarkGreenInner = FromRGB(25, 145, 21);
    public static readonly Color MapLightTealOuter = FromRGB(0, 139, 150);
    public static readonly Color MapLightTealInner = FromRGB(0, 228, 242);

    // build placement colors

    public static readonly Color PlacementBorderRed = ColorMath.FromARGB(255, 255, 60, 60);
    public static readonly Color PlacementBorderGreen = ColorMath.FromARGB(255, 60, 255, 60);
    public static readonly Color PlacementIconRed = ColorMath.FromARGB(220, 255, 60, 60);
    public static readonly Color PlacementIconGreen = ColorMath.FromARGB(220, 60, 255, 60);
    
    public static readonly string RarityGreenString = "[#1eff00]";
    public static readonly string RarityBlueString = "[#0080ff]";
    public static readonly string RarityPurpleString = "[#b048f8]";
    public static readonly string RarityOrangeString = "[#ff8000]";

    #endregion
    #region methods

    /// <summary>
    /// Divides each 0–255 channel by 255 to reach Unity's 0–1 range and always sets alpha to 1.
    /// Inputs outside 0–255 are not clamped and give channels outside 0–1.
    /// </summary>
    public static Color FromRGB(int R, int G, int B)
    {
        return ColorMath.CreateColor(((float) R) / 255f, ((float) G) / 255f, ((float) B) / 255f, 1f);
    }

    /// <summary>
    /// Alpha comes first in the argument list, matching the byte order that SerializeToInt packs.
    /// </summary>
    public static Color FromARGB(int A, int R, int G, int B)
    {
        return ColorMath.CreateColor(((float) R) / 255f, ((float) G) / 255f, ((float) B) / 255f, ((float) A) / 255f);
    }

    /// <summary>
    /// Keeps the float RGB of C and replaces only its alpha.
    /// </summary>
    public static Color FromARGB(int A, Color C)
    {
        var alpha = ((float) A) / 255f;
        return CreateColor(C.r, C.g, C.b, alpha);
    }

    /// <summary>
    /// Unpacks the int produced by SerializeToInt. The shifts are arithmetic, so each byte is first
    /// moved to the top of the int and then shifted down 24 bits with sign extension, and the 0xFF
    /// mask restores the 0–255 value. For -16777216, which is opaque black, the alpha step gives -1
    /// &amp; 0xFF = 255 and each color byte gives 0.
    /// </summary>
    public static Color DeserializeFromInt(int ARGB)
    {
        var alpha = (ARGB >> 24) & 0xFF;
        var R = (ARGB << 8 >> 24) & 0xFF;
        var G = (ARGB << 16 >> 24) & 0xFF;
        var B = (ARGB << 24 >> 24) & 0xFF;

        return ColorMath.FromARGB(alpha, R, G, B);
    }

    /// <summary>
    /// Packs the channels into one int with alpha in the top byte. Each channel is multiplied by
    /// 255 and cast to byte, which drops the fraction, so 0.5 becomes 127 and a round trip can come
    /// back one step lower. Each byte is promoted to int before shifting, so any alpha of 128 or
    /// more makes the result negative.
    /// </summary>
    public static int SerializeToInt(Color C)
    {
        byte alpha = (byte) (C.a * 255f);
        byte R = (byte) (C.r * 255f);
        byte G = (byte) (C.g * 255f);
        byte B = (byte) (C.b * 255f);

        var retVal = (((((alpha << 24) + (R << 16)) + (G << 8)) + B));

        return retVal;
    }

    /// <summary>
    /// Replaces the alpha outright, using the three-argument overload with blending off.
    /// </summary>
    public static Color FromAlphaAndColor(Color C, float A)
    {
        return ColorMath.FromAlphaAndColor(C, A, false);
    }

    public static Color FromAlphaAndColor(Color C, float A, bool BlendAlphas)
    {
        // With BlendAlphas the new alpha multiplies the existing one, so 0.5 applied to a color
        // already at 0.5 gives 0.25. Without it, the alpha simply becomes 0.5.
        if (BlendAlphas)
            return ColorMath.CreateColor(C.r, C.g, C.b, C.a * A);

        return CreateColor(C.r, C.g, C.b, A);
    }

    /// <summary>
    /// Adds the same offset to red, green and blue, then clamps each to 0–1 and leaves alpha as it
    /// was. Each channel clamps on its own, so a large offset flattens the hue: adding 0.5 to (0.8,
    /// 0.2, 0.2) gives (1, 0.7, 0.7).
    /// </summary>
    public static Color AdjustBrightness(Color C, float AdjustmentAmount)
    {
        var R = C.r + AdjustmentAmount;
        var G = C.g + AdjustmentAmount;
        var B = C.b + AdjustmentAmount;

        if (R < 0f)
            R = 0f;
        if (G < 0f)
            G = 0f;
        if (B < 0f)
            B = 0f;
        if (R > 1f)
            R = 1f;
        if (G > 1f)
            G = 1f;
        if (B > 1f)
            B = 1f;

        return ColorMath.CreateColor(R, G, B, C.a);
    }

    /// <summary>
    /// Assigns the four fields directly with no clamping, so callers that need a 0–1 result clamp
    /// first, as AdjustBrightness and AddColors do.
    /// </summary>
    public static Color CreateColor(float R, float G, float B, float A)
    {
        Color newColor;
        newColor.r = R;
        newColor.g = G;
        newColor.b = B;
        newColor.a = A;

        return newColor;
    }

    /// <summary>
    /// Converts a 0–255 level to the 0–1 scale of the float overload. Positive levels brighten;
    /// zero or negative levels darken.
    /// </summary>
    public static Color ConditionallyAdjustBrightness(Color C, int OptimalLevel)
    {
        return ColorMath.ConditionallyAdjustBrightness(C, ((float) OptimalLevel) / 255f);
    }

    // pass in a number between -1f and 1f
    public static Color ConditionallyAdjustBrightness(Color C, float OptimalLevel)
    {
        // Computes one offset for AdjustBrightness so that a chosen channel lands on the level.
        // Brightening moves the darkest channel to OptimalLevel, and darkening moves the brightest
        // channel to its absolute value, with the other channels shifting by the same amount
        // before clamping. Example: darkening (0.8, 0.5, 0.1) with -0.2 gives an offset of 0.2 -
        // 0.8 = -0.6, which yields (0.2, 0, 0). A level of exactly 0 takes the darken branch and
        // gives black with the original alpha.
        var AdjustmentAmount = OptimalLevel;

        if (OptimalLevel > 0f)
        {
            // brighten
            var minColorAmt = Math.Min(C.r, C.g);
            minColorAmt = Math.Min(minColorAmt, C.b);
            // A positive level can still darken: for (0.6, 0.7, 0.9) and 0.4 the offset is -0.2,
            // giving (0.4, 0.5, 0.7).
            AdjustmentAmount -= minColorAmt;
        }
        else
        {
            // darken
            AdjustmentAmount *= -1f;

            var maxColorAmt = Math.Max(C.r, C.g);
            maxColorAmt = Math.Max(maxColorAmt, C.b);
            AdjustmentAmount -= maxColorAmt;
        }

        return ColorMath.AdjustBrightness(C, AdjustmentAmount);
    }

    /// <summary>
    /// Adds the offset color channel by channel and caps each sum at 1. Alpha is taken from C and
    /// the offset's alpha is ignored. There is no lower clamp, so a negative offset channel can
    /// leave a value below 0.
    /// </summary>
    public static Color AddColors(Color C, Color DiffuseOffsets)
    {
        // An offset that is zero on all three channels returns C as it is, skipping the
        // arithmetic.
        if (DiffuseOffsets.r == 0f && DiffuseOffsets.g == 0f && DiffuseOffsets.b == 0f)
            return C;

        var R = C.r + DiffuseOffsets.r;
        var G = C.g + DiffuseOffsets.g;
        var B = C.b + DiffuseOffsets.b;

        if (R > 1f)
            R = 1f;
        if (G > 1f)
            G = 1f;
        if (B > 1f)
            B = 1f;

        return ColorMath.CreateColor(R, G, B, C.a);
    }

    // shifts a color's hue.  pass in a float between 0 and 1 representing desired shifting.
    public static Color ShiftColorHue(Color C, float HueShift)
    {
        // Hue is on a 0–1 scale, so a shift of 0.5 turns red into cyan. A sum above 1 is wrapped
        // once, so 0.9 + 0.2 becomes 0.1.
        var hsv = ColorMath.RGBToHSV(new Vector3(C.r, C.g, C.b));
        hsv.x = hsv.x + HueShift;
        if (hsv.x > 1)
            hsv.x = hsv.x - 1.0f;
        hsv = ColorMath.HSVToRGB(hsv);

        // Carries the original alpha over, because the HSV round trip handles only RGB.
        return new Color(hsv.x, hsv.y, hsv.z, C.a);
    }

    /// <summary>
    /// Returns hue, saturation and value in x, y and z, each on a 0–1 scale. Value is the largest
    /// channel, and saturation is the spread between the largest and smallest channels divided by
    /// it. Each hue term has the form (max - channel)/(6·delta) + 1/2. Example, pure green (0, 1,
    /// 0): delta is 1, rgbC is (4, 3, 4)/6, and the green branch gives 1/3 + 4/6 - 4/6 = 1/3.
    /// </summary>
    public static Vector3 RGBToHSV(Vector3 RGB)
    {
        var HSV = new Vector3(0f, 0f, 0f);

        var M = Mathf.Max(RGB.x, RGB.y);
        var C = Mathf.Min(RGB.x, RGB.y);
        M = Mathf.Max(RGB.z, M);
        C = Mathf.Min(RGB.z, C);

        HSV.z = M;

        var delta = M - C;
        var c2 = new Vector3(delta * 3f, delta * 3f, delta * 3f);
        var bignum = delta * 6f;

        if (delta == 0f)
            return HSV;

        // The same delta is used for saturation and for the hue terms below. A gray (M equals C)
        // has returned above with zero hue and saturation, so bignum is not zero here.
        HSV.y = delta / HSV.z;

        var rgbC = (new Vector3(HSV.z, HSV.z, HSV.z) - RGB) + (c2);
        rgbC.x = rgbC.x / bignum;
        rgbC.y = rgbC.y / bignum;
        rgbC.z = rgbC.z / bignum;

        // When channels tie for the maximum, the later test overwrites the earlier one, so blue
        // wins over green and green over red. For yellow (1, 1, 0) the red and green formulas both
        // give 1/6.
        if (RGB.x == HSV.z)
            HSV.x = rgbC.z - rgbC.y;
        if (RGB.y == HSV.z)
            HSV.x = 1f / 3f + rgbC.x - rgbC.z;
        if (RGB.z == HSV.z)
            HSV.x = 2f / 3f + rgbC.y - rgbC.x;
        // The red branch gives a negative hue between magenta and red: (1, 0, 0.5) gives 3.5/6 -
        // 4/6 = -1/12, which wraps to 11/12.
        if (HSV.x < 0f)
            HSV.x += 1f;

        return HSV;
    }

    /// <summary>
    /// Inverse of RGBToHSV. R holds hue times 6, which picks one of six sectors, and its fractional
    /// part f drives the ramps: B is the minimum v(1-s), c1 falls as v(1-sf) and C2 rises as
    /// v(1-s(1-f)). The assignments run from the last sector down, each smaller bound overwriting
    /// the one before, so the sector holding hue×6 decides the result. Example: hue 0.5, s 1, v 1
    /// gives R = 3 and f = 0, so the R &lt; 4 case yields (0, 1, 1), which is cyan.
    /// </summary>
    public static Vector3 HSVToRGB(Vector3 HSV)
    {
        var R = HSV.x * 6f;
        var B = HSV.z * (1f - HSV.y);
        var c1 = HSV.z * (1f - HSV.y * (R - Mathf.Floor(R)));
        var C2 = HSV.z * (1f - HSV.y * (1f - (R - Mathf.Floor(R))));

        var RGB = new Vector3(HSV.z, B, c1);

        if (R < 5f)
        {
            RGB = new Vector3(C2, B, HSV.z);
        }
        if (R < 4f)
        {
            RGB = new Vector3(B, c1, HSV.z);
        }
        if (R < 3f)
        {
            RGB = new Vector3(B, HSV.z, C2);
        }
        if (R < 2f)
        {
            RGB = new Vector3(c1, HSV.z, B);
        }
        if (R < 1f)
        {
            RGB = new Vector3(HSV.z, C2, B);
        }

        return RGB;
    }

    /// <summary>
    /// Subtracts the offset from each channel and floors the results at 0. Alpha comes from C and
    /// the offset's alpha is ignored.
    /// </summary>
    public static Color SubtractColors(Color C, Color DiffuseOffsets)
    {
        if (DiffuseOffsets.r == 0f && DiffuseOffsets.g == 0f && DiffuseOffsets.b == 0f)
            return C;

        var R = C.r - DiffuseOffsets.r;
        var G = C.g - DiffuseOffsets.g;
        var B = C.b - DiffuseOffsets.b;

        if (R < 0f)
            R = 0f;
        if (G < 0f)
            G = 0f;
        if (B < 0f)
            B = 0f;

        return new Color(R, G, B, C.a);
    }

    /// <summary>
    /// Scales the offset by PercentageStrength before subtracting, so 0.5 removes half of it. The
    /// early return tests only the offset, so a PercentageStrength of 0 still runs and returns C's
    /// channels as they were.
    /// </summary>
    public static Color SubtractColors(Color C, Color DiffuseOffsets, float PercentageStrength)
    {
        if (DiffuseOffsets.r == 0f && DiffuseOffsets.g == 0f && DiffuseOffsets.b == 0f)
            return C;

        var R = C.r - PercentageStrength * DiffuseOffsets.r;
        var G = C.g - PercentageStrength * DiffuseOffsets.g;
        var B = C.b - PercentageStrength * DiffuseOffsets.b;

        if (R < 0f)
            R = 0f;
        if (G < 0f)
            G = 0f;
        if (B < 0f)
            B = 0f;

        return new Color(R, G, B, C.a);
    }

    /// <summary>
    /// Lowers saturation by raising each channel to at least the largest channel minus
    /// MaxDifference, keeping the brightest channel. Example: (1, 0.2, 0.5) with 0.4 gives a floor
    /// of 0.6 and becomes (1, 0.6, 0.6).
    /// </summary>
    public static Color ReduceStaturation(Color C, float MaxDifference)
    {
        var R = C.r;
        var G = C.g;
        var B = C.b;
        var maxVal = Math.Max(R, Math.Max(G, B));
        var minAcceptableVal = maxVal - MaxDifference;

        if (minAcceptableVal < 0f)
            minAcceptableVal = 0f;

        if (R < minAcceptableVal)
            R = minAcceptableVal;
        if (G < minAcceptableVal)
            G = minAcceptableVal;
        if (B < minAcceptableVal)
            B = minAcceptableVal;

        return ColorMath.CreateColor(R, G, B, C.a);
    }

    /// <summary>
    /// Keeps the darkest channel instead and caps the others at it plus MaxDifference: (1, 0.2,
    /// 0.5) with 0.4 becomes (0.6, 0.2, 0.5).
    /// </summary>
    public static Color ReduceStaturation2(Color C, float MaxDifference)
    {
        var R = C.r;
        var G = C.g;
        var B = C.b;
        var minVal = Math.Min(R, Math.Min(G, B));
        var maxAcceptableVal = minVal + MaxDifference;

        if (maxAcceptableVal > 1f)
            maxAcceptableVal = 1f;

        if (R > maxAcceptableVal)
            R = maxAcceptableVal;
        if (G > maxAcceptableVal)
            G = maxAcceptableVal;
        if (B > maxAcceptableVal)
            B = maxAcceptableVal;

        return ColorMath.CreateColor(R, G, B, C.a);
    }

    /// <summary>
    /// Builds a silhouette of Original. Pixels whose alpha is exactly 0 are copied as they are, and
    /// every other pixel, including partly transparent ones, becomes Color with Color's own alpha.
    /// Returns null for a null Original; otherwise Original must be readable for GetPixels. The
    /// result is a new ARGB32 texture of the same size without mipmaps.
    /// </summary>
    public static Texture2D CreateTextureColorMask(Texture2D Original, Color Color, bool Compress)
    {
        if (Original == null)
            return null;

        var c = Original.GetPixels();

        var Texture2D = new Texture2D(Original.width, Original.height, TextureFormat.ARGB32, false);
        // Pixels are written under point filtering, and bilinear filtering is set after Apply, so
        // the returned texture samples bilinearly.
        Texture2D.filterMode = FilterMode.Point;
        var setColor = new Color[c.Length];

        for (var i = 0; i < setColor.Length; i++)
        {
            if (c.Length > i && c[i].a == 0f)
                setColor[i] = c[i];
            else
                setColor[i] = Color;
        }

        Texture2D.SetPixels(setColor);
        Texture2D.Apply();
        Texture2D.filterMode = FilterMode.Bilinear;

        return Texture2D;
    }

    /// <summary>
    /// Fills a new Width×Height ARGB32 texture with one color. The array holds exactly Width×Height
    /// entries because SetPixels needs one color per pixel of the top mip level.
    /// </summary>
    public static Texture2D CreateColoredTexture(int Width, int Height, Color ColorToUse, bool Compress)
    {
        var Texture2D = new Texture2D(Width, Height, TextureFormat.ARGB32, false);
        Texture2D.filterMode = FilterMode.Point;

        var colors = new Color[Width * Height];
        for (var i = 0; i < colors.Length; i++)
            colors[i] = ColorToUse;

        Texture2D.SetPixels(colors);
        Texture2D.Apply();
        Texture2D.filterMode = FilterMode.Bilinear;

        return Texture2D;
    }

    #endregion
    // Solid color textures are cached per color so that each one is only created once.
    const int textureSideLength_SideLength16_Alpha1 = 16;
    /// <summary>
    /// Alpha forced onto every cached texture, so the requested color's own alpha never reaches the
    /// pixels.
    /// </summary>
    const float textureAlpha_SideLength16_Alpha1 = 1f;
    
    /// <summary>
    /// Keyed by the Color as passed in, alpha included, so two colors that differ only in alpha get
    /// separate entries holding identical opaque textures. Entries are never removed.
    /// </summary>
    static readonly Dictionary<Color, Texture2D> textures_SideLength16_Alpha1 = new Dictionary<Color, Texture2D>();
    /// <summary>
    /// One 256-entry buffer shared by every cache miss. It is refilled completely before each
    /// SetPixels call, so no pixels from an earlier color remain.
    /// </summary>
    static Color[] colorArrayForSetPixelsCall_SideLength16 = null;	// there's no reason to keep re-allocating it every time

    // Returns a cached square texture (side length 16) with only 1 color at full alpha
    public static Texture2D GetSolidColorTexture_SideLength16_Alpha1(Color Color)
    {
        // On a miss, builds a 16×16 texture in the requested color at alpha 1 and stores it. Later
        // calls with a Color whose four components are equal return the same texture object, so
        // any change one caller makes to it is seen by every other caller.
        if (!textures_SideLength16_Alpha1.ContainsKey(Color))
        {
            var Texture2D = new Texture2D(textureSideLength_SideLength16_Alpha1, textureSideLength_SideLength16_Alpha1, TextureFormat.ARGB32, false);
            Texture2D.filterMode = FilterMode.Point;

            var colorWithIdealAlpha = FromAlphaAndColor(Color, textureAlpha_SideLength16_Alpha1);


            if (colorArrayForSetPixelsCall_SideLength16 == null)
                colorArrayForSetPixelsCall_SideLength16 = new Color[textureSideLength_SideLength16_Alpha1 * textureSideLength_SideLength16_Alpha1];

            for (var i = 0; i < colorArrayForSetPixelsCall_SideLength16.Length; i++)
                colorArrayForSetPixelsCall_SideLength16[i] = colorWithIdealAlpha;

            Texture2D.SetPixels(colorArrayForSetPixelsCall_SideLength16);
            Texture2D.Apply();
            Texture2D.filterMode = FilterMode.Bilinear;

            textures_SideLength16_Alpha1[Color] = Texture2D;
        }

        return textures_SideLength16_Alpha1[Color];
    }

    /// <summary>
    /// Places the source at the left edge and aligned with the top of the destination. Unity pixel
    /// rows start at the bottom, so the bottom offset is the height difference. Example: a
    /// 16-pixel-tall source over a 64-pixel-tall destination gets offset 48 and covers destination
    /// rows 48–63.
    /// </summary>
    public static void LayerTextureIntoTexture(Texture2D TextureToCopyFrom, Texture2D TextureToCopyOver, TextureLayerType LayerType, float LayerFactor, bool AllowPartialAlpha, bool Compress)
    {
        LayerTextureIntoTexture(TextureToCopyFrom, TextureToCopyOver, LayerType, LayerFactor, AllowPartialAlpha, 0, TextureToCopyOver.height - TextureToCopyFrom.height, Compress);
    }

    /// <summary>
    /// Blends the source into the destination in place and uploads the result with Apply. Each
    /// destination pixel's row and column are mapped back into the source by subtracting the
    /// offsets. Pixels that fall outside the source, or whose source alpha is not above 0, are left
    /// as they were. Both textures must be readable, and both end with bilinear filtering whatever
    /// mode they had before.
    /// </summary>
    public static void LayerTextureIntoTexture(Texture2D TextureToCopyFrom, Texture2D TextureToCopyOver, TextureLayerType LayerType, float LayerFactor, bool AllowPartialAlpha, int OffsetFromLeft, int OffsetFromBottom, bool Compress)
    {
        if (TextureToCopyFrom == null || TextureToCopyOver == null)
            return;

        TextureToCopyFrom.filterMode = FilterMode.Point;
        TextureToCopyOver.filterMode = FilterMode.Point;

        var sourcePixels = TextureToCopyFrom.GetPixels();
        var destinationPixels = TextureToCopyOver.GetPixels();

        // generals
        var row = 0;
        // Column starts at -1 because it is incremented before use, so the first pixel is row 0,
        // column 0. With the wrap below, this follows the row-major, bottom-row-first order of
        // GetPixels.
        var column = -1;
        var sourceRow = 0;
        var sourceColumn = 0;
        int sourceIndex;

        for (var i = 0; i < destinationPixels.Length; i++)
        {
            column++;
            if (column >= TextureToCopyOver.width)
            {
                column = 0;
                row++;
            }

            sourceRow = row - OffsetFromBottom;
            sourceColumn = column - OffsetFromLeft;

            if (sourceRow < 0 || sourceColumn < 0 || sourceRow >= TextureToCopyFrom.height || sourceColumn >= TextureToCopyFrom.width)
                continue;

            // Source pixels are row-major as well, so the flat index is source row × source width
            // + source column.
            sourceIndex = sourceRow * TextureToCopyFrom.width + sourceColumn;


            // The negated test skips fully transparent source pixels, and also negative or NaN
            // alphas.
            if (!(sourcePixels[sourceIndex].a > 0f)) continue;
            switch (LayerType)
            {
                case TextureLayerType.Diffuse:
                    // Component-wise multiply, alpha included, so an opaque white source leaves
                    // the destination as it is and darker sources tint it.
                    destinationPixels[i] = destinationPixels[i] * sourcePixels[sourceIndex];
                    break;
                case TextureLayerType.Lerp:
                    // LayerFactor 0 keeps the destination and 1 takes the source; Color.Lerp
                    // clamps the factor to 0–1.
                    destinationPixels[i] = Color.Lerp(destinationPixels[i], sourcePixels[sourceIndex], LayerFactor);
                    break;
                case TextureLayerType.DiffuseLerp:
                    // Multiplies the destination by its own blend with the source, so even a
                    // factor of 0 squares the destination: a channel of 0.5 becomes 0.25.
                    destinationPixels[i] = destinationPixels[i] * Color.Lerp(destinationPixels[i], sourcePixels[sourceIndex], LayerFactor);
                    break;
                case TextureLayerType.CopyOver:
                // Any other layer type falls through to a straight copy.
                default:
                    destinationPixels[i] = sourcePixels[sourceIndex];
                    break;
            }

            // Unless partial alpha is allowed, each written pixel becomes fully opaque, which also
            // undoes the alpha multiplication of the two multiply modes.
            if (!AllowPartialAlpha)
                destinationPixels[i].a = 1f;
        }

        TextureToCopyOver.SetPixels(destinationPixels);
        TextureToCopyOver.Apply();

        TextureToCopyFrom.filterMode = FilterMode.Bilinear;
        TextureToCopyOver.filterMode = FilterMode.Bilinear;
    }

    /// <summary>
    /// Per-width arrays of 11 images, one slot for each fill level from 0 to 10. Flashing and
    /// normal bars are kept apart because their low-health colors differ. Slots fill lazily and
    /// widths are never removed.
    /// </summary>
    static readonly Dictionary<int, GameImage[]> GetHealthBarTexture_texturesByWidthNormal = new Dictionary<int, GameImage[]>();
    static readonly Dictionary<int, GameImage[]> GetHealthBarTexture_texturesByWidthFlashing = new Dictionary<int, GameImage[]>();

    // HowManyTenthsToFill should be a number between 0 and 10
    public static GameImage GetHealthBarTexture(int Width, int HowManyTenthsToFill, bool IsFlashing)
    {
        // Flashing matters only in the red range, so requests of 4 tenths and up share the normal
        // cache. This test runs before clamping, so a negative fill can still use the flashing
        // cache and is then clamped to 0.
        if (HowManyTenthsToFill > 3)
            IsFlashing = false;

        GameImage[] dic;
        if (IsFlashing)
        {
            if (!GetHealthBarTexture_texturesByWidthFlashing.ContainsKey(Width))
                GetHealthBarTexture_texturesByWidthFlashing.Add(Width, new GameImage[11]);

            dic = GetHealthBarTexture_texturesByWidthFlashing[Width];
        }
        else
        {
            if (!GetHealthBarTexture_texturesByWidthNormal.ContainsKey(Width))
                GetHealthBarTexture_texturesByWidthNormal.Add(Width, new GameImage[11]);

            dic = GetHealthBarTexture_texturesByWidthNormal[Width];
        }

        // Clamping keeps the index inside the 11-slot array.
        if (HowManyTenthsToFill < 0)
            HowManyTenthsToFill = 0;
        
        if (HowManyTenthsToFill > 10)
            HowManyTenthsToFill = 10;

        if (dic[HowManyTenthsToFill] == null)
        {
            Color outer, inner;
            // 0–3 tenths draw red (with the near-white border when flashing), 4–6 yellow and 7–10
            // green.
            if (HowManyTenthsToFill <= 3)
            {
                if (IsFlashing)
                {
                    outer = HealthRedFlashOuter;
                    inner = HealthRedFlashInner;
                }
                else
                {
                    outer = HealthRedNormalOuter;
                    inner = HealthRedNormalInner;
                }
            }
            else if (HowManyTenthsToFill <= 6)
            {
                outer = HealthYellowOuter;
                inner = HealthYellowInner;
            }
            else
            {
                outer = HealthGreenOuter;
                inner = HealthGreenInner;
            }

            dic[HowManyTenthsToFill] = CreateHealthBarTexture(Width, HowManyTenthsToFill, outer, inner);
        }

        return dic[HowManyTenthsToFill];
    }

    /// <summary>
    /// Draws a bar 4 pixels tall along the top of a transparent square texture whose side is the
    /// smallest power of two from 2 to 128 that fits Width. Rows 0 and 3 and column 0 use BarColor
    /// as a border. The two middle rows are filled with FillColor from column 1 up to, but not
    /// including, the rounded fill point. Example: Width 50 and 7 tenths give a side of 64 and a
    /// fill point of 35, so columns 1–34 are filled and columns 35–49 show BarColor.
    /// </summary>
    static GameImage CreateHealthBarTexture(int Width, int HowManyTenthsToFill, Color BarColor, Color FillColor)
    {
        // The texture side length is one of 2, 4, 8, 16, 32, 64, or 128.
        int textureSideLength;
        if (Width <= 2)
            textureSideLength = 2;
        else if (Width <= 4)
            textureSideLength = 4;
        else if (Width <= 8)
            textureSideLength = 8;
        else if (Width <= 16)
            textureSideLength = 16;
        else if (Width <= 32)
            textureSideLength = 32;
        else if (Width <= 64)
            textureSideLength = 64;
        else if (Width <= 128)
            textureSideLength = 128;
        else
        { 
            // Wider bars are logged and drawn into a 128-wide texture; the column loop stops at
            // the side length, so columns past 127 are not drawn.
            Debug.Log("A healthbar wider than 128 was requested: " + Width);
            textureSideLength = 128;
        }

        // Fill point in pixels: Width/10 per tenth, rounded to the nearest column.
        int toolTipPointSegmentIndex = Mathf.RoundToInt((Width*1f/10f)*HowManyTenthsToFill);

        // SetPixels below overwrites every pixel. Entries of outputPixels that are never drawn
        // keep the default Color, which has zero alpha and so leaves them transparent.
        var healthBarWithSquarePadding = ColorMath.CreateColoredTexture(textureSideLength, textureSideLength, new Color(0,0,0,0), false);

        var outputPixels = new Color[textureSideLength * textureSideLength];
        
        for (int xIndex = 0; xIndex < Width && xIndex < textureSideLength; xIndex++)
        {
            for (int yIndex = 0; yIndex < 4; yIndex++)
            {
                var yIndexIsInMiddleRows = (yIndex == 1) || (yIndex == 2);
                var pixelShouldBeFilled = yIndexIsInMiddleRows && (xIndex != 0) && (xIndex < toolTipPointSegmentIndex);

                if (!pixelShouldBeFilled)
                {
                    // Unity rows count up from the bottom, so (side - 1) - yIndex puts yIndex 0 on
                    // the top row of the texture.
                    outputPixels[(((textureSideLength - 1) - yIndex) * textureSideLength) + xIndex] = BarColor;
                }
                else
                {
                    outputPixels[(((textureSideLength - 1) - yIndex) * textureSideLength) + xIndex] = FillColor;
                }
            }
        }

        healthBarWithSquarePadding.SetPixels(outputPixels);
        healthBarWithSquarePadding.Apply();

        // Each call builds a new image; GetHealthBarTexture is what caches the result.
        return new GameImage(healthBarWithSquarePadding);
    }
}
