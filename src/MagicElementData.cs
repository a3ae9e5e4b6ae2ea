using UnityEngine;

/// <summary>
/// Display data for each MagicElement: its localized name ("MagicElement_Name_" plus the element)
/// and its icons. The Lookup is built on first use, which comes after the language file and the
/// game are loaded.
/// </summary>
public class MagicElementData
{
    public static readonly MagicElementData[] Lookup = CreateLookup();

    public readonly MagicElement Element;
    public readonly string Name = "";
    public readonly GameImage BaseImage;
    /// <summary>
    /// The markers over a monster's health bar for a weakness (up) or a resistance (down).
    /// </summary>
    public readonly GameImage UpImage;
    public readonly GameImage DownImage;

    private MagicElementData( MagicElement Element )
    {
        this.Element = Element;
        if ( Element == MagicElement.None )
            return;
        this.Name = Language.Current.GetValue( "MagicElement_Name_" + Element );
        string path = "Misc/Elements/" + Element;
        this.BaseImage = Game.Instance.LoadImage( path, 32, CompressionType.None, TextureWrapMode.Clamp );
        this.UpImage = Game.Instance.LoadImage( path + "Up", 16, CompressionType.None, TextureWrapMode.Clamp );
        this.DownImage = Game.Instance.LoadImage( path + "Down", 16, CompressionType.None, TextureWrapMode.Clamp );
    }

    private static MagicElementData[] CreateLookup()
    {
        MagicElementData[] lookup = new MagicElementData[ (int)MagicElement.Length ];
        for ( MagicElement element = MagicElement.None; element < MagicElement.Length; element++ )
            lookup[ (int)element ] = new MagicElementData( element );
        return lookup;
    }
}
