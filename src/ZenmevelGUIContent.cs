/// <summary>
/// A value type that holds a control's drawable content: main and secondary text, each with its own
/// colour and font, three image layers with tint colours (the bottom one with an offset), and a
/// nine-part style. GetNextFree returns a fresh value with black main text, almost-white secondary
/// text, no images or style, and white tints.
/// </summary>
public struct ZenmevelGUIContent
{
    public string Text;
    public UnityEngine.Color TextMainColor;
    public FontType TextFont;
    public string SecondaryText;
    public UnityEngine.Color SecondaryTextMainColor;
    public FontType SecondaryTextFont;
    public GameImage BottomImage;
    public UnityEngine.Color BottomImageDiffuseColor;
    public ZenmevelPoint BottomImageOffset;
    public GameImage MiddleImage;
    public UnityEngine.Color MiddleImageDiffuseColor;
    public GameImage TopImage;
    public UnityEngine.Color TopImageDiffuseColor;
    public Sprite9PartMeshDefinition Style;

    public static ZenmevelGUIContent GetNextFree()
    {
        ZenmevelGUIContent temp;
        temp.Text = "";
        temp.TextMainColor = ColorMath.Black;
        temp.TextFont = FontType.LightNormal;
        // Unlike Text, which starts as an empty string, the secondary text defaults to null.
        temp.SecondaryText = null;
        temp.SecondaryTextMainColor = ColorMath.AlmostWhite;
        temp.SecondaryTextFont = FontType.LightNormal;
        temp.BottomImage = null;
        temp.BottomImageDiffuseColor = ColorMath.White;
        temp.BottomImageOffset = ZenmevelPoint.ZeroZeroPoint;
        temp.MiddleImage = null;
        temp.MiddleImageDiffuseColor = ColorMath.White;
        temp.TopImage = null;
        temp.TopImageDiffuseColor = ColorMath.White;
        temp.Style = null;
        return temp;
    }

    /// <summary>
    /// Same defaults as the parameterless overload, with only the main text replaced.
    /// </summary>
    public static ZenmevelGUIContent GetNextFree(string Text)
    {
        ZenmevelGUIContent temp = GetNextFree();
        temp.Text = Text;
        return temp;
    }
}
