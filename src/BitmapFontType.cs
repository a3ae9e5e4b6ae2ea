using Zenmevel.Universal;

    public enum BitmapFontType
    {
        /// <summary>
        /// Zero means no font is selected.
        /// </summary>
        None = 0,

        SommetBlackOutline = 1, //profile is red/orange
        SommetBlackSmallPlain = 2, //profile is red/orange
        SommetBlackTinyPlain = 3, //profile is red/orange
        SommetLight = 4, //profile is white
        /// <summary>
        /// No profile colour is noted for this font.
        /// </summary>
        SommetBlackGradient= 5,

        /// <summary>
        /// Takes the next value, 6, and counts the members.
        /// </summary>
        Length
    }
